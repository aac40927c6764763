/*
 * Turns a saved invoice into the money entry that records it: a header plus detail rows, each
 * holding an account and a positive or negative amount. PutMoneyData fills the header, adds
 * discount and tax rows and looks up the store whose default accounts apply. It then passes the
 * detail objects to the handler for the invoice type, which sets the entry type, picks accounts by
 * whether InvoiceClosed reports the invoice closed, and appends rows. Row types 1 to 6 mark the
 * invoice's account, the store or operation account, sell box, buy box, tax and discount.
 */
using System;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Data.Common;
using MySql.Data.Types;
using GARDETIA.Jalmetro2024;
using GARDETIA.Global;
using Control = System.Windows.Forms.Control;
using GARDETIA.Style;
using GARDETIA.Classes.Database;
using Global24 = GARDETIA.Jalmetro2024.Global24;
namespace GARDETIA.Classes.Helper
{
    internal class MoneyHelper24
    {
        /// <summary>
        /// Update The Money Table With Newly Created Invoice
        /// </summary>
        /// <param name="money"></param>
        /// <param name="invoice"></param>
        /// <param name="DiscVal"></param>
        /// <param name="DisAcc"></param>
        public static void PutMoneyData(Money money, Invoices invoice, double totalCost = 0, double TaxVal = 0, double DiscVal = 0, string DisAcc = "", string TaxAcc = "", int userid = 0, MySqlCommand cmd1 = null)
        {
            // Order matters: the header goes first because it clears the detail list, then the tax
            // and discount rows, then the type handler; exceptions reach the caller unchanged.
            try
            {
                // Null checks
                if (invoice == null)
                {
                    throw new ArgumentNullException(nameof(invoice), "Invoice cannot be null");
                }

                if (money == null)
                {
                    throw new ArgumentNullException(nameof(money));
                }

                // Setup money header
                SetupMoneyHeader(money, invoice, userid);

                // Create money detail objects
                var moneydet1 = new MoneyDet();
                var moneydet2 = new MoneyDet();
                var moneydet3 = new MoneyDet();
                var moneydet4 = new MoneyDet();
                var dofaaAccDet = new MoneyDet { MoneyDetType = "dofaaAcc" };
                var dofaaBoxDet = new MoneyDet { MoneyDetType = "dofaaBox" };

                // Set invoice ID for all details
                SetInvoiceIdForDetails(invoice.InvoiceId, moneydet1, moneydet2, moneydet3, moneydet4, dofaaAccDet, dofaaBoxDet);

                // Calculate values
                double totalValue = invoice.totValue;
                // moneydet1 starts with the invoice total on the positive side and moneydet2 with
                // it on the negative side; each handler decides which of them carries the
                // invoice's own account.
                moneydet1.MoneyPos = totalValue;
                moneydet2.MoneyNeg = totalValue;

                // Add tax and discount if applicable
                AddTaxAndDiscountDetails(money, invoice, TaxVal, DiscVal, DisAcc, TaxAcc);

                // Get store information
                Stores store = null;
                // The first invoice line's store supplies the default accounts; an invoice without
                // lines falls back to the user's default store, whose id must parse as a long or
                // this throws.
                if (invoice.InvoiceDetailList.Count != 0)
                {
                    store = Stores.retreiveStore(invoice.InvoiceDetailList[0].StoreId, cmd1);
                }
                else
                {
                    // Fallback to default store
                    store = Stores.retreiveStore(long.Parse(UserParameter.CurrentUser.DefStore), cmd1);
                }


                // The user's sell and buy box accounts become the income (type 3) and cost (type
                // 4) accounts for sell and return-sell entries.
                string SellBoxAccId = UserParameter.CurrentUser.DefSellBox;
                string BuyBoxAccId = UserParameter.CurrentUser.DefBuyBox;


                // Types are matched as exact strings; Machine shares the Sell path, and any other
                // type leaves only the header with the tax and discount rows.
                switch (invoice.invoiceType)
                {
                    //---------------------------------------------------------------------
                    case "Buy":
                        Buy(money, invoice, moneydet1, moneydet2, dofaaAccDet, dofaaBoxDet, TaxVal, DiscVal, store.FDefAccount, store.DefAccount, cmd1);
                        break;

                    //-----------------------------------------------------------------------
                    case "ReturnSell":
                        ReturnSell(money, invoice, moneydet1, moneydet2, moneydet3, moneydet4, dofaaAccDet, dofaaBoxDet, totalCost, TaxVal, DiscVal, store.FDefAccount, store.RSDefAccount, SellBoxAccId, BuyBoxAccId, cmd1);
                        break;

                    //-----------------------------------------------------------------------
                    //-----------------------------------------------------------------------
                    case "Machine":
                    case "Sell":
                        SellOrMachine(money, invoice, moneydet1, moneydet2, moneydet3, moneydet4, dofaaAccDet, dofaaBoxDet, totalCost, TaxVal, DiscVal, store.FDefAccount, store.SDefAccount, SellBoxAccId, BuyBoxAccId, cmd1);

                        break;

                    //------------------------------------------------------------------------
                    case "ReturnBuy":
                        ReturnBuy(money, invoice, moneydet1, moneydet2, dofaaAccDet, dofaaBoxDet, store.FDefAccount, store.RBDefAccount, cmd1);
                        // ReturnBuy gets its discount-minus-tax adjustment here, after its handler
                        // has built moneydet2; the other handlers apply it themselves. With total
                        // 100, discount 10 and tax 15, moneydet2 ends at 100 + (10 - 15) = 95
                        // negative. The positive side is 100 on moneydet1 plus the 10 discount
                        // row, and the negative side is 95 plus the 15 tax row, so both sides
                        // total 110.
                        moneydet2.MoneyNeg += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets up the basic money header information
        /// </summary>
        private static void SetupMoneyHeader(Money money, Invoices invoice, int userid)
        {
            // A userid of 0 means the current user.
            money.MoneyUserId = userid == 0
                ? UserParameter.CurrentUser.UserId
                : userid;
            money.MoneyPrjId = invoice.theProjectId;
            money.MoneyDate = invoice.InvoiceDate;
            money.MoneyInsertDate = DateTime.Now;
            money.MoneyNotes1 = invoice.InvoiceNote;
            // Clearing the list means rows from an earlier call on the same object do not remain;
            // this must happen before any row is added.
            money.MoneyDetailList.Clear();
        }

        /// <summary>
        /// Sets the invoice ID for all money detail objects
        /// </summary>
        private static void SetInvoiceIdForDetails(long invoiceId, params MoneyDet[] details)
        {
            foreach (var detail in details)
            {
                detail.invoiceId = invoiceId;
            }
        }

        /// <summary>
        /// Adds tax and discount details if they exist
        /// </summary>
        private static void AddTaxAndDiscountDetails(Money money, Invoices invoice, double TaxVal, double DiscVal, string DisAcc, string TaxAcc)
        {
            // Add discount if applicable
            if (DiscVal != 0)
            {
                // Sell, ReturnBuy and Machine put the discount on the positive side and other
                // types put it on the negative side; tax below takes the opposite side. A zero
                // discount or tax adds no row.
                double discPos = 0, discNeg = 0;
                if (invoice.invoiceType == Global24.OpType.Sell.ToString() ||
                    invoice.invoiceType == Global24.OpType.ReturnBuy.ToString() ||
                    invoice.invoiceType == Global24.OpType.Machine.ToString())
                {
                    discPos = DiscVal;
                }
                else
                {
                    discNeg = DiscVal;
                }

                // An empty or "0" discount account falls back to the user's default discount
                // account; amounts are rounded to 2 places away from zero, so 0.125 becomes 0.13.
                money.MoneyDetailList.Add(new MoneyDet
                {
                    MoneyDetType = "6",
                    theAccountId = DisAcc == "" || DisAcc == "0"
                        ? UserParameter.CurrentUser.DefDiscountInBox
                        : DisAcc,
                    invoiceId = invoice.InvoiceId,
                    MoneyPos = Math.Round(discPos, 2, MidpointRounding.AwayFromZero),
                    MoneyNeg = Math.Round(discNeg, 2, MidpointRounding.AwayFromZero)
                });
            }

            // Add tax if applicable
            if (TaxVal != 0)
            {
                double taxPos = 0, taxNeg = 0;
                if (invoice.invoiceType == Global24.OpType.Sell.ToString() ||
                    invoice.invoiceType == Global24.OpType.ReturnBuy.ToString() ||
                    invoice.invoiceType == Global24.OpType.Machine.ToString())
                {
                    taxNeg = TaxVal;
                }
                else
                {
                    taxPos = TaxVal;
                }

                // The tax row uses TaxAcc as given, with no fallback.
                money.MoneyDetailList.Add(new MoneyDet
                {
                    MoneyDetType = "5",
                    theAccountId = TaxAcc,
                    invoiceId = invoice.InvoiceId,
                    MoneyPos = Math.Round(taxPos, 2, MidpointRounding.AwayFromZero),
                    MoneyNeg = Math.Round(taxNeg, 2, MidpointRounding.AwayFromZero)
                });
            }
        }

        /// <summary>
        /// Handles Buy invoice type
        /// </summary>
        private static void Buy(Money money, Invoices invoice,
            MoneyDet moneydet1, MoneyDet moneydet2,
            MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet,
            double TaxVal, double DiscVal,
            string StoreAccId, string BuyAccId, MySqlCommand cmd1)
        {
            // Buy example with total 100, discount 10 and tax 15: the supplier row is 100 negative
            // and the store row is 100 + (10 - 15) = 95 positive. Adding the 10 negative discount
            // row and the 15 positive tax row, both sides total 110.
            money.MoneyType = Enums.MoneyType.Invoice_B.ToString();

            // Set up supplier/box account
            moneydet2.theAccountId = invoice.theAccountId;
            moneydet2.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet2);

            // Set up store/buy account
            moneydet1.MoneyDetType = "2";
            moneydet1.MoneyPos += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);

            // A closed invoice posts to the store's FDefAccount and an open one to its DefAccount.
            if (InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(), cmd1))
            {
                moneydet1.theAccountId = StoreAccId;
            }
            else
            {
                moneydet1.theAccountId = BuyAccId;
            }

            money.MoneyDetailList.Add(moneydet1);

            // Add custom accounts if needed
            if (dofaaAccDet.MoneyPos != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

        /// <summary>
        /// Handles ReturnSell invoice type
        /// </summary>
        private static void ReturnSell(Money money, Invoices invoice,
            MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet moneydet3, MoneyDet moneydet4,
            MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet,
            double totalCost, double TaxVal, double DiscVal,
            string StoreAccId, string RSellAccId, string SellIncomeAcc, string CostBuyAcc, MySqlCommand cmd1)
        {
            money.MoneyType = Enums.MoneyType.Invoice_RS.ToString();

            // Set up supplier/box account
            moneydet2.theAccountId = invoice.theAccountId;
            moneydet2.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet2);

            // Set up store/return sell account
            moneydet1.MoneyDetType = "2";
            moneydet1.MoneyPos += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);

            // On a closed invoice the store row takes totalCost, and an income row (type 3,
            // positive: total plus discount minus tax) and a cost row (type 4, negative:
            // totalCost) are added. On an open invoice the return-sell account takes the total
            // plus discount minus tax.
            bool isClosed = InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(), cmd1);
            if (isClosed)
            {
                moneydet1.theAccountId = StoreAccId;
                moneydet1.MoneyPos = totalCost;
            }
            else
            {
                moneydet1.theAccountId = RSellAccId;
                moneydet1.MoneyPos = moneydet2.MoneyNeg;
                moneydet1.MoneyPos += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);
            }

