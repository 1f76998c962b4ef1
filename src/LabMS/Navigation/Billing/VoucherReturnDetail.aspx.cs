/*
 * Serves the debit voucher page and its AJAX page methods. Page_Load checks the session and
 * decodes the navigation id from the query string. It stores that id in session and copies the
 * matching permission row into hidden fields. BindComboBox fills the dropdowns, GetVoucherDetail
 * lists saved debit vouchers, and SaveVoucher checks the save right, inserts one voucher through a
 * stored procedure, then records an SMS and an email for the voucher's centre. PrintVoucherDetail
 * depends on the NavigationID that Page_Load left in session to build the report URL.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Common;
using AppCode.BO;
using System.Web.Script.Serialization;
using System.Web.Services;
using Security;
using Security.BusinessLogic.UserAccess;
using Database;
using Database.DatabaseHelper;

namespace LabMS.Navigation.Billing
{
    public partial class VoucherReturnDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect(url) ends the request, so an expired session never reaches the permission
            // lookup below.
            if (!GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing or undecodable Navigation parameter throws here, as does a value
                // outside the Int16 range. The catch below then sends the user to AccessDenied.
                int Navigation = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // Kept in session because PrintVoucherDetail later reads it to find the report
                // procedure for this menu entry.
                Context.Session["NavigationID"] = Navigation;
                DataTable dtNavigationAuthority;
                // Users of type 0 get their permissions by role; every other type is looked up by
                // its own user id.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dtNavigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    dtNavigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where "
                                          + " NavigationID=" + Navigation + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                // If no permission row matches, Rows[0] throws inside SetPermissionDetail, which
                // rethrows, and the user lands on AccessDenied.
                SetPermissionDetail(dtNavigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the save, update, delete and print flags of the first permission row into hidden
        /// fields, where the page's markup can read them.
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
                // Rethrown so that Page_Load's catch turns a missing row into the AccessDenied
                // redirect.
                throw;
            }
        }
        /// <summary>
        /// Returns the options for the dropdown named by BindFor, each list led by a placeholder
        /// with id 0 and name "choose". An unknown BindFor, an expired session or any error returns
        /// null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                // All these dropdowns share one head-detail lookup; Code selects which head's
                // entries come back.
                if (BindFor == "ddlvouchertype" || BindFor == "ddlauthorizedby" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    var objHeadDetailList = new HeadDetailList();
                    // A null Code becomes an empty string, and quotes are doubled, so O'Neil is
                    // sent as 'O''Neil'.
                    string query = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var objHeadDetail = new HeadDetail();
                        objHeadDetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        objHeadDetail.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        objHeadDetailList.Add(objHeadDetail);
                    }
                    var objHead = new HeadDetail();
                    objHead.HeadDetailID = 0;
                    objHead.HeadDetailName = "choose";
                    // The placeholder goes in after the loop at index 0, so it is always first;
                    // with no matching rows the list holds just the placeholder.
                    objHeadDetailList.Insert(0, objHead);
                    return objHeadDetailList;
                }
                else if (BindFor == "ddlcentre")
                {
                    var objCentreInfoDetailList = new CentreInfoDetailList();
                    // Every active, non-deleted centre.
                    string query = "select * from Company_CentreDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var objCentreInfoDetail = new CentreInfoDetail();
                        objCentreInfoDetail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        objCentreInfoDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                        objCentreInfoDetailList.Add(objCentreInfoDetail);
                    }
                    var objCentre = new CentreInfoDetail();
                    objCentre.CentreID = 0;
                    objCentre.CentreName = "choose";
                    objCentreInfoDetailList.Insert(0, objCentre);
                    return objCentreInfoDetailList;
                }
                else if (BindFor == "ddlrefcentre")
                {
                    var objCentreInfoDetailList = new CentreInfoDetailList();
                    // Same as ddlcentre but limited to main centres (IsMain=1).
                    string query = "select * from Company_CentreDetail with (nolock) where IsMain=1 and Active=1 and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var objCentreInfoDetail = new CentreInfoDetail();
                        objCentreInfoDetail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        objCentreInfoDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                        objCentreInfoDetailList.Add(objCentreInfoDetail);
                    }
                    var objCentre = new CentreInfoDetail();
                    objCentre.CentreID = 0;
                    objCentre.CentreName = "choose";
                    objCentreInfoDetailList.Insert(0, objCentre);
                    return objCentreInfoDetailList;
                }

                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns MessageID 1 after a save. It returns 0 when the user lacks the save right or
        /// anything throws, including a failed insert or a date string that does not match its
        /// format. An expired session returns null.
        /// </summary>
        [WebMethod]
        public static object SaveVoucher(VoucherInfoDetail robj)
        {
            var objMessageDetail = new MessageDetail();
            try
            {
                if (!UserSession.CheckSession()) return null;
                // The right is checked against this page's path and the P_Save permission column.
                if (!UserSession.HasRight("Navigation/Billing/VoucherReturnDetail.aspx", "P_Save"))
                {
                    objMessageDetail.MessageID = 0;
                    return objMessageDetail;
                }
                LabOrderBookingDetail objLabOrderBookingDetail = new LabOrderBookingDetail();
                // The voucher is wrapped because SaveVoucherDetail takes the booking object and
                // reads only its objVoucher.
                objLabOrderBookingDetail.objVoucher = robj;

                objMessageDetail.MessageName = SaveVoucherDetail(objLabOrderBookingDetail);
                // Notifications go to the voucher's own centre; the booking and doctor ids passed
                // on are 0.
                int CentreID = Convert.ToInt32(objLabOrderBookingDetail.objVoucher.CentreID);
                int DoctorID = 0;
                int BookingID = 0;
                // Both notification results are discarded. Each catches the errors raised inside
                // its own try, so a notification failure does not change MessageID 1 for a voucher
                // already saved.
                SendSMS(BookingID, CentreID, DoctorID);
                SendMail(BookingID, CentreID, DoctorID);
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageID = 1;
                return objMessageDetail;

            }
            catch (Exception ex)
            {
                objMessageDetail.MessageID = 0;
                return objMessageDetail;
            }
        }
        /// <summary>
        /// Builds a single stored-procedure call with action "I" and type "Debit", runs it, and
        /// returns "Save Done". Any exception is logged and rethrown, so SaveVoucher reports
        /// MessageID 0.
        /// </summary>
        private static string SaveVoucherDetail(LabOrderBookingDetail obj)
        {
            try
            {
                Database.Common.TransactionQueryList list = new Database.Common.TransactionQueryList();
                int FormID = 0;
                Database.Common.TransactionQuery Query0;
                Query0 = new Database.Common.TransactionQuery();
                Query0.ProcedureName = "Pro_Bill_VoucherDetail";

                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@VoucherID", obj.objVoucher.VoucherID));
                // "Debit" matches the filter in GetVoucherDetail, so a saved voucher appears in
                // that list.
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@Type", "Debit"));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@RefID", 0));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CentreID", obj.objVoucher.CentreID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@RefCentreID", obj.objVoucher.RefCentreID));
                // Dates must match dd/MM/yyyy exactly, so a day or month written without a leading
                // zero fails. The time uses 24-hour HH:mm, so "09:30" parses and "9:30" does not.
                // Because the time pattern has no date part, the parsed time carries the current
                // date.
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@VoucherDate", DateTime.ParseExact(obj.objVoucher.VoucherDate,"dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture)));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@VoucherTime", DateTime.ParseExact(obj.objVoucher.VoucherTime,"HH:mm",System.Globalization.CultureInfo.InvariantCulture)));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@VoucherTypeID", obj.objVoucher.VoucherTypeID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@ApprovedBy", obj.objVoucher.ApprovedBy));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@VoucherNo", obj.objVoucher.VoucherNo));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@Narration", obj.objVoucher.Narration));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@PayableAmount", obj.objVoucher.PayableAmount));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@PaidAmount", obj.objVoucher.PaidAmount));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@Paymode", obj.objVoucher.Paymode));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@IsCash", obj.objVoucher.IsCash));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@IsCard", obj.objVoucher.IsCard));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@IsCheque", obj.objVoucher.IsCheque));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@IsEwallet", obj.objVoucher.IsEwallet));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CashAmount", obj.objVoucher.CashAmount));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CardAmount", obj.objVoucher.CardAmount));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CardNumber", obj.objVoucher.CardNumber));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CardHolderName", obj.objVoucher.CardHolderName));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CardTransactionNo", obj.objVoucher.CardTransactionNo));
                // The card, cheque and e-wallet dates are parsed whatever the pay mode is. Each of
                // these strings must therefore hold a valid date, or the whole save fails.
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CardDate", DateTime.ParseExact(obj.objVoucher.CardDate,"dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture)));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@CardBankID", obj.objVoucher.CardBankID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@MachineID", obj.objVoucher.MachineID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeAmount", obj.objVoucher.ChequeAmount));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeNumber", obj.objVoucher.ChequeNumber));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeHolderName", obj.objVoucher.ChequeHolderName));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeBankID", obj.objVoucher.ChequeBankID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeDate", DateTime.ParseExact(obj.objVoucher.ChequeDate,"dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture)));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletAmount", obj.objVoucher.EwalletAmount));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletTypeID", obj.objVoucher.EwalletTypeID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletTransactionNo", obj.objVoucher.EwalletTransactionNo));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletDate", DateTime.ParseExact(obj.objVoucher.EwalletDate,"dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture)));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.objVoucher.Active));
                // The login id is taken from the current user, not from the posted voucher.
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                Query0.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                Query0.PrimaryKeyList.Add(new Database.Common.Key("@VoucherID"));
                list.Add(Query0);

                // The list holds only Query0, so the executor runs this one procedure call.
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(list);
                return "Save Done";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns every debit voucher, highest VoucherID first. An expired session returns null.
        /// If a row fails to convert, the error is logged and the vouchers converted so far are
        /// returned.
        /// </summary>
        [WebMethod]
        public static VoucherInfoDetailList GetVoucherDetail()
        {
            if (!UserSession.CheckSession()) return null;
            var objVoucherInfoDetailList = new VoucherInfoDetailList();
            try
            {
                string query = "select * from View_BillVoucherDetail with (nolock) where Type='Debit'  order by voucherid desc";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var objVoucherInfoDetail = new VoucherInfoDetail();
                    objVoucherInfoDetail.VoucherID = Convert.ToInt32(dt.Rows[i]["VoucherID"]);
                    objVoucherInfoDetail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objVoucherInfoDetail.RefCentreID = Convert.ToInt32(dt.Rows[i]["RefCentreID"]);
                    objVoucherInfoDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objVoucherInfoDetail.VoucherType = dt.Rows[i]["VoucherType"].ToString();
                    // Dates and times go back as the column value's ToString text; they are not
                    // reformatted to the dd/MM/yyyy pattern that SaveVoucherDetail parses.
                    objVoucherInfoDetail.VoucherDate =(dt.Rows[i]["VoucherDate"]).ToString();
                    objVoucherInfoDetail.VoucherTime = dt.Rows[i]["VoucherTime"].ToString();
                    objVoucherInfoDetail.VoucherTypeID = Convert.ToInt32(dt.Rows[i]["VoucherTypeID"]);
                    objVoucherInfoDetail.ApprovedBy = Convert.ToInt32(dt.Rows[i]["ApprovedBy"]);
                    objVoucherInfoDetail.VoucherNo = dt.Rows[i]["VoucherNo"].ToString();
                    objVoucherInfoDetail.Narration = dt.Rows[i]["Narration"].ToString();
                    objVoucherInfoDetail.PayableAmount = dt.Rows[i]["PayableAmount"].ToString();
                    objVoucherInfoDetail.PaidAmount = dt.Rows[i]["PaidAmount"].ToString();
                    objVoucherInfoDetail.Paymode = Convert.ToInt32(dt.Rows[i]["Paymode"]);
                    objVoucherInfoDetail.CashAmount = dt.Rows[i]["CashAmount"].ToString();
                    objVoucherInfoDetail.CardAmount = dt.Rows[i]["CardAmount"].ToString();
                    objVoucherInfoDetail.CardNumber = dt.Rows[i]["CardNumber"].ToString();
                    objVoucherInfoDetail.CardHolderName = dt.Rows[i]["CardHolderName"].ToString();
                    objVoucherInfoDetail.CardTransactionNo = dt.Rows[i]["CardTransactionNo"].ToString();
                    objVoucherInfoDetail.CardDate = dt.Rows[i]["CardDate"].ToString();
                    // Convert.ToInt32 throws on a NULL column. That ends the loop, and the catch
                    // returns the rows built before it.
                    objVoucherInfoDetail.CardBankID = Convert.ToInt32(dt.Rows[i]["CardBankID"]);
                    objVoucherInfoDetail.MachineID = Convert.ToInt32(dt.Rows[i]["MachineID"]);
                    objVoucherInfoDetail.ChequeAmount = dt.Rows[i]["ChequeAmount"].ToString();
                    objVoucherInfoDetail.ChequeNumber = dt.Rows[i]["ChequeNumber"].ToString();
                    objVoucherInfoDetail.ChequeHolderName = dt.Rows[i]["ChequeHolderName"].ToString();
                    objVoucherInfoDetail.ChequeBankID = Convert.ToInt32(dt.Rows[i]["ChequeBankID"]);
                    objVoucherInfoDetail.ChequeDate = dt.Rows[i]["ChequeDate"].ToString();
                    objVoucherInfoDetail.EwalletAmount = dt.Rows[i]["EwalletAmount"].ToString();
                    objVoucherInfoDetail.EwalletTypeID = Convert.ToInt32(dt.Rows[i]["EwalletTypeID"]);
                    // Active is converted with Convert.ToBoolean, so this column must hold a value
                    // that converts to a boolean.
                    objVoucherInfoDetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                   
                    objVoucherInfoDetail.EwalletTransactionNo = dt.Rows[i]["EwalletTransactionNo"].ToString();
                    objVoucherInfoDetail.EwalletDate = dt.Rows[i]["EwalletDate"].ToString();
                    objVoucherInfoDetailList.Add(objVoucherInfoDetail);
                }
                return objVoucherInfoDetailList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objVoucherInfoDetailList;
            }
        }
        /// <summary>
        /// Stores the report inputs in session and returns the resolved URL of the output page,
        /// carrying the encoded navigation id, voucher id and procedure name. An ID of 0 or less
        /// returns "Error", and an exception returns its message text.
        /// </summary>
        [WebMethod]
        public static string PrintVoucherDetail(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                if (!(ID > 0)) return "Error";
                HttpContext.Current.Session["DataInformation"] = null;
                // The procedure is looked up by the NavigationID that Page_Load stored. If that
                // value is missing, the ToString call on the next line throws, and the caller gets
                // the exception message back instead of a URL.
                HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                // The raw ID is also kept in session next to the procedure name for the output
                // page.
                HttpContext.Current.Session["ID"] = ID;
                string s = "~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString());
                // The ~ path is resolved through the current handler, cast to Control, into an
                // application-rooted URL.
                return ((Control)HttpContext.Current.Handler).ResolveUrl(s);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }
        /// <summary>
        /// Records an SMS for the centre's mobile number when an active SSMSC setting exists. It
        /// returns MessageID 1 "Send SMS" whether or not anything was recorded, MessageID 0 on an
        /// error, and null when the session has expired.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            if (!UserSession.CheckSession()) return null;
            var objMessageDetail = new MessageDetail();
            try
            {
                string emailID = "";
                string Subject = "";
                bool SMSC = false;
                // The filter already requires Active, so SMSC ends true exactly when at least one
                // SSMSC setting matches.
                var SMSCSetting = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                foreach (SettingInfo objSetting in SMSCSetting)
                {
                    SMSC = objSetting.Active;
                    emailID = objSetting.SettingDetail;
                }
                if (SMSC)
                {
                    // The number comes from the centre row only while that centre is active and
                    // not deleted.
                    string Mobile = VeltaVex.AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='"+CentreID+"' and Active=1 and Deleted=0");
                    // The text comes from the template keyed "VoucherReturn", "SMS" and "Centre"
                    // for the given booking id.
                    string Message = GlobalMethods.GetSMSTemplate(BookingID, "VoucherReturn", "SMS", "Centre");
                    Subject = "";
                    var objApp = new SMSReportingDetail();
                    objApp.SSID = 0;
                    objApp.SMSStatus = false;
                    objApp.SuccessCount = 0;
                    objApp.FailCount = 0;
                    objApp.Message = Message;
                    objApp.Mobile = Mobile;
                    objApp.Message = Message;
                    objApp.Detail = Message;
                    objApp.LinkDetail = "";
                    objApp.IsAttatchment = true;
                    // An empty mobile skips the save, and the method still returns success.
                    if (Mobile != "")
                    {
                        // The record is saved with status false and zero success and fail counts.
                        SoftwareEmail.SaveSMSDetail(objApp);
                    }
                }
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageName = "Send SMS";
                return objMessageDetail;
            }
            catch (Exception ex)
            {
                objMessageDetail.MessageID = 0;
                objMessageDetail.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objMessageDetail;
            }
        }
        /// <summary>
        /// Works like SendSMS but keys on the SMAILC setting and the centre's EmailID. The email
        /// record is saved even when the looked-up address is empty.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!UserSession.CheckSession()) return null;
            var objMessageDetail = new MessageDetail();
            try
            {
                string emailID = "";
                string Subject = "";
                bool SMAIL = false;
                // As in SendSMS, the Active filter means SMAIL is true exactly when a matching
                // setting exists.
                var SMAILSetting = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                foreach (SettingInfo objSetting in SMAILSetting)
                {
                    SMAIL = objSetting.Active;
                    emailID = objSetting.SettingDetail;
                }
                if (SMAIL)
                {
                    string Email = VeltaVex.AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    string Message = GlobalMethods.GetSMSTemplate(BookingID, "VoucherReturn", "Email", "Centre");
                    Subject = "";
                    var objApp = new EmailSendDetail();
                    objApp.ESID = 0;
                    objApp.EmailStatus = false;
                    objApp.EmailSuccessCount = 0;
                    objApp.EmailFailCount = 0;
                    // The body is the fixed text "PFA"; the template text goes into both Subject
                    // and Detail, and no attachment path is set.
                    objApp.Message = "PFA";
                    objApp.EmailID = Email;
                    objApp.Subject = Message;
                    objApp.Detail = Message;
                    objApp.Attatchment = "";
                    objApp.Active = true;
                 
                    SoftwareEmail.SaveEmailDetail(objApp);
                }
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageName = "Send mail";
                return objMessageDetail;
            }
            catch (Exception ex)
            {
                objMessageDetail.MessageID = 0;
                objMessageDetail.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objMessageDetail;
            }
        }
    }
}
