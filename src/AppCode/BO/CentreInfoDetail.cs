/*
 * Holds one centre's record as public auto-properties with no behaviour: its profile, its
 * location, its credit and report limits, and fields for an account voucher raised against it.
 * CentreInfoDetailList is a plain List of these. Nothing here validates a field or computes one
 * from another. On a new instance ints and decimals are 0, bools false and strings null, so an
 * unset limit looks the same as a limit of zero.
 */
using System;
using System.Collections.Generic;

namespace AppCode.BO
{
    public class CentreInfoDetail
    {
        public int ID { get; set; }
        /// <summary>
        /// The amounts in this first group are strings, unlike the decimal CreditLimit and
        /// BalanceLimit below. Callers must parse them before arithmetic and handle null or
        /// non-numeric text.
        /// </summary>
        public string TotalAmount { get; set; }
        public string BalanceAmount { get; set; }
        public string AccountType { get; set; }
        /// <summary>
        /// CreditLimit1 is a string and CreditLimit is a decimal; the class keeps neither in step
        /// with the other.
        /// </summary>
        public string CreditLimit1 { get; set; }

        public int CentreID { get; set; }
        public string Code { get; set; }
        public string CentreName { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public string Timings { get; set; }
        public string CentreType { get; set; }
        public bool IsMain { get; set; }
        public bool RateList { get; set; }
        public bool IsAcPost { get; set; }
        public string AcType { get; set; }
        public decimal AcValue { get; set; }
        public bool IsBranch { get; set; }
        public bool IsRateList { get; set; }
        public decimal CreditLimit { get; set; }
        public decimal BalanceLimit { get; set; }
        public int ReportLimit { get; set; }
        public int StateID { get; set; }
        public int CityID { get; set; }
        public int AreaID { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Area { get; set; }


        /// <summary>
        /// These flags are stored apart from the values they name. IsCreditLimit false does not
        /// clear CreditLimit, and IsReportLimit false does not clear ReportLimit.
        /// </summary>
        public bool IsCreditLimit { get; set; }
        public bool IsReportLimit { get; set; }
        public bool AllowBalanceReport { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public string EstablishmentDate { get; set; }
        public string FirmRegNo { get; set; }
        public string PAN { get; set; }
        public string TaxDeductionacno { get; set; }
        public string contactPersonname { get; set; }
        public int Noofdaystodivide { get; set; }
        public int Minageofjoining { get; set; }
        public int Maxageofretirement { get; set; }
        public string principalofficername { get; set; }
        public string Designation { get; set; }
        public string CounterType { get; set; }
        public string StartCounter { get; set; }
        public string RefID { get; set; }
        public string Type { get; set; }
        public string RefCentreID { get; set; }
        /// <summary>
        /// The voucher date, time and type id are all text, so ordering or comparing them needs
        /// parsing first.
        /// </summary>
        public string VoucherDate { get; set; }
        public string VoucherTime { get; set; }
        public string VoucherTypeID { get; set; }
        public string ApprovedBy { get; set; }
        public string VoucherNo { get; set; }
        public string Narration { get; set; }
        public string PayableAmount { get; set; }
        public string PaidAmount { get; set; }
    }

    public class CentreInfoDetailList : List<CentreInfoDetail>
    {
        /// <summary>
        /// Starts empty and adds nothing beyond List&lt;CentreInfoDetail&gt;.
        /// </summary>
        public CentreInfoDetailList()
        {

        }
    }
}
