/*
 * Builds balance listings for the child accounts of a parent account, filling a caller-supplied
 * DataTable and returning the totals of positive and negative balances. Each listing method
 * composes one grouped SQL query on the shared command MySQLClass.cmd1, with optional filters for
 * group, project, places, an explicit account list, balance sign and sort order, then reads it row
 * by row. AddInListParameters turns comma-separated filter lists into numbered parameters on that
 * command, so it must run after Parameters.Clear and before ExecuteReader. The caller's table
 * needs at least six columns, and ten when check values are filled in.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace GARDETIA.Classes;

public partial class Money : ICloneable
{
    /// <summary>
    /// Lists every account whose id starts with AccountID, except the parent itself, id 0 and type
    /// 2 accounts, with balances over all dates. One row is added per account, plus heading rows
    /// when SortType is 2. It returns {sum of positive balances, sum of negative balances}, both as
    /// non-negative magnitudes.
    /// </summary>
    public double[] RetreiveSumHasChilds3(string AccountID, DataTable dt, int PosOrNeg, string PlaceId, string PrjId, string lateAcc, int SortType, string groupid = "")
    {
        // Format string for check amounts: "Decimal-Places" of 3 gives "0.000"; a value of 1 or
        // less keeps "0.0". int.Parse throws if the option is not an integer.
        string accstrRevstr = "0.0";
        var decimalPlaces = SystemOptions.GetVal("Decimal-Places");
        if (int.Parse(decimalPlaces) > 1)
        {
            accstrRevstr = "0.";
            for (int x = 0; x < int.Parse(decimalPlaces); x++)
            {
                accstrRevstr += "0";
            }
        }
        // When the option is "Y", each account name is prefixed with a running number such as "1#
        // ". Heading rows do not advance the counter.
        var accountNumb = SystemOptions.GetVal("Account-Money-Numbering").Equals("Y");
        var revSort2 = false;
        double[] sumAmount = new double[2];
        // LEFT JOINs keep accounts with no movements, which then sum to 0. The project filter uses
        // IFNULL so that such movement-less rows still pass. A non-empty groupid adds an inner
        // join that keeps only members of that group.
        MySQLClass.cmd1.CommandText = " SELECT AccountString,Tel1,MAX(M.MoneyDate),IFNULL(SUM(D.MoneyPos),0),IFNULL(SUM(D.MoneyNeg),0),acc.address,IFNULL(p.addressstring,'غير محدد'),acc.accountid  FROM accounts as acc LEFT JOIN moneydet AS D ON acc.AccountId = D.theAccountId LEFT JOIN money AS M ON M.MoneyId = D.MoneyId  LEFT JOIN places AS p ON p.addressid = acc.address " +
                                      (string.IsNullOrWhiteSpace(groupid) ? " " : " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @GroupId ") + Environment.NewLine +
                                      " WHERE acc.AccountID LIKE CONCAT(@AccountID, '%') AND acc.AccountId != @AccountID AND acc.AccountId !=0 AND AccountType != 2 " + (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND IFNULL(m.moneyprjid,@PrjId) = @PrjId ");
        // The clear must come before AddInListParameters, because that helper adds its parameters
        // to this same command.
        MySQLClass.cmd1.Parameters.Clear();
        if (!string.IsNullOrWhiteSpace(PlaceId))
        {
            MySQLClass.cmd1.CommandText += " AND acc.Address IN (" + AddInListParameters(MySQLClass.cmd1, "PlaceIdItem", PlaceId) + ") ";
        }
        if (!string.IsNullOrWhiteSpace(lateAcc))
        {
            MySQLClass.cmd1.CommandText += " AND acc.AccountID IN (" + AddInListParameters(MySQLClass.cmd1, "LateAccItem", lateAcc) + ") ";
        }

        MySQLClass.cmd1.CommandText += " GROUP BY acc.AccountID ";
        // PosOrNeg 1 keeps balances of zero or more and 2 keeps zero or less, so zero balances
        // pass both. Any other value applies no balance filter.
        if (PosOrNeg == 1)
        {
            MySQLClass.cmd1.CommandText += " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) >= 0) ";
        }
        else if (PosOrNeg == 2)
        {
            MySQLClass.cmd1.CommandText += " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) <= 0) ";
        }
        // A SortType outside 0 to 2 leaves the result unordered.
        if (SortType == 0)
        {
            MySQLClass.cmd1.CommandText += " ORDER BY acc.AccountId ASC; ";
        }
        else if (SortType == 1)
        {
            MySQLClass.cmd1.CommandText += " ORDER BY AccountString ASC; ";
        }
        else if (SortType == 2)
        {
            revSort2 = true;
            MySQLClass.cmd1.CommandText += " ORDER BY acc.Address DESC,AccountString; ";
        }
        MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
        MySQLClass.cmd1.Parameters.AddWithValue("@GroupId", groupid);
        MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
        MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
        // lastP holds the previous row's address so that a change of place can be detected.
        // Because it starts empty, the first group gets a heading unless its address reads as an
        // empty string.
        string lastP = "";
        int aCounter = 1;
        while (myReader.Read())
        {
            string Name = "";
            if (accountNumb)
            {
                Name += $"{aCounter++}# ";
            }
            Name += myReader.GetValue<string>(0);
            string Tel = myReader.GetValue<string>(1);
            double Credit = myReader.GetDouble(3);
            double Debit = myReader.GetDouble(4);
            string Period;
            // Period is the number of whole days, rounded, since the latest movement, with a fixed
            // label in place of 0. Reading the date fails when MAX(MoneyDate) is NULL, as for an
            // account without movements, and that case shows "-".
            try
            {
                Period = Math.Round((HelperVars.NowDate - myReader.GetDateTime(2)).TotalDays).ToString();
                if (Period.Equals("0"))
                {
                    Period = "اليوم";
                }
            }
            catch
            {
                Period = "-";
            }

            // With address sorting, each new place is preceded by a blank row and a row holding
            // the place name.
            if (revSort2 && !myReader.GetValue<string>(5).Equals(lastP))
            {
                dt.Rows.Add(new object[] { "", "", "", "" });
                dt.Rows.Add(new object[] { myReader.GetValue<string>(6), "", "", "" });
            }
            // Column 3 takes net credit and column 4 net debit, and column 5 always holds the
            // account id. With Pos 500 and Neg 200, column 3 shows 300 and sumAmount[0] grows by
            // 300. With Pos 100 and Neg 250, column 4 shows 150 and sumAmount[1] drops by 150.
            double totalAmount = Credit - Debit;
            if (totalAmount == 0)
            {
                dt.Rows.Add(new object[] { Name, Tel, Period, "", "", myReader.GetValue<string>(7) });
            }
            else if (totalAmount > 0)
            {
                sumAmount[0] += totalAmount;
                // With "Decimal-Places" of 2 the format is "{0:n2}", so 1234.5 prints as
                // "1,234.50" in the current culture.
                dt.Rows.Add(new object[] { Name, Tel, Period, string.Format("{0:n" + decimalPlaces + "}", Credit - Debit), "", myReader.GetValue<string>(7) });
            }
            else
            {
                sumAmount[1] += totalAmount;
                dt.Rows.Add(new object[] { Name, Tel, Period, "", string.Format("{0:n" + decimalPlaces + "}", Debit - Credit), myReader.GetValue<string>(7) });
            }
            lastP = myReader.GetValue<string>(5);
        }
        // The reader is closed before the check lookups run further queries, since a MySQL
        // connection allows only one open reader.
        myReader.Close();
        // Runs over every row in dt, including heading rows and any rows already present. It looks
        // up check totals by the account id in column 5 and writes them to columns 8 and 9. A
        // value that does not parse becomes 0 because TryParse sets it on failure.
        if (SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "Y" || SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "D")
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string sumch = Check.getSumChecksAcc(dt.Rows[i][5].ToString(), false, "", "");
                double sumValue = 0;
                double.TryParse(sumch.ToString(), out sumValue);
                dt.Rows[i][8] = sumValue.ToString(accstrRevstr);
                sumValue = 0;
                double.TryParse(Check.SumMyReturnChecks(dt.Rows[i][5].ToString()), out sumValue);
                dt.Rows[i][9] = sumValue.ToString(accstrRevstr);
            }
        }
        // sumAmount[1] builds up as a negative number, so it is flipped here. Both returned values
        // are therefore magnitudes.
        if (sumAmount[0] < 0)
        {
            sumAmount[0] *= -1;
        }
        if (sumAmount[1] < 0)
        {
            sumAmount[1] *= -1;
        }
        return sumAmount;
    }
    /// <summary>
    /// Same listing as RetreiveSumHasChilds3, but balances count only movements dated between DFrom
    /// and DTo. It does not fill the check columns 8 and 9.
    /// </summary>
    public double[] RetreiveSumHasChilds4(string AccountID, string DFrom, string DTo, DataTable dt, int PosOrNeg, string PlaceId, string PrjId, string lateAcc, int SortType, string groupid = "")
    {
        string accstrRevstr = "0.0";
        var decimalPlaces = SystemOptions.GetVal("Decimal-Places");
        if (int.Parse(decimalPlaces) > 1)
        {
            accstrRevstr = "0.";
            for (int x = 0; x < int.Parse(decimalPlaces); x++)
            {
                accstrRevstr += "0";
            }
        }
        var accountNumb = SystemOptions.GetVal("Account-Money-Numbering").Equals("Y");
        bool revSort2 = false;
        double[] sumAmount = new double[2];
        // The date test sits in WHERE, so movements outside the range are dropped before summing.
        // An account whose movements all fall outside the range disappears from the result. An
        // account with no movements at all passes only when DFrom is not after DTo, because IFNULL
        // substitutes DFrom.
        MySQLClass.cmd1.CommandText = " SELECT AccountString,Tel1,MAX(money.MoneyDate),IFNULL(SUM(moneydet.MoneyPos),0),IFNULL(SUM(moneydet.MoneyNeg),0),acc.address,IFNULL(p.addressstring,'غير محدد'),acc.accountid  FROM accounts as acc LEFT OUTER JOIN moneydet ON acc.accountid = theaccountid  LEFT OUTER JOIN money ON money.moneyid = moneydet.moneyid  LEFT JOIN places AS p ON p.addressid = acc.address " +
                                      (string.IsNullOrWhiteSpace(groupid) ? " " : " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @GroupId ") + Environment.NewLine +
                                      " WHERE IFNULL(DATE(money.MoneyDate),@DFrom) BETWEEN @DFrom AND @DTo  AND acc.AccountID LIKE CONCAT(@AccountID, '%') AND acc.AccountId != @AccountID AND acc.AccountId !=0 AND AccountType != 2 " + (string.IsNullOrWhiteSpace(PrjId) ? "" : " AND IFNULL(money.moneyprjid,@PrjId) = @PrjId ");
        MySQLClass.cmd1.Parameters.Clear();
        if (!string.IsNullOrWhiteSpace(PlaceId))
        {
            MySQLClass.cmd1.CommandText += " AND acc.Address IN (" + AddInListParameters(MySQLClass.cmd1, "PlaceIdItem", PlaceId) + ") ";
        }
        if (!string.IsNullOrWhiteSpace(lateAcc))
        {
            MySQLClass.cmd1.CommandText += " AND acc.AccountID IN (" + AddInListParameters(MySQLClass.cmd1, "LateAccItem", lateAcc) + ") ";
        }
        MySQLClass.cmd1.CommandText += " GROUP BY acc.accountid";
        if (PosOrNeg == 1)
        {
            MySQLClass.cmd1.CommandText += " HAVING ((IFNULL(SUM(moneydet.MoneyPos),0)-IFNULL(SUM(moneydet.MoneyNeg),0)) >= 0) ";
        }
        else if (PosOrNeg == 2)
        {
            MySQLClass.cmd1.CommandText += " HAVING ((IFNULL(SUM(moneydet.MoneyPos),0)-IFNULL(SUM(moneydet.MoneyNeg),0)) <= 0) ";
        }

        if (SortType == 0)
        {
            MySQLClass.cmd1.CommandText += " ORDER BY acc.AccountId ASC; ";
        }
        else if (SortType == 1)
        {
            MySQLClass.cmd1.CommandText += " ORDER BY AccountString ASC; ";
        }
        else if (SortType == 2)
        {
            revSort2 = true;
            MySQLClass.cmd1.CommandText += " ORDER BY acc.Address DESC,AccountString; ";
        }
        MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
        MySQLClass.cmd1.Parameters.AddWithValue("@DFrom", DFrom);
        MySQLClass.cmd1.Parameters.AddWithValue("@DTo", DTo);
        MySQLClass.cmd1.Parameters.AddWithValue("@GroupId", groupid);
        MySQLClass.cmd1.Parameters.AddWithValue("@PrjId", PrjId);
        MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
        string lastP = "";
        int aCounter = 1;
        while (myReader.Read())
        {
            string Name = "";
            if (accountNumb)
            {
                Name += $"{aCounter++}# ";
            }
            Name += myReader.GetValue<string>(0);
            string Tel = myReader.GetValue<string>(1);
            double Credit = myReader.GetDouble(3);
            double Debit = myReader.GetDouble(4);
            string Period;
            try
            {
                Period = Math.Round((HelperVars.NowDate - myReader.GetDateTime(2)).TotalDays).ToString();
                if (Period.Equals("0"))
                {
                    Period = "اليوم";
                }
            }
            catch
            {
                Period = "-";
            }
            if (revSort2 && !myReader.GetValue<string>(5).Equals(lastP))
            {
                dt.Rows.Add(new object[] { "", "", "", "" });
                dt.Rows.Add(new object[] { myReader.GetValue<string>(6), "", "", "" });
            }
            double totalAmount = Credit - Debit;
            if (totalAmount == 0)
            {
                dt.Rows.Add(new object[] { Name, Tel, Period, "", "", myReader.GetValue<string>(7) });
            }
            else if (totalAmount > 0)
            {
                sumAmount[0] += totalAmount;
                dt.Rows.Add(new object[] { Name, Tel, Period, string.Format("{0:n" + decimalPlaces + "}", Credit - Debit), "", myReader.GetValue<string>(7) });
            }
            else
            {
                sumAmount[1] += totalAmount;
                dt.Rows.Add(new object[] { Name, Tel, Period, "", string.Format("{0:n" + decimalPlaces + "}", Debit - Credit), myReader.GetValue<string>(7) });
            }
            lastP = myReader.GetValue<string>(5);
        }
        myReader.Close();
        if (sumAmount[0] < 0)
        {
            sumAmount[0] *= -1;
        }
        if (sumAmount[1] < 0)
        {
            sumAmount[1] *= -1;
        }
        return sumAmount;
    }

    /// <summary>
    /// Splits a comma-separated list into separate parameters named prefix0, prefix1 and so on, and
    /// returns their names joined by commas for use inside IN (...).
    /// </summary>
    private static string AddInListParameters(MySqlCommand cmd, string prefix, string list)
    {
        // Entries are trimmed, blanks are dropped and surrounding quote characters are stripped.
        // "3, '7',," adds @PlaceIdItem0=3 and @PlaceIdItem1=7 and returns
        // "@PlaceIdItem0,@PlaceIdItem1". A list with no usable entries returns an empty string.
        var items = list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToArray();
        var names = new string[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            names[i] = "@" + prefix + i;
            cmd.Parameters.AddWithValue(names[i], items[i].Trim('\'', '"'));
        }
        return string.Join(",", names);
    }

}
