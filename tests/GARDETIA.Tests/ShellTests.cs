/*
 * Checks the main window's shell against the shared database. It confirms that the shell starts
 * with user 1 and the POS form, and that ShowForm hides one page and shows another. It also checks
 * that the Invoices and Printing queue pages list rows the test inserts, and that the Settings
 * page starts and stops the printing service. Pages are looked up as the child control named after
 * their type. These tests do not reload the databases, so each one inserts its own rows with ids
 * in the 9000s.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GARDETIA;
using GARDETIA.Home;
using GARDETIA.Model;
using GARDETIA.Services;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shell: start and navigate, the Invoices page, the Printing queue page and the Settings
    /// page's printing service.
    /// </summary>
    [Collection("db")]
    public class ShellTests
    {
        static ShellTests()
        {
            // The forms load their files (SystemFiles/, ConfigFiles/) from the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            GARDETIA.Style.ControlsStyle.InitialControlStyle();
        }

        /// <summary>
        /// The same loop as in the POS tests, with a 20 s default; a timeout is left for the next
        /// assertion to report.
        /// </summary>
        static void Pump(Func<bool> until, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Searches all nested controls; Single throws when none, or more than one, has the name.
        /// </summary>
        static Control Find(Control parent, string name) => parent.Controls.Find(name, true).Single();

        /// <summary>The main window's start (settings, connection, user) without showing it, then one page.</summary>
        static T Page<T>(MainForm main, PagesName page) where T : Form
        {
            main.ShowForm(page);
            return (T)Find(main, typeof(T).Name);
        }

        [Fact]
        public void MainForm_starts_and_the_menu_switches_pages()
        {
            using var main = new MainForm();
            main.Show();
            Pump(() => main.posForm != null);

            Assert.Equal(1, GARDETIA.Global.UserParameter.CurrentUser.UserId);
            Assert.NotNull(main.posForm);
            Assert.True(main.posForm.Visible);

            main.ShowForm(PagesName.Invoices);
            Assert.False(main.posForm.Visible);
            Assert.True(main.Controls.Find("InvoicesForm", true).Single().Visible);
            main.ShowForm(PagesName.PrintingQueue);
            Assert.False(main.Controls.Find("InvoicesForm", true).Single().Visible);
            Assert.True(main.Controls.Find("PrintingQueueForm", true).Single().Visible);

            var menu = main.Controls.OfType<LeftNavMenu>().Single();
            var toggle = menu.Controls.OfType<Button>().Single();
            toggle.PerformClick();
            // The menu's only button toggles its width between 200 when open and 64 when closed.
            Assert.Equal(200, menu.Width);
            toggle.PerformClick();
            Assert.Equal(64, menu.Width);
        }

        [Fact]
        public void Invoices_page_lists_the_invoices_of_the_chosen_dates()
        {
            // Invoice 9001 falls on 4 May 2031 and 9002 on 6 May, so the range 4 to 5 May holds
            // only 9001, and 1 June holds neither. The grid is read right after each date change
            // with no Pump, so the page must refill it while the value is set.
            DbFixture.Sql("INSERT INTO invoices (InvoiceId, InvoiceDate, TotValue) VALUES (9001, '2031-05-04 10:00:00', 120), (9002, '2031-05-06 10:00:00', 80);");
            using var main = new MainForm();
            var form = Page<InvoicesForm>(main, PagesName.Invoices);
            form.txt_From.Value = new DateTime(2031, 5, 4);
            form.txt_To.Value = new DateTime(2031, 5, 5);

            var rows = ((DataTable)form.dgv.DataSource).Rows;
            Assert.Single(rows);
            Assert.Equal(9001L, Convert.ToInt64(rows[0][0]));

            form.txt_From.Value = form.txt_To.Value = new DateTime(2031, 6, 1);
            Assert.Empty(((DataTable)form.dgv.DataSource).Rows);
        }

        [Fact]
        public void Printing_queue_page_lists_an_unprinted_invoice()
        {
            // The invoice is tied to a money record through moneydet and given a status row with
            // PrintStatus 'None'. The test expects such an invoice in the queue.
            DbFixture.Sql("INSERT INTO invoices (InvoiceId, InvoiceDate, TotValue) VALUES (9101, NOW(), 50);" +
                "INSERT INTO money (MoneyId, MoneyString, MoneyType, MoneyDate) VALUES (9101, 'Sale 9101', 'Invoice', NOW());" +
                "INSERT INTO moneydet (MoneyId, TheInvoiceId) VALUES (9101, 9101);" +
                "INSERT INTO invoicestatus (InvoiceId, PrintStatus, InvStatus) VALUES (9101, 'None', 'None');");
            using var main = new MainForm();
            var form = Page<PrintingQueueForm>(main, PagesName.PrintingQueue);
            var dgv = (DataGridView)Find(form, "dgv");
            // The queue's grid gets its data later, so the test pumps until DataSource is set.
            Pump(() => dgv.DataSource != null);

            var rows = ((DataTable)dgv.DataSource).Rows.Cast<DataRow>();
            Assert.Contains(rows, r => Convert.ToInt64(r[0]) == 9101);
        }

        [Fact]
        public void Settings_page_installs_and_uninstalls_the_printing_service()
        {
            // CYDELIO_DIR points at the built CydeLio output folder under the repository root.
            Environment.SetEnvironmentVariable("CYDELIO_DIR", Path.Combine(DbFixture.Root, "002_CydeLio", "bin", "Debug", "net48"));
            using var main = new MainForm();
            var form = Page<SettingForm>(main, PagesName.Settings);
            var service = new PrintingService();

            Assert.Equal(PrintingService.Running, service.InstallPrintingService(form, false));
            // The service's lock file, in SC_STATE_DIR or else /var/tmp/sc, holds a process id.
            // The command line of that process in /proc must name CydeLio.exe.
            string lockFile = Path.Combine(Environment.GetEnvironmentVariable("SC_STATE_DIR") ?? "/var/tmp/sc", "Service1.lock");
            string proc = "/proc/" + File.ReadAllText(lockFile).Trim();
            Assert.Contains("CydeLio.exe", File.ReadAllText(proc + "/cmdline"));

            Assert.Equal(PrintingService.NotInstalled, service.UnInstallBackUpService(form));
            // After the uninstall, that process must be gone or left only as a zombie.
            Assert.True(!Directory.Exists(proc) || File.ReadAllText(proc + "/status").Contains("zombie"));
        }
    }
}
