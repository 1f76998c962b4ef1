/*
 * Holds one radiology order line: its patient, test, status flags, rejection details and result
 * text. RadiologyDetailList is a plain List of these, and C# allows it to be declared before its
 * element type. All members are public auto-properties with no logic.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class RadiologyDetailList : List<RadiologyDetail>
    {
        public RadiologyDetailList()
        {
        }
    }
    public class RadiologyDetail
    {
        public int BillID { get; set; }
        public int RRID { get; set; }
        public int OrderID { get; set; }
        public int ItemID { get; set; }
        public string CentreName { get; set; }
        public string DoctorName { get; set; }
        public string CentreCode { get; set; }
        public string PatientName { get; set; }
        public string TestCode { get; set; }
        public string TestName { get; set; }
        public string UHID { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public string ModilityNo { get; set; }
        /// <summary>
        /// Arrived, Urgent, Status, VerifiedStatus and Rejected are independent flags.
        /// VerifiedStatus does not imply Status, and the class enforces no combination of them.
        /// </summary>
        public bool Arrived { get; set; }
        public bool Urgent { get; set; }
        public bool Status { get; set; }
        public bool VerifiedStatus { get; set; }
        public bool Rejected { get; set; }
        public string RejectedDetail { get; set; }
        public int RejectedBy { get; set; }
        public string RejectedAt { get; set; }
        public int DoctorID { get; set; }
        /// <summary>
        /// Result is text, with its date and time split into two more strings. ResultStatus is a
        /// string kept separate from the bool Status.
        /// </summary>
        public string Result { get; set; }
        public string ResultDate { get; set; }
        public string ResultTime { get; set; }
        public string OrderNo { get; set; }
        public string ResultStatus { get; set; }
        public string BookingDate { get; set; }
    }
}
