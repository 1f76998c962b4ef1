/*
 * Keeps each user's menu in the ASP.NET application cache under Menu- followed by the user ID, for
 * example Menu-42 for user 42. Stored entries depend on SQL cache notifications for the tables
 * named by TableConstants FORMS, ROLE_FORMS and ROLES, so a change to any of them drops the cached
 * menus.
 */
using System;
using System.Web;
using System.Web.Caching;
using Common;
using Security.BusinessObjects;

namespace Security.DataCaching
{
    public class MainMenu
    {
        #region GetMainMenuDetails
        public MainMenuList GetMainMenuDetails(int userID)
        {
            try
            {
                // A miss yields null, which the data-access MainMenu answers by querying the
                // database; an object of another type under the key makes the cast throw.
                return (MainMenuList)HttpRuntime.Cache["Menu-" + userID.ToString()];
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region AddMainMenuDetails
        public void AddMainMenuDetails(MainMenuList listMainMenu, int userID)
        {
            
            try
            {
                string mycachekey = "Menu-" + userID.ToString();
                // Notifications are enabled on the database and the three tables before the
                // dependencies are created, since SqlCacheDependency requires them to be in place.
                SqlCacheDependencyAdmin.EnableNotifications(AppConfiguration.ConnectionString());
                SqlCacheDependencyAdmin.EnableTableForNotifications(AppConfiguration.ConnectionString(), new string[] { TableConstants.FORMS, TableConstants.ROLE_FORMS, TableConstants.ROLES });

                AggregateCacheDependency myDependencies = new AggregateCacheDependency();

                SqlCacheDependency fomrs = new SqlCacheDependency(DatabaseConstants.DATABASE_NAME, TableConstants.FORMS);
                SqlCacheDependency roleForms = new SqlCacheDependency(DatabaseConstants.DATABASE_NAME, TableConstants.ROLE_FORMS);
                SqlCacheDependency roles = new SqlCacheDependency(DatabaseConstants.DATABASE_NAME, TableConstants.ROLES);

                myDependencies.Add(fomrs, roleForms, roles);
                HttpRuntime.Cache.Insert(mycachekey, listMainMenu, myDependencies);

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
