/*
 * Holds one row linking a doctor (DoctorID) to a group (GroupID), with their codes and names and a
 * percentage or rate, plus an empty List type to fill.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class ConsutantComplimentDetail
    {
        public int ComplimentID { get; set; }
        public int DoctorID { get; set; }
        public int GroupID { get; set; }
        public string DoctorCode { get; set; }
        public string DoctorName { get; set; }
        public string GroupCode { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Percentage and Rate are both stored whatever IsPercentage holds; the class does not
        /// clear either one.
        /// </summary>
        public bool IsPercentage { get; set; }
        public decimal Percentage { get; set; }
        public decimal Rate { get; set; }
    }
    public class ConsutantComplimentDetailList : List<ConsutantComplimentDetail>
    {
        public ConsutantComplimentDetailList()
        {
        }
    }
}
