/*
 * Turns an invoice into a balanced journal entry. PutMoneyData resets the Money header, adds the
 * discount and tax lines, finds the store, then hands off by invoice type to Buy, ReturnSell,
 * SellOrMachine or ReturnBuy, which each add the remaining lines. Line types are strings: "1" is
 * the invoice's account, "2" the store or type account, "3" and "4" the DefSellBox and DefBuyBox
 * accounts, "5" tax and "6" discount. InvoiceClosed.ISClosed decides between the store account and
 * the type's account. cmd1 is passed to every lookup, so they all run on the caller's command.
 */
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;

namespace CydeLio.Classes.Helper
{
    internal class MoneyHelper24
    { 
        /// <summary>
        /// totalCost is read only for ReturnSell, Sell and Machine invoices that are closed. A
        /// userid of 0 means the current user. An invoiceType that matches no case leaves only the
        /// header and the tax and discount lines, with MoneyType unchanged.
        /// </summary>
        public static void PutMoneyData( Money money, Invoices invoice, double totalCost = 0, double TaxVal = 0, double DiscVal = 0, string DisAcc = "", string TaxAcc = "", int userid = 0 ,MySqlCommand cmd1 = null)
        {
            // Every failure, including the argument checks below and a null store, is passed on
            // to the caller.
            try
            {
                // Validate input parameters
                if (invoice == null)
                {
                    throw new ArgumentNullException(nameof(invoice), "Invoice cannot be null");
                }

                if (money == null)
                {
                    throw new ArgumentNullException(nameof(money));
                }

                // Configure money header
                SetupMoneyHeader(money, invoice, userid);

                // Initialize money detail objects
                MoneyDet moneydet1 = new MoneyDet();
                MoneyDet moneydet2 = new MoneyDet();
                MoneyDet moneydet3 = new MoneyDet();
                MoneyDet moneydet4 = new MoneyDet();
                // The dofaa pair gets only its type here, and the type methods add both lines
                // together or neither.
                MoneyDet dofaaAccDet = new MoneyDet { MoneyDetType = "dofaaAcc" };
                MoneyDet dofaaBoxDet = new MoneyDet { MoneyDetType = "dofaaBox" };

                // Set invoice ID on all details
                SetInvoiceIdForDetails(invoice.InvoiceId, moneydet1, moneydet2, moneydet3, moneydet4, dofaaAccDet, dofaaBoxDet);

                // Total value of the invoice
                double totval = invoice.totValue;
                // Both sides start at the invoice total. Each type method uses one of them as the
                // counterparty line and either adjusts the other by discount minus tax or replaces
                // it.
                moneydet1.MoneyPos = totval;
                moneydet2.MoneyNeg = totval;

                // Add tax and discount details
                AddTaxAndDiscountDetails(money, invoice, TaxVal, DiscVal, DisAcc, TaxAcc);

                // Get store information
                Stores store = null;
                // The store comes from the first detail line. With no lines, the user's DefStore
                // is parsed with long.Parse, which throws when the text isn't a number.
                if (invoice.InvoiceDetailList.Count != 0)
                {
                    store = Stores.retreiveStore(invoice.InvoiceDetailList[0].StoreId,cmd1);
                }
                else
                {
                    store = Stores.retreiveStore(long.Parse(UserParameter.CurrentUser.DefStore), cmd1);
                }


                // Get account IDs
                string  DefSellBox  =   UserParameter.CurrentUser.DefSellBox;
                string  DefBuyBox  =   UserParameter.CurrentUser.DefBuyBox;
                
                


                // Process based on invoice type
                switch (invoice.invoiceType)
                {
                    case "Buy":
                        Buy(money, invoice, moneydet1, moneydet2, dofaaAccDet, dofaaBoxDet,
                            TaxVal, DiscVal, store.FDefAccount, store.DefAccount, cmd1);
                        break;

                    case "ReturnSell":
                        ReturnSell(money, invoice, moneydet1, moneydet2, moneydet3, moneydet4,
                            dofaaAccDet, dofaaBoxDet, totalCost, TaxVal, DiscVal, store.FDefAccount, store.RSDefAccount, DefSellBox, DefBuyBox
                            ,cmd1);
                        break;

                    case "Machine":
                    case "Sell":
                        SellOrMachine(money, invoice, moneydet1, moneydet2, moneydet3, moneydet4,
                            dofaaAccDet, dofaaBoxDet, totalCost, TaxVal, DiscVal,
                            store.FDefAccount, store.SDefAccount, DefSellBox, DefBuyBox,cmd1);

                        break;

                    case "ReturnBuy":
                        ReturnBuy(money, invoice, moneydet1, moneydet2, dofaaAccDet, dofaaBoxDet
                            , store.FDefAccount, store.RBDefAccount,cmd1);
                        
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        
        /// <summary>
        /// Clearing the detail list makes a reused Money start empty. This matters because
        /// ReturnBuy sums whatever tax and discount lines it finds in the list.
        /// </summary>
        private static void SetupMoneyHeader(Money money, Invoices invoice, int userid)
        {
            money.MoneyUserId = (userid == 0) ? UserParameter.CurrentUser.UserId : userid;
            money.MoneyPrjId = invoice.theProjectId;
            money.MoneyDate = invoice.InvoiceDate;
            money.MoneyInsertDate = DateTime.Now;
            money.MoneyNotes1 = invoice.InvoiceNote;
            money.MoneyDetailList.Clear();
        }

        private static void SetInvoiceIdForDetails(long invoiceId, params MoneyDet[] details)
        {
            foreach (var detail in details)
            {
                detail.invoiceId = invoiceId;
            }
        }

        /// <summary>
        /// Sell, ReturnBuy and Machine put the discount on the debit side and the tax on the credit
        /// side, while the other types do the reverse. A zero value adds no line. Amounts are
        /// rounded to two places away from zero, so 0.125 becomes 0.13. The discount account falls
        /// back to DefDiscountInBox when DisAcc is "" or "0", but the tax account has no fallback.
        /// </summary>
        private static void AddTaxAndDiscountDetails(Money money, Invoices invoice, double TaxVal, double DiscVal, string DisAcc, string TaxAcc)
        {
            if (DiscVal != 0)
            {
                double debitAmount = 0;
                double creditAmount = 0;

                if (invoice.invoiceType == Enums.OpType.Sell.ToString() ||
                    invoice.invoiceType == Enums.OpType.ReturnBuy.ToString() ||
                    invoice.invoiceType == Enums.OpType.Machine.ToString())
                {
                    debitAmount = DiscVal;
                }
                else
                {
                    creditAmount = DiscVal;
                }

                money.MoneyDetailList.Add(new MoneyDet
                {
                    MoneyDetType = "6",
                    theAccountId = (DisAcc == "" || DisAcc == "0") ? UserParameter.CurrentUser.DefDiscountInBox : DisAcc,
                    invoiceId = invoice.InvoiceId,
                    MoneyPos = Math.Round(debitAmount, 2, MidpointRounding.AwayFromZero),
                    MoneyNeg = Math.Round(creditAmount, 2, MidpointRounding.AwayFromZero)
                });
            }

            if (TaxVal != 0)
            {
                double debitAmount = 0;
                double creditAmount = 0;

                if (invoice.invoiceType == Enums.OpType.Sell.ToString() ||
                    invoice.invoiceType == Enums.OpType.ReturnBuy.ToString() ||
                    invoice.invoiceType == Enums.OpType.Machine.ToString())
                {
                    creditAmount = TaxVal;
                }
                else
                {
                    debitAmount = TaxVal;
                }

                money.MoneyDetailList.Add(new MoneyDet
                {
                    MoneyDetType = "5",
                    theAccountId = TaxAcc,
                    invoiceId = invoice.InvoiceId,
                    MoneyPos = Math.Round(debitAmount, 2, MidpointRounding.AwayFromZero),
                    MoneyNeg = Math.Round(creditAmount, 2, MidpointRounding.AwayFromZero)
                });
            }
        }

        private static void Buy(Money money, Invoices invoice, MoneyDet moneydet1, MoneyDet moneydet2,
            MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet, double TaxVal, double DiscVal
            ,string StoreAccId,string BuyAccId, MySqlCommand cmd1)
        {
            money.MoneyType = Enums.MoneyType.Invoice_B.ToString();

            moneydet2.theAccountId = invoice.theAccountId;
            moneydet2.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet2);

            moneydet1.MoneyDetType = "2";
            moneydet1.MoneyPos += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);

            if (InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(),cmd1))
            {
                moneydet1.theAccountId = StoreAccId;
            }
            else
            {
                moneydet1.theAccountId = BuyAccId;

            }
            money.MoneyDetailList.Add(moneydet1);

            // Buy and ReturnSell test the debit side of the dofaa account line, while Sell,
            // Machine and ReturnBuy test the credit side.
            if (dofaaAccDet.MoneyPos != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }
        
        /// <summary>
        /// This mirrors a sale: the customer line "1" is credited the total, the discount is
        /// credited and the tax debited. With a total of 100, a discount of 10 and tax of 15, an
        /// open return debits RSellAccId 100 + 10 - 15 = 95, so each side comes to 110.
        /// </summary>
        private static void ReturnSell(Money money, Invoices invoice, MoneyDet moneydet1, MoneyDet moneydet2,
            MoneyDet moneydet3, MoneyDet moneydet4, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet,
            double totalCost, double TaxVal, double DiscVal, string StoreAccId, string RSellAccId, string SellIncomeAcc, string CostBuyAcc,
            MySqlCommand cmd1 )
        {
            money.MoneyType = Enums.MoneyType.Invoice_RS.ToString();

            moneydet2.theAccountId = invoice.theAccountId;
            moneydet2.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet2);

            moneydet1.MoneyDetType = "2";
            moneydet1.MoneyPos += Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);

