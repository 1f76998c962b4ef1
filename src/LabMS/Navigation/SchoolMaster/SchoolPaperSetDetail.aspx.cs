/*
 * Manages paper sets, each tied to a class, section and subject and carrying its own code and
 * name, through page methods that client script calls. Page_Load and SetPermissionDetail check the
 * session, read one permission row by role or by user, and copy its flags into hidden fields. The
 * subject drop-down depends on the chosen class and section, and CodeExist checks a code within
 * that same class, section and subject. Save writes through a stored procedure, and
 * DeleteDetailListByID marks a row deleted with a direct update.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;
using AppCode.BO;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mime;



namespace LabMS.Navigation.SchoolMaster
{
    public partial class SchoolPaperSetDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Without a session the redirect ends the response here, before the query string is
            // read.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation key is decoded and converted to an Int16 navigation ID. A missing
                // key, a non-number or a value beyond 32767 throws and ends at the access-denied
                // redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtRight;
                // The rights row comes from the role when UserType is 0 and from the user
                // otherwise.
                if (Common.GlobalProperties.UserLogin.UserType == 0) //Role Wise
                    dtRight = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else //User Wise
                    dtRight = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);

                SetPermissionDetail(dtRight);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the four permission flags of row 0 into hidden fields for the page script. With
        /// no row the indexer throws, and the rethrow lets Page_Load deny access.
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
            catch (Exception EX)
            {

                Common.GlobalMethods.WriteError(EX.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns every row of the paper-set view with its class, section and subject plus the
        /// paper set's own code and name. Null means no session; an error is logged and the rows
        /// built before it are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SchoolMasterDetailInfoList GetPaperSetDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            SchoolMasterDetailInfoList list = new SchoolMasterDetailInfoList();
            try
            {
                string query = "select * from View_Onlineexam_PaperSetDetail with (nolock)";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var data = new SchoolMasterDetailInfo();
                    data.ClassCode = dt.Rows[i]["ClassCode"].ToString();
                    data.ClassName = dt.Rows[i]["ClassName"].ToString();
                    data.SectionCode = dt.Rows[i]["SectionCode"].ToString();
                    data.SectionName = dt.Rows[i]["SectionName"].ToString();
                    data.SubjectCode = dt.Rows[i]["SubjectCode"].ToString();
                    data.SubjectName = dt.Rows[i]["SubjectName"].ToString();
                    data.PaperSetCode = dt.Rows[i]["PaperSetCode"].ToString();
                    data.PaperSetName = dt.Rows[i]["PaperSetName"].ToString();
                    data.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    data.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    data.ClassSectionID = Convert.ToInt32(dt.Rows[i]["ClassSectionID"]);
                    data.SubjectID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    data.PaperSetID = Convert.ToInt32(dt.Rows[i]["PaperSetID"]);
                    list.Add(data);
                }
                return list;
            }
            catch (Exception EX)
            {

                Common.GlobalMethods.WriteError(EX.Message);
                return list;
            }
        }

        /// <summary>
        /// Loads one paper set by PaperSetID; the last matching row wins, and no match returns an
        /// object with default fields instead of null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SchoolMasterDetailInfo GetSectionDetailByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            SchoolMasterDetailInfo list = new SchoolMasterDetailInfo();
            try
            {
                string query = "select * from View_Onlineexam_PaperSetDetail with (nolock) where PaperSetID=" + ID;
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    list.ClassCode = dt.Rows[i]["ClassCode"].ToString();
                    list.ClassName = dt.Rows[i]["ClassName"].ToString();
                    list.SectionCode = dt.Rows[i]["SectionCode"].ToString();
                    list.SectionName = dt.Rows[i]["SectionName"].ToString();
                    list.SubjectCode = dt.Rows[i]["SubjectCode"].ToString();
                    list.SubjectName = dt.Rows[i]["SubjectName"].ToString();
                    list.PaperSetCode = dt.Rows[i]["PaperSetCode"].ToString();
                    list.PaperSetName = dt.Rows[i]["PaperSetName"].ToString();
                    list.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    list.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    list.ClassSectionID = Convert.ToInt32(dt.Rows[i]["ClassSectionID"]);
                    list.SubjectID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    list.PaperSetID = Convert.ToInt32(dt.Rows[i]["PaperSetID"]);
                }
                return list;
            }
            catch (Exception EX)
            {

                Common.GlobalMethods.WriteError(EX.Message);
                return list;
            }
        }


        /// <summary>
        /// Inserts when PaperSetID is 0 and updates otherwise. A missing right returns null, the
        /// same reply as a missing session, while any exception returns a MessageDetail with an
        /// empty MessageName.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(SchoolMasterDetailInfo obj)
        {
            var list = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // The right check sits inside the try, so an exception raised here, including one
                // from a null obj, is logged and answered with an empty MessageName.
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SchoolMaster/SchoolPaperSetDetail.aspx", obj.PaperSetID == 0 ? "P_Save" : "P_Update"))
                    return null;

                var parameter = new Database.Common.ParameterList();
                var proc = "Pro_SchoolMaster_PaperSetDetail";

                // PaperSetID must remain first and InputOutput, since the reply later reads the
                // procedure's value from parameter[0].
                parameter.Add(new Database.Common.SQLParameter("@PaperSetID", obj.PaperSetID));
                parameter[0].ParameterDirection = ParameterDirection.InputOutput;

                parameter.Add(new Database.Common.SQLParameter("@ClassID", obj.ClassID));
                parameter.Add(new Database.Common.SQLParameter("@SectionID", obj.ClassSectionID));
                parameter.Add(new Database.Common.SQLParameter("@SubjectID", obj.SubjectID));
                // Code and name go to the procedure as sent; this method runs no duplicate check
                // of its own.
                parameter.Add(new Database.Common.SQLParameter("@PaperSetCode", obj.PaperSetCode));
                parameter.Add(new Database.Common.SQLParameter("@PaperSetName", obj.PaperSetName));
                parameter.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                parameter.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                if (obj.PaperSetID == 0)
                    parameter.Add(new Database.Common.SQLParameter("@Action", "I"));
                else
                    parameter.Add(new Database.Common.SQLParameter("@Action", "U"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proc, parameter, 0);
                // MessageID takes whatever value the procedure left in @PaperSetID.
                list.MessageID = Convert.ToInt32(parameter[0].ParameterValue);

                if (obj.PaperSetID == 0)
                    list.MessageName = "Save Done";
                else
                    list.MessageName = "Modify Done";
                return list;
            }
            catch (Exception EX)
            {

                list.MessageName = "";
                Common.GlobalMethods.WriteError(EX.Message);
                return (list);
            }
        }

        /// <summary>
        /// Fills one drop-down per call: ddlclass gives active, undeleted classes, ddlsection the
        /// active, undeleted sections of ClassID, and ddlsubject the subjects tied to both ClassID
        /// and SectionID. An unknown BindFor or a missing session gives an empty list, and with no
        /// try a query error reaches the caller.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static HeadDetailList BindComboBox(string BindFor, int ClassID, int SectionID)
        {
            HeadDetailList headdetailList = new HeadDetailList();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return headdetailList;

            if (BindFor == "ddlclass")
            {
                string query = "select * from Onlineexam_ClassDetail with (nolock) where Deleted=0 and Active=1";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var headdetail = new HeadDetail();
                    headdetail.HeadName = dt.Rows[i]["ClassName"].ToString();
                    headdetail.HeadID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    headdetailList.Add(headdetail);
                }

            }
            if (BindFor == "ddlsection")
            {
                string query = "select * from OnlineExam_ClassSectionDetail with (nolock) where ClassID='" + ClassID + "' and Deleted=0 and Active=1";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var headdetail = new HeadDetail();
                    headdetail.HeadName = dt.Rows[i]["SectionName"].ToString();
                    headdetail.HeadID = Convert.ToInt32(dt.Rows[i]["ClassSectionID"]);
                    headdetailList.Add(headdetail);
                }

            }
            if (BindFor == "ddlsubject")
            {
                // Unlike the other two lists, this query filters only by class and section, with
                // no Deleted or Active condition, and no Choose entry is added.
                string query = "select * from View_onlineexam_Classwisesubject with (nolock) where ClassID='" + ClassID + "' and SectionID='" + SectionID + "'";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var headdetail = new HeadDetail();
                    headdetail.HeadName = dt.Rows[i]["SubjectName"].ToString();
                    headdetail.HeadID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    headdetailList.Add(headdetail);
                }
            }
            return headdetailList;
        }

        /// <summary>
        /// Counts undeleted paper sets that reuse Code within the same class, section and subject.
        /// It returns OK when at least one exists, an empty string when none does or the lookup
        /// fails, and null without a session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code,int ClassID, int SectionID, int SubjectID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {

                // Single quotes in Code are doubled so the value stays inside one SQL string
                // literal, and a null Code is compared as an empty string; for example A'1 is sent
                // as A''1.
                string existCode = VeltaVex.AlertMessage.Get_details("select count(*) from OnlineExam_PaperSetDetail with (nolock) where Code='" + (Code ?? "").Replace("'", "''") + "' and ClassID='" + ClassID + "' and SectionID='" + SectionID + "' and SubjectID='" + SubjectID + "' and Deleted=0");

                if (existCode == "0") { return ""; }
                else { return "OK"; }

            }
            catch (Exception EX)
            {


                Common.GlobalMethods.WriteError(EX.Message);
                return "";
            }
        }

        /// <summary>
        /// Soft-deletes one paper set by setting Deleted to 1 with the change time and user, and
        /// returns the helper's message; the row remains in the table.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DeleteDetailListByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                // As in Save, the right check is inside the try; without P_Delete, or on a logged
                // failure, the reply is an empty string.
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SchoolMaster/SchoolPaperSetDetail.aspx", "P_Delete"))
                    return "";
                string message = "";
                VeltaVex.AlertMessage.Insert("update OnlineExam_PaperSetDetail set Deleted=1, MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID + "' where PaperSetID='" + ID + "'", out message);
                return message;
            }
            catch (Exception EX)
            {
                Common.GlobalMethods.WriteError(EX.Message);
                return "";
            }
        }
    }
}
