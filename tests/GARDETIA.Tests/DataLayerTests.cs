/*
 * Tests the data layer against MariaDB through a shared command, cmd1, after loading the settings
 * file and opening the connections. The tests write invoices, their lines and Invoice_S vouchers,
 * then read them back or build statement, commission and bank reports, POS buttons, options and
 * the printing queue, and check exact values. Most tests call DbFixture.Reload first so their
 * counts and single rows rest only on what they seed. The tests that skip Reload instead check
 * rows by the ids they just created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GARDETIA's data layer against MariaDB: an invoice and its money rows written and read back,
    /// the options, and the printing queue.
    /// </summary>
    [Collection("db")]
    public class DataLayerTests
    {
        /// <summary>Settings file → GlobalVars, then the program's four connections and options.</summary>
        static async Task Connect()
        {
            Assert.True(Functions.ReadConfigFiles());
            Assert.True(await MySQLClass.openConnection());
        }

        /// <summary>
        /// Saves a two-line sell invoice on cmd1 and then its balanced voucher: 19.5 debit on 1201
        /// and 19.5 credit on 4101, both linked by the invoice id set by insert. Line values are
        /// -2*5 = -10 and -1.5*6.333 = -9.4995, but totValue is given as 19.5 rather than computed.
        /// </summary>
        static Invoices SaveInvoice(string note)
        {
            var inv = new Invoices
            {
                InvoiceDate = new DateTime(2026, 3, 14, 10, 30, 0),
                GetDate = new DateTime(2026, 3, 14, 10, 30, 0),
                InvoiceNote = note,
                invoiceType = "Sell",
                theAccountId = "1201",
                totValue = 19.5,
            };
            inv.InvoiceDetailList.Add(new InvoicesDet { theItemId = "501", Quantity = -2, Price = 5, StoreId = 1 });
            inv.InvoiceDetailList.Add(new InvoicesDet { theItemId = "502", Quantity = -1.5, Price = 6.333, StoreId = 1, Color = "Red" });
            // insert must succeed and fill InvoiceId before the money rows can point at it.
            Assert.True(inv.insert(MySQLClass.cmd1));

            var money = new Money { MoneyType = "Invoice_S", MoneyString = note };
            money.MoneyDetailList.Add(new MoneyDet { theAccountId = "1201", MoneyPos = 19.5, invoiceId = inv.InvoiceId, MoneyDetString = note });
            money.MoneyDetailList.Add(new MoneyDet { theAccountId = "4101", MoneyNeg = 19.5, invoiceId = inv.InvoiceId, MoneyDetString = note });
            Assert.True(money.Insert(MySQLClass.cmd1));
            return inv;
        }

        [Fact]
        public async Task An_invoice_and_its_money_rows_read_back_the_same()
        {
            await Connect();
            var inv = SaveInvoice("two lines");

            // The read must return the same date, note, type, account and total, with the lines in
            // insert order.
            var back = Invoices.retreiveInvoice(inv.InvoiceId, MySQLClass.cmd1);
            Assert.Equal(inv.InvoiceDate, back.InvoiceDate);
            Assert.Equal("two lines", back.InvoiceNote);
            Assert.Equal("Sell", back.invoiceType);
            Assert.Equal("1201", back.theAccountId);
            Assert.Equal(19.5, back.totValue);
            // DetIds are numbered 1 and 2 in list order. Fractional quantities and prices such as
            // -1.5 and 6.333 must come back unchanged.
            Assert.Equal(new[] { 1, 2 }, back.InvoiceDetailList.Select(d => d.DetId));
            Assert.Equal(new[] { "501", "502" }, back.InvoiceDetailList.Select(d => d.theItemId));
            Assert.Equal(new[] { -2, -1.5 }, back.InvoiceDetailList.Select(d => d.Quantity));
            Assert.Equal(new[] { 5, 6.333 }, back.InvoiceDetailList.Select(d => d.Price));
            Assert.Equal("Red", back.InvoiceDetailList[1].Color);

            var money = Money.getMoneyFromInvoiceId(inv.InvoiceId, MySQLClass.cmd1);
            Assert.Equal("Invoice_S", money.MoneyType);
            Assert.Equal(new[] { "1201", "4101" }, money.MoneyDetailList.Select(d => d.theAccountId));
            // Each voucher line keeps the side it was written on, with 0 on the other side.
            Assert.Equal(new[] { 19.5, 0 }, money.MoneyDetailList.Select(d => d.MoneyPos));
            Assert.Equal(new[] { 0, 19.5 }, money.MoneyDetailList.Select(d => d.MoneyNeg));

            // A deleted voucher read back and saved again stays deleted.
            Assert.True(money.delete());
            // The voucher is removed with delete(), then read back by id and saved with Update.
            // isActive must still be 'N'.
            Assert.True(Money.retreiveMoney(money.MoneyId, MySQLClass.cmd1).Update(MySQLClass.cmd1));
            Assert.Equal("N", DbFixture.Sql($"SELECT isActive FROM money WHERE MoneyId = {money.MoneyId};"));
        }

        [Fact]
        public async Task Invoice_lines_keep_their_profiles_details_and_sizes()
        {
            DbFixture.Reload();
            await Connect();
            var inv = new Invoices { invoiceType = "Sell", theAccountId = "1201", totValue = 10 };
            // Sizes "4" and "40" are chosen so that one is a prefix of the other. Profiles are
            // named after them, P4 and P40.
            foreach (string size in new[] { "4", "40" })
            {
                var line = new InvoicesDet { theItemId = "601", Quantity = -1, Price = 5, StoreId = 1, Size = size };
                line.idetProfList.Add(new InvoicesDetProfiles { SubItemId = "P" + size, Quantity = 1 });
                inv.InvoiceDetailList.Add(line);
            }
            Assert.True(inv.insert(MySQLClass.cmd1));

            // Updating the first line leaves the second line's profile in place.
            var back = Invoices.retreiveInvoice(inv.InvoiceId, MySQLClass.cmd1);
            back.InvoiceDetailList[0].Price = 6;
            // Only the first line is repriced and saved. The profile query must still list both P4
            // and P40, ordered by line.
            back.InvoiceDetailList[0].update(MySQLClass.cmd1);
            Assert.Equal("P4 P40", DbFixture.Sql("SELECT GROUP_CONCAT(SubItemId ORDER BY theDetId SEPARATOR ' ') FROM invoicesdetprofiles;"));

            // The TTS list reads the lines of its invoices from invoicesdet.
            var listed = Assert.Single(Invoices.liAllInvoicesTTS("Sell"));
            Assert.Equal(new[] { "4", "40" }, listed.InvoiceDetailList.Select(d => d.Size));

            // Size 4 counts only its own line, not size 40.
            Assert.Equal(-1, new Items { ItemId = "601" }.getShoesCountWithout(0, 0, "", "4"));
        }

        [Fact]
        public async Task Account_statement_searches_and_merges_equal_lines_on_their_side()
        {
            DbFixture.Reload();
            await Connect();
            // Turns the accumulate option on and adds item 501, which both sell lines below use.
            DbFixture.Sql("REPLACE INTO systemoptions (OptionId, OptionDesc, OptionVal) VALUES ('Shoes-Accumlate-Report', '', 'Y');" +
                "INSERT INTO items (ItemId, ItemString, ItemType, ItemParent) VALUES ('501', 'Green Tea 100g', 'a_store', '');");
            var inv = new Invoices { InvoiceDate = new DateTime(2026, 3, 14), invoiceType = "Sell", theAccountId = "1201", totValue = 10 };
            // Two identical lines, quantity -1 at 5 each, that the statement must merge into one
            // row.
            inv.InvoiceDetailList.Add(new InvoicesDet { theItemId = "501", Quantity = -1, Price = 5, StoreId = 1 });
            inv.InvoiceDetailList.Add(new InvoicesDet { theItemId = "501", Quantity = -1, Price = 5, StoreId = 1 });
            Assert.True(inv.insert(MySQLClass.cmd1));
            var money = new Money { MoneyType = "Invoice_S", MoneyString = "Sale", MoneyDate = inv.InvoiceDate };
            money.MoneyDetailList.Add(new MoneyDet { theAccountId = "1201", MoneyPos = 10, invoiceId = inv.InvoiceId, MoneyDetType = "1" });
            Assert.True(money.Insert(MySQLClass.cmd1));

            var dt = new DataTable();
            for (int c = 0; c < 15; c++) dt.Columns.Add();
            Money.AddInvoicesToSimpleReport("1201", "2026-03-01", "2026-03-31", 0, 0, dt, "1", "1", "", false, "Sale");
            var row = dt.Rows.Cast<DataRow>().Single(r => r[0].ToString().StartsWith("Green Tea"));
            // Columns 2, 4 and 5 of the merged row must read quantity "2", debit "10.00" and
            // credit "-".
            Assert.Equal(new object[] { "2", "10.00", "-" }, new[] { row[2], row[4], row[5] });

            // Discounts of a voucher at rate 2 are shown in the report's currency: 10% of 45, and 4 / 2.
            foreach (string discount in new[] { "10%", "4" })
            {
                // Both vouchers use account 1202, so the second statement shows only their
                // discount rows. Each holds one line priced 90 with a voucher rate of 2.
                var disc = new Invoices { InvoiceDate = inv.InvoiceDate, invoiceType = "Sell", theAccountId = "1202", totValue = 90, DiscountId = 1, DiscountValue = discount };
                disc.InvoiceDetailList.Add(new InvoicesDet { theItemId = "501", Quantity = -1, Price = 90, StoreId = 1 });
                Assert.True(disc.insert(MySQLClass.cmd1));
                var m2 = new Money { MoneyType = "Invoice_S", MoneyString = "Sale", MoneyDate = inv.InvoiceDate, CurrVal = 2 };
                m2.MoneyDetailList.Add(new MoneyDet { theAccountId = "1202", MoneyPos = 90, invoiceId = disc.InvoiceId, MoneyDetType = "1" });
                Assert.True(m2.Insert(MySQLClass.cmd1));
            }
            // Clear drops the rows but keeps the 15 columns for the second report.
            dt.Clear();
            Money.AddInvoicesToSimpleReport("1202", "2026-03-01", "2026-03-31", 0, 0, dt, "1", "1", "", false, "Sale");
            Assert.Equal(new object[] { "5.00", "2.00" }, dt.Rows.Cast<DataRow>().Where(r => r[0].ToString().EndsWith(" - خصم")).Select(r => r[5]));
        }

        [Fact]
        public async Task Item_search_with_quantities_starts_at_the_first_match()
        {
            DbFixture.Reload();
            await Connect();
            // Two active items whose names both contain "Tea".
            DbFixture.Sql("INSERT INTO items (ItemId, ItemString, ItemType, IsActive) VALUES ('0501', 'Green Tea', 'a_store', 'Y'), ('0502', 'Black Tea', 'a_store', 'Y');");
            // Searching "Tea" with quantities included and serial search off must return both
            // items.
            Assert.Equal(2, Items.itemsSearcher("Tea", includeQuantity: true, DontSearchSerial: true).Rows.Count);
        }

        [Fact]
        public async Task Commission_statement_closes_with_the_balance_at_the_end_of_its_range()
        {
            DbFixture.Reload();
            await Connect();
            DbFixture.Sql("CREATE TABLE banks (BankId INT, BankString VARCHAR(100));");
            // Three receipts on account 1201: 100 before the March range, 30 inside it and 7 after
            // it.
            foreach (var (day, amount) in new[] { (new DateTime(2026, 2, 1), 100.0), (new DateTime(2026, 3, 10), 30.0), (new DateTime(2026, 4, 10), 7.0) })
            {
                var money = new Money { MoneyType = "MoneyIn", MoneyString = "Receipt", MoneyDate = day };
                money.MoneyDetailList.Add(new MoneyDet { theAccountId = "1201", MoneyPos = amount, MoneyDetType = "Cash" });
                Assert.True(money.Insert(MySQLClass.cmd1));
            }
            var dt = new DataTable();
            for (int c = 0; c < 10; c++) dt.Columns.Add();
            var dt1 = new DataTable();
            for (int c = 0; c < 3; c++) dt1.Columns.Add();
            Money.GetCommisssionDetails("1201", "2026-03-01", "2026-03-31", dt, dt1, "1", "1", "");
            // The last row's tenth column must end with the balance at the end of March, 100 + 30
            // = 130. The April 7 is left out.
            Assert.EndsWith(" 130.0", dt.Rows[dt.Rows.Count - 1][9].ToString());
        }

        [Fact]
        public async Task Bank_report_counts_positive_payments_as_incoming()
        {
            DbFixture.Reload();
            await Connect();
            // Puts account 1201 under parent 12, which is the parent the report is asked for.
            DbFixture.Sql("INSERT INTO accounts (AccountId, AccountString, ParentId, AccountType, DefPrc, IsActive) VALUES ('1201', 'Customer Sami', '12', 1, '1', 'Y');");
            SaveInvoice("paid");
            var dt = new DataTable();
            for (int c = 0; c < 10; c++) dt.Columns.Add();
            // The date range from 2000 to 2100 covers the fixed date of the saved invoice.
            double[] totals = new Money().BankReport("12", dt, "2000-01-01", "2100-01-01");
            // The 19.5 debit on 1201 must appear as the first and third totals, with 0 as the
            // second.
            Assert.Equal(new[] { 19.5, 0, 19.5 }, totals);
            // The first report row holds that amount as the text "19.5" in column 3.
            Assert.Equal("19.5", dt.Rows[0][3]);
        }

        [Fact]
        public async Task A_failed_button_layout_save_leaves_the_stored_buttons_as_they_were()
        {
            DbFixture.Reload();
            await Connect();
            // Two stored active buttons, Tea and Cola, in row 0.
            DbFixture.Sql("INSERT INTO posbuttons (`Text`, `Row`, `Col`, Action) VALUES ('Tea', 0, 0, 'SAVE'), ('Cola', 0, 1, 'OPEN');");
            var buttons = POSButtons.LoadButtons(MySQLClass.cmd1);
            buttons[0].Text = "Green tea";
            // Renames the first button and adds one with 301 characters of text, which must make
            // SaveAll return false.
            buttons.Add(new POSButtons { Text = new string('x', 301), Row = 1 });
            Assert.False(POSButtons.SaveAll(buttons, MySQLClass.cmd1));
            // After the failed save, the active buttons must still be Tea and Cola in Id order, so
            // the rename was not kept either.
            Assert.Equal("Tea Cola", DbFixture.Sql("SELECT GROUP_CONCAT(`Text` ORDER BY Id SEPARATOR ' ') FROM posbuttons WHERE IsActive = 1;"));
        }

        [Fact]
        public async Task SystemOptions_returns_the_stored_option()
        {
            await Connect();
            // Reads an option present in the loaded data.
            Assert.Equal("25", SystemOptions.GetVal("Item-Searcher-Width"));
            // An option written after the load is read from the table.
            DbFixture.Sql("REPLACE INTO systemoptions (OptionId, OptionDesc, OptionVal) VALUES ('Test-Option', '', 'stored value');");
            Assert.Equal("stored value", SystemOptions.GetVal("Test-Option"));
            // An unknown option must come back as an empty string.
            Assert.Equal("", SystemOptions.GetVal("No-Such-Option"));
        }

        [Fact]
        public async Task The_printing_queue_lists_the_invoices_not_printed()
        {
            await Connect();
            var waiting = SaveInvoice("waiting");
            var printed = SaveInvoice("printed");
            // Both invoices get a Saved status row, and only the second is then read back and
            // marked Printed.
            Assert.True(await new InvoiceStatus { InvoiceId = waiting.InvoiceId, InvStatus = Enums.InvoiceStatus.Saved }.Insert(MySQLClass.cmd1));
            var st = new InvoiceStatus { InvoiceId = printed.InvoiceId, InvStatus = Enums.InvoiceStatus.Saved };
            Assert.True(await st.Insert(MySQLClass.cmd1));
            st = await InvoiceStatus.RetrieveInvoiceStatus(printed.InvoiceId.ToString(), MySQLClass.cmd1);
            st.PrintStatus = Enums.PrintingStatus.Printed;
            Assert.True(await st.Update(MySQLClass.cmd1));

            DataTable queue = await Invoices.PrintingQueue();
            // The queue table carries the invoice id in its "#" column.
            var ids = queue.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["#"])).ToList();
            Assert.Contains(waiting.InvoiceId, ids);
            // The invoice marked Printed must not be in the queue, while the one still waiting
            // must be.
            Assert.DoesNotContain(printed.InvoiceId, ids);
        }
    }
}
