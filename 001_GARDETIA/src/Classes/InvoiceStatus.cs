/*
 * Stores the printing status and invoice status of an invoice in the invoicestatus table, saving
 * each enum as its name. Insert adds a row and keeps the generated Id. Update rewrites the row
 * with that Id, so it needs an Id set by Insert or by RetrieveInvoiceStatus. RetrieveInvoiceStatus
 * reads back the lowest-Id row of an invoice. Each method runs asynchronously on the caller's
 * command or, when none is given, on the shared MySQLClass.cmd1, clearing its parameters first.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Print and upload status of one invoice, table invoicestatus (Id, InvoiceId, PrintStatus,
    /// InvStatus); the statuses are stored as the enum names.
    /// </summary>
    public class InvoiceStatus
    {
        public long Id { get; set; }
        public long InvoiceId { get; set; }
        public Enums.PrintingStatus PrintStatus { get; set; }
        public Enums.InvoiceStatus InvStatus { get; set; }

        /// <summary>
        /// A new object starts with None in both statuses, so an Insert without further changes
        /// stores "None" twice.
        /// </summary>
        public InvoiceStatus()
        {
            PrintStatus = Enums.PrintingStatus.None;
            InvStatus = Enums.InvoiceStatus.None;
        }

        /// <summary>
        /// Writes a new status row and keeps its generated Id.
        /// </summary>
        public async Task<bool> Insert(MySqlCommand cmd = null)
        {
            try
            {
                // Falling back to the shared command means concurrent calls without their own
                // command would compete for the same MySqlCommand, so each call must be awaited
                // before the next.
                cmd = cmd ?? MySQLClass.cmd1;
                cmd.Parameters.Clear();
                // The INSERT returns no rows, so the value ExecuteScalarAsync returns comes from
                // the SELECT, which is the new Id.
                cmd.CommandText = "INSERT INTO invoicestatus (InvoiceId, PrintStatus, InvStatus) VALUES (@InvoiceId, @PrintStatus, @InvStatus); SELECT LAST_INSERT_ID();";
                cmd.Parameters.AddWithValue("@InvoiceId", InvoiceId);
                // ToString stores the enum member's name, for example "None", which
                // RetrieveInvoiceStatus parses back with Enum.TryParse.
                cmd.Parameters.AddWithValue("@PrintStatus", PrintStatus.ToString());
                cmd.Parameters.AddWithValue("@InvStatus", InvStatus.ToString());
                Id = Convert.ToInt64(await cmd.ExecuteScalarAsync());
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd.CommandText, cmd.Parameters);
                return true;
            }
            catch (MySqlException)
            { }
            // False is returned only for a MySqlException; any other exception, such as a failed
            // Id conversion, reaches the caller.
            return false;
        }

        /// <summary>
        /// Returns true even when no row has this Id, because the number of affected rows is not
        /// checked.
        /// </summary>
        public async Task<bool> Update(MySqlCommand cmd = null)
        {
            try
            {
                cmd = cmd ?? MySQLClass.cmd1;
                cmd.Parameters.Clear();
                cmd.CommandText = "UPDATE invoicestatus SET InvoiceId = @InvoiceId, PrintStatus = @PrintStatus, InvStatus = @InvStatus WHERE Id = @Id;";
                cmd.Parameters.AddWithValue("@Id", Id);
                cmd.Parameters.AddWithValue("@InvoiceId", InvoiceId);
                cmd.Parameters.AddWithValue("@PrintStatus", PrintStatus.ToString());
                cmd.Parameters.AddWithValue("@InvStatus", InvStatus.ToString());
                await cmd.ExecuteNonQueryAsync();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd.CommandText, cmd.Parameters);
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// The status row of the invoice, or null when it has none.
        /// </summary>
        public static async Task<InvoiceStatus> RetrieveInvoiceStatus(string InvoiceId, MySqlCommand cmd = null)
        {
            // There is no try block here, so database errors reach the caller instead of turning
            // into null.
            cmd = cmd ?? MySQLClass.cmd1;
            cmd.Parameters.Clear();
            // When an invoice has several status rows, ORDER BY Id returns the earliest inserted
            // one.
            cmd.CommandText = "SELECT Id, InvoiceId, PrintStatus, InvStatus FROM invoicestatus WHERE InvoiceId = @InvoiceId ORDER BY Id LIMIT 1;";
            cmd.Parameters.AddWithValue("@InvoiceId", InvoiceId ?? "");
            using (var rd = await cmd.ExecuteReaderAsync())
            {
                if (!await rd.ReadAsync())
                    return null;
                var st = new InvoiceStatus();
                st.Id = Convert.ToInt64(rd["Id"]);
                st.InvoiceId = Convert.ToInt64(rd["InvoiceId"]);
                // A stored name that does not parse leaves the enum's default value (the member
                // numbered 0) rather than throwing.
                Enum.TryParse(Convert.ToString(rd["PrintStatus"]), out Enums.PrintingStatus ps);
                Enum.TryParse(Convert.ToString(rd["InvStatus"]), out Enums.InvoiceStatus ins);
                st.PrintStatus = ps;
                st.InvStatus = ins;
                return st;
            }
        }
    }
}
