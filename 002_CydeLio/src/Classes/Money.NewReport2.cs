/*
 * Builds an account statement for one account and date range into the given DataTable, starting
 * from carried-in in/out totals and returning the final totals plus the summed item quantity. A
 * single SQL query returns money detail rows joined to invoices, invoice lines, items, checks,
 * banks and maintenance records, ordered so that each money document's rows are consecutive. One
 * pass over the reader then works as a state machine: it compares each row with the previous row's
 * invoice id and money id to decide whether the row opens an invoice, continues one as an item or
 * payment line, or is a check or payment detail. Entries from InvoiceReportDofa3 are merged in as
 * invoice ids advance, and any left over are appended after the last row.
 */
using CydeLio.Classes.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// SumInOut is shared by every branch: index 0 accumulates incoming amounts, index 1
        /// outgoing amounts and index 2 item quantities, and the balance printed on a line is index
        /// 0 minus index 1 at that moment. Rows written to dt carry a kind code in column 5 ("2"
        /// movement line with balance, "3" invoice header that has items, "1" item line, "5"
        /// money-document total, "7" check or payment detail); a row with only the kind set is a
        /// separator. Most rows carry the money id in their last column. CurrId and CurrVal set the
        /// currency that the SQL converts amounts into.
        /// </summary>
        public static double[] AddInvoicesToNewReport2(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut,
        System.Data.DataTable dt, string CurrVal, string CurrId, string PrjId, bool SpecOrderBy, string SrchStr, string langid = "")
        {
            // Only the two amount totals are carried in; the quantity total starts at zero on
            // every call.
            double[] SumInOut = new double[] { PrevSumIn, PrevSumOut, 0 };

            // Lists of pending entries keyed by a number that is compared against invoice ids.
            // Each entry holds a label, a date, an in amount, an out amount and an id; the amounts
            // are parsed as doubles when merged. A list is emitted once the loop has moved past
            // its key and is then cleared, so its entries are not emitted a second time.
            System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<string[]>> dinv = InvoiceReportDofa3(AccountID, DateFrom, DateTo);

            Dictionary<string, string> dItems = new Dictionary<string, string>();
            if (Global.Vars.AccountMoneySerial) dItems = ItemSerial.GetItemserialForAccBtDates(AccountID, DateFrom, DateTo);

            // When on, item lines take their quantity from column 42 and have their price
            // multiplied by the unit factor taken from column 41.
            bool isTransferUnitfirstinv = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");
            bool isShoes = Global.Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'") != "";

            // Amounts are converted into the report currency: a document in @CurrId is divided by
            // its own rate, and any other document by @CurrVal, e.g. MoneyPos 150 at currval 1.5
            // gives 100. Column 25 removes the share of a 'C' detail from the line price: price
            // 110, C amount 10, invoice total 100 gives 110/(1+10/100) = 100. Columns are read by
            // position below, so inserting or reordering a select item shifts every later index
            // used by the loop.
            MySQLClass.Localcmd.CommandText = " SELECT CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString)," +
                "IF(m.currid != @CurrId, CONCAT(' - ' , curr.currstring , ' (' , m.currval,')'),'')) AS Rs1, " + Environment.NewLine +
                " m.MoneyNotes2,m.MoneyDate ,SUM(IF(m.Currid = @CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal)),SUM(IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal)), " + Environment.NewLine +
                "IF(d.MoneyDetType = 'Cash','نقداً',IF(d.MoneyDetType = 'DisCount','خصم','-')), " + Environment.NewLine +
                "SUM(IF(m.Currid=@CurrId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@CurrVal)),IFNULL(c.Checkid,0),IFNULL(it.ItemString,''), " + Environment.NewLine +
                "IF(m.Currid=@CurrId,IFNULL(id.Price,0)/m.currval,IFNULL(id.Price,0)/@CurrVal),IFNULL(id.Quantity,0),IFNULL(d.theInvoiceId,0),IF(m.Currid=@CurrId,i.totvalue/m.currval,i.totvalue/@CurrVal)," + Environment.NewLine +
                "IFNULL(i.invoicetype,'') AS '13',IFNULL(d.MoneyDetType,'0') AS '14',  " +
                (SystemOptions.GetVal("Invoice-Note-Account-Money").Equals("Y") ? " IFNULL(i.InvoiceNote,'') " : "''") +
                "  AS '15',IFNULL(it.ItemType,'') AS '16',IFNULL(id.Col5,'') AS '17',IFNULL(id.col4,'0') AS '18', IFNULL(id.theitemid,'') AS '19', IFNULL(id.detid,'') AS '20',IFNULL(id.spcol7,'') AS '21',IFNULL(id.spcol8,'') AS '22',IFNULL(id.spcol9,'') AS '23',IFNULL(id.col2,'0') AS '24', " + Environment.NewLine +
                "IFNULL(id.Price/(1+(SELECT moneypos FROM moneydet WHERE moneydettype = 'C' AND theinvoiceid = invoiceid AND moneypos != 0 LIMIT 1)/totvalue),0) AS 'InvCostIdx25', " + Environment.NewLine +
                "IFNULL(accountownerno,'') AS '26',IFNULL(chid,'') AS '27',IFNULL(DATE_FORMAT(c.checkdate, '%Y-%m-%d'),'') AS '28',IFNULL(b.bankstring,'') AS '29',IFNULL(c.checkstring,'') AS '30', " + Environment.NewLine +
                "(SELECT SUM(IF(m.Currid=@CurrId,moneypos/m.currval,moneypos/@CurrVal)) FROM moneydet WHERE moneyid = d.moneyid AND theaccountid = d.theaccountid LIMIT 1) AS '31'," +
                "(SELECT SUM(IF(m.Currid=@CurrId,moneyneg/m.currval,moneyneg/@CurrVal)) FROM moneydet WHERE moneyid = d.moneyid AND theaccountid = d.theaccountid LIMIT 1) AS '32'," +
                "m.moneytype AS '33',m.moneyid as '34', " + Environment.NewLine +
                "IFNULL(mnew.itemstring,'') AS '35',IFNULL(mnew.itemserial,'') AS '36',IFNULL(mnew.status,'') AS '37',IFNULL(cnew.Resourcestring,'') AS '38',IFNULL(cnew.status,'') AS '39', " + Environment.NewLine +
                (Global.Vars.JALMETRO2024 ? " IFNULL(ieq.itemunit,'') " : " IF(id.spcol7 LIKE 'IEU%',IFNULL((SELECT itemunit FROM itemunitequivalent AS ieq WHERE ieq.id = id.spcol8 LIMIT 1),''),'') ") +
                " AS '40', " + Environment.NewLine +
                " IFNULL(" + (Global.Vars.JALMETRO2024 ? "ABS(ieq.quantity)" : "id.spcol7") + ",'IEU█x') AS '41',IFNULL(" + (Global.Vars.JALMETRO2024 ? "ABS(id.quantity/ieq.quantity)" : "id.spcol9") + ",'') AS '42',id.col1 AS '43',id.col2 AS '44',id.col3 AS '45',c.Returned AS '46',id.size,id.color,id.tsize,id.tqnts,IFNULL(id.Col6,'') AS '51' " + Environment.NewLine +
                " FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " + Environment.NewLine +
                " JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                " JOIN currency AS curr ON curr.currid = m.currid " + Environment.NewLine +
                " LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " + Environment.NewLine +
                " LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " + Environment.NewLine +
                " LEFT JOIN items AS it ON it.ItemId=id.theItemId " + Environment.NewLine +
                " LEFT JOIN banks AS b ON b.bankid = c.bankid " + Environment.NewLine +
                " LEFT JOIN maintenancenew as mnew on mnew.moneyid = m.moneyid " + Environment.NewLine +
                " LEFT JOIN maintenancecar as cnew on cnew.moneyid = m.moneyid " + Environment.NewLine +
                (Global.Vars.JALMETRO2024 ? " LEFT JOIN itemunitequivalent AS ieq ON ieq.id = id.UnitId " : "") +
                " WHERE d.theAccountId = @AccountID " + Environment.NewLine +
                " AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine +
                " AND IF(m.moneytype != 'Maint' AND m.moneytype != 'ByHand',( d.MoneyPos != 0 OR d.MoneyNeg != 0 OR d.theinvoiceid != 0), TRUE) AND IFNULL(it.ItemType,'') != 'b_al' " + Environment.NewLine +
                " AND IF(moneydettype = 'dofaaAcc' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                " AND IF(moneydettype = 'dofaaBox' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                " AND IF(moneydettype = 'C' AND NOT ISNULL(id.detid),id.detid =1,TRUE)  " +
                (Global.Vars.Invoice_Zero ? "" : " AND IFNULL(i.totvalue,'-1') != 0 ") + Environment.NewLine +
                " AND IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),IF(m.moneytype LIKE 'Invoice_B%' || m.moneytype LIKE 'Invoice_RS%',d.detid = 2,d.detid = 4),TRUE) " +
                " AND IF((m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') AND d.theinvoiceid != 0,id.detid = 1,TRUE) " + Environment.NewLine +
                " AND m.moneytype != 'Invoice_ST' " +
                (Global.Vars.Invoice_Zero ? "" : " AND (m.moneytype NOT LIKE 'Invoice_%' OR IFNULL(i.totvalue,-5) != 0) ") + Environment.NewLine +
                (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") + Environment.NewLine +
                " GROUP BY m.moneyid,d.theaccountid,id.theitemid,id.detid,c.checkid,IF(m.moneytype = 'ByHand' OR m.moneytype LIKE 'Money%' OR d.moneydettype LIKE 'dofaa%',d.detid,TRUE) " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(SrchStr) ? "" : " HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") + Environment.NewLine +
                " ORDER BY " + (SpecOrderBy ? " m.moneytype ASC," : " ") + "DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') ASC,m.MoneyId ASC,d.MoneyDetType ASC" + (isShoes ? ",id.detid" : ",id.detid") + ";" + Environment.NewLine;
            // The command object is shared, so earlier parameters are cleared first; @PrjId and
            // @SrchStr are bound even when their clauses were left out of the text. In the WHERE
            // clause, dofaaAcc, dofaaBox and C details, and MoneyIn/MoneyOut rows tied to an
            // invoice, keep just the detid 1 line, so one payment is not repeated for every item
            // of its invoice. Grouping by detail id for ByHand, Money* and dofaa* rows keeps each
            // of their details as its own row.
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@CurrId", CurrId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@CurrVal", CurrVal);
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.Localcmd.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.Localcmd.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.Localcmd.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@SrchStr", SrchStr);

            // The reader stays open through the whole loop; the shoes look-ahead below advances
            // this same reader, which is closed only after the trailing merge.
            var dr = MySQLClass.Localcmd.ExecuteReader();
            string Rs1, Rs2, DateTime, serialDetId;
            string val = "";
            string valRs = "";
            string typeTemp = "";
            string typeout = "";
            string typeTemp2 = "";
            string serialKey = "";
            string typeOrOrder = "";
            string typeOrDetails = "";
            string typeTempMoneyType = "";
            double col2 = 0, col3 = 0;
            double price = 0, qnt = 0, col4 = 0;
            // iidqnt and iidOut hold the previous row's invoice id and money id; comparing them
            // with the current row shows where a new invoice or money document begins.
            long iidIN = 0, iidOut = 0, iidqnt = 0, iidqntOut = 0;
            // IsMoney is true while an invoice header has been written and later rows of that same
            // invoice are handled as its item or extra payment lines. FirstMoney marks a Sell
            // invoice whose header came from a numeric detail type other than "1".
            bool IsMoney = false;
            // resultTxt collects item names and invoice ids whose unit column had no separator; it
            // is shown in a message box after the loop.
            bool FirstMoney = false; string resultTxt = "";
            // readNext becomes false when the shoes look-ahead has already moved the reader onto a
            // row that has not been processed yet.
            bool readNext = true;
            // When readNext is false the current row is already loaded, so Read is skipped. The
            // ORDER BY (day, money id, detail type, line id) keeps a document's rows adjacent,
            // which every previous-row comparison in this loop depends on.
            while (!readNext || dr.Read())
            {
                readNext = true;
                Rs1 = ""; Rs2 = "";
                // The local named DateTime is the date of column 2 formatted as text, not the
                // type.
                DateTime = dr.GetDateTime(2).ToString(Global.HelperVars.DateOnlyFormat);
                // col2 and col3 are the converted positive and negative sums of this row.
                col2 = dr.GetDouble(3); col3 = dr.GetDouble(4);
                // checkId is 0 when the row has no check, because the query wraps the id in
                // IFNULL.
                long checkId = dr.GetInt64(7);
                // Column 34 is the money id; it becomes the last column of most rows written
                // below.
                iidqntOut = dr.GetInt64(34);
                typeTempMoneyType = dr.GetValue<string>(33);
                // Per-row values are reset here so that nothing from the previous row reaches an
                // item line or a serial lookup.
                qnt = 0;
                val = "";
                price = 0;
                typeOrDetails = "";
                serialKey = "";
                typeOrOrder = "";
                serialDetId = "";

                OrdersDet ordOrders = new OrdersDet();
                // A failing read inside the try stops filling the remaining fields, which keep
                // their defaults; the exception is discarded.
                try
                {
                    ordOrders.Col1 = dr.GetDouble(43);
                    ordOrders.Col2 = dr.GetDouble(44);
                    ordOrders.Col3 = dr.GetDouble(45);
                    ordOrders.Col4 = dr.GetDouble(18);
                    ordOrders.Col5 = dr.GetValue<string>(17);
                    ordOrders.Col6 = dr.GetValue<string>(51);
                    ordOrders.SPCol7 = dr.GetValue<string>(41);
                    ordOrders.SPCol8 = dr.GetValue<string>(22);
                    ordOrders.SPCol9 = dr.GetValue<string>(42);
                    ordOrders.Size = dr.GetValue<string>(dr.GetOrdinal("size"));
                    ordOrders.Color = dr.GetValue<string>(dr.GetOrdinal("color"));
                    ordOrders.tSize = dr.GetValue<string>(dr.GetOrdinal("tsize"));
                    ordOrders.tQnts = dr.GetValue<string>(dr.GetOrdinal("tqnts"));
                }
                catch { }

                // A row from a document whose money type does not start with "Invoice" ends
                // invoice mode, so it is handled by the check or payment branches below.
                if (!typeTempMoneyType.StartsWith("Invoice")) IsMoney = false;

                // Column 11 is the invoice id, 0 when the detail has no invoice.
                iidIN = dr.GetInt64(11);
                if (IsMoney)
                {
                    // In invoice mode, a row without an invoice id ends the mode through the else
                    // branch below.
                    if (iidIN != 0)
                    {
                        // A different invoice id means a new invoice has started; leaving invoice
                        // mode lets the header branch further down handle this same row within
                        // this iteration.
                        if (iidqnt != iidIN)
                        {
                            if (FirstMoney) { IsMoney = false; FirstMoney = false; }
                            else IsMoney = false;
                        }
                        else
                        {

                            // typeTemp2 holds the last detail type that produced a line, so a
                            // different type here is another payment part of the same invoice.
                            typeout = dr.GetValue<string>(14);
                            // For a Sell invoice, each new non-empty detail type adds its amounts
                            // to the totals and writes a movement line showing the running
                            // balance.
                            if (typeTemp.Equals("Sell") && !typeTemp2.Equals(typeout) && !typeout.Equals(""))
                            {
                                typeTemp2 = typeout;
                                SumInOut[0] += col2; SumInOut[1] += col3;
                                Rs1 = dr.GetValue<string>(0); Rs2 = dr.GetValue<string>(1);
                                if (!Rs2.Trim().Equals("")) Rs1 += " - " + Rs2;
                                if (!dr.GetValue<string>(15).Equals("")) Rs1 = Rs1 + " - " + dr.GetValue<string>(15);
                                if (!int.TryParse(typeout, out _))//all types in invoice except by hand and dofa3out
                                {
                                    if (typeout.Equals("C")) Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("ByHandOut") + ")";
                                    else Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("Dof3a") + ")";
                                }
                                dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", iidqntOut });
                            }
                            // For Buy, only non-numeric detail types (C and the dofaa kinds) write
                            // such a line; a new numeric type leaves invoice mode instead, so the
                            // header branch below handles the row again.
                            if (typeTemp.Equals("Buy") && !typeTemp2.Equals(typeout) && iidqnt == iidIN)
                            {
                                if (!int.TryParse(typeout, out _))
                                {
                                    typeTemp2 = typeout;
                                    SumInOut[0] += col2; SumInOut[1] += col3;
                                    Rs1 = dr.GetValue<string>(0); Rs2 = dr.GetValue<string>(1);
                                    if (!Rs2.Trim().Equals("")) Rs1 += " - " + Rs2;
                                    if (!dr.GetValue<string>(15).Equals("")) Rs1 = Rs1 + " - " + dr.GetValue<string>(15);
                                    if (typeout.Equals("C"))//all types in invoice ByHandOut
                                        Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("ByHandOut") + ")";
                                    else Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("Dof3a") + ")";
                                    dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", iidqntOut });
                                }
                                else IsMoney = false;
                            }
                            else if (!typeTemp.Equals("Sell") || typeout.Equals("1"))
                            {
                                val = dr.GetValue<string>(8);
                                price = dr.GetDouble(9);
                                col4 = dr.GetDouble(25);
                                // A non-zero column 25, which is the price without the C share,
                                // replaces the raw line price.
                                if (col4 != 0) price = col4;
                                // The absolute value is used, so the item line and the quantity
                                // total are positive whatever sign is stored.
                                qnt = Math.Abs(dr.GetDouble(10));
                                typeOrOrder = dr.GetValue<string>(16);
                                if (isTransferUnitfirstinv)
                                {
                                    // TryParse leaves qnt at 0 when column 42 is not a number.
                                    double.TryParse(dr.GetValue<string>(42), out qnt);

                                    string unitVal = dr.GetValue<string>(41);
                                    double res_v;
                                    // Without the JALMETRO2024 layout, column 41 is expected to
                                    // hold "<tag><SEP><factor>". When no separator is present, the
                                    // factor defaults to 1 and the item and invoice are collected
                                    // into resultTxt for the warning shown at the end.
                                    if (Global.Vars.JALMETRO2024)
                                        double.TryParse(unitVal, out res_v);
                                    else if (!unitVal.Contains(Global.HelperVars.SEP)) { res_v = 1; resultTxt += val + " inv " + iidIN + Environment.NewLine; }
                                    else double.TryParse(unitVal.Split(Global.HelperVars.SEP)[1], out res_v);
                                    // The price is scaled by the unit factor and rounded to two
                                    // places, e.g. 2.5 with a factor of 12 gives 30.
                                    price = Math.Round(price * res_v, 2);
                                }
                                // Each item row adds its quantity once; the shoes look-ahead adds
                                // the quantities of the rows it consumes on its own.
                                SumInOut[2] += qnt;
                                Rs2 = addThingsToNote(langid, typeOrOrder, ordOrders, dr.GetValue<string>(40));
                                // qnt*price is the default line total; the item types below can
                                // replace it or add details.
                                double total = qnt * price;
                                if (typeOrOrder.StartsWith("a_VegetableMarket"))
                                {
                                    // For this item type, column 18 already holds the line total,
                                    // which replaces qnt*price; double.Parse throws if the text is
                                    // not numeric.
                                    total = double.Parse(dr.GetValue<string>(18));
                                }
                                else if (typeOrOrder.StartsWith("a_SerialNumber"))
                                {
                                    serialKey = dr.GetValue<string>(19);
                                    serialDetId = dr.GetValue<string>(20);
                                    serialKey = iidIN + "|" + serialDetId + "|" + serialKey;
                                    // A serial found under the "invoice|line|item" key replaces
                                    // the note. Text containing a comma is moved to the details
                                    // column and flagged "s", and the note is emptied.
                                    if (dItems.ContainsKey(serialKey)) Rs2 = dItems[serialKey];
                                    if (Rs2.Contains(","))
                                    {
                                        typeOrDetails = Rs2;
                                        Rs2 = "";
                                    }
                                }
                                else if (typeOrOrder.StartsWith("a_Shoes"))
                                {
                                    // valRs is the signature that later rows must match to join
                                    // this set: column 18 followed by color, tsize and tqnts.
                                    // groupName is the row label, which must also match.
                                    valRs = dr.GetValue<string>(18) + ordOrders.Color + ordOrders.tSize + ordOrders.tQnts;
                                    string groupName = dr.GetValue<string>(0);
                                    // Only rows whose color contains the localized set label are
                                    // merged; other shoe rows fall through to the normal item
                                    // line.
                                    if (ordOrders.Color.Contains(Global.Functions.getLangStr("ShoesSet")))
                                    {
                                        // Details start as "quantity-size" for this row and grow
                                        // by one pair for each merged row.
                                        typeOrDetails = Math.Abs(dr.GetDouble(10)) + "-" + ordOrders.Size + "      ";
                                        bool lastReaded = false;
                                        // Rows are read ahead as long as they belong to the same
                                        // set, adding their quantities to both the line and the
                                        // quantity total.
                                        while (dr.Read())
                                        {
                                            if (dr.GetValue<string>(0) == groupName &&
                                                valRs.Equals(dr.GetValue<string>(18) + dr.GetValue<string>(dr.GetOrdinal("color")) + dr.GetValue<string>(dr.GetOrdinal("tsize")) + dr.GetValue<string>(dr.GetOrdinal("tqnts"))))
                                            {
                                                qnt += Math.Abs(dr.GetDouble(10));
                                                SumInOut[2] += Math.Abs(dr.GetDouble(10));
                                                typeOrDetails += Math.Abs(dr.GetDouble(10)) + "-" + dr.GetValue<string>(dr.GetOrdinal("size")) + "      ";
                                            }
                                            else
                                            {
                                                // On the first row that does not match, the merged
                                                // set line is written, but only when an item name
                                                // exists.
                                                if (!string.IsNullOrWhiteSpace(val))
                                                {
                                                    lastReaded = true;
                                                    dt.Rows.Add(new object[] { val, qnt.ToString("0.00"), price.ToString("0.00"), (qnt * price).ToString("0.00") + "   ", Rs2, "1", "s", typeOrDetails, "", "", "", "", "", "", iidqntOut });
                                                }
                                                // readNext = false makes the outer loop process the
                                                // row just read instead of reading past it; invoice
                                                // mode stays on for it.
                                                IsMoney = true; readNext = false;
                                                break;
                                            }
                                        }
                                        // continue skips the item line at the end of this branch
                                        // and the previous-id update at the bottom of the loop.
                                        if (!readNext) continue;
                                        // Reaching this point means the reader ran out of rows:
                                        // the merged line is written if there is an item name, and
                                        // the outer loop is left because nothing remains to read.
                                        if (lastReaded || string.IsNullOrWhiteSpace(val)) break;
                                        dt.Rows.Add(new object[] { val, qnt.ToString("0.00"), price.ToString("0.00"), (qnt * price).ToString("0.00") + "   ", Rs2, "1", "s", typeOrDetails, "", "", "", "", "", "", iidqntOut });
                                        break;
                                    }
                                }

                                // An item line is written only when the item has a name; the "s"
                                // flag marks rows that carry details in column 7.
                                if (!string.IsNullOrWhiteSpace(val))
                                    dt.Rows.Add(new object[] { val, qnt.ToString("0.00"), price.ToString("0.00"), total.ToString("0.00") + "   ", Rs2, "1", string.IsNullOrWhiteSpace(typeOrDetails) ? "" : "s", typeOrDetails, "", "", "", "", "", "", iidqntOut });
                            }
                        }
                    }
                    else
                        IsMoney = false;
                }
                // Whenever the invoice id changes from the previous row, every pending list keyed
                // at or below the previous id is merged first. Its amounts join the totals before
                // this row's own lines, e.g. moving from invoice 40 to 41 emits the lists keyed up
                // to 40.
                if (iidqnt >= 0 && iidqnt != iidIN)
                {
                    if (dinv.Count > 0)
                    {
                        bool first = true;
                        foreach (KeyValuePair<long, System.Collections.Generic.List<string[]>> kv in dinv)
                        {
                            if (kv.Key <= iidqnt)
                            {
                                first = true;
                                // Each list is preceded by a separator row of kind "2".
                                dt.Rows.Add(new object[] { "", "", "", "", "", "2" });
                                kv.Value.ForEach((string[] entry) =>
                                {
                                    SumInOut[0] += double.Parse(entry[2]);
                                    SumInOut[1] += double.Parse(entry[3]);
                                    dt.Rows.Add(new object[] { entry[0], entry[1], entry[2], entry[3], TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", entry[4] });
                                    first = false;
                                });
                                // Clearing keeps the key in the dictionary but leaves its list
                                // empty, so the end-of-report merge has nothing more to write for
                                // it.
                                kv.Value.Clear();
                            }
                        }
                    }
                }
                // Check rows outside invoice mode write a document total once, then one check
                // detail line for each row.
                if (checkId != 0 && !IsMoney)
                {
                    // The first row of a new money document writes a separator and a kind "5"
                    // total. The balance it shows already includes that total.
                    if (iidqntOut != iidOut)
                    {
                        valRs = dr.GetValue<string>(0); Rs2 = dr.GetValue<string>(1);
                        if (!Rs2.Trim().Equals(""))
                            valRs = valRs + " - " + Rs2;

                        dt.Rows.Add(new object[] { "", "", "", "", "", "7" });
                        if (typeTempMoneyType.Equals(Global.Enums.MoneyType.MoneyIn.ToString()))
                        {
                            // MoneyIn uses the out total from column 32, e.g. balance 1000 with
                            // total 500 shows 500. If checks of 300 and 200 follow with no
                            // positive amount, each is added to index 1, and the running balance
                            // ends at the same 500.
                            dt.Rows.Add(new object[] { valRs, DateTime, "0.0", dr.GetDouble(32).ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1] - dr.GetDouble(32), "0.0"), "5", "", "", "", "", "", "", "", "", iidqntOut });
                        }
                        else if (typeTempMoneyType.Equals(Global.Enums.MoneyType.MoneyOut.ToString()))
                        {
                            dt.Rows.Add(new object[] { valRs, DateTime, dr.GetDouble(31).ToString("0.00"), "0.0", TotalFormat(SumInOut[0] - SumInOut[1] + dr.GetDouble(31), "0.0"), "5", "", "", "", "", "", "", "", "", iidqntOut });
                        }
                    }
                    // Column 5 is the detail label and column 6 the converted check value; col3 is
                    // reused to hold that value.
                    valRs = dr.GetValue<string>(5);
                    col3 = dr.GetDouble(6);
                    typeout = dr.GetValue<string>(14);
                    // A row with a positive amount counts its check as incoming; any other row
                    // counts it as outgoing.
                    if (col2 != 0) SumInOut[0] += col3;//MoneyIn && DoofaaIn ..etc..
                    else SumInOut[1] += col3;//MoneyOut && DoofaaOut ..etc..
                    // MoneyOut rows replace the label with one fixed text for ChecksP details and
                    // another for every other detail type.
                    if (typeTempMoneyType.Equals(Global.Enums.MoneyType.MoneyOut.ToString()))
                    {
                        if (typeout.Equals(Global.Enums.MoneyDetailType.ChecksP.ToString())) valRs = "صادر";
                        else valRs = "مجيَّر";
                    }
                    // Check transfer documents add column 46 and the row note to the label.
                    if (typeTempMoneyType.Equals(Global.Enums.MoneyType.MoneyChckB.ToString()))
                    {
                        Rs2 = dr.GetValue<string>(1);
                        dt.Rows.Add(new object[] { "نقل شيك " + dr.GetValue<string>(46) + (!string.IsNullOrWhiteSpace(Rs2) ? " (" + dr.GetValue<string>(1) + ")" : ""), dr.GetValue<string>(26), dr.GetValue<string>(27), dr.GetValue<string>(28), dr.GetValue<string>(29), "7", dr.GetValue<string>(30), col3.ToString("0.00"), "", "", "", "", "", "", iidqntOut });
                    }
                    else dt.Rows.Add(new object[] { valRs, dr.GetValue<string>(26), dr.GetValue<string>(27), dr.GetValue<string>(28), dr.GetValue<string>(29), "7", dr.GetValue<string>(30), col3.ToString("0.00"), "", "", "", "", "", "", iidqntOut });
                }
                else if (!IsMoney)
                {
                    // Rows without a check, and outside invoice mode, land here: either a new
                    // invoice header or a plain money document line.
                    Rs1 = dr.GetValue<string>(0); Rs2 = dr.GetValue<string>(1);
                    if (!Rs2.Trim().Equals("")) Rs1 += " - " + Rs2;
                    // An invoice id from a non-invoice document is ignored, so such rows take the
                    // plain money path.
                    if (!typeTempMoneyType.StartsWith("Invoice"))
                        iidIN = 0;
                    IsMoney = false;
                    // Invoice header: the invoice type and detail type are remembered for the
                    // later rows of this invoice, the amounts join the totals, and a separator
                    // comes first.
                    if (iidIN != 0)//for invoices in_out
                    {
                        if (!dr.GetValue<string>(15).Equals("")) Rs1 = Rs1 + " - " + dr.GetValue<string>(15);
                        dt.Rows.Add(new object[] { "", "", "", "", "", "2" });

                        typeTemp = dr.GetValue<string>(13);
                        typeout = dr.GetValue<string>(14);
                        SumInOut[0] += col2;
                        SumInOut[1] += col3;
                        typeTemp2 = typeout;
                        // Non-Sell invoices, and Sell rows with detail type "1", write their
                        // header here; other Sell rows are handled by the Sell branch below.
                        if (!typeTemp.Equals("Sell") || typeout.Equals("1"))
                        {
                            // A non-numeric detail type writes a labelled movement line and does
                            // not enter invoice mode.
                            if (!int.TryParse(typeout, out _))
                            {
                                if (typeout.Equals("C")) Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("ByHandOut") + ")";
                                else Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("Dof3a") + ")";
                                dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", iidqntOut });
                            }
                            else
                            {
                                val = dr.GetValue<string>(8);
                                // The header is kind "3" when this first row carries an item,
                                // otherwise kind "2". The item line for that same row follows it.
                                dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), string.IsNullOrWhiteSpace(val) ? "2" : "3", "", "", "", "", "", "", "", "", iidqntOut });
                                price = dr.GetDouble(9);
                                col4 = dr.GetDouble(25);
                                if (col4 != 0) price = col4;
                                qnt = Math.Abs(dr.GetDouble(10));
                                typeOrOrder = dr.GetValue<string>(16);
                                double total = qnt * price;
                                // Same unit conversion as in the item branch above.
                                if (isTransferUnitfirstinv)
                                {
                                    double.TryParse(dr.GetValue<string>(42), out qnt);
                                    double res_v;
                                    string unitVal = dr.GetValue<string>(41);
                                    if (Global.Vars.JALMETRO2024)
                                        double.TryParse(unitVal, out res_v);
                                    else if (!unitVal.Contains(Global.HelperVars.SEP)) { res_v = 1; resultTxt += val + " inv " + iidIN + Environment.NewLine; }
                                    else double.TryParse(unitVal.Split(Global.HelperVars.SEP)[1], out res_v);
                                    price = Math.Round(price * res_v, 2);
                                }
                                Rs2 = addThingsToNote(langid, typeOrOrder, ordOrders, dr.GetValue<string>(40));
                                SumInOut[2] += qnt;
                                // Here the vegetable-market check uses Contains on column 16
                                // rather than StartsWith.
                                if (dr.GetValue<string>(16).Contains("a_VegetableMarket"))
                                {
                                    total = double.Parse(dr.GetValue<string>(18));
                                }
                                else if (typeOrOrder.StartsWith("a_SerialNumber"))
                                {
                                    serialKey = dr.GetValue<string>(19);
                                    serialDetId = dr.GetValue<string>(20);
                                    serialKey = iidIN + "|" + serialDetId + "|" + serialKey;
                                    if (dItems.ContainsKey(serialKey)) Rs2 = dItems[serialKey];
                                    if (Rs2.Contains(","))
                                    {
                                        typeOrDetails = Rs2;
                                        Rs2 = "";
                                    }
                                }
                                else if (typeOrOrder.StartsWith("a_Shoes"))
                                {
                                    valRs = dr.GetValue<string>(18) + ordOrders.Color + ordOrders.tSize + ordOrders.tQnts;
                                    string groupName = dr.GetValue<string>(0);
                                    if (ordOrders.Color.Contains(Global.Functions.getLangStr("ShoesSet")))
                                    {
                                        typeOrDetails = Math.Abs(dr.GetDouble(10)) + "-" + ordOrders.Size + "      ";
                                        bool lastReaded = false;
                                        while (dr.Read())
                                        {
                                            if (dr.GetValue<string>(0) == groupName &&
                                                valRs.Equals(dr.GetValue<string>(18) + dr.GetValue<string>(dr.GetOrdinal("color")) + dr.GetValue<string>(dr.GetOrdinal("tsize")) + dr.GetValue<string>(dr.GetOrdinal("tqnts"))))
                                            {
                                                qnt += Math.Abs(dr.GetDouble(10));
                                                SumInOut[2] += Math.Abs(dr.GetDouble(10));
                                                typeOrDetails += Math.Abs(dr.GetDouble(10)) + "-" + dr.GetValue<string>(dr.GetOrdinal("size")) + "      ";
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(val))
                                                {
                                                    lastReaded = true;
                                                    dt.Rows.Add(new object[] { val, qnt.ToString("0.00"), price.ToString("0.00"), (qnt * price).ToString("0.00") + "   ", Rs2, "1", "s", typeOrDetails, "", "", "", "", "", "", iidqntOut });
                                                }
                                                // This path sets the previous invoice id and money
                                                // id itself, because continue skips the update at
                                                // the bottom of the loop.
                                                IsMoney = true; readNext = false; iidqnt = iidIN; iidOut = iidqntOut;
                                                break;
                                            }
                                        }
                                        if (!readNext) continue;
                                        if (lastReaded || string.IsNullOrWhiteSpace(val)) break;
                                        dt.Rows.Add(new object[] { val, qnt.ToString("0.00"), price.ToString("0.00"), (qnt * price).ToString("0.00") + "   ", Rs2, "1", "s", typeOrDetails, "", "", "", "", "", "", iidqntOut });
                                        break;
                                    }
                                }

                                if (!string.IsNullOrWhiteSpace(val))
                                    dt.Rows.Add(new object[] { val, qnt.ToString("0.00"), price.ToString("0.00"), total.ToString("0.00") + "   ", Rs2, "1", (string.IsNullOrWhiteSpace(typeOrDetails) ? "" : "s"), typeOrDetails, "", "", "", "", "", "", iidqntOut });
                                // Invoice mode starts, so later rows of this invoice are treated
                                // as its item or extra payment lines.
                                IsMoney = true;
                            }
                        }
                        else if (typeTemp.Equals("Sell"))
                        {
                            if (!int.TryParse(typeout, out _))
                            {
                                if (typeout.Equals("C")) Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("ByHandOut") + ")";
                                else Rs1 = Rs1 + " - (" + Global.Functions.getLangStr("Dof3a") + ")";
                                dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", iidqntOut });
                            }
                            else
                            {
                                dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", iidqntOut });
                                // A numeric detail type enters invoice mode with FirstMoney set,
                                // so its later payment parts and "1" item rows are handled by the
                                // branch at the top of the loop.
                                FirstMoney = true; IsMoney = true;
                            }
                        }
                    }
                    else
                    {
                        // When the label contains this phrase, only the text from the phrase
                        // onward is kept.
                        if (Rs1.Contains("عمولة شيك")) Rs1 = Rs1.Substring(Rs1.IndexOf("عمولة شيك"));
                        valRs = dr.GetValue<string>(5);
                        if (iidqntOut != iidOut)//new money document: show its in/out total first
                        {
                            dt.Rows.Add(new object[] { "", "", "", "", "", "7" });
                            // A positive out total in column 32 gives an out total line; otherwise
                            // the in total from column 31 is used. In that case a balance of 200
                            // with an in total of 50 shows 250.
                            if (dr.GetDouble(32) > 0)
                            {
                                dt.Rows.Add(new object[] { Rs1, DateTime, "0.0", dr.GetDouble(32).ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1] - dr.GetDouble(32), "0.0"), "5", "", "", "", "", "", "", "", "", iidqntOut });
                            }
                            else
                            {
                                dt.Rows.Add(new object[] { Rs1, DateTime, dr.GetDouble(31).ToString("0.00"), "0.0", TotalFormat(SumInOut[0] - SumInOut[1] + dr.GetDouble(31), "0.0"), "5", "", "", "", "", "", "", "", "", iidqntOut });
                            }
                        }
                        // The row's own amounts join the totals after the document total line and
                        // before its detail line, so that line shows the balance including them.
                        SumInOut[0] += col2;
                        SumInOut[1] += col3;
                        // ByHand and EmpSalary documents write a movement line. Car and item
                        // maintenance documents add their name, serial and status details in
                        // column 7.
                        if (typeTempMoneyType.Equals(Global.Enums.MoneyType.ByHand.ToString()) || typeTempMoneyType.Equals(Global.Enums.MoneyType.EmpSalary.ToString()))
                            dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "", "", "", "", "", "", "", "", iidqntOut });
                        else if (typeTempMoneyType.Equals(Global.Enums.MoneyType.MaintCar.ToString()))
                            dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "s", "اسم السيارة : " + dr.GetValue<string>(38) + "  **  الحالة : " + dr.GetValue<string>(39), "", "", "", "", "", "", iidqntOut });
                        else if (typeTempMoneyType.Equals(Global.Enums.MoneyType.Maint.ToString()))
                            dt.Rows.Add(new object[] { Rs1, DateTime, col2.ToString("0.00"), col3.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"), "2", "s", "اسم الصنف : " + dr.GetValue<string>(35) + "  **  السيريال : " + dr.GetValue<string>(36) + "  **  الحالة : " + dr.GetValue<string>(37), "", "", "", "", "", "", iidqntOut });
                        else if (col2 != 0) dt.Rows.Add(new object[] { valRs, "-", "-", "-", "-", "7", "-", col2.ToString("0.00"), "", "", "", "", "", "", iidqntOut });
                        else if (col2 != 0 || col3 != 0) dt.Rows.Add(new object[] { valRs, "-", "-", "-", "-", "7", "-", col3.ToString("0.00"), "", "", "", "", "", "", iidqntOut });
                    }
                }
                // The ids of this row become the previous ids that the next row is compared
                // against.
                iidqnt = iidIN;
                iidOut = dr.GetInt64(34);
            }
            // Lists still pending after the last row are appended in the dictionary's enumeration
            // order, each one after a separator and adding its amounts to the totals.
            if (dinv.Count > 0)
            {
                foreach (System.Collections.Generic.List<string[]> l in dinv.Values)
                {
                    if (l.Count > 0)
                    {
                        dt.Rows.Add(new object[] { "", "", "", "", "", "2" });
                        l.ForEach((string[] entry) =>
                        {
                            SumInOut[0] += double.Parse(entry[2]);
                            SumInOut[1] += double.Parse(entry[3]);
                            dt.Rows.Add(new object[] { entry[0], entry[1], entry[2], entry[3], TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", entry[4] });
                        });
                    }
                }
            }
            // The reader is closed before the message box so that the shared connection is free
            // while the box is open.
            dr.Close();
            // Item names and invoice ids whose unit column had no separator are listed together in
            // one message.
            if (!string.IsNullOrWhiteSpace(resultTxt))
                System.Windows.Forms.MessageBox.Show("Error " + Environment.NewLine + resultTxt);
            // The array holds the final in total, the final out total and the summed quantity.
            return SumInOut;
        }
    }
}
