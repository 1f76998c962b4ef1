/*
 * Reads the current message and inserts new ones through stored procedures called via
 * ExecuteQuery.
 */
using System;
using System.Web;
using System.Data;

using Database.DatabaseHelper;
using Database.Common;
using Common;
using Security.BusinessObjects;

namespace Security.DataAccessLayer
{
    public class Messages
    {
        #region GetMessages
        /// <summary>
        /// Returns null when the procedure yields no row; otherwise only RowID and Message are
        /// filled, and every other property keeps its default.
        /// </summary>
        public Security.BusinessObjects.Messages GetMessages()
        {
            Security.BusinessObjects.Messages oBOMessages =null;
            ParameterList SQLParams = new ParameterList();
            try
            {
                string sqlQuery = "usp_Security_GetMessage";
                DataTableReader oDataTableReader = ExecuteQuery.ExecuteReader(sqlQuery);
                // Any rows after the first are ignored.
                if (oDataTableReader.Read())
                {
                    oBOMessages = new Security.BusinessObjects.Messages();                    
                    oBOMessages.RowID = Convert.ToInt32(oDataTableReader["RowID"]);
                    // A DBNull Message becomes an empty string through ToString.
                    oBOMessages.Message = oDataTableReader["Message"].ToString();
                }
                return oBOMessages;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        #region AddMessage
        /// <summary>
        /// Sends only Message and LoginID; the procedure runs once and nothing is read back.
        /// </summary>
        public void AddMessages(Security.BusinessObjects.Messages oBOMessages)
        {
            ParameterList SQLParams = new ParameterList();
            try
            {
                string sqlQuery = "usp_Security_InsertMessages";
                SQLParams.Add(new SQLParameter("@Message", oBOMessages.Message));
                SQLParams.Add(new SQLParameter("@LoginID", oBOMessages.LoginID));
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
