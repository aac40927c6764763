/*
 * Builds the accounting entry, a Money header plus its MoneyDet lines, in place on form.money for
 * a point-of-sale invoice form. PutMoneyData fills the header and clears the detail list. It then
 * seeds two lines with the invoice total converted by the currency rate and adds separate discount
 * and tax lines. Finally it hands off by operation type to Buy, ReturnSell, SellOrMachine or
 * ReturnBuy, which set account ids, type codes and adjusted amounts and append the lines.
 * InvoiceCloseFun.IsInvoiceClosed decides between posting to store, income and cost accounts or to
 * plain sell, buy and return accounts.
 */
using System;
using System.Threading.Tasks;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Jalmetro2024.Helper24.Helpers
{
    internal class MoneyHelper
    {
        /// <summary>
        /// Returns true on success. On any exception it sets ErrorLogOption and logs the message
        /// and stack trace. It then returns false only when ProcessType is Add, and true for any
        /// other process type. A userid of 0 means the current user.
        /// </summary>
        public static async Task<bool> PutMoneyData(POSFORM form, int userid = 0)
        {
            try
            {
                StaticVars.LogStage(form, "Start", "PutMoneyData");

                // Guard clauses
                if (form?.invoice == null)
                    throw new ArgumentNullException("invoice", "Invoice cannot be null");

                // Both guards throw into the catch below instead of failing later inside the
                // helpers.
                var money = form.money ?? throw new ArgumentNullException("money");

                #region SetupMoneyHeader
                SetupMoneyHeader(form, money, userid);
                #endregion

                #region InitializeMoneyDetails
                // mydet1 and mydet2 are used by every handler; mydet3 and mydet4 are appended only
                // by ReturnSell and SellOrMachine on closed invoices.
                MoneyDet mydet1 = new MoneyDet();
                MoneyDet mydet2 = new MoneyDet();
                MoneyDet mydet3 = new MoneyDet();
                MoneyDet mydet4 = new MoneyDet();
                // The dofaa lines carry only their type tag here. Handlers append them as a pair,
                // and only when StaticVars.allowInOut is false and the dofaaAcc amount is nonzero.
                MoneyDet dofaaAccDet = new MoneyDet() { MoneyDetType = "dofaaAcc" };
                MoneyDet dofaaBoxDet = new MoneyDet() { MoneyDetType = "dofaaBox" };

                SetInvoiceIdForDetails(form.invoice.InvoiceId, mydet1, mydet2, mydet3, mydet4, dofaaAccDet, dofaaBoxDet);
                #endregion

                #region SetupMoneyAmounts
                // Example: a displayed total of "100" at CurrVal 1.5 gives 150. double.Parse
                // follows the current culture, and a blank or non-numeric total throws into the
                // catch.
                double totAmount = double.Parse(form.txt_TAmount.Text) * form.Crr.CurrVal;

                // mydet1 starts as a debit and mydet2 as a credit of the same total. Each handler
                // keeps, adjusts or overwrites these by operation and closed state.
                mydet1.MoneyPos = totAmount;
                mydet2.MoneyNeg = totAmount;
                #endregion

                #region AddTaxAndDiscountDetails
                // This must follow SetupMoneyHeader, whose Clear would otherwise drop these lines.
                // They end up ahead of the handler lines in the list.
                AddTaxAndDiscountDetails(form, money);
                #endregion

                #region ProcessOperationSpecificLogic
                // An opType outside these five cases gets only the discount and tax lines and
                // leaves MoneyType unchanged.
                switch (form.opType)
                {
                    case Jalmetro2024.Global24.OpType.Buy: Buy(form, money, mydet1, mydet2, dofaaAccDet, dofaaBoxDet); break;
                    case Jalmetro2024.Global24.OpType.ReturnSell: ReturnSell(form, money, mydet1, mydet2, mydet3, mydet4, dofaaAccDet, dofaaBoxDet); break;
                    case Jalmetro2024.Global24.OpType.Sell:
                    case Jalmetro2024.Global24.OpType.Machine: SellOrMachine(form, money, mydet1, mydet2, mydet3, mydet4, dofaaAccDet, dofaaBoxDet); break;
                    case Jalmetro2024.Global24.OpType.ReturnBuy: ReturnBuy(form, money, mydet1, mydet2, dofaaAccDet, dofaaBoxDet); break;
                }
                #endregion

                StaticVars.LogStage(form, "End", "PutMoneyData");
                return true;
            }
            catch (Exception ex)
            {
                StaticVars.ErrorLogOption = true;
                StaticVars.LogStage(form, "End", $"{"PutMoneyData"}\n{ex.Message}\n{ex.StackTrace}");
                return !(form.ProcessType == ProcessType.Add);
            }
        }

        /// <summary>
        /// The project id is parsed only when the label is not blank; a non-numeric label throws
        /// FormatException. Clearing MoneyDetailList makes a repeated call on the same form rebuild
        /// the entry instead of appending a second copy of every line.
        /// </summary>
        private static void SetupMoneyHeader(POSFORM form, Money money, int userid)
        {
            money.MoneyUserId= (userid == 0 ? UserParameter.CurrentUser.UserId : userid);
            if (!string.IsNullOrWhiteSpace(form.lbl_Project.Text))
                money.MoneyPrjId = long.Parse(form.lbl_Project.Text);
            money.MoneyDate = form.txt_Date.Value;
            money.MoneyInsertDate = DateTime.Now;
            money.MoneyNotes1 = form.txt_Note.Text;
            money.MoneyDetailList.Clear();
        }

        private static void SetInvoiceIdForDetails(long invoiceId, params MoneyDet[] details)
        {
            foreach (var detail in details)
                detail.invoiceId = invoiceId;
        }

        /// <summary>
        /// For Sell, ReturnBuy and Machine the discount is a debit (MoneyPos) and the tax a credit
        /// (MoneyNeg); for Buy, ReturnSell and any other type the sides swap. A zero amount adds no
        /// line. Rounding to 2 decimals happens before multiplying by CurrVal, so 3.456 at 1.5
        /// gives 3.46 × 1.5 = 5.19, and the converted value is not itself rounded.
        /// </summary>
        private static void AddTaxAndDiscountDetails(POSFORM form, Money money)
        {
            if (form.discountValue != 0)
            {
                double posValue = 0, negValue = 0;
                if (form.opType == Jalmetro2024.Global24.OpType.Sell || form.opType == Jalmetro2024.Global24.OpType.ReturnBuy || form.opType == Jalmetro2024.Global24.OpType.Machine) 
                    posValue = form.discountValue;
                else 
                    negValue = form.discountValue;
                money.MoneyDetailList.Add(new MoneyDet() { MoneyDetType = "6", theAccountId = form.lbl_AccDisc.Text, invoiceId = form.invoice.InvoiceId, MoneyPos = Math.Round(posValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal, MoneyNeg =  Math.Round(negValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal});
            }

            if (form.taxValue != 0)
            {
                double posValue = 0, negValue = 0;
                if (form.opType == Jalmetro2024.Global24.OpType.Sell || form.opType == Jalmetro2024.Global24.OpType.ReturnBuy || form.opType == Jalmetro2024.Global24.OpType.Machine) 
                    negValue = form.taxValue;
                else
                    posValue = form.taxValue;
                money.MoneyDetailList.Add(new MoneyDet() { MoneyDetType = "5", theAccountId = form.lbl_AccTax.Text, invoiceId = form.invoice.InvoiceId, MoneyPos = Math.Round(posValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal, MoneyNeg = Math.Round(negValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal });
            }
        }

        /// <summary>
        /// mydet2 credits the lbl_AccId account with the total. mydet1 debits the store account
        /// when closed, else the buy account, with the total plus discount minus tax. Example at
        /// CurrVal 1.5, total 100, discount 10, tax 4: mydet1 = 150 + 6 × 1.5 = 159. Adding the tax
        /// debit 6 gives 165, which equals the credit 150 plus the discount credit 15, so the entry
        /// balances.
        /// </summary>
        private static void Buy(POSFORM form, Money money, MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet)
        {
            money.MoneyType = Enums.MoneyType.Invoice_B.ToString();
            moneydet2.theAccountId = form.lbl_AccId.Text;
            moneydet2.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet2);
            moneydet1.MoneyDetType = "2";
            moneydet1.MoneyPos += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;

            if (InvoiceCloseFun.IsInvoiceClosed(form))
                moneydet1.theAccountId = form.lbl_StoreAccId.Text;
            else
                moneydet1.theAccountId = form.lbl_BuyAccId.Text;

            money.MoneyDetailList.Add(moneydet1);

            if (!StaticVars.allowInOut && dofaaAccDet.MoneyPos != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

        /// <summary>
        /// mydet2 credits the lbl_AccId account with the total. mydet1 then receives its debit from
        /// one of the two branches below.
        /// </summary>
        private static void ReturnSell(POSFORM form, Money money, MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet moneydet3, MoneyDet moneydet4, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet)
        {
            money.MoneyType = Enums.MoneyType.Invoice_RS.ToString();
            moneydet2.theAccountId = form.lbl_AccId.Text;
            moneydet2.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet2);
            moneydet1.MoneyDetType = "2";
            moneydet1.MoneyPos += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;

            bool inventoryEnabled = InvoiceCloseFun.IsInvoiceClosed(form);
            if (inventoryEnabled)
            {
                moneydet1.theAccountId = form.lbl_StoreAccId.Text;
                // When closed, the store is debited at cost, and mydet4 below credits cost of
                // goods with the same totalCost amount.
                moneydet1.MoneyPos = form.totalCost * form.Crr.CurrVal;
            }
            else
            {
                moneydet1.theAccountId = form.lbl_RSellAccId.Text;
                // Without inventory, the returns account takes the customer amount plus the
                // discount/tax adjustment, as above.
                moneydet1.MoneyPos = moneydet2.MoneyNeg;
                moneydet1.MoneyPos += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;
            }
            money.MoneyDetailList.Add(moneydet1);

            // mydet3 debits sales income with total plus discount minus tax. With cost C, the
            // debits C + 159 + tax 6 equal the credits 150 + C + discount 15 in the earlier
            // example.
            if (inventoryEnabled)
            {
                moneydet3.theAccountId = form.lbl_SellIncomeAcc.Text;
                moneydet3.MoneyPos = double.Parse(form.txt_TAmount.Text) * form.Crr.CurrVal;
                moneydet3.MoneyDetType = "3";
                moneydet3.MoneyPos += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;
                money.MoneyDetailList.Add(moneydet3);
                moneydet4.theAccountId = form.lbl_CostBuyId.Text;
                moneydet4.MoneyNeg = form.totalCost * form.Crr.CurrVal;
                moneydet4.MoneyDetType = "4";
                money.MoneyDetailList.Add(moneydet4);
            }
            if (!StaticVars.allowInOut && dofaaAccDet.MoneyPos != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

        /// <summary>
        /// mydet1 debits the lbl_AccId account with the total. Closed invoices credit the store at
        /// totalCost on mydet2 and add an income credit and a cost debit. Otherwise mydet2 credits
        /// the sell account with 150 + 9 = 159, and with the tax credit 6 this matches the debits
        /// 150 + discount 15.
        /// </summary>
        private static void SellOrMachine(POSFORM form, Money money, MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet moneydet3, MoneyDet moneydet4, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet)
        {
            bool inventoryEnabled = InvoiceCloseFun.IsInvoiceClosed(form);
            money.MoneyType = form.opType == Jalmetro2024.Global24.OpType.Sell ? Enums.MoneyType.Invoice_S.ToString() : Enums.MoneyType.Invoice_M.ToString(); ;
            moneydet1.theAccountId = form.lbl_AccId.Text;
            moneydet1.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet1);

            if (inventoryEnabled)
            {
                moneydet2.theAccountId = form.lbl_StoreAccId.Text;
                moneydet2.MoneyNeg = form.totalCost * form.Crr.CurrVal;
            }
            else
            {
                moneydet2.theAccountId = form.lbl_SellAccId.Text;
                moneydet2.MoneyNeg = moneydet1.MoneyPos;
                moneydet2.MoneyNeg += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;
            }
            moneydet2.MoneyDetType = "2";
            money.MoneyDetailList.Add(moneydet2);

            // Non-closed invoices stop here, so the income and cost lines and the dofaa pair below
            // are reached only on closed invoices.
            if (!inventoryEnabled) return;

            moneydet3.theAccountId = form.lbl_SellIncomeAcc.Text;
            moneydet3.MoneyNeg = double.Parse(form.txt_TAmount.Text) * form.Crr.CurrVal;
            moneydet3.MoneyDetType = "3";
            moneydet3.MoneyNeg += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;
            money.MoneyDetailList.Add(moneydet3);
            moneydet4.theAccountId = form.lbl_CostBuyId.Text;
            moneydet4.MoneyPos = form.totalCost * form.Crr.CurrVal;
            moneydet4.MoneyDetType = "4";
            money.MoneyDetailList.Add(moneydet4);

            if (!StaticVars.allowInOut && dofaaAccDet.MoneyNeg != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }

        /// <summary>
        /// mydet1 debits the lbl_AccId account with the total. mydet2 credits the store (closed) or
        /// the return-buy account with the total plus discount minus tax. No income or cost lines
        /// are added either way.
        /// </summary>
        private static void ReturnBuy(POSFORM form, Money money, MoneyDet moneydet1, MoneyDet moneydet2, MoneyDet dofaaAccDet, MoneyDet dofaaBoxDet)
        {
            bool inventoryEnabled = InvoiceCloseFun.IsInvoiceClosed(form);
            money.MoneyType = Enums.MoneyType.Invoice_RB.ToString();
            moneydet1.theAccountId = form.lbl_AccId.Text;
            moneydet1.MoneyDetType = "1";
            money.MoneyDetailList.Add(moneydet1);

            if (inventoryEnabled)
                moneydet2.theAccountId = form.lbl_StoreAccId.Text;
            else
                moneydet2.theAccountId = form.lbl_RBuyAccId.Text;
            // Adds discount minus tax so the entry balances against the separate lines from
            // AddTaxAndDiscountDetails.
            moneydet2.MoneyNeg = moneydet1.MoneyPos;
            moneydet2.MoneyNeg += Math.Round(form.discountValue - form.taxValue, 2, MidpointRounding.AwayFromZero) * form.Crr.CurrVal;
            moneydet2.MoneyDetType = "2";
            money.MoneyDetailList.Add(moneydet2);

            if (!StaticVars.allowInOut && dofaaAccDet.MoneyNeg != 0)
            {
                money.MoneyDetailList.Add(dofaaAccDet);
                money.MoneyDetailList.Add(dofaaBoxDet);
            }
        }
    }
}
