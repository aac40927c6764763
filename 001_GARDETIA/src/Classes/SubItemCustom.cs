/*
 * Keeps per-item settings for sub-items in the MySQL table SubItemCustom, one row per pair of
 * sub-item Id (theId) and item id (theItemId). REPLACE, insert and update all bind the eight
 * fields through AddParameters on the shared command MySQLClass.cmd1, and each returns false when
 * MySQL raises an error. AllSubItem reads the SubItem table joined to these settings, so every
 * child of a sub-item is listed even when it has no settings row yet, with zeros and empty text
 * filled in.
 */
using System.Collections.Generic;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class SubItemCustom
    {
       public string theId { get; set; }
        public string theItemId { get; set; }
        public double height { get; set; }
        public double weight { get; set; }
        public string raf { get; set; }
        public int max1 { get; set; }
        public int min1 { get; set; }
        public int min2 { get; set; }

        /// <summary>
        /// The composite primary key allows one row per pair of theId and theItemId, which REPLACE
        /// and update rely on to address a single row.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS SubItemCustom (" +
            "theId VARCHAR(30)," +
            "theItemId VARCHAR(30)," +
            "height DOUBLE," +
            "weight DOUBLE," +
            "raf VARCHAR(100)," +
            "max1 INT," +
            "min1 INT," +
            "min2 INT," +
            "PRIMARY KEY(theId,theItemId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        
        /// <summary>
        /// Strings start empty instead of null; the numbers stay 0.
        /// </summary>
        public SubItemCustom()
        {
            theItemId = theId = raf = "";
        }
        /// <summary>
        /// Inserts the row, or deletes and rewrites it when a row with the same theId and theItemId
        /// already exists, so it acts as an upsert that takes every column from this object.
        /// </summary>
        public bool REPLACE()
        {
            try
            {

                MySQLClass.cmd1.CommandText = "REPLACE INTO SubItemCustom" +
                    " (theId,theItemId,"+
                    "height," +
                    "weight," +
                    "raf," +
                    "max1," +
                    "min1," +
                    "min2)" +
                    " VALUES " +
                    "(@theId," +
                    "@theItemId," +
                    "@height," +
                    "@weight," +
                    "@raf," +
                    "@max1," +
                    "@min1," +
                    "@min2);";
                AddParameters();

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex) { }
            return false;
        }
        
        
        
        /// <summary>
        /// Plain insert: an existing key raises a MySqlException and the method returns false.
        /// </summary>
        public bool insert()
        {
            try
            {

                MySQLClass.cmd1.CommandText = "INSERT INTO SubItemCustom" +
                    " (theId,theItemId,"+
                    "height," +
                    "weight," +
                    "raf," +
                    "max1," +
                    "min1," +
                    "min2)" +
                    " VALUES " +
                    "(@theId," +
                    "@theItemId," +
                    "@height," +
                    "@weight," +
                    "@raf," +
                    "@max1," +
                    "@min1," +
                    "@min2);";
                AddParameters();

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex) { }
            return false;
        }
        
        /// <summary>
        /// Changes the values of the row that matches both key fields. The key itself cannot be
        /// changed here, and when no row matches, the method still returns true.
        /// </summary>
        public bool update(){
            try{
                MySQLClass.cmd1.CommandText = " UPDATE SubItemCustom SET " +
                                                " height = @height, " +
                                                " weight = @weight, " +
                                                " raf = @raf, " +
                                                " max1 = @max1, " +
                                                " min1 = @min1, " +
                                                " min2 = @min2 " +
                                                " WHERE theId = @theId AND theItemId = @theItemId;";
                AddParameters();
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }catch(MySqlException ex){}
            return false;

        }

        /// <summary>
        /// Clears first so nothing from an earlier command remains, then binds all eight fields;
        /// every statement in this class uses all of them.
        /// </summary>
        private void AddParameters()
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@theId", theId);
            MySQLClass.cmd1.Parameters.AddWithValue("@theItemId", theItemId);
            MySQLClass.cmd1.Parameters.AddWithValue("@height", height);
            MySQLClass.cmd1.Parameters.AddWithValue("@weight", weight);
            MySQLClass.cmd1.Parameters.AddWithValue("@raf", raf);
            MySQLClass.cmd1.Parameters.AddWithValue("@max1", max1);
            MySQLClass.cmd1.Parameters.AddWithValue("@min1", min1);
            MySQLClass.cmd1.Parameters.AddWithValue("@min2", min2);
        }
        
        
        
        /// <summary>
        /// Removes the rows of the given item for every sub-item Id; any exception gives false.
        /// </summary>
        public static bool delete(string theitemid){
            try{
                MySQLClass.cmd1.CommandText = " DELETE FROM SubItemCustom "+
                                              " WHERE theitemid = @theitemid;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@theitemid", theitemid);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }catch{}
            return false;
        }
        
        /// <summary>
        /// The argument order is theItemId before theId. Returns null when the pair has no row;
        /// otherwise it reads the columns by position in CREATE TABLE order.
        /// </summary>
        public static SubItemCustom retreiveSubItem(string theItemId, string theId, MySqlCommand cmd1 = null)
        {
            if(cmd1 == null){
                cmd1 = MySQLClass.cmd1;
            }
           
           SubItemCustom mySubItemCustom = null;
           cmd1.CommandText =  "SELECT * FROM SubItemCustom WHERE theItemId = @theItemId AND theId = @theId;";
           cmd1.Parameters.Clear();
           cmd1.Parameters.AddWithValue("@theItemId", theItemId);
           cmd1.Parameters.AddWithValue("@theId", theId);
                MySqlDataReader reader = cmd1.ExecuteReader();
            if(reader.Read()){
                mySubItemCustom = new SubItemCustom();
                mySubItemCustom.theId = reader.GetValue<string>(0);
                mySubItemCustom.theItemId = reader.GetValue<string>(1);
                mySubItemCustom.height = reader.GetDouble(2);
                mySubItemCustom.weight = reader.GetDouble(3);
                mySubItemCustom.raf = reader.GetValue<string>(4);
                mySubItemCustom.max1 = reader.GetInt32(5);
                mySubItemCustom.min1 = reader.GetInt32(6);
                mySubItemCustom.min2 = reader.GetInt32(7);
            }
            reader.Close();
            return mySubItemCustom;
        }
        
        
         /// <summary>
         /// Lists all SubItem children of SubItemId in numeric Id order, each with its settings for
         /// theitemid. The LEFT JOIN keeps children that have no settings row, and IFNULL turns
         /// their missing values into 0 or an empty string.
         /// </summary>
         public static List<SubItemCustom> AllSubItem(string theitemid,string SubItemId){
            List<SubItemCustom> MySubItemCustomList = new List<SubItemCustom>();
            MySQLClass.cmd1.CommandText =
                            " SELECT si.Id,si.ParentId,"+
                            "IFNULL(sic.height,0),"+
                            "IFNULL(sic.weight,0)," +
                            "IFNULL(sic.raf,'')," +
                            "IFNULL(sic.max1,0)," +
                            "IFNULL(sic.min1,0)," +
                            "IFNULL(sic.min2,0) "+
                            " FROM SubItem AS si "+
                            " LEFT JOIN SubItemCustom as sic "+
                            " ON si.Id = sic.theId "+
                            "AND sic.theitemid = @theitemid "+
                            " WHERE si.parentid = @SubItemId  "+
                            " ORDER BY CAST(si.id AS UNSIGNED) ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@theitemid", theitemid);
            MySQLClass.cmd1.Parameters.AddWithValue("@SubItemId", SubItemId);
            
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while(reader.Read()){
               SubItemCustom mySubItemCustom = new SubItemCustom();
                mySubItemCustom.theId = reader.GetValue<string>(0);
                // This field receives the SubItem's ParentId, so it equals SubItemId rather than
                // the theitemid argument.
                mySubItemCustom.theItemId = reader.GetValue<string>(1);
                mySubItemCustom.height = reader.GetDouble(2);
                mySubItemCustom.weight = reader.GetDouble(3);
                mySubItemCustom.raf = reader.GetValue<string>(4);
                mySubItemCustom.max1 = reader.GetInt32(5);
                mySubItemCustom.min1 = reader.GetInt32(6);
                mySubItemCustom.min2 = reader.GetInt32(7);
                MySubItemCustomList.Add(mySubItemCustom);
            }
            reader.Close();
            return MySubItemCustomList;
        }
    }
}
