/*
 * Builds the rows of an account statement for one account and date range. It reads all money
 * detail lines for the account in one query, converts their amounts to the report currency, and
 * appends display rows to a DataTable supplied by the caller, keeping running totals of money in
 * and money out. Each invoice becomes a header row followed by its item lines. Other money
 * documents become a summary row plus detail rows, and maintenance documents are followed by their
 * linked maintenance invoices. The reader loop is a state machine whose flags carry over from row
 * to row, so the query's ORDER BY is what keeps each invoice's lines next to each other.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static GARDETIA.Global.Functions;

namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Starts from PrevSumIn and PrevSumOut and returns them as [in, out] after adding every
        /// amount counted on the rows written. dt must have at least 15 columns, because most rows
        /// are 15-element arrays. In those arrays, column 5 holds a kind code ("1", "2", "3", "5"
        /// or "7") and column 14 holds the money id. CurrId and CurrVal choose the report currency.
        /// PrjId and SrchStr add SQL conditions only when they are not blank.
        /// </summary>
        public static double[] AddInvoicesToNewReport3(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut, DataTable dt, string CurrVal, string CurrId, string PrjId, bool SpecOrderBy, string SrchStr, string langid = "")
        {
            // sums[0] is money in and sums[1] is money out; the balance shown on a row is sums[0]
            // - sums[1] at that point.
            double[] sums = new double[2];
            sums[0] = PrevSumIn;
            sums[1] = PrevSumOut;
            MySqlDataReader r;
            // Keyed by maintenance id as a string. Each value is a collection of "a|b" strings:
            // the first part is shown in the date column and the second is parsed as an amount. It
            // is only used for Maint documents.
            var InvAll = Invoices.AllInvoicesByMaintenanceIdDic();
            // Serial text per invoice line, keyed "invoiceId|detid|itemId" as built below. It
            // stays empty unless Vars.AccountMoneySerial is set, in which case serial lookups find
            // nothing.
            Dictionary<string, string> val1inv1id3detid5 = new Dictionary<string, string>();
            // When this option is "Y", item quantities come from column 43 and prices are
            // multiplied by a factor taken from column 42.
            var IEU = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");
            var hasShoes = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'") != "";
            if (Vars.AccountMoneySerial) { val1inv1id3detid5 = ItemSerial.GetItemserialForAccBtDates(AccountID, DateFrom, DateTo); }
            // The select list is read by position, so positions matter more than aliases. The key
            // positions are: 0 description, 3/4 in/out, 8-10 item name, price and quantity, 11
            // invoice id, 13 invoice type, 14 detail type, 16 item type, 18 col4, 31/32 the
            // document's in/out totals for this account, 33 money type, 34 money id, 35-39
            // maintenance fields, 40 multi-line flag, 41-43 unit data, 53 maintenance id. Amounts
            // are divided by the document's own rate when its currency is @CurrId, and by @CurrVal
            // otherwise. Inserting a column shifts every index used below.
            MySQLClass.cmd1.CommandText = " SELECT CONCAT(IF(m.MoneyString LIKE 'سند قبض' || m.MoneyString LIKE 'سند صرف',CONCAT(m.MoneyString,' رقم ',m.TYPECNTR,' '),m.MoneyString),IF(m.currid != @CurrId, CONCAT(' - ' , curr.currstring , ' (' , m.currval,')'),'')) AS Rs1, " +  // 0
                Environment.NewLine + " m.MoneyNotes2,m.MoneyDate ,IF(m.Currid=@CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal),IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal), " + // 4
                Environment.NewLine + "  IF(d.MoneyDetType = 'Cash','نقداً',IF(d.MoneyDetType = 'DisCount','خصم',IF(d.MoneyDetType = 'Checks','شيكات',m.MoneyString))), " +  // 5
                Environment.NewLine + " '',IFNULL(d.Checks,0),IFNULL(it.ItemString,''), " +
                Environment.NewLine + " IF(m.Currid=@CurrId,IFNULL(id.Price,0)/m.currval,IFNULL(id.Price,0)/@CurrVal),IFNULL(id.Quantity,0),IFNULL(d.theInvoiceId,0),IF(m.Currid=@CurrId,i.totvalue/m.currval,i.totvalue/@CurrVal)," +
                Environment.NewLine + " IFNULL(i.invoicetype,''),IFNULL(d.MoneyDetType,'0'), " + (SystemOptions.GetVal("Invoice-Note-Account-Money").Equals("Y") ? " IFNULL(i.InvoiceNote,'') " : "''") + " ,IFNULL(it.ItemType,''),IFNULL(id.Col5,''),IFNULL(id.col4,'0')," +
                " IFNULL(id.theitemid,''), IFNULL(id.detid,''),IFNULL(id.spcol7,''),IFNULL(id.spcol8,''),IFNULL(id.spcol9,''),IFNULL(id.col2,'0'), " +
                Environment.NewLine + " IFNULL(id.Price/(1+(SELECT moneypos FROM moneydet WHERE moneydettype = 'C' AND theinvoiceid = invoiceid AND moneypos != 0 LIMIT 1)/totvalue),0) AS 'InvCostIdx25', " +
                Environment.NewLine + " '' AS '26','' AS '27','' AS '28','' AS '29','' AS '30', " + // 26
                Environment.NewLine + " (SELECT SUM(IF(m.Currid=@CurrId,moneypos/m.currval,moneypos/@CurrVal)) FROM moneydet WHERE moneyid = d.moneyid AND theaccountid = d.theaccountid LIMIT 1) AS '31',(SELECT SUM(IF(m.Currid=@CurrId,moneyneg/m.currval,moneyneg/@CurrVal)) FROM moneydet WHERE moneyid = d.moneyid AND theaccountid = d.theaccountid LIMIT 1) AS '32'," +
                "m.moneytype AS '33',m.moneyid as '34', " +
                Environment.NewLine + " IFNULL(mnew.itemstring,'') AS '35',IFNULL(mnew.itemserial,'') AS '36',IFNULL(mnew.status,'') AS '37',IFNULL(cnew.Resourcestring,'') AS '38',IFNULL(cnew.status,'') AS '39', " +  // 35
                Environment.NewLine + " IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),TRUE,FALSE) AS '40', " +  // 40
                (Vars.JALMETRO2024 ? " IFNULL(ieq.itemunit,'') " : " IF(id.spcol7 LIKE 'IEU%',IFNULL((SELECT itemunit FROM itemunitequivalent AS ieq WHERE ieq.id = id.spcol8 LIMIT 1),''),'') ") + " AS '41', " +
                Environment.NewLine + " IFNULL(" + (Vars.JALMETRO2024 ? "ABS(ieq.quantity)" : "id.spcol7") + ",'IEU█x') AS '42',IFNULL(" + (Vars.JALMETRO2024 ? "ABS(id.quantity/ieq.quantity)" : "id.spcol9") + ",'') AS '43',id.col1 AS '44',id.col2 AS '45',id.col3 AS '46',IF(d.MoneyDetString = '','',d.MoneyDetString) AS '47',id.size,id.color,id.tsize,id.tqnts,IFNULL(id.Col6,'') AS '52', " +
                Environment.NewLine + " IFNULL(mnew.maintenanceid,0) AS '53' " +
                Environment.NewLine + " FROM moneydet AS d " +
                Environment.NewLine + " JOIN money AS m ON d.MoneyId = m.MoneyId " +
                Environment.NewLine + " JOIN currency AS curr ON curr.currid = m.currid " +
                Environment.NewLine + " LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " +
                Environment.NewLine + " LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " +
                Environment.NewLine + " LEFT JOIN items AS it ON it.ItemId=id.theItemId " +
                Environment.NewLine + " LEFT JOIN maintenancenew as mnew on mnew.moneyid = m.moneyid " +
                Environment.NewLine + " LEFT JOIN maintenancecar as cnew on cnew.moneyid = m.moneyid " +
                Environment.NewLine + (Vars.JALMETRO2024 ? " LEFT JOIN itemunitequivalent AS ieq ON ieq.id = id.UnitId " : "") +
                " WHERE d.theAccountId = @AccountID " +
                Environment.NewLine + " AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " +
                Environment.NewLine + " AND IFNULL(i.maintenanceid,0) = 0  AND IF(m.moneytype != 'Maint' AND m.moneytype != 'ByHand',( d.MoneyPos != 0 OR d.MoneyNeg != 0 OR d.theinvoiceid != 0), TRUE)" +
                "AND IFNULL(it.ItemType,'') != 'b_al' " +
                Environment.NewLine + " AND IF(moneydettype = 'dofaaAcc' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " +
                Environment.NewLine + " AND IF(moneydettype = 'dofaaBox' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " +
                Environment.NewLine + " AND IF(moneydettype = 'C' AND NOT ISNULL(id.detid),id.detid =1,TRUE)  " + (Vars.Invoice_Zero ? "" : " AND IFNULL(i.totvalue,'-1') != 0 ") +
                Environment.NewLine + " AND IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),IF(m.moneytype LIKE 'Invoice_B%' || m.moneytype LIKE 'Invoice_RS%',d.detid = 2,d.detid = 4),TRUE)" +
                "  AND IF((m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') AND d.theinvoiceid != 0,id.detid = 1,TRUE) " +
                Environment.NewLine + (Vars.Invoice_Zero ? "" : " AND (m.moneytype NOT LIKE 'Invoice_%' OR IFNULL(i.totvalue,-5) != 0) " +
                Environment.NewLine) + (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
                Environment.NewLine + (string.IsNullOrWhiteSpace(SrchStr) ? "" : " HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") +
                Environment.NewLine + " ORDER BY " + (SpecOrderBy ? " m.moneytype ASC," : " ") + "DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') ASC,m.MoneyId ASC,d.MoneyDetType ASC" + (hasShoes ? ",id.detid" : ",id.detid") + ";";
            // The WHERE clause above drops maintenance invoices, and, outside Maint and ByHand
            // documents, lines with no amount and no invoice. For dofaaAcc, dofaaBox and C
            // details, and for invoice-linked MoneyIn/MoneyOut, it keeps only invoice line detid
            // 1, so the join to invoicesdet does not repeat one payment per item. For details
            // starting with "2" it keeps one moneydet row (detid 2 for Invoice_B%/Invoice_RS%,
            // else 4). cmd1 is shared, so old parameters are cleared first.
            MySQLClass.cmd1.Parameters.Clear();
            // Null arguments are sent as empty strings.
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrId", CurrId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrVal", CurrVal ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@SrchStr", SrchStr ?? "");
            r = MySQLClass.cmd1.ExecuteReader();
            string Rs1, Rs2, Rs3, InvId;
            string tmpRs1 = "", Rs4 = "", InvType = "", CheckInStr = "", spec = "", resname = "", SerialKey = "", SetOfSize = "", CurrRs4 = "";
            double InvIn = 0, InvOut = 0, price25 = 0;
            // ICount is the current row's invoice id and ICount2 the invoice being expanded.
            // MoneyId1 is the previous row's money id, used to detect the first row of a new
            // document.
            long ICount = 0, ICount2 = 0, MoneyId2 = 0, MoneyId1 = 0;
            // inandcontinue is true while rows belong to an invoice whose header is already
            // written. done marks a Sell invoice entered without an item line. repeatRow makes the
            // loop handle the current row again without reading.
            bool done = false, inandcontinue = false, repeatRow = false;
            // Collects item lines that lacked a unit-equivalent factor; they are shown once after
            // reading.
            string inaccs = "";
            // repeatRow is tested first so that a row already read by the shoe-set scan below is
            // processed rather than skipped by another Read.
            while (repeatRow || r.Read())
            {
                repeatRow = false;
                Rs1 = "";
                Rs2 = "";
                Rs3 = r.GetDateTime(2).ToString(Global.HelperVars.DateOnlyFormat);
                double In = r.GetDouble(3);
                double Out = r.GetDouble(4);
                r.GetInt64(7);
                // For detail types starting with "2" on an invoice with lines, the SQL leaves one
                // row per document. Its amounts are therefore replaced by the document's totals
                // for this account.
                if (r.GetBoolean(40))
                {
                    In = r.GetDouble(31);
                    Out = r.GetDouble(32);
                }
                MoneyId2 = r.GetInt64(34);
                CurrRs4 = r.GetValue<string>(33);
                InvOut = 0;
                tmpRs1 = "";
                InvIn = 0;
                spec = "";
                SetOfSize = "";
                SerialKey = "";
                resname = "";
                InvId = "";
                // Line attributes passed to addThingsToNote. The empty catch means that if any
                // read throws, that field and all later ones keep their defaults instead of the
                // report stopping.
                OrdersDet ord = new OrdersDet();
                try
                {
                    ord.Col1 = r.GetDouble(44);
                    ord.Col2 = r.GetDouble(45);
                    ord.Col3 = r.GetDouble(46);
                    ord.Col4 = r.GetDouble(18);
                    ord.Col5 = r.GetValue<string>(17);
                    ord.Col6 = r.GetValue<string>(52);
                    ord.SPCol7 = r.GetValue<string>(42);
                    ord.SPCol8 = r.GetValue<string>(22);
                    ord.SPCol9 = r.GetValue<string>(43);
                    ord.Size = r.GetValue<string>(r.GetOrdinal("size"));
                    ord.Color = r.GetValue<string>(r.GetOrdinal("color"));
                    ord.tSize = r.GetValue<string>(r.GetOrdinal("tsize"));
                    ord.tQnts = r.GetValue<string>(r.GetOrdinal("tqnts"));
                }
                catch { }
                // A non-invoice money type ends invoice mode, so the row falls through to the
                // header handling below.
                if (!CurrRs4.StartsWith("Invoice")) { inandcontinue = false; }
                if (inandcontinue)
                {
                    ICount = r.GetInt64(11);
                    if (ICount != 0)
                    {
                        // A different invoice id ends invoice mode. ICount2 is cleared only when
                        // done is not set; otherwise done is reset. The row is then handled as a
                        // new document in the !inandcontinue block.
                        if (ICount2 != ICount && inandcontinue)
                        {
                            if (!done) { ICount2 = 0; inandcontinue = false; } else { inandcontinue = false; done = false; }
                        }
                        else
                        {
                            InvType = r.GetValue<string>(14);
                            // On Sell invoices, a detail row whose non-empty type differs from the
                            // last one gets its own money row and is added to the totals.
                            // CheckInStr remembers that type so further rows of it are not counted
                            // again.
                            if (Rs4.Equals("Sell") && !CheckInStr.Equals(InvType) && !InvType.Equals(""))
                            {
                                CheckInStr = InvType;
                                sums[0] += In;
                                sums[1] += Out;
                                Rs1 = r.GetValue<string>(0);
                                Rs2 = r.GetValue<string>(1);
                                if (!Rs2.Trim().Equals(""))
                                {
                                    Rs1 += (" - " + Rs2);
                                }
                                if (!r.GetValue<string>(15).Equals("")) { Rs1 += " - " + r.GetValue<string>(15); }
                                // Non-numeric detail types are labelled: "C" with the ByHandOut
                                // text, any other with Dof3a.
                                if (!int.TryParse(InvType, out int tmpnum))
                                {
                                    if (InvType.Equals("C")) { Rs1 += (" - (" + getLangStr("ByHandOut") + ")"); }
                                    else { Rs1 += " - (" + getLangStr("Dof3a") + ")"; }
                                }
                                dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                            }
                            // Buy invoices treat a new detail type the same way only when it is
                            // non-numeric. A new numeric type ends invoice mode, and the row is
                            // then written as a fresh header below.
                            if (Rs4.Equals("Buy") && !CheckInStr.Equals(InvType) && ICount2 == ICount)
                            {
                                if (!int.TryParse(InvType, out int tmpnum))
                                {
                                    CheckInStr = InvType;
                                    sums[0] += In;
                                    sums[1] += Out;
                                    Rs1 = r.GetValue<string>(0);
                                    Rs2 = r.GetValue<string>(1);
                                    if (!Rs2.Trim().Equals(""))
                                    {
                                        Rs1 += (" - " + Rs2);
                                    }
                                    if (!r.GetValue<string>(15).Equals("")) { Rs1 += " - " + r.GetValue<string>(15); }
                                    if (InvType.Equals("C")) { Rs1 += (" - (" + getLangStr("ByHandOut") + ")"); }
                                    else { Rs1 += (" - (" + getLangStr("Dof3a") + ")"); }
                                    dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                                }
                                else { inandcontinue = false; }
                            }
                            else if (!Rs4.Equals("Sell") || InvType.Equals("1"))
                            {
                                // Item line. On Sell invoices this runs only for detail type "1";
                                // on other types it runs for rows not handled above. A Sell row
                                // that switches to type "1" therefore gets the money row above and
                                // this item row as well.
                                tmpRs1 = r.GetValue<string>(8);
                                InvIn = r.GetDouble(9);
                                price25 = r.GetDouble(25);
                                if (price25 != 0) { InvIn = price25; }
                                InvOut = Math.Abs(r.GetDouble(10));
                                resname = r.GetValue<string>(16);
                                if (IEU)
                                {
                                    double ieqtmp = 1;
                                    // If column 43 does not parse, TryParse sets InvOut to 0.
                                    double.TryParse(r.GetValue<string>(43), out InvOut);
                                    string ieq1 = r.GetValue<string>(42);
                                    // With Vars.JALMETRO2024, the factor is the unit's absolute
                                    // quantity. Otherwise it is the second HelperVars.SEP part of
                                    // spcol7; text without the separator falls back to factor 1
                                    // and adds the line to inaccs.
                                    if (Vars.JALMETRO2024)
                                    {
                                        double.TryParse(ieq1, out ieqtmp);
                                    }
                                    else if (!ieq1.Contains(HelperVars.SEP))
                                    {
                                        ieqtmp = 1;
                                        inaccs = inaccs + tmpRs1 + " inv " + ICount.ToString() + Environment.NewLine;
                                    }
                                    else
                                    {
                                        double.TryParse(ieq1.Split(HelperVars.SEP)[1], out ieqtmp);
                                    }
                                    // For example, 2.5 per base unit with factor 12 gives 30. A
                                    // factor that does not parse becomes 0, which makes the price
                                    // 0.
                                    InvIn = Math.Round(InvIn * ieqtmp, 2);
                                }
                                spec = addThingsToNote(langid, resname, ord, r.GetValue<string>(41));
                                if (resname.StartsWith("a_VegetableMarket"))
                                {
                                    double.Parse(r.GetValue<string>(18));
                                }
                                else if (resname.StartsWith("a_SerialNumber"))
                                {
                                    // The key joins the invoice id, invoice line detid (column 20)
                                    // and item id (column 19). A looked-up value containing commas
                                    // is moved to SetOfSize and shown with the "s" marker instead
                                    // of in the note.
                                    SerialKey = r.GetValue<string>(19);
                                    InvId = r.GetValue<string>(20);
                                    SerialKey = ICount.ToString() + "|" + InvId + "|" + SerialKey;
                                    if (val1inv1id3detid5.ContainsKey(SerialKey)) { spec = val1inv1id3detid5[SerialKey]; }
                                    if (spec.Contains(",")) { SetOfSize = spec; spec = ""; }
                                }
                                else if (resname.StartsWith("a_Shoes"))
                                {
                                    var chckStr = r.GetValue<string>(18) + ord.Color + ord.tSize + ord.tQnts;
                                    var inidStr = r.GetValue<string>(0);
                                    // Shoe sets merge the following rows that have the same
                                    // description (column 0), column 18 and tqnts into this line.
                                    // Their quantities are summed and "quantity-size" pairs are
                                    // appended to SetOfSize. For example, 2 of size 40 then 3 of
                                    // size 41 give InvOut 5 and "2-40      3-41      ".
                                    if (ord.Color.Contains(getLangStr("ShoesSet")))
                                    {
                                        SetOfSize = Math.Abs(r.GetDouble(10)).ToString() + "-" + ord.Size + "      ";
                                        bool DOIT = false;
                                        while (r.Read())
                                        {
                                            if (r.GetValue<string>(0) == inidStr && chckStr.Equals(r.GetValue<string>(18) + ord.Color + ord.tSize + r.GetValue<string>(r.GetOrdinal("tqnts"))))
                                            {
                                                InvOut += Math.Abs(r.GetDouble(10));
                                                SetOfSize = SetOfSize + Math.Abs(r.GetDouble(10)).ToString() + "-" + r.GetValue<string>(r.GetOrdinal("size")) + "      ";
                                            }
                                            else
                                            {
                                                // The first row that does not match ends the set.
                                                // The merged line is written, and repeatRow with
                                                // inandcontinue sends that row back through the loop
                                                // in invoice mode.
                                                if (!string.IsNullOrWhiteSpace(tmpRs1))
                                                {
                                                    DOIT = true;
                                                    dt.Rows.Add(new object[] { tmpRs1, InvOut.ToString("0.00"), InvIn.ToString("0.00"), (InvOut * InvIn).ToString("0.00") + "   ", spec, "1", "s", SetOfSize, "", "", "", "", "", "", MoneyId2 });
                                                }
                                                inandcontinue = true;
                                                repeatRow = true;
                                                break;
                                            }
                                        }
                                        if (repeatRow) { continue; }
                                        // Reaching here means the reader ran out of rows during
                                        // the scan. The merged line is written once if the item
                                        // name is not blank, and break then leaves the outer loop
                                        // because nothing remains to read.
                                        if (DOIT || string.IsNullOrWhiteSpace(tmpRs1)) { break; }
                                        dt.Rows.Add(new object[] { tmpRs1, InvOut.ToString("0.00"), InvIn.ToString("0.00"), (InvOut * InvIn).ToString("0.00") + "   ", spec, "1", "s", SetOfSize, "", "", "", "", "", "", MoneyId2 });
                                        break;
                                    }
                                }
                                // The "s" marker is set only when SetOfSize holds serial or size
                                // text.
                                if (!string.IsNullOrWhiteSpace(tmpRs1)) { dt.Rows.Add(new object[] { tmpRs1, InvOut.ToString("0.00"), InvIn.ToString("0.00"), (InvOut * InvIn).ToString("0.00") + "   ", spec, "1", string.IsNullOrWhiteSpace(SetOfSize) ? "" : "s", SetOfSize, "", "", "", "", "", "", MoneyId2 }); }
                            }
                        }
                    }
                    else { inandcontinue = false; }
                }
                // Handles a row that starts a new document, or any row once invoice mode has
                // ended.
                if (!inandcontinue)
                {
                    Rs1 = r.GetValue<string>(0);
                    Rs2 = r.GetValue<string>(1);
                    if (!Rs2.Trim().Equals(""))
                    {
                        Rs1 += " - " + Rs2;
                    }
                    ICount = r.GetInt64(11);
                    // Invoice ids on non-invoice money types are ignored, so those rows take the
                    // general branch.
                    if (!CurrRs4.StartsWith("Invoice")) { ICount = 0; }
                    if (ICount != 0)
                    {
                        // Each invoice header is preceded by a blank separator row that has only
                        // its kind column set.
                        if (!r.GetValue<string>(15).Equals("")) { Rs1 += (" - " + r.GetValue<string>(15)); }
                        dt.Rows.Add(new object[] { "", "", "", "", "", "2" });
                        // Rs4 is the invoice type and CheckInStr the header row's detail type.
                        // ICount2 fixes the invoice id that later rows must match to stay in
                        // invoice mode.
                        Rs4 = r.GetValue<string>(13);
                        CheckInStr = r.GetValue<string>(14);
                        sums[0] += In;
                        sums[1] += Out;
                        InvType = CheckInStr;
                        ICount2 = ICount;
                        // Non-Sell invoices, and Sell invoices whose first detail type is "1", are
                        // expanded: the header is written and the first item line is taken from
                        // this same row.
                        if (!Rs4.Equals("Sell") || CheckInStr.Equals("1"))
                        {
                            if (!int.TryParse(CheckInStr, out int tmpnum))
                            {
                                if (CheckInStr.Equals("C")) { Rs1 += (" - (" + getLangStr("ByHandOut") + ")"); }
                                else { Rs1 += (" - (" + getLangStr("Dof3a") + ")"); }
                                dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                            }
                            else
                            {
                                tmpRs1 = r.GetValue<string>(8);
                                // Kind "3" is used when this header row also carries an item name,
                                // "2" when it does not.
                                dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), string.IsNullOrWhiteSpace(tmpRs1) ? "2" : "3", "", "", "", "", "", "", "", "", MoneyId2 });
                                InvIn = r.GetDouble(9);
                                price25 = r.GetDouble(25);
                                if (price25 != 0) { InvIn = price25; }
                                InvOut = Math.Abs(r.GetDouble(10));
                                resname = r.GetValue<string>(16);
                                // lineTotal is fixed here, before the unit-equivalent block
                                // changes InvOut and InvIn, and it is the total printed on this
                                // first item row. For a_VegetableMarket items, column 18 is used
                                // instead.
                                double lineTotal = (InvOut * InvIn);
                                if (IEU)
                                {
                                    double.TryParse(r.GetValue<string>(43), out InvOut);
                                    double ieqtmp;
                                    string ieq1 = r.GetValue<string>(42);
                                    if (Vars.JALMETRO2024)
                                    {
                                        double.TryParse(ieq1, out ieqtmp);
                                    }
                                    else
                                    {
                                        if (!ieq1.Contains(HelperVars.SEP))
                                        {
                                            ieqtmp = 1;
                                            inaccs = inaccs + tmpRs1 + " inv " + ICount.ToString() + Environment.NewLine;
                                        }
                                        else
                                        {
                                            double.TryParse(ieq1.Split(HelperVars.SEP)[1], out ieqtmp);
                                        }
                                    }
                                    InvIn = Math.Round(InvIn * ieqtmp, 2);
                                }
                                spec = addThingsToNote(langid, resname, ord, r.GetValue<string>(41));
                                if (r.GetValue<string>(16).Contains("a_VegetableMarket"))
                                {
                                    lineTotal = double.Parse(r.GetValue<string>(18));
                                }
                                else if (resname.StartsWith("a_SerialNumber"))
                                {
                                    SerialKey = r.GetValue<string>(19);
                                    InvId = r.GetValue<string>(20);
                                    SerialKey = ICount.ToString() + "|" + InvId + "|" + SerialKey;
                                    if (val1inv1id3detid5.ContainsKey(SerialKey)) { spec = val1inv1id3detid5[SerialKey]; }
                                    if (spec.Contains(",")) { SetOfSize = spec; spec = ""; }
                                }
                                else if (resname.StartsWith("a_Shoes"))
                                {
                                    var chckStr = r.GetValue<string>(18) + ord.Color + ord.tSize + ord.tQnts;
                                    var inidStr = r.GetValue<string>(0);
                                    if (ord.Color.Contains(getLangStr("ShoesSet")))
                                    {
                                        // In this path the first size comes from column 24 (the
                                        // line's col2), not from ord.Size.
                                        SetOfSize = Math.Abs(r.GetDouble(10)).ToString() + "-" + r.GetValue<string>(24) + "      ";
                                        bool DOIT = false;
                                        while (r.Read())
                                        {
                                            if (r.GetValue<string>(0) == inidStr && chckStr.Equals(r.GetValue<string>(18) + ord.Color + ord.tSize + r.GetValue<string>(r.GetOrdinal("tqnts"))))
                                            {
                                                InvOut += Math.Abs(r.GetDouble(10));
                                                SetOfSize = SetOfSize + Math.Abs(r.GetDouble(10)).ToString() + "-" + r.GetValue<string>(r.GetOrdinal("size")) + "      ";
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(tmpRs1))
                                                {
                                                    DOIT = true;
                                                    // This row and the one at the end of the scan have
                                                    // eight elements, so their money-id column stays
                                                    // empty.
                                                    dt.Rows.Add(new object[] { tmpRs1, InvOut.ToString("0.00"), InvIn.ToString("0.00"), (InvOut * InvIn).ToString("0.00") + "   ", spec, "1", "s", SetOfSize });
                                                }
                                                inandcontinue = true;
                                                repeatRow = true;
                                                break;
                                            }
                                        }
                                        if (repeatRow) { continue; }
                                        // As in the invoice-mode path, reaching here means the
                                        // reader is exhausted, so break leaves the outer loop.
                                        if (DOIT || string.IsNullOrWhiteSpace(tmpRs1)) { break; }
                                        dt.Rows.Add(new object[] { tmpRs1, InvOut.ToString("0.00"), InvIn.ToString("0.00"), (InvOut * InvIn).ToString("0.00") + "   ", spec, "1", "s", SetOfSize });
                                        break;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(tmpRs1)) { dt.Rows.Add(new object[] { tmpRs1, InvOut.ToString("0.00"), InvIn.ToString("0.00"), lineTotal.ToString("0.00") + "   ", spec, "1", string.IsNullOrWhiteSpace(SetOfSize) ? "" : "s", SetOfSize, "", "", "", "", "", "", MoneyId2 }); }
                                // Later rows of this invoice go through the invoice-mode block
                                // above.
                                inandcontinue = true;
                            }
                        }
                        else if (Rs4.Equals("Sell"))
                        {
                            // Sell invoices whose first detail type is not "1" get a header row. A
                            // non-numeric type is labelled. A numeric type enters invoice mode
                            // with done set, so later rows of new detail types become money rows
                            // and only type "1" rows become item rows.
                            if (!int.TryParse(CheckInStr, out int tmpnum))
                            {
                                if (CheckInStr.Equals("C")) { Rs1 += (" - (" + getLangStr("ByHandOut") + ")"); }
                                else { Rs1 += (" - (" + getLangStr("Dof3a") + ")"); }
                                dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                            }
                            else
                            {
                                dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                                inandcontinue = true;
                                done = true;
                            }
                        }
                    }
                    else
                    {
                        // When the description contains the phrase searched for, everything before
                        // it is dropped.
                        if (Rs1.Contains("عمولة شيك")) { Rs1 = Rs1.Substring(Rs1.IndexOf("عمولة شيك")); }
                        Rs2 = r.GetValue<string>(5);
                        // The first row of each money document adds a separator (kind "7"). For
                        // MoneyIn it then adds a kind "5" summary showing column 32 as out, with
                        // the balance reduced by it. For MoneyOut it shows column 31 as in, with
                        // the balance increased.
                        if (MoneyId2 != MoneyId1)
                        {
                            dt.Rows.Add(new object[] { "", "", "", "", "", "7" });
                            if (CurrRs4.Equals(Enums.MoneyType.MoneyIn.ToString()))
                            {
                                dt.Rows.Add(new object[] { Rs1, Rs3, "0.0", r.GetDouble(32).ToString("0.00"), TotalFormat(sums[0] - sums[1] - r.GetDouble(32), "0.0"), "5", "", "", "", "", "", "", "", "", MoneyId2 });
                            }
                            else if (CurrRs4.Equals(Enums.MoneyType.MoneyOut.ToString()))
                            {
                                dt.Rows.Add(new object[] { Rs1, Rs3, r.GetDouble(31).ToString("0.00"), "0.0", TotalFormat(sums[0] - sums[1] + r.GetDouble(31), "0.0"), "5", "", "", "", "", "", "", "", "", MoneyId2 });
                            }
                        }
                        // In this branch every detail row's own amounts go into the totals,
                        // whatever rows are written for it.
                        sums[0] += In;
                        sums[1] += Out;
                        // MoneyChckB and Production change only the label used by the detail rows
                        // below.
                        if (CurrRs4.Equals(Enums.MoneyType.MoneyChckB.ToString()))
                        {
                            Rs2 = "نقل شيك";
                        }
                        if (CurrRs4.Equals(Enums.MoneyType.Production.ToString()) && r.GetValue<string>(47).Trim() != "")
                        {
                            Rs2 += " - " + r.GetValue<string>(47);
                        }
                        // These types get one full money row carrying the running balance.
                        // MaintCar and Maint also put extra text in column 7 with the "s" marker.
                        // Other types fall back to a detail row.
                        if (CurrRs4.Equals(Enums.MoneyType.ByHand.ToString()) || CurrRs4.Equals(Enums.MoneyType.EmpSalary.ToString()) || CurrRs4.Equals(Enums.MoneyType.Production.ToString()))
                        {
                            dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                        }
                        else if (CurrRs4.Equals(Enums.MoneyType.MaintCar.ToString()))
                        {
                            dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "s", "اسم السيارة : " + r.GetValue<string>(38) + "  **  الحالة : " + r.GetValue<string>(39), "", "", "", "", "", "", MoneyId2 });
                        }
                        else if (CurrRs4.Equals(Enums.MoneyType.Maint.ToString()))
                        {
                            dt.Rows.Add(new object[] { Rs1, Rs3, In.ToString("0.00"), Out.ToString("0.00"), TotalFormat(sums[0] - sums[1], "0.0"), "2", "s", "اسم الصنف : " + r.GetValue<string>(35) + "  **  السيريال : " + r.GetValue<string>(36) + "  **  الحالة : " + r.GetValue<string>(37), "", "", "", "", "", "", MoneyId2 });
                            // Maintenance invoices linked through column 53 follow as numbered
                            // rows. Each amount is added to sums[0] only, so later balances
                            // include it.
                            if (InvAll.ContainsKey(r.GetValue<string>(53)))
                            {
                                var to = 1;
                                foreach (var saa in InvAll[r.GetValue<string>(53)])
                                {
                                    var parts = saa.Split('|');
                                    sums[0] += double.Parse(parts[1]);
                                    dt.Rows.Add(new object[] { to++ + ". فواتير صيانة", parts[0], double.Parse(parts[1]).ToString("0.00"), "0.00", TotalFormat(double.Parse(parts[1]), "0.0"), "2", "", "", "", "", "", "", "", "", MoneyId2 });
                                }
                            }
                        }
                        else if (In != 0)
                        {
                            // Detail rows show the detail label and a single amount in column 7,
                            // with "-" in the money columns. In takes precedence when both amounts
                            // are nonzero.
                            dt.Rows.Add(new object[] { Rs2, Rs3, "-", "-", "-", "7", "-", In.ToString("0.00"), "", "", "", "", "", "", MoneyId2 });
                        }
                        else if (Out != 0)
                        {
                            dt.Rows.Add(new object[] { Rs2, Rs3, "-", "-", "-", "7", "-", Out.ToString("0.00"), "", "", "", "", "", "", MoneyId2 });
                        }
                    }
                }
                // Recorded after the row is handled, so the next row can tell whether it starts a
                // new document. Rows left through continue do not update it.
                MoneyId1 = r.GetInt64(34);
            }
            // The reader is closed before anything else uses cmd1 or its connection.
            r.Close();
            // Lines without a unit factor are reported together in one message box, after the
            // reader is closed.
            if (!string.IsNullOrWhiteSpace(inaccs))
            {
                MessageBox.Show("Error " + Environment.NewLine + inaccs);
            }
            // [0] is money in and [1] money out, including PrevSumIn, PrevSumOut and every amount
            // counted above.
            return sums;
        }
    }
}
