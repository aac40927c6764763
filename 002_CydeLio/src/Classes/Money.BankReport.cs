/*
 * Builds account statements and monthly summaries from the MySQL `money`, `moneydet`, `accounts`
 * and cheque tables, and loads one `money` record into this `Money` object. `BankReport` and
 * `GetSumLast4Month` fill a caller's `DataTable` with display-ready rows, including cell text,
 * colours and font sizes, and return running totals. The loaders read the header row by column
 * position, close the reader, then fill the detail and cheque lists through the same command. Most
 * methods share the static `MySQLClass.Localcmd`: each overwrites its `CommandText`, so a reader
 * from one call must be closed before the next call runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using CydeLio.Global;
using CydeLio.Classes.Database;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Writes statement rows into dt for every sub-account of AccountID, with cash movements
        /// first and cheques after, and carries one running balance across both blocks. It returns
        /// {inSum, outSum, totalSum}, all three covering both blocks.
        /// </summary>
        public double[] BankReport(string AccountID, DataTable dt, string from, string to)
        {
            // Finds accounts whose id starts with AccountID but is not AccountID itself; for "12"
            // it matches "121" and "1205" but not "12".
            MySQLClass.Localcmd.CommandText = "select accountid from accounts where accountid like CONCAT(@AccountID, '%') AND accountid != @AccountID ";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID);
            ArrayList arAccounts = new ArrayList();
            bool retBool = false;
            using (MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader())
            {
                while (dr.Read())
                {
                    arAccounts.Add(dr.GetValue<string>(0));
                }
                retBool = true;
            }
            // With no sub-accounts the method returns {0, 0, 0} and leaves dt untouched, so no
            // cash or cheque rows are written.
            if (!retBool || arAccounts.Count == 0)
            {
                return new double[3];
            }
            // Rows are read as row[1] = description and row[2] = amount; an amount that fails to
            // parse becomes 0 and lands in the first amount column as "0.0".
            DataTable checkAccountsMoney = Check.getAccountsMoneyWithoutChecks(AccountID, from, to);
            double totalSum = 0;
            double inSum = 0;
            double outSum = 0;
            double TotalVal = 0;
            int rownumber = 0;
            foreach (DataRow row in checkAccountsMoney.Rows)
            {
                TotalVal = 0;
                double.TryParse(row[2].ToString(), out TotalVal);
                totalSum += TotalVal;
                // For cash rows, a non-negative value goes to the first amount column and adds to
                // inSum, and a negative value goes to the second column and adds to outSum, as
                // cheques below do: "In" adds its value to totalSum and "Out" subtracts it. If
                // either sign rule changes, the running balance in column 5 stops being
                // consistent across the two blocks.
                if (TotalVal >= 0)
                {
                    inSum += Math.Abs(TotalVal);
                    // Column layout: 0 description, 1–2 "#" where cheque rows carry their two
                    // dates, 3 amount in, 4 amount out, 5 balance text. Example: amounts 100 then
                    // -150 give balances "100.0 +" and then "50.0 -", and the second row gets a
                    // RED background and White text.
                    dt.Rows.Add(new object[]{  row[1].ToString(),
                                               "#",
                                               "#",
                                               TotalVal.ToString("0.0"),
                                               "0.0",
                                               (totalSum==0?"0.0":totalSum>0?totalSum.ToString("0.0")+" +": Math.Abs(totalSum).ToString("0.0") + " -"),
                                               (rownumber++).ToString(),
                    //    0,1,2,3,4,5
                                                totalSum<0?"RED":"" ,
                                                "10pt",
                                                totalSum<0?"White":"Black"
                    //    6 row number , 7 backg , 8 font , 9 color
                    });
                }
                else
                {
                    outSum += Math.Abs(TotalVal);

                    dt.Rows.Add(new object[]{  row[1].ToString(),
                                               "#",
                                               "#",
                                               "0.0",
                                               Math.Abs(TotalVal).ToString("0.0"),
                                               (totalSum==0?"0.0":totalSum>0?totalSum.ToString("0.0")+" +": Math.Abs(totalSum).ToString("0.0") + " -"),
                                               (rownumber++).ToString(),
                    //    0,1,2,3,4,5
                                               totalSum<0?"RED":"" ,
                                                "10pt",
                                                totalSum<0?"White":"Black"
                     //    6 row number , 7 backg , 8 font , 9 color
                    });
                }
            }
            // Adds a thin WhiteSmoke separator row between the cash block and the cheques. The
            // check counts all of dt's rows, including any the caller added before this call.
            if (dt.Rows.Count != 0)
            {
                dt.Rows.Add(new object[]{ " ",
                                          "",
                                          "",
                                          "",
                                          "",
                                          "",
                                          (rownumber++).ToString(),//6
                                           "WhiteSmoke",    //7
                                      "3pt",
                    //    0,1,2,3,4,5

                                           "White"//9
                });
            }
            // Builds a quoted, comma-separated id list such as 'A1','A2'; the ids are copied
            // between the quotes as they are, and the list goes to GetChecksReportData as text.
            StringBuilder strBuilder = new StringBuilder();
            foreach (string strEle in arAccounts)
            {
                if (strBuilder.Length != 0)
                {
                    strBuilder.Append(',');
                }
                strBuilder.Append("'" + strEle + "'");
            }
            DataTable dtChecks = Check.GetChecksReportData(strBuilder.ToString(), from, to);
            double checkValue = 0;
            // The first cheque never compares against this value, because firstRow skips the
            // comparison; after that, preDate always holds the previous row's date.
            DateTime preDate = new DateTime(2000, 01, 01);
            DateTime checkDate = DateTime.Now;
            DateTime finalCheckDate = DateTime.Now;
            bool firstRow = true;
            foreach (DataRow row in dtChecks.Rows)
            {
                double.TryParse(row[2].ToString(), out checkValue);
                // A date that fails to parse becomes DateTime.MinValue, and that value is then
                // printed and compared like any other date.
                DateTime.TryParse(row[3].ToString(), out checkDate);
                DateTime.TryParse(row[4].ToString(), out finalCheckDate);
                if (firstRow == true)
                {
                    firstRow = false;
                }
                else
                {
                    // Inserts a separator whenever a cheque's date differs from the row just
                    // before it. Cheques that share a date form one group only if they arrive next
                    // to each other.
                    if (preDate.CompareTo(checkDate) != 0)
                    {
                        if (dt.Rows.Count != 0)
                        {
                            dt.Rows.Add(new object[]{ " ",
                                                      "",
                                                      "",
                                                      "",
                                                      "",
                                                      "",
                                                      (rownumber++).ToString(),
                                                       "WhiteSmoke",
                                                  "3pt",
                                                "White"
                            });
                        }
                    }
                }
                // Any type other than exactly "In" is treated as outgoing. Example: with a balance
                // of 50, an outgoing cheque of 80 gives -30, shown as "30.0 -". At a zero balance,
                // cheque rows show "0.0 +" while cash rows show "0.0".
                if (row[0].ToString() == "In")
                {
                    inSum += Math.Abs(checkValue);
                    totalSum += checkValue;
                    dt.Rows.Add(new object[]{    "وارد : " + row[1].ToString(),
                                                        checkDate.ToString(HelperVars.DateOnlyFormat),
                                                        finalCheckDate.ToString(HelperVars.DateOnlyFormat),
                                                        checkValue.ToString("0.0"),
                                                        "0.0",
                                                       (totalSum>=0?totalSum.ToString("0.0") +" +" : Math.Abs(totalSum).ToString("0.0") + " -"),
                                                       (rownumber++).ToString(),
                    //    0,1,2,3,4,5
                                                        totalSum<0?"RED":"" ,
                                                "10pt",
                                                totalSum<0?"White":"Black"
                    });
                }
                else
                {
                    outSum += Math.Abs(checkValue);
                    totalSum -= checkValue;
                    dt.Rows.Add(new object[]{   "صادر : " + row[1].ToString(),
                                                    checkDate.ToString(HelperVars.DateOnlyFormat),
                                                    finalCheckDate.ToString(HelperVars.DateOnlyFormat),
                                             "0.0",
                                                checkValue.ToString("0.0"),
                                              (totalSum>=0?totalSum.ToString("0.0") +" +" : Math.Abs(totalSum).ToString("0.0") + " -"),
                                                       (rownumber++).ToString(),
                    //    0,1,2,3,4,5
                                                        totalSum<0?"RED":"" ,
                                                "10pt",
                                                totalSum<0?"White":"Black"
                    });
                }
                // Remembers this cheque's date so the next row can decide whether a separator is
                // needed.
                preDate = checkDate;
            }
            return new double[] { inSum, outSum, totalSum };
        }
        /// <summary>
        /// Fills dt with one row per sub-account of AccountID: column 0 name, 1 four-month total,
        /// 2–5 month buckets, 6 account code, 7 phone ("#" when blank). It returns the totals of
        /// the four buckets, preceded by two zeros.
        /// </summary>
        public double[] GetSumLast4Month(string AccountID, DataTable dt)
        {
            MySqlDataReader dr;
            // Slot j holds the sum over every sub-account for month window j.
            double[] Data_4_months = new double[4]; // this ara is out put Array
            object[] dataRecord = new object[]{ "",
                                                    "",
                                                  "",
                                                    "",
                                                    "",
                                                    "",
                                                    "",
                                                    "",
                    //              0,1,2,3,4,5,6,7
                                                    };

            // Maps each account code to its row position in dt, so later windows write into the
            // row created by the first window.
            Dictionary<string, int> index = new Dictionary<string, int>();
            for (int j = 0; j < 4; j++)
            {
                // The windows, counted back from today, are: j=0 the last month; j=1 from one to
                // two months ago; j=2 from two to three months ago; j=3 everything on or before
                // three months ago. The LEFT JOIN keeps accounts that have no movements, with a
                // total of 0.
                MySQLClass.Localcmd.CommandText = " SELECT acc.accountid,acc.accountstring,IFNULL(det.total,0) AS 'TotalSum',acc.tel1  FROM accounts AS acc LEFT JOIN "
                                                + "(SELECT M.moneyid,D.theaccountid,SUM(D.moneypos- D.moneyneg) AS 'total' FROM              money  AS  M LEFT JOIN moneydet AS D ON M.moneyid = D.moneyid "
                                                     + "            WHERE theaccountid LIKE CONCAT(@AccountID, '%') AND theaccountid != @AccountID "
                                                     + (j == 0
                                                        ? " AND DATE(M.moneydate) > '" + DateTime.Now.AddMonths(-1).ToString(HelperVars.DateOnlyFormat) + "' "
                                                        : j == 3
                                                            ? " AND DATE(M.moneydate) <= '" + DateTime.Now.AddMonths(-1 * j).ToString(HelperVars.DateOnlyFormat) + "' "
                                                            : "            AND ( DATE(M.moneydate) > '" + DateTime.Now.AddMonths(-1 * j - 1).ToString(HelperVars.DateOnlyFormat) + "' AND DATE(M.moneydate) <= '" + DateTime.Now.AddMonths(-1 * j).ToString(HelperVars.DateOnlyFormat) + "'  ) ")
                                                     + "            GROUP BY d.theaccountid ) AS Det ON acc.accountid = det.theaccountid where acc.accountid like CONCAT(@AccountID, '%') AND acc.accountid != @AccountID ";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.AddWithValue("@AccountID", AccountID);
                dr = MySQLClass.Localcmd.ExecuteReader();
                while (dr.Read())
                {
                    string accCode = dr.GetValue<string>(0);
                    string accName = dr.GetValue<string>(1);
                    double Sum = 0;
                    // The total is read as a string and parsed; a value that fails to parse counts
                    // as 0.
                    double.TryParse(dr.GetValue<string>(2), out Sum);
                    Data_4_months[j] += Sum;
                    string phoneNumber = dr.GetValue<string>(3);
                    if (string.IsNullOrWhiteSpace(phoneNumber))
                    {
                        phoneNumber = "#";
                    }
                    if (index.ContainsKey(accCode))
                    {
                        dt.Rows[index[accCode]][j + 2] = Sum.ToString("0.0");
                    }
                    else
                    {
                        // dt.Rows.Count is read before Add, so it is the position the new row will
                        // take.
                        index.Add(accCode, dt.Rows.Count);
                        dt.Rows.Add(dataRecord);
                        dt.Rows[index[accCode]][6] = accCode.ToString();
                        dt.Rows[index[accCode]][7] = phoneNumber;
                        dt.Rows[index[accCode]][0] = accName;
                        dt.Rows[index[accCode]][j + 2] = Sum.ToString("0.0");
                    }
                }
                // The reader is closed before the next window reuses Localcmd.
                dr.Close();

            }
            // foreach result row if the result all month equal zero delete this row
            List<DataRow> rowsToDelete = new List<DataRow>();
            // Reformats every row of dt, including any the caller added before this call. Each
            // bucket is turned into signed text, and the four buckets are summed into column 1.
            foreach (DataRow r in dt.Rows)
            {
                double sum = 0;
                double thrise = 0;
                for (int i = 2; i < 6; i++)
                {
                    double.TryParse(r.ItemArray[i].ToString(), out thrise);
                    sum += thrise;
                    // Example: buckets 10, -4, 0, 0 become "10.0 +", "4.0 -", "0.0  ", "0.0  ",
                    // and the total becomes "6.0 +".
                    if (thrise == 0)
                    {
                        r[i] = "0.0  ";
                    }
                    else if (thrise < 0)
                    {
                        r[i] = Math.Abs(thrise).ToString("0.0") + " -";
                    }
                    else
                    {
                        r[i] = Math.Abs(thrise).ToString("0.0") + " +";
                    }
                }
                // A row is dropped when its buckets sum to zero, which includes a row with +5 and
                // -5 as well as an all-zero row.
                if (sum == 0)
                {
                    rowsToDelete.Add(r);
                }
                else if (sum < 0)
                {
                    r[1] = Math.Abs(sum).ToString("0.0") + " -";
                }
                else
                {
                    r[1] = Math.Abs(sum).ToString("0.0") + " +";
                }
            }
            // Rows are collected first and deleted after the loop, so dt.Rows is not changed while
            // it is being enumerated.
            foreach (DataRow r in rowsToDelete)
            {
                r.Delete();
            }
            // must return tow zeros to save report index;
            return new double[] { 0, 0, Data_4_months[0], Data_4_months[1], Data_4_months[2], Data_4_months[3] };
        }
        /// <summary>
        /// Formats a signed amount with the given format string. Example: 12.345 gives "12.3  +"
        /// and -5 gives "5.0  -". Zero returns the format string itself plus three spaces, so
        /// "0.00" gives "0.00   ".
        /// </summary>
        public static string TotalFormat(double val, string Percentage = "0.0")
        {
            if (val > 0)
            {
                return val.ToString(Percentage) + "  +";
            }
            else if (val < 0)
            {
                return Math.Abs(val).ToString(Percentage) + "  -";
            }
            else
            {
                return Percentage + "   ";
            }
        }

        /// <summary>
        /// Loads into this object the money record whose detail line refers to cheque CheckMoneyId
        /// and has a non-zero MoneyPos; the first matching row is used. If nothing matches, the
        /// object's fields are left unchanged.
        /// </summary>
        public void GetMoneyTypeFromChecks(string CheckMoneyId, MySqlCommand cmd1)
        {
            cmd1.CommandText = "SELECT m.* FROM checksdet AS cd JOIN moneydet AS d ON cd.MoneyId = d.Checks JOIN money AS m ON d.MoneyId = m.MoneyId WHERE d.MoneyPos != 0 AND cd.MoneyId = @CheckMoneyId";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@CheckMoneyId", CheckMoneyId);
            // Fields are read by position, so they depend on the column order of the money table.
            // The fifteenth column, read into isActive by retreiveMoney1, is not read here.
            MySqlDataReader dr = cmd1.ExecuteReader();
            if (dr.Read())
            {
                int i = 0;
                MoneyId = dr.GetInt64(i++);
                MoneyType = dr.GetValue<string>(i++);
                MoneyString = dr.GetValue<string>(i++);
                MoneyDate = dr.GetDateTime(i++);
                MoneyInsertDate = dr.GetDateTime(i++);
                CurrId = dr.GetInt32(i++);
                CurrVal = dr.GetDouble(i++);
                MoneyUserId = dr.GetInt32(i++);
                TypeCNTR = dr.GetInt32(i++);
                MoneyNotes1 = dr.GetValue<string>(i++);
                MoneyNotes2 = dr.GetValue<string>(i++);
                MoneyHand = dr.GetValue<string>(i++);
                MoneyPrjId = dr.GetInt64(i++);
                FileId = dr.GetInt64(i++);
                // The reader must be closed before the detail loaders run their own queries on
                // cmd1.
                dr.Close();
                MoneyDetailList = retreiveMoneyDetList(cmd1, "moneydet");
                CheckDetailList = RetreiveCheckList(cmd1, "checksdet");
            }
            else
            {
                dr.Close();
            }
        }
        /// <summary>
        /// Returns {MoneyPos, MoneyNeg} and the detail text of one ImptMoney line for AccId. With
        /// no match it returns {0, 0} and an empty Note; with several matches, LIMIT 1 without
        /// ORDER BY takes whichever row the server returns first.
        /// </summary>
        public static double[] GetPrevMoneyForAcc(string AccId, out string Note)
        {
            Note = "";
            // The money type is compared with the enum member's name written into the SQL text.
            MySQLClass.Localcmd.CommandText = " SELECT MoneyPos,MoneyNeg,moneydetString FROM moneydet JOIN money ON money.MoneyId = moneydet.MoneyId " +
                                        " WHERE theAccountId = @AccId AND money.MoneyType = '" + Enums.MoneyType.ImptMoney.ToString() + "' LIMIT 1;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@AccId", AccId);
            MySqlDataReader dr = MySQLClass.Localcmd.ExecuteReader();
            double[] Data = new double[2];
            if (dr.Read())
            {
                Data[0] = dr.GetDouble(0);
                Data[1] = dr.GetDouble(1);
                Note = dr.GetValue<string>(2);
            }
            dr.Close();
            return Data;
        }
        /// <summary>
        /// Loads the money record with id ID, along with its detail and cheque lists, using cmd1
        /// or, when it is null, the shared Localcmd. If no row matches, the fields are left
        /// unchanged.
        /// </summary>
        public void retreiveMoney1(long ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            // ID is a long, so the concatenated text can only be a number. This method does not
            // clear the command's parameters.
            cmd1.CommandText = "SELECT * FROM money WHERE MoneyId = " + ID.ToString() + " LIMIT 1;";
            MySqlDataReader dr = cmd1.ExecuteReader();
            if (dr.Read())
            {
                int i = 0;
                MoneyId = dr.GetInt64(i++);
                MoneyType = dr.GetValue<string>(i++);
                MoneyString = dr.GetValue<string>(i++);
                MoneyDate = dr.GetDateTime(i++);
                MoneyInsertDate = dr.GetDateTime(i++);
                CurrId = dr.GetInt32(i++);
                CurrVal = dr.GetDouble(i++);
                MoneyUserId = dr.GetInt32(i++);
                TypeCNTR = dr.GetInt32(i++);
                MoneyNotes1 = dr.GetValue<string>(i++);
                MoneyNotes2 = dr.GetValue<string>(i++);
                MoneyHand = dr.GetValue<string>(i++);
                MoneyPrjId = dr.GetInt64(i++);
                FileId = dr.GetInt64(i++);
                // isActive is the fifteenth column of money.
                isActive = dr.GetChar(i++);
                dr.Close();
                MoneyDetailList = retreiveMoneyDetList(cmd1, "moneydet");
                CheckDetailList = RetreiveCheckList(cmd1, "checksdet");
            }
            else
            {
                dr.Close();
            }
        }

        /// <summary>
        /// Runs "selectStr FROM money queryStr ;" and returns the first result table. Example:
        /// Find("SELECT MoneyId", "WHERE CurrId = 1") runs "SELECT MoneyId FROM money WHERE CurrId
        /// = 1 ;". With an empty queryStr it reads the whole table.
        /// </summary>
        private static DataTable Find(string selectStr = "SELECT * ", string queryStr = "")
        {
            DataSet ret = null;
            // Parameters from an earlier use of Localcmd are not cleared here and stay attached to
            // the command.
            MySQLClass.Localcmd.CommandText = selectStr + " FROM money " + queryStr + " ;";
            MySqlDataAdapter a = new MySqlDataAdapter(MySQLClass.Localcmd);
            {
                ret = new DataSet();
                a.Fill(ret);
            }
            return ret.Tables[0];
        }
    }
}
