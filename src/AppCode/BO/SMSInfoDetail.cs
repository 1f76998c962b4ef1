/*
 * Holds one centre's SMS settings, keyed by SMSSettingID and CentreID: SenderID, the API user name
 * and password, URL and URLParameter, PSplit and SuccessCode, all as strings. It also has default,
 * active and deleted flags. A List-derived collection holds several of these settings.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class SMSInfoDetail
    {
        public int SMSSettingID { get; set; }
        public string SenderID { get; set; }
        public string APIUserName { get; set; }
        public string CentreName { get; set; }
        public string APIPassword { get; set; }
        public string URL { get; set; }
        public string URLParameter { get; set; }
        public string PSplit { get; set; }
        public string SuccessCode { get; set; }
        public bool IsDefault { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public int CentreID { get; set; }
    }
    public class SMSInfoDetailList : List<SMSInfoDetail>
    {
        public SMSInfoDetailList()
        {

        }
    }
}
