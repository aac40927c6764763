/*
 * Models an order header with its list of detail lines and moves it between the live orders table,
 * the archivedorders table and the orderslog table, alongside static queries that build order
 * lists and printable reports. Writes go header first and then details: insert, update and delete
 * handle the header row and afterwards recreate or remove the OrdersDet rows and detail profiles
 * under the same OrderId. Most methods borrow the static MySQLClass.cmd1, some use cmd3 or CmdLog,
 * reset its CommandText and Parameters, and close their reader before the next query runs on that
 * command. The comma-wrapped user list kept in theUserId is what the visibility filter in
 * allOrders matches against.
 */
using GARDETIA.Global;
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.Json.Serialization;

namespace GARDETIA.Classes
{
    [Serializable]
    public class Orders
    {
        /// <summary>
        /// Auto-increment key of the orders table; insert fills it from LAST_INSERT_ID unless
        /// withId is set, and each detail gets it copied into theOrderId before being written.
        /// </summary>
        public long OrderId { get; set; }
        public string OrderNote { get; set; }
        /// <summary>
        /// Account the order is booked to; checkValidationErrors rejects a blank value or the id a
        /// fresh Accounts object starts with, and the list queries join it to accounts.AccountId.
        /// </summary>
        public string theAccountId { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime GetDate { get; set; }
        /// <summary>
        /// CurrId and CurrVal both default to 1 in the constructor, and orderFromInvoice leaves
        /// them at those defaults.
        /// </summary>
        public int CurrId { get; set; }
        public double CurrVal { get; set; }
        /// <summary>
        /// Stored as text and compared in SQL with literals such as Buy, Sell, CBuy, CSell and
        /// ReturnBuy; the privilege filters hide Buy or Sell orders from users lacking the matching
        /// right.
        /// </summary>
        public string orderType { get; set; }
        public string ManualId { get; set; }

        /// <summary>
        /// Comma-delimited user ids with a leading and trailing comma, e.g. ",3,7,"; the wrapping
        /// commas let addUserId and the SQL filter LIKE '%,id,%' match whole ids, so id 1 is not
        /// found inside ",11,".
        /// </summary>
        public string theUserId { get; set; }
        /// <summary>
        /// Key into the orderstatus table; the list and address queries join os.Id to it to show
        /// the status text.
        /// </summary>
        public long orderstatus { get; set; }
        /// <summary>
        /// Joined to orderoutdate.id when allOrders filters by OrderByGetDate and compared directly
        /// when an Outdateid filter is given.
        /// </summary>
        public int outdateId { get; set; }
        public string NoteInVis { get; set; }
        public int ImagesCount { get; set; }

        /// <summary>
        /// Not a database column: retreiveOrder sets it to true when the order was found only in
        /// archivedorders.
        /// </summary>
        public bool archived { get; set; }
        /// <summary>
        /// Detail lines held in memory; insert and update write each one under this order's id, and
        /// delete compares their count with the rows it actually removes.
        /// </summary>
        public List<OrdersDet> OrderDetailList { get; set; }

        /// <summary>
        /// Serialized by System.Text.Json as TaxId rather than by the property name; the next two
        /// attributes rename DiscountId and DiscountValue the same way.
        /// </summary>
        [JsonPropertyName("TaxId")]
        public int DumpTaxId { set; get; }
        [JsonPropertyName("DiscountId")]
        public int DumpDiscountId { set; get; }
        [JsonPropertyName("DiscountValue")]
        public string DumpDiscValue { set; get; }

        public bool DumpProd { set; get; }
        /// <summary>
        /// Log row id, filled by ListOrders when it reads orderslog and passed on so each log
        /// version loads its own detail rows.
        /// </summary>
        public long Dumplogid { set; get; }

        /// <summary>
        /// Sets defaults so a new order can be validated and inserted without further setup: both
        /// dates are now, currency 1 at rate 1, empty notes and manual number, status and delivery
        /// slot 0, and an empty detail list that AddDetail and insert need to be non-null.
        /// </summary>
        public Orders()
        {
            this.OrderDate = DateTime.Now;
            this.GetDate = DateTime.Now;
            this.NoteInVis = "";
            this.OrderNote = "";
            this.CurrId = 1;
            this.CurrVal = 1;
            this.NoteInVis = "";
            this.ImagesCount = 0;
            // Starts the user list with the current user's id wrapped in commas, e.g. ",5,", so
            // the creator passes the user filter that allOrders applies without the Orders-SeeAll
            // privilege.
            this.theUserId = "," + UserParameter.CurrentUser.UserId.ToString() + ",";
            this.archived = false;
            this.DumpProd = false;
            orderstatus = 0;
            outdateId = 0;
            this.ManualId = "";
            this.OrderDetailList = new List<OrdersDet>();
        }
        /// <summary>
        /// Add User to User List
        /// </summary>
        public void addUserId(int userId)
        {
            // Checks with the surrounding commas so adding 1 to ",11," is not taken for a
            // duplicate; the new id is appended after the existing trailing comma, turning ",11,"
            // into ",11,1,".
            if (theUserId.Contains("," + userId.ToString() + ","))
                return;
            theUserId = theUserId + userId.ToString() + ",";
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy, so the clone shares the same OrderDetailList
        /// instance and a detail added on one shows on the other; orderFromorder builds a separate
        /// list instead.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        public void removeAllUsers()
        {
            // A single comma is the empty form of the list; addUserId(5) afterwards gives ",5,".
            theUserId = ",";
        }
        /// <summary>
        /// Remove User From User List
        /// </summary>
        public void removeUserId(int userId)
        {
            // Walks the string with lastpos on the previous comma and, at each comma, compares the
            // text between the two commas with the id. Removing 7 from ",3,7,9,": at the comma at
            // index 4 the slice starting at index 3 is "7", so the result is ",3" plus ",9," which
            // is ",3,9,". Only the first match is removed, and an id not present leaves the string
            // unchanged.
            int lastpos = 0;
            for (int i = lastpos + 1; i < theUserId.Length; i++)
            {
                if (theUserId[i] == ',' && theUserId.Substring(lastpos + 1, i - lastpos - 1) == userId.ToString())
                {
                    // Keeps everything before the previous comma and everything from the current
                    // comma on, so one comma of the pair survives and the leading and trailing
                    // commas stay in place.
                    theUserId = theUserId.Substring(0, lastpos) + theUserId.Substring(i);
                    return;
                }
                if (theUserId[i] == ',')
                    lastpos = i;
            }
        }

        /// <summary>
        /// Loads this order's details from ordersdet through OrdersDet, passing the log id and the
        /// command so a log read uses the same command as its header read.
        /// </summary>
        private List<OrdersDet> retreiveOrderDetList(long logid = 0, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            return Classes.OrdersDet.retreiveOrderDetList(this.OrderId, true, logid, false, "ordersdet", cmd1);
        }

        public void AddDetail(Classes.OrdersDet det)
        {
            // A detail whose own checkValidationErrors returns true is dropped without notice; the
            // method gives the caller no sign of whether it was added.
            if (det.checkValidationErrors())
                return;
            // Stamped here already; insert and update stamp it again before writing, because
            // insert may receive a new id from LAST_INSERT_ID.
            det.theOrderId = this.OrderId;
            this.OrderDetailList.Add(det);
        }

        public bool checkValidationErrors()
        {
            string error = "";
            // Overload for callers that only need the yes/no answer; the message text is
            // discarded.
            return checkValidationErrors(ref error);
        }

        /// <summary>
        /// Returns true when there is an error, the opposite of a success flag; error is reset
        /// first and then collects newline-terminated messages.
        /// </summary>
        public bool checkValidationErrors(ref string error)
        {
            error = "";
            // An account id that is blank or equal to the id a fresh Accounts object starts with
            // counts as having no account.
            if (string.IsNullOrWhiteSpace(theAccountId) || theAccountId.Equals(new Classes.Accounts().AccountId))
            {
                error = error + "لا يمكن أن تكون الطلبية بدون حساب مسجلة لصالحه.\n";
            }
            // Any appended message makes the order invalid; an empty error means valid and yields
            // false.
            if (error.Equals(""))
                return false;
            return true;
        }

        /// <summary>
        /// Reads one order header and its details. A logid above zero reads orderslog through
        /// MySQLClass.CmdLog, ignoring any command passed in, and first false reads archivedorders.
        /// A live lookup that finds nothing retries against archivedorders and marks the result
        /// archived, so callers get archived orders without asking; null means neither table held
        /// the id.
        /// </summary>
        public static Orders retreiveOrder(long ID, bool first = true, long logid = 0, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            Orders o = null;
            string tableName = "orders";
            // Falls back to the shared command; the same command object is reused for the detail
            // query and for the archive retry.
            cmd1 ??= Classes.Database.MySQLClass.cmd1;
            if (logid > 0)
            {
                tableName = tableName + "log";
                cmd1 = Classes.Database.MySQLClass.CmdLog;
            }

            // LIMIT 1 keeps a single row even when the log table holds several entries for the
            // order; ListOrders is the variant that returns them all.
            if (first)
                cmd1.CommandText = "SELECT * FROM " + tableName + " WHERE OrderId = ?ID " + (logid > 0 ? " AND logid = ?LogId " : " ") + " LIMIT 1;";
            else
                cmd1.CommandText = "SELECT * FROM archivedorders WHERE OrderId = ?ID  LIMIT 1;";
            // Cleared because the command is shared and still carries the previous caller's
            // parameters.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            if (logid > 0)
                cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?LogId", logid));
            MySql.Data.MySqlClient.MySqlDataReader reader = cmd1.ExecuteReader();

            if (reader.Read())
            {
                o = new Orders();
                o.OrderId = reader.GetInt64(reader.GetOrdinal("OrderId"));
                o.OrderDate = reader.GetDateTime(reader.GetOrdinal("OrderDate"));
                // Casting with as string turns a database NULL into null instead of throwing;
                // NoteInVis below is mapped to an empty string instead.
                o.OrderNote = reader["OrderNote"] as string;
                o.orderType = reader["orderType"] as string;
                o.theAccountId = reader["theAccountId"] as string;
                o.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                o.CurrId = reader.GetInt32(reader.GetOrdinal("CurrId"));
                o.CurrVal = reader.GetDouble(reader.GetOrdinal("CurrVal"));
                o.ManualId = reader["ManualId"] as string;

                o.theUserId = reader["theUserId"] as string;
                o.orderstatus = reader.GetInt64(reader.GetOrdinal("orderstatus"));
                o.outdateId = reader.GetInt32(reader.GetOrdinal("outdateId"));
                // NoteInVis becomes an empty string on NULL, matching the constructor default.
                o.NoteInVis = reader.IsDBNull(reader.GetOrdinal("NoteInVis")) ? "" : reader.GetValue<string>(reader.GetOrdinal("NoteInVis"));
                o.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));

                // The reader is closed before the detail query runs on the same command and
                // connection, since a MySQL connection allows only one open reader at a time.
                reader.Close();

                // read Invoices-Det
                o.OrderDetailList = o.retreiveOrderDetList(logid, cmd1);
            }
            // Closes the reader on the not-found path; on the found path it was already closed
            // above.
            reader.Close();

            // Only the first attempt falls back, so the call with first false cannot recurse
            // again.
            if ((first == true) && o == null)
            {
                // logid is not passed on, so the retry queries archivedorders without a log
                // filter, using whichever command the first attempt ended up with.
                Orders o1 = retreiveOrder(ID, false, cmd1: cmd1);
                if (o1 != null)
                    o1.archived = true;
                return o1;
            }
            else
            {
                return o;
            }
        }

