/*
 * Stores item ids with an active flag in a MySQL table, reads them back, and answers whether an
 * item or any of its ancestors is flagged active. Item_Privilage walks the parent chain through
 * isactive and denies the privilege at the first active id. Each method uses the shared cmd1
 * command, except that isactive and Item_Privilage accept a caller-supplied one. Writes log their
 * SQL when Global.Vars.SaveQueries is set, and most methods swallow database errors and return
 * false.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using static GARDETIA.Classes.Database.MySQLClass;
using static GARDETIA.Classes.Database.DataReaderExtensions;
using static GARDETIA.Global.Functions;

namespace GARDETIA.Classes
{
    public class ItemLastPriceManage
    {
        public string theItemId { get; set; }
        public Boolean isActive { get; set; }

        /// <summary>
        /// theItemId is the primary key, so Replace overwrites an existing row for the same id
        /// instead of adding a second one.
        /// </summary>
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS ItemLastPriceManage (theItemId VARCHAR(30),isActive BOOL,PRIMARY KEY(theItemId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        public ItemLastPriceManage()
        {
            theItemId = "";
            isActive = false;
        }

        private static string Escape(string value)
        {
            return MySqlHelper.EscapeString(value ?? "");
        }

        public void Replace()
        {
            try
            {
                // isActive is concatenated as True or False, which MySQL accepts as its
                // case-insensitive boolean literals.
                cmd1.CommandText = "Replace INTO itemlastpricemanage VALUES ('" + Escape(theItemId) + "', " + isActive + ");";
                cmd1.ExecuteNonQuery();
                if (Global.Vars.SaveQueries)
                    SaveLogQueries(cmd1.CommandText);
            }
            catch (MySqlException) { }
        }
        public static void DeleteAll()
        {
            try
            {
                // Removes every row; any exception here is swallowed, not only MySqlException.
                cmd1.CommandText = "TRUNCATE TABLE itemlastpricemanage;";
                cmd1.ExecuteNonQuery();
                if (Global.Vars.SaveQueries)
                    SaveLogQueries(cmd1.CommandText);
            }
            catch { }
        }

        public bool Permenantdelete()
        {
            try
            {
                cmd1.CommandText = "DELETE FROM itemlastpricemanage WHERE theItemId = '" + Escape(theItemId) + "';";
                cmd1.ExecuteNonQuery();
                if (Global.Vars.SaveQueries)
                    SaveLogQueries(cmd1.CommandText);
                // Returns true even when no row matched, because the affected row count is not
                // checked.
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        public static Boolean isactive(string itemid, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            try
            {
                // A row that exists but is inactive returns nothing, so it gives false just as a
                // missing row does.
                cmd1.CommandText = "select isactive FROM itemlastpricemanage WHERE theItemId = '" + Escape(itemid) + "' and isactive = true;";
                var reader = cmd1.ExecuteReader();
                try { if (reader.HasRows) return true; }
                catch { }
                finally { reader.Close(); }
            }
            catch (MySqlException) { }
            return false;
        }

        public static Boolean Item_Privilage(string itemid, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            string myitem = itemid;
            // For example, item 12 with parent 5 whose parent is 0 checks 12, then 5, then 0, and
            // then stops. The loop ends only at an active id or at an empty or "0" id.
            while (true)
            {
                if (isactive(myitem, cmd1))
                    return false;
                if (myitem.Equals("") || myitem.Equals("0"))
                    break;
                myitem = Items.retreiveItemParent(myitem, cmd1);
            }
            return true;
        }

        public static List<ItemLastPriceManage> AllItemLastPriceManage()
        {
            List<ItemLastPriceManage> Fg = new List<ItemLastPriceManage>();

            // This method has no catch, so a MySqlException reaches the caller.
            cmd1.CommandText = " SELECT *  FROM itemlastpricemanage  Order By theItemId;";
            var reader = cmd1.ExecuteReader();
            while (reader.Read())
            {
                ItemLastPriceManage fagory = new ItemLastPriceManage();

                fagory.theItemId = reader.GetValue<string>(0);
                fagory.isActive = reader.GetBoolean(1);

                Fg.Add(fagory);
            }
            reader.Close();
            return Fg;
        }

        public Boolean CheckExistForItems(string ItemID)
        {
            try
            {
                cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM itemlastpricemanage WHERE theItemId = '" + Escape(ItemID) + "')";
                MySqlDataReader reader = cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    // EXISTS yields 1 or 0, which is read as a string and compared with "1".
                    string result = reader.GetValue<string>(0);
                    reader.Close();
                    if (result.Equals("1"))
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
    }
}
