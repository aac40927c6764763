/*
 * Holds one item row and the MySQL helpers that read, delete and re-cost rows in the items table.
 * retreiveItem, retreiveItemString and retreiveItemType look items up through a command that is
 * passed in or taken from MySQLClass. Each call overwrites that command's CommandText and
 * Parameters, so nothing set on it before the call survives. UpdateItemsCost sets itemcost to the
 * quantity-weighted net price from Buy invoice lines, times a factor from a system option.
 * BuildItemIdParameters turns its comma-separated id list into bound parameters.
 */
using CydeLio.Classes.Database;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    /// <summary>
    /// Items Class
    /// </summary>
    [Serializable]
    public class Items :ICloneable
    {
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
        public string prop1 { get; set; }
        public string prop2 { get; set; }
        public string prop3 { get; set; }
        public string prop4 { get; set; }
        public string prop5 { get; set; }
        public string prop6 { get; set; }
        public string prop7 { get; set; }
        public string prop8 { get; set; }
        public string prop9 { get; set; }
        /// <summary>
        /// Set to 'Y' by the constructor; retreiveItem overwrites it with the column value.
        /// </summary>
        public char isActive { get; set; }
        public double Quantity { get; set; }

        /// <summary>
        /// Strings become "" and ItemParent becomes "0", but ItemString is not assigned and stays
        /// null; every numeric property stays 0.
        /// </summary>
        public Items()
        {
            ItemId = Barcode = ItemUnit = ItemType = "";
            prop1 = prop2 = prop3 = prop4 = prop5 = prop6 = prop7 = prop8 = prop9 = "";
            ItemNote = "";
            ItemCost = 0;
            ItemParent = "0";
            isActive = 'Y';
        }

        /// <summary>
        /// Shallow copy, but every property is a string or a value type, so assigning a property on
        /// the clone leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <exception cref="MySql.Data.MySqlClient.MySqlException">MySQL Results Errors</exception>
        /// <summary>
        /// retreive the exists Item
        /// </summary>
        /// <param name="ID"> item ID</param>
        /// <param name="cmd1"> sql command (default to local server command )</param>
        /// <returns>Null if Item isn't exists</returns>
        /// <remarks>Throw MySQLExecution Exception if can't retreive</remarks>
        public static Items retreiveItem(string ID, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            // With no command given, this method uses MySQLClass.Localcmd. retreiveItemString uses
            // cmd3 instead.
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;

            Items it = null;
            // A null, empty or whitespace ID returns null without touching the database.
            if (string.IsNullOrWhiteSpace(ID))
                return it;

            // The one value is matched against both ItemId and ItemString. LIMIT 1 keeps only the
            // first row if both match different items.
            cmd1.CommandText = "SELECT * FROM items WHERE ItemId = ?ID OR ItemString =?ID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            // ExecuteReader runs before the try. If it throws, there is no reader to close and the
            // MySqlException reaches the caller.
            MySql.Data.MySqlClient.MySqlDataReader rdr = cmd1.ExecuteReader();
            try
            {
            if (rdr.Read())
            {
                it = new Items();
                // Using `as string` yields null for a DBNull or non-string column instead of
                // throwing.
                it.ItemId = rdr["ItemId"] as string;
                it.Barcode = rdr["Barcode"] as string;
                // GetInt32 throws on a NULL value, so ExpDays, ItemDefStore, ItemMax, ItemMin1,
                // ItemMin2 and ChRange must hold numbers. Only ItemCost falls back to 0 when NULL.
                it.ExpDays = rdr.GetInt32(rdr.GetOrdinal("ExpDays"));
                it.ItemCost = rdr.IsDBNull(rdr.GetOrdinal("ItemCost")) ? 0: rdr.GetDouble(rdr.GetOrdinal("ItemCost"));
                it.ItemUnit = rdr.GetValue<string>(rdr.GetOrdinal("ItemUnit"));
                it.ItemDefStore = rdr.GetInt32(rdr.GetOrdinal("ItemDefStore"));
                it.ItemParent = rdr["ItemParent"] as string;
                it.ItemMax = rdr.GetInt32(rdr.GetOrdinal("ItemMax"));
                it.ItemMin1 = rdr.GetInt32(rdr.GetOrdinal("ItemMin1"));
                it.ItemMin2 = rdr.GetInt32(rdr.GetOrdinal("ItemMin2"));
                it.ItemNote = rdr["ItemNote"] as string;
                it.ItemString = rdr["ItemString"] as string;
                it.ItemType = rdr["ItemType"] as string;
                it.ChRange = rdr.GetInt32(rdr.GetOrdinal("ChRange"));
                it.prop1 = rdr["prop1"] as string;
                it.prop2 = rdr["prop2"] as string;
                it.prop3 = rdr["prop3"] as string;
                it.prop4 = rdr["prop4"] as string;
                it.prop5 = rdr["prop5"] as string;
                it.prop6 = rdr["prop6"] as string;
                it.prop7 = rdr["prop7"] as string;
                it.prop8 = rdr["prop8"] as string;
                it.prop9 = rdr["prop9"] as string;
                it.isActive = rdr.GetChar(rdr.GetOrdinal("isActive"));
            }
            }
            finally
            {
                // Closing in finally frees the command's connection for its next reader even when
                // a column read throws.
                rdr.Close();
            }

            return it;
        }

        /// <summary>
        /// Delete All items and theier subitems
        /// </summary> 
        public static void DeleteAll()
        {
            try
            {
                // Removes every row except the one whose itemid is '0'. Any database error is
                // swallowed, so the caller cannot tell whether rows were deleted.
                MySQLClass.Localcmd.CommandText = "DELETE FROM items where itemid != '0';";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
            
        }

        /// <summary>
        /// retreive the Item string
        /// </summary>
        /// <param name="ID">item ID</param>
        /// <returns>Empty String if Item isn't exists</returns>
        public static string retreiveItemString(string ID, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;

            // Returned unchanged when no row has this ItemId.
            string itString = "";
      
             // Unlike retreiveItem and retreiveItemType, this matches ItemId only, not ItemString.
             cmd1.CommandText = "SELECT ItemString FROM items WHERE ItemId = ?ID LIMIT 1;";
             cmd1.Parameters.Clear();
             cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
             MySql.Data.MySqlClient.MySqlDataReader readString = cmd1.ExecuteReader();
             if (readString.Read())
             {
                itString = readString.GetValue<string>(0);
                
             }
             readString.Close();

            return itString;
        }

        /// <summary>
        /// Delete All items and theier subitems Async
        /// </summary> 
        public static async Task DeleteAllAsync()
        {
            try
            {
                // Same statement and error handling as DeleteAll, but it awaits
                // ExecuteNonQueryAsync on the shared Localcmd.
                MySQLClass.Localcmd.CommandText = "DELETE FROM items where itemid != '0';";
                await MySQLClass.Localcmd.ExecuteNonQueryAsync();
            }
            catch { }

        }

        /// <summary>
        /// retreive the Item Type
        /// </summary>
        /// <param name="ID"> item ID or item String</param>
        /// <returns>Empty String if Item isn't exists</returns>
        public static string retreiveItemType(string ID, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;


            string itString = "";

            // IFNULL makes a NULL ItemType come back as "", so a missing item and an item without
            // a type both give "".
            cmd1.CommandText = "SELECT IFNULL(ItemType,'') FROM items WHERE ItemId = ?ID OR ItemString = ?ID LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader readString = cmd1.ExecuteReader();
            if (readString.Read())
            {
                itString = readString.GetValue<string>(0);

            }
            readString.Close();

            return itString;

        }

        
        /// <summary>
        /// Update The Costs of The Items and the Subitems Depending on items Id
        /// </summary>
        /// <param name="itemids"> items ids.</param>
        /// <param name="invid">invoice id used when costs are taken from a single invoice</param>
        /// <param name="cmdtemp">sql command (default to local server command )</param>
        /// <remarks> this function depend on the invoicesDet</remarks>
        public static void UpdateItemsCost(string itemids="", string invid = "", MySql.Data.MySqlClient.MySqlCommand cmdtemp = null)
        {
          

            // Every failure in this method, including a bad option value or an SQL error, is
            // swallowed silently.
            try
            {
                if (cmdtemp == null)
                    cmdtemp = MySQLClass.Localcmd;

                
                // The option is read as "<mode>-<factor>". For example, "Y-1.15" selects the
                // all-invoices mode with a factor of 1.15.
                string opt = SystemOptions.GetVal("Item-Costs-Added-Factor").ToString();

                double val = 0.00; 

                if (opt.Contains("-"))
                {
                    // The invariant culture makes "1.15" parse the same under any regional
                    // setting.
                    double.TryParse(opt.Split('-')[1], NumberStyles.Float, CultureInfo.InvariantCulture, out val);
                }

                // A missing, unparseable, zero or negative factor becomes 1. For example, the
                // option "N" has no dash, so the factor is 1.
                if (val <= 0)
                    val = 1;

              
                // Drops one trailing comma, so "5,7," becomes "5,7" and splitting produces no
                // empty last id.
                if (itemids.Trim().EndsWith(","))
                    itemids = itemids.Substring(0,itemids.Length - 1);

                // Cleared before the ?iid parameters and ?invid are added, so values from an
                // earlier use of the shared command are dropped.
                cmdtemp.Parameters.Clear();
                // An empty list leaves idList empty and adds no WHERE clause, so the all-invoices
                // mode then re-costs every item.
                string idList = string.IsNullOrWhiteSpace(itemids) ? "" : BuildItemIdParameters(itemids, cmdtemp);

                // Gives the net unit price of a line. With a type-1 discount, price is scaled by
                // (totvalue + discount) / totvalue. A percentage such as "10%" on totvalue 90
                // becomes 90 × 10 / 90 = 10, so price 100 becomes 111.11. With a type-3 tax, price
                // is then multiplied by 1 − rate / (100 + rate), which turns 100 at 15% into about
                // 86.96.
                string discountNoTaxs = "IFNULL(IFNULL(IF(inv.discountid = 0 OR IFNULL(disc.discounttype,0) != 1,idet.price,idet.price * (totvalue + IF(inv.discountvalue LIKE '%\\%%',inv.totvalue * (REPLACE(inv.discountvalue,\"%\",\"\") / (100 - REPLACE(inv.discountvalue,\"%\",\"\"))),inv.discountvalue))/totvalue),0),0)* IF(tx.taxid = 0 OR IFNULL(tx.taxtype,0) != 3,1,(inv.totvalue - inv.totvalue * (REPLACE(tx.taxvalue,\"%\",\"\") / (100 + REPLACE(tx.taxvalue,\"%\",\"\"))))/inv.totvalue)";

                var query = " UPDATE items AS i SET itemcost = ROUND(" 
                     +val.ToString(CultureInfo.InvariantCulture)+" * ROUND("+Environment.NewLine
                     + " (SELECT ifnull(Sum(ifnull(idet.quantity,0) * ifnull(" + discountNoTaxs + ",0))/sum(ifnull(idet.quantity,0)),0) "+Environment.NewLine+
                     " FROM invoicesdet AS idet LEFT JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid  "+Environment.NewLine+
                     " LEFT JOIN discounts AS disc ON disc.discountid = inv.discountid "+Environment.NewLine+
                    " LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid "+Environment.NewLine+
                    " WHERE inv.invoicetype IN ('Buy') AND inv.manualid != '***' AND "+Environment.NewLine+
                     " idet.theitemid = i.itemid) ,2),2) "+Environment.NewLine+
                     (string.IsNullOrWhiteSpace(itemids) ? "" : " WHERE itemid IN (" + idList + ") ");

                // Only a mode part exactly equal to "Y" after trimming averages over all Buy
                // invoices; any other mode uses the single invoice invid.
                if (opt.Split('-')[0].Trim().Equals("Y"))
                {
                   
                    cmdtemp.CommandText = query;
                }
                else
                {
                    // In single-invoice mode an empty id list updates nothing.
                    if (string.IsNullOrWhiteSpace(itemids))
                        return;

                    // Single-invoice mode: the cost is the quantity-weighted net price of the item's
                    // lines on invoice ?invid times the factor. An item with no matching line gets 0.
                    var sql = " UPDATE items AS i SET itemcost = ROUND ( ("+val.ToString(CultureInfo.InvariantCulture)+" *IFNULL(("+Environment.NewLine+
                        " SELECT ifnull(Sum(ifnull(idet.quantity,0) * ifnull(" + discountNoTaxs + ",0))/sum(ifnull(idet.quantity,0)),0) " +
                        " FROM invoicesdet as idet JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid  LEFT JOIN discounts AS disc ON disc.discountid = inv.discountid "+Environment.NewLine +
                        " LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid "+Environment.NewLine +
                        " WHERE idet.theinvoiceid = ?invid and idet.theitemid = i.itemid AND inv.invoicetype IN ('Buy') AND inv.manualid != '***'  ),0)),2)"+Environment.NewLine+
                         (string.IsNullOrWhiteSpace(itemids) ? "" : " WHERE i.itemid IN (" + idList + ") ");
                    cmdtemp.CommandText = sql;
                    // The invoice id is bound after the ?iid parameters. An empty invid matches no
                    // invoice, which sets the listed items' cost to 0.
                    cmdtemp.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?invid", invid));
                }
                // In both modes a single UPDATE statement re-costs all the selected items.
                cmdtemp.ExecuteNonQuery();
            }
            catch (Exception) { }
           

        }

        /// <summary>
        /// Splits on commas and trims each id. Each id gets its own parameter, ?iid0, ?iid1 and so
        /// on, and the names come back joined by commas. For example, "'5', 7" adds "5" and "7" and
        /// returns "?iid0,?iid1". An empty piece such as the middle of "5,,7" is bound as "".
        /// </summary>
        private static string BuildItemIdParameters(string itemids, MySql.Data.MySqlClient.MySqlCommand cmd)
        {
            var names = new List<string>();
            foreach (var part in itemids.Split(','))
            {
                var id = part.Trim();
                // One pair of surrounding quotes is removed only when the first and last
                // characters are the same quote mark, so "'5" is kept as it is.
                if (id.Length >= 2 && (id[0] == '\'' || id[0] == '"') && id[id.Length - 1] == id[0])
                    id = id.Substring(1, id.Length - 2);
                var name = "?iid" + names.Count;
                cmd.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter(name, id));
                names.Add(name);
            }
            return string.Join(",", names);
        }
    }
}
