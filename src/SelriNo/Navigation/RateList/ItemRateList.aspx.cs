/*
 * Serves a rate-list page where four per-test prices (normal, emergency, private and night) are
 * kept for a centre, doctor or TPA sponsor and a patient type. Page_Load checks the session,
 * decodes the navigation ID from the query string and copies the caller's save, update, delete and
 * print permission flags into hidden fields. The static web methods fill the dropdowns.
 * GetRateListDetail or GetTestList then loads rows into Session["RateList"], UpdateDetail edits
 * that session list, and SaveRateList or CopyRateList writes it to Rate_MasterRateList. A list
 * must therefore be loaded before any of those three is called, and each load replaces the
 * previous one.
 */
using AppCode.BO;
using Common;
using Database.Common;
using VeltaVex;
using Newtonsoft.Json;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace SelriNo.Navigation.RateList
{
    public class ItemRatelist : Page
    {
        protected HtmlGenericControl EditHeadTitle;
        protected HiddenField hdfitemratelistid;
        /// <summary>
        /// Holds the P_Save flag copied from the permission row in SetPermissionDetail and rendered
        /// with the page; hdfupdate, hdfprint and hdfdelete hold P_Update, P_Print and P_Delete the
        /// same way.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check sits outside the try, so an expired session goes to the
            // SessionExpired anchor rather than into the AccessDenied catch below.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx#SessionExpired"));
            try
            {
                // A missing Navigation parameter makes ToString throw, and a decoded number
                // outside the Int16 range makes Convert.ToInt16 throw OverflowException; both end
                // in the AccessDenied redirect.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt = new DataTable();
                // UserType 0 looks the permission row up by the user's RoleID; any other user type
                // looks it up by the individual UserID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);
                // When the view has no matching row, SetPermissionDetail throws on Rows[0], so the
                // user is sent to AccessDenied instead of getting the page with empty flags.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }
        /// <summary>
        /// Reads only the first row, so any further matching rows are ignored. An empty table
        /// throws IndexOutOfRangeException and a missing column throws ArgumentException; the catch
        /// rethrows either one to Page_Load.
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
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Wraps a string as a quoted SQL literal and doubles each embedded single quote, so a'b
        /// becomes 'a''b'; a null value is treated as an empty string.
        /// </summary>
        private static string SqlValue(string value)
        {
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }
        /// <summary>
        /// Returns the tests that can still be added to a rate list: active, non-deleted
        /// LabMaster_Test rows whose TestID is not yet an ItemID in Rate_MasterRateList for the
        /// same PatientTypeID, TYPEID and Type. An expired session, any BindFor other than
        /// ddlremaininvestigation, or a query error all yield null.
        /// </summary>
        [WebMethod]
        public static object BindInvestigation(string BindFor, string Code, int ID, int PatientTypeID)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                if (BindFor == "ddlremaininvestigation")
                {
                    HeadDetailList obj = new HeadDetailList();
                    // ID is matched against the TYPEID column and Code against the Type column of
                    // the existing rate rows.
                    string sqlqrycheck = "select * from LabMaster_Test with (nolock) where Deleted=0 and Active=1 and TestID Not In (select ItemID from Rate_MasterRateList with (nolock) where PatientTypeID='" + PatientTypeID + "' and TYPEID ='" + ID + "' and Type=" + SqlValue(Code) + ")";
                    DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                    for (int i = 0; i < dtCheck.Rows.Count; i++)
                    {
                        HeadDetail o = new HeadDetail();
                        o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["TestID"]);
                        // The display text joins code and name, so TestCode CBC with TestName
                        // Blood Count shows as "CBC | Blood Count".
                        o.HeadDetailName = dtCheck.Rows[i]["TestCode"].ToString() + " | " + dtCheck.Rows[i]["TestName"].ToString();
                        obj.Add(o);
                    }
                    HeadDetail hd = new HeadDetail();
                    hd.HeadDetailID = 0;
                    hd.HeadDetailName = "Choose";
                    // The placeholder with ID 0 is inserted at index 0 after the loop, so it heads
                    // the list even when no tests remain.
                    obj.Insert(0, hd);
                    return obj;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets null just as it does
                // for an unknown BindFor.
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Fills three dropdowns chosen by BindFor. ddlpatienttype lists View_HeadDetail entries
        /// under HeadCode PT, ddlto lists rate-list owners of the kind given by Code, and ddlfrom
        /// lists owners of that kind except the one whose ID is passed. Any other BindFor, an
        /// expired session or an exception returns null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code, int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                if (BindFor == "ddlpatienttype")
                {
                    HeadDetailList obj = new HeadDetailList();
                    string sqlqrycheck = "select * from View_HeadDetail with (nolock) where HeadCode='PT'";
                    DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                    for (int i = 0; i < dtCheck.Rows.Count; i++)
                    {
                        HeadDetail o = new HeadDetail();
                        o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["HeadDetailID"]);
                        o.HeadDetailName = dtCheck.Rows[i]["HeadDetailName"].ToString();
                        obj.Add(o);
                    }
                    HeadDetail hd = new HeadDetail();
                    hd.HeadDetailID = 0;
                    hd.HeadDetailName = "Choose";
                    obj.Insert(0, hd);
                    return obj;
                }
                else if (BindFor == "ddlto")
                {
                    HeadDetailList obj = new HeadDetailList();
                    // Code selects the owner table: "0" lists centres, "1" doctors and "2" TPA
                    // sponsors, each limited to isratelist=1, active and not deleted. Any other
                    // Code adds no rows, so the result holds only the Choose entry.
                    if (Code == "0")
                    {
                        string sqlqrycheck = "select * from Company_CentreDetail with (nolock) where isratelist=1 and Active=1 and Deleted=0";
                        DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                        for (int i = 0; i < dtCheck.Rows.Count; i++)
                        {
                            HeadDetail o = new HeadDetail();
                            o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["CentreID"]);
                            o.HeadDetailName = dtCheck.Rows[i]["CentreName"].ToString();
                            obj.Add(o);
                        }
                    }
                    else if (Code == "1")
                    {
                        string sqlqrycheck = "select * from Doctor_DoctorDetail with (nolock) where isratelist=1 and Active=1 and Deleted=0";
                        DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                        for (int i = 0; i < dtCheck.Rows.Count; i++)
                        {
                            HeadDetail o = new HeadDetail();
                            o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["DoctorID"]);
                            o.HeadDetailName = dtCheck.Rows[i]["DoctorName"].ToString();
                            obj.Add(o);
                        }
                    }
                    else if (Code == "2")
                    {
                        string sqlqrycheck = "select * from TPAMaster_TPADetail with (nolock) where isratelist=1 and Active=1 and Deleted=0";
                        DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                        for (int i = 0; i < dtCheck.Rows.Count; i++)
                        {
                            HeadDetail o = new HeadDetail();
                            o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["TPASponsorID"]);
                            o.HeadDetailName = dtCheck.Rows[i]["SponsorName"].ToString();
                            obj.Add(o);
                        }
                    }
                    HeadDetail hd = new HeadDetail();
                    hd.HeadDetailID = 0;
                    hd.HeadDetailName = "Choose";
                    obj.Insert(0, hd);
                    return obj;
                }
                else if (BindFor == "ddlfrom")
                {
                    HeadDetailList obj = new HeadDetailList();
                    // Unlike ddlto, the final else here covers every Code other than "0" and "2",
                    // so "1" and unknown codes alike list doctors.
                    if (Code == "0")
                    {
                        // The passed ID is left out of the list. For example, Code "0" with ID 5
                        // lists every rate-list centre except CentreID 5.
                        string sqlqrycheck = "select * from Company_CentreDetail with (nolock) where isratelist=1 and CentreID<>'" + ID + "' and Active=1 and Deleted=0";
                        DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                        for (int i = 0; i < dtCheck.Rows.Count; i++)
                        {
                            HeadDetail o = new HeadDetail();
                            o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["CentreID"]);
                            o.HeadDetailName = dtCheck.Rows[i]["CentreName"].ToString();
                            obj.Add(o);
                        }
                    }
                    else if (Code == "2")
                    {
                        string sqlqrycheck = "select * from TPAMaster_TPADetail with (nolock) where isratelist=1 and TPASponsorID<>'" + ID + "' and Active=1 and Deleted=0";
                        DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                        for (int i = 0; i < dtCheck.Rows.Count; i++)
                        {
                            HeadDetail o = new HeadDetail();
                            o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["TPASponsorID"]);
                            o.HeadDetailName = dtCheck.Rows[i]["SponsorName"].ToString();
                            obj.Add(o);
                        }
                    }
                    else
                    {
                        string sqlqrycheck = "select * from Doctor_DoctorDetail with (nolock) where isratelist=1 and DoctorID<>'" + ID + "' and Active=1 and Deleted=0";
                        DataTable dtCheck = AlertMessage.FillDataTable(sqlqrycheck);
                        for (int i = 0; i < dtCheck.Rows.Count; i++)
                        {
                            HeadDetail o = new HeadDetail();
                            o.HeadDetailID = Convert.ToInt32(dtCheck.Rows[i]["DoctorID"]);
                            o.HeadDetailName = dtCheck.Rows[i]["DoctorName"].ToString();
                            obj.Add(o);
                        }
                    }
                    HeadDetail hd = new HeadDetail();
                    hd.HeadDetailID = 0;
                    hd.HeadDetailName = "Choose";
                    obj.Insert(0, hd);
                    return obj;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Loads the saved rates for one owner (Type and TypeID) and one patient type from
        /// View_RatePanelDetail, and caches them in Session["RateList"]. UpdateDetail edits that
        /// cached list, and SaveRateList and CopyRateList read it.
        /// </summary>
        [WebMethod]
        public static RateListDetailList GetRateListDetail(int PatientTypeID, int Type, int TypeID)
        {
            if (!UserSession.CheckSession())
                return null;
            RateListDetailList rlist = new RateListDetailList();
            try
            {
                string sqlqry = "select * from View_RatePanelDetail with (nolock) where Type='" + Type + "' and TypeID='" + TypeID + "' and PatientTypeID='" + PatientTypeID + "'";
                DataTable dtdetail = AlertMessage.FillDataTable(sqlqry);
                for (int i = 0; i < dtdetail.Rows.Count; i++)
                {
                    RatePanelList obj = new RatePanelList();
                    obj.RateID = Convert.ToInt32(dtdetail.Rows[i]["RateID"]);
                    obj.TestID = Convert.ToInt32(dtdetail.Rows[i]["TestID"]);
                    obj.Type = Convert.ToInt32(dtdetail.Rows[i]["Type"]);
                    obj.TypeID = Convert.ToInt32(dtdetail.Rows[i]["TypeID"]);
                    obj.PatientTypeID = Convert.ToInt32(dtdetail.Rows[i]["PatientTypeID"]);
                    obj.Department = dtdetail.Rows[i]["DepartmentName"].ToString();
                    obj.Group = dtdetail.Rows[i]["GroupName"].ToString();
                    // Here the test name carries the code prefix, unlike GetTestList, which
                    // returns the bare TestName.
                    obj.TestName = dtdetail.Rows[i]["TestCode"].ToString() + " | " + dtdetail.Rows[i]["TestName"].ToString();
                    // Convert.ToDecimal throws InvalidCastException on a DBNull rate, which aborts
                    // the whole load through the catch below.
                    obj.NormalRate = Convert.ToDecimal(dtdetail.Rows[i]["NormalRate"]);
                    obj.EmergencyRate = Convert.ToDecimal(dtdetail.Rows[i]["EmergencyRate"]);
                    obj.PrivateRate = Convert.ToDecimal(dtdetail.Rows[i]["PrivateRate"]);
                    obj.NightRate = Convert.ToDecimal(dtdetail.Rows[i]["NightRate"]);
                    rlist.Add(obj);
                }
                // Replaces any earlier session list, including one edited through UpdateDetail but
                // not yet saved.
                HttpContext.Current.Session["RateList"] = rlist;
                return rlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Clearing the entry on failure means a following save or copy finds no list
                // instead of a stale one.
                HttpContext.Current.Session["RateList"] = null;
                return null;
            }
        }
        /// <summary>
        /// Works like GetRateListDetail but without filters, reading every row of
        /// View_MasterRatePanelDetail. It also replaces Session["RateList"], or clears it on
        /// failure.
        /// </summary>
        [WebMethod]
        public static RateListDetailList GetTestList()
        {
            if (!UserSession.CheckSession())
                return null;
            RateListDetailList rlist = new RateListDetailList();
            try
            {
                string sqlqry = "select * from View_MasterRatePanelDetail with (nolock) ";
                DataTable dtdetail = AlertMessage.FillDataTable(sqlqry);
                for (int i = 0; i < dtdetail.Rows.Count; i++)
                {
                    RatePanelList obj = new RatePanelList();
                    obj.RateID = Convert.ToInt32(dtdetail.Rows[i]["RateID"]);
                    obj.TestID = Convert.ToInt32(dtdetail.Rows[i]["TestID"]);
                    obj.Type = Convert.ToInt32(dtdetail.Rows[i]["Type"]);
                    obj.TypeID = Convert.ToInt32(dtdetail.Rows[i]["TypeID"]);
                    obj.PatientTypeID = Convert.ToInt32(dtdetail.Rows[i]["PatientTypeID"]);
                    obj.Department = dtdetail.Rows[i]["DepartmentName"].ToString();
                    obj.Group = dtdetail.Rows[i]["GroupName"].ToString();
                    obj.TestName = dtdetail.Rows[i]["TestName"].ToString();
                    obj.NormalRate = Convert.ToDecimal(dtdetail.Rows[i]["NormalRate"]);
                    obj.EmergencyRate = Convert.ToDecimal(dtdetail.Rows[i]["EmergencyRate"]);
                    obj.PrivateRate = Convert.ToDecimal(dtdetail.Rows[i]["PrivateRate"]);
                    obj.NightRate = Convert.ToDecimal(dtdetail.Rows[i]["NightRate"]);
                    rlist.Add(obj);
                }
                HttpContext.Current.Session["RateList"] = rlist;
                return rlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                HttpContext.Current.Session["RateList"] = null;
                return null;
            }
        }
        /// <summary>
        /// Changes one rate of one test in the session list and returns the whole list. A Field
        /// value that matches none of the four rate names leaves the list unchanged but still
        /// returns it.
        /// </summary>
        [WebMethod]
        public static object UpdateDetail(string Field, decimal Value, int Index, int TestID)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                RateListDetailList objdetail = (RateListDetailList)HttpContext.Current.Session["RateList"];
                // The Index argument is overwritten with the position of the first entry that has
                // this TestID. When nothing matches, FindIndex gives -1 and a matching Field then
                // throws on the indexer. A missing session list throws on FindIndex itself. Both
                // cases return null through the catch.
                Index = objdetail.FindIndex(ll => ll.TestID == TestID);
                if (Field == "NormalRate")
                    objdetail[Index].NormalRate = Value;
                if (Field == "EmergencyRate")
                    objdetail[Index].EmergencyRate = Value;
                if (Field == "PrivateRate")
                    objdetail[Index].PrivateRate = Value;
                if (Field == "NightRate")
                    objdetail[Index].NightRate = Value;
                HttpContext.Current.Session["RateList"] = objdetail;
                return objdetail;
            }
            catch (Exception)
            {
                // Unlike the other methods, this catch does not log the failure.
                return null;
            }
        }
        /// <summary>
        /// Also requires the P_Save right. Every session entry is written: entries with a RateID
        /// above 0 are updated in place by RateID, and the rest are inserted under the given Type,
        /// TypeID and PatientTypeID with Active '1'.
        /// </summary>
        [WebMethod]
        public static string SaveRateList(string Type, string TypeID, string PatientTypeID)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RateList/ItemRateList.aspx", "P_Save"))
                return null;
            try
            {
                string msg = "";
                RateListDetailList objdetail = (RateListDetailList)HttpContext.Current.Session["RateList"];
                // A missing session list throws here, and the catch rethrows it to the caller
                // instead of returning null.
                for (int i = 0; i < objdetail.Count; i++)
                {
                    if (objdetail[i].RateID > 0)
                        AlertMessage.Insert("update Rate_MasterRateList set EmergencyRate=" + objdetail[i].EmergencyRate.ToString() + ",NightRate=" + objdetail[i].NightRate.ToString() + ",PrivateRate=" + objdetail[i].PrivateRate.ToString() + ",NormalRate=" + objdetail[i].NormalRate.ToString() + " where RateID=" + objdetail[i].RateID.ToString(), out msg);
                    else
                        AlertMessage.Insert("insert into Rate_MasterRateList(Type,TypeID,PatientTypeID,ItemID,EmergencyRate,NightRate,PrivateRate,NormalRate,Active) values(" + SqlValue(Type) + "," + SqlValue(TypeID) + "," + SqlValue(PatientTypeID) + "," + objdetail[i].TestID.ToString() + "," + objdetail[i].EmergencyRate.ToString() + "," + objdetail[i].NightRate.ToString() + "," + objdetail[i].PrivateRate.ToString() + "," + objdetail[i].NormalRate.ToString() + ",'1')", out msg);
                }
                // msg is overwritten by each statement, so only the last statement's message comes
                // back; an empty list returns the initial empty msg because no statement runs.
                return msg;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Copies the loaded list onto a target owner and patient type, also gated on P_Save. All
        /// existing Rate_MasterRateList rows for the target are deleted first. Every session entry
        /// is then inserted for the target with its four rates, whatever its RateID.
        /// </summary>
        [WebMethod]
        public static string CopyRateList(string Type, string TypeID, string PatientTypeID)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RateList/ItemRateList.aspx", "P_Save"))
                return null;
            try
            {
                string msg = "";
                RateListDetailList objdetail = (RateListDetailList)HttpContext.Current.Session["RateList"];
                // The check comes before the delete, so a missing list leaves the target's
                // existing rows in place.
                if (objdetail == null)
                    throw new InvalidOperationException("Rate list is not loaded.");
                // Deleting first stops the copy from adding second rows for ItemIDs the target
                // already had.
                AlertMessage.Insert("Delete from Rate_MasterRateList where TypeID=" + SqlValue(TypeID) + " and  Type=" + SqlValue(Type) + " and PatientTypeID=" + SqlValue(PatientTypeID), out msg);
                for (int i = 0; i < objdetail.Count; i++)
                {
                    AlertMessage.Insert("insert into Rate_MasterRateList(Type,TypeID,PatientTypeID,ItemID,EmergencyRate,NightRate,PrivateRate,NormalRate,Active) values(" + SqlValue(Type) + "," + SqlValue(TypeID) + "," + SqlValue(PatientTypeID) + "," + objdetail[i].TestID.ToString() + "," + objdetail[i].EmergencyRate.ToString() + "," + objdetail[i].NightRate.ToString() + "," + objdetail[i].PrivateRate.ToString() + "," + objdetail[i].NormalRate.ToString() + ",'1')", out msg);
                }
                // As in SaveRateList, only the message of the last statement run is returned.
                return msg;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Adds one test to an owner's rate list with all four rates '0' and Active '1', gated on
        /// P_Save. The session list is not touched, so the new row only appears there after another
        /// GetRateListDetail call. From then on, BindInvestigation no longer offers that test for
        /// the same owner and patient type.
        /// </summary>
        [WebMethod]
        public static string AddNewInvestigation(int ItemID, string Type, string TypeID, string PatientTypeID)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RateList/ItemRateList.aspx", "P_Save"))
                return null;
            try
            {
                string msg = "";
                AlertMessage.Insert("insert into Rate_MasterRateList(Type,TypeID,PatientTypeID,ItemID,EmergencyRate,NightRate,PrivateRate,NormalRate,Active) values(" + SqlValue(Type) + "," + SqlValue(TypeID) + "," + SqlValue(PatientTypeID) + "," + ItemID.ToString() + ",'0','0','0','0','1')", out msg);
                return msg;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
