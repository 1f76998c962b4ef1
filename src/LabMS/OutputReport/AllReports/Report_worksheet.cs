/*
 * Names the report resource Report_worksheet.rpt for Crystal Reports: each override returns a
 * fixed value, and every setter discards what is assigned, so the names stay fixed.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;

namespace LabMS.OutputReport.AllReports
{
	public class Report_worksheet : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		public Report_worksheet()
		{
		}

        public override string ResourceName
        {
            get { return "Report_worksheet.rpt"; }
            set { }
        }

        public override bool NewGenerator { get { return true; } set { } }
        public override string FullResourceName { get { return "LabMS.OutputReport.AllReports.Report_worksheet.rpt"; } set { } }
	}
}
