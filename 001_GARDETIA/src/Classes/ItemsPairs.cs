/*
 * Stores and reads rows of the itemspairs table, each linking an ItemId to a second item id,
 * theItemId. All methods run their SQL through the shared static command MySQLClass.cmd1 and
 * overwrite its CommandText. After a successful write, when Vars.SaveQueries is set, the executed
 * command text goes to Functions.SaveLogQueries. Errors are handled per method: insert rethrows,
 * update and CheckExistForItems return false on MySqlException, and DeleteAll and DeleteById
 * swallow every exception.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class ItemsPairs
    {
        public Int64 Id { set; get; }
        public string ItemId { set; get; }
        public string theItemId { set; get; }
        public ItemsPairs()
        {
            ItemId = "";
            theItemId = "";
        }

        /// <summary>
        /// Same escaping as in ItemsMoneyAccounts: null becomes an empty string before the value
        /// goes between single quotes.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        //Insert
        public void insert()
        {
            try
            {
                // Both statements run as one batch without a transaction, and the SELECT returns
                // the key MySQL assigned for the null Id.
                MySQLClass.cmd1.CommandText = "INSERT INTO itemspairs VALUES (" + "null" +
                    ", '" + Escape(ItemId) +
                    "','" + Escape(theItemId) + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                if (Vars.SaveQueries)
                {
                    // The logged text is the whole batch, including the SELECT LAST_INSERT_ID()
                    // part.
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
                // Rethrowing makes this catch a no-op: failures reach the caller and nothing is
                // logged.
                throw;
            }
        }

        public bool update()
        {
            try
            {
                // Writes both columns for the row with this object's Id. A failure returns false
                // and is not logged.
                MySQLClass.cmd1.CommandText = " UPDATE itemspairs SET  itemid = '" + Escape(ItemId) + "'," +
                "  theitemid = '" + Escape(theItemId) + "'  WHERE " + "Id = '" + Id + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);
                }
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {

            }
            return false;
        }

        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemspairs;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the row named by the parameter, not by this.Id, then sets this.Id to 0 whether
        /// or not the two matched.
        /// </summary>
        public void DeleteById(string Id)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM itemspairs WHERE ID = '" + Escape(Id) + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.Id = 0;
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// There is no ORDER BY or LIMIT, so when several rows share the ItemId the one returned is
        /// whichever the server sends first. The result is null when there is none.
        /// </summary>
        public static ItemsPairs retreiveItemsPairs(string ItemId)
        {
            ItemsPairs retItemPair = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemspairs WHERE ItemId = '" + Escape(ItemId) + "';";
            MySql.Data.MySqlClient.MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
            if (myReader.Read())
            {
                retItemPair = new ItemsPairs();
                retItemPair.Id = myReader.GetInt64(0);
                retItemPair.ItemId = myReader.GetValue<string>(1);
                retItemPair.theItemId = myReader.GetValue<string>(2);
            }
            myReader.Close();
            return retItemPair;
        }

        public static List<ItemsPairs> AllItemsPairs(string ItemId)
        {
            List<ItemsPairs> retItemPairs = new List<ItemsPairs>();
            MySQLClass.cmd1.CommandText = " SELECT * FROM itemspairs WHERE" + " ItemId = '" + Escape(ItemId) + "';";
            MySql.Data.MySqlClient.MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
            // Collects every pair for the ItemId; no match gives an empty list, not null.
            while (myReader.Read())
            {
                ItemsPairs itm = new ItemsPairs();
                itm.Id = myReader.GetInt64(0);
                itm.ItemId = myReader.GetValue<string>(1);
                itm.theItemId = myReader.GetValue<string>(2);
                retItemPairs.Add(itm);
            }
            myReader.Close();

            return retItemPairs;
        }

        public bool CheckExistForItems(string ItemID)
        {
            try
            {
                // EXISTS always yields one row holding 0 or 1, which is read as a string and
                // compared with "1".
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM itemspairs" +
                    " WHERE ItemId = '" + Escape(ItemID) + "')";
                MySql.Data.MySqlClient.MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
                if (myReader.HasRows)
                {
                    myReader.Read();
                    string val = myReader.GetValue<string>(0);
                    myReader.Close();
                    if (val.Equals("1")) return true;
                    return false;
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {

            }
            return false;
        }
    }
}
