/*
 * Records and queries visit entries in the participationvisit table, each pairing an id, PVID,
 * with a timestamp, TransInfo. An instance starts with the current time and is written by insert.
 * The static methods delete entries, count them, return the newest one, list the ids seen on one
 * day, or return a table of timestamps. All of them reuse MySQLClass.cmd1 and reset its text and
 * parameters on each call, and each opened reader is closed before the method returns.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
namespace GARDETIA.Classes
{
    class ParticipationVisit
    {
        public DateTime TransInfo { get; set; }
        public long PVID { get; set; }

        public ParticipationVisit()
        {
            // Defaults to the moment of construction; assign TransInfo before insert to record
            // another time.
            TransInfo = DateTime.Now;
        }
        /// <summary>
        /// Inserts values by position with no column list, so the table's first two columns must be
        /// PVID and TransInfo in that order. The timestamp text comes from
        /// HelperVars.DateTimeFormat. Only MySqlException is caught and turned into false; other
        /// exceptions reach the caller.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    @"Insert INTO participationvisit VALUES ('" + PVID.ToString() + "','" + TransInfo.ToString(HelperVars.DateTimeFormat) + "');";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Deletes the entries for one PVID whose timestamp, printed as 12-hour text with seconds
        /// and AM/PM, equals date exactly. That is the same format getMoneyParticipations returns,
        /// so a value taken from that table matches here.
        /// </summary>
        public static bool Delete(string PVID, string date)
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    @"DELETE FROM participationvisit " +
                    @" WHERE PVID = ?PVID AND " +
                    @" DATE_FORMAT(TransInfo,'%Y-%m-%d %h:%i:%s %p') = ?date;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PVID", PVID));
                MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?date", date));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Removes every entry for the PVID, whatever its time.
        /// </summary>
        public static bool DeleteByEmpID(string PVID)
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    @"Delete From participationvisit " +
                    @" WHERE PVID = ?PVID; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PVID", PVID));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Counts entries for PVID. With sameday set, entries are grouped by calendar day and the
        /// dates are ignored, so three visits on one day and one on another count as 2. Otherwise
        /// every entry is counted, limited to the inclusive day range date1 to date2 only when
        /// date1 is non-blank.
        /// </summary>
        public static int getcount(string PVID, string date1, string date2, bool sameday = false)
        {
            int res = 0;
            if (sameday)
            {
                MySQLClass.cmd1.CommandText = "" +
                @" SELECT COUNT(res)" +
                @"FROM(" +
                @" SELECT DATE(transinfo) AS res FROM participationvisit " +
    @"WHERE PVID = ?PVID GROUP BY DATE(transinfo)) AS rr";
            }
            else
            {
                MySQLClass.cmd1.CommandText =
                    @"SELECT COUNT(PVID) From participationvisit" +
                    @" where PVID = ?PVID " + (string.IsNullOrWhiteSpace(date1) ? "" :
                                       " AND DATE(TransInfo) between Date(?date1) AND Date(?date2)") + ";";
            }
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PVID", PVID));
            // Both date parameters are added in every branch; the sameday query and the query
            // without a range simply do not refer to them.
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?date1", date1));
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?date2", date2));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            if (databaseReader.Read())
            {
                res = databaseReader.GetInt32(0);
            }

            databaseReader.Close();
            return res;
        }
        /// <summary>
        /// Returns the newest timestamp as 12-hour text without seconds, or a fixed Arabic message
        /// when the PVID has no entries.
        /// </summary>
        public static string getlatestDate(string PVID)
        {
            string listfindings = "لا يوجد زيارات";

            MySQLClass.cmd1.CommandText =
                @"SELECT DATE_FORMAT(TransInfo,'%Y-%m-%d %h:%i %p') From participationvisit" +
                @" where PVID = ?PVID order by TransInfo desc limit 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PVID", PVID));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            if (databaseReader.Read())
            {
                listfindings = databaseReader.GetValue<string>(0);
            }

            databaseReader.Close();
            return listfindings;
        }
        /// <summary>
        /// Joins the distinct PVIDs seen on the given day into one comma-separated string, e.g. ids
        /// 4 and 9 give "4,9". With no visits the result is empty.
        /// </summary>
        public static string todayvisitors(string date)
        {
            string listfindings = "";

            MySQLClass.cmd1.CommandText =
                    @"SELECT DISTINCT PVID FROM participationvisit " +
                    @"WHERE DATE(transinfo) = DATE(?date);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?date", date));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            while (databaseReader.Read())
            {
                listfindings += databaseReader.GetValue<string>(0) + ",";
            }
            databaseReader.Close();
            // Removes the trailing comma added after the last id.
            if (!string.IsNullOrWhiteSpace(listfindings))
                listfindings = listfindings.Substring(0, listfindings.Length - 1);
            return listfindings;
        }


        /// <summary>
        /// Returns a one-column table of timestamps for PVID, with an Arabic column caption and no
        /// ORDER BY. The rows are limited to the inclusive day range only when date1 is non-blank.
        /// </summary>
        public static System.Data.DataTable getMoneyParticipations(string PVID, string date1, string date2)
        {
            MySQLClass.cmd1.CommandText =
                @"SELECT DATE_FORMAT(TransInfo,'%Y-%m-%d %h:%i:%s %p') AS 'التاريخ' " +
                @"From participationvisit " +
                @" where PVID = ?PVID " + (string.IsNullOrWhiteSpace(date1) ? "" :
                                       " AND DATE(TransInfo) between Date(?date1) AND Date(?date2)");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?PVID", PVID));
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?date1", date1));
            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?date2", date2));
            System.Data.DataTable resultDT = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            mySqlDataAdapter.Fill(resultDT);
            return resultDT;
        }


    }
}
