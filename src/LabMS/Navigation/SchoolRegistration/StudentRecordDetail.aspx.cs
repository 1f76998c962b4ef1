/*
 * Backs a page that lists registered students by date and saves a student's class and section
 * record. Page_Load checks the session, decodes the navigation ID from the query string, and loads
 * the user's permission row by role or by user ID. SetPermissionDetail then copies the save,
 * update, delete and print flags into hidden fields. The static web methods are called from the
 * browser after the page loads. They fill drop-downs, search and load students, and save through
 * SaveStudent, which runs one stored procedure. Each web method first checks the session, and
 * string filters go through SqlText before being joined into SQL text.
 */
using AppCode.BO;
using Common;
using System;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Database;
using System.Collections.Generic;
using Security;
using Database.Common;
using Security.BusinessLogic.UserAccess;
using System.Web.Services;
using VeltaVex;

namespace LabMS.Navigation.SchoolRegistration
{
    public partial class StudentRecordDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Response.Redirect with only a URL ends the response, so an expired session never reaches
        /// the permission lookup below. Any failure inside the try, including a missing permission
        /// row, sends the user to the access-denied anchor instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation parameter makes ToString throw. A decoded value that is not
                // numeric, or that is outside the Int16 range (above 32767, for example), makes
                // Convert.ToInt16 throw. Both cases end in the catch and the access-denied
                // redirect.
                int NavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // A UserType of 0 looks up permissions by the user's role; any other UserType
                // looks them up by the individual user ID. The two queries are otherwise
                // identical.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);

                // If the view returns no row for this navigation ID, SetPermissionDetail throws on
                // Rows[0]. The exception is caught below, so an absent permission row denies
                // access.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        protected HtmlGenericControl EditHeadTitle;

        /// <summary>
        /// SetPermissionDetail writes into hdfadd, hdfupdate, hdfdelete and hdfprint. hdfadd
        /// receives the P_Save column, and the other three receive P_Update, P_Delete and P_Print.
        /// </summary>
        protected HiddenField hdfadd;

        protected HiddenField hdfupdate;

        protected HiddenField hdfprint;

        protected HiddenField hdfdelete;

        protected HiddenField hdfstudentid;

        protected HiddenField hdfrecordid;

        /// <summary>
        /// Only the first row of the table is read, so later rows are ignored when the view returns
        /// several. Each flag is the column's ToString text, and a DBNull column yields an empty
        /// string. Errors are logged and rethrown so that Page_Load performs the redirect.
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
        /// Doubles every single quote so the value fits inside a quoted SQL literal, and turns null
        /// into an empty string. For example, O'Neil becomes O''Neil, which the database reads back
        /// as O'Neil. Callers still wrap the result in quotes themselves.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// BindFor names the client drop-down, and Code is a key whose meaning depends on that
        /// drop-down. The method returns null for an expired session, for an unmatched BindFor, or
        /// after logging any exception, so the client must handle null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession())
                return null;

            HeadDetailList HeadDetailList;
            try
            {

                // All thirteen of these lookup drop-downs share one query against View_HeadDetail,
                // told apart only by the HeadCode the client passes in Code. An unknown Code gives
                // a list holding just the placeholder entry.
                if (BindFor == "ddltitle" || BindFor == "ddlfathertitle" || BindFor == "ddlmothertitle" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlstudentcategory")
                {
                    HeadDetailList = new HeadDetailList();
                    string query = "select * from View_HeadDetail with (nolock) where HeadCode='" + SqlText(Code) + "'";
                    DataTable dataTable = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        HeadDetail HeadDetail = new HeadDetail();
                        HeadDetail.HeadDetailID = Convert.ToInt32(dataTable.Rows[i]["HeadDetailID"]);
                        HeadDetail.HeadDetailName = dataTable.Rows[i]["HeadDetailName"].ToString();
                        HeadDetailList.Add(HeadDetail);
                    }

                    // The placeholder entry with ID 0 is inserted at index 0 after the rows are
                    // read, so it is always the first option and is never a database row.
                    HeadDetail Head = new HeadDetail();
                    Head.HeadDetailID = 0;
                    Head.HeadDetailName = "Choose";
                    HeadDetailList.Insert(0, Head);

                    return HeadDetailList;
                }
                else if (BindFor == "ddlstate")
                {
                    // The state list gets no placeholder entry, unlike the other lists, so its
                    // first option is a real state.
                    StateDetailList StateDetailList = new StateDetailList();
                    string query = "select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dataTable = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        StateDetail State = new StateDetail();
                        State.StateName = dataTable.Rows[i]["State"].ToString();
                        State.StateID = Convert.ToInt32(dataTable.Rows[i]["StateID"]);
                        StateDetailList.Add(State);
                    }

                    return StateDetailList;
                }
                else if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList CentreInfoDetailList = new CentreInfoDetailList();

