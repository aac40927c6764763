/*
 * Persists stage rows of the itemshoesstages table, each holding a stage name, a cost, a MyItems
 * string and the RefItemId of the item it belongs to. Every method first rewrites the CommandText
 * and clears the parameters of the shared command MySQLClass.cmd1, so no other reader may be open
 * on that command while one of these runs. The instance methods insert, update and delete report
 * success as a bool and send MySqlException messages to the debug output instead of throwing. The
 * static readers return an empty list or 0 when nothing matches or the query fails.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;


namespace GARDETIA.Classes
{
    public class ItemsShoesStages
    {
        /// <summary>
        /// Row key: insert fills it from LAST_INSERT_ID, and update and delete use it as the WHERE
        /// key, so it stays 0 until the row has been inserted or read back.
        /// </summary>
        public Int64 ID { get; set; }
        public string StageName { get; set; }
        public double Cost { get; set; }
        public string MyItems { get; set; }
        public string RefItemId { get; set; }


        /// <summary>
        /// Empty strings let a fresh stage insert '' instead of NULL; StageName is left null, which
        /// insert also turns into "".
        /// </summary>
        public ItemsShoesStages()
        {
            MyItems = "";
            RefItemId = "";
        }
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO itemshoesstages(StageName,Cost,MyItems,RefItemId) VALUES (?StageName,?Cost,?MyItems,?RefItemId);";
                // The second statement runs in the same command, so ExecuteScalar returns the key
                // generated by the INSERT.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?StageName", StageName ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?Cost", Cost);
                MySQLClass.cmd1.Parameters.AddWithValue("?MyItems", MyItems ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?RefItemId", RefItemId ?? "");
                // Convert.ToInt64 turns the returned scalar into the Int64 key held by ID.
                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            return false;

        }
        public bool update()
        {
            try
            {
                // RefItemId is not in the SET list, so update keeps the stored owning item and
                // changes only name, cost and MyItems of the row chosen by ID.
                MySQLClass.cmd1.CommandText = "UPDATE itemshoesstages SET StageName = ?StageName, Cost = ?Cost, MyItems = ?MyItems WHERE Id = ?Id ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?StageName", StageName ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?Cost", Cost);
                MySQLClass.cmd1.Parameters.AddWithValue("?MyItems", MyItems ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", ID);

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            return false;
        }
        public bool delete()
        {
            try
            {
                // Hard delete by ID; a statement that matches no row still returns true because
                // the affected count is not checked.
                MySQLClass.cmd1.CommandText = "Delete from itemshoesstages WHERE Id = ?Id; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", ID);

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            return false;
        }
        public static List<ItemsShoesStages> retreiveItemsShoesStages(string RefItemId = "")
        {
            List<ItemsShoesStages> AllStages = new List<ItemsShoesStages>();
            MySqlDataReader Reader = null;
            try
            {
                // Columns are read by position below, so the table must list StageName, Cost,
                // MyItems, RefItemId and Id in that order. The default "" matches stages stored
                // with an empty RefItemId.
                MySQLClass.cmd1.CommandText = "SELECT * FROM itemshoesstages WHERE RefItemId = ?RefItemId ORDER BY id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?RefItemId", RefItemId ?? "");
                Reader = MySQLClass.cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    ItemsShoesStages MystageTemp = new ItemsShoesStages();
                    MystageTemp.StageName = Reader.GetValue<string>(0);
                    MystageTemp.Cost = Reader.GetDouble(1);
                    MystageTemp.MyItems = Reader.GetValue<string>(2);
                    MystageTemp.RefItemId = Reader.GetValue<string>(3);
                    MystageTemp.ID = Reader.GetInt64(4);
                    AllStages.Add(MystageTemp);
                }
            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            finally
            {
                // Closing in finally frees cmd1's connection for the next command even after a
                // failed read.
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return AllStages;
        }
        public static double retreiveItemsShoesStagesCost(string RefItemId = "", string Stage = "")
        {
            double Result = 0;
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT Cost FROM itemshoesstages WHERE RefItemId = ?RefItemId and StageName = ?StageName;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?RefItemId", RefItemId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?StageName", Stage ?? "");
                Reader = MySQLClass.cmd1.ExecuteReader();
                // Only the first matching row is used; if no row has that RefItemId and StageName,
                // Result stays 0, the same value a stage costing 0 returns.
                if (Reader.Read())
                {
                    Result = Reader.GetDouble(0);
                }

            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Result;
        }

    }
}
