/*
 * Records each employee's monthly evaluation outcome in employeesevaluationresults: a numeric
 * Result plus positive and negative remarks, keyed by employee id and month. Instance methods
 * insert, update or delete one employee-month row. The static methods either delete or re-key all
 * rows of an employee, or read evaluation data for display. The report readers fill a
 * caller-supplied DataTable with id, name and score columns. They use right joins so that every
 * matching employee appears even without evaluation data. GetEmployeesAvgEval then rewrites the
 * score column with an average over a month range. Everything runs on the shared MySQLClass.cmd1
 * command.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARDETIA.Classes
{
    public class EmployeesEvaluationResults
    {
        public string EmpID { get; set; }
        public double Result { get; set; }
        public string Pos { get; set; }
        public string Neg { get; set; }
        /// <summary>
        /// Month key; together with EmpID it identifies one row.
        /// </summary>
        public int month { get; set; }
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@month", month);
                MySQLClass.cmd1.Parameters.AddWithValue("@Result", Result);
                MySQLClass.cmd1.Parameters.AddWithValue("@Pos", Pos ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Neg", Neg ?? "");
                // Values are positional, so their order must match the table's column order.
                MySQLClass.cmd1.CommandText = "INSERT INTO employeesevaluationresults VALUES (@EmpID,@month,@Result,@Pos,@Neg);";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Removes every month's result for the employee, unlike the instance Delete, which removes
        /// a single month.
        /// </summary>
        public static bool Delete(String EmpID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.CommandText = "Delete From employeesevaluationresults  WHERE EmployeeId = @EmpID; ";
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
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", this.EmpID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@month", this.month);
                MySQLClass.cmd1.CommandText = "DELETE FROM employeesevaluationresults WHERE EmployeeID = @EmpID and month = @month ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }

            return false;
        }
        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Result", Result);
                MySQLClass.cmd1.Parameters.AddWithValue("@Pos", Pos ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Neg", Neg ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@month", month);
                MySQLClass.cmd1.CommandText = "UPDATE employeesevaluationresults SET " +
                    "Result = @Result, Positives = @Pos, " +
                    "Negatives = @Neg " +
                    "WHERE EmployeeId = @EmpID and Month = @month ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Moves all result rows from OldId to NewEmpId, so the rows stay attached when an
        /// employee's id changes.
        /// </summary>
        public static bool UpdateEmpId(string NewEmpId, string OldId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@NewEmpId", NewEmpId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@OldId", OldId ?? "");
                MySQLClass.cmd1.CommandText = "UPDATE employeesevaluationresults SET "
                + " EmployeeId = @NewEmpId "
                + " WHERE EmployeeId = @OldId;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }

        /// <summary>
        /// Returns one entry per active criterion carrying that employee-month's value, so the list
        /// matches the active criteria even when nothing has been entered.
        /// </summary>
        public static List<EmployeesEvaluationDetails> AllEvaluationDetails(String EmpId, int month)
        {
            List<EmployeesEvaluationDetails> answerList = new List<EmployeesEvaluationDetails>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@month", month);
            // The employee and month tests sit in the ON clause rather than in WHERE. Criteria
            // without a matching detail row therefore still come back, with NULL values, instead
            // of being dropped. Example: three active criteria with a value stored only for ParId
            // 1 yield three entries, two of them with ParValue 0.
            MySQLClass.cmd1.CommandText = "Select t1.ParId , ParWieght, ParValue,ParDescription , ParString " +
                "from employeesevaluationpar as t1 " +
                "Left JOIN employeesevaluationdetails as t2 ON t1.ParId = t2.ParId " +" and (EmployeeId= @EmpId or EmployeeId IS NULL) and (month = @month or month is null) " +
                "where t1.isActive = 'Y' ;";
            MySql.Data.MySqlClient.MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            while (MyReader2.Read())
            {
                EmployeesEvaluationDetails answer = new EmployeesEvaluationDetails();
                answer.ParString = MyReader2["ParString"] as string;
                answer.ParId = MyReader2.GetInt32(MyReader2.GetOrdinal("ParId"));
                answer.ParWieght = MyReader2.GetDouble(MyReader2.GetOrdinal("ParWieght"));
                answer.Description = MyReader2["ParDescription"] as string;
                int ParValue = MyReader2.GetOrdinal("ParValue");
                // NULL means no value was entered for this criterion, and it is reported as 0.
                if (MyReader2.IsDBNull(ParValue))
                    answer.ParValue = 0;
                else
                    answer.ParValue = MyReader2.GetDouble(ParValue);
                answerList.Add(answer);
            }
            MyReader2.Close();
            return answerList;
        }
        /// <summary>
        /// Never returns null. With no matching row, the object keeps empty remarks and a zero
        /// Result; if several rows match, the last one read wins. EmpID and month on the returned
        /// object are not filled in.
        /// </summary>
        public static EmployeesEvaluationResults GetResultById(String EmpId, int month)
        {
            EmployeesEvaluationResults Result = new EmployeesEvaluationResults();
            Result.Pos = "";
            Result.Neg = "";
            Result.Result = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@month", month);
            MySQLClass.cmd1.CommandText = "Select Positives , Negatives, Result from employeesevaluationresults where EmployeeId= @EmpId and month = @month ;";
            MySql.Data.MySqlClient.MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            while (MyReader2.Read())
            {
                // Each column is checked for NULL separately, so a missing remark keeps its empty
                // default.
                if (!MyReader2.IsDBNull(0))
                    Result.Pos = MyReader2.GetValue<string>(0);
                if (!MyReader2.IsDBNull(1))
                    Result.Neg = MyReader2.GetValue<string>(1);
                if (!MyReader2.IsDBNull(2))
                    Result.Result = MyReader2.GetDouble(2);
            }
            MyReader2.Close();
            return Result;
        }
        /// <summary>
        /// Appends one row per employee to dt: the id, the name and that month's Result as text. dt
        /// must already have three columns that accept these values. Any exception is swallowed,
        /// leaving dt with whatever rows were added before it.
        /// </summary>
        public static void GetEmployeesEval(String PrjId = "",String empId="", String parId="",String month = "", DataTable dt=null)
        {
            MySql.Data.MySqlClient.MySqlDataReader MR = null;
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@month", month ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@empId", empId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId ?? "");
                // The RIGHT JOIN keeps every employee. The month test is in the ON clause, so
                // employees without a result for that month still appear, with IFNULL giving 0.
                // WHERE 1 = 1 lets the optional filters below be appended uniformly with AND.
                MySQLClass.cmd1.CommandText = " SELECT EMP.Employeeid,EMP.EmployeeString,IFNULL(EmpRes.Result,0)  FROM employeesevaluationresults AS EmpRes "
                                           + " RIGHT JOIN employees AS EMP ON EMP.EmployeeId = EmpRes.EmployeeId AND EmpRes.Month = @month "
                                           + " WHERE 1 = 1 ";
                 // An empty empId or PrjId means no filter on that column.
                 if (!empId.Equals(""))
                    MySQLClass.cmd1.CommandText += " AND EMP.EmployeeId = @empId ";
                if (!PrjId.Equals(""))
                    MySQLClass.cmd1.CommandText += " AND EMP.ProjectId = @PrjId ";

                // MySQL places NULLs last in a descending sort, so employees with no result row
                // follow those that have one.
                MySQLClass.cmd1.CommandText += " ORDER BY EmpRes.Result DESC; ";
                MR = MySQLClass.cmd1.ExecuteReader();

                while (MR.Read())
                { 
                    dt.Rows.Add(MR.GetValue<string>(0), MR.GetValue<string>(1), MR.GetDouble(2).ToString());
                }
            }
            catch (Exception)
            { }
            finally
            {
                // Runs even after an exception, so the shared command is not left with an open
                // reader.
                MR?.Close();
            }
        }
        /// <summary>
        /// Same shape as GetEmployeesEval, but scores a single criterion: the third column is the
        /// employee's ParValue for parId in that month.
        /// </summary>
        public static void GetEmployeesDetEval(String PrjId = "", String empId = "", String parId = "", String month = "", DataTable dt = null)
        {
            MySql.Data.MySqlClient.MySqlDataReader MR = null;
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@month", month ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@parId", parId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@empId", empId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId ?? "");
                // The month and ParId conditions are in the ON clause, so every employee still
                // appears, with IFNULL giving 0 when no value was recorded.
                MySQLClass.cmd1.CommandText = " SELECT EMP.EmployeeId , EMP.EmployeeString, IFNULL(ParValue,0)  FROM employeesevaluationdetails  AS t1"
                                           + " RIGHT JOIN employees AS EMP ON t1.EmployeeId = EMP.EmployeeId "
                                           + " AND MONTH = @month AND ParId = @parId WHERE 1 = 1 ";
                if (!empId.Equals(""))
                    MySQLClass.cmd1.CommandText += " AND EMP.EmployeeId = @empId ";
                if (!PrjId.Equals(""))
                    MySQLClass.cmd1.CommandText += " AND EMP.ProjectId = @PrjId ";

                MySQLClass.cmd1.CommandText += " ORDER BY ParValue DESC;";
                MR = MySQLClass.cmd1.ExecuteReader();

                while (MR.Read())
                {
                    dt.Rows.Add(MR.GetValue<string>(0), MR.GetValue<string>(1), MR.GetDouble(2).ToString());
                }
            }
            catch (Exception)
            { }
            finally
            {
                MR?.Close();
            }
        }
        /// <summary>
        /// Rewrites column 2 of each existing dt row with the employee's average over startmonth to
        /// endmonth, taking the employee id from column 0. dt is therefore expected to be filled
        /// already, for example by GetEmployeesEval.
        /// </summary>
        public static void GetEmployeesAvgEval(int startmonth,int endmonth,DataTable dt)
        {
           try
            {
                // An exception stops the loop silently; rows already rewritten keep their new
                // values.
                for (int i =0;i<dt.Rows.Count;i++)
                {
                    double res = EmployeesEvaluationDetails.AverageResultEvaluation(dt.Rows[i][0].ToString(), startmonth, endmonth);
                    // Non-zero averages are formatted with two decimals, so 3.456 becomes "3.46";
                    // zero is written as a plain "0".
                    if (res != 0)
                        dt.Rows[i][2] = String.Format("{0:F2}",res);
                    else
                        dt.Rows[i][2] = "0";
                }
            }
            catch (Exception)
            {}
        }
    }
}
