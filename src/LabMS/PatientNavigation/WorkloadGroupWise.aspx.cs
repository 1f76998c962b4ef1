/*
 * Serves the group-wise version of the patient workload page, with the same entry checks, welcome
 * message and print method as PatientWorkload. Its GetWorkloadDetail reads at most 50 rows for the
 * current patient from the group-wise workload view, newest bill first, and adds group, recheck,
 * collection and balance fields. For each row it also computes a countdown to the turnaround
 * deadline from the receive date, the receive time and the TATTime allowance. When that countdown
 * cannot be computed, it falls back to a fixed text.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VeltaVex;
using System.Web.Services;
using System.Data;
using AppCode.BO;
using System.Globalization;
using Common;

namespace LabMS.PatientNavigation
{
    public class PatientWorkloadGroupWise : System.Web.UI.Page
    {
        AlertMessage obj = new AlertMessage();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Same redirect precondition as in PatientWorkload: without a selected patient the
            // response ends here.
            if (GlobalProperties.PatientDetail == null)
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            if (!IsPostBack)
            {
                if (HttpContext.Current.Session["patienthome"] == null)
                {
                    HttpContext.Current.Session["patienthome"] = "11";
                    obj.MessageShow("Welcome to " + GlobalProperties.PatientDetail.PatientName, "Patient Dashboard", "success", this);
                }

            }
        }
        [WebMethod]
        public static PathologyDetailList GetWorkloadDetail()
        {
            PathologyDetailList list = new PathologyDetailList();
            try
            {
                // top 50 applies after the ordering, so only the 50 rows with the highest BillIDs
                // for the patient come back.
                string query = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where PatientID='" + GlobalProperties.PatientDetail.PatientID.ToString() + "' order by BillID desc";
                DataTable dt = AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PathologyDetail obj = new PathologyDetail();
                    obj.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    // GroupID and the GroupName column, stored as TestGroup, identify the test
                    // group each row belongs to.
                    obj.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                    obj.UHID = dt.Rows[i]["UHID"].ToString();
                    obj.PatientName = dt.Rows[i]["PatientName"].ToString();
                    obj.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obj.Age = dt.Rows[i]["Age"].ToString();
                    obj.BloodGroup = dt.Rows[i]["BloodGroup"].ToString();
                    obj.TestList = dt.Rows[i]["TestList"].ToString();
                    obj.BillType = dt.Rows[i]["BillType"].ToString();
                    obj.TestGroup = dt.Rows[i]["GroupName"].ToString();
                    obj.BillNo = dt.Rows[i]["BillNo"].ToString();
                    obj.BillOpenDate = dt.Rows[i]["BillOpenDate"].ToString();
                    obj.CentreName = dt.Rows[i]["CentreName"].ToString();
                    obj.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    obj.Status = Convert.ToBoolean(dt.Rows[i]["Status"]);

                    obj.VerifiedStatus = Convert.ToBoolean(dt.Rows[i]["VerifiedStatus"]);
                    // ReportValidation is kept as text. Collect and Balance have to convert to
                    // bool, or the outer catch stops the whole list at this row.
                    obj.Recheck = dt.Rows[i]["ReportValidation"].ToString();
                    obj.Collect = Convert.ToBoolean(dt.Rows[i]["Collect"]);

                    obj.Balance = Convert.ToBoolean(dt.Rows[i]["Balance"]);

                    // The inner try limits a timer failure to one row: that row is still added,
                    // with the fallback text.
                    try
                    {
                        // Joins the date part of ReceiveDate with the time part of ReceiveTime,
                        // then parses the joined text back into a single DateTime.
                        string receivedatetime = Convert.ToDateTime(dt.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(dt.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime rdatetime = DateTime.ParseExact(receivedatetime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        // TATTime is read as "hours:minutes". Text without a colon, or with parts
                        // that are not numbers, throws and lands in the inner catch.
                        int hr = Convert.ToInt32(dt.Rows[i]["TATTime"].ToString().Split(':')[0]);
                        int min = Convert.ToInt32(dt.Rows[i]["TATTime"].ToString().Split(':')[1]);
                        TimeSpan testtat = new TimeSpan(hr, min, 0);
                        DateTime tatdatetime = rdatetime.Add(testtat);
                        TimeSpan tatevent = tatdatetime - DateTime.Now;
                        // Example: a sample received at 10:15:00 with TATTime "02:30" has a
                        // deadline of 12:45:00. At 11:00:00 the remaining span is 1:45:00 and the
                        // text is "1H:45M:0S". Past the deadline the parts turn negative: at
                        // 13:00:10 the span is -0:15:10, TotalHours truncates to 0, and the text
                        // is "0H:-15M:-10S". Minutes and seconds are not zero-padded.
                        obj.TATTimer = ((int)tatevent.TotalHours).ToString() + "H:" + tatevent.Minutes.ToString() + "M:" + tatevent.Seconds.ToString() + "S";
                    }
                    catch(Exception ex)
                    {
                        GlobalMethods.WriteError(ex.Message);
                        // Any failure in the timer block, including a null receive date or time,
                        // gives this text instead of a countdown.
                        obj.TATTimer = "Sample Not Found";
                    }

                    list.Add(obj);
                }
                return list;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return list;
            }
        }
        /// <summary>
        /// Same contract as in PatientWorkload: a URL for an ID above zero, "Error" otherwise, and
        /// the exception message on failure.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBillByReport(int ID)
        {
            try
            {

                if (ID > 0)
                {
                    HttpContext.Current.Session["DataInformation"] = null;
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"]?.ToString().Replace("'", "''") + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/PatientOutputDisplay.aspx?@NavigationID=v1VJyuMgfcE=&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&ProcedureName=VJD7RVPp4pK8V5xAX69YI+wzsgt/mb+AnKKFQNst8hw=");
                }
                return "Error";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }

    }
}
