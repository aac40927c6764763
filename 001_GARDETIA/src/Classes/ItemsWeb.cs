/*
 * Keeps one text Value per item id in the itemsweb table, keyed by theItemId. insert uses REPLACE,
 * so writing an id that already exists overwrites its row instead of failing. Every method uses
 * the shared MySQLClass.cmd1 with parameters, clearing old parameters where it adds new ones.
 */
using GARDETIA.Classes.Database;
using System.Collections.Generic;

using System.Data;
using MySql.Data.MySqlClient;
using System.Numerics;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One itemsweb row: theItemId is the primary key of up to 30 characters, and Value holds up to
    /// 400 characters, per StrQuery.
    /// </summary>
    public class ItemsWeb
    {
        public string theItemId { get; set; }
        public string Value { get; set; }

        public ItemsWeb()
        {
            theItemId = "";
            Value = "";
        }

        /// <summary>
        /// REPLACE removes any row with the same key before inserting, so this acts as
        /// insert-or-overwrite. Errors are rethrown to the caller.
        /// </summary>
        public void insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "REPLACE INTO itemsweb VALUES (?theItemId, ?Value);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Value", Value));

                MySQLClass.cmd1.ExecuteNonQuery();

            }
            catch { throw; }
        }
        /// <summary>
        /// Changes only Value for the matching id. It returns true once the statement runs, even
        /// when no row matches, and false on any exception.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE itemsweb SET  Value = ?Value" +
                                              " WHERE theItemId = ?theItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Value", Value));

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }


            return false;
        }

        /// <summary>
        /// Empties the table with TRUNCATE; errors are swallowed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemsweb;";

                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the row for the given id, if one exists; errors are swallowed.
        /// </summary>
        public static void DeleteById(string theItemId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM itemsweb WHERE theItemId = ?theItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theItemId", theItemId));
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }



        /// <summary>
        /// Returns the row for the id, or null when there is none; the primary key allows at most
        /// one match.
        /// </summary>
        public static ItemsWeb RetreiveObj(string itemid)
        {

            ItemsWeb? Obj = null;
            MySQLClass.cmd1.CommandText = " SELECT * FROM itemsweb where theitemid = ?itemid order by theItemId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemid", itemid));

            MySqlDataReader Rdr = MySQLClass.cmd1.ExecuteReader();
            if (Rdr.Read())
            {
                Obj = new();

                Obj.theItemId = Rdr.GetValue<string>(0);
                Obj.Value = Rdr.GetValue<string>(1);
            }
            Rdr.Close();
            return Obj;
        }


        /// <summary>
        /// Reads every itemsweb row, sorted by theItemId, into a new list; an empty table gives an
        /// empty list.
        /// </summary>
        public static List<ItemsWeb> AllItemsPropValue(string itemid)
        {
            var PItems = new List<ItemsWeb>();
            MySQLClass.cmd1.CommandText = " SELECT * FROM itemsweb order by theItemId;";

            MySqlDataReader Rdr = MySQLClass.cmd1.ExecuteReader();
            while (Rdr.Read())
            {
                var Objs = new ItemsWeb();
                Objs.theItemId = Rdr.GetValue<string>(0);
                Objs.Value = Rdr.GetValue<string>(1);

                PItems.Add(Objs);

            }
            Rdr.Close();
            return PItems;

        }

        /// <summary>
        /// Create statement for the table behind this class; nothing runs here, the string is only
        /// built.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS ItemsWeb (theItemId VARCHAR(30),Value VARCHAR(400),PRIMARY KEY(theItemId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }

}
