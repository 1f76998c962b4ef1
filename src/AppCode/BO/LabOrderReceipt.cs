/*
 * Holds one payment receipt against a bill, repeating the bill and patient details. The payment is
 * split across cash, card, cheque and e-wallet, each with its own flag, amount and reference
 * fields. Payment amounts are decimals, while the bill totals NetAmount and BillAmount are
 * strings. LabOrderReceiptList is a plain List, and LabOrderBookingDetail holds one receipt as
 * objReceipt.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class LabOrderReceipt
    {
        public string Code { get; set; }
        public string CentreName { get; set; }
        public string Remark { get; set; }
        public int AuthID { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }

        public string PatientName { get; set; }
        public string BillNo { get; set; }
        public string UHID { get; set; }
        public string TestList { get; set; }
        public string NetAmount { get; set; }
        public string BillAmount { get; set; }
        public string BillDate { get; set; }
        public int ReceiptID { get; set; }
        public int BillID { get; set; }
        /// <summary>
        /// PayableAmount and PaidAmount are stored separately and start at 0. Any balance is worked
        /// out by the caller: 500 payable and 300 paid leaves 200, which nothing here records.
        /// </summary>
        public decimal PayableAmount { get; set; }
        public decimal PaidAmount { get; set; }
        public int Paymode { get; set; }
        public string ReceiptType { get; set; }
        public string ReceiptNo { get; set; }
        public string ReceiptDate { get; set; }
        public int SlipNo { get; set; }
        /// <summary>
        /// The Is* flags and their amounts are set independently. The class does not require
        /// CashAmount, CardAmount, ChequeAmount and EwalletAmount to sum to PaidAmount.
        /// </summary>
        public bool IsCash { get; set; }
        public bool IsCard { get; set; }
        public bool IsCheque { get; set; }
        public bool IsEwallet { get; set; }
        public decimal CashAmount { get; set; }
        public decimal CardAmount { get; set; }
        public string CardNumber { get; set; }
        public string CardHolderName { get; set; }
        public string CardTransactionNo { get; set; }
        public string CardDate { get; set; }
        public int CardBankID { get; set; }
        public int MachineID { get; set; }
        public decimal ChequeAmount { get; set; }
        public string ChequeNumber { get; set; }
        public string ChequeHolderName { get; set; }
        /// <summary>
        /// Every date field in this class is a string, so sorting or range checks need parsing.
        /// </summary>
        public string ChequeDate { get; set; }
        public int ChequeBankID { get; set; }
        public decimal EwalletAmount { get; set; }
        public int EwalletTypeID { get; set; }
        public string EwalletTransactionNo { get; set; }
        public string EwalletDate { get; set; }
    }

    public class LabOrderReceiptList : List<LabOrderReceipt>
    {
        public LabOrderReceiptList()
        {
        }
    }
}
