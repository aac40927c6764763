/*
 * Holiday maps rows of the holidays table and runs all its SQL through the shared static commands
 * MySQLClass.cmd1 and cmd2. Each call overwrites their CommandText, and each reader is closed
 * before the next query reuses the command. The instance methods insert, update or delete one row
 * from the object's properties and return true unless an exception was thrown, which they swallow.
 * The static readers return holidays for employees with unprocessed attendance, a lookup keyed by
 * system and date, per-hours counts of non-working days for one employee, or one system's holidays
 * as a DataTable.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARDETIA.Classes
{
    public class Holiday
    {
        public DateTime Date { get; set; }
        public int SysId { get; set; }
        public string Description { get; set; }
        public int HolidayId { get; set; }
        public TimeSpan start { get; set; }
        public TimeSpan end { get; set; }
        public string empid { get; set; }

        /// <summary>
        /// A null value becomes an empty string, so a null Description is stored as '' and not
        /// NULL; other text is escaped so a quote inside it cannot end the SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }

        public bool insert()
        {
            try
            {
                // The values are positional, so they must follow the table's column order: id,
                // description, date, system id. getAllHolidays reads hl.* back in that same order.
                MySQLClass.cmd1.CommandText = "INSERT INTO holidays VALUES (null,'" + EscapeSql(Description) + "','" + Date.ToString(HelperVars.DateOnlyFormat) + "'," + SysId.ToString() + ");";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            // Any exception ends up here and the caller only sees false, with no error detail.
            return false;

        }
        public bool Delete()
        {
            try
            {
                // Only HolidayId is used. The affected-row count is not checked, so an id that
                // matches no row still returns true.
                MySQLClass.cmd1.CommandText = "DELETE FROM holidays WHERE holidayId = " + HolidayId.ToString() + " ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            return false;

        }
        public bool Update()
        {
            try
            {
                // Rewrites description, system and date of the row with this HolidayId. As with
                // Delete, a missing id still returns true.
                MySQLClass.cmd1.CommandText = "UPDATE holidays SET Description = '" + EscapeSql(Description) + "', SysId = " + SysId.ToString() + ", Date = '" + Date.ToString(HelperVars.DateOnlyFormat) + "' WHERE HolidayId = " + HolidayId.ToString() + " ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {

            }
            return false;

        }
        /// <summary>
        /// Lists each holiday of every attendance system used by an employee who has an
        /// hrattnotready row with Processed = 'N'. The same holiday therefore appears once per such
        /// employee, with empid telling them apart. DISTINCT folds the duplicates that several
        /// unprocessed rows of one employee would produce. Results are ordered by system, then
        /// date.
        /// </summary>
        public static List<Holiday> getAllHolidays()
        {
            List<Holiday> h = new List<Holiday>();
            MySqlDataReader r = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT DISTINCT hl.*,hrsys.StartHour,hrsys.EndHour,emp.EmployeeId " +
                    " FROM hrattnotready AS hrnot JOIN employees AS emp ON emp.EmployeeId = hrnot.EmpID " +
                    " JOIN hrattsystems AS hrsys ON hrsys.SysId = emp.AttendanceID " +
                    " JOIN holidays AS hl ON hl.SysId = hrsys.SysId " +
                    " WHERE hrnot.Processed = 'N' ORDER BY hl.SysId, hl.Date;";
                r = MySQLClass.cmd1.ExecuteReader();
                while (r.Read())
                {
                    Holiday myH = new Holiday();
                    // Ordinals 0-3 are the holidays columns from hl.*, and 4-6 are StartHour,
                    // EndHour and EmployeeId. Adding a column to holidays would shift the last
                    // three.
                    myH.HolidayId = r.GetInt32(0);
                    myH.Description = r.GetValue<string>(1);
                    myH.Date = r.GetDateTime(2);
                    myH.SysId = r.GetInt32(3);
                    myH.start = r.GetTimeSpan(4);
                    myH.end = r.GetTimeSpan(5);
                    myH.empid = r.GetValue<string>(6);
                    h.Add(myH);
                }
                r.Close();
                return h;
            }
            catch
            {

            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }
            // Reached only after an exception, returning the holidays read before the failure.
            return h;
        }
        /// <summary>
        /// The key is the system id and the date as dd-mm-yyyy joined by "|", e.g. system 3 on 5
        /// January 2024 gives "3|05-01-2024"; the value is the description. When one system has two
        /// holidays on the same date, only the first row read is kept. The join leaves out holidays
        /// whose system has no hrattsystems row.
        /// </summary>
        public static Dictionary<string, string> getAllHolidaysDic()
        {
            Dictionary<string, string> h = new Dictionary<string, string>();
            MySqlDataReader r = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT hld.sysid,DATE_FORMAT(hld.date, '%d-%m-%Y'),hld.description " +
                    " FROM hrattsystems AS hrsys JOIN holidays AS hld " +
                    " ON hrsys.sysid = hld.sysid;";
                r = MySQLClass.cmd1.ExecuteReader();
                string key = "";
                while (r.Read())
                {
                    key = r.GetValue<string>(0) + "|" + r.GetValue<string>(1);
                    if (!h.ContainsKey(key))
                    {
                        h.Add(key, r.GetValue<string>(2));
                    }

                }
                r.Close();
                return h;
            }
            catch
            {

            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }
            return h;
        }
        /// <summary>
        /// Maps daily working hours to a number of days off for one system and employee within
        /// from..to, adding up three queries that all feed the same keys. The string arguments are
        /// escaped before they are spliced into the SQL.
        /// </summary>
        public static Dictionary<double, int> getHolidaysCountByRam(string SysId, string from, string to, string Empid)
        {
            Dictionary<double, int> HyHours = new Dictionary<double, int>();
            MySqlDataReader r = null;
            SysId = EscapeSql(SysId);
            from = EscapeSql(from);
            to = EscapeSql(to);
            Empid = EscapeSql(Empid);
            try
            {
                // Builds up to 1000 consecutive dates from 'from' by cross-joining three 0-9
                // tables with the @rownum counter. DATEDIFF > 0 keeps only dates before 'to', so
                // 'to' itself is excluded. A date is kept when the character of weakholidays for
                // its weekday is 'Y' (first Saturday, second Sunday, through seventh Friday) and
                // it is not an accepted vacation date of the employee. Rows are grouped by whether
                // the date falls within startdateram..enddateram. Hours are end minus start, using
                // the *ram hours when isramadanactive is 'Y' inside that range, minus the system's
                // total break time. For example, 08:00-16:00 with 30 minutes of breaks gives
                // 07:30.
                MySQLClass.cmd2.CommandText = " SELECT COUNT(res), TIMEDIFF(" + Environment.NewLine +
    " TIMEDIFF(  " + Environment.NewLine +
    " IF(hrsys.isramadanactive = 'Y' AND(DATE(mydate) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)), hrsys.endhourram, hrsys.endhour),  " + Environment.NewLine +
    " IF(hrsys.isramadanactive = 'Y' AND(DATE(mydate) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)), hrsys.starthourram, hrsys.starthour)),IFNULL(br.tot,0)) AS tothour  " + Environment.NewLine +


    " FROM  " + Environment.NewLine +
    " (SELECT @rownum:= @rownum + 1, DATE_FORMAT(DATE('" + from + "') + INTERVAL(@rownum - 1) DAY, '%W') AS res ,(DATE('" + from + "') + INTERVAL(@rownum - 1) DAY) AS mydate " + Environment.NewLine +
    " FROM  " + Environment.NewLine +
    " (SELECT 0 UNION ALL SELECT 1 UNION ALL SELECT 2 UNION ALL SELECT 3 UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6 UNION ALL SELECT 7 UNION ALL SELECT 8 UNION ALL SELECT 9) t,  " + Environment.NewLine +
    " (SELECT 0 UNION ALL SELECT 1 UNION ALL SELECT 2 UNION ALL SELECT 3 UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6 UNION ALL SELECT 7 UNION ALL SELECT 8 UNION ALL SELECT 9) t2, " + Environment.NewLine +
    " (SELECT 0 UNION ALL SELECT 1 UNION ALL SELECT 2 UNION ALL SELECT 3 UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6 UNION ALL SELECT 7 UNION ALL SELECT 8 UNION ALL SELECT 9) t3,  " + Environment.NewLine +
    " (SELECT @rownum:= 0) r  " + Environment.NewLine +
    " WHERE DATEDIFF(DATE('" + to + "'), DATE(DATE('" + from + "') + INTERVAL(@rownum - 1) DAY)) > 0 " + Environment.NewLine +
    " ) AS RR  " + Environment.NewLine +
    " JOIN  hrattsystems AS hrsys ON '" + SysId + "' = hrsys.sysid  " + Environment.NewLine +
    " LEFT JOIN (SELECT SUM(TIMEDIFF(br.end,br.start)) tot,br.sysid FROM breaks AS br WHERE br.sysid = '" + SysId + "') AS br ON br.sysid = hrsys.sysid " + Environment.NewLine +
    " WHERE res IN (IF(hrsys.weakholidays LIKE '______Y', 'Friday', ''), IF(hrsys.weakholidays LIKE '_____Y_', 'Thursday', ''), IF(hrsys.weakholidays LIKE '____Y__', 'Wednesday', '')  " + Environment.NewLine +
    " , IF(hrsys.weakholidays LIKE '___Y___', 'Tuesday', ''), IF(hrsys.weakholidays LIKE '__Y____', 'Monday', ''), IF(hrsys.weakholidays LIKE '_Y_____', 'Sunday', '')  " + Environment.NewLine +
    " , IF(hrsys.weakholidays LIKE 'Y______', 'Saturday', '')) " + Environment.NewLine +
    "  AND DATE(mydate) NOT IN (SELECT DATE(vc.transinfo1) FROM vacationsdays AS vc WHERE vc.empid = '" + Empid + "' AND vc.accepted =  '1') " + Environment.NewLine +
    " GROUP BY (DATE(mydate) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)) " + Environment.NewLine
;


                r = MySQLClass.cmd2.ExecuteReader();
                double d = 0;
                while (r.Read())
                {
                    TimeSpan t = r.GetTimeSpan(1);
                    // The absolute value is used as the key, so both 07:30 and -07:30 become 7.5.
                    d = Math.Abs(t.TotalHours);
                    // Both groups may give equal hours, so counts for an existing key are summed.
                    if (!HyHours.ContainsKey(d))
                    {
                        HyHours.Add(d, 0);
                    }
                    HyHours[d] = HyHours[d] + r.GetInt32(0);
                }
                r.Close();

                // Counts this system's holidays dated from 'from' to 'to' inclusive, skipping the
                // employee's accepted vacation dates. The grouping and hours formula match the
                // first query, with the holiday's date deciding which hours apply.
                MySQLClass.cmd2.CommandText = " SELECT COUNT(holidayid) , TIMEDIFF(" + Environment.NewLine +
    " TIMEDIFF(  " + Environment.NewLine +
    " IF(hrsys.isramadanactive = 'Y' AND(DATE(holidays.date) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)), hrsys.endhourram, hrsys.endhour),  " + Environment.NewLine +
    " IF(hrsys.isramadanactive = 'Y' AND(DATE(holidays.date) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)), hrsys.starthourram, hrsys.starthour)),IFNULL(br.tot,0)) AS tothour " + Environment.NewLine +
    " FROM holidays JOIN  hrattsystems AS hrsys ON holidays.SysId = hrsys.sysid  " + Environment.NewLine +
    " LEFT JOIN (SELECT SUM(TIMEDIFF(br.end,br.start)) tot,br.sysid FROM breaks AS br WHERE br.sysid = '" + SysId + "') AS br ON br.sysid = hrsys.sysid " +
    " WHERE DATE(holidays.date) BETWEEN DATE('" + from + "') AND DATE('" + to + "') AND holidays.sysid = '" + SysId + "' " + Environment.NewLine +
    " AND DATE(holidays.date) NOT IN (SELECT DATE(vc.transinfo1) FROM vacationsdays AS vc WHERE vc.empid = '" + Empid + "' AND vc.accepted =  '1') " + Environment.NewLine +
    " GROUP BY (DATE(holidays.date) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)) " + Environment.NewLine
;
                r = MySQLClass.cmd2.ExecuteReader();
                while (r.Read())
                {
                    TimeSpan t = r.GetTimeSpan(1);
                    d = Math.Abs(t.TotalHours);
                    if (!HyHours.ContainsKey(d))
                    {
                        HyHours.Add(d, 0);
                    }
                    HyHours[d] = HyHours[d] + r.GetInt32(0);

                }
                r.Close();
                // Counts the employee's accepted vacation days of type 'Vac' in the range. The
                // earlier queries skip every accepted vacation date, so these days are counted
                // here instead, but only when their type is 'Vac'. Start and end hours are first
                // moved back by Shiftminutes, or by RamShiftminutes inside the *ram range, before
                // the break total is subtracted.
                MySQLClass.cmd2.CommandText = @"  SELECT COUNT(vac.empid) , TIMEDIFF(
                         TIMEDIFF(  
                         IF(hrsys.isramadanactive = 'Y' AND(DATE(vac.transinfo1) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)), SUBTIME(hrsys.endhourram,SEC_TO_TIME(hrsys.RamShiftminutes*60)), ABS(SUBTIME(hrsys.endhour,SEC_TO_TIME(hrsys.Shiftminutes*60)))),  
                         IF(hrsys.isramadanactive = 'Y' AND(DATE(vac.transinfo1) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)), SUBTIME(hrsys.starthourram,SEC_TO_TIME(hrsys.RamShiftminutes*60)), ABS(SUBTIME(hrsys.starthour,SEC_TO_TIME(hrsys.Shiftminutes*60))))
                         ),IFNULL(br.tot,0)) AS tothour 
 
                         FROM VacationsDays AS vac JOIN  hrattsystems AS hrsys ON '" + SysId + @"' = hrsys.sysid  
                         LEFT JOIN (SELECT SUM(TIMEDIFF(br.end,br.start)) tot,br.sysid FROM breaks AS br WHERE br.sysid = '" + SysId + @"') AS br 
                         ON br.sysid = hrsys.sysid
 
                         WHERE DATE(vac.transinfo1) BETWEEN DATE('" + from + @"') AND DATE('" + to + @"') 
                         AND vac.accepted = '1' AND vac.empid = '" + Empid + @"' AND vac.type = 'Vac'
 
                         GROUP BY (DATE(vac.transinfo1) BETWEEN DATE(hrsys.startdateram) AND DATE(hrsys.enddateram)) 
                         " + Environment.NewLine;
                r = MySQLClass.cmd2.ExecuteReader();
                while (r.Read())
                {
                    TimeSpan t = r.GetTimeSpan(1);
                    d = Math.Abs(t.TotalHours);
                    if (!HyHours.ContainsKey(d))
                    {
                        HyHours.Add(d, 0);
                    }
                    HyHours[d] = HyHours[d] + r.GetInt32(0);

                }
                r.Close();

                


                // Normal exit with all three queries merged into one dictionary.
                return HyHours;
            }
            catch
            {

            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }
            // Reached only after an exception; the counts gathered before the failure are still
            // returned.
            return HyHours;
        }
        /// <summary>
        /// Unlike the other readers, this has no catch, so a failed query throws to the
        /// caller; the reader is still closed.
        /// </summary>
        public static DataTable GetHolidays(int SysId)
        { 
            DataTable dt = new DataTable();
            // All three columns hold text, so the id and date are converted to strings as they are
            // read.
            dt.Columns.Add("ID", typeof(string));
            dt.Columns.Add("Date", typeof(string));
            dt.Columns.Add("Description", typeof(string));

            // Rows are ordered by date within the one system.
            MySQLClass.cmd1.CommandText = " SELECT HolidayId  ,Date , Description FROM holidays  WHERE SysId = " + SysId.ToString() + "  order by Date;";
            MySqlDataReader r = null;
            try
            {
                r = MySQLClass.cmd1.ExecuteReader();
                while (r.Read())
                {
                    DataRow row = dt.NewRow();
                    row[0] = r.GetInt16(0).ToString();
                    // The date uses the same DateOnlyFormat that insert and Update write with.
                    row[1] = r.GetDateTime(1).ToString(HelperVars.DateOnlyFormat);
                    row[2] = r.GetValue<string>(2).ToString();
                    dt.Rows.Add(row);
                }
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }

            return dt;
        }

    }
}
