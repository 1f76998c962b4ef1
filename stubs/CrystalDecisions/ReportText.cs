// Part of the Crystal Reports stand-in: lays a report's text lines out on A4 pages of a PDF (PDFsharp, DejaVu Sans,
// content streams left uncompressed).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace CrystalDecisions.CrystalReports.Engine
{
    internal static class ReportText
    {
        private const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private static readonly object Gate = new object();
        private static bool fontSet;

        private sealed class DejaVuResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo("DejaVuSans");
            public byte[] GetFont(string faceName) => File.ReadAllBytes(FontFile);
        }

        /// <summary>A heading line of the column names, then a line of each row's values.</summary>
        internal static void Table(List<string> lines, DataTable table)
        {
            if (table == null) return;
            lines.Add(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
                lines.Add(string.Join(" | ", row.ItemArray.Select(v => Convert.ToString(v))));
        }

        internal static byte[] Pdf(List<string> lines)
        {
            lock (Gate)
            {
                if (!fontSet)
                {
                    GlobalFontSettings.FontResolver = new DejaVuResolver();
                    fontSet = true;
                }
                var document = new PdfDocument();
                document.Options.CompressContentStreams = false;
                var font = new XFont("DejaVu Sans", 8, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
                PdfPage page = null;
                XGraphics graphics = null;
                double y = 0;
                foreach (var text in lines)
                {
                    if (graphics == null)
                    {
                        page = document.AddPage();
                        graphics = XGraphics.FromPdfPage(page);
                        y = 40;
                    }
                    foreach (var line in Wrap(text, s => graphics.MeasureString(s, font).Width, page.Width.Point - 60))
                    {
                        if (y > page.Height.Point - 40)
                        {
                            graphics.Dispose();
                            page = document.AddPage();
                            graphics = XGraphics.FromPdfPage(page);
                            y = 40;
                        }
                        graphics.DrawString(line, font, XBrushes.Black, 30, y);
                        y += 11;
                    }
                }
                graphics?.Dispose();
                using (var stream = new MemoryStream())
                {
                    document.Save(stream, false);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>Breaks a line at its " | " separators so that each piece fits the page width.</summary>
        private static IEnumerable<string> Wrap(string line, Func<string, double> measure, double width)
        {
            var current = "";
            foreach (var part in line.Split(new[] { " | " }, StringSplitOptions.None))
            {
                if (current.Length > 0 && measure(current + " | " + part) > width)
                {
                    yield return current;
                    current = "";
                }
                current = current.Length == 0 ? part : current + " | " + part;
            }
            yield return current;
        }
    }
}
