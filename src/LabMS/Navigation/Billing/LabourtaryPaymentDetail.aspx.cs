/*
 * Serves a billing page that lists receipt and refund records and builds links for printing them.
 * Page_Load first checks the session, decodes the navigation id from the query string, and loads
 * the matching permission row, either by role or by user. It copies that row's save, update,
 * delete and print flags into hidden fields. The page method GetPaymentDetail queries receipts for
 * the signed-in user's permitted centres and maps each row to a LabOrderReceipt.
 * PrintPathologyReceipt needs the Session["NavigationID"] that Page_Load stores, and returns an
 * encoded URL to the output page.
 */
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using VeltaVex;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using AppCode.BO;
using Security;
using Common;
using System.Web.Script.Serialization;
using System.Globalization;

namespace LabMS.Navigation.Billing
{
    public partial class LabourtaryPaymentDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits outside the try, so a failed session goes to Default.aspx and not to
            // the AccessDenied anchor.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation parameter, an undecodable value or a number above 32767
                // (Int16 overflow) throws here, and the catch sends the user to AccessDenied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // PrintPathologyReceipt reads this session value later to look up the procedure
                // name.
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                DataTable dt;
                // UserType 0 is checked against role permissions; any other user type is checked
                // against that user's own permission rows.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);
                // An empty result makes SetPermissionDetail throw, which ends in the AccessDenied
                // redirect.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Only the first row is read; when there are no rows, Rows[0] throws, the message
                // is logged and the exception is rethrown to Page_Load.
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

        [WebMethod]
        public static LabOrderReceiptList GetPaymentDetail(string FromDate, string ToDate, string PatientFilter, string PaymentType)
        {
            // An expired session yields null rather than an empty list, so the client must handle
            // both.
            if (!UserSession.CheckSession())
                return null;
            LabOrderReceiptList Status = new LabOrderReceiptList();
            try
            {

                string sqlstr = string.Empty;
                string filter1 = string.Empty;
                // A PaymentType of "0" skips the receipt-type filter. Any other value is matched
                // exactly, with single quotes doubled.
                if (PaymentType != "0")
                    filter1 = " and Receipttype='" + (PaymentType ?? string.Empty).Replace("'", "''") + "'  ";

                // The dd/MM/yyyy inputs become yyyyMMdd bounds, and the upper bound is the day
                // after ToDate, used exclusively. A ToDate on the 5th therefore gives "< the 6th",
                // so receipts from all of the 5th are included. Only centres where the user's
                // permission has Status=1 are searched, the patient text is a substring match on
                // DetailSearch, and the newest ReceiptID comes first. A badly formatted date
                // throws FormatException and returns the empty list.
                sqlstr = "select * from View_AllReceiptrefundDetail  with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and DateReceipt >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and DateReceipt < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and DetailSearch like '%" + (PatientFilter ?? string.Empty).Replace("'", "''") + "%' " + filter1 + "  order by ReceiptID desc";



                DataTable dt1 = AlertMessage.FillDataTable(sqlstr);
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    LabOrderReceipt objLabOrderReceipt = new LabOrderReceipt();
                    objLabOrderReceipt.Code = dt1.Rows[i]["Code"].ToString();
                    objLabOrderReceipt.CentreName = dt1.Rows[i]["CentreName"].ToString();
                    objLabOrderReceipt.PatientName = dt1.Rows[i]["PatientName"].ToString();
                    objLabOrderReceipt.BillNo = dt1.Rows[i]["BillNo"].ToString();
                    objLabOrderReceipt.UHID = dt1.Rows[i]["UHID"].ToString();
                    objLabOrderReceipt.TestList = dt1.Rows[i]["TestList"].ToString();
                    objLabOrderReceipt.ReceiptType = dt1.Rows[i]["ReceiptType"].ToString();
                    objLabOrderReceipt.NetAmount = dt1.Rows[i]["NetAmount"].ToString();
                    objLabOrderReceipt.BillAmount = dt1.Rows[i]["BillAmount"].ToString();
                    objLabOrderReceipt.BillDate = dt1.Rows[i]["BillOpenDate"].ToString();

                    // A DBNull in any converted numeric column throws, and the catch returns only
                    // the rows mapped before it.
                    objLabOrderReceipt.BillID = Convert.ToInt32(dt1.Rows[i]["BillID"]);
                    objLabOrderReceipt.ReceiptID = Convert.ToInt32(dt1.Rows[i]["ReceiptID"]);
                    objLabOrderReceipt.BillNo = dt1.Rows[i]["BillNo"].ToString();
                    objLabOrderReceipt.UHID = dt1.Rows[i]["UHID"].ToString();
                    objLabOrderReceipt.PatientName = dt1.Rows[i]["PatientName"].ToString();

                    objLabOrderReceipt.Mobile = dt1.Rows[i]["Mobile"].ToString();
                    objLabOrderReceipt.EmailID = dt1.Rows[i]["EmailID"].ToString();
                    objLabOrderReceipt.NetAmount = dt1.Rows[i]["NetAmount"].ToString();


                    objLabOrderReceipt.PaidAmount = Convert.ToDecimal(dt1.Rows[i]["PaidAmount"]);
                    objLabOrderReceipt.CashAmount = Convert.ToDecimal(dt1.Rows[i]["NetAmount"]);

                    objLabOrderReceipt.ReceiptDate = dt1.Rows[i]["ReceiptDate"].ToString();
                    objLabOrderReceipt.ReceiptNo = dt1.Rows[i]["ReceiptNo"].ToString();
                    objLabOrderReceipt.ReceiptType = dt1.Rows[i]["ReceiptType"].ToString();


                    // This later assignment decides CashAmount, replacing the NetAmount value set
                    // above.
                    objLabOrderReceipt.CashAmount = Convert.ToDecimal(dt1.Rows[i]["CashAmount"]);

                    objLabOrderReceipt.CardAmount = Convert.ToDecimal(dt1.Rows[i]["CardAmount"]);
                    objLabOrderReceipt.ChequeAmount = Convert.ToDecimal(dt1.Rows[i]["ChequeAmount"]);
                    objLabOrderReceipt.EwalletAmount = Convert.ToDecimal(dt1.Rows[i]["EwalletAmount"]);

                    Status.Add(objLabOrderReceipt);
                }
                return Status;
            }
            catch (Exception ex)
            {
                // The error is only logged, so the caller gets a normal, possibly partial, list.
                GlobalMethods.WriteError(ex.Message);
                return Status;
            }
        }

        [WebMethod]
        public static string PrintPathologyReceipt(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // A non-positive ID returns the literal "Error" instead of a URL.
                if (ID > 0)
                {
                    HttpContext.Current.Session["DataInformation"] = null;
                    // The procedure name is found through the NavigationID that Page_Load put in
                    // the session for this navigation entry.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");

                    // The output page reads the receipt ID from the session as well as from its
                    // query string.
                    HttpContext.Current.Session["ID"] = ID;

                    // Each parameter is encoded with Security.Encryption.Encode. If
                    // Session["Procedure"] is null, ToString throws and the catch handles it.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString())
                    + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));

                }
                else
                    return "Error";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // The caller receives the exception message in place of a URL.
                return ex.Message;
            }
        }
    }

}
