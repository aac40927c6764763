/*
 * Builds account-statement and balance-summary rows for reports by running MySQL queries on the
 * shared static commands MySQLClass.cmd1 and cmd2, and appends the results to a DataTable the
 * caller supplies. AddWithoutInvoiceToReport lists one account's movements in a date range, with a
 * running balance that continues from the sums passed in. The two RetreiveSumHasChilds methods
 * total the balance of each child account and split those balances into debit and credit totals.
 * Each query method clears cmd1's parameters, builds the SQL, binds values, reads every row and
 * closes the reader before returning, so calls must not overlap on the shared commands.
 */
using GARDETIA.Global;
using System;

using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;
using Microsoft.VisualBasic;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;



#nullable disable
namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {

        /// <summary>
        /// Overwrites itemStr only when the table has a non-blank entry for itemid. When itemLang
        /// is null or the key is missing, the caller's value stays unchanged.
        /// </summary>
        private static void getItemStringLang(Hashtable itemLang, string itemid, ref string itemStr)
        {
            if (itemLang != null && itemLang.ContainsKey(itemid) && !string.IsNullOrWhiteSpace(itemLang[itemid].ToString()))
                itemStr = itemLang[itemid].ToString();
        }

        /// <summary>
        /// Returns true when CurrPrice is below the lowest sell price for this item and unit in the
        /// current user's MinPriceList. Example: with a minimum of 10 and CurrPrice 9.5, it returns
        /// true. When ShowLimitSellPrice is off, it returns false without querying the database.
        /// </summary>
        private static bool isLimited(bool ShowLimitSellPrice, string itemid, string unit, double CurrPrice)
        {
            if (!ShowLimitSellPrice)
                return false;

            // Uses cmd2 rather than cmd1, so this check can run while a reader on cmd1 is in use
            // elsewhere.
            string minPriceList = UserParameter.CurrentUser.MinPriceList;
            MySQLClass.cmd2.CommandText = "SELECT MIN(sellprice) FROM itemsprices WHERE pricelistid = @pricelistid AND itemid = @itemid AND itemunit = @itemunit";
            MySQLClass.cmd2.Parameters.Clear();
            MySQLClass.cmd2.Parameters.AddWithValue("@pricelistid", minPriceList);
            MySQLClass.cmd2.Parameters.AddWithValue("@itemid", itemid);
            MySQLClass.cmd2.Parameters.AddWithValue("@itemunit", unit);
            object minPriceResult = MySQLClass.cmd2.ExecuteScalar();
            // MIN over no matching rows yields NULL. That becomes an empty string, and the method
            // then returns false.
            string minPrice = minPriceResult == null || minPriceResult == DBNull.Value ? "" : minPriceResult.ToString();
            if (!string.IsNullOrWhiteSpace(minPrice))
            {
                double limit = 0;
                // An unparsable value leaves limit at 0, so only a negative CurrPrice would count
                // as limited.
                double.TryParse(minPrice, out limit);
                if (CurrPrice < limit)
                    return true;
            }
            return false;
        }

        private static string AddInParameters(MySqlCommand cmd, string prefix, string list)
        {
            List<string> names = new List<string>();
            // Names are numbered by names.Count, so each call needs a distinct prefix to avoid
            // clashing with other parameters on the same command.
            foreach (string item in list.Split(','))
            {
                string name = "@" + prefix + names.Count;
                names.Add(name);
                cmd.Parameters.AddWithValue(name, item.Trim().Trim('\''));
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Returns the first decimal number in the text. Example: "x 12.5 y" gives 12.5. If there
        /// is no decimal, it reads the first integer after the fixed Arabic marker.
        /// </summary>
        private static double GetValueLesson(string input)
        {
            // Parses with the invariant culture, so "12.5" reads as 12.5 whatever the machine's
            // locale.
            Match match = Regex.Match(input, @"^.*?([0-9]+\.[0-9]+).*$");
            if (match.Success)
                return Convert.ToDouble(match.Groups[1].Value, CultureInfo.InvariantCulture);

            // When the marker is absent, IndexOf gives -1 and the search starts near the beginning
            // of the text. If no digits follow, double.Parse throws on the empty match.
            int index = input.IndexOf("درس عدد");
            index += "درس عدد".Length;
            return double.Parse(Regex.Match(input.Substring(index), @"\d+").Value);
        }

        /// <summary>
        /// Appends one row per movement detail for AccountID between DateFrom and DateTo. SumIn_Out
        /// starts at PrevSumIn/PrevSumOut, so the running balance column continues an earlier
        /// opening balance. Returns the updated debit and credit totals so the caller can chain
        /// further calls.
        /// </summary>
        public double[] AddWithoutInvoiceToReport(string AccountID, string DateFrom, string DateTo, double PrevSumIn,
                                                double PrevSumOut, DataTable dt, string CurrVal, string CurrId,
                                                string PrjId, bool SpecOrderBy, string SrchStr, bool GroupByDate = false)
        {

            double[] SumIn_Out = new double[2];
            SumIn_Out[0] = PrevSumIn;
            SumIn_Out[1] = PrevSumOut;
            MySqlDataReader DataReader;
            // When the option is "N", references use m.monayhand and the query joins invoices so
            // Manualid can replace the trailing number in titles.
            bool SMove = SystemOptions.GetVal("isActive-Projects") == "N";
            string LastRef = "m.TYPECNTR";
            string moveOrderJoin = " ,'' as '16' ";
            if (SMove)
            {
                LastRef = "m.monayhand";
                moveOrderJoin = ",i.Manualid as '16' ";
            }



            // Converts amounts into the report currency. Movements in CurrId divide by their own
            // stored rate; others divide by @CurrVal. Example: MoneyPos 3000 with m.currval 1500
            // gives 2.
            string MS1 = "IF(m.Currid=@CurrId,d.MoneyPos/m.currval,d.MoneyPos/@CurrVal)";
            string MS2 = "IF(m.Currid=@CurrId,d.MoneyNeg/m.currval,d.MoneyNeg/@CurrVal)";

            // Grouping by date sums all details of one day into a single row. The titles of
            // grouped rows then come from a single row within each group.
            if (GroupByDate)
            {
                MS1 = "SUM(" + MS1 + ")";
                MS2 = "SUM(" + MS2 + ")";
            }

            // Rs1 is the movement title: MoneyString, plus the localized number label and
            // reference for the listed types, plus " - " and the detail text when that text is
            // present. Movements of types other than Maint and ByHand need a non-zero amount. The
            // search filter applies in HAVING because it matches the computed Rs1 alias.
            MySQLClass.cmd1.CommandText = @" SELECT IF(d.MoneyDetString = '',IF(m.MoneyType LIKE 'MoneyIn' || m.MoneyType LIKE 'MoneyOut' || m.MoneyString LIKE 'حركة استئجار' || m.MoneyType LIKE 'Byhand',CONCAT(m.MoneyString,' " + Functions.getLangStr("Number") + @" ',"
                + LastRef + @",' '),m.MoneyString), " + Environment.NewLine + @" CONCAT(IF(m.MoneyType LIKE 'MoneyIn' || m.MoneyType LIKE 'MoneyOut' || m.MoneyString LIKE 'حركة استئجار' || m.MoneyType LIKE 'Byhand',CONCAT(m.MoneyString,' " + Functions.getLangStr("Number") + @" ',"
                + LastRef + @",' '),m.MoneyString),' - ',d.MoneyDetString)) AS Rs1, " + Environment.NewLine +
                @" m.MoneyNotes2,m.MoneyDate ,"+ MS1 + @"," + MS2 + 
                @",IFNULL(moneynotes1,'') as 'invnote' " + Environment.NewLine +
                @" ,'','','','','','','','',m.moneyid,d.theinvoiceid AS '15'" + moveOrderJoin + ",m.moneytype AS '17'  FROM moneydet AS d JOIN money AS m ON d.MoneyId = m.MoneyId "
                + Environment.NewLine + (SMove ? " LEFT JOIN invoices AS i ON d.theinvoiceid = i.invoiceid " : " ") + Environment.NewLine + @" WHERE d.theAccountId = @AccountID " +
                " AND DATE(m.MoneyDate) BETWEEN @DateFrom AND @DateTo " + Environment.NewLine
                + @" AND IF(m.moneytype != 'Maint' AND m.moneytype != 'ByHand',( d.MoneyPos != 0 OR d.MoneyNeg != 0), TRUE) "
                + Environment.NewLine + (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ")
                + Environment.NewLine + (GroupByDate ? " GROUP BY DATE(m.MoneyDate) " : "")
                + Environment.NewLine + (string.IsNullOrWhiteSpace(SrchStr) ? "" : " HAVING Rs1 LIKE CONCAT('%', @SrchStr, '%') ") + " ORDER BY "
                + (SpecOrderBy ? " m.moneytype ASC," : " ") + " m.MoneyDate,m.MoneyId,d.detid ASC;";

            // Parameters are cleared first because cmd1 is shared. @PrjId and @SrchStr are bound
            // even when the SQL does not use them.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrId", CurrId);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrVal", CurrVal);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.cmd1.Parameters.AddWithValue("@SrchStr", SrchStr);
            DataReader = MySQLClass.cmd1.ExecuteReader();
            // moveIDs holds the money ids whose notes have already been appended, so a movement
            // with several details shows its notes only once.
            string Title, Date, InvNumber, InvoiceString, ProjectString; List<string> moveIDs = new List<string>(); 
            while (DataReader.Read())
            {
                Date =  DataReader.GetDateTime(2).ToString(HelperVars.DateOnlyFormat);

                double debt = DataReader.GetDouble(3);
                double credit = DataReader.GetDouble(4);
                ProjectString = DataReader.GetValue<string>(14);
                Title = DataReader.GetValue<string>(0);
                InvNumber = DataReader.GetValue<string>(1);
                // Column 17 is the movement type. Only types starting with "Invoice" append the
                // invoice note from column 5.
                if (DataReader.GetValue<string>(17).StartsWith("Invoice"))
                    InvoiceString = DataReader.GetValue<string>(5);
                else
                    InvoiceString = "";

                /*Begin Special Movement*/
                if(SMove && (!DataReader.GetValue<string>(15).Equals("0")))
                {
                    // Keeps the title up to and including its last inner space, then appends
                    // Manualid. Example: "Sale No 12 " trimmed to "Sale No 12" keeps "Sale No "
                    // and becomes "Sale No 77" when Manualid is 77.
                    Title = Title.Substring(0, (Title.Trim().LastIndexOf(' ')) + 1) + DataReader.GetValue<string>(16);
                }
                /*End of Special Movement*/
                if (!InvNumber.Trim().Equals("") && !moveIDs.Contains(ProjectString))
                {
                    // Column 14 is m.moneyid, despite the ProjectString name.
                    moveIDs.Add(ProjectString);
                    Title = Title + " - " + InvNumber;
                }
                if (!InvoiceString.Trim().Equals(""))
                {
                    Title = Title + " - " + InvoiceString;
                }
                // For grouped days, only the net amount is kept on one side. Example: debit 100
                // and credit 30 become debit 70 and credit 0. Days that net to zero add no row and
                // leave the totals unchanged.
                if (GroupByDate)
                {
                    if (debt == credit)
                        continue;
                    if (debt - credit > 0)
                    {
                        debt -= credit;
                        credit = 0;
                    }
                    else
                    {
                        credit -= debt;
                        debt = 0;
                    }
                }

                // The running totals are updated before the row is added, so each row's balance
                // column includes its own amount.
                SumIn_Out[0] += debt;
                SumIn_Out[1] += credit;
                // Rows carry the title, date, amounts to two decimals, the running balance, the
                // constant "2", eight empty cells and the money id.
                dt.Rows.Add(Title, Date, debt.ToString("0.00"), credit.ToString("0.00"), TotalFormat(SumIn_Out[0] - SumIn_Out[1], "0.0"), "2", "", "", "", "", "", "", "", "", DataReader.GetValue<string>(14));
            }
            DataReader.Close();

            // The reader must be closed before cmd1 can run another query, which the return path
            // does.
            return SumIn_Out;
        }

        /// <summary>
        /// Adds one row per child account with a non-zero balance and returns positive totals: [0]
        /// holds debit balances, [1] holds credit balances, and [2] holds the gold total. Example:
        /// balances +50, -20 and -5 return {50, 25, 0}. AccountID is either a prefix whose children
        /// are matched with LIKE, or a comma list of exact ids.
        /// </summary>
        public double[] RetreiveSumHasChilds1(string AccountID, System.Data.DataTable dt,
               int PosOrNeg, string PlaceId, string PrjId, string lateAcc, int SortType,
            bool hideTel = false , bool HideMovement = false, string fromTo = "", bool GoldSys = false, bool Egmaly1 = false, string groupid = "")
        {
            // pointCount is the format for check sums. A setting of 3 gives "0.000"; settings of 0
            // or 1 keep "0.0". A non-numeric setting makes int.Parse throw.
            string pointCount = "0.0";
            string numberOfDecimalPlaces = SystemOptions.GetVal("Decimal-Places");
            if (int.Parse(numberOfDecimalPlaces) > 1)
            {
                pointCount = "0.";
                for (int i = 0; i < int.Parse(numberOfDecimalPlaces); i++)
                {
                    pointCount += "0";
                }
            }

            bool isDof3aAccountMoneyToShow = SystemOptions.GetVal("Last-Dof3a-Account-Money").Equals("Y");
            bool hasNumbering = SystemOptions.GetVal("Account-Money-Numbering").Equals("Y");
            bool isSortByArea = false;
            double[] masa = new double[3];
            // Parameters must be cleared before the SQL is built, because AddInParameters binds
            // the IN-list values while the text is being assembled.
            MySQLClass.cmd1.Parameters.Clear();
            // With Egmaly1, accounts whose parentid is 6 or more are shown under their parent's
            // name and grouped by parentid. A groupid restricts the rows to members of that group.
            // The account itself, id 0 and AccountType 2 are excluded.
            MySQLClass.cmd1.CommandText = @"SELECT " + (!Egmaly1 ? "acc.AccountString" : " IF(acc.parentid >= 6,acparent.AccountString, acc.AccountString) ") + @",acc.Tel1,MAX(M.MoneyDate) AS DateMax,IFNULL(SUM(D.MoneyPos),0),IFNULL(SUM(D.MoneyNeg),0),acc.Address,IFNULL(p.addressstring,'غير محدد'),acc.accountid"
                + (GoldSys ? ",IFNULL(SUM(idet.quantity*idet.col1),'')  AS holla " : ",'' ") + Environment.NewLine + (isDof3aAccountMoneyToShow ? @",IFNULL(res.dof3adate,'') " : " ,'' ") + Environment.NewLine + @" FROM accounts AS acc LEFT JOIN moneydet AS D ON acc.AccountId = D.theAccountId "
                + Environment.NewLine + @" LEFT JOIN money AS M ON M.MoneyId = D.MoneyId "
                + Environment.NewLine + @" LEFT JOIN places AS p ON p.addressid = acc.address " + Environment.NewLine + " JOIN accounts AS acparent ON acparent.accountid = acc.parentid " + Environment.NewLine +
                (GoldSys ? @" LEFT JOIN invoicesdet AS idet ON idet.theinvoiceid = d.theinvoiceid AND idet.spcol8 = 'a_Gold' AND idet.spcol7 = '1' " : "") + Environment.NewLine  +
                (isDof3aAccountMoneyToShow ? @" LEFT JOIN (SELECT mmdet.theaccountid,MAX(moneydate) AS dof3adate " + Environment.NewLine +
                @" FROM money AS mm JOIN moneydet AS mmdet ON mm.moneyid = mmdet.moneyid AND mm.moneytype = 'MoneyIn' GROUP BY mmdet.theaccountid) AS res " + Environment.NewLine +
                @" ON res.theaccountid = acc.accountid " : "") + Environment.NewLine +
                (string.IsNullOrWhiteSpace(groupid) ? " " : " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @groupid ") + Environment.NewLine +
                @" WHERE " + (AccountID.Contains(",") ? " acc.AccountID IN (" + AddInParameters(MySQLClass.cmd1, "acc", AccountID) + ") " : " acc.AccountID LIKE CONCAT(@AccountID, '%') ") + Environment.NewLine + @" AND acc.AccountId != @AccountID"
                + " AND acc.AccountId !=0 AND acc.AccountType != 2 " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ") + Environment.NewLine;
            // The "place" and "late" prefixes keep these IN parameters apart from the "acc" ones
            // added for a comma-list AccountID.
            if (!string.IsNullOrWhiteSpace(PlaceId))
                MySQLClass.cmd1.CommandText += @" AND acc.Address IN (" + AddInParameters(MySQLClass.cmd1, "place", PlaceId) + ") " + Environment.NewLine;


            if (!string.IsNullOrWhiteSpace(lateAcc))
                MySQLClass.cmd1.CommandText += @" AND acc.AccountID IN (" + AddInParameters(MySQLClass.cmd1, "late", lateAcc) + ") " + Environment.NewLine;

            string dateFrom = "", dateTo = "";
            // fromTo is "from$to". A value without '$' makes dateFromTo[1] throw. Filtering on
            // M.MoneyDate in WHERE drops accounts that have no movement in the range, even though
            // the join is a LEFT JOIN.
            if (!string.IsNullOrWhiteSpace(fromTo))
            {
                var dateFromTo = fromTo.Split('$');
                dateFrom = dateFromTo[0];
                dateTo = dateFromTo[1];
                MySQLClass.cmd1.CommandText += @"  AND DATE(M.MoneyDate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) " + Environment.NewLine;
            }

            // HAVING compares the balance formatted to one decimal, so 0.04 becomes "0.0" and is
            // dropped while 0.06 is kept. With GoldSys, a gold total beyond ±1 also keeps the row.
            MySQLClass.cmd1.CommandText += @" GROUP BY " + (!Egmaly1 ? " acc.AccountID " : " IF(acc.parentid >= 6,acc.parentid, acc.AccountID) ") + Environment.NewLine +
                @" HAVING ("+(GoldSys ? " (holla > 1 OR holla < -1) OR " : "") +@" FORMAT((SUM(D.MoneyPos)-SUM(D.MoneyNeg)),1) != 0) " + Environment.NewLine;


            // These conditions are added with AND to the HAVING above. A value of 1 keeps debit
            // balances, 2 keeps credit balances, and any other value keeps both.
            if (PosOrNeg == 1)
                MySQLClass.cmd1.CommandText += " AND ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) > 0) " + Environment.NewLine;
            else if (PosOrNeg == 2)
                MySQLClass.cmd1.CommandText += " AND ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) < 0) " + Environment.NewLine;



            // Sort 2 orders by address so that area header rows can be inserted when the address
            // changes. Sort 3 orders by the latest movement date. Other values add no ORDER BY.
            if (SortType == 0)
                MySQLClass.cmd1.CommandText += @" ORDER BY acc.AccountId ASC; " + Environment.NewLine;
            else if (SortType == 1)
                MySQLClass.cmd1.CommandText += @" ORDER BY acc.AccountString ASC; " + Environment.NewLine;
            else if (SortType == 2)
            {
                isSortByArea = true;
                MySQLClass.cmd1.CommandText += @" ORDER BY acc.Address DESC,acc.AccountString; " + Environment.NewLine;
            }
            else if (SortType == 3)
            {
                MySQLClass.cmd1.CommandText += @" ORDER BY DateMax; " + Environment.NewLine;

            }
            // Every parameter is bound even when unused, so the SQL can reference any of them
            // without further checks.
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.cmd1.Parameters.AddWithValue("@groupid", groupid);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", dateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", dateTo);

            MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
            string title, phone, placeString = "";
            double oldDebt = 0;
            int NumberingIndex = 1; string dof3aAccountMoneyDate;
            while (dataReader.Read())
            {
                title = "";
                if (hasNumbering)
                {
                    title += $"{NumberingIndex++}# ";
                }
                title += dataReader.GetValue<string>(0);
                phone = "";
                if (!hideTel)
                {
                    phone = dataReader.GetValue<string>(1);
                }
                double positive = dataReader.GetDouble(3);
                double negative = dataReader.GetDouble(4);
                dof3aAccountMoneyDate = "";
                if(isDof3aAccountMoneyToShow)
                {
                    try {
                        // The number of days since the last MoneyIn date, rounded. Zero is
                        // replaced by a fixed word, and an unreadable value such as an empty or
                        // NULL column becomes "-".
                        dof3aAccountMoneyDate = Math.Round((HelperVars.NowDate - dataReader.GetDateTime(9)).TotalDays).ToString();
                        if (dof3aAccountMoneyDate.Equals("0")) dof3aAccountMoneyDate = "اليوم"; 
                    }
                     catch
                    {
                        dof3aAccountMoneyDate = "-";
                    }
                }
                string lastMovementInDays = "";
                // The try statement is the whole body of the if, so with HideMovement the days
                // cell stays empty.
                if(!HideMovement)
                try {
                    lastMovementInDays = Math.Round((HelperVars.NowDate - dataReader.GetDateTime(2)).TotalDays).ToString(); if (lastMovementInDays.Equals("0")) lastMovementInDays = "اليوم"; }

                catch { lastMovementInDays = "-"; }

                // placeString starts empty, so the first area gets a header unless its address is
                // blank. Each change adds a blank row and a row holding the place name. Example:
                // addresses 3, 3, 1 produce headers before the first row and before the row with
                // address 1.
                if (isSortByArea && !dataReader.GetValue<string>(5).Equals(placeString))
                {
                    dt.Rows.Add("", "", "", "");
                    dt.Rows.Add(dataReader.GetValue<string>(6), "", "", "");
                }
                double money = positive - negative;
                // With GoldSys, rows are added even at zero balance, since the HAVING clause may
                // have kept them for gold alone. Such a row goes to the credit side because money
                // is not above 0.
                if (money != 0 || GoldSys)
                {
                    oldDebt = 0;
                    // Without GoldSys, column 8 is an empty string and GetDouble fails, so the
                    // catch leaves oldDebt at 0 and the cell empty.
                    try { oldDebt = dataReader.GetDouble(8); } catch { }
                    if (money > 0)
                    {
                        masa[0] += money;
                        dt.Rows.Add(title, phone, lastMovementInDays,
                            string.Format("{0:n" + numberOfDecimalPlaces + "}", (positive - negative)), "",
                            dataReader.GetValue<string>(7), oldDebt == 0 ? "" : oldDebt.ToString("0.000"), dof3aAccountMoneyDate,"","" );
                    }
                    else
                    {
                        masa[1] += money;
                        dt.Rows.Add(title, phone, lastMovementInDays, "",
                            string.Format("{0:n" + numberOfDecimalPlaces + "}", (negative - positive)),
                            dataReader.GetValue<string>(7), oldDebt == 0 ? "" : oldDebt.ToString("0.000"), dof3aAccountMoneyDate, "", ""   );
                    }
                }
                // oldDebt holds this row's gold total when GoldSys is on.
                if (GoldSys)
                {
                    masa[2] += oldDebt;
                }
                placeString = dataReader.GetValue<string>(5);
            }
            dataReader.Close();
            // Fills columns 8 and 9 of every row in dt, including area header rows, using the
            // account id stored in column 5. Values that cannot be parsed become 0 in pointCount
            // format.
            if (SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "Y" || SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "D")
            {
                for (int t = 0; t < dt.Rows.Count; t++)
                {
                    string chckInCon = Check.getSumChecksAcc(dt.Rows[t][5].ToString(), false);
                    double consc = 0;
                    double.TryParse(chckInCon.ToString(), out consc);
                    dt.Rows[t][8] = consc.ToString(pointCount);
                    consc = 0;
                    double.TryParse(Check.SumMyReturnChecks(dt.Rows[t][5].ToString()), out consc);
                    dt.Rows[t][9] = consc.ToString(pointCount);
                }
            }
            // masa[1] collects negative balances, so the sign is flipped to return magnitudes.
            if (masa[0] < 0) masa[0] *= -1;
            if (masa[1] < 0) masa[1] *= -1;
            return masa;
        }

        /// <summary>
        /// Like RetreiveSumHasChilds1, but it always filters movements between DFrom and DTo,
        /// always shows the phone and the days since the last movement, and returns only debit and
        /// credit totals. Rows have six cells. AccountID is always treated as a prefix.
        /// </summary>
        public double[] RetreiveSumHasChilds2(string AccountID, string DFrom, string DTo, System.Data.DataTable dt,
                       int PosOrNeg, string PlaceId, string PrjId, string lateAcc, int SortType, string groupid = "")
        {
            string pointCount = "0.0";
            string numberOfDecimalPlaces = SystemOptions.GetVal("Decimal-Places");
            if (int.Parse(numberOfDecimalPlaces) > 1)
            {
                pointCount = "0.";
                for (int po = 0; po < int.Parse(numberOfDecimalPlaces); po++)
                {
                    pointCount += "0";
                }
            }

            bool isSortByArea = false;
            double[] masa = new double[2];
            bool hasNumbering = SystemOptions.GetVal("Account-Money-Numbering").Equals("Y");
            MySQLClass.cmd1.Parameters.Clear();
            // The date condition in WHERE drops accounts that have no movements in the range, so
            // only balances from movements in the period are summed.
            MySQLClass.cmd1.CommandText = @" SELECT AccountString,Tel1,MAX(M.MoneyDate),IFNULL(SUM(D.MoneyPos),0),IFNULL(SUM(D.MoneyNeg),0),acc.address,IFNULL(p.addressstring,'غير محدد'),acc.accountid " +
                @" FROM accounts as acc LEFT JOIN moneydet AS D ON acc.AccountId = D.theAccountId LEFT JOIN money AS M ON M.MoneyId = D.MoneyId " +
                @" LEFT JOIN places AS p ON p.addressid = acc.address "
                + (string.IsNullOrWhiteSpace(groupid) ? " " : " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @groupid ") + Environment.NewLine +
                @" WHERE acc.AccountID LIKE CONCAT(@AccountID, '%') AND acc.AccountId != @AccountID AND acc.AccountId !=0 AND AccountType != 2  AND DATE(M.MoneyDate) BETWEEN @DFrom AND @DTo "
                + (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @PrjId ");
            if (!string.IsNullOrWhiteSpace(PlaceId))
                MySQLClass.cmd1.CommandText += @" AND acc.Address IN (" + AddInParameters(MySQLClass.cmd1, "place", PlaceId) + ") ";


            if (!string.IsNullOrWhiteSpace(lateAcc))
                MySQLClass.cmd1.CommandText += @" AND acc.AccountID IN (" + AddInParameters(MySQLClass.cmd1, "late", lateAcc) + ") ";


            MySQLClass.cmd1.CommandText += @" GROUP BY acc.AccountID ";
            // Each choice is a separate HAVING. A value of 0 drops balances that round to 0.0, 1
            // keeps debit balances, 2 keeps credit balances, and any other value adds no filter.
            if (PosOrNeg == 0)
                MySQLClass.cmd1.CommandText += " HAVING FORMAT(IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0),1) != 0 ";
            else if (PosOrNeg == 1)
                MySQLClass.cmd1.CommandText += " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) > 0) ";
            else if (PosOrNeg == 2)
                MySQLClass.cmd1.CommandText += " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) < 0) ";


            if (SortType == 0)
                MySQLClass.cmd1.CommandText += " ORDER BY acc.AccountId ASC; ";
            else if (SortType == 1)
                MySQLClass.cmd1.CommandText += " ORDER BY AccountString ASC; ";
            else if (SortType == 2)
            {
                isSortByArea = true;
                MySQLClass.cmd1.CommandText += " ORDER BY acc.Address DESC,AccountString; ";
            }

            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@DFrom", DFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DTo", DTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
            MySQLClass.cmd1.Parameters.AddWithValue("@groupid", groupid);
            MySqlDataReader dataReader = MySQLClass.cmd1.ExecuteReader();
            string title, phone, placeString = "";
            int NumberingIndex = 1;
            while (dataReader.Read())
            {
                title = "";
                if (hasNumbering)
                {
                    title += $"{NumberingIndex++}# ";
                }
                title += dataReader.GetValue<string>(0);
                phone = dataReader.GetValue<string>(1);
                double positive = dataReader.GetDouble(3);
                double negative = dataReader.GetDouble(4);
                string lastMovementInDays = "";
                try { lastMovementInDays = Math.Round((HelperVars.NowDate - dataReader.GetDateTime(2)).TotalDays).ToString(); if (lastMovementInDays.Equals("0")) lastMovementInDays = "اليوم"; }
                catch { lastMovementInDays = "-"; }

                // As in the first method, a blank row and a place-name row mark each change of
                // address when sorting by area.
                if (isSortByArea && !dataReader.GetValue<string>(5).Equals(placeString))
                {
                    dt.Rows.Add("", "", "", "");
                    dt.Rows.Add(dataReader.GetValue<string>(6), "", "", "");
                }
                double money = positive - negative;
                if (money != 0)
                {
                    if (money > 0)
                    {
                        masa[0] += money;
                        dt.Rows.Add(title, phone, lastMovementInDays,
                            string.Format("{0:n" + numberOfDecimalPlaces + "}", (positive - negative)), "",
                            dataReader.GetValue<string>(7));
                    }
                    else
                    {
                        masa[1] += money;
                        dt.Rows.Add(title, phone, lastMovementInDays, "",
                            string.Format("{0:n" + numberOfDecimalPlaces + "}", (negative - positive)),
                            dataReader.GetValue<string>(7));
                    }
                }
                placeString = dataReader.GetValue<string>(5);
            }
            dataReader.Close();
            // Both totals are returned as non-negative magnitudes. Example: credit balances of -20
            // and -5 make masa[1] equal 25.
            if (masa[0] < 0) masa[0] *= -1;
            if (masa[1] < 0) masa[1] *= -1;
            return masa;
        }

    }

   

}
