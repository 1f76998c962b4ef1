/*
 * Reads the database connection string and the report-server settings from the application
 * configuration file, through static members that read the file on every call. A missing key makes
 * the indexer return null, so the ToString call that follows throws NullReferenceException to the
 * caller.
 */
using Common;
using System;
using System.Web;
using System.Configuration;

namespace Common
{
    public class AppConfiguration
    {

        public static string ConnectionString()
        {
            try
            {
                // Appends a fixed entry to the daily error log on every call, so each connection
                // built by ExecuteQuery adds one log entry.
                GlobalMethods.WriteError("Error Code:IDSPD ----   ");

                return ConfigurationManager.ConnectionStrings["OBROTECLAB"].ToString();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public static string ReportServer()
        {
            try
            {
                return ConfigurationManager.AppSettings["ReportServer"].ToString();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public static string ReportServerUsername
        {
            get{
                return ConfigurationManager.AppSettings["RSUsername"].ToString();
            }
        }

        public static string ReportServerPassword
        {
            get
            {
                return ConfigurationManager.AppSettings["RSPassword"].ToString();
            }
        }

        public static string ReportServerDomain
        {
            get
            {
                return ConfigurationManager.AppSettings["RSDomain"].ToString();
            }
        }
    }
}
