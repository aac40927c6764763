/*
 * Stores and reads the recipe rows for manufactured items. Each itemsproduction row links a
 * component item and its per-unit quantity to the item it goes into (RefItemId). Instance methods
 * write one row, and static methods delete or read all rows of one RefItemId.
 * retreiveInvItemsShoes turns those rows into negative-quantity invoice lines, priced through
 * InvoicesDet.GetItemProdCosts. The database methods share MySQLClass.cmd1 (retreiveInvItemsShoes
 * uses cmd3) and replace its command text, so calls must run one at a time and each reader must be
 * closed before the next call.
 */
using GARDETIA.Global;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using static GARDETIA.Global.Functions;
using System.Data.Common;

namespace GARDETIA.Classes
{
    public class ItemsProduction
    {
        public string theItemId { get; set; }
        public double Quantity { set; get; }
        public string RefItemId { get; set; }
        public ItemsProduction()
        {
            theItemId = "";
            Quantity = 0;
        }

        /// <summary>
        /// Returns true once the row is written and false on a MySqlException, which is discarded;
        /// other exception types propagate. The INSERT has no column list, so the three values must
        /// stay in the table's column order: theItemId, Quantity, RefItemId.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "INSERT INTO itemsproduction VALUES (@theItemId, @Quantity, @RefItemId);";
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                // Quantity is sent as a numeric value, so its format does not depend on the current culture.
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Matches on both theItemId and RefItemId, so only the Quantity of an existing component
        /// row changes and theItemId is set to its own value. It returns true even when no row
        /// matches.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "UPDATE itemsproduction SET theItemId = @theItemId, Quantity = @Quantity WHERE theItemId = @theItemId AND RefItemId = @RefItemId; ";
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Removes every row whose RefItemId equals the argument, which is the whole recipe of one
        /// produced item rather than one component. Returns false only on a MySqlException.
        /// </summary>
        public static bool delete(string theitemid)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "Delete from itemsproduction WHERE RefItemId = @RefItemId; ";
                MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", theitemid);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Reads columns by position: 0 theItemId, 1 Quantity, 2 RefItemId. On a MySqlException the
        /// rows read so far are returned, possibly none. The finally block closes the reader so
        /// cmd1 can be used again.
        /// </summary>
        public static List<ItemsProduction> retreiveItemsShoes(string RefItemId)
        {
            MySqlDataReader reader1 = null;
            var list = new List<ItemsProduction>();
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "SELECT * FROM itemsproduction WHERE RefItemId = @RefItemId;";
                MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId);
                reader1 = MySQLClass.cmd1.ExecuteReader();
                while (reader1.Read())
                {
                    var ifs = new ItemsProduction();
                    ifs.theItemId = reader1.GetValue<string>(0);
                    ifs.Quantity = reader1.GetDouble(1);
                    ifs.RefItemId = reader1.GetValue<string>(2);
                    list.Add(ifs);

                }

            }
            catch (MySqlException ex)
            {

            }
            finally
            {
                if (reader1 != null)
                {
                    reader1.Close();
                }
            }


