/*
 * Stores property values for items in the itemspropvalue table, each row pairing an item, a
 * numeric Prop and a text Value under a generated Id. It uses the shared MySQLClass.cmd1 the same
 * way ItemsProp does, so calls must not overlap. StrQuery gives the column order Id, theItemId,
 * Prop, Value that the positional reads in AllItemsPropValue rely on.
 */
using System;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using static GARDETIA.Global.Functions;
using System.Data.Common;

namespace GARDETIA.Classes
{
    public class ItemsPropValue
    {
        public long Id { get; set; }
        public string theItemId { get; set; }
        public long Prop { get; set; }
        public string Value { get; set; }

        public ItemsPropValue()
        {
            theItemId = "";
            Prop = 0;
            Value = "";
        }

        /// <summary>
        /// Uses the same INSERT plus LAST_INSERT_ID batch as ItemsProp.insert. Prop is written into
        /// the SQL text as digits rather than passed as a parameter, and errors propagate.
        /// </summary>
        public void insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "INSERT INTO itemspropvalue VALUES (null, @theItemId, '" + Prop.ToString() + "', @Value);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Value", Value);
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rewrites the theItemId, Prop and Value columns of the row with this Id. Returns false on
        /// any exception, and true even when no row matched.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE itemspropvalue SET " +
                                                " theItemId = @theItemId, " +
                                                " Prop = '" + Prop.ToString() + "', " +
                                                " Value = @Value " +
                                                " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Value", Value);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Clears every value of every item; failures are ignored.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemspropvalue;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }

        }

        /// <summary>
        /// Deletes one value row by its Id. Errors are ignored, so the caller cannot tell whether
        /// anything was removed.
        /// </summary>
        public static void DeleteById(string Id)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM itemspropvalue WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the item's values sorted by Id; any exception reaches the caller and skips the
        /// Close call.
        /// </summary>
        public static List<ItemsPropValue> AllItemsPropValue(string itemid)
        {
            var list = new List<ItemsPropValue>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT * " +
                                " FROM itemspropvalue where theItemId = @theItemId order by id;";
            MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", itemid);
            var reader1 = MySQLClass.cmd1.ExecuteReader();
            while (reader1.Read())
            {
                var ifs = new ItemsPropValue();
                ifs.Id = reader1.GetInt64(0);
                ifs.theItemId = reader1.GetValue<string>(1);
                ifs.Prop = reader1.GetInt64(2);
                ifs.Value = reader1.GetValue<string>(3);

                list.Add(ifs);
            }
            reader1.Close();
            return list;

        }
        /// <summary>
        /// Value allows up to 400 characters, twice the width of a property name in ItemsProp.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS ItemsPropValue (Id BIGINT AUTO_INCREMENT," +
                                "theItemId VARCHAR(30)," +
                                "Prop BIGINT," +
                                "Value VARCHAR(400),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}