            money.MoneyDetailList.Add(moneydet1);

            // Add extra details if invoice is closed
            if (isClosed)
            {
                moneydet3.theAccountId = SellIncomeAcc;
                moneydet3.MoneyPos = invoice.totValue;
                moneydet3.MoneyDetType = "3";
                moneydet3.MoneyPos += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);
                money.MoneyDetailList.Add(moneydet3);

                moneydet4.theAccountId = CostBuyAcc;
                moneydet4.MoneyNeg = totalCost;
                moneydet4.MoneyDetType = "4";
                money.MoneyDetailList.Add(moneydet4);
            }

            // Add custom accounts if needed
            if (dofaaAccDet.MoneyPos != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

        /// <summary>
        /// Handles Sell and Machine invoice types
        /// </summary>
        private static void SellOrMachine(Money money, Invoices invoice,
            MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet moneydet3, MoneyDet moneydet4,
            MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet,
            double totalCost, double TaxVal, double DiscVal,
            string StoreAccId, string SellAccId, string SellIncomeAcc, string CostBuyAcc,
            MySqlCommand cmd1)
        {
            // Sell example with total 100, discount 10 and tax 15 on an open invoice: the customer
            // row is 100 positive and the sell account row is 100 + (10 - 15) = 95 negative.
            // Adding the 10 positive discount row and the 15 negative tax row, both sides total
            // 110.
            bool isClosed = InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(), cmd1);
            money.MoneyType = invoice.invoiceType == Global24.OpType.Sell.ToString()
                ? Enums.MoneyType.Invoice_S.ToString()
                : Enums.MoneyType.Invoice_M.ToString();

            // Set up customer/box account
            moneydet1.theAccountId = invoice.theAccountId;
            moneydet1.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet1);

            // Set up store/sell account
            if (isClosed)
            {
                // When closed, the store row takes totalCost, the sale moves to the income row (95
                // negative in the example), and the cost row mirrors totalCost on the positive
                // side.
                moneydet2.theAccountId = StoreAccId;
                moneydet2.MoneyNeg = totalCost;
            }
            else
            {
                moneydet2.theAccountId = SellAccId;
                moneydet2.MoneyNeg = moneydet1.MoneyPos;
                moneydet2.MoneyNeg += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);
            }

            moneydet2.MoneyDetType = "2";
            money.MoneyDetailList.Add(moneydet2);

            // Add extra details if invoice is closed
            if (isClosed)
            {
                moneydet3.theAccountId = SellIncomeAcc;
                moneydet3.MoneyNeg = invoice.totValue;
                moneydet3.MoneyDetType = "3";
                moneydet3.MoneyNeg += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);
                money.MoneyDetailList.Add(moneydet3);

                moneydet4.theAccountId = CostBuyAcc;
                moneydet4.MoneyPos = totalCost;
                moneydet4.MoneyDetType = "4";
                money.MoneyDetailList.Add(moneydet4);

                if (dofaaAccDet.MoneyNeg != 0)
                {
                    money.MoneyDetailList.Add(dofaaAccDet);
                    money.MoneyDetailList.Add(dofaaBoxDet);
                }
            }
        }

        /// <summary>
        /// Handles ReturnBuy invoice type
        /// </summary>
        private static void ReturnBuy(Money money, Invoices invoice,
            MoneyDet moneydet1, MoneyDet moneydet2,
            MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet,
            string StoreAccId, string RBuyAccId, MySqlCommand cmd1)
        {
            bool isClosed = InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(), cmd1);
            money.MoneyType = Enums.MoneyType.Invoice_RB.ToString();

            // Set up supplier/box account
            moneydet1.theAccountId = invoice.theAccountId;
            moneydet1.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet1);

            // Set up store/return buy account
            if (isClosed)
            {
                // Closed invoices use the store's FDefAccount and open ones its RBDefAccount.
                moneydet2.theAccountId = StoreAccId;
            }
            else
            {
                moneydet2.theAccountId = RBuyAccId;
            }
            // The return-buy row starts equal to the invoice total held on moneydet1; PutMoneyData
            // then adds the discount-minus-tax adjustment.
            moneydet2.MoneyNeg = moneydet1.MoneyPos;
            moneydet2.MoneyDetType = "2";
            money.MoneyDetailList.Add(moneydet2);

            // Add custom accounts if needed
            if (dofaaAccDet.MoneyNeg != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }
    }
}
