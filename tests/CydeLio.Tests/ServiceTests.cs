/*
 * Tests the print service end to end, along with the invoice, voucher, report and queue code it
 * runs against a local database and a server database at 127.0.0.2. Each test starts from rows it
 * seeds itself, through DbFixture.Sql or DbFixture.Reload, and many then load the settings file
 * and connect. The service tests start the service through a subclass, poll the database, log and
 * PDF folder until the timer has done its work or 20 seconds pass, and always stop the service in
 * a finally block. The other tests call Invoices, Money and InvoiceStatus directly and check rows
 * or report cells.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CydeLio.Classes;
using CydeLio.Classes.Database;
using CydeLio.Global;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The print service as mono-service runs it: OnStart creates RunPrinting, whose 3-second
    /// timer prints the queued invoice on Printer1 and sends it to the server database
    /// (127.0.0.2); OnStop stops it.
    /// </summary>
    [Collection("db")]
    public class ServiceTests
    {
        /// <summary>
        /// Subclass that only exposes the service's protected OnStart and OnStop, so a test can
        /// drive one start/stop cycle without a service host.
        /// </summary>
        class Service : global::CydeLio.CydeLio
        {
            /// <summary>
            /// Starts with an empty argument array, the same as a start with no parameters.
            /// </summary>
            public void Start() => OnStart(new string[0]);
            public void Stop() => OnStop();
        }

        /// <summary>
        /// Log file in the test output folder that the first two tests read: its text becomes the
        /// failure message, and its failure lines are counted.
        /// </summary>
        static readonly string Log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service11.log");

        /// <summary>
        /// xUnit builds a new instance for every test, so this seeding runs before each one. INSERT
        /// IGNORE keeps the repeated inserts from failing on existing keys. Both hosts get the same
        /// accounts, store and items because the invoice is printed from one database and sent to
        /// the other.
        /// </summary>
        public ServiceTests()
        {
            foreach (var host in new[] { "127.0.0.1", "127.0.0.2" })
                DbFixture.Sql("INSERT IGNORE INTO accounts (AccountId, AccountString) VALUES ('100','Cash customer'),('200','Sales box'),('300','Store');" +
                    "INSERT IGNORE INTO stores (StoreId, StoreString, DefAccount, SDefAccount, RBDefAccount, RSDefAccount, FDefAccount) VALUES (1,'Main store','300','200','200','200','300');" +
                    "INSERT IGNORE INTO items (ItemId, ItemString) VALUES ('11','Apple juice'),('12','Bread');", host);
        }

        /// <summary>Inserts a Sell invoice with its lines (item, quantity, price) and a None/None status; returns its id.</summary>
        static long QueueInvoice(params (string item, double qty, double price)[] lines)
        {
            // One VALUES group per line, with DetId numbered from 1. For ("11",2,4.5),("12",3,1.5)
            // this gives (@i,1,2,4.5,1,'11'),(@i,2,3,1.5,1,'12'), where @i is the new invoice id
            // captured just before.
            string values = string.Join(",", lines.Select((l, i) => $"(@i,{i + 1},{l.qty},{l.price},1,'{l.item}')"));
            // A single batch inserts the header, its lines and a None/None status row, then
            // selects @i so the batch's scalar result is the new id. totValue is the sum of
            // quantity times price, e.g. 2*4.5 + 3*1.5 = 13.5.
            return long.Parse(DbFixture.Sql(
                "INSERT INTO invoices (InvoiceDate, InvoiceNote, invoiceType, theAccountId, GetDate, totValue) VALUES (NOW(), '', 'Sell', '100', NOW(), " +
                lines.Sum(l => l.qty * l.price) + "); SET @i = LAST_INSERT_ID();" +
                "INSERT INTO invoicesdet (theInvoiceId, DetId, Quantity, Price, StoreId, theItemId) VALUES " + values + ";" +
                "INSERT INTO invoicestatus (InvoiceId, PrintStatus, InvStatus) VALUES (@i,'None','None'); SELECT @i;"));
        }

        /// <summary>
        /// Polls every 250 ms, so the default of 20 seconds means 80 checks plus one last check.
        /// Returns false only if the condition never held.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            for (int i = 0; i < seconds * 4; i++)
            {
                if (condition()) return true;
                Thread.Sleep(250);
            }
            return condition();
        }

        [Fact]
        public void QueuedInvoiceIsPrintedAndSentToTheServer()
        {
            // The test looks for Printer1's output as a PDF in the PDF folder under the user
            // profile.
            string pdfDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Backdated by a second so that a PDF written in the same second as the start still
            // counts as new.
            DateTime started = DateTime.Now.AddSeconds(-1);
            long id = QueueInvoice(("11", 2, 4.5), ("12", 3, 1.5));
            var service = new Service();
            service.Start();
            try
            {
                // Waits for the status row to reach Printed/Sended. If it never does, the service
                // log is shown as the failure message.
                Assert.True(WaitFor(() => DbFixture.Sql($"SELECT CONCAT(PrintStatus,'/',InvStatus) FROM invoicestatus WHERE InvoiceId = {id}") == "Printed/Sended"),
                    File.Exists(Log) ? File.ReadAllText(Log) : "no log");
            }
            finally
            {
                // Stopping in finally keeps the timer from ticking on into later tests when an
                // assert fails.
                service.Stop();
            }
            // On the server, the sent invoice must keep its type, its 13.5 total and both lines,
            // so the row reads "Sell 13.5 2".
            Assert.Equal("Sell 13.5 2", DbFixture.Sql("SELECT CONCAT(i.invoiceType,' ',i.totValue,' ',COUNT(*)) FROM invoices AS i JOIN invoicesdet AS d ON d.theInvoiceId = i.InvoiceId " +
                "WHERE i.theAccountId = '100' AND i.totValue = 13.5 GROUP BY i.InvoiceId", "127.0.0.2"));
            Assert.True(WaitFor(() => Directory.Exists(pdfDir) && new DirectoryInfo(pdfDir).GetFiles("*.pdf").Any(f => f.LastWriteTime >= started)),
                "no new PDF from Printer1 in " + pdfDir);
        }

        [Fact]
        public void MissingItemIsLoggedAndTheServiceGoesOnTicking()
        {
            long id = QueueInvoice(("no-such-item", 1, 5));
            var service = new Service();
            service.Start();
            try
            {
                // Counts occurrences of the failure phrase: splitting on it gives one more piece
                // than there are matches. A missing log counts as zero.
                int Failures() => File.Exists(Log) ? File.ReadAllText(Log).Split(new[] { "Failed to print Invoice" }, StringSplitOptions.None).Length - 1 : 0;
                int before = Failures();
                // Two new failures mean at least two ticks ran after the invoice failed, so the
                // timer kept going.
                Assert.True(WaitFor(() => Failures() >= before + 2), "the failing tick was not logged twice");
                // The failing invoice must stay None/None, neither marked printed nor marked sent.
                Assert.Equal("None/None", DbFixture.Sql($"SELECT CONCAT(PrintStatus,'/',InvStatus) FROM invoicestatus WHERE InvoiceId = {id}"));
            }
            finally
            {
                service.Stop();
                // Deleting the status row takes the failing invoice out of the queue, so the later
                // tests do not meet it.
                DbFixture.Sql($"DELETE FROM invoicestatus WHERE InvoiceId = {id}");
            }
        }

        [Fact]
        public void ServiceStopsWhenTheDatabaseWasNeverReached()
        {
            // Clears the shared local command and connection before the start/stop cycle.
            MySQLClass.Localcmd = null;
            MySQLClass.LocalCon = null;
            string stopLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service22.log");
            File.Delete(stopLog);
            var service = new Service();
            service.Start();
            service.Stop();
            // The test passes only if that cycle leaves no service22.log behind.
            Assert.False(File.Exists(stopLog));
        }

        [Fact]
        public async System.Threading.Tasks.Task InvoiceLinesAccountStatementAndBankReportKeepTheirRows()
        {
            // Reload resets the database, so only the rows seeded here exist during the checks
            // below.
            DbFixture.Reload();
            DbFixture.Sql("REPLACE INTO systemoptions (OptionId, OptionDesc, OptionVal) VALUES ('Shoes-Accumlate-Report', '', 'Y');" +
                "INSERT INTO items (ItemId, ItemString) VALUES ('11','Apple juice');" +
                "INSERT INTO accounts (AccountId, AccountString, ParentId) VALUES ('1201','Customer Sami','12');");
            Assert.True(Functions.ReadConfigFiles());
            Assert.True(await MySQLClass.ReconnectIfClosed());
            UserParameter.CurrentUser = new Users();
            // Two lines, each with quantity -1 at price 5, make the total of 10. Each line carries
            // one profile, P1 and P2.
            var inv = new Invoices { InvoiceDate = new DateTime(2026, 3, 14), GetDate = new DateTime(2026, 3, 14), invoiceType = "Sell", theAccountId = "1201", totValue = 10 };
            foreach (string sub in new[] { "P1", "P2" })
            {
                var line = new InvoicesDet { theItemId = "11", Quantity = -1, Price = 5, StoreId = 1 };
                line.idetProfList.Add(new InvoicesDetProfiles { SubItemId = sub, Quantity = 1 });
                inv.InvoiceDetailList.Add(line);
            }
            Assert.True(inv.insert(MySQLClass.Localcmd));
            // Invoice_S voucher with a debit of 10 on the same account, linked to the invoice by
            // its id.
            var money = new Money { MoneyType = "Invoice_S", MoneyString = "Sale", MoneyDate = inv.InvoiceDate };
            money.MoneyDetailList.Add(new MoneyDet { theAccountId = "1201", MoneyPos = 10, invoiceId = inv.InvoiceId, MoneyDetType = "1" });
            Assert.True(money.Insert(MySQLClass.Localcmd));

            // Updating the first line leaves the second line's profile in place.
            var back = await Invoices.retreiveInvoice(inv.InvoiceId, MySQLClass.Localcmd);
            back.InvoiceDetailList[0].update(MySQLClass.Localcmd);
            Assert.Equal("P1 P2", DbFixture.Sql("SELECT GROUP_CONCAT(SubItemId ORDER BY theDetId SEPARATOR ' ') FROM invoicesdetprofiles;"));

            // The statement, searched by the voucher text, merges the two equal sell lines on the debit side.
            var dt = new System.Data.DataTable();
            // The report fills a caller-supplied table, so the 15 unnamed columns are added first.
            for (int c = 0; c < 15; c++) dt.Columns.Add();
            Money.AddInvoicesToSimpleReport("1201", "2026-03-01", "2026-03-31", 0, 0, dt, "1", "1", "", false, "Sale");
            var row = dt.Rows.Cast<System.Data.DataRow>().Single(r => r[0].ToString().StartsWith("Apple juice"));
            // Columns 2, 4 and 5 of the merged row must read quantity "2", debit "10.00" and
            // credit "-".
            Assert.Equal(new object[] { "2", "10.00", "-" }, new[] { row[2], row[4], row[5] });

            // The bank report counts the positive payment as incoming.
            dt = new System.Data.DataTable();
            for (int c = 0; c < 10; c++) dt.Columns.Add();
            // Payments are summed under parent account 12 for March. The positive 10 must appear
            // as the first and third totals, with 0 as the second.
            Assert.Equal(new[] { 10.0, 0, 10 }, new Money().BankReport("12", dt, "2026-03-01", "2026-03-31"));

            // Discounts of a voucher at rate 2 are shown in the report's currency: 10% of 45, and 4 / 2.
            foreach (string discount in new[] { "10%", "4" })
            {
                // Each voucher is for a different account, 1202, so the statement built afterwards
                // holds only these two discount vouchers.
                var disc = new Invoices { InvoiceDate = inv.InvoiceDate, GetDate = inv.InvoiceDate, invoiceType = "Sell", theAccountId = "1202", totValue = 90, DiscountId = 1, DiscountValue = discount };
                disc.InvoiceDetailList.Add(new InvoicesDet { theItemId = "11", Quantity = -1, Price = 90, StoreId = 1 });
                Assert.True(disc.insert(MySQLClass.Localcmd));
                var m2 = new Money { MoneyType = "Invoice_S", MoneyString = "Sale", MoneyDate = inv.InvoiceDate, CurrVal = 2 };
                m2.MoneyDetailList.Add(new MoneyDet { theAccountId = "1202", MoneyPos = 90, invoiceId = disc.InvoiceId, MoneyDetType = "1" });
                Assert.True(m2.Insert(MySQLClass.Localcmd));
            }
            dt = new System.Data.DataTable();
            for (int c = 0; c < 15; c++) dt.Columns.Add();
            Money.AddInvoicesToSimpleReport("1202", "2026-03-01", "2026-03-31", 0, 0, dt, "1", "1", "", false, "Sale");
            // Only rows whose first cell ends with the discount suffix are compared, in order:
            // first the percentage voucher, then the fixed one.
            Assert.Equal(new object[] { "5.00", "2.00" }, dt.Rows.Cast<System.Data.DataRow>().Where(r => r[0].ToString().EndsWith(" - خصم")).Select(r => r[5]));

            // A deleted voucher read back and saved again stays deleted.
            Assert.True(money.delete());
            // Reads the voucher back after delete() and saves it through Update. isActive must
            // stay 'N'.
            Assert.True(Money.retreiveMoney(money.MoneyId, MySQLClass.Localcmd).Update(MySQLClass.Localcmd));
            Assert.Equal("N", DbFixture.Sql($"SELECT isActive FROM money WHERE MoneyId = {money.MoneyId};"));
        }

        [Fact]
        public async System.Threading.Tasks.Task CommissionStatementClosesWithTheBalanceAtTheEndOfItsRange()
        {
            DbFixture.Reload();
            DbFixture.Sql("CREATE TABLE banks (BankId INT, BankString VARCHAR(100));");
            Assert.True(Functions.ReadConfigFiles());
            Assert.True(await MySQLClass.ReconnectIfClosed());
            // Three receipts on account 1201: 100 before March, 30 in March and 7 in April.
            foreach (var (day, amount) in new[] { (new DateTime(2026, 2, 1), 100.0), (new DateTime(2026, 3, 10), 30.0), (new DateTime(2026, 4, 10), 7.0) })
            {
                var money = new Money { MoneyType = "MoneyIn", MoneyString = "Receipt", MoneyDate = day };
                money.MoneyDetailList.Add(new MoneyDet { theAccountId = "1201", MoneyPos = amount, MoneyDetType = "Cash" });
                Assert.True(money.Insert(MySQLClass.Localcmd));
            }
            var dt = new System.Data.DataTable();
            for (int c = 0; c < 10; c++) dt.Columns.Add();
            var dt1 = new System.Data.DataTable();
            for (int c = 0; c < 3; c++) dt1.Columns.Add();
            Money.GetCommisssionDetails("1201", "2026-03-01", "2026-03-31", dt, dt1, "1", "1", "");
            // The last row must close at 100 + 30 = 130. The April 7 falls after the range and is
            // left out.
            Assert.EndsWith(" 130.0", dt.Rows[dt.Rows.Count - 1][9].ToString());
        }

        [Fact]
        public async System.Threading.Tasks.Task QueueHoldsUnprintedOrUnsentInvoicesOldestFirst()
        {
            // Replaces the whole status table with four rows, inserted out of id order: 901 is
            // both printed and sent, and the other three each lack one step or both.
            DbFixture.Sql("DELETE FROM invoicestatus; INSERT INTO invoicestatus (InvoiceId, PrintStatus, InvStatus) VALUES " +
                "(903,'Printed','None'),(901,'Printed','Sended'),(902,'None','Sended'),(904,'None','None');");
            try
            {
                Assert.True(Functions.ReadConfigFiles());
                Assert.True(await MySQLClass.ReconnectIfClosed());
                var queue = await InvoiceStatus.AllInvoiceNotPrintedNotSended(MySQLClass.Localcmd);
                // 901 drops out as done. The rest come back by ascending id, 902, 903, 904, even
                // though 903 was inserted first.
                Assert.Equal(new long[] { 902, 903, 904 }, queue.Select(s => s.InvoiceId).ToArray());
                // queue[1] is 903, which must keep its Printed/None pair when read back as enums.
                Assert.Equal(Enums.PrintingStatus.Printed, queue[1].PrintStatus);
                Assert.Equal(Enums.InvoiceStatus.None, queue[1].InvStatus);
            }
            finally
            {
                // Removes only the ids this test used.
                DbFixture.Sql("DELETE FROM invoicestatus WHERE InvoiceId > 900;");
            }
        }
    }
}
