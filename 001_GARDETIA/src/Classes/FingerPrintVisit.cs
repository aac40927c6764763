/*
 * Records and queries visit timestamps per account in the fingerprintvisit table, where each row
 * holds an account id and a date-time. insert stores the time the instance was built. The static
 * methods delete one visit, delete all of an account's visits, count visits, fetch the newest
 * visit, list the ids seen on a day, and return one account's visit times as a table. All of them
 * run through the shared MySQLClass.cmd1 and replace its text and parameters each time. Delete
 * matches a visit by its formatted text, so its date argument must use the same 12-hour pattern
 * that getMoneyParticipations produces.
 */
using System;
using MySql.Data.MySqlClient;
using System.Data;
using GARDETIA.Global;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    class FingerPrintVisit
    {
        public DateTime TransInfo { get; set; }

        public string AccId { get; set; }
        public FingerPrintVisit()
        {
            // The visit time is the moment the object is built, not the moment insert runs.
            TransInfo = DateTime.Now;
        }
        public bool insert()
        {

            try
            {
                // The row is filled by position: the first column gets the account id and the
                // second gets the time as a literal formatted with HelperVars.DateTimeFormat, so
                // that format must be one MySQL accepts as a date-time.
                MySQLClass.cmd1.CommandText = "Insert INTO fingerprintvisit VALUES (@AccId,'" + TransInfo.ToString(HelperVars.DateTimeFormat) + "');";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// The stored time is turned into text of the form year-month-day, 12-hour
        /// hour:minute:second, then AM or PM, and compared to date as a string, so the argument
        /// must match that form exactly. A call that matches no row still returns true, because
        /// only a MySqlException gives false.
        /// </summary>
        public static bool Delete(string AccId, string date)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM fingerprintvisit  WHERE AccId = @AccId AND  DATE_FORMAT(TransInfo,'%Y-%m-%d %h:%i:%s %p') = @date;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@date", date ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Removes every visit of the account. True means the statement ran, even if no row
        /// matched.
        /// </summary>
        public static bool DeleteByEmpID(string AccId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "Delete From fingerprintvisit  WHERE AccId = @AccId; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.Parameters.Clear();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Returns the number of visits of accid, or the number of distinct visit days when sameday
        /// is true. With sameday the dates are bound but the query ignores them, so the whole
        /// history is counted. Otherwise a blank date1 drops the date filter, and the range takes
        /// whole days at both ends. Example: two visits on one day and one on the next give 3
        /// without sameday and 2 with it.
        /// </summary>
        public static int getcount(string accid, string date1, string date2, bool sameday = false)
        {
            int count = 0;
            if (sameday)
            {
                // The inner query yields one row per visit day, and the outer COUNT counts those
                // rows.
                MySQLClass.cmd1.CommandText = " SELECT COUNT(res)FROM( SELECT DATE(transinfo) AS res FROM fingerprintvisit WHERE accid = @accid GROUP BY DATE(transinfo)) AS rr";

            }
            else
            {
                MySQLClass.cmd1.CommandText = "SELECT COUNT(accid) From fingerprintvisit where accid = @accid " +
                    (string.IsNullOrWhiteSpace(date1) ? "" : " AND DATE(TransInfo) between Date(@date1) AND Date(@date2)") + ";";

            }
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accid", accid ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1 ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2 ?? "");
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            MySQLClass.cmd1.Parameters.Clear();
            // When no row comes back, the count stays 0.
            if (reader.Read())
            {
                count = reader.GetInt32(0);

            }
            reader.Close();
            return count;

        }
        /// <summary>
        /// Returns the newest visit as year-month-day and 12-hour time with AM/PM but no seconds,
        /// or a fixed Arabic message when the account has no visit.
        /// </summary>
        public static string getlatestDate(string accid)

        {
            string date = "لا يوجد زيارات";
            MySQLClass.cmd1.CommandText = "SELECT DATE_FORMAT(TransInfo,'%Y-%m-%d %h:%i %p') From fingerprintvisit where accid = @accid order by TransInfo desc limit 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accid", accid ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            MySQLClass.cmd1.Parameters.Clear();

            if (reader.Read())
            {
                date = reader.GetValue<string>(0);

            }
            reader.Close();
            return date;

        }
        /// <summary>
        /// Builds a comma-separated list of the distinct account ids with a visit on the calendar
        /// day of date, such as 12,40,7. When there are no visitors it returns an empty string.
        /// </summary>
        public static string todayvisitors(string date)
        {
            string vistiors = "";
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT accid FROM fingerprintvisit WHERE DATE(transinfo) = DATE(@date);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@date", date ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            MySQLClass.cmd1.Parameters.Clear();
            while (reader.Read())
            {
                vistiors += reader.GetValue<string>(0) + ",";
            }

            reader.Close();
            if (!string.IsNullOrWhiteSpace(vistiors))
            {
                // Drops the trailing comma left by the loop, so three ids give "a,b,c" rather than
                // "a,b,c,".
                vistiors = vistiors.Substring(0, vistiors.Length - 1);
            }

            return vistiors;

        }

        /// <summary>
        /// Returns one column with an Arabic caption that lists each visit time of the account in
        /// the same text form Delete expects. A blank date1 removes the date range. The query has
        /// no ORDER BY, so row order is whatever the server returns.
        /// </summary>
        public static DataTable getMoneyParticipations(string accid, string date1, string date2)
        {
            MySQLClass.cmd1.CommandText = "SELECT DATE_FORMAT(TransInfo,'%Y-%m-%d %h:%i:%s %p') AS 'التاريخ' From fingerprintvisit  where accid = @accid " +
                     (string.IsNullOrWhiteSpace(date1) ? "" : " AND DATE(TransInfo) between Date(@date1) AND Date(@date2)");
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@accid", accid ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1 ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2 ?? "");
            DataTable dt = new DataTable();
            MySqlDataAdapter sda = new MySqlDataAdapter(MySQLClass.cmd1);
            // Fill executes the command itself, so the parameters are cleared only afterwards.
            sda.Fill(dt);
            MySQLClass.cmd1.Parameters.Clear();
            return dt;
        }
    }
}
