/*
 * Holds a user's five yes-or-no rights on one form, all false until set.
 */
namespace Security.BusinessObjects
{
    public class FormAuthority
    {
        #region Public Properties
        public bool CanAdd { get; set; }
        public bool CanDelete { get; set; }
        public bool CanModify { get; set; }
        public bool CanPrint { get; set; }
        public bool CanBrowse { get; set; }
        #endregion
    }
}
