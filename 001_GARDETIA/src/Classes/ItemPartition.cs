/*
 * Stores production partition rows in the MySQL itempartition table, each tying a buy invoice, a
 * sell invoice and a cost money entry together by id. Nearly all the database work goes through
 * the shared static command MySQLClass.cmd1; only Update takes its command as a parameter. Loading
 * is two-phase: a reader fills the scalar columns through FillItemPartitionValues, and once that
 * reader is closed the linked Invoices and Money objects are fetched by their ids. The write
 * methods report database errors as a false result instead of throwing, and the table must be
 * created from CreatePartitionMYSQLQuery's text before any of them run.
 */
using System;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System.Data;

namespace GARDETIA.Classes
{
    // A production partition record linking a buy invoice, a sell invoice
    // and a cost money entry.
    public class ItemPartition
    {
        /// <summary>
        /// Zero until Insert stores the auto-increment id read back from the database; Update and
        /// Delete use it to find their row.
        /// </summary>
        public long PartitionId { get; set; }
        public string PartitionString { get; set; }

        public long InvoiceBuyId { get; set; }
        /// <summary>
        /// Public field rather than property; Insert takes InvoiceBuyId from it, and the load
        /// methods replace it with the invoice fetched by that id.
        /// </summary>
        public Invoices InvoiceBuy;

        public long InvoiceSellId { get; set; }
        public Invoices InvoiceSell;

        public long CostMoneyId { get; set; }
        public Money CostMoney;

