/*
 * Loads, saves and deletes rows of the MySQL items table as Items objects, and answers related
 * questions: whether an item exists, how many items there are, stock and sold quantities from
 * invoice lines, and the next free child id under a category. Category rows have ItemType
 * 'c_cont', and other rows point to their category through ItemParent. Every method runs on the
 * shared MySQLClass.cmd1 unless a command is passed in, and each overwrites its CommandText and,
 * in most cases, its parameters. Calls on one command must therefore run one at a time, and each
 * reader must be closed before the next call on that connection.
 */
#nullable disable
using System;
using System.Collections.Generic;
using SharpCompress;
using GARDETIA.Global;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System.Threading.Tasks;
using System.Data;

namespace GARDETIA.Classes
{
    #region items

    public partial class Items : ICloneable
    {

        /// <summary>
        /// Returns non-category items whose ItemId starts with theID. Optional barcode substring
        /// filters narrow the result, and a non-empty accID keeps only items that appear on that
        /// account's purchase invoices.
        /// </summary>
        public static List<Items> allItemsListOf(string theID, string accID = "", string incBCode = "", string excBCode = "")
        {
            List<Items> products = new List<Items>();
            MySqlDataReader reader = null;
            try
            {
                // Collects the optional barcode conditions as extra AND clauses with bound values;
                // the surrounding % makes both filters substring matches, so incBCode "45" matches
                // barcodes "1456" and "45".
                string sqlQuerry = "";
                // cmd1 is shared, so parameters left over from an earlier call are dropped before
                // new ones are added.
                MySQLClass.cmd1.Parameters.Clear();
                if (!string.IsNullOrWhiteSpace(incBCode))
                {
                    sqlQuerry += " AND barcode LIKE @incBCode ";
                    MySQLClass.cmd1.Parameters.AddWithValue("@incBCode", "%" + incBCode + "%");
                }
                if (!string.IsNullOrWhiteSpace(excBCode))
                {
                    sqlQuerry += " AND barcode NOT LIKE @excBCode ";
                    MySQLClass.cmd1.Parameters.AddWithValue("@excBCode", "%" + excBCode + "%");
                }
                // A prefix match: theID "12" becomes "12%" and matches 12, 120 and 12005. Child
                // ids are built by appending digits to the parent id, so nested descendants match
                // as well.
                MySQLClass.cmd1.Parameters.AddWithValue("@theID", theID + "%");
                // Only an exact empty string skips the purchase filter; a null accID takes the
                // else branch and is bound as "".
                if (accID == "")
                {

                    MySQLClass.cmd1.CommandText = "SELECT * FROM items Where ItemType <> \'c_cont\' and Itemid like @theID " + sqlQuerry + ";";
                }
                else
                {
                    MySQLClass.cmd1.Parameters.AddWithValue("@accID", accID ?? "");
                    // Keeps items that occur on at least one invoicesdet line whose invoice has
                    // invoiceType 'Buy' and theAccountID equal to accID.
                    MySQLClass.cmd1.CommandText = "SELECT * FROM items Where ItemType <> \'c_cont\' and Itemid like @theID " + sqlQuerry + " AND itemid IN (SELECT DISTINCT theitemid FROM invoicesdet WHERE theinvoiceid IN(SELECT DISTINCT invoiceid FROM invoices WHERE theAccountID = @accID AND invoiceType = 'Buy'));";

                }


                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {


                    // Text columns read with "as string" become null when the column is NULL. The
                    // GetInt32, GetDouble and GetChar reads throw on NULL instead, and here that
                    // ends the loop through the catch below.
                    Items item = new Items();
                    item.ItemId = reader["ItemId"] as string;
                    item.Barcode = reader["Barcode"] as string;
                    item.ExpDays = reader.GetInt32(reader.GetOrdinal("ExpDays"));
                    item.ItemCost = reader.GetDouble(reader.GetOrdinal("ItemCost"));
                    item.ItemUnit = reader.GetValue<string>(reader.GetOrdinal("ItemUnit"));
                    item.ItemDefStore = reader.GetInt32(reader.GetOrdinal("ItemDefStore"));
                    item.ItemParent = reader["ItemParent"] as string;
                    item.ItemMax = reader.GetInt32(reader.GetOrdinal("ItemMax"));
                    item.ItemMin1 = reader.GetInt32(reader.GetOrdinal("ItemMin1"));
                    item.ItemMin2 = reader.GetInt32(reader.GetOrdinal("ItemMin2"));
                    item.ItemNote = reader["ItemNote"] as string;
                    item.ItemString = reader["ItemString"] as string;
                    item.ItemType = reader["ItemType"] as string;
                    item.ChRange = reader.GetInt32(reader.GetOrdinal("ChRange"));
                    item.prop1 = reader["prop1"] as string;
                    item.prop2 = reader["prop2"] as string;
                    item.prop3 = reader["prop3"] as string;
                    item.prop4 = reader["prop4"] as string;
                    item.prop5 = reader["prop5"] as string;
                    item.prop6 = reader["prop6"] as string;
                    item.prop7 = reader["prop7"] as string;
                    item.prop8 = reader["prop8"] as string;
                    item.prop9 = reader["prop9"] as string;
                    item.isActive = reader.GetChar(reader.GetOrdinal("isActive"));


                    //fill List
                    products.Add(item);
                }
                reader.Close();
            }
            catch (Exception)
            {
                // Any failure, whether in the query or in mapping a row, is swallowed, and the
                // method returns the items read before the failure, which may be none.
                if (reader != null) reader.Close();
            }
            return products;
        }

