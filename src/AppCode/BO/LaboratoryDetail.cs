/*
 * Tracks one sample for a lab order through collection, receipt or rejection. It carries bill,
 * patient, test, centre and container details alongside the status flags, all as public
 * auto-properties with no logic. LabourtaryDetailList is a plain List of them. Status flags and
 * their dates are kept consistent only by callers.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class LabourtaryDetail
    {

        public int BillID { get; set; }
        public int SCID { get; set; }
        public int OrderID { get; set; }
        public int SampleID { get; set; }
        public int DID1 { get; set; }
        public int DID2 { get; set; }
        public int DID3 { get; set; }
        public int DID4 { get; set; }
        public int SampleBoyID { get; set; }
        public string AgeSex { get; set; }
        public string SampleNo { get; set; }
        public string BillNo { get; set; }
        public string DoctorName { get; set; }
        public string SampleName { get; set; }
        public string CentreName { get; set; }
        public string CentreCode { get; set; }
        public string Container { get; set; }
        public string PatientName { get; set; }
        public string TestCode { get; set; }
        public string TestName { get; set; }
        public string UHID { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// OrderNo is a string here, unlike the int OrderID above and the int OrderNo on
        /// LabOrderDetail.
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// Received, Rejected and ReceivedSample are independent bools; the class enforces no
        /// combination of them.
        /// </summary>
        public bool Received { get; set; }
        public bool Rejected { get; set; }
        public bool ReceivedSample { get; set; }
        public string RejectedDetail { get; set; }
        public int RejectedBy { get; set; }
        public string RejectedAt { get; set; }
        /// <summary>
        /// Collection and receipt dates and times are separate strings, so building a timestamp
        /// means parsing and joining each pair.
        /// </summary>
        public string ReceivedDate { get; set; }
        public string ReceivedTime { get; set; }
        public string CollectionDate { get; set; }
        public string CollectionTime { get; set; }
        public string ContainerNo { get; set; }
        public string ContainerRemark { get; set; }
        public bool IsLabTransfer { get; set; }
        public bool IsSampleCollect { get; set; }

    }



    public class LabourtaryDetailList : List<LabourtaryDetail>
    {
        public LabourtaryDetailList()
        {
        }
    }
}