        /// <summary>
        /// Overwrites the header row, then replaces all details: existing detail rows and their
        /// profiles are deleted and each entry of OrderDetailList is inserted again. A
        /// MySqlException part-way returns false, possibly after the header was already updated;
        /// other exception types propagate to the caller.
        /// </summary>
        public bool update(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 ??= Classes.Database.MySQLClass.cmd1;

                // OrderId appears only in the WHERE clause, so an update never changes the key
                // itself.
                cmd1.CommandText = " UPDATE orders SET " +
                                   "  OrderDate = ?OrderDate, " +
                                    "  OrderNote = ?OrderNote, " +
                                   "  theAccountId = ?theAccountId, " +
                                    "  orderType = ?orderType, " +
                                    "  ManualId = ?ManualId, " +
                                   "  GetDate = ?GetDate, " +
                                   "  CurrId = ?CurrId, " +
                                   "  CurrVal = ?CurrVal, " +
                                    "  theUserId = ?theUserId, " +
                                    "  orderstatus = ?orderstatus, " +
                                    "  outdateId = ?outdateId, " +
                                    "  NoteInVis = ?NoteInVis, " +
                                    "  ImagesCount = ?ImagesCount " +
                                   "  WHERE OrderId = ?OrderId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?OrderId", MySql.Data.MySqlClient.MySqlDbType.Int64).Value = this.OrderId;
                cmd1.Parameters.Add("?OrderDate", MySql.Data.MySqlClient.MySqlDbType.DateTime).Value = this.OrderDate;
                cmd1.Parameters.Add("?OrderNote", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.OrderNote;
                cmd1.Parameters.Add("?orderType", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.orderType;
                cmd1.Parameters.Add("?theAccountId", MySql.Data.MySqlClient.MySqlDbType.VarChar).Value = this.theAccountId;

                cmd1.Parameters.Add("?ManualId", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.ManualId;
                cmd1.Parameters.Add("?GetDate", MySql.Data.MySqlClient.MySqlDbType.DateTime).Value = this.GetDate;
                cmd1.Parameters.Add("?CurrId", MySql.Data.MySqlClient.MySqlDbType.Int32).Value = this.CurrId;
                cmd1.Parameters.Add("?CurrVal", MySql.Data.MySqlClient.MySqlDbType.Double).Value = this.CurrVal;
                cmd1.Parameters.Add("?theUserId", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.theUserId;
                cmd1.Parameters.Add("?orderstatus", MySql.Data.MySqlClient.MySqlDbType.Int64).Value = orderstatus;
                cmd1.Parameters.Add("?outdateId", MySql.Data.MySqlClient.MySqlDbType.Int32).Value = outdateId;
                cmd1.Parameters.Add("?NoteInVis", MySql.Data.MySqlClient.MySqlDbType.String).Value = this.NoteInVis;
                cmd1.Parameters.Add("?ImagesCount", MySql.Data.MySqlClient.MySqlDbType.Int32).Value = this.ImagesCount;
                cmd1.ExecuteNonQuery();

                // Deleting before the loop matters: otherwise reinserted rows would sit beside the
                // old ones and details removed in memory would stay in the database.
                Classes.OrdersDet.deleteOrderDetList(this.OrderId, cmd1);
                Classes.OrdersDetProfiles.DeleteByOrderId(OrderId.ToString(), cmd1);
                // insert Orders-Det
                foreach (Classes.OrdersDet det in this.OrderDetailList)
                {
                    // Restamps each detail so ones added without AddDetail still land under this
                    // order.
                    det.theOrderId = this.OrderId;
                    det.insert("ordersdet", cmd1);
                }
                // COMMIT is sent on the same command after the last detail insert, committing
                // whatever transaction is open on that connection.
                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }

        /// <summary>
        /// Reassigns every order that carries this order's current account id, not only this one,
        /// then records the new id on this instance; on a MySqlException it returns false and the
        /// in-memory value stays unchanged.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "UPDATE orders SET theAccountId = ?NewAccountId WHERE theAccountId = ?OldAccountId;";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?NewAccountId", AccountID));
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OldAccountId", theAccountId));
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();

                this.theAccountId = AccountID;
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }

        /// <summary>
        /// Empties the orders table and resets its AUTO_INCREMENT so the next insert without an id
        /// starts at 1 again. Both statements go in one command text, and any exception is
        /// swallowed, so the caller gets no signal of failure. Detail, archive and log tables are
        /// not touched here.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "DELETE FROM orders;" +
                                                               "ALTER TABLE orders AUTO_INCREMENT = 1;";
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Writes this order as a new row. For "orders" the header is inserted, its id taken from
        /// LAST_INSERT_ID unless withId keeps OrderId, old profiles for that id are deleted and
        /// each detail goes into ordersdet. For "archivedorders" the id is kept whatever withId
        /// says and details are archived through OrdersDet.archive. The name is compared
        /// case-insensitively; any other name executes nothing and still returns true. A
        /// MySqlException yields false.
        /// </summary>
        public bool insert(string tableName = "orders", bool withId = false, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 ??= Classes.Database.MySQLClass.cmd1;

                // With withId the OrderId column and parameter are included so the row keeps its
                // current number; without it the database assigns the next auto-increment value.
                cmd1.CommandText = " INSERT INTO " + tableName + " (" + (withId == true ? "OrderId," : "") + "OrderDate, OrderNote, orderType, theAccountId,ManualId,GetDate,CurrId,CurrVal, theUserId,orderstatus,outdateId,NoteInVis, ImagesCount)" +
                                   " VALUES (" + (withId == true ? "?OrderId," : "") + "?OrderDate, ?OrderNote,?orderType, ?theAccountId,?ManualId,?GetDate,?CurrId,?CurrVal, ?theUserId,?orderstatus,?outdateId,?NoteInVis, ?ImagesCount);";
                cmd1.Parameters.Clear();
                // ?OrderId is bound even when this statement does not use it; the archive branch
                // below reuses the whole parameter set with a statement that does.
                cmd1.Parameters.Add("?OrderId", MySql.Data.MySqlClient.MySqlDbType.Int64).Value = this.OrderId;
                cmd1.Parameters.Add("?OrderDate", MySql.Data.MySqlClient.MySqlDbType.DateTime).Value = this.OrderDate;
                cmd1.Parameters.Add("?OrderNote", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.OrderNote;
                cmd1.Parameters.Add("?orderType", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.orderType;
                cmd1.Parameters.Add("?theAccountId", MySql.Data.MySqlClient.MySqlDbType.VarChar).Value = this.theAccountId;

                cmd1.Parameters.Add("?ManualId", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.ManualId;
                cmd1.Parameters.Add("?GetDate", MySql.Data.MySqlClient.MySqlDbType.DateTime).Value = this.GetDate;
                cmd1.Parameters.Add("?CurrId", MySql.Data.MySqlClient.MySqlDbType.Int32).Value = this.CurrId;
                cmd1.Parameters.Add("?CurrVal", MySql.Data.MySqlClient.MySqlDbType.Double).Value = this.CurrVal;
                cmd1.Parameters.Add("?theUserId", MySql.Data.MySqlClient.MySqlDbType.Text).Value = this.theUserId;
                cmd1.Parameters.Add("?orderstatus", MySql.Data.MySqlClient.MySqlDbType.Int64).Value = orderstatus;
                cmd1.Parameters.Add("?outdateId", MySql.Data.MySqlClient.MySqlDbType.Int32).Value = outdateId;
                cmd1.Parameters.Add("?NoteInVis", MySql.Data.MySqlClient.MySqlDbType.String).Value = this.NoteInVis;
                cmd1.Parameters.Add("?ImagesCount", MySql.Data.MySqlClient.MySqlDbType.Int32).Value = this.ImagesCount;

                // ToLower lets delete pass "ArchivedOrders" and still reach the archive branch.
                if (tableName.ToLower() == "orders")
                {
                    if (withId == false)
                    {
                        // The id query is appended to the same command text so ExecuteScalar runs
                        // both statements on one connection and returns the id just generated;
                        // OrderId is overwritten with it before details are written.
                        cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                        this.OrderId = Convert.ToInt64(cmd1.ExecuteScalar());
                    }
                    else
                    {
                        cmd1.ExecuteNonQuery();
                    }
                    // Clears profile rows left under the id, which matters when withId restores an
                    // order under its old number.
                    Classes.OrdersDetProfiles.DeleteByOrderId(OrderId.ToString(), cmd1);
                    foreach (Classes.OrdersDet det in this.OrderDetailList)
                    {
                        det.theOrderId = this.OrderId;
                        det.insert("ordersdet", cmd1);
                    }
                }
                else if (tableName.ToLower() == "archivedorders")
                {
                    // The command text is replaced, so the statement built above never runs for
                    // this table; this one includes OrderId in every case, so the archived row
                    // keeps the live number.
                    cmd1.CommandText = " INSERT INTO " + tableName + " (OrderId, OrderDate, OrderNote, orderType, theAccountId,ManualId,GetDate,CurrId,CurrVal, theUserId,orderstatus,outdateId,NoteInVis, ImagesCount)" +
                                       " VALUES (?OrderId, ?OrderDate, ?OrderNote,?orderType, ?theAccountId,?ManualId,?GetDate,?CurrId,?CurrVal, ?theUserId, ?orderstatus,?outdateId,?NoteInVis, ?ImagesCount);";
                    cmd1.ExecuteNonQuery();
                    foreach (Classes.OrdersDet det in this.OrderDetailList)
                    {
                        det.theOrderId = this.OrderId;
                        det.archive(cmd1);
                    }
                }
                // Reached only when nothing threw; a detail insert or archive that throws a
                // MySqlException inside the loops also turns the result into false.
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }

            return false;
        }

        /// <summary>
        /// Returns the orderType text of one live order, or an empty string when the id is missing
        /// or any exception occurs; archived orders are not searched.
        /// </summary>
        public static string retreiveOrderType(string id)
        {
            Database.MySQLClass.cmd1.CommandText = "Select ordertype FROM orders WHERE orderid = ?OrderId;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OrderId", id));
            MySql.Data.MySqlClient.MySqlDataReader reader = null;
            try
            {
                reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetValue<string>(0);
                }
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return "";
        }

        /// <summary>
        /// Builds a preparation sheet of detail lines with customer, date, model, barcode, colour,
        /// sizes and quantities between two dates. idx selects the source: 2 reads only the archive
        /// tables, 0 reads the live tables plus a UNION ALL of the archive tables, and any other
        /// value reads only the live tables. Each row carries a literal label column telling which
        /// source it came from.
        /// </summary>
        public static System.Data.DataTable OrderPreparing(int idx, string from, string to)
        {
            // The archive half repeats the main select column for column, as UNION ALL requires,
            // so a change to one column list has to be made in both.
            string union = " UNION ALL SELECT o.orderid AS 'رقم الطلبية',ac.accountstring AS 'اسم الزبون',DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS 'التاريخ',it.itemstring AS 'رقم الموديل',it.barcode AS 'الباركود', " + Environment.NewLine +
                " SUBSTRING_INDEX(odet.Color, '█', -1) AS 'اللون',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',tSize,Size) AS 'النمر',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',REVERSE(tQnts),ABS(quantity)) AS 'الكمية',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col1,'---') AS 'ع. الأطقم',odet.price AS 'السعر',SUBSTRING_INDEX(Color, '█', 1) AS النوع,ABS(IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col3 * col1 ,quantity)) AS 'م. كمية' " + Environment.NewLine +
                " ,'ط مؤرشفة' AS عرض " + Environment.NewLine +
                " FROM archivedorders AS o JOIN archivedordersdet AS odet " + Environment.NewLine +
                " ON o.orderid = odet.theorderid " + Environment.NewLine +
                " JOIN items AS it ON it.itemid = odet.theitemid " + Environment.NewLine +
                " JOIN accounts AS ac ON ac.accountid = o.theaccountid " + Environment.NewLine +
                " WHERE DATE(o.orderdate) BETWEEN DATE(?DateFrom) AND DATE(?DateTo) " + Environment.NewLine +
                " GROUP BY theorderid,col4,theitemid " + Environment.NewLine;


            string arc = "";
            string show = "ط عادية";

            // arc becomes a prefix for both table names, so idx 2 turns orders and ordersdet into
            // archivedorders and archivedordersdet.
            if (idx == 2)
            {
                arc = "archived";
                show = "ط مؤرشفة";
            }
            // odet.Color holds a type and a colour joined by '█': SUBSTRING_INDEX with 1 takes the
            // type before the first separator and with -1 the colour after the last. When the type
            // equals the fixed literal used here, sizes, quantity and set count come from tSize,
            // reversed tQnts and col1, and the total is col3 times col1; otherwise Size and
            // ABS(quantity). GROUP BY theorderid, col4, theitemid folds details sharing those
            // values into one row.
            Database.MySQLClass.cmd1.CommandText = " SELECT o.orderid AS 'رقم الطلبية',ac.accountstring AS 'اسم الزبون',DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS 'التاريخ',it.itemstring AS 'رقم الموديل',it.barcode AS 'الباركود', " + Environment.NewLine +
               " SUBSTRING_INDEX(odet.Color, '█', -1) AS 'اللون',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',tSize,Size) AS 'النمر',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',REVERSE(tQnts),ABS(quantity)) AS 'الكمية',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col1,'---') AS 'ع. الأطقم',odet.price AS 'السعر',SUBSTRING_INDEX(Color, '█', 1) AS النوع,ABS(IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col3 * col1 ,quantity)) AS 'م. كمية' " + Environment.NewLine +
               " ,'" + show + "' AS عرض " + Environment.NewLine +
               " FROM " + arc + "orders AS o JOIN " + arc + "ordersdet AS odet " + Environment.NewLine +
               " ON o.orderid = odet.theorderid " + Environment.NewLine +
               " JOIN items AS it ON it.itemid = odet.theitemid " + Environment.NewLine +
               " JOIN accounts AS ac ON ac.accountid = o.theaccountid " + Environment.NewLine +
               " WHERE DATE(o.orderdate) BETWEEN DATE(?DateFrom) AND DATE(?DateTo) " + Environment.NewLine +
               " GROUP BY theorderid,col4,theitemid " + Environment.NewLine +
               (idx == 0 ? union : "") +
               " ORDER BY النوع ASC;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            // Both bounds are strings wrapped in DATE() in SQL, so any time part is ignored and
            // both ends are inclusive.
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?DateFrom", from));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?DateTo", to));

            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Builds a filtered list of orders, one row per order with its total, from either the live
        /// or the archive tables. Empty strings, and in some cases "0" or "-1", switch individual
        /// filters off as noted below, and the current user's privileges add further conditions.
        /// Item and note searches are split into words, each word bound as its own LIKE parameter.
        /// </summary>
        public static System.Data.DataTable allOrders(DateTime date1, DateTime date2, bool includeDates = true, string type = "",
            string AccountId = "", string ManualId = "", string ProjectId = "", string ItemName = "", bool archived = false, string storeid = "",
            bool incReadyCount = false, bool isConsignment = false, string noteStr = "", long orderstatus = 0, string orderstatusid = "", string OrderByGetDate = "", string PlaceId = "", string Outdateid = "")
        {
            // archived swaps both the header and the detail table; the account, item and status
            // joins stay the same.
            string ordertable = archived ? "archivedorders" : "orders";
            string odettable = archived ? "archivedordersdet" : "ordersdet";

            string col = "AccountString";
            string addLeft = "";
            // With the OrderAll-DifferentLang option set to Y the account name comes from the
            // words table for the current language, falling back to AccountString when no
            // translation exists; addLeft carries the matching LEFT JOIN, which keeps orders
            // without a translation.
            if (Database.SystemOptions.GetVal("OrderAll-DifferentLang") == "Y")
            {
                col = "IF(wrd.WordString IS NULL OR wrd.WordString = '',AccountString,wrd.WordString)";
                addLeft = "LEFT JOIN words AS wrd ON wrd.WordId = accountid AND wrd.type = 'Acc' AND wrd.LangId = '" + HelperVars.lang + "' ";
            }
            // Date-Filter-Values is a '|'-separated option; a Y in its third or fourth field
            // appends a 12-hour time with AM/PM to the Date column. A value with fewer fields
            // throws on the index, is caught, and leaves the date-only format.
            var p = Database.SystemOptions.GetVal("Date-Filter-Values").Split('|');
            string dateformat = "";
            try
            {
                if (p[2] == "Y" || p[3] == "Y")
                {
                    dateformat = " %h:%i %p";
                }
            }
            catch { }

            // Consignment mode leaves out the delivery date, users and total columns. Total is the
            // absolute sum of quantity times price over the order's details to two decimals: lines
            // of -2 at 5 and -1 at 3 give SUM -13 and a Total of 13.00.
            string s1 = " SELECT DISTINCT OrderId as 'ID'," +
                        "ManualId AS 'ManualNumber', " +
                        col + " AS 'Account', " +
                        "DATE_FORMAT(OrderDate,'%Y-%m-%d" + dateformat + "') AS 'Date'" +
                        (isConsignment ? "" :
                        " ,DATE_FORMAT(GetDate,'%Y-%m-%d') AS 'DeliveryDate'") +
                        ",OrderType as 'Type' " +
                        (isConsignment ? "" : ", " + ordertable + ".theUserId as 'Users',Format(IFNULL(ABS(SUM(quantity*price)),0),2) as 'Total' ");

            // SubItemsCnt counts the order's detail rows and ReadyItemsCnt those whose STATUS
            // starts with G; both rely on the GROUP BY orderid below.
            if (!isConsignment & incReadyCount)
            {
                s1 += ", SUM(1) AS 'SubItemsCnt', SUM(IF(odet.STATUS LIKE 'G%',1,0)) AS 'ReadyItemsCnt'";
            }
            // When OrderByGetDate is given, Compare is 1 for a delivery date before today and 0
            // otherwise; the same value, an id list for orderoutdate, restricts rows to those
            // slots and puts GetDate first in the ordering of the dated branch.
            s1 += OrderByGetDate != "" ? ",DATE(GetDate) < DATE(NOW()) AS 'Compare' " : "";

            List<MySql.Data.MySqlClient.MySqlParameter> parameters = new List<MySql.Data.MySqlClient.MySqlParameter>();
            if (!string.IsNullOrWhiteSpace(ItemName))
            {
                // A leading SEPD2 marks an exact item key rather than free text: the marker is
                // dropped, and the key matches ItemId directly unless the item is of type c_cont,
                // in which case any item whose ItemParent starts with the key matches.
                if (ItemName.StartsWith(HelperVars.SEPD2.ToString()))
                {
                    ItemName = ItemName.Substring(1);
                    if (Items.retreiveItemType(ItemName) != "c_cont")
                    {
                        parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemKey", ItemName));
                        ItemName = " AND it.ItemId = ?ItemKey ";
                    }
                    else
                    {
                        parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemKey", ItemName + "%"));
                        ItemName = " AND it.ItemParent LIKE ?ItemKey ";
                    }
                }
                else
                {
                    string s_q = "";
                    string s_q2 = "";
                    string s_q3 = "";
                    string s_q4 = "";
                    // Free text is split on spaces; empty pieces from repeated spaces are skipped,
                    // and each remaining word is passed through StringChange and dropped if that
                    // leaves nothing.
                    string[] words = ItemName.Split(' ');
                    string temp = "";
                    for (var i = 0; i < words.Length; i++)
                    {
                        if (!words[i].Equals(""))
                        {
                            temp = Global.FunctionsClass.StringChange(words[i]);
                            if (!string.IsNullOrWhiteSpace(temp))
                            {
                                if (!string.IsNullOrWhiteSpace(s_q))
                                {
                                    s_q += " AND ";
                                    s_q2 += " AND ";
                                    s_q3 += " AND ";
                                    s_q4 += " AND ";
                                }
                                // Parameter names use the word's position i rather than a running
                                // count, so they stay unique even after skipped words; the same
                                // parameter serves all four column conditions.
                                parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemWord" + i, "%" + temp + "%"));
                                s_q = s_q + ("it.itemid Like ?ItemWord" + i);
                                s_q2 = s_q2 + ("it.ItemString Like ?ItemWord" + i + " ");
                                s_q3 = s_q3 + ("it.Prop6 Like ?ItemWord" + i);
                                s_q4 = s_q4 + ("it.barcode Like ?ItemWord" + i + " ");
                            }
                        }
                    }
                    // Each column group ANDs all words and the groups are ORed: for "red 42" an
                    // item matches when both words occur in itemid, or both in ItemString, or both
                    // in Prop6, or both in barcode. The outer parentheses keep the ORs from
                    // spreading over the rest of the WHERE clause.
                    if (s_q != "")
                    {
                        s_q += " OR ";
                        s_q2 += " OR ";
                        s_q3 += " OR ";
                        ItemName = " AND (" + s_q + s_q2 + s_q3 + s_q4 + ") ";
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(noteStr))
            {
                // Notes are searched the same way: each word must appear in OrderId, or each in
                // OrderNote, or each in NoteInVis.
                string[] words = noteStr.Split(' ');
                string temp = "";
                noteStr = "";
                string q1 = "";
                string q2 = "";
                string q3 = "";
                for (var i = 0; i < words.Length; i++)
                {
                    if (!words[i].Equals(""))
                    {
                        temp = Global.FunctionsClass.StringChange(words[i]);
                        if (!string.IsNullOrWhiteSpace(temp))
                        {
                            parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?NoteWord" + i, "%" + temp + "%"));
                            q1 += " OrderId like ?NoteWord" + i + " AND ";
                            q2 += " OrderNote like ?NoteWord" + i + " AND ";
                            q3 += " NoteInVis like ?NoteWord" + i + " AND ";
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(q1))
                {
                    // Each list ends in " AND "; cutting four characters removes "AND " and leaves
                    // a trailing space. When all words were dropped q1 stays empty and noteStr
                    // remains empty, adding no condition.
                    q1 = q1.Substring(0, q1.Length - 4);
                    q2 = q2.Substring(0, q2.Length - 4);
                    q3 = q3.Substring(0, q3.Length - 4);

                    noteStr = " AND ((" + q1 + ") OR (" + q2 + ") OR (" + q3 + ")) ";
                }
            }
            // The status column alias comes from the language strings, so its header follows the
            // interface language.
            s1 += @",os.StatusStr as '" + Global.Functions.getLangStr("Status") + "' ";
            // includeDates limits OrderDate to the inclusive range date1 to date2 formatted with
            // DateTimeFormat; without it the clause starts WHERE 1=1 so each later condition can
            // begin with AND. Only the dated branch applies the OrderByGetDate join and ordering.
            if (includeDates)
            {
                // storeid "-1" means all stores and an empty type all types. Without Orders-SeeBuy
                // or Orders-SeeSell, Buy or Sell orders are hidden; without Orders-SeeAll only
                // orders whose theUserId contains ",<current user id>," are shown. AccountId
                // follows accounts.AccountId directly, so it must carry its own comparison such as
                // "= 5" or an IN list; "0" or empty disables it. A non-zero orderstatus takes
                // precedence over the orderstatusid list, which goes into IN (...) as given.
                Database.MySQLClass.cmd1.CommandText = s1 +
                                                        Environment.NewLine + " FROM " + Environment.NewLine +
                                                        ordertable + " JOIN " + odettable + " AS odet ON odet.theorderid = orderid " + Environment.NewLine +
                                                        "JOIN accounts ON theAccountId = AccountId  JOIN items AS it ON it.itemid = odet.theitemid" + Environment.NewLine +
                                                        (OrderByGetDate != "" ? " JOIN orderoutdate as odate ON odate.id = outdateId AND odate.id IN (" + OrderByGetDate + ") " : "") + Environment.NewLine +
                                                        "LEFT JOIN orderstatus AS os ON os.Id = orderstatus" + Environment.NewLine +
                                                        (PlaceId != "" ?
                                                        " JOIN places AS p ON p.addressid = accounts.Address "
                                                        : " ") + Environment.NewLine +
                                                        " " + addLeft +
                                                        " WHERE OrderDate BETWEEN '" + date1.ToString(Global.HelperVars.DateTimeFormat) + "' AND '" + date2.ToString(Global.HelperVars.DateTimeFormat) + "' " + Environment.NewLine +
   (storeid == "-1" ? "" : "AND odet.storeid = ?StoreId ") + Environment.NewLine +
   (type == "" ? "" : "  AND ( OrderType=?OrderType ) ") + Environment.NewLine +
   (HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") + Environment.NewLine +
   (HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") + Environment.NewLine +
   " AND ('" + HelperVars.PrivilegesTable["Orders-SeeAll"].ToString() + "' = 'T' OR " + ordertable + ".theUserId LIKE '%," + UserParameter.CurrentUser.UserId.ToString() + ",%' ) " + Environment.NewLine +
   (AccountId.Equals("0") || AccountId.Equals("") ? "" : " AND accounts.AccountId " + AccountId + " ") + Environment.NewLine +
   (ProjectId.Equals("") ? "" : " AND accounts.defprj = ?ProjectId ") + Environment.NewLine +
   (ManualId.Equals("") ? "" : " AND ManualId like ?ManualId ") + Environment.NewLine +
   ItemName + noteStr + Environment.NewLine +
   (Outdateid != "" && Outdateid != "0" ? " AND outdateId = ?OutdateId " : " ") + Environment.NewLine +
   (PlaceId != "" ? " AND p.addressid = ?PlaceId " : " ") + Environment.NewLine +
   (orderstatus != 0 ? " AND orderstatus = '" + orderstatus.ToString() + "' " : (orderstatusid != "") ? " AND orderstatus IN (" + orderstatusid + ") " : "") + Environment.NewLine +
   " GROUP BY orderid " + Environment.NewLine +
   " ORDER BY " + (OrderByGetDate != "" ? "GetDate DESC," : "") + "OrderDate DESC, OrderId DESC ;";
            }
            else
            {
                // Undated variant: apart from WHERE 1=1 replacing the date range and the missing
                // delivery-slot join and GetDate ordering, its conditions match the branch above.
                Database.MySQLClass.cmd1.CommandText = s1 +
                                                        " FROM " + Environment.NewLine +
                                                        ordertable + "  JOIN " + odettable + " AS odet ON odet.theorderid = orderid " + Environment.NewLine +
                                                        " JOIN accounts ON theAccountId = AccountId  JOIN items AS it ON it.itemid = odet.theitemid" + Environment.NewLine +
                                                        "LEFT JOIN orderstatus AS os ON os.Id = orderstatus" + Environment.NewLine +
                                                        (PlaceId != "" ?
                                                        " JOIN places AS p ON p.addressid = accounts.Address "
                                                        : " ") + Environment.NewLine +
                                                         " " + addLeft +
                                                        "  WHERE 1=1 " + Environment.NewLine +
   (storeid == "-1" ? "" : "AND odet.storeid = ?StoreId ") + Environment.NewLine +
   (type == "" ? "" : " AND (OrderType=?OrderType )") + Environment.NewLine +
   (HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") + Environment.NewLine +
   (HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") + Environment.NewLine +
   " AND ('" + HelperVars.PrivilegesTable["Orders-SeeAll"].ToString() + "' = 'T' OR " + ordertable + ".theUserId LIKE '%," + UserParameter.CurrentUser.UserId.ToString() + ",%' ) " + Environment.NewLine +
   (AccountId.Equals("0") || AccountId.Equals("") ? "" : " AND accounts.AccountId " + AccountId + " ") + Environment.NewLine +
   (ProjectId.Equals("") ? "" : " AND accounts.defprj = ?ProjectId ") + Environment.NewLine +
   (ManualId.Equals("") ? "" : " AND ManualId like ?ManualId ") + Environment.NewLine +
   noteStr + Environment.NewLine +
   (Outdateid != "" && Outdateid != "0" ? " AND outdateId = ?OutdateId " : " ") + Environment.NewLine +
   ItemName + Environment.NewLine +
   (PlaceId != "" ? " AND p.addressid = ?PlaceId " : " ") + Environment.NewLine +
   (orderstatus != 0 ? " AND orderstatus = '" + orderstatus.ToString() + "' " : (orderstatusid != "") ? " AND orderstatus IN (" + orderstatusid + ") " : "") + Environment.NewLine +
   " GROUP BY orderid " + Environment.NewLine +
   " ORDER BY OrderDate DESC, OrderId DESC ;" + Environment.NewLine;
            }
            // The six fixed parameters are bound whether or not their clause was added; a
            // parameter the text does not reference plays no part in the query.
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?StoreId", storeid));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OrderType", type));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectId", ProjectId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ManualId", "%" + ManualId + "%"));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OutdateId", Outdateid));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PlaceId", PlaceId));
            // Word parameters collected by the item and note searches are added last.
            foreach (MySql.Data.MySqlClient.MySqlParameter prm in parameters)
                Database.MySQLClass.cmd1.Parameters.Add(prm);

            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            System.Data.DataSet ds = new System.Data.DataSet();
            da.Fill(ds);

            // The command produces one SELECT, and its table is returned.
            return ds.Tables[0];
        }

        /// <summary>
        /// Appends a printable report to dt: per order a header row, one row per detail line and a
        /// blank separator before the next order, while summing the order totals. The sixth value
        /// tells the rows apart: 3 for a header, 1 for an item line and 2 for a separator. dt needs
        /// at least eight columns because header rows carry eight values. Returns the sum of the
        /// per-order totals.
        /// </summary>
        public static double AddOrdersDetailsToReport(string DateFrom, string DateTo, System.Data.DataTable dt, string AccId = "0", string ManualId = "", string ItemName = "", bool isarchived = false
            , string OrderType = "")
        {
            var ordertable = isarchived ? "archivedorders" : "orders";
            var odettable = isarchived ? "archivedordersdet" : "ordersdet";
            double total = 0;
            // Columns are read back by position: 0 order id, 1 manual id, 2 the order value from a
            // subquery over the detail table, 3 a localized type label, 4 account name, 5 order
            // date, 6 item name, 7 price, 8 absolute quantity, 9 delivery date, 10 the highest
            // detid of the order in ordersdet, 11 a count of ordersdet rows whose status starts
            // with G. The ORDER BY keeps each order's rows together, which the grouping loop below
            // depends on.
            Database.MySQLClass.cmd1.CommandText = "SELECT I.orderId,I.ManualId AS 'رقم يدوي', (SELECT SUM(quantity*price) FROM " + odettable + " WHERE theorderid = i.orderid) AS 'قيمة الفاتورة',IF(I.orderType = 'Buy','شراء',IF(I.orderType = 'Sell','بيع',IF(I.orderType = 'Machine','ماكينة',''))) AS 'نوع الفاتورة'" +
                                                ",  ac.AccountString AS 'اسم الحساب', DATE_FORMAT(I.orderDate,'%Y-%m-%d') AS 'تاريخ الفاتورة',IT.ItemString,IDet.Price,ABS(IDet.Quantity) ,getdate,(SELECT MAX(detid) FROM ordersdet WHERE theorderid = i.orderid),(SELECT COUNT(detid) FROM ordersdet WHERE theorderid = orderid AND STATUS LIKE 'G%')" +
                                                " FROM " + ordertable + " AS i" +
                                                " JOIN accounts AS ac ON I.theAccountId=ac.AccountId " +
                                                " JOIN " + odettable + " AS IDet ON IDet.theorderId = I.orderId " +
                                                " JOIN items AS IT ON IDet.theItemId = IT.ItemId " +
                                                " WHERE Date(I.orderDate) >= Date(?DateFrom) " +
                                                " AND Date(I.orderDate) <= Date(?DateTo) " +
                                                " AND IFNULL(IT.ItemType,'') != 'b_al' " +
                                                (OrderType.Equals("") ? "" : " AND i.ordertype = ?OrderType ") +
                                                (AccId.Equals("0") || AccId.Equals("") ? "" : " AND ac.AccountId = ?AccId") +
                                                (ManualId.Equals("") ? "" : " AND I.ManualId like ?ManualId ") +
                                                (HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") +
                                                (HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") +
                                                " AND '" + HelperVars.PrivilegesTable["Orders-SeeAll"].ToString() + "' = 'T' " +
                                                 (ItemName.Equals("") ? "" : (" AND i.orderId IN (" +
                                                                                "SELECT i1.orderid FROM " + ordertable + " AS I1" +
                                                                                " JOIN Accounts AS ac1 ON I1.theAccountId=ac1.AccountId " +
                                                                                " JOIN " + odettable + " AS IDet1 ON IDet1.theorderId = I1.orderId" +
                                                                                " JOIN items AS IT1 ON IDet1.theItemId = IT1.ItemId " +
                                                                                " AND it1.ItemString LIKE ?ItemName) ")) +
                                                " ORDER BY I.orderDate DESC, I.orderId DESC ;";

            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?DateFrom", DateFrom));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?DateTo", DateTo));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OrderType", OrderType));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AccId", AccId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ManualId", "%" + ManualId + "%"));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemName", "%" + ItemName + "%"));
            // The query requires the Orders-SeeAll value to be exactly T, so a user without that
            // privilege gets no rows and a total of 0.
            MySql.Data.MySqlClient.MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            string itemname = "";
            double price = 0.0;
            double qty = 0;
            long orderId = 0;
            long lastOrderId = 0;
            string company;
            string manual;
            string total1;
            string dat;
            string dat1;
            string minut;
            string users;
            while (reader.Read())
            {
                // The local names do not follow the columns: manual receives column 3, the type
                // label, users column 10 and minut column 11, while the manual id in column 1 is
                // not read.
                orderId = reader.GetInt64(0);
                company = reader.GetValue<string>(4);
                manual = reader.GetValue<string>(3);
                total1 = reader.GetValue<string>(2);
                users = reader.GetValue<string>(10);
                minut = reader.GetValue<string>(11);
                dat = reader.GetDateTime(5).ToString(HelperVars.DateOnlyFormat);
                dat1 = reader.GetDateTime(9).ToString(HelperVars.DateOnlyFormat);
                itemname = reader.GetValue<string>(6);
                price = reader.GetDouble(7);
                qty = reader.GetDouble(8);

                // A change of order id starts a new block, and the row marked 2 goes before each
                // block but the first: two orders with two and one lines give header, item, item,
                // separator, header, item.
                if (orderId != lastOrderId)
                {
                    if (lastOrderId != 0)
                    {
                        dt.Rows.Add(new System.Object[] { "",
                                                            "",
                                                            "",
                                                            "",
                                                            "",
                                                            "2"});
                    }
                    lastOrderId = orderId;
                    dt.Rows.Add(new System.Object[] {company,
                                                        manual,
                                                        total1,
                                                        dat,
                                                        dat1,
                                                        "3",users, minut});
                    // Line value is quantity times price to three decimals plus three spaces: 3 at
                    // 2.5 gives "7.500   ".
                    dt.Rows.Add(new System.Object[] { itemname,
                                                            qty,
                                                            price.ToString("0.000"),
                                                            (qty * price).ToString("0.000") + "   " ,
                                                            "",
                                                            "1"});
                    // The order total is parsed from column 2 text and added once, on the order's
                    // first row; later lines of the same order add nothing.
                    total += double.Parse(total1);
                }
                else
                {
                    dt.Rows.Add(new System.Object[] { itemname,
                                                            qty,
                                                            price.ToString("0.000"),
                                                            (qty * price).ToString("0.000") + "   " ,
                                                            "",
                                                            "1"});
                }
            }
            reader.Close();
            return total;
        }

        /// <summary>
        /// Appends an item summary to dt: after a leading row marked 55, one row per item and price
        /// over live orders with the summed absolute quantity and its value. Orders whose ManualId
        /// is *** and items of type b_al are left out. Returns the sum of the line values.
        /// </summary>
        public static double AddOrdersDetails1ToReport(string DateFrom, string DateTo, System.Data.DataTable dt, string AccId = "0", string ManualId = "", string ProjectId = "0", string ItemName = "", string OrderType = "")
        {
            double total = 0.0;
            // Date bounds are optional and compared with the full OrderDate, time included; an
            // empty DateFrom or DateTo drops that bound. AccId or ProjectId of "0" disables that
            // filter, and as in the report above the Orders-SeeAll value must be T or no rows come
            // back.
            Database.MySQLClass.cmd1.CommandText = "SELECT IT.ItemString,IDet.Price,SUM(ABS(IDet.Quantity)) AS DET1,FORMAT(IDet.Price*SUM(ABS(IDet.Quantity)),3) AS DET " +
                                                " FROM orders AS I " +
                                                " JOIN accounts AS ac ON I.theAccountId=ac.AccountId " +
                                                " JOIN ordersdet AS IDet ON IDet.theorderId = I.orderId " +
                                                " JOIN items AS IT ON IDet.theItemId = IT.ItemId " +
                                                " WHERE I.ManualId != '***' AND " + (DateFrom != "" ? (" I.orderDate >= ?DateFrom AND ") : " ") +
                                                (DateTo != "" ? (" I.orderDate <= ?DateTo AND ") : " ") + " IFNULL(IT.ItemType,'') != 'b_al' " +
                                                (OrderType.Equals("") ? "" : " AND I.OrderType = ?OrderType ") +
                                                (AccId.Equals("0") ? "" : " AND ac.AccountId = ?AccId") +
                                                (ProjectId.Equals("0") ? "" : " AND i.theprojectId = ?ProjectId") +
                                                (ManualId.Equals("") ? "" : " AND I.ManualId like ?ManualId ") +
                                                (ItemName.Equals("") ? "" : (" AND i.orderId IN (" +
                                                                                "SELECT i1.orderid FROM orders AS I1" +
                                                                                " JOIN Accounts AS ac1 ON I1.theAccountId=ac1.AccountId " +
                                                                                " JOIN ordersdet AS IDet1 ON IDet1.theorderId = I1.orderId" +
                                                                                " JOIN items AS IT1 ON IDet1.theItemId = IT1.ItemId " +
                                                                                " AND it1.ItemString LIKE ?ItemName) ")) +
                                                (HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") +
                                                (HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") +
                                                " AND '" + HelperVars.PrivilegesTable["Orders-SeeAll"].ToString() + "' = 'T' " +
                                                " GROUP BY IT.ItemId,IDet.Price " +
                                                " ORDER BY IT.ItemString;";

            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?DateFrom", DateFrom));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?DateTo", DateTo));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OrderType", OrderType));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AccId", AccId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectId", ProjectId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ManualId", "%" + ManualId + "%"));
            // ItemName narrows the orders, not the lines: all lines of an order that contains a
            // matching item name are summed.
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemName", "%" + ItemName + "%"));
            MySql.Data.MySqlClient.MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            string itemname = "";
            double price = 0.0;
            double qty = 0;
            double det = 0.0;
            // The row marked 55 marks where this summary block begins in dt.
            dt.Rows.Add(new System.Object[] { "",
                                                            "",
                                                            "",
                                                            "",
                                                            "",
                                                            "55" });
            while (reader.Read())
            {
                itemname = reader.GetValue<string>(0);
                price = reader.GetDouble(1);
                qty = reader.GetDouble(2);
                // DET is the price times the summed absolute quantity, so price 2 with lines of -3
                // and 4 gives quantity 7 and value 14.000.
                det = reader.GetDouble(3);
                dt.Rows.Add(new System.Object[] { itemname,
                                                            qty,
                                                            price.ToString("0.000"),
                                                            det.ToString() + "   " ,
                                                            "",
                                                            "1"});
                total += det;
            }
            reader.Close();
            return total;
        }

