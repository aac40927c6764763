/*
 * Holds one row of the excelitems table as nine text fields and moves such rows in and out of
 * MySQL through the shared command MySQLClass.cmd1. insert writes the current instance as one row,
 * delete empties the whole table, and AllExcelItems reads every row back into a list in column
 * order. Each call replaces the command's text, and some also replace its parameters, so the calls
 * are meant to run one after another.
 */
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Global;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class ExcelItems
    {
        public string itembarcode { get; set; }
        public string itemname { get; set; }
        public string itemtype { get; set; }
        public string itemparent { get; set; }
        public string itemsell { get; set; }
        public string itembuy { get; set; }
        public string itemquantity { get; set; }
        public string itemchrange { get; set; }
        public string itemengname { get; set; }
        /// <summary>
        /// Every field starts as an empty string, so a fresh instance inserts a row of empty texts.
        /// </summary>
        public ExcelItems()
        {
            itembarcode = "";
            itemname = "";
            itemtype = "";
            itemparent = "";
            itemsell = "";
            itembuy = "";
            itemquantity = "";
            itemchrange = "";
            itemengname = "";
        }

        #region Data Base Methods
        /// <summary>
        /// Binds all nine fields as named parameters in table column order, with null mapped to an
        /// empty string, and returns true once the row is written. A MySqlException is swallowed
        /// and reported as false, while any other exception propagates.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO excelitems (itembarcode,itemname,itemtype,itemparent,itemsell,itembuy,itemquantity,itemchrange,itemengname) VALUES (@itembarcode, @itemname, @itemtype, @itemparent, @itemsell, "
                   + "@itembuy, @itemquantity, @itemchrange, @itemengname);";
                // Clearing first drops parameters left on the shared command by an earlier call,
                // whose names could otherwise collide with the ones added below.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@itembarcode", itembarcode ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemname", itemname ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemtype", itemtype ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemparent", itemparent ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemsell", itemsell ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itembuy", itembuy ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemquantity", itemquantity ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemchrange", itemchrange ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@itemengname", itemengname ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                // Clearing again on success leaves the shared command without this row's values
                // for the next caller.
                MySQLClass.cmd1.Parameters.Clear();
                return true;

            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Removes every row in excelitems no matter which instance calls it, since no field of
        /// this object is used. True means the statement ran.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM excelitems;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {
            }
            return false;
        }



        #endregion


        #region static methods


        /// <summary>
        /// Reads columns by position 0 to 8, so the field order here must match the table's column
        /// order. An empty table yields an empty list, not null.
        /// </summary>
        public static List<ExcelItems> AllExcelItems()
        {
            List<ExcelItems> all = new List<ExcelItems>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM excelitems;";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                ExcelItems item = new ExcelItems();
                item.itembarcode = Reader.GetValue<string>(0);
                item.itemname = Reader.GetValue<string>(1);
                item.itemtype = Reader.GetValue<string>(2);
                item.itemparent = Reader.GetValue<string>(3);
                item.itemsell = Reader.GetValue<string>(4);
                item.itembuy = Reader.GetValue<string>(5);
                item.itemquantity = Reader.GetValue<string>(6);
                item.itemchrange = Reader.GetValue<string>(7);
                item.itemengname = Reader.GetValue<string>(8);

                all.Add(item);
            }
            Reader.Close();
            return all;
        }
        #endregion
    }
}
