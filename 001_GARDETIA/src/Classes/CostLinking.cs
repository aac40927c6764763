/*
 * Records and queries CostLinking rows, each tying an invoice line (InvId, DetId) to the line it
 * was linked from (LInvId, LDetId), with the quantity moved, its unit cost and price, how much has
 * been used, and the item's serial, size and color. Instances are written through Insert, Update
 * or DeleteAsync on a command the caller supplies. Static methods run reporting queries that turn
 * these links into per-line or summed profit and loss for sell, return-sell and buy invoices, and
 * fetch remaining buy rows or past sell rows of closed invoices. The readers fall back to the
 * shared Database.MySQLClass.cmd1 when given no command and replace its text and parameters. On
 * error they return an empty or partial result, null or 0 rather than throwing. Row mapping
 * depends on the column order that StrQuery creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024;
using MySql.Data.MySqlClient;
using Global24 = GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Classes
{

    /// <summary>
    /// One row of the CostLinking table held in memory. Serializable, so instances can be copied or
    /// stored along with whatever holds them.
    /// </summary>
    [Serializable]
    public class CostLinking
    {
        public Int64 Id { get; set; }
        public Int64 InvId { get; set; }
        public Int32 DetId { get; set; }
        public string InvType { get; set; }
        /// <summary>
        /// Units carried by this link. It is stored as DECIMAL(30,6), while Cost and Price are
        /// DOUBLE.
        /// </summary>
        public Double Quantity { get; set; }
        public Double Cost { get; set; }
        public Double Price { get; set; }
        /// <summary>
        /// Part of Quantity already consumed by later links. The buy and return-sell queries treat
        /// Quantity - Used as what is still open.
        /// </summary>
        public Double Used { get; set; }
        public string theItemId { get; set; }
        public string SerialString { get; set; }
        public string Size { get; set; }
        public string Color { get; set; }
        public Int64 LInvId { get; set; }
        public Int32 LDetId { get; set; }
        public Int64 RefId { get; set; }

        #region New2024C#

        /// <summary>
        /// Zeroes every number and sets every string to "", so a fresh instance sent to Insert
        /// writes empty text rather than NULL into the string columns.
        /// </summary>
        public CostLinking()
        {
            Id = 0;
            InvId = LInvId = RefId = 0;
            DetId = LDetId = 0;
            Quantity = Price = Cost = 0;
            InvType = theItemId = SerialString = Color = Size = "";
            Used = 0;
        }

        /// <summary>
        /// Returns true once the row is written and Id holds the new auto-increment key. Any
        /// exception gives false and leaves Id unchanged.
        /// </summary>
        public async Task<bool> Insert(MySqlCommand cmd)
        {
            /*  Inv is the second invoice on the chain
             *  LInv is the first invoice */
            try
            {
                // Both statements run in one round trip. The trailing SELECT LAST_INSERT_ID()
                // makes ExecuteScalarAsync return the generated key instead of a row count.
                cmd.CommandText = @"INSERT INTO CostLinking
                    (InvId, DetId, InvType, Quantity, Cost, Price, Used, theItemId, SerialString ,Color ,Size, LInvId, LDetId, RefId)
                    VALUES 
                    (@InvId, @DetId, @InvType, @Quantity, @Cost, @Price, @Used, @theItemId, @SerialString, @Color, @Size,@LInvId, @LDetId, @RefId);
                    SELECT LAST_INSERT_ID();";
                // The command may be shared with other calls, so parameters left over from an
                // earlier statement are removed before adding this statement's own.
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
                // The scalar comes back as a provider numeric type, and Convert.ToInt64 turns it
                // into the key type used by Id.
                Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Overwrites every column of the row whose key equals Id with the current property values.
        /// Partial updates are not possible, so load the row first if only some fields should
        /// change.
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
                cmd.Parameters.AddWithValue("@Id", Id);
                // The affected-row count is ignored. An Id that matches no row still returns true,
                // and only an exception returns false.
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Takes the key as a string and runs synchronously. Only MySqlException is turned into
        /// false; any other exception reaches the caller.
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
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Lists each Sell link of one sell invoice with the source invoice's type and account.
        /// Per-unit profit is Price - Cost and line profit is Quantity times that, e.g. 3 units at
        /// price 10 and cost 7 give 3 per unit and 9 in total.
        /// </summary>
        public static DataTable RetrieveSellProfit(string SellInvId, MySqlCommand cmd1 = null)
        {
            // Using the shared command overwrites any text and parameters a caller had left on it.
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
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

            DataTable dt = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                // Errors from the query or from the loop below are swallowed, so the caller may
                // get an empty table with no sign of failure.
                adapter.Fill(dt);

                // Runs after Fill so the type column shows the text from Functions.getLangStr
                // instead of the raw type value stored in the database.
                foreach (DataRow dr in dt.Rows)
                {
                    dr["المصدر"] = Functions.getLangStr(dr["المصدر"].ToString());
                }
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// Starts from the detail lines of invoice InvId as the linked-from side. It joins the
        /// links whose LInvId, LDetId and item match each line, then the later invoice (cl.InvId)
        /// and its account.
        /// </summary>
        public static DataTable RetrieveCostLinkingProfit(string InvId, Global24.OpType opType, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;

            // opType changes two things: the InvType filter, where its enum name is written into
            // the SQL text, and, for ReturnSell, the names of the last two columns, which become
            // loss labels. The formula stays Price - Cost. Callers that read those columns by name
            // must therefore pick the name that matches opType.
            cmd1.CommandText = $@"
                SELECT cl.InvId AS 'InvId',it.itemstring AS 'الصنف',ac.accountstring AS 'الزبون',FORMAT(cl.Quantity,1) AS 'الكمية', 
                    cl.Price AS 'السعر', cl.Cost AS 'التكلفة'
                    ,{(opType == Global24.OpType.ReturnSell ? "(cl.Price - cl.Cost) AS 'الخسارة بالوحدة'" : "cl.Price - cl.Cost AS 'الربح بالوحدة'")}
                    ,{(opType == Global24.OpType.ReturnSell ? "(cl.Quantity * (cl.Price - cl.Cost)) AS 'الخسارة'" : "cl.Quantity * (cl.Price - cl.Cost) AS 'الربح'")}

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

            DataTable dt = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(dt);
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// Sums Quantity * (Price - Cost) over the same joins and filters as
        /// RetrieveCostLinkingProfit, so the total matches that table's last column.
        /// </summary>
        public static double RetrieveCostLinkingProfitSum(string InvId, Global24.OpType opType, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;

            cmd1.CommandText = $@"
                SELECT {(opType == Global24.OpType.ReturnSell ? "Sum(cl.Quantity * (cl.Price - cl.Cost)) AS 'الخسارة'" : "Sum(cl.Quantity * (cl.Price - cl.Cost)) AS 'الربح'")}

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

            // The reader is closed in finally, so the shared command's connection can take a new
            // query even when reading fails. Any exception ends in a return of 0.
            System.Data.Common.DbDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    return Reader.GetValue<Double>(0);
                }

            }
            catch (Exception) { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// Shows what is left of each line of a buy invoice. Links are grouped per line, item and
        /// serial, the remaining quantity is SUM(Quantity - used) and the total is that times the
        /// group's cost. For example, 10 bought with 4 used at cost 5 gives 6 and 30.
        /// </summary>
        public static DataTable RetrieveCostNotLinkingBuy(string BuyInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;

            // HAVING refers to the quantity column by its alias, so groups with nothing left are
            // dropped from the table.
            cmd1.CommandText = @"
                SELECT it.itemstring AS 'الصنف',FORMAT(IFNULL(SUM(cl.Quantity - cl.used),0) ,1) AS 'الكمية', cl.cost AS 'التكلفة',(IFNULL(SUM(cl.Quantity - cl.used),0)) * cl.cost AS 'المجموع'

                FROM CostLinking AS cl JOIN items AS it ON it.ItemId = cl.theItemId  
                WHERE cl.InvType = 'Buy' AND cl.InvId = @BuyInvId

                GROUP BY cl.InvId,cl.DetId,cl.theItemId,cl.serialstring
                HAVING الكمية > 0
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@BuyInvId", BuyInvId);

            DataTable dt = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(dt);
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// Adds up, in C#, the per-group remaining value that RetrieveCostNotLinkingBuy computes.
        /// There is no HAVING here, so every group's product is added, e.g. groups worth 30 and 12
        /// give 42.
        /// </summary>
        public static double RetrieveCostNotLinkingBuySum(string BuyInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;

            double BuySum = 0;
            cmd1.CommandText = @"
                 SELECT (IFNULL(SUM(cl.Quantity - cl.used),0)) * cl.cost AS 'المجموع'

                FROM CostLinking AS cl JOIN items AS it ON it.ItemId = cl.theItemId  
                WHERE cl.InvType = 'Buy' AND cl.InvId = @BuyInvId

                GROUP BY cl.InvId,cl.DetId,cl.theItemId,cl.serialstring
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@BuyInvId", BuyInvId);

            System.Data.Common.DbDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                // One row comes back per group, so all rows are read. If an exception occurs
                // partway, the sum reached so far is returned.
                while (Reader.Read())
                {
                    BuySum += Reader.GetValue<Double>(0);
                }
            }
            catch (Exception) { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return BuySum;
        }

        /// <summary>
        /// Returns the first row whose InvId equals the given invoice, or null when none is found
        /// or the query fails. LIMIT 1 without ORDER BY lets the database choose which row that is.
        /// </summary>
        public static async Task<CostLinking> RetrieveCostLinking(string SellInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            CostLinking costlink = null;
            System.Data.Common.DbDataReader Reader = null;

            // SELECT * feeds FillFromReader, which maps columns by position.
            cmd1.CommandText = "SELECT * FROM CostLinking WHERE InvId = @SellInvId LIMIT 1";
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
            catch (Exception) { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return costlink;
        }

        /// <summary>
        /// Deletes the row whose key is this instance's Id. As with Delete, only MySqlException is
        /// turned into false.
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
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Collects the links of closed Sell invoices of one account for one item, newest closed
        /// first, then by linked-from invoice in descending order. When SerialString is blank,
        /// every serial matches.
        /// </summary>
        public static async Task<List<CostLinking>> SellInvoiceClosedByItemIdSameAcc(string itemId, string AccId, string  storeId, string SerialString = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            List<CostLinking> res= new List<CostLinking>();
            System.Data.Common.DbDataReader Reader = null;
            // The serial condition is only added when a serial is given. The @SerialString
            // parameter is bound either way, since an unused parameter does no harm.
            string f = "";
            if (!String.IsNullOrWhiteSpace(SerialString))
            {
                f = " AND cl.SerialString = @SerialString ";
            }
            cmd1.CommandText = $@"
                SELECT cl.*
                FROM costlinking AS cl 
                JOIN InvoiceClosed AS invc ON cl.InvId = invc.theInvoiceId
                JOIN invoices AS i ON i.invoiceid = invc.theInvoiceId
                WHERE invc.`IsClosed` AND invc.`InvoiceType` = 'Sell'
                AND cl.theItemId = @itemId {f} AND i.theaccountid = @AccId
                ORDER BY invc.DateOfClosed DESC,cl.LInvId DESC;";
            cmd1.Parameters.Clear();
            // A null item or account id is bound as "", which matches only rows that store an
            // empty value.
            cmd1.Parameters.AddWithValue("@itemId", itemId ?? "");
            cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    res.Add(FillFromReader(Reader));
                }
            }
            catch { }
            finally 
            {
                if (Reader != null) Reader.Close();
            }
            return res;
        }

        /// <summary>
        /// Returns links of closed Buy invoices of one account and item that still have Quantity -
        /// used other than zero. The earliest closed invoice comes first, with invoice id breaking
        /// ties.
        /// </summary>
        public static async Task<List<CostLinking>> BuyInvoiceClosedByItemIdSameAcc(string itemId, string AccId,string storeId ,string SerialString = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            List<CostLinking> res = new List<CostLinking>();
            System.Data.Common.DbDataReader Reader = null;

            string f = "";
            if (!String.IsNullOrWhiteSpace(SerialString))
            {
                f = " AND cl.SerialString = @SerialString ";
            }
            // The invoice type is written into the SQL text from the enum name of OpType.Buy, so
            // it must match the text stored in InvoiceClosed.
            cmd1.CommandText = $@"
                SELECT cl.*
                FROM costlinking AS cl 
                JOIN InvoiceClosed AS invc ON cl.InvId = invc.theInvoiceId
                JOIN invoices AS i ON i.invoiceid = invc.theInvoiceId
                WHERE invc.`IsClosed` AND invc.`InvoiceType` = '{Global24.OpType.Buy}'
                    AND cl.theItemId = @itemId {f} AND quantity - used != 0
                    AND i.theaccountid = @AccId
                ORDER BY invc.DateOfClosed ASC,invc.theInvoiceId ASC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemId ?? "");
            cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    res.Add(FillFromReader(Reader));
                }
            }
            catch { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return res;
        }

        /// <summary>
        /// Like BuyInvoiceClosedByItemIdSameAcc but for any account, and closed ReturnSell invoices
        /// count as well as Buy ones. Links with an open remainder come back oldest first.
        /// </summary>
        public static async Task<List<CostLinking>> BuyInvoiceClosedByItemId(string itemId, string storeId, string SerialString = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            List<CostLinking> res= new List<CostLinking>();
            System.Data.Common.DbDataReader Reader = null;

            string f = "";
            if (!String.IsNullOrWhiteSpace(SerialString))
            {
                f = " AND cl.SerialString = @SerialString ";
            }
            // DISTINCT drops identical link rows from the result.
            cmd1.CommandText = $@"
                    SELECT DISTINCT cl.*
                    FROM costlinking AS cl 
                    JOIN InvoiceClosed AS invc ON cl.InvId = invc.theInvoiceId
                    WHERE invc.`IsClosed` 
                        AND (invc.`InvoiceType` = '{Global24.OpType.Buy}' OR invc.`InvoiceType` = '{Global24.OpType.ReturnSell}')
                        AND cl.theItemId = @itemId {f} AND quantity - used != 0
                    ORDER BY invc.DateOfClosed ASC,invc.theInvoiceId ASC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemId ?? "");
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    res.Add(FillFromReader(Reader));
                }
            }
            catch { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return res;
        }

        /// <summary>
        /// Maps the current reader row by column position in the CREATE TABLE order of StrQuery,
        /// where Size comes before Color. Callers must select cl.* or SELECT * from CostLinking,
        /// and adding or reordering table columns would shift every later field.
        /// </summary>
        private static CostLinking FillFromReader(System.Data.Common.DbDataReader Reader)
        {
            // The index goes up by one with each property initializer, and the initializers run in
            // the order written, so each property reads the next column.
            int i = 0;
            return new CostLinking()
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
                RefId = Reader.GetInt64(i++)
            };
        }

        /// <summary>
        /// Explains a return-sell invoice. It pairs each of its links with the Sell link it points
        /// to, through LInvId and LDetId matching that link's InvId and DetId and through RefId
        /// equal to its Id. It shows the return price beside the original sale price, the cost and
        /// the profit taken from the return row.
        /// </summary>
        public static DataTable RetrieveSellForRSell(string RSInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            // The RefId = Id condition narrows the match to the single sell link, even if several
            // links share the same invoice and line.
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

            DataTable dt = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(dt);
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// Lists return-sell links whose matching Sell link was itself linked from buy invoice
        /// BuyInvId. Each is shown with its open quantity (Quantity - used) and the loss on that
        /// part, e.g. 5 returned with 2 used at price 8 and cost 6 gives 3 units and 6.
        /// </summary>
        public static DataTable RetrieveRSellForBuy(string BuyInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            // The account comes from the invoice in rscl.LInvId, which is the sell invoice the
            // goods were returned against.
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

            DataTable dt = new DataTable();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd1);
                adapter.Fill(dt);
            }
            catch { }
            return dt;
        }


        /// <summary>
        /// Returns the sum of the profit column of RetrieveSellForRSell over the same joins and
        /// filters, or 0 when nothing is read or an exception is thrown.
        /// </summary>
        public static double RetrieveSellForRSellSum(string RSInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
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

            System.Data.Common.DbDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    return Reader.GetValue<Double>(0);
                }

            }
            catch (Exception) { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// Gives the total of the profit column of RetrieveSellProfit, with the same joins and
        /// Quantity &gt; 0 filter, so the two stay consistent.
        /// </summary>
        public static double RetrieveSellProfitSum(string SellInvId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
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

            System.Data.Common.DbDataReader Reader = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    return Reader.GetValue<Double>(0);
                }

            }
            catch (Exception) { }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// Creates the table only if it is missing. FillFromReader depends on its column order. The
        /// MyISAM engine does not support transactions, so writes to this table are not undone by a
        /// rollback.
        /// </summary>
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS CostLinking(" +
        @"Id BIGINT AUTO_INCREMENT," +
        @"InvId BIGINT DEFAULT 0," +
        @"DetId INT DEFAULT 0," +
        @"InvType VARCHAR(10)," +
        @"Quantity DECIMAL(30,6)," +
        @"Cost DOUBLE," +
        @"Price DOUBLE," +
        @"Used DECIMAL(30,6)," +
        @"theItemId VARCHAR(100)," +
        @"SerialString VARCHAR(300)," +
        @"Size VARCHAR(300)," +
        @"Color VARCHAR(300)," +
        @"LInvId BIGINT DEFAULT 0," +
        @"LDetId INT DEFAULT 0," +
        @"RefId BIGINT DEFAULT 0," +
        @"PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        #endregion
    }
}
