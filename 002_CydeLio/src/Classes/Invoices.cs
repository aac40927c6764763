/*
 * Stores invoices and their line items in MySQL, and builds the money record that goes with each
 * invoice. InsertInvoiceAsync drives the flow. It writes the header and lines through insert or
 * update, runs cost linking through CostLinkingHelper when the invoice is being closed, then fills
 * a Money record through MoneyHelper24 and Money and inserts or updates it. retreiveInvoice reads
 * a header and then its lines, and IsItemNotExistInInvoiceSameAcc checks a return invoice's items
 * against the same account's closed invoices. Every method overwrites the CommandText and
 * Parameters of the command it is given, so one command should not serve two calls at the same
 * time.
 */
using CydeLio.Classes.Database;
using CydeLio.Classes.Helper;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CydeLio.Classes
{
    /// <summary>
    /// Holds one invoice header plus its lines in InvoiceDetailList. InvoiceId stays 0 until insert
    /// fills it from LAST_INSERT_ID, and it is then the key used by update, retreiveInvoice, the
    /// closed check and the money lookup in edit mode.
    /// </summary>
    [Serializable]
    public class Invoices : ICloneable
    {

        public enum Type
        {
            accDiscountsInclusive,
            accDiscountsExclusive,
            ItemCostInclusive,
            ItemCostExclusive

        }
        public long InvoiceId { get; set; }
        public string InvoiceNote { get; set; }
        /// <summary>
        /// theAccountId is stored by insert and update, but theIncomesAccID and theOutcomesAccID
        /// are not among the written columns.
        /// </summary>
        public string theAccountId { get; set; }
        public string theIncomesAccID { get; set; }
        public string theOutcomesAccID { get; set; }
        public DateTime InvoiceDate { get; set; }
        public DateTime GetDate { get; set; }
        public string invoiceType { get; set; }
        public string ManualId { get; set; }
        public int MaintenanceId { get; set; }
        public int ResourceId { get; set; }
        /// <summary>
        /// In edit mode this is forced to 0 when InvoiceDetailList is empty, before the header is
        /// updated.
        /// </summary>
        public double totValue { get; set; }
        public int TaxId { get; set; }
        public List<InvoicesDet> InvoiceDetailList { get; set; }
        public int DiscountId { get; set; }
      
        /// <summary>
        /// Kept as a string and bound as VarChar, so whatever text the caller puts here is stored
        /// unchanged.
        /// </summary>
        public string DiscountValue { get; set; }
        public long theProjectId { get; set; }
        public int ImagesCount { get; set; }
        /// <summary>
        /// Neither insert nor update writes this array, and retreiveInvoice leaves it at the
        /// constructor default.
        /// </summary>
        public long[] CommissionDet { get; set; }

        /// <summary>
        /// Text fields are set to "" so insert binds empty text rather than null. theAccountId and
        /// invoiceType stay null until the caller sets them, and theProjectId starts at 1.
        /// </summary>
        public Invoices()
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
            // A two-element array whose slots both start at -1.
            CommissionDet = new long[2] { -1, -1 };

        }
        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same InvoiceDetailList and
        /// CommissionDet instances; changing a line through either object changes it for both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// Returns false when the invoice is closed, saving the invoice fails, or cost linking fails or reports no result;
        /// true otherwise. For Add the header and lines are stored before cost linking, so a
        /// false return can follow rows already written. A userid of 0 is recorded as 1, and a null
        /// command falls back to the shared MySQLClass.Localcmd.
        /// </summary>
        public async Task<bool> InsertInvoiceAsync(Enums.ProcessType mode, string theID = "", MySqlCommand cmd1 = null,
            double disc = 0, double tax = 0, string disid = "0", string taxid = "0", int currid = 1, double currval = 1,
            int userid = 0, int storeId = 1, InvoicesData invmoney = null, bool Paid = false, string ConnItemId = "",
            double dofaa = 0, List<MoneyDet> listCostmdets = null, string CostsAccid = "", bool CloseInvoice = false, bool IsProd = false)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            if (userid == 0)
                userid = 1;

            // Only Add and Edit do any work; any other mode falls through to return true with
            // nothing written.
            if (mode == Enums.ProcessType.Add)
            {
                // For these three types, the totalCost from cost linking is passed into
                // PutMoneyData; every other type passes 0. For example, a Sell invoice whose
                // linking reports totalCost 250 hands 250 on, while the same invoice under another
                // type would hand on 0.
                if (this.invoiceType == "Sell" || this.invoiceType == "Machine" || this.invoiceType == "returnBuy")
                {
                    // The header and lines are stored before anything else, so every later step
                    // can rely on InvoiceId being set.
                    if (!insert(cmd1, "invoices", "invoicesdet"))
                        return false;
                    CostLinkingHelper.WorkResult res = null;
                    // Cost linking runs only when the invoice is being closed; otherwise res stays
                    // null and the cost passed on below is 0.
                    if (CloseInvoice)
                    {
                        res = await CostLinkingHelper.DoCostLinking(this, cmd1,null, IsProd);

                        // A null Success is treated like false. Both return false after the header
                        // and lines have already been written.
                        if (res.Success != null)
                        {
                            if (!(bool)res.Success)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }


                    Money dt = new Money();
                    dt.CurrVal = currval;
                    dt.CurrId = currid;
                    MoneyHelper24.PutMoneyData(dt, this, res != null ? res.totalCost : 0, tax, disc, disid, taxid, 0, cmd1);
                    Money.putCostDetsData(dt, this, listCostmdets, CostsAccid);
                  
                    dt.MoneyUserId = userid;
                    // With no theID, the label's number comes from Money.getTypeCount for
                    // dt.MoneyType. That property must therefore already have been set by the two
                    // fill calls above.
                    if (theID.Equals(""))
                    {
                        dt.MoneyString = "فاتورة " + HelperVars.langTable[this.invoiceType] + " رقم " + Money.getTypeCount(dt.MoneyType, cmd1);
                    }
                    else
                    {
                        dt.MoneyString = "فاتورة " + HelperVars.langTable[this.invoiceType] + " رقم " + theID;
                    }
                    // dt.MoneyId is read right after this Insert, so the invmoney link below
                    // depends on Insert having filled it.
                    dt.Insert(cmd1, "money", "moneydet");
                    if (invmoney != null)
                    {
                        // invmoney receives the money record's id in theInvoiceId, not this
                        // invoice's id, and is inserted with a null command.
                        invmoney.theInvoiceId = dt.MoneyId.ToString();
                        invmoney.insert(null);
                    }
                }
                else
                {
                    if (!insert(cmd1, "invoices", "invoicesdet"))
                        return false;


                    CostLinkingHelper.WorkResult res2 = null;
                    if (CloseInvoice)
                    {
                        res2 = await CostLinkingHelper.DoCostLinking(this, cmd1,null, IsProd);

                        if (res2.Success != null)
                        {
                            if (!(bool)res2.Success)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    Money dt = new Money();
                    dt.CurrVal = currval;
                    dt.CurrId = currid;
                    // Cost 0 is passed here even when cost linking ran, so res2 only decides
                    // whether the method fails.
                    MoneyHelper24.PutMoneyData(dt, this, 0 , tax, disc, disid, taxid, 0, cmd1);
                    Money.putCostDetsData(dt, this, listCostmdets, CostsAccid);
                  
                    dt.MoneyUserId = userid;
                    // Unlike the first branch, the money record is written only when the fill
                    // calls produced at least one detail line. With none, no money row is stored
                    // and invmoney is not inserted either.
                    if (dt.MoneyDetailList.Count != 0)
                    {
                        if (theID.Equals(""))
                        {
                            dt.MoneyString = "فاتورة " + HelperVars.langTable[this.invoiceType] + " رقم " + Money.getTypeCount(dt.MoneyType, cmd1);
                        }
                        else
                        {
                            dt.MoneyString = "فاتورة " + HelperVars.langTable[this.invoiceType] + " رقم " + theID;
                        }
                        dt.Insert(cmd1, "money", "moneydet");
                        if (invmoney != null)
                        {
                            invmoney.theInvoiceId = dt.MoneyId.ToString();
                            invmoney.insert(null);
                        }
                    }
                }
            }
            else if (mode == Enums.ProcessType.Edit)
            {
                // A closed invoice cannot be edited: the method returns false before anything is
                // changed.
                if(await InvoiceClosed.ISClosedAsync(InvoiceId.ToString(), cmd1))
                {
                    return false;
                }
                if(InvoiceDetailList.Count == 0)
                {
                    totValue = 0;
                }
                if (this.invoiceType == "Sell" || this.invoiceType == "Machine" || this.invoiceType == "returnBuy")
                {
                    // Every line is stored with Used reset to 0 before any cost linking runs on
                    // the rewritten lines.
                    this.InvoiceDetailList.ForEach(it => it.Used = 0);
                    // update deletes and reinserts all lines, and it also removes the invoice's
                    // CostsDet rows.
                    if (!this.update(cmd1, "invoices", "invoicesdet"))
                        return false;


                    CostLinkingHelper.WorkResult res = null;
                    if (CloseInvoice)
                    {
                        res = await CostLinkingHelper.DoCostLinking(this, cmd1,null, IsProd);
                        
                        if (res.Success != null)
                        {
                            if (!(bool)res.Success)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }



                    // The money record already linked to this invoice is looked up. If there is
                    // none, a new one is filled and inserted with a getTypeCount number, because
                    // theID is not used in edit mode. Otherwise the existing record is refilled
                    // and updated in place, keeping its MoneyId.
                    var money = Money.getMoneyFromInvoiceId(this.InvoiceId, cmd1, "money", "moneydet", 0, true);
                    if (money == null)
                    {
                        money = new Money();
                        money.CurrVal = currval;
                        money.CurrId = currid;
                        MoneyHelper24.PutMoneyData(money, this, res != null ? res.totalCost : 0, tax, disc, disid, taxid, 0, cmd1);
                        Money.putCostDetsData(money, this, listCostmdets, CostsAccid);

                        money.MoneyUserId = userid;
                        money.MoneyString = "فاتورة " + HelperVars.langTable[this.invoiceType] + " رقم " + Money.getTypeCount(money.MoneyType, cmd1);
                        money.Insert(cmd1, "money", "moneydet");

                    }
                    else
                    {
                        money.CurrVal = currval;
                        money.CurrId = currid;
                        MoneyHelper24.PutMoneyData(money, this, res != null ? res.totalCost : 0, tax, disc, disid, taxid,0, cmd1);
                        Money.putCostDetsData(money, this, listCostmdets, CostsAccid);
                        money.MoneyUserId = userid;
                        money.Update(cmd1, "money", "moneydet");
                    }
                    // As in Add, invmoney is tied to the money record's id and inserted on its own
                    // command.
                    if (invmoney != null)
                    {
                        invmoney.theInvoiceId = money.MoneyId.ToString();
                        invmoney.insert(null);
                    }
                }
                else 
                {
                    // Same sequence as the branch above, except PutMoneyData always receives cost
                    // 0 whatever cost linking reports.
                    this.InvoiceDetailList.ForEach(it => it.Used = 0);
                    if (!this.update(cmd1, "invoices", "invoicesdet"))
                        return false;


                    CostLinkingHelper.WorkResult res = null;
                    if (CloseInvoice)
                    {
                        res = await CostLinkingHelper.DoCostLinking(this, cmd1,null, IsProd);
                        
                        if (res.Success != null)
                        {
                            if (!(bool)res.Success)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // Edit mode writes or updates the money record whether or not it ends up with
                    // detail lines, unlike the Add branch for these types.
                    var money = Money.getMoneyFromInvoiceId(this.InvoiceId, cmd1, "money", "moneydet", 0, true);
                    if (money == null)
                    {
                        money = new Money();
                        money.CurrVal = currval;
                        money.CurrId = currid;
                        MoneyHelper24.PutMoneyData(money, this, 0, tax, disc, disid, taxid, 0, cmd1);
                        Money.putCostDetsData(money, this, listCostmdets, CostsAccid);

                        money.MoneyUserId = userid;
                        money.MoneyString = "فاتورة " + HelperVars.langTable[this.invoiceType] + " رقم " + Money.getTypeCount(money.MoneyType, cmd1);
                        money.Insert(cmd1, "money", "moneydet");

                    }
                    else
                    {
                        money.CurrVal = currval;
                        money.CurrId = currid;
                        MoneyHelper24.PutMoneyData(money, this, 0, tax, disc, disid, taxid, 0, cmd1);
                        Money.putCostDetsData(money, this, listCostmdets, CostsAccid);
                        money.MoneyUserId = userid;
                        money.Update(cmd1, "money", "moneydet");
                    }
                    if (invmoney != null)
                    {
                        invmoney.theInvoiceId = money.MoneyId.ToString();
                        invmoney.insert(null);
                    }

                    await retreiveInvoice(this.InvoiceId, cmd1);
                }
            }

            return true;

        }

        /// <summary>
        /// Writes the header, reads back its generated id, then writes the lines. It returns false
        /// only when a MySqlException is caught; other exceptions propagate. The header and COMMIT
        /// run before any line is stored, so a failure on a line leaves the header stored with
        /// InvoiceId already set.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null, string Table = "invoices", string Table1 = "invoicesdet")
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            try
            {
                cmd1.CommandText = "START TRANSACTION;";

                // The table name is concatenated into the SQL, so Table must be a real table with
                // these columns.
                cmd1.CommandText = " INSERT INTO " + Table + " (InvoiceDate, InvoiceNote, invoiceType, theAccountId,ManualId,GetDate,MaintenanceId,ResourceId,totValue,TaxId,DiscountValue, DiscountId, theProjectId,ImagesCount) VALUES " +
                    " (?InvoiceDate, ?InvoiceNote,?invoiceType, ?theAccountId,?ManualId,?GetDate,?MaintenanceId,?ResourceId,?totValue,?TaxId,?DiscountValue, ?DiscountId, ?theProjectId,?ImagesCount );";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?InvoiceId", MySqlDbType.Int64).Value = this.InvoiceId;
                cmd1.Parameters.Add("?InvoiceDate", MySqlDbType.DateTime).Value = this.InvoiceDate;
                cmd1.Parameters.Add("?InvoiceNote", MySqlDbType.Text).Value = this.InvoiceNote;
                cmd1.Parameters.Add("?invoiceType", MySqlDbType.Text).Value = this.invoiceType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.VarChar).Value = this.theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.Text).Value = this.ManualId;
                // GetDate is bound as text formatted with HelperVars.DateTimeFormat, while
                // InvoiceDate is bound as a DateTime value.
                cmd1.Parameters.Add("?GetDate", MySqlDbType.Text).Value = this.GetDate.ToString(HelperVars.DateTimeFormat);
                cmd1.Parameters.Add("?MaintenanceId", MySqlDbType.Text).Value = this.MaintenanceId;
                cmd1.Parameters.Add("?ResourceId", MySqlDbType.Text).Value = this.ResourceId;
                cmd1.Parameters.Add("?totValue", MySqlDbType.Double).Value = this.totValue;
                cmd1.Parameters.Add("?TaxId", MySqlDbType.Text).Value = this.TaxId;
                cmd1.Parameters.Add("?DiscountId", MySqlDbType.Text).Value = this.DiscountId;
                cmd1.Parameters.Add("?DiscountValue", MySqlDbType.VarChar).Value = this.DiscountValue;
                cmd1.Parameters.Add("?theProjectId", MySqlDbType.Int64).Value = this.theProjectId;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = this.ImagesCount;


                // Appending SELECT LAST_INSERT_ID() makes ExecuteScalar return the id generated on
                // this connection. If the row gets 1043, InvoiceId becomes 1043 and every line
                // below gets theInvoiceId 1043.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.InvoiceId = Convert.ToInt64(cmd1.ExecuteScalar());


                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();

                // Lines are renumbered in list order, overwriting any existing DetId: three lines
                // get 1, 2 and 3.
                var f = 1;
                foreach (InvoicesDet dt in InvoiceDetailList)
                {
                    dt.theInvoiceId = this.InvoiceId;
                    dt.DetId = f++;
                    dt.insert(cmd1, Table1);
                }
                return true;
            }
            catch (MySqlException)
            {
            }


            // Reached only after a MySqlException.
            return false;
        }

        /// <summary>
        /// Needs a non-null cmd1, because unlike insert there is no fallback to the shared command.
        /// It returns false only on MySqlException. Lines are replaced, not merged: they are
        /// deleted and reinserted from InvoiceDetailList.
        /// </summary>
        public bool update(MySqlCommand cmd1, string Table = "invoices", string Table1 = "invoicesdet")
        {
            try
            {

                // If no row has this InvoiceId, the UPDATE changes nothing without an error, and
                // the line delete and reinsert below still run.
                cmd1.CommandText = " UPDATE " + Table + " SET " +
                       " InvoiceDate = ?InvoiceDate, " +
                       " InvoiceNote = ?InvoiceNote, " +
                       " theAccountId = ?theAccountId, " +
                       " invoiceType = ?invoiceType, " +
                       " ManualId = ?ManualId, " +
                       " MaintenanceId = ?MaintenanceId, " +
                       " ResourceId = ?ResourceId, " +
                       " GetDate = ?GetDate, " +
                       " totValue = ?totValue, " +
                       " DiscountValue = ?DiscountValue,"+
                       " DiscountId = ?DiscountId, " +
                       " TaxId = ?TaxId," +
                       " theProjectId = ?theProjectId, " +
                       " ImagesCount = ?ImagesCount " +
                       " WHERE InvoiceId = ?InvoiceId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?InvoiceId", MySqlDbType.Int64).Value = this.InvoiceId;
                cmd1.Parameters.Add("?InvoiceDate", MySqlDbType.DateTime).Value = this.InvoiceDate;
                cmd1.Parameters.Add("?InvoiceNote", MySqlDbType.Text).Value = this.InvoiceNote;
                cmd1.Parameters.Add("?invoiceType", MySqlDbType.Text).Value = this.invoiceType;
                cmd1.Parameters.Add("?theAccountId", MySqlDbType.VarChar).Value = this.theAccountId;
                cmd1.Parameters.Add("?ManualId", MySqlDbType.Text).Value = this.ManualId;
                cmd1.Parameters.Add("?MaintenanceId", MySqlDbType.Text).Value = this.MaintenanceId;
                cmd1.Parameters.Add("?ResourceId", MySqlDbType.Text).Value = this.ResourceId;
                cmd1.Parameters.Add("?GetDate", MySqlDbType.Text).Value = this.GetDate.ToString(HelperVars.DateTimeFormat);
                cmd1.Parameters.Add("?totValue", MySqlDbType.Double).Value = this.totValue;
                cmd1.Parameters.Add("?TaxId", MySqlDbType.Text).Value = this.TaxId;
                cmd1.Parameters.Add("?DiscountId", MySqlDbType.Text).Value = this.DiscountId;
                cmd1.Parameters.Add("?DiscountValue", MySqlDbType.VarChar).Value = this.DiscountValue;
                cmd1.Parameters.Add("?theProjectId", MySqlDbType.Int64).Value = this.theProjectId;
                cmd1.Parameters.Add("?ImagesCount", MySqlDbType.Int32).Value = this.ImagesCount;



                cmd1.ExecuteNonQuery();
                // All stored lines for the invoice are deleted, so removed lines do not survive.
                // CostsDet rows for the invoice are deleted too, and this method does not recreate
                // them.
                InvoicesDet.deleteInvoiceDetList(this.InvoiceId, cmd1, Table1);

                CostsDet.deleteInvoiceDetList(this.InvoiceId, cmd1);

                // Same 1-based renumbering as insert, so DetId values can shift when lines are
                // removed or reordered.
                var f = 1;
                foreach (InvoicesDet dt in InvoiceDetailList)
                {
                    dt.theInvoiceId = this.InvoiceId;
                    dt.DetId = f++;
                    dt.insert(cmd1, Table1);
                }
                return true;
            }
            catch (MySqlException)
            {
            }


            return false;
        }
        /// <summary>
        /// Returns null when no row matches. A logid above 0 adds a logid filter and is passed on
        /// to the line query; 0 means no filter. Table names are concatenated into the SQL.
        /// </summary>
        public static async Task<Invoices> retreiveInvoice(long ID, MySqlCommand cmd1 = null, string TableName = "invoices", string TableName1 = "invoicesdet", long logid = 0)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            Invoices res = null;
            cmd1.CommandText = " SELECT * FROM " + TableName + " WHERE InvoiceId = ?ID " + (logid > 0 ? " AND logid = ?LogId " : "") + " LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            if (logid > 0)
                cmd1.Parameters.Add(new MySqlParameter("?LogId", logid));
            DbDataReader Reader = await cmd1.ExecuteReaderAsync();
            try
            {
                if (await Reader.ReadAsync())
                {
                    res = new Invoices();
                    res.InvoiceId = Reader.GetInt64(Reader.GetOrdinal("InvoiceId"));
                    res.InvoiceDate = Reader.GetDateTime(Reader.GetOrdinal("InvoiceDate"));
                    // The as-string casts give null for NULL columns, while the typed getters
                    // expect non-NULL values.
                    res.InvoiceNote = Reader["InvoiceNote"] as string;
                    res.invoiceType = Reader["invoiceType"] as string;
                    res.theAccountId = Reader["theAccountId"] as string;
                    res.GetDate = Reader.GetDateTime(Reader.GetOrdinal("GetDate"));
                    res.ManualId = Reader["ManualId"] as string;
                    res.MaintenanceId = Reader.GetInt32(Reader.GetOrdinal("MaintenanceId"));
                    res.ResourceId = Reader.GetInt32(Reader.GetOrdinal("ResourceId"));
                    res.totValue = Reader.GetDouble(Reader.GetOrdinal("totValue"));
                    res.TaxId = Reader.GetInt32(Reader.GetOrdinal("TaxId"));
                    res.DiscountValue = Reader["DiscountValue"] as string;
                    res.DiscountId = Reader.GetInt32(Reader.GetOrdinal("DiscountId"));
                    res.theProjectId = Reader.GetInt64(Reader.GetOrdinal("theProjectId"));
                    res.ImagesCount = Reader.GetInt32(Reader.GetOrdinal("ImagesCount"));
                    // The reader is closed before the lines are loaded because the detail query
                    // runs on the same command and connection, and a MySQL connection allows only
                    // one open reader.
                    Reader.Close();
                    res.InvoiceDetailList = res.retreiveInvoiceDetList(cmd1, TableName1, logid);
                }

            }
            finally
            {
                // Covers the no-row path and exceptions, where the reader would otherwise stay
                // open on the connection.
                if (Reader != null && !Reader.IsClosed)
                {
                    Reader.Close();

                }
            }
            return res;
        }
        /// <summary>
        /// Passes this object's InvoiceId to InvoicesDet.retreiveInvoiceDetList, so retreiveInvoice
        /// calls it only after InvoiceId has been set from the row.
        /// </summary>
        private List<InvoicesDet> retreiveInvoiceDetList(MySqlCommand cmd1, string Table = "InvoicesDet", long logid = 0)
        {

            return InvoicesDet.retreiveInvoiceDetList(InvoiceId, cmd1, Table, logid);
        }

        // Given InvoiceId of supposed return invoice
        // Returns item ids of that invoice not found in closed invoices of the given type for the same account
        public static async Task<List<string>> IsItemNotExistInInvoiceSameAcc(long ReturnInvoiceId, string InvType, MySqlCommand cmd)
        {
            // Only theitemid is compared; quantities play no part, so any matching line on a
            // qualifying invoice counts as found. The account is taken from the return invoice
            // itself. For example, if the return invoice has items A and B and only A appears on a
            // closed invoice of InvType for that account, the result is B. An item on two return
            // lines appears twice.
            cmd.CommandText = @"
                SELECT rs.theitemid, rs.quantity AS ReturnQuantity
                FROM invoicesdet AS rs
                WHERE rs.theinvoiceid = @ReturnInvoiceId
                  AND rs.theitemid NOT IN (
                        SELECT idet.theitemid
                        FROM invoices AS i
                        JOIN invoicesdet AS idet ON idet.theinvoiceid = i.invoiceid
                        JOIN invoiceclosed AS icls ON icls.theinvoiceid = i.invoiceid
                        WHERE i.invoicetype = @InvType
                          AND icls.IsClosed = TRUE
                          AND i.theaccountid = (
                              SELECT theaccountid FROM invoices WHERE invoiceid = @ReturnInvoiceId
                          )
                    );
                ";
            DbDataReader Reader = null;
            var items = new List<string>();
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@ReturnInvoiceId", ReturnInvoiceId);
            cmd.Parameters.AddWithValue("@InvType", InvType);
            try
            {
                Reader = await cmd.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    // Column 0 is theitemid, read as a string.
                    items.Add(Reader.GetString(0));
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The reader is closed on every path, and any exception reaches the caller
                // unchanged.
                if (Reader != null)
                    Reader.Close();
            }
            return items;
        }


    }
}
