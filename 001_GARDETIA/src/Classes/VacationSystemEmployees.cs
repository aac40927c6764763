/*
 * Stores rows that pair a SystemId with an employee id and a start date, in the same way
 * VacationSystem stores its rows. StrQuery creates the table. insert and update write through a
 * command the caller passes in, Delete goes through MySQLClass.cmd1, and AllVacations returns the
 * rows for one SystemId in Id order. Dates are sent as text in HelperVars.DateOnlyFormat and read
 * back with GetDateTime. Because the column type is DATE, only the day part of StartDate is kept.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public class VacationSystemEmployees
    {
        public long Id { set; get; }
        public long SystemId { set; get; }
        public string EmpID { set; get; }
        public DateTime StartDate { set; get; }

        /// <summary>
        /// StartDate defaults to the current local date and time; only the date survives a save,
        /// because the column is DATE.
        /// </summary>
        public VacationSystemEmployees()
        {
            EmpID = "";
            StartDate = DateTime.Now;
        }
        /// <summary>
        /// AllVacations reads these columns by ordinal after SELECT *, so their order matters.
        /// </summary>
        public static string StrQuery =
       "CREATE TABLE IF NOT EXISTS VacationSystemEmployees " +
            " (" +
            "Id BIGINT AUTO_INCREMENT," +
            "SystemId BIGINT NOT NULL," +
            "EmpID VARCHAR(30) NOT NULL," +
            "StartDate DATE NOT NULL," +
            "PRIMARY KEY(Id)" +
            ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        /// <summary>
        /// Inserts this instance.
        /// <para>Id: Returns the Id if correctly saved</para>
        /// </summary>
        /// <returns>true if correctly saved, else false</returns>
        public async Task<bool> insert(MySqlCommand cmd)
        {
            try
            {
                cmd.Parameters.Clear();
                // Batched with SELECT LAST_INSERT_ID(), so the scalar result is the key of the row
                // just inserted, and that key becomes Id.
                cmd.CommandText = $@"INSERT INTO VacationSystemEmployees(SystemId,EmpID,StartDate) 
                        VALUES (@SystemId,@EmpID,@StartDate);";
                cmd.CommandText +=
                        "SELECT LAST_INSERT_ID();";
                cmd.Parameters.AddWithValue("@SystemId", SystemId);
                cmd.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                // StartDate is sent as text in HelperVars.DateOnlyFormat, and MySQL converts that
                // text into the DATE column.
                cmd.Parameters.AddWithValue("@StartDate", StartDate.ToString(HelperVars.DateOnlyFormat));
                Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                return true;
            }
            catch { }
            return false;

        }
        public async Task<bool> update(MySqlCommand cmd)
        {
            try
            {
                cmd.Parameters.Clear();
                // Rewrites every column of the row whose key is Id. True only means no exception
                // was thrown, not that a row matched.
                cmd.CommandText = $@"update VacationSystemEmployees SET
                            SystemId = @SystemId,
                            EmpID     = @EmpID,
                            StartDate = @StartDate
                      WHERE Id = @Id;";
                cmd.Parameters.AddWithValue("@SystemId", SystemId);
                cmd.Parameters.AddWithValue("@EmpID", EmpID ?? "");
                cmd.Parameters.AddWithValue("@StartDate", StartDate.ToString(HelperVars.DateOnlyFormat));
                cmd.Parameters.AddWithValue("@Id", Id);
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Deletes by string id through MySQLClass.cmd1, not through a command passed in; a null id
        /// is sent as an empty string.
        /// </summary>
        public static bool Delete(string ID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = @" Delete From VacationSystemEmployees  WHERE id = @ID; ";
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns the rows whose SystemId equals SysId, lowest Id first; a null SysId is sent as
        /// an empty string, which matches no numeric SystemId value.
        /// </summary>
        public static async Task<List<VacationSystemEmployees>> AllVacations(string SysId, MySqlCommand cmd)
        {

            List<VacationSystemEmployees> ReadList = new();
            // The passed command may still hold parameters from an earlier call, and adding @SysId
            // a second time would throw, so the parameters are cleared first.
            cmd.Parameters.Clear();
            cmd.CommandText = "SELECT * FROM VacationSystemEmployees where SystemId = @SysId ORDER BY Id ASC;";
            cmd.Parameters.AddWithValue("@SysId", SysId ?? "");
            System.Data.Common.DbDataReader MyRead = await cmd.ExecuteReaderAsync();
            while (MyRead.Read())
            {
                var tmp = new VacationSystemEmployees();
                tmp.Id = MyRead.GetInt64(0);
                tmp.SystemId = MyRead.GetInt64(1);
                tmp.EmpID = MyRead.GetString(2);
                // The DATE column comes back as a DateTime at midnight of that day.
                tmp.StartDate = MyRead.GetDateTime(3);
                ReadList.Add(tmp);
            }
            MyRead.Close();
            return ReadList;
        }


    }
}
