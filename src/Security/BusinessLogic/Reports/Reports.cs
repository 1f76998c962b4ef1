/*
 * Exposes report lookups and report data by creating a new data-access Reports object for each
 * call and returning its result unchanged. GetListOfAvailableReports gives the reports tree for a
 * user, and GetReportAuthoritiesAndParameters gives one report's SQL, rights and parameters as a
 * ReportInfo. GetReportData and GetReportDataMIS run a named procedure with a caller-built
 * ParameterList.
 */
using System;
using System.Data;
using Security.BusinessObjects;
using Security.DataAccessLayer.Reports;
using Security.BusinessLogic;
using Common;
using Database.Common;

namespace Security.BusinessLogic.Reports
{
    public class Reports
    {

        #region GetAuthorizedReports
        public DataSet GetListOfAvailableReports(int userID)
        {
            Security.DataAccessLayer.Reports.Reports oDalReports = new Security.DataAccessLayer.Reports.Reports();

            try
            {
                return oDalReports.GetListOfAvailableReports(userID);

                
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        #region GetReportAuthoritiesAndParameters
        public ReportInfo GetReportAuthoritiesAndParameters(int userID, int reportID)
        {
            Security.DataAccessLayer.Reports.Reports oDalReports = new Security.DataAccessLayer.Reports.Reports();
            try
            {
                return oDalReports.GetReportAuthoritiesAndParameters(userID, reportID);                
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        #region GetReportData

        /// <summary>
        /// Returns only the first table of the result, or null when the data-access call yields no
        /// DataSet; there is no try block here, which matches the others in effect since they only
        /// rethrow.
        /// </summary>
        public DataTable GetReportData(string prodecureName, ParameterList SQLParam)
        {
            Security.DataAccessLayer.Reports.Reports oDalReports = new Security.DataAccessLayer.Reports.Reports();
            return oDalReports.GetReportData(prodecureName, SQLParam);

        }

        /// <summary>
        /// Returns every result table of the procedure as one DataSet.
        /// </summary>
        public DataSet GetReportDataMIS(string prodecureName, ParameterList SQLParam)
        {
            Security.DataAccessLayer.Reports.Reports oDalReports = new Security.DataAccessLayer.Reports.Reports();
            return oDalReports.GetReportDataMIS(prodecureName, SQLParam);

        }
        #endregion
    }
}
