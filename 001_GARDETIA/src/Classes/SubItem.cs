/*
 * Stores a tree of sub-items in the MySQL table SubItem, where each row points to its parent
 * through ParentId and its Id is the parent's Id followed by a fixed-width numeric suffix whose
 * width comes from the parent's ChRange. Every method uses the single static command
 * MySQLClass.cmd1, or an optional caller-supplied command in some retrieve methods. Each call
 * replaces that command's CommandText and parameters and closes its reader before returning, so
 * calls must not overlap on that command. FillValues turns a row into an object by column
 * position. getNextIdOf chooses the next free child Id, and insert calls it when Id is blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using System.Data;

namespace GARDETIA.Classes
{
	public class SubItem
    {
        public string Id { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// Number of digits that children of this row add to its Id when getNextIdOf builds their
        /// Ids; the constructors set 4.
        /// </summary>
        public int ChRange { get; set; }
        /// <summary>
        /// AllSubItemParent returns the rows where this value is not 1.
        /// </summary>
        public int SType { get; set; }
        public double height { get; set; }
        public double weight { get; set; }
        public double area { get; set; }
        public string NumRapta { get; set; }
        public int OpenClose { get; set; }
        public int Thin { get; set; }
        public string Note { get; set; }
        public string ParentId { get; set; }

        /// <summary>
        /// The column order here must match the positional reads in FillValues, because the SELECT
        /// * queries are mapped by ordinal.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS SubItem (" +
            "Id VARCHAR(30)," +
            "Barcode TEXT," +
            "ChRange INT," +
            "SType INT," +
            "height DOUBLE," +
            "weight DOUBLE," +
            "area DOUBLE," +
            "NumRapta VARCHAR(50)," +
            "OpenClose INT," +
            "Thin INT," +
            "Note TEXT," +
            "ParentId VARCHAR(30)," +
            "PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        /// <summary>
        /// Defaults are ChRange 4, SType 1, both flags 0 and empty strings rather than null; the
        /// three doubles stay 0.
        /// </summary>
        public SubItem()
        {
            Id = "";
            ChRange = 4;
            Note = ParentId = NumRapta = Barcode = "";
            SType = 1;
            Thin = OpenClose = 0;
        }
        /// <summary>
        /// Sets the same defaults except SType, which stays 0. It then queries the database through
        /// getNextIdOf to assign the next free child Id under parentid, so a usable connection is
        /// needed at construction.
        /// </summary>
        public SubItem(string parentid)
        {
            Id = "";
            ChRange = 4;
            Note = ParentId = NumRapta = Barcode = "";
            Thin = OpenClose = 0;
            // Assigned after the chained reset above, which would otherwise overwrite it with an
            // empty string.
            ParentId = parentid;
            this.Id = getNextIdOf(parentid);

        }
        /// <summary>
        /// Writes this object as a new row and returns true, or false when MySQL raises an error
        /// such as a duplicate Id; exceptions of other types are not caught here.
        /// </summary>
        public bool insert()
        {
            try
            {
                // The Id is generated before CommandText is set because getNextIdOf runs its own
                // queries on the same cmd1 and would overwrite the text and parameters.
                if (string.IsNullOrWhiteSpace(Id))
                {
                    Id = getNextIdOf(ParentId);
                }

                MySQLClass.cmd1.CommandText = "INSERT INTO SubItem (Id,Barcode,"+
                    "ChRange,"+
                    "SType,"+
                    "height,"+
                    "weight,"+
                    "area,"+
                    "NumRapta,"+
                    "OpenClose,"+
                    "Thin,"+
                    "Note,"+
                    "ParentId)"+
                    " VALUES "+
                    "(@Id," +
                    "@Barcode," +
                    "@ChRange," +
                    "@SType," +
                    "@height," +
                    "@weight," +
                    "@area," +
                    "@NumRapta," +
                    "@OpenClose," +
                    "@Thin," +
                    "@Note," +
                    "@ParentId);";
                // Clearing drops parameters left behind by the previous use of the shared command.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode);
                MySQLClass.cmd1.Parameters.AddWithValue("@ChRange", ChRange);
                MySQLClass.cmd1.Parameters.AddWithValue("@SType", SType);
                MySQLClass.cmd1.Parameters.AddWithValue("@height", height);
                MySQLClass.cmd1.Parameters.AddWithValue("@weight", weight);
                MySQLClass.cmd1.Parameters.AddWithValue("@area", area);
                MySQLClass.cmd1.Parameters.AddWithValue("@NumRapta", NumRapta);
                MySQLClass.cmd1.Parameters.AddWithValue("@OpenClose", OpenClose);
                MySQLClass.cmd1.Parameters.AddWithValue("@Thin", Thin);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                MySQLClass.cmd1.Parameters.AddWithValue("@ParentId", ParentId);

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex) { }
            return false;
        }
        /// <summary>
        /// Overwrites every column of the row whose Id matches, including ParentId, so a row can be
        /// moved under another parent while keeping its Id; when no row matches, the method still
        /// returns true.
        /// </summary>
        public bool update()
        {
            try
            {
               MySQLClass.cmd1.CommandText =
                        " UPDATE SubItem SET "+
                        "  Barcode = @Barcode, " +
                        " ChRange = @ChRange, " +
                        " SType = @SType, " +
                        " height = @height, " +
                        " weight = @weight, " +
                        " area = @area, " +
                        " NumRapta = @NumRapta, " +
                        " OpenClose = @OpenClose, " +
                        " Thin = @Thin, " +
                        " Note = @Note, " +
                        " ParentId = @ParentId " +
                        " WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Barcode", Barcode);
                MySQLClass.cmd1.Parameters.AddWithValue("@ChRange", ChRange);
                MySQLClass.cmd1.Parameters.AddWithValue("@SType", SType);
                MySQLClass.cmd1.Parameters.AddWithValue("@height", height);
                MySQLClass.cmd1.Parameters.AddWithValue("@weight", weight);
                MySQLClass.cmd1.Parameters.AddWithValue("@area", area);
                MySQLClass.cmd1.Parameters.AddWithValue("@NumRapta", NumRapta);
                MySQLClass.cmd1.Parameters.AddWithValue("@OpenClose", OpenClose);
                MySQLClass.cmd1.Parameters.AddWithValue("@Thin", Thin);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                MySQLClass.cmd1.Parameters.AddWithValue("@ParentId", ParentId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                
                return true;
            }
            catch (MySqlException ex) { }
            return false;
        }
        /// <summary>
        /// Removes only the row with this Id; rows that name it as ParentId are left as they are.
        /// Any exception gives false.
        /// </summary>
        public static bool delete(string id)
        {
            try
            {
               MySQLClass.cmd1.CommandText =
                        " DELETE FROM SubItem " +
                        " WHERE id = @id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns the weight of the row with this Id, or 0 when no row matches; if cmd1 is
        /// omitted, the shared command is used.
        /// </summary>
        public static double retreiveWeight(string ID, MySqlCommand cmd1 = null)
        {
            if(cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            double x = 0;
            cmd1.CommandText = "SELECT " +
                                "weight " +
                                "FROM SubItem WHERE Id = @Id LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@Id", ID);
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                x = reader.GetDouble(0);
               
            }
            // The reader is closed before returning so the connection behind the command can run
            // the next query.
            reader.Close();
            return x;
        }
        /// <summary>
        /// Returns the full row with this Id, or null when none exists.
        /// </summary>
        public static SubItem retreiveSubItem(string Id, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }

            SubItem mySubItem = null;
            cmd1.CommandText = "SELECT " +
                                "* " +
                               "FROM SubItem WHERE Id = @Id;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@Id", Id);
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                mySubItem = FillValues(reader);
            }
            reader.Close();
            return mySubItem;
        }
        /// <summary>
        /// Matches Barcode as a substring through LIKE with % on both sides and returns only the
        /// first row read. With no ORDER BY, several matches give an unspecified one, and an empty
        /// Barcode matches every non-null value.
        /// </summary>
        public static SubItem retreiveSubItemByBarcode(string Barcode, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }

            SubItem mySubItem = null;
            cmd1.CommandText = "SELECT " +
                                "* " +
                               "FROM SubItem WHERE Barcode like CONCAT('%', @Barcode, '%');";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@Barcode", Barcode);
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                mySubItem = FillValues(reader);
            }
            reader.Close();
            return mySubItem;
        }

        /// <summary>
        /// All rows, ordered by ParentId and then Id in the text order of these VARCHAR columns.
        /// </summary>
        public static List<SubItem> AllSubItem()
        {
            List<SubItem> MySubItemList = new List<SubItem>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM SubItem ORDER BY ParentId ASC, Id ASC;";

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                SubItem mySubItem = FillValues(reader);
                MySubItemList.Add(mySubItem);
            }
            reader.Close();
            return MySubItemList;
        }
        /// <summary>
        /// Children of one parent in Id order; a null or blank parentid returns an empty list
        /// without touching the database.
        /// </summary>
        public static List<SubItem> AllSubItem(string parentid)
        {
            List<SubItem> MySubItemList = new List<SubItem>();
            if (string.IsNullOrWhiteSpace(parentid))
            {
                return MySubItemList;
            }
            MySQLClass.cmd1.CommandText = "SELECT * FROM SubItem where parentid = @parentid ORDER BY Id ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@parentid", parentid);

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {

                SubItem mySubItem = FillValues(reader);
                MySubItemList.Add(mySubItem);
            }
            reader.Close();
            return MySubItemList;
        }

        /// <summary>
        /// Returns every row whose SType is not 1; MySQL compares the quoted literal with the INT
        /// column numerically.
        /// </summary>
        public static List<SubItem> AllSubItemParent()
        {
            List<SubItem> MySubItemList = new List<SubItem>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM SubItem where SType != '1' ORDER BY Id ASC;";

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                SubItem mySubItem = FillValues(reader);
                MySubItemList.Add(mySubItem);
            }
            reader.Close();
            return MySubItemList;
        }

        /// <summary>
        /// Reads the current row by position, so it depends on SELECT * returning the columns in
        /// CREATE TABLE order; i++ runs from 0 to 11 across the twelve columns.
        /// </summary>
        private static SubItem FillValues(MySqlDataReader reader)
        {
            int i = 0;
            return new SubItem
            {
                Id = reader.GetValue<string>(i++),
                Barcode = reader.GetValue<string>(i++),
                ChRange = reader.GetInt32(i++),
                SType = reader.GetInt32(i++),
                height = reader.GetDouble(i++),
                weight = reader.GetDouble(i++),
                area = reader.GetDouble(i++),
                NumRapta = reader.GetValue<string>(i++),
                OpenClose = reader.GetInt32(i++),
                Thin = reader.GetInt32(i++),
                Note = reader.GetValue<string>(i++),
                ParentId = reader.GetValue<string>(i++)
            };

        }
        /// <summary>
        /// Builds a DataTable with one row per distinct refitemid, joining items for its id and
        /// name; the two aliases become the DataTable's column names.
        /// </summary>
        public static DataTable GetDataTable()
        {
            MySQLClass.cmd1.CommandText =
                " SELECT it.itemid AS 'رقم الصنف',it.itemstring AS 'اسم الصنف' " +
                " FROM SubItem AS sit " +
                " JOIN items AS it ON it.itemid = sit.refitemid " +
                " Group by refitemid;";
            MySqlDataAdapter theadapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable thetabel = new DataTable();
            theadapter.Fill(thetabel);
            return thetabel;
        }
        /// <summary>
        /// Returns the lowest free child Id under parentID. Child numbers start at parentID
        /// followed by ChRange-1 zeros and a 1. A gap in the existing run of children is reused,
        /// and only when the run has no gap does the method fall back to the largest child plus
        /// one. The result is left-padded with zeros to the width of strmax, so leading zeros in
        /// the parent Id survive the conversion to long.
        /// </summary>
        public static string getNextIdOf(string parentID)
        {
            string zeroFormat = "00000000000000000000000000000000000000000000000000000000000000000000000";
            long max = 0;
            string strmax = "";
            try
            {
                // Children of "0" use a width of 4. Otherwise the width is parsed from what
                // Functions.GetVal returns for the parent; any failure is swallowed and leaves max
                // at 0.
                int ChRange = 4;
                if (parentID !="0")
                {
                    ChRange = int.Parse(Functions.GetVal("Chrange", "subitem", "id", parentID, null));
                }
                // Example: parentID "12" with width 4 gives strmax "120001" and max 120001, the
                // first child slot.
                strmax = parentID + zeroFormat.Substring(0, ChRange-1) + "1";
                
                max = long.Parse(strmax);
            }
            catch { }

            MySQLClass.cmd1.CommandText = "SELECT " +
                                    " id " +
                                    " FROM subitem " +
                                    "where parentid = @parentID " +
                                    "ORDER BY id ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@parentID", parentID);
            MySqlDataReader reader = null;
            bool check = false;
            try
            {
                long MaxNow = 0;
                reader = MySQLClass.cmd1.ExecuteReader();
                // Reads the first child in text order; with no children MaxNow stays 0.
                if (reader.Read())
                {
                    MaxNow = reader.GetInt64(0); ;
                }
                // If the first slot is taken, the remaining ids are scanned for the first step
                // greater than 1. For children 120001, 120002 and 120004, the scan stops at 120004
                // and yields 120003. If the scan ends with no gap, check stays false and the
                // fallback query runs.
                if (max == MaxNow)
                {
                    while (reader.Read())
                    {
                        if ((reader.GetInt64(0) - MaxNow) > 1)
                        {
                            check = true;
                            MaxNow++;
                            break;
                        }
                        else
                        {
                            MaxNow = reader.GetInt64(0);
                            strmax = reader.GetValue<string>(0);
                        }
                    }
                }
                else
                {
                    // The first slot is free because there are no children or the smallest child
                    // lies above it. In that case the slot itself is returned, so with no children
                    // under "12" the result is "120001".
                    check = true;
                    MaxNow = max;
                }
                if (check) // here in the hole from counter down
                {
                    // Pads the number with zeros to the length of strmax, which holds either the
                    // first-slot Id or the last contiguous child Id read.
                    strmax  = zeroFormat.Substring(0, strmax.Length - MaxNow.ToString().Length ) + MaxNow.ToString();
                    return strmax;
                }
                
                

            }
            catch
            {
                
            }
            finally
            {
                // The reader has to be closed here because the fallback below reuses the same
                // command.
                if (reader != null) reader.Close();
            }

            // Fallback: one more than the largest child Id, or, when there are no children, the
            // parent Id followed by ChRange zeros plus one. For children 120001 and 120002 the
            // result is 120003.
            MySQLClass.cmd1.CommandText = "SELECT 1 + IFNULL(" +
                                "MAX( id ) ," +
                                "CONCAT(@parentID,(SELECT Repeat('0',ChRange) FROM subitem WHERE id = @parentID LIMIT 1))" +
                                ") " +
                                "FROM subitem " +
                                "WHERE Parentid =  @parentID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@parentID", parentID);

             string ret =  Convert.ToString(MySQLClass.cmd1.ExecuteScalar());
            
                // The sum comes back without leading zeros, so it is padded to strmax's width the
                // same way as above.
                strmax = zeroFormat.Substring(0, strmax.Length - ret.Length )+ ret;
            
            return strmax;
        }
    }
}
