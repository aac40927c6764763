/*
 * Computes and stores a monthly weighted evaluation score per employee in employeesreport.
 * CalculateScore sums the active criteria values for one employee-month into Score but writes
 * nothing; insert then stores EmpID, month and Score. Delete and UpdateEmpId act on all rows of
 * one employee id. All statements share MySQLClass.cmd1.
 */
using GARDETIA.Classes.Database;
using System;
using System.Linq;

namespace GARDETIA.Classes
{
    class EmployeesReport
    {
        public string EmpID { get; set; }
        public int month { get; set; }
        public double Score { get; set; }
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@month", month);
                MySQLClass.cmd1.Parameters.AddWithValue("@Score", Score);
                // Values are positional, in the table's column order.
                MySQLClass.cmd1.CommandText = "INSERT INTO employeesreport VALUES (@EmpID,@month,@Score);";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        public static bool Delete(String EmpID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.CommandText = "Delete From employeesreport  WHERE EmployeeId = @EmpID; ";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }

            return false;
        }
        public static bool UpdateEmpId(string NewEmpId, string OldId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@NewEmpId", NewEmpId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@OldId", OldId ?? "");
                MySQLClass.cmd1.CommandText = "UPDATE employeesreport SET "
                + " EmployeeId = @NewEmpId "
                + " WHERE EmployeeId = @OldId;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Fills EmpID, month and Score on this object. Returns true on success even when no
        /// evaluation exists, and false on a MySqlException.
        /// </summary>
        public bool CalculateScore(String EmpId, int month)
        {
            try
            {
                MySql.Data.MySqlClient.MySqlDataReader MyReader2;
                bool FoundEval = false;
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@month", month);
                // The isActive test in WHERE drops details whose criterion is inactive or missing.
                MySQLClass.cmd1.CommandText = "Select ParWieght, ParValue from employeesevaluationdetails as t1 " +
                                              "LEFT JOIN employeesevaluationpar as t2 ON t1.ParId = t2.ParId " +
                                              "where EmployeeId = @EmpId and Month = @month and isActive = 'Y' ;";
                MyReader2 = MySQLClass.cmd1.ExecuteReader();
                Score = 0;
                try
                {
                    while (MyReader2.Read())
                    {
                        FoundEval = true;
                        // Each criterion adds its weight times its value divided by 100. Example:
                        // weight 40 with value 80 adds 32, and weight 60 with value 50 adds 30,
                        // giving a Score of 62.
                        Score += MyReader2.GetDouble(0) * MyReader2.GetDouble(1) / 100;
                    }
                }
                finally
                {
                    // Closed in finally so the shared command is freed even if reading fails.
                    MyReader2.Close();
                }
                this.EmpID = EmpId;
                this.month = month;
                // A Score of -1 marks an employee-month with no active evaluation rows, distinct
                // from a real score of 0.
                if (FoundEval) Score = Score;
                else Score = -1;
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
    }
}
