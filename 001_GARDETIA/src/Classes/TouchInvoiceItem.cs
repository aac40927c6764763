/*
 * Maintains touchinvoiceitem, a table pairing a parent string with an item id, through the shared
 * command MySQLClass.cmd1. Rows are added one at a time, removed per parent string, and read back
 * as the set of distinct parent strings.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARDETIA.Classes
{
   public class TouchInvoiceItem
    {
        public string ItemParentString { get; set; }
        public string theItemId { get; set; }

        public TouchInvoiceItem()
        {
            ItemParentString = "";
            theItemId = "";
        }

        public  bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemParentString", ItemParentString);
                MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
                // Values are positional, so the table's first column must be the parent string and
                // its second the item id. A MySqlException returns false.
                MySQLClass.cmd1.CommandText = "INSERT INTO touchinvoiceitem " +
                    "VALUES (@ItemParentString, @theItemId);";

                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;

            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes every row with that parent string, however many items it had, and returns true
        /// even if none existed.
        /// </summary>
        public static bool delete(string ItemParentString)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemParentString", ItemParentString);
                MySQLClass.cmd1.CommandText = "Delete from touchinvoiceitem " + 
                    "WHERE ItemParentString = @ItemParentString; ";

                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;

            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns one Items entry per distinct parent string, sorted, with the string in
        /// ItemString, an empty ItemId and the type "c_cont". A blank argument lists every parent;
        /// otherwise the result has at most one entry.
        /// </summary>
        public static List<Items> retreiveItemsShoes(string ItemParentString = "")
        {
            List<Items> dret = new List<Items>(); MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemParentString", ItemParentString);
                MySQLClass.cmd1.CommandText = "SELECT DISTINCT ItemParentString FROM touchinvoiceitem " + (string.IsNullOrWhiteSpace(ItemParentString) ? "" : " WHERE ItemParentString = @ItemParentString") + " ORDER BY ItemParentString;";
                // If a MySqlException occurs while reading, the entries read so far are still
                // returned.
                Reader = MySQLClass.cmd1.ExecuteReader();

                while (Reader.Read() == true)
                {
                    Items h = new Items();
                    h.ItemString = Reader.GetValue<string>(0);
                    h.ItemId = "";
                    h.ItemType = "c_cont";
                    dret.Add(h);

                }

            }
            catch (MySqlException ex)
            {
            }
            finally
            {
                // Runs on every exit, closing the reader and clearing the shared parameters.
                if (Reader != null)
                {
                    Reader.Close();
                }
                MySQLClass.cmd1.Parameters.Clear();
            }
            return dret;
        }


    }
}
