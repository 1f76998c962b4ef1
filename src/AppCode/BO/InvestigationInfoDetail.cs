/*
 * Describes one test in a catalogue as public auto-properties: its pricing, grouping, sample,
 * machine, report layout and comment settings. InvestigationInfoDetailList is a plain List of
 * these. A test can carry its result items both as a list and as a single item, using the types in
 * InvestigationItemInfoDetail. No property is computed from another.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class InvestigationInfoDetail
    {
        /// <summary>
        /// TestItemList starts null, not empty. Assign a new InvestigationItemInfoDetailList before
        /// adding items, or a NullReferenceException follows.
        /// </summary>
        public InvestigationItemInfoDetailList TestItemList { get; set; }
        public InvestigationItemInfoDetail TestItem { get; set; }
        public int TestID { get; set; }
        public int Qty { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// Amount is stored separately and is never set from Qty times Rate here. For Qty 2 and
        /// Rate 150 it stays 0 until a caller writes 300.
        /// </summary>
        public decimal Amount { get; set; }
        public string TestCode { get; set; }
        public string TestInitial { get; set; }
        public string TestName { get; set; }
        public string GroupName { get; set; }
        public string DepartmentName { get; set; }
        public string SampleName { get; set; }
        public string MachineName { get; set; }
        public int GroupID { get; set; }
        public int MachineID { get; set; }
        public int ReportDays { get; set; }
        public int OrderNo { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Comment and Commenthtml are two independent strings; updating one leaves the other
        /// unchanged.
        /// </summary>
        public string Commenthtml { get; set; }
        public bool IsPrintComment { get; set; }
        public int SampleID { get; set; }
        public string SpecialRpt { get; set; }
        public bool NewPage { get; set; }
        public bool ShowInList { get; set; }
        public bool IsDiscount { get; set; }
        public string TestWorksheet { get; set; }
        /// <summary>
        /// TestWorksheet and TestWorksheetRtf are separate copies, and the class does not keep them
        /// in step.
        /// </summary>
        public string TestWorksheetRtf { get; set; }
        public string TestFor { get; set; }
        public string ReportType { get; set; }
        public string TATTime { get; set; }
        public string TATAlarm { get; set; }
        public int DueDays { get; set; }
        public bool IsNabl { get; set; }
        public bool IsBlank { get; set; }
        public bool IsProfile { get; set; }
        public bool IsHideLable { get; set; }
        public bool IsOutsource { get; set; }
        public bool Active { get; set; }
        public bool IsProcedure { get; set; }

    }

    public class InvestigationInfoDetailList : List<InvestigationInfoDetail>
    {
        public InvestigationInfoDetailList()
        {
        }
    }
}
