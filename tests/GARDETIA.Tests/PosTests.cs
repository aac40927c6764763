/*
 * Sells through the real MainForm and its POS form against the test database, then checks the
 * stored rows with raw SQL. Each test reloads the database, seeds it with ShopData, waits for the
 * POS form to finish loading, and drives it by setting control text and firing Enter through
 * Enter. Pump runs the message loop on the test thread so the form's event handlers and async work
 * can progress. Run waits for a task the same way before reading its result. The "db" collection
 * keeps these tests from running in parallel with other tests in that xUnit collection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA;
using GARDETIA.Classes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Selling at the POS (POSFORM as a new sell invoice), and the tax and discount rules
    /// its save rests on.
    /// </summary>
    [Collection("db")]
    public class PosTests
    {
        /// <summary>
        /// Runs once before any test: it points the working directory at the test output folder so
        /// relative paths resolve there, and it sets up the shared control styles before any form
        /// is created.
        /// </summary>
        static PosTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            GARDETIA.Style.ControlsStyle.InitialControlStyle();
        }

        /// <summary>
        /// Returns when until is true or the time runs out, whichever comes first, and never fails
        /// on timeout, so the assertion after a Pump is what reports a wait that ran out. Each pass
        /// handles pending window messages and then sleeps 50 ms. Pump(() =&gt; false, 1) simply
        /// lets one second of messages run.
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
        /// Pumps messages for up to 60 s while the task completes; if it is still running, Result
        /// then blocks, and a faulted task rethrows its exception wrapped in an AggregateException.
        /// </summary>
        static T Run<T>(Task<T> task)
        {
            Pump(() => task.IsCompleted, 60);
            return task.Result;
        }

        /// <summary>
        /// Waits only and never reads the task's outcome.
        /// </summary>
        static void Run(Task task) => Pump(() => task.IsCompleted, 60);

        /// <summary>
        /// The table and condition are pasted into the SQL text, and the scalar string that
        /// DbFixture.Sql returns is parsed as an int; the default "1=1" counts every row.
        /// </summary>
        static int Count(string table, string where = "1=1") => int.Parse(DbFixture.Sql($"SELECT COUNT(*) FROM {table} WHERE {where};"));

        /// <summary>
        /// An item with a unit, a barcode and a sell price of 5, a customer, a 10% tax and a
        /// discount of 3; a store and user 1's default accounts for the entry.
        /// </summary>
        static void ShopData()
        {
            // Item 501 gets two price rows at 5, one for the unit 'Piece' and one with an empty
            // unit. Store 1 and user 1 supply the default accounts for the entry. The tax value is
            // the string '10%' and the discount is the plain value '3'. The tax account 2101 and
            // the discount sell account 4102 are not inserted into accounts, yet entries for them
            // are checked in the second test.
            DbFixture.Sql(
                "INSERT INTO items (ItemId, ItemString, Barcode, ItemType) VALUES ('501', 'Green Tea 100g', '', 'a_store');" +
                "INSERT INTO itemunitequivalent (Id, ItemUnit, Quantity, Barcode, theItemId, OrderNum) VALUES (71, 'Piece', 1, '6281000000017', '501', 1);" +
                "INSERT INTO itemsprices (PriceListId, ItemId, SellPrice, BuyPrice, itemunit, Equation) VALUES (1, '501', 5, 3, 'Piece', '');" +
                "INSERT INTO itemsprices (PriceListId, ItemId, SellPrice, BuyPrice, itemunit, Equation) VALUES (1, '501', 5, 3, '', '');" +
                "INSERT INTO accounts (AccountId, AccountString, ParentId, AccountType, DefPrc, IsActive) VALUES ('1201', 'Customer Sami', '12', 1, '1', 'Y'), " +
                "('1301', 'Stock', '13', 1, '1', 'Y'), ('4101', 'Sales', '41', 1, '1', 'Y'), ('4201', 'Sales income', '42', 1, '1', 'Y'), ('5101', 'Cost of sales', '51', 1, '1', 'Y');" +
                "INSERT INTO stores (StoreId, StoreString, DefAccount, SDefAccount, RBDefAccount, RSDefAccount, FDefAccount) VALUES (1, 'Main store', '5101', '4101', '5101', '4101', '1301');" +
                "UPDATE users SET DefSellBox = '4201', DefBuyBox = '5101' WHERE UserId = 1;" +
                "INSERT INTO taxes (TaxId, TaxString, TaxType, TaxDesc, TaxValue, AccountId, isActive) VALUES (1, 'VAT', 1, '', '10%', '2101', 'Y');" +
                "INSERT INTO discounts (DiscountId, DiscountString, DiscountType, DiscountDesc, DiscountValue, BuyAccountId, SellAccountId, isActive) VALUES (1, 'Cash', 0, '', '3', '4101', '4102', 'Y');");
        }

        /// <summary>Types the text into the box and presses Enter in it.</summary>
        static void Enter(Control box, string text)
        {
            // Accepts either a TextBox or a composite control whose first child TextBox is used.
            // The one-second pump lets the TextChanged work settle first. OnKeyDown is protected,
            // so it is invoked by reflection to raise the box's KeyDown handlers as a real Enter
            // would.
            var txt = box as TextBox ?? box.Controls.OfType<TextBox>().First();
            txt.Focus();
            txt.Text = text;
            Pump(() => false, 1);
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(txt, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        [Fact]
        public void A_new_sale_is_saved_then_edited()
        {
            DbFixture.Reload();
            ShopData();
            using var main = new MainForm();
            main.Show();
            // The search box and the loading panel exist only once MainForm has built posForm, so
            // all three conditions are needed before any typing.
            Pump(() => main.posForm != null && main.posForm._search != null && !main.posForm.PLoading.Visible);
            var pos = main.posForm;

            // Part of the name and Enter add the item; its barcode adds it again to the same line.
            Enter(pos._search, "Green");
            // The name search adds one piece at 5, so 5.00; the barcode of unit 71 adds a second
            // piece to the same line, so 2 × 5 = 10.00.
            Pump(() => pos.txt_TAmount.Text == "5.00");
            Enter(pos._search, "6281000000017");
            Pump(() => pos.txt_TAmount.Text == "10.00");
            Assert.Equal("10.00", pos.txt_TAmount.Text);

            // Saving with no customer shows the message and writes nothing.
            Assert.False(Run(pos.PerformSave()));
            Assert.Equal(0, Count("invoices"));

            Enter(pos.txt_AccountString, "Sami");
            Pump(() => pos.lbl_AccId.Text == "1201");
            Assert.Equal("1201", pos.lbl_AccId.Text);
            Assert.True(Run(pos.PerformSave()));
            Assert.False(pos.isError);
            // After a successful save the form switches to Edit, so the next PerformSave updates
            // this invoice instead of adding a new one.
            long id = pos.invoice.InvoiceId;
            Assert.NotEqual(0, id);
            Assert.Equal(GARDETIA.Jalmetro2024.Global24.ProcessType.Edit, pos.ProcessType);
            Assert.Equal("1201|10", DbFixture.Sql($"SELECT CONCAT(theAccountId, '|', ROUND(totValue)) FROM invoices WHERE InvoiceId = {id};"));
            // The two sold pieces are stored with a negative sign.
            Assert.Equal("-2", DbFixture.Sql($"SELECT ROUND(Quantity) FROM invoicesdet WHERE theInvoiceId = {id};"));
            Assert.Equal(1, Count("money"));
            Assert.True(Count("moneydet") > 0);
            Assert.Equal(1, Count("invoicestatus", $"InvoiceId = {id}"));

            // The price of the line changes; the second save updates the same invoice.
            Pump(() => pos.ItemVScroll.MyControl[0].Loaded);
            pos.ItemVScroll.MyControl[0].txt_PriceVal.Text = "7";
            Pump(() => pos.txt_TAmount.Text == "14.00");
            Assert.True(Run(pos.PerformSave()));
            Assert.Equal(id, pos.invoice.InvoiceId);
            // Every count stays at 1, so the second save replaced the invoice, line, entry and
            // status rather than adding to them.
            Assert.Equal(1, Count("invoices"));
            Assert.Equal(1, Count("invoicesdet"));
            Assert.Equal(1, Count("money"));
            Assert.Equal(1, Count("invoicestatus"));
            Assert.Equal("14", DbFixture.Sql($"SELECT ROUND(totValue) FROM invoices WHERE InvoiceId = {id};"));

            // A quantity that is not a number stops the save, also where zero quantities are allowed.
            GARDETIA.Jalmetro2024.Global24.StaticVars.AllowZeroQuantity = "Y";
            pos.ItemVScroll.MyControl[0].txt_Quantity.Text = "x";
            // The result is discarded; the stored quantity still being -2 shows that nothing was
            // saved.
            Run(pos.PerformSave());
            Assert.Equal("-2", DbFixture.Sql($"SELECT ROUND(Quantity) FROM invoicesdet WHERE theInvoiceId = {id};"));

            // Deleting the line empties the total.
            Run(pos.ItemVScroll.ClearControl(0));
            Pump(() => pos.txt_TAmount.Text == "0.00");
            Assert.Equal("0.00", pos.txt_TAmount.Text);
        }

        [Fact]
        public void Tax_and_discount_as_value_or_percent_make_the_net_the_customer_is_charged()
        {
            DbFixture.Reload();
            ShopData();
            using var main = new MainForm();
            main.Show();
            Pump(() => main.posForm != null && main.posForm._search != null && !main.posForm.PLoading.Visible);
            var pos = main.posForm;
            Enter(pos._search, "Green");
            Pump(() => pos.txt_TAmount.Text == "5.00");
            Enter(pos._search, "6281000000017");
            Pump(() => pos.txt_TAmount.Text == "10.00");
            Enter(pos.txt_AccountString, "Sami");
            Pump(() => pos.lbl_AccId.Text == "1201");

            // Discount 3 of the lines' 10, then 10% tax of the 7 left.
            var tax = ((System.Collections.Generic.List<Taxes>)pos.cmb_TaxType.DataSource).First(t => t.TaxId == 1);
            var disc = ((System.Collections.Generic.List<Discounts>)pos.cmb_DiscType.DataSource).First(d => d.DiscountId == 1);
            pos.cmb_TaxType.SelectedItem = tax;
            pos.cmb_DiscType.SelectedItem = disc;
            // Discount 3 off 10 leaves 7, and 10% tax on 7 adds 0.70, giving 7.70.
            Pump(() => pos.txt_TAmount.Text == "7.70");
            Assert.Equal("7.70", pos.txt_TAmount.Text);
            Assert.True(Run(pos.PerformSave()));
            long id = pos.invoice.InvoiceId;
            // Only the customer, tax, sales and discount accounts are listed, sorted by account,
            // as debit/credit pairs; the stock and cost lines are left out.
            string Saved() => DbFixture.Sql($"SELECT ROUND(totValue, 2) FROM invoices WHERE InvoiceId = {id};") + " " +
                DbFixture.Sql("SELECT GROUP_CONCAT(theAccountId, ':', ROUND(MoneyPos, 2), '/', ROUND(MoneyNeg, 2) ORDER BY theAccountId SEPARATOR ' ') " +
                    "FROM moneydet WHERE theAccountId IN ('1201', '2101', '4101', '4102');");
            // The customer is debited 7.70 and the discount account 3.00, while the tax account is
            // credited 0.70 and sales 10.00 at the gross line value, so 10.70 balances 10.70.
            Assert.Equal("7.70 1201:7.70/0.00 2101:0.00/0.70 4101:0.00/10.00 4102:3.00/0.00", Saved());

            // The entry of a return with the same discount and tax balances too.
            foreach (var op in new[] { GARDETIA.Jalmetro2024.Global24.OpType.ReturnSell, GARDETIA.Jalmetro2024.Global24.OpType.ReturnBuy })
            {
                pos.opType = op;
                Assert.True(Run(GARDETIA.Jalmetro2024.Helper24.Helpers.MoneyHelper.PutMoneyData(pos)));
                Assert.Equal(pos.money.MoneyDetailList.Sum(d => d.MoneyPos), pos.money.MoneyDetailList.Sum(d => d.MoneyNeg), 2);
            }
            pos.opType = GARDETIA.Jalmetro2024.Global24.OpType.Sell;

            // Each change recomputes the net from the lines; the second save updates the same rows.
            pos.txt_DiscValue.Text = "1";
            Pump(() => pos.txt_TAmount.Text == "9.90");
            Assert.Equal("9.90", pos.txt_TAmount.Text);
            pos.ItemVScroll.MyControl[0].txt_PriceVal.Text = "7";
            // With a price of 7 the lines make 14, less 1 is 13, plus 1.30 tax, giving 14.30.
            Pump(() => pos.txt_TAmount.Text == "14.30");
            Assert.Equal("14.30", pos.txt_TAmount.Text);
            Assert.True(Run(pos.PerformSave()));
            Assert.Equal("14.30 1201:14.30/0.00 2101:0.00/1.30 4101:0.00/14.00 4102:1.00/0.00", Saved());
            Assert.Equal(1, Count("invoices"));

            // Of type ItemCostExclusive, both are folded into the line prices: 7 * 14.30 / 14.
            tax.TaxType = Taxes.Type.ItemCostExclusive;
            disc.DiscountType = Discounts.Type.ItemCostExclusive;
            Assert.True(Run(pos.PerformSave()));
            Assert.Equal("7.15", DbFixture.Sql($"SELECT ROUND(Price, 2) FROM invoicesdet WHERE theInvoiceId = {id};"));

            // A percentage that is not a number stops the save.
            pos.txt_TaxValue.Text = "x%";
            // The percent text "x%" is not a number, so AddToInvoiceDet returns false.
            Assert.False(GARDETIA.Jalmetro2024.Helper24.Helpers.TaxDiscClass.AddToInvoiceDet(pos, out _, out _));
        }

        [Fact]
        public void A_bought_serial_of_a_dated_item_keeps_the_date_typed_in_its_line()
        {
            DbFixture.Reload();
            ShopData();
            // Item type 'phone' has both a date column and a serial column; supplier 2201 is the
            // account for the purchase.
            DbFixture.Sql(
                "INSERT INTO itemstypes24 (ItemTypeId, ItemTypeString, IDate, Serial) VALUES ('phone', 'phone', 'Date', 'Serial');" +
                "INSERT INTO items (ItemId, ItemString, ItemType) VALUES ('601', 'Phone X', 'phone');" +
                "INSERT INTO itemsprices (PriceListId, ItemId, SellPrice, BuyPrice, itemunit, Equation) VALUES (1, '601', 300, 200, '', '');" +
                "INSERT INTO accounts (AccountId, AccountString, ParentId, AccountType, DefPrc, IsActive) VALUES ('2201', 'Supplier Nour', '22', 1, '1', 'Y');");
            using var main = new MainForm();
            main.Show();
            Pump(() => main.posForm != null && main.posForm._search != null && !main.posForm.PLoading.Visible);
            var pos = main.posForm;
            // Turns the open POS form into a buy invoice in Add mode before the supplier and the
            // item are entered.
            GARDETIA.Jalmetro2024.Global24.StyleAndDefault.SetFormType(pos, GARDETIA.Jalmetro2024.Global24.FormType.Invoice,
                GARDETIA.Jalmetro2024.Global24.OpType.Buy, GARDETIA.Jalmetro2024.Global24.ProcessType.Add);
            Enter(pos.txt_AccountString, "Nour");
            Pump(() => pos.lbl_AccId.Text == "2201");
            Enter(pos._search, "Phone");
            var row = pos.ItemVScroll.MyControl[0];
            Pump(() => row.txt_ItemString.lbl_ItemId.Text == "601" && row.Loaded);

            // The line's serial as its serial dialog would hand it back (the dialog opens nothing here), and the
            // end date typed in the line.
            row.ItemSerialList = new System.Collections.Generic.List<ItemSerialNew> { new ItemSerialNew { ItemId = "601", SerialString = "SN-1001", Quantity = 1 } };
            row.txt_Serial.Text = "SN-1001";
            row.txt_Date.Value = new DateTime(2030, 6, 30);
            Assert.True(Run(pos.PerformSave()));
            Assert.False(pos.isError);
            // The serial row is stored with the end date typed in the line, 2030-06-30.
            Assert.Equal("SN-1001 2030-06-30", DbFixture.Sql($"SELECT CONCAT(SerialString, ' ', EndDate) FROM itemserialnew WHERE InvId = {pos.invoice.InvoiceId};"));
        }

        [Fact]
        public void A_bonus_line_in_a_currency_of_rate_2_is_stored_converted_and_shown_again_as_entered()
        {
            DbFixture.Reload();
            ShopData();
            // Item type 'bonus' marks free quantities on sales. Currency 2 has rate 2 and becomes
            // user 1's default, so the POS opens in it, as checked below.
            DbFixture.Sql(
                "INSERT INTO itemstypes24 (ItemTypeId, ItemTypeString, Bonus) VALUES ('bonus', 'bonus', 'Sell');" +
                "INSERT INTO items (ItemId, ItemString, ItemType) VALUES ('502', 'Juice 1L', 'bonus');" +
                "INSERT INTO itemsprices (PriceListId, ItemId, SellPrice, BuyPrice, itemunit, Equation) VALUES (1, '502', 10, 6, '', '');" +
                "INSERT INTO currency (CurrId, CurrString, CurrVal) VALUES (2, 'Dollar', 2);" +
                "UPDATE users SET DefCurrency = '2' WHERE UserId = 1;");
            using var main = new MainForm();
            main.Show();
            Pump(() => main.posForm != null && main.posForm._search != null && !main.posForm.PLoading.Visible);
            var pos = main.posForm;
            Assert.Equal(2.0, pos.Crr.CurrVal);
            Enter(pos._search, "Juice");
            var row = pos.ItemVScroll.MyControl[0];
            Pump(() => row.txt_ItemString.lbl_ItemId.Text == "502" && row.Loaded && pos.txt_TAmount.Text != "0.00");
            // The line shows the item's sell price of 10 as it was entered, in the form's
            // currency.
            Assert.Equal("10", row.txt_PriceVal.Text);

            // 12 paid and 2 free: the 120 is spread over 14 pieces and converted at 2 when stored.
            row.txt_Quantity.Text = "12";
            row.txt_Bonus.Text = "2";
            Pump(() => pos.txt_TAmount.Text == "120.00");
            Enter(pos.txt_AccountString, "Sami");
            Pump(() => pos.lbl_AccId.Text == "1201");
            Assert.True(Run(pos.PerformSave()));
            long id = pos.invoice.InvoiceId;
            // Quantity is 12 + 2 = 14 stored negative, Col2 keeps the 2 free pieces, and the price
            // is 120 × 2 / 14 = 17.142…, which rounds to 17.14.
            Assert.Equal("-14 2 17.14", DbFixture.Sql($"SELECT CONCAT(ROUND(Quantity), ' ', ROUND(Col2), ' ', ROUND(Price, 2)) FROM invoicesdet WHERE theInvoiceId = {id};"));

            // Read back from the database as an opened invoice is, the line shows what was entered.
            Run(GARDETIA.Jalmetro2024.Global24.LoadGetData.GetData(pos, id.ToString()));
            Run(pos.ItemVScroll.ReLoadData(pos.order));
            // The conversion is reversed: 17.14 × 14 / 2 ≈ 120, over 12 paid pieces, gives 10.00
            // again.
            Assert.Equal("12 2 10.00", $"{row.txt_Quantity.Text} {row.txt_Bonus.Text} {double.Parse(row.txt_PriceVal.Text):0.00}");
        }
    }
}
