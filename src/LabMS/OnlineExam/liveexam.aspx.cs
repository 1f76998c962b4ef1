/*
 * Backs an online exam page. Page_Load stores the current month, year, day, hour, minute and
 * second in session once per session. TimerDetail later returns them joined by "*", with hour,
 * minute and second each raised by one. GetLiveQuestion returns up to 30 questions by ascending
 * OrderNo and GetOneQuestion returns a single question by OrderNo; on an error, both return
 * whatever they converted so far.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode.BO;
using VeltaVex;
using System.Web.Services;
using Common;

namespace LabMS.OnlineExam
{
    public class liveexam : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The null check on "month" means the start time is set only once per session;
            // reloading the page does not reset it.
            if (!IsPostBack && Session["month"] == null)
            {
                // Parts are stored as formatted strings; a load at 14:05:09 stores "14", "05" and
                // "09". "MMM" follows the current culture's month names.
                Session["month"] = DateTime.Now.ToString("MMM");
                Session["year"] = DateTime.Now.ToString("yyyy");
                Session["date"] = DateTime.Now.ToString("dd");
                Session["hour"] = DateTime.Now.ToString("HH");
                Session["minutes"] = DateTime.Now.ToString("mm");
                Session["second"] = DateTime.Now.ToString("ss");
            }
        }

        [WebMethod]
        public static LiveExamDetailList GetLiveQuestion()
        {
            LiveExamDetailList _detail = new LiveExamDetailList();
            try
            {
                // Only the first 30 questions by OrderNo are sent, however many the table holds.
                String query = "select top 30 * from exam_Question with (nolock) order by orderno asc";
                DataTable dt = AlertMessage.FillDataTable(query);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LiveExamDetail list = new LiveExamDetail();
                    list.SNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    list.QID = Convert.ToInt32(dt.Rows[i]["QID"]);
                    list.Question = dt.Rows[i]["Question"].ToString();
                    list.Option1 = dt.Rows[i]["Option1"].ToString();
                    list.Option2 = dt.Rows[i]["Option2"].ToString();
                    list.Option3 = dt.Rows[i]["Option3"].ToString();
                    list.Option4 = dt.Rows[i]["Option4"].ToString();
                    list.Option5 = dt.Rows[i]["Option5"].ToString();
                    // Answer is set empty rather than read from the row, so the client starts with
                    // no answer chosen.
                    list.Answer = String.Empty;
                    _detail.Add(list);
                }
                return _detail;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _detail;
            }
        }

        [WebMethod]
        public static String TimerDetail()
        {
            try
            {
                // Stored "14", "05", "09" give "15*6*10" for the time parts: Convert.ToInt32 drops
                // leading zeros, and nothing wraps, so "59" becomes 60. With empty session, ?.
                // yields empty text and Convert.ToInt32(null) is 0, giving "***1*1*1".
                String data = HttpContext.Current.Session["month"]?.ToString() + "*" + HttpContext.Current.Session["year"]?.ToString() + "*" + HttpContext.Current.Session["date"]?.ToString() + "*" + (Convert.ToInt32(HttpContext.Current.Session["hour"]) + 1) + "*" + (Convert.ToInt32(HttpContext.Current.Session["minutes"]) + 1) + "*" + (Convert.ToInt32(HttpContext.Current.Session["second"]) + 1);
                return data;
            }
            catch (Exception ex)
            {
                // Any exception yields an empty string, which the client must handle as no start
                // time.
                return ("");
            }
        }

        [WebMethod]
        public static LiveExamDetailList GetOneQuestion(int Sno)
        {
            LiveExamDetailList _detail = new LiveExamDetailList();
            try
            {
                // TOP 1 keeps at most one row, so the returned list has zero or one entry; an
                // unknown OrderNo gives an empty list.
                String query = "select top 1 * from exam_Question with (nolock) where OrderNo='" + Sno.ToString()+"'";
                DataTable dt = AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LiveExamDetail list = new LiveExamDetail();
                    list.SNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    list.QID = Convert.ToInt32(dt.Rows[i]["QID"]);
                    list.Question = dt.Rows[i]["Question"].ToString();
                    list.Option1 = dt.Rows[i]["Option1"].ToString();
                    list.Option2 = dt.Rows[i]["Option2"].ToString();
                    list.Option3 = dt.Rows[i]["Option3"].ToString();
                    list.Option4 = dt.Rows[i]["Option4"].ToString();
                    list.Option5 = dt.Rows[i]["Option5"].ToString();
                    list.Answer = String.Empty;
                    _detail.Add(list);
                }
                return _detail;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _detail;
            }
        }
    }
}
