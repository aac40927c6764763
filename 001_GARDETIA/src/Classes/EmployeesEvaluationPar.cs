/*
 * Stores and maintains the weighted criteria used to evaluate employees in the
 * employeesevaluationpar table, each row carrying a label, description, weight and Y/N active
 * flag. All methods run on the shared MySQLClass.cmd1 command, so each method that binds values
 * clears its parameters first, dropping values left by earlier calls. Removal is a soft delete:
 * Delete sets the flag to 'N' through Update, and AllEvaluationPars returns only rows still
 * flagged 'Y'. InsertEvaluationPars seeds two zero-weight criteria.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class EmployeesEvaluationPar
    {
        public int ParId { get; set; }
        public string ParString { get; set; }
        public double ParWieght { get; set; }
        /// <summary>
        /// Single-character flag, 'Y' for active and 'N' for soft-deleted; it is written to the
        /// database as a one-character string.
        /// </summary>
        public char isActive { get; set; }
        public string ParDescription { get; set; }
        /// <summary>
        /// Adds a row and reads its generated id back into ParId. Returns false on a
        /// MySqlException; any other exception reaches the caller.
        /// </summary>
        public bool insert()
        {
            // Forced to 'Y', so a new criterion is active whatever the caller set.
            isActive = 'Y';
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ParString", ParString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ParDescription", ParDescription ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ParWieght", ParWieght);
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive.ToString());
                // Values are positional, so they must follow the table's column order. The null in
                // the first slot lets the database assign ParId.
                MySQLClass.cmd1.CommandText = "INSERT INTO employeesevaluationpar VALUES (null,"
                    + "@ParString,"
                    + "@ParDescription,"
                    + "@ParWieght,"
                    + "@isActive);";
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.CommandText = "SELECT ParId FROM employeesevaluationpar WHERE ParId = @@IDENTITY;";
                ParId = (int)MySQLClass.cmd1.ExecuteScalar();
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
                MySQLClass.cmd1.Parameters.AddWithValue("@ParString", ParString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ParDescription", ParDescription ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@ParWieght", ParWieght);
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("@ParId", ParId);
                MySQLClass.cmd1.CommandText = "UPDATE employeesevaluationpar SET "
                    + "ParString = @ParString,"
                    + "ParDescription = @ParDescription,"
                    + "ParWieght = @ParWieght,"
                    + "isActive= @isActive "
                    + "WHERE ParId = @ParId;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        public bool Delete()
        {
            try {
                // Ids 1 and 2 are refused outright, returning false without touching the database.
                if (ParId == 1 || ParId == 2)
                {
                    return false;
                }
                // Soft delete: the row stays in the table with its flag set to 'N'. Update's own
                // true/false result is not checked, so this path returns true either way.
                isActive = 'N';
                Update();
                return true;
            }
            catch (Exception) {
                return false;
            }
        }
        public static List<EmployeesEvaluationPar> AllEvaluationPars()
        {
           List<EmployeesEvaluationPar> LM = new List<EmployeesEvaluationPar>();
            // This query binds no parameters, and none are cleared before it runs.
            MySQLClass.cmd1.CommandText = "SELECT * FROM  employeesevaluationpar where isActive='Y' ;";
            MySql.Data.MySqlClient.MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            while (MyReader2.Read())
            {
                EmployeesEvaluationPar emp = new EmployeesEvaluationPar();
                emp.isActive = MyReader2.GetChar(MyReader2.GetOrdinal("isActive"));
                emp.ParId = MyReader2.GetInt32(MyReader2.GetOrdinal("ParId"));
                // The as string cast turns a NULL column into null rather than throwing.
                emp.ParDescription = MyReader2["ParDescription"] as string;
                emp.ParString = MyReader2["ParString"] as string;
                emp.ParWieght = MyReader2.GetDouble(MyReader2.GetOrdinal("ParWieght"));
                LM.Add(emp);
            }
            MyReader2.Close();
            return LM;
        }
        public static void InsertEvaluationPars()
        {
            try
            {
                // Seeds two zero-weight criteria with a blank description, reusing the same object
                // for both. insert reports MySqlException failures as false, and that result is
                // not checked here, so the second row is attempted even if the first fails.
                EmployeesEvaluationPar EVL = new EmployeesEvaluationPar() { ParId = 0, ParString = "نسبة التأخير", ParWieght = 0, ParDescription = " ", isActive = 'Y' };
                EVL.insert();
                // insert passes null for the id column and then overwrites ParId with the
                // generated id, so this value does not become the new row's id.
                EVL.ParId = 1;
                EVL.ParString = "نسبةالدوام الإضاقي";
                EVL.ParWieght = 0;
                EVL.ParDescription = " ";
                EVL.isActive = 'Y';
                EVL.insert();
            }
            catch (Exception)
            { }
        }

    }
}
