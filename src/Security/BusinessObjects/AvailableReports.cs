/*
 * Holds one report entry with its ID, name and a list of sub-reports, so entries can form a tree.
 */
using System.Collections.Generic;

namespace Security.BusinessObjects
{
    public class AvailableReports
    {

        #region Public Properties


        /// <summary>
        /// Defaults to -1 until a report is assigned.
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

        private int _parentReportID = -1;

        /// <summary>
        /// Starts as an empty list, so SubReportsList is non-null unless a caller sets it to null.
        /// </summary>
        private List<AvailableReports> _subReportsList = new List<AvailableReports>();
        public List<AvailableReports> SubReportsList
        {
            get { return _subReportsList; }
            set { _subReportsList = value; }
        }
        #endregion 
    }
}
