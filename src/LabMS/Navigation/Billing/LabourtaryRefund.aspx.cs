/*
 * Serves a page for refunding laboratory bills and answers its client-side calls. Page_Load
 * requires a live session, decodes the navigation ID from the query string and loads the matching
 * permission row into hidden fields, sending the user to an access-denied address when any of this
 * fails. The static web methods then list bills with a negative refund balance, work out one
 * bill's balance, fill dropdowns, list a bill's earlier refunds, save a refund receipt and build a
 * print address. After a receipt is saved, SaveReceipt reads the bill's centre and referring
 * doctor and queues SMS and email notices through SendSMS and SendMail. The session links the
 * steps: Page_Load stores NavigationID, and PrintPathologyRefund reads it back to find the report
 * procedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Collections;
using AppCode.BO;
using Database;
using Database.DatabaseHelper;
using Database.Common;
using System.Web.Script.Serialization;
using System.Globalization;
using System.Web.Services;
using System.Data.SqlClient;
using CrystalDecisions.CrystalReports.Engine;
using VeltaVex;
using Security;
using UserAccess = Security.BusinessLogic.UserAccess;


namespace LabMS.Navigation.Billing
{
    public partial class LabourtaryRefund : System.Web.UI.Page
    {

        /// <summary>
        /// Runs on every request, postbacks included, because nothing checks IsPostBack; the
        /// session and permission lookups repeat each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check comes before the try block, so this redirect is not caught by the
            // access-denied handler below.
            if (Common.GlobalProperties.SessionView() == false)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }

            try
            {
                // A missing Navigation parameter makes ToString throw, and a decoded value above
                // 32767 makes Convert.ToInt16 overflow; in both cases the catch below sends the
                // user to the access-denied page.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // PrintPathologyRefund reads this session value later to find the report procedure
                // and to build the output address.
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                DataTable navigationAuthority;

                // UserType 0 looks permissions up by role; every other user type looks them up by
                // the user's own ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() +
                        " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                }
                else
                {
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() +
                        " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");
                }

                // When no permission row matches, SetPermissionDetail fails on Rows[0] and
                // rethrows, and the catch below turns that into the access-denied redirect.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        #region User Defined Function
        /// <summary>
        /// Copies the save, update, delete and print flags from the first permission row into
        /// hidden fields, so the values reach the rendered page. Any further rows are ignored. An
        /// empty table or a missing column is logged and then rethrown, leaving the redirect
        /// decision to Page_Load.
        /// </summary>
        public void SetPermissionDetail(System.Data.DataTable navigationAuthority)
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
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        #endregion

        #region Web Methods
        /// <summary>
        /// Returns bills from centres the user has active permission for, booked inside the date
        /// range, with a negative RefundBalance and a patient filter that matches, newest bill ID
        /// first. With no session it returns null; on any error it returns whatever has been
        /// collected so far.
        /// </summary>
        [WebMethod]
        public static LabOrderBookingList GetBillDetail(string FromDate, string ToDate, 
            string PatientFilter)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }

            LabOrderBookingList objbl = new LabOrderBookingList();
            try
            {
                string sqlCommand;
                // Both dates must be in dd/MM/yyyy form or ParseExact throws, and the catch then
                // returns an empty list. ToDate moves one day forward before formatting, so a
                // ToDate of the 5th becomes an exclusive bound of the 6th and keeps every booking
                // made on the 5th. A null PatientFilter becomes an empty pattern, which matches
                // any row.
                sqlCommand = @"select * from View_BillRefundDetail with (nolock)  where RefundBalance<0 
                and CentreID in (select CentreID from Company_CentrePermissionDetail 
            where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + @"'
            and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + @"'
                and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + @"'
                and patientbookingfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%'  order by billid desc";


                DataTable dt = VeltaVex.AlertMessage.FillDataTable(sqlCommand);
                // Every column except BillID is copied as text; a null BillID makes
                // Convert.ToInt32 throw, and the rows added before it are what the catch returns.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    LabOrderBooking objst = new LabOrderBooking();
                    objst.BillID = Convert.ToInt32(dt.Rows[j]["BillID"]);
                    objst.BillNo = dt.Rows[j]["BillNo"].ToString();
                    objst.Status = dt.Rows[j]["Status"].ToString();
                    objst.Statusclear = dt.Rows[j]["Statusclear"].ToString();
                    objst.UHID = dt.Rows[j]["UHID"].ToString();
                    objst.PatientName = dt.Rows[j]["PatientName"].ToString();
                    objst.Mobile = dt.Rows[j]["Mobile"].ToString();
                    objst.EmailID = dt.Rows[j]["EmailID"].ToString();
                    objst.BillOpenDate = dt.Rows[j]["BookingDate"].ToString();
                    objst.NetAmount = dt.Rows[j]["NetAmount"].ToString();
                    objst.TotalPaidAmount = dt.Rows[j]["TotalPaid"].ToString();
                    objst.Code = dt.Rows[j]["Code"].ToString();
                    objst.CentreName = dt.Rows[j]["CentreName"].ToString();

                    objbl.Add(objst);
                }
                return objbl;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objbl;
            }
        }

        /// <summary>
        /// Returns the bill balance as text in NetAmount: paid minus payable over non-deleted
        /// receipts, less paid over non-deleted refunds, with each sum treated as zero when empty.
        /// For example, receipts paid 500 and payable 300 with refunds of 150 give 500 − 300 − 150
        /// = 50. Unlike the listing methods, errors are logged and rethrown to the caller.
        /// </summary>
        [WebMethod]
        public static LabOrderBooking GetPaymentDetail(int ID)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }

            LabOrderBooking objbr = new LabOrderBooking();
            try
            {
                objbr.NetAmount = VeltaVex.AlertMessage.Get_details("select isnull((select isnull(sum(PaidAmount),0)- isnull(sum(Payableamount),0) from Bill_ReceiptDetail where BillID='" + ID.ToString() + "' and ReceiptType='Receipt' and Deleted=0)-(select isnull(sum(PaidAmount),0) from Bill_ReceiptDetail with (nolock) where BillID='" + ID.ToString() + "' and ReceiptType='Refund' and Deleted=0),0) as Balance");
                return objbr;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Fills one dropdown from View_HeadDetail rows whose HeadCode equals Code. BindFor only
        /// gates the call: the ten listed control names all run the same query, and any other name
        /// returns null, as do a missing session and any error.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }

            try
            {
                if (BindFor == "ddlauthority" || BindFor == "ddlextraby" || BindFor == "ddltitle" ||
                    BindFor == "ddldiscountby" || BindFor == "ddlcardmachine" ||
                    BindFor == "ddlpaymode" || BindFor == "ddlewallettype" ||
                    BindFor == "ddlchequebank" || BindFor == "ddlcardbank" ||
                    BindFor == "ddlpatientcategory")
                {
                    HeadDetailList objfield = new HeadDetailList();
                    // A null Code becomes an empty string and single quotes are doubled before
                    // they go into the query text.
                    string sqlCommand = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                    DataTable dtf = VeltaVex.AlertMessage.FillDataTable(sqlCommand);
                    for (int j = 0; j < dtf.Rows.Count; j++)
                    {
                        HeadDetail objri = new HeadDetail();
                        objri.HeadDetailID = Convert.ToInt32(dtf.Rows[j]["HeadDetailID"]);
                        objri.HeadDetailName = dtf.Rows[j]["HeadDetailName"].ToString();
                        objfield.Add(objri);
                    }
                    return objfield;
                }
                return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Saves one refund receipt and then queues notices. MessageID 1 means saved; MessageID 0
        /// means no P_Save right, a failed save or an error. A missing session returns null instead
        /// of a message object.
        /// </summary>
        [WebMethod]
        public static object SaveReceipt( LabOrderReceipt robj)
        {
                MessageDetail objMessage = new MessageDetail();
                try
                {
                    if (!UserAccess.UserSession.CheckSession())
                    {
                        return null;
                    }
                    if (!UserAccess.UserSession.HasRight("Navigation/Billing/LabourtaryRefund.aspx", "P_Save"))
                    {
                        objMessage.MessageID = 0;
                        return objMessage;
                    }

                    LabOrderBookingDetail objiBookingDetail = new LabOrderBookingDetail();
                    string SlipNo;
                    // The next slip number is the bill's highest slip plus one, or 0 when the bill
                    // has no receipts yet. For example, a bill with slips 0, 1 and 2 gets slip 3.
                    SlipNo = VeltaVex.AlertMessage.Get_details("select isnull(max(slipno)+1,0) from Bill_ReceiptDetail with (nolock) where BillID='" + robj.BillID.ToString() + "'");

                    robj.SlipNo = Convert.ToInt32(SlipNo);
                    objiBookingDetail.objReceipt = robj;

                    // SaveReceiptDetail returns an empty string on any failure, and that is the
                    // only failure signal checked here.
                    objMessage.MessageName = SaveReceiptDetail(objiBookingDetail);
                    if (objMessage.MessageName == "")
                    {
                        objMessage.MessageID = 0;
                        return objMessage;
                    }

                    // The centre and doctor are read only after the receipt is written. If either
                    // lookup fails to convert, the catch returns MessageID 0 even though the
                    // receipt already exists.
                    int CentreID;
                    int DoctorID;
                    CentreID = Convert.ToInt32(VeltaVex.AlertMessage.Get_details("select CentreID from Bill_BillDetail with (nolock) where BillID='" + objiBookingDetail.objReceipt.BillID.ToString() + "'"));
                    DoctorID = Convert.ToInt32(VeltaVex.AlertMessage.Get_details("select RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + objiBookingDetail.objReceipt.BillID.ToString() + "'"));
                    int BillID = Convert.ToInt32(objiBookingDetail.objReceipt.BillID);
                    // SMS comes before mail. Their results are ignored and each one catches its
                    // own errors, so a notice failure never changes the MessageID 1 returned
                    // below.
                    SendSMS(BillID, CentreID, DoctorID);
                    SendMail(BillID, CentreID, DoctorID);

                    objMessage.MessageID = 1;
                    return objMessage;
                }
                catch (Exception ex)
                {
                    Common.GlobalMethods.WriteError(ex.Message);
                    objMessage.MessageID = 0;
                    return objMessage;
                }

        }

        /// <summary>
        /// Builds a single insert call to Pro_Bill_ReceiptDetail with Action "I" and runs it
        /// through ExecuteQuery.ExecuteNonQuery as a one-item transaction list. Returns "Save Done"
        /// on success and an empty string after logging any exception.
        /// </summary>
        private static string SaveReceiptDetail(LabOrderBookingDetail obj)
        {
            try
            {
                TransactionQueryList objlstT = new TransactionQueryList();

                int IDMax = 0;

                TransactionQuery objhead = new TransactionQuery();
                objhead.ProcedureName = "Pro_Bill_ReceiptDetail";
                objhead.SQLParameters.Add(new SQLParameter("@ReceiptID", obj.objReceipt.ReceiptID));
                objhead.SQLParameters.Add(new SQLParameter("@BillID", obj.objReceipt.BillID));
                objhead.SQLParameters.Add(new SQLParameter("@PayableAmount", obj.objReceipt.PayableAmount));
                objhead.SQLParameters.Add(new SQLParameter("@PaidAmount", obj.objReceipt.PaidAmount));
                objhead.SQLParameters.Add(new SQLParameter("@Paymode", obj.objReceipt.Paymode));
                objhead.SQLParameters.Add(new SQLParameter("@ReceiptType", obj.objReceipt.ReceiptType));
                objhead.SQLParameters.Add(new SQLParameter("@ReceiptNo", obj.objReceipt.ReceiptNo));
                // All four dates (receipt, card, cheque and e-wallet) are parsed as dd/MM/yyyy
                // even when a payment mode is unused. The client must send a valid value for each,
                // because a single empty or wrongly formatted date throws before anything runs and
                // the save fails.
                objhead.SQLParameters.Add(new SQLParameter("@ReceiptDate", DateTime.ParseExact(obj.objReceipt.ReceiptDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objhead.SQLParameters.Add(new SQLParameter("@SlipNo", obj.objReceipt.SlipNo));
                objhead.SQLParameters.Add(new SQLParameter("@IsCash", obj.objReceipt.IsCash));
                objhead.SQLParameters.Add(new SQLParameter("@IsCard", obj.objReceipt.IsCard));
                objhead.SQLParameters.Add(new SQLParameter("@IsCheque", obj.objReceipt.IsCheque));
                objhead.SQLParameters.Add(new SQLParameter("@IsEwallet", obj.objReceipt.IsEwallet));
                objhead.SQLParameters.Add(new SQLParameter("@CashAmount", obj.objReceipt.CashAmount));
                objhead.SQLParameters.Add(new SQLParameter("@CardAmount", obj.objReceipt.CardAmount));
                objhead.SQLParameters.Add(new SQLParameter("@CardNumber", obj.objReceipt.CardNumber));
                objhead.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.objReceipt.CardHolderName));
                objhead.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.objReceipt.CardTransactionNo));
                objhead.SQLParameters.Add(new SQLParameter("@CardDate", DateTime.ParseExact(obj.objReceipt.CardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objhead.SQLParameters.Add(new SQLParameter("@CardBankID", obj.objReceipt.CardBankID));
                objhead.SQLParameters.Add(new SQLParameter("@MachineID", obj.objReceipt.MachineID));
                objhead.SQLParameters.Add(new SQLParameter("@ChequeAmount", obj.objReceipt.ChequeAmount));
                objhead.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.objReceipt.ChequeNumber));
                objhead.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.objReceipt.ChequeHolderName));
                objhead.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.objReceipt.ChequeBankID));
                objhead.SQLParameters.Add(new SQLParameter("@ChequeDate", DateTime.ParseExact(obj.objReceipt.ChequeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objhead.SQLParameters.Add(new SQLParameter("@EwalletAmount", obj.objReceipt.EwalletAmount));
                objhead.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.objReceipt.EwalletTypeID));
                objhead.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.objReceipt.EwalletTransactionNo));
                objhead.SQLParameters.Add(new SQLParameter("@EwalletDate", DateTime.ParseExact(obj.objReceipt.EwalletDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objhead.SQLParameters.Add(new SQLParameter("@Remark", obj.objReceipt.Remark));
                objhead.SQLParameters.Add(new SQLParameter("@AuthID", obj.objReceipt.AuthID));
                // The logged-in user's ID is sent as LoginID, so the insert is tied to the current
                // session's user and not to any value the client sends.
                objhead.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                objhead.SQLParameters.Add(new SQLParameter("@Action", "I"));
                objhead.PrimaryKeyList.Add(new Key("@ReceiptID"));
                objlstT.Add(objhead);

                ExecuteQuery.ExecuteNonQuery(objlstT);

                // Any non-empty text here counts as success, because SaveReceipt only tests for an
                // empty string.
                return "Save Done";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Prepares the refund printout and returns the address of the output page. IDs of zero or
        /// less return "Error", a missing session returns null, and exceptions return their message
        /// text, so the caller can only tell these apart by the returned content.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string PrintPathologyRefund(int ID)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }

            try
            {
                String Procedure;
                if (ID > 0)
                {
                    // DataInformation is cleared and Procedure and ID are stored in the session
                    // before the address is returned, so the output page finds values for this
                    // print and not values left from an earlier one.
                    HttpContext.Current.Session["DataInformation"] = null;
                    // The null-conditional only protects this query. If NavigationID is missing
                    // from the session, the plain ToString in the address below throws, and the
                    // exception message is returned.
                    Procedure = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"]?.ToString() + "'");
                    HttpContext.Current.Session["Procedure"] = Procedure;
                    HttpContext.Current.Session["ID"] = ID;
                    // The current handler is cast to Control to reach ResolveUrl from a static
                    // method; the navigation ID, receipt ID and procedure name are each encoded
                    // with Security.Encryption before being placed in the query string.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString())
                  + "&@ID=" + Security.Encryption.Encode(ID.ToString())
                   + "&ProcedureName=" + Security.Encryption.Encode(Procedure));
                }
                else
                {
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Lists the non-deleted refund receipts of one bill, newest ReceiptID first. A missing
        /// session returns null; an error returns the rows mapped before the failure.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabOrderReceiptList BindRefundDetail(int BillID)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }

            LabOrderReceiptList objbr = new LabOrderReceiptList();
            try
            {
                string sqlCommand = "";
                string where = "";

                // The where variable is always empty, so the three places it is added put nothing
                // into the query.
                sqlCommand = "select * from View_AllReceiptrefundDetail  with (nolock) where ReceiptType='Refund' " + where + " and BillID='" + BillID.ToString() + "'" + where + "" + where
                    + " order by ReceiptID desc";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(sqlCommand);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    LabOrderReceipt objst = new LabOrderReceipt();
                    objst.PatientName = dt.Rows[j]["PatientName"].ToString();
                    objst.BillNo = dt.Rows[j]["BillNo"].ToString();
                    objst.UHID = dt.Rows[j]["UHID"].ToString();
                    objst.TestList = dt.Rows[j]["TestList"].ToString();
                    objst.ReceiptType = dt.Rows[j]["ReceiptType"].ToString();
                    objst.NetAmount = dt.Rows[j]["NetAmount"].ToString();
                    objst.BillAmount = dt.Rows[j]["BillAmount"].ToString();
                    objst.BillDate = dt.Rows[j]["BillOpenDate"].ToString();

                    objst.BillID = Convert.ToInt32(dt.Rows[j]["BillID"]);
                    objst.ReceiptID = Convert.ToInt32(dt.Rows[j]["ReceiptID"]);
                    objst.BillNo = dt.Rows[j]["BillNo"].ToString();
                    objst.UHID = dt.Rows[j]["UHID"].ToString();
                    objst.PatientName = dt.Rows[j]["PatientName"].ToString();
                    objst.Mobile = dt.Rows[j]["Mobile"].ToString();
                    objst.EmailID = dt.Rows[j]["EmailID"].ToString();
                    objst.NetAmount = dt.Rows[j]["NetAmount"].ToString();
                    // Several properties are assigned twice from the same column, and the later
                    // assignment is the one that stays. CashAmount is first set from NetAmount and
                    // then replaced by the CashAmount column. A null in any of the decimal columns
                    // makes Convert.ToDecimal throw.
                    objst.PaidAmount = Convert.ToDecimal(dt.Rows[j]["PaidAmount"]);
                    objst.CashAmount = Convert.ToDecimal(dt.Rows[j]["NetAmount"]);
                    objst.ReceiptDate = dt.Rows[j]["ReceiptDate"].ToString();
                    objst.ReceiptNo = dt.Rows[j]["ReceiptNo"].ToString();
                    objst.ReceiptType = dt.Rows[j]["ReceiptType"].ToString();
                    objst.CashAmount = Convert.ToDecimal(dt.Rows[j]["CashAmount"]);
                    objst.CardAmount = Convert.ToDecimal(dt.Rows[j]["CardAmount"]);
                    objst.ChequeAmount = Convert.ToDecimal(dt.Rows[j]["ChequeAmount"]);
                    objst.EwalletAmount = Convert.ToDecimal(dt.Rows[j]["EwalletAmount"]);
                    objbr.Add(objst);
                }
                return objbr;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objbr;
            }
        }



        /// <summary>
        /// Queues refund SMS notices for the doctor, the patient and the centre, each gated by its
        /// own setting code (SSMSD, SSMSP, SSMSC). BookingID is used as the bill ID in the lookups
        /// and template calls, and SaveReceipt passes the BillID. It returns MessageID 1 even when
        /// no notice is queued, and MessageID 0 with "Software Error" after logging any exception.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            MessageDetail objMessageDetail = new MessageDetail();
            try
            {
                string SettingDetail = "";
                string DateOfMail = "";

                bool Active = false;

                // The filter already keeps only active settings, so Active ends up true exactly
                // when at least one matching setting exists. With several matches, the values from
                // the last one are kept.
                IEnumerable<SettingInfo> ObjD = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active == true);
                foreach (SettingInfo objd in ObjD)
                {
                    Active = objd.Active;
                    SettingDetail = objd.SettingDetail;
                }

                if (Active == true)
                {
                    string DoctorMobile = VeltaVex.AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");
                    string DoctorMessage = Common.GlobalMethods.GetSMSTemplate(BookingID, "Refund", "SMS", "Doctor");
                    DateOfMail = "";
                  

                    // The record starts with ID 0, an unsent status and zero counts, and
                    // SaveSMSDetail stores it; Message and Detail both carry the template text.
                    SMSReportingDetail objSMS = new SMSReportingDetail();
                    objSMS.SSID = 0;
                    objSMS.SMSStatus = false;
                    objSMS.SuccessCount = 0;
                    objSMS.FailCount = 0;
                    objSMS.Message = DoctorMessage;
                    objSMS.Mobile = DoctorMobile;

                    objSMS.Message = DoctorMessage;
                    objSMS.Detail = DoctorMessage;
                   
                    objSMS.LinkDetail = "";
                    objSMS.IsAttatchment = true;

                    // The notice is queued only when the lookup returned a non-empty number, for
                    // example when the doctor is inactive or deleted and no number comes back.
                    if (DoctorMobile!="")
                    Security.SoftwareEmail.SaveSMSDetail(objSMS);
                }
                // Active is reset before each recipient, so an enabled doctor setting cannot carry
                // over and send to the patient.
                Active = false;
                IEnumerable<SettingInfo> ObjP = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);
                foreach (SettingInfo objP in ObjP)
                {
                    Active = objP.Active;
                    SettingDetail = objP.SettingDetail;
                }

                if (Active == true)
                {
                    // The patient is found through the bill's RefID and must be active and not
                    // deleted; otherwise no number is returned and the check below skips the
                    // queue.
                    string PatientMobile = VeltaVex.AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                    string PatientMessage = Common.GlobalMethods.GetSMSTemplate(BookingID, "Refund", "SMS", "Patient");
                    
                    SMSReportingDetail objSMS = new SMSReportingDetail();
                    objSMS.SSID = 0;
                    objSMS.SMSStatus = false;
                    objSMS.SuccessCount = 0;
                    objSMS.FailCount = 0;
                    objSMS.Message = PatientMessage;
                    objSMS.Mobile = PatientMobile;

                    objSMS.Message = PatientMessage;
                    objSMS.Detail = PatientMessage;
                 
                    objSMS.LinkDetail = "";
                    objSMS.IsAttatchment = true;

                    if (PatientMobile!="")
                    Security.SoftwareEmail.SaveSMSDetail(objSMS);
                }
                Active = false;
                IEnumerable<SettingInfo> ObjC = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                foreach (SettingInfo objc in ObjC)
                {
                    Active = objc.Active;
                    SettingDetail = objc.SettingDetail;
                }

                if (Active == true)
                {
                    // The centre number comes from the centre stored on the bill, which
                    // SaveReceipt reads from Bill_BillDetail.
                    string CentreMobile = VeltaVex.AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                    string CentreMessage = Common.GlobalMethods.GetSMSTemplate(BookingID, "Refund", "SMS", "Centre");
                  
                    
                    
                    DateOfMail = "";
                  
                    SMSReportingDetail objSMS = new SMSReportingDetail();
                    objSMS.SSID = 0;
                    objSMS.SMSStatus = false;
                    objSMS.SuccessCount = 0;
                    objSMS.FailCount = 0;
                    objSMS.Message = CentreMessage;
                    objSMS.Mobile = CentreMobile;

                    objSMS.Message = CentreMessage;
                    objSMS.Detail = CentreMessage;
                    
                    objSMS.LinkDetail = "";
                    objSMS.IsAttatchment = true;

                    if (CentreMobile!="")
                    Security.SoftwareEmail.SaveSMSDetail(objSMS);

                }
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageName = "Send SMS";
                return objMessageDetail;

            }
            catch (Exception ex)
            {
                objMessageDetail.MessageID = 0;
                objMessageDetail.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objMessageDetail;

            }
        }

        /// <summary>
        /// Queues refund emails for the doctor, the patient and the centre under the setting codes
        /// SMAILD, SMAILP and SMAILC, following the same reset-and-gate pattern as SendSMS. The
        /// template text becomes both the subject and the detail, and the body is the fixed text
        /// "PFA" with no attachment.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            MessageDetail objMessageDetail = new MessageDetail();
            try
            {
                string SettingDetail = "";
                string DateOfMail = "";

                bool Active = false;

                // As in SendSMS, only active settings pass the filter, and a setting that exists
                // is what enables this recipient.
                IEnumerable<SettingInfo> ObjD = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active == true);
                foreach (SettingInfo objd in ObjD)
                {
                    Active = objd.Active;
                    SettingDetail = objd.SettingDetail;
                }

                if (Active == true)
                {
                    string DoctorMail = VeltaVex.AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");
                    string DoctorMessage = Common.GlobalMethods.GetSMSTemplate(BookingID, "Refund", "Email", "Doctor");
                    DateOfMail = "";
                    
                   

                    EmailSendDetail objMail = new EmailSendDetail();
                    objMail.ESID = 0;
                    objMail.EmailStatus = false;
                    objMail.EmailSuccessCount = 0;
                    objMail.EmailFailCount = 0;
                    objMail.Message = "PFA";
                    objMail.EmailID = DoctorMail;
                    objMail.Subject = DoctorMessage;
                    objMail.Detail = DoctorMessage;
                    objMail.Attatchment = "";
                    objMail.Active = true;
                    // Unlike SendSMS, the record is saved whatever text the address lookup
                    // returns, including an empty one.
                    Security.SoftwareEmail.SaveEmailDetail(objMail);

                }
                // This reset keeps the doctor setting from enabling the patient email.
                Active = false;
                IEnumerable<SettingInfo> ObjP = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);
                foreach (SettingInfo objP in ObjP)
                {
                    Active = objP.Active;
                    SettingDetail = objP.SettingDetail;
                }

                if (Active == true)
                {
                    // The patient address is found through the bill's RefID, just like the patient
                    // mobile in SendSMS.
                    string PatientMail = VeltaVex.AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                    string PatientMessage = Common.GlobalMethods.GetSMSTemplate(BookingID, "Refund", "Email", "Patient");
                    DateOfMail = "";
                    EmailSendDetail objMail = new EmailSendDetail();
                    objMail.ESID = 0;
                    objMail.EmailStatus = false;
                    objMail.EmailSuccessCount = 0;
                    objMail.EmailFailCount = 0;
                    objMail.Message = "PFA";
                    objMail.EmailID = PatientMail;
                    objMail.Subject = PatientMessage;
                    objMail.Detail = PatientMessage;
                    objMail.Attatchment = "";
                    objMail.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(objMail);

                }
                // This reset keeps the patient setting from enabling the centre email.
                Active = false;
                IEnumerable<SettingInfo> ObjC = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                foreach (SettingInfo objc in ObjC)
                {
                    Active = objc.Active;
                    SettingDetail = objc.SettingDetail;
                }

                if (Active == true)
                {
                    string CentreMail = VeltaVex.AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                    string CentreMessage = Common.GlobalMethods.GetSMSTemplate(BookingID, "Refund", "Email", "Centre");
                    DateOfMail = "";
                    EmailSendDetail objMail = new EmailSendDetail();
                    objMail.ESID = 0;
                    objMail.EmailStatus = false;
                    objMail.EmailSuccessCount = 0;
                    objMail.EmailFailCount = 0;
                    objMail.Message = "PFA";
                    objMail.EmailID = CentreMail;
                    objMail.Subject = CentreMessage;
                    objMail.Detail = CentreMessage;
                    objMail.Attatchment = "";
                    objMail.Active = true;
                    // The centre record is built the same way as the doctor and patient records,
                    // apart from the address and the template text.
                    Security.SoftwareEmail.SaveEmailDetail(objMail);
                }
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageName = "Send mail";
                return objMessageDetail;
            }
            catch (Exception ex)
            {
                objMessageDetail.MessageID = 0;
                objMessageDetail.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objMessageDetail;
            }
        }
    }
}
