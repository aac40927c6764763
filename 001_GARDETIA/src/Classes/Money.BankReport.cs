/*
 * Builds account reports from the money, moneydet, accounts and check tables and loads single
 * money records into this instance. BankReport and GetSumLast4Month look up every sub-account
 * whose id starts with the given id. They append display rows to a DataTable the caller passes in,
 * and return numeric totals in a double array. The two loaders copy a money row column by column
 * in table order, close the reader, and only then load detail and check lists with the same
 * command. Most methods share the static Database.MySQLClass.cmd1 and overwrite its text and
 * parameters each time they run it.
 */
namespace GARDETIA.Classes
{
    using GARDETIA.Classes.Database;
    using GARDETIA.Global;
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class Money : ICloneable
    {
        /// <summary>
        /// Appends ten-value rows to dt: description, check date, transaction date, incoming,
        /// outgoing, signed balance, running index, row colour, font size and text colour. It
        /// returns {totalIn, totalOut, totalSum}, and the balance runs on from the non-check
        /// section into the check section.
        /// </summary>
        public double[] BankReport(string AccountID,DataTable dt ,string from,string to)
        {
            // Finds sub-accounts only: for AccountID "12" this matches "121" and "1205" but
            // excludes "12" itself.
            Database.MySQLClass.cmd1.CommandText = "select accountid from accounts where accountid like @accountLike AND accountid != @accountId ";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@accountLike", AccountID + "%");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@accountId", AccountID);
            ArrayList AccArray = new ArrayList();
            MySqlDataReader myreader = Database.MySQLClass.cmd1.ExecuteReader();
            bool read = false;
            try
            {
                while (myreader.Read())
                {
                    AccArray.Add(myreader.GetValue<string>(0));
                }
                read = true;
            }
            finally
            {
                myreader.Close();
            }
            // With no sub-accounts, the method returns {0, 0, 0} and leaves dt untouched.
            if (!read || AccArray.Count == 0)
            {
                return new double[3];
            }

            // Columns used below are 1 for the description and 2 for the signed amount of each
            // non-check movement between from and to.
            DataTable MoneyWithoutChecksSum = Check.getAccountsMoneyWithoutChecks(AccountID, from, to);

            // create payments with out checks report


            var totalSum = 0.0;
            var totalIn = 0.0;
            var totalOut = 0.0;
            var moneySum = 0.0;
            // k numbers every appended row, separators included, and keeps counting through the
            // check section.
            int k = 0;
            foreach (DataRow r in MoneyWithoutChecksSum.Rows) {


                moneySum = 0;
                // An amount that fails to parse becomes 0, so its row still appears in the
                // incoming column with no effect on the totals.
                double.TryParse(r[2].ToString(), out moneySum);
                
                  

                totalSum += moneySum;

                // Positive amounts go to the incoming column and negative ones to the outgoing
                // column, so a payment of -250 adds 250 to totalOut and lowers the balance by 250.
                if (moneySum >= 0)
                {
                    totalIn += Math.Abs(moneySum);
                    // The balance cell shows magnitude plus sign. A running total of -120.5 prints
                    // as "120.5 -", and that row gets the "RED" tag with white text.
                    dt.Rows.Add(new object[] {
                            r[1].ToString() ,
                            "#",
                            "#",
                            moneySum.ToString("0.0"),
                            "0.0",
                            totalSum == 0 ? "0.0" : totalSum > 0 ? totalSum.ToString("0.0") + " +" : Math.Abs(totalSum).ToString("0.0") + " -",
                            k++.ToString(),
                            totalSum < 0 ? "RED" :"",
                            "10pt",
                            totalSum < 0 ? "White" :"Black"
                        });
                }
                else {
                    totalOut += Math.Abs(moneySum);
                    dt.Rows.Add(new object[] {
                            r[1].ToString() ,
                            "#",
                             "#",
                            "0.0",
                            Math.Abs(moneySum).ToString("0.0"),
                            totalSum == 0 ? "0.0" : totalSum > 0 ? totalSum.ToString("0.0") + " +" : Math.Abs(totalSum).ToString("0.0") + " -",
                            k++.ToString(),
                            totalSum < 0 ? "RED" :"",
                             "10pt",totalSum < 0 ? "White" :"Black"
                        });
                
                }
            }
            // The separator counts every row already in dt, including rows the caller added before
            // this call.
            if (dt.Rows.Count != 0)

              dt.Rows.Add(new object[] { " ", "", "", "", "", "", k++.ToString(), "WhiteSmoke", "3pt", "White"});
            //build checks report
            StringBuilder chksParam = new StringBuilder();
            // Produces a quoted, escaped list such as '121','1205' for the check query.
            foreach (string str in AccArray)
            {
                if (chksParam.Length != 0)
                    chksParam.Append(',');
                chksParam.Append("'" + MySqlHelper.EscapeString(str) + "'");
            }
            // Check rows give the direction in column 0 ("In" or anything else), the description
            // in 1, the amount in 2, the check date in 3 and the transaction date in 4.
            DataTable checks = Check.GetChecksReportData(chksParam.ToString(), from, to);



            // create checks report

            Double money = 0;
            // dbtime holds the previous row's check date. Its starting value is never compared,
            // because the first row skips the comparison.
            DateTime dbtime = new DateTime(2000, 1, 1);
            DateTime checkdate = DateTime.Now;
            DateTime trandate = DateTime.Now;
            bool first = true;
            foreach (DataRow r in checks.Rows)
            {

                // A failed parse sets money to 0 and the dates to DateTime.MinValue. The row is
                // still written.
                double.TryParse(r[2].ToString(), out money);
                DateTime.TryParse(r[3].ToString(), out checkdate);
                DateTime.TryParse(r[4].ToString(), out trandate);

                // A thin separator row goes between neighbouring checks whose check dates differ,
                // so checks with equal dates that arrive next to each other stay in one block.
                if (first)
                {
                    first = false;
                }
                else if (dbtime.CompareTo(checkdate) != 0)
                {
                    if (dt.Rows.Count != 0)

                        dt.Rows.Add(new object[] { " ", "", "", "", "", "", k++.ToString(), "WhiteSmoke", "3pt", "White" });
                }

                // Any direction other than "In" counts as outgoing and is subtracted from the
                // balance. In this section a zero balance prints as "0.0 +", whereas the non-check
                // section prints a plain "0.0".
                if (r[0].ToString() == "In")
                {
                    totalIn += Math.Abs(money);
                    totalSum += money;
                    dt.Rows.Add(new object[] {
                    "وارد : " + r[1].ToString(),
                    checkdate.ToString(HelperVars.DateOnlyFormat),
                    trandate.ToString(HelperVars.DateOnlyFormat),
                    money.ToString("0.0"),
                    "0.0",
                    totalSum >= 0 ? totalSum.ToString("0.0") + " +" : Math.Abs(totalSum).ToString("0.0") + " -",k++.ToString(),
                    totalSum <0?"RED" :"",
                    "10pt",totalSum < 0 ? "White" :"Black"
                    });
                }
                else
                {
                    totalOut += Math.Abs(money);
                    totalSum -= money;
                    dt.Rows.Add(new object[] {
                    "صادر : " + r[1].ToString(),
                    checkdate.ToString(HelperVars.DateOnlyFormat),
                    trandate.ToString(HelperVars.DateOnlyFormat),
                    "0.0",
                    money.ToString("0.0"),
                    totalSum >= 0 ? totalSum.ToString("0.0") + " +" : Math.Abs(totalSum).ToString("0.0") + " -",k++.ToString(),
                    totalSum <0?"RED" :"",
                    "10pt",totalSum < 0 ? "White" :"Black"
                    });

                }

                dbtime = checkdate;
            }

            // Example: non-check amounts 300 and -100, then an "In" check of 50 and an outgoing
            // check of 80, give {350, 180, 170}.
            return new double[] { totalIn, totalOut, totalSum };
        }
        /// <summary>
        /// Fills one row per sub-account: name in column 0, total in 1, four period sums in 2 to 5,
        /// id in 6 and phone in 7. It returns {0, 0, s0, s1, s2, s3}, where sN is the sum of period
        /// N over all sub-accounts.
        /// </summary>
        public double[] GetSumLast4Month(string AccountID, DataTable dt)
        {

            MySqlDataReader myreader;
            double[] TotalSum = new double[4];
            object[] row = new object[] { "", "", "", "", "", "","","" };


            // Maps an account id to the dt index of its row so later passes update the same row.
            Dictionary<string, int> NumAccId = new Dictionary<string, int>();
            for (int i = 0; i < 4; i++)
            {
                // Pass i=0 takes money dated after one month ago. Passes 1 and 2 take the span
                // from i+1 months ago (exclusive) to i months ago (inclusive). Pass 3 takes
                // everything on or before three months ago. Each sum is moneypos minus moneyneg.
                Database.MySQLClass.cmd1.CommandText = @" SELECT acc.accountid,acc.accountstring,IFNULL(det.total,0) AS 'TotalSum',acc.tel1  FROM accounts AS acc LEFT JOIN (SELECT M.moneyid,D.theaccountid,SUM(D.moneypos- D.moneyneg) AS 'total' FROM              money  AS  M LEFT JOIN moneydet AS D ON M.moneyid = D.moneyid             WHERE theaccountid LIKE @accountLike AND theaccountid != @accountId "
                    + (i == 0 ? @" AND DATE(M.moneydate) > '" + DateTime.Now.AddMonths(-1).ToString(HelperVars.DateOnlyFormat) + @"' "
                    : i == 3 ? " AND DATE(M.moneydate) <= '" + DateTime.Now.AddMonths(-1 * i).ToString(HelperVars.DateOnlyFormat) + @"' "
                    : @"            AND ( DATE(M.moneydate) > '" + DateTime.Now.AddMonths(-1 * i - 1).ToString(HelperVars.DateOnlyFormat) + @"' AND DATE(M.moneydate) <= '"
                    + DateTime.Now.AddMonths(-1 * i).ToString(HelperVars.DateOnlyFormat) + @"'  ) ") + @"            GROUP BY d.theaccountid ) AS Det ON acc.accountid = det.theaccountid where acc.accountid like @accountLike AND acc.accountid != @accountId ";

                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@accountLike", AccountID + "%");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@accountId", AccountID);
                myreader = Database.MySQLClass.cmd1.ExecuteReader();




                while (myreader.Read())
                {
                    string accId = myreader.GetValue<string>(0);
                    string accountString = myreader.GetValue<string>(1);
                    double TotalSumValue = 0;
                    // The LEFT JOIN with IFNULL returns every sub-account in each pass, with 0
                    // when it had no movement in that period.
                    double.TryParse(myreader.GetValue<string>(2), out TotalSumValue);
                    TotalSum[i] += TotalSumValue;
                    string Number = myreader.GetValue<string>(3);
                    if (string.IsNullOrWhiteSpace(Number))
                    {
                        Number = "#";
                    }

                    // A row seen in an earlier pass only gets column i+2 filled in.
                    if (NumAccId.ContainsKey(accId))
                    {
                        dt.Rows[NumAccId[accId]][i + 2] = TotalSumValue.ToString("0.0");

                    }
                    else
                    {
                        // The index is taken before the add, so it equals the position of the row
                        // about to be appended even when dt already held rows.
                        NumAccId.Add(accId, dt.Rows.Count);
                        dt.Rows.Add(row);
                        dt.Rows[NumAccId[accId]][6] = accId.ToString();
                        dt.Rows[NumAccId[accId]][7] = Number; //mobile
                        dt.Rows[NumAccId[accId]][0] = accountString; // Account String
                        dt.Rows[NumAccId[accId]][i + 2] = TotalSumValue.ToString("0.0");

                    }
                }
                myreader.Close();


            }

