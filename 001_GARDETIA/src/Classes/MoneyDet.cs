/*
 * Maps rows of the moneydet table to MoneyDet objects and holds the SQL that totals, reads,
 * writes, deletes and exports them; each row is a detail line tied through MoneyId to a voucher
 * row in the money table. Most methods overwrite CommandText on a shared static command
 * (MySQLClass.cmd1 or cmd3) or on one passed in, run it, and close the reader before returning.
 * One call's reader therefore has to be closed before the next call reuses that command. Readers
 * that use SELECT * map columns by position, relying on the column order in StrQuery. Text is
 * passed through EscapeSql before being spliced into SQL, writers log the statement when
 * Vars.SaveQueries is set, and many methods swallow errors and return a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using GARDETIA.Global;
using System.Windows.Forms;
using System.Threading.Tasks;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Serializable allows the object to be binary-serialized, and ICloneable is met through Clone
    /// below.
    /// </summary>
    [Serializable()]
    public class MoneyDet : ICloneable
    {
        /// <summary>
        /// Id of the owning voucher; the queries join moneydet.MoneyId to money.MoneyId to reach
        /// the voucher's date, type and currency.
        /// </summary>
        public long MoneyId { get; set; }
        /// <summary>
        /// Line number inside the voucher. insert omits it and reads it back from LAST_INSERT_ID().
        /// Under the MyISAM key (MoneyId, DetId) in StrQuery, the auto-increment counts separately
        /// for each MoneyId.
        /// </summary>
        public long DetId { get; set; }
        public String MoneyDetString { get; set; }
        public String MoneyDetType { get; set; }
        /// <summary>
        /// The balance queries in this class compute SUM(MoneyPos) minus SUM(MoneyNeg) per account.
        /// </summary>
        public double MoneyPos { get; set; }
        public double MoneyNeg { get; set; }
        /// <summary>
        /// Account the line is posted to; compared with accounts.accountid and accounts.parentid in
        /// the joins below.
        /// </summary>
        public String theAccountId { get; set; }
        public long Checks { get; set; }
        /// <summary>
        /// Stored in the column theInvoiceId, which is the name the SQL in insert, update and the
        /// invoice lookups uses.
        /// </summary>
        public long invoiceId { get; set; }

        /// <summary>
        /// Cash, Check and Minus are compile-time constants reached through the type. Car, Student,
        /// Trainer and Box are instance fields, so they need an object, can be reassigned and are
        /// copied by Clone.
        /// </summary>
        public const String MoneyDetType_CASH = "Cash";
        public String MoneyDetType_CAR = "Car";
        public const String MoneyDetType_CHECK = "Check";
        public String MoneyDetType_STUDENT = "Student";
        public String MoneyDetType_TRAINER = "Trainer";
        public String MoneyDetType_BOX = "Box";
        public const String MoneyDetType_MINUS = "Minus";

        /// <summary>
        /// MoneyId and DetId start at -1. theAccountId stays null, and EscapeSql writes a null as
        /// an empty string. insert writes MoneyId as it stands and fills back only DetId.
        /// </summary>
        public MoneyDet()
        {
            this.MoneyId = -1;
            this.DetId = -1;
            this.Checks = 0;
            this.invoiceId = 0;
            this.MoneyDetType = "";
            this.MoneyDetString = "";
        }

        /// <summary>
        /// Null becomes an empty string, so a null field is stored as '' rather than SQL NULL.
        /// Other text goes through MySqlHelper.EscapeString so that quote characters inside it are
        /// escaped instead of ending the literal.
        /// </summary>
        private static String EscapeSql(String value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Turns a comma-separated list into quoted literals for IN(...). Each piece is trimmed,
        /// stripped of surrounding single or double quotes, dropped if it is then empty, escaped
        /// and re-quoted. Example: 12, '13' ,,"14" becomes '12','13','14'. Null or all-blank input
        /// yields an empty string.
        /// </summary>
        private static String EscapeSqlList(String values)
        {
            return String.Join(",", (values ?? "").Split(',')
                .Select(v => v.Trim().Trim('\'', '"').Trim())
                .Where(v => v.Length > 0)
                .Select(v => "'" + EscapeSql(v) + "'"));
        }

        /// <summary>
        /// Net total of one account over the lines whose voucher date lies between date1 and date2
        /// inclusive, both compared as dates only. Returns the first column as text, or an empty
        /// string when no row comes back or any error occurs.
        /// </summary>
        public static String CalcMoney(String AccID, String date1, String date2)
        {
            MySqlDataReader reader = null;
            MySqlCommand cmd1 = MySQLClass.cmd1;
            try
            {
                // The date lives on the money table, so a subquery collects the MoneyIds of
                // vouchers in range. Unlike the single-argument overload, there is no IFNULL here.
                cmd1.CommandText = "SELECT SUM(moneypos)-SUM(moneyneg) AS 'Total' FROM moneydet WHERE theaccountid = '" + EscapeSql(AccID) + "' AND moneyid  IN(SELECT moneyid FROM money  WHERE DATE(moneydate) BETWEEN DATE('" + EscapeSql(date1) + "') AND DATE('" + EscapeSql(date2) + "'))";
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    String ts1 = reader.GetValue<String>(0);
                    // The reader is closed before returning so the command's connection is free
                    // for the next statement. The finally block closes it again, which ADO.NET
                    // allows on an already closed reader.
                    reader.Close();
                    return ts1;
                }
                reader.Close();
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return "";
        }

        /// <summary>
        /// Net total of one account, optionally restricted by voucher id. With PayID "0" every line
        /// of the account counts. Otherwise condition is placed verbatim between moneyid and PayID,
        /// and voucher Mid is left out.
        /// </summary>
        public static String CalcMoney(String AccID, String PayID, String Mid, String condition)
        {
            MySqlDataReader reader = null;
            MySqlCommand cmd1 = MySQLClass.cmd1;
            try
            {
                // Example: AccID 'A', PayID '50', Mid '50', condition '<' gives theaccountid='A'
                // AND moneyid < '50' AND moneyid !='50'. condition must therefore be a comparison
                // operator such as <, <= or =.
                cmd1.CommandText = "Select Sum(moneypos)-Sum(moneyneg) As 'Total' From moneydet where theaccountid='" + EscapeSql(AccID) + "' " +
                    (PayID == "0" ? "" : " AND moneyid " + condition + " '" + EscapeSql(PayID) + "' AND moneyid !='" + EscapeSql(Mid) + "' ") + " ;";
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    String ts1 = reader.GetValue<String>(0);
                    reader.Close();
                    return ts1;
                }
                reader.Close();
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return "";
        }

        /// <summary>
        /// Net total over every line of the account. IFNULL makes an account with no lines return 0
        /// instead of NULL, so an empty string here means the query failed.
        /// </summary>
        public static String CalcMoney(String AccID)
        {
            MySqlDataReader reader = null;
            MySqlCommand cmd1 = MySQLClass.cmd1;
            try
            {
                cmd1.CommandText = "Select IFNULL(Sum(moneypos)-Sum(moneyneg),0) As 'Total' From moneydet where theaccountid='" + EscapeSql(AccID) + "' ;";
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    String ts1 = reader.GetValue<String>(0);
                    reader.Close();
                    return ts1;
                }
                reader.Close();
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return "";
        }

        /// <summary>
        /// Empties moneydet and sets its auto-increment back to 1, sending both statements in one
        /// command text. The text is logged only after both ran; a MySqlException yields false.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM moneydet;" + "ALTER TABLE moneydet AUTO_INCREMENT = 1;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException E)
            {
            }
            return false;
        }

        /// <summary>
        /// COUNT(*) always returns one row, so the loop runs once. No exception is caught, so a
        /// database error reaches the caller.
        /// </summary>
        public static long getCountofMoneyDet()
        {
            long count = 0;
            MySQLClass.cmd1.CommandText = "select count(*) FROM moneydet;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                count = reader.GetInt64(0);
            }
            reader.Close();
            return count;
        }

        /// <summary>
        /// Shallow copy via MemberwiseClone. Every field is a number or an immutable string, so the
        /// copy shares nothing that can change in place; DetId is copied too.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Returns one line by voucher and line number, or null when none matches. Columns are read
        /// in StrQuery order: MoneyId, DetId, theAccountId, MoneyDetString, MoneyDetType, MoneyPos,
        /// MoneyNeg, Checks, theInvoiceId.
        /// </summary>
        public static MoneyDet retreiveMoneyDet(long MoneyID, int DetID)
        {
            MoneyDet moneyDet = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM moneydet WHERE MoneyId = " + MoneyID.ToString() + " AND DetId = " + DetID.ToString() + " LIMIT 1;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                moneyDet = new MoneyDet();
                int ordinal = 0;
                moneyDet.MoneyId = reader.GetInt64(ordinal++);
                moneyDet.DetId = reader.GetInt64(ordinal++);
                moneyDet.theAccountId = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetString = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetType = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyPos = reader.GetDouble(ordinal++);
                moneyDet.MoneyNeg = reader.GetDouble(ordinal++);
                moneyDet.Checks = reader.GetInt64(ordinal++);
                moneyDet.invoiceId = reader.GetInt64(ordinal++);
            }
            reader.Close();
            return moneyDet;
        }

        /// <summary>
        /// Returns the first line of the account whose voucher MoneyType equals the name of
        /// Enums.MoneyType.ImptMoney, optionally limited to one voucher when MoneyId is non-empty;
        /// otherwise null. The query has no ORDER BY, so when several lines match, MySQL decides
        /// which one comes back.
        /// </summary>
        public static MoneyDet retreiveMoneyDet(String AccId, string MoneyId = "")
        {
            MoneyDet moneyDet = null;
            // moneydet.* limits the result to moneydet's own columns, so the positional mapping
            // below still lines up despite the join with money.
            MySQLClass.cmd1.CommandText = @" SELECT moneydet.* FROM moneydet JOIN money ON money.MoneyId = moneydet.MoneyId " +
                                      @" WHERE theAccountId = '" + EscapeSql(AccId) + "' AND money.MoneyType = '" + Enums.MoneyType.ImptMoney.ToString() + "' " +
                                      (MoneyId.Equals("") ? "" : " AND moneydet.MoneyId= '" + EscapeSql(MoneyId) + "' ") +
                                      @" LIMIT 1;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                moneyDet = new MoneyDet();
                int ordinal = 0;
                moneyDet.MoneyId = reader.GetInt64(ordinal++);
                moneyDet.DetId = reader.GetInt64(ordinal++);
                moneyDet.theAccountId = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetString = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetType = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyPos = reader.GetDouble(ordinal++);
                moneyDet.MoneyNeg = reader.GetDouble(ordinal++);
                moneyDet.Checks = reader.GetInt64(ordinal++);
                moneyDet.invoiceId = reader.GetInt64(ordinal++);
            }
            reader.Close();
            return moneyDet;
        }

        /// <summary>
        /// Returns the summed positive and negative amounts of an account, or of its children, as
        /// two strings after currency conversion. Both values stay "0" when the query fails.
        /// </summary>
        public static String[] getPosAndNegMoney(String AccountId, String FDate = "", String EDate = "",
            Boolean divide = false, bool withchild = false, string CurrVal = null, string CurrId = null, string Exclude = "")
        {
            string AccwithC = " acc.accountid = '" + EscapeSql(AccountId) + "' ";
            // For an account whose type is "2", the filter matches accounts whose parentid equals
            // the id. With withchild it matches any parentid that starts with the id, so '12'
            // matches parentids '12', '121' and '1205'.
            if (Accounts.RetreiveAccountType(AccountId) == "2")
            {
                if (withchild)
                {
                    AccwithC = " acc.parentid LIKE '" + EscapeSql(AccountId) + "%' ";
                }
                else
                {
                    AccwithC = " acc.parentid = '" + EscapeSql(AccountId) + "' ";
                }
            }

            // Exclude is a comma list of account ids removed from the sum. For example, "5,6" adds
            // AND acc.accountid NOT IN('5','6').
            if (!String.IsNullOrWhiteSpace(Exclude))
            {
                AccwithC += " AND acc.accountid NOT IN(" + EscapeSqlList(Exclude) + ") ";
            }


            String[] moneyPosAndNeg = { "0", "0" };
            MySqlDataReader Reader = null;
            try
            {
                // A line whose voucher currency equals the account's default currency is divided
                // by the voucher's own rate m.currval. Any other line is divided by currval of the
                // currency row joined for the account's default currency.
                string CondPos = "IF(m.currid = acc.defcurr, moneypos/m.currval,moneypos/curr.currval)";
                string CondNeg = "IF(m.currid = acc.defcurr, moneyneg/m.currval,moneyneg/curr.currval)";
                // When both CurrId and CurrVal are given, lines of vouchers in CurrId use the
                // voucher's rate and every other line is divided by CurrVal. With CurrVal '1500',
                // a 3000 line counts as 2. If only one of the two is given, the default is kept.
                if (!string.IsNullOrEmpty(CurrId) && !string.IsNullOrEmpty(CurrVal))
                {
                    CondPos = " IF(m.Currid='" + EscapeSql(CurrId) + "',d.MoneyPos/m.currval,d.MoneyPos/'" + EscapeSql(CurrVal) + "') ";
                    CondNeg = " IF(m.Currid='" + EscapeSql(CurrId) + "',d.MoneyNeg/m.currval,d.MoneyNeg/'" + EscapeSql(CurrVal) + "') ";
                }
                // The currency join falls back to currid 1 when defcurr is 0, so the account still
                // joins a rate row. The date range is added only when FDate is not blank, and
                // EDate is then used as given.
                MySQLClass.cmd1.CommandText = $@"SELECT IFNULL(SUM({CondPos}),0) , IFNULL(SUM({CondNeg}),0) " + System.Environment.NewLine +
                                              @"FROM money AS m JOIN moneydet AS d ON d.moneyid = m.moneyid " + System.Environment.NewLine +
                                              @"JOIN accounts AS acc ON acc.accountid = d.theaccountid  " + System.Environment.NewLine +
                                              @"JOIN currency AS curr ON curr.currid = IF(acc.defcurr =0,1,acc.defcurr) " + System.Environment.NewLine +
                                              @" WHERE " + AccwithC + " " + System.Environment.NewLine +
                                              (String.IsNullOrWhiteSpace(FDate) ? "" : " AND DATE(m.moneydate) BETWEEN DATE('" + EscapeSql(FDate) + "') AND DATE('" + EscapeSql(EDate) + "') ");

                Reader = MySQLClass.cmd1.ExecuteReader();
                // An aggregate without GROUP BY yields one row even when nothing matches, and
                // IFNULL turns the empty sums into 0.
                if (Reader.Read())
                {
                    moneyPosAndNeg[0] = Reader.GetValue<String>(0);
                    moneyPosAndNeg[1] = Reader.GetValue<String>(1);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return moneyPosAndNeg;
        }

        /// <summary>
        /// Returns the lines of one voucher in DetId order, read from the table named in Table1
        /// through the caller's command. When logid is above 0, only rows carrying that log id are
        /// returned.
        /// </summary>
        public static List<MoneyDet> retreiveMoneyDetList(long MoneyID, MySqlCommand cmd1, String Table1 = "moneydet", long logid = 0)
        {
            List<MoneyDet> moneyDetList = new List<MoneyDet>();
            cmd1.CommandText = "SELECT * FROM " + Table1 + " WHERE MoneyId = " + MoneyID.ToString() +
                (logid > 0 ? " AND logid = '" + logid.ToString() + "' " : " ") + " ORDER BY DetId";
            MySqlDataReader reader = cmd1.ExecuteReader();
            while (reader.Read())
            {
                MoneyDet moneyDet = new MoneyDet();
                int ordinal = 0;
                moneyDet.MoneyId = reader.GetInt64(ordinal++);
                // With a log id, the table has an extra column right after MoneyId. Skipping its
                // ordinal realigns the remaining fields to the moneydet order.
                if (logid > 0)
                {
                    ordinal++;
                }
                moneyDet.DetId = reader.GetInt64(ordinal++);
                moneyDet.theAccountId = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetString = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetType = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyPos = reader.GetDouble(ordinal++);
                moneyDet.MoneyNeg = reader.GetDouble(ordinal++);
                moneyDet.Checks = reader.GetInt64(ordinal++);
                moneyDet.invoiceId = reader.GetInt64(ordinal++);
                moneyDetList.Add(moneyDet);
            }
            reader.Close();
            return moneyDetList;
        }

        /// <summary>
        /// Returns the lines of an invoice whose MoneyDetType starts with 'dofaa', in DetId order.
        /// It runs on MySQLClass.cmd3 and catches nothing.
        /// </summary>
        public static List<MoneyDet> retreiveMoneyDetListByInvoiceId(long InvoiceID)
        {
            List<MoneyDet> moneyDetList = new List<MoneyDet>();
            MySQLClass.cmd3.CommandText = "SELECT * FROM moneydet WHERE theInvoiceId = '" + InvoiceID.ToString() + "' AND MoneyDetType like 'dofaa%' ORDER BY DetId";
            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();
            while (reader.Read())
            {
                MoneyDet moneyDet = new MoneyDet();
                int ordinal = 0;
                moneyDet.MoneyId = reader.GetInt64(ordinal++);
                moneyDet.DetId = reader.GetInt64(ordinal++);
                moneyDet.theAccountId = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetString = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetType = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyPos = reader.GetDouble(ordinal++);
                moneyDet.MoneyNeg = reader.GetDouble(ordinal++);
                moneyDet.Checks = reader.GetInt64(ordinal++);
                moneyDet.invoiceId = reader.GetInt64(ordinal++);
                moneyDetList.Add(moneyDet);
            }
            reader.Close();
            return moneyDetList;
        }

        /// <summary>
        /// Returns the MoneyId of the first line carrying the invoice id, or 0 when there is none.
        /// </summary>
        public static long retreiveMoneyIdByInvoiceId(long InvoiceID)
        {
            long moneyId = 0;
            MySQLClass.cmd1.CommandText = "SELECT MoneyId FROM moneydet WHERE theInvoiceId = '" + InvoiceID.ToString() + "';";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                moneyId = reader.GetInt64(0);
            }
            reader.Close();
            return moneyId;
        }

        /// <summary>
        /// Deletes the lines of one voucher from Table, limited to one account when theAccountID is
        /// non-empty. Returns false on any exception.
        /// </summary>
        public static bool deleteMoneyDetList(long MoneyID, MySqlCommand cmd1, String theAccountID = "", String Table = "moneydet")
        {
            try
            {
                cmd1.CommandText = "DELETE FROM " + Table + " WHERE MoneyId = '" + MoneyID.ToString() + "' " + (theAccountID.Equals("") ? "" : (" AND moneydet.theAccountID = '" + EscapeSql(theAccountID) + "' ")) + ";";
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts this object as a new row of Table and stores the generated DetId in this
        /// instance. Errors are rethrown, and the statement is logged only after it succeeds.
        /// </summary>
        public void insert(MySqlCommand cmd1, String Table = "moneydet")
        {
            try
            {
                // DetId is left out so that the database generates it. MoneyId and the texts are
                // quoted, while the amounts, Checks and invoiceId are written as bare numbers via
                // ToString.
                cmd1.CommandText = @"INSERT INTO " + Table + "(MoneyId,theAccountId,MoneyDetString,MoneyDetType,MoneyPos,MoneyNeg,Checks,theInvoiceId) VALUES (" + "'" + MoneyId.ToString() + @"'," + "'" + EscapeSql(theAccountId) + @"'," + "'" + EscapeSql(MoneyDetString) + @"'," + "'" + EscapeSql(MoneyDetType) + @"'," + MoneyPos.ToString() + @"," + MoneyNeg.ToString() + @"," + Checks.ToString() + @"," + invoiceId.ToString() + ");";
                // Adding SELECT LAST_INSERT_ID() to the same command text makes ExecuteScalar
                // return the id that the INSERT generated on this connection.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.DetId = Convert.ToInt64(cmd1.ExecuteScalar());
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(cmd1.CommandText);
            }
            catch { throw; }
        }

        /// <summary>
        /// Overwrites every data column of the row matching both MoneyId and DetId. If no row
        /// matches, nothing changes and true is still returned; a MySqlException gives false.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @" UPDATE moneydet SET " + " theAccountId = '" + EscapeSql(theAccountId) + "', " + " MoneyDetString = '" + EscapeSql(MoneyDetString) + "', " + "MoneyDetType = '" + EscapeSql(MoneyDetType) + "', " + "MoneyPos = '" + MoneyPos.ToString() + "', " + "MoneyNeg = '" + MoneyNeg.ToString() + "', " + "Checks = '" + Checks.ToString() + "', " + "theInvoiceId = '" + invoiceId.ToString() + "' " + " WHERE MoneyId = '" + MoneyId.ToString() + "' " + " AND DetId = '" + DetId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException E)
            {
            }
            return false;
        }

        /// <summary>
        /// Moves every line posted to this object's current theAccountId, not only this line, to
        /// AccountID. The field changes after the statement so the WHERE clause still uses the old
        /// id; if the statement throws, the field keeps its old value.
        /// </summary>
        public bool UpdateAccountId(String AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "UPDATE moneydet SET theAccountId = '" + EscapeSql(AccountID) + "' WHERE theAccountId = '" + EscapeSql(theAccountId) + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.theAccountId = AccountID;
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException E)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes all lines of a voucher. Unlike DeleteByMoneyId, it is static, catches every
        /// exception type and never logs the statement.
        /// </summary>
        public static bool DeleteMoneyDetByMoneyID_Rent(string MoneyId)
        {
            MySQLClass.cmd1.CommandText = " Delete From moneydet WHERE moneyId = '" + EscapeSql(MoneyId) + "' ;";
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An instance method that uses only its argument, not this object's MoneyId.
        /// </summary>
        public bool DeleteByMoneyId(string MoneyId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From moneydet WHERE moneyId = '" + EscapeSql(MoneyId) + "' ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException E)
            {
            }
            return false;
        }

        /// <summary>
        /// DetId alone is the filter, so every line with that number is removed, whichever voucher
        /// it belongs to.
        /// </summary>
        public bool DeleteByDetId(string DetId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From moneydet WHERE DetId = '" + EscapeSql(DetId) + "' ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException E)
            {
            }
            return false;
        }

        public static bool DeleteByMoneyIdDetId(string MoneyId, string DetId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From moneydet WHERE moneyid = '" + EscapeSql(MoneyId) + "' and DetId = '" + EscapeSql(DetId) + "' ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;
            }
            catch (MySqlException E)
            {
            }
            return false;

        }

        /// <summary>
        /// Reads nonzero lines of vouchers inside the configured look-back window plus one
        /// carry-forward row per account, on cmd1 or on MySQLClass.cmd3 when cmd1 is null. Returns
        /// those rows as objects together with a comma-joined list of their MoneyIds. Errors while
        /// running or reading the query return null; a bad window setting throws from int.Parse
        /// before that.
        /// </summary>
        public static async Task<Tuple<List<MoneyDet>, String>> ExportMoneyDetBt2Date(String PreventedAcc, bool FromCSharp, string ProfId, MySqlCommand cmd1)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;

            if (!String.IsNullOrWhiteSpace(PreventedAcc))
            {
                // PreventedAcc becomes a ready NOT IN clause that is used in both halves of the
                // query.
                PreventedAcc = " AND d.theAccountId NOT IN(" + EscapeSqlList(PreventedAcc) + ") ";
            }
            AndroidProfiles prof = AndroidProfiles.GetProfileById(ProfId, false, cmd1);
            // NotDetails is true when either the profile option or the global SystemOptions value
            // for Account-Money-First-Details is "N". Without a profile, only the global value
            // counts.
            bool NotDetails = prof != null && AndroidSystemOptions.GetOptionValue("Account-Money-First-Details", prof.ProfileID, cmd1).Equals("N");

            if (!NotDetails)
                NotDetails = SystemOptions.GetVal("Account-Money-First-Details") == "N";


            // A value containing d is read as days once the d is removed. Any other value counts
            // months at 30 days each, so "45d" gives 45 and "3" gives 90.
            string monthsel = (prof == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", prof.ProfileID, cmd1));
            int month = 0;
            if (monthsel.ToLower().Contains("d"))
                month = int.Parse(monthsel.ToLower().Replace("d", ""));
            else
                month = int.Parse(monthsel) * 30;
            // The first half selects lines of vouchers dated on or after the cutoff with a nonzero
            // MoneyPos plus MoneyNeg; with FromCSharp it keeps only lines with no invoice or of
            // type 'dofaaAcc'. The second half sums, per account, the lines dated before the
            // cutoff. It shapes them into the same nine columns, with MoneyId and DetId 0, the
            // cutoff time in MoneyDetString and 'MoneyPrev' as the type.
            String Query = @" SELECT d.* " + System.Environment.NewLine +
                               @" FROM moneydet AS d JOIN money AS m ON d.MoneyId = m.MoneyId " + System.Environment.NewLine +
                               @" WHERE DATE(m.MoneyDate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + month + " DAY)) " + System.Environment.NewLine +
                               @" AND ((d.MoneyNeg + d.MoneyPos) != 0) " + PreventedAcc + System.Environment.NewLine +
                             (FromCSharp ? " AND (d.theinvoiceid = 0 OR d.moneydettype = 'dofaaAcc') " : "") + System.Environment.NewLine +
                             @" UNION ALL " + System.Environment.NewLine +
                              @" SELECT 0,0,d.theAccountId,DATE_FORMAT(DATE_ADD(NOW(), INTERVAL -1*" + month + " DAY), '%Y-%m-%d %H:%i:%s'),'MoneyPrev',IFNULL(SUM(d.MoneyPos),0) AS mpos,IFNULL(SUM(d.MoneyNeg),0) AS mneg,0,0 " + System.Environment.NewLine +
                               @" FROM moneydet AS d JOIN money AS m ON d.MoneyId = m.MoneyId " + System.Environment.NewLine +
                               @" WHERE DATE(m.moneydate) < DATE(DATE_ADD(NOW(), INTERVAL -1*" + month + " DAY)) " + PreventedAcc + System.Environment.NewLine +
                               @" GROUP BY d.theAccountId; ";
            
            System.Data.Common.DbDataReader Reader = null;
            try
            {
                
                cmd1.CommandText = Query;
                Reader = await cmd1.ExecuteReaderAsync();
                MoneyDet mDet = null;
                int o = 0;
                List<MoneyDet> listMdet = new List<MoneyDet>();
                string ids = "";
                while (Reader.Read())
                {
                    mDet = new MoneyDet();
                    // The MoneyId of every row is appended, including the 0 of each carry-forward
                    // row, so ids can contain 0 and repeats.
                    ids += Reader.GetValue<string>(0) + ",";
                    string tbname = Reader.GetValue<string>(4).Replace(Environment.NewLine, "");
                    o = 0;
                    mDet.MoneyId = Reader.GetInt64(o++);  
                    mDet.DetId = Reader.GetInt64(o++);  
                    mDet.theAccountId = Reader.GetValue<string>(o++);  
                    mDet.MoneyDetString = Reader.GetValue<string>(o++);  
                    mDet.MoneyDetType = Reader.GetValue<string>(o++);
                    // A row is treated as carry-forward when its MoneyDetType, with newlines
                    // removed, equals MoneyPrev ignoring case.
                    if (tbname.ToLower() != "moneyprev")
                    {
                        mDet.MoneyPos = Reader.GetDouble(o++);
                        mDet.MoneyNeg = Reader.GetDouble(o++);
                    }
                    else
                    {
                        double mpos = Reader.GetDouble(o++);
                        double mneg = Reader.GetDouble(o++);
                        // NotDetails nets the old sums into one side: 100 and 30 become 70 and 0,
                        // 20 and 50 become 0 and 30, and equal sums become 0 and 0.
                        if (NotDetails)
                        {
                            double nw = mpos - mneg;
                            mpos = (nw > 0 ? nw : 0);
                            mneg = (nw > 0 ? 0 : (-1 * nw));
                        }
                        mDet.MoneyPos = mpos;
                        mDet.MoneyNeg = mneg;
                    }
                                      
                    mDet.Checks = Reader.GetInt64(o++);  
                    mDet.invoiceId = Reader.GetInt64(o++);

                    listMdet.Add(mDet);
                }
                // Drops the trailing comma; with no rows, ids stays empty.
                if (!ids.Equals(""))
                {
                    ids = ids.Substring(0, ids.Length - 1);
                }
                return new Tuple<List<MoneyDet>, String>(listMdet, ids);
               
            }
            catch { }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
               
            // Reached only after a swallowed exception, since the try returns on success.
            return null;
        }

        /// <summary>
        /// Runs the same query as ExportMoneyDetBt2Date but returns text. Element 0 holds the
        /// comma-joined MoneyIds of all rows. Element 1 holds each row's nine fields joined by
        /// HelperVars.SEPD2, with HelperVars.SEPR2 after each row, and stays null if the query or
        /// reading fails.
        /// </summary>
        public static String[] MoneyDetBt2Date(String PreventedAcc, String InvIds,bool FromCSharp, string ProfId, MySqlCommand cmd1)
        {
            String[] Lst = new string[2];
            Lst[0] = "";
            if (!String.IsNullOrWhiteSpace(PreventedAcc))
            {
                PreventedAcc = " AND d.theAccountId NOT IN(" + EscapeSqlList(PreventedAcc) + ") ";
            }
            // The profile and option lookups are called here without a command argument, whereas
            // the async version passes cmd1.
            AndroidProfiles prof = AndroidProfiles.GetProfileById(ProfId, false);
            bool NotDetails = prof != null && AndroidSystemOptions.GetOptionValue("Account-Money-First-Details", prof.ProfileID).Equals("N");

            if (!NotDetails)
                NotDetails = SystemOptions.GetVal("Account-Money-First-Details") == "N";

            String mDetSend = "";
            string monthsel = (prof == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", prof.ProfileID));
            int month = 0;
            if (monthsel.ToLower().Contains("d"))
                month = int.Parse(monthsel.ToLower().Replace("d", ""));
            else
                month = int.Parse(monthsel) * 30;
            String Query = @" SELECT d.* " + System.Environment.NewLine +
                               @" FROM moneydet AS d JOIN money AS m ON d.MoneyId = m.MoneyId " + System.Environment.NewLine +
                               @" WHERE DATE(m.MoneyDate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + month + " DAY)) " + System.Environment.NewLine +
                               @" AND ((d.MoneyNeg + d.MoneyPos) != 0) " + PreventedAcc + System.Environment.NewLine +
                             (FromCSharp ? " AND (d.theinvoiceid = 0 OR d.moneydettype = 'dofaaAcc') " : "") + System.Environment.NewLine +
                             @" UNION ALL " + System.Environment.NewLine +
                              @" SELECT 0,0,d.theAccountId,DATE_FORMAT(DATE_ADD(NOW(), INTERVAL -1*" + month + " DAY), '%Y-%m-%d %H:%i:%s'),'MoneyPrev',IFNULL(SUM(d.MoneyPos),0) AS mpos,IFNULL(SUM(d.MoneyNeg),0) AS mneg,0,0 " + System.Environment.NewLine +
                              @" FROM moneydet AS d JOIN money AS m ON d.MoneyId = m.MoneyId " + System.Environment.NewLine +
                              @" WHERE DATE(m.moneydate) < DATE(DATE_ADD(NOW(), INTERVAL -1*" + month + " DAY)) " + PreventedAcc + System.Environment.NewLine +
                              @" GROUP BY d.theAccountId; ";

            MySqlDataReader Reader = null;
            try
            {
                // A null cmd1 falls back to MySQLClass.cmd3.
                if (cmd1 == null)
                {
                    MySQLClass.cmd3.CommandText = Query;
                    Reader = MySQLClass.cmd3.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = Query;
                    Reader = cmd1.ExecuteReader();
                }
                while (Reader.Read())
                {
                    Lst[0] += Reader.GetValue<string>(0) + ",";
                    string tbname = Reader.GetValue<string>(4).Replace(Environment.NewLine, "");
                    if (tbname.ToLower() != "moneyprev")
                    {
                        // Regular rows are written in table column order, with newlines removed
                        // from the two text fields.
                        mDetSend += Reader.GetInt64(0) + Global.HelperVars.SEPD2 +
                            Reader.GetInt64(1) + Global.HelperVars.SEPD2 + Reader.GetValue<string>(2) + Global.HelperVars.SEPD2 + Reader.GetValue<string>(3).Replace(Environment.NewLine, "") + Global.HelperVars.SEPD2 + Reader.GetValue<string>(4).Replace(Environment.NewLine, "") + Global.HelperVars.SEPD2 +
                            Reader.GetDouble(5) + Global.HelperVars.SEPD2 + Reader.GetDouble(6) + Global.HelperVars.SEPD2 +
                            Reader.GetInt64(7) + Global.HelperVars.SEPD2 + Reader.GetInt64(8) + Global.HelperVars.SEPR2;
                    }
                    else
                    {
                        // Carry-forward rows are netted the same way as in the async version
                        // before being written.
                        double mpos = Reader.GetDouble(5);
                        double mneg = Reader.GetDouble(6);
                        if (NotDetails)
                        {
                            double nw = mpos - mneg;
                            mpos = (nw > 0 ? nw : 0);
                            mneg = (nw > 0 ? 0 : (-1 * nw));
                        }

                        mDetSend += Reader.GetInt64(0) + Global.HelperVars.SEPD2 +
                            Reader.GetInt64(1) + Global.HelperVars.SEPD2 + Reader.GetValue<string>(2) + Global.HelperVars.SEPD2 + Reader.GetValue<string>(3).Replace(Environment.NewLine, "") + Global.HelperVars.SEPD2 + Reader.GetValue<string>(4).Replace(Environment.NewLine, "") + Global.HelperVars.SEPD2 +
                            mpos + Global.HelperVars.SEPD2 + mneg + Global.HelperVars.SEPD2 +
                            Reader.GetInt64(7) + Global.HelperVars.SEPD2 + Reader.GetInt64(8) + Global.HelperVars.SEPR2;
                    }

                }

                // Cuts the last character off the payload; with no rows, the payload is a single
                // space.
                if (!mDetSend.Equals(""))
                    mDetSend = mDetSend.Substring(0, mDetSend.Length - 1);
                else
                    mDetSend = " ";
                if (!Lst[0].Equals(""))
                    Lst[0] = Lst[0].Substring(0, Lst[0].Length - 1);
                else
                    Lst[0] = "";
                Lst[1] = mDetSend;
            }
            catch
            {
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return Lst;
        }

        /// <summary>
        /// Returns true when at least one line is posted to AccountID. EXISTS returns one row
        /// holding 1 or 0, and a MySqlException also gives false. The instance's own fields are not
        /// used.
        /// </summary>
        public bool CheckExist(String AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM moneydet WHERE theAccountId = '" + EscapeSql(AccountID) + "');";
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    int exists = reader.GetInt32(0);
                    reader.Close();
                    if (exists == 1)
                        return true;
                    return false;
                }
            }
            catch (MySqlException E)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the net balance of every account that has lines, keyed by account id, except
        /// account '11'. HAVING drops accounts that net to exactly 0, and GROUP BY keeps the keys
        /// unique for Add.
        /// </summary>
        public static Dictionary<String, double> NewYear()
        {
            var dic = new Dictionary<String, double>();
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = @" SELECT ac.accountid,SUM(moneypos) - SUM(moneyneg) AS SS " +
                                              @" FROM accounts AS ac JOIN moneydet AS mdet " +
                                              @" ON ac.accountid = mdet.theaccountid " +
                                              @" WHERE ac.accountid != '11' " +
                                              @" GROUP BY ac.accountid HAVING SS != 0; ";
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    dic.Add(reader.GetValue<String>(0), reader.GetDouble(1));
                }
            }
            catch (MySqlException E)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return dic;
        }

        /// <summary>
        /// Returns false only when both sums are equal to six decimals. Returns true when they differ
        /// and also on error.
        /// </summary>
        public bool CheckMoneyBalance(String AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT IFNULL(SUM(MoneyPos),0),IFNULL(SUM(MoneyNeg),0) AS 'RESULT' FROM moneydet WHERE theAccountId = '" + EscapeSql(AccountID) + "'";
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    // Example: 100.0000001 and 100.0000004 both round to 100 and count as equal,
                    // so the method returns false.
                    if ((Math.Round(reader.GetDouble(0), 6) == Math.Round(reader.GetDouble(1), 6)))
                    {
                        reader.Close();
                        return false;
                    }
                    else
                    {
                        reader.Close();
                        return true;
                    }
                }
            }
            catch (MySqlException E)
            {
            }
            return true;
        }

        /// <summary>
        /// Copies every data field except DetId, so this object keeps its own line number.
        /// </summary>
        public void clone(MoneyDet moneydet)
        {
            this.MoneyId = moneydet.MoneyId;
            this.MoneyDetString = moneydet.MoneyDetString;
            this.MoneyDetType = moneydet.MoneyDetType;
            this.MoneyPos = moneydet.MoneyPos;
            this.MoneyNeg = moneydet.MoneyNeg;
            this.theAccountId = moneydet.theAccountId;
            this.Checks = moneydet.Checks;
            this.invoiceId = moneydet.invoiceId;
        }

        public static List<MoneyDet> RetreiveMoneyDetLessons()
        {
            List<MoneyDet> moneyDetList = new List<MoneyDet>();
            MySQLClass.cmd1.CommandText = @"SELECT d.* " +
                                              @" FROM money AS m JOIN moneydet AS d ON m.moneyid = d.moneyid " +
                                              @" WHERE m.moneytype = 'CarLesson' AND (d.detid = 5 OR d.detid = 7 OR d.detid = 8) " +
                                              @" ORDER BY m.moneyid,DetId;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                MoneyDet moneyDet = new MoneyDet();
                int ordinal = 0;
                moneyDet.MoneyId = reader.GetInt64(ordinal++);
                moneyDet.DetId = reader.GetInt64(ordinal++);
                moneyDet.theAccountId = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetString = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyDetType = reader.GetValue<String>(ordinal++);
                moneyDet.MoneyPos = reader.GetDouble(ordinal++);
                moneyDet.MoneyNeg = reader.GetDouble(ordinal++);
                moneyDet.Checks = reader.GetInt64(ordinal++);
                moneyDet.invoiceId = reader.GetInt64(ordinal++);
                moneyDetList.Add(moneyDet);
            }
            reader.Close();
            return moneyDetList;
        }

        /// <summary>
        /// For each account whose parentid equals accid and that has lines and a non-blank Tel1,
        /// adds "accountString|total|Tel1", where total is positive minus negative. The inner join
        /// leaves out accounts without lines.
        /// </summary>
        public static List<String> ListOfAccTot(String accid)
        {
            List<String> LSt = new List<string>();
            MySqlDataReader reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT accountString,IFNULL(SUM(mdet.moneypos),0)-IFNULL(SUM(mdet.moneyneg),0) AS TOTAL,Tel1 " +
                              " FROM accounts AS ac JOIN moneydet AS mdet " +
                              " ON mdet.theaccountid = ac.accountid " +
                              " WHERE parentid = '" + EscapeSql(accid) + "' " +
                              " GROUP BY accountid;";
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    if (!reader.GetValue<String>(2).Trim().Equals(""))
                    {
                        LSt.Add(reader.GetValue<String>(0) + "|" + reader.GetValue<String>(1) + "|" + reader.GetValue<String>(2));
                    }
                }
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return LSt;
        }

        /// <summary>
        /// Maps each MoneyId to its lines written as JSON-style objects, with lines of the same
        /// voucher joined by commas. Values other than MoneyDetString are inserted without escaping.
        /// </summary>
        public static Dictionary<String, String> GetMoneyDetList(string ids, MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = MySQLClass.cmd1;
            Dictionary<String, String> MoneyStrDic = new Dictionary<string, string>();
            // Blank ids return the empty dictionary without querying.
            if (string.IsNullOrWhiteSpace(ids))
                return MoneyStrDic;
            cmd.CommandText = "SELECT * FROM moneydet where moneyid in (" + EscapeSqlList(ids) + ") ORDER BY moneyid;";
            MySqlDataReader reader = null;
            String StrRtrn = "";
            try
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    StrRtrn =
                         "{" +
                         "\"MoneyId\":" + reader.GetValue<String>(reader.GetOrdinal("MoneyId")) + "," +
                         "\"theAccountId\":\"" + reader.GetValue<String>(reader.GetOrdinal("theAccountId")) + "\"," +
                         "\"MoneyDetString\":\"" + Money.JsonEsc(reader.GetValue<String>(reader.GetOrdinal("MoneyDetString"))) + "\"," +
                         "\"MoneyDetType\":\"" + reader.GetValue<String>(reader.GetOrdinal("MoneyDetType")) + "\"," +
                         "\"MoneyPos\":" + reader.GetValue<String>(reader.GetOrdinal("MoneyPos")) + "," +
                         "\"MoneyNeg\":" + reader.GetValue<String>(reader.GetOrdinal("MoneyNeg")) + "," +
                         "\"Checks\":" + reader.GetValue<String>(reader.GetOrdinal("Checks")) + "," +
                         "\"theInvoiceId\":" + reader.GetValue<String>(reader.GetOrdinal("theInvoiceId")) + "" +
                         "}";
                    // Rows arrive ordered by MoneyId. A voucher already seen gets the new object
                    // appended after a comma, so voucher 7 with two lines maps "7" to {...},{...}.
                    if (MoneyStrDic.ContainsKey(reader.GetValue<String>(reader.GetOrdinal("MoneyId"))))
                    {
                        MoneyStrDic[reader.GetValue<String>(reader.GetOrdinal("MoneyId"))] += "," + StrRtrn;
                    }
                    else
                    {
                        MoneyStrDic.Add(reader.GetValue<String>(reader.GetOrdinal("MoneyId")), StrRtrn);
                    }
                }
            }

            catch (Exception Ex)
            {
                // Any failure shows a message box and returns what was collected so far.
                System.Windows.Forms.MessageBox.Show(Ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return MoneyStrDic;
        }
        /// <summary>
        /// Returns the same objects as GetMoneyDetList, but for all vouchers in one array wrapped
        /// as {"MoneyDet":[...]} and followed by a trailing comma.
        /// </summary>
        public static String GetMoneyDet(string ids)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM moneydet where moneyid in (" + EscapeSqlList(ids) + ") ORDER BY moneyid;";
            MySqlDataReader reader = null;
            String MoneyStr = "";
            String StrRtrn = "";
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    StrRtrn =
                         "{" +
                         "\"MoneyId\":" + reader.GetValue<String>(reader.GetOrdinal("MoneyId")) + "," +
                         "\"theAccountId\":\"" + reader.GetValue<String>(reader.GetOrdinal("theAccountId")) + "\"," +
                         "\"MoneyDetString\":\"" + Money.JsonEsc(reader.GetValue<String>(reader.GetOrdinal("MoneyDetString"))) + "\"," +
                         "\"MoneyDetType\":\"" + reader.GetValue<String>(reader.GetOrdinal("MoneyDetType")) + "\"," +
                         "\"MoneyPos\":" + reader.GetValue<String>(reader.GetOrdinal("MoneyPos")) + "," +
                         "\"MoneyNeg\":" + reader.GetValue<String>(reader.GetOrdinal("MoneyNeg")) + "," +
                         "\"Checks\":" + reader.GetValue<String>(reader.GetOrdinal("Checks")) + "," +
                         "\"theInvoiceId\":" + reader.GetValue<String>(reader.GetOrdinal("theInvoiceId")) +
                         "}" + ",";
                    MoneyStr += StrRtrn;
                }
            }
            catch (Exception Ex)
            {
                System.Windows.Forms.MessageBox.Show(Ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // Each object was written with a trailing comma, and the last one is cut here. With no
            // rows, the result is {"MoneyDet":[]},.
            MoneyStr = MoneyStr.Trim();
            if (!String.IsNullOrWhiteSpace(MoneyStr))
                MoneyStr = MoneyStr.Substring(0, MoneyStr.Length - 1);
            MoneyStr = "{\"MoneyDet\":[" + MoneyStr + "]}" + ",";
            return MoneyStr;
        }

        /// <summary>
        /// Element 0 holds the nine columns of each line, each value followed by a comma, and keeps
        /// the last comma. Element 1 holds one MoneyId per line, so a voucher repeats, without the
        /// trailing comma.
        /// </summary>
        public static object[] ExportMoneyDet()
        {
            object[] objreturn = new object[2];
            string MoneyIdStr = "";
            string NewStr = "";
            // Keeps only lines whose voucher id has no invoicesdata row with itype 'AndMoney' and
            // whose moneytype does not start with Invoice. Rows are ordered newest MoneyId first.
            MySQLClass.cmd1.CommandText = "SELECT mdet.* " + System.Environment.NewLine +
                                          " FROM moneydet AS mdet JOIN money AS m ON m.moneyid = mdet.moneyid " + System.Environment.NewLine +
                                          " LEFT JOIN invoicesdata AS am ON am.theinvoiceid = mdet.moneyid " + System.Environment.NewLine +
                                          @" AND am.itype = 'AndMoney' " + System.Environment.NewLine +
                                          " WHERE IFNULL(am.theinvoiceid,0) = 0 AND ISNULL(am.itype) AND m.moneytype NOT LIKE 'Invoice%' " + System.Environment.NewLine +
                                          " GROUP BY mdet.moneyid,mdet.detid " + System.Environment.NewLine +
                                          " ORDER BY mdet.MoneyId DESC; ";
            MySqlDataReader rTmp = MySQLClass.cmd1.ExecuteReader();
            while (rTmp.Read())
            {
                NewStr += rTmp.GetValue<string>(0) + ",";
                NewStr += rTmp.GetValue<string>(1) + ",";
                NewStr += rTmp.GetValue<string>(2) + ",";
                NewStr += rTmp.GetValue<string>(3) + ",";
                NewStr += rTmp.GetValue<string>(4) + ",";
                NewStr += rTmp.GetValue<string>(5) + ",";
                NewStr += rTmp.GetValue<string>(6) + ",";
                NewStr += rTmp.GetValue<string>(7) + ",";
                NewStr += rTmp.GetValue<string>(8) + ",";

                MoneyIdStr += rTmp.GetValue<string>(0) + ",";
            }
            if (!string.IsNullOrWhiteSpace(MoneyIdStr))
            {
                MoneyIdStr = MoneyIdStr.Substring(0, MoneyIdStr.Length - 1);
            }
            objreturn[0] = NewStr;
            objreturn[1] = MoneyIdStr;
            rTmp.Close();
            return objreturn;
        }
        /// <summary>
        /// Creates the table only if it does not exist. Its column order is the one every
        /// positional reader here assumes, and the MyISAM composite key numbers DetId separately
        /// per MoneyId.
        /// </summary>
        public static String StrQuery =
               "CREATE TABLE IF NOT EXISTS MoneyDet (MoneyId BIGINT," +
                                                    "DetId BIGINT AUTO_INCREMENT," +
                                                    "theAccountId VARCHAR(30)," +
                                                    "MoneyDetString VARCHAR(300)," +
                                                    "MoneyDetType VARCHAR(300) DEFAULT ''," +
                                                    "MoneyPos DOUBLE," +
                                                    "MoneyNeg DOUBLE," +
                                                    "Checks BIGINT," +
                                                    "theInvoiceId BIGINT," +
                                                    "PRIMARY KEY(MoneyId,DetId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}
