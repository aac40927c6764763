/*
 * Builds an account statement for one account and date range into the caller's DataTable, and
 * returns the running debit, credit and item-quantity totals as a three-element array. One MySQL
 * query joins money detail rows with vouchers, currencies, invoices and their lines, items,
 * checks, banks and maintenance records, converting amounts into the report currency. The loop
 * then walks the ordered rows and writes header, item, check and movement rows, each carrying the
 * running balance. Flags and previous-row ids carried between iterations decide whether a row
 * starts a new voucher or invoice or continues the one before it. Box entries from
 * InvoiceReportDofa3 are inserted as the invoice id changes, and any still unwritten are appended
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using static GARDETIA.Global.Enums;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// PrevSumIn and PrevSumOut seed the debit and credit totals so the balance continues from
        /// an earlier period; the quantity total starts at zero. CurrId and CurrVal pick the report
        /// currency and its rate, PrjId and SrchStr add optional project and label filters,
        /// SpecOrderBy sorts by voucher type first, and langid is passed on to addThingsToNote.
        /// Rows are added to dt by position, so its columns must accept the argument order used by
        /// the dt.Rows.Add calls below.
        /// </summary>
        public static double[] AddInvoicesToNewReport2(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut, DataTable dt, string CurrVal, string CurrId, string PrjId, bool SpecOrderBy, string SrchStr, string langid = "")
        {
            // Index 0 is the debit total, 1 the credit total and 2 the summed item quantity; every
            // balance shown is index 0 minus index 1.
            double[] SumInOut = new double[3]; // Sum In, Sum Out, Sum Quantity
            SumInOut[0] = PrevSumIn;
            SumInOut[1] = PrevSumOut;
            // Filled only when Vars.AccountMoneySerial is set; the a_SerialNumber branches look up
            // serial text in it by invoice id, line id and item id.
            Dictionary<string, string> itemserialss = new Dictionary<string, string>();
            // Keys are compared with the previous row's invoice id; each string[] is written with
            // indexes 2 and 3 parsed as debit and credit and index 4 as the last column.
            Dictionary<long, List<string[]>> boxes = InvoiceReportDofa3(AccountID, DateFrom, DateTo);
            if (Vars.AccountMoneySerial)
            {
                itemserialss = ItemSerial.GetItemserialForAccBtDates(AccountID, DateFrom, DateTo);
            }
            // When the Items-Unit-Equivalent option is Y, item lines take their quantity from
            // column 42 and multiply the price by a unit factor read from column 41.
            bool Unit_Qnt_Equiv_Log = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");
            // True when at least one item's type contains Shoes; it is used only in the ORDER BY
            // tail.
            bool showdetailsitemsonly = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'") != "";

            MySQLClass.cmd1.CommandText = " SELECT CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString),IF(m.currid != @CurrId, CONCAT(' - ' , curr.currstring , ' (' , m.currval,')'),'')) AS Rs1, " + Environment.NewLine + 
                " m.MoneyNotes2,m.MoneyDate ,SUM(IF(m.Currid = @CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal)),SUM(IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal)), " + Environment.NewLine + 
                " IF(d.MoneyDetType = 'Cash','نقداً',IF(d.MoneyDetType = 'DisCount','خصم','-')), " + Environment.NewLine + 
                " SUM(IF(m.Currid=@CurrId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@CurrVal)),IFNULL(c.Checkid,0),IFNULL(it.ItemString,''), " + Environment.NewLine + 
                " IF(m.Currid=@CurrId,IFNULL(id.Price,0)/m.currval,IFNULL(id.Price,0)/@CurrVal),IFNULL((id.Quantity),0),IFNULL(d.theInvoiceId,0),IF(m.Currid=@CurrId,i.totvalue/m.currval,i.totvalue/@CurrVal)," + Environment.NewLine + 
                " IFNULL(i.invoicetype,'') AS '13',IFNULL(d.MoneyDetType,'0') AS '14',  " + (SystemOptions.GetVal("Invoice-Note-Account-Money").Equals("Y") ? " IFNULL(i.InvoiceNote,'') " : "''") + "  AS '15',IFNULL(it.ItemType,'') AS '16',IFNULL(id.Col5,'') AS '17',IFNULL(id.col4,'0') AS '18', IFNULL(id.theitemid,'') AS '19', IFNULL(id.detid,'') AS '20',IFNULL(id.spcol7,'') AS '21',IFNULL(id.spcol8,'') AS '22',IFNULL(id.spcol9,'') AS '23',IFNULL(id.col2,'0') AS '24', " + Environment.NewLine + 
                " IFNULL(id.Price/(1+(SELECT moneypos FROM moneydet WHERE moneydettype = 'C' AND theinvoiceid = invoiceid AND moneypos != 0 LIMIT 1)/totvalue),0) AS 'InvCostIdx25', " + Environment.NewLine + 
                " IFNULL(accountownerno,'') AS '26',IFNULL(chid,'') AS '27',IFNULL(DATE_FORMAT(c.checkdate, '%Y-%m-%d'),'') AS '28',IFNULL(b.bankstring,'') AS '29',IFNULL(c.checkstring,'') AS '30', " + Environment.NewLine + 
                " (SELECT SUM(IF(m.Currid=@CurrId,moneypos/m.currval,moneypos/@CurrVal)) FROM moneydet WHERE moneyid = d.moneyid AND theaccountid = d.theaccountid LIMIT 1) AS '31',(SELECT SUM(IF(m.Currid=@CurrId,moneyneg/m.currval,moneyneg/@CurrVal)) FROM moneydet WHERE moneyid = d.moneyid AND theaccountid = d.theaccountid LIMIT 1) AS '32',m.moneytype AS '33',m.moneyid as '34', " + Environment.NewLine + 
                " IFNULL(mnew.itemstring,'') AS '35',IFNULL(mnew.itemserial,'') AS '36',IFNULL(mnew.status,'') AS '37',IFNULL(cnew.Resourcestring,'') AS '38',IFNULL(cnew.status,'') AS '39', " + Environment.NewLine + (Vars.JALMETRO2024 ? " IFNULL(ieq.itemunit,'') " : " IF(id.spcol7 LIKE 'IEU%',IFNULL((SELECT itemunit FROM itemunitequivalent AS ieq WHERE ieq.id = id.spcol8 LIMIT 1),''),'') ") + " AS '40', " + Environment.NewLine + 
                " IFNULL(" + (Vars.JALMETRO2024 ? "ABS(ieq.quantity)" : "id.spcol7") + ",'IEU█x') AS '41',IFNULL(" + (Vars.JALMETRO2024 ? "ABS(id.quantity/ieq.quantity)" : "id.spcol9") + ",'') AS '42',id.col1 AS '43',id.col2 AS '44',id.col3 AS '45',c.Returned AS '46',id.size,id.color,id.tsize,id.tqnts,IFNULL(id.Col6,'') AS '51' " + Environment.NewLine + 
                " FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " + Environment.NewLine + 
                " JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine + 
                " JOIN currency AS curr ON curr.currid = m.currid " + Environment.NewLine + 
                " LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " + Environment.NewLine + 
                " LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " + Environment.NewLine + 
                " LEFT JOIN items AS it ON it.ItemId=id.theItemId " + Environment.NewLine + 
                " LEFT JOIN banks AS b ON b.bankid = c.bankid " + Environment.NewLine + 
                " LEFT JOIN maintenancenew as mnew on mnew.moneyid = m.moneyid " + Environment.NewLine + 
                " LEFT JOIN maintenancecar as cnew on cnew.moneyid = m.moneyid " + Environment.NewLine + (Vars.JALMETRO2024 ? " LEFT JOIN itemunitequivalent AS ieq ON ieq.id = id.UnitId " : "") +
                " WHERE d.theAccountId = @AccountID " + Environment.NewLine +
                " AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine +
                " AND IF(m.moneytype != 'Maint' AND m.moneytype != 'ByHand',( d.MoneyPos != 0 OR d.MoneyNeg != 0 OR d.theinvoiceid != 0), TRUE) AND IFNULL(it.ItemType,'') != 'b_al' " + Environment.NewLine +
                " AND IF(moneydettype = 'dofaaAcc' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                " AND IF(moneydettype = 'dofaaBox' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                " AND IF(moneydettype = 'C' AND NOT ISNULL(id.detid),id.detid =1,TRUE)  " + (Vars.Invoice_Zero ? "" : " AND IFNULL(i.totvalue,'-1') != 0 ") + Environment.NewLine +
                " AND IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),IF(m.moneytype LIKE 'Invoice_B%' || m.moneytype LIKE 'Invoice_RS%',d.detid = 2,d.detid = 4),TRUE)  AND IF((m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') AND d.theinvoiceid != 0,id.detid = 1,TRUE) " + Environment.NewLine + 
                " AND m.moneytype != 'Invoice_ST' " + Environment.NewLine + (Vars.Invoice_Zero ? "" : " AND (m.moneytype NOT LIKE 'Invoice_%' OR IFNULL(i.totvalue,-5) != 0) ") + Environment.NewLine +
                (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") + Environment.NewLine +
                " GROUP BY m.moneyid,d.theaccountid,id.theitemid,id.detid,c.checkid,IF(m.moneytype = 'ByHand' OR m.moneytype LIKE 'Money%' OR d.moneydettype LIKE 'dofaa%',d.detid,TRUE) " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(SrchStr) ? "" : " HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") + Environment.NewLine +
                " ORDER BY " + (SpecOrderBy ? " m.moneytype ASC," : " ") + "DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') ASC,m.MoneyId ASC,d.MoneyDetType ASC" + (showdetailsitemsonly ? ",id.detid" : ",id.detid") + ";" + Environment.NewLine;

            // cmd1 is a shared static command, so parameters left from an earlier query are
            // cleared first; @PrjId and @SrchStr are bound even when their SQL clauses were left
            // out.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrId", CurrId);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrVal", CurrVal);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.cmd1.Parameters.AddWithValue("@SrchStr", SrchStr);
            // The reader stays open for the whole loop and is closed only after the leftover box
            // rows are written.
            MySqlDataReader rd = MySQLClass.cmd1.ExecuteReader();
            string temp, temp2, Rss1, InvItemUnit;
            string NewInvoice = "";
            string DetType = "";
            string MoneyTypeStr = "";
            string ItemType = "";
            string RsTemp = "";
            string RsTemp2 = "";
            string RsTemp3 = "";
            string frthItem = "";
            double InvQnty = 0, InvPrice = 0, InvIdxPrice = 0, drprice = 0;
            // The ...2 variables hold the previous row's values and start at zero, so the first
            // row with a non-zero id counts as a change of voucher or invoice.
            long MoneyId1 = 0, MoneyId2 = 0, InvId1 = 0, InvId2 = 0, PrevInvId2 = 0; bool unusedInv1 = false;

            // True once an invoice header has been written, while following rows of the same
            // invoice should only add item or payment lines.
            bool invitemdet = false;
            // Set when the shoe-set read-ahead stops on a row that belongs elsewhere; the loop
            // then handles that already-read row instead of calling Read again.
            bool pendingRow = false;
            // Collects invoices whose unit text lacks HelperVars.SEP; shown once after the loop.
            string errors = "";
            // pendingRow is tested first so a row read ahead is not skipped by a second Read.
            while (pendingRow || rd.Read())
            {
                pendingRow = false;
                temp = "";
                temp2 = "";
                // Column 2 is the voucher date; Rss1 is its display text, used in the date column
                // of movement rows.
                DateTime day = rd.GetDateTime(2);
                Rss1 = day.ToString(HelperVars.DateOnlyFormat);
                // Columns 3 and 4 are the converted debit and credit sums of this detail group; in
                // the check branch crpric is later overwritten with the check value.
                drprice = rd.GetDouble(3);
                double crpric = rd.GetDouble(4);
                // InvId1 receives the check id from column 7 and InvId2 the money id from column
                // 34; a non-zero InvId1 sends the row to the check branch.
                InvId1 = rd.GetInt64(7);
                InvId2 = rd.GetInt64(34);
                // Column 33 is the voucher type; its Invoice prefix and exact Enums.MoneyType
                // names select the branches below.
                MoneyTypeStr = rd.GetValue<string>(33);
                // Reset every row; only read again when the unit-equivalence option is on.
                InvItemUnit = 0.ToString();
                NewInvoice = ""; InvQnty = 0; InvPrice = 0; InvIdxPrice = 0; ItemType = ""; frthItem = "";
                // The try stops at the first failing read, such as a NULL in columns 43 to 45,
                // which are not wrapped in IFNULL and are NULL on rows without an invoice line;
                // fields after it keep their defaults and the row is still processed.
                OrdersDet invd = new OrdersDet();
                try
                {
                    invd.Col1 = rd.GetDouble(43);
                    invd.Col2 = rd.GetDouble(44);
                    invd.Col3 = rd.GetDouble(45);
                    invd.Col4 = rd.GetDouble(18);
                    invd.Col5 = rd.GetValue<string>(17);
                    invd.Col6 = rd.GetValue<string>(51);
                    invd.SPCol7 = rd.GetValue<string>(41);
                    invd.SPCol8 = rd.GetValue<string>(22);
                    invd.SPCol9 = rd.GetValue<string>(42);
                    invd.Size = rd.GetValue<string>(rd.GetOrdinal("size"));
                    invd.Color = rd.GetValue<string>(rd.GetOrdinal("color"));
                    invd.tSize = rd.GetValue<string>(rd.GetOrdinal("tsize"));
                    invd.tQnts = rd.GetValue<string>(rd.GetOrdinal("tqnts"));
                }
                catch { }

                // Any non-invoice voucher ends continuation mode, so its row is handled as a
                // stand-alone movement.
                if (!MoneyTypeStr.StartsWith("Invoice")) { invitemdet = false; }

                // MoneyId1 receives the invoice id from column 11, which is 0 when the detail has
                // no invoice.
                MoneyId1 = rd.GetInt64(11);
                if (invitemdet) // improve speed - no need to put all this vars again when it is not a new invoice
                {
                    // An invoice id of 0 ends continuation mode without writing anything in this
                    // block.
                    if (MoneyId1 != 0)
                    {
                        // A different invoice id means a new invoice: the flag is cleared so the
                        // header path further down writes its header.
                        if (MoneyId2 != MoneyId1)
                        {
                            invitemdet = false; unusedInv1 = false;
                        }
                        else
                        {
                            // Column 14 is the detail type; RsTemp2 remembers the last one so a
                            // change inside the same invoice can be detected.
                            RsTemp = rd.GetValue<string>(14);
                            // On a sale, a change to a non-empty detail type inside the same
                            // invoice adds a separate movement row and updates the totals instead
                            // of an item line.
                            if (DetType.Equals("Sell") && (!RsTemp2.Equals(RsTemp)) && !RsTemp.Equals(""))
                            {
                                RsTemp2 = RsTemp;
                                SumInOut[0] += drprice;
                                SumInOut[1] += crpric;
                                temp = rd.GetValue<string>(0);
                                temp2 = rd.GetValue<string>(1);
                                if (!temp2.Trim().Equals(""))
                                {
                                    temp = temp + " - " + temp2;
                                }
                                if (!(rd.GetValue<string>(15).Equals("")))
                                {
                                    temp = temp + " - " + rd.GetValue<string>(15);
                                }
                                // Numeric detail types get no suffix; C gets the ByHandOut text
                                // and any other non-numeric type the Dof3a text.
                                if (!int.TryParse(RsTemp, out int temp3))
                                {
                                    if (RsTemp.Equals("C")) { temp = temp + " - (" + Functions.getLangStr("ByHandOut") + ")"; }
                                    else { temp = temp + " - (" + Functions.getLangStr("Dof3a") + ")"; }
                                }

                                // Marker-2 rows carry label, date, debit, credit and running
                                // balance; the last column is the money id.
                                dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", InvId2);
                            }
                            // On a purchase, a changed detail type is written as a movement row
                            // only if it is non-numeric; a numeric one clears the flag so the
                            // header path below restarts the invoice.
                            if (DetType.Equals("Buy") && (!RsTemp2.Equals(RsTemp)) && MoneyId1 == MoneyId2)
                            {
                                if (!int.TryParse(RsTemp, out int temp3))
                                {
                                    RsTemp2 = RsTemp;
                                    SumInOut[0] += drprice;
                                    SumInOut[1] += crpric;
                                    temp = rd.GetValue<string>(0);
                                    temp2 = rd.GetValue<string>(1);
                                    if (!temp2.Trim().Equals(""))
                                    {
                                        temp = temp + " - " + temp2;
                                    }
                                    if (!(rd.GetValue<string>(15).Equals("")))
                                    {
                                        temp = temp + " - " + rd.GetValue<string>(15);
                                    }
                                    if (RsTemp.Equals("C")) { temp = temp + " - (" + Functions.getLangStr("ByHandOut") + ")"; }
                                    else { temp = temp + " - (" + Functions.getLangStr("Dof3a") + ")"; }

                                    dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", InvId2);
                                }
                                else
                                {
                                    invitemdet = false;
                                }
                            }
                            else if (!(DetType.Equals("Sell")) || (RsTemp.Equals("1")))
                            {
                                // Reached when the purchase test above fails, for any non-sale
                                // invoice or a sale row whose detail type is 1; the row becomes an
                                // item line. Column 8 is the item name, and an empty name
                                // suppresses the item row while its quantity is still counted.
                                NewInvoice = rd.GetValue<string>(8);
                                InvPrice = rd.GetDouble(9);
                                // Column 25 is the line price divided by one plus the ratio of the
                                // invoice's C-type extra amount to its total: price 110 with extra
                                // 10 on a total of 100 gives 110 / 1.1 = 100. It is 0 when there
                                // is no such amount, leaving the plain price.
                                InvIdxPrice = rd.GetDouble(25);
                                if (InvIdxPrice != 0)
                                {
                                    InvPrice = InvIdxPrice;
                                }
                                // Quantities are taken unsigned, so every line adds positively to
                                // the quantity total.
                                InvQnty = Math.Abs(rd.GetDouble(10));
                                ItemType = rd.GetValue<string>(16);
                                if (Unit_Qnt_Equiv_Log)
                                {
                                    // With unit equivalence, a quantity that fails to parse
                                    // becomes 0.
                                    double.TryParse(rd.GetValue<string>(42), out InvQnty);
                                    InvItemUnit = rd.GetValue<string>(41);
                                    double itm = 0;
                                    // Under JALMETRO2024 column 41 is the unit's quantity itself;
                                    // otherwise it is spcol7 text whose second part after
                                    // HelperVars.SEP is the factor.
                                    if (Vars.JALMETRO2024)
                                    {
                                        double.TryParse(InvItemUnit, out itm);
                                    }
                                    else
                                    {
                                        if (!InvItemUnit.Contains(HelperVars.SEP))
                                        {
                                            // Without a separator the factor falls back to 1 and
                                            // the invoice is queued for the error message.
                                            itm = 1; errors += NewInvoice + " inv " + MoneyId1.ToString() + Environment.NewLine;
                                        }
                                        else
                                        {
                                            double.TryParse(InvItemUnit.Split(HelperVars.SEP)[1], out itm);
                                        }
                                    }
                                    // The price becomes the price per equivalent unit, rounded to
                                    // 2 places: 2.5 × 12 gives 30.00. A factor that fails to parse
                                    // is 0 and zeroes the price.
                                    InvPrice = Math.Round(InvPrice * itm, 2);
                                }
                                SumInOut[2] += InvQnty;
                                // The note text comes from addThingsToNote, given the language,
                                // item type, line fields and the unit name from column 40.
                                temp = addThingsToNote(langid, ItemType, invd, rd.GetValue<string>(40));
                                // The line total defaults to quantity × price and is replaced
                                // below for vegetable-market items.
                                double XPrice = InvQnty * InvPrice;
                                if (ItemType.StartsWith("a_VegetableMarket"))
                                {
                                    // Column 18 supplies the line total. A non-numeric column 18
                                    // throws here.
                                    XPrice = double.Parse(rd.GetValue<string>(18));
                                }
                                else if (ItemType.StartsWith("a_SerialNumber"))
                                {
                                    // The lookup key is invoice id|line id|item id; a hit replaces
                                    // the note with the serial text.
                                    RsTemp = rd.GetValue<string>(19);
                                    RsTemp3 = rd.GetValue<string>(20);
                                    RsTemp = MoneyId1.ToString() + "|" + RsTemp3 + "|" + RsTemp;
                                    if (itemserialss.ContainsKey(RsTemp))
                                    {
                                        temp = itemserialss[RsTemp];
                                    }
                                    // Serial text containing a comma moves to the detail column,
                                    // and the row gets the s marker.
                                    if (temp.Contains(","))
                                    {
                                        frthItem = temp;
                                        temp = "";
                                    }
                                }
                                else if (ItemType.StartsWith("a_Shoes"))
                                {
                                    // Shoe lines are grouped by column 18 plus color, total size
                                    // and total quantities, within the same Rs1 label.
                                    RsTemp = rd.GetValue<string>(18) + invd.Color + invd.tSize + invd.tQnts;
                                    RsTemp3 = rd.GetValue<string>(0);
                                    // Only colors containing the localized ShoesSet text are
                                    // merged; other shoe lines fall through to the normal item
                                    // row.
                                    if (invd.Color.Contains(Functions.getLangStr("ShoesSet")))
                                    {
                                        // frthItem lists quantity-size pairs: rows of 2 in size 40
                                        // and 3 in size 41 give InvQnty 5 and the detail 2-40 then
                                        // 3-41, each followed by spaces.
                                        frthItem = Math.Abs(rd.GetDouble(10)) + "-" + invd.Size + "      ";
                                        bool nextRow = false;
                                        // Reads ahead while rows match the group; the first row
                                        // that does not match ends the group and is kept for the
                                        // next loop pass.
                                        while (rd.Read())
                                        {
                                            if (rd.GetValue<string>(0) == RsTemp3 && RsTemp.Equals(rd.GetValue<string>(18) + rd.GetValue<string>(rd.GetOrdinal("color")) + rd.GetValue<string>(rd.GetOrdinal("tsize")) + rd.GetValue<string>(rd.GetOrdinal("tqnts"))))
                                            {
                                                InvQnty = InvQnty + Math.Abs(rd.GetDouble(10));
                                                SumInOut[2] += Math.Abs(rd.GetDouble(10));
                                                frthItem = frthItem + Math.Abs(rd.GetDouble(10)) + "-" + rd.GetValue<string>(rd.GetOrdinal("size")) + "      ";
                                            }
                                            else
                                            {
                                                // The merged line total is InvQnty × InvPrice, not
                                                // the XPrice computed earlier.
                                                if (!string.IsNullOrWhiteSpace(NewInvoice))
                                                {
                                                    dt.Rows.Add(NewInvoice, InvQnty.ToString("0.00"), InvPrice.ToString("0.00"), (InvQnty * InvPrice).ToString("0.00") + "   ", temp, "1", "s", frthItem, "", "", "", "", "", "", InvId2);
                                                }
                                                // Continuation stays on so the pending row is tested
                                                // against the same invoice.
                                                invitemdet = true; nextRow = true; break;
                                            }
                                        }
                                        if (nextRow)
                                        {
                                            // continue skips the box flush and the previous-id
                                            // update at the end of the loop.
                                            pendingRow = true; continue;
                                        }
                                        // The reader ran out inside the group, so the last merged
                                        // line is written here.
                                        if (!string.IsNullOrWhiteSpace(NewInvoice))
                                            dt.Rows.Add(NewInvoice, InvQnty.ToString("0.00"), InvPrice.ToString("0.00"), (InvQnty * InvPrice).ToString("0.00") + "   ", temp, "1", "s", frthItem, "", "", "", "", "", "", InvId2);
                                        // This break leaves the outer while loop and goes straight
                                        // to the leftover boxes.
                                        break;
                                    }
                                }
                                // Normal item line with marker 1; the fourth column is the line
                                // total followed by padding spaces.
                                if (!string.IsNullOrWhiteSpace(NewInvoice))
                                    dt.Rows.Add(NewInvoice, InvQnty.ToString("0.00"), InvPrice.ToString("0.00"), XPrice.ToString("0.00") + "   ", temp, "1", string.IsNullOrWhiteSpace(frthItem) ? "" : "s", frthItem, "", "", "", "", "", "", InvId2);

                                invitemdet = true;
                            }
                        }
                    }
                    else
                    {
                        // Invoice id 0 while continuing, so the row falls through to the
                        // stand-alone handling below.
                        invitemdet = false;
                    }
                }
                // When the invoice id changes, box groups whose key is at or below the previous
                // invoice id are written before this row, each line with its own running balance.
                if ((MoneyId2 >= 0) && (MoneyId2 != MoneyId1) && boxes.Count > 0)
                {
                    foreach (KeyValuePair<long, List<string[]>> box in boxes)
                    {
                        if (box.Key <= MoneyId2)
                        {
                            // An empty marker-2 row separates each box group.
                            dt.Rows.Add("", "", "", "", "", "2");
                            box.Value.ForEach(sttt =>
                            {
                                // double.Parse throws on non-numeric box amounts.
                                SumInOut[0] += double.Parse(sttt[2]);
                                SumInOut[1] += double.Parse(sttt[3]);
                                dt.Rows.Add(sttt[0], sttt[1], sttt[2], sttt[3], TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", sttt[4]);
                            });
                            // Cleared so the group is not written again by a later change or by
                            // the final flush; the key stays in the dictionary.
                            box.Value.Clear();
                        }
                    }
                }
                // Rows with a check that are not invoice continuations go to the check branch.
                if ((InvId1 != 0) && (!invitemdet))
                {
                    // First check row of a voucher: a marker-7 separator and one summary line with
                    // the voucher total, whose balance already has that total applied before the
                    // checks are added.
                    if (InvId2 != PrevInvId2)
                    {
                        temp = rd.GetValue<string>(0);
                        temp2 = rd.GetValue<string>(1);
                        if (!temp2.Trim().Equals(""))
                        {
                            temp = temp + " - " + temp2;
                        }
                        dt.Rows.Add("", "", "", "", "", "7");
                        // MoneyIn summaries show the voucher's credit total from column 32 and
                        // MoneyOut ones its debit total from column 31; other types get only the
                        // separator.
                        if (MoneyTypeStr.Equals(Enums.MoneyType.MoneyIn.ToString()))
                            dt.Rows.Add(temp, Rss1, "0.0", rd.GetDouble(32).ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1] - rd.GetDouble(32), "0.0"), "5", "", "", "", "", "", "", "", "", InvId2);
                        else if (MoneyTypeStr.Equals(Enums.MoneyType.MoneyOut.ToString()))
                            dt.Rows.Add(temp, Rss1, rd.GetDouble(31).ToString("0.00"), "0.0", TotalFormat(SumInOut[0] - SumInOut[1] + rd.GetDouble(31), "0.0"), "5", "", "", "", "", "", "", "", "", InvId2);
                    }

                    // Each check then gets its own marker-7 line: label from column 5, then
                    // account owner, chid, date, bank and check text from columns 26 to 30, and
                    // the check value.
                    temp = rd.GetValue<string>(5);
                    // crpric now holds the converted check value from column 6, not the credit
                    // sum.
                    crpric = rd.GetDouble(6);
                    RsTemp = rd.GetValue<string>(14);

                    // The check value goes to debit when the detail group has a debit amount,
                    // otherwise to credit.
                    if (drprice != 0)
                    {
                        SumInOut[0] += crpric;
                    }
                    else
                    {
                        SumInOut[1] += crpric;
                    }
                    // For MoneyOut the label is replaced: detail type ChecksP gets one fixed label
                    // and any other check detail the second.
                    if (MoneyTypeStr.Equals(Enums.MoneyType.MoneyOut.ToString()))
                    {
                        if (RsTemp.Equals(MoneyDetailType.ChecksP.ToString()))
                        {
                            temp = "صادر";
                        }
                        else
                        {
                            temp = "مجيَّر";
                        }
                    }
                    // Check transfer vouchers start the row with a fixed phrase and column 46, the
                    // check's Returned value, plus the voucher note in parentheses when there is
                    // one.
                    if (MoneyTypeStr.Equals(Enums.MoneyType.MoneyChckB.ToString()))
                    {
                        temp2 = rd.GetValue<string>(1);
                        dt.Rows.Add("نقل شيك " + rd.GetValue<string>(46) + (!string.IsNullOrWhiteSpace(temp2) ? " (" + rd.GetValue<string>(1) + ")" : ""), rd.GetValue<string>(26), rd.GetValue<string>(27), rd.GetValue<string>(28), rd.GetValue<string>(29), "7", rd.GetValue<string>(30), crpric.ToString("0.00"), "", "", "", "", "", "", InvId2);
                    }
                    else
                    {
                        dt.Rows.Add(temp, rd.GetValue<string>(26), rd.GetValue<string>(27), rd.GetValue<string>(28), rd.GetValue<string>(29), "7", rd.GetValue<string>(30), crpric.ToString("0.00"), "", "", "", "", "", "", InvId2);
                    }
                }
                else if (!invitemdet)
                {
                    // No check and no active invoice: the row starts a new invoice or is a plain
                    // movement, labelled with Rs1 and the voucher note.
                    temp = rd.GetValue<string>(0);
                    temp2 = rd.GetValue<string>(1);
                    if (!temp2.Trim().Equals(""))
                    {
                        temp = temp + " - " + temp2;
                    }
                    if (!MoneyTypeStr.StartsWith("Invoice"))
                    {
                        // Non-invoice vouchers are treated as having no invoice, which also leaves
                        // MoneyId2 at 0 after this row.
                        MoneyId1 = 0;
                    }
                    invitemdet = false;
                    if (MoneyId1 != 0)
                    {
                        if (!(rd.GetValue<string>(15).Equals("")))
                        {
                            temp = temp + " - " + rd.GetValue<string>(15);
                        }
                        // A marker-2 separator precedes every invoice header.
                        dt.Rows.Add("", "", "", "", "", "2");
                        // DetType is the invoice type from column 13, and RsTemp2 records the
                        // detail type so later rows of this invoice can detect a change.
                        DetType = rd.GetValue<string>(13);
                        RsTemp = rd.GetValue<string>(14);
                        // Header totals are added once per detail group; item lines after it do
                        // not change them.
                        SumInOut[0] += drprice;
                        SumInOut[1] += crpric;
                        RsTemp2 = RsTemp;
                        // Non-sales, and sales with detail type 1, get a header plus the first
                        // item line; other sale detail types are handled below.
                        if (!DetType.Equals("Sell") || RsTemp.Equals("1"))
                        {
                            // A non-numeric detail type such as C or a dofaa payment gives a
                            // movement row only and leaves continuation off.
                            if (!int.TryParse(RsTemp, out int temp3))
                            {
                                if (RsTemp.Equals("C")) { temp = temp + " - (" + Functions.getLangStr("ByHandOut") + ")"; }
                                else { temp = temp + " - (" + Functions.getLangStr("Dof3a") + ")"; }
                                dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", InvId2);
                            }
                            else
                            {
                                NewInvoice = rd.GetValue<string>(8);
                                // Marker 3 marks a header followed by item lines, and 2 one
                                // without an item name.
                                dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), string.IsNullOrWhiteSpace(NewInvoice) ? "2" : "3", "", "", "", "", "", "", "", "", InvId2);
                                InvPrice = rd.GetDouble(9);
                                // Column 25 follows the same rule as in the continuation branch.
                                InvIdxPrice = rd.GetDouble(25);
                                if (InvIdxPrice != 0)
                                {
                                    InvPrice = InvIdxPrice;
                                }
                                InvQnty = Math.Abs(rd.GetDouble(10));
                                ItemType = rd.GetValue<string>(16);
                                double XPrice = InvQnty * InvPrice;
                                if (Unit_Qnt_Equiv_Log)
                                {
                                    double.TryParse(rd.GetValue<string>(42), out InvQnty);
                                    double itm = 0;
                                    InvItemUnit = rd.GetValue<string>(41);
                                    if (Vars.JALMETRO2024)
                                    {
                                        double.TryParse(InvItemUnit, out itm);
                                    }
                                    else
                                    {
                                        if (!InvItemUnit.Contains(HelperVars.SEP))
                                        {
                                            itm = 1; errors += NewInvoice + " inv " + MoneyId1.ToString() + Environment.NewLine;
                                        }
                                        else
                                        {
                                            double.TryParse(InvItemUnit.Split(HelperVars.SEP)[1], out itm);
                                        }
                                    }
                                    InvPrice = Math.Round(InvPrice * itm, 2);
                                }
                                temp = addThingsToNote(langid, ItemType, invd, rd.GetValue<string>(40));
                                SumInOut[2] += InvQnty;
                                if (rd.GetValue<string>(16).Contains("a_VegetableMarket"))
                                {
                                    // Column 18 supplies the line total here too and must be
                                    // numeric.
                                    XPrice = double.Parse(rd.GetValue<string>(18));
                                }
                                else if (ItemType.StartsWith("a_SerialNumber"))
                                {
                                    RsTemp = rd.GetValue<string>(19);
                                    RsTemp3 = rd.GetValue<string>(20);
                                    RsTemp = MoneyId1.ToString() + "|" + RsTemp3 + "|" + RsTemp;
                                    if (itemserialss.ContainsKey(RsTemp))
                                    {
                                        temp = itemserialss[RsTemp];
                                    }
                                    if (temp.Contains(","))
                                    {
                                        frthItem = temp;
                                        temp = "";
                                    }
                                }
                                else if (ItemType.StartsWith("a_Shoes"))
                                {
                                    RsTemp = rd.GetValue<string>(18) + invd.Color + invd.tSize + invd.tQnts;
                                    RsTemp3 = rd.GetValue<string>(0);
                                    if (invd.Color.Contains(Functions.getLangStr("ShoesSet")))
                                    {
                                        frthItem = Math.Abs(rd.GetDouble(10)) + "-" + invd.Size + "      ";
                                        bool nextRow = false;
                                        while (rd.Read())
                                        {
                                            if (rd.GetValue<string>(0) == RsTemp3 && RsTemp.Equals(rd.GetValue<string>(18) + rd.GetValue<string>(rd.GetOrdinal("color")) + rd.GetValue<string>(rd.GetOrdinal("tsize")) + rd.GetValue<string>(rd.GetOrdinal("tqnts"))))
                                            {
                                                InvQnty = InvQnty + Math.Abs(rd.GetDouble(10));
                                                SumInOut[2] += Math.Abs(rd.GetDouble(10));
                                                frthItem = frthItem + Math.Abs(rd.GetDouble(10)) + "-" + rd.GetValue<string>(rd.GetOrdinal("size")) + "      ";
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(NewInvoice))
                                                {
                                                    dt.Rows.Add(NewInvoice, InvQnty.ToString("0.00"), InvPrice.ToString("0.00"), (InvQnty * InvPrice).ToString("0.00") + "   ", temp, "1", "s", frthItem, "", "", "", "", "", "", InvId2);
                                                }
                                                // This branch also records the ids, because continue
                                                // skips the update at the loop end.
                                                invitemdet = true; nextRow = true; MoneyId2 = MoneyId1; PrevInvId2 = InvId2; break;
                                            }
                                        }
                                        if (nextRow)
                                        {
                                            pendingRow = true; continue;
                                        }
                                        if (!string.IsNullOrWhiteSpace(NewInvoice))
                                            dt.Rows.Add(NewInvoice, InvQnty.ToString("0.00"), InvPrice.ToString("0.00"), (InvQnty * InvPrice).ToString("0.00") + "   ", temp, "1", "s", frthItem, "", "", "", "", "", "", InvId2);
                                        break;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(NewInvoice))
                                    dt.Rows.Add(NewInvoice, InvQnty.ToString("0.00"), InvPrice.ToString("0.00"), XPrice.ToString("0.00") + "   ", temp, "1", string.IsNullOrWhiteSpace(frthItem) ? "" : "s", frthItem, "", "", "", "", "", "", InvId2);

                                // Following rows of this invoice enter the continuation block.
                                invitemdet = true;
                            }
                        }
                        else if (DetType.Equals("Sell"))
                        {
                            // A sale with another detail type gets a header movement row only; a
                            // numeric type still turns continuation on so later rows may add item
                            // lines.
                            if (!int.TryParse(RsTemp, out int temp3))
                            {
                                if (RsTemp.Equals("C")) { temp = temp + " - (" + Functions.getLangStr("ByHandOut") + ")"; }
                                else { temp = temp + " - (" + Functions.getLangStr("Dof3a") + ")"; }
                                dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", InvId2);
                            }
                            else
                            {
                                dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", InvId2);
                                invitemdet = true; unusedInv1 = true;
                            }
                        }
                    }
                    else
                    {
                        // Only the text from the fixed check-commission phrase onward is kept.
                        if (temp.Contains("عمولة شيك"))
                        {
                            temp = temp.Substring(temp.IndexOf("عمولة شيك"));
                        }
                        // temp2 becomes the cash or discount label from column 5 for the marker-7
                        // lines below.
                        temp2 = rd.GetValue<string>(5);

                        // New voucher: a separator plus a summary line that uses the credit total
                        // when it is positive, otherwise the debit total.
                        if (InvId2 != PrevInvId2)
                        {
                            dt.Rows.Add("", "", "", "", "", "7");
                            if (rd.GetDouble(32) > 0)
                                dt.Rows.Add(temp, Rss1, "0.0", rd.GetDouble(32).ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1] - rd.GetDouble(32), "0.0"), "5", "", "", "", "", "", "", "", "", InvId2);
                            else
                                dt.Rows.Add(temp, Rss1, rd.GetDouble(31).ToString("0.00"), "0.0", TotalFormat(SumInOut[0] - SumInOut[1] + rd.GetDouble(31), "0.0"), "5", "", "", "", "", "", "", "", "", InvId2);
                        }

                        // Totals grow by this detail's amounts whichever row is written below.
                        SumInOut[0] += drprice;
                        SumInOut[1] += crpric;

                        // ByHand and EmpSalary give a plain movement row; MaintCar and Maint add
                        // car or item details in the s column.
                        if (MoneyTypeStr.Equals(Enums.MoneyType.ByHand.ToString()) || MoneyTypeStr.Equals(Enums.MoneyType.EmpSalary.ToString()))
                        {
                            dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", InvId2);
                        }
                        else if (MoneyTypeStr.Equals(Enums.MoneyType.MaintCar.ToString()))
                        {
                            dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "s", "اسم السيارة : " + rd.GetValue<string>(38) + "  **  الحالة : " + rd.GetValue<string>(39), "", "", "", "", "", "", InvId2);
                        }
                        else if (MoneyTypeStr.Equals(Enums.MoneyType.Maint.ToString()))
                        {
                            dt.Rows.Add(temp, Rss1, drprice.ToString("0.00"), crpric.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "s", "اسم الصنف : " + rd.GetValue<string>(35) + "  **  السيريال : " + rd.GetValue<string>(36) + "  **  الحالة : " + rd.GetValue<string>(37), "", "", "", "", "", "", InvId2);
                        }
                        else if (drprice != 0)
                        {
                            // Other movements become a marker-7 line with the column-5 label and
                            // the debit amount, or the credit amount when the debit is zero; with
                            // both zero nothing is written beyond the summary.
                            dt.Rows.Add(temp2 , "-", "-", "-", "-", "7", "-", drprice.ToString("0.00"), "", "", "", "", "", "", InvId2);
                        }
                        else if (drprice != 0 || crpric != 0)
                        {
                            dt.Rows.Add(temp2 , "-", "-", "-", "-", "7", "-", crpric.ToString("0.00"), "", "", "", "", "", "", InvId2);
                        }
                    }
                }
                // MoneyId2 keeps this row's invoice id, 0 for non-invoices, and PrevInvId2 its
                // voucher id, for the next row's change tests.
                MoneyId2 = MoneyId1;
                PrevInvId2 = rd.GetInt64(34);
            }
            // Box groups still non-empty after the loop are appended after all statement rows,
            // continuing the running balance.
            if (boxes.Count > 0)
            {
                foreach (List<string[]> box in boxes.Values)
                {
                    if (box.Count > 0)
                    {
                        dt.Rows.Add("", "", "", "", "", "2");
                        box.ForEach(sttt =>
                        {
                            SumInOut[0] += double.Parse(sttt[2]);
                            SumInOut[1] += double.Parse(sttt[3]);
                            dt.Rows.Add(sttt[0], sttt[1], sttt[2], sttt[3], TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", sttt[4]);
                        });
                    }
                }
            }
            // Closing the reader frees the connection used by cmd1 for later commands, since only
            // one reader can be open on it.
            rd.Close();
            // An invoice is listed once for each affected row whose unit text lacked the
            // separator.
            if (!string.IsNullOrWhiteSpace(errors))
            {
                MessageBox.Show("Error " + Environment.NewLine + errors);
            }
            // The returned totals can be passed back as PrevSumIn and PrevSumOut for a following
            // range.
            return SumInOut;
        }
    }
}