        /// <summary>
        /// Fills dt with a month grid of sold quantities: one row per item, columns 1 to 31 holding
        /// each day's quantity, 32 the month total, 33 the price and 34 total times price. Sell and
        /// ReturnBuy orders of the month and year of Date are counted. Row positions are tracked as
        /// 0, 1, 2 and so on, so dt must start empty and have at least 35 columns. Returns the sum
        /// of the values in column 34.
        /// </summary>
        public static double Month_Report(System.Data.DataTable dt, string Date)
        {
            double total = 0.0;
            // Per item and day the query gives the absolute quantity and an average price, the
            // absolute summed price times quantity divided by the absolute summed quantity.
            // Ordering by item keeps each item's days adjacent, which the row grouping below
            // needs. This runs on cmd3 rather than cmd1.
            Database.MySQLClass.cmd3.CommandText = " SELECT it.itemstring,DAY(DATE(i.orderdate)),ABS(SUM(idet.quantity)) AS 'Res',ABS(SUM(idet.price*idet.quantity)/ABS(SUM(idet.quantity)))  FROM items AS it JOIN ordersdet AS idet ON it.itemid = idet.theitemid " +
               " JOIN orders AS i ON i.orderid = idet.theorderid WHERE (i.ordertype = 'Sell' OR i.ordertype = 'ReturnBuy') " +
               " AND (MONTH(i.orderdate) = MONTH(DATE(?Date))) AND (YEAR(i.orderdate) = YEAR(DATE(?Date))) " +
               " GROUP BY it.itemid,DAY(DATE(i.orderdate)) " +
               " ORDER BY it.itemid,i.orderdate;";
            Database.MySQLClass.cmd3.Parameters.Clear();
            Database.MySQLClass.cmd3.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Date", Date));

            string itemname = "";
            MySql.Data.MySqlClient.MySqlDataReader reader = Database.MySQLClass.cmd3.ExecuteReader();
            // TmpItemId is the index of the row being filled; -1 means no row yet, so the
            // close-out of a previous item is skipped for the first one.
            int TmpItemId = -1;
            double TotQty = 0.0;
            double qtmp = 0.0;
            double Price;
            Price = 0.0;
            while (reader.Read())
            {
                // A new row starts whenever the item name differs from the previous reader row.
                if (!itemname.Equals(reader.GetValue<string>(0)))
                {
                    if (TmpItemId >= 0)
                    {
                        dt.Rows[TmpItemId][32] = TotQty;
                        dt.Rows[TmpItemId][34] = (Price * TotQty).ToString("0.0");
                        total += (Price * TotQty);
                    }
                    TmpItemId++;
                    dt.Rows.Add(new System.Object[] {
                                reader.GetValue<string>(0) });

                    // The price shown for the whole month is the average price of the first day
                    // read for that item, not a monthly figure.
                    Price = reader.GetDouble(3);
                    dt.Rows[TmpItemId][33] = Price.ToString("0.0");

                    itemname = reader.GetValue<string>(0);
                    TotQty = 0;
                }

                qtmp = 0;
                // TryParse leaves qtmp at 0 when the quantity text does not parse, so such a value
                // adds nothing to the total.
                double.TryParse(reader.GetValue<string>(2), out qtmp);
                TotQty += qtmp;

                // Column 1 of the result is the day of the month, used directly as the column
                // index. Day 3 quantity 2 and day 10 quantity 4 at a first-day price of 5 give 2
                // in column 3, 4 in column 10, 6 in column 32, 5.0 in 33 and 30.0 in 34.
                dt.Rows[TmpItemId][reader.GetInt32(1)] = reader.GetValue<string>(2);
            }
            // Closes out the last item, which the loop never does because no later name change
            // follows it.
            if (TmpItemId >= 0)
            {
                dt.Rows[TmpItemId][32] = TotQty;
                dt.Rows[TmpItemId][34] = (Price * TotQty).ToString("0.0");
                total += (Price * TotQty);
            }

            reader.Close();
            return total;
        }

