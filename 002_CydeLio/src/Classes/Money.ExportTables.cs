/*
 * Builds raw MySQL statements for reports, exports and tax bookkeeping, runs them, and returns the
 * result as a DataTable, a delimited string or a success flag. Every method except the first
 * reuses the static command MySQLClass.Localcmd, so each call overwrites its CommandText, and
 * calls must not overlap. Readers opened on that command are closed before the next statement
 * runs. Each caller-supplied string is passed through EscapeSqlValue and spliced between single
 * quotes; the one integer argument is inserted with ToString. The first method does not use the
 * shared command: it runs on the MySqlCommand its caller passes in.
 */
using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Null becomes an empty string before escaping, so a missing value turns into the literal
        /// '' inside the surrounding quotes and never throws. MySqlHelper.EscapeString escapes
        /// quote and backslash characters, so the result can sit between single quotes without
        /// ending the literal.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return MySqlHelper.EscapeString(value ?? "");
        }

        /// <summary>
        /// Fills a money record for an internal stock movement and then restamps its type, hand and
        /// description. The branch is chosen first by OperationType and then by
        /// invoice.invoiceType. Only "Buy" and "Sell" invoices are restamped; any other invoice
        /// type, or an OperationType outside the three handled values, keeps whatever putMoneyData
        /// set.
        /// </summary>
        public static void putMoneyData_TransferAndProduction(Money money, Invoices invoice, MySqlCommand cmd1, string OperationType, double totalCost = 0.0, double taxValue = 0.0, double discountValue = 0.0, string discountId = "", string taxId = "", string PrdId = "")
        {
            // This call runs first, so the assignments below overwrite the type, hand and
            // description that putMoneyData set. All other fields it filled are kept. The three
            // trailing arguments are fixed for every operation type.
            Money.putMoneyData(money, invoice, cmd1, totalCost, taxValue, discountValue, discountId, taxId, false,false,0);
            // For transfers and partitions, a Buy invoice becomes "Invoice_BT" and a Sell invoice
            // becomes "Invoice_ST". The label number comes from getTypeCount on that new type, run
            // through the caller's cmd1.
            if (OperationType == "TransferItem")
            {
                switch (invoice.invoiceType)
                {
                    case "Buy":
                        money.MoneyType = "Invoice_BT";
                        money.MoneyHand = "***";
                        // The description is only set when MoneyId is zero or negative, so a
                        // record that already has an id keeps its existing text when it is saved
                        // again. Only type and hand change in that case.
                        if (money.MoneyId <= 0L)
                        {
                            money.MoneyString = "نقل داخلي رقم " + Money.getTypeCount(money.MoneyType, cmd1).ToString();
                            break;
                        }
                        break;
                    case "Sell":
                        money.MoneyType = "Invoice_ST";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0L)
                        {
                            money.MoneyString = "نقل داخلي رقم " + Money.getTypeCount(money.MoneyType, cmd1).ToString();
                            break;
                        }
                        break;
                }
            }
            else if (OperationType == "Production")
            {
                switch (invoice.invoiceType)
                {
                    // Production labels take their number from PrdId instead of a counter, so the
                    // default empty PrdId gives a label that ends with no number.
                    case "Buy":
                        money.MoneyType = "Invoice_BT";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0L)
                        {
                            money.MoneyString = "عملية انتاج  - ادخال رقم " + PrdId;
                            break;
                        }
                        break;
                    case "Sell":
                        money.MoneyType = "Invoice_ST";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0L)
                        {
                            money.MoneyString = "عملية انتاج  - اخراج رقم " + PrdId;
                            break;
                        }
                        break;
                }
            }else if (OperationType == "ItemPartition")//تجزئة
            {
                // Item partition follows the same mapping and numbering as TransferItem; only the
                // Arabic label text differs.
                switch (invoice.invoiceType)
                {
                    case "Buy":
                        money.MoneyType = "Invoice_BT";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0L)
                        {
                            money.MoneyString = "عملية تجزئة - ادخال رقم " + Money.getTypeCount(money.MoneyType, cmd1).ToString();
                            break;
                        }
                        break;
                    case "Sell":
                        money.MoneyType = "Invoice_ST";
                        money.MoneyHand = "***";
                        if (money.MoneyId <= 0L)
                        {
                            money.MoneyString = "عملية تجزئة - اخراج رقم " + Money.getTypeCount(money.MoneyType, cmd1).ToString();
                            break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a combined CSV dump to Path with MySQL's INTO OUTFILE. The file is created by the
        /// database server on its own file system, not by this process. Returns false only when a
        /// MySqlException is raised; any other exception reaches the caller.
        /// </summary>
        public static bool Exporting(string Path = "" , string from = "" , string to = "")
        {
            try
            {
                // The first row defines fifteen columns, and UNION ALL requires every branch to
                // have the same count, so each table's rows are padded with 'EMP' literals to
                // reach fifteen. A row of 'SEP' values separates the sections, in this order:
                // invoices, invoice details, cost details, money, money details, check details.
                // Invoice-linked rows are filtered by InvoiceDate and money-linked rows by
                // MoneyDate, each within from..to inclusive. Check details are deduplicated and
                // ordered by CheckId inside their own parenthesized branch.
                MySQLClass.Localcmd.CommandText = " SELECT * FROM (SELECT 'SEP1','SEP2','SEP3','SEP4','SEP5','SEP6','SEP7','SEP8','SEP9','SEP10','SEP11','SEP12','SEP13','SEP14','SEP15'" +
                                                  " UNION ALL SELECT I1.*,'EMP' FROM invoices AS I1 WHERE DATE(I1.InvoiceDate) BETWEEN DATE('"+ EscapeSqlValue(from) + "') " +
                                                  " AND DATE('"+ EscapeSqlValue(to) + "') " +
                                                  " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP' " +
                                                  " UNION ALL SELECT Idet2.*,'EMP' FROM invoicesdet AS Idet2 JOIN invoices AS I2 ON idet2.theinvoiceid = i2.Invoiceid  WHERE DATE(I2.InvoiceDate) BETWEEN DATE('" + EscapeSqlValue(from) + "') " +
                                                  " AND DATE('" + EscapeSqlValue(to) + "') " +
                                                  " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP' " +
                                                  " UNION ALL SELECT Cdet5.*,'EMP','EMP','EMP','EMP','EMP','EMP','EMP'" +
                                                  "  FROM costsdet AS Cdet5 JOIN invoices AS I5 ON Cdet5.theinvoiceid = i5.Invoiceid WHERE DATE(I5.InvoiceDate) BETWEEN DATE('" + EscapeSqlValue(from) + "') " +
                                                  " AND DATE('" + EscapeSqlValue(to) + "') " +
                                                  " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP' " +
                                                  " UNION ALL SELECT M3.* FROM money AS M3 WHERE DATE(M3.MoneyDate) BETWEEN DATE('" + EscapeSqlValue(from) + "') " +
                                                  " AND DATE('" + EscapeSqlValue(to) + "') " +
                                                  " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP' " +
                                                  " UNION ALL SELECT Mdet4.*,'EMP','EMP','EMP','EMP','EMP','EMP'" +
                                                  " FROM moneydet AS Mdet4 JOIN money AS m4 ON mdet4.moneyid = m4.moneyid WHERE DATE(M4.MoneyDate) BETWEEN DATE('" + EscapeSqlValue(from) + "') " +
                                                  " AND DATE('" + EscapeSqlValue(to) + "') " +
                                                  " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP' " +
                                                  " UNION ALL (SELECT DISTINCT Chkdet6.*,'EMP','EMP' FROM checksdet AS Chkdet6 JOIN Moneydet AS Mdet6 ON Mdet6.checks = Chkdet6.moneyId " +
                                                  " JOIN money AS m6 ON mdet6.moneyid = m6.moneyid WHERE DATE(M6.MoneyDate) BETWEEN DATE('" + EscapeSqlValue(from) + "') " +
                                                  " AND DATE('" + EscapeSqlValue(to) + "') ORDER BY Chkdet6.CheckId) " +
                                                  " UNION ALL SELECT 'SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP','SEP' " +
                                                  " ) AS RES " +
                                                  "INTO OUTFILE '"+ EscapeSqlValue(Path) +"' FIELDS TERMINATED BY ',' LINES TERMINATED BY '\n'; "; 
                // If INTO OUTFILE fails, for example because the target file already exists, MySQL
                // raises an error. That error is caught below and the method returns false.
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException m )
            {

            }
            // Reached only through the catch, because the success path has already returned true.
            return false;
        }

        /// <summary>
        /// Returns date C1 and formatted total C2 of moneyneg on the account's detail lines for
        /// 'MoneyIn' records within from..to. When groupby is true there is one row per day. When
        /// it is false there is one row per money record, still ordered by date.
        /// </summary>
        public static DataTable AccMoneyKhedmehDofa3Report(string AccId,string from , string to , bool groupby)
        {
            // Both branches of the ternary produce the same SUM text, so only the GROUP BY clause
            // differs between the two modes. FORMAT(...,1) returns text with one decimal and
            // thousands separators, so a sum of 1234.56 comes back as '1,234.6' and cannot be
            // summed again as a number.
            MySQLClass.Localcmd.CommandText = " SELECT DATE_FORMAT(m.moneydate,'%Y-%m-%d') AS 'C1',FORMAT(" + (groupby? " SUM(mdet.moneyneg) " : " SUM(mdet.moneyneg) ") +",1) AS 'C2' " + Environment.NewLine +
                                              " FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                                              " WHERE mdet.theaccountid = '" + EscapeSqlValue(AccId) + "' AND DATE(m.moneydate) BETWEEN DATE('" + EscapeSqlValue(from) + "') AND DATE('" + EscapeSqlValue(to) + "') " + Environment.NewLine +
                                              " AND moneytype  = 'MoneyIn'  "+ (groupby ? " GROUP BY Date(m.moneydate) " : " GROUP BY mdet.moneyid ") + " ORDER BY m.moneydate ASC; ";
            MySqlDataAdapter MyDA = new MySqlDataAdapter(MySQLClass.Localcmd);
            DataTable Accdt = new DataTable();
            MyDA.Fill(Accdt);
            return Accdt;
        }

        /// <summary>
        /// Lists tax records in from..to, newest first, with customer, company, value and computed
        /// tax. compid and Accid are optional: a null, empty or whitespace value drops that filter.
        /// </summary>
        public static DataTable MoneyTaxTable(string from, string to , string compid,string Accid)
        {
            // Each row combines three detail lines of the same money record. detid 1 gives the
            // customer account and the value, detid 5 gives the company account and the 'nekoy'
            // amount, and detid 2 supplies the moneyneg used for tax. The mdet1 and mdet2 joins
            // are only tied to the record through the final join on m. Tax is moneydettype *
            // moneyneg / 100, so a rate of 16 on 200 gives 32. A record missing any of the three
            // lines is left out.
            MySQLClass.Localcmd.CommandText = " SELECT mdet.moneyid AS '#',m.moneystring AS 'البيان',acc.accountstring AS 'الزبون',acc1.accountstring AS 'الشركة', mdet.moneypos AS 'القيمة',mdet.moneydettype * mdet2.moneyneg / 100 AS 'الضريبة',mdet1.moneypos AS 'nekoy',DATE_FORMAT(m.moneydate, '%Y-%m-%d') AS  'التاريخ' " +
                                                " FROM moneydet AS mdet JOIN accounts AS acc ON acc.accountid = mdet.theaccountid " +
                                                " AND mdet.detid = 1 JOIN moneydet AS mdet1 JOIN accounts AS acc1 ON acc1.accountid = mdet1.theaccountid " +
                                                " AND mdet1.detid = 5 JOIN moneydet AS mdet2 ON mdet2.detid = 2 " +
                                                " JOIN money AS m ON m.`moneyid` = mdet.`moneyid` AND m.`moneyid` = mdet1.`moneyid` AND m.`moneyid` = mdet2.`moneyid` " +
                                                " WHERE m.`moneytype` = 'Tax' AND Date(m.moneydate) BETWEEN DATE('" + EscapeSqlValue(from) + "') AND DATE('" + EscapeSqlValue(to) + "') " +
                                                " " + (!string.IsNullOrWhiteSpace(compid) ? " AND mdet1.theaccountid = '" + EscapeSqlValue(compid) + "' " : " " ) + " " +
                                                " " + (!string.IsNullOrWhiteSpace(Accid) ? " AND mdet.theaccountid = '" + EscapeSqlValue(Accid) + "' " : " ") + " " +
                                                " ORDER BY m.moneydate DESC; ";
            MySqlDataAdapter MyDA = new MySqlDataAdapter(MySQLClass.Localcmd);
            DataSet MyDs = new DataSet();
            MyDA.Fill(MyDs);
            // Fill on a DataSet with one SELECT creates a single table, which is returned by
            // index.
            return MyDs.Tables[0];
        }

        /// <summary>
        /// Gives one row per moneytype, with the net total (moneypos - moneyneg) over records in
        /// from..to. A null, empty or whitespace UserId keeps all users; otherwise only that
        /// moneyuserid is counted.
        /// </summary>
        public static DataTable MoneySummaryTable(string from, string to,string UserId)
        {
            // The IF conditions choose which detail lines count per type. Types starting with
            // 'Invoice' use only detid 1, types starting with 'MoneyIn' or 'MoneyOut' use only
            // detid 2, and every other type counts all its lines. A MoneyIn record with lines at
            // detid 1 and 2 therefore contributes only its detid 2 line, which keeps each amount
            // from being counted once per side of the entry.
            MySQLClass.Localcmd.CommandText = " SELECT moneytype AS 'C1',SUM(moneypos - moneyneg) AS 'C2' " +
                                                " FROM money AS m JOIN moneydet AS mdet " +
                                                " WHERE m.`moneyid` = mdet.moneyid " +
                                                " AND Date(m.moneydate) BETWEEN DATE('" + EscapeSqlValue(from) + "') AND DATE('" + EscapeSqlValue(to) + "') " +
                                                " " + (! string.IsNullOrWhiteSpace(UserId) ? " AND moneyuserid = '" + EscapeSqlValue(UserId) + "' " : " ") + " " +
                                                " AND IF(m.moneytype LIKE 'Invoice%' ,detid = 1,TRUE) AND IF(m.moneytype LIKE 'MoneyIn%' ,detid = 2,TRUE) AND IF(m.moneytype LIKE 'MoneyOut%' ,detid = 2,TRUE) " +
                                                " GROUP BY moneytype;";
            MySqlDataAdapter MyDA = new MySqlDataAdapter(MySQLClass.Localcmd);
            DataSet MyDs = new DataSet();
            MyDA.Fill(MyDs);
            return MyDs.Tables[0];
        }
      
        /// <summary>
        /// Builds a per-account summary, then fills column C3 from a second query. Acc "0" means
        /// all accounts; any other value keeps account ids that start with Acc. A null Acc throws
        /// at Acc.Equals. When zero is true, accounts whose balance is exactly zero are dropped
        /// from both queries.
        /// </summary>
        public static DataTable RetreiveDTLessons(string Acc, string From , string To , bool zero)
        {
            // Sums monayhand over each account's detid 1 lines. Because detid is tested in WHERE,
            // accounts with no such line produce no row here, so this result can hold fewer
            // accounts than the main table.
            string Cmd1 = "SELECT accountstring, SUM(m.monayhand) AS 'C3' " +
                     " FROM accounts LEFT JOIN moneydet AS d ON AccountId = d.theAccountId " +
                     " LEFT JOIN money AS m ON M.MoneyId = d.MoneyId " +
                     " WHERE " + (Acc.Equals("0") ? "" : " accounts.AccountID LIKE '" + EscapeSqlValue(Acc) + "%' AND") + " AccountId != '2' AND AccountId !=0 AND AccountType != 2 AND detid = '1' " +
                     " GROUP BY AccountID " + (zero ? " HAVING (SELECT IFNULL(SUM(d2.MoneyPos),0) - IFNULL(SUM(d2.MoneyNeg),0) FROM moneydet AS d2 WHERE d2.theAccountId = accounts.AccountId) !=0 " : "") +
                     " ORDER BY AccountString ASC;";

            // C3 is an empty placeholder filled by the merge below. C4 counts distinct money
            // records with fileid > 0 that touch the account. C5, C6 and C7 are formatted totals
            // of moneypos, moneyneg and their difference; IFNULL makes an account with no lines
            // show 0.0 instead of null.
            MySQLClass.Localcmd.CommandText = "SELECT AccountString AS 'C1',Tel1 AS 'C2',  '' AS 'C3',  " +
                                              " (SELECT COUNT(m1.moneyid) FROM money AS m1 WHERE fileid > 0 AND m1.moneyid IN (SELECT DISTINCT d1.moneyid FROM moneydet AS d1 WHERE d1.theaccountid = d.theaccountid)) AS 'C4',  " +
                                              " FORMAT(IFNULL(SUM(D.MoneyPos),0),1) AS 'C5',FORMAT(IFNULL(SUM(D.MoneyNeg),0),1) AS 'C6',  FORMAT(IFNULL(SUM(D.MoneyPos),0) - IFNULL(SUM(D.MoneyNeg),0),1) AS 'C7'  " +
                                              " FROM accounts LEFT JOIN moneydet AS d ON AccountId = d.theAccountId  LEFT JOIN money AS m ON M.MoneyId = d.MoneyId  WHERE " + (Acc.Equals("0") ? "" : " accounts.AccountID LIKE '" + EscapeSqlValue(Acc) + "%' AND") + " AccountId != '2' AND AccountId !=0 AND AccountType != 2  GROUP BY AccountID " + (zero ? " HAVING IFNULL(SUM(d.MoneyPos),0) - IFNULL(SUM(d.MoneyNeg),0) !=0 " : "") +
                                              " ORDER BY AccountString ASC;";
            // The main query must be filled and its reader released before Cmd1 runs on the same
            // shared command.
            DataTable d = new DataTable();
            MySqlDataAdapter Da = new MySqlDataAdapter(MySQLClass.Localcmd);
            Da.Fill(d);
            MySqlDataReader dr = null;
            try
            {
                // The merge depends on both queries using the same filter and the same
                // AccountString ascending order.
                MySQLClass.Localcmd.CommandText = Cmd1;
                dr = MySQLClass.Localcmd.ExecuteReader();
                int i = 0;
                while (dr.Read())
                {
                    // Walks the table forward until its C1 matches the reader's account string.
                    // Because both sides are sorted the same way, i never has to move back. If a
                    // name is not found, i runs past the last row and the resulting exception ends
                    // the merge through the empty catch, leaving later C3 cells blank.
                    while ((string)d.Rows[i]["C1"] != dr.GetString(0)) { i++; }
                    // The post-increment moves past the row just filled, so the next reader row
                    // starts its search at the following row.
                    d.Rows[i++]["C3"] = dr.GetString(1);
                }
            }
            catch {}
            finally { if (dr != null) { dr.Close(); } }
            // The table is returned even when the merge stopped early, so callers may see some C3
            // values empty.
            return d;
        }
        /// <summary>
        /// Returns the account summary with Arabic column headers, plus two per-type totals for one
        /// account. The first query matches ids that start with Acc. The type totals use an exact
        /// match on Acc.
        /// </summary>
        public static DataTable RetreiveDTLessonsOne(string Acc)
        {
            // The lesson count strips a fixed Arabic prefix from moneydetstring and sums what is
            // left, relying on MySQL's implicit text-to-number conversion. Student1 and Student2
            // start at 0 and are overwritten below when matching detail types exist.
            MySQLClass.Localcmd.CommandText = " SELECT AccountString AS 'اسم الحساب',Tel1 AS 'رقم الهاتف',  SUM(REPLACE(moneydetstring,'درس عدد ','')) AS 'عدد الدروس'," + Environment.NewLine +
                                              " (SELECT COUNT(m1.moneyid) FROM money AS m1 WHERE fileid > 0 AND m1.moneyid IN (SELECT DISTINCT d1.moneyid FROM moneydet AS d1 WHERE d1.theaccountid = d.theaccountid)) AS 'عدد التستات',  " + Environment.NewLine +
                                              " FORMAT(IFNULL(SUM(D.MoneyPos),0),1) AS 'المبلغ',FORMAT(IFNULL(SUM(D.MoneyNeg),0),1) AS 'المدفوع',  FORMAT(IFNULL(SUM(D.MoneyPos),0) - IFNULL(SUM(D.MoneyNeg),0),1) AS 'الرصيد'  " + Environment.NewLine +
                                              " ,0 AS 'Student1',0 AS 'Student2' " + Environment.NewLine +
                                              " FROM accounts LEFT JOIN moneydet AS d ON AccountId = d.theAccountId  "+ Environment.NewLine +
                                              " LEFT JOIN money AS m ON M.MoneyId = d.MoneyId  " + Environment.NewLine +
                                              " WHERE  accounts.AccountID LIKE '"+EscapeSqlValue(Acc)+ "%' AND  "  +
                                              " AccountId != '2' AND AccountId != 0 AND AccountType != 2  GROUP BY AccountID  " +
                                              " ORDER BY AccountString ASC;";
            DataTable d = new DataTable();
            MySqlDataAdapter Da = new MySqlDataAdapter(MySQLClass.Localcmd);
            Da.Fill(d);



            // Sums the positive amounts of the account's detail lines, grouped by moneydettype.
            // Zero-valued lines are excluded.
            string Cmd = " SELECT mdet.`moneydettype`,SUM(mdet.moneypos) AS 'Price' " + Environment.NewLine +
                         " FROM accounts AS acc LEFT JOIN moneydet AS mdet " + Environment.NewLine +
                         " ON mdet.`theaccountid` = acc.`accountid` " + Environment.NewLine +
                         " JOIN money AS m ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                         " WHERE acc.accountid = '"+ EscapeSqlValue(Acc) + "' " + Environment.NewLine +
                         " AND mdet.moneypos != 0 " + Environment.NewLine +
                         " GROUP BY mdet.`moneydettype`; ";

            MySqlDataReader dr = null;
            try
            {
                MySQLClass.Localcmd.CommandText = Cmd;
                dr = MySQLClass.Localcmd.ExecuteReader();
                while (dr.Read())
                {
                    // Only the types Student1 and Student2 are copied; other types returned by the
                    // query are ignored. Both are written into the first row of the table.
                    if (dr.GetString(0) == "Student1")
                    {
                        // If the first query returned no rows, Rows[0] throws, the empty catch
                        // swallows it, and the empty table is returned.
                        d.Rows[0]["Student1"] = dr.GetString(1);
                    }
                    else if (dr.GetString(0) == "Student2")
                    {
                        d.Rows[0]["Student2"] = dr.GetString(1);
                    }
                    
                }
            }
            catch { }
            finally { if (dr != null) { dr.Close(); } }

           return d;
        }

        /// <summary>
        /// Lists the 'ByHand' money records whose hand is 'TAX', for attaching to a tax month.
        /// status is true when the record already has a type 'M' row in taxcalculations. Records
        /// not attached to any month are returned, and so are records attached to the given year
        /// and month. Records attached to a different month are excluded.
        /// </summary>
        public static DataTable GetMoneyForMonthAndYear(string year, string month)
        {
            // md totals detid 1 and 3 lines per record. Its neg sum is shown as the value and its
            // pos sum as the tax. acc takes the account name from the record's detid 1 line. All
            // joins are LEFT, so a record lacking these rows still appears, with nulls.
            MySQLClass.Localcmd.CommandText = "SELECT IF(calc.id IS NULL,FALSE,TRUE) AS `status`,m.moneyid,m.moneystring AS 'البيان' ,acc.accountstring AS 'اسم الحساب' ,  " + Environment.NewLine +
                                             " DATE_FORMAT(DATE(m.moneydate),'%Y-%m-%d') AS 'تاريخ القيد',curr.currstring AS 'العملة' ,md.neg AS 'القيمة' ,md.pos AS 'الضريبة'" + Environment.NewLine +
                                             " FROM money AS m LEFT JOIN" + Environment.NewLine +
                                             " (SELECT moneyid, SUM(moneypos)AS pos, SUM(moneyneg)AS neg FROM moneydet WHERE detid IN(1, 3) GROUP BY moneyid)AS md ON md.moneyid = m.moneyid" + Environment.NewLine +
                                             " LEFT JOIN currency AS curr ON curr.currid = m.currid" + Environment.NewLine +
                                             " LEFT JOIN (SELECT moneydet.moneyid, accounts.accountstring FROM moneydet JOIN money" + Environment.NewLine +
                                             " ON money.moneyid = moneydet.moneyid AND money.moneytype = 'ByHand' AND money.monayhand = 'TAX'" + Environment.NewLine +
                                             "  LEFT JOIN accounts ON accounts.accountid = theaccountid" + Environment.NewLine +
                                             "  WHERE detid = 1) AS acc ON acc.moneyid = m.moneyid" + Environment.NewLine +
                                             " LEFT JOIN (SELECT * FROM taxcalculations WHERE `type` = 'M' ) AS calc ON calc.id = m.moneyid" + Environment.NewLine +
                                             " WHERE m.moneytype = 'ByHand' AND m.monayhand = 'TAX' AND(calc.id IS NULL OR(calc.`year` = '" + EscapeSqlValue(year) + "' AND calc.`month` = '" + EscapeSqlValue(month) + "'))";

            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Returns one row per 'MoneyOut' or 'Invoice_S' record in the range, newest id first, with
        /// its total moneypos. MoneyOut records sum every line; Invoice_S records sum only detid 1.
        /// For types starting with 'Money', the description gets typecntr appended after a fixed
        /// label.
        /// </summary>
        public static DataTable AllInvoiceMoney(string date1, string date2)
        {
            // Here moneydate is compared to date1 and date2 directly, without DATE(). The bounds
            // are therefore used exactly as the caller formats them, including any time part.
            MySQLClass.Localcmd.CommandText = @"
                    SELECT m.moneyid AS 'الرقم',IF(m.`moneytype` LIKE 'Money%',CONCAT(m.moneystring, ' الرقم ',m.`typecntr`),m.moneystring) AS 'البيان',SUM(mdet.moneypos) AS 'القيمة',DATE_FORMAT(DATE(m.moneydate),'%Y-%m-%d') AS 'التاريخ'
                    FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid
                    WHERE m.moneydate BETWEEN '" + EscapeSqlValue(date1)+"' AND '"+ EscapeSqlValue(date2)+@"'
                    AND (m.moneytype = 'MoneyOut' OR  (m.moneytype = 'Invoice_S' AND mdet.detid = 1))
                    GROUP BY m.moneyid
                    ORDER BY m.moneyid DESC;";
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Updates the type 'M' rows of taxcalculations in one transaction. Ids in IDsToRemove are
        /// detached, then each id in IDsToAdd is written with year Y and month M. Returns true
        /// after COMMIT. If the batch fails, it issues ROLLBACK and returns false; an exception
        /// from ROLLBACK itself reaches the caller.
        /// </summary>
        public static bool AttatchTransActionWithDate(List<String> IDsToAdd, List<String> IDsToRemove, string Y, string M)
        {
            // All statements are joined into one multi-statement text, so they run as a single
            // call inside the opened transaction.
            string CMD = "START TRANSACTION ;" + Environment.NewLine;
            string CMDIds = "";
            // Builds a quoted, comma-separated list. For example, removing 5 and 9 yields '5','9'.
            foreach (string ID in IDsToRemove)
            {
                if (CMDIds.Length > 0)
                    CMDIds += ",";
                CMDIds += "'" + EscapeSqlValue(ID) + "'";
            }
            // With an empty remove list, the DELETE is left out entirely rather than running with
            // an empty IN list.
            if (CMDIds.Length > 0)
                CMD += "Delete from taxcalculations where id in (" + CMDIds + ")  AND `type` = 'M' ;" + Environment.NewLine;
            // The DELETE comes before these rows. An id that appears in both lists is therefore
            // removed and then added again, and ends up attached to Y and M.
            foreach (string ID in IDsToAdd)
            {
                CMD += "Replace into taxcalculations (`type`,id,`year`,`month`) Values ('M','" + EscapeSqlValue(ID) + "','" + EscapeSqlValue(Y) + "','" + EscapeSqlValue(M) + "') ;" + Environment.NewLine;
            }
            MySQLClass.Localcmd.CommandText = CMD;
            try
            {
                // With both lists empty, the batch holds only START TRANSACTION and the commit
                // still succeeds.
                MySQLClass.Localcmd.ExecuteNonQuery(); 
                // COMMIT runs as a separate statement after the batch succeeds, on the same
                // command and connection.
                MySQLClass.Localcmd.CommandText = "COMMIT ;"; MySQLClass.Localcmd.ExecuteNonQuery(); 
                return true;
            }
            catch {
                // Undoes any statements that succeeded before the failing one, so a partial update
                // is not kept.
                MySQLClass.Localcmd.CommandText = "ROLLBACK ;"; MySQLClass.Localcmd.ExecuteNonQuery();
                return false;
            }
        }
    
        /// <summary>
        /// Returns one row per year-month in From..To for accounts whose id starts with Acc. C2 is
        /// the MoneyIn total, and C3 is the Invoice_S total minus the Invoice_RS total. Both are
        /// divided by Cvalue, so a total of 5000 with Cvalue '1000' gives 5.
        /// </summary>
        public static DataTable AccChartBetween(string Acc, string From , string To, string Cvalue)
        {
            // The three subqueries total each type over all dates, but only months present in the
            // outer date-filtered rows are joined. Keys are built with CONCAT and are not
            // zero-padded, so March yields a key ending in '-3'. Matching works because both sides
            // build keys the same way. A month with no MoneyIn gives a null C2, while C3 falls
            // back to 0 when both invoice totals are missing.
            MySQLClass.Localcmd.CommandText = "  SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',MonIn.C2/'"+EscapeSqlValue(Cvalue) + "' AS 'C2',(IFNULL(IFNULL(InvS.C2,0)-IFNULL(InvRB.C2,0),0)/'"+ EscapeSqlValue(Cvalue) + "') AS 'C3'  " +
                                             "FROM moneydet LEFT JOIN money ON money.moneyid = moneydet.moneyid " +
                                             " LEFT JOIN ( " +
                                             "  SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',ABS(SUM(moneyneg-moneypos)) AS 'C2' FROM moneydet " +
                                             "  JOIN money  " +
                                             "  ON money.moneyid = moneydet.moneyid  " +
                                             "  WHERE money.moneytype ='MoneyIn' AND theaccountid like '"+ EscapeSqlValue(Acc)+ "%'  " +
                                             "  GROUP BY YEAR(moneydate),MONTH(moneydate) " +
                                             " ) AS MonIn  " +
                                             "  ON MonIn.C1 = CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) " +
                                             " LEFT JOIN ( " +
                                             " SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',ABS(SUM(moneyneg-moneypos)) AS 'C2' FROM moneydet " +
                                             " JOIN money  " +
                                             " ON money.moneyid = moneydet.moneyid  " +
                                             " WHERE money.moneytype ='Invoice_S' AND theaccountid like '" + EscapeSqlValue(Acc) + "%'  " +
                                             " GROUP BY YEAR(moneydate),MONTH(moneydate) " +
                                             ") AS InvS " +
                                             "  ON InvS.C1=CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) " +
                                             " LEFT JOIN ( " +
                                             " SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',ABS(SUM(moneyneg-moneypos)) AS 'C2' FROM moneydet " +
                                             " JOIN money  " +
                                             " ON money.moneyid = moneydet.moneyid  " +
                                             " WHERE money.moneytype ='Invoice_RS' AND theaccountid like '" + EscapeSqlValue(Acc) + "%'  " +
                                             " GROUP BY YEAR(moneydate),MONTH(moneydate) " +
                                             ") AS InvRB " +
                                             " ON InvRB.C1=CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) " +
                                             " WHERE theaccountid like '" + EscapeSqlValue(Acc) + "%' "+
                                             " AND DATE(moneydate) BETWEEN DATE('" + EscapeSqlValue(From) + "') AND DATE('" + EscapeSqlValue(To) + "') " +
                                             " GROUP BY YEAR(moneydate),MONTH(moneydate) ";

            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.Localcmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Returns four fields joined by '|'. They are, in order: the monayhand total, a resourcef4
        /// value, the age followed by an Arabic word, and SpecialId. Each of the first two fields
        /// is left empty if its query raises a MySqlException, but its separator is still added, so
        /// the string always has four fields.
        /// </summary>
        public static string RetreiveLessonsData(string Acc, string From , string To)
        {
            string Res = "";

            try
            {
                // Sums monayhand over records in the range that have a line on this account.
                // COALESCE turns an empty set into 0, and the DECIMAL cast fixes two decimals, so
                // no matches gives "0.00".
                MySQLClass.Localcmd.CommandText = "SELECT COALESCE(CAST(SUM(m1.monayhand) AS DECIMAL(18,2)), 0) FROM money AS m1 WHERE  DATE(moneydate) BETWEEN DATE('" + EscapeSqlValue(From) + "') AND DATE('" + EscapeSqlValue(To) + "') AND  "+
                                                  "m1.moneyid IN (SELECT DISTINCT d1.moneyid FROM moneydet AS d1 WHERE D1.theaccountid = '" + EscapeSqlValue(Acc) + "') ;";
                MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.Read())
                {
                    Res = dr.GetValue<string>(0);
                }
                dr.Close();
            }
            catch(MySqlException bx)
            {

            }
            Res += "|";
            try
            {
                // Finds a resource whose account appears on a 'Car1' line of any record that
                // involves Acc. Only the first returned row is used.
                MySQLClass.Localcmd.CommandText = "SELECT r.resourcef4 FROM moneydet AS d1 JOIN resources AS r ON r.resourceacc = d1.theaccountid WHERE d1.theaccountid = r.resourceacc AND d1.moneydettype = 'Car1' AND d1.moneyid IN (SELECT DISTINCT d2.moneyid FROM moneydet AS d2 WHERE d2.theaccountid = '" + EscapeSqlValue(Acc) + "')";
                MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.Read())
                {
                    Res += dr.GetValue<string>(0);
                }
                dr.Close();
            }
            catch (MySqlException bx)
            {

            }
            // The age comes from TIMESTAMPDIFF in whole years between birthdate and today, fetched
            // with Global.Functions.GetVal on the accounts row whose id is Acc.
            Res += "|";
            Res += Global.Functions.GetVal("TIMESTAMPDIFF(YEAR, birthdate, CURDATE())","accounts","accountid",Acc) +" سنة|";
            Res += Global.Functions.GetVal("SpecialId", "accounts", "accountid", Acc);
            return Res;
        }

        /// <summary>
        /// Counts money records whose fileid equals i and whose date is in From..To. A null, empty
        /// or whitespace carid drops the moneynotes1 filter. The count is returned as text.
        /// </summary>
        public static string GetQueryRes(int i, string carid , string From , string To)
        {
            string Res = "";
            MySqlDataReader dr = null;
            try
            {
                // i is an int, so its ToString text is inserted without escaping.
                MySQLClass.Localcmd.CommandText = " SELECT COUNT(m1.moneyid) FROM money AS m1 WHERE fileid = '" + i.ToString() + "' " + (string.IsNullOrWhiteSpace(carid) ? "" :  " AND moneynotes1 = '" + EscapeSqlValue(carid)+"' " )  +
                                                  " AND DATE(m1.moneydate) BETWEEN DATE('" + EscapeSqlValue(From) + "') AND DATE('" + EscapeSqlValue(To) + "');";
                dr = MySQLClass.Localcmd.ExecuteReader();
                if (dr.Read())
                {
                    Res = dr.GetValue<string>(0);
                }
            }
            catch (MySqlException bx) {}
            finally{ if (dr != null) { dr.Close(); } }
            // Empty when the query raised a MySqlException; otherwise the count, which is "0" when
            // nothing matched.
            return Res;
        }
    }
}
