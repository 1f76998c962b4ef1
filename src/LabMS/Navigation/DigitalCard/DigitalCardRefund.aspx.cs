/*
 * Handles refunds paid out of a patient's digital card balance. Page_Load checks the session and
 * saves the decoded navigation ID in the session for later printing. It also publishes the
 * caller's save, update, delete and print flags into hidden fields. The browser then calls page
 * methods to find a patient, load their details and balance, list Debit entries for a date range,
 * save a refund through a stored procedure and get a print URL. A successful save also runs the
 * patient SMS and email steps, which act only when their matching settings are active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using System.Globalization;
using AppCode.BO;
using Security.BusinessLogic.UserAccess;
using VeltaVex;


namespace LabMS.Navigation.DigitalCard
{
    public partial class DigitalCardRefund : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing session redirects to the start page before anything else runs.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation query value is decoded and must fit a 16-bit integer, or the
                // catch redirects to access denied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // This is kept in session because PrintDigitalDetail, a static page method with no
                // query string of its own, reads it later; printing in a session where this page
                // has not loaded fails.
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                DataTable NavigationPermission;
                // UserType 0 looks permissions up by role, and any other type by user ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    NavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());
                SetPermissionDetail(NavigationPermission);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Set Permission Detail 
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Only the first row is used; an empty table throws, is logged and rethrown, and
                // Page_Load then redirects to access denied.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns autocomplete suggestions for patients whose name contains the typed text.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string[] SearchPatient(string PatientDetail, string Type)
        {
            string Query = "";
            List<string> autoList = new List<string>();
            DataTable dtSearch = new DataTable();
            // Null becomes empty, which matches every name through the like '%%' pattern, and each
            // single quote is doubled so the text stays inside its SQL literal.
            string SafeDetail = (PatientDetail ?? "").Replace("'", "''");
            // Type "0" also limits matches to patients registered today: the current date is
            // formatted as dd/MM/yyyy, parsed back and written as yyyyMMdd, which drops the time
            // part. Both branches return at most 10 rows, and only from centres where the user has
            // an active (Status=1) permission.
            if (Type == "0")
                dtSearch = VeltaVex.AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + SafeDetail + "%' and RegistrationDate='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'");
            else
                dtSearch = VeltaVex.AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + SafeDetail + "%'");
            if (dtSearch.Rows.Count > 0)
            {
                for (int i = 0; i < dtSearch.Rows.Count; i++)
                {
                    // Each suggestion is name and ID joined by a hyphen; PatientName X with
                    // PatientID 42 gives "X-42".
                    autoList.Add(string.Format("{0}-{1}",
                        dtSearch.Rows[i]["PatientName"].ToString(),
                        dtSearch.Rows[i]["PatientID"].ToString()));
                }
            }
            // With no matches the array is empty, not null.
            return autoList.ToArray();
        }

        /// <summary>
        /// Loads one patient's full record for the form.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PatientDetail GetPatientByID(int ID)
        {
            // A missing session returns null.
            if (!UserSession.CheckSession())
                return null;
            PatientDetail objSearch = new PatientDetail();
            try
            {
                // ID is an int, so only a number can reach this query.
                string Query = "select * from View_AllPatientDetail where PatientID=" + ID;
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                // Each row overwrites every field, so with several rows the last one wins, and
                // with no rows the default object is returned.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objSearch.RecordID = Convert.ToInt32(dt.Rows[i]["RecordID"]);
                    objSearch.PatientID = Convert.ToInt32(dt.Rows[i]["PatientID"]);
                    objSearch.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objSearch.UHID = dt.Rows[i]["UHID"].ToString();
                    // A DBNull in any converted column throws; the catch logs it and returns the
                    // object filled up to that column.
                    objSearch.Title = Convert.ToInt32(dt.Rows[i]["Title"]);
                    objSearch.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objSearch.GTitle = Convert.ToInt32(dt.Rows[i]["GTitle"]);
                    objSearch.GuardianName = dt.Rows[i]["GuardianName"].ToString();
                    objSearch.GuardianRelationID = Convert.ToInt32(dt.Rows[i]["GuardianRelationID"]);
                    objSearch.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objSearch.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objSearch.IDTypeID = Convert.ToInt32(dt.Rows[i]["IDTypeID"]);
                    objSearch.IDTypeNo = dt.Rows[i]["IDTypeNo"].ToString();
                    objSearch.CasteID = Convert.ToInt32(dt.Rows[i]["CasteID"]);
                    objSearch.ReligionID = Convert.ToInt32(dt.Rows[i]["ReligionID"]);
                    objSearch.GenderID = dt.Rows[i]["GenderID"].ToString();
                    objSearch.AgeYear = Convert.ToInt32(dt.Rows[i]["AgeYear"]);
                    objSearch.AgeMonth = Convert.ToInt32(dt.Rows[i]["AgeMonth"]);
                    objSearch.AgeDay = Convert.ToInt32(dt.Rows[i]["AgeDay"]);
                    objSearch.DOB = dt.Rows[i]["DOB"].ToString();
                    objSearch.BloodGroupID = Convert.ToInt32(dt.Rows[i]["BloodGroupID"]);
                    objSearch.OccupationID = Convert.ToInt32(dt.Rows[i]["OccupationID"]);
                    objSearch.Address = dt.Rows[i]["Address"].ToString();
                    objSearch.PinCode = dt.Rows[i]["PinCode"].ToString();
                    objSearch.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    objSearch.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    objSearch.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    objSearch.NationalityID = Convert.ToInt32(dt.Rows[i]["NationalityID"]);
                    objSearch.PatientCategoryID = Convert.ToInt32(dt.Rows[i]["PatientCategoryID"]);
                    objSearch.Remark = dt.Rows[i]["Remark"].ToString();
                    objSearch.EPersonName = dt.Rows[i]["CareName"].ToString();
                    objSearch.EMobileNo = dt.Rows[i]["CareMobile"].ToString();
                    objSearch.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                    objSearch.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    // The registration date is sent as dd/MM/yyyy text, the same format the other
                    // methods in this class parse.
                    objSearch.RegistrationDate = Convert.ToDateTime(dt.Rows[i]["RegistrationDate"]).ToString("dd/MM/yyyy");
                    objSearch.RegistrationTime = dt.Rows[i]["RegistrationTime"].ToString();
                    objSearch.PatientPhoto = dt.Rows[i]["PatientPhoto"].ToString();
                    objSearch.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                }
                return objSearch;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objSearch;
            }
        }

        /// <summary>
        /// Saves a refund and, only when the save succeeds, runs the patient SMS and email steps.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SaveDigitalCard(DigitalCardInfoDetail dobj)
        {
            MessageDetail objRM = new MessageDetail();
            try
            {
                // The session check sits inside the try and returns null before any permission
                // check.
                if (!UserSession.CheckSession())
                    return null;
                // A new record (DCBID 0) needs the P_Save right and an existing one needs
                // P_Update; lacking it returns MessageID 0 with no message name.
                if (!UserSession.HasRight("Navigation/DigitalCard/DigitalCardRefund.aspx", dobj.DCBID == 0 ? "P_Save" : "P_Update"))
                {
                    objRM.MessageID = 0;
                    return objRM;
                }
                // SaveDigitalCardDetail returns "Save Done" on success and an empty string on any
                // failure, which is how failure is detected here.
                objRM.MessageName = SaveDigitalCardDetail(dobj);
                if (string.IsNullOrEmpty(objRM.MessageName))
                {
                    objRM.MessageID = 0;
                    return objRM;
                }
                // RefID is passed as the booking ID, which the SMS and mail lookups match against
                // PatientID, and centre and doctor are always 0. Their results are not checked, so
                // the save still reports success if either step fails.
                int CentreID = 0, CtDocID = 0;
                int RefDocID = dobj.RefID;
                SendSMS(RefDocID, CentreID, CtDocID);
                SendMail(RefDocID, CentreID, CtDocID);
                // Here MessageID 1 means saved and 0 means not saved, the reverse of
                // ChangeUserPassword.
                objRM.MessageID = 1;
                return objRM;
            }
            catch (Exception ex)
            {
                // Errors here are not logged; the browser only sees MessageID 0.
                objRM.MessageID = 0;
                return objRM;
            }
        }

        /// <summary>
        /// Builds one parameterised call to the refund stored procedure and runs it as a one-item
        /// transaction list; returns "Save Done", or an empty string after logging any error.
        /// </summary>
        private static string SaveDigitalCardDetail(DigitalCardInfoDetail obj)
        {
            try
            {
                TransactionQueryList objList = new TransactionQueryList();
                int Result = 0;
                TransactionQuery objCN = new TransactionQuery();
                objCN.ProcedureName = "Pro_DigitalCard_DigitalRefundDetail";
                objCN.SQLParameters.Add(new SQLParameter("@DCBID", obj.DCBID));
                objCN.SQLParameters.Add(new SQLParameter("@RefID", obj.RefID));
                objCN.SQLParameters.Add(new SQLParameter("@BillID", obj.BillID));
                objCN.SQLParameters.Add(new SQLParameter("@PaidType", obj.PaidType));
                objCN.SQLParameters.Add(new SQLParameter("@AdvanceNo", obj.AdvanceNo));
                objCN.SQLParameters.Add(new SQLParameter("@PaidAmount", obj.PaidAmount));
                objCN.SQLParameters.Add(new SQLParameter("@Narration", obj.Narration));
                // Every date and time field is parsed with an exact invariant format even when its
                // payment mode is unused. The browser must therefore send DigitalDate, CardDate,
                // ChequeDate and EwalletDate as dd/MM/yyyy and DigitalTime as HH:mm; "14:30"
                // parses, but "2:30 PM", an empty string or null throws and the save returns an
                // empty string.
                objCN.SQLParameters.Add(new SQLParameter("@DigitalDate", DateTime.ParseExact(obj.DigitalDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                objCN.SQLParameters.Add(new SQLParameter("@DigitalTime", DateTime.ParseExact(obj.DigitalTime, "HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                objCN.SQLParameters.Add(new SQLParameter("@Paymode", obj.Paymode));
                objCN.SQLParameters.Add(new SQLParameter("@IsCash", obj.IsCash));
                objCN.SQLParameters.Add(new SQLParameter("@IsCard", obj.IsCard));
                objCN.SQLParameters.Add(new SQLParameter("@IsCheque", obj.IsCheque));
                objCN.SQLParameters.Add(new SQLParameter("@IsEwallet", obj.IsEwallet));
                objCN.SQLParameters.Add(new SQLParameter("@CashAmount", obj.CashAmount));
                objCN.SQLParameters.Add(new SQLParameter("@CardAmount", obj.CardAmount));
                objCN.SQLParameters.Add(new SQLParameter("@CardNumber", obj.CardNumber));
                objCN.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.CardHolderName));
                objCN.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.CardTransactionNo));
                objCN.SQLParameters.Add(new SQLParameter("@CardDate", DateTime.ParseExact(obj.CardDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                objCN.SQLParameters.Add(new SQLParameter("@CardBankID", obj.CardBankID));
                objCN.SQLParameters.Add(new SQLParameter("@MachineID", obj.MachineID));
                objCN.SQLParameters.Add(new SQLParameter("@ChequeAmount", obj.ChequeAmount));
                objCN.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.ChequeNumber));
                objCN.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.ChequeHolderName));
                objCN.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.ChequeBankID));
                objCN.SQLParameters.Add(new SQLParameter("@ChequeDate", DateTime.ParseExact(obj.ChequeDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                objCN.SQLParameters.Add(new SQLParameter("@EwalletAmount", obj.EwalletAmount));
                objCN.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.EwalletTypeID));
                objCN.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.EwalletTransactionNo));
                objCN.SQLParameters.Add(new SQLParameter("@EwalletDate", DateTime.ParseExact(obj.EwalletDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // The acting user comes from the server-side login, not from the posted object.
                objCN.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));

                // DCBID 0 selects insert ("I"); any other value selects update ("U") of that
                // record.
                if (obj.DCBID == 0)
                    objCN.SQLParameters.Add(new SQLParameter("@Action", "I"));
                else
                    objCN.SQLParameters.Add(new SQLParameter("@Action", "U"));
                objCN.PrimaryKeyList.Add(new Key("@DCBID"));
                objList.Add(objCN);
                // Any database error thrown here is caught below, so callers never see the
                // exception.
                ExecuteQuery.ExecuteNonQuery(objList);
                return "Save Done";

            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns the refund grid for a date range and a patient filter.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static DigitalCardInfoDetailList GetDigitalCardDetail(string FromDate, string ToDate, string PatientFilter)
        {
            // A missing session returns null, which differs from the empty list returned on
            // errors.
            if (!UserSession.CheckSession())
                return null;
            DigitalCardInfoDetailList objDList = new DigitalCardInfoDetailList();
            try
            {
                // Limits rows to centres the user may see, to Debit entries and to DigitalDate
                // between the two dates inclusive. Each dd/MM/yyyy input is rewritten as yyyyMMdd,
                // which SQL Server reads the same under any language setting. The patient filter
                // has its quotes doubled and treats null as empty, which matches everything. Rows
                // come back with the newest DCBID first.
                string Query = "select * from View_GridDigitalCard with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and DigitalDate " +
                               " Between '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and '" +
                               DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and " +
                               " patientfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%'  and  PaidType='Debit' order by DCBID desc";
                DataTable dtDetail = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dtDetail.Rows.Count; i++)
                {
                    DigitalCardInfoDetail objDigital = new DigitalCardInfoDetail();

                    // A bad input date throws before this loop and returns an empty list; a null
                    // in an integer column throws here and returns the rows mapped so far, after
                    // logging.
                    objDigital.DCBID = Convert.ToInt32(dtDetail.Rows[i]["DCBID"]);
                    objDigital.RefID = Convert.ToInt32(dtDetail.Rows[i]["RefID"]);
                    objDigital.BillID = Convert.ToInt32(dtDetail.Rows[i]["BillID"]);
                    objDigital.UHID = dtDetail.Rows[i]["UHID"].ToString();
                    objDigital.PatientName = dtDetail.Rows[i]["PatientName"].ToString();
                    objDigital.Mobile = dtDetail.Rows[i]["Mobile"].ToString();
                    objDigital.EmailID = dtDetail.Rows[i]["EmailID"].ToString();
                    objDigital.PaidType = dtDetail.Rows[i]["PaidType"].ToString();
                    objDigital.AdvanceNo = dtDetail.Rows[i]["AdvanceNo"].ToString();
                    objDigital.PaidAmount = dtDetail.Rows[i]["PaidAmount"].ToString();
                    // DigitalDate is returned as dd/MM/yyyy so it can be posted back to the save
                    // method unchanged; the card, cheque and e-wallet dates are passed through as
                    // raw column text.
                    objDigital.DigitalDate = Convert.ToDateTime(dtDetail.Rows[i]["DigitalDate"]).ToString("dd/MM/yyyy");
                    objDigital.DigitalTime = dtDetail.Rows[i]["DigitalTime"].ToString();
                    objDigital.Narration = dtDetail.Rows[i]["Narration"].ToString();
                    objDigital.PayableAmount = dtDetail.Rows[i]["PayableAmount"].ToString();
                    objDigital.PaidAmount = dtDetail.Rows[i]["PaidAmount"].ToString();
                    objDigital.Paymode = Convert.ToInt32(dtDetail.Rows[i]["Paymode"]);
                    objDigital.CashAmount = dtDetail.Rows[i]["CashAmount"].ToString();
                    objDigital.CardAmount = dtDetail.Rows[i]["CardAmount"].ToString();
                    objDigital.CardNumber = dtDetail.Rows[i]["CardNumber"].ToString();
                    objDigital.CardHolderName = dtDetail.Rows[i]["CardHolderName"].ToString();
                    objDigital.CardTransactionNo = dtDetail.Rows[i]["CardTransactionNo"].ToString();
                    objDigital.CardDate = dtDetail.Rows[i]["CardDate"].ToString();
                    objDigital.CardBankID = Convert.ToInt32(dtDetail.Rows[i]["CardBankID"]);
                    objDigital.MachineID = Convert.ToInt32(dtDetail.Rows[i]["MachineID"]);
                    objDigital.ChequeAmount = dtDetail.Rows[i]["ChequeAmount"].ToString();
                    objDigital.ChequeNumber = dtDetail.Rows[i]["ChequeNumber"].ToString();
                    objDigital.ChequeHolderName = dtDetail.Rows[i]["ChequeHolderName"].ToString();
                    objDigital.ChequeBankID = Convert.ToInt32(dtDetail.Rows[i]["ChequeBankID"]);
                    objDigital.ChequeDate = dtDetail.Rows[i]["ChequeDate"].ToString();
                    objDigital.EwalletAmount = dtDetail.Rows[i]["EwalletAmount"].ToString();
                    objDigital.EwalletTypeID = Convert.ToInt32(dtDetail.Rows[i]["EwalletTypeID"]);
                    objDigital.EwalletTransactionNo = dtDetail.Rows[i]["EwalletTransactionNo"].ToString();
                    objDigital.EwalletDate = dtDetail.Rows[i]["EwalletDate"].ToString();
                    objDList.Add(objDigital);
                }
                return objDList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objDList;
            }
        }

        /// <summary>
        /// Stores print details in the session and returns the URL of the output page.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string PrintDigitalDetail(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // IDs of 0 or less return the text "Error" without touching the session.
                if (ID > 0)
                {
                    // DataInformation is reset to null, and the procedure name and record ID are
                    // then stored in the session before the URL is built.
                    HttpContext.Current.Session["DataInformation"] = null;
                    // The procedure name is looked up for the NavigationID saved by Page_Load; if
                    // that key is missing, the ToString call below throws and the method returns
                    // the exception message.
                    HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    // The navigation ID, record ID and procedure name are each encoded into the
                    // query string of an app-relative URL returned to the browser.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                return "Error";
            }
            catch (Exception ex)
            {
                // Failures are logged, and their message text is returned in place of a URL.
                GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }

        [System.Web.Services.WebMethod]
        public static string GetPatientBalance(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // isnull turns a null CurrentAmount into 0, and the balance is returned as text.
                string str = VeltaVex.AlertMessage.Get_details("select isnull(CurrentAmount,0) from DigitalCard_CardDetail with (nolock) where RefID=" + ID);
                return str;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, errors are rethrown without logging, so the browser
                // call fails.
                throw;
            }

        }

        #region AutoSMSEmail

        /// <summary>
        /// Sent SMS
        /// </summary>
        /// <param name="BookingID"></param>
        /// <param name="CentreID"></param>
        /// <param name="DoctorID"></param>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            // It returns null without a session, and SaveDigitalCard ignores that result.
            if (!UserSession.CheckSession())
                return null;
            MessageDetail objRM = new MessageDetail();
            try
            {
                string ApiUrl = "";
                string ReportingDetail = "";
                bool isprint = false;
                // Sending is switched on by any active setting with code SSMSP; if several match,
                // the last one's values win, and with none nothing is saved but MessageID 1 is
                // still returned.
                var IPdList = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);
                foreach (var ipdetail in IPdList)
                {
                    isprint = ipdetail.Active;
                    ApiUrl = ipdetail.SettingDetail;
                }
                if (isprint)
                {
                    // BookingID is matched against PatientID, and only an active, undeleted
                    // patient yields a number.
                    string MobileNo = VeltaVex.AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID='" + BookingID + "'  and Active=1 and Deleted=0");
                    // The text comes from the DigitalCardReturn SMS template for patients.
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "DigitalCardReturn", "SMS", "Patient");
                    SMSReportingDetail objSM = new SMSReportingDetail();
                    objSM.SSID = 0;
                    objSM.SMSStatus = false;
                    objSM.SuccessCount = 0;
                    objSM.FailCount = 0;
                    objSM.Message = msg;
                    objSM.Mobile = MobileNo;
                    objSM.Message = msg;
                    objSM.Detail = msg;
                    objSM.LinkDetail = "";
                    objSM.IsAttatchment = true;
                    // SaveSMSDetail is only called when a mobile number was found.
                    if (MobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(objSM);
                }
                objRM.MessageID = 1;
                objRM.MessageName = "Send SMS";
                return objRM;

            }
            catch (Exception ex)
            {
                // Errors are logged with a CR-DCBID-Error prefix and reported as MessageID 0.
                objRM.MessageID = 0;
                objRM.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objRM;
            }
        }


        /// <summary>
        /// Sent Mail
        /// </summary>
        /// <param name="BookingID"></param>
        /// <param name="CentreID"></param>
        /// <param name="DoctorID"></param>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            // Returns null when there is no session.
            if (!UserSession.CheckSession())
                return null;
            MessageDetail objRM = new MessageDetail();
            try
            {
                string ApiUrl = "";
                string RE_Path = "";
                bool isprint = false;
                // Enabled by any active SMAILP setting; with none, nothing is saved and MessageID
                // 1 is still returned.
                var IPdList = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);
                foreach (var ipdetail in IPdList)
                {
                    isprint = ipdetail.Active;
                    ApiUrl = ipdetail.SettingDetail;
                }
                if (isprint)
                {
                    // MobileNo holds the patient's EmailID here, looked up the same way as the SMS
                    // number.
                    string MobileNo = VeltaVex.AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID='" + BookingID + "'  and Active=1 and Deleted=0");
                    // The DigitalCardReturn email template supplies both the subject and the
                    // detail, while the message text is fixed to "PFA" with an empty attachment.
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "DigitalCardReturn", "Email", "Patient");
                    RE_Path = "";
                    EmailSendDetail objSM = new EmailSendDetail();
                    objSM.ESID = 0;
                    objSM.EmailStatus = false;
                    objSM.EmailSuccessCount = 0;
                    objSM.EmailFailCount = 0;
                    objSM.Message = "PFA";
                    objSM.EmailID = MobileNo;
                    objSM.Subject = msg;
                    objSM.Detail = msg;
                    objSM.Attatchment = "";
                    objSM.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(objSM);
                }
                objRM.MessageID = 1;
                objRM.MessageName = "Send mail";
                return objRM;

            }
            catch (Exception ex)
            {
                // Errors are logged with the same CR-DCBID-Error prefix as the SMS path and
                // returned as MessageID 0.
                objRM.MessageID = 0;
                objRM.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objRM;
            }
        }
        #endregion
    }
}
