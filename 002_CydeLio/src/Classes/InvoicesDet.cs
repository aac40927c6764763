/*
 * Reads and writes invoice detail lines in the MySQL table invoicesdet, maps them to InvoicesDet
 * objects, and derives stock, cost and report figures from them. insert, update and UpdateUsed
 * write a single line through a command the caller passes in, and insert and update also rewrite
 * the line's profile rows from idetProfList. The static readers copy the same columns into new
 * objects, while the sum helpers add signed quantities, treating positive lines as the buying side
 * and negative lines as the selling side. Many static methods share Database.MySQLClass.Localcmd:
 * each clears its parameters, replaces its text and must close its reader before the next call
 * runs. AddInParameters turns a comma-separated string into numbered parameters for IN lists.
 * GetItemProdCosts walks buy lines in invoice order to split an amount into quantity and price
 * pairs.
 */
using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace CydeLio.Classes
{
    /// <summary>
    /// Holds one row of invoicesdet and its profile list in memory. Most properties map one to one
    /// onto table columns; DumpVal and SerialDumpVal are the exceptions, since insert and update
    /// never write them.
    /// </summary>
    [Serializable]
    public class InvoicesDet : ICloneable
    {
        /// <summary>
        /// Kept in memory only. The constructor sets it to empty and invoiceDetFromOrderDet fills
        /// it from an order line, but invoiceDetFromInvoicedet does not copy it.
        /// </summary>
        public string DumpVal { get; set; }
        /// <summary>
        /// Also kept in memory only. Unlike DumpVal it is copied by both invoiceDetFromOrderDet and
        /// invoiceDetFromInvoicedet; the constructor leaves it null.
        /// </summary>
        public string SerialDumpVal { get; set; }
        /// <summary>
        /// Key of the parent invoice. Together with DetId it selects the row in update, UpdateUsed
        /// and retreiveInvoiceDet, and insert copies it onto every profile in idetProfList.
        /// </summary>
        public long theInvoiceId { get; set; }
        /// <summary>
        /// Signed amount. The stock sums in this class add lines as they are, and GetItemQuantity
        /// and UsedQuantityItem treat positive values as buying and negative ones as selling. For
        /// example, a buy of 10 and a sale of -4 leave 6 in FreeQuantityItem.
        /// </summary>
        public double Quantity { get; set; }
        /// <summary>
        /// Starts as "B" from the constructor and is bound as Text on write.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// The cost reports use Col1 in place of the quantity when it is non-zero.
        /// GetInvoicesDetails multiplies price by Col1, or by the quantity when Col1 is 0, and
        /// GetUsedWt sums Col1.
        /// </summary>
        public double Col1 { get; set; }
        public double Col2 { get; set; }
        public double Col3 { get; set; }
        public double Col4 { get; set; }
        public string Col5 { get; set; }
        public string Col6 { get; set; }
        /// <summary>
        /// Several queries split this value on the '█' character and use the text after the last
        /// one as a number. GetItemQuantity divides quantities by it and GetInvoicesDetList
        /// multiplies it by the price; TotalGold instead compares the whole value with '1'.
        /// </summary>
        public string SPCol7 { get; set; }
        /// <summary>
        /// FreeQuantityItem compares the whole value with a unit id and TotalGold compares it with
        /// 'a_Gold', but GetItemQuantity uses only the part after the last '█'.
        /// updateIDetItemEquivalent rewrites it in bulk.
        /// </summary>
        public string SPCol8 { get; set; }
        /// <summary>
        /// GetInvoicesDetList reports it as "unitquantity" when the unit-equivalent option is on.
        /// </summary>
        public string SPCol9 { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// May hold a prefix that ends with '█'. FreeQuantityItem24, LastBuyPrice and ReadDBData
        /// compare only the trimmed text after the first '█'; insert and update store the value
        /// trimmed.
        /// </summary>
        public string Color { get; set; }
        /// <summary>
        /// ExportInvoicesDet replaces any commas in tSize, tQnts, SPCol8 and SPCol9 with
        /// HelperVars.SEP before writing them out.
        /// </summary>
        public string tSize { get; set; }
        public string tQnts { get; set; }
        /// <summary>
        /// Read back as 0 when the column is NULL.
        /// </summary>
        public long UnitId { get; set; }
        public string Note1 { get; set; }
        public string Note2 { get; set; }
        /// <summary>
        /// Kept as text and defaults to "0". DTitemcosts rounds it in SQL, so it is expected to
        /// hold a number.
        /// </summary>
        public string InvCost { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// Line number inside the invoice. A value of 0 or less makes insert let the database
        /// assign the id and read it back; DeleteAll restarts that counter at 1.
        /// </summary>
        public int DetId { get; set; }
        /// <summary>
        /// Store the line belongs to. Repair moves every line with store 0 to a given store.
        /// </summary>
        public int StoreId { get; set; }
        /// <summary>
        /// Required: checkValidationErrors reports an error when it is blank or equals the default
        /// ItemId of a new Items object.
        /// </summary>
        public string theItemId { get; set; }
        /// <summary>
        /// Part of Quantity already taken. Quantity - Used is the free remainder that
        /// GetItemProdCosts, GetFreeQuantity and BuyInvoiceClosedByItemId work from.
        /// </summary>
        public double Used { get; set; }

        /// <summary>
        /// Profiles owned by this line. insert and update write every entry under this line's
        /// invoice, DetId and item. Only the first retreiveInvoiceDetList overload loads them; the
        /// other readers leave the list empty.
        /// </summary>
        public List<InvoicesDetProfiles> idetProfList = new List<InvoicesDetProfiles>();

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares idetProfList with the original, so adding
        /// or changing profiles through one shows in the other. invoiceDetFromInvoicedet builds a
        /// copy with its own list instead.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The strings that insert writes start empty rather than null, so a fresh line stores
        /// empty text. theItemId and SerialDumpVal stay null, and DetId stays 0, which sends a new
        /// line down the auto-assign path in insert.
        /// </summary>
        public InvoicesDet()
        {
            SPCol9 = DumpVal = "";
            SPCol8 = SPCol7 = tSize = tQnts = Size = Color = "";
            UnitId = 0;
            Note2 = Note1 = "";
            InvCost = "0";
            Status = "B";
            Col5 = "";
            Col6 = "";
        }

        /// <summary>
        /// Writes this line to Table, then writes each profile in idetProfList with the same
        /// command. When DetId is 0 or less, the new id is read back into DetId before the profiles
        /// are written, so they point at the right line. The caller owns cmd1 and its connection,
        /// and the command's text and parameters are replaced.
        /// </summary>
        public void insert(MySqlCommand cmd1, string Table = "invoicesdet")
        {

            try
            {
                // Table is pasted into the SQL instead of being bound, so it must name a table
                // that has all of these columns. The values themselves travel as ?-named
                // parameters.
                cmd1.CommandText = "INSERT INTO " + Table +
                                 "(theInvoiceId, DetId, Quantity, `Status`, Col1, Col2, Col3, Col4, Col5, Col6,SPCol7,SPCol8,SPCol9,Size,Color,tSize,tQnts,UnitId,Note1,Note2,InvCost, Price, StoreId, theItemId,Used" + " ) " +
                                    "VALUES (?theInvoiceId, ?DetId, ?Quantity, ?Status, ?Col1, ?Col2, ?Col3, ?Col4, ?Col5, ?Col6,?SPCol7,?SPCol8,?SPCol9,?Size,?Color,?tSize,?tQnts,?UnitId,?Note1,?Note2,?InvCost, ?Price, ?StoreId, ?theItemId,?Used" + " );";
                // The appended SELECT makes the command return the id MySQL generated for the
                // insert. With DetId 0, the auto-increment column supplies that id.
                if (DetId <= 0)
                    cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The command is shared with earlier calls, so its old parameters are dropped
                // first; keeping them would send duplicate names.
                cmd1.Parameters.Clear();

                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = theInvoiceId;
                cmd1.Parameters.Add(new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                cmd1.Parameters.Add(new MySqlParameter("?Col1", MySqlDbType.Decimal)).Value = Col1;
                cmd1.Parameters.Add(new MySqlParameter("?Col2", MySqlDbType.Decimal)).Value = Col2;
                cmd1.Parameters.Add(new MySqlParameter("?Col3", MySqlDbType.Decimal)).Value = Col3;
                cmd1.Parameters.Add(new MySqlParameter("?Col4", MySqlDbType.Decimal)).Value = Col4;
                cmd1.Parameters.Add(new MySqlParameter("?Col5", MySqlDbType.VarChar, 255)).Value = Col5;
                cmd1.Parameters.Add(new MySqlParameter("?Col6", MySqlDbType.VarChar, 255)).Value = Col6;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol7", MySqlDbType.VarChar, 255)).Value = SPCol7;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol8", MySqlDbType.VarChar, 255)).Value = SPCol8;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol9", MySqlDbType.VarChar, 255)).Value = SPCol9;
                cmd1.Parameters.Add(new MySqlParameter("?Size", MySqlDbType.VarChar, 255)).Value = Size;
                // Trimmed on write; the ?. operator leaves a null color as null.
                cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.VarChar, 255)).Value = Color?.Trim();
                cmd1.Parameters.Add(new MySqlParameter("?tSize", MySqlDbType.VarChar, 255)).Value = tSize;
                cmd1.Parameters.Add(new MySqlParameter("?tQnts", MySqlDbType.VarChar, 255)).Value = tQnts;
                cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.Int64)).Value = UnitId;
                cmd1.Parameters.Add(new MySqlParameter("?Note1", MySqlDbType.VarChar, 255)).Value = Note1;
                cmd1.Parameters.Add(new MySqlParameter("?Note2", MySqlDbType.VarChar, 255)).Value = Note2;
                cmd1.Parameters.Add(new MySqlParameter("?InvCost", MySqlDbType.VarChar, 255)).Value = InvCost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Decimal)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.Int32)).Value = StoreId;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.Text)).Value = theItemId;
                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Decimal)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?Status", MySqlDbType.Text)).Value = Status;
                cmd1.Parameters.Add(new MySqlParameter("?Used", MySqlDbType.Decimal)).Value = Used;

                // ExecuteScalar returns the first value of the first result set. The INSERT
                // returns none, so that value is the LAST_INSERT_ID row, which Convert.ToInt32
                // narrows to the int DetId.
                if (DetId <= 0)
                    DetId = Convert.ToInt32(cmd1.ExecuteScalar());
                else
                    cmd1.ExecuteNonQuery();

                // Runs only after the line exists, so each profile gets the final DetId. Each
                // INSERT call reuses cmd1, so the line's command text and parameters are gone
                // after the first pass of this loop.
                foreach (var dt in idetProfList)
                {
                    dt.Id = 0;
                    dt.theInvoiceId = theInvoiceId;
                    dt.theDetId = DetId;
                    dt.theItemId = theItemId;
                    dt.INSERT(cmd1);
                }

            }
            catch (MySqlException ex)
            {
                // Builds a copy of the SQL with each parameter name replaced by its value, or by
                // "null". Any failure while doing this is swallowed, so the MySqlException below
                // is the one that leaves the method.
                String cmdStr = "";
                try
                {
                    cmdStr = cmd1.CommandText;
                    foreach (MySqlParameter x in cmd1.Parameters)
                    {
                        cmdStr = cmdStr.Replace(x.ParameterName, x.Value == null ? "null" : x.Value.ToString());
                    }
                }
                catch { }

                // Only MySqlException reaches this handler and it is rethrown to the caller. Other
                // exception types skip the handler and propagate unchanged.
                throw ex;
            }
        }
        public static DataTable GetInvoicesDetails(int mod = 0)
        {
            if (mod == 0)
            {
                // One row per line and cost link. C3 is the quantity negated and rounded to one
                // place, C4 shows '-' when Col1 is 0, and C6 is price times Col1, or times the
                // negated quantity when Col1 is 0. Example: price 10, quantity -3 and Col1 0 give
                // C3 = 3, C4 = '-', C5 = "10.00" and C6 = "30.00".
                Database.MySQLClass.Localcmd.CommandText = " SELECT dets.itemstring AS 'C1',dets.col2 AS 'C2',ROUND((dets.quantity*-1),1) AS 'C3'  ,IF(dets.col1 = 0,'-',dets.col1) AS 'C4' ,FORMAT(Round(dets.price,2),2) AS 'C5' ,  "
                +Environment.NewLine + "FORMAT((dets.price * IF(dets.Col1 = '0', (dets.quantity *-1), (dets.Col1))), 2) AS 'C6'  ,(@cnt := @cnt + 1) AS 'C7', "
                +Environment.NewLine + "dets.relatedinvoiceid AS 'C8',' ' AS 'C9' FROM "
                +Environment.NewLine + "(SELECT itemstring, col2, det.quantity, col1, det.price, relatedinvoiceid FROM invoicesdet  AS det LEFT JOIN items AS itm ON itm.itemid = det.theitemid LEFT JOIN costsdet AS cdt ON det.theinvoiceid = cdt.theinvoiceid "
                +Environment.NewLine + "WHERE det.theinvoiceid IN(SELECT theinvoiceid FROM costsdet WHERE relatedinvoiceid IN(SELECT invoiceid FROM invoices WHERE invoicetype = 'Buy'))) "
                +Environment.NewLine + "AS dets,(SELECT @cnt:= 0) AS dummy ORDER BY relatedinvoiceid,dets.itemstring; "
                +Environment.NewLine;
            }
            else if (mod == 1)
            {
                // C5 is an average price weighted by Col1, or by the absolute quantity when Col1
                // is 0. The summed line values are divided by the summed Col1 if that is non-zero,
                // otherwise by the summed absolute quantities. Example: price 10 with quantity -2
                // and price 16 with quantity -1, both with Col1 0, give (20+16)/3 = "12.00". The
                // outer query groups the result again by C8, C9, C5 and C2.
                Database.MySQLClass.Localcmd.CommandText = " SELECT * FROM ( SELECT dets.itemstring AS 'C1',dets.col2 AS 'C2',ROUND((SUM(ABS(dets.quantity))),1) AS 'C3'  ,IF(SUM(dets.col1)=0,'-',SUM(dets.col1)) AS 'C4' , "
                +Environment.NewLine + "FORMAT(ROUND(SUM(dets.price*IF(dets.col1 ='0',ABS(dets.quantity),dets.col1))/IF(SUM(IFNULL(COL1,0)) !=0,SUM(IFNULL(dets.COL1,0)),SUM(ABS(IFNULL(dets.quantity,0)))),2),2) AS 'C5' , "
                +Environment.NewLine + "SUM(dets.price * IF(IFNULL(dets.col1,0) = 0,ABS(ABS(IFNULL(dets.quantity,0))),IFNULL(dets.col1,0))) AS 'C6'"
                +Environment.NewLine + ",(@cnt := @cnt + 1) AS 'C7', "
                +Environment.NewLine + "dets.relatedinvoiceid AS 'C8',dets.relateddetid AS 'C9' FROM "
                +Environment.NewLine + "(SELECT itemstring, col2, det.quantity, col1, det.price, relatedinvoiceid, cdt.relateddetid FROM invoicesdet  AS det LEFT JOIN items AS itm ON itm.itemid = det.theitemid LEFT JOIN costsdet AS cdt ON det.theinvoiceid = cdt.theinvoiceid "
                +Environment.NewLine + "WHERE det.theinvoiceid IN(SELECT theinvoiceid FROM costsdet WHERE relatedinvoiceid IN(SELECT invoiceid FROM invoices WHERE invoicetype = 'Buy'))) "
                +Environment.NewLine + "AS dets,(SELECT @cnt:= 0) AS dummy "
                +Environment.NewLine + "GROUP BY relatedinvoiceid,relateddetid,dets.col2 "
                +Environment.NewLine + "ORDER BY relatedinvoiceid, dets.itemstring ) as fullTB GROUP BY C8,C9,C5,C2 ; "
                +Environment.NewLine;
            }
            else
            {
                // Groups by related invoice, related line and price, so each price within a
                // related line gets its own row. C3 is the negated summed quantity and C6 is the
                // absolute summed value formatted to two places.
                Database.MySQLClass.Localcmd.CommandText = " SELECT dets.itemstring AS 'C1',dets.col2 AS 'C2',ROUND((SUM(dets.quantity)*-1),1) AS 'C3'  ,IF(SUM(dets.col1)=0,'-',SUM(dets.col1)) AS 'C4' , "
                +Environment.NewLine + " FORMAT(ROUND(dets.price,2),2) AS 'C5', "
                +Environment.NewLine + " FORMAT(ABS(SUM(dets.price * IF(dets.col1 = '0',(ABS(IFNULL(dets.quantity,0))),dets.col1) )), 2)AS 'C6' ,(@cnt := @cnt + 1) AS 'C7', "
                +Environment.NewLine + " dets.relatedinvoiceid AS 'C8',dets.relateddetid AS 'C9' FROM "
                +Environment.NewLine + " (SELECT itemstring, col2, det.quantity, col1, det.price, relatedinvoiceid, cdt.relateddetid FROM invoicesdet  AS det LEFT JOIN items AS itm ON itm.itemid = det.theitemid "
                +Environment.NewLine + " LEFT JOIN costsdet AS cdt ON det.theinvoiceid = cdt.theinvoiceid "
                +Environment.NewLine + " WHERE det.theinvoiceid IN(SELECT theinvoiceid FROM costsdet WHERE relatedinvoiceid IN(SELECT invoiceid FROM invoices WHERE invoicetype = 'Buy'))) "
                +Environment.NewLine + " AS dets,(SELECT @cnt:= 0) AS dummy "
                +Environment.NewLine + " GROUP BY relatedinvoiceid,relateddetid,dets.price "
                +Environment.NewLine + " ORDER BY relatedinvoiceid, dets.itemstring; "
                +Environment.NewLine;
            }

            // The adapter runs whatever text Localcmd now holds. The report queries take no
            // parameters, so any left over from earlier calls are not referenced.
            MySqlDataAdapter da = new MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }
        /// <summary>
        /// Sums Col1 over the lines that cost entries tie to one related buy line, matching on
        /// invoice and DetId.
        /// </summary>
        public static double GetUsedWt(string invid, string detid)
        {
            Database.MySQLClass.Localcmd.CommandText = " SELECT SUM(col1) FROM invoicesdet AS id JOIN costsdet AS cd ON   id.theinvoiceid = cd.theinvoiceid AND id.detid = cd.detid  WHERE relatedinvoiceid = ?invid AND relateddetid = ?detid ";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?invid", invid));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?detid", detid));
            var reader = Database.MySQLClass.Localcmd.ExecuteReader();
            double val = 0;
            try
            {
                // When nothing matches, SUM returns NULL, GetDouble throws, and the catch turns
                // that into 0.
                if (reader.Read())
                    val = reader.GetDouble(0);
            }
            catch { val = 0; }
            finally { reader.Close(); }
            return val;
        }
        /// <summary>
        /// Returns, per invoice, the summed moneyneg of the 'C' money details on 'Invoice_B'
        /// records. The second column has no alias, so callers address it by position.
        /// </summary>
        public static DataTable GetAllInvCosts()
        {
            Database.MySQLClass.Localcmd.CommandText = " SELECT md.theinvoiceid ,SUM(moneyneg) FROM money AS m LEFT JOIN moneydet AS md ON m.moneyid = md.moneyid WHERE md.moneydettype = 'C' AND m.moneytype = 'Invoice_B' GROUP BY md.theinvoiceid";

            MySqlDataAdapter da = new MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }
        public static DataTable GetAllInvCostsDetails()
        {
            // Returns one row per non-zero cost entry: the invoice id, the account name, and the
            // amount formatted to two places. When the detail text is neither NULL nor empty, " -
            // " and that text are appended to the account name.
            Database.MySQLClass.Localcmd.CommandText = " SELECT md.theinvoiceid ,concat(acc.accountstring,if(md.moneydetstring IS NULL or md.moneydetstring = '','',concat(' - ',md.moneydetstring))),format(md.moneyneg,2) FROM money AS m LEFT JOIN moneydet AS md ON m.moneyid = md.moneyid LEFT JOIN accounts as acc on md.theaccountid = acc.accountid WHERE md.moneydettype = 'C' AND m.moneytype = 'Invoice_B' AND moneyneg !=0 ";

            MySqlDataAdapter da = new MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }
        /// <summary>
        /// Lists, for each item in itemids, up to NumRes distinct combinations of item, price and
        /// invoice from lines with positive quantity. They come cheapest first or dearest first,
        /// with the item name, the formatted price and the supplier account. itemids is parsed by
        /// AddInParameters, AccId keeps only invoices of that account when given, and C5 marks the
        /// row where the item changes.
        /// </summary>
        public static DataTable OrderBestPrice(string itemids = "", string NumRes = "3", string OrderType = "ASC", string AccId = "")
        {
            // Cleared before AddInParameters runs, since that method only appends to the
            // collection.
            Database.MySQLClass.Localcmd.Parameters.Clear();
            string itemParams = AddInParameters(Database.MySQLClass.Localcmd, "itemid", itemids);
            // The direction is pasted into the SQL, so only the two keywords can reach it. "DESC"
            // in any case after trimming gives DESC; anything else, including null, becomes ASC.
            string orderDir = string.Equals(OrderType?.Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?NumRes", NumRes));
            // Ranks rows per item with session variables: @q_id holds the previous item and
            // @row_num restarts at 1 when the item changes, in the order the inner ORDER BY
            // produces. Example with NumRes 2, item A at prices 5, 7 and 9, and item B at 4: the
            // ranks are 1, 2, 3 and 1, so A at 5, A at 7 and B at 4 are kept. The two SET
            // statements return no result set, so Fill reads the final SELECT.
            Database.MySQLClass.Localcmd.CommandText = " SET @q_id := 0; " + Environment.NewLine
                                                     + " SET @row_num := 0; " + Environment.NewLine
                                                     + " SELECT @curRow := @curRow + 1 AS C1, it.itemstring AS C2,FORMAT(idet.price, 2) AS C3, acc.accountstring AS C4,'0' AS C5 " + Environment.NewLine
                                                     + " FROM items AS it JOIN " + Environment.NewLine
                                                     + " ( " + Environment.NewLine
                                                     + " SELECT * FROM (" + Environment.NewLine
                                                     + " SELECT @row_num:= CASE WHEN @q_id = theitemid THEN @row_num +1 ELSE 1 END AS rn, @q_id := theitemid AS qid, RS1.* FROM ( " + Environment.NewLine
                                                     + " SELECT DISTINCT theitemid, price, theinvoiceid " + Environment.NewLine
                                                     + " FROM invoicesdet WHERE quantity > 0 AND theitemid IN ("+itemParams+") " + Environment.NewLine
                                                     + " ORDER BY theitemid, price "+orderDir+") AS RS1 " + Environment.NewLine
                                                     + " ) AS invdet WHERE rn <= ?NumRes " + Environment.NewLine
                                                     + " ) AS idet ON idet.theitemid = it.itemid" + Environment.NewLine
                                                     + " JOIN invoices AS i ON idet.theinvoiceid = i.invoiceid" + Environment.NewLine
                                                     + " JOIN accounts AS acc ON acc.accountid = i.theaccountid " +(string.IsNullOrWhiteSpace(AccId)?"":"AND i.theaccountid = ?AccId ")+ Environment.NewLine
                                                     + " JOIN(SELECT @curRow:= 0) r";
            // Bound only when the AccId condition was added to the accounts join above.
            if (!string.IsNullOrWhiteSpace(AccId))
                Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?AccId", AccId));

            MySqlDataAdapter da = new MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataTable dt = new DataTable();
            da.Fill(dt);
            // Starts at the second row, so the first row keeps "0"; a row gets "1" when its item
            // name differs from the row before. Example: names A, A, B give C5 values 0, 0, 1. The
            // outer query has no ORDER BY, so the flag follows whatever row order came back.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["C2"].ToString() != dt.Rows[i-1]["C2"].ToString())
                    dt.Rows[i]["C5"] = "1";
            }
            return dt;
        }
        /// <summary>
        /// Loads one line by invoice and DetId with cmd1, or returns null when there is none;
        /// profiles are not loaded. String columns read with 'as string' become null for NULL.
        /// UnitId, Note1 and Note2 are checked with IsDBNull and get 0 or empty text, while the
        /// other numeric reads expect non-NULL values.
        /// </summary>
        public static InvoicesDet retreiveInvoiceDet(long InvoiceId, int DetId, MySqlCommand cmd1)
        {
            InvoicesDet c = null;
            cmd1.CommandText = "SELECT * FROM invoicesdet WHERE theInvoiceId = ?theInvoiceId AND DetId = ?DetID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceId));
            cmd1.Parameters.Add(new MySqlParameter("?DetId", DetId));
            MySqlDataReader Reader = cmd1.ExecuteReader();
            if (Reader.Read())
            {
                c = new InvoicesDet();
                c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                c.theItemId = Reader["theItemId"] as string;
                c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                c.Col5 = Reader["Col5"] as string;
                c.Col6 = Reader["Col6"] as string;
                c.SPCol7 = Reader["SPCol7"] as string;
                c.SPCol8 = Reader["SPCol8"] as string;
                c.SPCol9 = Reader["SPCol9"] as string;
                c.Size = Reader["Size"] as string;
                c.Color = Reader["Color"] as string;
                c.tSize = Reader["tSize"] as string;
                c.tQnts = Reader["tQnts"] as string;
                c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                c.InvCost = Reader["InvCost"] as string;
                c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));
            }
            // Closed before returning because a MySQL connection carries one open reader at a
            // time, and callers reuse cmd1.
            Reader.Close();
            return c;
        }
        /// <summary>
        /// Assigns StrId to every line stored with store '0', escaping it into the SQL text. Logs
        /// the statement when Vars.SaveQueries is set, and returns false instead of throwing on any
        /// failure.
        /// </summary>
        public static bool Repair(MySqlCommand cmd1 , string StrId)
        {
            try
            {
                cmd1.CommandText = " UPDATE invoicesDet SET  StoreId = '"+MySqlHelper.EscapeString(StrId)+"' where StoreId = '0' ";
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(cmd1.CommandText);
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Loads all lines of one invoice from Table in DetId order, optionally only those with the
        /// given logid, then fills each line's idetProfList. Table is pasted into the SQL, as in
        /// insert. Errors are rethrown after the reader is closed.
        /// </summary>
        public static List<InvoicesDet> retreiveInvoiceDetList(long InvoiceID, MySqlCommand cmd1, string Table = "invoicesdet", long logid = 0)
        {
            List<InvoicesDet> res = new List<InvoicesDet>();
            // The logid condition and its parameter are added together, and only for a positive
            // logid.
            cmd1.CommandText = "SELECT * FROM " + Table + " WHERE theInvoiceId = ?theInvoiceId "+ (logid > 0 ? " AND logid = ?LogId " : "") + " ORDER BY DetId";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            if (logid > 0)
                cmd1.Parameters.Add(new MySqlParameter("?LogId", logid));
            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    InvoicesDet c = new InvoicesDet();
                    // Same column mapping as retreiveInvoiceDet. Several readers below repeat it,
                    // so a new column has to be added to each copy.
                    c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    c.theItemId = Reader["theItemId"] as string;
                    c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                    c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                    c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                    c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                    c.Col5 = Reader["Col5"] as string;
                    c.Col6 = Reader["Col6"] as string;
                    c.SPCol7 = Reader["SPCol7"] as string;
                    c.SPCol8 = Reader["SPCol8"] as string;
                    c.SPCol9 = Reader["SPCol9"] as string;
                    c.Size = Reader["Size"] as string;
                    c.Color = Reader["Color"] as string;
                    c.tSize = Reader["tSize"] as string;
                    c.tQnts = Reader["tQnts"] as string;
                    c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                    c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                    c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                    c.InvCost = Reader["InvCost"] as string;
                    c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    res.Add(c);
                }
                Reader.Close();

                // Profiles are fetched in a second pass, after the reader is closed, with the ids
                // passed as strings.
                res.ForEach(it => 
                {
                    it.idetProfList = InvoicesDetProfiles.AllInvoicesDetProfiles(it.theInvoiceId.ToString(),it.theItemId,it.DetId.ToString());
                });
            }
            catch { throw; }
            finally
            {
                // Covers the exception path; on success the reader was already closed above.
                if (Reader != null && !Reader.IsClosed)
                    Reader.Close();
            }

            return res;
        }
        /// <summary>
        /// Deletes every line and resets the table's auto-increment, so the next DetId that insert
        /// gets restarts at 1. Profiles are not touched, and errors are ignored.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM invoicesdet;ALTER TABLE invoicesdet AUTO_INCREMENT = 1;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// Totals sales per item and price by summing the absolute quantities of lines on 'Sell'
        /// invoices dated between date1 and date2, both ends included. The returned objects carry
        /// only theItemId, Quantity and Price. On any error, the method returns the rows read so
        /// far.
        /// </summary>
        public static List<InvoicesDet> SellliAllInvoicesDet(string date1 = "", string date2 = "")
        {
            List<InvoicesDet> res = new List<InvoicesDet>();
            Database.MySQLClass.Localcmd.CommandText = " SELECT idet.theItemId,SUM(ABS(IDet.Quantity)),idet.price "+
                                                         " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid "+
                                                         " WHERE DATE(i.InvoiceDate) BETWEEN DATE(?date1) AND DATE(?date2) " +
                                                         " AND i.invoicetype = 'Sell' " +
                                                         " GROUP BY idet.theItemId,IDet.Price " +
                                                         " ORDER BY i.invoiceid ASC;";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?date1", date1));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?date2", date2));
            try
            {
                MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read())
                {
                    InvoicesDet c = new InvoicesDet();
                    c.theItemId = Reader.GetValue<string>(0);
                    c.Quantity = Reader.GetDouble(1);
                    c.Price = Reader.GetDouble(2);
                    res.Add(c);
                }
                Reader.Close();
            }
            catch { }
            return res;
        }
        /// <summary>
        /// Appends the lines of one invoice from Table to the caller's list in DetId order, keeping
        /// entries already there. Unlike the other overload, it does not load profiles and has no
        /// logid filter.
        /// </summary>
        public static void retreiveInvoiceDetList(List<InvoicesDet> res, long InvoiceID, MySqlCommand cmd1, string Table = "invoicesdet")
        {
            cmd1.CommandText = "SELECT * FROM " + Table + " WHERE theInvoiceId = ?theInvoiceId ORDER BY DetId";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", InvoiceID));
            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    InvoicesDet c = new InvoicesDet();
                    c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    c.theItemId = Reader["theItemId"] as string;
                    c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                    c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                    c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                    c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                    c.Col5 = Reader["Col5"] as string;
                    c.Col6 = Reader["Col6"] as string;
                    c.SPCol7 = Reader["SPCol7"] as string;
                    c.SPCol8 = Reader["SPCol8"] as string;
                    c.SPCol9 = Reader["SPCol9"] as string;
                    c.Size = Reader["Size"] as string;
                    c.Color = Reader["Color"] as string;
                    c.tSize = Reader["tSize"] as string;
                    c.tQnts = Reader["tQnts"] as string;
                    c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                    c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                    c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                    c.InvCost = Reader["InvCost"] as string;
                    c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    res.Add(c);
                }
                Reader.Close();

            }
            catch { throw; }
            finally
            {
                if (Reader != null && !Reader.IsClosed)
                    Reader.Close();
            }
        }
        /// <summary>
        /// Returns the positive-quantity lines of one item in one store whose Used differs from
        /// Quantity, ordered by invoice and DetId. storeId is a long, so it is written straight
        /// into the SQL. Errors are swallowed, and the lines read so far are returned.
        /// </summary>
        public static List<InvoicesDet> retriveInvoiceHasItem(string itemId, long storeId, MySqlCommand cmd1)
        {
            List<InvoicesDet> res = new List<InvoicesDet>();

            cmd1.CommandText = " SELECT * FROM invoicesdet " +
                               " WHERE theItemId = ?itemId AND Used <> Quantity AND Quantity > 0 AND StoreId = "+ storeId +" " +
                               " ORDER BY theInvoiceId, DetId ;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));
            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    InvoicesDet c = new InvoicesDet();
                    c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    c.theItemId = Reader["theItemId"] as string;
                    c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                    c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                    c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                    c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                    c.Col5 = Reader["Col5"] as string;
                    c.Col6 = Reader["Col6"] as string;
                    c.SPCol7 = Reader["SPCol7"] as string;
                    c.SPCol8 = Reader["SPCol8"] as string;
                    c.SPCol9 = Reader["SPCol9"] as string;
                    c.Size = Reader["Size"] as string;
                    c.Color = Reader["Color"] as string;
                    c.tSize = Reader["tSize"] as string;
                    c.tQnts = Reader["tQnts"] as string;
                    c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                    c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                    c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                    c.InvCost = Reader["InvCost"] as string;
                    c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    res.Add(c);
                }
                Reader.Close();
            }
            catch { }
            finally
            {
                if (Reader != null && !Reader.IsClosed)
                    Reader.Close();
            }

            return res;
        }
        /// <summary>
        /// Returns the item's lines in one store that belong to 'Buy' invoices, or also to
        /// 'ReturnSell' invoices when returnsell is true, in invoice then DetId order;
        /// GetItemProdCosts consumes them in that order. ColorStr and SizeStr are appended to the
        /// WHERE clause as they are, so each must be empty or a whole condition starting with AND.
        /// </summary>
        public static List<InvoicesDet> GetBuyInvoiceDetailByItemIdAndStoreId(string itemId, long storeId,MySqlCommand cmd1,bool returnsell = false , string SizeStr = "" , string ColorStr = "")
        {
            List<InvoicesDet> res = new List<InvoicesDet>();

            // The WHERE test on i.InvoiceType drops lines that have no matching invoice, so this
            // LEFT JOIN keeps only matched rows.
            cmd1.CommandText = " SELECT idet.* " + Environment.NewLine +
                               " FROM invoicesdet AS idet LEFT JOIN invoices AS i " + Environment.NewLine +
                               " ON idet.theInvoiceId = i.InvoiceId " + Environment.NewLine +
                               " WHERE idet.theItemId = ?itemId AND idet.StoreId = " + storeId + " " + Environment.NewLine +
                               " AND (i.InvoiceType = 'Buy' " + (returnsell ? " OR i.InvoiceType = 'ReturnSell' " : " ") + ") " + Environment.NewLine +
                               ColorStr + SizeStr + Environment.NewLine +
                               " ORDER BY idet.theInvoiceId, idet.DetId ; ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));

            MySqlDataReader Reader = null;
            try
            {

                Reader = cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    InvoicesDet c = new InvoicesDet();
                    c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    c.theItemId = Reader["theItemId"] as string;
                    c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                    c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                    c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                    c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                    c.Col5 = Reader["Col5"] as string;
                    c.Col6 = Reader["Col6"] as string;
                    c.SPCol7 = Reader["SPCol7"] as string;
                    c.SPCol8 = Reader["SPCol8"] as string;
                    c.SPCol9 = Reader["SPCol9"] as string;
                    c.Size = Reader["Size"] as string;
                    c.Color = Reader["Color"] as string;
                    c.tSize = Reader["tSize"] as string;
                    c.tQnts = Reader["tQnts"] as string;
                    c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                    c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                    c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                    c.InvCost = Reader["InvCost"] as string;
                    c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    res.Add(c);
                }
                Reader.Close();
                // Returns from inside try; the finally block still runs and closes the reader.
                return res;
            }
            catch { }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return res;
        }
        /// <summary>
        /// Returns the signed sum of the item's quantities rounded to three places, or 0 when no
        /// line matches or the query fails. Each filter is added only when its argument is given:
        /// store when storeId &gt; 0, account through a join to invoices, color as a suffix match
        /// (LIKE '%' plus the value), exact size, and SPCol8 equal to unitid. Example: lines of 10
        /// and -4 give 6.
        /// </summary>
        public static double FreeQuantityItem(string itemId, long storeId = 0 , string itemColor="" , string itemSize="" , string AccID = "", string unitid = "")
        {
            double res = 0;
            string storecmd = "";
            if (storeId > 0) storecmd = " AND StoreId = " + storeId;

            MySqlDataReader Reader = null;
            Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(ROUND(SUM(Quantity),3),0)  FROM invoicesdet "+
                                                       (!string.IsNullOrWhiteSpace(AccID)?" JOIN invoices ON invoiceid = theinvoiceid ":"") + 
                                                       " WHERE theItemId = ?itemId " + storecmd + (!string.IsNullOrWhiteSpace(AccID) ? " AND theaccountid = ?AccID " : "") +
                                                       (itemColor.Equals("") ? "" : " AND Color LIKE CONCAT('%', ?itemColor) ") +
                                                       (itemSize.Equals("") ? "" : " AND Size = ?itemSize ")+
                                                       (unitid.Equals("")? "" : " AND spcol8 = ?unitid ")+
                                                       ";";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemId", itemId));
            // Every parameter is bound even when its condition was left out of the text; the query
            // does not use parameters it does not reference.
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?AccID", AccID));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemColor", itemColor));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemSize", itemSize));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?unitid", unitid));

            try
            {

                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                    res = Reader.GetDouble(0);

                Reader.Close();
            }
            catch
            {
                if (Reader != null)
                    Reader.Close();
            }
            return res;
        }
        /// <summary>
        /// Signed sum of an item's quantities, as in FreeQuantityItem, with optional store, color,
        /// size and UnitId filters and with one invoice's lines left out. cmd1 defaults to the
        /// shared Localcmd. Blank or whitespace-only arguments mean no filter, and a failed query
        /// returns 0.
        /// </summary>
        public static double FreeQuantityItem24(string theItemId, string StoreId = "", string ColorStr = "", string SizeStr = "" , string UnitId = "", string InvoiceId="",MySqlCommand cmd1 = null) //GetFreeItemQnt
        {
            double res = 0;
   

            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;

            cmd1.Parameters.Clear();
            // The values are bound before the variables below are overwritten with SQL fragments.
            // Swapping the two steps would bind the fragments instead of the values.
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", StoreId));
            cmd1.Parameters.Add(new MySqlParameter("?ColorStr", ColorStr));
            cmd1.Parameters.Add(new MySqlParameter("?SizeStr", SizeStr));
            cmd1.Parameters.Add(new MySqlParameter("?UnitId", UnitId));
            cmd1.Parameters.Add(new MySqlParameter("?InvoiceId", InvoiceId));

            StoreId = string.IsNullOrWhiteSpace(StoreId) ? "" : " AND idet.StoreId = ?StoreId ";
            // Compares the trimmed text after the first '█'. LOCATE returns 0 when there is none,
            // so SUBSTR starts at position 1 and the whole trimmed color is compared.
            ColorStr = string.IsNullOrWhiteSpace(ColorStr) ? "" : " AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) +1)) = ?ColorStr ";
            SizeStr = string.IsNullOrWhiteSpace(SizeStr) ? "" :" AND idet.Size = ?SizeStr ";
            UnitId = string.IsNullOrWhiteSpace(UnitId) ? "" : " AND idet.UnitId = ?UnitId ";
            // Leaves that invoice's lines out of the total.
            InvoiceId = string.IsNullOrWhiteSpace(InvoiceId) ? "" : " AND idet.theInvoiceid != ?InvoiceId ";
            
            MySqlDataReader Reader = null;
            cmd1.CommandText =$@"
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
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                    res = Reader.GetDouble(0);
                else
                    return 0;
            }
            catch
            {
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }

            return res;
        }
        /// <summary>
        /// Returns the price on the matching 'Buy' line with the highest invoice id, or 0 when
        /// there is none or the query fails. The filters are built as in FreeQuantityItem24, so the
        /// same bind-then-overwrite order applies. Lines of one invoice are not ordered among
        /// themselves, so any of them may supply the price.
        /// </summary>
        public static double LastBuyPrice(string theItemId, string StoreId = "", string ColorStr = "", string SizeStr = "", string UnitId = "", string InvoiceId = "", MySqlCommand cmd1 = null)
        {
            double res = 0;
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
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
            MySqlDataReader Reader = null;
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
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                    res = Reader.GetDouble(0);
                else
                    return 0;
            }
            catch
            {
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }

            return res;
        }
        /// <summary>
        /// Sums the quantities on the item's lines of 'Buy' orders, optionally in one store. With
        /// no matching line, SUM yields NULL, GetDouble throws, and the catch leaves 0.
        /// </summary>
        public static double FreeOrderQuant(string itemId, long storeId = 0)
        {
            double res = 0;
            string storecmd = "";
            if (storeId > 0) storecmd = "AND StoreId = " + storeId;

            MySqlDataReader Reader = null;
            Database.MySQLClass.Localcmd.CommandText = "SELECT SUM(Quantity)  FROM ordersdet as odet JOIN orders as o on o.orderid = odet.theorderid  WHERE theItemId= ?itemId " + storecmd + " and o.OrderType = 'Buy';";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemId", itemId));
            try
            {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                    res = Reader.GetDouble(0);

                Reader.Close();
            }
            catch
            {
                if (Reader != null)
                    Reader.Close();
            }
            return res;
        }
        /// <summary>
        /// Sums only negative quantities for the item, optionally in one store, so the result is 0
        /// or below: lines of -2 and -3 give -5. A NULL from an empty match throws in GetDouble and
        /// is caught, leaving 0.
        /// </summary>
        public static double UsedQuantityItem(string itemId, long storeId = 0)
        {
            double res = 0;
            string storecmd = "";
            if (storeId > 0) storecmd = "AND StoreId = " + storeId;

            MySqlDataReader Reader = null;
            Database.MySQLClass.Localcmd.CommandText = "SELECT SUM(Quantity) FROM invoicesdet WHERE Quantity < 0 AND theItemId= ?itemId " + storecmd + ";";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemId", itemId));
            try
            {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read())
                {
                    res = Reader.GetDouble(0);
                }
                Reader.Close();
            }
            catch
            {
                if (Reader != null)
                    Reader.Close();
            }

            return res;
        }
        /// <summary>
        /// Sums an item's quantities with optional filters. InvType "Buy" keeps positive lines,
        /// "Sell" keeps negative ones, and any other value keeps all. Size is matched exactly,
        /// color as a suffix of the trimmed color, AccId through a join to invoices, and invoiceid
        /// excludes that invoice. A failed query returns 0.
        /// </summary>
        public static double GetItemQuantity(string itemId, string InvType, long storeId = 0,string ShoesSize ="", string ShoesColor = "" , string ItemUnitId="",string AccId = "" , string invoiceid = "")
        {
            double quantity = 0;
            string Quantitycol = "";

            // All parameters are bound first; ShoesSize and ShoesColor are then reused to hold SQL
            // fragments.
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemId", itemId));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ShoesSize", ShoesSize));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ShoesColor", ShoesColor));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ItemUnitId", ItemUnitId));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?AccId", AccId));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?invoiceid", invoiceid));

            if (InvType.Equals("Buy"))
            {
                Quantitycol += " AND idet.Quantity > 0 ";
            }
            else if (InvType.Equals("Sell"))
            {
                Quantitycol += " AND idet.Quantity < 0 ";
            }
            
            if (!string.IsNullOrWhiteSpace(ShoesSize))
            {
                ShoesSize = " AND idet.Size = ?ShoesSize ";
            }

            if (!string.IsNullOrWhiteSpace(ShoesColor))
            {
                ShoesColor = " AND TRIM(idet.Color) LIKE CONCAT('%', ?ShoesColor) ";
            }

            // The unit condition is added only inside this store branch. With storeId 0, a unit id
            // changes the sum formula below but filters no rows. The condition compares the text
            // after the last '█' of SPCol8.
            if (storeId > 0)
                Quantitycol += " AND idet.StoreId = " + storeId + (!string.IsNullOrWhiteSpace(ItemUnitId)?" AND SUBSTRING_INDEX(idet.spcol8,'█',-1) = ?ItemUnitId ":"");

            // With a unit id, each quantity is divided by the number after the last '█' in SPCol7,
            // except when SPCol7 is exactly 'IEU█1', where it counts as is. Example: quantity 24
            // with SPCol7 ending in '█12' adds 2. AccId is tested against the empty string, not
            // with a blank check as elsewhere.
            Database.MySQLClass.Localcmd.CommandText = " SELECT " + (!string.IsNullOrWhiteSpace(ItemUnitId) ? " IFNULL(SUM(IF(spcol7 = 'IEU█1',Quantity,Quantity/SUBSTRING_INDEX(spcol7,'█',-1))),0) " : " IFNULL(SUM(Quantity),0) ") +
                                                       " FROM invoicesdet AS idet " +
                                                       (AccId!="" ? " JOIN invoices as i ON i.invoiceid = idet.theinvoiceid " : "")+
                                                       " WHERE idet.theItemId = ?itemId " + Quantitycol+ ShoesSize + ShoesColor + (AccId !="" ? " AND i.theaccountid = ?AccId " : "") +
                                                       (invoiceid != "" ? " AND idet.theinvoiceid != ?invoiceid " : "");
            MySqlDataReader Reader = null;
            
            try
            {
                
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                    quantity = Reader.GetDouble(0);

                Reader.Close();
            }
            catch
            {
                if (Reader != null)
                    Reader.Close();
            }


            return quantity;
        }     
        /// <summary>
        /// For the parents in parentid, sums quantity times prop1 times prop2 per item and then per
        /// parent, but returns only the first row read, or 0 when there is none or on error.
        /// Example: one item with quantities 3 and 2, prop1 2 and prop2 5 gives 50.
        /// </summary>
        public static double TotalWeight(string parentid)
        {
            Database.MySQLClass.Localcmd.Parameters.Clear();
            string parentParams = AddInParameters(Database.MySQLClass.Localcmd, "parentid", parentid);
            Database.MySQLClass.Localcmd.CommandText = " SELECT SUM(weight), itemparent FROM (" +
                                                       "  SELECT SUM(quantity) * prop1 * prop2 AS weight, itemparent FROM invoicesdet JOIN items ON itemid = theitemid " +
                                                       " WHERE itemparent IN (" + parentParams + ") GROUP BY itemid " +
                                                       " ) AS hh GROUP BY itemparent";
            MySqlDataReader Reader = null;
            try
            {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                    return Reader.GetDouble(0);
            }
            catch
            {
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return 0;
        }
        /// <summary>
        /// Deletes all lines of one invoice from Table without touching profiles, and reports
        /// failure as false instead of throwing.
        /// </summary>
        public static bool deleteInvoiceDetList(long InvoiceID, MySqlCommand cmd1, string Table = "invoicesdet")
        {
            try
            {
                cmd1.CommandText = "DELETE FROM " + Table + " WHERE theInvoiceId = ?theInvoiceId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = InvoiceID;
                cmd1.ExecuteNonQuery();
                
                return true;
            }
            catch (Exception)
            {
                
                return false;
            }


        }
        /// <summary>
        /// Changes the SPCol8 value spold to spnew on every line of one item; errors are not caught
        /// here.
        /// </summary>
        public static void updateIDetItemEquivalent(string theitemid, string spold, string spnew)
        {
            Database.MySQLClass.Localcmd.CommandText = "UPDATE invoicesdet SET spcol8 = ?spnew  WHERE theitemid = ?theitemid AND spcol8 = ?spold ";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?spnew", spnew));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?theitemid", theitemid));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?spold", spold));
            Database.MySQLClass.Localcmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Rewrites every stored column of the line matched by DetId and theInvoiceId, including
        /// theItemId, then replaces its profiles with idetProfList. Both steps use cmd1, and any
        /// exception is swallowed, so callers see no failure.
        /// </summary>
        public void update(MySqlCommand cmd1)
        {
            try
            {
                cmd1.CommandText = "UPDATE invoicesdet SET " +
                                 "theItemId = ?theItemId, " +
                                 "Quantity = ?Quantity, " +
                                 "Status = ?Status, " +
                                 "Col1 = ?Col1, " +
                                 "Col2 = ?Col2, " +
                                 "Col3 = ?Col3, " +
                                 "Col4 = ?Col4, " +
                                 "Col5 = ?Col5, " +
                                 "Col6 = ?Col6, " +
                                 "SPCol7 = ?SPCol7, " +
                                 "SPCol8 = ?SPCol8, " +
                                 "SPCol9 = ?SPCol9, " +
                                 "Size = ?Size, " +
                                 "Color = ?Color, " +
                                 "tSize = ?tSize, " +
                                 "tQnts = ?tQnts, " +
                                 "UnitId = ?UnitId, " +
                                 "Note1 = ?Note1, " +
                                 "Note2 = ?Note2, " +
                                 "InvCost = ?InvCost, " +
                                 "Price = ?Price, " +
                                 "StoreId = ?StoreId, " +
                                 "Used = ?Used " +
                                 " WHERE DetId = ?DetId" + " AND theInvoiceId = ?theInvoiceId" + ";";

                cmd1.Parameters.Clear();

                cmd1.Parameters.Add(new MySqlParameter("?theInvoiceId", MySqlDbType.Int64)).Value = theInvoiceId;
                cmd1.Parameters.Add(new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                cmd1.Parameters.Add(new MySqlParameter("?Col1", MySqlDbType.Decimal)).Value = Col1;
                cmd1.Parameters.Add(new MySqlParameter("?Col2", MySqlDbType.Decimal)).Value = Col2;
                cmd1.Parameters.Add(new MySqlParameter("?Col3", MySqlDbType.Decimal)).Value = Col3;
                cmd1.Parameters.Add(new MySqlParameter("?Col4", MySqlDbType.Decimal)).Value = Col4;
                cmd1.Parameters.Add(new MySqlParameter("?Col5", MySqlDbType.VarChar, 255)).Value = Col5;
                cmd1.Parameters.Add(new MySqlParameter("?Col6", MySqlDbType.VarChar, 255)).Value = Col6;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol7", MySqlDbType.VarChar, 255)).Value = SPCol7;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol8", MySqlDbType.VarChar, 255)).Value = SPCol8;
                cmd1.Parameters.Add(new MySqlParameter("?SPCol9", MySqlDbType.VarChar, 255)).Value = SPCol9;
                cmd1.Parameters.Add(new MySqlParameter("?Size", MySqlDbType.VarChar, 255)).Value = Size;
                cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.VarChar, 255)).Value = Color?.Trim();
                cmd1.Parameters.Add(new MySqlParameter("?tSize", MySqlDbType.VarChar, 255)).Value = tSize;
                cmd1.Parameters.Add(new MySqlParameter("?tQnts", MySqlDbType.VarChar, 255)).Value = tQnts;
                cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.Int64)).Value = UnitId;
                cmd1.Parameters.Add(new MySqlParameter("?Note1", MySqlDbType.VarChar, 255)).Value = Note1;
                cmd1.Parameters.Add(new MySqlParameter("?Note2", MySqlDbType.VarChar, 255)).Value = Note2;
                cmd1.Parameters.Add(new MySqlParameter("?InvCost", MySqlDbType.VarChar, 255)).Value = InvCost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Decimal)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.Int32)).Value = StoreId;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.Text)).Value = theItemId;
                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Decimal)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?Status", MySqlDbType.Text)).Value = Status;
                cmd1.Parameters.Add(new MySqlParameter("?Used", MySqlDbType.Decimal)).Value = Used;

                cmd1.ExecuteNonQuery();

                // Removes the profiles of this line only, then re-adds its list.
                cmd1.CommandText = "DELETE FROM InvoicesDetProfiles WHERE theInvoiceId = ?theInvoiceId AND theDetId = ?DetId;";
                // Runs with the parameters still bound for the UPDATE. It uses only ?theInvoiceId
                // and ?DetId, which is why the parameters are not cleared in between.
                cmd1.ExecuteNonQuery();

                // Profiles are inserted under this line's keys, as in insert; an empty list leaves
                // the line with no profiles.
                foreach(var dt in idetProfList)
                {
                    dt.Id = 0;
                    dt.theInvoiceId = theInvoiceId;
                    dt.theDetId = DetId;
                    dt.theItemId = theItemId;
                    dt.INSERT(cmd1);
                }
            }
            catch { }
        }
        /// <summary>
        /// Sets Used on this line (item, invoice and DetId).
        /// </summary>
        public async Task UpdateUsed(MySqlCommand cmd)
        {
            try
            {
                // theItemId is part of the match, so no row changes when the stored line holds
                // another item. Failures are swallowed and the task still completes normally.
                cmd.CommandText = "UPDATE invoicesdet SET used = ?Used WHERE theItemId = ?theItemId AND theinvoiceid = ?theInvoiceId AND DetId = ?DetId;";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?Used", Used));
                cmd.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
                cmd.Parameters.Add(new MySqlParameter("?theInvoiceId", theInvoiceId));
                cmd.Parameters.Add(new MySqlParameter("?DetId", DetId));
                await cmd.ExecuteNonQueryAsync();
                return;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Moves every line of OldId to NewId. Both ids are escaped and written into the SQL text,
        /// the statement is logged when Vars.SaveQueries is set, and errors are swallowed.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "UPDATE invoicesdet SET theItemId = '" + MySqlHelper.EscapeString(NewId) + "' WHERE theItemId = '" + MySqlHelper.EscapeString(OldId) + "';";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(Database.MySQLClass.Localcmd.CommandText);
                return;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Shortcut for callers that need only the yes or no answer.
        /// </summary>
        public Boolean checkValidationErrors()
        {
            string s = "";
            return checkValidationErrors(ref s);
        }
        /// <summary>
        /// Returns true when there is an error, not when the line is valid, and puts the message in
        /// error. The only check is that theItemId is neither blank nor equal to the ItemId a new
        /// Items object starts with.
        /// </summary>
        public Boolean checkValidationErrors(ref String error)
        {
            error = "";

            if (string.IsNullOrWhiteSpace(theItemId) || theItemId.Equals(new Items().ItemId))
            {
                error += "لا يمكن أن يكون جزء الطلبية بدون صنف محدد. \n";
            }

            if (error.Equals(""))
                return false;
            else
                return true;
        }
        /// <summary>
        /// Converts each order line with invoiceDetFromOrderDet, keeping the list order.
        /// </summary>
        public static List<InvoicesDet> getFromListOrderDet(List<OrdersDet> listidet, bool CopyDet=false)
        {
            List<InvoicesDet> listclone = new List<InvoicesDet>();

            listidet.ForEach(it =>
            {
                listclone.Add(invoiceDetFromOrderDet(it, CopyDet));
            });

            return listclone;
        }
        /// <summary>
        /// Builds an invoice line from an order line. With CopyDet, the order id becomes
        /// theInvoiceId and DetId is kept; otherwise both stay 0, so insert assigns a fresh DetId.
        /// Used is not copied and starts at 0, and profiles are converted with the same flag.
        /// </summary>
        public static InvoicesDet invoiceDetFromOrderDet(OrdersDet orderdet, bool CopyDet = false)
        {
            InvoicesDet inDet = new InvoicesDet();
            if (CopyDet)
            {
                inDet.theInvoiceId = orderdet.theOrderId;
                inDet.DetId = orderdet.DetId;
            }
            inDet.Col1 = orderdet.Col1;
            inDet.Col2 = orderdet.Col2;
            inDet.Col3 = orderdet.Col3;
            inDet.Col4 = orderdet.Col4;
            inDet.Col5 = orderdet.Col5;
            inDet.Col6 = orderdet.Col6;
            inDet.SPCol7 = orderdet.SPCol7;
            inDet.SPCol8 = orderdet.SPCol8;
            inDet.SPCol9 = orderdet.SPCol9;
            inDet.Size = orderdet.Size;
            inDet.Color = orderdet.Color;
            inDet.tSize = orderdet.tSize;
            inDet.tQnts = orderdet.tQnts;
            inDet.UnitId = orderdet.UnitId;
            inDet.Note1 = orderdet.Note1;
            inDet.Note2 = orderdet.Note2;
            inDet.Price = orderdet.Price;
            inDet.Quantity = orderdet.Quantity;
            inDet.Status = orderdet.Status;
            inDet.theItemId = orderdet.theItemId;
            inDet.StoreId = orderdet.StoreId;
            inDet.DumpVal = orderdet.DumpVal;
            inDet.SerialDumpVal = orderdet.SerialDumpVal;
            inDet.InvCost = orderdet.InvCost;
            inDet.idetProfList = Classes.InvoicesDetProfiles.FromListProfOrder(orderdet.odetProfList, CopyDet);
            
            return inDet;
        }
        /// <summary>
        /// Copies an invoice line with its own profile list, unlike Clone. With CopyDet, the
        /// invoice id and DetId are kept; otherwise both are 0. DumpVal and Used are not copied.
        /// </summary>
        public static InvoicesDet invoiceDetFromInvoicedet(InvoicesDet invoicedet, bool CopyDet = false)
        {
            InvoicesDet inDet = new InvoicesDet();
            if(CopyDet)
            {
                inDet.theInvoiceId = invoicedet.theInvoiceId;
                inDet.DetId = invoicedet.DetId;
            }
            inDet.Col1 = invoicedet.Col1;
            inDet.Col2 = invoicedet.Col2;
            inDet.Col3 = invoicedet.Col3;
            inDet.Col4 = invoicedet.Col4;
            inDet.Col5 = invoicedet.Col5;
            inDet.Col6 = invoicedet.Col6;
            inDet.SPCol7 = invoicedet.SPCol7;
            inDet.SPCol8 = invoicedet.SPCol8;
            inDet.SPCol9 = invoicedet.SPCol9;
            inDet.Size = invoicedet.Size;
            inDet.Color = invoicedet.Color;
            inDet.tSize = invoicedet.tSize;
            inDet.tQnts = invoicedet.tQnts;
            inDet.UnitId = invoicedet.UnitId;
            inDet.Note1 = invoicedet.Note1;
            inDet.Note2 = invoicedet.Note2;
            inDet.Price = invoicedet.Price;
            inDet.Quantity = invoicedet.Quantity;
            inDet.Status = invoicedet.Status;
            inDet.theItemId = invoicedet.theItemId;
            inDet.StoreId = invoicedet.StoreId;
            inDet.InvCost = invoicedet.InvCost;
            inDet.SerialDumpVal = invoicedet.SerialDumpVal;
            inDet.idetProfList = Classes.InvoicesDetProfiles.FromListProf(invoicedet.idetProfList, CopyDet);
            
            return inDet;
        }
        /// <summary>
        /// Reports whether any line refers to ItemID. EXISTS returns exactly one row holding 1 or
        /// 0, and errors give false. The method reads no fields of the instance.
        /// </summary>
        public Boolean CheckExistForItems(string ItemID)
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText =
                                                         "SELECT EXISTS(SELECT 1 FROM invoicesdet WHERE theItemId = ?ItemID)";
                Database.MySQLClass.Localcmd.Parameters.Clear();
                Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ItemID", ItemID));

                MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.HasRows)
                {
                    Reader.Read();
                    int n = Reader.GetInt32(0);
                    Reader.Close();
                    if (1 == n) return true;
                    else return false;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns the lines of one invoice with the item name and with quantity, InvCost and Price
        /// rounded to two places, in DetId order. The column aliases become the DataTable column
        /// names.
        /// </summary>
        public static DataTable DTitemcosts(string invoiceid)
        {

            Database.MySQLClass.Localcmd.CommandText = "Select i.itemstring as 'الصنف',ROUND(idet.quantity,2) as 'الكمية',ROUND(idet.invcost,2) as 'السعر',ROUND(idet.price,2)  as 'التكلفة' " + Environment.NewLine +
                                                        " FROM invoicesdet as idet join items as i " + Environment.NewLine +
                                                        " ON idet.theitemid = i.itemid  WHERE theinvoiceid = ?invoiceid Order by detid; " + Environment.NewLine;
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?invoiceid", invoiceid));

            MySqlDataAdapter da = new MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }
        public static double retreiveTotalPrice(string InvID,string detid,string theItemId)
        {
            Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(SUM(idet.price*idet.quantity),0) FROM invoicesdet AS idet " +
                                                        " WHERE idet.theinvoiceid = ?InvID AND idet.detid != ?detid ";
            

            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?InvID", InvID));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?detid", detid));
            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            double Sumt = 0;
            if (Reader.Read())
            {
                Sumt = Reader.GetDouble(0);
            }
            Reader.Close();
            return Sumt;
        }
        /// <summary>
        /// Sums the quantities of one shoe item by variant. i == 1 matches size and a color suffix
        /// for items of type 'a_Shoes_SC'. Otherwise, SOC true matches size only for 'a_Shoes_S',
        /// and SOC false matches the exact trimmed color for 'a_Shoes_C'. The item join also checks
        /// the type, so an item of another type gives 0.
        /// </summary>
        private static double GetShoesQuantity(string ItemId, string SSize, string SColor = "", int i = 0,bool SOC = true)
        {
            MySqlDataReader Reader = null;
            if(i == 1)
                Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(SUM(quantity),0)  FROM invoicesdet AS idet JOIN items as i ON i.itemid = idet.theitemid AND i.itemtype = 'a_Shoes_SC' " +
                                                        " WHERE idet.theItemId = ?ItemId AND idet.Size = ?SSize AND TRIM(idet.Color) LIKE CONCAT('%', ?SColor);";
            else if (SOC)
                Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(SUM(quantity),0)  FROM invoicesdet AS idet JOIN items as i ON i.itemid = idet.theitemid AND i.itemtype = 'a_Shoes_S' " +
                                                        " WHERE idet.theItemId= ?ItemId AND idet.Size = ?SSize;";
            else
                Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(SUM(quantity),0)  FROM invoicesdet AS idet JOIN items as i ON i.itemid = idet.theitemid AND i.itemtype = 'a_Shoes_C' " +
                                                        " WHERE idet.theItemId = ?ItemId AND TRIM(idet.Color) = ?SColor;";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?SSize", SSize));
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?SColor", SColor));
            double quantity = 0;
            try
            {

                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                    quantity = Reader.GetDouble(0);

                Reader.Close();
            }
            catch
            {
                if (Reader != null)
                    Reader.Close();
            }


            return quantity;
        }
        /// <summary>
        /// Returns, as text, the absolute sum of an account's quantities on lines with SPCOL7 '1'
        /// and SPCOL8 'a_Gold'. IFNULL turns no match into the empty string, which is also what an
        /// error returns.
        /// </summary>
        public static string TotalGold(string AccId)
        {
            string balance = "";

        MySqlDataReader Reader = null;
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "Select IFNULL(ABS(SUM(Quantity)),'') from invoices as i JOIN invoicesdet AS Idet on i.invoiceid = idet.theinvoiceid where i.theaccountid = ?AccId AND SPCOL7 = '1' AND SPCOL8 = 'a_Gold';";
                Database.MySQLClass.Localcmd.Parameters.Clear();
                Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?AccId", AccId));

                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                    balance = Reader.GetValue<string>(0);

                Reader.Close();
            }
            catch
            {
                if (Reader != null)
                    Reader.Close();
            }
            return balance;
        }
        /// <summary>
        /// Splits amount of an item across its buy lines in store storeId, adding a (quantity,
        /// price) tuple to ss for each line used. Returns the empty string on success, or an error
        /// message naming the item. A non-zero SellInvoiceID names a sell invoice whose links to
        /// buy lines count as free again. ss may already hold tuples when the final shortfall
        /// message is returned.
        /// </summary>
        public static string GetItemProdCosts(List<Tuple<double, double>> ss, string type, int i, string SSize, string SColor, long SellInvoiceID, string itemId, double amount, long storeId, string AccID,string unitid = "")
        {
         
            // For type 'a_store', the total over all stores must first cover amount; the message
            // ends with the shortage.
            if (type.Equals("a_store"))
            {
                double qt = InvoicesDet.FreeQuantityItem(itemId, 0, "", "", "", "");
                if (qt < amount)
                {
                    return "لا يوجد كميات من الصنف (" + Functions.GetVal("ItemString", "items", "itemid", itemId) + ") ك " + (amount - qt).ToString();
                }
            }
            // Zero or negative amounts are refused.
            if (amount <= 0)
            {
                return "لا يوجد كميات من الصنف (" + Functions.GetVal("ItemString", "items", "itemid", itemId) + ")";
            }

            List<InvoicesDet> buyInvoicedetList = GetBuyInvoiceDetailByItemIdAndStoreId(itemId, storeId, Classes.Database.MySQLClass.Localcmd);

            if (buyInvoicedetList.Count == 0)
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " )";


            if (SellInvoiceID != 0)
            {
                // Free quantity here adds back what this sell invoice already took. The message
                // ends with freeQ - amount, which is negative.
                double freeQ = GetFreeQuantity(itemId, SellInvoiceID, buyInvoicedetList);
                if (amount > freeQ)
                    return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (freeQ - amount).ToString();
            }

            List<CostsDet> cosdetlist = null;
            if (SellInvoiceID != 0)
            {
                // The sell invoice's cost links, giving how much it took from each buy line.
                cosdetlist = CostsDet.retreiveCostsDetList(SellInvoiceID, Classes.Database.MySQLClass.Localcmd);
            }

            double resAmount = amount;
            // Consumes buy lines in the order GetBuyInvoiceDetailByItemIdAndStoreId returned them:
            // invoice id, then DetId.
            foreach (InvoicesDet invoicedet in buyInvoicedetList)
            {

                var frmamount = resAmount;

                double qnt = invoicedet.Quantity - invoicedet.Used;

                if (cosdetlist != null)
                {
                    var list = cosdetlist.FindAll(it => it.relatedInvoiceId == invoicedet.theInvoiceId && it.relatedDetId == invoicedet.DetId && it.theItemId == itemId);
                    if (list != null)
                    {
                        // A line's free part is Quantity - Used plus what this sell invoice took
                        // from that same line, rounded to one place. FindAll returns an empty list
                        // when nothing matches, so the sum then adds 0.
                        qnt = Math.Round(invoicedet.Quantity - invoicedet.Used + list.Sum(it => it.Quantity), 1);
                    }
                }

                // Example: amount 7, with free parts of 5 at price 10 and 4 at price 12. On the
                // first line, 5 is taken, 2 remain and (5, 10) is added. On the second, 2 is
                // taken, -2 remain, (2, 12) is added and the loop stops. A line with no free part
                // adds no tuple, and a negative free part raises resAmount.
                resAmount -= qnt;
                if (qnt > 0)
                {
                    if (frmamount > qnt)
                        ss.Add(new Tuple<double, double>(qnt, invoicedet.Price));
                    else
                        ss.Add(new Tuple<double, double>(frmamount, invoicedet.Price));
                }
                if (resAmount <= 0) break;
            }

            // A shortfall after all lines is reported only for a new sale, since the freeQ check
            // above covers an edited one. The message ends with -resAmount: amount 10 against 7
            // free ends with -3.
            if (SellInvoiceID == 0 && Math.Round(resAmount, 3) > 0)
                return "لا يوجد كميات من الصنف ( " + Functions.GetVal("ItemString", "items", "itemid", itemId) + " ) " + (-resAmount).ToString();

            return "";
        }
        /// <summary>
        /// Free quantity for an edited sale: Quantity - Used summed over the given lines, plus the
        /// quantities the sale's cost links hold for this item in any store. Example: free parts of
        /// 5 and 4 with links of 3 give 12.
        /// </summary>
        private static double GetFreeQuantity(string itemId, long invoiceSellId, List<InvoicesDet> invoicedetList)
        {
            List<CostsDet> cosdetlist = null;

            cosdetlist = CostsDet.retreiveCostsDetList(invoiceSellId, Classes.Database.MySQLClass.Localcmd);
            double cosdetqnt = 0;
            double cosidetfreeqnt = 0;
            if (cosdetlist != null)
            {
                foreach (CostsDet cd in cosdetlist)
                {
                    if (cd != null)
                    {
                        if (cd.theItemId == itemId)
                            cosdetqnt += cd.Quantity;
                    }
                }
            }

            foreach (InvoicesDet invoicedet in invoicedetList)
            {
                double qnt = invoicedet.Quantity - invoicedet.Used;
                cosidetfreeqnt += qnt;
            }

            cosidetfreeqnt += cosdetqnt;
            return cosidetfreeqnt;
        }
        /// <summary>
        /// Serialises the lines of the listed invoices into one string, with fields separated by
        /// HelperVars.SEPD2, rows ended by HelperVars.SEPR2, and the highest invoice id first.
        /// Doubles use four decimals and NULL text becomes empty. The field order follows the
        /// SELECT order, so a new column goes into both places at the same position.
        /// </summary>
        public static string ExportInvoicesDet(string Ids)
        {
            string str = "";
            if (string.IsNullOrWhiteSpace(Ids)) return "";

            Database.MySQLClass.Localcmd.Parameters.Clear();
            string idParams = AddInParameters(Database.MySQLClass.Localcmd, "invid", Ids);
            Database.MySQLClass.Localcmd.CommandText = "Select theInvoiceId, DetId, Quantity, Status, Col1, Col2, Col3, Col4, Col5, Col6,SPCol7,SPCol8,SPCol9,size,color,tsize,tqnts,InvCost, Price, StoreId, theItemId,Used " + Environment.NewLine +
                                                        " FROM invoicesdet AS idet" + Environment.NewLine +
                                                        " Where idet.theinvoiceid IN (" + idParams + ")" + Environment.NewLine +
                                                        " ORDER BY idet.theinvoiceid DESC;";
            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                str += Reader.GetValue<string>(0) + HelperVars.SEPD2; //theInvoiceId
                str += Reader.GetValue<string>(1) + HelperVars.SEPD2;//DetId
                str += Reader.GetDouble(2).ToString("0.0000") + HelperVars.SEPD2;//Quantity
                str += Reader.GetValue<string>(3) + HelperVars.SEPD2;//Status
                str += Reader.GetDouble(4).ToString("0.0000") + HelperVars.SEPD2;//Col1
                str += Reader.GetDouble(5).ToString("0.0000") + HelperVars.SEPD2;//Col2
                str += Reader.GetDouble(6).ToString("0.0000") + HelperVars.SEPD2;//Col3
                str += Reader.GetDouble(7).ToString("0.0000") + HelperVars.SEPD2;//Col4
                str += (Reader.IsDBNull(8) ? "" : Reader.GetValue<string>(8)) + HelperVars.SEPD2;//Col5
                str += (Reader.IsDBNull(9) ? "" : Reader.GetValue<string>(9)) + HelperVars.SEPD2;//Col6
                str += (Reader.IsDBNull(10) ? "" : Reader.GetValue<string>(10)) + HelperVars.SEPD2;//SPCol7
                str += (Reader.IsDBNull(11) ? "" : Reader.GetValue<string>(11).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2;//SPCol8
                str += (Reader.IsDBNull(12) ? "" : Reader.GetValue<string>(12).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2;//SPCol9
                str += Reader.GetValue<string>(13) + HelperVars.SEPD2;//size
                str += Reader.GetValue<string>(14) + HelperVars.SEPD2;//color
                str += (Reader.IsDBNull(15) ? "" : Reader.GetValue<string>(15).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2;//tsize
                str += (Reader.IsDBNull(16) ? "" : Reader.GetValue<string>(16).Replace(",", HelperVars.SEP.ToString())) + HelperVars.SEPD2;//tqnts
                str += Reader.GetValue<string>(17) + HelperVars.SEPD2;//InvCost
                str += Reader.GetDouble(18).ToString("0.0000") + HelperVars.SEPD2;//Price
                str += Reader.GetValue<string>(19) + HelperVars.SEPD2;//StoreId
                str += Reader.GetValue<string>(20) + HelperVars.SEPD2;//theItemId
                str += Reader.GetValue<string>(21) + HelperVars.SEPR2;//Used
            }
            // Drops the final character, the end of the last row's terminator; the whole
            // terminator goes only when SEPR2 is one character long.
            if (!string.IsNullOrWhiteSpace(str))
                str = str.Substring(0, str.Length - 1);

            Reader.Close();

            return str;
        }
        /// <summary>
        /// Lists the column names of every table named invoicesdet that INFORMATION_SCHEMA shows,
        /// without limiting the schema.
        /// </summary>
        public static List<string> listColName()
        {
            List<string> res = new List<string>();

            Database.MySQLClass.Localcmd.CommandText = " SELECT COLUMN_NAME " +
                                                        " FROM INFORMATION_SCHEMA.COLUMNS " +
                                                        " WHERE TABLE_NAME = 'invoicesdet';";

            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                res.Add(Reader.GetValue<string>(0));
            }
            Reader.Close();

            return res;
        }
        /// <summary>
        /// An invoice whose lines span two stores keeps the first store read.
        /// </summary>
        public static Dictionary<long, int> listInvStore(string invIds)
        {
            Dictionary<long, int> res = new Dictionary<long, int>();

            Database.MySQLClass.Localcmd.Parameters.Clear();
            string idParams = AddInParameters(Database.MySQLClass.Localcmd, "invid", invIds);
            // SELECT DISTINCT yields one row per invoice and store with no ORDER BY, so which
            // store comes first is not fixed.
            Database.MySQLClass.Localcmd.CommandText = " SELECT DISTINCT theinvoiceid,storeid " +
                                                        " FROM invoicesdet " +
                                                        " WHERE theinvoiceid IN (" + idParams + ");";
            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                if (!res.ContainsKey(Reader.GetInt64(0)))
                    res.Add(Reader.GetInt64(0), Reader.GetInt32(1));
            }
            Reader.Close();

            return res;

        }
        /// <summary>
        /// Parses a comma-separated list into values, binds each one as ?prefix0, ?prefix1 and so
        /// on, and returns their names joined by commas for an IN (...) list. Unquoted values are
        /// trimmed, while quoted ones are kept exactly. Calls on the same command need different
        /// prefixes to keep the names apart.
        /// </summary>
        private static string AddInParameters(MySqlCommand cmd, string prefix, string list)
        {
            var values = new List<string>();
            var sb = new System.Text.StringBuilder();
            char quote = '\0';
            bool quoted = false;
            string s = list ?? "";
            // Example with prefix p: the input 'a,b', c ,"d""e" yields the values a,b then c then
            // d"e, bound as ?p0,?p1,?p2.
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                // Outside quotes, a single or double quote opens a value that may contain commas
                // and drops any whitespace gathered before it. Text already there stays, so ab'c'
                // gives abc. After the closing quote, nothing more is appended until the next
                // comma ends the value.
                if (quote != '\0')
                {
                    // Inside quotes, a backslash takes the next character literally and a doubled
                    // quote stands for one quote character.
                    if (ch == '\\' && i + 1 < s.Length) sb.Append(s[++i]);
                    else if (ch == quote && i + 1 < s.Length && s[i + 1] == quote) sb.Append(s[++i]);
                    else if (ch == quote) quote = '\0';
                    else sb.Append(ch);
                }
                else if (ch == '\'' || ch == '"') { if (!quoted && string.IsNullOrWhiteSpace(sb.ToString())) sb.Clear(); quote = ch; quoted = true; }
                else if (ch == ',') { values.Add(quoted ? sb.ToString() : sb.ToString().Trim()); sb.Clear(); quoted = false; }
                else if (!quoted) sb.Append(ch);
            }
            // The last value is added after the loop, so an empty or null list still yields one
            // empty value and one parameter. An unclosed quote takes the rest of the text.
            values.Add(quoted ? sb.ToString() : sb.ToString().Trim());
            var names = new List<string>();
            for (int i = 0; i < values.Count; i++)
            {
                names.Add("?" + prefix + i);
                cmd.Parameters.Add(new MySqlParameter("?" + prefix + i, values[i]));
            }
            return string.Join(",", names);
        }
        /// <summary>
        /// Fills a grid of remaining quantities for 'a_Shoes_SC' items, with rows at the
        /// DicItemColor indexes of "name|color" keys and columns at the DicSize indexes of sizes.
        /// Cells start at -1, and only the combinations the query returns are overwritten.
        /// DicNameId and DicIdCost are filled as side outputs, keeping the first id and cost seen
        /// per name and per id.
        /// </summary>
        public static double[,] ReadDBData(Dictionary<string, int> DicItemColor, Dictionary<double, int> DicSize, Dictionary<string, string> DicNameId, Dictionary<string, double> DicIdCost, string ITNames, string ITColors, string ITSizes)
        {
            double[,] res = new double[DicItemColor.Count, DicSize.Count];
            
            for(int i = 0;i< res.GetLength(0); i++)
            {
                for(int l=0;l<res.GetLength(1);l++)
                {
                    res[i, l] = -1;
                }
            }

            Database.MySQLClass.Localcmd.Parameters.Clear();
            // Using three prefixes on one command keeps the parameter names apart.
            string nameParams = AddInParameters(Database.MySQLClass.Localcmd, "itname", ITNames);
            string colorParams = AddInParameters(Database.MySQLClass.Localcmd, "itcolor", ITColors);
            string sizeParams = AddInParameters(Database.MySQLClass.Localcmd, "itsize", ITSizes);
            // The sizes temporary table gets one row per size: replacing each comma turns
            // "?itsize0,?itsize1" into VALUES (?itsize0),(?itsize1). Items, colors and sizes are
            // cross-joined and lines are left-joined, so combinations with no line still return 0.
            // A line with a NULL size matches every size and one with a NULL color every color;
            // colors compare the trimmed text after the first '█'.
            Database.MySQLClass.Localcmd.CommandText = "DROP TEMPORARY TABLE IF EXISTS sizes; " + Environment.NewLine +
                                                        "CREATE TEMPORARY TABLE sizes " + Environment.NewLine +
                                                        "(s VARCHAR(10) NOT NULL); " + Environment.NewLine +
                                                        "INSERT INTO sizes VALUES (" + sizeParams.Replace(",", "),(") + "); " + Environment.NewLine +
                                                        "SELECT i.itemstring,nt.notestypesstring AS 'اللون',s AS 'النمرة', SUM(IFNULL(invd.quantity, 0)) AS 'العدد المتبقي',i.itemid,i.itemcost " + Environment.NewLine +
                                                        "FROM items AS i JOIN notestypes AS nt " + Environment.NewLine +
                                                        "JOIN sizes " + Environment.NewLine +
                                                        "LEFT JOIN invoicesdet AS invd " + Environment.NewLine +
                                                        "ON I.itemid = invd.theitemid " + Environment.NewLine +
                                                        "AND IFNULL(invd.Size, s) = s " + Environment.NewLine +
                                                        "AND IF(invd.Color IS NULL, TRUE, TRIM(SUBSTR(invd.Color, LOCATE('█', invd.Color) + 1)) = nt.notestypesstring) " + Environment.NewLine +
                                                        "WHERE i.itemtype = 'a_Shoes_SC' AND i.itemstring IN (" + nameParams + ") " + Environment.NewLine +
                                                        "AND nt.notestypesstring IN (" + colorParams + ") " + Environment.NewLine +
                                                        "GROUP BY I.itemid,s,nt.notestypesstring " + Environment.NewLine +
                                                        "ORDER BY I.itemid,nt.notestypesstring,s ";


            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                string A = Reader.GetValue<string>(0).Trim();
                string B = Reader.GetValue<string>(1).Trim();
                // The size is read as a number and must be a key of DicSize, or the indexer below
                // throws.
                double C = Reader.GetDouble(2);
                double D = Reader.GetDouble(3);
                string G = Reader.GetValue<string>(4).Trim();
                double H = Reader.GetDouble(5);
                // Rows whose name and color pair is not in DicItemColor are skipped.
                if (DicItemColor.ContainsKey(A + "|" + B))
                {
                    if(!DicNameId.ContainsKey(A))
                    DicNameId.Add(A, G);

                    if(!DicIdCost.ContainsKey(G))
                    DicIdCost.Add(G, H);

                    res[DicItemColor[A + "|" + B], DicSize[C]] = D;
                }
            }
            Reader.Close();

            return res;

        }
        /// <summary>
        /// Builds JSON-like text per money id from the lines of the invoices linked to the given
        /// money ids through moneydet rows with detid 1. Returns an empty dictionary for blank ids.
        /// Errors are shown in a message box and whatever was built is returned. cmd defaults to
        /// Localcmd.
        /// </summary>
        public static Dictionary<string, string> GetInvoicesDetList(string ids,MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = Database.MySQLClass.Localcmd;
        
            Dictionary<string, string> res = new Dictionary<string, string>();
            if(string.IsNullOrWhiteSpace(ids))
            return res;

            // Without the Items-Unit-Equivalent option the four unit columns are constants. With
            // it, Eqv is 'Y', unit is the text after the last '█' in SPCol7, unitquantity is
            // SPCol9, and unitprice is that number times price.
            string condReturn = "'N','','0','0'";
            if (Database.SystemOptions.GetVal("Items-Unit-Equivalent") == "Y")
                condReturn = "'Y',SUBSTRING_INDEX(spcol7,'█',-1),spcol9,SUBSTRING_INDEX(spcol7,'█',-1) * price";

            cmd.Parameters.Clear();
            string idParams = AddInParameters(cmd, "moneyid", ids);
            // The moneyid filter sits in the ON clause of the inner join to items, where it
            // removes rows just as a WHERE clause would.
            cmd.CommandText = "SELECT MoneyId,theItemId,quantity,price,storeid,"+ condReturn  + " ,it.itemcost,invoicesdet.detid " +
                             " FROM invoicesdet join moneydet on moneydet.theinvoiceid = invoicesdet.theinvoiceid " +
                             " JOIN items "+
                             " AS it ON it.itemid = invoicesdet.theitemid "+
                             " AND moneyid IN (" + idParams + ") "+
                             " AND moneydet.detid = 1 "+
                             " ORDER BY moneyid;";

            MySqlDataReader Reader = null;
            String txt = "";
            try
            {
                Reader = cmd.ExecuteReader();
                while (Reader.Read())
                {
                    // MoneyId, storeid, unitprice and itemcost are written without quotes; the
                    // other values go inside double quotes.
                    txt = "{\"MoneyId\":" + Reader.GetValue<string>(0) +",\"theItemId\":\"" + Reader.GetValue<string>(1) + "\",\"quantity\":\"" + Reader.GetValue<string>(2) + "\",\"price\":\"" + Reader.GetValue<string>(3) + "\",\"storeid\":" + Reader.GetValue<string>(4)
                        + ",\"Eqv\":\"" + Reader.GetValue<string>(5) + "\",\"unit\":\"" + Reader.GetValue<string>(6) + "\",\"unitquantity\":\"" + Reader.GetValue<string>(7) + "\",\"unitprice\":" + Reader.GetValue<string>(8)
                        + ",\"itemcost\":" + Reader.GetValue<string>(9) + "}";
                    // Several lines of one money id are joined with commas and no surrounding
                    // brackets, so two lines give {...},{...}.
                    if (res.ContainsKey(Reader.GetValue<string>(Reader.GetOrdinal("MoneyId"))))
                    {
                        res[Reader.GetValue<string>(Reader.GetOrdinal("MoneyId"))] += "," + txt;
                    }
                    else
                        res.Add(Reader.GetValue<string>(Reader.GetOrdinal("MoneyId")), txt);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }

            return res;
        }
        /// <summary>
        /// Returns an item's lines with negative quantity when type is "Sell" and with positive
        /// quantity for any other type, optionally in one store, in invoice then DetId order. The
        /// join to invoices only requires the invoice to exist; SELECT * then returns its columns
        /// too, and fields are read by name. Errors yield the lines read so far.
        /// </summary>
        public static List<InvoicesDet> RetieveInvoiceItemId(string type,string itemId,string storeId,MySqlCommand cmd1)
        {
            List<InvoicesDet> res = new List<InvoicesDet>();



            cmd1.CommandText = " SELECT * " + Environment.NewLine +
                               " FROM invoicesdet " + Environment.NewLine +
                               " JOIN invoices ON invoiceid = theinvoiceid " + Environment.NewLine +
                               " WHERE theItemId = ?itemId " + Environment.NewLine +
                               " AND "+(type == "Sell"? " Quantity < 0 ":" Quantity > 0 ")+" "+Environment.NewLine +
                               (!string.IsNullOrWhiteSpace(storeId)? " AND StoreId = ?storeId " : "") + Environment.NewLine +
                               " ORDER BY theInvoiceId, DetId ;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?storeId", storeId));


            try
            {
                MySqlDataReader Reader = cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    InvoicesDet c = new InvoicesDet();
                    c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    c.theItemId = Reader["theItemId"] as string;
                    c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                    c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                    c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                    c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                    c.Col5 = Reader["Col5"] as string;
                    c.Col6 = Reader["Col6"] as string;
                    c.SPCol7 = Reader["SPCol7"] as string;
                    c.SPCol8 = Reader["SPCol8"] as string;
                    c.SPCol9 = Reader["SPCol9"] as string;
                    c.Size = Reader["Size"] as string;
                    c.Color = Reader["Color"] as string;
                    c.tSize = Reader["tSize"] as string;
                    c.tQnts = Reader["tQnts"] as string;
                    c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                    c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                    c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                    c.InvCost = Reader["InvCost"] as string;
                    c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    res.Add(c);
                }
                Reader.Close();

            }
            catch
            {

            }


            return res;
        }
        /// <summary>
        /// Asynchronously returns the item's lines on closed 'Buy' invoices that still have
        /// Quantity - Used above 0, optionally in one store. They are ordered by closing date, then
        /// invoice and DetId, so the earliest closed stock comes first. The invoice type is the
        /// name of Global.Enums.OpType.Buy written into the SQL. Errors are swallowed and the
        /// reader is closed in finally.
        /// </summary>
        public static async Task<List<InvoicesDet>> BuyInvoiceClosedByItemId(string itemId, string storeId, MySqlCommand cmd1)
        {
            List<InvoicesDet> res = new List<InvoicesDet>();

            DbDataReader Reader = null;
            cmd1.CommandText = $@" SELECT idet.* " + Environment.NewLine +
                               $@" FROM invoicesdet AS idet " + Environment.NewLine +
                               $@" JOIN InvoiceClosed AS invc ON idet.theInvoiceId = invc.theinvoiceid " + Environment.NewLine +
                               $@" WHERE invc.IsClosed AND invc.InvoiceType = '{Global.Enums.OpType.Buy}' AND idet.theItemId = ?itemId AND idet.Quantity > 0 AND (idet.Quantity - idet.Used) > 0 " + Environment.NewLine +
                               (!string.IsNullOrWhiteSpace(storeId) ? " AND idet.StoreId = ?storeId " : "") + Environment.NewLine +
                               $@" ORDER BY invc.DateOfClosed ASC,idet.theInvoiceId, idet.DetId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?itemId", itemId));
            cmd1.Parameters.Add(new MySqlParameter("?storeId", storeId));
            try
            {

                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    InvoicesDet c = new InvoicesDet();
                    c.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                    c.theInvoiceId = Reader.GetInt64(Reader.GetOrdinal("theInvoiceId"));
                    c.theItemId = Reader["theItemId"] as string;
                    c.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                    c.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                    c.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                    c.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                    c.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                    c.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                    c.Col5 = Reader["Col5"] as string;
                    c.Col6 = Reader["Col6"] as string;
                    c.SPCol7 = Reader["SPCol7"] as string;
                    c.SPCol8 = Reader["SPCol8"] as string;
                    c.SPCol9 = Reader["SPCol9"] as string;
                    c.Size = Reader["Size"] as string;
                    c.Color = Reader["Color"] as string;
                    c.tSize = Reader["tSize"] as string;
                    c.tQnts = Reader["tQnts"] as string;
                    c.UnitId = Reader.IsDBNull(Reader.GetOrdinal("UnitId")) ? 0L : Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                    c.Note1 = Reader.IsDBNull(Reader.GetOrdinal("Note1")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                    c.Note2 = Reader.IsDBNull(Reader.GetOrdinal("Note2")) ? "" : Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                    c.InvCost = Reader["InvCost"] as string;
                    c.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                    c.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                    c.Used = Reader.GetDouble(Reader.GetOrdinal("Used"));

                    res.Add(c);
                }

            }
            catch
            {

            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return res;
        }
    }
}
