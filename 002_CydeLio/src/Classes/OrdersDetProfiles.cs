/*
 * Stores and reads sub-item profile rows (sub-item, quantity, price, height) for each detail line
 * of an order in the MySQL table ordersdetprofiles, and totals them for stock figures. Every query
 * method writes its SQL and parameters into one command object, either the one passed in or the
 * shared MySQLClass.Localcmd, and runs it at once. Calls that share a command must therefore run
 * one at a time, and each reader must be closed before the next query. The sign of Quantity
 * carries meaning in the totals: positive rows count as bought and negative rows as sold. Clone
 * helpers build unsaved copies from order or invoice profiles, ready for INSERT.
 */
using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    /// <summary>
    /// One row of ordersdetprofiles. The key is theOrderId, theDetId and Id together, so an object
    /// is located by all three values.
    /// </summary>
    [Serializable]
    public class OrdersDetProfiles
    {
        public long Id { get; set; }
        public string SubItemId { get; set; }
        /// <summary>
        /// Signed amount. The aggregate queries treat values above zero as bought and values at or
        /// below zero as sold.
        /// </summary>
        public double Quantity { get; set; }
        public double Price { get; set; }
        public double Height { get; set; }
        public long theOrderId { get; set; }
        public string theItemId { get; set; }
        public int theDetId { get; set; }
        /// <summary>
        /// Starts both string ids as empty strings, so a new object can be read or saved without
        /// null checks.
        /// </summary>
        public OrdersDetProfiles()
        {
            SubItemId = theItemId = "";
        }
        /// <summary>
        /// Creates only the live table, not the Archived one. Because Id is the last column of a
        /// MyISAM composite key, MyISAM numbers Id separately for each (theOrderId, theDetId) pair.
        /// For example, the first profile of each detail line gets Id 1.
        /// </summary>
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS ordersdetprofiles (Id INT AUTO_INCREMENT,SubItemId VARCHAR(30),Quantity DOUBLE,Price DOUBLE,Height DOUBLE,theOrderId BIGINT,theItemId VARCHAR(30),theDetId INT,PRIMARY KEY(theOrderId,theDetId,Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        /// <summary>
        /// Leave Id at 0 to have the database assign it. Only MySqlException is caught and turned
        /// into false; any other exception reaches the caller.
        /// </summary>
        public bool INSERT(bool Archive = false, MySqlCommand cmd1 = null)
        {
            try
            {
                // Archive switches the target to ArchivedOrdersDetProfiles, which has the same
                // columns.
                string tablename = (Archive ? "Archived" : "") + "OrdersDetProfiles";
                cmd1 = cmd1 ?? MySQLClass.Localcmd;
                cmd1.CommandText = "INSERT INTO " + tablename
                + " (Id,SubItemId,Quantity,Price,Height,theOrderId,theItemId,theDetId) VALUES "
                + "(@Id,@SubItemId,@Quantity,@Price,@Height,@theOrderId,@theItemId,@theDetId);";
                // LAST_INSERT_ID runs in the same batch, so ExecuteScalar returns the key this
                // insert generated when Id is 0; a nonzero Id is written as given and kept.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The command may be shared with other methods, so parameters left over from an
                // earlier query are removed before this statement's parameters are added.
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@Id", Id);
                cmd1.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Price", Price);
                cmd1.Parameters.AddWithValue("@Height", Height);
                cmd1.Parameters.AddWithValue("@theOrderId", theOrderId);
                cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                cmd1.Parameters.AddWithValue("@theDetId", theDetId);
                // The result of the trailing SELECT is the generated key. It is only used when
                // this object had no Id of its own.
                long newId = Convert.ToInt64(cmd1.ExecuteScalar());
                if (Id == 0)
                    Id = newId;
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Overwrites the value columns of the row matched by its full key. The key columns
        /// themselves are never changed. The statement still returns true when no row matches,
        /// because the affected-row count is not checked.
        /// </summary>
        public bool update(bool Archive = false, MySqlCommand cmd1 = null)
        {
            try
            {
                // The table name is put into the SQL text directly, since parameters can only hold
                // values and not table names.
                string tablename = (Archive ? "Archived" : "") + "OrdersDetProfiles";
                cmd1 = cmd1 ?? Database.MySQLClass.Localcmd;
                cmd1.CommandText = " UPDATE " + tablename + " SET "
            + " SubItemId = @SubItemId, "
            + " Quantity = @Quantity, "
            + " Price = @Price, "
            + " Height = @Height, "
            + " theItemId = @theItemId "
            + " WHERE Id = @Id AND theDetId = @theDetId AND theOrderId = @theOrderId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Price", Price);
                cmd1.Parameters.AddWithValue("@Height", Height);
                cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                cmd1.Parameters.AddWithValue("@Id", Id);
                cmd1.Parameters.AddWithValue("@theDetId", theDetId);
                cmd1.Parameters.AddWithValue("@theOrderId", theOrderId);
                cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Matches the whole key, since Id recurs across orders. Any exception, not just a
        /// MySqlException, gives false.
        /// </summary>
        public static bool delete(string id, string theOrderId, string theDetId, bool Archive = false , MySqlCommand cmd1 = null)
        {
            try
            {
                string tablename = (Archive ? "Archived" : "") + "OrdersDetProfiles";
                cmd1 = cmd1 ?? MySQLClass.Localcmd;

                cmd1.CommandText = " DELETE FROM " + tablename + "  WHERE id = @id AND theOrderId = @theOrderId AND theDetId = @theDetId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@id", id ?? "");
                cmd1.Parameters.AddWithValue("@theOrderId", theOrderId ?? "");
                cmd1.Parameters.AddWithValue("@theDetId", theDetId ?? "");
                cmd1.ExecuteNonQuery();

                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Removes every profile row of one order, whatever its detail line. This method always
        /// targets the live table; it has no Archive option. Any exception gives false.
        /// </summary>
        public static bool DeleteByOrderId(string theorderid, MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? Database.MySQLClass.Localcmd;

                cmd1.CommandText = " DELETE FROM OrdersDetProfiles" + "  WHERE theorderid = @theorderid;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@theorderid", theorderid ?? "");
                cmd1.ExecuteNonQuery();

                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns null when no row matches. The whole key is matched, since Id recurs across
        /// orders. Columns are read by position, so they must keep the order in StrQuery.
        /// </summary>
        public static OrdersDetProfiles retreiveOrdersDetProfiles(string Id, string theOrderId, string theDetId)
        {
            // Stays null unless the reader returns a row.
            OrdersDetProfiles item = null;
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM OrdersDetProfiles WHERE id = @id AND theOrderId = @theOrderId AND theDetId = @theDetId;";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.AddWithValue("@id", Id ?? "");
            Database.MySQLClass.Localcmd.Parameters.AddWithValue("@theOrderId", theOrderId ?? "");
            Database.MySQLClass.Localcmd.Parameters.AddWithValue("@theDetId", theDetId ?? "");
            // Runs on the shared command and has no try block, so database errors reach the
            // caller.
            var reader = Database.MySQLClass.Localcmd.ExecuteReader();
            if (reader.Read())
            {
                item = new OrdersDetProfiles
                {
                    Id = reader.GetInt64(0),
                    SubItemId = reader.GetValue<string>(1),
                    Quantity = reader.GetDouble(2),
                    Price = reader.GetDouble(3),
                    Height = reader.GetDouble(4),
                    theOrderId = reader.GetInt64(5),
                    theItemId = reader.GetValue<string>(6),
                    theDetId = reader.GetInt32(7)
                };
            }
            // The reader is closed before returning so the same connection can run its next
            // command.
            reader.Close();
            return item;
        }

        /// <summary>
        /// Returns the total sold quantity of one sub-item of an item as a positive number. Only
        /// rows with negative quantity are summed. For example, rows of -2 and -3 give 5. Any
        /// failure gives 0.
        /// </summary>
        public static double GetQuantityReserved(string SubItemId, string theItemId, bool Reserved, string OrderId = "",
            string ColorStr = "", bool EnableOrderStatus = false, MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.Localcmd;
            MySqlDataReader reader = null;
            // When a color is given, this joins the order's detail lines and compares the text
            // after the '█' mark, trimmed. For example, "12█ Red" becomes "Red". If the mark is
            // missing, LOCATE returns 0 and the whole string is compared.
            string colorQueryCondition = string.IsNullOrWhiteSpace(ColorStr) ? "" : " JOIN ordersdet AS odet ON o.orderid = odet.theorderid" + Environment.NewLine +
                "AND TRIM(SUBSTR(odet.Color, LOCATE('█', odet.Color) +1)) = @ColorStr ";
            // SUM over no rows yields NULL; IFNULL turns it into 0, so one row always comes back.
            // The order-status join is added only when EnableOrderStatus is set. The bool Reserved
            // is written into the SQL as True or False, which MySQL reads as 1 or 0. A non-blank
            // OrderId leaves that order's rows out of the total.
            cmd1.CommandText = "SELECT ABS(IFNULL(SUM(prof.quantity),0)) " + Environment.NewLine +
                "FROM ordersdetprofiles AS prof " + Environment.NewLine +
                "JOIN orders AS o ON o.orderid = prof.theorderid " + Environment.NewLine +
                "AND prof.subitemid = @SubItemId AND prof.theitemid = @theItemId and prof.quantity < 0 " + Environment.NewLine +
                " " + colorQueryCondition + " " + Environment.NewLine +
                (EnableOrderStatus ? $"JOIN orderstatus AS os ON o.`orderstatus` = os.`id` AND os.Reserved =  {Reserved} " : "") +
                (string.IsNullOrWhiteSpace(OrderId) ? "" : " WHERE prof.theOrderId != @OrderId ") + ";";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ColorStr", ColorStr ?? "");
            cmd1.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
            cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
            // All four parameters are always added, even when the matching clause is absent from
            // the SQL.
            cmd1.Parameters.AddWithValue("@OrderId", OrderId ?? "");

            try
            {
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                    return reader.GetDouble(0);
            }
            catch { }
            finally
            {
                reader?.Close();
            }
            return 0;
        }


        /// <summary>
        /// Returns the profiles of one item on one detail line of an order, in ascending Id order.
        /// The list is empty when nothing matches.
        /// </summary>
        public static List<OrdersDetProfiles> AllOrdersDetProfiles(string invid, string ItemId, string idet)
        {
            var list = new List<OrdersDetProfiles>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM OrdersDetProfiles WHERE theOrderId = @invid AND theItemId = @ItemId AND theDetId = @idet ORDER BY Id ASC;";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            Database.MySQLClass.Localcmd.Parameters.AddWithValue("@invid", invid ?? "");
            Database.MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            Database.MySQLClass.Localcmd.Parameters.AddWithValue("@idet", idet ?? "");
            var reader = Database.MySQLClass.Localcmd.ExecuteReader();
            // Columns are read by position here as well, so they depend on the column order in
            // StrQuery.
            while (reader.Read())
            {
                OrdersDetProfiles item = new OrdersDetProfiles
                {
                    Id = reader.GetInt64(0),
                    SubItemId = reader.GetValue<string>(1),
                    Quantity = reader.GetDouble(2),
                    Price = reader.GetDouble(3),
                    Height = reader.GetDouble(4),
                    theOrderId = reader.GetInt64(5),
                    theItemId = reader.GetValue<string>(6),
                    theDetId = reader.GetInt32(7)
                };
                list.Add(item);
            }
            reader.Close();
            return list;
        }

        /// <summary>
        /// Gets the quantities reserved/not for each variant of an item, split into bought and sold quantities.
        /// When a color string is given, the quantities are also split by color.
        /// </summary>
        public static Dictionary<string, double> GetQuantityColor(string theItemId, string ColorStr, MySqlCommand cmd1 = null)
        {
            // Keys are built as subitem|color|type followed directly by the Reserved value, with
            // no separator before Reserved. The color part is empty when no color is given.
            var dic = new Dictionary<string, double>();
            cmd1 = cmd1 ?? MySQLClass.Localcmd;
            // The color join links each profile to its own detail line through thedetid = detid.
            // Only when a color is given does it affect grouping.
            string orderDetQuery = string.IsNullOrWhiteSpace(ColorStr) ? "" : "JOIN ordersdet AS odet ON o.orderid = odet.theorderid AND thedetid = detid ";
            MySqlDataReader reader = null;
            cmd1.CommandText = $@"
            SELECT prof.subitemid,{(!string.IsNullOrWhiteSpace(ColorStr) ? "TRIM(SUBSTR(odet.Color, LOCATE('█', odet.Color) +1))" : "''")} AS color,IF(prof.quantity > 0,'Buy','Sell') AS typ,os.Reserved,ABS(IFNULL(SUM(prof.quantity),0)) AS qnt
            FROM ordersdetprofiles AS prof 
            JOIN orders AS o ON o.orderid = prof.theorderid AND prof.theitemid = @theItemId 
            JOIN orderstatus AS os ON o.`orderstatus` = os.`id` 

            " + orderDetQuery + @" 

            GROUP BY prof.subitemid" + (!string.IsNullOrWhiteSpace(ColorStr) ? ",color" : "") + @",os.Reserved,typ;
            ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
            try
            {
                reader = cmd1.ExecuteReader();
                // Each combination of sub-item, color, order Reserved flag and Buy/Sell becomes
                // one entry holding the absolute summed quantity. A repeated key would make Add
                // throw; the catch then returns the entries read up to that point.
                while (reader.Read())
                {
                    dic.Add(reader.GetValue<string>(0) + "|" + reader.GetValue<string>(1) + "|" + reader.GetValue<string>(2) + reader.GetValue<string>(3), reader.GetDouble(4));
                }
            }
            catch { }
            finally
            {
                reader?.Close();
            }
            return dic;
        }
        /// <summary>
        /// Used to clone since the targetorder and the source order cannot refer to the same id 
        /// (since they're both on the same table, and also to avoid confusion)
        /// </summary>
        public static OrdersDetProfiles FromProf(OrdersDetProfiles oprof, bool CopyDet = false)
        {
            OrdersDetProfiles newprof = new OrdersDetProfiles
            {
                SubItemId = oprof.SubItemId,
                Quantity = oprof.Quantity,
                Price = oprof.Price,
                Height = oprof.Height,
                theOrderId = oprof.Id,
                theItemId = oprof.theItemId,
                theDetId = oprof.theDetId
            };
            if (CopyDet)
                newprof.Id = oprof.Id;
            return newprof;
        }
        /// <summary>
        /// Used to clone since the targetorder and the source order cannot refer to the same id 
        /// (since they're both on the same table, and also to avoid confusion)
        /// </summary>
        public static OrdersDetProfiles FromProfInvoice(InvoicesDetProfiles oprof, bool CopyDet = false)
        {
            OrdersDetProfiles newprof = new OrdersDetProfiles
            {
                SubItemId = oprof.SubItemId,
                Quantity = oprof.Quantity,
                Price = oprof.Price,
                Height = oprof.Height,
                theOrderId = oprof.theInvoiceId,
                theItemId = oprof.theItemId,
                theDetId = oprof.theDetId
            };
            if (CopyDet)
                newprof.Id = oprof.Id;
            return newprof;
        }
        /// <summary>
        /// Used to clone since the targetorder and the source order cannot refer to the same id 
        /// (since they're both on the same table, and also to avoid confusion)
        /// </summary>
        public static List<OrdersDetProfiles> FromListProf(List<OrdersDetProfiles> listodetProf, bool CopyDet = false)
        {
            var listclone = new List<OrdersDetProfiles>();
            listodetProf.ForEach(it => listclone.Add(FromProf(it, CopyDet)));
            return listclone;
        }
        /// <summary>
        /// Used to clone since the targetorder and the source order cannot refer to the same id 
        /// (since they're both on the same table, and also to avoid confusion)
        /// </summary>
        public static List<OrdersDetProfiles> FromListProfFromInvoice(List<InvoicesDetProfiles> listidetProf, bool CopyDet = false)
        {
            var listclone = new List<OrdersDetProfiles>();
            listidetProf.ForEach(it => listclone.Add(FromProfInvoice(it, CopyDet)));
            return listclone;
        }
        /// <summary>
        /// Returns true when at least one row in any order uses this sub-item. Errors and no match
        /// both give false.
        /// </summary>
        internal static async Task<bool> isExist(string SubItemId)
        {
            System.Data.Common.DbDataReader reader = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT * FROM OrdersDetProfiles WHERE SubItemId = @SubItemId LIMIT 1;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
                reader = await MySQLClass.Localcmd.ExecuteReaderAsync() ;
                // ReadAsync reports whether a first row exists; LIMIT 1 keeps the result to at
                // most that one row.
                bool s = reader != null; 
                if (s) s = await reader.ReadAsync();
                return s;
            }
            catch { }
            finally
            {
                reader?.Close();
            }
            return false;
        }
    }
}
