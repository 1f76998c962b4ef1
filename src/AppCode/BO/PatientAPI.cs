/*
 * Response envelopes and records for patient-facing and sample-receive API calls. Most envelopes
 * pair a status string and message string with a typed result; the sample-receive group uses
 * capitalised Status/Message/Result while the patient API group uses lowercase
 * status/message/result, so code that binds by name must match each casing. Several result types
 * have no members, so their instances carry no data. The patient, visit record and payroll classes
 * are plain property sets, each with a List subclass.
 */
using Security.BusinessObjects;

namespace AppCode.BO
{
    #region Sample Receive Form

    /// <summary>
    /// SampleReceiveSave has no Result property; its whole outcome is the two strings.
    /// </summary>
    public class SampleReceiveSave
    {
        public string Status { get; set; }

        public string Message { get; set; }
    }
    /// <summary>
    /// Status is a free string, so the allowed success and failure values are fixed only by
    /// whatever code fills it.
    /// </summary>
    public class PatientAPIRadiology
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public RadiologyDetailList Result { get; set; }
    }

    public class PatientAPILabourtary
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public PathologyDetailList Result { get; set; }
    }

    public class ReceiveSampleDetailInfo
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public LabourtaryDetailList Result { get; set; }
    }

    /// <summary>
    /// Unlike ReceiveSampleDetailInfo, Result here is a single LabourtaryDetail rather than a list.
    /// </summary>
    public class RevertReceiveSampleDetailInfo
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public LabourtaryDetail Result { get; set; }
    }

    public class ReceiveSampleBlankDetailInfo
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public blanklist Result { get; set; }
    }

    /// <summary>
    /// No members, so a ReceiveSampleBlankDetailInfo result is either null or an instance with
    /// nothing inside; ResultObject and ReportBlankObject below behave the same way.
    /// </summary>
    public class blanklist
    {

    }
    #endregion

    /// <summary>
    /// Carries item-level results through APIPathologyDetailList, the narrower shape, rather than
    /// the wide PathologyDetail.
    /// </summary>
    public class PatientResultDetail
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public APIPathologyDetailList Result { get; set; }
    }

    #region patient api
    /// <summary>
    /// The lowercase property names, shared by the other envelopes in this region, differ from the
    /// capitalised ones above wherever names are matched case-sensitively.
    /// </summary>
    public class UserApiLogin
    {
        public string status { get; set; }

        public string message { get; set; }

        public UserLogin result { get; set; }
    }

    public class PatientAPILogin
    {
        public string status { get; set; }

        public string message { get; set; }

        public PatientDetail result { get; set; }
    }

    /// <summary>
    /// Same status and message pair as PatientAPILogin, but the result is a memberless ResultObject
    /// instead of a PatientDetail, so a failed call can still return a non-null result that holds
    /// no patient data.
    /// </summary>
    public class PatientFailAPILogin
    {
        public string status { get; set; }

        public string message { get; set; }

        public ResultObject result { get; set; }
    }

    public class ResultObject
    {
    }

    public class PatientReportBlank
    {
        public string status { get; set; }

        public string message { get; set; }

        public ReportBlankObject result { get; set; }
    }

    public class ReportBlankObject
    {

    }

    /// <summary>
    /// ReportObjectDetail holds a single pdflink string; PatientDetail has its own pdflink, and
    /// neither is derived from the other here.
    /// </summary>
    public class PatientReport
    {
        public string status { get; set; }

        public string message { get; set; }

        public ReportObjectDetail result { get; set; }
    }

    public class ReportObjectDetail
    {
        public string pdflink { get; set; }
    }
    #endregion

    #region Patient
    /// <summary>
    /// Patient data with a nested PatientRecordDetail in Patientdetail, which is null until
    /// assigned. Several values exist on both levels (AgeYear, AgeMonth, AgeDay, DOB, Mobile,
    /// GuardianName, GuardianRelationID, PatientCategoryID, Remark); they are separate properties,
    /// so changing one level leaves the other as it was.
    /// </summary>
    public class PatientDetail
    {
        public PatientRecordDetail Patientdetail { get; set; }

        public int RecordID { get; set; }

        public int PatientID { get; set; }

        public int CentreID { get; set; }

        public string UHID { get; set; }

        /// <summary>
        /// Title, GTitle and the ID members are ints that default to 0 when unset, while GenderID
        /// is a string and defaults to null.
        /// </summary>
        public int Title { get; set; }

        public string PatientName { get; set; }

        public int GTitle { get; set; }

        public string GuardianName { get; set; }

        public int GuardianRelationID { get; set; }

        public string Mobile { get; set; }

        public string EmailID { get; set; }

        public int IDTypeID { get; set; }

        public string IDTypeNo { get; set; }

        public int CasteID { get; set; }

        public int ReligionID { get; set; }

        public string GenderID { get; set; }

        public int MartialStatusID { get; set; }

        /// <summary>
        /// Age is held both as year, month and day counts and as a DOB string; nothing here keeps
        /// them consistent, so an AgeYear of 30 can sit beside any DOB.
        /// </summary>
        public int AgeYear { get; set; }

        public int AgeMonth { get; set; }

        public int AgeDay { get; set; }

        public string DOB { get; set; }

        public int BloodGroupID { get; set; }

        public int OccupationID { get; set; }

        public string Address { get; set; }

        public string PinCode { get; set; }

        public int StateID { get; set; }

        public int CityID { get; set; }

        public int AreaID { get; set; }

        public int NationalityID { get; set; }

        public int PatientCategoryID { get; set; }

        /// <summary>
        /// TPASponserID here and TPASponsorID on PatientRecordDetail are spelled differently, so
        /// mapping between the two classes by property name will not pair them.
        /// </summary>
        public int TPASponserID { get; set; }

        public string Remark { get; set; }

        public string EPersonName { get; set; }

        public string EMobileNo { get; set; }

        public int DoctorID { get; set; }

        public string DoctorName { get; set; }

        public string RegistrationDate { get; set; }

        public string RegistrationTime { get; set; }

        public string PatientPhoto { get; set; }

        public string CentreName { get; set; }
        public string Physician { get; set; }

        public bool Active { get; set; }

        public string pdflink { get; set; }
    }

    public class PatientDetailList : System.Collections.Generic.List<PatientDetail> { }

    /// <summary>
    /// A record for one PID, with Type and VisitNo, MLC fields, kin and guardian details, and
    /// discharge fields in three groups: initiate, finalize bed and physical. Each group has its
    /// own date string, user ID and remarks, and nothing here enforces the order in which they are
    /// filled.
    /// </summary>
    public class PatientRecordDetail
    {
        public int RecordID { get; set; }

        public int PID { get; set; }

        public int Type { get; set; }

        public string VisitNo { get; set; }

        public bool IsMLC { get; set; }

        public int MLCID { get; set; }

        public string MLCType { get; set; }

        public string MCLAccidentPlace { get; set; }

        public string MLCPoliceStation { get; set; }

        public string MLCRemarks { get; set; }

        public string MLCCertificateStatus { get; set; }

        public int AgeYear { get; set; }

        public int AgeMonth { get; set; }

        public int AgeDay { get; set; }

        public string DOB { get; set; }

        public string Mobile { get; set; }

        public int KinRelationID { get; set; }

        public string KinName { get; set; }

        public string KinMobile { get; set; }

        public string KinAddress { get; set; }

        public int PatientCategoryID { get; set; }

        public bool IsVIP { get; set; }

        public bool IsPoor { get; set; }

        public int GuardianRelationID { get; set; }

        public string GuardianName { get; set; }

        public string GuardianMobile { get; set; }

        public int TPASponsorID { get; set; }

        public string ConsultationDate { get; set; }

        public string Remark { get; set; }

        public int DutyDoctorID { get; set; }

        public int ReferredDoctorID { get; set; }

        public bool Active { get; set; }

        public string InitiateDischargeDate { get; set; }

        public int InitiateDischargeDoctorID { get; set; }

        public int InitiateDischargeUserID { get; set; }

        public string InitiateDischargeRemarks { get; set; }

        public string FinalizebedDischargeDate { get; set; }

        public int FinalizebedDischargeUserID { get; set; }

        public string FinalizebedDischargeRemarks { get; set; }

        public int PhysicalDischType { get; set; }

        public string PhysicalDischargeDate { get; set; }

        public int PhysicalDischargeDoctorID { get; set; }

        public int PhysicalDischargeUserID { get; set; }

        public string PhysicalDischargeRemarks { get; set; }

        /// <summary>
        /// AdmitBedID and CurrentBedID are two independent ints, both 0 when unset.
        /// </summary>
        public int AdmitBedID { get; set; }

        public int CurrentBedID { get; set; }

    }

    public class PatientRecordDetailList : System.Collections.Generic.List<PatientRecordDetail> { }
    #endregion

    #region Payroll
    /// <summary>
    /// Amount and Percentage are strings, so arithmetic needs parsing, and an empty or non-numeric
    /// value only fails at that point, not when it is stored here.
    /// </summary>
    public class PayrollHeadDetail
    {
        public int EmployeeID { get; set; }

        public int EDID { get; set; }

        public int WDID { get; set; }

        public int WHDID { get; set; }

        public int TypeID { get; set; }

        public string HeadName { get; set; }

        public string WorkHeadCode { get; set; }

        public string WorkHeadDetail { get; set; }

        public string Amount { get; set; }

        public string Percentage { get; set; }

        public string Option1 { get; set; }

        public string Option2 { get; set; }

        public string Option3 { get; set; }

        public string Option4 { get; set; }

        public bool Active { get; set; }
    }

    public class PayrollHeadDetailList : System.Collections.Generic.List<PayrollHeadDetail> { }
    /// <summary>
    /// Leave balances are strings, and so are Deleted and Active, unlike the bool Active on the
    /// other payroll classes, so they are compared as text.
    /// </summary>
    public class PayrollLeaveDetail
    {
        public int LDID { get; set; }

        public string EmployeeID { get; set; }

        public string CL { get; set; }

        public string EL { get; set; }

        public string ML { get; set; }

        public string CompL { get; set; }

        public string HR { get; set; }

        public string ExtraL { get; set; }

        public string Deleted { get; set; }

        public string Active { get; set; }
    }

    public class PayrollLeaveDetailList : System.Collections.Generic.List<PayrollLeaveDetail> { }
    /// <summary>
    /// Monthly attendance counts for one employee, keyed by WDID with SlipID linking to a slip;
    /// every count is a string and MonthDetail is free text.
    /// </summary>
    public class PayrollWorkingDetail
    {
        public int WDID { get; set; }

        public int EmployeeID { get; set; }

        public int SlipID { get; set; }

        public string EmployeeName { get; set; }

        public string MonthDetail { get; set; }

        public string Present { get; set; }

        public string WeeklyOff { get; set; }

        public string Holidays { get; set; }

        public string OnDuty { get; set; }

        public string Absent { get; set; }

        public string Unpaid { get; set; }

        public string Casualleave { get; set; }

        public string EarnedLeave { get; set; }

        public string SickLeave { get; set; }

        public string MaternityLeave { get; set; }

        public string Restricted { get; set; }

        public string ExtraWorking { get; set; }

        public string CompoffEarned { get; set; }

        public string CompoffAvailed { get; set; }

        public string Bereavementleave { get; set; }

        public bool Active { get; set; }
    }

    public class PayrollWorkingDetailList : System.Collections.Generic.List<PayrollWorkingDetail> { }
    public class PayrollEmployeeExtraDetail
    {
        public int EDID { get; set; }

        public int EmployeeID { get; set; }

        public string EmployeeName { get; set; }

        public string BasicSalary { get; set; }

        public int PaymentModeID { get; set; }

        public string PaymentMode { get; set; }

        public string BankName { get; set; }

        public string AccountNo { get; set; }

        public bool Active { get; set; }
    }

    public class PayrollEmployeeExtraDetailList : System.Collections.Generic.List<PayrollEmployeeExtraDetail> { }
    /// <summary>
    /// Here WDID and SlipID are strings while PayrollWorkingDetail holds them as ints, so joining
    /// the two needs a conversion; an int WDID of 12 matches only after it is formatted as "12".
    /// </summary>
    public class PayrollEmployeeSlipDetail
    {
        public int EWDID { get; set; }

        public int EmployeeID { get; set; }

        public string WDID { get; set; }

        public string SlipID { get; set; }

        public string Amount { get; set; }

        public string Percentage { get; set; }

        public bool Active { get; set; }
    }

    public class PayrollEmployeeSlipDetailList : System.Collections.Generic.List<PayrollEmployeeSlipDetail> { }
    #endregion
}
