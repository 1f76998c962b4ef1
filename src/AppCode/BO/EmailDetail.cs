/*
 * Holds one per-centre email account setup with its server settings, plus a plain List type for
 * it.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class EmailDetail
    {
        public int EmailSetupID { get; set; }
        public int CentreID { get; set; }
        public string EmailTypeID { get; set; }
        public string CentreName { get; set; }
        public string EmailType { get; set; }
        public string EmailID { get; set; }

        public string Password { get; set; }
        public string SMTP { get; set; }
        /// <summary>
        /// Port is a string, so it must be parsed before it is used as a number. IsDefault is a
        /// plain flag, and nothing here stops two setups from both having it set.
        /// </summary>
        public string Port { get; set; }
        public bool IsDefault { get; set; }
        public bool Active { get; set; }
    }


    public class EmailDetailList : List<EmailDetail>
    {
        public EmailDetailList()
        {
        }
    }
}
