/*
 * Holds what one report needs for a user: its name, location, the SQL text, the IsProcedure flag,
 * the view, print and export rights, and its parameters. The data-access layer fills everything
 * but the parameters from the first row of one query, then adds parameters from that query's
 * second result set.
 */
using Common;

namespace Security.BusinessObjects
{
    public class ReportInfo
    {
        #region Public Properties


        /// <summary>
        /// -1 marks a report not yet loaded.
        /// </summary>
        private int _reportID = -1;
        public int ReportID
        {
            get { return _reportID; }
            set { _reportID = value; }
        }

        private string _reportName = "";
        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }

        private string _reportLocation = "";
        public string ReportLocation
        {
            get { return _reportLocation; }
            set { _reportLocation = value; }
        }

        private string _ReportSQL = "";
        public string ReportSQL
        {
            get { return _ReportSQL; }
            set { _ReportSQL = value; }
        }

        private bool _IsProcedure;
        public bool IsProcedure
        {
            get { return _IsProcedure; }
            set { _IsProcedure = value; }
        }

        private bool _canViewReport;
        public bool CanViewReport
        {
            get { return _canViewReport; }
            set { _canViewReport = value; }
        }

        private bool _canPrintReport;
        public bool CanPrintReport
        {
            get { return _canPrintReport; }
            set { _canPrintReport = value; }
        }

        private bool _canExportReport;
        public bool CanExportReport
        {
            get { return _canExportReport; }
            set { _canExportReport = value; }
        }

        /// <summary>
        /// Starts empty, so a report with no parameter rows still has a non-null list; single
        /// parameters can be found by type through the list's ParameterType indexer.
        /// </summary>
        private ReportParameterList _listReportParameters = new ReportParameterList();
        public ReportParameterList ReportParameterList
        {
            get { return _listReportParameters; }
            set { _listReportParameters = value; }
        }


        #endregion 
    }
}
