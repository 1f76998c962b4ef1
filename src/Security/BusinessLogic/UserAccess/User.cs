/*
 * Authenticates users and records password changes and logouts by forwarding each call to the
 * data-access User held in oDLUser; exceptions are rethrown unchanged.
 */
using System;
using Security.BusinessObjects;
using Security.DataAccessLayer;
using Common;


namespace Security.BusinessLogic.UserAccess
{
    public class User
    {

        private Security.DataAccessLayer.User oDLUser = new Security.DataAccessLayer.User();

        #region AuthenticateUser
        /// <summary>
        /// Returns null when no user matches the login name and password; the data-access layer
        /// passes both through Encryption.Encode before the lookup.
        /// </summary>
        public UserLogin AuthenticateUser(string userID, string password)
        {
            
            try
            {
                return oDLUser.GetUserDetails(userID,password);
            }
            catch (Exception)
            {
                throw;
            }        
        }
        #endregion

        #region UpdatePassword
        public void UpdatePassword(int loginID, string password)
        {

            try
            {
                oDLUser.UpdatePassword(loginID, password);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region UpdateLogoutInfo
        public void UpdateLogoutInfo(int loginID)
        {

            try
            {
                oDLUser.UpdateLogoutInfo(loginID);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
