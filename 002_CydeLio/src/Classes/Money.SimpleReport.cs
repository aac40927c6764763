/*
 * Builds a per-account statement for a date range into a caller-supplied DataTable, converting
 * amounts to a chosen currency and returning the running in/out totals. One SQL query joins money
 * details with their money entry, checks, invoices, invoice lines and items, and returns the rows
 * sorted so that each money entry's rows arrive together. The loop then reads the rows in order.
 * Rows with a check id go to the check branch. Rows outside an open invoice go to the plain
 * branch, which can open one. Later rows of that same invoice go to the item branch. Loop-level
 * state (the open invoice id and type, its detail type, and the last item line) carries from row
 * to row, so the branch a row takes depends on the rows before it. The query runs on the shared
 * MySQLClass.Localcmd command, so its parameters are reset first and its reader is closed before
 * returning.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CydeLio.Classes.Database;
using CydeLio.Global;
using static CydeLio.Global.Enums;

#endregion

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Reports on AccountID between DateFrom and DateTo, appending rows to dt and returning a
        /// new two-element array {in, out} seeded from PrevSumIn and PrevSumOut. Amounts of entries
        /// in currency CurrId are divided by their own stored rate, and all others by CurrVal.
        /// PrjId and SrchStr narrow the query only when they are not blank. SpecOrderBy sorts by
        /// money type before date. Most rows are added with 15 values, so dt needs at least 15
        /// columns.
        /// </summary>
        public static double[] AddInvoicesToSimpleReport(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut, DataTable dt, 
            string CurrVal, string CurrId, string PrjId, bool SpecOrderBy, string SrchStr)
        {
            // Bal[0] collects the in side and Bal[1] the out side. Every balance cell is
            // TotalFormat(Bal[0] - Bal[1]). For example, with PrevSumIn 100 and PrevSumOut 40, a
            // Sell line of 3 × 5 makes Bal[0] 115 and shows a balance of 75.
            var Bal = new[] { PrevSumIn, PrevSumOut };

            // Serial texts keyed as "invoiceId|detid|itemid", matching the key built in the
            // a_SerialNumber cases. The dictionary stays empty unless Vars.AccountMoneySerial is
            // set, so serial cells are then blank.
            Dictionary<string, string> ItemSn = new Dictionary<string, string>();
            if (Vars.AccountMoneySerial)
            {
                ItemSn = ItemSerial.GetItemserialForAccBtDates(AccountID, DateFrom, DateTo);
            }

            // With _AR false, receipt and payment vouchers are labelled by m.MoneyString alone in
            // Rs1. The other expression would append m.TYPECNTR.
            bool _AR = false;
            // IsSH is true when the lookup for an item whose itemtype contains "Shoes" returns a
            // non-empty value. Here it only feeds the tail of the ORDER BY.
            bool IsSH = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'", null) != "";

            // The reader below reads columns by ordinal, so adding, removing or reordering a
            // select expression shifts every later index. Amounts are divided by the entry's own
            // rate when its currency equals @CurrId, and by @CurrVal otherwise. The optional HAVING
            // clause follows the GROUP BY. The ORDER BY keeps all rows of one money entry
            // together, which the per-invoice state in the loop depends on.
            MySQLClass.Localcmd.CommandText = @" SELECT IF(d.MoneyDetString = '',IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف'," + (!_AR ? "m.MoneyString" : "CONCAT(m.MoneyString,' الرقم ',m.TYPECNTR,' ')") + @",m.MoneyString), " + Environment.NewLine +
             @" CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف'," + (!_AR ? "m.MoneyString" : "CONCAT(m.MoneyString,' الرقم ',m.TYPECNTR,' ')") + ",m.MoneyString),' - ',d.MoneyDetString)) AS Rs1, " + Environment.NewLine +
             @" m.MoneyNotes2,m.MoneyDate ,IF(m.Currid=@CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal)
                ,IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal) , " + Environment.NewLine + 
@" IFNULL(CONCAT(IF(m.moneytype = 'MoneyIn','قبض شيك ',IF(m.moneytype = 'MoneyOut',IF(d.moneydettype = 'ChecksP',' صرف مجيّر ','صرف صادر '),'نقل شيك')),IF(c.ChId != '','#(', ''),c.ChId,IF(c.ChId != '',') ', ''),' تــ. ',DATE(c.CheckDate)),'')," + Environment.NewLine +
             @" IF(m.Currid=@CurrId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@CurrVal)
                ,IFNULL(d.Checks,0) ," + Environment.NewLine + 
             @" CONCAT(IFNULL(it.ItemString,'') , IF(i.invoicetype = 'ReturnSell',' (م. بيع)',IF(i.invoicetype = 'ReturnBuy',' (م. شراء)',''))), " + Environment.NewLine +
             @" IF(m.Currid=@CurrId,IFNULL(id.Price,0)/m.currval,IFNULL(id.Price,0)/@CurrVal)
                ,IFNULL(id.Quantity,0) ,IFNULL(d.theInvoiceId,0),IF(m.Currid=@CurrId,IFNULL(i.totvalue,0)/m.currval,IFNULL(i.totvalue,0)/@CurrVal)," + Environment.NewLine + 
             " IFNULL(i.invoicetype,''),IFNULL(d.MoneyDetType,'0'),  " + (SystemOptions.GetVal("Invoice-Note-Account-Money").Equals("Y") ? " IFNULL(i.InvoiceNote,'') " : "''") + @" ,IFNULL(it.ItemType,''),IFNULL(id.col1,''),IFNULL(id.col2,''),IFNULL(id.col4,'0'), " + Environment.NewLine + 
             @" IFNULL(id.theitemid,''),IFNULL(id.detid,''), " + Environment.NewLine + @" IFNULL(id.Price/(1+(SELECT moneypos FROM moneydet WHERE moneydettype = 'C' AND theinvoiceid = invoiceid AND moneypos != 0 LIMIT 1)/totvalue),0) AS 'InvCostIdx22', " + Environment.NewLine +
             @" IFNULL(id.col5,'0') 'idx23',IFNULL(Discountid,0) AS 'idx24',IFNULL(IF(LOCATE('%',Discountvalue),Discountvalue,IF(m.Currid=@CurrId,Discountvalue/m.currval,Discountvalue/@CurrVal)),0) AS 'idx25',IFNULL(totvalue,0) as 'idx26',m.moneyid as 'idx27',m.MoneyType as 'idx28',ifnull(c.Returned,'') as 'idx29', " + Environment.NewLine +
             @" IFNULL(m.monayhand,'') 'idx30',IFNULL(it.barcode,'') 'idx31',IFNULL(m.MoneyNotes1,'') 'idx32',IFNULL(id.col6,'') 'idx33' " + Environment.NewLine +
             @" FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " + Environment.NewLine +
             @" JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine +
             @" LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " + Environment.NewLine +
             @" LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " + Environment.NewLine +
             @" LEFT JOIN items AS it ON it.ItemId=id.theItemId " + Environment.NewLine +
             @" WHERE d.theAccountId = @AccountID " + Environment.NewLine +
             @" AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine +
             @" AND IF(m.moneytype != 'Maint',( d.MoneyPos != 0 OR d.MoneyNeg != 0 OR d.theinvoiceid != 0), TRUE) AND IFNULL(it.ItemType,'') != 'b_al' " + Environment.NewLine +
             (Vars.Invoice_Zero || Users.AllUserString("DefDiscountInBox").Contains(AccountID) ? " " : " AND (d.moneydettype = 'dofaaAcc' OR m.moneytype NOT LIKE 'Invoice_%' OR IFNULL(i.totvalue,-5) != 0) ") + Environment.NewLine +
             (AccountID.Equals(Stores.StoresAccount(UserParameter.CurrentUser.DefStore)) ? @" AND if(IFNULL(moneydettype,'') = 'C' , d.moneypos = 0,true) " : " ") +
             @" AND m.moneytype != 'Invoice_ST' " + Environment.NewLine +
             (string.IsNullOrWhiteSpace(PrjId) ? "" : @" AND m.moneyprjid = @PrjId ") + Environment.NewLine +
             @" AND IF(moneydettype = 'dofaaAcc' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
             @" AND IF(moneydettype = 'dofaaBox' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
             @" AND IF(moneydettype = 'C' AND NOT ISNULL(id.detid),id.detid =1,TRUE)  " + (Vars.Invoice_Zero ? "" : " AND (d.moneydettype = 'dofaaAcc' OR IFNULL(i.totvalue,'-1') != 0) ") + Environment.NewLine +
             @" AND IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),IF(m.moneytype LIKE 'Invoice_B%' || m.moneytype LIKE 'Invoice_RS%',d.detid = 2,d.detid = 4),TRUE)  AND IF((m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') AND d.theinvoiceid != 0,id.detid = 1,TRUE) " + Environment.NewLine +
             @" GROUP BY m.moneyid,d.theaccountid,id.theitemid,id.detid,c.checkid,IF(m.moneytype = 'ByHand' OR m.moneytype LIKE 'Money%' OR d.moneydettype LIKE 'dofaa%',d.detid,TRUE) " + Environment.NewLine +
             (string.IsNullOrWhiteSpace(SrchStr) ? "" : @" HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") + Environment.NewLine +

             @" ORDER BY " + (SpecOrderBy ? " m.moneytype ASC," : " ") + @" CAST( m.MoneyDate AS DATETIME) ASC,m.MoneyId ASC,MoneyDetType ASC" + (IsSH ? @",id.detid" : ",id.detid") + @";" + Environment.NewLine;
            // Localcmd is a shared static command, so parameters left from an earlier query are
            // removed before this query's set is added.
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.Localcmd.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.Localcmd.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.Localcmd.Parameters.AddWithValue("@CurrId", CurrId);
            // CurrVal is bound as a string and used directly as a divisor inside the SQL.
            MySQLClass.Localcmd.Parameters.AddWithValue("@CurrVal", CurrVal);
            // @PrjId and @SrchStr are bound even when the text omits the clause that uses them.
            MySQLClass.Localcmd.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@SrchStr", SrchStr);
            // The query keeps only the account's details inside the date range. It drops detail
            // rows with no amount and no invoice (except for Maint entries), items of type b_al
            // and Invoice_ST entries. Zero-total invoices are dropped unless Vars.Invoice_Zero is
            // set or the account is in DefDiscountInBox. For dofaa and C details tied to an
            // invoice, only line detid 1 is kept, so those invoice-level amounts appear once
            // instead of once per line.
            var reader = MySQLClass.Localcmd.ExecuteReader();

            // Holds each row's date text in HelperVars.DateOnlyFormat. Comparing the formatted
            // text means entries on the same day count as one day whatever their times.
            string date;
            string itemString = "";
            string itemName = "";
            string lastDate = "";
            // Detail type of the invoice currently open. A change in it while the invoice is still
            // open signals a new payment kind within that invoice.
            string currentItemString = "";
            // Invoice type (column 13) of the open invoice. It decides which side of the balance
            // item lines and discounts go to.
            string currentType = "";
            string itemSize = "";
            string itemCurrency = "";
            string itemCurrency2 = "";
            string itemSn = "";
            double
                currencyValue = 0,
                quantity = 0,
                itemPrice3 = 0;

            // True while an invoice's header row has been handled and later rows of the same
            // invoice should be shown as item lines instead of plain entries.
            var UseItemCostAsPrice = false;
            // Set when a Sell invoice was opened by a non-"1" detail row. At the next invoice
            // change it makes the close clear only the flags, leaving currentReturnedInvoice
            // unchanged.
            var VegetableMarketRest = false;
            long currentInvoiceId = 0;
            // Money id of the last entry whose check header or plain row was written. It makes an
            // outgoing check's MoneyNotes2 header appear only once per money entry.
            long IsReturnedInvoice = 0;
            // Id of the open invoice. It is compared with each row's invoice id to tell whether
            // the row still belongs to it.
            long currentReturnedInvoice = 0;
            // Money id of the current row (column 27). It is written as the last value of each
            // data row.
            long PrevRow = 0;
            // When this option is "Y", consecutive lines of the same invoice with the same name
            // and price are merged into one row.
            var dicountCheck = SystemOptions.GetVal("Shoes-Accumlate-Report").Equals("Y");
            var displayBarcodeCheck = SystemOptions.GetVal("Display-Barcode-Account-Money").Equals("Y");
            // Name and price text of the last item line written. The merge check compares the next
            // line against them.
            string dicountrow0 = "";
            string dicountrow1 = "";
            // Money ids whose label already got the MoneyNotes2 suffix, so only the first row of
            // each entry shows it.
            var dicountrows = new List<long>();
            while (reader.Read())
            {
                // Resets per-row display values. Currency cells default to "-" when the item type
                // gives none.
                itemString = "";
                itemSize = "";
                itemCurrency = "-";
                itemCurrency2 = "-";
                itemSn = "";
                // GetDateTime(2) reads m.MoneyDate.
                date = reader.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);
                // Inserts a blank 9-value separator row when the day changes. Because lastDate
                // starts empty, no separator appears before the first row.
                if (!string.IsNullOrWhiteSpace(lastDate))
                    if (!date.Equals(lastDate))
                    {
                        dt.Rows.Add("", "", "", "", "", "", "", "", "");
                    }
                lastDate = date;
                // Checks holds column 3 (converted MoneyPos) and Cash holds column 4 (converted
                // MoneyNeg). theCheckId is d.Checks and is nonzero when the detail refers to a
                // checksdet entry.
                var Checks = reader.GetDouble(3);
                var Cash = reader.GetDouble(4);
                var theCheckId = reader.GetInt64(7);
                PrevRow = reader.GetInt64(27);
                // damageType holds m.MoneyType and detailType holds d.MoneyDetType.
                var damageType = reader.GetValue<string>(28);
                var detailType = reader.GetValue<string>(14);
                // Any row whose money entry is not an Invoice type closes the open invoice, so
                // that row is handled as a check or plain entry below.
                if (!damageType.StartsWith("Invoice"))
                {
                    UseItemCostAsPrice = false;
                }
                // Cleared on every row so that values from an earlier item line never leak into a
                // later row.
                quantity = 0;
                itemName = "";
                currencyValue = 0;
                // Item branch: runs only while an invoice is open, and it may close the invoice to
                // send the row on to the later branches.
                if (UseItemCostAsPrice)
                {
                    // Column 11 is the row's invoice id. Zero means the detail is not tied to an
                    // invoice, which closes the open one.
                    currentInvoiceId = reader.GetInt64(11);
                    if (currentInvoiceId != 0)
                    {
                        // The row belongs to another invoice, so the open one is closed. Because
                        // UseItemCostAsPrice becomes false, the same row then reaches the plain
                        // branch below, which opens the new invoice.
                        if (currentReturnedInvoice != currentInvoiceId)
                        {
                            if (VegetableMarketRest)
                            {
                                UseItemCostAsPrice = false;
                                VegetableMarketRest = false;
                            }
                            else
                            {
                                currentReturnedInvoice = 0;
                                UseItemCostAsPrice = false;
                            }
                        }
                        else
                        {
                            // Within a Sell invoice, a change to a different non-empty detail type
                            // shows that payment part as its own row. For example, switching from
                            // detail "1" to "dofaaAcc" adds a row labelled with the Dof3a text.
                            if (currentType.Equals("Sell") && !currentItemString.Equals(detailType) && !detailType.Equals(""))
                            {
                                currentItemString = detailType;
                                // For Sell, MoneyPos adds to the in side and MoneyNeg to the out
                                // side.
                                Bal[0] += Checks;
                                Bal[1] += Cash;
                                itemString = reader.GetValue<string>(0);
                                itemSize = reader.GetValue<string>(1);
                                if (!itemSize.Trim().Equals(""))
                                {
                                    itemString += " - " + itemSize;
                                }
                                // Column 15 is the invoice note. It is an empty string unless the
                                // Invoice-Note-Account-Money option is "Y".
                                if (!reader.GetValue<string>(15).Equals(""))
                                {
                                    itemString += " - " + reader.GetValue<string>(15);
                                }
                                // A detail type that is not an integer is a payment kind rather
                                // than a line detid, so the row is marked with the Dof3a text.
                                if (!int.TryParse(detailType, out _))
                                {
                                    itemString += " - (" + Functions.getLangStr("Dof3a", "") + ")";
                                }
                                // Column 4 gets the in amount, column 5 the out amount and column
                                // 6 the running balance. Column 8 is set to "-" because this row
                                // has no item currency.
                                dt.Rows.Add(itemString, date, "-", "-", Checks.ToString("0.00"), Cash.ToString("0.00"),
                                    TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "",PrevRow);

                            }

                            // In a Buy invoice, a change of detail type closes the invoice. The
                            // same row then falls through to the plain branch, which reopens it
                            // with the new detail type as currentItemString.
                            if (currentType.Equals("Buy") && !currentItemString.Equals(detailType) && currentReturnedInvoice == currentInvoiceId)
                            {
                                UseItemCostAsPrice = false;
                            }
                            else if (!currentType.Equals("Sell") || detailType.Equals("1"))
                            {
                                itemName = reader.GetValue<string>(8);
                                currencyValue = reader.GetDouble(9);
                                // Column 22 is the unit price divided by 1 + (first nonzero C
                                // MoneyPos of the invoice) / totvalue. When it is nonzero it
                                // replaces the price, for example 10 / (1 + 20/100) = 8.33. With
                                // no C detail the subquery is NULL and IFNULL gives 0, so the
                                // original price stays.
                                itemPrice3 = reader.GetDouble(22);
                                if (itemPrice3 != 0) currencyValue = itemPrice3;
                                // Quantity is shown unsigned. The direction of a line comes from
                                // which amount column it fills.
                                quantity = Math.Abs(reader.GetDouble(10));
                                // Payment-kind rows inside an invoice: Sell, ReturnBuy and Machine
                                // put MoneyPos on the in side, while other types swap the two
                                // amounts.
                                if (!int.TryParse(detailType, out _))
                                {
                                    itemString += " - (" + Functions.getLangStr("Dof3a", "") + ")";
                                    if (currentType.Equals("Sell") || currentType.Equals("ReturnBuy") || currentType.Equals("Machine"))
                                    {
                                        Bal[0] += Checks;
                                        Bal[1] += Cash;
                                    }
                                    else
                                    {
                                        Bal[1] += Checks;
                                        Bal[0] += Cash;
                                    }

                                    dt.Rows.Add(itemString, date, "-", "-", Checks.ToString("0.00"),
                                        Cash.ToString("0.00"), TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "",PrevRow);

                                }
                                else
                                {
                                    // Line total. For example, 3 units at 8.33 give 24.99 unless
                                    // the item type below replaces it.
                                    var ItemPrice1 = quantity * currencyValue;

                                    // Column 16 is the item type. a_VegetableMarket takes columns
                                    // 17 and 18 as its two currency cells and uses column 19
                                    // (col4, "0" when NULL) as the line total. Column 19 text that
                                    // is not numeric makes double.Parse throw.
                                    switch (reader.GetValue<string>(16))
                                    {
                                        case "a_VegetableMarket":
                                            itemCurrency = reader.GetValue<string>(17);
                                            itemCurrency = itemCurrency.Equals("") ? "-" : itemCurrency;
                                            itemCurrency2 = reader.GetValue<string>(18);
                                            itemCurrency2 = itemCurrency2.Equals("") ? "-" : itemCurrency2;
                                            ItemPrice1 = double.Parse(reader.GetValue<string>(19));
                                            break;
                                        case string damage when damage.StartsWith("a_SerialNumber"):
                                            var key = currentInvoiceId + "|" + reader.GetValue<string>(21) + "|" + reader.GetValue<string>(20);
                                            if (ItemSn.ContainsKey(key))
                                            {
                                                itemSn = ItemSn[key];
                                            }
                                            break;
                                        // Store-note items append col5 (column 23) and, when the
                                        // option a_store_SecondNote2 is "Y", col6 (column 33).
                                        case string damage when damage.StartsWith("a_storeNote"):
                                            if (!string.IsNullOrWhiteSpace(reader.GetValue<string>(23)))
                                            {
                                                itemName = itemName + " - " + reader.GetValue<string>(23);
                                            }
                                            if (!string.IsNullOrWhiteSpace(reader.GetValue<string>(33)) && SystemOptions.GetVal("a_store_SecondNote2") == "Y")
                                            {
                                                itemName = itemName + " - " + reader.GetValue<string>(33);
                                            }

                                            break;
                                    }

                                    // Appends the item's barcode (column 31) when the
                                    // display-barcode option is on.
                                    if (displayBarcodeCheck && !string.IsNullOrWhiteSpace(reader.GetValue<string>(31)))
                                    {
                                        itemName = itemName + " - " + reader.GetValue<string>(31);
                                    }

                                    // Sell, ReturnBuy and Machine lines add to the in side and
                                    // fill column 4. Every other invoice type adds to the out side
                                    // and fills column 5.
                                    if (currentType.Equals("Sell") || currentType.Equals("ReturnBuy") || currentType.Equals("Machine"))
                                    {
                                        Bal[0] += ItemPrice1;
                                        // A line with a blank item name still changes the balance
                                        // but adds no row.
                                        if (!string.IsNullOrWhiteSpace(itemName))
                                        {
                                            // Check for identical price item, no add to the last row
                                            if (dicountCheck && currentReturnedInvoice == currentInvoiceId && dicountrow0.Trim().Equals(itemName)
                                                && dicountrow1.Trim().Equals(currencyValue.ToString()))
                                            {
                                                // TryParse leaves 0 when the cell holds
                                                // non-numeric text, so the sum then starts from zero.
                                                double.TryParse(dt.Rows[dt.Rows.Count - 1][2].ToString(), out var d0);
                                                // Folds the line into the previous row. For example,
                                                // a row with quantity 2 and total 10 followed by an
                                                // identical line of 1 unit at 5 becomes quantity 3
                                                // and total 15, and its balance cell is recomputed.
                                                dt.Rows[dt.Rows.Count - 1][2] = d0 + quantity;

                                                double.TryParse(dt.Rows[dt.Rows.Count - 1][4].ToString(), out var d1);
                                                dt.Rows[dt.Rows.Count - 1][4] = (ItemPrice1 + d1).ToString("0.00");

                                                dt.Rows[dt.Rows.Count - 1][6] = TotalFormat(Bal[0] - Bal[1], "0.0");
                                            }
                                            else
                                            {
                                                dt.Rows.Add(itemName, date, quantity.ToString(), currencyValue.ToString("0.00"), ItemPrice1.ToString("0.00"),
                                                    "-", TotalFormat(Bal[0] - Bal[1], "0.0"), itemSn, itemCurrency, itemCurrency2, "", "", "", "",PrevRow);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Out-side counterpart of the block above, merging into
                                        // column 5 instead of column 4.
                                        Bal[1] += ItemPrice1;
                                        if (!string.IsNullOrWhiteSpace(itemName))
                                        {
                                            // Check for identical price item, no add to the last row
                                            if (dicountCheck && currentReturnedInvoice == currentInvoiceId && dicountrow0.Trim().Equals(itemName.Trim())
                                                && dicountrow1.Trim().Equals(currencyValue.ToString()))
                                            {
                                                double.TryParse(dt.Rows[dt.Rows.Count - 1][2].ToString(), out var d0);
                                                dt.Rows[dt.Rows.Count - 1][2] = d0 + quantity;

                                                double.TryParse(dt.Rows[dt.Rows.Count - 1][5].ToString(), out var d1);
                                                dt.Rows[dt.Rows.Count - 1][5] = (ItemPrice1 + d1).ToString("0.00");

                                                dt.Rows[dt.Rows.Count - 1][6] = TotalFormat(Bal[0] - Bal[1], "0.0");
                                            }
                                            else
                                            {
                                                dt.Rows.Add(itemName, date, quantity.ToString(), currencyValue.ToString("0.00"), "-", ItemPrice1.ToString("0.00"),
                                                    TotalFormat(Bal[0] - Bal[1], "0.0"), itemSn, itemCurrency, itemCurrency2, "", "", "", "",PrevRow);
                                            }
                                        }
                                    }

                                    // Recorded only after item lines, so the next line of the same
                                    // invoice can be checked for a merge.
                                    dicountrow0 = itemName;
                                    dicountrow1 = currencyValue.ToString();

                                }

                                // Keeps the invoice open so its next row also comes to this
                                // branch.
                                UseItemCostAsPrice = true;
                            }
                        }
                    }
                    else
                    {
                        // A detail with no invoice id closes the open invoice.
                        UseItemCostAsPrice = false;
                    }
                }

                // Check branch: the detail refers to a check and no invoice is open. The amount
                // shown is the check's own converted value (column 6), not MoneyPos or MoneyNeg.
                if (theCheckId != 0 && !UseItemCostAsPrice)
                {
                    var debt = reader.GetDouble(6);
                    // The label is the check description (column 5) followed by its Returned text
                    // (column 29).
                    itemString = reader.GetValue<string>(5) + " " + reader.GetValue<string>(29);
                    // A nonzero MoneyPos marks an incoming check, which goes to the in side.
                    // Recording the money id here stops a header from being added later for the
                    // same entry.
                    if (Checks != 0)
                    {
                        IsReturnedInvoice = PrevRow;
                        Bal[0] += debt;
                        dt.Rows.Add(itemString, date, "-", "-", debt.ToString("0.00"), "0.0",
                            TotalFormat(Bal[0] - Bal[1], "0.0"), "", "", "", "", "", "", "", PrevRow);

                    }
                    else
                    {
                        // For outgoing checks, MoneyNotes2 is shown as a header row once per money
                        // entry. For example, entry 12 with checks of 300 and 200 gives one header
                        // and two rows, and the balance falls by 500.
                        itemSize = reader.GetValue<string>(1);
                        if (!string.IsNullOrWhiteSpace(itemSize))
                        {
                            if (IsReturnedInvoice == 0)
                            {
                                IsReturnedInvoice = PrevRow;
                                dt.Rows.Add(itemSize, " ", "-", "-", "-", "-", "-", "", "", "", "", "", "", "",PrevRow);
                            }
                            else if (IsReturnedInvoice != PrevRow)
                            {
                                IsReturnedInvoice = PrevRow;
                                dt.Rows.Add(itemSize, " ", "-", "-", "-", "-", "-", "", "", "", "", "", "", "",PrevRow);
                            }

                        }

                        // Outgoing checks add to the out side and fill column 5.
                        Bal[1] += debt;
                        dt.Rows.Add(itemString, date, "-", "-", "0.0", debt.ToString("0.00"),
                            TotalFormat(Bal[0] - Bal[1], "0.0"), "", "", "", "", "", "", "",PrevRow);

                    }
                }
                else if (!UseItemCostAsPrice)
                {
                    // Rs1 label. MoneyNotes2 is appended only on the first row of each money
                    // entry. For example, entry 40 with three details shows the note once.
                    itemString = reader.GetValue<string>(0);
                    itemSize = reader.GetValue<string>(1);

                    if (!itemSize.Trim().Equals("") && !dicountrows.Contains(PrevRow))
                    {
                        itemString += " - " + itemSize;
                        dicountrows.Add(PrevRow);
                    }


                    currentInvoiceId = reader.GetInt64(11);

                    // Column 12 is the invoice total in the report's currency and is used as the
                    // base for percentage discounts.
                    var CdiscountValue = reader.GetDouble(12);
                    // An invoice id on a non-Invoice entry (for example a voucher paying an
                    // invoice) does not open the invoice. For a Cash detail, a blank 6-value row
                    // is added first.
                    if (currentInvoiceId != 0 && !damageType.StartsWith("Invoice"))
                    {
                        if (detailType.Equals(MoneyDetailType.Cash.ToString()))
                        {
                            dt.Rows.Add("", "", "", "", "", "");
                        }

                        currentInvoiceId = 0;
                    }

                    // Opens the invoice: its type, detail type and id become the state that the
                    // item branch compares later rows against.
                    if (currentInvoiceId != 0)
                    {
                        currentType = reader.GetValue<string>(13);
                        detailType = reader.GetValue<string>(14);
                        currentItemString = detailType;
                        currentReturnedInvoice = currentInvoiceId;

                        // A nonzero Discountid (column 24) adds a discount row. A "%" value is
                        // turned back into an amount from the discounted total: 90 with "10%"
                        // gives 90 / 0.9 - 90 = 10. Other values arrive already converted by the
                        // query.
                        if (reader.GetInt32(24) != 0)
                        {
                            var discountValueStr = reader.GetValue<string>(25);
                            double discountValue = 0;
                            if (discountValueStr.Contains("%"))
                            {
                                discountValueStr = discountValueStr.Replace("%", "");
                                discountValue = CdiscountValue / (1 - double.Parse(discountValueStr) / 100) - CdiscountValue;
                            }
                            else
                            {
                                discountValue = double.Parse(discountValueStr);
                            }

                            // Discounts move the balance opposite to the invoice lines. Sell,
                            // ReturnBuy and Machine put them on the out side, and Buy and
                            // ReturnSell on the in side. Any other invoice type gets no discount
                            // row.
                            if (currentType.Equals("Sell") || currentType.Equals("ReturnBuy") || currentType.Equals("Machine"))
                            {
                                Bal[1] += discountValue;
                                    dt.Rows.Add(itemString + " - خصم", date, "-", "-", "-", discountValue.ToString("0.00"),
                                        TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "",PrevRow);

                            }
                            else if (currentType.Equals("Buy") || currentType.Equals("ReturnSell"))
                            {
                                Bal[0] += discountValue;
                                
                                    dt.Rows.Add(itemString + " - خصم", date, "-", "-", discountValue.ToString("0.00"), "-",
                                        TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "",PrevRow);
                            }
                        }

                        // Same split as in the item branch. All non-Sell invoices, and Sell on
                        // detail "1", show the first item line here.
                        if (!currentType.Equals("Sell") || detailType.Equals("1"))
                        {
                            itemName = reader.GetValue<string>(8);
                            currencyValue = reader.GetDouble(9);
                            itemPrice3 = reader.GetDouble(22);
                            if (itemPrice3 != 0) currencyValue = itemPrice3;
                            quantity = Math.Abs(reader.GetDouble(10));
                            // The first row is a payment kind, so it gets the invoice note and the
                            // Dof3a mark and is shown with its MoneyPos and MoneyNeg amounts.
                            if (!int.TryParse(detailType, out _))
                            {
                                if (!reader.GetValue<string>(15).Equals(""))
                                {
                                    itemString += " - " + reader.GetValue<string>(15);
                                }

                                itemString += " - (" + Functions.getLangStr("Dof3a", "") + ")";
                                if (currentType.Equals("Sell") || currentType.Equals("ReturnBuy") || currentType.Equals("Machine"))
                                {
                                    Bal[0] += Checks;
                                    Bal[1] += Cash;
                                }
                                else
                                {
                                    Bal[1] += Checks;
                                    Bal[0] += Cash;
                                }

                                dt.Rows.Add(itemString, date, "-", "-", Checks.ToString("0.00"),
                                    Cash.ToString("0.00"), TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "",PrevRow);
                            }
                            else
                            {
                                // On the opening row, the invoice note is appended to the item
                                // name itself.
                                if (!reader.GetValue<string>(15).Equals(""))
                                {
                                    itemName = itemName + " - " + reader.GetValue<string>(15);
                                }

                                if (displayBarcodeCheck && !string.IsNullOrWhiteSpace(reader.GetValue<string>(31)))
                                {
                                    itemName = itemName + " - " + reader.GetValue<string>(31);
                                }

                                // Line total, replaced for a_VegetableMarket items as in the item
                                // branch.
                                var ItemPrice1 = quantity * currencyValue;
                                switch (reader.GetValue<string>(16))
                                {
                                    case "a_VegetableMarket":
                                        itemCurrency = reader.GetValue<string>(17);
                                        itemCurrency = itemCurrency.Equals("") ? "-" : itemCurrency;
                                        itemCurrency2 = reader.GetValue<string>(18);
                                        itemCurrency2 = itemCurrency2.Equals("") ? "-" : itemCurrency2;
                                        ItemPrice1 = double.Parse(reader.GetValue<string>(19));
                                        break;
                                    case string damage when damage.StartsWith("a_SerialNumber"):
                                        var key = currentInvoiceId + "|" + reader.GetValue<string>(21) + "|" + reader.GetValue<string>(20);
                                        if (ItemSn.ContainsKey(key))
                                        {
                                            itemSn = ItemSn[key];
                                        }
                                        break;
                                    case string damage when damage.StartsWith("a_storeNote"):
                                        if (!string.IsNullOrWhiteSpace(reader.GetValue<string>(23)))
                                        {
                                            itemName = itemName + " - " + reader.GetValue<string>(23);
                                        }
                                        if (!string.IsNullOrWhiteSpace(reader.GetValue<string>(33)) && SystemOptions.GetVal("a_store_SecondNote2") == "Y")
                                        {
                                            itemName = itemName + " - " + reader.GetValue<string>(33);
                                        }

                                        break;
                                }

                                // The opening line is always written as a new row because there is
                                // no earlier line of this invoice to merge into.
                                if (currentType.Equals("Sell") || currentType.Equals("ReturnBuy") || currentType.Equals("Machine"))
                                {
                                    Bal[0] += ItemPrice1;
                                    if (!string.IsNullOrWhiteSpace(itemName))
                                    {
                                        dt.Rows.Add(itemName, date, quantity.ToString(), currencyValue.ToString("0.00"), ItemPrice1.ToString("0.00"),
                                            "-", TotalFormat(Bal[0] - Bal[1], "0.0"), itemSn, itemCurrency, itemCurrency2, "", "", "", "",PrevRow);
                                    }
                                }
                                else
                                {
                                    Bal[1] += ItemPrice1;
                                    if (!string.IsNullOrWhiteSpace(itemName))
                                    {
                                        dt.Rows.Add(itemName, date, quantity.ToString(), currencyValue.ToString("0.00"), "-", ItemPrice1.ToString("0.00"),
                                            TotalFormat(Bal[0] - Bal[1], "0.0"), itemSn, itemCurrency, itemCurrency2, "", "", "", "",PrevRow);
                                    }
                                }

                                // Seeds the merge check for the invoice's next line.
                                dicountrow1 = currencyValue.ToString();
                                dicountrow0 = itemName;
                            }

                            // Marks the invoice as open for its following rows.
                            UseItemCostAsPrice = true;
                        }
                        else if (currentType.Equals("Sell"))
                        {
                            if (!reader.GetValue<string>(15).Equals(""))
                            {
                                itemString = itemString + " - " + reader.GetValue<string>(15);
                            }

                            if (!int.TryParse(detailType, out _))
                            {
                                itemString += " - (" + Functions.getLangStr("Dof3a", "") + ")";
                            }

                            Bal[0] += Checks;
                            Bal[1] += Cash;
                            dt.Rows.Add(itemString, date, "-", "-", Checks.ToString("0.00"), Cash.ToString("0.00"),
                                TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "",PrevRow);
                            UseItemCostAsPrice = true;
                            VegetableMarketRest = true;
                        }
                    }
                    else if (Checks != 0 || Cash != 0)
                    {
                        IsReturnedInvoice = PrevRow;
                        Bal[0] += Checks;
                        Bal[1] += Cash;
                        dt.Rows.Add(itemString, date, "-", "-", Checks.ToString("0.00"), Cash.ToString("0.00"),
                            TotalFormat(Bal[0] - Bal[1], "0.0"), "", "-", "", "", "", "", "", PrevRow);

                        try
                        {
                            // ShoesMoney entries whose MoneyNotes1 (column 32) contains '*' add a
                            // sub-table of '$'-separated name*price*factor records. For example,
                            // "A*10*3$B*5*2" gives rows of 30 and 10 with a running total of 30
                            // then 40. This total is kept in TheBal and never changes Bal.
                            if (damageType.StartsWith("ShoesMoney"))
                            {
                                var EmpNote = reader.GetValue<string>(32);
                                if (EmpNote.Contains('*'))
                                {
                                    var items = EmpNote.Split(new char[] { '$' });
                                    // Header row of the sub-table. Its last value is 0 instead of
                                    // a money id.
                                    dt.Rows.Add("الموديل", "", "الكمية", "السعر", "مدين", "دائن", "المجموع", "", "-", "", "", "", "", "", 0);
                                    var TheBal = 0.0;
                                    for (var i = 0; i < items.Length; i++)
                                    {
                                        // Empty pieces, such as the one after a trailing '$', are
                                        // skipped.
                                        if (!string.IsNullOrWhiteSpace(items[i]))
                                        {
                                            var item = items[i].Split(new char[] { '*' });
                                            var TempItemPrice = double.Parse(item[1]);
                                            var TempItemFactor = double.Parse(item[2]);
                                            TempItemPrice *= TempItemFactor;
                                            TheBal += TempItemPrice;
                                            dt.Rows.Add(item[0], "", item[1], item[2], "0.00", TempItemPrice.ToString("0.00"),
                                        TotalFormat(TheBal, "0.0"), "", "-", "", "", "", "", "",PrevRow);
                                        }
                                    }
                                    dt.Rows.Add("", "", "", "", "", "");
                                }
                            }
                        }
                        catch { }
                    }
                }
            }

            // Closes the reader so that the shared command's connection can run its next query.
            reader.Close();
            // The final {in, out} totals, which the caller can pass as PrevSumIn and PrevSumOut
            // for a following period.
            return Bal;
        }

    }
}
