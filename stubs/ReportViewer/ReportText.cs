// Stand-in for Microsoft.Reporting.WinForms (see LocalReport.cs): turns a report definition into
// lines of text. Text boxes give one line per paragraph; a table gives one line per static row
// and, for a row that shows fields, one line per data row, its cells side by side. Values are
// literals or expressions made of "text", Parameters!Name.Value and Fields!Name.Value joined
// with &.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    internal sealed class TextCell
    {
        public string Text;
        public string Align;
        public float Weight = 1f;
    }

    internal sealed class ReportLayout
    {
        public readonly List<List<TextCell>> Lines = new List<List<TextCell>>();
        public string FontFamily;
        public float FontSizePt = 10f;
    }

    internal static class ReportText
    {
        public static ReportLayout Layout(string definition, IDictionary<string, string> parameters, Collection<ReportDataSource> sources)
        {
            var doc = XDocument.Parse(definition);
            var ctx = new Context { Parameters = parameters };
            foreach (var ds in Children(doc.Root, "DataSets").SelectMany(d => Children(d, "DataSet")))
            {
                string name = (string)ds.Attribute("Name");
                ctx.DataFields[name] = Children(ds, "Fields").SelectMany(f => Children(f, "Field"))
                    .ToDictionary(f => (string)f.Attribute("Name"), f => Child(f, "DataField")?.Value ?? (string)f.Attribute("Name"));
                var src = sources.FirstOrDefault(s => s.Name == name);
                ctx.Tables[name] = src?.Value as DataTable;
            }

            var layout = new ReportLayout();
            // Font family and size come from the Style of the first TextRun in the document and
            // apply to the whole report, while the real LocalReport renders each text run in its
            // own style.
            var run = doc.Root.Descendants().FirstOrDefault(e => e.Name.LocalName == "TextRun");
            var style = run == null ? null : Child(run, "Style");
            if (style != null)
            {
                layout.FontFamily = Eval(Child(style, "FontFamily")?.Value, ctx, null);
                if (float.TryParse((Eval(Child(style, "FontSize")?.Value, ctx, null) ?? "").Replace("pt", "").Trim(),
                        System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float size) && size > 0)
                    layout.FontSizePt = size;
            }
            foreach (var body in doc.Root.Descendants().Where(e => e.Name.LocalName == "Body"))
                Walk(Child(body, "ReportItems"), ctx, layout);
            return layout;
        }

        sealed class Context
        {
            public IDictionary<string, string> Parameters;
            public readonly Dictionary<string, Dictionary<string, string>> DataFields = new Dictionary<string, Dictionary<string, string>>();
            public readonly Dictionary<string, DataTable> Tables = new Dictionary<string, DataTable>();
            public string DataSet;
        }

        static void Walk(XElement items, Context ctx, ReportLayout layout)
        {
            if (items == null) return;
            foreach (var item in items.Elements())
            {
                switch (item.Name.LocalName)
                {
                    case "Textbox":
                        foreach (var para in Paragraphs(item))
                            layout.Lines.Add(new List<TextCell> { new TextCell { Text = ParagraphText(para, ctx, null), Align = Align(item, para, ctx) } });
                        break;
                    case "Tablix":
                        ctx.DataSet = Child(item, "DataSetName")?.Value;
                        var widths = item.Descendants().Where(e => e.Name.LocalName == "TablixColumn")
                            .Select(c => Length(Child(c, "Width")?.Value)).ToList();
                        foreach (var row in item.Descendants().Where(e => e.Name.LocalName == "TablixRow"))
                        {
                            var boxes = row.Descendants().Where(e => e.Name.LocalName == "Textbox").ToList();
                            if (boxes.Count == 0) continue;
                            bool detail = boxes.Any(b => b.Descendants().Any(v => v.Name.LocalName == "Value" && v.Value.Contains("Fields!")));
                            DataTable table = null;
                            // A row that shows fields is skipped when its data set has no
                            // DataTable among the sources, while the real LocalReport reports an
                            // error when a data source instance has not been supplied.
                            if (detail && (ctx.DataSet == null || !ctx.Tables.TryGetValue(ctx.DataSet, out table) || table == null))
                                continue;
                            IEnumerable<DataRow> rows = detail ? table.Rows.Cast<DataRow>() : new DataRow[] { null };
                            foreach (var dataRow in rows)
                                layout.Lines.Add(boxes.Select((b, i) => new TextCell
                                {
                                    Text = string.Join(" ", Paragraphs(b).Select(p => ParagraphText(p, ctx, dataRow))),
                                    Align = Align(b, Paragraphs(b).FirstOrDefault(), ctx),
                                    Weight = boxes.Count == widths.Count && widths[i] > 0 ? widths[i] : 1f
                                }).ToList());
                        }
                        break;
                    case "Rectangle":
                        Walk(Child(item, "ReportItems"), ctx, layout);
                        break;
                }
            }
        }

        static IEnumerable<XElement> Paragraphs(XElement textbox) =>
            Children(textbox, "Paragraphs").SelectMany(p => Children(p, "Paragraph"));

        static string ParagraphText(XElement para, Context ctx, DataRow row)
        {
            var sb = new StringBuilder();
            foreach (var run in Children(para, "TextRuns").SelectMany(r => Children(r, "TextRun")))
                sb.Append(Eval(Child(run, "Value")?.Value, ctx, row));
            return sb.ToString();
        }

        static string Align(XElement textbox, XElement para, Context ctx)
        {
            string a = para == null ? null : Child(Child(para, "Style"), "TextAlign")?.Value;
            a = a ?? Child(Child(textbox, "Style"), "TextAlign")?.Value;
            return Eval(a, ctx, null) ?? "Left";
        }

        /// <summary>A length such as "1.5in" or "30mm", in inches (0 when unreadable).</summary>
        static float Length(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            text = text.Trim().ToLowerInvariant();
            float per = 1;
            foreach (var unit in new[] { ("in", 1f), ("mm", 25.4f), ("cm", 2.54f), ("pt", 72f) })
                if (text.EndsWith(unit.Item1)) { per = unit.Item2; text = text.Substring(0, text.Length - 2); break; }
            return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v / per : 0;
        }

        static readonly System.Text.RegularExpressions.Regex SplitCall =
            new System.Text.RegularExpressions.Regex("^Split\\((.+),\\s*\"(.)\"\\)\\((\\d+)\\)$");

        /// <summary>
        /// A literal, or "=" followed by parts joined with &amp;: "text", Parameters!Name.Value,
        /// Fields!Name.Value, Split(part, "c")(n).
        /// </summary>
        static string Eval(string value, Context ctx, DataRow row)
        {
            if (value == null || !value.StartsWith("=")) return value;
            var sb = new StringBuilder();
            // Only string literals, Parameters!, Fields! and Split(...)(n) are understood here.
            // Any other part, such as another function, arithmetic or Globals!, is appended as its
            // own text, whereas the real LocalReport evaluates the whole expression as Visual
            // Basic.
            foreach (var part in SplitParts(value.Substring(1)))
            {
                string p = part.Trim();
                var split = SplitCall.Match(p);
                if (split.Success)
                {
                    var pieces = (Eval("=" + split.Groups[1].Value, ctx, row) ?? "").Split(split.Groups[2].Value[0]);
                    int n = int.Parse(split.Groups[3].Value);
                    sb.Append(n < pieces.Length ? pieces[n] : "");
                }
                else if (p.Length >= 2 && p[0] == '"' && p[p.Length - 1] == '"')
                    sb.Append(p.Substring(1, p.Length - 2).Replace("\"\"", "\""));
                else if (p.StartsWith("Parameters!") && p.EndsWith(".Value"))
                {
                    ctx.Parameters.TryGetValue(p.Substring(11, p.Length - 17), out string v);
                    sb.Append(v);
                }
                else if (p.StartsWith("Fields!") && p.EndsWith(".Value"))
                {
                    string field = p.Substring(7, p.Length - 13);
                    if (row != null)
                    {
                        string column = field;
                        if (ctx.DataSet != null && ctx.DataFields.TryGetValue(ctx.DataSet, out var map) && map.TryGetValue(field, out string df))
                            column = df;
                        if (row.Table.Columns.Contains(column))
                            sb.Append(Convert.ToString(row[column]));
                    }
                }
                else
                    sb.Append(p);
            }
            return sb.ToString();
        }

        static IEnumerable<string> SplitParts(string expr)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char c in expr)
            {
                if (c == '"') quoted = !quoted;
                if (c == '&' && !quoted) { yield return sb.ToString(); sb.Clear(); }
                else sb.Append(c);
            }
            yield return sb.ToString();
        }

        static IEnumerable<XElement> Children(XElement e, string localName) =>
            e == null ? Enumerable.Empty<XElement>() : e.Elements().Where(c => c.Name.LocalName == localName);

        static XElement Child(XElement e, string localName) => Children(e, localName).FirstOrDefault();
    }
}
