// Stand-in for Microsoft.Reporting.WinForms (the report library of Microsoft Report Viewer), which
// is not available here. Only what CydeLio calls: LocalReport (ReportEmbeddedResource,
// EnableExternalImages, DataSources, SetParameters, Render to a byte array and Render through a
// CreateStreamCallback), ReportDataSource, ReportParameter, Warning and CreateStreamCallback.
// No report renderer is rebuilt: the report definition (.rdlc) read from the embedded resource
// gives the order of its text boxes and tables, and their values (literals, Parameters!X.Value,
// Fields!X.Value joined with &) are laid out as plain lines of text (see ReportText.cs).
// "Image" gives EMF pages holding the text as filled outline polygons, which Mono's metafile
// playback can draw; "PDF" gives the same outlines as a one-page PDF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>Gives the stream that one rendered page is written to.</summary>
    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    /// <summary>A problem met while rendering (this stand-in reports none).</summary>
    public sealed class Warning
    {
    }

    /// <summary>A report parameter and its value.</summary>
    public sealed class ReportParameter
    {
        public string Name { get; set; }
        public List<string> Values { get; } = new List<string>();

        public ReportParameter(string name, string value)
        {
            Name = name;
            Values.Add(value);
        }
    }

    /// <summary>The rows (a DataTable) for the report's data set of the same name.</summary>
    public sealed class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public ReportDataSource(string name, System.Data.DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }
    }

    public class LocalReport
    {
        string embeddedResource;
        Assembly resourceAssembly;
        internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Name of the .rdlc resource, looked for in the assembly that sets it (then in every
        /// loaded assembly).
        /// </summary>
        public string ReportEmbeddedResource
        {
            get { return embeddedResource; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                embeddedResource = value;
                resourceAssembly = Assembly.GetCallingAssembly();
            }
        }

        /// <summary>Kept for the callers; images are not drawn by this stand-in.</summary>
        public bool EnableExternalImages { get; set; }

        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var p in parameters)
                Parameters[p.Name] = p.Values.Count > 0 ? p.Values[0] : null;
        }

        /// <summary>
        /// Renders the whole report: "PDF" as one PDF page, "Image" as one EMF page (the first).
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            var pages = new List<MemoryStream>();
            Render(format, deviceInfo, (n, ext, enc, mime, seek) => { var m = new MemoryStream(); pages.Add(m); return m; }, out warnings);
            bool pdf = IsPdf(format);
            mimeType = pdf ? "application/pdf" : "image/x-emf";
            fileNameExtension = pdf ? "pdf" : "emf";
            encoding = null;
            streams = new string[0];
            return pages.Count > 0 ? pages[0].ToArray() : new byte[0];
        }

        /// <summary>
        /// Renders the report, asking createStream for one stream per page ("Image": one EMF per
        /// page; "PDF": a single stream).
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            warnings = new Warning[0];
            string definition = LoadDefinition();
            var layout = ReportText.Layout(definition, Parameters, DataSources);
            var page = PageSetup.FromDeviceInfo(deviceInfo, definition);
            var outlines = new TextOutlines(layout, page);
            if (IsPdf(format))
            {
                Stream s = createStream("report", "pdf", null, "application/pdf", false);
                PdfWriter.Write(s, outlines);
                return;
            }
            if (!string.Equals(format, "Image", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Render format " + format);
            int n = 0;
            foreach (var pageLines in outlines.Pages())
            {
                Stream s = createStream("report_" + (n++), "emf", null, "image/x-emf", true);
                EmfWriter.Write(s, outlines, pageLines);
            }
        }

        static bool IsPdf(string format) => string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase);

        string LoadDefinition()
        {
            if (string.IsNullOrEmpty(embeddedResource))
                throw new InvalidOperationException("No report definition has been specified.");
            var assemblies = new List<Assembly>();
            if (resourceAssembly != null) assemblies.Add(resourceAssembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (var a in assemblies)
            {
                Stream s = null;
                try { s = a.GetManifestResourceStream(embeddedResource); } catch (NotSupportedException) { }
                if (s == null) continue;
                using (var r = new StreamReader(s, Encoding.UTF8))
                    return r.ReadToEnd();
            }
            throw new InvalidOperationException("The report definition '" + embeddedResource + "' has not been found.");
        }
    }
}
