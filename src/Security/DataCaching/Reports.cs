/*
 * Reads report data from the ASP.NET application cache. The report list is keyed per user and
 * report details per user and report; a miss returns null.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Caching;
using Common;
using Security.BusinessObjects;

namespace Security.DataCaching
{
    public class Reports
    {
        #region GetListOfAvailableReports
        /// <summary>
        /// Key example: Reports-7 for user 7; a cached object that is not a DataSet makes the cast
        /// throw.
        /// </summary>
        public DataSet GetListOfAvailableReports(int userID)
        {
            try
            {
                return (DataSet)HttpRuntime.Cache["Reports-" + userID.ToString()];
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region AddListOfAvailableReports
        /// <summary>
        /// Builds the same Reports- key that GetListOfAvailableReports reads.
        /// </summary>
        public void AddListOfAvailableReports(DataSet ds, int userID)
        {
            try
            {
                string mycachekey = "Reports-" + userID.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region GetReportAuthoritiesAndParameters
        /// <summary>
        /// Example: user 7 and report 12 use the key ReportParamAndAuthority-7-12.
        /// </summary>
        public ReportInfo GetReportAuthoritiesAndParameters(int userID, int reportID)
        {
            try
            {
                return (ReportInfo)HttpRuntime.Cache["ReportParamAndAuthority-" + userID.ToString() + "-" + reportID.ToString()];
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region AddReportAuthoritiesAndParameters
        public void AddReportAuthoritiesAndParameters(ReportInfo reportInfo, int userID, int reportID)
        {

        }
        #endregion
    }
}
