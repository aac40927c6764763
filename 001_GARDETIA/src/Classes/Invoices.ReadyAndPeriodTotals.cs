/*
 * Builds invoice and stock report data from MySQL through the single shared command
 * MySQLClass.cmd1. Each method replaces its text, clears and rebinds its parameters, then fills a
 * DataTable, reads one total, or appends rows to a DataTable the caller passes in. Buy invoices
 * with no line whose status differs from 'G' are listed or laid out for printing. Stock is valued
 * at a start and an end date from weighted-average or last buy prices, which are kept in session
 * temporary tables that are dropped before they are rebuilt. Invoice lines and sold quantities are
 * turned into report rows.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Linq;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
        /// <summary>
        /// Keeps only comma-separated entries that parse as a long after trimming spaces and single
        /// quotes, so "12, '7',x" becomes "12,7". When none is left, as for blank input, it returns
        /// NULL, so "IN (NULL)" matches no row.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            if (string.IsNullOrWhiteSpace(ids))
                return "NULL";

            // long.TryParse accepts a sign and surrounding whitespace, so "' 7'" trims to " 7" and
            // is kept as " 7". The kept entry is still a valid item inside the SQL IN list.
            var list = string.Join(",", ids.Split(',')
                .Select(s => s.Trim().Trim('\''))
                .Where(s => long.TryParse(s, out _)));
            return list == "" ? "NULL" : list;
        }

        /// <summary>
        /// Lists Buy invoices whose manual number equals type and that have no line with a status
        /// other than 'G'. There is one row per distinct combination of money statement, account
        /// and the other selected values. Each optional filter is added to the SQL only when its
        /// argument is not blank.
        /// </summary>
        public static DataTable allReadyInvoice(string type, string dfrom, string dto, string AccID = "", string ProjectId = "",string ItemId = "",string UserId= "")
        {
            // By default, the buy invoice's own date must fall in the range, and both ends are
            // inclusive.
            var BtwDateQsy = " AND DATE(invoicedate) BETWEEN DATE(@dfrom) AND DATE(@dto) ";
            var joinQsy = "";

            // A leading "X" switches the date rule. For example, "X5" matches manual number "5",
            // and the buy invoice's own date no longer matters.
            if (type.StartsWith("X"))
            {
                type = type.Substring(1);
                // In this mode, a buy invoice qualifies when some Sell invoice dated in the range
                // has a costsdet row whose relatedinvoiceid points to it. The != 0 test also drops
                // the NULLs that the LEFT JOIN yields for sell invoices without cost rows.
                joinQsy = " AND inv.invoiceid in (SELECT DISTINCT cd.relatedinvoiceid FROM invoices AS i LEFT JOIN costsdet AS cd ON cd.theinvoiceid = i.invoiceid  WHERE DATE(i.invoicedate) BETWEEN DATE(@dfrom) AND DATE(@dto) AND i.invoicetype = 'Sell' AND cd.relatedinvoiceid != 0)";
                BtwDateQsy = "";
            }

            // The RIGHT JOIN on invoices containing the item behaves like an inner join, because
            // its unmatched rows have a NULL invoicetype and fail the 'Buy' test. The NOT IN
            // subquery also lets through invoices that have no lines at all.
            MySQLClass.cmd1.CommandText = $"SELECT DISTINCT md.theinvoiceid AS 'Number',moneystring AS 'Statement',manualid AS 'ManualNumber',totvalue AS 'Value',invoicetype  AS 'Type', " +
                $" accountstring AS 'Account',DATE_FORMAT(invoicedate, '%Y-%m-%d') AS 'Date' " +
                $" FROM invoices AS inv " +
                $" JOIN moneydet AS md ON md.theinvoiceid = inv.invoiceid " +
                $" JOIN money AS m ON m.moneyid = md.moneyid " +
                $" JOIN accounts AS acc ON acc.accountid = inv.theaccountid " +
                (!string.IsNullOrWhiteSpace(ItemId) ? " RIGHT JOIN (SELECT DISTINCT theinvoiceid FROM invoicesdet WHERE theitemid = @ItemId) AS ChekcItems " +
                $" ON ChekcItems.theinvoiceid = inv.invoiceid" : "") +
                " WHERE inv.invoicetype = 'Buy' " +
                (!string.IsNullOrWhiteSpace(UserId) ? " AND m.moneyuserid = @UserId " : "")+
                $" AND inv.invoiceid NOT IN(SELECT theinvoiceid FROM invoicesdet " +
                $" WHERE STATUS != 'G') " +
                (!string.IsNullOrWhiteSpace(AccID) ? "  AND  inv.theaccountid = @AccID  " : "") +
                (!string.IsNullOrWhiteSpace(ProjectId) ? " AND  inv.theprojectid = @ProjectId " : "") + joinQsy +
                " AND inv.manualid = @type " +
                BtwDateQsy ;

            // All seven parameters are bound every time, but the SQL names only those whose
            // clauses were added above.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@dfrom", dfrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@dto", dto);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccID", AccID);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);
            MySQLClass.cmd1.Parameters.AddWithValue("@type", type);

            MySqlDataAdapter da2 = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds5 = new DataSet();
            da2.Fill(ds5);
            return ds5.Tables[0];
        }


        public static DataTable ReadyInvoiceForPrint(string type, string dfrom, string dto, string invSIds, bool SameDaybtw)
        {
            // C6 is the summed cost of the lines of the cost invoices tied to this buy invoice
            // through costsdet. A line counts as col1*price when col1 is nonzero, else
            // quantity*price, and the sum is truncated to two places. C5 is the account's
            // specialid read as a percentage, with NULL treated as 0. For Sum 200 and specialid 5,
            // C8 is 10.00 and C9 is 190.00. MySQL FORMAT inserts thousands separators.
            MySQLClass.cmd1.CommandText = "SELECT invdata.invoiceid AS 'C1'," +//ID
            "invdata.typecntr AS 'C2'," +
            "invdata.accountstring AS 'C3', " +
            "concat(DATE(invdata.invoicedate),' ') AS 'C4',"  +
            "(IFNULL(invdata.specialid, 0) + 0) AS 'C5'," +//خصم مكتسب
            "format(IFNULL(invcost.Sum,0),2) AS 'C6'  ,"  +//اجمالي التكلفة
            "CONCAT('عدد ',IFNULL(invcost.qnt,0),IF(IFNULL(invcost.wt,0) != 0,concat(' | ','وزن ', invcost.wt),' ') ) AS 'C7' ," +
            "format((IFNULL(invcost.Sum,0) * (IFNULL(invdata.specialid, 0) / 100)), 2) AS 'C8' ," +//مبلغ الخصم
            "format((IFNULL(invcost.Sum,0)- (IFNULL(invcost.Sum,0) * (IFNULL(invdata.specialid, 0) / 100))), 2) AS 'C9' ,"+//"صافي التكلفة"
            "'0' AS 'C10' , " +
            "'0' AS 'C11' , " +
            " ' ' as 'C12'," +
            "invdata.invoicenote AS 'C13' " +
            " FROM(SELECT invoiceid, moneystring, accountstring, specialid, invoicedate,Macc.typecntr,invoicenote " +
            " FROM invoices AS inv  JOIN" +
            " (SELECT Mdet.theinvoiceid, Mdet.moneystring, acc.accountstring, acc.specialid,Mdet.typecntr FROM " +
            " (SELECT theinvoiceid, moneystring, theaccountid ,typecntr FROM money  JOIN" +
            " (SELECT * FROM moneydet WHERE moneydettype = 1) AS det " +
            " ON money.moneyid = det.moneyid WHERE money.moneytype = 'Invoice_B' ) AS Mdet  JOIN accounts AS acc" +
            " ON acc.accountid = Mdet.theaccountid) AS MAcc" +
            " ON MAcc.theinvoiceid = inv.invoiceid" +

            " WHERE inv.invoiceid NOT IN(SELECT theinvoiceid FROM invoicesdet " +
            " WHERE STATUS != 'G' ) and inv.manualid = @type " +
            (!SameDaybtw ? " AND DATE(invoicedate) BETWEEN DATE(@dfrom) AND DATE(@dto)" : " ") +   // حسب التاريخ 
            " ) AS invdata LEFT JOIN " +
            "(SELECT relatedinvoiceid AS theinvoiceid,TRUNCATE(SUM(ABS(IF(invdet.Col1 =0,invdet.quantity*invdet.price,invdet.col1*invdet.price))),2) AS `Sum`  "+
            ",ROUND(SUM(invdet.quantity * -1),1) AS qnt, ROUND(SUM(invdet.col1),1)AS wt" +
            " FROM costsdet AS invcost" +
            " LEFT JOIN invoicesdet AS invdet ON invdet.theinvoiceid = invcost.theinvoiceid" +
            " WHERE relatedinvoiceid IN(SELECT DISTINCT theinvoiceid FROM invoicesdet WHERE STATUS = 'G')" +
            " GROUP BY relatedinvoiceid" +
            " ) AS invcost ON invdata.invoiceid = invcost.theinvoiceid where invdata.invoiceid in ("+ SafeIdList(invSIds) +");";

            // The query's IN list comes from SafeIdList, so blank or non-numeric invSIds yields IN
            // (NULL) and an empty table.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@type", type);
            MySQLClass.cmd1.Parameters.AddWithValue("@dfrom", dfrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@dto", dto);

            MySqlDataAdapter daInvoices = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dinvoices = new DataSet();
            daInvoices.Fill(dinvoices);
            return dinvoices.Tables[0];
        }

        /// <summary>
        /// Values every item except 'c_cont' items twice. Set 1 covers everything strictly before
        /// dfrom, and set 2 covers everything up to and including dto. Each set gives a quantity, a
        /// weighted-average buy cost and the last buy price. Items whose itemtype is NULL also drop
        /// out, because != is not true for NULL.
        /// </summary>
        public static DataTable CostByDate(string dfrom, string dto, double percent, string storeid, int DecPlaces = 2)
        {
            // The drops run first so that tables left in this session by an earlier call, or by
            // the period-total methods using fprc1, do not make CREATE fail.
            var drop = "DROP TEMPORARY TABLE IF EXISTS fqntXXX;"+ Environment.NewLine +
                        "DROP TEMPORARY TABLE IF EXISTS fcostXXX;"+ Environment.NewLine +
                        "DROP TEMPORARY TABLE  IF EXISTS fprcXXX;"+ Environment.NewLine;
            // The three template drops are expanded for suffixes 1 and 2, which gives six
            // statements.
            drop = drop.Replace("XXX","1") + drop.Replace("XXX", "2");
            
            // Items are the LEFT side, so an item without lines still gets a row. The store filter
            // applies only to quantities, and storeid "-1" means all stores.
            var qntQuery = "CREATE TEMPORARY TABLE fqntXXX AS (SELECT itemid,IFNULL(SUM(Quantity),0) AS qnt " + Environment.NewLine + 
                "FROM  items AS it LEFT JOIN invoicesdet AS idet ON idet.theitemid = it.itemid " + Environment.NewLine + 
                "LEFT JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine + 
                "WHERE " + (storeid == "-1" ? "" : " StoreId = @storeid AND ") + " IFNULL(DATE(i.invoicedate),'XDATE') <= DATE('XDATE') " + Environment.NewLine + 
                "GROUP BY itemid); " + Environment.NewLine + Environment.NewLine;

            // Buy and ReturnBuy lines are averaged by quantity. For example, 10 at 5 plus 30 at 7
            // gives 260/40 = 6.5. A zero total quantity divides to NULL, and the final query shows
            // that as 0.
            var costQuery = "CREATE TEMPORARY TABLE fcostXXX AS (SELECT theitemid, ROUND(SUM(quantity * price) / SUM(quantity) , 2) as cost " + Environment.NewLine +
                    "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid WHERE invoicetype IN ('Buy', 'ReturnBuy') AND DATE(invoicedate) <= 'XDATE' " + Environment.NewLine +
                    "GROUP BY theitemid); " + Environment.NewLine + Environment.NewLine;

            // Buy lines are ordered newest first within each item, and the first price is kept as
            // the item's price.
            var prcQuery = "CREATE TEMPORARY TABLE fprcXXX AS (SELECT theitemid, SUBSTRING_INDEX(GROUP_CONCAT(price ORDER BY invoicedate DESC, invoiceid DESC), ',', 1) + 0 AS price " + Environment.NewLine +
                            "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid WHERE invoicetype = 'Buy' AND DATE(invoicedate) <= 'XDATE' " + Environment.NewLine +
                            "GROUP BY theitemid); " + Environment.NewLine + Environment.NewLine;

            // The joins are LEFT, so an item missing from a temporary table reads NULL and then 0
            // through IFNULL.
            var aliasQuery =    "LEFT JOIN fqntXXX ON i.itemid = fqntXXX.itemid " + Environment.NewLine +
                                "LEFT JOIN fcostXXX ON i.itemid = fcostXXX.theitemid " + Environment.NewLine +
                                "LEFT JOIN fprcXXX ON i.itemid = fprcXXX.theitemid " + Environment.NewLine;


            // "<=" must be changed to "<" before 'XDATE' is replaced, so that set 1 excludes dfrom
            // itself. Set 2 keeps "<=" against dto.
            MySQLClass.cmd1.CommandText = drop +
            qntQuery.Replace("XXX", "1").Replace("<=", "<").Replace("'XDATE'", "@dfrom") +
            costQuery.Replace("XXX", "1").Replace("<=", "<").Replace("'XDATE'", "@dfrom") +
            prcQuery.Replace("XXX", "1").Replace("<=", "<").Replace("'XDATE'", "@dfrom") +

            qntQuery.Replace("XXX", "2").Replace("'XDATE'", "@dto") +
            costQuery.Replace("XXX", "2").Replace("'XDATE'", "@dto") +
            prcQuery.Replace("XXX", "2").Replace("'XDATE'", "@dto");

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@dfrom", dfrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@dto", dto);
            MySQLClass.cmd1.Parameters.AddWithValue("@storeid", storeid);

            // This batch must run before the SELECT below on the same cmd1 and session, because
            // the SELECT reads the six temporary tables.
            MySQLClass.cmd1.ExecuteNonQuery();

            // FORMAT rounds to DecPlaces and adds thousands separators, and REPLACE removes them:
            // 1234.5 becomes "1234.50". C12 and C13 are 1 when cost and last price differ by more
            // than percent of cost. For cost 100, price 112 and percent 10, the difference is 12 >
            // 10, so the flag is 1. A zero cost divides to NULL, so the flag is 0.
            MySQLClass.cmd1.CommandText = "SELECT itemString AS 'C1',REPLACE(FORMAT(IFNULL(fcost1.cost,0),"+ DecPlaces +"), ',', '') AS 'C2',REPLACE(FORMAT(IFNULL(fprc1.price,0)," + DecPlaces + "), ',', '') AS 'C3'," + Environment.NewLine +
            " REPLACE(FORMAT(IFNULL(fqnt1.qnt,0)," + DecPlaces + "), ',', '') AS 'C4',REPLACE(FORMAT(IFNULL(fqnt1.qnt * fcost1.cost,0)," + DecPlaces + "), ',', '') AS 'C5'," + Environment.NewLine +
            " REPLACE(FORMAT(IFNULL(fqnt1.qnt * fprc1.price,0)," + DecPlaces + "), ',', '') AS 'C6',REPLACE(FORMAT(IFNULL(fcost2.cost,0)," + DecPlaces + "), ',', '') AS 'C7'," + Environment.NewLine +
            " REPLACE(FORMAT(IFNULL(fprc2.price,0)," + DecPlaces + "), ',', '') AS 'C8',REPLACE(FORMAT(IFNULL(fqnt2.qnt,0)," + DecPlaces + "), ',', '') AS 'C9'," + Environment.NewLine +
            " REPLACE(FORMAT(IFNULL(fqnt2.qnt * fcost2.cost,0)," + DecPlaces + "), ',', '') AS 'C10',REPLACE(FORMAT(IFNULL(fqnt2.qnt * fprc2.price,0)," + DecPlaces + "), ',', '') AS 'C11', " + Environment.NewLine +
            " IFNULL(ABS(((SELECT C2) - (SELECT C3)) * 100 / (SELECT C2)) > "+ percent.ToString() + ",0) AS 'C12'," +
            "IFNULL(ABS(((SELECT C7) - (SELECT C8)) * 100 / (SELECT C7)) > "+ percent.ToString() + ",0) AS 'C13' " + Environment.NewLine +
            "FROM items AS i " + Environment.NewLine +
            aliasQuery.Replace("XXX", "1") +
            aliasQuery.Replace("XXX", "2") +
            "WHERE i.itemtype != 'c_cont';";

            MySqlDataAdapter da2 = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds5 = new DataSet();
            da2.Fill(ds5);
            return ds5.Tables[0];
        }

        /// <summary>
        /// Returns the stock value before FDate: for each item, the sum of its line quantities
        /// (optionally for one store; 0 means all) times its price. Items with no buy price before
        /// FDate have no fprc1 row and add nothing.
        /// </summary>
        public static string FirstPeriodTotal(string FDate, int PriceType, Int64 StoreId)
        {
            string PriceQsy;

            // PriceType 0 uses the weighted-average Buy/ReturnBuy price, with a zero quantity
            // giving 0. Any other value uses the newest Buy price.
            if (PriceType == 0)
            {
                PriceQsy = "SELECT theitemid, ROUND(IFNULL(SUM(quantity * price) / SUM(quantity), 0) , 2) AS price " + Environment.NewLine +
                            "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid WHERE invoicetype IN ('Buy', 'ReturnBuy') AND DATE(invoicedate) < DATE(@FDate) " + Environment.NewLine +
                            "GROUP BY theitemid " + Environment.NewLine;
            }
            else
            {
                PriceQsy = "SELECT theitemid, SUBSTRING_INDEX(GROUP_CONCAT(price ORDER BY invoicedate DESC, invoiceid DESC), ',', 1) + 0 AS price " + Environment.NewLine +
                            "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid WHERE invoicetype = 'Buy' AND DATE(invoicedate) < DATE(@FDate) " + Environment.NewLine +
                            "GROUP BY theitemid" + Environment.NewLine;
            }

            // DROP, CREATE and SELECT are sent as one batch. The result read is the single SUM
            // value, which IFNULL turns into 0 when no item matches.
            MySQLClass.cmd1.CommandText = "DROP TEMPORARY TABLE  IF EXISTS fprc1; " + Environment.NewLine +
            "CREATE TEMPORARY TABLE fprc1 AS(" + PriceQsy + ");" + Environment.NewLine +
            "SELECT IFNULL(SUM(TotQnt * price),0) FROM( " + Environment.NewLine +
            "SELECT fprc1.theitemid, SUM(quantity) AS TotQnt, fprc1.price " +Environment.NewLine +
            "FROM invoicesdet JOIN invoices ON invoiceid = theinvoiceid " + Environment.NewLine +
            "JOIN fprc1 ON fprc1.theitemid = invoicesdet.theitemid " + Environment.NewLine +
            "WHERE " + (StoreId == 0 ? "" : " storeid = '" + StoreId + "' AND ") +" DATE(invoicedate) < DATE(@FDate) GROUP BY theitemid) AS RS; "+ Environment.NewLine +
            "";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@FDate", FDate);
            // This "0.0" is returned only if the reader yields no row.
            var total = "0.0";

            var dr = MySQLClass.cmd1.ExecuteReader();
            if (dr.Read())
                total =  dr.GetValue<string>(0);

            dr.Close();

            return total;
        }

        /// <summary>
        /// This is the same valuation as FirstPeriodTotal, except that EDate itself is included.
        /// Only lines whose item still exists in items are summed.
        /// </summary>
        public static string EndPeriodTotal(string EDate, int PriceType, Int64 StoreId)
        {
            string PriceQsy;

            if (PriceType == 0)
            {
                PriceQsy = "SELECT theitemid, ROUND(IFNULL(SUM(quantity * price) / SUM(quantity), 0) , 2) AS price " + Environment.NewLine +
                            "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid WHERE invoicetype IN ('Buy', 'ReturnBuy') AND DATE(invoicedate) <= DATE(@EDate) " + Environment.NewLine +
                            "GROUP BY theitemid " + Environment.NewLine;
            }
            else
            {
                PriceQsy = "SELECT theitemid, SUBSTRING_INDEX(GROUP_CONCAT(price ORDER BY invoicedate DESC, invoiceid DESC), ',', 1) + 0 AS price " + Environment.NewLine +
                            "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid WHERE invoicetype = 'Buy' AND DATE(invoicedate) <= DATE(@EDate) " + Environment.NewLine +
                            "GROUP BY theitemid" + Environment.NewLine;
            }

            MySQLClass.cmd1.CommandText = "DROP TEMPORARY TABLE  IF EXISTS fprc1; " + Environment.NewLine +
            "CREATE TEMPORARY TABLE fprc1 AS(" + PriceQsy + ");" + Environment.NewLine +
            "SELECT IFNULL(SUM(TotQnt * price),0) FROM( " + Environment.NewLine +
            "SELECT fprc1.theitemid, SUM(quantity) AS TotQnt, fprc1.price " + Environment.NewLine +
            "FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid " + Environment.NewLine +
            "JOIN items ON itemid = theitemid " + Environment.NewLine +
            "JOIN fprc1 ON fprc1.theitemid = invoicesdet.theitemid " + Environment.NewLine +
            "WHERE " + (StoreId == 0 ? "" : " storeid = '" + StoreId + "' AND ") +" DATE(invoicedate) <= DATE(@EDate) " + Environment.NewLine +
            "GROUP BY theitemid) AS RS; " + Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@EDate", EDate);
            var total = "0.0";

            var dr = MySQLClass.cmd1.ExecuteReader();
            if (dr.Read())
                total = dr.GetValue<string>(0);

            dr.Close();

            return total;
        }

        /// <summary>
        /// Appends one header row per invoice (code "3", with the invoice id), one row per line
        /// (code "1"), and a separator row (code "2") between invoices. It returns the sum of the
        /// invoice values that are visible to the user. dt needs at least seven columns.
        /// </summary>
        public static double AddInvoicesDetailsToReport(string DateFrom, string DateTo, DataTable dt, string AccId = "0", string ManualId = "", string ProjectId = "0",
            string ItemName = "",string OrderType = "")
        {
            double AllTotal = 0.00;
            // Each privilege test becomes a C# True or False literal inside the SQL IF. The value
            // and price show only for types the user may see prices of, and otherwise read '****'.
            // Lines of 'b_al' items and invoices with manual number '***' are left out. An
            // ItemName match brings in every line of a matching invoice. Invoice types the user
            // may not see are excluded.
            MySQLClass.cmd1.CommandText = "SELECT I.InvoiceId,I.ManualId AS 'رقم يدوي',"+
            "IF(("+(HelperVars.PrivilegesTable["Prices-SeeBuy"].ToString() == "T").ToString()+ " AND (i.InvoiceType = 'Buy' || i.InvoiceType = 'ReturnSell' )) ||" +
            "(" + (HelperVars.PrivilegesTable["Prices-SeeSell"].ToString() == "T").ToString() + " AND (i.InvoiceType = 'Sell' || i.InvoiceType = 'ReturnBuy')) ||" +
            "(" + (HelperVars.PrivilegesTable["Prices-SeeMachine"].ToString() == "T").ToString() + " AND (i.InvoiceType = 'Machine')) " +
            ",FORMAT(Round(CAST(I.totValue AS CHAR(10)),3),3),'****') AS 'قيمة الفاتورة', " +
            " IF(I.InvoiceType = 'Buy','شراء',IF(I.InvoiceType = 'Sell','بيع',IF(I.InvoiceType = 'Machine','ماكينة',''))) AS 'نوع الفاتورة', " +
            " ac.AccountString AS 'اسم الحساب', DATE_FORMAT(I.InvoiceDate,'%Y-%m-%d') AS 'تاريخ الفاتورة',IT.ItemString," +
            "IF((" + (HelperVars.PrivilegesTable["Prices-SeeBuy"].ToString() == "T").ToString() + " AND (i.InvoiceType = 'Buy' || i.InvoiceType = 'ReturnSell' )) ||" +
            "(" + (HelperVars.PrivilegesTable["Prices-SeeSell"].ToString() == "T").ToString() + " AND (i.InvoiceType = 'Sell' || i.InvoiceType = 'ReturnBuy')) ||" +
            "(" + (HelperVars.PrivilegesTable["Prices-SeeMachine"].ToString() == "T").ToString() + " AND (i.InvoiceType = 'Machine')) " +
            ",IDet.Price,'****') AS 'price', ABS(IDet.Quantity) " +
            " FROM invoices AS I JOIN accounts AS ac ON I.theAccountId=ac.AccountId " +
            " JOIN invoicesdet AS IDet ON IDet.theInvoiceId = I.InvoiceId " +
            " JOIN items AS IT ON IDet.theItemId = IT.ItemId " +
            " WHERE I.ManualId != '***' "+
            " AND DATE(I.InvoiceDate) >= DATE(@DateFrom) " +
            " AND date(I.InvoiceDate) <= Date(@DateTo) " +
            " AND IFNULL(IT.ItemType,'') != 'b_al' " +
            (OrderType.Equals("") ? "" : " AND i.invoicetype = @OrderType ") +
            (AccId.Equals("0") ? "" : " AND ac.AccountId = @AccId") +
            (ProjectId.Equals("0") ? "" : " AND i.theprojectId = @ProjectId") +
            (ManualId.Equals("") ? "" : " AND I.ManualId like CONCAT('%', @ManualId, '%') ") +
            (ItemName.Equals("") ? "" : " AND i.InvoiceId IN (SELECT i1.invoiceid FROM Invoices AS I1 JOIN Accounts AS ac1 ON I1.theAccountId=ac1.AccountId "+
            "JOIN invoicesdet AS IDet1 ON IDet1.theInvoiceId = I1.InvoiceId JOIN items AS IT1 ON IDet1.theItemId = IT1.ItemId AND it1.ItemString LIKE CONCAT('%', @ItemName, '%')) " ) +
            (HelperVars.PrivilegesTable["Invoices-SeeBuy"].ToString() == "T" ? "" : " AND I.InvoiceType <> 'Buy' ") +
            (HelperVars.PrivilegesTable["Invoices-SeeReturnBuy"].ToString() == "T" ? "" : " AND I.InvoiceType <> 'ReturnBuy' ") +
            (HelperVars.PrivilegesTable["Invoices-SeeSell"].ToString() == "T" ? "" : " AND I.InvoiceType <> 'Sell' ") +
            (HelperVars.PrivilegesTable["Invoices-SeeReturnSell"].ToString() == "T" ? "" : " AND I.InvoiceType <> 'ReturnSell' ") +
            (HelperVars.PrivilegesTable["Invoices-SeeMachine"].ToString() == "T" ? "" : " AND I.InvoiceType <> 'Machine' ") +
            " ORDER BY I.InvoiceDate DESC, I.InvoiceId DESC ;";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@OrderType", OrderType);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ManualId", ManualId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemName", ItemName);
            // The ORDER BY keeps each invoice's lines together, and the loop below depends on that
            // order to detect where a new invoice starts.
            MySqlDataReader DataRead2 = MySQLClass.cmd1.ExecuteReader();

            string manualNo, invValue, invType, accName, invDate;
            string ItemString="";
            double price=0.0;
            double quntity=0.0;
            Int64 Id=0;
            Int64 RefID=0;
            int Parent = 0;


            while (DataRead2.Read())
            {
                Id = DataRead2.GetInt64(0);
                manualNo = DataRead2.GetValue<string>(1);
                invValue = DataRead2.GetValue<string>(2);
                invType = DataRead2.GetValue<string>(3);
                accName = DataRead2.GetValue<string>(4);
                invDate = DataRead2.GetDateTime(5).ToString(HelperVars.DateOnlyFormat);
                ItemString = DataRead2.GetValue<string>(6);
                // A masked price leaves the previous price in place, but the rows below print
                // "***" whenever column 7 is masked, so that stale value is never shown.
                if (!(DataRead2.GetValue<string>(7).Contains("*")))
                    price = DataRead2.GetDouble(7);
                quntity = DataRead2.GetDouble(8);

                // A change of id starts a new invoice. For rows from invoice 9, 9 and then 7, the
                // output is: header 9, line, line, separator, header 7, line.
                if (Id != RefID)
                {
                    if (RefID != 0)
                    {
                        dt.Rows.Add(new object[] { "", "", "", "", "", "2"});
                        Parent += 1;
                    }
                    RefID = Id;
                    // The header row passes seven values, and DataTable.Rows.Add fills any further
                    // columns with their defaults.
                    dt.Rows.Add(new object[] { manualNo, invValue, invType, accName, invDate, "3",Id });
                    dt.Rows.Add(new object[] { ItemString, quntity, (DataRead2.GetValue<string>(7).Contains("*") ? "***" : price.ToString("0.000")), (DataRead2.GetValue<string>(7).Contains("*") ? "***" : (quntity * price).ToString("0.000")) + "   ", "", "1" });

                    // Each invoice value is added once, from its first row. Masked values are
                    // skipped.
                    if (!(invValue.Contains("*")))
                        AllTotal += double.Parse(invValue);
                }
                else
                {
                    dt.Rows.Add(new object[] { ItemString, quntity, (DataRead2.GetValue<string>(7).Contains("*") ? "***" : price.ToString("0.000")), (DataRead2.GetValue<string>(7).Contains("*") ? "***" : (quntity * price).ToString("0.000")) + "   ", "", "1" });
                }
            }
            DataRead2.Close();

            return AllTotal;
        }

        /// <summary>
        /// Appends one row per item, with its barcode, name, total absolute sold quantity and unit
        /// label, plus a constant 1. It covers the Sell invoices in Ids dated within the range, and
        /// blank Ids gives no rows.
        /// </summary>
        public static void GroupByQuantityReport(string DateFrom, string DateTo, DataTable dt, string Ids = "")
        {
            // When the option is "Y", quantities come from spcol9 and the rows are split per unit
            // equivalent.
            bool isAdvanced = SystemOptions.GetVal("Items-Unit-Equivalent") == "Y";
            // The C# bool becomes True or False inside the SQL IF. A unit whose quantity is 1
            // shows its name alone, and any other unit shows a form such as "[box,12]". Without
            // the option, the fourth column is a single space.
            MySQLClass.cmd1.CommandText = $" SELECT it.barcode,CONCAT( '' ,it.ItemString),SUM(ABS(IF({isAdvanced} ,idet.spcol9,idet.Quantity))) " + Environment.NewLine +
            (isAdvanced ? " ,IF(itq.quantity = 1 ,itq.`itemunit`,CONCAT('[',itq.`itemunit`,',',itq.quantity,']')) " : " , ' ' ") + Environment.NewLine +
            " FROM invoices AS i JOIN accounts AS ac ON i.theAccountId = ac.AccountId  " + Environment.NewLine +
            " JOIN invoicesdet AS idet ON idet.theInvoiceId = i.InvoiceId  JOIN items AS it ON idet.theItemId = it.ItemId  " + Environment.NewLine +
            (isAdvanced ? " LEFT JOIN itemunitequivalent AS itq ON itq.`id` = idet.`SPCol8` " : " ") + Environment.NewLine +
            $" WHERE i.ManualId != '***'  AND i.invoiceid IN ({SafeIdList(Ids)})  AND DATE(i.InvoiceDate) >= DATE(@DateFrom)   " + Environment.NewLine +
            " AND DATE(i.InvoiceDate) <= DATE(@DateTo)  AND i.invoicetype = 'Sell'  AND IFNULL(it.ItemType,'') != 'b_al'  " + Environment.NewLine +
            " GROUP BY it.ItemId " + (isAdvanced ? " ,itq.`id`  " : " ") + Environment.NewLine +
            " ORDER BY it.prop1 DESC,i.invoiceid,idet.detid; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySqlDataReader DataRead = MySQLClass.cmd1.ExecuteReader();
            while (DataRead.Read())
            {
                // All four columns are read as strings, and the trailing 1 fills the fifth column.
                dt.Rows.Add(new object[] { DataRead.GetValue<string>(0), DataRead.GetValue<string>(1), DataRead.GetValue<string>(2), DataRead.GetValue<string>(3) ,1});
            }
            DataRead.Close();
        }

    }
}
