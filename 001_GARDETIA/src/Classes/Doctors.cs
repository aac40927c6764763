/*
 * Maps the doctors table to Doctors objects. StrQuery holds the table's CREATE statement, instance
 * methods insert or update the current doctor, and static methods delete rows, look up one name by
 * id or load every doctor. All statements run on the shared MySQLClass.cmd1. Write statements
 * embed values as escaped text and, when Vars.SaveQueries is set, pass the executed SQL to
 * Functions.SaveLogQueries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Data;
using System.Data.Common;
using GARDETIA.Classes.Database;
using GARDETIA.Global;


namespace GARDETIA.Classes
{
    public class Doctors
    {
        /// <summary>
        /// The column order here (DoctorId, DoctorString, Email, Mobile) is what insert's
        /// positional VALUES list and AllDoctors' ordinals 0 to 3 depend on.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Doctors (DoctorId BIGINT AUTO_INCREMENT,DoctorString VARCHAR(200),Email VARCHAR(100),Mobile VARCHAR(100),PRIMARY KEY(DoctorId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        
        public Int64 DoctorId { get; set; }
        public string DoctorString { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }

        public Doctors()
        {
            DoctorString = "";
            Email = "";
            Mobile = "";
        }
        /// <summary>
        /// Inserting null lets AUTO_INCREMENT assign the id. The appended SELECT LAST_INSERT_ID()
        /// is the only statement that returns a row, so ExecuteScalar yields the new id, which is
        /// stored in DoctorId. Only MySqlException gives false.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO doctors VALUES (null, '" + MySqlHelper.EscapeString(DoctorString) + "','" + MySqlHelper.EscapeString(Email) + "','" + MySqlHelper.EscapeString(Mobile) + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                DoctorId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        /// <summary>
        /// Rewrites the three text columns of the row matching DoctorId and returns true even when
        /// no row matches.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE doctors SET " +
                        " DoctorString = '" + MySqlHelper.EscapeString(DoctorString) + "'," +
                        " Email = '" + MySqlHelper.EscapeString(Email) + "'," +
                        " Mobile = '" + MySqlHelper.EscapeString(Mobile) + "'" +
                    " WHERE DoctorId = '" + DoctorId.ToString() + "'" +
                    ";";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        /// <summary>
        /// TRUNCATE removes every row and restarts the id counter. Errors are ignored.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE doctors;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
            catch { }
        }
        public static void DeleteById(string Id)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM doctors WHERE DoctorId = '" + MySqlHelper.EscapeString(Id) + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
            catch { }
        }
        /// <summary>
        /// Despite the method's name, it returns the doctor's DoctorString for the given id. It
        /// returns "" when there is no such row or reading fails, and the reader is closed in every
        /// case.
        /// </summary>
        public static string RetreiveDoctorID(string docid)
        {
            MySQLClass.cmd1.CommandText = "Select doctorstring FROM doctors WHERE doctorid = ?docid LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?docid", docid));
            MySqlDataReader dr1 = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (dr1.Read())
                {
                    return (dr1.GetValue<string>(0));
                }
            }
            catch (Exception ee)
            {
            }
            finally
            {
                dr1.Close();
            }
            return "";
        }

        /// <summary>
        /// Loads every doctor ordered by id, reading columns by position in StrQuery's order.
        /// </summary>
        public static List<Doctors> AllDoctors()
        {
            List<Doctors> Doctors = new List<Doctors>();
            MySQLClass.cmd1.CommandText = @" SELECT * FROM doctors order by DoctorId;";
            MySqlDataReader dr1 = MySQLClass.cmd1.ExecuteReader();
            while (dr1.Read())
            {
                Doctors pItem = new Doctors();
                pItem.DoctorId = dr1.GetInt64(0);
                pItem.DoctorString = dr1.GetValue<string>(1);
                pItem.Email = dr1.GetValue<string>(2);
                pItem.Mobile = dr1.GetValue<string>(3);
                Doctors.Add(pItem);
            }
            dr1.Close();
            return Doctors;
        }

    }
}
