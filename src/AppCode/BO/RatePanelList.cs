/*
 * Describes one rate entry for an item, with separate emergency, normal, private and night rates
 * and a discount, plus a List-derived collection. The code shows that RatePanelList is a single
 * entry and RateListDetailList is the collection of them. Department, group and test each appear
 * as both an ID and a name.
 */
using System;
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class RatePanelList
    {
        public int RateID { get; set; }
        public int Type { get; set; }
        public int TypeID { get; set; }
        public int PatientTypeID { get; set; }
        public int ItemID { get; set; }
        public int CentreID { get; set; }
        public int CategoryID { get; set; }
        /// <summary>
        /// The rates use decimal, so currency amounts keep their decimal fractions exactly.
        /// </summary>
        public decimal EmergencyRate { get; set; }
        public decimal NormalRate { get; set; }
        public decimal PrivateRate { get; set; }
        public decimal NightRate { get; set; }
        public decimal Discount { get; set; }
        public int DepartmentID { get; set; }
        public string Department { get; set; }
        public int GroupID { get; set; }
        public string Group { get; set; }
        public int TestID { get; set; }
        public string TestName { get; set; }
        public RatePanelList()
        {

        }
    }
    public class RateListDetailList : List<RatePanelList>
    {
        public RateListDetailList()
        {

        }
    }

}
