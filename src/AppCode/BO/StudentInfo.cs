/*
 * Carries one student's record, with a List-derived collection of such records. One flat type
 * mixes profile fields, login credentials, class and section placement, subject and paper-set
 * assignment, and exam duration parts, so an instance is usually only partly filled.
 * StudentLogin.GetStudentInfoDetail, for example, fills identity, contact, address, age, class and
 * section IDs, DOB and Active. It leaves the class and section names, promotion, subject,
 * paper-set, duration and StartDetail members at their defaults.
 */
using AppCode.BO;
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class StudentInfo
    {
        public int StudentID { get; set; }
        public string UHID { get; set; }
        /// <summary>
        /// Title, FatherTitle and MotherTitle are int codes, while GenderID is a string even though
        /// it is named as an ID.
        /// </summary>
        public int Title { get; set; }
        public string ClassName { get; set; }
        public string SectionName { get; set; }
        public string StudentCode { get; set; }
        public string StudentFName { get; set; }
        public string StudentLName { get; set; }
        public int FatherTitle { get; set; }
        public string FatherName { get; set; }
        public int MotherTitle { get; set; }
        public string MotherName { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public int IDTypeID { get; set; }
        public string IDTypeNo { get; set; }
        public int CasteID { get; set; }
        public int ReligionID { get; set; }
        public string GenderID { get; set; }
        public int BloodGroupID { get; set; }
        public int OccupationID { get; set; }
        public string Address { get; set; }
        public string PinCode { get; set; }
        public int StateID { get; set; }
        public int CityID { get; set; }
        public int AreaID { get; set; }
        public int NationalityID { get; set; }
        public string Remark { get; set; }
        public string RegistrationDate { get; set; }
        public string RegistrationTime { get; set; }
        public string StudentPhoto { get; set; }
        public string StudentSignature { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The age is stored as separate year, month and day counts next to DOB, and nothing in the
        /// type keeps the two consistent.
        /// </summary>
        public int AgeYear { get; set; }
        public int AgeMonth { get; set; }
        public int AgeDay { get; set; }
        public string DOB { get; set; }
        public bool Active { get; set; }
        public int ClassID { get; set; }
        public int SectionID { get; set; }
        public int PromotionTypeID { get; set; }
        public string PromotionType { get; set; }
        public int StudentClassID { get; set; }
        public int OtherSourceID { get; set; }
        public string Other { get; set; }
        public int StudentRecordID { get; set; }
        public int SubjectID { get; set; }
        public string SubjectName { get; set; }
        public string SubjectCode { get; set; }
        public int SetAssignID { get; set; }
        public string PaperSetName { get; set; }
        public string PaperSetCode { get; set; }
        /// <summary>
        /// The exam duration is split into int hour, minute and second parts with no range checks.
        /// </summary>
        public int ExamHour { get; set; }
        public int ExamMinutes { get; set; }
        public int ExamSecond { get; set; }
        public int PaperSetID { get; set; }
        public string StartDetail { get; set; }
        public StudentInfo()
        {
        }
    }
    public class StudentInfoList : List<StudentInfo>
    {
        public StudentInfoList()
        {
        }
    }
}