        /// <summary>
        /// Builds an unsaved order from an invoice. The invoice id becomes the order id only with
        /// CopyDet; otherwise OrderId stays 0 and insert assigns one. Currency, users, status and
        /// delivery slot keep the constructor defaults, and each invoice line is converted by
        /// OrdersDet.orderDetFromInvoiceDet with the same CopyDet flag.
        /// </summary>
        public static Classes.Orders orderFromInvoice(Classes.Invoices invoice, bool CopyDet = false)
        {
            Classes.Orders order = new Orders();
            if (CopyDet)
                order.OrderId = invoice.InvoiceId;
            order.OrderDate = invoice.InvoiceDate;
            order.OrderNote = invoice.InvoiceNote;
            order.theAccountId = invoice.theAccountId;
            order.orderType = invoice.invoiceType;
            order.GetDate = invoice.GetDate;
            order.ManualId = invoice.ManualId;
            order.ImagesCount = invoice.ImagesCount;
            foreach (var indet in invoice.InvoiceDetailList)
                order.OrderDetailList.Add(Classes.OrdersDet.orderDetFromInvoiceDet(indet, CopyDet));
            return order;
        }

        /// <summary>
        /// Copies the stored fields of another order into a new instance with its own detail list,
        /// unlike Clone, which shares the list. OrderId is taken over only with CopyDet; the
        /// archived flag and the Dump properties are not copied, and theUserId replaces the
        /// constructor's current-user list with the source's.
        /// </summary>
        public static Classes.Orders orderFromorder(Classes.Orders fromorder, bool CopyDet = false)
        {
            Classes.Orders order = new Orders();
            if (CopyDet)
                order.OrderId = fromorder.OrderId;
            order.OrderDate = fromorder.OrderDate;
            order.OrderNote = fromorder.OrderNote;
            order.theAccountId = fromorder.theAccountId;
            order.orderType = fromorder.orderType;
            order.GetDate = fromorder.GetDate;
            order.CurrId = fromorder.CurrId;
            order.CurrVal = fromorder.CurrVal;
            order.ManualId = fromorder.ManualId;

            order.theUserId = fromorder.theUserId;
            order.orderstatus = fromorder.orderstatus;
            order.outdateId = fromorder.outdateId;
            order.NoteInVis = fromorder.NoteInVis;
            order.ImagesCount = fromorder.ImagesCount;
            foreach (Classes.OrdersDet indet in fromorder.OrderDetailList)
                order.OrderDetailList.Add(Classes.OrdersDet.orderDetFromOrderDet(indet, CopyDet));
            return order;
        }

