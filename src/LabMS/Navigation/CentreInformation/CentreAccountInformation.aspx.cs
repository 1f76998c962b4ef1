/*
 * Backs a centre account information page and the web methods its page script calls. Page_Load
 * rejects a lapsed session, decodes the Navigation query value, stores it in the session and loads
 * the user's permission row. SetPermissionDetail then copies four flags from that row into hidden
 * fields. Any failure in that sequence redirects to the access-denied anchor of the default page.
 * CentreAccountDetail lists every centre the logged-in user holds an active
 * Company_CentrePermissionDetail row for, and CentretransactionDetail lists the transactions of
 * one such centre; each rechecks the session first.
 */
using AppCode;
using AppCode.BO;
using Common;
using Database;
using Database.Common;
using Database.DatabaseHelper;
using Security;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using VeltaVex;
using System.Data.SqlClient;
using System.Management.Instrumentation;

namespace LabMS.Navigation.CentreInformation
{
    public class CentreAccountInformation : Page
    {
        /// <summary>
        /// These hidden fields carry the P_Save, P_Update, P_Delete and P_Print values that
        /// SetPermissionDetail copies from the first permission row.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;

        AlertMessage obj = new AlertMessage();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the response, so nothing below runs without a valid
            // session.
            if (!GlobalProperties.SessionView())
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }

