/*
 * Reads and writes the vacationsdays table, where each row is a leave request for an employee
 * between two date-times, with a type, a hierarchy text, an Accepted status and a cause. Every
 * method works on MySQLClass.cmd1, so calls must not overlap. Each method replaces the command's
 * CommandText, and the ones that bind values clear its parameters first. Instance methods insert
 * and delete one request, identified by EmpID plus both timestamps. Static methods rename or
 * delete an employee's requests, build dictionaries keyed by employee, compute the hourly cost of
 * accepted leave from each employee's attendance scheme, and fill DataTables with Arabic column
 * labels for display.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    class VacationsDays
    {
        public DateTime TransInfo1 { set; get; }
        public DateTime TransInfo2 { set; get; }
        public string EmpID { set; get; }
        public string type { set; get; }
        public string hierarchy { set; get; }
        public int Accepted { set; get; }
        public string Cause { set; get; }
        /// <summary>
        /// type and hierarchy start empty. EmpID and Cause stay null until set, and insert and
        /// Delete send a null as an empty string.
        /// </summary>
        public VacationsDays()
        {
            hierarchy = type = "";
        }
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // The INSERT names no columns, so values are matched by position; the table must
                // have exactly these seven columns in this order.
                MySQLClass.cmd1.CommandText = @"Insert INTO vacationsdays VALUES (@EmpID,@TransInfo1,@TransInfo2,@type,@hierarchy,@Accepted,@Cause);";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                // Both timestamps are sent as text in HelperVars.DateTimeFormat; Delete formats
                // them the same way so it can find the row again.
                MySQLClass.cmd1.Parameters.AddWithValue("@TransInfo1", TransInfo1.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@TransInfo2", TransInfo2.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@type", type ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@hierarchy", hierarchy ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Accepted", Accepted.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("@Cause", Cause ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Moves every request of OldId to NewEmpId in one statement. Only MySqlException is
        /// caught, so any other exception reaches the caller.
        /// </summary>
        public static bool UpdateEmpId(string NewEmpId, string OldId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = @"UPDATE vacationsdays SET  EmpID = @NewEmpId  WHERE EmpID = @OldId;";
                MySQLClass.cmd1.Parameters.AddWithValue("@NewEmpId", NewEmpId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@OldId", OldId ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        public bool Delete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // A row is matched by employee plus both timestamps compared to the minute.
                // DATE_FORMAT drops the seconds on both sides, so a stored 08:00:45 matches
                // 08:00:10 on the object. Every matching row is deleted, including duplicates.
                MySQLClass.cmd1.CommandText = @"DELETE FROM vacationsdays  WHERE EmpID = @EmpID " +
                    "AND  DATE_FORMAT(TransInfo1,'%Y-%m-%d %H:%i') = DATE_FORMAT(@TransInfo1,'%Y-%m-%d %H:%i') " +
                    "AND  DATE_FORMAT(TransInfo2,'%Y-%m-%d %H:%i') = DATE_FORMAT(@TransInfo2,'%Y-%m-%d %H:%i') ";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@TransInfo1", TransInfo1.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@TransInfo2", TransInfo2.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Removes all of one employee's requests, whatever their date, type or status.
        /// </summary>
        public static bool DeleteByEmpID(string EmpID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = @"Delete From vacationsdays  WHERE EmpID = @EmpID; ";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Builds a lookup of accepted requests keyed "EmpID|dd-mm-yyyy", using the start date; the
        /// value is a display label for the type. 'Def' and 'Sick' each get their own label, and
        /// any other type gets a third one. Only the start date is used, so a request spanning
        /// several days yields one key. The inner join leaves out requests whose EmpID has no row
        /// in employees.
        /// </summary>
        public static Dictionary<string, string> getAllVacsDic()
        {
            Dictionary<string, string> ReadDic = new();
            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT " +
                    "vac.EmpID," +
                    "DATE_FORMAT(vac.TransInfo1, '%d-%m-%Y')," +
                    @"if(vac.type = 'Def','إجازة عادية',if(vac.type = 'Sick','إجازة مرضية','عطلة خاصة')) " +
                    " FROM employees AS emp JOIN VacationsDays AS vac  ON emp.employeeid = vac.empid where accepted = true;";
                MySql.Data.MySqlClient.MySqlDataReader MyRead = MySQLClass.cmd1.ExecuteReader();

                string key = "";
                string Value = "";
                while (MyRead.Read())
                {
                    key = MyRead.GetValue<string>(0) + "|" + MyRead.GetValue<string>(1);
                    Value = MyRead.GetValue<string>(2);
                    // When two accepted requests share an employee and a start day, the first row
                    // read keeps the key; the check stops Add from throwing on the duplicate.
                    if (!ReadDic.ContainsKey(key))
                    {
                        ReadDic.Add(key, Value);
                    }
                }
                MyRead.Close();
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return ReadDic;
        }
        /// <summary>
        /// Sums, per employee, the cost of accepted requests whose type is not 'Vac' and whose
        /// start date lies between date1 and date2, both ends included. Each hour inside the
        /// working day is priced at the rate CalcCPH returns in column 1. The working day is the
        /// scheme's starthour to endhour, or its Ramadan hours when isramadanactive is 'Y' and the
        /// request starts inside the Ramadan window. Any exception stops reading, and the
        /// dictionary built so far is returned.
        /// </summary>
        public static Dictionary<string, double> getTotalCost(string myempid, string date1, string date2)
        {
            Dictionary<string, double> ReadDic = new();
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = @" SELECT empid,CalcCPH(hrsys.sysid,CostPerHour,DATE(vac.transinfo1)),transinfo2 ,transinfo1, " + Environment.NewLine +
                            @" IF(hrsys.isramadanactive = 'Y' AND(transinfo1 BETWEEN startdateram AND enddateram), hrsys.endhourram, hrsys.endhour) AS 'endhour', " + Environment.NewLine +
                            @" IF(hrsys.isramadanactive = 'Y' AND(transinfo1 BETWEEN startdateram AND enddateram), hrsys.starthourram, hrsys.starthour) AS 'starthour', " + Environment.NewLine +
                            @" hrsys.computevac " + Environment.NewLine +
                            @" FROM employees AS emp JOIN VacationsDays AS vac " + Environment.NewLine +
                            @" ON emp.employeeid = vac.empid " + Environment.NewLine +
                            @" JOIN hrattsystems AS hrsys ON emp.attendanceid = hrsys.sysid " + Environment.NewLine +
                            @" AND vac.type != 'Vac' " + Environment.NewLine +
                            @" WHERE " + (string.IsNullOrWhiteSpace(myempid) ? " " : " empid = @myempid AND  ") + Environment.NewLine +
                            @" DATE(transinfo1) >= DATE(@date1) AND DATE(transinfo1) <= DATE(@date2) and vac.accepted = 1" + Environment.NewLine +
                            @" ORDER BY empid;" + Environment.NewLine;
                MySQLClass.cmd1.Parameters.AddWithValue("@myempid", myempid ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
                MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);
                using MySql.Data.MySqlClient.MySqlDataReader MyRead = MySQLClass.cmd1.ExecuteReader();

                // Total and empid carry over between rows. Rows are sorted by empid, so each
                // employee's rows are consecutive, and Total restarts at 0 on the first row of the
                // next employee.
                double Total = 0;
                string empid = "";
                while (MyRead.Read())
                {
                    // Rows whose scheme has computevac off are skipped; later rows are still read.
                    if (MyRead.GetBoolean(6) == false) continue; //MyRead.computevac[6]
                    if (empid != MyRead.GetValue<string>(0))
                    {
                        Total = 0;
                        empid = MyRead.GetValue<string>(0);
                    }
                    // The indexes follow the SELECT list, where transinfo2 comes before
                    // transinfo1.
                    DateTime TransInfo1 = MyRead.GetDateTime(3); //TransInfo1
                    DateTime TransInfo2 = MyRead.GetDateTime(2); //TransInfo2
                    TimeSpan EndSts = MyRead.GetTimeSpan(4); //endhour
                    TimeSpan StartSts = MyRead.GetTimeSpan(5);  //starthour
                    // Length of one full working day, e.g. starthour 08:00 and endhour 16:00 give
                    // 8.0.
                    double Hours = (EndSts - StartSts).TotalHours;
                    double CostPerHour = MyRead.GetDouble(1);

                    // Example: Mon 10:00 to Thu 12:00 gives Diff 3 calendar days, so i=1 and i=2 add two full
                    // days. The partial first and last days are added below.
                    double Diff = (TransInfo2.Date - TransInfo1.Date).TotalDays;
                    // When both timestamps fall on the same day or on consecutive days, Diff is 0
                    // or 1 and this loop adds nothing.
                    for (int i = 1; i < Diff; i++)
                    {
                        Total += Hours * CostPerHour;
                    }

                    // Same-day request: the hours are clipped to the working day. Example: 07:00
                    // to 11:00 with an 08:00 to 16:00 day gives f1 08:00 and f2 11:00, so 3 hours
                    // times the rate.
                    if (TransInfo2.Date == TransInfo1.Date)
                    {
                        TimeSpan f1 = (TransInfo1.TimeOfDay < StartSts) ? StartSts : TransInfo1.TimeOfDay;
                        TimeSpan f2 = (TransInfo2.TimeOfDay > EndSts) ? EndSts : TransInfo2.TimeOfDay;
                        Total += (f2 - f1).TotalHours * CostPerHour;
                    }
                    else
                    {
                        TimeSpan f1;
                        TimeSpan f2;

                        // First day of a longer request: counts from the start time (no earlier
                        // than starthour) to endhour, and counts nothing if the request starts at
                        // or after endhour. Example: Mon 10:00 with an 08:00 to 16:00 day adds 6
                        // hours.
                        if (TransInfo1.TimeOfDay < EndSts)
                        {
                            f1 = (TransInfo1.TimeOfDay < StartSts) ? StartSts : TransInfo1.TimeOfDay;
                            f2 = EndSts;
                            Total += (f2 - f1).TotalHours * CostPerHour;
                        }

                        // Last day: counts from starthour to the end time, capped at endhour, and
                        // counts nothing if the request ends at or before starthour. Example: Thu
                        // 12:00 adds 4 hours, so Mon 10:00 to Thu 12:00 totals 6 + 2×8 + 4 = 26
                        // hours times the rate.
                        if (TransInfo2.TimeOfDay > StartSts)
                        {
                            f1 = StartSts;
                            f2 = (TransInfo2.TimeOfDay > EndSts) ? EndSts : TransInfo2.TimeOfDay;
                            Total += (f2 - f1).TotalHours * CostPerHour;
                        }
                    }

                    // The entry is overwritten with the running Total after every row, so it ends
                    // holding the employee's full sum. An employee whose rows are all skipped gets
                    // no entry.
                    if (!ReadDic.ContainsKey(empid))
                    {
                        ReadDic.Add(empid, 0);
                    }
                    ReadDic[empid] = Total;
                }
                MyRead.Close();
            }
            catch { }
            return ReadDic;
        }
        /// <summary>
        /// Groups the start and end of each accepted request by employee id, in the order the rows
        /// are returned. The inner joins leave out requests whose employee is missing from
        /// employees or has no matching hrattsystems row. Any exception returns what was grouped so
        /// far.
        /// </summary>
        public static Dictionary<string, List<Tuple<DateTime, DateTime>>> getVacationsDD()
        {
            Dictionary<string, List<Tuple<DateTime, DateTime>>> ReadDic = new();
            try
            {
                MySQLClass.cmd1.CommandText = @" SELECT empid,transinfo1 as 'start',transinfo2 as 'end',hrsys.computevac " + Environment.NewLine +
                            @" FROM employees AS emp JOIN VacationsDays AS vac " + Environment.NewLine +
                            @" ON emp.employeeid = vac.empid " + Environment.NewLine +
                            @" JOIN hrattsystems AS hrsys ON emp.attendanceid = hrsys.sysid " + Environment.NewLine +
                            @" WHERE vac.accepted = 1" + Environment.NewLine +
                            @" ORDER BY empid;" + Environment.NewLine;
                MySql.Data.MySqlClient.MySqlDataReader MyRead = MySQLClass.cmd1.ExecuteReader();

                string key = "";
                while (MyRead.Read())
                {
                    key = MyRead.GetValue<string>(0);
                    if (!ReadDic.ContainsKey(key))
                    {
                        ReadDic.Add(key, new List<Tuple<DateTime,DateTime>>());
                    }
                    ReadDic[key].Add(new Tuple<DateTime, DateTime>(MyRead.GetDateTime(1), MyRead.GetDateTime(2)));
                }
                MyRead.Close();
            }
            catch { }
            return ReadDic;
        }
        /// <summary>
        /// Lists, per employee, the start date of each accepted request as dd-mm-yyyy text. Unlike
        /// getAllVacsDic, duplicate days are kept and no type is attached. If a MySqlException is
        /// thrown, the partly filled dictionary is returned.
        /// </summary>
        public static Dictionary<string, List<string>> getAllVacsDicToEmp()
        {
            Dictionary<string, List<string>> ReadDic = new();
            try
            {
                MySQLClass.cmd1.CommandText = @"SELECT vac.EmpID,DATE_FORMAT(vac.TransInfo1, '%d-%m-%Y') " +
                                              " FROM employees AS emp JOIN VacationsDays AS vac " +
                                              " ON emp.employeeid = vac.empid " +
                                              "where accepted = 1;";
                MySql.Data.MySqlClient.MySqlDataReader MyRead = MySQLClass.cmd1.ExecuteReader();

                string empid = "";
                while (MyRead.Read())
                {
                    empid = MyRead.GetValue<string>(0);
                    if (!ReadDic.ContainsKey(empid))
                    {
                        ReadDic.Add(empid, new List<string>());
                    }

                    ReadDic[empid].Add(MyRead.GetValue<string>(1));
                }
                MyRead.Close();
                return ReadDic;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return ReadDic;
        }

        /// <summary>
        /// Builds a balance table, one row for each employee whose highest-id employeeslog row has
        /// eopname '0'. Each row shows the opening balance VacNormal, the scheme's numvacday, their
        /// sum, the count of the employee's requests that pass the status and year tests, and the
        /// sum minus that count. Each counted request subtracts one, whatever its length. The LEFT
        /// JOIN keeps employees with no such requests, whose count is 0, so their remainder is the
        /// full sum.
        /// </summary>
        public static DataTable AllEmpoyeeLog()
        {
            // The current year is placed into the SQL text as a literal. IFNULL makes a request
            // with a NULL status count as accepted, and a NULL timestamp count as falling in this
            // year.
            string now = DateTime.Now.Year.ToString();
            MySQLClass.cmd1.CommandText = $@"
SELECT e.employeeid 'الرقم',e.employeestring AS 'اسم الموظف',DATE_FORMAT(emplog.edate,'%Y-%m-%d') AS  'بدأ العمل',
emplog.VacNormal AS 'اجازات افتتاحي',
hr.`numvacday` AS 'أيام الاجازات',
emplog.VacNormal + hr.`numvacday` 'مجموع الاجازات',
COUNT(vc.`empid`) AS 'اجازات المأخوذة',
emplog.VacNormal + hr.`numvacday` - COUNT(vc.`empid`) AS 'المتبقي'

FROM employeeslog AS emplog JOIN employees AS e ON emplog.empid = e.employeeid

JOIN hrattsystems AS hr ON hr.`sysid` = e.`attendanceid`

LEFT JOIN vacationsdays AS vc ON e.`employeeid` = vc.`empid` 
AND IFNULL(accepted,'1') = '1' AND IFNULL(YEAR(vc.`transinfo1`),'{now}') = '{now}' AND IFNULL(YEAR(vc.`transinfo2`),'{now}') = '{now}'

WHERE emplog.id IN (SELECT MAX(empselc.id) FROM employeeslog AS empselc GROUP BY empselc.empid )
AND emplog.`eopname` = '0'

GROUP BY e.employeeid
ORDER BY e.employeeid
                ";
            DataTable dataTable = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            adapter.Fill(dataTable);
            return dataTable;
        }
        /// <summary>
        /// Lists one employee's requests of one type, newest end first. Each row has formatted
        /// dates and times, a type label, a duration, and a status label: one for accepted 0, one
        /// for 1, and a third for any other value.
        /// </summary>
        public static DataTable AllvacsDay(string EmpId, string type)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT DATE_FORMAT(TransInfo1,'%Y-%m-%d') AS 'من تاريخ',TIME_FORMAT(TIME(TransInfo1),'%H:%i') AS 'من الساعة', " +
                               @"DATE_FORMAT(TransInfo2,'%Y-%m-%d') AS 'إلى تاريخ',TIME_FORMAT(TIME(TransInfo2),'%H:%i') AS 'إلى الساعة', " +
                               @"if(type = 'Def','إجازة عادية',if(type = 'Sick','إجازة مرضية','عطلة خاصة')) AS 'نوع الإجازة'," +
                               @"TIME_FORMAT(TIMEDIFF(TransInfo2,TransInfo1),'%H:%i') AS 'فترة الاجازة',if(accepted = 0,'جديد',if(accepted = 1,'قبول','رفض')) as 'الحالة' " +
                               @" From vacationsdays where empid = @EmpId AND type = @type " +
                               @" ORDER BY TransInfo2 DESC,TransInfo1 DESC;";
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@type", type ?? "");
            DataTable dataTable = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            adapter.Fill(dataTable);
            return dataTable;
        }
        /// <summary>
        /// Same listing across employees. A blank EmpId or type drops that filter, while the range
        /// on the start date is always applied, inclusive at both ends. The raw accepted value and
        /// the cause are returned after the labelled columns.
        /// </summary>
        public static DataTable AllvacsDayBetween(string EmpId, string date1, string date2, string type)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = " SELECT vac.EMPID,e.EmployeeString AS 'اسم الموظف', DATE_FORMAT(TransInfo1,'%Y-%m-%d') AS 'من تاريخ',TIME_FORMAT(TIME(TransInfo1),'%H:%i') AS 'من الساعة', " +
                   @"DATE_FORMAT(TransInfo2,'%Y-%m-%d') AS 'إلى تاريخ',TIME_FORMAT(TIME(TransInfo2),'%H:%i') AS 'إلى الساعة', " +
                   @"if(vac.type = 'Def','إجازة عادية',if(vac.type = 'Sick','إجازة مرضية','عطلة خاصة')) AS 'نوع الإجازة'," +
                   @"TIME_FORMAT(TIMEDIFF(TransInfo2,TransInfo1),'%H:%i') AS 'فترة الاجازة',if(accepted = 0,'جديد',if(accepted = 1,'قبول','رفض')) as 'الحالة',accepted,cause " +
                   @" From vacationsdays as vac join employees as e on e.employeeid = vac.empid " +
                   @" WHERE " + (string.IsNullOrWhiteSpace(EmpId) ? "" : " vac.empid = @EmpId AND ") + " DATE(vac.TransInfo1) Between DATE(@date1) AND DATE(@date2) " + (string.IsNullOrWhiteSpace(type) ? "" : " AND vac.type = @type ") +
                   @" ORDER BY TransInfo2 DESC, TransInfo1 DESC; ";
            // All four parameters are bound even when their filters are left out of the text;
            // parameters the SQL does not use have no effect.
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);
            MySQLClass.cmd1.Parameters.AddWithValue("@type", type ?? "");
            DataTable dataTable = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            adapter.Fill(dataTable);
            return dataTable;
        }
        /// <summary>
        /// Counts one employee's requests of one type, of any status, that start between date1 and
        /// date2, and returns the count as text; "0" remains only if the reader yields no row.
        /// </summary>
        public static string getcount(string EmpId, string date1, string date2, string type)
        {
            string toreturn = "0";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT COUNT(EMPID) From vacationsdays where empid = @EmpId AND DATE(TransInfo1) Between DATE(@date1) AND DATE(@date2) AND type = @type;";
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);
            MySQLClass.cmd1.Parameters.AddWithValue("@type", type ?? "");
            MySql.Data.MySqlClient.MySqlDataReader MyRead = MySQLClass.cmd1.ExecuteReader();
            if (MyRead.Read())
            {
                toreturn = MyRead.GetValue<string>(0);
            }
            MyRead.Close();
            return toreturn;
        }
    }
}
