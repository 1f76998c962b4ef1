/*
 * Serves the exam paper selection page through page methods called from the browser. One lists the
 * logged-in student's subjects. Another lists subjects that have an active paper set assigned,
 * with paper and timing details. A third records the chosen paper set in session and returns the
 * instruction page URL. Each method checks the student session first and returns null when that
 * check fails. The instruction page's Page_Load reads the "PaperSetID" session value written here,
 * so selection must happen before that page is opened.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode.BO;
using VeltaVex;
using Security.BusinessLogic.UserAccess;

namespace LabMS.Navigation.Onlineexamination
{
    public partial class ExamPaperSelection : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
            }
        }
        [System.Web.Services.WebMethod]
        public static StudentInfoList GetAllSujectDetail()
        {
            // Without a valid student session the client gets null rather than an empty list, so
            // callers have to handle both.
            if (!UserSession.CheckStudentSession())
                return null;
            StudentInfoList Objs = new StudentInfoList();
            try
            {
                // StudentID comes from the logged-in student's properties, not from the request,
                // so only that student's subjects are read.
                string sql1 = "select * from View_onlineExam_StudentSubjectDetail with (nolock) where StudentID=" + Common.GlobalProperties.StudentLogin.StudentID.ToString();
                System.Data.DataTable dt = AlertMessage.FillDataTable(sql1);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StudentInfo Obj = new StudentInfo();
                    // A DBNull SubjectID makes Convert.ToInt32 throw, and the catch below then
                    // turns the whole result into null instead of skipping the row.
                    Obj.SubjectID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    Obj.SubjectCode = dt.Rows[i]["SubjectCode"].ToString();
                    Obj.SubjectName = dt.Rows[i]["SubjectName"].ToString();
                    Objs.Add(Obj);
                }
                return Objs;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        [System.Web.Services.WebMethod]
        public static StudentInfoList SetExamPaperSelection()
        {
            if (!UserSession.CheckStudentSession())
                return null;
            StudentInfoList Objs = new StudentInfoList();
            try
            {
                string sql1 = "select * from View_onlineExam_AssignActiveSubject with (nolock) where StudentID=" + Common.GlobalProperties.StudentLogin.StudentID.ToString();
                      System.Data.DataTable dt = AlertMessage.FillDataTable(sql1);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StudentInfo Obj = new StudentInfo();
                    Obj.SubjectID = Convert.ToInt32(dt.Rows[i]["SubjectID"]);
                    Obj.SubjectCode = dt.Rows[i]["SubjectCode"].ToString();
                    Obj.SubjectName = dt.Rows[i]["SubjectName"].ToString();
                    Obj.SetAssignID = Convert.ToInt32(dt.Rows[i]["SetAssignID"]);
                    Obj.PaperSetID = Convert.ToInt32(dt.Rows[i]["PaperSetID"]);
                    Obj.PaperSetCode = dt.Rows[i]["PaperSetCode"].ToString();
                    Obj.PaperSetName = dt.Rows[i]["PaperSetName"].ToString();

                    Obj.StartDetail = dt.Rows[i]["StartDetail"].ToString();

                    // The three duration parts are returned separately as stored; a null column
                    // makes Convert.ToInt32 throw, and the method then returns null.
                    Obj.ExamHour = Convert.ToInt32(dt.Rows[i]["ExamHour"]);
                    Obj.ExamMinutes = Convert.ToInt32(dt.Rows[i]["ExamMinutes"]);
                    Obj.ExamSecond = Convert.ToInt32(dt.Rows[i]["ExamSecond"]);

                    Objs.Add(Obj);
                }
                return Objs;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        [System.Web.Services.WebMethod]
        public static string StartExamPaper(int ID)
        {
            if (!UserSession.CheckStudentSession())
                return null;
            try
            {
                // The chosen ID is only stored here; the instruction page copies it into
                // Session["PaperID"] on its first load.
                HttpContext.Current.Session["PaperSetID"] = ID;
                // The handler is the current page, so ResolveUrl turns the "~" path into an
                // application-relative URL for the client to navigate to. On error an empty string
                // is returned instead of null.
                return ((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~//Navigation/Onlineexamination/ExamPaperInstruction.aspx");
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
    }
}
