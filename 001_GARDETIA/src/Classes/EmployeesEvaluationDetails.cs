/*
 * Stores each employee's monthly score on each evaluation parameter in employeesevaluationdetails.
 * A single row is identified by employee id, month and ParId. Writes refuse any ParValue above 100
 * before touching the database. Reads join the active parameters from employeesevaluationpar, so
 * every parameter appears even when not yet scored. Two static helpers average scores over an
 * inclusive month range and return 0 when nothing matches.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Has no constructor, so the string properties start as null; the ?? "" guards turn them into
    /// empty strings before binding.
    /// </summary>
    public class EmployeesEvaluationDetails
    {

        public string EmpID { get; set; }
        public string Description { get; set; }
        public string ParString { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Filled only by AllEvaluationDetails from employeesevaluationpar, as are ParString and
        /// Description; insert and Update never write these.
        /// </summary>
        public double ParWieght { get; set; }
        public int month { get; set; }
        public int ParId { get; set; }
        public double ParValue { get; set; }

        public bool insert()
        {
            try
            {
                // Scores above 100 are refused without running any SQL. There is no lower bound,
                // so negative values pass.
                if (ParValue > 100)
                {
                    return false;
                }

                // No column list is given, so the five values are positional: employee id, month,
                // ParId, ParValue, Note. Month, ParId and ParValue are written into the text,
                // while the id and note go through parameters.
                MySQLClass.cmd1.CommandText = "INSERT INTO employeesevaluationdetails VALUES (?EmpID," + month.ToString() + "," + ParId.ToString() + "," + ParValue.ToString() + ",?Note);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpID", EmpID ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Note", Note ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException )
            {
            
            }

            return false;
        }
        /// <summary>
        /// Deletes every month and parameter row of one employee, unlike the instance Delete, which
        /// removes a single row.
        /// </summary>
        public static bool Delete(string EmpID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "Delete From employeesevaluationdetails  WHERE EmployeeId = ?EmpID; ";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpID", EmpID ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }

            return false;

        }
        /// <summary>
        /// Removes the one row for this EmpID, month and ParId.
        /// </summary>
        public bool Delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM employeesevaluationdetails"
                    + " WHERE EmployeeID = ?EmpID and month = " + month.ToString() + " and ParId = " + ParId.ToString() + " ;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpID", EmpID ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {
            }

            return false;
        }
        /// <summary>
        /// Applies the same 100 cap as insert. Changes only ParValue and Note of the row matching
        /// ParId, month and EmpID, and returns true even if no row matched.
        /// </summary>
        public bool Update()
        {
            try
            {
                if (ParValue > 100)
                {
                    return false;
                }
                MySQLClass.cmd1.CommandText = "UPDATE employeesevaluationdetails SET ParValue = " + ParValue.ToString() + ""
                    + ", Note = ?Note"
                    + " WHERE ParId = " + ParId.ToString() + " and month = " + month.ToString() + " and EmployeeID = ?EmpID;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Note", Note ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpID", EmpID ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException )
            {
            
            }

            return false;

        }
        /// <summary>
        /// Lists every active parameter (isActive 'Y') in ParId order, with this employee's score
        /// for the month. Parameters without a stored score come back with ParValue 0 and a null
        /// Note. EmpID and month are not set on the returned items, so they stay null and 0 until
        /// assigned.
        /// </summary>
        public static List<EmployeesEvaluationDetails> AllEvaluationDetails(string EmpId, int month)
        {
            List<EmployeesEvaluationDetails> li = new List<EmployeesEvaluationDetails>();
            MySQLClass.cmd1.CommandText = "Select t1.ParId , ParWieght, ParValue,ParDescription , ParString , Note "
                + "from employeesevaluationpar as t1 Left JOIN employeesevaluationdetails as t2 ON t1.ParId = t2.ParId " +
                " and (EmployeeId= ?EmpId or EmployeeId IS NULL) and (month = " + month.ToString() + " or month is null) where t1.isActive = 'Y' order by t1.ParId ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpId", EmpId ?? ""));


            MySqlDataReader myReader1 = MySQLClass.cmd1.ExecuteReader();
            while (myReader1.Read())
            {

                EmployeesEvaluationDetails EMP = new EmployeesEvaluationDetails();
                // The as string casts turn DBNull into null instead of throwing.
                EMP.ParString = myReader1["ParString"] as string;
                EMP.ParId = myReader1.GetInt32(myReader1.GetOrdinal("ParId"));
                EMP.ParWieght = myReader1.GetDouble(myReader1.GetOrdinal("ParWieght"));
                EMP.Description = myReader1["ParDescription"] as string;
                EMP.Note = myReader1["Note"] as string;
                Int32 Temp = myReader1.GetOrdinal("ParValue"); 
                if(myReader1.IsDBNull(Temp))
                {
                    EMP.ParValue = 0;
                }
                else
                {
                EMP.ParValue = myReader1.GetDouble(Temp);
                }
                li.Add(EMP);
            }


            myReader1.Close();
            return li;

        }
        /// <summary>
        /// Moves all evaluation rows from OldId to NewEmpId, across every month and parameter.
        /// </summary>
        public static bool UpdateEmpId(string NewEmpId, string OldId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE employeesevaluationdetails SET "
                    + " EmployeeID = ?NewEmpId "
                    + " WHERE EmployeeID = ?OldId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?NewEmpId", NewEmpId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?OldId", OldId ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {
            }

            return false;
        }
        /// <summary>
        /// Averages Result from employeesevaluationresults for months startmonth through endmonth
        /// inclusive; results of 80 and 90 in that range give 85. AVG yields NULL when no row
        /// matches, and the IsDBNull check turns that into 0, so 0 also means no data.
        /// </summary>
        public static double AverageResultEvaluation(string EmpID, int startmonth, int endmonth)
        {
            MySQLClass.cmd1.CommandText = "Select  AVG(Result) from  employeesevaluationresults where EmployeeId = ?EmpID " +
            " and month between " + startmonth.ToString() + " and " + endmonth.ToString() + "  and EmployeeId != 0 ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpID", EmpID ?? ""));
            double Temp = 0;
            MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
            if (myReader.Read())
            {
                if (!myReader.IsDBNull(0))
                    Temp = myReader.GetDouble(0);
            }
            myReader.Close();
            return Temp;
        }
        /// <summary>
        /// Uses the same approach for one parameter's ParValue in employeesevaluationdetails. It
        /// returns 0 when the employee has no score for that ParId in the month range.
        /// </summary>
        public static double AverageParEvaluation(string EmpID, int startmonth, int endmonth,string ParId)
        {
            double Temp =0;
            MySQLClass.cmd1.CommandText = "Select  AVG(ParValue) from  employeesevaluationdetails where EmployeeId = ?EmpID " + 
            " and  ParId =?ParId and month between " + startmonth.ToString() + " and " + endmonth.ToString() + " ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?EmpID", EmpID ?? ""));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ParId", ParId ?? ""));
            MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
            if (myReader.Read())
            {
                if (!myReader.IsDBNull(0))
                    Temp = myReader.GetDouble(0);
            }
            myReader.Close();
            return Temp;

        }
    }
}
