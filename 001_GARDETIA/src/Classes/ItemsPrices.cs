/*
 * Reads and writes rows of the itemsprices table, where each row holds a sell price, buy price and
 * equation for one item, unit and price list. Nearly every method builds SQL text, sets it on the
 * shared MySQLClass.cmd1 (cmd3 for the export readers) or on a command passed in, and runs it.
 * Because each call overwrites that command's CommandText, calls on the same command must not
 * interleave. Instance methods insert, Replace and update write the object's own fields. Static
 * methods return rows as objects, DataTables or delimited strings. Error handling differs by
 * method: some rethrow, some return false or null, and some ignore the error.
 */
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using System.Windows.Forms;
namespace GARDETIA.Classes
{
    /// <summary>
    /// One price row; update locates it by PriceListId, ItemId and itemunit together.
    /// </summary>
    public class ItemsPrices
    {
        public Int64 PriceListId { get; set; }
        public string ItemId { get; set; }
        public Double SellPrice { get; set; }
        public Double BuyPrice { get; set; }
        public string itemunit { get; set; }
        public string Equation { get; set; }
        /// <summary>
        /// Unit and equation start as empty strings and PriceListId as -1; ItemId stays null, which
        /// EscapeValue turns into an empty string when written.
        /// </summary>
        public ItemsPrices()
        {
            this.PriceListId = -1;
            this.itemunit = "";
            this.Equation = "";
        }
        /// <summary>
        /// Null becomes an empty string. Any other value goes through MySqlHelper.EscapeString,
        /// which backslash-escapes quotes and similar characters so the value can sit inside single
        /// quotes in the SQL text.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }
        /// <summary>
        /// IsBuy picks the column: true writes BuyPrice, false writes SellPrice. PriceVal is
        /// written as quoted text, and MySQL converts it to the column's type.
        /// </summary>
        public static void UpdateItemPrice(bool IsBuy, string PriceVal, string ItemId, string itemunit = "")
        {
            try
            {
                var FieldToUpdate = "SellPrice";
                if (IsBuy)
                {
                    FieldToUpdate = "BuyPrice";
                }
                // A blank or whitespace unit drops the unit filter. For example, itemunit ""
                // updates every unit row of the item in list 1, while "box" updates only the box
                // row.
                var Stringitemunit = (string.IsNullOrWhiteSpace(itemunit) ? "" : $" AND itemunit = '{EscapeValue(itemunit)}' ");
                // Only price list 1 is changed here, whatever other lists exist. Any error is
                // passed on to the caller.
                MySQLClass.cmd1.CommandText = $"UPDATE itemsprices SET {FieldToUpdate} = '{EscapeValue(PriceVal)}' WHERE ItemId = '{EscapeValue(ItemId)}' AND PriceListId = '1' {Stringitemunit};";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { throw; }
        }
        /// <summary>
        /// Renames the item in every price list and unit. The query is logged after
        /// ExecuteNonQuery, so a failing statement throws before it is logged.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = $"UPDATE itemsprices SET ItemId = '{EscapeValue(NewId)}' WHERE ItemId = '{EscapeValue(OldId)}';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// TRUNCATE empties the whole table for every price list. In MySQL it commits implicitly
        /// and cannot be rolled back inside a transaction.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = $"TRUNCATE TABLE itemsprices;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// COUNT(*) always yields exactly one row, so the loop runs once; count would stay 0 only
        /// if no row came back.
        /// </summary>
        public static Int64 getCountofItemPrices()
        {
            Int64 count = 0;
            MySQLClass.cmd1.CommandText = "select count(*) FROM itemsprices;";
            MySqlDataReader dr1 = MySQLClass.cmd1.ExecuteReader();
            while (dr1.Read())
            {
                count = dr1.GetInt64(0);
            }
            dr1.Close();
            return count;
        }
        /// <summary>
        /// Returns null when no row matches. An optional command lets the caller run the query on a
        /// command other than the shared cmd1.
        /// </summary>
        public static ItemsPrices retreiveItemsPrice(Int64 PriceListID, string ItemID, string itemunit = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            ItemsPrices newitem = null;
            var Stringitemunit = (string.IsNullOrWhiteSpace(itemunit) ? "" : $" AND itemunit = '{EscapeValue(itemunit)}' ");
            // With a blank unit and no ORDER BY, LIMIT 1 may return any of the item's unit rows in
            // that list, so the query does not fix which unit comes back.
            cmd1.CommandText = $@"SELECT * FROM itemsprices WHERE PriceListId = {PriceListID} AND ItemId = '{EscapeValue(ItemID)}' {Stringitemunit} LIMIT 1;";
            MySqlDataReader Dr1 = cmd1.ExecuteReader();
            while (Dr1.Read())
            {
                newitem = new ItemsPrices();
                newitem.PriceListId = Dr1.GetInt64(Dr1.GetOrdinal("PriceListId"));
                // The 'as string' cast gives null rather than throwing when the column holds
                // DBNull.
                newitem.ItemId = Dr1["ItemId"] as string;
                newitem.SellPrice = Dr1.GetDouble(Dr1.GetOrdinal("SellPrice"));
                newitem.BuyPrice = Dr1.GetDouble(Dr1.GetOrdinal("BuyPrice"));
                newitem.itemunit = Dr1.GetValue<string>(Dr1.GetOrdinal("itemunit"));
                newitem.Equation = Dr1.GetValue<string>(Dr1.GetOrdinal("Equation"));
            }
            Dr1.Close();
            return newitem;
        }
        /// <summary>
        /// Deletes the item's rows in all price lists and units. It returns false only for
        /// MySqlException; any other exception reaches the caller.
        /// </summary>
        public static bool Permenantdelete(string ItemId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = $"DELETE FROM itemsprices WHERE ItemId = '{EscapeValue(ItemId)}';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                }
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Returns an empty list, never null, when the price list has no rows; rows come back
        /// sorted by ItemId.
        /// </summary>
        public static List<ItemsPrices> retreiveItemsPriceList(Int64 PriceListID)
        {
            List<ItemsPrices> tempUnits = new List<ItemsPrices>();
            MySQLClass.cmd1.CommandText = $"SELECT * FROM itemsprices WHERE PriceListId = {PriceListID} ORDER BY ItemId";
            MySqlDataReader Dr1 = MySQLClass.cmd1.ExecuteReader();
            while (Dr1.Read())
            {
                ItemsPrices newitem = new ItemsPrices();
                newitem.PriceListId = Dr1.GetInt64(Dr1.GetOrdinal("PriceListId"));
                newitem.ItemId = Dr1["ItemId"] as string;
                newitem.SellPrice = Dr1.GetDouble(Dr1.GetOrdinal("SellPrice"));
                newitem.BuyPrice = Dr1.GetDouble(Dr1.GetOrdinal("BuyPrice"));
                newitem.itemunit = Dr1.GetValue<string>(Dr1.GetOrdinal("itemunit"));
                newitem.Equation = Dr1.GetValue<string>(Dr1.GetOrdinal("Equation"));
                tempUnits.Add(newitem);
            }
            Dr1.Close();
            return tempUnits;
        }
        /// <summary>
        /// Builds a price-editing grid for one list. It shows item text, unit, sell price, buy
        /// price and item id, plus an isEdit column that is always '0'. An ItemId that is blank or
        /// "0" means no item filter.
        /// </summary>
        public static DataTable GetPriceListDetails(string PriceListId, string ItemId)
        {
            string Stringitemid = "";
            if (!string.IsNullOrWhiteSpace(ItemId) && ItemId != "0")
            {
                Stringitemid = $" AND i.itemid = '{EscapeValue(ItemId)}' ";
                // For an item of type c_cont, the filter switches to the items whose itemparent
                // equals this id, so the grid shows the container's children instead of the row
                // for that id.
                if (Items.retreiveItemType(ItemId).Equals("c_cont"))
                {
                    Stringitemid = $" AND itemparent = '{EscapeValue(ItemId)}' ";
                }
            }
            // When the option is "Y", rows come from itemunitequivalent, one per item unit, and
            // prices are matched on unit too. Otherwise there is one row per item, using
            // items.itemunit. LEFT JOIN keeps items with no price in the list: their sell price
            // shows as '' and buy price as '0'.
            if (SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y"))
            {
                MySQLClass.cmd1.CommandText = @"SELECT i.itemstring,iu.itemunit,CONCAT(IFNULL(ip.sellprice,'')),CONCAT(IFNULL(ip.buyprice,'0')),iu.theitemid,'0' AS isEdit " + Environment.NewLine +
                @" FROM itemunitequivalent AS iu " + Environment.NewLine +
                @" LEFT JOIN items AS i ON i.itemid = iu.theitemid " + Environment.NewLine +
                @" LEFT JOIN itemsprices AS ip ON ip.itemid = iu.theitemid AND ip.itemunit = iu.itemunit " + @"AND ip.pricelistid = '" + EscapeValue(PriceListId) + @"' WHERE 1=1 " + Stringitemid;
            }
            else
            {
                MySQLClass.cmd1.CommandText = @"SELECT i.itemstring,i.itemunit,concat(ifnull(ip.sellprice,'')),concat(ifnull(ip.buyprice,'0')),i.itemid,'0' isEdit " + Environment.NewLine +
                @" FROM items AS i " + Environment.NewLine +
                @" LEFT JOIN itemsprices AS ip ON ip.itemid = i.itemid AND ip.pricelistid = '" + EscapeValue(PriceListId) + "' " + Environment.NewLine +
                @" WHERE 1=1 " + Environment.NewLine + Stringitemid;
            }
            MySqlDataAdapter dataadapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = null;
            try
            {
                ds = new DataSet();
                dataadapter.Fill(ds);

            }
            catch
            {
                // Returns null when the fill fails, so callers must check for null before using
                // the table.
                return null;
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns one row per price list holding this item, with the list name, list type and
        /// prices. The item filter sits in the ON clause, which has the same effect as WHERE for an
        /// inner join. A blank unit keeps all units, so a list can appear once per unit.
        /// </summary>
        public static DataTable GetListPricesItemUnit(string ItemId, string Unit = "", MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.cmd1;

            string forUnit = "";
            if (!string.IsNullOrWhiteSpace(Unit))
                forUnit = $" AND itp.`itemunit` = '{EscapeValue(Unit)}' ";

            cmd.CommandText = $"SELECT p.priceliststring,sellprice,buyprice,pricelisttype" +
            $"{Environment.NewLine}FROM itemsprices AS itp JOIN pricelists AS p{Environment.NewLine}ON itp.pricelistid = p.pricelistid{Environment.NewLine}" +
            $" AND itemid = '{EscapeValue(ItemId)}' {forUnit} ";

            MySqlDataAdapter dataadapter = new MySqlDataAdapter(cmd);
            DataTable ds = null;
            try
            {
                ds = new DataTable();
                dataadapter.Fill(ds);
            }
            catch
            {
                return null;
            }

            return ds;
        }

        /// <summary>
        /// Appends rows to the caller's table without clearing it, so repeated calls add
        /// duplicates. dt must already have at least four columns that accept strings.
        /// </summary>
        public static void GetItemPrices(string PriceListID, System.Data.DataTable dt, string ItemCont = "")
        {
            // The buy price column is shown only when the Invoice-Item-Cost privilege is "T".
            // Otherwise the query selects the literal '****' in its place, keeping the column
            // count at four.
            string Showpriceforitems = (HelperVars.PrivilegesTable["Invoice-Item-Cost"].ToString() == "T") ? "itp.buyprice" : "'****'";
            MySQLClass.cmd1.CommandText = $"SELECT itp.itemid,itemstring,itp.sellprice," + Showpriceforitems + " FROM itemsprices as itp JOIN items ON itp.ItemID = items.ItemId WHERE PriceListId = '" + EscapeValue(PriceListID) + "' " +
                (string.IsNullOrWhiteSpace(ItemCont) || ItemCont.Trim().Equals("0") ? "" : " AND items.ItemParent = '" + EscapeValue(ItemCont) + "' ") +
            " AND items.itemtype != 'c_cont' ORDER BY itp.ItemId";
        
            MySqlDataReader dr1 = MySQLClass.cmd1.ExecuteReader();
            while (dr1.Read())
            {
                dt.Rows.Add(dr1.GetValue<string>(0), dr1.GetValue<string>(1), dr1.GetValue<string>(2), dr1.GetValue<string>(3));
            }
            dr1.Close();
        }
        /// <summary>
        /// Numbers are written with ToString() and are not quoted. A MySqlException, such as a
        /// duplicate key, is ignored, so the caller gets no sign whether a row was written.
        /// </summary>
        public void insert(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            try
            {
                cmd1.CommandText = " INSERT INTO itemsprices(PriceListId,ItemId,SellPrice,BuyPrice,itemunit,Equation)  VALUES ('"
                 + PriceListId.ToString() + "', '" + EscapeValue(ItemId) + "'," + SellPrice.ToString() + "," + BuyPrice.ToString() + ",'" + EscapeValue(itemunit) + "','" + EscapeValue(Equation) + "');";
                cmd1.ExecuteNonQuery();
            }
            catch (MySqlException)
            {
            }
        }
        /// <summary>
        /// MySQL REPLACE deletes any row that clashes on a primary or unique key, then inserts this
        /// one. It returns false on any exception.
        /// </summary>
        public bool Replace(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            cmd1.CommandText = "Replace into itemsprices(PriceListId,ItemId,SellPrice,BuyPrice,itemunit,Equation)  Values('" + PriceListId.ToString() + "','" + EscapeValue(ItemId) + "','" + SellPrice.ToString() + "','" + BuyPrice.ToString() + "','" + EscapeValue(itemunit) + "','" + EscapeValue(Equation) + "')";
            try
            {
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Matches the unit exactly, so itemunit "" matches only rows stored with an empty unit. It
        /// returns true even when no row matched, because the affected-row count is not checked. It
        /// always uses the shared cmd1.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE itemsprices SET "
                + " SellPrice = '" + SellPrice.ToString() + "', "
                + " BuyPrice = '" + BuyPrice.ToString() + "', "
                + " Equation = '" + EscapeValue(Equation) + "' "
                + " WHERE PriceListId = '" + PriceListId.ToString() + "' AND ItemId = '" + EscapeValue(ItemId) + "' AND itemunit = '" + EscapeValue(itemunit) + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// SELECT EXISTS always yields one row holding 0 or 1. The value is read as a string and
        /// compared to "1"; a MySqlException gives false.
        /// </summary>
        public bool CheckExistForItems(string ItemID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = $"SELECT EXISTS(SELECT 1 FROM itemsprices WHERE ItemId = '{EscapeValue(ItemID)}')";
                MySqlDataReader Dr1 = MySQLClass.cmd1.ExecuteReader();
                if (Dr1.HasRows)
                {
                    Dr1.Read();
                    string Result = Dr1.GetValue<string>(0);
                    Dr1.Close();
                    if (Result.Equals("1"))
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Exports every price row whose item id starts with the current user's ItemsRoot. Fields
        /// are separated by HelperVars.SEPD2 and each row ends with HelperVars.SEPR2. GROUP BY
        /// leaves one row per list, item and unit.
        /// </summary>
        public static String GetItemsPricesInString(MySqlCommand cmd1)
        {
            String res = "";

            string Query = @" SELECT PriceListId,itemsprices.ItemId,SellPrice,BuyPrice,itemsprices.ItemUnit " + Environment.NewLine +
                            @" FROM itemsprices JOIN items ON itemsprices.itemid = items.itemid " + Environment.NewLine +
                            @" WHERE items.itemid LIKE '" + EscapeValue(UserParameter.CurrentUser.ItemsRoot) + @"%' " + Environment.NewLine +
                            @" GROUP BY PriceListId,itemsprices.ItemId,itemsprices.itemunit; ";
            MySqlDataReader data = null;
            // With no command given, the query runs on the shared cmd3 rather than cmd1.
            if (cmd1 == null)
            {
                MySQLClass.cmd3.CommandText = Query;
                data = MySQLClass.cmd3.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = Query;
                data = cmd1.ExecuteReader();
            }
            while (data.Read())
            {
                res += data.GetValue<string>(0) + HelperVars.SEPD2 +
                        data.GetValue<string>(1) + HelperVars.SEPD2 +
                        data.GetValue<string>(2) + HelperVars.SEPD2 +
                        data.GetValue<string>(3) + HelperVars.SEPD2 +
                        data.GetValue<string>(4) + HelperVars.SEPR2;
            } if (!res.Equals(""))
            {
                // Substring removes exactly one trailing character, which is the last row's
                // separator when SEPR2 is one character long.
                res = res.Substring(0, res.Length - 1);
            }
            else
            {
                // An empty result becomes a single space, so callers always receive a non-empty
                // string.
                res = " ";
            }
            data.Close();
            return res;

        }
        /// <summary>
        /// Returns the same rows as GetItemsPricesInString, plus Equation, as objects. Only opening
        /// the reader is awaited; the rows are then read synchronously.
        /// </summary>
        public static async Task<List<ItemsPrices>> ExportItemsPrices(MySqlCommand cmd1)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;

            string Query = @" SELECT PriceListId,itemsprices.ItemId,SellPrice,BuyPrice,itemsprices.ItemUnit,Equation " + Environment.NewLine +
                            @" FROM itemsprices JOIN items ON itemsprices.itemid = items.itemid " + Environment.NewLine +
                            @" WHERE items.itemid LIKE '" + EscapeValue(UserParameter.CurrentUser.ItemsRoot) + @"%' " + Environment.NewLine +
                            @" GROUP BY PriceListId,itemsprices.ItemId,itemsprices.itemunit; ";

            var ListItemsPrices = new List<ItemsPrices>();
            System.Data.Common.DbDataReader data = null;
            try
            {
                cmd1.CommandText = Query;
                data = await cmd1.ExecuteReaderAsync();
                while (data.Read())
                {
                    var ip = new ItemsPrices();
                    ip.PriceListId = data.GetInt64(data.GetOrdinal("PriceListId"));
                    ip.ItemId = data["ItemId"] as string;
                    ip.SellPrice = data.GetDouble(data.GetOrdinal("SellPrice"));
                    ip.BuyPrice = data.GetDouble(data.GetOrdinal("BuyPrice"));
                    ip.itemunit = data.GetValue<string>(data.GetOrdinal("itemunit"));
                    ip.Equation = data.GetValue<string>(data.GetOrdinal("Equation"));
                    ListItemsPrices.Add(ip);
                }
                // The finally block closes the reader even after this return. Any exception leads
                // to the null return below, while no rows gives an empty list.
                return ListItemsPrices;
            }
            catch
            {
            }
            finally
            {
                if (data != null)
                {
                    data.Close();
                }
            }


            return null;
        }
        /// <summary>
        /// Exports eleven fields per row, in the same separator format as GetItemsPricesInString,
        /// for price list 1 only, sorted by item id descending.
        /// </summary>
        public static string GetItemsPricesCSharpInString(MySqlCommand cmd1)
        {
            string res = "";
            var UnitEq = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");
            // With unit equivalents on, the inner join keeps only price rows whose unit has an
            // equivalence row, and that row supplies quantity, barcode and id. Otherwise quantity
            // and id are '0' and the barcode comes from items.
            var Query = @" SELECT itemsprices.ItemId,IFNULL(am.itype,''),itemstring,itemsprices.itemunit," + (UnitEq ? @"itequ.quantity,itequ.Barcode" : " '0',items.Barcode ") + @",SellPrice,BuyPrice,items.itemparent, " + (UnitEq ? "itequ.id" : " '0' ") +
                @",items.itemtype " + Environment.NewLine +
                @" FROM itemsprices JOIN items ON itemsprices.itemid = items.itemid " + Environment.NewLine +
                (UnitEq ? @" JOIN itemunitequivalent AS itequ ON itequ.theitemid = itemsprices.itemid AND itequ.itemunit = itemsprices.itemunit " : " ") + Environment.NewLine +
                @" LEFT JOIN invoicesdata AS am ON am.theinvoiceid = items.itemid AND (am.itype = 'AndItemsN' OR am.itype = 'AndItemsM') " + Environment.NewLine +
                @" WHERE PriceListId = '1' " +
         @" AND ((IFNULL(am.theinvoiceid,0) = 0 AND ISNULL(am.itype)) OR am.itype = 'AndItemsM') " + Environment.NewLine +
                  @" ORDER BY items.itemid DESC;" + Environment.NewLine;
            MySqlDataReader data = null;
            if (cmd1 == null)
            {
                MySQLClass.cmd3.CommandText = Query;
                data = MySQLClass.cmd3.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = Query;
                data = cmd1.ExecuteReader();
            }
            while (data.Read())
            {
                res += data.GetValue<string>(0) + HelperVars.SEPD2 +
                        data.GetValue<string>(1) + HelperVars.SEPD2 +
                        data.GetValue<string>(2) + HelperVars.SEPD2 +
                        data.GetValue<string>(3) + HelperVars.SEPD2 +
                        data.GetValue<string>(4) + HelperVars.SEPD2 +
                        data.GetValue<string>(5) + HelperVars.SEPD2 +
                        data.GetValue<string>(6) + HelperVars.SEPD2 +
                        data.GetValue<string>(7) + HelperVars.SEPD2 +
                        data.GetValue<string>(8) + HelperVars.SEPD2 +
                        data.GetValue<string>(9) + HelperVars.SEPD2 +
                        data.GetValue<string>(10) + HelperVars.SEPR2;
            } if (!res.Equals(""))
            {
                res = res.Substring(0, res.Length - 1);
            }
            else
            {
                res = " ";
            }
            data.Close();
            return res;

        }
        /// <summary>
        /// Columns are read by position 0 to 4, so the output depends on the table's column order
        /// being PriceListId, ItemId, SellPrice, BuyPrice, ItemUnit. Every value is emitted as a
        /// JSON string.
        /// </summary>
        public static string GetItemsPricesJSON()
        {
            MySQLClass.cmd1.CommandText = $"SELECT *  FROM ItemsPrices  ORDER BY PriceListId; ";
            MySqlDataReader Dr1 = null;
            string result = "";
            try
            {
                Dr1 = MySQLClass.cmd1.ExecuteReader();
                // Errors are ignored. Rows read before a failure are still returned, and nothing
                // at all is returned if the read fails first.
                while (Dr1.Read())
                {
                    result += $"{{\"PriceListId\":\"{Dr1.GetValue<String>(0)}\",\"ItemId\":\"{Dr1.GetValue<String>(1)}\",\"SellPrice\":\"{Dr1.GetValue<String>(2)}\",\"BuyPrice\":\"{Dr1.GetValue<String>(3)}\",\"ItemUnit\":\"{Dr1.GetValue<String>(4)}\"}},";
                }
            }
            catch
            {
            }
            finally
            {
                if (Dr1 != null) { Dr1.Close(); }
                // Drops the final comma, then wraps the rows as {"ItemsPrices":[...]} followed by
                // a comma. With no rows, the result stays an empty string.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    result = result.Trim();
                    result = result.Substring(0, result.Length - 1);
                    result = "{\"ItemsPrices\":[" + result + "]},";
                }
            }
            return result;
        }
    }
}
