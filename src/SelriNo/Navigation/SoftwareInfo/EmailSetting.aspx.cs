/*
 * Manages the email sender settings page. Page load copies the user's permission flags for the
 * navigation entry into hidden fields. Static web methods then serve the client's grid, edit form,
 * dropdowns, a check for an existing default, save and soft delete. Reads from the email grid view
 * blank the password before returning it, and Save restores a blank password from the stored row
 * when editing, so leaving the password empty keeps the current one. Every web method checks the
 * session first; Save and DeleteEmailSetting also check the page's rights on the server.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security.BusinessLogic.UserAccess;
using Security;
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;

namespace SelriNo.Navigation.SoftwareInfo
{
    public class EmailSetting : Page
    {
        protected HiddenField hdfemailsetupid;
        /// <summary>
        /// These four fields hold the text of the P_ permission columns, set by SetPermissionDetail
        /// and read by the page script.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        #region PageLoad

        protected void Page_Load(object sender, EventArgs e)
        {
            // A lost session redirects to the start page. The one-argument Redirect ends the
            // response, so the code below does not run for that request.
            if (!(GlobalProperties.SessionView()))
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }
            try
            {
                // A missing or undecodable Navigation value, or one outside the Int16 range,
                // throws into the catch, which sends the user to the access-denied anchor.
                int nav = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // UserType 0 takes role permissions; other user types take permissions granted per
                // user.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nav + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nav + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                SetPermissionDetail(dt);
            }
            catch (Exception ex)
            {                
                 Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));//Access Denied 
            }
        }

        /// <summary>
        /// Copies the first permission row into the hidden fields. An empty table throws on
        /// Rows[0]; the error is logged and rethrown so that Page_Load redirects.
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
        #endregion

        #region Web Method

        

        /// <summary>
        /// Builds one EmailDetail per row of the email grid view. With no session it returns null.
        /// On a conversion error it logs and returns whatever rows were already added.
        /// </summary>
        [WebMethod]
        public static EmailDetailList GetEmailDetail()
        {
            if (!(UserSession.CheckSession())) { return null; }
            EmailDetailList obj = new EmailDetailList();
            try
            {

                string strQry = @"select * from View_GridEmailDetail with (nolock)";

                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    EmailDetail objBE = new EmailDetail();
                    objBE.EmailSetupID = Convert.ToInt32(dt.Rows[i]["EmailSetupID"]);
                    objBE.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objBE.EmailTypeID = dt.Rows[i]["EmailTypeID"].ToString();
                    objBE.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objBE.EmailType = dt.Rows[i]["EmailType"].ToString();
                    objBE.EmailID = dt.Rows[i]["EmailID"].ToString();
                    // The stored password is never placed in the reply. Save depends on this
                    // pairing: an empty password coming back means the existing one is kept.
                    objBE.Password = string.Empty;
                    objBE.SMTP = dt.Rows[i]["SMTP"].ToString();
                    objBE.Port = dt.Rows[i]["Port"].ToString();
                    objBE.IsDefault = Convert.ToBoolean(dt.Rows[i]["IsDefault"]);
                    objBE.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);

                    obj.Add(objBE);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        /// <summary>
        /// Fills one EmailDetail, with the last matching row winning. With no match it returns a
        /// fresh object with default values; CentreName is not set here.
        /// </summary>
        [WebMethod]
        public static EmailDetail GetEmailByID(int ID)
        {
            if (!(UserSession.CheckSession())) { return null; }
            EmailDetail obj = new EmailDetail();
            try
            {

                string strQry = @"select * from View_GridEmailDetail with (nolock) where EmailSetupID=" + ID;

                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.EmailSetupID = Convert.ToInt32(dt.Rows[i]["EmailSetupID"]);
                    obj.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    obj.EmailTypeID = dt.Rows[i]["EmailTypeID"].ToString();
                    obj.EmailType = dt.Rows[i]["EmailType"].ToString();
                    obj.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obj.Password = string.Empty;
                    obj.SMTP = dt.Rows[i]["SMTP"].ToString();
                    obj.Port = dt.Rows[i]["Port"].ToString();
                    obj.IsDefault = Convert.ToBoolean(dt.Rows[i]["IsDefault"]);
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        [WebMethod]
        public static MessageDetail Save(EmailDetail obj)
        {
            MessageDetail o = new MessageDetail();
            if (!(UserSession.CheckSession())) { return null; }
            // EmailSetupID 0 is a new setting checked against P_Save; any other ID is an update
            // checked against P_Update. A refused right gives an empty MessageName.
            if (!UserSession.HasRight("Navigation/SoftwareInfo/EmailSetting.aspx", obj.EmailSetupID == 0 ? "P_Save" : "P_Update"))
            {
                o.MessageName = "";
                return o;
            }
            try
            {
                ParameterList parameters = new ParameterList();

                string strSP = "Pro_Email_EmailDetail";

                // For an edit with a null or empty password, the stored password is read back
                // first so the update does not blank it. A new setting keeps whatever password was
                // sent, even an empty one.
                if (obj.EmailSetupID != 0 && string.IsNullOrEmpty(obj.Password))
                    obj.Password = AlertMessage.Get_details("select Password from View_GridEmailDetail with (nolock) where EmailSetupID=" + obj.EmailSetupID);

                parameters.Add(new SQLParameter("@EmailSetupID", obj.EmailSetupID));
                parameters[0].ParameterDirection = ParameterDirection.InputOutput;
                parameters.Add(new SQLParameter("@CentreID", obj.CentreID));
                parameters.Add(new SQLParameter("@EmailTypeID", obj.EmailTypeID));
                parameters.Add(new SQLParameter("@EmailID", obj.EmailID));
                parameters.Add(new SQLParameter("@Password", obj.Password));
                parameters.Add(new SQLParameter("@SMTP", obj.SMTP));
                parameters.Add(new SQLParameter("@Port", obj.Port));
                parameters.Add(new SQLParameter("@IsDefault", obj.IsDefault));
                parameters.Add(new SQLParameter("@Active", obj.Active));
                parameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));


                if (obj.EmailSetupID == 0)
                    parameters.Add(new SQLParameter("@Action", "I"));
                else
                    parameters.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(strSP, parameters, ExecuteQuery.DataBaseType.ApplicationConnection);
                // MessageID carries the ID the procedure left in @EmailSetupID, which is how the
                // client learns the ID of a newly inserted setting.
                o.MessageID = Convert.ToInt32(parameters[0].ParameterValue);
                if (obj.EmailSetupID == 0)
                    o.MessageName = "Save Done";
                else
                    o.MessageName = "Modify Done";

                return o;
            }
            catch (Exception ex)
            {
                // A failure is logged and reported with an empty MessageName, the same signal as a
                // refused right.
                o.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return o;
            }
        }

        /// <summary>
        /// Returns Object because the two branches return different list types, and the client
        /// tells them apart by the BindFor it sent. Any other BindFor, or no session, returns null.
        /// </summary>
        [WebMethod]
        public static Object BindComboBox(String BindFor , string Code)
        {
            if (!(UserSession.CheckSession())) { return null; }
            if (BindFor == "ddlcentre")
            {
                CentreInfoDetailList oData = new CentreInfoDetailList();
                string strQry = @"select * from Company_CentreDetail with (nolock) where Deleted=0 and Active=1";
                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    CentreInfoDetail obj = new CentreInfoDetail();
                    obj.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    obj.CentreName = dt.Rows[i]["CentreName"].ToString();
                    oData.Add(obj);
                }
                // A placeholder with CentreID 0 and the text "choose" is inserted at the top of
                // the list, ahead of the active, undeleted centres.
                CentreInfoDetail objs = new CentreInfoDetail();
                objs.CentreID = 0;
                objs.CentreName = "choose";
                oData.Insert(0, objs);
                return oData;
            }
            else if (BindFor == "ddlemailtype")
            {
                HeadDetailList oData = new HeadDetailList();
                // A null Code is treated as empty, and single quotes are doubled inside the
                // literal. For example, O'Brien becomes 'O''Brien', so the quote stays part of the
                // value.
                string strQry = @"select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HeadDetail obj = new HeadDetail();
                    obj.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                    obj.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                    oData.Add(obj);
                }
                return oData;
            }
            else
                return null;
        }

        /// <summary>
        /// The Code argument is not used in the query. It counts settings flagged IsDefault across
        /// the whole table, with no Deleted filter. It returns "" when none exist and "OK"
        /// otherwise; a failed lookup also returns "", which looks the same as none.
        /// </summary>
        [WebMethod]
        public static string CodeExist(string Code)
        {
            if (!(UserSession.CheckSession())) { return null; }
            try
            {
                string strQry = @"select count(*) from Email_EmailSetting with (nolock) where IsDefault=1";
                string count = AlertMessage.Get_details(strQry);
                if (count == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        [WebMethod]
        public static MessageDetail DeleteEmailSetting(int ID)
        {
            if (!(UserSession.CheckSession())) { return null; }
            MessageDetail obj = new MessageDetail();
            // A refused delete right returns a new MessageDetail with nothing set, which the
            // client has to read as a failure.
            if (!UserSession.HasRight("Navigation/SoftwareInfo/EmailSetting.aspx", "P_Delete")) { return obj; }
            try
            {
                string id = "";

                // Soft delete by setup ID, stamping the modification time and user. No check is
                // made for a default or for other settings before it runs.
                AlertMessage.Insert((@"update Email_EmailSetting set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where EmailSetupID=" + ID), out id);
                obj.MessageID = 1;
                obj.MessageName = "Work Done";
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }
        #endregion

    }
}
