/*
 * Serves the user-registration page: Page_Load reads the current user's permission flags for the
 * requested navigation entry into four page controls, and static web methods answer the page's
 * script calls. The web methods list users, fill drop-downs, load one user or doctor record, save
 * a user or Fingure data through stored procedures, soft-delete a user, and check a joining date
 * against a configured minimum age. Most of them first check the session and return null when it
 * fails; Save, UpdateFingure and DeleteUser also check the matching permission for this page's
 * path before touching data. Errors are logged by message and mostly become empty, partial or null
 * results instead of exceptions.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using Security;
using System.Web.Configuration;
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using VeltaVex;


namespace SelriNo.Navigation.SoftwareInfo
{
    public partial class UserRegistration : Page
    {
        #region Security
        /// <summary>
        /// Runs on every request for the page; any failure while resolving permissions sends the
        /// user to the AccessDenied anchor instead of rendering the page.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect here sits outside the try block, so an expired session goes to the
            // SessionExpired anchor and the permission lookup below does not run.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#SessionExpired"));

            try
            {
                // The Navigation query value is decoded and converted with ToInt16, so a missing
                // parameter, a value that does not decode to a number, or a number outside
                // -32768..32767 throws and ends in the AccessDenied redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // A UserType of 0 looks up permissions by the login's RoleID; any other UserType
                // looks them up by its UserID, so the same view serves role-based and per-user
                // rights.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                // If the query returns no rows, SetPermissionDetail throws on Rows[0] and the
                // catch below turns that into AccessDenied, so a user without a permission row
                // cannot open the page.
                SetPermissionDetail(dt);
            }
            catch (Exception ex)
            {
                // Every exception type lands here, including the rethrow from SetPermissionDetail,
                // so the page never shows a partial permission state.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the four permission columns of the first row into the hdfadd, hdfupdate,
        /// hdfdelete and hdfprint controls; any further rows are ignored. An empty table throws on
        /// Rows[0].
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
                // The rethrow lets Page_Load's catch decide the outcome, which is the AccessDenied
                // redirect.
                throw;
            }
        }
        #endregion
        #region GetGridDetail
        /// <summary>
        /// Returns every row of View_UserGridDetail as a UserInfo list for the grid, or null when
        /// the session check fails.
        /// </summary>
        [WebMethod]
        public static UserInfoList GetUserDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            // The list is created before the try so the catch can return whatever rows were
            // already added; a failure on row 5 of 10 gives the first four users.
            UserInfoList modelList = new UserInfoList();
            try
            {
                string sqlCMD = "select * from View_UserGridDetail with (nolock)";
                DataTable dt = AlertMessage.FillDataTable(sqlCMD);

                // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull column, which ends the
                // loop through the catch; string columns turn DBNull into an empty string instead.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    UserInfo objBc = new UserInfo();

                    objBc.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                    objBc.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    objBc.RoleName = dt.Rows[i]["RoleName"].ToString();
                    objBc.UserName = dt.Rows[i]["UserName"].ToString();
                    objBc.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    objBc.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objBc.Designation = dt.Rows[i]["Designation"].ToString();
                    objBc.Counter = dt.Rows[i]["BillingCounter"].ToString();
                    objBc.StoreName = dt.Rows[i]["StoreName"].ToString();
                    objBc.LoginName = dt.Rows[i]["LoginName"].ToString();
                    // The password is blanked for every row, so the grid data never carries the
                    // stored value; Save treats an empty password on an existing user as "keep the
                    // stored one".
                    objBc.Password = string.Empty;
                    objBc.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objBc.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objBc.UserType = Convert.ToInt32(dt.Rows[i]["UserType"]);
                    objBc.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                    objBc.CompanyID = Convert.ToInt32(dt.Rows[i]["CompanyID"]);
                    objBc.DesignationID = Convert.ToInt32(dt.Rows[i]["DesignationID"]);
                    objBc.StoreID = dt.Rows[i]["StoreID"].ToString();
                    objBc.BillingCounterID = Convert.ToInt32(dt.Rows[i]["BillingCounterID"]);
                    objBc.PharmacyCounterID = Convert.ToInt32(dt.Rows[i]["PharmacyCounterID"]);
                    objBc.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                    objBc.Signature = dt.Rows[i]["Signature"].ToString();
                    objBc.AllowSignature = Convert.ToBoolean(dt.Rows[i]["AllowSignature"]);
                    objBc.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    objBc.LastLogin = dt.Rows[i]["LastLogin"].ToString();
                    objBc.Photo = dt.Rows[i]["Photo"].ToString();
                    modelList.Add(objBc);
                }
                return modelList;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets the partial list with
                // no error flag.
                GlobalMethods.WriteError(ex.Message);
                return modelList;
            }
        }
        #endregion
        #region BindGrid
        /// <summary>
        /// Fills one drop-down selected by BindFor and returns its list as object, so the
        /// serializer emits whichever list type the branch built. An unknown BindFor or any
        /// exception gives null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                // Every branch follows the same shape: read active, non-deleted rows, map ID and
                // name into the branch's list type, then insert a "Choose" entry at index 0 so the
                // placeholder is always first.
                if (BindFor == "ddlrole")
                {
                    RoleInfoList Rlist = new RoleInfoList();
                    string sqlCmd = "select * from User_RoleDetail with (nolock) where Deleted=0 and Active=1";
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        
                        RoleInfo obj = new RoleInfo();
                        obj.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                        obj.RoleName = dt.Rows[i]["RoleName"].ToString();
                        Rlist.Add(obj);
                    }
                    // The placeholder is inserted after the loop with Insert(0, ...), not added
                    // first, so it stays at the top whatever the row count; with zero rows the
                    // list holds only "Choose".
                    RoleInfo obj1 = new RoleInfo();
                    obj1.RoleID = 0;
                    obj1.RoleName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else if (BindFor == "ddlcentre")
                {
                     CentreInfoDetailList Rlist = new CentreInfoDetailList();
                    // Centres are limited to those with a Status=1 permission row for the
                    // logged-in user, so two users can see different centre lists from the same
                    // call.
                    string sqlCmd = @"select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreInfoDetail obj = new CentreInfoDetail();
                        obj.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        obj.CentreName = dt.Rows[i]["CentreName"].ToString();
                        Rlist.Add(obj);
                    }
                    CentreInfoDetail obj1 = new CentreInfoDetail();
                    obj1.CentreID = 0;
                    obj1.CentreName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList Rlist = new ConsutantDetailList();
                    string sqlCmd = @"select * from Doctor_DoctorDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obj = new ConsutantDetail();
                        obj.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        obj.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        Rlist.Add(obj);
                    }
                    ConsutantDetail obj1 = new ConsutantDetail();
                    obj1.DoctorID = 0;
                    obj1.DoctorName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else if (BindFor == "ddlleavingreason" || BindFor == "ddlgrade" ||BindFor == "ddldesignation" ||BindFor == "ddlworkertype" ||BindFor == "ddlesidreason" ||BindFor == "ddlpfreason" ||
                    BindFor == "ddlvpfreason" ||BindFor == "ddlbillingcounter" || BindFor == "ddltitle" || BindFor == "ddlreligion" || BindFor == "ddlmaritalstatus" || BindFor == "ddlbloodgroup" ||
                    BindFor == "ddlnationality" || BindFor == "ddldisability")
                {
                    // All the listed BindFor values share this branch and the same view; only the
                    // Code argument, matched against HeadCode, decides which head's entries come
                    // back.
                    HeadDetailList Rlist = new HeadDetailList();
                    // A null Code becomes an empty string and each single quote is doubled, so
                    // Code "O'NEG" is sent as HeadCode='O''NEG'.
                    string sqlCmd=@"select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                        
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail obj = new HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        obj.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        Rlist.Add(obj);
                    }
                    HeadDetail obj1 = new HeadDetail();
                    obj1.HeadDetailID = 0;
                    obj1.HeadDetailName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else if (BindFor == "ddlstore")
                {
                    StoreInfoDetailList Rlist = new StoreInfoDetailList();
                    string sqlCmd = @"select * from Pharmacy_StoreDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        StoreInfoDetail obj = new StoreInfoDetail();
                        obj.StoreID = Convert.ToInt32(dt.Rows[i]["StoreID"]);
                        obj.StoreName = dt.Rows[i]["StoreName"].ToString();
                        Rlist.Add(obj);
                    }
                    StoreInfoDetail obj1 = new StoreInfoDetail();
                    obj1.StoreID = 0;
                    obj1.StoreName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else if (BindFor == "ddldepartment")
                {
                    DepartmentInfoDetailList Rlist = new DepartmentInfoDetailList();
                    string sqlCmd = @"select * from Master_DepartmentDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DepartmentInfoDetail obj = new DepartmentInfoDetail();
                        obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                        obj.DepartmentName = dt.Rows[i]["DepartmentName"].ToString();
                        Rlist.Add(obj);
                    }
                    DepartmentInfoDetail obj1 = new DepartmentInfoDetail();
                    obj1.DepartmentID = 1;
                    obj1.DepartmentName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else if (BindFor == "ddlstate")
                {
                    StateDetailList Rlist = new StateDetailList();
                    // Active is compared with the string '1' here while other branches use a
                    // number; SQL Server converts it for the comparison.
                    string sqlCmd = @"select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(sqlCmd);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        StateDetail obj = new StateDetail();
                        // The name comes from the State column, not a StateName column, so
                        // renaming that column in the table breaks this branch.
                        obj.StateName = dt.Rows[i]["State"].ToString();
                        obj.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                        Rlist.Add(obj);
                    }
                    StateDetail obj1 = new StateDetail();
                    obj1.StateID = 0;
                    obj1.StateName = "Choose";
                    Rlist.Insert(0, obj1);
                    return Rlist;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Returning null here looks the same to the caller as an unknown BindFor or a
                // failed session check.
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        #endregion
        #region GetByID
        /// <summary>
        /// Loads one user's full record from View_UserGridDetail for editing, with dates formatted
        /// dd/MM/yyyy to match the format Save parses.
        /// </summary>
        [WebMethod]
        public static UserInfo GetUserByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            UserInfo obj = new UserInfo();

            try
            {
                // ID is an int, so the value joined into the query is always a number.
                string sqlCmd = "select * from View_UserGridDetail with (nolock) where UserID=" + ID + "";
                DataTable dt = AlertMessage.FillDataTable(sqlCmd);
                // If several rows match, each overwrites the same object and the last row wins;
                // with no rows the method returns a UserInfo holding only default values.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                    obj.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    obj.FullName = dt.Rows[i]["FullName"].ToString();
                    obj.Title = dt.Rows[i]["Title"].ToString();
                    obj.Gender = dt.Rows[i]["Gender"].ToString();
                    obj.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    obj.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    obj.BloodGroup = dt.Rows[i]["BloodGroup"].ToString();
                    obj.Education = dt.Rows[i]["Education"].ToString();
                    obj.Religion = dt.Rows[i]["Religion"].ToString();
                    obj.MaritialStatus = dt.Rows[i]["MaritialStatus"].ToString();
                    obj.Spouse = dt.Rows[i]["Spouse"].ToString();
                    // Convert.ToDateTime throws on a NULL date column, and the catch then returns
                    // the object filled only up to that field; every date read below has the same
                    // behaviour except DOJ.
                    obj.Anniversary = Convert.ToDateTime(dt.Rows[i]["Anniversary"]).ToString("dd/MM/yyyy");
                    obj.FatherName = dt.Rows[i]["FatherName"].ToString();
                    obj.MotherName = dt.Rows[i]["MotherName"].ToString();
                    obj.PAN = dt.Rows[i]["PAN"].ToString();
                    obj.Address = dt.Rows[i]["Address"].ToString();
                    obj.VoterID = dt.Rows[i]["VoterID"].ToString();
                    obj.Nationality = dt.Rows[i]["Nationality"].ToString();
                    obj.PinCode = dt.Rows[i]["PinCode"].ToString();
                    obj.Passport = dt.Rows[i]["Passport"].ToString();
                    obj.PassportExpiry = Convert.ToDateTime(dt.Rows[i]["PassportExpiry"]).ToString("dd/MM/yyyy");
                    obj.Visa = dt.Rows[i]["Visa"].ToString();
                    obj.VisaType = dt.Rows[i]["VisaType"].ToString();
                    obj.VisaExpiry = Convert.ToDateTime(dt.Rows[i]["VisaExpiry"]).ToString("dd/MM/yyyy");
                    obj.DL = dt.Rows[i]["DL"].ToString();
                    obj.DLExpiry = Convert.ToDateTime(dt.Rows[i]["DLExpiry"]).ToString("dd/MM/yyyy");
                    obj.ContactPerson = dt.Rows[i]["ContactPerson"].ToString();
                    obj.ContactMobile = dt.Rows[i]["ContactMobile"].ToString();
                    obj.Disablity = dt.Rows[i]["Disablity"].ToString();
                    obj.WorkerType = dt.Rows[i]["WorkerType"].ToString();
                    // LoginValidTill is passed through as the raw column text, unlike the other
                    // dates, so its format follows the server's culture instead of dd/MM/yyyy.
                    obj.LoginValidTill = dt.Rows[i]["LoginValidTill"].ToString();
                    obj.PFLeavingDate = Convert.ToDateTime(dt.Rows[i]["PFLeavingDate"]).ToString("dd/MM/yyyy");
                    obj.PFReason = dt.Rows[i]["PFReason"].ToString();
                    obj.UANNo = dt.Rows[i]["UANNo"].ToString();
                    obj.VPFNO = dt.Rows[i]["VPFNO"].ToString();
                    obj.VPFLeavingDate = Convert.ToDateTime(dt.Rows[i]["VPFLeavingDate"]).ToString("dd/MM/yyyy");
                    obj.VPFReason = dt.Rows[i]["VPFReason"].ToString();
                    obj.Applicable = dt.Rows[i]["Applicable"].ToString();
                    // The source column is spelled DateOfLeavig in the view, while the property is
                    // DateOfLeaving; both names must stay as they are for the mapping to work.
                    obj.DateOfLeaving = Convert.ToDateTime(dt.Rows[i]["DateOfLeavig"]).ToString("dd/MM/yyyy");
                    obj.LeavingReason = dt.Rows[i]["LeavingReason"].ToString();
                    obj.CLOpening = dt.Rows[i]["CLOpening"].ToString();
                    obj.Grade = dt.Rows[i]["Grade"].ToString();
                    obj.OfficialEmailID = dt.Rows[i]["OfficialEmailID"].ToString();
                    obj.ESIDNo = dt.Rows[i]["ESIDNo"].ToString();
                    obj.ESICLeavingDate = Convert.ToDateTime(dt.Rows[i]["ESICLeavingDate"]).ToString("dd/MM/yyyy");
                    obj.ESICReason = dt.Rows[i]["ESICReason"].ToString();
                    obj.Remark = dt.Rows[i]["Remark"].ToString();
                    obj.NoticePeriod = dt.Rows[i]["NoticePeriod"].ToString();
                    obj.UserName = dt.Rows[i]["UserName"].ToString();
                    obj.LoginName = dt.Rows[i]["LoginName"].ToString();
                    obj.Password = string.Empty;
                    obj.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obj.UserType = Convert.ToInt32(dt.Rows[i]["UserType"]);
                    obj.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                    obj.CompanyID = Convert.ToInt32(dt.Rows[i]["CompanyID"]);
                    obj.DesignationID = Convert.ToInt32(dt.Rows[i]["DesignationID"]);
                    obj.StoreID = dt.Rows[i]["StoreID"].ToString();
                    obj.BillingCounterID = Convert.ToInt32(dt.Rows[i]["BillingCounterID"]);
                    obj.PharmacyCounterID = Convert.ToInt32(dt.Rows[i]["PharmacyCounterID"]);
                    obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                    obj.Photo = dt.Rows[i]["Photo"].ToString();
                    obj.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    obj.DOB = Convert.ToDateTime(dt.Rows[i]["DOB"]).ToString("dd/MM/yyyy");
                    obj.Signature = dt.Rows[i]["Signature"].ToString();
                    obj.AllowSignature = Convert.ToBoolean(dt.Rows[i]["AllowSignature"]);
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    // An empty DOJ is replaced with 01/01/1990 before conversion, so a user with
                    // no joining date shows 01/01/1990 instead of failing; a NULL DOJ also gives
                    // an empty string and takes the same path.
                    obj.DOJ = Convert.ToDateTime(dt.Rows[i]["DOJ"].ToString() == "" ? "01/01/1990" : dt.Rows[i]["DOJ"].ToString()).ToString("dd/MM/yyyy");
                }
                return obj;
            }
            catch (Exception ex)
            {
                // The caller cannot tell a failed load from a partial one; both return the object
                // as far as it was filled.
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }

        }
        #endregion
        #region Save
        /// <summary>
        /// Inserts a user when UserID is 0 and updates the existing one otherwise, all through
        /// Pro_User_UserDetail; the returned MessageDetail carries the procedure's UserID output
        /// and a status text.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(UserInfo obj)
        {
            MessageDetail objMessageDetail = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            // The right checked depends on the operation: P_Save for a new user (UserID 0) and
            // P_Update for an edit, both against this page's path.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/UserRegistration.aspx", obj.UserID == 0 ? "P_Save" : "P_Update"))
            {
                // A missing right gives an empty MessageName and the default MessageID, the same
                // result the catch block produces on an error.
                objMessageDetail.MessageName = "";
                return objMessageDetail;
            }

            try
            {
                ParameterList parameters = new ParameterList();
                string spName = "Pro_User_UserDetail";
                // @UserID must stay the first parameter, because the next line marks index 0 as
                // InputOutput and the ID is read back from index 0 after the call.
                parameters.Add(new SQLParameter("@UserID", obj.UserID));
                parameters[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                parameters.Add(new SQLParameter("@RoleID", obj.RoleID));
                parameters.Add(new SQLParameter("@FullName", obj.FullName));
                parameters.Add(new SQLParameter("@Title", obj.Title));
                parameters.Add(new SQLParameter("@Gender", obj.Gender));
                parameters.Add(new SQLParameter("@StateID", obj.StateID));
                parameters.Add(new SQLParameter("@CityID", obj.CityID));
                parameters.Add(new SQLParameter("@AreaID", obj.AreaID));
                parameters.Add(new SQLParameter("@BloodGroup", obj.BloodGroup));
                parameters.Add(new SQLParameter("@Education", obj.Education));
                parameters.Add(new SQLParameter("@Religion", obj.Religion));
                parameters.Add(new SQLParameter("@MaritialStatus", obj.MaritialStatus));
                parameters.Add(new SQLParameter("@Spouse", obj.Spouse));
                // Every date goes through ParseExact with dd/MM/yyyy and the invariant culture, so
                // "05/03/2020" is 5 March 2020 on any server; a blank or differently formatted
                // date throws FormatException and the save fails through the catch.
                parameters.Add(new SQLParameter("@Anniversary", DateTime.ParseExact(obj.Anniversary, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@FatherName", obj.FatherName));
                parameters.Add(new SQLParameter("@MotherName", obj.MotherName));
                parameters.Add(new SQLParameter("@PAN", obj.PAN));
                parameters.Add(new SQLParameter("@Address", obj.Address));
                parameters.Add(new SQLParameter("@VoterID", obj.VoterID));
                parameters.Add(new SQLParameter("@Nationality", obj.Nationality));
                parameters.Add(new SQLParameter("@PinCode", obj.PinCode));
                parameters.Add(new SQLParameter("@Passport", obj.Passport));
                parameters.Add(new SQLParameter("@PassportExpiry", DateTime.ParseExact(obj.PassportExpiry, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@Visa", obj.Visa));
                parameters.Add(new SQLParameter("@VisaType", obj.VisaType));
                parameters.Add(new SQLParameter("@VisaExpiry", DateTime.ParseExact(obj.VisaExpiry, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@DL", obj.DL));
                parameters.Add(new SQLParameter("@DLExpiry", DateTime.ParseExact(obj.DLExpiry, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@ContactPerson", obj.ContactPerson));
                parameters.Add(new SQLParameter("@ContactMobile", obj.ContactMobile));
                parameters.Add(new SQLParameter("@Disablity", obj.Disablity));
                parameters.Add(new SQLParameter("@WorkerType", obj.WorkerType));
                // @LoginValidTill is filled from DateOfLeaving, the same value that @DateOfLeaving
                // receives further down.
                parameters.Add(new SQLParameter("@LoginValidTill", DateTime.ParseExact(obj.DateOfLeaving, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@PFLeavingDate", DateTime.ParseExact(obj.PFLeavingDate , "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@PFReason", obj.PFReason));
                parameters.Add(new SQLParameter("@UANNo", obj.UANNo));
                parameters.Add(new SQLParameter("@VPFNO", obj.VPFNO));
                parameters.Add(new SQLParameter("@VPFLeavingDate", DateTime.ParseExact(obj.VPFLeavingDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@VPFReason", obj.VPFReason));
                parameters.Add(new SQLParameter("@Applicable", obj.Applicable));
                parameters.Add(new SQLParameter("@DateOfLeaving", DateTime.ParseExact(obj.DateOfLeaving, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@LeavingReason", obj.LeavingReason));
                parameters.Add(new SQLParameter("@CLOpening", obj.CLOpening));
                parameters.Add(new SQLParameter("@Grade", obj.Grade));
                parameters.Add(new SQLParameter("@OfficialEmailID", obj.OfficialEmailID));
                parameters.Add(new SQLParameter("@ESIDNo", obj.ESIDNo));
                parameters.Add(new SQLParameter("@ESICLeavingDate", DateTime.ParseExact(obj.ESICLeavingDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@ESICReason", obj.ESICReason));
                parameters.Add(new SQLParameter("@Remark", obj.Remark));
                parameters.Add(new SQLParameter("@NoticePeriod", obj.NoticePeriod));
                parameters.Add(new SQLParameter("@UserName", obj.UserName));
                parameters.Add(new SQLParameter("@LoginName", obj.LoginName));
                // For an existing user with an empty password the stored Password is read back
                // from the view and sent unchanged; otherwise the entered password goes through
                // Security.Encryption.Encode. Editing user 12 with a blank field therefore keeps
                // user 12's password.
                parameters.Add(new SQLParameter("@Password", obj.UserID != 0 && string.IsNullOrEmpty(obj.Password) ? AlertMessage.Get_details("select Password from View_UserGridDetail with (nolock) where UserID=" + obj.UserID + "") : Security.Encryption.Encode(obj.Password)));
                parameters.Add(new SQLParameter("@Mobile", obj.Mobile));
                parameters.Add(new SQLParameter("@EmailID", obj.EmailID));
                parameters.Add(new SQLParameter("@UserType", obj.UserType));
                parameters.Add(new SQLParameter("@DoctorID", obj.DoctorID));
                parameters.Add(new SQLParameter("@CompanyID", obj.CompanyID));
                parameters.Add(new SQLParameter("@DesignationID", obj.DesignationID));
                parameters.Add(new SQLParameter("@StoreID", obj.StoreID));
                parameters.Add(new SQLParameter("@BillingCounterID", obj.BillingCounterID));
                parameters.Add(new SQLParameter("@PharmacyCounterID", obj.PharmacyCounterID));
                parameters.Add(new SQLParameter("@DepartmentID", obj.DepartmentID));
                // Only an exactly empty Photo is replaced with doctor.png; a null Photo is passed
                // as null.
                parameters.Add(new SQLParameter("@Photo", obj.Photo == "" ? "doctor.png" : obj.Photo));
                parameters.Add(new SQLParameter("@CentreID", obj.CentreID));
                parameters.Add(new SQLParameter("@DOB", DateTime.ParseExact(obj.DOB, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@DOJ", DateTime.ParseExact(obj.DOJ, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                parameters.Add(new SQLParameter("@Signature", obj.Signature));
                parameters.Add(new SQLParameter("@AllowSignature", obj.AllowSignature));
                parameters.Add(new SQLParameter("@Active", obj.Active));
                // The logged-in user's ID goes with every save so the procedure can record who
                // made the change.
                parameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));

                // The action code follows the same UserID test as the rights check: "I" for 0, "U"
                // for any other value.
                if (obj.UserID == 0)
                    parameters.Add(new SQLParameter("@Action", "I"));
                else
                    parameters.Add(new SQLParameter("@Action", "U"));

                // The procedure writes the resulting UserID back into the InputOutput parameter,
                // which is why it is read only after this call.
                ExecuteQuery.ExecuteNonQuery(spName, parameters, 0);

                // For an insert this is the ID the procedure assigned; for an update it is
                // whatever value the procedure leaves in the parameter.
                objMessageDetail.MessageID = Convert.ToInt32(parameters[0].ParameterValue);
                if (obj.UserID == 0)
                    objMessageDetail.MessageName = "Save Done";
                else
                    objMessageDetail.MessageName = "Modify Done";

                return objMessageDetail;
            }
            catch (Exception ex)
            {
                // Parse errors, database errors and conversion of the output value all end here
                // with an empty MessageName and only the message logged.
                objMessageDetail.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objMessageDetail;
            }
        }
        /// <summary>
        /// Saves the Fingure and FingureUpdate values for one user through Pro_User_UpdateFingure;
        /// it needs a valid session and the P_Update right, whether or not the user is new.
        /// </summary>
        [WebMethod]
        public static MessageDetail UpdateFingure(int userID, string Fingure, string FingureUpdate)
        {
            MessageDetail objMessageDetail = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            // Unlike Save, the right checked is always P_Update, so a role with only P_Save cannot
            // store these values.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/UserRegistration.aspx", "P_Update"))
            {
                objMessageDetail.MessageName = "";
                return objMessageDetail;
            }

            try
            {
                ParameterList parameters = new ParameterList();
                string spName = "Pro_User_UpdateFingure";
                parameters.Add(new SQLParameter("@UserID", userID));
                // As in Save, @UserID is index 0 and InputOutput, and its value after the call
                // becomes MessageID.
                parameters[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                parameters.Add(new SQLParameter("@Fingure", Fingure));
                parameters.Add(new SQLParameter("@FingureUpdate", FingureUpdate));
                parameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));

                ExecuteQuery.ExecuteNonQuery(spName, parameters, 0);

                // The same status text is returned whatever value the procedure wrote back into
                // @UserID.
                objMessageDetail.MessageID = Convert.ToInt32(parameters[0].ParameterValue);
                objMessageDetail.MessageName = "Update Fingure Detail";
                return objMessageDetail;
            }
            catch (Exception ex)
            {
                objMessageDetail.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objMessageDetail;
            }
        }
        #endregion
        #region GetJoining
        /// <summary>
        /// Returns Option1 and Option2 of one head-detail row joined by "*"; with Option1 "M" and
        /// Option2 NULL the result is "M*", since isnull turns NULL into an empty string.
        /// </summary>
        [WebMethod]
        public static string GetGenderDetail(int ID)
        {
            try
            {
                string res = AlertMessage.Get_details("select isnull(Option1,'') from Master_HeadListdetail with (nolock) where HeadDetailID="+ID+" ");
                // The split character is "*", so a caller splitting on it gets two parts; an
                // option value that itself contains "*" would yield more.
                res = res + "*" + AlertMessage.Get_details("select isnull(Option2,'') from Master_HeadListdetail with (nolock) where HeadDetailID="+ID+" ");
                return res;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // This method rethrows after logging instead of returning an empty value, so the
                // caller's error handler sees the failure.
                throw;
            }
        }

        /// <summary>
        /// Returns "OK" when the given dd/MM/yyyy date lies at least the company's minimum age in
        /// whole years before today, or when the JAGE setting is not active; otherwise it returns
        /// an empty string.
        /// </summary>
        [WebMethod]
        public static string GetJoiningAge(string joiningdate)
        {
            try
            {
                bool JoiningAge = false; ;
                // The Where already filters on Active, so the loop below sets JoiningAge to true
                // as soon as one active JAGE setting exists and leaves it false when none does.
                var Headlist = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "JAGE" && o.Active);
                foreach (var Settingdetail in Headlist)
                    JoiningAge = Settingdetail.Active;
                if (JoiningAge == true)
                {
                    // Only the first row of Company_CompanyDetail is read, so the minimum age is
                    // one value for the whole company table.
                    string age = AlertMessage.Get_details("select top 1 Minageofjoining from Company_CompanyDetail with (nolock)");
                    // Formatting today as dd/MM/yyyy and parsing it back drops the time of day, so
                    // the difference below counts whole days from midnight.
                    DateTime startDate = DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    DateTime Datee = DateTime.ParseExact(joiningdate,"dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                    // Days divided by 365 is integer division, done before the result is stored as
                    // a double: 6574 days gives 18 and 6550 days gives 17, so 17.9 years counts as
                    // 17.
                    double years = (startDate - Datee).Days /365;
                    // With a minimum age of "18", 18 whole years returns "OK" and 17 returns an
                    // empty string; a date after today gives a negative count and also fails.
                    if (years >= Convert.ToDouble(age))
                    {
                        return "OK";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    // With no active JAGE setting, no age check is made and any date passes, even
                    // one that does not parse, since the date is not read on this path.
                    return "OK";
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // A bad date, an empty or non-numeric minimum age, or a database error all give
                // the empty string, the same answer as failing the age check.
                return "";
            }
        }
        #endregion GetJoining
        #region Delete
        /// <summary>
        /// Marks one user as deleted instead of removing the row, stamping MAT with the server time
        /// and MBY with the logged-in user's ID.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteUser(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail objMessageDetail = new MessageDetail();
            // A missing P_Delete right returns a MessageDetail with default values, which the
            // caller sees the same way as a failed update.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/UserRegistration.aspx", "P_Delete"))
                return objMessageDetail;

            try
            {
                string MyRes = "";
                // ID is an int, so only a number reaches the WHERE clause; the row remains in
                // User_UserDetail with Deleted=1.
                AlertMessage.Insert("update User_UserDetail set Deleted=1,MAT=getdate(),MBY='"+ GlobalProperties.UserLogin.UserID.ToString() + "' where UserID=" + ID, out MyRes);
                // Anything other than "1" in MyRes, including an ID that matches no row if that
                // gives another value, returns the default MessageDetail without an error being
                // logged.
                if (MyRes != "1")
                    return objMessageDetail;

                // MessageID 1 with "Work Done" is the only success result of this method.
                objMessageDetail.MessageID = 1;
                objMessageDetail.MessageName = "Work Done";
                return objMessageDetail;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objMessageDetail;
            }
        }
        #endregion Delete 
        #region DoctorByID
        /// <summary>
        /// Loads one doctor's details from View_GridConsultantDetail into a ConsutantDetail, or
        /// null when the session check fails.
        /// </summary>
        [WebMethod]
        public static ConsutantDetail GetDoctorByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            ConsutantDetail obj = new ConsutantDetail();
            try
            {
                string sqlCmd = "select * from View_GridConsultantDetail with (nolock) where DoctorID=" + ID + "";
                DataTable dt = AlertMessage.FillDataTable(sqlCmd);
                // As in GetUserByID, the last matching row wins, no rows give an object with
                // default values, and a DBNull in a numeric or boolean column stops the mapping at
                // that field.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                    obj.DoctorCode = dt.Rows[i]["DoctorCode"].ToString();
                    obj.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                    obj.DoctorTypeID = Convert.ToInt32(dt.Rows[i]["DoctorTypeID"]);
                    obj.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    obj.Qualification = dt.Rows[i]["Qualification"].ToString();
                    obj.SpecializationID = dt.Rows[i]["SpecializationID"].ToString();
                    obj.ClinicPhone = dt.Rows[i]["ClinicPhone"].ToString();
                    obj.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obj.ResidensePhone = dt.Rows[i]["ResidensePhone"].ToString();
                    obj.LicenseNo = dt.Rows[i]["LicenseNo"].ToString();
                    obj.Address = dt.Rows[i]["Address"].ToString();
                    obj.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obj.IsOTDoctor = Convert.ToBoolean(dt.Rows[i]["IsOTDoctor"]);
                    obj.IsOPD = Convert.ToBoolean(dt.Rows[i]["IsOPD"]);
                    obj.IsIPD = Convert.ToBoolean(dt.Rows[i]["IsIPD"]);
                    obj.ValidityDays = Convert.ToInt32(dt.Rows[i]["ValidityDays"]);
                    obj.NoVisit = Convert.ToInt32(dt.Rows[i]["NoVisit"]);
                    obj.OPDRoomId = Convert.ToInt32(dt.Rows[i]["OPDRoomId"]);
                    obj.OPDLimit = Convert.ToInt32(dt.Rows[i]["OPDLimit"]);
                    obj.IPDShowOnBill = Convert.ToBoolean(dt.Rows[i]["IPDShowOnBill"]);
                    obj.Photo = dt.Rows[i]["Photo"].ToString();
                    obj.IsAllowSign = Convert.ToBoolean(dt.Rows[i]["IsAllowSign"]);
                    obj.SignPhoto = dt.Rows[i]["SignPhoto"].ToString();
                    obj.SMSMobileNo = dt.Rows[i]["SMSMobileNo"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    obj.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.IsRateList = Convert.ToBoolean(dt.Rows[i]["IsRateList"]);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // The object is returned as far as it was filled, so the caller cannot tell a
                // failed read from a partial one.
                return obj;
            }

        }
        #endregion DoctorByID
    }
}
