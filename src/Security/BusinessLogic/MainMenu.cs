/*
 * Builds the menu list for a login by creating a fresh data-access MainMenu on each call and
 * returning its result; exceptions are rethrown unchanged.
 */
using System;
using Common;
using Security.BusinessObjects;
using Security.DataAccessLayer;


namespace Security.BusinessLogic
{
    public class MainMenu
    {
        public MainMenuList GetMainMenuDetails(int loginID)
        {
            Security.DataAccessLayer.MainMenu oDLMainMenu = new Security.DataAccessLayer.MainMenu();

            try
            {
                return oDLMainMenu.GetMainMenuDetails(loginID);
                
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
