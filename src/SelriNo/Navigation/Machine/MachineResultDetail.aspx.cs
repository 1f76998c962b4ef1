/*
 * Serves a page that lists analyser results, and guards the page and its data call separately.
 * Page_Load checks the session, then looks for a permission row matching the navigation id, which
 * arrives encoded in the query string. It redirects away when no row is found or when anything
 * throws. The static web method, called from the client, checks its own session, selects
 * non-deleted results for the user's permitted centres, date range and sample filter, and maps
 * each row into a MachineResult list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelriNo.Navigation.Machine
{
    public class MachineResultDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits outside the try, so its redirect is not caught and rerouted to the
            // access-denied page.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation parameter, or a decoded value that is not a number within
                // Int16 range, throws and ends in the catch below.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                System.Data.DataTable dt;
                // A UserType of 0 is matched by role; any other type is matched by the user's own
                // id.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dt = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    dt = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where " +
                        " NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // Having no permission row for this navigation id means access is denied.
                if (dt == null || dt.Rows.Count == 0)
                    Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MachineResultList BindMachineResultDetail(string FromDate, string ToDate, string PatientFilter)
        {
            // A failed session yields null, unlike the empty or partial list returned when an
            // error occurs.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            else
            {
                AppCode.BO.MachineResultList MachineResultList = new AppCode.BO.MachineResultList();
                try
                {

                    // Both dates must be in dd/MM/yyyy form, or ParseExact throws before any rows
                    // are read. ToDate is moved one day on and compared with a strict less-than,
                    // so results from any time on the ToDate day itself are included. A null or
                    // empty filter leaves '%%', which matches every sample number, and single
                    // quotes in the filter are doubled.
                    string SearchCriteria = "select * from View_Machine_MachineInterfacingResult with (nolock) where CentreID in " +
                    "(select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1)" +
                    " and MachineDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and MachineDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and SampleNo like '%" + (PatientFilter ?? "").Replace("'", "''") + "%' and Deleted=0";

                    System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(SearchCriteria);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        AppCode.BO.MachineResult _MachineResult = new AppCode.BO.MachineResult();

                        _MachineResult.ID = Convert.ToInt32(dt.Rows[i]["ID"]);
                        _MachineResult.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                        _MachineResult.TestCode = dt.Rows[i]["TestCode"].ToString();
                        _MachineResult.CentreDetail = dt.Rows[i]["CentreDetail"].ToString();
                        _MachineResult.PatientName = dt.Rows[i]["PatientName"].ToString();
                        _MachineResult.AgeSex = dt.Rows[i]["AgeSex"].ToString();
                        _MachineResult.Result = dt.Rows[i]["Result"].ToString();
                        _MachineResult.Alarm = dt.Rows[i]["Alarm"].ToString();
                        _MachineResult.Units = dt.Rows[i]["Units"].ToString();
                        _MachineResult.RefRange = dt.Rows[i]["RefRange"].ToString();
                        // ID, Reviewed, Used and CentreID throw on a DBNull value, which stops the
                        // loop and passes control to the catch.
                        _MachineResult.Reviewed = Convert.ToInt32(dt.Rows[i]["Reviewed"]);
                        _MachineResult.Used = Convert.ToBoolean(dt.Rows[i]["Used"]);
                        _MachineResult.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        MachineResultList.Add(_MachineResult);
                    }
                    return MachineResultList;
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and rows mapped before the failure stay in the
                    // returned list.
                    Common.GlobalMethods.WriteError(ex.Message);
                    return MachineResultList;
                }
            }
        }
    }
}
