using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One profile (cut piece) line of an invoice item, the invoice counterpart of
    /// OrdersDetProfiles: table invoicesdetprofiles keyed by (theInvoiceId, theDetId, Id).
    /// Quantities carry the line's sign (bought pieces positive, sold pieces negative).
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
            SubItemId = theItemId = "";
        }

        /// <summary>
        /// Writes this line and keeps the generated Id; false on a database error.
        /// </summary>
        public bool INSERT(MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.cmd1;
                cmd1.CommandText = "INSERT INTO invoicesdetprofiles (Id,SubItemId,Quantity,Price,Height,theInvoiceId,theItemId,theDetId) VALUES "
                    + "(@Id,@SubItemId,@Quantity,@Price,@Height,@theInvoiceId,@theItemId,@theDetId);SELECT LAST_INSERT_ID();";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@Id", Id);
                cmd1.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
                cmd1.Parameters.AddWithValue("@Quantity", Quantity);
                cmd1.Parameters.AddWithValue("@Price", Price);
                cmd1.Parameters.AddWithValue("@Height", Height);
                cmd1.Parameters.AddWithValue("@theInvoiceId", theInvoiceId);
                cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
                cmd1.Parameters.AddWithValue("@theDetId", theDetId);
                Id = Convert.ToInt64(cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        public static bool DeleteByInvoiceId(string theInvoiceId, MySqlCommand cmd1 = null)
        {
            try
            {
                cmd1 = cmd1 ?? MySQLClass.cmd1;
                cmd1.CommandText = "DELETE FROM invoicesdetprofiles WHERE theInvoiceId = @theInvoiceId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@theInvoiceId", theInvoiceId ?? "");
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// The lines of one invoice item, in order of entry. Runs on its own connection, as it is
        /// called for each line of a list being read.
        /// </summary>
        public static List<InvoicesDetProfiles> AllInvoicesDetProfiles(string invid, string ItemId, string idet)
        {
            var list = new List<InvoicesDetProfiles>();
            using (var con = MySQLClass.GetTempConnection())
            {
                if (con == null)
                    return list;
                var cmd = con.CreateCommand();
                cmd.CommandText = "SELECT Id,SubItemId,Quantity,Price,Height,theInvoiceId,theItemId,theDetId FROM invoicesdetprofiles WHERE theInvoiceId = @invid AND theItemId = @ItemId AND theDetId = @idet ORDER BY Id ASC;";
                cmd.Parameters.AddWithValue("@invid", invid ?? "");
                cmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                cmd.Parameters.AddWithValue("@idet", idet ?? "");
                using (var rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                        list.Add(new InvoicesDetProfiles
                        {
                            Id = Convert.ToInt64(rd["Id"]),
                            SubItemId = Convert.ToString(rd["SubItemId"]),
                            Quantity = Convert.ToDouble(rd["Quantity"]),
                            Price = Convert.ToDouble(rd["Price"]),
                            Height = Convert.ToDouble(rd["Height"]),
                            theInvoiceId = Convert.ToInt64(rd["theInvoiceId"]),
                            theItemId = Convert.ToString(rd["theItemId"]),
                            theDetId = Convert.ToInt32(rd["theDetId"]),
                        });
                }
            }
            return list;
        }

        /// <summary>
        /// Copies of the lines; with CopyDet the copies keep their Id, otherwise Id is 0.
        /// </summary>
        public static List<InvoicesDetProfiles> FromListProf(List<InvoicesDetProfiles> listidetProf, bool CopyDet = false)
        {
            var list = new List<InvoicesDetProfiles>();
            foreach (var p in listidetProf ?? new List<InvoicesDetProfiles>())
                list.Add(new InvoicesDetProfiles
                {
                    Id = CopyDet ? p.Id : 0,
                    SubItemId = p.SubItemId,
                    Quantity = p.Quantity,
                    Price = p.Price,
                    Height = p.Height,
                    theInvoiceId = p.theInvoiceId,
                    theItemId = p.theItemId,
                    theDetId = p.theDetId,
                });
            return list;
        }

        /// <summary>
        /// Invoice lines made from an order item's lines; with CopyDet they keep their Id, otherwise Id is 0.
        /// </summary>
        public static List<InvoicesDetProfiles> FromListProfOrder(List<OrdersDetProfiles> listodetProf, bool CopyDet = false)
        {
            var list = new List<InvoicesDetProfiles>();
            foreach (var p in listodetProf ?? new List<OrdersDetProfiles>())
                list.Add(new InvoicesDetProfiles
                {
                    Id = CopyDet ? p.Id : 0,
                    SubItemId = p.SubItemId,
                    Quantity = p.Quantity,
                    Price = p.Price,
                    Height = p.Height,
                    theInvoiceId = p.theOrderId,
                    theItemId = p.theItemId,
                    theDetId = p.theDetId,
                });
            return list;
        }

        /// <summary>
        /// The stock of a piece of an item: the signed sum of its invoice lines, leaving out the
        /// invoice InvoiceId when given, and only lines of colour ColorStr when given (the text
        /// after '█' in invoicesdet.Color).
        /// </summary>
        public static double GetQuantity(string SubItemId, string theItemId, string InvoiceId = "", string ColorStr = "", MySqlCommand cmd1 = null)
        {
            cmd1 = cmd1 ?? MySQLClass.cmd1;
            cmd1.CommandText = "SELECT IFNULL(SUM(prof.Quantity),0) FROM invoicesdetprofiles AS prof "
                + (string.IsNullOrWhiteSpace(ColorStr) ? "" : "JOIN invoicesdet AS idet ON idet.theInvoiceId = prof.theInvoiceId AND idet.DetId = prof.theDetId AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) + 1)) = @ColorStr ")
                + "WHERE prof.SubItemId = @SubItemId AND prof.theItemId = @theItemId"
                + (string.IsNullOrWhiteSpace(InvoiceId) ? "" : " AND prof.theInvoiceId != @InvoiceId") + ";";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ColorStr", ColorStr ?? "");
            cmd1.Parameters.AddWithValue("@SubItemId", SubItemId ?? "");
            cmd1.Parameters.AddWithValue("@theItemId", theItemId ?? "");
            cmd1.Parameters.AddWithValue("@InvoiceId", InvoiceId ?? "");
            try
            {
                return Convert.ToDouble(cmd1.ExecuteScalar());
            }
            catch { }
            return 0;
        }
    }
}
