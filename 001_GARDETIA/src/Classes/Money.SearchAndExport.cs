/*
 * Reads and writes ledger entries in the money, moneydet and taxcalculations tables through the
 * shared MySQLClass.cmd1 command, or through a log or caller-supplied command. Every statement is
 * built as text, with caller values passed through SqlEscape and wrapped in single quotes. Results
 * come back as DataTables for grids, as scalar values read into strings, or as Money objects
 * filled by column ordinal, which ties them to the money table's column order. Each method
 * overwrites the shared command's CommandText and opens readers on its connection, so calls must
 * run one after another. Export and sync methods turn rows into comma-separated text or hand-built
 * JSON.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using SharpCompress.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static GARDETIA.Global.Enums;

namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal; the callers add the quotes
        /// themselves. A null becomes an empty literal, so a missing filter such as a null year
        /// matches only empty-string columns rather than throwing.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Lists TAX entries entered by hand. The status column is true when a taxcalculations row
        /// of type 'M' links the entry to a period. An entry appears if it is not linked to any
        /// period, or if it is linked to the requested year and month. Entries attached to other
        /// months are left out, so the grid offers free entries plus this month's.
        /// </summary>
        public static DataTable GetMoneyForMonthAndYear(string year, string month)
        {
            // The md subquery sums moneypos and moneyneg over detail rows 1 and 3 only. The acc
            // subquery takes the account name from detail row 1.
            MySQLClass.cmd1.CommandText = @"SELECT IF(calc.id IS NULL,FALSE,TRUE) AS `status`,m.moneyid,m.moneystring AS 'البيان' ,acc.accountstring AS 'اسم الحساب' , " + Environment.NewLine +
                                        @" DATE_FORMAT(DATE(m.moneydate),'%Y-%m-%d') AS 'تاريخ القيد',curr.currstring AS 'العملة' ,md.neg AS 'القيمة' ,md.pos AS 'الضريبة'" + Environment.NewLine +
                                        @" FROM money AS m LEFT JOIN" + Environment.NewLine +
                                        @" (SELECT moneyid, SUM(moneypos)AS pos, SUM(moneyneg)AS neg FROM moneydet WHERE detid IN(1, 3) GROUP BY moneyid)AS md ON md.moneyid = m.moneyid" + Environment.NewLine +
                                        @" LEFT JOIN currency AS curr ON curr.currid = m.currid" + Environment.NewLine +
                                        @" LEFT JOIN (SELECT moneydet.moneyid, accounts.accountstring FROM moneydet JOIN money" + Environment.NewLine +
                                        @" ON money.moneyid = moneydet.moneyid AND money.moneytype = 'ByHand' AND money.monayhand = 'TAX'" + Environment.NewLine +
                                        @"  LEFT JOIN accounts ON accounts.accountid = theaccountid" + Environment.NewLine +
                                        @"  WHERE detid = 1) AS acc ON acc.moneyid = m.moneyid" + Environment.NewLine +
                                        @" LEFT JOIN (SELECT * FROM taxcalculations WHERE `type` = 'M' ) AS calc ON calc.id = m.moneyid" + Environment.NewLine +
                                        @" WHERE m.moneytype = 'ByHand' AND m.monayhand = 'TAX' AND(calc.id IS NULL OR(calc.`year` = '" + SqlEscape(year) + "' AND calc.`month` = '" + SqlEscape(month) + "'))";

            // The adapter opens and closes the connection as needed and fills one row per matching
            // money entry.
            DataTable ds1 = new DataTable();
            MySqlDataAdapter da1 = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            da1.Fill(ds1);

            return ds1;
        }
        /// <summary>
        /// Returns MoneyOut entries and sales invoices dated between the two bounds, newest id
        /// first. For MoneyOut, moneypos is summed over all detail rows. For Invoice_S, only detail
        /// row 1 counts. Entries whose type starts with Money get their counter appended to the
        /// description.
        /// </summary>
        public static DataTable AllInvoiceMoney(string date1, string date2)
        {
            // BETWEEN compares moneydate against the raw strings. A bare date as the upper bound
            // therefore covers only times at exactly midnight of that day.
            MySQLClass.cmd1.CommandText = $@"
                    SELECT m.moneyid AS 'الرقم',IF(m.`moneytype` LIKE 'Money%',CONCAT(m.moneystring, ' الرقم ',m.`typecntr`),m.moneystring) AS 'البيان',SUM(mdet.moneypos) AS 'القيمة',DATE_FORMAT(DATE(m.moneydate),'%Y-%m-%d') AS 'التاريخ'
                    FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid
                    WHERE m.moneydate BETWEEN '{SqlEscape(date1)}' AND '{SqlEscape(date2)}'
                    AND (m.moneytype = 'MoneyOut' OR  (m.moneytype = 'Invoice_S' AND mdet.detid = 1))
                    GROUP BY m.moneyid
                    ORDER BY m.moneyid DESC;";
            DataTable ds1 = new DataTable();
            MySqlDataAdapter da1 = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            da1.Fill(ds1);
            return ds1;
        }

        /// <summary>
        /// Updates the taxcalculations links for type 'M' in one script. It first deletes the links
        /// for the removed ids, then REPLACEs a link to year Y and month M for each added id. It
        /// returns false after a rollback if the script fails.
        /// </summary>
        public static bool AttatchTransActionWithDate(List<string> IDsToAdd, List<string> IDsToRemove, string Y, string M)
        {
            // The whole script is sent as one multi-statement command, so the delete and the
            // inserts commit or roll back together.
            string Template = "START TRANSACTION ;" + Environment.NewLine;
            string Val = "";

            // Builds a quoted, comma-separated list. For example, removing 4 and 7 yields '4','7',
            // which gives DELETE ... WHERE id IN ('4','7').
            foreach (string ID in IDsToRemove)
            {
                if (Val.Length > 0)
                {
                    Val += ",";
                }
                Val += "'" + SqlEscape(ID) + "'";
            }

            // With nothing to remove, the DELETE is omitted entirely, because an empty IN () list
            // would be invalid SQL.
            if (Val.Length > 0)
            {
                Template += "Delete from taxcalculations where id in (" + Val + ")  AND `type` = 'M' ;" + Environment.NewLine;
            }

            foreach (string Id in IDsToAdd)
            {
                // REPLACE overwrites an existing (type, id) link, provided the table has a key on
                // those columns, so re-attaching an id moves it to the new period instead of
                // duplicating it.
                Template += "Replace into taxcalculations (`type`,id,`year`,`month`) Values ('M','" + SqlEscape(Id) + "','" + SqlEscape(Y) + "','" + SqlEscape(M) + "') ;" + Environment.NewLine;
            }

            MySQLClass.cmd1.CommandText = Template;

            try
            {
                // COMMIT is issued as a separate command after the script succeeds, ending the
                // transaction that the script opened on this connection.
                MySQLClass.cmd1.ExecuteNonQuery();
                MySQLClass.cmd1.CommandText = "COMMIT ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                // The rollback runs on the same connection, so it undoes any statements of the
                // script that ran before the failure.
                MySQLClass.cmd1.CommandText = "ROLLBACK ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return false;
            }
        }
        /// <summary>
        /// Builds a month-by-month series for accounts whose id starts with Acc, within From..To.
        /// C1 is the year and month key, with the month not zero-padded, so March gives a key
        /// ending in -3. C2 is the MoneyIn total, and C3 is sales invoices minus sales returns.
        /// Both are divided by Cvalue as a currency factor.
        /// </summary>
        public static DataTable AccChartBetween(string Acc, string From, string To, string Cvalue)
        {
            // The division by the quoted Cvalue makes MySQL convert the string to a number. A
            // Cvalue of 0 or an empty Cvalue makes MySQL return NULL for that column.
            MySQLClass.cmd1.CommandText =
                "  SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',MonIn.C2/'" + SqlEscape(Cvalue) + "' AS 'C2',(IFNULL(IFNULL(InvS.C2,0)-IFNULL(InvRB.C2,0),0)/'" + SqlEscape(Cvalue) + "') AS 'C3'   " +
                "FROM moneydet" +
                "  LEFT JOIN money ON money.moneyid = moneydet.moneyid" +

                "  LEFT JOIN (" +
                "  SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',ABS(SUM(moneyneg-moneypos)) AS 'C2' FROM moneydet" +
                "  JOIN money" +
                "   ON money.moneyid = moneydet.moneyid" +
                "   WHERE money.moneytype ='MoneyIn' AND theaccountid like '" + SqlEscape(Acc) + "%'" +
                "  GROUP BY YEAR(moneydate),MONTH(moneydate)" +
                "  ) AS MonIn" +
                "   ON MonIn.C1 = CONCAT(YEAR(moneydate),'-',MONTH(moneydate))" +

                "  LEFT JOIN (" +
                "  SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',ABS(SUM(moneyneg-moneypos)) AS 'C2' FROM moneydet" +
                "  JOIN money" +
                "   ON money.moneyid = moneydet.moneyid" +
                "   WHERE money.moneytype ='Invoice_S' AND theaccountid like '" + SqlEscape(Acc) + "%'" +
                "  GROUP BY YEAR(moneydate),MONTH(moneydate)" +
                "  ) AS InvS" +
                "   ON InvS.C1=CONCAT(YEAR(moneydate),'-',MONTH(moneydate))" +

                "  LEFT JOIN (" +
                "  SELECT CONCAT(YEAR(moneydate),'-',MONTH(moneydate)) AS 'C1',ABS(SUM(moneyneg-moneypos)) AS 'C2' FROM moneydet" +
                "  JOIN money" +
                "   ON money.moneyid = moneydet.moneyid" +
                "   WHERE money.moneytype ='Invoice_RS' AND theaccountid like '" + SqlEscape(Acc) + "%'" +
                "  GROUP BY YEAR(moneydate),MONTH(moneydate)" +
                "  ) AS InvRB" +
                "   ON InvRB.C1=CONCAT(YEAR(moneydate),'-',MONTH(moneydate))" +

                "  WHERE theaccountid like '" + SqlEscape(Acc) + "%' AND DATE(moneydate) BETWEEN DATE('" + SqlEscape(From) + "') AND DATE('" + SqlEscape(To) + "') " +

                "  GROUP BY YEAR(moneydate),MONTH(moneydate) " +
                "";

            // Each subquery joins on the same year-month key string. A month with no invoices
            // yields NULL for InvS, which IFNULL turns into 0 before the subtraction.
            DataTable ds1 = new DataTable();
            MySqlDataAdapter da1 = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            da1.Fill(ds1);
            return ds1;
        }
        /// <summary>
        /// Returns four fields joined by '|': the summed monayhand amount for entries touching Acc
        /// in the date range, the resourcef4 value of the first Car1 resource linked to those
        /// entries, the account's age in years with a suffix, and its SpecialId.
        /// </summary>
        public static string RetreiveLessonsData(string Acc, string From, string To)
        {
            string Data = "";
            try
            {
                // COALESCE turns an empty set into 0, so the first field reads 0 rather than empty
                // when nothing matches.
                MySQLClass.cmd1.CommandText = "SELECT COALESCE(CAST(SUM(m1.monayhand) AS DECIMAL(18,2)), 0)" +
                    " FROM money AS m1 WHERE " +
                    " DATE(moneydate) BETWEEN DATE('" + SqlEscape(From) + "') AND DATE('" + SqlEscape(To) + "') AND " +
                    " m1.moneyid IN" +
                    " (SELECT DISTINCT d1.moneyid FROM moneydet AS d1 WHERE D1.theaccountid = '" + SqlEscape(Acc) + "') ;";

                MySqlDataReader MyDReader = MySQLClass.cmd1.ExecuteReader();

                if (MyDReader.Read())
                {
                    Data = MyDReader.GetValue<string>(0); 
                }
                MyDReader.Close();
            }
            catch (MySqlException)
            {

            }

            // The separator is appended even when a query fails. A failed field stays empty, so
            // every field keeps its position for callers that split on '|'.
            Data += "|";

            try
            {
                // Reads only the first matching row. When several Car1 resources are linked, which
                // one is returned depends on row order.
                MySQLClass.cmd1.CommandText = "SELECT r.resourcef4 " + " FROM moneydet AS d1" +
              " JOIN resources AS r ON r.resourceacc = d1.theaccountid " +
              " WHERE d1.theaccountid = r.resourceacc AND d1.moneydettype = 'Car1' AND d1.moneyid IN" +
              " (SELECT DISTINCT d2.moneyid FROM moneydet AS d2 WHERE d2.theaccountid = '" + SqlEscape(Acc) + "')";

                MySqlDataReader MyDReader = MySQLClass.cmd1.ExecuteReader();

                if (MyDReader.Read())
                {
                    Data += MyDReader.GetValue<string>(0);
                }
                MyDReader.Close();
            }
            catch (MySqlException)
            {

            }

            Data += "|";

            // TIMESTAMPDIFF with YEAR counts whole years, so someone one day short of a birthday
            // still gets the lower age.
            Data += Functions.GetVal("TIMESTAMPDIFF(YEAR, birthdate, CURDATE())", "accounts", "accountid", Acc) + " سنة";

            Data += "|";

            Data += Functions.GetVal("SpecialId", "accounts", "accountid", Acc);
            return Data;
        }
        /// <summary>
        /// Returns, as text, the number of money rows with fileid i dated within From..To. When
        /// carid is not blank, it also filters on moneynotes1. A MySqlException yields an empty
        /// string instead of a count.
        /// </summary>
        public static string GetQueryRes(int i, string carid, string From, string To)
        {
            string Data = "";
            MySqlDataReader exeRead = null;
            try
            {
                MySQLClass.cmd1.CommandText = " SELECT COUNT(m1.moneyid)" +
                   " FROM money AS m1  WHERE fileid = '" + i.ToString() + "' " +
                   (string.IsNullOrWhiteSpace(carid) ? "" : " AND moneynotes1 = '" + SqlEscape(carid) + "' ") +
                   " AND DATE(m1.moneydate) BETWEEN DATE('" + SqlEscape(From) + "') AND DATE('" + SqlEscape(To) + "');";

                exeRead = MySQLClass.cmd1.ExecuteReader();

                if (exeRead.Read())
                {
                    Data = exeRead.GetValue<string>(0);
                }
            }
            catch (MySqlException)
            {

            }
            finally
            {
                // The finally block closes the reader even when Read throws, freeing the shared
                // connection for the next query.
                if (exeRead != null)
                {
                    exeRead.Close();
                }
            }
            return Data;
        }
        /// <summary>
        /// Searches vouchers and invoices by the words of SearchStr against moneynotes1. Limit is
        /// appended as-is after LIMIT, so a blank Limit returns every match.
        /// </summary>
        public static DataTable MoneySearcher(string SearchStr, string Limit = "")
        {
            if (!string.IsNullOrWhiteSpace(Limit))
            {
                Limit = " LIMIT " + Limit;
            }
            string[] strArr;
            strArr = SearchStr.Split(' ');
            SearchStr = "";
            string FieldSearch = "moneynotes1";
            string Val = "";

            // Each non-empty word adds a condition ending in 'and'. The fixed moneytype clause
            // then closes the chain. For example, two words give moneynotes1 like 'x' and
            // moneynotes1 like 'y' and (moneytype ...).
            for (int w = 0; w < strArr.Length; w++)
            {
                if (!strArr[w].Equals(""))
                {
                    Val = FunctionsClass.StringChangeUsingREGEXP(strArr[w]);
                    if (!string.IsNullOrWhiteSpace(Val))
                    {
                        SearchStr += " " + FieldSearch + " like '" + SqlEscape(Val) + "' and ";
                    }
                }
            }

            // When no word survives the transformation, the WHERE clause holds only the moneytype
            // filter.
            if (!SearchStr.Trim().Equals(""))
            {
                MySQLClass.cmd1.CommandText = " SELECT MoneyId,CONCAT(moneystring,IF(moneystring LIKE '%سند%',CONCAT(' رقم ',typecntr),''))  FROM money  WHERE " + SearchStr + " (moneytype = 'MoneyIn' || moneytype = 'MoneyOut' || moneytype LIKE 'Invoice%')" + Limit + "; ";
            }
            else
            {
                MySQLClass.cmd1.CommandText = " SELECT MoneyId,CONCAT(moneystring,IF(moneystring LIKE '%سند%',CONCAT(' رقم ',typecntr),''))  FROM money  WHERE (moneytype = 'MoneyIn' || moneytype = 'MoneyOut' || moneytype LIKE 'Invoice%') " + Limit;
            }
            // The whole command text is lowercased, every 'like' becomes REGEXP, and every '%' is
            // removed. This also turns the fixed moneystring LIKE check and the escaped search
            // words into lowercase regular-expression matches.
            MySQLClass.cmd1.CommandText = MySQLClass.cmd1.CommandText.ToLower().Replace("like", "REGEXP").Replace("%", "");

            DataTable ds1 = new DataTable();
            MySqlDataAdapter da1 = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            da1.Fill(ds1);
            return ds1;
        }
        /// <summary>
        /// Loads every EmpSalary money entry whose fileid is EmpSalId, together with its detail
        /// rows. A MySqlException ends loading and returns whatever was collected so far.
        /// </summary>
        public static List<Money> RetreiveListEmpSalaryMoney(string EmpSalId)
        {
            List<Money> MyList = new List<Money>();
            MySqlDataReader exeRead = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT m.*" +
                    " FROM money AS m" +
                    " JOIN EmployeesSalaries AS emps ON emps.id = m.fileid " +
                    " Where moneytype = '" + Enums.MoneyType.EmpSalary.ToString() + "' AND fileid = '" + SqlEscape(EmpSalId) + "';";

                exeRead = MySQLClass.cmd1.ExecuteReader();
                while (exeRead.Read())
                {
                    Money M = new Money();
                    int i = 0;
                    // Fields are read by ordinal, so this order must match the column order of
                    // SELECT m.* on the money table.
                    M.MoneyId = exeRead.GetInt64(i++);
                    M.MoneyType = exeRead.GetValue<string>(i++);
                    M.MoneyString = exeRead.GetValue<string>(i++);
                    M.MoneyDate = exeRead.GetDateTime(i++);
                    M.MoneyInsertDate = exeRead.GetDateTime(i++);
                    M.CurrId = exeRead.GetInt32(i++);
                    M.CurrVal = exeRead.GetDouble(i++);
                    M.MoneyUserId = exeRead.GetInt32(i++);
                    M.TypeCNTR = exeRead.GetInt32(i++);
                    M.MoneyNotes1 = exeRead.GetValue<string>(i++);
                    M.MoneyNotes2 = exeRead.GetValue<string>(i++);
                    M.MoneyHand = exeRead.GetValue<string>(i++);
                    M.MoneyPrjId = exeRead.GetInt64(i++);
                    M.FileId = exeRead.GetInt64(i++);

                    MyList.Add(M);
                }
                // The reader is closed before any detail lists load, because they run further
                // queries on the same command and connection, which allows only one open reader at
                // a time.
                exeRead.Close();

                for (int x = 0; x < MyList.Count; x++)
                {
                    MyList[x].MoneyDetailList = MyList[x].retreiveMoneyDetList(Database.MySQLClass.cmd1, "moneydet");
                }
            }
            catch (MySqlException)
            {

            }
            finally
            {
                if (exeRead != null)
                {
                    exeRead.Close();
                }
            }
            return MyList;
        }

        /// <summary>
        /// Returns the first money entry, by lowest moneyid, with the given fileid and optional
        /// type, or null. When logid is positive, it reads from the log tables through
        /// MySQLClass.CmdLog and filters by that logid.
        /// </summary>
        public static Money RetreiveMoneyByFileId(string FileId, string TypeName = "", Int64 logid = 0)
        {
            MySqlCommand cmd;
            if (logid > 0)
            {
                cmd = MySQLClass.CmdLog;
            }
            else
            {
                cmd = MySQLClass.cmd1;

            }
            MySqlDataReader exeRead = null;
            Money M = null;
            try
            {
                // With logid 5, the table becomes moneylog and the filter gains AND logid = '5'.
                // With logid 0, the live money table is read.
                cmd.CommandText = " SELECT *" + " FROM money" + (logid > 0 ? "log" : "") + 
                    "  WHERE fileid = '" + SqlEscape(FileId) + "' " + (string.IsNullOrWhiteSpace(TypeName) ? "" : " AND moneytype = '" + SqlEscape(TypeName) + "' ") +
                    (logid > 0 ? " AND logid = '" + logid.ToString() + "' " : "") +
                    " ORDER BY moneyid ASC LIMIT 1;";
                
                exeRead = cmd.ExecuteReader();
                if (exeRead.Read())
                {
                    M = new Money();
                    int i = 0;
                    M.MoneyId = exeRead.GetInt64(i++);
                    // Rows from the log table have one extra column at ordinal 1, which is skipped
                    // so the remaining ordinals line up with the live table.
                    if(logid > 0) { 
                        i++;
                    }
                    M.MoneyType = exeRead.GetValue<string>(i++);
                    M.MoneyString = exeRead.GetValue<string>(i++);
                    M.MoneyDate = exeRead.GetDateTime(i++);
                    M.MoneyInsertDate = exeRead.GetDateTime(i++);
                    M.CurrId = exeRead.GetInt32(i++);
                    M.CurrVal = exeRead.GetDouble(i++);
                    M.MoneyUserId = exeRead.GetInt32(i++);
                    M.TypeCNTR = exeRead.GetInt32(i++);
                    M.MoneyNotes1 = exeRead.GetValue<string>(i++);
                    M.MoneyNotes2 = exeRead.GetValue<string>(i++);
                    M.MoneyHand = exeRead.GetValue<string>(i++);
                    M.MoneyPrjId = exeRead.GetInt64(i++);
                    M.FileId = exeRead.GetInt64(i++);
                }
                exeRead.Close();

                // Details and checks load only after the header reader is closed, using the same
                // command and the matching live or log table names.
                if (M != null)
                {
                    M.MoneyDetailList = M.retreiveMoneyDetList(cmd, "moneydet" + (logid > 0 ? "log" : ""), logid);
                    M.CheckDetailList = M.RetreiveCheckList(cmd, "checksdet"+ (logid != 0 ? "log" : ""), logid);
                }
            }
            catch (MySqlException)
            {

            }
            finally
            {
                if (exeRead != null)
                {
                    exeRead.Close();
                }
            }
            return M;
        }

        /// <summary>
        /// Exports the entries whose ids appear in the comma-separated Ids as one flat
        /// comma-separated string, newest id first. Each row adds 14 fields with no row separator
        /// between them, and the final trailing comma is removed.
        /// </summary>
        public static string ExportMoney(string Ids)
        {
            if (string.IsNullOrWhiteSpace(Ids))
            {
                return "";
            }

            string StrData = "";

            #region Select

            // Asterisks in both notes columns are replaced with a marker string inside SQL, so the
            // notes cannot be confused with an asterisk used elsewhere in the exported text. Ids
            // are split, trimmed and escaped, so "3, 5" becomes IN ('3','5').
            MySQLClass.cmd1.CommandText = "SELECT moneyid,moneytype,moneystring,DATE_FORMAT(m.MoneyDate, '%Y-%m-%d %H:%i:%s'),DATE_FORMAT(m.Moneyinsertdate, '%Y-%m-%d %H:%i:%s'), currid,currval,moneyuserid,typecntr,REPLACE(moneynotes1,'*','$$*&'),REPLACE(moneynotes2,'*','$$*&'),monayhand,moneyprjid,fileid,isactive " + Environment.NewLine +
            " FROM money AS m " + Environment.NewLine +
            " WHERE  m.moneyid IN ('" + string.Join("','", Ids.Split(',').Select(s => SqlEscape(s.Trim()))) + "') " + Environment.NewLine +
            " ORDER BY m.MoneyId DESC;";

            MySqlDataReader exeRead = MySQLClass.cmd1.ExecuteReader();
            while (exeRead.Read())
            {
                StrData += exeRead.GetValue<string>(0) + ",";
                StrData += exeRead.GetValue<string>(1) + ",";
                StrData += exeRead.GetValue<string>(2) + ",";
                StrData += exeRead.GetValue<string>(3) + ",";
                StrData += exeRead.GetValue<string>(4) + ",";
                StrData += exeRead.GetValue<string>(5) + ",";
                StrData += exeRead.GetValue<string>(6) + ",";
                StrData += exeRead.GetValue<string>(7) + ",";
                StrData += exeRead.GetValue<string>(8) + ",";
                StrData += exeRead.GetValue<string>(9) + ",";
                StrData += exeRead.GetValue<string>(10) + ",";
                StrData += exeRead.GetValue<string>(11) + ",";
                StrData += exeRead.GetValue<string>(12) + ",";
                // Ordinal 14 is isactive, so after moneyprjid the string continues with isactive.
                StrData += exeRead.GetValue<string>(14) + ",";
            }

            if (!StrData.Equals(""))
            {
                StrData = StrData.Substring(0, StrData.Length - 1);
            }
            exeRead.Close();

            #endregion
                
            return StrData;
        }
        /// <summary>
        /// Finds the MoneyIn or MoneyOut voucher whose details reference the invoice. It returns 0
        /// for invoice 0, for no match, or on a MySqlException.
        /// </summary>
        public static Int64 getInOutIdFromInvoice(Int64 invoiceID)
        {
            Int64 MoneyId = 0;
            if (invoiceID == 0)
            {
                return 0;
            }
            MySqlDataReader ExeRead = null;
            try
            {
                // LIMIT 1 means the loop body runs at most once, so only the first matching
                // voucher id is used.
                MySQLClass.cmd1.CommandText = "SELECT DISTINCT m.moneyid FROM money m " +
                                            " JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid" +
                                            " WHERE mdet.theinvoiceid = '" + invoiceID + "' " +
                                            " AND (m.moneytype = '" + Enums.MoneyType.MoneyIn.ToString() + "'" +
                                            " OR m.moneytype = '" + Enums.MoneyType.MoneyOut.ToString() + "')" +
                                            " LIMIT 1;";

                ExeRead = MySQLClass.cmd1.ExecuteReader();
                while (ExeRead.Read())
                {
                    MoneyId = ExeRead.GetInt64(0);
                }
                ExeRead.Close();
            }
            catch (MySqlException)
            {

            }
            finally
            {
                if (ExeRead != null)
                {
                    ExeRead.Close();
                }
            }

            return MoneyId;
        }

        /// <summary>
        /// Collects, keyed by MoneyId, a hand-built JSON object for each entry dated after
        /// LastDateSync. It skips entries whose monayhand equals key repeated three times. ids
        /// receives the matching ids comma-separated. cmd defaults to the shared command.
        /// </summary>
        public static Dictionary<string, string> GetMoneyList(DateTime LastDateSync,string progid , ref string ids, String key = "@", MySqlCommand cmd = null)
        {
            if (cmd == null)
            {
                cmd = MySQLClass.cmd1;
            }
            Dictionary<string, string> MyList = new Dictionary<string, string>();
            // The IF picks one detail row per entry: detail type '1' when it carries an invoice
            // id, otherwise the row with detid 1. That row supplies theaccountid.
            cmd.CommandText = " SELECT money.*, theaccountid FROM money join moneydet on moneydet.moneyid = money.moneyid " +
                              " WHERE IF(theinvoiceid != 0 ,moneydettype = '1', detid = 1) " +
                              " AND monayhand != '" + SqlEscape(key + key + key) + "'" +
                              " and MoneyDate > '" + LastDateSync.ToString("yyyy-MM-dd HH:mm:ss") + "' " +
                              " ORDER BY money.moneyid";
            MySqlDataReader ExeRead = null;
            string oneMoney;
            ids = "";
            try
            {
                ExeRead = cmd.ExecuteReader();
                while (ExeRead.Read())
                {
                    ids += ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyId")) + ",";
                    // String fields go through JsonEsc, while numeric columns are inserted
                    // unquoted. MonayHand is replaced by key, progid and key, so progid 7 with '@'
                    // gives "@7@".
                    oneMoney = "{\"MoneyId\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyId")) +
                             ",\"MoneyType\":\"" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyType")) +
                             "\",\"MoneyString\":\"" + JsonEsc(ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyString"))) +
                             "\",\"MoneyDate\":\"" + ExeRead.GetDateTime(ExeRead.GetOrdinal("MoneyDate")).ToString("yyyy-MM-dd HH:mm:ss") +
                             "\",\"MoneyInsertDate\":\"" + ExeRead.GetDateTime(ExeRead.GetOrdinal("MoneyInsertDate")).ToString("yyyy-MM-dd HH:mm:ss") +
                             "\",\"CurrId\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("CurrId")) +
                             ",\"CurrVal\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("CurrVal")) +
                             ",\"MoneyUserId\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyUserId")) +
                             ",\"TypeCNTR\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("TypeCNTR")) +
                             ",\"MoneyNotes1\":\"" + JsonEsc(ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyNotes1"))) + "\"" +
                             ",\"MoneyNotes2\":\"" + JsonEsc(ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyNotes2"))) + "\"" +
                             ",\"MonayHand\":\"" + key + progid + key + "\"" +
                             ",\"MoneyPrjId\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyPrjId")) +
                             ",\"FileId\":" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("FileId")) +
                             ",\"isActive\":\"" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("isActive")) +
                             "\",\"theAccountId\":\"" + ExeRead.GetValue<string>(ExeRead.GetOrdinal("theaccountid")) + "\"}";

                    // Dictionary.Add throws on a repeated MoneyId. The catch below then shows the
                    // message, and the method returns the entries read before that row.
                    MyList.Add(ExeRead.GetValue<string>(ExeRead.GetOrdinal("MoneyId")), oneMoney);
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                if (ExeRead != null)
                {
                    ExeRead.Close();
                }
            }
            // The trailing comma is removed only when at least one id was read, so an empty result
            // leaves ids as an empty string.
            if (!string.IsNullOrWhiteSpace(ids))
            {
                ids = ids.Substring(0, ids.Length - 1);
            }
            return MyList;
        }
    }
}
