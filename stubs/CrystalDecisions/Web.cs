// Stand-in for CrystalDecisions.Web (Crystal Reports runtime): the viewer control shows the report's text
// (name, columns, rows) as the exported PDF holds it.
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Web
{
    public enum PrintMode
    {
        Pdf
    }

    public class CrystalReportViewer : WebControl
    {
        public object ReportSource { get; set; }
        public bool SeparatePages { get; set; }
        public PrintMode PrintMode { get; set; }

        public void RefreshReport() { }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (ReportSource is ReportDocument report)
                foreach (var line in report.Lines())
                    writer.Write("<pre>" + HttpUtility.HtmlEncode(line) + "</pre>");
        }
    }
}
