/*
 * Backs the page that manages per-role and per-user software settings. Page_Load puts the save,
 * update, delete and print flags into hidden fields, or redirects to access denied when the
 * permission lookup fails. Three web methods work on setting permissions. SavePermission runs
 * Pro_Setting_SettingPermission for a role and user pair, GetPermissionDetail lists the
 * non-deleted setting rows for that pair, and UpdatePermissionDetail changes one row's active flag
 * or default value.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
namespace LabMS.Navigation.SoftwareInfo
{
    public partial class SoftwareSetting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Any exception while reading or decoding Navigation leads to the access-denied
                // redirect in the catch.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtPermission;
                if (Common.GlobalProperties.UserLogin.UserType == Common.UserType.Admin)
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");

                // An empty permission table fails inside SetPermissionDetail and ends in the same
                // redirect.
                SetPermissionDetail(dtPermission);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Takes the first row only, stores each flag as text in a hidden field, and rethrows after
        /// logging so Page_Load can redirect.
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

                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        #region Web Method
        /// <summary>
        /// Checks only the session, not a page right. It then runs the procedure with RoleID and
        /// UserID and reports Save Permission. Any failure returns Software Error without being
        /// logged.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SavePermission(int RoleID, int UserID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.MessageDetail md = new AppCode.BO.MessageDetail();
            Database.Common.ParameterList param = new Database.Common.ParameterList();
            try
            {
                string proceduereName = "Pro_Setting_SettingPermission";
                param.Add(new Database.Common.SQLParameter("@RoleID", RoleID));
                param.Add(new Database.Common.SQLParameter("@UserID", UserID));

              Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proceduereName, param, (int)Database.CommonExecution.ExecutionType.Stored_Procedure);

                md.MessageName = "Save Permission";

                return md;
            }
            catch (Exception)
            {
                md.MessageName = "Software Error";
                return md;

            }
        }
        /// <summary>
        /// Lists the non-deleted setting rows that match both RoleID and UserID. On failure the
        /// error is logged and the rows built so far are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.SettingInfoList GetPermissionDetail(int RoleID, int UserID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.SettingInfoList list = new AppCode.BO.SettingInfoList();

            DataTable dt = null;
            try
            {
                string Query = string.Empty;
                // Both branches build the same filter, so a RoleID of 0 matches only rows stored
                // with RoleID 0 and the given UserID.
                if (RoleID == 0)
                    Query = "select * from View_SettingPermissionDetail with (nolock) where RoleID=" + RoleID.ToString() + " and UserID=" + UserID.ToString() + "  and IsDeleted=0";
                else
                    Query = "select * from View_SettingPermissionDetail with (nolock) where RoleID=" + RoleID.ToString() + " and UserID=" + UserID.ToString() + " and IsDeleted=0";

                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.SettingInfo ud = new AppCode.BO.SettingInfo();
                    ud.SettingID = Convert.ToInt32(dt.Rows[i]["SettingID"]);
                    ud.SettingPermissionID = Convert.ToInt32(dt.Rows[i]["SettingPermissionID"]);
                    ud.SettingCode = dt.Rows[i]["SettingCode"].ToString();
                    ud.SettingDetail = dt.Rows[i]["SettingDetail"].ToString();
                    ud.DefaultValue = dt.Rows[i]["DefaultValue"].ToString();
                    ud.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);

                    list.Add(ud);
                }

                return list;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return list;

            }
        }
        /// <summary>
        /// Requires both the session and P_Update; if either is missing it returns null rather than
        /// a message. A Tag of exactly Active updates IsActive, and any other Tag, null included,
        /// updates DefaultValue with TagValue on the row with that SettingPermissionID.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object UpdatePermissionDetail(int SID, string Tag, string TagValue)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/SoftwareSetting.aspx", "P_Update")) return null;
            AppCode.BO.MessageDetail md = new AppCode.BO.MessageDetail();
            string str = string.Empty;
            try
            {
                // A null TagValue writes an empty string, and single quotes are doubled so a value
                // like it's is stored unchanged.
                string safeTagValue = (TagValue ?? string.Empty).Replace("'", "''");
                if (Tag == "Active")
                    VeltaVex.AlertMessage.Insert("update Setting_settingPermission set IsActive='" + safeTagValue + "', MAT=Getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where SettingPermissionID=" + SID.ToString() + "", out str);
                else
                    VeltaVex.AlertMessage.Insert("update Setting_settingPermission set DefaultValue='" + safeTagValue + "', MAT=Getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where SettingPermissionID=" + SID.ToString() + " ", out str);

                // On success MessageName is left unset. Only the catch fills it, with Software
                // Error and no log entry.
                return md;
            }
            catch (Exception)
            {
                md.MessageName = "Software Error";
                return md;

            }
        }
        #endregion

    }
}
