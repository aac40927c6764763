/*
 * Stores and queries the lines of money records in the MySQL moneydet table. Each line carries an
 * account id, a text, a type, a positive and a negative amount, a check count and an invoice id,
 * and is keyed by the pair MoneyId/DetId. Static methods build SQL text and run it on a shared
 * command, mostly MySQLClass.Localcmd. They either map result rows into MoneyDet objects by column
 * position or sum the amounts into account balances returned as strings. Instance methods insert,
 * update or delete the line the object describes, and writes are copied to the query log when
 * Vars.SaveQueries is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Common;
using MySql.Data.MySqlClient;
using CydeLio.Global;
using CydeLio.Classes.Database;
using System.Data;

namespace CydeLio.Classes
{
    /// <summary>
    /// Serializable and ICloneable: Clone gives a memberwise copy including DetId, while the
    /// clone(MoneyDet) method further down copies every field except DetId.
    /// </summary>
    [Serializable]
    public class MoneyDet : ICloneable
    {
        /// <summary>
        /// First half of the primary key; the constructor sets -1, so a caller must assign the real
        /// money record id before insert, which writes this value as given.
        /// </summary>
        public long MoneyId { get; set; }
        /// <summary>
        /// Second half of the key, an AUTO_INCREMENT column; insert overwrites it with the id the
        /// server generated, and update and the per-row deletes match on it.
        /// </summary>
        public long DetId { get; set; }
        public string MoneyDetString { get; set; }
        public string MoneyDetType { get; set; }
        /// <summary>
        /// Amounts on the positive side; every balance query in this class nets them as
        /// SUM(MoneyPos) - SUM(MoneyNeg).
        /// </summary>
        public Double MoneyPos { get; set; }
        public Double MoneyNeg { get; set; }
        /// <summary>
        /// Left null by the constructor; EscapeValue passes null through, and C# string
        /// concatenation turns null into an empty text, so an unset account is written as ''.
        /// </summary>
        public string theAccountId { get; set; }
        public long Checks { get; set; }
        /// <summary>
        /// Maps to the column theInvoiceId, not invoiceId.
        /// </summary>
        public long invoiceId { get; set; }




        /// <summary>
        /// Cash, Check and Minus are constants reachable as MoneyDet.MoneyDetType_X; Car, Student,
        /// Trainer and Box are instance fields, so reading them needs an object.
        /// </summary>
        public const string MoneyDetType_CASH = "Cash";
        public const string MoneyDetType_CHECK = "Check";
        public string MoneyDetType_CAR = "Car";
        public string MoneyDetType_STUDENT = "Student";
        public string MoneyDetType_TRAINER = "Trainer";
        public string MoneyDetType_BOX = "Box";
        public const string MoneyDetType_MINUS = "Minus";

        /// <summary>
        /// Sets the key to -1/-1 and the texts to empty, so a new object is recognizable as not yet
        /// stored; theAccountId stays null.
        /// </summary>
        public MoneyDet()
        {
            this.MoneyId = -1;
            DetId = -1;
            Checks = 0;
            invoiceId = 0;
            MoneyDetType = "";
            MoneyDetString = "";

        }


        /// <summary>
        /// The column order here is the order every positional reader in this class relies on:
        /// MoneyId, DetId, theAccountId, MoneyDetString, MoneyDetType, MoneyPos, MoneyNeg, Checks,
        /// theInvoiceId. With MyISAM, an AUTO_INCREMENT column placed second in a multi-column key
        /// is numbered per value of the first column, so DetId counts 1, 2, 3 within each MoneyId.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS MoneyDet (" +
    "MoneyId BIGINT," +
     "DetId BIGINT AUTO_INCREMENT," +
    "theAccountId VARCHAR(30)," +
    "MoneyDetString VARCHAR(300)," +
    "MoneyDetType VARCHAR(300) DEFAULT ''," +
    "MoneyPos DOUBLE," +
    "MoneyNeg DOUBLE," +
    "Checks BIGINT," +
     "theInvoiceId BIGINT," +
    "PRIMARY KEY(MoneyId,DetId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        /// <summary>
        /// Escapes quotes and backslashes via MySqlHelper.EscapeString so a text can sit inside a
        /// single-quoted SQL literal; numbers elsewhere in this class are concatenated without it.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Net balance of one account over the money records dated from date1 to date2 inclusive,
        /// returned as text. For example, lines with pos 100/neg 30 and pos 0/neg 20 give sums 100
        /// and 50, so the result is "50".
        /// </summary>
        public static string CalcMoney(string AccID, string date1, string date2)
        {
            MySqlDataReader result = null;
            // Shares the single Localcmd, so the reader must be closed before any other method
            // reuses that command.
            MySqlCommand tCmd = MySQLClass.Localcmd;
            try
            {
                // The subquery picks money records by their DATE(moneydate), and only lines of
                // those records are summed; there is no IFNULL, so with no matching lines the sum
                // is NULL.
                tCmd.CommandText = "SELECT SUM(moneypos)-SUM(moneyneg) AS 'Total' FROM moneydet WHERE theaccountid = '" + EscapeValue(AccID) + "' " +
                                "AND moneyid  IN(SELECT moneyid FROM money  WHERE DATE(moneydate) BETWEEN DATE('" + EscapeValue(date1) + "') AND DATE('" + EscapeValue(date2) + "'))";

                result = tCmd.ExecuteReader();

                // An aggregate without GROUP BY always yields one row, so Read normally succeeds.
                if (result.Read())
                {
                    string returnVal = result.GetValue<string>(0);
                    result.Close();
                    return returnVal;
                }
                result.Close();
            }
            catch
            {
            }
            finally { result?.Close(); }
            // Reached when the query throws or no row comes back; callers get an empty string
            // instead of a number.
            return "";
        }

        /// <summary>
        /// Net balance of an account, optionally limited by comparing moneyid with PayID using the
        /// operator text in condition, which goes into the SQL verbatim. For example, condition
        /// "&lt;", PayID "40" and Mid "37" sum the lines with moneyid &lt; '40' AND moneyid !=
        /// '37'.
        /// </summary>
        public static string CalcMoney(string AccID, string PayID, string Mid, string condition)
        {
            MySqlDataReader result = null;
            MySqlCommand tCmd = MySQLClass.Localcmd;
            try
            {
                // When PayID is "0" both the comparison and the Mid exclusion are dropped, giving
                // the account's full balance.
                tCmd.CommandText = "Select Sum(moneypos)-Sum(moneyneg) As 'Total' From moneydet where theaccountid='" + EscapeValue(AccID) + "' " + (PayID == "0" ? "" : " AND moneyid " + condition + " '" + EscapeValue(PayID) + "' AND moneyid !='" + EscapeValue(Mid) + "' ") + " ;";


                result = tCmd.ExecuteReader();

                if (result.Read())
                {
                    string returnVal = result.GetValue<string>(0);
                    result.Close();
                    return returnVal;
                }
                result.Close();
            }
            catch
            {

            }
            finally { result?.Close(); }
            return "";
        }

        /// <summary>
        /// Full net balance of one account, with no date or record filter.
        /// </summary>
        public static string CalcMoney(string AccID)
        {
            MySqlDataReader result = null;
            MySqlCommand tCmd = MySQLClass.Localcmd;
            try
            {
                // IFNULL makes an account with no lines return 0 instead of NULL.
                tCmd.CommandText = "Select IFNULL(Sum(moneypos)-Sum(moneyneg),0) As 'Total' From moneydet where theaccountid='" + EscapeValue(AccID) + "' ;";

                result = tCmd.ExecuteReader();

                if (result.Read())
                {
                    string returnVal = result.GetValue<string>(0);
                    result.Close();
                    return returnVal;
                }
                result.Close();
            }
            catch
            {
            }
            finally { result?.Close(); }
            return "";
        }

        /// <summary>
        /// Empties the table and resets AUTO_INCREMENT in one command text, so both statements must
        /// run together.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "DELETE FROM moneydet;ALTER TABLE moneydet AUTO_INCREMENT = 1;";
                MySQLClass.Localcmd.ExecuteNonQuery();
                // The log entry is written only after the statements succeeded; a MySqlException
                // gives false, and any other exception propagates to the caller.
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText);
                }
                return true;
            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Number of lines in the table; there is no try block, so a query error propagates to the
        /// caller.
        /// </summary>
        public static long getCountofMoneyDet()
        {
            long ret = 0;
            MySQLClass.Localcmd.CommandText = "select count(*) FROM moneydet;";
            MySqlDataReader result = MySQLClass.Localcmd.ExecuteReader();

            // COUNT(*) yields one row, so the loop runs once and ret takes its value.
            while (result.Read())
            {
                ret = result.GetInt64(0);
            }
            result.Close();
            return ret;
        }

        /// <summary>
        /// Every field is a value type or a string, so the memberwise copy is independent of the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Loads one line by its full key, or returns null when no row matches.
        /// </summary>
        public static MoneyDet retreiveMoneyDet(long MoneyID, int DetID)
        {
            MoneyDet mdet = null;
            // Both ids are numbers, so they are concatenated without quotes or escaping.
            MySQLClass.Localcmd.CommandText = "SELECT * FROM moneydet WHERE MoneyId = " + MoneyID + " AND DetId = " + DetID + " LIMIT 1;";
            MySqlDataReader result = MySQLClass.Localcmd.ExecuteReader();
            if (result.Read())
            {
                mdet = new MoneyDet();
                int counter = 0;
                // Positional reads follow the column order of StrQuery; a table with another order
                // would fill the wrong fields.
                mdet.MoneyId = result.GetInt64(counter++);
                mdet.DetId = result.GetInt64(counter++);
                mdet.theAccountId = result.GetValue<string>(counter++);
                mdet.MoneyDetString = result.GetValue<string>(counter++);
                mdet.MoneyDetType = result.GetValue<string>(counter++);

                mdet.MoneyPos = result.GetDouble(counter++);
                mdet.MoneyNeg = result.GetDouble(counter++);
                mdet.Checks = result.GetInt64(counter++);
                mdet.invoiceId = result.GetInt64(counter++);
            }
            result.Close();
            return mdet;
        }

        /// <summary>
        /// ////////وظيفته إرجاع التفاصيل حسب الحساب وعدد من الحسابات إذا طلب ذلك
        /// </summary>
        public static MoneyDet retreiveMoneyDet(string AccId, string MoneyId = "")
        {
            // Returns the first line of the account that belongs to a money record whose MoneyType
            // is the name of MoneyType.ImptMoney. A non-empty MoneyId narrows it to that record,
            // and the result is null when nothing matches.
            MoneyDet mdet = null;
            MySQLClass.Localcmd.CommandText = " SELECT moneydet.* FROM moneydet JOIN money ON money.MoneyId = moneydet.MoneyId  WHERE theAccountId = '" + EscapeValue(AccId) + "' AND money.MoneyType = '" + Global.Enums.MoneyType.ImptMoney.ToString() + "' " + (MoneyId.Equals("") ? "" : " AND moneydet.MoneyId= '" + EscapeValue(MoneyId) + "' ") + " LIMIT 1;";

            // SELECT moneydet.* limits the row to moneydet's own columns, so the positional reads
            // below still line up despite the join.
            MySqlDataReader result = MySQLClass.Localcmd.ExecuteReader();

            if (result.Read())
            {
                mdet = new MoneyDet();
                int counter = 0;
                mdet.MoneyId = result.GetInt64(counter++);
                mdet.DetId = result.GetInt64(counter++);
                mdet.theAccountId = result.GetValue<string>(counter++);
                mdet.MoneyDetString = result.GetValue<string>(counter++);
                mdet.MoneyDetType = result.GetValue<string>(counter++);
                mdet.MoneyPos = result.GetDouble(counter++);
                mdet.MoneyNeg = result.GetDouble(counter++);
                mdet.Checks = result.GetInt64(counter++);
                mdet.invoiceId = result.GetInt64(counter++);
            }
            result.Close();
            return mdet;
        }


        /// <summary>
        /// Returns [sum of positive, sum of negative] as strings, converted by currency, or
        /// {"0","0"} when nothing is found or the query fails. Blank FDate drops the date filter,
        /// and when FDate is set, EDate is used as the end of the range.
        /// </summary>
        public static string[] getPosAndNegMoney(string AccountId , string FDate = "", string EDate = "", bool divide = false ,bool withchild  = false, string CurrVal = null, string CurrId = null, string Exclude = "")
        {
           string condition = " acc.accountid = '" + EscapeValue(AccountId) + "' "; 

            // For an account whose type is "2", the filter moves from the account itself to its
            // children. With withchild it matches every account whose parentid starts with
            // AccountId; otherwise it matches only accounts whose parentid equals it.
            if(Accounts.RetreiveAccountType(AccountId) == "2")
            {
            if(withchild)
            {
                    condition = " acc.parentid LIKE '" + EscapeValue(AccountId) + "%' ";
            }
            else
            {
                    condition = " acc.parentid = '" + EscapeValue(AccountId) + "' ";
                }
            }

            if(!string.IsNullOrWhiteSpace(Exclude))
            {
                // Exclude is appended as it stands inside NOT IN(...), so callers must pass a
                // ready SQL list such as '101','102'.
                condition = condition + " AND acc.accountid NOT IN(" + Exclude + ") ";
            }

            string[] resArr = { "0", "0" };
           MySqlDataReader res = null;
            try
            {
                // By default an amount is divided by the record's own currval when the record's
                // currency is the account's default currency, and otherwise by that default
                // currency's rate from the currency table. For example, moneypos 150 with m.currid
                // = acc.defcurr and m.currval 1.5 gives 100.
                string moneyPos = "IF(m.currid = acc.defcurr, moneypos/m.currval,moneypos/curr.currval)";
                string moneyNeg = "IF(m.currid = acc.defcurr, moneyneg/m.currval,moneyneg/curr.currval)";
                // Only when both CurrId and CurrVal are given: records already in CurrId use their
                // own rate, and every other record is divided by CurrVal.
                if (!string.IsNullOrEmpty(CurrId) && !string.IsNullOrEmpty(CurrVal))
                {
                    moneyPos = " IF(m.Currid=" + CurrId + ",d.MoneyPos/m.currval,d.MoneyPos/" + CurrVal + ") ";
                    moneyNeg = " IF(m.Currid=" + CurrId + ",d.MoneyNeg/m.currval,d.MoneyNeg/" + CurrVal + ") ";
                }

                // The currency join maps a defcurr of 0 to currency 1, so accounts without a
                // default currency still join a rate row; IFNULL turns empty sums into 0.
                MySQLClass.Localcmd.CommandText = "SELECT IFNULL(SUM(" + moneyPos + "),0) , IFNULL(SUM(" + moneyNeg + "),0) " + Environment.NewLine +
                    "FROM money AS m JOIN moneydet AS d ON d.moneyid = m.moneyid " + Environment.NewLine +
                    "JOIN accounts AS acc ON acc.accountid = d.theaccountid  " + Environment.NewLine +
                    "JOIN currency AS curr ON curr.currid = IF(acc.defcurr =0,1,acc.defcurr) " + Environment.NewLine +
                    " WHERE " + condition + " " + Environment.NewLine + 
                    (string.IsNullOrWhiteSpace(FDate) ? "" : " AND DATE(m.moneydate) BETWEEN DATE('" + EscapeValue(FDate) + "') AND DATE('" + EscapeValue(EDate) + "') ");

                res = MySQLClass.Localcmd.ExecuteReader();

                // Values are read as text, so callers parse the two strings themselves.
                if (res.Read())
                {
                    resArr[0] = res.GetValue<string>(0);
                    resArr[1] = res.GetValue<string>(1);
                }
            }
            catch (Exception ex)
            {
            }
            finally { res?.Close(); }
            return resArr;
        }

        /// <summary>
        /// ////////........وظيفته أرجاع جميع التفاصيل حسب كود الحساب
        /// </summary>
        public static List<MoneyDet> retreiveMoneyDetList(long MoneyID, MySqlCommand cmd1, string Table1 = "moneydet", long logid = 0)
        {
            // Runs on the caller's command, so the caller chooses the connection. Table1 lets the
            // same read target another table with this layout, and rows come back ordered by
            // DetId.
            List<MoneyDet> mdetList = new List<MoneyDet>();
            // When logid > 0, only rows of that log id are read; the target table is then expected
            // to hold an extra column right after MoneyId.
            cmd1.CommandText = "SELECT * FROM " + Table1 + " WHERE MoneyId = " + MoneyID + (logid > 0 ? " AND logid = '" + logid + "' " : " ") + " ORDER BY DetId";
            MySqlDataReader result = cmd1.ExecuteReader();
            while (result.Read())
            {
                MoneyDet mdet = new MoneyDet();
                int counter = 0;
                mdet.MoneyId = result.GetInt64(counter++);
                // Skips that extra column at position 1 so DetId and the rest are read from the
                // right positions.
                if (logid > 0)
                {
                    counter++;
                }
                mdet.DetId = result.GetInt64(counter++);
                mdet.theAccountId = result.GetValue<string>(counter++);
                mdet.MoneyDetString = result.GetValue<string>(counter++);
                mdet.MoneyDetType = result.GetValue<string>(counter++);
                mdet.MoneyPos = result.GetDouble(counter++);
                mdet.MoneyNeg = result.GetDouble(counter++);
                mdet.Checks = result.GetInt64(counter++);
                mdet.invoiceId = result.GetInt64(counter++);
                mdetList.Add(mdet);

            }
            result.Close();
            return mdetList;
        }

        /// <summary>
        /// ////////وظيفته أرجاع تفاصيل تتعلق بعددينفس الفاتورة
        /// </summary>
        public static List<MoneyDet> retreiveMoneyDetListByInvoiceId(long InvoiceID)
        {
            // Uses MySQLClass.cmd3 rather than Localcmd.
            List<MoneyDet> mdetList = new List<MoneyDet>();
            MySqlCommand tCmd = MySQLClass.cmd3;
            // Only lines of the invoice whose MoneyDetType begins with the 'dofaa' prefix are
            // returned, ordered by DetId.
            tCmd.CommandText = "SELECT * FROM moneydet WHERE theInvoiceId = '" + InvoiceID + "' AND MoneyDetType like 'dofaa%' ORDER BY DetId";
            MySqlDataReader result = tCmd.ExecuteReader();
            while (result.Read())
            {
                MoneyDet mdet = new MoneyDet();
                int counter = 0;
                mdet.MoneyId = result.GetInt64(counter++);
                mdet.DetId = result.GetInt64(counter++);
                mdet.theAccountId = result.GetValue<string>(counter++);
                mdet.MoneyDetString = result.GetValue<string>(counter++);
                mdet.MoneyDetType = result.GetValue<string>(counter++);
                mdet.MoneyPos = result.GetDouble(counter++);
                mdet.MoneyNeg = result.GetDouble(counter++);
                mdet.Checks = result.GetInt64(counter++);
                mdet.invoiceId = result.GetInt64(counter++);
                mdetList.Add(mdet);

            }
            result.Close();
            return mdetList;
        }

        /// <summary>
        /// MoneyId of the first line carrying this invoice id, or 0 when none does; there is no
        /// ORDER BY, so with several matching lines the server decides which one comes first.
        /// </summary>
        public static long retreiveMoneyIdByInvoiceId(long InvoiceID)
        {
            long mdetMoneyId = 0;
            MySQLClass.Localcmd.CommandText = "SELECT MoneyId FROM moneydet WHERE theInvoiceId = '" + InvoiceID + "';";
            MySqlDataReader result = MySQLClass.Localcmd.ExecuteReader();
            if (result.Read())
            {
                mdetMoneyId = result.GetInt64(0);
            }
            result.Close();
            return mdetMoneyId;
        }

        /// <summary>
        /// Deletes the lines of a money record through the caller's command and returns false on
        /// any exception.
        /// </summary>
        public static bool deleteMoneyDetList(long MoneyID, MySqlCommand cmd1,string theAccountID = "",string Table = "moneydet")
        {
            try
            {
                // With an empty theAccountID every line of the record goes; otherwise only that
                // account's lines. The account filter is written with the moneydet. prefix.
                cmd1.CommandText = "DELETE FROM " + Table + " WHERE MoneyId = '" + MoneyID + "' " + (theAccountID.Equals("") ? "" : " AND moneydet.theAccountID = '" + EscapeValue(theAccountID) + "' ") + ";";


                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(cmd1.CommandText);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        ///  ///////وظيفتها إضافة تفاصيل الحساب الى قاعدة البيانات وأرجاع كود التفاصيل
        /// </summary>
        public void insert(MySqlCommand cmd1,string Table="moneydet")
        {
            try
            {
                // DetId is left out of the column list so AUTO_INCREMENT assigns it. Numbers are
                // concatenated with their default ToString, and theInvoiceId receives invoiceId.
                cmd1.CommandText = "INSERT INTO " + Table + "(MoneyId,theAccountId,MoneyDetString,MoneyDetType,MoneyPos,MoneyNeg,Checks,theInvoiceId) " +
                                                "VALUES ('" + this.MoneyId
                                                + "','" + EscapeValue(theAccountId)
                                                + "','" + EscapeValue(MoneyDetString)
                                                + "','" + EscapeValue(MoneyDetType)
                                                + "'," + MoneyPos
                                                + "," + MoneyNeg 
                                                + "," + Checks 
                                                + "," + invoiceId + ");";

                // The SELECT is appended to the same command text so it runs on the same
                // connection right after the INSERT; LAST_INSERT_ID is tracked per connection.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The INSERT yields no result set, so ExecuteScalar returns the SELECT's single
                // value, which becomes this object's DetId.
                DetId = Convert.ToInt64(cmd1.ExecuteScalar());

                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(cmd1.CommandText);
                }
            }
            catch
            {
                // Rethrows unchanged, so insert failures reach the caller, unlike update and the
                // deletes, which return false.
                throw;
            }
        }

        /// <summary>
        /// /////وظيفتها تحديث الحساب
        /// </summary>
        public bool update()
        {
            try
            {
                // Writes every non-key field back to the row matched by both MoneyId and DetId, so
                // both must come from a stored row (a retreive call or insert). Numbers are quoted
                // and left to MySQL to convert, and a MySqlException gives false.
                MySQLClass.Localcmd.CommandText = " UPDATE moneydet SET "
                    + " theAccountId = '" + EscapeValue(theAccountId)
                    + "',  MoneyDetString = '" + EscapeValue(MoneyDetString)
                    + "', MoneyDetType = '" + EscapeValue(MoneyDetType)
                            + "', MoneyPos = '" + MoneyPos
                            + "', MoneyNeg = '" + MoneyNeg
                            + "', Checks = '" + Checks.ToString()
                               + "', theInvoiceId = '" + invoiceId.ToString()

                    + "'  WHERE MoneyId = '" + MoneyId
                    + "'  AND DetId = '" + DetId + "';";

                MySQLClass.Localcmd.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText);
                }
                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Renames an account on every line that carries this object's current theAccountId, not
        /// only on this line.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                // For example, with theAccountId "1201" and AccountID "1205", every row holding
                // 1201 becomes 1205; the WHERE clause reads the old value, so the field must not
                // be changed beforehand.
                MySQLClass.Localcmd.CommandText = "UPDATE moneydet SET theAccountId = '" + EscapeValue(AccountID) + "'" +
                                                   " WHERE theAccountId = '" + EscapeValue(this.theAccountId) + "';";

                MySQLClass.Localcmd.ExecuteNonQuery();

                // The object is updated only after the SQL succeeded, so on failure it keeps the
                // old id.
                theAccountId = AccountID;
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText);
                }
                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;

        }


        /// <summary>
        /// Same delete as DeleteByMoneyId but static, without the query log, and it returns false
        /// for any exception type.
        /// </summary>
        public static bool DeleteMoneyDetByMoneyID_Rent(string MoneyId)
        {
            MySQLClass.Localcmd.CommandText = " Delete From moneydet WHERE moneyId = '" + EscapeValue(MoneyId) + "' ;";
            try
            {
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// //////وظيفتها الحذف حسب كود الحساب
        /// </summary>
        public bool DeleteByMoneyId(string MoneyId)
        {
            // Uses only its parameter, which hides the MoneyId property, so it deletes every line
            // of the given record, whatever this object holds.
            try
            {
                MySQLClass.Localcmd.CommandText = " Delete From moneydet WHERE moneyId = '" + EscapeValue(MoneyId) + "' ;";

                MySQLClass.Localcmd.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText);
                }
                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }

        /// <summary>
        /// //////وظيفتها الحذف حسب كود التفاصبل
        /// </summary>
        public bool DeleteByDetId(string DetId)
        {
            try
            {
                // Matches on DetId alone; since DetId is numbered per MoneyId, the same value can
                // exist in several money records, and all of those rows are removed.
                MySQLClass.Localcmd.CommandText = " Delete From moneydet WHERE DetId = '" + EscapeValue(DetId) + "' ;";

                MySQLClass.Localcmd.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText);
                }
                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }

        /// <summary>
        /// //////وظيفتها الحذف حسب كود الحساب وكود التفاصيل
        /// </summary>
        public static bool DeleteByMoneyIdDetId(string MoneyId, string DetId)
        {
            try
            {
                // Matches both key columns, so at most one line is removed.
                MySQLClass.Localcmd.CommandText = " Delete From moneydet WHERE moneyid = '" + EscapeValue(MoneyId) + "' and DetId = '" + EscapeValue(DetId) + "' ;";

                MySQLClass.Localcmd.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(MySQLClass.Localcmd.CommandText);
                }
                return true;
            }
            catch (MySqlException ex)
            {
            }

            return false;
        }

        /// <summary>
        /// /////////وظيفتها فحص في حال كان الحساب موجود في جدول التفاصيل
        /// </summary>
        public bool CheckExist(string AccountID)
        {
            try
            {
                // EXISTS yields one row holding 1 or 0, so HasRows is true whenever the query
                // runs; any MySqlException leads to false.
                MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM moneydet WHERE theAccountId = '" + EscapeValue(AccountID) + "');";
                MySqlDataReader MyReader2 = MySQLClass.Localcmd.ExecuteReader();
                if (MyReader2.HasRows)
                {
                    MyReader2.Read();
                    int returnval = MyReader2.GetInt32(0);
                    MyReader2.Close();
                    if (returnval == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        public static Dictionary<string, double> NewYear()
        {
           Dictionary<string, double> result = new Dictionary<string, double>();

            MySqlDataReader MyReader = null;
            try
            {
                // Net balance of every account except '11' that has lines, keeping only nonzero
                // totals; GROUP BY accountid makes each key unique, so Add does not meet
                // duplicates.
                MySQLClass.Localcmd.CommandText = " SELECT ac.accountid,SUM(moneypos) - SUM(moneyneg) AS SS " +
                                          " FROM accounts AS ac JOIN moneydet AS mdet " +
                                          " ON ac.accountid = mdet.theaccountid " +
                                          " WHERE ac.accountid != '11' " +
                                          " GROUP BY ac.accountid HAVING SS != 0; ";


                // On a MySqlException mid-read, the entries collected so far are still returned.
                MyReader = MySQLClass.Localcmd.ExecuteReader();
                while (MyReader.Read())
                { result.Add(MyReader.GetValue<string>(0), MyReader.GetDouble(1)); }
            }
            catch (MySqlException ex)
            {
            }
            finally { MyReader?.Close(); }
            return result;
        }

        /// <summary>
        /// Returns true when the account's positive and negative sums differ, meaning a balance
        /// remains, and also when the query fails.
        /// </summary>
        public bool CheckMoneyBalance(string AccountID)
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT IFNULL(SUM(MoneyPos),0),IFNULL(SUM(MoneyNeg),0) AS 'RESULT' FROM moneydet WHERE theAccountId = '" + EscapeValue(AccountID) + "'";
                MySqlDataReader MyReader2 = MySQLClass.Localcmd.ExecuteReader();
                if (MyReader2.HasRows)
                {
                    MyReader2.Read();
                    // Rounding to six decimals hides floating-point noise: 0.1 + 0.2 summed as
                    // 0.30000000000000004 against 0.3 counts as equal, giving false.
                    if (Math.Round(MyReader2.GetDouble(0), 6) ==
                        Math.Round(MyReader2.GetDouble(1), 6))
                    {
                        MyReader2.Close();
                        return false;
                    }
                    else
                    {
                        MyReader2.Close();
                        return true;
                    }
                }
            }
            catch (MySqlException ex)
            {
            }
            return true;
        }

        /// <summary>
        /// Copies every field but DetId into this object, so it keeps its own key part.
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
            List<MoneyDet> mdetList = new List<MoneyDet>();
            // Returns the lines with DetId 5, 7 or 8 of money records whose type is 'CarLesson',
            // ordered by record and then DetId.
            MySQLClass.Localcmd.CommandText = "SELECT d.* " +
                                        " FROM money AS m JOIN moneydet AS d ON m.moneyid = d.moneyid " +
                                        " WHERE m.moneytype = 'CarLesson'" +
                                        " AND (d.detid = 5 OR d.detid = 7 OR d.detid = 8) " +
                                        " ORDER BY m.moneyid,DetId;";
            MySqlDataReader result = MySQLClass.Localcmd.ExecuteReader();
            while (result.Read())
            {
                MoneyDet mdet = new MoneyDet();
                int counter = 0;

                mdet.MoneyId = result.GetInt64(counter++);
                mdet.DetId = result.GetInt64(counter++);
                mdet.theAccountId = result.GetValue<string>(counter++);
                mdet.MoneyDetString = result.GetValue<string>(counter++);
                mdet.MoneyDetType = result.GetValue<string>(counter++);
                mdet.MoneyPos = result.GetDouble(counter++);
                mdet.MoneyNeg = result.GetDouble(counter++);
                mdet.Checks = result.GetInt64(counter++);
                mdet.invoiceId = result.GetInt64(counter++);
                mdetList.Add(mdet);
            }
            result.Close();
            return mdetList;

        }


        public static List<string> ListOfAccTot(string accid)
        {
            List<string> list = new List<string>();

            MySqlDataReader MyReader = null;
            try
            {
                // One row per direct child account of accid that has at least one line, since the
                // inner join drops children without lines; totals are net balances.
                MySQLClass.Localcmd.CommandText = "SELECT accountString,IFNULL(SUM(mdet.moneypos),0)-IFNULL(SUM(mdet.moneyneg),0) AS TOTAL," +
                                                    "Tel1  FROM accounts AS ac JOIN moneydet AS mdet ON mdet.theaccountid = ac.accountid " +
                                                    " WHERE parentid = '" + EscapeValue(accid) + "' " +
                                                    " GROUP BY accountid;";

                MyReader = MySQLClass.Localcmd.ExecuteReader();



                while (MyReader.Read())
                {
                    // Children with a blank Tel1 are skipped; each entry is
                    // "accountString|total|Tel1", for example "name|250|tel".
                    if (!MyReader.GetValue<string>(2).Trim().Equals(""))
                    {
                        list.Add(MyReader.GetValue<string>(0) + "|" + MyReader.GetValue<string>(1) + "|" + MyReader.GetValue<string>(2));
                    }
                }
            }
            catch
            {
            }
            finally { MyReader?.Close(); }
            return list;
        }

        public static Dictionary<string, string> GetMoneyDetList(string ids, MySqlCommand cmd = null)
        {
            // Falls back to Localcmd when no command is given.
            if (cmd == null)
            {
                cmd = MySQLClass.Localcmd;
            }
            Dictionary<string, string> listAcc = new Dictionary<string, string>();
            // Blank ids return an empty dictionary before the command is touched.
            if (string.IsNullOrWhiteSpace(ids))
            { return listAcc; }

            // ids is placed inside IN(...) as given, so it must already be a comma-separated list
            // of ids.
            cmd.CommandText = "SELECT * FROM moneydet where moneyid in (" + ids + ") ORDER BY moneyid;";

            MySqlDataReader rowsAcc = null;

            string recAcc = "";
            try
            {

                rowsAcc = cmd.ExecuteReader();


                while (rowsAcc.Read())
                {
                    // Builds one JSON object per line without DetId; only MoneyDetString passes
                    // through Money.JsonEsc, and the other texts are inserted as they are.
                    recAcc = "{\"MoneyId\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyId"))
                        + ",\"theAccountId\":\"" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("theAccountId"))
                        + "\",\"MoneyDetString\":\"" + Money.JsonEsc(rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyDetString")))
                        + "\",\"MoneyDetType\":\"" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyDetType"))
                        + "\",\"MoneyPos\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyPos"))
                        + ",\"MoneyNeg\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyNeg"))
                        + ",\"Checks\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("Checks"))
                        + ",\"theInvoiceId\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("theInvoiceId"))
                        + "}";

                    // Lines of the same record are joined with commas under their MoneyId, e.g.
                    // record 7 with two lines maps to "{...},{...}" with no surrounding brackets.
                    if (listAcc.ContainsKey(rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyId"))))
                    {

                        listAcc[rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyId"))] += "," + recAcc;
                    }
                    else
                    {
                        listAcc.Add(rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyId")), recAcc);
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and the dictionary built so far is returned.
                MessageBox.Show(ex.Message);
            }
            finally { rowsAcc?.Close(); }

            return listAcc;
        }

        public static string GetMoneyDet(string ids)
        {
            // Unlike GetMoneyDetList there is no check for blank ids, and only Localcmd is used.
            MySQLClass.Localcmd.CommandText = "SELECT * FROM moneydet where moneyid in (" + ids + ") ORDER BY moneyid;";

            MySqlDataReader rowsAcc = null;

            string str = "";
            try
            {

                rowsAcc = MySQLClass.Localcmd.ExecuteReader();


                while (rowsAcc.Read())
                {

                    // Every object is followed by a comma, and the last one is removed after the
                    // loop.
                    str += "{\"MoneyId\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyId"))
                        + ",\"theAccountId\":\"" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("theAccountId"))
                        + "\",\"MoneyDetString\":\"" + Money.JsonEsc(rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyDetString")))
                        + "\",\"MoneyDetType\":\"" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyDetType"))
                        + "\",\"MoneyPos\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyPos"))
                        + ",\"MoneyNeg\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("MoneyNeg"))
                        + ",\"Checks\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("Checks"))
                        + ",\"theInvoiceId\":" + rowsAcc.GetValue<string>(rowsAcc.GetOrdinal("theInvoiceId"))
                        + "},";

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally { rowsAcc?.Close(); }

            // Trim keeps the last character a comma, so cutting one character removes exactly that
            // trailing comma.
            str = str.Trim();

            if (!string.IsNullOrWhiteSpace(str))
            {

                str = str.Substring(0, str.Length - 1);
            }

            // The result always ends with a comma; with no rows it is {"MoneyDet":[]}, so several
            // sections can be concatenated by the caller.
            str = "{\"MoneyDet\":[" + str + "]},";
            return str;
        }

        /// <summary>
        /// Exports the lines of money records whose type does not start with 'Invoice' and that
        /// have no 'AndMoney' entry in invoicesdata, newest MoneyId first.
        /// </summary>
        public static Object[] ExportMoneyDet()
        {
            Object[] rt = new Object[2];
            string ids = "";
            string searched = "";

            // The LEFT JOIN plus the null checks keep only records without a matching invoicesdata
            // row, and GROUP BY on the key pair collapses rows the join duplicated.
            MySQLClass.Localcmd.CommandText = "SELECT mdet.* " + Environment.NewLine +
                                       " FROM moneydet AS mdet JOIN money AS m ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                                       " LEFT JOIN invoicesdata AS am ON am.theinvoiceid = mdet.moneyid " + Environment.NewLine +
                                       " AND am.itype = 'AndMoney' " + Environment.NewLine +
                                       " WHERE IFNULL(am.theinvoiceid,0) = 0 AND ISNULL(am.itype) AND m.moneytype NOT LIKE 'Invoice%' " + Environment.NewLine +
                                       " GROUP BY mdet.moneyid,mdet.detid " + Environment.NewLine +
                                       " ORDER BY mdet.MoneyId DESC; ";


            MySqlDataReader rows = MySQLClass.Localcmd.ExecuteReader();

            while (rows.Read())
            {
                // rt[0] gets all nine columns of each row, comma-separated, and keeps its trailing
                // comma.
                searched += rows.GetValue<string>(0) + ",";
                searched += rows.GetValue<string>(1) + ",";
                searched += rows.GetValue<string>(2) + ",";
                searched += rows.GetValue<string>(3) + ",";
                searched += rows.GetValue<string>(4) + ",";
                searched += rows.GetValue<string>(5) + ",";
                searched += rows.GetValue<string>(6) + ",";
                searched += rows.GetValue<string>(7) + ",";
                searched += rows.GetValue<string>(8) + ",";
                // rt[1] gets one MoneyId per line, so a record with three lines appears three
                // times.
                ids += rows.GetValue<string>(0) + ",";
            }
            if (!string.IsNullOrWhiteSpace(ids))
            {
                // Only ids loses its trailing comma; searched is returned as built.
                ids = ids.Substring(0, ids.Length - 1);
            }
            rt[0] = searched;
            rt[1] = ids;
            rows.Close();
            return rt;
        }
    }
}
