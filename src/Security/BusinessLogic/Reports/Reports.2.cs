/*
 * Passes report requests straight through to the data-layer Reports object: listing the reports a
 * user may open, fetching one report's authorities and parameters, and running a named procedure
 * with a ParameterList into a DataTable or, for the MIS variant, a DataSet. Each method forwards
 * its arguments and returns the data layer's result unchanged, and each catch block rethrows with
 * a bare throw, which keeps the original stack trace.
 */
using Security.BusinessObjects;
using Security.DataAccessLayer.Reports;
using System;
using Database.Common; 

namespace Security.BusinessLogic.Reports
{
    public class Reports
    {
        #region members
        /// <summary>
        /// One data-layer instance, created with this object and shared by all four methods.
        /// </summary>
        Security.DataAccessLayer.Reports.Reports oDLReports = new Security.DataAccessLayer.Reports.Reports();
        #endregion

        #region methods
        public System.Data.DataSet GetListOfAvailableReports(int userID)
        {
            try
            {
                return this.oDLReports.GetListOfAvailableReports(userID);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ReportInfo GetReportAuthoritiesAndParameters(int userID, int reportID)
        {
            try
            {
                return this.oDLReports.GetReportAuthoritiesAndParameters(userID, reportID);
            }
            catch (Exception)
            {
                throw;
            }

        }
        public System.Data.DataTable GetReportData(String prodecureName, ParameterList SQLParam)
        {
            try
            {
                return this.oDLReports.GetReportData(prodecureName,SQLParam);
            }
            catch (Exception)
            {
                throw;
            }

        }


        public System.Data.DataSet GetReportDataMIS(String prodecureName, ParameterList SQLParam)
        {
            try
            {
                return this.oDLReports.GetReportDataMIS(prodecureName, SQLParam);
            }
            catch (Exception)
            {
                throw;
            }

        }

        #endregion
    }
}