        /// <summary>
        /// Moves the order between the live and archive tables: the row is inserted into the
        /// destination, then its details, header and detail profiles are deleted from the source.
        /// toArchive false reverses the direction and restores from the archive. A failed insert
        /// returns false before anything is deleted. Afterwards the source detail table is checked,
        /// a second delete runs through cmd3 if rows remain, and a panel reports rows that survive
        /// that. Returns false when the deletion step throws.
        /// </summary>
        public bool delete(string type = "", bool toArchive = true, MySql.Data.MySqlClient.MySqlCommand cmd1 = null, bool askWithId = true)
        {
            cmd1 ??= Classes.Database.MySQLClass.cmd1;
            bool succ = false;
            // The id is captured before insert, because a restore without the same number lets
            // insert overwrite OrderId with a new auto-increment value while the source rows still
            // carry the old one.
            long id = this.OrderId;

            string destTable = "ArchivedOrders";
            string sourceTable = "orders";
            string detTable = "ordersdet";

            // Swapping source and destination turns the archive move into a restore; detTable is
            // the source detail table in either direction.
            if (!toArchive)
            {
                string dmyStr = destTable;
                destTable = sourceTable;
                sourceTable = dmyStr;
                detTable = "archivedordersdet";
            }

            try
            {
                // type and the UsersLog.ListEdit text for the id are appended to the note before
                // insert, so they travel with the copy.
                if (type != "")
                {
                    this.OrderNote += Environment.NewLine + type + Environment.NewLine + (id != 0 ? UsersLog.ListEdit(id.ToString()) : "");
                }
                bool withCode = false;
                // The panel appears only when restoring an order with a non-zero id and askWithId
                // set; its yes/no answer becomes insert's withId and decides whether the restored
                // order keeps its number. Otherwise a restore gets a new id, while archiving keeps
                // the number anyway.
                if (!toArchive && OrderId != 0 && askWithId)
                    withCode = Style.ScreenMessages.GetPanel("تأكيد !", "ارجاع بنفس الرقم ؟", true, true, true, Global.Functions.getLangStr("Yes"), Global.Functions.getLangStr("No"));

                if (!this.insert(destTable, withCode, cmd1))
                    return false;
                cmd1.Parameters.Clear();
                // Both deletions go into one command text, detail rows first, and are sent in the
                // single ExecuteNonQuery below.
                cmd1.CommandText = "DELETE FROM " + detTable + " WHERE theOrderId = '" + id.ToString() + "';";
                cmd1.CommandText += "DELETE FROM " + sourceTable + " WHERE OrderId = '" + id.ToString() + "';";
                OrdersDetProfiles.DeleteByOrderId(id.ToString(), cmd1);
                // The count is compared with one row per detail line plus the header, so an order
                // with three details is expected to report 4 across both statements; any other
                // count triggers the repeat through cmd3.
                int result = cmd1.ExecuteNonQuery();
                if (this.OrderDetailList.Count + 1 != result)
                {
                    Database.MySQLClass.cmd3.Parameters.Clear();
                    Database.MySQLClass.cmd3.CommandText = "DELETE FROM " + detTable + " WHERE theOrderId = '" + id.ToString() + "';";
                    Database.MySQLClass.cmd3.CommandText += "DELETE FROM " + sourceTable + " WHERE OrderId = '" + id.ToString() + "';";
                    Database.MySQLClass.cmd3.ExecuteNonQuery();

                    OrdersDetProfiles.DeleteByOrderId(id.ToString(), Database.MySQLClass.cmd3);
                }

                succ = true;
            }
            catch
            {
                succ = false;
            }
            try
            {
                // Any detail rows still found under the old id cause one more delete through cmd3,
                // and if rows remain after that the user sees an error panel. A failing retry
                // delete sets succ to false; errors in the re-check itself leave it unchanged.
                if (Classes.OrdersDet.retreiveOrderDetList(id, true, 0, true, detTable, cmd1).Count > 0)
                {
                    try
                    {
                        Database.MySQLClass.cmd3.Parameters.Clear();
                        Database.MySQLClass.cmd3.CommandText = "DELETE FROM " + detTable + " WHERE theOrderId = '" + id.ToString() + "';";
                        Database.MySQLClass.cmd3.CommandText += "DELETE FROM " + sourceTable + " WHERE OrderId = '" + id.ToString() + "';";
                        Database.MySQLClass.cmd3.ExecuteNonQuery();

                        OrdersDetProfiles.DeleteByOrderId(id.ToString(), Database.MySQLClass.cmd3);
                    }
                    catch
                    {
                        succ = false;
                    }
                    if (Classes.OrdersDet.retreiveOrderDetList(id, true, 0, true, detTable, cmd1).Count > 0)
                    {
                        Style.ScreenMessages.GetPanel("خطأ", "لم يتم الأرشفة بالشكل الصحيح", true, false, true, "موافق", "إلغاء");
                    }
                }
            }
            catch
            {

            }
            return succ;
        }

