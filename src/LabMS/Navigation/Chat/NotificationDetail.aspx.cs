/*
 * Backs a notification management page and the web methods its page script calls. Page_Load checks
 * the session, decodes the Navigation query value, loads the permission row by role or by user,
 * and SetPermissionDetail copies its four flags into hidden fields. Any failure in that sequence
 * redirects to the access-denied anchor. The web methods list all notifications, fetch one by ID,
 * soft-delete one, insert or update one through the Pro_Chat_NotificationDetail procedure, and
 * fill the role dropdown. Every method checks the session, and deleting and saving also require a
 * page right from UserSession.HasRight.
 */
using AppCode;
using System;
using System.Data;
using Common;
using Database;
using Database.Common;
using Database.DatabaseHelper;
using System.Globalization;
using AppCode.BO;
using Security;
using Security.BusinessLogic.UserAccess;
using System.Data.SqlClient;
using System.Web.Services;

namespace LabMS.Navigation.Chat
{
    public class NotificationDetail : System.Web.UI.Page
    {
        /// <summary>
        /// hdfadd, hdfupdate, hdfdelete and hdfprint below receive the permission flags in
        /// SetPermissionDetail.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hdfnotificationid;
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the response, so a lapsed session never reaches the
            // permission lookup.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing parameter, a value Decode cannot handle, or a result outside the Int16
                // range throws, and the catch turns that into an access-denied redirect.
                int Navigation = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // A UserType of 0 reads permissions by role; any other type reads them by user ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation + " and UserID=" + GlobalProperties.UserLogin.UserID);
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Only the first row is read, so an empty lookup throws at Rows[0]. The error is logged
        /// and rethrown so that Page_Load denies access instead of rendering the page.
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

        /// <summary>
        /// Returns every row of View_GridNotificationDetail, with no filter by user or role. It
        /// returns null on a failed session check, and on an error it returns the rows mapped so
        /// far.
        /// </summary>
        [WebMethod]
        public static NotificationChatDetailList GetNotificationDetail()
        {
            if (!UserSession.CheckSession())
                return null;
            NotificationChatDetailList objnotification = new NotificationChatDetailList();
            try
            {
                string query = "select * from View_GridNotificationDetail with (nolock)";       
                DataTable dt= VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    NotificationChatDetail obj = new NotificationChatDetail();
                    obj.NotificationID = Convert.ToInt32(dt.Rows[i]["NotificationID"]);
                    obj.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    obj.RoleName = dt.Rows[i]["RoleName"].ToString();
                    obj.Notification = dt.Rows[i]["Notification"].ToString();
                    obj.NotificationDate = dt.Rows[i]["NotificationDate"].ToString();
                    obj.NotificationTime= dt.Rows[i]["NotificationTime"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.NotificationIcon= dt.Rows[i]["NotificationIcon"].ToString();
                    // Each mapped notification is added in the order the view returns it; a DBNull
                    // in NotificationID, RoleID or Active throws and stops the loop.
                    objnotification.Add(obj);

                }
                return objnotification;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objnotification;
            }
        }

        [WebMethod]
        public static string DeleteNotificationByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            // The delete right is checked against this page's path. A user without P_Delete gets
            // an empty string, which matches the value returned after a failed update, while a
            // lapsed session gets null.
            if (!UserSession.HasRight("Navigation/Chat/NotificationDetail.aspx", "P_Delete"))
                return "";

