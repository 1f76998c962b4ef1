using System;

namespace Security.BusinessObjects
{
    /// <summary>
    /// Result of a successful login.
    /// </summary>
    public class UserLogin 
    {
        public int UserID { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public short RoleID { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// SessionID comes from the login query.
        /// </summary>
        public int SessionID { get; set; }
        public DateTime LogoutDateTime { get; set; }
        public bool IsApproveLogin { get; set; }
    }
}
