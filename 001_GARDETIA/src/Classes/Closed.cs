/*
 * Keeps a closed flag for each pair of MyId and MyType in the closed table, whose schema StrQuery
 * creates with that pair as primary key. insert adds a new pair and Replace writes it whether or
 * not it exists. update and delete find the row by the pair, and IsClosed reads the flag, treating
 * a missing row or any error as not closed. All of them run on the shared MySQLClass.cmd1.
 */
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public class Closed
    {
        public long   MyId    { get; set; }
        public string MyType { get; set; }
        public bool   isClosed { get; set; }

        #region Database Operations
        #region Insertion
        /// <summary>
        /// This methods used to insert in Closed table
        /// </summary>
        public bool insert()
        {
            try
            {
                // VALUES follows the column order of StrQuery; a bool concatenates as True or
                // False, which MySQL reads as its boolean literals, so isClosed true yields
                // ...,True);. A pair already present raises a duplicate-key MySqlException, which
                // returns false.
                MySQLClass.cmd1.CommandText = "INSERT INTO closed VALUES ('" + MyId + "',?MyType," + isClosed + ");";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?MyType", MyType ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        ///  This methods used to insert in Closed table
        /// </summary>
        /// <returns></returns>
        public bool Replace()
        {
            try
            {
                // REPLACE removes any row with the same MyId and MyType before inserting, so this
                // succeeds whether or not the pair exists.
                MySQLClass.cmd1.CommandText = "Replace INTO closed VALUES ('" + MyId + "',?MyType," + isClosed + ");";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?MyType", MyType ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        #endregion

        #region Updating
        /// <summary>
        /// This methods used to update in Closed table
        /// </summary>
        public bool update()
        {
            try
            {
                // MyId and MyType are set to the same values they are matched on, so only isClosed
                // actually changes; true is returned even if no row matched.
                MySQLClass.cmd1.CommandText = " UPDATE closed  SET MyType = ?MyType, " +
                    "MyId = '" + MyId + "', " +
                 "isClosed = " + isClosed + "  WHERE MyId = '" + MyId + "' AND MyType = ?MyType; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?MyType", MyType ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        #endregion

        #region Deleting
        /// <summary>
        /// This methods used to delete from Closed table
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                "Delete from closed WHERE MyId = '" + MyId + "' AND MyType = ?MyType;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?MyType", MyType ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        #endregion
        #endregion

        /// <summary>
        /// The composite key gives one MyId a separate flag for each MyType of up to 30 characters.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Closed (MyId BIGINT,MyType VARCHAR(30)," +
            "isClosed BOOL,PRIMARY KEY(MyId,MyType)) " +
            "ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        #region MethodsGet

        public static bool IsClosed(string MyType, string MyId)
        {
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText =
               "SELECT isclosed FROM closed WHERE MyId = ?MyId AND MyType = ?MyType LIMIT 1;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?MyId", MyId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?MyType", MyType ?? "");
                Reader = MySQLClass.cmd1.ExecuteReader();
                // Read returns false when no row matches, so a missing pair counts as not closed;
                // the finally block still closes the reader after this return.
                return Reader.Read() && Reader.GetBoolean(0);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
        }

        #endregion
    }
}
