/*
 * Code-behind for the student registration page. On load it confirms the session, decodes a
 * navigation id from the query string, reads that page's permission row for the current role or
 * user, and copies the save, update, delete and print flags into hidden fields that the page's
 * client script can read. The static web methods serve the page's AJAX calls: dropdown lists,
 * student search, loading a student by id, saving, updating the photo path and checking whether an
 * email is already used. Most methods return null when UserSession.CheckSession fails. Save also
 * checks the page right through UserSession.HasRight and then hands off to SaveStudent, which
 * sends one or two stored-procedure calls to ExecuteQuery as a single list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode.BO;
using System.Data;
using System.Data.SqlClient;
using VeltaVex;
using System.Globalization;
using Security.BusinessLogic.UserAccess;
using Database.Common;
using Database.DatabaseHelper;
using System.Web.Services;
using Newtonsoft.Json;

namespace LabMS.Navigation.SchoolRegistration
{
    public partial class StudentRegistrationInfo : System.Web.UI.Page
    {
        // Declare Element of Permission
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// Hidden fields that carry the permission columns of the navigation row to the browser.
        /// Each value is the column's ToString text, so a DBNull column arrives as an empty string.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;
        protected System.Web.UI.WebControls.HiddenField hdfstudentid;
        protected System.Web.UI.WebControls.HiddenField hdfrecordid;

        // Initialises all method and Common Object 
        protected void Page_Load(object sender, EventArgs e)
        {
            // This redirect sits outside the try, so an invalid session never reaches the
            // permission lookup.
            if (!Common.GlobalProperties.SessionView()) // Verify User is Valid User or Not
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // The navigation id arrives encoded in the query string. If the key is missing,
                // ToString throws on null. If decoding fails or the text is not a number in Int16
                // range, that throws as well. Every one of these cases lands in the catch below
                // and redirects to the access-denied anchor.
                int nav = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString())); // get Naviagation Id from Query String
                DataTable navigationAuthority = new DataTable();
                // UserType 0 looks up permissions by the user's role. Every other user type looks
                // them up by the user's own id.
                if (Common.GlobalProperties.UserLogin.UserType == 0) // for Admin
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nav + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID); // for Checking Permission
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nav + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);  // for Checking Permission
                // If the lookup returns no rows, SetPermissionDetail throws on Rows[0]. It logs
                // and rethrows, so a missing permission row also ends in the access-denied
                // redirect.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                // The same redirect covers a bad query string, a failed query and a missing
                // permission row, so these causes are not told apart here.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        // Setting Permission Detail 
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Only the first row is used. If the view returns several rows for this navigation
                // id, the rest are ignored.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception EX)
            {
                Common.GlobalMethods.WriteError(EX.Message);
                // The exception is rethrown after logging so that Page_Load's catch can turn it
                // into the access-denied redirect.
                throw;
            }
        }

        // Doubles single quotes so a value stays inside its SQL string literal
        private static string EscapeSql(string value)
        {
            // For example, O'Neil becomes O''Neil. A null input passes through as null, and the
            // string concatenation then adds it as nothing.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// AJAX source for the page's dropdowns. BindFor names the target control, and Code is a
        /// head code, or a class id when BindFor is "ddlsection". Every branch returns a list
        /// object to the client, and each list type names its id and text properties differently.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession()) // Verify User is Valid User or Not
                return null;
            try
            {
                // All thirteen of these control names share one lookup: the head-detail rows whose
                // HeadCode equals Code. They differ only in the code the client sends.
                if (BindFor == "ddltitle" || BindFor == "ddlfathertitle" || BindFor == "ddlmothertitle" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor== "ddlstudentcategory")
                {
                    HeadDetailList headdetailList = new HeadDetailList();
                    string query = "select * from View_HeadDetail with (nolock) where HeadCode='" + EscapeSql(Code) + "'";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail headdetail = new HeadDetail();
                        headdetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        headdetail.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        headdetailList.Add(headdetail);
                    }
                    // A placeholder with id 0 is put at index 0, so 0 means nothing chosen. For
                    // example, three matching rows give four items, with "Choose" first. If
                    // nothing matches, the list holds only the placeholder.
                    HeadDetail headdetail1 = new HeadDetail();
                    headdetail1.HeadDetailID = 0;
                    headdetail1.HeadDetailName = "Choose";
                    headdetailList.Insert(0, headdetail1);
                    return headdetailList;
                }
                else if (BindFor == "ddlstate")
                {
                    // States are read into StateName and StateID. Unlike the other branches, this
                    // list gets no placeholder item.
                    StateDetailList headdetailList = new StateDetailList();
                    string query = "select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        StateDetail headdetail = new StateDetail();
                        headdetail.StateName = dt.Rows[i]["State"].ToString();
                        headdetail.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                        headdetailList.Add(headdetail);
                    }
                    return headdetailList;
                }

                else if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList centreList = new CentreInfoDetailList();
                    // Only active, undeleted centres are listed, and only those where the
                    // logged-in user has a permission row with Status=1.
                    string query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreInfoDetail centre = new CentreInfoDetail();
                        centre.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        centre.CentreName = dt.Rows[i]["CentreName"].ToString();
                        centreList.Add(centre);
                    }
                    CentreInfoDetail centre1 = new CentreInfoDetail();
                    centre1.CentreID = 0;
                    centre1.CentreName = "Choose";
                    centreList.Insert(0, centre1);
                    return centreList;
                }
                else if (BindFor == "ddltpasponser")
                {
                    TPADetailSponserList tpadetailList = new TPADetailSponserList();
                    string query = "select * from TPAMaster_TPADetail with (nolock) where Active='1'  and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        TPADetailSponser tpadetail = new TPADetailSponser();
                        tpadetail.SponsorName = dt.Rows[i]["SponsorName"].ToString();
                        tpadetail.TPASponsorID = Convert.ToInt32(dt.Rows[i]["TPASponsorID"]);
                        tpadetailList.Add(tpadetail);
                    }
                    TPADetailSponser tpadetail1 = new TPADetailSponser();
                    // This placeholder uses the lowercase text "choose", while the head-detail and
                    // centre lists use "Choose".
                    tpadetail1.SponsorName = "choose";
                    tpadetail1.TPASponsorID = 0;
                    tpadetailList.Insert(0, tpadetail1);
                    return tpadetailList;
                }
                else if (BindFor == "ddlclass")
                {
                    // Classes and sections are carried in HeadDetail's HeadName and HeadID, not in
                    // HeadDetailName and HeadDetailID. Client code binding these two lists has to
                    // read those properties.
                    HeadDetailList headdetailList = new HeadDetailList();
                    string query = "select * from Onlineexam_ClassDetail with (nolock) where Deleted=0 and Active=1";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail headdetail = new HeadDetail();
                        headdetail.HeadName = dt.Rows[i]["ClassName"].ToString();
                        headdetail.HeadID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                        headdetailList.Add(headdetail);
                    }
                    HeadDetail headdetail1 = new HeadDetail();
                    headdetail1.HeadName = "choose";
                    headdetail1.HeadID = 0;
                    headdetailList.Insert(0, headdetail1);
                    return headdetailList;
                }
                else if (BindFor == "ddlsection")
                {
                    HeadDetailList headdetailList = new HeadDetailList();
                    // Code is the selected class id, escaped and quoted, so only sections of that
                    // class are listed.
                    string query = "select * from OnlineExam_ClassSectionDetail with (nolock) where ClassID='" + EscapeSql(Code) + "' and Deleted=0 and Active=1";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail headdetail = new HeadDetail();
                        headdetail.HeadName = dt.Rows[i]["SectionName"].ToString();
                        headdetail.HeadID = Convert.ToInt32(dt.Rows[i]["ClassSectionID"]);
                        headdetailList.Add(headdetail);
                    }
                    HeadDetail headdetail1 = new HeadDetail();
                    headdetail1.HeadName = "choose";
                    headdetail1.HeadID = 0;
                    headdetailList.Insert(0, headdetail1);
                    return headdetailList;
                }
                // A BindFor value that matches no branch returns null.
                return null;
            }
            catch (Exception EX)
            {
                Common.GlobalMethods.WriteError(EX.Message);
                // A failed query also returns null, so the client gets the same result as for an
                // unknown BindFor.
                return null;
            }
        }

        /// <summary>
        /// Returns the Option1 and Option2 columns of one head-detail row, joined by an asterisk.
        /// </summary>
        [WebMethod]
        public static string GetGenderDetail(int ID)
        {
            try
            {
                // Each column is fetched by its own query, and isnull turns a NULL column into an
                // empty string.
                string HeadName = AlertMessage.Get_details("select isnull(Option1,'') from Master_HeadListdetail with (nolock) where HeadDetailID=" + ID + " ");
                // For example, Option1 "A" and Option2 "B" give "A*B". A caller splitting on '*'
                // would get shifted parts if either value contains an asterisk.
                HeadName = HeadName + "*" + AlertMessage.Get_details("select isnull(Option2,'') from Master_HeadListdetail with (nolock) where HeadDetailID=" + ID + " ");
                return HeadName;
            }
            catch (Exception Ex)
            {
                Common.GlobalMethods.WriteError(Ex.Message);
                // The error is logged and then rethrown to the caller instead of being turned into
                // a return value.
                throw;
            }

        }

        /// <summary>
        /// Sets the stored photo path of one student and returns whatever error text the update
        /// produced.
        /// </summary>
        [WebMethod]
        public static object UpdateStudentPic(string logopath, string StudentID)
        {
            MessageDetail message = new MessageDetail();
            if (!UserSession.CheckSession()) // Verify User is Valid User or Not
                return null;
            try
            {
                string Error = "";
                // Both values are escaped and quoted, so StudentID is compared as a string
                // literal.
                AlertMessage.Insert("update OnlineExam_StudentDetail set StudentPhoto='" + EscapeSql(logopath) + "' where StudentID='" + EscapeSql(StudentID) + "'", out Error);
                // The message carries the out text from Insert unchanged. The catch below sends
                // back an empty string instead.
                message.MessageName = Error;
                return message;
            }
            catch (Exception EX)
            {
                message.MessageName = "";
                Common.GlobalMethods.WriteError(EX.Message);
                return message;
            }
        }

        /// <summary>
        /// Autocomplete search by student name that returns at most ten matches.
        /// </summary>
        [WebMethod]
        public static string[] SearchStudent(string StudentDetail, string Type)
        {
            if (!UserSession.CheckSession()) // Verify User is Valid User or Not
                return null;
            List<string> Item = new List<string>();
            DataTable dt = new DataTable();
            // Type "0" limits the search to students registered today. Any other value, null
            // included, searches all registration dates.
            if (Type == "0")
            {
                // Formatting now as dd/MM/yyyy and parsing it back gives today's date at midnight.
                // That date is then written as yyyyMMdd digits with no separators, which is the
                // form compared against RegistrationDate.
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchStudentDetail with (nolock) where  StudentName like'%" + EscapeSql(StudentDetail) + "%' and RegistrationDate='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'");
            }
            else
            {
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchStudentDetail with (nolock) where  StudentName like'%" + EscapeSql(StudentDetail) + "%'");
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each item is "name-id". A name that contains a hyphen adds more hyphens, so
                    // only the text after the last hyphen is the id.
                    Item.Add(string.Format("{0}-{1}", dt.Rows[i]["StudentName"].ToString(), dt.Rows[i]["StudentID"].ToString()));
                }
            }
            // When nothing matches, this returns an empty array, not null.
            return Item.ToArray();
        }

        /// <summary>
        /// Entry point for saving from the form. A StudentID of 0 means a new student, and any
        /// other value means an update.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(StudentInfo obj)
        {
            MessageDetail message = new MessageDetail();
            if (!UserSession.CheckSession()) // Verify User is Valid User or Not
                return null;
            // The right checked depends on the mode: P_Save for a new student, P_Update for an
            // existing one. A refusal returns the same empty MessageName as a failed save.
            if (!UserSession.HasRight("Navigation/SchoolRegistration/StudentRegistrationInfo.aspx", obj.StudentID == 0 ? "P_Save" : "P_Update"))
            {
                message.MessageName = "";
                return message;
            }
            try
            {
                // SaveStudent returns 0 on any failure and the student id on success. Only a
                // nonzero id produces "Save Done".
                if (SaveStudent(obj) == 0)
                    message.MessageName = "";
                else
                    message.MessageName = "Save Done";
                return message;
            }
            catch (Exception EX)
            {
                message.MessageName = "";
                Common.GlobalMethods.WriteError(EX.Message);
                return message;
            }
        }

        /// <summary>
        /// Builds the stored-procedure calls for one save and runs them together through
        /// ExecuteQuery. Returns the student id, or 0 after logging any exception.
        /// </summary>
        public static int SaveStudent(StudentInfo obj)
        {
            TransactionQueryList QueryList = new TransactionQueryList();
            try
            {
                //Inserting Student Basic Details

                TransactionQuery queryStudent = new TransactionQuery();
                // All values go to this procedure as named parameters. The @Action parameter added
                // further down tells it whether to insert or update.
                queryStudent.ProcedureName = "Pro_Onlineexam_StudentRegistration";


                queryStudent.SQLParameters.Add(new SQLParameter("@StudentID", obj.StudentID));
                queryStudent.SQLParameters.Add(new SQLParameter("@UHID", obj.UHID));
                queryStudent.SQLParameters.Add(new SQLParameter("@Title", obj.Title));
                queryStudent.SQLParameters.Add(new SQLParameter("@StudentCode", obj.StudentCode));               
                queryStudent.SQLParameters.Add(new SQLParameter("@StudentFName", obj.StudentFName));
                queryStudent.SQLParameters.Add(new SQLParameter("@StudentLName", obj.StudentLName));
                queryStudent.SQLParameters.Add(new SQLParameter("@FatherTitle", obj.FatherTitle));
                queryStudent.SQLParameters.Add(new SQLParameter("@FatherName", obj.FatherName));
                queryStudent.SQLParameters.Add(new SQLParameter("@MotherTitle", obj.MotherTitle));
                queryStudent.SQLParameters.Add(new SQLParameter("@MotherName", obj.MotherName));
                queryStudent.SQLParameters.Add(new SQLParameter("@Mobile", obj.Mobile));
                queryStudent.SQLParameters.Add(new SQLParameter("@EmailID", obj.EmailID));
                queryStudent.SQLParameters.Add(new SQLParameter("@IDTypeID", obj.IDTypeID));
                queryStudent.SQLParameters.Add(new SQLParameter("@IDTypeNo", obj.IDTypeNo));
                queryStudent.SQLParameters.Add(new SQLParameter("@CasteID", obj.CasteID));
                queryStudent.SQLParameters.Add(new SQLParameter("@ReligionID", obj.ReligionID));
                queryStudent.SQLParameters.Add(new SQLParameter("@GenderID", obj.GenderID));
                queryStudent.SQLParameters.Add(new SQLParameter("@BloodGroupID", obj.BloodGroupID));
                queryStudent.SQLParameters.Add(new SQLParameter("@OccupationID", obj.OccupationID));
                queryStudent.SQLParameters.Add(new SQLParameter("@Address", obj.Address));
                queryStudent.SQLParameters.Add(new SQLParameter("@PinCode", obj.PinCode));
                queryStudent.SQLParameters.Add(new SQLParameter("@StateID", obj.StateID));
                queryStudent.SQLParameters.Add(new SQLParameter("@CityID", obj.CityID));
                queryStudent.SQLParameters.Add(new SQLParameter("@AreaID", obj.AreaID));
                queryStudent.SQLParameters.Add(new SQLParameter("@NationalityID", obj.NationalityID));
                queryStudent.SQLParameters.Add(new SQLParameter("@Remark", obj.Remark));
                // Formatting and parsing with dd/MM/yyyy drops the time part, so the registration
                // date is today at midnight.
                queryStudent.SQLParameters.Add(new SQLParameter("@RegistrationDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // The text holds no date, so ParseExact gives today's date with the current time
                // cut to whole seconds.
                queryStudent.SQLParameters.Add(new SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                queryStudent.SQLParameters.Add(new SQLParameter("@StudentPhoto", obj.StudentPhoto));
                queryStudent.SQLParameters.Add(new SQLParameter("@StudentSignature", obj.StudentSignature));
                queryStudent.SQLParameters.Add(new SQLParameter("@Username", obj.Username));
                queryStudent.SQLParameters.Add(new SQLParameter("@Password", obj.Password));
                queryStudent.SQLParameters.Add(new SQLParameter("@AgeYear", obj.AgeYear));
                queryStudent.SQLParameters.Add(new SQLParameter("@AgeMonth", obj.AgeMonth));
                queryStudent.SQLParameters.Add(new SQLParameter("@AgeDay", obj.AgeDay));
                // An empty DOB is stored as today's date. Any other text must match dd/MM/yyyy
                // exactly, or the FormatException is caught below and the save returns 0.
                queryStudent.SQLParameters.Add(new SQLParameter("@DOB", string.IsNullOrEmpty(obj.DOB) ? DateTime.Now.Date : DateTime.ParseExact(obj.DOB, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                queryStudent.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                queryStudent.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                // The same test decides the action and, below, whether a class record is added.
                if (obj.StudentID == 0)
                    queryStudent.SQLParameters.Add(new SQLParameter("@Action", "I"));
                else
                    queryStudent.SQLParameters.Add(new SQLParameter("@Action", "U"));

                // Marks @StudentID as this query's key. After execution, the return statement
                // reads that parameter back from the first query in the list.
                queryStudent.PrimaryKeyList.Add(new Key("@StudentID"));

                QueryList.Add(queryStudent);
                // Inserting Student Record

                if (obj.StudentID == 0)
                {
                    // Index 0 points at the student query because it was added to QueryList first.
                    // Adding another query ahead of it would change what this index refers to.
                    int StudentQueryIndex = 0;

                    TransactionQuery queryStudentRecord = new TransactionQuery();
                    queryStudentRecord.ProcedureName = "Pro_Onlineexam_StudentRecordDetail";
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@StudentRecordID", 0));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@StudentID", 0));
                    // Links this query's @StudentID to the student query's @StudentID. That way
                    // the class record gets the new student's id instead of the placeholder 0 set
                    // just above.
                    queryStudentRecord.ForeignKeyList.Add(new ForeignKey("@StudentID", "@StudentID"));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@ClassID", obj.ClassID));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@SectionID", obj.SectionID));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@PromotionTypeID", obj.PromotionTypeID));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@PromotionType", obj.PromotionType));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@StudentClassID", obj.StudentClassID));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@OtherSourceID", obj.OtherSourceID));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@Other", obj.Other));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    queryStudentRecord.SQLParameters.Add(new SQLParameter("@Action", "I"));

                    // The class record is added only for new students. On an update the class,
                    // section and promotion fields in obj are not sent anywhere.
                    queryStudentRecord.PrimaryKeyQueryIndex = StudentQueryIndex;
                    QueryList.Add(queryStudentRecord);
                }
                // Execute Query
                ExecuteQuery.ExecuteNonQuery(QueryList);
                // The id is read from the first query's parameter after execution. A null value
                // converts to 0, which Save reports as a failure.
                return Convert.ToInt32(QueryList[0].SQLParameters.GetParameterByName("@StudentID").ParameterValue);
            }
            catch (Exception EX)
            {
                Common.GlobalMethods.WriteError(EX.Message);
                // Any exception is logged and turned into 0. Callers cannot tell a parse error
                // from a database error.
                return 0;
            }
        }


        /// <summary>
        /// Lists up to fifty students registered within a date range whose Studentfilter column
        /// contains the filter text.
        /// </summary>
        [WebMethod]
        public static StudentInfoList GetAdvanceStudentDetail(string FromDate, string ToDate,string StudentFilter)
        {
            if (!UserSession.CheckSession()) // Verify User is Valid User or Not
                return null;
            StudentInfoList obj = new StudentInfoList();
            try
            {
                // Both dates must be dd/MM/yyyy and are rewritten as yyyyMMdd. Between includes
                // both end days. A date in any other format throws here, and the catch returns an
                // empty list.
                string str = "select top 50 * from View_SearchStudentDetail with (nolock) where  RegistrationDate Between '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and Studentfilter like '%" + EscapeSql(StudentFilter) + "%'";

                DataTable table = AlertMessage.FillDataTable(str);
                // Only the fields the result grid needs are filled. Code, signature, login and
                // class fields stay at their defaults.
                for (int Dm = 0; Dm < table.Rows.Count; Dm++)
                {
                    StudentInfo obj1 = new StudentInfo();

                    obj1.StudentID = Convert.ToInt32(table.Rows[Dm]["StudentID"]);
                    obj1.UHID = table.Rows[Dm]["UHID"].ToString();
                    obj1.Title = Convert.ToInt32(table.Rows[Dm]["Title"]);
                    obj1.StudentFName = table.Rows[Dm]["StudentFName"].ToString();
                    obj1.StudentLName = table.Rows[Dm]["StudentLName"].ToString();
                    obj1.FatherTitle = Convert.ToInt32(table.Rows[Dm]["FatherTitle"]);
                    obj1.FatherName = table.Rows[Dm]["FatherName"].ToString();
                    obj1.MotherTitle = Convert.ToInt32(table.Rows[Dm]["MotherTitle"]);
                    obj1.MotherName = table.Rows[Dm]["MotherName"].ToString();
                    obj1.Mobile = table.Rows[Dm]["Mobile"].ToString();
                    obj1.EmailID = table.Rows[Dm]["EmailID"].ToString();
                    obj1.IDTypeID = Convert.ToInt32(table.Rows[Dm]["IDTypeID"]);
                    obj1.IDTypeNo = table.Rows[Dm]["IDTypeNo"].ToString();
                    obj1.CasteID = Convert.ToInt32(table.Rows[Dm]["CasteID"]);
                    obj1.ReligionID = Convert.ToInt32(table.Rows[Dm]["ReligionID"]);
                    obj1.GenderID = table.Rows[Dm]["GenderID"].ToString();
                    obj1.BloodGroupID = Convert.ToInt32(table.Rows[Dm]["BloodGroupID"]);
                    obj1.OccupationID = Convert.ToInt32(table.Rows[Dm]["OccupationID"]);
                    obj1.Address = table.Rows[Dm]["Address"].ToString();
                    obj1.PinCode = table.Rows[Dm]["PinCode"].ToString();
                    obj1.StateID = Convert.ToInt32(table.Rows[Dm]["StateID"]);
                    obj1.CityID = Convert.ToInt32(table.Rows[Dm]["CityID"]);
                    obj1.AreaID = Convert.ToInt32(table.Rows[Dm]["AreaID"]);
                    obj1.NationalityID = Convert.ToInt32(table.Rows[Dm]["NationalityID"]);
                    obj1.Remark = table.Rows[Dm]["Remark"].ToString();
                    obj1.RegistrationDate = table.Rows[Dm]["RegistrationDate"].ToString();
                    obj1.RegistrationTime = table.Rows[Dm]["RegistrationTime"].ToString();
                    obj1.StudentPhoto = table.Rows[Dm]["StudentPhoto"].ToString();
                    // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull column. When that
                    // happens, the catch returns the rows already added before the failing one.
                    obj1.Active = Convert.ToBoolean(table.Rows[Dm]["Active"]);
                    obj.Add(obj1);
                }
                return obj;
            }
            catch (Exception Ex)
            {
                Common.GlobalMethods.WriteError(Ex.Message);
                // The list is returned even after an error, so the client may get fewer rows with
                // no sign that something failed.
                return obj;
            }
        }

        /// <summary>
        /// Loads every field of one student, including the class record, to fill the edit form.
        /// </summary>
        [WebMethod]
        public static StudentInfo GetStudentByID(int ID)
        {
            if (!UserSession.CheckSession()) // Verify User is Valid User or Not
                return null;
            StudentInfo obj = new StudentInfo();
            try
            {
                // ID is an int, so it is joined into the query as a number.
                string str = "select * from View_SearchStudentDetail with (nolock) where StudentID=" + ID.ToString();

                DataTable table = AlertMessage.FillDataTable(str);
                // Each row overwrites the same object, so when several rows match, the last row's
                // values are what the client gets. With no rows, an empty StudentInfo is returned.
                for (int Dm = 0; Dm < table.Rows.Count; Dm++)
                {

                    obj.StudentID = Convert.ToInt32(table.Rows[Dm]["StudentID"]);
                    obj.UHID = table.Rows[Dm]["UHID"].ToString();
                    obj.Title = Convert.ToInt32(table.Rows[Dm]["Title"]);
                    obj.StudentCode = table.Rows[Dm]["StudentCode"].ToString();
                    obj.StudentFName = table.Rows[Dm]["StudentFName"].ToString();
                    obj.StudentLName = table.Rows[Dm]["StudentLName"].ToString();
                    obj.FatherTitle = Convert.ToInt32(table.Rows[Dm]["FatherTitle"]);
                    obj.FatherName = table.Rows[Dm]["FatherName"].ToString();
                    obj.MotherTitle = Convert.ToInt32(table.Rows[Dm]["MotherTitle"]);
                    obj.MotherName = table.Rows[Dm]["MotherName"].ToString();
                    obj.Mobile = table.Rows[Dm]["Mobile"].ToString();
                    obj.EmailID = table.Rows[Dm]["EmailID"].ToString();
                    obj.IDTypeID = Convert.ToInt32(table.Rows[Dm]["IDTypeID"]);
                    obj.IDTypeNo = table.Rows[Dm]["IDTypeNo"].ToString();
                    obj.CasteID = Convert.ToInt32(table.Rows[Dm]["CasteID"]);
                    obj.ReligionID = Convert.ToInt32(table.Rows[Dm]["ReligionID"]);
                    obj.GenderID = table.Rows[Dm]["GenderID"].ToString();
                    obj.BloodGroupID = Convert.ToInt32(table.Rows[Dm]["BloodGroupID"]);
                    obj.OccupationID = Convert.ToInt32(table.Rows[Dm]["OccupationID"]);
                    obj.Address = table.Rows[Dm]["Address"].ToString();
                    obj.PinCode = table.Rows[Dm]["PinCode"].ToString();
                    obj.StateID = Convert.ToInt32(table.Rows[Dm]["StateID"]);
                    obj.CityID = Convert.ToInt32(table.Rows[Dm]["CityID"]);
                    obj.AreaID = Convert.ToInt32(table.Rows[Dm]["AreaID"]);
                    obj.NationalityID = Convert.ToInt32(table.Rows[Dm]["NationalityID"]);
                    obj.Remark = table.Rows[Dm]["Remark"].ToString();
                    obj.RegistrationDate = table.Rows[Dm]["RegistrationDate"].ToString();
                    obj.RegistrationTime = table.Rows[Dm]["RegistrationTime"].ToString();
                    obj.StudentPhoto = table.Rows[Dm]["StudentPhoto"].ToString();
                    obj.StudentSignature = table.Rows[Dm]["StudentSignature"].ToString();
                    obj.Username = table.Rows[Dm]["Username"].ToString();
                    // The stored password is never read into the object sent to the client. The
                    // field is always sent back empty.
                    obj.Password = string.Empty;
                    obj.AgeYear = Convert.ToInt32(table.Rows[Dm]["AgeYear"]);
                    obj.AgeMonth = Convert.ToInt32(table.Rows[Dm]["AgeMonth"]);
                    obj.AgeDay = Convert.ToInt32(table.Rows[Dm]["AgeDay"]);
                    obj.DOB = table.Rows[Dm]["DOB"].ToString();
                    obj.Active = Convert.ToBoolean(table.Rows[Dm]["Active"]);
                    obj.StudentRecordID = Convert.ToInt32(table.Rows[Dm]["StudentRecordID"]);
                    obj.StudentID = Convert.ToInt32(table.Rows[Dm]["StudentID"]);
                    obj.ClassID = Convert.ToInt32(table.Rows[Dm]["ClassID"]);
                    obj.SectionID = Convert.ToInt32(table.Rows[Dm]["SectionID"]);
                    obj.PromotionTypeID = Convert.ToInt32(table.Rows[Dm]["PromotionTypeID"]);
                    obj.PromotionType = table.Rows[Dm]["PromotionType"].ToString();
                    obj.StudentClassID = Convert.ToInt32(table.Rows[Dm]["StudentClassID"]);
                    obj.OtherSourceID = Convert.ToInt32(table.Rows[Dm]["OtherSourceID"]);
                    obj.Other = table.Rows[Dm]["Other"].ToString();

                }
                // A failure partway through returns the object as filled so far, as does the catch
                // below.
                return obj;
            }
            catch (Exception Ex)
            {
                Common.GlobalMethods.WriteError(Ex.Message);
                return obj;
            }
        }

        /// <summary>
        /// Tells the form whether an email address is already used by an undeleted student.
        /// </summary>
        [WebMethod]
        public static string CheckEmailExist(string Email)
        {
            try
            {
                string EmailCount = AlertMessage.Get_details("select count(*) from OnlineExam_StudentDetail with (nolock) where EmailID='" + EscapeSql(Email) + "' and Deleted=0");
                // The count comes back as text. "0" returns an empty string, and any other count
                // returns "OK", so "OK" means the email is already taken.
                if (EmailCount == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception)
            {
                // The exception is passed on to the caller unchanged, with no logging here.
                throw;
            }



        }
    }
}
