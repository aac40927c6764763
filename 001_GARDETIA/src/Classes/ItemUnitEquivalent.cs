/*
 * Maps rows of the itemunitequivalent table, each a named unit of an item with a quantity, barcode
 * text and sort order, to objects and back through MySQL commands. Instance methods write the
 * current object, and static methods look rows up by id, by item plus unit name or quantity, or by
 * barcode. Other static methods build lists, dictionaries, tables, delimited strings and JSON
 * fragments. Nearly every method reuses a shared command (MySQLClass.cmd1 unless one is passed in)
 * and overwrites its text and parameters, so calls must run one at a time and each reader must be
 * closed before the next call. Reads map columns by position, in the order Id, ItemUnit, Quantity,
 * Barcode, theItemId, OrderNum.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One object per itemunitequivalent row; Id stays zero until insert fills it from the server
    /// or a read sets it from column 0.
    /// </summary>
    [Serializable]
    public class ItemUnitEquivalent : ICloneable
    {
        public long Id { get; set; }
        public string ItemUnit { get; set; }
        /// <summary>
        /// Rows with Quantity 1 are the ones GetItemIdByBarcode searches and the ones
        /// ConvertToItemUnitEquiv creates and links invoice lines to.
        /// </summary>
        public double Quantity { get; set; }
        /// <summary>
        /// May hold several codes in one field: the barcode searches also match a code that is the
        /// first segment before '█' or the last segment after it, and GetBarcodesJSON splits the
        /// field on HelperVars.SEP.
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// Key of the owning item; the lookups, exports, Permenantdelete and UpdateItemId all
        /// filter on this column.
        /// </summary>
        public string theItemId { get; set; }
        /// <summary>
        /// Sort key: AllItemUnitEquiv orders by it and then by Quantity, and DicAllItemUnitEquiv
        /// orders by it alone.
        /// </summary>
        public int OrderNum { get; set; }
        /// <summary>
        /// ItemUnit is left null here; the write methods send "" in its place through ??, so an
        /// unset unit is stored as empty text.
        /// </summary>
        public ItemUnitEquivalent()
        {
            Barcode = "";
            Quantity = 0;
            theItemId = "";
            OrderNum = 1;
        }
        /// <summary>
        /// Shallow copy, yet independent of the source, because every member is a value type or an
        /// immutable string.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        public bool insert(MySqlCommand cmd1 = null)
        {
            // Falls back to the shared command, so a caller-supplied command (for example one
            // bound to a transaction) is only used when passed explicitly.
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            try
            {
                // Insert command

                cmd1.CommandText = "INSERT INTO itemunitequivalent (ItemUnit,Quantity,Barcode,theItemId,OrderNum) VALUES (@ItemUnit,@Quantity,@Barcode,@theItemId,@OrderNum);";
                // The shared command still carries the previous call's parameters, so it is
                // cleared before this statement's values are bound.
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ItemUnit", ItemUnit ?? "");
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
                cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                cmd1.Parameters.AddWithValue("@OrderNum", OrderNum);
                // Get LAST_INSERT_ID

                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(cmd1.ExecuteScalar());

                // True only after the id has been read back; on a MySqlException the method
                // returns false and leaves Id unchanged, while other exceptions propagate.
                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Writes the current Id explicitly instead of letting the server assign one; an id that
        /// already exists makes the server reject the row, which surfaces here as false.
        /// </summary>
        public bool InsertWithId()
        {
            try
            {
                // insert command
                MySQLClass.cmd1.CommandText = "INSERT INTO itemunitequivalent (id,ItemUnit,Quantity,Barcode,theItemId,OrderNum) VALUES (@Id,@ItemUnit,@Quantity,@Barcode,@theItemId,@OrderNum);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemUnit", ItemUnit ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@OrderNum", OrderNum);

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Matches the row by Id, so Id must come from insert or a read; with Id 0 the statement
        /// targets the row with id 0.
        /// </summary>
        public bool update(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            try
            {
                // Update command
                cmd1.CommandText = " UPDATE itemunitequivalent SET " +
                    " ItemUnit = @ItemUnit, " +
                    " Quantity = @Quantity, " +
                    " Barcode = @Barcode, " +
                    " theItemId = @theItemId, " +
                    " OrderNum = @OrderNum " +
                    " WHERE Id = @Id;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ItemUnit", ItemUnit ?? "");
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
                cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                cmd1.Parameters.AddWithValue("@OrderNum", OrderNum);
                cmd1.Parameters.AddWithValue("@Id", Id);


                cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }
        /// <summary>
        /// Matches by unit name plus item instead of Id, so every row with that pair gets the new
        /// Quantity, Barcode and OrderNum, and the object's Id is ignored.
        /// </summary>
        public bool updateAnd()
        {
            try
            {
                // Update command
                MySQLClass.cmd1.CommandText = " UPDATE itemunitequivalent SET " +
                    " Quantity = @Quantity, " +
                    " Barcode = @Barcode, " +
                    " OrderNum = @OrderNum " +
                    " WHERE ItemUnit = @ItemUnit AND theItemId = @theItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@OrderNum", OrderNum);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemUnit", ItemUnit ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }
        /// <summary>
        /// Removes the single row whose id equals this object's Id, returning false only on a
        /// MySqlException.
        /// </summary>
        public bool delete()
        {
            try
            {
                // Delete command
                MySQLClass.cmd1.CommandText = " DELETE FROM itemunitequivalent " +
                    " WHERE id = @Id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }
        /// <summary>
        /// Empties the whole table; any exception is swallowed and no result is reported, so
        /// callers cannot tell whether it ran.
        /// </summary>
        public static void DeleteAll()
        {

            try
            {
                // delete all command
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE itemunitequivalent;";
                MySQLClass.cmd1.ExecuteNonQuery();

            }
            catch { }
        }
        /// <summary>
        /// Returns the unit name of the row with this id, or "" when no row matches.
        /// </summary>
        public static string ItemUnitEquivString(string ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            MySqlDataReader Reader = null;
            string result = "";
            // retreiveCmd
            cmd1.CommandText = "Select ItemUnit from itemunitequivalent where id = @ID;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ID", ID ?? "");
            // There is no catch, so a query failure propagates to the caller; the finally still
            // closes the reader so the shared command's connection can run the next command.
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Get Items
                    result = Reader.GetValue<string>(0);

                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return result;
        }
        /// <summary>
        /// Loads one full row by id; returns null when no row matches.
        /// </summary>
        public static ItemUnitEquivalent RetreiveItemUnitEquiv(string ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            MySqlDataReader Reader = null;
            // retreiveCmd
            cmd1.CommandText = "Select * from itemunitequivalent where id = @ID;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ID", ID ?? "");
            ItemUnitEquivalent result = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Get Items
                    result = new ItemUnitEquivalent();

                    // Ordinals assume the table's column order Id, ItemUnit, Quantity, Barcode,
                    // theItemId, OrderNum, since the query uses SELECT *.
                    result.Id = Reader.GetInt64(0);
                    result.ItemUnit = Reader.GetValue<string>(1);
                    result.Quantity = Reader.GetDouble(2);
                    result.Barcode = Reader.GetValue<string>(3);
                    result.theItemId = Reader.GetValue<string>(4);
                    result.OrderNum = Reader.GetInt32(5);
                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return result;
        }
        /// <summary>
        /// Finds a unit of one item by either its name or its quantity: the same text is compared
        /// to both columns, so "12" matches a unit named "12" or a row whose Quantity is 12. Only
        /// the first returned row is used.
        /// </summary>
        public static ItemUnitEquivalent RetreiveItemUnitEquiv(string theitemid, string QntOrUnit, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            MySqlDataReader Reader = null;
            // retreiveCmd
            cmd1.CommandText = "Select * from itemunitequivalent " +
                " WHERE theItemId = @theitemid " +
                " AND (itemunit = @QntOrUnit OR quantity = @QntOrUnit);";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theitemid", theitemid ?? "");
            cmd1.Parameters.AddWithValue("@QntOrUnit", QntOrUnit ?? "");
            ItemUnitEquivalent result = null;
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Get Items
                    result = new ItemUnitEquivalent();

                    result.Id = Reader.GetInt64(0);
                    result.ItemUnit = Reader.GetValue<string>(1);
                    result.Quantity = Reader.GetDouble(2);
                    result.Barcode = Reader.GetValue<string>(3);
                    result.theItemId = Reader.GetValue<string>(4);
                    result.OrderNum = Reader.GetInt32(5);
                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return result;
        }

        /// <summary>
        /// True when some other item (a different theitemid) already has exactly this barcode text,
        /// which lets a caller reject a barcode before saving it on this item.
        /// </summary>
        public static bool isExist(string itemID, string Barcode)
        {
            MySqlDataReader Reader = null;
            // retreiveCmd
            MySQLClass.cmd1.CommandText = "Select ItemUnit from itemunitequivalent where theitemid != @itemID AND barcode = @Barcode;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemID", itemID ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                // Reading one row is enough; the finally block still closes the reader even though
                // the method returns from inside the try.
                if (Reader.Read())
                {
                    return true;
                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return false;
        }

        /// <summary>
        /// Same match as the two-key RetreiveItemUnitEquiv but returns only the id as text; returns
        /// "" when nothing matches, and with several matches the query has no ORDER BY, so which
        /// row comes first is not fixed.
        /// </summary>
        public static string ItemUnitEquivId(string theitemid, string QntOrUnit, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            MySqlDataReader Reader = null;
            // retreiveCmd
            cmd1.CommandText = "Select id from itemunitequivalent " +
                " where theItemId = @theitemid " +
                " and (itemunit = @QntOrUnit or quantity = @QntOrUnit);";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theitemid", theitemid ?? "");
            cmd1.Parameters.AddWithValue("@QntOrUnit", QntOrUnit ?? "");
            string result = "";
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Get Items
                    result = Reader.GetValue<string>(0);

                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return result;
        }
        /// <summary>
        /// For one item, finds a row whose barcode field equals the code or has it as its first
        /// '█'-separated segment or as its last one. For example, a stored "111█222" matches a
        /// search for "111" or for "222". Returns the id as text, or "".
        /// </summary>
        public static string ItemUnitBarcodeSearch(string theitemid, string Barcode)
        {
            MySqlDataReader Reader = null;
            // retreiveCmd
            MySQLClass.cmd1.CommandText = "Select id from itemunitequivalent " +
                "WHERE (Barcode LIKE CONCAT(@Barcode, '█%') OR Barcode LIKE CONCAT('%█', @Barcode)  OR Barcode LIKE @Barcode) AND theitemid = @theitemid;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@theitemid", theitemid ?? "");
            string result = "";
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Get Items
                    result = Reader.GetValue<string>(0);
                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return result;
        }
        /// <summary>
        /// Same segment matching as ItemUnitBarcodeSearch, across all items but only on rows with
        /// Quantity 1; returns the whole row (including theItemId) or null.
        /// </summary>
        public static ItemUnitEquivalent GetItemIdByBarcode(string Barcode)
        {
            MySqlDataReader Reader = null;
            // retreiveCmd
            MySQLClass.cmd1.CommandText = "Select * from itemunitequivalent " +
                "WHERE Quantity = 1 AND (Barcode LIKE CONCAT(@Barcode, '█%') OR Barcode LIKE CONCAT('%█', @Barcode)  OR Barcode LIKE @Barcode) ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode ?? "");
            ItemUnitEquivalent result = null;
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Get Items
                    result = new ItemUnitEquivalent
                    {
                        Id = Reader.GetInt64(0),
                        ItemUnit = Reader.GetValue<string>(1),
                        Quantity = Reader.GetDouble(2),
                        Barcode = Reader.GetValue<string>(3),
                        theItemId = Reader.GetValue<string>(4),
                        OrderNum = Reader.GetInt32(5)
                    };
                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return result;
        }

        /// <summary>
        /// Lists an item's units, optionally narrowed to one unit name when unit is not blank. Rows
        /// sort by OrderNum and then by Quantity, so units with OrderNum 1 and Quantities 12 and 1
        /// come out as 1 then 12.
        /// </summary>
        public static List<ItemUnitEquivalent> AllItemUnitEquiv(string theitemid, string unit = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            List<ItemUnitEquivalent> ListItemUnitEquiv = new List<ItemUnitEquivalent>();
            cmd1.CommandText = "SELECT * FROM itemunitequivalent WHERE theItemId = @theitemid  " +
                (string.IsNullOrWhiteSpace(unit) ? "" : " AND itemunit = @unit ") +
                " ORDER BY ordernum,quantity;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theitemid", theitemid ?? "");
            // @unit is bound even when the clause is omitted; an unused parameter is harmless to
            // the statement.
            cmd1.Parameters.AddWithValue("@unit", unit ?? "");
            MySqlDataReader Reader = cmd1.ExecuteReader();
            while (Reader.Read())
            {
                ItemUnitEquivalent itemUnitEquiv = new ItemUnitEquivalent();
                itemUnitEquiv.Id = Reader.GetInt64(0);
                itemUnitEquiv.ItemUnit = Reader.GetValue<string>(1);
                itemUnitEquiv.Quantity = Reader.GetDouble(2);
                itemUnitEquiv.Barcode = Reader.GetValue<string>(3);
                itemUnitEquiv.theItemId = Reader.GetValue<string>(4);
                itemUnitEquiv.OrderNum = Reader.GetInt32(5);
                ListItemUnitEquiv.Add(itemUnitEquiv);
            }
            Reader.Close();
            return ListItemUnitEquiv;
        }
        /// <summary>
        /// One-time batch conversion for items whose itemtype is 'a_store'. It gives each such item
        /// a unit row named by the "Segment" text, with Quantity 1, the item's barcode and OrderNum
        /// 1, and moves pricing and invoice lines onto that row. Returns false if any statement
        /// throws.
        /// </summary>
        public static bool ConvertToItemUnitEquiv()
        {
            try
            {
                // Statement order matters. The INSERT copies items.barcode before the third
                // statement clears it, and the final join relies on the Quantity 1 rows inserted
                // first. Running the batch again would insert another Quantity 1 row per item,
                // this time with the already cleared barcode.
                MySQLClass.cmd1.CommandText = "INSERT INTO itemunitequivalent (ItemUnit,Quantity,Barcode,theItemId,OrderNum)  " +
                    Environment.NewLine + " (SELECT @Segment, '1', barcode, itemid,'1' FROM items WHERE itemtype = 'a_store'); " +
                    Environment.NewLine + " UPDATE itemsprices SET itemunit = @Segment WHERE itemunit = '' AND itemid IN(SELECT itemid FROM items WHERE itemtype = 'a_store'); " +
                    Environment.NewLine + " UPDATE items SET barcode = '', prop5 = '0' WHERE itemtype = 'a_store'; " +
                    Environment.NewLine + " UPDATE invoicesdet SET spcol7 = 'IEU█1', spcol8 = detid, spcol9 = quantity WHERE theitemid IN(SELECT itemid FROM items WHERE itemtype = 'a_store'); " +
                    Environment.NewLine + " UPDATE invoicesdet AS idet JOIN itemunitequivalent AS itu " +
                    " ON idet.theitemid = itu.theitemid AND itu.quantity = 1 SET spcol8 = itu.id " +
                    " WHERE idet.theitemid IN(SELECT itemid FROM items WHERE itemtype = 'a_store'); " +
                    Environment.NewLine + "";
                MySQLClass.cmd1.Parameters.Clear();
                // The unit name comes from Functions.getLangStr for "Segment"; the same value
                // names the new unit rows and fills price rows that had an empty unit, so both
                // tables then share that name.
                MySQLClass.cmd1.Parameters.AddWithValue("@Segment", Functions.getLangStr("Segment", "") ?? "");


                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch { }

            return false;
        }
        public override string ToString()
        {
            return ItemUnit;
        }
        /// <summary>
        /// Searches both the item's barcode and its unit barcodes for a substring and returns up to
        /// limit distinct rows of item id, combined barcode and itemstring. Blank input returns an
        /// empty table with no columns.
        /// </summary>
        public static DataTable BarcodeSearcher(string srch, int limit, bool Qnt)
        {
            DataTable ResultTable = new DataTable();
            if (string.IsNullOrWhiteSpace(srch)) return ResultTable;

            // When Qnt is set, a literal one-space column is selected as a fourth value, so the
            // row shape matches the extra C4 column.
            string query = "SELECT DISTINCT i.itemid,CONCAT(i.barcode,ie.barcode),i.itemstring" + (Qnt ? ",' '" : "") +
                " FROM itemunitequivalent AS ie " +
                " LEFT JOIN items AS i ON i.itemid = ie.theitemid " +
                " WHERE ie.barcode LIKE CONCAT('%', @srch, '%') OR i.barcode LIKE CONCAT('%', @srch, '%') " +
                "LIMIT " + limit.ToString() + " ;";
            MySQLClass.cmd1.CommandText = query;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@srch", srch);
            MySqlDataReader Reader = null;
            // Columns are named C1 to C3, plus C4 when Qnt is set, to match the values added per
            // row below.
            for (int i = 1; i <= 3 + (Qnt ? 1 : 0); i++)
            {
                ResultTable.Columns.Add("C" + i.ToString());
            }
            try
            {
                Reader = MySQLClass.cmd1.ExecuteReader();
                while (Reader.Read())
                {
                    // Get Items
                    var itemid = Reader.GetValue<string>(0);
                    var Barcode = Reader.GetValue<string>(1);
                    var itemstring = Reader.GetValue<string>(2);
                    if (Qnt)
                    {
                        var srchsql = Reader.GetValue<string>(3);
                        ResultTable.Rows.Add(itemid, Barcode, itemstring, srchsql);
                    }
                    else
                    {
                        ResultTable.Rows.Add(itemid, Barcode, itemstring);
                    }
                }
            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            return ResultTable;
        }
        /// <summary>
        /// Deletes every unit row of the item, not a single unit; returns false only on a
        /// MySqlException.
        /// </summary>
        public static bool Permenantdelete(string ItemId)
        {
            try
            {
                // Delete command
                MySQLClass.cmd1.CommandText = "DELETE FROM itemunitequivalent WHERE theitemid = @ItemId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }
        /// <summary>
        /// Moves all unit rows from one item key to another; any exception gives false.
        /// </summary>
        public static bool UpdateItemId(string OldId, string NewId)
        {
            try
            {
                // Update command
                MySQLClass.cmd1.CommandText = "UPDATE itemunitequivalent SET theitemid = @NewId WHERE theitemid = @OldId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@NewId", NewId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@OldId", OldId ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keys each unit by its id read back as text (column 0). Dictionary.Add throws on a
        /// repeated key, and because the reader is not closed in a finally, the reader is then left
        /// open.
        /// </summary>
        public static Dictionary<string, ItemUnitEquivalent> DicAllItemUnitEquiv(string itemid)
        {
            Dictionary<string, ItemUnitEquivalent> ListItemUnitEquiv = new Dictionary<string, ItemUnitEquivalent>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM itemunitequivalent where theItemId = @itemid order by OrderNum;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@itemid", itemid ?? "");
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                ItemUnitEquivalent itemUnitEquiv = new ItemUnitEquivalent();
                itemUnitEquiv.Id = Reader.GetInt64(0);
                itemUnitEquiv.ItemUnit = Reader.GetValue<string>(1);
                itemUnitEquiv.Quantity = Reader.GetDouble(2);
                itemUnitEquiv.Barcode = Reader.GetValue<string>(3);
                itemUnitEquiv.theItemId = Reader.GetValue<string>(4);
                itemUnitEquiv.OrderNum = Reader.GetInt32(5);
                ListItemUnitEquiv.Add(Reader.GetValue<string>(0), itemUnitEquiv);
            }
            Reader.Close();
            return ListItemUnitEquiv;
        }

        #region Sync
        /// <summary>
        /// Exports the rows whose theItemId starts with the current user's ItemsRoot; an empty
        /// ItemsRoot becomes LIKE '%' and matches every row. Returns an empty list when nothing
        /// matches but null when anything throws.
        /// </summary>
        public static async Task<List<ItemUnitEquivalent>> ExportItemUnitEquivalent(MySqlCommand cmd1)
        {
            if (cmd1 == null) cmd1 = MySQLClass.cmd1;
            DbDataReader Reader = null;
            try
            {
                string query = " SELECT *  FROM itemunitequivalent " +
                   " WHERE theItemId LIKE CONCAT(@ItemsRoot, '%');" + Environment.NewLine;

                List<ItemUnitEquivalent> ListItemUnitEquivalent = new List<ItemUnitEquivalent>();
                cmd1.CommandText = query;
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ItemsRoot", UserParameter.CurrentUser.ItemsRoot ?? "");


                // Only opening the reader is awaited; the rows are then read synchronously.
                Reader = await cmd1.ExecuteReaderAsync();


                while (Reader.Read())
                {

                    ItemUnitEquivalent itemUnitEquivalent = new ItemUnitEquivalent();
                    itemUnitEquivalent.Id = Reader.GetInt64(0);
                    itemUnitEquivalent.ItemUnit = Reader.GetValue<string>(1);
                    itemUnitEquivalent.Quantity = Reader.GetDouble(2);
                    itemUnitEquivalent.Barcode = Reader.GetValue<string>(3);
                    itemUnitEquivalent.theItemId = Reader.GetValue<string>(4);
                    itemUnitEquivalent.OrderNum = Reader.GetInt32(5);

                    ListItemUnitEquivalent.Add(itemUnitEquivalent);
                }


                return ListItemUnitEquivalent;
            }
            catch { }
            finally { if (Reader != null) Reader.Close(); }
            return null;
        }

        /// <summary>
        /// Builds a flat text export of Id, ItemUnit, Quantity, Barcode and theItemId for the
        /// user's ItemsRoot, with fields separated by HelperVars.SEPD2 and each record ended by
        /// HelperVars.SEPR2; OrderNum is not included.
        /// </summary>
        public static string AndroidItemUnit(MySqlCommand cmd1)
        {
            string ret = "";
            string query = " SELECT Id,ItemUnit,Quantity,Barcode,theItemId " +
                " FROM itemunitequivalent " +
                " WHERE theItemId LIKE CONCAT(@ItemsRoot, '%');" + Environment.NewLine;

            MySqlDataReader Reader = null;

            try
            {
                // Without a passed command this method uses MySQLClass.cmd3, not cmd1 as the other
                // methods do.
                if (cmd1 == null)
                {
                    MySQLClass.cmd3.CommandText = query;
                    MySQLClass.cmd3.Parameters.Clear();
                    MySQLClass.cmd3.Parameters.AddWithValue("@ItemsRoot", UserParameter.CurrentUser.ItemsRoot ?? "");
                    Reader = MySQLClass.cmd3.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = query;
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.AddWithValue("@ItemsRoot", UserParameter.CurrentUser.ItemsRoot ?? "");
                    Reader = cmd1.ExecuteReader();
                }
                while (Reader.Read())
                {
                    try
                    {

                        ret += Reader.GetValue<string>(0) + HelperVars.SEPD2 +
                         Reader.GetValue<string>(1) + HelperVars.SEPD2 +
                         Reader.GetValue<string>(2) + HelperVars.SEPD2 +
                         Reader.GetValue<string>(3) + HelperVars.SEPD2 +
                         Reader.GetValue<string>(4) + HelperVars.SEPR2;
                    }
                    catch { }
                }
                // Drops the final character of the accumulated text; when no rows were added, a
                // single space is returned instead of an empty string.
                if (!"".Equals(ret)) ret = ret.Substring(0, ret.Length - 1);
                else ret = " ";
            }
            catch { }
            finally { if (Reader != null) Reader.Close(); }
            return ret;
        }
        /// <summary>
        /// Builds a JSON fragment of every unit row across all items, with sell and buy prices
        /// joined from itemsprices on both unit name and item. A unit priced in two price lists
        /// appears twice, and a unit with no price gets 0 for both prices.
        /// </summary>
        public static string GetItemUnitEquivalentJSON()
        {
            MySQLClass.cmd1.CommandText = "SELECT ite.Id,ite.ItemUnit,ite.Quantity,ite.Barcode,ite.theItemId," +
                "IFNULL(its.sellprice,0),IFNULL(its.buyprice,0),PriceListId " +
                " FROM itemunitequivalent AS ite" +
                " LEFT JOIN itemsprices AS its " +
                " ON ite.`itemunit` = its.`itemunit` AND ite.`theitemid` = its.`itemid` " +
                " ORDER BY Id,OrderNum; ";
            MySqlDataReader dataReader = null;
            string result = "";
            try
            {
                dataReader = MySQLClass.cmd1.ExecuteReader();
                while (dataReader.Read())
                {
                    // Every value is written as a JSON string, numbers included; only ItemUnit,
                    // Barcode and theItemId pass through Money.JsonEsc.
                    result += "{\"Id\":\"" + dataReader.GetValue<string>(0) + "\"," +
                            "\"ItemUnit\":\"" + Money.JsonEsc(dataReader.GetValue<string>(1)) + "\"," +
                            "\"Quantity\":\"" + dataReader.GetValue<string>(2) + "\"," +
                            "\"Barcode\":\"" + Money.JsonEsc(dataReader.GetValue<string>(3)) + "\"," +
                            "\"theItemId\":\"" + Money.JsonEsc(dataReader.GetValue<string>(4)) + "\"," +
                            "\"SellPrice\":\"" + dataReader.GetValue<string>(5) + "\"," +
                            "\"BuyPrice\":\"" + dataReader.GetValue<string>(6) + "\"," +
                            "\"PriceListId\":\"" + dataReader.GetValue<string>(7) + "\"" +
                            "},";
                }
            }
            catch { }
            finally { if (dataReader != null) dataReader.Close(); }
            // The last object's trailing comma is removed, the list is wrapped under
            // "ItemUnitEquivalent", and a comma is added after the closing brace. Two rows become
            // {"ItemUnitEquivalent":[{...},{...}]},, while no rows give "".
            if (!string.IsNullOrWhiteSpace(result))
            {
                result = result.Trim();
                result = result.Substring(0, result.Length - 1);
                result = "{\"ItemUnitEquivalent\":[" + result + "]},";
            }
            return result;
        }
        /// <summary>
        /// Emits one JSON object per barcode rather than per row: a row with Id 7 whose field holds
        /// two codes separated by HelperVars.SEP yields two objects, both with Id 7.
        /// </summary>
        public static string GetBarcodesJSON()
        {
            MySQLClass.cmd1.CommandText = "SELECT ite.Id,ite.Barcode   FROM itemunitequivalent AS ite  ORDER BY Id,OrderNum; ";
            MySqlDataReader dataReader = null;
            string result = "";
            string Iid = "";
            try
            {
                dataReader = MySQLClass.cmd1.ExecuteReader();
                while (dataReader.Read())
                {
                    Iid = dataReader.GetValue<string>(0);
                    var bars = dataReader.GetValue<string>(1).Split(HelperVars.SEP);

                    for (int i = 0; i < bars.Length; i++)
                    {
                        // Blank pieces, such as those from an empty field or from adjacent
                        // separators, produce no object.
                        if (!string.IsNullOrWhiteSpace(bars[i]))
                        {
                            result += "{\"Id\":\"" + Iid + "\"," +
                            "\"Barcode\":\"" + bars[i] + "\"" +
                            "},";
                        }
                    }
                }
            }
            catch { }
            finally { if (dataReader != null) dataReader.Close(); }
            // Same framing as GetItemUnitEquivalentJSON but under "ItemBarcodes": the trailing
            // comma is removed, the list is wrapped and a comma is appended, and "" is returned
            // when there are no barcodes.
            if (!string.IsNullOrWhiteSpace(result))
            {
                result = result.Trim();
                result = result.Substring(0, result.Length - 1);
                result = "{\"ItemBarcodes\":[" + result + "]},";
            }
            return result;
        }
        #endregion
    }
}
