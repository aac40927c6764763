/*
 * Records a stock transfer as one transferitems row that links a buy invoice and a sell invoice,
 * with a text, a date, a note and an active flag. The flag also picks which invoice and money
 * tables the linked invoices live in. SendD maps 'Y' to the regular tables and any other value to
 * the production ones, and must run again whenever IsActive changes. Inserts wrap the row in a
 * transaction and read back its generated key, reads rebuild objects from ordinal columns, and the
 * static report joins both invoices to their stores. All database work goes through the shared
 * command MySQLClass.cmd1.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;

using MySql.Data.MySqlClient;

using System;
using System.Data;


namespace GARDETIA.Classes
{
    public class TransferItems
    {
        public long TransferItemId { get; set; }
        public string TransferItemString { get; set; }
        public long InvoiceBuyId { get; set; }
        public long InvoiceSellId { get; set; }
        public DateTime TransferItemDate { get; set; }
        public string Note { get; set; }

        public char IsActive { get; set; }

        /// <summary>
        /// Insert copies the ids from these objects. Update and GetTransferItemsByTransferItemId
        /// replace them with invoices loaded by id.
        /// </summary>
        public Invoices InvoiceBuy { get; set; }
        public Invoices InvoiceSell { get; set; }
        /// <summary>
        /// SendD sets these table names from IsActive. Update uses the invoice pair to reload
        /// InvoiceBuy and InvoiceSell.
        /// </summary>
        public string InvoiceTable { get; set; }
        public string InvoicesDetTable { get; set; }
        public string MoneyTable { get; set; }
        public string MoneyDetTable { get; set; }


        /// <summary>
        /// Any value other than 'Y', including 'N' or the default char, selects the production
        /// table set.
        /// </summary>
        public void SendD()
        {
            if (IsActive != 'Y')
            {
                InvoiceTable = "InvoicesProduction";
                InvoicesDetTable = "InvoicesDetProduction";
                MoneyTable = "MoneyProduction";
                MoneyDetTable = "MoneyDetProduction";
            }
            else
            {
                InvoiceTable = "Invoices";
                InvoicesDetTable = "InvoicesDet";
                MoneyTable = "Money";
                MoneyDetTable = "MoneyDet";
            }

        }
        /// <summary>
        /// IsActive defaults to 'Y', so a new object points at the regular tables. Both invoices
        /// start as fresh Invoices objects, whose ids Insert will copy.
        /// </summary>
        public TransferItems(char isactive = 'Y')
        {
            TransferItemId = 0;
            IsActive = isactive;
            TransferItemDate = DateTime.Now;
            InvoiceBuy = new Invoices();
            InvoiceSell = new Invoices();
            this.Note = "";
            SendD();
        }

        public bool Insert()
        {
            try
            {
                // Ids come from the linked invoice objects when present; a null invoice keeps
                // whatever id the property already holds.
                if (InvoiceBuy != null)
                {
                    InvoiceBuyId = InvoiceBuy.InvoiceId;
                }
                if (InvoiceSell != null)
                {
                    InvoiceSellId = InvoiceSell.InvoiceId;
                }
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TransferItemString", TransferItemString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                // START TRANSACTION, the INSERT and LAST_INSERT_ID() run in one ExecuteScalar, so
                // the returned key belongs to this row. The INSERT lists values by position: null
                // lets the key auto-increment, then text, buy id, sell id, date, note and flag.
                // FillTransferItemValues reads them back in the same order.
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                MySQLClass.cmd1.CommandText += "INSERT INTO transferitems VALUES (null,@TransferItemString," + InvoiceBuyId + "," + InvoiceSellId + ",'" + TransferItemDate.ToString(HelperVars.DateTimeFormat) + "',@Note,'" + IsActive + "' );";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.TransferItemId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.Parameters.Clear();

                // COMMIT is a separate call. If either call throws a MySqlException, the catch
                // calls RollbackQuietly and the method returns false.
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }
            return false;
        }

        /// <summary>
        /// The same transactional insert as Insert, except that InvoiceBuyId and InvoiceSellId are
        /// used as already set rather than copied from the invoice objects.
        /// </summary>
        public bool InsertSTN()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TransferItemString", TransferItemString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                MySQLClass.cmd1.CommandText += "INSERT INTO transferitems VALUES (null,@TransferItemString," + InvoiceBuyId + "," + InvoiceSellId + ",'" + TransferItemDate.ToString(HelperVars.DateTimeFormat) + "',@Note,'" + IsActive + "' );";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.TransferItemId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.Parameters.Clear();

                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }
            return false;
        }
        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TransferItemString", TransferItemString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);

                // Every column except the key is rewritten, and the row is picked by
                // TransferItemId.
                MySQLClass.cmd1.CommandText = "UPDATE transferitems " +
                    "SET TransferItemString = @TransferItemString," +
                     "TransferItemDate = '" + TransferItemDate.ToString(HelperVars.DateTimeFormat) + "'," +
                         "Note = @Note," +
                    "InvoiceBuyId= '" + InvoiceBuyId + "', " +
                    "InvoiceSellId= '" + InvoiceSellId + "', " +
                    "IsActive= '" + IsActive + "'" +
                    "WHERE TransferItemId = " + TransferItemId + ";";
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();


                // After the update, both invoices are reloaded from the tables SendD chose. A
                // change to IsActive therefore only moves the reload to other tables if SendD ran
                // after the flag was set.
                InvoiceBuy = Invoices.retreiveInvoice(InvoiceBuyId, MySQLClass.cmd1, InvoiceTable, InvoicesDetTable);
                InvoiceSell = Invoices.retreiveInvoice(InvoiceSellId, MySQLClass.cmd1, InvoiceTable, InvoicesDetTable);
                return true;

            }
            catch (MySqlException ex)
            {
            }
            return false;
        }
        /// <summary>
        /// The same update as Update, but InvoiceBuy and InvoiceSell are not reloaded afterward.
        /// </summary>
        public bool UpdatesSTN()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TransferItemString", TransferItemString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);

                MySQLClass.cmd1.CommandText = "UPDATE transferitems " +
                    "SET TransferItemString = @TransferItemString," +
                     "TransferItemDate = '" + TransferItemDate.ToString(HelperVars.DateTimeFormat) + "'," +
                         "Note = @Note," +
                    "InvoiceBuyId = '" + InvoiceBuyId + "', " +
                    "InvoiceSellId = '" + InvoiceSellId + "', " +
                    "IsActive = '" + IsActive + "'" +
                    "WHERE TransferItemId = " + TransferItemId + ";";
                MySQLClass.cmd1.ExecuteNonQuery(); 
                MySQLClass.cmd1.Parameters.Clear();
                return true;

            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the transfer with that key, or null when no row matches or reading fails.
        /// </summary>
        public static TransferItems GetTransferItemsByTransferItemId(long transferItemId, string invoicetable = "invoices", string invoicedettable = "invoicesdet")
        {
            TransferItems transferItems = null;

            // The key is a long written into the text, and LIMIT 1 keeps at most one row.
            MySQLClass.cmd1.CommandText = "SELECT * FROM transferitems WHERE TransferItemId = " + transferItemId + " LIMIT 1;";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (Reader.Read())
                {
                    transferItems = FillTransferItemValues(Reader);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The reader is closed before the invoices load, because retreiveInvoice runs on
                // the same cmd1. When GlobalVars.STN is true, the invoices are not loaded and keep
                // the empty objects from the constructor. The table names come from the method's
                // parameters, not from the object's SendD result.
                Reader.Close();
                if (transferItems != null && !GlobalVars.STN)
                {
                    transferItems.InvoiceBuy = Invoices.retreiveInvoice(transferItems.InvoiceBuyId, MySQLClass.cmd1, invoicetable, invoicedettable);
                    transferItems.InvoiceSell = Invoices.retreiveInvoice(transferItems.InvoiceSellId, MySQLClass.cmd1, invoicetable, invoicedettable);
                }
            }
            return transferItems;
        }
        /// <summary>
        /// Reads columns 0 to 6 in table order using a running index, then calls SendD so the table
        /// names follow the stored flag.
        /// </summary>
        private static TransferItems FillTransferItemValues(MySqlDataReader Reader)
        {
            TransferItems t = new TransferItems();
            var n = 0;
            t.TransferItemId = Reader.GetInt64(n++);
            t.TransferItemString = Reader.GetValue<string>(n++);
            t.InvoiceBuyId = Reader.GetInt64(n++);
            t.InvoiceSellId = Reader.GetInt64(n++);
            t.TransferItemDate = Reader.GetDateTime(n++);
            t.Note = Reader.GetValue<string>(n++);
            t.IsActive = Reader.GetChar(n++);
            t.SendD();
            return t;
        }

        public bool Delete()
        {
            try
            {
                // True means the statement ran, whether or not a row had that key.
                MySQLClass.cmd1.CommandText = "DELETE FROM transferitems WHERE TransferItemId = '" + TransferItemId + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns a transfer's buy or sell invoice id as a string, or "0" when no row matches or
        /// the query fails. Type is spliced into the column name, so "Sell" selects InvoiceSellId
        /// and "Buy" selects InvoiceBuyId.
        /// </summary>
        public static string GetInvoiceID(string TransferId, string Type = "Sell")
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@TransferId", TransferId);
            MySQLClass.cmd1.CommandText = "SELECT Invoice" + Type + "Id " + Environment.NewLine +
                " FROM transferitems WHERE TransferItemId = @TransferId;";

            MySqlDataReader reader = null;

            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetValue<string>(0);
                }
            }
            catch
            {
            }
            finally
            {
                // This runs before the early return too, closing the reader and clearing the
                // parameters.
                if (reader != null)
                {
                    reader.Close();
                }
                MySQLClass.cmd1.Parameters.Clear();
            }
            return "0";
        }
        /// <summary>
        /// Copies the scalar fields and recomputes the table names with SendD. It then replaces the
        /// constructor's invoices with copies made by Invoices.CopyInvoice.
        /// </summary>
        public static TransferItems CopyTransfer(TransferItems from)
        {
            TransferItems to = new TransferItems();
            to.TransferItemId = from.TransferItemId;
            to.TransferItemString = from.TransferItemString;
            to.InvoiceSellId = from.InvoiceSellId;
            to.InvoiceBuyId = from.InvoiceBuyId;
            to.Note = from.Note;
            to.TransferItemDate = from.TransferItemDate;
            to.IsActive = from.IsActive;
            to.SendD();

            to.InvoiceSell = Invoices.CopyInvoice(from.InvoiceSell, false);
            to.InvoiceBuy = Invoices.CopyInvoice(from.InvoiceBuy, false);
            return to;
        }


        /// <summary>
        /// Builds a report table of transfers in an inclusive date range, newest first, optionally
        /// filtered by store and item. Returns null when the query fails or yields no table.
        /// </summary>
        public static DataTable GetAllTransferItems(DateTime startDate, DateTime endDate, char send = 'Y', string storeId = null, string storeId1 = null, string itemid = "")
        {
            MySQLClass.cmd1.Parameters.Clear();

            // storeId filters det1, the sell invoice's detail lines; storeId1 filters det, the buy
            // invoice's detail lines.
            string StoreCommandBuy = "";
            if (!string.IsNullOrWhiteSpace(storeId))
            {
                StoreCommandBuy = "AND det1.StoreId = @storeId ";
                MySQLClass.cmd1.Parameters.AddWithValue("@storeId", storeId);
            }

            string StoreCommandSell = "";
            if (!string.IsNullOrWhiteSpace(storeId1))
            {
                StoreCommandSell = "AND det.StoreId = @storeId1 ";
                MySQLClass.cmd1.Parameters.AddWithValue("@storeId1", storeId1);
            }

            // itemid is reused here. A value becomes a JOIN that keeps only transfers whose
            // buy-side detail lines carry that item, while a blank value stays an empty string and
            // adds nothing.
            if (!string.IsNullOrWhiteSpace(itemid))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@itemid", itemid);
                itemid = " JOIN items AS it ON it.itemid = det.theitemid AND it.itemid = @itemid ";
            }

            string tablename = "invoices";
            string tabledetname = "invoicesdet";
            // Only 'N' switches to the production tables. send also filters ts.IsActive, so 'Y'
            // lists flagged rows against the regular tables and 'N' against the production ones.
            if (send == 'N')
            {
                tablename = "invoicesproduction";
                tabledetname = "invoicesdetproduction";
            }

            DataSet dsret = null;
            try
            {
                MySql.Data.MySqlClient.MySqlDataAdapter da;


                // det hangs off the buy invoice and det1 off the sell invoice, so store is the buy
                // side's store and store1 the sell side's. An invoice can have several detail
                // lines, so DISTINCT collapses the repeated rows. Dates are compared by day only,
                // so a startDate equal to endDate covers that whole day.
                MySQLClass.cmd1.CommandText = "SELECT DISTINCT TransferItemId AS 'رقم الحركة', TransferItemString AS 'البيان', DATE_FORMAT(TransferItemDate, '%d-%m-%Y') AS 'التاريخ'" + Environment.NewLine +
                    " , store1.StoreString AS 'من مخزن', store.StoreString AS 'الى مخزن' " + Environment.NewLine +
                    " FROM transferitems AS ts LEFT JOIN " + tablename + " AS invoice ON ts.InvoiceBuyId = invoice.InvoiceId " + Environment.NewLine +
                    " LEFT JOIN " + tabledetname + " AS det ON invoice.InvoiceId = det.theInvoiceId " + Environment.NewLine +

                    " LEFT JOIN " + tablename + " AS invoice1 ON ts.InvoiceSellId = invoice1.InvoiceId " + Environment.NewLine +
                    " LEFT JOIN " + tabledetname + " AS det1 ON invoice1.InvoiceId = det1.theInvoiceId " + Environment.NewLine +

                    " LEFT JOIN stores AS store ON store.StoreId = det.StoreId " + Environment.NewLine +
                    " LEFT JOIN stores AS store1 ON store1.StoreId = det1.StoreId " + Environment.NewLine +

                    itemid + Environment.NewLine +
                    " WHERE Date(ts.TransferItemDate) >= Date('" + startDate.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                    " And Date(ts.TransferItemDate) <= Date('" + endDate.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                    StoreCommandSell + StoreCommandBuy +
                    " AND ts.IsActive = '" + send.ToString() + "' " + Environment.NewLine;


                MySQLClass.cmd1.CommandText += " Order By ts.TransferItemDate DESC;";

                da = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);


                dsret = new DataSet();
                da.Fill(dsret);
            }
            catch (Exception ex)
            {
            }
            // The parameters are cleared on every path, and dsret stays null if Fill threw.
            MySQLClass.cmd1.Parameters.Clear();
            if (dsret == null)
            {
                return null;
            }
            if ((dsret.Tables.Count > 0))
            {
                return dsret.Tables[0];
            }

            return null;
        }



    }
}
