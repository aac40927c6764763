using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace CydeLio.Classes
{
    /// <summary>
    /// One profile line of an invoice item, the invoice counterpart of OrdersDetProfiles. Rows are
    /// keyed by (theInvoiceId, theDetId, Id).
    /// </summary>
    [Serializable]
    public class InvoicesDetProfiles
    {
        public long Id { get; set; }
        public string SubItemId { get; set; }
        public double Quantity { get; set; }
        public double Price { get; set; }
        public double Height { get; set; }
        public long theInvoiceId { get; set; }
        public string theItemId { get; set; }
        public int theDetId { get; set; }
        public InvoicesDetProfiles()
        {
            // Both strings start as "" so a new line never binds null.
            SubItemId = theItemId = "";
        }

        /// <summary>
        /// Writes this line and stores the generated key back into Id. Returns false on a
        /// MySqlException. Without a command the shared local command is used.
        /// </summary>
        public bool INSERT(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.Localcmd;
                cmd1.CommandText = "INSERT INTO InvoicesDetProfiles"
                + " (Id,SubItemId,Quantity,Price,Height,theInvoiceId,theItemId,theDetId) VALUES "
                + "(@Id,@SubItemId,@Quantity,@Price,@Height,@theInvoiceId,@theItemId,@theDetId);";
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                cmd1.Parameters.Clear();
                // Id is bound as it stands. It is 0 for fresh lines and for copies made without
                // CopyDet, and the source Id for copies made with it.
                cmd1.Parameters.AddWithValue("@Id", Id);
                cmd1.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Price", Price);
                cmd1.Parameters.AddWithValue("@Height", Height);
                cmd1.Parameters.AddWithValue("@theInvoiceId", theInvoiceId);
                cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                cmd1.Parameters.AddWithValue("@theDetId", theDetId);
                // LAST_INSERT_ID is the key the server generated for this connection's most recent
                // insert. It replaces Id.
                Id = Convert.ToInt64(cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Removes every profile line of one invoice.
        /// </summary>
        public static bool DeleteByInvoiceId(string theinvoiceid, MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.Localcmd;
                cmd1.CommandText = " DELETE FROM InvoicesDetProfiles WHERE theinvoiceid = @theinvoiceid;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@theinvoiceid", theinvoiceid ?? "");
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Reads the lines of one invoice item, ordered by Id.
        /// </summary>
        public static List<InvoicesDetProfiles> AllInvoicesDetProfiles(string invid, string ItemId, string idet)
        {
            var list = new List<InvoicesDetProfiles>();
            // This always uses the shared local command, because there is no command parameter.
            MySQLClass.Localcmd.CommandText = "SELECT Id,SubItemId,Quantity,Price,Height,theInvoiceId,theItemId,theDetId FROM InvoicesDetProfiles WHERE theInvoiceId = @invid AND theItemId = @ItemId AND theDetId = @idet ORDER BY Id ASC;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@invid", invid ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@idet", idet ?? "");
            // Id, Quantity, Price, Height, theInvoiceId and theDetId are read with typed getters,
            // so a NULL in those columns throws.
            using (var reader = MySQLClass.Localcmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(new InvoicesDetProfiles
                    {
                        Id = reader.GetInt64(0),
                        SubItemId = reader.GetValue<string>(1),
                        Quantity = reader.GetDouble(2),
                        Price = reader.GetDouble(3),
                        Height = reader.GetDouble(4),
                        theInvoiceId = reader.GetInt64(5),
                        theItemId = reader.GetValue<string>(6),
                        theDetId = reader.GetInt32(7)
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Copies order profile lines into invoice profile lines; Id is kept only with CopyDet.
        /// </summary>
        public static List<InvoicesDetProfiles> FromListProfOrder(List<OrdersDetProfiles> listodetProf, bool CopyDet = false)
        {
            var listclone = new List<InvoicesDetProfiles>();
            // The order id lands in theInvoiceId. Each line is a new object, so edits to the
            // copies do not touch the order lines.
            listodetProf.ForEach(it => listclone.Add(new InvoicesDetProfiles
            {
                Id = CopyDet ? it.Id : 0,
                SubItemId = it.SubItemId,
                Quantity = it.Quantity,
                Price = it.Price,
                Height = it.Height,
                theInvoiceId = it.theOrderId,
                theItemId = it.theItemId,
                theDetId = it.theDetId
            }));
            return listclone;
        }

        /// <summary>
        /// Copies invoice profile lines; Id is kept only with CopyDet.
        /// </summary>
        public static List<InvoicesDetProfiles> FromListProf(List<InvoicesDetProfiles> listidetProf, bool CopyDet = false)
        {
            var listclone = new List<InvoicesDetProfiles>();
            // New objects are made each time, so the copies can be changed or inserted without
            // touching the source lines. A null list throws.
            listidetProf.ForEach(it => listclone.Add(new InvoicesDetProfiles
            {
                Id = CopyDet ? it.Id : 0,
                SubItemId = it.SubItemId,
                Quantity = it.Quantity,
                Price = it.Price,
                Height = it.Height,
                theInvoiceId = it.theInvoiceId,
                theItemId = it.theItemId,
                theDetId = it.theDetId
            }));
            return listclone;
        }
    }
}
