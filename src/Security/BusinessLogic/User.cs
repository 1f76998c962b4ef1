/*
 * Declares an empty User class with only a parameterless constructor.
 */
namespace Security.BusinessLogic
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
