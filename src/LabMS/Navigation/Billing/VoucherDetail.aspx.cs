/*
 * Backs a voucher page. Page_Load checks the session, decodes the navigation id from the query
 * string and keeps it in session, then copies the user's save, update, delete and print flags into
 * hidden fields for the client script. The static web methods do the rest of the work:
 * BindComboBox fills dropdowns, GetVoucherDetail lists credit vouchers, SaveVoucher writes a
 * voucher through a stored procedure and then queues a centre SMS and email, and
 * PrintVoucherDetail stores report parameters in session and returns an output page URL.
 * PrintVoucherDetail reads the NavigationID that Page_Load stored, so the page has to be loaded in
 * the same session before printing.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using AppCode.BO;
using Database.Common;
using Database.DatabaseHelper;
using Security;
using System.Globalization;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using QRCoder;

namespace LabMS.Navigation.Billing
{
    public partial class VoucherDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request, including postbacks. The session check sits outside the try
        /// block, and Response.Redirect with one argument ends the response, so nothing below it
        /// runs when the check fails.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing "Navigation" parameter throws a NullReferenceException on ToString. A
                // decoded value outside the Int16 range throws an OverflowException: for example,
                // "40000" overflows, while "12" gives 12. Either error reaches the catch block and
                // redirects to the access-denied anchor.
                int NavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // Kept in session because the static PrintVoucherDetail has no query string of its
                // own and reads this value to find the report procedure and build the output URL.
                HttpContext.Current.Session["NavigationID"] = NavigationID;

                DataTable navigationAuthority;

                // A UserType of 0 looks up permissions by role. Any other user type looks them up
                // by user id, so one view serves both role-based and per-user rights.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                }
                else
                {
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                }
                // If the view returns no row for this navigation, SetPermissionDetail throws while
                // reading row 0. The catch below then sends the user to the access-denied page
                // instead of showing a page with empty flags.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Hidden fields read by the page's client script. SetPermissionDetail fills the add,
        /// update, print and delete fields from the permission row.
        /// </summary>
        protected HiddenField hdfvoucherid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
        protected LabMS.CommonDetail.Payment Payment;

        /// <summary>
        /// Reads only the first row of the permission table, whatever the number of rows. A DBNull
        /// flag becomes an empty string through ToString. Errors are logged and then rethrown, so
        /// Page_Load decides the outcome, which is the access-denied redirect.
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
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }


        #region [ Bind Combobox ]

        /// <summary>
        /// Returns null in three cases: an invalid session, a BindFor value not listed below, or
        /// any exception (which is logged). Otherwise it returns a list whose first entry has id 0,
        /// followed by the rows in query order.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // Twelve dropdown ids share one lookup by HeadCode. The comparisons are exact and
                // case-sensitive, so "DDLCaste" falls through to the final null.
                if (BindFor == "ddlauthorizedby" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    HeadDetailList objlist = new HeadDetailList();
                    // A null Code becomes an empty string. Single quotes are doubled so the value
                    // stays inside the SQL literal: for example, a'b becomes a''b.
                    string Query = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                    DataTable dtData = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        HeadDetail obj = new HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(dtData.Rows[i][("HeadDetailID")]);
                        obj.HeadDetailName = dtData.Rows[i][("HeadDetailName")].ToString();
                        objlist.Add(obj);
                    }
                    // The placeholder with id 0 is inserted at index 0 after the loop, so it
                    // always comes first. When the query returns no rows, the list holds only this
                    // entry.
                    HeadDetail objd = new HeadDetail();
                    objd.HeadDetailID = 0;
                    objd.HeadDetailName = "choose";
                    objlist.Insert(0, objd);
                    return objlist;
                }
                else if (BindFor == "ddlvouchertype")
                {
                    // Uses the same HeadCode lookup as the branch above. The only difference is
                    // that the id 0 entry is labelled "Franchise Billing" rather than "choose".
                    HeadDetailList objlist = new HeadDetailList();
                    string Query = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                    DataTable dtData = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        HeadDetail obj = new HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(dtData.Rows[i][("HeadDetailID")]);
                        obj.HeadDetailName = dtData.Rows[i][("HeadDetailName")].ToString();
                        objlist.Add(obj);
                    }
                    HeadDetail objd = new HeadDetail();
                    objd.HeadDetailID = 0;
                    objd.HeadDetailName = "Franchise Billing";
                    objlist.Insert(0, objd);
                    return objlist;
                }
                else if (BindFor == "ddlcentre")
                {
                    // Both centre branches ignore Code. This one lists every active, non-deleted
                    // centre.
                    CentreInfoDetailList objlist = new CentreInfoDetailList();

                    string Query = "select * from Company_CentreDetail with (nolock) where Active=1 and Deleted=0";

                    DataTable dtData = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        CentreInfoDetail obj = new CentreInfoDetail();
                        obj.CentreID = Convert.ToInt32(dtData.Rows[i][("CentreID")]);
                        obj.CentreName = dtData.Rows[i][("CentreName")].ToString();
                        objlist.Add(obj);
                    }
                    CentreInfoDetail objd = new CentreInfoDetail();
                    objd.CentreID = 0;
                    objd.CentreName = "choose";
                    objlist.Insert(0, objd);
                    return objlist;
                }
                else if (BindFor == "ddlrefcentre")
                {
                    CentreInfoDetailList objlist = new CentreInfoDetailList();

                    // Same as ddlcentre, but restricted to rows with IsMain=1.
                    string Query = "select * from Company_CentreDetail with (nolock) where IsMain=1 and Active=1 and Deleted=0";

                    DataTable dtData = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        CentreInfoDetail obj = new CentreInfoDetail();
                        obj.CentreID = Convert.ToInt32(dtData.Rows[i][("CentreID")]);
                        obj.CentreName = dtData.Rows[i][("CentreName")].ToString();
                        objlist.Add(obj);
                    }
                    CentreInfoDetail objd = new CentreInfoDetail();
                    objd.CentreID = 0;
                    objd.CentreName = "choose";
                    objlist.Insert(0, objd);
                    return objlist;
                }

                else return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        #endregion

        #region [ Common Voucher Method ]

        /// <summary>
        /// Works in this order: session check (returns null), P_Save right on this page path
        /// (MessageID 0), save, then SMS and email. Any exception from the save, such as a bad date
        /// format, leaves MessageID at 0. SendSMS and SendMail catch their own errors, so a failed
        /// notification still ends with MessageID 1 once the save has succeeded.
        /// </summary>
        [WebMethod]
        public static object SaveVoucher(VoucherInfoDetail robj)
        {
            MessageDetail msgobj = new MessageDetail();
            try
            {
                if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                    return null;
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Billing/VoucherDetail.aspx", "P_Save"))
                {
                    msgobj.MessageID = 0;
                    return msgobj;
                }

                // The voucher is wrapped in a LabOrderBookingDetail because SaveVoucherDetail
                // reads it through objVoucher.
                LabOrderBookingDetail obj = new LabOrderBookingDetail();
                obj.objVoucher = robj;
                msgobj.MessageName = SaveVoucherDetail(obj);
                int CentreID = Convert.ToInt32(obj.objVoucher.CentreID);
                // No booking or doctor belongs to a voucher, so both are passed as 0. SendSMS and
                // SendMail pass BookingID 0 to the template lookup and select the recipient by
                // CentreID alone.
                int DoctorID = 0;
                int BookingID = 0;
                SendSMS(BookingID, CentreID, DoctorID);
                SendMail(BookingID, CentreID, DoctorID);
                msgobj.MessageID = 1;
                return msgobj;
            }
            catch (Exception)
            {
                msgobj.MessageID = 0;
                return msgobj;
            }
        }

        #region [ Save Voucher Detail ]
        /// <summary>
        /// Builds a single TransactionQuery for Pro_Bill_VoucherDetail with Action "I", Type
        /// "Credit" and RefID 0. These values match GetVoucherDetail's filter (Type='Credit' and
        /// RefID=0), so vouchers saved here appear in that list. It returns "Save Done" only when
        /// ExecuteNonQuery completes without throwing.
        /// </summary>
        private static string SaveVoucherDetail(LabOrderBookingDetail obj)
        {
            try
            {
                TransactionQueryList transcationquerylist = new TransactionQueryList();
                int VoucherID = 0;

                TransactionQuery tqV = new TransactionQuery();
                tqV.ProcedureName = "Pro_Bill_VoucherDetail";
                tqV.SQLParameters.Add(new SQLParameter("@VoucherID", obj.objVoucher.VoucherID));
                tqV.SQLParameters.Add(new SQLParameter("@Type", "Credit"));
                tqV.SQLParameters.Add(new SQLParameter("@RefID", 0));

                tqV.SQLParameters.Add(new SQLParameter("@CentreID", obj.objVoucher.CentreID));
                tqV.SQLParameters.Add(new SQLParameter("@RefCentreID", obj.objVoucher.RefCentreID));
                // ParseExact needs exactly two-digit day and month and a four-digit year separated
                // by slashes. A day written without its leading zero, or an empty string, throws a
                // FormatException and aborts the save.
                tqV.SQLParameters.Add(new SQLParameter("@VoucherDate", DateTime.ParseExact(obj.objVoucher.VoucherDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                // Needs 24-hour "HH:mm": "14:30" parses, while "2:30 PM" throws. The format has no
                // date part, so the resulting DateTime carries the current date.
                tqV.SQLParameters.Add(new SQLParameter("@VoucherTime", DateTime.ParseExact(obj.objVoucher.VoucherTime, "HH:mm", CultureInfo.InvariantCulture)));
                tqV.SQLParameters.Add(new SQLParameter("@VoucherTypeID", obj.objVoucher.VoucherTypeID));
                tqV.SQLParameters.Add(new SQLParameter("@ApprovedBy", obj.objVoucher.ApprovedBy));
                tqV.SQLParameters.Add(new SQLParameter("@VoucherNo", obj.objVoucher.VoucherNo));
                tqV.SQLParameters.Add(new SQLParameter("@Narration", obj.objVoucher.Narration));
                tqV.SQLParameters.Add(new SQLParameter("@PayableAmount", obj.objVoucher.PayableAmount));
                tqV.SQLParameters.Add(new SQLParameter("@PaidAmount", obj.objVoucher.PaidAmount));
                tqV.SQLParameters.Add(new SQLParameter("@Paymode", obj.objVoucher.Paymode));
                tqV.SQLParameters.Add(new SQLParameter("@IsCash", obj.objVoucher.IsCash));
                tqV.SQLParameters.Add(new SQLParameter("@IsCard", obj.objVoucher.IsCard));
                tqV.SQLParameters.Add(new SQLParameter("@IsCheque", obj.objVoucher.IsCheque));
                tqV.SQLParameters.Add(new SQLParameter("@IsEwallet", obj.objVoucher.IsEwallet));
                tqV.SQLParameters.Add(new SQLParameter("@CashAmount", obj.objVoucher.CashAmount));
                tqV.SQLParameters.Add(new SQLParameter("@CardAmount", obj.objVoucher.CardAmount));
                tqV.SQLParameters.Add(new SQLParameter("@CardNumber", obj.objVoucher.CardNumber));
                tqV.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.objVoucher.CardHolderName));
                tqV.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.objVoucher.CardTransactionNo));
                // The card, cheque and e-wallet dates are parsed whatever the pay mode. The client
                // must therefore send a valid dd/MM/yyyy value in all three, even for a cash-only
                // voucher.
                tqV.SQLParameters.Add(new SQLParameter("@CardDate", DateTime.ParseExact(obj.objVoucher.CardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                tqV.SQLParameters.Add(new SQLParameter("@CardBankID", obj.objVoucher.CardBankID));
                tqV.SQLParameters.Add(new SQLParameter("@MachineID", obj.objVoucher.MachineID));
                tqV.SQLParameters.Add(new SQLParameter("@ChequeAmount", obj.objVoucher.ChequeAmount));
                tqV.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.objVoucher.ChequeNumber));
                tqV.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.objVoucher.ChequeHolderName));
                tqV.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.objVoucher.ChequeBankID));
                tqV.SQLParameters.Add(new SQLParameter("@ChequeDate", DateTime.ParseExact(obj.objVoucher.ChequeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                tqV.SQLParameters.Add(new SQLParameter("@EwalletAmount", obj.objVoucher.EwalletAmount));
                tqV.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.objVoucher.EwalletTypeID));
                tqV.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.objVoucher.EwalletTransactionNo));
                tqV.SQLParameters.Add(new SQLParameter("@EwalletDate", DateTime.ParseExact(obj.objVoucher.EwalletDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));

                tqV.SQLParameters.Add(new SQLParameter("@Active", obj.objVoucher.Active));
                // The acting user comes from the global login, not from the client's object.
                tqV.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                tqV.SQLParameters.Add(new SQLParameter("@Action", "I"));

                tqV.PrimaryKeyList.Add(new Key("@VoucherID"));
                transcationquerylist.Add(tqV);

                // Every query in the list, here only the voucher row, goes to ExecuteNonQuery in a
                // single call.
                ExecuteQuery.ExecuteNonQuery(transcationquerylist);
                return "Save Done";
            }
            catch (Exception ex)
            {
                // Logged here and then rethrown, so SaveVoucher's catch block turns the failure
                // into MessageID 0.
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }

        }
        #endregion

        /// <summary>
        /// Returns null for an invalid session. Rows come newest first by voucher id, and amounts
        /// and dates are passed back as strings. If a row throws, for example when a DBNull id
        /// column makes Convert.ToInt32 fail, the error is logged and the caller receives the
        /// vouchers mapped before that row.
        /// </summary>
        [WebMethod]
        public static VoucherInfoDetailList GetVoucherDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            VoucherInfoDetailList objlist = new VoucherInfoDetailList();
            try
            {
                // Type='Credit' and RefID=0 are the same constants SaveVoucherDetail writes, so
                // this lists exactly the vouchers of that kind.
                string Query = "select * from View_BillVoucherDetail with (nolock) where Type='Credit' and RefID=0 order by voucherid desc";
                DataTable dtData = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    VoucherInfoDetail obj = new VoucherInfoDetail();
                    obj.VoucherID = Convert.ToInt32(dtData.Rows[i]["VoucherID"]);
                    obj.CentreID = Convert.ToInt32(dtData.Rows[i]["CentreID"]);
                    obj.RefCentreID = Convert.ToInt32(dtData.Rows[i]["RefCentreID"]);
                    obj.CentreName = dtData.Rows[i]["CentreName"].ToString();
                    obj.VoucherType = dtData.Rows[i]["VoucherType"].ToString();
                    obj.VoucherDate = dtData.Rows[i]["VoucherDate"].ToString();
                    obj.VoucherTime = dtData.Rows[i]["VoucherTime"].ToString();
                    obj.VoucherTypeID = Convert.ToInt32(dtData.Rows[i]["VoucherTypeID"]);
                    obj.ApprovedBy = Convert.ToInt32(dtData.Rows[i]["ApprovedBy"]);
                    obj.VoucherNo = dtData.Rows[i]["VoucherNo"].ToString();
                    obj.Narration = dtData.Rows[i]["Narration"].ToString();
                    obj.PayableAmount = dtData.Rows[i]["PayableAmount"].ToString();
                    obj.PaidAmount = dtData.Rows[i]["PaidAmount"].ToString();
                    obj.Paymode = Convert.ToInt32(dtData.Rows[i]["Paymode"]);
                    obj.CashAmount = dtData.Rows[i]["CashAmount"].ToString();
                    obj.CardAmount = dtData.Rows[i]["CardAmount"].ToString();
                    obj.CardNumber = dtData.Rows[i]["CardNumber"].ToString();
                    obj.CardHolderName = dtData.Rows[i]["CardHolderName"].ToString();
                    obj.CardTransactionNo = dtData.Rows[i]["CardTransactionNo"].ToString();
                    obj.CardDate = dtData.Rows[i]["CardDate"].ToString();
                    obj.CardBankID = Convert.ToInt32(dtData.Rows[i]["CardBankID"]);
                    obj.MachineID = Convert.ToInt32(dtData.Rows[i]["MachineID"]);
                    obj.ChequeAmount = dtData.Rows[i]["ChequeAmount"].ToString();
                    obj.ChequeNumber = dtData.Rows[i]["ChequeNumber"].ToString();
                    obj.ChequeHolderName = dtData.Rows[i]["ChequeHolderName"].ToString();
                    obj.ChequeBankID = Convert.ToInt32(dtData.Rows[i]["ChequeBankID"]);
                    obj.ChequeDate = dtData.Rows[i]["ChequeDate"].ToString();
                    obj.EwalletAmount = dtData.Rows[i]["EwalletAmount"].ToString();
                    obj.EwalletTypeID = Convert.ToInt32(dtData.Rows[i]["EwalletTypeID"]);
                    // Convert.ToBoolean accepts a bit column as true or false. A DBNull here
                    // throws, which ends the loop early as described for the method.
                    obj.Active = Convert.ToBoolean(dtData.Rows[i]["Active"]);
                    obj.EwalletTransactionNo = dtData.Rows[i]["EwalletTransactionNo"].ToString();
                    obj.EwalletDate = dtData.Rows[i]["EwalletDate"].ToString();
                    objlist.Add(obj);

                }
                return objlist;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objlist;
            }
        }

        #endregion

        #region Voucher Detail
        /// <summary>
        /// Returns "Error" for an id of zero or less, and null for an invalid session. Otherwise it
        /// clears DataInformation, looks up the report procedure for the session's NavigationID,
        /// stores the id and builds an OutputDisplay URL. On failure the exception message itself
        /// is returned as the string.
        /// </summary>
        [WebMethod]
        public static string PrintVoucherDetail(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                if (ID <= 0)
                    return "Error";
                HttpContext.Current.Session["DataInformation"] = null;
                // Looked up by the NavigationID that Page_Load stored. If that value or the
                // procedure lookup is null, the ToString calls in the URL below throw, and the
                // message is returned.
                HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                HttpContext.Current.Session["ID"] = ID;
                // In a page method the current handler is the page, so the cast lets ResolveUrl
                // turn "~" into an application-relative path. NavigationID, ID and ProcedureName
                // are each encoded before they go into the query string.
                return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }
        #endregion

        #region [ Send SMS]
        /// <summary>
        /// Not exposed as a web method, so it is reached only from server code such as SaveVoucher.
        /// It reports MessageID 1 when the SMS setting is off or the centre has no mobile number,
        /// even though nothing is queued in those cases.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            MessageDetail msgobj = new MessageDetail();
            try
            {
                string linkdetail = "";
                string Objectform = "";
                bool Isattatchment = false;
                // The filter already requires Active, so Isattatchment turns true only when at
                // least one active "SSMSC" setting exists. With several matches, the last one
                // wins.
                var k = from o in Common.GlobalProperties.SettingDetail
                        where o.SettingCode == "SSMSC" && o.Active == true
                        select o;
                foreach (SettingInfo item in k)
                {
                    Isattatchment = item.Active;
                    linkdetail = item.SettingDetail;
                }
                if (Isattatchment)
                {
                    // The mobile number comes from the centre record, so the message goes to the
                    // centre and not to a patient or doctor.
                    string Mobile = VeltaVex.AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    string Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Voucher", "SMS", "Centre");
                    Objectform = "";
                    SMSReportingDetail objsms = new SMSReportingDetail();
                    objsms.SSID = 0;
                    objsms.SMSStatus = false;
                    objsms.SuccessCount = 0;
                    objsms.FailCount = 0;
                    objsms.Message = Message;
                    objsms.Mobile = Mobile;
                    objsms.Message = Message;
                    objsms.Detail = Message;
                    objsms.LinkDetail = "";
                    objsms.IsAttatchment = true;
                    // The SMS is queued only for a non-empty mobile. A centre with a blank number
                    // is skipped silently, and the method still reports success.
                    if (Mobile != "")
                        Security.SoftwareEmail.SaveSMSDetail(objsms);
                }
                msgobj.MessageID = 1;
                msgobj.MessageName = "Send SMS";
                return msgobj;
            }
            catch (Exception ex)
            {
                // Errors are logged with a fixed prefix and reported as "Software Error" rather
                // than rethrown, so SaveVoucher still succeeds.
                msgobj.MessageID = 0;
                msgobj.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return msgobj;
            }
        }
        #endregion

        #region [ Send Mail]
        /// <summary>
        /// Mirrors SendSMS, using the "SMAILC" setting and the centre's EmailID. It is not a web
        /// method either.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            MessageDetail msgobj = new MessageDetail();
            try
            {
                string linkdetail = "";
                string Objectform = "";
                bool Isattatchment = false;
                // As in SendSMS, the email step runs only when an active "SMAILC" setting exists.
                // The last match supplies linkdetail.
                var k = from o in Common.GlobalProperties.SettingDetail
                        where o.SettingCode == "SMAILC" && o.Active == true
                        select o;
                foreach (SettingInfo item in k)
                {
                    Isattatchment = item.Active;
                    linkdetail = item.SettingDetail;
                }
                if (Isattatchment)
                {
                    // The address comes from the centre record, limited to active, non-deleted
                    // centres.
                    string EmailID = VeltaVex.AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    string Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Voucher", "Email", "Centre");
                    Objectform = "";
                    EmailSendDetail objemail = new EmailSendDetail();
                    objemail.ESID = 0;
                    objemail.EmailStatus = false;
                    objemail.EmailSuccessCount = 0;
                    objemail.EmailFailCount = 0;
                    // The body is the fixed text "PFA", while both Subject and Detail carry the
                    // rendered template.
                    objemail.Message = "PFA";
                    objemail.EmailID = EmailID;
                    objemail.Subject = Message;
                    objemail.Detail = Message;
                    objemail.Attatchment = "";
                    objemail.Active = true;
                    // Unlike SendSMS, the email is queued even when the address lookup returns an
                    // empty value.
                    Security.SoftwareEmail.SaveEmailDetail(objemail);
                }
                msgobj.MessageID = 1;
                msgobj.MessageName = "Send mail";
                return msgobj;
            }
            catch (Exception ex)
            {
                msgobj.MessageID = 0;
                msgobj.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return msgobj;
            }
        }
        #endregion

    }
}