            List<DataRow> deleteRows = new List<DataRow>();
            // The loop also reformats and may remove rows that were in dt before this call.
            foreach (DataRow r in dt.Rows)
            {
                double sum = 0;

                double temp = 0;


                for (int i = 2; i < 6; i++)
                {
                    // Cells hold the "0.0" strings written above or the empty template values, and
                    // the empty ones parse to 0.
                    double.TryParse(r.ItemArray[i].ToString(), out temp);
                    sum += temp;
                    if (temp == 0)
                    {
                        // A zero period shows "0.0" followed by two spaces instead of a sign.
                        r[i] = "0.0  ";
                    }
                    else if (temp < 0)
                    {
                        r[i] = Math.Abs(temp).ToString("0.0") + " -";
                    }
                    else
                    {
                        r[i] = Math.Abs(temp).ToString("0.0") + " +";
                    }
                }
                // A row is dropped when its four periods net to zero. This covers both inactive
                // accounts and accounts whose movements cancel, such as +40 and -40.
                if (sum == 0)
                {
                    // Deletion is deferred because deleting a newly added row removes it from
                    // dt.Rows, which would break the running foreach.
                    deleteRows.Add(r);
                }
                else
                if (sum < 0)
                {
                    // Column 1 gets the four-period total, for example -30 and +10 give "20.0 -".
                    r[1] = Math.Abs(sum).ToString("0.0") + " -";
                }
                else
                {
                    r[1] = Math.Abs(sum).ToString("0.0") + " +";
                }
            }
            foreach (DataRow r in deleteRows)
            {
                r.Delete();
            }
            // The first two slots are fixed at zero, and the rest are the period totals in pass
            // order.
            return new double[] { 0.0 , 0.0 , TotalSum[0], TotalSum[1], TotalSum[2], TotalSum[3] };
        }

        /// <summary>
        /// Formats with a sign suffix. With the default format, 12.34 gives "12.3  +", -5 gives
        /// "5.0  -", and 0 returns the format text itself, "0.0", padded with three spaces.
        /// </summary>
        public static string TotalFormat(double val, string Percentage = "0.0")
        {
            if (val > 0)
            {
                return val.ToString(Percentage) + "  +";
            }
            if (val < 0)
            {
                return Math.Abs(val).ToString(Percentage) + "  -";
            }

            return Percentage + "   ";
        }
        /// <summary>
        /// Loads into this instance the first money record whose positive detail line points,
        /// through moneydet.Checks, at the given checksdet MoneyId. If nothing matches, every field
        /// keeps its previous value.
        /// </summary>
        public void GetMoneyTypeFromChecks(string CheckMoneyId, MySqlCommand cmd1)
        {
            cmd1.CommandText = "SELECT m.* FROM checksdet AS cd JOIN moneydet AS d ON cd.MoneyId = d.Checks JOIN money AS m ON d.MoneyId = m.MoneyId WHERE d.MoneyPos != 0 AND cd.MoneyId = @checkMoneyId";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@checkMoneyId", CheckMoneyId);

            MySqlDataReader myreader = cmd1.ExecuteReader();
            if (myreader.Read())
            {
                // Fourteen columns are read in money table order, so changing the table's column
                // order changes what lands in each field. Unlike retreiveMoney1, isActive is not
                // read here.
                int strcol = 0;
                this.MoneyId = myreader.GetInt64(strcol++);
                this.MoneyType = myreader.GetValue<string>(strcol++);
                this.MoneyString = myreader.GetValue<string>(strcol++);
                this.MoneyDate = myreader.GetDateTime(strcol++);
                this.MoneyInsertDate = myreader.GetDateTime(strcol++);
                this.CurrId = myreader.GetInt32(strcol++);
                this.CurrVal = myreader.GetDouble(strcol++);
                this.MoneyUserId = myreader.GetInt32(strcol++);
                this.TypeCNTR = myreader.GetInt32(strcol++);
                this.MoneyNotes1 = myreader.GetValue<string>(strcol++);
                this.MoneyNotes2 = myreader.GetValue<string>(strcol++);
                this.MoneyHand = myreader.GetValue<string>(strcol++);
                this.MoneyPrjId = myreader.GetInt64(strcol++);
                this.FileId = myreader.GetInt64(strcol++);
                // The reader must be closed first because the detail loaders reuse the same
                // command.
                myreader.Close();
                this.MoneyDetailList = this.retreiveMoneyDetList(cmd1, "moneydet", 0);
                this.CheckDetailList = RetreiveCheckList(cmd1, "checksdet", 0);
            }
            else
            {
                myreader.Close();
            }
        }

        /// <summary>
        /// Returns {MoneyPos, MoneyNeg} of one detail line that the account has in money of type
        /// ImptMoney, and its detail text through Note. With no such line the result is {0, 0} and
        /// Note is empty.
        /// </summary>
        public static double[] GetPrevMoneyForAcc(string AccId, out string Note)
        {
            Note = "";
            Database.MySQLClass.cmd1.CommandText = " SELECT MoneyPos,MoneyNeg,moneydetString FROM moneydet JOIN money ON money.MoneyId = moneydet.MoneyId "
                + @" WHERE theAccountId = @accId AND money.MoneyType = '"
                + Global.Enums.MoneyType.ImptMoney.ToString() + "' LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@accId", AccId);

            MySqlDataReader myreader = Database.MySQLClass.cmd1.ExecuteReader();
            double[] vals = new double[2];
            if (myreader.Read())
            {
                vals[0] = myreader.GetDouble(0);
                vals[1] = myreader.GetDouble(1);
                Note = myreader.GetValue<string>(2);
            }
            myreader.Close();
            return vals;
        }

       

        /// <summary>
        /// Loads the money row with the given id into this instance, then its detail and check
        /// lists, using the shared command when none is passed. An unknown id leaves the fields
        /// unchanged.
        /// </summary>
        public void retreiveMoney1(long ID, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null) cmd1 = Database.MySQLClass.cmd1;

            cmd1.CommandText = "SELECT * FROM money WHERE MoneyId = " + ID + " LIMIT 1;";
            MySqlDataReader myreader = cmd1.ExecuteReader();
            if (myreader.Read())
            {
                int strcol = 0;
                this.MoneyId = myreader.GetInt64(strcol++);
                this.MoneyType = myreader.GetValue<string>(strcol++);
                this.MoneyString = myreader.GetValue<string>(strcol++);
                this.MoneyDate = myreader.GetDateTime(strcol++);
                this.MoneyInsertDate = myreader.GetDateTime(strcol++);
                this.CurrId = myreader.GetInt32(strcol++);
                this.CurrVal = myreader.GetDouble(strcol++);
                this.MoneyUserId = myreader.GetInt32(strcol++);
                this.TypeCNTR = myreader.GetInt32(strcol++);
                this.MoneyNotes1 = myreader.GetValue<string>(strcol++);
                this.MoneyNotes2 = myreader.GetValue<string>(strcol++);
                this.MoneyHand = myreader.GetValue<string>(strcol++);
                this.MoneyPrjId = myreader.GetInt64(strcol++);
                this.FileId = myreader.GetInt64(strcol++);
                // The fifteenth column, isActive, is read as a single character.
                this.isActive = myreader.GetChar(strcol++);
                myreader.Close();
                this.MoneyDetailList = this.retreiveMoneyDetList(cmd1, "moneydet", 0);
                this.CheckDetailList = RetreiveCheckList(cmd1, "checksdet", 0);
            }
            else
            {
                myreader.Close();
            }
        }


        /// <summary>
        /// Joins the pieces into one statement, for example Find("SELECT MoneyId", "WHERE MoneyType
        /// = 'x'") runs "SELECT MoneyId  FROM money WHERE MoneyType = 'x' ;". It returns the first
        /// table filled by the adapter.
        /// </summary>
        private static DataTable Find(string selectStr = "SELECT * ", string queryStr = "")
        {
            DataSet dataset = null;
            Database.MySQLClass.cmd1.CommandText = selectStr + " FROM money " + queryStr + " ;";
            MySqlDataAdapter myda = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            dataset = new DataSet();
            myda.Fill(dataset);
            return dataset.Tables[0];
        }
    }
}
