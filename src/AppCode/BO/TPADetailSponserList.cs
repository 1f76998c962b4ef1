/*
 * Describes one sponsor: name, contacts, location IDs, claim format, sponsor type, a contact
 * person, and flags for scanned documents, prior authorization, rate list and active state. The
 * List-derived collection is declared first.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class TPADetailSponserList : List<TPADetailSponser>
    {

    }
    public class TPADetailSponser
    {
        public int TPASponsorID { get; set; }
        public string SponsorName { get; set; }
        public string EmailID { get; set; }
        public string Address { get; set; }
        public string Fax { get; set; }
        public string MobileNo { get; set; }
        public string PhoneNo { get; set; }
        /// <summary>
        /// The postal code and phone numbers are strings, so leading zeros and symbols such as '+'
        /// are kept.
        /// </summary>
        public string PostalCode { get; set; }
        public int StateID { get; set; }
        public int CityID { get; set; }
        public int AreaID { get; set; }
        public string ClaimFormat { get; set; }
        public int SponsorTypeID { get; set; }
        public bool ScannedDocumentRequired { get; set; }
        public bool PriorAuthorizationMode { get; set; }
        public string PersonName { get; set; }
        public string PersonDesignation { get; set; }
        public string PersonMobile { get; set; }
        public string PersonEmail { get; set; }
        public bool IsRateList { get; set; }
        public bool Active { get; set; }
    }
}
