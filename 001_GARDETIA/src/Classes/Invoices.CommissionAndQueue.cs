/*
 * Database routines for invoices, all run through MySqlCommand objects. They read what remains of
 * purchase lines, rewrite the detail and money rows of commission buy and sell invoices, work out
 * what is still available on the purchase line a costs row points to, list invoices with their
 * payments, closed flag or print status, copy invoices, and find returned items missing from
 * closed invoices of the same account. Most routines overwrite the CommandText and parameters of
 * the shared MySQLClass.cmd1 before running it, so each call replaces whatever the previous call
 * left there.
 */
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System.Data;
using System.Dynamic;
using System.Linq.Expressions;
using System.Transactions;
using SharpCompress.Compressors.Xz;
using System.Security.Cryptography;
using System.Linq;
using System;
using System.Data.Common;
using Mysqlx;
using static GARDETIA.Classes.Invoices;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Windows.Forms;
using System.Security.Policy;
namespace GARDETIA.Classes
{
    public partial class Invoices
    {
        /// <summary>
        /// Returns the purchase-line values for one account and item as seven strings, in select
        /// order: quantity, quantity minus used, col2, col3, purchase date, invoice id and detail
        /// id.
        /// </summary>
        public static string[] GetCommVal(string AccId, string ItemId)
        {

            // Only Buy invoices of the account are read, and detail rows with status 'G' are left
            // out. updateCommission_Sell sets 'G' once used equals quantity, so fully used lines
            // drop out here.
            MySQLClass.cmd1.CommandText = "SELECT Inv_AND_Det.quantity AS 'الكمية' ,(Inv_AND_Det.quantity - Inv_AND_Det.used ) AS 'باقي كمية',Inv_AND_Det.col2 AS 'الفارغ', Inv_AND_Det.col3 AS 'البلدية', " + Environment.NewLine +
            " DATE_FORMAT(Inv_AND_Det.invoicedate,'%Y-%m-%d') AS 'تاريخ الشراء',Inv_AND_Det.invoiceid,Inv_AND_Det.detid " + Environment.NewLine +
            " FROM (SELECT * FROM invoices AS inv LEFT JOIN invoicesdet AS invDet ON inv.invoiceid = invdet.theinvoiceid " + Environment.NewLine +
            " WHERE  inv.invoicetype = 'Buy' AND invDet.status != 'G' AND inv.theaccountid = @AccId) AS Inv_AND_Det " + Environment.NewLine +
            " LEFT JOIN items AS itm ON Inv_AND_Det.theitemid = itm.itemid WHERE Inv_AND_Det.theitemid = @ItemId ORDER BY Inv_AND_Det.invoicedate, Inv_AND_Det.invoiceid, Inv_AND_Det.detid;" + Environment.NewLine;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);

            // One slot for each of the seven selected columns. If no row matches, every slot stays
            // null.
            string[] arrFill = new string[7];

            // create data reader and open it
            MySqlDataReader dr = null;
            // A failure while executing or reading is swallowed. The caller then gets whatever
            // slots were filled before it, possibly all null.
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();

                // this loop will read current record, which is table row
                while (dr.Read())
                {
                    // Each row overwrites all seven slots, so after the loop they hold the last
                    // row in date, invoice id and detail id order, which is the newest matching
                    // purchase line.
                    arrFill[0] = dr.GetValue<string>(0);
                    arrFill[1] = dr.GetValue<string>(1);
                    arrFill[2] = dr.GetValue<string>(2);
                    arrFill[3] = dr.GetValue<string>(3);
                    arrFill[4] = dr.GetValue<string>(4);
                    arrFill[5] = dr.GetValue<string>(5);
                    arrFill[6] = dr.GetValue<string>(6);
                }
            }
            catch
            {

            }
            finally
            {
                // close data reader
                if (dr != null)
                {
                    dr.Close();
                }
            }

