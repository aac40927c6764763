/*
 * Builds the accounting entry for an invoice by filling the detail lines of a Money voucher, and
 * runs report and export queries over the money, invoice and account tables. putMoneyData clears
 * the voucher's details and rebuilds them by invoice type and by the GlobalVars.STN and
 * GlobalVars.FIFO flags: a party line, a goods or revenue line, and optional tax, discount,
 * payment and cost lines. With STN set it then calls MoneyDetailListSTN_C_CONT, which moves
 * amounts from the last added line onto per-item-group accounts.
 * putMoneyData_TransferAndProduction wraps putMoneyData and relabels the voucher, and
 * putCostDetsData appends cost lines plus one balancing line. The query methods all reuse the
 * static MySQLClass.cmd1 and reset its text and parameters each time, so overlapping calls on that
 * command would overwrite each other.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;


namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Rebuilds money.MoneyDetailList from invoice, with amounts on MoneyPos for one side and
        /// MoneyNeg for the other. invoice.totValue is the invoice total. A nonzero dofaa is the
        /// paid amount and takes precedence over Paid, which books the whole total as paid.
        /// KeepDof3a reuses the voucher's existing payment pair. cmd1 is used here only for the
        /// stores-account lookup.
        /// </summary>
        public static void putMoneyData(Money money, Invoices invoice, MySqlCommand cmd1, double totalCost = 0, double taxValue = 0
                                        , double discountValue = 0, string discountAcc = "", string taxAcc = "", bool Paid = false,bool KeepDof3a=false,double dofaa=0)
        {
            string storesAccount = "";
            // The stores account comes from the first detail line's store only. An invoice with no
            // detail lines leaves it empty, and any branch below that falls back to it then gets
            // an empty account id.
            if (invoice.InvoiceDetailList.Count != 0)
            {
                storesAccount = Stores.FStoresAccount(invoice.InvoiceDetailList[0].StoreId.ToString(), cmd1);
                if (string.IsNullOrWhiteSpace(storesAccount))
                {
                    // FStoresAccount is tried first, and StoresAccount is used only when that
                    // result is blank.
                    storesAccount = Stores.StoresAccount(invoice.InvoiceDetailList[0].StoreId.ToString(), cmd1);
                }
            }

            money.MoneyUserId = UserParameter.CurrentUser.UserId;
            money.MoneyPrjId = invoice.theProjectId;
            money.MoneyDate = invoice.InvoiceDate;
            money.MoneyInsertDate = DateTime.Now;
            money.MoneyNotes1 = invoice.InvoiceNote;
            // هي السندات التي ارتبطت بقيود عن طريق فاتورة
            MoneyDet mdetDofaa = money.MoneyDetailList.FirstOrDefault(det => det.MoneyDetType.Equals("dofaaAcc"));
            MoneyDet mdetDofaaBox = money.MoneyDetailList.FirstOrDefault(det => det.MoneyDetType.Equals("dofaaBox"));

            // Every earlier detail line is dropped, so rebuilding the same voucher twice replaces
            // its lines instead of adding to them.
            money.MoneyDetailList.Clear();

            MoneyDet MDout = new MoneyDet();
            MoneyDet MDin = new MoneyDet();
            MoneyDet MDdebt = new MoneyDet();
            MoneyDet MDcapital = new MoneyDet();
            MoneyDet MDtaxrader = null;
            MoneyDet MDdiscrader = null;

            // Both old payment lines are reused only when KeepDof3a is set and both were found. If
            // neither dofaa nor Paid applies further down, the reused pair keeps its earlier
            // amounts, and that is how an existing payment survives a rebuild.
            if (!KeepDof3a||mdetDofaa == null|| mdetDofaaBox == null)
            {
                mdetDofaa = new MoneyDet();
                mdetDofaaBox = new MoneyDet();
                
            }
            // The tax and discount lines are not in this array, so they get their invoiceId one by
            // one where they are created.
            MoneyDet[] mdets = { MDout, MDin, MDdebt, MDcapital, mdetDofaa, mdetDofaaBox };
            foreach (var item in mdets)
            {
                item.invoiceId = invoice.InvoiceId;
            }
            // Both lines start at the invoice total. Which one becomes the party line depends on
            // the branch below. On the sale side MDin's MoneyNeg is later replaced by totalCost.
            MDout.MoneyPos = invoice.totValue;
            MDin.MoneyNeg = invoice.totValue;
            mdetDofaa.theAccountId = invoice.theAccountId;
            mdetDofaaBox.theAccountId = UserParameter.CurrentUser.DefMoneyBox;
            mdetDofaa.MoneyDetType = "dofaaAcc";
            mdetDofaaBox.MoneyDetType = "dofaaBox";
            if (discountValue != 0)
            {
                MDdiscrader = new MoneyDet();
                MDdiscrader.MoneyDetType = "6";
                // An empty or "0" discount account falls back to the current user's default
                // discount account.
                MDdiscrader.theAccountId = discountAcc == "" || discountAcc == "0" ? UserParameter.CurrentUser.DefDiscountInBox : discountAcc;
                MDdiscrader.invoiceId = invoice.InvoiceId;
                money.MoneyDetailList.Add(MDdiscrader);
            }
            if (taxValue != 0)
            {
                MDtaxrader = new MoneyDet();
                MDtaxrader.MoneyDetType = "5";
                // The tax account is used exactly as passed, with no default.
                MDtaxrader.theAccountId = taxAcc;
                MDtaxrader.invoiceId = invoice.InvoiceId;
                money.MoneyDetailList.Add(MDtaxrader);
            }

                // Buy and ReturnSell share one layout: the party line (MDin) sits on MoneyNeg, and
                // the goods line (MDout) sits on MoneyPos.
                if (invoice.invoiceType == "Buy" || invoice.invoiceType == "ReturnSell")
            {
                money.MoneyType = "Invoice_B";
                if (invoice.invoiceType == "ReturnSell")
                {
                    money.MoneyType = "Invoice_RS";
                }
                if (dofaa != 0)
                {
                    mdetDofaa.MoneyPos = dofaa;
                    mdetDofaaBox.MoneyNeg = dofaa;
                }
                else if (Paid)
                    {
                        mdetDofaa.MoneyPos = invoice.totValue;
                        mdetDofaaBox.MoneyNeg = invoice.totValue;
                    }
                MDin.theAccountId = invoice.theAccountId;
                MDin.MoneyDetType = "1";
                money.MoneyDetailList.Add(MDin);

                // When neither STN nor FIFO is set, no goods line is added. The entry then holds
                // only the party, tax, discount and payment lines.
                if (GlobalVars.STN)
                {
                    // The account is picked in this order: the invoice's outcomes account unless
                    // it is "0", then the stores account unless it is blank or "0", then the
                    // user's default buy account.
                    if (!invoice.theOutcomesAccID.Equals("0"))
                    {
                        MDout.theAccountId = invoice.theOutcomesAccID;
                    }
                    else if (!string.IsNullOrWhiteSpace(storesAccount) && storesAccount != "0")
                    {
                        MDout.theAccountId = storesAccount;
                    }
                    else
                    {
                        MDout.theAccountId = UserParameter.CurrentUser.DefBuyBox;
                    }
                    MDout.MoneyDetType = "2";
                    // Worked example: a total of 100, discount 10 and tax 15 gives 100 + round(10
                    // − 15) = 95 here. MoneyPos is then 95 + tax 15 = 110, and MoneyNeg is the
                    // party's 100 + discount 10 = 110.
                    MDout.MoneyPos += Math.Round(discountValue - taxValue, 2, MidpointRounding.AwayFromZero);
                    // MDout has to be the last line when MoneyDetailListSTN_C_CONT runs next,
                    // because that method clones and reduces the final entry of the list.
                    money.MoneyDetailList.Add(MDout);
                    // هنا البدء في اضافة سندات لكل حساب مواد على حدة
                    // نمر على اصناف الفاتورة ونقوم بالبحث عنها
                    MoneyDetailListSTN_C_CONT(money, invoice,true);
                }
                else if (GlobalVars.FIFO)
                {
                    MDout.theAccountId = storesAccount;
                    MDout.MoneyDetType = "2";
                    MDout.MoneyPos += Math.Round(discountValue - taxValue, 2, MidpointRounding.AwayFromZero);
                    money.MoneyDetailList.Add(MDout);
                }
                // The tax and discount amounts are set after the lines were added. The list holds
                // these same objects, so the amounts still appear in it.
                if (MDtaxrader != null)
                    MDtaxrader.MoneyPos = taxValue;
                if (MDdiscrader != null)
                    MDdiscrader.MoneyNeg = discountValue;
                // The payment pair is added only when it carries an amount. A pair kept through
                // KeepDof3a with a nonzero MoneyPos is added again here.
                if (mdetDofaa.MoneyPos != 0)
                {
                    money.MoneyDetailList.Add(mdetDofaa);
                    money.MoneyDetailList.Add(mdetDofaaBox);
                }

            }
            else
            {
                // Sell, Machine and every other type not handled above reach this branch. Anything
                // except Sell and Machine is labelled Invoice_RB.
                if (invoice.invoiceType == "Sell")
                {
                    money.MoneyType = "Invoice_S";
                }
                else if (invoice.invoiceType == "Machine")
                {
                    money.MoneyType = "Invoice_M";
                }
                else
                {
                    money.MoneyType = "Invoice_RB";
                }
                // These are the mirror of the buy side: the party's payment goes on MoneyNeg and
                // the money box goes on MoneyPos.
                if (dofaa != 0)
                {
                    mdetDofaa.MoneyNeg = dofaa;
                    mdetDofaaBox.MoneyPos = dofaa;
                }
                else if (Paid)
                    {
                        mdetDofaa.MoneyNeg = invoice.totValue;
                        mdetDofaaBox.MoneyPos = invoice.totValue;
                    }
                // The party line keeps MoneyPos = totValue, which was set before the branch split.
                MDout.theAccountId = invoice.theAccountId;
                MDout.MoneyDetType = "1";
                money.MoneyDetailList.Add(MDout);
                if (MDtaxrader != null)
                    MDtaxrader.MoneyNeg = taxValue;
                if (MDdiscrader != null)
                    MDdiscrader.MoneyPos = discountValue;
                // Under FIFO the cost pair is the stores line here, with MoneyNeg = totalCost, and
                // MDcapital below, with MoneyPos = totalCost. The two offset each other.
                if (GlobalVars.FIFO)
                {
                    MDin.theAccountId = storesAccount;
                    MDin.MoneyDetType = "2";
                    MDin.MoneyNeg = totalCost;
                    money.MoneyDetailList.Add(MDin);
                }
                // حساب من يشتري
                if (!invoice.theIncomesAccID.Equals("0"))
                {
                    MDdebt.theAccountId = invoice.theIncomesAccID;
                }
                else if (UserParameter.CurrentUser.DefSellBox.Equals("0"))
                {
                    // When the user's default sell account is "0", the stores account is used, and
                    // it may be empty.
                    MDdebt.theAccountId = storesAccount;
                }
                else
                {
                    MDdebt.theAccountId = UserParameter.CurrentUser.DefSellBox;
                }
                // Worked example: a total of 100, discount 10 and tax 15 gives 100 + 10 − 15 = 95
                // here. MoneyNeg is then 95 + tax 15 = 110, against MoneyPos of party 100 +
                // discount 10 = 110.
                MDdebt.MoneyNeg = invoice.totValue;
                MDdebt.MoneyDetType = "3";
                MDdebt.MoneyNeg += discountValue - taxValue;
                money.MoneyDetailList.Add(MDdebt);
                // MDdebt is the last line at this point, because MDin, when present, was added
                // before it. So this is the line split per item group.
                if (GlobalVars.STN)
                {
                    MoneyDetailListSTN_C_CONT(money, invoice,false);
                }
                // MDcapital's account is always chosen, but the line is added only under FIFO.
                if (!invoice.theOutcomesAccID.Equals("0"))
                {
                    MDcapital.theAccountId = invoice.theOutcomesAccID;
                }
                else if (UserParameter.CurrentUser.DefBuyBox.Equals("0"))
                {
                    MDcapital.theAccountId = storesAccount;
                }
                else
                {
                    MDcapital.theAccountId = UserParameter.CurrentUser.DefBuyBox;
                }
                if (GlobalVars.FIFO)
                {
                    MDcapital.MoneyPos = totalCost;
                    MDcapital.MoneyDetType = "4";
                    money.MoneyDetailList.Add(MDcapital);
                }

                // As on the buy side, the payment pair is added only when it has an amount. Here
                // the party side is checked through MoneyNeg.
                if (mdetDofaa.MoneyNeg != 0)
                {
                    money.MoneyDetailList.Add(mdetDofaa);
                    money.MoneyDetailList.Add(mdetDofaaBox);
                }
            }
        }

        /// <summary>
        /// Appends the given cost lines to money without clearing the list, so it is meant to run
        /// after putMoneyData. It closes them with one "C" line on CostsAccid whose MoneyPos is the
        /// sum of their MoneyNeg. Example: lines of 30 and 20 give a C line of 50. A null or empty
        /// list changes nothing.
        /// </summary>
        public static void putCostDetsData(Money money,Invoices invoice,List<MoneyDet> listmdets, string CostsAccid)
        {
            if (listmdets == null || listmdets.Count == 0)
                return;
            double totCostValue = 0;
            string storesAccount = "";
            if (invoice.InvoiceDetailList.Count != 0)
            {
                storesAccount = Stores.FStoresAccount(invoice.InvoiceDetailList[0].StoreId.ToString(), null);
                if (string.IsNullOrWhiteSpace(storesAccount))
                {
                    storesAccount = Stores.StoresAccount(invoice.InvoiceDetailList[0].StoreId.ToString(), null);
                }
            }
            // Each supplied line is stamped with the invoice id and added as the same object, not
            // a copy.
            for (int i = 0; i < listmdets.Count; i++)
            {
                listmdets[i].invoiceId = invoice.InvoiceId;
                totCostValue += listmdets[i].MoneyNeg;
                money.MoneyDetailList.Add(listmdets[i]);
            }
            MoneyDet MDcostsin = new MoneyDet();
            MDcostsin.theAccountId = CostsAccid;
            MDcostsin.MoneyDetType = "C";
            MDcostsin.MoneyPos = totCostValue;
            MDcostsin.invoiceId = invoice.InvoiceId;
            money.MoneyDetailList.Add(MDcostsin);
        }

        /// <summary>
        /// Splits the last line of money.MoneyDetailList into per-item-group accounts. The list
        /// must not be empty. For each invoice line whose item's ItemParent has an entry in
        /// ItemsMoneyAccounts, it clones that last line and gives the clone the group account for
        /// the invoice type and the amount |Price × Quantity|. That amount is then taken off the
        /// last line. Clones on the same account merge.
        /// </summary>
        private static void MoneyDetailListSTN_C_CONT(Money money,Invoices invoice, bool buy)
        {
            Dictionary<string, Items> Allitems = new Dictionary<string, Items>();
            Dictionary<string, ItemsMoneyAccounts> pAccs = ItemsMoneyAccounts.RetreiveItemMAccDic();
            string itemids = "";
            // Example: items A and B give "'A','B',". The trailing comma is cut below to give
            // "'A','B'". An invoice with no lines skips the lookup, leaves Allitems empty and adds
            // nothing.
            invoice.InvoiceDetailList.ForEach(it => itemids += "'" + it.theItemId + "',");
            if (!string.IsNullOrWhiteSpace(itemids))
            {
                itemids = itemids.Substring(0, itemids.Length - 1);
                Allitems = Items.retreiveInvItemDic(itemids,MySQLClass.cmd1);
            }
                // This object is captured once, so every reduction in the loop lands on the same
                // original line, even after clones are appended.
                MoneyDet last = money.MoneyDetailList[money.MoneyDetailList.Count - 1];
            string itemparent = "";
            // u counts only the matched invoice lines. It is appended to each clone's MoneyDetType
            // so that clones get distinct types.
            int u=0;
            for (int i = 0; i < invoice.InvoiceDetailList.Count; i++)
            {
                if (Allitems.ContainsKey(invoice.InvoiceDetailList[i].theItemId))
                {
                    itemparent = Allitems[invoice.InvoiceDetailList[i].theItemId].ItemParent;
                    if (pAccs.ContainsKey(itemparent))
                    {
                        u++;
                        ItemsMoneyAccounts iMAccount = pAccs[itemparent];
                        MoneyDet newMdet = (MoneyDet)last.Clone();
                        // The clone's DetId is reset to 0 so that it does not carry the id of the
                        // line it was copied from.
                        newMdet.DetId = 0;
                        if (buy)
                        {
                            // buy is true only for Buy and ReturnSell. A Buy whose party is the
                            // user's default capital account uses FDefAccount. Otherwise Buy uses
                            // BDefAccount and ReturnSell uses RSDefAccount.
                            if (invoice.invoiceType == "Buy" && invoice.theAccountId==UserParameter.CurrentUser.DefCapitalAcc)
                            {
                                newMdet.theAccountId = iMAccount.FDefAccount;

                            }
                            else
                            {
                                    newMdet.theAccountId = invoice.invoiceType == "Buy" ? iMAccount.BDefAccount : iMAccount.RSDefAccount;
                            }
                            // Abs keeps the amount positive even for a negative quantity. Example:
                            // price 12.5 × quantity 4 = 50, which takes a last line of 95 down to
                            // 45.
                            newMdet.MoneyPos = Math.Abs(invoice.InvoiceDetailList[i].Price * invoice.InvoiceDetailList[i].Quantity);
                            if (!string.IsNullOrWhiteSpace(newMdet.theAccountId))
                                last.MoneyPos -= newMdet.MoneyPos;
                        }
                        else
                        {
                            // ReturnBuy uses RBDefAccount. Sell, Machine and any other type use
                            // SDefAccount.
                            newMdet.theAccountId = invoice.invoiceType == "ReturnBuy" ? iMAccount.RBDefAccount : iMAccount.SDefAccount;
                            newMdet.MoneyDetType = newMdet.MoneyDetType + u.ToString();
                            newMdet.MoneyNeg = Math.Abs(invoice.InvoiceDetailList[i].Price * invoice.InvoiceDetailList[i].Quantity);

                            if (!string.IsNullOrWhiteSpace(newMdet.theAccountId))
                                last.MoneyNeg -= newMdet.MoneyNeg;
                        }
                        newMdet.MoneyDetType = newMdet.MoneyDetType+u.ToString();
                        // A line whose group has no account for this invoice type is dropped. Its
                        // amount stays on the last line, so the entry still balances.
                        if (!string.IsNullOrWhiteSpace(newMdet.theAccountId))
                        {
                            // The amount is merged into the latest line with the same account,
                            // which may be a tax, party or earlier clone line. If that line is the
                            // last line itself, the amount taken off it is added straight back.
                            if (money.MoneyDetailList.LastOrDefault(it => it.theAccountId == newMdet.theAccountId) != null)
                            {
                                if (buy)
                                {
                            money.MoneyDetailList.LastOrDefault(it => it.theAccountId == newMdet.theAccountId).MoneyPos += newMdet.MoneyPos;
                                }
                                else
                                {
                                    money.MoneyDetailList.LastOrDefault(it => it.theAccountId == newMdet.theAccountId).MoneyNeg += newMdet.MoneyNeg;
                                }
                            }
                            else
                            {
                                money.MoneyDetailList.Add(newMdet);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs putMoneyData with Paid, KeepDof3a and dofaa at their defaults, so no payment lines
        /// are kept or added, and discountId and taxId act as account ids. It then relabels only
        /// Buy and Sell invoices by OperationType. Other invoice types, or an unrecognised
        /// OperationType, keep the putMoneyData result.
        /// </summary>
        public static void putMoneyData_TransferAndProduction(Money money, Invoices invoice, MySqlCommand cmd1
            ,string OperationType, double totalCost = 0, double taxValue = 0
                                        , double discountValue = 0, string discountId = "", string taxId = "",string PrdId="")
        {
            putMoneyData(money, invoice, cmd1, totalCost, taxValue, discountValue, discountId, taxId);

            if (OperationType == "TransferItem")
            {
                switch (invoice.invoiceType)
                {
                    case "Buy":
                        money.MoneyType = "Invoice_BT";
                        money.MoneyHand = "***";
                        // The description is written only when MoneyId is zero or negative, so a
                        // voucher with a positive id keeps its existing text. The number comes
                        // from getTypeCount for the new MoneyType.
                        if (money.MoneyId <= 0)
                            money.MoneyString ="نقل داخلي رقم "+ getTypeCount(money.MoneyType, cmd1).ToString();
                        break;
                    case "Sell":
                        money.MoneyType = "Invoice_ST";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0)
                            money.MoneyString = "نقل داخلي رقم " + getTypeCount(money.MoneyType, cmd1).ToString();
                        break;
                    default:
                        break;
                }
            }
            else if (OperationType == "Production")
            {
                switch (invoice.invoiceType)
                {
                    case "Buy":
                        money.MoneyType = "Invoice_BT";
                        money.MoneyHand = "***";
                        // Production descriptions use the given PrdId instead of a running count.
                        if (money.MoneyId <= 0)
                            money.MoneyString = "عملية انتاج  - ادخال رقم " + PrdId;
                        break;
                    case "Sell":
                        money.MoneyType = "Invoice_ST";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0)
                            money.MoneyString = "عملية انتاج  - اخراج رقم " + PrdId;
                        break;
                    default:
                        break;
                }
            }
            else if(OperationType == "ItemPartition")
            {
                switch (invoice.invoiceType)
                {
                    case "Buy":
                        money.MoneyType = "Invoice_BT";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0)
                            money.MoneyString = "عملية تجزئة - ادخال رقم " + getTypeCount(money.MoneyType, cmd1).ToString();
                        break;
                    case "Sell":
                        money.MoneyType = "Invoice_ST";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0)
                            money.MoneyString = "عملية تجزئة - اخراج رقم " + getTypeCount(money.MoneyType, cmd1).ToString();
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Writes invoices, invoice details, cost details, money, money details and check details
        /// dated between from and to into one file through SELECT … INTO OUTFILE. The file is
        /// comma-separated with newline rows. A SEP1…SEP15 header row comes first, and a row of
        /// 'SEP' closes each section. It returns true on success and false when a MySqlException is
        /// thrown. Other exceptions propagate.
        /// </summary>
        public static bool Exporting(string Path="",string from="",string to="")
        {
            try
            {
                // UNION ALL needs equal column counts, so each table's rows are padded with 'EMP'
                // literals up to the fifteen columns of the marker rows. The file name cannot be
                // passed as a parameter here, so it goes into the SQL text as an escaped literal.
                // The file is written by the MySQL server.
                MySQLClass.cmd1.CommandText = " SELECT * FROM (SELECT 'SEP1','SEP2','SEP3','SEP4','SEP5','SEP6','SEP7','SEP8','SEP9','SEP10','SEP11','SEP12','SEP13','SEP14','SEP15'  "+
                                              " UNION ALL SELECT I1.*,'EMP' FROM invoices AS I1 WHERE DATE(I1.InvoiceDate) BETWEEN DATE(@from)  AND DATE(@to)  " +
                                              " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP'  " +
                                              " UNION ALL SELECT Idet2.*,'EMP' FROM invoicesdet AS Idet2 JOIN invoices AS I2 ON idet2.theinvoiceid = i2.Invoiceid WHERE DATE(I2.InvoiceDate) BETWEEN DATE(@from)  AND DATE(@to)  "+
                                              " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP'  " +
                                              " UNION ALL SELECT Cdet5.*,'EMP','EMP','EMP','EMP','EMP','EMP','EMP'   "+
                                              " FROM costsdet AS Cdet5 JOIN invoices AS I5 ON Cdet5.theinvoiceid = i5.Invoiceid WHERE DATE(I5.InvoiceDate) BETWEEN DATE(@from) AND DATE(@to)  "+
                                              " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP'  " +
                                              " UNION ALL SELECT M3.* FROM money AS M3 WHERE DATE(M3.MoneyDate) BETWEEN DATE(@from) AND DATE(@to)  "+
                                              " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP'  " +
                                              " UNION ALL SELECT Mdet4.*,'EMP','EMP','EMP','EMP','EMP','EMP'  "+
                                              " FROM moneydet AS Mdet4 JOIN money AS m4 ON mdet4.moneyid = m4.moneyid WHERE DATE(M4.MoneyDate) BETWEEN DATE(@from) AND DATE(@to)  "+
                                              " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP'  " +
                                              " UNION ALL (SELECT DISTINCT Chkdet6.*,'EMP','EMP' FROM checksdet AS Chkdet6 JOIN Moneydet AS Mdet6 ON Mdet6.checks = Chkdet6.moneyId  "+
                                              " JOIN money AS m6 ON mdet6.moneyid = m6.moneyid WHERE DATE(M6.MoneyDate) BETWEEN DATE(@from) AND DATE(@to) ORDER BY Chkdet6.CheckId) "+
                                              " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP'  " +
                                              " ) AS RES INTO OUTFILE '"+MySqlHelper.EscapeString(Path)+"' FIELDS TERMINATED BY ',' LINES TERMINATED BY '\n'; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
                MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// تقرير حركات حساب
        public static DataTable AccMoneyKhedmehDofa3Report(string AccId, string from, string to, bool groupby)
        {
            // Sums MoneyNeg of the account's lines in MoneyIn vouchers over the date range. It
            // gives one row per day when groupby is true and one per voucher otherwise. C1 is the
            // date as yyyy-mm-dd. C2 is a FORMAT string with one decimal, not a number.
            MySQLClass.cmd1.CommandText = " SELECT DATE_FORMAT(m.moneydate,'%Y-%m-%d') AS 'C1'," +
                $@"FORMAT({ (groupby ? " SUM(mdet.moneyneg) " : " SUM(mdet.moneyneg) ") },1) AS 'C2' " + Environment.NewLine +
                " FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                    " WHERE mdet.theaccountid = @accId AND DATE(m.moneydate) BETWEEN DATE(@from) AND DATE(@to) "+Environment.NewLine+
                    " AND moneytype  = 'MoneyIn'  " +
                (groupby?" GROUP BY Date(m.moneydate) ":" GROUP BY mdet.moneyid ")+
                " ORDER BY m.moneydate ASC; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySqlDataAdapter adap = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable x = new DataTable();
            adap.Fill(x);
            return x;
        }
        /// تقرير ضريبة القيمة المضافة
        public static DataTable MoneyTaxTable(string from, string to, string compid,string Accid)
        {
            // Lists Tax vouchers, joining each voucher's details with DetId 1 (customer account),
            // DetId 5 (company account) and DetId 2. The tax column is the DetId 1 line's
            // moneydettype × the DetId 2 line's MoneyNeg / 100. Example: 16 × 200 / 100 = 32. The
            // company and account filters are added only for nonblank arguments. Both parameters
            // are always bound either way.
            MySQLClass.cmd1.CommandText = " SELECT mdet.moneyid AS '#',m.moneystring AS 'البيان',acc.accountstring AS 'الزبون',acc1.accountstring AS 'الشركة', "
                +" mdet.moneypos AS 'القيمة',mdet.moneydettype * mdet2.moneyneg / 100 AS 'الضريبة',mdet1.moneypos AS 'nekoy',DATE_FORMAT(m.moneydate, '%Y-%m-%d') AS  'التاريخ' "
                + " FROM moneydet AS mdet JOIN accounts AS acc ON acc.accountid = mdet.theaccountid " +
                " AND mdet.detid = 1 JOIN moneydet AS mdet1 JOIN accounts AS acc1 ON acc1.accountid = mdet1.theaccountid " +
                " AND mdet1.detid = 5 JOIN moneydet AS mdet2 ON mdet2.detid = 2 " +
                " JOIN money AS m ON m.`moneyid` = mdet.`moneyid` AND m.`moneyid` = mdet1.`moneyid` AND m.`moneyid` = mdet2.`moneyid` "+
                " WHERE m.`moneytype` = 'Tax' AND Date(m.moneydate) BETWEEN DATE(@from) AND DATE(@to) " + " " +
                    (!string.IsNullOrWhiteSpace(compid)? " AND mdet1.theaccountid = @compid " :" ")+
                    "  "+ (!string.IsNullOrWhiteSpace(Accid)?" AND mdet.theaccountid = @accid " :" ")+"  ORDER BY m.moneydate DESC; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@compid", compid);
            MySQLClass.cmd1.Parameters.AddWithValue("@accid", Accid);
            MySqlDataAdapter adap = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet x = new DataSet();
            adap.Fill(x);
            return x.Tables[0];
        }
        /// تقرير ملخص عن الانواع المتاحة
        public static DataTable MoneySummaryTable(string from, string to,string UserId)
        {
            // Returns one row per MoneyType with SUM(MoneyPos − MoneyNeg) over the date range,
            // filtered by user only when UserId is nonblank. The IF conditions count only DetId 1
            // lines for Invoice types and only DetId 2 lines for MoneyIn and MoneyOut types. All
            // lines count for other types.
            MySQLClass.cmd1.CommandText = " SELECT moneytype AS 'C1',SUM(moneypos - moneyneg) AS 'C2'  FROM money AS m JOIN moneydet AS mdet  WHERE m.`moneyid` = mdet.moneyid  " +
                " AND Date(m.moneydate) BETWEEN DATE(@from) AND DATE(@to) " + " " + (!string.IsNullOrWhiteSpace(UserId)?" AND moneyuserid = @userId ":" ") + " " +
                " AND IF(m.moneytype LIKE 'Invoice%' ,detid = 1,TRUE) AND IF(m.moneytype LIKE 'MoneyIn%' ,detid = 2,TRUE) AND IF(m.moneytype LIKE 'MoneyOut%' ,detid = 2,TRUE) " +
                " GROUP BY moneytype;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@userId", UserId);
            MySqlDataAdapter adap = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet x = new DataSet();
            adap.Fill(x);
            return x.Tables[0];
        }


        /// <summary>
        /// Builds a per-account table: C1 name, C2 Tel1, C3 filled afterwards, C4 count of vouchers
        /// with fileid &gt; 0 touching the account, and C5–C7 formatted debit, credit and balance.
        /// An Acc of "0" means all accounts, and any other value is a prefix match. Accounts 0 and
        /// 2 and AccountType 2 are left out. zero keeps only accounts with a nonzero balance.
        /// </summary>
        public static DataTable RetreiveDTLessons(string Acc, string From, string To,bool zero)
        {

            // query1 sums monayhand over each account's DetId 1 lines with the same account
            // filters. It is run after the main table is filled, and its totals are copied into
            // C3.
            string query1 = "SELECT accountstring, SUM(m.monayhand) AS 'C3'  FROM accounts LEFT JOIN moneydet AS d ON AccountId = d.theAccountId " +
                " LEFT JOIN money AS m ON M.MoneyId = d.MoneyId " +
                $" WHERE {(Acc.Equals("0") ? "" : " accounts.AccountID LIKE CONCAT(@acc, '%') AND ")} AccountId != '2' AND AccountId !=0 AND AccountType != 2 AND detid = '1' " +
                $" GROUP BY AccountID {(zero? " HAVING (SELECT IFNULL(SUM(d2.MoneyPos),0) - IFNULL(SUM(d2.MoneyNeg),0) FROM moneydet AS d2 WHERE d2.theAccountId = accounts.AccountId) !=0 ":"")} ORDER BY AccountString ASC;";


            MySQLClass.cmd1.CommandText = "SELECT AccountString AS 'C1',Tel1 AS 'C2', " +
                " '' AS 'C3', " +
                " (SELECT COUNT(m1.moneyid) FROM money AS m1 WHERE fileid > 0 AND m1.moneyid IN (SELECT DISTINCT d1.moneyid FROM moneydet AS d1 WHERE d1.theaccountid = d.theaccountid)) AS 'C4', " +
                " FORMAT(IFNULL(SUM(D.MoneyPos),0),1) AS 'C5',FORMAT(IFNULL(SUM(D.MoneyNeg),0),1) AS 'C6', " +
                " FORMAT(IFNULL(SUM(D.MoneyPos),0) - IFNULL(SUM(D.MoneyNeg),0),1) AS 'C7' " +
                " FROM accounts LEFT JOIN moneydet AS d ON AccountId = d.theAccountId " +
                " LEFT JOIN money AS m ON M.MoneyId = d.MoneyId " +
                $@" WHERE {(Acc.Equals("0") ? "" : " accounts.AccountID LIKE CONCAT(@acc, '%') AND ")} AccountId != '2' AND AccountId !=0 AND AccountType != 2 " +
                $@" GROUP BY AccountID {(zero? " HAVING IFNULL(SUM(d.MoneyPos),0) - IFNULL(SUM(d.MoneyNeg),0) !=0 ":"")} ORDER BY AccountString ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@acc", Acc);
            DataTable x = new DataTable();
            MySqlDataAdapter adap = new MySqlDataAdapter(MySQLClass.cmd1);
            adap.Fill(x);
            MySqlDataReader reader = null;
            

            try
            {
                // Both queries sort by AccountString, so the row index only moves forward: each
                // reader row skips ahead to the first table row with the same name, writes C3 and
                // moves past it. Rows with no match keep an empty C3.
                MySQLClass.cmd1.CommandText = query1;
                reader = MySQLClass.cmd1.ExecuteReader();
                int i = 0;
                while (reader.Read())
                {
                    while ((string)x.Rows[i]["C1"] != reader.GetString(0)) { i++; }

                    x.Rows[i++]["C3"] = reader.GetString(1);

                }
            }
            catch
            {

            }
            finally
            {
                // The reader is closed in finally, so that cmd1 is usable again after an error.
                if (reader != null) reader.Close();
            }

            return x;
        }

        /// <summary>
        /// Returns one row per account whose id starts with Acc, holding name, phone, a lesson
        /// count, a test count, and formatted totals and balance. The lesson count sums
        /// moneydetstring after a fixed text prefix is removed, so the number that follows the
        /// prefix is what gets added. Student1 and Student2 start at 0 and are filled by the second
        /// query.
        /// </summary>
        public static DataTable RetreiveDTLessonsOne(string Acc)
        {
            


                MySQLClass.cmd1.CommandText = " SELECT AccountString AS 'اسم الحساب',Tel1 AS 'رقم الهاتف',  SUM(REPLACE(moneydetstring,'درس عدد ','')) AS 'عدد الدروس'," +Environment.NewLine+
                    " (SELECT COUNT(m1.moneyid) FROM money AS m1 WHERE fileid > 0 AND m1.moneyid IN (SELECT DISTINCT d1.moneyid FROM moneydet AS d1 WHERE d1.theaccountid = d.theaccountid)) AS 'عدد التستات',  " + Environment.NewLine +
                    " FORMAT(IFNULL(SUM(D.MoneyPos),0),1) AS 'المبلغ',FORMAT(IFNULL(SUM(D.MoneyNeg),0),1) AS 'المدفوع',  FORMAT(IFNULL(SUM(D.MoneyPos),0) - IFNULL(SUM(D.MoneyNeg),0),1) AS 'الرصيد'  " + Environment.NewLine +
                    " ,0 AS 'Student1',0 AS 'Student2' " + Environment.NewLine +
                    " FROM accounts LEFT JOIN moneydet AS d ON AccountId = d.theAccountId  LEFT JOIN money AS m ON M.MoneyId = d.MoneyId  " + Environment.NewLine +
                    " WHERE  accounts.AccountID LIKE CONCAT(@acc, '%') AND  AccountId != '2' AND AccountId != 0 AND AccountType != 2  GROUP BY AccountID  ORDER BY AccountString ASC;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@acc", Acc);


                DataTable x = new DataTable();
            MySqlDataAdapter adap = new MySqlDataAdapter(MySQLClass.cmd1);
            adap.Fill(x);
            // This query matches the account id exactly, unlike the prefix match above. It sums
            // MoneyPos per MoneyDetType for that account, leaving out zero MoneyPos lines.
            string query = " SELECT mdet.`moneydettype`,SUM(mdet.moneypos) AS 'Price'  FROM accounts AS acc LEFT JOIN moneydet AS mdet " +
                " ON mdet.`theaccountid` = acc.`accountid` "+
                " JOIN money AS m ON m.moneyid = mdet.moneyid "+
                " WHERE acc.accountid = @acc  AND mdet.moneypos != 0  GROUP BY mdet.`moneydettype`; ";
            MySqlDataReader reader = null;


            try
            {
                MySQLClass.cmd1.CommandText = query;
                reader = MySQLClass.cmd1.ExecuteReader();
                
                while (reader.Read())
                {
                    // Only the Student1 and Student2 types are used, and their sums are written to
                    // the first row of the table only.
                    if (reader.GetString(0) == "Student1")
                    {
                        x.Rows[0]["Student1"] = reader.GetString(1);
                    }
                    else if (reader.GetString(0) == "Student2")
                    {
                        x.Rows[0]["Student2"] = reader.GetString(1);
                    }

                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null) reader.Close();
            }

            return x;
        }
    }
}
