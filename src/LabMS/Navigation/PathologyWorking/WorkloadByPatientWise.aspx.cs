/*
 * Backs a pathology workload page that lists recent bills in a date range, with a countdown to
 * each bill's turnaround deadline, and lets the user open, validate or print a bill's report.
 * Page_Load checks the session, decodes the navigation ID from the query string, reads the
 * permission row for the user's role or user ID, and stores the flags in hidden fields and the
 * print flag in session. The static web methods are called from client script and read session
 * values that Page_Load writes, so the page must have loaded in the same session first.
 * PrintPathologyBillByReport can record a print validation, queue SMS and email notices through
 * SendSMS and SendMail, and then return an output URL; ReportValidate records a result validation.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Management;
using System.Data;
using System.Web.Services;
using System.Security.Cryptography;
using VeltaVex;
using System.Globalization;

namespace LabMS.Navigation.PathologyWorking
{
    public partial class WorkloadByPatientWise : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request; any failure inside the try, including a missing or undecodable
        /// Navigation parameter, sends the user to the access-denied anchor of the default page.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Sits outside the try; Response.Redirect(string) ends the response, so the permission
            // code below does not run for a user without a session.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Convert.ToInt16 limits the decoded ID to the Int16 range; a value outside it
                // throws and is caught below. The ID is kept in session because the print methods
                // read it later to find the procedure name and to build the output URL.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                DataTable dt;
                // UserType 0 reads permissions granted to the role; any other user type reads
                // permissions granted to the user directly.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // If no permission row matches, SetPermissionDetail throws on Rows[0], and the
                // catch below redirects to access denied.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the save, update, delete and print flags from the first permission row into
        /// hidden fields for client script, and also copies the print flag into session.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                // PrintPathologyBillByReport compares this session value to the exact text "True",
                // which is how a Boolean value renders through ToString.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrows after logging, so Page_Load's catch still handles the failure with the
                // access-denied redirect.
                throw;
            }
        }

        /// <summary>
        /// Clears the order, group and sample IDs so that the resulting page works from BillID
        /// alone, then returns that page's relative URL with an encoded fixed query string.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ShowDetail(int BillID)
        {
            HttpContext.Current.Session["OrderID"] = null;
            HttpContext.Current.Session["GroupID"] = null;
            HttpContext.Current.Session["SampleID"] = null;
            HttpContext.Current.Session["BillID"] = null;
            HttpContext.Current.Session["BillID"] = BillID;
            return "PathologyResulting.aspx?" + Security.Encryption.Encode("pAT qUINN rIVERS");
        }
        /// <summary>
        /// Returns up to 50 bills for the client grid, newest BillID first. A missing session
        /// returns null; any other failure returns the list as far as it was filled, so the client
        /// may receive an empty or partial list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.PathologyDetailList TempHeadItem = new AppCode.BO.PathologyDetailList();
            try
            {
                // A null filter becomes empty, and each single quote is doubled so that the text
                // stays inside the quoted LIKE pattern. An empty filter gives LIKE '%%', which
                // matches any non-null value.
                string SafePatientFilter = (PatientFilter ?? "").Replace("'", "''");
                // Only centres with an active permission row for this user are included. Both
                // dates must be dd/MM/yyyy; other formats throw FormatException and fall to the
                // outer catch. The upper bound is ToDate plus one day, compared with <, so all of
                // the ToDate day is included; FromDate equal to ToDate selects that single day.
                string getdata = "select top 50  * from View_LabourtaryWorkloadDetailByBill with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + SafePatientFilter + "%' order by BillID desc";
                DataTable DT = AlertMessage.FillDataTable(getdata);
                // With no rows the loop is skipped and an empty list, not null, is returned.
                if (DT.Rows.Count > 0)
                {
                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        AppCode.BO.PathologyDetail TempSubitem = new AppCode.BO.PathologyDetail();
                        TempSubitem.BillID = Convert.ToInt32(DT.Rows[i]["BillID"]);
                        TempSubitem.UHID = DT.Rows[i]["UHID"].ToString();
                        TempSubitem.PatientName = DT.Rows[i]["PatientName"].ToString();
                        TempSubitem.Mobile = DT.Rows[i]["Mobile"].ToString();
                        TempSubitem.EmailID = DT.Rows[i]["EmailID"].ToString();
                        TempSubitem.Age = DT.Rows[i]["Age"].ToString();
                        TempSubitem.BloodGroup = DT.Rows[i]["BloodGroup"].ToString();
                        TempSubitem.TestList = DT.Rows[i]["TestList"].ToString();
                        TempSubitem.BillType = DT.Rows[i]["BillType"].ToString();
                        TempSubitem.BillNo = DT.Rows[i]["BillNo"].ToString();
                        TempSubitem.BillOpenDate = DT.Rows[i]["BillOpenDate"].ToString();
                        TempSubitem.CentreName = DT.Rows[i]["CentreName"].ToString();
                        TempSubitem.DoctorName = DT.Rows[i]["DoctorName"].ToString();
                        // Convert.ToBoolean throws on a DBNull status. That exception is not
                        // inside the inner try, so it ends the loop and the outer catch returns
                        // the rows added so far.
                        TempSubitem.Status = Convert.ToBoolean(DT.Rows[i]["Status"]);
                        TempSubitem.VerifiedStatus = Convert.ToBoolean(DT.Rows[i]["VerifiedStatus"]);
                        TempSubitem.Recheck = DT.Rows[i]["ReportValidation"].ToString();
                        // A failure while computing the timer affects only this row: it gets a
                        // placeholder text and is still added.
                        try
                        {
                            // Takes the calendar day from ReceiveDate and the clock time from
                            // ReceiveTime, then joins them into a single moment through a
                            // dd/MM/yyyy HH:mm:ss string.
                            string DateTimeString = Convert.ToDateTime(DT.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(DT.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                            DateTime DtimeTime = DateTime.ParseExact(DateTimeString, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            // TATTime is read as "hours:minutes" text. "24:30" gives 24 hours and
                            // 30 minutes, and the TimeSpan constructor accepts hours above 23, so
                            // the deadline moves 1 day and 30 minutes past receipt. Text without a
                            // colon fails at Split(':')[1].
                            int Hours = Convert.ToInt32(DT.Rows[i]["TATTime"].ToString().Split(':')[0]);
                            int Minutes = Convert.ToInt32(DT.Rows[i]["TATTime"].ToString().Split(':')[1]);
                            TimeSpan TATInMins = new TimeSpan(Hours, Minutes, 0);
                            DateTime reportrinttime = DtimeTime.Add(TATInMins);
                            // Time left until the deadline, measured against server local time; it
                            // is negative once the deadline has passed.
                            TimeSpan reportrintTimer = reportrinttime - DateTime.Now;
                            // TotalHours is truncated toward zero, and Minutes and Seconds are the
                            // signed components. 1h 25m 10s left gives "1H:25M:10S"; 30 minutes
                            // overdue gives "0H:-30M:0S" because TotalHours -0.5 truncates to 0.
                            TempSubitem.TATTimer = (int)reportrintTimer.TotalHours + "H:" + reportrintTimer.Minutes + "M:" + reportrintTimer.Seconds + "S";
                        }
                        catch (Exception ex)
                        {
                            Common.GlobalMethods.WriteError(ex.Message);
                            // Reached when the receive date or time is DBNull, the TAT text is
                            // malformed, or a conversion fails.
                            TempSubitem.TATTimer = "Sample Detail Missing";
                        }
                        TempHeadItem.Add(TempSubitem);
                    }
                }
                return TempHeadItem;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return TempHeadItem;
            }
        }
        /// <summary>
        /// Returns the URL of the report output page for a bill, "Error" for a non-positive ID in
        /// the branches that check it, the exception message on failure, or null without a session
        /// or print right.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBillByReport(int ID, string Status)
        {
            // The print right is checked here against this page's path, separately from the
            // session flag that Page_Load stores.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByPatientWise.aspx", "P_Print"))
                return null;
            string abc;
            try
            {
                // The flag becomes true when at least one active "URF" setting exists. Because
                // Where already filters on Active, the loop can only set it to true.
                bool SReportv = false;
                var SReportV = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active);
                foreach (AppCode.BO.SettingInfo a in SReportV)
                    SReportv = a.Active;
                // Without URF, the permission flag in session decides whether the print runs with
                // the 1/1 H and F values and sends notices, or only builds a URL with 0/0.
                if (!SReportv)
                {
                    if (Convert.ToString(HttpContext.Current.Session["WorkloadPrint"]) == "True")
                    {
                        // Records a print validation for this bill ID through ReportPrintValidate;
                        // its return value is ignored, and an exception from it ends this method
                        // through the catch below.
                        if (Status == "V" || Status == "P")
                            ReportPrintValidate(ID, true);
                        // IDs of zero or less skip the lookups and notices and return "Error".
                        if (ID > 0)
                        {
                            HttpContext.Current.Session["DataInformation"] = null;
                            // The procedure name is looked up by the navigation ID that Page_Load
                            // stored in session, and is kept in session and also encoded into the
                            // URL.
                            HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                            HttpContext.Current.Session["ID"] = ID;
                            // The referring doctor and centre are read from the first detail row
                            // of the bill. TryParse leaves 0 when the result is empty or not
                            // numeric, and 0 is then used in the recipient lookups.
                            string DoctorID = AlertMessage.Get_details("select top 1 RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + ID + "'");
                            string CentreID = AlertMessage.Get_details("select top 1 CentreID from Bill_BillDetail with (nolock) where BillID='" + ID + "'");
                            int Cntrid = 0; int.TryParse(CentreID, out Cntrid);
                            int Doctrid = 0; int.TryParse(DoctorID, out Doctrid);
                            // SMS is queued before email. Each method catches its own errors and
                            // returns a MessageDetail, which is ignored here, so a notice failure
                            // does not stop the URL from being returned.
                            SendSMS(ID, Cntrid, Doctrid);
                            SendMail(ID, Cntrid, Doctrid);
                            // Every query value is encoded separately. If Session["NavigationID"]
                            // or Session["Procedure"] is null, ToString throws and the caller
                            // receives the exception message instead of a URL.
                            abc = ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&@status=" + Security.Encryption.Encode(Status) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                        }
                        else
                        {
                            abc = "Error";
                        }
                    }
                    else
                    {
                        // Without print permission, this branch records no validation, sends no
                        // notices, does not set the ID and DataInformation session values, and
                        // does not check the ID.
                        HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                        abc = ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("0") + "&@F=" + Security.Encryption.Encode("0") + "&@status=" + Security.Encryption.Encode(Status) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                }
                else
                {
                    // With URF active, only status "V" records a print validation, and no SMS or
                    // email is queued.
                    if (Status == "V")
                        ReportPrintValidate(ID, true);
                    if (ID > 0)
                    {
                        HttpContext.Current.Session["DataInformation"] = null;
                        HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                        HttpContext.Current.Session["ID"] = ID;
                        abc = ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&@status=" + Security.Encryption.Encode(Status) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                    else
                    {
                        abc = "Error";
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is returned as the result, so the client must tell it apart
                // from a URL.
                Common.GlobalMethods.WriteError(ex.Message);
                abc = ex.Message;
            }
            return abc;
        }

        /// <summary>
        /// Queues one SMS template each to the doctor, the patient and the centre, and each
        /// recipient is controlled by its own setting. Templates are queued as stored, with no text
        /// replaced. It returns MessageID 1 even when nothing was queued, and MessageID 0 when any
        /// step throws, which also skips the recipients not yet handled.
        /// </summary>
        public static AppCode.BO.MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.MessageDetail SMSDetail = new AppCode.BO.MessageDetail();
            try
            {
                string msg = "";
                string msg1 = "";
                bool msg2 = false;
                // The flag is true only when an active "SSMSD" setting exists; msg takes that
                // setting's detail text.
                var SSMSDoctor = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active);
                foreach (AppCode.BO.SettingInfo k in SSMSDoctor)
                {
                    msg2 = k.Active;
                    msg = k.SettingDetail;
                }
                if (msg2)
                {

                    string MobileNo = AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID + "' and Active=1 and Deleted=0");
                    // Rows[0] throws when no matching template exists, which ends the whole method
                    // through the catch and skips the patient and centre messages.
                    DataTable DT = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Doctor' and TypeID=3");
                    msg1 = "";
                    // The record starts unsent, with zero success and fail counts, before it is
                    // passed to SaveSMSDetail.
                    AppCode.BO.SMSReportingDetail SMSDR = new AppCode.BO.SMSReportingDetail();
                    SMSDR.SSID = 0;
                    SMSDR.SMSStatus = false;
                    SMSDR.SuccessCount = 0;
                    SMSDR.FailCount = 0;
                    SMSDR.Message = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.Mobile = MobileNo;
                    SMSDR.Message = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.Detail = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.LinkDetail = string.Empty;
                    SMSDR.IsAttatchment = true;
                    // Only a non-empty mobile number is queued; the doctor lookup requires the
                    // doctor to be active and not deleted.
                    if (MobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(SMSDR);
                }
                // The flag is reset so that the patient message depends only on its own "SSMSP"
                // setting and not on the doctor setting.
                msg2 = false;
                var SSMSPatient = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active);
                foreach (AppCode.BO.SettingInfo k in SSMSPatient)
                {
                    msg2 = k.Active;
                    msg = k.SettingDetail;
                }
                if (msg2)
                {

                    // The patient is found through the bill's RefID, and must be active and not
                    // deleted.
                    string MobileNo = AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID + "')  and Active=1 and Deleted=0");
                    DataTable DT = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Patient' and TypeID=3");
                    msg1 = "";
                    AppCode.BO.SMSReportingDetail SMSDR = new AppCode.BO.SMSReportingDetail();
                    SMSDR.SSID = 0;
                    SMSDR.SMSStatus = false;
                    SMSDR.SuccessCount = 0;
                    SMSDR.FailCount = 0;
                    SMSDR.Message = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.Mobile = MobileNo;
                    SMSDR.Message = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.Detail = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.LinkDetail = string.Empty;
                    SMSDR.IsAttatchment = true;
                    if (MobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(SMSDR);
                }
                // The flag is reset again so that only "SSMSC" controls the centre message.
                msg2 = false;
                var SSMSCentre = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active);
                foreach (AppCode.BO.SettingInfo k in SSMSCentre)
                {
                    msg2 = k.Active;
                    msg = k.SettingDetail;
                }
                if (msg2)
                {
                    string MobileNo = AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    DataTable DT = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Centre' and TypeID=3");
                    msg1 = "";
                    AppCode.BO.SMSReportingDetail SMSDR = new AppCode.BO.SMSReportingDetail();
                    SMSDR.SSID = 0;
                    SMSDR.SMSStatus = false;
                    SMSDR.SuccessCount = 0;
                    SMSDR.FailCount = 0;
                    SMSDR.Message = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.Mobile = MobileNo;
                    SMSDR.Message = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.Detail = DT.Rows[0]["TemplateDetail"].ToString();
                    SMSDR.LinkDetail = string.Empty;
                    SMSDR.IsAttatchment = true;
                    if (MobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(SMSDR);
                }
                SMSDetail.MessageID = 1;
                SMSDetail.MessageName = "Send SMS";
                return SMSDetail;
            }
            catch (Exception ex)
            {
                SMSDetail.MessageID = 0;
                SMSDetail.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return SMSDetail;
            }
        }

        /// <summary>
        /// Works like SendSMS for email, using the "SMAILD", "SMAILP" and "SMAILC" settings and the
        /// EMAIL templates. The subject comes from TemplateHead, the body from TemplateDetail, the
        /// message is the fixed text "PFA", and there is no attachment.
        /// </summary>
        public static AppCode.BO.MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.MessageDetail SMSDetail = new AppCode.BO.MessageDetail();
            try
            {
                string msg = "";
                string msg1 = "";
                bool msg2 = false;
                var SSMSDoctor = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active);
                foreach (AppCode.BO.SettingInfo k in SSMSDoctor)
                {
                    msg2 = k.Active;
                    msg = k.SettingDetail;
                }
                if (msg2)
                {
                    // Unlike SendSMS, the email record is saved without checking whether the
                    // looked-up address is empty.
                    string MobileNo = AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID + "' and Active=1 and Deleted=0");
                    DataTable DT = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Doctor' and TypeID=3");
                    msg1 = "";
                    AppCode.BO.EmailSendDetail ED = new AppCode.BO.EmailSendDetail();
                    ED.ESID = 0;
                    ED.EmailStatus = false;
                    ED.EmailSuccessCount = 0;
                    ED.EmailFailCount = 0;
                    ED.Message = "PFA";
                    ED.EmailID = MobileNo;
                    ED.Subject = DT.Rows[0]["TemplateHead"].ToString();
                    ED.Detail = DT.Rows[0]["TemplateDetail"].ToString();
                    ED.Attatchment = "";
                    ED.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(ED);

                }
                // The flag is reset so that only "SMAILP" controls the patient email.
                msg2 = false;
                var SSMSPatient = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active);
                foreach (AppCode.BO.SettingInfo k in SSMSPatient)
                {
                    msg2 = k.Active;
                    msg = k.SettingDetail;
                }
                if (msg2)
                {

                    // Looks up the patient's address through the bill's RefID, as the patient SMS
                    // does.
                    string MobileNo = AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID + "')  and Active=1 and Deleted=0");
                    DataTable DT = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Patient' and TypeID=3");
                    msg1 = "";
                    AppCode.BO.EmailSendDetail ED = new AppCode.BO.EmailSendDetail();
                    ED.ESID = 0;
                    ED.EmailStatus = false;
                    ED.EmailSuccessCount = 0;
                    ED.EmailFailCount = 0;
                    ED.Message = "PFA";
                    ED.EmailID = MobileNo;
                    ED.Subject = DT.Rows[0]["TemplateHead"].ToString();
                    ED.Detail = DT.Rows[0]["TemplateDetail"].ToString();
                    ED.Attatchment = "";
                    ED.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(ED);
                }
                // The flag is reset so that only "SMAILC" controls the centre email.
                msg2 = false;
                var SSMSCentre = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active);
                foreach (AppCode.BO.SettingInfo k in SSMSCentre)
                {
                    msg2 = k.Active;
                    msg = k.SettingDetail;
                }
                if (msg2)
                {
                    string MobileNo = AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    DataTable DT = AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Centre' and TypeID=3");
                    msg1 = "";
                    AppCode.BO.EmailSendDetail ED = new AppCode.BO.EmailSendDetail();
                    ED.ESID = 0;
                    ED.EmailStatus = false;
                    ED.EmailSuccessCount = 0;
                    ED.EmailFailCount = 0;
                    ED.Message = "PFA";
                    ED.EmailID = MobileNo;
                    ED.Subject = DT.Rows[0]["TemplateHead"].ToString();
                    ED.Detail = DT.Rows[0]["TemplateDetail"].ToString();
                    ED.Attatchment = "";
                    ED.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(ED);
                }
                SMSDetail.MessageID = 1;
                SMSDetail.MessageName = "Send mail";
                return SMSDetail;
            }
            catch (Exception ex)
            {
                SMSDetail.MessageID = 0;
                SMSDetail.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return SMSDetail;
            }
        }
        /// <summary>
        /// Records a bill-level result validation. It returns "" when the validation was recorded,
        /// "OK" when the doctor check finds no matching order, "error" on an exception, and null
        /// without a session.
        /// </summary>
        [WebMethod]
        public static string ReportValidate(int BillID, bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                bool SReportv = false;
                var SReportV = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active);
                foreach (AppCode.BO.SettingInfo a in SReportV)
                    SReportv = a.Active;
                // Without URF, the current user's doctor must appear on the bill unless the ADV
                // setting is active; with URF, the validation is recorded without that check.
                if (!SReportv)
                {
                    // A DoctorID of "0" is replaced with a fixed value before it is matched
                    // against the order doctor columns.
                    string DoctorID = AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' ");
                    if (DoctorID == "0")
                        DoctorID = "9999999";
                    string IsCheck = "0";
                    string RValidationType = "0";
                    bool RValidationTypeV = false;
                    var RValidationTypeVV = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "ADV" && o.Active);
                    foreach (AppCode.BO.SettingInfo a in RValidationTypeVV)
                        RValidationTypeV = a.Active;
                    // Counts the bill's orders where the doctor appears in any of the four doctor
                    // columns; a count of "0" skips the recording.
                    if (!RValidationTypeV)
                        IsCheck = AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + BillID + "' and (CondDoctorID='" + DoctorID + "' or Cond1DoctorID='" + DoctorID + "' or Cond2DoctorID ='" + DoctorID + "' or Cond3DoctorID='" + DoctorID + "')");
                    else
                        IsCheck = "#";
                    if (IsCheck != "0")
                    {
                        Database.Common.ParameterList Parameter = new Database.Common.ParameterList();
                        Parameter.Add(new Database.Common.SQLParameter("@ID", BillID));
                        Parameter.Add(new Database.Common.SQLParameter("@Status", Status));
                        Parameter.Add(new Database.Common.SQLParameter("@Type", "B"));
                        Parameter.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        Parameter.Add(new Database.Common.SQLParameter("@Action", "I"));
                        Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", Parameter, 0);
                        return "";
                    }
                }
                else
                {
                    Database.Common.ParameterList Parameter = new Database.Common.ParameterList();
                    Parameter.Add(new Database.Common.SQLParameter("@ID", BillID));
                    Parameter.Add(new Database.Common.SQLParameter("@Status", Status));
                    Parameter.Add(new Database.Common.SQLParameter("@Type", "B"));
                    Parameter.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    Parameter.Add(new Database.Common.SQLParameter("@Action", "I"));
                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", Parameter, 0);
                    return "";
                }
                // Reached only when the doctor check found no matching order, so nothing was
                // recorded.
                return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "error";
            }
        }

        /// <summary>
        /// Records a bill-level print validation by passing the same parameter set that
        /// ReportValidate uses to a separate stored procedure. It is called by client script and by
        /// PrintPathologyBillByReport, and returns null without a session or print right.
        /// </summary>
        [WebMethod]
        public static string ReportPrintValidate(int OrderID, bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByPatientWise.aspx", "P_Print"))
                return null;
            try
            {
                Database.Common.ParameterList Parameter = new Database.Common.ParameterList();
                Parameter.Add(new Database.Common.SQLParameter("@ID", OrderID));
                Parameter.Add(new Database.Common.SQLParameter("@Status", Status));
                Parameter.Add(new Database.Common.SQLParameter("@Type", "B"));
                Parameter.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                Parameter.Add(new Database.Common.SQLParameter("@Action", "I"));
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultPrintDetail", Parameter, 0);
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrows after logging, so a caller such as PrintPathologyBillByReport receives
                // the exception and returns its message.
                throw;
            }
        }
    }
}
