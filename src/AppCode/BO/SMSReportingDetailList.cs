using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class SMSReportingDetailList : List<SMSReportingDetail>
    {

    }
}
