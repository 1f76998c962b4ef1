/*
 * Holds one voucher with its centre, type, date and time, approver, voucher and receipt numbers,
 * narration and amounts, plus a List-derived collection. Payment can be split across cash, card,
 * cheque and e-wallet. Each mode has its own flag, amount, reference and date fields. Nothing in
 * the type links the flags to their amounts or makes the parts add up to PaidAmount.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class VoucherInfoDetail
    {
        public int VoucherID { get; set; }
        public int CentreID { get; set; }
        public string CentreName { get; set; }
        public string VoucherType { get; set; }
        public int RefCentreID { get; set; }
        public string VoucherDate { get; set; }
        public string VoucherTime { get; set; }
        public int VoucherTypeID { get; set; }
        public int ApprovedBy { get; set; }
        public string VoucherNo { get; set; }
        public string Narration { get; set; }
        /// <summary>
        /// The amounts are strings, so totals need parsing, and an empty value is possible.
        /// </summary>
        public string PayableAmount { get; set; }
        public string PaidAmount { get; set; }
        public int Paymode { get; set; }
        public string ReceiptType { get; set; }
        public string ReceiptNo { get; set; }
        public string ReceiptDate { get; set; }
        /// <summary>
        /// SlipNo is an int while VoucherNo and ReceiptNo are strings.
        /// </summary>
        public int SlipNo { get; set; }
        public bool Active { get; set; }
        public bool IsCash { get; set; }
        public bool IsCard { get; set; }
        public bool IsCheque { get; set; }
        public bool IsEwallet { get; set; }
        public string CashAmount { get; set; }
        public string CardAmount { get; set; }
        public string CardNumber { get; set; }
        public string CardHolderName { get; set; }
        public string CardTransactionNo { get; set; }
        public string CardDate { get; set; }
        /// <summary>
        /// The bank and machine are int IDs, while the card number, holder name and transaction
        /// number are strings.
        /// </summary>
        public int CardBankID { get; set; }
        public int MachineID { get; set; }
        public string ChequeAmount { get; set; }
        public string ChequeNumber { get; set; }
        public string ChequeHolderName { get; set; }
        public int ChequeBankID { get; set; }
        public string ChequeDate { get; set; }
        public string EwalletAmount { get; set; }
        public int EwalletTypeID { get; set; }
        public string EwalletTransactionNo { get; set; }
        public string EwalletDate { get; set; }
    }

    public class VoucherInfoDetailList : List<VoucherInfoDetail>
    {
        public VoucherInfoDetailList()
        {

        }
    }

}
