/*
 * Serves a pathology workload page filtered by test group. Page_Load checks the session, decodes
 * the navigation id from the query string, loads the matching permission row, and copies its save,
 * update, delete and print flags into hidden fields and the session. The page's script then calls
 * the static web methods. BindComboBox fills the group, machine and sample lists, and
 * GetWorkloadDetail returns up to 50 bookings, each with a TAT countdown. ShowDetail stores the
 * chosen bill and group in session before the resulting page opens, ReportValidate records a
 * validation, and PrintPathologyBillByReport records the print, saves SMS and e-mail entries and
 * builds the report URL. Printing depends on the NavigationID and WorkloadPrint session values
 * that Page_Load stores, so Page_Load must have run in the session first.
 */
using System;
using System.Linq;
using AppCode.BO;
using Common;
using VeltaVex;
using System.Data;
using Security.BusinessLogic.UserAccess;
using System.Globalization;
using System.Web;
using System.Web.Services;
using Security;
using Database.Common;
using Database.DatabaseHelper;

namespace LabMS.Navigation.LabourtaryWorking
{
    public partial class PathologyWorkloadByGroup : System.Web.UI.Page
    {

        /// <summary>
        /// Runs on each request for the page. Any failure while decoding the navigation id or
        /// reading permissions ends in the access-denied redirect, so a missing, non-numeric or
        /// out-of-range Navigation value never shows the page.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Users without a session view go to the start page. Response.Redirect with its
            // default argument ends the response here, so the permission lookup below does not run
            // for them.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Convert.ToInt16 limits the decoded id to -32768..32767. A larger value throws
                // OverflowException, and a missing Navigation parameter throws on ToString; both
                // land in the catch below.
                int PageNavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                #region NavigationAuthority
                // Kept in session because PrintPathologyBillByReport reads Session["NavigationID"]
                // to look up the procedure name and to build the output URL.
                Session["NavigationID"] = PageNavigationID;
                DataTable pagenavigationAuthority;
                // UserType 0 takes permissions from the user's role; any other user type takes
                // them from rows tied to the user id itself.
                if (GlobalProperties.UserLogin.UserType == 0)
                    pagenavigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + PageNavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    pagenavigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + PageNavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);
                // When no permission row matches, SetPermissionDetail throws on Rows[0] and
                // rethrows, which sends the user to the access-denied anchor.
                SetPermissionDetail(pagenavigationAuthority);
                #endregion
            }
            catch (Exception)
            {
                // Also reached through SetPermissionDetail's rethrow, after that method has logged
                // the message.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the flags of the first permission row into hidden fields that the page's script
        /// can read. Only Rows[0] is used, so any further matching rows are ignored. Errors are
        /// logged and then rethrown so Page_Load can deny access.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                // The print flag is also kept in session as text because the static
                // PrintPathologyBillByReport cannot reach the hidden fields. That method compares
                // this text with "True".
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex) { GlobalMethods.WriteError(ex.Message); throw; }
        }

        /// <summary>
        /// Called from script when a row is opened. It clears OrderID and SampleID from session and
        /// stores the chosen BillID and GroupID. The bill and group are passed only through the
        /// session; the returned relative URL carries just a fixed encoded string.
        /// </summary>
        [WebMethod]
        public static string ShowDetail(int BillID, int GroupID)
        {
            HttpContext.Current.Session["OrderID"] = null;
            HttpContext.Current.Session["SampleID"] = null;

            HttpContext.Current.Session["GroupID"] = null;
            HttpContext.Current.Session["GroupID"] = GroupID;

            HttpContext.Current.Session["BillID"] = null;
            HttpContext.Current.Session["BillID"] = BillID;
            return "../PathologyWorking/PathologyResulting.aspx?" + Encryption.Encode("aLEX jOHN sMITH");
        }
        [WebMethod]
        public static PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter, string groupid)
        {
            // Returns null when the session check fails. After that point the method never throws:
            // it returns a list that may be empty or partial.
            if (!UserSession.CheckSession())
                return null;
            // Created before the try so the catch can return whatever entries were mapped before a
            // failure.
            PathologyDetailList entries = new PathologyDetailList();
            try
            {
                string query = "";
                // Single quotes are doubled so the values can sit inside the quoted SQL literals
                // below. A null filter becomes an empty string, which makes the like pattern '%%'
                // match every non-null patientbookingfilter.
                string patientFilter = (PatientFilter ?? "").Replace("'", "''");
                string groupFilter = (groupid ?? "").Replace("'", "''");

                // A groupid of "0" is the id BindComboBox gives its "Choose" entry, and it drops
                // the group condition so all groups are listed. Apart from that condition the two
                // queries are the same: both keep only centres the user holds an active permission
                // for and return the 50 rows with the highest BillID.
                if (groupid == "0")
                {
                    // Dates arrive as dd/MM/yyyy and are written as yyyyMMdd. The upper bound is
                    // the day after ToDate and is exclusive, so a ToDate on the 7th becomes
                    // BookingDate below the 8th and takes in bookings at any hour of the 7th. A
                    // date in any other format throws FormatException, and the method returns an
                    // empty list.
                    query = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate " +
                                   " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                                   "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                                   "' and patientbookingfilter like '%" + patientFilter + "%' order by BillID desc";
                }
                else
                {
                    query = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where groupid='" + groupFilter + "' and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate " +
                                   " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                                   "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                                   "' and patientbookingfilter like '%" + patientFilter + "%' order by BillID desc";
                }
                DataTable container = AlertMessage.FillDataTable(query);
                // Each row maps straight onto a PathologyDetail. A DBNull in BillID, GroupID or
                // one of the four boolean columns throws, and the outer catch then returns only
                // the rows mapped before it.
                for (int i = 0; i < container.Rows.Count; i++)
                {
                    PathologyDetail entry = new PathologyDetail();
                    entry.BillID = Convert.ToInt32(container.Rows[i]["BillID"]);
                    entry.GroupID = Convert.ToInt32(container.Rows[i]["GroupID"]);
                    entry.UHID = container.Rows[i]["UHID"].ToString();
                    entry.PatientName = container.Rows[i]["PatientName"].ToString();
                    entry.Mobile = container.Rows[i]["Mobile"].ToString();
                    entry.EmailID = container.Rows[i]["EmailID"].ToString();
                    entry.Age = container.Rows[i]["Age"].ToString();
                    entry.BloodGroup = container.Rows[i]["BloodGroup"].ToString();
                    entry.TestList = container.Rows[i]["TestList"].ToString();
                    entry.BillType = container.Rows[i]["BillType"].ToString();
                    // TestGroup is filled from the view's GroupName column, and Recheck below is
                    // filled from ReportValidation.
                    entry.TestGroup = container.Rows[i]["GroupName"].ToString();
                    entry.BillNo = container.Rows[i]["BillNo"].ToString();
                    entry.BillOpenDate = container.Rows[i]["BillOpenDate"].ToString();
                    entry.CentreName = container.Rows[i]["CentreName"].ToString();
                    entry.DoctorName = container.Rows[i]["DoctorName"].ToString();
                    entry.Status = Convert.ToBoolean(container.Rows[i]["Status"]);
                    entry.VerifiedStatus = Convert.ToBoolean(container.Rows[i]["VerifiedStatus"]);
                    entry.Recheck = container.Rows[i]["ReportValidation"].ToString();
                    entry.Collect = Convert.ToBoolean(container.Rows[i]["Collect"]);
                    entry.Balance = Convert.ToBoolean(container.Rows[i]["Balance"]);
                    // The timer is computed in its own try so that a bad receive time or TATTime
                    // value affects only this entry, and the row is still added.
                    try
                    {
                        // Joins the date part of ReceiveDate with the time part of ReceiveTime
                        // into one string, then parses it back to get the moment the sample was
                        // received.
                        string rdatetime = Convert.ToDateTime(container.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(container.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime receivetime = DateTime.ParseExact(rdatetime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        // TATTime is read as hours, a colon, then minutes. A value with no colon
                        // throws on index 1. A DBNull gives an empty string that fails to convert.
                        // Both cases end in "Sample Not Found".
                        int hours = Convert.ToInt32(container.Rows[i]["TATTime"].ToString().Split(':')[0]);
                        int minutes = Convert.ToInt32(container.Rows[i]["TATTime"].ToString().Split(':')[1]);
                        TimeSpan ts = new TimeSpan(hours, minutes, 0);
                        DateTime newtime = receivetime.Add(ts);
                        // Remaining time is the due moment minus the server's local clock, so it
                        // turns negative once the TAT time has passed.
                        TimeSpan remainig = (newtime) - DateTime.Now;
                        // Hours are truncated toward zero, while minutes and seconds keep their
                        // sign. Example: a sample received at 09:15:00 with TATTime "2:30" is due
                        // at 11:45:00. At 10:00:00 this gives "1H:45M:0S", and at 12:15:00 it
                        // gives "0H:-30M:0S".
                        entry.TATTimer = ((int)remainig.TotalHours).ToString() + "H:" + remainig.Minutes.ToString() + "M:" + remainig.Seconds.ToString() + "S";


                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.WriteError(ex.Message);
                        // Any failure here, such as a DBNull ReceiveDate, is logged and shown with
                        // this text in place of a countdown.
                        entry.TATTimer = "Sample Not Found";
                    }
                    entries.Add(entry);
                }

                return entries;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return entries;
            }
        }
        /// <summary>
        /// Requires a session and the P_Print right for this page, otherwise returns null. Returns
        /// the output URL on success, "Error" when ID is not positive, and an empty string when the
        /// session print flag is not "True" or when anything throws.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBillByReport(int ID)
        {


            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkloadByGroup.aspx", "P_Print"))
                return null;

            try
            {
                // setting ends true only when an active "URF" setting exists. The Where clause
                // already keeps only active entries, so any pass through the loop sets it to true.
                bool setting = false;
                var SettingDetail = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active == true);
                foreach (var Detail in SettingDetail)
                    setting = Detail.Active;
                if (!setting)
                {
                    // Without the "URF" setting, the print flag saved in session by
                    // SetPermissionDetail must be "True". If Page_Load never ran in this session
                    // the value is null, ToString throws, and the catch returns an empty string.
                    if (HttpContext.Current.Session["WorkloadPrint"].ToString() == "True")
                    {
                        #region Update Print date 
                        // The print is recorded before ID is checked, so a non-positive ID still
                        // reaches the procedure before "Error" is returned. ReportPrintValidate
                        // repeats the session and right checks and rethrows its own errors into
                        // the catch below.
                        ReportPrintValidate(ID, true);
                        #endregion
                        if (ID > 0)
                        {
                            HttpContext.Current.Session["DataInformation"] = null;
                            // Looks up the report procedure for the navigation id that Page_Load
                            // stored. The name is kept in session and also encoded into the URL.
                            HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                            HttpContext.Current.Session["ID"] = ID;
                            // Doctor and centre come from the first Bill_BillDetail row for the
                            // bill. TryParse leaves 0 when a lookup returns text that is not a
                            // whole number, and SendSMS and SendMail then look up contacts for id
                            // 0.
                            string DocorID = AlertMessage.Get_details("select top 1 RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + ID.ToString() + "'");
                            string centerID = AlertMessage.Get_details("select top 1 CentreID from Bill_BillDetail with (nolock) where BillID='" + ID.ToString() + "'");
                            int CenterId = 0;
                            int.TryParse(centerID, out CenterId);
                            int DoctorId = 0;
                            int.TryParse(DocorID, out DoctorId);
                            // The MessageDetail results are not inspected, so a failed message
                            // does not stop the URL from being returned.
                            SendSMS(ID, CenterId, DoctorId);
                            SendMail(ID, CenterId, DoctorId);

                            // Each query value is encoded separately, and @H and @F both carry the
                            // encoded "1". The URL is resolved through the current handler, which
                            // must be a Control for the cast to succeed.
                            string UrlString = ((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?" +
                                "@NavigationID=" + Encryption.Encode((HttpContext.Current.Session["NavigationID"]).ToString()) +
                               "&@ID=" + Encryption.Encode((ID.ToString())) +
                               "&@H=" + Encryption.Encode("1") + "&@F=" + Encryption.Encode("1") +
                               "&ProcedureName=" + Encryption.Encode((HttpContext.Current.Session["Procedure"]).ToString())
                                );
                            return UrlString;

                        }
                        // Reached only when ID is zero or negative, after the print has already
                        // been recorded.
                        return "Error";
                    }
                    else
                    {
                        // An empty string here means the print flag in session was not "True", and
                        // nothing was recorded or sent.
                        return "";
                    }
                }
                #region Update Print date 
                // With the "URF" setting active, the session print flag is not consulted, and the
                // same record, message and URL steps run directly.
                ReportPrintValidate(ID, true);
                #endregion
                if (ID > 0)
                {
                    HttpContext.Current.Session["DataInformation"] = null;
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    string UrlString = "";
                    string DocorID = AlertMessage.Get_details("select top 1 RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + ID.ToString() + "'");
                    string centerID = AlertMessage.Get_details("select top 1 CentreID from Bill_BillDetail with (nolock) where BillID='" + ID.ToString() + "'");
                    int CenterId = 0;
                    int.TryParse(centerID, out CenterId);
                    int DoctorId = 0;
                    int.TryParse(DocorID, out DoctorId);
                    SendSMS(ID, CenterId, DoctorId);
                    SendMail(ID, CenterId, DoctorId);
                    UrlString = ((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?" +
                        "@NavigationID=" + Encryption.Encode((HttpContext.Current.Session["NavigationID"]).ToString()) +
                       "&@ID=" + Encryption.Encode((ID.ToString())) +
                       "&@H=" + Encryption.Encode("1") + "&@F=" + Encryption.Encode("1") +
                       "&ProcedureName=" + Encryption.Encode((HttpContext.Current.Session["Procedure"]).ToString())
                        );
                    return UrlString;

                }
                // As in the branch above, "Error" follows a print record written for a
                // non-positive ID.
                return "Error";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Records a bill-level validation. Returns null without a session, an empty string when
        /// the validation was written, "OK" when the doctor check finds no matching order row and
        /// nothing was written, and "error" on any exception.
        /// </summary>
        [WebMethod]
        public static string ReportValidate(int BillID, int GroupID, bool Status)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // Same test as in printing: setting becomes true only when an active "URF" setting
                // exists.
                bool setting = false;
                var SettingDetail = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active == true);
                foreach (var Detail in SettingDetail)
                    setting = Detail.Active;
                if (!setting)
                {
                    // Reads the logged-in user's doctor id. A value of "0" is swapped for a fixed
                    // number before it is matched against the four condition doctor columns.
                    var DoctorID = AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' ");
                    if (DoctorID == "0")
                        DoctorID = "9999999";
                    string Approval = "0";
                    string Approval1 = "0";
                    bool adv = false;
                    // An active "ADV" setting skips the doctor count by setting Approval to "#".
                    // Because "#" is never "0", the validation is then always written.
                    var SettingDetail1 = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "ADV" && o.Active == true);
                    foreach (var Detail in SettingDetail1)
                        adv = Detail.Active;
                    if (!adv)
                    {
                        // Counts the bill's order rows where the user's doctor id appears in
                        // CondDoctorID, Cond1DoctorID, Cond2DoctorID or Cond3DoctorID. The count
                        // comes back as text, which is why the test below compares against the
                        // string "0".
                        Approval = AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + BillID.ToString() + "' and (CondDoctorID='" + DoctorID + "' or Cond1DoctorID='" + DoctorID + "' or Cond2DoctorID ='" + DoctorID + "' or Cond3DoctorID='" + DoctorID + "')");
                    }
                    else
                        Approval = "#";
                    if (Approval != "0")
                    {
                        // This branch passes GroupID as @Typeid; the branch taken when "URF" is
                        // active passes no @Typeid.
                        ParameterList cList = new ParameterList();
                        cList.Add(new SQLParameter("@ID", BillID));
                        cList.Add(new SQLParameter("@Status", Status));
                        cList.Add(new SQLParameter("@Typeid", GroupID));
                        cList.Add(new SQLParameter("@Type", "B"));
                        cList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                        cList.Add(new SQLParameter("@Action", "I"));
                        ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", cList, 0);
                        return "";
                    }
                }
                else
                {
                    // With "URF" active, the doctor check is skipped and the validation is written
                    // for the bill without a group id.
                    ParameterList cList = new ParameterList();
                    cList.Add(new SQLParameter("@ID", BillID));
                    cList.Add(new SQLParameter("@Status", Status));
                    cList.Add(new SQLParameter("@Type", "B"));
                    cList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    cList.Add(new SQLParameter("@Action", "I"));
                    ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", cList, 0);
                    return "";
                }
                return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "error";
            }
        }

        /// <summary>
        /// Writes a print record for the id through Pro_Labourtary_ResultPrintDetail, with type "B"
        /// and action "I". Returns null without a session or the P_Print right and an empty string
        /// after the write. Errors are logged and rethrown, so PrintPathologyBillByReport's catch
        /// turns them into an empty string.
        /// </summary>
        [WebMethod]
        public static string ReportPrintValidate(int OrderID, bool Status)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkloadByGroup.aspx", "P_Print"))
                return null;
            try
            {
                ParameterList cList = new ParameterList();

                cList.Add(new SQLParameter("@ID", OrderID));
                cList.Add(new SQLParameter("@Status", Status));
                cList.Add(new SQLParameter("@Type", "B"));
                cList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                cList.Add(new SQLParameter("@Action", "I"));
                ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultPrintDetail", cList, 0);
                return "";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);

                throw;
            }
        }
        /// <summary>
        /// Saves SMS entries for the doctor, the patient and the centre, each only when its own
        /// active setting ("SSMSD", "SSMSP" or "SSMSC") exists. Returns null without a session and
        /// MessageID 1 once all three steps have run. If any lookup throws, it returns MessageID 0
        /// with "Software Error" and skips the later recipients.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            MessageDetail mDetail1 = null;
            if (!UserSession.CheckSession())
                return mDetail1;
            else
            {
                MessageDetail mDetail = new MessageDetail();
                try
                {
                    string sendingSMSName = "";
                    string errorMessages = "";
                    bool Active = false;
                    var SettingDetailStatus = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active == true);
                    // Only active entries pass the filter, so Active is true whenever the setting
                    // exists, and the loop keeps the last match.
                    foreach (var Detail in SettingDetailStatus)
                    {
                        Active = Detail.Active;
                        sendingSMSName = Detail.SettingDetail;
                    }
                    if (Active)
                    {
                        #region Send SMS to Doctor

                        // The doctor's SMS number is read only for an active, not deleted doctor.
                        // A DoctorID of 0 from a failed parse is looked up the same way.
                        string Mobile = AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID + "' and Active=1 and Deleted=0");
                        // Uses the first SMS template for doctors with TypeID 3. If no such
                        // template exists, Rows[0] throws, the catch reports a software error, and
                        // the patient and centre messages are not attempted.
                        DataTable container1 = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Doctor' and TypeID=3");
                        errorMessages = "";
                        SMSReportingDetail mSMSReportingDetail1 = new SMSReportingDetail();
                        mSMSReportingDetail1.SSID = 0;
                        mSMSReportingDetail1.SMSStatus = false;
                        mSMSReportingDetail1.SuccessCount = 0;
                        mSMSReportingDetail1.FailCount = 0;
                        // The template text is stored unchanged as both Message and Detail; no
                        // bill or patient data is filled in here.
                        mSMSReportingDetail1.Message = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Mobile = Mobile;
                        mSMSReportingDetail1.Message = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Detail = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.LinkDetail = "";
                        mSMSReportingDetail1.IsAttatchment = true;
                        // The entry is saved only when the looked-up number is not an empty
                        // string.
                        if (Mobile != "")
                            SoftwareEmail.SaveSMSDetail(mSMSReportingDetail1);
                        #endregion

                    }
                    // Active is reset before each recipient so that a true value from the doctor
                    // step cannot enable the patient step.
                    Active = false;
                    var SettingDetailStatus1 = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);
                    foreach (var Detail in SettingDetailStatus1)
                    {
                        Active = Detail.Active;
                        sendingSMSName = Detail.SettingDetail;
                    }
                    if (Active)
                    {
                        #region Send SMS to Patient
                        // The patient is found through the bill's RefID, and only an active, not
                        // deleted patient yields a number.
                        string Mobile = AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                        DataTable container1 = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Patient' and TypeID=3");
                        errorMessages = "";
                        SMSReportingDetail mSMSReportingDetail1 = new SMSReportingDetail();
                        mSMSReportingDetail1.SSID = 0;
                        mSMSReportingDetail1.SMSStatus = false;
                        mSMSReportingDetail1.SuccessCount = 0;
                        mSMSReportingDetail1.FailCount = 0;
                        mSMSReportingDetail1.Message = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Mobile = Mobile;
                        mSMSReportingDetail1.Message = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Detail = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.LinkDetail = "";
                        mSMSReportingDetail1.IsAttatchment = true;
                        if (Mobile != "")
                            SoftwareEmail.SaveSMSDetail(mSMSReportingDetail1);
                        #endregion

                    }

                    Active = false;
                    var SettingDetailStatus2 = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                    foreach (var Detail in SettingDetailStatus2)
                    {
                        Active = Detail.Active;
                        sendingSMSName = Detail.SettingDetail;
                    }
                    if (Active)
                    {
                        #region Send SMS to Center
                        // CentreID comes from the bill lookup in PrintPathologyBillByReport; only
                        // an active, not deleted centre yields a number.
                        string Mobile = AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                        DataTable container1 = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Centre' and TypeID=3");
                        errorMessages = "";
                        SMSReportingDetail mSMSReportingDetail1 = new SMSReportingDetail();
                        mSMSReportingDetail1.SSID = 0;
                        mSMSReportingDetail1.SMSStatus = false;
                        mSMSReportingDetail1.SuccessCount = 0;
                        mSMSReportingDetail1.FailCount = 0;
                        mSMSReportingDetail1.Message = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Mobile = Mobile;
                        mSMSReportingDetail1.Message = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Detail = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.LinkDetail = "";
                        mSMSReportingDetail1.IsAttatchment = true;
                        if (Mobile != "")
                            SoftwareEmail.SaveSMSDetail(mSMSReportingDetail1);
                        #endregion


                    }

                    // MessageID 1 only means every step ran without an exception. It is set even
                    // when no setting was active and nothing was saved.
                    mDetail.MessageID = 1;
                    mDetail.MessageName = "Send SMS";

                    return mDetail;
                }
                catch (Exception ex)
                {
                    mDetail.MessageID = 0;
                    mDetail.MessageName = "Software Error";
                    GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                    return mDetail;
                }
            }
        }
        /// <summary>
        /// Saves e-mail entries for the doctor, the patient and the centre under the "SMAILD",
        /// "SMAILP" and "SMAILC" settings. It follows the same pattern and the same null, 1 and 0
        /// results as SendSMS.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            MessageDetail mDetail1 = null;
            if (!UserSession.CheckSession())
                return mDetail1;
            else
            {
                MessageDetail mDetail = new MessageDetail();
                try
                {
                    string sendingSMSName = "";
                    string errorMessages = "";
                    bool Active = false;
                    var SettingDetailStatus = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active == true);
                    foreach (var Detail in SettingDetailStatus)
                    {
                        Active = Detail.Active;
                        sendingSMSName = Detail.SettingDetail;
                    }
                    if (Active)
                    {
                        #region Send Mail to Doctor

                        // Reads EmailID for an active, not deleted doctor. A DoctorID of 0 is
                        // looked up the same way.
                        string Mobile = AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID + "' and Active=1 and Deleted=0");
                        DataTable container1 = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Doctor' and TypeID=3");
                        errorMessages = "";
                        EmailSendDetail mSMSReportingDetail1 = new EmailSendDetail();
                        mSMSReportingDetail1.ESID = 0;
                        mSMSReportingDetail1.EmailStatus = false;
                        mSMSReportingDetail1.EmailSuccessCount = 0;
                        mSMSReportingDetail1.EmailFailCount = 0;
                        // Message is the fixed "PFA", Subject comes from TemplateHead, Detail
                        // comes from TemplateDetail, and no attachment path is set.
                        mSMSReportingDetail1.Message = "PFA";
                        mSMSReportingDetail1.EmailID = Mobile;
                        mSMSReportingDetail1.Subject = container1.Rows[0]["TemplateHead"].ToString();
                        mSMSReportingDetail1.Detail = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Attatchment = "";
                        mSMSReportingDetail1.Active = true;
                        // Unlike SendSMS, the e-mail entry is saved even when the looked-up
                        // address is an empty string.
                        SoftwareEmail.SaveEmailDetail(mSMSReportingDetail1);
                        #endregion

                    }
                    Active = false;
                    var SettingDetailStatus1 = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);
                    foreach (var Detail in SettingDetailStatus1)
                    {
                        Active = Detail.Active;
                        sendingSMSName = Detail.SettingDetail;
                    }
                    if (Active)
                    {
                        #region Send Mail to Patient
                        // The patient's EmailID is found through the bill's RefID, for an active,
                        // not deleted patient.
                        string Mobile = AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                        DataTable container1 = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Patient' and TypeID=3");
                        errorMessages = "";
                        EmailSendDetail mSMSReportingDetail1 = new EmailSendDetail();
                        mSMSReportingDetail1.ESID = 0;
                        mSMSReportingDetail1.EmailStatus = false;
                        mSMSReportingDetail1.EmailSuccessCount = 0;
                        mSMSReportingDetail1.EmailFailCount = 0;
                        mSMSReportingDetail1.Message = "PFA";
                        mSMSReportingDetail1.EmailID = Mobile;
                        mSMSReportingDetail1.Subject = container1.Rows[0]["TemplateHead"].ToString();
                        mSMSReportingDetail1.Detail = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Attatchment = "";
                        mSMSReportingDetail1.Active = true;
                        SoftwareEmail.SaveEmailDetail(mSMSReportingDetail1);
                        #endregion

                    }

                    Active = false;
                    var SettingDetailStatus2 = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                    foreach (var Detail in SettingDetailStatus2)
                    {
                        Active = Detail.Active;
                        sendingSMSName = Detail.SettingDetail;
                    }
                    if (Active)
                    {
                        #region Send Mail to Center
                        // The centre's EmailID is read for an active, not deleted centre with the
                        // id taken from the bill.
                        string Mobile = AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                        DataTable container1 = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Centre' and TypeID=3");
                        errorMessages = "";
                        EmailSendDetail mSMSReportingDetail1 = new EmailSendDetail();
                        mSMSReportingDetail1.ESID = 0;
                        mSMSReportingDetail1.EmailStatus = false;
                        mSMSReportingDetail1.EmailSuccessCount = 0;
                        mSMSReportingDetail1.EmailFailCount = 0;
                        mSMSReportingDetail1.Message = "PFA";
                        mSMSReportingDetail1.EmailID = Mobile;
                        mSMSReportingDetail1.Subject = container1.Rows[0]["TemplateHead"].ToString();
                        mSMSReportingDetail1.Detail = container1.Rows[0]["TemplateDetail"].ToString();
                        mSMSReportingDetail1.Attatchment = "";
                        mSMSReportingDetail1.Active = true;
                        SoftwareEmail.SaveEmailDetail(mSMSReportingDetail1);
                        #endregion

                    }

                    // As in SendSMS, MessageID 1 is set whenever no exception occurred, whether or
                    // not any entry was saved.
                    mDetail.MessageID = 1;
                    mDetail.MessageName = "Send mail";

                    return mDetail;
                }
                catch (Exception ex)
                {
                    mDetail.MessageID = 0;
                    mDetail.MessageName = "Software Error";
                    GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                    return mDetail;
                }
            }
        }
        #region Combo Binding
        /// <summary>
        /// Returns the list named by BindFor ("ddlgroup", "ddlmachine" or "ddlsample"), built from
        /// active, not deleted master rows. Any other value, a missing session or an exception
        /// returns null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string status)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                if (BindFor == "ddlgroup")
                {
                    GroupInfoDetailList MedicineType1 = new GroupInfoDetailList();
                    string Select_Query = "select * from Master_GroupDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable Container = AlertMessage.FillDataTable(Select_Query);
                    for (int i = 0; i < Container.Rows.Count; i++)
                    {
                        GroupInfoDetail MedicineType = new GroupInfoDetail();
                        MedicineType.GroupID = Convert.ToInt32(Container.Rows[i]["GroupID"]);
                        MedicineType.Groupname = Container.Rows[i]["Groupname"].ToString();
                        MedicineType1.Add(MedicineType);
                    }
                    // A "Choose" entry with GroupID 0 goes first. GetWorkloadDetail treats groupid
                    // "0" as no group filter.
                    GroupInfoDetail entry = new GroupInfoDetail();
                    entry.GroupID = 0;
                    entry.Groupname = "Choose";
                    MedicineType1.Insert(0, entry);
                    return MedicineType1;
                }
                else if (BindFor == "ddlmachine")
                {
                    MachineInfoList MedicineType1 = new MachineInfoList();
                    string Select_Query = "select * from Machine_Machinedetail with (nolock) where Active=1 and  Deleted=0";
                    DataTable Container = AlertMessage.FillDataTable(Select_Query);
                    for (int i = 0; i < Container.Rows.Count; i++)
                    {
                        MachineInfo MedicineType = new MachineInfo();
                        MedicineType.MachineID = Convert.ToInt32(Container.Rows[i]["MachineID"]);
                        MedicineType.MachineName = Container.Rows[i]["MachineName"].ToString();
                        MedicineType1.Add(MedicineType);
                    }
                    // Same placeholder for machines: MachineID 0 named "Choose" at index 0.
                    MachineInfo entry = new MachineInfo();
                    entry.MachineID = 0;
                    entry.MachineName = "Choose";
                    MedicineType1.Insert(0, entry);
                    return MedicineType1;
                }
                else if (BindFor == "ddlsample")
                {
                    SampleInfoDetailList MedicineType1 = new SampleInfoDetailList();
                    string Select_Query = "select * from LabMaster_SampleDetail with (nolock)  where Active=1 and Deleted=0";
                    DataTable Container = AlertMessage.FillDataTable(Select_Query);
                    for (int i = 0; i < Container.Rows.Count; i++)
                    {
                        SampleInfoDetail MedicineType = new SampleInfoDetail();
                        MedicineType.SampleID = Convert.ToInt32(Container.Rows[i]["SampleID"]);
                        MedicineType.SampleName = Container.Rows[i]["SampleName"].ToString();
                        MedicineType1.Add(MedicineType);
                    }
                    // Same placeholder for samples: SampleID 0 named "Choose" at index 0.
                    SampleInfoDetail entry = new SampleInfoDetail();
                    entry.SampleID = 0;
                    entry.SampleName = "Choose";
                    MedicineType1.Insert(0, entry);
                    return MedicineType1;
                }
                return null;
            }
            catch (Exception ex)
            { GlobalMethods.WriteError("Error Code:IDBCB ----" + ex.Message); return null; }
        }
        #endregion

    }
}
