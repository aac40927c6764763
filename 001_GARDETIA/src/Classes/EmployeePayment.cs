/*
 * Records hours worked per employee per day in employeepayment, and builds the lists and report
 * tables that read this data back, joined with employees, projects, accounts and the money tables.
 * Every method sets CommandText and parameters on the shared MySQLClass.cmd1 before executing, so
 * calls must not overlap. Instance methods write or load one row keyed by Id. The static methods
 * return either EmployeePayment objects for one day or DataTables for a month or a date range,
 * with the amount owed derived as hours times hourly cost.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One day's work entry. MoneyId links it to a money row. EmpNameDump is filled only by
    /// AllEmployeesPayment; insert and update never write it.
    /// </summary>
    public class EmployeePayment
    {
        public Int64 Id { get; set; }
        public String EmployeeId { get; set; }
        public double NoHour { get; set; }
        public String WorkPlace { get; set; }
        public double Cost { get; set; }
        public DateTime MDate { get; set; }
        public Int64 MoneyId { get; set; }
        public String EmpNameDump { get; set; }

        public EmployeePayment()
        {

            EmployeeId = "0";
            NoHour = 0;
            WorkPlace = "";
            Cost = 0;
            EmpNameDump = "";
            MoneyId = 0;
            MDate = DateTime.Now;
        }
        public bool insert()
        {
            try
            {
                // NoHour and Cost are concatenated with the invariant culture's ToString(), so 7.5
                // stays '7.5' in the SQL text whatever the current culture is.
                MySQLClass.cmd1.CommandText = " INSERT INTO employeepayment (EmployeeId,NoHour,WorkPlace,Cost,MDate,MoneyId) VALUES (?EmployeeId, '" + NoHour.ToString(CultureInfo.InvariantCulture) + "', ?WorkPlace, '" + Cost.ToString(CultureInfo.InvariantCulture) + "',  '" + MDate.ToString(HelperVars.DateOnlyFormat) + "',  '" + MoneyId.ToString() + "');";
                // LAST_INSERT_ID() in the same batch returns the new key, which ExecuteScalar
                // stores in Id.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmployeeId", EmployeeId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WorkPlace", WorkPlace ?? ""));
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
                // A MySqlException yields false; any other exception type reaches the caller.
                return false;

            }
            return false;

        }
        public bool update()
        {
            try
            {
                // Overwrites every stored column of the row with this Id. The affected-row count
                // is not checked, so a missing row still returns true.
                MySQLClass.cmd1.CommandText = " UPDATE employeepayment SET "
                    + " EmployeeId = ?EmployeeId, "
                    + " NoHour = '" + NoHour.ToString(CultureInfo.InvariantCulture) + "', "
                    + " WorkPlace = ?WorkPlace, "
                    + " Cost = '" + Cost.ToString(CultureInfo.InvariantCulture) + "', "
                    + " MDate = '" + MDate.ToString(HelperVars.DateOnlyFormat) + "', "
                    + " MoneyId = '" + MoneyId.ToString() + "' "
                    + " WHERE Id = '" + Id + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmployeeId", EmployeeId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WorkPlace", WorkPlace ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                    return false;
            }

            return false;
        }
        public bool delete()
        {
            try
            {
                // Removes only the employeepayment row keyed by Id; the money row named by MoneyId
                // is not touched by this statement.
                MySQLClass.cmd1.CommandText = "DELETE FROM employeepayment WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {
                    return false;
            }

            return false;
        }
        /// <summary>
        /// Copies the matching row into this instance by ordinal, in the order Id, EmployeeId,
        /// NoHour, WorkPlace, Cost, MDate, MoneyId. With no match, the fields keep their old
        /// values.
        /// </summary>
        public void retreiveEmployeePayment(string ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM employeepayment"
                + " WHERE ID = ?ID"
                + " LIMIT 1;";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
            if (myReader.Read())
            {
                Id = myReader.GetInt64(0);
                EmployeeId = myReader.GetValue<string>(1);
                NoHour = myReader.GetDouble(2);
                WorkPlace = myReader.GetValue<string>(3);
                Cost = myReader.GetDouble(4);
                MDate = myReader.GetDateTime(5);
                MoneyId = myReader.GetInt64(6);
            }
            myReader.Close();
        }
        /// <summary>
        /// Returns one entry per employee for the given day, including employees with no entry that
        /// day. The LEFT JOIN keeps those employees, and IFNULL gives them Id 0, Cost from
        /// employees.costperhour, NoHour 0, WorkPlace '' and MoneyId 0. An employee with several
        /// entries on that day appears once per entry.
        /// </summary>
        public static List<EmployeePayment> AllEmployeesPayment(string date)
        {
            List<EmployeePayment> li = new List<EmployeePayment>();
            // The date test sits in the ON clause rather than in a WHERE, so employees without a
            // matching entry are kept instead of filtered out.
            MySQLClass.cmd1.CommandText = " SELECT IFNULL(empp.id,'0'),emp.employeeid,emp.employeestring,IFNULL(empp.Cost,emp.costperhour),IFNULL(empp.NoHour,'0'),IFNULL(empp.WorkPlace,''),IFNULL(empp.moneyid,'0') " +
                " FROM employees AS emp LEFT JOIN employeepayment AS empp " +
                " ON emp.employeeid = empp.EmployeeId AND " +
                " DATE(IFNULL(MDATE,?date)) = DATE(?date);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?date", date ?? ""));
            MySqlDataReader myReader1 = MySQLClass.cmd1.ExecuteReader();
            while (myReader1.Read())
            {
                EmployeePayment EMP = new EmployeePayment();
                EMP.Id = myReader1.GetInt64(0);
                EMP.EmployeeId = myReader1.GetValue<string>(1);
                EMP.EmpNameDump = myReader1.GetValue<string>(2);
                EMP.Cost = myReader1.GetDouble(3);
                EMP.NoHour = myReader1.GetDouble(4);
                EMP.WorkPlace = myReader1.GetValue<string>(5);
                EMP.MoneyId = myReader1.GetInt64(6);
                li.Add(EMP);
            }

            myReader1.Close();
            return li;
        }
        /// <summary>
        /// Returns entries in the same month and year as date; the inner join leaves out employees
        /// without entries. The amount column multiplies hours by cost, so 8 hours at 12.5 gives
        /// 100. WorkPlace is looked up in projects to show the project name, or '' when no project
        /// matches. When EmpId is blank, no WHERE is added and every employee is listed.
        /// </summary>
        public static DataTable AllEmployeesPaymentDGV(string date, string EmpId)
        {

            MySQLClass.cmd1.CommandText = " SELECT emp.employeeid AS 'رقم الموظف',emp.employeestring as 'اسم الموظف', DATE_FORMAT(MDATE,'%Y-%m-%d') AS 'التاريخ',IFNULL(projectstring,'') AS 'الورشة',IFNULL(empp.Cost,'') AS 'سعر الساعة' " + System.Environment.NewLine +
                                          " ,IFNULL(empp.NoHour,'0') AS 'عدد الساعات',IFNULL(empp.NoHour * empp.Cost,0) AS 'المبلغ' " + System.Environment.NewLine +
                                          " FROM employees AS emp JOIN employeepayment AS empp ON emp.employeeid = empp.EmployeeId " + System.Environment.NewLine +

                                          " AND MONTH(IFNULL(MDATE,?date)) = MONTH(?date) " + System.Environment.NewLine +
                                          " AND YEAR(IFNULL(MDATE,?date)) = YEAR(?date) " + System.Environment.NewLine +
                                          " LEFT JOIN projects ON projects.projectid = empp.WorkPlace " + System.Environment.NewLine +
                                          (string.IsNullOrWhiteSpace(EmpId) ? " ": " WHERE EMP.employeeid = ?EmpId;") ;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?date", date ?? ""));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpId", EmpId ?? ""));

            DataTable di = new DataTable();
            MySqlDataAdapter dda1 = new MySqlDataAdapter(MySQLClass.cmd1);
            dda1.Fill(di);
            return di;
        }
        /// <summary>
        /// Builds a per-entry attendance report. Each row holds one payment entry with its weekday
        /// label, its hours (C5) and the positive amount of its money detail (C6). It also holds
        /// the employee's total hours (C7) and total cost (C8), the money paid out to the
        /// employee's account (C9), and the balance C10 = C8 - C9. When either bound is blank, none
        /// of the date filters is applied.
        /// </summary>
        public static DataTable AttendanceData(string from, string to)
        {
            string newline = System.Environment.NewLine;
            // Parameters are bound from the original from and to values before from is reused
            // below to hold the WHERE fragment. Moving these lines after that reassignment would
            // bind SQL text instead of the date.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dateFrom", from ?? ""));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dateTo", to ?? ""));
            // Derived table NHour sums per employee SUM(nohour) and SUM(cost * nohour). For
            // example, entries of 8 hours at 10 and 6 hours at 12 give SumHour 14 and TotCost 152.
            string noHour = " JOIN ( " + newline +
                " SELECT employeeid, SUM(nohour) AS SumHour,SUM(cost * nohour) AS TotCost FROM employeepayment AS emppay " + newline +

                (string.IsNullOrWhiteSpace(from) || string.IsNullOrWhiteSpace(to) ? "" : " WHERE DATE(mdate) BETWEEN DATE(?dateFrom) AND DATE(?dateTo) ") + newline +
                " GROUP BY employeeid " + newline +
                " ) AS NHour ON NHour.employeeid = emppay.employeeid" + newline;

            // Derived table acc gives per account the absolute value of sum(moneypos) minus
            // sum(moneyneg), over money of type MoneyOut, whose enum name is written into the SQL
            // as a quoted literal. With 100 positive and 0 negative, MInTot is 100, so the example
            // above gives C10 = 152 - 100 = 52. The LEFT JOIN keeps employees with no payouts, and
            // C9 falls back to '0'.
            string MOutTot = " LEFT JOIN ( " + newline +
                " SELECT mdet.theaccountid,IFNULL(ABS(SUM(mdet.moneypos)-SUM(mdet.moneyneg)),0) AS MInTot " + newline +
                " FROM money AS m JOIN moneydet AS mdet ON m.moneyid=mdet.moneyid " + newline +
                " WHERE m.moneytype = '" + Enums.MoneyType.MoneyOut + "' " + (string.IsNullOrWhiteSpace(from) || string.IsNullOrWhiteSpace(to) ? "" : " AND DATE(moneydate) BETWEEN DATE(?dateFrom) AND DATE(?dateTo) ") + " GROUP BY theaccountid " + newline +
                " ) AS acc ON acc.theaccountid = ac.accountid " + newline;

            // The blank tests inside noHour and MOutTot have already read the original from value;
            // only after that is from replaced here by the WHERE clause.
            if ((!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to)))
            {
                from = " Where emppay.mdate BETWEEN Date(?dateFrom) AND Date(?dateTo) ";
            }
            else
            {
                from = "";
            }
            // The nested IF compares the %W day name with six weekday names; any other value,
            // which leaves only Friday, gets the last label. Only money detail rows with moneypos
            // != 0 are joined, and accounts are matched by employeeid to reach the payout total.
            // Rows are ordered by employee name, newest date first.
            MySQLClass.cmd1.CommandText = " SELECT emp.employeestring AS C1,emppay.employeeid AS C2,DATE_FORMAT(emppay.mdate,'%Y-%m-%d') AS C3,IF(DATE_FORMAT(emppay.mdate, '%W') = 'Saturday','السبت',IF(DATE_FORMAT(emppay.mdate, '%W') = 'Sunday','الأحد',IF(DATE_FORMAT(emppay.mdate, '%W') = 'Monday','الإثنين',IF(DATE_FORMAT(emppay.mdate, '%W') = 'Tuesday','الثلاثاء',IF(DATE_FORMAT(emppay.mdate, '%W') = 'Wednesday','الأربعاء',IF(DATE_FORMAT(emppay.mdate, '%W') = 'Thursday','الخميس','الجمعة')))))) AS C4, " + newline +
                " emppay.nohour AS C5,mdet.moneypos AS C6,NHour.SumHour AS C7,NHour.TotCost AS C8,IFNULL(acc.MInTot,'0') AS C9,(SELECT (C8)) - (SELECT (C9)) AS C10 " + newline +
                " FROM employeepayment AS emppay JOIN employees AS emp " + newline +
                " ON emppay.employeeid = emp.employeeid " + newline +
                " JOIN money AS m ON m.moneyid = emppay.moneyid " + newline +
                " JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND mdet.moneypos != 0 " + newline +
                " JOIN accounts AS ac ON ac.employeeid = emppay.employeeid " + newline +
                noHour + MOutTot + from + newline +
                " ORDER BY emp.EmployeeString,emppay.mdate DESC;" + newline;
            DataTable di = new DataTable();
            MySqlDataAdapter dda1 = new MySqlDataAdapter(MySQLClass.cmd1);
            dda1.Fill(di);
            return di;
        }
        /// <summary>
        /// Summarizes the same joins per employee: C3 is total hours and C4 the total positive
        /// money amount. The date range applies only when both bounds are non-blank. As in
        /// AttendanceData, parameters are bound before from is overwritten with the WHERE fragment.
        /// </summary>
        public static DataTable AttendanceGeneralData(string from, string to)
        {
            string newline = System.Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dateFrom", from ?? ""));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dateTo", to ?? ""));



            if ((!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to)))
            {
                from = " Where emppay.mdate BETWEEN Date(?dateFrom) AND Date(?dateTo) ";
            }
            else
            {
                from = "";
            }
            MySQLClass.cmd1.CommandText = " SELECT emppay.employeeid AS C1,emp.employeestring AS C2," + newline +
               " SUM(emppay.nohour) AS C3,SUM(mdet.moneypos) AS C4 " + newline +
                " FROM employeepayment AS emppay JOIN employees AS emp " + newline +
                " ON emppay.employeeid = emp.employeeid " + newline +
                " JOIN money AS m ON m.moneyid = emppay.moneyid " + newline +
                " JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid AND mdet.moneypos != 0 " + newline +
                " JOIN accounts AS ac ON ac.employeeid = emppay.employeeid " + newline +
                from + newline +
                " GROUP BY emppay.employeeid ORDER BY emp.EmployeeString,emppay.mdate DESC;" + newline;
            DataTable di = new DataTable();
            MySqlDataAdapter dda1 = new MySqlDataAdapter(MySQLClass.cmd1);
            dda1.Fill(di);
            return di;
        }
    }
}