            bool closed = InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(), cmd1);
            if (closed)
            {
                moneydet1.theAccountId = StoreAccId;
                // Closed returns restore stock at cost, and this replaces the adjusted total set
                // above. Open ones mirror the customer credit plus the discount/tax adjustment.
                moneydet1.MoneyPos = totalCost;
            }
            else
            {
                moneydet1.theAccountId = RSellAccId;
                moneydet1.MoneyPos = moneydet2.MoneyNeg + Math.Round(DiscVal - TaxVal, 2, MidpointRounding.AwayFromZero);
            }
            money.MoneyDetailList.Add(moneydet1);

            // Closed case with a cost of 60: the store is debited 60, the DefSellBox account 95
            // and the tax 15, against credits of 100 + 10 and 60 to the DefBuyBox account, so both
            // sides total 170.
            if (closed)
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

            if (dofaaAccDet.MoneyPos != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }
        
        

        /// <summary>
        /// Machine invoices are booked like sales except for MoneyType. With a total of 100, a
        /// discount of 10 and tax of 15, line "1" debits 100, the discount debits 10 and the tax
        /// credits 15. An open invoice then credits SellAccId 100 + 10 - 15 = 95, so each side is
        /// 110.
        /// </summary>
        private static void SellOrMachine(Money money, Invoices invoice, MoneyDet moneydet1, MoneyDet moneydet2,
            MoneyDet moneydet3, MoneyDet moneydet4, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet,
            double totalCost, double TaxVal, double DiscVal, string StoreAccId, string SellAccId, string SellIncomeAcc, string CostBuyAcc,
            MySqlCommand cmd1 )
        {
            bool closed = InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(),cmd1);

