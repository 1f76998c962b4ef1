/*
 * Backs a pathology workload page. Page load checks the session, decodes the navigation id from
 * the query string, loads the caller's permission row and copies its save, update, delete and
 * print flags into hidden fields, with the print flag also kept in session. Static web methods
 * then serve the client: a search returns up to 50 orders with a turnaround countdown, a detail
 * call stores the chosen order and item in session and returns a page URL, and the validate and
 * print methods write records through stored procedures. The print method reads the NavigationID
 * and print flag that page load put in session.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Management;
using Database.DatabaseHelper;
using Security.BusinessLogic.UserAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VeltaVex;
using System.Web.Services;
using AppCode.BO;
using Database.Common;

namespace SelriNo.Navigation.LabourtaryWorking
{
    public partial class PathologyWorkload : System.Web.UI.Page
    {
        /// <summary>
        /// Any failure in the try block sends the user to the access-denied anchor of the start
        /// page. This includes a missing Navigation query value, a decoded value that is not a
        /// number, or an empty permission table.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // Without a session the user goes to the start page before any query string or
            // permission lookup is done.
            if (Common.GlobalProperties.SessionView() == false)
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Convert.ToInt16 limits the decoded id to the 16-bit range, and a larger value
                // throws OverflowException, which ends in the access-denied redirect. The id is
                // kept in session because the print method later reads it to find the report
                // procedure.
                int NavID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                Session["NavigationID"] = NavID;
                DataTable dt;
                // UserType 0 reads permissions granted to the user's role; any other user type
                // reads permissions granted to the user directly.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first row is used. With no rows, Rows[0] throws, the error is logged and
        /// rethrown, and Page_Load turns it into the access-denied redirect.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // The hidden fields pass the flags to client script as the column text.
                this.hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                this.hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                this.hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                this.hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                // The print flag is also kept in session because static web methods cannot read
                // the page's hidden fields. PrintPathologyBillByReport compares it with "True",
                // which is the text ToString gives for a true boolean value.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        #region WebMethod
        [WebMethod]
        public static string ShowDetail(int OrderID, int ItemID)
        {
            // Every web method first checks the session and returns null without one, so callers
            // must treat null as an expired session.
            if (UserSession.CheckSession() == false)
                return null;
            // BillID is cleared and OrderID and ItemID are replaced, so only the selection made
            // here is left in session for the page at the returned URL.
            HttpContext.Current.Session["OrderID"] = null;
            HttpContext.Current.Session["BillID"] = null;
            HttpContext.Current.Session["OrderID"] = OrderID;
            HttpContext.Current.Session["ItemID"] = ItemID;
            // The URL is relative to this page's folder, and its query is an encoded fixed string.
            return "../PathologyWorking/PathologyResulting.aspx?" + Security.Encryption.Encode("aLEX jORDAN pRICE");
        }
        [WebMethod]
        public static PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (UserSession.CheckSession() == false)
                return null;
            PathologyDetailList PathologyDetails = new PathologyDetailList();
            try
            {
                // Rows are limited to centres where the user holds an active permission, and to at
                // most 50, newest order id first. The to-date gets one day added and is compared
                // with less-than, so all bookings on the last day count: a range from day D1 to D2
                // becomes BookingDate >= D1 and < D2 + 1, both as yyyyMMdd text. A null filter
                // becomes empty, giving like '%%', and single quotes in the filter are doubled.
                string query = "select top 50 * from View_LabourtaryWorkloadDetail with (nolock) where CentreID in  " +
                   "(select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' " +
                   " and Status=1) and BookingDate " +
                   " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' " +
                   " and patientbookingfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%'  order by orderid desc";
                DataTable dt = AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PathologyDetail PathologyDetail = new PathologyDetail();
                    // Convert.ToInt32 and Convert.ToBoolean throw on a database null, and that
                    // ends the whole loop through the outer catch.
                    PathologyDetail.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    PathologyDetail.ItemID = Convert.ToInt32(dt.Rows[i]["ItemID"]);
                    PathologyDetail.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    PathologyDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    PathologyDetail.TestCode = dt.Rows[i]["TestCode"].ToString();
                    PathologyDetail.TestName = dt.Rows[i]["TestName"].ToString();
                    PathologyDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    PathologyDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    PathologyDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    PathologyDetail.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    PathologyDetail.IsUrgent = Convert.ToBoolean(dt.Rows[i]["IsUrgent"]);
                    PathologyDetail.Status = Convert.ToBoolean(dt.Rows[i]["Status"]);
                    PathologyDetail.VerifiedStatus = Convert.ToBoolean(dt.Rows[i]["VerifiedStatus"]);
                    PathologyDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    PathologyDetail.Code = dt.Rows[i]["Code"].ToString();
                    PathologyDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    PathologyDetail.SampleName = dt.Rows[i]["SampleName"].ToString();
                    PathologyDetail.BookingStatus = dt.Rows[i]["BookingStatus"].ToString();
                    try
                    {
                        // The date part of ReceiveDate and the time part of ReceiveTime are joined
                        // as text and parsed back into one DateTime.
                        string Time = Convert.ToDateTime(dt.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(dt.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime ReceiveDate = DateTime.ParseExact(Time, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        // TATTime is read as hours:minutes text. For example, "02:30" adds 2 hours
                        // 30 minutes to the receive time to form the deadline.
                        int TATHrs = Convert.ToInt32(dt.Rows[i]["TATTime"].ToString().Split(':')[0]);
                        int TATMin = Convert.ToInt32(dt.Rows[i]["TATTime"].ToString().Split(':')[1]);
                        TimeSpan ts1 = new TimeSpan(TATHrs, TATMin, 0);
                        DateTime TATTime = ReceiveDate.Add(ts1);

                        // The timer shows the time left before the deadline. Example: a sample
                        // received at 10:00 with TAT 02:30, checked at 11:15, has 1:15 left, shown
                        // as "1H:15M:0S". Past the deadline the minutes and seconds turn negative,
                        // but the hours are cast toward zero, so 30 minutes 20 seconds late shows
                        // "0H:-30M:-20S".
                        TimeSpan ts2 = TATTime - DateTime.Now;
                        PathologyDetail.TATTimer = ((int)ts2.TotalHours).ToString() + "H:" + ts2.Minutes.ToString() + "M:" + ts2.Seconds.ToString() + "S";
                    }
                    catch (Exception ex)
                    {
                        Common.GlobalMethods.WriteError(ex.Message);
                        PathologyDetail.TATTimer = "Sample Detail Missing";
                    }
                    PathologyDetails.Add(PathologyDetail);
                }
                return PathologyDetails;
            }
            catch (Exception ex)
            {
                // A date not in dd/MM/yyyy form, or a row that fails to convert, ends here. The
                // caller then gets the rows added before the failure, possibly none.
                Common.GlobalMethods.WriteError(ex.Message);
                return PathologyDetails;
            }
        }
        [WebMethod]
        public static string PrintPathologyBillByReport(int ID)
        {
            // The print right is checked on the server here, in addition to the session print flag
            // used below.
            if (UserSession.CheckSession() == false || !UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkload.aspx", "P_Print"))
                return null;
            try
            {
                // ESign becomes true when any active setting with code URF exists. The filter
                // already requires Active, so the loop only ever assigns true.
                bool ESign = false;
                var result = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active);
                foreach (SettingInfo _SettingInfo in result)
                    ESign = _SettingInfo.Active;
                if (ESign == false)
                {
                    // Without that setting, the print is recorded only when the print flag from
                    // page load is "True". Those users get an output URL with H and F set to 1 and
                    // the ID kept in session. All other users get a URL with H and F set to 0, and
                    // no print record is written.
                    if (Convert.ToString(HttpContext.Current.Session["WorkloadPrint"]) == "True")
                    {
                        // ReportPrintValidate rethrows on failure, and that reaches the catch
                        // below, so a failed print record returns the error message instead of a
                        // URL.
                        ReportPrintValidate(ID,true);
                        if (ID <= 0)
                            return "Error";
                        HttpContext.Current.Session["DataInformation"] = null;
                        // The procedure name is looked up by the NavigationID that page load
                        // stored. If that session value is missing, the ToString call below throws
                        // and the exception message is returned.
                        HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                        HttpContext.Current.Session["ID"] = ID;
                        // Each query value is encoded separately. The path is resolved against the
                        // current handler, which is cast to Control.
                        return ((Control)System.Web.HttpContext.Current.Handler).ResolveUrl(("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=") +
                     Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" +
                     Security.Encryption.Encode(ID.ToString()) + "&@H=" +
                     Security.Encryption.Encode("1") + "&@F=" +
                      Security.Encryption.Encode("1") + "&ProcedureName=" +
                    Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    return ((Control)System.Web.HttpContext.Current.Handler).ResolveUrl(("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=") +
                    Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" +
                    Security.Encryption.Encode(ID.ToString()) + "&@H=" +
                    Security.Encryption.Encode("0") + "&@F=" +
                     Security.Encryption.Encode("0") + "&ProcedureName=" +
                   Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                else
                {
                    // With the URL setting active, every call records the print and returns the
                    // URL with H and F set to 1, whatever the session print flag says.
                    ReportPrintValidate(ID,true);
                    if (ID <= 0)
                        return "Error";
                    HttpContext.Current.Session["DataInformation"] = null;
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure  with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    return ((Control)System.Web.HttpContext.Current.Handler).ResolveUrl(("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=") +
                     Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" +
                     Security.Encryption.Encode(ID.ToString()) + "&@H=" +
                     Security.Encryption.Encode("1") + "&@F=" +
                      Security.Encryption.Encode("1") + "&ProcedureName=" +
                    Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
            }
            catch (Exception ex)
            {
                // The exception message is returned as the result. The client can therefore get a
                // URL, "Error", null or an error text, all in the same string.
                Common.GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }
        [WebMethod]
        public static string ReportValidate(int OrderID, bool Status)
        {
            if (UserSession.CheckSession() == false)
                return null;
            try
            {

                // The URL setting is read the same way as in PrintPathologyBillByReport. When it
                // is active, the validation is recorded without any doctor check.
                bool ESign = false;
                var result = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active);
                foreach (SettingInfo _SettingInfo in result)
                    ESign = _SettingInfo.Active;
                if (ESign == false)
                {
                    // The user's DoctorID is matched against the four condition doctor columns of
                    // the order's lines. A DoctorID of "0" is replaced with a fixed value before
                    // matching.
                    string DoctorID = AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' ");
                    if (DoctorID == "0")
                        DoctorID = "9999999";
                    string strval = "0";
                    bool IsAdvanceCondition = false;
                    var result1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "ADV" && o.Active);
                    foreach (SettingInfo _SettingInfo in result1)
                        IsAdvanceCondition = _SettingInfo.Active;
                    // With the ADV setting active, strval is set to "#", so the check below passes
                    // without counting. Otherwise strval is the count of matching lines: "2"
                    // passes, while "0" skips the validation.
                    if (IsAdvanceCondition == false)
                        strval = AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where OrderID='" + OrderID.ToString() + "' and (CondDoctorID='" + DoctorID + "' or Cond1DoctorID='" + DoctorID + "' or Cond2DoctorID ='" + DoctorID + "' or Cond3DoctorID='" + DoctorID + "')");
                    else
                        strval = "#";
                    // The return value depends on the path. "" means the validation was recorded,
                    // "OK" means no matching line was found and nothing was written, and "error"
                    // means an exception was logged.
                    if (strval != "0")
                    {
                        ParameterList param = new ParameterList();
                        string ProName = "Pro_Labourtary_ResultValidateDetail";
                        param.Add(new SQLParameter("@ID", OrderID));
                        param.Add(new SQLParameter("@Status", Status));
                        param.Add(new SQLParameter("@Type", "O"));
                        param.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        param.Add(new SQLParameter("@Action", "I"));
                        ExecuteQuery.ExecuteNonQuery(ProName, param, 0);
                        return "";
                    }
                }
                else
                {
                    ParameterList param = new ParameterList();
                    string ProName = "Pro_Labourtary_ResultValidateDetail";
                    param.Add(new SQLParameter("@ID", OrderID));
                    param.Add(new SQLParameter("@Status", Status));
                    param.Add(new SQLParameter("@Type", "O"));
                    param.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    param.Add(new SQLParameter("@Action", "I"));
                    ExecuteQuery.ExecuteNonQuery(ProName, param, 0);
                    return "";
                }
                return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "error";
            }
        }
        /// <summary>
        /// Records a print for the order through a stored procedure. Unlike ReportValidate, this
        /// method logs failures and rethrows them to the caller, so PrintPathologyBillByReport
        /// stops before building a URL.
        /// </summary>
        [WebMethod]
        public static string ReportPrintValidate(int OrderID, bool Status)
        {
            if (UserSession.CheckSession() == false || !UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkload.aspx", "P_Print"))
                return null;
            try
            {
                // Type "O" and Action "I" are passed as fixed values, the same as in
                // ReportValidate's procedure call.
                ParameterList param = new ParameterList();
                string ProName = "Pro_Labourtary_ResultPrintDetail";
                param.Add(new SQLParameter("@ID", OrderID));
                param.Add(new SQLParameter("@Status", Status));
                param.Add(new SQLParameter("@Type", "O"));
                param.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                param.Add(new SQLParameter("@Action", "I"));
                ExecuteQuery.ExecuteNonQuery(ProName, param, 0);
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        #endregion
    }
}
