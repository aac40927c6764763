/*
 * Keeps dated notes tied to an order and an item in the OrderDateConfirm table, using the shared
 * MySQLClass.cmd1 for every query. insert and update send ItemId and INote as parameters, while
 * the numeric ids and the date are spliced into the SQL text. delete, Retrieveorderstatus and
 * AllOrderDateConfirm look rows up by id or by order id. The readers map results by position in
 * the column order of StrQuery, so columns 0 to 4 must stay Id, OrderId, ItemId, IDate, INote.
 * Because the command is shared, each call resets its text and parameters, and the readers close
 * their reader before returning.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Classes
{
    public class OrderDateConfirm
    {
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS OrderDateConfirm (" +
                @"Id BIGINT AUTO_INCREMENT,OrderId BIGINT,ItemId VARCHAR(30)," +
                @"IDate DATE,INote VARCHAR(400),PRIMARY KEY(Id)) " +
                @"ENGINE=MyISAM DEFAULT CHARSET=utf8;"; // orderdateconfirm

        public long ID { get; set; }
        public long OrderId { get; set; }
        public string? ItemId { get; set; }
        public DateTime IDate { get; set; }
        public string? INote { get; set; }
        public string[] ItemData { get; set; } = new string[] { };

        /// <summary>
        /// Leaves ItemId and INote as empty strings and IDate at the current time, so a new object
        /// can be inserted without setting them.
        /// </summary>
        public OrderDateConfirm()
        {
            IDate = DateTime.Now;
            ItemData = new string[] { };
            ItemId = "";
            INote = "";
        }

        //Functions
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                @" INSERT INTO orderdateconfirm (OrderId,ItemId,IDate,INote) " +
                @"VALUES ('" + OrderId.ToString() + @"',@ItemId,'" + IDate.ToString(Global.HelperVars.DateOnlyFormat) + @"'" +
                @",@INote);";
                // The id query is appended to the same batch, so ExecuteScalar returns the new
                // row's auto-increment value.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Stale parameters from earlier calls on the shared command are removed before the
                // two used here are bound.
                MySQLClass.cmd1.Parameters.Clear();
                // A null ItemId or INote is stored as an empty string rather than NULL.
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@INote", INote ?? "");
                // On a MySqlException, ID is left unchanged and false is returned.
                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }


        public bool update()
        {
            try
            {
                // Matches the row by ID and rewrites every column. It returns true even when no
                // row matched.
                MySQLClass.cmd1.CommandText =
                @" UPDATE orderdateconfirm SET " +
                @" OrderId = '" + OrderId.ToString() + @"', " +
                @" ItemId = @ItemId, " +
                @" IDate = '" + IDate.ToString(Global.HelperVars.DateOnlyFormat) + @"', " +
                @" INote = @INote " +
                @" WHERE ID = '" + ID.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@INote", INote ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true once the statement runs, whether or not any row had that id.
        /// </summary>
        public static bool delete(string id)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM orderdateconfirm WHERE ID = @id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }


        /// <summary>
        /// Returns null when no row has the id. If reading a column throws, the exception is
        /// swallowed and the object built so far, possibly with only some fields set, is returned.
        /// </summary>
        public static OrderDateConfirm Retrieveorderstatus(string IDString)
        {
            OrderDateConfirm? i = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM orderdateconfirm WHERE id = @id;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@id", IDString ?? "");
            // ExecuteReader sits outside the try, so a failing query reaches the caller.
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (Reader.Read())
                {
                    i = new OrderDateConfirm();
                    i.ID = Reader.GetInt64(0);
                    i.OrderId = Reader.GetInt64(1);
                    i.ItemId = Reader.GetValue<string>(2);
                    i.IDate = Reader.GetDateTime(3);
                    i.INote = Reader.GetValue<string>(4);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing in finally frees the connection for the next command even when reading
                // failed.
                Reader.Close();
            }
            return i;
        }

        /// <summary>
        /// Returns all notes of the order in id order, or an empty list when there are none.
        /// </summary>
        public static List<OrderDateConfirm> AllOrderDateConfirm(string orderid)
        {
            List<OrderDateConfirm> res = new List<OrderDateConfirm>();
            MySQLClass.cmd1.CommandText =
            @"SELECT cd.*  FROM orderdateconfirm AS cd " +
            @" WHERE cd.orderid = @orderid " +
            " ORDER BY id; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@orderid", orderid ?? "");
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                OrderDateConfirm a = new OrderDateConfirm();
                a.ID = Reader.GetInt64(0);
                a.OrderId = Reader.GetInt64(1);
                a.ItemId = Reader.GetValue<string>(2);
                a.IDate = Reader.GetDateTime(3);
                a.INote = Reader.GetValue<string>(4);
                res.Add(a);
            }
            Reader.Close();
            return res;
        }

    }
}
