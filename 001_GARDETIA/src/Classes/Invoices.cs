/*
 * Stores invoices in MySQL and loads them back, keeping each invoice's header row and its detail
 * rows in step. An Invoices object holds the header fields and a list of InvoicesDet. insert and
 * update write the header, clear the related detail, cost and profile rows, then write each detail
 * again with a fresh DetId counted from 1. retreiveInvoice reads a header and then loads its
 * details on the same command once its reader is closed. Static helpers build a monthly buy or
 * sell report and link buy invoices to a tax period, using the shared MySQLClass.cmd1, so each
 * call replaces that command's text and parameters.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace GARDETIA.Classes
{
    [Serializable]
    public partial class Invoices : ICloneable
    {
        /// <summary>
        /// insert sets this from the database's generated key. insert and update copy it into each
        /// detail's theInvoiceId before writing the details.
        /// </summary>
        public Int64 InvoiceId { get; set; }
        public String InvoiceNote { get; set; }
        /// <summary>
        /// checkValidationErrors rejects a blank value and the default AccountId of a newly built
        /// Accounts.
        /// </summary>
        public String theAccountId { get; set; }
        public String theIncomesAccID { get; set; }
        public String theOutcomesAccID { get; set; }
        public DateTime InvoiceDate { get; set; }
        /// <summary>
        /// Written as text in HelperVars.DateTimeFormat, while InvoiceDate is sent as a DateTime
        /// parameter.
        /// </summary>
        public DateTime GetDate { get; set; }
        public String invoiceType { get; set; }
        public String ManualId { get; set; }
        public int MaintenanceId { get; set; }
        public int ResourceId { get; set; }
        /// <summary>
        /// The monthly report negates this for types containing "Return" and divides it by the
        /// money row's currval.
        /// </summary>
        public double totValue { get; set; }
        public int TaxId { get; set; }
        public List<InvoicesDet> InvoiceDetailList { get; set; }
        public int DiscountId { get; set; }
        public String DiscountValue { get; set; }
        public Int64 theProjectId { get; set; }
        public int ImagesCount { get; set; }
        public Int64[] CommissionDet { get; set; }
        /// <summary>
        /// Sets defaults so a new invoice can be inserted with no null string columns except
        /// invoiceType and theAccountId, which stay null until set. Project is 1, ids and total are
        /// zero, both dates are now and the detail list is empty.
        /// </summary>
        public Invoices() : base()
        {
            theProjectId = 1;
            MaintenanceId = 0;
            ResourceId = 0;
            totValue = 0;
            TaxId = 0;
            InvoiceDate = DateTime.Now;
            GetDate = DateTime.Now;
            InvoiceNote = "";
            DiscountValue = "";
            ManualId = "";
            ImagesCount = 0;
            theIncomesAccID = theOutcomesAccID = "0";
            InvoiceDetailList = new List<InvoicesDet>();
            CommissionDet = new Int64[] { -1, -1 };
        }

        /// <summary>
        /// MemberwiseClone is shallow. The copy shares the same InvoiceDetailList and CommissionDet
        /// array, so a detail added through one object shows in the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Inserts the header, reads back the generated id, then writes every detail to Table1.
        /// Returns true on success. A MySqlException is logged, written to a file with the failing
        /// command, and false is returned. Other exception types are not caught and reach the
        /// caller.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null, string Table = "invoices", string Table1 = "invoicesdet")
        {
            // With no command passed, the shared command and its connection are used.
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            string path = "";
            try
            {
                cmd1.CommandText = "START TRANSACTION;";
                // InvoiceId is not in the column list, so the database assigns the key.
                cmd1.CommandText = " INSERT INTO " + Table + " (InvoiceDate, InvoiceNote, invoiceType, theAccountId,ManualId,GetDate,MaintenanceId,ResourceId,totValue,TaxId,DiscountValue, DiscountId, theProjectId,ImagesCount) VALUES " +
                                        " (?InvoiceDate, ?InvoiceNote,?invoiceType, ?theAccountId,?ManualId,?GetDate,?MaintenanceId,?ResourceId,?totValue,?TaxId,?DiscountValue, ?DiscountId, ?theProjectId,?ImagesCount );";
                // Clears parameters left on a reused command from its earlier query.
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?InvoiceId", MySqlDbType.Int64).Value = InvoiceId;
                cmd1.Parameters.Add("?InvoiceDate", MySqlDbType.DateTime).Value = InvoiceDate;
                cmd1.Parameters.Add("?InvoiceNote", MySqlDbType.VarChar).Value = InvoiceNote;
                cmd1.Parameters.Add("?invoiceType", MySqlDbType.VarChar).Value = invoiceType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.String).Value = theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.VarChar).Value = ManualId;
                cmd1.Parameters.Add("?GetDate", MySqlDbType.VarChar).Value = GetDate.ToString(HelperVars.DateTimeFormat);
                cmd1.Parameters.Add("?MaintenanceId", MySqlDbType.VarChar).Value = MaintenanceId;
                cmd1.Parameters.Add("?ResourceId", MySqlDbType.VarChar).Value = ResourceId;
                cmd1.Parameters.Add("?totValue", MySqlDbType.Double).Value = totValue;
                cmd1.Parameters.Add("?TaxId", MySqlDbType.VarChar).Value = TaxId;
                cmd1.Parameters.Add("?DiscountId", MySqlDbType.VarChar).Value = DiscountId;
                cmd1.Parameters.Add("?DiscountValue", MySqlDbType.String).Value = DiscountValue;
                cmd1.Parameters.Add("?theProjectId", MySqlDbType.Int64).Value = theProjectId;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = ImagesCount;
                // Appended to the same batch, so LAST_INSERT_ID runs on the same connection right
                // after the INSERT. ExecuteScalar then returns the new key from the SELECT.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                InvoiceId = Convert.ToInt64(cmd1.ExecuteScalar());
                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "End ", "Inner Invoice Insert");
                // Removes any profile rows already stored under the new id before the details are
                // written.
                InvoicesDetProfiles.DeleteByInvoiceId(InvoiceId.ToString(), cmd1);
                // Details are numbered in list order. A list of three gets DetId 1, 2 and 3.
                Int32 DetId = 1;
                foreach (var a in InvoiceDetailList)
                {
                    a.theInvoiceId = InvoiceId;
                    a.DetId =  DetId++;
                    a.insert(cmd1, Table1);
                }
                return true;
            }
            catch (MySqlException ex)
            {
                // Records the exception in the stage log before trying to write the error file.
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Start ", "Inner Exception");
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Error ", ex.Message + Environment.NewLine +
                                                                            ex.StackTrace + Environment.NewLine);
                string query = "";
                try
                {
                    // A relative name, so the file is created in the process's working directory
                    // and named by the current time.
                    path = "ErrInvoice" + DateTime.Now.ToString(HelperVars.DateTimeFileFormat) + ".txt";
                    query = cmd1.CommandText;
                    try
                    {
                        foreach (MySqlParameter p in cmd1.Parameters)
                        {
                            // Puts each parameter's value into the text so the logged query is
                            // readable. For example, ?ManualId becomes the manual id's text. A
                            // null value throws here, and the empty catch keeps whatever has been
                            // replaced so far.
                            query = query.Replace(p.ParameterName, p.Value.ToString());
                        }
                    }
                    catch { }
                    // Failure to write the file is swallowed, so logging cannot hide the original
                    // error.
                    File.WriteAllText(path, query + Environment.NewLine +
                                            ex.Message + Environment.NewLine +
                                            ex.StackTrace + Environment.NewLine);
                }
                catch { }
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Error Details ", query + Environment.NewLine +
                                                                            ex.Message + Environment.NewLine +
                                                                            ex.StackTrace + Environment.NewLine);
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "End ", "Inner Exception");
            }
            // Reached only after a MySqlException, because the success path has already returned.
            StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "End ", "Inner Invoice Insert");
            return false;
        }
        /// <summary>
        /// Overwrites the header row matching InvoiceId, deletes the invoice's detail, cost-detail
        /// and profile rows, then inserts the current InvoiceDetailList with DetIds renumbered from
        /// 1. The command is required here and has no default. Error handling matches insert: a
        /// MySqlException is logged and written to a file, and false is returned.
        /// </summary>
        public bool update(MySqlCommand cmd1, string Table = "invoices", string Table1 = "invoicesdet")
        {
            StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Start ", "Inner Invoice Update");
            String path = "";
            try
            {
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Start ", "Inner Update Header");
                // The table name is joined into the SQL text, so callers can point this at another
                // invoice table, such as one with the same columns.
                cmd1.CommandText = " UPDATE " + Table + " SET "
                                            + " InvoiceDate = ?InvoiceDate, "
                                            + " InvoiceNote = ?InvoiceNote, "
                                            + " theAccountId = ?theAccountId, "
                                            + " invoiceType = ?invoiceType, "
                                            + " ManualId = ?ManualId, "
                                            + " MaintenanceId = ?MaintenanceId, "
                                            + " ResourceId = ?ResourceId, "
                                            + " GetDate = ?GetDate, "
                                            + " totValue = ?totValue, "
                                            + " DiscountValue = ?DiscountValue,"
                                            + " DiscountId = ?DiscountId, "
                                            + " TaxId = ?TaxId, "
                                            + " theProjectId = ?theProjectId, "
                                            + " ImagesCount = ?ImagesCount "
                                  + " WHERE InvoiceId = ?InvoiceId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?InvoiceId", MySqlDbType.Int64).Value = InvoiceId;
                cmd1.Parameters.Add("?InvoiceDate", MySqlDbType.DateTime).Value = InvoiceDate;
                cmd1.Parameters.Add("?InvoiceNote", MySqlDbType.VarChar).Value = InvoiceNote;
                cmd1.Parameters.Add("?invoiceType", MySqlDbType.VarChar).Value = invoiceType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.String).Value = theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.VarChar).Value = ManualId;
                cmd1.Parameters.Add("?MaintenanceId", MySqlDbType.VarChar).Value = MaintenanceId;
                cmd1.Parameters.Add("?ResourceId", MySqlDbType.VarChar).Value = ResourceId;
                cmd1.Parameters.Add("?GetDate", MySqlDbType.VarChar).Value = GetDate.ToString(HelperVars.DateTimeFormat);
                cmd1.Parameters.Add("?totValue", MySqlDbType.Double).Value = totValue;
                cmd1.Parameters.Add("?TaxId", MySqlDbType.VarChar).Value = TaxId;
                cmd1.Parameters.Add("?DiscountId", MySqlDbType.VarChar).Value = DiscountId;
                cmd1.Parameters.Add("?DiscountValue", MySqlDbType.String).Value = DiscountValue;
                cmd1.Parameters.Add("?theProjectId", MySqlDbType.Int64).Value = theProjectId;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = ImagesCount;
                
                // An InvoiceId that matches no row changes nothing and raises no error, so the
                // detail steps below still run.
                cmd1.ExecuteNonQuery();
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "End ", "Inner Update Header");
                // The old rows are deleted before the loop, so the list is written onto an empty
                // set rather than added beside earlier rows with the same DetIds.
                InvoicesDet.deleteInvoiceDetList(InvoiceId, cmd1, Table1);
                CostsDet.deleteInvoiceDetList(InvoiceId, cmd1);
                InvoicesDetProfiles.DeleteByInvoiceId(InvoiceId.ToString(), cmd1);
                Int32 DetId = 1;
                foreach (InvoicesDet a in InvoiceDetailList)
                {
                    a.theInvoiceId = InvoiceId;
                    a.DetId = DetId++;
                    a.insert(cmd1, Table1);
                }
                return true;
            }
            catch (MySqlException ex)
            {
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Start ", "Inner Exception");
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Error ", ex.Message + Environment.NewLine +
                                                                            ex.StackTrace + Environment.NewLine);
                string query = "";
                try
                {
                    path = "ErrInvoice" + DateTime.Now.ToString(HelperVars.DateTimeFileFormat) + ".txt";
                    query = cmd1.CommandText;
                    try
                    {
                        foreach (MySqlParameter p in cmd1.Parameters)
                            query = query.Replace(p.ParameterName, p.Value.ToString());
                    }
                    catch
                    {
                    }

                    File.WriteAllText(path, query + Environment.NewLine +
                                            ex.Message + Environment.NewLine +
                                            ex.StackTrace + Environment.NewLine);
                }
                catch
                {
                }
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "Error Details ", query + Environment.NewLine +
                                                                            ex.Message + Environment.NewLine +
                                                                            ex.StackTrace + Environment.NewLine);
                StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "End ", "Inner Exception");
            }
            // Reached only after a MySqlException.
            StaticVars.LogStageInner("Invoice", InvoiceId.ToString(), "End ", "Inner Invoice Update");
            return false;
        }

        /// <summary>
        /// Inserts the header with the caller's InvoiceId instead of a generated one. No details
        /// are written and no id is read back. A MySqlException is swallowed without logging and
        /// gives false.
        /// </summary>
        public bool SPInsert(MySqlCommand cmd1)
        {
            try
            {
                cmd1.CommandText = " INSERT INTO invoices " +
                                       " (InvoiceId,InvoiceDate, InvoiceNote, invoiceType, theAccountId,ManualId,GetDate,MaintenanceId,ResourceId,totValue,TaxId,DiscountValue, DiscountId, theProjectId,ImagesCount) VALUES " +
                                       " (?InvoiceId,?InvoiceDate, ?InvoiceNote,?invoiceType, ?theAccountId,?ManualId,?GetDate,?MaintenanceId,?ResourceId,?totValue,?TaxId,?DiscountValue, ?DiscountId, ?theProjectId,?ImagesCount );";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?InvoiceId", MySqlDbType.Int64).Value = InvoiceId;
                cmd1.Parameters.Add("?InvoiceDate", MySqlDbType.DateTime).Value = InvoiceDate;
                cmd1.Parameters.Add("?InvoiceNote", MySqlDbType.VarChar).Value = InvoiceNote;
                cmd1.Parameters.Add("?invoiceType", MySqlDbType.VarChar).Value = invoiceType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.String).Value = theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.VarChar).Value = ManualId;
                cmd1.Parameters.Add("?GetDate", MySqlDbType.VarChar).Value = GetDate.ToString(HelperVars.DateTimeFormat);
                cmd1.Parameters.Add("?MaintenanceId", MySqlDbType.VarChar).Value = MaintenanceId;
                cmd1.Parameters.Add("?ResourceId", MySqlDbType.VarChar).Value = ResourceId;
                cmd1.Parameters.Add("?totValue", MySqlDbType.Double).Value = totValue;
                cmd1.Parameters.Add("?TaxId", MySqlDbType.VarChar).Value = TaxId;
                cmd1.Parameters.Add("?DiscountId", MySqlDbType.VarChar).Value = DiscountId;
                cmd1.Parameters.Add("?DiscountValue", MySqlDbType.String).Value = DiscountValue;
                cmd1.Parameters.Add("?theProjectId", MySqlDbType.Int64).Value = theProjectId;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = ImagesCount;
                cmd1.ExecuteNonQuery();
                // When query saving is switched on, the executed text and its parameters go to
                // Functions.SaveLogQueries.
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
                }
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Builds a report of one month's invoices, with Arabic column headings. With "Sell" it
        /// filters Sell and ReturnSell by invoice year and month. With "Buy" it adds a Status
        /// column that is true when a taxcalculations row of type 'I' exists, and filters through
        /// that table's period. Tax is taken out of a tax-inclusive total. With totvalue 115 and
        /// taxvalue "15%", the % is stripped, 115/1.15 gives 100, so tax is 15.00. A return invoice
        /// shows -15.00 and a value of -115.00 at currval 1.
        /// </summary>
        public static DataTable GetInvoicesByMonth(string type, string year, string month)
        {
            MySQLClass.cmd1.CommandText =  "SELECT " + (type.Equals("Buy") ?
                "if(calc.id is null,false,true) as Status , " : "") +
                "inv.invoiceid AS '#'," +
                "detail.moneystring AS 'البيان'," +
                "acc.accountstring AS 'اسم الحساب'," +
                "DATE_FORMAT(DATE(inv.invoicedate),'%Y-%m-%d') AS 'تاريخ الفاتورة'," +
                "detail.currstring AS 'العملة'," +
                "Format(ROUND((inv.totvalue*if(inv.invoicetype like '%Return%',-1,1))/detail.currval,2),2)  AS 'القيمة' " + Environment.NewLine +
                " ,Format(ROUND(inv.totvalue - ROUND(inv.totvalue / (1+(REPLACE(ifnull(tx.taxvalue,0),'%','')/100)),2),2)*if(inv.invoicetype like '%Return%',-1,1),2) " + /*Tax*/ "AS 'الضريبة' " + Environment.NewLine +
                " FROM invoices  AS inv " + Environment.NewLine +
                " JOIN(SELECT m.moneyid, m.moneystring, c.currstring, m.currval, md.theinvoiceid FROM " + Environment.NewLine +
                " moneydet AS md LEFT JOIN money AS m ON m.moneyid = md.moneyid " + Environment.NewLine +
                " LEFT JOIN currency AS c ON c.currid = m.currid " + Environment.NewLine +
                " WHERE theinvoiceid != 0 " + Environment.NewLine +
                " GROUP BY moneyid, theinvoiceid " + Environment.NewLine +
                " ) AS detail ON detail.theinvoiceid = inv.invoiceid " + Environment.NewLine +
                " LEFT JOIN accounts AS acc ON acc.accountid = inv.theaccountid " + Environment.NewLine +
                " LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid " + Environment.NewLine +
                 (type.Equals("Buy") ? 
                    "left join (select * from taxcalculations where `type` = 'I')as calc on calc.id = inv.invoiceid " : "") + Environment.NewLine +
                "WHERE " + (type.Equals("Sell") ? " invoicetype IN ('Sell','ReturnSell') AND YEAR(inv.invoicedate) = ?Year AND MONTH(inv.invoicedate) = ?Month"
                : "invoicetype IN ('Buy','ReturnBuy') AND calc.id is null OR calc.year = ?Year AND calc.month = ?Month") + " ;";
        // Year and month are bound as the given strings rather than spliced into the SQL.
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("?Year", year);
        MySQLClass.cmd1.Parameters.AddWithValue("?Month", month);
        MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
        DataSet dSet = new DataSet();
        adapter.Fill(dSet);
        // The adapter fills a single result table, which is returned.
        return dSet.Tables[0];
        }
       
        /// <summary>
        /// Moves buy invoices in or out of a tax period in one transaction. The batch opens a
        /// transaction, deletes the removed ids' 'I' rows, and REPLACEs one row per added id with
        /// period Y/M, then commits. For example, removing "5" and "7" and adding "9" yields one
        /// DELETE over ?RemoveId0,?RemoveId1 and one REPLACE with ?AddId0. With both lists empty,
        /// only START TRANSACTION and COMMIT run.
        /// </summary>
        public static bool AttatchBuyInvoicesWithDate(List<string> IDsToAdd, List<string> IDsToRemove, string Y, string M)
        {
            string strSql = "START TRANSACTION ;"+Environment.NewLine;
            string ids = "";
            MySQLClass.cmd1.Parameters.Clear();
            int index = 0;
            foreach (string a in IDsToRemove)
            {
                if(ids.Length > 0)
                {
                    ids += ",";
                }
                // Each id gets its own numbered placeholder, so ids are bound as parameters and
                // not pasted into the SQL.
                ids += "?RemoveId" + index;
                MySQLClass.cmd1.Parameters.AddWithValue("?RemoveId" + index, a);
                index++;
            }
            // The DELETE is left out when nothing is removed, since an empty IN list would be
            // invalid SQL.
            if(ids.Length > 0)
            {
                strSql += "Delete from taxcalculations where id in (" + ids + ")  AND `type` = 'I' ;" + Environment.NewLine;
            }
            MySQLClass.cmd1.Parameters.AddWithValue("?Year", Y);
            MySQLClass.cmd1.Parameters.AddWithValue("?Month", M);
            index = 0;
            foreach (string a in IDsToAdd)
            {
                // REPLACE replaces a row that clashes on a unique key instead of failing with a
                // duplicate-key error.
                strSql += "Replace into taxcalculations (`type`,id,`year`,`month`) Values ('I',?AddId" + index + ",?Year,?Month) ;" +Environment.NewLine;
                MySQLClass.cmd1.Parameters.AddWithValue("?AddId" + index, a);
                index++;
            }
            MySQLClass.cmd1.CommandText =strSql;
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.CommandText = "COMMIT ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }catch
            {
                // Any failure in the batch or the commit rolls back and returns false. If the
                // ROLLBACK itself throws, that exception reaches the caller.
                MySQLClass.cmd1.CommandText = "ROLLBACK ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return false;
            }
        }
        /// <summary>
        /// Loads this invoice's details by its current InvoiceId, passing the optional log id
        /// through for log tables.
        /// </summary>
        private List<InvoicesDet> retreiveInvoiceDetList(MySqlCommand cmd1, string Table = "InvoicesDet", long logid = 0)
        {
            return InvoicesDet.retreiveInvoiceDetList(InvoiceId, cmd1, Table, logid);
        }

        /// <summary>
        /// A detail that fails its own validation is dropped silently. Before insert, InvoiceId may
        /// still be 0, but insert and update set theInvoiceId again before writing.
        /// </summary>
        public void AddDetail(InvoicesDet det)
        {
            if (det.checkValidationErrors())
                return;
            det.theInvoiceId = InvoiceId;
            InvoiceDetailList.Add(det);
        }

        /// <summary>
        /// Returns true when errors exist, so false means the invoice is valid.
        /// </summary>
        public Boolean checkValidationErrors()
        {
            String error = "";
            return checkValidationErrors(ref error);
        }

        public Boolean checkValidationErrors(ref String error)
        {
            error = "";
            // The value from a new Accounts counts as "no account", just like a blank string.
            if (String.IsNullOrWhiteSpace(theAccountId) || theAccountId.Equals(new Accounts().AccountId))
            {
                error += "لا يمكن أن تكون الطلبية بدون حساب مسجلة لصالحه.\n";
            }
            if (error.Equals(""))
                return false;
            return true;
        }
        /// <summary>
        /// Returns the stored type for the id. An empty string comes back when no row matches or
        /// the query throws.
        /// </summary>
        public static String retreiveInvoiceType(string id)
        {
            MySQLClass.cmd1.CommandText = "Select invoicetype FROM invoices WHERE invoiceid = ?id;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?id", id);
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetValue<string>(0);
                }
            }
            catch { }
            finally
            {
                // Closes the reader on every path, including the early return from inside the try.
                reader?.Close();
            }
            return ("");
        }
        /// <summary>
        /// Loads one invoice and its details, or returns null when no row matches. A positive logid
        /// adds a logid filter for log tables. Exceptions are not caught here. They reach the
        /// caller after the finally block closes the reader.
        /// </summary>
        public static Invoices retreiveInvoice(Int64 ID, MySqlCommand cmd1 = null, string TableName = "invoices", string TableName1 = "invoicesdet", long logid = 0)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            Invoices o = null;
            cmd1.CommandText = " SELECT * FROM " + TableName + " WHERE InvoiceId = ?ID "+(logid > 0? " AND logid = ?LogId ":"")+" LIMIT 1;";
            MySqlDataReader reader = null;
            try
            {
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
                if (logid> 0)
                    cmd1.Parameters.Add(new MySqlParameter("?LogId", logid));
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    o = new Invoices();
                    o.InvoiceId = reader.GetInt64(reader.GetOrdinal("InvoiceId"));
                    o.InvoiceDate = reader.GetDateTime(reader.GetOrdinal("InvoiceDate"));
                    // The "as String" cast turns a NULL column into null. The typed getters such
                    // as GetInt32 throw on NULL instead.
                    o.InvoiceNote = reader["InvoiceNote"] as String;
                    o.invoiceType = reader["invoiceType"] as String;
                    o.theAccountId = reader["theAccountId"] as String;
                    o.GetDate = reader.GetDateTime(reader.GetOrdinal("GetDate"));
                    o.ManualId = reader["ManualId"] as String;
                    o.MaintenanceId = reader.GetInt32(reader.GetOrdinal("MaintenanceId"));
                    o.ResourceId = reader.GetInt32(reader.GetOrdinal("ResourceId"));
                    o.totValue = reader.GetDouble(reader.GetOrdinal("totValue"));
                    o.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                    o.DiscountValue = reader["DiscountValue"] as String;
                    o.DiscountId = reader.GetInt32(reader.GetOrdinal("DiscountId"));
                    o.theProjectId = reader.GetInt64(reader.GetOrdinal("theProjectId"));
                    o.ImagesCount = reader.GetInt32(reader.GetOrdinal("ImagesCount"));
                    // The reader must be closed first, because the detail query reuses the same
                    // command and connection, which can have only one open reader.
                    reader?.Close();
                    o.InvoiceDetailList = o.retreiveInvoiceDetList(cmd1, TableName1, logid);
                }
            }
            finally
            {
                // Skipped when the reader was already closed before the detail load.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return o;
        }
    }
}
