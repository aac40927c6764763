/*
 * Reads invoices, their detail lines and derived figures from MySQL for lookups, duplicate checks,
 * resource repairs, store opening balances and small counts, plus two in-place updates. Every
 * method reuses a shared MySqlCommand, either one passed in or a static one on MySQLClass. Each
 * sets CommandText, clears Parameters and executes, so calls must not overlap on the same command.
 * Full invoices are loaded in two steps: the header row is mapped field by field into an Invoices
 * object, the reader is closed, and only then are the detail lines fetched through the same
 * command. Several methods return delimited strings rather than objects.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;
using static GARDETIA.Global.HelperVars;

namespace GARDETIA.Classes
{
    #region BASE
    public partial class Invoices
    {
        #region functions

        #region Search
        /// <summary>
        /// Finds an invoice created today with the same type, account and total as InvoiceSrch,
        /// where at least one detail line matches any of the sample lines on item, price and
        /// quantity together. Returns null when nothing matches. cmd1 falls back to
        /// MySQLClass.cmd1. TableName and TableName1 are placed directly into the SQL text, so only
        /// known table names should be passed.
        /// </summary>
        public static Invoices retreiveInvoiceBySearch(Invoices InvoiceSrch, MySqlCommand cmd1 = null, string TableName = "invoices", string TableName1 = "invoicesdet", long logid = 0)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            Invoices res = null;
            string WHERE1 = "";
            // Builds one parenthesised condition per detail line with numbered placeholders. With
            // two lines this gives "(…?itm0…?prc0…?qty0) OR (…?itm1…?prc1…?qty1) OR ", and the
            // tail is cut below.
            for (int i = 0; i < InvoiceSrch.InvoiceDetailList.Count; i++)
                WHERE1 = $"{WHERE1} (idet.theItemId = ?itm{i} " +
                        $" AND idet.Price = ?prc{i} " +
                        $" AND idet.Quantity = ?qty{i}) OR ";
            if (WHERE1 != "")
                WHERE1 = WHERE1.Substring(0, WHERE1.Length - 3);//remove last OR
            // DISTINCT is needed because the join yields one row per matching detail line. LIMIT 1
            // then keeps a single invoice even when several of today's invoices qualify.
            cmd1.CommandText = $" SELECT DISTINCT i.* " +
                $" FROM {TableName} AS i JOIN {TableName1} AS idet ON i.InvoiceId = idet.theInvoiceId " +
                $" WHERE i.invoiceType = ?invType " +
                $" AND i.theAccountId = ?accId " +
                $" AND i.totvalue = ?totVal " +
                $" AND DATE(i.InvoiceDate) = DATE(NOW()) " +
                $" AND ({WHERE1}) " +
                " LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?invType", InvoiceSrch.invoiceType);
            cmd1.Parameters.AddWithValue("?accId", InvoiceSrch.theAccountId);
            cmd1.Parameters.AddWithValue("?totVal", InvoiceSrch.totValue);
            // The placeholder names must match the ones generated in the WHERE loop index for
            // index. Reordering either loop would bind a price to another line's item.
            for (int i = 0; i < InvoiceSrch.InvoiceDetailList.Count; i++)
            {
                cmd1.Parameters.AddWithValue($"?itm{i}", InvoiceSrch.InvoiceDetailList[i].theItemId);
                cmd1.Parameters.AddWithValue($"?prc{i}", InvoiceSrch.InvoiceDetailList[i].Price);
                cmd1.Parameters.AddWithValue($"?qty{i}", InvoiceSrch.InvoiceDetailList[i].Quantity);
            }
            // The reader is opened outside the try block, so an exception from ExecuteReader
            // itself skips the finally block.
            MySqlDataReader reader = cmd1.ExecuteReader();
            try
            {
                // Only the first row is mapped. The Get* calls throw on NULL in the numeric and
                // date columns, while the "as string" reads turn NULL into null.
                if (reader.Read())
                {
                    res = new Invoices();
                    res.InvoiceId = reader.GetInt64(reader.GetOrdinal("InvoiceId"));
                    res.InvoiceDate = reader.GetDateTime(reader.GetOrdinal("InvoiceDate"));
                    res.InvoiceNote = reader["InvoiceNote"] as string;
                    res.invoiceType = reader["invoiceType"] as string;
                    res.theAccountId = reader["theAccountId"] as string;
                    res.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                    res.ManualId = reader["ManualId"] as string;
                    res.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                    res.ResourceId = reader.GetInt32(reader.GetOrdinal("ResourceId"));
                    res.totValue = reader.GetDouble(reader.GetOrdinal("totValue"));
                    res.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                    res.DiscountValue = reader["DiscountValue"] as string;
                    res.DiscountId = reader.GetInt32(reader.GetOrdinal("DiscountId"));
                    res.theProjectId = reader.GetInt64(reader.GetOrdinal("theProjectId"));
                    res.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));
                    reader.Close();
                    /*
                     The MySQL DataReader allows only one open result set for a database 
                     connection at a given time. This means that you need a separate 
                     connection if you want to call a second query while processing a DataReader
                     */
                    res.InvoiceDetailList = res.retreiveInvoiceDetList(cmd1, TableName1, logid);
                }
            }
            finally
            {
                // Closes the reader on the no-match path and when mapping throws. On a match it
                // was already closed before the detail query.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return res;
        }

        /// <summary>
        /// Returns every Sell invoice of AccId that has a detail line with negative quantity for
        /// any of the items in ItemId, each with its detail list loaded. Returns an empty list when
        /// none match.
        /// </summary>
        public static List<Invoices> InvoicesByAccId(string AccId, string ItemId)
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices res = null;
            // ItemId is a comma-separated list. A null value becomes one empty id, so a single
            // placeholder is still generated.
            string[] itemIds = (ItemId ?? "").Split(',');
            List<string> itemParams = new List<string>();
            for (int i = 0; i < itemIds.Length; i++)
                itemParams.Add($"?itm{i}");
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT i.*  FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid  " +
                $"WHERE i.invoicetype = 'Sell' AND idet.theitemid IN ({string.Join(",", itemParams)}) " +
                $"AND i.theAccountid = ?accId AND idet.quantity < 0;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?accId", AccId);
            // Each id is trimmed, stripped of single quotes and trimmed again, so "'12', '15'"
            // binds ?itm0 = "12" and ?itm1 = "15". The ids go in as parameters, never as SQL text.
            for (int i = 0; i < itemIds.Length; i++)
                MySQLClass.cmd1.Parameters.AddWithValue(itemParams[i], itemIds[i].Trim().Trim('\'').Trim());
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            // All headers are collected first and details are loaded only after the loop. The
            // detail query needs the shared command while this reader would otherwise still be
            // open.
            while (reader.Read())
            {
                res = new Invoices();
                res.InvoiceId = reader.GetInt64(reader.GetOrdinal("InvoiceId"));
                res.InvoiceDate = reader.GetDateTime(reader.GetOrdinal("InvoiceDate"));
                res.InvoiceNote = reader["InvoiceNote"] as string;
                res.invoiceType = reader["invoiceType"] as string;
                res.theAccountId = reader["theAccountId"] as string;
                res.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                res.ManualId = reader["ManualId"] as string;
                res.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                res.ResourceId = reader.GetInt32(reader.GetOrdinal("ResourceId"));
                res.totValue = reader.GetDouble(reader.GetOrdinal("totValue"));
                res.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                res.DiscountValue = reader["DiscountValue"] as string;
                res.DiscountId = reader.GetInt32(reader.GetOrdinal("DiscountId"));
                res.theProjectId = reader.GetInt64(reader.GetOrdinal("theProjectId"));
                res.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));
                ret.Add(res);
            }
            reader.Close(); ///close reader to use the command again

            foreach (Invoices inv in ret)
                inv.InvoiceDetailList = inv.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet", 0);
            return ret;
        }
        #endregion
        /// <summary>
        /// Fills the caller's res with the invoice whose InvoiceId equals ID and loads its lines
        /// into res.InvoiceDetailList through InvoicesDet. Nothing changes when no row is found.
        /// </summary>
        public static void retreiveInvoice(Invoices res, long ID, MySqlCommand cmd1, string TableName = "invoices", string TableName1 = "invoicesdet")
        {
            cmd1.CommandText = $"SELECT * FROM {TableName} WHERE InvoiceId = ?ID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                // res is a by-value parameter, so a replacement created here when res is null
                // stays local to this method.
                res = res ?? new Invoices();
                res.InvoiceId = reader.GetInt64(reader.GetOrdinal("InvoiceId"));
                res.InvoiceDate = reader.GetDateTime(reader.GetOrdinal("InvoiceDate"));
                res.InvoiceNote = reader["InvoiceNote"] as string;
                res.invoiceType = reader["invoiceType"] as string;
                res.theAccountId = reader["theAccountId"] as string;
                res.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                res.ManualId = reader["ManualId"] as string;
                res.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                res.ResourceId = reader.GetInt32(reader.GetOrdinal("ResourceId"));
                res.totValue = reader.GetDouble(reader.GetOrdinal("totValue"));
                res.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                res.DiscountValue = reader["DiscountValue"] as string;
                res.DiscountId = reader.GetInt32(reader.GetOrdinal("DiscountId"));
                res.theProjectId = reader.GetInt64(reader.GetOrdinal("theProjectId"));
                res.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));
                reader.Close();
                /*
                 The MySQL DataReader allows only one open result set for a database 
                 connection at a given time. This means that you need a separate 
                 connection if you want to call a second query while processing a DataReader
                 */
                InvoicesDet.retreiveInvoiceDetList(res.InvoiceDetailList, res.InvoiceId, cmd1, TableName1);
            }
            // Closes the reader when no row matched. On a match it was already closed before the
            // detail query, and this second call runs again.
            reader.Close();
        }

        #region Resource Repair
        /// <summary>
        /// Looks up the invoice linked to an active resource of type ResType with ResourceId = ID.
        /// Returns null when none exists, otherwise the invoice with its details. The header query
        /// runs on cmd1, defaulting to MySQLClass.cmd3, but the detail lines are always read
        /// through MySQLClass.cmd1.
        /// </summary>
        public static Invoices retreiveInvoiceByResourceId(long ID, string ResType, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd3;
            Invoices res = null;
            cmd1.CommandText = $"SELECT I.* FROM resources AS RES JOIN invoices AS I ON RES.ResourceId = i.ResourceId WHERE isActive = 'Y' " +
                    $"AND ResourceType = ?resType AND RES.ResourceId = ?resId LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?resType", ResType);
            // The id is bound as its string form, for example 42 becomes "42".
            cmd1.Parameters.AddWithValue("?resId", ID.ToString());
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                res = new Invoices();
                res.InvoiceId = reader.GetInt64(reader.GetOrdinal("InvoiceId"));
                res.InvoiceDate = reader.GetDateTime(reader.GetOrdinal("InvoiceDate"));
                res.InvoiceNote = reader["InvoiceNote"] as string;
                res.invoiceType = reader["invoiceType"] as string;
                res.theAccountId = reader["theAccountId"] as string;
                res.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                res.ManualId = reader["ManualId"] as string;
                res.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                res.ResourceId = reader.GetInt32(reader.GetOrdinal("ResourceId"));
                res.totValue = reader.GetDouble(reader.GetOrdinal("totValue"));
                res.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                res.DiscountValue = reader["DiscountValue"] as string;
                res.DiscountId = reader.GetInt32(reader.GetOrdinal("DiscountId"));
                res.theProjectId = reader.GetInt64(reader.GetOrdinal("theProjectId"));
                res.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));
                reader.Close();
                res.InvoiceDetailList = res.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet", 0);
            }
            reader.Close();
            return res;
        }

        /// <summary>
        /// Returns "invoiceId*note*details" for the invoice linked to an active resource, with the
        /// third part supplied by InvoicesDet.retreiveInvoiceDetListAND. Returns "" when nothing
        /// matches.
        /// </summary>
        public static string retreiveInvoiceByResourceIdAsString(MySqlCommand cmd1, string ID, string ResType)
        {//inv, invdet
            string RetVal = "";
            cmd1.CommandText = $"SELECT I.invoiceId,I.InvoiceNote FROM resources AS RES JOIN invoices AS I ON RES.ResourceId = i.ResourceId WHERE isActive = 'Y' " +
                    $"AND ResourceType = ?resType AND RES.ResourceId = ?resId LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?resType", ResType);
            cmd1.Parameters.AddWithValue("?resId", ID);
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                string tmpInvId = reader.GetValue<string>(0);
                // The detail string is fetched while this reader is still open, so
                // retreiveInvoiceDetListAND must use its own command.
                RetVal += $"{tmpInvId}*{reader.GetValue<string>(1)}*{InvoicesDet.retreiveInvoiceDetListAND(tmpInvId)}";
            }
            reader.Close();
            return RetVal;
        }

        /// <summary>
        /// Collects non-positive-quantity detail lines whose status is exactly B or starts with M,
        /// optionally restricted to items with the given prop1. Returns the B group, then SEPT1,
        /// then the M group. Each row is the manual id suffix after the last '-', item text,
        /// absolute quantity, invoice id and detail id, joined by SEPD2 and ended by SEPR2.
        /// </summary>
        public static string GetReadyAndNotReadyInv(MySqlCommand cmd1, string prop1)
        {//inv, invdet
            // The prop1 condition is added only when prop1 has text. The parameter is bound either
            // way, and the ORDER BY keeps rows of one invoice together within each status group.
            cmd1.CommandText = $"SELECT substring_index(manualid,'-',-1),itemstring,ABS(quantity),invoiceid,detid,status " + Environment.NewLine +
                $" FROM invoicesdet JOIN items ON theitemid = itemid " + Environment.NewLine +
                $" JOIN invoices ON invoiceid = theinvoiceid " + Environment.NewLine +
                $" WHERE (STATUS LIKE 'B' OR STATUS LIKE 'M%') " + Environment.NewLine +
                $" AND quantity <= 0 " + (!string.IsNullOrWhiteSpace(prop1) ? $"AND prop1 = ?prop1 " : "") + Environment.NewLine +
                $" ORDER BY invoiceid,STATUS; ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?prop1", prop1);
            MySqlDataReader reader = cmd1.ExecuteReader();

            //retreive status
            char b = 'B';
            char m = 'M';
            Dictionary<char, string> tmpDic = new Dictionary<char, string>();
            // Both groups start as a single space, so each key always exists and an empty group
            // still produces a non-empty string around SEPT1.
            tmpDic.Add(b, " ");//default is non empty
            tmpDic.Add(m, " ");//default is non empty

            while (reader.Read())
            {
                // The row goes to the group keyed by the first character of its status, so "M2"
                // and "M" both land in the M group.
                tmpDic[reader.GetValue<string>(5)[0]] +=
                     $"{reader.GetValue<string>(0)}{SEPD2}{reader.GetValue<string>(1)}{SEPD2}" +
                     $"{reader.GetValue<string>(2)}{SEPD2}{reader.GetValue<string>(3)}{SEPD2}{reader.GetValue<string>(4)}{SEPR2}";
            }
            // A group still holding only the initial space is whitespace and is left as is.
            // Otherwise its last character, the end of the final SEPR2, is cut off.
            if (!string.IsNullOrWhiteSpace(tmpDic[b]))
                tmpDic[b] = tmpDic[b].Substring(0, tmpDic[b].Length - 1);
            if (!string.IsNullOrWhiteSpace(tmpDic[m]))
                tmpDic[m] = tmpDic[m].Substring(0, tmpDic[m].Length - 1);
            string RetVal = (tmpDic[b] + SEPT1 + tmpDic[m]);
            reader.Close();
            return RetVal;
        }
        #endregion

        /// <summary>
        /// Returns the ids of Sell invoices dated between from and to, inclusive, with time
        /// ignored. They come as a quoted comma list such as "'5','8'" for use in an IN clause, or
        /// "" when none fall in the range.
        /// </summary>
        public static string GetSellInvIdBetween2Date(string from, string to)
        {
            string tmpText = "";
            MySqlDataReader reader = null;
            MySQLClass.cmd1.CommandText = $"SELECT invoiceid FROM invoices " + Environment.NewLine +
            $" WHERE invoicetype = 'Sell' AND DATE(invoicedate) BETWEEN DATE(?dateFrom) AND DATE(?dateTo) ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?dateFrom", from);
            MySQLClass.cmd1.Parameters.AddWithValue("?dateTo", to);
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                    tmpText += "'" + reader.GetValue<string>(0) + "',";
                if (!string.IsNullOrWhiteSpace(tmpText))
                    tmpText = tmpText.Substring(0, tmpText.Length - 1);//remove last comma
            }
            finally { if (reader != null) { reader.Close(); } } 
            return tmpText;
        }

        /// <summary>
        /// Maps each store id to the smallest invoice id that has a positive-quantity detail line
        /// for that store, belongs to the current user's capital account and has a money line on
        /// the store's default account. Stores with no such invoice map to "".
        /// </summary>
        public static Dictionary<long, string> ListFirstInvoiceIdByStore()
        {
            Dictionary<long, string> ret = new Dictionary<long, string>();
            // The inner JOIN to invoices discards moneydet rows that have no detail line, despite
            // the RIGHT JOIN before it.
            MySQLClass.cmd1.CommandText = $"SELECT s.storeid,IFNULL(MIN(res.theinvoiceId) ,'') " + Environment.NewLine +
                                          $"FROM stores AS s LEFT JOIN " + Environment.NewLine +
                                          $"(SELECT DISTINCT idet.theinvoiceid,idet.storeid,idet.Quantity,mdet.theaccountid FROM invoicesdet AS idet " + Environment.NewLine +
                                          $"RIGHT JOIN moneydet AS mdet ON mdet.theinvoiceid = idet.theinvoiceid " + Environment.NewLine +
                                          $"JOIN invoices AS i ON idet.theinvoiceid = i.invoiceid AND i.theaccountid = ?capAcc) AS res " + Environment.NewLine +
                                          $"ON res.storeid = s.storeid AND res.theaccountid = s.fdefaccount " + Environment.NewLine +
                                          $"WHERE IFNULL(res.Quantity, 1) > 0 " + Environment.NewLine +
                                          $"GROUP BY s.storeid;"; 
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?capAcc", UserParameter.CurrentUser.DefCapitalAcc);
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            // GROUP BY s.storeid yields one row per store, so Add never meets a duplicate key.
            while (reader.Read())
                ret.Add(reader.GetInt64(0), reader.GetValue<string>(1));
            reader.Close();
            return ret;
        }
        /// <summary>
        /// Sums totvalue of the capital-account invoices in the date range that have a money line
        /// on the default account of store StoreId. Returns 0 when none qualify.
        /// </summary>
        public static double FirstPeriodTotal(string StoreId = "", string datefrom = "", string dateto = "")
        {
            double ret = 0;
            MySQLClass.cmd1.CommandText = $"SELECT IFNULL(SUM(totvalue),0) FROM ( " + Environment.NewLine +
                                          $"SELECT DISTINCT idet.theinvoiceid,totvalue,i.theaccountid AS 'defCapital',mdet.theaccountid AS 'defStore' " + Environment.NewLine +
                                          $"FROM invoicesdet AS idet JOIN invoices AS i ON idet.theinvoiceid = i.invoiceid AND i.theaccountid = ?capAcc " + Environment.NewLine +
                                          $"RIGHT JOIN moneydet AS mdet ON mdet.theinvoiceid = idet.theinvoiceid " + Environment.NewLine +
                                          $"JOIN stores AS s ON s.fdefaccount = mdet.theaccountid AND s.storeid = ?storeId AND " + 
                                          $" date(i.invoicedate) between date(?dateFrom) and date(?dateTo))  AS tot; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?capAcc", UserParameter.CurrentUser.DefCapitalAcc);
            MySQLClass.cmd1.Parameters.AddWithValue("?storeId", StoreId);
            MySQLClass.cmd1.Parameters.AddWithValue("?dateFrom", datefrom);
            MySQLClass.cmd1.Parameters.AddWithValue("?dateTo", dateto);
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
                ret = reader.GetDouble(0);
            reader.Close();
            return ret;
        }
        #endregion

        #region MISC_Function
        /// <summary>
        /// Counts all invoices of account ID, using AndCmd when given and MySQLClass.cmd1
        /// otherwise. COUNT returns one row, so the loop reads it once.
        /// </summary>
        public static long getCountofAccountInvoices(string ID, MySqlCommand AndCmd = null)
        {
            long RetVal = 0;
            string acc = "select count(*) FROM invoices where theaccountid = ?accId;";
            MySqlDataReader reader;
            if (AndCmd == null)
            {
                MySQLClass.cmd1.CommandText = acc;
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?accId", ID);
                reader = MySQLClass.cmd1.ExecuteReader();
            }
            else
            {
                AndCmd.CommandText = acc;
                AndCmd.Parameters.Clear();
                AndCmd.Parameters.AddWithValue("?accId", ID);
                reader = AndCmd.ExecuteReader();
            }
            while (reader.Read())
                RetVal = reader.GetInt64(0);
            reader.Close();
            return RetVal;
        }

        /// <summary>
        /// Invoices of the account whose manualid contains the literal text are counted
        /// whatever their prop1. A NULL prop1 compares as "".
        /// </summary>
        public static long getCountofAccountInvoices(string ID, string Sh, MySqlCommand cmd1)
        {
            long RetVal = 0;
            // The LEFT JOINs repeat an invoice once per detail line, so count(Distinct invoiceid)
            // is needed to count invoices rather than lines.
            string acc = "select count(Distinct invoiceid) FROM invoices LEFT JOIN invoicesdet on invoiceid = theinvoiceid LEFT JOIN items on itemid = theitemid where theaccountid = ?accId and (IFNULL(prop1,'') = ?sh OR manualid LIKE '%ديلفري%');";
            cmd1.CommandText = acc;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("?accId", ID);
            cmd1.Parameters.AddWithValue("?sh", Sh);
            MySqlDataReader reader = cmd1.ExecuteReader();
            while (reader.Read())
                RetVal = reader.GetInt64(0);
            reader.Close();
            return RetVal;
        }

        /// <summary>
        /// Returns col3 of the Sell line for itemid and SerialId on the highest-numbered invoice
        /// other than invid. Returns "0.0" when no earlier line exists. col2 and col3 narrow the
        /// match only when they are non-blank.
        /// </summary>
        public static string getLastSellBriceA_Count(string itemid, string invid, string SerialId, string col2 = "", string col3 = "")
        {
            string RetVal = "0.0";
            MySQLClass.cmd1.CommandText = $"SELECT col3 FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid" + Environment.NewLine +
                                          $" WHERE theitemid = ?itemId " + Environment.NewLine +
                                          $" AND theinvoiceid != ?invId " + Environment.NewLine +
                                          $" AND col5 = ?serialId " + Environment.NewLine +
                                          $"{(string.IsNullOrWhiteSpace(col2) ? "" : " AND col2 = ?col2 ")}" + Environment.NewLine +
                                          $"{(string.IsNullOrWhiteSpace(col3) ? "" : " AND col3 = ?col3 ")}" + Environment.NewLine +
                                          $" AND  invoicetype = 'Sell' " + Environment.NewLine +
                                          $" ORDER BY theinvoiceid DESC LIMIT 1; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?itemId", itemid);
            MySQLClass.cmd1.Parameters.AddWithValue("?invId", invid);
            MySQLClass.cmd1.Parameters.AddWithValue("?serialId", SerialId);
            MySQLClass.cmd1.Parameters.AddWithValue("?col2", col2);
            MySQLClass.cmd1.Parameters.AddWithValue("?col3", col3);
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
                RetVal = reader.GetValue<string>(0);
            reader.Close();
            return RetVal;
        }

        /// <summary>
        /// Moves every invoice from resource ResIdOld to ResID. Both values are escaped and
        /// embedded as quoted text, and null becomes "". Any exception gives false, including one
        /// from the query log after the UPDATE has already run.
        /// </summary>
        public static bool updateResourceId(MySqlCommand cmd1, string ResID, string ResIdOld)
        {
            try
            {
                cmd1.CommandText = $" UPDATE invoices SET " +
                                    $" ResourceId = '{MySqlHelper.EscapeString(ResID ?? "")}' " +
                                    $" WHERE ResourceId = '{MySqlHelper.EscapeString(ResIdOld ?? "")}' ";
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText);
                return true;
            }
            catch { };
            return false;
        }

        /// <summary>
        /// Returns true only when the invoice has no moneydet rows. Any query failure also yields
        /// false, which looks the same as an invoice that has money lines.
        /// </summary>
        public static bool CheckError(string invoiceid)
        {
            MySQLClass.cmd1.CommandText = $"SELECT COUNT(theinvoiceid) from moneydet where theinvoiceid = ?invId; ";
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?invId", invoiceid);
                reader = MySQLClass.cmd1.ExecuteReader();
                return reader.Read() && reader.GetInt32(0) == 0; 
            }
            catch { }
            finally { if (reader != null) { reader.Close(); } }
            return false;
        }

        /// <summary>
        /// Returns the next higher invoice id after ID, or "" when ID is the last one.
        /// </summary>
        public static string getnext(string ID)
        {
            string RetVal = "";
            MySQLClass.cmd1.CommandText = $" SELECT invoiceid FROM invoices " +
                                          $" WHERE invoiceid > ?invId " +
                                          $" ORDER BY invoiceid LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?invId", ID);
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
                RetVal = reader.GetValue<string>(0);
            reader.Close();
            return RetVal;
        }

        /// <summary>
        /// Writes this object's MaintenanceId to its own invoice row, with both values embedded as
        /// text, and logs the statement when Vars.SaveQueries is set. Parameters are not cleared,
        /// since the statement uses no placeholders.
        /// </summary>
        public bool updateMaint()
        {
            MySQLClass.cmd1.CommandText = $" UPDATE invoices SET MaintenanceId = '{MaintenanceId.ToString()}' WHERE InvoiceId = '{InvoiceId.ToString()}';";
            MySQLClass.cmd1.ExecuteNonQuery();
            if (Vars.SaveQueries)
                Functions.SaveLogQueries(MySQLClass.cmd1.CommandText); 
            return false;
        }
        #endregion
    }
    #endregion
}
