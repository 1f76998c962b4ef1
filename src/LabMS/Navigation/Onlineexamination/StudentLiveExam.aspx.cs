/*
 * Serves the student exam page through static AJAX web methods, which take the logged-in student
 * from Common.GlobalProperties.StudentLogin and the paper key from session state. The page loads
 * the student and paper header, then the question positions with their status, the stored start
 * detail for the timer and the first unanswered position. It then fetches one question at a time
 * by position and saves each answer. Saving writes the student's choice into the CorrectAnswer
 * column. The question fetch returns that column as UserAnswer, and the unanswered-position lookup
 * tests it for null.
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
    public partial class Studentliveexam : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
            }
        }
        /// <summary>
        /// Returns null when there is no student session. Otherwise it fills the paper header from
        /// the first matching view row and leaves those fields unset when no row matches. Failures
        /// are logged and rethrown, so the client call fails instead of receiving partial data.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static StudentInfo GetStudentInformation()
        {
            if (!UserSession.CheckStudentSession())
                return null;
            try
            {
                StudentInfo Obj = new StudentInfo();
                Obj = Common.GlobalProperties.StudentLogin;

                string sql1 = "select * from View_OnlineExamPaperDetail with (nolock) where " +
                        " PaperSetID='" + HttpContext.Current.Session["PaperID"] + "' and StudentID=" + Common.GlobalProperties.StudentLogin.StudentID.ToString();
                System.Data.DataTable dt = AlertMessage.FillDataTable(sql1);

                if (dt.Rows.Count > 0)
                {
                    Obj.SubjectName = dt.Rows[0]["SubjectName"].ToString();
                    Obj.ClassName = dt.Rows[0]["ClassName"].ToString();
                    Obj.PaperSetCode = dt.Rows[0]["PaperSetCode"].ToString();
                    Obj.PaperSetName = dt.Rows[0]["PaperSetName"].ToString();
                }
                return Obj;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Builds the question navigator with one entry per answer-sheet row for this student and
        /// paper, in OrderNo order, each holding position, question id and status text. On any
        /// error the message is logged and the entries added before the failure are returned, so
        /// the client can get a short or empty list instead of an error.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LiveExamDetailList GetLiveQuestion()
        {
            if (!UserSession.CheckStudentSession())
                return null;
            LiveExamDetailList Objs = new LiveExamDetailList();
            try
            {
                string sql = "select * from View_OnlineExam_AnswerSheet with (nolock) where  "
                    + "PaperID='" + HttpContext.Current.Session["PaperID"] + "' and " +
                "  StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' " +
                " order by orderno asc";

                System.Data.DataTable dt = AlertMessage.FillDataTable(sql);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LiveExamDetail Obj = new LiveExamDetail();
                    Obj.SNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    Obj.QID = Convert.ToInt32(dt.Rows[i]["QuestionID"]);
                    Obj.Status = dt.Rows[i]["Status"].ToString();
                    Objs.Add(Obj);
                }
                return Objs;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return Objs;
            }
        }
        /// <summary>
        /// Returns the raw StartDetail value for this student; SaveAnswerDetail splits this column
        /// on '*' to rebuild the deadline. The paper is looked up by Session["PaperSetID"], whereas
        /// the other methods read Session["PaperID"]. Any exception gives an empty string and is
        /// not logged.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string TimerDetail()
        {
            if (!UserSession.CheckStudentSession())
                return null;
            try
            {
                string StartString = AlertMessage.Get_details("select StartDetail from OnlineExam_PaperAssignDetail with (nolock) where " +
                        " StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and " +
                        "PapersetID='" + HttpContext.Current.Session["PaperSetID"] + "'");
                return StartString;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Gives the position to resume at. Rows still unanswered (CorrectAnswer null) are ordered
        /// by OrderNo ascending, so the first is the lowest unanswered position. Errors are logged
        /// and "0" is returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetCurrentQuestionID()
        {
            try
            {
                string ID = AlertMessage.Get_details("select OrderNo from OnlineExam_StudentAnswerSheet with (nolock) where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and  " +
                    " PaperID='" + HttpContext.Current.Session["PaperID"] + "'  and CorrectAnswer is null order by OrderNo asc");
                return ID;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "0";
            }
        }
        /// <summary>
        /// Loads the question at position Sno, taking at most one row, so the list holds zero or
        /// one entry. Answer is always sent empty, and UserAnswer carries whatever SaveAnswerDetail
        /// stored in CorrectAnswer.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LiveExamDetailList GetOneQuestion(int Sno)
        {
            if (!UserSession.CheckStudentSession())
                return null;
            LiveExamDetailList Objs = new LiveExamDetailList();
            try
            {
                string sql = "select top 1 * from View_Onlineexam_SingleQuestionDetail with (nolock) where " +
                    "  StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and "
                    + " PaperSetID='" + HttpContext.Current.Session["PaperID"] + "' and " +
                    "  OrderNo='" + Sno.ToString() + "'";

                System.Data.DataTable dt = AlertMessage.FillDataTable(sql);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LiveExamDetail Obj = new LiveExamDetail();

                    Obj.SNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    Obj.QID = Convert.ToInt32(dt.Rows[i]["QuestionID"]);
                    Obj.Question = dt.Rows[i]["Question"].ToString();
                    Obj.Option1 = dt.Rows[i]["Option1"].ToString();
                    Obj.Option2 = dt.Rows[i]["Option2"].ToString();
                    Obj.Option3 = dt.Rows[i]["Option3"].ToString();
                    Obj.Option4 = dt.Rows[i]["Option4"].ToString();
                    Obj.Option5 = dt.Rows[i]["Option5"].ToString();
                    Obj.Answer = string.Empty;
                    Obj.UserAnswer = dt.Rows[i]["CorrectAnswer"].ToString();

                    Objs.Add(Obj);
                }
                return Objs;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return Objs;
            }
        }
        /// <summary>
        /// Saves an answer only while the exam is open. It reads StartDetail from this student's
        /// assignment row that has ExamFinish=0 and splits it on '*'.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SaveAnswerDetail(int QID, int ONo, string Answer, string Status)
        {
            if (!UserSession.CheckStudentSession())
                return null;
            try
            {
                string output1 = "";
                string[] End = AlertMessage.Get_details("select StartDetail from OnlineExam_PaperAssignDetail with (nolock) where ExamFinish=0 and StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and PaperSetID='" + HttpContext.Current.Session["PaperID"] + "'").Split('*');
                // The first three parts are joined and parsed as month abbreviation (current
                // culture), four-digit year and day, which gives midnight of that day. Parts four
                // to six are added as hours, minutes and seconds, so parts 3, 0 and 0 give a
                // deadline of 03:00 that day. Any later save returns "Exam Over", as does a value
                // with fewer than six parts. A part that fails to parse throws into the catch
                // below.
                if (End.Length < 6 || DateTime.ParseExact(End[0] + End[1] + End[2], "MMMyyyydd", null).AddHours(Convert.ToInt32(End[3])).AddMinutes(Convert.ToInt32(End[4])).AddSeconds(Convert.ToInt32(End[5])) < DateTime.Now)
                    return "Exam Over";
                // Null Answer or Status becomes empty and single quotes are doubled before
                // embedding. The row must match student, paper, position and question id, so a
                // mismatched position and question pair updates nothing.
                string Sql3 = "update OnlineExam_StudentAnswerSheet set CorrectAnswer='" + (Answer ?? "").Replace("'", "''") + "',AnswerStatus='" + (Status ?? "").Replace("'", "''") + "' "
                    + " where StudentID='" + Common.GlobalProperties.StudentLogin.StudentID.ToString() + "' and " +
                    "  PaperID='" + HttpContext.Current.Session["PaperID"] + "' and " +
                    "  OrderNo='" + ONo.ToString() + "' and  QuestionID='" + QID.ToString() + "'";
                AlertMessage.Insert(Sql3, out output1);

                // An empty string tells the client the save went through; output1 is not checked.
                return "";
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so the client sees the save fail.
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
    }
}
