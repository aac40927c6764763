/*
 * Saves per-user logging settings in the logoptions table: a list of option strings and a list of
 * monitored user ids, each stored as one text value joined by HelperVars.SEP. Insert and Update
 * write the object, retrieveLogOption splits the stored text back into lists, and static helpers
 * clear the table, copy one user's settings to another, and list or drop log tables in the
 * GARDETIAlog schema. Everything runs on MySQLClass.CmdLog rather than cmd1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    class LogOptions
    {
        public int UserId { get; set; }
        public List<string> Options { get; set; }
        public List<int> UserMonitor { get; set; }


        public LogOptions()
        {
            UserId = 0;
            Options = new List<string>();
            UserMonitor = new List<int>();
        }

        public bool Insert()
        {
            // Values come without a column list, so they follow the table's column order userid,
            // options, usermonitor; Options ["a","b"] is stored as a, then SEP, then b.
            MySQLClass.CmdLog.CommandText = "Insert Into `logoptions`  Values ('" + UserId.ToString() + "',?options,?usermonitor );";
            MySQLClass.CmdLog.Parameters.Clear();
            MySQLClass.CmdLog.Parameters.Add(new MySqlParameter("?options", string.Join(HelperVars.SEP.ToString(), Options.Select(x => x.ToString()).ToArray())));
            MySQLClass.CmdLog.Parameters.Add(new MySqlParameter("?usermonitor", string.Join(HelperVars.SEP.ToString(), UserMonitor.Select(x => x.ToString()).ToArray())));
            try
            {
                MySQLClass.CmdLog.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool Update()
        {

            // Matched by userid; a user with no row is not created here and true is still
            // returned.
            MySQLClass.CmdLog.CommandText = "Update `logoptions` set  `options` = ?options, `usermonitor` = ?usermonitor"
                    + "  where userid = '" + UserId.ToString() + "' ;";
            MySQLClass.CmdLog.Parameters.Clear();
            MySQLClass.CmdLog.Parameters.Add(new MySqlParameter("?options", string.Join(HelperVars.SEP.ToString(), Options.Select(x => x.ToString()).ToArray())));
            MySQLClass.CmdLog.Parameters.Add(new MySqlParameter("?usermonitor", string.Join(HelperVars.SEP.ToString(), UserMonitor.Select(x => x.ToString()).ToArray())));
            try
            {
                MySQLClass.CmdLog.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public static bool DeleteAll()
        {

            MySQLClass.CmdLog.CommandText = "DELETE FROM logoptions;";
            try
            {
                MySQLClass.CmdLog.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public static bool CopyUserLogMonitor(string FromUserId, string ToUserId)
        {
            try
            {
                // Copies the source user's row under the target id in one INSERT ... SELECT; if
                // the source has no row, nothing is inserted and true is still returned.
                MySQLClass.CmdLog.CommandText = "INSERT INTO logoptions "
                                + "SELECT ?ToUserId,OPTIONS,usermonitor FROM logoptions "
                                + "WHERE userid = ?FromUserId;";
                MySQLClass.CmdLog.Parameters.Clear();
                MySQLClass.CmdLog.Parameters.Add(new MySqlParameter("?ToUserId", ToUserId));
                MySQLClass.CmdLog.Parameters.Add(new MySqlParameter("?FromUserId", FromUserId));
                MySQLClass.CmdLog.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        public static LogOptions retrieveLogOption(int userID)
        {
            LogOptions ret = null;
            // ret stays null when the user has no row.
            MySQLClass.CmdLog.CommandText = "Select * from logoptions where `userid` = '" + userID.ToString() + "' Limit 1; ";
            MySqlDataReader Reader = null;
            try
            {
                Reader = MySQLClass.CmdLog.ExecuteReader();
                if (Reader.Read())
                {
                    ret = new LogOptions();
                    ret.UserId = Reader.GetInt32(0);
                    // Blank pieces are skipped, so an empty stored value gives an empty list.
                    // UserMonitor pieces go through int.Parse, which throws on non-numeric text;
                    // that exception reaches the caller after finally closes the reader.
                    foreach (var item in Reader.GetValue<string>(1).Split(HelperVars.SEP))
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                            ret.Options.Add(item);
                    }
                    foreach (var item in Reader.GetValue<string>(2).Split(HelperVars.SEP))
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                            ret.UserMonitor.Add(int.Parse(item));
                    }
                }

            }
            finally
            {
                Reader?.Close();
            }
            return ret;
        }

        /// <summary>
        /// Log table names in the GARDETIAlog schema for the listed prefixes, oldest first.
        /// </summary>
        public static List<string> ListColName()
        {
            List<string> _arr = new List<string>();
            MySQLClass.CmdLog.CommandText = " SELECT table_name FROM information_schema.tables WHERE table_schema='GARDETIAlog' "
                                          + " AND(table_name LIKE 'checksdetlog_%' OR table_name LIKE 'costsdetlog_%' OR table_name LIKE 'invoicesdetlog_%' "
                                          + " OR table_name LIKE 'invoiceslog_%' OR table_name LIKE 'moneydetlog_%' OR table_name LIKE 'moneylog_%' OR table_name LIKE 'ordersdetlog_%' OR table_name LIKE 'orderslog_%') "
                                          + " ORDER BY Create_Time; ";
            MySqlDataReader Reader = MySQLClass.CmdLog.ExecuteReader();
            while (Reader.Read())
            {
                _arr.Add(Reader.GetValue<string>(0));
            }
            Reader.Close();
            return _arr;
        }

        /// <summary>
        /// Drops the named table itself, not just its rows; backticks in the name are doubled so
        /// the whole name stays one quoted identifier. Any failure, such as a table that does not
        /// exist, returns false.
        /// </summary>
        public static bool DeleteAll(string tablename)
        {
            MySQLClass.CmdLog.CommandText = "drop table `" + tablename?.Replace("`", "``") + "`;";
            try
            {
                MySQLClass.CmdLog.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
