/*
 * Lists queued SMS messages and sends them one at a time. Page_Load only requires a session and at
 * least one permission row for the navigation entry, and copies no flags. GetSMSDetail returns
 * every row of SMS_SendMessageDetail. SendSMSdetail handles at most one pending message per call,
 * with fewer than two failures, and records success or failure, so the client has to call it
 * repeatedly to work through the queue.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VeltaVex;
using System.Data;
namespace LabMS.Navigation.Reporting
{
    public class SMSReporting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                int NavigationId = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable PermissionList = null;
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    PermissionList = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationId + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    PermissionList = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationId + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // There is no SetPermissionDetail on this page; an empty result is checked
                // directly and redirects.
                if (PermissionList == null || PermissionList.Rows.Count == 0)
                    Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
          
            }
            catch (Exception Err)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }
        /// <summary>
        /// No filter or limit is applied, so every stored message is mapped, whether sent or not. A
        /// DBNull in SSID, the counts or SMSStatus makes Convert throw, and the rows mapped so far
        /// are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.SMSReportingDetailList GetSMSDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.SMSReportingDetailList lstSMSReportingDetail = new AppCode.BO.SMSReportingDetailList();
            try
            {

                string SQL = "select * from SMS_SendMessageDetail with (nolock)";
                DataTable dtlData = AlertMessage.FillDataTable(SQL);
                for (int i = 0; i < dtlData.Rows.Count; i++)
                {
                    AppCode.BO.SMSReportingDetail objSMSReportingDetail = new AppCode.BO.SMSReportingDetail();
                    objSMSReportingDetail.SSID= Convert.ToInt32(dtlData.Rows[i]["SSID"]);
                    objSMSReportingDetail.SMSStatus = Convert.ToBoolean(dtlData.Rows[i]["SMSStatus"]);
                    objSMSReportingDetail.SuccessCount = Convert.ToInt32(dtlData.Rows[i]["SuccessCount"]);
                    objSMSReportingDetail.FailCount = Convert.ToInt32(dtlData.Rows[i]["FailCount"]);
                    objSMSReportingDetail.Message = dtlData.Rows[i]["Message"].ToString();
                    objSMSReportingDetail.Mobile = dtlData.Rows[i]["Mobile"].ToString();
                    objSMSReportingDetail.Detail = dtlData.Rows[i]["Detail"].ToString();
                    objSMSReportingDetail.LinkDetail = dtlData.Rows[i]["LinkDetail"].ToString();
                    lstSMSReportingDetail.Add(objSMSReportingDetail);
                }
                return lstSMSReportingDetail;// Return the list.
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                return lstSMSReportingDetail;
            }
        }

        /// <summary>
        /// Returns "" for a lost session or an empty queue, and "success" or "Fail" after one send
        /// attempt.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SendSMSdetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return "";
            try
            {
                // There is no order by, so the database decides which pending row is picked.
                // FailCount<2 allows two attempts per message: 0 failures, fail, 1, fail, 2, and
                // the row is no longer selected.
                string SQL = "select top 1 * from SMS_SendMessageDetail with (nolock) where SMSStatus=0  and FailCount<2 ";
                DataTable dtlData = AlertMessage.FillDataTable(SQL);

                // The loop returns on its first pass, so only the single fetched row is handled.
                for (int i = 0; i < dtlData.Rows.Count; i++)
                {
                    AppCode.BO.SMSReportingDetail objSMSReportingDetail = new AppCode.BO.SMSReportingDetail();
                    objSMSReportingDetail.SSID = Convert.ToInt32(dtlData.Rows[i]["SSID"]);
                    objSMSReportingDetail.SMSStatus = Convert.ToBoolean(dtlData.Rows[i]["SMSStatus"]);
                    objSMSReportingDetail.SuccessCount = Convert.ToInt32(dtlData.Rows[i]["SuccessCount"]);
                    objSMSReportingDetail.FailCount = Convert.ToInt32(dtlData.Rows[i]["FailCount"]);
                    objSMSReportingDetail.Message = dtlData.Rows[i]["Message"].ToString();
                    objSMSReportingDetail.Mobile = dtlData.Rows[i]["Mobile"].ToString();
                    objSMSReportingDetail.Detail = dtlData.Rows[i]["Detail"].ToString();
                    objSMSReportingDetail.LinkDetail = dtlData.Rows[i]["LinkDetail"].ToString();
                    // The mobile number, message text and link detail are passed, and only the
                    // boolean result decides which update runs.
                    bool Status = Security.SoftwareEmail.SENDSMS(objSMSReportingDetail.Mobile, objSMSReportingDetail.Message,objSMSReportingDetail.LinkDetail);
                    string outputStanValue = "";
                    if (Status)
                    {
                        // Setting SMSStatus to 1 takes the row out of the pending query.
                        AlertMessage.Insert("update SMS_SendMessageDetail set SMSStatus=1,SuccessCount=SuccessCount+1 where SSID='" + objSMSReportingDetail.SSID + "' ", out outputStanValue);
                        return "success";
                    }
                    else
                    {
                        // SMSStatus stays 0, so the row is tried again until FailCount reaches 2.
                        AlertMessage.Insert("update SMS_SendMessageDetail set SMSStatus=0,FailCount=FailCount+1 where SSID='" + objSMSReportingDetail.SSID + "' ", out outputStanValue);
                        return "Fail";
                    }
                }
                return "";
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                // Unlike the list method, errors are logged and rethrown, so the client gets a
                // failed call rather than a status string.
                throw;
            }
        }
    }
}
