/*
 * Fetches a user's add, delete, modify, print and browse rights on one form through the
 * data-access FormAuthority, which asks its cache before the database; a null result means no
 * rights row was found.
 */
using System;
using Security.BusinessObjects;
using Security.DataAccessLayer;
using Security.DataAccessLayer.Forms;


namespace Security.BusinessLogic
{
    public class FormAuthority
    {
        private Security.DataAccessLayer.Forms.FormAuthority oDLFormAuthority = new Security.DataAccessLayer.Forms.FormAuthority();


        #region GetFormAuthority
        public Security.BusinessObjects.FormAuthority GetFormAuthority(int userID, Int16 formID)
        {
            try
            {
                return oDLFormAuthority.GetFormAuthority(userID, formID);                
            
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