            return list;

        }

        /// <summary>
        /// The sum covers every entry in costs after the append, including any the caller put there
        /// before. Example: costs already holds one entry priced 3 and AllItemAccounts adds entries
        /// priced 2 and 5, so costs ends with three entries and 10 is returned.
        /// </summary>
        public static double getAdditionalCosts(string itemID, List<ItemAccounts> costs)
        {
            double ret = 0;
            costs.AddRange(ItemAccounts.AllItemAccounts(itemID));
            foreach (ItemAccounts itemAccounts in costs)
            {
                ret += itemAccounts.ItemPrice;
            }
            return ret;
        }

        /// <summary>
        /// Returns either error text or, on success, the total as amt.ToString(), formatted in the
        /// current culture; the caller must tell the two apart. Invoice lines for the components
        /// are appended to listInvoicesDet.
        /// </summary>
        public static string retreiveInvItemsShoes(List<InvoicesDet> listInvoicesDet, double SQuant, double CQuant, double SSize, double Col4, string defColor, long SellInvoiceId, int StoreId, string RefItemId, string AccId, bool breakme = true)
        {

            string gErrMSg = "", lErrMSg = "";
            List<InvoicesDet> lListInvoicesDet = new List<InvoicesDet>();
            MySqlDataReader reader2 = null;
            double amt = 0;
            try
            {
                bool unitChk = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");

                MySQLClass.cmd3.Parameters.Clear();
                // The join adds each component's itemtype from items, and that value is passed on
                // to GetItemProdCosts.
                MySQLClass.cmd3.CommandText = " SELECT its.*,i.itemtype as 'ItemType' FROM itemsproduction as its join items as i on i.itemid = its.theItemId WHERE its.RefItemId = @RefItemId;";
                MySQLClass.cmd3.Parameters.AddWithValue("@RefItemId", RefItemId);

                reader2 = MySQLClass.cmd3.ExecuteReader();

                List<Tuple<double, double>> avgPrice = new List<Tuple<double, double>>();

                // An item with no recipe rows yields a message prefixed with Col4 and SEPR2.
                // Returning inside try still runs the finally block, which closes reader2.
                if (!reader2.HasRows)
                    return Col4.ToString() + HelperVars.SEPR2 + "الصنف " + GetVal("ItemString", "items", "itemid", RefItemId) + "||" + Col4 + HelperVars.SEPR2 + "قم بإدخال المواد الخام اللازمة في تعريف الصنف";

                string itemstype = "";
                double myCalcQuant = 0;
                string color = defColor;

                while (reader2.Read())
                {
                    // GetItemProdCosts fills avgPrice with (quantity, price) pairs for the current
                    // component only, so the list is cleared for each row.
                    avgPrice.Clear();
 
                    itemstype = reader2.GetValue<string>(reader2.GetOrdinal("ItemType"));

                    myCalcQuant = SQuant;

                    // The amount requested is the recipe quantity times SQuant. For example, 0.5
                    // per unit with SQuant 4 asks for 2 of the component.
                    lErrMSg = InvoicesDet.GetItemProdCosts(avgPrice, itemstype, 0, SSize.ToString(), color, SellInvoiceId, reader2.GetValue<string>(0), reader2.GetDouble(1) * myCalcQuant, StoreId, AccId);
                    if (!string.IsNullOrWhiteSpace(lErrMSg))
                    {
                        // With breakme, the first error replaces gErrMSg and stops the loop.
                        // Otherwise each error is appended as Col4, SEPR2, the message and "||",
                        // and the remaining components are still costed. In both cases, lines
                        // built for components costed earlier are kept.
                        if (breakme)
                        {
                            gErrMSg = lErrMSg;
                            break;
                        }
                        else
                            gErrMSg = gErrMSg + Col4 + HelperVars.SEPR2 + lErrMSg + "||";
                    }

                    if (string.IsNullOrWhiteSpace(lErrMSg))
                        foreach (Tuple<double, double> item in avgPrice)
                        {
                            InvoicesDet invDet = new InvoicesDet();
                            invDet.theItemId = reader2.GetValue<string>(0);
                            // For example, the pair (2, 5.5) gives Quantity -2 and Price 5.5, and
                            // adds 11 to amt.
                            invDet.Quantity = Math.Abs(item.Item1) * -1;
                            invDet.Price = item.Item2;
                            invDet.StoreId = StoreId;
                            invDet.Status = "B";
                            invDet.Col4 = Col4;
    
                            amt += item.Item1 * item.Item2;
                            lListInvoicesDet.Add(invDet);
                        }

                }

                // Lines reach the caller's list only when the loop ends, normally or by break,
                // without an exception.
                listInvoicesDet.AddRange(lListInvoicesDet);


            }
            catch (Exception ex)
            {
                // Any exception, not only a MySqlException, becomes part of the returned error
                // text.
                gErrMSg = gErrMSg + Col4 + HelperVars.SEPR2 + ex.Message + "||";

            }
            finally
            {
                if (reader2 != null)
                {
                    reader2.Close();
                }
            }

            if (!string.IsNullOrWhiteSpace(gErrMSg))
                return gErrMSg;
            else
                return amt.ToString() ;
        }

        /// <summary>
        /// Returns one row per produced item that has recipe rows, with its RefItemId and
        /// itemstring under an Arabic column alias. cmd1's parameters are not cleared here, and the
        /// query uses none.
        /// </summary>
        public static DataTable AllItemProd(string Str)
        {

                MySQLClass.cmd1.CommandText = " SELECT DISTINCT itp.RefItemId,i.itemstring AS 'الصنف'  FROM itemsproduction AS itp JOIN items AS i ON i.itemid = itp.RefItemId  Order By theItemId DESC;";

            MySqlDataAdapter da1 = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable dt1 = new DataTable();
                da1.Fill(dt1);

            return dt1;

        }

        /// <summary>
        /// Gives the same result as retreiveItemsShoes but has no try block, so any exception
        /// reaches the caller.
        /// </summary>
        public static List<ItemsProduction> AllItemsProduction(string RefItemId)
        {
            var list = new List<ItemsProduction>();
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "SELECT * FROM itemsproduction WHERE RefItemId = @RefItemId;";
                MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId);
            var reader1 = MySQLClass.cmd1.ExecuteReader();

            while (reader1.Read())
            {
                var ifs = new ItemsProduction();
                ifs.theItemId = reader1.GetValue<string>(0);
                ifs.Quantity = reader1.GetDouble(1);
                ifs.RefItemId = reader1.GetValue<string>(2);

                list.Add(ifs);
            }

            reader1.Close();

            return list;
        }
    }

}
