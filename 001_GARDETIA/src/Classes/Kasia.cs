/*
 * Stores and reads rows of the kasia table, each holding a previous and current reading for one
 * resource with a unit price, an invoice id and a project id. Instance methods insert, update,
 * delete or load the row the object describes, while static methods find an item's last price,
 * build a dated consumption report and list every 'Kasia' resource with its reading for one
 * invoice date. Every method reuses the shared MySQLClass.cmd1 and replaces its CommandText, so
 * calls run one after another and each reader is closed before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    public class Kasia
    {
        /// <summary>
        /// Key set by insert or retreiveKasia; update and delete match on it, and it stays 0 on a
        /// new object.
        /// </summary>
        public long Id { get; set; }
        public int rscid { get; set; }
        public double PrevRead { get; set; }
        /// <summary>
        /// The report takes CurrRead minus PrevRead as the quantity used, e.g. 130 - 100 = 30.
        /// </summary>
        public double CurrRead { get; set; }
        public double Price { get; set; }
        public long InvId { get; set; }
        public int PrjId { get; set; }

        public Kasia()
        {
            rscid = 0;
            PrevRead = 0;
            CurrRead = 0;
            Price = 0;
            InvId = 0;
            // int.Parse throws if the current user's DefProject is empty or not a whole number, so
            // building a Kasia needs UserParameter.CurrentUser set with a numeric default project.
            PrjId = int.Parse(UserParameter.CurrentUser.DefProject);
        }

        public bool insert()
        {
            try
            {
                // Values are formatted with the invariant culture so the decimal separator is
                // always a dot, e.g. 12.5.
                MySQLClass.cmd1.CommandText =
                     " INSERT INTO kasia (rscid,PrevRead,CurrRead,Price,InvId,PrjId) VALUES ('" + rscid.ToString() + "', '" + PrevRead.ToString(CultureInfo.InvariantCulture) + "', '" + CurrRead.ToString(CultureInfo.InvariantCulture) + "', '" + Price.ToString(CultureInfo.InvariantCulture) + "', '" + InvId.ToString() + "', '" + PrjId.ToString() + "');";
                // The appended SELECT runs in the same call, so ExecuteScalar returns the new
                // row's auto-increment key, which becomes Id.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch
            {
            }
            // Reached on any exception; Id keeps its earlier value.
            return false;
        }

        public bool update()
        {
            try
            {
                // Rewrites every column from the current fields, matched by Id; true is returned
                // even when no row has that Id, since the affected count is not checked.
                MySQLClass.cmd1.CommandText =
                    " UPDATE kasia SET " +
                    " rscid = '" + rscid.ToString() + "', " +
                    " PrevRead = '" + PrevRead.ToString(CultureInfo.InvariantCulture) + "', " +
                    " CurrRead = '" + CurrRead.ToString(CultureInfo.InvariantCulture) + "', " +
                    " Price = '" + Price.ToString(CultureInfo.InvariantCulture) + "', " +
                    " InvId = '" + InvId.ToString() + "', " +
                    " PrjId = '" + PrjId.ToString() + "' " +
                    " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;

        }

        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM kasia WHERE Id = '" + Id.ToString() + "'; ";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;

            }
        }

        public void retreiveKasia(string ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM kasia WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            // Columns are read by position, relying on the order Id, rscid, PrevRead, CurrRead,
            // Price, InvId, PrjId; if no row matches, every field keeps its previous value.
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            if (Reader.Read())
            {
                Id = Reader.GetInt64(0);
                rscid = Reader.GetInt32(1);
                PrevRead = Reader.GetDouble(2);
                CurrRead = Reader.GetDouble(3);
                Price = Reader.GetDouble(4);
                InvId = Reader.GetInt64(5);
                PrjId = Reader.GetInt32(6);
            }
            Reader.Close();
        }

        public static double getprice(string itemid)
        {
            double myprice = 0;
            // Takes the price of the highest-id kasia row whose resource has resourceitem equal to
            // itemid, or 0 if none; rows 5 and 9 priced 2.0 and 2.5 give 2.5.
            MySQLClass.cmd1.CommandText = " SELECT price FROM kasia "
                                         + " JOIN resources ON rscid = resources.resourceid AND resourceitem = ?itemid "
                                         + " ORDER BY id DESC LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?itemid", itemid));
            MySqlDataReader rder = MySQLClass.cmd1.ExecuteReader();
            if (rder.Read())
            {
                myprice = rder.GetDouble(0);
            }
            rder.Close();
            return myprice;
        }

        public static DataTable ReportKasia(string from, string to, string prjId)
        {
            // Groups per invoice day, resource and project: C5 sums the quantity used and C7 sums
            // quantity times price, so 100→130 and 130→150 at price 2 on one day give C5 = 50 and
            // C7 = 100. C1 numbers rows through @row, which the cross-joined subquery resets to 0
            // each run. Both bounds are cut to DATE, so whole days at both ends are included.
            MySQLClass.cmd1.CommandText =

             "SELECT (@row:=@row+1) AS 'C1',rs.resourcestring AS 'C2',mp.projectstring AS 'C3',DATE_FORMAT(inv.invoicedate, '%Y-%m-%d') AS 'C4',SUM(ka.currread - ka.prevread) AS 'C5',ka.price AS 'C6',SUM((ka.currread - ka.prevread) * ka.price) AS 'C7' " + Environment.NewLine
             + " FROM kasia AS ka JOIN resources AS rs ON rscid = resourceid " + Environment.NewLine
             + " JOIN invoices AS inv ON inv.invoiceid = ka.invid " + Environment.NewLine
             + " JOIN projects AS mp ON mp.projectid = ka.prjid " + Environment.NewLine
             + " ,(SELECT @row := 0) r " + Environment.NewLine
             + " WHERE DATE(inv.invoicedate) BETWEEN DATE(?from) AND DATE(?to) " + Environment.NewLine

             + (string.IsNullOrWhiteSpace(prjId) || prjId == "0" ? "" : " AND mp.projectid = ?prjId ")
             + " GROUP BY DATE(inv.invoicedate),rs.resourceid,ka.prjid;" + Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?from", from));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?to", to));
            // Always bound, but only used when the project filter was added.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prjId", prjId));
            DataTable dt_Rep = new DataTable();
            MySqlDataAdapter adaprt = new MySqlDataAdapter(MySQLClass.cmd1);
            adaprt.Fill(dt_Rep);
            return dt_Rep;
        }

        public static List<Kasia> liKasia(string MyDate, string myprjId = "")
        {
            string myprjstring = "";
            // A blank id or "0", spaces trimmed, means every project.
            if (!string.IsNullOrWhiteSpace(myprjId) && !myprjId.Trim().Equals("0"))
                myprjstring = " WHERE prjid = ?prjid ";

            List<Kasia> li = new List<Kasia>();
            Kasia Myc = null;
            MySqlDataReader rder = null;
            // Returns one row per 'Kasia' resource, more if it has several entries dated MyDate.
            // Without an entry that day, Id, CurrRead, InvId and PrjId are 0, PrevRead takes the
            // CurrRead of the resource's newest kasia row and Price that row's price; newest
            // 100→130 at 2.5 gives PrevRead 130, CurrRead 0, Price 2.5.
            MySQLClass.cmd1.CommandText =
                       " SELECT DISTINCT IFNULL(kas.id,'0'),res.resourceid,IFNULL(kas.prevread,IFNULL(PrvRd,0)),IFNULL(currread,'0'),IFNULL(price,IFNULL(mprice,0)),IFNULL(invid,'0'),IFNULL(prjid,'0') " + Environment.NewLine
                     + " FROM resources AS res " + Environment.NewLine
                     + " LEFT JOIN (SELECT kasia.* FROM kasia JOIN invoices ON invoiceid = invid AND DATE(InvoiceDate) = DATE(?MyDate) " + myprjstring + ") AS kas " + Environment.NewLine
                     + " ON kas.rscid = res.resourceid " + Environment.NewLine
                     + " LEFT JOIN ( " + Environment.NewLine
                     + " SELECT rscid,IFNULL(kas1.currread,'0') AS PrvRd " + Environment.NewLine
                     + " FROM kasia AS kas1 " + Environment.NewLine
                     + " WHERE kas1.id IN (SELECT MAX(kas1.id)  " + Environment.NewLine
                     + " FROM kasia AS kas1 JOIN resources  AS i1 ON i1.resourceid = kas1.rscid GROUP BY rscid) " + Environment.NewLine
                     + " ) AS kas1 ON kas1.rscid = res.resourceid " + Environment.NewLine
                     + " LEFT JOIN ( " + Environment.NewLine
                     + " SELECT rscid, IFNULL(kas2.PRICE, '0') AS mprice " + Environment.NewLine
                     + " FROM kasia AS kas2 " + Environment.NewLine
                     + " WHERE kas2.id IN (SELECT MAX(kas2.id) " + Environment.NewLine
                     + " FROM kasia AS kas2 GROUP BY rscid) " + Environment.NewLine
                     + " ) AS kas2 ON kas2.rscid = res.resourceid " + Environment.NewLine
                     + " WHERE res.ResourceType = 'Kasia'  ORDER BY res.resourceid;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?MyDate", MyDate));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?prjid", myprjId));
            try
            {
                rder = MySQLClass.cmd1.ExecuteReader();
                while (rder.Read())
                {
                    Myc = new Kasia();
                    Myc.Id = rder.GetInt64(0);
                    Myc.rscid = rder.GetInt32(1);
                    Myc.PrevRead = rder.GetDouble(2);
                    Myc.CurrRead = rder.GetDouble(3);
                    Myc.Price = rder.GetDouble(4);
                    Myc.InvId = rder.GetInt64(5);
                    Myc.PrjId = rder.GetInt32(6);
                    li.Add(Myc);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the shared command can read again.
                rder?.Close();
            }
            return li;
        }
    }
}
