/*
 * Turns a LocalReport into printed pages. An Export method renders the report as EMF images into
 * one memory stream per page, and the matching private Print overload sends those streams to a
 * named printer, drawing one page per PrintPage event. The streams and the page index are instance
 * state shared by export, print and the page handler, so each report must be exported right before
 * it is printed on the same instance. Page size comes from device-info XML built in the
 * constructor, the first profile for Print and the second for Print2.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Printing;
using System.Drawing;
using System.Drawing.Imaging;
using MySql.Data.MySqlClient;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Globalization;

namespace CydeLio.Global
{
    class Printer
    {
        /// <summary>
        /// One stream per rendered page, in page order; each export replaces the list.
        /// </summary>
        private IList<System.IO.Stream> m_streams;
        /// <summary>
        /// Index of the next page PrintPage will draw; reset to 0 before each print job.
        /// </summary>
        private int m_currentPageIndex;



        /// <summary>
        /// Desktop folder with a trailing backslash, used to find oneprinter.txt in its ConfigFiles
        /// folder.
        /// </summary>
        public static string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\";

        /// <summary>
        /// Sizes are strings in millimetres; the constructor strips "mm" and parses the rest with
        /// invariant culture, so a change only affects Printer instances created afterwards.
        /// </summary>
        public static string Printer1Width { get; set; } = "72mm";

        public static string Printer1Height { get; set; } = "3276mm";

        public static string Printer2Width { get; set; } = "72mm";

        public static string Printer2Height { get; set; } = "2794mm";

        /// <summary>
        /// Initial values only; the constructor overwrites both profiles from the millimetre
        /// properties.
        /// </summary>
        private string deviceInfo1 = @"<DeviceInfo>
                <OutputFormat>EMF</OutputFormat>
                <PageWidth>3.15in</PageWidth>
                <PageHeight>129in</PageHeight>
                <MarginTop>0in</MarginTop>
                <MarginLeft>0in</MarginLeft>
                <MarginRight>0in</MarginRight>
                <MarginBottom>0in</MarginBottom>
            </DeviceInfo>";

        private string deviceInfo2 = @"<DeviceInfo>
                <OutputFormat>EMF</OutputFormat>
                <PageWidth>3.15in</PageWidth>
                <PageHeight>110in</PageHeight>
                <MarginTop>0in</MarginTop>
                <MarginLeft>0in</MarginLeft>
                <MarginRight>0in</MarginRight>
                <MarginBottom>0in</MarginBottom>
            </DeviceInfo>";
        public Printer()
        {
            // Converts millimetres to inches by dividing by 25.4: 72mm gives about 2.8346in wide
            // and 3276mm about 128.98in tall, one long page with zero margins.
            deviceInfo1 = @"<DeviceInfo>
                <OutputFormat>EMF</OutputFormat>
                <PageWidth>" + (double.Parse(Printer1Width.Replace("mm", ""), CultureInfo.InvariantCulture) / 25.4).ToString(CultureInfo.InvariantCulture) + @"in</PageWidth>
                <PageHeight>" + (double.Parse(Printer1Height.Replace("mm", ""), CultureInfo.InvariantCulture) / 25.4).ToString(CultureInfo.InvariantCulture) + @"in</PageHeight>
                <MarginTop>0in</MarginTop>
                <MarginLeft>0in</MarginLeft>
                <MarginRight>0in</MarginRight>
                <MarginBottom>0in</MarginBottom>
                </DeviceInfo>";
            // Same conversion for the second profile, where 2794mm divides exactly to 110in.
            deviceInfo2 = @"<DeviceInfo>
                <OutputFormat>EMF</OutputFormat>
                <PageWidth>" + (double.Parse(Printer2Width.Replace("mm", ""), CultureInfo.InvariantCulture) / 25.4).ToString(CultureInfo.InvariantCulture) + @"in</PageWidth>
                <PageHeight>" + (double.Parse(Printer2Height.Replace("mm", ""), CultureInfo.InvariantCulture) / 25.4).ToString(CultureInfo.InvariantCulture) + @"in</PageHeight>
                <MarginTop>0in</MarginTop>
                <MarginLeft>0in</MarginLeft>
                <MarginRight>0in</MarginRight>
                <MarginBottom>0in</MarginBottom>
                </DeviceInfo>";

        }


        /// <summary>
        /// Renders with the given device info, or the first profile when devInfo is empty, then
        /// hands the pages to the one-string Print overload and returns its result.
        /// </summary>
        public bool Print(LocalReport report, string PrinterNAME, string devInfo = "")
        {
            if (devInfo == "")
                devInfo = deviceInfo1;
            RunPrinting.AppendLog("Printer Name: " + PrinterNAME);
            Export1(report, devInfo);
            return Print(PrinterNAME);
        }
        /// <summary>
        /// Same flow with the second page profile; an empty PrinterName is resolved later by
        /// Print2(string) from the config folder.
        /// </summary>
        public bool Print2(LocalReport report, string PrinterName = "")
        {
            RunPrinting.AppendLog("Printer Name: " + PrinterName);
            Export2(report);
            return Print2(PrinterName);
        }


        // Routine to provide to the report renderer, in order to
        // save an image for each page of the report.
        private void Export1(LocalReport report, string devInfo)
        {

            // A fresh list per export, so pages of an earlier report are not printed again.
            m_streams = new List<System.IO.Stream>();
            Warning[] warnings;
            // The renderer calls CreateStream once per page it produces, which is how m_streams
            // gets filled.
            report.Render("Image", devInfo,
                 new CreateStreamCallback(CreateStream), out warnings);

            // Rewinding lets Metafile read each page from the start after the renderer has written
            // it.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }
        // Routine to provide to the report renderer, in order to
        // save an image for each page of the report.
        private void Export2(LocalReport report)
        {

            m_streams = new List<System.IO.Stream>();
            Warning[] warnings;
            report.Render("Image", deviceInfo2,
                 new CreateStreamCallback(CreateStream), out warnings);

            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        bool Print(string PrinterNAME = "Printer2")
        {
            // Export must run first; with no pages PrintPage would have nothing to index, so this
            // throws instead of returning false.
            if (m_streams == null || m_streams.Count == 0)
                throw new Exception("Error: no stream to print.");
            PrintDocument printDoc = new PrintDocument();
            // A new PrintDocument targets the default printer until PrinterName is set below.
            if (!printDoc.PrinterSettings.IsValid)
            {
                throw new Exception("Error: cannot find the default printer.");
            }
            else
            {
                printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
                // PrintPage reads pages from this index, so it must be zero before the job starts.
                m_currentPageIndex = 0;
                printDoc.PrinterSettings.PrinterName = PrinterNAME;
                try
                {
                    // Print raises PrintPage synchronously until HasMorePages is false.
                    printDoc.Print();
                }
                catch
                {

                    string x = "";
                    if (PrinterNAME.Contains("1"))
                        x += "تأكد من توصيل الطابعة الأولى";
                    else if (PrinterNAME.Contains("2"))
                        x += "تأكد من توصيل الطابعة الثانية";
                    else
                        x += "تأكد من توصيل الطابعة";
                    // A print failure, such as an unknown printer name, is logged with the name
                    // and reported as false rather than thrown.
                    RunPrinting.AppendLog("Printer Name: " + PrinterNAME);
                    return false;
                }

            }
            return true;
        }

        bool Print2(string PrinterName = "")
        {
            if (m_streams == null || m_streams.Count == 0)
                throw new Exception("Error: no stream to print.");
            PrintDocument printDoc = new PrintDocument();
            if (!printDoc.PrinterSettings.IsValid)
            {
                throw new Exception("Error: cannot find the default printer.");
            }
            else
            {
                printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
                m_currentPageIndex = 0;
                // An empty name picks Printer1 when oneprinter.txt exists in the desktop
                // ConfigFiles folder, otherwise Printer2.
                if (PrinterName.Equals(""))
                {
                    if (File.Exists(path +  "ConfigFiles\\\\" + "oneprinter.txt"))
                        printDoc.PrinterSettings.PrinterName = "Printer1";
                    else
                        printDoc.PrinterSettings.PrinterName = "Printer2";
                }
                else
                    printDoc.PrinterSettings.PrinterName = PrinterName;
                try
                {
                    printDoc.Print();
                }
                catch
                {

                    // Failures are logged with a fixed message and reported as false.
                    RunPrinting.AppendLog("تأكد من توصيل الطابعة الثانية");
                    return false;
                }

            }
            return true;
        }


        // Export the given report as an EMF (Enhanced Metafile) file.
        private Stream CreateStream(string name, string fileNameExtension,
            Encoding encoding, string mimeType, bool willSeek)
        {
            // Page streams live in memory and stay in m_streams until the next export replaces the
            // list.
            Stream stream = new MemoryStream();
            m_streams.Add(stream);
            return stream;
        }

        // Handler for PrintPageEvents
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            // Draws the page at m_currentPageIndex, stretched over a rectangle shifted back by the
            // hard margins so the drawing starts at the physical paper edge.
            Metafile pageImage = new
               Metafile(m_streams[m_currentPageIndex]);

            // Adjust rectangular area with printer margins.
            Rectangle adjustedRect = new Rectangle(
                ev.PageBounds.Left - (int)ev.PageSettings.HardMarginX,
                ev.PageBounds.Top - (int)ev.PageSettings.HardMarginY,
                ev.PageBounds.Width,
                ev.PageBounds.Height);

            // Draw a white background for the report
            ev.Graphics.FillRectangle(Brushes.White, adjustedRect);

            // Draw the report content
            ev.Graphics.DrawImage(pageImage, adjustedRect);

            // Prepare for the next page. Make sure we haven't hit the end.
            m_currentPageIndex++;
            // With three pages the index becomes 1, 2, 3 after each call and HasMorePages is true,
            // true, false, ending the job after the third page.
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }



    }

}
