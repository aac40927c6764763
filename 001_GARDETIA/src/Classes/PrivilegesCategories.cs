/*
 * Manages privilege categories stored in privilegescategories, each a numeric CategoryID with a
 * CategoryString label, using the shared MySQLClass.cmd1 command or one passed in. Instance
 * methods insert, update and load a single category, and insert writes the server-assigned id back
 * into CategoryID. Static methods list all categories, serialize them into one delimited string,
 * check whether one exists and run a table repair. FixPrivilegeCat ties this table to privileges
 * by inserting, for every category, any missing privilege rows parsed from the system options
 * string. Because each method overwrites the shared command's text, calls have to run one after
 * another.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Classes.Database;


namespace GARDETIA.Classes
{
    public class PrivilegesCategories
    {
        public Int64 CategoryID { get; set; }
        public string CategoryString { get; set; }


        /// <summary>
        /// Inserts CategoryString as a new row and stores the generated id in CategoryID. NULL is
        /// passed for the id column so the server assigns it. SELECT LAST_INSERT_ID() is appended
        /// to the same batch because the INSERT yields no result set, so ExecuteScalar, which
        /// returns the first column of the first result set, reads that id. On a MySqlException the
        /// method returns false and leaves CategoryID unchanged.
        /// </summary>
        public bool insert()

        {
            try
            {



                Classes.Database.MySQLClass.cmd1.CommandText = "INSERT INTO privilegescategories " +
                                      "(CategoryID,CategoryString " +

                                      ")" + " VALUES (null,?CategoryString" +
                                          ");";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?CategoryString", CategoryString ?? ""));



                Classes.Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                long lastId = Convert.ToInt64(Classes.Database.MySQLClass.cmd1.ExecuteScalar());
                this.CategoryID = lastId;



                return true;

            }
            catch (MySqlException)
            {
            }

            return false;
        }

        /// <summary>
        /// Renames the category whose id is this object's CategoryID. Returns true whenever the
        /// statement runs, including when no row has that id.
        /// </summary>
        public bool update()
        {
            try
            {

                Classes.Database.MySQLClass.cmd1.CommandText =
                "UPDATE privilegescategories SET CategoryString = ?CategoryString " +


                     " WHERE CategoryID = " + CategoryID + ";";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?CategoryString", CategoryString ?? ""));

                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();


                return true;


            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes the category with the given id rather than this object's CategoryID. Only
        /// CommandText is set here, and any exception yields false.
        /// </summary>
        public bool delete(Int64 id)
        {
            try
            {
            
                Classes.Database.MySQLClass.cmd1.CommandText = "DELETE FROM privilegescategories " +

                     " WHERE CategoryID = " + id + ";";
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Loads every category in whatever order the server returns, since there is no ORDER BY.
        /// This is the async counterpart of retrieveCatList and awaits only the execution.
        /// </summary>
        public static async Task<List<PrivilegesCategories>> AllPrivCatListAsync(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Classes.Database.MySQLClass.cmd1;
            List<PrivilegesCategories> catList = new List<PrivilegesCategories>();
            cmd1.CommandText = "SELECT * FROM " +
            " privilegescategories " +
                 ";";
            var reader = await cmd1.ExecuteReaderAsync();
            while (reader.Read())
            {
                PrivilegesCategories p = new PrivilegesCategories();
                p.CategoryID = reader.GetInt64(reader.GetOrdinal("CategoryID"));
                p.CategoryString = reader.GetValue<string>(reader.GetOrdinal("CategoryString"));
                catList.Add(p);
            }

            reader.Close();
            return catList;
        }
        /// <summary>
        /// Synchronous form of AllPrivCatListAsync; FixPrivilegeCat uses it to enumerate the
        /// categories.
        /// </summary>
        public static List<PrivilegesCategories> retrieveCatList(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Classes.Database.MySQLClass.cmd1;
            List<PrivilegesCategories> Plist = new List<PrivilegesCategories>();
            cmd1.CommandText = "SELECT * FROM " +
            " privilegescategories " +
                 ";";
            MySqlDataReader reader = cmd1.ExecuteReader();
            while (reader.Read())
            {
                PrivilegesCategories p = new PrivilegesCategories();
                p.CategoryID = reader.GetInt64(reader.GetOrdinal("CategoryID"));
                p.CategoryString = reader.GetValue<string>(reader.GetOrdinal("CategoryString"));
                Plist.Add(p);
            }
            reader.Close();
            return Plist;
        }

        /// <summary>
        /// Returns only the labels, one per category row; through the as cast, a NULL label becomes
        /// a null entry.
        /// </summary>
        public static List<string> AllCatString()
        {
            List<string> Plist = new List<string>();
            Classes.Database.MySQLClass.cmd1.CommandText = "Select CategoryString FROM " +
             " privilegescategories";

            MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                Plist.Add(reader["CategoryString"] as string);
            }
            reader.Close();
            return Plist;
        }

        /// <summary>
        /// Serializes all categories, ordered by CategoryID, into one string in which each row
        /// contributes its first two columns joined by SEPD2 and followed by SEPR2. Uses the passed
        /// command or, when that is null, the shared cmd1.
        /// </summary>
        public static string AndroidData(MySqlCommand cmd1)
        {
            MySqlDataReader reader = null;
            String retVal = "";
            try
            {
                string cmdText = "SELECT * FROM privilegescategories " +
            "ORDER BY CategoryID;";
                if (cmd1 == null)
                {
                    Classes.Database.MySQLClass.cmd1.CommandText = cmdText;
                    reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = cmdText;
                    reader = cmd1.ExecuteReader();
                }


                while (reader.Read())     // until the end of all records
                {
                    // Columns are read by position, so this depends on CategoryID and
                    // CategoryString being the first two columns. For two rows (1, A) and (2, B),
                    // the loop builds 1 SEPD2 A SEPR2 2 SEPD2 B SEPR2.
                    retVal +=
                        reader.GetValue<string>(0) + Global.HelperVars.SEPD2 +
                        reader.GetValue<string>(1) + Global.HelperVars.SEPR2;
                }
                // Drops the final character, which is the trailing separator when SEPR2 is one
                // character long. An empty table yields a single space instead of an empty string.
                // If an exception is thrown during reading, whatever was built so far is returned
                // without this trim.
                if (!retVal.Equals(""))
                    retVal = retVal.Substring(0, retVal.Length - 1);
                else
                    retVal = " ";
            }
            catch
            {
            }
            finally
            {
                if (reader != null) reader.Close();
            }
            return retVal;
        }

        /// <summary>
        /// Fills this object from the category with the given id and returns true, or returns false
        /// when no row matches or reading fails. Columns are read by position, id first and label
        /// second. ExecuteReader runs before the try, so an error from the query itself reaches the
        /// caller; after that point, the finally closes the reader on every path.
        /// </summary>
        public bool retrieve(Int64 id)
        {
            Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM " +
                        " privilegescategories " +
                             "WHERE CategoryID = " + id + " LIMIT 1;";


            MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (reader.Read())
                {
                    int i = 0;
                    this.CategoryID = reader.GetInt64(i++);
                    this.CategoryString = reader.GetValue<string>(i++);

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {

                return false;
            }
            finally
            {
                reader.Close();
            }
        }
        
        /// <summary>
        /// Asks the server with SELECT EXISTS, which yields one row holding 1 or 0, and returns
        /// true only for 1. The id comes in as a string, with null bound as an empty string, and a
        /// MySqlException gives false.
        /// </summary>
        public static bool CheckExist(string CategoryID)
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText =
        "SELECT EXISTS(SELECT 1 FROM privilegescategories WHERE CategoryID = ?CategoryID)";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?CategoryID", CategoryID ?? ""));
                MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();
                    int exists = reader.GetInt32(0);
                    reader.Close();
                    if (exists == 1) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
            }

            catch (MySqlException)
            {
            }

            return false;

        }

        /// <summary>
        /// Runs REPAIR TABLE on privilegescategories, and any error is ignored.
        /// </summary>
        public static void Repair()
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText =
           "REPAIR TABLE privilegescategories;";
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }

        }

        /// <summary>
        /// Makes sure every category has a row for each privilege listed in
        /// SystemOptions.GetPrivilegesStr(). That string is split on ';' into entries, and each
        /// entry is parsed into four comma-separated fields, of which the first and fourth become
        /// PrivilegeId and PrivilegeDesc. One INSERT IGNORE per privilege and category is then
        /// batched into a single command, so rows that would duplicate an existing key are skipped
        /// and existing values are kept.
        /// </summary>
        public static void FixPrivilegeCat()
        {
            
            try
            { //fix the privillege Issue
                // X1 to X4 are placeholders filled by string replacement. X1 and X4 sit unquoted,
                // so the entry text must already carry them as SQL literals, while X2 and X3 are
                // wrapped in quotes here.
                string sql = "Insert IGNORE INTO privileges "
                                + " SET "
                                + " PrivilegeId = X1, "
                                + " theCategoryId = 'X2', "
                                + " PrivilegeVal = 'X3', "
                                + " PrivilegeDesc = X4; ";
                // Identical entries collapse into one under Distinct.
                IEnumerable<string> res = Enumerable.Distinct(SystemOptions.GetPrivilegesStr()
                    .Split(';'));
                string sql1 = "";
                foreach (string s in res)
                {
                    try
                    {
                        // Takes the text after the first '(' and removes ')': an entry p(a,b,c,d)
                        // gives a,b,c,d and so four fields. An entry with no '(' throws on index 1
                        // and is skipped by the catch. One whose fields contain extra commas gives
                        // more than four parts and is skipped by the length check.
                        string[] ss = s.Split('(')[1].Replace(")", "").Split(',');
                        if (ss.Length != 4)
                            continue;
                        // Only the id and description are filled now, while X2 and X3 remain for
                        // the per-category pass. The second and third fields are not used.
                        sql1 += sql.Replace("X1", ss[0]).Replace("X4", ss[3]) + Environment.NewLine;
                    }
                    catch 
                    { }

                }
               // retrieveCatList overwrites cmd1's CommandText, so the batch is assembled
               // afterwards, starting from an empty string.
               var categories= PrivilegesCategories.retrieveCatList();
                Classes.Database.MySQLClass.cmd1.CommandText = "";
                foreach (PrivilegesCategories p in categories)
                {
                    // Each category gets its own copy of all statements: category 1 receives
                    // PrivilegeVal 'T' and every other category 'F'.
                    Classes.Database.MySQLClass.cmd1.CommandText += sql1.Replace("X2", p.CategoryID + "")
                        .Replace("X3", (p.CategoryID == 1 ? "T" : "F"));
                }

                // With no categories or no parsed entries, the text stays empty and nothing is
                // executed; otherwise the whole batch runs in one ExecuteNonQuery.
                if (Classes.Database.MySQLClass.cmd1.CommandText != "")
                {
                    Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                }
            }
            catch { }

        }
    }
}
