/*
 * Maps rows of the itemserials table, one row per serial number recorded on an invoice line, to
 * ItemSerial objects, and runs every read and write on that table. A row is identified by serial,
 * invoice, invoice line and item. UsedInvoice and UsedInvoiceDetId point at the later invoice line
 * that consumed the serial, and 0 in both means the serial is still free. Most methods build a SQL
 * string, escaping text values through SqlText, and run it on a MySqlCommand that defaults to the
 * shared MySQLClass.cmd1 (cmd3 for the two export readers), so a reader must be closed before that
 * command runs again. Row reads go through FillItemserialValues, which depends on the column order
 * created by CreateItemSerialMYSQLQuery. Lookups pick rows by status pairs: Buy/ReturnSell rows
 * are what a sale or purchase return consumes, and Sell/ReturnBuy rows are what a sale return
 * consumes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using MySql.Data.MySqlClient;
using static GARDETIA.Classes.Database.MySQLClass;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One itemserials row. The properties are declared in the same order as the table columns, and
    /// Insert, InsertString and FillItemserialValues all rely on that order.
    /// </summary>
    public class ItemSerial
    {
        /// <summary>
        /// Stored and read back trimmed: Insert, Update and Delete trim it before use, and
        /// FillItemserialValues trims what it reads.
        /// </summary>
        public string SerialString { get; set; }

        /// <summary>
        /// Invoice that recorded this serial. Together with InvoiceDetId, SerialString and ItemId
        /// it forms the match key used by Update and Delete.
        /// </summary>
        public long InvoiceId { get; set; }

        /// <summary>
        /// Line number within InvoiceId. It is matched against invoicesdet.detid in the joins
        /// further down.
        /// </summary>
        public int InvoiceDetId { get; set; }

        public string ItemId { get; set; }

        /// <summary>
        /// The code compares this against 'Buy', 'Sell', 'ReturnSell' and 'ReturnBuy'. Which pair a
        /// query accepts decides whether the serial counts as in stock or as sold.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Written as text in HelperVars.DateOnlyFormat. GetItemSerialDateExpDate adds the item's
        /// expdays to it.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Invoice that consumed this serial. The value 0 marks the serial as free, and most
        /// availability queries filter on usedinvoice = '0'.
        /// </summary>
        public long UsedInvoice { get; set; }

        /// <summary>
        /// Line of UsedInvoice that consumed the serial. It is also 0 while the serial is free.
        /// </summary>
        public int UsedInvoiceDetId { get; set; }

        /// <summary>
        /// A new object starts free. UsedInvoiceDetId is already 0 as the int default, so only
        /// UsedInvoice is set.
        /// </summary>
        public ItemSerial()
        {
            UsedInvoice = 0;
        }

        /// <summary>
        /// Returns DDL for the table. There is no primary or unique key, so the table itself does
        /// not block two rows with the same serial, invoice, line and item. Update and Delete then
        /// act on all such rows at once.
        /// </summary>
        public static string CreateItemSerialMYSQLQuery()
        {
            // The column order here is the order INSERT ... VALUES (no column list) and the
            // positional reads in FillItemserialValues expect.
            return "CREATE TABLE " +
                   "IF NOT EXISTS ItemSerials" +
                   "(" +
                   "SerialString VARCHAR(300)," +
                   "InvoiceId BIGINT," +
                   "InvoiceDetId INT," +
                   "ItemId VARCHAR(100)," +
                   "Status VARCHAR(100)," +
                   "EndDate " +
                   "DATE," +
                   "UsedInvoice BIGINT," +
                   "UsedInvoiceDetId INT" +
                   ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        }

        /// <summary>
        /// Writes this object as a new row. It uses the caller's command if one is passed,
        /// otherwise the shared cmd1. Only a MySqlException becomes false. Other exceptions
        /// propagate, for example the one SerialString.Trim() raises when SerialString is null.
        /// </summary>
        public bool Insert(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;

            try
            {
                // The values follow the table's column order because the INSERT names no columns.
                // The numeric ids are written unquoted, while the two used fields are sent as
                // quoted text that MySQL converts to numbers.
                cmd1.CommandText =
                    "START TRANSACTION;" +
                    "INSERT INTO itemserials VALUES (" +
                    "'" + SqlText(SerialString.Trim()) + "'" + "," +
                    InvoiceId + "," +
                    InvoiceDetId + "," +
                    "'" + SqlText(ItemId) + "'," +
                    "'" + SqlText(Status) + "'," +
                    "'" + EndDate.ToString(HelperVars.DateOnlyFormat) + "'," +
                    "'" + UsedInvoice + "'," +
                    "'" + UsedInvoiceDetId + "'" +
                    ");" +

                    "COMMIT;";

                // The row count is ignored. True only means the statement ran without a
                // MySqlException.
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Same INSERT text as Insert, but without the START TRANSACTION/COMMIT wrapper and without
        /// running it. This lets a caller join several of these into one command.
        /// </summary>
        public string InsertString()
        {
            return "INSERT INTO itemserials VALUES (" +
                   "'" + SqlText(SerialString.Trim()) + "'" + "," +
                   InvoiceId + "," +
                   InvoiceDetId + "," +
                   "'" + SqlText(ItemId) + "'," +
                   "'" + SqlText(Status) + "'," +
                   "'" + EndDate.ToString(HelperVars.DateOnlyFormat) + "'," +
                   "'" + UsedInvoice + "'," +
                   "'" + UsedInvoiceDetId + "'" +
                   ");";
        }

        /// <summary>
        /// Rewrites status, end date and the used link of the rows that match all four key fields.
        /// If nothing matches, it still returns true, because the affected-row count is not
        /// checked.
        /// </summary>
        public bool Update(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            try
            {
                // The key fields are only used in the WHERE clause. Changing SerialString,
                // InvoiceId, InvoiceDetId or ItemId on the object makes the statement target
                // different rows rather than rename the existing one.
                cmd1.CommandText = "UPDATE itemserials" +
                                   " SET " +
                                   " Status" + " = '" + SqlText(Status) + "', " +
                                   " EndDate" + " = '" + EndDate.ToString(HelperVars.DateOnlyFormat) + "', " +
                                   " UsedInvoice" + " = '" + UsedInvoice + "', " +
                                   " UsedInvoiceDetId" + " = '" + UsedInvoiceDetId + "' " +
                                   " WHERE " +
                                   " SerialString" + " = '" + SqlText(SerialString.Trim()) + "' " +
                                   " AND InvoiceId" + " = '" + InvoiceId + "' " +
                                   " AND InvoiceDetId" + " = '" + InvoiceDetId + "' " +
                                   " AND ItemId" + " ='" + SqlText(ItemId) + "';";

                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Always runs on the shared cmd1. The WHERE clause leaves InvoiceDetId out and the SET
        /// clause writes it, so every row with this serial, invoice and item is moved to this
        /// object's line and given its status, date and used link.
        /// </summary>
        public bool UpdateErr()
        {
            try
            {
                cmd1.CommandText = "UPDATE itemserials" +
                                   " SET " +
                                   " InvoiceDetId" + " = '" + InvoiceDetId + "', " +


                                   " Status" + " = '" + SqlText(Status) + "', " +
                                   " EndDate" + " = '" + EndDate.ToString(HelperVars.DateOnlyFormat) + "', " +
                                   " UsedInvoice" + " = '" + UsedInvoice + "', " +
                                   " UsedInvoiceDetId" + " = '" + UsedInvoiceDetId + "' " +
                                   " WHERE " +
                                   " SerialString" + " = '" + SqlText(SerialString.Trim()) + "' " +
                                   " AND InvoiceId" + " = '" + InvoiceId + "' " +
                                   " AND ItemId" + " ='" + SqlText(ItemId) + "';";

                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Empties the whole table. Any exception is swallowed, so the caller cannot tell whether
        /// rows were removed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                cmd1.CommandText = "DELETE FROM itemserials;";
                cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        public static bool UpdateConnection(string InvoiceId)
        {
            try
            {
                // Self-join: its2 is the stock row and its1 would be the row on the consuming
                // line. ISNULL(its1.serialstring) keeps only stock rows whose LEFT JOIN found no
                // such row. Only Buy/ReturnSell rows are considered.
                cmd1.CommandText = "SELECT its2.* "
                                   + " FROM itemserials AS its2  "
                                   + " LEFT JOIN itemserials AS its1 ON its1.invoiceid = its2.usedinvoice AND its1.invoicedetid = its2.usedinvoicedetid AND its2.serialstring = its1.serialstring AND its2.itemid = its1.itemid "
                                   + " WHERE its2.usedinvoice = '" + SqlText(InvoiceId) + "' AND ISNULL(its1.serialstring) AND (its2.status ='Buy' OR its2.status ='ReturnSell');";
                List<ItemSerial> Items = new List<ItemSerial>();
                // All rows are read into a list and the reader is closed before any Update. Each
                // Update reuses the same shared cmd1, which cannot run while its reader is still
                // open.
                var Reader = cmd1.ExecuteReader();
                while (Reader.Read()) Items.Add(FillItemserialValues(Reader));
                Reader.Close();
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].UsedInvoice = 0;
                    Items[i].UsedInvoiceDetId = 0;
                    // The bool from each Update is discarded, so the method reports true even if
                    // some rows failed to update.
                    Items[i].Update();
                }
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every row that matches the four key fields, including duplicates. A
        /// MySqlException falls through to the final return false.
        /// </summary>
        public bool Delete()
        {
            try
            {
                cmd1.CommandText = "DELETE FROM itemserials" +
                                   " WHERE " +
                                   "SerialString = '" + SqlText(SerialString.Trim()) + "' " +
                                   "AND InvoiceId ='" + InvoiceId + "' " +
                                   "AND InvoiceDetId ='" + InvoiceDetId + "' " +
                                   "AND ItemId = '" + SqlText(ItemId) + "';";
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }

            return false;
        }

        /// <summary>
        /// Moves every serial row from OldId to NewId, across all invoices and statuses. Errors are
        /// swallowed.
        /// </summary>
        public static void UpdateItemId(string OldId, string NewId)
        {
            try
            {
                cmd1.CommandText = "UPDATE itemserials set " +
                                   "ItemId ='" + SqlText(NewId) + "' " +
                                   "WHERE ItemId = '" + SqlText(OldId) + "';";
                cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds one Buy/ReturnSell row for the serial that is free. When usedInvoiced is positive,
        /// it also accepts rows already consumed by that invoice. For example, usedInvoiced 0
        /// matches only UsedInvoice = 0, while 25 also matches rows tied to invoice 25, so an
        /// invoice being re-edited still finds its own serials. The result is null when nothing
        /// matches.
        /// </summary>
        public static ItemSerial GetItemserialAvailable(string serialString, long usedInvoiced = 0, MySqlCommand cmd = null)
        {
            if (cmd == null) cmd = Database.MySQLClass.cmd1;

            ItemSerial result = null;

            // Only UsedInvoice is tested here, not UsedInvoiceDetId. A row held by any line of
            // usedInvoiced qualifies.
            if (usedInvoiced > 0)
                cmd.CommandText = "SELECT * FROM " +
                                  " itemserials WHERE " +
                                  " SerialString " + " = " + "'" + SqlText(serialString.Trim()) + "' " +
                                  " AND (Status" + " = 'Buy'" + " OR Status" + " = 'ReturnSell')" +
                                  " AND ( UsedInvoice" + " = " + 0 + " OR UsedInvoice" + " = " +
                                  usedInvoiced + ") " +
                                  " LIMIT 1;";
            else
                cmd.CommandText = "SELECT * FROM " +
                                  " itemserials WHERE " +
                                  " SerialString " + " = " + "'" + SqlText(serialString.Trim()) + "' " +
                                  " AND (Status" + " = 'Buy'" + " OR Status" + " = 'ReturnSell')" +
                                  " AND ( UsedInvoice" + " = " + 0 + " ) " +
                                  " LIMIT 1;";

            // ExecuteReader sits outside the try, so query errors reach the caller. Errors while
            // reading are swallowed and leave the result null.
            var reader = cmd.ExecuteReader();
            try
            {
                // LIMIT 1 has no ORDER BY, so when several rows qualify, the query does not fix
                // which one is returned.
                if (reader.Read()) result = FillItemserialValues(reader);
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Finds the Buy/ReturnSell row for this serial that is consumed by exactly this invoice
        /// and line. Returns null if no row matches.
        /// </summary>
        public static ItemSerial GetItemserialUsed(string serialString, long usedInvoiced, int usedInvoiceDetId)
        {
            ItemSerial result = null;

            cmd1.CommandText = "SELECT * FROM " +
                               " itemserials WHERE " +
                               " SerialString " + " = " + "'" + SqlText(serialString.Trim()) + "' " +
                               " AND (Status" + " = 'Buy'" + " OR Status" + " = 'ReturnSell')" +
                               " AND UsedInvoice" + " = " + usedInvoiced + " " +
                               " AND UsedInvoiceDetId" + " = " + usedInvoiceDetId + "  " +

                               " LIMIT 1;";

            var reader = cmd1.ExecuteReader();
            try
            {
                if (reader.Read()) result = FillItemserialValues(reader);
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Like the first overload, but the status condition comes from Type, which is inserted
        /// into the SQL as written. It also requires UsedInvoiceDetId to be 0 or usedInvoiceDetId.
        /// </summary>
        public static ItemSerial GetItemserialAvailable(string serialString, long usedInvoiced, int usedInvoiceDetId, string Type = "(Status = 'Buy' OR Status = 'ReturnSell')", MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = Database.MySQLClass.cmd1;
            ItemSerial result = null;

            // The two used columns are tested separately. For example, a row with UsedInvoice
            // equal to usedInvoiced and UsedInvoiceDetId 0 also qualifies.
            cmd.CommandText = "SELECT * FROM "
                              + " itemserials WHERE "
                              + " SerialString " + " = " + "'" + SqlText(serialString.Trim()) + "' "
                              + $" AND {Type} "
                              + " AND (UsedInvoice = '0' OR UsedInvoice = '" + usedInvoiced + "') "
                              + " AND (UsedInvoiceDetId ='0' OR UsedInvoiceDetId = '" + usedInvoiceDetId + "')  "
                              + " LIMIT 1;";
            var reader = cmd.ExecuteReader();
            try
            {
                if (reader.Read()) result = FillItemserialValues(reader);
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Adds an item filter to the lookup above and picks the status pair from a numeric Type.
        /// Types 1 and 3 accept stock rows (Buy/ReturnSell), and Type 4 accepts sold rows
        /// (Sell/ReturnBuy).
        /// </summary>
        public static ItemSerial GetItemserialAvailableNew(string itemid, string serialString, long usedInvoiced, int usedInvoiceDetId, int Type, MySqlCommand cmd = null)
        {
            if (cmd == null) cmd = Database.MySQLClass.cmd1;
            ItemSerial result = null;
            string where = "";

            // Only Type values 1, 3 and 4 set a status filter here.
            if (Type == 1 || Type == 3) where = " (Status = 'Buy' OR Status = 'ReturnSell') ";
            else if (Type == 4) where = " (Status = 'Sell' OR Status = 'ReturnBuy') ";

            cmd.CommandText = "SELECT * " +
                              "FROM itemserials " +
                              "WHERE " +
                              "SerialString = " +
                              "'" + SqlText(serialString.Trim()) + "' " +
                              $"AND {where} " +
                              "AND (UsedInvoice = '0' OR UsedInvoice = '" + usedInvoiced + "') " +
                              "AND (UsedInvoiceDetId ='0' OR UsedInvoiceDetId = '" + usedInvoiceDetId + "') " +
                              "AND itemid = '" + SqlText(itemid) + "' " +
                              "LIMIT 1;";
            var reader = cmd.ExecuteReader();
            try
            {
                if (reader.Read()) result = FillItemserialValues(reader);
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetItemserialAvailableNew, but keyed by OpType. It uses the caller's
        /// command or the shared cmd1.
        /// </summary>
        public static ItemSerial GetItemserialAvailable24(string itemid, string serialString, long usedInvoiced, int usedInvoiceDetId, OpType opType, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
            ItemSerial result = null;
            string where = "";

            // Sell and ReturnBuy operations consume stock, so they look for Buy/ReturnSell rows.
            // ReturnSell brings back a sold serial, so it looks for Sell/ReturnBuy rows. For any
            // other OpType the status filter stays empty.
            if (opType == OpType.Sell || opType == OpType.ReturnBuy) where = " (Status = 'Buy' OR Status = 'ReturnSell') ";
            else if (opType == OpType.ReturnSell) where = " (Status = 'Sell' OR Status = 'ReturnBuy') ";

            // Free rows or rows already tied to this invoice and line both match. This lets an
            // invoice line keep its own serial when it is reopened.
            cmd1.CommandText = "SELECT * " +
                              "FROM itemserials " +
                              "WHERE " +
                              "SerialString = " +
                              "'" + SqlText(serialString.Trim()) + "' " +
                              $"AND {where} " +
                              "AND (UsedInvoice = '0' OR UsedInvoice = '" + usedInvoiced + "') " +
                              "AND (UsedInvoiceDetId ='0' OR UsedInvoiceDetId = '" + usedInvoiceDetId + "') " +
                              "AND itemid = '" + SqlText(itemid) + "' " +
                              "LIMIT 1;";
            var reader = cmd1.ExecuteReader();
            try
            {
                if (reader.Read()) result = FillItemserialValues(reader);
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns the row this serial was recorded under on the given invoice line, whatever its
        /// status or used link. Returns null if there is none.
        /// </summary>
        public static ItemSerial GetItemserialBySerailStringAndInvoiceId(string serialString, long invoiceId, int invoiceDetId)
        {
            ItemSerial result = null;

            cmd1.CommandText = "SELECT * FROM " +
                               " itemserials WHERE " +
                               " SerialString " + " = " + "'" + SqlText(serialString.Trim()) + "' " +
                               " AND InvoiceId " + " = " + "'" + invoiceId + "' " +
                               " AND InvoiceDetId " + " = " + "'" + invoiceDetId + "'  " +
                               " LIMIT 1;";

            var reader = cmd1.ExecuteReader();
            try
            {
                if (reader.Read()) result = FillItemserialValues(reader);
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns every serial row recorded on one invoice line for one item. The list is empty
        /// when none exist or when reading fails.
        /// </summary>
        public static List<ItemSerial> GetItemserialBy3Parameter(long invoiceId, int invoiceDetId, string itemId)
        {
            var result = new List<ItemSerial>();

            cmd1.CommandText = "SELECT * FROM " +
                               " itemserials WHERE " +
                               " InvoiceId " + " = " + invoiceId + " " +
                               " AND InvoiceDetId " + " = " + invoiceDetId + " " +
                               " AND ItemId" + " ='" + SqlText(itemId) + "' ;";

            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    ItemSerial itemserial = null;
                    itemserial = FillItemserialValues(reader);
                    result.Add(itemserial);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns the rows recorded on the invoice that a later invoice has already consumed
        /// (usedinvoice not 0).
        /// </summary>
        public static List<ItemSerial> GetItemSerialByInvoiceId(string invoiceId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            var result = new List<ItemSerial>();

            cmd1.CommandText = "SELECT * FROM " +
                               " itemserials WHERE " +
                               " InvoiceId " + " = " + "'" + SqlText(invoiceId) + "' " +
                               " AND usedinvoice != '0';";

            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    ItemSerial itemserial = null;
                    itemserial = FillItemserialValues(reader);
                    result.Add(itemserial);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Joins the serials recorded on an invoice line into one string, one per line. For
        /// example, rows A1 and B2 give "A1" + NewLine + "B2". No rows give "". The final Trim
        /// removes the trailing newline.
        /// </summary>
        public static string GetItemserialAsListString(long invoiceId, string DetID, string itemId, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            var result = "";

            cmd1.CommandText = "SELECT SerialString FROM " +
                               " itemserials WHERE " +
                               " InvoiceId " + " = " + "'" + invoiceId + "' " +
                               " AND InvoiceDetId " + " = " + "'" + SqlText(DetID) + "' " +
                               " AND ItemId" + " ='" + SqlText(itemId) + "' ;";

            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    result = result + reader.GetValue<string>(0) + Environment.NewLine;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result.Trim();
        }

        /// <summary>
        /// Same list as GetItemserialAsListString, but it also writes an EndDate into dt. The
        /// result is not trimmed, so it ends with a newline when any row exists.
        /// </summary>
        public static string GetItemserialAsListStringDate(long invoiceId, string DetID, string itemId, ref DateTime dt, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            var result = "";

            cmd1.CommandText = "SELECT SerialString,EndDate FROM " +
                               " itemserials WHERE " +
                               " InvoiceId " + " = " + "'" + invoiceId + "' " +
                               " AND InvoiceDetId " + " = " + "'" + SqlText(DetID) + "' " +
                               " AND ItemId" + " ='" + SqlText(itemId) + "' ;";

            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    result = result + reader.GetValue<string>(0) + Environment.NewLine;
                    // dt is overwritten on each row, so it holds the EndDate of the last row read.
                    // It keeps the caller's value when no rows come back.
                    dt = reader.GetDateTime(1);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Builds an ItemSerial from the current reader row by position, not by name. The query
        /// must return the eight table columns in table order (SELECT * or the explicit list used
        /// in ExportAndroidSerials).
        /// </summary>
        private static ItemSerial FillItemserialValues(MySqlDataReader Reader)
        {
            ItemSerial tmpItemserial = new ItemSerial();
            int i = 0;
            // i advances once per read, covering columns 0 to 7. Inserting or reordering a column
            // in a query would shift every later field.
            tmpItemserial.SerialString = Reader.GetValue<string>(i++).Trim();
            tmpItemserial.InvoiceId = Reader.GetInt64(i++);
            tmpItemserial.InvoiceDetId = Reader.GetInt32(i++);
            tmpItemserial.ItemId = Reader.GetValue<string>(i++);
            tmpItemserial.Status = Reader.GetValue<string>(i++);
            tmpItemserial.EndDate = Reader.GetDateTime(i++);
            tmpItemserial.UsedInvoice = Reader.GetInt64(i++);
            tmpItemserial.UsedInvoiceDetId = Reader.GetInt32(i++);

            return tmpItemserial;
        }

        /// <summary>
        /// Deletes the serials recorded on one invoice line. Serials that this line consumed keep
        /// their UsedInvoice link.
        /// </summary>
        public static bool RemoveItemSerialByInvoiceId(long invoiceId, int invoiceDetId)
        {
            try
            {
                // Returns true on success and false only on a MySqlException.
                cmd1.CommandText = "DELETE FROM itemserials WHERE InvoiceId = " + "'" + invoiceId + "'AND InvoiceDetId " + " = " + "'" + invoiceDetId + "';";
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes every serial recorded on the invoice and frees every serial the invoice
        /// consumed, with two statements sent in one command text.
        /// </summary>
        public static bool RemoveItemSerialByInvoiceId(long invoiceId, MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;
                // After the DELETE, the UPDATE resets both used fields to 0 on rows whose
                // usedinvoice is this invoice, so those serials show up as free again.
                cmd1.CommandText = $"DELETE FROM itemserials WHERE InvoiceId = '{invoiceId}';" +
                    $"UPDATE itemserials SET usedinvoice = '0',usedinvoicedetid = '0' WHERE usedinvoice = '{invoiceId}'";
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns all rows recorded on the given invoice for the item, with no status or used-link
        /// filter. DISTINCT over every column drops only exact duplicate rows.
        /// </summary>
        public static List<ItemSerial> GetAvailSerialsByItemId(string InvoiceId, string ItemId)
        {
            var result = new List<ItemSerial>();

            cmd1.CommandText = "SELECT DISTINCT * FROM itemserials AS its "
                                + "WHERE InvoiceId = '" + SqlText(InvoiceId) + "'"
                                + " AND ItemId = '" + SqlText(ItemId) + "';";

            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    result.Add(FillItemserialValues(reader));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// True when the same item, serial and status already exists as a free row outside the
        /// given invoice line: on another invoice, or on another line of the same invoice.
        /// </summary>
        public static bool CheckIFExist(string ItemId, string SerialString, string status, string OrderId = "", string OrderdetId = "", MySqlCommand cmd = null)
        {
            // Uses the caller's command when given, otherwise the shared cmd1.
            if (cmd == null) cmd = Database.MySQLClass.cmd1;

            MySqlDataReader reader = null;

            // SELECT EXISTS always returns a single row holding 0 or 1, which GetBoolean reads as
            // false or true.
            cmd.CommandText = "SELECT EXISTS " +
                               "(" +
                               "SELECT 1 FROM itemserials AS its " +
                               "WHERE " +
                               "its.itemid = '" + SqlText(ItemId) + "'" +
                               " AND its.serialstring = '" + SqlText(SerialString.Trim()) + "' " +
                               " AND its.status = '" + SqlText(status) + "' " +
                               " AND (its.invoiceid != '" + SqlText(OrderId) + "' " +
                               " OR its.invoicedetid != '" + SqlText(OrderdetId) + "') " +
                               " AND usedinvoice = '0' AND usedinvoicedetid = '0'" +
                               ") AS res";
            // Stays false if the query or the read throws, because the catch swallows every
            // exception.
            bool exist = false;
            try
            {
                reader = cmd.ExecuteReader();
                if (reader.Read())
                    exist = reader.GetBoolean(0);
            }
            catch
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return exist;
        }

        /// <summary>
        /// Returns distinct serial strings for an item, chosen by index and all. The default query
        /// returns free Buy/ReturnSell serials. When invoiceid is given, it also returns
        /// Sell/ReturnBuy serials recorded on that invoice.
        /// </summary>
        public static List<string> GetListOfAvailableItemserial(string invoiceid, string ItemId, int index, string Srch = "", bool all = false, string Detid = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            var result = new List<string>();
            // A non-blank Srch is turned into a LIKE condition that matches the text anywhere in
            // the serial. A blank Srch is added to the query as it is.
            if (!string.IsNullOrWhiteSpace(Srch))
                Srch = " AND SerialString like '%" + SqlText(Srch) + "%' ";

            // AND binds tighter than OR, so the optional clause after OR stands alone and is not
            // limited by the free-stock conditions before it.
            cmd1.CommandText = "SELECT * FROM itemserials AS its " +
                                "WHERE (its.status = 'Buy' OR its.status = 'ReturnSell') " + Srch +
                                " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "' "
                                + (string.IsNullOrWhiteSpace(invoiceid) ? "" :
                                    " OR ((its.status = 'ReturnBuy' OR its.status = 'Sell') AND InvoiceId = '" +
                                    SqlText(invoiceid) +
                                    "' AND ItemId = '" +
                                    SqlText(ItemId) + "'); ");
            if (index == 4)//هامش مرتجع الشراء تبعا للفاتورة المحددة
                cmd1.CommandText = "SELECT * FROM itemserials AS its " +
                                   "WHERE (its.status = 'Sell' ) " + Srch +
                                   " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "';";

            if (index == 7)//هامش بيع/مرتجع بيع تبعا للفاتورة المحددة
                cmd1.CommandText = "SELECT * FROM itemserials AS its " +
                                   "WHERE (its.status = 'Sell' || its.status = 'Buy') " + Srch +
                                   " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "';";

            // index -1 returns the serials recorded on one invoice line that a later invoice has
            // consumed.
            if (index == -1)
                cmd1.CommandText = "SELECT SerialString FROM " +
                                   " itemserials WHERE " +
                                   " InvoiceId " + " = " + "'" + SqlText(invoiceid) + "' " +
                                   " AND InvoiceDetId " + " = " + "'" + SqlText(Detid) + "' " +
                                   " AND ItemId" + " ='" + SqlText(ItemId) + "' AND usedinvoice != '0';";

            // These checks run in order and each one replaces CommandText. A true all therefore
            // overrides any index, and returns every row on the invoice for the item.
            if (all)
                cmd1.CommandText = "SELECT DISTINCT * FROM itemserials AS its " +
                                   "WHERE InvoiceId = '" + SqlText(invoiceid) + "'"
                                   + " AND ItemId = '" + SqlText(ItemId) + "';";

            var reader = cmd1.ExecuteReader();
            try
            {
                string tmp = "";
                while (reader.Read())
                {
                    tmp = reader.GetValue<string>(0);
                    // Column 0 is SerialString in every variant above. The Contains check keeps
                    // the first occurrence and drops repeats.
                    if (!result.Contains(tmp)) result.Add(tmp);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Like GetListOfAvailableItemserial, but maps each serial to the UsedInvoice of its row.
        /// Index 4 here returns free Sell serials plus ReturnSell serials recorded on invoiceid.
        /// </summary>
        public static Dictionary<string, long> AvailableItemSerialDictionary(string invoiceid, string ItemId, int index, string Srch = "", bool all = false, string Detid = "")
        {
            var result = new Dictionary<string, long>();
            if (!string.IsNullOrWhiteSpace(Srch))
                Srch = " AND SerialString like '%" + SqlText(Srch) + "%' ";

            cmd1.CommandText = "SELECT SerialString,UsedInvoice FROM itemserials AS its " +
                               "WHERE (its.status = 'Buy' OR its.status = 'ReturnSell') " + Srch +
                               " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "' "
                               + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnBuy' OR its.status = 'Sell') AND InvoiceId = '" + SqlText(invoiceid) + "' AND ItemId = '" + SqlText(ItemId) + "'); ");
            if (index == 4)
                cmd1.CommandText = "SELECT SerialString,UsedInvoice FROM itemserials AS its " +
                                   "WHERE (its.status = 'Sell' ) " + Srch +
                                   " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "' "
                                   + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnSell') AND InvoiceId = '" + SqlText(invoiceid) + "' AND ItemId = '" + SqlText(ItemId) + "'); ");

            if (index == 7)
                cmd1.CommandText = "SELECT SerialString,UsedInvoice FROM itemserials AS its " +
                                   "WHERE (its.status = 'Sell' || its.status = 'Buy') " + Srch +
                                   " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "';";

            if (index == -1)
                cmd1.CommandText = "SELECT SerialString,UsedInvoice FROM " +
                                   " itemserials WHERE " +
                                   " InvoiceId " + " = " + "'" + SqlText(invoiceid) + "' " +
                                   " AND InvoiceDetId " + " = " + "'" + SqlText(Detid) + "' " +
                                   " AND ItemId" + " ='" + SqlText(ItemId) + "' AND usedinvoice != '0';";

            if (all)
                cmd1.CommandText = "SELECT DISTINCT SerialString,UsedInvoice FROM itemserials AS its " +
                                   "WHERE InvoiceId = '" + SqlText(invoiceid) + "'" + " AND ItemId = '" + SqlText(ItemId) + "';";

            var reader = cmd1.ExecuteReader();
            try
            {
                string tmp = "";
                while (reader.Read())
                {
                    tmp = reader.GetValue<string>(0);
                    // A serial seen again replaces its value only when the stored value is 0. For
                    // example, rows (A, 0) then (A, 25) give A to 25, while (A, 25) then (A, 0)
                    // keep 25.
                    if (!result.ContainsKey(tmp)) result.Add(tmp, reader.GetInt64(1));
                    else if (result[tmp] == 0) result[tmp] = reader.GetInt64(1);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// OpType version of AvailableItemSerialDictionary. The default query lists stock for
        /// sales. ReturnSell lists free Sell serials plus ReturnSell serials on the invoice. A
        /// non-blank ColorStr keeps only rows whose invoice line has that colour.
        /// </summary>
        public static Dictionary<string, long> AvailableItemSerialDictionary(string invoiceid, string ItemId, OpType type, string Srch = "", bool all = false, string Detid = "", string ColorStr = "")
        {
            var result = new Dictionary<string, long>();
            if (!string.IsNullOrWhiteSpace(Srch))
                Srch = " AND SerialString like '%" + SqlText(Srch) + "%' ";

            // The colour is the part of invoicesdet.Color after the first '█' character, trimmed.
            // If the character is missing, LOCATE returns 0, SUBSTR starts at position 1, and the
            // whole trimmed value is compared.
            var joinInv = string.IsNullOrWhiteSpace(ColorStr) ? "" :
                $" JOIN invoicesdet AS idet{Environment.NewLine}" +
                $"ON invoiceid = idet.theinvoiceid AND invoicedetid = idet.detid{Environment.NewLine}" +
                $" AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) +1)) = '{SqlText(ColorStr)}' ";

            cmd1.CommandText = $" SELECT SerialString,UsedInvoice "
                               + $" FROM itemserials AS its {joinInv}"
                               + "WHERE (its.status = 'Buy' OR its.status = 'ReturnSell') " + Srch +
                               " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "' "
                               + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnBuy' OR its.status = 'Sell') AND InvoiceId = '" + SqlText(invoiceid) + "' AND ItemId = '" + SqlText(ItemId) + "'); ");
            // Only ReturnSell changes the query. Every other OpType keeps the stock query above.
            if (type == OpType.ReturnSell)
                cmd1.CommandText = $" SELECT SerialString,UsedInvoice "
                                   + $" FROM itemserials AS its {joinInv}"
                                   + "WHERE (its.status = 'Sell' ) " + Srch +
                                   " AND usedinvoice = '0' AND usedinvoicedetid = '0' AND ItemId = '" + SqlText(ItemId) + "' "
                                   + (string.IsNullOrWhiteSpace(invoiceid) ? "" : " OR ((its.status = 'ReturnSell') AND InvoiceId = '" + SqlText(invoiceid) + "' AND ItemId = '" + SqlText(ItemId) + "'); ");

            // all replaces both queries above. It still applies the colour join when one was
            // built.
            if (all)
                cmd1.CommandText = $" SELECT DISTINCT SerialString,UsedInvoice "
                                   + $" FROM itemserials AS its  {joinInv}" +
                                   "WHERE InvoiceId = '" + SqlText(invoiceid) + "'" +
                                   " AND ItemId = '" + SqlText(ItemId) + "';";

            var reader = cmd1.ExecuteReader();
            try
            {
                string tmp = "";
                while (reader.Read())
                {
                    tmp = reader.GetValue<string>(0);
                    if (!result.ContainsKey(tmp)) result.Add(tmp, reader.GetInt64(1));
                    else if (result[tmp] == 0) result[tmp] = reader.GetInt64(1);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// For a free, sold serial of the item, returns [warranty end date, days left]. The end
        /// date is the invoice date plus the item's expdays. For example, invoice 30 days ago with
        /// expdays 365 gives 335 days left. Zero or fewer days gives the text label used in the
        /// query instead of a number.
        /// </summary>
        public static string[] GetItemserialState(string ItemId, string ItemSerial)
        {
            var result = new string[2];

            cmd1.CommandText = "SELECT DISTINCT " +
                               $@"DATE_FORMAT(ADDDATE(i.invoicedate, it.expdays),'%Y-%m-%d') AS 'تاريخ إنتهاء الكفالة',
                                IF(TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) <= 0,'منتهي', 
                                TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays))) AS 'الأيام المتبقية' " +
                               " FROM itemserials AS its " +
                               $"JOIN Items AS it ON it.itemid = its.itemid " +
                               $" JOIN invoices AS i ON i.invoiceid = its.invoiceid " +
                               $" WHERE its.status = 'Sell' AND its.usedinvoice = '0' AND its.usedinvoicedetid = '0' " +
                               $" AND its.ItemId = '{SqlText(ItemId)}' AND its.serialstring = '{SqlText(ItemSerial.Trim())}' " +
                               "ORDER BY it.itemString,i.invoicedate; ";

            var reader = cmd1.ExecuteReader();
            try
            {
                // Both entries stay null when no row matches or the read throws.
                if (reader.Read())
                {
                    result[0] = reader.GetValue<string>(0);
                    result[1] = reader.GetValue<string>(1);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns [serial, status, invoice date, invoice date plus expdays] for the first free
        /// serial of the item whose serial contains ItemSerial. The inner joins drop serials whose
        /// invoice or account row is missing.
        /// </summary>
        public static string[] GetItemSerialData(string ItemId, string ItemSerial)
        {
            var result = new string[4];
            MySqlDataReader reader = null;

            cmd1.CommandText = "SELECT DISTINCT its.serialstring,its.status,DATE_FORMAT(i.invoicedate,'%Y-%m-%d')," +
                               "DATE_FORMAT(DATE(ADDDATE(i.invoicedate, it.expdays)),'%Y-%m-%d') "
                               + " FROM itemserials AS its "
                               + "JOIN Items AS it ON it.itemid = its.itemid "
                               + " JOIN invoices AS i ON i.invoiceid = its.invoiceid "
                               + " JOIN accounts AS ac ON ac.accountid = i.theaccountid "
                               + " WHERE its.usedinvoice = '0' AND its.usedinvoicedetid = '0'"
                               + $" AND its.ItemId = '{SqlText(ItemId)}' "
                               + " AND DATE(i.invoicedate) AND its.serialstring LIKE '%" + SqlText(ItemSerial.Trim()) + "%' LIMIT 1;";
            try
            {
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    result[0] = reader.GetValue<string>(0);
                    result[1] = reader.GetValue<string>(1);
                    result[2] = reader.GetValue<string>(2);
                    result[3] = reader.GetValue<string>(3);
                }
                else
                {
                    // When nothing matches, the four entries are set to empty strings. They stay
                    // null only if the read throws.
                    result[0] = "";//رقم سيريال
                    result[1] = "";//حالة
                    result[2] = "";//تاريخ الشراء
                    result[3] = "";//تاريخ انتهاء الكفالة
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns EndDate plus the item's expdays, formatted as year-month-day. It matches the
        /// serial by substring and ignores status and used link. Returns "" when nothing matches.
        /// </summary>
        public static string GetItemSerialDateExpDate(string ItemId, string ItemSerial)
        {
            string result = "";
            MySqlDataReader reader = null;

            cmd1.CommandText = "SELECT DISTINCT " +
                               "DATE_FORMAT(DATE(ADDDATE(its.enddate, it.expdays)),'%Y-%m-%d') "
                               + " FROM itemserials AS its "
                               + "JOIN Items AS it ON it.itemid = its.itemid "
                               + $" WHERE its.ItemId = '{SqlText(ItemId)}' "
                               + " AND its.serialstring LIKE '%" + SqlText(ItemSerial.Trim()) + "%' LIMIT 1;";
            try
            {
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    result = reader.GetValue<string>(0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns [account name, invoice date] of the Buy invoice that recorded a serial
        /// containing ItemSerial. Both entries are "" when none is found.
        /// </summary>
        public static string[] GetBuyItemSerialData(string ItemId, string ItemSerial)
        {
            var result = new string[2];
            MySqlDataReader reader = null;

            cmd1.CommandText = "SELECT DISTINCT ac.accountstring,DATE_FORMAT(i.invoicedate,'%Y-%m-%d') "
                               + " FROM itemserials AS its "
                               + "JOIN Items AS it ON it.itemid = its.itemid "
                               + " JOIN invoices AS i ON i.invoiceid = its.invoiceid "
                               + " JOIN accounts AS ac ON ac.accountid = i.theaccountid "
                               + " WHERE its.status = 'Buy'"
                               + $" AND its.ItemId = '{SqlText(ItemId)}' "
                               + "AND its.serialstring LIKE '%" + SqlText(ItemSerial.Trim()) + "%' LIMIT 1;";
            try
            {
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    result[0] = reader.GetValue<string>(0);//اسم المورد
                    result[1] = reader.GetValue<string>(1);//تاريخ الفاتورة
                }
                else
                {
                    result[0] = "";
                    result[1] = "";
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns one table row per invoice that recorded this exact serial, with item name,
        /// voucher, account, date and line price, in invoice date order. There is no try, so query
        /// errors reach the caller.
        /// </summary>
        public static DataTable SerialMovement(string ItemId, string SerialString)
        {
            // The inner join to moneydet and money drops invoices with no voucher row. The
            // itemtype LIKE prefix keeps only items whose type starts with 'a_SerialNumber'.
            cmd1.CommandText = @"
                    SELECT DISTINCT i.invoiceid,it.ItemString AS 'اسم الصنف',
                    m.moneystring AS 'الفاتورة',ac.accountstring AS 'اسم الحساب',DATE_FORMAT(i.invoicedate,'%Y-%m-%d') AS 'التاريخ',
                    idet.price AS 'القيمة' 

                    FROM itemserials AS its JOIN Items AS it ON it.itemid = its.itemid  JOIN invoices AS i ON i.invoiceid = its.invoiceid 
                    JOIN moneydet AS mdet ON mdet.theinvoiceid = i.invoiceid  

                    JOIN money AS m ON m.moneyid = mdet.moneyid  JOIN accounts AS ac ON ac.accountid = i.theaccountid 

                    JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid AND idet.theitemid = it.itemid AND idet.detid = its.invoicedetid  

                    WHERE  it.itemtype LIKE 'a_SerialNumber%'  AND it.ItemId = '" + SqlText(ItemId) + @"'  
                    AND serialstring = '" + SqlText(SerialString) + @"'

                    ORDER BY i.invoicedate;";
            DataTable resultTable = new DataTable();
            MySqlDataAdapter MyDA = new MySqlDataAdapter(cmd1);
            MyDA.Fill(resultTable);

            return resultTable;
        }

        /// <summary>
        /// Fills a table of free serials filtered by index. 0 gives stock (Buy/ReturnSell). 1 gives
        /// sold serials still under warranty. 2 gives sold serials whose warranty has run out. 3
        /// gives ReturnBuy serials.
        /// </summary>
        public static DataTable GetDTOfAvailableItemserial(string ItemId, string from, string to, int index, string srchstr, bool useDate = true, string itemtype = "")
        {
            string where = "";
            // For index 1, an item with expdays 0 always counts as under warranty; for index 2 it
            // never counts as expired. For example, expdays 90 with an invoice 100 days old gives
            // -10 days, so the serial falls under index 2.
            if (index == 0)
                where = " (its.status = 'Buy' OR its.status = 'ReturnSell') ";
            else if (index == 1)
                where = " (its.status = 'Sell') AND IF(it.expdays =0,TRUE," +
                        "TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) > 0) ";
            else if (index == 2)
                where = " (its.status = 'Sell') AND IF(it.expdays =0,FALSE," +
                        "TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) <= 0) ";
            else if (index == 3)
                where = " (its.status = 'ReturnBuy') ";

            string itemCond = "";
            // A blank ItemId means no item filter. The itemtype "c_cont" filters on the item's
            // parent rather than on the item itself.
            if (!string.IsNullOrWhiteSpace(ItemId))
            {
                if (itemtype == "c_cont")
                {
                    itemCond = " AND it.Itemparent = '" + SqlText(ItemId) + "' ";
                }
                else
                {
                    itemCond = " AND it.ItemId = '" + SqlText(ItemId) + "' ";
                }
            }

            // For stock (index 0), the warranty columns are the literal '-', because warranty is
            // counted from the sale invoice. A blank itemtype falls back to the 'a_SerialNumber'
            // prefix. BETWEEN includes both dates.
            cmd1.CommandText = "SELECT DISTINCT " +
                               $@"i.invoiceid,it.ItemString as 'اسم الصنف',serialstring AS 'رقم السيريال',m.moneystring AS 'الفاتورة',ac.accountstring as 'اسم الحساب',DATE_FORMAT(i.invoicedate,'%Y-%m-%d') AS 'التاريخ',idet.price AS 'القيمة',
                               {(index == 0 ? "'-'" : " DATE_FORMAT(ADDDATE(i.invoicedate, it.expdays),'%Y-%m-%d')")} AS 'تاريخ انتهاء الكفالة',
                               {(index == 0 ? "'-'" : " IF(TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)) <= 0,'منتهي',TIMESTAMPDIFF(DAY,NOW(),ADDDATE(i.invoicedate, it.expdays)))")
                               } AS 'الأيام المتبقية' " +
                               " FROM itemserials AS its "
                               + "JOIN Items as it on it.itemid = its.itemid "
                               + " JOIN invoices as i on i.invoiceid = its.invoiceid "
                               + "JOIN moneydet AS mdet ON mdet.theinvoiceid = i.invoiceid "
                               + " JOIN money AS m ON m.moneyid = mdet.moneyid "
                               + " JOIN accounts as ac ON ac.accountid = i.theaccountid "
                               + $"JOIN invoicesdet as idet on i.invoiceid = idet.theinvoiceid AND idet.theitemid = it.itemid AND idet.detid = its.invoicedetid "
                               + " WHERE " + where +
                               $" AND its.usedinvoice = '0' AND its.usedinvoicedetid = '0' " +
                               $" AND it.itemtype LIKE '{(!string.IsNullOrWhiteSpace(itemtype) ? SqlText(itemtype) : "a_SerialNumber")}%' " + itemCond +
                               (useDate
                                   ? " AND DATE(i.invoicedate) BETWEEN DATE(" + "'" + SqlText(@from) + "') AND DATE('" + SqlText(to) + "') "
                                   : "") +
                               (string.IsNullOrWhiteSpace(srchstr) ? "" : " AND serialstring LIKE '%" + SqlText(srchstr) + "%' ") +
                               " Order By it.itemString,i.invoicedate;";

            DataTable tmpDataTable = new DataTable();
            MySqlDataAdapter MyDA = new MySqlDataAdapter(cmd1);
            MyDA.Fill(tmpDataTable);
            return tmpDataTable;
        }

        public static Dictionary<string, string> GetItemserialForAccBtDates(string AccountID, string DateFrom, string DateTo)
        {
            var result = new Dictionary<string, string>();
            MySqlDataReader reader = null;

            cmd1.CommandText = "SELECT concat(i.invoiceid,'|',idet.detid,'|',its.itemid),its.serialstring " +
                               " FROM invoices AS i " +
                               "JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " +
                               " JOIN itemserials AS its ON its.invoiceid = idet.theinvoiceid AND its.invoicedetid = idet.detid " +
                               " WHERE DATE(i.invoicedate) BETWEEN DATE('" + SqlText(DateFrom) + "') AND DATE('" + SqlText(DateTo) + "') AND theaccountid = '" + SqlText(AccountID) + "' " +
                               " ORDER BY detid; ";
            try
            {
                reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    if (!result.ContainsKey(reader.GetValue<string>(0)))
                    {
                        result.Add(reader.GetValue<string>(0), reader.GetValue<string>(1));
                    }
                    else
                    {
                        // A later row for the same line key is appended after a comma and space,
                        // in the order the reader returns rows.
                        result[reader.GetValue<string>(0)] += ", " + reader.GetValue<string>(1);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Groups every free Buy/ReturnSell serial by ItemId. Rows arrive ordered by itemid, and
        /// each item's list keeps that read order.
        /// </summary>
        public static Dictionary<string, List<ItemSerial>> ItemSerialsFree()
        {
            var result = new Dictionary<string, List<ItemSerial>>();
            Database.MySQLClass.cmd1.CommandText = " SELECT * FROM itemserials " +
                                                   " WHERE " +
                                                   " usedinvoice " + " = '0'" +
                                                   " AND usedinvoicedetid " + " = '0' " +
                                                   " AND (Status " + " = " + "'Buy'" + " OR Status " + " = " + "'ReturnSell') " +
                                                   " ORDER BY itemid; ";
            var reader = Database.MySQLClass.cmd1.ExecuteReader();
            int count = 0;
            try
            {
                while (reader.Read())
                {
                    count++;
                    var itemserial = new ItemSerial();
                    // ItemId is read by column name here, while FillItemserialValues on the next
                    // line reads by position.
                    if (!result.ContainsKey(reader.GetValue<string>(reader.GetOrdinal("ItemId"))))
                        result.Add(reader.GetValue<string>(reader.GetOrdinal("ItemId")), new List<ItemSerial>());
                    result[reader.GetValue<string>(reader.GetOrdinal("ItemId"))].Add(FillItemserialValues(reader));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        public static Dictionary<long, Dictionary<int, string>> ItemSerialsAll()
        {
            var result = new Dictionary<long, Dictionary<int, string>>();

            cmd1.CommandText = " SELECT * FROM itemserials " +
                               " ORDER BY itemid; ";
            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    var itemserial = FillItemserialValues(reader);
                    // The two levels are created the first time an invoice or line is seen, so the
                    // += below always has an entry to append to.
                    if (!result.ContainsKey(itemserial.InvoiceId))
                        result.Add(itemserial.InvoiceId, new Dictionary<int, string>());

                    if (!result[itemserial.InvoiceId].ContainsKey(itemserial.InvoiceDetId))
                        result[itemserial.InvoiceId].Add(itemserial.InvoiceDetId, "");

                    result[itemserial.InvoiceId][itemserial.InvoiceDetId] += itemserial.SerialString.Trim();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns Buy rows whose invoice line no longer exists in invoicesdet for the same
        /// invoice, item and line id. The LEFT JOIN leaves idet.detid null in exactly those cases.
        /// </summary>
        public static List<ItemSerial> GetItemserialError()
        {
            var result = new List<ItemSerial>();

            cmd1.CommandText = "SELECT its.* " +
                               "FROM itemserials AS its " +
                               "LEFT JOIN invoicesdet AS idet ON its.invoiceid = idet.theinvoiceid AND its.itemid = idet.theitemid AND its.invoicedetid = idet.detid " +
                               "WHERE its.status = 'Buy' AND ISNULL(idet.detid);";

            var reader = cmd1.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    ItemSerial itemserial = null;
                    itemserial = FillItemserialValues(reader);
                    result.Add(itemserial);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Reads every row of the table into a list, using cmd3 when no command is passed. Any
        /// exception returns null instead of a partial list.
        /// </summary>
        public static async Task<List<ItemSerial>> ExportAndroidSerials(MySqlCommand cmd1)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd3;
            // The columns are listed explicitly in table order, which matches the positional reads
            // below.
            string Query = " SELECT SerialString,InvoiceId,InvoiceDetId,ItemId,Status,EndDate,UsedInvoice,UsedInvoiceDetId " +
                           " FROM itemserials;";
            var ListItemsSerials = new List<ItemSerial>();
            System.Data.Common.DbDataReader Reader = null;
            try
            {
                cmd1.CommandText = Query;
                Reader = await cmd1.ExecuteReaderAsync();
                int s = 0;

                ItemSerial tmpItemserial;
                // The reader is opened asynchronously, but the rows are read with the synchronous
                // Read.
                while (Reader.Read())
                {
                    s = 0;
                    tmpItemserial = new ItemSerial();
                    tmpItemserial.SerialString = Reader.GetValue<string>(s++).Trim();
                    tmpItemserial.InvoiceId = Reader.GetInt64(s++);
                    tmpItemserial.InvoiceDetId = Reader.GetInt32(s++);
                    tmpItemserial.ItemId = Reader.GetValue<string>(s++);
                    tmpItemserial.Status = Reader.GetValue<string>(s++);
                    tmpItemserial.EndDate = Reader.GetDateTime(s++);
                    tmpItemserial.UsedInvoice = Reader.GetInt64(s++);
                    tmpItemserial.UsedInvoiceDetId = Reader.GetInt32(s++);

                    ListItemsSerials.Add(tmpItemserial);
                }

                // The finally block closes the reader before this return and before the null
                // return further down.
                return ListItemsSerials;
            }
            catch
            {
            }
            finally
            {
                Reader?.Close();
            }

            return null;
        }

        /// <summary>
        /// Serialises every row except EndDate into one string. Fields are separated by
        /// HelperVars.SEPD2 and rows are ended by HelperVars.SEPR2. It uses cmd3 when no command is
        /// passed.
        /// </summary>
        public static string GetItemSerialsInString(MySqlCommand cmd1)
        {
            string result = "";
            string Query = " SELECT SerialString,InvoiceId,InvoiceDetId,ItemId,Status,UsedInvoice,UsedInvoiceDetId " +
                           " FROM itemserials;";
            MySqlDataReader Reader = null;

            if (cmd1 == null)
            {
                Database.MySQLClass.cmd3.CommandText = Query;
                Reader = Database.MySQLClass.cmd3.ExecuteReader();
            }
            else
            {
                cmd1.CommandText = Query;
                Reader = cmd1.ExecuteReader();
            }

            while (Reader.Read())
            {
                // Seven fields per row in query order: serial, invoice, line, item, status, used
                // invoice, used line.
                result += Reader.GetValue<string>(0) + HelperVars.SEPD2 +
                          Reader.GetValue<string>(1) + HelperVars.SEPD2 +
                          Reader.GetValue<string>(2) + HelperVars.SEPD2 +
                          Reader.GetValue<string>(3) + HelperVars.SEPD2 +
                          Reader.GetValue<string>(4) + HelperVars.SEPD2 +
                          Reader.GetValue<string>(5) + HelperVars.SEPD2 +
                          Reader.GetValue<string>(6) + HelperVars.SEPR2;
            }
            // The last character is cut off, which is the end of the final SEPR2. An empty table
            // returns a single space rather than "".
            if (!result.Equals("")) result = result.Substring(0, result.Length - 1);
            else result = " ";

            Reader.Close();
            return result;
        }

        /// <summary>
        /// Takes a comma-separated list of invoice ids, each optionally wrapped in single quotes,
        /// and returns their serial rows as one comma-separated string. For example, "'12', 15"
        /// becomes IN (12,15).
        /// </summary>
        public static string ExportItemSerial(string Ids)
        {
            string res = "";
            var idList = new List<string>();
            // A null or empty Ids splits into one empty part, which fails to parse, so the method
            // returns "".
            foreach (var part in (Ids ?? "").Split(','))
            {
                // Any part that is not a whole number aborts with "". Each id is rewritten as a
                // plain invariant-culture number before it goes into the IN list.
                if (!long.TryParse(part.Trim().Trim('\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out long id))
                    return "";
                idList.Add(id.ToString(CultureInfo.InvariantCulture));
            }
            //نقوم بإرسال جميع بيانات الأصناف الموجودة في الفواتير المعدلة والفواتير التي تتضمن أصناف معدلة من أجل تحديث قاعدة البيانات في الأندرويد
            var sqlQuery = "Select its.* " + Environment.NewLine +
                           " FROM itemserials AS its " + Environment.NewLine +
                           " Where its.invoiceid IN (" + string.Join(",", idList) + ") " + Environment.NewLine +
                           " ORDER BY its.invoiceid DESC;";

            // Runs on the shared cmd1. The rows come newest invoice first, by descending
            // invoiceid.
            Database.MySQLClass.cmd1.CommandText = sqlQuery;
            try
            {
                MySqlDataReader readerItem = Database.MySQLClass.cmd1.ExecuteReader();

                while (readerItem.Read())
                {
                    // Only columns 0 to 6 are written, each followed by a comma, so
                    // UsedInvoiceDetId (column 7) is not in the output and the string ends with a
                    // comma.
                    res = res + readerItem.GetValue<string>(0) + ",";
                    res = res + readerItem.GetValue<string>(1) + ",";
                    res = res + readerItem.GetValue<string>(2) + ",";
                    res = res + readerItem.GetValue<string>(3) + ",";
                    res = res + readerItem.GetValue<string>(4) + ",";
                    res = res + readerItem.GetValue<string>(5) + ",";
                    res = res + readerItem.GetValue<string>(6) + ",";
                }

                readerItem.Close();
            }
            catch (Exception)
            {
                // Any failure while running or reading returns "", even if some rows were already
                // appended.
                return "";
            }

            return res;
        }

        /// <summary>
        /// Escapes text with MySqlHelper.EscapeString so it can be placed inside a single-quoted
        /// SQL literal. Null comes back as null and becomes an empty literal ('') when
        /// concatenated.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }
    }
}
