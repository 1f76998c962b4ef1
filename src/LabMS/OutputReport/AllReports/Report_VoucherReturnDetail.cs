/*
 * Names the report resource Report_VoucherReturnDetail.rpt for Crystal Reports: each override
 * returns a fixed value, and every setter ignores what is assigned, so these names cannot be
 * changed.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;

namespace LabMS.OutputReport.AllReports
{
	public class Report_VoucherReturnDetail : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		public Report_VoucherReturnDetail()
		{
		}

        public override string ResourceName
        {
            get { return "Report_VoucherReturnDetail.rpt"; }
            set { }
        }

        public override bool NewGenerator { get { return true; } set { } }
        public override string FullResourceName { get { return "LabMS.OutputReport.AllReports.Report_VoucherReturnDetail.rpt"; } set { } }
	}
}