        public DateTime PartitionDate { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// 'Y' marks a row as active; both GetAllPartition overloads return only rows holding 'Y',
        /// while Delete removes the row outright.
        /// </summary>
        public char IsActive { get; set; }
        public ItemPartition()
        {
            PartitionId = 0;
            // Starts active so a freshly inserted partition shows up in the lists straight away.
            IsActive = 'Y';
            PartitionDate = DateTime.Now;
            // The linked objects start non-null, so Insert always finds an object to take its id
            // from unless a caller sets the field to null.
            InvoiceBuy = new Invoices();
            InvoiceSell = new Invoices();
            CostMoney = new Money();

        }
        /// <summary>
        /// create itempartition table.
        /// </summary>
        public static string CreatePartitionMYSQLQuery()
        {
            // Column order here must match the ordinal reads in FillItemPartitionValues, because
            // the loaders use SELECT *.
            return "CREATE TABLE IF NOT EXISTS itempartition(PartitionId BIGINT AUTO_INCREMENT,PartitionString VARCHAR(300),InvoiceBuyId BIGINT,InvoiceSellId BIGINT,CostMoneyId BIGINT,PartitionDate DATETIME,Note TEXT,IsActive CHAR(1),PRIMARY KEY(PartitionId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        }

        public bool Insert()
        {
            try
            {

                // Each id is copied from its linked object when that object is present, so the
                // object wins over any id set directly; a null object leaves the existing id
                // unchanged.
                if (InvoiceBuy != null)
                {
                    InvoiceBuyId = InvoiceBuy.InvoiceId;
                }
                if (InvoiceSell != null)
                {
                    InvoiceSellId = InvoiceSell.InvoiceId;
                }
                if (CostMoney != null)
                {
                    CostMoneyId = CostMoney.MoneyId;
                }

                // insert a row into the itempartition table
                MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                // The leading null lets AUTO_INCREMENT assign PartitionId, and the SELECT that
                // follows in the same command text returns that new id to ExecuteScalar.
                MySQLClass.cmd1.CommandText += "INSERT INTO itempartition VALUES (null,@PartitionString," + InvoiceBuyId.ToString() + "," + InvoiceSellId.ToString() + "," + CostMoneyId.ToString() + ",'" + PartitionDate.ToString(HelperVars.DateOnlyFormat) + "',@Note,'" + IsActive.ToString() + "' );";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Clearing first drops parameters left on the shared command by any earlier call,
                // so the @PartitionString and @Note names are not added twice.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@PartitionString", PartitionString ?? string.Empty);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note ?? string.Empty);
                PartitionId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.Parameters.Clear();
                // The transaction opened at the start of the command text is closed by this
                // separate command on the same shared command object.
                MySQLClass.cmd1.CommandText = "COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);

                // On a MySqlException the method returns false; PartitionId then keeps whatever
                // value it held before the call.
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// update itempartition.
        /// </summary>
        /// <param name="cmd1"></param>
        public bool Update(MySqlCommand cmd1)
        {
            try
            {
                // update a row in the itempartition table
                cmd1.CommandText = "UPDATE itempartition SET PartitionString = @PartitionString," +
                                "PartitionDate = '" + PartitionDate.ToString(HelperVars.DateOnlyFormat) + "'," +
                                "Note = @Note," +
                                "InvoiceBuyId= '" + InvoiceBuyId.ToString() + "', " +
                                "InvoiceSellId= '" + InvoiceSellId.ToString() + "', " +
                                "CostMoneyId= '" + CostMoneyId.ToString() + "', " +
                                "IsActive= '" + IsActive .ToString()+ "'" +
                                "WHERE PartitionId = " + PartitionId.ToString() + ";";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@PartitionString", PartitionString ?? string.Empty);
                cmd1.Parameters.AddWithValue("@Note", Note ?? string.Empty);
                cmd1.ExecuteNonQuery();
                cmd1.Parameters.Clear();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText, null);

                // Reloads the linked objects from the ids just written, so the in-memory
                // references agree with the stored row.
                InvoiceBuy = Invoices.retreiveInvoice(InvoiceBuyId, MySQLClass.cmd1, "invoices", "invoicesdet", 0L);
                InvoiceSell = Invoices.retreiveInvoice(InvoiceSellId, MySQLClass.cmd1, "invoices", "invoicesdet", 0L);
                CostMoney = Money.retreiveMoney(CostMoneyId, cmd1, "money", "moneydet", 0L);

                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        /// <summary>
        /// delete itempartition.
        /// </summary>
        public bool Delete()
        {
            try
            {
                // delete a row in the itempartition table
                MySQLClass.cmd1.CommandText = "DELETE FROM itempartition WHERE PartitionId = '" + PartitionId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);

                return true;
            }
            catch (MySqlException)
            {
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, null);
            }
            return false;
        }

        public static ItemPartition GetItemPartitionByPartitionId (long partitionIdId)
        {
            // Stays null when no row matches or reading fails, and the caller receives that null.
            ItemPartition itemTransfer = null;
            // get a row based on partitionId
            MySQLClass.cmd1.CommandText = "SELECT * FROM  itempartition WHERE PartitionId = " + partitionIdId.ToString() + " LIMIT 1;";
            var Reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                // read from the database
                if (Reader.Read())
                {
                    itemTransfer = FillItemPartitionValues(Reader);

                }
            }
            catch (Exception) { }
            finally
            {
                // The reader is closed before the linked lookups because those lookups reuse the
                // same shared command.
                Reader.Close();

                // retreive invoices and cost money
                if (itemTransfer != null)
                {
                    itemTransfer.InvoiceBuy = Invoices.retreiveInvoice(itemTransfer.InvoiceBuyId, MySQLClass.cmd1, "invoices", "invoicesdet", 0L);
                    itemTransfer.InvoiceSell = Invoices.retreiveInvoice(itemTransfer.InvoiceSellId, MySQLClass.cmd1, "invoices", "invoicesdet", 0L);
                    itemTransfer.CostMoney = Money.retreiveMoney(itemTransfer.CostMoneyId, MySQLClass.cmd1, "money", "moneydet", 0L);
                }
            }
            return itemTransfer;
        }
        /// <summary>
        /// Every row read is fully loaded: each yields one invoice lookup for the buy side, one for
        /// the sell side and one money lookup, so N rows cost 3N further queries after the reader
        /// closes.
        /// </summary>
        public static List<ItemPartition> GetAllPartition()
        {
            List<ItemPartition> ItemPartitionList = new List<ItemPartition>();
            // get all active rows from the itempartition table
            MySQLClass.cmd1.CommandText = "SELECT * FROM itempartition Where IsActive = 'Y';";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                // A read error stops the loop silently, and the rows gathered up to that point are
                // still returned.
                while (Reader.Read())
                {
                    ItemPartition ItemPartitiontmp = null;
                    ItemPartitiontmp = FillItemPartitionValues(Reader);
                    ItemPartitionList.Add(ItemPartitiontmp);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Reader.Close();
            }
            // retreive invoices and cost money
            foreach (ItemPartition ItemPartitiontmp in ItemPartitionList)
            {
                if (ItemPartitiontmp != null)
                {
                    ItemPartitiontmp.InvoiceBuy = Invoices.retreiveInvoice(ItemPartitiontmp.InvoiceBuyId, MySQLClass.cmd1, "invoices", "invoicesdet", 0L);
                    ItemPartitiontmp.InvoiceSell = Invoices.retreiveInvoice(ItemPartitiontmp.InvoiceSellId, MySQLClass.cmd1, "invoices", "invoicesdet", 0L);
                    ItemPartitiontmp.CostMoney = Money.retreiveMoney(ItemPartitiontmp.CostMoneyId, MySQLClass.cmd1, "money", "moneydet", 0L);
                }
            }
            return ItemPartitionList;
        }

        private static ItemPartition FillItemPartitionValues(MySqlDataReader Reader)
        {
            // Starting from the constructor means any column read before an error would leave the
            // remaining defaults, though here every column is read in turn.
            ItemPartition tmp = new ItemPartition();
            // The ordinal advances after each read, 0 for PartitionId through 7 for IsActive,
            // matching the eight columns of the CREATE TABLE statement.
            int i = 0;
            tmp.PartitionId = Reader.GetInt64(i++);
            tmp.PartitionString = Reader.GetValue<string>(i++);
            tmp.InvoiceBuyId = Reader.GetInt64(i++);
            tmp.InvoiceSellId = Reader.GetInt64(i++);
            tmp.CostMoneyId = Reader.GetInt64(i++);
            tmp.PartitionDate = Reader.GetDateTime(i++);
            tmp.Note = Reader.GetValue<string>(i++);
            tmp.IsActive = Reader.GetChar(i++);

            return tmp;
        }

        /// <summary>
        /// Both bounds are inclusive and are compared as formatted date strings; the result carries
        /// three display columns with localized header aliases and dates formatted day-month-year.
        /// </summary>
        public static DataTable GetAllPartition(DateTime startDate, DateTime endDate)
        {
            DataSet ds = null;
            MySQLClass.cmd1.CommandText = "SELECT PartitionId AS 'رقم الانتاج', PartitionString AS 'البيان', Date_FORMAT(PartitionDate, '%d-%m-%Y') AS 'التاريخ' FROM itempartition Where IsActive = 'Y' AND PartitionDate >= '" + startDate.ToString(HelperVars.DateOnlyFormat) + "' AND PartitionDate <= '" + endDate.ToString(HelperVars.DateOnlyFormat) + "';";
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            try
            {
                ds = new DataSet();
                // Fill places the single SELECT result in the first table of the DataSet, which is
                // the table returned below.
                da.Fill(ds);
            }
            catch (Exception)
            {
            }
            finally
            {
                da.Dispose();
            }
            return ds.Tables[0];
        }
    }
}