            money.MoneyType = invoice.invoiceType == Enums.OpType.Sell.ToString()
                ? Enums.MoneyType.Invoice_S.ToString()
                : Enums.MoneyType.Invoice_M.ToString();

            moneydet1.theAccountId = invoice.theAccountId;
            moneydet1.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet1);

            if (closed)
            {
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

            // Closed case with a cost of 60: the store is credited 60 and the DefBuyBox account
            // debited 60, and the DefSellBox account is credited 95. Debits of 100 + 10 + 60 then
            // equal credits of 15 + 60 + 95.
            if (closed)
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
            }

            if (dofaaAccDet.MoneyNeg != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

        /// <summary>
        /// ReturnBuy gets no TaxVal or DiscVal, so line "2" is built from the type "5" and "6"
        /// lines already in the list. With a total of 100, a discount debit of 10 and a tax credit
        /// of 15, the loop adds 10 - 15, which gives a credit of 95.
        /// </summary>
        private static void ReturnBuy(Money money, Invoices invoice, MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet
            ,string StoreAccId,string RBuyAccId, MySqlCommand cmd1 )
        {
                
            bool closed = InvoiceClosed.ISClosed(invoice.InvoiceId.ToString(), cmd1);

            money.MoneyType = Enums.MoneyType.Invoice_RB.ToString();

            moneydet1.theAccountId = invoice.theAccountId;
            moneydet1.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet1);

            if (closed)
            {
                moneydet2.theAccountId = StoreAccId;
            }
            else
            {
                moneydet2.theAccountId = RBuyAccId;
            }

            // The counter credit is the customer debit adjusted by the discount and tax lines
            // already posted, so the entry balances.
            moneydet2.MoneyNeg = moneydet1.MoneyPos;
            foreach (var det in money.MoneyDetailList)
            {
                if (det.MoneyDetType == "5" || det.MoneyDetType == "6")
                {
                    moneydet2.MoneyNeg += det.MoneyPos - det.MoneyNeg;
                }
            }
            moneydet2.MoneyDetType = "2";
            money.MoneyDetailList.Add(moneydet2);

            if (dofaaAccDet.MoneyNeg != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

    }
}
