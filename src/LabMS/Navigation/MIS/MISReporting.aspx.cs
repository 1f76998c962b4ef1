/*
 * Serves the MIS reporting page. Page_Load stores the navigation ID in session and copies the
 * caller's save, update, delete and print flags into hidden fields, while GetReportingDetail lists
 * the report buttons the caller may use and BindComboBox fills the filter drop-downs.
 * MISReportingDetail runs a report through GetReportdata, which rechecks the button permission,
 * finds the stored procedure for that button and the session's navigation ID, and builds the
 * procedure's parameters. The resulting DataSet is kept in session under DataInformation, and the
 * client receives the URL of the output page that displays it.
 */
using AppCode.BO;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security;
using Security.BusinessLogic;
using Security.BusinessLogic.Reports;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;

namespace LabMS.Navigation.MIS
{
    public partial class MISReporting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Stores the application root URL in session before the session check, so it is set
            // even when the user is then redirected.
            Session["Navigation"] = Page.ResolveClientUrl("~/");
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Decoding fails, or overflows Int16, for a missing or out-of-range Navigation
                // value, and the catch turns that into an access-denied redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // Saved before the permission lookup, because GetReportdata later reads it to pick
                // the procedure for the chosen button.
                Session["NavigationID"] = NavigationID;
                DataTable NavigationAuthority;
                // User type 0 resolves permissions through the role, and other types through the
                // user ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    NavigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                SetPermissionDetail(NavigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only the first permission row. An empty table throws, is logged and rethrown, and
        /// Page_Load then redirects to access denied.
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

        [WebMethod]
        public static AppCode.BO.ButtonDetailList GetReportingDetail()
        {
            if (!UserSession.CheckSession())
                return null;

            AppCode.BO.ButtonDetailList obj = new AppCode.BO.ButtonDetailList();
            try
            {
                string query = "";

                // The same role-or-user split as in Page_Load decides which View_MISPermission
                // rows count as the caller's buttons.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    query = "select * from View_MISPermission with (nolock) where RoleID='" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "'";
                }
                else
                {
                    query = "select * from View_MISPermission with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'";

                }


                var dt = AlertMessage.FillDataTable(query);

                // Each permitted row becomes one button with its caption, report name, row ID and
                // ButtonID. GetReportdata later matches its ID argument against that ButtonID.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    AppCode.BO.ButtonDetail objinvt = new AppCode.BO.ButtonDetail();
                    objinvt.ButtonName = dt.Rows[j]["ButtonName"].ToString();
                    objinvt.ReportName = dt.Rows[j]["ReportName"].ToString();
                    objinvt.ID = Convert.ToInt32(dt.Rows[j]["ID"]);
                    objinvt.ButtonID = Convert.ToInt32(dt.Rows[j]["ButtonID"]);
                    obj.Add(objinvt);

                }



