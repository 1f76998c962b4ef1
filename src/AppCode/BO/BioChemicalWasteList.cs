/*
 * Holds one waste record, with its ID, waste type ID and name, decimal amounts in four colour
 * categories and an active flag, plus a typed list of such records.
 */
namespace AppCode.BO
{
    using System.Collections.Generic;

    public class BioChemicalWasteDetail
    {
        public int WasteID { get; set; }
        public int WasteTypeID { get; set; }
        public string WasteType { get; set; }
        public decimal RedWaste { get; set; }
        public decimal GreenWaste { get; set; }
        public decimal BlueWaste { get; set; }
        public decimal YellowWaste { get; set; }
        public bool Active { get; set; }
    }
    public class BioChemicalWasteDetailList : List<BioChemicalWasteDetail>
    { }
}
