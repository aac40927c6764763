/*
 * Looks up item records in the MySQL items table (and, for cost, the invoice tables) and returns
 * single fields, whole Items objects, search result lists or a DataTable. Each method writes
 * CommandText and parameters onto a MySqlCommand and runs it. The command is either one passed in
 * by the caller or one of the shared MySQLClass commands cmd1 and cmd3. On the normal path each
 * method closes its reader before returning, so the same command can run the next query.
 * Single-field lookups start from an empty string and keep it when no row matches, except
 * retreiveProp1 and retreiveItemCost, which fall back to "0"; object lookups return null. Values
 * reach the SQL as parameters, while column names and clause fragments picked in code are joined
 * into the text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using GARDETIA.Classes;
using GARDETIA.Global;
using System.Data;
using GARDETIA.Classes.Database;


namespace GARDETIA.Classes
{
    public partial class Items : ICloneable
    {
        /// <summary>
        /// Returns the ItemString of the item whose ItemId equals ID, or "" if none matches. With
        /// no command passed, it runs on the shared MySQLClass.cmd3.
        /// </summary>
        public static string retreiveItemString(string ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;
            string Itmname = "";
            cmd1.CommandText = "SELECT ItemString FROM items " +
                              "WHERE ItemId = ?ID LIMIT 1;";
            // The command is reused across methods, so clearing first leaves only ?ID bound
            // instead of parameters left over from an earlier query.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = cmd1.ExecuteReader();
            if (MyReader2.Read())
                Itmname = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return Itmname;
        }
        /// <summary>
        /// Same lookup as retreiveItemString, but matched on an exact barcode and always run on
        /// cmd3. When several items share the barcode, LIMIT 1 picks one with no ORDER BY, so which
        /// one comes back is not fixed.
        /// </summary>
        public static string retreiveItemStringByBarCode(string BarCode)
        {
            string Itmname = "";
            MySQLClass.cmd3.CommandText = "SELECT ItemString FROM items " +
                              "WHERE barcode = ?BarCode LIMIT 1;";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?BarCode", BarCode));
            MySqlDataReader MyReader2 = MySQLClass.cmd3.ExecuteReader();
            if (MyReader2.Read())
                Itmname = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return Itmname;
        }
        /// <summary>
        /// Returns the ItemId for an exact barcode, or "" when none matches, with the same
        /// single-row rule as retreiveItemStringByBarCode.
        /// </summary>
        public static string retreiveItemIdByBarCode(string BarCode)
        {
            string strid = "";
            MySQLClass.cmd3.CommandText = "SELECT ItemId FROM items " +
                              "WHERE barcode = ?BarCode LIMIT 1;";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?BarCode", BarCode));
            MySqlDataReader MyReader2 = MySQLClass.cmd3.ExecuteReader();
            if (MyReader2.Read())
                strid = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return strid;
        }
        /// <summary>
        /// Reads the ItemCost column stored on the item itself, defaulting to cmd1; unlike
        /// retreiveItemCost it computes nothing from invoices. The query has no LIMIT, and only the
        /// first row is read.
        /// </summary>
        public static string retreiveItemCost24(string ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            string cost = "";
            cmd1.CommandText = "SELECT ItemCost " +
                              " FROM items  " +
                              "WHERE itemid = ?ID; ";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = cmd1.ExecuteReader();
            if (MyReader2.Read())
                cost = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return cost;
        }
        public static string retreiveItemCost(string ID)
        {
            string cost = "";
            // Weighted average price over invoice lines of type Buy or ReturnBuy:
            // SUM(quantity*price)/SUM(quantity), rounded to 3 places. Example: lines of 10 at 2.0
            // and 5 at 3.5 give (20+17.5)/15 = 2.5. Aggregates without GROUP BY always return one
            // row; with no matching lines the sums are NULL, so IFNULL yields '0'. A zero total
            // quantity also gives NULL in MySQL and so '0'.
            MySQLClass.cmd1.CommandText = "SELECT theitemid, IFNULL(ROUND(SUM(quantity * price) / SUM(quantity) , 3),'0') AS cost " +
                            " FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid " +
                            " WHERE invoicetype IN('Buy', 'ReturnBuy') " +
                             "AND theitemid = ?ID; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            // Column 1 holds the cost; column 0 only echoes the item id.
            if (MyReader2.Read())
                cost = MyReader2.GetValue<string>(1);
            MyReader2.Close();
            return cost;
        }

        /// <summary>
        /// Free-text search for barcode or name entry, returning up to ten rows of name, id and
        /// barcode.
        /// </summary>
        public static List<string[]> BarcodeSearchString(string BarCodeString, bool EnableItemUnitEquivalent)
        {
            List<string[]> ReturnList = new List<string[]>();
            string ItemStringField = "ItemString";
            string ItemIdField     = "ItemId";
            string ItemBarCode     = "Barcode";
            string FromStr         = "Items";
            // With unit equivalents on, the inner join yields one row per unit of an item, and an
            // item without any itemunitequivalent row drops out. The name gets the unit appended,
            // and the barcode comes from the unit row.
            if (EnableItemUnitEquivalent)
            {
                ItemStringField = "CONCAT(ItemString,' ',iue.itemunit)";
                ItemBarCode = "iue.Barcode";
                FromStr = "Items JOIN itemunitequivalent AS iue ON itemid = iue.theitemid";
            }

            // The OR group matches when the input equals ItemId, or appears inside the barcode,
            // the name or prop6. The Replace call turns the name expression into the same
            // expression on prop6, unit suffix included in unit mode. It also matches when the
            // input starts with a stored barcode that itself begins with '*': stored "*12" matches
            // input "*12345", as '*' is literal in LIKE. The trailing ANDs then keep only rows
            // whose ItemType starts with 'a' and has at least two characters, whose itemid starts
            // with '0', and whose isActive is not 'N'; a NULL isActive is dropped too.
            MySQLClass.cmd3.CommandText = "SELECT " + ItemStringField + ", " + ItemIdField + ", IFNULL(" + ItemBarCode + ",'') " + Environment.NewLine +
            " FROM " + FromStr + " " + Environment.NewLine +
            " WHERE  " + Environment.NewLine +
             " (ItemId = ?BarCode OR " + ItemBarCode + " LIKE CONCAT('%', ?BarCode, '%')  OR " + ItemBarCode + " LIKE CONCAT('%', ?BarCode, '%') " + Environment.NewLine +

            " OR ((?BarCode LIKE CONCAT(" + ItemBarCode + ",'%' )  OR ?BarCode LIKE CONCAT(" + ItemBarCode + ",'%') ) AND  IFNULL(" + ItemBarCode + ",'') LIKE '*%') " + Environment.NewLine +

            " OR (" + ItemStringField + " LIKE CONCAT('%', ?BarCode, '%') OR " + ItemStringField + " LIKE CONCAT('%', ?BarCode, '%'))   " + Environment.NewLine +

            " OR (" + ItemStringField.Replace("ItemString", "prop6") + " LIKE CONCAT('%', ?BarCode, '%') OR " + ItemStringField.Replace("ItemString", "prop6") + " LIKE CONCAT('%', ?BarCode, '%')))  " + Environment.NewLine +

            " AND ItemType LIKE 'a_%' AND itemid LIKE '0%'  AND isActive != 'N' " + Environment.NewLine +
            " LIMIT 10; " + Environment.NewLine;
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?BarCode", BarCodeString));


            MySqlDataReader MyReader2 = MySQLClass.cmd3.ExecuteReader();
            while (MyReader2.Read())
            {
                // Index 0 is the display name, 1 the ItemId, 2 the barcode or "" when it is NULL.
                ReturnList.Add(new string[] { MyReader2.GetValue<string>(0), MyReader2.GetValue<string>(1), MyReader2.GetValue<string>(2) });
            }
            MyReader2.Close();
            return ReturnList;
        }
        /// <summary>
        /// Returns the itemnote of the item with that ItemId, or "" when no row matches.
        /// </summary>
        public static string retreiveItemNote(string ID)
        {
            string note = "";
            MySQLClass.cmd3.CommandText = "SELECT itemnote FROM items " +
                              "WHERE ItemId = ?ID LIMIT 1;";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = MySQLClass.cmd3.ExecuteReader();
            if (MyReader2.Read())
                note = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return note;


        }
        /// <summary>
        /// Finds an ItemId by exact name. With trimspace, both the stored ItemString and the input
        /// are trimmed, so stored "Apple " matches input " Apple"; without it, the two must compare
        /// equal under the column's collation. Any exception is swallowed, so a database error and
        /// an unknown name both return "".
        /// </summary>
        public static string retreiveItemId(string NAME, bool trimspace = false)
        {
            string note = "";
            MySqlDataReader MyReader2 = null;
            try
            {
                MySQLClass.cmd3.CommandText = $"SELECT ItemId FROM items WHERE {(trimspace ? "TRIM(ItemString)" : "ItemString")} " +
                             $" = {(trimspace ? "TRIM(?NAME)" : "?NAME")} LIMIT 1;";
                MySQLClass.cmd3.Parameters.Clear();
                MySQLClass.cmd3.Parameters.Add(new MySqlParameter("?NAME", NAME));
                MyReader2 = MySQLClass.cmd3.ExecuteReader();
                if (MyReader2.Read())
                    note = MyReader2.GetValue<string>(0);
                

            }
            catch (Exception)
            {
             
            }
            finally
            {
                // The null check covers an exception thrown before ExecuteReader returned a
                // reader.
                MyReader2?.Close();
            }
            
            return note;


        }
        /// <summary>
        /// Returns ItemParent for the given ItemId, on cmd3 unless a command is passed, or "" when
        /// not found.
        /// </summary>
        public static string retreiveItemParent(string Id, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd3;
            }
            string NOTE = "";
            cmd1.CommandText = "SELECT ItemParent FROM items " +
                              "WHERE ItemId  = ?Id LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?Id", Id));
            MySqlDataReader MyReader2 = cmd1.ExecuteReader();
            if (MyReader2.Read())
                NOTE = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return NOTE;


        }
        /// <summary>
        /// Returns the barcode for an ItemId, or "" when not found. The try/finally closes the
        /// reader even when reading the value throws.
        /// </summary>
        public static string retreiveItemBarcode(string ItmID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;
            string barcode = "";
            cmd1.CommandText = "SELECT barcode FROM items " + "WHERE itemid  = ?ItmID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ItmID", ItmID));
            MySqlDataReader MyReader2 = null;
            try
            {
                MyReader2 = cmd1.ExecuteReader();
                if (MyReader2.Read())
                    barcode = MyReader2.GetValue<string>(0);
            }
            finally
            {
                MyReader2?.Close();
            }
            return barcode;
        }
        /// <summary>
        /// Selects two columns but returns only column 0, the itemString, running on cmd1; "" when
        /// not found.
        /// </summary>
        public static string retreiveRaf(string ID)
        {
            string gal = "";
            MySQLClass.cmd1.CommandText = "SELECT itemString,itemid FROM items " +
                              "WHERE ItemId = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            if (MyReader2.Read())
                gal = MyReader2.GetValue<string>(0);
            MyReader2.Close();
            return gal;


        }
        /// <summary>
        /// Returns prop1 for the item, with "0" as the fallback when no row matches.
        /// </summary>
        public static string retreiveProp1(string ID)
        {
            string prop = "0";
            MySQLClass.cmd1.CommandText = "SELECT prop1 FROM items " +
                              "WHERE ItemId = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            if (MyReader2.Read())
                prop = MyReader2.GetValue<string>(0);

            // An empty or whitespace prop1, or a null from the reader, also becomes "0", so the
            // result is never empty.
            if (string.IsNullOrWhiteSpace(prop))
            {
                prop = "0";
            }

            MyReader2.Close();
            return prop;
        }
        /// <summary>
        /// Loads id and name of every item whose chrange is non-zero into a DataTable. Rows with a
        /// NULL chrange are left out as well, because NULL != 0 is not true in SQL.
        /// </summary>
        public static DataTable GetItemsForMenu()
        {
            MySQLClass.cmd1.CommandText = "SELECT itemid,itemstring FROM items where chrange !=0";
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // Fill places the single result set in the DataSet's first table.
            return ds.Tables[0];
        }
        /// <summary>
        /// Loads a full Items object, matching ID against either ItemId or ItemString, so a name
        /// works as well as an id. Returns null without querying for a null, empty or whitespace
        /// ID, and null when no row matches.
        /// </summary>
        public static Items retreiveItem(string ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 =  MySQLClass.cmd1;
            Items retItem = null;
            if (string.IsNullOrWhiteSpace(ID))
            {
                return retItem;
            }
            cmd1.CommandText = "SELECT * FROM items WHERE ItemId = ?ID OR ItemString =?ID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader MyReader2 = cmd1.ExecuteReader();
            // The finally closes the reader even when a column read throws.
            try
            {
            if (MyReader2.Read())
            {
                retItem = new Items();
                // Text columns use "as string", which turns a DBNull into null. The GetInt32 and
                // GetChar reads have no such guard, so a NULL in ExpDays, ItemDefStore, ItemMax,
                // ItemMin1, ItemMin2, ChRange or isActive throws. ItemCost falls back to 0.0
                // through its explicit IsDBNull check.
                retItem.ItemId  = MyReader2["ItemId"] as string;
                retItem.Barcode = MyReader2["Barcode"] as string;
                retItem.ExpDays = MyReader2.GetInt32(MyReader2.GetOrdinal("ExpDays"));
                retItem.ItemCost = (MyReader2.IsDBNull(MyReader2.GetOrdinal("ItemCost")) == true) ? 0.0 : MyReader2.GetDouble(MyReader2.GetOrdinal("ItemCost"));
                retItem.ItemUnit    = MyReader2.GetValue<string>(MyReader2.GetOrdinal("ItemUnit"));
                retItem.ItemDefStore = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemDefStore"));
                retItem.ItemParent = MyReader2["ItemParent"] as string;
                retItem.ItemMax = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMax"));
                retItem.ItemMin1 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin1"));
                retItem.ItemMin2 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin2"));
                retItem.ItemNote = MyReader2["ItemNote"] as string;
                retItem.ItemString = MyReader2["ItemString"] as string;
                retItem.ItemType = MyReader2["ItemType"] as string;
                retItem.ChRange = MyReader2.GetInt32(MyReader2.GetOrdinal("ChRange"));
                retItem.prop1 = MyReader2["prop1"] as string;
                retItem.prop2 = MyReader2["prop2"] as string;
                retItem.prop3 = MyReader2["prop3"] as string;
                retItem.prop4 = MyReader2["prop4"] as string;
                retItem.prop5 = MyReader2["prop5"] as string;
                retItem.prop6 = MyReader2["prop6"] as string;
                retItem.prop7 = MyReader2["prop7"] as string;
                retItem.prop8 = MyReader2["prop8"] as string;
                retItem.prop9 = MyReader2["prop9"] as string;
                retItem.isActive = MyReader2.GetChar(MyReader2.GetOrdinal("isActive"));
            }

            }
            finally
            {
                MyReader2.Close();
            }
            return retItem;
        }
        /// <summary>
        /// Same mapping as retreiveItem, but the ItemId-or-ItemString match must also have
        /// ItemParent equal to ParentID; returns null when none matches. There is no check for an
        /// empty ID here.
        /// </summary>
        public static Items retreiveItemAlmByParent(string ParentID, string ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            Items retItem = null;
            cmd1.CommandText = "SELECT * FROM items WHERE (ItemId = ?ID OR ItemString =?ID) AND ItemParent = ?ParentID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            cmd1.Parameters.Add(new MySqlParameter("?ParentID", ParentID));
            MySqlDataReader MyReader2 = cmd1.ExecuteReader();
            if (MyReader2.Read())
            {
                retItem = new Items();
                retItem.ItemId = MyReader2["ItemId"] as string;
                retItem.Barcode = MyReader2["Barcode"] as string;
                retItem.ExpDays = MyReader2.GetInt32(MyReader2.GetOrdinal("ExpDays"));
                retItem.ItemCost = (MyReader2.IsDBNull(MyReader2.GetOrdinal("ItemCost")) == true) ? 0.0 : MyReader2.GetDouble(MyReader2.GetOrdinal("ItemCost"));
                retItem.ItemUnit = MyReader2.GetValue<string>(MyReader2.GetOrdinal("ItemUnit"));
                retItem.ItemDefStore = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemDefStore"));
                retItem.ItemParent = MyReader2["ItemParent"] as string;
                retItem.ItemMax = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMax"));
                retItem.ItemMin1 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin1"));
                retItem.ItemMin2 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin2"));
                retItem.ItemNote = MyReader2["ItemNote"] as string;
                retItem.ItemString = MyReader2["ItemString"] as string;
                retItem.ItemType = MyReader2["ItemType"] as string;
                retItem.ChRange = MyReader2.GetInt32(MyReader2.GetOrdinal("ChRange"));
                retItem.prop1 = MyReader2["prop1"] as string;
                retItem.prop2 = MyReader2["prop2"] as string;
                retItem.prop3 = MyReader2["prop3"] as string;
                retItem.prop4 = MyReader2["prop4"] as string;
                retItem.prop5 = MyReader2["prop5"] as string;
                retItem.prop6 = MyReader2["prop6"] as string;
                retItem.prop7 = MyReader2["prop7"] as string;
                retItem.prop8 = MyReader2["prop8"] as string;
                retItem.prop9 = MyReader2["prop9"] as string;
                retItem.isActive = MyReader2.GetChar(MyReader2.GetOrdinal("isActive"));
            }

            MyReader2.Close();
            return retItem;
        }

        /// <summary>
        /// Finds one item whose barcode, or with byname its ItemString, contains any of several
        /// codes. The search is scoped to an exact itemid when one is given, and to ParentID
        /// otherwise. The searched text must be non-null, because Contains is called on it. error
        /// is set to true when more than one row matches but is never set to false, so the caller
        /// must start it at false.
        /// </summary>
        public static Items retreiveItemUsingBarCode(
    string ParentID,
    string BarcodeStr,
    string ItemString,
    ref bool error,
    MySqlCommand cmd1 = null,
    string itemid = "",
    bool byname = false)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            string codes = "";
            char SEP;
            string field;

            // byname swaps both the searched column and the text searched for; the separator is
            // HelperVars.SEP either way.
            if (byname)
            {
                field = "ItemString";
                SEP = HelperVars.SEP;
                BarcodeStr = ItemString;
            }
            else
            {
                SEP = HelperVars.SEP;
                field = "barcode";
            }

            cmd1.Parameters.Clear();
            // build the search condition, one LIKE per code
            if (BarcodeStr.Contains(SEP))
            {
                // Example with "111" and "222" joined by SEP: the loop builds "barcode like
                // CONCAT('%', ?code0, '%') OR barcode like CONCAT('%', ?code1, '%') OR " and binds
                // ?code0="111", ?code1="222". An empty piece, such as one left by a trailing SEP,
                // becomes '%%' and matches any non-NULL value.
                string[] split = BarcodeStr.Split(SEP);
                for (int i = 0; i < split.Length; i++)
                {
                    codes = codes + field + " like CONCAT('%', ?code" + i + ", '%') OR ";
                    cmd1.Parameters.Add(new MySqlParameter("?code" + i, split[i]));
                }
            }
            else
            {
                codes = codes + field + "  like CONCAT('%', ?code0, '%') OR ";
                cmd1.Parameters.Add(new MySqlParameter("?code0", BarcodeStr));
            }
            // remove last OR
            codes = codes.Substring(0, codes.Length - 3);
            // The Substring above cuts the trailing "OR " (three characters). The parentheses keep
            // the OR group apart from the AND added below.
            codes = "(" + codes + ")";

            Items retItem = null;
            // Both parameters are bound every time, though the SQL text refers to only one of
            // them.
            cmd1.Parameters.Add(new MySqlParameter("?itemid", itemid));
            cmd1.Parameters.Add(new MySqlParameter("?ParentID", ParentID));
            // The query has no LIMIT, so all matches come back and the second Read below can
            // detect more than one.
            cmd1.CommandText = "SELECT * FROM items WHERE " + codes + "  " + ((itemid != "") ? " AND itemid = ?itemid " : " AND itemparent = ?ParentID ") + ";";
            MySqlDataReader MyReader2 = cmd1.ExecuteReader();
            if (MyReader2.Read())
            {
                retItem = new Items();
                retItem.ItemId = MyReader2["ItemId"] as string;
                retItem.Barcode = MyReader2["Barcode"] as string;
                retItem.ExpDays = MyReader2.GetInt32(MyReader2.GetOrdinal("ExpDays"));
                retItem.ItemCost = (MyReader2.IsDBNull(MyReader2.GetOrdinal("ItemCost")) == true) ? 0.0 : MyReader2.GetDouble(MyReader2.GetOrdinal("ItemCost"));
                retItem.ItemUnit = MyReader2.GetValue<string>(MyReader2.GetOrdinal("ItemUnit"));
                retItem.ItemDefStore = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemDefStore"));
                retItem.ItemParent = MyReader2["ItemParent"] as string;
                retItem.ItemMax = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMax"));
                retItem.ItemMin1 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin1"));
                retItem.ItemMin2 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin2"));
                retItem.ItemNote = MyReader2["ItemNote"] as string;
                retItem.ItemString = MyReader2["ItemString"] as string;
                retItem.ItemType = MyReader2["ItemType"] as string;
                retItem.ChRange = MyReader2.GetInt32(MyReader2.GetOrdinal("ChRange"));
                retItem.prop1 = MyReader2["prop1"] as string;
                retItem.prop2 = MyReader2["prop2"] as string;
                retItem.prop3 = MyReader2["prop3"] as string;
                retItem.prop4 = MyReader2["prop4"] as string;
                retItem.prop5 = MyReader2["prop5"] as string;
                retItem.prop6 = MyReader2["prop6"] as string;
                retItem.prop7 = MyReader2["prop7"] as string;
                retItem.prop8 = MyReader2["prop8"] as string;
                retItem.prop9 = MyReader2["prop9"] as string;
                retItem.isActive = MyReader2.GetChar(MyReader2.GetOrdinal("isActive"));
            }
            // a second row means the search is ambiguous
            if (MyReader2.Read() && MyReader2.HasRows)
            {
                // The first row is still returned along with the flag; rows after the second are
                // never read.
                error = true;
            }
            MyReader2.Close();
            return retItem;
        }

        /// <summary>
        /// Looks for an item with exactly this barcode but a different ItemString, running on cmd1,
        /// and returns the first as an Items object, or null when none. A row whose itemstring is
        /// NULL never qualifies, because != against NULL is not true.
        /// </summary>
        public static Items retreiveItemByBarcode(string BarcodeStr, string ItemStr)
        {
            Items retItem = null;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM items WHERE Barcode = ?BarcodeStr AND itemstring != ?ItemStr;";
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BarcodeStr", BarcodeStr));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemStr", ItemStr));
            MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            if (MyReader2.Read())
            {
                // Same column mapping as retreiveItem, with the same NULL handling for text and
                // numeric columns.
                retItem = new Items();
                retItem.ItemId = MyReader2["ItemId"] as string;
                retItem.Barcode = MyReader2["Barcode"] as string;
                retItem.ExpDays = MyReader2.GetInt32(MyReader2.GetOrdinal("ExpDays"));
                retItem.ItemCost = (MyReader2.IsDBNull(MyReader2.GetOrdinal("ItemCost")) == true) ? 0.0 : MyReader2.GetDouble(MyReader2.GetOrdinal("ItemCost"));
                retItem.ItemUnit = MyReader2.GetValue<string>(MyReader2.GetOrdinal("ItemUnit"));
                retItem.ItemDefStore = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemDefStore"));
                retItem.ItemParent = MyReader2["ItemParent"] as string;
                retItem.ItemMax = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMax"));
                retItem.ItemMin1 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin1"));
                retItem.ItemMin2 = MyReader2.GetInt32(MyReader2.GetOrdinal("ItemMin2"));
                retItem.ItemNote = MyReader2["ItemNote"] as string;
                retItem.ItemString = MyReader2["ItemString"] as string;
                retItem.ItemType = MyReader2["ItemType"] as string;
                retItem.ChRange = MyReader2.GetInt32(MyReader2.GetOrdinal("ChRange"));
                retItem.prop1 = MyReader2["prop1"] as string;
                retItem.prop2 = MyReader2["prop2"] as string;
                retItem.prop3 = MyReader2["prop3"] as string;
                retItem.prop4 = MyReader2["prop4"] as string;
                retItem.prop5 = MyReader2["prop5"] as string;
                retItem.prop6 = MyReader2["prop6"] as string;
                retItem.prop7 = MyReader2["prop7"] as string;
                retItem.prop8 = MyReader2["prop8"] as string;
                retItem.prop9 = MyReader2["prop9"] as string;
                retItem.isActive = MyReader2.GetChar(MyReader2.GetOrdinal("isActive"));
            }

            MyReader2.Close();
            return retItem;
        }
    }
}
