/*
 * Declares a business-object User class with only an empty constructor.
 */
using Security.DataCaching;
using Security.DataAccessLayer;
using Common;


namespace Security.BusinessObjects
{
    public class User
    {
        #region Constructors
        public User()
        {
        }

        #endregion
    }
}
