/*
 * Serves a lab page for maintaining investigation comments stored in LabMaster_CommentDetail.
 * Page_Load finds the caller's permission row for the navigation entry and copies its save,
 * update, delete and print flags into hidden fields. The static web methods answer client calls to
 * list, load, save, check and soft-delete comments. Each web method first checks the session and
 * returns null when that check fails, and Save and DeleteCommentByID also check the matching right
 * by page path. Failures are logged through Common.GlobalMethods.WriteError and turned into empty
 * or partly filled results instead of exceptions.
 */
using AppCode.BO;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security;
using Security.BusinessLogic;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;


namespace LabMS.Navigation.Labourtary
{
    public partial class InvestigationComment : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirects to the start page before any permission lookup when the session view check
            // fails.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation query value is decoded and must fit Int16. A missing value, or
                // one above 32767, throws here and lands in the catch, which sends the user to the
                // access-denied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable NavigationAuthority;
                // User type 0 takes its permissions from its role, and any other type from rows
                // keyed to the user itself.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    NavigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                // An empty permission table makes SetPermissionDetail throw, so the catch below
                // redirects to access denied.
                SetPermissionDetail(NavigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first permission row is read. With no rows the indexer throws, and the message
        /// is logged and the exception rethrown for Page_Load to handle.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // The flags go into hidden fields as text so the page's client script can read
                // them.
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

        [WebMethod]
        public static AppCode.BO.CommentInfoDetailList GetCommentInfoDetail()
        {
            if (!UserSession.CheckSession())
                return null;

            AppCode.BO.CommentInfoDetailList obj = new AppCode.BO.CommentInfoDetailList();
            try
            {

                // Returns only rows that are not soft-deleted, but inactive comments too, with
                // their Active flag copied for the client.
                string query = "select * from LabMaster_CommentDetail with (nolock) where Deleted=0";
                var dt = AlertMessage.FillDataTable(query);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    AppCode.BO.CommentInfoDetail objcmnt = new AppCode.BO.CommentInfoDetail();
                    objcmnt.CommentHead = dt.Rows[j]["CommentHead"].ToString();
                    objcmnt.CommentHtml = dt.Rows[j]["CommentHtml"].ToString();
                    objcmnt.Active = Convert.ToBoolean(dt.Rows[j]["Active"]);
                    objcmnt.CommentID = Convert.ToInt32(dt.Rows[j]["CommentID"]);
                    obj.Add(objcmnt);
                }


                return obj;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // A row that fails conversion ends the loop, so the caller gets the comments added
                // before it rather than an error.
                return obj;
            }
        }
        [WebMethod]
        public static AppCode.BO.CommentInfoDetail GetCommentInfoByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;

            AppCode.BO.CommentInfoDetail obj = new AppCode.BO.CommentInfoDetail();
            try
            {

                // There is no Deleted filter here, so a soft-deleted comment can still be loaded
                // by its ID.
                string query = "select * from LabMaster_CommentDetail with (nolock) where CommentID=" + ID.ToString(); ;
                var dt = AlertMessage.FillDataTable(query);
                // With no matching row the default object comes back unchanged, and with several
                // rows the last row's values win.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    obj.CommentHead = dt.Rows[j]["CommentHead"].ToString();
                    obj.CommentHtml = dt.Rows[j]["CommentHtml"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[j]["Active"]);
                    obj.CommentID = Convert.ToInt32(dt.Rows[j]["CommentID"]);
                }


                return obj;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }
        [WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.CommentInfoDetail obj)
        {
            AppCode.BO.MessageDetail stat = new AppCode.BO.MessageDetail();
            // The MessageDetail is built before the session check, but a failed check still
            // returns null rather than that object.
            if (!UserSession.CheckSession())
                return null;
            // A CommentID of 0 means a new comment and needs P_Save, and any other ID is an edit
            // and needs P_Update. A null payload or a missing right returns an empty MessageName.
            if (obj == null || !UserSession.HasRight("Navigation/Labourtary/InvestigationComment.aspx", obj.CommentID == 0 ? "P_Save" : "P_Update"))
            {
                stat.MessageName = "";
                return stat;
            }

            try
            {
                ParameterList lstparameters = new ParameterList();
                string Procedurename = "Pro_Master_CommentInfoDetail";
                lstparameters.Add(new SQLParameter("@CommentID", obj.CommentID));
                // @CommentID must stay at index 0 and be InputOutput, because after the call the
                // ID written back by the procedure is read from lstparameters[0].
                lstparameters[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                lstparameters.Add(new SQLParameter("@CommentHead", obj.CommentHead));
                lstparameters.Add(new SQLParameter("@CommentHtml", obj.CommentHtml));
                lstparameters.Add(new SQLParameter("@Active", obj.Active));
                lstparameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.CommentID == 0)
                    lstparameters.Add(new SQLParameter("@Action", "I"));
                else
                    lstparameters.Add(new SQLParameter("@Action", "U"));

                ExecuteQuery.ExecuteNonQuery(Procedurename, lstparameters, 0);
                // For an insert this is the ID the procedure writes back, and for an update it is
                // whatever the procedure leaves in the parameter.
                stat.MessageID = Convert.ToInt32(lstparameters[0].ParameterValue);

                if (obj.CommentID == 0)
                    stat.MessageName = "Save Done";
                else
                    stat.MessageName = "Modify Done";
                return stat;
            }
            catch (Exception ex)
            {
                stat.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return stat;
            }
        }

        [WebMethod]
        public static string CodeAvailable(string Code)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                // Counts every row with that head, deleted ones included. A null Code is searched
                // as empty text, and single quotes are doubled so the text stays one SQL literal.
                var res = AlertMessage.Get_details("select count(*) from LabMaster_CommentDetail with (nolock) where CommentHead='" + (Code ?? "").Replace("'", "''") + "'");
                // Returns empty text when no row has the head and OK when one does. An exception
                // also yields empty text, the same answer as no match.
                if (res == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        [WebMethod]
        public static AppCode.BO.MessageDetail DeleteCommentByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;

            AppCode.BO.MessageDetail obj = new AppCode.BO.MessageDetail();
            if (!UserSession.HasRight("Navigation/Labourtary/InvestigationComment.aspx", "P_Delete"))
            {
                obj.MessageName = "";
                return obj;
            }
            try
            {
                string SSID = "";
                // This is a soft delete: the row stays but is flagged Deleted, with the change
                // time and the user ID recorded in MAT and MBY.
                AlertMessage.Insert("update LabMaster_CommentDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where CommentID=" + ID.ToString(), out SSID);
                // MessageID 1 is set after any update that completes, even if no row had that ID.
                obj.MessageID = 1;
                obj.MessageName = "Work Done";
                return obj;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // On failure the object is returned without MessageID or MessageName being set
                // here.
                return obj;
            }
        }
    }
}
