/*
 * Reads and writes rows of the privileges table, each holding a privilege id, a category id, a
 * description and a value. It works through a MySqlCommand that defaults to the shared
 * MySQLClass.cmd1. Every method replaces that command's CommandText and parameters before running
 * it, so calls on one command must run one after another. Each reader is closed before its method
 * returns, which frees the connection for the next call. The list methods return one object per
 * row of a category, retreivePrivilege returns one object or null, fillPrivilegesTable loads
 * id-to-value pairs into Global.HelperVars.PrivilegesTable, and insert and delete write single
 * rows.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Classes.Database;
using System.Data;
using MySqlX.XDevAPI;

namespace GARDETIA.Classes
{
    public class Privileges
    {
        /// <summary>
        /// The privilege value of a place no privilege row is joined to.
        /// </summary>
        public const int Priv_NoActionRequired = -1;
        public string PrivilegeId { get; set; }
        public Int64 theCategoryId { get; set; }
        public string PrivilegeDesc { get; set; }
        /// <summary>
        /// FixPrivilegeCat in PrivilegesCategories seeds this value with "T" for category 1 and "F"
        /// for every other category.
        /// </summary>
        public string PrivilegeVal { get; set; }

        public Privileges()
        {
            // Starts the three string properties as empty strings rather than null; theCategoryId
            // stays 0.
            PrivilegeId = PrivilegeDesc = PrivilegeVal = "";
        }

        public Privileges(string PrivilegeId, Int64 theCategoryId, string PrivilegeDesc, string PrivilegeVal)
        {
            this.PrivilegeId = PrivilegeId;
            this.theCategoryId = theCategoryId;
            this.PrivilegeDesc = PrivilegeDesc;
            this.PrivilegeVal = PrivilegeVal;
        }
        
        /// <summary>
        /// Async form of AllPrivileges: only the command execution is awaited, and the rows are
        /// then read synchronously. Passing a command other than the shared one lets a caller run
        /// the query on its own connection.
        /// </summary>
        public async static Task<List<Privileges>> AllPrivilegesAsync(string CategoryId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Classes.Database.MySQLClass.cmd1;
            List<Privileges> priv = new List<Privileges>();
            // Rows come back sorted by PrivilegeId; since they all share one category, the second
            // sort key has no effect.
            cmd1.CommandText = "SELECT * FROM privileges " + "WHERE theCategoryId = ?theCategoryId " + "ORDER BY PrivilegeId,theCategoryId;";
            // Clearing first drops parameters left by whatever used this command last, so only
            // ?theCategoryId is bound.
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theCategoryId", CategoryId));
            var reader = await cmd1.ExecuteReaderAsync();
            while (reader.Read())
            {
                Privileges p = new Privileges();
                // The as cast turns a database NULL (DBNull) into a null string instead of
                // throwing.
                p.PrivilegeId = reader["PrivilegeId"] as string;
                p.theCategoryId = reader.GetInt64(reader.GetOrdinal("theCategoryId"));
                p.PrivilegeDesc = reader["PrivilegeDesc"] as string;
                p.PrivilegeVal = reader["PrivilegeVal"] as string;
                priv.Add(p);
            }
            // Closing the reader frees the connection; while a reader is open, the shared cmd1
            // cannot run another query on it.
            reader.Close();
            return priv;
        }

        public static List<Privileges> AllPrivileges(string CategoryId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Classes.Database.MySQLClass.cmd1;
            List<Privileges> priv = new List<Privileges>();
            cmd1.CommandText = "SELECT * FROM privileges " + "WHERE theCategoryId = ?theCategoryId " + "ORDER BY PrivilegeId,theCategoryId;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?theCategoryId", CategoryId));
            MySqlDataReader reader = cmd1.ExecuteReader();
            while (reader.Read())
            {
                Privileges p = new Privileges();
                p.PrivilegeId = reader["PrivilegeId"] as string;
                p.theCategoryId = reader.GetInt64(reader.GetOrdinal("theCategoryId"));

                p.PrivilegeDesc = reader["PrivilegeDesc"] as string;
                p.PrivilegeVal = reader["PrivilegeVal"] as string;
                priv.Add(p);
            }
            reader.Close();
            return priv;
        }

        /// <summary>
        /// Removes the row matching this object's PrivilegeId and theCategoryId and returns true,
        /// while any exception is caught and reported as false. A null PrivilegeId is bound as an
        /// empty string. The affected-row count is not checked, so true does not mean that a row
        /// existed.
        /// </summary>
        public bool delete()
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "Delete From privileges where PrivilegeId = ?PrivilegeId"
                         +" and theCategoryId = '" + theCategoryId + "' " + ";";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?PrivilegeId", PrivilegeId ?? ""));
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();

                return true;

            }
            catch
            {
            }


            return false;
        }

        /// <summary>
        /// Returns the first row matching both keys, or null when none matches. The category id
        /// arrives as a string and is bound as one, leaving MySQL to compare it with the stored
        /// number.
        /// </summary>
        public static Privileges retreivePrivilege(string PrivilegeId, string theCategoryId)
        {

            Privileges m = null;
            Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM privileges WHERE PrivilegeId = ?PrivilegeId" + " AND theCategoryId = ?theCategoryId LIMIT 1;";
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?PrivilegeId", PrivilegeId));
            Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theCategoryId", theCategoryId));
            Console.WriteLine("2." + Classes.Database.MySQLClass.cmd1.CommandText);
            MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                m = new Privileges();
                m.PrivilegeId = reader["PrivilegeId"] as string;
                m.theCategoryId = reader.GetInt64(reader.GetOrdinal("theCategoryId"));
                m.PrivilegeDesc = reader["PrivilegeDesc"] as string;
                m.PrivilegeVal = reader["PrivilegeVal"] as string;

            }
            reader.Close();

            return m;
        }

        /// <summary>
        /// Rebuilds Global.HelperVars.PrivilegesTable for one category: the old entries are
        /// cleared, then one PrivilegeId to PrivilegeVal entry is added per row. Only those two
        /// columns are selected, which keeps this lighter than AllPrivileges when only the values
        /// are needed.
        /// </summary>
        public static void fillPrivilegesTable(Int64 theCategoryId)
        {
            if (Global.HelperVars.PrivilegesTable.Count != 0)
                Global.HelperVars.PrivilegesTable.Clear();

            Classes.Database.MySQLClass.cmd1.CommandText = 
                "SELECT PrivilegeId,PrivilegeVal" +
                " FROM privileges " +
                "WHERE theCategoryId = ?theCategoryId;";
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theCategoryId", theCategoryId));
            Console.WriteLine("1." + Classes.Database.MySQLClass.cmd1.CommandText +" - "+ theCategoryId);
            MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                Global.HelperVars.PrivilegesTable.Add(reader["PrivilegeId"] as string
                                                    , reader["PrivilegeVal"] as string);

            }
            reader.Close();
        }

        /// <summary>
        /// Writes this object with REPLACE: where a row with the same primary or unique key already
        /// exists, MySQL deletes it and inserts this one; otherwise it inserts a new row. Each
        /// parameter is typed explicitly, and theCategoryId is sent as Int64. Exceptions are caught
        /// here, and nothing is returned to the caller.
        /// </summary>
        public void insert()
        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "Replace " +
                    "INTO privileges" +
                    "(PrivilegeId, theCategoryId," +
                    "PrivilegeVal, PrivilegeDesc)" +
                    " VALUES (?PrivilegeId, ?theCategoryId," +
                    "?PrivilegeVal, ?PrivilegeDesc);";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(
                    new MySqlParameter("?PrivilegeId",
                    MySqlDbType.VarChar)).Value = PrivilegeId;
                Classes.Database.MySQLClass.cmd1.Parameters.Add(
                    new MySqlParameter("?theCategoryId",
                    MySqlDbType.Int64)).Value = theCategoryId;
                Classes.Database.MySQLClass.cmd1.Parameters.Add(
                    new MySqlParameter("?PrivilegeVal",
                    MySqlDbType.VarChar)).Value = PrivilegeVal;
                Classes.Database.MySQLClass.cmd1.Parameters.Add(
                    new MySqlParameter("?PrivilegeDesc",
                    MySqlDbType.VarChar)).Value = PrivilegeDesc;

                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
               

            }
            catch (Exception ex)
            {

            }

        }
    }
}
