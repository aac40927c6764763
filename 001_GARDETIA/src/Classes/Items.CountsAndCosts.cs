/*
 * Totals item quantities from the invoicesdet table and works out unit costs from purchase rows
 * that still have unused quantity. Most methods follow the same steps on a MySqlCommand: clear its
 * parameters, bind the item id, build the SQL text with optional store, unit, color, size or date
 * filters, read the first row, close the reader, and return 0 when the result is NULL. Static
 * overloads that take a command fall back to the shared MySQLClass.cmd1. Because each call
 * replaces the shared command's parameters and text, calls that share it must not overlap.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
namespace GARDETIA.Classes
{
    public partial class Items : ICloneable
    {
        public int getItemCount()
        {
            // Stays 0 when SUM over no matching rows returns NULL, and for item types that have no
            // query.
            int q = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", this.ItemId);
            // Only "a_al" and "a_store" set a query. For any other ItemType, the count is 0.
            // "a_al" sums Col1 rather than Quantity.
            if (ItemType.Equals("a_al"))
            {
                MySQLClass.cmd1.CommandText = " SELECT SUM(Col1) FROM invoicesdet WHERE theItemId=@itemId;";
            }
            else if (ItemType.Equals("a_store"))
            {
                MySQLClass.cmd1.CommandText = " SELECT SUM(Quantity) FROM invoicesdet WHERE theItemId=@itemId;";
            }
            else
            {
                return q;
            }
            MySqlDataReader r = MySQLClass.cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetInt32(0);
            }
            r.Close();
            return q;
        }
        /// <summary>
        /// Totals this item's Quantity over every invoice except InvoiceId, and a storeId of 0
        /// means all stores. Example: rows of 5 on invoice 7 and 3 on invoice 9 give
        /// getItemCountWithout(7) = 3.
        /// </summary>
        public double getItemCountWithout(long InvoiceId, int storeId = 0)
        {
            double q = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", this.ItemId);
            // InvoiceId and a nonzero storeId are written into the text as quoted literals, and
            // the NewLine pieces only separate the clauses.
            MySQLClass.cmd1.CommandText = " SELECT SUM(Quantity) FROM invoicesdet " + Environment.NewLine
                   + " WHERE theItemId = @itemId " + Environment.NewLine
                   + " AND theInvoiceId <> '" + InvoiceId + "' " + Environment.NewLine
                   + (storeId == 0 ? " " : " AND StoreId = '" + storeId + "' ") + Environment.NewLine
                   + ";";
            MySqlDataReader r = MySQLClass.cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetDouble(0);
            }
            r.Close();
            return q;
        }
        /// <summary>
        /// An empty color or size matches every row; otherwise only the same color or size counts.
        /// </summary>
        public double getShoesCountWithout(long InvoiceId, int storeId = 0, string color = "", string size = "")
        {
            double q = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", this.ItemId);
            // Null is turned into an empty string, which the SQL takes as no filter. Example:
            // color "red" with size "" counts red rows of every size.
            MySQLClass.cmd1.Parameters.AddWithValue("@color", color ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@size", size ?? "");
            MySQLClass.cmd1.CommandText = " SELECT SUM(Quantity) FROM invoicesdet " +
                              " WHERE theItemId= @itemId AND theInvoiceId <> " + InvoiceId + " " +
                              " AND (@color = '' OR color = @color) " +
                              " AND (@size = '' OR size = @size) " +
                              (storeId == 0 ? " " : " AND StoreId = " + storeId) + " ; ";
            MySqlDataReader r = MySQLClass.cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetDouble(0);
            }
            r.Close();
            return q;
        }
        /// <summary>
        /// Runs the same query as the instance method but takes the item id as an argument, so it
        /// needs no Items object.
        /// </summary>
        public static double getShoesCountWithout1(long InvoiceId, string ItemId, int storeId = 0, string color = "", string size = "")
        {
            double q = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", ItemId);
            MySQLClass.cmd1.Parameters.AddWithValue("@color", color ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@size", size ?? "");
            MySQLClass.cmd1.CommandText = " SELECT SUM(Quantity) FROM invoicesdet " +
                              " WHERE theItemId= @itemId AND theInvoiceId <> " + InvoiceId + " " +
                              " AND (@color = '' OR color = @color) " +
                              " AND (@size = '' OR size = @size) " +
                              (storeId == 0 ? " " : " AND StoreId = " + storeId) + " ; ";
            MySqlDataReader r = MySQLClass.cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetDouble(0);
            }
            r.Close();
            return q;
        }
        /// <summary>
        /// BeforeId is put as-is between theInvoiceId and InvoiceId, so the default "&lt;&gt;"
        /// leaves out one invoice. Example: InvoiceId 10 with BeforeId "&lt;" totals only invoices
        /// whose id is below 10. An empty UnitId leaves out the spcol8 filter.
        /// </summary>
        public static double getItemCountWithout(long InvoiceId, string itemID, int storeId = 0, string UnitId = "", string BeforeId = "<>", MySqlCommand cmd1 = null)
        {
            // A command passed in by the caller is used as it is; only a null argument falls back
            // to the shared command.
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            double q = 0;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemID);
            cmd1.Parameters.AddWithValue("@unitId", UnitId);
            cmd1.CommandText = " SELECT SUM(Quantity) FROM invoicesdet " +
                               " WHERE theItemId= @itemId AND theInvoiceId " + BeforeId + " " + InvoiceId + " " +
                               (UnitId == "" ? " " : " AND spcol8 = @unitId") +
                               (storeId == 0 ? " " : " AND StoreId = " + storeId) + " ;";
            MySqlDataReader r = cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetDouble(0);
            }
            r.Close();
            return q;
        }
        /// <summary>
        /// Returns {Quantity, Price} from the first detail row of the invoice in theinvoiceid,
        /// detid order. Both stay 0 when there is no row.
        /// </summary>
        public static double[] getFirstItemCount(string InvoiceId, string itemID, int storeId = 0, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            double[] res = new double[2];
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemID);
            cmd1.Parameters.AddWithValue("@invoiceId", InvoiceId ?? "");
            // A blank itemID drops the item condition, so the first row of the invoice is taken
            // whatever its item.
            cmd1.CommandText = " SELECT Quantity,Price FROM invoicesdet WHERE " + (string.IsNullOrWhiteSpace(itemID) ? " " : " theItemId = @itemId AND ") + " theInvoiceId = @invoiceId" +
                               (storeId == 0 ? " " : " AND StoreId = " + storeId) +
                               " ORDER BY theinvoiceid,detid LIMIT 1; ";
            MySqlDataReader r = cmd1.ExecuteReader();
            if (r.Read())
            {
                // Only Quantity is checked for NULL; once it has a value, Price is read as well.
                if (!r.IsDBNull(0))
                {
                    res[0] = r.GetDouble(0);
                    res[1] = r.GetDouble(1);
                }
            }
            r.Close();
            return res;
        }
        /// <summary>
        /// Same result as the static getItemCountWithout with BeforeId "&lt;&gt;" and no unit
        /// filter.
        /// </summary>
        public static double getItemCountWithout1(long InvoiceId, string itemid, int storeId = 0, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            double q = 0;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@itemId", itemid);
            cmd1.CommandText = " SELECT SUM(Quantity) FROM invoicesdet WHERE theItemId= @itemId AND theInvoiceId <> " + InvoiceId + "" +
                              (storeId == 0 ? " " : " AND StoreId = " + storeId) + " ; ";
            MySqlDataReader r = cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetDouble(0);
            }
            r.Close();
            return q;
        }
        /// <summary>
        /// Joins invoices so rows can be filtered by invoice date. sign is the comparison placed
        /// between the two DATE values, and a blank Date drops the date condition. Sell is raw SQL
        /// put just before the item condition, so when it is not empty it has to end with AND.
        /// </summary>
        public static double getItemCountWithoutDate(string itemid, string Date = "", string sign = "=", string Sell = "")
        {
            double q = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", itemid);
            MySQLClass.cmd1.Parameters.AddWithValue("@date", Date);
            // IFNULL turns an empty sum into 0. Example: sign "<" totals quantities on invoices
            // dated before the given day.
            MySQLClass.cmd1.CommandText = "SELECT IFNULL(SUM(Quantity),0) FROM invoicesdet " +
                                          "JOIN invoices ON invoiceid = theinvoiceid  WHERE " + (string.IsNullOrWhiteSpace(Date) ? " " : " DATE(invoicedate) " + sign + " DATE(@date) AND ") + Sell + " theItemId= @itemId ; ";

            MySqlDataReader r = MySQLClass.cmd1.ExecuteReader();
            if (r.Read())
            {
                if (!r.IsDBNull(0))
                    q = r.GetDouble(0);
            }
            r.Close();
            return q;
        }

        /// <summary>
        /// Returns the quantity-weighted average price of the unused stock left on Buy and
        /// ReturnSell rows: SUM(price * free) / SUM(free). Example: a row with price 10 and 2 free
        /// plus a row with price 16 and 1 free give (20 + 16) / 3 = 12.
        /// </summary>
        public static double getFIFOCost(string itemId, long storeId = 0)
        {
            MySqlDataReader r = null;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", itemId);
            // The filter free > 0 keeps fully used rows out, so the divisor cannot be zero. With
            // no such rows both sums are NULL and IFNULL returns 0.
            MySQLClass.cmd1.CommandText = "SELECT IFNULL(SUM(det.Price * (det.Quantity - det.used))/SUM(det.Quantity - det.used),0) AS 'free' " +
                                             " FROM invoicesdet AS det " +
                                             " LEFT JOIN invoices AS invoice ON det.theInvoiceId = invoice.InvoiceId " +
                                             " WHERE (det.Quantity - det.used) > 0 AND det.theItemId = @itemId AND (invoice.InvoiceType = 'Buy' OR invoice.InvoiceType='ReturnSell');";
            // Any exception is swallowed and 0 is returned, and the finally block closes the
            // reader on every path.
            try
            {
                r = MySQLClass.cmd1.ExecuteReader();
                if (r.Read())
                    return r.GetDouble(0);
            }
            catch (Exception)
            {
                // Ignore
            }
            finally
            {
                if (r != null)
                    r.Close();
            }
            return 0;
        }
        /// <summary>
        /// Works out the same weighted average as getFIFOCost, but in C# from the (price, free)
        /// pairs. Item1 is the price and Item2 the free quantity.
        /// </summary>
        public static double GetPriceOfItem(string itemId, long storeId = 0)
        {
            double q = 0;
            double total_Qtyinvoice = 0;
            double total_Cost = 0;
            List<Tuple<double, double>> QuantityPriceList = GetPriceAndFreeQuantityAvaliable(itemId, storeId);
            foreach (var item in QuantityPriceList)
            {
                total_Cost += item.Item1 * item.Item2;
                total_Qtyinvoice += item.Item2;
            }
            // With no free quantity the result stays 0 instead of dividing by zero.
            if (total_Qtyinvoice > 0)
                q = total_Cost / total_Qtyinvoice;
            return q;
        }
        /// <summary>
        /// Lists a (price, free) pair for each Buy or ReturnSell detail row of the item that still
        /// has unused quantity.
        /// </summary>
        public static List<Tuple<double, double>> GetPriceAndFreeQuantityAvaliable(string itemId, long storeId = 0)
        {
            List<Tuple<double, double>> result = new List<Tuple<double, double>>();
            MySqlDataReader r = null;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", itemId);
            // The InvoiceType test in WHERE also drops detail rows that have no matching invoice,
            // even though the join is a LEFT JOIN.
            MySQLClass.cmd1.CommandText = @"SELECT det.Price , (det.Quantity - det.used) AS 'free' " +
                                              " FROM invoicesdet AS det " +
                                              " LEFT JOIN invoices AS invoice ON det.theInvoiceId = invoice.InvoiceId " +
                                              " WHERE (det.Quantity - det.used) > 0 AND " +
                                              " det.theItemId = @itemId " +
                                              " AND (invoice.InvoiceType = 'Buy' OR invoice.InvoiceType='ReturnSell')";
            try
            {
                r = MySQLClass.cmd1.ExecuteReader();
                while (r.Read())
                {
                    double price = r.GetDouble(0);//price
                    double free = r.GetDouble(1); //free
                    Tuple<double, double> temp = new Tuple<double, double>(price, free);
                    result.Add(temp);
                }
                r.Close();
            }
            catch (Exception)
            {
                if (r != null)
                    r.Close();
            }
            return result;
        }

        /// <summary>
        /// Puts the select list held in selectStr_ItemsEarnings before a join of invoices,
        /// accounts, items and costsdet. An empty ItemId returns rows for every item.
        /// </summary>
        public static DataTable allItemsEarnings(string ItemId = "")
        {
            // Build Sql Command
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", ItemId);
            MySQLClass.cmd1.CommandText = selectStr_ItemsEarnings
            + " FROM invoices,accounts,items,costsdet "
            + " WHERE theAccountId=AccountId AND  theInvoiceId = InvoiceId AND theItemId=ItemId " + (ItemId == "" ? ";" : "AND ItemId=@itemId;");
            // Execute command
            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            // Fill data table
            DataTable table = new DataTable();
            // The adapter runs the command on the shared cmd1 and loads every returned row into
            // the new table.
            adapter.Fill(table);
            return table;
        }



    }
}
