/*
 * Manages MIS report permissions for a role and user pair. It uses the same load-time lookup,
 * which copies the save, update, delete and print flags for the decoded navigation ID into hidden
 * fields. Script calls then read the pair's undeleted rows from View_MISReportPermission into
 * SettingInfo objects. They can switch the Active value of one Menu_MenuProcedurePermission row by
 * its ID, or run Pro_Procedure_ProcedurePermission for the pair.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;

using Security;
using Security.BusinessLogic.UserAccess;
using Common;
using AppCode.BO;

namespace LabMS.Navigation.SoftwareInfo
{
    public class MISPermission : System.Web.UI.Page
    {
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // Failing to read, decode or narrow the Navigation value to Int16 throws, and the
                // catch redirects to the AccessDenied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                DataTable authority;
                if (GlobalProperties.UserLogin.UserType == (int)UserType.WithRole)
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(authority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first row is read. An empty table throws, and the error is logged and rethrown
        /// so Page_Load redirects.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }


        #region WebServices
        /// <summary>
        /// Sends only RoleID and UserID to the procedure and returns "Save Permission" once it
        /// finishes. Any exception becomes "Software Error", and nothing is logged.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SavePermission(int RoleID,int UserID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            MessageDetail message = new MessageDetail();
            Database.Common.ParameterList objParam = new Database.Common.ParameterList();
            try
            {
                string sSQl = "Pro_Procedure_ProcedurePermission";
                objParam.Add(new Database.Common.SQLParameter("@RoleID", RoleID));
                objParam.Add(new Database.Common.SQLParameter("@UserID", UserID));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(sSQl, objParam);
                message.MessageName = "Save Permission";
                return message;
            }
            catch (Exception)
            {
                message.MessageName = "Software Error";
                return message;
            }
        }
        /// <summary>
        /// Returns rows with IsDeleted=0 that match exactly this RoleID and UserID. An error is
        /// logged and the rows built so far are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SettingInfoList GetPermissionDetail(int RoleID, int UserID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                SettingInfoList ReportDetailList1 = new SettingInfoList();

                try
                {

                    string strSql = string.Empty;
                    if (RoleID == 0)
                        strSql = "select * from View_MISReportPermission with (nolock) where RoleID=" + RoleID.ToString() + " and UserID=" + UserID.ToString() + "  and IsDeleted=0";
                    else
                        strSql = "select * from View_MISReportPermission with (nolock) where RoleID=" + RoleID.ToString() + " and UserID=" + UserID.ToString() + " and IsDeleted=0";

                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        SettingInfo Ns = new SettingInfo();
                        // The view's ButtonID becomes SettingID and its ID becomes
                        // SettingPermissionID. ButtonName, ReportName and ProcedureName go into
                        // SettingCode, SettingDetail and DefaultValue.
                        Ns.SettingID = Convert.ToInt32(dt.Rows[i]["ButtonID"]);
                        Ns.SettingPermissionID =Convert.ToInt32(dt.Rows[i]["ID"]);
                        Ns.SettingCode = dt.Rows[i]["ButtonName"].ToString();
                        Ns.SettingDetail = dt.Rows[i]["ReportName"].ToString();
                        Ns.DefaultValue = dt.Rows[i]["ProcedureName"].ToString();
                        // Active is converted directly, so a DBNull throws InvalidCastException
                        // and stops the list at that row.
                        Ns.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);

                        ReportDetailList1.Add(Ns);
                    }
                    return ReportDetailList1;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return ReportDetailList1;
                }
            }
        }
        /// <summary>
        /// Needs a session and P_Update, and returns null without either. TagValue, with quotes
        /// doubled and null sent as empty, becomes the Active value of the row whose ID equals SID.
        /// Success returns an empty message and a failure returns "Software Error".
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object UpdatePermissionDetail(int SID, string Tag, string TagValue)
        {
            if (!UserSession.CheckSession())
            { return null; }
            if (!UserSession.HasRight("Navigation/SoftwareInfo/MISPermission.aspx", "P_Update"))
            { return null; }
            MessageDetail message = new MessageDetail();
            try
            {
                string OUTPUT = string.Empty;
                VeltaVex.AlertMessage.Insert("update Menu_MenuProcedurePermission  set Active='" + (TagValue ?? "").Replace("'", "''") + "', MAT=Getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where ID=" + SID.ToString(), out OUTPUT);
                return message;

            }
            catch (Exception)
            {
                message.MessageName = "Software Error";
                return message;
            }
        }
        #endregion

    }
}
