/*
 * Answers balance and voucher questions by running MySQL queries over the money, moneydet and
 * accounts tables. Each method clears the parameters of a shared command (MySQLClass.Localcmd, or
 * cmd3 for the currency sums), sets CommandText, executes it and closes its reader before
 * returning. Because the methods share one command object and its connection, one method's reader
 * has to be closed before another query runs. The checks cover shoes-money vouchers for an order,
 * the latest voucher total, balances before a date, the commission report rows, a voucher's
 * accounts and currency-converted totals. Most methods swallow database errors and return empty or
 * zero results. retreiveAccountIDbyMoneyID and RetreivePrevOrNxtSumInOut let errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using CydeLio.Classes.Database;
using System.Data.Common;
using System.Data;
using CydeLio.Global;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        //عمليات صندوق :

        /// <summary>
        /// هل يوجد قبض للمقاس الحالي في الخلفية او بتابة رقم الطلبية مباشرة وليس من رقم المقاس
        /// </summary>
        /// <param name="OrderId">رقم الطلبية الحالية</param>
        /// <param name="NotRetAccString"> هل يتم ارجاع اسماء الحسابات التي يوجد لهم قبض</param>
        /// <param name="AccString"> اسماء الحسابات</param>
        /// <returns></returns>
        public static bool CheckExistShoesMoney(string OrderId, ref string AccString, bool NotRetAccString = true)
        {
            // سيتم ارجاع اسماء الحسابات المعنية فقط بشرط انه في وضع تحرير و انشاء طلبية و هناك إعدادات تمنع ذلك
            // وفي هذه الحالة يتم التحقق ايضا في حال كان وضع الصفحة هي تحرير فقط بأنه في حال تم تعديل في ايقاع واحد مقبوض من اي حساب

            MySqlDataReader rd = null;
            // The four queries look for ShoesMoney vouchers whose moneynotes1 holds OrderId in a
            // comma list, trying in turn an exact match, the middle, the start and the end. For
            // OrderId 7, the notes "7", "3,7,9", "7,9" and "3,7" match queries one to four. "17,9"
            // and "5,17" match none of them.
            try
            {
                // The parameter is set once here and serves all four queries, because only
                // CommandText changes between them.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@OrderId", OrderId ?? string.Empty);
                // GROUP_CONCAT folds every matching account name into one row. HAVING NOT
                // ISNULL(result) removes that row when nothing matched, so HasRows is true only
                // when a voucher was found. detid = '1' limits the join to the first detail line
                // of each voucher.
                MySQLClass.Localcmd.CommandText = "SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
                    "FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                    "JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
                    "WHERE m.moneytype = '" + Enums.MoneyType.ShoesMoney.ToString() + "' " + Environment.NewLine +
                    "AND moneynotes1 = @OrderId AND detid = '1' " + Environment.NewLine +
                    "HAVING NOT ISNULL(result); ";
                rd = MySQLClass.Localcmd.ExecuteReader();
                // With NotRetAccString true (the default), the first match returns true at once,
                // and the finally block closes the reader.
                if (rd.HasRows && NotRetAccString) return true;

                // Each query appends exactly one line to AccString: the comma-joined names, or an
                // empty line when nothing matched. A full run in collect mode therefore adds four
                // lines, in the order exact, middle, start, end.
                if (rd.Read())
                    AccString = AccString + rd.GetValue<string>(0) + Environment.NewLine;
                else
                    AccString = AccString + Environment.NewLine;

                // When Edit Mode for any order which has money Voucher ShoesMoney You should show these message
                rd?.Close();
                // The previous reader was closed just above because the connection serves only one
                // open reader at a time. Executing this query while it was open would throw and
                // land in the catch.
                MySQLClass.Localcmd.CommandText = "SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
                    "FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                    "JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
                    "WHERE m.moneytype = '" + Enums.MoneyType.ShoesMoney.ToString() + "' " + Environment.NewLine +
                    "AND moneynotes1 LIKE CONCAT('%,', @OrderId, ',%') AND detid = '1' " + Environment.NewLine +
                    "HAVING NOT ISNULL(result); ";
                // Same check as the first query, now for the order appearing between two commas.
                rd = MySQLClass.Localcmd.ExecuteReader();
                if (rd.HasRows && NotRetAccString) return true;

                if (rd.Read())
                    AccString = AccString + rd.GetValue<string>(0) + Environment.NewLine;
                else
                    AccString = AccString + Environment.NewLine;

                // When Edit Mode for any order which has money Voucher ShoesMoney You should show these message
                rd?.Close();
                MySQLClass.Localcmd.CommandText = "SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
                    "FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                    "JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
                    "WHERE m.moneytype = '" + Enums.MoneyType.ShoesMoney.ToString() + "' " + Environment.NewLine +
                    "AND moneynotes1 LIKE CONCAT(@OrderId, ',%') AND detid = '1' " + Environment.NewLine +
                    "HAVING NOT ISNULL(result); ";
                // Same check, now for the order at the start of the list.
                rd = MySQLClass.Localcmd.ExecuteReader();
                if (rd.HasRows && NotRetAccString) return true;

                if (rd.Read())
                    AccString = AccString + rd.GetValue<string>(0) + Environment.NewLine;
                else
                    AccString = AccString + Environment.NewLine;

                // When Edit Mode for any order which has money Voucher ShoesMoney You should show these message
                rd?.Close();
                MySQLClass.Localcmd.CommandText = "SELECT GROUP_CONCAT(ac.accountstring) AS result" + Environment.NewLine +
                    "FROM money AS m JOIN moneydet AS mdet ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                    "JOIN accounts AS ac ON ac.accountid = mdet.theaccountid " + Environment.NewLine +
                    "WHERE m.moneytype = '" + Enums.MoneyType.ShoesMoney.ToString() + "' " + Environment.NewLine +
                    "AND moneynotes1 LIKE CONCAT('%,', @OrderId) AND detid = '1' " + Environment.NewLine +
                    "HAVING NOT ISNULL(result); ";
                // Same check, now for the order at the end of the list.
                rd = MySQLClass.Localcmd.ExecuteReader();
                if (rd.HasRows && NotRetAccString) return true;

                if (rd.Read())
                    AccString = AccString + rd.GetValue<string>(0) + Environment.NewLine;
                else
                    AccString = AccString + Environment.NewLine;

            }
            catch
            {
                // Any database error gives false. AccString keeps whatever lines were appended
                // before the failure.
                return false;
            }
            finally
            {
                // Closes the reader of whichever query ran last, including on the early returns.
                rd?.Close();
            }

            // Reached when no query matched, or when NotRetAccString is false. In the second case
            // the return is false even if names were found, so callers collecting names must read
            // AccString, not the result.
            return false;
        }

        /// <summary>
        /// Returns as text the sum of moneyneg over all detail lines of the newest voucher (highest
        /// moneyid) of the given type that involves AccId. If that voucher has lines with moneyneg
        /// 50 and 30, the result is "80". With no such voucher, MAX gives NULL, the join matches
        /// nothing and IFNULL yields "0". The empty string comes back only when the query fails.
        /// </summary>
        public static string LastMoneyIn(string AccId, string moneytype = "")
        {
            string LastMoneyIn = "";
            // تُفيدنا لحساب العمولة حيث نحسب الربح على قيمة البضاعة المقبوضة فعلياً من الزبون
            MySqlDataReader rd2 = null;
            // A blank or empty moneytype falls back to MoneyIn.
            if (string.IsNullOrWhiteSpace(moneytype)) moneytype = Enums.MoneyType.MoneyIn.ToString();
            try
            {
                // The inner query uses AccId only to choose the voucher. The outer SUM covers
                // every line of that voucher, including lines posted to other accounts.
                MySQLClass.Localcmd.CommandText = @"
                    SELECT IFNULL(SUM(d.moneyneg) ,0)
                    FROM moneydet AS d JOIN (
                    SELECT MAX(m.moneyid) AS moneyid
                    FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid 
                    AND mdet.theaccountid = @AccId 
                    AND m.moneytype = @MoneyType) AS d1
                    ON d1.moneyid = d.moneyid
                    ";
                // Parameters are cleared after CommandText is set, so values left over from the
                // shared command do not leak into this query.
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccId", AccId ?? string.Empty);
                MySQLClass.Localcmd.Parameters.AddWithValue("@MoneyType", moneytype);

                rd2 = MySQLClass.Localcmd.ExecuteReader();

                if (rd2.Read())
                {
                    LastMoneyIn = rd2.GetValue<string>(0);
                }
            }
            catch
            {
            }
            finally
            {
                rd2?.Close();
            }
            return LastMoneyIn;
        }
  
        /// <summary>
        /// Returns each account's balance (moneypos minus moneyneg) from vouchers dated strictly
        /// before StartFrom, leaving out CapitalAccId and zero balances. An account with 100 in and
        /// 40 out gives 60. GROUP BY makes keys unique, so Add cannot collide. On an error the
        /// dictionary holds only the rows read so far.
        /// </summary>
        public static Dictionary<string, double> GetGroupedAccountsMoney(string CapitalAccId, string StartFrom)
        {
            MySqlDataReader rd4 = null;
            Dictionary<string, double> AccountsMoney = new Dictionary<string, double>();
            // DATE() on both sides ignores the time of day, and the strict < leaves out vouchers
            // dated on StartFrom itself.
            MySQLClass.Localcmd.CommandText = " SELECT ac.accountid,SUM(moneypos) - SUM(moneyneg) AS quant " +
                " FROM moneydet AS mdet JOIN accounts AS ac ON mdet.theaccountid = ac.accountid " +
                " JOIN money AS m ON m.moneyid = mdet.moneyid AND DATE(moneydate) < DATE(@StartFrom) " +
                " WHERE ac.accountid != @CapitalAccId " +
                " GROUP BY ac.accountid HAVING quant != 0; ";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@StartFrom", StartFrom ?? string.Empty);
            MySQLClass.Localcmd.Parameters.AddWithValue("@CapitalAccId", CapitalAccId ?? string.Empty);
            try
            {
                rd4 = MySQLClass.Localcmd.ExecuteReader();
                while (rd4.Read())
                {
                    AccountsMoney.Add(rd4.GetValue<string>(0), rd4.GetDouble(1));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                rd4?.Close();
            }

            return AccountsMoney;
        }



        /// <summary>
        /// For every sub-account of Accountid (ids that start with it, excluding Accountid itself),
        /// the method adds a row to dt. In that row, dates become days elapsed, up to eight
        /// configured item prices fill the placeholders, and the balance is split into C14 and C15.
        /// It returns the C14 total in slot 0 and the C15 total in slot 1. dt needs at least
        /// fifteen columns in the query's order.
        /// </summary>
        public double[] GetMainCommissionDetails(string Accountid, DataTable dt, string projectid, bool ZeroAccMoney)
        {
            double[] CommissionDetails = new double[2];

            // C4 is the last MoneyIn or MoneyOut date and C5 is the last voucher date of any type,
            // with a blank when absent. C6..C13 are placeholders for item prices. The balance is
            // split so that C14 holds its magnitude when it is negative and C15 holds it when it
            // is non-negative. Balances whose absolute value is 1 or less are excluded unless
            // ZeroAccMoney is set.
            MySQLClass.Localcmd.CommandText = "SELECT ac.accountid AS C1,ac.accountstring AS C2,ac.tel1 AS C3,IFNULL(LastMIn.d,' ') AS C4,IFNULL(LastMon.d,' ') AS C5, " + Environment.NewLine +
                            " '' AS C6,'' AS C7,'' AS C8,'' AS C9,'' AS C10, '' AS C11,'' AS C12,'' AS C13, " + Environment.NewLine +
                            " IF(AccMoney.d < 0, -AccMoney.d, 0.0) AS C14, IF(AccMoney.d >= 0, AccMoney.d, 0.0) AS C15" + Environment.NewLine +
                            " FROM accounts AS ac " + Environment.NewLine +
                            " LEFT JOIN (SELECT theaccountid, DATE(MAX(moneydate)) AS d FROM money AS m LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid " + Environment.NewLine +
                            " WHERE m.moneytype IN('MoneyIn', 'MoneyOut') AND md.theaccountid LIKE CONCAT(@AccountId, '%') AND md.theaccountid != @AccountId " + Environment.NewLine +
                            " GROUP BY theaccountid ) AS LastMIn ON LastMin.theaccountid = ac.accountid " + Environment.NewLine +
                            " LEFT JOIN (SELECT theaccountid, DATE(MAX(moneydate)) AS d FROM money AS m LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid " + Environment.NewLine +
                            " WHERE md.theaccountid LIKE CONCAT(@AccountId, '%') AND md.theaccountid != @AccountId " + Environment.NewLine +
                            " GROUP BY theaccountid) AS LastMon ON LastMon.theaccountid = ac.accountid " + Environment.NewLine +
                            " LEFT JOIN (SELECT theaccountid, ROUND(SUM(moneypos - moneyneg), 1) AS d " + Environment.NewLine +
                            " FROM moneydet WHERE theaccountid LIKE CONCAT(@AccountId, '%') AND theaccountid != @AccountId " + Environment.NewLine +
                            " GROUP BY theaccountid) AS AccMoney ON AccMoney.theaccountid = ac.accountid " + Environment.NewLine +
                            " WHERE accountid LIKE CONCAT(@AccountId, '%') AND accountid != @AccountId " + (ZeroAccMoney ? " " : " AND ABS(AccMoney.d) > 1 ") +
                            " ORDER BY ac.accountstring;";

            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccountId", Accountid ?? string.Empty);
            // The adapter runs the shared command with the parameter set above, and Fill loads all
            // sub-account rows before the per-row queries reuse that command.
            MySqlDataAdapter daa = new MySqlDataAdapter(MySQLClass.Localcmd);

            DataSet Xdt = null;
            try
            {
                Xdt = new DataSet();
                // If filling fails, the zero totals are returned.
                daa.Fill(Xdt);
            }
            catch (Exception)
            {
                // When the fill fails, dt is left untouched and both totals are zero.
                return CommissionDetails;
            }
            finally
            {
                daa.Dispose();
            }

            MySqlDataReader xrd2 = null;
            // The option is turned into a quoted SQL IN list: "3, 5" loses its spaces and becomes
            // "'3','5'".
            string ItemsIds = SystemOptions.GetVal("Commission-ItemS-IDs").ToString();
            ItemsIds = ItemsIds.Replace(" ", string.Empty);
            ItemsIds = "'" + ItemsIds.Replace(",", "','") + "'";

            // نكون قد جلبنا جميع معلومات الحسابات لنكمل بجلب سعر الصنف الممنوح الأخير لكل صنف في كل حساب
            foreach (DataRow dr in Xdt.Tables[0].Rows)
            {
                try
                {
                    // For the current row's account, the query sums field1 of the last prices of
                    // each configured item, returning zero when there is none. LIMIT 8 matches the
                    // eight placeholder columns C6 to C13.
                    MySQLClass.Localcmd.CommandText = "SELECT i.itemstring,SUM(IFNULL(lp.field1,0)) FROM items AS i  " + Environment.NewLine +
                                        " LEFT JOIN (SELECT * FROM itemslastprices WHERE theaccountid = @RowAccountId  ) AS lp " + Environment.NewLine +
                                        " ON lp.theitemid = i.itemid " + Environment.NewLine +
                                        " WHERE i.itemid IN(" + ItemsIds + ") " + Environment.NewLine +
                                        " GROUP BY i.itemid LIMIT 8 ";
                    MySQLClass.Localcmd.Parameters.Clear();
                    MySQLClass.Localcmd.Parameters.AddWithValue("@RowAccountId", dr[0].ToString());

                    DateTime LastMIDate, LastAccDate;
                    DateTime ToDay = DateTime.Now;
                    // Today is cut to midnight so the date differences below come out in whole
                    // days.
                    ToDay = ToDay.Date + new TimeSpan(0, 0, 0);

                    if (!string.IsNullOrWhiteSpace(dr[3].ToString()))
                    {
                        // A failed parse leaves LastMIDate at its default, which skips the
                        // conversion and keeps the original text. A date three days ago becomes
                        // "3". Today's date becomes the word for "today" instead of "0".
                        DateTime.TryParse(dr[3].ToString(), out LastMIDate);
                        LastMIDate = LastMIDate.Date + new TimeSpan(0, 0, 0);
                        // حساب من جديد عدد الأيام المستهلكة ,نحسب القيمة فقط لتاريخ صحيح
                        if (LastMIDate != default)
                        {
                            if (LastMIDate.ToShortDateString() != ToDay.ToShortDateString())
                            {
                                dr[3] = ToDay.Subtract(LastMIDate).TotalDays.ToString();
                            }
                            else
                            {
                                dr[3] = "اليوم";
                            }
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(dr[4].ToString()))
                    {
                        // Same conversion for C5, the last voucher of any type.
                        DateTime.TryParse(dr[4].ToString(), out LastAccDate);
                        LastAccDate = LastAccDate.Date + new TimeSpan(0, 0, 0);
                        // حساب من جديد عدد الأيام المستهلكة ,نحسب القيمة فقط لتاريخ صحيح
                        if (LastAccDate != default)
                        {
                            if (LastAccDate.ToShortDateString() != ToDay.ToShortDateString())
                            {
                                dr[4] = ToDay.Subtract(LastAccDate).TotalDays.ToString();
                            }
                            else
                            {
                                dr[4] = "اليوم";
                            }
                        }
                    }

                    // Closes any reader left open by a previous row whose price query was
                    // interrupted.
                    xrd2?.Close();
                    xrd2 = null;
                    if (!string.IsNullOrWhiteSpace(ItemsIds))
                    {
                        try
                        {
                            xrd2 = MySQLClass.Localcmd.ExecuteReader();

                            // Prices are written to dr[5] onward, which are C6 to C13. The LIMIT
                            // keeps the index within them, and the order follows the order of the
                            // grouped result.
                            int di = 5;
                            while (xrd2.Read())
                            {
                                dr[di++] = xrd2.GetDouble(1);
                            }
                        }
                        finally
                        {
                            xrd2?.Close();
                        }
                    }
                    // Indexes 13 and 14 are C14 and C15. TryParse leaves 0 when the text is not a
                    // number.
                    double c14, c15;
                    double.TryParse(dr[13].ToString(), out c14);
                    double.TryParse(dr[14].ToString(), out c15);
                    CommissionDetails[0] += c14;
                    CommissionDetails[1] += c15;
                    // Copies the row's values into a new row of dt. If anything in this row
                    // throws, the catch skips the row, but totals already added for it stay in the
                    // result.
                    dt.Rows.Add(dr.ItemArray);
                }
                catch
                {
                }
            }

            return CommissionDetails;
        }



        /// <summary>
        /// Returns theAccountId from at most two detail lines of the voucher. Entries with no
        /// matching line stay null. There is no catch, so a database error reaches the caller.
        /// </summary>
        public string[] retreiveAccountIDbyMoneyID(string MoneyID)
        {
            string[] AccountId = new string[2];
            int c = 0;
            MySQLClass.Localcmd.CommandText = "SELECT * FROM moneydet WHERE MoneyId=@MoneyId limit 2;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@MoneyId", MoneyID ?? string.Empty);
            MySqlDataReader myreader = MySQLClass.Localcmd.ExecuteReader();
            while (myreader.Read())
            {
                AccountId[c] = myreader.GetValue<string>(myreader.GetOrdinal("theAccountId"));
                c++;
            }

            myreader.Close();
            return AccountId;
        }





        /// <summary>
        /// A memberwise copy is shallow: reference-type fields point to the same objects as in the
        /// original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }




        /// <summary> جيب الحساب السابق والحساب الحالي </summary>
        /// <param name="AccountID">رقم الحساب</param>
        /// <param name="DateFromOrTo">إذا كان التاريخ فيرجع الحساب السابق وإذا كان نص Next فيرجع</param>
        /// <param name="CurrVal">قيمة العملة المختارة في المطالبة</param>
        /// <param name="Type">إن كان Prev فحساب الحساب قبل التاريخ وإن كان Now فحساب الحساب الحالي أو آخر التاريخ</param>
        /// <returns>يرجع مصفوفة بطول 2 الأولى الموجب والثانية السالب</returns>
        public double[] RetreivePrevOrNxtSumInOut(string AccountID, string DateFromOrTo, string Type,
            string CurrVal, string CurrId, string PrjId, string MoneyType = "", bool JustForThisCurr = false, MySqlCommand cmd3 = null)
        {
            // ?? إن كانت العملة  1  ليست عملة المطالبة فيتم التحويل عبر قيمة العملة وتحويل العملة للدولار أولا ثم تحويل الدولار لعملة المطالبة
            if (cmd3 == null) cmd3 = MySQLClass.cmd3;
            // Slot 0 gets the total positive amount and slot 1 the total negative amount. The
            // outer SELECT always returns a single row, so the loop adds once.
            double[] PosNeg = new double[2];
            // "Prev" sums vouchers dated before DateFromOrTo, and "Now" ignores the date and alone
            // applies the MoneyType filter. Any other value sums vouchers dated after
            // DateFromOrTo. Each query can also be limited to CurrId and to a project when PrjId
            // is not blank.
            if (Type.Equals("Prev"))
            {
                // لا يتم تحويل توازن أي عملة سوى عملة الحساب الأساسية لأن توازن أي عملة عدا عملة الحساب الأساسية مرهون على قيمة العملة في وقت التعامل
                cmd3.CommandText = " SELECT IFNULL(SUM(MPos),0),IFNULL(SUM(MNeg),0) FROM ( SELECT "+
                    " IF(M.CurrId = "+UserParameter.CurrentUser.DefCurrency+" AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos/M.CurrVal),0),IFNULL(SUM(D.MoneyPos/@CurrVal),0))) AS MPos, "+
                    " IF(M.CurrId = " + UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg/M.CurrVal),0),IFNULL(SUM(D.MoneyNeg/@CurrVal),0))) AS MNeg "+
                    " FROM money AS M JOIN moneydet AS D ON "+
                    " D.MoneyId = M.MoneyId "+
                    " WHERE D.theAccountId = @AccountId " +
                    " AND DATE(M.MoneyDate) < @DateFromOrTo "+(JustForThisCurr ? " AND m.currid = @CurrId " : " ") + Environment.NewLine +
                    (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
                    " GROUP BY M.CurrId " +
                    " ORDER BY M.MoneyDate ASC ) AS a; ";
            }
            else if (Type.Equals("Now"))
            {
                // لا يتم تحويل توازن أي عملة سوى عملة الحساب الأساسية لأن توازن أي عملة عدا عملة الحساب الأساسية مرهون على قيمة العملة في وقت التعامل
                cmd3.CommandText = " SELECT IFNULL(SUM(MPos),0),IFNULL(SUM(MNeg),0) FROM ( SELECT " +
                    " IF(@CurrId = 1,IFNULL(SUM(D.MoneyPos),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos/M.CurrVal),0),IFNULL(SUM(D.MoneyPos/@CurrVal),0))) AS MPos, " +
                    " IF(@CurrId = 1,IFNULL(SUM(D.MoneyNeg),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg/M.CurrVal),0),IFNULL(SUM(D.MoneyNeg/@CurrVal),0))) AS MNeg " +
                    " FROM money AS M JOIN moneydet AS D ON " +
                    " D.MoneyId = M.MoneyId " +
                    " WHERE D.theAccountId = @AccountId " +
                     (JustForThisCurr ? " AND m.currid = @CurrId " : " ") + Environment.NewLine +
                     (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
                    (string.IsNullOrWhiteSpace(MoneyType) ? "" : " AND MoneyType = @MoneyType ") +
                    " GROUP BY M.CurrId " +
                    " ORDER BY M.MoneyDate ASC ) AS a; ";
            }
            else
            {
                // لا يتم تحويل توازن أي عملة سوى عملة الحساب الأساسية لأن توازن أي عملة عدا عملة الحساب الأساسية مرهون على قيمة العملة في وقت التعامل
                cmd3.CommandText = " SELECT IFNULL(SUM(MPos),0),IFNULL(SUM(MNeg),0) FROM ( SELECT " +
                   " IF(M.CurrId = " + UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyPos/M.CurrVal),0),IFNULL(SUM(D.MoneyPos/@CurrVal),0))) AS MPos, " +
                   " IF(M.CurrId = " + UserParameter.CurrentUser.DefCurrency + " AND M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg),0),IF(M.CurrId = @CurrId,IFNULL(SUM(D.MoneyNeg/M.CurrVal),0),IFNULL(SUM(D.MoneyNeg/@CurrVal),0))) AS MNeg " +
                   " FROM money AS M JOIN moneydet AS D ON " +
                   " D.MoneyId = M.MoneyId " +
                   " WHERE D.theAccountId = @AccountId " +
                   " AND DATE(M.MoneyDate) > @DateFromOrTo " + (JustForThisCurr ? " AND m.currid = @CurrId " : " ") + Environment.NewLine +
                    (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") +
                    " GROUP BY M.CurrId " +
                    " ORDER BY M.MoneyDate ASC ) AS a; ";
            }

            // Inside each query, amounts are grouped by voucher currency. A group in both the
            // default currency and CurrId is summed raw. A group in CurrId alone is divided by
            // each voucher's own rate, and any other group is divided by the passed CurrVal. With
            // CurrVal 1500, a foreign group holding 3000 adds 2. In "Now", CurrId 1 sums every
            // group raw.
            cmd3.Parameters.Clear();
            cmd3.Parameters.AddWithValue("@AccountId", AccountID);
            cmd3.Parameters.AddWithValue("@DateFromOrTo", DateFromOrTo);
            cmd3.Parameters.AddWithValue("@CurrVal", CurrVal);
            cmd3.Parameters.AddWithValue("@CurrId", CurrId);
            cmd3.Parameters.AddWithValue("@PrjId", PrjId);
            cmd3.Parameters.AddWithValue("@MoneyType", MoneyType);
            // All six parameters are bound whether or not the chosen query uses them, so no
            // placeholder is left unset.
            MySqlDataReader myreader = cmd3.ExecuteReader();
            while (myreader.Read())
            {
                PosNeg[0] += myreader.GetDouble(0);
                PosNeg[1] += myreader.GetDouble(1);
            }

            myreader.Close();
            return PosNeg;
        }
    }
}