            try
            {
                // A missing Navigation parameter, a value Decode rejects, or a decoded number
                // outside the Int16 range (for example 40000) throws, and the catch then denies
                // access.
                int Navigation = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // The decoded ID is saved in the session under NavigationID, so it survives beyond
                // this request.
                HttpContext.Current.Session["NavigationID"] = Navigation;
                DataTable navigationAuthority;
                // When UserType is 0, permissions are looked up by role; for any other type, they
                // are looked up by the user's own ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation + " and UserID=" + GlobalProperties.UserLogin.UserID);
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                // Parse errors, query errors and an empty permission result all arrive here,
                // because SetPermissionDetail rethrows.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads Rows[0] only, so an empty lookup throws IndexOutOfRangeException. That exception
        /// is logged and then rethrown for Page_Load to turn into an access-denied redirect.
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
                // Rethrowing is what makes a missing permission row deny access. Swallowing it
                // would let the page render with whichever fields had been set before the failure.
                throw;
            }
        }

        /// <summary>
        /// Returns null on a failed session check. Otherwise it returns the user's permitted
        /// centres, highest CentreID first, or an empty list when there are none.
        /// </summary>
        [WebMethod]
        public static CentreInfoDetailList CentreAccountDetail()
        {
            if (!UserSession.CheckSession())
                return null;

            CentreInfoDetailList objcentre = new CentreInfoDetailList();
            try
            {
                string query = "";

            
                    // The IN subquery restricts rows to centres where this user's permission row
                    // has Status=1.
                    query = "select * from View_CentreAccountDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) order by CentreID desc";

                DataTable dt = AlertMessage.FillDataTable(query);
                // The numeric, decimal and boolean columns go through Convert, which throws on
                // DBNull. The text columns go through ToString, which gives an empty string for
                // DBNull.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    CentreInfoDetail objSearchlist = new CentreInfoDetail();
                    objSearchlist.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objSearchlist.Code = dt.Rows[i]["Code"].ToString();
                    objSearchlist.CentreName = dt.Rows[i]["CentreName"].ToString();

                    objSearchlist.Address = dt.Rows[i]["Address"].ToString();
                    objSearchlist.Phone = dt.Rows[i]["Phone"].ToString();
                    objSearchlist.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objSearchlist.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objSearchlist.Timings= dt.Rows[i]["Timings"].ToString();

                    objSearchlist.IsMain = Convert.ToBoolean(dt.Rows[i]["IsMain"]);
                    objSearchlist.IsAcPost = Convert.ToBoolean(dt.Rows[i]["IsAcPost"]);
                    objSearchlist.AcType = dt.Rows[i]["AcType"].ToString();

                    objSearchlist.AcValue = Convert.ToInt32(dt.Rows[i]["AcValue"]);
                    objSearchlist.IsBranch = Convert.ToBoolean(dt.Rows[i]["IsBranch"]);
                    objSearchlist.IsRateList = Convert.ToBoolean(dt.Rows[i]["IsRateList"]);

                    objSearchlist.CreditLimit = Convert.ToDecimal(dt.Rows[i]["CreditLimit"]);
                    objSearchlist.ReportLimit = Convert.ToInt32(dt.Rows[i]["ReportLimit"]);

                    objSearchlist.IsCreditLimit = Convert.ToBoolean(dt.Rows[i]["IsCreditLimit"]);
                    objSearchlist.IsReportLimit = Convert.ToBoolean(dt.Rows[i]["IsReportLimit"]);

                    objSearchlist.AllowBalanceReport = Convert.ToBoolean(dt.Rows[i]["AllowBalanceReport"]);


                    objSearchlist.State = dt.Rows[i]["State"].ToString();
                    objSearchlist.City = dt.Rows[i]["City"].ToString();
                    objSearchlist.Area = dt.Rows[i]["Area"].ToString();
                    objSearchlist.FirmRegNo = dt.Rows[i]["FirmRegNo"].ToString();
                    objSearchlist.PAN = dt.Rows[i]["PAN"].ToString();
                    objSearchlist.TaxDeductionacno = dt.Rows[i]["TaxDeductionacno"].ToString();
                    objSearchlist.contactPersonname = dt.Rows[i]["contactPersonname"].ToString();
                    objSearchlist.principalofficername = dt.Rows[i]["principalofficername"].ToString();
                    objSearchlist.Designation = dt.Rows[i]["Designation"].ToString();
                    objSearchlist.CounterType = dt.Rows[i]["CounterType"].ToString();
                    objSearchlist.StartCounter = dt.Rows[i]["StartCounter"].ToString();
                    // The amount columns and CreditLimit1 stay as text, while CreditLimit is
                    // converted to decimal.
                    objSearchlist.TotalAmount = dt.Rows[i]["TotalAmount"].ToString();
                    objSearchlist.BalanceAmount = dt.Rows[i]["BalanceAmount"].ToString();
                    objSearchlist.AccountType = dt.Rows[i]["AccountType"].ToString();
                    objSearchlist.CreditLimit1 = dt.Rows[i]["CreditLimit1"].ToString();

                    objcentre.Add(objSearchlist);

                }
                return objcentre;
            }
            catch (Exception ex)
            {
                // On any failure the message is logged and the rows mapped so far are returned.
                // For example, a bad ReportLimit on row 4 leaves the caller with rows 1 to 3 and
                // no error.
                GlobalMethods.WriteError(ex.Message);
                return objcentre;
            }
        }

        /// <summary>
        /// Returns transactions only when CentreID is also one of the user's active permitted
        /// centres. Otherwise the query matches nothing and the list comes back empty.
        /// </summary>
        [WebMethod]
        public static CentreInfoDetailList CentretransactionDetail(int CentreID)
        {
            if (!UserSession.CheckSession())
                return null;

            CentreInfoDetailList objcentre = new CentreInfoDetailList();
            try
            {
                string query = "";

            
                    query = "select * from View_CentreTransactionDetail with (nolock) where CentreID='"+ CentreID +"' and CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) order by CentreID desc";

                DataTable dt = AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    CentreInfoDetail objSearchlist = new CentreInfoDetail();


                    // CentreID is the only converted column. Voucher details and the payable and
                    // paid amounts are passed on as text, with DBNull turning into "".
                    objSearchlist.Code = dt.Rows[i]["Code"].ToString();
                    objSearchlist.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objSearchlist.RefID = dt.Rows[i]["RefID"].ToString();
                    objSearchlist.Type = dt.Rows[i]["Type"].ToString();
                    objSearchlist.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objSearchlist.RefCentreID = dt.Rows[i]["RefCentreID"].ToString();
                    objSearchlist.VoucherDate = dt.Rows[i]["VoucherDate"].ToString();
                    objSearchlist.VoucherTime = dt.Rows[i]["VoucherTime"].ToString();
                    objSearchlist.VoucherTypeID = dt.Rows[i]["VoucherTypeID"].ToString();
                    objSearchlist.ApprovedBy = dt.Rows[i]["ApprovedBy"].ToString();
                    objSearchlist.VoucherNo = dt.Rows[i]["VoucherNo"].ToString();
                    objSearchlist.Narration = dt.Rows[i]["Narration"].ToString();
                    objSearchlist.PayableAmount = dt.Rows[i]["PayableAmount"].ToString();
                    objSearchlist.PaidAmount = dt.Rows[i]["PaidAmount"].ToString();

                    objcentre.Add(objSearchlist);

                }
                return objcentre;
            }
            catch (Exception ex)
            {
                // A conversion failure partway through returns only the transactions mapped before
                // the failing row.
                GlobalMethods.WriteError(ex.Message);
                return objcentre;
            }
        }
    }
}
