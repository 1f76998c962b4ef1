/*
 * Serves a payslip report page: it lists employee slips and builds the link that opens a slip's
 * printout. Page_Load checks the session, decodes the navigation ID, saves it in the session, and
 * loads the permission flags into hidden fields. GetEmployeeSlipDetail returns up to 50 slips
 * matching a search text. PrintPayrollEmployeeSlip depends on Page_Load having run in the same
 * session, because it reads the saved navigation ID. It then stores the report procedure name and
 * slip ID in the session and returns an output-page URL with encoded parameters.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Database.DatabaseHelper;
using Database.Common;
using System.Web.Services;
using Encryption = Security.Encryption;
using VeltaVex;
using Common;
using AppCode.BO;

namespace LabMS.Navigation.Payroll
{
    public partial class PayrollEmployeeSlipReport : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                int nav = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // The navigation ID is saved here for PrintPayrollEmployeeSlip. Without it, that
                // method throws and returns the exception message.
                HttpContext.Current.Session["NavigationID"] = nav;
                DataTable dt;
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nav + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nav + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                SetPermissionDetail(dt);
            }
            catch (Exception ex) { Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied")); }
        }
        /// <summary>
        /// Works as in the leave page: a missing permission row throws, and Page_Load redirects to
        /// AccessDenied.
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
        #region Payroll Receipt

        /// <summary>
        /// Returns the first 50 rows whose SlipDetail contains Search. A null Search becomes empty,
        /// so the pattern matches any non-null SlipDetail. The query has no ORDER BY, so which 50
        /// rows come back is not fixed.
        /// </summary>
        [WebMethod]
        public static PayrollEmployeeList GetEmployeeSlipDetail(string Search)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            PayrollEmployeeList objlist = new PayrollEmployeeList();
            try
            {
                string strsql = "select top 50 * from View_PayrollEmployeeSlipDetail with (nolock) where SlipDetail like '%" + (Search ?? "").Replace("'", "''") + "%' ";
                DataTable ds = AlertMessage.FillDataTable(strsql);

                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    PayrollEmployee obj = new PayrollEmployee();
                    obj.SlipID = Convert.ToInt32(ds.Rows[i]["SlipID"]);
                    // The view's EmployeeID is stored in the UserID property.
                    obj.UserID = Convert.ToInt32(ds.Rows[i]["EmployeeID"]);
                    obj.Paydetail = ds.Rows[i]["Paydetail"].ToString();
                    obj.RoleName = ds.Rows[i]["RoleName"].ToString();
                    obj.FullName = ds.Rows[i]["FullName"].ToString();
                    obj.BasicSalary = ds.Rows[i]["BasicSalary"].ToString();
                    obj.EmailID = ds.Rows[i]["EmailID"].ToString();
                    obj.Mobile = ds.Rows[i]["Mobile"].ToString();
                    obj.Address = ds.Rows[i]["Address"].ToString();
                    obj.Active = Convert.ToBoolean(ds.Rows[i]["Active"]);
                    objlist.Add(obj);
                }
                return objlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objlist;
            }
        }

        /// <summary>
        /// Returns one of several strings: a URL, the text "Error" when ID is not positive, an
        /// exception message, or null when the session check fails. Callers must tell these apart.
        /// </summary>
        [WebMethod]
        public static string PrintPayrollEmployeeSlip(int EmpID, int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (ID > 0)
                {
                    HttpContext.Current.Session["DataInformation"] = null;
                    // The ProcedureName for the current navigation is kept in the session and is
                    // also encoded into the URL below.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    // Every value is encoded before it goes into the query string. For example, ID
                    // 5 and EmpID 3 become @ID=Encode("5") and @EmpID=Encode("3").
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Encryption.Encode(ID.ToString()) + "&@EmpID=" + Encryption.Encode(EmpID.ToString()) + "&ProcedureName=" + Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                else
                {
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }
        #endregion
    }
}
