/*
 * Maps the itemstypes table, where each item type has an ItemTypeId key, a display string, four
 * one-character tags, an OrderNum used for sorting and an isActive flag that this code sets to 'Y'
 * or 'N'. Instance methods write a single row, and static methods read, export, wipe, repair or
 * probe the table. Most calls rewrite the shared command MySQLClass.cmd1 and need no other reader
 * to be open on it; the two export methods can take a separate command instead. Removing one type
 * is a soft delete that sets isActive to 'N', which AllItemsType then hides unless asked, while
 * DeleteAll removes every row.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public class ItemsTypes
    {
        public string ItemTypeId { get; set; }
        public string ItemTypeString { get; set; }
        public char isActive { get; set; }
        public char Tag1 { get; set; }
        public char Tag2 { get; set; }
        public char Tag3 { get; set; }
        public char Tag4 { get; set; }
        public int OrderNum { get; set; }

        /// <summary>
        /// (int)'2' is 50 and casting it back gives '2', so every tag of a new type starts as the
        /// character '2'. New types also start active with OrderNum 1.
        /// </summary>
        public ItemsTypes()
        {
            int DefaultTag = (int)'2';
            Tag4 = (char)DefaultTag;
            Tag3 = (char)DefaultTag;
            Tag2 = (char)DefaultTag;
            Tag1 = (char)DefaultTag;
            OrderNum = 1;
            isActive = 'Y';
        }
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO itemstypes (ItemTypeId,ItemTypeString,Tag1,Tag2,Tag3,Tag4,OrderNum,isActive) " +
                 "VALUES (?ItemTypeId, ?ItemTypeString, ?Tag1, ?Tag2, ?Tag3, ?Tag4, ?OrderNum, ?isActive);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemTypeId", ItemTypeId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemTypeString", ItemTypeString ?? "");
                // Each char is sent as a one-character string.
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag1", Tag1.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag2", Tag2.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag3", Tag3.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag4", Tag4.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?OrderNum", OrderNum);
                MySQLClass.cmd1.Parameters.AddWithValue("?isActive", isActive.ToString());
                MySQLClass.cmd1.ExecuteNonQuery();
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
                // ItemTypeId is the key and stays unchanged; every other column is overwritten
                // with the current property values.
                MySQLClass.cmd1.CommandText = " UPDATE itemstypes SET " +
                    " ItemTypeString = ?ItemTypeString, " +
                    " isActive = ?isActive, " +
                    " Tag1 = ?Tag1, " +
                    " Tag2 = ?Tag2, " +
                    " Tag3 = ?Tag3, " +
                    " Tag4 = ?Tag4, " +
                    " OrderNum = ?OrderNum " +
                " WHERE ItemTypeId = ?ItemTypeId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemTypeString", ItemTypeString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?isActive", isActive.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag1", Tag1.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag2", Tag2.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag3", Tag3.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Tag4", Tag4.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?OrderNum", OrderNum);
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemTypeId", ItemTypeId ?? "");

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
                // Soft delete: the row stays in the table and only its flag changes, so
                // AllItemsType() no longer returns it.
                MySQLClass.cmd1.CommandText = " UPDATE itemstypes SET " +
                    " isActive = 'N' " +
                " WHERE ItemTypeId = ?ItemTypeId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemTypeId", ItemTypeId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                // The instance is updated to match, so the caller sees the new state without
                // reloading; this runs only after the statement succeeded.
                this.isActive = 'N';
                return true;
            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Removes every row, active or not. The bare catch swallows any exception type, not only
        /// MySqlException, and reports it as false.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From itemstypes;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        public static ItemsTypes retreiveItemsType(string ID)
        {
            // No try block here, so query and reader errors propagate to the caller.
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemstypes WHERE ItemTypeId = ?ItemTypeId LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeId", ID));
            var Reader = MySQLClass.cmd1.ExecuteReader();
            ItemsTypes Result = new ItemsTypes();
            // When no row matches, the result keeps the constructor defaults and a null
            // ItemTypeId, so callers detect a missing type by checking ItemTypeId, not the result
            // itself.
            if (Reader.Read())
            {
                Result.ItemTypeId = ID;
                // as string yields null for a NULL column instead of throwing.
                Result.ItemTypeString = Reader["ItemTypeString"] as string;
                Result.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));
                Result.Tag1 = Reader.GetChar(Reader.GetOrdinal("Tag1"));
                Result.Tag2 = Reader.GetChar(Reader.GetOrdinal("Tag2"));
                Result.Tag3 = Reader.GetChar(Reader.GetOrdinal("Tag3"));
                Result.Tag4 = Reader.GetChar(Reader.GetOrdinal("Tag4"));
                Result.OrderNum = Reader.GetInt32(Reader.GetOrdinal("OrderNum"));
            }
            Reader.Close();
            return Result;
        }
        public static List<ItemsTypes> AllItemsType(bool include_InActive = false)
        {
            List<ItemsTypes> Result = new List<ItemsTypes>();
            // The isActive filter is added only when include_InActive is false; rows come back in
            // ascending OrderNum order either way.
            MySQLClass.cmd1.CommandText = "SELECT * FROM  itemstypes " +
                (include_InActive ? "" : " WHERE isActive = 'Y'") + "ORDER BY OrderNum;";
            var Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                ItemsTypes Temp = new ItemsTypes();
                Temp.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));
                Temp.ItemTypeId = Reader.GetValue<string>(Reader.GetOrdinal("ItemTypeId"));
                Temp.ItemTypeString = Reader["ItemTypeString"] as string;
                Temp.Tag1 = Reader.GetChar(Reader.GetOrdinal("Tag1"));
                Temp.Tag2 = Reader.GetChar(Reader.GetOrdinal("Tag2"));
                Temp.Tag3 = Reader.GetChar(Reader.GetOrdinal("Tag3"));
                Temp.Tag4 = Reader.GetChar(Reader.GetOrdinal("Tag4"));
                Temp.OrderNum = Reader.GetInt32(Reader.GetOrdinal("OrderNum"));
                Result.Add(Temp);
            }
            Reader.Close();
            return Result;
        }
        public async static Task<List<ItemsTypes>> ExportItemsTypesData(MySqlCommand cmd1)
        {
            // A null command falls back to the shared MySQLClass.cmd1.
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            DbDataReader Reader = null;
            try
            {
                string query = " SELECT ItemTypeId,ItemTypeString,Tag1,Tag2,Tag3,Tag4,OrderNum,isActive " +
                               " FROM itemstypes ;";
                List<ItemsTypes> Result = new List<ItemsTypes>();
                cmd1.CommandText = query;
                // Only opening the reader is awaited; the rows themselves are read with
                // synchronous Read calls.
                Reader = await cmd1.ExecuteReaderAsync();
                while (Reader.Read())
                {
                    ItemsTypes model = new ItemsTypes();
                    model.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));
                    model.ItemTypeId = Reader.GetValue<string>(Reader.GetOrdinal("ItemTypeId"));
                    model.ItemTypeString = Reader["ItemTypeString"] as string;
                    model.Tag1 = Reader.GetChar(Reader.GetOrdinal("Tag1"));
                    model.Tag2 = Reader.GetChar(Reader.GetOrdinal("Tag2"));
                    model.Tag3 = Reader.GetChar(Reader.GetOrdinal("Tag3"));
                    model.Tag4 = Reader.GetChar(Reader.GetOrdinal("Tag4"));
                    model.OrderNum = Reader.GetInt32(Reader.GetOrdinal("OrderNum"));
                    Result.Add(model);
                }
                // Successful reads return a list, possibly empty; the catch below leads to the
                // final null, so callers must treat null as failure and an empty list as no rows.
                return Result;
            }
            catch
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return null;
        }
        public static string AndroidItemsTypesData(MySqlCommand cmd1)
        {
            MySqlDataReader Reader = null;
            string Result = "";
            try
            {
                string query = " SELECT ItemTypeId,ItemTypeString,Tag1,Tag2,Tag3,Tag4,OrderNum,isActive " +
                               " FROM itemstypes ;";
                if (cmd1 == null)
                {
                    MySQLClass.cmd1.CommandText = query;
                    Reader = MySQLClass.cmd1.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = query;
                    Reader = cmd1.ExecuteReader();
                }
                // Each row becomes its eight fields, read as strings in SELECT order (ItemTypeId,
                // ItemTypeString, Tag1 to Tag4, OrderNum, isActive), joined by SEPD2 and followed
                // by SEPR2. Two rows therefore give row1 SEPR2 row2 SEPR2 before trimming.
                while (Reader.Read()) Result += Reader.GetValue<string>(0) + HelperVars.SEPD2 + Reader.GetValue<string>(1) + HelperVars.SEPD2 + Reader.GetValue<string>(2) + HelperVars.SEPD2 + Reader.GetValue<string>(3) + HelperVars.SEPD2 +
                       Reader.GetValue<string>(4) + HelperVars.SEPD2 + Reader.GetValue<string>(5) + HelperVars.SEPD2 + Reader.GetValue<string>(6) + HelperVars.SEPD2 + Reader.GetValue<string>(7) + HelperVars.SEPR2;
                // The last character, taken from the final SEPR2, is cut off. A table with no rows
                // gives a single space instead of an empty string, while an exception can leave ""
                // or a partly built, untrimmed string.
                if (!Result.Equals("")) Result = Result.Substring(0, Result.Length - 1); else Result = " ";
            }
            catch
            {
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
        public static void Repair()
        {
            try
            {
                // Asks MySQL to repair the table; the result set is ignored and any error is
                // swallowed.
                MySQLClass.cmd1.CommandText = "REPAIR TABLE itemstypes;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        public static bool CheckExist(string ItemTypeId)
        {
            try
            {
                // The same value is compared with both the key and the display string, so this is
                // true when the text is already used as either. EXISTS always yields one row
                // holding 1 or 0.
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM itemstypes WHERE ItemTypeId = ?ItemTypeId OR ItemTypeString = ?ItemTypeId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?ItemTypeId", ItemTypeId ?? "");
                var Res = MySQLClass.cmd1.ExecuteReader();
                if (Res.HasRows)
                {
                    Res.Read();
                    int Result = Res.GetInt32(0);
                    Res.Close();
                    // A 0 from EXISTS falls through to return false, as does any MySqlException.
                    if (Result == 1) return true;
                }
                return false;
            }
            catch (MySqlException ex)
            {
                Debug.Write("\nquery error: " + ex.Message);
            }
            return false;

        }
    }

}
