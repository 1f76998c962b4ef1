/*
 * Records one payment against a bill as public auto-properties with no logic: the patient's
 * contact details and a split across cash, card, cheque and e-wallet. DigitalCardInfoDetailList is
 * a plain List of them. LabOrderReceipt has a similar layout, but here every amount is a string,
 * so moving values between the two types needs parsing and formatting.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class DigitalCardInfoDetail
    {
        public int DCBID { get; set; }
        public int RefID { get; set; }
        public int BillID { get; set; }
        public string UHID { get; set; }
        public string PatientName { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public string PaidType { get; set; }
        public string AdvanceNo { get; set; }
        public string Narration { get; set; }
        public string DigitalDate { get; set; }
        public string DigitalTime { get; set; }
        /// <summary>
        /// PayableAmount and PaidAmount are text. No balance is computed here, so callers must
        /// parse both and derive it themselves.
        /// </summary>
        public string PayableAmount { get; set; }
        public string PaidAmount { get; set; }
        public int Paymode { get; set; }
        public string ReceiptType { get; set; }
        public string ReceiptNo { get; set; }
        public string ReceiptDate { get; set; }
        public int SlipNo { get; set; }
        /// <summary>
        /// Each Is* flag is separate from its amount field. The class does not require, for
        /// example, CashAmount to be empty when IsCash is false, nor the four amounts to sum to
        /// PaidAmount.
        /// </summary>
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
        public int CardBankID { get; set; }
        public int MachineID { get; set; }
        public string ChequeAmount { get; set; }
        public string ChequeNumber { get; set; }
        public string ChequeHolderName { get; set; }
        /// <summary>
        /// The bank, machine and e-wallet type fields are int ids that default to 0 on a new
        /// object.
        /// </summary>
        public int ChequeBankID { get; set; }
        public string ChequeDate { get; set; }
        public string EwalletAmount { get; set; }
        public int EwalletTypeID { get; set; }
        public string EwalletTransactionNo { get; set; }
        public string EwalletDate { get; set; }
    }

    public class DigitalCardInfoDetailList : List<DigitalCardInfoDetail>
    {
        public DigitalCardInfoDetailList()
        {

        }
    }
}
