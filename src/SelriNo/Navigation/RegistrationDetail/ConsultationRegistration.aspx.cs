/*
 * Serves a consultant (doctor) registration page: the page load checks the session, reads the
 * caller's save, update, delete and print permissions for the navigation entry, and writes them
 * into hidden fields for the client script. Static web methods then handle the AJAX calls: list or
 * fetch consultants, fill drop-downs, save or soft-delete a consultant, check code uniqueness and
 * update the signature path. Compliment rates are edited through session state, so the calls must
 * run in order: GetDoctorComplimentDetail stores the list, ChangeCode edits it in place, and
 * SaveCompliment writes it back and clears it. Page_Load also clears that session entry, so no
 * earlier list survives a fresh visit.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Script.Services;
using VeltaVex;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Database;
using Database.Common;
using Common;
using Security;
using AppCode.BO;
using Database.DatabaseHelper;
using Security.BusinessLogic.UserAccess;
namespace SelriNo.Navigation.RegistrationDetail
{
  /// <summary>
  /// Code-behind whose web methods are static, so they share nothing with the page instance; only
  /// the session and the logged-in user's global properties carry state between calls.
  /// </summary>
  public class ConsultationRegistration : System.Web.UI.Page
    {
        #region PageEvents

        /// <summary>
        /// Runs on every request; permissions are loaded into the hidden fields before the
        /// compliment session entry is reset.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs outside the try, so the redirect for a missing session is never turned
            // into the access-denied redirect below.
            if (!GlobalProperties.SessionView()) // is user logined
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                #region set permission on buttons
                // A missing Navigation query value raises a null reference, and a decoded value
                // that is not a number or does not fit in 16 bits throws. Either way the catch
                // sends the user to the access-denied anchor.
                int navID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                DataTable navigationAuthority;

                // UserType 0 looks up permissions by the user's role. Any other type looks them up
                // by the individual user ID. Both queries read the same view filtered to this
                // navigation entry.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString() + "");

                // If the lookup returned no row, this call throws, so the session reset below is
                // skipped and the catch redirects.
                SetPermissionDetail(navigationAuthority);
                #endregion
                // Clears any compliment list left from an earlier visit, so ChangeCode and
                // SaveCompliment only ever work on a list fetched during this page's life.
                HttpContext.Current.Session["DoctorCompliment"] = null;
            }
            catch (Exception ex)
            {
                // Every failure in the try block ends here, whether a bad query string, a failed
                // query or a missing permission row; the user is sent to the default page's
                // access-denied anchor.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the four permission columns of the first row into hidden fields so client script
        /// can enable or hide buttons. Rows after the first are ignored.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // An empty table throws an index error on this first access. It is logged and
                // rethrown so Page_Load can redirect instead of showing a page with blank
                // permissions.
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
        #region Methods

        /// <summary>
        /// Doubles each apostrophe so the value can sit inside a single-quoted SQL literal without
        /// ending it early; for example O'Neil becomes O''Neil. Null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns every row of the consultant grid view as a list. A session failure gives null
        /// instead of an empty list.
        /// </summary>
        [WebMethod]
        public static ConsutantDetailList GetConsultantDetail()
        {
            if (!UserSession.CheckSession())
                return null;
            ConsutantDetailList list = new ConsutantDetailList();
            // A null value in any column sent through Convert.ToInt32 or Convert.ToBoolean throws.
            // The catch then returns the items mapped before the failing row, so the caller may
            // get a partial list with no error sign.
            try
            {
                string query = "select * from View_GridConsultantDetail with (nolock)";
                DataTable myDataTable = AlertMessage.FillDataTable(query);
                for (int i = 0; i < myDataTable.Rows.Count; i++)
                {
                    ConsutantDetail item = new ConsutantDetail();
                    item.DoctorID = Convert.ToInt32(myDataTable.Rows[i]["DoctorID"]);
                    item.DoctorCode = myDataTable.Rows[i]["DoctorCode"].ToString();
                    item.DoctorName = myDataTable.Rows[i]["DoctorName"].ToString();
                    item.DepartmentID = Convert.ToInt32(myDataTable.Rows[i]["DepartmentID"]);
                    item.DoctorTypeID = Convert.ToInt32(myDataTable.Rows[i]["DoctorTypeID"]);
                    item.CentreID = Convert.ToInt32(myDataTable.Rows[i]["CentreID"]);
                    item.Qualification = myDataTable.Rows[i]["Qualification"].ToString();
                    item.SpecializationID = myDataTable.Rows[i]["SpecializationID"].ToString();
                    item.ClinicPhone = myDataTable.Rows[i]["ClinicPhone"].ToString();
                    item.Mobile = myDataTable.Rows[i]["Mobile"].ToString();
                    item.ResidensePhone = myDataTable.Rows[i]["ResidensePhone"].ToString();
                    item.LicenseNo = myDataTable.Rows[i]["LicenseNo"].ToString();
                    item.Address = myDataTable.Rows[i]["Address"].ToString();
                    item.EmailID = myDataTable.Rows[i]["EmailID"].ToString();
                    item.IsOTDoctor = Convert.ToBoolean(myDataTable.Rows[i]["IsOTDoctor"]);
                    item.IsOPD = Convert.ToBoolean(myDataTable.Rows[i]["IsOPD"]);
                    item.IsIPD = Convert.ToBoolean(myDataTable.Rows[i]["IsIPD"]);
                    item.ValidityDays = Convert.ToInt32(myDataTable.Rows[i]["ValidityDays"]);
                    item.NoVisit = Convert.ToInt32(myDataTable.Rows[i]["NoVisit"]);
                    item.OPDRoomId = Convert.ToInt32(myDataTable.Rows[i]["OPDRoomId"]);
                    item.OPDLimit = Convert.ToInt32(myDataTable.Rows[i]["OPDLimit"]);
                    item.IPDShowOnBill = Convert.ToBoolean(myDataTable.Rows[i]["IPDShowOnBill"]);
                    item.Photo = myDataTable.Rows[i]["Photo"].ToString();
                    item.IsAllowSign = Convert.ToBoolean(myDataTable.Rows[i]["IsAllowSign"]);
                    item.SignPhoto = myDataTable.Rows[i]["SignPhoto"].ToString();
                    item.SMSMobileNo = myDataTable.Rows[i]["SMSMobileNo"].ToString();
                    item.Active = Convert.ToBoolean(myDataTable.Rows[i]["Active"]);
                    item.IsRateList = Convert.ToBoolean(myDataTable.Rows[i]["IsRateList"]);
                    // In this list method, state, city and area are copied as strings into State,
                    // City and Area. GetConsultantByID fills the integer StateID, CityID and
                    // AreaID instead.
                    item.State = myDataTable.Rows[i]["StateID"].ToString();
                    item.City = myDataTable.Rows[i]["CityID"].ToString();
                    item.Area = myDataTable.Rows[i]["AreaID"].ToString();
                    item.AccountPostType = Convert.ToInt32(myDataTable.Rows[i]["AccountPostType"]);
                    item.AccountPost = Convert.ToBoolean(myDataTable.Rows[i]["AccountPost"]);
                    list.Add(item);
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
        /// Chooses a lookup list by the client's control name and returns it as an object. Each
        /// list starts with a "Choose" entry whose ID is 0, so a 0 from the client means nothing
        /// was picked. An unknown BindFor, a lost session or any error returns null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                if (BindFor == "ddlstate")
                {
                    StateDetailList list = new StateDetailList();
                    string query = "select * from Master_StateDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable myDataTable = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < myDataTable.Rows.Count; i++)
                    {
                        StateDetail item = new StateDetail();
                        item.StateID = Convert.ToInt32(myDataTable.Rows[i]["StateID"]);
                        item.StateName = myDataTable.Rows[i]["State"].ToString();
                        list.Add(item);
                    }
                    StateDetail item1 = new StateDetail();
                    item1.StateID = 0;
                    item1.StateName = "Choose";
                    // Inserting at index 0 after the loop keeps the placeholder first whatever
                    // order the query returns.
                    list.Insert(0, item1);
                    return list;
                }
                if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList list = new CentreInfoDetailList();
                    // Limits centres to those the logged-in user holds a permission row for with
                    // Status 1, plus the usual active and not-deleted filter. A user with no such
                    // rows gets only the "Choose" entry.
                    string query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable myDataTable = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < myDataTable.Rows.Count; i++)
                    {
                        CentreInfoDetail item = new CentreInfoDetail();
                        item.CentreID = Convert.ToInt32(myDataTable.Rows[i]["CentreID"]);
                        item.CentreName = myDataTable.Rows[i]["CentreName"].ToString();
                        list.Add(item);
                    }
                    CentreInfoDetail item1 = new CentreInfoDetail();
                    item1.CentreID = 0;
                    item1.CentreName = "Choose";
                    list.Insert(0, item1);
                    return list;
                }
                if (BindFor == "ddldepartment")
                {
                    DepartmentInfoDetailList list = new DepartmentInfoDetailList();
                    string query = "select * from Master_DepartmentDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable myDataTable = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < myDataTable.Rows.Count; i++)
                    {
                        DepartmentInfoDetail item = new DepartmentInfoDetail();
                        item.DepartmentID = Convert.ToInt32(myDataTable.Rows[i]["DepartmentID"]);
                        item.DepartmentName = myDataTable.Rows[i]["DepartmentName"].ToString();
                        list.Add(item);
                    }
                    DepartmentInfoDetail item1 = new DepartmentInfoDetail();
                    item1.DepartmentID = 0;
                    item1.DepartmentName = "Choose";
                    list.Insert(0, item1);
                    return list;
                }
                if (BindFor == "ddlconsultanttype")
                {
                    HeadDetailList list = new HeadDetailList();
                    string query = "select * from View_HeadDetail with (nolock) where HeadCode='CT'";
                    DataTable myDataTable = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < myDataTable.Rows.Count; i++)
                    {
                        HeadDetail item = new HeadDetail();
                        item.HeadDetailID = Convert.ToInt32(myDataTable.Rows[i]["HeadDetailID"]);
                        item.HeadDetailName = myDataTable.Rows[i]["HeadDetailName"].ToString();
                        list.Add(item);
                    }
                    HeadDetail item1 = new HeadDetail();
                    item1.HeadDetailID = 0;
                    item1.HeadDetailName = "Choose";
                    list.Insert(0, item1);
                    return list;
                }
                if (BindFor == "ddlspecialization")
                {
                    HeadDetailList list = new HeadDetailList();
                    string query = "select * from View_HeadDetail with (nolock) where HeadCode='CS'";
                    DataTable myDataTable = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < myDataTable.Rows.Count; i++)
                    {
                        HeadDetail item = new HeadDetail();
                        item.HeadDetailID = Convert.ToInt32(myDataTable.Rows[i]["HeadDetailID"]);
                        item.HeadDetailName = myDataTable.Rows[i]["HeadDetailName"].ToString();
                        list.Add(item);
                    }
                    HeadDetail item1 = new HeadDetail();
                    item1.HeadDetailID = 0;
                    item1.HeadDetailName = "Choose";
                    list.Insert(0, item1);
                    return list;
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
        /// Loads one consultant for the edit form. If no row matches the ID, the new object comes
        /// back with all properties at their defaults.
        /// </summary>
        [WebMethod]
        public static ConsutantDetail GetConsultantByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            ConsutantDetail item = new ConsutantDetail();
            try
            {
                string query = "select * from View_GridConsultantDetail with (nolock) where DoctorID=" + ID + "";
                DataTable myDataTable = AlertMessage.FillDataTable(query);
                // Every row overwrites the same object, so if the view returns several rows for
                // one DoctorID, the last row's values are returned.
                for (int i = 0; i < myDataTable.Rows.Count; i++)
                {
                    item.DoctorID = Convert.ToInt32(myDataTable.Rows[i]["DoctorID"]);
                    item.DoctorCode = myDataTable.Rows[i]["DoctorCode"].ToString();
                    item.DoctorName = myDataTable.Rows[i]["DoctorName"].ToString();
                    item.DepartmentID = Convert.ToInt32(myDataTable.Rows[i]["DepartmentID"]);
                    item.DoctorTypeID = Convert.ToInt32(myDataTable.Rows[i]["DoctorTypeID"]);
                    item.CentreID = Convert.ToInt32(myDataTable.Rows[i]["CentreID"]);
                    item.Qualification = myDataTable.Rows[i]["Qualification"].ToString();
                    item.SpecializationID = myDataTable.Rows[i]["SpecializationID"].ToString();
                    item.ClinicPhone = myDataTable.Rows[i]["ClinicPhone"].ToString();
                    item.Mobile = myDataTable.Rows[i]["Mobile"].ToString();
                    item.ResidensePhone = myDataTable.Rows[i]["ResidensePhone"].ToString();
                    item.LicenseNo = myDataTable.Rows[i]["LicenseNo"].ToString();
                    item.Address = myDataTable.Rows[i]["Address"].ToString();
                    item.EmailID = myDataTable.Rows[i]["EmailID"].ToString();
                    item.IsOTDoctor = Convert.ToBoolean(myDataTable.Rows[i]["IsOTDoctor"]);
                    item.IsOPD = Convert.ToBoolean(myDataTable.Rows[i]["IsOPD"]);
                    item.IsIPD = Convert.ToBoolean(myDataTable.Rows[i]["IsIPD"]);
                    item.ValidityDays = Convert.ToInt32(myDataTable.Rows[i]["ValidityDays"]);
                    item.NoVisit = Convert.ToInt32(myDataTable.Rows[i]["NoVisit"]);
                    item.OPDRoomId = Convert.ToInt32(myDataTable.Rows[i]["OPDRoomId"]);
                    item.OPDLimit = Convert.ToInt32(myDataTable.Rows[i]["OPDLimit"]);
                    item.IPDShowOnBill = Convert.ToBoolean(myDataTable.Rows[i]["IPDShowOnBill"]);
                    item.Photo = myDataTable.Rows[i]["Photo"].ToString();
                    item.IsAllowSign = Convert.ToBoolean(myDataTable.Rows[i]["IsAllowSign"]);
                    item.SignPhoto = myDataTable.Rows[i]["SignPhoto"].ToString();
                    item.SMSMobileNo = myDataTable.Rows[i]["SMSMobileNo"].ToString();
                    item.Active = Convert.ToBoolean(myDataTable.Rows[i]["Active"]);
                    item.StateID = Convert.ToInt32(myDataTable.Rows[i]["StateID"]);
                    item.CityID = Convert.ToInt32(myDataTable.Rows[i]["CityID"]);
                    item.AreaID = Convert.ToInt32(myDataTable.Rows[i]["AreaID"]);
                    item.Active = Convert.ToBoolean(myDataTable.Rows[i]["Active"]);
                    item.IsRateList = Convert.ToBoolean(myDataTable.Rows[i]["IsRateList"]);
                    item.AccountPostType = Convert.ToInt32(myDataTable.Rows[i]["AccountPostType"]);
                    item.AccountPost = Convert.ToBoolean(myDataTable.Rows[i]["AccountPost"]);
                }
                // On a mapping error the catch returns the object as filled so far, mixing loaded
                // and default values.
                return item;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return item;
            }
        }
        /// <summary>
        /// Soft-deletes a consultant by setting its Deleted flag rather than removing the row.
        /// Other queries here filter on Deleted=0, so such a doctor's code no longer counts in
        /// CodeExist.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteConsultantByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;

            MessageDetail item = new MessageDetail();
            try
            {
                string MachineName = "";
                // The delete right is checked again on the server, not just read from the hidden
                // field. A denial returns MessageID 0 with "Access Denied" and the update never
                // runs.
                if (!UserSession.HasRight("Navigation/RegistrationDetail/ConsultationRegistration.aspx", "P_Delete"))
                {
                    item.MessageID = 0;
                    item.MessageName = "Access Denied";
                    return item;
                }
                string strUpdateCentre = "update Doctor_DoctorDetail set Deleted=1 where DoctorID=" + ID + "";
                // The out machine name is not used by this method. Success is reported as
                // MessageID 1, and any exception as MessageID 0 with "Software Error".
                AlertMessage.Insert(strUpdateCentre, out MachineName);
                item.MessageID = 1;
                item.MessageName = "Delete Done";
                return item;
            }
            catch (Exception ex)
            {
                item.MessageID = 0;
                item.MessageName = "Software Error";
                GlobalMethods.WriteError(ex.Message);
                return item;
            }
        }

        /// <summary>
        /// Inserts a consultant when DoctorID is 0 and updates one otherwise, through a single
        /// stored procedure. The right checked matches the action: P_Save for an insert, P_Update
        /// for an update.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(ConsutantDetail obj)
        {
            MessageDetail item = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            // A denial returns a message with an empty MessageName and no MessageID set here. The
            // client has to treat an empty name as failure, the same as the error path.
            if (!UserSession.HasRight("Navigation/RegistrationDetail/ConsultationRegistration.aspx", obj.DoctorID == 0 ? "P_Save" : "P_Update"))
            {
                item.MessageName = "";
                return item;
            }
            try
            {
                ParameterList MyList = new ParameterList();
                string sp_name = "Pro_Master_ConsultantDetail";
                MyList.Add(new SQLParameter("@DoctorID", obj.DoctorID));
                MyList[0].ParameterDirection = ParameterDirection.InputOutput;
                MyList.Add(new SQLParameter("@DoctorCode", obj.DoctorCode));
                MyList.Add(new SQLParameter("@DoctorName", obj.DoctorName));
                MyList.Add(new SQLParameter("@DepartmentID", obj.DepartmentID));
                MyList.Add(new SQLParameter("@DoctorTypeID", obj.DoctorTypeID));
                MyList.Add(new SQLParameter("@CentreID", obj.CentreID));
                MyList.Add(new SQLParameter("@Qualification", obj.Qualification));
                MyList.Add(new SQLParameter("@SpecializationID", obj.SpecializationID));
                MyList.Add(new SQLParameter("@ClinicPhone", obj.ClinicPhone));
                MyList.Add(new SQLParameter("@Mobile", obj.Mobile));
                MyList.Add(new SQLParameter("@ResidensePhone", obj.ResidensePhone));
                MyList.Add(new SQLParameter("@LicenseNo", obj.LicenseNo));
                MyList.Add(new SQLParameter("@Address", obj.Address));
                MyList.Add(new SQLParameter("@EmailID", obj.EmailID));
                MyList.Add(new SQLParameter("@IsOTDoctor", obj.IsOTDoctor));
                MyList.Add(new SQLParameter("@IsOPD", obj.IsOPD));
                MyList.Add(new SQLParameter("@IsIPD", obj.IsIPD));
                MyList.Add(new SQLParameter("@ValidityDays", obj.ValidityDays));
                MyList.Add(new SQLParameter("@NoVisit", obj.NoVisit));
                MyList.Add(new SQLParameter("@OPDRoomId", obj.OPDRoomId));
                MyList.Add(new SQLParameter("@OPDLimit", obj.OPDLimit));
                MyList.Add(new SQLParameter("@IPDShowOnBill", obj.IPDShowOnBill));
                MyList.Add(new SQLParameter("@Photo", obj.Photo));
                MyList.Add(new SQLParameter("@IsAllowSign", obj.IsAllowSign));
                MyList.Add(new SQLParameter("@SignPhoto", obj.SignPhoto));
                MyList.Add(new SQLParameter("@SMSMobileNo", obj.SMSMobileNo));
                MyList.Add(new SQLParameter("@Active", obj.Active));
                MyList.Add(new SQLParameter("@StateID", obj.StateID));
                MyList.Add(new SQLParameter("@CityID", obj.CityID));
                MyList.Add(new SQLParameter("@AreaID", obj.AreaID));
                MyList.Add(new SQLParameter("@IsRateList", obj.IsRateList));
                // The audit login comes from the server-side user, not from the posted object.
                MyList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                MyList.Add(new SQLParameter("@AccountPost", obj.AccountPost));
                MyList.Add(new SQLParameter("@AccountPostType", obj.AccountPostType));

                if (obj.DoctorID == 0)
                    MyList.Add(new SQLParameter("@Action", "I"));
                else
                    MyList.Add(new SQLParameter("@Action", "U"));

                ExecuteQuery.ExecuteNonQuery(sp_name, MyList, 0);
                // MessageID takes whatever the procedure leaves in @DoctorID. For a new doctor, a
                // caller can use it in place of the 0 it sent.
                item.MessageID = Convert.ToInt32(MyList[0].ParameterValue);
                if (obj.DoctorID == 0)
                    item.MessageName = "Save Done";
                else
                    item.MessageName = "Modify Done";
                return item;
            }
            catch (Exception ex)
            {
                item.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return item;
            }
        }
        /// <summary>
        /// Stores a signature image path for one doctor. The doctor ID arrives as a string and is
        /// compared as a quoted literal. Only the session is checked here; no HasRight check is
        /// made.
        /// </summary>
        [WebMethod]
        public static object UpdateDoctorSign(string logopath, string DoctorID)
        {
            MessageDetail item = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            try
            {
                string MachineName = "";
                // Both values pass through EscapeSql because they are placed inside quoted
                // literals in the statement text.
                AlertMessage.Insert("update Doctor_DoctorDetail set SignPhoto='" + EscapeSql(logopath) + "' where DoctorID='" + EscapeSql(DoctorID) + "'", out MachineName);
                // The machine name returned by Insert is passed back to the client as the message
                // text. On error the text is empty.
                item.MessageName = MachineName;
                return item;
            }
            catch (Exception ex)
            {
                item.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return item;
            }
        }
        /// <summary>
        /// Returns "OK" when a non-deleted doctor already uses the code and an empty string when
        /// none does. For example, count "2" gives "OK" and count "0" gives "".
        /// </summary>
        [WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // Apostrophes are doubled before the code is placed in the literal, so AB'1 is
                // searched as 'AB''1'.
                string count = AlertMessage.Get_details("select count(*) from Doctor_DoctorDetail with (nolock) where DoctorCode='" + EscapeSql(Code) + "' and Deleted=0");
                if (count == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                // An error also returns an empty string, so the caller cannot tell a failed check
                // from an unused code.
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Soft-deletes like DeleteConsultantByID, but also stamps MAT with the server's current
        /// time and MBY with the current user ID.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteConsultant(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            MessageDetail item = new MessageDetail();
            try
            {
                string MachineName = "";
                if (!UserSession.HasRight("Navigation/RegistrationDetail/ConsultationRegistration.aspx", "P_Delete"))
                {
                    item.MessageID = 0;
                    item.MessageName = "Access Denied";
                    return item;
                }
                AlertMessage.Insert("update Doctor_DoctorDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where DoctorID=" + ID + "", out MachineName);
                item.MessageID = 1;
                item.MessageName = "Work Done";
                return item;
            }
            catch (Exception ex)
            {
                // Unlike DeleteConsultantByID, the error path sets no message fields, so the
                // client gets a MessageDetail with whatever defaults it has.
                GlobalMethods.WriteError(ex.Message);
                return item;
            }
        }
        /// <summary>
        /// Loads the compliment rows for one doctor and stores that same list in session under
        /// DoctorCompliment. This is the list that ChangeCode edits by position and SaveCompliment
        /// writes back.
        /// </summary>
        [WebMethod]
        public static ConsutantComplimentDetailList GetDoctorComplimentDetail(int DoctorID)
        {
            if (!UserSession.CheckSession())
                return null;

            ConsutantComplimentDetailList list = new ConsutantComplimentDetailList();
            try
            {
                // The integer ID is quoted in the SQL text, and the server converts the comparison
                // to the column's type.
                string query = "select * from View_DoctorCompliment with (nolock) where DoctorID='" + DoctorID + "'";
                DataTable myDataTable = AlertMessage.FillDataTable(query);
                for (int i = 0; i < myDataTable.Rows.Count; i++)
                {
                    ConsutantComplimentDetail item = new ConsutantComplimentDetail();
                    item.DoctorID = Convert.ToInt32(myDataTable.Rows[i]["DoctorID"]);
                    item.GroupID = Convert.ToInt32(myDataTable.Rows[i]["GroupID"]);
                    item.DoctorCode = myDataTable.Rows[i]["DoctorCode"].ToString();
                    item.DoctorName = myDataTable.Rows[i]["DoctorName"].ToString();
                    item.GroupCode = myDataTable.Rows[i]["GroupCode"].ToString();
                    item.GroupName = myDataTable.Rows[i]["GroupName"].ToString();
                    item.IsPercentage = Convert.ToBoolean(myDataTable.Rows[i]["IsPercentage"]);
                    item.Percentage = Convert.ToDecimal(myDataTable.Rows[i]["ComplimentPercentage"]);
                    item.Rate = Convert.ToDecimal(myDataTable.Rows[i]["ComplimentRate"]);
                    list.Add(item);
                }
                // The session is only set after all rows map. On an exception the previous session
                // value stays while the partial list still goes back to the client.
                HttpContext.Current.Session["DoctorCompliment"] = list;
                return list;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return list;
            }
        }
        /// <summary>
        /// Edits one field of the session compliment list. The row is found by index alone, which
        /// is its position in the list last returned by GetDoctorComplimentDetail. Type names the
        /// field: IsPercentage, Percentage or Rate.
        /// </summary>
        [WebMethod]
        public static string ChangeCode(string Type, int DoctorID, int GroupID, string Value, int index)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // If no list is in session (not loaded yet, or cleared by Page_Load or
                // SaveCompliment), the index access throws and the method returns an empty string.
                ConsutantComplimentDetailList list = (ConsutantComplimentDetailList)HttpContext.Current.Session["DoctorCompliment"];
                if (Type == "IsPercentage")
                    list[index].IsPercentage = Convert.ToBoolean(Value);
                if (Type == "Percentage")
                    list[index].Percentage = Convert.ToDecimal(Value);
                if (Type == "Rate")
                    list[index].Rate = Convert.ToDecimal(Value);
                // An unknown Type changes nothing but still returns "OK". Re-storing the list
                // writes back the same object that was edited in place.
                HttpContext.Current.Session["DoctorCompliment"] = list;
                return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Writes every row of the session compliment list through Pro_Master_SaveCompliment. The
        /// queries are collected in one list and sent in a single ExecuteNonQuery call.
        /// </summary>
        [WebMethod]
        public static MessageDetail SaveCompliment()
        {
            if (!UserSession.CheckSession())
                return null;
            MessageDetail item = new MessageDetail();
            try
            {
                ConsutantComplimentDetailList list = (ConsutantComplimentDetailList)HttpContext.Current.Session["DoctorCompliment"];
                string MachineName = "";
                TransactionQueryList MyQueryList = new TransactionQueryList();
                // One query per row, each with action I, type Doctor, Active 1 and the current
                // user as login. An empty list builds no queries but still reports "Work Done".
                for (int i = 0; i < list.Count; i++)
                {
                    TransactionQuery MyQuery = new TransactionQuery();
                    MyQuery.ProcedureName = "Pro_Master_SaveCompliment";
                    MyQuery.SQLParameters.Add(new SQLParameter("@ComplimentID", list[i].ComplimentID));
                    MyQuery.SQLParameters.Add(new SQLParameter("@Type", "Doctor"));
                    MyQuery.SQLParameters.Add(new SQLParameter("@TypeID", list[i].DoctorID));
                    MyQuery.SQLParameters.Add(new SQLParameter("@GroupID", list[i].GroupID));
                    MyQuery.SQLParameters.Add(new SQLParameter("@ComplimentPercentage", list[i].Percentage));
                    MyQuery.SQLParameters.Add(new SQLParameter("@ComplimentRate", list[i].Rate));
                    MyQuery.SQLParameters.Add(new SQLParameter("@IsPercentage", list[i].IsPercentage));
                    MyQuery.SQLParameters.Add(new SQLParameter("@Active", 1));
                    MyQuery.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    MyQuery.SQLParameters.Add(new SQLParameter("@Action", "I"));
                    MyQueryList.Add(MyQuery);
                }
                // The session list is cleared only after this call returns. If it throws, the
                // edits stay in session and the save can be retried.
                ExecuteQuery.ExecuteNonQuery(MyQueryList);
                item.MessageID = 1;
                item.MessageName = "Work Done";
                // Clearing the list means a second SaveCompliment without a fresh
                // GetDoctorComplimentDetail fails on the null list and returns the unset message.
                HttpContext.Current.Session["DoctorCompliment"] = null;
                return item;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return item;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Hidden fields bound from the page markup. The four permission fields are filled in
        /// SetPermissionDetail; hdfconsultantid is not set by any code in this class.
        /// </summary>
        protected HiddenField hdfconsultantid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
    }
}
