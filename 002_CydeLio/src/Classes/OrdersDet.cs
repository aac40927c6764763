/*
 * Maps rows of the ordersdet table, its archive table and its log table to OrdersDet objects, and
 * back. It also answers stock-quantity questions by summing the Quantity column. Nearly every
 * method uses a MySqlCommand, either the one passed in or the shared Database.MySQLClass.Localcmd,
 * and each one clears its parameters and replaces its CommandText before running. Any reader
 * opened on that command is closed before the next query on it, and before profiles are loaded or
 * written. The profile rows in odetProfList travel with the line: they are read after the lines,
 * written after the line's insert or update, and converted by the copy helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using CydeLio.Classes.Database;
using CydeLio;
using System.Data.Common;

namespace CydeLio.Classes
{
    [Serializable]
    public class OrdersDet
    {
        public string DumpVal { get; set; } = "";
        public string DumpColor { get; set; } = "";
        public string SerialDumpVal { get; set; }

        /// <summary>
        /// Order the line belongs to. Together with DetId it is the key that delete and update use
        /// in their WHERE clauses.
        /// </summary>
        public long theOrderId { get; set; } = 0;

        public double Quantity { get; set; } = 0;

        public double TotalQuan { get; set; }

        /// <summary>
        /// Defaults to "B" for a new line. ReadyOrderdetsForAcc matches the values "G" and anything
        /// starting with "M", and GetQuantity24 does not look at this column at all.
        /// </summary>
        public string Status { get; set; } = "B";

        public double Col1 { get; set; }

        public double Col2 { get; set; }

        public double Col3 { get; set; }

        public double Col4 { get; set; }

        public string Col5 { get; set; }

        public string Col6 { get; set; }

        public string SPCol7 { get; set; } = "";

        public string SPCol8 { get; set; } = "";

        public string SPCol9 { get; set; } = "";

        public string Size { get; set; } = "";

        public string Color { get; set; } = "";

        public string tSize { get; set; } = "";

        public string tQnts { get; set; } = "";

        public long UnitId { get; set; } = 0;

        public string Note1 { get; set; } = "";

        public string Note2 { get; set; } = "";
    
        /// <summary>
        /// Held and stored as a string, not a number, and it starts at "0" for a new line.
        /// </summary>
        public string InvCost { get; set; } = "0";


        public double Cost { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// Left at 0 for a new line so that insert takes the database-generated id; a nonzero value
        /// is inserted as given.
        /// </summary>
        public int DetId { get; set; }

        public int StoreId { get; set; }

        public int RefId { get; set; }

        public string theItemId { get; set; }
        /// <summary>
        /// Runs the initializer on every construction, including rows read from the database, so
        /// Global.UserParameter.CurrentUser must be set by then. The readers then overwrite it with
        /// the stored value.
        /// </summary>
        public int theUserId { get; set; } = Global.UserParameter.CurrentUser.UserId;

        /// <summary>
        /// Profile rows of this line. retreiveOrderDetList fills it, insert and update write it,
        /// and the copy helpers convert it.
        /// </summary>
        public List<OrdersDetProfiles> odetProfList = new List<OrdersDetProfiles>();

        public OrdersDet()
        {
            // Col5 and Col6 start empty here, while the other string columns get their defaults
            // from property initializers.
            Col5 = "";
            Col6 = "";
        }
        /// <summary>
        /// Empties the whole ordersdet table and rewinds its auto-increment counter in one batch.
        /// Any error is swallowed, so the caller cannot tell whether it worked.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM ordersdet;" +
                    "ALTER TABLE ordersdet AUTO_INCREMENT = 1;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// Removes a single line, matched by both theOrderId and DetId. Its profile rows are left
        /// alone. Returns false on any exception instead of throwing.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText =
                    "DELETE FROM ordersdet WHERE theOrderId = ?theOrderId " +
                    "AND DetId = ?DetId;";
                Database.MySQLClass.Localcmd.Parameters.Clear();
                Database.MySQLClass.Localcmd.Parameters.Add(
                    new MySqlParameter("?theOrderId", MySqlDbType.Int64)).Value = theOrderId;
                Database.MySQLClass.Localcmd.Parameters.Add(
                    new MySqlParameter("?DetId", MySqlDbType.Int32)).Value = DetId;
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// Gives every line whose StoreId is 0 the given store id, on the caller's command. Returns
        /// true if the statement ran and false if it threw.
        /// </summary>
        public static Boolean Repair(MySqlCommand cmd1, string StrId)
        {
            try
            {
                cmd1.CommandText = " UPDATE OrdersDet SET  StoreId = ?StrId where StoreId = '0' ";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?StrId", MySqlDbType.VarChar)).Value = StrId;
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Renames an item id in both the live and the archived detail tables in one batch. Both
        /// statements share the same two parameters, and errors are swallowed.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText =
                    "UPDATE ordersdet SET theItemId = ?NewId WHERE theItemId = ?OldId;" + 
                    "UPDATE archivedordersdet SET theItemId = ?NewId WHERE theItemId = ?OldId;";
                Database.MySQLClass.Localcmd.Parameters.Clear();
                Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?NewId", MySqlDbType.VarChar)).Value = NewId;
                Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?OldId", MySqlDbType.VarChar)).Value = OldId;
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// Copies this line, with its profiles, into archivedordersdet through insert. Because that
        /// table name contains "archive", the profiles keep their Ids and are inserted in archive
        /// mode. It does not remove the line from ordersdet; any exception becomes a false return.
        /// </summary>
        public bool archive(MySqlCommand cmd1)
        {

            try
            {
                insert(tableName: "ArchivedOrdersDet".ToLower(), cmd1: cmd1);
                return true;
            }
            catch { }

            return false;

        }
        /// <summary>
        /// Loads the lines of one order sorted by DetId, then their profiles. A positive logid
        /// switches to TableName + "log" and adds a logid filter. first = false reads
        /// archivedordersdet instead, ignoring TableName and logid. Example: order 12 with no live
        /// lines, first = true and donttouch = false gives an empty first read, which then calls
        /// itself with first = false and returns the archived lines of order 12.
        /// </summary>
        public static List<OrdersDet> retreiveOrderDetList(long OrderID, bool first = true,
            long logid = 0, bool donttouch = false, string TableName = "ordersdet", MySqlCommand cmd1 = null)
        {
            var l = new List<OrdersDet>();
            // Without a command the shared Localcmd is used, so a reader left open on it elsewhere
            // would block this query.
            if (cmd1 == null) { cmd1 = Database.MySQLClass.Localcmd; }
            if (logid > 0)
            {
                TableName += "log";
            }

            if (first) { cmd1.CommandText = "SELECT * " +
                     "FROM " + TableName + " WHERE theOrderId = ?theOrderId " + (logid > 0 ? " AND logid = ?LogId " : " ") +
                      " ORDER BY DetId"; }
            else { cmd1.CommandText = "SELECT * " +
                     "FROM archivedordersdet WHERE theOrderId = ?theOrderId ORDER BY DetId"; }

            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theOrderId", OrderID));
            if (logid > 0) { cmd1.Parameters.Add(new MySqlParameter("?LogId", logid)); }
            MySqlDataReader Reader = cmd1.ExecuteReader();

            while (Reader.Read())
            {
                var i = new OrdersDet();
                i.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                i.theOrderId = Reader.GetInt64(Reader.GetOrdinal("theOrderId"));
                // Text columns are read with "as string", so a NULL becomes a null property rather
                // than an exception. The numeric Get calls have no such guard.
                i.theItemId = Reader["theItemId"] as string;
                i.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                i.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                i.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                i.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                i.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                i.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                i.Col5 = Reader["Col5"] as string;
                i.Col6 = Reader["Col6"] as string;
                i.SPCol7 = Reader["SPCol7"] as string;
                i.SPCol8 = Reader["SPCol8"] as string;
                i.SPCol9 = Reader["SPCol9"] as string;
                i.Size = Reader["Size"] as string;
                i.Color = Reader["Color"] as string;
                i.tSize = Reader["tSize"] as string;
                i.tQnts = Reader["tQnts"] as string;
                i.UnitId = Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                i.Note1 = Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                i.Note2 = Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                i.InvCost = Reader["InvCost"] as string;
                i.Cost = Reader.GetDouble(Reader.GetOrdinal("Cost"));
                i.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                i.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                i.RefId = Reader.GetInt32(Reader.GetOrdinal("RefId"));
                i.theUserId = Reader.GetInt32(Reader.GetOrdinal("theUserId"));

                l.Add(i);
            }

            // The reader must be closed before the profile queries below, because they run on the
            // same command and connection.
            Reader.Close();

            // One profile query per line, keyed by order id, item id and DetId passed as strings.
            l.ForEach(it => { it.odetProfList = OrdersDetProfiles.AllOrdersDetProfiles(it.theOrderId.ToString(), it.theItemId, it.DetId.ToString()); });

            // The fallback runs at most once: the recursive call passes first = false, so it
            // cannot take this branch again. donttouch = true turns the fallback off, so an empty
            // live result stays empty.
            if (!donttouch && l.Count == 0 && first)
            {
                return retreiveOrderDetList(OrderID, false, 0, false, "ordersdet", cmd1);
            }

            return l;
        }


        /// <summary>
        /// Deletes every line of an order, then asks MySQL to rewind the auto-increment counter.
        /// MySQL never sets that counter below the highest remaining id plus one, so the rewind
        /// only takes effect as far as the remaining rows allow. Profile rows are not deleted here.
        /// </summary>
        public static Boolean deleteOrderDetList(long OrderID, MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null) { cmd1 = Database.MySQLClass.Localcmd; }

                cmd1.Parameters.Clear();
                cmd1.CommandText = "DELETE FROM ordersdet WHERE theOrderId = ?theOrderId;";
                cmd1.Parameters.Add(new MySqlParameter("?theOrderId", MySqlDbType.Int64)).Value = OrderID;
                cmd1.ExecuteNonQuery();

                // The rewind reuses the command after the parameters of the DELETE are still
                // attached. The ALTER statement has no placeholders, so they are not used.
                cmd1.CommandText = "ALTER TABLE ordersdet AUTO_INCREMENT = 1;";
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// Inserts this line into tableName, which is concatenated into the SQL text and must be a
        /// known table name. A DetId of 0 is overwritten with the generated id.
        /// </summary>
        public void insert(string tableName = "ordersdet", MySqlCommand cmd1 = null)
        {
            try
            {
                // Whatever tableName is, the same column list is written, so the target table must
                // have all of these columns.
                if (cmd1 == null) { cmd1 = Database.MySQLClass.Localcmd; }


                cmd1.CommandText = "INSERT INTO  " + tableName + " (theOrderId, DetId, Quantity, " +
                    "Status, Col1, Col2, Col3, Col4, Col5, Col6,SPCol7,SPCol8,SPCol9,Size,Color,tSize,tQnts,UnitId,Note1,Note2,InvCost, " +
                    "Cost, Price, StoreId, RefId, theItemId,theUserId) " +
                    "VALUES (?theOrderId, ?DetId, ?Quantity, ?Status, ?Col1, ?Col2, ?Col3, ?Col4, ?Col5, ?Col6,?SPCol7,?SPCol8,?SPCol9,?Size,?Color,?tSize,?tQnts,?unitid,?note1,?note2,?InvCost, ?Cost, ?Price, ?StoreId, ?RefId, ?theItemId,?theUserId);";
                // The insert and LAST_INSERT_ID run as one batch on the same connection, so the
                // returned id belongs to this insert. When DetId was 0 it becomes the line's DetId,
                // and the line's DetId is passed on to the profiles.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theOrderId", MySqlDbType.Int64)).Value = theOrderId;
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
                cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.String)).Value = Color;
                cmd1.Parameters.Add(new MySqlParameter("?tSize", MySqlDbType.String)).Value = tSize;
                cmd1.Parameters.Add(new MySqlParameter("?tQnts", MySqlDbType.String)).Value = tQnts;
                cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.Int64)).Value = UnitId;
                cmd1.Parameters.Add(new MySqlParameter("?Note1", MySqlDbType.String)).Value = Note1;
                cmd1.Parameters.Add(new MySqlParameter("?Note2", MySqlDbType.String)).Value = Note2;
                cmd1.Parameters.Add(new MySqlParameter("?InvCost", MySqlDbType.String)).Value = InvCost;
                cmd1.Parameters.Add(new MySqlParameter("?Cost", MySqlDbType.Double)).Value = Cost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Double)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.Int32)).Value = StoreId;
                cmd1.Parameters.Add(new MySqlParameter("?RefId", MySqlDbType.Int32)).Value = RefId;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;
                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Double)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?Status", MySqlDbType.String)).Value = Status;
                cmd1.Parameters.Add(new MySqlParameter("?theUserId", MySqlDbType.Int32)).Value = theUserId;
                try
                {
                    // A failure of the insert itself shows a message box and is then thrown on,
                    // so no profiles are written.
                    var newId = Convert.ToInt32(cmd1.ExecuteScalar());
                    // A nonzero DetId is kept as given, and the generated id returned by the batch
                    // is then ignored.
                    if (DetId == 0) { DetId = newId; }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); throw; }
                // Runs only after the line is stored, so each profile gets the line's final DetId,
                // including one just generated.
                foreach (var prof in odetProfList)
                {

                    // For the live table each profile's Id is set to 0 so it is stored as a new
                    // row. For an archive table it keeps its Id, and INSERT is told it is
                    // archiving.
                    if (!tableName.ToLower().Contains("archive"))
                    {
                        prof.Id = 0;
                    }

                    prof.theOrderId = theOrderId;
                    prof.theDetId =DetId;
                    prof.theItemId = theItemId;
                    prof.INSERT(tableName.ToLower().Contains("archive"), cmd1);
                }
            }
            catch (MySqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Overwrites every stored column of the row with the same DetId and theOrderId; no row is
        /// added when none matches. TotalQuan, SerialDumpVal and the Dump values are not stored.
        /// </summary>
        public void update(MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null) { cmd1 = Database.MySQLClass.Localcmd; }
                cmd1.CommandText = "UPDATE ordersdet SET  theItemId = ?theItemId,  Quantity = ?Quantity," +
                "  Status = ?Status,  Col1 = ?Col1,  Col2 = ?Col2,  Col3 = ?Col3,  Col4 = ?Col4,  Col5 = ?Col5," +
                "  Col6 = ?Col6,  SPCol7 = ?SPCol7,  SPCol8 = ?SPCol8,  SPCol9 = ?SPCol9,  Size = ?Size,  Color = ?Color," +
                "  tSize = ?tSize,  tQnts = ?tQnts,  UnitId = ?UnitId,  Note1 = ?Note1,  Note2 = ?Note2,  InvCost = ?InvCost," +
                "  Cost = ?Cost,  Price = ?Price,  StoreId = ?StoreId,  RefId = ?RefId,  theUserId = ?theUserId  " +
                "WHERE DetId = ?DetId AND theOrderId = ?theOrderId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?theOrderId", MySqlDbType.Int64)).Value = theOrderId;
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
                cmd1.Parameters.Add(new MySqlParameter("?Color", MySqlDbType.String)).Value = Color;
                cmd1.Parameters.Add(new MySqlParameter("?tSize", MySqlDbType.String)).Value = tSize;
                cmd1.Parameters.Add(new MySqlParameter("?tQnts", MySqlDbType.String)).Value = tQnts;
                cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.Int64)).Value = UnitId;
                cmd1.Parameters.Add(new MySqlParameter("?Note1", MySqlDbType.String)).Value = Note1;
                cmd1.Parameters.Add(new MySqlParameter("?Note2", MySqlDbType.String)).Value = Note2;
                cmd1.Parameters.Add(new MySqlParameter("?InvCost", MySqlDbType.String)).Value = InvCost;
                cmd1.Parameters.Add(new MySqlParameter("?Cost", MySqlDbType.Double)).Value = Cost;
                cmd1.Parameters.Add(new MySqlParameter("?Price", MySqlDbType.Double)).Value = Price;
                cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.Int32)).Value = StoreId;
                cmd1.Parameters.Add(new MySqlParameter("?RefId", MySqlDbType.Int32)).Value = RefId;
                cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;
                cmd1.Parameters.Add(new MySqlParameter("?Quantity", MySqlDbType.Double)).Value = Quantity;
                cmd1.Parameters.Add(new MySqlParameter("?Status", MySqlDbType.String)).Value = Status;
                cmd1.Parameters.Add(new MySqlParameter("?theUserId", MySqlDbType.Int32)).Value = theUserId;
                cmd1.ExecuteNonQuery();

                // Only this line's profiles are deleted and inserted again; the other lines of the
                // order keep theirs.
                cmd1.CommandText = "DELETE FROM OrdersDetProfiles WHERE theOrderId = ?theOrderId AND theDetId = ?DetId;";
                cmd1.ExecuteNonQuery();
                foreach (var proprow in odetProfList)
                {

                    // Each profile's Id is set to 0 and it is reinserted in non-archive mode, in
                    // the same way insert treats the live table.
                    proprow.Id = 0;
                    proprow.theOrderId = theOrderId;
                    proprow.theDetId = DetId;
                    proprow.theItemId = theItemId;
                    proprow.INSERT(false, cmd1);
                }
            }
            catch (MySqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Convenience overload for callers that want no message text.
        /// </summary>
        public Boolean checkValidationErrors()
        {

            string err = "";

            return checkValidationErrors(ref err);
        }
        /// <summary>
        /// Returns true when the line is invalid, not when it passes. The line is invalid when
        /// theItemId is blank or equals the ItemId of a freshly constructed Items, which counts as
        /// "no item chosen". The reset at the start means the message lists only errors found in
        /// this call.
        /// </summary>
        public Boolean checkValidationErrors(ref string error)
        {
            error = "";
            if (string.IsNullOrWhiteSpace(this.theItemId) || theItemId.Equals(new Items().ItemId))
            {
                // Appends the error text with a trailing newline, so further checks can add their
                // own lines.
                error += "لا يمكن أن يكون جزء الطلبية بدون صنف محدد. \n";
            }
            if (error.Equals("")) { return false; }
            else { return true; }
        }
        /// <summary>
        /// Converts each invoice line in order, one for one. CopyDet is passed through to every
        /// conversion.
        /// </summary>
        public static List<OrdersDet> getFromListInvoiceDet(List<InvoicesDet> listidet, Boolean CopyDet = false)
        {
            var listclone = new List<OrdersDet>();
            listidet.ForEach(it => {
                listclone.Add(orderDetFromInvoiceDet(it, CopyDet));

            });


            return listclone;
        }

        /// <summary>
        /// Builds an order line from an invoice line. Only when CopyDet is true does it take the
        /// invoice id as theOrderId and keep DetId; otherwise both stay 0 so a later insert gets a
        /// new DetId. Cost is not copied, and theUserId stays the current user from the
        /// constructor.
        /// </summary>
        public static OrdersDet orderDetFromInvoiceDet(InvoicesDet invoicedet, Boolean CopyDet = false)
        {
            var orderdet = new OrdersDet();
            if (CopyDet)
            {
                orderdet.theOrderId = invoicedet.theInvoiceId;
                orderdet.DetId = invoicedet.DetId;

            }
            orderdet.Col1 = invoicedet.Col1;
            orderdet.Col2 = invoicedet.Col2;
            orderdet.Col3 = invoicedet.Col3;
            orderdet.Col4 = invoicedet.Col4;
            orderdet.Col5 = invoicedet.Col5;
            orderdet.Col6 = invoicedet.Col6;

            orderdet.SPCol7 = invoicedet.SPCol7;
            orderdet.SPCol8 = invoicedet.SPCol8;
            orderdet.SPCol9 = invoicedet.SPCol9;
            orderdet.InvCost = invoicedet.InvCost;

            orderdet.Size = invoicedet.Size;
            orderdet.Color = invoicedet.Color;
            orderdet.tSize = invoicedet.tSize;
            orderdet.tQnts = invoicedet.tQnts;
            orderdet.UnitId = invoicedet.UnitId;
            orderdet.Note1 = invoicedet.Note1;
            orderdet.Note2 = invoicedet.Note2;
            orderdet.Price = invoicedet.Price;
            orderdet.Quantity = invoicedet.Quantity;
            orderdet.Status = invoicedet.Status;
            orderdet.theItemId = invoicedet.theItemId;
            orderdet.StoreId = invoicedet.StoreId;
            orderdet.InvCost = invoicedet.InvCost;
            orderdet.SerialDumpVal = invoicedet.SerialDumpVal;

            // The invoice's profile list is converted as well, with the same CopyDet flag, so
            // profiles and line agree on whether ids are kept.
            orderdet.odetProfList = OrdersDetProfiles.FromListProfFromInvoice(invoicedet.idetProfList, CopyDet);
            return orderdet;
        }
        /// <summary>
        /// Deep-copies a list of order lines, element by element, through orderDetFromOrderDet.
        /// </summary>
        public static List<OrdersDet> getFromListOrderDet(List<OrdersDet> listidet, Boolean CopyDet = false)
        {
            var listclone = new List<OrdersDet>();
            listidet.ForEach(it => {
                listclone.Add(orderDetFromOrderDet(it, CopyDet));

            });


            return listclone;
        }

        /// <summary>
        /// Copies a line into a new object. Unlike the invoice conversion, it also keeps Cost,
        /// theUserId and TotalQuan. With CopyDet false the copy has theOrderId and DetId 0, so
        /// inserting it creates a new line.
        /// </summary>
        public static OrdersDet orderDetFromOrderDet(OrdersDet orderdet, Boolean CopyDet = false)
        {
            var newdet = new OrdersDet();
            if (CopyDet)
            {
                newdet.theOrderId = orderdet.theOrderId;
                newdet.DetId = orderdet.DetId;

            }
            newdet.Col1 = orderdet.Col1;
            newdet.Col2 = orderdet.Col2;
            newdet.Col3 = orderdet.Col3;
            newdet.Col4 = orderdet.Col4;
            newdet.Col5 = orderdet.Col5;
            newdet.Col6 = orderdet.Col6;

            newdet.SPCol7 = orderdet.SPCol7;
            newdet.SPCol8 = orderdet.SPCol8;
            newdet.SPCol9 = orderdet.SPCol9;

            newdet.Size = orderdet.Size;
            newdet.Color = orderdet.Color;
            newdet.tSize = orderdet.tSize;
            newdet.tQnts = orderdet.tQnts;
            newdet.UnitId = orderdet.UnitId;
            newdet.Note1 = orderdet.Note1;
            newdet.Note2 = orderdet.Note2;
            newdet.Cost = orderdet.Cost;
            newdet.Price = orderdet.Price;
            newdet.Quantity = orderdet.Quantity;
            newdet.Status = orderdet.Status;
            newdet.theItemId = orderdet.theItemId;
            newdet.StoreId = orderdet.StoreId;
            newdet.InvCost = orderdet.InvCost;
            newdet.SerialDumpVal = orderdet.SerialDumpVal;
            newdet.theUserId = orderdet.theUserId;
            newdet.TotalQuan = orderdet.TotalQuan;

            // The profiles are copied into a new list, not shared with the source line.
            newdet.odetProfList = OrdersDetProfiles.FromListProf(orderdet.odetProfList, CopyDet);
            return newdet;
        }


        /// <summary>
        /// Returns the lines of all orders of one account whose Status is "G" or starts with "M",
        /// or whose item has itemType "a_al". An empty type skips the ordertype filter. Unlike
        /// retreiveOrderDetList, it does not load profiles.
        /// </summary>
        public static List<OrdersDet> ReadyOrderdetsForAcc(string accName, string type)
        {
            var l = new List<OrdersDet>();

            // theUserId is qualified with the table name so that the value is read from ordersdet
            // in this three-table join.
            var stri = "theOrderId, Quantity, Status, Col1, Col2, Col3, Col4, Col5, Col6,SPCol7,SPCol8,SPCol9,Size,Color,tSize,tQnts,UnitId,Note1,Note2,InvCost, " +
                "Cost, Price, DetId, StoreId, RefId, theItemId,ordersdet.theUserId ";
            Database.MySQLClass.Localcmd.CommandText = "SELECT " + stri + " FROM ordersdet,orders,items  Where theOrderId = OrderId" +
                        " AND theItemId=itemId  AND theAccountId = ?accName " + (type == "" ? "" : " AND ordertype = ?type ") +
                        " AND (Status = 'G' OR STATUS LIKE 'M%' OR itemType = 'a_al');";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?accName", MySqlDbType.VarChar)).Value = accName;
            // ?type is always added even when the query has no placeholder for it. An unused
            // parameter is simply ignored.
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?type", MySqlDbType.VarChar)).Value = type;
            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();

            while (Reader.Read())
            {
                var i = new OrdersDet();
                i.DetId = Reader.GetInt32(Reader.GetOrdinal("DetId"));
                i.theOrderId = Reader.GetInt64(Reader.GetOrdinal("theOrderId"));
                i.theItemId = Reader["theItemId"] as string;
                i.Quantity = Reader.GetDouble(Reader.GetOrdinal("Quantity"));
                i.Status = Reader.GetValue<string>(Reader.GetOrdinal("Status"));
                i.Col1 = Reader.GetDouble(Reader.GetOrdinal("Col1"));
                i.Col2 = Reader.GetDouble(Reader.GetOrdinal("Col2"));
                i.Col3 = Reader.GetDouble(Reader.GetOrdinal("Col3"));
                i.Col4 = Reader.GetDouble(Reader.GetOrdinal("Col4"));
                i.Col5 = Reader["Col5"] as string;
                i.Col6 = Reader["Col6"] as string;
                i.SPCol7 = Reader["SPCol7"] as string;
                i.SPCol8 = Reader["SPCol8"] as string;
                i.SPCol9 = Reader["SPCol9"] as string;
                i.Size = Reader["Size"] as string;
                i.Color = Reader["Color"] as string;
                i.tSize = Reader["tSize"] as string;
                i.tQnts = Reader["tQnts"] as string;
                i.UnitId = Reader.GetInt64(Reader.GetOrdinal("UnitId"));
                i.Note1 = Reader.GetValue<string>(Reader.GetOrdinal("Note1"));
                i.Note2 = Reader.GetValue<string>(Reader.GetOrdinal("Note2"));
                i.InvCost = Reader["InvCost"] as string;
                i.Cost = Reader.GetDouble(Reader.GetOrdinal("Cost"));
                i.Price = Reader.GetDouble(Reader.GetOrdinal("Price"));
                i.StoreId = Reader.GetInt32(Reader.GetOrdinal("StoreId"));
                i.RefId = Reader.GetInt32(Reader.GetOrdinal("RefId"));
                i.theUserId = Reader.GetInt32(Reader.GetOrdinal("theUserId"));

                l.Add(i);
            }
            Reader.Close();
            return l;
        }
        /// <summary>
        /// Returns the net quantity of one item, summed over positive and negative lines and
        /// rounded to 3 decimals, or 0 when nothing matches. Example: lines of 2.5 and -1.25 give
        /// 1.25. Each filter is added only when its argument is set: store, account (through a join
        /// to orders), color, size, and unit, which is compared against SPCol8.
        /// </summary>
        public static double FreeQuantityItem(string itemId, long storeId = 0, string itemColor = "", string itemSize = "", string AccID = "", string unitid = "")
        {
            var total = 0.0;
            var StoreStr = "";
            // Appended as a number only when positive, so the default 0 means all stores.
            if (storeId > 0) StoreStr = " AND StoreId = " + storeId;

            MySqlDataReader Reader = null;

            // Color LIKE CONCAT('%', value) matches any color that ends with the value. For
            // example, "Red" also matches "Dark Red".
            Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(ROUND(SUM(Quantity),3),0) " +
                 " FROM ordersdet "+
                 (string.IsNullOrWhiteSpace(AccID)? "" : " JOIN orders ON orderid = theorderid ")+
                " WHERE theItemId = ?itemId " + StoreStr +
                ( string.IsNullOrWhiteSpace(AccID) ? "" : " AND theaccountid = ?AccID ") +
                (itemColor.Equals("") ? "" : " AND Color LIKE CONCAT('%', ?itemColor) ") +
                (itemSize.Equals("") ? "" : " AND Size = ?itemSize ") +
                (unitid.Equals("") ? "" : " AND spcol8 = ?unitid ") +
                ";";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemId", MySqlDbType.VarChar)).Value = itemId;
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?AccID", MySqlDbType.VarChar)).Value = AccID;
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemColor", MySqlDbType.VarChar)).Value = itemColor;
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?itemSize", MySqlDbType.VarChar)).Value = itemSize;
            Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?unitid", MySqlDbType.VarChar)).Value = unitid;

            // On any error the partial total stays 0 and the reader is closed, so callers receive
            // 0 instead of an exception.
            try
            {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();

                if (Reader.Read()){total = Reader.GetDouble(0);}

                Reader.Close();

            }
            catch {
                if(Reader != null){Reader.Close();}
            }

            return total;
        }
        /// <summary>
        /// Sums an item's quantity into positive ("Buy") and negative ("Sell") totals. The key is
        /// the type followed by the reserved value. With EnableOrderStatus false the second column
        /// is the literal 0, so keys are "Buy0" and "Sell0"; with it on, keys such as "Sell1"
        /// separate lines by the order status's Reserved value. Only types that occur become keys.
        /// </summary>
        public static Dictionary<string, Double> GetQuantity24(
            string theItemId,
            string StoreId = "",
            string ColorStr = "",
            string SizeStr = "",
            string UnitId = "",
            string OrderId = "", bool EnableOrderStatus = false, MySqlCommand cmd1 = null)
        {
            var totalDic = new Dictionary<string, Double>();

            if (cmd1 == null) { cmd1 = Database.MySQLClass.Localcmd; }

            // The parameters are bound from the raw argument values first, because the same
            // variables are then reused to hold SQL fragments.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.VarChar)).Value = StoreId;
            cmd1.Parameters.Add(new MySqlParameter("?ColorStr", MySqlDbType.VarChar)).Value = ColorStr;
            cmd1.Parameters.Add(new MySqlParameter("?SizeStr", MySqlDbType.VarChar)).Value = SizeStr;
            cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.VarChar)).Value = UnitId;
            cmd1.Parameters.Add(new MySqlParameter("?OrderId", MySqlDbType.VarChar)).Value = OrderId;

            StoreId = string.IsNullOrWhiteSpace(StoreId) ? "" : " AND odet.StoreId = ?StoreId ";
            // Compares only the text after the first '█' in Color, trimmed. When the character is
            // absent, LOCATE gives 0 and SUBSTR starts at position 1, so the whole Color is
            // compared.
            ColorStr = string.IsNullOrWhiteSpace(ColorStr) ? "" : " AND TRIM(SUBSTR(odet.Color, LOCATE('█', odet.Color) +1)) = ?ColorStr ";
            SizeStr = string.IsNullOrWhiteSpace(SizeStr) ? "" : " AND odet.Size = ?SizeStr ";
            UnitId = string.IsNullOrWhiteSpace(UnitId) ? "" : " AND odet.UnitId = ?UnitId ";
            // The OrderId filter excludes that order, so the result covers every other order.
            OrderId = string.IsNullOrWhiteSpace(OrderId) ? "" : " AND odet.theorderid != ?OrderId ";

            MySqlDataReader Reader = null;

            // The filters sit in the ON clause of an inner join, which filters the same way a
            // WHERE clause would.
            cmd1.CommandText = $@"
                    SELECT IF(odet.quantity > 0,'Buy','Sell') AS typ,{(EnableOrderStatus ? "os.Reserved" : "'0'")},IFNULL(SUM(odet.quantity),0) AS qnt

                    FROM ordersdet AS odet
                    JOIN orders AS o ON o.orderid = odet.theorderid 
                    AND odet.theitemid = ?theItemId {OrderId} {StoreId} {ColorStr} {SizeStr} {UnitId}
                    {(EnableOrderStatus ? "JOIN orderstatus AS os ON o.`orderstatus` = os.`id`" : "")} 

                    GROUP BY {(EnableOrderStatus ? "os.Reserved," : "")}typ;
            ";

            try
            {
                Reader = cmd1.ExecuteReader();

                while (Reader.Read())
                {
                    // GROUP BY typ, together with Reserved when enabled, yields one row per key,
                    // so Add does not meet a duplicate. Any error while reading ends the loop and
                    // returns the totals read so far.
                    totalDic.Add(Reader.GetValue<String>(0) + Reader.GetValue<int>(1), Reader.GetDouble(2));
                }
            }
            catch { }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return totalDic;
        }
        /// <summary>
        /// Same filters as GetQuantity24, but returns a single net sum. With EnableOrderStatus on,
        /// only orders whose status has Reserved equal to the flag are counted. Errors and missing
        /// rows both return 0.
        /// </summary>
        public static Double GetOrderQuantity24(
            string theItemId,
            string StoreId = "",
            string ColorStr = "",
            string SizeStr = "",
            string UnitId = "",
            string OrderId = "", bool EnableOrderStatus = false, bool Reserved = false, MySqlCommand cmd1 = null)
        {
            var totalDic = new Dictionary<string, Double>();

            if (cmd1 == null) { cmd1 = Database.MySQLClass.Localcmd; }

            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theItemId", MySqlDbType.VarChar)).Value = theItemId;
            cmd1.Parameters.Add(new MySqlParameter("?StoreId", MySqlDbType.VarChar)).Value = StoreId;
            cmd1.Parameters.Add(new MySqlParameter("?ColorStr", MySqlDbType.VarChar)).Value = ColorStr;
            cmd1.Parameters.Add(new MySqlParameter("?SizeStr", MySqlDbType.VarChar)).Value = SizeStr;
            cmd1.Parameters.Add(new MySqlParameter("?UnitId", MySqlDbType.VarChar)).Value = UnitId;
            cmd1.Parameters.Add(new MySqlParameter("?OrderId", MySqlDbType.VarChar)).Value = OrderId;

            StoreId = string.IsNullOrWhiteSpace(StoreId) ? "" : " AND odet.StoreId = ?StoreId ";
            ColorStr = string.IsNullOrWhiteSpace(ColorStr) ? "" : " AND TRIM(SUBSTR(odet.Color, LOCATE('█', odet.Color) +1)) = ?ColorStr ";
            SizeStr = string.IsNullOrWhiteSpace(SizeStr) ? "" : " AND odet.Size = ?SizeStr ";
            UnitId = string.IsNullOrWhiteSpace(UnitId) ? "" : " AND odet.UnitId = ?UnitId ";
            OrderId = string.IsNullOrWhiteSpace(OrderId) ? "" : " AND odet.theorderid != ?OrderId ";

            MySqlDataReader Reader = null;

            cmd1.CommandText = $@"
                    SELECT IFNULL(SUM(odet.quantity),0) AS qnt

                    FROM ordersdet AS odet
                    JOIN orders AS o ON o.orderid = odet.theorderid 
                    AND odet.theitemid = ?theItemId {OrderId} {StoreId} {ColorStr} {SizeStr} {UnitId}
                    {(EnableOrderStatus ? $"JOIN orderstatus AS os ON o.`orderstatus` = os.`id` AND os.Reserved =  {Reserved} " : "")} ;
            ";

            try
            {
                Reader = cmd1.ExecuteReader();

                if (Reader.Read())
                {
                    return Reader.GetDouble(0);
                }
            }
            catch { }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return 0;
        }
        /// <summary>
        /// Tells whether any row of the given table uses this item id, reading the 0 or 1 that
        /// EXISTS returns. Table is placed into the SQL text directly. Errors become false.
        /// </summary>
        public bool CheckExistForItems(string ItemID,string Table = "ordersdet")
        {
            try
            {
                MySqlDataReader reader;
                Database.MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM "+ Table +" WHERE theItemId = ?ItemID)";
                Database.MySQLClass.Localcmd.Parameters.Clear();
                Database.MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?ItemID", MySqlDbType.VarChar)).Value = ItemID;
                reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    var returnVal = reader.GetInt32(0);
                    reader.Close();
                    if (returnVal == 1) { return true; }
                    else { return false; }
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Writes selected column values of the lines of the given orders into one comma-separated
        /// string, newest order id first. Every value, including the last of a row, is followed by
        /// a comma, and there is no row separator. Returns "" for blank input.
        /// </summary>
        public static string ExportOrdersDet(string Ids)
        {
            var liststr = "";
            if (string.IsNullOrWhiteSpace(Ids)) { return ""; }

            // Example: "5, 7," becomes ["5", "7"]; blank pieces are dropped. A piece that is not a
            // whole number makes long.Parse throw out of this method.
            var idList = Ids.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            if (idList.Count == 0) { return ""; }

            Database.MySQLClass.Localcmd.Parameters.Clear();
            var idParams = new List<string>();
            // Each id gets its own numbered parameter, so "5, 7" binds ?OrderId0 = 5 and ?OrderId1
            // = 7 and the SQL reads IN (?OrderId0,?OrderId1).
            for (int n = 0; n < idList.Count; n++)
            {
                var pName = "?OrderId" + n;
                idParams.Add(pName);
                Database.MySQLClass.Localcmd.Parameters.Add(
                    new MySqlParameter(pName, MySqlDbType.Int64)).Value = long.Parse(idList[n]);
            }

            Database.MySQLClass.Localcmd.CommandText = "Select Odet.* " + Environment.NewLine +
                                " FROM ordersdet AS odet" + Environment.NewLine +
                                            " Where odet.theorderid IN (" + string.Join(",", idParams) + ")" + Environment.NewLine +
                                            " ORDER BY odet.theorderid DESC;";
            MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();

            while (Reader.Read())
            {

                // Columns are taken by position from SELECT *, so the output follows the table's
                // column order. Positions 0 to 9 and 21 to 26 are written, and the rest are
                // skipped.
                liststr += Reader.GetValue<string>(0) + ",";
                liststr += Reader.GetValue<string>(1) + ",";
                liststr += Reader.GetValue<string>(2) + ",";
                liststr += Reader.GetValue<string>(3) + ",";
                liststr += Reader.GetValue<string>(4) + ",";
                liststr += Reader.GetValue<string>(5) + ",";
                liststr += Reader.GetValue<string>(6) + ",";
                liststr += Reader.GetValue<string>(7) + ",";
                // Only positions 8 and 9 turn NULL into an empty string.
                liststr += (Reader.IsDBNull(8) ? "" :
                    Reader.GetValue<String>(8)) + ",";
                liststr += (Reader.IsDBNull(9) ? "" :
                    Reader.GetValue<String>(9)) + ",";
                liststr += Reader.GetValue<string>(21) + ",";
                liststr += Reader.GetValue<string>(22) + ",";
                liststr += Reader.GetValue<string>(23) + ",";
                liststr += Reader.GetValue<string>(24) + ",";
                liststr += Reader.GetValue<string>(25) + ",";
                liststr += Reader.GetValue<string>(26) + ",";

            }
            Reader.Close();


            return liststr;


        }
        /// <summary>
        /// Lists the column names of every table called ordersdet visible in INFORMATION_SCHEMA.
        /// The query filters on table name only, not on schema.
        /// </summary>
        public static List<string> listColName()
        {
            var myStrL = new List<string>();
            Database.MySQLClass.Localcmd.CommandText = " SELECT COLUMN_NAME " +
                " FROM INFORMATION_SCHEMA.COLUMNS " +
                " WHERE TABLE_NAME = 'ordersdet';";
            MySqlDataReader Reader;
            Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                myStrL.Add(Reader.GetValue<string>(0));

            }
            Reader.Close();
            return myStrL;
        }
    }


}
