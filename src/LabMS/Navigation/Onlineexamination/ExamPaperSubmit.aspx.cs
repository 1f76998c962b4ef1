/*
 * Marks an exam as finished when the submit page is first requested, and offers a page method that
 * summarises the student's answer sheet by status. Both take the paper from Session["PaperID"],
 * which the instruction page sets, and the student from the logged-in student properties.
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
    public partial class ExamPaperSubmit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Only the initial GET finishes the exam, and postbacks leave the record alone;
                // the "OK" result is discarded.
                SubmitPaper();
            }
        }
        [System.Web.Services.WebMethod]
        public static LiveExamDetailList GetQuestionAnsweDetail()
        {
            if (!UserSession.CheckStudentSession())
                return null;
            LiveExamDetailList Objs = new LiveExamDetailList();
            try
            {
                // The query returns one row per distinct Status with its count. For example, two
                // status values give two rows, each holding the number of questions in that
                // status.
                string sql = "select count(*) as Count,Status from View_OnlineExam_AnswerSheet with (nolock) where  "
                    +" PaperID='" + HttpContext.Current.Session["PaperID"] + "' and " +
                    "  StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' " +
                    " group by Status";

                System.Data.DataTable dt = AlertMessage.FillDataTable(sql);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LiveExamDetail Obj = new LiveExamDetail();
                    Obj.NoQuestion = dt.Rows[i]["Count"].ToString();
                    Obj.Status = dt.Rows[i]["Status"].ToString();
                    Objs.Add(Obj);
                }
                return Objs;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Unlike the failed session check, which gives null, an error returns the list
                // built so far, which may be empty or partly filled.
                return Objs;
            }
        }
        public string SubmitPaper()
        {
            if (!UserSession.CheckStudentSession())
                return null;
            try
            {
                // A missing session value converts to 0, so the update then matches only a paper
                // set with ID 0.
                int PaperSetID = Convert.ToInt32(HttpContext.Current.Session["PaperID"]);
                string output1 = "";
                string sql2 = "update OnlineExam_PaperAssignDetail " +
                    " set ExamFinish='1' where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + PaperSetID.ToString() + "'";
                // Insert is used to run the update, and its output text is not checked.
                AlertMessage.Insert(sql2, out output1);
                return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // The exception is rethrown after logging, so the error surfaces from Page_Load.
                throw;
            }
        }
    }
}
