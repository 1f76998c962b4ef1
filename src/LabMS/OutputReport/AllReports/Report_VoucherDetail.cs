/*
 * Names the report resource Report_VoucherDetail.rpt for Crystal Reports: each override returns a
 * fixed value, and every setter discards what is assigned, so the names cannot be changed.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;

namespace LabMS.OutputReport.AllReports
{
	public class Report_VoucherDetail : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		public Report_VoucherDetail()
		{
		}

        public override string ResourceName
        {
            get { return "Report_VoucherDetail.rpt"; }
            set { }
        }

        public override bool NewGenerator { get { return true; } set { } }
        public override string FullResourceName { get { return "LabMS.OutputReport.AllReports.Report_VoucherDetail.rpt"; } set { } }
	}
}
