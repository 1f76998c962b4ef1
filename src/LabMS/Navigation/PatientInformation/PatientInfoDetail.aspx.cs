/*
 * Serves a patient information page. On each load it checks the session, decodes the encrypted
 * Navigation query value, and looks up that page's permissions for the current role or user. It
 * copies the save, update, delete and print flags into hidden fields that the client script can
 * read. Three page methods answer client calls: SearchPatient returns up to ten "name-ID"
 * suggestions, FillPatientBookingDetail returns up to fifty bookings for a chosen patient, and
 * GetPaymentDetail returns the receipts of a chosen bill. All three queries are limited to centres
 * where the current user has a Company_CentrePermissionDetail row with Status=1.
 */
using AppCode.BO;
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.PatientInformation
{
    public partial class PatientInfoDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A failed session view check sends the user to the start page before any permission
            // lookup; this check sits outside the try below.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // The query value is decoded and passed through Convert.ToInt16. A missing value,
                // a failed decode or a number outside -32768..32767 throws, and the catch below
                // turns that into an access-denied redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // Page_Load has no IsPostBack test, so TestList is reset to null and NavigationID
                // is stored again on every request to this page.
                Session["TestList"] = null;
                Session["NavigationID"] = NavigationID;
                DataTable dtNavigationPermission;
                // UserType 0 reads permissions by the user's RoleID; any other type reads them by
                // the individual UserID.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dtNavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");

                }
                else
                {
                    dtNavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                // If the view returns no row, SetPermissionDetail throws on Rows[0]. The exception
                // reaches the catch here, so a user with no permission row is redirected to access
                // denied.
                SetPermissionDetail(dtNavigationPermission);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first row is read, and each flag is stored as its string form, so the client
        /// sees whatever ToString gives for the column value. On an empty table or a missing column
        /// it logs the message and rethrows, so that Page_Load's catch can redirect.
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
            catch (Exception ax)
            {

                GlobalMethods.WriteError(ax.Message);
                // The bare throw rethrows the original exception to the caller after logging, so
                // the redirect decision stays in Page_Load.
                throw;
            }
        }
        /// <summary>
        /// Type "0" limits the search to patients whose RegistrationDate is today; any other value,
        /// null included, searches every date. The name is matched anywhere in PatientName by LIKE
        /// '%...%', with single quotes doubled and null treated as empty. A row with PatientName
        /// "Test" and PatientID 42 becomes "Test-42". No match gives an empty array.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string[] SearchPatient(string PatientDetail, string Type)
        {
            string str = "";
            List<string> ts = new List<string>();
            DataTable dt = new DataTable();
            // Today's date is formatted as dd/MM/yyyy, parsed back with the same pattern and
            // written as an eight-digit yyyyMMdd string. That string is then compared to
            // RegistrationDate.
            if (Type == "0")
                dt = VeltaVex.AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) and PatientName like'%" + (PatientDetail ?? "").Replace("'", "''") + "%' and RegistrationDate='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");
            else
                dt = VeltaVex.AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) and PatientName like'%" + (PatientDetail ?? "").Replace("'", "''") + "%'");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ts.Add(String.Format("{0}-{1}", dt.Rows[i]["PatientName"].ToString(), dt.Rows[i]["PatientID"].ToString()));
                }
            }
            return ts.ToArray();
        }

        #region Booking Detail
        /// <summary>
        /// Returns null when the session check fails, so callers must handle null apart from an
        /// empty list. It returns at most fifty bookings for the patient in the permitted centres,
        /// highest billid first. Any exception is logged, and the bookings already added are
        /// returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabOrderBookingList FillPatientBookingDetail(int PatientID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            LabOrderBookingList list = new LabOrderBookingList();
            try
            {
                // PatientID is an int, so its concatenation can only insert digits inside the
                // quoted value.
                string BookingStr = "select top 50 * from View_AllBookingDetail " +
                                    "where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) and PatientID='" + PatientID + "' order by billid desc";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(BookingStr);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Boolean Active = false;
                    // The lookup runs once per row. Active ends true only when
                    // GlobalProperties.SettingDetail has at least one active setting with code
                    // "PBP". Otherwise it stays false.
                    IEnumerable<SettingInfo> records = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "PBP" && o.Active == true);
                    foreach (SettingInfo _Setting in records)
                        Active = _Setting.Active;
                    // With the setting off, every row becomes a booking. With it on, the else
                    // branch below skips rows whose Status is exactly "B" and maps the rest the
                    // same way.
                    if (!Active)
                    {
                        AppCode.BO.LabOrderBooking booking = new LabOrderBooking();
                        booking.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                        booking.BillNo = dt.Rows[i]["BillNo"].ToString();
                        booking.Status = dt.Rows[i]["Status"].ToString();
                        booking.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                        booking.UHID = dt.Rows[i]["UHID"].ToString();
                        booking.PatientName = dt.Rows[i]["PatientName"].ToString();
                        booking.Mobile = dt.Rows[i]["Mobile"].ToString();
                        booking.EmailID = dt.Rows[i]["EmailID"].ToString();
                        // BookingDate goes through Convert.ToDateTime and is shown as dd/MM/yyyy.
                        // A DBNull here, or in DoctorAmount or CentreAmount below, throws and ends
                        // the loop through the catch.
                        booking.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                        booking.BillAmount = dt.Rows[i]["BillAmount"].ToString();
                        booking.DiscountAmount = dt.Rows[i]["DiscountAmount"].ToString();
                        booking.TaxAmount = dt.Rows[i]["TaxAmount"].ToString();
                        booking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                        // DoctorAmount and CentreAmount are converted to decimal. The other
                        // amounts are passed on as the strings produced by ToString.
                        booking.DoctorAmount = Convert.ToDecimal(dt.Rows[i]["DoctorAmount"]);
                        booking.CentreAmount = Convert.ToDecimal(dt.Rows[i]["CentreAmount"]);
                        booking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                        booking.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                        booking.Code = dt.Rows[i]["Code"].ToString();
                        booking.CentreName = dt.Rows[i]["CentreName"].ToString();
                        booking.DiscountByName = dt.Rows[i]["DiscountByName"].ToString();
                        booking.ExtraByName = dt.Rows[i]["ExtraByName"].ToString();
                        booking.TestList = dt.Rows[i]["TestList"].ToString();
                        booking.BillNo = dt.Rows[i]["BillNo"].ToString();

                        list.Add(booking);
                    }
                    else
                    {
                        // Same field mapping as the branch above. The only difference is that
                        // bookings with Status "B" are left out.
                        if (dt.Rows[i]["Status"].ToString() != "B")
                        {
                            AppCode.BO.LabOrderBooking booking = new LabOrderBooking();
                            booking.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                            booking.BillNo = dt.Rows[i]["BillNo"].ToString();
                            booking.Status = dt.Rows[i]["Status"].ToString();
                            booking.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                            booking.UHID = dt.Rows[i]["UHID"].ToString();
                            booking.PatientName = dt.Rows[i]["PatientName"].ToString();
                            booking.Mobile = dt.Rows[i]["Mobile"].ToString();
                            booking.EmailID = dt.Rows[i]["EmailID"].ToString();
                            booking.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                            booking.BillAmount = dt.Rows[i]["BillAmount"].ToString();
                            booking.DiscountAmount = dt.Rows[i]["DiscountAmount"].ToString();
                            booking.TaxAmount = dt.Rows[i]["TaxAmount"].ToString();
                            booking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                            booking.DoctorAmount = Convert.ToDecimal(dt.Rows[i]["DoctorAmount"]);
                            booking.CentreAmount = Convert.ToDecimal(dt.Rows[i]["CentreAmount"]);
                            booking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                            booking.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                            booking.Code = dt.Rows[i]["Code"].ToString();
                            booking.CentreName = dt.Rows[i]["CentreName"].ToString();
                            booking.DiscountByName = dt.Rows[i]["DiscountByName"].ToString();
                            booking.ExtraByName = dt.Rows[i]["ExtraByName"].ToString();
                            booking.TestList = dt.Rows[i]["TestList"].ToString();
                            booking.BillNo = dt.Rows[i]["BillNo"].ToString();

                            list.Add(booking);
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return list;
            }
        }
        /// <summary>
        /// Returns null on a failed session check. Otherwise it returns the receipt rows for the
        /// bill within the user's permitted centres, highest ReceiptID first.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabOrderReceiptList GetPaymentDetail(int BillID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
            {
                return null;
            }
            else
            {
                LabOrderReceiptList list = new LabOrderReceiptList();
                try
                {
                    string MSSQL = "";
                    string MSQL = "";

                    // BillID is an int, so only digits enter the quoted comparison.
                    MSSQL = @"select * from View_AllReceiptrefundDetail  with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) and BillID='" + BillID + "'  order by ReceiptID desc";


                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(MSSQL);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {



                        LabOrderReceipt receipt = new LabOrderReceipt();

                        receipt.Code = dt.Rows[i]["Code"].ToString();
                        receipt.CentreName = dt.Rows[i]["CentreName"].ToString();
                        receipt.PatientName = dt.Rows[i]["PatientName"].ToString();
                        receipt.BillNo = dt.Rows[i]["BillNo"].ToString();
                        receipt.UHID = dt.Rows[i]["UHID"].ToString();
                        receipt.TestList = dt.Rows[i]["TestList"].ToString();
                        receipt.ReceiptType = dt.Rows[i]["ReceiptType"].ToString();
                        receipt.NetAmount = dt.Rows[i]["NetAmount"].ToString();

                        receipt.BillAmount = dt.Rows[i]["BillAmount"].ToString();
                        // BillDate keeps the column's default ToString text, unlike the bookings
                        // list, which formats its date as dd/MM/yyyy.
                        receipt.BillDate = dt.Rows[i]["BillOpenDate"].ToString();
                        receipt.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                        receipt.ReceiptID = Convert.ToInt32(dt.Rows[i]["ReceiptID"]);

                        receipt.BillNo = dt.Rows[i]["BillNo"].ToString();
                        receipt.UHID = dt.Rows[i]["UHID"].ToString();
                        receipt.PatientName = dt.Rows[i]["PatientName"].ToString();

                        receipt.Mobile = dt.Rows[i]["Mobile"].ToString();
                        receipt.EmailID = dt.Rows[i]["EmailID"].ToString();
                        receipt.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                        // PaidAmount and the four payment-mode amounts go through
                        // Convert.ToDecimal. A DBNull in any of them throws, and the catch returns
                        // the receipts read before that row.
                        receipt.PaidAmount = Convert.ToDecimal(dt.Rows[i]["PaidAmount"]);
                        receipt.CashAmount = Convert.ToDecimal(dt.Rows[i]["NetAmount"]);
                        receipt.ReceiptDate = dt.Rows[i]["ReceiptDate"].ToString();
                        receipt.ReceiptNo = dt.Rows[i]["ReceiptNo"].ToString();
                        receipt.ReceiptType = dt.Rows[i]["ReceiptType"].ToString();

                        receipt.CashAmount = Convert.ToDecimal(dt.Rows[i]["CashAmount"]);
                        receipt.CardAmount = Convert.ToDecimal(dt.Rows[i]["CardAmount"]);
                        receipt.ChequeAmount = Convert.ToDecimal(dt.Rows[i]["ChequeAmount"]);
                        receipt.EwalletAmount = Convert.ToDecimal(dt.Rows[i]["EwalletAmount"]);
                        list.Add(receipt);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    // The error is logged and the partially filled list is returned instead of
                    // null, so the client cannot tell a failed read from fewer receipts.
                    GlobalMethods.WriteError(ex.Message);
                    return list;
                }
            }
        }
        #endregion
    }
}
