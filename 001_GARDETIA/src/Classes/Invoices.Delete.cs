/*
 * Deletes invoices and their linked payment, detail and cost rows from MySQL, and builds invoice
 * data for Android clients. Nearly every method shares the static MySQLClass.cmd1 command, setting
 * its CommandText and running it, so calls must not overlap on that command. Several deletes run
 * as one batch of statements, and their order matters where a later statement reads a table an
 * earlier one changes. BindIdList turns a comma-separated id string into numbered parameters for
 * IN lists. AndroidInvoices and ExportAndroidInvoices share the same window query: AndroidInvoices
 * returns separator-joined text, while ExportAndroidInvoices returns Invoices objects.
 */
using System;
using System.Data.Common;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using static GARDETIA.Global.HelperVars;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
        /// <summary>
        /// Clears every invoice, payment and cost table. Any failure is passed on to the caller.
        /// </summary>
        public static void DeleteAll(bool restartAutoIncrement = false)
        {
            // A call with no arguments binds to the parameterless DeleteAll overload below, so
            // this body runs only when the flag is passed explicitly.
            try
            {
                // TRUNCATE empties the table and restarts its auto-increment counter, while DELETE
                // removes the rows and keeps the counter where it was.
                if (restartAutoIncrement)
                {
                    MySQLClass.cmd1.CommandText = "TRUNCATE TABLE invoices;" + "TRUNCATE TABLE money;";
                    MySQLClass.cmd1.ExecuteNonQuery();
                }
                else
                {
                    MySQLClass.cmd1.CommandText = "DELETE FROM invoices;" + "DELETE FROM money;";
                    MySQLClass.cmd1.ExecuteNonQuery();
                }
                MySQLClass.cmd1.CommandText = "DELETE FROM costsdet;" + "DELETE FROM invoicesdet;" + "DELETE FROM invoicesdata;" + "DELETE FROM moneydet;";
                MySQLClass.cmd1.ExecuteNonQuery();
                // Only the last batch, the detail-table deletes, is logged, because CommandText
                // has been overwritten by the time this runs.
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Returns matching invoice ids as one comma-separated string, such as "3,7". The string is
        /// empty when nothing matches.
        /// </summary>
        public static string AllInvoiceIdsToDelete(string manualid = "", bool all = false)

        {
            MySqlDataReader Reader = null;
            string ids = "";
            try
            {
                // With all set, every invoice id is returned. Otherwise a blank manualid selects
                // invoices whose manualid has no '*', and a non-blank one selects manualids that
                // contain the given text.
                if (all == true)
                { MySQLClass.cmd1.CommandText = "Select invoiceid" +
                " FROM invoices"
                + ";"; }

                else
                { MySQLClass.cmd1.CommandText = "Select invoiceid" +
                " FROM invoices" +
                " WHERE  " + (string.IsNullOrWhiteSpace(manualid) ? " LOCATE('*',manualid) = 0 " : " manualid like '%" + MySqlHelper.EscapeString(manualid) + "%' ") + ";"; }

                Reader = MySQLClass.cmd1.ExecuteReader();
               
                while (Reader.Read())
                    ids = ids + Convert.ToString(Reader.GetValue<string>(0)) + ",";
                // Every id is followed by a comma, so the final one is dropped: "3,7," becomes
                // "3,7".
                if (ids !="") ids = ids.Substring(0, ids.Length -1);

            }
            catch { }
            // Errors are swallowed above, so the caller gets whatever ids were read before the
            // failure, possibly "".
            Reader?.Close();
            return ids;
        }
        /// <summary>
        /// Deletes the invoices that match the manualid rule in AllInvoiceIdsToDelete. It then
        /// removes detail and payment rows left without an invoice, and moves recent dates back one
        /// year. The batch assumes no views named ids or ids2 already exist.
        /// </summary>
        public static void DeleteAllExceptSome(string manualid = "")
        {
            try
            {
                // The statements run in order. The ids view lists the surviving invoices, so the
                // detail deletes keep only rows for those invoices. The ids2 view is created after
                // moneydet has been trimmed, so money headers no longer referenced by any moneydet
                // row are removed. In the last two updates, a date within the past month, for
                // example ten days ago, becomes the same day one year earlier, with its time part
                // dropped by DATE().
                MySQLClass.cmd1.CommandText = "DELETE FROM invoices" +
                " WHERE  " + (string.IsNullOrWhiteSpace(manualid) ? " LOCATE('*',manualid) = 0 " : " manualid like '%" + MySqlHelper.EscapeString(manualid) + "%' ") + ";" +
                " CREATE VIEW ids AS SELECT invoiceid FROM invoices;" +
                " DELETE FROM costsdet WHERE theinvoiceid NOT IN(SELECT invoiceid FROM ids);" +
                " DELETE FROM invoicesdet WHERE theinvoiceid NOT IN(SELECT invoiceid FROM ids);" +
                " DELETE FROM moneydet WHERE theinvoiceid NOT IN(SELECT invoiceid FROM ids);" +
                " CREATE VIEW ids2 AS SELECT moneyid FROM moneydet;" +
                " DELETE FROM money WHERE moneyid NOT IN(SELECT moneyid FROM ids2);" +
                " DROP VIEW ids;" +
                " DROP VIEW ids2;" +
                " update invoices set invoicedate = DATE(invoicedate - INTERVAL 1 YEAR) where invoicedate > DATE(now() - INTERVAL 1 MONTH);" +
                " update money set moneydate = DATE(moneydate - INTERVAL 1 YEAR)  where moneydate > DATE(now() - INTERVAL 1 MONTH);";


                // Any failure is swallowed by the empty catch, and the caller is not told.
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes every invoice header but leaves detail, payment and cost rows. Because the table
        /// is empty when the counter is reset, new invoices start numbering at 1. Errors are
        /// swallowed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM invoices;" +
                "ALTER TABLE invoices AUTO_INCREMENT = 1;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                }
            }
            catch { }
        }

        /// <summary>
        /// Uses no instance state. The table names are spliced into the SQL text as given, and only
        /// the id is escaped and quoted. A caller may pass its own command, otherwise the shared
        /// cmd1 is used. Nothing is logged here.
        /// </summary>
        public void PermenantDelete(string invoiceId, string TableName = "invoices", string TableName1 = "invoicesdet", MySqlCommand? cmd1 = null)
        {
            cmd1 ??= MySQLClass.cmd1;
            invoiceId = MySqlHelper.EscapeString(invoiceId ?? "");
            // Detail rows are deleted before the header row.
            cmd1.CommandText = $"DELETE FROM {TableName1} where theinvoiceid = '{invoiceId}' ;" +
                                   $"DELETE FROM {TableName} where invoiceid = '{invoiceId}';";
            cmd1.ExecuteNonQuery();
        }

                /// <summary>
                /// Deletes headers and details for every listed id, bound as parameters through
                /// BindIdList. An empty or all-blank list becomes IN (NULL), which matches nothing.
                /// </summary>
                public static void PermenantDeleteByIds(string Ids)
        {
            string idList = BindIdList(MySQLClass.cmd1, Ids);
            MySQLClass.cmd1.CommandText = "DELETE FROM invoices WHERE invoiceid IN (" + idList + ")" +
                                   ";DELETE FROM invoicesdet WHERE theinvoiceid IN (" + idList + ");";
            MySQLClass.cmd1.ExecuteNonQuery();
        }

        private static string BindIdList(MySqlCommand cmd, string ids)
        {
            cmd.Parameters.Clear();
            List<string> names = new();
            foreach (string id in (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToArray())
            {
                string name = "@id" + names.Count;
                cmd.Parameters.AddWithValue(name, id);
                names.Add(name);
            }
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }
              /// <summary>
              /// Removes one invoice along with its details, its costs and the payments linked to
              /// it, and logs the batch when query logging is on. Failures reach the caller.
              /// </summary>
              public static void ClearInvoiceAndDet(string invoiceId)
        {
            invoiceId = MySqlHelper.EscapeString(invoiceId ?? "");
            // The money delete finds its ids through a subquery on moneydet, so it must run before
            // the moneydet rows for this invoice are deleted.
            MySQLClass.cmd1.CommandText = "DELETE FROM invoicesdet" +
                           " where theinvoiceid = '" + invoiceId + "'" +
                           " ;DELETE FROM invoices" +
                           " where invoiceid = '" + invoiceId + "'" +
                           ";DELETE FROM money Where moneyid in (select moneyid from moneydet where theinvoiceid = '" + invoiceId + "')" +
                           ";DELETE FROM moneydet" +
                           " where theinvoiceid = '" + invoiceId + "' " +
                           "; DELETE FROM costsdet" +
                           " where theinvoiceid = '" + invoiceId + "' ;";
            MySQLClass.cmd1.ExecuteNonQuery();
            if (Vars.SaveQueries)
            {
                Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
        }

        /// <summary>
        /// Deletes the payments and invoices tied to account AccID, but skips invoices whose
        /// resourceid is not '0'. It returns those skipped invoice ids as a comma-separated string,
        /// whether or not anything was deleted.
        /// </summary>
        public static string DeleteByAccIdAll(string AccID)
        {
            MySqlDataReader Reader = null;
            string invoicesIDs = "";
            AccID = MySqlHelper.EscapeString(AccID ?? "");
            // Collects the skipped invoices first, for example "4,8", so both following queries
            // can exclude them with NOT IN.
            MySQLClass.cmd1.CommandText = "SELECT invoiceid FROM invoices WHERE resourceid != '0'; ";
            Reader = MySQLClass.cmd1.ExecuteReader();
            while (
         
                Reader.Read()) 
                invoicesIDs = invoicesIDs + Convert.ToString(Reader.GetValue<string>(0)) + ",";
            if (!invoicesIDs.Equals(""))
                invoicesIDs = invoicesIDs.Substring(0, invoicesIDs.Length - 1);
            Reader.Close();

            MySQLClass.cmd1.CommandText = "(SELECT DISTINCT moneyid FROM moneydet WHERE theaccountid = '" + AccID + "' " +
                       (string.IsNullOrWhiteSpace(invoicesIDs) ? " " : " AND theinvoiceid NOT IN (" + invoicesIDs + ") ") + ");";
            Reader = MySQLClass.cmd1.ExecuteReader();

            string moneyIds = "", inv = "";
            while (
                Reader.Read()) moneyIds = moneyIds + Convert.ToString(Reader.GetValue<string>(0)) + ",";
            Reader.Close();
            // If the account has no payment lines outside the skipped invoices, nothing is
            // deleted.
            if (moneyIds.Equals(""))
                return invoicesIDs;
            moneyIds = moneyIds.Substring(0, moneyIds.Length - 1);
            MySQLClass.cmd1.CommandText = "(SELECT DISTINCT theinvoiceid FROM moneydet WHERE theaccountid = '" + AccID + "' " +
                                          (string.IsNullOrWhiteSpace(invoicesIDs) ? " " : " AND theinvoiceid NOT IN (" + invoicesIDs + ") ") + ");";
            Reader = MySQLClass.cmd1.ExecuteReader();

            while (
                Reader.Read()) inv = inv + Convert.ToString(Reader.GetValue<string>(0)) + ",";
            Reader.Close();
            // If no invoice ids are found, the payment ids collected above are not used, and the
            // method returns without deleting anything.
            if (inv.Equals(""))
                return invoicesIDs;
            inv = inv.Substring(0, inv.Length - 1);

            MySQLClass.cmd1.CommandText = " DELETE FROM money" +
                       " WHERE moneyid IN " +
                       " (" + moneyIds + "); ";
            // The moneydet delete matches on moneyid, not on account, so every line of those
            // payments is removed, including lines booked to other accounts.
            MySQLClass.cmd1.CommandText += " DELETE FROM moneydet WHERE moneyid IN " +
                        " (" + moneyIds + ");";
            MySQLClass.cmd1.CommandText += " DELETE FROM invoices" +
             " WHERE invoiceid in (" + inv + ");";
            MySQLClass.cmd1.CommandText += " DELETE FROM invoicesdet" +
                    " WHERE theinvoiceid IN ( " + inv + ");";
            MySQLClass.cmd1.CommandText += " DELETE FROM costsdet" +
       " WHERE theinvoiceid IN ( " + inv + "); ";
            MySQLClass.cmd1.ExecuteNonQuery();
            if (Vars.SaveQueries)
            {
                Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
            }
            return invoicesIDs;
        }
            /// <summary>
            /// Returns invoice records as text: fields are joined with SEPD2, and each record ends
            /// with SEPR2. Two opening records, a buy and a sell, always come first. Query rows
            /// follow for the listed Ids that fall inside the day window set by the profile's
            /// options.
            /// </summary>
            public static string AndroidInvoices(string Ids, string ProfId, MySqlCommand? cmd1)
        {
            string allInvoices = "";
            int numOfDays = 0;
            AndroidProfiles profile = AndroidProfiles.GetProfileById(ProfId);
            // The profile's own option is used when the profile exists; otherwise the system-wide
            // option is used.
            string s = profile == null ? SystemOptions.GetVal("Android-GetData-InMonth") :
             AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", profile.ProfileID);
            // A value containing "d" counts days, and anything else counts months of 30 days:
            // "45d" gives 45 and "2" gives 60. Text that does not parse throws from int.Parse.
            if (s.ToLower().Contains("d"))
            {
                numOfDays = int.Parse(s.ToLower().Replace("d", ""));
            }
            else
            {
                numOfDays = int.Parse(s) * 30;
            }
                        ////////////// for opening invoices
            allInvoices += "0" + HelperVars.SEPD2 +
                UserParameter.CurrentUser.DefCapitalAcc + HelperVars.SEPD2 +
                                            "".Replace(System.Environment.NewLine,"") + HelperVars.SEPD2 + //Invoice Note
                                            DateTime.Now.AddDays(-numOfDays).ToString(DateTimeFormat) + HelperVars.SEPD2 +
                                            DateTime.Now.AddDays(-numOfDays).ToString(DateTimeFormat) + HelperVars.SEPD2 +
                                            "Buy" + HelperVars.SEPD2 +
                                            "فاتورة شراء افتتاحية" + HelperVars.SEPD2 +
                                            "0" + HelperVars.SEPD2 +//MaintenanceId
                                            "0" + HelperVars.SEPD2 +//ResourceId
                                            "0" + HelperVars.SEPD2 +//totValue
                                            "0" + HelperVars.SEPD2 +//Tax Value
                                            "0" + HelperVars.SEPD2 +//Disc Value
                                            "0" + HelperVars.SEPD2 +//DiscountValue
                                            "1" + HelperVars.SEPR2;
                        // Both opening records use the user's default capital account and are
                        // dated numOfDays ago. They have the same 14 fields as the query rows
                        // below, with project 1 in the last field.
                        allInvoices += "0" + HelperVars.SEPD2 +
                            UserParameter.CurrentUser.DefCapitalAcc + HelperVars.SEPD2 +
                                                        "".Replace(System.Environment.NewLine, "") + HelperVars.SEPD2 + //Invoice Note
                                                        DateTime.Now.AddDays(-numOfDays).ToString(DateTimeFormat) + HelperVars.SEPD2 +
                                                        DateTime.Now.AddDays(-numOfDays).ToString(DateTimeFormat) + HelperVars.SEPD2 +
                                                        "Sell" + HelperVars.SEPD2 +
                                                        "فاتورة بيع افتتاحية" + HelperVars.SEPD2 +
                                                        "0" + HelperVars.SEPD2 +//MaintenanceId
                                                        "0" + HelperVars.SEPD2 +//ResourceId
                                                        "0" + HelperVars.SEPD2 +//totValue
                                                        "0" + HelperVars.SEPD2 +//Tax Value
                                                        "0" + HelperVars.SEPD2 +//Disc Value
                                                        "0" + HelperVars.SEPD2 +//DiscountValue
                                                        "1" + HelperVars.SEPR2;

            // With no ids, only the two opening records are returned, still ending in SEPR2.
            if (Ids.Trim() == "")
                return allInvoices;

            // The window is measured in whole days back from today, and the {0} slot receives the
            // bound parameter list. ImagesCount is selected, but this method does not write it.
            string query = " SELECT invoiceid,theaccountid,InvoiceNote,InvoiceDate,GetDate,  invoiceType, ManualId,MaintenanceId,ResourceId,totValue,TaxId,DiscountId,IFNULL(DiscountValue,'0'), " +
                         " theProjectId,ImagesCount  FROM invoices AS i  WHERE DATE(i.invoicedate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + numOfDays.ToString() + " DAY)) "
            + "and i.invoiceid in ({0}) ORDER BY invoiceid ASC;";
            MySqlDataReader Reader = null;
            try
            {
                // With no command supplied, the shared cmd3 is used instead of cmd1.
                if (cmd1 == null)
                {
                    MySQLClass.cmd3.CommandText = string.Format(query, BindIdList(MySQLClass.cmd3, Ids));
                    Reader = MySQLClass.cmd3.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = string.Format(query, BindIdList(cmd1, Ids));
                    Reader = cmd1.ExecuteReader();
                }
                while (Reader.Read())
                {
                    allInvoices +=
                                         Reader.GetValue<string>(0) + SEPD2 +
                                            Reader.GetValue<string>(1) + SEPD2 +
                                            (Reader.IsDBNull(2) ? "" : Reader.GetValue<string>(2).Replace(System.Environment.NewLine, "")) + SEPD2 +
                                            Reader.GetDateTime(3).ToString(DateTimeFormat) + SEPD2 +
                                            Reader.GetDateTime(4).ToString(DateTimeFormat) + SEPD2 +
                                           Reader.GetValue<string>(5) + SEPD2 +
                                           Reader.GetValue<string>(6) + SEPD2 +
                                            Reader.GetValue<string>(7) + SEPD2 +
                                            Reader.GetValue<string>(8) + SEPD2 +
                                            Reader.GetValue<string>(9) + SEPD2 +
                                            Reader.GetValue<string>(10) + SEPD2 +
                                            Reader.GetValue<string>(11) + SEPD2 +
                                            Reader.GetValue<string>(12) + SEPD2 +
                                            Reader.GetValue<string>(13) + SEPR2;
                }
                // The opening records make the text non-empty here, so this drops its final
                // character.
                if (!allInvoices.Trim().Equals(""))
                    allInvoices = allInvoices.Substring(0, allInvoices.Length - 1);
                else allInvoices = " ";
            }
            catch (Exception e)
            {
                // Errors are passed on to the caller, so no partial text is returned.
                _ = e;
                throw;
            }
            finally
            {
                // The reader is closed whether the loop finishes or throws, which releases the
                // command's connection for the next query.
                if (Reader != null) Reader.Close();
            }
            return allInvoices;
        }

        /// <summary>
        /// Builds the same data as AndroidInvoices, but as Invoices objects: the two opening
        /// invoices first, then one object per returned row. It needs a non-null cmd1 and has no
        /// cmd3 fallback.
        /// </summary>
        public static async Task< List <Invoices> >ExportAndroidInvoices(string Ids, string ProfId, MySqlCommand? cmd1)
        {
            int numOfDays = 0;
            AndroidProfiles profile = AndroidProfiles.GetProfileById(ProfId);
            string s = profile == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", profile.ProfileID);
            if (s.ToLower().Contains("d"))
            {
                numOfDays = int.Parse(s.ToLower().Replace("d", ""));
            }
            else
            {
                numOfDays = int.Parse(s) * 30;
            }
                        ////////////// for opening invoices
            Invoices opInv =new();
            // The opening invoices set only these fields; the rest keep their defaults.
            opInv.InvoiceId= 0;
            opInv.theAccountId= UserParameter.CurrentUser.DefCapitalAcc;
            opInv.InvoiceDate= DateTime.Now.AddDays(-numOfDays);
            opInv.GetDate = DateTime.Now.AddDays(-numOfDays);
            opInv.invoiceType="Buy" ;
            opInv.ManualId="فاتورة شراء افتتاحية" ;
            opInv.DiscountValue="0";
            opInv.theProjectId=1;

            Invoices opInv1 = new();
            opInv1.InvoiceId = 0;
            opInv1.theAccountId = UserParameter.CurrentUser.DefCapitalAcc;
            opInv1.InvoiceDate = DateTime.Now.AddDays(-numOfDays);
            opInv1.GetDate = DateTime.Now.AddDays(-numOfDays);
            opInv1.invoiceType = "Sell";
            opInv1.ManualId = "فاتورة بيع افتتاحية";
            opInv1.DiscountValue = "0";
            opInv1.theProjectId = 1;
            List <Invoices> ListInvoices = new();
            ListInvoices.Add(opInv);
            ListInvoices.Add(opInv1);
            // With no ids, the list holds just the two opening invoices.
            if (Ids.Trim() == "")
                return ListInvoices;

            string query = " SELECT invoiceid,theaccountid,InvoiceNote,InvoiceDate,GetDate,  invoiceType, ManualId,MaintenanceId,ResourceId,totValue,TaxId,DiscountId,IFNULL(DiscountValue,'0'), " +
                         " theProjectId,ImagesCount  FROM invoices AS i  WHERE DATE(i.invoicedate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + numOfDays.ToString() + " DAY)) "
            + "and i.invoiceid in ({0}) ORDER BY invoiceid ASC;";
            DbDataReader Reader = null;
            try
            {
                cmd1.CommandText = string.Format(query, BindIdList(cmd1, Ids));
                Reader = await cmd1.ExecuteReaderAsync();
                while (Reader.Read())
                {
                    // j is incremented before every read after the first, so the fields map to
                    // columns 0 through 14 in the order of the SELECT list.
                    int j = 0;
                    Invoices inv = new();
                    inv.InvoiceId = Reader.GetInt64(j);
                    inv.theAccountId = Reader.GetValue<string>(++j);
                    inv.InvoiceNote = Reader.GetValue<string>(++j);
                    inv.InvoiceDate = Reader.GetDateTime(++j);
                    inv.GetDate = Reader.GetDateTime(++j);
                    inv.invoiceType = Reader.GetValue<string>(++j);
                    inv.ManualId = Reader.GetValue<string>(++j);
                    inv.MaintenanceId = Reader.GetInt32(++j);
                    inv.ResourceId = Reader.GetInt32(++j);
                    inv.totValue = Reader.GetDouble(++j);
                    inv.TaxId = Reader.GetInt32(++j);
                    inv.DiscountId = Reader.GetInt32(++j);
                    inv.DiscountValue = Reader.GetValue<string>(++j);
                    inv.theProjectId = Reader.GetInt64(++j);
                    inv.ImagesCount = Reader.GetInt32(++j);
                    ListInvoices.Add(inv);
                }

                // Any failure, including a null cmd1, a bad option value or a type mismatch in a
                // column, lands in the empty catch, and the method then returns null instead of a
                // partial list.
                return ListInvoices;
            }
            catch
            {

            }
            finally
            {
                if (Reader != null) 
                    Reader.Close();
            }
            return null;
        }

        /// <summary>
        /// Returns four totals for AccId, in the order shown by the column aliases. A value stays 0
        /// when the query returns no row.
        /// </summary>
        public static double[] TotalsSums(string AccId, string from)
        {
            // Unfilled slots stay 0.
            double[] values = new double[4];
            AccId = MySqlHelper.EscapeString(AccId ?? "");
            from = MySqlHelper.EscapeString(from ?? "");
            // A template: YYY becomes the date comparison, XXX an extra currency filter, and
            // currval a divisor for the negative sum. Each filled copy is a scalar subquery
            // returning one absolute net amount for AccId.
            string select = " (SELECT" +
                            " ABS(IFNULL(SUM(mdet.moneypos)-SUM(mdet.moneyneg)/currval,0)) AS tot " +
                            " FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid " +
            " WHERE DATE(m.moneydate) YYY DATE('" + from + "') " +
                            " AND mdet.theaccountid = '" + AccId + "' " +
                            " XXX ) ";
            // The first column is the balance up to and including the date across all currencies,
            // with currval set to 1, minus that day's movements in currencies other than 1. The
            // other three columns are that day's totals for currencies 2, 3 and 4. In those three,
            // currval is left unreplaced, so it refers to a currval column of the joined tables.
            // Each FORMAT call gives one decimal place.
            MySQLClass.cmd3.CommandText = " SELECT FORMAT(SUM(شيكل),'" + 1 + "'),FORMAT(SUM(دينار),'" + 1 + "'),FORMAT(SUM(دولار),'"
                + 1 + "'),FORMAT(SUM(يورو),'" + 1 + "') FROM ( SELECT " + Environment.NewLine +
                select.Replace("XXX", "").Replace("YYY", "<=").Replace("currval", "1") + " - " + select.Replace("XXX", "AND m.currid != '1'").Replace("YYY", "=").Replace("currval", "1") + " AS 'شيكل', " + Environment.NewLine +
                select.Replace("XXX", "AND m.currid = '2'").Replace("YYY", "=") + " AS 'دينار', " + Environment.NewLine +
                select.Replace("XXX", "AND m.currid = '3'").Replace("YYY", "=") + " AS 'دولار', " + Environment.NewLine +
                select.Replace("XXX", "AND m.currid = '4'").Replace("YYY", "=") + " AS 'يورو' " + Environment.NewLine +
                " ) AS res " + Environment.NewLine;

            MySqlDataReader Reader = null;
            try
            {
                Reader = MySQLClass.cmd3.ExecuteReader();
                // The outer SELECT aggregates without GROUP BY, so at most one row comes back.
                if (Reader.Read())
                {
                    values[0] = Reader.GetDouble(0);
                    values[1] = Reader.GetDouble(1);
                    values[2] = Reader.GetDouble(2);
                    values[3] = Reader.GetDouble(3);
                }
            }
            catch { throw; }
            finally
            {
                Reader?.Close();
            }

            return values;
        }
    }
}
