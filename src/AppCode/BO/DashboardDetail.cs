/*
 * Carries dashboard totals for display, with every count and amount typed as string. A missing
 * figure is therefore null rather than 0, and any sum or comparison needs parsing first.
 * DashboardDetailList is an empty List to fill.
 */
using System.Collections.Generic;


namespace AppCode.BO
{
    public class DashboardDetail
    {
        public string TotalBooking { get; set; }
        public string TotalBookingAmount { get; set; }
        public string TotalCollection { get; set; }
        public string TotalBalance { get; set; }
        public string NewPatient { get; set; }
        public string OldPatient { get; set; }
        public string TotalReceipt { get; set; }
        public string TotalRefund { get; set; }
        public string TotalSampleCollect { get; set; }
        public string TotalSampleReceive { get; set; }
        /// <summary>
        /// Report progress is split into three independent totals; nothing here makes them add up
        /// to a whole.
        /// </summary>
        public string TotalReportIncomplete { get; set; }
        public string TotalReportcomplete { get; set; }
        public string TotalReportValidate { get; set; }

    }

    public class DashboardDetailList : List<DashboardDetail>
    {
        public DashboardDetailList()
        {
        }
    }
}
