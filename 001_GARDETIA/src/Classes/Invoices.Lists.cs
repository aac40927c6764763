/*
 * Query helpers for the Invoices partial class, all running their SQL through the single shared
 * command MySQLClass.cmd1. Each method clears that command's parameters, sets new text and binds
 * its own values, so calls must not overlap. Report methods fill a DataTable for display. List
 * methods map each header row into a new Invoices object, close the reader, and only then load
 * each invoice's detail list through retreiveInvoiceDetList using the same command. That order
 * matters because a MySQL connection allows only one open reader at a time.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
        /// <summary>
        /// Returns the total of this account's newest invoice of the given type as a string. Newest
        /// means the highest invoiceid, not the latest date, and the total is rounded in SQL to one
        /// decimal. Example: invoices 40 (12.34) and 41 (7.06) give invoice 41's total rounded to
        /// 7.1. It returns "" when no row matches, and also when anything throws, because the empty
        /// catch swallows every exception.
        /// </summary>
        public static string LastSellInvoice(string AccId, string InvoiceType = "Sell")
        {
            // Starts empty so the no-row path and the exception path both fall through to the same
            // "" result.
            string ret = "";
            // Declared outside the try so the finally block can reach it; it stays null if
            // ExecuteReader throws, which the null-conditional Close allows for.
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText =
                    " SELECT ROUND(totvalue,1) " + Environment.NewLine +
                    " FROM invoices AS i " + Environment.NewLine +
                    " WHERE i.theaccountid = @AccId " + Environment.NewLine +
                    " AND invoicetype = @InvoiceType " + Environment.NewLine +
                    " ORDER BY i.invoiceid DESC " + Environment.NewLine +
                    " LIMIT 1; ";
                // cmd1 still holds the parameters of whatever query ran on it last, so they are
                // cleared before the new names are added.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
                MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceType", InvoiceType);
                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Reads only column 0 of the first row; LIMIT 1 means there is at most one
                    // row.
                    ret = Reader.GetValue<string>(0);
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on success and on failure, so the shared connection is not left with an
                // open reader that would block the next query on cmd1.
                Reader?.Close();
            }
            return ret;
        }
        /// <summary>
        /// Reassigns every invoice row whose theAccountId equals this object's current
        /// theAccountId, not only this invoice's row, and then updates the field in memory. It
        /// returns false on a MySqlException and leaves the field unchanged; other exception types
        /// are not caught.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE invoices SET " +
                    " theAccountId = @AccountID " +
                    " WHERE theAccountId = @OldAccountId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
                // The old id is bound from the field before the field is overwritten below; in the
                // reverse order the WHERE would match the new id and change nothing.
                MySQLClass.cmd1.Parameters.AddWithValue("@OldAccountId", theAccountId);

                MySQLClass.cmd1.ExecuteNonQuery();
                // Set only after ExecuteNonQuery succeeds, so a failed update leaves the object
                // matching the table.
                theAccountId = AccountID;

                // Logs the command text, which holds the @ placeholders rather than the bound
                // values.
                if (Vars.SaveQueries) { Functions.SaveLogQueries(MySQLClass.cmd1.CommandText); }

                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// Lists every Buy invoice line for one item with date, quantity, price and supplier
        /// account string, under Arabic column headings. The inner join to accounts drops lines
        /// whose account row is missing, and there is no ORDER BY, so row order is whatever the
        /// server returns.
        /// </summary>
        public static DataTable ItemBuyPrices(string ItemId)
        {
            string Price;
            // The price column is present either way. With the "Invoice-Item-Cost" privilege set
            // to "T" it shows the price formatted to two decimals; otherwise every row shows the
            // literal '***', so the cost is hidden while the table keeps the same shape.
            if (HelperVars.PrivilegesTable["Invoice-Item-Cost"].ToString() == "T")
                Price = $" FORMAT(idet.price,2) ";
            else
                Price = $" '***' ";

            MySQLClass.cmd1.CommandText =
                 " SELECT i.invoiceid,DATE_FORMAT(i.invoicedate,'%Y-%m-%d') AS 'التاريخ'," +
                $"idet.quantity AS 'الكمية',{Price} AS 'السعر',acc.accountstring AS 'اسم المورد' " +
                 " FROM invoices AS i JOIN invoicesdet AS idet " +
                $" ON i.invoiceid = idet.theinvoiceid " +
                 " AND i.invoicetype = 'Buy' AND idet.theitemid = @ItemId " +
                 " JOIN accounts AS acc ON acc.accountid = i.theaccountid; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            MySqlDataAdapter da = new(MySQLClass.cmd1);
            DataTable dt = new();
            da.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Returns an account's invoice lines dated from `from` to `to` as columns C1 to C5. Both
        /// ends of the range are included and time parts are ignored, and invoice type is not
        /// filtered. C1 is always '0'. Without groupby, each line is a row with its item string and
        /// price. With groupby, lines sharing a note value and the same invoicedate collapse into
        /// one row, with item names joined by GROUP_CONCAT and prices summed. Example: lines priced
        /// 10.04 and 5.02 with note "A" on one invoicedate become one row, C5 = 15.1.
        /// </summary>
        public static DataTable AccMoneyKhedmehReport(string AccId, string from, string to, bool groupby = false)
        {
            // The note column name depends on the Vars.JALMETRO2024 flag. The same choice is used
            // in GROUP BY, so both places always name the same column.
            string Notes = Vars.JALMETRO2024 ? "idet.Note1" : "idet.col5";
            // MySQL FORMAT returns a string with thousands separators, so C5 comes back as text
            // such as "1,234.5", not a number. Grouping uses the full invoicedate value, so if
            // that column carries a time, same-day invoices with different times stay separate
            // rows.
            MySQLClass.cmd1.CommandText =
                 $" SELECT '0' AS 'C1',{Notes} AS 'C2',{(groupby ? " GROUP_CONCAT(it.itemstring) " : " it.itemstring ")} AS 'C3',DATE_FORMAT(i.invoicedate,'%Y-%m-%d') AS 'C4',FORMAT({(groupby ? $" ROUND(SUM(idet.price),1) " : $" ROUND(idet.price,1) ")},1) AS 'C5' " + Environment.NewLine +
                " FROM invoices AS i JOIN invoicesdet AS idet " + Environment.NewLine +
                $" ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                $" JOIN items AS it ON it.itemid = idet.theitemid " + Environment.NewLine +
                " WHERE i.theaccountid = @AccId AND DATE(i.invoicedate) BETWEEN DATE(@from) AND DATE(@to)" +
                $"{(groupby ? $" GROUP BY {Notes},i.invoicedate " : $" ")}" +
                $" ORDER BY i.invoicedate ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySqlDataAdapter da = new(MySQLClass.cmd1);
            DataTable dt = new();
            da.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Lists account string, an Arabic type label and total for invoices dated in range that
        /// are linked through moneydet to a money record whose moneyuserid is UserId. Because the
        /// WHERE tests m.moneyuserid, invoices with no matching money row drop out despite the LEFT
        /// JOIN. DISTINCT works on (account, label, total), so two invoices with equal values give
        /// one row. The nested IF maps Sell, Buy and RSell, and any other type falls to the last
        /// label.
        /// </summary>
        public static DataTable UserInvoice(string UserId, string from, string to)
        {
            // The cross join with (SELECT @row_number:= 0) resets the counter on each run. The
            // counter is applied in the outer SELECT over the derived table res, so C1 numbers the
            // rows left after DISTINCT. Example: three distinct rows get C1 = 1, 2, 3.
            MySQLClass.cmd1.CommandText = " SELECT (@row_number:=@row_number + 1) AS 'C1',res.* FROM (SELECT DISTINCT acc.`AccountString` AS 'C2'," +
                                          "IF(i.`InvoiceType` = 'Sell','بيع',IF(i.`InvoiceType` = 'Buy','شراء',IF(i.`InvoiceType` = 'RSell','مردود بيع','مردود شراء'))) AS 'C3',totvalue AS 'C4' " + Environment.NewLine +
                                           " FROM invoices AS i JOIN accounts AS acc ON acc.accountid = i.`theAccountId` " + Environment.NewLine +
                                           " JOIN moneydet AS mdet ON i.InvoiceId= mdet.theInvoiceId " + Environment.NewLine +
                                           " LEFT JOIN money AS m ON mdet.MoneyId = m.MoneyId " + Environment.NewLine +
                                           " ,(SELECT @row_number:= 0) AS temp " + Environment.NewLine +
                                           " WHERE DATE(InvoiceDate) BETWEEN DATE(@from) AND DATE(@to) " + Environment.NewLine +
                                           " AND m.moneyuserid = @UserId) AS res; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@to", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId);
            MySqlDataAdapter da = new(MySQLClass.cmd1);
            DataTable dt = new();
            da.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Loads every invoice whose date is on or after StartFrom, comparing day parts only, each
        /// with its lines from InvoicesDet. In the mapping, fields read with `as string` become
        /// null for NULL columns, while the GetInt32, GetInt64, GetDouble and GetDateTime reads
        /// throw on a NULL value.
        /// </summary>
        public static List<Invoices> AllInvoicesbydate(string StartFrom)
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM invoices WHERE Date(InvoiceDate) >= date(@StartFrom);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@StartFrom", StartFrom);
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));

                ret.Add(b);
            }
            // Must come before the detail loop, since the connection behind cmd1 cannot run
            // another query while this reader is open.
            Reader.Close();
            foreach (Invoices i in ret)
            {

                // Runs once per loaded invoice after the reader is closed, handing over the shared
                // command and the detail table name.
                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet");
            }

            return ret;
        }
        /// <summary>
        /// With a blank date no WHERE is added, so InvoiceType is ignored and the whole table
        /// loads. With a date, only invoices of that day and type with a nonzero total load.
        /// options is appended verbatim. With no date it must bring its own WHERE or ORDER clause;
        /// with a date it can continue the condition with AND. Example: date "" and options " ORDER
        /// BY InvoiceId" gives "SELECT * FROM invoices  ORDER BY InvoiceId".
        /// </summary>
        public static List<Invoices> liAllInvoices(string date = "", string InvoiceType = "Buy", string options = "")
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM invoices " + (string.IsNullOrWhiteSpace(date) ? "" : " WHERE DATE(InvoiceDate) = DATE(@date) AND invoicetype = @InvoiceType  AND totvalue != 0 ") + options;
            MySQLClass.cmd1.Parameters.Clear();
            // Both values are bound even when the blank-date text does not refer to them.
            MySQLClass.cmd1.Parameters.AddWithValue("@date", date);
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceType", InvoiceType);
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                ret.Add(b);
            }
            Reader.Close();
            foreach (Invoices i in ret)
            {

                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet");
            }
            return ret;
        }
        /// <summary>
        /// Reads every row of the header table named by TableName, then loads details from the
        /// table named by TableName1. Both names are concatenated into the SQL text, not bound.
        /// Only the header read is awaited. The per-invoice detail loading below runs
        /// synchronously.
        /// </summary>
        public static async Task<List<Invoices>> AllInvoices(string TableName = "invoices", string TableName1 = "invoicesdet")
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            // Parameters are not cleared here; this text uses none.
            MySQLClass.cmd1.CommandText = "SELECT * FROM " + TableName + " ";
            MySqlDataReader Reader = await MySQLClass.cmd1.ExecuteReaderAsync() as MySqlDataReader;
            while (await Reader.ReadAsync())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                ret.Add(b);
            }
            Reader.Close();
            foreach (Invoices i in ret)
            {

                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, TableName1);
            }
            return ret;
        }
        /// <summary>
        /// Reads headers from invoices2 and lines from invoicesdet2. It keeps invoices of the given
        /// type with a nonzero total that have at least one line with status 'P', ordered by
        /// invoiceid. DISTINCT collapses the repeated header rows the join produces when several
        /// lines of one invoice qualify.
        /// </summary>
        public static List<Invoices> liAllInvoicesnew(string InvoiceType = "Sell")
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            MySQLClass.cmd1.CommandText =
                $" SELECT DISTINCT i.*  FROM invoices2 AS i JOIN invoicesdet2 AS idet " +
                $" ON i.invoiceid = idet.theinvoiceid " +
                " WHERE invoicetype = @InvoiceType AND totvalue != 0 AND idet.status = 'P' " +
                $" ORDER BY invoiceid ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceType", InvoiceType);

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                ret.Add(b);
            }
            Reader.Close();
            foreach (Invoices i in ret)
            {

                // The detail list is loaded by its own call, so the status 'P' test above does not
                // restrict which lines are loaded here.
                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, "invoicesdet2");
            }
            return ret;
        }
        /// <summary>
        /// Loads invoices of the given type whose ManualId is neither 'R' nor 'C', ordered by
        /// invoiceid. In SQL, != against NULL is not true, so invoices with a NULL ManualId are
        /// left out as well.
        /// </summary>
        public static List<Invoices> liAllInvoicesTTS(string InvoiceType = "Sell")
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            MySQLClass.cmd1.CommandText =
                $" SELECT DISTINCT i.*  FROM invoices AS i " +
                " WHERE invoicetype = @InvoiceType AND (i.ManualId != 'R' AND i.ManualId != 'C') " +
                $" ORDER BY invoiceid;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceType", InvoiceType);

            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                ret.Add(b);
            }
            Reader.Close();
            foreach (Invoices i in ret)
            {

                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet");
            }
            return ret;
        }
        /// <summary>
        /// Loads Buy invoices with a total of exactly 0 for account Acc, dated from date1 to date2
        /// inclusive by day, that have at least one line for ItemId. Every filter is always in the
        /// SQL text, so all four arguments need real values despite the empty defaults. DISTINCT
        /// keeps one header when the item appears on several lines.
        /// </summary>
        public static List<Invoices> ConsignmentliAllInvoices(string Acc = "", string ItemId = "", string date1 = "", string date2 = "")
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            MySQLClass.cmd1.CommandText = $" SELECT DISTINCT i.*  FROM invoices AS i " +
                $" JOIN invoicesdet AS idet " +
                $" ON i.invoiceid = idet.theinvoiceid " +
                " WHERE DATE(i.InvoiceDate) BETWEEN DATE(@date1) AND DATE(@date2) " +
                " AND i.invoicetype = 'Buy' AND i.totvalue = 0 AND idet.theitemid = @ItemId AND i.theAccountid = @Acc;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            MySQLClass.cmd1.Parameters.AddWithValue("@Acc", Acc);
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                ret.Add(b);
            }
            Reader.Close();
            foreach (Invoices i in ret)
            {

                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet");
            }
            return ret;
        }
        /// <summary>
        /// Loads every Sell invoice that has at least one line for ItemId. DISTINCT removes the
        /// duplicate header rows from the join. Example: invoice 7 with two lines of the item
        /// yields one Invoices object.
        /// </summary>
        public static List<Invoices> HesbaAllInvoices(string ItemId = "")
        {
            List<Invoices> ret = new List<Invoices>();
            Invoices b = null;
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT i.*  FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " +
                                        " WHERE i.invoicetype = 'Sell' AND idet.theitemid = @ItemId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);



            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                b = new Invoices();
                b.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                b.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                b.InvoiceNote = (Reader["InvoiceNote"] as string);
                b.invoiceType = (Reader["invoiceType"] as string);
                b.theAccountId = (Reader["theAccountId"] as string);
                b.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                b.ManualId = (Reader["ManualId"] as string);
                b.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                b.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                b.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                b.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                b.DiscountValue = (Reader["DiscountValue"] as string);
                b.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                b.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                b.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                ret.Add(b);
            }
            Reader.Close();
            foreach (Invoices i in ret)
            {

                i.InvoiceDetailList = i.retreiveInvoiceDetList(MySQLClass.cmd1, "InvoicesDet");
            }
            return ret;
        }
        /// <summary>
        /// Returns Buy invoices whose manualid equals type, dated in range, with at least one
        /// detail line whose status is not 'G'. Each row carries its money statement and account
        /// string. A line with NULL status does not satisfy != 'G'. The account, project, item and
        /// user filters are added to the text only when their argument is not blank. The user
        /// filter tests m.moneyuserid, so invoices without a matching money row drop out. DISTINCT
        /// in Mdet is over (invoiceid, moneystring, accountid), so an invoice linked to two money
        /// records with different strings yields two rows.
        /// </summary>
        public static DataTable allNotReadyInvoice(
            string type,
            string dfrom,
            string dto,
            string AccID = "",
            string ProjectId = "",
            string ItemId = "",
            string UserId = "")
        {
            // The final WHERE keeps an invoice only when the item type found for its lines is
            // 'a_VegetableMarket'. LIMIT 1 has no ORDER BY, so when lines mix item types, the
            // server's first returned item decides.
            MySQLClass.cmd1.CommandText = " SELECT invoiceid as 'Number',moneystring AS 'Statement',manualid as 'ManualNumber',totvalue AS 'Value',invoicetype  AS 'Type',accountstring AS 'Account',DATE_Format(invoicedate,'%Y-%m-%d') AS 'Date'" + Environment.NewLine +
                         " FROM invoices AS inv JOIN" + Environment.NewLine +
                         " (SELECT Mdet.theinvoiceid, Mdet.moneystring, acc.accountstring FROM" + Environment.NewLine +
                         " (SELECT DISTINCT invoiceid AS theinvoiceid,m.moneystring,inv.theaccountid FROM invoices AS inv " + Environment.NewLine +
                         " LEFT JOIN moneydet AS md ON md.theinvoiceid = inv.invoiceid " + Environment.NewLine +
                         " LEFT JOIN money AS m ON m.moneyid = md.moneyid " + Environment.NewLine +
                         " WHERE inv.invoicetype = 'Buy' " + (!string.IsNullOrWhiteSpace(UserId) ? "AND m.moneyuserid = @UserId " : "") +
                         " AND inv.invoiceid IN (SELECT theinvoiceid FROM invoicesdet" + Environment.NewLine +
                         " WHERE STATUS != 'G' ) AND inv.manualid = @type " + Environment.NewLine +
                         " AND DATE(invoicedate)BETWEEN DATE(@dfrom) AND DATE(@dto)" + Environment.NewLine +
                         (!string.IsNullOrWhiteSpace(AccID) ? "  AND  inv.theaccountid = @AccID  " : "") + Environment.NewLine +
                         (!string.IsNullOrWhiteSpace(ProjectId) ? " AND  inv.theprojectid = @ProjectId " : "") + Environment.NewLine +
                         " ) AS Mdet LEFT JOIN accounts AS acc" + Environment.NewLine +
                         " ON acc.accountid = Mdet.theaccountid ) AS MAcc" + Environment.NewLine +
                         " ON MAcc.theinvoiceid = inv.invoiceid" + Environment.NewLine +
                         (!string.IsNullOrWhiteSpace(ItemId) ? " RIGHT JOIN (SELECT DISTINCT theinvoiceid FROM invoicesdet WHERE theitemid = @ItemId) AS ChekcItems " +
                         " ON ChekcItems.theinvoiceid = inv.invoiceid" + Environment.NewLine : "") +
                         $" WHERE (SELECT itemtype FROM items WHERE itemid IN (SELECT theitemid FROM invoicesdet WHERE theinvoiceid = invoiceid) LIMIT 1) IN (" +
                "'a_VegetableMarket'); ";
            // All seven parameters are bound every time, including those whose optional clause was
            // left out of the text.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId);
            MySQLClass.cmd1.Parameters.AddWithValue("@type", type);
            MySQLClass.cmd1.Parameters.AddWithValue("@dfrom", dfrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@dto", dto);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccID", AccID);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            MySqlDataAdapter da = new(MySQLClass.cmd1);
            // Fills a DataSet and returns its first table, which holds this query's single result
            // set.
            DataSet dt = new();
            da.Fill(dt);
            return dt.Tables[0];
        }
    }
}
