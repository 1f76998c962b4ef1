/*
 * Describes a bed with its code and active flag, holding ward and facility each as both an ID and
 * a name, plus a List-derived collection of beds.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class RoomDetail
    {
        public int BedID { get; set; }
        public int WardID { get; set; }
        public int FacilityID { get; set; }
        public string BedName { get; set; }
        public string Facility { get; set; }
        public string WardName { get; set; }
        public string BedCode { get; set; }
        public bool Active { get; set; }
        public RoomDetail()
        {

        }
    }
    public class RoomDetailList : List<RoomDetail>
    {
        public RoomDetailList()
        {

        }
    }
}