            try
            {
                string strResult = "";
                // The row is not removed. Deleted is set to 1, with MAT and MBY recording the time
                // and the acting user. The method returns whatever text Insert puts in strResult.
                VeltaVex.AlertMessage.Insert("update Chat_NotificationDetail set Deleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where NotificationID='" + ID + "'", out strResult);

                return strResult;

            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty NotificationChatDetail, not null, when no row matches. RoleName is not
        /// filled here, unlike in the list method.
        /// </summary>
        [WebMethod]
        public static NotificationChatDetail GetNotificationByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            NotificationChatDetail obj = new NotificationChatDetail();
            try
            {
                string query = "select * from View_GridNotificationDetail with (nolock) where  NotificationID=" + ID;
                DataTable dt= VeltaVex.AlertMessage.FillDataTable(query);
                // Every matching row overwrites the same object, so if the view ever returned
                // several rows for one ID, the last one would win.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.NotificationID = Convert.ToInt32(dt.Rows[i]["NotificationID"]);
                    obj.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    obj.Notification = dt.Rows[i]["Notification"].ToString();

                    obj.NotificationDate = dt.Rows[i]["NotificationDate"].ToString();
                    obj.NotificationTime = dt.Rows[i]["NotificationTime"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.NotificationIcon = dt.Rows[i]["NotificationIcon"].ToString();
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
        public static MessageDetail Save(NotificationChatDetail obj)
        {
            MessageDetail objMessageDetail = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            // An ID of 0 means a new record and needs P_Save; any other ID is an edit and needs
            // P_Update. Without the right, the caller gets a MessageDetail whose MessageName is
            // empty.
            if (!UserSession.HasRight("Navigation/Chat/NotificationDetail.aspx", obj.NotificationID == 0 ? "P_Save" : "P_Update"))
            {
                objMessageDetail.MessageName = "";
                return objMessageDetail;
            }
            try
            {
                ParameterList parameters = new ParameterList();
                string procedure;
                procedure = "Pro_Chat_NotificationDetail";

                // @NotificationID must stay the first parameter. It is marked InputOutput, and
                // parameters[0] is read back after the call to get the ID the procedure returns.
                parameters.Add(new SQLParameter("@NotificationID", obj.NotificationID));
                parameters[0].ParameterDirection = ParameterDirection.InputOutput;

                parameters.Add(new SQLParameter("@RoleID", obj.RoleID));
                parameters.Add(new SQLParameter("@Notification", obj.Notification));
                // The date must be exactly two-digit day, two-digit month and four-digit year
                // separated by slashes, and the time must be 24-hour HH:mm, for example "14:30".
                // Any other form throws FormatException, and the catch returns an empty
                // MessageName.
                parameters.Add(new SQLParameter("@NotificationDate", DateTime.ParseExact(obj.NotificationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@NotificationTime", DateTime.ParseExact(obj.NotificationTime, "HH:mm", CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@Active", obj.Active));
                parameters.Add(new SQLParameter("@NotificationIcon", obj.NotificationIcon));

                parameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                // The action flag follows the same ID-is-zero rule as the right check above: "I"
                // inserts and "U" updates.
                if (obj.NotificationID == 0)
                    parameters.Add(new SQLParameter("@Action", "I"));
                else
                    parameters.Add(new SQLParameter("@Action", "U"));

                ExecuteQuery.ExecuteNonQuery(procedure, parameters, 0);

                // The procedure's output ID is returned as MessageID, so after an insert the
                // caller learns the new notification's ID. MessageName tells an insert apart from
                // an edit.
                objMessageDetail.MessageID = Convert.ToInt32(parameters[0].ParameterValue);
                if (obj.NotificationID == 0)
                    objMessageDetail.MessageName = "Save Done";
                else
                    objMessageDetail.MessageName = "Modify Done";


                return objMessageDetail;
            }
            catch (Exception ex)
            {
                // On failure MessageName is empty and MessageID is never assigned, so callers can
                // detect the error from the empty name.
                objMessageDetail.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objMessageDetail;
            }
        }

        /// <summary>
        /// Unlike the other methods here, a failed session check returns an empty RoleInfoList
        /// rather than null. Only "ddlrole" fills the list, with every role whose Deleted is 0; any
        /// other BindFor also yields the empty list, and no placeholder entry is added.
        /// </summary>
        [WebMethod]
        public static Object BindComboBox(string BindFor)
        {
            RoleInfoList objState = new RoleInfoList();
            if (!UserSession.CheckSession())
                return objState;
            if (BindFor == "ddlrole")
            {
                string query = "select * from User_RoleDetail with (nolock) where Deleted=0";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    RoleInfo obj = new RoleInfo();
                    obj.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    obj.RoleName = dt.Rows[i]["RoleName"].ToString();
                    objState.Add(obj);
                }
                return objState;
            }
            return objState;
        }
    }
}
