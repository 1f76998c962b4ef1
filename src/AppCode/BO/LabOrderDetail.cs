/*
 * Describes one ordered line on a lab bill as public auto-properties. It combines the test's
 * catalogue settings, which mirror InvestigationInfoDetail, with the item's billing fields: rate,
 * quantity, discount, tax split and net amount. LabOrderDetailList is the collection that
 * LabOrderBookingDetail carries as objbookingOrder. No amount is derived from another, so a caller
 * has to write every total.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class LabOrderDetail
    {
        /// <summary>
        /// TestItemList is null on a new object; create a list before adding items.
        /// </summary>
        public InvestigationItemInfoDetailList TestItemList { get; set; }
        public InvestigationItemInfoDetail TestItem { get; set; }

        public int ProfileID { get; set; }
        public int TestID { get; set; }
        /// <summary>
        /// Qty is an int while ItemQty below is a decimal, so only ItemQty can hold a fractional
        /// quantity; the two are not linked.
        /// </summary>
        public int Qty { get; set; }
        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
        public decimal CentreRate { get; set; }
        public decimal DoctorRate { get; set; }
        public string ProfileInfo { get; set; }
        public string TestCode { get; set; }
        public string TestInitial { get; set; }
        public string DeliveryDate { get; set; }
        public string TestName { get; set; }
        public int GroupID { get; set; }
        public int MachineID { get; set; }
        public int ReportDays { get; set; }
        public int OrderNo { get; set; }
        /// <summary>
        /// ONo is a string kept apart from the int OrderNo, and neither is set from the other.
        /// </summary>
        public string ONo { get; set; }
        public string Comment { get; set; }
        public string Commenthtml { get; set; }
        public bool IsPrintComment { get; set; }
        public int SampleID { get; set; }
        public string SpecialRpt { get; set; }
        public bool NewPage { get; set; }
        public bool ShowInList { get; set; }
        public string TestWorksheet { get; set; }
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
        public int OrderID { get; set; }
        public int BillID { get; set; }
        public bool IsUrgent { get; set; }
        public int ItemID { get; set; }
        public int PrescDoctorID { get; set; }
        public int CondDoctorID { get; set; }
        /// <summary>
        /// The item pricing fields are independent. With ItemRate 100, ItemQty 2 and
        /// ItemDiscountAmt 20, ItemTotalAmount and ItemNetAmount stay 0 until a caller stores 200
        /// and the net figure, because no arithmetic happens here.
        /// </summary>
        public decimal ItemRate { get; set; }
        public decimal ItemQty { get; set; }
        public decimal ItemTotalAmount { get; set; }
        public decimal ItemDiscountPer { get; set; }
        public decimal ItemDiscountAmt { get; set; }
        public int ItemDiscountAuthID { get; set; }
        public decimal ItemTaxAmount { get; set; }
        /// <summary>
        /// CGST, SGST and IGST each pair with a matching *Amt field. The class stores both values
        /// of each pair and computes neither from the other or from ItemTotalAmount.
        /// </summary>
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal IGSTAmt { get; set; }
        public decimal CGSTAmt { get; set; }
        public decimal SGSTAmt { get; set; }
        public decimal ItemNetAmount { get; set; }
        public string Remark { get; set; }
        public bool LISActive { get; set; }
    }

    public class LabOrderDetailList : List<LabOrderDetail>
    {
        public LabOrderDetailList()
        {
        }
    }
}
