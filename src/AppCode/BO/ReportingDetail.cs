/*
 * Records the outcome of an email: recipient, subject, detail, an optional attachment with its
 * flag, success and failure counts, a status flag and a message. A List-derived collection holds
 * several of these records.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class ReportingDetailList : List<ReportingDetail>
    {

    }
    public class ReportingDetail
    {
        public int ESID { get; set; }
        public bool EmailStatus { get; set; }
        public bool IsAttatchment { get; set; }
        public int EmailSuccessCount { get; set; }
        public int EmailFailCount { get; set; }
        public string Message { get; set; }
        public string EmailID { get; set; }
        public string Subject { get; set; }
        public string Detail { get; set; }
        public string Attatchment { get; set; }
        public string LinkDetail { get; set; }
    }
}
