/*
 * Serves the laboratory bill listing page. Page_Load checks the session, decodes the encrypted
 * Navigation query value and stores it in session as NavigationID, then copies the caller's save,
 * update, delete and print flags into hidden fields. GetBillDetail is a page method that returns
 * bills from View_BillBalanceDetail for the centres the user is permitted on, within a date range
 * and a patient text filter. PrintPathologyBill reads the NavigationID that Page_Load stored, so
 * the page must have loaded in this session before a print URL can be built; it also parks the
 * bill ID and report procedure name in session for the output page.
 */
using AppCode.BO;
using Common;
using VeltaVex;
using Security;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.Billing
{
    public partial class LabourtaryBill : System.Web.UI.Page
    {
        #region Page Event
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response, so nothing below runs for a
            // request without a valid session view.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing or undecodable Navigation value throws here and falls to the catch,
                // which sends the user to the access-denied anchor instead of showing the page.
                int Navigation = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // Kept in session for PrintPathologyBill, which is a static page method and cannot
                // read this request's query string.
                HttpContext.Current.Session["NavigationID"] = Navigation;
                DataTable navigationAuthority;
                // UserType 0 takes permissions from the user's role; any other type looks them up
                // by user ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation + " and UserID=" + GlobalProperties.UserLogin.UserID + "");

                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }


        }

        /// <summary>
        /// Only the first permission row is read. When the user has no row, Rows[0] throws; the
        /// error is logged and rethrown so Page_Load's catch redirects to access denied. The four
        /// flag strings land in hidden fields where the page's script can read them.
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
                throw;
            }
        }
        #endregion

        #region Bill By UHID
        /// <summary>
        /// Returns null without a session, and on any error an empty or partial list, so a caller
        /// cannot tell an error from no matches. Dates arrive as dd/MM/yyyy and become yyyyMMdd
        /// literals. ToDate is moved forward one day and compared with a strict less-than. For
        /// example, a ToDate on the 9th becomes the 10th, so bookings at any time on the 9th are
        /// included.
        /// </summary>
        [WebMethod]
        public static LabOrderBookingList GetBillDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!UserSession.CheckSession())
                return null;
            else
            {
                LabOrderBookingList List = new LabOrderBookingList();
                try
                {
                    // Rows are limited to centres where the user has a permission row with
                    // Status=1. Quotes in PatientFilter are doubled so the text stays inside the
                    // string literal, and a null filter becomes empty, so the like pattern matches
                    // every row. Ordering is by status, then newest bill ID first.
                    string sSql = "select * from View_BillBalanceDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%' order by status,billid desc";
                    DataTable dt = AlertMessage.FillDataTable(sSql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Mac ends true when at least one setting with code PBP is active, since
                        // the Where already keeps only active entries.
                        bool Mac = false;
                        var Setting = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "PBP" && o.Active == true);

                        foreach (var Val in Setting)
                            Mac = Val.Active;

                        // With PBP on, bills whose Status is B are left out; otherwise every row
                        // is returned. Both branches hold the same LabOrderBooking mapping, so a
                        // column change must be made in both places.
                        if (Mac == true)
                        {
                            if (dt.Rows[i]["Status"].ToString() != "B")
                            {

                                LabOrderBooking OLabOrderBooking = new LabOrderBooking();
                                // BillID goes through Convert.ToInt32, so a null BillID throws and
                                // ends the loop in the catch with the bills mapped so far.
                                OLabOrderBooking.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                                OLabOrderBooking.BillNo = dt.Rows[i]["BillNo"].ToString();
                                OLabOrderBooking.Status = dt.Rows[i]["Status"].ToString();
                                OLabOrderBooking.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                                OLabOrderBooking.UHID = dt.Rows[i]["UHID"].ToString();
                                OLabOrderBooking.PatientName = dt.Rows[i]["PatientName"].ToString();
                                OLabOrderBooking.Mobile = dt.Rows[i]["Mobile"].ToString();
                                OLabOrderBooking.EmailID = dt.Rows[i]["EmailID"].ToString();
                                // The booking date goes back as dd/MM/yyyy, the same format the
                                // date filters accept.
                                OLabOrderBooking.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                                OLabOrderBooking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                                OLabOrderBooking.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                                OLabOrderBooking.CentreName = dt.Rows[i]["CentreName"].ToString();
                                OLabOrderBooking.Code = dt.Rows[i]["Code"].ToString();
                                List.Add(OLabOrderBooking);

                            }
                        }
                        else
                        {
                            LabOrderBooking OLabOrderBooking = new LabOrderBooking();
                            OLabOrderBooking.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                            OLabOrderBooking.BillNo = dt.Rows[i]["BillNo"].ToString();
                            OLabOrderBooking.Status = dt.Rows[i]["Status"].ToString();
                            OLabOrderBooking.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                            OLabOrderBooking.UHID = dt.Rows[i]["UHID"].ToString();
                            OLabOrderBooking.PatientName = dt.Rows[i]["PatientName"].ToString();
                            OLabOrderBooking.Mobile = dt.Rows[i]["Mobile"].ToString();
                            OLabOrderBooking.EmailID = dt.Rows[i]["EmailID"].ToString();
                            OLabOrderBooking.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                            OLabOrderBooking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                            OLabOrderBooking.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                            OLabOrderBooking.CentreName = dt.Rows[i]["CentreName"].ToString();
                            OLabOrderBooking.Code = dt.Rows[i]["Code"].ToString();
                            List.Add(OLabOrderBooking);
                        }
                    }

                    return List;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return List;
                }
            }
        }
        #endregion

        #region Print Lab Bill
        /// <summary>
        /// Returns null without a session, "Error" for a non-positive ID, the exception message on
        /// failure, and otherwise an application-relative URL to OutputDisplay.aspx. All of these
        /// are strings, so the caller must tell them apart by their content.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBill(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            else
            {
                try
                {
                    if (ID <= 0)
                        return "Error";

                    // DataInformation is cleared, and Procedure and ID are set in session for the
                    // output page; the same values also travel encoded in the query string built
                    // below.
                    HttpContext.Current.Session["DataInformation"] = null;
                    // Looks up the report procedure registered for the NavigationID that Page_Load
                    // stored. If Page_Load never ran in this session, the ToString calls below
                    // throw and the exception message is returned.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    // The current handler is cast to Control so its ResolveUrl can turn the ~ path
                    // into a client URL.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));

                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return ex.Message;
                }
            }
        }

        #endregion
    }
}