        /// <summary>
        /// Returns all category rows ordered by barcode. The barcode argument is not a value: it is
        /// inserted as raw SQL after the type condition, so it must be empty or a clause such as
        /// one starting with AND.
        /// </summary>
        public static List<Items> allCats(string barcode = "")
        {
            List<Items> products = new List<Items>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM items Where ItemType = 'c_cont' " + barcode + " order by barcode;";
            // The query runs before the try, so if it throws there is no reader to close.
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
            while (reader.Read())
            {


                Items item = new Items();
                item.ItemId = reader["ItemId"] as string;
                item.Barcode = reader["Barcode"] as string;
                item.ExpDays = reader.GetInt32(reader.GetOrdinal("ExpDays"));
                item.ItemCost = reader.GetDouble(reader.GetOrdinal("ItemCost"));
                item.ItemUnit = reader.GetValue<string>(reader.GetOrdinal("ItemUnit"));
                item.ItemDefStore = reader.GetInt32(reader.GetOrdinal("ItemDefStore"));
                item.ItemParent = reader["ItemParent"] as string;
                item.ItemMax = reader.GetInt32(reader.GetOrdinal("ItemMax"));
                item.ItemMin1 = reader.GetInt32(reader.GetOrdinal("ItemMin1"));
                item.ItemMin2 = reader.GetInt32(reader.GetOrdinal("ItemMin2"));
                item.ItemNote = reader["ItemNote"] as string;
                item.ItemString = reader["ItemString"] as string;
                item.ItemType = reader["ItemType"] as string;
                item.ChRange = reader.GetInt32(reader.GetOrdinal("ChRange"));
                item.prop1 = reader["prop1"] as string;
                item.prop2 = reader["prop2"] as string;
                item.prop3 = reader["prop3"] as string;
                item.prop4 = reader["prop4"] as string;
                item.prop5 = reader["prop5"] as string;
                item.prop6 = reader["prop6"] as string;
                item.prop7 = reader["prop7"] as string;
                item.prop8 = reader["prop8"] as string;
                item.prop9 = reader["prop9"] as string;
                item.isActive = reader.GetChar(reader.GetOrdinal("isActive"));


                //fill List
                products.Add(item);
            }
            }
            finally { reader.Close(); }
            return products;
        }

