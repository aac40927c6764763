/*
 * Records serial numbers of items on orders in OrderItemSerial and works out which serials can
 * still be sold or returned. Insert, Update and Delete each write one row. Most static readers
 * turn rows into objects through FillItemserialValues, which reads the first eight columns by
 * position, so any SELECT passed to it must start with the table's columns in schema order.
 * AvailableItemSerialDictionary adds each serial's own quantity to the quantities of rows whose
 * RefId points at it, to find what remains, and GetAvailableQuantityFromSerial picks one serial
 * from that list. Most methods take an optional MySqlCommand, fall back to the shared
 * MySQLClass.cmd1, and reset its text and parameters on each call.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Jalmetro2024;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static GARDETIA.Global.HelperVars;
using GARDETIA.Jalmetro2024.Global24;
namespace GARDETIA.Classes
{

    [Serializable]
    public class OrderItemSerial
    {
        /// <summary>
        /// Column order matters twice: Insert supplies VALUES by position, and FillItemserialValues
        /// reads columns 0 to 7 in this order.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS OrderItemSerial(" +
                    "SerialId BIGINT AUTO_INCREMENT,SerialString VARCHAR(300),OrderId BIGINT DEFAULT 0,DetId INT DEFAULT 0," +
                    "ItemId VARCHAR(100),Quantity DECIMAL(30,6),OrderType VARCHAR(10),EndDate DATE,PRIMARY KEY(SerialId)) " +
                "ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        public long SerialId { get; set; }
        public string? SerialString { get; set; } = "";
        public long OrderId { get; set; } = 0;
        public int DetId { get; set; } = 0;
        public string? ItemId { get; set; } = "";
        public double Quantity { get; set; } = 0;
        public string? OrderType { get; set; } = "";
        /// <summary>
        /// Has no initializer, so unless it is set it stays DateTime.MinValue, and that date is
        /// what Insert writes.
        /// </summary>
        public DateTime EndDate { get; set; }
        public OrderItemSerial()
        {
            ItemId = "";
            SerialString = "";
            OrderType = "";
        }

        public async Task<bool> Insert(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            try
            {
                // The batch runs START TRANSACTION, the INSERT and COMMIT, then reads
                // LAST_INSERT_ID(). The SELECT gives the only result set, so ExecuteScalarAsync
                // returns the new row's id.
                cmd1.CommandText = "START TRANSACTION;";
                // VALUES is positional: null goes to SerialId so the auto-increment assigns it,
                // and the other seven values follow the table order. Quantity uses the invariant
                // culture, so 2.5 is written as '2.5' whatever the current culture.
                cmd1.CommandText += "INSERT INTO OrderItemSerial VALUES (null,@SerialString," + OrderId.ToString() + "," +
                    DetId.ToString() + ",@ItemId,'" + Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) + "',@OrderType" +
                        ",'" + EndDate.ToString(Global.HelperVars.DateOnlyFormat) + "');";
                cmd1.CommandText += "COMMIT;";
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                cmd1.Parameters.Clear();
                // SerialString is trimmed before storing. A null SerialString throws a
                // NullReferenceException, which the MySqlException catch does not handle, so it
                // reaches the caller.
                cmd1.Parameters.AddWithValue("@SerialString", SerialString.Trim());
                cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                cmd1.Parameters.AddWithValue("@OrderType", OrderType ?? "");
                // SerialId is assigned only on success. A MySqlException leaves it unchanged and
                // yields false.
                SerialId = Convert.ToInt64(await cmd1.ExecuteScalarAsync());
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        public async Task<bool> Update(MySqlCommand? cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            try
            {
                // All columns are rewritten, matched by SerialId. The numbers and the date are
                // spliced into the text, while the three strings go in as parameters.
                cmd1.CommandText = "UPDATE OrderItemSerial SET " +
                   " SerialString = @SerialString, " +
                   " OrderId = '" + OrderId.ToString() + "'," +
                   " DetId = '" + DetId.ToString() + "'," +
                   " ItemId = @ItemId," +
                   " Quantity = '" + Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'," +
                   " OrderType = @OrderType," +
                   " EndDate = '" + EndDate.ToString(Global.HelperVars.DateOnlyFormat) +
                   "'  WHERE SerialId = '" + SerialId.ToString() + "' ";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@SerialString", SerialString.Trim());
                cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                cmd1.Parameters.AddWithValue("@OrderType", OrderType ?? "");
                await cmd1.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        public async Task<bool> Delete(MySqlCommand? cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            try
            {
                // A SerialId of 0 means the object was never stored, so the call reports success
                // without touching the database.
                if (SerialId == 0) return true;
                cmd1.CommandText = "DELETE FROM OrderItemSerial WHERE SerialId = '" + SerialId.ToString() + "' ;";
                await cmd1.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Reads columns 0 to 7 in schema order with a post-incremented index, so for a row from
        /// SELECT * the index runs 0 through 7. Columns after the eighth, such as totqnt, are
        /// ignored. SerialString is trimmed here, matching the trimming done on write.
        /// </summary>
        private static OrderItemSerial FillItemserialValues(MySqlDataReader Reader)
        {
            OrderItemSerial psd = new OrderItemSerial();
            int i = 0;
            psd.SerialId = Reader.GetInt64(i++);
            psd.SerialString = Reader.GetValue<string>(i++).Trim();
            psd.OrderId = Reader.GetInt64(i++);
            psd.DetId = Reader.GetInt32(i++);
            psd.ItemId = Reader.GetValue<string>(i++);
            psd.Quantity = Reader.GetValue<double>(i++);
            psd.OrderType = Reader.GetValue<string>(i++);
            psd.EndDate = Reader.GetDateTime(i++);
            return psd;
        }
        /// <summary>
        /// Returns the serials stored for one order line and item. OrderId is spliced into the SQL,
        /// while DetId and ItemId are parameters. A read error ends the loop, and the rows read so
        /// far are returned.
        /// </summary>
        public static List<OrderItemSerial> GetListSerialInvDetItemId(long OrderId, string DetID, string itemId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            cmd1.CommandText = "SELECT * FROM OrderItemSerial WHERE OrderId = '" + OrderId.ToString() + "' AND DetId = @DetId AND ItemId = @ItemId ;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@DetId", DetID ?? "");
            cmd1.Parameters.AddWithValue("@ItemId", itemId ?? "");
            MySqlDataReader Reader = cmd1.ExecuteReader();
            List<OrderItemSerial> warehousedetserial_list = new List<OrderItemSerial>();
            try
            {
                while (Reader.Read())
                {
                    OrderItemSerial psd = null;
                    psd = FillItemserialValues(Reader);
                    warehousedetserial_list.Add(psd);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Reader.Close();
            }
            return warehousedetserial_list;
        }
        /// <summary>
        /// Selects all columns, as FillItemserialValues reads eight by position.
        /// </summary>
        public static List<OrderItemSerial> GetItemserialAsListStringDate(long OrderId, string DetID, string itemId, MySqlCommand cmd1 = null)
        {
            // Runs the same query and mapping as GetListSerialInvDetItemId.
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            List<OrderItemSerial> warehousedetserial_list = new List<OrderItemSerial>();
            cmd1.CommandText = "SELECT * FROM " +
            " OrderItemSerial WHERE OrderId = '" + OrderId.ToString() + "' AND DetId = @DetId AND ItemId = @ItemId ;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@DetId", DetID ?? "");
            cmd1.Parameters.AddWithValue("@ItemId", itemId ?? "");
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    OrderItemSerial psd = null;
                    psd = FillItemserialValues(Reader);
                    warehousedetserial_list.Add(psd);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Reader.Close();
            }
            return warehousedetserial_list;
        }
        /// <summary>
        /// Returns the distinct serial strings for the order, line and item whose RefId is not '0'.
        /// The Contains check keeps the first occurrence in reader order, so repeated strings
        /// across rows collapse into one entry.
        /// </summary>
        public static List<string> ListSoldSerials(string OrderId, string ItemId, string Detid = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            List<string> warehousedetserial_list = new List<string>();
            cmd1.CommandText =
             " SELECT SerialString " +
             " FROM OrderItemSerial " +
             " WHERE LOrderId = @OrderId " +
             " AND LDetId = @DetId " +
             " AND ItemId = @ItemId " +
             " AND RefId != '0';";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@OrderId", OrderId ?? "");
            cmd1.Parameters.AddWithValue("@DetId", Detid ?? "");
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                string serial = "";
                while (Reader.Read())
                {
                    serial = Reader.GetValue<string>(0);
                    if (!warehousedetserial_list.Contains(serial))
                    {
                        warehousedetserial_list.Add(serial);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reader is assigned before the try, so here the check only guards the Close call.
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return warehousedetserial_list;
        }
        /// <summary>
        /// Builds the available list for the item, passing InvoiceId as the order to exclude. It
        /// then returns the first entry whose trimmed SerialString equals the trimmed SerialId
        /// argument, or null when none matches.
        /// </summary>
        public static OrderItemSerial GetAvailableQuantityFromSerial(string ItemId, string SerialId, OpType opType, string ColorString = "", string InvoiceId = "0", MySqlCommand cmd = null)
        {
            return AvailableItemSerialDictionary(InvoiceId.ToString(), ItemId, opType, ColorString, cmd).Find(s => s.SerialString.Trim() == SerialId.Trim());
        }
        /// <summary>
        /// Both queries add a base row's quantity to the summed quantities of rows pointing at it
        /// through RefId, leaving out rows of OrderId so that order does not count against itself.
        /// </summary>
        public static List<OrderItemSerial> AvailableItemSerialDictionary(string OrderId, string ItemId, OpType type, string ColorStr = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            List<OrderItemSerial> warehousedetserial_list = new List<OrderItemSerial>();
            // Parameters are bound before the branch, so for other types the early return leaves
            // them set on the shared command without running anything.
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@OrderId", OrderId ?? "");
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            if (type == OpType.Sell)
            {
                // Sell: the base rows are the item's Buy or ReturnSell rows, each joined to every
                // row from another order whose refid is its serialid. IFNULL turns no match into
                // 0, so an untouched serial keeps its own quantity. For example, a Buy row of 5
                // with linked rows of -2 and -3 totals 0 and is dropped by HAVING, while with only
                // -2 linked it totals 3 and is kept.
                cmd1.CommandText = @"
                    SELECT itb.*,itb.`Quantity` + SUM(IFNULL(its.`Quantity`, 0)) AS 'totqnt'
                    FROM OrderItemSerial AS itb LEFT JOIN OrderItemSerial AS its ON
                    itb.serialid = its.refid AND its.OrderId != @OrderId
                    WHERE (itb.OrderType = 'Buy' OR itb.OrderType = 'ReturnSell') AND itb.ItemId = @ItemId 

                    GROUP BY itb.`SerialId`
                    HAVING totqnt != 0;";
            }
            else
            if (type == OpType.ReturnSell)
            {
                // ReturnSell: the base rows are Sell rows. AND binds tighter than OR, so the WHERE
                // reads as (a Sell row of this item) or (the joined row is a ReturnSell of this
                // item with LOrderId equal to @OrderId). Rows are grouped per base SerialId and
                // kept only when the summed quantity is not zero.
                cmd1.CommandText = @"
                    SELECT its.*,its.`Quantity` + SUM(IFNULL(itb.`Quantity`, 0)) AS 'totqnt'
                    FROM OrderItemSerial AS its LEFT JOIN OrderItemSerial AS itb ON
                    its.serialid = itb.refid AND itb.OrderId != @OrderId

                    WHERE (its.OrderType = 'Sell') AND its.ItemId = @ItemId 
                     OR ((itb.OrderType = 'ReturnSell') AND itb.LOrderId = @OrderId AND itb.ItemId = @ItemId) 
                    GROUP BY its.`SerialId`
                    HAVING totqnt != 0;";
            }
            else
            {
                // When type is neither Sell nor ReturnSell, no serials are listed.
                return warehousedetserial_list;
            }
            // Each result row starts with the table's eight columns, so FillItemserialValues maps
            // it and skips totqnt. The returned Quantity is the base row's own value, not the
            // total.
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    OrderItemSerial psd = null;
                    psd = FillItemserialValues(Reader);
                    warehousedetserial_list.Add(psd);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            return warehousedetserial_list;
        }
        /// <summary>
        /// Returns every serial row stored under the order, or an empty list when there are none.
        /// </summary>
        public static List<OrderItemSerial> GetItemSerialByOrderId(string OrderId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            List<OrderItemSerial> warehousedetserial_list = new List<OrderItemSerial>();
            cmd1.CommandText = "SELECT * FROM OrderItemSerial WHERE OrderId = @OrderId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@OrderId", OrderId ?? "");
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    OrderItemSerial psd = null;
                    psd = FillItemserialValues(Reader);
                    warehousedetserial_list.Add(psd);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Reader.Close();
            }
            return warehousedetserial_list;
        }
        /// <summary>
        /// Reports whether a row with this item, serial string and order type exists outside the
        /// given order and outside the given line, among rows whose LOrderId and LDetId are '0'.
        /// Empty defaults for OrderId and OrderdetId are compared with != as given.
        /// </summary>
        public static bool CheckIFExist(string ItemId, string SerialString, string OrderType, string OrderId = "", string OrderdetId = "", MySqlCommand cmd = null)
        {
            if (cmd == null) cmd = MySQLClass.cmd1;
            MySqlDataReader Reader = null;
            cmd.CommandText = "SELECT EXISTS (SELECT 1 FROM OrderItemSerial AS its WHERE " +
                "its.itemid = @ItemId AND its.serialstring = @SerialString AND its.OrderType = @OrderType " +
                "AND its.OrderId != @OrderId AND its.detid != @DetId AND LOrderId = '0' AND LDetId = '0') AS res";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            // Unlike the other parameters, SerialString has no null fallback, and this line runs
            // before the try, so a null value throws to the caller.
            cmd.Parameters.AddWithValue("@SerialString", SerialString.Trim());
            cmd.Parameters.AddWithValue("@OrderType", OrderType ?? "");
            cmd.Parameters.AddWithValue("@OrderId", OrderId ?? "");
            cmd.Parameters.AddWithValue("@DetId", OrderdetId ?? "");
            bool res = false;
            try
            {
                Reader = cmd.ExecuteReader();
                if (Reader.Read())
                {
                    // SELECT EXISTS yields 0 or 1, read as a boolean. Any exception leaves res
                    // false, so a failed query reads the same as not found.
                    res = Reader.GetBoolean(0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return res;
        }
        /// <summary>
        /// Finds one Buy or ReturnSell row with this serial string whose LOrderId is 0, or equal to
        /// LOrderIdd when that is positive. It returns null if there is none. With several matches,
        /// LIMIT 1 takes whichever the server returns first, since there is no ORDER BY.
        /// </summary>
        public static OrderItemSerial GetItemserialAvailable(string serialString, long LOrderIdd = 0, MySqlCommand cmd = null)
        {
            if (cmd == null) cmd = MySQLClass.cmd1;
            OrderItemSerial warehousedetserial_list = null;
            if (LOrderIdd > 0)
            {
                cmd.CommandText = "SELECT * FROM OrderItemSerial WHERE SerialString = @SerialString" +
                        " AND (OrderType = 'Buy' OR OrderType = 'ReturnSell') AND ( LOrderId = 0 OR LOrderId = " + LOrderIdd.ToString() + ") LIMIT 1;";
            }
            else
            {
                cmd.CommandText = "SELECT * FROM OrderItemSerial WHERE SerialString = @SerialString" +
                  " AND (OrderType = 'Buy' OR OrderType = 'ReturnSell') AND ( LOrderId = 0 ) LIMIT 1;";
            }
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@SerialString", serialString.Trim());
            MySqlDataReader Reader = cmd.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    warehousedetserial_list = FillItemserialValues(Reader);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Reader.Close();
            }
            return warehousedetserial_list;
        }
        /// <summary>
        /// Same query and mapping as GetItemSerialByOrderId.
        /// </summary>
        public static List<OrderItemSerial> GetItemSerialByInvId(string OrderId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            List<OrderItemSerial> warehousedetserial_list = new List<OrderItemSerial>();
            cmd1.CommandText = "SELECT * FROM OrderItemSerial WHERE OrderId = @OrderId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@OrderId", OrderId ?? "");
            MySqlDataReader Reader = cmd1.ExecuteReader();
            try
            {
                while (Reader.Read())
                {
                    OrderItemSerial psd = null;
                    psd = FillItemserialValues(Reader);
                    warehousedetserial_list.Add(psd);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Reader.Close();
            }
            return warehousedetserial_list;
        }
        /// <summary>
        /// Copies item, serial string, quantity, line and end date from each ItemSerialNew.
        /// SerialId, OrderId and OrderType keep their defaults of 0, 0 and an empty string, so
        /// Insert would store those unless they are set first. A null list throws from the foreach.
        /// </summary>
        public static List<OrderItemSerial> OrderSerialFromInvoiceSerial(List<ItemSerialNew> listSerialInv)
        {
            List<OrderItemSerial> listSerialRes = new List<OrderItemSerial>();
            foreach (ItemSerialNew item in listSerialInv)
            {
                OrderItemSerial itemSerialObj = new OrderItemSerial();
                itemSerialObj.ItemId = item.ItemId;
                itemSerialObj.SerialString = item.SerialString;
                itemSerialObj.Quantity = item.Quantity;
                itemSerialObj.DetId = item.DetId;
                itemSerialObj.EndDate = item.EndDate;
                listSerialRes.Add(itemSerialObj);
            }
            return listSerialRes;
        }
    }
}
