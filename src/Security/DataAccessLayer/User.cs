/*
 * Looks up a user by login name and password and records password changes and logouts, each
 * through one stored procedure called via ExecuteQuery.
 */
using System;
using System.Web;
using Security.BusinessObjects;
using System.Data;
using Database.DatabaseHelper;
using Database.Common;


namespace Security.DataAccessLayer
{
    public class User
    {
        #region GetUserDetails
        public UserLogin GetUserDetails(string userID, string password)
        {
            ParameterList SQLParams = new ParameterList();
            UserLogin oUserLogin = null;
            try
            {
                string sqlQuery = "usp_SECURITY_GetUserDetails";
                // Login name and password both pass through Encryption.Encode, so the procedure
                // receives encoded values rather than the raw arguments.
                SQLParams.Add(new SQLParameter("@LoginName", Encryption.Encode(userID)));
                SQLParams.Add(new SQLParameter("@Password", Encryption.Encode(password)));
                DataTableReader oDataTableReader = ExecuteQuery.ExecuteReader(sqlQuery, SQLParams);
                // No row means no match and the method returns null; only the first row is read
                // and five fields are filled.
                if (oDataTableReader.Read())
                {
                    oUserLogin = new UserLogin();
                    oUserLogin.UserID = Convert.ToInt32(oDataTableReader["UserID"]);
                    oUserLogin.LoginName = oDataTableReader["LoginName"].ToString();
                    // RoleID is read with Convert.ToInt16 and then widened to int, so a value
                    // outside -32768 to 32767 throws an OverflowException.
                    oUserLogin.RoleID = Convert.ToInt16(oDataTableReader["RoleID"]);
                    oUserLogin.RoleName = oDataTableReader["RoleName"].ToString();
                    oUserLogin.SessionID = Convert.ToInt32(oDataTableReader["SessionID"]);

                    oDataTableReader.Close();
                }
                return oUserLogin;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region UpdatePassword
        /// <summary>
        /// Sends the login ID and the password string to the update procedure; nothing is read
        /// back.
        /// </summary>
        public void UpdatePassword(int loginID, string password)
        {
            ParameterList SQLParams = new ParameterList();
            try
            {
                string sqlQuery = "usp_SECURITY_UpdatePassword";
                SQLParams.Add(new SQLParameter("@LoginID", loginID));
                SQLParams.Add(new SQLParameter("@Password", password));
                ExecuteQuery.ExecuteNonQuery(sqlQuery, SQLParams, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region UpdateLogoutInfo
        public void UpdateLogoutInfo(int UserID)
        {
            ParameterList SQLParams = new ParameterList();
            try
            {
                string sqlQuery = "usp_SECURITY_SetLogoutDetails";
                SQLParams.Add(new SQLParameter("@UserID", UserID));
                ExecuteQuery.ExecuteNonQuery(sqlQuery, SQLParams, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
