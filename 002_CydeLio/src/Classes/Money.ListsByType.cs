/*
 * Reads voucher rows from the money table into Money objects, builds report tables with DataTable
 * results, and turns an invoice into the detail lines of its voucher. Most queries run on the
 * shared MySQLClass.Localcmd, which each method clears of parameters before and after use, so
 * calls must not overlap while one of its readers is open. The row loaders map columns by position
 * in the SELECT * order, close the reader, and only then fill each voucher's detail and check
 * lists on the same command. putMoneyData rebuilds a voucher's whole detail list, and
 * putCostDetsData only appends to it, so the cost lines must be added after the main lines are
 * built.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using CydeLio.Classes.Database;
using CydeLio.Global;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Loads active vouchers whose type starts with MoneyType (a prefix such as "Invoice_"
        /// matches "Invoice_B" and "Invoice_S") and whose date falls on the same calendar day as
        /// MoneyDate, optionally limited to one project; passing cmd1 lets the caller run every
        /// query here on its own command instead of the shared one.
        /// </summary>
        public static List<Money> GetMoneyByTypeAndMDate(string MoneyType, string MoneyDate,
                                                    MySqlCommand cmd1 = null, string prj = "")
        {

            var res = new List<Money>();

            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            cmd1.Parameters.Clear();
            // The project filter is put into the SQL only when prj is not blank, so an empty prj
            // returns vouchers of every project.
            cmd1.CommandText =
                "SELECT * FROM money WHERE MoneyType LIKE CONCAT(@moneyType, '%') and Date(MoneyDate) = date(@moneyDate) "
                + (string.IsNullOrWhiteSpace(prj) ? " " : " AND MoneyPrjId = @prj ")
                + " AND isActive='Y';";
            cmd1.Parameters.AddWithValue("@moneyType", MoneyType);
            cmd1.Parameters.AddWithValue("@moneyDate", MoneyDate);
            cmd1.Parameters.AddWithValue("@prj", prj);

            var Reader = cmd1.ExecuteReader();
            while (Reader.Read())
            {
                // Columns are read by position, so this mapping depends on the money table's
                // column order (id, type, string, date, insert date, currency id, currency value,
                // user, type counter, two notes, hand, project, file).
                var s = new Money();
                var i = 0;
                s.MoneyId = Reader.GetInt64(i++);
                s.MoneyType = Reader.GetValue<string>(i++);
                s.MoneyString = Reader.GetValue<string>(i++);
                s.MoneyDate = Reader.GetDateTime(i++);
                s.MoneyInsertDate = Reader.GetDateTime(i++);
                s.CurrId = Reader.GetInt32(i++);
                s.CurrVal = Reader.GetDouble(i++);
                s.MoneyUserId = Reader.GetInt32(i++);
                s.TypeCNTR = Reader.GetInt32(i++);
                s.MoneyNotes1 = Reader.GetValue<string>(i++);
                s.MoneyNotes2 = Reader.GetValue<string>(i++);
                s.MoneyHand = Reader.GetValue<string>(i++);
                s.MoneyPrjId = Reader.GetInt64(i++);
                s.FileId = Reader.GetInt64(i++);
                // The WHERE clause only admits isActive='Y', so the flag is set directly instead
                // of being read.
                s.isActive = 'Y';
                res.Add(s);
            }

            // The reader must be closed before the detail loaders below run more queries on the
            // same command and connection.
            Reader.Close();
            cmd1.Parameters.Clear();
            for (var x = 0; x < res.Count; x++)
            {
                res[x].MoneyDetailList = res[x].retreiveMoneyDetList(cmd1);
                res[x].CheckDetailList = res[x].RetreiveCheckList(cmd1);
            }

            return res;
        }

        /// <summary>
        /// Lists one row per MoneyIn or MoneyOut voucher of a user in a date range, with a running
        /// row number, the account name, an Arabic receipt or payment label and the summed MoneyNeg
        /// of its non-zero detail lines.
        /// </summary>
        public static DataTable UserMoney(string UserId,string from, string to)
        {
            MySQLClass.Localcmd.Parameters.Clear();
            // The cross-joined derived table resets the session variable @row_number to 0 in the
            // same statement, so C1 counts 1, 2, 3… for each run instead of continuing from a
            // previous query.
            MySQLClass.Localcmd.CommandText = " SELECT  (@row_number:=@row_number + 1) AS 'C1',acc.`AccountString` AS 'C2',IF(m.`moneytype` = 'MoneyIn','قبض','صرف') AS 'C3',SUM(mdet.`MoneyNeg`) AS 'C4'  " + Environment.NewLine +
                                              " FROM money AS m JOIN moneydet AS mdet ON mdet.MoneyId = m.MoneyId  " + Environment.NewLine +
                                              " JOIN accounts AS acc  ON acc.accountid = mdet.`theAccountId` " + Environment.NewLine +
                                              "  " + Environment.NewLine +
                                              " ,(SELECT @row_number:= 0) AS temp  " + Environment.NewLine +
                                              " WHERE DATE(m.`MoneyDate`) BETWEEN DATE(@from) AND DATE(@to)   " + Environment.NewLine +
                                              " AND (m.`MoneyType` = 'MoneyIn' || m.`MoneyType` = 'MoneyOut') AND mdet.moneyneg != 0 " + Environment.NewLine +
                                              " AND m.moneyuserid = @userId " + Environment.NewLine +
                                              " GROUP BY m.moneyid " +Environment.NewLine+
                                              " ORDER BY m.moneyid;";
            MySQLClass.Localcmd.Parameters.AddWithValue("@from", from);
            MySQLClass.Localcmd.Parameters.AddWithValue("@to", to);
            MySQLClass.Localcmd.Parameters.AddWithValue("@userId", UserId);
            var dataAdapter1 = new MySqlDataAdapter(MySQLClass.Localcmd);
            var dt = new DataTable();
            dataAdapter1.Fill(dt);
            MySQLClass.Localcmd.Parameters.Clear();
            return dt;
        }

        /// <summary>
        /// Same report as UserMoney but sums MoneyPos and groups by account, so each account
        /// appears once with its total over all of the user's receipt and payment vouchers in the
        /// range.
        /// </summary>
        public static DataTable UserMoney1(string UserId, string from, string to)
        {
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.CommandText = " SELECT  (@row_number:=@row_number + 1) AS 'C1',acc.`AccountString` AS 'C2',IF(m.`moneytype` = 'MoneyIn','قبض','صرف') AS 'C3',SUM(mdet.`Moneypos`) AS 'C4'   " + Environment.NewLine +
                                              " FROM money AS m JOIN moneydet AS mdet ON mdet.MoneyId = m.MoneyId   " + Environment.NewLine +
                                              " JOIN accounts AS acc  ON acc.accountid = mdet.`theAccountId`  " + Environment.NewLine +
                                              " ,(SELECT @row_number:= 0) AS temp   " + Environment.NewLine +
                                              " WHERE DATE(m.`MoneyDate`) BETWEEN DATE(@from) AND DATE(@to)     " + Environment.NewLine +
                                              " AND (m.`MoneyType` = 'MoneyIn' || m.`MoneyType` = 'MoneyOut')  " + Environment.NewLine +
                                              " AND m.moneyuserid = @userId AND mdet.moneypos != 0 " + Environment.NewLine +
                                              " GROUP BY acc.`accountid` " + Environment.NewLine +
                                              " ORDER BY m.moneyid;";
            MySQLClass.Localcmd.Parameters.AddWithValue("@from", from);
            MySQLClass.Localcmd.Parameters.AddWithValue("@to", to);
            MySQLClass.Localcmd.Parameters.AddWithValue("@userId", UserId);
            var dataAdapter1 = new MySqlDataAdapter(MySQLClass.Localcmd);
            var dt = new DataTable();
            dataAdapter1.Fill(dt);
            MySQLClass.Localcmd.Parameters.Clear();
            return dt;
        }


        /// <summary>
        /// Collects the ids of vouchers used as the cost voucher of a Production row; the values
        /// are all 0, so the dictionary serves as a lookup set of those ids.
        /// </summary>
        public static async Task<Dictionary<long,long>> DicProdIds()
        {
            var Dic=new Dictionary<long,long>();
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT money.moneyid,Production.CostMoneyId FROM money join Production on CostMoneyId = moneyid;";
            var Reader = await MySQLClass.Localcmd.ExecuteReaderAsync();
            while (await Reader.ReadAsync())
            {
               Dic.Add(Reader.GetInt64(0), 0);
            }

            Reader.Close();
            return Dic;
        }



        /// <summary>
        /// Loads active vouchers dated on or after StartFrom that have at least one detail line
        /// with invoice id 0, that is, at least one line not tied to an invoice.
        /// </summary>
        public static List<Money> AllMoney(string StartFrom)
        {
            var res = new List<Money>();

            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.CommandText =
                "SELECT * FROM money WHERE Date(MoneyDate) >= date(@startFrom) " +
				"AND isActive='Y' AND moneyid IN (SELECT moneyid FROM moneydet WHERE theinvoiceid = 0);";
            MySQLClass.Localcmd.Parameters.AddWithValue("@startFrom", StartFrom);

            var Reader = MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                var s = new Money();
                var i = 0;
                s.MoneyId = Reader.GetInt64(i++);
                s.MoneyType = Reader.GetValue<string>(i++);
                s.MoneyString = Reader.GetValue<string>(i++);
                s.MoneyDate = Reader.GetDateTime(i++);
                s.MoneyInsertDate = Reader.GetDateTime(i++);
                s.CurrId = Reader.GetInt32(i++);
                s.CurrVal = Reader.GetDouble(i++);
                s.MoneyUserId = Reader.GetInt32(i++);
                s.TypeCNTR = Reader.GetInt32(i++);
                s.MoneyNotes1 = Reader.GetValue<string>(i++);
                s.MoneyNotes2 = Reader.GetValue<string>(i++);
                s.MoneyHand = Reader.GetValue<string>(i++);
                s.MoneyPrjId = Reader.GetInt64(i++);
                s.FileId = Reader.GetInt64(i++);
                s.isActive = 'Y';
                res.Add(s);
            }

            Reader.Close();
            MySQLClass.Localcmd.Parameters.Clear();
            for (var x = 0; x < res.Count; x++)
            {
                res[x].MoneyDetailList = res[x].retreiveMoneyDetList(MySQLClass.Localcmd);
                res[x].CheckDetailList = res[x].RetreiveCheckList(MySQLClass.Localcmd);
            }

            return res;
        }

        /// <summary>
        /// Loads every active row from the named voucher table with details from Table1 and checks
        /// from "checksdet", so the same loader can run over other tables with the money and
        /// moneydet layout; the table names are placed into the SQL text because identifiers cannot
        /// be bound as parameters.
        /// </summary>
        public static async Task<List<Money>> AllMoney( string Table = "money",string Table1 = "moneydet")
        {
            var res = new List<Money>();

            MySQLClass.Localcmd.CommandText = "SELECT * FROM " + Table + " WHERE isActive='Y';";

            var Reader = await MySQLClass.Localcmd.ExecuteReaderAsync();
            while (await Reader.ReadAsync())
            {
                var s = new Money();
                var i = 0;
                s.MoneyId = Reader.GetInt64(i++);
                s.MoneyType = Reader.GetValue<string>(i++);
                s.MoneyString = Reader.GetValue<string>(i++);
                s.MoneyDate = Reader.GetDateTime(i++);
                s.MoneyInsertDate = Reader.GetDateTime(i++);
                s.CurrId = Reader.GetInt32(i++);
                s.CurrVal = Reader.GetDouble(i++);
                s.MoneyUserId = Reader.GetInt32(i++);
                s.TypeCNTR = Reader.GetInt32(i++);
                s.MoneyNotes1 = Reader.GetValue<string>(i++);
                s.MoneyNotes2 = Reader.GetValue<string>(i++);
                s.MoneyHand = Reader.GetValue<string>(i++);
                s.MoneyPrjId = Reader.GetInt64(i++);
                s.FileId = Reader.GetInt64(i++);
                // Unlike the other loaders, this one reads the 15th column into isActive instead
                // of assuming 'Y'.
                s.isActive = Reader.GetChar(i++);
                res.Add(s);
            }

            Reader.Close();
            for (var x = 0; x < res.Count; x++)
            {
                res[x].MoneyDetailList = res[x].retreiveMoneyDetList(MySQLClass.Localcmd, Table1);
                res[x].CheckDetailList = res[x].RetreiveCheckList(MySQLClass.Localcmd,"checksdet");
            }

            return res;
        }

        /// <summary>
        /// Loads vouchers of type "Invoice_" plus S (S = "B" gives "Invoice_B") that have a detail
        /// line linked to an invoice, and appends each voucher's invoice id to listinv as a quoted,
        /// comma-terminated item.
        /// </summary>
        public static List<Money> GetMoneyInvoice(string S,ref string listinv)
        {
            var res = new List<Money>();
            MySQLClass.Localcmd.Parameters.Clear();
            // DISTINCT is needed because the join yields one row per detail line, and without it a
            // voucher with three lines would be loaded three times.
            MySQLClass.Localcmd.CommandText = 
                "SELECT DISTINCT m.* FROM money AS m JOIN moneydet AS mdet " +
                "ON m.moneyid = mdet.moneyid WHERE theinvoiceid != '0' AND moneytype = CONCAT('Invoice_', @s);";
            MySQLClass.Localcmd.Parameters.AddWithValue("@s", S);

            var Reader = MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                var s = new Money();
                var i = 0;
                s.MoneyId = Reader.GetInt64(i++);
                s.MoneyType = Reader.GetValue<string>(i++);
                s.MoneyString = Reader.GetValue<string>(i++);
                s.MoneyDate = Reader.GetDateTime(i++);
                s.MoneyInsertDate = Reader.GetDateTime(i++);
                s.CurrId = Reader.GetInt32(i++);
                s.CurrVal = Reader.GetDouble(i++);
                s.MoneyUserId = Reader.GetInt32(i++);
                s.TypeCNTR = Reader.GetInt32(i++);
                s.MoneyNotes1 = Reader.GetValue<string>(i++);
                s.MoneyNotes2 = Reader.GetValue<string>(i++);
                s.MoneyHand = Reader.GetValue<string>(i++);
                s.MoneyPrjId = Reader.GetInt64(i++);
                s.FileId = Reader.GetInt64(i++);
                s.isActive = 'Y';
                res.Add(s);
            }

            Reader.Close();
            MySQLClass.Localcmd.Parameters.Clear();
            for (var x = 0; x < res.Count; x++)
            {
                res[x].MoneyDetailList = res[x].retreiveMoneyDetList(MySQLClass.Localcmd);
                res[x].CheckDetailList = res[x].RetreiveCheckList(MySQLClass.Localcmd);
                // Uses the first detail line's invoice id; with ids 12 then 15, listinv grows by
                // "'12','15'," and keeps the trailing comma.
                listinv = listinv + "'" + res[x].MoneyDetailList[0].invoiceId + "',";
            }

            return res;
        }

        /// <summary>
        /// Returns the next sequence number for a voucher type: one more than the highest typecntr
        /// stored for that exact type, so a maximum of 41 gives 42 and a type with no rows gives 1.
        /// </summary>
        public static int getTypeCount(string type, MySqlCommand cmd1)
        {
            var res = 0;
            cmd1.Parameters.Clear();
            cmd1.CommandText = "SELECT 1 + IFNULL(MAX(typecntr),0) FROM money WHERE MoneyType = @type;";
            cmd1.Parameters.AddWithValue("@type", type);
            var Reader = cmd1.ExecuteReader();
            // An aggregate with IFNULL always returns one non-null row, so the 0 default remains
            // only if no row is read.
            if (Reader.Read() && !Reader.IsDBNull(0))
            {
                res = Reader.GetInt32(0);
            }

            Reader.Close();
            cmd1.Parameters.Clear();

            return res;
        }

        /// <summary>
        /// Counts detail lines, not distinct vouchers, that use the account, so a voucher with two
        /// lines on the same account adds 2; a non-zero result shows that the account is in use.
        /// </summary>
        public static int getCountByAccountId(string AccountId)
        {
            var res = 0;
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.CommandText =
            " SELECT COUNT(MoneyId) FROM moneydet WHERE theAccountId= @accountId; ";
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountId", AccountId);
            var Reader = MySQLClass.Localcmd.ExecuteReader();
            if (Reader.Read() && !Reader.IsDBNull(0))
            {
                res = Reader.GetInt32(0);
            }
            Reader.Close();
            MySQLClass.Localcmd.Parameters.Clear();
            return res;
        }

        /// <summary>
        /// Returns the last space-separated word of the MoneyString of a voucher linked to the
        /// invoice ("Sale invoice 1057" gives "1057"), or an empty string when no voucher refers to
        /// it; LIMIT 1 keeps only one match when there are several.
        /// </summary>
        public static string InvoiceIdTouch(string InvoiceId)
        {
            var res = "";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.CommandText =
            " SELECT SUBSTRING_INDEX(money.MoneyString,' ',-1) AS 'InvoiceId' FROM money JOIN moneydet ON money.MoneyId = moneydet.MoneyId WHERE moneydet.theInvoiceId = @invoiceId LIMIT 1; ";
            MySQLClass.Localcmd.Parameters.AddWithValue("@invoiceId", InvoiceId);
            var Reader = MySQLClass.Localcmd.ExecuteReader();
            if (Reader.Read())
            {
                res = Reader.GetValue<string>(0);
            }

            Reader.Close();
            MySQLClass.Localcmd.Parameters.Clear();
            return res;
        }

        /// <summary>
        /// Summarises one account's movements in a date range by kind: sales, returns, purchases,
        /// receipts and payments, each with the absolute net amount (C2) and, for invoice kinds,
        /// the total item quantity (C3).
        /// </summary>
        public static DataTable BuySellRBRSInOut(string AccId, string FromDate, string ToDate)
        {
            MySQLClass.Localcmd.Parameters.Clear();
            // The GROUP BY merges MoneyChckB into the MoneyOut group and positive ImptMoney lines
            // into the MoneyIn group; C2 is |ΣMoneyPos − ΣMoneyNeg| rounded to one decimal, so
            // sums of 500 and 1200 give 700.
            MySQLClass.Localcmd.CommandText
             = " SELECT IF(MoneyType = 'MoneyChckB' ,'الصرف',IF(MoneyType = 'ImptMoney' AND moneypos > 0,'القبض',MoneyType)) AS 'C1',ROUND(ABS(SUM(MoneyPos) - SUM(MoneyNeg)),1) AS 'C2',IFNULL(ROUND(subquery.C3,1),'') AS 'C3' " + Environment.NewLine +
            $" FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
            $" LEFT JOIN (SELECT IF(invoicetype = 'Buy','Invoice_B',IF(invoicetype = 'ReturnBuy','Invoice_RB',IF(invoicetype = 'Sell','Invoice_S','Invoice_RS'))) AS C1,ROUND(ABS(SUM(Quantity)),1) AS C3 " + Environment.NewLine +
            $" FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
            $" WHERE invoicetype IN('Buy', 'Sell', 'ReturnSell', 'ReturnBuy') " + Environment.NewLine +
            $" AND i.theaccountid = @accId AND DATE(i.invoicedate) BETWEEN DATE(@fromDate) AND DATE(@toDate) " + Environment.NewLine +
            $" GROUP BY invoicetype) AS subquery ON MoneyType = subquery.C1 " + Environment.NewLine +
            $" WHERE MoneyType IN('Invoice_S','Invoice_RS','Invoice_B','Invoice_RB','MoneyIn','MoneyOut','MoneyChckB','ImptMoney') " + Environment.NewLine +
            $" AND mdet.theaccountid = @accId AND DATE(m.moneydate) BETWEEN DATE(@fromDate) AND DATE(@toDate) " + Environment.NewLine +
            $" GROUP BY IF(MoneyType = 'MoneyChckB' ,'MoneyOut',IF(MoneyType = 'ImptMoney' AND moneypos > 0,'MoneyIn',MoneyType)) " + Environment.NewLine +
            $" ORDER BY FIELD(MoneyType, 'Invoice_S','Invoice_RS','Invoice_B','Invoice_RB','MoneyIn','MoneyOut','MoneyChckB','ImptMoney') ; " + Environment.NewLine;
            MySQLClass.Localcmd.Parameters.AddWithValue("@accId", AccId);
            MySQLClass.Localcmd.Parameters.AddWithValue("@fromDate", FromDate);
            MySQLClass.Localcmd.Parameters.AddWithValue("@toDate", ToDate);
            var dt = new DataTable();
            var dataAdapter1 = new MySqlDataAdapter(MySQLClass.Localcmd);
            dataAdapter1.Fill(dt);
            MySQLClass.Localcmd.Parameters.Clear();
            // Replaces the type codes that the SQL left unlabeled with Arabic display labels; any
            // code not listed here, such as ImptMoney with no positive amount, stays as it is.
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i][0].ToString() == "Invoice_B")
                {
                    dt.Rows[i][0] = "المشتريات";
                }
                else if (dt.Rows[i][0].ToString() == "Invoice_S")
                {
                    dt.Rows[i][0] = "المبيعات";
                }
                else if (dt.Rows[i][0].ToString() == "Invoice_RB")
                {
                    dt.Rows[i][0] = "مردود المشتريات";
                }
                else if (dt.Rows[i][0].ToString() == "Invoice_RS")
                {
                    dt.Rows[i][0] = "مردود المبيعات";
                }
                else if (dt.Rows[i][0].ToString() == "MoneyIn")
                {
                    dt.Rows[i][0] = "القبض";
                }
                else if (dt.Rows[i][0].ToString() == "MoneyOut")
                {
                    dt.Rows[i][0] = "الصرف";
                }
            }

            return dt;
        }


        /// <summary>
        /// Rebuilds money's detail lines for an invoice: an account line for the invoice total, a
        /// balancing cash or revenue line, optional tax, discount and FIFO cost lines, and a pair
        /// of down-payment lines; header fields are taken from the invoice and the current user.
        /// </summary>
        public static void putMoneyData(Money money, Invoices invoice, MySqlCommand cmd1, double totalCost = 0,
                                        double taxValue = 0, double discountValue = 0, string discountAcc = "",
                                        string taxAcc = "",bool Paid=false,bool KeepDof3a = false,double dofaa=0)
        {
            var Fstoreacc = "";
            // The store account comes from the first invoice line's store, trying FStoresAccount
            // first and falling back to StoresAccount when it is blank; with no invoice lines it
            // stays empty.
            if (invoice.InvoiceDetailList.Count != 0)
            {
                Fstoreacc = Stores.FStoresAccount(invoice.InvoiceDetailList[0].StoreId + "", cmd1);
                if (string.IsNullOrWhiteSpace(Fstoreacc))
                {
                    Fstoreacc = Stores.StoresAccount(invoice.InvoiceDetailList[0].StoreId + "", cmd1);
                }
            }

            money.MoneyUserId = UserParameter.CurrentUser.UserId;
            money.MoneyPrjId = invoice.theProjectId;
            money.MoneyDate = invoice.InvoiceDate;
            money.MoneyInsertDate = DateTime.Now;
            money.MoneyNotes1 = invoice.InvoiceNote;

            // The existing down-payment lines are found before the list is cleared, because the
            // clear removes them and they can only be reused through these references.
            var det = money.MoneyDetailList.FirstOrDefault(d=>d.MoneyDetType.Equals("dofaaAcc"));
            var det1 = money.MoneyDetailList.FirstOrDefault(d=>d.MoneyDetType.Equals("dofaaBox"));

            money.MoneyDetailList.Clear();
            var moneyDetCash = new MoneyDet();
            var moneyDetAdd = new MoneyDet();
            var moneyDetDiscount = new MoneyDet();
            var moneyDetDis = new MoneyDet();
            MoneyDet moneyDetTax=null;
            MoneyDet moneyDetDisIn = null;
            // The old down-payment pair is reused only when KeepDof3a is set and both lines exist;
            // otherwise new empty lines replace them so no old amount carries over.
            if (!KeepDof3a || det == null || det1 == null)   
            {
                det = new MoneyDet();
                det1 = new MoneyDet();
            }
            det.invoiceId = det1.invoiceId = moneyDetCash.invoiceId = moneyDetDis.invoiceId = moneyDetAdd.invoiceId = moneyDetDiscount.invoiceId = invoice.InvoiceId;
            moneyDetCash.MoneyPos = invoice.totValue;
            moneyDetAdd.MoneyNeg = invoice.totValue;
            det.theAccountId = invoice.theAccountId;
            det1.theAccountId = UserParameter.CurrentUser.DefMoneyBox;
            det.MoneyDetType = "dofaaAcc";
            det1.MoneyDetType = "dofaaBox";
            
            // The discount line's account falls back to the user's default discount account when
            // discountAcc is "" or "0".
            if (discountValue != 0)
            {
                moneyDetDisIn = new MoneyDet();
                moneyDetDisIn.MoneyDetType = "6";
                moneyDetDisIn.theAccountId = (discountAcc == "" || discountAcc == "0") ? UserParameter.CurrentUser.DefDiscountInBox : discountAcc;
                moneyDetDisIn.invoiceId = invoice.InvoiceId;
                money.MoneyDetailList.Add(moneyDetDisIn);
            }

            if (taxValue != 0)
            {
                moneyDetTax = new MoneyDet();
                moneyDetTax.MoneyDetType = "5";
                moneyDetTax.theAccountId = taxAcc;
                moneyDetTax.invoiceId = invoice.InvoiceId;
                money.MoneyDetailList.Add(moneyDetTax);
            }

            if (invoice.invoiceType == "Buy" ||
                invoice.invoiceType == "ReturnSell")
            {
                money.MoneyType = "Invoice_B";
                if (invoice.invoiceType == "ReturnSell")
                    money.MoneyType = "Invoice_RS";

                // A non-zero dofaa takes precedence over Paid; dofaa 300 puts 300 positive on the
                // invoice account and 300 negative on the user's default money box.
                if (dofaa != 0)
                {
                    det.MoneyPos = dofaa;
                    det1.MoneyNeg = dofaa;
                }
                else if (Paid)
                {
                    det.MoneyPos = invoice.totValue;
                    det1.MoneyNeg = invoice.totValue;
                }
                moneyDetAdd.theAccountId = invoice.theAccountId;
                moneyDetAdd.MoneyDetType = "1";
                money.MoneyDetailList.Add(moneyDetAdd);

                // The type 2 line is added only in STN or FIFO mode; under STN its account comes
                // from the invoice's expense account, then the store account, then the user's
                // default buy account.
                if (GlobalVars.STN)
                {
                    if (!invoice.theOutcomesAccID.Equals("0"))
                        moneyDetCash.theAccountId = invoice.theOutcomesAccID;
                    else if (!string.IsNullOrWhiteSpace(Fstoreacc)
                        && Fstoreacc != "0")
                        moneyDetCash.theAccountId = Fstoreacc;
                    else
                        moneyDetCash.theAccountId = UserParameter.CurrentUser.DefBuyBox;

                    moneyDetCash.MoneyDetType = "2";
                    moneyDetCash.MoneyPos += Math.Round((discountValue - taxValue),2, MidpointRounding.AwayFromZero);
                    money.MoneyDetailList.Add(moneyDetCash);
                }
                else if (GlobalVars.FIFO)
                {
                    moneyDetCash.theAccountId = Fstoreacc;
                    moneyDetCash.MoneyDetType = "2";
                    moneyDetCash.MoneyPos += Math.Round((discountValue - taxValue),2, MidpointRounding.AwayFromZero);
                    money.MoneyDetailList.Add(moneyDetCash);
                }
                if (moneyDetTax != null)
                    moneyDetTax.MoneyPos = taxValue;
                if (moneyDetDisIn != null)
                    moneyDetDisIn.MoneyNeg = discountValue;
                // The down-payment pair is added only when it carries an amount, which may come
                // from dofaa, from Paid, or from reused lines kept by KeepDof3a.
                if (det.MoneyPos != 0)
                {
                    money.MoneyDetailList.Add(det);
                    money.MoneyDetailList.Add(det1);
                }
            }
            else
            {
                // Any invoice type other than Buy, ReturnSell, Sell or Machine is filed as
                // Invoice_RB.
                if (invoice.invoiceType == "Sell")
                    money.MoneyType = "Invoice_S";
                else if (invoice.invoiceType == "Machine")
                    money.MoneyType = "Invoice_M";
                else
                    money.MoneyType = "Invoice_RB";

                if (dofaa != 0)
                {
                    det.MoneyNeg = dofaa;
                    det1.MoneyPos = dofaa;
                }
                else if (Paid)
                {
                    det.MoneyNeg = invoice.totValue;
                    det1.MoneyPos = invoice.totValue;
                }
                // Here the invoice total goes on the positive side of the invoice account, with
                // the tax line negative and the discount line positive, the reverse of the buy
                // branch.
                moneyDetCash.theAccountId = invoice.theAccountId;
                moneyDetCash.MoneyDetType = "1";
                money.MoneyDetailList.Add(moneyDetCash);
                if (moneyDetTax != null)
                    moneyDetTax.MoneyNeg = taxValue;
                if (moneyDetDisIn != null)
                    moneyDetDisIn.MoneyPos = discountValue;
                // In FIFO mode the stock cost leaves the store account (type 2, negative) and
                // enters the type 4 line (positive) for the same totalCost, so the pair balances
                // by itself.
                if (GlobalVars.FIFO)
                {
                    moneyDetAdd.theAccountId = Fstoreacc;
                    moneyDetAdd.MoneyDetType = "2";
                    moneyDetAdd.MoneyNeg = totalCost;
                    money.MoneyDetailList.Add(moneyDetAdd);
                }

                // The revenue account is the invoice's income account, else the user's default
                // sell account, else the store account when that default is "0".
                if (!invoice.theIncomesAccID.Equals("0"))
                    moneyDetDis.theAccountId = invoice.theIncomesAccID;
                else
                    if (UserParameter.CurrentUser.DefSellBox.Equals("0"))
                    moneyDetDis.theAccountId = Fstoreacc;
                else
                        moneyDetDis.theAccountId = UserParameter.CurrentUser.DefSellBox;

                moneyDetDis.MoneyNeg = invoice.totValue;
                moneyDetDis.MoneyDetType = "3";
                // Revenue is total + discount − tax, not rounded; with 1000, 50 and 150 it is 900
                // negative, which against the 1000 plus 50 positive and the 150 tax negative
                // balances at 1050.
                moneyDetDis.MoneyNeg += discountValue - taxValue;

                money.MoneyDetailList.Add(moneyDetDis);

                if (!invoice.theOutcomesAccID.Equals("0"))
                    moneyDetDiscount.theAccountId = invoice.theOutcomesAccID;
                else
                    if (UserParameter.CurrentUser.DefBuyBox.Equals("0"))
                    moneyDetDiscount.theAccountId = Fstoreacc;
                else
                        moneyDetDiscount.theAccountId = UserParameter.CurrentUser.DefBuyBox;

                if (GlobalVars.FIFO)
                {
                    moneyDetDiscount.MoneyPos = totalCost;
                    moneyDetDiscount.MoneyDetType = "4";
                    money.MoneyDetailList.Add(moneyDetDiscount);
                }

                if (det.MoneyNeg != 0)
                {
                    money.MoneyDetailList.Add(det);
                    money.MoneyDetailList.Add(det1);
                }
            }
        }


        /// <summary>
        /// Appends extra cost lines to money's detail list, stamps each with the invoice id, and
        /// adds one type "C" line to CostsAccid whose positive amount is the sum of their negative
        /// amounts (40 and 60 give 100); a null or empty list leaves money unchanged.
        /// </summary>
        public static void putCostDetsData(Money money, Invoices invoice, List<MoneyDet> listmdets, string CostsAccid)
        {
            if (listmdets == null || listmdets.Count == 0)
                return;
            if (invoice.InvoiceDetailList.Count != 0)
            {
                var Fstoreacc = Stores.FStoresAccount(invoice.InvoiceDetailList[0].StoreId + "", null);
                if (string.IsNullOrWhiteSpace(Fstoreacc))
                    Fstoreacc = Stores.StoresAccount(invoice.InvoiceDetailList[0].StoreId + "", null);
            }

            var totalcosts = 0.0;
            for (var i = 0; i < listmdets.Count; i++)
            {
                listmdets[i].invoiceId = invoice.InvoiceId;
                totalcosts = totalcosts + listmdets[i].MoneyNeg;
                money.MoneyDetailList.Add(listmdets[i]);
            }

            var moneyDetCost = new MoneyDet();
            moneyDetCost.theAccountId = CostsAccid;
            moneyDetCost.MoneyDetType = "C";
            moneyDetCost.MoneyPos = totalcosts;
            moneyDetCost.invoiceId = invoice.InvoiceId;
            money.MoneyDetailList.Add(moneyDetCost);
        }

    }
}
