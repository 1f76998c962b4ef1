/*
 * Prepares an exam attempt between selection and the live exam page. Page_Load copies the selected
 * paper set ID from session into Session["PaperID"] and into a hidden field the page script can
 * read. The StartExamPaper page method then acts only on the first start of that paper for the
 * student: it clears old answers, stores the end time and copies the paper's questions into a
 * fresh answer sheet. Later calls keep the existing sheet and end time, so reopening the page
 * resumes the attempt rather than resetting it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VeltaVex;
using Security.BusinessLogic.UserAccess;

namespace LabMS.Navigation.Onlineexamination
{
    public partial class ExamPaperInstruction : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Requires Session["PaperSetID"] to have been set by the selection page; if it is
                // absent, ToString on null throws before anything is stored.
                int val = Convert.ToInt32(HttpContext.Current.Session["PaperSetID"].ToString());
                HttpContext.Current.Session["PaperID"] = val;
                hdfpapersetid.Value = val.ToString();
            }
        }
        [System.Web.Services.WebMethod]
        public static string StartExamPaper(int ID)
        {
            if (!UserSession.CheckStudentSession())
                return null;
            try
            {
                // Each of the four values is read with a separate query against the same
                // assignment row for this student and paper set.
                string startDetail = AlertMessage.Get_details("select StartDetail from OnlineExam_PaperAssignDetail with (nolock)  where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + ID.ToString() + "'");
                string ExamHour = AlertMessage.Get_details("select ExamHour from OnlineExam_PaperAssignDetail with (nolock)  where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + ID.ToString() + "'");
                string ExamMin = AlertMessage.Get_details("select ExamMinutes from OnlineExam_PaperAssignDetail with (nolock)  where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + ID.ToString() + "'");
                string ExamSec = AlertMessage.Get_details("select ExamSecond from OnlineExam_PaperAssignDetail  with (nolock) where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + ID.ToString() + "'");
                // An empty StartDetail means this paper was never started, and only then is the
                // answer sheet rebuilt.
                if (startDetail.Trim() == "")
                {
                    string output2 = "";
                    // Old answer rows are removed first so the insert below does not add a second
                    // copy of the questions.
                    string sql2 = "delete from OnlineExam_StudentAnswerSheet where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperID='" + ID.ToString() + "'";
                    AlertMessage.Insert(sql2, out output2);
                    // Each end-time part is the current hour, minute or second plus the matching
                    // duration part, joined with '*' after the month name, year and day. For
                    // example, starting at 10:05:20 with 1 hour 30 minutes 0 seconds stores
                    // Mon*yyyy*dd*11*35*20.
                    string sql3 = "update OnlineExam_PaperAssignDetail set StartDetail='" + DateTime.Now.ToString("MMM") + "*" + DateTime.Now.ToString("yyyy") + "*" + DateTime.Now.ToString("dd") + "*" + (Convert.ToInt32(DateTime.Now.ToString("HH")) + Convert.ToInt32(ExamHour)).ToString() + "*" + (Convert.ToInt32(DateTime.Now.ToString("mm")) + Convert.ToInt32(ExamMin)).ToString() + "*" + (Convert.ToInt32(DateTime.Now.ToString("ss")) + Convert.ToInt32(ExamSec)).ToString() + "' where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + ID.ToString() + "'";
                    AlertMessage.Insert(sql3, out output2);
                    // Columns map by position: ROW_NUMBER gives OrderNo 1 to n per paper set, the
                    // generated NEWID fills Akey and PaperSetID fills PaperID, followed by
                    // QuestionID, Answer, Active set to 1 and the StudentID.
                    string sql = "insert into OnlineExam_StudentAnswerSheet (OrderNo,Akey,PaperID,QuestionID,Answer,Active,StudentID) " +
                        " select ROW_NUMBER() OVER (partition by PapersetID	ORDER BY PaperSetID   )  SNO,* " +
                        " ,1," + Common.GlobalProperties.StudentLogin.StudentID.ToString() + " from ( select  NEWID() as ID, PaperSetID,QuestionID,Answer " +
                        " from OnlineExam_QuestionPaper where PaperSetID='" + ID.ToString() + "') as A order by ID ";
                    AlertMessage.Insert(sql, out output2);
                }
                // Session is refreshed with the passed ID, so the live exam page sees the paper
                // actually started even if it differs from the one loaded.
                HttpContext.Current.Session["PaperSetID"] = ID;
                return ((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~//Navigation/Onlineexamination/StudentLiveExam.aspx");
            }
            catch(Exception ex)
            {
                // Any failure, including a non-numeric duration value, is logged and returns an
                // empty string instead of a URL.
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
    }
}
