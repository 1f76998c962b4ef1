/*
 * Holds one outgoing email with its send result, plus an empty List type for a batch.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class EmailSendDetail
    {
        public int ESID { get; set; }
        public bool EmailStatus { get; set; }
        /// <summary>
        /// The success and fail counts start at 0 and are set by callers; EmailStatus is not
        /// derived from them here.
        /// </summary>
        public int EmailSuccessCount { get; set; }
        public int EmailFailCount { get; set; }
        public string Message { get; set; }
        public string EmailID { get; set; }
        public string Subject { get; set; }
        public string Detail { get; set; }
        public string Attatchment { get; set; }
        public bool Active { get; set; }
    }

    public class EmailSendDetailList : List<EmailSendDetail>
    {
        public EmailSendDetailList()
        {
        }
    }
}