                    // Only centres that the logged-in user holds a Status=1 row for in
                    // Company_CentrePermissionDetail are returned. The user ID comes from the
                    // session, not from the client.
                    string query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dataTable = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        CentreInfoDetail CentreInfoDetail = new CentreInfoDetail();
                        CentreInfoDetail.CentreID = Convert.ToInt32(dataTable.Rows[i]["CentreID"]);
                        CentreInfoDetail.CentreName = dataTable.Rows[i]["CentreName"].ToString();
                        CentreInfoDetailList.Add(CentreInfoDetail);
                    }

                    CentreInfoDetail cnt = new CentreInfoDetail();
                    cnt.CentreID = 0;
                    cnt.CentreName = "Choose";
                    CentreInfoDetailList.Insert(0, cnt);

                    return CentreInfoDetailList;
                }
                else if (BindFor == "ddltpasponser")
                {
                    TPADetailSponserList TPADetailSponserList = new TPADetailSponserList();

                    string query = "select * from TPAMaster_TPADetail with (nolock) where Active='1'  and Deleted=0";
                    DataTable dataTable = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        TPADetailSponser tpadetailsponser = new TPADetailSponser();
                        tpadetailsponser.SponsorName = dataTable.Rows[i]["SponsorName"].ToString();
                        tpadetailsponser.TPASponsorID = Convert.ToInt32(dataTable.Rows[i]["TPASponsorID"]);
                        TPADetailSponserList.Add(tpadetailsponser);
                    }

                    // This placeholder is spelled "choose" in lowercase, as are the class and
                    // section placeholders below. Only the head-detail and centre lists use
                    // "Choose".
                    TPADetailSponser sponsor = new TPADetailSponser();
                    sponsor.SponsorName = "choose";
                    sponsor.TPASponsorID = 0;
                    TPADetailSponserList.Insert(0, sponsor);

                    return TPADetailSponserList;
                }
                else if (BindFor == "ddlclass")
                {
                    // The class list reuses HeadDetail but fills HeadName and HeadID rather than
                    // HeadDetailName and HeadDetailID, so client code must read those properties
                    // for this drop-down.
                    HeadDetailList = new HeadDetailList();

                    string query = "select * from Onlineexam_ClassDetail  with (nolock) where Deleted=0 and Active=1";
                    DataTable dataTable = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        HeadDetail head = new HeadDetail();
                        head.HeadName = dataTable.Rows[i]["ClassName"].ToString();
                        head.HeadID = Convert.ToInt32(dataTable.Rows[i]["ClassID"]);
                        HeadDetailList.Add(head);
                    }
                    HeadDetail hd = new HeadDetail();
                    hd.HeadName = "choose";
                    hd.HeadID = 0;
                    HeadDetailList.Insert(0, hd);

                    return HeadDetailList;
                }
                else if (BindFor == "ddlsection")
                {
                    HeadDetailList = new HeadDetailList();

                    // Here Code is treated as a ClassID, so the section list depends on which
                    // class was chosen. An empty Code matches no class and returns only the
                    // placeholder.
                    string query = "select * from OnlineExam_ClassSectionDetail with (nolock) where ClassID='" + SqlText(Code) + "' and Deleted=0 and Active=1";
                    DataTable dataTable = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        HeadDetail head = new HeadDetail();
                        head.HeadName = dataTable.Rows[i]["SectionName"].ToString();
                        head.HeadID = Convert.ToInt32(dataTable.Rows[i]["ClassSectionID"]);
                        HeadDetailList.Add(head);
                    }
                    HeadDetail hd = new HeadDetail();
                    hd.HeadName = "choose";
                    hd.HeadID = 0;
                    HeadDetailList.Insert(0, hd);

                    return HeadDetailList;
                }


                // Reached only when BindFor matches none of the branches above.
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Both dates must be in dd/MM/yyyy form. A date in any other form throws in ParseExact and
        /// returns an empty list. StudentFilter is matched as a substring against the view's
        /// Studentfilter column.
        /// </summary>
        [WebMethod]
        public static StudentInfoList GetStudentRecordDetail(string FromDate, string ToDate, string StudentFilter)
        {
            if (!UserSession.CheckSession())
                return null;

            StudentInfoList StudentInfoList = new StudentInfoList();
            try
            {
                // Each date is reordered from dd/MM/yyyy to yyyyMMdd, which drops the slashes.
                // BETWEEN includes both end dates. At most 50 rows come back, with no ORDER BY, so
                // which 50 is left to the database. An empty or null filter becomes '%%' and
                // matches every non-null Studentfilter value.
                string query = "select top 50 * from View_OnlineExam_StudentRecord with (nolock) where  RegistrationDate Between '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and Studentfilter like '%" + SqlText(StudentFilter) + "%'";

                DataTable dataTable = AlertMessage.FillDataTable(query);

                // Convert.ToInt32 and Convert.ToBoolean throw on DBNull. The list lives outside
                // the try, so the catch returns whatever rows were added before the failing one.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    StudentInfo StudentInfo = new StudentInfo();
                    StudentInfo.StudentID = Convert.ToInt32(dataTable.Rows[i]["StudentID"]);
                    StudentInfo.UHID = dataTable.Rows[i]["UHID"].ToString();
                    StudentInfo.Title = Convert.ToInt32(dataTable.Rows[i]["Title"]);
                    StudentInfo.StudentFName = dataTable.Rows[i]["StudentFName"].ToString();
                    StudentInfo.StudentLName = dataTable.Rows[i]["StudentLName"].ToString();
                    StudentInfo.FatherTitle = Convert.ToInt32(dataTable.Rows[i]["FatherTitle"]);
                    StudentInfo.FatherName = dataTable.Rows[i]["FatherName"].ToString();
                    StudentInfo.MotherTitle = Convert.ToInt32(dataTable.Rows[i]["MotherTitle"]);
                    StudentInfo.MotherName = dataTable.Rows[i]["MotherName"].ToString();
                    StudentInfo.Mobile = dataTable.Rows[i]["Mobile"].ToString();
                    StudentInfo.EmailID = dataTable.Rows[i]["EmailID"].ToString();
                    StudentInfo.IDTypeID = Convert.ToInt32(dataTable.Rows[i]["IDTypeID"]);
                    StudentInfo.IDTypeNo = dataTable.Rows[i]["IDTypeNo"].ToString();
                    StudentInfo.CasteID = Convert.ToInt32(dataTable.Rows[i]["CasteID"]);
                    StudentInfo.ReligionID = Convert.ToInt32(dataTable.Rows[i]["ReligionID"]);
                    StudentInfo.GenderID = dataTable.Rows[i]["GenderID"].ToString();
                    StudentInfo.BloodGroupID = Convert.ToInt32(dataTable.Rows[i]["BloodGroupID"]);
                    StudentInfo.OccupationID = Convert.ToInt32(dataTable.Rows[i]["OccupationID"]);
                    StudentInfo.Address = dataTable.Rows[i]["Address"].ToString();
                    StudentInfo.PinCode = dataTable.Rows[i]["PinCode"].ToString();
                    StudentInfo.StateID = Convert.ToInt32(dataTable.Rows[i]["StateID"]);
                    StudentInfo.CityID = Convert.ToInt32(dataTable.Rows[i]["CityID"]);
                    StudentInfo.AreaID = Convert.ToInt32(dataTable.Rows[i]["AreaID"]);
                    StudentInfo.NationalityID = Convert.ToInt32(dataTable.Rows[i]["NationalityID"]);
                    StudentInfo.Remark = dataTable.Rows[i]["Remark"].ToString();
                    StudentInfo.RegistrationDate = dataTable.Rows[i]["RegistrationDate"].ToString();
                    StudentInfo.RegistrationTime = dataTable.Rows[i]["RegistrationTime"].ToString();
                    StudentInfo.StudentPhoto = dataTable.Rows[i]["StudentPhoto"].ToString();
                    StudentInfo.ClassName = dataTable.Rows[i]["ClassName"].ToString();
                    StudentInfo.SectionName = dataTable.Rows[i]["SectionName"].ToString();
                    StudentInfo.Active = Convert.ToBoolean(dataTable.Rows[i]["Active"]);
                    StudentInfoList.Add(StudentInfo);
                }
                return StudentInfoList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return StudentInfoList;
            }
        }

        /// <summary>
        /// Returns up to 10 "StudentName-StudentID" strings for autocomplete. An expired session
        /// gives an empty array rather than null. This method has no try/catch, so a query error
        /// reaches the web-method caller.
        /// </summary>
        [WebMethod]
        public static String[] SearchStudent(string StudentDetail, string Type)
        {
            if (!UserSession.CheckSession())
                return new String[0];

            List<String> MovieList = new List<String>();
            DataTable dt = new DataTable();
            // A Type of "0" limits matches to students registered today. Any other Type value
            // searches all registration dates.
            if (Type == "0")
            {
                // Today's date is formatted as dd/MM/yyyy, parsed back, and formatted as yyyyMMdd.
                // The net result is today's date in the yyyyMMdd form the view is compared with.
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchStudentDetail  with (nolock) where  StudentName like'%" + SqlText(StudentDetail) + "%' and RegistrationDate='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");
            }
            else
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchStudentDetail with (nolock) where  StudentName like'%" + SqlText(StudentDetail) + "%'");

            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each entry joins the name and ID with a hyphen, so a name X with ID 42
                    // becomes "X-42". A name that contains a hyphen makes the first hyphen
                    // ambiguous.
                    MovieList.Add(string.Format("{0}-{1}", dt.Rows[i]["StudentName"].ToString(), dt.Rows[i]["StudentID"].ToString()));
                }
            }
            return MovieList.ToArray();
        }

        /// <summary>
        /// Loads a single student by numeric ID. ID is an int, so it is concatenated directly
        /// without SqlText. When no row matches, a StudentInfo with default field values is
        /// returned rather than null.
        /// </summary>
        [WebMethod]
        public static StudentInfo GetStudentByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;

            StudentInfo StudentInfo = new StudentInfo();
            try
            {
                string query = "select * from View_SearchStudentDetail with (nolock) where StudentID=" + ID;

                DataTable dataTable = AlertMessage.FillDataTable(query);

                // Every row overwrites the same object, so if the view returns several rows for
                // one StudentID, the last row's values are the ones returned.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {

                    StudentInfo.StudentID = Convert.ToInt32(dataTable.Rows[i]["StudentID"]);
                    StudentInfo.UHID = dataTable.Rows[i]["UHID"].ToString();
                    StudentInfo.Title = Convert.ToInt32(dataTable.Rows[i]["Title"]);
                    StudentInfo.StudentCode = dataTable.Rows[i]["StudentCode"].ToString();
                    StudentInfo.StudentFName = dataTable.Rows[i]["StudentFName"].ToString();
                    StudentInfo.StudentLName = dataTable.Rows[i]["StudentLName"].ToString();
                    StudentInfo.FatherTitle = Convert.ToInt32(dataTable.Rows[i]["FatherTitle"]);
                    StudentInfo.FatherName = dataTable.Rows[i]["FatherName"].ToString();
                    StudentInfo.MotherTitle = Convert.ToInt32(dataTable.Rows[i]["MotherTitle"]);
                    StudentInfo.MotherName = dataTable.Rows[i]["MotherName"].ToString();
                    StudentInfo.Mobile = dataTable.Rows[i]["Mobile"].ToString();
                    StudentInfo.EmailID = dataTable.Rows[i]["EmailID"].ToString();
                    StudentInfo.IDTypeID = Convert.ToInt32(dataTable.Rows[i]["IDTypeID"]);
                    StudentInfo.IDTypeNo = dataTable.Rows[i]["IDTypeNo"].ToString();
                    StudentInfo.CasteID = Convert.ToInt32(dataTable.Rows[i]["CasteID"]);
                    StudentInfo.ReligionID = Convert.ToInt32(dataTable.Rows[i]["ReligionID"]);
                    StudentInfo.GenderID = dataTable.Rows[i]["GenderID"].ToString();
                    StudentInfo.BloodGroupID = Convert.ToInt32(dataTable.Rows[i]["BloodGroupID"]);
                    StudentInfo.OccupationID = Convert.ToInt32(dataTable.Rows[i]["OccupationID"]);
                    StudentInfo.Address = dataTable.Rows[i]["Address"].ToString();
                    StudentInfo.PinCode = dataTable.Rows[i]["PinCode"].ToString();
                    StudentInfo.StateID = Convert.ToInt32(dataTable.Rows[i]["StateID"]);
                    StudentInfo.CityID = Convert.ToInt32(dataTable.Rows[i]["CityID"]);
                    StudentInfo.AreaID = Convert.ToInt32(dataTable.Rows[i]["AreaID"]);
                    StudentInfo.NationalityID = Convert.ToInt32(dataTable.Rows[i]["NationalityID"]);
                    StudentInfo.Remark = dataTable.Rows[i]["Remark"].ToString();
                    StudentInfo.RegistrationDate = dataTable.Rows[i]["RegistrationDate"].ToString();
                    StudentInfo.RegistrationTime = dataTable.Rows[i]["RegistrationTime"].ToString();
                    StudentInfo.StudentPhoto = dataTable.Rows[i]["StudentPhoto"].ToString();
                    StudentInfo.StudentSignature = dataTable.Rows[i]["StudentSignature"].ToString();

                    StudentInfo.Username = dataTable.Rows[i]["Username"].ToString();
                    // The password is always blanked rather than read from the row, so the client
                    // never receives a stored password through this method.
                    StudentInfo.Password = string.Empty;
                    StudentInfo.AgeYear = Convert.ToInt32(dataTable.Rows[i]["AgeYear"]);
                    StudentInfo.AgeMonth = Convert.ToInt32(dataTable.Rows[i]["AgeMonth"]);
                    StudentInfo.AgeDay = Convert.ToInt32(dataTable.Rows[i]["AgeDay"]);
                    StudentInfo.DOB = dataTable.Rows[i]["DOB"].ToString();
                    StudentInfo.Active = Convert.ToBoolean(dataTable.Rows[i]["Active"]);
                    StudentInfo.StudentRecordID = Convert.ToInt32(dataTable.Rows[i]["StudentRecordID"]);
                    StudentInfo.StudentID = Convert.ToInt32(dataTable.Rows[i]["StudentID"]);
                    StudentInfo.ClassID = Convert.ToInt32(dataTable.Rows[i]["ClassID"]);
                    StudentInfo.SectionID = Convert.ToInt32(dataTable.Rows[i]["SectionID"]);
                    StudentInfo.PromotionTypeID = Convert.ToInt32(dataTable.Rows[i]["PromotionTypeID"]);
                    StudentInfo.PromotionType = dataTable.Rows[i]["PromotionType"].ToString();
                    StudentInfo.StudentClassID = Convert.ToInt32(dataTable.Rows[i]["StudentClassID"]);
                    StudentInfo.OtherSourceID = Convert.ToInt32(dataTable.Rows[i]["OtherSourceID"]);
                    StudentInfo.Other = dataTable.Rows[i]["Other"].ToString();

                }
                // If a conversion fails partway through, the catch still returns the object, with
                // the fields set before the failing column.
                return StudentInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return StudentInfo;
            }
        }

        /// <summary>
        /// An expired session returns null. A missing right, or any save failure, returns a
        /// MessageDetail with an empty MessageName. Only success sets "Save Done", so the client
        /// tells success apart by that text.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(StudentInfo obj)
        {
            MessageDetail messageDetail = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            // The save right is checked again on the server through UserSession.HasRight, using
            // this page's path and P_Save. It does not rely on the hidden field value sent to the
            // browser.
            if (!UserSession.HasRight("Navigation/SchoolRegistration/StudentRecordDetail.aspx", "P_Save"))
            {
                messageDetail.MessageName = "";
                return messageDetail;
            }

            try
            {
                // The record ID returned by SaveStudent is discarded, so the client learns only
                // whether the save succeeded.
                SaveStudent(obj);
                messageDetail.MessageName = "Save Done";
                return messageDetail;
            }
            catch (Exception ex)
            {
                messageDetail.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return messageDetail;
            }

        }


        /// <summary>
        /// Runs the update procedure once, with Action "I" and the logged-in user's ID as LoginID,
        /// and returns the StudentRecordID parameter's value after execution. Exceptions are logged
        /// and rethrown so that Save can report failure.
        /// </summary>
        public static int SaveStudent(StudentInfo obj)
        {
            TransactionQueryList transactionQueryList = new TransactionQueryList();
            try
            {
                // Index 0 refers to the only query in the list, the one added below.
                int PrimaryKeyQueryIndex = 0;

                TransactionQuery Tran = new TransactionQuery();
                Tran.ProcedureName = "Pro_Onlineexam_UpdateStudentRecordDetail";
                Tran.SQLParameters.Add(new SQLParameter("@StudentRecordID", obj.StudentRecordID));
                Tran.SQLParameters.Add(new SQLParameter("@StudentID", obj.StudentID));
                Tran.SQLParameters.Add(new SQLParameter("@ClassID", obj.ClassID));
                Tran.SQLParameters.Add(new SQLParameter("@SectionID", obj.SectionID));
                Tran.SQLParameters.Add(new SQLParameter("@PromotionTypeID", obj.PromotionTypeID));
                Tran.SQLParameters.Add(new SQLParameter("@PromotionType", obj.PromotionType));
                Tran.SQLParameters.Add(new SQLParameter("@StudentClassID", obj.StudentClassID));
                Tran.SQLParameters.Add(new SQLParameter("@OtherSourceID", obj.OtherSourceID));
                Tran.SQLParameters.Add(new SQLParameter("@Other", obj.Other));
                Tran.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                Tran.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                Tran.SQLParameters.Add(new SQLParameter("@Action", "I"));
                Tran.PrimaryKeyQueryIndex = PrimaryKeyQueryIndex;
                transactionQueryList.Add(Tran);


                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(transactionQueryList);
                // The result is read back from the same parameter object passed to the helper. It
                // therefore reflects whatever value that parameter holds after ExecuteNonQuery,
                // and Convert.ToInt32 throws if the value cannot be converted.
                return Convert.ToInt32(transactionQueryList[0].SQLParameters.GetParameterByName("@StudentRecordID").ParameterValue);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }



    }
}
