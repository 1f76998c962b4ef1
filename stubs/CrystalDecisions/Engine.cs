// Stand-in for CrystalDecisions.CrystalReports.Engine (Crystal Reports runtime): a report is its name and the
// tables it was given; exporting writes them as a PDF (ReportText.Pdf).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Web;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : Component
    {
        private string name = "";
        private DataTable data;
        private readonly Subreports subreports = new Subreports();

        public Subreports Subreports => subreports;

        internal virtual string Name => name;

        public void Load(string filename)
        {
            // A missing file throws a plain Exception in this stub, whereas Crystal Reports throws
            // its LoadSaveReportException.
            if (!File.Exists(filename))
                throw new Exception("Invalid report file path.");
            name = Path.GetFileName(filename);
        }

        /// <summary>
        /// Refresh is empty in this stub, unlike the Crystal Reports method, which refreshes the
        /// report's data.
        /// </summary>
        public void Refresh() { }

        public void SetDataSource(DataTable dataTable) => data = dataTable;

        public void ExportToHttpResponse(ExportFormatType formatType, HttpResponse response, bool asAttachment, string attachmentName)
        {
            // formatType is ignored, so the output is always a PDF, whereas Crystal Reports writes
            // the requested format.
            var pdf = ReportText.Pdf(Lines());
            response.Clear();
            response.ContentType = "application/pdf";
            response.AddHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") + "; filename=" + attachmentName + ".pdf");
            response.BinaryWrite(pdf);
            response.End();
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName) => File.WriteAllBytes(fileName, ReportText.Pdf(Lines()));

        public void Close()
        {
            data = null;
            subreports.Clear();
        }

        /// <summary>The report's text: its name, then the columns and rows of its data and of each subreport.</summary>
        internal List<string> Lines()
        {
            var lines = new List<string> { Name };
            ReportText.Table(lines, data);
            foreach (var sub in subreports.All)
            {
                lines.Add("");
                ReportText.Table(lines, sub.data);
            }
            return lines;
        }
    }

    public class Subreports
    {
        private readonly List<ReportDocument> items = new List<ReportDocument>();

        public ReportDocument this[int index]
        {
            get
            {
                while (items.Count <= index) items.Add(new ReportDocument());
                return items[index];
            }
        }

        internal IEnumerable<ReportDocument> All => items;

        internal void Clear() => items.Clear();
    }

    public class ReportClass : ReportDocument
    {
        private readonly ReportDefinition definition = new ReportDefinition();

        public virtual string ResourceName { get; set; }
        public virtual bool NewGenerator { get; set; }
        public virtual string FullResourceName { get; set; }
        public ReportDefinition ReportDefinition => definition;

        internal override string Name => ResourceName ?? "";
    }

    public class ReportDefinition
    {
        public Sections Sections { get; } = new Sections();
    }

    public class Sections
    {
        private readonly List<Section> items = new List<Section>();

        public Section this[int index]
        {
            get
            {
                while (items.Count <= index) items.Add(new Section());
                return items[index];
            }
        }
    }

    public class Section { }
}
