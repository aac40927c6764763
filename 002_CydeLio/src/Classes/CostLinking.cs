/*
 * Stores and reads cost-link rows, each of which ties a quantity on one invoice line (InvId,
 * DetId, InvType) to another invoice line (LInvId, LDetId) and optionally to another cost-link row
 * (RefId), carrying the unit cost, the unit price and how much of the quantity is already used.
 * Instances write themselves through Insert, Update and DeleteAsync on a command the caller
 * supplies. The static methods run report queries, which compute per-line and total profit or
 * loss, and lookup queries, which list open Buy rows and closed Sell rows for an item. Every
 * method clears and rebinds the parameters of the command it is handed, so several calls can share
 * one command. When the optional command is null, the report methods fall back to
 * Database.MySQLClass.Localcmd.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading.Tasks;
using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;

namespace CydeLio.Classes
{
    /// <summary>
    /// One row of the CostLinking table defined by StrQuery. The property order below matches the
    /// table's column order, which FillFromReader relies on.
    /// </summary>
    [Serializable]
    public class CostLinking
    {
        /// <summary>
        /// Auto-increment key. It stays 0 until Insert stores the generated value, and Update and
        /// DeleteAsync match the row by it.
        /// </summary>
        public long Id { get; set; }
        public long InvId { get; set; }
        public int DetId { get; set; }
        public string InvType { get; set; }
        public double Quantity { get; set; }
        public double Cost { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// The queries treat Quantity minus Used as the amount still open on a row. The Buy lookups
        /// skip rows where the two are equal, and RetrieveCostNotLinkingBuy totals only that
        /// remainder.
        /// </summary>
        public double Used { get; set; }
        public string theItemId { get; set; }
        public string SerialString { get; set; }
        public string Size { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// The linked invoice and its detail line. The sell-profit queries join LInvId to invoices
        /// to show that invoice's type and account. The other queries match LInvId and LDetId
        /// against a detail line or against another row's InvId and DetId.
        /// </summary>
        public long LInvId { get; set; }
        public int LDetId { get; set; }
        /// <summary>
        /// The return-sell queries require this to equal the Id of the linked Sell row. That picks
        /// one row when several rows share the same linked invoice and line.
        /// </summary>
        public long RefId { get; set; }
        /// <summary>
        /// Strings start empty rather than null, so a row inserted before every field is set still
        /// sends text values for those columns.
        /// </summary>
        public CostLinking()
        {
            Id = 0;
            InvId = LInvId = 0;
            DetId = LDetId = 0;
            InvType = theItemId = SerialString = Size = Color = "";
            Quantity = Used = Cost = Price = 0;
            RefId = 0;
        }

        /// <summary>
        /// Writes the current properties as a new row and stores the generated key in Id. Returns
        /// true on success and false on any exception, in which case Id is left as it was.
        /// </summary>
        public async Task<bool> Insert(MySqlCommand cmd)
        {
            try
            {
                // The INSERT and SELECT LAST_INSERT_ID() run as one batch on one connection. The
                // INSERT produces no result set, so the scalar read below is the key generated for
                // this insert.
                cmd.CommandText = @"INSERT INTO CostLinking
                    (InvId, DetId, InvType, Quantity, Cost, Price, Used, theItemId, SerialString ,Color ,Size, LInvId, LDetId, RefId)
                    VALUES 
                    (@InvId, @DetId, @InvType, @Quantity, @Cost, @Price, @Used, @theItemId, @SerialString, @Color, @Size,@LInvId, @LDetId, @RefId);
                    SELECT LAST_INSERT_ID();";

                // The command may still hold parameters from an earlier call, so they are removed
                // before this statement's own parameters are bound.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvId", InvId);
                cmd.Parameters.AddWithValue("@DetId", DetId);
                cmd.Parameters.AddWithValue("@InvType", InvType);
                cmd.Parameters.AddWithValue("@Quantity", Quantity);
                cmd.Parameters.AddWithValue("@Cost", Cost);
                cmd.Parameters.AddWithValue("@Price", Price);
                cmd.Parameters.AddWithValue("@Used", Used);
                cmd.Parameters.AddWithValue("@theItemId", theItemId);
                cmd.Parameters.AddWithValue("@SerialString", SerialString);
                cmd.Parameters.AddWithValue("@Color", Color);
                cmd.Parameters.AddWithValue("@Size", Size);
                cmd.Parameters.AddWithValue("@LInvId", LInvId);
                cmd.Parameters.AddWithValue("@LDetId", LDetId);
                cmd.Parameters.AddWithValue("@RefId", RefId);

                // Id is assigned only after the batch succeeds, so a failed insert never leaves a
                // half-set key on the object.
                Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                return true;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Overwrites every column of the row whose key equals Id with the current property values.
        /// Returns false on any exception.
        /// </summary>
        public async Task<bool> Update(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"UPDATE CostLinking 
                        SET InvId=@InvId, DetId=@DetId, InvType=@InvType, Quantity=@Quantity,
                          Cost=@Cost, Price=@Price, Used=@Used, theItemId=@theItemId,
                          SerialString=@SerialString, Color=@Color, Size=@Size,
                          LInvId=@LInvId, LDetId=@LDetId,RefId=@RefId
                        WHERE Id=@Id";

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvId", InvId);
                cmd.Parameters.AddWithValue("@DetId", DetId);
                cmd.Parameters.AddWithValue("@InvType", InvType);
                cmd.Parameters.AddWithValue("@Quantity", Quantity);
                cmd.Parameters.AddWithValue("@Cost", Cost);
                cmd.Parameters.AddWithValue("@Price", Price);
                cmd.Parameters.AddWithValue("@Used", Used);
                cmd.Parameters.AddWithValue("@theItemId", theItemId);
                cmd.Parameters.AddWithValue("@SerialString", SerialString);
                cmd.Parameters.AddWithValue("@Color", Color);
                cmd.Parameters.AddWithValue("@Size", Size);
                cmd.Parameters.AddWithValue("@LInvId", LInvId);
                cmd.Parameters.AddWithValue("@LDetId", LDetId);
                cmd.Parameters.AddWithValue("@RefId", RefId);
                // Id drives the WHERE clause. If no row has that key, zero rows change and the
                // method still returns true, because the affected count is not read.
                cmd.Parameters.AddWithValue("@Id", Id);

                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Synchronous delete by key, passed as a string. Only a MySqlException turns into false;
        /// any other exception reaches the caller.
        /// </summary>
        public static bool Delete(MySqlCommand cmd, string Id)
        {
            try
            {
                cmd.CommandText = @"DELETE FROM CostLinking WHERE Id=@Id";

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Id", Id);

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Builds the per-line profit table of one Sell invoice. It uses the cost-link rows whose
        /// InvId is that invoice, together with the item, the linked source invoice and that
        /// invoice's account.
        /// </summary>
        public static DataTable RetrieveSellProfit(string SellInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            // Only rows with a positive Quantity appear. Profit per unit is Price minus Cost and
            // line profit is Quantity times that. For example, Quantity 3, Price 12 and Cost 9
            // give 3 per unit and 9 for the line.
            cmd1.CommandText = @"
                SELECT cl.LInvId AS 'InvId',it.itemstring AS 'الصنف',ac.accountstring AS 'اسم الحساب',InvBRS.InvoiceType AS 'المصدر',
                    FORMAT(cl.Quantity,1) AS 'الكمية', 
                    cl.Price AS 'السعر', cl.Cost AS 'التكلفة',cl.Price - cl.Cost AS 'الربح بالوحدة',
                    cl.Quantity * (cl.Price - cl.Cost) AS 'الربح'

                FROM CostLinking AS cl JOIN items AS it ON it.ItemId = cl.theItemId

                JOIN invoices AS InvBRS ON InvBRS.InvoiceId = cl.LInvId
                JOIN accounts AS ac ON ac.accountid = InvBRS.theAccountId

                WHERE cl.Quantity > 0 
                AND InvType = 'Sell'
                AND cl.InvId = @SellInvId
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@SellInvId", SellInvId);

            var DT = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(DT);
                // The rows are already filled, so this pass only replaces each row's
                // source-invoice type with what Functions.getLangStr returns for it. The database
                // is unchanged.
                foreach (DataRow row in DT.Rows)
                {
                    row["المصدر"] = Functions.getLangStr(row["المصدر"].ToString(), "");
                }
            }
            catch
            {

            }
            return DT;
        }

        /// <summary>
        /// Starts from the detail lines of invoice InvId and finds the cost-link rows whose LInvId,
        /// LDetId and item point back at those lines. It then reports each such row with the
        /// account of the invoice that owns it (cl.InvId), so the result lists what later invoices
        /// drew from this one.
        /// </summary>
        public static DataTable RetrieveCostLinkingProfit(string InvId, Enums.OpType opType, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            // The ReturnSell branch uses the same Price minus Cost arithmetic as the other branch;
            // only the column captions change from profit to loss. opType is written into the text
            // by its enum name, so OpType.ReturnSell becomes the literal 'ReturnSell', while InvId
            // is bound as a parameter.
            cmd1.CommandText = $@"
                SELECT cl.InvId AS 'InvId',it.itemstring AS 'الصنف',ac.accountstring AS 'الزبون',FORMAT(cl.Quantity,1) AS 'الكمية', 
                    cl.Price AS 'السعر', cl.Cost AS 'التكلفة'
                    ,{((opType == Enums.OpType.ReturnSell) ? "(cl.Price - cl.Cost) AS 'الخسارة بالوحدة'" : "cl.Price - cl.Cost AS 'الربح بالوحدة'")}
                    ,{((opType == Enums.OpType.ReturnSell) ? "(cl.Quantity * (cl.Price - cl.Cost)) AS 'الخسارة'" : "cl.Quantity * (cl.Price - cl.Cost) AS 'الربح'")}

                FROM (SELECT * FROM invoicesdet AS idet WHERE idet.`theinvoiceid` = @InvId) AS idet
                JOIN items AS it ON it.ItemId = idet.theItemId  

                JOIN CostLinking AS cl ON idet.DetId = cl.LDetId 
                AND cl.LInvId = idet.theinvoiceid 
                AND cl.theItemId = idet.theItemId

                JOIN invoices AS iSell ON isell.InvoiceId = cl.InvId
                JOIN accounts AS ac ON ac.accountid = iSell.theAccountId
                
                WHERE cl.Quantity > 0 AND InvType = '{opType}'
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvId", InvId);

            var DT = new System.Data.DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(DT);
            }
            catch
            {

            }

            return DT;
        }

        /// <summary>
        /// Returns the total of the line amounts that RetrieveCostLinkingProfit lists for the same
        /// InvId and opType. The opType is again inserted by its enum name.
        /// </summary>
        public static double RetrieveCostLinkingProfitSum(string InvId, Enums.OpType opType, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            cmd1.CommandText = $@"
                SELECT {((opType == Enums.OpType.ReturnSell) ? "Sum(cl.Quantity * (cl.Price - cl.Cost)) AS 'الخسارة'" : "Sum(cl.Quantity * (cl.Price - cl.Cost)) AS 'الربح'")}

                FROM (SELECT * FROM invoicesdet AS idet WHERE idet.`theinvoiceid` = @InvId) AS idet
                JOIN items AS it ON it.ItemId = idet.theItemId  

                JOIN CostLinking AS cl ON idet.DetId = cl.LDetId 
                AND cl.LInvId = idet.theinvoiceid 
                AND cl.theItemId = idet.theItemId

                JOIN invoices AS iSell ON isell.InvoiceId = cl.InvId
                JOIN accounts AS ac ON ac.accountid = iSell.theAccountId
                
                WHERE cl.Quantity > 0 AND InvType = '{opType}'
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvId", InvId);

            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                // Only the first column of the first row is read. When no row is read or any
                // exception occurs, the method falls through to return 0.
                if (Reader.Read())
                    return Reader.GetValue<double>(0);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // The reader is closed in every path, so the shared command's connection is free
                // for the next query.
                if (Reader != null)
                    Reader.Close();
            }

            return 0;
        }

        /// <summary>
        /// Lists, for one Buy invoice, the quantity of each line still open and its value at cost.
        /// </summary>
        public static DataTable RetrieveCostNotLinkingBuy(string BuyInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            // Rows are grouped per invoice line, item and serial, and each group's open quantity
            // is SUM(Quantity - used), with NULL turned into 0. The total multiplies that by the
            // group's cost. For example, rows of 10 with 4 used and 5 with 1 used at cost 2.5 give
            // 10 open and a total of 25.
            cmd1.CommandText = @"
                SELECT it.itemstring AS 'الصنف',FORMAT(IFNULL(SUM(cl.Quantity - cl.used),0) ,1) AS 'الكمية', cl.cost AS 'التكلفة',(IFNULL(SUM(cl.Quantity - cl.used),0)) * cl.cost AS 'المجموع'

                FROM CostLinking AS cl JOIN items AS it ON it.ItemId = cl.theItemId  
                WHERE cl.InvType = 'Buy' AND cl.InvId = @BuyInvId

                GROUP BY cl.InvId,cl.DetId,cl.theItemId,cl.serialstring
                HAVING الكمية > 0
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@BuyInvId", BuyInvId);

            var DT = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(DT);
            }
            catch
            {

            }

            return DT;
        }

        /// <summary>
        /// Returns the open value at cost of one Buy invoice, computed from the same grouping as
        /// RetrieveCostNotLinkingBuy.
        /// </summary>
        public static double RetrieveCostNotLinkingBuySum(string BuyInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;

            double result = 0;
            // There is no HAVING filter here. A group whose quantity is fully used yields 0 and
            // adds nothing to the result.
            cmd1.CommandText = @"
                 SELECT (IFNULL(SUM(cl.Quantity - cl.used),0)) * cl.cost AS 'المجموع'

                FROM CostLinking AS cl JOIN items AS it ON it.ItemId = cl.theItemId  
                WHERE cl.InvType = 'Buy' AND cl.InvId = @BuyInvId

                GROUP BY cl.InvId,cl.DetId,cl.theItemId,cl.serialstring
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@BuyInvId", BuyInvId);

            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                // One row comes back per group, and the loop adds them up. Groups of 25 and 7.5
                // give 32.5. With no rows, the result stays 0.
                while (Reader.Read())
                {
                    result +=  Reader.GetValue<double>(0);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Loads one cost-link row whose InvId equals SellInvId. InvType is not filtered.
        /// </summary>
        public static async Task<CostLinking> RetrieveCostLinking(string SellInvId,MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            CostLinking costlink = null;
            DbDataReader Reader = null;
            // LIMIT 1 has no ORDER BY, so when several rows share this InvId, which one is
            // returned is not fixed by the query.
            cmd1.CommandText = @"SELECT * FROM CostLinking WHERE InvId = @SellInvId LIMIT 1";

            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@SellInvId", SellInvId);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                if (await Reader.ReadAsync())
                {
                    costlink = FillFromReader(Reader);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }

            // The result is null when no row matches or when the read throws.
            return costlink;
        }

        /// <summary>
        /// Instance form of Delete, keyed by this object's Id. As with Delete, only a
        /// MySqlException becomes false.
        /// </summary>
        public async Task<bool> DeleteAsync(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"DELETE FROM CostLinking WHERE Id=@Id;";

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Id", Id);

                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Lists the cost-link rows of closed Sell invoices for one item whose invoice belongs to
        /// account AccId. The newest closing date comes first, and ties are broken by LInvId
        /// descending. cmd1 has no fallback here and must be supplied.
        /// </summary>
        public static async Task<List<CostLinking>> SellInvoiceClosedByItemIdSameAcc(string itemId, string AccId, string storeId, string SerialString = "", MySqlCommand cmd1 = null)
        {
            List<CostLinking> res = new List<CostLinking>();
            DbDataReader Reader = null;
            string condition = "";
            // The serial filter is added only for a non-blank SerialString. A blank value matches
            // every serial.
            if (!string.IsNullOrWhiteSpace(SerialString))
                condition = " AND cl.SerialString = @SerialString ";

            cmd1.CommandText = @"
                SELECT cl.*
                FROM costlinking AS cl 
                JOIN InvoiceClosed AS invc ON cl.InvId = invc.theInvoiceId
                JOIN invoices AS i ON i.invoiceid = invc.theInvoiceId
                WHERE invc.`IsClosed` AND invc.`InvoiceType` = 'Sell'
                AND cl.theItemId = @itemId " + condition + @" AND i.theaccountid = @AccId
                ORDER BY invc.DateOfClosed DESC,cl.LInvId DESC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemId);
            cmd1.Parameters.AddWithValue("@AccId", AccId);
            // The parameter is bound even when the condition is absent. It is then unused by the
            // text and has no effect.
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    res.Add(FillFromReader(Reader));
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

        /// <summary>
        /// Lists the rows of closed Buy invoices for one item and account that still have open
        /// quantity. The oldest closing date comes first, then the lowest invoice id. cmd1 must be
        /// supplied.
        /// </summary>
        public static async Task<List<CostLinking>> BuyInvoiceClosedByItemIdSameAcc(string itemId, string AccId, string storeId, string SerialString = "", MySqlCommand cmd1 = null)
        {
            List<CostLinking> res = new List<CostLinking>();
            DbDataReader Reader = null;
            string condition = "";
            if (!string.IsNullOrWhiteSpace(SerialString))
                condition = " AND cl.SerialString = @SerialString ";
            // quantity - used != 0 drops fully used rows. The Buy type is written into the text by
            // its enum name.
            cmd1.CommandText = $@"
                SELECT cl.*
                FROM costlinking AS cl 
                JOIN InvoiceClosed AS invc ON cl.InvId = invc.theInvoiceId
                JOIN invoices AS i ON i.invoiceid = invc.theInvoiceId
                WHERE invc.`IsClosed` AND invc.`InvoiceType` = '{Enums.OpType.Buy}'
                    AND cl.theItemId = @itemId {condition} AND quantity - used != 0
                    AND i.theaccountid = @AccId
                ORDER BY invc.DateOfClosed ASC,invc.theInvoiceId ASC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemId);
            cmd1.Parameters.AddWithValue("@AccId", AccId);
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    res.Add(FillFromReader(Reader));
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

        /// <summary>
        /// Same as BuyInvoiceClosedByItemIdSameAcc but across every account. It also takes rows
        /// from closed ReturnSell invoices, kept in oldest-first order.
        /// </summary>
        public static async Task<List<CostLinking>> BuyInvoiceClosedByItemId(string itemId, string storeId, string SerialString = "", MySqlCommand cmd1 = null)
        {
            List<CostLinking> res = new List<CostLinking>();
            DbDataReader Reader = null;
            string condition = "";
            if (!string.IsNullOrWhiteSpace(SerialString))
                condition = " AND cl.SerialString = @SerialString ";
            // DISTINCT removes repeated rows, which can occur if a cost-link row matches more than
            // one InvoiceClosed row for its invoice.
            cmd1.CommandText = $@"
                    SELECT DISTINCT cl.*
                    FROM costlinking AS cl 
                    JOIN InvoiceClosed AS invc ON cl.InvId = invc.theInvoiceId
                    WHERE invc.`IsClosed` 
                        AND (invc.`InvoiceType` = '{Enums.OpType.Buy}' OR invc.`InvoiceType` = '{Enums.OpType.ReturnSell}')
                        AND cl.theItemId = @itemId {condition} AND quantity - used != 0
                    ORDER BY invc.DateOfClosed ASC,invc.theInvoiceId ASC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemId);
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    res.Add(FillFromReader(Reader));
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

        /// <summary>
        /// Reads the columns by position in the order StrQuery creates them, so it works only on
        /// SELECT * or cl.* from CostLinking. Each string column must be non-NULL for GetString to
        /// succeed.
        /// </summary>
        private static CostLinking FillFromReader(DbDataReader Reader)
        {
            int i = 0;
            // Quantity and Used are DECIMAL columns and are read through GetValue<double>. Cost
            // and Price are DOUBLE columns and are read directly with GetDouble.
            CostLinking r = new CostLinking()
            {
                Id = Reader.GetInt64(i++),
                InvId = Reader.GetInt64(i++),
                DetId = Reader.GetInt32(i++),
                InvType = Reader.GetString(i++),
                Quantity = Reader.GetValue<double>(i++),
                Cost = Reader.GetDouble(i++),
                Price = Reader.GetDouble(i++),
                Used = Reader.GetValue<double>(i++),
                theItemId = Reader.GetString(i++),
                SerialString = Reader.GetString(i++),
                Size = Reader.GetString(i++),
                Color = Reader.GetString(i++),
                LInvId = Reader.GetInt64(i++),
                LDetId = Reader.GetInt32(i++),
                RefId = Reader.GetInt64(i++),
            };
            return r;
        }

        /// <summary>
        /// For return invoice RSInvId, lists each returned line next to the Sell row it came back
        /// from, showing both the return price and the original sale price.
        /// </summary>
        public static DataTable RetrieveSellForRSell(string RSInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            // The table is joined to itself. The return row (rscl) points at the Sell row (scl)
            // through LInvId and LDetId, and RefId must equal scl.Id. Profit uses the return row's
            // own quantity, price and cost.
            cmd1.CommandText = @"
               SELECT scl.InvId AS 'InvId',it.itemstring AS 'الصنف',ac.accountstring AS 'الزبون',FORMAT(rscl.Quantity,1) AS 'الكمية', 
                rscl.Price AS 'سعر المردود',scl.Price AS 'سعر البيع', rscl.Cost AS 'التكلفة',rscl.Price - rscl.Cost AS 'الربح للوحدة',
                    (rscl.Quantity) * (rscl.Price - rscl.Cost) AS 'الربح'

                FROM CostLinking AS rscl JOIN CostLinking AS scl ON rscl.LInvId = scl.InvId AND rscl.LDetId = scl.DetId
                JOIN items AS it ON it.ItemId = rscl.theItemId  
                JOIN invoices AS iSell ON isell.InvoiceId = scl.InvId
                JOIN accounts AS ac ON ac.accountid = iSell.theAccountId

                WHERE rscl.InvId = @RSInvId AND scl.InvType = 'Sell' 
                    AND rscl.RefId = scl.Id
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@RSInvId", RSInvId);

            var DT = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(DT);
            }
            catch
            {

            }
            return DT;
        }

        /// <summary>
        /// For Buy invoice BuyInvId, lists the ReturnSell rows whose linked Sell row was drawn from
        /// that Buy invoice (scl.LInvId), with the still-open returned quantity and its loss.
        /// </summary>
        public static DataTable RetrieveRSellForBuy(string BuyInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            // The amounts use Quantity minus used of the return row. For example, 4 returned with
            // 1 used at price 10 and cost 7 give 3 per unit and 9 in total. The account comes from
            // the Sell invoice the return points at.
            cmd1.CommandText = @"
              SELECT rscl.InvId AS 'InvId',it.itemstring AS 'الصنف',ac.accountstring AS 'الزبون',FORMAT(rscl.Quantity - rscl.used,1) AS 'الكمية', 
                 rscl.Price AS 'السعر', rscl.Cost AS 'التكلفة',(rscl.Price - rscl.Cost) AS 'الخسارة للوحدة',
                    (rscl.Quantity - rscl.used) * (rscl.Price - rscl.Cost) AS 'الخسارة'

                 FROM CostLinking AS rscl JOIN CostLinking AS scl ON rscl.LInvId = scl.InvId AND rscl.LDetId = scl.DetId

                 JOIN items AS it ON it.ItemId = rscl.theItemId  
                 JOIN invoices AS iSell ON isell.InvoiceId = rscl.LInvId
                 JOIN accounts AS ac ON ac.accountid = iSell.theAccountId

                 WHERE scl.LInvId = @BuyInvId AND rscl.RefId = scl.Id AND rscl.InvType = 'ReturnSell'
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@BuyInvId", BuyInvId);

            var DT = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(DT);
            }
            catch
            {

            }
            return DT;
        }

        /// <summary>
        /// Returns the total of the profit column of RetrieveSellForRSell for the same return
        /// invoice. It returns 0 when no row is read or on an exception.
        /// </summary>
        public static double RetrieveSellForRSellSum(string RSInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            cmd1.CommandText = @"
               SELECT SUM((rscl.Quantity) * (rscl.Price - rscl.Cost)) AS 'الربح'

                FROM CostLinking AS rscl JOIN CostLinking AS scl ON rscl.LInvId = scl.InvId AND rscl.LDetId = scl.DetId
                JOIN items AS it ON it.ItemId = rscl.theItemId  
                JOIN invoices AS iSell ON isell.InvoiceId = scl.InvId
                JOIN accounts AS ac ON ac.accountid = iSell.theAccountId

                WHERE rscl.InvId = @RSInvId AND scl.InvType = 'Sell' 
                    AND rscl.RefId = scl.Id
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@RSInvId", RSInvId);

            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                    return Reader.GetValue<double>(0);
            }
            catch (Exception ex)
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
        /// Returns the total of the profit column of RetrieveSellProfit for the same Sell invoice,
        /// with the same joins and the same positive-quantity filter.
        /// </summary>
        public static double RetrieveSellProfitSum(string SellInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            cmd1.CommandText = @"
                SELECT SUM(cl.Quantity * (cl.Price - cl.Cost)) AS 'الربح'

                FROM CostLinking AS cl JOIN items AS it ON it.ItemId = cl.theItemId

                JOIN invoices AS InvBRS ON InvBRS.InvoiceId = cl.LInvId
                JOIN accounts AS ac ON ac.accountid = InvBRS.theAccountId

                WHERE cl.Quantity > 0 
                AND InvType = 'Sell'
                AND cl.InvId = @SellInvId
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@SellInvId", SellInvId);

            MySqlDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                    return Reader.GetValue<double>(0);
            }
            catch (Exception ex)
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
        /// Creates the table if it is missing. The column order here is the order FillFromReader
        /// reads. The MyISAM engine does not support transactions, so statements run on these rows
        /// are not rolled back together.
        /// </summary>
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS CostLinking(Id BIGINT AUTO_INCREMENT,InvId BIGINT DEFAULT 0,DetId INT DEFAULT 0,InvType VARCHAR(10),Quantity DECIMAL(30,6),Cost DOUBLE,Price DOUBLE,Used DECIMAL(30,6),theItemId VARCHAR(100),SerialString VARCHAR(300),Size VARCHAR(300),Color VARCHAR(300),LInvId BIGINT DEFAULT 0,LDetId INT DEFAULT 0,RefId BIGINT DEFAULT 0,PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}
