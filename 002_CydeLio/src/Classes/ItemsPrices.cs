/*
 * Reads and writes rows of the itemsprices table, where each price is held per price list, item
 * and unit. Most methods run on the shared MySQLClass.Localcmd. Several take an optional command
 * that is used in its place when it is not null. Each call clears the command's parameters, binds
 * its own, sets CommandText and then executes, so a call must not overlap another that uses the
 * same command. Errors are handled in different ways: some methods rethrow them, some return
 * false, one returns null and insert ignores them.
 */
using CydeLio.Classes.Database;
using System.Collections.Generic;
using System.Data;

namespace CydeLio.Classes
{
    /// <summary>
    /// One row of itemsprices, with a sell and a buy price for an item in one unit on one price
    /// list.
    /// </summary>
    public class ItemsPrices
    {
        public long PriceListId { get; set; }
        public string ItemId { get; set; }
        public double SellPrice { get; set; }
        public double BuyPrice { get; set; }
        public string itemunit { get; set; }
        public string Equation { get; set; }
        /// <summary>
        /// A new object has PriceListId -1 until it is set. Its unit and equation are empty strings
        /// rather than null.
        /// </summary>
        public ItemsPrices()
        {
            this.PriceListId = -1;
            // This chained assignment gives both itemunit and Equation the value "".
            this.itemunit = Equation = "";
        }

