using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    /// <summary>
    /// Print and upload status of one invoice (table InvoiceStatus: Id, InvoiceId, PrintStatus,
    /// InvStatus; the statuses are stored as the enum names).
    /// </summary>
    public class InvoiceStatus
    {
        public long Id { get; set; }
        public long InvoiceId { get; set; }
        public Enums.PrintingStatus PrintStatus { get; set; }
        public Enums.InvoiceStatus InvStatus { get; set; }

        /// <summary>
        /// The invoices still to print or to send (PrintStatus not Printed or InvStatus not
        /// Sended), oldest first.
        /// </summary>
        public static async Task<List<InvoiceStatus>> AllInvoiceNotPrintedNotSended(MySqlCommand cmd1)
        {
            var list = new List<InvoiceStatus>();
            cmd1.CommandText = "SELECT Id, InvoiceId, PrintStatus, InvStatus FROM InvoiceStatus " +
                "WHERE PrintStatus != ?Printed OR InvStatus != ?Sended ORDER BY InvoiceId, Id;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?Printed", Enums.PrintingStatus.Printed.ToString()));
            cmd1.Parameters.Add(new MySqlParameter("?Sended", Enums.InvoiceStatus.Sended.ToString()));
            using (DbDataReader reader = await cmd1.ExecuteReaderAsync())
            {
                while (await reader.ReadAsync())
                {
                    Enum.TryParse(reader["PrintStatus"] as string, out Enums.PrintingStatus print);
                    Enum.TryParse(reader["InvStatus"] as string, out Enums.InvoiceStatus inv);
                    list.Add(new InvoiceStatus
                    {
                        Id = Convert.ToInt64(reader["Id"]),
                        InvoiceId = Convert.ToInt64(reader["InvoiceId"]),
                        PrintStatus = print,
                        InvStatus = inv
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Writes both statuses of this row back.
        /// </summary>
        public async Task<bool> Update(MySqlCommand cmd1)
        {
            cmd1.CommandText = "UPDATE InvoiceStatus SET PrintStatus = ?PrintStatus, InvStatus = ?InvStatus WHERE Id = ?Id;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?PrintStatus", PrintStatus.ToString()));
            cmd1.Parameters.Add(new MySqlParameter("?InvStatus", InvStatus.ToString()));
            cmd1.Parameters.Add(new MySqlParameter("?Id", Id));
            return await cmd1.ExecuteNonQueryAsync() > 0;
        }
    }
}
