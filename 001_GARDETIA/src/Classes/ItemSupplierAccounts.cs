/*
 * Maps rows of the itemsupplieraccounts table, each pairing an account id with an item id, to
 * objects and back. Instance methods write, change or remove the row named by the object's Id,
 * while the static methods read rows into one object, a list, or a DataTable joined with items and
 * accounts for display. Every method runs on the shared MySQLClass.cmd1 command, so each call
 * replaces its CommandText. Because the connector allows only one open reader per connection, the
 * reading methods close their reader before cmd1 is used again.
 */
using System.Data;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One itemsupplieraccounts row: Id is column 0, itemaccountid column 1 and theItemId column 2,
    /// which is the order the readers below rely on.
    /// </summary>
    [Serializable]
    public class ItemSupplierAccounts
    {
        //PK Auto Generate
        public long Id { get; set; }
        public string itemaccountid { get; set; }
        public string theItemId { get; set; }


        /// <summary>
        /// Strings start empty rather than null; insert and update also turn a null into an empty
        /// string before escaping.
        /// </summary>
        public ItemSupplierAccounts()
        {
            itemaccountid = "";
            theItemId = "";

        }


        /// <summary>
        /// Passes null for the key column so MySQL generates it, and escapes both strings into
        /// literals. A SELECT LAST_INSERT_ID() is then appended to the same command text.
        /// ExecuteScalar takes the first value of the first result set, and the INSERT produces
        /// none, so Id receives the new key; if the next key is 42, Id becomes 42.
        /// </summary>
        public void insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO itemsupplieraccounts VALUES (null, " +
                                              "'" + MySqlHelper.EscapeString(itemaccountid ?? "") + "'," +
                                              "'" + MySqlHelper.EscapeString(theItemId ?? "") + "');";


                // Kept in the same batch so the id is read on the same connection that did the
                // insert.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";


                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());


                // Logged after execution, so the logged text includes the appended SELECT.
                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);


            }
            catch (MySqlException Se) { throw; }
        }
        /// <summary>
        /// Rewrites both columns of the row whose Id matches. It returns true once the statement
        /// runs, even if no row matched, and false on a MySqlException.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE itemsupplieraccounts SET  " +
                                              " itemaccountid = '" + MySqlHelper.EscapeString(itemaccountid ?? "") + "', " +
                                              " theitemid = '" + MySqlHelper.EscapeString(theItemId ?? "") + "' " +
                                              " WHERE Id = '" + Id.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);

                return true;
            }
            catch (MySqlException Se) { }
            return false;

        }

        /// <summary>
        /// TRUNCATE empties the whole table and, in MySQL, also resets the auto-increment counter.
        /// Any error is swallowed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemsupplieraccounts;";

                MySQLClass.cmd1.ExecuteNonQuery();

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the row with this object's Id, then clears Id so the object no longer points at
        /// a row. If the delete throws, Id keeps its value.
        /// </summary>
        public void DeleteById()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM itemsupplieraccounts WHERE ID = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();

                Id = 0;

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns the first row whose theItemId equals the argument, or null when none matches;
        /// any further matches are ignored. Parameters are cleared first because cmd1 is shared and
        /// may still carry values from an earlier call.
        /// </summary>
        public static ItemSupplierAccounts retreiveItemsPairs(string ItemId)
        {
            ItemSupplierAccounts? acc = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemsupplieraccounts WHERE theItemId = ?ItemId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemId", ItemId));
            MySqlDataReader Rdr = MySQLClass.cmd1.ExecuteReader();
            if (Rdr.Read())
            {
                acc = new();

                acc.Id = Rdr.GetInt64(0);
                acc.itemaccountid = Rdr.GetValue<string>(1);
                acc.theItemId = Rdr.GetValue<string>(2);


            }
            Rdr.Close();
            return acc;


        }

        /// <summary>
        /// Collects every row whose id column equals the given value into a new list, which is
        /// empty when nothing matches.
        /// </summary>
        public static List<ItemSupplierAccounts> AllItemsPairs(string Id)
        {
            List<ItemSupplierAccounts> PAccsOs = new List<ItemSupplierAccounts>();
            MySQLClass.cmd1.CommandText = " SELECT *" +
                                          " FROM itemsupplieraccounts" +
                                          " WHERE id = ?Id;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Id", Id));
            MySqlDataReader Rdr = MySQLClass.cmd1.ExecuteReader();
            while (Rdr.Read())
            {
                var acc = new ItemSupplierAccounts
                {
                    Id = Rdr.GetInt64(0),
                    itemaccountid = Rdr.GetValue<string>(1),
                    theItemId = Rdr.GetValue<string>(2)
                };

                PAccsOs.Add(acc);
            }
            Rdr.Close();
            return PAccsOs;
        }

        /// <summary>
        /// Joins to items and accounts to return display columns with Arabic headings, sorted by
        /// the account-name alias. The inner joins drop pairs whose item or account row is absent.
        /// A blank AccId leaves out the WHERE and lists all pairs; otherwise only that account's
        /// pairs are returned. The parameter is added either way and is simply unused when the
        /// filter is absent.
        /// </summary>
        public static DataTable AllItemsPairsDT(string AccId)
        {
            MySQLClass.cmd1.CommandText = " SELECT Id AS 'الرقم',accountstring AS 'اسم الحساب',itemstring AS 'اسم الصنف',itemaccountid " +
                                          " FROM itemsupplieraccounts JOIN items ON itemid = theItemId " +
                                          " JOIN accounts ON accountid = itemaccountid " +
                                          ((string.IsNullOrWhiteSpace(AccId)) ? " " : " WHERE itemaccountid = ?AccId ") +
                                          "ORDER BY `اسم الحساب` ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId));

            var dt = new DataTable();
            var adap = new MySqlDataAdapter(MySQLClass.cmd1);
            adap.Fill(dt);
            return dt;
        }



        /// <summary>
        /// SELECT EXISTS yields a single row holding 1 or 0. The value is read as a string, and
        /// only "1" gives true; a MySqlException gives false.
        /// </summary>
        public bool CheckExistForItems(string ItemID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM itemsupplieraccounts WHERE theItemId = ?ItemID)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemID", ItemID));
                var Rdr = MySQLClass.cmd1.ExecuteReader();
                if (Rdr.HasRows)
                {
                    Rdr.Read();
                    string exi = Rdr.GetValue<string>(0);

                    Rdr.Close();
                    if (exi.Equals("1"))
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (MySqlException se) { }
            return false;


        }

    }

}
