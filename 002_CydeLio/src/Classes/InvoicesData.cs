/*
 * Maps rows of the invoicesdata table to objects and reads, writes and deletes them. Each row
 * holds an invoice id, a detail number, a type and nine free string columns. Writes go through
 * MySQLClass.Localcmd or a command the caller passes in, while the readers use the shared
 * MySQLClass.cmd3. Every method clears its command's parameters before binding its own, so nothing
 * from an earlier call leaks into the next one. Each reader method closes its data reader before
 * returning, which frees the shared connection for the next query. getNewMoneyCount reads the
 * money tables and uses invoicesdata only to exclude ids.
 */
using CydeLio.Classes.Database;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace CydeLio.Classes
{
    /// <summary>
    /// One invoicesdata row: theInvoiceId, DetId and IType, plus data1 to data9 in the same column
    /// order the readers below use.
    /// </summary>
    public class InvoicesData
    {
        public string theInvoiceId { get; set; }
        public int DetId { get; set; }
        public string IType { get; set; }
        public string data1 { get; set; }
        public string data2 { get; set; }
        public string data3 { get; set; }
        public string data4 { get; set; }
        public string data5 { get; set; }
        public string data6 { get; set; }
        public string data7 { get; set; }
        public string data8 { get; set; }
        public string data9 { get; set; }

        /// <summary>
        /// Sets every string to "" except theInvoiceId, which stays null until the caller sets it;
        /// insert and replace bind whatever value it holds.
        /// </summary>
        public InvoicesData()
        {
            this.DetId = 0;
            this.IType = "";
            this.data1 = "";
            this.data2 = "";
            this.data3 = "";
            this.data4 = "";
            this.data5 = "";
            this.data6 = "";
            this.data7 = "";
            this.data8 = "";
            this.data9 = "";
        }

        /// <summary>
        /// Runs on the caller's command when one is given, so the insert uses that command's
        /// connection; otherwise it uses Localcmd. It returns false only when a MySqlException is
        /// thrown, and other exceptions reach the caller. Unlike replace and delete, it never
        /// writes to the query log.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null)
        {
            try
            {

                if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
                cmd1.CommandText = " INSERT INTO invoicesdata (theInvoiceId, DetId, IType, data1, data2, data3, data4,data5,data6,data7,data8, data9)"
               + " VALUES (?theInvoiceId, ?DetId, ?IType, ?data1, ?data2, ?data3, ?data4,?data5,?data6,?data7,?data8, ?data9);";

                // The command may be shared, so parameters bound by an earlier query are cleared
                // before this call binds its twelve.
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?theInvoiceId", MySqlDbType.VarChar).Value = theInvoiceId;
                cmd1.Parameters.Add("?DetId", MySqlDbType.VarChar).Value = DetId;   
                cmd1.Parameters.Add("?IType", MySqlDbType.VarChar).Value = IType;
                cmd1.Parameters.Add("?data1", MySqlDbType.VarChar).Value = data1;
                cmd1.Parameters.Add("?data2", MySqlDbType.VarChar).Value = data2;
                cmd1.Parameters.Add("?data3", MySqlDbType.VarChar).Value = data3;
                cmd1.Parameters.Add("?data4", MySqlDbType.VarChar).Value = data4;
                cmd1.Parameters.Add("?data5", MySqlDbType.VarChar).Value = data5;
                cmd1.Parameters.Add("?data6", MySqlDbType.VarChar).Value = data6;
                cmd1.Parameters.Add("?data7", MySqlDbType.VarChar).Value = data7;
                cmd1.Parameters.Add("?data8", MySqlDbType.VarChar).Value = data8;
                cmd1.Parameters.Add("?data9", MySqlDbType.VarChar).Value = data9;

                
                cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Uses MySQL REPLACE: a row that clashes on a primary or unique key is deleted and the new
        /// one inserted; with no clash it acts as a plain insert. It always runs on Localcmd and
        /// returns false on a MySqlException.
        /// </summary>
        public bool replace()
        {
            try
            {
                    MySQLClass.Localcmd.CommandText = " Replace INTO invoicesdata (theInvoiceId, DetId, IType, data1, data2, data3, data4,data5,data6,data7,data8, data9)"
                   + " VALUES (?theInvoiceId, ?DetId, ?IType, ?data1, ?data2, ?data3, ?data4,?data5,?data6,?data7,?data8, ?data9);";

                    MySQLClass.Localcmd.Parameters.Clear();
                    MySQLClass.Localcmd.Parameters.Add("?theInvoiceId", MySqlDbType.VarChar).Value = theInvoiceId;
                    MySQLClass.Localcmd.Parameters.Add("?DetId", MySqlDbType.VarChar).Value = DetId;   
                    MySQLClass.Localcmd.Parameters.Add("?IType", MySqlDbType.VarChar).Value = IType;
                    MySQLClass.Localcmd.Parameters.Add("?data1", MySqlDbType.VarChar).Value = data1;
                    MySQLClass.Localcmd.Parameters.Add("?data2", MySqlDbType.VarChar).Value = data2;
                    MySQLClass.Localcmd.Parameters.Add("?data3", MySqlDbType.VarChar).Value = data3;
                    MySQLClass.Localcmd.Parameters.Add("?data4", MySqlDbType.VarChar).Value = data4;
                    MySQLClass.Localcmd.Parameters.Add("?data5", MySqlDbType.VarChar).Value = data5;
                    MySQLClass.Localcmd.Parameters.Add("?data6", MySqlDbType.VarChar).Value = data6;
                    MySQLClass.Localcmd.Parameters.Add("?data7", MySqlDbType.VarChar).Value = data7;
                    MySQLClass.Localcmd.Parameters.Add("?data8", MySqlDbType.VarChar).Value = data8;
                    MySQLClass.Localcmd.Parameters.Add("?data9", MySqlDbType.VarChar).Value = data9;

                    MySQLClass.Localcmd.ExecuteNonQuery();
                    // The log is written only after ExecuteNonQuery succeeds, because a failed
                    // execute throws and jumps to the catch.
                    if (Vars.SaveQueries)
                    {
                        Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText, MySQLClass.Localcmd.Parameters);
                    }

                    return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Deletes rows using the first filter that applies, so only one filter ever reaches the
        /// WHERE clause. Both an invoice id and a type give a match on both columns. The id alone
        /// or the type alone gives a single-column match. The And prefix is used only when both are
        /// blank. Returns true once the statement runs and the log is written, and false on a
        /// MySqlException.
        /// </summary>
        public static bool delete(string theinvoice = "" , string itype = "" , string And = "" , MySqlCommand cmd1 = null)
        {
            try
            {

                if (cmd1 == null) cmd1 = MySQLClass.Localcmd;
                cmd1.Parameters.Clear();
                // With every argument blank the condition stays ";", so the statement has no WHERE
                // clause and removes every row in the table.
                string cond = ";";
                // Example: theinvoice "A12" with itype "" falls to the second branch, giving
                // "WHERE theInvoiceId = ?theInvoiceId" with a single parameter.
                if ( !string.IsNullOrWhiteSpace(theinvoice) && !string.IsNullOrWhiteSpace(itype) )
                {
                    cond = " WHERE theInvoiceId = ?theInvoiceId AND IType = ?IType;";
                    cmd1.Parameters.AddWithValue("?theInvoiceId", theinvoice);
                    cmd1.Parameters.AddWithValue("?IType", itype);
                }
                else if (!string.IsNullOrWhiteSpace(theinvoice) )
                {
                    cond = " WHERE theInvoiceId = ?theInvoiceId;";
                    cmd1.Parameters.AddWithValue("?theInvoiceId", theinvoice);
                }
                else if (!string.IsNullOrWhiteSpace(itype) )
                {
                    cond = " WHERE IType = ?IType; ";
                    cmd1.Parameters.AddWithValue("?IType", itype);
                }
                else if (!string.IsNullOrWhiteSpace(And) )
                {
                    // Matches types that start with And: And "Sh" binds "Sh%", so types such as
                    // "Sh" or "Shx" are removed.
                    cond = " WHERE IType LIKE ?And; ";
                    cmd1.Parameters.AddWithValue("?And", And + "%");
                }

                cmd1.CommandText = "DELETE FROM invoicesdata" + cond;
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
                }
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the first row that matches both the invoice id and the type, or null when none
        /// does. Any further matching rows are ignored.
        /// </summary>
        public static InvoicesData retreiveInvoicesData(string theinvoiceid, string itype , string detid = "")
        {
            MySQLClass.cmd3.CommandText = "SELECT * FROM invoicesdata WHERE theInvoiceId = ?theInvoiceId AND IType = ?IType;";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.AddWithValue("?theInvoiceId", theinvoiceid);
            MySQLClass.cmd3.Parameters.AddWithValue("?IType", itype);
            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();

            InvoicesData dt = null;
            if (reader.Read())
            {
                dt = new InvoicesData();
                // SELECT * relies on the table's column order: ordinal 0 is theInvoiceId, 1 is
                // DetId, 2 is IType, and data1 to data9 sit at ordinals 3 to 11.
                dt.theInvoiceId = reader.GetValue<string>(0);
                dt.DetId = reader.GetInt32(1);
                dt.IType = reader.GetValue<string>(2);
                dt.data1 = reader.GetValue<string>(3);
                dt.data2 = reader.GetValue<string>(4);
                dt.data3 = reader.GetValue<string>(5);
                dt.data4 = reader.GetValue<string>(6);
                dt.data5 = reader.GetValue<string>(7);
                dt.data6 = reader.GetValue<string>(8);
                dt.data7 = reader.GetValue<string>(9);
                dt.data8 = reader.GetValue<string>(10);
                dt.data9 = reader.GetValue<string>(11);
            }

            // The reader is closed before returning because the connection can't run another
            // command while it is open.
            reader.Close();

            return dt;
        }


        /// <summary>
        /// Finds the first row whose data1, data5 and IType equal the three arguments, and returns
        /// null when nothing matches. The columns are read by ordinal in the same layout as
        /// retreiveInvoicesData.
        /// </summary>
        public static InvoicesData retreiveShoesData(string orderid , string Stage , string itype)
        {
            MySQLClass.cmd3.CommandText = " SELECT * FROM invoicesdata  WHERE data1 = ?orderid AND data5 = ?Stage  AND IType = ?IType;";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.AddWithValue("?orderid", orderid);
            MySQLClass.cmd3.Parameters.AddWithValue("?Stage", Stage);
            MySQLClass.cmd3.Parameters.AddWithValue("?IType", itype);
            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();

            InvoicesData dt = null;
            if (reader.Read())
            {
                dt = new InvoicesData();
                dt.theInvoiceId = reader.GetValue<string>(0);
                dt.DetId = reader.GetInt32(1);
                dt.IType = reader.GetValue<string>(2);
                dt.data1 = reader.GetValue<string>(3);
                dt.data2 = reader.GetValue<string>(4);
                dt.data3 = reader.GetValue<string>(5);
                dt.data4 = reader.GetValue<string>(6);
                dt.data5 = reader.GetValue<string>(7);
                dt.data6 = reader.GetValue<string>(8);
                dt.data7 = reader.GetValue<string>(9);
                dt.data8 = reader.GetValue<string>(10);
                dt.data9 = reader.GetValue<string>(11);
 
            }

            // This close is not in a finally block, so an exception thrown while reading leaves
            // the reader open.
            reader.Close();

            return dt;
        }


        /// <summary>
        /// Counts rows in moneydet whose money record has a moneytype that doesn't start with
        /// "Invoice". It also skips any money id already stored as theinvoiceid in an invoicesdata
        /// row of type "AndMoney".
        /// </summary>
        public static int getNewMoneyCount()
        {
            int count = 0;
            MySqlDataReader reader = null;
            try
            {
                // COUNT counts detail rows, not money records: a money record with three non-null
                // moneydet rows that passes the filters adds 3.
                MySQLClass.Localcmd.CommandText = 
                    @"SELECT COUNT(mdet.MoneyId) FROM moneydet AS mdet JOIN money AS m ON m.moneyid = mdet.moneyid 
                    AND m.moneytype NOT LIKE 'Invoice%'  AND mdet.moneyid NOT IN(
                    SELECT theinvoiceid FROM invoicesdata AS am WHERE am.itype = 'AndMoney') ; ";
                reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.Read())
                {
                    count = reader.GetInt32(0); 
                }

            }
            catch { }
            finally { if(reader != null) reader.Close(); }
 

            // The catch swallows every exception, so a failed query returns 0, the same as an
            // empty result. The finally block closes the reader in either case.
            return count;
        }

         

        /// <summary>
        /// Returns every row that matches the invoice id and the type, optionally narrowed to one
        /// detail id. The list comes back empty rather than null when nothing matches.
        /// </summary>
        public static List<InvoicesData> retreive(string theinvoiceid, string itype, string detid = "")
        {
            // The detid clause and its parameter are added together, so the SQL and the bound
            // values stay in step. Example: detid "" gives no detid filter, while detid "3" adds
            // "AND detid = ?detid" bound to "3".
            MySQLClass.cmd3.CommandText = "SELECT * FROM invoicesdata WHERE theInvoiceId = ?theInvoiceId AND IType = ?IType " + (   string.IsNullOrWhiteSpace(detid) ? ""  : " AND detid = ?detid "     )  +";";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.AddWithValue("?theInvoiceId", theinvoiceid);
            MySQLClass.cmd3.Parameters.AddWithValue("?IType", itype);
            if (!string.IsNullOrWhiteSpace(detid))
            {
                MySQLClass.cmd3.Parameters.AddWithValue("?detid", detid);
            }
            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();
            List<InvoicesData> List = new List<InvoicesData>();

            // Each row becomes a new object read by the same ordinals as the single-row readers,
            // and rows are added in the order the server returns them.
            while (reader.Read())
            {
                InvoicesData dt = new InvoicesData();
                dt.theInvoiceId = reader.GetValue<string>(0);
                dt.DetId = reader.GetInt32(1);
                dt.IType = reader.GetValue<string>(2);
                dt.data1 = reader.GetValue<string>(3);
                dt.data2 = reader.GetValue<string>(4);
                dt.data3 = reader.GetValue<string>(5);
                dt.data4 = reader.GetValue<string>(6);
                dt.data5 = reader.GetValue<string>(7);
                dt.data6 = reader.GetValue<string>(8);
                dt.data7 = reader.GetValue<string>(9);
                dt.data8 = reader.GetValue<string>(10);
                dt.data9 = reader.GetValue<string>(11);

                List.Add(dt);
            }

            reader.Close();

            return List;
        }
    }
}
