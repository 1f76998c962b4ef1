/*
 * Defines several plain record types: a message with name and text, a role with its theme, a user,
 * a menu entry with per-entry permission flags, and List-derived collections for users, roles and
 * menu entries. UserInfo is one flat type that gathers credentials, organisational assignment,
 * personal, identity-document, emergency-contact and statutory employment fields, nearly all
 * non-ID values as strings. None of the constructors do any work, so every member is 0, null or
 * false until a caller sets it.
 */
using AppCode.BO;
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    /// <summary>
    /// Pairs a message ID and name with the message text in MessageInfoDetail.
    /// </summary>
    public class MessageDetail
    {
        public int MessageID { get; set; }
        public string MessageName { get; set; }
        public string MessageInfoDetail { get; set; }
        public MessageDetail()
        {

        }
    }
    /// <summary>
    /// Links a role to a theme by both ID and name; RoleDetail is free text stored beside the
    /// Active flag.
    /// </summary>
    public class RoleInfo
    {
        public int RoleID { get; set; }
        public int ThemeID { get; set; }
        public string RoleName { get; set; }
        public string Theme { get; set; }
        public bool Active { get; set; }
        public string RoleDetail { get; set; }
        public RoleInfo()
        {

        }
    }
    public class UserInfo
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string RoleName { get; set; }
        public string DoctorName { get; set; }
        public string StoreName { get; set; }
        public string CentreName { get; set; }
        public string Designation { get; set; }
        public string Counter { get; set; }
        public int RoleID { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public int UserType { get; set; }
        public int DoctorID { get; set; }
        public int CompanyID { get; set; }
        public int DesignationID { get; set; }
        /// <summary>
        /// StoreID is a string while the other IDs here are ints, so it compares and sorts as text.
        /// </summary>
        public string StoreID { get; set; }
        public int BillingCounterID { get; set; }
        public int PharmacyCounterID { get; set; }
        public int DepartmentID { get; set; }
        public string Signature { get; set; }
        public bool AllowSignature { get; set; }
        public bool Active { get; set; }
        public string LastLogin { get; set; }
        public string Photo { get; set; }
        public int CentreID { get; set; }
        /// <summary>
        /// These are four independent string slots, each of which may be null separately.
        /// </summary>
        public string Fingure1 { get; set; }
        public string Fingure2 { get; set; }
        public string Fingure3 { get; set; }
        public string Fingure4 { get; set; }
        public string FullName { get; set; }
        public string Title { get; set; }
        public string Gender { get; set; }
        public int StateID { get; set; }
        public int CityID { get; set; }
        public int AreaID { get; set; }
        public string BloodGroup { get; set; }
        public string Education { get; set; }
        public string Religion { get; set; }
        public string MaritialStatus { get; set; }
        /// <summary>
        /// From here on, dates such as DOB, DOJ, Anniversary, the expiry dates and the leaving
        /// dates are strings. Their format depends on whatever filled them, and they sort as text
        /// rather than by date.
        /// </summary>
        public string DOB { get; set; }
        public string DOJ { get; set; }
        public string Spouse { get; set; }
        public string Anniversary { get; set; }
        public string FatherName { get; set; }
        public string MotherName { get; set; }
        public string PAN { get; set; }
        public string Address { get; set; }
        public string VoterID { get; set; }
        public string Nationality { get; set; }
        public string PinCode { get; set; }
        public string Passport { get; set; }
        public string PassportExpiry { get; set; }
        public string Visa { get; set; }
        public string VisaType { get; set; }
        public string VisaExpiry { get; set; }
        public string DL { get; set; }
        public string DLExpiry { get; set; }
        public string ContactPerson { get; set; }
        public string ContactMobile { get; set; }
        public string Disablity { get; set; }
        public string WorkerType { get; set; }
        public string LoginValidTill { get; set; }
        /// <summary>
        /// The PF, VPF and ESIC entries each pair a leaving date with a reason, both as strings.
        /// </summary>
        public string PFLeavingDate { get; set; }
        public string PFReason { get; set; }
        public string UANNo { get; set; }
        public string VPFNO { get; set; }
        public string VPFLeavingDate { get; set; }
        public string VPFReason { get; set; }
        public string Applicable { get; set; }
        public string DateOfLeaving { get; set; }
        public string LeavingReason { get; set; }
        public string CLOpening { get; set; }
        public string Grade { get; set; }
        public string OfficialEmailID { get; set; }
        public string ESIDNo { get; set; }
        public string ESICLeavingDate { get; set; }
        public string ESICReason { get; set; }
        public string Remark { get; set; }
        public string NoticePeriod { get; set; }
    }
    /// <summary>
    /// The collection types add nothing to List&lt;T&gt;, and their constructors are empty.
    /// </summary>
    public class UserInfoList : List<UserInfo>
    {
        public UserInfoList()
        {

        }
    }
    public class RoleInfoList : List<RoleInfo>
    {
        public RoleInfoList()
        {

        }
    }

    public class MenuDetailList : List<MenuDetail>
    {

    }
    /// <summary>
    /// One navigation entry with its path, icon, title and parent menu by name and ID, plus flags
    /// for access, save, update, delete and print on that entry.
    /// </summary>
    public class MenuDetail
    {
        public int NavigationID { get; set; }
        public string Navigation { get; set; }
        public string Path { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public string MainMenu { get; set; }
        public int MainMenuID { get; set; }
        /// <summary>
        /// OrderNo is a string, so ordering by it is textual: "10" sorts before "9".
        /// </summary>
        public string OrderNo { get; set; }
        public bool Active { get; set; }
        public bool Access { get; set; }
        public bool Save { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool Print { get; set; }
    }
}
