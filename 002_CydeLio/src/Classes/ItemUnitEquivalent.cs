/*
 * Maps rows of the itemunitequivalent table onto instances and back through MySQL commands. Each
 * row is one unit of an item, with its quantity, barcode and display order. Instance methods
 * insert, update or delete the current record, and static methods look up, list, search and
 * bulk-change rows by id, item id, unit, quantity or barcode. Each database method runs on
 * MySQLClass.Localcmd unless a command is passed in, and rewrites that command's text and
 * parameters. Calls must therefore not overlap, and each reader must be closed before the next
 * command runs. Readers map columns by position in the order id, ItemUnit, Quantity, Barcode,
 * theItemId, OrderNum, which is the column order the INSERT statements use.
 */
using CydeLio.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CydeLio.Classes
{
    /// <summary>
    /// Serializable and cloneable, and holds only value types and strings, so a memberwise clone or
    /// a serialized copy carries the whole record.
    /// </summary>
    [Serializable]
    public class ItemUnitEquivalent : ICloneable
    {
        #region Attributes

        /// <summary>
        /// Row key. insert fills it from LAST_INSERT_ID() and the readers fill it from column 0.
        /// update, delete and InsertWithId use it to pick the target row.
        /// </summary>
        public long Id { get; set; }
        public string ItemUnit { get; set; }
        /// <summary>
        /// The lookups by unit or quantity compare this column against the same text they compare
        /// with ItemUnit. GetItemIdByBarcode only accepts rows where it equals 1.
        /// </summary>
        public double Quantity { get; set; }
        /// <summary>
        /// Can hold several codes joined by '█'. The LIKE searches match the code before the first
        /// separator, the code after the last one, or the whole value.
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// Item this row belongs to. It groups rows for listing, bulk deletion and id renaming.
        /// </summary>
        public string theItemId { get; set; }
        /// <summary>
        /// First sort key in the listings. The constructor defaults it to 1.
        /// </summary>
        public int OrderNum { get; set; }
        #endregion
        #region CTORS

        /// <summary>
        /// ItemUnit is left null while the other strings start empty, so an insert before ItemUnit
        /// is set sends a null unit.
        /// </summary>
        public ItemUnitEquivalent()
        {
            Barcode = "";
            Quantity = 0;
            theItemId = "";
            OrderNum = 1;

        }
        #endregion
        #region Functions
        /// <summary>
        /// Shallow copy. Every property is a value type or an immutable string, so changing the
        /// copy's properties does not touch the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Returns false and leaves Id unchanged when MySQL raises an error; other exception types
        /// propagate. A caller can pass its own command instead of the shared one.
        /// </summary>
        public bool insert(MySql.Data.MySqlClient.MySqlCommand cmd1 =null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            try
            {
                cmd1.CommandText = "INSERT INTO itemunitequivalent (ItemUnit,Quantity,Barcode,theItemId,OrderNum) VALUES (@ItemUnit,@Quantity,@Barcode,@theItemId,@OrderNum);";
                // The INSERT produces no result set, so ExecuteScalar returns the value from this
                // SELECT, the key generated on the same connection. Convert.ToInt64 turns it into
                // Id.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ItemUnit", ItemUnit);
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Barcode", Barcode);
                cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                cmd1.Parameters.AddWithValue("@OrderNum", OrderNum);
                
                Id = Convert.ToInt64(cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            // Reached only after a MySqlException was swallowed.
            return false;
        }
        /// <summary>
        /// Writes the row with the caller's Id instead of letting the database assign one. It
        /// always uses the shared command and returns false on a MySQL error.
        /// </summary>
        public bool InsertWithId()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "INSERT INTO itemunitequivalent (id,ItemUnit,Quantity,Barcode,theItemId,OrderNum) VALUES (@Id,@ItemUnit,@Quantity,@Barcode,@theItemId,@OrderNum);";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@Id", Id);
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemUnit", ItemUnit);
                MySQLClass.Localcmd.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.Localcmd.Parameters.AddWithValue("@Barcode", Barcode);
                MySQLClass.Localcmd.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.Localcmd.Parameters.AddWithValue("@OrderNum", OrderNum);

                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Overwrites every column of the row whose Id matches. If no row has that Id, nothing
        /// changes and it still returns true, because the affected-row count is not checked.
        /// </summary>
        public bool update(MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            try
            {
                cmd1.CommandText = " UPDATE itemunitequivalent SET "
                     + " ItemUnit = @ItemUnit, "
                     + " Quantity = @Quantity, "
                     + " Barcode = @Barcode, "
                     + " theItemId = @theItemId, "
                     + " OrderNum = @OrderNum "
                     + " WHERE Id = @Id;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ItemUnit", ItemUnit);
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Barcode", Barcode);
                cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                cmd1.Parameters.AddWithValue("@OrderNum", OrderNum);
                cmd1.Parameters.AddWithValue("@Id", Id);
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Keyed on the pair (ItemUnit, theItemId) instead of Id. It sets Quantity, Barcode and
        /// OrderNum on every row with that unit for that item, ignores this instance's Id, and
        /// returns true even when no row matches.
        /// </summary>
        public bool updateAnd()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = " UPDATE itemunitequivalent SET "
                     + " Quantity = @Quantity, "
                     + " Barcode = @Barcode, "
                     + " OrderNum = @OrderNum "
                     + " WHERE ItemUnit = @ItemUnit AND theItemId = @theItemId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.Localcmd.Parameters.AddWithValue("@Barcode", Barcode);
                MySQLClass.Localcmd.Parameters.AddWithValue("@OrderNum", OrderNum);
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemUnit", ItemUnit);
                MySQLClass.Localcmd.Parameters.AddWithValue("@theItemId", theItemId);
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes the row with this Id and returns true even when zero rows were deleted. It
        /// returns false only on a MySQL error.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = " DELETE FROM itemunitequivalent  WHERE id = @Id;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@Id", Id);
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Empties the table for all items at once and swallows every exception, so the caller gets
        /// no signal of failure.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "TRUNCATE TABLE itemunitequivalent;";
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the unit name of the row with the given id, or an empty string when none
        /// matches. Exceptions are not caught here, but the finally block still closes the reader.
        /// </summary>
        public static string ItemUnitEquivString( string ID,  MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            cmd1.CommandText = "Select ItemUnit from itemunitequivalent where id = @ID;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ID", ID);
          
            try
            {
                Myreader = cmd1.ExecuteReader();
                if (Myreader.Read())
                {
                    return Myreader.GetValue<string>(0);
                }

            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return "";
        }
        /// <summary>
        /// Reads the full row with the given id into a new instance, or returns null when no row
        /// matches.
        /// </summary>
        public static ItemUnitEquivalent RetreiveItemUnitEquiv(string ID, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            cmd1.CommandText = "Select * from itemunitequivalent where id = @ID;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ID", ID);
            ItemUnitEquivalent ite = null;
            try
            {
                Myreader = cmd1.ExecuteReader();
                if (Myreader.Read())
                {
                    ite = new ItemUnitEquivalent();
                    ite.Id = Myreader.GetInt64(0);
                    ite.ItemUnit = Myreader.GetValue<string>(1);
                    ite.Quantity = Myreader.GetDouble(2);
                    ite.Barcode = Myreader.GetValue<string>(3);
                    ite.theItemId =Myreader.GetValue<string>(4);
                    ite.OrderNum = Myreader.GetInt32(5);
                }
               
            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return ite;
        }
        /// <summary>
        /// One text value is compared both with the unit name and with the numeric quantity, and
        /// MySQL converts it for the numeric comparison. For example, "12" finds a row whose
        /// Quantity is 12, and "Box" one whose ItemUnit is Box. Only the first row returned is
        /// used, and the query has no ORDER BY. Returns null when nothing matches.
        /// </summary>
        public static ItemUnitEquivalent RetreiveItemUnitEquiv(string theitemid, string QntOrUnit, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            cmd1.CommandText = "Select * from itemunitequivalent  WHERE theItemId = @theitemid  AND (itemunit = @QntOrUnit OR quantity = @QntOrUnit);";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theitemid", theitemid);
            cmd1.Parameters.AddWithValue("@QntOrUnit", QntOrUnit);
            
            ItemUnitEquivalent ite = null;
            try
            {
                Myreader = cmd1.ExecuteReader();
                if (Myreader.Read())
                {
                    ite = new ItemUnitEquivalent();
                    ite.Id = Myreader.GetInt64(0);
                    ite.ItemUnit = Myreader.GetValue<string>(1);
                    ite.Quantity = Myreader.GetDouble(2);
                    ite.Barcode =  Myreader.GetValue<string>(3);
                    ite.theItemId = Myreader.GetValue<string>(4);
                    ite.OrderNum = Myreader.GetInt32(5);
                }
              
            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return ite;
        }

        /// <summary>
        /// True when some item other than itemID already has a row whose Barcode equals the given
        /// value. Rows of itemID itself are excluded, so an item's own barcode does not count. This
        /// is an equality test, not the separator-aware LIKE match the barcode searches use.
        /// </summary>
        public static bool isExist(string itemID,string Barcode )
        {
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;
            
            MySQLClass.Localcmd.CommandText = "Select ItemUnit from itemunitequivalent where theitemid != @itemID AND barcode = @Barcode;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@itemID", itemID);
            MySQLClass.Localcmd.Parameters.AddWithValue("@Barcode", Barcode);

            try
            {
                Myreader = MySQLClass.Localcmd.ExecuteReader();
                if (Myreader.Read())
                {
                    return true;
                }

            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return false;
        }
        /// <summary>
        /// Same matching as the two-key RetreiveItemUnitEquiv, but returns only the id as text, or
        /// "" when no row matches.
        /// </summary>
        public static string ItemUnitEquivId(string theitemid, string QntOrUnit, MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            cmd1.CommandText = "Select id from itemunitequivalent  where theItemId = @theitemid  and (itemunit = @QntOrUnit or quantity = @QntOrUnit);";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theitemid", theitemid);
            cmd1.Parameters.AddWithValue("@QntOrUnit", QntOrUnit);

            try
            {
                Myreader = cmd1.ExecuteReader();
                if (Myreader.Read())
                {
                    return Myreader.GetValue<string>(0);
                }

            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return "";
        }
        /// <summary>
        /// Finds a row of the given item whose Barcode is the code itself, starts with the code
        /// followed by '█', or ends with '█' followed by the code. For example, a stored "111█222"
        /// matches both "111" and "222". Returns that row's id as text, or "" if none matches.
        /// </summary>
        public static string ItemUnitBarcodeSearch(string theitemid, string Barcode)
        {
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            MySQLClass.Localcmd.CommandText = "Select id from itemunitequivalent WHERE"
                + " (Barcode LIKE CONCAT(@Barcode, '█%') OR Barcode LIKE CONCAT('%█', @Barcode)  OR Barcode LIKE @Barcode)" +
                " AND theitemid = @theitemid;";
            MySQLClass.Localcmd.Parameters.Clear();
            // The code goes into LIKE as a pattern, so any % or _ in it act as wildcards.
            MySQLClass.Localcmd.Parameters.AddWithValue("@Barcode", Barcode);
            MySQLClass.Localcmd.Parameters.AddWithValue("@theitemid", theitemid);

            try
            {
                Myreader = MySQLClass.Localcmd.ExecuteReader();
                if (Myreader.Read())
                {
                    return Myreader.GetValue<string>(0);
                }

            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return "";
        }
        /// <summary>
        /// Uses the same three-way barcode match across all items, limited to rows whose Quantity
        /// is 1. It returns the first such row as a full instance, from which the item id can be
        /// read, or null when none matches.
        /// </summary>
        public static ItemUnitEquivalent GetItemIdByBarcode(string Barcode)
        {
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            MySQLClass.Localcmd.CommandText = "Select * from itemunitequivalent WHERE Quantity = 1 AND (Barcode LIKE CONCAT(@Barcode, '█%') OR Barcode LIKE CONCAT('%█', @Barcode)  OR Barcode LIKE @Barcode) ;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@Barcode", Barcode);

            try
            {
                Myreader = MySQLClass.Localcmd.ExecuteReader();
                if (Myreader.Read())
                {
                    return new ItemUnitEquivalent {
                        Id = Myreader.GetInt64(0),
                        ItemUnit = Myreader.GetValue<string>(1),
                        Quantity = Myreader.GetDouble(2), 
                        Barcode =  Myreader.GetValue<string>(3),
                        theItemId = Myreader.GetValue<string>(4), 
                        OrderNum = Myreader.GetInt32(5)
                    };
                }

            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return null;
        }
        
        /// <summary>
        /// Lists the rows of one item sorted by OrderNum, then Quantity, optionally narrowed to one
        /// unit name. A null, empty or whitespace unit means no unit filter. Returns an empty list
        /// when nothing matches.
        /// </summary>
        public static List<ItemUnitEquivalent> AllItemUnitEquiv(string theitemid, string unit = "", MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            List<ItemUnitEquivalent> ListItemQntyEquiv = new List<ItemUnitEquivalent>();
            cmd1.CommandText = "SELECT * FROM itemunitequivalent WHERE theItemId = @theitemid  " 
                + (string.IsNullOrWhiteSpace(unit) ?"":" AND itemunit = @unit ") + " ORDER BY ordernum,quantity;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theitemid", theitemid);
            cmd1.Parameters.AddWithValue("@unit", unit);
            MySql.Data.MySqlClient.MySqlDataReader Myreader = cmd1.ExecuteReader();

            while (Myreader.Read())
            {
                ItemUnitEquivalent Item_Qnty_Equiv = new ItemUnitEquivalent();
                Item_Qnty_Equiv.Id = Myreader.GetInt64(0);
                Item_Qnty_Equiv.ItemUnit = Myreader.GetValue<string>(1);
                Item_Qnty_Equiv.Quantity = Myreader.GetDouble(2);
                Item_Qnty_Equiv.Barcode =Myreader.GetValue<string>(3);
                Item_Qnty_Equiv.theItemId =Myreader.GetValue<string>(4);
                Item_Qnty_Equiv.OrderNum = Myreader.GetInt32(5);
                ListItemQntyEquiv.Add(Item_Qnty_Equiv);
            }
            Myreader.Close();
            return ListItemQntyEquiv;

        }

        /// <summary>
        /// Returns the unit name, so any text display of an instance shows the unit. It returns
        /// null if ItemUnit was never set.
        /// </summary>
        public override string ToString()
        {
            return ItemUnit;
        }
        /// <summary>
        /// Builds a table for a search list. Columns C1 to C3 hold the item id, the item barcode
        /// concatenated with the unit barcode, and the item text. With Qnt, a fourth column C4 gets
        /// the single-space literal from the SQL. Rows are distinct, match the search text anywhere
        /// in either barcode, and are capped at limit. A blank search returns a table with no
        /// columns.
        /// </summary>
        public static DataTable BarcodeSearcher(string srch, int limit,bool Qnt)
        {
            DataTable dt = new DataTable();
            if (string.IsNullOrWhiteSpace( srch))
                return dt;

            // limit is an int, so concatenating it into the SQL can only add a number, while the
            // search text goes through @srch. For example, srch "12", limit 20 and Qnt false give
            // "... LIKE CONCAT('%', @srch, '%') ... LIMIT 20 ;".
            string scr = "SELECT DISTINCT i.itemid,CONCAT(i.barcode,ie.barcode),i.itemstring" + (Qnt? ",' '" : "")
                + " FROM itemunitequivalent AS ie  LEFT JOIN items AS i ON i.itemid = ie.theitemid" 
                + " "+ " WHERE ie.barcode LIKE CONCAT('%', @srch, '%') OR i.barcode LIKE CONCAT('%', @srch, '%') LIMIT "+limit.ToString()+" ;";

            MySQLClass.Localcmd.CommandText = scr;
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@srch", srch);
            MySql.Data.MySqlClient.MySqlDataReader Myreader = null;

            // Creates as many columns as each row below adds values: 3, or 4 when Qnt is true.
            // This lets dt.Rows.Add place every value.
            for (int i = 1; i <= 3 +(Qnt? 1:0); i++)
                dt.Columns.Add("C" + i.ToString());

            try
            {
                Myreader = MySQLClass.Localcmd.ExecuteReader();

                while (Myreader.Read())
                {
                    string id = Myreader.GetValue<string>(0);
                    string bc = Myreader.GetValue<string>(1) ;
                    string name = Myreader.GetValue<string>(2);
                    if (Qnt)
                    {
                        string qnt = Myreader.GetValue<string>(3);
                        dt.Rows.Add(id, bc, name, qnt);
                    }
                    else
                        dt.Rows.Add(id, bc, name);
                }

            }
            finally
            {
                if (Myreader != null)
                    Myreader.Close();
            }
            return dt;
        }
        /// <summary>
        /// Deletes every unit row of one item. Returns true even if the item had none, and false on
        /// a MySQL error.
        /// </summary>
        public static bool Permenantdelete(string ItemId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "DELETE FROM itemunitequivalent WHERE theitemid = @ItemId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemId);

                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Moves every unit row from OldId to NewId in one statement. Any exception, not only a
        /// MySQL one, is swallowed and reported as false.
        /// </summary>
        public static bool UpdateItemId(string OldId, string NewId)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "UPDATE itemunitequivalent SET theitemid = @NewId WHERE theitemid = @OldId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@NewId", NewId);
                MySQLClass.Localcmd.Parameters.AddWithValue("@OldId", OldId);
                
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Reads the same rows as AllItemUnitEquiv without a unit filter, requested in OrderNum
        /// order. The result is keyed by the text of the id column instead of returned as a list.
        /// </summary>
        public static Dictionary<string, ItemUnitEquivalent> DicAllItemUnitEquiv(string itemid)
        {
            Dictionary<string, ItemUnitEquivalent> dic = new Dictionary<string, ItemUnitEquivalent>();
            MySQLClass.Localcmd.CommandText = "SELECT * FROM itemunitequivalent where theItemId = @itemid order by OrderNum;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@itemid", itemid);

            MySql.Data.MySqlClient.MySqlDataReader Myreader = MySQLClass.Localcmd.ExecuteReader();

            while (Myreader.Read())
            {
                ItemUnitEquivalent Item_Qnty_Equiv = new ItemUnitEquivalent();
                Item_Qnty_Equiv.Id = Myreader.GetInt64(0);
                Item_Qnty_Equiv.ItemUnit = Myreader.GetValue<string>(1);
                Item_Qnty_Equiv.Quantity = Myreader.GetDouble(2);
                Item_Qnty_Equiv.Barcode =Myreader.GetValue<string>(3);
                Item_Qnty_Equiv.theItemId =Myreader.GetValue<string>(4);
                Item_Qnty_Equiv.OrderNum = Myreader.GetInt32(5);
                dic.Add(Myreader.GetValue<string>(0), Item_Qnty_Equiv);
            }
            Myreader.Close();
            return dic;

        }


        #endregion
    }
}
