using GARDETIA.Classes.Database;
using GARDETIA.Jalmetro2024.Global24;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    /// <summary>
    /// A serial number on an invoice line, the invoice counterpart of OrderItemSerial: table
    /// itemserialnew. A serial taken over from another invoice (a sale of a bought serial) gets
    /// its own row whose LInvId/LDetId name the source line and RefId the source row.
    /// </summary>
    [Serializable]
    public class ItemSerialNew
    {
        public long SerialId { get; set; }
        public string SerialString { get; set; } = "";
        public long InvId { get; set; }
        public int DetId { get; set; }
        public string ItemId { get; set; } = "";
        public double Quantity { get; set; }
        public string InvType { get; set; } = "";
        public DateTime EndDate { get; set; } = DateTime.Now.Date;
        public long LInvId { get; set; }
        public int LDetId { get; set; }
        public long RefId { get; set; }

        const string Columns = "SerialId,SerialString,InvId,DetId,ItemId,Quantity,InvType,EndDate,LInvId,LDetId,RefId";

        private void SetParameters(MySqlCommand cmd1)
        {
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@SerialId", SerialId);
            cmd1.Parameters.AddWithValue("@SerialString", (SerialString ?? "").Trim());
            cmd1.Parameters.AddWithValue("@InvId", InvId);
            cmd1.Parameters.AddWithValue("@DetId", DetId);
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            cmd1.Parameters.AddWithValue("@Quantity", Quantity);
            cmd1.Parameters.AddWithValue("@InvType", InvType ?? "");
            cmd1.Parameters.AddWithValue("@EndDate", EndDate.Date);
            cmd1.Parameters.AddWithValue("@LInvId", LInvId);
            cmd1.Parameters.AddWithValue("@LDetId", LDetId);
            cmd1.Parameters.AddWithValue("@RefId", RefId);
        }

        /// <summary>
        /// Writes the serial as a new row and keeps its SerialId.
        /// </summary>
        public async Task<bool> Insert(MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            try
            {
                cmd1.CommandText = "INSERT INTO itemserialnew (SerialString,InvId,DetId,ItemId,Quantity,InvType,EndDate,LInvId,LDetId,RefId) VALUES "
                    + "(@SerialString,@InvId,@DetId,@ItemId,@Quantity,@InvType,@EndDate,@LInvId,@LDetId,@RefId);SELECT LAST_INSERT_ID();";
                SetParameters(cmd1);
                SerialId = Convert.ToInt64(await cmd1.ExecuteScalarAsync());
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        public async Task<bool> Update(MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            try
            {
                cmd1.CommandText = "UPDATE itemserialnew SET SerialString = @SerialString, InvId = @InvId, DetId = @DetId, ItemId = @ItemId, Quantity = @Quantity, "
                    + "InvType = @InvType, EndDate = @EndDate, LInvId = @LInvId, LDetId = @LDetId, RefId = @RefId WHERE SerialId = @SerialId;";
                SetParameters(cmd1);
                await cmd1.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Deletes this row when it belongs to an invoice of type InvType; an unsaved serial has
        /// nothing to delete.
        /// </summary>
        public async Task<bool> Delete(MySqlCommand cmd1, string InvType)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            try
            {
                if (SerialId == 0) return true;
                cmd1.CommandText = "DELETE FROM itemserialnew WHERE SerialId = @SerialId AND InvType = @InvType;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@SerialId", SerialId);
                cmd1.Parameters.AddWithValue("@InvType", InvType ?? "");
                await cmd1.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        private static ItemSerialNew Fill(MySqlDataReader rd)
        {
            return new ItemSerialNew
            {
                SerialId = Convert.ToInt64(rd["SerialId"]),
                SerialString = Convert.ToString(rd["SerialString"]).Trim(),
                InvId = Convert.ToInt64(rd["InvId"]),
                DetId = Convert.ToInt32(rd["DetId"]),
                ItemId = Convert.ToString(rd["ItemId"]),
                Quantity = Convert.ToDouble(rd["Quantity"]),
                InvType = Convert.ToString(rd["InvType"]),
                EndDate = rd["EndDate"] == DBNull.Value ? DateTime.Now.Date : Convert.ToDateTime(rd["EndDate"]),
                LInvId = Convert.ToInt64(rd["LInvId"]),
                LDetId = Convert.ToInt32(rd["LDetId"]),
                RefId = Convert.ToInt64(rd["RefId"]),
            };
        }

        private static List<ItemSerialNew> ReadList(MySqlCommand cmd1)
        {
            var list = new List<ItemSerialNew>();
            using (var rd = cmd1.ExecuteReader())
            {
                while (rd.Read())
                    list.Add(Fill(rd));
            }
            return list;
        }

        /// <summary>
        /// Every serial row of one invoice.
        /// </summary>
        public static List<ItemSerialNew> GetItemSerialByInvId(string InvId, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT " + Columns + " FROM itemserialnew WHERE InvId = @InvId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvId", InvId ?? "");
            return ReadList(cmd1);
        }

        /// <summary>
        /// All serials of one invoice line for one item.
        /// </summary>
        public static List<ItemSerialNew> GetListSerialInvDetItemId(long InvId, string DetID, string itemId, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT " + Columns + " FROM itemserialnew WHERE InvId = @InvId AND DetId = @DetId AND ItemId = @ItemId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvId", InvId);
            cmd1.Parameters.AddWithValue("@DetId", DetID ?? "");
            cmd1.Parameters.AddWithValue("@ItemId", itemId ?? "");
            return ReadList(cmd1);
        }

        /// <summary>
        /// The serials of one invoice line with their dates (dated items keep the date on the
        /// serial), oldest date first.
        /// </summary>
        public static List<ItemSerialNew> GetItemserialAsListStringDate(long InvId, string DetID, string itemId, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT " + Columns + " FROM itemserialnew WHERE InvId = @InvId AND DetId = @DetId AND ItemId = @ItemId ORDER BY EndDate;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvId", InvId);
            cmd1.Parameters.AddWithValue("@DetId", DetID ?? "");
            cmd1.Parameters.AddWithValue("@ItemId", itemId ?? "");
            return ReadList(cmd1);
        }

        /// <summary>
        /// The serials of an invoice line that other invoices have taken over (rows pointing back
        /// to it), each once.
        /// </summary>
        public static List<string> ListSoldSerials(string InvId, string ItemId, string Detid = "", MySqlCommand cmd1 = null)
        {
            MySqlConnection own = null;
            var list = new List<string>();
            try
            {
                if (cmd1 == null)
                {
                    own = MySQLClass.GetTempConnection();
                    cmd1 = own.CreateCommand();
                }
                cmd1.CommandText = "SELECT DISTINCT SerialString FROM itemserialnew WHERE LInvId = @InvId AND LDetId = @DetId AND ItemId = @ItemId AND RefId != 0;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@InvId", InvId ?? "");
                cmd1.Parameters.AddWithValue("@DetId", Detid ?? "");
                cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                using (var rd = cmd1.ExecuteReader())
                {
                    while (rd.Read())
                        list.Add(Convert.ToString(rd[0]));
                }
            }
            finally
            {
                own?.Dispose();
            }
            return list;
        }

        /// <summary>
        /// The bought serial (Buy or ReturnSell row) of the item with this serial string, with the
        /// quantity still open for a sale in Quantity, leaving out the invoice InvoiceId; null when
        /// nothing of it is open. For a sale return it is the sold row, with the quantity sold and
        /// not yet returned.
        /// </summary>
        public static ItemSerialNew GetAvailableQuantityFromSerial(string ItemId, string SerialString, OpType opType, string ColorString = "", string InvoiceId = "0", MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            bool ret = opType == OpType.ReturnSell;
            string src = ret ? "src.InvType = 'Sell'" : "(src.InvType = 'Buy' OR src.InvType = 'ReturnSell')";
            cmd1.CommandText = "SELECT src.SerialId,src.SerialString,src.InvId,src.DetId,src.ItemId,"
                + "ABS(src.Quantity) - IFNULL((SELECT SUM(ABS(t.Quantity)) FROM itemserialnew AS t WHERE t.RefId = src.SerialId AND t.InvId != @InvoiceId), 0) AS Quantity,"
                + "src.InvType,src.EndDate,src.LInvId,src.LDetId,src.RefId FROM itemserialnew AS src "
                + "WHERE " + src + " AND src.ItemId = @ItemId AND src.SerialString = @SerialString HAVING Quantity > 0 LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            cmd1.Parameters.AddWithValue("@SerialString", (SerialString ?? "").Trim());
            cmd1.Parameters.AddWithValue("@InvoiceId", string.IsNullOrWhiteSpace(InvoiceId) ? "0" : InvoiceId);
            var list = ReadList(cmd1);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// True when the item already has this serial on a line of another invoice of the same
        /// type that is not taken over from another invoice.
        /// </summary>
        public static bool CheckIFExist(string ItemId, string SerialString, string InvType, string InvId = "", string DetId = "", MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT EXISTS (SELECT 1 FROM itemserialnew WHERE ItemId = @ItemId AND SerialString = @SerialString AND InvType = @InvType "
                + "AND InvId != @InvId AND LInvId = 0 AND LDetId = 0);";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            cmd1.Parameters.AddWithValue("@SerialString", (SerialString ?? "").Trim());
            cmd1.Parameters.AddWithValue("@InvType", InvType ?? "");
            cmd1.Parameters.AddWithValue("@InvId", string.IsNullOrWhiteSpace(InvId) ? "0" : InvId);
            try
            {
                return Convert.ToInt32(cmd1.ExecuteScalar()) == 1;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// The bought row (Buy or ReturnSell) of this serial that no other invoice has taken
        /// over, or that the invoice LInvId took over; null when there is none.
        /// </summary>
        public static ItemSerialNew GetItemserialAvailable(string serialString, long LInvId = 0, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT " + Columns + " FROM itemserialnew AS src WHERE SerialString = @SerialString AND (InvType = 'Buy' OR InvType = 'ReturnSell') "
                + "AND NOT EXISTS (SELECT 1 FROM itemserialnew AS t WHERE t.RefId = src.SerialId AND t.InvType = 'Sell' AND t.InvId != @LInvId) LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@SerialString", (serialString ?? "").Trim());
            cmd1.Parameters.AddWithValue("@LInvId", LInvId);
            var list = ReadList(cmd1);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Invoice serials made from order serials: item, serial, quantity, line and date.
        /// </summary>
        public static List<ItemSerialNew> OrderSerialFromInvoiceSerial(List<OrderItemSerial> listSerialOrder)
        {
            var list = new List<ItemSerialNew>();
            foreach (var o in listSerialOrder)
                list.Add(new ItemSerialNew { ItemId = o.ItemId, SerialString = o.SerialString, Quantity = o.Quantity, DetId = o.DetId, EndDate = o.EndDate });
            return list;
        }
    }
}
