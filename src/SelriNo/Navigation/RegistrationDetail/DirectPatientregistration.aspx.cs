/*
 * Serves a patient registration page and the AJAX endpoints behind it. Page_Load checks the
 * session, decodes the navigation id from the query string and copies the user's save, update,
 * delete and print flags into hidden fields for the page script. The static WebMethods fill
 * dropdowns, list, search and fetch patients, and soft-delete them, and each patient query is
 * limited to centres that Company_CentrePermissionDetail grants the current user with Status 1.
 * Save chooses insert or update from PatientID, attaches the separately posted record object, and
 * hands the pair to SavePatient or UpdatePatient. Each of those queues two stored-procedure calls,
 * patient first and record second, and runs them through ExecuteQuery.ExecuteNonQuery, with dates
 * crossing the wire as dd/MM/yyyy strings.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Newtonsoft.Json;
using QRCoder;
using Security.BusinessLogic.UserAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelriNo.Navigation.RegistrationDetail
{
    /// <summary>
    /// The instance handles only the page request itself; every WebMethod is static, so it cannot
    /// read page fields and takes the current user from GlobalProperties and UserSession instead.
    /// </summary>
    public class DirectPatientregistration : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        protected HiddenField hdfpatientid;
        protected HiddenField hdfrecordid;
        /// <summary>
        /// hdfadd, hdfupdate, hdfprint and hdfdelete receive the P_Save, P_Update, P_Print and
        /// P_Delete column text in SetPermissionDetail so the page script can read the user's
        /// rights; Save and the two delete methods check rights again on the server through
        /// UserSession.HasRight.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        /// <summary>
        /// Runs on every request for the page and either fills the permission fields or redirects;
        /// it loads no patient data, which the client fetches through the WebMethods below.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Sits before the try, so a missing session goes to the start page. Response.Redirect
            // with a single argument ends the response, so nothing below runs in that case.
            if (GlobalProperties.SessionView() == false) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation value is decoded with Security.Encryption.Decode and converted
                // with Convert.ToInt16. A missing value throws on ToString, and text that does not
                // come out as a number from -32768 to 32767 throws as well, so each of these ends
                // in the catch and the access-denied redirect. Because the result is an int, only
                // digits and an optional minus sign reach the permission query.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                // Replaced by one of the two queries below; the empty table is never read.
                DataTable Resource = new DataTable();

                // UserType 0 looks the permission up by the user's role, any other UserType by the
                // user's own id. Both branches read View_NavigationPermission, so
                // SetPermissionDetail finds the same columns either way.
                if (GlobalProperties.UserLogin.UserType == 0)
                    Resource = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString() + "");
                else Resource = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString() + "");
                // An empty result throws inside SetPermissionDetail, and that exception is turned
                // into the access-denied redirect below, so a user with no permission row for this
                // navigation id never sees the page.
                SetPermissionDetail(Resource);
            }
            catch (Exception ex)
            {
                // Any failure in the block, whether decoding, the query or the permission copy, is
                // treated as lack of access. The exception is not logged here, though
                // SetPermissionDetail logs its own before rethrowing.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the first permission row into the hidden fields. Only row 0 is read, so if the
        /// view returns several rows the others are ignored. Rows[0] on an empty table throws; the
        /// message goes to the error log and the exception is rethrown for Page_Load to handle.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // ToString keeps the column's text form: a bit column arrives as True or False,
                // and a DBNull as an empty string. The page script receives that text unchanged.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                // Logged here and then rethrown, so the caller still sees the original exception.
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        #region BindCombobox
        /// <summary>
        /// Returns the option list for the dropdown named by BindFor. Each list that is built
        /// carries a placeholder with id 0 and text choose at index 0. An unknown BindFor, a
        /// missing session or any exception gives null, so the caller has to treat null as no data.
        /// Code is read only by the head-detail branch; the other branches ignore it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor,string Code)
        {
            // A missing session yields null before any query runs, the same result the client gets
            // for an unknown BindFor or an error.
            if (!UserSession.CheckSession()) return null;
            else
            {
                try
            {
                // Thirteen dropdown names share one lookup, View_HeadDetail, and differ only in
                // the HeadCode the client sends as Code. A new dropdown that uses head details
                // needs its name added to this condition, or it falls through to the null at the
                // end.
                if (BindFor == "ddltitle" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" ||
                    BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" ||
                    BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype"
                     || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                    {
                    HeadDetailList CMP = new HeadDetailList();
                    // A null Code becomes an empty string, and each single quote is doubled so it
                    // stays inside the SQL literal. For example, the code A'B is sent as 'A''B',
                    // which the server reads back as A'B.
                    string Query = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                    DataTable Resource = AlertMessage.FillDataTable(Query);
                    // One option per returned row, in the order the view returns them; no sort is
                    // applied here.
                    for (int i = 0; i < Resource.Rows.Count; i++)
                    {
                        HeadDetail CM = new HeadDetail();
                        // Convert.ToInt32 throws on a DBNull or non-numeric id, which sends the
                        // whole call to the catch and returns null rather than a partial list.
                        CM.HeadDetailID = Convert.ToInt32(Resource.Rows[i]["HeadDetailID"]);
                        CM.HeadDetailName = Resource.Rows[i]["HeadDetailName"].ToString();
                       
                        CMP.Add(CM);
                    }
                    // The placeholder is inserted after the loop at position 0, so it stays first
                    // whatever order the query returns. The client can read id 0 as nothing
                    // selected.
                    HeadDetail lCM = new HeadDetail();
                    lCM.HeadDetailID = 0;
                    lCM.HeadDetailName = "choose";
                
                    CMP.Insert(0, lCM);
                    return CMP;
                }
               else if (BindFor == "ddlstate")
                {
                    StateDetailList StateDetailList = new StateDetailList();
                    // Only rows with Active '1' and Deleted 0 are offered, and states are not
                    // narrowed by centre or user.
                    string Query = "select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";


                    DataTable Resource = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < Resource.Rows.Count; i++)
                    {
                        StateDetail StateDetail = new StateDetail();
                        StateDetail.StateName = Resource.Rows[i]["State"].ToString();
                        StateDetail.StateID = Convert.ToInt32(Resource.Rows[i]["StateID"]);
                        StateDetailList.Add(StateDetail);
                    }
                    StateDetail l = new StateDetail();
                    l.StateID = 0;
                    l.StateName = "choose";
                    StateDetailList.Insert(0, l);
                    return StateDetailList;
                }
               else if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList CM = new ConsutantDetailList();
                    // Every active, undeleted doctor is listed whatever the centre; DoctorID
                    // becomes the option value and DoctorName the text.
                    string Query = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable Resource = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < Resource.Rows.Count; i++)
                    {
                        ConsutantDetail ConsutantDetail = new ConsutantDetail();
                        ConsutantDetail.DoctorName = Resource.Rows[i]["DoctorName"].ToString();
                        ConsutantDetail.DoctorID = Convert.ToInt32(Resource.Rows[i]["DoctorID"]);
                        CM.Add(ConsutantDetail);
                    }
                    ConsutantDetail l = new ConsutantDetail();
                    l.DoctorID = 0;
                    l.DoctorName = "choose";
                    CM.Insert(0, l);
                    return CM;
                }
               else if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList CentreInfoDetailList = new CentreInfoDetailList();
                    // Centres are limited to those for which the current user holds a permission
                    // row with Status 1, and to active, undeleted centres. A user with no such row
                    // gets a list that holds only the placeholder.
                    string Query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable Resource = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < Resource.Rows.Count; i++)
                    {
                        CentreInfoDetail CentreInfoDetail = new CentreInfoDetail();
                        CentreInfoDetail.CentreID = Convert.ToInt32(Resource.Rows[i]["CentreID"]);
                        CentreInfoDetail.CentreName = Resource.Rows[i]["CentreName"].ToString();
                        CentreInfoDetailList.Add(CentreInfoDetail);
                    }
                    CentreInfoDetail l = new CentreInfoDetail();
                    l.CentreID = 0;
                    l.CentreName = "choose";
                    CentreInfoDetailList.Insert(0, l);
                    return CentreInfoDetailList;
                }
               else if (BindFor == "ddltpasponser")
                {
                    TPADetailSponserList TPADetailSponserList = new TPADetailSponserList();
                    // Same active and undeleted filter as states and doctors; TPASponsorID becomes
                    // the option value and SponsorName the text.
                    string Query = "select * from TPAMaster_TPADetail with (nolock) where Active='1' and Deleted=0";


                    DataTable Resource = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < Resource.Rows.Count; i++)
                    {
                        TPADetailSponser TPADetailSponser = new TPADetailSponser();
                        TPADetailSponser.SponsorName = Resource.Rows[i]["SponsorName"].ToString();
                        TPADetailSponser.TPASponsorID = Convert.ToInt32(Resource.Rows[i]["TPASponsorID"]);
                        TPADetailSponserList.Add(TPADetailSponser);
                    }
                    TPADetailSponser l = new TPADetailSponser();
                    l.TPASponsorID = 0;
                    l.SponsorName = "choose";
                    TPADetailSponserList.Insert(0, l);
                    return TPADetailSponserList;
                }

                // Reached only when BindFor matches none of the names above.
                return null;
                }

            catch (Exception ex)
            {
                // The error is logged and swallowed, so the client sees only a null result and no
                // message.
                GlobalMethods.WriteError(ex.Message);
                return null;

            }
            }
        }
        #endregion
        #region RoleDetail
        public static int SavePatient(PatientDetail obj)
        {
            // Queries run in the order they are added; the record query depends on the patient
            // query being at index 0.
            TransactionQueryList objTranscation = new TransactionQueryList();
            try
            {

                #region Patientdetail
                TransactionQuery objTransQueryRole = new TransactionQuery();

                objTransQueryRole.ProcedureName = "Pro_Patient_PatientDetail";
                // PatientID starts at 0 and is registered below as this query's key. After
                // execution the method reads @PatientID back from this same query object, so the
                // new id is expected to be written into this parameter.
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@PatientID", 0));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@UHID", obj.UHID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Title", obj.Title));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@PatientName", obj.PatientName));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GTitle", obj.GTitle));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianName", obj.GuardianName));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianRelationID", obj.GuardianRelationID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Mobile", obj.Mobile));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@EmailID", obj.EmailID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@IDTypeID", obj.IDTypeID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@IDTypeNo", obj.IDTypeNo));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@CasteID", obj.CasteID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@ReligionID", obj.ReligionID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GenderID", obj.GenderID));

                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@BloodGroupID", obj.BloodGroupID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@OccupationID", obj.OccupationID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Address", obj.Address));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@PinCode", obj.PinCode));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@StateID", obj.StateID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@CityID", obj.CityID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@AreaID", obj.AreaID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@NationalityID", obj.NationalityID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Remark", obj.Remark));
                // Val ends up true when GlobalProperties.SettingDetail holds at least one active
                // entry with SettingCode PBP, because the Where keeps only active entries and the
                // loop copies their Active flag. With no such entry it stays false.
                bool Val = false;
                IEnumerable<SettingInfo> settingdetail = GlobalProperties.SettingDetail.Where(o => o.SettingCode == "PBP" && o.Active);
                foreach (var item in settingdetail)
                { Val = item.Active;
                }
                

                // With the setting off, the registration date is today: formatting DateTime.Now as
                // dd/MM/yyyy and parsing it back keeps only the date, so a save at 14:35 stores
                // that day at midnight. With the setting on, the client's RegistrationDate is used
                // instead.
                if (Val == false)
                { objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture))); 
                        // Parsing a time-only string fills in the current date and drops fractions
                        // of a second, so the value carries today's date plus the hour, minute and
                        // second of the save.
                        objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", CultureInfo.InvariantCulture))); 
                         }
                else { 
                    // obj.RegistrationDate must be a two-digit day, a two-digit month and a
                    // four-digit year separated by slashes. Any other shape, an empty string or
                    // null throws, which the catch turns into a return of 0.
                    objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationDate", DateTime.ParseExact(obj.RegistrationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", CultureInfo.InvariantCulture))); }
             
               
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                // The logged-in user's id is stamped on the row; it is not taken from the posted
                // object.
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                // Marks @PatientID as the key this query produces. The record query below refers
                // to it by name through its foreign-key entry.
                objTransQueryRole.PrimaryKeyList.Add(new Database.Common.Key("@PatientID"));
                objTranscation.Add(objTransQueryRole);
                #endregion
                // Index in objTranscation of the query that supplies the key for the record query.
                // 0 is the patient query added above, so this must change if the queries are
                // reordered or another query is inserted before it.
                int bookingrecordindex2 = 0;
                #region Patientdetail
                TransactionQuery objTransQueryBankDetail = new TransactionQuery();

                objTransQueryBankDetail.ProcedureName = "Pro_Patient_PatientRecordDetail";
                // RecordID is 0 for a new record. Unlike @PatientID it is not registered as a key,
                // so this method never reads the new record id back.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@RecordID", 0));
                // Centre, marital status, emergency contact and doctor come from the patient
                // object, not the record object, although they are stored through the record
                // procedure.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@CentreID", obj.CentreID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MartialStatusID", obj.MartialStatusID));

                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@EPersonName", obj.EPersonName));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@EMobileNo", obj.EMobileNo));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@DoctorID", obj.DoctorID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@DoctorName", obj.DoctorName));

               
                // @PID starts at 0, and the foreign-key entry ties it to @PatientID of the query
                // at PrimaryKeyQueryIndex. That is how the record is linked to the patient
                // inserted in the same batch, and why the patient query has to come first.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PID", 0));
                objTransQueryBankDetail.ForeignKeyList.Add(new ForeignKey("@PID", "@PatientID"));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@Type",obj.Patientdetail.Type));
                // Nullable string fields of the record are sent as an empty string when null, so
                // the procedure never gets a null for them; values are not trimmed or
                // length-checked.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@VisitNo",obj.Patientdetail.VisitNo == null ? "" :obj.Patientdetail.VisitNo));

                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@IsMLC",obj.Patientdetail.IsMLC));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MLCID",obj.Patientdetail.MLCID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MLCType",obj.Patientdetail.MLCType == null ? "" : obj.Patientdetail.MLCType));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MCLAccidentPlace",obj.Patientdetail.MCLAccidentPlace == null ? "" : obj.Patientdetail.MCLAccidentPlace));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MLCPoliceStation",obj.Patientdetail.MLCPoliceStation == null ? "" : obj.Patientdetail.MLCPoliceStation));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MLCRemarks",obj.Patientdetail.MLCRemarks == null ? "" : obj.Patientdetail.MLCRemarks));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@MLCCertificateStatus",obj.Patientdetail.MLCCertificateStatus == null ? "" : obj.Patientdetail.MLCCertificateStatus));
                // Age parts are passed as the client computed them; nothing here checks them
                // against DOB.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@AgeYear",obj.Patientdetail.AgeYear));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@AgeMonth",obj.Patientdetail.AgeMonth));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@AgeDay",obj.Patientdetail.AgeDay));
                // DOB has no null fallback here, unlike the discharge dates below. A null or
                // malformed DOB throws, SavePatient returns 0, and Save reports the save as
                // failed.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@DOB",DateTime.ParseExact(obj.Patientdetail.DOB, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@Mobile",obj.Patientdetail.Mobile == null ? "" : obj.Patientdetail.Mobile));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@KinRelationID",obj.Patientdetail.KinRelationID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@KinName",obj.Patientdetail.KinName == null ? "" : obj.Patientdetail.KinName));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@KinMobile",obj.Patientdetail.KinMobile == null ? "" : obj.Patientdetail.KinMobile));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@KinAddress",obj.Patientdetail.KinAddress == null ? "" : obj.Patientdetail.KinAddress));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PatientCategoryID",obj.Patientdetail.PatientCategoryID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@IsVIP",obj.Patientdetail.IsVIP));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@IsPoor",obj.Patientdetail.IsPoor));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianRelationID",obj.Patientdetail.GuardianRelationID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianName",obj.Patientdetail.GuardianName == null ? "" : obj.Patientdetail.GuardianName));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianMobile",obj.Patientdetail.GuardianMobile == null ? "" : obj.Patientdetail.GuardianMobile));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@TPASponsorID",obj.Patientdetail.TPASponsorID));
                // ConsultationDate is likewise required in dd/MM/yyyy form on insert; null or
                // empty throws.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@ConsultationDate",DateTime.ParseExact(obj.Patientdetail.ConsultationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@Remark",obj.Patientdetail.Remark == null ? "" : obj.Patientdetail.Remark));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@DutyDoctorID", obj.Patientdetail.DutyDoctorID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@ReferredDoctorID",obj.Patientdetail.ReferredDoctorID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@Active",obj.Patientdetail.Active));
                // A null discharge date is replaced with a fixed fallback date string before
                // parsing, so a new, undischarged record still gets a valid date value. An empty
                // string is not replaced and throws.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeDate", DateTime.ParseExact(obj.Patientdetail.InitiateDischargeDate == null ? "01/01/1990" : obj.Patientdetail.InitiateDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeDoctorID",obj.Patientdetail.InitiateDischargeDoctorID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeUserID",obj.Patientdetail.InitiateDischargeUserID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeRemarks", obj.Patientdetail.InitiateDischargeRemarks == null ? "" : obj.Patientdetail.InitiateDischargeRemarks));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@FinalizebedDischargeDate", DateTime.ParseExact(obj.Patientdetail.FinalizebedDischargeDate == null ? "01/01/1990" : obj.Patientdetail.FinalizebedDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@FinalizebedDischargeUserID",obj.Patientdetail.FinalizebedDischargeUserID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@FinalizebedDischargeRemarks",obj.Patientdetail.FinalizebedDischargeRemarks == null ? "" : obj.Patientdetail.FinalizebedDischargeRemarks));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischType",obj.Patientdetail.PhysicalDischType));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeDate", DateTime.ParseExact(obj.Patientdetail.PhysicalDischargeDate == null ? "01/01/1990" : obj.Patientdetail.PhysicalDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeDoctorID",obj.Patientdetail.PhysicalDischargeDoctorID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeUserID",obj.Patientdetail.PhysicalDischargeUserID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeRemarks", obj.Patientdetail.PhysicalDischargeRemarks == null ? "" : obj.Patientdetail.PhysicalDischargeRemarks));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@AdmitBedID",obj.Patientdetail.AdmitBedID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@CurrentBedID",obj.Patientdetail.CurrentBedID));

                // As on the patient query, the acting user comes from the login, not the posted
                // data.
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                objTransQueryBankDetail.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                objTransQueryBankDetail.PrimaryKeyQueryIndex = bookingrecordindex2;
                objTranscation.Add(objTransQueryBankDetail);
                #endregion


                // Both queries run in one call. If it throws, the catch logs the message and
                // returns 0, and the patient id is not read.
                ExecuteQuery.ExecuteNonQuery(objTranscation);
                // Index 0 is the patient query. The value written back into its @PatientID
                // parameter is converted to int, so a null or non-numeric value also throws and
                // ends in a return of 0.
                return Convert.ToInt32(objTranscation[0].SQLParameters.GetParameterByName("@PatientID").ParameterValue);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // 0 is the failure signal that Save turns back into an exception.
                return 0;
            }

        }
        public static int UpdatePatient(PatientDetail obj)
        {
            TransactionQueryList objTranscation = new TransactionQueryList();
            try
            {
                #region PatientDetail
                TransactionQuery objTransQueryRole = new TransactionQuery();

                objTransQueryRole.ProcedureName = "Pro_Patient_PatientDetail";
                // The patient query registers no key here, because the patient already exists and
                // its id is passed in directly.
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@PatientID", obj.PatientID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@UHID", obj.UHID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Title", obj.Title));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@PatientName", obj.PatientName));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GTitle", obj.GTitle));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianName", obj.GuardianName));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianRelationID", obj.GuardianRelationID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Mobile", obj.Mobile));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@EmailID", obj.EmailID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@IDTypeID", obj.IDTypeID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@IDTypeNo", obj.IDTypeNo));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@CasteID", obj.CasteID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@ReligionID", obj.ReligionID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@GenderID", obj.GenderID));

                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@BloodGroupID", obj.BloodGroupID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@OccupationID", obj.OccupationID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Address", obj.Address));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@PinCode", obj.PinCode));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@StateID", obj.StateID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@CityID", obj.CityID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@AreaID", obj.AreaID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@NationalityID", obj.NationalityID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Remark", obj.Remark));

                // RegistrationDate is always taken from the client on update, in dd/MM/yyyy form,
                // whatever the PBP setting that SavePatient checks. GetPatientByID returns it in
                // that same form, so an unedited value round-trips.
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationDate", DateTime.ParseExact(obj.RegistrationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                // The registration time is replaced with the current time of day on every update.
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", CultureInfo.InvariantCulture)));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                objTransQueryRole.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "U"));
                objTranscation.Add(objTransQueryRole);
                #endregion

                int bookingrecordindex = 0;
                #region PatientDetail
                TransactionQuery objTransQueryRoleRecord = new TransactionQuery();

                objTransQueryRoleRecord.ProcedureName = "Pro_Patient_PatientRecordDetail";

                // Unlike the insert, the record id must be a real one; with 0 the procedure is
                // still told to update.
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@RecordID", obj.Patientdetail.RecordID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@CentreID", obj.CentreID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MartialStatusID", obj.MartialStatusID));

                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@EPersonName", obj.EPersonName));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@EMobileNo", obj.EMobileNo));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@DoctorID", obj.DoctorID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@DoctorName", obj.DoctorName));


                // @PID is set straight from obj.PatientID with no foreign-key entry, since both
                // ids are already known before execution.
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PID", obj.PatientID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@Type", obj.Patientdetail.Type));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@VisitNo",obj.Patientdetail.VisitNo == null ? "" : obj.Patientdetail.VisitNo));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@IsMLC", obj.Patientdetail.IsMLC));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MLCID", obj.Patientdetail.MLCID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MLCType",obj.Patientdetail.MLCType == null ? "" : obj.Patientdetail.MLCType));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MCLAccidentPlace",obj.Patientdetail.MCLAccidentPlace == null ? "" : obj.Patientdetail.MCLAccidentPlace));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MLCPoliceStation",obj.Patientdetail.MLCPoliceStation == null ? "" : obj.Patientdetail.MLCPoliceStation));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MLCRemarks", obj.Patientdetail.MLCRemarks == null ? "" : obj.Patientdetail.MLCRemarks));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@MLCCertificateStatus", obj.Patientdetail.MLCCertificateStatus == null ? "" : obj.Patientdetail.MLCCertificateStatus));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@AgeYear", obj.Patientdetail.AgeYear));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@AgeMonth",obj.Patientdetail.AgeMonth));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@AgeDay", obj.Patientdetail.AgeDay));
                // Unlike SavePatient, a null DOB here falls back to the fixed date string instead
                // of throwing; an empty string still throws.
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@DOB",DateTime.ParseExact(obj.Patientdetail.DOB == null ? "01/01/1990" : obj.Patientdetail.DOB, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@Mobile",obj.Patientdetail.Mobile == null ? "" : obj.Patientdetail.Mobile));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@KinRelationID",obj.Patientdetail.KinRelationID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@KinName",obj.Patientdetail.KinName == null ? "" : obj.Patientdetail.KinName));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@KinMobile",obj.Patientdetail.KinMobile == null ? "" : obj.Patientdetail.KinMobile));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@KinAddress",obj.Patientdetail.KinAddress == null ? "" : obj.Patientdetail.KinAddress));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PatientCategoryID",obj.Patientdetail.PatientCategoryID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@IsVIP",obj.Patientdetail.IsVIP));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@IsPoor",obj.Patientdetail.IsPoor));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianRelationID",obj.Patientdetail.GuardianRelationID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianName",obj.Patientdetail.GuardianName == null ? "" : obj.Patientdetail.GuardianName));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@GuardianMobile",obj.Patientdetail.GuardianMobile == null ? "" : obj.Patientdetail.GuardianMobile));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@TPASponsorID",obj.Patientdetail.TPASponsorID));
                // ConsultationDate gets the same null fallback on update that it lacks on insert.
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@ConsultationDate", DateTime.ParseExact(obj.Patientdetail.ConsultationDate == null ? "01/01/1990" : obj.Patientdetail.ConsultationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@Remark",obj.Patientdetail.Remark == null ? "" : obj.Patientdetail.Remark));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@DutyDoctorID",obj.Patientdetail.DutyDoctorID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@ReferredDoctorID",obj.Patientdetail.ReferredDoctorID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@Active",obj.Patientdetail.Active));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeDate", DateTime.ParseExact(obj.Patientdetail.InitiateDischargeDate == null ? "01/01/1990" : obj.Patientdetail.InitiateDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeDoctorID",obj.Patientdetail.InitiateDischargeDoctorID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeUserID",obj.Patientdetail.InitiateDischargeUserID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@InitiateDischargeRemarks",obj.Patientdetail.InitiateDischargeRemarks == null ? "" : obj.Patientdetail.InitiateDischargeRemarks));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@FinalizebedDischargeDate", DateTime.ParseExact(obj.Patientdetail.FinalizebedDischargeDate == null? "01/01/1990" :obj.Patientdetail.FinalizebedDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@FinalizebedDischargeUserID",obj.Patientdetail.FinalizebedDischargeUserID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@FinalizebedDischargeRemarks",obj.Patientdetail.FinalizebedDischargeRemarks == null ? "" : obj.Patientdetail.FinalizebedDischargeRemarks));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischType",obj.Patientdetail.PhysicalDischType));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeDate", DateTime.ParseExact(obj.Patientdetail.PhysicalDischargeDate == null ? "01/01/1990" : obj.Patientdetail.PhysicalDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeDoctorID",obj.Patientdetail.PhysicalDischargeDoctorID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeUserID",obj.Patientdetail.PhysicalDischargeUserID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@PhysicalDischargeRemarks",obj.Patientdetail.PhysicalDischargeRemarks == null ? "" : obj.Patientdetail.PhysicalDischargeRemarks));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@AdmitBedID",obj.Patientdetail.AdmitBedID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@CurrentBedID",obj.Patientdetail.CurrentBedID));

                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                objTransQueryRoleRecord.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "U"));
                objTransQueryRoleRecord.PrimaryKeyQueryIndex = bookingrecordindex;
                objTranscation.Add(objTransQueryRoleRecord);
                #endregion


                // Both updates run in one call. An exception is logged and turned into a return of
                // 0.
                ExecuteQuery.ExecuteNonQuery(objTranscation);
                // Index 1 is the record query, so this returns its @RecordID parameter as it
                // stands after execution.
                return Convert.ToInt32(objTranscation[1].SQLParameters.GetParameterByName("@RecordID").ParameterValue);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return 0;
            }

        }
        /// <summary>
        /// Returns Option1 and Option2 of one head-detail row joined by an asterisk, using two
        /// separate single-value queries. With Option1 X and a null Option2 the result is X*, since
        /// isnull turns null into an empty string. A caller splitting on the asterisk gets two
        /// parts only if neither option contains one. Errors are logged and rethrown.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetGenderDetail(int ID)
        {
            try
            {
                // ID is an int, so the concatenated text holds only digits and an optional minus
                // sign.
                string Gender = AlertMessage.Get_details("select isnull(Option1,'') from Master_HeadListdetail with (nolock) where HeadDetailID=" + ID.ToString() + " ");


                Gender = Gender + "*" + AlertMessage.Get_details("select isnull(Option2,'') from Master_HeadListdetail with (nolock) where HeadDetailID=" + ID.ToString() + " ");
                return Gender;
            }
            catch (Exception ex)
            {

                GlobalMethods.WriteError(ex.Message);

                throw;
            }
        }

        /// <summary>
        /// Lists every patient row in View_GridPatientDetail whose centre the user may see, with no
        /// paging or date limit. A missing session returns null. On an exception the list built so
        /// far is returned, so a row with a DBNull in a converted column stops the loop and the
        /// client receives only the rows before it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PatientDetailList GetPatientDetail()
        {
            if (!UserSession.CheckSession()) return null;
            else
            {
                // Created before the try so the catch can return it, with whatever rows were added
                // before the failure.
                PatientDetailList PatientDetailList = new PatientDetailList();
            try
            {
                // Only centres with a Status 1 permission row for this user count. Unlike
                // GetPatientByID and the delete methods, rows with CentreID 0 are not included
                // unless the user holds a permission for centre 0.
                string Query = "select * from View_GridPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1)";

                DataTable Resource = AlertMessage.FillDataTable(Query);
                for (int i = 0; i < Resource.Rows.Count; i++)
                {
                    PatientDetail PatientDetail = new PatientDetail();
                    PatientDetail.PatientID = Convert.ToInt32(Resource.Rows[i]["PatientID"]);
                        PatientDetail.CentreID = Convert.ToInt32(Resource.Rows[i]["CentreID"]);
                        PatientDetail.UHID = Resource.Rows[i]["UHID"].ToString();
                        PatientDetail.Title = Convert.ToInt32(Resource.Rows[i]["Title"]);
                        PatientDetail.PatientName = Resource.Rows[i]["PatientName"].ToString();
                        PatientDetail.GTitle = Convert.ToInt32(Resource.Rows[i]["GTitle"]);
                        PatientDetail.GuardianName = Resource.Rows[i]["GuardianName"].ToString();
                        PatientDetail.GuardianRelationID = Convert.ToInt32(Resource.Rows[i]["GuardianRelationID"]);
                        PatientDetail.Mobile = Resource.Rows[i]["Mobile"].ToString();

                        PatientDetail.EmailID = Resource.Rows[i]["EmailID"].ToString();
                        PatientDetail.IDTypeID = Convert.ToInt32(Resource.Rows[i]["IDTypeID"]);
                        PatientDetail.IDTypeNo = Resource.Rows[i]["IDTypeNo"].ToString();
                        PatientDetail.CasteID = Convert.ToInt32(Resource.Rows[i]["CasteID"]);
                        PatientDetail.ReligionID = Convert.ToInt32(Resource.Rows[i]["ReligionID"]);
                        // GenderID is kept as text, while the other ids are converted to int.
                        PatientDetail.GenderID = Resource.Rows[i]["GenderID"].ToString();


                        PatientDetail.MartialStatusID = Convert.ToInt32(Resource.Rows[i]["MartialStatusID"]);
                        PatientDetail.AgeYear = Convert.ToInt32(Resource.Rows[i]["AgeYear"]);
                        PatientDetail.AgeMonth = Convert.ToInt32(Resource.Rows[i]["AgeMonth"]);
                        PatientDetail.AgeDay = Convert.ToInt32(Resource.Rows[i]["AgeDay"]);
                        // DOB and RegistrationDate pass through DataRow ToString, so for a date
                        // column the text follows the server's current culture rather than the
                        // dd/MM/yyyy form GetPatientByID produces.
                        PatientDetail.DOB = Resource.Rows[i]["DOB"].ToString();
                        PatientDetail.BloodGroupID = Convert.ToInt32(Resource.Rows[i]["BloodGroupID"]);
                        PatientDetail.OccupationID = Convert.ToInt32(Resource.Rows[i]["OccupationID"]);
                        PatientDetail.Address = Resource.Rows[i]["Address"].ToString();
                        PatientDetail.PinCode = Resource.Rows[i]["PinCode"].ToString();

                        PatientDetail.StateID = Convert.ToInt32(Resource.Rows[i]["StateID"]);
                        PatientDetail.CityID = Convert.ToInt32(Resource.Rows[i]["CityID"]);
                        PatientDetail.AreaID = Convert.ToInt32(Resource.Rows[i]["AreaID"]);
                        PatientDetail.NationalityID = Convert.ToInt32(Resource.Rows[i]["NationalityID"]);
                        PatientDetail.Remark = Resource.Rows[i]["Remark"].ToString();
                        PatientDetail.EPersonName = Resource.Rows[i]["EPersonName"].ToString();
                        PatientDetail.EMobileNo = Resource.Rows[i]["EMobileNo"].ToString();
                        PatientDetail.DoctorID = Convert.ToInt32(Resource.Rows[i]["DoctorID"]);
                        PatientDetail.DoctorName = Resource.Rows[i]["DoctorName"].ToString();
                        PatientDetail.RegistrationDate = Resource.Rows[i]["RegistrationDate"].ToString();
                        PatientDetail.RegistrationTime = Resource.Rows[i]["RegistrationTime"].ToString();
                        PatientDetail.PatientPhoto = Resource.Rows[i]["PatientPhoto"].ToString();
                        // Display text joins code and name with a space, bar and space: code C1
                        // and name Main give C1 | Main. Physician is built the same way from
                        // DoctorCode and Physician.
                        PatientDetail.CentreName = Resource.Rows[i]["Code"].ToString()+ " | " + Resource.Rows[i]["CentreName"].ToString();
                        PatientDetail.Physician = Resource.Rows[i]["DoctorCode"].ToString() + " | " + Resource.Rows[i]["Physician"].ToString();
                        PatientDetail.Active = Convert.ToBoolean(Resource.Rows[i]["Active"]);
                        PatientDetailList.Add(PatientDetail);
                }

                return PatientDetailList;
            }
            catch (Exception ex)
            {

                GlobalMethods.WriteError(ex.Message);
                return PatientDetailList;

            }
            }
        }

        /// <summary>
        /// Fetches one patient and its record, within the user's centre scope. Each row read
        /// overwrites the same objects, so if the view returns several rows for the id, the last
        /// one wins. With a valid session but no matching row, or an exception before the first
        /// row, the freshly built PatientDetail comes back with its default values, for example
        /// PatientID 0.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PatientDetail GetPatientByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            else
            {
                PatientDetail PatientDetail = new PatientDetail();
                try 
                 {

                // The outer filter picks the patient by id. The subquery admits it only when its
                // centre is 0 or one the user holds with Status 1, so a patient outside the user's
                // centres returns no rows, and the caller gets the default object.
                string Query = "select * from View_GridPatientDetail with (nolock) where PatientID="+ID.ToString() + " and PatientID in (select PatientID from View_GridPatientDetail with (nolock) where CentreID=0 or CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1))";

                DataTable Resource = AlertMessage.FillDataTable(Query);
                for (int i = 0; i < Resource.Rows.Count; i++)
                {
                    PatientDetail.PatientID = Convert.ToInt32(Resource.Rows[i]["PatientID"]);
                        PatientDetail.CentreID = Convert.ToInt32(Resource.Rows[i]["CentreID"]);
                        PatientDetail.UHID = Resource.Rows[i]["UHID"].ToString();
                        PatientDetail.Title = Convert.ToInt32(Resource.Rows[i]["Title"]);
                        PatientDetail.PatientName = Resource.Rows[i]["PatientName"].ToString();
                        PatientDetail.GTitle = Convert.ToInt32(Resource.Rows[i]["GTitle"]);
                        PatientDetail.GuardianName = Resource.Rows[i]["GuardianName"].ToString();
                        PatientDetail.GuardianRelationID = Convert.ToInt32(Resource.Rows[i]["GuardianRelationID"]);
                        PatientDetail.Mobile = Resource.Rows[i]["Mobile"].ToString();

                        PatientDetail.EmailID = Resource.Rows[i]["EmailID"].ToString();
                        PatientDetail.IDTypeID = Convert.ToInt32(Resource.Rows[i]["IDTypeID"]);
                        PatientDetail.IDTypeNo = Resource.Rows[i]["IDTypeNo"].ToString();
                        PatientDetail.CasteID = Convert.ToInt32(Resource.Rows[i]["CasteID"]);
                        PatientDetail.ReligionID = Convert.ToInt32(Resource.Rows[i]["ReligionID"]);
                        PatientDetail.GenderID = Resource.Rows[i]["GenderID"].ToString();


                        PatientDetail.MartialStatusID = Convert.ToInt32(Resource.Rows[i]["MartialStatusID"]);
                        PatientDetail.AgeYear = Convert.ToInt32(Resource.Rows[i]["AgeYear"]);
                        PatientDetail.AgeMonth = Convert.ToInt32(Resource.Rows[i]["AgeMonth"]);
                        PatientDetail.AgeDay = Convert.ToInt32(Resource.Rows[i]["AgeDay"]);
                        // Patient dates are formatted as dd/MM/yyyy, the form UpdatePatient parses
                        // back. A DBNull here throws, and the partly filled object is returned.
                        PatientDetail.DOB = Convert.ToDateTime(Resource.Rows[i]["DOB"]).ToString("dd/MM/yyyy");
                        PatientDetail.BloodGroupID = Convert.ToInt32(Resource.Rows[i]["BloodGroupID"]);
                        PatientDetail.OccupationID = Convert.ToInt32(Resource.Rows[i]["OccupationID"]);
                        PatientDetail.Address = Resource.Rows[i]["Address"].ToString();
                        PatientDetail.PinCode = Resource.Rows[i]["PinCode"].ToString();

                        PatientDetail.StateID = Convert.ToInt32(Resource.Rows[i]["StateID"]);
                        PatientDetail.CityID = Convert.ToInt32(Resource.Rows[i]["CityID"]);
                        PatientDetail.AreaID = Convert.ToInt32(Resource.Rows[i]["AreaID"]);
                        PatientDetail.NationalityID = Convert.ToInt32(Resource.Rows[i]["NationalityID"]);
                        PatientDetail.Remark = Resource.Rows[i]["Remark"].ToString();
                        PatientDetail.EPersonName = Resource.Rows[i]["EPersonName"].ToString();
                        PatientDetail.EMobileNo = Resource.Rows[i]["EMobileNo"].ToString();
                        PatientDetail.DoctorID = Convert.ToInt32(Resource.Rows[i]["DoctorID"]);
                        PatientDetail.DoctorName = Resource.Rows[i]["DoctorName"].ToString();
                        PatientDetail.RegistrationDate = Convert.ToDateTime(Resource.Rows[i]["RegistrationDate"]).ToString("dd/MM/yyyy");
                        PatientDetail.RegistrationTime = Resource.Rows[i]["RegistrationTime"].ToString();
                        PatientDetail.PatientPhoto = Resource.Rows[i]["PatientPhoto"].ToString();
                        PatientDetail.Active = Convert.ToBoolean(Resource.Rows[i]["Active"]);
                        #region PatientRecordDetail
                        // The record is read from the same row as the patient, since the view
                        // returns both sets of columns together. Columns such as AgeYear, Mobile,
                        // GuardianName and Remark therefore fill both objects from one value.
                        PatientRecordDetail objrec = new PatientRecordDetail();
                        objrec.RecordID = Convert.ToInt32(Resource.Rows[i]["RecordID"]);
                        objrec.PID = Convert.ToInt32(Resource.Rows[i]["PID"]);
                        objrec.Type = Convert.ToInt32(Resource.Rows[i]["Type"]);
                        objrec.VisitNo = Resource.Rows[i]["VisitNo"].ToString();
                        // Flags such as IsMLC, IsVIP and IsPoor go through Convert.ToBoolean,
                        // which throws on DBNull like the integer columns.
                        objrec.IsMLC = Convert.ToBoolean(Resource.Rows[i]["IsMLC"]);

                        objrec.MLCID = Convert.ToInt32(Resource.Rows[i]["MLCID"]);
                        objrec.MLCType = Resource.Rows[i]["MLCType"].ToString();
                        objrec.MCLAccidentPlace = Resource.Rows[i]["MCLAccidentPlace"].ToString();
                        objrec.MLCPoliceStation = Resource.Rows[i]["MLCPoliceStation"].ToString();
                        objrec.MLCRemarks = Resource.Rows[i]["MLCRemarks"].ToString();
                        objrec.MLCCertificateStatus = Resource.Rows[i]["MLCCertificateStatus"].ToString();
                        objrec.AgeYear = Convert.ToInt32(Resource.Rows[i]["AgeYear"]);
                        objrec.AgeMonth = Convert.ToInt32(Resource.Rows[i]["AgeMonth"]);
                        objrec.AgeDay = Convert.ToInt32(Resource.Rows[i]["AgeDay"]);
                        // The record's DOB and ConsultationDate use plain ToString rather than the
                        // dd/MM/yyyy formatting applied to the patient's DOB, so their text
                        // depends on the column type and culture.
                        objrec.DOB = Resource.Rows[i]["DOB"].ToString();
                        objrec.Mobile = Resource.Rows[i]["Mobile"].ToString();
                        objrec.KinRelationID = Convert.ToInt32(Resource.Rows[i]["KinRelationID"]);
                        objrec.KinName = Resource.Rows[i]["KinName"].ToString();
                        objrec.KinMobile = Resource.Rows[i]["KinMobile"].ToString();
                        objrec.KinAddress = Resource.Rows[i]["KinAddress"].ToString();
                        objrec.PatientCategoryID = Convert.ToInt32(Resource.Rows[i]["PatientCategoryID"]);
                        objrec.IsVIP = Convert.ToBoolean(Resource.Rows[i]["IsVIP"]);
                        objrec.IsPoor = Convert.ToBoolean(Resource.Rows[i]["IsPoor"]);
                        objrec.GuardianRelationID = Convert.ToInt32(Resource.Rows[i]["GuardianRelationID"]);
                        objrec.GuardianName = Resource.Rows[i]["GuardianName"].ToString();
                        objrec.GuardianMobile = Resource.Rows[i]["GuardianMobile"].ToString();
                        objrec.TPASponsorID = Convert.ToInt32(Resource.Rows[i]["TPASponsorID"]);
                        objrec.ConsultationDate = Resource.Rows[i]["ConsultationDate"].ToString();
                        objrec.Remark = Resource.Rows[i]["Remark"].ToString();
                        objrec.DutyDoctorID = Convert.ToInt32(Resource.Rows[i]["DutyDoctorID"]);
                        objrec.ReferredDoctorID = Convert.ToInt32(Resource.Rows[i]["ReferredDoctorID"]);
                        objrec.Active = Convert.ToBoolean(Resource.Rows[i]["Active"]);
                      

                        // InitiateDischargeDate is the only discharge field loaded. The other
                        // discharge and bed fields of the record keep their default values in the
                        // returned object.
                        objrec.InitiateDischargeDate = Resource.Rows[i]["InitiateDischargeDate"].ToString();

                        PatientDetail.Patientdetail = objrec;
                        #endregion
                    }
                    return PatientDetail;
            }
            catch (Exception ex)
            {

                GlobalMethods.WriteError(ex.Message);
                return PatientDetail;

            }
            }
        }
        /// <summary>
        /// Soft-deletes a patient in Patient_PatientDetail by setting Deleted to 1 within the
        /// user's centre scope. Unlike DeletePatient, it checks no bills, leaves
        /// Patient_PatientRecord alone and does not set MAT or MBY.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail DeleteCentreByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            else
            {
                MessageDetail lmsg = new MessageDetail();
                // The right is checked against this page's path and the P_Delete column. Without
                // it the call returns Access Denied, with MessageID left at its default.
                if (!UserSession.HasRight("Navigation/RegistrationDetail/DirectPatientregistration.aspx", "P_Delete"))
                {
                    lmsg.MessageName = "Access Denied";
                    return lmsg;
                }
            try
            {
                string errorMsg = "";
                    // Only a patient that passes the same centre scope as GetPatientByID is
                    // changed; for any other id the statement updates no row.
                    string sqlCommand = "update Patient_PatientDetail set Deleted=1 where PatientID=" + ID.ToString() + " and PatientID in (select PatientID from View_GridPatientDetail with (nolock) where CentreID=0 or CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1))";
                    // errorMsg is filled by Insert but not read. MessageID 1 and Delete Done
                    // follow whenever Insert returns without throwing, including when no row was
                    // changed.
                    AlertMessage.Insert(sqlCommand, out errorMsg);
                lmsg.MessageID = 1;
                lmsg.MessageName = "Delete Done";
                return lmsg;
            }
            catch (Exception ex)
            {
                // MessageID 0 with Software Error marks a thrown exception, as opposed to the
                // access check above, which leaves MessageID unset.
                lmsg.MessageID = 0;
                lmsg.MessageName = "Software Error";
                GlobalMethods.WriteError(ex.Message);
                return lmsg;
                
            }
            }
        }
        /// <summary>
        /// PatientID 0 means a new patient and needs P_Save; any other value means an update and
        /// needs P_Update. The separately posted record object is attached to obj.Patientdetail on
        /// both paths, because SavePatient and UpdatePatient read all record parameters from there.
        /// A missing session returns null. A denied right or a failure returns an empty
        /// MessageName, so the client can tell success only by Save Done or Modify Done.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(PatientDetail obj,PatientRecordDetail objr)
        {
            // Built before the session check but returned only on the paths after it; a missing
            // session returns null instead.
            MessageDetail lmsg = new MessageDetail();
            if (!UserSession.CheckSession()) return null;
            else
            {
            // The same PatientID test that picks insert or update also picks which right is
            // required.
            if (!UserSession.HasRight("Navigation/RegistrationDetail/DirectPatientregistration.aspx", obj.PatientID == 0 ? "P_Save" : "P_Update"))
            {
                lmsg.MessageName = "";
                return lmsg;
            }
            try
            {
                if (obj.PatientID == 0)
                {
                    obj.Patientdetail = objr;
                    // SavePatient logs its own errors and returns 0, so the 0 is turned back into
                    // an exception here to reach the catch and return an empty message.
                    if (SavePatient(obj) == 0)
                        throw new Exception("Patient save failed");
                lmsg.MessageName = "Save Done";
                }
                else
                {
                    // Attached here too, because UpdatePatient reads RecordID and every other
                    // record field from obj.Patientdetail.
                    obj.Patientdetail = objr;
                    UpdatePatient(obj);
                    lmsg.MessageName = "Modify Done";
                }

                return lmsg;
            }
            catch (Exception ex)
            {
                lmsg.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return lmsg;
            }
            }
        }
        #endregion
        /// <summary>
        /// Returns up to ten matches for a name fragment as PatientName-PatientID strings, within
        /// the user's centre scope. Type "0" limits the search to patients registered today; any
        /// other value, null included, searches all dates. Exceptions are not caught here.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string[] SearchPatient(string PatientDetail, string Type)
        {
            List<string> PatientList = new List<string>();
            DataTable Resource = new DataTable();
            // Single quotes are doubled so the fragment stays inside the LIKE literal. Percent and
            // underscore are not escaped and still act as wildcards, so 5_ matches 5 followed by
            // any one character, and a null or empty fragment matches every non-null name.
            string Filter = (PatientDetail ?? "").Replace("'", "''");
            if (Type == "0")
            {
                // Formatting and reparsing drops the time of day, so Today is midnight of the
                // current date.
                DateTime Today = DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                // The date is written as yyyyMMdd, which SQL Server reads as a date whatever its
                // language and date-format settings. The comparison is with midnight, so it
                // matches RegistrationDate values stored without a time part.
                Resource = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + Filter + "%' and RegistrationDate='" + Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");
            }
            else Resource = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + Filter + "%'");

            // With no rows the loop is skipped and an empty array is returned, not null.
            if (Resource.Rows.Count > 0)
            {
                for (int i = 0; i < Resource.Rows.Count; i++)
                {
                    // The id follows the last dash. A name that contains a dash, such as A-B with
                    // id 7, gives A-B-7, so a reader of these strings should split at the last
                    // dash.
                    PatientList.Add(string.Format("{0}-{1}", Resource.Rows[i]["PatientName"].ToString(), Resource.Rows[i]["PatientID"].ToString()));
                }
            }
            return PatientList.ToArray();
        }

        /// <summary>
        /// Filters patients by a registration date range and a text filter on the view's
        /// patientfilter column, returning at most 50 rows within the user's centre scope. A
        /// missing session returns null. A bad date or a conversion failure is caught, and the rows
        /// built so far are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.PatientDetailList GetAdvancePatientDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!UserSession.CheckSession()) return null;
            else
            {
                // Created before the try so the catch can return it; a date that fails to parse
                // leaves it empty.
                AppCode.BO.PatientDetailList CTPL = new AppCode.BO.PatientDetailList();
            try
            {

                // Both dates must be dd/MM/yyyy. A null, empty or differently shaped value throws
                // FormatException or ArgumentNullException before any query runs.
                var fdate = DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                var tdate = DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                // Dates are rewritten as yyyyMMdd, so day 05 of month 03 becomes the four-digit
                // year followed by 0305. BETWEEN includes both ends, so equal FromDate and ToDate
                // select a single day. The filter text gets the same quote doubling as the search
                // method.
                string Query = "select top 50 * from View_PatientDatatableFilter with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and RegistrationDate Between '" + fdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and '" + tdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%'";


                DataTable Resource = AlertMessage.FillDataTable(Query);
                for (int i = 0; i < Resource.Rows.Count; i++)
                {
                    PatientDetail PatientDetail = new PatientDetail();
                    // Unlike GetPatientDetail, CentreID, marital status, age, DOB and doctor
                    // fields are not copied and keep their defaults.
                    PatientDetail.PatientID = Convert.ToInt32(Resource.Rows[i]["PatientID"]);
                        PatientDetail.UHID = Resource.Rows[i]["UHID"].ToString();
                        PatientDetail.Title = Convert.ToInt32(Resource.Rows[i]["Title"]);
                        PatientDetail.PatientName = Resource.Rows[i]["PatientName"].ToString();
                        PatientDetail.GTitle = Convert.ToInt32(Resource.Rows[i]["GTitle"]);
                        PatientDetail.GuardianName = Resource.Rows[i]["GuardianName"].ToString();
                        PatientDetail.GuardianRelationID = Convert.ToInt32(Resource.Rows[i]["GuardianRelationID"]);
                        PatientDetail.Mobile = Resource.Rows[i]["Mobile"].ToString();

                        PatientDetail.EmailID = Resource.Rows[i]["EmailID"].ToString();
                        PatientDetail.IDTypeID = Convert.ToInt32(Resource.Rows[i]["IDTypeID"]);
                        PatientDetail.IDTypeNo = Resource.Rows[i]["IDTypeNo"].ToString();
                        PatientDetail.CasteID = Convert.ToInt32(Resource.Rows[i]["CasteID"]);
                        PatientDetail.ReligionID = Convert.ToInt32(Resource.Rows[i]["ReligionID"]);
                        PatientDetail.GenderID = Resource.Rows[i]["GenderID"].ToString();
                        PatientDetail.BloodGroupID = Convert.ToInt32(Resource.Rows[i]["BloodGroupID"]);
                        PatientDetail.OccupationID = Convert.ToInt32(Resource.Rows[i]["OccupationID"]);
                        PatientDetail.Address = Resource.Rows[i]["Address"].ToString();
                        PatientDetail.PinCode = Resource.Rows[i]["PinCode"].ToString();

                        PatientDetail.StateID = Convert.ToInt32(Resource.Rows[i]["StateID"]);
                        PatientDetail.CityID = Convert.ToInt32(Resource.Rows[i]["CityID"]);
                        PatientDetail.AreaID = Convert.ToInt32(Resource.Rows[i]["AreaID"]);
                        PatientDetail.NationalityID = Convert.ToInt32(Resource.Rows[i]["NationalityID"]);
                        PatientDetail.Remark = Resource.Rows[i]["Remark"].ToString();
                       
                        // RegistrationDate and RegistrationTime are returned as DataRow text, not
                        // formatted as dd/MM/yyyy.
                        PatientDetail.RegistrationDate = Resource.Rows[i]["RegistrationDate"].ToString();
                        PatientDetail.RegistrationTime = Resource.Rows[i]["RegistrationTime"].ToString();
                        PatientDetail.PatientPhoto = Resource.Rows[i]["PatientPhoto"].ToString();
                        PatientDetail.CentreName = Resource.Rows[i]["Code"].ToString() + " | " + Resource.Rows[i]["CentreName"].ToString();
                        PatientDetail.Physician = Resource.Rows[i]["DoctorCode"].ToString() + " | " + Resource.Rows[i]["Physician"].ToString();
                        PatientDetail.Active = Convert.ToBoolean(Resource.Rows[i]["Active"]);
                        CTPL.Add(PatientDetail);
                }

                return CTPL;
            }
            catch (Exception ex)
            {

                GlobalMethods.WriteError(ex.Message);
                return CTPL;

            }
            }
        }

        /// <summary>
        /// Soft-deletes a patient and its records, but only when no undeleted bill in
        /// Bill_BillDetail refers to it through RefID. Checks the session and the P_Delete right
        /// first. Both updates stamp MAT with the server time and MBY with the current user.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail DeletePatient(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            else
            {
                MessageDetail lmsg = new MessageDetail();
                // Same page path and right as DeleteCentreByID; without it the call returns Access
                // Denied and changes nothing.
                if (!UserSession.HasRight("Navigation/RegistrationDetail/DirectPatientregistration.aspx", "P_Delete"))
                {
                    lmsg.MessageName = "Access Denied";
                    return lmsg;
                }
            try
            {
                string errorMsg = "";

                // Get_details returns the count as text. Only the exact text 0 allows deletion, so
                // any other result, including an empty string, is treated as in use and nothing
                // changes.
                string CheckData = AlertMessage.Get_details("select count(*) from Bill_BillDetail with (nolock) where Deleted=0 and RefID='" + ID.ToString() + "'");
                if (CheckData == "0")
                {

                    // Applies the same centre scope as GetPatientByID; for a patient outside it
                    // this statement changes no row.
                    string sqlCommand = "update Patient_PatientDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where PatientID=" + ID.ToString() + " and PatientID in (select PatientID from View_GridPatientDetail with (nolock) where CentreID=0 or CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1))";
                    AlertMessage.Insert(sqlCommand, out errorMsg);

                    // Runs after the patient update and only marks records whose patient is now
                    // Deleted 1. If the first statement changed nothing because the patient is
                    // outside the user's centres, this one changes nothing either. Running it
                    // first would find the patient not yet deleted and leave the records
                    // untouched.
                    string sqlrec = "update Patient_PatientRecord set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where PID=" + ID.ToString() + " and PID in (select PatientID from Patient_PatientDetail with (nolock) where PatientID=" + ID.ToString() + " and Deleted=1)";
                    AlertMessage.Insert(sqlrec, out errorMsg);

                    // Like DeleteCentreByID, success is reported once both calls return; the out
                    // error text is not read.
                    lmsg.MessageID = 1;
                    lmsg.MessageName = "Delete Done";
                }
                else
                {
                    // MessageID 0 with this text tells the client that the patient has a bill and
                    // was left unchanged.
                    lmsg.MessageID = 0;
                    lmsg.MessageName = "Patient use in Booking";

                }

                return lmsg;
            }
            catch (Exception ex)
            {
                // MessageID 0 with Software Error covers a thrown exception. If it was thrown by
                // the second update, the patient row may already be marked deleted.
                lmsg.MessageID = 0;
                lmsg.MessageName = "Software Error";
                GlobalMethods.WriteError(ex.Message);
                return lmsg;
                
            }
            }
        }
    }
}
