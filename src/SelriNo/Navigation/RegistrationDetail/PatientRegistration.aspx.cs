/*
 * Runs the patient registration page: Page_Load checks the session and puts the current
 * navigation's save, update, delete and print flags into hidden fields, and static WebMethods
 * called from client script do the rest of the work. Most list, lookup and delete queries limit
 * rows to centres the logged-in user holds with Status=1 in Company_CentrePermissionDetail, taking
 * UserID from GlobalProperties.UserLogin. Save chooses between SavePatient (Action "I", PatientID
 * 0) and UpdatePatient (Action "U"), which both call the same Pro_Patient_PatientDetail procedure.
 * Each returns the @PatientID value after the call, or 0 after logging an error, and Save turns
 * that 0 into its own failure message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;
using System.Data;
using Security.BusinessLogic.UserAccess;
using AppCode.BO;
using System.IO;
using System.Drawing.Printing;
using Security;
using VeltaVex;
using Database.Common;

namespace SelriNo.Navigation.RegistrationDetail
{
    public partial class PatientRegistration : System.Web.UI.Page
    {
        #region Page Load
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response, so the permission lookup
            // below runs only for a live session.
            if (!GlobalProperties.SessionView())
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }
            try
            {
                // A missing Navigation key, a value that cannot be decoded, or a number outside
                // the Int16 range throws here. The catch below turns every such case into the
                // AccessDenied redirect.
                int EncryNavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable NavigationPermission;
                // With UserType 0, permissions are read by role. For any other type they are read
                // for the individual user. Both values are concatenated straight into the SQL text
                // as numbers.
                if (GlobalProperties.UserLogin.UserType == 0)
                    NavigationPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + EncryNavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    NavigationPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + EncryNavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                // If the query returns no row, SetPermissionDetail throws on Rows[0] and the catch
                // redirects, so a missing permission row means access is denied.
                SetPermissionDetail(NavigationPermission);
            }
            catch (Exception ex)
            {
                // Catches decoding failures, database errors and the exception rethrown by
                // SetPermissionDetail.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the P_Save, P_Update, P_Delete and P_Print columns of the first row into hidden
        /// fields for client script to read. Any later rows are ignored. An empty table throws
        /// IndexOutOfRangeException.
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
                // Rethrows after logging so Page_Load's catch can redirect. Swallowing the
                // exception here would render the page with empty permission fields.
                throw;
            }
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each apostrophe, so
        /// O'Neil becomes O''Neil. Null becomes an empty string, so a null search term in a LIKE
        /// '%...%' filter matches any non-null text.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        #endregion
        #region For Bind ComboBox
        /// <summary>
        /// To Bind CompBo Data 
        /// </summary>
        /// <param name="BindFor"> Which combo box is too bind data</param>
        /// <param name="Code"> Parameter Name from which the data is to be bind</param>
        /// <returns> Return list object which bind the combo box. </returns>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            // Returns null when there is no session, the same value returned for an unknown
            // BindFor and for errors, so client code sees no difference between these cases.
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // These thirteen combo names all read View_HeadDetail. BindFor only selects this
                // branch, and Code alone decides which head's rows are returned.
                if (BindFor == "ddltitle" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype"
                    || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation"
                    || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {

                    // HeadDetailList is filled row by row in query order, and the placeholder is
                    // then pushed in front.
                    HeadDetailList PDL = new HeadDetailList();
                    string PDQuery = "select * from View_HeadDetail with (nolock) where HeadCode='" + SqlText(Code) + "'";
                    DataTable PDdt = AlertMessage.FillDataTable(PDQuery);

                    for (int a = 0; a < PDdt.Rows.Count; a++)
                    {
                        HeadDetail PD = new HeadDetail();
                        PD.HeadDetailID = Convert.ToInt32(PDdt.Rows[a]["HeadDetailID"]);
                        PD.HeadDetailName = PDdt.Rows[a]["HeadDetailName"].ToString();
                        PDL.Add(PD);
                    }
                    // Every branch puts an entry with ID 0 at index 0, so the first option is the
                    // placeholder and 0 means nothing is selected. This branch and the state and
                    // centre branches label it "Choose", the sponsor branch "choose".
                    HeadDetail dd1 = new HeadDetail();
                    dd1.HeadDetailID = 0;
                    dd1.HeadDetailName = "Choose";
                    PDL.Insert(0, dd1);
                    return PDL;
                }
                else if (BindFor == "ddlstate")
                {
                    // States are only filtered on Active and Deleted. No user or centre filter
                    // applies.
                    StateDetailList SL = new StateDetailList();
                    string PDQuery = "select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable PDdt1 = AlertMessage.FillDataTable(PDQuery);

                    for (int a = 0; a < PDdt1.Rows.Count; a++)
                    {
                        StateDetail SD = new StateDetail();
                        SD.StateName = PDdt1.Rows[a]["State"].ToString();
                        SD.StateID = Convert.ToInt32(PDdt1.Rows[a]["StateID"]);
                        SL.Add(SD);
                    }
                    StateDetail SD1 = new StateDetail();
                    SD1.StateName = "Choose";
                    SD1.StateID = 0;
                    SL.Insert(0, SD1);
                    return SL;
                }
                else if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList CL = new CentreInfoDetailList();
                    // Offers only active, undeleted centres that the current user holds with
                    // Status=1, the same permission rule used by the patient queries below.
                    string PDQuery = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable PDdt1 = AlertMessage.FillDataTable(PDQuery);

                    for (int a = 0; a < PDdt1.Rows.Count; a++)
                    {
                        CentreInfoDetail SD = new CentreInfoDetail();
                        SD.CentreID = Convert.ToInt32(PDdt1.Rows[a]["CentreID"]);
                        SD.CentreName = PDdt1.Rows[a]["CentreName"].ToString();
                        CL.Add(SD);
                    }
                    CentreInfoDetail SD1 = new CentreInfoDetail();
                    SD1.CentreID = 0;
                    SD1.CentreName = "Choose";
                    CL.Insert(0, SD1);
                    return CL;
                }
                else if (BindFor == "ddltpasponser")
                {
                    TPADetailSponserList CL = new TPADetailSponserList();
                    // Sponsors are filtered only on Active and Deleted, like states.
                    string PDQuery = "select * from TPAMaster_TPADetail with (nolock) where Active='1'  and Deleted=0";
                    DataTable PDdt1 = AlertMessage.FillDataTable(PDQuery);

                    for (int a = 0; a < PDdt1.Rows.Count; a++)
                    {
                        TPADetailSponser SD = new TPADetailSponser();
                        SD.SponsorName = PDdt1.Rows[a]["SponsorName"].ToString();
                        SD.TPASponsorID = Convert.ToInt32(PDdt1.Rows[a]["TPASponsorID"]);
                        CL.Add(SD);
                    }
                    TPADetailSponser SD1 = new TPADetailSponser();
                    SD1.SponsorName = "choose";
                    SD1.TPASponsorID = 0;
                    CL.Insert(0, SD1);
                    return CL;
                }
                
                else
                    return null;
            }
            catch (Exception e)
            {
                // Logs only the message text and returns null. A DBNull in an ID column, which
                // makes Convert.ToInt32 throw, ends up here.
                GlobalMethods.WriteError(e.Message);
                return null;
            }
        }
        #endregion
        #region Get PatientDetail
        /// <summary>
        /// Get PatientDetail
        /// </summary>
        /// <returns>Return PatientDetailist object </returns>
        [System.Web.Services.WebMethod]
        public static PatientDetailList GetPatientDetail()
        {
            // Returns null without a session, but an empty or partial list on errors.
            if (!UserSession.CheckSession())
                return null;

            PatientDetailList PDL = new PatientDetailList();
            try
            {
                // Has no TOP clause, so every patient row in the user's permitted centres is read
                // and mapped. Rows whose CentreID is 0 are not included here, though
                // GetPatientByID accepts them.
                string PDQuery = "select * from View_GridPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1)";
                DataTable PDdt = AlertMessage.FillDataTable(PDQuery);
                for (int i = 0; i < PDdt.Rows.Count; i++)
                {
                    PatientDetail PD = new PatientDetail();

                    // Convert.ToInt32 throws on DBNull. The catch then returns the rows mapped up
                    // to that point, so a single bad row cuts the list short without telling the
                    // caller.
                    PD.PatientID = Convert.ToInt32(PDdt.Rows[i]["PatientID"]);
                    PD.UHID = PDdt.Rows[i]["UHID"].ToString();
                    PD.Title = Convert.ToInt32(PDdt.Rows[i]["Title"]);
                    PD.PatientName = PDdt.Rows[i]["PatientName"].ToString();
                    PD.GTitle = Convert.ToInt32(PDdt.Rows[i]["GTitle"]);
                    PD.GuardianName = PDdt.Rows[i]["GuardianName"].ToString();
                    PD.GuardianRelationID = Convert.ToInt32(PDdt.Rows[i]["GuardianRelationID"]);
                    PD.Mobile = PDdt.Rows[i]["Mobile"].ToString();
                    PD.EmailID = PDdt.Rows[i]["EmailID"].ToString();
                    PD.IDTypeID = Convert.ToInt32(PDdt.Rows[i]["IDTypeID"]);
                    PD.IDTypeNo = PDdt.Rows[i]["IDTypeNo"].ToString();
                    PD.CasteID = Convert.ToInt32(PDdt.Rows[i]["CasteID"]);
                    PD.ReligionID = Convert.ToInt32(PDdt.Rows[i]["ReligionID"]);
                    PD.GenderID = PDdt.Rows[i]["GenderID"].ToString();
                    PD.BloodGroupID = Convert.ToInt32(PDdt.Rows[i]["BloodGroupID"]);
                    PD.OccupationID = Convert.ToInt32(PDdt.Rows[i]["OccupationID"]);
                    PD.Address = PDdt.Rows[i]["Address"].ToString();
                    PD.PinCode = PDdt.Rows[i]["PinCode"].ToString();
                    PD.StateID = Convert.ToInt32(PDdt.Rows[i]["StateID"]);
                    PD.CityID = Convert.ToInt32(PDdt.Rows[i]["CityID"]);
                    PD.AreaID = Convert.ToInt32(PDdt.Rows[i]["AreaID"]);
                    PD.NationalityID = Convert.ToInt32(PDdt.Rows[i]["NationalityID"]);
                    PD.Remark = PDdt.Rows[i]["Remark"].ToString();
                    // The date is passed through the DataRow value's ToString with no explicit
                    // format, unlike GetPatientByID, which formats it as dd/MM/yyyy.
                    PD.RegistrationDate = PDdt.Rows[i]["RegistrationDate"].ToString();
                    PD.RegistrationTime = PDdt.Rows[i]["RegistrationTime"].ToString();
                    PD.PatientPhoto = PDdt.Rows[i]["PatientPhoto"].ToString();
                    PD.Active = Convert.ToBoolean(PDdt.Rows[i]["Active"]);
                    PDL.Add(PD);
                }
                return PDL;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Returns the partly filled list rather than null, so callers get whatever rows
                // were mapped before the failure.
                return PDL;
            }
        }
        [System.Web.Services.WebMethod]
        public static PatientDetail GetPatientByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            // Created before the query, so a missing, deleted or out-of-scope ID returns this
            // object with no fields filled from the database instead of null.
            PatientDetail PD = new PatientDetail();
            try
            {
                // Excludes soft-deleted rows (Deleted=0) and accepts a patient whose centre is 0
                // or is one the user holds with Status=1. ID is an int, so it goes into the SQL as
                // digits only.
                string PDQuery = "select * from Patient_PatientDetail with (nolock) where Deleted=0 and PatientID=" + ID + " and PatientID in (select PatientID from View_GridPatientDetail with (nolock) where CentreID=0 or CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1))";
                DataTable PDdt = AlertMessage.FillDataTable(PDQuery);
                // Each matching row overwrites the same object, so if more than one row came back
                // the last one would win.
                for (int i = 0; i < PDdt.Rows.Count; i++)
                {
                    PD.PatientID = Convert.ToInt32(PDdt.Rows[i]["PatientID"]);
                    PD.UHID = PDdt.Rows[i]["UHID"].ToString();
                    PD.Title = Convert.ToInt32(PDdt.Rows[i]["Title"]);
                    PD.PatientName = PDdt.Rows[i]["PatientName"].ToString();
                    PD.GTitle = Convert.ToInt32(PDdt.Rows[i]["GTitle"]);
                    PD.GuardianName = PDdt.Rows[i]["GuardianName"].ToString();
                    PD.GuardianRelationID = Convert.ToInt32(PDdt.Rows[i]["GuardianRelationID"]);
                    PD.Mobile = PDdt.Rows[i]["Mobile"].ToString();
                    PD.EmailID = PDdt.Rows[i]["EmailID"].ToString();
                    PD.IDTypeID = Convert.ToInt32(PDdt.Rows[i]["IDTypeID"]);
                    PD.IDTypeNo = PDdt.Rows[i]["IDTypeNo"].ToString();
                    PD.CasteID = Convert.ToInt32(PDdt.Rows[i]["CasteID"]);
                    PD.ReligionID = Convert.ToInt32(PDdt.Rows[i]["ReligionID"]);
                    PD.GenderID = PDdt.Rows[i]["GenderID"].ToString();
                    PD.BloodGroupID = Convert.ToInt32(PDdt.Rows[i]["BloodGroupID"]);
                    PD.OccupationID = Convert.ToInt32(PDdt.Rows[i]["OccupationID"]);
                    PD.Address = PDdt.Rows[i]["Address"].ToString();
                    PD.PinCode = PDdt.Rows[i]["PinCode"].ToString();
                    PD.StateID = Convert.ToInt32(PDdt.Rows[i]["StateID"]);
                    PD.CityID = Convert.ToInt32(PDdt.Rows[i]["CityID"]);
                    PD.AreaID = Convert.ToInt32(PDdt.Rows[i]["AreaID"]);
                    PD.NationalityID = Convert.ToInt32(PDdt.Rows[i]["NationalityID"]);
                    PD.Remark = PDdt.Rows[i]["Remark"].ToString();
                    // Formats the date as dd/MM/yyyy, the exact pattern SavePatient and
                    // UpdatePatient parse with ParseExact, so a loaded record can be sent back to
                    // Save unchanged.
                    PD.RegistrationDate = Convert.ToDateTime(PDdt.Rows[i]["RegistrationDate"]).ToString("dd/MM/yyyy");
                    PD.RegistrationTime = PDdt.Rows[i]["RegistrationTime"].ToString();
                    PD.PatientPhoto = PDdt.Rows[i]["PatientPhoto"].ToString();
                    PD.Active = Convert.ToBoolean(PDdt.Rows[i]["Active"]);
                }
                return PD;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // On a conversion error, returns the object with whatever fields were set before
                // the failing column.
                return PD;
            }
        }
        #endregion
        #region Delete PatientDetail
        /// <summary>
        /// Delete PatientDetail By ID
        /// </summary>
        /// <param name="ID">PatientID </param>
        [System.Web.Services.WebMethod]
        public static MessageDetail DeleteCentreByID(int ID)
        {
            // Soft-deletes a patient by setting Deleted=1 on Patient_PatientDetail. It checks the
            // session first, then the P_Delete right for this page.
            if (!UserSession.CheckSession())
                return null;
            MessageDetail outputMessage = new MessageDetail();
            // A denied request returns "Access Denied" with MessageID left at the MessageDetail
            // default.
            if (!UserSession.HasRight("Navigation/RegistrationDetail/PatientRegistration.aspx", "P_Delete"))
            {
                outputMessage.MessageName = "Access Denied";
                return outputMessage;
            }
            try
            {
                string Message = "";
                // Uses the same centre rule as GetPatientByID, centre 0 or a permitted centre. An
                // ID outside that scope updates no row.
                string query = "update Patient_PatientDetail set Deleted=1 where PatientID=" + ID + " and PatientID in (select PatientID from View_GridPatientDetail with (nolock) where CentreID=0 or CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1))";

                // The out Message is not inspected. MessageID 1 and "Delete Done" are returned
                // whenever Insert completes without throwing, whether or not any row changed.
                AlertMessage.Insert(query, out Message);
                outputMessage.MessageID = 1;
                outputMessage.MessageName = "Delete Done";
                return outputMessage;
            }
            catch (Exception e)
            {
                // MessageID 0 marks the exception path, which lets the client tell it apart from
                // success.
                outputMessage.MessageID = 0;
                outputMessage.MessageName = "Software Error";
                GlobalMethods.WriteError(e.Message);
                return outputMessage;
            }
            
           
        }
        #endregion
        #region Save Update PatientDetail

        [System.Web.Services.WebMethod]
        public static MessageDetail Save(PatientDetail obj, PatientRecordDetail objr)
        {

            // Built before the session check, but the no-session path still returns null, not this
            // object.
            MessageDetail outputMessage = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            // The required right depends on PatientID. 0 needs P_Save, because it creates a
            // record, and any other value needs P_Update.
            if (!UserSession.HasRight("Navigation/RegistrationDetail/PatientRegistration.aspx", obj.PatientID == 0 ? "P_Save" : "P_Update"))
            {
                // Denial returns an empty MessageName, the same as the exception path below, so
                // the client cannot tell lack of rights from a failed save by the message.
                outputMessage.MessageName = "";
                return outputMessage;
            }
            try
            {
                if (obj.PatientID == 0)
                {
                    // objr is attached only when creating a patient. On the update path it is not
                    // used.
                    obj.Patientdetail = objr;
                    // SavePatient returns 0 after logging its own error. Throwing sends control to
                    // the catch, which logs a second entry and returns an empty message.
                    if (SavePatient(obj) == 0)
                        throw new Exception("Patient save failed");
                    outputMessage.MessageName = "Save Done";
                }
                else
                {
                    // UpdatePatient also signals failure with 0, so an update is reported as
                    // failed if @PatientID comes back as 0.
                    if (UpdatePatient(obj) == 0)
                        throw new Exception("Patient update failed");
                    outputMessage.MessageName = "Modify Done";
                }
                return outputMessage;
            }
            catch (Exception ex)
            {
                outputMessage.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return outputMessage;
            }
            
        }
        #endregion
        #region Search Patient
        /// <summary>
        /// Search Patient
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string[] SearchPatient(string PatientDetail, string Type)
        {
            // Returns up to ten strings shaped "PatientName-PatientID" for an autocomplete list.
            // An empty array means no match.
            List<string> lstitems = new List<string>();
            DataTable dt = new DataTable();

            // Type "0" limits matches to patients registered today. Any other value, including
            // null, searches every date. The date expression gives today's server date as yyyyMMdd
            // text for the comparison.
            if (Type == "0")
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + SqlText(PatientDetail) + "%' and RegistrationDate='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'");
            else
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + SqlText(PatientDetail) + "%'");
            // The top 10 clause caps results in both branches. The name is matched as a substring
            // through LIKE '%term%', with apostrophes doubled by SqlText.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A patient named X with PatientID 42 becomes "X-42". If a name itself
                    // contains a hyphen, the ID is the part after the last hyphen.
                    lstitems.Add(string.Format("{0}-{1}", dt.Rows[i]["PatientName"].ToString(), dt.Rows[i]["PatientID"].ToString()));
                }
            }
            return lstitems.ToArray();
        }
        #endregion
        #region SavePatient

        public static int SavePatient(PatientDetail obj)
        {
            TransactionQueryList TQL = new TransactionQueryList();
            try
            {
                TransactionQuery TQ = new TransactionQuery();
                TQ.ProcedureName = "Pro_Patient_PatientDetail";
                // 0 is sent as the starting value, and @PatientID is registered in PrimaryKeyList
                // below before its value is read back after execution.
                TQ.SQLParameters.Add(new SQLParameter("@PatientID", 0));
                TQ.SQLParameters.Add(new SQLParameter("@UHID", obj.UHID));
                TQ.SQLParameters.Add(new SQLParameter("@Title", obj.Title));
                TQ.SQLParameters.Add(new SQLParameter("@PatientName", obj.PatientName));
                TQ.SQLParameters.Add(new SQLParameter("@GTitle", obj.GTitle));
                TQ.SQLParameters.Add(new SQLParameter("@GuardianName", obj.GuardianName));
                TQ.SQLParameters.Add(new SQLParameter("@GuardianRelationID", obj.GuardianRelationID));
                TQ.SQLParameters.Add(new SQLParameter("@Mobile", obj.Mobile));
                TQ.SQLParameters.Add(new SQLParameter("@EmailID", obj.EmailID));
                TQ.SQLParameters.Add(new SQLParameter("@IDTypeID", obj.IDTypeID));
                TQ.SQLParameters.Add(new SQLParameter("@IDTypeNo", obj.IDTypeNo));
                TQ.SQLParameters.Add(new SQLParameter("@CasteID", obj.CasteID));
                TQ.SQLParameters.Add(new SQLParameter("@ReligionID", obj.ReligionID));
                TQ.SQLParameters.Add(new SQLParameter("@GenderID", obj.GenderID));
                TQ.SQLParameters.Add(new SQLParameter("@BloodGroupID", obj.BloodGroupID));
                TQ.SQLParameters.Add(new SQLParameter("@OccupationID", obj.OccupationID));
                TQ.SQLParameters.Add(new SQLParameter("@Address", obj.Address));
                TQ.SQLParameters.Add(new SQLParameter("@PinCode", obj.PinCode));
                TQ.SQLParameters.Add(new SQLParameter("@StateID", obj.StateID));
                TQ.SQLParameters.Add(new SQLParameter("@CityID", obj.CityID));
                TQ.SQLParameters.Add(new SQLParameter("@AreaID", obj.AreaID));
                TQ.SQLParameters.Add(new SQLParameter("@NationalityID", obj.NationalityID));
                TQ.SQLParameters.Add(new SQLParameter("@Remark", obj.Remark));
                // obj.RegistrationDate must match dd/MM/yyyy under the invariant culture. Any
                // other shape throws FormatException, which makes this method return 0.
                TQ.SQLParameters.Add(new SQLParameter("@RegistrationDate", DateTime.ParseExact(obj.RegistrationDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // Ignores the client's RegistrationTime. Formatting the server clock as HH:mm:ss
                // and parsing it back drops the fractional seconds, and because the pattern has no
                // date part, the parsed DateTime carries the current date.
                TQ.SQLParameters.Add(new SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                TQ.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                // The acting user comes from the session, not from the posted object.
                TQ.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                TQ.SQLParameters.Add(new SQLParameter("@Action", "I"));
                // Only the insert path registers @PatientID in PrimaryKeyList. UpdatePatient sends
                // the existing ID and does not add it.
                TQ.PrimaryKeyList.Add(new Key("@PatientID"));
                TQL.Add(TQ);
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(TQL);
                // Reads @PatientID from the parameter list after ExecuteNonQuery. A null value
                // would convert to 0 and be reported by Save as a failure.
                return System.Convert.ToInt32(TQL[0].SQLParameters.GetParameterByName("@PatientID").ParameterValue);
            }
            catch (Exception e)
            {
                GlobalMethods.WriteError(e.Message);
                return 0;
            }

        }
        #endregion
        #region UpdatePatient


        /// <summary>
        /// Sends the same parameter set as SavePatient, in the same order, but passes the existing
        /// PatientID, uses Action "U" and adds no PrimaryKeyList entry.
        /// </summary>
        public static int UpdatePatient(PatientDetail obj)
        {
            TransactionQueryList TQL = new TransactionQueryList();
            try
            {
                TransactionQuery TQ = new TransactionQuery();
                TQ.ProcedureName = "Pro_Patient_PatientDetail";

                TQ.SQLParameters.Add(new SQLParameter("@PatientID", obj.PatientID));

                TQ.SQLParameters.Add(new SQLParameter("@UHID", obj.UHID));
                TQ.SQLParameters.Add(new SQLParameter("@Title", obj.Title));
                TQ.SQLParameters.Add(new SQLParameter("@PatientName", obj.PatientName));
                TQ.SQLParameters.Add(new SQLParameter("@GTitle", obj.GTitle));
                TQ.SQLParameters.Add(new SQLParameter("@GuardianName", obj.GuardianName));
                TQ.SQLParameters.Add(new SQLParameter("@GuardianRelationID", obj.GuardianRelationID));
                TQ.SQLParameters.Add(new SQLParameter("@Mobile", obj.Mobile));
                TQ.SQLParameters.Add(new SQLParameter("@EmailID", obj.EmailID));
                TQ.SQLParameters.Add(new SQLParameter("@IDTypeID", obj.IDTypeID));
                TQ.SQLParameters.Add(new SQLParameter("@IDTypeNo", obj.IDTypeNo));
                TQ.SQLParameters.Add(new SQLParameter("@CasteID", obj.CasteID));
                TQ.SQLParameters.Add(new SQLParameter("@ReligionID", obj.ReligionID));
                TQ.SQLParameters.Add(new SQLParameter("@GenderID", obj.GenderID));
                TQ.SQLParameters.Add(new SQLParameter("@BloodGroupID", obj.BloodGroupID));
                TQ.SQLParameters.Add(new SQLParameter("@OccupationID", obj.OccupationID));
                TQ.SQLParameters.Add(new SQLParameter("@Address", obj.Address));
                TQ.SQLParameters.Add(new SQLParameter("@PinCode", obj.PinCode));
                TQ.SQLParameters.Add(new SQLParameter("@StateID", obj.StateID));
                TQ.SQLParameters.Add(new SQLParameter("@CityID", obj.CityID));
                TQ.SQLParameters.Add(new SQLParameter("@AreaID", obj.AreaID));
                TQ.SQLParameters.Add(new SQLParameter("@NationalityID", obj.NationalityID));
                TQ.SQLParameters.Add(new SQLParameter("@Remark", obj.Remark));
                // The date is parsed with the same exact dd/MM/yyyy rule as on insert, so a record
                // loaded through GetPatientByID can be posted back unchanged.
                TQ.SQLParameters.Add(new SQLParameter("@RegistrationDate", DateTime.ParseExact(obj.RegistrationDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // Each update stores the current server time as RegistrationTime, replacing the
                // value saved on insert.
                TQ.SQLParameters.Add(new SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                TQ.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                TQ.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                TQ.SQLParameters.Add(new SQLParameter("@Action", "U"));

                TQL.Add(TQ);
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(TQL);
                // Returns the @PatientID value after the call. Save treats 0 as a failed update.
                return Convert.ToInt32(TQL[0].SQLParameters.GetParameterByName("@PatientID").ParameterValue);
            }
            catch (Exception e)
            {
                GlobalMethods.WriteError(e.Message);
                // Logs and returns 0, which Save turns into its own exception and empty message.
                return 0;
            }

        }
        #endregion
        #region Get Advance Patient
        /// <summary>
        /// Lists up to 50 patients from permitted centres registered between two dd/MM/yyyy dates
        /// whose patientfilter column contains the given text.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PatientDetailList GetAdvancePatientDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!UserSession.CheckSession())
                return null;

            PatientDetailList PDL = new PatientDetailList();
            try
            {
                // Both dates are converted to yyyyMMdd text, and BETWEEN includes both ends. A
                // FromDate later than ToDate matches nothing. A date in any other format throws
                // FormatException, and the catch then returns an empty list.
                string PDQuery = "select top 50 * from View_PatientDatatableFilter with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and RegistrationDate Between '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientfilter like '%" + SqlText(PatientFilter) + "%'";
                DataTable PDdt = AlertMessage.FillDataTable(PDQuery);
                for (int i = 0; i < PDdt.Rows.Count; i++)
                {
                    PatientDetail PD = new PatientDetail();


                    PD.PatientID = Convert.ToInt32(PDdt.Rows[i]["PatientID"]);
                    PD.UHID = PDdt.Rows[i]["UHID"].ToString();
                    PD.Title = Convert.ToInt32(PDdt.Rows[i]["Title"]);
                    PD.PatientName = PDdt.Rows[i]["PatientName"].ToString();
                    PD.GTitle = Convert.ToInt32(PDdt.Rows[i]["GTitle"]);
                    PD.GuardianName = PDdt.Rows[i]["GuardianName"].ToString();
                    PD.GuardianRelationID = Convert.ToInt32(PDdt.Rows[i]["GuardianRelationID"]);
                    PD.Mobile = PDdt.Rows[i]["Mobile"].ToString();
                    PD.EmailID = PDdt.Rows[i]["EmailID"].ToString();
                    PD.IDTypeID = Convert.ToInt32(PDdt.Rows[i]["IDTypeID"]);
                    PD.IDTypeNo = PDdt.Rows[i]["IDTypeNo"].ToString();
                    PD.CasteID = Convert.ToInt32(PDdt.Rows[i]["CasteID"]);
                    PD.ReligionID = Convert.ToInt32(PDdt.Rows[i]["ReligionID"]);
                    PD.GenderID = PDdt.Rows[i]["GenderID"].ToString();
                    PD.BloodGroupID = Convert.ToInt32(PDdt.Rows[i]["BloodGroupID"]);
                    PD.OccupationID = Convert.ToInt32(PDdt.Rows[i]["OccupationID"]);
                    PD.Address = PDdt.Rows[i]["Address"].ToString();
                    PD.PinCode = PDdt.Rows[i]["PinCode"].ToString();
                    PD.StateID = Convert.ToInt32(PDdt.Rows[i]["StateID"]);
                    PD.CityID = Convert.ToInt32(PDdt.Rows[i]["CityID"]);
                    PD.AreaID = Convert.ToInt32(PDdt.Rows[i]["AreaID"]);
                    PD.NationalityID = Convert.ToInt32(PDdt.Rows[i]["NationalityID"]);
                    PD.Remark = PDdt.Rows[i]["Remark"].ToString();
                    // As in GetPatientDetail, the date is returned through ToString with no
                    // explicit format.
                    PD.RegistrationDate = PDdt.Rows[i]["RegistrationDate"].ToString();
                    PD.RegistrationTime = PDdt.Rows[i]["RegistrationTime"].ToString();
                    PD.PatientPhoto = PDdt.Rows[i]["PatientPhoto"].ToString();
                    PD.Active = Convert.ToBoolean(PDdt.Rows[i]["Active"]);
                    PDL.Add(PD);
                }
                return PDL;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Returns the rows mapped before any failure, or an empty list if the query or the
                // date parsing failed.
                return PDL;
            }
        }
        #endregion
        #region For Update PatientPic
        /// <summary>
        /// For Update PatientPic
        /// </summary>
        /// <param name="logopath"> Photo Path of the Patient</param>
        /// <param name="PatientID"> Patient whose photo has to be updated</param>
        /// <returns>Return MessageDetail Object after Updating PatientDetail</returns>
        [System.Web.Services.WebMethod]
        public static object UpdatePatientPic(string logopath, string PatientID)
        {
            // Writes a stored photo path into PatientPhoto for one patient. It checks only the
            // session, and the text from AlertMessage.Insert is returned as MessageName.
            MessageDetail outputMessage = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            try
            {
                string Result = string.Empty;
                string sqlCMD = "";
                // PatientID arrives as a string and is compared as a quoted literal, with
                // apostrophes doubled like the path. A nonnumeric ID matches no row or fails on
                // the database side.
                sqlCMD = "update Patient_PatientDetail set PatientPhoto='" + SqlText(logopath) + "' where PatientID='" + SqlText(PatientID) + "'";
                AlertMessage.Insert(sqlCMD, out Result);
                // The Result text from Insert is passed to the client as is. The exception path
                // below returns an empty MessageName.
                outputMessage.MessageName = Result;
                return outputMessage;
            }
            catch (Exception ex)
            {
                outputMessage.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return outputMessage;
            }
        }
        #endregion
    }
}
