// Stand-in for Microsoft.Reporting.WinForms (see LocalReport.cs): draws the report's lines of
// text as filled outline polygons (GraphicsPath.AddString, flattened) and writes them as EMF
// pages or as a one-page PDF. Mono plays back EMF polygons but no EMF text, hence outlines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Page size and margins in inches: those of the DeviceInfo text, else the report's own Page
    /// settings, else a letter page.
    /// </summary>
    internal sealed class PageSetup
    {
        public double Width = 8.5, Height = 11, Top, Left, Right, Bottom;

        public static PageSetup FromDeviceInfo(string deviceInfo, string definition)
        {
            var p = new PageSetup();
            var page = XDocument.Parse(definition).Root.Descendants().FirstOrDefault(x => x.Name.LocalName == "Page");
            if (page != null)
            {
                p.Width = Get(page, "PageWidth", p.Width);
                p.Height = Get(page, "PageHeight", p.Height);
                p.Top = Get(page, "TopMargin", 0);
                p.Left = Get(page, "LeftMargin", 0);
                p.Right = Get(page, "RightMargin", 0);
                p.Bottom = Get(page, "BottomMargin", 0);
            }
            if (string.IsNullOrWhiteSpace(deviceInfo)) return p;
            var root = XElement.Parse(deviceInfo);
            p.Width = Get(root, "PageWidth", p.Width);
            p.Height = Get(root, "PageHeight", p.Height);
            p.Top = Get(root, "MarginTop", p.Top);
            p.Left = Get(root, "MarginLeft", p.Left);
            p.Right = Get(root, "MarginRight", p.Right);
            p.Bottom = Get(root, "MarginBottom", p.Bottom);
            return p;
        }

        static double Get(XElement parent, string name, double def)
        {
            var e = parent.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            return e == null ? def : Inches(e.Value, def);
        }

        static double Inches(string text, double def)
        {
            text = text.Trim().ToLowerInvariant();
            double per = 1;
            foreach (var unit in new[] { ("in", 1.0), ("mm", 25.4), ("cm", 2.54), ("pt", 72.0) })
                if (text.EndsWith(unit.Item1)) { per = unit.Item2; text = text.Substring(0, text.Length - 2); break; }
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v / per : def;
        }
    }

    /// <summary>
    /// The outlines of every line of text, in device units (Dpi per inch) relative to the line's
    /// top, and the split of the lines into pages.
    /// </summary>
    internal sealed class TextOutlines
    {
        /// <summary>
        /// Output always uses 600 units per inch, since DpiX and DpiY in the device info are not
        /// read, while the Report Viewer's Image renderer honors them and uses 96 by default.
        /// </summary>
        public const float Dpi = 600f;
        public readonly List<List<PointF[]>> Lines = new List<List<PointF[]>>();
        public readonly float LineHeight, PageWidth, PageHeight, Pad, ContentLeft;

        public TextOutlines(ReportLayout layout, PageSetup page)
        {
            PageWidth = (float)(page.Width * Dpi);
            PageHeight = (float)(page.Height * Dpi);
            Pad = 0.1f * Dpi;
            ContentLeft = (float)(page.Left * Dpi) + Pad;
            float contentWidth = PageWidth - ContentLeft - (float)(page.Right * Dpi) - Pad;
            FontFamily family = FindFamily(layout.FontFamily);
            float em = layout.FontSizePt * Dpi / 72f;
            LineHeight = em * family.GetLineSpacing(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular);
            foreach (var cells in layout.Lines)
            {
                var figures = new List<PointF[]>();
                float totalWeight = cells.Sum(c => c.Weight), x0 = ContentLeft;
                for (int i = 0; i < cells.Count; i++)
                {
                    float colWidth = contentWidth * cells[i].Weight / totalWeight, colLeft = x0;
                    x0 += colWidth;
                    if (string.IsNullOrEmpty(cells[i].Text)) continue;
                    using (var path = new GraphicsPath())
                    {
                        path.AddString(cells[i].Text, family, (int)FontStyle.Regular, em, new PointF(0, 0), StringFormat.GenericTypographic);
                        if (path.PointCount == 0) continue;
                        RectangleF b = path.GetBounds();
                        float x = colLeft;
                        string align = (cells[i].Align ?? "").ToLowerInvariant();
                        if (align == "right") x += colWidth - b.Right;
                        else if (align == "center") x += (colWidth - b.Width) / 2 - b.Left;
                        using (var m = new Matrix())
                        {
                            m.Translate(x, 0);
                            path.Transform(m);
                        }
                        path.Flatten(null, Dpi / 600f);
                        figures.AddRange(Figures(path));
                    }
                }
                Lines.Add(figures);
            }
        }

        static FontFamily FindFamily(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                try
                {
                    var f = new FontFamily(name);
                    if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) return f;
                }
                catch (ArgumentException) { }
            }
            return FontFamily.GenericSansSerif;
        }

        static IEnumerable<PointF[]> Figures(GraphicsPath path)
        {
            PointF[] pts = path.PathPoints;
            byte[] types = path.PathTypes;
            int start = 0;
            for (int i = 1; i <= pts.Length; i++)
            {
                if (i == pts.Length || (types[i] & 0x07) == (byte)PathPointType.Start)
                {
                    if (i - start >= 3) yield return pts.Skip(start).Take(i - start).ToArray();
                    start = i;
                }
            }
        }

        /// <summary>Height of a page holding the given number of lines.</summary>
        public float HeightFor(int lineCount) => 2 * Pad + lineCount * LineHeight;

        /// <summary>
        /// The line indexes of each EMF page: as many lines as fit the page height, each page cut
        /// down to the lines it holds.
        /// </summary>
        public IEnumerable<int[]> Pages()
        {
            // EMF pages hold 16-bit coordinates, so a page is at most 32000 units high.
            int perPage = Math.Max(1, (int)((Math.Min(PageHeight, 32000f) - 2 * Pad) / LineHeight));
            if (Lines.Count == 0) { yield return new int[0]; yield break; }
            for (int first = 0; first < Lines.Count; first += perPage)
                yield return Enumerable.Range(first, Math.Min(perPage, Lines.Count - first)).ToArray();
        }
    }

    /// <summary>Writes one page as an enhanced metafile: brushes, no pen, polygons.</summary>
    internal static class EmfWriter
    {
        public static void Write(Stream output, TextOutlines o, int[] lines)
        {
            // Each EMF page is only as tall as its lines need, unlike the Report Viewer, whose
            // Image pages take the page height set in the device info or the report.
            int w = (int)Math.Ceiling(o.PageWidth), h = (int)Math.Ceiling(o.HeightFor(lines.Length));
            var records = new List<byte[]>
            {
                Record(17, 1),                              // EMR_SETMAPMODE MM_TEXT
                Record(38, 2, 5 /*PS_NULL*/, 0, 0, 0),      // EMR_CREATEPEN null pen
                Record(37, 2),                              // EMR_SELECTOBJECT pen
                Record(19, 1)                               // EMR_SETPOLYFILLMODE ALTERNATE
            };
            // Mono fills every polygon whole, whatever the fill mode, so the holes of letters
            // (the figures turning the other way round than the outlines) are filled white over
            // the black, figures lying inside others drawn after them.
            for (int k = 0; k < lines.Length; k++)
            {
                float top = o.Pad + k * o.LineHeight;
                var figures = o.Lines[lines[k]];
                if (figures.Count == 0) continue;
                var area = figures.Select(Area).ToList();
                int outer = Math.Sign(area.OrderByDescending(Math.Abs).First());
                var depth = figures.Select(f => figures.Count(g => g != f && Inside(f[0], g))).ToList();
                foreach (var level in Enumerable.Range(0, figures.Count).GroupBy(i => (depth[i], Math.Sign(area[i]) == outer)).OrderBy(g => g.Key.Item1))
                {
                    // Mono keeps only the object created last, so the brush is made where it is used.
                    records.Add(Record(39, 1, 0 /*BS_SOLID*/, level.Key.Item2 ? 0x000000 : 0xFFFFFF, 0)); // EMR_CREATEBRUSHINDIRECT
                    records.Add(Record(37, 1));   // EMR_SELECTOBJECT
                    records.Add(PolyPolygon(level.Select(i => figures[i]).ToList(), top));
                }
            }
            records.Add(Record(40, 1));   // EMR_DELETEOBJECT brush and pen
            records.Add(Record(40, 2));
            records.Add(Record(14, 0, 16, 20)); // EMR_EOF

            int total = 88 + records.Sum(r => r.Length);
            var bw = new BinaryWriter(output);
            // EMR_HEADER
            bw.Write(1); bw.Write(88);
            bw.Write(0); bw.Write(0); bw.Write(w - 1); bw.Write(h - 1);                    // bounds, device units
            int wmm = (int)Math.Round(w / TextOutlines.Dpi * 2540), hmm = (int)Math.Round(h / TextOutlines.Dpi * 2540);
            bw.Write(0); bw.Write(0); bw.Write(wmm); bw.Write(hmm);                        // frame, 0.01 mm
            bw.Write(0x464D4520); bw.Write(0x10000); bw.Write(total); bw.Write(records.Count + 1);
            bw.Write((short)3); bw.Write((short)0);
            bw.Write(0); bw.Write(0); bw.Write(0);
            bw.Write(w); bw.Write(h);                                                        // reference device, pixels
            bw.Write((int)Math.Round(wmm / 100.0)); bw.Write((int)Math.Round(hmm / 100.0));  // and its size in mm
            foreach (var r in records) bw.Write(r);
            bw.Flush();
        }

        static float Area(PointF[] poly)
        {
            float a = 0;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                a += (poly[j].X - poly[i].X) * (poly[j].Y + poly[i].Y);
            return a / 2;
        }

        static bool Inside(PointF p, PointF[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) &&
                    p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            return inside;
        }

        static byte[] Record(int type, params int[] values)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(type); bw.Write(8 + 4 * values.Length);
            foreach (int v in values) bw.Write(v);
            return ms.ToArray();
        }

        // EMR_POLYPOLYGON16 (16-bit points: Mono plays back this form, not the 32-bit one)
        static byte[] PolyPolygon(List<PointF[]> figures, float top)
        {
            var pts = figures.SelectMany(f => f).Select(p => new Point((int)Math.Round(p.X), (int)Math.Round(p.Y + top))).ToList();
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            int size = 8 + 16 + 8 + 4 * figures.Count + 4 * pts.Count;
            bw.Write(91); bw.Write((size + 3) / 4 * 4);
            bw.Write(pts.Min(p => p.X)); bw.Write(pts.Min(p => p.Y)); bw.Write(pts.Max(p => p.X)); bw.Write(pts.Max(p => p.Y));
            bw.Write(figures.Count); bw.Write(pts.Count);
            foreach (var f in figures) bw.Write(f.Length);
            foreach (var p in pts) { bw.Write((short)p.X); bw.Write((short)p.Y); }
            if (size % 4 != 0) bw.Write((short)0);
            return ms.ToArray();
        }
    }

    /// <summary>Writes all lines on one PDF page, the outlines filled with the even-odd rule.</summary>
    internal static class PdfWriter
    {
        public static void Write(Stream output, TextOutlines o)
        {
            float scale = 72f / TextOutlines.Dpi;
            // All lines go on one PDF page that grows with their count, unlike the Report Viewer,
            // which breaks PDF output into pages of the set page size.
            float wPt = o.PageWidth * scale, hPt = o.HeightFor(o.Lines.Count) * scale;
            var content = new StringBuilder("0 g\n");
            string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
            for (int k = 0; k < o.Lines.Count; k++)
            {
                float top = o.Pad + k * o.LineHeight;
                if (o.Lines[k].Count == 0) continue;
                foreach (var fig in o.Lines[k])
                {
                    for (int i = 0; i < fig.Length; i++)
                        content.Append(F(fig[i].X * scale)).Append(' ').Append(F(hPt - (fig[i].Y + top) * scale)).Append(i == 0 ? " m\n" : " l\n");
                    content.Append("h\n");
                }
                content.Append("f*\n");
            }
            byte[] stream = Encoding.ASCII.GetBytes(content.ToString());
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + F(wPt) + " " + F(hPt) + "] /Contents 4 0 R /Resources << >> >>",
                "<< /Length " + stream.Length + " >>\nstream\n"
            };
            var ms = new MemoryStream();
            void Put(string s) { var b = Encoding.ASCII.GetBytes(s); ms.Write(b, 0, b.Length); }
            Put("%PDF-1.4\n");
            var offsets = new List<long>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(ms.Position);
                Put((i + 1) + " 0 obj\n" + objects[i]);
                if (i == 3) { ms.Write(stream, 0, stream.Length); Put("\nendstream"); }
                Put("\nendobj\n");
            }
            long xref = ms.Position;
            Put("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (long off in offsets) Put(off.ToString("0000000000") + " 00000 n \n");
            Put("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            ms.Position = 0;
            ms.CopyTo(output);
        }
    }
}
