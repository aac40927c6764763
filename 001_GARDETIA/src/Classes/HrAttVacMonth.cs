/*
 * Records vacation quantities per employee and date in HrAttVacMonth and builds a summary of days
 * earned against days taken. Rows are identified by the EmpId and TDate pair, so update and delete
 * match on both and need TDate formatted the same way insert wrote it.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public class HrAttVacMonth
    {
        /// <summary>
        /// The composite key allows one row per employee per date; a second insert for the same
        /// pair fails and insert returns false.
        /// </summary>
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS HrAttVacMonth (EmpId VARCHAR(30) NOT NULL,TDate DATE NOT NULL,IdBand VARCHAR(30),Quantity Double,PRIMARY KEY(EmpId,TDate)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        public String EmpId { get; set; }
        public DateTime TDate { get; set; }
        public String IdBand { get; set; }
        public Double Quantity { get; set; }

        public HrAttVacMonth()
        {
            EmpId = "";
            IdBand = "1";
            TDate = DateTime.Now;
            Quantity = 0;
        }

        public Boolean insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText =
                    "INSERT INTO HrAttVacMonth(EmpId,IdBand,TDate,Quantity) " +
                    " VALUES ( @EmpId,@IdBand,@TDate,@Quantity);";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@IdBand", IdBand);
                MySQLClass.cmd1.Parameters.AddWithValue("@TDate", TDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Only IdBand and Quantity change, because the key columns select the row; moving a record
        /// to another date needs delete then insert.
        /// </summary>
        public Boolean update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText =
                    "UPDATE HrAttVacMonth SET IdBand = @IdBand, Quantity = @Quantity " +
                    "WHERE EmpId = @EmpId AND TDate = @TDate;";
                MySQLClass.cmd1.Parameters.AddWithValue("@IdBand", IdBand);
                MySQLClass.cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@TDate", TDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        public static Boolean delete(String EmpId, DateTime TDate)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "Delete from HrAttVacMonth WHERE EmpId = @EmpId AND TDate = @TDate;";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@TDate", TDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException sqlex)
            {

            }
            return false;
        }
        /// <summary>
        /// Builds one row per employee from employeeslog rows with eopname '0', linked to
        /// hrattsystems through attendanceid. Days worked are divided by 365 and multiplied by
        /// numvacday: 730 days with numvacday 21 gives 2 years and 42 days earned. Days taken are
        /// the sum of all the employee's HrAttVacMonth quantities; with no such rows the LEFT JOIN
        /// yields null, which IFNULL turns into 0. An error leaves the table empty.
        /// </summary>
        public static DataTable DTVacations()
        {
            DataTable dt = new DataTable();
            try
            {
                MySQLClass.cmd1.CommandText = @" 
                        SELECT emp.`employeeid` AS 'رقم الموظف',emp.`employeestring` AS 'اسم الموظف',DATE_FORMAT(emplog.edate, '%Y-%m-%d') AS 'تاريخ بداية العمل',DATEDIFF(NOW(), emplog.edate) AS 'مدة العمل',
                        DATEDIFF(NOW(), emplog.edate)/365 AS 'بالسنوات',(DATEDIFF(NOW(), emplog.edate)/365) * hrsys.numvacday AS 'الاجازات المستحقة',IFNULL(SUM(hrvac.Quantity),0) AS 'الاجازات المأخوذة'
                        FROM employees AS emp JOIN employeeslog AS emplog
                        ON emp.`employeeid` = emplog.`empid`
                        LEFT JOIN hrattvacmonth AS hrvac ON hrvac.`EmpId` = emp.`employeeid`
                        JOIN hrattsystems AS hrsys ON hrsys.sysid = emp.attendanceid
                        WHERE emplog.eopname = '0'
                        GROUP BY emp.`employeeid`
                     ";
                MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
                da.Fill(dt);
            }
            catch (Exception ex) { }
            return dt;
        }
    }
}
