/*
 * Records whether an invoice movement has been closed, as rows of the InvoiceClosed table whose
 * layout is StrQuery. Insert, Update and DeleteAsync write the current object's fields through a
 * caller-supplied MySqlCommand, replacing its text and parameters on each call. The static readers
 * build objects from SELECT * by column position, so their read order must match the table layout.
 * ISClosed and ISClosedAsync reduce the newest row for an invoice to a yes/no answer. Most methods
 * turn errors into false or null, while AllInvoiceClosed lets them reach the caller.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    /// <summary>
    /// هذا الصف يستخدم لغلق حركات البيع والشراء
    /// </summary>
    public class InvoiceClosed
    {
        /// <summary>
        /// Auto-increment key; it stays 0 until Insert succeeds and reads back the generated value.
        /// </summary>
        public long Id { get; set; }
        public string InvoiceType { get; set; }
        public DateTime DateOfClosed { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>
        /// Key of the invoice this closure row belongs to; lookups match it against the InvoiceId
        /// text passed in.
        /// </summary>
        public long theInvoiceId { get; set; }
        public InvoiceClosed()
        {
            Id = 0;
            InvoiceType = "";
            IsClosed = false;
            theInvoiceId = 0;
            // Defaults to the local current time; this value decides which row counts as newest,
            // because the readers sort by it in descending order.
            DateOfClosed = DateTime.Now;
        }

        public async Task<bool> Insert(MySqlCommand cmd)
        {
            try
            {
                // The INSERT and the SELECT run as one batch; the INSERT yields no result set, so
                // ExecuteScalar returns the key that LAST_INSERT_ID reports on the same
                // connection.
                cmd.CommandText = @"INSERT INTO InvoiceClosed
                    (InvoiceType, DateOfClosed, IsClosed, theInvoiceId)
                    VALUES 
                    (@InvoiceType, @DateOfClosed, @IsClosed, @theInvoiceId);
                    SELECT LAST_INSERT_ID();";
                // Clearing first matters because the command may still carry parameters from an
                // earlier call.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvoiceType", InvoiceType);
                cmd.Parameters.AddWithValue("@DateOfClosed", DateOfClosed);
                cmd.Parameters.AddWithValue("@IsClosed", IsClosed);
                cmd.Parameters.AddWithValue("@theInvoiceId", theInvoiceId);
                this.Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                return true;
            }
            catch
            {

            }
            // Any exception ends here, and Id keeps its previous value.
            return false;
        }

        /// <param name="cmd">من خلال أمر الميسكل يتم تحديد البيانات</param>
        /// <returns>يتم الرجوع لبيانات صحيحة في حال التعديل أو خاطئة في حال لم يحدث التعديل بشكل صحيح</returns>
        public async Task<bool> Update(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"UPDATE InvoiceClosed 
                    SET InvoiceType=@InvoiceType, DateOfClosed=@DateOfClosed, 
                        IsClosed=@IsClosed, theInvoiceId=@theInvoiceId
                    WHERE Id=@Id";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvoiceType", InvoiceType);
                cmd.Parameters.AddWithValue("@DateOfClosed", DateOfClosed);
                cmd.Parameters.AddWithValue("@IsClosed", IsClosed);
                cmd.Parameters.AddWithValue("@theInvoiceId", theInvoiceId);
                cmd.Parameters.AddWithValue("@Id", Id);
                // The affected-row count is ignored, so an Id that matches no row still returns
                // true; only MySqlException is caught, and other exceptions propagate.
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {
               
            }
            return false;
        }

        /// <param name="cmd">من خلال أمر الميسكل يتم تحديد البيانات</param>
        /// <returns>يتم الرجوع لبيانات صحيحة في حال الحذف أو خاطئة في حال لم يحدث الحذف بشكل صحيح</returns>
        public async Task<bool> DeleteAsync(MySqlCommand cmd)
        {
            try
            {
                cmd.CommandText = @"DELETE FROM InvoiceClosed WHERE Id=@Id";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Id", Id);
                // As with Update, an Id that matches no row still reports true.
                await cmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// هذه الوظيفة للحصول على بيان غلق الحركة
        /// </summary>
        /// <param name="InvoiceId">معرف الحركة</param>
        /// <param name="cmd1">التعامل مع قواعد البيانات</param>
        public static async Task<InvoiceClosed> RetrieveInvoiceClosedAsync(string InvoiceId , MySqlCommand cmd1 =null)
        {
            // Without a command the shared one is used, and its text and parameters are
            // overwritten below.
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            InvoiceClosed ost = null;
            DbDataReader Reader = null;
            // Several closure rows may exist for one invoice; sorting newest first lets the single
            // read below take the latest state.
            cmd1.CommandText = "SELECT * FROM InvoiceClosed WHERE theinvoiceid = @InvoiceId ORDER BY DateOfClosed DESC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvoiceId", InvoiceId);
            try
            {
                Reader = await cmd1.ExecuteReaderAsync();
                // Only the first row is read; with no row, ost stays null.
                if (await Reader.ReadAsync())
                {
                    ost = new InvoiceClosed();
                    // Columns are read by position in the order StrQuery creates them: Id,
                    // InvoiceType, DateOfClosed, IsClosed, theInvoiceId.
                    int i = 0;
                    ost.Id = Reader.GetInt64(i++);
                    ost.InvoiceType = Reader.GetString(i++);
                    ost.DateOfClosed = Reader.GetDateTime(i++);
                    ost.IsClosed = Reader.GetBoolean(i++);
                    ost.theInvoiceId = Reader.GetInt64(i++);                    
                }                    
            }
            catch (Exception)
            {
                
            }
            finally
            {
                // The reader is closed even after an error, because a MySqlConnection allows only
                // one open reader at a time and later commands on it would fail.
                Reader?.Close();
            }
            // Null means either no row or a swallowed error; callers cannot tell the two apart.
            return ost;
        }
        /// <summary>
        /// هذه الوظيفة للحصول على بيان غلق الحركة
        /// </summary>
        /// <param name="InvoiceId">معرف الحركة</param>
        /// <param name="cmd1">التعامل مع قواعد البيانات</param>
        public static InvoiceClosed RetrieveInvoiceClosed(string InvoiceId, MySqlCommand cmd1 = null)
        {
            // Same lookup as RetrieveInvoiceClosedAsync but blocking, with the same fallback to
            // the shared command, newest-first order and null on no row or error.
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            InvoiceClosed ost = null;
            MySqlDataReader Reader = null;
            cmd1.CommandText = "SELECT * FROM InvoiceClosed WHERE theinvoiceid = @InvoiceId ORDER BY DateOfClosed DESC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@InvoiceId", InvoiceId);
            try
            {
                Reader = cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    ost = new InvoiceClosed();
                    int i = 0;
                    ost.Id = Reader.GetInt64(i++);
                    ost.InvoiceType = Reader.GetString(i++);
                    ost.DateOfClosed = Reader.GetDateTime(i++);
                    ost.IsClosed = Reader.GetBoolean(i++);
                    ost.theInvoiceId = Reader.GetInt64(i++);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Reader?.Close();
            }
            return ost;
        }
        /// <summary>
        /// Rows come newest first. There is no catch block here, so database errors reach the caller.
        /// </summary>
        public static List<InvoiceClosed> AllInvoiceClosed(bool all = false)
        {
            List<InvoiceClosed> lst = new List<InvoiceClosed>();        
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM InvoiceClosed ORDER BY DateOfClosed DESC;";
            // The reader opens before the try, so a failed query throws straight out and leaves
            // nothing to close.
            MySqlDataReader Reader = Database.MySQLClass.cmd1.ExecuteReader();
            try
            {
            int i = 0;
            // When all is true and rows exist, the first row is filled here and the loop below
            // takes every remaining row; when all is false, the loop alone reads every row.
            // HasRows short-circuits, so Read is not called on an empty result.
            if (all && Reader.HasRows && Reader.Read())
            {
                InvoiceClosed itm = new InvoiceClosed();
                itm.Id = Reader.GetInt64(i++);
                itm.InvoiceType = Reader.GetString(i++);
                itm.DateOfClosed = Reader.GetDateTime(i++);
                itm.IsClosed = Reader.GetBoolean(i++);
                itm.theInvoiceId = Reader.GetInt64(i++);
                lst.Add(itm);
            }
            while (Reader.Read())
            {
                // i restarts at 0 for each row so the positional reads begin at the Id column.
                i = 0;
                InvoiceClosed itm = new InvoiceClosed();
                itm.Id = Reader.GetInt64(i++);
                itm.InvoiceType = Reader.GetString(i++);
                itm.DateOfClosed = Reader.GetDateTime(i++);
                itm.IsClosed = Reader.GetBoolean(i++);
                itm.theInvoiceId = Reader.GetInt64(i++);
                lst.Add(itm);
            }
            }
            finally
            {
                Reader.Close();
            }
            return lst;
        }

        internal static async Task<bool> ISClosedAsync(string InvoiceId, MySqlCommand cmd1)
        {
            InvoiceClosed ost = await RetrieveInvoiceClosedAsync(InvoiceId, cmd1);
            // True only when a row exists and the newest one is closed; for example, an older row
            // with IsClosed true and a newer one with false gives false. A swallowed lookup error
            // also gives false.
            return ost != null && ost.IsClosed;
        }
        internal static bool ISClosed(string InvoiceId, MySqlCommand cmd1)
        {
            InvoiceClosed ost = RetrieveInvoiceClosed(InvoiceId, cmd1);
            // Blocking form of ISClosedAsync with the same rule.
            return ost != null && ost.IsClosed;
        }

        /// <summary>
        /// نص إنشاء الجدول
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS InvoiceClosed (" +
            "Id BIGINT AUTO_INCREMENT,InvoiceType VARCHAR(10) DEFAULT '',DateOfClosed DATETIME,IsClosed BOOL,theInvoiceId BIGINT DEFAULT 0,PRIMARY KEY(Id)) " +
            "ENGINE = MyISAM DEFAULT CHARSET=utf8;";
    }
}
