/*
 * Lets a logged-in user change their own password. Page_Load first sends visitors without a
 * session to the start page. It then loads the caller's permission row for the encoded navigation
 * ID in the query string, and SetPermissionDetail copies its flags into hidden fields; any failure
 * in that step redirects to the access-denied anchor. ModifyUserPassword is a page method called
 * from the browser: it checks the old password against the stored one before writing the new one.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using AppCode.BO;
using Security.BusinessLogic.UserAccess;
using VeltaVex;


namespace LabMS.Navigation.Dashboard
{
    public partial class ChangeUserPassword : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

            // A missing session redirects to the start page before any permission lookup.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {

                // The Navigation query value arrives encoded and, once decoded, must parse as a
                // 16-bit integer (-32768 to 32767); a missing key, bad text or larger number
                // throws into the catch below and redirects to access denied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable NavigationPermission;
                // UserType 0 looks permissions up by the user's role; any other type looks them up
                // by the user's own ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    NavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(NavigationPermission);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Set Permission Detail 
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Only the first row is read; an empty table throws here, is logged and rethrown,
                // and Page_Load's catch turns it into an access-denied redirect.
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


        [System.Web.Services.WebMethod]
        public static object ModifyUserPassword(string OLD, string NEW, string CONFIRM)
        {
            MessageDetail objRM = new MessageDetail();
            try
            {
                // The stored password is decoded and then compared with OLD by ordinal string
                // equality, so case and spacing must match exactly.
                string pass = Security.Encryption.Decode(VeltaVex.AlertMessage.Get_details("select Password from USer_UserDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'"));
                if (pass == OLD)
                {

                    string msg = "";
                       // The new value is encoded first, and any single quotes in the encoded text
                       // are then doubled so it stays one SQL string literal.
                       VeltaVex.AlertMessage.Insert("update User_UserDetail set Password='" + Security.Encryption.Encode(NEW).Replace("'", "''") + "' where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'", out msg);
                        // Here MessageID 0 means success and 1 means failure, the reverse of
                        // SaveDigitalCard's convention.
                        objRM.MessageID = 0;
                        objRM.MessageName = "Modify Success";
                }
                else
                {
                    objRM.MessageID = 1;
                    objRM.MessageName = "Old Password is InCorrect " ;
                }

                return objRM;
            }
            catch (Exception ex)
            {
                // Database or decoding errors are logged and reported to the browser as a failure
                // instead of being thrown.
                objRM.MessageID = 1;
                objRM.MessageName = "Access Denied Software Error";
                GlobalMethods.WriteError(ex.Message);
                return objRM;
            }
        }



    }
}
