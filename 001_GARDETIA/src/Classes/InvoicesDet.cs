/*
 * Maps rows of the invoicesdet table, each one line of an invoice, to InvoicesDet objects and
 * keeps the SQL that works on them. That SQL covers inserting and updating a line together with
 * its InvoicesDetProfiles children, loaders that copy reader columns into new objects, and stock
 * sums over signed quantities. It also covers first-in-first-out cost splits over stock-in lines
 * and text, JSON or DataTable exports. Quantities are signed: stock-in lines are positive and
 * stock-out lines negative, so the stock methods add up Quantity with extra filters. Many static
 * methods share MySQLClass.cmd1 or cmd3 and overwrite its CommandText and Parameters on every
 * call, so a call must not start while a reader from the same command is still open. The cost
 * methods chain GetBuyInvoiceDetailByItemIdAndStoreId, GetFreeQuantity and CostsDet rows to fill a
 * caller's list of (quantity, price) pairs.
 */
#region Using Directives

using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

#endregion Using Directives

namespace GARDETIA.Classes
{
    /// <summary>
    /// One invoice line, shaped to match the invoicesdet columns. It is marked Serializable so
    /// whole instances can pass through .NET serialization. ICloneable is served by a shallow
    /// MemberwiseClone, so a clone shares the same idetProfList instance as its source.
    /// </summary>
    [Serializable]
    public class InvoicesDet
        : ICloneable
    {
        /// <summary>
        /// DumpVal and SerialDumpVal are not written by insert or update. The copy helpers carry
        /// them over: SerialDumpVal in both helpers, DumpVal only in invoiceDetFromOrderDet.
        /// </summary>
        public string DumpVal { get; set; }
        public string SerialDumpVal { get; set; }
        /// <summary>
        /// Key of the parent invoice. Together with DetId it picks the row in update, UpdateUsed,
        /// retreiveInvoiceDet and the profile delete in update.
        /// </summary>
        public long theInvoiceId { get; set; }

        /// <summary>
        /// Signed amount. The queries treat Quantity &gt; 0 as stock coming in and Quantity &lt; 0
        /// as stock going out, so a plain SUM(Quantity) gives net stock.
        /// </summary>
        public double Quantity { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Col1 to Col4 are doubles. GetInvoicesDetails uses Col1 as the amount to price when it is
        /// non-zero and falls back to the absolute quantity when it is 0; GetUsedWt sums Col1.
        /// </summary>
        public double Col1 { get; set; }
        public double Col2 { get; set; }
        public double Col3 { get; set; }
        public double Col4 { get; set; }
        public string Col5 { get; set; }
        public string Col6 { get; set; }
        /// <summary>
        /// GetItemQuantity divides Quantity by the number after the last '█' in this value, except
        /// when the value is exactly 'IEU█1', where Quantity is used as is.
        /// </summary>
        public string SPCol7 { get; set; }
        /// <summary>
        /// FreeQuantityItem filters on this value directly, and GetItemQuantity filters on the text
        /// after its last '█'. updateIDetItemEquivalent rewrites it in bulk for one item.
        /// </summary>
        public string SPCol8 { get; set; }
        public string SPCol9 { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// Trimmed before it is stored by insert and update. The quantity queries compare either
        /// the whole trimmed value or the text after the first '█'.
        /// </summary>
        public string Color { get; set; }
        public string tSize { get; set; }
        public string tQnts { get; set; }
        public long UnitId { get; set; }
        public string Note1 { get; set; }
        public string Note2 { get; set; }
        /// <summary>
        /// Kept as text and defaulted to "0" by the constructor. DTitemcosts rounds it on the SQL
        /// side, which relies on MySQL converting the text to a number.
        /// </summary>
        public string InvCost { get; set; }
        public double Price { get; set; }

        public int DetId { get; set; }
        /// <summary>
        /// A StoreId of 0 is what Repair looks for and replaces. The stock queries treat a store
        /// filter of 0 or empty as "all stores".
        /// </summary>
        public int StoreId { get; set; }
        public string theItemId { get; set; }
        /// <summary>
        /// Amount of Quantity already consumed by cost allocations. The cost methods take Quantity
        /// minus Used as the free part of the line.
        /// </summary>
        public double Used { get; set; }
        /// <summary>
        /// Child rows saved by insert and update under this line's keys. A loader fills it only in
        /// retreiveInvoiceDetList (the list overload) and in the copy helpers; the other loaders
        /// leave it empty.
        /// </summary>
        public List<InvoicesDetProfiles> idetProfList = new List<InvoicesDetProfiles>();

        /// <summary>
        /// Sets the text fields to empty strings so insert does not send NULL for them on a new
        /// line. SerialDumpVal and theItemId are left null. Loaders then overwrite text fields with
        /// null wherever the column is DB NULL, because they read them with "as string".
        /// </summary>
        public InvoicesDet()
        {
            // Chained assignment: all eight properties receive the same empty string.
            SPCol9 = SPCol8 = SPCol7 = tSize = tQnts = Size = Color = DumpVal = "";
            UnitId = 0;
            Note2 = Note1 = "";
            InvCost = "0";
            // A new line starts with Status "B" unless the caller or a copy helper sets another
            // value.
            Status = "B";
            Col5 = "";
            Col6 = "";
        }

        /// <summary>
        /// Shallow copy: value fields are duplicated, but idetProfList is the same List object.
        /// Adding or removing profiles on the clone therefore changes the original too.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Inserts this line, then each profile in idetProfList, through the caller's command, so
        /// they share its connection and any transaction on it. Table lets the same column list go
        /// into another table that has the same columns. On a MySqlException it logs the statement
        /// with values filled in and rethrows.
        /// </summary>
        public void insert(MySqlCommand cmd1, string Table = "invoicesdet")
        {
            try
            {
                // Stage log written before the insert; the matching "End" entry below records the
                // DetId that was finally used.
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", theInvoiceId.ToString(), "Start ", "Inner InvoicesDet Insert " + theItemId);
                cmd1.CommandText = "INSERT INTO " + Table + "(theInvoiceId, " +
                                        "DetId, " +
                                        "Quantity, " +
                                        "`Status`, " +
                                        "Col1, " +
                                        "Col2, " +
                                        "Col3, " +
                                        "Col4, " +
                                        "Col5, " +
                                        "Col6," +
                                        "SPCol7," +
                                        "SPCol8," +
                                        "SPCol9," +
                                        "Size," +
                                        "Color," +
                                        "tSize," +
                                        "tQnts," +
                                        "UnitId," +
                                        "Note1," +
                                        "Note2," +
                                        "InvCost, " +
                                        "Price, " +
                                        "StoreId, " +
                                        "theItemId," +
                                        "Used " +
                                        ") " +
                                        "VALUES (" +
                                        "?theInvoiceId, " +
                                        "?DetId, " +
                                        "?Quantity, " +
                                        "?Status, " +
                                        "?Col1, " +
                                        "?Col2, " +
                                        "?Col3, " +
                                        "?Col4, " +
                                        "?Col5, " +
                                        "?Col6," +
                                        "?SPCol7," +
                                        "?SPCol8," +
                                        "?SPCol9," +
                                        "?Size," +
                                        "?Color," +
                                        "?tSize," +
                                        "?tQnts," +
                                        "?UnitId," +
                                        "?Note1," +
                                        "?Note2," +
                                        "?InvCost, " +
                                        "?Price, " +
                                        "?StoreId, " +
                                        "?theItemId, " +
                                        "?Used " +
                                        "); ";
                // When no DetId is set yet, a second statement is added to the same batch. It
                // reads the id the server generated for the row, so one round trip both inserts
                // and returns the key.
                if (DetId <= 0)
                {
                    cmd1.CommandText = cmd1.CommandText + "SELECT LAST_INSERT_ID();";
                }

                // cmd1 is reused by the caller for other statements, so earlier parameters are
                // removed before this statement's set is added.
                cmd1.Parameters.Clear();

                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = theInvoiceId;
                cmd1.Parameters.Add(new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                cmd1.Parameters.Add(new MySqlParameter("?Col1", MySqlDbType.Double)).Value = Col1;
                cmd1.Parameters.Add(new MySqlParameter("?Col2", MySqlDbType.Double)).Value = Col2;
                cmd1.Parameters.Add(new MySqlParameter("?Col3", MySqlDbType.Double)).Value = Col3;
                cmd1.Parameters.Add(new MySqlParameter("?Col4", MySqlDbType.Double)).Value = Col4;
                cmd1.Parameters.Add(new MySqlParameter("?Col5", MySqlDbType.String)).Value = Col5;
                cmd1.Parameters.Add(new MySqlParameter("?Col6", MySqlDbType.String)).Value = Col6;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol7", MySqlDbType.String)).Value = SPCol7;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol8", MySqlDbType.String)).Value = SPCol8;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol9", MySqlDbType.String)).Value = SPCol9;
                cmd1.Parameters.Add(new MySqlParameter("?Size", MySqlDbType.String)).Value = Size;
                // Only Color is trimmed here. update does the same, so stored colours carry no
                // surrounding spaces from this path.
                cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.String)).Value = Color?.Trim();
                cmd1.Parameters.Add(new MySqlParameter("?tSize", MySqlDbType.String)).Value = tSize;
                cmd1.Parameters.Add(new MySqlParameter("?tQnts", MySqlDbType.String)).Value = tQnts;
                cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.Int64)).Value = UnitId;
                cmd1.Parameters.Add(new MySqlParameter("?Note1", MySqlDbType.String)).Value = Note1;
                cmd1.Parameters.Add(new MySqlParameter("?Note2", MySqlDbType.String)).Value = Note2;
                cmd1.Parameters.Add(new MySqlParameter("?InvCost", MySqlDbType.String)).Value = InvCost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Double)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.Int32)).Value = StoreId;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;

                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Double)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?Status", MySqlDbType.VarChar)).Value = Status;
                cmd1.Parameters.Add(new MySqlParameter("?Used", MySqlDbType.Double)).Value = Used;

                // For a new line, ExecuteScalar returns the LAST_INSERT_ID value, because the
                // INSERT yields no result set. For example DetId 0 goes in, the server reports
                // 1532, and DetId becomes 1532 before the profiles are saved. A positive DetId is
                // stored as given and needs no read-back.
                if (DetId <= 0)
                {
                    DetId = Convert.ToInt32(cmd1.ExecuteScalar());
                }
                else
                {
                    cmd1.ExecuteNonQuery();
                }

                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", theInvoiceId.ToString(), "End ", "Inner InvoicesDet Insert " + theItemId + " " + DetId.ToString());
                // Each profile is stamped with this line's invoice, DetId and item and gets Id 0,
                // so it is inserted as a new child row even when the list was copied from another
                // line.
                foreach (InvoicesDetProfiles prof in idetProfList)
                {
                    prof.Id = 0;
                    prof.theInvoiceId = theInvoiceId;
                    prof.theDetId = DetId;
                    prof.theItemId = theItemId;
                    prof.INSERT(cmd1);
                }
            }
            catch (MySqlException e)
            {
                // Diagnostic rebuild of the SQL: each parameter name in the text is replaced by
                // its value (or "null"), so the log shows a runnable-looking statement. Any
                // failure while doing this is ignored so that the original exception is the one
                // that reaches the log.
                string cmdlog = "";
                try
                {
                    cmdlog = cmd1.CommandText;
                    foreach (MySqlParameter par in cmd1.Parameters) { cmdlog = cmdlog.Replace(par.ParameterName, par.Value == null ? "null" : par.Value.ToString()); }

                }
                catch
                {

                }
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", theInvoiceId.ToString(), "End ", "Inner InvoicesDet Insert" + Environment.NewLine + cmdlog + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine);
                // Rethrown after logging so the caller still sees the database failure and can
                // roll back or report it.
                throw e;
            }
        }

        public static DataTable GetInvoicesDetails(int mod = 0) //0=>Nostore 1=>Sumstore
        {
            // Mode 0 gives one row per line. C3 is the quantity negated and rounded to one
            // decimal, and C4 shows '-' when Col1 is 0. C6 is price times either −quantity or
            // Col1. Example: price 10, quantity −2, Col1 0 gives C3 2.0, C4 '-' and C6 "20.00".
            if (mod == 0)
            {
                MySQLClass.cmd1.CommandText = " SELECT dets.itemstring AS 'C1',dets.col2 AS 'C2',ROUND((dets.quantity*-1),1) AS 'C3'  ,IF(dets.col1 = 0,'-',dets.col1) AS 'C4' ,FORMAT(Round(dets.price,2),2) AS 'C5' ,  " + Environment.NewLine +
                      "FORMAT((dets.price * IF(dets.Col1 = '0', (dets.quantity *-1), (dets.Col1))), 2) AS 'C6'  ,(@cnt := @cnt + 1) AS 'C7', " + Environment.NewLine +
                      "dets.relatedinvoiceid AS 'C8',' ' AS 'C9' FROM " + Environment.NewLine +
                        "(SELECT itemstring, col2, det.quantity, col1, det.price, relatedinvoiceid FROM invoicesdet  AS det LEFT JOIN items AS itm ON itm.itemid = det.theitemid LEFT JOIN costsdet AS cdt ON det.theinvoiceid = cdt.theinvoiceid " + Environment.NewLine +
                        "WHERE det.theinvoiceid IN(SELECT theinvoiceid FROM costsdet WHERE relatedinvoiceid IN(SELECT invoiceid FROM invoices WHERE invoicetype = 'Buy'))) " + Environment.NewLine +
                        "AS dets,(SELECT @cnt:= 0) AS dummy ORDER BY relatedinvoiceid,dets.itemstring; " + Environment.NewLine;
            }
            else if (mod == 1)
            {
                // Mode 1 groups by related invoice, related line and col2, then regroups the outer
                // result by C8, C9, C5 and C2. C5 is a weighted price: the sum of price times
                // amount, divided by the sum of Col1, or by the sum of absolute quantities when
                // Col1 sums to 0. Example: 10×2 and 12×3 with Col1 0 give (20+36)/5 = 11.20.
                MySQLClass.cmd1.CommandText = " SELECT * FROM ( SELECT dets.itemstring AS 'C1',dets.col2 AS 'C2',ROUND((SUM(ABS(dets.quantity))),1) AS 'C3'  ,IF(SUM(dets.col1)=0,'-',SUM(dets.col1)) AS 'C4' , " + Environment.NewLine +
                      "FORMAT(ROUND(SUM(dets.price*IF(dets.col1 ='0',ABS(dets.quantity),dets.col1))/IF(SUM(IFNULL(COL1,0)) !=0,SUM(IFNULL(dets.COL1,0)),SUM(ABS(IFNULL(dets.quantity,0)))),2),2) AS 'C5' , " + Environment.NewLine +
                      "SUM(dets.price * IF(IFNULL(dets.col1,0) = 0,ABS(ABS(IFNULL(dets.quantity,0))),IFNULL(dets.col1,0))) AS 'C6'" + Environment.NewLine +
                      ",(@cnt := @cnt + 1) AS 'C7', " + Environment.NewLine +
                      "dets.relatedinvoiceid AS 'C8',dets.relateddetid AS 'C9' FROM " + Environment.NewLine +
                      "(SELECT itemstring, col2, det.quantity, col1, det.price, relatedinvoiceid, cdt.relateddetid FROM invoicesdet  AS det LEFT JOIN items AS itm ON itm.itemid = det.theitemid LEFT JOIN costsdet AS cdt ON det.theinvoiceid = cdt.theinvoiceid " + Environment.NewLine +
                      "WHERE det.theinvoiceid IN(SELECT theinvoiceid FROM costsdet WHERE relatedinvoiceid IN(SELECT invoiceid FROM invoices WHERE invoicetype = 'Buy'))) " + Environment.NewLine +
                       "AS dets,(SELECT @cnt:= 0) AS dummy " + Environment.NewLine +
                       "GROUP BY relatedinvoiceid,relateddetid,dets.col2 " + Environment.NewLine +
                       "ORDER BY relatedinvoiceid, dets.itemstring ) as fullTB GROUP BY C8,C9,C5,C2 ; " + Environment.NewLine;
            }
            else
            {
                // Other modes group by related invoice, related line and price. C5 is the group's
                // price, and C6 is the absolute sum of price times amount, where amount is Col1 or
                // the absolute quantity when Col1 is 0.
                MySQLClass.cmd1.CommandText = " SELECT dets.itemstring AS 'C1',dets.col2 AS 'C2',ROUND((SUM(dets.quantity)*-1),1) AS 'C3'  ,IF(SUM(dets.col1)=0,'-',SUM(dets.col1)) AS 'C4' , " + Environment.NewLine +
                        " FORMAT(ROUND(dets.price,2),2) AS 'C5', " + Environment.NewLine +
                        " FORMAT(ABS(SUM(dets.price * IF(dets.col1 = '0',(ABS(IFNULL(dets.quantity,0))),dets.col1) )), 2)AS 'C6' ,(@cnt := @cnt + 1) AS 'C7', " + Environment.NewLine +
                        " dets.relatedinvoiceid AS 'C8',dets.relateddetid AS 'C9' FROM " + Environment.NewLine +
                        " (SELECT itemstring, col2, det.quantity, col1, det.price, relatedinvoiceid, cdt.relateddetid FROM invoicesdet  AS det LEFT JOIN items AS itm ON itm.itemid = det.theitemid " + Environment.NewLine +
                        " LEFT JOIN costsdet AS cdt ON det.theinvoiceid = cdt.theinvoiceid " + Environment.NewLine +
                        " WHERE det.theinvoiceid IN(SELECT theinvoiceid FROM costsdet WHERE relatedinvoiceid IN(SELECT invoiceid FROM invoices WHERE invoicetype = 'Buy'))) " + Environment.NewLine +
                        " AS dets,(SELECT @cnt:= 0) AS dummy " + Environment.NewLine +
                        " GROUP BY relatedinvoiceid,relateddetid,dets.price " + Environment.NewLine +
                        " ORDER BY relatedinvoiceid, dets.itemstring; " + Environment.NewLine;
            }
            // The adapter runs cmd1 as it stands and returns the first result table.
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Sums Col1 of the lines whose costsdet rows point back to the given related invoice and
        /// line. The join matches both theinvoiceid and detid, so only the exact cost rows for that
        /// line count.
        /// </summary>
        public static double GetUsedWt(string invid, string detid)
        {
            MySQLClass.cmd1.CommandText = " SELECT SUM(col1) FROM invoicesdet AS id JOIN costsdet AS cd ON   id.theinvoiceid = cd.theinvoiceid AND id.detid = cd.detid  WHERE relatedinvoiceid = ?InvId AND relateddetid = ?RelDetId ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?InvId", invid));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?RelDetId", detid));
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            double val = 0;
            try
            {
                // When nothing matches, SUM yields NULL and GetDouble throws; the catch turns that
                // into 0. The finally still closes the reader.
                if (reader.Read())
                {
                    val = reader.GetDouble(0);
                }
            }
            catch
            {
                val = 0;
            }
            finally
            {
                reader.Close();
            }
            return val;
        }

        /// <summary>
        /// One row per invoice with the sum of moneyneg from moneydet rows of type 'C' under money
        /// rows of type 'Invoice_B'.
        /// </summary>
        public static DataTable GetAllInvCosts()
        {
            MySQLClass.cmd1.CommandText = " SELECT md.theinvoiceid ,SUM(moneyneg) FROM money AS m LEFT JOIN moneydet AS md ON m.moneyid = md.moneyid WHERE md.moneydettype = 'C' AND m.moneytype = 'Invoice_B' GROUP BY md.theinvoiceid";
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Lists the same 'C' cost rows one by one, skipping zero amounts. The label is the account
        /// name, followed by " - " and the detail text only when the detail is neither NULL nor
        /// empty.
        /// </summary>
        public static DataTable GetAllInvCostsDetails()
        {
            MySQLClass.cmd1.CommandText = " SELECT md.theinvoiceid ,concat(acc.accountstring,if(md.moneydetstring IS NULL or md.moneydetstring = '','',concat(' - ',md.moneydetstring))),format(md.moneyneg,2) FROM money AS m LEFT JOIN moneydet AS md ON m.moneyid = md.moneyid LEFT JOIN accounts as acc on md.theaccountid = acc.accountid WHERE md.moneydettype = 'C' AND m.moneytype = 'Invoice_B' AND moneyneg !=0 ";
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns, for each item in the comma list itemids, its NumRes best prices from positive
        /// lines, with the supplier account name. C5 marks the first row of each new item name. An
        /// AccId keeps only invoices of that account.
        /// </summary>
        public static DataTable OrderBestPrice(string itemids = "", string NumRes = "3", string OrderType = "ASC", string AccId = "")
        {
            MySQLClass.cmd1.Parameters.Clear();
            // The IN list is built as one parameter per id. This must come after Parameters.Clear,
            // because the helper appends to the collection.
            string itemParams = InListParameters(MySQLClass.cmd1, "itemid", itemids);
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?NumRes", NumRes));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId));
            // Only "DESC" (any case, surrounding spaces ignored) gives a descending order.
            // Anything else, including null, gives ASC, so only these two words ever reach the SQL
            // text.
            string sortOrder = "DESC".Equals(OrderType?.Trim(), StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            // The per-item rank uses session variables. @row_num restarts at 1 whenever theitemid
            // differs from the previous row (@q_id), so the inner ORDER BY theitemid, price is
            // what makes the ranking per item. Example: item A with prices 5, 6, 7, 9 and NumRes 3
            // gets ranks 1 to 4 and keeps 5, 6 and 7.
            MySQLClass.cmd1.CommandText = " SET @q_id := 0; " + Environment.NewLine +
                " SET @row_num := 0; " + Environment.NewLine +
                " SELECT @curRow := @curRow + 1 AS C1, it.itemstring AS C2,FORMAT(idet.price, 2) AS C3, acc.accountstring AS C4,'0' AS C5 " + Environment.NewLine +
                " FROM items AS it JOIN " + Environment.NewLine +
                " ( " + Environment.NewLine +
                " SELECT * FROM (" + Environment.NewLine +
                " SELECT @row_num:= CASE WHEN @q_id = theitemid THEN @row_num +1 ELSE 1 END AS rn, @q_id := theitemid AS qid, RS1.* FROM ( " + Environment.NewLine +
                " SELECT DISTINCT theitemid, price, theinvoiceid " + Environment.NewLine +
                " FROM invoicesdet WHERE quantity > 0 AND theitemid IN (" + itemParams + ") " + Environment.NewLine +
                " ORDER BY theitemid, price " + sortOrder + ") AS RS1 " + Environment.NewLine +
                " ) AS invdet WHERE rn <= ?NumRes " + Environment.NewLine +
                " ) AS idet ON idet.theitemid = it.itemid" + Environment.NewLine +
                " JOIN invoices AS i ON idet.theinvoiceid = i.invoiceid" + Environment.NewLine +
                " JOIN accounts AS acc ON acc.accountid = i.theaccountid " + (string.IsNullOrWhiteSpace(AccId) ? "" : "AND i.theaccountid = ?AccId ") + Environment.NewLine +
                " JOIN(SELECT @curRow:= 0) r";
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dt = new DataTable();
            da.Fill(dt);
            // Starts at the second row: a row whose item name (C2) differs from the row above gets
            // C5 = "1". For names A, A, B the third row is flagged; the first row keeps the '0'
            // from the query.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["C2"].ToString() != dt.Rows[i - 1]["C2"].ToString())
                {
                    dt.Rows[i]["C5"] = "1";
                }
            }
            return dt;
        }

        /// <summary>
        /// Loads one line by invoice and DetId through the caller's command. Returns null when no
        /// row exists, and idetProfList is left empty.
        /// </summary>
        public static InvoicesDet retreiveInvoiceDet(long InvoiceId, int DetId, MySqlCommand cmd1)
        {
            InvoicesDet ret = null;
            cmd1.CommandText = "SELECT * FROM invoicesdet WHERE theInvoiceId = ?theInvoiceId AND DetId = ?DetID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceId));
            cmd1.Parameters.Add(new MySqlParameter("?DetId", DetId));

            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                ret = new InvoicesDet();
                ret.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                ret.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                // "as string" gives null for a DB NULL column instead of throwing, so these text
                // fields can come back null.
                ret.theItemId = reader["theItemId"] as string;
                ret.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                ret.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                ret.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                ret.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                ret.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                ret.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                ret.Col5 = reader["Col5"] as string;
                ret.Col6 = reader["Col6"] as string;
                ret.SPCol7 = reader["SPCol7"] as string;
                ret.SPCol8 = reader["SPCol8"] as string;
                ret.SPCol9 = reader["SPCol9"] as string;
                ret.Size = reader["Size"] as string;
                ret.Color = reader["Color"] as string;
                ret.tSize = reader["tSize"] as string;
                ret.tQnts = reader["tQnts"] as string;
                // UnitId, Note1 and Note2 are checked for DB NULL first, so they read as 0 or ""
                // rather than null.
                ret.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                ret.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                ret.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                ret.InvCost = reader["InvCost"] as string;
                ret.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                ret.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                ret.Used = reader.GetDouble(reader.GetOrdinal("Used"));
            }
            reader.Close();

            return ret;
        }

        /// <summary>
        /// Moves every line with StoreId 0 to the given store. It returns true when the update ran
        /// and false on any exception, which is swallowed.
        /// </summary>
        public static bool Repair(MySqlCommand cmd1, string StrId)
        {
            try
            {
                cmd1.CommandText = " UPDATE invoicesDet SET  StoreId = ?StrId where StoreId = '0' ";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?StrId", StrId));
                cmd1.ExecuteNonQuery();
                // When query saving is on, a literal copy of the statement is logged with the
                // store id escaped by MySqlHelper.EscapeString.
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(" UPDATE invoicesDet SET  StoreId = '" + MySqlHelper.EscapeString(StrId ?? "") + "' where StoreId = '0' ");
                return true;
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// Loads all lines of one invoice in DetId order, then attaches each line's profiles. Table
        /// allows another table with the same columns. A logid above 0 also requires that table's
        /// logid column to match. Errors are rethrown.
        /// </summary>
        public static List<InvoicesDet> retreiveInvoiceDetList(long InvoiceID, MySqlCommand cmd1, string Table = "invoicesdet", long logid = 0)
        {
            List<InvoicesDet> ret = new List<InvoicesDet>();
            // The logid condition and its parameter are added together only when logid > 0, so the
            // default 0 reads every row of the invoice.
            cmd1.CommandText = "SELECT * FROM " + Table + " WHERE theInvoiceId = ?theInvoiceId " + ((logid > 0) ? " AND logid = ?LogId " : "") + " ORDER BY DetId";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            if (logid > 0)
            {
                cmd1.Parameters.Add(new MySqlParameter("?LogId", logid));
            }
            MySqlDataReader reader = null;
            try
            {
                reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    InvoicesDet cur = new InvoicesDet();
                    cur.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                    cur.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                    cur.theItemId = reader["theItemId"] as string;
                    cur.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                    cur.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                    cur.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                    cur.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                    cur.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                    cur.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                    cur.Col5 = reader["Col5"] as string;
                    cur.Col6 = reader["Col6"] as string;
                    cur.SPCol7 = reader["SPCol7"] as string;
                    cur.SPCol8 = reader["SPCol8"] as string;
                    cur.SPCol9 = reader["SPCol9"] as string;
                    cur.Size = reader["Size"] as string;
                    cur.Color = reader["Color"] as string;
                    cur.tSize = reader["tSize"] as string;
                    cur.tQnts = reader["tQnts"] as string;
                    cur.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                    cur.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                    cur.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                    cur.InvCost = reader["InvCost"] as string;
                    cur.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                    cur.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                    cur.Used = reader.GetDouble(reader.GetOrdinal("Used"));
                    ret.Add(cur);
                }
                // The reader is closed before profiles are loaded, so no reader from this command
                // is open while those lookups run.
                reader.Close();

                // One profile query per line, keyed by invoice id, item id and DetId as strings.
                ret.ForEach(it => it.idetProfList = InvoicesDetProfiles.AllInvoicesDetProfiles(it.theInvoiceId.ToString(), it.theItemId, it.DetId.ToString()));
            }
            catch (Exception) { throw; }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

            return ret;
        }

        /// <summary>
        /// Empties invoicesdet and sets its AUTO_INCREMENT back to 1 in one batch. Any error is
        /// swallowed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM invoicesdet;ALTER TABLE invoicesdet AUTO_INCREMENT = 1;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sums absolute quantities of 'Sell' invoice lines dated between date1 and date2, one
        /// entry per item and price pair. Only theItemId, Quantity and Price are filled. On an
        /// error the entries read so far are returned.
        /// </summary>
        public static List<InvoicesDet> SellliAllInvoicesDet(string date1 = "", string date2 = "")
        {
            List<InvoicesDet> list = new List<InvoicesDet>();
            MySQLClass.cmd1.CommandText = " SELECT idet.theItemId,SUM(ABS(IDet.Quantity)),idet.price " +
                      " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " +
                      " WHERE DATE(i.InvoiceDate) BETWEEN DATE(?Date1) AND DATE(?Date2) " +
                      " AND i.invoicetype = 'Sell' " +
                      " GROUP BY idet.theItemId,IDet.Price " +
                      " ORDER BY i.invoiceid ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Date1", date1));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Date2", date2));
            try
            {
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    InvoicesDet cur = new InvoicesDet();
                    // Columns are read by position: 0 is the item, 1 the summed quantity, 2 the
                    // price.
                    cur.theItemId = reader.GetValue<string>(0);
                    cur.Quantity = reader.GetDouble(1);
                    cur.Price = reader.GetDouble(2);
                    list.Add(cur);
                }
                reader.Close();
            }
            catch
            {
            }
            return list;
        }

        /// <summary>
        /// Same mapping as the other retreiveInvoiceDetList overload, but rows are appended to the
        /// caller's list, there is no logid filter and profiles are not loaded.
        /// </summary>
        public static void retreiveInvoiceDetList(List<InvoicesDet> res, long InvoiceID, MySqlCommand cmd1, string Table = "invoicesdet")
        {
            cmd1.CommandText = "SELECT * FROM " + Table + " WHERE theInvoiceId = ?theInvoiceId ORDER BY DetId";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            MySqlDataReader reader = null;
            try
            {
                reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    InvoicesDet cur = new InvoicesDet();
                    cur.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                    cur.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                    cur.theItemId = reader["theItemId"] as string;
                    cur.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                    cur.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                    cur.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                    cur.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                    cur.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                    cur.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                    cur.Col5 = reader["Col5"] as string;
                    cur.Col6 = reader["Col6"] as string;
                    cur.SPCol7 = reader["SPCol7"] as string;
                    cur.SPCol8 = reader["SPCol8"] as string;
                    cur.SPCol9 = reader["SPCol9"] as string;
                    cur.Size = reader["Size"] as string;
                    cur.Color = reader["Color"] as string;
                    cur.tSize = reader["tSize"] as string;
                    cur.tQnts = reader["tQnts"] as string;
                    cur.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                    cur.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                    cur.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                    cur.InvCost = reader["InvCost"] as string;
                    cur.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                    cur.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                    cur.Used = reader.GetDouble(reader.GetOrdinal("Used"));
                    res.Add(cur);
                }
                reader.Close();
            }
            catch { throw; }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
        }

        /// <summary>
        /// Returns one invoice's lines as a flat string on the shared cmd3: Col4, Col5, item,
        /// absolute quantity, price and SPCol8 per line, each followed by HelperVars.SEP. Errors
        /// give the string built so far.
        /// </summary>
        public static string retreiveInvoiceDetListAND(string InvoiceID)
        {
            string res = "";
            // Empty Col4, Col5 and SpCol8 values come back as a single space, so no field between
            // separators is empty.
            MySQLClass.cmd3.CommandText = " SELECT if(col4 = '',' ',col4),if(col5 = '',' ',col5),theItemId,Quantity,Price,if(SpCol8 = '',' ',SpCol8) FROM invoicesdet" +
                                              " WHERE theInvoiceId = ?theInvoiceId ORDER BY DetId";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            try
            {
                MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();
                while (reader.Read())
                {
                    // Quantity is written as its absolute value, so a line of −3 appears as 3.
                    res += reader.GetValue<string>(0) + HelperVars.SEP + reader.GetValue<string>(1) + HelperVars.SEP
                        + reader.GetValue<string>(2) + HelperVars.SEP
                        + Math.Abs(reader.GetDouble(3)) + HelperVars.SEP
                        + reader.GetValue<string>(4) + HelperVars.SEP + reader.GetValue<string>(5) + HelperVars.SEP;
                }
                // Removes the final character, which is the trailing separator when SEP is one
                // character long.
                if (!string.IsNullOrWhiteSpace(res))
                {
                    res = res.Substring(0, res.Length - 1);
                }
                reader.Close();
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Lines of one item in one store that are stock-in (Quantity &gt; 0) and not fully used
        /// (Used differs from Quantity), oldest invoice and line first. storeId is a long, so it
        /// enters the SQL text as digits. Errors give a partial list.
        /// </summary>
        public static List<InvoicesDet> retriveInvoiceHasItem(string itemId, long storeId, MySqlCommand cmd1)
        {
            List<InvoicesDet> ret = new List<InvoicesDet>();
            cmd1.CommandText = " SELECT * FROM invoicesdet " +
                " WHERE theItemId = ?theItemId AND Used <> Quantity AND Quantity > 0 AND StoreId = " + storeId.ToString() +
                " ORDER BY theInvoiceId, DetId ;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));
            MySqlDataReader reader = null;
            try
            {
                reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    InvoicesDet cur = new InvoicesDet();
                    cur.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                    cur.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                    cur.theItemId = reader["theItemId"] as string;
                    cur.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                    cur.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                    cur.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                    cur.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                    cur.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                    cur.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                    cur.Col5 = reader["Col5"] as string;
                    cur.Col6 = reader["Col6"] as string;
                    cur.SPCol7 = reader["SPCol7"] as string;
                    cur.SPCol8 = reader["SPCol8"] as string;
                    cur.SPCol9 = reader["SPCol9"] as string;
                    cur.Size = reader["Size"] as string;
                    cur.Color = reader["Color"] as string;
                    cur.tSize = reader["tSize"] as string;
                    cur.tQnts = reader["tQnts"] as string;
                    cur.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                    cur.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                    cur.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                    cur.InvCost = reader["InvCost"] as string;
                    cur.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                    cur.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                    cur.Used = reader.GetDouble(reader.GetOrdinal("Used"));
                    ret.Add(cur);
                }
                reader.Close();
            }
            catch { }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

            return ret;
        }

        /// <summary>
        /// Returns lines of one item in one store that belong to 'Buy' invoices (and 'ReturnSell'
        /// when returnsell is set), ordered by invoice id and DetId. The cost methods walk this
        /// list in that order to allocate amounts first in, first out.
        /// </summary>
        public static List<InvoicesDet> GetBuyInvoiceDetailByItemIdAndStoreId(string itemId, long storeId, MySqlCommand cmd1, bool returnsell = false, string SizeStr = "", string ColorStr = "")
        {
            List<InvoicesDet> ret = new List<InvoicesDet>();
            // Only ?idetItemId is replaced; the rest of the collection is kept. Parameters the
            // caller already put on cmd1 therefore stay available to the ColorStr and SizeStr
            // fragments.
            if (cmd1.Parameters.Contains("?idetItemId"))
                cmd1.Parameters.RemoveAt("?idetItemId");
            cmd1.Parameters.Add(new MySqlParameter("?idetItemId", itemId));
            // ColorStr and SizeStr are pasted into the WHERE clause as they are, after the type
            // condition. They must be complete conditions that begin with AND, or be empty.
            cmd1.CommandText = " SELECT idet.* " + Environment.NewLine +
                               " FROM invoicesdet AS idet LEFT JOIN invoices AS i " + Environment.NewLine +
                               " ON idet.theInvoiceId = i.InvoiceId " + Environment.NewLine +
                               " WHERE idet.theItemId = ?idetItemId AND idet.StoreId = " + storeId.ToString() + " " + Environment.NewLine +
                               " AND (i.InvoiceType = 'Buy' " + (returnsell ? " OR i.InvoiceType = 'ReturnSell' " : " ") + ") " + Environment.NewLine +
                                ColorStr + SizeStr + Environment.NewLine +
                               " ORDER BY idet.theInvoiceId, idet.DetId ; ";

            MySqlDataReader reader = null;

            try
            {
                reader = cmd1.ExecuteReader();

                while (reader.Read())
                {
                    InvoicesDet cur = new InvoicesDet();
                    cur.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                    cur.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                    cur.theItemId = reader["theItemId"] as string;
                    cur.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                    cur.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                    cur.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                    cur.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                    cur.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                    cur.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                    cur.Col5 = reader["Col5"] as string;
                    cur.Col6 = reader["Col6"] as string;
                    cur.SPCol7 = reader["SPCol7"] as string;
                    cur.SPCol8 = reader["SPCol8"] as string;
                    cur.SPCol9 = reader["SPCol9"] as string;
                    cur.Size = reader["Size"] as string;
                    cur.Color = reader["Color"] as string;
                    cur.tSize = reader["tSize"] as string;
                    cur.tQnts = reader["tQnts"] as string;
                    cur.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                    cur.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                    cur.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                    cur.InvCost = reader["InvCost"] as string;
                    cur.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                    cur.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                    cur.Used = reader.GetDouble(reader.GetOrdinal("Used"));
                    ret.Add(cur);
                }

                reader.Close();
            }
            catch { }
            finally
            {
                // Closes the reader on every path, including the swallowed-error path; closing an
                // already closed reader is allowed.
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Net stock of an item: the sum of all its signed quantities, rounded to three places, 0
        /// when there are none or on error. A storeId of 0 covers all stores. AccID adds a join to
        /// invoices and filters by account. Empty itemColor, itemSize and unitid drop their
        /// filters; these must not be null, because Equals is called on them before the try.
        /// </summary>
        public static double FreeQuantityItem(string itemId, long storeId = 0, string itemColor = "", string itemSize = "", string AccID = "", string unitid = "")
        {
            double ret = 0;
            string stIdCond = "";
            // The store id is a long and is written into the SQL as digits; values of 0 or below
            // leave the filter out.
            if (storeId > 0)
            {
                stIdCond = " AND StoreId = " + storeId.ToString();
            }

            MySqlDataReader reader = null;
            // The colour filter is a suffix match, LIKE '%' + itemColor, so a stored "Dark Red"
            // also counts for "Red". The unitid filter compares spcol8 as a whole.
            MySQLClass.cmd1.CommandText = " SELECT IFNULL(ROUND(SUM(Quantity),3),0)  FROM invoicesdet" + (!string.IsNullOrWhiteSpace(AccID) ? " JOIN invoices ON invoiceid = theinvoiceid " : "") +
                " WHERE theItemId= ?theItemId " + stIdCond + (!string.IsNullOrWhiteSpace(AccID) ? " AND theaccountid = ?AccID " : "") + (itemColor.Equals("") ? "" : " AND Color LIKE CONCAT('%', ?itemColor) ") + (itemSize.Equals("") ? "" : " AND Size = ?itemSize ") + (unitid.Equals("") ? "" : " AND spcol8 = ?unitid ") + ";";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));
            // Every parameter is added even when its condition is absent. Unused ones are not
            // referenced by the text.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccID", AccID));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemColor", itemColor));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemSize", itemSize));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?unitid", unitid));

            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }

                reader.Close();
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Net quantity of one item over all matching lines, with optional filters given as
        /// strings. Empty StoreId, ColorStr, SizeStr or UnitId drop their filter, and an InvoiceId
        /// leaves that invoice's lines out of the sum. The caller's command is used when given,
        /// otherwise the shared cmd1.
        /// </summary>
        public static double FreeQuantityItem24(string theItemId, string StoreId = "", string ColorStr = "", string SizeStr = "", string UnitId = "", string InvoiceId = "", MySqlCommand cmd1 = null)
        {
            double ret = 0;
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            // The parameter values are captured first. Only afterwards are the same string
            // variables reused to hold the SQL fragments. Reversing this order would bind the
            // fragments as values.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", StoreId));
            cmd1.Parameters.Add(new MySqlParameter("?ColorStr", ColorStr));
            cmd1.Parameters.Add(new MySqlParameter("?SizeStr", SizeStr));
            cmd1.Parameters.Add(new MySqlParameter("?UnitId", UnitId));
            cmd1.Parameters.Add(new MySqlParameter("?InvoiceId", InvoiceId));
            StoreId = string.IsNullOrWhiteSpace(StoreId) ? "" : " AND idet.StoreId = ?StoreId ";
            // LOCATE returns 0 when the colour has no '█', so SUBSTR starts at position 1 and the
            // whole trimmed colour is compared. With a '█', only the text after the first one
            // counts.
            ColorStr = string.IsNullOrWhiteSpace(ColorStr) ? "" : " AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) +1)) = ?ColorStr ";
            SizeStr = string.IsNullOrWhiteSpace(SizeStr) ? "" : " AND idet.Size = ?SizeStr ";
            UnitId = string.IsNullOrWhiteSpace(UnitId) ? "" : " AND idet.UnitId = ?UnitId ";
            // Leaving out one invoice lets a quantity be computed without that invoice's own
            // lines.
            InvoiceId = string.IsNullOrWhiteSpace(InvoiceId) ? "" : " AND idet.theInvoiceid != ?InvoiceId ";
            MySqlDataReader reader = null;


            // Empty fragments leave blank lines in the interpolated SQL, which MySQL accepts.
            cmd1.CommandText = $@"
                    SELECT IFNULL(SUM(idet.quantity),0) AS qnt
                    FROM Invoicesdet AS idet
                    WHERE idet.theitemid = ?theItemId 
                    {InvoiceId} 
                    {StoreId} 
                    {ColorStr} 
                    {SizeStr} 
                    {UnitId} ;";

            try
            {
                reader = cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }

                reader.Close();
            }
            catch
            {
            }
            finally { if (reader != null) reader.Close(); }
            return ret;
        }

        /// <summary>
        /// Price from one 'Buy' line of the item that passes the same optional filters as
        /// FreeQuantityItem24, or 0 when none matches or on error. The same order applies:
        /// parameters are bound first, then the variables are turned into SQL fragments.
        /// </summary>
        public static double LastBuyPrice(string theItemId, string StoreId = "", string ColorStr = "", string SizeStr = "", string UnitId = "", string InvoiceId = "", MySqlCommand cmd1 = null)
        {
            double ret = 0;
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", StoreId));
            cmd1.Parameters.Add(new MySqlParameter("?ColorStr", ColorStr));
            cmd1.Parameters.Add(new MySqlParameter("?SizeStr", SizeStr));
            cmd1.Parameters.Add(new MySqlParameter("?UnitId", UnitId));
            cmd1.Parameters.Add(new MySqlParameter("?InvoiceId", InvoiceId));
            StoreId = string.IsNullOrWhiteSpace(StoreId) ? "" : " AND idet.StoreId = ?StoreId ";
            ColorStr = string.IsNullOrWhiteSpace(ColorStr) ? "" : " AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) +1)) = ?ColorStr ";
            SizeStr = string.IsNullOrWhiteSpace(SizeStr) ? "" : " AND idet.Size = ?SizeStr ";
            UnitId = string.IsNullOrWhiteSpace(UnitId) ? "" : " AND idet.UnitId = ?UnitId ";
            InvoiceId = string.IsNullOrWhiteSpace(InvoiceId) ? "" : " AND idet.theInvoiceid != ?InvoiceId ";
            MySqlDataReader reader = null;

            // "Last" here means the highest theinvoiceid, not the latest invoice date; LIMIT 1
            // keeps that single row.
            cmd1.CommandText = $@"
                    SELECT IFNULL(Price,0) AS prc
                    FROM Invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid
                    WHERE i.invoicetype = 'Buy' AND idet.theitemid = ?theItemId 
                    {InvoiceId} 
                    {StoreId} 
                    {ColorStr} 
                    {SizeStr} 
                    {UnitId} 
                    ORDER BY theinvoiceid DESC
                    LIMIT 1;";

            try
            {
                reader = cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }
                reader.Close();
            }
            catch
            {
                
            }
            finally { if (reader != null) reader.Close(); }
            return ret;
        }


        /// <summary>
        /// Sums quantities of the item on 'Buy' orders (ordersdet joined to orders), optionally for
        /// one store. When no line matches, SUM is NULL, GetDouble throws and the catch leaves the
        /// result at 0.
        /// </summary>
        public static double FreeOrderQuant(string itemId, long storeId = 0)
        {
            double ret = 0;
            string stIdCond = "";
            if (storeId > 0)
            {
                stIdCond = "AND StoreId = " + storeId.ToString();
            }

            MySqlDataReader reader = null;
            MySQLClass.cmd1.CommandText = "SELECT SUM(Quantity)  FROM ordersdet as odet JOIN orders as o on o.orderid = odet.theorderid " +
                                            " WHERE theItemId= ?theItemId " + stIdCond + " and o.OrderType = 'Buy';";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));

            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }

                reader.Close();
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Sums only the negative quantities of the item, so the result is 0 or below. The while
        /// loop reads the single aggregate row.
        /// </summary>
        public static double UsedQuantityItem(string itemId, long storeId = 0)
        {
            double ret = 0;
            string stIdCond = "";
            if (storeId > 0)
            {
                stIdCond = "AND StoreId = " + storeId.ToString();
            }
            MySqlDataReader reader = null;
            MySQLClass.cmd1.CommandText = "SELECT SUM(Quantity) FROM invoicesdet WHERE Quantity < 0 AND theItemId= ?theItemId " + stIdCond + ";";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }
                reader.Close();
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Sums the item's quantities with optional filters. InvType "Buy" keeps positive lines,
        /// "Sell" keeps negative lines, and any other value keeps both. Size and colour (suffix
        /// match) filters apply when given. A store id adds a store filter and, with ItemUnitId, a
        /// unit filter. AccId limits to one account's invoices, and invoiceid leaves that invoice
        /// out. The result is 0 on error.
        /// </summary>
        public static double GetItemQuantity(string itemId, string InvType, long storeId = 0, string ShoesSize = "", string ShoesColor = "", string ItemUnitId = "", string AccId = "", string invoiceid = "")
        {
            double ret = 0;
            string stIdCond = "";
            // InvType is compared with Equals, so it must not be null.
            if (InvType.Equals("Buy"))
            {
                stIdCond += " AND idet.Quantity > 0 ";
            }
            else if (InvType.Equals("Sell"))
            {
                stIdCond += " AND idet.Quantity < 0 ";
            }
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ShoesSize", ShoesSize));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ShoesColor", ShoesColor));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemUnitId", ItemUnitId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?invoiceid", invoiceid));
            // As in FreeQuantityItem24, the parameters were already added with the raw values, so
            // reusing ShoesSize and ShoesColor for SQL fragments does not change what is bound.
            if (!string.IsNullOrWhiteSpace(ShoesSize))
            {
                ShoesSize = " AND idet.Size = ?ShoesSize ";
            }

            if (!string.IsNullOrWhiteSpace(ShoesColor))
            {
                ShoesColor = " AND TRIM(idet.Color) LIKE CONCAT('%', ?ShoesColor) ";
            }

            // The unit filter on the text after the last '█' in spcol8 is inside this branch, so
            // it applies only when storeId > 0. The unit conversion in the SELECT applies whenever
            // ItemUnitId is given.
            if (storeId > 0)
            {
                stIdCond += " AND idet.StoreId = " + storeId.ToString() + (!string.IsNullOrWhiteSpace(ItemUnitId) ? " AND SUBSTRING_INDEX(idet.spcol8,'█',-1) = ?ItemUnitId " : "");
            }
            // With ItemUnitId, each quantity is divided by the number after the last '█' of
            // spcol7, except when spcol7 is 'IEU█1'. Example: quantity 24 with spcol7 ending in
            // '█12' adds 2. IFNULL turns the empty case into 0.
            MySQLClass.cmd1.CommandText = " SELECT " + (!string.IsNullOrWhiteSpace(ItemUnitId) ? " IFNULL(SUM(IF(spcol7 = 'IEU█1',Quantity,Quantity/SUBSTRING_INDEX(spcol7,'█',-1))),0) " : " IFNULL(SUM(Quantity),0) ") + " FROM invoicesdet AS idet" + (AccId != "" ? " JOIN invoices as i ON i.invoiceid = idet.theinvoiceid " : "") +
                " WHERE idet.theItemId = ?theItemId " + stIdCond + ShoesSize + ShoesColor + (AccId != "" ? " AND i.theaccountid = ?AccId " : "") + (invoiceid != "" ? " AND idet.theinvoiceid != ?invoiceid " : "");
            MySqlDataReader reader = null;

            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }

                reader.Close();
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Weight per parent for a comma list of parents. The inner query computes SUM(quantity) ×
        /// prop1 × prop2 for each item, and the outer query sums those per parent. Only the first
        /// row read is returned, so with several parents only one parent's total comes back, and 0
        /// when there are no rows or on error.
        /// </summary>
        public static double TotalWeight(string parentid)
        {
            MySQLClass.cmd1.Parameters.Clear();
            string parentParams = InListParameters(MySQLClass.cmd1, "parentid", parentid);
            // Example: an item under the parent with net quantity 10, prop1 2 and prop2 0.5 adds
            // 10 × 2 × 0.5 = 10 to its parent's weight.
            MySQLClass.cmd1.CommandText = " SELECT SUM(weight), itemparent FROM (" +
                                      " SELECT SUM(quantity) * prop1 * prop2 AS weight, itemparent FROM invoicesdet" +
                                      " JOIN items ON itemid = theitemid WHERE itemparent IN (" + parentParams + ") GROUP BY itemid" +
                                      " ) AS hh GROUP BY itemparent";

            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.Read())
                {
                    return reader.GetDouble(0);
                }
            }
            catch
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// Deletes all lines of one invoice from Table through the caller's command, logging start
        /// and end stages. It returns true on success; on an exception it logs the message and
        /// returns false instead of throwing.
        /// </summary>
        public static bool deleteInvoiceDetList(long InvoiceID, MySqlCommand cmd1, string Table = "invoicesdet")
        {
            try
            {
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "Start ", "Inner Invoice Delete Details");
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "Start ", "Inner Invoice Delete 1");
                cmd1.CommandText = "DELETE FROM " + Table + " WHERE theInvoiceId = ?theInvoiceId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = InvoiceID;
                cmd1.ExecuteNonQuery();
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "End ", "Inner Invoice Delete 1");
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "Start ", "Inner Invoice AUTO_INCREMENT");
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "End ", "Inner Invoice AUTO_INCREMENT");
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "End ", "Inner Invoice Delete Details");
                return true;
            }
            catch (Exception ex)
            {
                Jalmetro2024.Global24.StaticVars.LogStageInner("Invoice", InvoiceID.ToString(), "Error ", "Inner Invoice Delete Details" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Changes spcol8 from spold to spnew on every line of the item that currently holds spold.
        /// Lines with another spcol8 value are untouched.
        /// </summary>
        public static void updateIDetItemEquivalent(string theitemid, string spold, string spnew)
        {
            MySQLClass.cmd1.CommandText = "UPDATE invoicesdet SET spcol8 = ?spnew  WHERE theitemid = ?theitemid AND spcol8 = ?spold ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?spnew", spnew));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theitemid", theitemid));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?spold", spold));
            MySQLClass.cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Rewrites every stored column of the line picked by DetId and theInvoiceId, then replaces
        /// that line's profiles with idetProfList. The invoice id and DetId themselves cannot be
        /// changed this way. Any failure is swallowed, so the caller gets no signal.
        /// </summary>
        public void update(MySqlCommand cmd1)
        {
            try
            {
                // A DetId and invoice pair with no row updates nothing; the profile delete and
                // insert below still run.
                cmd1.CommandText = "UPDATE invoicesdet SET " +
                    " theItemId = ?theItemId, " +
                    " Quantity = ?Quantity, " +
                    " Status = ?Status, " +
                    " Col1 = ?Col1, " +
                    " Col2 = ?Col2, " +
                    " Col3 = ?Col3, " +
                    " Col4 = ?Col4, " +
                    " Col5 = ?Col5, " +
                    " Col6 = ?Col6, " +
                    " SPCol7 = ?SPCol7, " +
                    " SPCol8 = ?SPCol8, " +
                    " SPCol9 = ?SPCol9, " +
                    " Size = ?Size, " +
                    " Color = ?Color, " +
                    " tSize = ?tSize, " +
                    " tQnts = ?tQnts, " +
                    " UnitId = ?UnitId, " +
                    " Note1 = ?Note1, " +
                    " Note2 = ?Note2, " +
                    " InvCost = ?InvCost, " +
                    " Price = ?Price, " +
                    " StoreId = ?StoreId, " +
                    " Used = ?Used " +
                    " WHERE DetId = ?DetId AND theInvoiceId = ?theInvoiceId;";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = theInvoiceId;
                cmd1.Parameters.Add(new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                cmd1.Parameters.Add(new MySqlParameter("?Col1", MySqlDbType.Double)).Value = Col1;
                cmd1.Parameters.Add(new MySqlParameter("?Col2", MySqlDbType.Double)).Value = Col2;
                cmd1.Parameters.Add(new MySqlParameter("?Col3", MySqlDbType.Double)).Value = Col3;
                cmd1.Parameters.Add(new MySqlParameter("?Col4", MySqlDbType.Double)).Value = Col4;
                cmd1.Parameters.Add(new MySqlParameter("?Col5", MySqlDbType.String)).Value = Col5;
                cmd1.Parameters.Add(new MySqlParameter("?Col6", MySqlDbType.String)).Value = Col6;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol7", MySqlDbType.String)).Value = SPCol7;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol8", MySqlDbType.String)).Value = SPCol8;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol9", MySqlDbType.String)).Value = SPCol9;
                cmd1.Parameters.Add(new MySqlParameter("?Size", MySqlDbType.String)).Value = Size;
                // Trimmed here as in insert.
                cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.String)).Value = Color?.Trim();
                cmd1.Parameters.Add(new MySqlParameter("?tSize", MySqlDbType.String)).Value = tSize;
                cmd1.Parameters.Add(new MySqlParameter("?tQnts", MySqlDbType.String)).Value = tQnts;
                cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.Int64)).Value = UnitId;
                cmd1.Parameters.Add(new MySqlParameter("?Note1", MySqlDbType.String)).Value = Note1;
                cmd1.Parameters.Add(new MySqlParameter("?Note2", MySqlDbType.String)).Value = Note2;
                cmd1.Parameters.Add(new MySqlParameter("?InvCost", MySqlDbType.String)).Value = InvCost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Double)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.Int32)).Value = StoreId;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;

                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Double)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?Status", MySqlDbType.VarChar)).Value = Status;
                cmd1.Parameters.Add(new MySqlParameter("?Used", MySqlDbType.Double)).Value = Used;

                cmd1.ExecuteNonQuery();

                // Only this line's profiles are replaced; the other lines of the invoice keep theirs.
                cmd1.CommandText = "DELETE FROM invoicesdetprofiles WHERE theInvoiceId = ?theInvoiceId AND theDetId = ?DetId;";
                // The delete reuses the ?theInvoiceId and ?DetId parameters still bound from the
                // update above. That is why the collection is not cleared in between.
                cmd1.ExecuteNonQuery();

                // As in insert, each profile gets Id 0 and this line's keys, so all of them are
                // inserted as new rows.
                foreach (InvoicesDetProfiles prof in idetProfList)
                {
                    prof.Id = 0;
                    prof.theInvoiceId = theInvoiceId;
                    prof.theDetId = DetId;
                    prof.theItemId = theItemId;
                    prof.INSERT(cmd1);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes only the Used value of this line, matched by item, invoice and DetId. All three
        /// must still match the stored row, or nothing changes. Errors are swallowed, so a failed
        /// await still completes the task normally.
        /// </summary>
        public async Task UpdateUsed(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = "UPDATE invoicesdet SET used = ?Used WHERE theItemId = ?theItemId AND theinvoiceid = ?theInvoiceId AND DetId = ?DetId;";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?Used", MySqlDbType.Double)).Value = Used;
                cmd.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;
                cmd.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = theInvoiceId;
                cmd.Parameters.Add(new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                await cmd.ExecuteNonQueryAsync();
            }
            catch { }
        }

        /// <summary>
        /// Renames an item on every line from OldId to NewId. When query saving is on, an escaped
        /// literal copy is logged. Errors are swallowed.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {

            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE invoicesdet SET theItemId = ?NewId WHERE theItemId = ?OldId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?NewId", NewId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?OldId", OldId));
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries("UPDATE invoicesdet SET theItemId = '" + MySqlHelper.EscapeString(NewId ?? "") + "' WHERE theItemId = '" + MySqlHelper.EscapeString(OldId ?? "") + "';");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Convenience overload that discards the message. It returns true when there is a
        /// validation error.
        /// </summary>
        public bool checkValidationErrors()
        {
            string error = "";
            return checkValidationErrors(ref error);
        }

        /// <summary>
        /// Returns true when an error was found and fills error with the messages. A line with no
        /// item, or whose item equals the ItemId of a freshly constructed Items object, fails. The
        /// message is in Arabic and ends with a newline.
        /// </summary>
        public bool checkValidationErrors(ref string error)
        {
            error = "";
            if (string.IsNullOrWhiteSpace(theItemId) || theItemId.Equals(new Items().ItemId))
                error += "لا يمكن أن يكون جزء الطلبية بدون صنف محدد. \n";
            if (error.Equals(""))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Converts each order line with invoiceDetFromOrderDet, keeping the list order; CopyDet is
        /// passed to every conversion.
        /// </summary>
        public static List<InvoicesDet> getFromListOrderDet(List<OrdersDet> listidet, bool CopyDet = false)
        {
            List<InvoicesDet> listclone = new List<InvoicesDet>();
            listidet.ForEach(it => listclone.Add(invoiceDetFromOrderDet(it, CopyDet)));
            return listclone;
        }

        /// <summary>
        /// Builds an invoice line from an order line by copying field by field. Ids are copied only
        /// when CopyDet is set, and then theOrderId becomes theInvoiceId. Used is not copied, so it
        /// stays 0. Profiles are converted through FromListProfOrder with the same CopyDet flag.
        /// </summary>
        public static InvoicesDet invoiceDetFromOrderDet(OrdersDet orderdet, bool CopyDet = false)
        {
            InvoicesDet inv = new InvoicesDet();
            if (CopyDet)
            {
                inv.theInvoiceId = orderdet.theOrderId;
                inv.DetId = orderdet.DetId;
            }
            inv.Col1 = orderdet.Col1;
            inv.Col2 = orderdet.Col2;
            inv.Col3 = orderdet.Col3;
            inv.Col4 = orderdet.Col4;
            inv.Col5 = orderdet.Col5;
            inv.Col6 = orderdet.Col6;
            inv.SPCol7 = orderdet.SPCol7;
            inv.SPCol8 = orderdet.SPCol8;
            inv.SPCol9 = orderdet.SPCol9;
            inv.Size = orderdet.Size;
            inv.Color = orderdet.Color;
            inv.tSize = orderdet.tSize;
            inv.tQnts = orderdet.tQnts;
            inv.UnitId = orderdet.UnitId;
            inv.Note1 = orderdet.Note1;
            inv.Note2 = orderdet.Note2;
            inv.Price = orderdet.Price;
            inv.Quantity = orderdet.Quantity;
            inv.Status = orderdet.Status;
            inv.theItemId = orderdet.theItemId;
            inv.StoreId = orderdet.StoreId;
            inv.DumpVal = orderdet.DumpVal;
            inv.SerialDumpVal = orderdet.SerialDumpVal;
            inv.InvCost = orderdet.InvCost;
            // The profile list is produced by FromListProfOrder rather than shared with the order
            // line.
            inv.idetProfList = InvoicesDetProfiles.FromListProfOrder(orderdet.odetProfList, CopyDet);
            return inv;
        }

        /// <summary>
        /// Field-by-field copy of another invoice line. Ids are taken only when CopyDet is set.
        /// Used and DumpVal are not copied, so the copy has Used 0 and DumpVal "". Profiles go
        /// through FromListProf with the same flag.
        /// </summary>
        public static InvoicesDet invoiceDetFromInvoicedet(InvoicesDet invoicedet, bool CopyDet = false)
        {
            InvoicesDet inv = new InvoicesDet();
            if (CopyDet)
            {
                inv.theInvoiceId = invoicedet.theInvoiceId;
                inv.DetId = invoicedet.DetId;
            }
            inv.Col1 = invoicedet.Col1;
            inv.Col2 = invoicedet.Col2;
            inv.Col3 = invoicedet.Col3;
            inv.Col4 = invoicedet.Col4;
            inv.Col5 = invoicedet.Col5;
            inv.Col6 = invoicedet.Col6;
            inv.SPCol7 = invoicedet.SPCol7;
            inv.SPCol8 = invoicedet.SPCol8;
            inv.SPCol9 = invoicedet.SPCol9;
            inv.Size = invoicedet.Size;
            inv.Color = invoicedet.Color;
            inv.tSize = invoicedet.tSize;
            inv.tQnts = invoicedet.tQnts;
            inv.UnitId = invoicedet.UnitId;
            inv.Note1 = invoicedet.Note1;
            inv.Note2 = invoicedet.Note2;
            inv.Price = invoicedet.Price;
            inv.Quantity = invoicedet.Quantity;
            inv.Status = invoicedet.Status;
            inv.theItemId = invoicedet.theItemId;
            inv.StoreId = invoicedet.StoreId;
            inv.InvCost = invoicedet.InvCost;
            inv.SerialDumpVal = invoicedet.SerialDumpVal;
            inv.idetProfList = InvoicesDetProfiles.FromListProf(invoicedet.idetProfList, CopyDet);
            return inv;
        }

        /// <summary>
        /// Tells whether any line uses the item; the query returns 1 or 0. Errors give false.
        /// </summary>
        public bool CheckExistForItems(string ItemID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM invoicesdet WHERE theItemId = ?ItemID)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemID", ItemID));
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                // An EXISTS query always returns one row, so HasRows is true whenever the query
                // ran.
                if (reader.HasRows)
                {
                    reader.Read();
                    int ret = reader.GetInt32(0);
                    reader.Close();
                    if (ret == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns one invoice's lines in DetId order with the item name, quantity, invcost and
        /// price rounded to two places, under Arabic column captions ready for display.
        /// </summary>
        public static DataTable DTitemcosts(string invoiceid)
        {
            MySQLClass.cmd1.CommandText =
                "Select i.itemstring as 'الصنف',ROUND(idet.quantity,2) as 'الكمية',ROUND(idet.invcost,2) as 'السعر',ROUND(idet.price,2)  as 'التكلفة' " + Environment.NewLine +
                " FROM invoicesdet as idet join items as i " + Environment.NewLine +
                " ON idet.theitemid = i.itemid  WHERE theinvoiceid = ?invoiceid Order by detid; " + Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?invoiceid", invoiceid));
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet dset = new DataSet();
            da.Fill(dset);
            return dset.Tables[0];
        }

        /// <summary>
        /// Async export of lines for a store and profile, returning the line objects plus a comma
        /// list of their first column. The query has three UNION ALL parts. Lines older than the
        /// cutoff are collapsed into one positive and one negative row per item and store, or finer
        /// for items whose type is LIKE 'a_shoes'. Lines from the cutoff on are returned one by
        /// one.
        /// </summary>
        public static async Task<Tuple<List<InvoicesDet>, string>> ExportInvoicesDet(string StoreId, string ProfId, MySqlCommand cmd1 = null)
        {
            // Without a command the shared cmd3 is used.
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;
            string ids = "";
            bool shoes = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'", cmd1) != "";
            bool col5 = SystemOptions.GetVal("C#-Import-Zero-Price").Equals("Y");
            AndroidProfiles profile = AndroidProfiles.GetProfileById(ProfId, false, cmd1);
            // The look-back period comes from the profile's own option when the profile exists,
            // otherwise from the global system option.
            string InDays = profile == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", profile.ProfileID, cmd1);
            int InDay = 0;
            // A value containing "d" is read as days, for example "15d" gives 15. Any other value
            // is read as months of 30 days, for example "3" gives 90. A value that is not a number
            // makes Int32.Parse throw before the query runs.
            if (InDays.ToLower().Contains("d"))
            {
                InDay = Int32.Parse(InDays.ToLower().Replace("d", ""));
            }
            else
            {
                InDay = Int32.Parse(InDays) * 30;
            }

            // Average buy cost per item over 'Buy' and 'ReturnBuy' lines, weighted by quantity:
            // SUM(price×qty)/SUM(qty). Example: 2 at 10 and 3 at 20 give 80/5 = 16. When the
            // quantities sum to 0 the division is NULL in MySQL, and IFNULL falls back to the
            // plain average of prices.
            string CostTable = " JOIN (SELECT theitemid,IFNULL(SUM(idet.price * idet.Quantity)/SUM(idet.Quantity),SUM(idet.price)/COUNT(idet.theitemid)) AS price " +
                           " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " +
                           " WHERE invoicetype = 'Buy' || invoicetype = 'ReturnBuy' " +
                           " GROUP BY theitemid) AS cost ON cost.theitemid = idet.theitemid ";

            // Collapsed rows get theinvoiceid 0 and a DetId from the running @row counter. A UNION
            // takes its column names from the first SELECT, which is why the reader asks for the
            // CL1, CL3 and CL4 aliases set there. When the zero-price option is "Y", collapsed
            // rows carry price 0.
            string cmdString = " SELECT 0 AS theinvoiceid,(@row:=@row+1) AS 'DetId',SUM(idet.Quantity) AS qnt,idet.Status,IF(it.itemtype LIKE 'a_shoes' ,SUM(idet.Col1),idet.Col1) AS CL1, idet.Col2,IF(it.itemtype LIKE 'a_shoes' ,REPLACE(idet.tQnts,',','+'),idet.Col3) AS CL3,IF(it.itemtype LIKE 'a_shoes',idet.Col1,idet.Col4) AS CL4, " + Environment.NewLine +
                               " IFNULL(idet.Col5,' ') AS col5,IFNULL(idet.Col6,' ') AS col6,IFNULL(idet.spcol7,' ') AS spcol7,IFNULL(idet.spcol8,' ') AS spcol8,IFNULL(idet.spcol9,' ') AS spcol9, " + Environment.NewLine +
                               " IFNULL(idet.size,' ') AS size,IFNULL(TRIM(idet.Color),' ') AS color,IFNULL(idet.tsize,' ') AS tsize,IFNULL(idet.tqnts,' ') AS tqnts, " + Environment.NewLine +
                               (col5 ? "0" : "cost.price") + " AS price,idet.StoreId,idet.theItemId,idet.Used " + Environment.NewLine +
                               " FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + CostTable + " " + Environment.NewLine +
                               " JOIN items AS it ON it.itemid = idet.theitemid ,(SELECT @row := 0) r " + Environment.NewLine +
                               " WHERE DATE(i.invoicedate) < DATE(DATE_ADD(NOW(), INTERVAL -1*" + InDay.ToString() + " DAY)) " + Environment.NewLine +
                               " AND idet.theitemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                               (StoreId.Equals("0") ? " " : " AND idet.storeid = ?StoreId ") +
                               " GROUP BY idet.theitemid,idet.storeid,IF(it.itemtype LIKE 'a_shoes' ,Size,TRUE),IF(it.itemtype LIKE 'a_shoes' ,Color,TRUE),IF(it.itemtype LIKE 'a_shoes' ,tSize,TRUE),IF(it.itemtype LIKE 'a_shoes' ,tQnts,TRUE) " + Environment.NewLine +
                               " HAVING qnt > 0 " + Environment.NewLine +
                               " UNION ALL " + Environment.NewLine +
                               " SELECT 0 AS theinvoiceid,(@row:=@row+1) AS 'DetId',SUM(idet.Quantity) AS qnt,idet.Status,IF(it.itemtype LIKE 'a_shoes' ,SUM(idet.Col1),idet.Col1), idet.Col2,IF(it.itemtype LIKE 'a_shoes' ,REPLACE(idet.tQnts,',','+'),idet.Col3),IF(it.itemtype LIKE 'a_shoes',idet.Col1,idet.Col4), " + Environment.NewLine +
                               " IFNULL(idet.Col5,'') AS col5,IFNULL(idet.Col6,'') AS col6,IFNULL(idet.spcol7,'') AS spcol7,IFNULL(idet.spcol8,'') AS spcol8,IFNULL(idet.spcol9,'') AS spcol9, " + Environment.NewLine +
                               " IFNULL(idet.size,' ') AS size,IFNULL(TRIM(idet.Color),' ') AS color,IFNULL(idet.tsize,' ') AS tsize,IFNULL(idet.tqnts,' ') AS tqnts, " + Environment.NewLine +
                               (col5 ? "0" : "IFNULL(SUM(idet.price * idet.Quantity)/SUM(idet.Quantity),SUM(idet.price)/COUNT(idet.theitemid))") + " AS price,idet.StoreId,idet.theItemId,idet.Used " + Environment.NewLine +
                               " FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                               " JOIN items AS it ON it.itemid = idet.theitemid,(SELECT @row := 0) r " + Environment.NewLine +
                               " WHERE DATE(i.invoicedate) < DATE(DATE_ADD(NOW(), INTERVAL -1*" + InDay.ToString() + " DAY)) " + Environment.NewLine +
                               " AND idet.theitemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                               (StoreId.Equals("0") ? " " : " AND idet.storeid = ?StoreId ") +
                               " GROUP BY idet.theitemid,idet.storeid,IF(it.itemtype LIKE 'a_shoes' ,Size,TRUE),IF(it.itemtype LIKE 'a_shoes' ,Color,TRUE),IF(it.itemtype LIKE 'a_shoes' ,tSize,TRUE),IF(it.itemtype LIKE 'a_shoes' ,tQnts,TRUE) " + Environment.NewLine +
                               " HAVING qnt < 0 " + Environment.NewLine +
                               " UNION ALL " + Environment.NewLine +
                               " SELECT theinvoiceid,DetId,idet.Quantity AS qnt,idet.Status,idet.Col1,idet.Col2,idet.Col3,idet.Col4, " + Environment.NewLine +
                               " IFNULL(idet.Col5,'') AS col5,IFNULL(idet.Col6,'') AS col6,IFNULL(idet.spcol7,'') AS spcol7,IFNULL(idet.spcol8,'') AS spcol8,IFNULL(idet.spcol9,'') AS spcol9, " + Environment.NewLine +
                               " IFNULL(idet.size,' ') AS size,IFNULL(TRIM(idet.Color),' ') AS color,IFNULL(idet.tsize,' ') AS tsize,IFNULL(idet.tqnts,' ') AS tqnts, " + Environment.NewLine +
                               " idet.price,idet.StoreId,idet.theItemId,idet.Used " + Environment.NewLine +
                               " FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid,(SELECT @row := 0) r " + Environment.NewLine +
                               " WHERE DATE(i.invoicedate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + InDay.ToString() + " DAY)) " + Environment.NewLine +
                               " AND idet.theitemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                               (StoreId.Equals("0") ? " " : " AND idet.storeid = ?StoreId ") + Environment.NewLine +
                               " ORDER BY theinvoiceid ASC,DetId ASC; ";
            DbDataReader Reader = null;
            try
            {
                List<InvoicesDet> ListInvDet = new List<InvoicesDet>();
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", StoreId));
                // Only items whose id starts with the current user's ItemsRoot are exported; the
                // prefix is bound as a parameter.
                cmd1.Parameters.Add(new MySqlParameter("?ItemsRoot", $"{UserParameter.CurrentUser.ItemsRoot}"));
                cmd1.CommandText = cmdString;
                Reader = await cmd1.ExecuteReaderAsync();
                InvoicesDet CurInvDet = null;

                // Unlike the other loaders, this mapping leaves UnitId, Note1, Note2 and InvCost
                // at their constructor defaults.
                while (Reader.Read())
                {
                    // The first column is the invoice id, so collapsed rows add "0". Example: two
                    // collapsed rows and one recent line of invoice 15 give "0,0,15,".
                    ids += Reader.GetValue<string>(0) + ",";
                    CurInvDet = new InvoicesDet();
                    CurInvDet.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    CurInvDet.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    CurInvDet.theItemId = Reader["theItemId"] as string;
                    CurInvDet.Quantity = Reader.GetDouble(Reader.GetOrdinal("qnt"));
                    CurInvDet.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    CurInvDet.Col1 = Reader.GetDouble(Reader.GetOrdinal("CL1"));
                    CurInvDet.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    CurInvDet.Col3 = Reader.GetDouble(Reader.GetOrdinal("CL3"));
                    CurInvDet.Col4 = Reader.GetDouble(Reader.GetOrdinal("CL4"));
                    CurInvDet.Col5 = Reader["Col5"] as string;
                    CurInvDet.Col6 = Reader["Col6"] as string;
                    CurInvDet.SPCol7 = Reader["SPCol7"] as string;
                    CurInvDet.SPCol8 = Reader["SPCol8"] as string;
                    CurInvDet.SPCol9 = Reader["SPCol9"] as string;
                    CurInvDet.Size = Reader["Size"] as string;
                    CurInvDet.Color = Reader["Color"] as string;
                    CurInvDet.tSize = Reader["tSize"] as string;
                    CurInvDet.tQnts = Reader["tQnts"] as string;
                    CurInvDet.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    CurInvDet.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    CurInvDet.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    ListInvDet.Add(CurInvDet);
                }

                // Removes the trailing comma. With no rows the result is a single space rather
                // than an empty string.
                if (!ids.Trim().Equals(""))
                {
                    ids = ids.Substring(0, ids.Length - 1);
                }
                else
                {
                    ids = " ";
                }

                return new Tuple<List<InvoicesDet>, string>(ListInvDet, ids);
            }
            catch { throw; }
            finally { if (Reader != null) Reader.Close(); }
        }
        /// <summary>
        /// String-based variant of the export for the given command, or cmd3 when it is null.
        /// ret[0] holds the rows, with fields separated by SEPD2 and rows ended by SEPR2. ret[1]
        /// holds the comma list of first columns. The cutoff date is computed in C# and written
        /// into the SQL as a date string. On an error the exception is printed to the console and
        /// ret may still hold nulls.
        /// </summary>
        public static string[] AndroidInvoicesDet(string StoreId, string ProfId, MySqlCommand cmd1)
        {
            string[] ret = new string[2];
            string ids = "";
            // When at least one item has a type containing "Shoes", collapsed rows are also split
            // by size, colour, tSize and tQnts for a_shoes items; otherwise the grouping is only
            // by item and store.
            string groupbyStr = Functions.GetVal2("itemid", "items", "itemtype like '%Shoes%'", null) != "" ? " GROUP BY idet.theitemid,idet.storeid,IF(it.itemtype LIKE 'a_shoes' ,Size,TRUE),IF(it.itemtype LIKE 'a_shoes' ,Color,TRUE),IF(it.itemtype LIKE 'a_shoes' ,tSize,TRUE),IF(it.itemtype LIKE 'a_shoes' ,tQnts,TRUE) " : " GROUP BY idet.theitemid,idet.storeid ";
            bool useclearance = SystemOptions.GetVal("C#-Import-Zero-Price").Equals("Y");
            AndroidProfiles profile = AndroidProfiles.GetProfileById(ProfId, false, null);
            string InDays = profile == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", profile.ProfileID, null);
            int InDay = 0;
            if (InDays.ToLower().Contains("d"))
            {
                InDay = Int32.Parse(InDays.ToLower().Replace("d", ""));
            }
            else
            {
                InDay = Int32.Parse(InDays) * 30;
            }
            // Cutoff at midnight InDay days back. Example: InDay 90 means older lines are
            // collapsed and lines from that date onward are listed one by one.
            var before = DateTime.Now.Date.AddDays(InDay * -1);

            string CostTable = " JOIN (SELECT theitemid,IFNULL(SUM(idet.price * idet.Quantity)/SUM(idet.Quantity),SUM(idet.price)/COUNT(idet.theitemid)) AS price " +
                           " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " +
                           " WHERE invoicetype = 'Buy' || invoicetype = 'ReturnBuy' " +
                           " GROUP BY theitemid) AS cost ON cost.theitemid = idet.theitemid ";

            string cmdString = " SELECT 0 AS theinvoiceid,(@row:=@row+1) AS 'DetId',SUM(idet.Quantity) AS qnt,idet.Status,IF(it.itemtype LIKE 'a_shoes' ,SUM(idet.Col1),idet.Col1), idet.Col2,IF(it.itemtype LIKE 'a_shoes' ,REPLACE(idet.tQnts,',','+'),idet.Col3),IF(it.itemtype LIKE 'a_shoes',idet.Col1,idet.Col4), " + Environment.NewLine +
                               " IFNULL(idet.Col5,' ') AS col5,IFNULL(idet.Col6,' ') AS col6,IFNULL(idet.spcol7,' ') AS spcol7,IFNULL(idet.spcol8,' ') AS spcol8,IFNULL(idet.spcol9,' ') AS spcol9, " + Environment.NewLine +
                               " IFNULL(idet.size,' ') AS size,IFNULL(TRIM(idet.Color),' ') AS color,IFNULL(idet.tsize,' ') AS tsize,IFNULL(idet.tqnts,' ') AS tqnts, " + Environment.NewLine +
                               (useclearance ? "0" : "cost.price") + " AS price,idet.StoreId,idet.theItemId,idet.Used " + Environment.NewLine +
                               " FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + CostTable + " " + Environment.NewLine +
                               " JOIN items AS it ON it.itemid = idet.theitemid ,(SELECT @row := 0) r " + Environment.NewLine +
                               " WHERE DATE(i.invoicedate) < DATE('" + before.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                               " AND idet.theitemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                               (StoreId.Equals("0") ? " " : " AND idet.storeid = ?StoreId ") +
                               groupbyStr + Environment.NewLine +
                               " HAVING qnt > 0 " + Environment.NewLine +
                               " UNION ALL " + Environment.NewLine +
                               " SELECT 0 AS theinvoiceid,(@row:=@row+1) AS 'DetId',SUM(idet.Quantity) AS qnt,idet.Status,IF(it.itemtype LIKE 'a_shoes' ,SUM(idet.Col1),idet.Col1), idet.Col2,IF(it.itemtype LIKE 'a_shoes' ,REPLACE(idet.tQnts,',','+'),idet.Col3),IF(it.itemtype LIKE 'a_shoes',idet.Col1,idet.Col4), " + Environment.NewLine +
                               " IFNULL(idet.Col5,'') AS col5,IFNULL(idet.Col6,'') AS col6,IFNULL(idet.spcol7,'') AS spcol7,IFNULL(idet.spcol8,'') AS spcol8,IFNULL(idet.spcol9,'') AS spcol9, " + Environment.NewLine +
                               " IFNULL(idet.size,' ') AS size,IFNULL(TRIM(idet.Color),' ') AS color,IFNULL(idet.tsize,' ') AS tsize,IFNULL(idet.tqnts,' ') AS tqnts, " + Environment.NewLine +
                               (useclearance ? "0" : "IFNULL(SUM(idet.price * idet.Quantity)/SUM(idet.Quantity),SUM(idet.price)/COUNT(idet.theitemid))") + " AS price,idet.StoreId,idet.theItemId,idet.Used " + Environment.NewLine +
                               " FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                               " JOIN items AS it ON it.itemid = idet.theitemid,(SELECT @row := 0) r " + Environment.NewLine +
                               " WHERE DATE(i.invoicedate) < DATE('" + before.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                               " AND idet.theitemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                               (StoreId.Equals("0") ? " " : " AND idet.storeid = ?StoreId ") +
                               groupbyStr + Environment.NewLine +
                               " HAVING qnt < 0 " + Environment.NewLine +
                               " UNION ALL " + Environment.NewLine +
                               " SELECT theinvoiceid,DetId,idet.Quantity AS qnt,idet.Status,idet.Col1,idet.Col2,idet.Col3,idet.Col4, " + Environment.NewLine +
                               " IFNULL(idet.Col5,'') AS col5,IFNULL(idet.Col6,'') AS col6,IFNULL(idet.spcol7,'') AS spcol7,IFNULL(idet.spcol8,'') AS spcol8,IFNULL(idet.spcol9,'') AS spcol9, " + Environment.NewLine +
                               " IFNULL(idet.size,' ') AS size,IFNULL(TRIM(idet.Color),' ') AS color,IFNULL(idet.tsize,' ') AS tsize,IFNULL(idet.tqnts,' ') AS tqnts, " + Environment.NewLine +
                               " idet.price,idet.StoreId,idet.theItemId,idet.Used " + Environment.NewLine +
                               " FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid,(SELECT @row := 0) r " + Environment.NewLine +
                               " WHERE DATE(i.invoicedate) >= DATE('" + before.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                               " AND idet.theitemid LIKE CONCAT(?ItemsRoot, '%') " + Environment.NewLine +
                               (StoreId.Equals("0") ? " " : " AND idet.storeid = ?StoreId ") + Environment.NewLine +
                               " ORDER BY theinvoiceid ASC,DetId ASC; ";
            MySqlDataReader Reader = null;
            try
            {
                string idData = "";
                // The same SQL and parameters are bound to whichever command will run it, so the
                // two branches differ only in which command they use.
                if (cmd1 == null)
                {
                    MySQLClass.cmd3.Parameters.Clear();
                    MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?StoreId", StoreId));
                    MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?ItemsRoot", $"{UserParameter.CurrentUser.ItemsRoot}"));
                    MySQLClass.cmd3.CommandText = cmdString;
                    Reader = MySQLClass.cmd3.ExecuteReader();
                }
                else
                {
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.Add(new MySqlParameter("?StoreId", StoreId));
                    cmd1.Parameters.Add(new MySqlParameter("?ItemsRoot", $"{UserParameter.CurrentUser.ItemsRoot}"));
                    cmd1.CommandText = cmdString;
                    Reader = cmd1.ExecuteReader();
                }


                while (Reader.Read())
                {
                    ids += Reader.GetValue<string>(0) + ",";
                    // A row whose fields cannot be turned into text is printed to the console and
                    // left out of the data string, but its id was already added to ids above.
                    try
                    {
                        idData += Reader.GetValue<string>(0) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(1) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(2) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(3) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(4) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(5) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(6) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(7) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(8) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(9) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(10) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(11) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(12) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(13) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(14) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(15) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(16) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(17) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(18) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(19) + Global.HelperVars.SEPD2 +
                                  Reader.GetValue<string>(20) + Global.HelperVars.SEPR2;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                }

                // Drops the last character of the data, which is the final row end marker when
                // SEPR2 is a single character.
                if (!string.IsNullOrWhiteSpace(idData))
                {
                    idData = idData.Substring(0, idData.Length - 1);
                }
                if (!ids.Trim().Equals(""))
                {
                    ids = ids.Substring(0, ids.Length - 1);
                }
                else
                {
                    ids = " ";
                }
                ret[1] = ids;
                ret[0] = idData;
                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return ret;
        }

        public static double retreiveTotalPrice(string InvID, string detid, string theItemId)
        {
            MySQLClass.cmd1.CommandText = " SELECT IFNULL(SUM(idet.price*idet.quantity),0) FROM invoicesdet AS idet "
                                        + " WHERE idet.theinvoiceid = ?InvID AND idet.detid != ?detid ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?InvID", InvID));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?detid", detid));

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            double q = 0;
            if (reader.Read())
            {
                q = reader.GetDouble(0);
            }
            reader.Close();
            return q;
        }

        /// <summary>
        /// Splits amount of an item over its stock-in lines, oldest first, adding (quantity, price)
        /// pairs to ss. It returns "" on success, or an Arabic shortage message naming the item
        /// when the amount is not positive, net stock is below it, no stock-in lines exist, or the
        /// free quantity for the sell invoice is too small.
        /// </summary>
        public static string GetItemCosts_DontUse(List<Tuple<double, double>> ss, long SellInvoiceID, string itemId, double amount, long storeId, string AccID)
        {
            if (amount <= 0)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " )";
            }

            // Net stock across all stores; a shortfall message appends the missing amount, amount
            // − FreeQ.
            double FreeQ = FreeQuantityItem(itemId, 0, "", "", "", "");
            if (FreeQ < amount)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (amount - FreeQ).ToString();
            }

            List<InvoicesDet> invoicedetList = GetBuyInvoiceDetailByItemIdAndStoreId(itemId, storeId, MySQLClass.cmd1, false, "", "");
            if (invoicedetList.Count == 0)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " )";
            }

            // For an existing sell invoice, the free quantity includes what that invoice already
            // took, as computed by GetFreeQuantity.
            if (SellInvoiceID != 0)
            {
                double x1 = GetFreeQuantity(itemId, SellInvoiceID, invoicedetList);

                if (amount > x1)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (x1 - amount).ToString();
                }
            }

            List<CostsDet> retrieveCost = null;
            if (SellInvoiceID != 0)
            {
                retrieveCost = CostsDet.retreiveCostsDetList(SellInvoiceID, MySQLClass.cmd1);
            }

            double currentSold = amount;

            // First-in-first-out walk. Example: amount 10 over lines with 4 free at price 5 and 8
            // free at price 6 adds (4, 5), leaving 6 to place, then adds (6, 6), and the loop
            // stops once nothing is left.
            foreach (InvoicesDet invoicedet in invoicedetList)
            {
                double invoice_quantity_stateofcost = currentSold;
                double invoice_free = invoicedet.Quantity - invoicedet.Used;
                if (retrieveCost != null)
                {
                    // Cost rows of this sell invoice that already drew from this line are added
                    // back, rounded to one decimal. The invoice's own earlier allocation therefore
                    // counts as free again.
                    List<CostsDet> x = retrieveCost.FindAll(it => it.relatedInvoiceId == invoicedet.theInvoiceId && it.relatedDetId == invoicedet.DetId && it.theItemId == itemId);
                    if (x != null)
                    {
                        invoice_free = Math.Round(invoicedet.Quantity - invoicedet.Used + x.Sum(it => it.Quantity), 1);
                    }
                }

                currentSold -= invoice_free;

                if (invoice_free > 0)
                {
                    if (invoice_quantity_stateofcost > invoice_free)
                    {
                        ss.Add(new Tuple<double, double>(invoice_free, invoicedet.Price));
                    }
                    else
                    {
                        ss.Add(new Tuple<double, double>(invoice_quantity_stateofcost, invoicedet.Price));
                    }
                }

                if (currentSold <= 0)
                    break;
            }

            return "";
        }

        /// <summary>
        /// Sums an item's quantities by size and colour, depending on the flags. i == 1 uses size
        /// plus colour suffix for 'a_Shoes_SC' items. Otherwise SOC true uses size for 'a_Shoes_S',
        /// and SOC false uses the exact trimmed colour for 'a_Shoes_C'. The item type is part of
        /// the join, so a type mismatch gives 0.
        /// </summary>
        private static double GetShoesQuantity(string ItemId, string SSize, string SColor = "", int i = 0, bool SOC = true)
        {
            MySqlDataReader reader = null;

            if (i == 1)
            {
                MySQLClass.cmd1.CommandText = " SELECT IFNULL(SUM(quantity),0)  FROM invoicesdet AS idet" +
                                              " JOIN items as i ON i.itemid = idet.theitemid AND i.itemtype = 'a_Shoes_SC'" +
                                              " WHERE idet.theItemId = ?ItemId AND idet.Size = ?SSize AND TRIM(idet.Color) LIKE CONCAT('%', ?SColor);";
            }
            else if(SOC)
            {
                MySQLClass.cmd1.CommandText = " SELECT IFNULL(SUM(quantity),0)  FROM invoicesdet AS idet" + " JOIN items as i ON i.itemid = idet.theitemid AND i.itemtype = 'a_Shoes_S' " +
                                              " WHERE idet.theItemId= ?ItemId AND idet.Size = ?SSize;";
            }
            else
            {
                MySQLClass.cmd1.CommandText = " SELECT IFNULL(SUM(quantity),0)  FROM invoicesdet AS idet" + " JOIN items as i ON i.itemid = idet.theitemid AND i.itemtype = 'a_Shoes_C' " +
                                              " WHERE idet.theItemId = ?ItemId AND TRIM(idet.Color) = ?SColor;";
            }
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?SSize", SSize));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?SColor", SColor));
            double ret = 0;

            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetDouble(0);
                }
                reader.Close();
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Absolute total quantity of an account's lines where SPCOL7 is '1' and SPCOL8 is
        /// 'a_Gold'. With no matching lines the SQL returns '' instead of a number, and errors also
        /// leave "".
        /// </summary>
        public static string TotalGold(string AccId)
        {
            MySqlDataReader reader = null;

            string ret = "";

            try
            {
                MySQLClass.cmd1.CommandText = "Select IFNULL(ABS(SUM(Quantity)),'') from invoices as i JOIN invoicesdet AS Idet on i.invoiceid = idet.theinvoiceid where i.theaccountid = ?AccId AND SPCOL7 = '1' AND SPCOL8 = 'a_Gold';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId));
                reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.Read())
                {
                    ret = reader.GetValue<string>(0);
                }

                reader.Close();
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Checks stock for the item according to type, then allocates amount first in, first out
        /// exactly as GetItemCosts_DontUse does, filling ss with (quantity, price) pairs. It
        /// returns "" on success or an Arabic message with the item name, size or colour and the
        /// shortfall.
        /// </summary>
        public static string GetShoesItemCosts(List<Tuple<double, double>> ss, string type, int i, string SSize, string SColor, long SellInvoiceID, string itemId, double amount, long storeId, string AccID)
        {
            // Each type branch has two messages: one for negative stock and one for stock below
            // the amount. Both append amount − FreeQuantity. Example: stock −2 and amount 3 give
            // 5.
            if (type.Equals("a_Shoes_SC"))
            {
                double FreeQuantity = GetShoesQuantity(itemId, SSize, SColor, 1);
                if (FreeQuantity < 0)
                {
                    return "لا يوجد كميات بالمخزن ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " لــ " + SColor + " نــ " + SSize + " ) ك " + (amount - FreeQuantity).ToString();
                }
                else if (FreeQuantity < amount)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " لــ " + SColor + " نــ " + SSize + " ) ك " + (amount - FreeQuantity).ToString();
                }
            }
            else if (type.Equals("a_Shoes_S"))
            {
                // i is passed through, so i == 1 switches this size check to the size-and-colour
                // query.
                double FreeQuantity = GetShoesQuantity(itemId, SSize, "", i);
                if (FreeQuantity < 0)
                {
                    return "لا يوجد كميات بالمخزن ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " نــ " + SSize + " ) ك " + (amount - FreeQuantity).ToString();
                }
                else if (FreeQuantity < amount)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " نــ " + SSize + " ) ك " + (amount - FreeQuantity).ToString();
                }
            }
            else if (type.Equals("a_Shoes_C"))
            {
                double FreeQuantity = GetShoesQuantity(itemId, SSize, SColor, i, false);
                if (FreeQuantity < 0)
                {
                    return "لا يوجد كميات بالمخزن ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " لــ " + SColor + " ) ك " + (amount - FreeQuantity).ToString();
                }
                else if (FreeQuantity < amount)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " لــ " + SColor + " ) ك " + (amount - FreeQuantity).ToString();
                }
            }
            else if (type.Equals("a_store"))
            {
                // 'a_store' checks net stock over all stores. Any other type skips the stock check
                // and relies on the checks below.
                double FreeQuantity = FreeQuantityItem(itemId, 0, "", "", "", "");
                if (FreeQuantity < amount)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " لــ " + SSize + " ) ك " + (amount - FreeQuantity).ToString();
                }
            }

            // This check comes after the type checks, so a zero or negative amount can still be
            // reported by them first.
            if (amount <= 0)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " )";
            }

            List<InvoicesDet> invoicedetList = GetBuyInvoiceDetailByItemIdAndStoreId(itemId, storeId, MySQLClass.cmd1);

            if (invoicedetList.Count == 0)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " )";
            }
            if (SellInvoiceID != 0)
            {
                double x1 = GetFreeQuantity(itemId, SellInvoiceID, invoicedetList);

                if (amount > x1)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (x1 - amount).ToString();
                }
            }

            List<CostsDet> retrieveCost = null;
            if (SellInvoiceID != 0)
            {
                retrieveCost = CostsDet.retreiveCostsDetList(SellInvoiceID, MySQLClass.cmd1);
            }

            double currentSold = amount;

            foreach (InvoicesDet invoicedet in invoicedetList)
            {
                double invoice_quantity_stateofcost = currentSold;
                double invoice_free = invoicedet.Quantity - invoicedet.Used;
                if (retrieveCost != null)
                {
                    List<CostsDet> x = retrieveCost.FindAll(it => it.relatedInvoiceId == invoicedet.theInvoiceId && it.relatedDetId == invoicedet.DetId && it.theItemId == itemId);
                    if (x != null)
                    {
                        invoice_free = Math.Round(invoicedet.Quantity - invoicedet.Used + x.Sum(it => it.Quantity), 1);
                    }
                }

                currentSold -= invoice_free;

                if (invoice_free > 0)
                {
                    if (invoice_quantity_stateofcost > invoice_free)
                    {
                        ss.Add(new Tuple<double, double>(invoice_free, invoicedet.Price));
                    }
                    else
                    {
                        ss.Add(new Tuple<double, double>(invoice_quantity_stateofcost, invoicedet.Price));
                    }
                }

                if (currentSold <= 0)
                    break;
            }

            return "";
        }

        /// <summary>
        /// Same allocation as GetShoesItemCosts, but the only type-specific check is net stock for
        /// 'a_store'. It adds a final check: without a sell invoice, any amount left after walking
        /// every line, rounded to three places, is reported as a shortage.
        /// </summary>
        public static string GetItemProdCosts(List<Tuple<double, double>> ss, string type, int i, string SSize, string SColor, long SellInvoiceID, string itemId, double amount, long storeId, string AccID, string unitid = "")
        {
            if (type.Equals("a_store"))
            {
                double FreeQuantity = FreeQuantityItem(itemId, 0, "", "", "", "");
                if (FreeQuantity < amount)
                {
                    return "لا يوجد كميات من الصنف (" + Functions.GetVal("ItemString", "items", "itemid", itemId) + ") ك " + (amount - FreeQuantity).ToString();
                }
            }

            if (amount <= 0)
            {
                return "لا يوجد كميات من الصنف (" + Functions.GetVal("ItemString", "items", "itemid", itemId) + ")";
            }

            List<InvoicesDet> invoicedetList = GetBuyInvoiceDetailByItemIdAndStoreId(itemId, storeId, MySQLClass.cmd1);
            if (invoicedetList.Count == 0)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " )";
            }
            if (SellInvoiceID != 0)
            {
                double x1 = GetFreeQuantity(itemId, SellInvoiceID, invoicedetList);

                if (amount > x1)
                {
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (x1 - amount).ToString();
                }
            }

            List<CostsDet> retrieveCost = null;
            if (SellInvoiceID != 0)
            {
                retrieveCost = CostsDet.retreiveCostsDetList(SellInvoiceID, MySQLClass.cmd1);
            }

            double currentSold = amount;

            foreach (InvoicesDet invoicedet in invoicedetList)
            {
                double invoice_quantity_stateofcost = currentSold;
                double invoice_free = invoicedet.Quantity - invoicedet.Used;
                if (retrieveCost != null)
                {
                    List<CostsDet> x = retrieveCost.FindAll(it => it.relatedInvoiceId == invoicedet.theInvoiceId && it.relatedDetId == invoicedet.DetId && it.theItemId == itemId);
                    if (x != null)
                    {
                        invoice_free = Math.Round(invoicedet.Quantity - invoicedet.Used + x.Sum(it => it.Quantity), 1);
                    }
                }

                currentSold -= invoice_free;

                if (invoice_free > 0)
                {
                    if (invoice_quantity_stateofcost > invoice_free)
                    {
                        ss.Add(new Tuple<double, double>(invoice_free, invoicedet.Price));
                    }
                    else
                    {
                        ss.Add(new Tuple<double, double>(invoice_quantity_stateofcost, invoicedet.Price));
                    }
                }

                if (currentSold <= 0)
                    break;
            }

            // Example: amount 10 with only 7 free leaves currentSold 3. The message then appends
            // −3, even though pairs for the 7 were already added to ss.
            if (SellInvoiceID == 0 && Math.Round(currentSold, 3) > 0)
            {
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (-currentSold).ToString();
            }

            return "";
        }

        /// <summary>
        /// Free quantity for a sell invoice: the sum of Quantity − Used over the given lines, plus
        /// the quantities this invoice's cost rows hold for the item. Example: free 4 and 8 plus 3
        /// already held gives 15.
        /// </summary>
        private static double GetFreeQuantity(string itemId, long invoiceSellId, List<InvoicesDet> invoicedetList)
        {
            List<CostsDet> list = null;
            list = CostsDet.retreiveCostsDetList(invoiceSellId, MySQLClass.cmd1);
            double k1 = 0;
            double FreeQuantity = 0;
            if (list != null)
            {
                foreach (CostsDet l in list)
                {
                    if (l != null)
                    {
                        if (l.theItemId == itemId)
                            k1 += l.Quantity;
                    }
                }
            }
            foreach (InvoicesDet idet in invoicedetList)
            {
                double invoice_free = idet.Quantity - idet.Used;
                FreeQuantity += invoice_free;
            }
            FreeQuantity += k1;
            return FreeQuantity;
        }

        /// <summary>
        /// Turns a comma list into numbered parameters and returns their names joined by commas,
        /// ready for an IN (...) clause. Example: "a, 'b'" with prefix itemid adds ?itemid0 = a and
        /// ?itemid1 = b and returns "?itemid0,?itemid1". A blank list adds nothing and returns "".
        /// </summary>
        private static string InListParameters(MySqlCommand cmd, string prefix, string values)
        {
            if (string.IsNullOrWhiteSpace(values))
                return "";
            List<string> names = new List<string>();
            foreach (string part in values.Split(','))
            {
                string name = "?" + prefix + names.Count.ToString();
                // Each value is trimmed of spaces and of surrounding single or double quotes, so
                // lists written as SQL literals bind as plain values.
                cmd.Parameters.Add(new MySqlParameter(name, part.Trim().Trim('\'', '"')));
                names.Add(name);
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Text export of all lines of the given invoice ids, highest invoice first. Each row has
        /// 22 fields separated by SEPD2 and ends with SEPR2. A blank id list returns "" without
        /// querying.
        /// </summary>
        public static string ExportInvoicesDet(string Ids)
        {
            string ret = "";
            if (string.IsNullOrWhiteSpace(Ids))
            {
                return "";
            }
            MySQLClass.cmd1.Parameters.Clear();
            string idParams = InListParameters(MySQLClass.cmd1, "invId", Ids);
            MySQLClass.cmd1.CommandText = "Select theInvoiceId, DetId, Quantity, Status, Col1, Col2, Col3, Col4, Col5, Col6,SPCol7,SPCol8,SPCol9,size,color,tsize,tqnts,InvCost, Price, StoreId, theItemId,Used " + Environment.NewLine +
                " FROM invoicesdet AS idet" + Environment.NewLine +
                " Where idet.theinvoiceid IN (" + idParams + ")" + Environment.NewLine +
                " ORDER BY idet.theinvoiceid DESC;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                // Doubles are written with four decimals through ToString("0.0000"), which uses
                // the current culture's decimal separator. In SPCol8, SPCol9, tSize and tQnts
                // every comma is replaced by HelperVars.SEP; NULL text fields become "".
                ret += reader.GetValue<string>(0) + HelperVars.SEPD2 +
                       reader.GetValue<string>(1) + HelperVars.SEPD2 +
                       reader.GetDouble(2).ToString("0.0000") + HelperVars.SEPD2 +
                       reader.GetValue<string>(3) + HelperVars.SEPD2 +
                       reader.GetDouble(4).ToString("0.0000") + HelperVars.SEPD2 +
                       reader.GetDouble(5).ToString("0.0000") + HelperVars.SEPD2 +
                       reader.GetDouble(6).ToString("0.0000") + HelperVars.SEPD2 +
                       reader.GetDouble(7).ToString("0.0000") + HelperVars.SEPD2 +
                       (reader.IsDBNull(8) ? "" : reader.GetValue<string>(8)) + HelperVars.SEPD2 +
                       (reader.IsDBNull(9) ? "" : reader.GetValue<string>(9)) + HelperVars.SEPD2 +
                       (reader.IsDBNull(10) ? "" : reader.GetValue<string>(10)) + HelperVars.SEPD2 +
                       (reader.IsDBNull(11) ? "" : reader.GetValue<string>(11).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2 +
                       (reader.IsDBNull(12) ? "" : reader.GetValue<string>(12).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2 +
                       reader.GetValue<string>(13) + HelperVars.SEPD2 +
                       reader.GetValue<string>(14) + HelperVars.SEPD2 +
                       (reader.IsDBNull(15) ? "" : reader.GetValue<string>(15).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2 +
                       (reader.IsDBNull(16) ? "" : reader.GetValue<string>(16).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2 +
                       reader.GetValue<string>(17) + HelperVars.SEPD2 +
                       reader.GetDouble(18).ToString("0.0000") + HelperVars.SEPD2 +
                       reader.GetValue<string>(19) + HelperVars.SEPD2 +
                       reader.GetValue<string>(20) + HelperVars.SEPD2 +
                       reader.GetValue<string>(21) + HelperVars.SEPR2;
            }

            // Removes the final row end marker, assuming SEPR2 is one character long.
            if (!string.IsNullOrWhiteSpace(ret))
            {
                ret = ret.Substring(0, ret.Length - 1);
            }

            reader.Close();
            return ret;
        }

        /// <summary>
        /// Returns the column names that INFORMATION_SCHEMA lists for a table named invoicesdet, in
        /// the order the server returns them.
        /// </summary>
        public static List<string> listColName()
        {
            List<string> lists = new List<string>();
            MySQLClass.cmd1.CommandText = " SELECT COLUMN_NAME " +
                                          " FROM INFORMATION_SCHEMA.COLUMNS " +
                                          " WHERE TABLE_NAME = 'invoicesdet';";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                lists.Add(reader.GetValue<string>(0));
            }

            reader.Close();
            return lists;
        }

        /// <summary>
        /// Maps each invoice id in the comma list to one store id. When an invoice has lines in
        /// several stores, only the first pair read is kept.
        /// </summary>
        public static Dictionary<long, int> listInvStore(string invIds)
        {
            Dictionary<long, int> ret = new Dictionary<long, int>();
            MySQLClass.cmd1.Parameters.Clear();
            string invParams = InListParameters(MySQLClass.cmd1, "invId", invIds);
            MySQLClass.cmd1.CommandText = " SELECT DISTINCT theinvoiceid,storeid " +
                                          " FROM invoicesdet " +
                                          " WHERE theinvoiceid IN (" + invParams + ");";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                if (!ret.ContainsKey(reader.GetInt64(0)))
                    ret.Add(reader.GetInt64(0), reader.GetInt32(1));
            }

            reader.Close();
            return ret;
        }

        /// <summary>
        /// Builds a stock grid for 'a_Shoes_SC' items. Rows are "name|colour" keys from
        /// DicItemColor and columns are sizes from DicSize. Every cell starts at −1, so a
        /// combination that the query never returns stays −1, distinct from a real stock of 0.
        /// ITNames and ITColors must be SQL lists of quoted values; ITSizes is a plain comma list.
        /// DicNameId and DicIdCost are filled along the way.
        /// </summary>
        public static double[,] ReadDBData(Dictionary<string, int> DicItemColor, Dictionary<double, int> DicSize, Dictionary<string, string> DicNameId, Dictionary<string, double> DicIdCost, string ITNames, string ITColors, string ITSizes)
        {
            double[,] ret = new double[DicItemColor.Count, DicSize.Count];
            for (int i = 0; i < ret.GetLength(0); i++)
            {
                for (int j = 0; j < ret.GetLength(1); j++)
                {
                    ret[i, j] = -1;
                }
            }
            // The comma list of sizes becomes a multi-row INSERT into a temporary table. Example:
            // "38,39" becomes VALUES (38),(39). Cross-joining items, colours and sizes gives every
            // combination, and the LEFT JOIN adds quantities of lines whose size and the text
            // after '█' in their colour match, or whose size or colour is NULL.
            MySQLClass.cmd1.CommandText = "DROP TEMPORARY TABLE IF EXISTS sizes; " + Environment.NewLine +
                                          "CREATE TEMPORARY TABLE sizes " + Environment.NewLine +
                                          "(s VARCHAR(10) NOT NULL); " + Environment.NewLine +
                                          "INSERT INTO sizes VALUES (" + ITSizes.Replace(",", "),(") + "); " + Environment.NewLine +
                                          "SELECT i.itemstring,nt.notestypesstring AS 'اللون',s AS 'النمرة', SUM(IFNULL(invd.quantity, 0)) AS 'العدد المتبقي',i.itemid,i.itemcost " + Environment.NewLine +
                                          "FROM items AS i JOIN notestypes AS nt " + Environment.NewLine +
                                          "JOIN sizes " + Environment.NewLine +
                                          "LEFT JOIN invoicesdet AS invd " + Environment.NewLine +
                                          "ON I.itemid = invd.theitemid " + Environment.NewLine +
                                          "AND IFNULL(invd.Size, s) = s " + Environment.NewLine +
                                          "AND IF(invd.Color IS NULL, TRUE, TRIM(SUBSTR(invd.Color, LOCATE('█', invd.Color) + 1)) = nt.notestypesstring) " + Environment.NewLine +
                                          "WHERE i.itemtype = 'a_Shoes_SC' AND i.itemstring IN (" + ITNames + ") " + Environment.NewLine +
                                          "AND nt.notestypesstring IN (" + ITColors + ") " + Environment.NewLine +
                                          "GROUP BY I.itemid,s,nt.notestypesstring " + Environment.NewLine +
                                          "ORDER BY I.itemid,nt.notestypesstring,s ";
            MySqlDataReader readerRetrieve = MySQLClass.cmd1.ExecuteReader();
            while (readerRetrieve.Read())
            {
                string itemIdName = readerRetrieve.GetValue<string>(0).Trim();
                string itemIdColor = readerRetrieve.GetValue<string>(1).Trim();
                double size = readerRetrieve.GetDouble(2);
                double Qnts = readerRetrieve.GetDouble(3);
                string itemId = readerRetrieve.GetValue<string>(4).Trim();
                double cost = readerRetrieve.GetDouble(5);
                // Rows whose name and colour pair is not in DicItemColor are skipped. The first
                // item id and cost seen for a name are kept.
                if (DicItemColor.ContainsKey(itemIdName + "|" + itemIdColor))
                {
                    if (!DicNameId.ContainsKey(itemIdName))
                        DicNameId.Add(itemIdName, itemId);
                    if (!DicIdCost.ContainsKey(itemId))
                        DicIdCost.Add(itemId, cost);

                    // Every size the query returns must be a key of DicSize, or the indexer
                    // throws.
                    ret[DicItemColor[itemIdName + "|" + itemIdColor], DicSize[size]] = Qnts;
                }
            }
            readerRetrieve.Close();
            return ret;
        }

        /// <summary>
        /// Returns, for each money id in the comma list, the JSON objects of the invoice lines
        /// linked to it through moneydet rows with detid 1. Several lines of one money id are
        /// joined by commas, for example "{...},{...}". A blank list returns an empty dictionary.
        /// Errors are shown in a message box and the dictionary built so far is returned.
        /// </summary>
        public static Dictionary<string, string> GetInvoicesDetList(string ids, MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.cmd1;
            Dictionary<string, string> list = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(ids))
            {
                return list;
            }
            // Four extra columns feed Eqv, unit, unitquantity and unitprice. With the unit option
            // off they are fixed values. With it on they are 'Y', the number after the last '█' of
            // spcol7, spcol9, and that number times price.
            string AndroidUnitsActive = "'N','','0','0'";
            if (SystemOptions.GetVal("Items-Unit-Equivalent") == "Y")
                AndroidUnitsActive = "'Y',SUBSTRING_INDEX(spcol7,'█',-1),spcol9,SUBSTRING_INDEX(spcol7,'█',-1) * price";
            cmd.Parameters.Clear();
            string moneyParams = InListParameters(cmd, "moneyId", ids);
            cmd.CommandText = "SELECT MoneyId,theItemId,quantity,price,storeid," + AndroidUnitsActive + " ,it.itemcost,invoicesdet.detid " +
                              " FROM invoicesdet join moneydet on moneydet.theinvoiceid = invoicesdet.theinvoiceid " +
                              " JOIN items " +
                              " AS it ON it.itemid = invoicesdet.theitemid AND moneyid IN (" + moneyParams + ") AND moneydet.detid = 1 " +
                              " ORDER BY moneyid;";
            MySqlDataReader reader = null;
            string curJson = "";
            try
            {
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // Values are inserted as they come from the reader. MoneyId, storeid,
                    // unitprice and itemcost are written unquoted as JSON numbers, and the other
                    // values are written as quoted strings.
                    curJson = "{\"MoneyId\":" + reader.GetValue<string>(0) + ",\"theItemId\":\"" + reader.GetValue<string>(1) +
                              "\",\"quantity\":\"" + reader.GetValue<string>(2) + "\",\"price\":\"" + reader.GetValue<string>(3)
                               + "\",\"storeid\":" + reader.GetValue<string>(4) + ",\"Eqv\":\"" + reader.GetValue<string>(5)
                               + "\",\"unit\":\"" + reader.GetValue<string>(6) + "\",\"unitquantity\":\"" + reader.GetValue<string>(7) + "\",\"unitprice\":" + reader.GetValue<string>(8) + ",\"itemcost\":"
                               + reader.GetValue<string>(9) + "}";
                    // The first line of a money id starts its entry; later lines are appended
                    // after a comma.
                    if (list.ContainsKey(reader.GetValue<string>(reader.GetOrdinal("MoneyId"))))
                        list[reader.GetValue<string>(reader.GetOrdinal("MoneyId"))] += "," + curJson;
                    else
                        list.Add(reader.GetValue<string>(reader.GetOrdinal("MoneyId")), curJson);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return list;
        }


        /// <summary>
        /// Lines of an item joined to their invoice: negative lines when type is "Sell", positive
        /// lines for any other type. A store filter is added when storeId is not blank. Ordered by
        /// invoice and DetId; errors give a partial list.
        /// </summary>
        public static List<InvoicesDet> RetieveInvoiceItemId(string type, string itemId, string storeId, MySqlCommand cmd1)
        {
            List<InvoicesDet> ret = new List<InvoicesDet>();
            cmd1.CommandText = " SELECT * " + Environment.NewLine +
                                " FROM invoicesdet " + Environment.NewLine +
                                " JOIN invoices ON invoiceid = theinvoiceid " + Environment.NewLine +
                                " WHERE theItemId = ?theItemId " + Environment.NewLine +
                                " AND " + (type == "Sell" ? " Quantity < 0 " : " Quantity > 0 ") + " " + Environment.NewLine +
                                " " + (!string.IsNullOrWhiteSpace(storeId) ? " AND StoreId = ?StoreId " : "") + Environment.NewLine +
                                " ORDER BY theInvoiceId, DetId ;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", storeId));
            try
            {
                MySqlDataReader reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    InvoicesDet cur = new InvoicesDet();
                    cur.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                    cur.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                    cur.theItemId = reader["theItemId"] as string;
                    cur.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                    cur.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                    cur.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                    cur.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                    cur.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                    cur.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                    cur.Col5 = reader["Col5"] as string;
                    cur.Col6 = reader["Col6"] as string;
                    cur.SPCol7 = reader["SPCol7"] as string;
                    cur.SPCol8 = reader["SPCol8"] as string;
                    cur.SPCol9 = reader["SPCol9"] as string;
                    cur.Size = reader["Size"] as string;
                    cur.Color = reader["Color"] as string;
                    cur.tSize = reader["tSize"] as string;
                    cur.tQnts = reader["tQnts"] as string;
                    cur.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                    cur.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                    cur.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                    cur.InvCost = reader["InvCost"] as string;
                    cur.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                    cur.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                    cur.Used = reader.GetDouble(reader.GetOrdinal("Used"));
                    ret.Add(cur);
                }
                reader.Close();
            }
            catch { }

            return ret;
        }
        /// <summary>
        /// Async loader for stock-in lines of closed 'Buy' invoices that still have free quantity
        /// (Quantity − Used &gt; 0), optionally for one store. Lines are ordered by closing date,
        /// then invoice and DetId, so the earliest closed invoice comes first. Errors give the
        /// lines read so far.
        /// </summary>
        public static async Task<List<InvoicesDet>> BuyInvoiceClosedByItemId(string itemId, string storeId, MySqlCommand cmd1)
        {
            List<InvoicesDet> res = new List<InvoicesDet>();

            // OpType.Buy is interpolated into the SQL as the enum's name. invc.IsClosed alone is
            // the condition, so any non-zero value counts as closed.
            cmd1.CommandText = " SELECT idet.* " + Environment.NewLine +
                              " FROM invoicesdet AS idet " + Environment.NewLine +
                              " JOIN InvoiceClosed AS invc ON idet.theInvoiceId = invc.theinvoiceid " + Environment.NewLine +
                              $" WHERE invc.IsClosed AND invc.InvoiceType = '{OpType.Buy}' AND idet.theItemId = ?theItemId AND idet.Quantity > 0 AND (idet.Quantity - idet.Used) > 0 " + Environment.NewLine +
                               (!string.IsNullOrWhiteSpace(storeId) ? " AND idet.StoreId = ?StoreId " : "") + Environment.NewLine +
                               " ORDER BY invc.DateOfClosed ASC,idet.theInvoiceId, idet.DetId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", storeId));

            DbDataReader reader = null;
            try
            {
                reader = await cmd1.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    InvoicesDet cur = new InvoicesDet();
                    cur.DetId = reader.GetInt32(reader.GetOrdinal("DetId"));
                    cur.theInvoiceId = reader.GetInt64(reader.GetOrdinal("theInvoiceId"));
                    cur.theItemId = reader["theItemId"] as string;
                    cur.Quantity = reader.GetDouble(reader.GetOrdinal("Quantity"));
                    cur.Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                    cur.Col1 = reader.GetDouble(reader.GetOrdinal("Col1"));
                    cur.Col2 = reader.GetDouble(reader.GetOrdinal("Col2"));
                    cur.Col3 = reader.GetDouble(reader.GetOrdinal("Col3"));
                    cur.Col4 = reader.GetDouble(reader.GetOrdinal("Col4"));
                    cur.Col5 = reader["Col5"] as string;
                    cur.Col6 = reader["Col6"] as string;
                    cur.SPCol7 = reader["SPCol7"] as string;
                    cur.SPCol8 = reader["SPCol8"] as string;
                    cur.SPCol9 = reader["SPCol9"] as string;
                    cur.Size = reader["Size"] as string;
                    cur.Color = reader["Color"] as string;
                    cur.tSize = reader["tSize"] as string;
                    cur.tQnts = reader["tQnts"] as string;
                    cur.UnitId = reader.IsDBNull(reader.GetOrdinal("UnitId")) ? 0 : reader.GetInt64(reader.GetOrdinal("UnitId"));
                    cur.Note1 = reader.IsDBNull(reader.GetOrdinal("Note1")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note1"));
                    cur.Note2 = reader.IsDBNull(reader.GetOrdinal("Note2")) ? "" : reader.GetValue<string>(reader.GetOrdinal("Note2"));
                    cur.InvCost = reader["InvCost"] as string;
                    cur.Price = reader.GetDouble(reader.GetOrdinal("Price"));
                    cur.StoreId = reader.GetInt32(reader.GetOrdinal("StoreId"));
                    cur.Used = reader.GetDouble(reader.GetOrdinal("Used"));
                    res.Add(cur);
                }
            }
            catch { }
            finally { if (reader != null) reader.Close(); }

            return res;
        }
    }
}
