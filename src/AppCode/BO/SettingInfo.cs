/*
 * Holds one setting's code, detail and default value with its two IDs and an active flag, plus a
 * List-derived collection. DefaultValue is always a string, so callers parse it into whatever type
 * they need.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class SettingInfo
    {
        public int SettingPermissionID { get; set; }
        public int SettingID { get; set; }
        public string SettingCode { get; set; }
        public string SettingDetail { get; set; }
        public string DefaultValue { get; set; }
        public bool Active { get; set; }
        public SettingInfo()
        {

        }
    }
    public class SettingInfoList : List<SettingInfo>
    {
        public SettingInfoList()
        {

        }
    }

}
