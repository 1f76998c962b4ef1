/*
 * Result-entry data for laboratory work. PathologyDetail is a single wide record mixing billing,
 * patient, sample, test-item, result, timing and doctor-share fields, so one class can be filled
 * by whichever query supplies only some of those columns. APIPathologyDetail is a narrower
 * item-level shape, held in APIPathologyDetailList, with its own copies of the shared names.
 * Neither class has logic; unset numbers read 0, bools false and strings null.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    /// <summary>
    /// Because every column lives on one object, a row filled by one query leaves all unrelated
    /// fields at their defaults; a 0 ID or a false flag does not tell whether the value was loaded
    /// or never set.
    /// </summary>
    public class PathologyDetail
    {
        /// <summary>
        /// Balance is a bool next to the double amounts BillAmount and PaidAmount; nothing here
        /// derives it from them, so its value is whatever was assigned, independent of BillAmount
        /// minus PaidAmount.
        /// </summary>
        public bool Balance { get; set; }
        public int OutsourceID { get; set; }
        public string Remark { get; set; }
        public string OutsourceReport { get; set; }
        public double BillAmount { get; set; }
        public double PaidAmount { get; set; }
        public int SampleID { get; set; }
        public int CentreID { get; set; }
        public int GroupID { get; set; }
        public int OrderID { get; set; }
        public int PatientID { get; set; }
        /// <summary>
        /// RowNumber is a plain int with no link to position in any list; it stays 0 unless a
        /// producer sets it.
        /// </summary>
        public int RowNumber { get; set; }
        public int BillOrderID { get; set; }
        public int TestOrderID { get; set; }
        public string ContainerRemark { get; set; }
        public string ProfileName { get; set; }
        public string Code { get; set; }
        public string Age { get; set; }
        public string BloodGroup { get; set; }
        public string TestList { get; set; }
        public string BillOpenDate { get; set; }
        public string SampleName { get; set; }
        public string CentreName { get; set; }
        public string UHID { get; set; }
        public string PatientName { get; set; }
        public string DoctorName { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public int RefID { get; set; }
        public string BillType { get; set; }
        public string BillNo { get; set; }
        public string TestCode { get; set; }
        public string TestName { get; set; }
        public string TestGroup { get; set; }
        public string SampleNo { get; set; }
        public bool IsUrgent { get; set; }
        public bool Collect { get; set; }
        public bool VerifiedStatus { get; set; }
        public bool Status { get; set; }
        public bool ReportingStatus { get; set; }
        public int DoctorID { get; set; }
        public string OrderNo { get; set; }
        public int BillID { get; set; }
        public int ProfileID { get; set; }
        public int TestID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// DefaultResult, FormatResult and DefaultResultHtml are separate strings, and Formula is
        /// stored as text; no formula is evaluated in this class.
        /// </summary>
        public string ISN { get; set; }
        public int ItemOrder { get; set; }
        public string ItemName { get; set; }
        public string DefaultResult { get; set; }
        public string FormatResult { get; set; }
        public string Formula { get; set; }
        public bool IsOk { get; set; }
        public bool IsFill { get; set; }
        public bool IsPrint { get; set; }
        public bool IsHelp { get; set; }
        public bool IsDescriptive { get; set; }
        public bool IsFullLength { get; set; }
        public string DefaultResultHtml { get; set; }
        /// <summary>
        /// ResultDate and ResultTime, like the later collection, receive and result-stage dates,
        /// are strings, so ordering them or measuring time between them needs parsing first.
        /// </summary>
        public string ResultDate { get; set; }
        public string TestResultID { get; set; }
        public string ResultTime { get; set; }
        public string Unit { get; set; }
        public string NormalRange { get; set; }
        public string Flag { get; set; }
        public string AlarmRange { get; set; }
        public int ValidateDocID { get; set; }
        public int LoginID { get; set; }
        public bool showImage { get; set; }
        public bool IsRecheck { get; set; }
        public string Recheck { get; set; }
        public string INTCode { get; set; }
        public string MachineData { get; set; }
        public string BookingStatus { get; set; }
        public string ResultStatus { get; set; }
        /// <summary>
        /// TATTimer is a string rather than a TimeSpan, so any timer value arrives already
        /// formatted.
        /// </summary>
        public string TATTimer { get; set; }
        public string CollectionDate { get; set; }
        public string CollectionTime { get; set; }
        public string ReceiveDate { get; set; }
        public string ReceiveTime { get; set; }
        public string ResultingDate { get; set; }
        public string ResultCompleteDate { get; set; }
        public string ResultValidateDate { get; set; }
        public string ResultPrintDate { get; set; }
        public bool StatusCut { get; set; }
        /// <summary>
        /// DoctorCutPer and DoctorCutAmount are independent doubles; nothing here computes the
        /// amount from the percentage, so with BillAmount 1000 and DoctorCutPer 10 the amount stays
        /// whatever was assigned rather than becoming 100.
        /// </summary>
        public double DoctorCutPer { get; set; }
        public double DoctorCutAmount { get; set; }
    }
    /// <summary>
    /// Declared before its element type, which C# allows; it adds no members to
    /// List&lt;APIPathologyDetail&gt;.
    /// </summary>
    public class APIPathologyDetailList : List<APIPathologyDetail> { }
    /// <summary>
    /// Shares property names with PathologyDetail but is a separate type with no conversion between
    /// the two, so values move only by copying each property; sample, billing and timing fields are
    /// not part of this shape.
    /// </summary>
    public class APIPathologyDetail
    {
        public int OrderID { get; set; }
        public int PatientID { get; set; }
        public string TestName { get; set; }
        public int BillID { get; set; }
        public int ProfileID { get; set; }
        public int TestID { get; set; }
        public int ItemID { get; set; }
        public string ISN { get; set; }
        public int ItemOrder { get; set; }
        public string ItemName { get; set; }
        public string DefaultResult { get; set; }
        public string FormatResult { get; set; }
        public string Formula { get; set; }
        public bool IsOk { get; set; }
        public bool IsFill { get; set; }
        public bool IsPrint { get; set; }
        public bool IsHelp { get; set; }
        public bool IsDescriptive { get; set; }
        public bool IsFullLength { get; set; }
        public string DefaultResultHtml { get; set; }
        public string Unit { get; set; }
        public string NormalRange { get; set; }
        public string Flag { get; set; }
        public string AlarmRange { get; set; }
        public int ValidateDocID { get; set; }
        public int LoginID { get; set; }
        public string INTCode { get; set; }
    }

}
