/*
 * Handles the digital payment entry page: on load it checks the session, decodes the navigation id
 * and copies the user's save, update, delete and print flags into hidden fields. Static page
 * methods then serve the client: a patient-name autocomplete, a patient lookup by id, a save that
 * passes every payment field to a stored procedure as an insert or an update, a date-ranged grid
 * of 'Credit' entries, and a print method that builds an output URL. Both queries scoped by centre
 * return only centres where the user has an active permission row. Page_Load stores NavigationID
 * in session, and PrintDigitalDetail reads it back, so printing depends on this page having loaded
 * first in the same session. After a successful save, the SMS and email helpers queue
 * notifications only when their settings are active.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using VeltaVex;
using Common;
using Security;
using System.Globalization;
using Database.Common;
using Database.DatabaseHelper;
using AppCode.BO;


namespace LabMS.Navigation.DigitalCard
{
    public partial class DigitalCardDetail : System.Web.UI.Page
    { 
        #region Page Events
        /// <summary>
        /// Handles the initial request: sends the user without a valid session to the login page,
        /// otherwise loads the permission row that drives the hidden flags.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the response, so the rest of the method does not run
            // for a user without a session.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // The query-string value is decoded, then narrowed with ToInt16. A missing
                // parameter, a non-numeric value or a value above 32767 throws, and the catch
                // below redirects to AccessDenied.
                int NavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                // PrintDigitalDetail reads this session value to find the report procedure and to
                // build its URL.
                HttpContext.Current.Session["NavigationID"] = NavigationID;

                DataTable UserEmployeeNavigationAuthorityDetails = new DataTable();
                // UserType 0 resolves permissions by role. Any other type resolves them by the
                // individual user id.
                if (GlobalProperties.UserLogin.UserType == 0)
                    UserEmployeeNavigationAuthorityDetails = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    UserEmployeeNavigationAuthorityDetails = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);

                // When no permission row matches, Rows[0] throws inside SetPermissionDetail. That
                // method rethrows, so the request ends at the AccessDenied redirect.
                SetPermissionDetail(UserEmployeeNavigationAuthorityDetails);
            }
            catch (Exception ex)
            {
                // Also catches the exception rethrown by SetPermissionDetail, so a user with no
                // permission row lands here.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }

        /// <summary>
        /// Copies the first row's P_Save, P_Update, P_Delete and P_Print values into hidden fields
        /// for client script to read. Any further rows are ignored.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Rethrowing after logging lets Page_Load's catch perform the redirect. Swallowing
                // here would leave the flags empty and the page open.
                throw;
            }
            finally { }
        }
        #endregion

        #region Autocomplete
        /// <summary>
        /// Autocomplete source for patient names, limited to ten matches.
        /// </summary>
        [WebMethod]
        public static string[] SearchPatient(string PatientDetail, string Type)
        {
            string sqlflds = "";
            List<string> customers = new List<string>();
            DataTable dtable = new DataTable();
            // Doubling single quotes keeps the search text inside the SQL string literal. A null
            // search becomes empty, and like '%%' then matches every name.
            PatientDetail = (PatientDetail ?? "").Replace("'", "''");
            // Type "0" restricts results to patients registered today. The current date is
            // rendered as dd/MM/yyyy, parsed back and formatted as the eight-digit yyyyMMdd string
            // used in the comparison. Any other Type, null included, searches all registration
            // dates.
            if (Type == "0")
                dtable = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + PatientDetail + "%' and RegistrationDate='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'");
            else
                dtable = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + PatientDetail + "%'");

            if (dtable.Rows.Count > 0)
            {
                for (int i = 0; i < dtable.Rows.Count; i++)
                {
                    // Each suggestion is "name-id". For example, PatientName "X Y" with PatientID
                    // 42 becomes "X Y-42".
                    customers.Add(string.Format("{0}-{1}", dtable.Rows[i]["PatientName"].ToString(), dtable.Rows[i]["PatientID"].ToString()));
                }
            }
            // No match yields an empty array rather than null.
            return customers.ToArray();
        }
        #endregion

        #region Get Details
        /// <summary>
        /// Returns null without a session. Otherwise it returns a PatientDetail, which is
        /// default-initialised when no row matches.
        /// </summary>
        [WebMethod]
        public static PatientDetail GetPatientByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
             
            PatientDetail oPatientDetail = new PatientDetail();
            try
            {
                // ID is an int, so only a number can be concatenated into the query.
                string sqlCmd = "select * from View_AllPatientDetail with (nolock) where PatientID=" + ID;
                DataTable dt = AlertMessage.FillDataTable(sqlCmd);
                // Each row overwrites every property, so if the view returned several rows, the
                // last one would win.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Convert.ToInt32 throws on a DBNull column. Execution then jumps to the
                    // catch, which returns the object with only the fields set before the failing
                    // column.
                    oPatientDetail.RecordID = Convert.ToInt32(dt.Rows[i]["RecordID"]);
                    oPatientDetail.PatientID = Convert.ToInt32(dt.Rows[i]["PatientID"]);
                    oPatientDetail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    oPatientDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    oPatientDetail.Title = Convert.ToInt32(dt.Rows[i]["Title"]);
                    oPatientDetail.PatientName = dt.Rows[i]["PatientName"].ToString();

                    oPatientDetail.GTitle = Convert.ToInt32(dt.Rows[i]["GTitle"]);
                    oPatientDetail.GuardianName = dt.Rows[i]["GuardianName"].ToString();
                    oPatientDetail.GuardianRelationID = Convert.ToInt32(dt.Rows[i]["GuardianRelationID"]);
                    oPatientDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    oPatientDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    oPatientDetail.IDTypeID = Convert.ToInt32(dt.Rows[i]["IDTypeID"]);

                    oPatientDetail.IDTypeNo = dt.Rows[i]["IDTypeNo"].ToString();
                    oPatientDetail.CasteID = Convert.ToInt32(dt.Rows[i]["CasteID"]);
                    oPatientDetail.ReligionID = Convert.ToInt32(dt.Rows[i]["ReligionID"]);
                    oPatientDetail.GenderID = (dt.Rows[i]["GenderID"].ToString());
                    oPatientDetail.AgeYear = Convert.ToInt32(dt.Rows[i]["AgeYear"]);
                    oPatientDetail.AgeMonth = Convert.ToInt32(dt.Rows[i]["AgeMonth"]);

                    oPatientDetail.AgeDay = Convert.ToInt32(dt.Rows[i]["AgeDay"]);
                    oPatientDetail.DOB = dt.Rows[i]["DOB"].ToString();
                    oPatientDetail.BloodGroupID = Convert.ToInt32(dt.Rows[i]["BloodGroupID"]);
                    oPatientDetail.OccupationID = Convert.ToInt32(dt.Rows[i]["OccupationID"]);
                    oPatientDetail.Address = dt.Rows[i]["Address"].ToString();
                    oPatientDetail.PinCode = dt.Rows[i]["PinCode"].ToString();

                    oPatientDetail.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    oPatientDetail.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    oPatientDetail.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    oPatientDetail.NationalityID = Convert.ToInt32(dt.Rows[i]["NationalityID"]);
                    oPatientDetail.PatientCategoryID = Convert.ToInt32(dt.Rows[i]["PatientCategoryID"]);
                    oPatientDetail.Remark = dt.Rows[i]["Remark"].ToString();

                    // The view's CareName and CareMobile columns fill EPersonName and EMobileNo.
                    oPatientDetail.EPersonName = dt.Rows[i]["CareName"].ToString();
                    oPatientDetail.EMobileNo = dt.Rows[i]["CareMobile"].ToString();
                    oPatientDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                    oPatientDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();

                    // No culture is passed, so the slashes in "dd/MM/yyyy" are replaced by the
                    // current culture's date separator.
                    oPatientDetail.RegistrationDate =Convert.ToDateTime(dt.Rows[i]["RegistrationDate"]).ToString("dd/MM/yyyy");
                    oPatientDetail.RegistrationTime = dt.Rows[i]["RegistrationTime"].ToString();

                    oPatientDetail.PatientPhoto = dt.Rows[i]["PatientPhoto"].ToString();
                    // Convert.ToBoolean accepts a SQL bit value boxed as bool.
                    oPatientDetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);

                }
                return oPatientDetail;
            }
            catch (Exception ex)
            {
                // Only the message is logged. The partially filled object is still returned, so
                // the client cannot tell a failure from a sparse record.
                GlobalMethods.WriteError(ex.Message);
                return oPatientDetail;
            }
        }
        #endregion

        #region Save Details
        /// <summary>
        /// Returns null without a session. Otherwise MessageID is 1 on success and 0 on any refusal
        /// or failure.
        /// </summary>
        [WebMethod]
        public static Object SaveDigitalCard(DigitalCardInfoDetail dobj)
        {
            MessageDetail oMessageDetail = new MessageDetail();
            try
            {
                if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                    return null;
                // DCBID 0 marks a new entry, which needs P_Save. Any other value is an edit and
                // needs P_Update.
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/DigitalCard/DigitalCardDetail.aspx", dobj.DCBID == 0 ? "P_Save" : "P_Update"))
                {
                    oMessageDetail.MessageID = 0;
                    return oMessageDetail;
                }

                // SaveDigitalCardDetail returns "Save Done" or an empty string, and the empty
                // string is treated as failure.
                oMessageDetail.MessageName = SaveDigitalCardDetail(dobj);
                if (string.IsNullOrEmpty(oMessageDetail.MessageName))
                {
                    oMessageDetail.MessageID = 0;
                    return oMessageDetail;
                }
                // Both are passed as zero to the notification helpers.
                int CentreID = 0;
                int DoctorID = 0;
                // RefID is passed on as the booking id. The helpers look up Patient_PatientDetail
                // where PatientID equals this value.
                int Bookingid = dobj.RefID;
                // SMS goes first, then email. Their MessageDetail results are discarded, so a
                // notification error does not change the MessageID 1 returned below.
                SendSMS(Bookingid, CentreID, DoctorID);
                SendMail(Bookingid, CentreID, DoctorID);
                oMessageDetail.MessageID = 1;
                return oMessageDetail;
            }
            catch (Exception ex)
            {
                // Any exception, including a null dobj failing on dobj.DCBID, reports 0 without
                // being logged here.
                oMessageDetail.MessageID = 0;
                return oMessageDetail;
            }
        }

        /// <summary>
        /// Builds a single TransactionQuery for Pro_DigitalCard_DigitalDetail with every payment
        /// field as a parameter. It runs the query and maps any exception to an empty string.
        /// </summary>
        private static string SaveDigitalCardDetail(DigitalCardInfoDetail obj)
        {
            try
            {
                TransactionQueryList oTransactionQueryList = new TransactionQueryList();

                TransactionQuery oTransactionQueryD = new TransactionQuery();
                oTransactionQueryD.ProcedureName = "Pro_DigitalCard_DigitalDetail";
               
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@DCBID", Convert.ToInt32(obj.DCBID)));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@RefID", Convert.ToInt32(obj.RefID)));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@BillID", Convert.ToInt32(obj.BillID)));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@PaidType", obj.PaidType));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@AdvanceNo", obj.AdvanceNo));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@PaidAmount", obj.PaidAmount));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@Narration", obj.Narration));
                // ParseExact needs two-digit days and months; a value like "5/3/" plus year fails
                // "dd/MM/yyyy", throws, and turns the save into "".
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@DigitalDate", DateTime.ParseExact(obj.DigitalDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // "HH:mm" needs a 24-hour two-digit hour, so "09:30" parses and "9:30" throws.
                // With only a time given, the date part defaults to the current date.
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@DigitalTime", DateTime.ParseExact(obj.DigitalTime, "HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@Paymode", obj.Paymode));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@IsCash", obj.IsCash));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@IsCard", obj.IsCard));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@IsCheque", obj.IsCheque));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@IsEwallet", obj.IsEwallet));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CashAmount", obj.CashAmount));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CardAmount", obj.CardAmount));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CardNumber", obj.CardNumber));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.CardHolderName));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.CardTransactionNo));
                // The card, cheque and e-wallet dates are parsed even when that pay mode is not
                // used. The client must send a valid dd/MM/yyyy value for each, or the whole save
                // fails.
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CardDate", DateTime.ParseExact(obj.CardDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@CardBankID", obj.CardBankID));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@MachineID", obj.MachineID));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@ChequeAmount", obj.ChequeAmount));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.ChequeNumber));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.ChequeHolderName));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.ChequeBankID));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@ChequeDate", DateTime.ParseExact(obj.ChequeDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@EwalletAmount", obj.EwalletAmount));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.EwalletTypeID));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.EwalletTransactionNo));
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@EwalletDate", DateTime.ParseExact(obj.EwalletDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));

                // The id of the user logged in to the session is sent with every insert or update.
                oTransactionQueryD.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                // The action is chosen by the same DCBID test that selected the permission: 0
                // inserts, anything else updates.
                if (obj.DCBID == 0)
                    oTransactionQueryD.SQLParameters.Add(new SQLParameter("@Action", "I"));
                else
                    oTransactionQueryD.SQLParameters.Add(new SQLParameter("@Action", "U"));

                oTransactionQueryD.PrimaryKeyList.Add(new Key("@DCBID"));
                oTransactionQueryList.Add(oTransactionQueryD);

                // Exceptions from execution fall to the catch, so the caller sees "" instead of an
                // exception.
                ExecuteQuery.ExecuteNonQuery(oTransactionQueryList);
                return "Save Done";
            }
            catch (Exception ex)
            {
                // Only the message is logged. The empty return is what SaveDigitalCard checks to
                // report failure.
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        #endregion

        #region BindDigitalList
        /// <summary>
        /// Returns null without a session. Otherwise it returns the rows for the grid, or an empty
        /// or partial list after an error.
        /// </summary>
        [WebMethod]
        public static DigitalCardInfoDetailList GetDigitalCardDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            DigitalCardInfoDetailList oDigitalCardInfoDetailList = new DigitalCardInfoDetailList();
            try
            {
                // Doubling quotes keeps the filter inside the SQL literal. Null or empty matches
                // every row.
                PatientFilter = (PatientFilter ?? "").Replace("'", "''");
                // Both dates must be dd/MM/yyyy and are sent as yyyyMMdd, and BETWEEN includes
                // both ends. Only PaidType 'Credit' rows from the user's active centres are
                // returned, newest DCBID first. A badly formatted date throws before the query
                // runs, which yields an empty list.
                string sqlCmd = "select * from View_GridDigitalCard with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and DigitalDate  Between '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientfilter like '%" + PatientFilter + "%'  and PaidType='Credit' order by DCBID desc";
                DataTable dt = AlertMessage.FillDataTable(sqlCmd);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DigitalCardInfoDetail rw = new DigitalCardInfoDetail();

                    // A DBNull in any Convert.ToInt32 column throws. The catch then returns only
                    // the rows already added.
                    rw.DCBID = Convert.ToInt32(dt.Rows[i]["DCBID"]);
                    rw.RefID = Convert.ToInt32(dt.Rows[i]["RefID"]);
                    rw.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    rw.UHID = dt.Rows[i]["UHID"].ToString();
                    rw.PatientName = dt.Rows[i]["PatientName"].ToString();
                    rw.Mobile = dt.Rows[i]["Mobile"].ToString();
                    rw.EmailID = dt.Rows[i]["EmailID"].ToString();
                    rw.PaidType = dt.Rows[i]["PaidType"].ToString();
                    rw.AdvanceNo = dt.Rows[i]["AdvanceNo"].ToString();
                    rw.PaidAmount = dt.Rows[i]["PaidAmount"].ToString();
                    // DigitalDate is reformatted like RegistrationDate. The card, cheque and
                    // e-wallet dates below are passed through with plain ToString, so their text
                    // depends on the column type and the current culture.
                    rw.DigitalDate = Convert.ToDateTime(dt.Rows[i]["DigitalDate"]).ToString("dd/MM/yyyy"); 
                    rw.DigitalTime = dt.Rows[i]["DigitalTime"].ToString(); 
                    rw.Narration = dt.Rows[i]["Narration"].ToString();
                    rw.PayableAmount = dt.Rows[i]["PayableAmount"].ToString();
                    rw.PaidAmount = dt.Rows[i]["PaidAmount"].ToString();

                    rw.Paymode = Convert.ToInt32(dt.Rows[i]["Paymode"]);
                    rw.CashAmount = dt.Rows[i]["CashAmount"].ToString();
                    rw.CardAmount = dt.Rows[i]["CardAmount"].ToString();
                    rw.CardNumber = dt.Rows[i]["CardNumber"].ToString();
                    rw.CardHolderName = dt.Rows[i]["CardHolderName"].ToString();
                    rw.CardTransactionNo = dt.Rows[i]["CardTransactionNo"].ToString();
                    rw.CardDate = dt.Rows[i]["CardDate"].ToString();
                    rw.CardBankID = Convert.ToInt32(dt.Rows[i]["CardBankID"]);
                    rw.MachineID = Convert.ToInt32(dt.Rows[i]["MachineID"]);
                    rw.ChequeAmount = dt.Rows[i]["ChequeAmount"].ToString();
                    rw.ChequeNumber = dt.Rows[i]["ChequeNumber"].ToString();
                    rw.ChequeHolderName = dt.Rows[i]["ChequeHolderName"].ToString();
                    rw.ChequeBankID = Convert.ToInt32(dt.Rows[i]["ChequeBankID"]);
                    rw.ChequeDate = dt.Rows[i]["ChequeDate"].ToString();
                    rw.EwalletAmount = dt.Rows[i]["EwalletAmount"].ToString();
                    rw.EwalletTypeID = Convert.ToInt32(dt.Rows[i]["EwalletTypeID"]);
                    rw.EwalletTransactionNo = dt.Rows[i]["EwalletTransactionNo"].ToString();
                    rw.EwalletDate = dt.Rows[i]["EwalletDate"].ToString();
                    oDigitalCardInfoDetailList.Add(rw);
                }
                return oDigitalCardInfoDetailList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return oDigitalCardInfoDetailList;
            }
        }
        #endregion

        #region Print
        /// <summary>
        /// Prepares a report for one entry and returns its URL. It returns "Error" for a
        /// non-positive id, an exception message on failure, and null without a session.
        /// </summary>
        [WebMethod]
        public static string PrintDigitalDetail(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // Zero or a negative ID means no saved entry was chosen.
                if (ID > 0)
                {
                    // DataInformation is cleared before each print request.
                    HttpContext.Current.Session["DataInformation"] = null;
                    // The procedure name comes from the NavigationID that Page_Load stored. If
                    // that key is missing, the concatenation yields an empty id and no procedure
                    // is found.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    // The id is kept in session alongside the encoded copy placed in the URL
                    // below.
                    HttpContext.Current.Session["ID"] = ID;
                    // NavigationID, ID and ProcedureName are each encoded into the query string. A
                    // null session NavigationID or Procedure throws on ToString and reaches the
                    // catch.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                else
                    return "Error";

            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // The exception text is returned in place of a URL, so the client must tell it
                // apart from a path.
                return ex.Message;
            }
        }
        #endregion
         
        #region Send Email And SMA
        /// <summary>
        /// Saves an SMS record for the patient when the SSMSP setting is active. It returns a
        /// MessageDetail, or null without a session.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail oMessageDetail = new MessageDetail();
            try
            {
                string SSMSTEMPLATE = "";
                string SSMSTYPE = "";
                bool SSMSF = false;
                // The filter already requires Active, so any matching setting sets the flag. With
                // several matches, the last one's SettingDetail is kept.
                foreach (SettingInfo rw in GlobalProperties.SettingDetail.Where(o => (o.SettingCode == "SSMSP" && o.Active)))
                {
                    SSMSF = rw.Active;
                    SSMSTEMPLATE = rw.SettingDetail;
                }
                if (SSMSF)
                {
                    // The mobile number is taken from an active, undeleted patient whose PatientID
                    // equals BookingID.
                    string MOBILE = AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID='" + BookingID + "'  and Active=1 and Deleted=0");
                    // The message text comes from the template keyed DigitalCard, SMS, Patient for
                    // this booking id.
                    string MSG = GlobalMethods.GetSMSTemplate(BookingID, "DigitalCard", "SMS", "Patient");

                    SMSReportingDetail oSMSReportingDetail = new SMSReportingDetail();
                    oSMSReportingDetail.SSID = 0;
                    oSMSReportingDetail.SMSStatus = false;
                    oSMSReportingDetail.SuccessCount = 0;
                    oSMSReportingDetail.FailCount = 0;
                    oSMSReportingDetail.Message = MSG;
                    oSMSReportingDetail.Mobile = MOBILE;
                    oSMSReportingDetail.Message = MSG;
                    oSMSReportingDetail.Detail = MSG;
                    oSMSReportingDetail.LinkDetail = "";
                    oSMSReportingDetail.IsAttatchment = true;
                    // The record is stored only when a mobile number was found. It starts with
                    // SMSStatus false and zero success and fail counts.
                    if (MOBILE != "")
                        SoftwareEmail.SaveSMSDetail(oSMSReportingDetail);
                }


                // Returns 1 even when the setting is off or no mobile was found, since neither
                // case is an error.
                oMessageDetail.MessageID = 1;
                oMessageDetail.MessageName = "Send SMS";
                return oMessageDetail;
            }
            catch (Exception ex)
            {
                // Any exception returns 0 with "Software Error", and the message is logged with
                // the CR-DCBID prefix.
                oMessageDetail.MessageID = 0;
                oMessageDetail.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return oMessageDetail;
            }
            finally
            { }
        }
        /// <summary>
        /// Email counterpart of SendSMS, gated by the active SMAILP setting. It returns a
        /// MessageDetail, or null without a session.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail oMessageDetail = new MessageDetail();
            try
            {
                string SMAILTEMPLATE = "";
                string SMAILTYPE = "";
                bool SMAILF = false;
                // As with SMS, any active match sets the flag, and the last match's SettingDetail
                // wins.
                foreach (SettingInfo rw in GlobalProperties.SettingDetail.Where(o => (o.SettingCode == "SMAILP" && o.Active)))
                {
                    SMAILF = rw.Active;
                    SMAILTEMPLATE = rw.SettingDetail;
                }
                if (SMAILF)
                {
                    // EmailID comes from the same active, undeleted patient row, with PatientID
                    // equal to BookingID.
                    string MAIL = AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID='" + BookingID + "'  and Active=1 and Deleted=0");
                    string MSG = GlobalMethods.GetSMSTemplate(BookingID, "DigitalCard", "Email", "Patient");
                    string ATT = "";
                    EmailSendDetail oEmailSendDetail = new EmailSendDetail();
                    oEmailSendDetail.ESID = 0;
                    oEmailSendDetail.EmailStatus = false;
                    oEmailSendDetail.EmailSuccessCount = 0;
                    oEmailSendDetail.EmailFailCount = 0;
                    // The body is the fixed text "PFA", while the rendered template becomes both
                    // Subject and Detail.
                    oEmailSendDetail.Message = "PFA";
                    oEmailSendDetail.EmailID = MAIL;
                    oEmailSendDetail.Subject = MSG;
                    oEmailSendDetail.Detail = MSG;
                    oEmailSendDetail.Attatchment = "";
                    oEmailSendDetail.Active = true;
                    // Unlike the SMS path, the record is saved even when no email address was
                    // found.
                    SoftwareEmail.SaveEmailDetail(oEmailSendDetail);
                }

                // Returns 1 whenever no exception occurred, whether or not the setting was active.
                oMessageDetail.MessageID = 1;
                oMessageDetail.MessageName = "Send mail";
                return oMessageDetail;
            }
            catch (Exception ex)
            {
                oMessageDetail.MessageID = 0;
                oMessageDetail.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return oMessageDetail;
            }
            finally
            { }
        }
   
        #endregion
    }
}
