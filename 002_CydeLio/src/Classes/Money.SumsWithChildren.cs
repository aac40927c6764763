/*
 * Lists the child accounts under a parent account ID with their balances, adding one row per
 * account to a DataTable the caller passes in, and returns the total debit and total credit. Each
 * public method builds a MySQL query on the shared MySQLClass.Localcmd command and adds optional
 * group, project, place, account-list, balance-sign and sort clauses. It then binds the parameters
 * and reads the result row by row into the table. BuildInListParams turns comma-separated filters
 * into numbered parameters. These are gathered in a separate list and attached after the command's
 * parameters are cleared. The methods differ in date filtering, in how zero balances are handled
 * and, for RetreiveSumHasChilds3, in filling cheque columns after the reader closes.
 */
using CydeLio.Classes.Database;
using System;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using CydeLio.Global;
using static CydeLio.Global.HelperVars;
using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        #region Multi
        /// <summary>
        /// Lists child accounts that had movements between DFrom and DTo, skipping zero balances.
        /// The WHERE clause tests M.MoneyDate, which is NULL for an account with no movement rows,
        /// so such accounts drop out even though the joins are LEFT JOINs. Returns {sum of positive
        /// balances, sum of negative balances as a positive number}, for example balances 50, -20
        /// and -5 give {50, 25}.
        /// </summary>
        public Double[] RetreiveSumHasChilds2(string AccountID,
            string DFrom, string DTo, DataTable dt, int PosOrNeg,
            string PlaceId, string PrjId, string lateAcc, int SortType, String groupid = "")
        {
            // The number format follows Decimal-Places: "3" gives "0.000", while "0" or "1"
            // keeps "0.0". int.Parse throws if the option is not an integer.
            string numberFormat = "0.0";
            string decimalPlaces = SystemOptions.GetVal("Decimal-Places");
            if (int.Parse(decimalPlaces) > 1)
            {
                numberFormat = "0.";
                for (int digit = 0; digit < int.Parse(decimalPlaces); digit++)
                {
                    numberFormat += "0";
                }
            }
            // Only SortType 2 sets this, and it turns on the place heading rows in the read loop.
            bool With = false;
            double[] Sums = new double[2];
            bool AddNums = SystemOptions.GetVal(
                            "Account-Money-Numbering").Equals("Y");
            // Reader columns are 0 name, 1 Tel1, 2 last movement date, 3 debit sum, 4 credit sum,
            // 5 address id, 6 place name or a fixed label, and 7 account ID. LIKE with '%' plus
            // the != test keeps only descendants, so "12" matches "121" and "1205" but not "12"
            // itself. The inner join on groupjoins, when a group is given, limits the rows to that
            // group's members.
            MySQLClass.Localcmd.CommandText =
                " SELECT AccountString,Tel1,MAX(M.MoneyDate),IFNULL(SUM(D.MoneyPos),0),IFNULL(SUM(D.MoneyNeg),0),acc.address,IFNULL(p.addressstring,'غير محدد'),acc.accountid "
                + " FROM accounts as acc"
                + " LEFT JOIN moneydet" + " AS D ON acc.AccountId = D.theAccountId"
                + " LEFT JOIN money" + " AS M ON M.MoneyId = D.MoneyId "
                + " LEFT JOIN places AS p ON p.addressid = acc.address "
                + (String.IsNullOrWhiteSpace(groupid) ? " " :
                " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @groupId ")
                + Environment.NewLine
                + " WHERE" + " acc.AccountID LIKE CONCAT(@accountId, '%')"
                + " AND acc.AccountId != @accountId"
                + " AND acc.AccountId !=0 AND AccountType != 2 "
                + " AND DATE(M.MoneyDate) BETWEEN @dateFrom AND @dateTo "
                + (String.IsNullOrWhiteSpace(PrjId) ? "" : " AND m.moneyprjid = @prjId ");
            // IN-list parameters go into this list first, because Parameters.Clear runs later and
            // would remove anything added to the command now.
            var inParams = new System.Collections.Generic.List<MySqlParameter>();
            if (!String.IsNullOrWhiteSpace(PlaceId))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.Address IN ("
                    + BuildInListParams("placeId", PlaceId, inParams) + ") ";
            }
            if (!String.IsNullOrWhiteSpace(lateAcc))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.AccountID IN ("
                    + BuildInListParams("lateAcc", lateAcc, inParams) + ") ";
            }
            MySQLClass.Localcmd.CommandText += " GROUP BY acc.AccountID ";
            // 0 keeps balances that are non-zero after FORMAT rounds them to one decimal, so 0.04
            // and -0.04 both become zero and are dropped. 1 keeps only positive balances and 2
            // only negative ones. Any other value adds no HAVING clause.
            if (PosOrNeg == 0)
            {
                MySQLClass.Localcmd.CommandText +=
                    " HAVING FORMAT(IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0),1) != 0 ";
            }
            else if (PosOrNeg == 1)
            {
                MySQLClass.Localcmd.CommandText +=
                    " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) > 0) ";
            }
            else if (PosOrNeg == 2)
            {
                MySQLClass.Localcmd.CommandText +=
                    " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) < 0) ";
            }
            // A SortType outside 0 to 2 adds no ORDER BY, so the row order is whatever the server
            // returns.
            if (SortType == 0)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.AccountId ASC; ";
            }
            else if (SortType == 1)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY AccountString ASC; ";
            }
            else if (SortType == 2)
            {
                With = true;
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.Address DESC,AccountString; ";
            }
            // The shared command still holds parameters from its last use, so they must be cleared
            // before binding, or names would repeat.
            MySQLClass.Localcmd.Parameters.Clear();
            // A null AccountID becomes "", and LIKE '%' then matches every account except the
            // excluded ones.
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountId", AccountID ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@dateFrom", DFrom ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@dateTo", DTo ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@prjId", PrjId ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@groupId", groupid ?? "");
            foreach (MySqlParameter p in inParams)
                MySQLClass.Localcmd.Parameters.Add(p);
            MySqlDataReader reader = MySQLClass.Localcmd.ExecuteReader();
            // Starts empty so that the first account with a non-empty address gets a heading when
            // With is set.
            string lasta = "";
            int counts = 1;
            while (reader.Read())
            {
                string accs = "";
                if (AddNums)
                {
                    // Every row read takes a number, including a zero-balance row that is skipped
                    // below, so a zero balance read here leaves a gap in the numbering.
                    accs += $@"{counts++}# ";
                }
                accs += reader.GetValue<String>(0);
                String tels = reader.GetValue<String>(1);
                double mes1 = reader.GetDouble(3);
                double mes2 = reader.GetDouble(4);
                string strx = "";
                try
                {
                    // Days since the last movement, rounded. A result of 0 is replaced by a fixed
                    // word, and if reading the date throws, the cell shows "-".
                    strx = Math.Round((NowDate - reader.GetDateTime(2)).TotalDays).ToString();
                    if (strx.Equals("0"))
                        strx = "اليوم";
                }
                catch
                {
                    strx = "-";
                }
                // When the address changes between consecutive rows in address order, a blank row
                // and then a row holding the place name are inserted ahead of the account.
                if (With && !reader.GetValue<String>(5).Equals(lasta))
                {
                    dt.Rows.Add("", "", "", "");
                    dt.Rows.Add(reader.GetValue<String>(6), "", "", "");
                }
                Double rm = mes1 - mes2;
                // A zero balance adds no row. Positive balances fill the debit cell and negative
                // ones the credit cell.
                if (rm != 0)
                    if (rm > 0)
                    {
                        Sums[0] += rm;
                        // Row layout is name, phone, days, debit, credit, account ID. With
                        // decimalPlaces "2", a balance of 1234.5 shows as "1,234.50" in the
                        // current culture.
                        dt.Rows.Add(accs, tels, strx,
                                string.Format("{0:n" + decimalPlaces + "}",
                                (mes1 - mes2)), "", reader.GetValue<String>(7));
                    }
                    else
                    {
                        // rm is negative here, so Sums[1] grows more negative. It is turned
                        // positive after the loop.
                        Sums[1] += rm;
                        dt.Rows.Add(accs, tels, strx, "", string.Format("{0:n" + decimalPlaces + "}",
                        (mes2 - mes1)), reader.GetValue<String>(7));
                    }
                // Remembers this row's address so the next row can tell whether a new place
                // heading is needed.
                lasta = reader.GetValue<String>(5);
            }
            reader.Close();
            // Sums[0] only ever receives positive values. The sign flips matter for Sums[1], which
            // is returned as a positive credit total.
            if (Sums[0] < 0)
                Sums[0] *= -1;
            if (Sums[1] < 0)
                Sums[1] *= -1;
            return Sums;
        }

        /// <summary>
        /// Like RetreiveSumHasChilds2 but with no date filter, and zero balances are listed. When
        /// the cheque option is on, it also fills cheque columns 8 and 9, so the table needs at
        /// least ten columns.
        /// </summary>
        public Double[] RetreiveSumHasChilds3(string AccountID,
                    DataTable dt, int PosOrNeg,
                    string PlaceId, string PrjId, string lateAcc, int SortType, String groupid = "")
        {
            string numberFormat = "0.0";
            string decimalPlaces = SystemOptions.GetVal("Decimal-Places");
            if (int.Parse(decimalPlaces) > 1)
            {
                numberFormat = "0.";
                for (int digit = 0; digit < int.Parse(decimalPlaces); digit++)
                {
                    numberFormat += "0";
                }
            }
            bool AddNums = SystemOptions.GetVal(
                               "Account-Money-Numbering").Equals("Y");
            bool With = false;
            double[] Sums = new double[2];
            // With a project given, IFNULL swaps a NULL project for @prjId, so an account with no
            // movements still passes the filter and appears with a zero balance.
            MySQLClass.Localcmd.CommandText =
                " SELECT AccountString,Tel1,MAX(M.MoneyDate),IFNULL(SUM(D.MoneyPos),0),IFNULL(SUM(D.MoneyNeg),0),acc.address,IFNULL(p.addressstring,'غير محدد'),acc.accountid "
                + " FROM accounts as acc"
                + " LEFT JOIN moneydet" + " AS D ON acc.AccountId = D.theAccountId"
                + " LEFT JOIN money" + " AS M ON M.MoneyId = D.MoneyId "
                + " LEFT JOIN places AS p ON p.addressid = acc.address "
                + (String.IsNullOrWhiteSpace(groupid) ? " " :
                " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @groupId ")
                + Environment.NewLine
                + " WHERE" + " acc.AccountID LIKE CONCAT(@accountId, '%')"
                + " AND acc.AccountId != @accountId"
                + " AND acc.AccountId !=0 AND AccountType != 2 "
                + (String.IsNullOrWhiteSpace(PrjId) ? "" : " AND IFNULL(m.moneyprjid,@prjId) = @prjId ");
            var inParams = new System.Collections.Generic.List<MySqlParameter>();
            if (!String.IsNullOrWhiteSpace(PlaceId))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.Address IN ("
                    + BuildInListParams("placeId", PlaceId, inParams) + ") ";
            }
            if (!String.IsNullOrWhiteSpace(lateAcc))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.AccountID IN ("
                    + BuildInListParams("lateAcc", lateAcc, inParams) + ") ";
            }
            MySQLClass.Localcmd.CommandText += " GROUP BY acc.AccountID ";
            // 1 uses >= 0 and 2 uses <= 0, so zero balances appear under either choice. 0 or any
            // other value adds no HAVING clause.
            if (PosOrNeg == 1)
            {
                MySQLClass.Localcmd.CommandText +=
                    " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) >= 0) ";
            }
            else if (PosOrNeg == 2)
            {
                MySQLClass.Localcmd.CommandText +=
                    " HAVING ((IFNULL(SUM(D.MoneyPos),0)-IFNULL(SUM(D.MoneyNeg),0)) <= 0) ";
            }
            if (SortType == 0)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.AccountId ASC; ";
            }
            else if (SortType == 1)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY AccountString ASC; ";
            }
            else if (SortType == 2)
            {
                With = true;
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.Address DESC,AccountString; ";
            }
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountId", AccountID ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@prjId", PrjId ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@groupId", groupid ?? "");
            foreach (MySqlParameter p in inParams)
                MySQLClass.Localcmd.Parameters.Add(p);
            MySqlDataReader reader = MySQLClass.Localcmd.ExecuteReader();
            string lasta = "";
            int counts = 1;
            while (reader.Read())
            {
                string accs = "";
                if (AddNums)
                {
                    accs += String.Format("{0}# ", counts++);
                }
                accs += reader.GetValue<String>(0);
                String tels = reader.GetValue<String>(1);
                double mes1 = reader.GetDouble(3);
                double mes2 = reader.GetDouble(4);
                string strx = "";
                try
                {
                    strx = Math.Round((NowDate - reader.GetDateTime(2)).TotalDays).ToString();
                    if (strx.Equals("0"))
                        strx = "اليوم";
                }
                catch
                {
                    strx = "-";
                }
                if (With && !reader.GetValue<String>(5).Equals(lasta))
                {
                    dt.Rows.Add("", "", "", "");
                    dt.Rows.Add(reader.GetValue<string>(6), "", "", "");
                }
                Double rm = mes1 - mes2;
                // A zero balance still gets a row, with both amount cells empty.
                if (rm == 0)
                {
                    dt.Rows.Add(accs, tels, strx, "", "", reader.GetValue<String>(7));
                }
                else if (rm > 0)
                {
                    Sums[0] += rm;
                    dt.Rows.Add(accs, tels, strx,
                            string.Format("{0:n" + decimalPlaces + "}",
                            (mes1 - mes2)), "", reader.GetValue<String>(7));
                }
                else
                {
                    Sums[1] += rm;
                    dt.Rows.Add(accs, tels, strx, "", string.Format("{0:n" + decimalPlaces + "}",
                    (mes2 - mes1)), reader.GetValue<String>(7));
                }
                lasta = reader.GetValue<String>(5);
            }
            reader.Close();
            // Runs after the reader is closed and walks every row of dt, including heading rows
            // and any rows that were in the table before this call.
            if (SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "Y" || SystemOptions.GetVal("Returned-Check-OR-Check-Values") == "D")
            {
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    // Column 5 holds the account ID written by the loop above. Heading rows leave
                    // it unset, so their ToString gives the text of an unset cell.
                    var checksValue = Check.getSumChecksAcc(dt.Rows[r][5].ToString(), false, "", "");
                    double checksDbl = 0;
                    // A value that does not parse leaves checksDbl at 0, so the cell shows 0 in
                    // numberFormat.
                    Double.TryParse(checksValue.ToString(), out checksDbl);
                    // Column 8 receives the account's cheque sum in numberFormat, for example 12.5
                    // with three decimal places gives "12.500".
                    dt.Rows[r][8] = checksDbl.ToString(numberFormat);
                    checksDbl = 0;
                    // Column 9 gets the returned-cheque sum. checksDbl is reset first so a failed
                    // parse shows 0 instead of the cheque value from column 8.
                    Double.TryParse(Check.SumMyReturnChecks(dt.Rows[r][5].ToString()), out checksDbl);
                    dt.Rows[r][9] = checksDbl.ToString(numberFormat);
                }
            }
            if (Sums[0] < 0)
                Sums[0] *= -1;
            if (Sums[1] < 0)
                Sums[1] *= -1;
            return Sums;
        }

        /// <summary>
        /// Like RetreiveSumHasChilds3, listing zero balances, but limited to movements between
        /// DFrom and DTo. It fills no cheque columns.
        /// </summary>
        public Double[] RetreiveSumHasChilds4(string AccountID,
                                                string DFrom, string DTo, DataTable dt, int PosOrNeg,
                                                string PlaceId, string PrjId, string lateAcc, int SortType, String groupid = "")
        {
            string numberFormat = "0.0";
            string decimalPlaces = SystemOptions.GetVal("Decimal-Places");
            if (int.Parse(decimalPlaces) > 1)
            {
                numberFormat = "0.";
                for (int digit = 0; digit < int.Parse(decimalPlaces); digit++)
                {
                    numberFormat += "0";
                }
            }
            bool AddNums = SystemOptions.GetVal(
                               "Account-Money-Numbering").Equals("Y");
            bool With = false;
            double[] Sums = new double[2];
            // IFNULL swaps a missing movement date for @dateFrom, which lies inside the range
            // whenever DFrom is not after DTo. So an account with no movements stays in the list
            // with zero sums, while dated movements outside the range are filtered out before
            // grouping.
            MySQLClass.Localcmd.CommandText =
                " SELECT AccountString,Tel1,MAX(money.MoneyDate),IFNULL(SUM(moneydet.MoneyPos),0),IFNULL(SUM(moneydet.MoneyNeg),0),acc.address,IFNULL(p.addressstring,'غير محدد'),acc.accountid "
                + " FROM accounts as acc"
                + " LEFT OUTER JOIN moneydet ON acc.accountid = theaccountid "
                + " LEFT OUTER JOIN money ON money.moneyid = moneydet.moneyid "

                + " LEFT JOIN places AS p ON p.addressid = acc.address "
                + (String.IsNullOrWhiteSpace(groupid) ? " " :
                " JOIN groupjoins AS gj ON gj.accountid = acc.accountid AND gj.groupid = @groupId ")
                + Environment.NewLine
                + " WHERE IFNULL(DATE(money.MoneyDate),@dateFrom) BETWEEN @dateFrom AND @dateTo "
                + " AND acc.AccountID LIKE CONCAT(@accountId, '%')"
                + " AND acc.AccountId != @accountId"
                + " AND acc.AccountId !=0 AND AccountType != 2 "
                + (String.IsNullOrWhiteSpace(PrjId) ? "" : " AND IFNULL(money.moneyprjid,@prjId) = @prjId ");
            var inParams = new System.Collections.Generic.List<MySqlParameter>();
            if (!String.IsNullOrWhiteSpace(PlaceId))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.Address IN ("
                    + BuildInListParams("placeId", PlaceId, inParams) + ") ";
            }
            if (!String.IsNullOrWhiteSpace(lateAcc))
            {
                MySQLClass.Localcmd.CommandText += " AND acc.AccountID IN ("
                    + BuildInListParams("lateAcc", lateAcc, inParams) + ") ";
            }
            // No HAVING clause is added when PosOrNeg is neither 1 nor 2.
            MySQLClass.Localcmd.CommandText += " GROUP BY acc.accountid";
            if (PosOrNeg == 1)
            {
                MySQLClass.Localcmd.CommandText +=
                    " HAVING ((IFNULL(SUM(moneydet.MoneyPos),0)-IFNULL(SUM(moneydet.MoneyNeg),0)) >= 0) ";
            }
            else if (PosOrNeg == 2)
            {
                MySQLClass.Localcmd.CommandText += " HAVING ((IFNULL(SUM(moneydet.MoneyPos),0)-IFNULL(SUM(moneydet.MoneyNeg),0)) <= 0) ";
            }
            if (SortType == 0)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.AccountId ASC; ";
            }
            else if (SortType == 1)
            {
                MySQLClass.Localcmd.CommandText += " ORDER BY AccountString ASC; ";
            }
            else if (SortType == 2)
            {
                With = true;
                MySQLClass.Localcmd.CommandText += " ORDER BY acc.Address DESC,AccountString; ";
            }
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.AddWithValue("@accountId", AccountID ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@dateFrom", DFrom ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@dateTo", DTo ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@prjId", PrjId ?? "");
            MySQLClass.Localcmd.Parameters.AddWithValue("@groupId", groupid ?? "");
            foreach (MySqlParameter p in inParams)
                MySQLClass.Localcmd.Parameters.Add(p);
            MySqlDataReader reader = MySQLClass.Localcmd.ExecuteReader();
            string lasta = "";
            int counts = 1;
            while (reader.Read())
            {
                string accs = "";
                if (AddNums)
                {
                    accs += String.Format("{0}# ", counts++);
                }
                accs += reader.GetValue<String>(0);
                String tels = reader.GetValue<String>(1);
                double mes1 = reader.GetDouble(3);
                double mes2 = reader.GetDouble(4);
                string strx = "";
                try
                {
                    strx = Math.Round((NowDate - reader.GetDateTime(2)).TotalDays).ToString();
                    if (strx.Equals("0"))
                        strx = "اليوم";
                }
                catch
                {
                    strx = "-";
                }
                if (With && !reader.GetValue<String>(5).Equals(lasta))
                {
                    dt.Rows.Add("", "", "", "");
                    dt.Rows.Add(reader.GetValue<string>(6), "", "", "");
                }
                Double rm = mes1 - mes2;
                if (rm == 0)
                {
                    dt.Rows.Add(accs, tels, strx, "", "", reader.GetValue<String>(7));
                }
                else if (rm > 0)
                {
                    Sums[0] += rm;
                    dt.Rows.Add(accs, tels, strx,
                            string.Format("{0:n" + decimalPlaces + "}",
                            (mes1 - mes2)), "", reader.GetValue<String>(7));
                }
                else
                {
                    Sums[1] += rm;
                    dt.Rows.Add(accs, tels, strx, "", string.Format("{0:n" + decimalPlaces + "}",
                     (mes2 - mes1)), reader.GetValue<String>(7));
                }
                lasta = reader.GetValue<String>(5);
            }
            reader.Close();
            if (Sums[0] < 0)
                Sums[0] *= -1;
            if (Sums[1] < 0)
                Sums[1] *= -1;
            return Sums;
        }
        #endregion

        private static string BuildInListParams(string prefix, string csv,
            System.Collections.Generic.List<MySqlParameter> ps)
        {
            // Callers skip empty input, but an empty item such as the middle one in "3,,7" still
            // becomes a parameter whose value is "".
            string[] items = csv.Split(',');
            string[] names = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                names[i] = "@" + prefix + i;
                // Trims whitespace first and then single quotes, so quoted items like '7' bind as
                // 7. The prefix keeps names from the place and account lists apart when both are
                // used.
                ps.Add(new MySqlParameter(names[i], items[i].Trim().Trim('\'')));
            }
            // The returned names appear in the same order as the parameters added to ps, so each
            // name in the IN list matches its bound value.
            return string.Join(",", names);
        }
    }
}
