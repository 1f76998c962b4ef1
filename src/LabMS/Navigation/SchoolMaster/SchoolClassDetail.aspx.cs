/*
 * Serves the page that maintains school classes. Page_Load checks the session and runs the same
 * permission lookup as the sibling SchoolMaster pages, filling four hidden fields from the first
 * View_NavigationPermission row. The browser then calls the static web methods to list non-deleted
 * classes, load one by id, test whether a code is taken, save through Pro_SchoolMaster_ClassDetail
 * and soft-delete. Save and DeleteClassByID check P_Save, P_Update or P_Delete for this page again
 * on the server before touching data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Security.BusinessLogic.UserAccess;
using Common;
using AppCode.BO;
using System.Data;
using System.Web.Services;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using Database.DatabaseHelper;
using Database.Common;

namespace LabMS.Navigation.SchoolMaster
{
    public class SchoolClassDetail : System.Web.UI.Page
    {
        #region Global Declaration
        protected HiddenField hdfclassid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
        #endregion

        #region Form detail
        /// <summary>
        /// An invalid session goes to the start page; a bad or missing Navigation value, a failed
        /// lookup or no permission row goes to the access-denied anchor through the catch.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
                return;
            }
            try
            {
                int navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable Button;
                // UserType 0 reads permissions by role; every other user type reads them by user
                // id.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    Button = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    Button = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigation + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                SetPermissionDetail(Button);
            }
            catch (Exception ex)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first permission row is used; an empty table throws, and the error is logged
        /// and rethrown so Page_Load redirects.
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

        #region Delete Details By ID
        /// <summary>
        /// Soft-deletes the class only when no section row with Deleted=0 in
        /// OnlineExam_ClassSectionDetail points to it; if one does, the NOT IN condition matches no
        /// row and nothing changes. The caller gets back the ack text from Insert, so the outcome
        /// must be read from that string.
        /// </summary>
        [WebMethod]
        public static string DeleteClassByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            if (!UserSession.HasRight("Navigation/SchoolMaster/SchoolClassDetail.aspx", "P_Delete")) return "";
            try
            {
                string ack = "";
                VeltaVex.AlertMessage.Insert("update OnlineExam_ClassDetail set Deleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where ClassID='" + ID + "' and ClassID not in (select ClassID from OnlineExam_ClassSectionDetail where Deleted=0)", out ack);
                return ack;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        #endregion

        #region Details List
        /// <summary>
        /// Lists classes with Deleted=0, active and inactive alike. Null means no session; on an
        /// error the rows built so far are logged and returned.
        /// </summary>
        [WebMethod]
        public static SchoolMasterDetailInfoList GetClassDetail()
        {
            if (!UserSession.CheckSession()) return null;
            SchoolMasterDetailInfoList List = new SchoolMasterDetailInfoList();
            try
            {
                string Query = "select * from OnlineExam_ClassDetail with (nolock) where Deleted=0";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    SchoolMasterDetailInfo obj = new SchoolMasterDetailInfo();
                    obj.ClassCode = dt.Rows[i]["Code"].ToString();
                    obj.ClassName = dt.Rows[i]["ClassName"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    List.Add(obj);
                }
                return List;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return List;
            }
        }
        #endregion

        #region Details About Class in Detail Form
        /// <summary>
        /// This query has no Deleted filter, so the id of a soft-deleted class still loads. With no
        /// match an object with default values comes back; with several rows the last one wins.
        /// </summary>
        [WebMethod]
        public static SchoolMasterDetailInfo GetClassByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            SchoolMasterDetailInfo obj = new SchoolMasterDetailInfo();
            try
            {
                //Common SQL Query
                string Query = "select * from OnlineExam_ClassDetail with (nolock) where ClassID=" + ID.ToString();
                //Datatable query
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.ClassCode = dt.Rows[i]["Code"].ToString();
                    obj.ClassName = dt.Rows[i]["ClassName"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }
        #endregion

        #region Save Details
        /// <summary>
        /// ClassID 0 means insert (right P_Save, action "I", text "Save Done"); any other value
        /// means update (P_Update, "U", "Modify Done"). Code uniqueness is not tested here;
        /// CodeExist is a separate call.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(SchoolMasterDetailInfo obj)
        {
            MessageDetail msg = new MessageDetail();
            if (!UserSession.CheckSession()) return null;
            if (!UserSession.HasRight("Navigation/SchoolMaster/SchoolClassDetail.aspx", obj.ClassID == 0 ? "P_Save" : "P_Update"))
            {
                msg.MessageName = "";
                return msg;
            }
            try
            {
                //Global Parameter
                ParameterList parameterList = new ParameterList();
                string ProcedureName = "Pro_SchoolMaster_ClassDetail";
                //Assigning parameter list
                parameterList.Add(new SQLParameter("@ClassID", obj.ClassID));
                // @ClassID must stay at index 0 and is InputOutput, because MessageID is read from
                // parameterList[0] after execution.
                parameterList[0].ParameterDirection = ParameterDirection.InputOutput;
                parameterList.Add(new SQLParameter("@Code", obj.ClassCode));
                parameterList.Add(new SQLParameter("@ClassName", obj.ClassName));
                parameterList.Add(new SQLParameter("@Active", obj.Active));
                parameterList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                //Execution Passage
                if (obj.ClassID == 0)
                {
                    parameterList.Add(new SQLParameter("@Action", "I"));
                }
                else
                {
                    parameterList.Add(new SQLParameter("@Action", "U"));
                }
                //Command
                ExecuteQuery.ExecuteNonQuery(ProcedureName, parameterList, 0);
                //Messege ID
                msg.MessageID = Convert.ToInt32(parameterList[0].ParameterValue);
                if (obj.ClassID == 0)
                {
                    msg.MessageName = "Save Done";
                }
                else
                {
                    msg.MessageName = "Modify Done";
                }
                return msg;
            }
            catch (Exception ex)
            {
                // A failure and a refused right both return an empty MessageName; the cause is
                // only in the error log.
                msg.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return msg;
            }
        }
        #endregion

        /// <summary>
        /// Returns "OK" when the code is already used and an empty string when it is free or the
        /// query fails; null means no session. The count has no Deleted filter, so the code of a
        /// soft-deleted class still counts as used.
        /// </summary>
        [WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                // Null becomes empty text and single quotes are doubled for the SQL literal, so
                // the input O'Neil is sent as 'O''Neil' and matches a stored O'Neil.
                string count = VeltaVex.AlertMessage.Get_details("select count(*) from OnlineExam_ClassDetail with (nolock) where Code='" + (Code ?? "").Replace("'", "''") + "'");
                if (count == "0")
                {
                    return "";
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
    }
}
