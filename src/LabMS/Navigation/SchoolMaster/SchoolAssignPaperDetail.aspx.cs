/*
 * Serves the page that assigns paper sets to students for online exams. Page_Load checks the
 * session and decodes the Navigation query value. It then reads the matching
 * View_NavigationPermission row, by role when UserType is 0 and by user otherwise, and copies its
 * four permission flags into hidden fields for the client script. The browser calls the static web
 * methods to list or fetch assignments from View_OnlineExam_AssignStudentInfo, fill the student
 * and paper-set drop-downs, test whether a student/paper pair already exists, save through a
 * stored procedure and soft-delete. Every web method checks the session first, and Save and
 * DeleteDetailListByID also check the page right that matches the action.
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
    public class SchoolAssignPaperDetail : System.Web.UI.Page
    {
        #region Global Declaration
        protected HiddenField hdfassignpaperid;
        /// <summary>
        /// These four fields receive P_Save, P_Update, P_Delete and P_Print from
        /// SetPermissionDetail so the client can show or hide actions; Save and
        /// DeleteDetailListByID check the same rights again on the server.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
        #endregion

        #region Form detail
        protected void Page_Load(object sender, EventArgs e)
        {
            // An invalid session sends the user to the start page, and the return keeps the
            // permission lookup below from running.
            if (!GlobalProperties.SessionView())
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
                return;
            }
            try
            {
                // The Navigation value arrives encoded and is decoded, then read as a 16-bit
                // number; a missing parameter, non-numeric text or a value past Int16 range such
                // as 40000 throws, and the catch redirects to access denied.
                int navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable Button;
                // UserType 0 looks permissions up by role; any other user type looks them up by
                // the user's own id.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    Button = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    Button = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigation + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                // If the view returns no row, SetPermissionDetail throws on Rows[0] and the catch
                // below treats it as no access.
                SetPermissionDetail(Button);
            }
            catch (Exception ex)
            {
                // Any failure in decoding, lookup or copying the flags ends at the access-denied
                // anchor of the start page.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only row 0 is read, so extra rows for the same navigation id are ignored; an empty table
        /// throws, which is logged and rethrown with throw; so Page_Load's catch can redirect.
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

        #region Detail List
        /// <summary>
        /// Returns every row of View_OnlineExam_AssignStudentInfo with no filter, one object per
        /// row. Null means the session check failed, which the client must handle apart from an
        /// empty list. On a read or conversion error the error is logged and the rows built so far
        /// are returned, so a bad row late in the table gives a partial list.
        /// </summary>
        [WebMethod]
        public static SchoolMasterDetailInfoList GetAssignPaperDetail()
        {
            if (!UserSession.CheckSession()) return null;

            SchoolMasterDetailInfoList List = new SchoolMasterDetailInfoList();
            try
            {
                string Query = "select * from View_OnlineExam_AssignStudentInfo with (nolock) ";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    SchoolMasterDetailInfo obj = new SchoolMasterDetailInfo();
                    obj.ClassName = dt.Rows[i]["ClassName"].ToString();
                    obj.SectionName = dt.Rows[i]["SectionName"].ToString();
                    obj.SubjectName = dt.Rows[i]["SubjectName"].ToString();
                    obj.PaperSetName = dt.Rows[i]["PaperSetName"].ToString();
                    obj.StudentName = dt.Rows[i]["StudentName"].ToString();
                    // Convert.ToBoolean and Convert.ToInt32 throw on DBNull, so a null in any of
                    // these columns stops the loop at that row.
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    obj.ClassSectionID = Convert.ToInt32(dt.Rows[i]["ClassSectionID"]);
                    obj.SubjectID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    obj.StudentID = Convert.ToInt32(dt.Rows[i]["StudentID"]);
                    obj.SetAssignID = Convert.ToInt32(dt.Rows[i]["SetAssignID"]);
                    // The duration is joined as text without padding: hours 1, minutes 5, seconds
                    // 0 give "1:5:0", not "01:05:00".
                    obj.PaperTiming = dt.Rows[i]["ExamHour"].ToString() + ":" + dt.Rows[i]["ExamMinutes"].ToString() + ":" + dt.Rows[i]["ExamSecond"].ToString();
                    // PaperSetID is not filled in list rows; GetAssignPaperByID reads it for a
                    // single assignment.
                    obj.PaperStartTiming = dt.Rows[i]["StartDetail"].ToString();
                    obj.ExamDetail = Convert.ToBoolean(dt.Rows[i]["ExamFinish"]);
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

        #region Details About Assign Paper in Detail Form
        /// <summary>
        /// Loads one assignment for the edit form. The loop writes into the same object for each
        /// row, so if several rows share the SetAssignID the last one wins; with no match an object
        /// with default values comes back rather than null. Null is returned only when the session
        /// check fails.
        /// </summary>
        [WebMethod]
        public static SchoolMasterDetailInfo GetAssignPaperByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;

            SchoolMasterDetailInfo obj = new SchoolMasterDetailInfo();
            try
            {
                //Common SQL Query
                string Query = "select * from View_OnlineExam_AssignStudentInfo with (nolock) where SetAssignID=" + ID.ToString();
                //Datatable query
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.ClassName = dt.Rows[i]["ClassName"].ToString();
                    obj.SectionName = dt.Rows[i]["SectionName"].ToString();
                    obj.SubjectName = dt.Rows[i]["SubjectName"].ToString();
                    obj.PaperSetName = dt.Rows[i]["PaperSetName"].ToString();
                    obj.StudentName = dt.Rows[i]["StudentName"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    obj.ClassSectionID = Convert.ToInt32(dt.Rows[i]["ClassSectionID"]);
                    obj.SubjectID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    obj.PaperSetID = Convert.ToInt32(dt.Rows[i]["PaperSetID"]);
                    obj.StudentID = Convert.ToInt32(dt.Rows[i]["StudentID"]);
                    obj.SetAssignID = Convert.ToInt32(dt.Rows[i]["SetAssignID"]);
                    obj.PaperTiming = dt.Rows[i]["ExamHour"].ToString() + ":" + dt.Rows[i]["ExamMinutes"].ToString() + ":" + dt.Rows[i]["ExamSecond"].ToString();
                    obj.PaperStartTiming = dt.Rows[i]["StartDetail"].ToString();
                    obj.ExamDetail = Convert.ToBoolean(dt.Rows[i]["ExamFinish"]);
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
        [WebMethod]
        public static MessageDetail Save(SchoolMasterDetailInfo obj)
        {
            MessageDetail msg = new MessageDetail();
            if (!UserSession.CheckSession()) return null;
            if (!UserSession.HasRight("Navigation/SchoolMaster/SchoolAssignPaperDetail.aspx", obj.SetAssignID == 0 ? "P_Save" : "P_Update"))
            {
                msg.MessageName = "";
                return msg;
            }
            try
            {
                //Global Parameter
                ParameterList parameterList = new ParameterList();
                string ProcedureName = "Pro_SchoolMaster_AssignPaperDetail";
                //Assigning parameter list
                parameterList.Add(new SQLParameter("@SetAssignID", obj.SetAssignID));
                // @SetAssignID must stay at index 0 and is InputOutput, because MessageID is read
                // back from parameterList[0] after the procedure runs.
                parameterList[0].ParameterDirection = ParameterDirection.InputOutput;
                parameterList.Add(new SQLParameter("@StudentID", obj.StudentID));
                parameterList.Add(new SQLParameter("@PaperSetID", obj.PaperSetID));
                // Duration and start are sent from ExamHour, ExamMinutes, ExamSecond, StartDetail
                // and ExamFinish, not from the joined PaperTiming text that the read methods
                // build.
                parameterList.Add(new SQLParameter("@Hour", obj.ExamHour));
                parameterList.Add(new SQLParameter("@Minute", obj.ExamMinutes));
                parameterList.Add(new SQLParameter("@Second", obj.ExamSecond));
                parameterList.Add(new SQLParameter("@StartDetail", obj.StartDetail));
                parameterList.Add(new SQLParameter("@ExamFinish", obj.ExamFinish));
                parameterList.Add(new SQLParameter("@Active", obj.Active));
                // The acting user comes from the server-side login, not from the object the client
                // sent.
                parameterList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                //Execution Passage
                if (obj.SetAssignID == 0)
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
                // MessageID holds whatever the procedure wrote back to @SetAssignID, while the
                // reply text depends only on whether the incoming id was 0.
                if (obj.SetAssignID == 0)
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
                // A failure returns the same empty MessageName as a refused right; the details go
                // only to the error log.
                msg.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return msg;
            }
        }
        #endregion

        /// <summary>
        /// Fills a drop-down chosen by BindFor: "ddlstudent" lists all students and ignores SID,
        /// while "ddlpaperset" lists the paper sets of student SID. Any other BindFor value, or a
        /// failed session, returns an empty list rather than null. No catch is present, so a query
        /// or conversion error reaches the caller as a web method fault.
        /// </summary>
        [WebMethod]
        public static HeadDetailList BindComboBox(string BindFor, int SID)
        {
            HeadDetailList msg = new HeadDetailList();
            if (!UserSession.CheckSession()) return msg;
            if (BindFor == "ddlstudent")//Bind Student Name
            {
                string sql = "select * from View_OnlineExam_StudentInformation with (nolock)";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HeadDetail item = new HeadDetail();
                    item.HeadName = dt.Rows[i]["StudentName"].ToString();
                    item.HeadID = Convert.ToInt32(dt.Rows[i]["StudentID"]);
                    msg.Add(item);
                }
                HeadDetail itm = new HeadDetail();
                itm.HeadName = "Choose";
                itm.HeadID = 0;
                // Inserting after the loop puts the "Choose" entry with HeadID 0 at the top for
                // any row count, including when the query returns nothing.
                msg.Insert(0, itm);
            }
            if (BindFor == "ddlpaperset")//Bind Student's paper
            {
                // SID is an int, so the quoted value is a number in text form, e.g.
                // StudentID='12'.
                string sql = "select * from View_Onlineexam_StudentPaperSetDetail with (nolock) where StudentID='"+SID+"'";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HeadDetail item = new HeadDetail();
                    item.HeadName = dt.Rows[i]["PaperInformation"].ToString();
                    item.HeadID = Convert.ToInt32(dt.Rows[i]["PaperSetID"]);
                    msg.Add(item);
                }
                HeadDetail itm = new HeadDetail();
                itm.HeadName = "Choose";
                itm.HeadID = 0;
                msg.Insert(0, itm);
            }
            return msg;
        }

        /// <summary>
        /// Returns "OK" when an assignment for this student and paper set already exists in
        /// View_OnlineExam_AssignPaperDetail and an empty string when none does. A failed query
        /// also returns empty, which reads the same as "not found"; null means no session.
        /// </summary>
        [WebMethod]
        public static string CodeExist(int StudentID, int PaperSetID)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                string count = VeltaVex.AlertMessage.Get_details("select count(*) from View_OnlineExam_AssignPaperDetail with (nolock) where StudentID='"+ StudentID+ "' and PaperSetID='"+PaperSetID+"'");
                // The count is compared as text, so any reply other than exactly "0" is taken to
                // mean the pair exists.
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

        #region Delete Details By ID
        /// <summary>
        /// Soft-deletes by setting Deleted=1 and stamping the modifier id and time, so the row
        /// stays in the table. Returns null without a session, empty text without P_Delete, and
        /// otherwise the ack string that Insert reports through its out parameter.
        /// </summary>
        [WebMethod]
        public static string DeleteDetailListByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            if (!UserSession.HasRight("Navigation/SchoolMaster/SchoolAssignPaperDetail.aspx", "P_Delete")) return "";
            try
            {
                string ack = "";
                VeltaVex.AlertMessage.Insert("update OnlineExam_PaperAssignDetail set Deleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where SetAssignID='" + ID + "'", out ack);
                return ack;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        #endregion
    }
}
