/*
 * Loads report metadata and report data through ExecuteQuery. The report list comes back as a
 * DataSet whose first table is renamed MainReports and linked to itself from ReportID to
 * ParentReportID, so child reports can be reached from their parent rows. Report details come from
 * one procedure with two result sets: the first row gives name, location, SQL and rights, and the
 * second gives the parameters. Report data runs a caller-named procedure with a caller-built
 * ParameterList.
 */
using System;
using System.Data;
using Common;
using Security.BusinessObjects;
using Security.DataCaching;
using Database.DatabaseHelper;
using Database.Common;


namespace Security.DataAccessLayer.Reports
{
    public class Reports
    {
        private Security.DataCaching.Reports oDCReports = new Security.DataCaching.Reports();


        #region GetListOfAvailableReports
        public DataSet GetListOfAvailableReports(int userID)
        {
            DataSet ds = null;
            try
            {

                if (ds == null)
                {
                    // The user ID is appended to the EXEC text as a number; a null result from
                    // ExecuteDataSet skips the renaming and the method returns null.
                    ds = ExecuteQuery.ExecuteDataSet("EXEC usp_SECURITY_GetReportList " + userID.ToString());
                    if (ds != null)
                    {
                        ds.Tables[0].TableName = "MainReports";
                        // A relation within one table: each row's child rows are those whose
                        // ParentReportID equals its ReportID, and the default constraints make
                        // duplicate ReportIDs, or a non-null ParentReportID matching no ReportID,
                        // throw here.
                        ds.Relations.Add("ChildReports", ds.Tables["MainReports"].Columns["ReportID"], ds.Tables["MainReports"].Columns["ParentReportID"]);
                    }
                }
                return ds;

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        #region GetReportAuthoritiesAndParameters
        /// <summary>
        /// Returns null when the first result set has no row; otherwise ReportID is taken from the
        /// argument, not from the row.
        /// </summary>
        public ReportInfo GetReportAuthoritiesAndParameters(int userID, int reportID)
        {

            ParameterList SQLParams = new ParameterList();
            ReportInfo reportInfo = null;

            try
            {
                if (reportInfo == null)
                {
                    string sqlQuery = "usp_SECURITY_GetReportAuthorityAndParameters";
                    SQLParams.Add(new SQLParameter("@UserID", userID));
                    SQLParams.Add(new SQLParameter("@ReportID", reportID));
                    DataTableReader oDataTableReader = ExecuteQuery.ExecuteReader(sqlQuery, SQLParams);
                    if (oDataTableReader.Read())
                    {
                        reportInfo = new ReportInfo();

                        reportInfo.ReportID = reportID;
                        reportInfo.ReportName = oDataTableReader["ReportName"].ToString();
                        reportInfo.ReportLocation = oDataTableReader["ReportLocation"].ToString();
                        reportInfo.ReportSQL = oDataTableReader["ReportSQL"].ToString();
                        reportInfo.IsProcedure = Convert.ToBoolean(oDataTableReader["IsProcedure"]);
                        reportInfo.CanViewReport = Convert.ToBoolean(oDataTableReader["CanViewReport"]);
                        reportInfo.CanPrintReport = Convert.ToBoolean(oDataTableReader["CanPrintReport"]);
                        reportInfo.CanExportReport = Convert.ToBoolean(oDataTableReader["CanExportReport"]);
                        // Moves to the second result set, the parameter rows; HasRows guards the
                        // loop, so a report without parameters keeps an empty list.
                        oDataTableReader.NextResult();
                        if (oDataTableReader.HasRows)
                        {
                            while (oDataTableReader.Read())
                            {
                                ReportParameter oReportParameter = new ReportParameter();
                                // Maps ParameterID 1 to StartDate, 2 to EndDate, 3 to AsOnDate and
                                // 4 to FilterOnText; any other ID leaves Parameter at the enum's
                                // default value.
                                switch (Convert.ToInt32(oDataTableReader["ParameterID"]))
                                {
                                    case 1:
                                        oReportParameter.Parameter = ParameterType.StartDate;
                                        break;
                                    case 2:
                                        oReportParameter.Parameter = ParameterType.EndDate;
                                        break;
                                    case 3:
                                        oReportParameter.Parameter = ParameterType.AsOnDate;
                                        break;
                                    case 4:
                                        oReportParameter.Parameter = ParameterType.FilterOnText;
                                        break;
                                }
                                // Setting DefaultValue also sets SelectedValue, so each parameter
                                // starts selected at its default; a DBNull default leaves both
                                // empty.
                                if (oDataTableReader["DefaultValue"] != System.DBNull.Value)
                                    oReportParameter.DefaultValue = oDataTableReader["DefaultValue"].ToString();
                                // DisplayParameter has no DBNull check, so a null there makes
                                // Convert.ToBoolean throw.
                                oReportParameter.DisplayParameter = Convert.ToBoolean(oDataTableReader["DisplayParameter"]);
                                if (oDataTableReader["DatabaseMappingField"] != System.DBNull.Value)
                                    oReportParameter.DatabaseMappingField = oDataTableReader["DatabaseMappingField"].ToString();
                                if (oDataTableReader["DisplayParameterName"] != System.DBNull.Value)
                                    oReportParameter.DisplayParameterName = oDataTableReader["DisplayParameterName"].ToString();
                                reportInfo.ReportParameterList.Add(oReportParameter);
                            }
                        }
                    }
                    oDataTableReader.Close();
                    oDCReports.AddReportAuthoritiesAndParameters(reportInfo, userID, reportID);
                }
                return reportInfo;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region GetReportData
        /// <summary>
        /// Runs the named procedure with the given parameters and returns only its first table, or
        /// null when no DataSet comes back.
        /// </summary>
        public DataTable GetReportData(string prodecureName, ParameterList SQLParam)
        {


            DataTable dt = null;
            DataSet ds= ExecuteQuery.ExecuteDataSet(prodecureName, SQLParam);
            if (ds != null)
                dt = ds.Tables[0];

            return dt;
        }


        #endregion

        #region GetReportDataMIS

        /// <summary>
        /// Returns the whole DataSet from the named procedure, so results with several tables keep
        /// all of them.
        /// </summary>
        public DataSet GetReportDataMIS(string prodecureName, ParameterList SQLParam)
        {
            DataSet dt = ExecuteQuery.ExecuteDataSet(prodecureName, SQLParam);           
            return dt;
        }
        #endregion
    }
}
