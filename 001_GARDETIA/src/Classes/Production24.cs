/*
 * Stores production records in the MySQL table production24. Each record links to two orders, a
 * cost money record, two sell invoices and a buy invoice by keeping only their ids in the row.
 * Every method takes an optional MySqlCommand and falls back to the shared MySQLClass.cmd1. Each
 * one overwrites CommandText and Parameters, so calls on the same command must run one after
 * another and never interleave. Retrieval fills id-only stubs through FillTransfer24, closes the
 * reader, and then loads each linked record in full. Delete clears the linked records before
 * removing the row, and ProductionTemplates keeps named item/quantity templates through the shared
 * command only.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One production row plus its linked business objects. The linked objects are full objects in
    /// memory but are stored as id columns.
    /// </summary>
    public class Production24
    {
        public long Id { get; set; }
        public string ProdString { get; set; }
        public string ProdType { get; set; }
        public Global.Enums.ProductionStages ProdStatus { get; set; }
        public Orders Order1 { get; set; }
        public Orders Order2 { get; set; }
        public Money CostMoney { get; set; }
        public Invoices InvoiceSell1 { get; set; }
        public Invoices InvoiceSell2 { get; set; }
        public Invoices InvoiceBuy { get; set; }
        public DateTime ProdDate { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Single-character flag. The constructor defaults it to 'Y', and FillTransfer24 reads it
        /// back with GetChar.
        /// </summary>
        public char IsActive { get; set; }

        /// <summary>
        /// Every linked property gets a fresh object, so INSERT and UPDATE always have an object to
        /// read OrderId, MoneyId or InvoiceId from, even for a record that was never linked.
        /// </summary>
        public Production24(char isactive = 'Y')
        {
            Id = 0;
            ProdString = "";
            ProdType = "";
            ProdStatus = Enums.ProductionStages.Stage1;
            Order1 = new Orders();
            Order2 = new Orders();
            CostMoney = new Money();
            InvoiceSell1 = new Invoices();
            InvoiceSell2 = new Invoices();
            InvoiceBuy = new Invoices();
            ProdDate = DateTime.Now;
            Note = "";
            IsActive = isactive;
        }

        #region MYSQL Functions
        /// <summary>
        /// DDL for the table. The ProdStatus ENUM values come from Enums.GetEnumData over
        /// ProductionStages, and the column defaults to Stage1's name. The column order here must
        /// match the ordinal reads in FillTransfer24, which uses SELECT * and reads columns by
        /// position.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS production24(Id BIGINT AUTO_INCREMENT," +
                "ProdString VARCHAR(300),ProdType VARCHAR(100)," +
                $"ProdStatus ENUM({Enums.GetEnumData(typeof(Enums.ProductionStages))}) DEFAULT '{Enums.ProductionStages.Stage1}' NOT NULL," +
                "OrderId1 BIGINT,OrderId2 BIGINT,CostMoneyId BIGINT,InvoiceSellId1 BIGINT,InvoiceSellId2 BIGINT,InvoiceBuyId BIGINT,ProdDate DATETIME,Note TEXT,IsActive CHAR(1),PRIMARY KEY(Id)) " +
                " ENGINE = MyISAM DEFAULT CHARSET=utf8;";
        #endregion

        #region Methods
        /// <summary>
        /// Inserts the row and the SELECT LAST_INSERT_ID() in one ExecuteScalar call. The new
        /// auto-increment key therefore comes back on the same connection and is stored in Id. Any
        /// exception is swallowed, and the method returns false with Id left unchanged.
        /// </summary>
        public bool INSERT(MySqlCommand cmd1 = null)
        {
            try
            {
                #region Check Reference
                // A null argument means the shared command is used, along with its connection.
                cmd1 ??= MySQLClass.cmd1;
                #endregion

                #region INSERT
                // The three free-text fields go through parameters. The status enum name, the
                // linked ids, the date formatted with HelperVars.DateTimeFormat and the flag are
                // written into the text as quoted literals.
                cmd1.CommandText = $"INSERT INTO Production24 (ProdString,ProdType,ProdStatus,OrderId1,OrderId2,CostMoneyId,InvoiceSellId1,InvoiceSellId2,InvoiceBuyId,ProdDate,Note,IsActive) " +
                    $" VALUES ( " +
                    $"@ProdString," +
                    $"@ProdType," +
                    $"'{ProdStatus}'," +
                    $"'{Order1.OrderId}'," +
                    $"'{Order2.OrderId}'," +
                    $"'{CostMoney.MoneyId}'," +
                    $"'{InvoiceSell1.InvoiceId}'," +
                    $"'{InvoiceSell2.InvoiceId}'," +
                    $"'{InvoiceBuy.InvoiceId}'," +
                    $"'{ProdDate.ToString(HelperVars.DateTimeFormat)}'," +
                    $"@Note," +
                    $"'{IsActive}');";
                // Clearing first drops parameters left on the shared command by whatever query
                // used it last. Without this, AddWithValue would add duplicate parameter names.
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ProdString", ProdString);
                cmd1.Parameters.AddWithValue("@ProdType", ProdType);
                cmd1.Parameters.AddWithValue("@Note", Note);

                // ExecuteScalar returns the first column of the first result set. The INSERT
                // yields no result set, so that value is the id from this trailing SELECT.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(cmd1.ExecuteScalar());
                return true;
                #endregion
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Rewrites every column of the row whose key equals Id. The method returns true even when
        /// no row matched, because the affected-row count is not checked.
        /// </summary>
        public bool UPDATE(MySqlCommand cmd1 = null)
        {
            try
            {
                #region Check Reference
                cmd1 ??= MySQLClass.cmd1;
                #endregion

                #region UPDATE
                cmd1.CommandText = "UPDATE Production24 SET ProdString = @ProdString, ProdType = @ProdType, " +
                    $"ProdStatus = '{ProdStatus}', " +
                    $"OrderId1 = '{Order1.OrderId}', " +
                    $"OrderId2 = '{Order2.OrderId}', " +
                    $"CostMoneyId = '{CostMoney.MoneyId}', " +
                    $"InvoiceSellId1 = '{InvoiceSell1.InvoiceId}', " +
                    $"InvoiceSellId2 = '{InvoiceSell2.InvoiceId}', " +
                    $"InvoiceBuyId = '{InvoiceBuy.InvoiceId}', " +
                    $"ProdDate = '{ProdDate.ToString(HelperVars.DateTimeFormat)}', Note = @Note, " +
                    $"IsActive = '{IsActive}'  " +
                    $"WHERE Id = '{Id}';";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ProdString", ProdString);
                cmd1.Parameters.AddWithValue("@ProdType", ProdType);
                cmd1.Parameters.AddWithValue("@Note", Note);
                cmd1.ExecuteNonQuery();
                return true;
                #endregion
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Removes the records linked to this production first, all on the same command, and then
        /// deletes the production row itself. If any step throws, the earlier steps stay done, the
        /// production row remains, and false is returned. Order1 is not touched here.
        /// </summary>
        public bool Delete(MySqlCommand cmd1 = null)
        {
            try
            {
                #region Check Reference
                cmd1 ??= MySQLClass.cmd1;
                #endregion

                #region Delete Order
                // The detail list is emptied before the delete call, so the in-memory order no
                // longer carries lines.
                if (Order2 != null)
                {
                    Order2.OrderDetailList.Clear();
                    Order2.delete("", true, cmd1, true);
                }
                #endregion

                #region Delte Money
                // Permanently deletes the money record using its three table names. The detail
                // lists are then cleared and MoneyId is set to 0, so this object no longer points
                // at the removed record.
                if (CostMoney != null)
                {
                    CostMoney.PermenantDeleteMoney("money", "moneydet", "checksdet", cmd1);
                    CostMoney.MoneyDetailList.Clear();
                    CostMoney.CheckDetailList.Clear();
                    CostMoney.MoneyId = 0;
                }
                #endregion

                #region Delete Invoice
                // Each invoice is re-saved in _EDIT mode with an emptied detail list rather than
                // deleted. The two sell invoices are checked for null, while the buy invoice is
                // checked for a nonzero InvoiceId.
                if (InvoiceSell1 != null)
                {
                    InvoiceSell1.InvoiceDetailList.Clear();
                    InvoiceSell1.InsertInvoice(Enums.FormType._EDIT, "", cmd1);
                }
                if (InvoiceSell2 != null)
                {
                    InvoiceSell2.InvoiceDetailList.Clear();
                    InvoiceSell2.InsertInvoice(Enums.FormType._EDIT, "", cmd1);
                }
                if (InvoiceBuy.InvoiceId != 0)
                {
                    InvoiceBuy.InvoiceDetailList.Clear();
                    InvoiceBuy.InsertInvoice(Enums.FormType._EDIT, "", cmd1);
                }
                #endregion

                #region Delete Production
                // The key is written into the text; the parameters left from earlier steps are not
                // used by this statement.
                cmd1.CommandText = "DELETE FROM Production24 WHERE Id = '" + Id + "';";
                cmd1.ExecuteNonQuery();
                return true;
                #endregion
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Builds a Production24 from the reader's current row. The ordinal cnt advances once per
        /// column, in the table's DDL order: Id, ProdString, ProdType, ProdStatus, the six link
        /// ids, ProdDate, Note and IsActive. Linked objects receive only their id. ProdStatus is
        /// parsed case-insensitively from the stored enum name. A NULL in a column read with
        /// GetInt64 or GetDateTime throws, and the callers turn that into a null result.
        /// </summary>
        static Production24 FillTransfer24(MySqlDataReader Reader)
        {
            int cnt = 0;
            return new Production24(isactive: 'Y')
            {
                #region Prodution
                Id = Reader.GetInt64(cnt++),
                ProdString = Reader.GetValue<string>(cnt++),
                ProdType = Reader.GetValue<string>(cnt++),
                ProdStatus = (Enums.ProductionStages)Enum.Parse(typeof(Enums.ProductionStages), Reader.GetValue<string>(cnt++), true),
                Order1 = new Orders() { OrderId = Reader.GetInt64(cnt++) },
                Order2 = new Orders() { OrderId = Reader.GetInt64(cnt++) },
                CostMoney = new Money() { MoneyId = Reader.GetInt64(cnt++) },
                InvoiceSell1 = new Invoices() { InvoiceId = Reader.GetInt64(cnt++) },
                InvoiceSell2 = new Invoices() { InvoiceId = Reader.GetInt64(cnt++) },
                InvoiceBuy = new Invoices() { InvoiceId = Reader.GetInt64(cnt++) },
                ProdDate = Reader.GetDateTime(cnt++),
                Note = Reader.GetValue<string>(cnt++),
                IsActive = Reader.GetChar(cnt++)
                #endregion
            };
        }
        /// <summary>
        /// Returns the first production row whose OrderId1 equals the argument, with its linked
        /// records loaded. It returns null when no row matches or when filling the row throws. An
        /// exception from ExecuteReader itself is outside the try and propagates to the caller.
        /// </summary>
        public static Production24 RetrieveProdByOrder24(string OrderId1, string invoicetable = "invoices", string invoicedettable = "invoicesdet", MySqlCommand cmd1 = null)
        {
            #region Check Reference
            cmd1 ??= MySQLClass.cmd1;
            #endregion

            #region Variables
            Production24 tranfer = null;
            MySqlDataReader Reader = null;
            #endregion

            #region RetreiveTransfer
            cmd1.CommandText = "SELECT * FROM Production24 WHERE OrderId1 = @OrderId1 LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@OrderId1", OrderId1);
            // The reader stays open on cmd1's connection until the finally block. That is why the
            // linked loads, which reuse cmd1, run only after Close.
            Reader = cmd1.ExecuteReader();
            try
            {
                #region Procedure
                if (Reader.Read())
                {
                    tranfer = FillTransfer24(Reader);
                }
                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing comes first, because the retrieve calls below execute new queries on the
                // same command and connection.
                if (Reader != null) Reader.Close();
                if (tranfer != null)
                {
                    // Only nonzero ids are loaded; a zero id keeps the empty stub object. Invoices
                    // use the caller's table names, while money always uses money and moneydet.
                    if (tranfer.Order1.OrderId != 0) tranfer.Order1 = Orders.retreiveOrder(tranfer.Order1.OrderId, true, 0, cmd1);
                    if (tranfer.Order2.OrderId != 0) tranfer.Order2 = Orders.retreiveOrder(tranfer.Order2.OrderId, true, 0, cmd1);
                    if (tranfer.CostMoney.MoneyId != 0) tranfer.CostMoney = Money.retreiveMoney(tranfer.CostMoney.MoneyId, cmd1, "money", "moneydet", 0);
                    if (tranfer.InvoiceSell1.InvoiceId != 0) tranfer.InvoiceSell1 = Invoices.retreiveInvoice(tranfer.InvoiceSell1.InvoiceId, cmd1, invoicetable, invoicedettable, 0);
                    if (tranfer.InvoiceSell2.InvoiceId != 0) tranfer.InvoiceSell2 = Invoices.retreiveInvoice(tranfer.InvoiceSell2.InvoiceId, cmd1, invoicetable, invoicedettable, 0);
                    if (tranfer.InvoiceBuy.InvoiceId != 0) tranfer.InvoiceBuy = Invoices.retreiveInvoice(tranfer.InvoiceBuy.InvoiceId, cmd1, invoicetable, invoicedettable, 0);
                }
            }
            #endregion

            return tranfer; ;
        }
        /// <summary>
        /// Same flow as RetrieveProdByOrder24, but it matches the primary key instead of OrderId1.
        /// A missing id gives null.
        /// </summary>
        public static Production24 RetrieveProd24(string id, string invoicetable = "invoices", string invoicedettable = "invoicesdet", MySqlCommand cmd1 = null)
        {
            #region Check Reference
            cmd1 ??= MySQLClass.cmd1;
            #endregion

            #region Variables
            Production24 tranfer = null;
            MySqlDataReader Reader = null;
            #endregion

            #region RetreiveTransfer
            cmd1.CommandText = "SELECT * FROM Production24 WHERE id = @id LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@id", id);
            Reader = cmd1.ExecuteReader();
            try
            {
                #region Procedure
                if (Reader.Read())
                {
                    tranfer = FillTransfer24(Reader);
                }
                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Reader != null) Reader.Close();
                if (tranfer != null)
                {
                    if (tranfer.Order1.OrderId != 0) tranfer.Order1 = Orders.retreiveOrder(tranfer.Order1.OrderId, true, 0, cmd1);
                    if (tranfer.Order2.OrderId != 0) tranfer.Order2 = Orders.retreiveOrder(tranfer.Order2.OrderId, true, 0, cmd1);
                    if (tranfer.CostMoney.MoneyId != 0) tranfer.CostMoney = Money.retreiveMoney(tranfer.CostMoney.MoneyId, cmd1, "money", "moneydet", 0);
                    if (tranfer.InvoiceSell1.InvoiceId != 0) tranfer.InvoiceSell1 = Invoices.retreiveInvoice(tranfer.InvoiceSell1.InvoiceId, cmd1, invoicetable, invoicedettable, 0);
                    if (tranfer.InvoiceSell2.InvoiceId != 0) tranfer.InvoiceSell2 = Invoices.retreiveInvoice(tranfer.InvoiceSell2.InvoiceId, cmd1, invoicetable, invoicedettable, 0);
                    if (tranfer.InvoiceBuy.InvoiceId != 0) tranfer.InvoiceBuy = Invoices.retreiveInvoice(tranfer.InvoiceBuy.InvoiceId, cmd1, invoicetable, invoicedettable, 0);
                }
            }
            #endregion

            return tranfer; ;
        }
        /// <summary>
        /// Reports whether any production row references the invoice, either as sell invoice 1 or
        /// as the buy invoice. InvoiceSellId2 is not searched. The string "0" returns false without
        /// running a query, and any query error also returns false.
        /// </summary>
        public static async Task<bool> IsExistHere(string InvoiceId, MySqlCommand cmd1 = null)
        {
            #region Check Reference
            cmd1 ??= MySQLClass.cmd1;
            if (InvoiceId == "0")
            {
                return false;
            }
            #endregion

            #region IsExist
            System.Data.Common.DbDataReader Reader = null;
            cmd1.CommandText = "SELECT * FROM Production24 WHERE InvoiceSellId1 = @InvoiceId OR InvoiceBuyId = @InvoiceId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvoiceId", InvoiceId);
            try
            {
                // The reader is opened inside the try, so a failing query lands in the catch, and
                // finally still closes the reader when one was opened.
                Reader = await cmd1.ExecuteReaderAsync();
                if (await Reader.ReadAsync())
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            #endregion

            return false;
        }
        /// <summary>
        /// Returns a display table of production rows with ProdDate between from and to, both ends
        /// inclusive, newest id first. A non-blank stage adds an exact ProdStatus match. stage must
        /// not be null, because ToLower is called on it before any check.
        /// </summary>
        public static async Task<DataTable> AllProductionOrders(string from, string to, string stage, int Status = 0)
        {
            #region Get DateFilterValues
            string[] df = GARDETIA.Classes.Database.SystemOptions.GetVal("Date-Filter-Values").Split('|');
            try
            {
                if (df[2] == "Y") { }
                if (df[3] == "Y") { }
            }
            catch { }
            #endregion

            string colorCondition = "";
            string colorCondition2 = "";
            // The closed-invoice filter applies only for stage5, and only when Status is 1 or 2;
            // any other Status adds no join. Status 1 keeps rows where both sell invoice 1 and the
            // buy invoice are either absent from invoiceclosed or not closed. Status 2 keeps rows
            // where both are present and closed. For example, a closed sell invoice with an open
            // buy invoice is excluded under both 1 and 2 and appears only under other Status
            // values.
            if (stage.ToLower().Trim() == "stage5")
            {
                if (Status == 1)
                {
                    colorCondition = @"
                    LEFT JOIN invoiceclosed AS ic1 ON ic1.theinvoiceid = prod.invoicesellid1 
                    LEFT JOIN invoiceclosed AS ic2 ON ic2.theinvoiceid = prod.invoicebuyid";

                    colorCondition2 = @"
                    AND (ISNULL(ic1.theinvoiceid) OR !ic1.isclosed)
                    AND (ISNULL(ic2.theinvoiceid) OR !ic2.isclosed)";
                }
                else if (Status == 2)
                {
                    colorCondition = @"
                    LEFT JOIN invoiceclosed AS ic1 ON ic1.theinvoiceid = prod.invoicesellid1 
                    LEFT JOIN invoiceclosed AS ic2 ON ic2.theinvoiceid = prod.invoicebuyid";

                    colorCondition2 = @"
                    AND !ISNULL(ic1.theinvoiceid) AND ic1.isclosed
                    AND !ISNULL(ic2.theinvoiceid) AND ic2.isclosed";
                }
            }

            #region Fill DataTable
            MySqlCommand cmd1 = MySQLClass.cmd1;
            // The account name comes from the order's account, or from sell invoice 2's account
            // when the order join finds nothing. The order label falls back to sell invoice 2's
            // number the same way. The leading orderid and invoiceid columns carry raw keys for
            // the caller, and the date is formatted in 12-hour time.
            cmd1.CommandText = $@"SELECT o.orderid,i.invoiceid,prod.id AS '#',IFNULL(oacc.accountstring,iacc.accountstring) AS 'اسم الحساب',IFNULL(CONCAT('طلبية # ',o.orderid),CONCAT('فاتورة # ',prod.invoicesellid2)) AS 'الطلبية',DATE_FORMAT(prod.proddate,'%Y-%m-%d %h:%i %p') AS 'التاريخ',prod.prodstatus AS 'الحالة'
                    FROM production24 AS prod 
                    LEFT JOIN orders AS o ON o.orderid = prod.orderid1
                    LEFT JOIN accounts AS oacc ON oacc.`accountid` = o.`theaccountid`
                    LEFT JOIN invoices AS i ON i.invoiceid = prod.invoicesellid2
                    LEFT JOIN accounts AS iacc ON iacc.`accountid` = i.`theaccountid`
                    {colorCondition}

                    WHERE ProdDate >= @from AND ProdDate <= @to   
                    {(!string.IsNullOrWhiteSpace(stage) ? " AND ProdStatus = @stage" : "")}
                    {colorCondition2}

                    Order BY prod.id DESC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@from", from);
            cmd1.Parameters.AddWithValue("@to", to);
            // @stage is always bound, even when the stage clause is left out of the text, and
            // MySQL simply ignores it then.
            cmd1.Parameters.AddWithValue("@stage", stage);

            DataTable dt = new DataTable();
            // MySQLClass.cmd1 is the same object as cmd1 here, so the adapter runs the text and
            // parameters set just above.
            var adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            await adapter.FillAsync(dt);
            #endregion

            return dt;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Maps each production stage to the background colour used for it. Any value not listed
        /// falls through to White.
        /// </summary>
        internal static Color ProductionStageColor(Enums.ProductionStages productionStages)
        {
            switch (productionStages)
            {
                case Enums.ProductionStages.Stage1:
                    return Color.LightGray;
                case Enums.ProductionStages.Stage2:
                    return Color.LightBlue;
                case Enums.ProductionStages.Stage3:
                    return Color.Khaki;
                case Enums.ProductionStages.Stage4:
                    return Color.LightGreen;
                case Enums.ProductionStages.Stage5:
                    return Color.Green;
            }
            return Color.White;
        }
        #endregion
    }


    /// <summary>
    /// One row of a production template. A template is the set of rows sharing the same TempString,
    /// each naming an item id and a quantity, both held as strings. Every method uses
    /// MySQLClass.cmd1 directly.
    /// </summary>
    public class ProductionTemplates
    {
        public Int64 Id { get; set; }
        public string TempString { get; set; }
        public string theitemid { get; set; }
        public string Quantity { get; set; }

        /// <summary>
        /// Quantity starts as "0" and the text fields start as empty strings, so an unfilled
        /// template inserts a zero quantity rather than nulls.
        /// </summary>
        public ProductionTemplates()
        {
            this.TempString = "";
            this.theitemid = "";
            Quantity = "0";
        }
        /// <summary>
        /// Inserts the row and reads back the new key through LAST_INSERT_ID in the same
        /// ExecuteScalar call. Only MySqlException is caught and turned into false; any other
        /// exception propagates to the caller.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO productiontemplates" +
                    " (TempString,theitemid,Quantity) " +
                    " VALUES (@TempString, @theitemid, @Quantity);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TempString", this.TempString);
                MySQLClass.cmd1.Parameters.AddWithValue("@theitemid", this.theitemid);
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", this.Quantity);
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// Updates all three fields of the row with key Id. It returns true even when no row
        /// matched.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE productiontemplates SET " +
                    " TempString = @TempString, " +
                    " theitemid = @theitemid, " +
                    " Quantity = @Quantity " +
                    " WHERE Id = '" + Id + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TempString", this.TempString);
                MySQLClass.cmd1.Parameters.AddWithValue("@theitemid", this.theitemid);
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", this.Quantity);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// Deletes only when both Id and theitemid match the stored row. A mismatch deletes nothing
        /// but still returns true.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " DELETE FROM productiontemplates " +
                    " WHERE Id = '" + this.Id + "' AND theitemid = @theitemid;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@theitemid", this.theitemid);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// Loads row ID into this instance, reading columns by position 1 to 3 in the order
        /// TempString, theitemid, Quantity. If no row is found, every field is left as it was. The
        /// '?' prefix on the parameter name is accepted by the connector like '@'.
        /// </summary>
        public void retreiveTanks(long ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM productiontemplates WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            if (Reader.Read())
            {
                this.Id = ID;
                this.TempString = Reader.GetValue<string>(1);
                this.theitemid = Reader.GetValue<string>(2);
                this.Quantity = Reader.GetValue<string>(3);
            }
            Reader.Close();
        }
        /// <summary>
        /// Collects every row belonging to one template name. A read error stops the loop and
        /// returns the rows gathered so far, and the reader is always closed in finally.
        /// </summary>
        public static List<ProductionTemplates> liProductionTemplates(string TempName)
        {
            List<ProductionTemplates> li = new List<ProductionTemplates>();
            ProductionTemplates piece;
            MySqlDataReader Reader = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM productiontemplates WHERE TempString = @TempName; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@TempName", TempName);
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    piece = new ProductionTemplates();
                    piece.Id = Reader.GetInt64(0);
                    piece.TempString = Reader.GetValue<string>(1);
                    piece.theitemid = Reader.GetValue<string>(2);
                    piece.Quantity = Reader.GetValue<string>(3);
                    li.Add(piece);
                }
            }
            catch
            {
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return li;
        }
        /// <summary>
        /// Lists each distinct template name once. This query takes no parameters, so leftover
        /// parameters on the shared command are not referenced. An error returns the names read so
        /// far.
        /// </summary>
        public static List<string> liProductionTemplatesString()
        {
            List<string> li = new List<string>();
            MySqlDataReader Reader = null;
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT TempString FROM productiontemplates; ";
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    li.Add(Reader.GetValue<string>(0));
                }
            }
            catch
            {
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return li;
        }
    }
}
