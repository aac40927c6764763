/*
 * ItemUnit mirrors one row of the itemunit table, holding its Id and unitString. The instance
 * methods insert, update and delete that row, and the static methods read every row. All of them
 * share the single command MySQLClass.cmd1. Each one overwrites its CommandText and clears its
 * parameters, and each reader is closed before the method returns.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDETIA.Classes
{
    public class ItemUnit
    {
        // Attribute
        public int Id { get; set; }
        public string unitString { get; set; }
        // End Attribut

        public ItemUnit()
        {
            unitString = "";
        }

        public bool insert()
        {
            try
            {


                // Clearing first matters because cmd1 is shared, and leftover parameters from an
                // earlier call would otherwise be sent again.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO itemunit (unitString) VALUES (@unitString);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@unitString", unitString);
                Id = System.Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.Parameters.Clear();


                return true;
            }
            catch (MySqlException e)
            {
                // On failure the parameters are still cleared, so the next user of cmd1 starts
                // empty.
                MySQLClass.cmd1.Parameters.Clear();
            }

            return false;
        }

        /// <summary>
        /// Returns true even when no row has this Id, since the affected-row count is not checked.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE itemunit SET "
                     + " unitString = @unitString where Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@unitString", unitString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);



                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();

                return true;
            }
            catch (MySqlException e)
            {
                MySQLClass.cmd1.Parameters.Clear();
            }
            return false;
        }

        /// <summary>
        /// As with update, a missing Id still gives true.
        /// </summary>
        public bool delete()
        {
            try
            {
          


                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " Delete From itemunit where id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);



                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();

                return true;
            }
            catch (MySqlException e)
            {
                MySQLClass.cmd1.Parameters.Clear();
            }
            return false;
        }

        // All ItemUnits
        public static List<string> AllItemUnit()
        {
            List<string> all = new List<string>();

            MySQLClass.cmd1.CommandText = "Select unitString from itemunit";

            // The reader must be closed before cmd1 runs another command.
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                all.Add(reader.GetValue<string>(0));
            }

            reader.Close();
            return all;
        }

        public static List<ItemUnit> AllItemUnitsObj()
        {
            List<ItemUnit> all = new List<ItemUnit>();

            MySQLClass.cmd1.CommandText = "Select * from itemunit;";

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                ItemUnit unit = new ItemUnit();

                unit.Id = reader.GetInt32(reader.GetOrdinal("Id"));
                // A NULL column gives null here, not the empty string the constructor sets.
                unit.unitString = reader["unitString"] as string;

                all.Add(unit);
            }

            reader.Close();
            return all;
        }
        // End
    }
}
