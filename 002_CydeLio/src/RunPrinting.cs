/*
 * Background worker that prints and uploads invoices one at a time. A three-second timer drives
 * Timer_Elapsed, which checks config and the local database connection, sets the current user
 * once, then takes the first returned invoice status, prints the receipt through PrintCasher and
 * Printer, and uploads the invoice to the server, saving each status change locally as soon as
 * that step succeeds. The timer stays disabled for the whole tick and is re-enabled in finally, so
 * ticks never overlap. StopPrinting stops the timer and closes the shared local connection; the
 * static AppendLog also serves Printer.
 */
using MySql.Data.MySqlClient;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Timers;

using CydeLio.Classes;
using CydeLio.Classes.Database;
using CydeLio.Global;

using Invoices = CydeLio.Classes.Invoices;


namespace CydeLio
{
    class RunPrinting
    {

        /// <summary>
        /// Desktop folder with a trailing backslash; a debug.txt file there turns on the PDF copy
        /// in PrintCasher.
        /// </summary>
        private string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\";
    
        System.Timers.Timer timer;

        /// <summary>
        /// Construction alone starts polling, so the owner only keeps the instance and later calls
        /// StopPrinting.
        /// </summary>
        public RunPrinting()
        {
            
            InitPrinting();
        }
        async void InitPrinting()
        {
            try
            {
                AppendLog(" Start" + Environment.NewLine);
                // Fires every 3000 ms on a thread-pool thread; Timer_Elapsed toggles Enabled
                // itself to keep ticks from overlapping.
                timer = new System.Timers.Timer(3000);
                timer.Elapsed += Timer_Elapsed;
                timer.Start();

            }
            catch (Exception e)
            {
                // Setup errors are logged here and not rethrown, so they never reach OnStart's
                // handler.
                AppendLog(e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine);
            }
        }
        /// <summary>
        /// Sets UserParameter.CurrentUser from the given id and loads the Arabic word table on the
        /// first call only; later calls return at once because the user is already set.
        /// </summary>
        void Pass(int UserID)
        { 
            if (UserParameter.CurrentUser != null)
                return;
            UserParameter.CurrentUser = new Users();
            UserParameter.CurrentUser.retreiveUser(UserID.ToString());
            Words.fillLangTable("ar");
        }

