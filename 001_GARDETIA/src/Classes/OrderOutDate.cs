/*
 * Maps rows of the OrderOutDate MySQL table to objects and back: insert, update and delete write
 * one instance through the shared static command MySQLClass.cmd1, and the static readers build
 * instances from query rows. Every method overwrites that command's CommandText, so calls must run
 * one after another. Columns are read by position, so the readers depend on the column order
 * declared in StrQuery.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;

using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public class OrderOutDate
    {

        /// <summary>
        /// Id is filled by AUTO_INCREMENT; the readers below take Id, DateStr and NumOfDays from
        /// columns 0, 1 and 2 in this declared order.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS OrderOutDate (Id BIGINT AUTO_INCREMENT,DateStr VARCHAR(100),NumOfDays INT,PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        public long ID { get; set; }
        public string DateStr { get; set; }
        public int NumOfDays { get; set; }


        public OrderOutDate()
        {

        }


        public bool insert()
        {
            // Only MySqlException is caught, giving false with ID unchanged; other exceptions
            // propagate, and the finally block clears the parameters either way.
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO orderoutdate (DateStr,NumOfDays) VALUES (@DateStr,@NumOfDays);";
                MySQLClass.cmd1.Parameters.AddWithValue("@DateStr", this.DateStr ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@NumOfDays", this.NumOfDays);

                // Appending SELECT LAST_INSERT_ID() makes the same command return the id MySQL
                // generated for this row, which ExecuteScalar yields and ID stores.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            finally
            {
                MySQLClass.cmd1.Parameters.Clear();
            }

            return false;

        }
        /// <summary>
        /// Writes DateStr and NumOfDays to the row with this ID; true means the statement ran, even
        /// when no row matched.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE OrderOutDate SET " +
                    " DateStr = @DateStr, " +
                    " NumOfDays = @NumOfDays " +
                    " WHERE ID = @ID;";
                MySQLClass.cmd1.Parameters.AddWithValue("@DateStr", this.DateStr ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@NumOfDays", this.NumOfDays);
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", this.ID);

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            finally
            {
                MySQLClass.cmd1.Parameters.Clear();
            }

            return false;
        }
        /// <summary>
        /// Removes the row with this ID; as with update, true does not mean a row existed.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM orderoutdate " +
                    "WHERE ID = @ID;";
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID);

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            finally
            {
                MySQLClass.cmd1.Parameters.Clear();
            }

            return false;
        }
        /// <summary>
        /// Returns the row with the given id, or null when none matches or reading it throws;
        /// errors from executing the query are outside the try and propagate.
        /// </summary>
        public static OrderOutDate RetrieveOrderOutDate(string IDString)
        {
            OrderOutDate _order_out_date = null;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM orderoutdate WHERE id = @IDString;";
            MySQLClass.cmd1.Parameters.AddWithValue("@IDString", IDString ?? "");
            var dr = MySQLClass.cmd1.ExecuteReader();
            MySQLClass.cmd1.Parameters.Clear();
            try
            {
                if (dr.Read())
                {
                    _order_out_date = new OrderOutDate();
                    _order_out_date.ID = dr.GetInt64(0);
                    _order_out_date.DateStr = dr.GetValue<string>(1);
                    _order_out_date.NumOfDays = dr.GetInt32(2);

                }
            }
            catch (Exception)
            {

            }
            finally
            {
                dr.Close();
            }

            return _order_out_date;
        }

        /// <summary>
        /// Returns every row ordered by id. With all set and at least one row present, an entry
        /// with ID 0, NumOfDays 0 and the localized ShowAll text comes first, so rows 1 and 2 give
        /// ids [0, 1, 2]; an empty table gives an empty list either way.
        /// </summary>
        public static List<OrderOutDate> AllOrderOutDate(bool all = false)
        {
            List<OrderOutDate> list = new List<OrderOutDate>();

            MySQLClass.cmd1.CommandText = "SELECT cd.*  FROM orderoutdate AS cd " +
                "ORDER BY id; ";

            var dr = MySQLClass.cmd1.ExecuteReader();

            if (all && dr.HasRows)
            {
                OrderOutDate o = new OrderOutDate();
                o.ID = 0;
                o.DateStr = Functions.getLangStr("ShowAll");
                o.NumOfDays = 0;
                list.Add(o);
            }

            while (dr.Read())
            {
                OrderOutDate _order_out_date = new OrderOutDate();
                _order_out_date.ID = dr.GetInt64(0);
                _order_out_date.DateStr = dr.GetValue<string>(1);
                _order_out_date.NumOfDays = dr.GetInt32(2);

                list.Add(_order_out_date);
            }
            dr.Close();

            return list;
        }
        /// <summary>
        /// Returns two parallel lists in id order, names at index 0 and ids as strings at index 1:
        /// rows (1, "A") and (2, "B") give [["A","B"], ["1","2"]].
        /// </summary>
        public static List<String>[] AllOrderStringIds()
        {
            List<String> listnames = new List<string>();
            List<String> listids = new List<string>();

            MySQLClass.cmd1.CommandText = "SELECT cd.*  FROM orderoutdate AS cd " +
                "ORDER BY id; ";

            var dr = MySQLClass.cmd1.ExecuteReader();

            while (dr.Read())
            {
                listids.Add(dr.GetInt64(0).ToString());
                listnames.Add(dr.GetValue<string>(1));
            }
            dr.Close();

            return new List<string>[2] { listnames, listids };
        }

    }
}
