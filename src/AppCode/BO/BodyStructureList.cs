/*
 * Holds one body-structure entry, with its ID, HTML text, heading, detail, link detail and
 * navigation ID, plus a typed list of such entries.
 */
namespace AppCode.BO
{
    using System.Collections.Generic;

    public class BodyStructureDetail
    {
        public int ID { get; set; }
        public string BodyStructurehtml { get; set; }
        public string Heading { get; set; }
        public string Detail { get; set; }
        public string LinkDetail { get; set; }
        public int NavigationID { get; set; }
    }
    public class BodyStructureDetailList : List<BodyStructureDetail>
    { }
}