        /// <summary>
        /// Returns the absolute total quantity of an item over live order details, formatted by
        /// MySQL FORMAT to two decimals. AllBuySell 1 keeps positive quantities, 2 negative ones,
        /// any other value all; details of orderid are excluded. Quantities 5 and -2 give "3.00"
        /// for 0 and "2.00" for 2. A MySqlException returns an empty string.
        /// </summary>
        public static string OrderQuantity(string myItemId, int AllBuySell = 0, long orderid = 0)
        {
            string itemNum = "";
            MySql.Data.MySqlClient.MySqlDataReader reader = null;
            string strNotIdOrder = "";
            if (AllBuySell == 1)
            {
                strNotIdOrder = " AND quantity > 0 ";
            }
            else if (AllBuySell == 2)
            {
                strNotIdOrder = " AND quantity < 0 ";
            }
            // The exclusion is added in each mode; with the default 0 it excludes rows whose
            // theOrderId is 0.
            strNotIdOrder += " AND theOrderId <> " + orderid.ToString();
            try
            {
                Database.MySQLClass.cmd1.CommandText = "SELECT FORMAT(abs(IFNULL(SUM(Quantity),0)),2) FROM OrdersDet WHERE theitemid = ?ItemId " + strNotIdOrder + ";";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemId", myItemId));
                reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    itemNum = reader.GetValue<string>(0);
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return itemNum;
        }

        /// <summary>
        /// Returns item totals as six strings: the item id as passed, an empty slot, the invoice
        /// detail total, positive order quantities, absolute negative order quantities and the
        /// latest order date among the positive lines. The orderid exclusion applies to order lines
        /// only; invoice lines count in full. null comes back when no row is read or the query
        /// throws before the array is created.
        /// </summary>
        public static string[] OrderQuantitys(string myItemId, long orderid = 0)
        {
            string[] itemNum = null;
            MySql.Data.MySqlClient.MySqlDataReader reader = null;
            string strNotIdOrder = "";
            strNotIdOrder += " AND theOrderId <> " + orderid.ToString();
            try
            {
                // The three derived tables each yield one aggregate row, so the comma cross join
                // produces a single row, and IFNULL turns an empty sum into 0.
                Database.MySQLClass.cmd1.CommandText = "SELECT ?ItemId,FORMAT(inv,2) AS 'ك. فواتير',FORMAT(oBuy,2) AS 'ط شراء',FORMAT(abs(oSell),2) AS 'ط بيع',oBuyDate FROM (  " +
                    "(SELECT IFNULL(SUM(Quantity), 0) AS inv FROM invoicesdet " + Environment.NewLine +
                    " WHERE theitemid = ?ItemId ) AS inv1 " + Environment.NewLine +
                    " , " + Environment.NewLine +
                    " (SELECT IFNULL(SUM(Quantity), 0) AS oBuy,MAX(orderdate) AS oBuyDate FROM ordersdet JOIN orders ON orderid = theorderid " + Environment.NewLine +
                    " WHERE theitemid = ?ItemId " + strNotIdOrder + " AND Quantity > 0) AS oBuy1 " + Environment.NewLine +
                    " , " + Environment.NewLine +
                    " (SELECT IFNULL(SUM(Quantity), 0) AS oSell FROM ordersdet " + Environment.NewLine +
                    " WHERE theitemid = ?ItemId " + strNotIdOrder + " AND Quantity < 0) AS oSell1 " + Environment.NewLine +
                    " ); " + Environment.NewLine;
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ItemId", myItemId));
                reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    itemNum = new string[6];
                    itemNum[0] = reader.GetValue<string>(0);
                    itemNum[1] = "";
                    itemNum[2] = reader.GetValue<string>(1);
                    itemNum[3] = reader.GetValue<string>(2);
                    itemNum[4] = reader.GetValue<string>(3);
                    // MAX(orderdate) is NULL when there are no positive order lines; GetDateTime
                    // then throws, the catch swallows it, and the array is returned with its last
                    // slot null.
                    itemNum[5] = reader.GetDateTime(4).ToString(HelperVars.DateOnlyFormat);
                }
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return itemNum;
        }

        /// <summary>
        /// Reports whether any live order is booked to the given account; the instance's own fields
        /// play no part. SELECT EXISTS yields one row of 0 or 1, so the HasRows branch is the
        /// normal path, and a MySqlException gives false.
        /// </summary>
        public bool CheckExist(String AccountID)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM orders WHERE theAccountId = ?AccountID)";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AccountID", AccountID));
                MySql.Data.MySqlClient.MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    int check = reader.GetInt32(0);
                    reader.Close();
                    if (check == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }

        /// <summary>
        /// Serializes live orders that have no invoicesdata row of itype AndOrder, newest first,
        /// optionally limited to one orderid. result[0] holds the comma-separated ids without a
        /// trailing comma, e.g. "9,7", and result[1] the records, each field followed by
        /// HelperVars.SEP.
        /// </summary>
        public static object[] ExportOrders(string OrderType, string orderid)
        {
            object[] result = new object[2];
            string strResult = "";
            string dataIds = "";
            // The LEFT JOIN with ISNULL(am.itype) keeps only orders without a matching AndOrder
            // row. Each '*' in OrderNote is written as '$$*&', and both dates are written as text
            // in year-month-day hour:minute:second form.
            Classes.Database.MySQLClass.cmd1.CommandText = "Select OrderId,theAccountId,REPLACE(OrderNote,'*','$$*&'),DATE_FORMAT(OrderDate, '%Y-%m-%d %H:%i:%s'),DATE_FORMAT(GetDate, '%Y-%m-%d %H:%i:%s'),OrderType,ManualId,theUserId,ImagesCount " + Environment.NewLine +
                                                            " FROM orders AS o LEFT JOIN invoicesdata AS am ON am.theinvoiceid = o.orderid " + Environment.NewLine +
                                                            " AND am.itype = 'AndOrder' " + Environment.NewLine +
                                                            " Where IFNULL(am.theinvoiceid,0) = 0 AND ISNULL(am.itype) " + Environment.NewLine +
                                                            (orderid.Trim().Equals("") ? "" : " AND o.orderid = ?OrderId ") + Environment.NewLine +
                                                            " ORDER BY o.orderid DESC;";
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OrderId", orderid));
            MySql.Data.MySqlClient.MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                dataIds += reader.GetValue<string>(0) + ",";
                // Nine fields per order; the type gets an O prefix, so Sell is written as OSell.
                strResult += reader.GetValue<string>(0) + Global.HelperVars.SEP +
                        reader.GetValue<string>(1) + Global.HelperVars.SEP +
                        reader.GetValue<string>(2) + Global.HelperVars.SEP +
                        reader.GetValue<string>(3) + Global.HelperVars.SEP +
                        reader.GetValue<string>(4) + Global.HelperVars.SEP +
                        "O" + reader.GetValue<string>(5) + Global.HelperVars.SEP +
                        reader.GetValue<string>(6) + Global.HelperVars.SEP +
                        reader.GetValue<string>(7) + Global.HelperVars.SEP +
                        reader.GetValue<string>(8) + Global.HelperVars.SEP;
            }
            // Drops the trailing comma; with no rows dataIds stays empty.
            if (!dataIds.Equals(""))
            {
                dataIds = dataIds.Substring(0, dataIds.Length - 1);
            }

            result[0] = dataIds;
            result[1] = strResult;
            reader.Close();

            return result;
        }

        /// <summary>
        /// Counts live orders per calendar day from the day of date onward, newest first; both
        /// column aliases come from the language strings, and the ORDER BY names the date alias.
        /// </summary>
        public static System.Data.DataTable NumberOrdersDt(string date)
        {
            Database.MySQLClass.cmd1.CommandText = " SELECT DATE_FORMAT(orderdate,'%Y-%m-%d') AS '" + Global.Functions.getLangStr("Date") + "'," +
                $"COUNT(orderid) AS '{Global.Functions.getLangStr("OrdersCount")}' " + Environment.NewLine +
                " FROM orders WHERE DATE(orderdate) >= DATE(?Date)  " + Environment.NewLine +
                " GROUP BY DATE(orderdate) " + Environment.NewLine +
                " ORDER BY " + Global.Functions.getLangStr("Date") + " DESC;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Date", date));

            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Totals absolute quantities per account and item for live Buy or Sell orders in the given
        /// month of the current year, read from the clock, rounded to one decimal.
        /// </summary>
        public static System.Data.DataTable Orders7Item(string month, bool buy = false)
        {
            Database.MySQLClass.cmd1.CommandText = "SELECT acc.accountstring AS 'اسم الحساب',i.itemstring AS 'اسم الصنف',ROUND(ABS(SUM(odet.quantity)),1) AS 'الكمية' " + Environment.NewLine +
                $" FROM orders AS o JOIN ordersdet AS odet ON o.orderid = odet.theorderid " + Environment.NewLine +
                " JOIN accounts AS acc ON acc.accountid = o.theaccountid " + Environment.NewLine +
                " JOIN items AS i ON i.itemid = odet.theitemid " + Environment.NewLine +
                $" WHERE MONTH(o.orderdate) = ?Month AND YEAR(o.orderdate) = '{DateTime.Now.Year}' " + Environment.NewLine +
                (buy ? " AND o.ordertype = 'Buy' " : " AND o.ordertype = 'Sell' ") + Environment.NewLine +
                " GROUP BY acc.accountid,odet.theitemid " + Environment.NewLine +
                " ORDER BY o.orderdate ASC,odet.theitemid ASC;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Month", month));

            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Lists grouped detail lines for a set of documents with account, dates, item with unit,
        /// colour, quantity, price and amount. The query is written against invoicesdet and
        /// theinvoiceid, and the Replace below swaps each lowercase "invoice" for type, so type
        /// "order" reads ordersdet filtered by theorderid. id goes inside IN (...) as given and
        /// must be a comma-separated id list. With color false, item types starting a_Shoes or
        /// a_storePicture are excluded and the first column is named #.
        /// </summary>
        public static System.Data.DataTable OrderColorShoes(string type, string id, bool color = true)
        {
            if (color)
            {
                Database.MySQLClass.cmd1.CommandText = " SELECT idet.theorderid AS 'orderid',acc.accountstring AS 'الحساب','اسم الحساب' as 'langAccName',DATE_FORMAT(GetDate,'%Y-%m-%d') AS 'GetDate',DATE_FORMAT(OrderDate,'%Y-%m-%d') AS 'OrderDate','' AS '#',CONCAT(i.itemstring,' [',itq.itemunit,']') AS 'الصنف',idet.color AS 'اللون', IFNULL(ABS(ROUND(SUM(idet.spcol9),1)),'') AS 'الكمية',ROUND(idet.col6,1) AS 'السعر',ROUND(SUM(idet.spcol9) *idet.col6 ,1) as 'المجموع' " + Environment.NewLine +
                " FROM items AS i JOIN invoicesdet AS idet ON I.itemid = idet.theitemid " + Environment.NewLine +
                " JOIN itemunitequivalent AS itq ON itq.id = idet.spcol8 " + Environment.NewLine +
                " JOIN orders AS o ON o.orderid = idet.theorderid " + Environment.NewLine +
                " JOIN accounts AS acc ON acc.accountid = o.theaccountid " + Environment.NewLine +
                " WHERE idet.theinvoiceid IN (" + id + ")  " + Environment.NewLine +
                " GROUP BY idet.theorderid,idet.theitemid,spcol8,idet.color,idet.price " + Environment.NewLine +
                " ORDER BY idet.theorderid,idet.theitemid,idet.spcol8,idet.price;";
            }
            else
            {
                Database.MySQLClass.cmd1.CommandText = " SELECT idet.theorderid AS '#',acc.accountstring AS 'الحساب','اسم الحساب' as 'langAccName',DATE_FORMAT(GetDate,'%Y-%m-%d') AS 'GetDate',DATE_FORMAT(OrderDate,'%Y-%m-%d') AS 'OrderDate','' AS '#',CONCAT(i.itemstring,' [',itq.itemunit,']') AS 'الصنف',idet.color AS 'اللون', IFNULL(ABS(ROUND(SUM(idet.spcol9),1)),'') AS 'الكمية',ROUND(idet.col6,1) AS 'السعر',ROUND(SUM(idet.spcol9) *idet.col6 ,1) as 'المجموع' " + Environment.NewLine +
                    " FROM items AS i JOIN invoicesdet AS idet ON I.itemid = idet.theitemid " + Environment.NewLine +
                    " JOIN itemunitequivalent AS itq ON itq.id = idet.spcol8 " + Environment.NewLine +
                    " JOIN orders AS o ON o.orderid = idet.theorderid " + Environment.NewLine +
                    " JOIN accounts AS acc ON acc.accountid = o.theaccountid " + Environment.NewLine +
                    " WHERE idet.theinvoiceid IN (" + id + ") AND (i.itemtype NOT LIKE 'a_Shoes%' AND i.itemtype NOT LIKE 'a_storePicture%') " + Environment.NewLine +
                    " GROUP BY idet.theorderid,idet.theitemid,spcol8,idet.color,idet.price " + Environment.NewLine +
                    " ORDER BY idet.theorderid,idet.theitemid,idet.spcol8,idet.price;";
            }
            // Replace is case-sensitive, so only the lowercase table and column names change,
            // while the aliases stay as written.
            Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText.Replace("invoice", type);
            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Counts live orders per month from the day of date onward; grouping by month and year
        /// keeps the same month of different years apart.
        /// </summary>
        public static System.Data.DataTable NumberOrdersDtBy3Month(string date)
        {
            Database.MySQLClass.cmd1.CommandText = " SELECT DATE_FORMAT(orderdate,'%Y-%m') AS '" + Global.Functions.getLangStr("Date") + "'," +
                $"COUNT(orderid) AS '{Global.Functions.getLangStr("OrdersCount")}' " + Environment.NewLine +
                " FROM orders WHERE DATE(orderdate) >= DATE(?Date)  " + Environment.NewLine +
                " GROUP BY MONTH(orderdate),YEAR(orderdate) " + Environment.NewLine +
                " ORDER BY " + Global.Functions.getLangStr("Date") + " DESC;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Date", date));

            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Returns the count of live orders on or after the day of date as text, or "0" when
        /// nothing is read or the query fails.
        /// </summary>
        public static string NumberOrdersAfterDate(string date)
        {
            MySql.Data.MySqlClient.MySqlDataReader reader = null;
            try
            {
                Database.MySQLClass.cmd1.CommandText = "SELECT COUNT(orderid) FROM orders WHERE DATE(orderdate) >= DATE(?Date)";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Date", date));
                reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                    return reader.GetValue<string>(0);
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return "0";
        }

        /// <summary>
        /// Highest ManualId, cast to a signed integer, among orders of type CBuy or CSell; 0 when
        /// there are none, because IFNULL turns the empty MAX into 0, and also when a
        /// MySqlException occurs.
        /// </summary>
        public static int MaxConsignmentManualNumber()
        {
            MySql.Data.MySqlClient.MySqlDataReader MyReader = null;
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "SELECT IFNULL(CAST(MAX(orders.manualid) AS SIGNED),0) FROM orders WHERE orders.ordertype = 'CBuy' OR orders.ordertype = 'CSell';";
                MyReader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

                if (MyReader.Read())
                {
                    int temp = MyReader.GetInt32(0);
                    MyReader.Close();
                    return temp;
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException ee) { }
            finally
            {
                if (MyReader != null)
                    MyReader.Close();
            }

            return 0;
        }
        /// <summary>
        /// Same as MaxConsignmentManualNumber restricted to CBuy orders.
        /// </summary>
        public static int MaxBuyConsignmentManualNumber()
        {
            MySql.Data.MySqlClient.MySqlDataReader MyReader = null;
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "SELECT IFNULL(CAST(MAX(orders.manualid) AS SIGNED),0) FROM orders WHERE orders.ordertype = 'CBuy';";
                MyReader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

                if (MyReader.Read())
                {
                    int temp = MyReader.GetInt32(0);
                    MyReader.Close();
                    return temp;
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException ee) { }
            finally
            {
                if (MyReader != null)
                    MyReader.Close();
            }

            return 0;
        }
        /// <summary>
        /// Same as MaxConsignmentManualNumber restricted to CSell orders.
        /// </summary>
        public static int MaxSellConsignmentManualNumber()
        {
            MySql.Data.MySqlClient.MySqlDataReader MyReader = null;
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "SELECT IFNULL(CAST(MAX(orders.manualid) AS SIGNED),0) FROM orders WHERE orders.ordertype = 'CSell';";
                MyReader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

                if (MyReader.Read())
                {
                    int temp = MyReader.GetInt32(0);
                    MyReader.Close();
                    return temp;
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException ee) { }
            finally
            {
                if (MyReader != null)
                    MyReader.Close();
            }

            return 0;
        }

        /// <summary>
        /// Lists live orders that have no ordercarlocation row, one per order, with customer,
        /// status, address, weight and date. Weight is the absolute sum of quantity times col1
        /// times the item's prop1, rounded to two decimals: lines of -2 × 3 × 0.5 and -1 × 1 × 2
        /// give 5. Empty values, and "0" for status and address, disable those filters. Orders
        /// whose status has no orderstatus row are dropped by the inner join, while accounts
        /// without an address stay with an empty address.
        /// </summary>
        public static System.Data.DataTable OrderByAddress(string AccId, string status, string AddId)
        {
            Database.MySQLClass.cmd1.CommandText = " SELECT o.orderid AS 'رقم الطلبية',acc.accountstring AS 'اسم الزبون',os.StatusStr AS 'الحالة', " + Environment.NewLine +
                                                    " IFNULL(p.addressstring,'') AS 'العنوان', " + Environment.NewLine +
                                                    " ROUND(ABS(SUM(odet.quantity * col1 * i.prop1)),2) AS 'الوزن', " + Environment.NewLine +
                                                    " DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS 'التاريخ',o.orderstatus " + Environment.NewLine +
                                                    " FROM orders AS o JOIN accounts AS acc  " + Environment.NewLine +
                                                    " ON o.theaccountid = acc.accountid  " + Environment.NewLine +
                                                    " JOIN ordersdet AS odet ON odet.theorderid = o.orderid  " + Environment.NewLine +
                                                    " JOIN items AS i ON i.itemid = odet.theitemid " + Environment.NewLine +
                                                    " JOIN orderstatus AS os ON os.Id = o.orderstatus " + Environment.NewLine +
                                                    " LEFT JOIN places AS p ON p.addressid = acc.address " + Environment.NewLine +
                                                    " LEFT JOIN ordercarlocation AS ocl ON ocl.orderid = o.orderid " + Environment.NewLine +
                                                    $" WHERE 1 = 1 AND ISNULL(ocl.orderid) " + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(AccId) ? "" : " AND acc.accountid = ?AccId ") + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(status) || status == "0" ? "" : " AND os.id = ?Status ") + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(AddId) || AddId == "0" ? "" : " AND p.addressid = ?AddId ") + Environment.NewLine +
                                                    " GROUP BY o.orderid  " + Environment.NewLine +
                                                    " ORDER BY p.addressstring DESC,acc.accountstring ";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AccId", AccId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Status", status));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AddId", AddId));

            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Counterpart for orders that already have an ordercarlocation row, optionally filtered by
        /// ResId and by the day of DayDate, returning the ocl id as CarDelId instead of the raw
        /// status; GROUP BY o.orderid still gives one row per order.
        /// </summary>
        public static System.Data.DataTable OrderByAddress(string AccId, string status, string AddId,string ResId,string date)
        {
            Database.MySQLClass.cmd1.CommandText = " SELECT o.orderid AS 'رقم الطلبية',acc.accountstring AS 'اسم الزبون',os.StatusStr AS 'الحالة', " + Environment.NewLine +
                                                    " IFNULL(p.addressstring,'') AS 'العنوان', " + Environment.NewLine +
                                                    " ROUND(ABS(SUM(odet.quantity * col1 * i.prop1)),2) AS 'الوزن', " + Environment.NewLine +
                                                    " DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS 'التاريخ',IFNULL(ocl.id,'') as 'CarDelId' " + Environment.NewLine +
                                                    " FROM orders AS o JOIN accounts AS acc  " + Environment.NewLine +
                                                    " ON o.theaccountid = acc.accountid  " + Environment.NewLine +
                                                    " JOIN ordersdet AS odet ON odet.theorderid = o.orderid  " + Environment.NewLine +
                                                    " JOIN items AS i ON i.itemid = odet.theitemid " + Environment.NewLine +
                                                    " JOIN orderstatus AS os ON os.Id = o.orderstatus " + Environment.NewLine +
                                                    " LEFT JOIN places AS p ON p.addressid = acc.address " + Environment.NewLine +
                                                    " LEFT JOIN ordercarlocation AS ocl ON ocl.orderid = o.orderid " + Environment.NewLine +
                                                    $" WHERE 1 = 1 AND ocl.orderid IS NOT NULL " + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(ResId) ? "" : " AND ocl.resid = ?ResId ") + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(date) || date == "" ? "" : " AND DATE(ocl.DayDate) = DATE(?Date) ") + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(AccId) ? "" : " AND acc.accountid = ?AccId ") + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(status) || status == "0" ? "" : " AND os.id = ?Status ") + Environment.NewLine +
                                                    (string.IsNullOrWhiteSpace(AddId) || AddId == "0" ? "" : " AND p.addressid = ?AddId ") + Environment.NewLine +
                                                    " GROUP BY o.orderid  " + Environment.NewLine +
                                                    " ORDER BY p.addressstring DESC,acc.accountstring ";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ResId", ResId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Date", date));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AccId", AccId));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?Status", status));
            Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AddId", AddId));

            System.Data.DataTable dt = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Returns all matching headers with details instead of one. A logid above zero, or
        /// receiving MySQLClass.CmdLog itself, switches to orderslog and fills Dumplogid, so CmdLog
        /// with logid 0 returns every log version of the order. first false reads archivedorders;
        /// there is no fallback, so an unknown id gives an empty list.
        /// </summary>
        public static List<Orders> ListOrders(long ID, bool first = true, long logid = 0, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            List<Orders> resl = new List<Orders>();
            string tableName = "orders";
            cmd1 ??= Classes.Database.MySQLClass.cmd1;
            bool dump_LogId = false;
            // Reference comparison: only the CmdLog instance itself switches to log mode, not some
            // other command on the same connection.
            if (logid > 0 || cmd1 == Classes.Database.MySQLClass.CmdLog)
            {
                dump_LogId = true;
                tableName = tableName + "log";
                cmd1 = Classes.Database.MySQLClass.CmdLog;
            }
            if (first)
                cmd1.CommandText = "SELECT * FROM " + tableName + " WHERE OrderId = ?ID " + (logid > 0 ? " AND logid = ?LogId " : " ") + " ;";
            else
                cmd1.CommandText = "SELECT * FROM archivedorders WHERE OrderId = ?ID;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            if (logid > 0)
                cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?LogId", logid));
            MySql.Data.MySqlClient.MySqlDataReader reader = cmd1.ExecuteReader();

            while (reader.Read())
            {

                Orders o = new Orders();
                o.OrderId = reader.GetInt64(reader.GetOrdinal("OrderId"));

                // The logid column belongs to the log table, so it is read only in log mode;
                // otherwise Dumplogid stays 0.
                if (dump_LogId)
                {
                    o.Dumplogid = reader.GetInt64(reader.GetOrdinal("logid"));
                }
                o.OrderDate = reader.GetDateTime(reader.GetOrdinal("OrderDate"));
                o.OrderNote = reader["OrderNote"] as string;
                o.orderType = reader["orderType"] as string;
                o.theAccountId = reader["theAccountId"] as string;
                o.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                o.CurrId = reader.GetInt32(reader.GetOrdinal("CurrId"));
                o.CurrVal = reader.GetDouble(reader.GetOrdinal("CurrVal"));
                o.ManualId = reader["ManualId"] as string;

                o.theUserId = reader["theUserId"] as string;
                o.orderstatus = reader.GetInt64(reader.GetOrdinal("orderstatus"));
                o.outdateId = reader.GetInt32(reader.GetOrdinal("outdateId"));
                o.NoteInVis = reader.IsDBNull(reader.GetOrdinal("NoteInVis")) ? "" : reader.GetValue<string>(reader.GetOrdinal("NoteInVis"));
                o.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));

                resl.Add(o);

            }
            // Details are loaded after the reader is closed because they reuse the same command;
            // each order passes its own Dumplogid so log versions get their matching detail rows.
            reader.Close();
            // read Invoices-Det
            foreach (var o in resl)
            {
                o.OrderDetailList = o.retreiveOrderDetList(o.Dumplogid, cmd1);
            }
            return resl;
        }
    }
}
