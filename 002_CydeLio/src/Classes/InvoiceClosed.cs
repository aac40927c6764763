/*
 * Stores and reads closing records for invoices in a MySQL table named InvoiceClosed, with one row
 * per closing or reopening event tied to an invoice id. Instance methods write the object's own
 * fields through a command the caller supplies. The static readers build new objects from rows by
 * column position, so the column order created by StrQuery must match the reader code. The readers
 * fall back to the shared MySQLClass.Localcmd and clear its parameters before each query. ISClosed
 * and ISClosedAsync judge an invoice's state from its newest record only.
 */
using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    public class InvoiceClosed
    {
        public Int64 Id { get; set; }
        public string InvoiceType { get; set; }
        public DateTime DateOfClosed { get; set; }
        public Boolean IsClosed { get; set; }
        public Int64 theInvoiceId { get; set; }

        public InvoiceClosed()
        {
            this.Id = 0;
            this.InvoiceType = "";
            this.IsClosed = false;
            this.theInvoiceId = 0;
            // A new record is stamped with the local time of construction, and Id stays 0 until
            // Insert assigns the generated key.
            this.DateOfClosed = DateTime.Now;
        }

        public async Task<Boolean> Insert(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"INSERT INTO InvoiceClosed
                    (InvoiceType, DateOfClosed, IsClosed, theInvoiceId)
                    VALUES 
                    (@InvoiceType, @DateOfClosed, @IsClosed, @theInvoiceId);
                    SELECT LAST_INSERT_ID();";
                // The command may be shared, so parameters left from an earlier query are removed
                // before binding.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvoiceType", this.InvoiceType);
                cmd.Parameters.AddWithValue("@DateOfClosed", this.DateOfClosed);
                cmd.Parameters.AddWithValue("@IsClosed", this.IsClosed);
                cmd.Parameters.AddWithValue("@theInvoiceId", this.theInvoiceId);

                // The batch ends with SELECT LAST_INSERT_ID(), so the scalar result is the new
                // row's auto-increment key, for example 7 for the seventh row. It is stored back
                // so that later Update or DeleteAsync calls target that row.
                this.Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                return true;
            }
            catch { }
            
            // Any exception, not only MySqlException, ends up here as false, and Id keeps its
            // previous value.
            return false;
        }

        public async Task<Boolean> Update(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"UPDATE InvoiceClosed 
                    SET InvoiceType=@InvoiceType, DateOfClosed=@DateOfClosed, 
                        IsClosed=@IsClosed, theInvoiceId=@theInvoiceId
                    WHERE Id=@Id";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvoiceType", this.InvoiceType);
                cmd.Parameters.AddWithValue("@DateOfClosed", this.DateOfClosed);
                cmd.Parameters.AddWithValue("@IsClosed", this.IsClosed);
                cmd.Parameters.AddWithValue("@theInvoiceId", this.theInvoiceId);
                cmd.Parameters.AddWithValue("@Id", this.Id);

                // Returns true even when no row matches Id, because the affected row count is not
                // checked.
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException) { }

            // Only MySqlException is turned into false, and other exceptions propagate to the
            // caller.
            return false;
        }


        public async Task<Boolean> DeleteAsync(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"DELETE FROM InvoiceClosed WHERE Id=@Id";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Id", this.Id);

                await cmd.ExecuteNonQueryAsync();

                return true;
            }
            catch (MySqlException) { }

            // Same rule as Update: a MySqlException gives false, and true does not prove that a
            // row existed.
            return false;
        }

        public static async Task<InvoiceClosed> RetrieveInvoiceClosedAsync(string InvoiceId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            InvoiceClosed ost = null;
            DbDataReader Reader = null;
            // The newest record comes first, so reading just the first row yields the latest
            // closing state for the invoice.
            cmd1.CommandText = "SELECT * FROM InvoiceClosed WHERE theinvoiceid = @theInvoiceId ORDER BY DateOfClosed DESC;";
            cmd1.Parameters.Clear();
            // The id is bound as a string against the BIGINT column, and MySQL converts it for the
            // comparison.
            cmd1.Parameters.AddWithValue("@theInvoiceId", InvoiceId);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();

                if (await Reader.ReadAsync()) // Data is accessible through the DataReader object here.
                {
                    ost = new InvoiceClosed();
                    int x = 0;
                    // Columns are read by position in the order created by StrQuery: Id,
                    // InvoiceType, DateOfClosed, IsClosed, theInvoiceId.
                    ost.Id = Reader.GetInt64(x++);
                    ost.InvoiceType = Reader.GetString(x++);
                    ost.DateOfClosed = Reader.GetDateTime(x++);
                    ost.IsClosed = Reader.GetBoolean(x++);
                    ost.theInvoiceId = Reader.GetInt64(x++);
                }
            }
            catch (Exception) { }
            finally
            {
                // Closing the reader in finally frees the connection for the next command on it,
                // since a MySQL connection allows only one open reader.
                Reader?.Close();
            }
            // Null when the invoice has no record or when any exception occurred.
            return ost;
        }
        /// <summary>
        /// Blocking twin of RetrieveInvoiceClosedAsync, with the same query, column mapping and
        /// null result.
        /// </summary>
        public static InvoiceClosed RetrieveInvoiceClosed(string InvoiceId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
            InvoiceClosed ost = null;
            MySqlDataReader Reader = null;
            cmd1.CommandText = "SELECT * FROM InvoiceClosed WHERE theinvoiceid = @theInvoiceId ORDER BY DateOfClosed DESC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theInvoiceId", InvoiceId);
            try
            {
                Reader = cmd1.ExecuteReader();

                if (Reader.Read()) // Data is accessible through the DataReader object here.
                {
                    ost = new InvoiceClosed();
                    int x = 0;
                    ost.Id = Reader.GetInt64(x++);
                    ost.InvoiceType = Reader.GetString(x++);
                    ost.DateOfClosed = Reader.GetDateTime(x++);
                    ost.IsClosed = Reader.GetBoolean(x++);
                    ost.theInvoiceId = Reader.GetInt64(x++);
                }
            }
            catch (Exception) { }
            finally
            {
                Reader?.Close();
            }
            return ost;
        }
        public static List<InvoiceClosed> AllInvoiceClosed(Boolean all = false)
        {
            List<InvoiceClosed> ost = new List<InvoiceClosed>();
            MySQLClass.Localcmd.CommandText = "SELECT * FROM InvoiceClosed ORDER BY DateOfClosed DESC;";
            // The reader opens outside the try, so a query failure propagates before there is
            // anything to close.
            MySqlDataReader Reader = MySQLClass.Localcmd.ExecuteReader();
            try
            {
            int x;
            // When all is true, the if block takes the first row and the loop takes the rest. When
            // all is false, the loop reads every row from the start.
            if (all == true && Reader.HasRows && Reader.Read())
            {
                x = 0;
                InvoiceClosed ostTemp = new InvoiceClosed();
                ostTemp.Id = Reader.GetInt64(x++);
                ostTemp.InvoiceType = Reader.GetString(x++);
                ostTemp.DateOfClosed = Reader.GetDateTime(x++);
                ostTemp.IsClosed = Reader.GetBoolean(x++);
                ostTemp.theInvoiceId = Reader.GetInt64(x++);
                ost.Add(ostTemp);
            }
            while (Reader.Read())
            {
                x = 0;
                InvoiceClosed ostTemp = new InvoiceClosed();
                ostTemp.Id = Reader.GetInt64(x++);
                ostTemp.InvoiceType = Reader.GetString(x++);
                ostTemp.DateOfClosed = Reader.GetDateTime(x++);
                ostTemp.IsClosed = Reader.GetBoolean(x++);
                ostTemp.theInvoiceId = Reader.GetInt64(x++);
                ost.Add(ostTemp);
            }
            }
            finally
            {
                Reader.Close();
            }
            return ost;
        }
        /// <summary>
        /// Table definition, whose column order is what the positional readers depend on.
        /// </summary>
        public static String StrQuery = "CREATE TABLE IF NOT EXISTS InvoiceClosed (Id BIGINT AUTO_INCREMENT,InvoiceType VARCHAR(10) DEFAULT '',DateOfClosed DATETIME,IsClosed BOOL,theInvoiceId BIGINT DEFAULT 0,PRIMARY KEY(Id)) ENGINE = MyISAM DEFAULT CHARSET=utf8;";
        internal static async Task<bool> ISClosedAsync(string InvoiceId, MySqlCommand cmd1)
        {
            InvoiceClosed ostTemp = await RetrieveInvoiceClosedAsync(InvoiceId, cmd1);
            // True only when the newest record says closed. A later record with IsClosed false
            // makes the invoice count as open, and having no record at all also gives false.
            if (ostTemp != null && ostTemp.IsClosed) return true;
            return false;
        }
        internal static bool ISClosed(string InvoiceId, MySqlCommand cmd1)
        {
            InvoiceClosed ostTemp = RetrieveInvoiceClosed(InvoiceId, cmd1);
            if (ostTemp != null && ostTemp.IsClosed) return true;
            return false;
        }
    }
}