            return arrFill;
        }

        /// <summary>
        /// Detail rows are inserted first, then the money rows, then the invoice header is
        /// rewritten. Finally the amounts are zeroed on every money line of this invoice except
        /// those of type 'C'. The method returns true whenever it finishes, and exceptions from the
        /// inserts pass to the caller.
        /// </summary>
        public bool updateCommission_Buy(MySqlCommand cmd1, String Mid, double totalCost, List<MoneyDet> costslist, double disc = 0, double tax = 0, string disid = "0", string taxid = "0", int currid = 1, double currval = 1, int userid = 0)
        {


            int DetId = 1;

            foreach (InvoicesDet i in this.InvoiceDetailList)
            {

                i.theInvoiceId = this.InvoiceId;
                // Detail ids are renumbered from 1 in list order, whatever ids the lines carried
                // before.
                i.DetId = DetId++;

                i.insert(cmd1, "invoicesdet");


            }

            var money = new Money();
            // The leading "0" lets an empty Mid parse as 0. For example, "15" becomes "015", which
            // parses as 15.
            money.MoneyId = long.Parse("0" + Mid);
            money.CurrVal = currval;
            money.CurrId = currid;
            Money.putMoneyData(money, this, cmd1, totalCost, tax, disc, disid, taxid);


            // The cost lines continue the numbering after the lines putMoneyData left in the list.
            // With 3 lines already there, the cost lines get ids 4, 5 and so on.
            int DetId3 = money.MoneyDetailList.Count + 1;
            foreach (MoneyDet i in costslist)
            {
                i.DetId = DetId3++;
                i.MoneyId = money.MoneyId;
                money.MoneyDetailList.Add(i);
            }


            foreach (MoneyDet i in money.MoneyDetailList)
            {
                // Every line, including the appended cost lines, is stamped with the id parsed
                // from Mid right before it is inserted.
                i.MoneyId = long.Parse("0" + Mid);
                i.insert(MySQLClass.cmd1, "moneydet");


            }

            // The header keeps its id, but its total and discount are reset and manualid is set to
            // a fixed marker. Account, note and date are taken from this object.
            MySQLClass.cmd1.CommandText = "UPDATE invoices SET totvalue = '0',discountid ='',discountvalue = '0' ,manualid = '$_$' ,theaccountid = @AccId,invoicenote = @InvoiceNote,invoicedate = @InvoiceDate WHERE invoiceid = @InvoiceId";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", this.theAccountId + "");
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceNote", this.InvoiceNote + "");
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceDate", this.InvoiceDate.ToString(HelperVars.DateTimeFormat));
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceId", this.InvoiceId.ToString());
            MySQLClass.cmd1.ExecuteNonQuery();
            MySQLClass.cmd1.Parameters.Clear();


            // Finds the money id that the money lines for this invoice are filed under. It is used
            // only to scope the reset below.
            string moneyid = Functions.GetVal2("moneyid", "moneydet", "theinvoiceid = '" + this.InvoiceId.ToString() + "'");


            // Only lines of type 'C' keep their moneypos and moneyneg values. The amounts on all
            // other lines of that money id are set to zero.
            Functions.setvalmultiple(MySQLClass.cmd1, " moneypos = 0, moneyneg =0 ", "moneydet", "moneyid = '" + moneyid + "' and moneydettype != 'C'");

            return true;

        }

        /// <summary>
        /// The money total is not passed in. It is computed from the costs tied to this invoice
        /// through putConnectionOnCommision, using the two CommissionDet entries.
        /// </summary>
        public bool updateCommission_Sell(MySqlCommand cmd1, String Mid, double disc = 0, double tax = 0, string disid = "0", string taxid = "0", int currid = 1, double currval = 1, int userid = 0)
        {



            int k = 1;

            foreach (InvoicesDet i in this.InvoiceDetailList)
            {
                i.theInvoiceId = this.InvoiceId;
                // Detail lines are numbered from 1 and inserted before the costs are read, so
                // costsdetsFromInvoice sees the freshly written rows.
                i.DetId = k++;
                i.insert(cmd1, "invoicesdet");

            }




            List<CostsDet> costsList_Of_Invoice = CostsDet.costsdetsFromInvoice(this, cmd1);

            double total = 0;

            // total starts at zero, so the amount passed to putMoneyData is exactly what
            // putConnectionOnCommision returns.
            total += putConnectionOnCommision(costsList_Of_Invoice, CommissionDet[0], CommissionDet[1], 1, cmd1, false);

            // The costs rows are inserted after the list has passed through
            // putConnectionOnCommision.
            insertCostsDets(costsList_Of_Invoice, cmd1);

            var money = new Money()
            {
                MoneyId = long.Parse("0" + Mid),
                CurrVal = currval,
                CurrId = currid
            };

            Money.putMoneyData(money, this, cmd1, total, tax, disc, disid, taxid);



            foreach (MoneyDet i in money.MoneyDetailList)
            {
                i.MoneyId = long.Parse("0" + Mid);
                i.insert(MySQLClass.cmd1, "moneydet");

            }


            // Marks every fully used line as 'G', across all Buy invoices and not only those
            // touched here. GetCommVal then skips those lines.
            Functions.setval(MySQLClass.cmd1, "status", "G", "invoicesdet", " used = quantity AND theinvoiceid in (select distinct invoiceid from invoices where invoicetype ='Buy') ");
            return true;

        }

        /// <summary>
        /// Follows the first costsdet row of invID to the purchase line it refers to and returns
        /// that line's Col1 minus used. Negative results are clamped to zero. For example, Col1 100
        /// with used 30 gives 70, while used 120 gives -20, which becomes 0.
        /// </summary>
        public static double availableWt(string invID, double used)
        {
            MySQLClass.cmd1.CommandText = "select (Col1 - @used) as results from invoicesdet where  theinvoiceid = (select relatedinvoiceid from costsdet where theinvoiceid = @invID limit 1 )  and detid = (select relateddetid from costsdet where theinvoiceid = @invID limit 1)";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@used", used);
            MySQLClass.cmd1.Parameters.AddWithValue("@invID", invID);

            // The reader is opened outside the try, so errors while executing reach the caller.
            // Only read errors become 0.
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            double result = 0;
            try
            {
                // The result is read as a 32-bit integer. If no row matches, the result stays 0.
                if (reader.Read())
                    result = reader.GetInt32(0);
            }
            catch
            {
                result = 0;
            }
            finally
            {
                reader.Close();
            }


            if (result < 0)
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Uses the same lookup as availableWt but returns Quantity minus used with no clamping, so
        /// the value can be negative.
        /// </summary>
        public static double availableQnt(string invID)
        {

            MySQLClass.cmd1.CommandText = " SELECT (Quantity - used) as results from invoicesdet where   theinvoiceid = (select relatedinvoiceid from costsdet where theinvoiceid = @invID limit 1 )  and detid = (select relateddetid from costsdet where theinvoiceid = @invID limit 1)";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@invID", invID);

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            double result = 0;
            try
            {
                // A missing row or a read error both give 0.
                if (reader.Read())
                    result = reader.GetInt32(0);
            }
            catch
            {
                result = 0;
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Payment is the sum of moneyneg over the lines whose money type is MoneyIn, and remaining
        /// is totvalue minus that sum. For example, totvalue 500 with MoneyIn lines of 200 and 100
        /// gives a payment of 300 and a remaining 200.
        /// </summary>
        public static DataTable AllInvoiceMoney(String date1, String date2)
        {
            // DATE() compares only the date part, and both ends of the range are inclusive. An
            // invoice with no money lines still appears, with a payment of 0, because the IF sends
            // NULL types to 0.
            MySQLClass.cmd1.CommandText = $@"
                    Select i.invoiceid AS 'الرقم',m.moneystring AS 'البيان',i.totvalue AS 'القيمة',SUM(IF(m.moneytype LIKE 'MoneyIn' , mdet.moneyneg,0)) AS 'الدفعة',i.totvalue - SUM(IF(m.moneytype LIKE 'MoneyIn' , mdet.moneyneg,0)) AS 'المتبقي',DATE_FORMAT(DATE(i.invoicedate),'%Y-%m-%d') AS 'تاريخ الفاتورة'
                    FROM invoices AS i LEFT JOIN moneydet AS mdet ON i.invoiceid = mdet.theinvoiceid 
                    LEFT JOIN money AS m ON m.moneyid = mdet.moneyid
                    WHERE DATE(i.invoicedate) BETWEEN DATE(@date1) AND DATE(@date2)
                    GROUP BY i.invoiceid 
                    ORDER BY i.invoiceid DESC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);

            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// The header is copied through invoiceFrominvoiceNoDet. Each detail line of from is then
        /// copied in order and appended to the new invoice's list.
        /// </summary>
        public static Invoices CopyInvoice(Invoices from, bool CopyDet = false)
        {
            Invoices i = invoiceFrominvoiceNoDet(from, true);

            foreach (InvoicesDet item in from.InvoiceDetailList)
            {
                i.InvoiceDetailList.Add(InvoicesDet.invoiceDetFromInvoicedet(item, true));
            }
            return i;
        }

        public static DataTable AllInvoiceMoneytoClose(String date1, String date2)
        {
            // The moneytype filter on the joined money row keeps only invoices with at least one
            // money line whose type starts with 'Invoice'. IFNULL reports invoices with no closed
            // row as not closed.
            MySQLClass.cmd1.CommandText = $@"
                    Select i.invoiceid AS 'الرقم',m.moneystring AS 'البيان',i.totvalue AS 'القيمة',DATE_FORMAT(DATE(i.invoicedate),'%Y-%m-%d') AS 'تاريخ الفاتورة'
                    ,IFNULL(c.isclosed,FALSE) AS 'مغلق'
                    FROM invoices AS i LEFT JOIN moneydet AS mdet ON i.invoiceid = mdet.theinvoiceid 
                    LEFT JOIN money AS m ON m.moneyid = mdet.moneyid
                    LEFT JOIN closed AS c ON c.mytype = 'Invoice' AND c.myid = i.invoiceid
                    WHERE DATE(i.invoicedate) BETWEEN DATE(@date1) AND DATE(@date2) 
                    AND m.moneytype LIKE 'Invoice%'
                    GROUP BY i.invoiceid 
                    ORDER BY i.invoiceid DESC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("@date2", date2);

            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            da.Fill(dt);

            // Clone copies only the schema. A DataColumn's type cannot be changed once the table
            // holds rows, so the closed column is retyped to bool first and the rows are imported
            // afterwards.
            DataTable dtdet = dt.Clone();
            dtdet.Columns["مغلق"].DataType = typeof(bool);

            foreach (DataRow item in dt.Rows)
            {
                dtdet.ImportRow(item);
            }
            return dtdet;
        }

        public enum Type
        {
            accDiscountsInclusive,
            accDiscountsExclusive,
            ItemCostInclusive,
            ItemCostExclusive
        }


        /// <summary>
        /// Returns the item ids on the return invoice that appear on no closed invoice of InvType
        /// for the same account. An error is passed on to the caller.
        /// </summary>
        public static async Task<List<string>> IsItemNotExistInInvoiceSameAcc(long ReturnInvoiceId, string InvType, MySqlCommand cmd)
        {
            // The account is taken from the return invoice itself. An invoice counts only if its
            // invoiceclosed row has IsClosed true and its type equals InvType.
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

            List<string> items = new List<string>();
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@ReturnInvoiceId", ReturnInvoiceId);
            cmd.Parameters.AddWithValue("@InvType", InvType);

            try
            {
                Reader = await cmd.ExecuteReaderAsync();
                while (await Reader.ReadAsync())
                {
                    // Only the item id column is collected, one entry for each matching return
                    // line. The same item can therefore appear more than once.
                    items.Add(Reader.GetString(0));
                }
            }
            catch
            {
                // The error is rethrown, and finally still closes the reader.
                throw;
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return items;
        }

        /// <summary>
        /// Lists the invoices whose print status is not Printed, each with its money description,
        /// invoice date, print status and posting status. Any error gives null instead of a table.
        /// </summary>
        internal static async Task<DataTable> PrintingQueue()
        {
            try
            {
                // The enum value is placed in the SQL as its name. DISTINCT collapses the repeats
                // that come from an invoice having several money lines.
                MySQLClass.cmd1.CommandText = $@"SELECT DISTINCT instat.invoiceid AS '#',m.moneystring AS 'البيان',instat.invoicedate AS 'تاريخ الفاتورة',instat.printstatus AS 'حالة الطباعة',instat.invstatus AS 'حالة الترحيل'
                        FROM moneydet AS mdet JOIN(
                        SELECT i.invoiceid, iss.PrintStatus,iss.InvStatus, i.`invoicedate`
                        FROM Invoices AS i JOIN InvoiceStatus AS iss ON iss.invoiceid = i.`invoiceid`
                        WHERE PrintStatus != '{Enums.PrintingStatus.Printed}') AS instat
                        ON mdet.theinvoiceid = instat.invoiceid
                        JOIN money AS m ON m.moneyid = mdet.moneyid";
                MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);

                DataTable dt = new DataTable();

                da.Fill(dt);

                return dt;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