        public static void UpdateItemPrice(bool IsBuy, string PriceVal, string ItemId, string itemunit="")
        {
            try
            {
                string sell_or_buy = "SellPrice";
                if (IsBuy)
                {
                    sell_or_buy = "BuyPrice";
                }
                // The shared command still holds the parameters of its last use, so they are
                // cleared before new names are bound.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@PriceVal", PriceVal ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@itemunit", itemunit ?? "");
                // A column name cannot be a parameter, so the chosen column is joined into the
                // text. A blank unit leaves out the unit filter.
                MySQLClass.Localcmd.CommandText = "UPDATE itemsprices SET " + sell_or_buy + " = @PriceVal WHERE ItemId = @ItemId AND PriceListId = '1' "+(string.IsNullOrWhiteSpace(itemunit)?"": " AND itemunit = @itemunit ")+";";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Renames an item on every price list and in every unit at once.
        /// </summary>
        public static void UpdateItemId(string OldId ,string NewId)
        {
            try
            {
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@NewId", NewId ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldId", OldId ?? "");
                MySQLClass.Localcmd.CommandText = "UPDATE itemsprices SET ItemId = @NewId WHERE ItemId = @OldId;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Removes every row in the table. No parameters are cleared, because the statement uses
        /// none.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "TRUNCATE TABLE itemsprices;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { throw; }
        }

        /// <summary>
        /// Returns the row count of the table. It returns 0 if the reader yields no row.
        /// </summary>
        public static long getCountofItemPrices()
        {
            long cnt = 0L;
            MySQLClass.Localcmd.CommandText = ("select count(*) FROM itemsprices;");
            // The reader is closed before the method returns. On MySQL a connection allows only
            // one open reader, so the next command on it would fail otherwise.
            MySql.Data.MySqlClient.MySqlDataReader r = MySQLClass.Localcmd.ExecuteReader();
            while (r.Read())
            {
                cnt = r.GetInt64(0);
            }
            r.Close();
            return cnt;
        }
        /// <summary>
        /// Returns null when no row matches. With a blank unit, the unit filter is dropped and
        /// LIMIT 1 returns one row from any unit. There is no ORDER BY, so which unit's row comes
        /// back is not fixed.
        /// </summary>
        public static ItemsPrices retreiveItemsPrice(long PriceListID, string ItemID  , string itemunit = "", MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            ItemsPrices ItmP = null;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ItemId", ItemID ?? "");
            cmd1.Parameters.AddWithValue("@itemunit", itemunit ?? "");
            // PriceListID is a long, so it is added to the text as a plain number. The item and
            // unit are bound as parameters.
            cmd1.CommandText = ("SELECT * FROM itemsprices WHERE PriceListId = " + PriceListID + " AND ItemId = @ItemId "+ (string.IsNullOrWhiteSpace(itemunit) ? "" : " AND itemunit = @itemunit ") + " LIMIT 1;");
            MySql.Data.MySqlClient.MySqlDataReader r = cmd1.ExecuteReader();
            if (r.Read())
            {
                ItmP = new ItemsPrices();
                ItmP.PriceListId = r.GetInt64(r.GetOrdinal("PriceListId"));
                ItmP.ItemId = r["ItemId"] as string;
                ItmP.SellPrice = r.GetDouble(r.GetOrdinal("SellPrice"));
                ItmP.BuyPrice = r.GetDouble(r.GetOrdinal("BuyPrice"));

                ItmP.itemunit = r.GetValue<string>(r.GetOrdinal("itemunit"));
                ItmP.Equation = r.GetValue<string>(r.GetOrdinal("Equation"));
            }

            r.Close();
            return ItmP;
        }

        /// <summary>
        /// Deletes the item's rows on every price list and in every unit. It returns false only on
        /// a MySqlException. Other exceptions reach the caller.
        /// </summary>
        public static bool Permenantdelete(string ItemId)
        {
            try
            {
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                MySQLClass.Localcmd.CommandText = ("DELETE FROM itemsprices WHERE ItemId = @ItemId;");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Loads all rows of one price list, sorted by ItemId. It returns an empty list when the
        /// list has no rows.
        /// </summary>
        public static List<ItemsPrices> retreiveItemsPriceList(long PriceListID)
        {
            List<ItemsPrices> ls = new List<ItemsPrices>();
            MySQLClass.Localcmd.CommandText = ("SELECT * FROM itemsprices WHERE PriceListId = " + PriceListID + " ORDER BY ItemId");
            MySql.Data.MySqlClient.MySqlDataReader r = MySQLClass.Localcmd.ExecuteReader();

            while (r.Read())
            {
                ItemsPrices ItmP = new ItemsPrices();
                ItmP.PriceListId = r.GetInt64(r.GetOrdinal("PriceListId"));
                ItmP.ItemId = r["ItemId"] as string;
                ItmP.SellPrice = r.GetDouble(r.GetOrdinal("SellPrice"));
                ItmP.BuyPrice = r.GetDouble(r.GetOrdinal("BuyPrice"));

                ItmP.itemunit = r.GetValue<string>(r.GetOrdinal("itemunit"));
                ItmP.Equation = r.GetValue<string>(r.GetOrdinal("Equation"));
                ls.Add(ItmP);
            }
            r.Close();
            return ls;
        }

        /// <summary>
        /// Joins each price of the item to its row in pricelists, giving the list's name and type
        /// with the sell and buy prices. A blank Unit returns prices for all units. Any failure
        /// while filling returns null instead of a table.
        /// </summary>
        public static DataTable GetListPricesItemUnit(string ItemId, string Unit ="", MySql.Data.MySqlClient.MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }
            string condind = "";
            if (!string.IsNullOrWhiteSpace(Unit))
            {
                condind = " AND itp.`itemunit` = @Unit ";
            }
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            // @Unit is bound even when the unit filter is left out. An unused parameter does no
            // harm here.
            cmd.Parameters.AddWithValue("@Unit", Unit ?? "");
            // In an inner join, the ItemId test in the ON clause filters the same way a WHERE
            // clause would.
            cmd.CommandText = ("SELECT p.priceliststring,sellprice,buyprice,pricelisttype\r\nFROM itemsprices AS itp JOIN pricelists AS p\r\nON itp.pricelistid = p.pricelistid\r\n AND itemid = @ItemId " + condind + " ");
            var myAdap = new MySql.Data.MySqlClient.MySqlDataAdapter(cmd);

            DataTable dtbl = null;
            try
            {
                dtbl = new DataTable();
                myAdap.Fill(dtbl);
            }
            catch
            {
                return null;
            }
            return dtbl;
        }

        /// <summary>
        /// Adds this object as a new row. Any MySqlException is ignored, so the caller gets no sign
        /// of whether a row was added.
        /// </summary>
        public void insert(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            try
            {
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@PriceListId", PriceListId);
                cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                cmd1.Parameters.AddWithValue("@SellPrice", SellPrice);
                cmd1.Parameters.AddWithValue("@BuyPrice", BuyPrice);
                cmd1.Parameters.AddWithValue("@itemunit", itemunit ?? "");
                cmd1.Parameters.AddWithValue("@Equation", Equation ?? "");
                cmd1.CommandText = (" INSERT INTO itemsprices(PriceListId,ItemId,SellPrice,BuyPrice,itemunit,Equation)  " +
                    "VALUES (@PriceListId, @ItemId,@SellPrice,@BuyPrice,@itemunit,@Equation);");
                cmd1.ExecuteNonQuery();
             }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return;
        }

        /// <summary>
        /// With REPLACE INTO, MySQL first deletes any row that clashes on a unique key and then
        /// inserts this one. It returns false on any exception at execution.
        /// </summary>
        public bool Replace(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@PriceListId", PriceListId);
            cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            cmd1.Parameters.AddWithValue("@SellPrice", SellPrice);
            cmd1.Parameters.AddWithValue("@BuyPrice", BuyPrice);
            cmd1.Parameters.AddWithValue("@itemunit", itemunit ?? "");
            cmd1.Parameters.AddWithValue("@Equation", Equation ?? "");
            cmd1.CommandText =("Replace into itemsprices(PriceListId,ItemId,SellPrice,BuyPrice,itemunit,Equation)  " +
                "Values(@PriceListId,@ItemId,@SellPrice,@BuyPrice,@itemunit,@Equation)");
            try
            {
                cmd1.ExecuteNonQuery();
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Matches rows by exact price list, item and unit. An empty itemunit therefore matches
        /// only rows whose unit is empty, unlike UpdateItemPrice, where a blank unit matches all
        /// units. The number of affected rows is not checked, so it returns true even when no row
        /// matched.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@SellPrice", SellPrice);
                MySQLClass.Localcmd.Parameters.AddWithValue("@BuyPrice", BuyPrice);
                MySQLClass.Localcmd.Parameters.AddWithValue("@Equation", Equation ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@PriceListId", PriceListId);
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                MySQLClass.Localcmd.Parameters.AddWithValue("@itemunit", itemunit ?? "");
                MySQLClass.Localcmd.CommandText = (" UPDATE itemsprices " +
               " SET  SellPrice = @SellPrice," +
                " BuyPrice = @BuyPrice," +
                "Equation = @Equation " +
               "WHERE PriceListId = @PriceListId " +
               "AND ItemId = @ItemId AND itemunit = @itemunit;");
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// EXISTS yields 0 or 1. The value is read as a string and compared to "1". The method
        /// reads no instance state, so any object can call it.
        /// </summary>
        public bool CheckExistForItems(string ItemID)
        {
            try
            {
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemID ?? "");
                MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM itemsprices WHERE ItemId = @ItemId)";
                MySql.Data.MySqlClient.MySqlDataReader rdr = MySQLClass.Localcmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    rdr.Read();
                    string result = rdr.GetValue<string>(0);
                    rdr.Close();
                    if (result.Equals("1"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            // Reached when the reader has no row or a MySqlException was caught. Both cases count
            // as the item not existing.
            return false;
        }
    }
}
