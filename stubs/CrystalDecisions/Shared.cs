// Stand-in for CrystalDecisions.Shared (Crystal Reports runtime): the export format and options type the site names.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat
    }

    public class ExportOptions { }
}
