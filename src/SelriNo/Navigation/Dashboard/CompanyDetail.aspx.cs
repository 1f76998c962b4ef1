/*
 * Serves the company-profile page. On load it checks the session and decodes the navigation id
 * from the query string. It then reads that navigation's permission row for the current role or
 * user and copies four permission flags into hidden fields. The static WebMethods are called
 * separately by the page's script, and each returns early when CheckSession fails.
 * CompanyDetailInfo loads the profile, BindComboBox supplies the state list, and Save passes the
 * edited profile to a stored procedure. UpdateCompanyLogo writes the logo path on its own, since
 * Save has no logo parameter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BO = AppCode.BO;
using Common;
using Security;
using System.Data;
using System.Globalization;
using Newtonsoft.Json;
using System.Web.Services;

namespace SelriNo.Navigation.Dashboard
{
    /// <summary>
    /// Instance members run only during the page request. The static WebMethods run without a page
    /// instance and so cannot read or write the hidden fields.
    /// </summary>
    public class CompanyDetail : System.Web.UI.Page
    {
        protected HiddenField hdfcompanyid;
        /// <summary>
        /// hdfadd, hdfupdate, hdfdelete and hdfprint receive the P_Save, P_Update, P_Delete and
        /// P_Print values as strings in SetPermissionDetail. They only carry permissions to the
        /// rendered page; Save checks the right again with HasRight on every call.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response by throwing
            // ThreadAbortException. This call sits outside the try, so it is not turned into the
            // AccessDenied redirect below.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation key makes ToString throw. A decoded value outside the Int16
                // range, for example 40000, makes Convert.ToInt16 throw OverflowException. Both
                // cases reach the catch and redirect to AccessDenied.
                int NavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 looks up permissions by the user's role; any other UserType looks
                // them up by the individual user id.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());
                // If the query returns no row, SetPermissionDetail rethrows and the page is sent
                // to AccessDenied instead of rendering with empty flags.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                // Any failure in decoding, querying or filling the flags ends here, so the page
                // never renders without a permission row.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row and ignores any extra rows. A DBNull column becomes an empty
        /// string through ToString. Errors are logged and rethrown so that Page_Load's catch
        /// decides the redirect.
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

        /// <summary>
        /// Returns the single company profile. The loop writes into one object, so with several
        /// rows the last row wins; with none, the object keeps its defaults, such as CompanyID 0.
        /// </summary>
        [WebMethod]
        public static BO.CompanyInfoDetail CompanyDetailInfo()
        {
            // Returns null rather than an empty object when CheckSession fails, so the caller has
            // to handle both shapes.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            BO.CompanyInfoDetail objrs = new BO.CompanyInfoDetail();
            try
            {
                string Query = @"select * from View_LiveCompanyDetail with (nolock)";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objrs.CompanyID = Convert.ToInt32(dt.Rows[i]["CompanyID"]);
                    objrs.LicenseNo = dt.Rows[i]["LicenseNo"].ToString();
                    objrs.CompanyCode = dt.Rows[i]["CompanyCode"].ToString();
                    objrs.CompanyName = dt.Rows[i]["CompanyName"].ToString();
                    objrs.OwnerName = dt.Rows[i]["OwnerName"].ToString();
                    objrs.Degree = dt.Rows[i]["Degree"].ToString();
                    objrs.Phone = dt.Rows[i]["Phone"].ToString();
                    objrs.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objrs.EmergencyMobile = dt.Rows[i]["EmergencyMobile"].ToString();
                    objrs.Address = dt.Rows[i]["Address"].ToString();
                    // A DBNull in any Convert.ToInt32 or Convert.ToDateTime column throws. The
                    // catch then returns the object with only the fields set before that column.
                    objrs.CountryID = Convert.ToInt32(dt.Rows[i]["CountryID"]);
                    objrs.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    objrs.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    objrs.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objrs.Website = dt.Rows[i]["Website"].ToString();
                    objrs.TagLine = dt.Rows[i]["TagLine"].ToString();
                    objrs.RegType = dt.Rows[i]["RegType"].ToString();
                    objrs.Authentication = dt.Rows[i]["Authentication"].ToString();
                    objrs.SoftwareName = dt.Rows[i]["SoftwareName"].ToString();
                    // Formatted with the same dd/MM/yyyy pattern that Save hands to ParseExact.
                    objrs.EstablishmentDate = Convert.ToDateTime(dt.Rows[i]["EstablishmentDate"]).ToString("dd/MM/yyyy");
                    objrs.FirmRegNo = dt.Rows[i]["FirmRegNo"].ToString();
                    objrs.PAN = dt.Rows[i]["PAN"].ToString();
                    objrs.TaxDeductionacno = dt.Rows[i]["TaxDeductionacno"].ToString();
                    objrs.contactPersonname = dt.Rows[i]["contactPersonname"].ToString();
                    objrs.Noofdaystodivide = Convert.ToInt32(dt.Rows[i]["Noofdaystodivide"]);
                    objrs.Minageofjoining = Convert.ToInt32(dt.Rows[i]["Minageofjoining"]);
                    objrs.Maxageofretirement = Convert.ToInt32(dt.Rows[i]["Maxageofretirement"]);
                    objrs.principalofficername = dt.Rows[i]["principalofficername"].ToString();
                    objrs.Designation = dt.Rows[i]["Designation"].ToString();
                    objrs.CompanyLogo = dt.Rows[i]["CompanyLogo"].ToString();
                }
                return objrs;
            }
            catch (Exception)
            {
                return objrs;
            }
        }

        /// <summary>
        /// Inserts or updates the profile through Pro_Company_CompanyDetail. A CompanyID of 0 asks
        /// for the P_Save right and any other value for P_Update. When the right is denied,
        /// MessageName is empty and MessageID is left untouched.
        /// </summary>
        [WebMethod]
        public static BO.MessageDetail Save(BO.CompanyInfoDetail obj)
        {
            BO.MessageDetail objrs = new BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Dashboard/CompanyDetail.aspx", obj.CompanyID == 0 ? "P_Save" : "P_Update"))
            {
                objrs.MessageName = "";
                return objrs;
            }

            try
            {
                Database.Common.ParameterList paraLst = new Database.Common.ParameterList();
                string spName = "Pro_Company_CompanyDetail";

                paraLst.Add(new Database.Common.SQLParameter("@CompanyID", obj.CompanyID));
                // @CompanyID is added first and marked InputOutput, so index 0 is where the
                // procedure's returned value is read after execution. Adding a parameter ahead of
                // it would move that read to the wrong parameter.
                paraLst[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paraLst.Add(new Database.Common.SQLParameter("@LicenseNo", obj.LicenseNo));
                paraLst.Add(new Database.Common.SQLParameter("@CompanyCode", obj.CompanyCode));
                paraLst.Add(new Database.Common.SQLParameter("@CompanyName", obj.CompanyName));
                paraLst.Add(new Database.Common.SQLParameter("@OwnerName", obj.OwnerName));
                paraLst.Add(new Database.Common.SQLParameter("@Degree", obj.Degree));
                paraLst.Add(new Database.Common.SQLParameter("@Phone", obj.Phone));
                paraLst.Add(new Database.Common.SQLParameter("@Mobile", obj.Mobile));
                paraLst.Add(new Database.Common.SQLParameter("@EmergencyMobile", obj.EmergencyMobile));
                paraLst.Add(new Database.Common.SQLParameter("@Address", obj.Address));
                paraLst.Add(new Database.Common.SQLParameter("@CountryID", obj.CountryID));
                paraLst.Add(new Database.Common.SQLParameter("@StateID", obj.StateID));
                paraLst.Add(new Database.Common.SQLParameter("@CityID", obj.CityID));
                paraLst.Add(new Database.Common.SQLParameter("@EmailID", obj.EmailID));
                paraLst.Add(new Database.Common.SQLParameter("@Website", obj.Website));
                paraLst.Add(new Database.Common.SQLParameter("@TagLine", obj.TagLine));
                paraLst.Add(new Database.Common.SQLParameter("@RegType", obj.RegType));
                // Whatever Authentication the client posted is replaced by a key derived from
                // RegType before it is stored.
                obj.Authentication = SoftwareValidity.GetLicenceKey(obj.RegType);
                paraLst.Add(new Database.Common.SQLParameter("@Authentication", obj.Authentication));
                paraLst.Add(new Database.Common.SQLParameter("@SoftwareName", obj.SoftwareName));
                // ParseExact throws FormatException unless the string is exactly a two-digit day,
                // two-digit month and four-digit year separated by slashes. The catch then logs
                // the error and returns an empty MessageName, and nothing is saved.
                paraLst.Add(new Database.Common.SQLParameter("@EstablishmentDate", DateTime.ParseExact(obj.EstablishmentDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                paraLst.Add(new Database.Common.SQLParameter("@FirmRegNo", obj.FirmRegNo));
                paraLst.Add(new Database.Common.SQLParameter("@PAN", obj.PAN));
                paraLst.Add(new Database.Common.SQLParameter("@TaxDeductionacno", obj.TaxDeductionacno));
                paraLst.Add(new Database.Common.SQLParameter("@contactPersonname", obj.contactPersonname));
                paraLst.Add(new Database.Common.SQLParameter("@Noofdaystodivide", obj.Noofdaystodivide));
                paraLst.Add(new Database.Common.SQLParameter("@Minageofjoining", obj.Minageofjoining));
                paraLst.Add(new Database.Common.SQLParameter("@Maxageofretirement", obj.Maxageofretirement));
                paraLst.Add(new Database.Common.SQLParameter("@principalofficername", obj.principalofficername));
                paraLst.Add(new Database.Common.SQLParameter("@Designation", obj.Designation));
                // LoginID comes from the server-side login, not from the posted object.
                paraLst.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, paraLst, 0);
                // MessageID is whatever the procedure left in the InputOutput @CompanyID
                // parameter.
                objrs.MessageID = Convert.ToInt32(paraLst[0].ParameterValue);
                // The message is Modify Done whether the procedure inserted or updated.
                objrs.MessageName = "Modify Done";
                return objrs;
            }
            catch (Exception ex)
            {
                objrs.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objrs;
            }
        }

        /// <summary>
        /// For ddlstate, returns the active, non-deleted states with a choose entry whose StateID
        /// is 0; the Code argument is not read. Any other BindFor, a failed session or an error
        /// gives null. With three matching states the list has four items, with choose first.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                if (BindFor == "ddlstate")
                {
                    BO.StateDetailList objrs = new BO.StateDetailList();
                    string Query = @"select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        BO.StateDetail obj = new BO.StateDetail();
                        obj.StateName = dt.Rows[i]["State"].ToString();
                        obj.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                        objrs.Add(obj);
                    }
                    BO.StateDetail objlist = new BO.StateDetail();
                    objlist.StateID = 0;
                    objlist.StateName = "choose";
                    // Inserted after the loop at index 0, so the placeholder comes first whatever
                    // order the rows arrive in.
                    objrs.Insert(0, objlist);
                    return objrs;
                }
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns whatever message the Insert call reports through its out parameter. A null path
        /// is stored as an empty string.
        /// </summary>
        [WebMethod]
        public static object UpdateCompanyLogo(string logopath)
        {
            BO.MessageDetail objrs = new BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                string spName = "";
                // Single quotes are doubled so the path stays one SQL literal; for example,
                // a'b.png becomes a''b.png. The statement has no WHERE clause, so every row of
                // Company_CompanyDetail gets the same logo.
                VeltaVex.AlertMessage.Insert("update Company_CompanyDetail set CompanyLogo='" + (logopath ?? "").Replace("'", "''") + "'", out spName);
                objrs.MessageName = spName;
                return objrs;
            }
            catch (Exception ex)
            {
                objrs.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objrs;
            }
        }
    }
}
