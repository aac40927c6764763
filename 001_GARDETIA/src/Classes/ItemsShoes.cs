/*
 * Reads and writes two shoe tables through the shared static MySQL commands. itemshoes holds the
 * component items, quantities and colours recorded under a RefItemId, and ItemsShoesMap maps a
 * barcode to a colour, size and RefItemId. Each method that binds parameters clears them first,
 * because cmd1 and cmd3 are static objects reused by every call, so calls must run one after
 * another. Most methods swallow MySqlException and report failure through a false, empty, null or
 * partial result. retreiveInvItemsShoes turns a RefItemId's components into negative-quantity
 * invoice lines and a cost total, while AddToDataTable and RetreiveDTMoneyShoesOrder build summary
 * rows for orders or invoices.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static GARDETIA.Global.HelperVars;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One itemshoes row: a component theItemId with its Quantity, a colour reference in SColor and
    /// a State flag, listed under RefItemId. The property order matches the table's column order,
    /// which insert's positional VALUES and retreiveItemsShoes's ordinal reads both rely on.
    /// </summary>
    public class ItemsShoes
    {
        public string theItemId { set; get; }
        public double Quantity { set; get; }
        public string SColor { set; get; }
        public bool State { set; get; }
        public string RefItemId { set; get; }
        /// <summary>
        /// RefItemId is left null here; insert, update and the queries send an empty string in its
        /// place.
        /// </summary>
        public ItemsShoes()
        {
            this.theItemId = "";
            this.SColor = "";
            this.Quantity = 0;
            this.State = false;
        }

        /// <summary>
        /// Returns false only on a MySqlException, for example when the table's columns no longer
        /// line up with the five positional values; any other exception propagates to the caller.
        /// </summary>
        public bool insert()
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@SColor", SColor ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@State", State);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                // VALUES without a column list fills columns by position, so the five parameters
                // must stay in the table's column order.
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "INSERT INTO itemshoes VALUES (@theItemId, @Quantity, @SColor, @State, @RefItemId);";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the row by both theItemId and RefItemId, so only Quantity, SColor and State really
        /// change; theItemId is set to its own WHERE value. Returns true even when no row matched,
        /// since the affected-row count is not read.
        /// </summary>
        public bool update()
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@SColor", SColor ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@State", State);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "UPDATE itemshoes SET theItemId = @theItemId, Quantity = @Quantity, SColor = @SColor, State = @State WHERE theItemId = @theItemId AND RefItemId = @RefItemId; ";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// The argument is matched against RefItemId, so every component row recorded under that
        /// reference is removed in one statement.
        /// </summary>
        public static bool delete(string theitemid)
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", theitemid ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "Delete from itemshoes WHERE RefItemId = @RefItemId; ";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the names of the active (State = TRUE) components of RefItemId, sorted by item
        /// name and joined into one display string; an empty string means none were found or the
        /// query failed.
        /// </summary>
        public static string retreiveItemsShoesItems(string RefItemId)
        {
            string names = "";
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT i.itemstring FROM itemshoes AS its JOIN items AS i ON i.itemid = its.theitemid WHERE state = TRUE AND RefItemId = @RefItemId Order By i.ItemString;";
                Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                // Each name is followed by a seven-character separator: three spaces, a comma and
                // three spaces.
                while (Reader.Read()) { names += (Reader.GetValue<string>(0) + "   ,   "); }
                // Cutting four characters drops the last comma and the three spaces after it; for
                // names A and B the result is A   ,   B followed by three spaces.
                if (!string.IsNullOrWhiteSpace(names)) { names = names.Substring(0, names.Length - 4); } /// REMOVE LAST -> ","
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            finally { if (Reader != null) { Reader.Close(); } }
            return names;
        }
        /// <summary>
        /// Loads every itemshoes row under RefItemId, active or not, ordered by theItemId, reading
        /// columns by position. Returns an empty list when none exist or the query fails, and a
        /// partial list if the failure comes while reading.
        /// </summary>
        public static List<ItemsShoes> retreiveItemsShoes(string RefItemId)
        {
            List<ItemsShoes> getitemsshoes = new List<ItemsShoes>();
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM itemshoes WHERE RefItemId = @RefItemId ORDER BY theitemid;";
                Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    ItemsShoes item = new ItemsShoes();
                    item.theItemId = Reader.GetValue<string>(0);
                    item.Quantity = Reader.GetDouble(1);
                    item.SColor = Reader.GetValue<string>(2);
                    item.State = Reader.GetBoolean(3);
                    item.RefItemId = Reader.GetValue<string>(4);
                    getitemsshoes.Add(item);
                }

            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            finally { if (Reader != null) { Reader.Close(); } }
            return getitemsshoes;
        }
        /// <summary>
        /// Expands the components of RefItemId into invoice lines: for each component,
        /// GetShoesItemCosts supplies the amounts and unit costs to take, and one negative-quantity
        /// line is built per returned pair, with all lines added to listInvoicesDet. With breakme
        /// true it returns the running cost total as text, or the first error message after
        /// stopping at that component. With breakme false it goes through every component and
        /// returns only the collected messages, each as Col4, SEPR2, the message and ||, empty when
        /// nothing failed.
        /// </summary>
        public static string retreiveInvItemsShoes(List<InvoicesDet> listInvoicesDet,double SQuant, double CQuant, string SSize, double Col4,string defColor, long SellInvoiceId, int StoreId ,string RefItemId, string AccId, bool breakme = true, bool AddIfBreaked = false)
        {
            string Color;
            string st = "", addthis="";
            List<InvoicesDet> ListToReturn = new List<InvoicesDet>();
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                // Runs on cmd3 rather than cmd1, which the other methods in this file use; this
                // reader stays open through the whole loop while GetVal, GetShoesItemCosts and
                // Items.retreiveItemType are called.
                GARDETIA.Classes.Database.MySQLClass.cmd3.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd3.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd3.CommandText = "SELECT its.theItemId,its.Quantity,its.SColor,its.RefItemId,i.itemtype as 'ItemType' FROM itemshoes as its join items as i on i.itemid = its.theItemId WHERE its.RefItemId = @RefItemId;";
                Reader = GARDETIA.Classes.Database.MySQLClass.cmd3.ExecuteReader();

                // Filled by GetShoesItemCosts for one component at a time with pairs the loop
                // reads as (quantity, unit cost); cleared at the top of each pass.
                List<Tuple<double, double>> DoubleList = new List<Tuple<double, double>>();
                InvoicesDet newdetw;
                // Accumulates quantity times unit cost over every line built in this call, not
                // only the current component.
                double TotalCost = 0;
                // With no components defined, returns two Col4-prefixed messages joined by || that
                // name the item, whatever breakme is, and leaves listInvoicesDet unchanged; the
                // finally block still closes the reader.
                if (!Reader.HasRows) return Col4.ToString() + SEPR2 + "الصنف " + Global.Functions.GetVal("ItemString", "items", "itemid", RefItemId) + "||" + Col4.ToString() + SEPR2 + "قم بإدخال المواد الخام اللازمة في تعريف الصنف";
                string theitemtype = "";
                double myQuant = 0;
                // Color starts as defColor and is reassigned only by a_Shoes_SC and a_Shoes_C
                // rows, so a later row of another type is costed with the last colour set.
                Color = defColor;
                while (Reader.Read())
                {
                    DoubleList.Clear();
                    theitemtype = Reader.GetValue<string>(Reader.GetOrdinal("ItemType"));
                    if (theitemtype.Equals("a_Shoes_SC")|| theitemtype.Equals("a_Shoes_C")) // Special Color
                    {
                        // An SColor of -1 gives the component defColor; any other value is looked
                        // up as a notestypes id to get its colour text.
                        string notestypeid = Reader.GetValue<string>(Reader.GetOrdinal("SColor"));
                        if (notestypeid == "-1") Color = defColor;
                        else Color = Global.Functions.GetVal("NotesTypesString", "notestypes", "NotesTypesid", notestypeid);
                    }
                    // a_Shoes_C components scale by CQuant, and a_Shoes_SC, a_Shoes_S and a_store
                    // by SQuant; any other type keeps the previous row's myQuant, which starts at
                    // 0.
                    if (theitemtype.Equals("a_Shoes_C")) myQuant = CQuant;
                    else if (theitemtype.Equals("a_Shoes_SC") || theitemtype.Equals("a_Shoes_S") || theitemtype.Equals("a_store")) myQuant = SQuant;
                    // The amount requested is the component's per-unit Quantity times myQuant,
                    // e.g. 2 × 12 = 24; a non-empty return is treated as an error message.
                    st = InvoicesDet.GetShoesItemCosts(DoubleList, theitemtype, 0, SSize.ToString(), Color, SellInvoiceId, Reader.GetValue<string>(0), Reader.GetDouble(1) * myQuant, StoreId,AccId);
                    if (!string.IsNullOrWhiteSpace(st))
                    {
                        // Breaking still lets the AddRange after the loop run, so lines already
                        // built for earlier components reach listInvoicesDet before the message is
                        // returned.
                        if (breakme) break;
                        else
                        {
                            addthis += Col4.ToString() + SEPR2 + st + "||";
                            // With AddIfBreaked the component still gets a line for its full
                            // amount at a unit cost of 0, so TotalCost is unchanged; without it
                            // the component is skipped.
                            if (AddIfBreaked) DoubleList.Add(new Tuple<double, double>(Reader.GetDouble(1) * myQuant, 0));
                            else continue;
                        }
                    }
                    if (theitemtype.Equals("a_Shoes_C"))
                    {
                        // An a_Shoes_C component is added once per Col4 and colour: when the
                        // caller's list already holds an a_Shoes_C line with both values, this
                        // component is skipped and the total so far becomes the result.
                        if (listInvoicesDet.FirstOrDefault(it => Items.retreiveItemType(it.theItemId).Equals("a_Shoes_C") && it.Col4 == Col4 && it.Color.Equals(Color)) != null)
                        {
                            st = TotalCost.ToString();
                            continue;
                        }
                    }
                    foreach (Tuple<double,double> tuple in DoubleList)
                    {
                        newdetw = new InvoicesDet();
                        newdetw.theItemId = Reader.GetValue<string>(0);
                        // The sign is forced negative whatever GetShoesItemCosts returned; Col1
                        // below keeps the positive amount for the a_Shoes_SC and a_Shoes_S types.
                        newdetw.Quantity = Math.Abs(tuple.Item1) * -1;
                        newdetw.Price = tuple.Item2;
                        newdetw.StoreId = StoreId;
                        newdetw.Status = "B";
                        newdetw.Col4 = Col4;
                        // Only the three shoe types set extra fields; an a_store line keeps just
                        // item, quantity, price, store, status and Col4.
                        if (theitemtype.Equals("a_Shoes_SC"))
                        {
                            newdetw.Col1 = Math.Abs(newdetw.Quantity);
                            newdetw.Size = SSize.ToString();
                            newdetw.Col6 = "";
                            newdetw.Col5 = "";
                            // The a_Shoes_SC colour text is the localised Walnut label joined by
                            // SEP to the resolved colour, while a_Shoes_S gets the label alone.
                            newdetw.Color = langTable["Walnut"].ToString() + SEP + Color;
                        }
                        else if (theitemtype.Equals("a_Shoes_S"))
                        {
                            newdetw.Col1 = Math.Abs(newdetw.Quantity);
                            newdetw.Size = SSize.ToString();
                            newdetw.Col6 = "";
                            newdetw.Col5 = "";
                            newdetw.Color = langTable["Walnut"].ToString();
                        }
                        else if (theitemtype.Equals("a_Shoes_C"))
                        {
                            newdetw.Col6 = "";
                            newdetw.Col5 = "";
                            newdetw.Color = Color;
                        }
                        // Uses the signed Item1 from the pair, not the negated Quantity; for pairs
                        // (4, 2.5) and (1, 3) the lines carry -4 and -1 and TotalCost grows by 13.
                        TotalCost += (tuple.Item1 * tuple.Item2);
                        ListToReturn.Add(newdetw);
                    }
                    st = TotalCost.ToString();
                }
                // Reached after a normal finish or a break; a database exception skips it, so then
                // none of this call's lines are added.
                listInvoicesDet.AddRange(ListToReturn);
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
                st = ex.Message;
                addthis += Col4.ToString() + SEPR2 + ex.Message + "||";
            }
            finally { if (Reader != null) { Reader.Close(); } }
            // A database error returns its text in st or addthis, so the caller receives it as a
            // message rather than a total.
            return breakme ? st : addthis;
        }
        /// <summary>
        /// Builds one flat list of strings for an order (FromOrder true) or for the invoice lines
        /// whose col5 holds the order id (FromOrder false). Each result row adds nine values:
        /// title, account name, the four totals, order or invoice id, item id and barcode. Returns
        /// null if the query fails before reading starts, and an empty list when nothing matches.
        /// </summary>
        public static List<string> AddToDataTable(string OrderId, bool FromOrder = true)
        {
            List<string> ListRow = null; MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                string sql = "";
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                // @Title is the localised label plus OrderId, selected as the first column so
                // every row carries its own caption.
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Title", Global.Functions.getLangStr("Order") + " " + Global.Functions.getLangStr("Number") + " " + OrderId);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@OrderId", OrderId ?? "");
                if (FromOrder == true)
                {
                    // The subqueries total ordersdet over the whole order, split by two colour
                    // patterns: col1 of the first, col1 of second-pattern lines whose col3 is not
                    // '0', col3 of the second, and col1 of the first plus col3 × col1 of the
                    // second. A first-pattern line with col1 = 5 and a second-pattern line with
                    // col1 = 2, col3 = 6 give 5, 2, 6 and 17. DISTINCT leaves one row per distinct
                    // item and barcode.
                    sql = "SELECT DISTINCT @Title" +
                        ",ac.accountstring  " +
                        ",(SELECT IFNULL(SUM(det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = @OrderId AND color LIKE '%جوز%') AS 'ع جواز'  " +
                        ",(SELECT IFNULL(SUM(det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = @OrderId AND col3 != '0' AND color LIKE '%طقم%') AS 'ع أطقم'  " +
                        ",(SELECT IFNULL(SUM(det1.col3),0) FROM ordersdet AS det1 WHERE theorderid = @OrderId AND color LIKE '%طقم%') AS 'ي كلي'  " +
                        ",((SELECT IFNULL(SUM(det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = @OrderId AND color LIKE '%جوز%') + (SELECT IFNULL(SUM(det1.col3 * det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = @OrderId AND color LIKE '%طقم%')) AS 'العدد الكلي'  " +
                        ",i.orderid" +
                        ",det.theitemid" +
                        ",it.barcode " +
                        " FROM orders AS i JOIN ordersdet AS det " +
                        " ON i.orderid = det.theorderid " +
                        " JOIN accounts AS ac ON ac.accountid = i.theaccountid " +
                        " JOIN items as it on it.itemid = det.theitemid " +
                        " WHERE theorderid = @OrderId ;";
                    // Only this branch fills sql, which the archive retry below rewrites.
                    GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = sql;
                }
                else
                {
                    // Matches on col5 instead of the order id and ties each subquery to the outer
                    // invoice through theinvoiceid = invoiceid, so totals are per invoice and an
                    // order spread over several invoices yields rows for each.
                    GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT DISTINCT @Title" +
                        ",ac.accountstring  " +
                        ",(SELECT IFNULL(SUM(det1.col1),0) FROM invoicesdet AS det1 WHERE col5 = @OrderId AND color LIKE '%جوز%' AND theinvoiceid = invoiceid) AS 'ع جواز'  " +
                        ",(SELECT IFNULL(SUM(det1.col1),0) FROM invoicesdet AS det1 WHERE col5 = @OrderId AND col3 != '0' AND color LIKE '%طقم%' AND theinvoiceid = invoiceid) AS 'ع أطقم'  " +
                        ",(SELECT IFNULL(SUM(det1.col3),0) FROM invoicesdet AS det1 WHERE col5 = @OrderId AND color LIKE '%طقم%' AND theinvoiceid = invoiceid) AS 'ي كلي'  " +
                        ",((SELECT IFNULL(SUM(det1.col1),0) FROM invoicesdet AS det1 WHERE col5 = @OrderId AND color LIKE '%جوز%' AND theinvoiceid = invoiceid) + (SELECT IFNULL(SUM(det1.col3 * det1.col1),0) FROM invoicesdet AS det1 WHERE col5 = @OrderId AND color LIKE '%طقم%' AND theinvoiceid = invoiceid)) AS 'العدد الكلي'  " +
                        ",i.invoiceid" +
                        ",det.theitemid" +
                        ",it.barcode " +
                        " FROM invoices AS i JOIN invoicesdet AS det " +
                        " ON i.invoiceid = det.theinvoiceid " +
                        " JOIN items as it on it.itemid = det.theitemid " +
                        " JOIN accounts AS ac ON ac.accountid = i.theaccountid " +
                        " WHERE col5 = @OrderId ; ";
                }

                Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                // The first reader is closed before re-executing because the connection holds only
                // one open reader at a time; only the order form is retried.
                if (FromOrder && !Reader.HasRows)//In old orders that came from archive
                {
                    Reader.Close();
                    // Spaces on both sides keep " orders " from matching inside ordersdet, so each
                    // table name is replaced exactly once.
                    GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = sql.Replace(" orders ", " archivedorders ").Replace(" ordersdet ", " archivedordersdet ");
                    Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                }
                ListRow = new List<string>();
                while (Reader.Read())
                {
                    // Nine values are appended per row, so row k occupies indexes 9k to 9k + 8.
                    ListRow.Add(Reader.GetValue<string>(0));
                    ListRow.Add(Reader.GetValue<string>(1));
                    ListRow.Add(Reader.GetValue<string>(2));
                    ListRow.Add(Reader.GetValue<string>(3));
                    ListRow.Add(Reader.GetValue<string>(4));
                    ListRow.Add(Reader.GetValue<string>(5));
                    ListRow.Add(Reader.GetValue<string>(6));
                    ListRow.Add(Reader.GetValue<string>(7));
                    ListRow.Add(Reader.GetValue<string>(8));

                }

            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            finally { if (Reader != null) { Reader.Close(); } }
            return ListRow;
        }
        /// <summary>
        /// Appends to dgv one row per order (FromOrder true) or invoice linked to MoneyId through
        /// invoicesdata entries of type ShoesOrdersForm, and adds each row's data3 value to
        /// AddBarcode. Only the detail line with detid = 1 is joined, so each linked order or
        /// invoice yields a single row.
        /// </summary>
        public static void RetreiveDTMoneyShoesOrder(List<string> AddBarcode,DataGridView dgv,string MoneyId, bool FromOrder = true)
        {
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                // The label ends with a space so CONCAT yields the label followed directly by the
                // id.
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@OrderLabel", Global.Functions.getLangStr("Order") + " " + Global.Functions.getLangStr("Number") + " ");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@MoneyId", MoneyId ?? "");
                if (FromOrder)
                {
                    // Eleven columns: data1, data2, data3, item id, labelled order id, barcode,
                    // account name and four totals. Unlike AddToDataTable, the colour patterns
                    // match only at the start of color, the second total counts lines instead of
                    // summing, and the third sums col3 × col1.
                    GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT idata.data1 AS 'orderid'" +
                        ",idata.data2 AS 'invoiceid'" +
                        ",idata.data3 AS 'invorderid'" +
                        ",det.theitemid" +
                        ",CONCAT(@OrderLabel,idata.data1)" +
                        ",it.barcode" +
                        ",ac.accountstring " + Environment.NewLine +
                        " ,(SELECT IFNULL(SUM(det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = idata.data1 AND color LIKE 'جوز%') AS 'ع جواز' " + Environment.NewLine +
                        " ,(SELECT IFNULL(COUNT(det1.col3),0) FROM ordersdet AS det1 WHERE theorderid = idata.data1 AND col3 != '0' AND color LIKE 'طقم%') AS 'ع أطقم' " + Environment.NewLine +
                        " ,(SELECT IFNULL(SUM(det1.col3 * det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = idata.data1 AND color LIKE 'طقم%') AS 'ي كلي'  " + Environment.NewLine +
                        " ,((SELECT IFNULL(SUM(det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = idata.data1 AND color LIKE 'جوز%') + (SELECT IFNULL(SUM(det1.col3 * det1.col1),0) FROM ordersdet AS det1 WHERE theorderid = idata.data1 AND color LIKE 'طقم%')) AS 'العدد الكلي' " + Environment.NewLine +
                        " FROM orders AS i JOIN ordersdet AS det ON i.orderid = det.theorderid " + Environment.NewLine +
                        " JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
                        " JOIN invoicesdata AS idata ON i.orderid = idata.data1 AND idata.itype = 'ShoesOrdersForm' " + Environment.NewLine +
                        " JOIN items AS it ON it.itemid = det.theitemid " + Environment.NewLine +
                        " WHERE idata.theinvoiceid = @MoneyId AND det.detid = 1; ";
                }
                else
                {
                    // Takes data2 as the invoice and labels the row with the detail's col5 instead
                    // of data1.
                    GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT idata.data1 AS 'orderid'" +
                        ",idata.data2 AS 'invoiceid'" +
                        ",idata.data3 AS 'invorderid'" +
                        ",det.theitemid" +
                        ",CONCAT(@OrderLabel,det.col5)" +
                        ",it.barcode" +
                        ",ac.accountstring " + Environment.NewLine +
                        " ,(SELECT IFNULL(SUM(det1.col1),0) FROM invoicesdet AS det1 WHERE theinvoiceid = idata.data2 AND color LIKE 'جوز%') AS 'ع جواز' " + Environment.NewLine +
                        " ,(SELECT IFNULL(COUNT(det1.col3),0) FROM invoicesdet AS det1 WHERE theinvoiceid = idata.data2 AND col3 != '0' AND color LIKE 'طقم%') AS 'ع أطقم' " + Environment.NewLine +
                        " ,(SELECT IFNULL(SUM(det1.col3 * det1.col1),0) FROM invoicesdet AS det1 WHERE theinvoiceid = idata.data2 AND color LIKE 'طقم%') AS 'ي كلي'  " + Environment.NewLine +
                        " ,((SELECT IFNULL(SUM(det1.col1),0) FROM invoicesdet AS det1 WHERE theinvoiceid = idata.data2 AND color LIKE 'جوز%') + (SELECT IFNULL(SUM(det1.col3 * det1.col1),0) FROM invoicesdet AS det1 WHERE theinvoiceid = idata.data2 AND color LIKE 'طقم%')) AS 'العدد الكلي' " + Environment.NewLine +
                        " FROM invoices AS i JOIN invoicesdet AS det ON i.invoiceid = det.theinvoiceid " + Environment.NewLine +
                        " JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
                        " JOIN invoicesdata AS idata ON i.invoiceid = idata.data2 AND idata.itype = 'ShoesOrdersForm' " + Environment.NewLine +
                        " JOIN items AS it ON it.itemid = det.theitemid " + Environment.NewLine +
                        " WHERE idata.theinvoiceid = @MoneyId AND det.detid = 1; ";
                }

                Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                // Numbering continues after the rows already in the grid, so with 3 existing rows
                // the first new one is numbered 4; the grid needs at least twelve columns for the
                // values added.
                int idnum = dgv.Rows.Count;
                while (Reader.Read())
                {
                    idnum++;
                    // This is column 2, data3, not the barcode in column 5.
                    AddBarcode.Add(Reader.GetValue<string>(2));
                    dgv.Rows.Add(idnum, Reader.GetValue<string>(0), Reader.GetValue<string>(1), Reader.GetValue<string>(2), Reader.GetValue<string>(3)
                        , Reader.GetValue<string>(4), Reader.GetValue<string>(5), Reader.GetValue<string>(6), Reader.GetValue<string>(7)
                        , Reader.GetValue<string>(8), Reader.GetValue<string>(9), Reader.GetValue<string>(10));
                }

            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            finally { if (Reader != null) { Reader.Close(); } }
        }
    }

    /// <summary>
    /// Maps a barcode to an integer Color and Size and the RefItemId it belongs to; Barcode is the
    /// table's primary key.
    /// </summary>
    public class ItemsShoesMap
    {
        public string Barcode { set; get; }
        public int Color { set; get; }
        public int Size { set; get; }
        public string RefItemId { set; get; }

        /// <summary>
        /// DDL that creates the table when absent; a caller has to execute it, since nothing in
        /// this class does.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS ItemsShoesMap (" +
            "Barcode VARCHAR(100)," +
            "Color INT," +
            "Size INT," +
            "RefItemId VARCHAR(30)," +
            "PRIMARY KEY(Barcode)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        /// <summary>
        /// Color and Size start at -1 and the strings at empty, so a new map has no null fields.
        /// </summary>
        public ItemsShoesMap()
        {
            this.Barcode = "";
            this.Size = -1;
            this.Color = -1;
            this.RefItemId = "";
        }

        /// <summary>
        /// A barcode that already exists breaks the primary key, and the resulting MySqlException
        /// makes this return false.
        /// </summary>
        public bool insert() //الانشاء
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", this.Barcode ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Color", this.Color);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Size", this.Size);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", this.RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText =
                    "INSERT INTO ItemsShoesMap(Barcode,Color,Size,RefItemId) VALUES (@Barcode,@Color,@Size,@RefItemId);";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Rows are found by RefItemId and Barcode, so only Color and Size can change; returns true
        /// even when no row matched.
        /// </summary>
        public bool update()
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", this.Barcode ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Color", this.Color);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Size", this.Size);
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", this.RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText =
                    "UPDATE ItemsShoesMap SET " +
                    "Barcode = @Barcode, " +
                    "Color = @Color, " +
                     "Size = @Size " +
                    "WHERE RefItemId = @RefItemId AND Barcode = @Barcode";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes every barcode mapped to RefItemId in one statement.
        /// </summary>
        public static bool delete(string RefItemId)
        {
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText =
                    "Delete from ItemsShoesMap WHERE RefItemId = @RefItemId; ";
                GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Lists each mapped RefItemId once with its item name, in descending RefItemId order. It
        /// binds no parameters and has no catch, so database errors reach the caller.
        /// </summary>
        public static DataTable AllItemsShoesMap()
        {
            GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText =
                " SELECT DISTINCT its.RefItemId,i.itemstring AS 'الصنف' " +
                " FROM ItemsShoesMap AS its JOIN items AS i " +
                "  ON i.itemid = its.RefItemId " +
                " Order By RefItemId DESC;";

            MySql.Data.MySqlClient.MySqlDataAdapter DataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(GARDETIA.Classes.Database.MySQLClass.cmd1);
            DataTable DT = new DataTable();
            DataAdapter.Fill(DT);
            return DT;
        }

        /// <summary>
        /// The default empty RefItemId matches only rows whose RefItemId is empty, not all rows.
        /// </summary>
        public static List<ItemsShoesMap> retreiveItemsShoesMap(string RefItemId = "")
        {
            List<ItemsShoesMap> getitemsshoesMap = new List<ItemsShoesMap>();
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@RefItemId", RefItemId ?? "");
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM ItemsShoesMap WHERE RefItemId = @RefItemId ORDER BY Barcode;";
                Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    ItemsShoesMap item = new ItemsShoesMap();
                    item.Barcode = Reader.GetValue<string>(0);
                    item.Color = Reader.GetInt32(1);
                    item.Size = Reader.GetInt32(2);
                    item.RefItemId = Reader.GetValue<string>(3);
                    getitemsshoesMap.Add(item);
                }

            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            finally { if (Reader != null) { Reader.Close(); } }
            return getitemsshoesMap;
        }
        /// <summary>
        /// Prefix match, so a partial barcode returns the first row that starts with it. An exact
        /// match is preferred; otherwise which row that is is not fixed.
        /// </summary>
        public static ItemsShoesMap GetItemsMap(string Barcode)
        {
            // Returns null when no barcode starts with the given text or when any exception
            // occurs, since the catch takes every exception type.
            ItemsShoesMap getitemsshoesMap = null;
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                GARDETIA.Classes.Database.MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
                // Ordering by the comparison result puts the exact match (1) before prefix matches
                // (0). A null or empty Barcode becomes the pattern '%', which matches every row.
                GARDETIA.Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM ItemsShoesMap WHERE Barcode LIKE CONCAT(@Barcode, '%') ORDER BY Barcode = @Barcode DESC LIMIT 1;";
                Reader = GARDETIA.Classes.Database.MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    getitemsshoesMap = new ItemsShoesMap();
                    getitemsshoesMap.Barcode = Reader.GetValue<string>(0);
                    getitemsshoesMap.Color = Reader.GetInt32(1);
                    getitemsshoesMap.Size = Reader.GetInt32(2);
                    getitemsshoesMap.RefItemId = Reader.GetValue<string>(3);
                }

            }
            catch { }
            finally { if (Reader != null) { Reader.Close(); } }
            return getitemsshoesMap;
        }
    }
}
