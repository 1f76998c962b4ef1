/*
 * Server side of a receipt page for lab bills. Page_Load checks the session, decodes the
 * Navigation query value and copies that user's save, update, delete and print flags into hidden
 * fields for the page script. The static web methods serve that script: they list bills with a
 * balance still owed, compute what is payable on one bill, fill dropdowns and list a bill's
 * receipts. SaveReceipt inserts a receipt through a stored-procedure transaction and then hands
 * SMS and email notices to the doctor, patient and centre. PrintPathologyReceipt reads the
 * NavigationID that Page_Load stored in the session, so the page must have loaded in the same
 * session before printing works.
 */
using AppCode.BO;
using VeltaVex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;


namespace LabMS.Navigation.Billing
{
    public partial class LabourtaryReceipt : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request to the page. Failures from a missing, undecodable or out-of-range
        /// Navigation value, and a missing permission row, all end in a redirect to the
        /// access-denied anchor.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // When the session view check fails, the user goes back to the start page.
            // Response.Redirect(string) ends the response by default, so the permission steps
            // below never run for such a user.
            if (!Common.GlobalProperties.SessionView())
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }
            try
            {
                // Convert.ToInt16 limits the decoded value to -32768..32767, and anything larger
                // throws an OverflowException. A missing Navigation parameter throws when ToString
                // is called on null. In both cases the catch below sends the user to access
                // denied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // PrintPathologyReceipt and its output URL later read this session value, so it
                // has to be set before any print request.
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                DataTable dt = new DataTable();
                // UserType 0 looks up permissions by the user's role. Any other user type looks
                // them up by the user's own ID. Both queries read the same view and return the
                // same columns.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                }
                else
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                }
                // If the query returned no row, SetPermissionDetail throws and this method's catch
                // redirects to access denied.
                SetPermissionDetail(dt);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        #region User Permission
        /// <summary>
        /// Reads only the first row of the permission table and copies four flag columns into
        /// hidden fields as strings. An empty table makes Rows[0] throw. The error is logged and
        /// rethrown, so the caller decides what happens next.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // The flags travel to the browser as text, exactly as the database returns them.
                // The page script reads them from these hidden fields.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrows with "throw;" so the original stack trace is kept and Page_Load can
                // turn the failure into the access-denied redirect.
                throw;
            }
        }
        #endregion


        /// <summary>
        /// These fields are declared here for the page's server controls, and ASP.NET binds them to
        /// the markup by matching IDs. The four permission fields receive their values in
        /// SetPermissionDetail.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfbillid;
        protected System.Web.UI.WebControls.HiddenField hdfrecordid;
        protected System.Web.UI.WebControls.HiddenField hdfreceiptid;
        protected System.Web.UI.WebControls.HiddenField hdfid;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;
        /// <summary>
        /// Control declared with the LabMS.CommonDetail.Payment type and bound to the markup like
        /// the hidden fields above.
        /// </summary>
        protected LabMS.CommonDetail.Payment Payment;

        /// <summary>
        /// Returns the bills in a booking-date range that still have a receipt balance above zero.
        /// Only bills from centres the current user holds an active permission for are included.
        /// </summary>
        [WebMethod]
        public static LabOrderBookingList GetBillDetail(string FromDate, string ToDate, string PatientFilter)
        {
            #region Session Checked
            // Without a valid session the client gets null instead of an empty list, so the page
            // script has to handle both results.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            LabOrderBookingList objList = new LabOrderBookingList();

            try
            {

                // Both dates must be in dd/MM/yyyy format. A bad value throws a FormatException,
                // which the catch logs before returning an empty list. The upper bound is ToDate
                // plus one day with a strict less-than, so the whole last day is included. For
                // example, a ToDate of day D becomes "< D+1" in yyyyMMdd form. A null
                // PatientFilter becomes empty, giving LIKE '%%'. Quotes in the filter are doubled
                // so they stay inside the string literal.
                string strSql = "select * from View_BillBalanceDetail with (nolock) where ReceiptBalance>0 and CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%' order by status,billid desc";

                DataTable dt = AlertMessage.FillDataTable(strSql);


                // Each row becomes one LabOrderBooking, added in the order the query sorted them:
                // by status, then newest bill ID first.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabOrderBooking obj = new LabOrderBooking();
                    // Convert.ToInt32 throws on a null column. The catch then returns the list
                    // with only the rows mapped before the failure.
                    obj.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    obj.RecordID = Convert.ToInt32(dt.Rows[i]["RecordID"]);
                    obj.BillNo = dt.Rows[i]["BillNo"].ToString();
                    obj.Status = dt.Rows[i]["Status"].ToString();
                    obj.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                    obj.UHID = dt.Rows[i]["UHID"].ToString();
                    obj.PatientName = dt.Rows[i]["PatientName"].ToString();
                    obj.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dt.Rows[i]["EmailID"].ToString();
                    // The booking date is sent back in the same dd/MM/yyyy format the client uses
                    // for the filter dates.
                    obj.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                    // Both amounts are passed on as the database's string form, with no rounding
                    // or reformatting.
                    obj.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                    obj.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                    obj.CentreName = dt.Rows[i]["CentreName"].ToString();
                    obj.Code = dt.Rows[i]["Code"].ToString();



                    objList.Add(obj);
                }

                return objList;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Errors are logged but not rethrown, so the client cannot tell a failed query
                // from a range with no bills.
                return objList;
            }


        }

        /// <summary>
        /// Computes the amount still payable on one bill and returns it in the NetAmount field of
        /// an otherwise empty booking object.
        /// </summary>
        [WebMethod]
        public static LabOrderBooking GetPaymentDetail(int ID)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            LabOrderBooking objBooking = new LabOrderBooking();

            try
            {
                // Payable is net amount minus (receipts minus refunds). For example, a net amount
                // of 1000 with receipts of 700 and refunds of 100 gives 1000 - (700 - 100) = 400.
                // Missing sums count as 0. If the bill has no row, the whole expression is null
                // and the outer isnull turns it into 0.
                objBooking.NetAmount = AlertMessage.Get_details("select isnull((select NetAmount from Bill_BillDetail where BillID='" + ID.ToString() + "')-((select isnull(sum(PaidAmount),0) from Bill_ReceiptDetail where BillID='" + ID.ToString() + "' and ReceiptType='Receipt')-(select isnull(sum(PaidAmount),0) from Bill_ReceiptDetail with (nolock) where BillID='" + ID.ToString() + "' and ReceiptType='Refund')),0) as Payable");

                return objBooking;
            }
            catch (Exception)
            {
                // Database errors reach the client as a failed call, not as a default value.
                throw;
            }
        }

        /// <summary>
        /// Fills dropdowns from head details. BindFor must name one of the listed dropdowns. Code
        /// then chooses which head's entries are returned.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            try
            {
                // Every listed dropdown name runs the same query, so adding a new name here is
                // enough for it to bind the same way. Any other name returns null.
                switch (BindFor)
                {
                    case "ddlextraby":
                    case "ddltitle":
                    case "ddldiscountby":
                    case "ddlcardmachine":
                    case "ddlpaymode":
                    case "ddlewallettype":
                    case "ddlchequebank":
                    case "ddlcardbank":
                    case "ddlpatientcategory":
                        {
                            HeadDetailList objHeadDetailList = new HeadDetailList();
                            // A null Code becomes an empty string, and quotes are doubled to keep
                            // the value inside the literal.
                            string strSql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                            DataTable dt = AlertMessage.FillDataTable(strSql);

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                HeadDetail objHeadDetail = new HeadDetail();
                                // Each entry carries only its ID and display name.
                                objHeadDetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                                objHeadDetail.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                                objHeadDetailList.Add(objHeadDetail);
                            }

                            return objHeadDetailList;
                        }

                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as null, the same result an unknown dropdown name
                // gives.
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Entry point for saving one receipt. It checks the session and the save right, assigns
        /// the next slip number, inserts the receipt and then sends notifications. MessageID 1
        /// means the whole sequence finished, and 0 means it stopped somewhere.
        /// </summary>
        [WebMethod]
        public static object SaveReceipt(LabOrderReceipt robj)
        {
            MessageDetail objMessage = new MessageDetail();

            try
            {
                #region Session Checked
                // Unlike the other web methods, this session check sits inside the try block.
                if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                {
                    return null;
                }
                #endregion
                // The save right is checked again on the server, independently of the P_Save value
                // given to the page in hdfadd. Without the right, MessageID 0 is returned with no
                // message text.
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Billing/LabourtaryReceipt.aspx", "P_Save"))
                {
                    objMessage.MessageID = 0;
                    return objMessage;
                }

                LabOrderBookingDetail obj = new LabOrderBookingDetail();
                // The slip number is one more than the bill's current highest, and any value the
                // client sent is overwritten. A bill with no receipts gives max null, so null+1 is
                // null and isnull turns it into 0. Slips 0, 1 and 2 already on the bill give 3.
                robj.SlipNo = Convert.ToInt32(AlertMessage.Get_details("select isnull(max(slipno)+1,0) from Bill_ReceiptDetail with (nolock) where BillID='" + robj.BillID.ToString() + "'"));
                obj.objReceipt = robj;
                // SaveReceiptDetail returns "Save Done" on success and an empty string on any
                // failure. Only the empty string is tested, and on failure no notifications are
                // sent.
                objMessage.MessageName = SaveReceiptDetail(obj);
                if (objMessage.MessageName == "")
                {
                    objMessage.MessageID = 0;
                    return objMessage;
                }

                // The bill's centre and referring doctor decide who receives the notices. From
                // this point on the receipt row is already written, yet any exception caught below
                // still reports MessageID 0.
                int CentreID = Convert.ToInt32(AlertMessage.Get_details("select CentreID from Bill_BillDetail with (nolock) where BillID='" + obj.objReceipt.BillID.ToString() + "'"));
                int DoctorID = Convert.ToInt32(AlertMessage.Get_details("select RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + obj.objReceipt.BillID.ToString() + "'"));
                // The bill ID is used as the booking ID that the SMS and email templates are built
                // from.
                int BookingID = Convert.ToInt32(obj.objReceipt.BillID);

                // SMS notices are handled before email notices. Neither returned MessageDetail is
                // checked, and both methods catch their own errors.
                SendSMS(BookingID, CentreID, DoctorID);
                SendMail(BookingID, CentreID, DoctorID);



                objMessage.MessageID = 1;
                return objMessage;
            }
            catch (Exception ex)
            {
                // This catch sets MessageID 0 without logging the exception.
                objMessage.MessageID = 0;

                return objMessage;
            }
        }

        /// <summary>
        /// Builds one insert call to the Pro_Bill_ReceiptDetail procedure and runs it as a
        /// single-entry transaction list. On success it returns "Save Done". On any exception it
        /// logs the error and returns an empty string.
        /// </summary>
        private static string SaveReceiptDetail(LabOrderBookingDetail obj)
        {

            try
            {
                // The helper runs every query in this list together, and here the list holds just
                // the receipt insert.
                Database.Common.TransactionQueryList transList = new Database.Common.TransactionQueryList();

                #region Receipt Detail

                Database.Common.TransactionQuery transQuery = new Database.Common.TransactionQuery();

                transQuery.ProcedureName = "Pro_Bill_ReceiptDetail";
                // ReceiptID is sent as given and is also registered below as the key parameter of
                // this query.
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ReceiptID", obj.objReceipt.ReceiptID));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@BillID", obj.objReceipt.BillID));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@PayableAmount", obj.objReceipt.PayableAmount));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@PaidAmount", obj.objReceipt.PaidAmount));

                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@Paymode", obj.objReceipt.Paymode));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ReceiptType", obj.objReceipt.ReceiptType));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ReceiptNo", obj.objReceipt.ReceiptNo));
                // All four date fields (receipt, card, cheque and e-wallet) are parsed as
                // dd/MM/yyyy whichever pay modes are used. A null or wrongly formatted date in any
                // of them throws, and the save fails with an empty result.
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ReceiptDate", DateTime.ParseExact(obj.objReceipt.ReceiptDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));


                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@SlipNo", obj.objReceipt.SlipNo));


                // Each pay mode has its own flag and amount, and every one is passed whether or
                // not that mode was chosen.
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@IsCash", obj.objReceipt.IsCash));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@IsCard", obj.objReceipt.IsCard));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@IsCheque", obj.objReceipt.IsCheque));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@IsEwallet", obj.objReceipt.IsEwallet));

                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CashAmount", obj.objReceipt.CashAmount));

                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CardAmount", obj.objReceipt.CardAmount));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CardNumber", obj.objReceipt.CardNumber));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CardHolderName", obj.objReceipt.CardHolderName));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CardTransactionNo", obj.objReceipt.CardTransactionNo));

                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CardDate", DateTime.ParseExact(obj.objReceipt.CardDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CardBankID", obj.objReceipt.CardBankID));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@MachineID", obj.objReceipt.MachineID));

                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeAmount", obj.objReceipt.ChequeAmount));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeNumber", obj.objReceipt.ChequeNumber));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeHolderName", obj.objReceipt.ChequeHolderName));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeBankID", obj.objReceipt.ChequeBankID));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@ChequeDate", DateTime.ParseExact(obj.objReceipt.ChequeDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletAmount", obj.objReceipt.EwalletAmount));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletTypeID", obj.objReceipt.EwalletTypeID));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletTransactionNo", obj.objReceipt.EwalletTransactionNo));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@EwalletDate", DateTime.ParseExact(obj.objReceipt.EwalletDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@Remark", obj.objReceipt.Remark));
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@AuthID", obj.objReceipt.AuthID));
                // The login ID comes from the server-side login, not from the client object.
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                // Action "I" selects the insert path of the procedure.
                transQuery.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));

                // Lists @ReceiptID as the key parameter of this query for the database helper.
                transQuery.PrimaryKeyList.Add(new Database.Common.Key("@ReceiptID"));

                transList.Add(transQuery);
                #endregion

                // Everything above only builds the parameter list, and this call is where the
                // insert actually runs.
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(transList);
                return "Save Done";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns the current digital card amount for a reference ID as a string, with "0" when
        /// nothing is found.
        /// </summary>
        [WebMethod]
        public static string GetDigitalCardBalance(int ID)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            try
            {
                // isnull maps a null CurrentAmount to 0 inside SQL. The next line maps an empty
                // result to "0", so the caller always gets a value it can parse.
                string str = AlertMessage.Get_details("select isnull(CurrentAmount,0) from DigitalCard_CardDetail with (nolock) where RefID=" + ID.ToString());
                str = str == "" ? "0" : str;
                return str;
            }
            catch (Exception)
            {
                // Errors reach the client as a failed call.
                throw;
            }
        }


        /// <summary>
        /// Lists the Receipt-type entries of one bill, newest receipt ID first. Refund rows are
        /// left out by the query.
        /// </summary>
        [WebMethod]
        public static LabOrderReceiptList BindReceiptDetail(int BillID)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            LabOrderReceiptList objList = new LabOrderReceiptList();

            try
            {
                string strSql = "";

                // BillID is an int, so only a number can reach the SQL text here.
                strSql = "select * from View_AllReceiptrefundDetail  with (nolock) where  ReceiptType='Receipt' and BillID='" + BillID.ToString() + "'  order by ReceiptID desc";

                DataTable dt = AlertMessage.FillDataTable(strSql);


                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabOrderReceipt obj = new LabOrderReceipt();
                    // Several fields are assigned twice in this block. The later assignment wins,
                    // and for the two string fields both reads use the same column anyway.
                    obj.PatientName = dt.Rows[i]["PatientName"].ToString();
                    obj.BillNo = dt.Rows[i]["BillNo"].ToString();
                    obj.UHID = dt.Rows[i]["UHID"].ToString();
                    obj.TestList = dt.Rows[i]["TestList"].ToString();

                    obj.ReceiptType = dt.Rows[i]["ReceiptType"].ToString();
                    obj.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                    obj.BillAmount = dt.Rows[i]["BillAmount"].ToString();
                    // The bill date is passed on in the database's string form, without the
                    // dd/MM/yyyy reformatting that GetBillDetail applies.
                    obj.BillDate = dt.Rows[i]["BillOpenDate"].ToString();

                    obj.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    obj.ReceiptID = Convert.ToInt32(dt.Rows[i]["ReceiptID"]);
                    obj.BillNo = dt.Rows[i]["BillNo"].ToString();
                    obj.UHID = dt.Rows[i]["UHID"].ToString();
                    obj.PatientName = dt.Rows[i]["PatientName"].ToString();
                    obj.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obj.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                    // Convert.ToDecimal throws on a null amount column. The catch then returns the
                    // receipts mapped so far.
                    obj.PaidAmount = Convert.ToDecimal(dt.Rows[i]["PaidAmount"]);
                    // This value is replaced a few lines below by the CashAmount column, so the
                    // cash figure returned is the stored cash amount.
                    obj.CashAmount = Convert.ToDecimal(dt.Rows[i]["NetAmount"]);
                    obj.ReceiptDate = dt.Rows[i]["ReceiptDate"].ToString();
                    obj.ReceiptNo = dt.Rows[i]["ReceiptNo"].ToString();
                    obj.ReceiptType = dt.Rows[i]["ReceiptType"].ToString();
                    obj.CashAmount = Convert.ToDecimal(dt.Rows[i]["CashAmount"]);
                    obj.CardAmount = Convert.ToDecimal(dt.Rows[i]["CardAmount"]);
                    obj.ChequeAmount = Convert.ToDecimal(dt.Rows[i]["ChequeAmount"]);
                    obj.EwalletAmount = Convert.ToDecimal(dt.Rows[i]["EwalletAmount"]);
                    objList.Add(obj);
                }

                return objList;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Errors are logged and the partial or empty list is returned rather than an
                // error.
                return objList;
            }


        }


        /// <summary>
        /// Prepares a print request for one receipt. It stores the values the output page needs in
        /// the session and returns that page's URL, with each parameter encoded by
        /// Security.Encryption.Encode.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyReceipt(int ID)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            try
            {
                // An ID of zero or less returns the literal "Error" and leaves the session
                // untouched.
                if (ID > 0)
                {
                    // Clears DataInformation so the output page does not reuse data from an
                    // earlier print.
                    HttpContext.Current.Session["DataInformation"] = null;
                    // The procedure name depends on the NavigationID that Page_Load stored.
                    // Without it, the null in the session makes the ToString call below throw.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    // The receipt ID is stored in the session and also passed encoded in the URL.
                    HttpContext.Current.Session["ID"] = ID;

                    // The returned URL carries the encoded navigation ID, receipt ID and procedure
                    // name. The client has to tell it apart from the "Error" text or an exception
                    // message.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                return "Error";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // On failure the exception text itself goes back to the client in place of a URL.
                return ex.Message;
            }
        }


        /// <summary>
        /// Called by SaveReceipt after a successful insert, and not exposed as a web method. It
        /// handles the doctor, patient and centre in turn. Each one is sent an SMS record only when
        /// its setting is active and a mobile number is found.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            MessageDetail objMessage = new MessageDetail();

            try
            {
                // SMSStatus is shared by the three blocks below and reset before each one.
                bool SMSStatus = false;
                IEnumerable<SettingInfo> SettingDetail1;
                IEnumerable<SettingInfo> SettingDetail2;
                IEnumerable<SettingInfo> SettingDetail3;
                // Doctor
                #region  Doctor
                SettingDetail1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active == true);
                // The filter already requires Active to be true, so this loop leaves SMSStatus
                // true exactly when at least one matching setting exists. With no match it stays
                // false.
                foreach (var SettingFetch in SettingDetail1)
                {
                    SMSStatus = SettingFetch.Active;
                }

                if (SMSStatus)
                {
                    #region SMS
                    string DoctorMobileNo;

                    // Only an active, not deleted doctor gives a number. Otherwise the record is
                    // skipped through the empty-string check below.
                    DoctorMobileNo = AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");

                    string Message;

                    // The text comes from the shared template builder, keyed by bill, event
                    // "Receipt", channel "SMS" and recipient "Doctor".
                    Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Receipt", "SMS", "Doctor");


                    // The record starts with zero counts and a false status. SSID 0 and these
                    // defaults are what SaveSMSDetail receives for a new record.
                    SMSReportingDetail objSMSReportingDetail = new SMSReportingDetail();

                    objSMSReportingDetail.SSID = 0;
                    objSMSReportingDetail.SMSStatus = false;
                    objSMSReportingDetail.SuccessCount = 0;
                    objSMSReportingDetail.FailCount = 0;
                    objSMSReportingDetail.Message = Message;
                    objSMSReportingDetail.Mobile = DoctorMobileNo;
                    objSMSReportingDetail.Message = Message;
                    objSMSReportingDetail.Detail = Message;
                    objSMSReportingDetail.LinkDetail = "";
                    objSMSReportingDetail.IsAttatchment = true;


                    // An empty mobile number skips the record, while the other recipients are
                    // still processed.
                    if (DoctorMobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(objSMSReportingDetail);

                    #endregion
                }
                #endregion

                // Patient
                #region Patient
                SettingDetail2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);


                // Reset here so an active doctor setting does not switch on patient messages.
                SMSStatus = false;
                foreach (var SettingFetch in SettingDetail2)
                {
                    SMSStatus = SettingFetch.Active;
                }

                if (SMSStatus)
                {
                    #region SMS
                    string PatientMobileNo;

                    // The patient is found through the bill's RefID, and only active, not deleted
                    // patients give a number.
                    PatientMobileNo = AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");


                    string Message;

                    // Same template call as for the doctor, with the recipient set to "Patient".
                    Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Receipt", "SMS", "Patient");


                    SMSReportingDetail objSMSReportingDetail = new SMSReportingDetail();

                    objSMSReportingDetail.SSID = 0;
                    objSMSReportingDetail.SMSStatus = false;
                    objSMSReportingDetail.SuccessCount = 0;
                    objSMSReportingDetail.FailCount = 0;
                    objSMSReportingDetail.Message = Message;
                    objSMSReportingDetail.Mobile = PatientMobileNo;
                    objSMSReportingDetail.Message = Message;
                    objSMSReportingDetail.Detail = Message;
                    objSMSReportingDetail.LinkDetail = "";
                    objSMSReportingDetail.IsAttatchment = true;

                    // The same empty-number rule applies as for the doctor.
                    if (PatientMobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(objSMSReportingDetail);

                    #endregion
                }
                #endregion

                #region Centre

                // The centre block repeats the pattern with its own setting code and a reset flag.
                SettingDetail3 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                SMSStatus = false;
                foreach (var SettingFetch in SettingDetail3)
                {
                    SMSStatus = SettingFetch.Active;
                }

                if (SMSStatus)
                {
                    #region SMS
                    string CentreMobileNo;
                    // The centre's mobile number is taken from Company_CentreDetail, and only
                    // active, not deleted centres give a number.
                    CentreMobileNo = AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");

                    string Message;

                    Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Receipt", "SMS", "Centre");


                    SMSReportingDetail objSMSReportingDetail = new SMSReportingDetail();

                    objSMSReportingDetail.SSID = 0;
                    objSMSReportingDetail.SMSStatus = false;
                    objSMSReportingDetail.SuccessCount = 0;
                    objSMSReportingDetail.FailCount = 0;
                    objSMSReportingDetail.Message = Message;
                    objSMSReportingDetail.Mobile = CentreMobileNo;
                    objSMSReportingDetail.Message = Message;
                    objSMSReportingDetail.Detail = Message;
                    objSMSReportingDetail.LinkDetail = "";
                    objSMSReportingDetail.IsAttatchment = true;

                    // The record is skipped when no centre number is found.
                    if (CentreMobileNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(objSMSReportingDetail);

                    #endregion
                }
                #endregion




                // MessageID 1 is returned even when every setting was inactive and nothing was
                // saved.
                objMessage.MessageID = 1;
                objMessage.MessageName = "Send SMS";
                return objMessage;
            }
            catch (Exception ex)
            {
                objMessage.MessageID = 0;
                objMessage.MessageName = "Software Error";
                // This same log prefix is also used in SendMail, so the log alone does not show
                // which method failed.
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objMessage;
            }
        }


        /// <summary>
        /// Email counterpart of SendSMS, using its own three setting codes. It resolves the doctor,
        /// patient and centre email IDs and saves one email record per active setting.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            #region Session Checked
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            #endregion

            MessageDetail objMessage = new MessageDetail();

            try
            {
                // EmailStatus works like SMSStatus: it is true only when a matching active setting
                // exists, and it is reset before each recipient.
                bool EmailStatus = false;
                IEnumerable<SettingInfo> SettingDetail1;
                IEnumerable<SettingInfo> SettingDetail2;
                IEnumerable<SettingInfo> SettingDetail3;
                // Doctor
                #region  Doctor


                SettingDetail1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active == true);
                foreach (var SettingFetch in SettingDetail1)
                {
                    EmailStatus = SettingFetch.Active;
                }

                if (EmailStatus)
                {
                    #region Email
                    string DoctorEmailID;


                    // Only an active, not deleted doctor gives an email ID.
                    DoctorEmailID = AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");
                    string Message;

                    // The same template builder is used, with the channel set to "Email".
                    Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Receipt", "Email", "Doctor");


                    EmailSendDetail objEmailSendDetail = new EmailSendDetail();

                    objEmailSendDetail.ESID = 0;
                    objEmailSendDetail.EmailStatus = false;
                    objEmailSendDetail.EmailSuccessCount = 0;
                    objEmailSendDetail.EmailFailCount = 0;
                    // The body is the fixed text "PFA", while the template text goes into both
                    // Subject and Detail.
                    objEmailSendDetail.Message = "PFA";
                    objEmailSendDetail.EmailID = DoctorEmailID;
                    objEmailSendDetail.Subject = Message;

                    objEmailSendDetail.Detail = Message;
                    objEmailSendDetail.Attatchment = "";
                    objEmailSendDetail.Active = true;
                    // Unlike the SMS path, no check for an empty address comes before this call.
                    Security.SoftwareEmail.SaveEmailDetail(objEmailSendDetail);

                    #endregion
                }
                #endregion

                // Patient
                #region Patient
                SettingDetail2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);


                // Reset so the doctor block's result does not carry over to the patient.
                EmailStatus = false;
                foreach (var SettingFetch in SettingDetail2)
                {
                    EmailStatus = SettingFetch.Active;
                }

                if (EmailStatus)
                {
                    #region Email

                    string PatientEmailID;


                    // The patient's email is found through the bill's RefID, with the same active
                    // and not-deleted filter.
                    PatientEmailID = AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");


                    string Message;

                    Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Receipt", "Email", "Patient");


                    EmailSendDetail objEmailSendDetail = new EmailSendDetail();

                    objEmailSendDetail.ESID = 0;
                    objEmailSendDetail.EmailStatus = false;
                    objEmailSendDetail.EmailSuccessCount = 0;
                    objEmailSendDetail.EmailFailCount = 0;
                    objEmailSendDetail.Message = "PFA";
                    objEmailSendDetail.EmailID = PatientEmailID;
                    objEmailSendDetail.Subject = Message;

                    objEmailSendDetail.Detail = Message;
                    objEmailSendDetail.Attatchment = "";
                    objEmailSendDetail.Active = true;
                    // The patient record is saved in the same way as the doctor's, whatever
                    // address was found.
                    Security.SoftwareEmail.SaveEmailDetail(objEmailSendDetail);


                    #endregion
                }
                #endregion

                #region Centre

                // The centre block is the last one and follows the same reset-and-check pattern.
                SettingDetail3 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                EmailStatus = false;
                foreach (var SettingFetch in SettingDetail3)
                {
                    EmailStatus = SettingFetch.Active;
                }

                if (EmailStatus)
                {
                    #region Email

                    string CentreEmailID;
                    // The centre email comes from Company_CentreDetail, limited to active, not
                    // deleted centres.
                    CentreEmailID = AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");


                    string Message;

                    Message = Common.GlobalMethods.GetSMSTemplate(BookingID, "Receipt", "Email", "Centre");

                    EmailSendDetail objEmailSendDetail = new EmailSendDetail();

                    objEmailSendDetail.ESID = 0;
                    objEmailSendDetail.EmailStatus = false;
                    objEmailSendDetail.EmailSuccessCount = 0;
                    objEmailSendDetail.EmailFailCount = 0;
                    objEmailSendDetail.Message = "PFA";
                    objEmailSendDetail.EmailID = CentreEmailID;
                    objEmailSendDetail.Subject = Message;

                    objEmailSendDetail.Detail = Message;
                    objEmailSendDetail.Attatchment = "";
                    objEmailSendDetail.Active = true;
                    // The centre email record is saved regardless of whether an address was found.
                    Security.SoftwareEmail.SaveEmailDetail(objEmailSendDetail);

                    #endregion
                }
                #endregion




                // MessageID 1 does not mean any email was saved, only that no exception occurred.
                objMessage.MessageID = 1;
                objMessage.MessageName = "Send mail";
                return objMessage;
            }
            catch (Exception ex)
            {
                objMessage.MessageID = 0;
                objMessage.MessageName = "Software Error";
                // Errors are logged with the same prefix as SendSMS and reported back as MessageID
                // 0.
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return objMessage;
            }
        }
    }
}
