/*
 * Maps rows of maintenanceemployees, each linking an EmpID to a MaintenanceId with a day, start
 * and end times and a cost, and runs every query through the shared command
 * Database.MySQLClass.cmd1. Rows are never removed: delete sets isActive to 'N', and
 * AllMaintenancesEmployees returns only rows still marked 'Y'. Times are written as hour:minute
 * text and read back by splitting on ':' into a DateTime with a fixed date, so only hour and
 * minute carry data. The write methods return false on a MySqlException.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class MaintenanceEmployees
    {
        /// <summary>
        /// Key of the row, filled by insert and used in the WHERE clause of update and delete.
        /// </summary>
        public int MaintEmpId { get; set; }
        public DateTime Mdate { get; set; }
        public DateTime StartHour { get; set; }
        public DateTime EndHour { get; set; }
        public string TCost { get; set; }
        public int MaintenanceId { get; set; }
        public int EmpID { get; set; }
        /// <summary>
        /// 'Y' for a live row and 'N' after delete; the constructor starts it at 'Y'.
        /// </summary>
        public char isActive { get; set; }

        /// <summary>
        /// MaintEmpId stays zero here; Mdate, StartHour and EndHour are left at DateTime.MinValue.
        /// </summary>
        public MaintenanceEmployees()
        {
            MaintenanceId = 0;
            EmpID = 0;
            isActive = 'Y';
        }

        /// <summary>
        /// Adds a row and, in the same batch, reads LAST_INSERT_ID into MaintEmpId; on a
        /// MySqlException it returns false and the key is unchanged.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " INSERT INTO maintenanceemployees (Mdate,StartHour,EndHour,TCost,MaintenanceId,EmpID,isActive) " +
                                                        "VALUES (@Mdate, " +
                                                        "@StartHour, " +
                                                        "@EndHour, " +
                                                        "@TCost, " +
                                                        "@MaintenanceId, " +
                                                        "@EmpID, " +
                                                        "@isActive);";
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Mdate", Mdate.ToString("yyyy/MM/dd"));
                // Only hour and minute in 24-hour form are sent, for example 14:05; seconds and
                // the date part of StartHour are dropped.
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@StartHour", StartHour.ToString("HH:mm"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@EndHour", EndHour.ToString("HH:mm"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@TCost", TCost ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintenanceId", MaintenanceId.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive.ToString());
                MaintEmpId = Convert.ToInt32(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Overwrites all seven data columns of the row matching MaintEmpId, isActive included, so
        /// writing back an object loaded with 'N' keeps the row inactive.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " UPDATE maintenanceemployees SET " +
                                                        " Mdate = @Mdate, " +
                                                        " StartHour = @StartHour, " +
                                                        "EndHour = @EndHour, " +
                                                        "TCost = @TCost, " +
                                                        "MaintenanceId = @MaintenanceId, " +
                                                        "EmpID = @EmpID, " +
                                                        "isActive = @isActive " +
                                                        "WHERE MaintEmpId = @MaintEmpId;";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Mdate", Mdate.ToString("yyyy/MM/dd"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@StartHour", StartHour.ToString("HH:mm"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@EndHour", EndHour.ToString("HH:mm"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@TCost", TCost ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintenanceId", MaintenanceId.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@EmpID", EmpID.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@isActive", isActive.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintEmpId", MaintEmpId.ToString());

                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Marks the row inactive instead of deleting it; the object's isActive changes only after
        /// the database update has gone through without a MySqlException.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " UPDATE maintenanceemployees SET " +
                                                        " isActive = 'N' " +
                                                        " WHERE MaintEmpId = @MaintEmpId;";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintEmpId", MaintEmpId.ToString());
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                isActive = 'N';
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Unlike the loaders in the other two classes, this one leaves the current object
        /// untouched and returns a new object, or null when no row has the key.
        /// </summary>
        public MaintenanceEmployees retreiveMaintenanceEmployees(int ID)
        {
            MaintenanceEmployees emptemp = null;
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM maintenanceemployees WHERE MaintEmpId = @ID LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID.ToString());
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                string[] HolderStr;
                emptemp = new MaintenanceEmployees();
                // The key is copied from the argument rather than read from the row.
                emptemp.MaintEmpId = ID;
                emptemp.Mdate = reader.GetDateTime(reader.GetOrdinal("Mdate"));
                // The stored text is split on ':' and its first two parts become hour and minute:
                // "08:30" gives 8 and 30, and a third part such as seconds is ignored. Text
                // without a ':' or with non-numeric parts throws instead.
                HolderStr = reader.GetValue<string>(reader.GetOrdinal("StartHour")).Split(':');
                // The date in this constructor call is a fixed value; only the hour and minute
                // taken from the row vary.
                emptemp.StartHour = new DateTime(2010, 1, 1, int.Parse(HolderStr[0]), int.Parse(HolderStr[1]), 0);
                HolderStr = reader.GetValue<string>(reader.GetOrdinal("EndHour")).Split(':');
                emptemp.EndHour = new DateTime(2010, 1, 1, int.Parse(HolderStr[0]), int.Parse(HolderStr[1]), 0);
                emptemp.TCost = reader["TCost"] as string;
                emptemp.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                emptemp.EmpID = reader.GetInt32(reader.GetOrdinal("EmpID"));
                // GetChar yields the single character stored in isActive, 'Y' or 'N' as written by
                // this class.
                emptemp.isActive = reader.GetChar(reader.GetOrdinal("isActive"));
            }
            reader.Close();
            return emptemp;
        }
        /// <summary>
        /// Returns every active row for one maintenance record in whatever order MySQL yields them,
        /// since the query has no ORDER BY, or an empty list when none match.
        /// </summary>
        public static List<MaintenanceEmployees> AllMaintenancesEmployees(int MaintenanceID)
        {

            List<MaintenanceEmployees> Ltemp = new List<MaintenanceEmployees>();
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM  maintenanceemployees where MaintenanceId = @MaintenanceID and isActive = 'Y';";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintenanceID", MaintenanceID.ToString());
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                string[] HolderStr;
                {
                    var temp = new MaintenanceEmployees();
                    // Set directly because the query returns only rows with isActive 'Y'; the
                    // column is not read here.
                    temp.isActive = 'Y';
                    temp.MaintEmpId = reader.GetInt32(reader.GetOrdinal("MaintEmpId"));
                    temp.Mdate = reader.GetDateTime(reader.GetOrdinal("Mdate"));
                    // This uses GetValue(...).ToString() rather than the generic reader call, so
                    // the text comes from whatever type the column returns. If it comes back as a
                    // TimeSpan, its text 08:30:00 still splits into hour 8 and minute 30.
                    HolderStr = reader.GetValue(reader.GetOrdinal("StartHour")).ToString().Split(':');
                    temp.StartHour = new DateTime(2010, 1, 1, int.Parse(HolderStr[0]), int.Parse(HolderStr[1]), 0);
                    HolderStr = reader.GetValue(reader.GetOrdinal("EndHour")).ToString().Split(':');
                    temp.EndHour = new DateTime(2010, 1, 1, int.Parse(HolderStr[0]), int.Parse(HolderStr[1]), 0);
                    temp.TCost = reader["TCost"] as string;
                    temp.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                    temp.EmpID = reader.GetInt32(reader.GetOrdinal("EmpID"));
                    Ltemp.Add(temp);
                }
            }
            reader.Close();
            return Ltemp;
        }
    }
}