        /// <summary>
        /// Stops and disposes the timer, then disposes the shared local command and closes and
        /// clears the shared local connection.
        /// </summary>
        public void StopPrinting()
        {
            // stop the timer
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            MySQLClass.Localcmd?.Dispose();
            MySQLClass.LocalCon?.Close();
            MySQLClass.LocalCon = null;


        }
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // Elapsed keeps firing every three seconds while the awaits below are pending, so the
            // timer is switched off first; finally turns it back on even after the early returns,
            // so the next interval starts only after this tick ends.
            timer.Enabled = false;
            try
            {
                // A failure reading config or reconnecting skips this tick; the next tick tries
                // again.
                if (!Global.Functions.ReadConfigFiles())
                {
                    AppendLog("Failed to Read Config Files" + Environment.NewLine);
                    return;
                }
                if (!await MySQLClass.ReconnectIfClosed())
                {
                    AppendLog("Failed to reconnect to database" + Environment.NewLine);
                    return;
                }
                Pass(1);


                var invStatuslst = await InvoiceStatus.AllInvoiceNotPrintedNotSended(MySQLClass.Localcmd); 
                if (invStatuslst==null || invStatuslst.Count == 0)
                    return;
                // Only the first status is handled per tick, so a backlog of N invoices takes at
                // least N ticks, each starting three seconds after the previous one ended.
                var invstatus = invStatuslst[0];
                var invoice = await Invoices.retreiveInvoice(invstatus.InvoiceId, MySQLClass.Localcmd, "invoices", "invoicesdet", 0);


                if (invoice!=null && invstatus != null)
                {

                    // Printing and uploading are tracked separately: a printed invoice whose
                    // upload fails keeps PrintStatus Printed, so a retry of this status skips
                    // printing.
                    if (invstatus.PrintStatus != Enums.PrintingStatus.Printed)
                    {
                        // A false result leaves PrintStatus unchanged and does not stop the upload
                        // step below.
                        if (PrintCasher(invoice))
                        {

                            invstatus.PrintStatus = Enums.PrintingStatus.Printed;
                            await invstatus.Update(MySQLClass.Localcmd);
                            AppendLog($"Invoice #{invoice.InvoiceId} Printing Status UPDATED {invstatus.PrintStatus.ToString()}" + Environment.NewLine);
                        }
                    }

                    if (invstatus.InvStatus != Enums.InvoiceStatus.Sended)
                    {
                        // On a local-host setup the upload is skipped but the invoice is still
                        // marked Sended; a failed server insert throws, leaving InvStatus
                        // unchanged.
                        if (!MySQLClass.IsLocalHost && !await invoice.InsertInvoiceAsync(Enums.ProcessType.Add, "", MySQLClass.Servercmd, 0, 0, "0", "0", 1, 1, 0, 1, null, false, "", 0, null, "", false, false))
                            throw new Exception($"Invoice #{invoice.InvoiceId} was not saved on the server");
                        AppendLog($"Invoice #{invoice.InvoiceId} Sended to Server" + Environment.NewLine);

                        invstatus.InvStatus = Enums.InvoiceStatus.Sended;
                        await invstatus.Update(MySQLClass.Localcmd);
                        AppendLog($"Invoice #{invoice.InvoiceId} Invoice Status UPDATED {invstatus.InvStatus.ToString()}" + Environment.NewLine);
                    }

                }


            }
            catch (Exception ex)
            {
                // Any failure in the tick, including a throw from the print or upload step, is
                // logged and left for the next tick.
                AppendLog($"Failed to print Invoice" + Environment.NewLine);
                AppendLog(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
            finally
            {
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Builds the receipt report from the invoice lines and options, then prints it; returns
        /// false for a null invoice or a failed print job, while a malformed option value throws to
        /// the caller.
        /// </summary>
        public bool PrintCasher(Invoices invoice)
        {
            if (invoice == null)
                return false;
            char lvlSeparator = '█';
            // A configured port of 9999 is replaced by 8887 before the image URL below is built.
            int port = int.Parse(SystemOptions.GetVal("HTTP-Port"));
            if (port == 9999)
                port = 8887;
            bool ItemUnitEquivalentFlag = (SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y"));
            bool isZeroInvNO = (SystemOptions.GetVal("Touch-Orders-Zero-Number") == "Y") ? true : false;
            bool isBestPrice = false;
            AppendLog("Start Print Casher" + Environment.NewLine);
            AppendLog($"Start Print Invoice {invoice.InvoiceId}" + Environment.NewLine);

            double totalPurchase = 0;
            // Expects at least three '|'-separated numeric format strings, for quantity, unit
            // price and line total in that order; "0|0.00|0.00" shows quantity 2 as "2" and price
            // 1.5 as "1.50".
            var PreDecPlaces = SystemOptions.GetVal("Print-Decimal-Places").Split('|');

            var lr = new LocalReport();
            // Rows carry four text columns: item text, quantity, unit price and line total.
            lr.ReportEmbeddedResource = "CydeLio.Reports.Small_Order_Report.rdlc";
            DataTable Data1 = new DataTable();
            Data1.Columns.Add("C1");
            Data1.Columns.Add("C2");
            Data1.Columns.Add("C3");
            Data1.Columns.Add("C4");
            double Quantity = 0;
            double Price = 0;
            foreach (InvoicesDet IDD in invoice.InvoiceDetailList)
            {
                // Lines whose Col5 is "*" are left off the receipt.
                if ((IDD.Col5 != null) && IDD.Col5.Equals("*"))
                    continue;
                Quantity = IDD.Quantity;
                Price = IDD.Price;

                // Quantity comes from SPCol9 and price is scaled by the second '█'-separated field
                // of SPCol7, so SPCol9 "2" and a field of 12 turn price 1.5 into 18.
                if (ItemUnitEquivalentFlag && !string.IsNullOrWhiteSpace(IDD.SPCol9)) //Taking care of Unit and Quantity from EquivalentTable
                {
                    Quantity = double.Parse(IDD.SPCol9);
                    Price = Price * double.Parse(IDD.SPCol7.Split(lvlSeparator)[1]);
                }
                if (isBestPrice)
                {
                    string unit = "";
                    if (ItemUnitEquivalentFlag)
                    {
                        unit = ItemUnitEquivalent.ItemUnitEquivString(IDD.SPCol8);
                    }

                    var theitemprice = ItemsPrices.retreiveItemsPrice(1, IDD.theItemId, unit);
                    Price = theitemprice.SellPrice;
                    if (ItemUnitEquivalentFlag)
                        totalPurchase += (Price * Math.Abs(Quantity));
                    else
                        totalPurchase += (Price * Math.Abs(Quantity));
                }
                var theitem = Items.retreiveItem(IDD.theItemId, MySQLClass.Localcmd);

                string itemstring = theitem.ItemString;

                // When the line's unit has a quantity other than 1, its name and quantity are
                // appended, as " [unit,12]"; lookup errors keep the plain item text.
                if (ItemUnitEquivalentFlag)//Adding Unit 
                {
                    try
                    {
                        ItemUnitEquivalent tiue = ItemUnitEquivalent.RetreiveItemUnitEquiv(IDD.UnitId.ToString());
                        if (tiue != null && tiue.Quantity != 1)
                            itemstring += " [" + tiue.ItemUnit + "," + tiue.Quantity.ToString() + "]";
                    }
                    catch { }
                };

                // Store-discount items take two rows: the first rebuilds the undiscounted unit
                // price by adding Col1 for "Number" types or dividing by (1 - Col1/100) otherwise,
                // so 90 with Col1 10 shows 100 either way; the second shows Col1 in parentheses,
                // with % for "Percentage" types.
                if (theitem.ItemType.StartsWith("a_storeDiscount"))
                {
                    Data1.Rows.Add(itemstring,
                        Math.Abs(Quantity).ToString(PreDecPlaces[0]),
                        (theitem.ItemType.Contains("Number")) ? (Price + IDD.Col1).ToString(PreDecPlaces[1]) : (Price / (1 - IDD.Col1 / 100)).ToString(PreDecPlaces[1]),
                        (Math.Abs(Quantity) * Price).ToString(PreDecPlaces[2]));
                    Data1.Rows.Add("الخصم",
                                        "",
                                         "(" + IDD.Col1.ToString() + (theitem.ItemType.Contains("Percentage") ? "%" : "") + ")",
                                         ""
                                                );
                }
                else
                {
                    // Negative quantities print as positive, and the line total uses the absolute
                    // quantity too.
                    Data1.Rows.Add(itemstring, Math.Abs(Quantity).ToString(PreDecPlaces[0]), Price.ToString(PreDecPlaces[1]), (Math.Abs(Quantity) * Price).ToString(PreDecPlaces[2]));
                }
            }
            // LocalReport binds data by name, so "DS" has to match the report's data set.
            ReportDataSource rds1 = new ReportDataSource("DS", Data1);
            lr.DataSources.Clear();
            lr.DataSources.Add(rds1);

            long invNum;
            // The returned number goes into the title and is also written back into the in-memory
            // options table as a string.
            invNum = SystemOptions.ForTouchOrderStoreOneOption("InvoiceID-Base");

            SystemOptions.OptionsHash["InvoiceID-Base"] = invNum.ToString();
            
            string invoiceNote = "";
            try
            {
                // A non-blank Print-Footer-Note replaces the invoice's own note; a prefix before
                // '|' of C, R or L becomes Center, Right or Left, so "R|Thanks" becomes
                // "Right|Thanks", a note without '|' is centered, and only text up to a second '|'
                // is kept.
                if (!SystemOptions.GetVal("Print-Footer-Note").Trim().Equals(""))
                {
                    invoiceNote = SystemOptions.GetVal("Print-Footer-Note");
                    if (!invoiceNote.Contains("|"))
                        invoiceNote = "Center" + "|" + invoiceNote;
                    else
                    {
                        if (invoiceNote.Split('|')[0] == "C")
                            invoiceNote = "Center" + "|" + invoiceNote.Split('|')[1];
                        else if (invoiceNote.Split('|')[0] == "R")
                            invoiceNote = "Right" + "|" + invoiceNote.Split('|')[1];
                        else if (invoiceNote.Split('|')[0] == "L")
                            invoiceNote = "Left" + "|" + invoiceNote.Split('|')[1];
                    }
                }
                else
                {
                    // Without a footer option, the invoice's trimmed note is used behind a fixed
                    // label.
                    if (invoice.InvoiceNote.Trim() != "")
                        invoiceNote = "ملاحظة : " + invoice.InvoiceNote.Trim();
                }
            }
            catch
            {
                // Repeats the same steps; an exception thrown here is not caught and reaches
                // Timer_Elapsed.
                if (!SystemOptions.GetVal("Print-Footer-Note").Trim().Equals(""))
                {
                    invoiceNote = SystemOptions.GetVal("Print-Footer-Note");
                    if (!invoiceNote.Contains("|"))
                        invoiceNote = "Center" + "|" + invoiceNote;
                    else
                    {
                        if (invoiceNote.Split('|')[0] == "C")
                            invoiceNote = "Center" + "|" + invoiceNote.Split('|')[1];
                        else if (invoiceNote.Split('|')[0] == "R")
                            invoiceNote = "Right" + "|" + invoiceNote.Split('|')[1];
                        else if (invoiceNote.Split('|')[0] == "L")
                            invoiceNote = "Left" + "|" + invoiceNote.Split('|')[1];
                    }
                }
                else
                {
                    if (invoice.InvoiceNote.Trim() != "")
                        invoiceNote = "ملاحظة : " + invoice.InvoiceNote.Trim();
                }
            }
            string txtHeadForReport = "";

            // Gives the note an alignment field, so an invoice note "x" becomes "|x" with an empty
            // alignment.
            if (!invoiceNote.Contains("|"))
                invoiceNote = "|" + invoiceNote;

            List<ReportParameter> paramsRD = new List<ReportParameter>();
            paramsRD.Add(new ReportParameter("InvoiceDate", "http://" + GlobalVars.filesHost + ":" + port.ToString() + "/" + "black.png"));
            // The title is the caption and invoice number (0 when Touch-Orders-Zero-Number is Y),
            // then '|' and the note, such as caption + "|Center|text".
            paramsRD.Add(new ReportParameter("title", ("فاتورة" + txtHeadForReport + " رقم " + (isZeroInvNO ? 0 : invNum).ToString()) + "|" + invoiceNote));
            var invTblFooter = isBestPrice ? (Math.Ceiling(invoice.totValue * 2) / 2) : 0;
            var disc = "0";
            var totlaPrc = "0";
            // For totValue 12.34 the text is "12.3|0|0.0": the invoice total with one decimal,
            // then the disc and totlaPrc values.
            var totalText = (isBestPrice ? invTblFooter : invoice.totValue).ToString("0.0") + "|" + (isBestPrice ? Math.Round(totalPurchase - invTblFooter, 1).ToString() : disc) + "|" + (isBestPrice ? totalPurchase : double.Parse(totlaPrc)).ToString("0.0");
            paramsRD.Add(new ReportParameter("total", totalText));
            paramsRD.Add(new ReportParameter("P_FontName", "AlMamoun"));
            // A blank Report-FontSize falls back to 8, and the unit is appended, giving "8pt".
            var fsStr = SystemOptions.GetVal("Report-FontSize");
            if (string.IsNullOrWhiteSpace(fsStr))
                fsStr = "8";
            fsStr += "pt";
            paramsRD.Add(new ReportParameter("FontSize", fsStr));
            paramsRD.Add(new ReportParameter("discPoint", ""));
            paramsRD.Add(new ReportParameter("CashPhoneNumber", SystemOptions.GetVal("CashPhoneNumber")));

            // A value starting with Y shows the account name unless the account id is one of its
            // '-'-separated parts, so "Y-5-7" hides it for account 5 and shows it for account 9.
            var lst = SystemOptions.GetVal("Order-Show-AccName");
            string AccName = "";
            if (lst.StartsWith("Y"))
            {
                if (lst.Split('-').Contains(invoice.theAccountId))
                {
                    // dont show any thing
                    AccName = "";
                }
                else
                {
                    // show the account name
                    AccName = Accounts.RetreiveAccountString(invoice.theAccountId);
                }
            }
            paramsRD.Add(new ReportParameter("AccName", AccName));
            if (SystemOptions.GetVal("Order-Show-UserNum").Equals("Y"))
                paramsRD.Add(new ReportParameter("UsrNum", "1"));
            else
                paramsRD.Add(new ReportParameter("UsrNum", ""));

            paramsRD.Add(new ReportParameter("exetime", DateTime.Now.ToString("HH:mm:ss yyyy-MM-dd")));

            AppendLog($"Set Parameter {invoice.InvoiceId}" + Environment.NewLine);

            // Required for the report to load the http image URL passed in InvoiceDate.
            lr.EnableExternalImages = true;

            lr.SetParameters(paramsRD);
            AppendLog("Send to Printer " + Environment.NewLine);


            // When debug.txt exists on the desktop, a PDF copy named Casher.pdf is written there,
            // replacing the previous one; failures are ignored so printing goes ahead.
            if (File.Exists(Path.Combine(path, "debug.txt")))
            {
                try
                {
                    string mimeType = string.Empty;
                    string encoding = string.Empty;
                    string extension;
                    string[] streamids;
                    Warning[] warnings;
                    byte[] pdfBytes = lr.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);
                    string filename = string.Join("_", new string[] { "Casher" });
                    filename =  path + "\\\\" + filename + ".pdf";
                    FileStream stream = new FileStream(filename, FileMode.Create);
                    stream.Write(pdfBytes, 0, pdfBytes.Length);
                    stream.Close();
                }
                catch { }
            }
            Printer p = new Printer();
            // The printer name comes from ConfigFiles/PrinterName.txt, resolved against the
            // current directory and used untrimmed, and defaults to Printer1; the first page
            // profile applies.
            return p.Print(lr, File.Exists("ConfigFiles/PrinterName.txt") ? System.IO.File.ReadAllText("ConfigFiles/PrinterName.txt") : "Printer1");
        }

        /// <summary>
        /// Appends a timestamped entry, prefixed with CRASH for every message, to service11.log
        /// beside the executable; write errors are swallowed so logging never throws.
        /// </summary>
        public static void AppendLog(string message)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service11.log"), $"[{DateTime.Now}] CRASH: {message}\n\n");
            }
            catch (Exception ex)
            {
            }
        }



    }
}
