/*
 * Serves a page that admits only users with a navigation permission, and two page methods that
 * work on the pending email queue. Page_Load decodes the navigation ID from the query string. It
 * sends the user to the access-denied anchor unless a permission row exists for their role or user
 * ID. GetEmailDetail lists every queued row still at EmailStatus 0. SendMaildetail takes one such
 * row with fewer than five failures, sends it and records the outcome on that row, so repeated
 * calls work through the queue one message at a time.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.Reporting
{
    public class EmailReporting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
			// The one-argument Redirect ends the response, so a request without a session view
			// never reaches the permission lookup.
			if (!Common.GlobalProperties.SessionView()) Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
				// A missing Navigation key throws on ToString, and a decoded value outside the
				// Int16 range (-32768 to 32767) throws OverflowException; both land in the catch
				// and redirect to the access-denied anchor.
				int ID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 is checked against role permissions; every other user type is checked
                // against rows granted to the user directly.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + ID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + ID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                // No matching permission row means the user may not open this navigation entry.
                if (navigationAuthority == null || navigationAuthority.Rows.Count == 0)
                    Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
            catch (Exception ex)
            {
				Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.ReportingDetailList GetEmailDetail()
        {
			// Returns null rather than an empty list when the caller has no valid session.
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			AppCode.BO.ReportingDetailList Detail = new AppCode.BO.ReportingDetailList();
            try
            {
                // EmailStatus 0 marks rows not yet sent; rows that have reached the failure limit
                // used by SendMaildetail still appear here.
                string sql = "select * from Email_SendMailDetail with (nolock) where EmailStatus=0";
                DataTable dtData = VeltaVex.AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    AppCode.BO.ReportingDetail obj = new AppCode.BO.ReportingDetail();
                    obj.ESID = Convert.ToInt32(dtData.Rows[i]["ESID"]);
                    obj.EmailStatus = Convert.ToBoolean(dtData.Rows[i]["EmailStatus"]);
                    obj.EmailSuccessCount = Convert.ToInt32(dtData.Rows[i]["EmailSuccessCount"]);
                    obj.EmailFailCount = Convert.ToInt32(dtData.Rows[i]["EmailFailCount"]);
                    obj.Message = dtData.Rows[i]["Message"].ToString();
                    obj.EmailID = dtData.Rows[i]["EmailID"].ToString();
                    obj.Subject = dtData.Rows[i]["Subject"].ToString();
                    obj.Detail = dtData.Rows[i]["Detail"].ToString();
                    obj.Attatchment = dtData.Rows[i]["Attatchment"].ToString();
                    Detail.Add(obj);
                }
                return Detail;
            }
            catch (Exception ex)
            {
                // A conversion failure, e.g. a DBNull in a numeric column, stops the loop, and the
                // rows already added are still returned.
                Common.GlobalMethods.WriteError(ex.Message);
                return Detail;
            }
        }
        [System.Web.Services.WebMethod]
        public static String SendMaildetail()
        {
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                // Only one row is taken per call, and rows with five or more failures are left
                // out, so a message is tried at most five times: a row at EmailFailCount 4 that
                // fails again goes to 5 and is no longer picked.
                string sql = "select top 1 * from Email_SendMailDetail with (nolock) where EmailStatus=0  and EmailFailCount<5 ";
                DataTable dtData = VeltaVex.AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    AppCode.BO.ReportingDetail obj = new AppCode.BO.ReportingDetail();
                    obj.ESID = Convert.ToInt32(dtData.Rows[i]["ESID"]);
                    obj.EmailStatus = Convert.ToBoolean(dtData.Rows[i]["EmailStatus"]);
                    obj.EmailSuccessCount = Convert.ToInt32(dtData.Rows[i]["EmailSuccessCount"]);
                    obj.EmailFailCount = Convert.ToInt32(dtData.Rows[i]["EmailFailCount"]);
                    obj.Message = dtData.Rows[i]["Message"].ToString();
                    obj.EmailID = dtData.Rows[i]["EmailID"].ToString();
                    obj.Subject = dtData.Rows[i]["Subject"].ToString();
                    obj.Detail = dtData.Rows[i]["Detail"].ToString();
                    obj.Attatchment = dtData.Rows[i]["Attatchment"].ToString();
                    // An empty Attatchment string chooses the plain send, and any other value is
                    // passed on as the attachment; a result above zero counts as sent.
                    int Value = obj.Attatchment == "" ? Security.SoftwareEmail.SendEmailWithoutAttatchment(obj.EmailID, obj.Subject, obj.Message) : Security.SoftwareEmail.SendEmailWithAttatchment(obj.EmailID, obj.Subject, obj.Message, obj.Attatchment);
                    string msg = "";
                    if (Value > 0)
                    {
                        // Setting EmailStatus to 1 takes the row out of both pending queries.
                        VeltaVex.AlertMessage.Insert("update Email_SendMailDetail set EmailStatus=1,EmailSuccessCount=EmailSuccessCount+1 where ESID='" + obj.ESID.ToString() + "' ", out msg);
                        return "success";
                    }
                    else
                    {
                        // EmailStatus stays 0, so the row is tried again on a later call until the
                        // failure count reaches five.
                        VeltaVex.AlertMessage.Insert("update Email_SendMailDetail set EmailStatus=0,EmailFailCount=EmailFailCount+1 where ESID='" + obj.ESID.ToString() + "' ", out msg);
                        return "Fail";
                    }
                }
                // An empty string tells the caller that no eligible row was pending.
                return "";
            }
            catch (Exception ex)
            {
                // Unlike GetEmailDetail, errors here are rethrown to the caller instead of being
                // logged.
                throw;
            }
        }
    }
}
