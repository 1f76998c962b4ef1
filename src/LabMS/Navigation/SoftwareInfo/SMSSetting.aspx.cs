/*
 * Backs the SMS gateway settings page. On load, the decoded Navigation value and the user's role
 * or ID select a permission row whose flags go into hidden fields, and any failure redirects to
 * the access-denied anchor. Static web methods list all settings, fetch one by SMSSettingID,
 * insert or update through Pro_SMS_SMSDetail, supply items for two drop-downs, and soft-delete.
 * Every web method returns null when the session check fails; save and delete also check the page
 * right for their operation.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace LabMS.Navigation.SoftwareInfo
{
    public partial class SMSSetting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The single-argument redirect ends the response, so a request without a session never
            // reaches the permission lookup.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A query string without Navigation makes ToString throw on null. That exception,
                // a failed decode and an out-of-range Int16 all fall into the catch below.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtPermission;
                // Admin users are checked by RoleID and all other users by UserID, against the
                // same permission view.
                if (Common.GlobalProperties.UserLogin.UserType == Common.UserType.Admin)
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");

                // No permission row means SetPermissionDetail throws, which turns into the
                // access-denied redirect.
                SetPermissionDetail(dtPermission);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first row is read, and each flag is stored as its text form in a hidden field
        /// on the page. An empty table fails on Rows[0], is logged, and is rethrown.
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
                // Rethrowing is what lets Page_Load redirect instead of rendering the page without
                // permission flags.
                throw;
            }
        }

        #region Web Method

        /// <summary>
        /// Lists every row of the SMS grid view. Unlike GetSMSByID, each item carries CentreName
        /// and an empty APIPassword. A failure is logged and the items built so far are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.SMSInfoDetailList GetSMSDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.SMSInfoDetailList SMSList = new AppCode.BO.SMSInfoDetailList();
            DataTable dt = null;
            try
            {
                string Query = "select * from View_GridSMSDetail with (nolock)";

                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.SMSInfoDetail obj = new AppCode.BO.SMSInfoDetail();

                    obj.SMSSettingID = Convert.ToInt32(dt.Rows[i]["SMSSettingID"]);
                    obj.SenderID = dt.Rows[i]["SenderID"].ToString();
                    obj.CentreName = dt.Rows[i]["CentreName"].ToString();
                    obj.APIUserName = dt.Rows[i]["APIUserName"].ToString();
                    // The list never carries the stored password; the single-record fetch is where
                    // it is read.
                    obj.APIPassword = string.Empty;
                    obj.URL = dt.Rows[i]["URL"].ToString();
                    obj.URLParameter = dt.Rows[i]["URLParameter"].ToString();
                    obj.PSplit = dt.Rows[i]["PSplit"].ToString();
                    obj.SuccessCode = dt.Rows[i]["SuccessCode"].ToString();
                    obj.IsDefault = Convert.ToBoolean(dt.Rows[i]["IsDefault"]);
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.Deleted = Convert.ToBoolean(dt.Rows[i]["Deleted"]);
                    // A database null in SMSSettingID, IsDefault, Active, Deleted or CentreID
                    // makes Convert throw, which stops the loop at that row.
                    obj.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);

                    SMSList.Add(obj);

                }


                return SMSList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return SMSList;
            }
        }
        /// <summary>
        /// Loads the setting whose SMSSettingID equals ID into one object. Several matches leave
        /// the last row's values, and none leaves the defaults. This path returns the stored
        /// APIPassword but does not fill CentreName.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.SMSInfoDetail GetSMSByID(int ID)
        {

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.SMSInfoDetail SMS = new AppCode.BO.SMSInfoDetail();
            DataTable dt = null;
            try
            {
                string Query = "select * from View_GridSMSDetail with (nolock) where SMSSettingID=" + ID.ToString() + "";

                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    SMS.SMSSettingID = Convert.ToInt32(dt.Rows[i]["SMSSettingID"]);
                    SMS.SenderID = dt.Rows[i]["SenderID"].ToString();
                    SMS.APIUserName = dt.Rows[i]["APIUserName"].ToString();
                    SMS.APIPassword = dt.Rows[i]["APIPassword"].ToString();
                    SMS.URL = dt.Rows[i]["URL"].ToString();
                    SMS.URLParameter = dt.Rows[i]["URLParameter"].ToString();
                    SMS.PSplit = dt.Rows[i]["PSplit"].ToString();
                    SMS.SuccessCode = dt.Rows[i]["SuccessCode"].ToString();
                    SMS.IsDefault = Convert.ToBoolean(dt.Rows[i]["IsDefault"]);
                    SMS.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    SMS.Deleted = Convert.ToBoolean(dt.Rows[i]["Deleted"]);
                    SMS.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);

                }
                return SMS;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return SMS;
            }
        }
        /// <summary>
        /// Inserts when SMSSettingID is 0 and updates otherwise. obj.APIPassword is passed exactly
        /// as received, so whatever the client sends for it, an empty string included, reaches the
        /// procedure.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.SMSInfoDetail obj)
        {
            AppCode.BO.MessageDetail md = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            // A new record (SMSSettingID 0) needs P_Save and an existing one needs P_Update. A
            // missing right returns an empty MessageName.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/SMSSetting.aspx", obj.SMSSettingID == 0 ? "P_Save" : "P_Update"))
            {
                md.MessageName = "";
                return md;
            }
            try
            {
                Database.Common.ParameterList param = new Database.Common.ParameterList();
                string proceduereName = "Pro_SMS_SMSDetail";
                param.Add(new Database.Common.SQLParameter("@SMSSettingID", obj.SMSSettingID));
                // @SMSSettingID must remain param[0]. It is the InputOutput parameter whose value
                // after execution becomes MessageID.
                param[0].ParameterDirection = ParameterDirection.InputOutput;
                param.Add(new Database.Common.SQLParameter("@SenderID", obj.SenderID));
                param.Add(new Database.Common.SQLParameter("@APIUserName", obj.APIUserName));
                param.Add(new Database.Common.SQLParameter("@APIPassword", obj.APIPassword));
                param.Add(new Database.Common.SQLParameter("@URL", obj.URL));
                param.Add(new Database.Common.SQLParameter("@URLParameter", obj.URLParameter));
                param.Add(new Database.Common.SQLParameter("@PSplit", obj.PSplit));
                param.Add(new Database.Common.SQLParameter("@SuccessCode", obj.SuccessCode));
                param.Add(new Database.Common.SQLParameter("@IsDefault", obj.IsDefault));
                param.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                param.Add(new Database.Common.SQLParameter("@CentreID", obj.CentreID));
                // The current user's ID is passed as @LoginID on both insert and update.
                param.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.SMSSettingID == 0)
                    param.Add(new Database.Common.SQLParameter("@Action", "I"));
                else
                    param.Add(new Database.Common.SQLParameter("@Action", "U"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proceduereName, param, (int)Database.CommonExecution.ExecutionType.Stored_Procedure);

                // MessageID is whatever the procedure left in @SMSSettingID.
                md.MessageID = Convert.ToInt32(param[0].ParameterValue);

                if (obj.SMSSettingID == 0)
                    md.MessageName = "Save Done";
                else
                    md.MessageName = "Modify Done";

                return md;
            }
            catch (Exception ex)
            {
                // An empty MessageName is the failure signal, the same as for the missing-right
                // case above.
                md.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return md;
            }
        }

        /// <summary>
        /// Returns drop-down items chosen by BindFor. ddlcentre gives active, undeleted centres,
        /// ddlSMStype gives the head details whose HeadCode equals Code, and any other value gives
        /// null. There is no try/catch, so a query or conversion failure reaches the web-method
        /// caller instead of being logged.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            #region Bind Header Name ComboBox

            if (BindFor == "ddlcentre")
            {
                AppCode.BO.CentreInfoDetailList objList = new AppCode.BO.CentreInfoDetailList();
                DataTable dt = null;
                // Code plays no part in this list.
                string Query = "select * from Company_CentreDetail with (nolock) where Deleted=0 and Active=1";
                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.CentreInfoDetail ci = new AppCode.BO.CentreInfoDetail();
                    ci.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    ci.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objList.Add(ci);
                }
                // A placeholder with CentreID 0 and the text choose goes in at index 0, ahead of
                // the real centres. The SMS-type list gets no such entry.
                AppCode.BO.CentreInfoDetail obj = new AppCode.BO.CentreInfoDetail();
                obj.CentreID = 0;
                obj.CentreName = "choose";
                objList.Insert(0, obj);
                return objList;
                #endregion

            }
            else if (BindFor == "ddlSMStype")
            {
                AppCode.BO.HeadDetailList objList = new AppCode.BO.HeadDetailList();
                DataTable dt = null;
                // A null Code becomes an empty string, and each single quote is doubled so it
                // stays inside the SQL literal: a'b is sent as 'a''b'.
                string Query = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? string.Empty).Replace("'", "''") + "'";
                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.HeadDetail ci = new AppCode.BO.HeadDetail();
                    ci.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                    ci.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                    objList.Add(ci);
                }
                return objList;
            }
            else
                return null;
        }
        /// <summary>
        /// Marks the setting with the given SMSSettingID as deleted and stamps MAT and MBY. Without
        /// P_Delete the message comes back unset. Otherwise MessageID 1 with Work Done is returned
        /// whenever the update throws nothing, since str is never read.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail DeleteSMSSetting(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.MessageDetail messageDetail = new AppCode.BO.MessageDetail();
            string str = string.Empty;
            try
            {
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/SMSSetting.aspx", "P_Delete")) return messageDetail;
                VeltaVex.AlertMessage.Insert("update SMS_SMSSetting set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where SMSSettingID=" + ID.ToString() + "", out str);
                messageDetail.MessageID = 1;
                messageDetail.MessageName = "Work Done";

                return messageDetail;
            }
            catch (Exception ex)
            {
                // A failure is logged and returns the same unset message as a missing right.
                Common.GlobalMethods.WriteError(ex.Message);
                return messageDetail;
            }
        }
        #endregion



    }
}
