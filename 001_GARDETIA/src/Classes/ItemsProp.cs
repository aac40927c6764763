/*
 * Keeps the named properties defined for each item in the itemsprop table. insert adds one and
 * reads back its generated Id, while update and the delete methods change rows. The readers return
 * one property's name, the properties of one item, or every item's properties grouped per item.
 * All queries go through the shared MySQLClass.cmd1, so each call replaces its text and only one
 * may run at a time. StrQuery holds the table definition, whose column order (Id, theItemId, prop)
 * the positional reads depend on.
 */
using System;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using static GARDETIA.Global.Functions;
using System.Data.Common;

namespace GARDETIA.Classes
{
    public class ItemsProp
    {
        public long Id { get; set; }
        public string theItemId { get; set; }
        public string prop { get; set; }
        public ItemsPropValue dumpItemsPropValue { get; set; }
        public ItemsProp()
        {
            theItemId = prop = "";
        }

        /// <summary>
        /// The INSERT and SELECT LAST_INSERT_ID() run as one batch. The INSERT yields no result
        /// set, so ExecuteScalar returns the new Id, which is stored in Id. Passing null for Id
        /// lets AUTO_INCREMENT assign it, and errors propagate to the caller.
        /// </summary>
        public void insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "INSERT INTO itemsprop VALUES (null, @theItemId, @prop);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@prop", prop);
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Needs Id set by insert or by a read. Returns false on any exception, and true even when
        /// no row has that Id.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE itemsprop SET " +
                                                " theItemId = @theItemId, " +
                                                " prop = @prop " +
                                                " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@prop", prop);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// TRUNCATE empties the whole itemsprop table for every item, and any failure is ignored.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemsprop;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }

        }

        /// <summary>
        /// Deletes only this property row; no rows in itemspropvalue are touched here. Errors are
        /// ignored.
        /// </summary>
        public static void DeleteById(string Id)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM itemsprop WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty string when no row has that Id or when the query fails.
        /// </summary>
        public static string ItemsProName(string propid)
        {
            string ret = "";

            MySqlDataReader reader1 = null;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT prop " +
                                " FROM itemsprop where Id = @Id;";
            MySQLClass.cmd1.Parameters.AddWithValue("@Id", propid);

            try
            {
                reader1 = MySQLClass.cmd1.ExecuteReader();
                if (reader1.Read())
                {
                     ret = reader1.GetValue<string>(0);
                }
            }
            catch
            {
            }
            finally
            {
                if (reader1 != null)
                {
                    reader1.Close();
                }
            }

            return ret;

        }

        /// <summary>
        /// Relies on ORDER BY theitemid, which delivers the rows of one item together; a change of
        /// theItemId closes the current group. Example: rows (1,A), (2,A), (3,B) give [[1,2],[3]].
        /// The final Count check adds the last group and leaves the result empty for an empty
        /// table.
        /// </summary>
        public static List<List<ItemsProp>> AllItemsPro()
        {
            var list = new List<List<ItemsProp>>();
            MySQLClass.cmd1.CommandText = " SELECT * " +
                                " FROM itemsprop  order by theitemid,id;";
            var reader1 = MySQLClass.cmd1.ExecuteReader();
            string theparent = "";
            var lstNew = new List<ItemsProp>();
            while (reader1.Read())
            {
                var ifs = new ItemsProp();
                ifs.Id = reader1.GetInt64(0);
                ifs.theItemId = reader1.GetValue<string>(1);
                ifs.prop = reader1.GetValue<string>(2);
                if (theparent != "" && theparent != ifs.theItemId)
                {
                    list.Add(lstNew);
                    lstNew = new List<ItemsProp>();
                }
                lstNew.Add(ifs);
                theparent = ifs.theItemId;
            }
            if(lstNew.Count > 0) list.Add(lstNew);
            reader1.Close();
            return list;

        }
        /// <summary>
        /// Returns the item's properties sorted by Id; any exception reaches the caller.
        /// </summary>
        public static List<ItemsProp> AllItemsProByItemParent(string ItemParent)
        {
            var list = new List<ItemsProp>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT * " +
                                    " FROM itemsprop where theitemid = @ItemParent order by theitemid,id;";
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemParent", ItemParent);
            var reader1 = MySQLClass.cmd1.ExecuteReader();
            while (reader1.Read())
            {
                var ifs = new ItemsProp();
                ifs.Id = reader1.GetInt64(0);
                ifs.theItemId = reader1.GetValue<string>(1);
                ifs.prop = reader1.GetValue<string>(2);                 
                list.Add(ifs);
            }
            reader1.Close();
            return list;

        }
        /// <summary>
        /// Table definition; IF NOT EXISTS makes it have no effect when the table already exists.
        /// MyISAM tables do not support transactions.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS ItemsProp (Id BIGINT AUTO_INCREMENT," +
                                "theItemId VARCHAR(30)," +
                                "prop VARCHAR(200),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}
