/*
 * Carries one company's profile as public auto-properties with no logic, and CompanyInfoDetailList
 * is a plain List of them that starts empty. Location is held only as numeric country, state and
 * city ids, with no name fields, so display names have to be looked up separately.
 */
using System.Collections.Generic;


namespace AppCode.BO
{
    public class CompanyInfoDetail
    {
        public int CompanyID { get; set; }
        public string LicenseNo { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public string OwnerName { get; set; }
        public string Degree { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string EmergencyMobile { get; set; }
        public string Address { get; set; }
        public int CountryID { get; set; }
        public int StateID { get; set; }
        public int CityID { get; set; }
        public string EmailID { get; set; }
        public string Website { get; set; }
        public string TagLine { get; set; }
        public string RegType { get; set; }
        public string Authentication { get; set; }
        public string SoftwareName { get; set; }
        /// <summary>
        /// EstablishmentDate is a string, so date comparison needs parsing; an unset value is null,
        /// not a default date.
        /// </summary>
        public string EstablishmentDate { get; set; }
        public string FirmRegNo { get; set; }
        public string PAN { get; set; }
        public string TaxDeductionacno { get; set; }
        public string contactPersonname { get; set; }
        public int Noofdaystodivide { get; set; }
        public int Minageofjoining { get; set; }
        public int Maxageofretirement { get; set; }
        public string principalofficername { get; set; }
        public string Designation { get; set; }
        /// <summary>
        /// CompanyLogo is a string, not bytes; the class gives no meaning to its contents.
        /// </summary>
        public string CompanyLogo { get; set; }
    }
    public class CompanyInfoDetailList : List<CompanyInfoDetail>
    {
        public CompanyInfoDetailList()
        {
        }
    }
}
