/*
 * Maps rows of the SerialNotes table to objects and back through parameterized MySQL commands.
 * Instance methods write the object's own fields. The static methods read rows into new objects by
 * column position, so the column order in StrQuery (Id, SerialString, Note) must match those
 * readers. A method not given a command uses the shared MySQLClass.cmd1 and overwrites its text
 * and parameters, so calls on one command must not overlap. Most methods catch database failures
 * and report false or null, but AllSerialNotes lets them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;


using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class SerialNotes
    {
        public long Id { get; set; }
        public string SerialString { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Both text fields start as empty strings rather than null, so Insert and Update never
        /// bind a null parameter from a fresh object.
        /// </summary>
        public SerialNotes()
        {
            Id = 0;
            Note = SerialString = "";
        }
        /// <summary>
        /// Runs the INSERT and SELECT LAST_INSERT_ID() as one batch, and the scalar result is the
        /// new row's key, stored in Id. Any exception is caught and yields false, and Id then keeps
        /// its previous value.
        /// </summary>
        public async Task<bool> Insert(MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.cmd1;
            try
            {
                cmd.CommandText = @"INSERT INTO SerialNotes
                    (SerialString, Note)
                    VALUES 
                    (@SerialString, @Note);
                    SELECT LAST_INSERT_ID();";
                // Clearing is needed because the command may be shared and still carry parameters
                // from an earlier call.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@SerialString", SerialString);
                cmd.Parameters.AddWithValue("@Note", Note);

                Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                return true;
            }
            catch  
            {
            }
            return false;
        }
        /// <summary>
        /// Writes both text fields to the row whose key is Id. True means the statement ran, even
        /// if no row had that Id. Only MySqlException is caught, so other errors reach the caller.
        /// </summary>
        public async Task<bool> Update(MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.cmd1;
            try
            {
                cmd.CommandText = @"UPDATE SerialNotes 
                    SET SerialString=@SerialString, Note=@Note

                    WHERE Id=@Id";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@SerialString", SerialString);
                cmd.Parameters.AddWithValue("@Note", Note);
                cmd.Parameters.AddWithValue("@Id", Id);
                
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Unlike Insert and Update, there is no fallback to MySQLClass.cmd1, so the caller must
        /// supply a command.
        /// </summary>
        public async Task<bool> DeleteAsync(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = "DELETE FROM SerialNotes WHERE Id=@Id";
                    cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Id", Id);
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Returns the first row whose SerialString matches, or null when none matches or the query
        /// fails. Any further matching rows are ignored.
        /// </summary>
        public static async Task<SerialNotes> RetrieveSerialNotes(string SerialString, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            SerialNotes serialnote = null;
            DbDataReader Reader = null;
            cmd1.CommandText = "SELECT * FROM SerialNotes WHERE SerialString = @SerialString;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@SerialString", SerialString);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                if (await Reader.ReadAsync())
                {
                    serialnote = new ();
                    // Columns are read by position in CREATE TABLE order: 0 is Id, 1 is
                    // SerialString, 2 is Note.
                    int i = 0;
                    serialnote.Id = Reader.GetInt64(i++);
                    serialnote.SerialString = Reader.GetString(i++);
                    serialnote.Note = Reader.GetString(i++);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reader stays null if ExecuteReaderAsync throws, so Close is skipped in that case.
                Reader?.Close();
            }
            return serialnote;
        }
        /// <summary>
        /// Reads every row synchronously on MySQLClass.cmd1. With all false the loop alone reads
        /// every row, so both settings return the same list. Errors from the query are not caught.
        /// </summary>
        public static List<SerialNotes> AllSerialNotes(bool all = false)
        {
            List<SerialNotes> list = new();
            MySQLClass.cmd1.CommandText = "SELECT * FROM SerialNotes ;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            int i = 0;
            // When all is true, the first row is read here and the loop reads the rest.
            if (all)
                if (reader.HasRows && reader.Read())
                {
                    SerialNotes serialnote = new SerialNotes();
                    serialnote.Id = reader.GetInt64(i++);
                    serialnote.SerialString = reader.GetString(i++);
                    serialnote.Note = reader.GetString(i++);
                    list.Add(serialnote);
                }
            while (reader.Read())
            {
                // The index is reset for each row because it is the column cursor that the
                // first-row block above also advances.
                i = 0;
                SerialNotes serialnote = new SerialNotes();
                serialnote.Id = reader.GetInt64(i++);
                serialnote.SerialString = reader.GetString(i++);
                serialnote.Note = reader.GetString(i++);
                list.Add(serialnote);
            }
            // The reader must be closed before the connection behind cmd1 can run another command.
            reader.Close();
            return list;
        }
        /// <summary>
        /// Schema used to create the table if it is absent. Its column order is the one the
        /// positional readers above rely on.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS SerialNotes (Id BIGINT AUTO_INCREMENT,SerialString VARCHAR(300),Note TEXT,PRIMARY KEY(Id)) ENGINE = MyISAM DEFAULT CHARSET=utf8;";
    }
}