                return obj;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // On failure the buttons read so far are returned rather than an error.
                return obj;
            }
        }

        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                // These fourteen names share one lookup: rows of View_HeadDetail whose HeadCode
                // equals Code, with single quotes doubled and null read as empty. No other branch
                // uses Code.
                if (BindFor == "ddltitle" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory" || BindFor == "ddlpaymode")
                {
                    AppCode.BO.HeadDetailList obj = new AppCode.BO.HeadDetailList();
                    string query = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                    var dt = AlertMessage.FillDataTable(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        AppCode.BO.HeadDetail objhead = new AppCode.BO.HeadDetail();
                        objhead.HeadDetailID = Convert.ToInt32(dt.Rows[j]["HeadDetailID"]);
                        objhead.HeadDetailName = dt.Rows[j]["HeadDetailName"].ToString();
                        obj.Add(objhead);
                    }

                    AppCode.BO.HeadDetail objhead2 = new AppCode.BO.HeadDetail();
                    objhead2.HeadDetailID = 0;
                    objhead2.HeadDetailName = "choose";
                    // Inserting at index 0 puts a choose entry with ID 0 first, so three matching
                    // heads yield four items. The state list below gets no such entry.
                    obj.Insert(0, objhead2);

                    return obj;
                }

                if ((BindFor == "ddlstate"))
                {
                    AppCode.BO.StateDetailList obj = new AppCode.BO.StateDetailList();
                    // Only active states are returned, in the order the query gives them.
                    string query = "select * from Master_StateDetail with (nolock) where Active='1'";
                    var dt = AlertMessage.FillDataTable(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        AppCode.BO.StateDetail objstate = new AppCode.BO.StateDetail();
                        objstate.StateName = dt.Rows[j]["State"].ToString();
                        objstate.StateID = Convert.ToInt32(dt.Rows[j]["StateID"]);
                        obj.Add(objstate);
                    }
                    return obj;
                }
                if ((BindFor == "ddldoctor"))
                {
                    AppCode.BO.ConsutantDetailList obj = new AppCode.BO.ConsutantDetailList();
                    string query = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    var dt = AlertMessage.FillDataTable(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        AppCode.BO.ConsutantDetail objdept = new AppCode.BO.ConsutantDetail();
                        objdept.DoctorName = dt.Rows[j]["DoctorName"].ToString();
                        objdept.DoctorID = Convert.ToInt32(dt.Rows[j]["DoctorID"]);
                        obj.Add(objdept);
                    }

                    AppCode.BO.ConsutantDetail objdept2 = new AppCode.BO.ConsutantDetail();
                    objdept2.DoctorID = 0;
                    objdept2.DoctorName = "choose";
                    obj.Insert(0, objdept2);
                    return obj;
                }

                if ((BindFor == "ddluser"))
                {
                    AppCode.BO.UserInfoList obj = new AppCode.BO.UserInfoList();
                    string query = "select * from View_UserGridDetail with (nolock)";
                    var dt = AlertMessage.FillDataTable(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        AppCode.BO.UserInfo objuser = new AppCode.BO.UserInfo();
                        objuser.UserName = dt.Rows[j]["UserName"].ToString();
                        objuser.UserID = Convert.ToInt32(dt.Rows[j]["UserID"]);
                        obj.Add(objuser);
                    }

                    AppCode.BO.UserInfo objuser2 = new AppCode.BO.UserInfo();
                    objuser2.UserID = 0;
                    objuser2.UserName = "choose";
                    obj.Insert(0, objuser2);
                    return obj;
                }
                if ((BindFor == "ddlcentre"))
                {
                    AppCode.BO.CentreInfoDetailList obj = new AppCode.BO.CentreInfoDetailList();
                    // Limits centres to those the current user has a permission row for with
                    // Status 1, and that are themselves active and not deleted.
                    string query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    var dt = AlertMessage.FillDataTable(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        AppCode.BO.CentreInfoDetail objuser = new AppCode.BO.CentreInfoDetail();
                        objuser.CentreID = Convert.ToInt32(dt.Rows[j]["CentreID"]);
                        objuser.CentreName = dt.Rows[j]["CentreName"].ToString();
                        obj.Add(objuser);
                    }

                    AppCode.BO.CentreInfoDetail objuser2 = new AppCode.BO.CentreInfoDetail();
                    objuser2.CentreID = 0;
                    objuser2.CentreName = "choose";
                    obj.Insert(0, objuser2);
                    return obj;
                }
                if ((BindFor == "ddltpasponser"))
                {
                    AppCode.BO.TPADetailSponserList obj = new AppCode.BO.TPADetailSponserList();
                    string query = "select * from TPAMaster_TPADetail with (nolock) where Active='1'";
                    var dt = AlertMessage.FillDataTable(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        AppCode.BO.TPADetailSponser objdept = new AppCode.BO.TPADetailSponser();
                        objdept.SponsorName = dt.Rows[j]["SponsorName"].ToString();
                        objdept.TPASponsorID = Convert.ToInt32(dt.Rows[j]["TPASponsorID"]);
                        obj.Add(objdept);
                    }

                    AppCode.BO.TPADetailSponser objdept2 = new AppCode.BO.TPADetailSponser();
                    objdept2.TPASponsorID = 0;
                    objdept2.SponsorName = "choose";
                    obj.Insert(0, objdept2);
                    return obj;
                }

                // Reached when BindFor matches none of the names above.
                return null;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// This is not a web method and it throws instead of logging, so MISReportingDetail's catch
        /// decides what the client sees.
        /// </summary>
        public static DataSet GetReportdata(Int32 ID, int CentreID, int UserID, int PatientCategoryID, int DoctorID, string FromDate, string ToDate, string ReceiptType)
        {
            // Confirms that the requested ButtonID is among the caller's MIS permissions, by role
            // for user type 0 and by user otherwise. With no row, the exception's message "Access
            // denied." becomes MISReportingDetail's return value.
            string misQuery = Common.GlobalProperties.UserLogin.UserType == 0
                ? "select ButtonID from View_MISPermission with (nolock) where RoleID='" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "' and ButtonID='" + ID.ToString() + "'"
                : "select ButtonID from View_MISPermission with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and ButtonID='" + ID.ToString() + "'";
            if (AlertMessage.FillDataTable(misQuery).Rows.Count == 0)
                throw new UnauthorizedAccessException("Access denied.");
            // The procedure is found by button and by the NavigationID that Page_Load stored in
            // session, and its name is also kept in session under Procedure.
            HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where ButtonID='" + ID.ToString() + "' and NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
            string Procedure = HttpContext.Current.Session["Procedure"].ToString();

            Reports reports = new Reports();

            ParameterList lstParameters = new ParameterList();

            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@ID",
                ParameterValue = ID
            });


            // A blank or whitespace-only FromDate means today. Otherwise the text must match
            // dd/MM/yyyy exactly, with the day first, or ParseExact throws a FormatException.
            if (FromDate.Trim() != "" && FromDate.Trim() != null)
            {

                // The parsed date goes into Common.GlobalProperties, while the procedure still
                // receives the text form as @StartDate.
                Common.GlobalProperties.FromDate = DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);


            }
            else
            {

                Common.GlobalProperties.FromDate = DateTime.Now.Date;
                // Filling in the text as well keeps @StartDate and GlobalProperties.FromDate on
                // the same day.
                FromDate = DateTime.Now.Date.ToString("dd/MM/yyyy");
            }

            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@StartDate",
                ParameterValue = FromDate.ToString(),
            });


            // Follows the same rule as FromDate: blank means today, and anything else must be
            // exact dd/MM/yyyy.
            if (ToDate.Trim() != "" && ToDate.Trim() != null)
            {

                Common.GlobalProperties.ToDate = DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);

            }
            else
            {

                Common.GlobalProperties.ToDate = DateTime.Now.Date;
                // Formats DateTime.Now rather than its Date, which gives the same dd/MM/yyyy text
                // because the format drops the time.
                ToDate = DateTime.Now.ToString("dd/MM/yyyy");
            }

            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@EndDate",
                ParameterValue = ToDate.ToString(),
            });


            // The numeric filters are passed as given. BindComboBox gives each choose entry the ID
            // 0, and a 0 sent by the client reaches the procedure unchanged.
            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@CentreID",
                ParameterValue = CentreID
            });

            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@UserID",
                ParameterValue = UserID
            });

            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@PatientCategoryID",
                ParameterValue = PatientCategoryID
            });

            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@DoctorID",
                ParameterValue = DoctorID
            });

            // The receipt type travels under the generic name @value1.
            lstParameters.Add(new SQLParameter()
            {
                ParameterName = "@value1",
                ParameterValue = ReceiptType
            });

            DataSet ds = null;
            // The parameter names are fixed above while the procedure name comes from the lookup,
            // so each procedure mapped in Menu_MenuProcedure is called with this same parameter
            // set.
            ds = reports.GetReportDataMIS(Procedure, lstParameters);
            return ds;
        }

        [WebMethod]
        public static string MISReportingDetail(int ID, int CentreID, int UserID, int PatientCategoryID, int DoctorID, string FromDate, string ToDate, string ReceiptType)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                // Clears the previous report selection before the new report runs.
                HttpContext.Current.Session["SelectedReportInfo"] = null;
                var ds = GetReportdata(ID, CentreID, UserID, PatientCategoryID, DoctorID, FromDate, ToDate, ReceiptType);

                HttpContext.Current.Session["DataInformation"] = null;
                // The DataSet reaches the output page through session rather than through this
                // response.
                HttpContext.Current.Session["DataInformation"] = ds;

                // On success the client gets the output page URL, resolved against the current
                // handler.
                return ((System.Web.UI.Control)System.Web.HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx");
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Failures return the exception text in the same string as a success URL, so the
                // client receives one or the other in the same place.
                return ex.Message;
            }
        }

    }
}
