/*
 * Keeps free-form amounts and notes per EmpId in hrattaddtional, with insert, update and delete by
 * Id and readers that return the newest row, a display DataTable, a grouping by EmpId and a full
 * list. isActive is one character; DTHrAttAddtional names 'E' rows from employees and other rows
 * from hrattsystems, so EmpId can hold either kind of id. All methods share MySQLClass.cmd1.
 * getHrAttAddtional, AllHrAttAddtional and AllHrAttAddtionalList have no try block, so database
 * errors from them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class HrAttAddtional
    {
        public static string StrQuery = @"CREATE TABLE IF NOT EXISTS hrattaddtional (Id BIGINT AUTO_INCREMENT,EmpId VARCHAR(30),Value Double,note VARCHAR(300),isActive VARCHAR(1),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        public long Id { get; set; }
        public String EmpId { get; set; }
        public Double Value { get; set; }
        public String Note { get; set; }
        public char isActive { get; set; }

        public HrAttAddtional()
        {
            Id = 0;
            EmpId = "";
            Value = 0;
            Note = "";
            isActive = 'E';
        }

        /// <summary>
        /// Columns are named and Id is left out, so AUTO_INCREMENT assigns it and the batched
        /// SELECT LAST_INSERT_ID() returns the key into Id. Any exception, not only MySqlException,
        /// produces false.
        /// </summary>
        public Boolean insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO hrattaddtional " +
                    "(EmpId,Value,Note,isActive) " +
                    "VALUES (@EmpId, @Value, @Note, @isActive);";
                    MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Value", Value);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                // The char flag is sent as a one-character string to match the VARCHAR(1) column.
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive.ToString());
                    this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        public Boolean update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " UPDATE hrattaddtional " +
                    "SET " +
                    " EmpId = @EmpId, " +
                    " Value = @Value, " +
                    " Note = @Note, " +
                    " isActive = @isActive " +
                    " WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@EmpId", EmpId);
                MySQLClass.cmd1.Parameters.AddWithValue("@Value", Value);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Static and keyed by an id string, which MySQL converts when comparing it with the BIGINT
        /// Id column.
        /// </summary>
        public static Boolean delete(String id)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " delete from hrattaddtional " +
                    " WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Reads only the first row of an id-descending result, so it returns the newest entry. It
        /// returns null when the table is empty or no entry joins to an employee. EmpId is filled
        /// from emp.EmployeeString, not from hradd.empid.
        /// </summary>
        public static HrAttAddtional getHrAttAddtional()
        {
            MySQLClass.cmd1.CommandText =
                " SELECT hradd.id,emp.EmployeeString,hradd.value,hradd.note,hradd.isactive " +
                " FROM hrattaddtional AS hradd " +
                " join employees as emp " +
                " ON emp.employeeid = hradd.empid " +
                " ORDER BY id DESC; ";
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            HrAttAddtional data = null;
            if (dr.Read())
            {
                data = new HrAttAddtional();
                data.Id = dr.GetInt64(0);
                data.EmpId = dr.GetValue<string>(1);
                data.Value = dr.GetDouble(2);
                data.Note = dr.GetValue<string>(3);
                data.isActive = dr.GetChar(4);
            }
            dr.Close();
            return data;
        }

        /// <summary>
        /// The IF takes EmployeeString for 'E' rows and sysstring otherwise; both joins are LEFT,
        /// so an entry matching neither table still appears with a null name. The Arabic aliases
        /// become the column headers, while id and isactive keep their own names. An error leaves
        /// dt empty.
        /// </summary>
        public static DataTable DTHrAttAddtional()
        {
            DataTable dt = new DataTable();
            try
            {
                MySQLClass.cmd1.CommandText =
                " SELECT hradd.id,hradd.empid AS 'رقم الموظف',IF(hradd.isactive = 'E',emp.EmployeeString,hratt.sysstring)" +
                "  AS 'اسم الموظف',hradd.value AS 'القيمة'," +
                " hradd.note AS 'الملاحظة',hradd.isactive " +
                " FROM hrattaddtional AS hradd " +
                " LEFT JOIN employees AS emp " +
                " ON emp.employeeid = hradd.empid " +
                " LEFT JOIN hrattsystems AS hratt " +
                " ON hratt.sysid = hradd.empid " +
                " ORDER BY id DESC; ";
                MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
                da.Fill(dt);
            }
            catch (Exception ex) { }
            return dt;
        }

        /// <summary>
        /// Maps each EmpId to its [note, value] pairs for the given flag, with value read as a
        /// string. ORDER BY id DESC puts each list newest first; an EmpId with no rows is absent.
        /// </summary>
        public static Dictionary<String,List<String[]>> AllHrAttAddtional(char Emp = 'E')
        {
            Dictionary<String, List<String[]>> all = new Dictionary<String, List<String[]>>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText =
                $" SELECT EmpId,hradd.note,hradd.value " +
                " FROM hrattaddtional AS hradd " +
                " WHERE isActive = @Emp " +
                " ORDER BY id DESC; ";
            MySQLClass.cmd1.Parameters.AddWithValue("@Emp", Emp.ToString());
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            while (dr.Read())
            {
                if (!all.ContainsKey(dr.GetValue<string>(0)))
                {
                    all.Add(dr.GetValue<string>(0), new List<string[]>());
                }
                all[dr.GetValue<string>(0)].Add(new string[] { 
                                                                dr.GetValue<string>(1),
                                                                dr.GetValue<string>(2)
                                                             }
                                                );
            }
            dr.Close();
            return all;
        }

        /// <summary>
        /// Runs the same query as getHrAttAddtional but keeps every row, newest first. Rows whose
        /// empid has no employee are dropped by the inner join, and EmpId again holds
        /// EmployeeString.
        /// </summary>
        public static List<HrAttAddtional> AllHrAttAddtionalList()
        {
            MySQLClass.cmd1.CommandText =
                " SELECT hradd.id,emp.EmployeeString,hradd.value,hradd.note,hradd.isactive " +
                " FROM hrattaddtional AS hradd " +
                " join employees as emp " +
                " ON emp.employeeid = hradd.empid " +
                " ORDER BY id DESC; ";
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            HrAttAddtional data = null;
            List<HrAttAddtional> all = new List<HrAttAddtional>();
            while (dr.Read())
            {
                data = new HrAttAddtional();
                data.Id = dr.GetInt64(0);
                data.EmpId = dr.GetValue<string>(1);
                data.Value = dr.GetDouble(2);
                data.Note = dr.GetValue<string>(3);
                data.isActive = dr.GetChar(4);
                all.Add(data);
            }
            dr.Close();
            return all;
        }


    }
}
