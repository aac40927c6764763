/*
 * Keeps a history of employee contract and salary events in the employeeslog table. StrQuery holds
 * the table's creation statement. insert appends one event and stores its generated id, and Delete
 * removes an event by id. getLogs returns the history, joined with employee names and attendance
 * systems, as a DataTable for display. All statements run on the shared MySQLClass.cmd1 command.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace GARDETIA.Classes
{
    public class EmployeesLog
    {
        /// <summary>
        /// Defines a MyISAM table with an auto-increment Id. Because of IF NOT EXISTS, running it
        /// when the table already exists does nothing.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS " +
            "EmployeesLog " +
            "(Id BIGINT AUTO_INCREMENT," +
            "EmpID VARCHAR(30)," +
            "EOpName VARCHAR(30)," +
            "EDate DATETIME," +
            "EValue double," +
            "VacNormal double," +
            "VacSick double," +
            "PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        public long Id { get; set; }
        public string EmpID { get; set; }
        /// <summary>
        /// Event code: getLogs shows 0 as a contract start, 1 as a contract end and any other value
        /// as a salary change.
        /// </summary>
        public string EOpName { get; set; }
        public DateTime EDate { get; set; }
        /// <summary>
        /// Amount recorded with the event; getLogs shows it under the salary column.
        /// </summary>
        public double EValue { get; set; }
        public double VacNormal { get; set; }
        public double VacSick { get; set; }
        public EmployeesLog()
        {
            EmpID = EOpName = "";
            EDate = DateTime.Now;
        }

        /// <summary>
        /// Returns false on any exception, leaving Id unchanged.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@EOpName", EOpName ?? "");
                // Sent as text in HelperVars.DateTimeFormat rather than as a DateTime value.
                MySQLClass.cmd1.Parameters.AddWithValue("@EDate", EDate.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@EValue", EValue);
                MySQLClass.cmd1.Parameters.AddWithValue("@VacNormal", VacNormal);
                MySQLClass.cmd1.Parameters.AddWithValue("@VacSick", VacSick);
                MySQLClass.cmd1.CommandText = "INSERT INTO employeeslog(EmpID,EOpName,EDate,EValue,VacNormal,VacSick) " +
                   "VALUES (@EmpID,@EOpName,@EDate," +
                   "@EValue,@VacNormal,@VacSick);";
                // Both statements run in one batch, so ExecuteScalar returns the id generated by
                // this insert.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch
            { }
            return false;
        }

        public static bool Delete(String ID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID ?? "");
                MySQLClass.cmd1.CommandText = " Delete From employeeslog  WHERE id = @ID; ";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch {}

            return false;
        }
        public static DataTable getLogs(String EmpId)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            // The inner joins drop log rows whose employee or attendance system is missing, and
            // the columns get Arabic display aliases. An empty EmpId adds no filter and lists
            // every employee's events, newest id first.
            MySQLClass.cmd1.CommandText = " SELECT id,emp.employeestring AS 'اسم الموظف',IF(eopname = 0 ,'بداية عقد عمل',IF(eopname = 1 ,'نهاية عقد عمل','تغيير الراتب')) AS 'الحركة',DATE_FORMAT(eDate,'%Y-%m-%d') AS 'التاريخ',evalue AS 'الراتب',hrsys.`systype`,hrsys.`costbymonth` \r\n"
                                           + " FROM employeeslog AS emplog JOIN employees AS emp\r\n" +
                                             " ON emp.`employeeid` = emplog.empid\r\n" +
                                             " JOIN hrattsystems AS hrsys ON hrsys.`sysid` = emp.`attendanceid` \r\n" +
                                             ((EmpId == "")? " " : " WHERE EmpId = @EmpId "  )+ "\r\n" +
                                             " ORDER BY id desc; " + "\r\n";
            DataTable dt = new DataTable();
            // The adapter runs the command built above and fills dt with its result columns.
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            da.Fill(dt);
            return dt;


        }
    }
}
