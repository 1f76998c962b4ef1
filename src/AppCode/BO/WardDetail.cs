/*
 * Describes a ward with its bed type, room count, speciality and floor, each of the last two held
 * as both an ID and a name, plus a List-derived collection. Both constructors are empty.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class WardDetail
    {
        public int WardID { get; set; }
        public int BedTypeID { get; set; }
        public int NoRoom { get; set; }
        public string WardName { get; set; }
        public string Specility { get; set; }
        public string Floor { get; set; }
        public int SpecilityID { get; set; }
        public int FloorID { get; set; }
        public bool Active { get; set; }
        public WardDetail() { }
    }
    public class WardDetailList : List<WardDetail>
    {
        public WardDetailList() { }
    }
}
