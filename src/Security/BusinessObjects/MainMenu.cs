/*
 * Represents one top-level menu entry with its name, navigation URL and a FormList of sub-menu
 * forms.
 */
namespace Security.BusinessObjects
{
    public class MainMenu
    {
        #region Private Columns
        private string _menuName = "";
        private string _navigateURL = "";
        /// <summary>
        /// Starts as an empty FormList, so SubMenu is non-null unless set to null.
        /// </summary>
        private FormList _subMenuList = new FormList();
        #endregion

        #region Constructors
        public MainMenu() { }
        /// <summary>
        /// Keeps the empty sub-menu list created by the field initializer.
        /// </summary>
        public MainMenu(string menuName, string navigateURL)
        {
            _menuName = menuName;
            _navigateURL = navigateURL;
        }

        /// <summary>
        /// Stores the given FormList reference itself, so later changes to that list show in
        /// SubMenu.
        /// </summary>
        public MainMenu(string menuName, string navigateURL, FormList subMenuList)
        {
            _menuName = menuName;
            _navigateURL = navigateURL;
            _subMenuList = subMenuList;
        }
        #endregion

        #region Public Properties
        public string MenuName
        {
            get { return _menuName; }
            set { _menuName = value; }
        }

        public string NavigateURL
        {
            get { return _navigateURL; }
            set { _navigateURL = value; }
        }

        public FormList SubMenu
        {
            get { return _subMenuList; }
            set { _subMenuList = value; }
        }
        #endregion
    }
}
