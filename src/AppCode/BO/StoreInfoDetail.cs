/*
 * Describes one store: its code and name, department, GSTIN and drug licence numbers, a
 * prescription flag, store type, sale type and tariff IDs, and an active flag. A List-derived
 * collection holds several stores.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class StoreInfoDetail
    {
        public int StoreID { get; set; }
        public string StoreCode { get; set; }
        public string StoreName { get; set; }
        public int DepartmentID { get; set; }
        /// <summary>
        /// CounterID is a string, unlike the int department and type IDs beside it.
        /// </summary>
        public string CounterID { get; set; }
        public string GSTINNumber { get; set; }
        public string DrugLicenseNumber { get; set; }
        public bool IsPrescription { get; set; }
        public int StoreTypeID { get; set; }
        public int SaleType { get; set; }
        public int StoreTarrifID { get; set; }
        public bool Active { get; set; }
        public StoreInfoDetail()
        {

        }
    }
    public class StoreInfoDetailList : List<StoreInfoDetail>
    {
        public StoreInfoDetailList()
        {

        }
    }

}
