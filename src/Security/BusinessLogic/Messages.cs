/*
 * Reads the current message and saves new ones through one data-access Messages instance kept for
 * this object's lifetime.
 */
using System;
using Security.BusinessObjects;
using Security.DataAccessLayer;
using Security.BusinessLogic;
using Common;

namespace Security.BusinessLogic
{
    public class Messages
    {
        private Security.DataAccessLayer.Messages oDLMessages = new Security.DataAccessLayer.Messages();

        #region GetMessages
        /// <summary>
        /// Returns null when the query yields no row.
        /// </summary>
        public Security.BusinessObjects.Messages GetMessages()
        {
            try
            {
                return oDLMessages.GetMessages();

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        #region SaveMessage
        /// <summary>
        /// Only the Message and LoginID of the argument reach the database, through the data-access
        /// AddMessages.
        /// </summary>
        public void SaveMessages(Security.BusinessObjects.Messages oBOMessages)
        {
            try
            {
                oDLMessages.AddMessages(oBOMessages);

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
