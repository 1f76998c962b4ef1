/*
 * Holds the signed-in user's identity, role, session, contact and workplace details. The
 * data-access login lookup sets only UserID, LoginName, RoleID, RoleName and SessionID; every
 * other property keeps its default of 0, null, false or DateTime.MinValue unless set elsewhere.
 */
using System;

namespace Security.BusinessObjects
{
    public class UserLogin 
    {
        public int UserID { get; set; }
        public string LoginName { get; set; }
        /// <summary>
        /// Password is not filled by the login lookup.
        /// </summary>
        public string Password { get; set; }
        public int RoleID { get; set; }
        public string RoleName { get; set; }
        public int SessionID { get; set; }
        public DateTime LogoutDateTime { get; set; }
        public bool IsApproveLogin { get; set; }
        public string UserName { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// 0: rights by role, 1: rights by user.
        /// </summary>
        public int UserType { get; set; }
        public int DoctorID { get; set; }
        public int CentreID { get; set; }
        public int CompanyID { get; set; }
        public int DesignationID { get; set; }
        /// <summary>
        /// StoreID is a string, unlike the other ID properties.
        /// </summary>
        public string StoreID { get; set; }
        public int BillingCounterID { get; set; }
        public int PharmacyCounterID { get; set; }
        public int DepartmentID { get; set; }
        public string Signature { get; set; }
        public string LastLogin { get; set; }
        public string Photo { get; set; }
        public string Detail { get; set; }
        public string Prefix { get; set; }
        public decimal SoftwareCut { get; set; }
    }
}
