/*
 * Groups the parts of one lab booking. LabOrderBookingDetail bundles the patient, the bill header
 * in LabOrderBooking, the ordered test lines, a receipt and a voucher into one object.
 * LabOrderBooking holds the bill header as auto-properties, and LabOrderBookingList is a plain
 * List of headers. None of these types computes anything.
 */
using System;
using System.Collections.Generic;

namespace AppCode.BO
{
    public class LabOrderBookingDetail
    {
        /// <summary>
        /// Each part starts null on a new object, because the container does not create them.
        /// Anyone reading objReceipt or objVoucher must check for null first.
        /// </summary>
        public PatientDetail objPatient { get; set; }
        public LabOrderBooking objbooking { get; set; }

        public LabOrderDetailList objbookingOrder { get; set; }
        public LabOrderReceipt objReceipt { get; set; }

        public VoucherInfoDetail objVoucher { get; set; }


    }

    public class LabOrderBooking
    {
        public int ClientID { get; set; }
        public int BillID { get; set; }
        public int RecordID { get; set; }
        public int CentreID { get; set; }
        public int RefID { get; set; }
        public int CreditorID { get; set; }
        public int DiscountBy { get; set; }
        public int ExtraBy { get; set; }
        public string CentreNo { get; set; }
        public string DoctorName { get; set; }
        public string DiscountByName { get; set; }
        public string ExtraByName { get; set; }
        public string Code { get; set; }
        public string CentreName { get; set; }
        /// <summary>
        /// TestList is a single string, separate from the LabOrderDetailList lines, and nothing
        /// keeps the two consistent.
        /// </summary>
        public string TestList { get; set; }
        public string BillType { get; set; }
        public string BillNo { get; set; }
        public string BillOpenDate { get; set; }
        /// <summary>
        /// The bill amounts here are strings, while LabOrderReceipt and LabOrderDetail use
        /// decimals, so copying between them needs parsing. NetAmount is not computed from
        /// BillAmount, DiscountAmount and TaxAmount here.
        /// </summary>
        public string BillAmount { get; set; }
        public string DiscountAmount { get; set; }
        public string TaxAmount { get; set; }
        public string NetAmount { get; set; }
        public string TotalPaidAmount { get; set; }
        public string BillStatus { get; set; }
        public string DischargeNo { get; set; }
        public string Status { get; set; }
        public string Statusclear { get; set; }
        public string UHID { get; set; }
        public string PatientName { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// CentreRate and DoctorRate are strings here but decimals on LabOrderDetail; CentreAmount
        /// and DoctorAmount are decimals.
        /// </summary>
        public string CentreRate { get; set; }
        public string DoctorRate { get; set; }
        public decimal CentreAmount { get; set; }
        public decimal DoctorAmount { get; set; }
        public int RefDoctorID { get; set; }
        public int LoginID { get; set; }
        public bool Action { get; set; }


    }

    public class LabOrderBookingList : List<LabOrderBooking>
    {
        public LabOrderBookingList()
        {

        }
    }
}
