/*
 * Gets a user's rights on one form, first asking the caching FormAuthority held in
 * oDCFormAuthority and querying the database only when that returns null. A database hit builds
 * the five flags from the first row; no row leaves the result null.
 */
using System;
using System.Data;
using Common;
using Security.BusinessObjects;
using Security.DataCaching;
using Database.DatabaseHelper;
using Database.Common;


namespace Security.DataAccessLayer.Forms
{
    public class FormAuthority
    {
        private Security.DataCaching.FormAuthority oDCFormAuthority = new Security.DataCaching.FormAuthority();

        #region GetFormAuthority
        /// <summary>
        /// formID is an Int16, matching Form.FormID.
        /// </summary>
        public Security.BusinessObjects.FormAuthority GetFormAuthority(int userID, Int16 formID)
        {
            ParameterList SQLParams = new ParameterList();
            try
            {
                Security.BusinessObjects.FormAuthority oFormAuthority = oDCFormAuthority.GetFormAuthority(userID, formID);
                if (oFormAuthority == null)
                {
                    string sqlQuery = "usp_SECURITY_GetFormAuthorities";
                    SQLParams.Add(new SQLParameter("@UserID", userID));
                    SQLParams.Add(new SQLParameter("@FormID", formID));
                    DataTableReader oDataTableReader = ExecuteQuery.ExecuteReader(sqlQuery, SQLParams);
                    // Only the first row is read; each flag goes through Convert.ToBoolean, so a
                    // DBNull in any of them throws.
                    if (oDataTableReader.Read())
                    {
                        oFormAuthority = new Security.BusinessObjects.FormAuthority();
                        oFormAuthority.CanAdd = Convert.ToBoolean(oDataTableReader["CanAdd"]);
                        oFormAuthority.CanDelete = Convert.ToBoolean(oDataTableReader["CanDelete"]);
                        oFormAuthority.CanModify = Convert.ToBoolean(oDataTableReader["CanModify"]);
                        oFormAuthority.CanPrint = Convert.ToBoolean(oDataTableReader["CanPrint"]);
                        oFormAuthority.CanBrowse = Convert.ToBoolean(oDataTableReader["CanBrowse"]);
                    
                    }
                    // The reader is closed whether or not a row was found.
                    oDataTableReader.Close();
                }
                return oFormAuthority;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
