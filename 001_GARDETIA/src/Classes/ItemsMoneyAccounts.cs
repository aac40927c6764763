/*
 * Maps rows of the itemsmoneyaccounts table, one per item with five account strings, to and from
 * objects. Every method runs its SQL through the shared static command MySQLClass.cmd1 and
 * replaces its CommandText, so two calls must not overlap. Insert and Update wrap their statement
 * in an explicit transaction and report failure as false. The retrieval methods read columns by
 * position, so they depend on the column order Id, ItemId, BDefAccount, SDefAccount, RBDefAccount,
 * RSDefAccount, FDefAccount.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class ItemsMoneyAccounts
    {
        public Int64 Id { set; get; }
        public string ItemId { set; get; }
        public string BDefAccount { set; get; }
        public string SDefAccount { set; get; }
        public string RBDefAccount { set; get; }
        public string RSDefAccount { set; get; }
        public string FDefAccount { set; get; }

        /// <summary>
        /// BDefAccount is not set here and stays null; Escape turns a null into an empty string, so
        /// Insert still stores '' for it.
        /// </summary>
        public ItemsMoneyAccounts()
        {
            ItemId = "";
            SDefAccount = "";
            RBDefAccount = "";
            RSDefAccount = "";
            FDefAccount = "";
        }

        /// <summary>
        /// Used on every value placed inside a single-quoted SQL literal; EscapeString escapes
        /// quotes and similar characters, so a value like a'b cannot end the literal early.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        public bool Insert()
        {
            try
            {
                // The statements go out as one batch, so the SELECT in the same batch reads the id
                // of this INSERT. If the batch fails, COMMIT never runs and the transaction is
                // rolled back on the shared command's connection.
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                // No column list is given, so the seven values must follow the table's column
                // order; null in the first position lets MySQL assign the auto-increment Id.
                MySQLClass.cmd1.CommandText += "INSERT INTO itemsmoneyaccounts VALUES (" +
                "null" + ",'" + Escape(ItemId)
                + "','" + Escape(BDefAccount) 
                + "','" + Escape(SDefAccount)
                + "','" + Escape(RBDefAccount)
                + "','" + Escape(RSDefAccount)
                + "','" + Escape(FDefAccount) + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The new key is stored in Id, which Update and Delete then use to target this
                // row.
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
                // Only MySqlException is handled here; any other exception skips this rollback and
                // reaches the caller.
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }
            return false;
        }

        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                // All six columns are overwritten from the current properties, so a property left
                // at its constructor default replaces the stored value with an empty string.
                MySQLClass.cmd1.CommandText += @"UPDATE itemsmoneyaccounts SET " +
                " ItemId = '" + Escape(ItemId) +
                "',  BDefAccount = '" + Escape(BDefAccount) +
                "',  SDefAccount = '" + Escape(SDefAccount) +
                "',  RBDefAccount = '" + Escape(RBDefAccount) +
                "',  RSDefAccount = '" + Escape(RSDefAccount) +
                "',  FDefAccount = '" + Escape(FDefAccount) + "'  WHERE Id = " + Id.ToString() + ";";
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                // True means the statements ran, not that a row changed: an Id with no matching
                // row updates nothing and still returns true.
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }
            return false;
        }

        public bool Delete()
        {
            try
            {
                // Any exception is swallowed and reported as false, and Id keeps its value after
                // the row is deleted.
                MySQLClass.cmd1.CommandText = "DELETE FROM itemsmoneyaccounts WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            return false;
        }

        public static bool DeleteAll()
        {
            try
            {
                // In MySQL, TRUNCATE removes every row at once, commits implicitly and resets the
                // auto-increment counter.
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemsmoneyaccounts;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the first row whose ItemId matches, or null when no row matches or any exception
        /// is thrown.
        /// </summary>
        public static ItemsMoneyAccounts StaticRetreiveItemMAcc(string ItemId)
        {
            ItemsMoneyAccounts retItem = null;
            MySql.Data.MySqlClient.MySqlDataReader myReader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM itemsmoneyaccounts WHERE ItemId = '" + Escape(ItemId) + "' LIMIT 1;";
                myReader = MySQLClass.cmd1.ExecuteReader();
                if (myReader.Read())
                {
                    retItem = new ItemsMoneyAccounts();
                    int i = 0;
                    // Columns are read by position, with i counting up from 0, so adding or
                    // reordering table columns shifts every later field.
                    retItem.Id = myReader.GetInt64(i++);//0
                    retItem.ItemId = myReader.GetValue<string>(i++);
                    retItem.BDefAccount = myReader.GetValue<string>(i++);
                    retItem.SDefAccount = myReader.GetValue<string>(i++);
                    retItem.RBDefAccount = myReader.GetValue<string>(i++);
                    retItem.RSDefAccount = myReader.GetValue<string>(i++);
                    retItem.FDefAccount = myReader.GetValue<string>(i++);
                    // The reader is closed on both paths because the shared command's connection
                    // cannot run another command while a reader is open.
                    myReader.Close();
                }
                else
                {
                    myReader.Close();
                }
            }
            catch (Exception)
            {
                if (myReader != null)
                    myReader.Close();
            }
            return retItem;
        }

        /// <summary>
        /// Fills this object from the row with the given Id, and the properties keep their values
        /// when nothing matches. There is no catch, so query errors reach the caller.
        /// </summary>
        public void RetreiveItemMAcc(string ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemsmoneyaccounts WHERE Id = '" + Escape(ID) + "' LIMIT 1;";
            MySql.Data.MySqlClient.MySqlDataReader myReader;
            myReader = MySQLClass.cmd1.ExecuteReader();
            if (myReader.Read())
            {
                int i = 0;
                Id = myReader.GetInt64(i++);//0
                ItemId = myReader.GetValue<string>(i++);
                BDefAccount = myReader.GetValue<string>(i++);
                SDefAccount = myReader.GetValue<string>(i++);
                RBDefAccount = myReader.GetValue<string>(i++);
                RSDefAccount = myReader.GetValue<string>(i++);
                FDefAccount = myReader.GetValue<string>(i++);
                myReader.Close();
            }
            else
            {
                myReader.Close();
            }
        }
        /// <summary>
        /// Keyed by ItemId, so a second row with the same ItemId makes Add throw, and the reader is
        /// still closed.
        /// </summary>
        public static Dictionary<string, ItemsMoneyAccounts> RetreiveItemMAccDic()
        {
            Dictionary<string, ItemsMoneyAccounts> retItem = new Dictionary<string, ItemsMoneyAccounts>();
            // An empty table gives an empty dictionary. ExecuteReader sits outside the try, so a
            // failed query throws before any reader exists to close.
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemsmoneyaccounts ORDER BY id;";
            MySql.Data.MySqlClient.MySqlDataReader myReader;
            myReader = MySQLClass.cmd1.ExecuteReader();
            ItemsMoneyAccounts ItemMAcc = null;
            try
            {
            while (myReader.Read())
            {
                ItemMAcc = new ItemsMoneyAccounts();
                int i = 0;
                ItemMAcc.Id = myReader.GetInt64(i++);//0
                ItemMAcc.ItemId = myReader.GetValue<string>(i++);
                ItemMAcc.BDefAccount = myReader.GetValue<string>(i++);
                ItemMAcc.SDefAccount = myReader.GetValue<string>(i++);
                ItemMAcc.RBDefAccount = myReader.GetValue<string>(i++);
                ItemMAcc.RSDefAccount = myReader.GetValue<string>(i++);
                ItemMAcc.FDefAccount = myReader.GetValue<string>(i++);
                retItem.Add(ItemMAcc.ItemId, ItemMAcc);
            }
            }
            finally
            {
                myReader.Close();
            }
            return retItem;
        }
    }
}
