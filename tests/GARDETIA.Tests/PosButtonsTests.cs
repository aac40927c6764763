/*
 * Drives the real MainForm and its POS form through button clicks, hot keys and modal dialogs, and
 * checks quantities, totals, drawer bytes, saved invoices and the sale backup. Every test reloads
 * the databases and seeds the same shop through ShopData. It then waits on the UI with Pump, which
 * runs the message loop until a condition holds. Dialogs that would block are answered by the
 * Answerer timer, whose ticks run inside that same loop. Buttons are picked by the Text of the
 * POSButtons record kept in their Tag.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GARDETIA;
using GARDETIA.Classes;
using GARDETIA.Style;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The POS buttons (POSButtons table → PosButtonsUi) and the backup of an
    /// unsaved sale that the next start offers again.
    /// </summary>
    [Collection("db")]
    public class PosButtonsTests
    {
        /// <summary>
        /// The working directory is set before any form is made, so the relative UserFiles paths in
        /// these tests resolve against the test binaries; the style setup also runs once here,
        /// ahead of the first form.
        /// </summary>
        static PosButtonsTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            ControlsStyle.InitialControlStyle();
        }

        /// <summary>
        /// Returns once until() is true or after the given seconds, without failing, so a timeout
        /// shows up in the assertion that follows. Each pass handles pending window messages and
        /// then waits 50 ms.
        /// </summary>
        static void Pump(Func<bool> until, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The table and condition are pasted into the SQL, and the count that DbFixture.Sql
        /// returns as text is parsed here.
        /// </summary>
        static int Count(string table, string where = "1=1") => int.Parse(DbFixture.Sql($"SELECT COUNT(*) FROM {table} WHERE {where};"));

        /// <summary>
        /// An item (Tea), a category with two items, a customer with the accounts a sale books
        /// to, and one button of each action.
        /// </summary>
        static void ShopData()
        {
            // Prices in list 1 are Tea (501) 5, Cola (901) 4 and Water (902) 1.5, and the totals
            // checked later follow from them; for example, Tea plus Water is 6.50. Item 900 is the
            // category whose children, by ItemParent, are 901 and 902. The Drinks button opens it,
            // the Tea button adds item 501, and F3 is the hot key of the + button.
            DbFixture.Sql(
                "INSERT INTO items (ItemId, ItemString, ItemType, ItemParent) VALUES ('501', 'Green Tea 100g', 'a_store', ''), ('900', 'Drinks', 'c_cont', ''), ('901', 'Cola', 'a_store', '900'), ('902', 'Water', 'a_store', '900');" +
                "INSERT INTO itemunitequivalent (Id, ItemUnit, Quantity, Barcode, theItemId, OrderNum) VALUES (71, 'Piece', 1, '111', '501', 1), (81, 'Piece', 1, '222', '901', 1), (82, 'Piece', 1, '333', '902', 1);" +
                "INSERT INTO itemsprices (PriceListId, ItemId, SellPrice, BuyPrice, itemunit, Equation) VALUES (1, '501', 5, 3, 'Piece', ''), (1, '901', 4, 2, 'Piece', ''), (1, '902', 1.5, 1, 'Piece', '');" +
                "INSERT INTO accounts (AccountId, AccountString, ParentId, AccountType, DefPrc, IsActive) VALUES ('1201', 'Customer Sami', '12', 1, '1', 'Y'), " +
                "('1301', 'Stock', '13', 1, '1', 'Y'), ('4101', 'Sales', '41', 1, '1', 'Y'), ('4201', 'Sales income', '42', 1, '1', 'Y'), ('5101', 'Cost of sales', '51', 1, '1', 'Y');" +
                "INSERT INTO stores (StoreId, StoreString, DefAccount, SDefAccount, RBDefAccount, RSDefAccount, FDefAccount) VALUES (1, 'Main store', '5101', '4101', '5101', '4101', '1301');" +
                "UPDATE users SET DefSellBox = '4201', DefBuyBox = '5101' WHERE UserId = 1;" +
                "INSERT INTO posbuttons (`Text`, `Row`, `Col`, Action, Hotkey, ItemId) VALUES ('Drinks', 0, 0, 'ItemsList', 'F2', '900'), ('Tea', 0, 1, 'ItemsList', 'None', '501'), " +
                "('+', 1, 0, 'AddQuantity', 'F3', ''), ('-', 1, 1, 'SubtractQuantity', 'F4', ''), ('Price', 2, 0, 'PopUPPrice', 'F6', ''), ('Save', 2, 1, 'SAVE', 'F8', ''), " +
                "('Save+New', 3, 0, 'SAVE_OPEN', 'F9', ''), ('New tab', 3, 1, 'NEW_TAB', 'None', ''), ('Drawer', 4, 0, 'OpenDrawer', 'F12', '');");
        }

        /// <summary>
        /// The form counts as ready when it exists, its line list is built, the loading panel is
        /// hidden and more than one button has been placed. After 30 s it returns whatever
        /// main.posForm holds.
        /// </summary>
        static POSFORM Start(MainForm main)
        {
            main.Show();
            Pump(() => main.posForm != null && main.posForm.ItemVScroll != null && !main.posForm.PLoading.Visible
                && main.posForm.Buttons_tableLayoutPanel.Controls.Count > 1);
            return main.posForm;
        }

        /// <summary>
        /// First throws when no button carries that text, which fails the test at once.
        /// </summary>
        static Button Btn(POSFORM pos, string text) =>
            pos.Buttons_tableLayoutPanel.Controls.OfType<Button>().First(b => ((POSButtons)b.Tag).Text == text);

        static string Qty(POSFORM pos, int row) => pos.ItemVScroll.MyControl[row].txt_Quantity.Text;

        /// <summary>
        /// Label has no PerformClick, so the protected OnClick is called through reflection to
        /// raise its Click handlers.
        /// </summary>
        static void Click(Control c) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

        /// <summary>Answers the modal dialogs: the calculator gives 7, a question is answered yes.</summary>
        static System.Windows.Forms.Timer Answerer()
        {
            // Each tick looks over all open forms. The list is copied first because closing a
            // dialog changes Application.OpenForms. Setting DialogResult on the modal calculator
            // ends its ShowDialog, and the question dialog is marked yes before it closes. The
            // timer ticks only while messages are pumped, which a modal dialog's own loop also
            // does.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f is JALMETRO_Cal.JALMETRO_Cal cal && cal.Visible)
                    {
                        cal.accumulator = 7;
                        cal.DialogResult = DialogResult.OK;
                    }
                    else if (f is BeautifulDialog dlg && dlg.Visible)
                    {
                        dlg.UserClickedYes = true;
                        dlg.Close();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void Pos_buttons_add_edit_price_save_new_and_open_the_drawer()
        {
            DbFixture.Reload();
            ShopData();
            // A new folder for each run; the test expects the drawer's bytes to appear as
            // Printer1.bin in the folder named by WINSPOOL_OUT.
            string spool = Path.Combine(Path.GetTempPath(), "winspool-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WINSPOOL_OUT", spool);
            using var answerer = Answerer();
            using var main = new MainForm();
            var pos = Start(main);

            // The category shows its items as tiles; a tile adds a line.
            Btn(pos, "Drinks").PerformClick();
            // Two tiles: Cola and Water, the children of category 900.
            Pump(() => pos.P_ItemsChooser.Visible && pos.Items_flowPanel.Controls.Count == 2);
            Assert.Equal(2, pos.Items_flowPanel.Controls.Count);
            ((Button)pos.Items_flowPanel.Controls.Cast<Control>().First(c => ((ItemSearcher.ItemResult)c.Tag).ItemId == "901")).PerformClick();
            Pump(() => Qty(pos, 0) == "1");
            Assert.Equal("901", pos.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Text);
            pos.btn_CloseItems.PerformClick();
            Assert.False(pos.P_ItemsChooser.Visible);

            // A second line (Tea) becomes the current line, shown in the first row.
            Btn(pos, "Tea").PerformClick();
            Pump(() => pos.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Text == "501");
            Assert.Equal("1", Qty(pos, 0));

            // + and - change the current line's quantity.
            Btn(pos, "+").PerformClick();
            Pump(() => Qty(pos, 0) == "2");
            Assert.Equal("2", Qty(pos, 0));
            Btn(pos, "-").PerformClick();
            Pump(() => Qty(pos, 0) == "1");
            Assert.Equal("1", Qty(pos, 0));

            // The price pop-up (the calculator answers 7) sets the current line's price.
            Btn(pos, "Price").PerformClick();
            // Tea at 7 plus Cola at 4, one of each, gives the total 11.00, which shows that the
            // new price has been applied.
            Pump(() => pos.txt_TAmount.Text == "11.00");
            Assert.Equal("7", pos.ItemVScroll.MyControl[0].txt_PriceVal.Text);

            // The drawer's bytes reach the printer named in PrinterName.txt.
            Btn(pos, "Drawer").PerformClick();
            Assert.Equal(new byte[] { 27, 112, 48, 55, 121 }, File.ReadAllBytes(Path.Combine(spool, "Printer1.bin")));
            Directory.Delete(spool, true);

            // Save and new: the invoice is written and the screen is cleared.
            pos.lbl_AccId.Text = "1201";
            Btn(pos, "Save+New").PerformClick();
            Pump(() => Count("invoices") == 1 && pos.txt_TAmount.Text == "0.00");
            // Lines are ordered by item id: Tea (501) at the price 7, then Cola (901) at 4, giving
            // "7 4".
            Assert.Equal("7 4", DbFixture.Sql("SELECT GROUP_CONCAT(ROUND(Price) ORDER BY theItemId SEPARATOR ' ') FROM invoicesdet;"));
            Assert.Equal("", pos.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Text);

            // A new tab is a second sale.
            Btn(pos, "New tab").PerformClick();
            // The new tab puts a different POSFORM in main.posForm.
            Pump(() => main.posForm != pos);
            Assert.NotSame(pos, main.posForm);
        }

        [Fact]
        public void An_unsaved_sale_is_offered_at_the_next_start_and_its_save_moves_the_backup()
        {
            DbFixture.Reload();
            ShopData();
            // Today's backup folder, yyyy-MM/dd under UserFiles/DBackUpTmp, is deleted first, so
            // the single file found later comes from this test.
            string day = Path.Combine(DateTime.Now.ToString("yyyy-MM"), DateTime.Now.ToString("dd"));
            string tmp = Path.Combine("UserFiles", "DBackUpTmp", day);
            if (Directory.Exists(tmp)) Directory.Delete(tmp, true);

            // The customer and two lines, then the program closes without saving.
            using (var first = new MainForm())
            {
                var pos1 = Start(first);
                pos1.txt_AccountString.Text = "Customer Sami";
                pos1.lbl_AccId.Text = "1201";
                Btn(pos1, "Tea").PerformClick();
                Pump(() => Qty(pos1, 0) == "1");
                // FindInsert returns a Task, and Run pumps messages until it completes, for at
                // most 60 s.
                Run(pos1.ItemVScroll.FindInsert("902", "Piece"));
                // The backup is complete once a file holds the quoted id of the second line, Water
                // (902).
                Pump(() => Directory.Exists(tmp) && Directory.GetFiles(tmp).Any(f => File.ReadAllText(f).Contains("\"902\"")));
            }
            string file = Assert.Single(Directory.GetFiles(tmp));

            using var answerer = Answerer();
            using var main = new MainForm();
            var pos = Start(main);
            // The offer is a label on a visible CustomAlertBox whose text names the backup file,
            // and clicking it brings that sale back.
            Func<Label> offer = () => Application.OpenForms.OfType<CustomAlertBox>().Where(a => a.Visible)
                .SelectMany(a => a.Controls.OfType<Label>()).FirstOrDefault(l => l.Text.Contains(Path.GetFileName(file)));
            Pump(() => offer() != null);
            Click(offer());
            Pump(() => pos.ItemVScroll.MyControl[1].txt_ItemString.lbl_ItemId.Text == "902");
            Assert.Equal("501", pos.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Text);
            // Tea 5 plus Water 1.5 gives 6.50, so both lines came back with their prices.
            Assert.Equal("6.50", pos.txt_TAmount.Text);

            string back = Path.Combine("UserFiles", "DBackUp", day);
            // Files already in DBackUp are noted so that the one new file can be picked out after
            // the save.
            var before = Directory.Exists(back) ? Directory.GetFiles(back) : new string[0];
            Btn(pos, "Save").PerformClick();
            // The save writes the invoice and removes the backup from DBackUpTmp. The one file
            // that appears in DBackUp must end with the name checked below.
            Pump(() => Count("invoices") == 1 && !File.Exists(file));
            Assert.Equal("1201", DbFixture.Sql("SELECT theAccountId FROM invoices;"));
            Assert.Equal(2, Count("invoicesdet"));
            Assert.False(File.Exists(file));
            Assert.EndsWith("-1-1-Sell.Invoice", Assert.Single(Directory.GetFiles(back).Except(before)));
        }

        [Fact]
        public void A_hot_key_runs_the_button_of_the_sale_on_screen_only()
        {
            DbFixture.Reload();
            ShopData();
            using var main = new MainForm();
            var pos1 = Start(main);
            Btn(pos1, "Tea").PerformClick();
            Pump(() => Qty(pos1, 0) == "1");
            Btn(pos1, "New tab").PerformClick();
            // The second tab is ready when it has replaced the first as main.posForm and has built
            // its lines and buttons.
            Pump(() => main.posForm != pos1 && main.posForm.ItemVScroll != null && main.posForm.Buttons_tableLayoutPanel.Controls.Count > 1);
            var pos2 = main.posForm;
            Btn(pos2, "Tea").PerformClick();
            Pump(() => Qty(pos2, 0) == "1");

            // No window manager runs under Xvfb: the window is given the X input focus directly.
            IntPtr display = XOpenDisplay(null);
            XSetInputFocus(display, main.Handle, 2, IntPtr.Zero);
            XCloseDisplay(display);
            Pump(() => Form.ActiveForm == main, 5);
            var key = new KeyEventArgs(Keys.F3);
            // F3 is the hot key of the + button, and OnKeyDown is called on the main window
            // through reflection. Only the sale on screen, pos2, must go from 1 to 2, while pos1
            // stays at 1.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { key });
            Pump(() => Qty(pos2, 0) == "2");
            Assert.True(key.Handled);
            Assert.Equal("2", Qty(pos2, 0));
            Assert.Equal("1", Qty(pos1, 0));
        }

        /// <summary>
        /// Xlib calls, used here only to give the test window the input focus.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Waits for a task by pumping messages, so the UI keeps handling them while it runs; gives
        /// up after 60 s without failing.
        /// </summary>
        static void Run(System.Threading.Tasks.Task task) => Pump(() => task.IsCompleted, 60);
    }
}