        /// <summary>
        /// Returns non-category items under one category, found either by parent id or, when name
        /// is given, by ItemParentString through a join on touchinvoiceitem. The result can be
        /// limited to one isActive value, and barcode is appended as raw SQL.
        /// </summary>
        public static List<Items> allItemsCat(string catId, string name = "", char isactive = '\0', string barcode = "")
        {
            List<Items> products = new List<Items>();
            MySql.Data.MySqlClient.MySqlDataReader reader;
            string sqlComand;
            MySQLClass.cmd1.Parameters.Clear();
            // '\0' means no activity filter, so the @isactive parameter and its clause are added
            // only for a real flag such as 'Y' or 'N'.
            if (isactive != '\0') MySQLClass.cmd1.Parameters.AddWithValue("@isactive", isactive.ToString());
            if (string.IsNullOrWhiteSpace(name))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@catId", catId ?? "");
                sqlComand = "SELECT * FROM items Where ItemType <> \'c_cont\' AND ItemParent = @catId " + ((isactive != '\0') ? " AND isActive = @isactive " : "") + barcode;
            }
            else
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@name", name);
                // The join on touchinvoiceitem keeps only items that have a matching theitemid row
                // there, and SELECT * then returns that table's columns too.
                sqlComand = "SELECT * FROM items join touchinvoiceitem on theitemid = itemid Where ItemType <> \'c_cont\' AND ItemParentString = @name " + ((isactive != '\0') ? " AND isActive = @isactive " : "") + barcode;
            }
            // No space is added before "order by", so a non-empty barcode fragment must end in
            // whitespace; the built-in fragments already end with a space.
            sqlComand += "order by barcode;";
            MySQLClass.cmd1.CommandText = sqlComand;
            reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
            while (reader.Read())
            {


                Items item = new Items();
                item.ItemId = reader["ItemId"] as string;
                item.Barcode = reader["Barcode"] as string;
                item.ExpDays = reader.GetInt32(reader.GetOrdinal("ExpDays"));
                item.ItemCost = reader.GetDouble(reader.GetOrdinal("ItemCost"));
                item.ItemUnit = reader.GetValue<string>(reader.GetOrdinal("ItemUnit"));
                item.ItemDefStore = reader.GetInt32(reader.GetOrdinal("ItemDefStore"));
                item.ItemParent = reader["ItemParent"] as string;
                item.ItemMax = reader.GetInt32(reader.GetOrdinal("ItemMax"));
                item.ItemMin1 = reader.GetInt32(reader.GetOrdinal("ItemMin1"));
                item.ItemMin2 = reader.GetInt32(reader.GetOrdinal("ItemMin2"));
                item.ItemNote = reader["ItemNote"] as string;
                item.ItemString = reader["ItemString"] as string;
                item.ItemType = reader["ItemType"] as string;
                item.ChRange = reader.GetInt32(reader.GetOrdinal("ChRange"));
                item.prop1 = reader["prop1"] as string;
                item.prop2 = reader["prop2"] as string;
                item.prop3 = reader["prop3"] as string;
                item.prop4 = reader["prop4"] as string;
                item.prop5 = reader["prop5"] as string;
                item.prop6 = reader["prop6"] as string;
                item.prop7 = reader["prop7"] as string;
                item.prop8 = reader["prop8"] as string;
                item.prop9 = reader["prop9"] as string;
                item.isActive = reader.GetChar(reader.GetOrdinal("isActive"));


                //fill List
                products.Add(item);
            }
            }
            finally { reader.Close(); }
            return products;
        }

        /// <summary>
        /// Maps each listed item id to the sum of quantity over all its invoicesdet lines, summed
        /// with their stored sign and regardless of invoice type.
        /// </summary>
        public static Dictionary<string, double> DicItemsQuantity(string itemids)
        {
            Dictionary<string, double> products = new Dictionary<string, double>();
            // itemids goes straight into IN (...) and must be a comma-separated list already
            // written as SQL values. An empty string gives IN (), which MySQL rejects, so the call
            // throws. The LEFT JOIN with IFNULL gives items with no invoice lines a quantity of 0.
            string sqlComand = $@"SELECT it.itemid,IFNULL(SUM(idet.quantity),0) AS qnt ,it.barcode
                        FROM( SELECT * FROM items Where itemid in ({itemids}) ) AS it
                        LEFT JOIN invoicesdet AS idet ON it.itemid = idet.theitemid
                        GROUP BY it.itemid
                        ";
            sqlComand += "order by barcode;";
            MySQLClass.cmd1.CommandText = sqlComand;
            MySql.Data.MySqlClient.MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                // Column 0 is itemid and column 1 is qnt. GROUP BY itemid yields one row per id,
                // so Dictionary.Add never sees a duplicate key.
                products.Add(reader.GetValue<string>(0), reader.GetDouble(1));
            }
            reader.Close();

            return products;
        }

        /// <summary>
        /// Substring search on ItemString over every row, categories included, ordered by ItemId.
        /// </summary>
        public static List<Items> allItemsSearched(string name = "")
        {

            List<Items> products = new List<Items>();
            MySQLClass.cmd1.Parameters.Clear();
            // An empty name gives "%%", which matches every row whose ItemString is not NULL.
            MySQLClass.cmd1.Parameters.AddWithValue("@name", "%" + name + "%");
            MySQLClass.cmd1.CommandText = "SELECT * FROM items Where ItemString LIKE @name order by itemid;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
            while (reader.Read())
            {


                Items item = new Items();
                item.ItemId = reader["ItemId"] as string;
                item.Barcode = reader["Barcode"] as string;
                item.ExpDays = reader.GetInt32(reader.GetOrdinal("ExpDays"));
                item.ItemCost = reader.GetDouble(reader.GetOrdinal("ItemCost"));
                item.ItemUnit = reader.GetValue<string>(reader.GetOrdinal("ItemUnit"));
                item.ItemDefStore = reader.GetInt32(reader.GetOrdinal("ItemDefStore"));
                item.ItemParent = reader["ItemParent"] as string;
                item.ItemMax = reader.GetInt32(reader.GetOrdinal("ItemMax"));
                item.ItemMin1 = reader.GetInt32(reader.GetOrdinal("ItemMin1"));
                item.ItemMin2 = reader.GetInt32(reader.GetOrdinal("ItemMin2"));
                item.ItemNote = reader["ItemNote"] as string;
                item.ItemString = reader["ItemString"] as string;
                item.ItemType = reader["ItemType"] as string;
                item.ChRange = reader.GetInt32(reader.GetOrdinal("ChRange"));
                item.prop1 = reader["prop1"] as string;
                item.prop2 = reader["prop2"] as string;
                item.prop3 = reader["prop3"] as string;
                item.prop4 = reader["prop4"] as string;
                item.prop5 = reader["prop5"] as string;
                item.prop6 = reader["prop6"] as string;
                item.prop7 = reader["prop7"] as string;
                item.prop8 = reader["prop8"] as string;
                item.prop9 = reader["prop9"] as string;
                item.isActive = reader.GetChar(reader.GetOrdinal("isActive"));


                //fill List
                products.Add(item);
            }
            }
            finally { reader.Close(); }
            return products;
        }


        /// <summary>
        /// Writes this object as a new items row and reports success as a bool. Passing cmd1 runs
        /// the insert on the caller's command, and on whatever connection or transaction it
        /// carries, instead of the shared one.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            try
            {
                // The ?-prefixed placeholders are named parameters in MySQL Connector/NET, so the
                // order of the Add calls below does not have to follow the column list.
                cmd1.CommandText = " INSERT INTO items (ItemId,ItemString,Barcode,ItemType,ItemCost,ItemUnit,ItemParent,ItemDefStore,ItemMax,ItemMin1,ItemMin2,ExpDays,ItemNote,ChRange,prop1,prop2,prop3,prop4,prop5,prop6,prop7,prop8,prop9,isActive) " +
                                     "VALUES (?ItemId,?ItemString,?Barcode,?ItemType,?ItemCost,?ItemUnit,?ItemParent,?ItemDefStore,?ItemMax,?ItemMin1,?ItemMin2,?ExpDays,?ItemNote,?ChRange,?prop1,?prop2,?prop3,?prop4,?prop5,?prop6,?prop7,?prop8,?prop9,?isActive);";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?Barcode", MySqlDbType.VarChar)).Value = Barcode;
                cmd1.Parameters.Add(new MySqlParameter("?ExpDays", MySqlDbType.Int32)).Value = ExpDays;
                cmd1.Parameters.Add(new MySqlParameter("?ItemCost", MySqlDbType.Double)).Value = ItemCost;
                cmd1.Parameters.Add(new MySqlParameter("?ItemUnit", MySqlDbType.VarChar)).Value = ItemUnit;
                cmd1.Parameters.Add(new MySqlParameter("?ItemDefStore", MySqlDbType.Int32)).Value = ItemDefStore;
                cmd1.Parameters.Add(new MySqlParameter("?ItemParent", MySqlDbType.VarChar)).Value = ItemParent;
                cmd1.Parameters.Add(new MySqlParameter("?ItemId", MySqlDbType.VarChar)).Value = ItemId;
                cmd1.Parameters.Add(new MySqlParameter("?ItemMax", MySqlDbType.Int32)).Value = ItemMax;
                cmd1.Parameters.Add(new MySqlParameter("?ItemMin1", MySqlDbType.Int32)).Value = ItemMin1;
                cmd1.Parameters.Add(new MySqlParameter("?ItemMin2", MySqlDbType.Int32)).Value = ItemMin2;
                cmd1.Parameters.Add(new MySqlParameter("?ItemNote", MySqlDbType.Text)).Value = ItemNote;
                cmd1.Parameters.Add(new MySqlParameter("?ItemString", MySqlDbType.VarChar)).Value = ItemString;
                cmd1.Parameters.Add(new MySqlParameter("?ItemType", MySqlDbType.VarChar)).Value = ItemType;
                cmd1.Parameters.Add(new MySqlParameter("?ChRange", MySqlDbType.Int32)).Value = ChRange;
                cmd1.Parameters.Add(new MySqlParameter("?prop1", MySqlDbType.VarChar)).Value = prop1;
                cmd1.Parameters.Add(new MySqlParameter("?prop2", MySqlDbType.VarChar)).Value = prop2;
                cmd1.Parameters.Add(new MySqlParameter("?prop3", MySqlDbType.VarChar)).Value = prop3;
                cmd1.Parameters.Add(new MySqlParameter("?prop4", MySqlDbType.VarChar)).Value = prop4;
                cmd1.Parameters.Add(new MySqlParameter("?prop5", MySqlDbType.VarChar)).Value = prop5;
                cmd1.Parameters.Add(new MySqlParameter("?prop6", MySqlDbType.VarChar)).Value = prop6;
                cmd1.Parameters.Add(new MySqlParameter("?prop7", MySqlDbType.VarChar)).Value = prop7;
                cmd1.Parameters.Add(new MySqlParameter("?prop8", MySqlDbType.VarChar)).Value = prop8;
                cmd1.Parameters.Add(new MySqlParameter("?prop9", MySqlDbType.VarChar)).Value = prop9;
                // The char flag is bound as a VarChar, so 'N' is stored as the one-character
                // string "N".
                cmd1.Parameters.Add(new MySqlParameter("?isActive", MySqlDbType.VarChar)).Value = isActive;

                cmd1.ExecuteNonQuery();
                return true;
            }

            catch (Exception)
            {

            }
            // Reached after any exception, so false does not tell the caller which step failed.
            return false;
        }

        /// <summary>
        /// Reports whether any row has the given text as its ItemId, ItemString or prop6, so one
        /// value is checked against all three columns at once.
        /// </summary>
        public static bool CheckExist(string ItemString)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemString", ItemString ?? "");
                // SELECT EXISTS returns a single row holding 1 or 0, so HasRows is true whenever
                // the query succeeds.
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM items WHERE ItemId = @ItemString OR ItemString = @ItemString OR prop6 = @ItemString)";
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    // Only a MySqlException is caught, and it gives false; other exceptions reach
                    // the caller.
                    int exists = reader.GetInt32(0);
                    reader.Close();

                    if (exists == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (MySqlException exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Counts all rows in items, categories included, on the given command or the shared one.
        /// The query runs asynchronously, but the rows are read synchronously.
        /// </summary>
        public static async Task<long> getCountofItems(MySqlCommand cmd = null)
        {
            long count = 0;
            if (cmd == null) cmd = MySQLClass.cmd1;
            cmd.CommandText = "select count(*) FROM items;";
            System.Data.Common.DbDataReader reader = await cmd.ExecuteReaderAsync();
            while (reader.Read())
            {
                // COUNT(*) is a BIGINT, hence GetInt64. If no row is read, the count stays 0.
                count = reader.GetInt64(0);
            }
            reader.Close();
            return count;
        }

        /// <summary>
        /// Soft delete: blanks the stored barcode and marks the row inactive without removing it.
        /// Only isActive is updated on this object; its in-memory Barcode keeps the old value.
        /// </summary>
        public bool Temporarydelete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", this.ItemId ?? "");
                MySQLClass.cmd1.CommandText = " UPDATE items " +
                "SET  Barcode = '', " +
                " isActive = 'N' " +
                " WHERE ItemId = @ItemId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                // Set only after the UPDATE succeeds, so a failed call leaves the object
                // unchanged.
                isActive = 'N';
                return true;
            }
            catch (MySqlException exception)
            {

            }

            return false;
        }
        /// <summary>
        /// Same soft delete by id, on a caller's command or the shared one. It returns true
        /// whenever the UPDATE runs, even if no row has that ItemId.
        /// </summary>
        public static bool Temporarydelete(string ItemId, MySqlCommand cmd = null)
        {
            if (cmd == null) cmd = MySQLClass.cmd1;
            try
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                cmd.CommandText = " UPDATE items " +
                "SET  Barcode = '', " +
                " isActive = 'N' " +
                " WHERE ItemId = @ItemId;";
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException exception)
            {

            }

            return false;
        }
        /// <summary>
        /// Removes the row outright. It returns true even when no row matched, and a MySqlException
        /// gives false.
        /// </summary>
        public static bool Permenantdelete(string ItemId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                MySQLClass.cmd1.CommandText = "DELETE FROM items WHERE ItemId = @ItemId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Get the next id of an item based on its parent id, using a MySqlCommand
        /// </summary>
        /// <param name="parentID">Parent Category ID</param>
        /// <param name="cmd1">MySqlCommand to execute, use null for default</param>
        /// <returns>the new item id</returns>
        public static string getNextIdOf(string parentID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            long minID = 0; string id = "";
            // Source of left-padding zeros: each id is rebuilt to the width of a reference id so
            // that leading zeros survive the trip through long.
            string zeros = "00000000000000000000000000000000000000000000000000000000000000000000000";
            try
            {
                // The returned value is parsed as the number of digits a child adds to its
                // parent's id. If parsing fails, or if digits is 0 (Substring with -1 throws),
                // minID stays 0 and id stays "".
                int digits = int.Parse(Functions.GetVal("Chrange", "items", "ItemId", parentID, cmd1));
                // Builds the first possible child id. For parent "12" with 3 digits this gives
                // "12" + "00" + "1" = "12001", so minID is 12001.
                id = parentID + zeros.Substring(0, digits - 1) + "1";
                minID = long.Parse(id);
            }
            catch { }

            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@parentID", parentID ?? "");
            // Children are read in ItemId order, which is numeric order only while all child ids
            // have the same length.
            cmd1.CommandText = "SELECT ItemId FROM items where ItemParent = @parentID ORDER BY ItemId ASC;";
            MySqlDataReader reader = null;

            try
            {
                reader = cmd1.ExecuteReader();
                bool exit = false;
                long oldNumber = 0;
                if (reader.Read()) oldNumber = reader.GetInt64(0);
                // If the lowest existing child is not the first possible id, that first id is free
                // and is returned. This also covers a parent with no children, where oldNumber
                // stays 0.
                if (minID == oldNumber)
                {
                    while (reader.Read())
                    {
                        // Walks the sorted children and takes the first gap. For 12001, 12002,
                        // 12004 the step from 12002 to 12004 is 2, so 12003 is chosen.
                        if (reader.GetInt64(0) - oldNumber > 1)
                        {
                            exit = true;
                            oldNumber += 1;
                            break;
                        }
                        oldNumber = reader.GetInt64(0);
                        // Remembers the last contiguous id as text, so its length sets the padding
                        // width later.
                        id = reader.GetValue<string>(0);
                    }
                }
                else
                {
                    exit = true; oldNumber = minID;
                }
                if (exit)
                {
                    // Left-pads the number back to the reference length. With parent "01" and 2
                    // digits, minID is 101, and it is padded to 4 characters as "0101".
                    id = zeros.Substring(0, id.Length - oldNumber.ToString().Length) + oldNumber.ToString();
                    return id;
                }
            }
            catch { }
            finally { if (reader != null) reader.Close(); }
            // Reached when the children have no gap or the scan failed. It takes one plus the
            // largest child id; with no children, it takes the parent id followed by ChRange
            // zeros, so "12" with 3 gives 12000 + 1. The @parentID parameter bound above is still
            // on the command.
            cmd1.CommandText = "SELECT 1 + IFNULL( MAX( ItemId ) ,  CONCAT(@parentID,(SELECT Repeat('0',ChRange) FROM items WHERE ItemId = @parentID LIMIT 1)) ) FROM items WHERE ItemParent =  @parentID LIMIT 1;";
            string count = Convert.ToString(cmd1.ExecuteScalar());
            // Pads the result to the reference width. If the result is longer than id, for example
            // because id stayed "", Substring gets a negative length and throws.
            id = zeros.Substring(0, id.Length - count.Length) + count;
            return id;
        }

        /// <summary>
        /// Sums the absolute quantities of one item's invoice lines on Sell and ReturnBuy invoices
        /// dated between date1 and date2 inclusive, rounded to one decimal and returned as text.
        /// </summary>
        public static string GetSoldQntBetweenDates(string itmID, DateTime date1, DateTime date2)
        {
            string totalSellQ = "0.0";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itmID", itmID ?? "");
            // ABS makes the sign of the stored quantity irrelevant. DATE() compares only the
            // calendar day, and the bounds are written into the SQL with
            // HelperVars.DateOnlyFormat, which must produce a date MySQL can parse. If date1 is
            // later than date2, BETWEEN matches nothing and the sum falls back to 0.
            MySQLClass.cmd1.CommandText = "SELECT ROUND(IFNULL(SUM(ABS(IFNULL(idet.quantity, 0))),0), 1) AS 'sellQuan' " +
                " FROM invoicesdet AS idet LEFT JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid " +
                "WHERE idet.theitemid = @itmID AND inv.invoicetype IN ('Sell', 'ReturnBuy') " +
                $" AND DATE(inv.invoicedate) BETWEEN DATE('{date1.ToString(HelperVars.DateOnlyFormat)}') AND DATE('{date2.ToString(HelperVars.DateOnlyFormat)}') ";
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    // The aggregate always returns one row, so the "0.0" default is kept only if
                    // Read finds no row. Query errors are not caught here.
                    totalSellQ = reader.GetValue<string>(0);
                }
            }
            finally
            {
                if (reader != null) reader.Close();
            }
            return totalSellQ;
        }

        /// <summary>
        /// Returns one newline-terminated message per failed rule, or an empty string when the item
        /// passes: a blank ItemString fails, and so does a negative ItemCost.
        /// </summary>
        public string checkValidationErrors()
        {
            string errors = "";

            if (string.IsNullOrWhiteSpace(this.ItemString)) errors += "لا يمكن أن يكون إسم الصنف فارغاً.\n";
            // A cost of exactly zero is allowed; only values below zero are reported.
            if (this.ItemCost < 0.00) errors += "لا يمكن أن يكون سعر الصنف أقل من صفر.\n";

            return errors;
        }
    }
    #endregion
}
