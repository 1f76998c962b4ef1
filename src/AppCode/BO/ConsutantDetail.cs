/*
 * Describes one doctor as public auto-properties with no behaviour, and ConsutantDetailList is a
 * plain List of them. Department, type, centre and location are stored as numeric ids. State, City
 * and Area are also stored as names, so an id and its name can drift apart if only one is updated.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class ConsutantDetail
    {
        public int DoctorID { get; set; }
        public string DoctorCode { get; set; }
        public string DoctorName { get; set; }
        public int DepartmentID { get; set; }
        public int DoctorTypeID { get; set; }
        public int CentreID { get; set; }
        public string Qualification { get; set; }
        /// <summary>
        /// SpecializationID is a string while the other ids are ints, so it cannot be compared with
        /// them without conversion.
        /// </summary>
        public string SpecializationID { get; set; }
        public string ClinicPhone { get; set; }
        public string Mobile { get; set; }
        public string ResidensePhone { get; set; }
        public string LicenseNo { get; set; }
        public string Address { get; set; }
        public string EmailID { get; set; }
        public bool IsOTDoctor { get; set; }
        public bool IsOPD { get; set; }
        public bool IsIPD { get; set; }
        public bool IsRateList { get; set; }
        /// <summary>
        /// ValidityDays, NoVisit and OPDLimit default to 0 on a new object; nothing here tells that
        /// apart from an explicit zero.
        /// </summary>
        public int ValidityDays { get; set; }
        public int NoVisit { get; set; }
        public int OPDRoomId { get; set; }
        public int OPDLimit { get; set; }
        public bool IPDShowOnBill { get; set; }
        /// <summary>
        /// Photo and SignPhoto are strings. IsAllowSign is a separate flag and does not clear
        /// SignPhoto.
        /// </summary>
        public string Photo { get; set; }
        public bool IsAllowSign { get; set; }
        public string SignPhoto { get; set; }
        public string SMSMobileNo { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Area { get; set; }
        public int StateID { get; set; }
        public int CityID { get; set; }
        public int AreaID { get; set; }
        public bool Active { get; set; }
        public int AccountPostType { get; set; }
        public bool AccountPost { get; set; }
    }
    public class ConsutantDetailList : List<ConsutantDetail>
    {
        public ConsutantDetailList()
        {
        }
    }
}
