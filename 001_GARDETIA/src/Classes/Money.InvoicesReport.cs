/*
 * Builds the money-movement part of an account statement. One MySQL query reads the account's
 * money details in a date range, joined to checks, invoices, invoice lines, items and maintenance
 * records, and optionally unioned with orders. A reader loop turns those rows into display rows
 * appended to the caller's DataTable. Running in/out totals and two gold-weight totals live in a
 * four-slot array that is seeded from the caller and returned, so balances carry across calls. The
 * loop keeps state from row to row (current invoice id, detail mode, last money id, pending
 * invoice totals) and depends on the query's ORDER BY keeping each invoice's rows together.
 * Payment entries fetched separately and meter serial notes are merged in as invoices end.
 */
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using GARDETIA.Classes.Database;
    using GARDETIA.Global;

    public partial class Money : ICloneable
    {
        /// <summary>
        /// Returns the updated totals array. CurrId and CurrVal are the reporting currency and its
        /// rate, and both are bound as query parameters. PrjId and SrchStr are optional filters
        /// that add query text only when not blank. JustForThisCurr keeps only money in CurrId.
        /// JustHolla keeps only invoice rows with a nonzero gold sum. langid selects translated
        /// labels and item names. dt must have at least 16 columns, because some rows pass 16
        /// values and DataRowCollection.Add throws when it gets more values than there are columns.
        /// </summary>
        public static double[] AddInvoicesToReport(string AccountID, string DateFrom, string DateTo, double PrevSumIn, double PrevSumOut, DataTable dt, string CurrVal, string CurrId, string PrjId, bool SpecOrderBy, string SrchStr, bool Show_AccStr = false, double SumHola1 = 0, double SumHola2 = 0, bool JustForThisCurr = false, bool JustHolla = false, string langid = "")
        {
            // Slot 0 accumulates debit amounts and slot 1 credit amounts, and each row shows the
            // balance as slot 0 minus slot 1. Slots 2 and 3 accumulate columns 35 and 36 (gold
            // weight sums on sales and purchases). Example: with PrevSumIn 1000 and PrevSumOut
            // 400, a row whose debit is 150 shows 750.00.
            double[] SumInOut =
            {
                PrevSumIn,
                PrevSumOut,
                SumHola1,
                SumHola2

            };

            // Stays null when no language is given, and getItemStringLang receives it as it is.
            Hashtable hashTable = null;
            if (!string.IsNullOrWhiteSpace(langid))
            {
                hashTable = Words.getLangWords(langid, "Item");
            }

            string RS1, tempRs1;
            string itemserialLoc = "";
            string itemname = "";
            string InvoiceType = "";
            string DetType = "";
            string LastDetType = "";
            string itemnameNote = "";
            string itemat = "";
            string itemid = "";
            string itemserial = "";
            string EqStr = "";
            string CurStr = "";
            string tempstr6 = "";
            string discountStr = "";
            string taxNote = "";
            string manualId = "";
            string BorrowedMoneyString = "";

            double amount = 0;
            double cost = 0;
            double TypeUnit = 0;
            double col1 = 0;
            double col2 = 0;
            double col3 = 0;
            double WznEq = 0;
            double Equ = 0;
            double salesEq = 0;
            double salesTotal = 0;

            // MarkZuon is the detail-mode flag. While it is set, rows that share the last invoice
            // id are treated as lines or payments of that invoice instead of as new entries.
            // ShowSalesTotal records that the current invoice was a Sell without detail lines.
            // Found_InvoiceInSelect records that item lines have been written for the current
            // invoice.
            bool MarkZuon = false;
            bool ShowSalesTotal = false;
            bool Found_InvoiceInSelect = false;
            // Any option value other than "N", including an empty one, turns on the per-invoice
            // total rows written by AddInvoiceTotalRow.
            bool ShowInvoiceNotes = SystemOptions.GetVal("Account-Money-Invoice-Details").Equals("N") ? false : true;
            bool AccountHas_ShoesItems = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'") != "";
            // When on, the displayed item quantity and unit price are taken from the
            // unit-equivalent columns 40 and 41 instead of the raw line values.
            bool Show_TheItemUnit = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");
            bool ShowItemEq = SystemOptions.GetVal("Account-Money-Below-Limited-Sell") == "Y";
            // The notes dictionary below is loaded only when one of these forms is registered and
            // the account is the current user's default money box.
            bool showGeo = Styling.containsForm("NoteWeddingsAll") || Styling.containsForm( "NoteWeddingsAdd") || Styling.containsForm("NoteWeddingsSearchBySuitId");

            // printserial holds the current row's invoice id (column 11). lastinvocid holds the
            // previous row's value and starts at -1, so the first row is always seen as a change
            // of invoice. tempmoneyid remembers the last money id that got a separator or notes
            // row.
            long printserial = 0;
            long lastinvocid = -1;
            long moneyid = 0;
            long tempmoneyid = 0;
            // Sums lesson counts across the whole report, so each lesson row shows the running
            // count.
            double countlessons = 0;
            string accLessonNote = "";
            // Money ids whose notes (column 1) have already been appended. This keeps a multi-row
            // money entry from repeating its notes on every row.
            List<long> MoneyIdExists1 = new List<long>();

            // Keys are "invoiceId|detailId|itemId" strings. The dictionary stays empty unless
            // Vars.AccountMoneySerial is on, and in that case serial lookups find nothing.
            Dictionary<string, string> serialsBtDates = new Dictionary<string, string>();
            // Payment entries grouped by a long key that is compared with invoice ids. Each entry
            // is a string array of text, date, debit, credit and money id. The entries are written
            // out once the report passes their invoice and are written at the end if still
            // pending.
            Dictionary<long, List<string[]>> DofaaBtDates = InvoiceReportDofa3(AccountID, DateFrom, DateTo);
            if (Vars.AccountMoneySerial)
            {
                serialsBtDates = ItemSerial.GetItemserialForAccBtDates(AccountID, DateFrom, DateTo);
            }

            // Stays null unless the geo forms are present and this is the default money box, and
            // the lookup further down checks for null before using it.
            Dictionary<string, string> allNotesDic = null;
            if (showGeo && AccountID == UserParameter.CurrentUser.DefMoneyBox)
                allNotesDic = Notes.allNotesData(AccountID, DateFrom, DateTo);

            void AddInvoiceTotalRow()
            {
                string discountNote = "";
                // A discount of "0" or an empty discount adds no text, so the first cell stays
                // empty.
                if (discountStr != "" && discountStr != "0")
                {
                    discountNote = discountNote + Functions.getLangStr("DiscountValue", langid) + ": " + discountStr + "   ";
                }
                dt.Rows.Add(discountNote, salesEq.ToString("0.00"), "", salesTotal.ToString("0.00") + "   ", taxNote, "1");
                // Resetting here matters because the callers only check lastinvocid > 0. Without
                // the reset, a second call for the same stretch would repeat the previous totals.
                salesEq = salesTotal = 0;
            }

            // Orders are added only when this option is "Y". Otherwise accLessonNote stays empty,
            // and both the UNION text and the ddd sort term are left out.
            if (SystemOptions.GetVal("Account-Money-Show-Orders") == "Y")
            {
                // The order query must return the same number of columns, in the same order, as
                // the main SELECT, because the loop reads by position. For example, column 11
                // carries the order id as the invoice id and column 26 is the fixed 'Invoice_B',
                // so order rows go through the invoice path. ddd is '1' here and '0' in the main
                // part, so sorting on ddd places all money rows before all order rows.
                accLessonNote = "UNION ALL SELECT CONCAT('طلبية ', IF(o.ordertype = 'Sell', 'بيع', 'شراء'), ' #', o.orderid) AS Rs1, " + Environment.NewLine +
                    "'',DATE_FORMAT(o.orderdate, '%Y-%m-%d') AS 'MoneyDate',ABS(odet.quantity * odet.price),0,  " + Environment.NewLine +
                    "'' AS RS2,0,0,IFNULL(it.ItemString, ''), " + Environment.NewLine +
                    "ABS(odet.price) AS '9',odet.quantity AS '10',IFNULL(odet.theorderId, 0) AS '11',odet.quantity* odet.price AS '12', " + Environment.NewLine +
                    "IFNULL(o.ordertype, '') AS '13','1' AS 'MoneyDetType',  IFNULL(o.orderNote, '')  AS '15',IFNULL(it.ItemType, '') AS '16',IFNULL(odet.Col5, '') AS '17', " + Environment.NewLine +
                    "IFNULL(odet.col4, '0') AS '18', IFNULL(odet.theitemid, '') AS '19', IFNULL(odet.detid, '') AS '20',IFNULL(odet.spcol7, '') AS '21',IFNULL(odet.spcol8, '') AS '22', " + Environment.NewLine +
                    "IFNULL(odet.spcol9, '') AS '23',IFNULL(odet.col2, '0') AS '24',0 AS '25','Invoice_B' AS 'moneytype','' AS '27','' AS '28','' AS '29', '' AS '30','' AS '31', " + Environment.NewLine +
                    "IFNULL(odet.col1, '0') AS '32',IFNULL(odet.col3, '0') AS '33',o.orderid AS 'MoneyId', 0 AS '35', 0 AS '36', 0 AS '37',0 AS '38', '' AS '39', " + Environment.NewLine +
                    "IFNULL(odet.spcol7, 'IEU█x') AS '40',IFNULL(odet.spcol9, '') AS '41', " + Environment.NewLine +
                    "IFNULL(odet.col1, '') AS '42',IFNULL(odet.col2, '') AS '43',IFNULL(odet.col3, '') AS '44', IFNULL(odet.col5, '') AS '45', IFNULL(odet.spcol8, '') AS '46', " + Environment.NewLine +
                    "'1' AS ddd,'' AS '48',odet.size,odet.color,odet.tsize,odet.tqnts,'' AS '53','' AS '54',o.orderid AS TYPECNTR,'' AS MoneyDetString,0 AS currid,'' AS currstring,1 AS currval,'' AS 'OtherAccStr' FROM orders AS o LEFT JOIN ordersdet AS odet ON odet.theorderId = o.orderId " + Environment.NewLine +
                    "LEFT JOIN items AS it ON it.ItemId = odet.theItemId " + Environment.NewLine +
                    "WHERE o.theAccountId = @AccountID " + Environment.NewLine +
                    "AND DATE(o.orderDate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) " + Environment.NewLine;

            }

            // Amounts are converted by dividing by the money's own rate when its currency is
            // CurrId, and by @CurrVal otherwise. Example: 375 at rate 3.75 gives 100. GROUP BY
            // yields one row per money entry, item, invoice line and check. Filters keep only the
            // first invoice line for payment-type details (dofaaAcc, dofaaBox, C and linked
            // MoneyIn/MoneyOut), so payments are not repeated for every line. The ORDER BY keeps
            // each invoice's rows contiguous and sorted by detail type and line id, which the
            // detail-mode logic depends on. Column 25 is the line price divided by one plus the
            // invoice's C-type charge ratio.
            MySQLClass.cmd1.CommandText = $" SELECT CONCAT(IF(m.MoneyString LIKE '{Functions.getLangStr("MoneyIn", "")}' || m.MoneyString LIKE '{Functions.getLangStr("MoneyOut", "")}',CONCAT(m.MoneyString,' {Functions.getLangStr("Number", langid)} ',m.TYPECNTR,' '),m.MoneyString),IF(d.MoneyDetString = '','',CONCAT(' - ' , d.MoneyDetString))" +
                                        $"{(Show_AccStr ? ",IF(ISNULL(md.accountstring), '', CONCAT(IF(m.MoneyString LIKE 'سند قبض',' من ',' إلى '),md.accountstring))" : "")}" +
                                        $",IF(m.currid != @CurrId, CONCAT(' - ' , curr.currstring , ' (' , m.currval,')'),'')) AS Rs1,  m.MoneyNotes2,DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') AS 'MoneyDate'," +
                                        $"SUM(IF(m.Currid=@CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal))," +
                                        $"SUM(IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal)), " + Environment.NewLine +

                                        $" IFNULL(CONCAT(IF(m.moneytype = 'MoneyIn', 'قبض شيك ', IF(m.moneytype = 'MoneyOut'," +
                                        "IF(d.moneydettype = 'ChecksP', ' صرف مجيّر ', 'صرف صادر '), 'نقل شيك ')),c.Returned, IF(c.ChId != '', '#(', ''), c.ChId, " +
                                        $"IF(c.ChId != '', ') ', ''), ' تــ. ', DATE(c.CheckDate), IF(d.MoneyDetString = '' OR m.moneytype != 'MoneyChckB', '', CONCAT(' - (', d.MoneyDetString,')'))), '') AS RS2,  " +
                                        $"SUM(IF(m.Currid = @CurrId,IFNULL(c.CheckValue,0)/m.currval,IFNULL(c.CheckValue,0)/@CurrVal))," +
                                        "IFNULL(d.Checks,0),IFNULL(it.ItemString,''), " + Environment.NewLine +

                                        $" IF(m.Currid=@CurrId,IFNULL(id.Price,0)/m.currval ,IFNULL(id.Price,0)/@CurrVal) AS '9',IFNULL(id.Quantity,0) AS '10'," +
                                        $"IFNULL(d.theInvoiceId,0) AS '11',IFNULL(IF(m.Currid=@CurrId,i.totvalue/m.currval,i.totvalue/@CurrVal),0) AS '12'," + Environment.NewLine +
                                        $" IFNULL(i.invoicetype,'') AS '13',IFNULL(d.MoneyDetType,'0') AS 'MoneyDetType', " +
                                        $"{(SystemOptions.GetVal("Invoice-Note-Account-Money").Equals("Y") ? " IFNULL(i.InvoiceNote,'') " : "''")}" +
                                        $" AS '15',IFNULL(it.ItemType,'') AS '16',IFNULL(id.Col5,'') AS '17',IFNULL(id.col4,'0') AS '18', IFNULL(id.theitemid,'') AS '19'," +
                                        $" IFNULL(id.detid,'') AS '20',IFNULL(id.spcol7,'') AS '21',IFNULL(id.spcol8,'') AS '22',IFNULL(id.spcol9,'') AS '23',IFNULL(id.col2,'0') AS '24', " + Environment.NewLine +

                                        " IFNULL(id.Price/(1+(SELECT moneypos FROM moneydet WHERE moneydettype = 'C' AND theinvoiceid = invoiceid AND moneypos != 0 LIMIT 1)/totvalue),0) AS 'InvCostIdx25'," +
                                        $"m.moneytype as 'moneytype',IFNULL(mnew.itemstring,'') AS '27',IFNULL(mnew.itemserial,'') AS '28',IFNULL(mnew.status,'') AS '29', " + Environment.NewLine +
                                        $" IFNULL(cnew.resourcestring,'') AS '30',IFNULL(cnew.status,'') AS '31',IFNULL(id.col1,'0') AS '32',IFNULL(id.col3,'0') AS '33',IFNULL(m.moneyid,0) as 'MoneyId', " + Environment.NewLine +

                                        $" IF(id.spcol8 = 'a_Gold' AND (i.invoicetype = 'Sell' || i.invoicetype = 'ReturnBuy'),(SELECT SUM(idett.quantity*idett.col1) FROM invoicesdet AS idett WHERE idett.theinvoiceid = i.invoiceid AND idett.spcol7 = '1'),0) AS n35, " + Environment.NewLine +
                                        $" IF(id.spcol8 = 'a_Gold' AND (i.invoicetype = 'Buy' || i.invoicetype = 'ReturnSell'),(SELECT SUM(idett.quantity*idett.col1) FROM invoicesdet AS idett WHERE idett.theinvoiceid = i.invoiceid AND idett.spcol7 = '1'),0) AS n36, " + Environment.NewLine +
                                        $" IFNULL(DiscountValue,'0') AS '37',IF(i.taxid != 0,(SELECT CONCAT(tx.taxvalue,',',tx.taxtype) FROM taxes AS tx WHERE tx.taxid = i.taxid),0) AS '38', " + Environment.NewLine +
                                        $"{(Vars.JALMETRO2024 ? " IFNULL(ieq.itemunit,'') " : " IF(id.spcol7 LIKE 'IEU%',IFNULL((SELECT itemunit FROM itemunitequivalent AS ieq WHERE ieq.id = id.spcol8 LIMIT 1),''),'') ")} AS '39'," +
                                                         $"  IFNULL({(Vars.JALMETRO2024 ? "ABS(ieq.quantity)" : "id.spcol7")},'IEU█x') AS '40',IFNULL({(Vars.JALMETRO2024 ?  "ABS(id.quantity/ieq.quantity)" : "id.spcol9")},'') AS '41', " + Environment.NewLine +
                                        $" IFNULL(id.col1,'') AS '42',IFNULL(id.col2,'') AS '43',IFNULL(id.col3,'') AS '44', IFNULL(id.col5,'') AS '45', " +
                                        $"IFNULL(id.spcol8,'') AS '46','0' AS ddd,  " + Environment.NewLine +
                                        $" IF(m.moneytype = 'CarLesson' AND d.MoneyDettype LIKE 'Student%',GROUP_CONCAT(d.MoneyDetString SEPARATOR ' - '),'') AS '48', " + Environment.NewLine +
                                        $" IFNULL(id.size,'') AS 'size',IFNULL(id.color,'') AS 'color',IFNULL(id.tsize,'') AS 'tsize',IFNULL(id.tqnts,'') AS 'tqnts',IFNULL(id.Col6,'') AS '53'," +
                                        $"IFNULL(i.manualid,'') AS '54',m.TYPECNTR,d.MoneyDetString,m.currid,curr.currstring,m.currval, " + Environment.NewLine +
                                        $" {(Show_AccStr ? "IFNULL(md.accountstring,'')" : " '' ")} AS 'OtherAccStr' " + Environment.NewLine +

                                        " FROM moneydet AS d LEFT JOIN checksdet AS c ON d.Checks = c.MoneyId " + Environment.NewLine +
                                        " JOIN money AS m ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                                        " JOIN currency AS curr ON curr.currid = m.currid " + Environment.NewLine +
                                        " LEFT JOIN invoices AS i ON i.InvoiceId=d.theInvoiceId " + Environment.NewLine +
                                        " LEFT JOIN invoicesdet AS id ON id.theInvoiceId=i.InvoiceId " + Environment.NewLine +
                                        " LEFT JOIN items AS it ON it.ItemId=id.theItemId " + Environment.NewLine +
                                        $" LEFT JOIN maintenancenew AS mnew ON mnew.moneyid = m.moneyid " + Environment.NewLine +
                                        $" LEFT JOIN maintenancecar AS cnew ON cnew.moneyid = m.moneyid " + Environment.NewLine +
                                        (!Show_AccStr ? "" : " LEFT JOIN (SELECT moneydet.moneyid,accountstring FROM moneydet LEFT JOIN money ON money.moneyid = moneydet.moneyid " +
                                        " LEFT JOIN accounts ON accounts.accountid = moneydet.theaccountid WHERE moneydettype = 'Cash' AND((moneyneg != 0 AND money.moneytype = 'MoneyIn') OR(moneypos != 0 AND money.moneytype = 'MoneyOut') )) AS md ON md.moneyid = m.moneyid ") +
                                        $"{(Vars.JALMETRO2024 ? " LEFT JOIN itemunitequivalent AS ieq ON ieq.id = id.UnitId " : "")}" +
                                        $" WHERE d.theAccountId = @AccountID " + Environment.NewLine +
                                        $" AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine +
                                        $" AND IF(m.moneytype != 'Maint' AND m.moneytype != 'ByHand',( d.MoneyPos != 0 OR d.MoneyNeg != 0 OR d.theinvoiceid != 0), TRUE) AND IFNULL(it.ItemType,'') != 'b_al' " + Environment.NewLine +
                                        $"{(Vars.Invoice_Zero || Users.AllUserString("DefDiscountInBox").Contains(AccountID) ? " " : " AND (d.moneydettype = 'dofaaAcc' OR m.moneytype NOT LIKE 'Invoice_%' OR IFNULL(i.totvalue,-5) != 0) ")}" + Environment.NewLine +
                                        $"{(AccountID.Equals(Stores.StoresAccount(UserParameter.CurrentUser.DefStore)) ? " AND if(IFNULL(moneydettype,'') = 'C' , d.moneypos = 0,true) " : " ")}" +
                                        $"{(JustForThisCurr ? " AND m.currid = @CurrId " : " ")}" + Environment.NewLine +
                                        $"{(JustHolla ? " AND i.invoiceid != '0' " : " ")}" + Environment.NewLine +
                                        " AND m.moneytype != 'Invoice_ST' " + Environment.NewLine +
                                        $"{(string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ")}" + Environment.NewLine +
                                        $" AND IF(moneydettype = '{"dofaaAcc"}' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                                        $" AND IF(moneydettype = '{"dofaaBox"}' AND NOT ISNULL(id.detid),id.detid =1,TRUE) " + Environment.NewLine +
                                        $" AND IF(moneydettype = '{"C"}' AND NOT ISNULL(id.detid),id.detid =1,TRUE)  " +
                                        $"{(Vars.Invoice_Zero ? "" : " AND (d.moneydettype = 'dofaaAcc' OR IFNULL(i.totvalue,'-1') != 0) ")}" + Environment.NewLine +
                                        $"{(GlobalVars.FIFO24 ? "" : " AND IF(moneydettype LIKE '2%' AND NOT ISNULL(id.detid),IF(m.moneytype LIKE 'Invoice_B%' || m.moneytype LIKE 'Invoice_RS%',d.detid = 2,d.detid = 4),TRUE) ")}" +
                                        $" AND IF((m.moneytype = 'MoneyIn' OR m.moneytype = 'MoneyOut') AND d.theinvoiceid != 0,id.detid = 1,TRUE) " + Environment.NewLine +  // بند الفاتورة لو فيها
                                        $" GROUP BY m.moneyid,d.theaccountid,id.theitemid,id.detid,c.checkid,IF(m.moneytype = 'ByHand' OR m.moneytype LIKE 'Money%' OR d.moneydettype LIKE 'dofaa%',d.detid,TRUE) " + Environment.NewLine +
                                        $"{(JustHolla ? " HAVING ( n35 != 0 OR n36 != 0) " : " ")}" + Environment.NewLine + 
                                        $"{(string.IsNullOrWhiteSpace(SrchStr) ? "" : (JustHolla ? " AND " : " HAVING ") + " Rs1 LIKE CONCAT('%', @SrchStr, '%') ")}" + Environment.NewLine +
                                        (string.IsNullOrWhiteSpace(accLessonNote) ? "" : accLessonNote) +
                                        $" ORDER BY {(!string.IsNullOrWhiteSpace(accLessonNote) ? " ddd ASC," : " ")} {(SpecOrderBy ? " moneytype ASC," : " ")} " +
                                        // After a UNION the ORDER BY may name only result columns, not m. or id.
                                        (string.IsNullOrWhiteSpace(accLessonNote) ? "CAST( m.MoneyDate AS DATETIME) ASC,m.MoneyId ASC,MoneyDetType ASC" + (AccountHas_ShoesItems ? ",id.detid" : ",id.detid") : "CAST(MoneyDate AS DATETIME) ASC,MoneyId ASC,MoneyDetType ASC,`20` + 0") + ";" + Environment.NewLine;

            // The command object is shared through MySQLClass, so parameters left from an earlier
            // query are cleared before binding.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrId", CurrId);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrVal", CurrVal);
            // @PrjId and @SrchStr are bound under the same blank checks that put them into the
            // query text, so the text and the parameters stay in step.
            if (!string.IsNullOrWhiteSpace(PrjId))
                MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
            if (!string.IsNullOrWhiteSpace(SrchStr))
                MySQLClass.cmd1.Parameters.AddWithValue("@SrchStr", SrchStr);

            // The reader is closed in the finally block below, including when an exception leaves
            // the loop.
            var cmd = MySQLClass.cmd1.ExecuteReader();
            try
            {
            // Read is called at the bottom of the loop and before each early continue. The one
            // exception is the shoes look-ahead, which continues on a row it has already read so
            // that row is processed next.
            bool hasRow = cmd.Read();
            while (hasRow)
            {
                RS1 = "";
                tempRs1 = "";

                // Column indexes below follow the SELECT list order. Adding or moving a column in
                // either query shifts every later index.
                DateTime invdate = cmd.GetDateTime(2);
                string MoneyDate = invdate.ToString(HelperVars.DateOnlyFormat);
                double sumPos = cmd.GetDouble(3);
                double sumNeg = cmd.GetDouble(4);
                // Column 7 is the moneydet Checks link, and a nonzero value sends the row to the
                // check branch further down unless detail mode is on.
                long checkId = cmd.GetInt64(7);
                // Column 26 is the money type. The loop compares it by prefix ("Invoice",
                // "MoneyIn", "MoneyOut", "ByHand") and exactly against enum names.
                CurStr = cmd.GetValue<string>(26);
                moneyid = cmd.GetInt64(34);
                DetType = cmd.GetValue<string>(14);
                manualId = cmd.GetValue<string>(54);

                // Holds the line's extra columns for addThingsToNote and for the shoes grouping.
                // It is rebuilt for each row.
                OrdersDet theOrder = new OrdersDet();
                // If any read here throws, copying stops at that column. The fields not yet
                // assigned keep the previous row's values, and the exception is swallowed.
                try
                {
                    col1 = cmd.GetDouble(32);
                    col2 = cmd.GetDouble(24);
                    col3 = cmd.GetDouble(33);

                    // Gold weight sums (columns 35 and 36). They are nonzero only for a_Gold
                    // invoice lines, and the gold columns of header rows are filled only when one
                    // of them is nonzero.
                    amount = Math.Abs(cmd.GetValue<double>(35));
                    cost = Math.Abs(cmd.GetValue<double>(36));

                    theOrder.Col1 = col1;
                    theOrder.Col2 = col2;
                    theOrder.Col3 = col3;
                    theOrder.Col4 = cmd.GetDouble(18);
                    theOrder.Col5 = cmd.GetValue<string>(45);
                    theOrder.Col6 = cmd.GetValue<string>(53);
                    theOrder.SPCol7 = cmd.GetValue<string>(21);
                    theOrder.SPCol8 = cmd.GetValue<string>(22);
                    theOrder.SPCol9 = cmd.GetValue<string>(23);
                    theOrder.Size = cmd.GetValue<string>(cmd.GetOrdinal("size"));
                    theOrder.Color = cmd.GetValue<string>(cmd.GetOrdinal("color"));
                    theOrder.tSize = cmd.GetValue<string>(cmd.GetOrdinal("tsize"));
                    theOrder.tQnts = cmd.GetValue<string>(cmd.GetOrdinal("tqnts"));
                }
                catch
                {
                }

                // Per-row display values are reset here. EqStr and itemserial are not reset, so
                // they carry over until a serial or shoes branch sets them.
                Equ = 0;
                itemname = "";
                WznEq = 0;
                itemnameNote = "";
                EqStr = "";
                itemid = cmd.GetValue<string>(19);
                itemat = "";
                itemserialLoc = "";

                // Any non-invoice row ends detail mode, so cash, check and maintenance rows always
                // go through the normal branches below.
                if (!CurStr.StartsWith("Invoice"))
                {
                    MarkZuon = false;
                }

                printserial = cmd.GetInt64(11);

                // In detail mode the row is checked against the open invoice. A row of the same
                // invoice is written here as a line or payment. A row of a new invoice only ends
                // detail mode and then drops through to the header code below within the same
                // iteration.
                if (MarkZuon)
                {
                    // تخطى الفواتير التي تم تهوينها
                    if (printserial != 0)
                    {
                        // A changed invoice id turns detail mode off. Because the later branches
                        // test MarkZuon again, the current row is then handled as the header of
                        // the next invoice.
                        if (lastinvocid != printserial)  // لم يتم جلب الحقول الجديدةوتهوينها فلابد من انتظار الخلية الاولي ثم التهوين
                        {
                            if (!ShowSalesTotal)
                            {
                                MarkZuon = false;
                            }
                            else
                            {
                                // A Sell invoice without detail lines is closed here, and a kind-2
                                // separator is added only if item lines were written for it.
                                MarkZuon = false;
                                ShowSalesTotal = false;

                                if (Found_InvoiceInSelect)
                                    dt.Rows.Add("", "", "", "", "", "2");
                            }
                        }
                        else
                        {
                            // حقول الفاتورة رقم 1 لازال يقرأها البرنامج 
                            if (InvoiceType.Equals("Sell") && !LastDetType.Equals(DetType) && !DetType.Equals(""))
                            {
                                // Sell rows whose detail type changes (for example from "1" to "C"
                                // or a dofaa type) are payments against the invoice. They are
                                // added to the running balance and shown as their own kind-2 row.
                                LastDetType = DetType;

                                SumInOut[0] += sumPos;
                                SumInOut[1] += sumNeg;

                                RS1 = cmd.GetValue<string>(0);
                                tempRs1 = cmd.GetValue<string>(1);

                                if (!tempRs1.Trim().Equals(""))
                                {
                                    RS1 = RS1 + " - " + tempRs1;
                                }

                                if (!cmd.GetValue<string>(15).Equals(""))
                                {
                                    RS1 = RS1 + " - " + cmd.GetValue<string>(15);
                                }
                                // Non-numeric detail types are payment kinds. "C" gets the
                                // ByHandOut label and any other non-numeric type gets the Dof3a
                                // label.
                                if (!int.TryParse(DetType, out _))
                                {
                                    if (DetType.Equals("C"))
                                    {
                                        RS1 = RS1 + " - (" + Functions.getLangStr("ByHandOut", langid) + ")";
                                    }
                                    else
                                    {
                                        RS1 = RS1 + " - (" + Functions.getLangStr("Dof3a", langid) + ")";
                                    }
                                }

                                // Gold columns show "-" when both weight sums are zero. Otherwise
                                // they show amount, cost and the running gold difference, slot 2
                                // minus slot 3.
                                if (amount == 0 && cost == 0)
                                {
                                    dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"),
                                        TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "-", "-", "-", "", moneyid);
                                }
                                else
                                {
                                    dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"),
                                        TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", amount.ToString("0.00"), cost.ToString("0.00"), TotalFormat(SumInOut[2] - SumInOut[3], "0.0"), "", moneyid);
                                }
                            }

                            // فاتورة شراء سابقة فيتم اضافة حقولها وتهوينها
                            if (InvoiceType.Equals("Buy") && !LastDetType.Equals(DetType) && lastinvocid == printserial)
                            {
                                // For a Buy invoice, a non-numeric detail type is a payment row
                                // like the Sell case. A numeric one turns detail mode off, so the
                                // same row is re-handled as a fresh invoice entry below.
                                if (!int.TryParse(DetType, out _))
                                {
                                    // رأس الفاتورة موجود 
                                    LastDetType = DetType;

                                    SumInOut[0] += sumPos;
                                    SumInOut[1] += sumNeg;

                                    RS1 = cmd.GetValue<string>(0);
                                    tempRs1 = cmd.GetValue<string>(1);

                                    // اعداد محتوى الخلية الاولي الخاصة بشراء
                                    if (!tempRs1.Trim().Equals(""))
                                    {
                                        RS1 = RS1 + " - " + tempRs1;
                                    }

                                    if (!cmd.GetValue<string>(15).Equals(""))
                                    {
                                        RS1 = RS1 + " - " + cmd.GetValue<string>(15);
                                    }

                                    if (DetType.Equals("C"))
                                    {
                                        RS1 = RS1 + " - (" + Functions.getLangStr("ByHandOut", langid) + ")";
                                    }
                                    else
                                    {
                                        RS1 = RS1 + " - (" + Functions.getLangStr("Dof3a", langid) + ")";
                                    }

                                    dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.0"),
                                        "2", "", "", "", "", "", "", "", "", moneyid);

                                }
                                else
                                {
                                    MarkZuon = false;
                                }
                            }
                            else if (!InvoiceType.Equals("Sell") || DetType.Equals("1"))
                            {
                                // فواتير بيوع
                                if (!Found_InvoiceInSelect)
                                {
                                    // Marks the start of item lines with a single kind-4 row. This
                                    // happens only when the header did not already set the flag,
                                    // which is the case after a Sell without details.
                                    Found_InvoiceInSelect = true;
                                    dt.Rows.Add("", "", "", "", "", "4");
                                }

                                itemname = cmd.GetValue<string>(8);
                                
                                // Replaces itemname with the translated name from hashTable when
                                // one is found for itemid.
                                getItemStringLang(hashTable, itemid, ref itemname);

                                WznEq = cmd.GetDouble(9);

                                // For non-Sell invoices the column 25 price (the line price with
                                // the C-type charge ratio removed) replaces the plain price
                                // whenever it is nonzero.
                                double GetIpris = cmd.GetDouble(25);
                                if (!InvoiceType.Equals("Sell") && GetIpris != 0)
                                {
                                    WznEq = GetIpris;
                                }

                                // Quantity is taken as an absolute value, so lines with negative
                                // quantities still add positively to the invoice's quantity sum.
                                Equ = Math.Abs(cmd.GetDouble(10));

                                salesEq = salesEq + Equ;
                                itemat = cmd.GetValue<string>(16);

                                // salesEq and salesTotal are updated here from the raw price times
                                // quantity, before the unit and item-type adjustments below. The
                                // closing total row therefore uses these raw values. Example:
                                // price 12.5, quantity -4 → Equ 4, Weznsales 50.
                                double Weznsales = WznEq * Equ;

                                salesTotal = salesTotal + Weznsales;

                                // The result travels as the sixteenth value of item rows, using
                                // the unit from column 39 and the price as it stands before unit
                                // scaling.
                                bool itemLimited = isLimited(ShowItemEq, itemid, cmd.GetValue<string>(39), WznEq);

                                if (Show_TheItemUnit)
                                {
                                    // TryParse sets Equ to 0 when column 41 is not a number.
                                    double.TryParse(cmd.GetValue<string>(41), out Equ);

                                    // Column 40 holds the unit factor. Under JALMETRO2024 it is a
                                    // plain number. Otherwise it is the text after the first
                                    // HelperVars.SEP. A value with no separator falls back to
                                    // factor 1, and the item and invoice are listed for the error
                                    // message shown after the loop.
                                    string hry = cmd.GetValue<string>(40);
                                    if (Vars.JALMETRO2024)
                                    {
                                        double.TryParse(hry, out TypeUnit);
                                    }
                                    else if (!hry.Contains(HelperVars.SEP))
                                    {
                                        TypeUnit = 1;
                                        BorrowedMoneyString = BorrowedMoneyString + itemname + " inv " + printserial + Environment.NewLine;
                                    }
                                    else
                                    {
                                        double.TryParse(hry.Split(new[] { HelperVars.SEP }, StringSplitOptions.None)[1], out TypeUnit);
                                    }

                                    // Converts the base-unit price to the shown unit's price.
                                    // Example: price 2.5 with factor 12 → 30. A factor that fails
                                    // to parse becomes 0, which makes the price 0.
                                    WznEq = Math.Round(WznEq * TypeUnit, 2);
                                }

                                itemnameNote = addThingsToNote(langid, itemat, theOrder, cmd.GetValue<string>(39));

                                // For a_withUnit items with unit factor "1", quantity and value
                                // are divided by col2 (column 24).
                                if (itemat.Equals("a_withUnit"))
                                {
                                    //تكلفة المنتجات التي لها وحدة
                                    string unitFactor = cmd.GetValue<string>(40);
                                    if (unitFactor.Equals("1"))
                                    {
                                        Equ = Equ / col2;
                                        Weznsales = Weznsales / col2;
                                    }
                                }

                                // Gas gathering lines take their quantity from column 40 and
                                // recompute the value from it.
                                if (itemat.Equals("a_GatheringGaz"))
                                {
                                    double.TryParse(cmd.GetValue<string>(40), out Equ);                                        
                                    Weznsales = Equ * WznEq;
                                }

                                // Lines whose Col5 is "*" produce no row. The next row is read
                                // before continuing, because the loop bottom is skipped.
                                if (cmd.GetValue<string>(45).Equals("*"))
                                {
                                    hasRow = cmd.Read();
                                    continue;
                                }

                                if (itemat.Equals("a_storeArea")) // حساب المسطح
                                {
                                    double temp1 = Math.Round((Equ / double.Parse(cmd.GetValue<string>(42)) / double.Parse(cmd.GetValue<string>(43))), 2);
                                }
                                else if (itemat.Equals("a_storeVol")) //حساب الحجم
                                {
                                    double temp2 = Math.Round((Equ / double.Parse(cmd.GetValue<string>(42)) / double.Parse(cmd.GetValue<string>(43)) / double.Parse(cmd.GetValue<string>(44))), 2);
                                }
                                else if (itemat.StartsWith("a_VegetableMarket"))
                                {
                                    // Vegetable-market lines use col4 (column 18) as the line
                                    // value. double.Parse throws if that text is not a number.
                                    Weznsales = double.Parse(cmd.GetValue<string>(18));
                                }
                                else if (itemat.StartsWith("a_SerialNumber"))// حساب عدادات الكهرباء والمياه
                                {
                                    itemserial = cmd.GetValue<string>(19);
                                    itemserialLoc = cmd.GetValue<string>(20);

                                    // Builds the same "invoice|detail|item" key used by
                                    // serialsBtDates. Example: invoice 57, detail 3, item 120 →
                                    // "57|3|120". A found entry replaces the line note.
                                    itemserial = printserial + "|" + itemserialLoc + "|" + itemserial;

                                    if (serialsBtDates.ContainsKey(itemserial))
                                    {
                                        itemnameNote = serialsBtDates[itemserial];
                                    }

                                    // A comma means a from/to serial range. The range moves to
                                    // EqStr, which is shown in column 7 with the "s" marker, and
                                    // the note is cleared so the range is not shown twice.
                                    if (itemnameNote.Contains(",")) //  مسلسل من و إلى
                                    {
                                        EqStr = itemnameNote;
                                        itemnameNote = ""; //  حتي لا يتكرر المسلسل 
                                    }
                                }
                                else if (itemat.StartsWith("a_Shoes")) //حساب الاحذية
                                {
                                    // Rows of the same shoe set are recognised by equal column 0
                                    // text and an equal signature built from col4, color, tsize
                                    // and tqnts.
                                    string itemat_cola5 = cmd.GetValue<string>(18) + theOrder.Color + theOrder.tSize + theOrder.tQnts;
                                    string tempName = cmd.GetValue<string>(0);

                                    if (theOrder.Color.Contains(Functions.getLangStr("ShoesSet", "")))
                                    {
                                        string itemSize = theOrder.Size;

                                        // Starts the size breakdown with this row's
                                        // "quantity-size" pair. Example: 2 of size 40 then 3 of
                                        // size 41 give Equ 5 and EqStr "2-40      3-41      ".
                                        EqStr = Math.Abs(cmd.GetDouble(10)) + "-" + itemSize + "      ";

                                        bool sizesAdded = false;
                                        bool rowPending = false;

                                        // Reads ahead on the shared reader and merges consecutive
                                        // matching rows. The first row that does not match is left
                                        // current.
                                        while (cmd.Read())
                                        {
                                            if (cmd.GetValue<string>(0) == tempName && itemat_cola5.Equals(cmd.GetValue<string>(18) + cmd.GetValue<string>(cmd.GetOrdinal("color")) + cmd.GetValue<string>(cmd.GetOrdinal("tsize")) + cmd.GetValue<string>(cmd.GetOrdinal("tqnts"))))
                                            {
                                                itemSize = cmd.GetValue<string>(cmd.GetOrdinal("size"));

                                                Equ = Equ + Math.Abs(cmd.GetDouble(10));
                                                EqStr = EqStr + Math.Abs(cmd.GetDouble(10)) + "-" + itemSize + "      ";
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(itemname))
                                                {
                                                    sizesAdded = true;

                                                    dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"), (Equ * WznEq).ToString("0.00") + "   ", itemnameNote, "1", "s", EqStr, "", "", "", "", "", "", moneyid, itemLimited);
                                                }

                                                // The row that ended the set has already been read.
                                                // Detail mode stays on, and rowPending makes the
                                                // outer loop process that row next without calling
                                                // Read.
                                                MarkZuon = true;
                                                rowPending = true;
                                                break;
                                            }
                                        }

                                        // Skips the rest of the iteration, including the
                                        // lastinvocid update and the Read at the bottom, because
                                        // the next row is already current.
                                        if (rowPending)
                                        {
                                            continue;
                                        }

                                        if (!sizesAdded)
                                        {
                                            if (!string.IsNullOrWhiteSpace(itemname))
                                            {
                                                dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"), (Equ * WznEq).ToString("0.00") + "   ", itemnameNote, "1", "s", EqStr, "", "", "", "", "", "", moneyid, itemLimited);
                                            }
                                        }
                                        // Reached only when the reader ran out during the
                                        // look-ahead. The combined row has been written, and break
                                        // leaves the main loop because no row is left.
                                        break;
                                    }
                                }
                                // Rows are written only when the item name is not blank. The "s"
                                // marker in column 6 is set when EqStr has text.
                                if (!string.IsNullOrWhiteSpace(itemname))
                                {
                                    // The a_storeArea_Note check uses Contains, so it comes before
                                    // the general a_Gold and default cases.
                                    if (itemat.Contains("a_storeArea_Note"))
                                    {
                                        // حساب المسطح المعقد جدا
                                        dt.Rows.Add(itemname, cmd.GetDouble(33).ToString("0.00"),
                                            WznEq.ToString("0.00"),
                                            Weznsales.ToString("0.00") + "   ", itemnameNote, "6", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, cmd.GetValue<string>(32),
                                            cmd.GetValue<string>(24),
                                            "",
                                            "",
                                            "",
                                            "",
                                            moneyid,
                                            itemLimited);

                                        // Walks back to the nearest kind-3 header of this invoice
                                        // and changes it to kind 5. The walk stops at a row with
                                        // an empty first column, such as a separator, so earlier
                                        // invoices are not touched.
                                        for (int i = dt.Rows.Count - 1; i >= 0; i--)
                                        {
                                            if (dt.Rows[i][0].ToString() == "")
                                            {
                                                break;
                                            }
                                            else if (dt.Rows[i][5].ToString() == "3")
                                            {

                                                dt.Rows[i][5] = "5";

                                                break;
                                            }
                                        }
                                    }
                                    else if (itemat.Contains("a_Gold"))
                                    {
                                        // حساب الذهب                                            

                                        if (cmd.GetValue<string>(21).Equals("2"))
                                        {

                                            // نقدا في سجل واحد
                                            dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"),
                                                Weznsales.ToString("0.00") + "   ", itemnameNote, "1", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "", "-", "-", "-", "", moneyid, itemLimited);
                                        }
                                        else if (cmd.GetValue<string>(21).Equals("1"))
                                        {
                                            // قطع في سجل واحد
                                            dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"),
                                                Weznsales.ToString("0.00") + "   ", itemnameNote, "1", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "", (Equ == 0 ? "-" : Equ.ToString("0.00")), (col1 == 0 ? "-" : col1.ToString("0.000")), (Equ * col1).ToString("0.000"), "", moneyid, itemLimited);
                                        }
                                        else
                                        {
                                            // قطع في سجلين مختلفين
                                            dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"),
                                                Weznsales.ToString("0.00") + "   ", itemnameNote, "1", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "", "-", (col1 == 0 ? "-" : col1.ToString("0.00")), "-", "", moneyid, itemLimited);
                                        }
                                    }
                                    else
                                    {
                                        // Default item row: name, quantity, unit price, line value
                                        // and note, with kind 1.
                                        dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"), Weznsales.ToString("0.00") + "   ", itemnameNote, "1", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "", "", "", "", "", moneyid, itemLimited);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A detail-mode row without an invoice id closes the invoice with a
                        // separator.
                        MarkZuon = false;
                        dt.Rows.Add("", "", "", "", "", "2");
                    }
                }

                // When the invoice id changes, pending payment entries whose key is at or below
                // the previous invoice id are written before this row. The -1 start value keeps
                // this from running on the first row.
                if (lastinvocid >= 0 && lastinvocid != printserial && DofaaBtDates.Count > 0)
                {
                    foreach (KeyValuePair<long, List<string[]>> dofaa in DofaaBtDates)
                    {
                        if (dofaa.Key <= lastinvocid && dofaa.Value.Count > 0)
                        {
                            dt.Rows.Add("", "", "", "", "", "2");

                            // Each entry updates the running balance and shows it, and uses the
                            // money id stored in the entry's fifth field.
                            dofaa.Value.ForEach(stt =>
                            {
                                SumInOut[0] += double.Parse(stt[2]);
                                SumInOut[1] += double.Parse(stt[3]);

                                dt.Rows.Add(stt[0], stt[1], stt[2], stt[3], TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", stt[4]);
                            });

                            // Emptying the list keeps it from being written again here or in the
                            // final pass after the loop, since both check Count > 0.
                            dofaa.Value.Clear();
                        }
                    }
                }

                // Check rows outside detail mode. Rows with no debit and no credit are skipped
                // entirely, with the next row read first.
                if (checkId != 0 && !MarkZuon)
                {
                    if (sumPos == 0 && sumNeg == 0)
                    {
                        hasRow = cmd.Read();
                        continue;
                    }

                    // A new entry closes any open invoice's total row first. lastinvocid is 0
                    // after non-invoice rows, so no total is written then.
                    if (ShowInvoiceNotes && lastinvocid > 0)
                    {
                        AddInvoiceTotalRow();
                    }

                    // A separator is added when the money id differs from tempmoneyid. Both
                    // trackers being zero (the previous row was a non-invoice row and no id is
                    // recorded yet) suppresses it.
                    if (tempmoneyid != 0 || lastinvocid != 0)
                    {
                        if (tempmoneyid != moneyid)
                            dt.Rows.Add("", "", "", "", "", "2");
                    }

                    // Column 6 is the converted check value and column 5 its description. The
                    // value goes to debit or credit depending on whether the money detail had a
                    // debit.
                    double tempmoneypos = cmd.GetDouble(6);
                    RS1 = cmd.GetValue<string>(5);

                    tempRs1 = cmd.GetValue<string>(1);

                    // MoneyChckB rows show their notes in brackets on the check line. Other check
                    // rows show notes once per money id, as a separate kind-2 row with "-"
                    // placeholders.
                    if (CurStr.Equals(Enums.MoneyType.MoneyChckB.ToString()) && !tempRs1.Trim().Equals(""))
                    {
                        RS1 = RS1 + " (" + tempRs1 + ")";
                    }
                    else if (!string.IsNullOrWhiteSpace(tempRs1))
                    {
                        if (tempmoneyid == 0 || tempmoneyid != moneyid)
                        {
                            tempmoneyid = moneyid;
                            dt.Rows.Add(tempRs1, "-", "-", "-", "-", "2", "-", "", "", "", "", "", "", "", moneyid);
                        }
                    }

                    // Example: a detail with debit 500 and a check of 200 adds 200 to slot 0 and
                    // shows it in the debit column.
                    if (sumPos != 0)
                    {
                        SumInOut[0] += tempmoneypos;
                        dt.Rows.Add(RS1, MoneyDate, tempmoneypos.ToString("0.00"), "0.0", TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", moneyid);
                    }
                    else
                    {
                        SumInOut[1] += tempmoneypos;
                        dt.Rows.Add(RS1, MoneyDate, "0.0", tempmoneypos.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", moneyid);
                    }
                }
                else if (!MarkZuon)
                {
                    // Invoice and receipt rows get a rebuilt label: the translated money type, the
                    // translated "Number" and TYPECNTR. Other types keep the query's Rs1 text.
                    if (CurStr.StartsWith("Invoice") || CurStr.StartsWith("MoneyIn") || CurStr.StartsWith("MoneyOut"))
                    {
                        RS1 = Functions.getLangStr(CurStr, langid) + " " + Functions.getLangStr("Number", langid) + " " + cmd.GetValue<string>("TYPECNTR");
                    }
                    else
                    {
                        RS1 = cmd.GetValue<string>(0);
                    }


                    // Receipts and payments also show the detail text, the other account (with
                    // From or To), and the currency name and rate when currid is above 1.
                    if (CurStr.StartsWith("MoneyIn") || CurStr.StartsWith("MoneyOut"))
                    {
                        RS1 = RS1 + " - " + cmd.GetString("MoneyDetString");
                        string acctemp_RS1 = cmd.GetString("OtherAccStr");
                        if (!string.IsNullOrWhiteSpace(acctemp_RS1))
                        {
                            if (CurStr.StartsWith("MoneyIn"))
                                RS1 = RS1 + " - " + Functions.getLangStr("From", "") + " " + acctemp_RS1;
                            else
                                RS1 = RS1 + " - " + Functions.getLangStr("To", "") + " " + acctemp_RS1;
                        }
                        if (cmd.GetValue<int>("currid") > 1)
                        {
                            RS1 += $" - {cmd.GetValue<string>("currstring")} ({cmd.GetValue<string>("currval")})";
                        }
                    }

                    tempRs1 = cmd.GetValue<string>(1);

                    // Student names from column 48 replace the label when present.
                    if (CurStr == "CarLesson" && cmd.GetValue<string>(48) != "")
                    {
                        // اسماء الطلاب من الحقل الاضافي
                        RS1 = cmd.GetValue<string>(48);
                    }

                    // Lesson rows add GetValueLesson's count to the running total and show it.
                    // Example: counts 2 then 3 show "(#2)" and then "(#5)". A parsing failure
                    // leaves the label unchanged.
                    if (RS1.Contains("درس عدد") && RS1.IndexOf("درس عدد") >= 0)
                    {

                        try
                        {
                            countlessons = countlessons + GetValueLesson(RS1);
                            RS1 += $" (#{countlessons})";
                        }
                        catch { }
                    }


                    // Notes are appended once per money id, tracked in MoneyIdExists1.
                    if (!tempRs1.Trim().Equals("") && !MoneyIdExists1.Contains(moneyid))
                    {
                        RS1 = RS1 + " - " + tempRs1;
                        MoneyIdExists1.Add(moneyid);
                    }

                    if (!manualId.Trim().Equals(""))
                    {
                        RS1 = RS1 + " - " + manualId;
                    }

                    // Non-invoice rows get invoice id 0. Because of this, lastinvocid becomes 0
                    // after them and the > 0 checks do not write a total row for them.
                    if (!CurStr.StartsWith("Invoice"))
                        printserial = 0;

                    // Invoice header: closes the previous invoice, collects this invoice's
                    // discount and tax, writes a separator and the header, and then handles the
                    // first line in the same way as detail mode.
                    if (printserial != 0)
                    {
                        // فاتورة بيوع
                        if (ShowInvoiceNotes && lastinvocid > 0)
                        {
                            AddInvoiceTotalRow();
                        }

                        if (!cmd.GetValue<string>(15).Equals(""))
                            RS1 = RS1 + " - " + cmd.GetValue<string>(15);

                        // discountStr and taxNote are read later by AddInvoiceTotalRow, so they
                        // must be set before this invoice's total row is written.
                        discountStr = cmd.GetValue<string>(37);
                        tempstr6 = cmd.GetValue<string>(38);
                        // Column 38 is "value,type". Types "0" and "2" pick the first of the two
                        // Arabic wordings and any other type picks the second. A value without a
                        // comma throws inside the try, and taxNote then keeps its previous text.
                        if (tempstr6 != "" && tempstr6 != "0")
                        {
                            try
                            {
                                string p1 = tempstr6.Split(',')[0];

                                string p2 = tempstr6.Split(',')[1];

                                taxNote = string.Format(Functions.getLangStr("Tax", langid) + " {0} {1}", p1, (p2 == "0" || p2 == "2") ? "شامل" : "غير شامل");
                            }
                            catch { }
                        }
                        else
                        {
                            taxNote = "";
                        }

                        InvoiceType = cmd.GetValue<string>(13);
                        dt.Rows.Add("", "", "", "", "", "2");

                        // Header amounts, including the gold sums, are added once here. Later
                        // lines of the same invoice add nothing unless they are payment rows.
                        SumInOut[0] += sumPos;
                        SumInOut[1] += sumNeg;
                        SumInOut[2] += amount;
                        SumInOut[3] += cost;

                        // LastDetType lets detail mode detect when the detail type changes from
                        // this row's type.
                        LastDetType = DetType;

                        // Non-Sell invoices, and Sell invoices whose first row is a type-1 line,
                        // are shown with items. Their header is kind 3 when an item name exists
                        // and kind 2 otherwise.
                        if (!InvoiceType.Equals("Sell") || DetType.Equals("1"))
                        {
                            Found_InvoiceInSelect = true;

                            itemname = cmd.GetValue<string>(8);
                            getItemStringLang(hashTable, itemid, ref itemname);
                            if (amount == 0 && cost == 0)
                            {
                                dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"),
                                TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), (string.IsNullOrWhiteSpace(itemname) ? "2" : "3"), "", "", "", "", "-", "-", "-", "", moneyid);
                            }
                            else
                            {
                                dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"),
                                TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), (string.IsNullOrWhiteSpace(itemname) ? "2" : "3"), "", "", "", "", amount.ToString("0.00"), cost.ToString("0.00"), TotalFormat(SumInOut[2] - SumInOut[3], "0.00"), "", moneyid);
                            }

                            // متغيرات البيع
                            WznEq = cmd.GetDouble(9);

                            // The price, quantity, unit and item-type steps below repeat the
                            // detail-mode steps, so the first line of the invoice is shown in the
                            // same way as the lines after it.
                            double GetIpris = cmd.GetDouble(25);
                            if (!InvoiceType.Equals("Sell") && GetIpris != 0)
                            {
                                WznEq = GetIpris;
                            }

                            Equ = Math.Abs(cmd.GetDouble(10));

                            salesEq = salesEq + Equ;
                            itemat = cmd.GetValue<string>(16);

                            double Weznsales = WznEq * Equ;

                            salesTotal = salesTotal + Weznsales;

                            bool itemLimited = isLimited(ShowItemEq, itemid, cmd.GetValue<string>(39), WznEq);


                            if (Show_TheItemUnit)
                            {
                                double.TryParse(cmd.GetValue<string>(41), out Equ);

                                string hry = cmd.GetValue<string>(40);
                                if (Vars.JALMETRO2024)
                                {
                                    double.TryParse(hry, out TypeUnit);
                                }
                                else if (!hry.Contains(HelperVars.SEP))
                                {
                                    TypeUnit = 1;
                                    BorrowedMoneyString = BorrowedMoneyString + itemname + " inv " + printserial + Environment.NewLine;
                                }
                                else
                                {
                                    double.TryParse(hry.Split(new[] { HelperVars.SEP }, StringSplitOptions.None)[1], out TypeUnit);
                                }

                                WznEq = Math.Round(WznEq * TypeUnit, 2);
                            }

                            itemnameNote = addThingsToNote(langid, itemat, theOrder, cmd.GetValue<string>(39));

                            if (itemat.Equals("a_withUnit"))
                            {
                                //تكلفة المنتجات التي لها وحدة
                                string unitFactor = cmd.GetValue<string>(40);
                                if (unitFactor.Equals("1"))
                                {
                                    Equ = Equ / col2;
                                    Weznsales = Weznsales / col2;
                                }
                            }

                            if (itemat.Equals("a_GatheringGaz"))
                            {
                                double.TryParse(cmd.GetValue<string>(40), out Equ);
                                Weznsales = Equ * WznEq;
                            }
                            else if (itemat.Equals("a_Gathering"))
                            {
                                // a_Gathering is handled only in this header path. Its quantity
                                // comes from the absolute value of col1.
                                Equ = Math.Abs(col1);
                                Weznsales = Equ * WznEq;
                            }

                            // A "*" first line is hidden, but detail mode still starts and
                            // lastinvocid is set by hand, because continue skips the update at the
                            // loop bottom.
                            if (cmd.GetValue<string>(45) != null && cmd.GetValue<string>(45).Equals("*"))
                            {
                                MarkZuon = true;
                                lastinvocid = printserial;
                                hasRow = cmd.Read();
                                continue;
                            }

                            if (itemat.Equals("a_storeArea")) // حساب المسطح
                            {
                                double temp1 = Math.Round(Equ / double.Parse(cmd.GetValue<string>(42)) / double.Parse(cmd.GetValue<string>(43)), 2);
                            }
                            else if (itemat.Equals("a_storeVol")) //حساب الحجم
                            {
                                double temp2 = Math.Round(Equ / double.Parse(cmd.GetValue<string>(42)) / double.Parse(cmd.GetValue<string>(43)) / double.Parse(cmd.GetValue<string>(44)), 2);
                            }
                            else if (itemat.Contains("a_VegetableMarket"))
                            {
                                Weznsales = double.Parse(cmd.GetValue<string>(18));
                            }
                            else if (itemat.StartsWith("a_SerialNumber"))// حساب عدادات الكهرباء والمياه
                            {

                                itemserial = cmd.GetValue<string>(19);
                                itemserialLoc = cmd.GetValue<string>(20);

                                itemserial = printserial + "|" + itemserialLoc + "|" + itemserial;

                                if (serialsBtDates.ContainsKey(itemserial))
                                {
                                    itemnameNote = serialsBtDates[itemserial];
                                }

                                if (itemnameNote.Contains(","))//  مسلسل من و إلى
                                {
                                    EqStr = itemnameNote;
                                    itemnameNote = "";//  حتي لا يتكرر المسلسل 
                                }
                            }
                            else if (itemat.StartsWith("a_Shoes"))//حساب الاحذية
                            {

                                // Same shoe-set grouping as in detail mode.
                                string itemat_cola5 = cmd.GetValue<string>(18) + theOrder.Color + theOrder.tSize + theOrder.tQnts;
                                string tempName = cmd.GetValue<string>(0);

                                if (theOrder.Color.Contains(Functions.getLangStr("ShoesSet", "")))
                                {
                                    string itemSize = theOrder.Size;

                                    EqStr = Math.Abs(cmd.GetDouble(10)) + "-" + itemSize + "      ";

                                    bool sizesAdded = false;
                                    bool rowPending = false;

                                    while (cmd.Read())
                                    {
                                        if (cmd.GetValue<string>(0) == tempName && itemat_cola5.Equals(cmd.GetValue<string>(18) + cmd.GetValue<string>(cmd.GetOrdinal("color")) + cmd.GetValue<string>(cmd.GetOrdinal("tsize")) + cmd.GetValue<string>(cmd.GetOrdinal("tqnts"))))
                                        {
                                            itemSize = cmd.GetValue<string>(cmd.GetOrdinal("size"));

                                            Equ = Equ + Math.Abs(cmd.GetDouble(10));
                                            EqStr = EqStr + Math.Abs(cmd.GetDouble(10)) + "-" + itemSize + "      ";
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrWhiteSpace(itemname))
                                            {
                                                sizesAdded = true;

                                                dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"), (Equ * WznEq).ToString("0.00") + "   ", itemnameNote, "1", "s", EqStr, "", "", "", "", "", "", moneyid, itemLimited);
                                            }

                                            MarkZuon = true;
                                            // Set here because continue skips the lastinvocid
                                            // assignment at the loop bottom, and the pending row
                                            // must be compared against this invoice.
                                            lastinvocid = printserial;
                                            rowPending = true;
                                            break;
                                        }
                                    }

                                    if (rowPending)
                                    {
                                        continue;
                                    }

                                    if (!sizesAdded)
                                    {
                                        if (!string.IsNullOrWhiteSpace(itemname))
                                        {
                                            dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"), (Equ * WznEq).ToString("0.00") + "   ", itemnameNote, "1", "s", EqStr, "", "", "", "", "", "", moneyid, itemLimited);
                                        }
                                    }

                                    // Reader exhausted during the look-ahead, so the main loop
                                    // ends after the combined row has been written.
                                    break;
                                }
                            }


                            // The header's own first line is written here, after the header row,
                            // with the same kinds as in detail mode.
                            if (!string.IsNullOrWhiteSpace(itemname))
                            {
                                if (itemat.Contains("a_storeArea_Note"))
                                {
                                    // حساب المسطح المعقد جدا
                                    dt.Rows.Add(itemname, cmd.GetDouble(33).ToString("0.00"), WznEq.ToString("0.00"), Weznsales.ToString("0.00") + "   ", itemnameNote, "6", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, cmd.GetValue<string>(32), cmd.GetValue<string>(24), "", "", "", "", moneyid, itemLimited);

                                    for (int i = dt.Rows.Count - 1; i >= 0; i--)
                                    {
                                        if (dt.Rows[i][0].ToString() == "")
                                        {
                                            break;
                                        }
                                        else if (dt.Rows[i][5].ToString() == "3")
                                        {

                                            dt.Rows[i][5] = "5";

                                            break;
                                        }

                                    }

                                }
                                else if (itemat.Contains("a_Gold"))
                                {
                                    // حساب الذهب                                            

                                    if (cmd.GetValue<string>(21).Equals("2"))
                                    {
                                        // نقدا في سجل واحد
                                        dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"),
                                            Weznsales.ToString("0.00") + "   ", itemnameNote, "1",
                                            (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "",
                                            "-", "-", "-",
                                            "", moneyid, itemLimited);
                                    }
                                    else if (cmd.GetValue<string>(21).Equals("1"))
                                    {
                                        // قطع في سجل واحد
                                        dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"),
                                            Weznsales.ToString("0.00") + "   ", itemnameNote, "1",
                                            (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "",
                                            (Equ == 0 ? "-" : Equ.ToString("0.00")),
                                            (col1 == 0 ? "-" : col1.ToString("0.000")),
                                            (Equ * col1).ToString("0.000"),
                                            "", moneyid, itemLimited);
                                    }
                                    else
                                    {
                                        // قطع في سجلين مختلفين
                                        dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"),
                                            Weznsales.ToString("0.00") + "   ", itemnameNote, "1",
                                            (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "",
                                            "-", (col1 == 0 ? "-" : col1.ToString("0.00")), "-",
                                            "", moneyid, itemLimited);
                                    }
                                }
                                else
                                {
                                    dt.Rows.Add(itemname, Equ.ToString("0.00"), WznEq.ToString("0.00"), Weznsales.ToString("0.00") + "   ", itemnameNote, "1", (string.IsNullOrWhiteSpace(EqStr) ? "" : "s"), EqStr, "", "", "", "", "", "", moneyid, itemLimited);
                                }
                            }

                            // Following rows with the same invoice id are now handled in detail
                            // mode.
                            MarkZuon = true;
                        }
                        else if (InvoiceType.Equals("Sell"))
                        {
                            // بيع بدون تفاصيل
                            Found_InvoiceInSelect = false;
                            if (amount == 0 && cost == 0)
                            {
                                dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"),
                               TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", moneyid);
                            }
                            else
                            {
                                dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"),
                               TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", amount.ToString("0.00"), cost.ToString("0.00"), TotalFormat(SumInOut[2] - SumInOut[3], "0.00"), "", moneyid);
                            }

                            MarkZuon = true;
                            ShowSalesTotal = true;
                        }
                    }
                    else
                    {
                        // Labels containing this phrase are cut so that they start at it.
                        if (RS1.Contains("عمولة شيك"))
                            RS1 = RS1.Substring(RS1.IndexOf("عمولة شيك"));

                        if (showGeo && allNotesDic != null && allNotesDic.ContainsKey(moneyid.ToString()))
                            RS1 += " - " + allNotesDic[moneyid.ToString()];

                        // The gold sums are added for non-invoice rows too. They hold whatever
                        // columns 35 and 36 gave for this row.
                        SumInOut[0] += sumPos;
                        SumInOut[1] += sumNeg;
                        SumInOut[2] += amount;
                        SumInOut[3] += cost;

                        // An open invoice is closed before this entry, in the same way as in the
                        // check branch.
                        if (ShowInvoiceNotes && lastinvocid > 0)
                        {
                            AddInvoiceTotalRow();
                        }

                        if (tempmoneyid != 0 || lastinvocid != 0)
                        {
                            if (tempmoneyid != moneyid)
                                dt.Rows.Add("", "", "", "", "", "2");
                        }

                        // Maintenance entries show the item, serial and status from columns 27 to
                        // 29, and car maintenance shows the car and status from columns 30 and 31.
                        // Each is followed by its own separator.
                        if (CurStr.Equals(Enums.MoneyType.Maint.ToString()))
                        {
                            dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "s", "اسم الصنف : " + cmd.GetValue<string>(27) + "             **              السيريال : " + cmd.GetValue<string>(28) + "             **              الحالة : " + cmd.GetValue<string>(29), "", "", "", "", "", "", moneyid);

                            dt.Rows.Add("", "", "", "", "", "2");
                        }
                        else if (CurStr.Equals(Enums.MoneyType.MaintCar.ToString()))
                        {
                            dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "s", "اسم السيارة : " + cmd.GetValue<string>(30) + "             **              الحالة : " + cmd.GetValue<string>(31), "", "", "", "", "", "", moneyid);

                            dt.Rows.Add("", "", "", "", "", "2");
                        }
                        else if (sumPos != 0 || sumNeg != 0 || CurStr.StartsWith("ByHand"))
                        {
                            // Zero rows are dropped except for ByHand entries, which are shown
                            // even when both sides are zero.
                            dt.Rows.Add(RS1, MoneyDate, sumPos.ToString("0.00"), sumNeg.ToString("0.00"), TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", moneyid);
                        }
                        // Recording the id lets the next row decide whether it needs a separator.
                        tempmoneyid = moneyid;
                    }
                }

                // Becomes 0 for non-invoice rows, because printserial was cleared for them.
                lastinvocid = printserial;

                hasRow = cmd.Read();
            }

            // Writes the total row of an invoice that was still open when the rows ran out.
            if (ShowInvoiceNotes && lastinvocid > 0)
            {
                AddInvoiceTotalRow();
            }

            // Payment entries never matched to a passed invoice are written last, each group after
            // a separator.
            if (DofaaBtDates.Count > 0)
            {
                foreach (List<string[]> tempDofaaBtDates in DofaaBtDates.Values)
                {
                    if (tempDofaaBtDates.Count == 0)
                        continue;

                    dt.Rows.Add("", "", "", "", "", "2");

                    tempDofaaBtDates.ForEach(stt =>
                    {
                        SumInOut[0] += double.Parse(stt[2]);
                        SumInOut[1] += double.Parse(stt[3]);

                        // Rows here use the money id of the last row read, not the id in the
                        // entry's fifth field.
                        dt.Rows.Add(stt[0], stt[1], stt[2], stt[3], TotalFormat(SumInOut[0] - SumInOut[1], "0.00"), "2", "", "", "", "", "", "", "", "", moneyid);
                    });
                }
            }

            }
            finally
            {
                // Closing the reader frees the shared connection for the next command.
                cmd.Close();
            }
            // Lists the items whose unit text had no separator and therefore fell back to factor
            // 1.
            if (!string.IsNullOrWhiteSpace(BorrowedMoneyString))
            {
                MessageBox.Show("Error " + Environment.NewLine + BorrowedMoneyString);
            }


            // The caller passes these values back in as the previous sums, so a following section
            // continues the same running balance and gold totals.
            return SumInOut;
        }
    }
}
