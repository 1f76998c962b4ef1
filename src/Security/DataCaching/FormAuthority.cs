using Security.BusinessObjects;

using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;

namespace Security.DataCaching
{
    /// <summary>
    /// Caches form rights per user and form in the application-wide HttpRuntime cache. For example,
    /// user 12 and form 3 give the key "FormAuthority-12-3".
    /// </summary>
    public class FormAuthority
    {
        #region GetFormAuthority
        /// <summary>
        /// Get user rights on a form with the help of userid and form code from the cache
        /// </summary>
        /// <param name="userID">Pass the value of UserID</param>
        /// <param name="formID">Pass the value of FormID</param>
        /// <returns>It will return the object of FormRight </returns>
        public Security.BusinessObjects.FormAuthority GetFormAuthority(int userID, short formID)
        {
            try
            {
                // Returns null on a miss or after eviction, because a cast of null yields null.
                // Callers must treat null as "not cached". An object of another type under this
                // key throws InvalidCastException.
                return (Security.BusinessObjects.FormAuthority)HttpRuntime.Cache["FormAuthority-" + userID.ToString() + "-" + formID.ToString()];
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion GetFormAuthority

        #region AddFormAuthority
        /// <summary>
        /// Add user rights against an userid and a form id in application cache which are passed as parameters
        /// </summary>
        /// <param name="formAuthority">Pass list of FormRight object</param>
        /// <param name="userID">Pass the UserID</param>
        /// <param name="formID">Pass the FormID</param>
        public  void AddFormAuthority(Security.BusinessObjects.FormAuthority formAuthority, int userID, short formID)
        {
            try
            {
                // Must match the key format in GetFormAuthority exactly, or reads never hit.
                string key = "FormAuthority-" + userID.ToString() + "-" + formID.ToString();

               // Notifications must be enabled on the database and on each table before a
               // SqlCacheDependency can watch them. Both calls run on every insert.
               SqlCacheDependencyAdmin.EnableNotifications(Common.AppConfiguration.ConnectionString());
                SqlCacheDependencyAdmin.EnableTableForNotifications(Common.AppConfiguration.ConnectionString(), new string[] { Common.TableConstants.FORMS, Common.TableConstants.ROLE_FORMS, Common.TableConstants.ROLES });

                AggregateCacheDependency aggregateCacheDependency = new AggregateCacheDependency();
                SqlCacheDependency dependencyForms = new SqlCacheDependency(Common.DatabaseConstants.DATABASE_NAME, Common.TableConstants.FORMS);
                SqlCacheDependency dependencyRoleForms = new SqlCacheDependency(Common.DatabaseConstants.DATABASE_NAME, Common.TableConstants.ROLE_FORMS);
                SqlCacheDependency dependencyRoles = new SqlCacheDependency(Common.DatabaseConstants.DATABASE_NAME, Common.TableConstants.ROLES);
                // A change to any of the three tables evicts the entry, so edited rights are
                // reloaded on the next lookup.
                aggregateCacheDependency.Add(dependencyForms, dependencyRoleForms, dependencyRoles);
                // Insert replaces any entry already stored under the same key.
                HttpRuntime.Cache.Insert(key, formAuthority, aggregateCacheDependency);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion AddFormAuthority

    }
}
