/*
 * Records the outcome of an SMS to one mobile number: the message, detail and link detail, an
 * attachment flag, success and failure counts, and a status flag. The List-derived collection is
 * declared before the item type it holds.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class SMSReportingDetailList : List<SMSReportingDetail>
    {

    }
    public class SMSReportingDetail
    {
        public int SSID { get; set; }
        public bool SMSStatus { get; set; }
        public bool IsAttatchment { get; set; }
        public int SuccessCount { get; set; }
        public int FailCount { get; set; }
        public string Message { get; set; }
        public string Mobile { get; set; }
        public string Detail { get; set; }
        public string LinkDetail { get; set; }
    }
}
