/*
 * Holds one row of the items table and the static queries that read and change items, mostly by
 * summing the signed quantities in invoicesdet (and ordersdet) to get stock per item, store, size
 * and color, and by averaging purchase line prices to get costs. Every query is built as text and
 * most run on the shared MySQLClass.cmd1, whose CommandText each call overwrites, so calls on it
 * must not overlap. Text values go through EscapeSqlValue, comma lists through QuoteSqlList and
 * column names through QuoteSqlIdentifier before they are placed in the SQL. Readers are closed in
 * finally blocks so the shared command's connection is free for the next call.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    [Serializable]
    public partial class Items : ICloneable
    {
        // Types
        public const string ITEM_TYPE_STORE = "store";
        public const string ITEM_TYPE_ALUMINUM = "aluminum";
        public const string ITEM_TYPE_ALUMINUM_DET = "alum_det";

        public string ItemId { get; set; }
        public string ItemString { get; set; }
        public string Barcode { get; set; }
        public string ItemType { get; set; }
        public string ItemUnit { get; set; }
        public double ItemCost { get; set; }
        public string ItemParent { get; set; }
        public int ItemDefStore { get; set; }
        public int ItemMax { get; set; }
        public int ItemMin1 { get; set; }
        public int ItemMin2 { get; set; }
        public int ExpDays { get; set; }
        public string ItemNote { get; set; }
        public int ChRange { get; set; }
        /// <summary>
        /// The SQL in ItemQuantitya_alBYb_al multiplies by the prop1 column, so for child items
        /// counted there it takes part in arithmetic.
        /// </summary>
        public string prop1 { get; set; }
        public string prop2 { get; set; }
        public string prop3 { get; set; }
        public string prop4 { get; set; }
        public string prop5 { get; set; }
        public string prop6 { get; set; }
        public string prop7 { get; set; }
        public string prop8 { get; set; }
        public string prop9 { get; set; }
        public char isActive { get; set; }
        public double Quantity { get; set; }

        public Items()
        {
            // Every string member is set to "" except ItemString, which stays null, and
            // ItemParent, which is "0".
            ItemId = Barcode = ItemUnit = ItemType = prop1 = prop2 = prop3 = prop4 = prop5 = prop6 = prop7 = prop8 = prop9 = "";
            ItemCost = 0;
            ItemParent = "0";
            isActive = 'Y';
            ItemNote = "";
        }

        /// <summary>
        /// Null passes through unchanged; the escaped result is meant to sit inside single quotes
        /// in the SQL text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        private static string QuoteSqlIdentifier(string name)
        {
            // Wraps a name in backticks and doubles any backtick inside it, e.g. a`b becomes
            // `a``b`; null becomes an empty quoted name.
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }

        /// <summary>
        /// Turns a comma list, whose entries may be bare or wrapped in ' or ", into a list of
        /// escaped single-quoted SQL strings. Outside quotes whitespace is dropped, so "'A1', B 2"
        /// gives 'A1','B2'. An empty input gives one empty entry ''.
        /// </summary>
        private static string QuoteSqlList(string list)
        {
            var values = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            for (int i = 0; i < list.Length; i++)
            {
                char c = list[i];
                if (quote != '\0')
                {
                    // Inside quotes a backslash takes the next character literally, and a doubled
                    // quote character yields one, so 'x''y' becomes the value x'y.
                    if (c == '\\' && i + 1 < list.Length) { current.Append(list[++i]); }
                    else if (c == quote && i + 1 < list.Length && list[i + 1] == quote) { current.Append(c); i++; }
                    else if (c == quote) { quote = '\0'; }
                    else { current.Append(c); }
                }
                else if (c == '\'' || c == '"') { quote = c; }
                else if (c == ',') { values.Add(current.ToString()); current.Clear(); }
                else if (!char.IsWhiteSpace(c)) { current.Append(c); }
            }
            // The last entry is added even when empty, so a trailing comma adds an empty value.
            values.Add(current.ToString());
            return string.Join(",", values.Select(v => $"'{EscapeSqlValue(v)}'"));
        }

        //Clone
        public object Clone()
        {
            // Every member is a string, number or char, so the shallow copy shares no mutable
            // state with the source.
            return MemberwiseClone();
        }

        //Clear Tables
        public static void DeleteAll()
        {
            try
            {
                // The row with itemid '0' is kept; other queries here also skip id '0'. Any
                // exception is caught and ignored.
                MySQLClass.cmd1.CommandText = "DELETE FROM items where itemid != '0';";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        public static async Task DeleteAllAsync()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM items where itemid != '0';";
                await MySQLClass.cmd1.ExecuteNonQueryAsync();
            }
            catch { }
        }

        /// <summary>
        /// Pairs ItemIds[i] with ItemCosts[i], so ItemCosts needs at least as many entries as
        /// ItemIds. All updates go in one multi-statement command. An empty list runs nothing. The
        /// result is true whenever the method finishes, and exceptions reach the caller.
        /// </summary>
        public static async Task<bool> UpdateCostLast(List<string> ItemIds, List<double> ItemCosts, MySqlCommand cmdtemp = null)
        {

            //to account rest place after dot to be 2
            cmdtemp ??= MySQLClass.cmd1;
            // Builds the format "0.00", so a cost of 12.5 is written as 12.50.
            int Decimal = 2;
            string format = "0.";
            for (int i = 0; i < Decimal; i++) { format += "0"; }

            string sql = "";
            string sqlvar = "update items set itemcost = 'COSTVAR'  where itemid = 'ItemIdVar' ;";
            for (int i = 0; i < ItemIds.Count; i++)
            {
                sql += sqlvar.Replace("COSTVAR", ItemCosts[i].ToString(format)).Replace("ItemIdVar", EscapeSqlValue(ItemIds[i]));
            }
            if (!string.IsNullOrWhiteSpace(sql))
            {
                cmdtemp.CommandText = sql;
                await cmdtemp.ExecuteNonQueryAsync();
            }
            return true;
        }
        /// <summary>
        /// Recomputes itemcost as the quantity-weighted average of adjusted purchase ("Buy") line
        /// prices, times a factor from the Item-Costs-Added-Factor option. Invoices whose manualid
        /// is '***' are left out. Any exception is caught and ignored.
        /// </summary>
        public static void UpdateItemsCost(string itemids = "", string invid = "", MySqlCommand cmdtemp = null)
        {
            try
            {
                cmdtemp ??= MySQLClass.cmd1;

                #region Added Cost
                // The option text is read as "flag-factor". With "Y-1.05" the flag is Y and the
                // factor is 1.05. A missing dash, unparsable factor or factor of zero or less
                // gives a factor of 1.
                string CostAdded = SystemOptions.GetVal("Item-Costs-Added-Factor").ToString();
                double decCostAdded = 0;
                if (CostAdded.Contains("-"))
                {
                    double.TryParse(CostAdded.Split('-')[1], NumberStyles.Float, CultureInfo.InvariantCulture, out decCostAdded);
                }
                if (decCostAdded <= 0)
                {
                    decCostAdded = 1;
                }
                #endregion

                // Drops one trailing comma so QuoteSqlList does not add an empty id.
                if (itemids.Trim().EndsWith(",")) { itemids = itemids.Substring(0, itemids.Length - 1); }
                if (!string.IsNullOrWhiteSpace(itemids)) { itemids = QuoteSqlList(itemids); }

                // Unit price of one line. When the invoice has a discount of type 1, the price is
                // scaled by (totvalue + discount) / totvalue. A percent discount is first turned
                // into an amount: totvalue 90 with "10%" gives 90 * 10 / 90 = 10, so a price of 9
                // becomes 10. For a tax of type 3 the price is scaled by (tot - tot * t / (100 +
                // t)) / tot: tot 115 with "15%" gives 100 / 115, so a price of 23 becomes 20.
                string costString = $@"IFNULL(IFNULL(IF(inv.discountid = 0 OR IFNULL(disc.discounttype,0) != 1,idet.price,idet.price * (totvalue + IF(inv.discountvalue LIKE '%\%%',inv.totvalue * (REPLACE(inv.discountvalue,{'"'}%{'"'},{'"'}{'"'}) / (100 - REPLACE(inv.discountvalue,{'"'}%{'"'},{'"'}{'"'}))),inv.discountvalue))/totvalue),0),0)* IF(tx.taxid = 0 OR IFNULL(tx.taxtype,0) != 3,1,(inv.totvalue - inv.totvalue * (REPLACE(tx.taxvalue,{'"'}%{'"'},{'"'}{'"'}) / (100 + REPLACE(tx.taxvalue,{'"'}%{'"'},{'"'}{'"'}))))/inv.totvalue)";
                // Flag Y: cost comes from every purchase line of the item across all invoices, for
                // all items or only the listed ones. An item with no such lines, or whose
                // quantities sum to zero, gets NULL from the average, which IFNULL turns into a
                // cost of 0.
                if (CostAdded.Split('-')[0].Trim().Equals("Y"))
                {
                    cmdtemp.CommandText = $@" UPDATE items AS i SET itemcost = ROUND({decCostAdded.ToString(CultureInfo.InvariantCulture)} * ROUND({Environment.NewLine}" +
                    $@" (SELECT ifnull(Sum(ifnull(idet.quantity,0) * ifnull({costString},0))/sum(ifnull(idet.quantity,0)),0) {Environment.NewLine}" +
                    $@" FROM invoicesdet AS idet LEFT JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid  {Environment.NewLine}" +
                    $@" LEFT JOIN discounts AS disc ON disc.discountid = inv.discountid {Environment.NewLine}" +
                    $@" LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid {Environment.NewLine}" +
                    $@" WHERE inv.invoicetype IN ('Buy') AND inv.manualid != '***' AND {Environment.NewLine}" +
                    $@" idet.theitemid = i.itemid) ,2),2) {Environment.NewLine}" +
                    $@"{(string.IsNullOrWhiteSpace(itemids) ? "" : " WHERE itemid IN (" + itemids + ") ")}";
                }
                else
                {
                    // Any other flag uses only the lines of invoice invid and needs an id list. A
                    // listed item with no line in that invoice gets cost 0.
                    if (string.IsNullOrWhiteSpace(itemids)) { return; }
                    cmdtemp.CommandText = $@" UPDATE items AS i SET itemcost = ROUND ( ({decCostAdded.ToString(CultureInfo.InvariantCulture)} *IFNULL(({Environment.NewLine}" +
                        $@" SELECT ifnull(Sum(ifnull(idet.quantity,0) * ifnull({costString},0))/sum(ifnull(idet.quantity,0)),0) FROM invoicesdet as idet JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid " +
                        $@" LEFT JOIN discounts AS disc ON disc.discountid = inv.discountid {Environment.NewLine}" +
                        $@" LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid {Environment.NewLine}" +
                        $@" WHERE idet.theinvoiceid = '{EscapeSqlValue(invid)}' and idet.theitemid = i.itemid AND inv.invoicetype IN ('Buy')" +
                        $@" AND inv.manualid != '***'  ),0)),2){Environment.NewLine}" +
                        $@"{(string.IsNullOrWhiteSpace(itemids) ? "" : $@" WHERE i.itemid IN (" + itemids + ") ")}";
                }
                // Runs synchronously on the given command or on cmd1.
                cmdtemp.ExecuteNonQuery();
            }
            catch (Exception)
            {

            }


        }
        /// <summary>
        /// Maps itemid to itemstring. A search term matches an exact id or any name containing it.
        /// With distinct the rows are grouped by name, so each name appears once with one of its
        /// ids; otherwise rows are ordered by id.
        /// </summary>
        public static Dictionary<string, string> GetItemsDic(string txtSearch = "", bool distinct = false, MySqlCommand cmd = null)
        {
            cmd ??= MySQLClass.cmd1;


            if (!string.IsNullOrWhiteSpace(txtSearch))
                txtSearch = $"WHERE itemid = '{EscapeSqlValue(txtSearch)}' OR itemstring LIKE '%{EscapeSqlValue(txtSearch)}%' ";
            Dictionary<string, string> d = new();
            if (distinct)
                cmd.CommandText = $"SELECT itemid,itemstring FROM items {txtSearch} Group by itemstring;";
            else
                cmd.CommandText = $"SELECT itemid,itemstring FROM items {txtSearch} ORDER BY itemid;";
            MySqlDataReader dr = null;
            try
            {
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // If a key repeats, Add throws; the catch then returns the rows read before
                    // it.
                    d.Add(dr.GetValue<string>(0), dr.GetValue<string>(1));
                }
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }

            return d;
        }
        /// <summary>
        /// One row per matching item with one stock column per store, each being that store's net
        /// quantity sum. With the Items-Unit-Equivalent option on, a Unit column is added from the
        /// unit whose equivalent quantity is 1. The barcode shown is the text before the first '█'.
        /// </summary>
        public static DataTable ItemsParentStores(string ItemId, bool IsOrder = false)
        {
            #region G
            bool Uvalue = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");
            string cols = @",(SELECT ROUND(IFNULL(SUM(quantity),0),2) FROM invoicesdet WHERE StoreId = '$$' AND theitemId = itemid) AS 'S1' ";
            List<Stores> stors = Stores.AllStores(false);
            MySQLClass.cmd1.CommandText = $@" SELECT itemid, SUBSTRING_INDEX(it.BarCode,'█',1) AS '{Functions.getLangStr("Barcode")}',  itemString AS '{Functions.getLangStr("ItemName")}' " + (Uvalue ? $@",itu.itemunit AS '{Functions.getLangStr("Unit")}' " : "");
            for (int i = 0; i < stors.Count; i++)
                if (IsOrder)
                {
                    // With IsOrder each store gets two columns with different label prefixes. In
                    // the second, replacing "invoice" with "order" makes the subquery read
                    // ordersdet.
                    MySQLClass.cmd1.CommandText += cols.Replace("$$", stors[i].StoreId.ToString()).Replace("S1", $"ك. ف." + stors[i].StoreString);
                    MySQLClass.cmd1.CommandText += cols.Replace("$$", stors[i].StoreId.ToString()).Replace("S1", $"ك. ط." + stors[i].StoreString).Replace("invoice", "order");
                }
                else
                    MySQLClass.cmd1.CommandText += cols.Replace("$$", stors[i].StoreId.ToString()).Replace("S1", stors[i].StoreString);


            // An id containing a quote is read as a list of ids. Otherwise it is a prefix match,
            // so "A1" also matches "A10". Items of type c_cont or b_al, and id '0', are left out.
            if (ItemId.Contains("'")) //Multiple values was sent
                ItemId = $" itemId IN ({QuoteSqlList(ItemId)}) ";
            else //Its one value
                ItemId = $" itemId LIKE '{EscapeSqlValue(ItemId)}%' ";
            MySQLClass.cmd1.CommandText += " FROM items AS it " + (Uvalue ? " JOIN itemunitequivalent AS itu ON it.itemid = itu.theitemid AND itu.quantity = 1 " : "") + $" WHERE {ItemId} AND itemType NOT LIKE 'c_cont' AND itemType NOT LIKE 'b_al' AND itemId != '0'  GROUP BY itemId;";
            // No try block here, so database errors reach the caller.
            MySqlDataAdapter dt = new(MySQLClass.cmd1);
            DataTable dtt = new();
            dt.Fill(dtt);
            return dtt;
            #endregion
        }
        /// <summary>
        /// Net stock of an item as the sum of its signed line quantities. StoreId "" or "0" means
        /// all stores, and type "Buy" counts only positive (incoming) lines. The result is 0 when
        /// there are no lines or the query fails.
        /// </summary>
        public static double FreeQuantityOption(string ItemId, string StoreId = "", string type = "")
        {
            MySQLClass.cmd1.CommandText = " SELECT ROUND(IFNULL(SUM(quantity),0),2)  FROM invoicesdet  WHERE " +
                (StoreId == "" || StoreId == "0" ? " " : " StoreId = '" + EscapeSqlValue(StoreId) + "' AND ") + "" +
                (type == "Buy" ? " quantity > 0 AND " : " ") + " theitemId = '" + EscapeSqlValue(ItemId) + "' ";
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    return dr.GetDouble(0);
                }
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }
            return 0;
        }
        /// <summary>
        /// Net quantity per color and size, keeping only groups with a positive sum. Same store and
        /// type filters as FreeQuantityOption.
        /// </summary>
        public static List<Tuple<string, string, double>> QuantitySizeColor(string ItemId, string StoreId = "", string type = "")
        {
            List<Tuple<string, string, double>> colorSizeQuantities = new();//Color - Size - Qtn

            MySQLClass.cmd1.CommandText = $" SELECT color,size,ROUND(IFNULL(SUM(quantity),0),2) AS Qnt FROM invoicesdet  WHERE " +
                (StoreId == "" || StoreId == "0" ? " " : $" StoreId = '{EscapeSqlValue(StoreId)}' AND ") +
                (type == "Buy" ? " quantity > 0 AND " : " ") + $" theitemId = '{EscapeSqlValue(ItemId)}'  GROUP BY color,size  Having Qnt > 0; ";
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                while (dr.Read())
                {
                    // The color is the part after the first HelperVars.SEP. A color without that
                    // separator throws, and the list read so far is returned.
                    colorSizeQuantities.Add(new(dr.GetValue<string>(0).Split(HelperVars.SEP)[1], dr.GetValue<string>(1), dr.GetDouble(2)));
                }
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }
            return colorSizeQuantities;
        }
        /// <summary>
        /// Average price weighted by absolute quantity over all lines of the item, of any invoice
        /// type, rounded to 3 places. Lines (price 10, qty 5) and (12, -5) give (50 + 60) / 10 =
        /// 11. An item with no lines gets a NULL cost.
        /// </summary>
        public static DataTable ItemCostSTN(string ItemId)
        {
            DataTable dt = new DataTable();
            MySQLClass.cmd1.CommandText = $@"SELECT i.itemstring as 'اسم الصنف',Round(itmCost.cost,3) as 'التكلفة' " +
                $@" FROM items AS i LEFT JOIN " +
                $@" (SELECT theitemid, SUM(IFNULL(price, 0)*ABS(IFNULL(Quantity, 0))) / SUM(ABS(IFNULL(Quantity, 0))) AS cost " +
                $@" FROM invoicesdet WHERE theitemid = '{EscapeSqlValue(ItemId)}') AS itmCost " +
                $@" ON itmCost.theitemid = i.itemid WHERE i.itemid = '{EscapeSqlValue(ItemId)}'";

            try
            {
                MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
                da.Fill(dt);
            }
            catch { }
            return dt;

        }
        /// <summary>
        /// Uses the costsdet row for (InvId, DetID) to find the related invoice and line, then
        /// returns that line's price, item name and the invoice's account. With no matching
        /// costsdet row the result is empty. With several matches the subquery fails and the catch
        /// returns an empty table.
        /// </summary>
        public static DataTable ItemCostFIFO(string InvId, string DetID)
        {
            DataTable dt = new DataTable();
            MySQLClass.cmd1.CommandText =
                 $@"SELECT idet.theinvoiceid,i.itemstring AS 'اسم الصنف',acc.accountstring AS 'اسم الحساب',Round(idet.price,3) AS 'التكلفة' " +
                $@" FROM invoicesdet as idet  LEFT JOIN invoices as inv on inv.invoiceid = idet.theinvoiceid " +
                $@" LEFT JOIN Accounts as acc on acc.accountid = inv.theaccountid  LEFT JOIN items as i on i.itemid = idet.theitemid WHERE " + Environment.NewLine +
                $@" theinvoiceid = (SELECT relatedinvoiceid FROM costsdet WHERE theinvoiceid = '{EscapeSqlValue(InvId)}' AND detid = '{EscapeSqlValue(DetID)}') " + Environment.NewLine +
                    $@" AND " + Environment.NewLine +
                $@" detid = (SELECT relateddetid FROM costsdet WHERE theinvoiceid = '{EscapeSqlValue(InvId)}' AND detid = '{EscapeSqlValue(DetID)}')"; try
            {
                MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
                da.Fill(dt);
            }
            catch { }
            return dt;

        }
        /// <summary>
        /// A single row: net quantity in invoices, in orders, and their sum. Both one-row derived
        /// tables are cross-joined, and FORMAT returns text rounded to 2 places.
        /// </summary>
        public static DataTable ItemQuantityOrderInvoice(string ItemId)
        {
            MySQLClass.cmd1.CommandText =
                $@"SELECT FORMAT(inv,2) AS '{Functions.getLangStr("QntInv")}',FORMAT(odr,2) AS '{Functions.getLangStr("QntOrd")}',FORMAT(inv + odr,2) AS '{Functions.getLangStr("Total1")}' FROM ( " + Environment.NewLine +
                $@" (SELECT IFNULL(SUM(Quantity),0) AS inv FROM invoicesdet" + Environment.NewLine +
                $@" WHERE theitemid = '{EscapeSqlValue(ItemId)}') AS in2v " + Environment.NewLine +
                $@" , " + Environment.NewLine +
                $@" (SELECT IFNULL(SUM(Quantity),0) AS odr FROM ordersdet " + Environment.NewLine +
                $@" WHERE theitemid = '{EscapeSqlValue(ItemId)}') AS in3v " + Environment.NewLine +
                $@" );";

            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;

        }
        /// <summary>
        /// Sums quantity * col1 * prop1 over all lines of items whose ItemParent is ItemId,
        /// formatted to 2 places.
        /// </summary>
        public static DataTable ItemQuantitya_alBYb_al(string ItemId)
        {
            MySQLClass.cmd1.CommandText = $@" SELECT FORMAT(SUM(quantity * col1 * i.prop1),2) AS 'كمية الصنف بالاعتماد على البروفيل' " +
                $@" FROM invoicesdet AS idet JOIN items AS i ON i.ItemId = idet.theItemId " +
                $@" WHERE i.ItemParent = '{EscapeSqlValue(ItemId)}'; ";

            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }
        /// <summary>
        /// Items of type a_storeBonus with their net stock in the given store, rounded to 1 place,
        /// and a sell price from price list '1'. The GROUP BY keeps one price row per item when
        /// several exist.
        /// </summary>
        public static DataTable GetBonusWithQuantity(string StoreID)
        {
            MySQLClass.cmd1.CommandText = $@"SELECT i.itemid,i.itemstring,ROUND(IFNULL(qnts.itmQnt,0),1),itmPrice.sellprice FROM items AS i LEFT JOIN " +
                $@" (SELECT theitemid, SUM(quantity) AS itmQnt " +
                $@"   FROM invoicesdet where storeid = '{EscapeSqlValue(StoreID)}' GROUP BY theitemid) AS qnts ON qnts.theitemid = i.itemid left join " +
            $@" (SELECT itemid,sellprice FROM itemsprices WHERE pricelistid = '1' GROUP BY itemid) as itmPrice " +
                $@" on itmPrice.itemid = i.itemid WHERE itemtype = 'a_storeBonus' ORDER BY i.itemid";
            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }
        /// <summary>
        /// Net quantity per size across all stores.
        /// </summary>
        public static DataTable itemSizesReport(string ItemId)
        {
            MySQLClass.cmd1.CommandText = $@" SELECT CAST(invd.Size AS CHAR) AS 'النمرة' ,SUM(invd.quantity) AS 'العدد المتبقي' " +
                $@" FROM invoicesdet AS invd " +
                $@" WHERE invd.theitemid = '{EscapeSqlValue(ItemId)}' " +
                $@" GROUP BY invd.Size";
            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }
        /// <summary>
        /// Net quantity per color and size, optionally for one store. The color is the text after
        /// the first '█', trimmed. With no '█', LOCATE gives 0, so SUBSTR starts at 1 and the whole
        /// color is used.
        /// </summary>
        public static DataTable itemSizesColorsReport(string ItemId, string StoreID = "")
        {

            MySQLClass.cmd1.CommandText =
                $@" SELECT TRIM(SUBSTR(invd.Color, LOCATE('█', invd.Color) + 1)) AS 'اللون', CAST(invd.Size AS CHAR) AS 'النمرة' , " +
                $@"  FORMAT(SUM(invd.quantity),0) AS 'العدد المتبقي' " +
                $@" FROM invoicesdet AS invd WHERE invd.theitemid = '{EscapeSqlValue(ItemId)}' {(!string.IsNullOrWhiteSpace(StoreID) ? $" AND storeid  = '{EscapeSqlValue(StoreID)}' " : "")}" +
                $@" GROUP BY invd.size,TRIM(SUBSTR(invd.Color, LOCATE('█', invd.Color) + 1))  ORDER BY TRIM(SUBSTR(invd.Color, LOCATE('█', invd.Color) + 1)),invd.size;";
            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }
        public static DataTable itemColorsReport(string ItemId)
        {
            // A line is counted under every note type its color ends with, so one line can add to
            // more than one row.
            MySQLClass.cmd1.CommandText = $@"SELECT nt.notestypesstring AS 'اللون' ,Round(SUM(invd.quantity),2) AS 'العدد المتبقي' FROM invoicesdet AS invd JOIN notestypes AS nt ON invd.Color LIKE CONCAT('%', nt.notestypesstring)  WHERE invd.theitemid = '{EscapeSqlValue(ItemId)}'  GROUP BY nt.notestypesstring;";
            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }
        /// <summary>
        /// Type is a column of itemsprices, quoted as an identifier. Because the WHERE tests ip,
        /// only price lists that have a row for the item appear.
        /// </summary>
        public static DataTable GetItemPrices(string ItemId, string Type)
        {
            MySQLClass.cmd1.CommandText = $@"SELECT pl.pricelistid,ip.itemunit,pl.priceliststring,ip.{QuoteSqlIdentifier(Type)} FROM pricelists AS pl " + Environment.NewLine +
                $@" LEFT JOIN itemsprices AS ip ON ip.pricelistid = pl.pricelistid " + Environment.NewLine +
                $@" WHERE ip.itemid = '{EscapeSqlValue(ItemId)}' " + Environment.NewLine +
                $@" ORDER BY pl.pricelistid";
            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;

        }
        /// <summary>
        /// One column per price list whose PriceListDesc is not "N", reading the column Type +
        /// "price" (e.g. "sell" reads sellprice) for the given unit, rounded to 1 place. The unit
        /// is matched exactly, so "" matches only rows with an empty unit.
        /// </summary>
        public static DataTable ItemsPriceLists(string ItemId, string Type, string unit = "")
        {
            string cols = @",(SELECT ROUND(IFNULL(" + QuoteSqlIdentifier(Type + "price") + @",0),1) FROM itemsprices WHERE itemsprices.itemId = i.itemid AND pricelistid = '$$' AND itemunit = '" + EscapeSqlValue(unit) + @"') AS 'S1' ";
            List<PriceLists> pls = PriceLists.AllPriceLists(false);
            // The leading '' column lets every added column start with a comma.
            MySQLClass.cmd1.CommandText = $@" SELECT '' ";
            for (int i = 0; i < pls.Count; i++)
                if (!pls[i].PriceListDesc.Equals("N"))
                    MySQLClass.cmd1.CommandText += cols.Replace("$$", pls[i].PriceListId.ToString()).Replace("S1", pls[i].PriceListString);

            MySQLClass.cmd1.CommandText += $" FROM items AS i" +
                $"  WHERE itemId LIKE '{EscapeSqlValue(ItemId)}%'  AND itemType NOT LIKE 'c_cont' AND itemType NOT LIKE 'b_al'  GROUP BY itemId;";
            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }

        /// <summary>
        /// The three Sell lines of the item with the highest invoiceid for the account. With
        /// invert, the lines of every other account are used. The order is by invoiceid, not by
        /// date.
        /// </summary>
        public static DataTable Last3SellAcc(string AccId, string ItemId, bool invert = false)
        {
            MySQLClass.cmd1.CommandText = $"SELECT i.invoiceid,DATE_FORMAT(i.invoicedate, '%Y-%m-%d') AS 'التاريخ',FORMAT(ABS(idet.quantity),2) AS 'الكمية', FORMAT(idet.price, 2)  AS 'السعر',acc.accountstring AS 'اسم الزبون' " + Environment.NewLine +
                $@" FROM invoices AS i JOIN invoicesdet AS idet  ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                $@" AND i.invoicetype = 'Sell' AND idet.theitemid = '{EscapeSqlValue(ItemId)}' " + Environment.NewLine +
                $@" JOIN accounts AS acc ON acc.accountid = i.theaccountid " + Environment.NewLine +
                $@" AND acc.AccountId {(invert ? "!" : "")}= '{EscapeSqlValue(AccId)}' " + Environment.NewLine +
                $@" ORDER BY invoiceid DESC LIMIT 3; " + Environment.NewLine;


            MySqlDataAdapter dt = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dtt = new DataTable();
            dt.Fill(dtt);
            return dtt;
        }
        public static void UpdateItemId(string OldId, string NewId, string ParentId)
        {
            try
            {
                // The parent is set first, while the row still has OldId. The rename follows in
                // the same command. Only this items row is changed.
                MySQLClass.cmd1.CommandText = $"UPDATE items SET ItemParent = '{EscapeSqlValue(ParentId)}' WHERE ItemId = '{EscapeSqlValue(OldId)}';" +
                    $@"UPDATE items SET ItemId = '{EscapeSqlValue(NewId)}' WHERE ItemId = '{EscapeSqlValue(OldId)}';";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// True when some item with parent ID has a type containing "area". False when there is
        /// none or the query fails.
        /// </summary>
        public static bool ContainsStoreArea(string ID)
        {
            MySQLClass.cmd1.CommandText = $"SELECT ItemString FROM items WHERE Itemparent = '{EscapeSqlValue(ID)}' AND itemtype LIKE '%area%' LIMIT 1;";
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                return dr.Read();
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }
            return false;
        }
        public static bool ContainsSerial(string ID = "")
        {
            string Par = "";
            if (!string.IsNullOrWhiteSpace(ID)) { Par = $" AND Itemparent = '{EscapeSqlValue(ID)}' "; }
            // With an ID, only children of that item are checked; without one, any item whose type
            // starts with a_SerialNumber counts.
            MySQLClass.cmd1.CommandText = $"SELECT ItemString FROM items WHERE itemtype LIKE 'a_SerialNumber%' {Par} LIMIT 1;";
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                return dr.Read();
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }
            return false;
        }
        public static bool ContainsAlm()
        {
            // True when at least one item of type b_al exists. False when there is none or the
            // query fails.
            MySQLClass.cmd1.CommandText = $"SELECT ItemString FROM items WHERE itemtype = 'b_al' LIMIT 1;";
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                return dr.Read();
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }
            return false;
        }
    }
}
