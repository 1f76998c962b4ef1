/*
 * Code-behind for a page that lists, loads, saves and soft-deletes centre records and fills a
 * state drop-down, all through static web methods that client script calls after the page loads.
 * Page_Load first checks the session, then decodes the Navigation query value and looks up the
 * user's permission row. SetPermissionDetail copies that row's save, update, delete and print
 * flags into hidden fields for the client to read. Every web method returns null when
 * UserSession.CheckSession fails. Save and DeleteCentreByID also check rights on the server with
 * HasRight, so the hidden-field flags only shape the client side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;
using Database;
using DatabaseHelper = Database.DatabaseHelper;
using Database.Common;
using VeltaVex;
using AppCode.BO;
using System.Data;
using System.Data.SqlClient;
using System.Web.Services;
using Security.BusinessLogic.UserAccess;
using Security;
using QRCoder;
using System.Web.Configuration;
using System.Globalization;

namespace SelriNo.Navigation.RegistrationDetail
{
    public partial class Centreregistration : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits outside the try block, so a failed session check redirects to
            // Default.aspx before any query runs and is never turned into the AccessDenied
            // redirect below.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation parameter makes the ToString call throw. A value
                // Convert.ToInt16 cannot parse, or one outside the Int16 range, also throws. Each
                // of these ends in the catch, which sends the user to AccessDenied.
                int NavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtPermisson;
                // UserType 0 looks permissions up by the user's role; any other user type looks
                // them up by the user's own ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dtPermisson = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    dtPermisson = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());
                // If the lookup returns no row, SetPermissionDetail throws on Rows[0], and the
                // catch below treats that as denied access.
                SetPermissionDetail(dtPermisson);
            }
            catch (Exception)
            {
                // Every failure in the try lands here: a bad query string, a failed query or an
                // empty permission table.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first row is read, so if several permission rows match, the rest are ignored.
        /// The hidden fields receive the column values as text, for client script to enable or hide
        /// the matching actions.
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
            catch (Exception err)
            {
                GlobalMethods.WriteError("CR-SPD-Error : " + err.Message);
                // The exception is rethrown after logging so that Page_Load's catch still performs
                // the access-denied redirect.
                throw;
            }
        }
        /// <summary>
        /// Returns every row of View_CentreGridDetail. State, City and Area receive the raw ID
        /// values as strings, and EstablishmentDate uses the default ToString of the column value
        /// rather than the dd/MM/yyyy format of GetCentreByID. CentreType is not filled here.
        /// </summary>
        [WebMethod]
        public static CentreInfoDetailList GetCentreDetail()
        {
            // A null result means the session is invalid, which the client can tell apart from an
            // empty list when there are no centres.
            if (!UserSession.CheckSession()) return null;
            CentreInfoDetailList oList = new CentreInfoDetailList();
            try
            {
                string SearchQuery = "select * from View_CentreGridDetail with (nolock)";

                DataTable dtbl = VeltaVex.AlertMessage.FillDataTable(SearchQuery);
                // Convert.ToInt32, ToBoolean and ToDecimal throw on a DBNull column value. In that
                // case the catch returns the list with only the rows converted before the failing
                // one.
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    CentreInfoDetail obj = new CentreInfoDetail();
                    obj.CentreID = Convert.ToInt32(dtbl.Rows[i]["CentreID"]);
                    obj.Code = dtbl.Rows[i]["Code"].ToString();
                    obj.CentreName = dtbl.Rows[i]["CentreName"].ToString();
                    obj.Address = dtbl.Rows[i]["Address"].ToString();
                    obj.Phone = dtbl.Rows[i]["Phone"].ToString();
                    obj.Mobile = dtbl.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    obj.Timings = dtbl.Rows[i]["Timings"].ToString();
                    obj.IsAcPost = Convert.ToBoolean(dtbl.Rows[i]["IsAcPost"]);
                    obj.AcType = dtbl.Rows[i]["AcType"].ToString();
                    obj.AcValue = Convert.ToInt32(dtbl.Rows[i]["AcValue"]);
                    obj.IsBranch = Convert.ToBoolean(dtbl.Rows[i]["IsBranch"]);
                    obj.IsRateList = Convert.ToBoolean(dtbl.Rows[i]["IsRateList"]);
                    obj.CreditLimit = Convert.ToDecimal(dtbl.Rows[i]["CreditLimit"]);
                    obj.BalanceLimit = Convert.ToDecimal(dtbl.Rows[i]["BalanceLimit"]);
                    obj.ReportLimit = Convert.ToInt32(dtbl.Rows[i]["ReportLimit"]);
                    obj.IsCreditLimit = Convert.ToBoolean(dtbl.Rows[i]["IsCreditLimit"]);
                    obj.IsReportLimit = Convert.ToBoolean(dtbl.Rows[i]["IsReportLimit"]);
                    obj.AllowBalanceReport = Convert.ToBoolean(dtbl.Rows[i]["AllowBalanceReport"]);
                    obj.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    obj.IsMain = Convert.ToBoolean(dtbl.Rows[i]["IsMain"]);
                    obj.State = dtbl.Rows[i]["StateID"].ToString();
                    obj.City = dtbl.Rows[i]["CityID"].ToString();
                    obj.Area = dtbl.Rows[i]["AreaID"].ToString();
                    obj.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);

                    obj.EstablishmentDate = dtbl.Rows[i]["EstablishmentDate"].ToString();
                    obj.FirmRegNo = dtbl.Rows[i]["FirmRegNo"].ToString();
                    obj.PAN = dtbl.Rows[i]["PAN"].ToString();
                    obj.TaxDeductionacno = dtbl.Rows[i]["TaxDeductionacno"].ToString();
                    obj.contactPersonname = dtbl.Rows[i]["contactPersonname"].ToString();
                    obj.Noofdaystodivide = Convert.ToInt32(dtbl.Rows[i]["Noofdaystodivide"]);
                    obj.Minageofjoining = Convert.ToInt32(dtbl.Rows[i]["Minageofjoining"]);
                    obj.Maxageofretirement = Convert.ToInt32(dtbl.Rows[i]["Maxageofretirement"]);
                    obj.principalofficername = dtbl.Rows[i]["principalofficername"].ToString();
                    obj.Designation = dtbl.Rows[i]["Designation"].ToString();
                    obj.CounterType = dtbl.Rows[i]["CounterType"].ToString();
                    obj.StartCounter = dtbl.Rows[i]["StartCounter"].ToString();
                    oList.Add(obj);
                }
                return oList;
            }
            catch (Exception err)
            {
                GlobalMethods.WriteError("CR-GCD-Error : " + err.Message);
                return oList;
            }
        }
        /// <summary>
        /// Only the key "ddlstate" is handled; any other BindFor value, or an exception, returns
        /// null.
        /// </summary>
        [WebMethod]
        public static Object BindComboBox(string BindFor)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlstate")
                {
                    StateDetailList objList = new StateDetailList();
                    // Only states with Active=1 and Deleted=0 are offered.
                    string SearchQuery = "select * from Master_StateDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dtbl = VeltaVex.AlertMessage.FillDataTable(SearchQuery);
                    for (int i = 0; i < dtbl.Rows.Count; i++)
                    {
                        StateDetail obj = new StateDetail();
                        obj.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                        obj.StateName = dtbl.Rows[i]["State"].ToString();
                        objList.Add(obj);
                    }
                    StateDetail ob = new StateDetail();
                    ob.StateID = 0;
                    ob.StateName = "Choose";
                    // The placeholder is inserted after the loop, so it is always first whatever
                    // order the query returns. For example, three active states give four entries,
                    // with "Choose" at index 0 and StateID 0 meaning no selection.
                    objList.Insert(0, ob);
                    return objList;
                }
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("CR-BCB-Error : " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Fills one object with the matching centre. Unlike GetCentreDetail, it also sets
        /// CentreType and uses the numeric StateID, CityID and AreaID properties. The loop writes
        /// into the same object, so if several rows match, the last one wins. If none match, the
        /// freshly constructed object comes back unchanged.
        /// </summary>
        [WebMethod]
        public static CentreInfoDetail GetCentreByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            CentreInfoDetail obj = new CentreInfoDetail();
            try
            {

                string SearchQuery = "select * from View_CentreGridDetail with (nolock) where CentreID=" + ID.ToString();
                DataTable dtbl = VeltaVex.AlertMessage.FillDataTable(SearchQuery);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    obj.CentreID = Convert.ToInt32(dtbl.Rows[i]["CentreID"]);
                    obj.Code = dtbl.Rows[i]["Code"].ToString();
                    obj.CentreName = dtbl.Rows[i]["CentreName"].ToString();
                    obj.Address = dtbl.Rows[i]["Address"].ToString();
                    obj.Phone = dtbl.Rows[i]["Phone"].ToString();
                    obj.Mobile = dtbl.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    obj.Timings = dtbl.Rows[i]["Timings"].ToString();
                    obj.CentreType = dtbl.Rows[i]["CentreType"].ToString();
                    obj.IsAcPost = Convert.ToBoolean(dtbl.Rows[i]["IsAcPost"]);
                    obj.AcType = dtbl.Rows[i]["AcType"].ToString();
                    obj.AcValue = Convert.ToInt32(dtbl.Rows[i]["AcValue"]);
                    obj.IsBranch = Convert.ToBoolean(dtbl.Rows[i]["IsBranch"]);
                    obj.IsRateList = Convert.ToBoolean(dtbl.Rows[i]["IsRateList"]);
                    obj.CreditLimit = Convert.ToDecimal(dtbl.Rows[i]["CreditLimit"]);
                    obj.BalanceLimit = Convert.ToDecimal(dtbl.Rows[i]["BalanceLimit"]);
                    obj.ReportLimit = Convert.ToInt32(dtbl.Rows[i]["ReportLimit"]);
                    obj.IsCreditLimit = Convert.ToBoolean(dtbl.Rows[i]["IsCreditLimit"]);
                    obj.IsReportLimit = Convert.ToBoolean(dtbl.Rows[i]["IsReportLimit"]);
                    obj.AllowBalanceReport = Convert.ToBoolean(dtbl.Rows[i]["AllowBalanceReport"]);
                    obj.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    obj.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                    obj.CityID = Convert.ToInt32(dtbl.Rows[i]["CityID"]);
                    obj.AreaID = Convert.ToInt32(dtbl.Rows[i]["AreaID"]);
                    obj.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);

                    // A stored date of 7 March 2015 becomes "07/03/2015", the exact format Save
                    // parses, so a loaded record can be saved back unchanged. A DBNull date throws
                    // here, and the catch then returns the object filled only up to this field.
                    obj.EstablishmentDate = Convert.ToDateTime(dtbl.Rows[i]["EstablishmentDate"]).ToString("dd/MM/yyyy");
                    obj.FirmRegNo = dtbl.Rows[i]["FirmRegNo"].ToString();
                    obj.PAN = dtbl.Rows[i]["PAN"].ToString();
                    obj.TaxDeductionacno = dtbl.Rows[i]["TaxDeductionacno"].ToString();
                    obj.contactPersonname = dtbl.Rows[i]["contactPersonname"].ToString();
                    obj.Noofdaystodivide = Convert.ToInt32(dtbl.Rows[i]["Noofdaystodivide"]);
                    obj.Minageofjoining = Convert.ToInt32(dtbl.Rows[i]["Minageofjoining"]);
                    obj.Maxageofretirement = Convert.ToInt32(dtbl.Rows[i]["Maxageofretirement"]);
                    obj.principalofficername = dtbl.Rows[i]["principalofficername"].ToString();
                    obj.Designation = dtbl.Rows[i]["Designation"].ToString();
                    obj.CounterType = dtbl.Rows[i]["CounterType"].ToString();
                    obj.StartCounter = dtbl.Rows[i]["StartCounter"].ToString();
                }
                return obj;
            }
            catch (Exception err)
            {
                GlobalMethods.WriteError("CR-GCBID-Error : " + err.Message);
                return obj;
            }
        }
        /// <summary>
        /// A CentreID of 0 means insert and needs P_Save; any other value means update and needs
        /// P_Update. When the right is missing, MessageName is empty and MessageID is left as
        /// constructed. An exception also yields an empty MessageName.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(CentreInfoDetail obj)
        {
            MessageDetail objMessageDetail = new MessageDetail();
            if (!UserSession.CheckSession()) return null;
            if (!UserSession.HasRight("Navigation/RegistrationDetail/Centreregistration.aspx", obj.CentreID == 0 ? "P_Save" : "P_Update"))
            {
                objMessageDetail.MessageName = "";
                return objMessageDetail;
            }
            try
            {
                ParameterList oList = new ParameterList();
                string proc = "Pro_Master_CentreDetail";
                oList.Add(new SQLParameter("@CentreID", obj.CentreID));
                // @CentreID is both sent and read back after execution through oList[0], so it
                // must stay the first parameter added.
                oList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                oList.Add(new SQLParameter("@Code", obj.Code));
                oList.Add(new SQLParameter("@CentreName", obj.CentreName));
                oList.Add(new SQLParameter("@Address", obj.Address));
                oList.Add(new SQLParameter("@Phone", obj.Phone));
                oList.Add(new SQLParameter("@Mobile", obj.Mobile));
                oList.Add(new SQLParameter("@EmailID", obj.EmailID));
                oList.Add(new SQLParameter("@Timings", obj.Timings));
                oList.Add(new SQLParameter("@IsAcPost", obj.IsAcPost));
                oList.Add(new SQLParameter("@AcType", obj.AcType));
                oList.Add(new SQLParameter("@AcValue", obj.AcValue));
                oList.Add(new SQLParameter("@IsBranch", obj.IsBranch));
                oList.Add(new SQLParameter("@IsRateList", obj.IsRateList));
                oList.Add(new SQLParameter("@CreditLimit", obj.CreditLimit));
                oList.Add(new SQLParameter("@BalanceLimit", obj.BalanceLimit));
                oList.Add(new SQLParameter("@ReportLimit", obj.ReportLimit));
                oList.Add(new SQLParameter("@IsCreditLimit", obj.IsCreditLimit));
                oList.Add(new SQLParameter("@IsReportLimit", obj.IsReportLimit));
                oList.Add(new SQLParameter("@AllowBalanceReport", obj.AllowBalanceReport));
                bool IsMain = false;
                // The client's IsMain value is passed on only when an active MCENTRE setting
                // exists. The filter already requires Active, so finding any such setting leaves
                // IsMain true. With no such setting, @IsMain is sent as 0 even when obj.IsMain is
                // true.
                IEnumerable<SettingInfo> cs = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "MCENTRE" && o.Active == true);
                foreach (var e in cs)
                {
                    IsMain = e.Active;
                }
                if (!IsMain) oList.Add(new SQLParameter("@IsMain", 0));
                else oList.Add(new SQLParameter("@IsMain", obj.IsMain));
                oList.Add(new SQLParameter("@CentreType", obj.CentreType));
                oList.Add(new SQLParameter("@Active", obj.Active));
                oList.Add(new SQLParameter("@StateID", obj.StateID));
                oList.Add(new SQLParameter("@CityID", obj.CityID));
                oList.Add(new SQLParameter("@AreaID", obj.AreaID));

                // The date must arrive as dd/MM/yyyy; "07/03/2015" parses to 7 March 2015 under
                // the invariant culture. A null or differently formatted string throws, so Save
                // returns an empty MessageName without calling the procedure.
                oList.Add(new SQLParameter("@EstablishmentDate", DateTime.ParseExact(obj.EstablishmentDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                oList.Add(new SQLParameter("@FirmRegNo", obj.FirmRegNo));
                oList.Add(new SQLParameter("@PAN", obj.PAN));
                oList.Add(new SQLParameter("@TaxDeductionacno", obj.TaxDeductionacno));
                oList.Add(new SQLParameter("@contactPersonname", obj.contactPersonname));
                oList.Add(new SQLParameter("@Noofdaystodivide", obj.Noofdaystodivide));
                oList.Add(new SQLParameter("@Minageofjoining", obj.Minageofjoining));
                oList.Add(new SQLParameter("@Maxageofretirement", obj.Maxageofretirement));
                oList.Add(new SQLParameter("@principalofficername", obj.principalofficername));
                oList.Add(new SQLParameter("@Designation", obj.Designation));
                oList.Add(new SQLParameter("@CounterType", obj.CounterType));
                oList.Add(new SQLParameter("@StartCounter", obj.StartCounter));






                // The login ID comes from the server-side session user, not from the client's
                // object.
                oList.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                // The action code follows the same CentreID test as the rights check above, so an
                // insert is always checked against P_Save and an update against P_Update.
                if (obj.CentreID == 0)
                    oList.Add(new SQLParameter("@Action", "I"));
                else
                    oList.Add(new SQLParameter("@Action", "U"));
                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proc, oList, 0);
                // Whatever the procedure wrote to the InputOutput @CentreID parameter is converted
                // to an integer and returned as MessageID.
                objMessageDetail.MessageID = Convert.ToInt32(oList[0].ParameterValue);
                if (obj.CentreID == 0) objMessageDetail.MessageName = "Save Done";
                else objMessageDetail.MessageName = "Modify Done";
                return objMessageDetail;
            }
            catch (Exception err)
            {
                objMessageDetail.MessageName = "";
                GlobalMethods.WriteError("CR-SA-Error : " + err.Message);
                return objMessageDetail;
            }
        }
        /// <summary>
        /// Returns "OK" when any non-deleted centre already uses the code, and an empty string when
        /// none does or when the query fails. A null code is searched as an empty string.
        /// </summary>
        [WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                // Single quotes are doubled so the code stays inside the SQL string literal;
                // O'Neil is searched as O''Neil.
                string dtbl = VeltaVex.AlertMessage.Get_details("select count(*) from Company_CentreDetail with (nolock) where Code='" + (Code ?? "").Replace("'", "''") + "' and Deleted=0");
                // Get_details hands the count back as text, so the test compares against the
                // string "0".
                if (dtbl == "0") return "";
                return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Soft-deletes a centre by setting Deleted=1 and recording the modification time and user;
        /// the row itself stays. Because CodeExist counts only Deleted=0 rows, a deleted centre's
        /// code reads as free again.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteCentreByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            MessageDetail objMessageDetail = new MessageDetail();
            try
            {
                // Here the rights check runs inside the try, so an exception from HasRight returns
                // "Software Error" rather than propagating.
                if (!UserSession.HasRight("Navigation/RegistrationDetail/Centreregistration.aspx", "P_Delete"))
                {
                    objMessageDetail.MessageID = 0;
                    objMessageDetail.MessageName = "Access Denied";
                    return objMessageDetail;
                }
                string sts = "";
                // The status string returned through sts is not examined. MessageID 1 is reported
                // whenever this call does not throw, including when no row has the given ID.
                VeltaVex.AlertMessage.Insert("update Company_CentreDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where CentreID=" + ID.ToString(), out sts);
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageName = "Work Done";
                return objMessageDetail;
            }
            catch (Exception err)
            {
                // Both failure results carry MessageID 0, so the client tells "Software Error"
                // from "Access Denied" only by MessageName.
                objMessageDetail.MessageID = 0;
                objMessageDetail.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + err.Message);
                return objMessageDetail;
            }
        }
    }
}
