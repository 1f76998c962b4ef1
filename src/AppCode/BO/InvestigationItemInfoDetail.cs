/*
 * Describes one result line within a test as public auto-properties with no logic: its value,
 * unit, reference ranges, formula and print styling. InvestigationItemInfoDetailList is the
 * collection type that InvestigationInfoDetail and LabOrderDetail use for TestItemList. Every
 * range and every result is text, so numeric checks need parsing.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class InvestigationItemInfoDetail
    {
        public string TestName { get; set; }
        public int CopyID { get; set; }
        public int CopyItemID { get; set; }
        public int TestItemID { get; set; }
        public int TestID { get; set; }
        public int ItemID { get; set; }
        public int OrderNo { get; set; }
        public string ISN { get; set; }
        public string ItemName { get; set; }
        public string Method { get; set; }
        /// <summary>
        /// Result and Resulthtml are separate strings, and the class does not sync them.
        /// </summary>
        public string Result { get; set; }
        public string Resulthtml { get; set; }
        public bool IsDescriptive { get; set; }
        public bool IsFullLength { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// All normal-range fields are strings, and no format is enforced here. A caller comparing
        /// Result against a range must parse both and handle null.
        /// </summary>
        public string NormalRange { get; set; }
        public string NormalMale { get; set; }
        public string NormalFemale { get; set; }
        public string Normal1 { get; set; }
        public string Normal6 { get; set; }
        public string Normal12 { get; set; }
        public string NormalQuater { get; set; }
        public string NormalDay { get; set; }
        public string NormalExtra1 { get; set; }
        public string NormalExtra2 { get; set; }
        public string NormalExtra3 { get; set; }
        public string NormalExtra4 { get; set; }
        public string AlarmRange { get; set; }
        /// <summary>
        /// Formula is stored only as text; nothing here evaluates it.
        /// </summary>
        public string Formula { get; set; }
        public string FormatResult { get; set; }
        public string INTCode { get; set; }
        public bool IsHelp { get; set; }
        public bool IsBold { get; set; }
        public bool IsMethod { get; set; }
        public bool IsItalic { get; set; }
        public bool IsHeading { get; set; }
        public bool IsUnderLine { get; set; }
        /// <summary>
        /// IsDeleted is a flag, so a deleted item stays in its list until a caller filters it out.
        /// DeleteUserID defaults to 0 when unset.
        /// </summary>
        public bool IsDeleted { get; set; }
        public int DeleteUserID { get; set; }
        public string HelpCode { get; set; }
        public string TestCode { get; set; }
    }

    public class InvestigationItemInfoDetailList : List<InvestigationItemInfoDetail>
    {
        public InvestigationItemInfoDetailList()
        {
        }
    }
}
