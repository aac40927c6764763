/*
 * Runs item list queries on the shared MySQLClass.cmd1 command, or on a command passed in. Each
 * method builds its SQL from optional filters, binds parameters and reads rows with a data reader,
 * then turns them into strings, Items objects or dictionaries keyed by item or account. Because
 * the command and its connection are shared, methods clear the parameter list before binding
 * (allItemsDain binds none) and close their reader when done, since a connection can hold only one
 * open reader. Several methods swallow errors and return the rows read so far.
 * GetGroupedItemsQuantity, GetSellGroupedItemsQuantity and allItemsList(string parent) let
 * exceptions reach the caller.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public partial class Items : ICloneable
    {
        /// <summary>
        /// Returns one string per active item whose id starts with the current user's ItemsRoot,
        /// plus the root item '0'. Each string holds parent, id, name and type joined by single
        /// spaces, and IFNULL turns a missing parent or type into an empty string.
        /// </summary>
        public static async Task<List<string>> allItems(MySqlCommand cmd = null)
        {
            // Without a command argument the shared cmd1 is used. Either way its parameters are
            // cleared before binding.
            if (cmd == null)
                cmd = MySQLClass.cmd1;

            List<string> items = null;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@ItemsRoot", Global.UserParameter.CurrentUser.ItemsRoot);
            // Rows are ordered by parent, then by id, so items with the same parent come out next
            // to each other.
            cmd.CommandText = $" SELECT IFNULL(ItemParent,''), ItemId, ItemString,IFNULL(ItemType,'')  FROM items WHERE (itemid LIKE CONCAT(@ItemsRoot,'%') OR itemid = '0') AND IsActive = 'Y'  ORDER BY ItemParent ASC,ItemId ASC;";
            var Reader = await cmd.ExecuteReaderAsync();

            // items stays null when no row matches, so callers get null rather than an empty list
            // and must check for it.
            if (Reader.HasRows)
                items = new List<string>();

            while (Reader.Read())
            {
                items.Add(Reader.GetValue<string>(0) + " " + Reader.GetValue<string>(1) + " " + Reader.GetValue<string>(2) + " " + Reader.GetValue<string>(3));
            }

            // Closing matters because the connection holds only one open reader, and the next
            // query on cmd1 would fail while this one is open.
            Reader.Close();

            return items;

        }

        /// <summary>
        /// Returns 'id|name|quantity|prop2' for each non-container item in the category. quantity
        /// is the sum of all its detail lines, rounded to two decimals, or 0 when it has none.
        /// prop2 is filled only for 'b_al' items. A blank CatId returns an empty list without
        /// running a query, and CatId '0' means every category. Any other CatId matches ItemParent
        /// by prefix, so items whose parent id starts with CatId are included as well.
        /// </summary>
        public static List<string> allItemsParents(string CatId, string StoreId, bool Minus = false, bool SortAlphabeticaly = false,string from = "",string to = "")
        {
            List<string> items = new List<string>();

            if (string.IsNullOrWhiteSpace(CatId))
                return items;

            string join = "";

            string extra = "";

            // A from date adds the invoice join and an inclusive date window.
            // IFNULL(DATE(inv.invoicedate),@from) maps rows with no invoice, such as an item with
            // no detail lines, to the from date itself. Such items then stay in the list with
            // quantity 0 instead of dropping out.
            if(!string.IsNullOrWhiteSpace(from))
            {
                join = $"LEFT JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid ";
                extra = $" AND IFNULL(DATE(inv.invoicedate),@from) BETWEEN DATE(@from) AND DATE(@to) ";
            }

            // All four parameters are bound even when the date or store clause is left out, so one
            // parameter set fits every combination.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@CatId", CatId);
            MySQLClass.cmd1.Parameters.AddWithValue("@StoreId", StoreId);
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);

            // StoreId '0' or empty skips the store filter; otherwise IFNULL(storeid,@StoreId) lets
            // items with no detail lines pass. With Minus, HAVING keeps only items whose total is
            // below zero: lines of +5 and -8 sum to -3 and are kept. SortAlphabeticaly orders by
            // name instead of id.
            MySQLClass.cmd1.CommandText = $" SELECT i.ItemId, i.ItemString,ROUND(IFNULL(SUM(idet.Quantity),0),2),if(i.itemtype = 'b_al',IFNULL(i.prop2,''),'')  FROM items AS i LEFT JOIN invoicesdet AS idet ON i.itemid = idet.theitemid " + join + $" WHERE i.itemid != '0' " + extra + (CatId.Equals("0") ? " " : $" AND i.ItemParent LIKE CONCAT(@CatId,'%') ") + (StoreId.Equals("0") || StoreId == "" ? " " : $" AND IFNULL(storeid,@StoreId) = @StoreId") + $" AND i.itemtype != 'c_cont'  GROUP BY i.itemid " + (Minus ? $" HAVING IFNULL(SUM(idet.Quantity),0) < 0 " : " ") + $" ORDER BY " + (SortAlphabeticaly ? "i.ItemString" : "i.ItemId") + " ASC; ";

            MySqlDataReader Reader = null;

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
               

                while (Reader.Read())
                {

                    // The four columns are joined with '|', so callers split each entry on that
                    // character to get id, name, quantity and prop2 back.
                    items.Add(Reader.GetValue<string>(0) + "|" + Reader.GetValue<string>(1) + "|" + Reader.GetValue<string>(2) + "|" + Reader.GetValue<string>(3));
                }

                Reader.Close();

                return items;
            }
            catch
            {
                // On any error the rows read so far are returned, so a failed query looks the same
                // as a short or empty list.
                return items;
            }
            finally
            {
                // This covers the exception path. On success the reader was already closed inside
                // the try.
                if (Reader != null)
                    Reader.Close();
            }
        }

        /// <summary>
        /// Uses the same category, store and Minus filters as allItemsParents, without the date
        /// window, and turns each row into a full Items object. The detail join serves only the
        /// HAVING sum used when Minus is set.
        /// </summary>
        public static List<Items> allItemsParentsObj(string CatId, string StoreId = "", bool Minus = false)
        {
            List<Items> items = new List<Items>();

            if (string.IsNullOrWhiteSpace(CatId))
                return items;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@CatId", CatId);
            MySQLClass.cmd1.Parameters.AddWithValue("@StoreId", StoreId);

            MySQLClass.cmd1.CommandText = $" SELECT i.*  FROM items AS i LEFT JOIN invoicesdet AS idet ON i.itemid = idet.theitemid  WHERE i.itemid != '0' " + (CatId.Equals("0") ? " " : $" AND i.ItemParent LIKE CONCAT(@CatId,'%') ") + (StoreId.Equals("0") || StoreId == "" ? " " : $" AND IFNULL(storeid,@StoreId) = @StoreId") + $" AND i.itemtype != 'c_cont'  GROUP BY i.itemid " + (Minus ? $" HAVING IFNULL(SUM(idet.Quantity),0) < 0 " : " ") + $" ORDER BY i.ItemId ASC; ";


            MySqlDataReader Reader = null;

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();


                // Integer, double and char columns are read with typed getters, which throw on
                // NULL. The catch then returns the items built before that row.
                while (Reader.Read())
                {
                    Items item = new Items();

                    item.ItemId = Reader["ItemId"] as string;
                    item.Barcode = Reader["Barcode"] as string;
                    item.ExpDays = Reader.GetInt32(Reader.GetOrdinal("ExpDays"));
                    item.ItemCost = Reader.GetDouble(Reader.GetOrdinal("ItemCost"));
                    item.ItemUnit = Reader.GetValue<string>(Reader.GetOrdinal("ItemUnit"));
                    item.ItemDefStore = Reader.GetInt32(Reader.GetOrdinal("ItemDefStore"));
                    item.ItemParent = Reader["ItemParent"] as string;
                    item.ItemMax = Reader.GetInt32(Reader.GetOrdinal("ItemMax"));
                    item.ItemMin1 = Reader.GetInt32(Reader.GetOrdinal("ItemMin1"));
                    item.ItemMin2 = Reader.GetInt32(Reader.GetOrdinal("ItemMin2"));
                    item.ItemNote = Reader["ItemNote"] as string;
                    item.ItemString = Reader["ItemString"] as string;
                    item.ItemType = Reader["ItemType"] as string;

                    item.ChRange = Reader.GetInt32(Reader.GetOrdinal("ChRange"));

                    item.prop1 = Reader["prop1"] as string;
                    item.prop2 = Reader["prop2"] as string;
                    item.prop3 = Reader["prop3"] as string;
                    item.prop4 = Reader["prop4"] as string;
                    item.prop5 = Reader["prop5"] as string;
                    item.prop6 = Reader["prop6"] as string;
                    item.prop7 = Reader["prop7"] as string;
                    item.prop8 = Reader["prop8"] as string;
                    item.prop9 = Reader["prop9"] as string;

                    item.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));


                    items.Add(item);
                }

                Reader.Close();

                return items;
            }
            catch
            {
                return items;
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
        }

        /// <summary>
        /// Lists container items ('c_cont') or, with al set, 'b_al' items. Unlike allItemsParents,
        /// a CatId other than '0' must equal ItemParent exactly, so only direct children are
        /// returned. withname gives 'id|name' strings, otherwise the id alone.
        /// </summary>
        public static List<string> allParents(string CatId, bool al = false, bool withname = true)
        {
            List<string> items = new List<string>();

            if (string.IsNullOrWhiteSpace(CatId))
                return items;

            string type = "c_cont";

            if (al)
                type = "b_al";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@CatId", CatId);

            // type is one of the two fixed literals chosen above, so writing it into the SQL text
            // brings in no caller input.
            MySQLClass.cmd1.CommandText = $" SELECT  " + (withname ? "CONCAT(i.ItemId,'|' ,i.ItemString)" : "i.itemid") + $" FROM items AS i  WHERE i.itemid != '0' " +
            (CatId.Equals("0") ? " " : $" AND i.ItemParent = @CatId ") + $" AND i.itemtype = '{type}'  ORDER BY i.ItemId ASC; ";

            MySqlDataReader Reader = null;

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();


                while (Reader.Read())
                {
                    
                    items.Add(Reader.GetValue<string>(0));
                }

                Reader.Close();

                return items;
            }
            catch
            {
                return items;
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
        }

        /// <summary>
        /// Returns 'itemid|itemstring' for each detail line of the invoice with a positive
        /// quantity. An item on several such lines appears once per line, because there is no
        /// DISTINCT or GROUP BY.
        /// </summary>
        public static List<string> allItemsParentsInvId(string InvId)
        {
            List<string> items = new List<string>();

            if (string.IsNullOrWhiteSpace(InvId))
                return items;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@InvId", InvId);

            MySQLClass.cmd1.CommandText = $" SELECT theitemid,itemstring FROM invoicesdet join items on itemid = theitemid WHERE theinvoiceid = @InvId AND quantity > 0;";

            MySqlDataReader Reader = null;

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();


                while (Reader.Read())
                {

                    items.Add(Reader.GetValue<string>(0) + "|" + Reader.GetValue<string>(1));
                }

                Reader.Close();

                return items;
            }
            catch
            {
                return items;
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
        }

        /// <summary>
        /// Sums detail-line quantities per item in one store. The result is keyed by item id, or by
        /// 'itemid|size|color' for shoe items when ContainsSerial("") returns true. Each value
        /// array holds the summed quantity, the item's ItemCost and a type marker: 999 for 'a_al',
        /// 111 for 'b_al' and 0 for any other type.
        /// </summary>
        public static async Task<Dictionary<string, double[]>> GetGroupedItemsQuantity(string StoreId, string SomeInvIds = "",string StartFrom = "",bool OrderBy = false)
        {
            DbDataReader Reader = null;

            Dictionary<string, double[]> DD = new Dictionary<string, double[]>();

            bool ShoeItems = ContainsSerial("");

            //أذا كنا نتعامل مع أحذية اذا بيحسب حسب المقاس ونوع اللون من الخصائص
            string groupby = "GROUP BY theitemid";

            if (ShoeItems)
            {
                // For other item types the IF(...,TRUE) terms are constant, so each item id still
                // forms one group. Shoe items split further by size and by the text after the '█'
                // marker in color, so 'X█Blue' groups as 'Blue'. With no marker, LOCATE returns 0
                // and SUBSTR from position 1 keeps the whole color.
                groupby += ",IF(itemtype LIKE 'a_Shoes%',size,TRUE),IF(itemtype LIKE 'a_Shoes%',SUBSTR(color, LOCATE('█', color) + 1),TRUE) ";
            }

            string extrafiled = "";

            if (ShoeItems)
            {
                // These aliases become columns 4 and 5, which the dictionary key below reads for
                // shoe items.
                extrafiled = ",IF(itemtype LIKE 'a_Shoes%',size,'') AS 'size',IF(itemtype LIKE 'a_Shoes%',SUBSTR(color, LOCATE('█', color) + 1),'') AS 'color' ";
            }

            // SomeInvIds is not a parameter. It is written into the IN (...) list as text, so it
            // must be a comma-separated list of invoice ids.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@StoreId", StoreId);
            // A StartFrom date keeps only lines from invoices dated strictly before that day. When
            // SomeInvIds is given or OrderBy is set, rows are ordered by quantity and zero or
            // negative totals are kept. Otherwise HAVING quant > 0 drops them and rows come in
            // item id order.
            MySQLClass.cmd1.Parameters.AddWithValue("@StartFrom", StartFrom);

            //by theitemid
            MySQLClass.cmd1.CommandText = $" SELECT it.itemid,SUM(quantity) AS quant,it.ItemCost,itemtype" + extrafiled + " " + Environment.NewLine +

            $" FROM invoicesdet AS idet JOIN items AS it " + Environment.NewLine +
            $" ON idet.theitemid = it.itemid " + Environment.NewLine +
            $" Where StoreId = @StoreId " + (SomeInvIds != "" ? $" AND idet.theinvoiceid in ({SomeInvIds}) " : "") + Environment.NewLine +
            (StartFrom != "" ? $" AND theinvoiceid IN (SELECT invoiceid FROM invoices WHERE DATE(invoicedate) < DATE(@StartFrom))  " : "") + Environment.NewLine +
            groupby + Environment.NewLine +
            (SomeInvIds != "" | OrderBy ? " Order By quant " : " HAVING quant > 0 ORDER BY it.itemid") + Environment.NewLine;

            try
            {
                Reader = await MySQLClass.cmd1.ExecuteReaderAsync();

                string ItemType = "";

                while (await Reader.ReadAsync())
                {
                    double[] values = new double[3];
                    // The quantity comes from the summed invoice lines, but the cost comes from
                    // the items row, not from the lines' prices.
                    values[0] = Reader.GetDouble(1);
                    values[1] = Reader.GetDouble(2);
                    ItemType = Reader.GetValue<string>(3);

                    if (ItemType == "a_al")
                        values[2] = 999;
                    else if (ItemType == "b_al")
                        values[2] = 111;
                    else
                        values[2] = 000;
                        
                        
                    // Dictionary.Add throws on a repeated key and the catch rethrows, so every
                    // group must yield a distinct key. The shoe test here lowercases and trims the
                    // type first, so 'A_Shoes ' still counts as shoes.
                    DD.Add(Reader.GetValue<string>(0) + (ItemType.ToLower().Trim().Contains("a_shoes") ? "|" + Reader.GetValue<string>(4) + "|" + Reader.GetValue<string>(5) : ""), values);
                }
            }
            catch
            { throw; }
            finally
            {
                // The catch only rethrows. This finally still closes the reader before the
                // exception leaves the method.
                if (Reader != null)
                    Reader.Close();
            }



            return DD;
        }

        /// <summary>
        /// Sums Sell quantities in one store over an inclusive date range, grouped by account, item
        /// and unit price. Each account gets a list of (item id, summed quantity, price). The same
        /// item sold at two prices gives two tuples: 3 units at 10 and 2 units at 12 stay separate
        /// instead of becoming 5.
        /// </summary>
        public static Dictionary<string,List<Tuple<string,double,double>>> GetSellGroupedItemsQuantity(string StoreId,string from,string to)
        {
            MySqlDataReader Reader = null;

            Dictionary<string, List<Tuple<string, double, double>>> DD = new Dictionary<string, List<Tuple<string, double, double>>>();

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@StoreId", StoreId);
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);

            //Quantity , price
            MySQLClass.cmd1.CommandText = $" SELECT idet.theitemid,SUM(quantity) AS quant,idet.price,i.theaccountid " +
            $" FROM invoicesdet AS idet JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " +
            $" WHERE StoreId = @StoreId AND i.invoicetype = 'Sell' AND DATE(i.invoicedate) BETWEEN DATE(@from) AND DATE(@to) " +
            $" GROUP BY i.theaccountid,idet.theitemid,idet.price " +
             $" ORDER BY i.theaccountid,i.invoicedate,i.invoiceid,idet.detid; ";

            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();

                string accountid = "";

                while (Reader.Read())
                {
                    accountid = Reader.GetValue<string>(3);

                    // The list for an account is created the first time its id appears, so the
                    // result does not depend on row order.
                    if (!DD.ContainsKey(accountid))
                    {
                        DD.Add(accountid, new List<Tuple<string, double, double>>());
                    }

                    // The price read here is exact for the whole group, because price is one of
                    // the GROUP BY columns.
                    DD[accountid].Add(new Tuple<string, double, double>(Reader.GetValue<string>(0), Reader.GetDouble(1), Reader.GetDouble(2)));

                }
            }
            catch
            { throw; }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }

            return DD;
        }
        
        /// <summary>
        /// Returns the item whose id is parent, together with its direct children that are
        /// containers ('c_cont'). There is no catch, so a failing query or a NULL in a typed column
        /// reaches the caller. The finally still closes the reader.
        /// </summary>
        public static List<Items> allItemsList(string parent)
        {
            List<Items> items = new List<Items>();
            MySqlDataReader Reader = null;

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@parent", parent);

            MySQLClass.cmd1.CommandText = "SELECT * FROM items  WHERE (itemtype = 'c_cont' AND itemparent = @parent ) OR itemid = @parent ";
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();

                while (Reader.Read())
                {
                    Items item = new Items();

                    item.ItemId = Reader["ItemId"] as string;
                    item.Barcode = Reader["Barcode"] as string;
                    item.ExpDays = Reader.GetInt32(Reader.GetOrdinal("ExpDays"));
                    item.ItemCost = Reader.GetDouble(Reader.GetOrdinal("ItemCost"));
                    item.ItemUnit = Reader.GetValue<string>(Reader.GetOrdinal("ItemUnit"));
                    item.ItemDefStore = Reader.GetInt32(Reader.GetOrdinal("ItemDefStore"));
                    item.ItemParent = Reader["ItemParent"] as string;
                    item.ItemMax = Reader.GetInt32(Reader.GetOrdinal("ItemMax"));
                    item.ItemMin1 = Reader.GetInt32(Reader.GetOrdinal("ItemMin1"));
                    item.ItemMin2 = Reader.GetInt32(Reader.GetOrdinal("ItemMin2"));
                    item.ItemNote = Reader["ItemNote"] as string;
                    item.ItemString = Reader["ItemString"] as string;
                    item.ItemType = Reader["ItemType"] as string;

                    item.ChRange = Reader.GetInt32(Reader.GetOrdinal("ChRange"));

                    item.prop1 = Reader["prop1"] as string;
                    item.prop2 = Reader["prop2"] as string;
                    item.prop3 = Reader["prop3"] as string;
                    item.prop4 = Reader["prop4"] as string;
                    item.prop5 = Reader["prop5"] as string;
                    item.prop6 = Reader["prop6"] as string;
                    item.prop7 = Reader["prop7"] as string;
                    item.prop8 = Reader["prop8"] as string;
                    item.prop9 = Reader["prop9"] as string;

                    item.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));


                    items.Add(item);
                }

                Reader.Close();


            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return items;
        }

        /// <summary>
        /// Loads every item, or, when isactive is not '\0', only those whose isActive equals it.
        /// Errors are swallowed, and the items read before the failure are returned.
        /// </summary>
        public static async Task<List<Items>> AllItem(char isactive = '\0',MySqlCommand cmd = null)
        {


            List<Items> ret = new List<Items>();

            if (cmd == null)
                cmd = MySQLClass.cmd1;

            DbDataReader Reader = null;
            try
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@isActive", isactive.ToString());
                cmd.CommandText = "SELECT * FROM items  " + (isactive != '\0' ? $" Where isActive = @isActive " : "") + ";";

                // Its parameters were cleared and replaced above, so a caller passing its own
                // command loses what that command held before.
                Reader = await cmd.ExecuteReaderAsync();

                while (Reader.Read())
                {
                    Items item = new Items();

                    item.ItemId = Reader["ItemId"] as string;
                    item.Barcode = Reader["Barcode"] as string;
                    item.ExpDays = Reader.GetInt32(Reader.GetOrdinal("ExpDays"));
                    item.ItemCost = Reader.GetDouble(Reader.GetOrdinal("ItemCost"));
                    item.ItemUnit = Reader.GetValue<string>(Reader.GetOrdinal("ItemUnit"));
                    item.ItemDefStore = Reader.GetInt32(Reader.GetOrdinal("ItemDefStore"));
                    item.ItemParent = Reader["ItemParent"] as string;
                    item.ItemMax = Reader.GetInt32(Reader.GetOrdinal("ItemMax"));
                    item.ItemMin1 = Reader.GetInt32(Reader.GetOrdinal("ItemMin1"));
                    item.ItemMin2 = Reader.GetInt32(Reader.GetOrdinal("ItemMin2"));
                    item.ItemNote = Reader["ItemNote"] as string;
                    item.ItemString = Reader["ItemString"] as string;
                    item.ItemType = Reader["ItemType"] as string;

                    item.ChRange = Reader.GetInt32(Reader.GetOrdinal("ChRange"));

                    item.prop1 = Reader["prop1"] as string;
                    item.prop2 = Reader["prop2"] as string;
                    item.prop3 = Reader["prop3"] as string;
                    item.prop4 = Reader["prop4"] as string;
                    item.prop5 = Reader["prop5"] as string;
                    item.prop6 = Reader["prop6"] as string;
                    item.prop7 = Reader["prop7"] as string;
                    item.prop8 = Reader["prop8"] as string;
                    item.prop9 = Reader["prop9"] as string;

                    item.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));


                    ret.Add(item);
                }
                Reader.Close();


            }
            catch (Exception ex)
            { }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// eq is written into the SQL as the comparison with 'c_cont': the default '&lt;&gt;'
        /// returns non-container items, and '=' returns only containers. incTree adds the root item
        /// '0'. barcode is appended as raw SQL text after the other conditions, so it must be a
        /// complete fragment that continues the WHERE clause.
        /// </summary>
        public static List<Items> allItemsList(string eq = "<>",bool incTree = false,char isactive = '\0',string barcode = "" )
        {
            List<Items> items = new List<Items>();
            MySqlDataReader Reader = null;

            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isactive.ToString());
                // With incTree and isactive both given, SQL's AND binds tighter than OR, so the
                // isActive test attaches only to the itemid = 0 condition.
                MySQLClass.cmd1.CommandText = "SELECT * FROM items Where ItemType " + eq + " 'c_cont' " + (incTree ? "OR itemid = 0 " : " ") + (isactive != '\0' ? $" AND isActive = @isActive " : "")+ barcode + ";";

                Reader = MySQLClass.cmd1.ExecuteReader();

                while (Reader.Read())
                {
                    Items item = new Items();

                    item.ItemId = Reader["ItemId"] as string;
                    item.Barcode = Reader["Barcode"] as string;
                    item.ExpDays = Reader.GetInt32(Reader.GetOrdinal("ExpDays"));
                    item.ItemCost = Reader.GetDouble(Reader.GetOrdinal("ItemCost"));
                    item.ItemUnit = Reader.GetValue<string>(Reader.GetOrdinal("ItemUnit"));
                    item.ItemDefStore = Reader.GetInt32(Reader.GetOrdinal("ItemDefStore"));
                    item.ItemParent = Reader["ItemParent"] as string;
                    item.ItemMax = Reader.GetInt32(Reader.GetOrdinal("ItemMax"));
                    item.ItemMin1 = Reader.GetInt32(Reader.GetOrdinal("ItemMin1"));
                    item.ItemMin2 = Reader.GetInt32(Reader.GetOrdinal("ItemMin2"));
                    item.ItemNote = Reader["ItemNote"] as string;
                    item.ItemString = Reader["ItemString"] as string;
                    item.ItemType = Reader["ItemType"] as string;

                    item.ChRange = Reader.GetInt32(Reader.GetOrdinal("ChRange"));

                    item.prop1 = Reader["prop1"] as string;
                    item.prop2 = Reader["prop2"] as string;
                    item.prop3 = Reader["prop3"] as string;
                    item.prop4 = Reader["prop4"] as string;
                    item.prop5 = Reader["prop5"] as string;
                    item.prop6 = Reader["prop6"] as string;
                    item.prop7 = Reader["prop7"] as string;
                    item.prop8 = Reader["prop8"] as string;
                    item.prop9 = Reader["prop9"] as string;

                    item.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));


                    items.Add(item);
                }

                Reader.Close();


            }
            catch (Exception ex)
            {
                // On an error the reader is closed here, and the items built so far are returned.
                if (Reader != null)
                    Reader.Close();
            }
            return items;
        }

        /// <summary>
        /// Returns the non-container items that at least one resources row names as its
        /// resourceitem. DISTINCT keeps one copy when several resources use the same item.
        /// </summary>
        public static List<Items> allItemsDain()
        {
            List<Items> items = new List<Items>();
            MySqlDataReader Reader = null;

            try
            {

                MySQLClass.cmd1.CommandText = "SELECT DISTINCT items.* FROM items JOIN resources ON resourceitem = itemid Where ItemType <> 'c_cont';";
                Reader = MySQLClass.cmd1.ExecuteReader();

                while (Reader.Read())
                {
                    Items item = new Items();

                    item.ItemId = Reader["ItemId"] as string;
                    item.Barcode = Reader["Barcode"] as string;
                    item.ExpDays = Reader.GetInt32(Reader.GetOrdinal("ExpDays"));
                    item.ItemCost = Reader.GetDouble(Reader.GetOrdinal("ItemCost"));
                    item.ItemUnit = Reader.GetValue<string>(Reader.GetOrdinal("ItemUnit"));
                    item.ItemDefStore = Reader.GetInt32(Reader.GetOrdinal("ItemDefStore"));
                    item.ItemParent = Reader["ItemParent"] as string;
                    item.ItemMax = Reader.GetInt32(Reader.GetOrdinal("ItemMax"));
                    item.ItemMin1 = Reader.GetInt32(Reader.GetOrdinal("ItemMin1"));
                    item.ItemMin2 = Reader.GetInt32(Reader.GetOrdinal("ItemMin2"));
                    item.ItemNote = Reader["ItemNote"] as string;
                    item.ItemString = Reader["ItemString"] as string;
                    item.ItemType = Reader["ItemType"] as string;

                    item.ChRange = Reader.GetInt32(Reader.GetOrdinal("ChRange"));

                    item.prop1 = Reader["prop1"] as string;
                    item.prop2 = Reader["prop2"] as string;
                    item.prop3 = Reader["prop3"] as string;
                    item.prop4 = Reader["prop4"] as string;
                    item.prop5 = Reader["prop5"] as string;
                    item.prop6 = Reader["prop6"] as string;
                    item.prop7 = Reader["prop7"] as string;
                    item.prop8 = Reader["prop8"] as string;
                    item.prop9 = Reader["prop9"] as string;

                    item.isActive = Reader.GetChar(Reader.GetOrdinal("isActive"));

                    items.Add(item);
                }

                Reader.Close();


            }
            catch (Exception ex)
            {
                if (Reader != null)
                    Reader.Close();
            }
            return items;
        }

    }
}
