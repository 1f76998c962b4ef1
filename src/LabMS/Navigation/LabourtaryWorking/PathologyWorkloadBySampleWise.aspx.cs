/*
 * Runs a pathology workload page that lists samples by bill, with page methods to open a sample's
 * results, print its report and mark its orders as validated. Page_Load decodes the navigation id
 * from the query string, loads the caller's permission row by role or by user, and copies the
 * flags into hidden fields and session. The static web methods share no page state and talk only
 * through session: NavigationID and WorkloadPrint, written at load, are read later when a print
 * URL is built. ReportValidate checks settings, the bill balance and the user's doctor link before
 * it validates each order of a sample.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace LabMS.Navigation.LabourtaryWorking
{
    /// <summary>
    /// Code-behind whose instance members run only on the page request; every web method is static
    /// and reads the logged-in user and settings from Common.GlobalProperties and HttpContext
    /// session instead.
    /// </summary>
    public class PathologyWorkloadBySampleWise : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// The permission hidden fields below are filled from the first permission row in
        /// SetPermissionDetail, so client script on the page can read the caller's save, update,
        /// print and delete flags.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdforderid;
        protected System.Web.UI.WebControls.HiddenField hdfid;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;
        /// <summary>
        /// Any failure after the session check, such as a missing or undecodable Navigation
        /// parameter or an empty permission result, is caught and turned into an AccessDenied
        /// redirect.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The first redirect sits outside the try, so a lapsed session goes to the start page
            // instead of being reported as AccessDenied.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Stored in session because the static print methods later read NavigationID to
                // find the report procedure and to build the output URL.
                var NavID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                HttpContext.Current.Session["NavigationID"] = NavID;
                DataTable Permission;
                // UserType 0 reads permissions granted to the user's role; any other type reads
                // permissions granted to the user directly.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    Permission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID + "");
                else
                    Permission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID + "");
                SetPermissionDetail(Permission);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only the first row, so with duplicate permission rows the first one returned wins;
        /// with no rows, Rows[0] throws and the catch below runs.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                // Kept as the text of P_Print; PrintPathologyBillByReport compares it with "True"
                // to choose between the marked and unmarked print URL.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Clearing the print flag before rethrowing means a failed load never leaves an
                // earlier page's print permission in session.
                HttpContext.Current.Session["WorkloadPrint"] = null;
                throw;
            }
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// a'b becomes a''b. Null stays null, which string concatenation then adds as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Prepares session for the resulting page and returns its relative URL; the page reads the
        /// sample and bill from session rather than from the query string.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ShowDetail(int BillID,string SampleID)
        {
            // Clear session
            HttpContext.Current.Session["OrderID"] = null;
            // OrderID and GroupID are cleared so the resulting page does not pick up an order or
            // group left from an earlier selection; BillID is then set after being cleared.
            HttpContext.Current.Session["GroupID"] = null;
            HttpContext.Current.Session["BillID"] = null;
            HttpContext.Current.Session["SampleID"] = SampleID;
            HttpContext.Current.Session["BillID"] = BillID;
            // The query string is a fixed value passed through Security.Encryption.Encode, so it
            // is the same for every bill and sample.
            return "../PathologyWorking/PathologyResulting.aspx?" + Security.Encryption.Encode("5550000000 labuser@mail.example");
        }
        /// <summary>
        /// Returns null when the session check fails, an empty list when nothing matches, and, if
        /// any row fails to convert, the rows built before that failure.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            else
            {
                AppCode.BO.PathologyDetailList BOLs = new AppCode.BO.PathologyDetailList();
                try
                {
                    // Dates arrive as dd/MM/yyyy and are rewritten as yyyyMMdd; ToDate gets one
                    // day added and is compared with <, so every time on the ToDate day is
                    // included while the next day is not. At most 50 rows come back, limited to
                    // centres the user holds an active permission for, and the filter text matches
                    // anywhere in patientbookingfilter.
                    string Query = "select top 50 * from View_PatientWorkloadbySampleWise with (nolock) " +
                               " where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' " +
                               " and Status=1) and BillOpenDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BillOpenDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' " +
                               " and patientbookingfilter like '%" + SqlText(PatientFilter) + "%' ";
                    DataTable DT = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        AppCode.BO.PathologyDetail BOL = new AppCode.BO.PathologyDetail();
                        BOL.BillID = Convert.ToInt32(DT.Rows[i]["BillID"]);
                        BOL.SampleID = Convert.ToInt32(DT.Rows[i]["SampleID"]);
                        BOL.UHID = DT.Rows[i]["UHID"].ToString();
                        BOL.PatientName = DT.Rows[i]["PatientName"].ToString();
                        BOL.Mobile = DT.Rows[i]["Mobile"].ToString();
                        BOL.EmailID = DT.Rows[i]["EmailID"].ToString();
                        BOL.Age = DT.Rows[i]["Age"].ToString();
                        BOL.SampleName = DT.Rows[i]["SampleName"].ToString();
                        BOL.SampleNo = DT.Rows[i]["SampleNo"].ToString();
                        BOL.Age = DT.Rows[i]["Age"].ToString();
                        BOL.BloodGroup = DT.Rows[i]["BloodGroup"].ToString();
                        BOL.TestList = DT.Rows[i]["SamplewiseTestList"].ToString();
                        BOL.BillType = DT.Rows[i]["BillType"].ToString();
                        BOL.BillNo = DT.Rows[i]["BillNo"].ToString();
                        // Dates go back to the client as dd/MM/yyyy, the same form the filter
                        // dates arrive in.
                        BOL.BillOpenDate = Convert.ToDateTime(DT.Rows[i]["BillOpenDate"]).ToString("dd/MM/yyyy");
                        BOL.CentreName = DT.Rows[i]["CentreName"].ToString();
                        BOL.DoctorName = DT.Rows[i]["DoctorName"].ToString();
                        BOL.Status = Convert.ToBoolean(DT.Rows[i]["Status"]);
                        BOL.VerifiedStatus = Convert.ToBoolean(DT.Rows[i]["VerifiedStatus"]);
                        BOL.Recheck = DT.Rows[i]["ReportValidation"].ToString();
                        // The timer is computed per row in its own try, so one row with bad
                        // receive or TAT data still appears in the list with a message in place of
                        // the timer.
                        try
                        {
                            //Calculation of TAT Total hours and Currunt time difference for timer
                            string date = Convert.ToDateTime(DT.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(DT.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                            // The date part of ReceiveDate and the time part of ReceiveTime are
                            // joined into one timestamp, since each column supplies only half of
                            // it.
                            DateTime dt1 = DateTime.ParseExact(date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            // TATTime must hold at least hours and minutes separated by a colon; a
                            // value without a colon makes Split(':')[1] throw, and the row falls
                            // into the catch.
                            int hour_add = Convert.ToInt32((DT.Rows[i]["TATTime"].ToString()).Split(':')[0]);
                            int min_add = Convert.ToInt32((DT.Rows[i]["TATTime"].ToString()).Split(':')[1]);
                            TimeSpan ts = new TimeSpan(hour_add, min_add, 0);
                            DateTime dt2 = dt1.Add(ts);
                            // Due time minus now. Example: received at 10:00 with TATTime 4:30 and
                            // now 12:15 gives due 14:30 and "2H:15M:0S". Past due the parts turn
                            // negative: now 15:00 gives -0.5 hours, cast to 0, so "0H:-30M:0S".
                            TimeSpan difference = (dt2 - (DateTime.Now));
                            BOL.TATTimer = ((int)difference.TotalHours).ToString() + "H:" + difference.Minutes + "M:" + difference.Seconds + "S";
                        }
                        catch (Exception ex)
                        {
                            Common.GlobalMethods.WriteError(ex.Message);
                            BOL.TATTimer = "Sample Detail Missing";
                        }
                        BOLs.Add(BOL);
                    }
                    return BOLs;
                }
                catch (Exception ex)
                {
                    Common.GlobalMethods.WriteError(ex.Message);
                    return BOLs;
                }
            }
        }
        /// <summary>
        /// Returns an output URL for the report, "Error" for a non-positive id, null without
        /// session or print right, or the exception message if anything throws, including a missing
        /// NavigationID or procedure.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string PrintPathologyBillByReport(int ID, string SampleID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkloadBySampleWise.aspx", "P_Print"))
                return null;
            else
                try
                {
                    // Standard Html Report
                    bool HtmlReport = false;
                    // HtmlReport ends up true only when an active URF setting exists, since the
                    // filter already requires Active.
                    var Setting = from o in Common.GlobalProperties.SettingDetail
                                  where (o.SettingCode == "URF" && o.Active == true)
                                  select o;
                    foreach (var oSetting in Setting)
                        HtmlReport = oSetting.Active;
                    if (!HtmlReport)
                    {
                        // With print permission the sample is marked as printed and the URL asks
                        // for H and F of 1; without it nothing is recorded and H and F are 0.
                        if (Convert.ToString(HttpContext.Current.Session["WorkloadPrint"]) == "True")
                        {
                            // ReportPrintValidate rethrows its own failures, so a failed print
                            // mark ends here in the catch and the caller receives the error
                            // message.
                            ReportPrintValidate(ID, true, SampleID);
                            if (ID <= 0)
                                return "Error";
                            HttpContext.Current.Session["DataInformation"] = null;
                            // Session Procedure and ID are left for OutputDisplay.aspx, and
                            // DataInformation is cleared so it starts without earlier data.
                            HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                            HttpContext.Current.Session["ID"] = ID;
                            // ResolveUrl comes from Control, so the current handler is cast to
                            // reach it; every value in the query string is encoded separately.
                            return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                        }
                        else
                        {
                            HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                            return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("0") + "&@F=" + Security.Encryption.Encode("0") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                        }
                    }
                    // Standard Html Report End 
                    ReportPrintValidate(ID, true, SampleID);
                    if (ID <= 0)
                        return "Error";
                    HttpContext.Current.Session["DataInformation"] = null;
                    HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                catch (Exception ex)
                {
                    Common.GlobalMethods.WriteError(ex.Message);
                    return ex.Message;
                }
        }
        /// <summary>
        /// Returns "" on success, "Not Authorized" when the user's doctor link matches no order of
        /// the bill, "Setting" when a balance is owed, "error" on any exception and null without a
        /// session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ReportValidate(int BillID, bool Status, string SampleID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // Report Check Box Check Based on Balance
                bool BalanceCheck = false;
                // An active BPR setting skips the balance test entirely; without it the bill must
                // show a zero balance first.
                var Balancesetting = from o in Common.GlobalProperties.SettingDetail
                                     where (o.SettingCode == "BPR" && o.Active == true)
                                     select o;
                foreach (var oSetting in Balancesetting)
                    BalanceCheck = oSetting.Active;
                if (BalanceCheck)
                {
                    // Report Authorize User to Doctor ID Default
                    bool ADOnly = false;
                    // An active URF setting skips the doctor check and validates straight away;
                    // otherwise the user must be linked to a doctor on the bill.
                    var ADsetting = from o in Common.GlobalProperties.SettingDetail
                                    where (o.SettingCode == "URF" && o.Active == true)
                                    select o;
                    foreach (var oSetting in ADsetting)
                        ADOnly = oSetting.Active;

                    // Standard Html Report
                    if (!ADOnly)
                    {
                        string DoctorID = VeltaVex.AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' ");
                        // A user with no doctor link has DoctorID "0", which is replaced by a
                        // fixed value before matching against the four doctor columns.
                        if (DoctorID == "0")
                            DoctorID = "9999999";

                        string Count = "0";
                        // Advising Doctor Authorize True
                        bool ADV = false;
                        var ADVHCsetting = from o in Common.GlobalProperties.SettingDetail
                                           where (o.SettingCode == "ADV" && o.Active == true)
                                           select o;
                        foreach (var oSetting in ADVHCsetting)
                            ADV = oSetting.Active;
                        // An active ADV setting sets Count to "#", which is not "0", so the user
                        // passes the doctor check without the count query.
                        if (!ADV)
                            Count = VeltaVex.AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + BillID + "' and (CondDoctorID='" + SqlText(DoctorID) + "' or Cond1DoctorID='" + SqlText(DoctorID) + "' or Cond2DoctorID ='" + SqlText(DoctorID) + "' or Cond3DoctorID='" + SqlText(DoctorID) + "')");
                        else
                            Count = "#";
                        // Count is the number of bill orders naming the user's doctor in any of
                        // the four doctor columns; zero means the user may not validate this bill.
                        if (Count != "0")
                        {
                            // Report Authorize User to Multiple Order
                            DataTable Components = VeltaVex.AlertMessage.FillDataTable("select OrderID from Labourtary_SampleCollection with (nolock) where BillID='" + BillID + "' and SampleID='"+ SqlText(SampleID) + "'");
                            for (int i = 0; i < Components.Rows.Count; i++)
                            {
                                Database.Common.ParameterList parameters1 = new Database.Common.ParameterList();
                                parameters1.Add(new Database.Common.SQLParameter("@ID", Components.Rows[i]["OrderID"]));
                                parameters1.Add(new Database.Common.SQLParameter("@Status", Status));
                                parameters1.Add(new Database.Common.SQLParameter("@Type", "O"));
                                parameters1.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                                parameters1.Add(new Database.Common.SQLParameter("@Action", "I"));

                                // Each call is separate, so if one fails the earlier orders stay
                                // validated and the method returns "error".
                                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", parameters1, 0);
                            }
                             return "";
                        }
                        else
                        {
                            return "Not Authorized";
                        }
                    }
                    // Standard Html Report End 
                    // Report Authorize User to Multiple Order
                    DataTable ComponentsHC = VeltaVex.AlertMessage.FillDataTable("select OrderID from Labourtary_SampleCollection with (nolock) where BillID='" + BillID + "' and SampleID='" + SqlText(SampleID) + "'");
                    for (int i = 0; i < ComponentsHC.Rows.Count; i++)
                    {
                        Database.Common.ParameterList parameters1 = new Database.Common.ParameterList();
                        parameters1.Add(new Database.Common.SQLParameter("@ID", ComponentsHC.Rows[i]["OrderID"]));
                        parameters1.Add(new Database.Common.SQLParameter("@Status", Status));
                        parameters1.Add(new Database.Common.SQLParameter("@Type", "O"));
                        parameters1.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        parameters1.Add(new Database.Common.SQLParameter("@Action", "I"));

                        Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", parameters1, 0);
                    }

                    return "";
                }
                //Balance compulsion
                string Balance = CheckBalanceDetail(BillID);
                // Only an exact zero balance allows validation; a bill owing money, or one with a
                // credit, returns "Setting".
                if (Convert.ToDecimal(Balance) == 0)
                {
                    // Standard Html Report
                    bool HtmlReport = false;
                    // From here the steps repeat the BPR branch above: URF decides whether the
                    // doctor check runs, and ADV can skip the count.
                    var Setting = from o in Common.GlobalProperties.SettingDetail
                                  where (o.SettingCode == "URF" && o.Active == true)
                                  select o;
                    foreach (var oSetting in Setting)
                        HtmlReport = oSetting.Active;
                    if (!HtmlReport)
                    {
                        // Report Authorize User to Doctor ID Default
                        string DoctorID = VeltaVex.AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' ");
                        if (DoctorID == "0")
                            DoctorID = "9999999";

                        string Count = "0";
                        bool ADV = false;
                        // Advising Doctor Authorize True
                        var ADVHCsetting = from o in Common.GlobalProperties.SettingDetail
                                           where (o.SettingCode == "ADV" && o.Active == true)
                                           select o;
                        foreach (var oSetting in ADVHCsetting)
                            ADV = oSetting.Active;
                        if (!ADV)
                            Count = VeltaVex.AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + BillID + "' and (CondDoctorID='" + SqlText(DoctorID) + "' or Cond1DoctorID='" + SqlText(DoctorID) + "' or Cond2DoctorID ='" + SqlText(DoctorID) + "' or Cond3DoctorID='" + SqlText(DoctorID) + "')");
                        else
                            Count = "#";

                        if (Count != "0")
                        {
                            // Report Authorize User to Multiple Order
                            DataTable Components = VeltaVex.AlertMessage.FillDataTable("select OrderID from Labourtary_SampleCollection with (nolock) where BillID='" + BillID + "' and SampleID='" + SqlText(SampleID) + "'");
                            for (int i = 0; i < Components.Rows.Count; i++)
                            {
                                Database.Common.ParameterList parameters1 = new Database.Common.ParameterList();
                                parameters1.Add(new Database.Common.SQLParameter("@ID", Components.Rows[i]["OrderID"]));
                                parameters1.Add(new Database.Common.SQLParameter("@Status", Status));
                                parameters1.Add(new Database.Common.SQLParameter("@Type", "O"));
                                parameters1.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                                parameters1.Add(new Database.Common.SQLParameter("@Action", "I"));

                                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", parameters1, 0);
                            }

                            return "";
                        }
                        else
                        {
                            return "Not Authorized";
                        }
                    }
                    // Standard Html Report End 

                    // Report Authorize User to Multiple Order
                    DataTable ComponentsHC = VeltaVex.AlertMessage.FillDataTable("select OrderID from Labourtary_SampleCollection with (nolock) where BillID='" + BillID + "' and SampleID='" + SqlText(SampleID) + "'");
                    // Validation used when URF is active and the balance is zero; no doctor check
                    // applies.
                    for (int i = 0; i < ComponentsHC.Rows.Count; i++)
                    {
                        Database.Common.ParameterList parameters1 = new Database.Common.ParameterList();
                        parameters1.Add(new Database.Common.SQLParameter("@ID", ComponentsHC.Rows[i]["OrderID"]));
                        parameters1.Add(new Database.Common.SQLParameter("@Status", Status));
                        parameters1.Add(new Database.Common.SQLParameter("@Type", "O"));
                        parameters1.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        parameters1.Add(new Database.Common.SQLParameter("@Action", "I"));

                        Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", parameters1, 0);
                    }

                    return "";
                }
                else
                    return "Setting";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "error";
            }
        }
        [System.Web.Services.WebMethod]
        public static string ReportPrintValidate(int OrderID, bool Status,string SampleID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkloadBySampleWise.aspx", "P_Print"))
                return null;
            try
            {
                Database.Common.ParameterList parameters1 = new Database.Common.ParameterList();
                parameters1.Add(new Database.Common.SQLParameter("@ID", OrderID));
                parameters1.Add(new Database.Common.SQLParameter("@Status", Status));
                parameters1.Add(new Database.Common.SQLParameter("@Type", "S"));
                parameters1.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                parameters1.Add(new Database.Common.SQLParameter("@Action", SampleID));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultPrintDetail", parameters1, 0);
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrown rather than returned, so PrintPathologyBillByReport's catch reports the
                // failure to the client.
                throw;
            }
        }
        /// <summary>
        /// Balance is the bill's total NetAmount minus the sum of PaidAmount over its undeleted
        /// Receipt-type receipts. Example: NetAmount rows of 500 and 300 against receipts of 600
        /// give 200, which ReportValidate answers with "Setting".
        /// </summary>
        public static string CheckBalanceDetail(int BillID)
        {
            try
            {
                // With no matching receipts the inner sum is NULL, and in SQL the subtraction is
                // then NULL too; grouping by BillID gives one row for an existing bill and none
                // for an unknown one.
                string Balance = VeltaVex.AlertMessage.Get_details("select (sum(NetAmount)-(select sum(PaidAmount) from Bill_ReceiptDetail with (nolock)\r\n " +
                                       "                                   where ReceiptType='Receipt' and BillID=Bill_BillDetail.BillID and Deleted=0)) as Balance from Bill_BillDetail with (nolock)\r\n  " +
                                       "                                  where BillID='" + BillID + "' group by BillID");

                return Balance;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // On any query failure the empty string comes back instead of an exception, and
                // callers must handle it as a non-number.
                return "";
            }
        }
    }
}
