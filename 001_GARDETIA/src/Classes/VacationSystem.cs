/*
 * Maps rows of the VacationSystem table to objects and back. StrQuery holds the CREATE TABLE text,
 * insert and update write the current property values through a MySqlCommand the caller passes in,
 * Delete removes a row by id through MySQLClass.cmd1, and AllVacations reads every row in Id
 * order. insert and update clear the command's parameters first, so one command can be reused
 * across calls, and they report failure as false instead of throwing. insert stores the new
 * auto-increment key in Id, and update uses Id in its WHERE clause.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public class VacationSystem
    {
        public long Id { set; get; }
        public string SystemName { set; get; }
        public double NumOfVac { set; get; }
        public double NumOfVacSick { get; set; }

        /// <summary>
        /// New instances start with an empty name and 14 for both counts; AllVacations overwrites
        /// all four properties for each row it reads.
        /// </summary>
        public VacationSystem()
        {
            SystemName = "";
            NumOfVac = NumOfVacSick = 14.0;
        }
        /// <summary>
        /// AllVacations reads this table by ordinal after SELECT *, so the column order here (Id,
        /// SystemName, NumOfVac, NumOfVacSick) must match those reads.
        /// </summary>
        public static string StrQuery =
       "CREATE TABLE IF NOT EXISTS VacationSystem " +
            " (" +
            "Id BIGINT AUTO_INCREMENT," +
            "SystemName VARCHAR(100) NOT NULL," +
            "NumOfVac double," +
            "NumOfVacSick double," +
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
                // The INSERT and SELECT LAST_INSERT_ID() run as one batch on the same connection,
                // so the scalar result comes from the second statement and is the key of the row
                // just added.
                cmd.CommandText = $@"INSERT INTO VacationSystem(SystemName,NumOfVac,NumOfVacSick) 
                        VALUES (@SystemName,@NumOfVac,@NumOfVacSick);";
                cmd.CommandText +=
                        "SELECT LAST_INSERT_ID();";
                cmd.Parameters.AddWithValue("@SystemName", SystemName ?? "");
                cmd.Parameters.AddWithValue("@NumOfVac", NumOfVac);
                cmd.Parameters.AddWithValue("@NumOfVacSick", NumOfVacSick);
                // Id is set only when both statements succeed; on any exception Id keeps its old
                // value and the method returns false.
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
                // The affected-row count is not checked, so true means the statement ran, not that
                // a row with this Id existed.
                cmd.CommandText = $@"update VacationSystem SET
                            SystemName = @SystemName,
                            NumOfVac     = @NumOfVac,
                            NumOfVacSick = @NumOfVacSick
                      WHERE Id = @Id;";
                cmd.Parameters.AddWithValue("@SystemName", SystemName ?? "");
                cmd.Parameters.AddWithValue("@NumOfVac", NumOfVac);
                cmd.Parameters.AddWithValue("@NumOfVacSick", NumOfVacSick);
                cmd.Parameters.AddWithValue("@Id", Id);
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Runs synchronously on MySQLClass.cmd1 rather than on a command passed in; the id is
        /// bound as a string, and null becomes an empty string.
        /// </summary>
        public static bool Delete(string ID)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = @" Delete FROM VacationSystem  WHERE id = @ID; ";
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
        public static async Task<List<VacationSystem>> AllVacations(MySqlCommand cmd)
        {

            List<VacationSystem> ReadList = new();
            cmd.CommandText = "SELECT * FROM VacationSystem ORDER BY Id ASC;";
            // Columns are read by position 0 to 3. NumOfVac and NumOfVacSick allow NULL, and a
            // NULL there makes GetDouble throw; that exception is not caught here.
            System.Data.Common.DbDataReader MyRead = await cmd.ExecuteReaderAsync();
            while (MyRead.Read())
            {
                var tmp = new VacationSystem();
                tmp.Id = MyRead.GetInt64(0);
                tmp.SystemName = MyRead.GetString(1);
                tmp.NumOfVac = MyRead.GetDouble(2);
                tmp.NumOfVacSick = MyRead.GetDouble(3);
                ReadList.Add(tmp);
            }
            // The reader is closed before returning so the connection can run its next command.
            MyRead.Close();
            return ReadList;
        }

    }
}
