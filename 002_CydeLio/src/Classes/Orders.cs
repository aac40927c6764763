/*
 * Models an order header together with its detail lines, and maps it to the MySQL tables orders,
 * archivedorders and the log table named by appending "log". It also hosts the static report and
 * lookup queries over those tables. Loading goes through retreiveOrder or ListOrders, which read
 * the header and then its OrdersDet rows. Writing goes through insert or update, which write the
 * header and then delete and reinsert the details. Nearly every method rewrites the text and
 * parameters of one shared command, MySQLClass.Localcmd, or of a command passed in, so calls on
 * the same command must not overlap. Users attached to an order are kept in theUserId as a
 * comma-wrapped id list such as ",3,7,".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using CydeLio.Classes;
using CydeLio.Classes.Database;
using System.Text.Json.Serialization;

namespace CydeLio.Classes
{
    /// <summary>
    /// One order header. OrderDetailList holds its lines in memory, and they are written only
    /// through insert or update.
    /// </summary>
    [Serializable]
    public class Orders
    {
        #region Val
        /// <summary>
        /// Database key of the header. insert fills it from LAST_INSERT_ID when no explicit id is
        /// written, and every detail's theOrderId is stamped from it before the details are saved.
        /// </summary>
        public long OrderId { get; set; }
        public String OrderNote { get; set; }
        /// <summary>
        /// Account the order belongs to. checkValidationErrors rejects a blank value and the id
        /// that a freshly constructed Accounts object carries.
        /// </summary>
        public String theAccountId { get; set; }
        /// <summary>
        /// Serialized under the JSON name TaxId. None of the SQL statements in this class include
        /// it.
        /// </summary>
        [JsonPropertyName ("TaxId")]
        public Int32 DumpTaxId { get; set; }
        /// <summary>
        /// Serialized under the JSON name DiscountId. It is not part of the column lists used by
        /// insert, update or the readers here.
        /// </summary>
        [JsonPropertyName ("DiscountId")]
        public Int32 DumpDiscountId { get; set; }
        /// <summary>
        /// Serialized under the JSON name DiscountValue. Like the other Dump fields, it is absent
        /// from this class's SQL.
        /// </summary>
        [JsonPropertyName ("DiscountValue")]
        public String DumpDiscValue { get; set; }
        /// <summary>
        /// Defaults to the construction time. Reports filter and sort on it, and allOrders compares
        /// it against its date range.
        /// </summary>
        public DateTime OrderDate { get; set; }
        /// <summary>
        /// Also defaults to now. allOrders shows it as DeliveryDate and sorts by it first when
        /// OrderByGetDate is given.
        /// </summary>
        public DateTime GetDate { get; set; }

        /// <summary>
        /// Defaults to 1. It is stored and copied as is, and no code here converts amounts with it.
        /// </summary>
        public Int32 CurrId { get; set; }
        /// <summary>
        /// Defaults to 1. Like CurrId, it is only stored, read and copied.
        /// </summary>
        public Double CurrVal { get; set; }
        /// <summary>
        /// Free text such as 'Buy', 'Sell', 'CBuy' or 'CSell', matched literally by the privilege
        /// filters and the consignment queries.
        /// </summary>
        public string orderType { get; set; }
        /// <summary>
        /// Stored as text. The consignment max queries cast it to a signed integer.
        /// </summary>
        public string ManualId { get; set; }
        /// <summary>
        /// Comma-wrapped user list. For example ",5,7," means users 5 and 7 are attached, and
        /// allOrders matches the current user with LIKE '%,5,%'.
        /// </summary>
        public string theUserId { get; set; }
        /// <summary>
        /// Joined to orderstatus.Id by the listing queries. A value of 0 in allOrders means "no
        /// status filter".
        /// </summary>
        public long orderstatus { get; set; }
        /// <summary>
        /// Joined to orderoutdate.id in allOrders when OrderByGetDate is given.
        /// </summary>
        public Int32 outdateId { get; set; }
        /// <summary>
        /// Second note field. A NULL column is read back as "", and allOrders searches it alongside
        /// OrderNote.
        /// </summary>
        public String NoteInVis { get; set; }
        public int ImagesCount { get; set; }
        /// <summary>
        /// Not a stored column. retreiveOrder sets it to true only when the row came from
        /// archivedorders.
        /// </summary>
        public bool archived { get; set; }

        public List<OrdersDet> OrderDetailList { get; set; }

        /// <summary>
        /// Starts false. No SQL in this class reads or writes it.
        /// </summary>
        public bool DumpProd { get; set; }
        /// <summary>
        /// Set by ListOrders from the logid column when reading the log table. It is then passed on
        /// so that the details of that exact log entry are loaded.
        /// </summary>
        public Int64 Dumplogid { get; set; }

        #endregion

        #region Objects Functions
        /// <summary>
        /// The constructor reads Global.UserParameter.CurrentUser, so a current user must be set
        /// before any Orders is created, including inside the readers. For user 5, theUserId starts
        /// as ",5,".
        /// </summary>
        public Orders()
        {
            OrderDate = DateTime.Now;
            GetDate = DateTime.Now;
            NoteInVis = "";
            OrderNote = "";
            CurrId = 1;
            CurrVal = 1;
            NoteInVis = "";
            ImagesCount = 0;
            theUserId = "," + Global.UserParameter.CurrentUser.UserId.ToString() + ",";
            archived = false;
            DumpProd = false;
            orderstatus = 0;
            outdateId = 0;

            ManualId = "";

            OrderDetailList = new List<OrdersDet>();
        }

        /// <summary>
        /// Appends a user to the comma list unless it is already there. Example: ",5," plus 7 gives
        /// ",5,7,". The check searches for ",7," with both commas, so user 7 is not mistaken for
        /// user 17.
        /// </summary>
        public void addUserId(int userId)
        {
            if (theUserId.Contains("," + userId.ToString() + ","))
                return;

            theUserId = theUserId + userId.ToString() + ",";
        }

        /// <summary>
        /// MemberwiseClone is a shallow copy, so the clone shares the same OrderDetailList instance
        /// and its OrdersDet objects with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Leaves the single comma rather than "", so a later addUserId(7) still yields the wrapped
        /// form ",7,".
        /// </summary>
        public void removeAllUsers()
        {
            theUserId = ",";
        }

        /// <summary>
        /// Walks the list comma by comma and cuts out the first id equal to userId, keeping the
        /// comma before it. Trace: ",5,7,9," with userId 7. At i=2 the id is "5", so lastComma
        /// becomes 2. At i=4 the id is "7", so the result is ",5" + ",9," = ",5,9,". An id that is
        /// absent leaves the string unchanged. Index 0 is treated as a separator and is never
        /// examined.
        /// </summary>
        public void removeUserId(int userId)
        {
            string user = "";
            int lastComma = 0;
            for (int i = (lastComma + 1); i < theUserId.Length; i++)
            {
                if (theUserId[i] == ',')
                {
                    user = theUserId.Substring(lastComma + 1, i - lastComma - 1);
                    if (user == userId.ToString())
                    {
                        theUserId = theUserId.Substring(0, lastComma) + theUserId.Substring(i);
                        break;
                    }
                    else
                    {
                        lastComma = i;
                    }
                }
            }
        }
        
        /// <summary>
        /// Retreieve Detail OrderList from the Database
        /// use it After retrieving the Order
        /// </summary>
        /// <returns>List of OrdersDet</returns> 
        private List<OrdersDet> retreiveOrderDetList(long logid = 0, MySqlCommand cmd1 = null)
        {
            return OrdersDet.retreiveOrderDetList(OrderId, true,logid,false,"ordersdet", cmd1);
        }

        /// <summary>
        /// A detail whose own checkValidationErrors returns true is dropped without notice. For a
        /// new order, OrderId is still 0 here, and insert restamps theOrderId once the real id is
        /// known.
        /// </summary>
        public void AddDetail(OrdersDet det)
        {
            if (det.checkValidationErrors())
                return;

            det.theOrderId = OrderId;
            OrderDetailList.Add(det);
        }

        /// <summary>
        /// Convenience overload that discards the message text. Note the inverted sense: true means
        /// the order has errors.
        /// </summary>
        public bool checkValidationErrors()
        {
            string x = "";
            return checkValidationErrors(ref x);
        }

        /// <summary>
        /// Each failed rule appends one line ending in "\n" to error. The method returns true when
        /// at least one line was added, and false when the order is valid.
        /// </summary>
        public bool checkValidationErrors(ref string error)
        {
            error = "";
            // The second test compares against the AccountId a new Accounts instance starts with,
            // so an untouched default account also counts as missing.
            if (string.IsNullOrWhiteSpace(theAccountId) || theAccountId.Equals(new Accounts().AccountId))
                error += "لا يمكن أن تكون الطلبية بدون حساب مسجلة لصالحه.\n";

            if (error.Equals(""))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Class Functions
        /// <summary>
        /// Sub retreiving Orders from the Database by its ID (O.K.)
        /// </summary>
        /// <param name="ID">Order Id</param>
        /// <returns>Orders</returns>
        public static Orders retreiveOrder(long ID, bool first = true, long logid = 0, MySqlCommand cmd1 = null)
        {
            Orders _Orders = null;
            string theTable = "orders";
            // Callers inside a transaction pass their own command. Otherwise the shared local
            // command is used.
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;  

            if (logid > 0)
            {
                theTable += "log";
            }

            if (first)
            {
                // LIMIT 1 keeps a single row even when the log table holds several rows for the
                // same OrderId.
                cmd1.CommandText = $"SELECT * FROM {theTable} WHERE OrderId = ?ID {(logid > 0 ? " AND logid = ?LogId " : " ")} LIMIT 1;";
            }
            else
            {
                cmd1.CommandText = "SELECT * FROM archivedorders WHERE OrderId = ?ID " +
                " LIMIT 1;";
            }
            // Parameters from whatever last used this shared command are cleared before the new
            // ones are bound.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            if (logid > 0)
            {
                cmd1.Parameters.Add(new MySqlParameter("?LogId", logid));
            }


            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                _Orders = new Orders();
                _Orders.OrderId = reader.GetInt64(reader.GetOrdinal("OrderId"));
                _Orders.OrderDate = reader.GetDateTime(reader.GetOrdinal("OrderDate"));
                _Orders.OrderNote = reader["OrderNote"] as String;
                _Orders.orderType = reader["orderType"] as String;
                _Orders.theAccountId = reader["theAccountId"] as String;
                _Orders.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                _Orders.CurrId = reader.GetInt32(reader.GetOrdinal("CurrId"));
                _Orders.CurrVal = reader.GetDouble(reader.GetOrdinal("CurrVal"));
                _Orders.ManualId = reader["ManualId"] as String;
                _Orders.theUserId = reader["theUserId"] as String;
                _Orders.orderstatus = reader.GetInt64(reader.GetOrdinal("orderstatus"));
                _Orders.outdateId = reader.GetInt32(reader.GetOrdinal("outdateId"));
                // NoteInVis may be NULL in the table. The other string columns are read with "as
                // String", which also turns DBNull into null.
                _Orders.NoteInVis = reader.IsDBNull(reader.GetOrdinal("NoteInVis")) ? "" : reader.GetValue<string>(reader.GetOrdinal("NoteInVis"));
                _Orders.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));

                // The reader must be closed before the details are fetched, because the detail
                // query reuses cmd1 and its connection.
                reader.Close();
                _Orders.OrderDetailList = _Orders.retreiveOrderDetList(logid,cmd1);
            }
            reader.Close();
            // The fallback runs only on the first pass. The recursive call passes first=false, so
            // it cannot recurse again.
            if (first && _Orders == null)
            {
                Orders _OrdersArc = retreiveOrder(ID, false,0,cmd1);
                if (_OrdersArc != null)
                    _OrdersArc.archived = true;
                return _OrdersArc;
            }
            else
            return _Orders;
        }

        /// <summary>
        /// Saves the header, then replaces the detail rows: every ordersdet row and
        /// OrdersDetProfiles row for this OrderId is deleted, and each entry of OrderDetailList is
        /// reinserted. The method then sends COMMIT on the same command. A MySqlException from any
        /// step makes it return false; other exception types propagate to the caller.
        /// </summary>
        public bool update(MySqlCommand cmd1 = null)
        {

            try
            {
                if (cmd1 == null) cmd1 = MySQLClass.Localcmd;  
                cmd1.CommandText =
                    @" UPDATE orders
        SET 
        OrderDate = ?OrderDate, 
        OrderNote = ?OrderNote, 
        theAccountId = ?theAccountId, 
        orderType = ?orderType,
        ManualId = ?ManualId,
        GetDate = ?GetDate,
        CurrId = ?CurrId,
        CurrVal = ?CurrVal,
        theUserId = ?theUserId,
        orderstatus = ?orderstatus,
        outdateId = ?outdateId,
        NoteInVis = ?NoteInVis,
        ImagesCount = ?ImagesCount
        WHERE OrderId = ?OrderId;";

                // The placeholders use the ?name form that this codebase binds throughout.
                // Parameters are cleared first because cmd1 may carry a previous statement's set.
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?OrderId", MySqlDbType.Int64).Value = this.OrderId;
                cmd1.Parameters.Add("?OrderDate", MySqlDbType.DateTime).Value = this.OrderDate;
                cmd1.Parameters.Add("?OrderNote", MySqlDbType.Text).Value = this.OrderNote;
                cmd1.Parameters.Add("?orderType", MySqlDbType.Text).Value = this.orderType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.VarChar).Value = this.theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.Text).Value = this.ManualId;
                cmd1.Parameters.Add("?GetDate", MySqlDbType.DateTime).Value = this.GetDate;
                cmd1.Parameters.Add("?CurrId", MySqlDbType.Int32).Value = this.CurrId;
                cmd1.Parameters.Add("?CurrVal", MySqlDbType.Double).Value = this.CurrVal;
                cmd1.Parameters.Add("?theUserId", MySqlDbType.Text).Value = this.theUserId;
                cmd1.Parameters.Add("?orderstatus", MySqlDbType.Int64).Value = this.orderstatus;
                cmd1.Parameters.Add("?outdateId", MySqlDbType.Int32).Value = this.outdateId;
                cmd1.Parameters.Add("?NoteInVis", MySqlDbType.String).Value = this.NoteInVis;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = this.ImagesCount;
                
                cmd1.ExecuteNonQuery();

                // Delete-then-insert makes the in-memory list the full truth. A line removed from
                // OrderDetailList disappears from the table, and surviving lines are written as
                // new rows.
                OrdersDet.deleteOrderDetList(this.OrderId,cmd1);
                OrdersDetProfiles.DeleteByOrderId(OrderId.ToString(),cmd1);
                // Insert OrdersDet 
                foreach (OrdersDet _Det in OrderDetailList)
                {
                    // Re-stamping the order id covers details that were added while OrderId was
                    // still 0.
                    _Det.theOrderId = OrderId;
                    _Det.insert("ordersdet", cmd1);
                }

                // The commit goes out only after the header and all details were sent, so a
                // caller-opened transaction covers the whole save.
                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites every order whose account equals this order's current theAccountId, not just
        /// this order, so it re-points all of that account's orders. The old value is bound before
        /// the field is overwritten on success.
        /// </summary>
        public bool UpdateAccountId(String AccountID)
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    @" UPDATE orders
        SET theAccountId = ?newAccountId WHERE theAccountId = ?oldAccountId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?newAccountId", AccountID);
                MySQLClass.Localcmd.Parameters.AddWithValue("?oldAccountId", theAccountId);
                MySQLClass.Localcmd.ExecuteNonQuery();

                theAccountId = AccountID;
                return true;
            }
            catch (MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Delete all Orders Records in the Database (O.K.)
        /// </summary>        
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText =
                    "DELETE FROM orders;ALTER TABLE orders AUTO_INCREMENT = 1;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// insert new Orders into the Database (O.K.)
        /// </summary>
        /// <returns>true if insertion succeed, false if not</returns>
        public bool insert(string tableName = "orders", bool withId = false, MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
                cmd1.CommandText =
                    " INSERT INTO " + tableName + " (" + (withId ? "OrderId," : "") + "OrderDate, OrderNote, orderType, theAccountId,ManualId,GetDate,CurrId,CurrVal, theUserId,orderstatus,outdateId,NoteInVis, ImagesCount) " +
                    "VALUES (" + (withId ? "?OrderId," : "") + "?OrderDate, ?OrderNote,?orderType, ?theAccountId,?ManualId,?GetDate,?CurrId,?CurrVal, ?theUserId,?orderstatus,?outdateId,?NoteInVis, ?ImagesCount);";

                cmd1.Parameters.Clear();
                // ?OrderId is bound in every case, because the archivedorders branch below
                // replaces the text with a column list that always includes OrderId and reuses
                // this same parameter set.
                cmd1.Parameters.Add("?OrderId", MySqlDbType.Int64).Value = this.OrderId;
                cmd1.Parameters.Add("?OrderDate", MySqlDbType.DateTime).Value = this.OrderDate;
                cmd1.Parameters.Add("?OrderNote", MySqlDbType.Text).Value = this.OrderNote;
                cmd1.Parameters.Add("?orderType", MySqlDbType.Text).Value = this.orderType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.VarChar).Value = this.theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.Text).Value = this.ManualId;
                cmd1.Parameters.Add("?GetDate", MySqlDbType.DateTime).Value = this.GetDate;
                cmd1.Parameters.Add("?CurrId", MySqlDbType.Int32).Value = this.CurrId;
                cmd1.Parameters.Add("?CurrVal", MySqlDbType.Double).Value = this.CurrVal;
                cmd1.Parameters.Add("?theUserId", MySqlDbType.Text).Value = this.theUserId;
                cmd1.Parameters.Add("?orderstatus", MySqlDbType.Int64).Value = this.orderstatus;
                cmd1.Parameters.Add("?outdateId", MySqlDbType.Int32).Value = this.outdateId;
                cmd1.Parameters.Add("?NoteInVis", MySqlDbType.String).Value = this.NoteInVis;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = this.ImagesCount;

                if (tableName.ToLower() == "orders")
                {
                    // LAST_INSERT_ID is fetched in the same round trip as the INSERT.
                    // ExecuteScalar returns the value from the second statement, so OrderId holds
                    // the new key before the details are stamped.
                    if (!withId)
                    {
                        cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                        this.OrderId = Convert.ToInt64(cmd1.ExecuteScalar());
                    }
                    else
                        cmd1.ExecuteNonQuery();
                    long oid = OrderId;
                    // Any OrdersDetProfiles rows already stored under this id are removed before
                    // the details are inserted. This matters when withId reuses an existing
                    // number.
                    OrdersDetProfiles.DeleteByOrderId(oid.ToString(), cmd1);
                    // Insert OrdersDet 
                    foreach (OrdersDet _Det in OrderDetailList)
                    {
                        _Det.theOrderId = OrderId;
                        _Det.insert("ordersdet", cmd1);
                    }
                }
                else if (tableName.ToLower() == "archivedorders")
                {
                    cmd1.CommandText =
                    " INSERT INTO " + tableName + " (OrderId, OrderDate, OrderNote, orderType, theAccountId,ManualId,GetDate,CurrId,CurrVal, theUserId,orderstatus,outdateId,NoteInVis, ImagesCount) " +
                    "VALUES (?OrderId, ?OrderDate, ?OrderNote,?orderType, ?theAccountId,?ManualId,?GetDate,?CurrId,?CurrVal, ?theUserId, ?orderstatus,?outdateId,?NoteInVis, ?ImagesCount);";
                    cmd1.ExecuteNonQuery();
                    // Insert OrdersDet 
                    foreach (OrdersDet _Det in OrderDetailList)
                    {
                        _Det.theOrderId = OrderId;
                        _Det.archive(cmd1);
                    }
                }

                return true;
            }
            catch (MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the ordertype text of one order. It returns "" when the order is not found or
        /// the query throws.
        /// </summary>
        public static String retreiveOrderType(String id)
        {
            MySQLClass.Localcmd.CommandText = "Select ordertype FROM orders WHERE orderid = ?id;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?id", id);
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.Localcmd.ExecuteReader();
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
                if (reader != null)
                    reader.Close();
            }
            return "";
        }

        /// <summary>
        /// Builds a per-line preparation list between two dates; both bounds are cut to DATE, and
        /// BETWEEN includes both days. idx picks the source: 2 reads the archived tables and labels
        /// rows as archived; 0 reads the live tables plus a UNION ALL of the archived ones; any
        /// other value reads the live tables only. The result is sorted by the type column.
        /// </summary>
        public static DataTable OrderPreparing(int idx,string from,string to)
        {
            // The same SELECT as the main query, but fixed to the archived tables and the archived
            // label. It is appended only when idx is 0.
            string fromH2 = " UNION ALL SELECT o.orderid AS 'رقم الطلبية',ac.accountstring AS 'اسم الزبون',DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS 'التاريخ',it.itemstring AS 'رقم الموديل',it.barcode AS 'الباركود', " + Environment.NewLine +
                " SUBSTRING_INDEX(odet.Color, '█', -1) AS 'اللون',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',tSize,Size) AS 'النمر'," +
                "IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',REVERSE(tQnts),ABS(quantity)) AS 'الكمية',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col1,'---') AS 'ع. الأطقم',"
                + "odet.price AS 'السعر',SUBSTRING_INDEX(Color, '█', 1) AS النوع,ABS(IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col3 * col1 ,quantity)) AS 'م. كمية','ط مؤرشفة' AS عرض " + Environment.NewLine +
                " FROM archivedorders AS o JOIN archivedordersdet AS odet " + Environment.NewLine +
                " ON o.orderid = odet.theorderid " + Environment.NewLine +
                " JOIN items AS it ON it.itemid = odet.theitemid " + Environment.NewLine +
                " JOIN accounts AS ac ON ac.accountid = o.theaccountid " + Environment.NewLine +
                " WHERE DATE(o.orderdate) BETWEEN DATE(?dateFrom) AND DATE(?dateTo) " + Environment.NewLine +
                " GROUP BY theorderid,col4,theitemid " + Environment.NewLine;
            // Empty prefix means the live tables "orders"/"ordersdet"; "archived" turns them into
            // "archivedorders"/"archivedordersdet".
            string tableType = "";
            string isArchived = "ط عادية";
            if (idx == 2)
            {
                tableType = "archived";
                isArchived = "ط مؤرشفة";
            }
            // odet.Color packs a type and a colour separated by the block character.
            // SUBSTRING_INDEX(...,1) takes the part before the first separator, and -1 takes the
            // part after the last. When the type part equals the fixed literal, the size, quantity
            // and set count come from tSize, REVERSE(tQnts) and col1, and the total quantity is
            // col3*col1. Otherwise Size and ABS(quantity) are used, with '---' as the count.
            MySQLClass.Localcmd.CommandText = " SELECT o.orderid AS 'رقم الطلبية',ac.accountstring AS 'اسم الزبون',DATE_FORMAT(o.orderdate,'%Y-%m-%d') AS 'التاريخ',it.itemstring AS 'رقم الموديل',it.barcode AS 'الباركود', " + Environment.NewLine +
                " SUBSTRING_INDEX(odet.Color, '█', -1) AS 'اللون',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',tSize,Size) AS 'النمر'," +
                "IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',REVERSE(tQnts),ABS(quantity)) AS 'الكمية',IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col1,'---') AS 'ع. الأطقم',"
                + "odet.price AS 'السعر',SUBSTRING_INDEX(Color, '█', 1) AS النوع,ABS(IF(SUBSTRING_INDEX(odet.Color, '█', 1) = 'طقم',col3 * col1 ,quantity)) AS 'م. كمية','"+ isArchived + "' AS عرض " + Environment.NewLine +
                " FROM " + tableType + "orders AS o JOIN " + tableType + "ordersdet AS odet " + Environment.NewLine +
                " ON o.orderid = odet.theorderid " + Environment.NewLine +
                " JOIN items AS it ON it.itemid = odet.theitemid " + Environment.NewLine +
                " JOIN accounts AS ac ON ac.accountid = o.theaccountid " + Environment.NewLine +
                " WHERE DATE(o.orderdate) BETWEEN DATE(?dateFrom) AND DATE(?dateTo) " + Environment.NewLine +
                " GROUP BY theorderid,col4,theitemid " + Environment.NewLine +
                (idx == 0 ? fromH2 : "") +
                " ORDER BY النوع ASC;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?dateFrom", from);
            MySQLClass.Localcmd.Parameters.AddWithValue("?dateTo", to);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Builds the order list shown to the user: one row per order (GROUP BY orderid) with id,
        /// manual number, account, date, type, users, total and status, plus optional extra
        /// columns. Filters are appended only when their argument is set. includeDates=false drops
        /// the date range and the OrderByGetDate join and sorting. The results are always limited
        /// by the current user's privileges.
        /// </summary>
        public static DataTable allOrders(DateTime date1, DateTime date2,
            bool includeDates = true, String type = "", String AccountId = "", String ManualId = "",
            String ProjectId = "", String ItemName = "", bool archived = false, string storeid = "",
            bool incReadyCount = false, bool isConsignment = false, string noteStr = "",
            long orderstatus = 0, string orderstatusid = "", string OrderByGetDate = "",
            string PlaceId = "", string Outdateid = "")
        {
            // archived switches both header and detail tables. The filters below are written
            // against whichever pair is chosen.
            string theTable = archived ? "archivedorders" : "orders";
            string theTabledet = archived ? "archivedordersdet" : "ordersdet";
            string containsname = "AccountString";
            string containslang = "";

            // With this option the account name comes from the words table for the current
            // language. The code falls back to AccountString when no translation exists or the
            // translation is empty.
            if (SystemOptions.GetVal("OrderAll-DifferentLang") == "Y")
            {
                containsname = "IF(wrd.WordString IS NULL"
                    + " OR wrd.WordString = '',AccountString,wrd.WordString)";
                containslang = "LEFT JOIN words AS wrd ON wrd.WordId = accountid"
                    + " AND wrd.type = 'Acc' AND wrd.LangId = '"
                    + Global.HelperVars.lang + "' ";
            }

            // The option is split on '|'. If its third or fourth part is "Y", the Date column also
            // shows the time (%h:%i %p). With fewer than four parts the index throws, the catch
            // swallows it, and the column stays date-only.
            string[] cond = SystemOptions.GetVal("Date-Filter-Values").Split('|');
            string formdate = "";
            try
            {
                if (cond[2] == "Y" || cond[3] == "Y")
                    formdate = " %h:%i %p";
            }
            catch { }

            // Consignment listings omit DeliveryDate, Users and Total. Total is
            // ABS(SUM(quantity*price)) over the joined detail rows of the order, formatted to two
            // decimals.
            string orderstr = " SELECT DISTINCT OrderId as 'ID',ManualId AS 'ManualNumber', " +
                 containsname + " AS 'Account', DATE_FORMAT(OrderDate,'%Y-%m-%d" + formdate + "') AS 'Date'" +
                 (isConsignment ? "" : " ,DATE_FORMAT(GetDate,'%Y-%m-%d') AS 'DeliveryDate'") +
                 ",OrderType as 'Type' " +
                 (isConsignment ? "" : ", " + theTable + ".theUserId as 'Users',Format(IFNULL(ABS(SUM(quantity*price)),0),2) as 'Total' ");

            if (!isConsignment & incReadyCount)
            {
                // SubItemsCnt counts the order's joined detail rows. ReadyItemsCnt counts those
                // whose STATUS starts with 'G'.
                orderstr += ", SUM(1) AS 'SubItemsCnt', SUM(IF(odet.STATUS LIKE 'G%',1,0)) AS 'ReadyItemsCnt'";
            }

            // Compare is 1 when the delivery day is before today. It is added only when ordering
            // by delivery date.
            orderstr += (OrderByGetDate != "" ? ",DATE(GetDate) < DATE(NOW()) AS 'Compare' " : "");

            List<MySqlParameter> searchParams = new List<MySqlParameter>();
            string itemId = "";
            if (!string.IsNullOrWhiteSpace(ItemName))
            {
                // A leading SEPD2 character means the rest is an exact item id. A container item
                // ("c_cont") matches every item whose ItemParent starts with that id. Any other
                // item type matches that single id.
                if (ItemName.StartsWith(Global.HelperVars.SEPD2.ToString()))
                {
                    ItemName = ItemName.Substring(1);
                    itemId = ItemName;
                    if (Items.retreiveItemType(ItemName) != "c_cont")
                        ItemName = " AND it.ItemId = ?itemId ";
                    else
                        ItemName = " AND it.ItemParent LIKE CONCAT(?itemId, '%') ";
                }
                else
                {
                    string str1 = "";
                    string str2 = "";
                    string str6 = "";
                    string str3 = "";
                    // Free-text search: each space-separated word, after StringChange, must appear
                    // in the same column. The code builds one AND chain per column (id, name,
                    // Prop6, barcode) and ORs the chains together. Example: "red 42" matches when
                    // the id contains both words, or the name does, and so on.
                    string[] sArray = ItemName.Split(' ');
                    string temp = "";

                    for (int i = 0; i < sArray.Length; i++)
                    {
                        if (!sArray[i].Equals(""))
                        {
                            temp = Global.FunctionsClass.StringChange(sArray[i]);
                            if (!string.IsNullOrWhiteSpace(temp))
                            {
                                if (!string.IsNullOrWhiteSpace(str1))
                                {
                                    str1 += " AND ";
                                    str2 += " AND ";
                                    str3 += " AND ";
                                    str6 += " AND ";
                                }

                                // Parameter names are numbered by the shared list's size, so item
                                // terms are ?itemTerm0, ?itemTerm1… and note terms continue the
                                // numbering (e.g. ?noteTerm2 after two item terms). No two names
                                // collide.
                                string pName = "?itemTerm" + searchParams.Count.ToString();
                                searchParams.Add(new MySqlParameter(pName, temp));

                                str1 += "it.itemid Like CONCAT('%', " + pName + ", '%')";
                                str2 += "it.ItemString Like CONCAT('%', " + pName + ", '%') ";
                                str3 += "it.Prop6 Like CONCAT('%', " + pName + ", '%')";
                                str6 += "it.barcode Like CONCAT('%', " + pName + ", '%') ";
                            }
                        }
                    }

                    if (str1 != "")
                    {
                        // Three " OR " joints are added, because four chains need three
                        // separators. str6 closes the group without one.
                        str1 += " OR ";
                        str2 += " OR ";
                        str3 += " OR ";
                        ItemName = " AND (" + str1 + str2 + str3 + str6 + ") ";
                    }
                }
            }

            // Note search: every word must appear (AND) within one of OrderId, OrderNote or
            // NoteInVis, and the three groups are ORed. noteStr is reset first, so words that all
            // vanish in StringChange leave no condition behind.
            if (!string.IsNullOrWhiteSpace(noteStr))
            {
                string[] sArray = noteStr.Split(' ');
                string temp = "";

                noteStr = "";
                string str1 = "";
                string str2 = "";
                string str3 = "";
                for (int i = 0; i < sArray.Length; i++)
                {
                    if (!sArray[i].Equals(""))
                    {
                        temp = Global.FunctionsClass.StringChange(sArray[i]);
                        if (!string.IsNullOrWhiteSpace(temp))
                        {
                            string pName = "?noteTerm" + searchParams.Count.ToString();
                            searchParams.Add(new MySqlParameter(pName, temp));

                            str1 += " OrderId like CONCAT('%', " + pName + ", '%') AND ";
                            str2 += " OrderNote like CONCAT('%', " + pName + ", '%') AND ";
                            str3 += " NoteInVis like CONCAT('%', " + pName + ", '%') AND ";
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(str1))
                {
                    // Dropping four characters removes the trailing "AND " from each chain. Only
                    // the leading space of the final " AND " remains, which is harmless.
                    str1 = str1.Substring(0, str1.Length - 4);
                    str2 = str2.Substring(0, str2.Length - 4);
                    str3 = str3.Substring(0, str3.Length - 4);
                    noteStr = " AND ((" + str1 + ") OR (" + str2 + ") OR (" + str3 + ")) ";
                }
            }

            // The status column's alias is the localized word for "Status", so the caller sees a
            // language-dependent column name.
            orderstr += ",os.StatusStr as '" + Global.Functions.getLangStr("Status", "") + "' ";

            // The date range compares the full OrderDate against both bounds formatted with
            // DateTimeFormat. BETWEEN includes both ends.
            if (includeDates)
            {
                MySQLClass.Localcmd.CommandText = orderstr + Environment.NewLine +
                " FROM " + Environment.NewLine +
                theTable + " JOIN " + theTabledet + " AS odet ON odet.theorderid = orderid " + Environment.NewLine +
                "JOIN accounts ON theAccountId = AccountId  JOIN items AS it ON it.itemid = odet.theitemid" + Environment.NewLine +
                (OrderByGetDate != "" ? " JOIN orderoutdate as odate ON odate.id = outdateId AND odate.id IN (" + OrderByGetDate + ") " : "") + Environment.NewLine +
                "LEFT JOIN orderstatus AS os ON os.Id = orderstatus" + Environment.NewLine +
                (PlaceId != "" ? " JOIN places AS p ON p.addressid = accounts.Address " : " ") + Environment.NewLine +
                " " + containslang + " " +
                " WHERE OrderDate BETWEEN '" + date1.ToString(Global.HelperVars.DateTimeFormat)
                + "' AND '" + date2.ToString(Global.HelperVars.DateTimeFormat) + "' " + Environment.NewLine +
                (storeid == "-1" ? "" : "AND odet.storeid = ?storeid ") + Environment.NewLine +
                (type == "" ? "" : "  AND ( OrderType=?type ) ") + Environment.NewLine +
                (Global.HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") + Environment.NewLine +
                (Global.HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") + Environment.NewLine +
                " AND ('" + Global.HelperVars.PrivilegesTable["Orders-SeeAll"].ToString()
                + "' = 'T' OR " + theTable + ".theUserId LIKE '%," + Global.UserParameter.CurrentUser.UserId.ToString() + ",%' ) " + Environment.NewLine +
                (AccountId.Equals("0") || AccountId.Equals("")
                ? "" : " AND accounts.AccountId " + AccountId + " ") + Environment.NewLine +
                (ProjectId.Equals("") ? "" : " AND accounts.defprj = ?ProjectId ") + Environment.NewLine +
                (ManualId.Equals("") ? "" : " AND ManualId like CONCAT('%', ?ManualId, '%') ") + Environment.NewLine +
                ItemName + noteStr + Environment.NewLine +
                (Outdateid != "" && Outdateid != "0" ? " AND outdateId = ?Outdateid " : " ") + Environment.NewLine +
                (PlaceId != "" ? " AND p.addressid = ?PlaceId " : " ") + Environment.NewLine +
                (orderstatus != 0 ? " AND orderstatus = '" + orderstatus.ToString() + "' " : (orderstatusid != "" ? " AND orderstatus IN (" + orderstatusid + ") " : "")) +
                Environment.NewLine +
                " GROUP BY orderid " + Environment.NewLine +
                " ORDER BY "+ (OrderByGetDate != "" ? "GetDate DESC," : "") + "OrderDate DESC, OrderId DESC ;";
            }
            else
            {
                MySQLClass.Localcmd.CommandText = orderstr + " FROM " + Environment.NewLine +
                theTable + "  JOIN " + theTabledet + " AS odet ON odet.theorderid = orderid " + Environment.NewLine +
                " JOIN accounts ON theAccountId = AccountId  JOIN items AS it ON it.itemid = odet.theitemid" + Environment.NewLine +
                "LEFT JOIN orderstatus AS os ON os.Id = orderstatus" + Environment.NewLine +
                (PlaceId != "" ? " JOIN places AS p ON p.addressid = accounts.Address " : " ") + Environment.NewLine +
                " " + containslang + " " +
                "  WHERE 1=1 " + Environment.NewLine +
                (storeid == "-1" ? "" : "AND odet.storeid = ?storeid ") + Environment.NewLine +
                (type == "" ? "" : " AND (OrderType=?type )") + Environment.NewLine +
                (Global.HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") + Environment.NewLine +
                (Global.HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") + Environment.NewLine +
                " AND ('" + Global.HelperVars.PrivilegesTable["Orders-SeeAll"].ToString()
                + "' = 'T' OR " + theTable + ".theUserId LIKE '%," + Global.UserParameter.CurrentUser.UserId.ToString() + ",%' ) " + Environment.NewLine +
                (AccountId.Equals("0") || AccountId.Equals("")
                ? "" : " AND accounts.AccountId " + AccountId + " ") + Environment.NewLine +
                (ProjectId.Equals("") ? "" : " AND accounts.defprj = ?ProjectId ") + Environment.NewLine +
                (ManualId.Equals("") ? "" : " AND ManualId like CONCAT('%', ?ManualId, '%') ") + Environment.NewLine +
                noteStr + Environment.NewLine +
                (Outdateid != "" && Outdateid != "0" ? " AND outdateId = ?Outdateid " : " ") + Environment.NewLine + ItemName + Environment.NewLine +
                (PlaceId != "" ? " AND p.addressid = ?PlaceId " : " ") + Environment.NewLine +
                (orderstatus != 0 ? " AND orderstatus = '" + orderstatus.ToString() + "' " : (orderstatusid != "" ? " AND orderstatus IN (" + orderstatusid + ") " : "")) +
                Environment.NewLine +
                " GROUP BY orderid " + Environment.NewLine +
                " ORDER BY OrderDate DESC, OrderId DESC ;" + Environment.NewLine;
            }

            // Every parameter is bound whether or not its placeholder made it into the text. Only
            // the placeholders that are present take effect.
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?storeid", storeid);
            MySQLClass.Localcmd.Parameters.AddWithValue("?type", type);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ProjectId", ProjectId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ManualId", ManualId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?Outdateid", Outdateid);
            MySQLClass.Localcmd.Parameters.AddWithValue("?PlaceId", PlaceId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?itemId", itemId);
            foreach (MySqlParameter p in searchParams)
            {
                MySQLClass.Localcmd.Parameters.Add(p);
            }

            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // The data set holds a single result table, because the command text is a single
            // SELECT.
            return ds.Tables[0];
        }

        /// <summary>
        /// Appends a printable report into dt using marker rows, and returns the sum of the order
        /// values. For each order it writes a "3" header row, then one "1" row per detail line, and
        /// puts a "2" separator row before every order after the first. Only lines whose item type
        /// is not 'b_al' are included. When the Orders-SeeAll privilege is not "T", the inlined
        /// comparison is false and no rows come back.
        /// </summary>
        public static double AddOrdersDetailsToReport(String DateFrom, String DateTo,
            DataTable dt, String AccId = "0", String ManualId = "", String ItemName = "", bool isarchived = false, string OrderType = "")
        {
            string theTable = isarchived ? "archivedorders" : "orders";
            string theTabledet = isarchived ? "archivedordersdet" : "ordersdet";
            double totalBalance = 0;
            MySQLClass.Localcmd.CommandText =
                @"SELECT I.orderId,I.ManualId AS 'رقم يدوي', 
              (SELECT SUM(quantity*price) FROM " + theTabledet + @" WHERE theorderid = i.orderid) AS 'قيمة الفاتورة',
              IF(I.orderType = 'Buy','شراء',IF(I.orderType = 'Sell','بيع',IF(I.orderType = 'Machine','ماكينة',''))) AS 'نوع الفاتورة', 
               ac.AccountString AS 'اسم الحساب', DATE_FORMAT(I.orderDate,'%Y-%m-%d') AS 'تاريخ الفاتورة',IT.ItemString,IDet.Price,ABS(IDet.Quantity),
 getdate,(SELECT MAX(detid) FROM ordersdet WHERE theorderid = i.orderid),
 (SELECT COUNT(detid) FROM ordersdet WHERE theorderid = orderid AND STATUS LIKE 'G%')
 " +
                " FROM " + theTable + " AS i " +
                " JOIN accounts AS ac ON I.theAccountId=ac.AccountId " +
                " JOIN " + theTabledet + " AS IDet ON IDet.theorderId = I.orderId " +
                " JOIN items AS IT ON IDet.theItemId = IT.ItemId " +
                " WHERE Date(I.orderDate) >= Date(?DateFrom) " +
                " AND Date(I.orderDate) <= Date(?DateTo) " +
                " AND IFNULL(IT.ItemType,'') != 'b_al' " +
                (OrderType.Equals("") ? "" : " AND i.ordertype = ?OrderType ") +
                (AccId.Equals("0") || AccId.Equals("") ? "" : " AND ac.AccountId = ?AccId") +
                (ManualId.Equals("") ? "" : " AND I.ManualId like CONCAT('%', ?ManualId, '%') ") +
                (Global.HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") +
                (Global.HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") +
                " AND '" + Global.HelperVars.PrivilegesTable["Orders-SeeAll"].ToString()
                + "' = 'T' " +
                (ItemName.Equals("") ? "" : " AND i.orderId IN (SELECT i1.orderid FROM " + theTable + " AS I1 JOIN Accounts AS ac1 ON I1.theAccountId=ac1.AccountId JOIN " + theTabledet + " AS IDet1 ON IDet1.theorderId = I1.orderId JOIN items AS IT1 ON IDet1.theItemId = IT1.ItemId AND it1.ItemString LIKE CONCAT('%', ?ItemName, '%')) ") +
                " ORDER BY I.orderDate DESC, I.orderId DESC ;";

            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?DateFrom", DateFrom);
            MySQLClass.Localcmd.Parameters.AddWithValue("?DateTo", DateTo);
            MySQLClass.Localcmd.Parameters.AddWithValue("?OrderType", OrderType);
            MySQLClass.Localcmd.Parameters.AddWithValue("?AccId", AccId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ManualId", ManualId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ItemName", ItemName);
            // Rows arrive sorted by date and id, both descending, so the lines of one order are
            // contiguous. The change of ordid detects the start of the next order.
            MySqlDataReader reader = MySQLClass.Localcmd.ExecuteReader();
            String accountName, orderTypeStr, orderValue, maxDetId, readyCount, orderDate, getDate;
            String proname = "";
            double price = 0;
            double quantity = 0;
            long ordid = 0;
            long lastID = 0;
            while (reader.Read())
            {
                ordid = reader.GetInt64(0);

                accountName = reader.GetValue<string>(4);
                orderTypeStr = reader.GetValue<string>(3);
                orderValue = reader.GetValue<string>(2);
                maxDetId = reader.GetValue<string>(10);
                readyCount = reader.GetValue<string>(11);
                orderDate = reader.GetDateTime(5).ToString(Global.HelperVars.DateOnlyFormat);
                getDate = reader.GetDateTime(9).ToString(Global.HelperVars.DateOnlyFormat);
                proname = reader.GetValue<string>(6);
                price = reader.GetDouble(7);
                quantity = reader.GetDouble(8);

                // Example: rows for order 12 (two lines) then order 9 (one line) produce the row
                // sequence 3,1,1,2,3,1, and the return value is value(12)+value(9).
                if (ordid != lastID)
                {
                    if (lastID != 0)
                        dt.Rows.Add("", "", "", "", "", "2");
                    lastID = ordid;
                    dt.Rows.Add(accountName, orderTypeStr, orderValue, orderDate, getDate, "3", maxDetId, readyCount);
                    // The line total is quantity*price to three decimals, padded with three
                    // spaces. The quantity is already absolute because the query takes ABS.
                    dt.Rows.Add(proname, quantity,
                        price.ToString("0.000"), (quantity * price).ToString("0.000") + "   ", "", "1");

                    totalBalance += Double.Parse(orderValue);
                }
                else
                {
                    dt.Rows.Add(proname, quantity,
                        price.ToString("0.000"), (quantity * price).ToString("0.000") + "   ", "", "1");
                }
            }
            reader.Close();

            return totalBalance;

        }

        /// <summary>
        /// Appends an item summary to dt and returns the sum of its line totals. It starts with a
        /// "55" marker row, then adds one "1" row per item and price. Absolute quantities are
        /// summed per group, and the total is price times that sum. Orders with ManualId '***' and
        /// items of type 'b_al' are left out. Only the live tables are read.
        /// </summary>
        public static double AddOrdersDetails1ToReport(String DateFrom, String DateTo,
            DataTable dt, String AccId = "0", String ManualId = "", String ProjectId = "0", String ItemName = "", string OrderType = "")
        {
            double totalBalance = 0;
            MySQLClass.Localcmd.CommandText =
                @"SELECT IT.ItemString,IDet.Price,SUM(ABS(IDet.Quantity)) AS DET1,FORMAT(IDet.Price*SUM(ABS(IDet.Quantity)),3) AS DET " +
                " FROM orders AS I " +
                " JOIN accounts AS ac ON I.theAccountId=ac.AccountId " +
                " JOIN ordersdet AS IDet ON IDet.theorderId = I.orderId " +
                " JOIN items AS IT ON IDet.theItemId = IT.ItemId " +
                " WHERE I.ManualId != '***' AND " +
                (DateFrom != "" ? " I.orderDate >= ?DateFrom AND " : " ") +
                (DateTo != "" ? " I.orderDate <= ?DateTo AND " : " ") +
                " IFNULL(IT.ItemType,'') != 'b_al' " +
                (OrderType.Equals("") ? "" : " AND I.OrderType = ?OrderType ") +
                (AccId.Equals("0") ? "" : " AND ac.AccountId = ?AccId") +
                (ProjectId.Equals("0") ? "" : " AND i.theprojectId = ?ProjectId") +
                (ManualId.Equals("") ? "" : " AND I.ManualId like CONCAT('%', ?ManualId, '%') ") +
                (ItemName.Equals("") ? "" : " AND i.orderId IN (SELECT i1.orderid FROM orders AS I1 JOIN Accounts AS ac1 ON I1.theAccountId=ac1.AccountId JOIN ordersdet AS IDet1 ON IDet1.theorderId = I1.orderId JOIN items AS IT1 ON IDet1.theItemId = IT1.ItemId AND it1.ItemString LIKE CONCAT('%', ?ItemName, '%')) ") +
                (Global.HelperVars.PrivilegesTable["Orders-SeeBuy"].ToString() == "T" ? "" : " AND OrderType <> 'Buy' ") +
                (Global.HelperVars.PrivilegesTable["Orders-SeeSell"].ToString() == "T" ? "" : " AND OrderType <> 'Sell' ") +
                " AND '" + Global.HelperVars.PrivilegesTable["Orders-SeeAll"].ToString()
                + "' = 'T' " +
                " GROUP BY IT.ItemId,IDet.Price " +
                " ORDER BY IT.ItemString;";

            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?DateFrom", DateFrom);
            MySQLClass.Localcmd.Parameters.AddWithValue("?DateTo", DateTo);
            MySQLClass.Localcmd.Parameters.AddWithValue("?OrderType", OrderType);
            MySQLClass.Localcmd.Parameters.AddWithValue("?AccId", AccId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ProjectId", ProjectId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ManualId", ManualId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?ItemName", ItemName);
            MySqlDataReader reader = MySQLClass.Localcmd.ExecuteReader();
            String proname = "";
            double price = 0, balance = 0, quantity = 0;

            // The marker row is added before any data, so it appears even when no items match.
            dt.Rows.Add("", "", "", "", "", "55");

            while (reader.Read())
            {
                proname = reader.GetValue<string>(0);
                price = reader.GetDouble(1);
                quantity = reader.GetDouble(2);
                balance = reader.GetDouble(3);
                dt.Rows.Add(proname,
                    quantity, price.ToString("0.000"), balance.ToString() + "   ", "", "1");
                totalBalance += balance;
            }
            reader.Close();

            return totalBalance;

        }
        #endregion

        #region Static Functions
        /// <summary>
        /// Builds a new order from an invoice's header and lines. CopyDet keeps the invoice id as
        /// OrderId and is passed on to each line conversion. Fields the invoice does not supply
        /// (currency, status, outdate, users) keep the constructor defaults, so theUserId becomes
        /// the current user.
        /// </summary>
        public static Orders orderFromInvoice(Invoices invoice, bool CopyDet = false)
        {
            Orders order = new Orders();
            if (CopyDet)
                order.OrderId = invoice.InvoiceId;
            order.OrderDate = invoice.InvoiceDate;
            order.OrderNote = invoice.InvoiceNote;
            order.theAccountId = invoice.theAccountId;
            order.orderType = invoice.invoiceType;
            order.GetDate = invoice.GetDate;
            order.ManualId = invoice.ManualId;
            order.ImagesCount = invoice.ImagesCount;

            foreach (InvoicesDet id in invoice.InvoiceDetailList)
            {
                order.OrderDetailList.Add(OrdersDet.orderDetFromInvoiceDet(id, CopyDet));
            }

            return order;
        }

        /// <summary>
        /// Copies every stored header field and converts each line through
        /// OrdersDet.orderDetFromOrderDet. Without CopyDet, OrderId stays 0, so a later insert
        /// assigns a fresh id. archived and the Dump fields are not copied.
        /// </summary>
        public static Orders orderFromorder(Orders fromorder, bool CopyDet = false)
        {
            Orders order = new Orders();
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

            foreach (OrdersDet od in fromorder.OrderDetailList)
            {
                order.OrderDetailList.Add(OrdersDet.orderDetFromOrderDet(od, CopyDet));
            }

            return order;
        }

        /// <summary>
        /// Sums the Quantity of one item across OrdersDet, excluding the order given by orderid.
        /// The result is returned as an absolute value formatted to two decimals. AllBuySell 1
        /// keeps positive quantities, 2 keeps negative ones, and anything else keeps all. Example:
        /// +10 and -4 in other orders give "6.00" for mode 0 and "4.00" for mode 2. On a
        /// MySqlException the result is "".
        /// </summary>
        public static String OrderQuantity(String myItemId,int AllBuySell = 0, long orderid = 0)
        {
            String q = "";
            MySqlDataReader reader = null;
            String tempCOndition = "";
            if (AllBuySell == 1)
            {
                tempCOndition = " AND quantity > 0 ";
            }
            else if (AllBuySell == 2)
            {
                tempCOndition = " AND quantity < 0 ";
            }
            // With the default orderid 0 the exclusion removes only a row whose theOrderId is 0.
            tempCOndition = tempCOndition + " AND theOrderId <> " + orderid.ToString();
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT FORMAT(abs(IFNULL(SUM(Quantity),0)),2) FROM OrdersDet WHERE theitemid = ?itemId " +
                    tempCOndition + ";";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?itemId", myItemId);

                reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.Read())
                {
                    q = reader.GetValue<string>(0);
                }
            }
            catch (MySqlException ex)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return q;
        }

        /// <summary>
        /// Returns six strings for an item: [0] the item id echoed back, [1] empty, [2] the invoice
        /// detail total, [3] positive order quantities, [4] the absolute negative order quantities,
        /// and [5] the latest order date among positive rows. The order figures exclude orderid.
        /// The result is null when no row is read or an exception is thrown before the array is
        /// created.
        /// </summary>
        public static String[] OrderQuantitys(String myItemId, long orderid = 0)
        {
            String[] q = null;
            MySqlDataReader reader = null;
            String tempCOndition = "";
            tempCOndition = tempCOndition + " AND theOrderId <> " + orderid.ToString();
            try
            {
                // The three derived tables each return exactly one row, so the comma join yields a
                // single row. IFNULL turns an empty sum into 0.
                MySQLClass.Localcmd.CommandText = "SELECT ?itemId,FORMAT(inv,2) AS 'ك. فواتير',FORMAT(oBuy,2) AS 'ط شراء',FORMAT(abs(oSell),2) AS 'ط بيع',oBuyDate FROM (" + Environment.NewLine +
                    " (SELECT IFNULL(SUM(Quantity), 0) AS inv FROM invoicesdet " + Environment.NewLine +
                    " WHERE theitemid = ?itemId ) AS inv1 " + Environment.NewLine +
                    " , " + Environment.NewLine +
                    " (SELECT IFNULL(SUM(Quantity), 0) AS oBuy,MAX(orderdate) AS oBuyDate FROM ordersdet JOIN orders ON orderid = theorderid " + Environment.NewLine +
                    " WHERE theitemid = ?itemId " + tempCOndition + " AND Quantity > 0) AS oBuy1 " + Environment.NewLine +
                    " , " + Environment.NewLine +
                    " (SELECT IFNULL(SUM(Quantity), 0) AS oSell FROM ordersdet " + Environment.NewLine +
                    " WHERE theitemid = ?itemId " + tempCOndition + " AND Quantity < 0) AS oSell1 " + Environment.NewLine +
                    " ); " + Environment.NewLine;
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?itemId", myItemId);

                reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.Read())
                {
                    q = new string[6];
                    q[0] = reader.GetValue<string>(0);
                    q[1] = "";
                    q[2] = reader.GetValue<string>(1);
                    q[3] = reader.GetValue<string>(2);
                    q[4] = reader.GetValue<string>(3);
                    q[5] = reader.GetDateTime(4).ToString(Global.HelperVars.DateOnlyFormat);
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return q;
        }

        /// <summary>
        /// Instance method that ignores the instance and asks whether any order uses the given
        /// account. It returns false when none does or on a MySqlException.
        /// </summary>
        public bool CheckExist(String AccountID)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM orders WHERE theAccountId = ?AccountID)";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?AccountID", AccountID);

                MySqlDataReader reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    int val = reader.GetInt32(0);
                    reader.Close();

                    if (val == 1)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// retrieve all orders; 
        /// </summary>
        public static object[] ExportOrders(string OrderType,String orderid)
        {
            object[] arr = new object[2];
            string values = "";
            string ids = "";
            // Each '*' in OrderNote is replaced by the literal "$$*&" before export.
            MySQLClass.Localcmd.CommandText = "Select OrderId,theAccountId,REPLACE(OrderNote,'*','$$*&'),DATE_FORMAT(OrderDate, '%Y-%m-%d %H:%i:%s'),DATE_FORMAT(GetDate, '%Y-%m-%d %H:%i:%s'),OrderType,ManualId,theUserId,ImagesCount " + Environment.NewLine +
                " FROM orders AS o LEFT JOIN invoicesdata AS am ON am.theinvoiceid = o.orderid " + Environment.NewLine +
                " AND am.itype = 'AndOrder' " + Environment.NewLine +
                " Where IFNULL(am.theinvoiceid,0) = 0 AND ISNULL(am.itype) " + Environment.NewLine +
                (orderid.Trim().Equals("") ? "" : " AND o.orderid = ?orderid ")+ Environment.NewLine+
                " ORDER BY o.orderid DESC;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?orderid", orderid);
            MySqlDataReader reader1 = MySQLClass.Localcmd.ExecuteReader();
            while (reader1.Read())
            {
                ids = ids + reader1.GetValue<String>(0) + ",";
                values = values + reader1.GetValue<String>(0) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(1) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(2) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(3) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(4) + Global.HelperVars.SEP.ToString();
                // The order type is exported with an "O" prefix, e.g. "Sell" becomes "OSell".
                values = values + "O" + reader1.GetValue<string>(5) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(6) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(7) + Global.HelperVars.SEP.ToString();
                values = values + reader1.GetValue<String>(8) + Global.HelperVars.SEP.ToString();
            }
            if (!ids.Equals(""))
            {
                ids = ids.Substring(0, ids.Length - 1);
            }
            arr[0] = ids;
            arr[1] = values;
            reader1.Close();
            return arr;
        }

        /// <summary>
        /// Counts orders per day from the given date onward, newest first. Column names are
        /// localized, and the sort names the localized date alias.
        /// </summary>
        public static DataTable NumberOrdersDt(string date)
        {
            MySQLClass.Localcmd.CommandText = " SELECT DATE_FORMAT(orderdate,'%Y-%m-%d') AS '" + Global.Functions.getLangStr("Date", "")
                 + "',COUNT(orderid) AS '" + Global.Functions.getLangStr("OrdersCount", "")
                 + "' " + Environment.NewLine +
                " FROM orders WHERE DATE(orderdate) >= DATE(?date)  " + Environment.NewLine +
                " GROUP BY DATE(orderdate) " + Environment.NewLine +
                " ORDER BY " + Global.Functions.getLangStr("Date", "") + " DESC;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?date", date);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Per account and item, sums the absolute quantity (rounded to one decimal) of Sell
        /// orders, or of Buy orders when buy is true, in the given month. The year is always the
        /// current year from DateTime.Now.
        /// </summary>
        public static DataTable Orders7Item(string month, bool buy = false)
        {
            MySQLClass.Localcmd.CommandText = " SELECT acc.accountstring AS 'اسم الحساب',i.itemstring AS 'اسم الصنف',ROUND(ABS(SUM(odet.quantity)),1) AS 'الكمية' " + Environment.NewLine +
                " FROM orders AS o JOIN ordersdet AS odet ON o.orderid = odet.theorderid " + Environment.NewLine +
                " JOIN accounts AS acc ON acc.accountid = o.theaccountid " + Environment.NewLine +
                " JOIN items AS i ON i.itemid = odet.theitemid " + Environment.NewLine +
                 String.Format(" WHERE MONTH(o.orderdate) = ?month AND YEAR(o.orderdate) = '{0}' ", DateTime.Now.Year) + Environment.NewLine +
                 (buy ? " AND o.ordertype = 'Buy' " : " AND o.ordertype = 'Sell' ") + Environment.NewLine +
                " GROUP BY acc.accountid,odet.theitemid " + Environment.NewLine +
                " ORDER BY o.orderdate ASC,odet.theitemid ASC;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?month", month);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// The query is written against invoicesdet/theinvoiceid and then has every occurrence of
        /// "invoice" replaced by type. Example: type "order" turns them into ordersdet/theorderid.
        /// id is a comma list placed into IN (...). With color=false, items whose type starts with
        /// a_Shoes or a_storePicture are excluded, and the first column is aliased '#'.
        /// </summary>
        public static DataTable OrderColorShoes(string type, string id, bool color = true)
        {
            if (color)
            {
                MySQLClass.Localcmd.CommandText = " SELECT idet.theorderid AS 'orderid',acc.accountstring AS 'الحساب','اسم الحساب' as 'langAccName',DATE_FORMAT(GetDate,'%Y-%m-%d') AS 'GetDate',DATE_FORMAT(OrderDate,'%Y-%m-%d') AS 'OrderDate','' AS '#',CONCAT(i.itemstring,' [',itq.itemunit,']') AS 'الصنف',idet.color AS 'اللون', IFNULL(ABS(ROUND(SUM(idet.spcol9),1)),'') AS 'الكمية',ROUND(idet.col6,1) AS 'السعر',ROUND(SUM(idet.spcol9) *idet.col6 ,1) as 'المجموع' " + Environment.NewLine +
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
                MySQLClass.Localcmd.CommandText = " SELECT idet.theorderid AS '#',acc.accountstring AS 'الحساب','اسم الحساب' as 'langAccName',DATE_FORMAT(GetDate,'%Y-%m-%d') AS 'GetDate',DATE_FORMAT(OrderDate,'%Y-%m-%d') AS 'OrderDate','' AS '#',CONCAT(i.itemstring,' [',itq.itemunit,']') AS 'الصنف',idet.color AS 'اللون', IFNULL(ABS(ROUND(SUM(idet.spcol9),1)),'') AS 'الكمية',ROUND(idet.col6,1) AS 'السعر',ROUND(SUM(idet.spcol9) *idet.col6 ,1) as 'المجموع' " + Environment.NewLine +
                    " FROM items AS i JOIN invoicesdet AS idet ON I.itemid = idet.theitemid " + Environment.NewLine +
                    " JOIN itemunitequivalent AS itq ON itq.id = idet.spcol8 " + Environment.NewLine +
                    " JOIN orders AS o ON o.orderid = idet.theorderid " + Environment.NewLine +
                    " JOIN accounts AS acc ON acc.accountid = o.theaccountid " + Environment.NewLine +
                    " WHERE idet.theinvoiceid IN (" + id + ") AND (i.itemtype NOT LIKE 'a_Shoes%' AND i.itemtype NOT LIKE 'a_storePicture%') " + Environment.NewLine +
                    " GROUP BY idet.theorderid,idet.theitemid,spcol8,idet.color,idet.price " + Environment.NewLine +
                    " ORDER BY idet.theorderid,idet.theitemid,idet.spcol8,idet.price;";
            }
            // The replacement covers the whole text. The orders join is unaffected because its
            // table name does not contain "invoice".
            MySQLClass.Localcmd.CommandText = MySQLClass.Localcmd.CommandText.Replace("invoice", type);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Same as NumberOrdersDt, but grouped by month and year and labelled as year-month.
        /// </summary>
        public static DataTable NumberOrdersDtBy3Month(string date)
        {
            MySQLClass.Localcmd.CommandText = " SELECT DATE_FORMAT(orderdate,'%Y-%m') AS '" + Global.Functions.getLangStr("Date", "")
                 + "',COUNT(orderid) AS '" + Global.Functions.getLangStr("OrdersCount", "")
                 + "' " + Environment.NewLine +
                " FROM orders WHERE DATE(orderdate) >= DATE(?date)  " + Environment.NewLine +
                " GROUP BY MONTH(orderdate),YEAR(orderdate) " + Environment.NewLine +
                " ORDER BY " + Global.Functions.getLangStr("Date", "") + " DESC;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?date", date);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Returns the count of orders on or after the date as a string. It returns "0" when
        /// nothing is read or the query fails.
        /// </summary>
        public static string NumberOrdersAfterDate(string date)
        {
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT COUNT(orderid) FROM orders WHERE DATE(orderdate) >= DATE(?date)";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("?date", date);
                reader = MySQLClass.Localcmd.ExecuteReader();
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
                if (reader != null)
                    reader.Close();
            }
            return "0";
        }

        /// <summary>
        /// Retreive the max Manual Id number in ordres Buy and Sell consignment.
        /// </summary>
        /// <returns>order's ManualId if succeed, 0 if not succeed</returns>
        public static Int32 MaxConsignmentManualNumber()
        {
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT IFNULL(CAST(MAX(orders.manualid) AS SIGNED),0) " +
                    "FROM orders WHERE orders.ordertype = 'CBuy' OR orders.ordertype = 'CSell';";
                reader = MySQLClass.Localcmd.ExecuteReader();

                if (reader.Read())
                {
                    int res = reader.GetInt32(0);
                    reader.Close();
                    return res;
                }
            }
            catch (MySqlException ex)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// Retreive the max Manual Id number in ordres in Buy consignment.
        /// </summary>
        /// <returns>order's ManualId if succeed, 0 if not succeed</returns>
        public static Int32 MaxBuyConsignmentManualNumber()
        {
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT IFNULL(CAST(MAX(orders.manualid) AS SIGNED),0) " +
                    "FROM orders WHERE orders.ordertype = 'CBuy';";
                reader = MySQLClass.Localcmd.ExecuteReader();

                if (reader.Read())
                {
                    int res = reader.GetInt32(0);
                    reader.Close();
                    return res;
                }
            }
            catch (MySqlException ex)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// Retrieve the max Manual Id number in orders Sell consignment.
        /// </summary>
        /// <returns>order's ManualId if succeed, 0 if not succeed</returns>
        public static Int32 MaxSellConsignmentManualNumber()
        {
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT IFNULL(CAST(MAX(orders.manualid) AS SIGNED),0) " +
                    "FROM orders WHERE orders.ordertype = 'CSell';";
                reader = MySQLClass.Localcmd.ExecuteReader();

                if (reader.Read())
                {
                    int res = reader.GetInt32(0);
                    reader.Close();
                    return res;
                }
            }
            catch (MySqlException ex)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return 0;
        }

        /// <summary>
        /// Lists orders that have no ordercarlocation row yet. The weight is
        /// ABS(SUM(quantity*col1*prop1)) over the order's lines, to two decimals. Orders whose
        /// status id has no orderstatus row are dropped by the inner join, while a missing address
        /// just shows as ''. Blank filters, and "0" for status and AddId, are skipped.
        /// </summary>
        public static DataTable OrderByAddress(string AccId, string status, string AddId)
        {
            MySQLClass.Localcmd.CommandText = " SELECT o.orderid AS 'رقم الطلبية',acc.accountstring AS 'اسم الزبون',os.StatusStr AS 'الحالة', " + Environment.NewLine +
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
                " WHERE 1 = 1 AND ISNULL(ocl.orderid) " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(AccId) ? "" : " AND acc.accountid = ?AccId ") + Environment.NewLine +
                 (string.IsNullOrWhiteSpace(status) || status == "0" ? "" : " AND os.id = ?status ") + Environment.NewLine +
                  (string.IsNullOrWhiteSpace(AddId) || AddId == "0" ? "" : " AND p.addressid = ?AddId ") + Environment.NewLine +
                " GROUP BY o.orderid  " + Environment.NewLine +
                " ORDER BY p.addressstring DESC,acc.accountstring ";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?AccId", AccId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?status", status);
            MySQLClass.Localcmd.Parameters.AddWithValue("?AddId", AddId);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Counterpart of the three-argument overload for orders already placed in
        /// ordercarlocation, and it also returns that row's id as CarDelId. ResId and date narrow
        /// the result to one car location and one day.
        /// </summary>
        public static DataTable OrderByAddress(string AccId, string status, string AddId,string ResId, string date)
        {
            MySQLClass.Localcmd.CommandText = " SELECT o.orderid AS 'رقم الطلبية',acc.accountstring AS 'اسم الزبون',os.StatusStr AS 'الحالة', " + Environment.NewLine +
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
                " WHERE 1 = 1 AND ocl.orderid IS NOT NULL " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(ResId) ? "" : " AND ocl.resid = ?ResId ") + Environment.NewLine +
                (string.IsNullOrWhiteSpace(date) || date == "" ? "" : " AND DATE(ocl.DayDate) = DATE(?date) ") + Environment.NewLine +
                (string.IsNullOrWhiteSpace(AccId) ? "" : " AND acc.accountid = ?AccId ") + Environment.NewLine +
                 (string.IsNullOrWhiteSpace(status) || status == "0" ? "" : " AND os.id = ?status ") + Environment.NewLine +
                  (string.IsNullOrWhiteSpace(AddId) || AddId == "0" ? "" : " AND p.addressid = ?AddId ") + Environment.NewLine +
                " GROUP BY o.orderid  " + Environment.NewLine +
                " ORDER BY p.addressstring DESC,acc.accountstring ";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("?ResId", ResId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?date", date);
            MySQLClass.Localcmd.Parameters.AddWithValue("?AccId", AccId);
            MySQLClass.Localcmd.Parameters.AddWithValue("?status", status);
            MySQLClass.Localcmd.Parameters.AddWithValue("?AddId", AddId);
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Like retreiveOrder, but returns every matching row with its details, and never falls
        /// back to the archive. With logid &gt; 0 the rows come from the log table, and each row's
        /// logid is kept in Dumplogid to load the matching details. The result is empty when
        /// nothing matches.
        /// </summary>
        public static List<Orders> ListOrders(long ID, bool first = true, long logid = 0, MySqlCommand cmd1 = null)
        {
            List<Orders> order = new List<Orders>();
            MySqlDataReader reader;
            string theTable = "orders";
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            bool isLog = false;
            if (logid > 0)
            {
                isLog = true;
                theTable += "log";
            }

            if (first)
            {
                cmd1.CommandText = $"SELECT * FROM {theTable} WHERE OrderId = ?ID {(logid > 0 ? " AND logid = ?LogId " : " ")} ;";
            }
            else
            {
                cmd1.CommandText = "SELECT * FROM archivedorders WHERE OrderId = ?ID;";
            }
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            if (logid > 0)
            {
                cmd1.Parameters.Add(new MySqlParameter("?LogId", logid));
            }


            reader = cmd1.ExecuteReader();
            while (reader.Read())
            {
                Orders _Orders = new Orders();
                _Orders.OrderId = reader.GetInt64(reader.GetOrdinal("OrderId"));
                // Only the log table has a logid column. For live or archived rows Dumplogid stays
                // 0, which later selects the non-log details.
                if (isLog)
                {
                    _Orders.Dumplogid = reader.GetInt64(reader.GetOrdinal("logid"));
                }
                _Orders.OrderDate = reader.GetDateTime(reader.GetOrdinal("OrderDate"));
                _Orders.OrderNote = reader["OrderNote"] as String;
                _Orders.orderType = reader["orderType"] as String;
                _Orders.theAccountId = reader["theAccountId"] as String;
                _Orders.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                _Orders.CurrId = reader.GetInt32(reader.GetOrdinal("CurrId"));
                _Orders.CurrVal = reader.GetDouble(reader.GetOrdinal("CurrVal"));
                _Orders.ManualId = reader["ManualId"] as String;
                _Orders.theUserId = reader["theUserId"] as String;
                _Orders.orderstatus = reader.GetInt64(reader.GetOrdinal("orderstatus"));
                _Orders.outdateId = reader.GetInt32(reader.GetOrdinal("outdateId"));
                _Orders.NoteInVis = reader.IsDBNull(reader.GetOrdinal("NoteInVis")) ? "" : reader.GetValue<string>(reader.GetOrdinal("NoteInVis"));
                _Orders.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));

                order.Add(_Orders);
            }

            reader.Close();
            // Details are fetched only after the reader is closed, because each lookup reuses cmd1
            // and cannot run while the reader is open.
            foreach (Orders o in order)
            {
                o.OrderDetailList = o.retreiveOrderDetList(o.Dumplogid, cmd1);
            }

            return order;
        }
        #endregion
    }
}
