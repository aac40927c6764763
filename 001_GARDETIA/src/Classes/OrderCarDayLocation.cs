/*
 * Stores and reads rows of the OrderCarLocation table, each tying an order id to a ResId and a day
 * date. StrQuery holds the table's DDL. insert adds a row and takes its new auto-increment id,
 * update rewrites every column by Id, and delete removes a row by Id. The two readers map rows
 * into objects by column position. The methods work on the shared command
 * Database.MySQLClass.cmd1, though Allordercarlocation can be handed another, and each call
 * replaces that command's text, so calls must not overlap.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class OrderCarDayLocation
    {
        /// <summary>
        /// The column order here (Id, OrderId, ResId, DayDate) is the order both readers rely on
        /// when they read SELECT cd.* by positions 0 to 3.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS OrderCarLocation (" +
                "Id BIGINT AUTO_INCREMENT,OrderId BIGINT,ResId INT," +
                "DayDate DATE,PRIMARY KEY(Id)) " +
                "ENGINE=MyISAM DEFAULT CHARSET=utf8;"; // ordercarlocation

        public long Id { get; set; } = 0;
        public long OrderId { get; set; } = 0;
        public int ResId { get; set; } = 0;
        /// <summary>
        /// Defaults to the current date and time, but only the date part is ever written, through
        /// DateOnlyFormat.
        /// </summary>
        public DateTime DayDate { get; set; } = DateTime.Now;

        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                @" INSERT INTO ordercarlocation (OrderId,ResId,DayDate) " +
                @"VALUES ('" + OrderId.ToString() + @"', '" + ResId.ToString() + @"'" +
                @", '" + DayDate.ToString(Global.HelperVars.DateOnlyFormat) + @"');";
                // SELECT LAST_INSERT_ID() rides in the same batch, so ExecuteScalar returns the id
                // the auto-increment column gave this insert. The INSERT itself yields no result
                // set.
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Id is set only on success. A MySqlException leaves it unchanged and false is
                // returned, while other exception types are not caught here.
                Id = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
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
                // Every column is rewritten from the current property values, matched by Id. An Id
                // with no row changes nothing and still returns true.
                Database.MySQLClass.cmd1.CommandText =
                @" UPDATE ordercarlocation SET " +
                @" OrderId = '" + OrderId.ToString() + @"', " +
                @" ResId = '" + ResId.ToString() + @"', " +
                @" DayDate = '" + DayDate.ToString(Global.HelperVars.DateOnlyFormat) + @"' " +
                @" WHERE Id = '" + Id.ToString() + "';";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        public static bool delete(string id)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " delete from ordercarlocation " +
                "  WHERE Id = @id;";
                // Clearing is needed because cmd1 is shared and would otherwise still carry
                // parameters from an earlier call.
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@id", id ?? "");
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns only the order's first row by ascending id, or null when the order has none.
        /// </summary>
        public static OrderCarDayLocation getordercarlocation(string orderid)
        {
            Database.MySQLClass.cmd1.CommandText =
            @" SELECT cd.*  FROM ordercarlocation AS cd " +
            @" WHERE orderid = @orderid " +
            @" ORDER BY id; ";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@orderid", orderid ?? "");
            MySqlDataReader Reader = Database.MySQLClass.cmd1.ExecuteReader();
            OrderCarDayLocation grp = null;
            if (Reader.Read())
            {
                grp = new OrderCarDayLocation();
                grp.Id = Reader.GetInt64(0);
                grp.OrderId = Reader.GetInt64(1);
                grp.ResId = Reader.GetInt32(2);
                grp.DayDate = Reader.GetDateTime(3);
            }
            // The reader is closed before returning because the connection can hold only one open
            // reader, and the next command on cmd1 needs it free.
            Reader.Close();
            return grp;
        }


        public static List<OrderCarDayLocation> Allordercarlocation(int userid, MySqlCommand cmdtemp = null)
        {
            // Falls back to the shared command when the caller passes none.
            if (cmdtemp == null) cmdtemp = Database.MySQLClass.cmd1;
            List<OrderCarDayLocation> res = new List<OrderCarDayLocation>();
            cmdtemp.CommandText =
            "SELECT cd.*  FROM ordercarlocation AS cd " +
            @" WHERE userid = '" + userid.ToString() + "' " +
            " ORDER BY id; ";
            MySqlDataReader Reader = cmdtemp.ExecuteReader();
            while (Reader.Read())
            {
                OrderCarDayLocation grp = new OrderCarDayLocation();
                grp.Id = Reader.GetInt64(0);
                grp.OrderId = Reader.GetInt64(1);
                grp.ResId = Reader.GetInt32(2);
                grp.DayDate = Reader.GetDateTime(3);
                res.Add(grp);
            }
            Reader.Close();
            return res;
        }
    }
}
