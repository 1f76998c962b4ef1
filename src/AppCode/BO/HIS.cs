/*
 * Data-transfer classes for instrument interfacing and hospital master data: machine connection
 * settings, orders sent to a machine, results read back, and lookup records such as groups,
 * departments, states, cities, areas, samples and ranges. Every class is a set of auto-properties
 * with no logic, so unset ints read 0, bools false and strings null, and nothing here checks or
 * links values. Each entity has a matching List subclass that adds no members. Links between
 * records are carried only as integer IDs, such as StateID on CityDetail and CityID on AreaDetail.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    /// <summary>
    /// Serial settings (port, rate, data bits, stop bits, handshake, parity) and network settings
    /// (IPAddressNo, IPPort) sit side by side as strings, so any numeric or enum conversion happens
    /// wherever the object is consumed.
    /// </summary>
    public class MachineInfo
    {
        public int MachineID { get; set; }
        public int MachineNumber { get; set; }
        public string MachineCode { get; set; }
        public string MachineName { get; set; }
        public string MachinePort { get; set; }
        public string BaurdRate { get; set; }
        public string Databits { get; set; }
        public string Stopbits { get; set; }
        public string Handshake { get; set; }
        public string Parity { get; set; }
        public string IPAddressNo { get; set; }
        public string IPPort { get; set; }
        /// <summary>
        /// IsMachinePort and Active default to false, so a MachineInfo created without setting them
        /// reads as not active.
        /// </summary>
        public bool IsMachinePort { get; set; }
        public string TransferType { get; set; }
        public bool Active { get; set; }
    }

    public class MachineInfoList : List<MachineInfo> { }

    /// <summary>
    /// One test request for a sample, flattened together with the patient's details; since each
    /// object holds a single SampleNo and TestCode, a sample with several tests needs several
    /// MachineOrder objects, each repeating the patient fields.
    /// </summary>
    public class MachineOrder
    {
        public int ID { get; set; }
        public string SampleNo { get; set; }
        public string TestCode { get; set; }
        public string TestItemID { get; set; }
        public string TestItemName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// DOB, ReqTime and SpecimenTime are strings in whatever format the producer wrote; Age is
        /// a number whose unit is held separately in AgeType.
        /// </summary>
        public string DOB { get; set; }
        public int Age { get; set; }
        public string AgeType { get; set; }
        public string Sex { get; set; }
        public string UHID { get; set; }
        public string Address { get; set; }
        public string Mobile { get; set; }
        public string PatientCategory { get; set; }
        public string RefDoctor { get; set; }
        public string VisitNumber { get; set; }
        public string PlacerOrderNumber { get; set; }
        public string PlacerGroupNumber { get; set; }
        public string ServiceID { get; set; }
        public string ReqTime { get; set; }
        public string SpecimenTime { get; set; }
        /// <summary>
        /// CentreCode, CenterID and CentreID are three independent properties; assigning one leaves
        /// the others unchanged, so each integer spelling must be set on its own if it is read.
        /// </summary>
        public string CentreCode { get; set; }
        public int CenterID { get; set; }
        public int CentreID { get; set; }
    }

    public class MachineOrderList : List<MachineOrder> { }

    /// <summary>
    /// A result row for one sample and test code from one machine. ID is a long while the other IDs
    /// are int. Reviewed is an int, so it can hold more than two values and defaults to 0; Used is
    /// a separate bool that defaults to false.
    /// </summary>
    public class MachineResult
    {
        public long ID { get; set; }
        public int MachineID { get; set; }
        public int CentreID { get; set; }
        public string CentreDetail { get; set; }
        public string PatientName { get; set; }
        /// <summary>
        /// AgeSex and CentreDetail are single strings; nothing in this class builds them from other
        /// fields.
        /// </summary>
        public string AgeSex { get; set; }
        public string SampleNo { get; set; }
        public string TestCode { get; set; }
        public string Result { get; set; }
        public string Alarm { get; set; }
        public string Units { get; set; }
        public string RefRange { get; set; }
        public int Reviewed { get; set; }
        public bool Used { get; set; }
    }

    public class MachineResultList : List<MachineResult> { }

    /// <summary>
    /// Test group record tied to a department by DepartmentID, with DepartmentName carried
    /// alongside; this class does not keep that name in step with the department record. Active and
    /// Deleted are independent bools, so any combination of the two is possible.
    /// </summary>
    public class GroupInfoDetail
    {
        public int GroupID { get; set; }
        public string GroupCode { get; set; }
        public string Groupname { get; set; }
        public int OrderNo { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string GroupType { get; set; }
        public bool SampleRequired { get; set; }
        public string ResultType { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
    }

    public class GroupInfoDetailList : List<GroupInfoDetail> { }

    /// <summary>
    /// AccountID links the department to an account and AccountName is a carried display value, not
    /// looked up here.
    /// </summary>
    public class DepartmentInfoDetail
    {
        public int DepartmentID { get; set; }
        public int OrderNo { get; set; }
        public int AccountID { get; set; }
        public string AccountName { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public string TechnicianDesigation { get; set; }
        public bool Active { get; set; }
    }

    public class DepartmentInfoDetailList : List<DepartmentInfoDetail> { }

    /// <summary>
    /// Pairs a client with a centre through ClientID and CentreID, with both names carried as plain
    /// strings.
    /// </summary>
    public class CentreClientDetail
    {
        public int ClientID { get; set; }
        public int CentreID { get; set; }
        public string ClientCode { get; set; }
        public string CentreName { get; set; }
        public string ClientName { get; set; }
        public bool Active { get; set; }
    }

    public class CentreClientDetailList : List<CentreClientDetail> { }

    /// <summary>
    /// Each HeadDetail flattens a head (HeadID, HeadCode, HeadName) and one of its detail rows
    /// (HeadDetailID, HeadDetailCode, HeadDetailName) into one object, so in a HeadDetailList a
    /// head with n details appears as n entries repeating the head fields. Option1 to Option4 are
    /// free strings with no fixed meaning in this class.
    /// </summary>
    public class HeadDetail
    {
        public int HeadID { get; set; }
        public string HeadCode { get; set; }
        public string HeadName { get; set; }
        public bool Active { get; set; }
        public int HeadDetailID { get; set; }
        public string HeadDetailCode { get; set; }
        public string HeadDetailName { get; set; }
        public string Option1 { get; set; }
        public string Option2 { get; set; }
        public string Option3 { get; set; }
        public string Option4 { get; set; }
    }

    public class HeadDetailList : List<HeadDetail> { }
    /// <summary>
    /// State, city and area form a chain: CityDetail points to its state by StateID and AreaDetail
    /// to its city by CityID, each also carrying the parent's name as a string.
    /// </summary>
    public class StateDetail
    {
        public int StateID { get; set; }
        public string StateName { get; set; }
        public bool Active { get; set; }
    }

    public class StateDetailList : List<StateDetail> { }

    public class CityDetail
    {
        public int StateID { get; set; }
        public string StateName { get; set; }
        public int CityID { get; set; }
        public string CityName { get; set; }
        public bool Active { get; set; }
    }

    public class CityDetailList : List<CityDetail> { }

    public class AreaDetail
    {
        public int CityID { get; set; }
        public string CityName { get; set; }
        public int AreaID { get; set; }
        public string AreaName { get; set; }
        public bool Active { get; set; }
    }

    public class AreaDetailList : List<AreaDetail> { }
    public class MRDICDDetail
    {
        public int MRDID { get; set; }
        public string ICDCode { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
    }

    public class MRDICDDetailList : List<MRDICDDetail> { }
    /// <summary>
    /// Prefix, Format and StartNumber are stored as given and nothing here generates numbers from
    /// them; StartNumber is 0 when unset.
    /// </summary>
    public class SampleInfoDetail
    {
        public int SampleID { get; set; }
        public string SampleName { get; set; }
        public string Container { get; set; }
        public string Prefix { get; set; }
        public string Format { get; set; }
        public int StartNumber { get; set; }
        public bool Active { get; set; }
    }

    public class SampleInfoDetailList : List<SampleInfoDetail> { }
    /// <summary>
    /// CommentHtml holds markup as a plain string; this class neither escapes nor checks it.
    /// </summary>
    public class CommentInfoDetail
    {
        public int CommentID { get; set; }
        public string CommentHead { get; set; }
        public string CommentHtml { get; set; }
        public bool Active { get; set; }
    }

    public class CommentInfoDetailList : List<CommentInfoDetail> { }
    public class BedTypeInfoDetail
    {
        public int BedTypeID { get; set; }
        public string BedType { get; set; }
        public string Detail { get; set; }
        public bool Active { get; set; }
    }

    public class BedTypeInfoDetailList : List<BedTypeInfoDetail> { }
    /// <summary>
    /// A help entry keyed to both an item and a test and ordered by OrderNo; HelpText, HelpDetail
    /// and Helphtml are three separate strings.
    /// </summary>
    public class ItemHelpDetail
    {
        public int HelpID { get; set; }
        public int ItemID { get; set; }
        public int TestID { get; set; }
        public int OrderNo { get; set; }
        public string HelpText { get; set; }
        public string HelpDetail { get; set; }
        public string Helphtml { get; set; }
        public bool IsHelpFullLength { get; set; }
    }

    public class ItemHelpDetailList : List<ItemHelpDetail> { }
    /// <summary>
    /// FDate is a string, so any date comparison needs the caller to parse it first.
    /// </summary>
    public class OccasionInfoDetail
    {
        public int CID { get; set; }
        public string FDate { get; set; }
        public string Occasion { get; set; }
        public string Detail { get; set; }
        public bool Active { get; set; }
    }

    public class OccasionInfoDetailList : List<OccasionInfoDetail> { }
    /// <summary>
    /// A range bounded by age and gender for an item within a test. FromAge and ToAge are strings
    /// whose units sit in FromAgeType and ToAgeType, so a bare ToAge value means nothing without
    /// ToAgeType, and comparing a patient's age against a range needs both parts read together.
    /// </summary>
    public class ItemRangeDetail
    {
        public int RangeID { get; set; }
        public int ItemID { get; set; }
        public int TestID { get; set; }
        public int OrderNo { get; set; }
        public string ToAge { get; set; }
        public string ToAgeType { get; set; }
        public string FromAge { get; set; }
        public string FromAgeType { get; set; }
        public string Gender { get; set; }
        public string NormalRange { get; set; }
        public bool Active { get; set; }
    }

    public class ItemRangeDetailList : List<ItemRangeDetail> { }
    /// <summary>
    /// A notification tied to a role by RoleID, with date and time kept as two separate strings and
    /// the icon held as text.
    /// </summary>
    public class NotificationChatDetail
    {
        public int NotificationID { get; set; }
        public int RoleID { get; set; }
        public string Notification { get; set; }
        public string RoleName { get; set; }
        public string NotificationDate { get; set; }
        public string NotificationTime { get; set; }
        public bool Active { get; set; }
        public string NotificationIcon { get; set; }
    }

    public class NotificationChatDetailList : List<NotificationChatDetail> { }
}
