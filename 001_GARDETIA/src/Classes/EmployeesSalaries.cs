/*
 * Records salary entries for employees in employeessalaries, one row per id holding the employee,
 * transaction date, amount and a Note. For listed rows, a Note holding a number other than 0 is
 * treated as the id of a money record, which AllEmpSalaries loads into the money field. CheckAdded
 * tests whether the employee already has another entry in the same month. insert and update write
 * single rows. All methods share MySQLClass.cmd1.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class EmployeesSalaries
    {
        //Members and Properties
        public long Id { get; set; }
        public string EmpId { get; set; }
        public DateTime TransDate { get; set; }
        public double Salary { get; set; }
        /// <summary>
        /// May hold the id of a money record. AllEmpSalaries loads that record when the text is a
        /// number other than 0.
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// Starts as an empty Money and is replaced only by AllEmpSalaries when Note refers to a
        /// record.
        /// </summary>
        public Money money;

        //Aux var
        public String EmpNameDump { get; set; }

        public EmployeesSalaries()
        {
            EmpId = Note = "";
            TransDate = DateTime.Now;
            Salary = 0;
            money =new Money();
        }

        public bool insert()
        {  
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
                // Only the date part is sent, in HelperVars.DateOnlyFormat.
                MySQLClass.cmd1.Parameters.AddWithValue("@TransDate", TransDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@Salary", Salary);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note ?? "");
                MySQLClass.cmd1.CommandText = "INSERT INTO employeessalaries (EmpId,TransDate,Salary,Note) VALUES " +
                    "(@EmpId,@TransDate," +
                    "@Salary,@Note);";
                // Runs in the same batch, so ExecuteScalar returns the generated id.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
               return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@TransDate", TransDate.ToString(HelperVars.DateOnlyFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("@Salary", Salary);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
                // Matches on both Id and EmpId, so this method cannot change the employee of an
                // existing row. With a different EmpId no row is updated, and the method still
                // returns true.
                MySQLClass.cmd1.CommandText = " UPDATE employeessalaries "
                                           + " SET "
                                           + " TransDate = @TransDate, "
                                           + " Salary = @Salary, "
                                           + " Note = @Note "
                                           + " WHERE Id = @Id AND EmpId = @EmpId;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Reads columns by position, so it depends on the table's column order. With no matching
        /// row it returns a new object holding defaults and Id 0.
        /// </summary>
        public static EmployeesSalaries GetEmpSalary(String Id)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id ?? "");
            MySQLClass.cmd1.CommandText = "SELECT * FROM employeessalaries WHERE Id = @Id;";
            MySql.Data.MySqlClient.MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            EmployeesSalaries emSal = new EmployeesSalaries();
            if (MyReader2.Read())
            {
                emSal.Id = MyReader2.GetInt64(0);
                emSal.EmpId = MyReader2.GetValue<string>(1);
                emSal.TransDate = MyReader2.GetDateTime(2);
                emSal.Salary = MyReader2.GetDouble(3);
                emSal.Note = MyReader2.GetValue<string>(4);
            }
            MyReader2.Close();
            return emSal;
        }
        public static List<EmployeesSalaries> AllEmpSalaries(String EmpId, String from, String to, bool ShowDet = false)
        {
            List<EmployeesSalaries> answerList = new List<EmployeesSalaries>();
            MySQLClass.cmd1.Parameters.Clear();
            // The last two characters are replaced with 00, so a yyyy-MM-dd value becomes
            // yyyy-MM-00 and the range is compared by whole months. from and to must be at least
            // two characters long.
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from.Substring(0, from.Length - 2) + "00");
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to.Substring(0, to.Length - 2) + "00");
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.CommandText = "SELECT es.id,es.empid,es.transdate,es.salary,es.note,e.employeestring " + Environment.NewLine
                                        + " FROM employeessalaries AS es LEFT JOIN employees AS e " + Environment.NewLine
                                        + " ON e.employeeid = es.empid " + Environment.NewLine
                                        + " WHERE DATE(DATE_FORMAT(es.transdate, '%Y-%m-00')) BETWEEN DATE(@from) AND DATE(@to) " + Environment.NewLine
                                        + ((!String.IsNullOrWhiteSpace(EmpId)) ? " AND es.empid = @EmpId " + Environment.NewLine : "")
                                        + " ORDER BY es.id";
            MySql.Data.MySqlClient.MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            while (MyReader2.Read())
            {
                EmployeesSalaries emSal = new EmployeesSalaries();
                emSal.Id = MyReader2.GetInt64(0);
                emSal.EmpId = MyReader2.GetValue<string>(1);
                emSal.TransDate = MyReader2.GetDateTime(2);
                emSal.Salary = MyReader2.GetDouble(3);
                emSal.Note = MyReader2.GetValue<string>(4);
                emSal.EmpNameDump = MyReader2.GetValue<string>(5);
                answerList.Add(emSal);
            }
            MyReader2.Close();

            // Runs after the reader is closed because retreiveMoney is given the same cmd1, and
            // MySQL Connector cannot run another command on a connection that still has an open
            // reader.
            for (int i = 0; i < answerList.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(answerList[i].Note) && !answerList[i].Note.Equals("0"))
                {
                    // long.Parse throws if Note is not numeric, and that exception reaches the
                    // caller.
                    answerList[i].money = Money.retreiveMoney(long.Parse(answerList[i].Note),MySQLClass.cmd1, "money", "moneydet", 0);
                }
            }
            return answerList;
        }
        /// <summary>
        /// Returns true when another entry for the employee falls in the same year and month as
        /// Date. The row whose id equals Id is excluded, so an entry being edited does not count
        /// against itself.
        /// </summary>
        public static bool CheckAdded (string Id, String EmpId, String Date)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Date", Date ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id ?? "");
            // Only year and month are compared, so two entries on different days of the same month
            // count as a duplicate.
            MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT id FROM employeessalaries WHERE empid = @EmpId AND DATE_FORMAT(TransDate,'%Y-%m') = DATE_FORMAT(@Date,'%Y-%m') AND id != @Id) AS 'RES'";
            MySql.Data.MySqlClient.MySqlDataReader MyReader2 = MySQLClass.cmd1.ExecuteReader();
            bool res = false;
            if (MyReader2.Read())
            {
                res = MyReader2.GetBoolean(0);
            }
            MyReader2.Close();
            return res;
        }
    }
}
