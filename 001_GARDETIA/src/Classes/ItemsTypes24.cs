/*
 * Stores item type definitions in the ItemsTypes24 table. Each holds an id, a display string, a
 * set of enum-valued options (digit settings for quantity and price, plus color, size, note, date,
 * bonus, serial, sub-item and dimension), a display order and an active flag. Enum values are
 * written by member name into MySQL ENUM columns whose allowed lists StrQuery builds from the same
 * enum types. They are read back with case-insensitive Enum.Parse, so enum members and column
 * values must share names. delete only deactivates a row, while DeleteAll removes all rows. The
 * read methods accept an optional command and otherwise use the shared MySQLClass.cmd1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using GARDETIA.Classes.Database;
using GARDETIA.Global;

using MySql.Data.MySqlClient;
using MySql.Data.Types;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One ItemsTypes24 row. The constructor defaults match StrQuery's column defaults: D1 for both
    /// digit settings, None for the other options, order 1 and active 'Y'.
    /// </summary>
    [Serializable]
    public class ItemsTypes24

    {
        /// <summary>
        /// Primary key, up to 30 characters; update, delete and retreiveItemsType locate the row by
        /// it.
        /// </summary>
        public string ItemTypeId { get; set; }
        public string ItemTypeString { get; set; }
        public Global.Enums.Digits Quantity { get; set; }
        /// <summary>
        /// Uses the same Digits enum as Quantity, so both columns share one allowed list.
        /// </summary>
        public Global.Enums.Digits Price { get; set; }
        public Global.Enums.Color Color { get; set; }
        public Global.Enums.Size Size { get; set; }
        public Global.Enums.Notes Note { get; set; }
        public Global.Enums.IDate IDate { get; set; }
        public Global.Enums.Bonus Bonus { get; set; }
        public Global.Enums.Serial Serial { get; set; }
        public Global.Enums.SubItem SubItem { get; set; }
        /// <summary>
        /// Stored in the column named Dimention, without the s.
        /// </summary>
        public Global.Enums.Dimentions Dimentions { get; set; }
        /// <summary>
        /// Ascending sort key for AllItemsType and AllItemsTypeAsync.
        /// </summary>
        public int OrderNum { get; set; }
        /// <summary>
        /// 'Y' or 'N', held in a one-character column; list reads skip 'N' rows unless asked to
        /// include them.
        /// </summary>
        public char isActive { get; set; }

        public ItemsTypes24()
        {
            Quantity = Enums.Digits.D1;
            Price = Enums.Digits.D1;
            Color = Enums.Color.None;
            Size = Enums.Size.None;
            Note = Enums.Notes.None;
            IDate = Enums.IDate.None;
            Bonus = Enums.Bonus.None;
            Serial = Enums.Serial.None;
            SubItem = Enums.SubItem.None;
            Dimentions = Enums.Dimentions.None;

            OrderNum = 1;
            isActive = 'Y';
        }

        /// <summary>
        /// The id and display string go in as parameters, while each enum is interpolated by its
        /// name, so a Quantity of D1 is written as 'D1' and must appear in that column's ENUM list.
        /// OrderNum is written as a quoted number, which MySQL converts. Returns false on a
        /// MySqlException, for example when the ItemTypeId already exists, since it is the primary
        /// key.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                     " INSERT INTO ItemsTypes24 (ItemTypeId,ItemTypeString,Quantity,Price,Color,Size,Note,IDate,Bonus,Serial,SubItem,Dimention,OrderNum,isActive)" +
                     " VALUES (?ItemTypeId, " +
                     " ?ItemTypeString," +
                     $" '{Quantity}'," +
                     $" '{Price}'," +
                     $" '{Color}'," +
                     $" '{Size}'," +
                     $" '{Note}'," +
                     $" '{IDate}'," +
                     $" '{Bonus}'," +
                     $" '{Serial}'," +
                     $" '{SubItem}'," +
                     $" '{Dimentions}'," +
                     $" '{OrderNum}'," +
                     $" '{isActive}');"
                     ;
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeId", ItemTypeId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeString", ItemTypeString));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException Se) { }
            return false;

        }
        /// <summary>
        /// Overwrites every column except the key for the row matching ItemTypeId, so the id itself
        /// cannot be changed here. It returns true even when no row matches and false on a
        /// MySqlException.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    " UPDATE ItemsTypes24 SET  " +
                    " ItemTypeString = ?ItemTypeString, " +
                    $" Quantity = '{Quantity}', " +
                    $" Price = '{Price}', " +
                    $" Color = '{Color}', " +
                    $" Size = '{Size}', " +
                    $" Note = '{Note}', " +
                    $" IDate = '{IDate}', " +
                    $" Bonus = '{Bonus}', " +
                    $" Serial = '{Serial}', " +
                    $" SubItem = '{SubItem}', " +
                    $" Dimention = '{Dimentions}', " +
                    $" OrderNum = '{OrderNum}', " +
                    $" isActive = '{isActive}' " +
                    " WHERE ItemTypeId = ?ItemTypeId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeId", ItemTypeId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeString", ItemTypeString));

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException Se) { }
            return false;

        }

        /// <summary>
        /// Soft delete: the row stays in the table with isActive set to 'N'. CheckExist and
        /// AllItemsType(true) still see it afterwards.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                   " UPDATE ItemsTypes24 SET  " +
                   " isActive = 'N' " +
                   " WHERE ItemTypeId = ?ItemTypeId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeId", ItemTypeId));

                MySQLClass.cmd1.ExecuteNonQuery();
                // Mirrored on the object only after the statement succeeds, so a failed call
                // leaves the object's flag unchanged.
                isActive = 'N';
                return true;
            }
            catch (MySqlException Se) { }
            return false;

        }
        /// <summary>
        /// Removes every row with DELETE; any exception gives false.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From ItemsTypes24;";

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                // ignored
            }
            return false;

        }

        
        /// <summary>
        /// Lets the caller supply its own command, for instance one bound to another connection,
        /// and falls back to the shared one. It returns null when no row has the id; LIMIT 1 caps
        /// the read at one row.
        /// </summary>
        public static ItemsTypes24? retreiveItemsType(string ID, MySqlCommand? cmd1 = null)
        {
            cmd1 ??= MySQLClass.cmd1;

            cmd1.CommandText = "SELECT * FROM ItemsTypes24 WHERE ItemTypeId = ?ItemTypeId LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ItemTypeId", ID));
            var Reader = cmd1.ExecuteReader();
            ItemsTypes24? TheType = null;

            if (Reader.Read())
            {
                TheType = GetDetails(Reader);
            }

            Reader.Close();

            return TheType;
        }

        /// <summary>
        /// Maps one row by column name, so the table's column order does not matter. Each enum
        /// column is parsed with ignoreCase true, so 'none' would still map to None, while text
        /// that names no member makes Enum.Parse throw ArgumentException. OrderNum is read as an
        /// int and isActive as a char.
        /// </summary>
        private static ItemsTypes24 GetDetails(MySqlDataReader Reader)
        {
            return new ItemsTypes24
            {
                ItemTypeId = Reader["ItemTypeId"] as string,
                ItemTypeString = Reader["ItemTypeString"] as string,
                Quantity = (Global.Enums.Digits)Enum.Parse(typeof(Enums.Digits), Reader.GetValue<string>(Reader.GetOrdinal("Quantity")), true),
                Price = (Global.Enums.Digits)Enum.Parse(typeof(Enums.Digits), Reader.GetValue<string>(Reader.GetOrdinal("Price")), true),
                Color = (Global.Enums.Color)Enum.Parse(typeof(Enums.Color), Reader.GetValue<string>(Reader.GetOrdinal("Color")), true),
                Size = (Global.Enums.Size)Enum.Parse(typeof(Enums.Size), Reader.GetValue<string>(Reader.GetOrdinal("Size")), true),
                Note = (Global.Enums.Notes)Enum.Parse(typeof(Enums.Notes), Reader.GetValue<string>(Reader.GetOrdinal("Note")), true),
                IDate = (Global.Enums.IDate)Enum.Parse(typeof(Enums.IDate), Reader.GetValue<string>(Reader.GetOrdinal("IDate")), true),
                Bonus = (Global.Enums.Bonus)Enum.Parse(typeof(Enums.Bonus), Reader.GetValue<string>(Reader.GetOrdinal("Bonus")), true),
                Serial = (Global.Enums.Serial)Enum.Parse(typeof(Enums.Serial), Reader.GetValue<string>(Reader.GetOrdinal("Serial")), true),
                SubItem = (Global.Enums.SubItem)Enum.Parse(typeof(Enums.SubItem), Reader.GetValue<string>(Reader.GetOrdinal("SubItem")), true),
                Dimentions = (Global.Enums.Dimentions)Enum.Parse(typeof(Enums.Dimentions), Reader.GetValue<string>(Reader.GetOrdinal("Dimention")), true),
                OrderNum = Reader.GetInt32(Reader.GetOrdinal("OrderNum")),
                isActive = Reader.GetChar(Reader.GetOrdinal("isActive"))
            };

        }
        /// <summary>
        /// Same mapping for a reader whose static type is the base DbDataReader; C# overload
        /// resolution chooses between the two overloads by the argument's declared type.
        /// </summary>
        private static ItemsTypes24 GetDetails(System.Data.Common.DbDataReader Reader)
        {
            return new ItemsTypes24
            {
                ItemTypeId = Reader["ItemTypeId"] as string,
                ItemTypeString = Reader["ItemTypeString"] as string,
                Quantity = (Global.Enums.Digits)Enum.Parse(typeof(Enums.Digits), Reader.GetValue<string>(Reader.GetOrdinal("Quantity")), true),
                Price = (Global.Enums.Digits)Enum.Parse(typeof(Enums.Digits), Reader.GetValue<string>(Reader.GetOrdinal("Price")), true),
                Color = (Global.Enums.Color)Enum.Parse(typeof(Enums.Color), Reader.GetValue<string>(Reader.GetOrdinal("Color")), true),
                Size = (Global.Enums.Size)Enum.Parse(typeof(Enums.Size), Reader.GetValue<string>(Reader.GetOrdinal("Size")), true),
                Note = (Global.Enums.Notes)Enum.Parse(typeof(Enums.Notes), Reader.GetValue<string>(Reader.GetOrdinal("Note")), true),
                IDate = (Global.Enums.IDate)Enum.Parse(typeof(Enums.IDate), Reader.GetValue<string>(Reader.GetOrdinal("IDate")), true),
                Bonus = (Global.Enums.Bonus)Enum.Parse(typeof(Enums.Bonus), Reader.GetValue<string>(Reader.GetOrdinal("Bonus")), true),
                Serial = (Global.Enums.Serial)Enum.Parse(typeof(Enums.Serial), Reader.GetValue<string>(Reader.GetOrdinal("Serial")), true),
                SubItem = (Global.Enums.SubItem)Enum.Parse(typeof(Enums.SubItem), Reader.GetValue<string>(Reader.GetOrdinal("SubItem")), true),
                Dimentions = (Global.Enums.Dimentions)Enum.Parse(typeof(Enums.Dimentions), Reader.GetValue<string>(Reader.GetOrdinal("Dimention")), true),
                OrderNum = Reader.GetInt32(Reader.GetOrdinal("OrderNum")),
                isActive = Reader.GetChar(Reader.GetOrdinal("isActive"))
            };

        }
        /// <summary>
        /// Only opening the reader is awaited; the rows are then read synchronously with Read. By
        /// default only rows with isActive = 'Y' are returned, and passing true lists all rows, in
        /// either case ordered by OrderNum ascending.
        /// </summary>
        public static async Task<List<ItemsTypes24>> AllItemsTypeAsync(bool include_InActive = false, MySqlCommand? cmd1 = null)
        {
            cmd1 ??= MySQLClass.cmd1;

            var itemsType = new List<ItemsTypes24>();

            cmd1.CommandText = "SELECT * FROM ItemsTypes24 " + (include_InActive ? "" : " WHERE isActive = 'Y'") + "ORDER BY OrderNum;";

            var Reader = await cmd1.ExecuteReaderAsync();
            while (Reader.Read())
            {
                var TheType = GetDetails(Reader);
                itemsType.Add(TheType);
            }
            Reader.Close();

            return itemsType;
        }
        /// <summary>
        /// Synchronous counterpart of AllItemsTypeAsync with the same filter and ordering.
        /// </summary>
        public static List<ItemsTypes24> AllItemsType(bool include_InActive = false, MySqlCommand? cmd1 = null)
        {
            cmd1 ??= MySQLClass.cmd1;

            var itemsType = new List<ItemsTypes24>();

            cmd1.CommandText = "SELECT * FROM ItemsTypes24 " + (include_InActive ? "" : " WHERE isActive = 'Y'") + "ORDER BY OrderNum;";

            var Reader = cmd1.ExecuteReader();
            while (Reader.Read())
            {
                var TheType = GetDetails(Reader);
                itemsType.Add(TheType);
            }
            Reader.Close();

            return itemsType;
        }

        /// <summary>
        /// The one value is compared with both the id and the display string, so "X" counts as
        /// existing if any row, active or not, has id "X" or name "X". EXISTS returns 1 or 0, read
        /// as an int; a MySqlException gives false.
        /// </summary>
        public static bool CheckExist(string ItemTypeId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM ItemsTypes24 " +
                                              "WHERE ItemTypeId = ?ItemTypeId OR ItemTypeString = ?ItemTypeId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ItemTypeId", ItemTypeId));
                var Rdr = MySQLClass.cmd1.ExecuteReader();
                if (Rdr.HasRows)
                {
                    Rdr.Read();
                    int exi = Rdr.GetInt32(0);

                    Rdr.Close();
                    if (exi == 1)
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (MySqlException se) { }
            return false;


        }

        /// <summary>
        /// Built once, when the class's static fields are initialized. Each ENUM column takes its
        /// allowed list from Global.Enums.GetEnumData for the matching enum type, and its default
        /// is the same member the constructor assigns. The table uses MyISAM with a primary key on
        /// ItemTypeId.
        /// </summary>
        public static string StrQuery =
            $"CREATE TABLE IF NOT EXISTS ItemsTypes24( ItemTypeId VARCHAR(30) NOT NULL, ItemTypeString VARCHAR(30) NOT NULL, " +
            $" Quantity ENUM({Global.Enums.GetEnumData(typeof(Enums.Digits))}) DEFAULT '{Enums.Digits.D1}' NOT NULL, " +
            $" Price ENUM({Global.Enums.GetEnumData(typeof(Enums.Digits))}) DEFAULT '{Enums.Digits.D1}' NOT NULL, " +
            $" Color ENUM({Global.Enums.GetEnumData(typeof(Enums.Color))}) DEFAULT '{Enums.Color.None}' NOT NULL, " +
            $" Size ENUM({Global.Enums.GetEnumData(typeof(Enums.Size))}) DEFAULT '{Enums.Size.None}' NOT NULL, " +
            $" Note ENUM({Global.Enums.GetEnumData(typeof(Enums.Notes))}) DEFAULT '{Enums.Notes.None}' NOT NULL, " +
            $" IDate ENUM({Global.Enums.GetEnumData(typeof(Enums.IDate))}) DEFAULT '{Enums.IDate.None}' NOT NULL, " +
            $" Bonus ENUM({Global.Enums.GetEnumData(typeof(Enums.Bonus))}) DEFAULT '{Enums.Bonus.None}' NOT NULL, " +
            $" Serial ENUM({Global.Enums.GetEnumData(typeof(Enums.Serial))}) DEFAULT '{Enums.Serial.None}' NOT NULL, " +
            $" SubItem ENUM({Global.Enums.GetEnumData(typeof(Enums.SubItem))}) DEFAULT '{Enums.SubItem.None}' NOT NULL, " +
            $" Dimention ENUM({Global.Enums.GetEnumData(typeof(Enums.Dimentions))}) DEFAULT '{Enums.Dimentions.None}' NOT NULL," +
            $" OrderNum INT DEFAULT 1 NOT NULL, " +
            $" IsActive VARCHAR(1) DEFAULT 'Y' NOT NULL, " +
            $"PRIMARY KEY(ItemTypeId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

    }

}
