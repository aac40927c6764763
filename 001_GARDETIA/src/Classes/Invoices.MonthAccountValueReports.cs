/*
 * Builds date-range sales and cash reports per account from the MySQL invoice and money tables,
 * all through the one shared command MySQLClass.cmd3. Each method overwrites that command's text,
 * runs it and closes its reader before setting the next query, so queries run strictly one after
 * another. Month_Acc_Report1 collects the account and invoice ids in range, runs one grouped query
 * per report column through TaltalorQueries or TaltalorQueries1, and merges the keyed results into
 * the caller's table. Its quoted account list can feed Month_Acc_Others_Report, which re-quotes it
 * with QuotedIdList.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.Security;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Control = System.Windows.Forms.Control;


namespace GARDETIA.Classes;  

public partial class Invoices : ICloneable
{
  /// <summary>
  /// Fills dt with one row per account and returns the column totals. dt's columns are: 0 row
  /// number, 1 account name, 2 to 10 item quantities, 11 other sales, 12 invoice total, 13 to 16
  /// cash for currencies 1 to 4, and 17 cheques. In ress, slots 0 to n-1 hold item quantities and
  /// slots 9 to 15 hold the totals of dt columns 11 to 17. Writing ress[15] needs itemIdList.Count + 7
  /// &gt; 15, that is, at least 9 item ids.
  /// </summary>
  public static double[] Month_Acc_Report1(DataTable dt, string from, string to, string ItemIds, ref string accIdString)
  {
    // User id 1 sees every row; any other user is limited, in several queries below, to money rows
    // they entered and to invoices referenced from such rows.
    bool IsAdmin = UserParameter.CurrentUser.UserId == 1;
    List<Users> users = Users.AllUsers();
    string accountsString = "";
    // Dates are escaped and compared through DATE(), so both ends of the range are inclusive
    // whatever time part the stored values carry.
    from = MySqlHelper.EscapeString(from ?? "");
    to = MySqlHelper.EscapeString(to ?? "");
    // Lists every account with any invoice in range; the list only serves to exclude these
    // accounts from the money-only half of the main query.
    Classes.Database.MySQLClass.cmd3.CommandText = $"SELECT DISTINCT theaccountid FROM invoices WHERE DATE(invoicedate) >= DATE('{from}') AND DATE(invoicedate) <= DATE('{to}');";
    var dr = Classes.Database.MySQLClass.cmd3.ExecuteReader();
    while (dr.Read())
      accountsString += $"{dr.GetValue<string>(0)},";

    // Drops the trailing comma, e.g. "12,15," becomes "12,15"; with no invoices the string stays
    // empty and the NOT IN filter is left out.
    if (!string.IsNullOrWhiteSpace(accountsString))
      accountsString = accountsString.Substring(0, accountsString.Length - 1);
    dr.Close();

    // Main query, one row per account, item and invoice: column 0 account name, 1 the negated sum
    // of col1, 2 item id, 3 account id, 4 invoice id. The UNION adds one row per account that
    // received money not linked to an invoice and had no invoice in range, with '0' as item and
    // invoice id. Ordering by name, then invoice, keeps each account's rows together for the loop
    // below.
    Classes.Database.MySQLClass.cmd3.CommandText = $" SELECT ac.accountstring,SUM(idet.col1) * -1,it.itemid,ac.accountid,i.invoiceid AS 'invoiceid13' " + Environment.NewLine +
                                       $" FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                                       $" JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
                                       $" JOIN items AS it ON it.itemid = idet.theitemid " + Environment.NewLine +
                                       $" WHERE DATE(i.invoicedate) >= DATE('{from}') AND DATE(i.invoicedate) <= DATE('{to}') " + Environment.NewLine +
                                       $" AND (i.invoicetype = 'Sell' OR i.invoicetype = 'ReturnSell') " + Environment.NewLine +
                                       (IsAdmin == false ? $" AND i.invoiceid IN (SELECT DISTINCT theinvoiceid FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid WHERE m.moneyuserid = '{UserParameter.CurrentUser.UserId}' AND theinvoiceid != 0) " : "") +
                                       $" GROUP BY i.theaccountid,it.itemid,i.invoiceid  " + Environment.NewLine +
                                       $" UNION ALL " + Environment.NewLine +
                                       $" SELECT ac.accountstring,'0','0',ac.accountid,'0' " + Environment.NewLine +
                                       $" FROM money AS m JOIN moneydet AS det " + Environment.NewLine +
                                       $" ON m.moneyid = det.moneyid " + Environment.NewLine +
                                       $" JOIN accounts AS ac ON ac.accountid = det.theaccountid " + Environment.NewLine +
                                       $" WHERE DATE(m.moneydate) >= DATE('{from}') AND DATE(m.moneydate) <= DATE('{to}') AND det.detid = '1' " + Environment.NewLine +
                                       (IsAdmin == false ? $" AND MoneyUserId = '{UserParameter.CurrentUser.UserId}' " : "") +
                                       $" AND moneytype = '{Enums.MoneyType.MoneyIn}' AND det.theinvoiceid = '0' " + Environment.NewLine +
                                       (string.IsNullOrWhiteSpace(accountsString) ? " " : $" AND ac.accountid NOT IN ({accountsString}) " + Environment.NewLine) +
                                       $" GROUP BY ac.accountid " + Environment.NewLine +
                                       $" ORDER BY accountstring ASC,invoiceid13 ASC,itemid DESC;" + Environment.NewLine;

    // An id's index in this list picks its dt column (index + 2) and its ress slot; with "5,7,9"
    // the list has 3 ids and ress has 10 slots.
    var itemIdList = Enumerable.ToList(ItemIds.Split(','));
    double[] ress = new double[itemIdList.Count + 7];
    string AccountIdString = "";
    string invoe = "";
    int AccountId = 0;
    int clmnId = 0;
    long tempInv = 0;
    string s1, s2;
    double tempD = 0;

    // First pass only collects quoted, de-duplicated id lists, e.g. account ids 12 and 15 give
    // "'12','15'". New ids are appended after whatever accIdString held on entry, and the caller
    // gets the result through the ref parameter.
    dr = Classes.Database.MySQLClass.cmd3.ExecuteReader();
    while (dr.Read())
    {
      if (!accIdString.Contains("'" + dr.GetValue<string>(3) + "'"))
        accIdString += "'" + dr.GetValue<string>(3) + "',";
      if (!invoe.Contains("'" + dr.GetValue<string>(4) + "'"))
        invoe += "'" + dr.GetValue<string>(4) + "',";
    }
    dr.Close();
    // Returns null, with dt still unfilled, when the main query produced no ids.
    if (!string.IsNullOrWhiteSpace(accIdString))
      accIdString = accIdString.Substring(0, accIdString.Length - 1);
    else return null;

    if (!string.IsNullOrWhiteSpace(invoe))
      invoe = invoe.Substring(0, invoe.Length - 1);
    else return null;

    // The adapter reruns the main query because cmd3 still holds its text, so this must come
    // before the TaltalorQueries calls replace CommandText.
    DataTable TempTable = new();
    MySqlDataAdapter da = new(Classes.Database.MySQLClass.cmd3);
    da.Fill(TempTable);

    // Placeholders XXACC, XXINV and XXX are replaced with the quoted account list, the quoted
    // invoice list and a currency id before each query runs. This one sums the value of lines
    // whose item is not among ItemIds, skipping lines whose col5 is '*'; ItemIds "5,7" becomes the
    // list '5','7'.
    s1 = "SELECT i1.theaccountid,IFNULL(FORMAT(ABS(SUM(idet1.quantity * idet1.price)) + ABS(SUM(idet1.col1 * idet1.price)),1),'0') AS 'أخرى3' FROM invoices AS i1 JOIN invoicesdet AS idet1 ON i1.invoiceid = idet1.theinvoiceid " + Environment.NewLine +
         $" WHERE i1.theaccountid IN (XXACC) AND idet1.theitemid NOT IN ('{MySqlHelper.EscapeString(ItemIds).Replace(",", "','")}') " + Environment.NewLine +
         $" AND DATE(i1.invoicedate) >= DATE('{from}') AND DATE(i1.invoicedate) <= DATE('{to}') AND IFNULL(idet1.col5,'@') != '*' " + Environment.NewLine +
         (IsAdmin == false ? $" AND i1.invoiceid IN (SELECT DISTINCT theinvoiceid FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid WHERE m.moneyuserid = '{UserParameter.CurrentUser.UserId}' AND theinvoiceid != 0) " : "") +
         $" AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell') GROUP BY i1.theaccountid; " + Environment.NewLine;
    // Net invoice total per account: ReturnSell totals are subtracted, so sales of 300 and a
    // return of 50 give 250.
    string aged = $"SELECT i1.theaccountid,IFNULL(FORMAT(SUM(IF(i1.invoicetype = 'ReturnSell',i1.totvalue * -1,i1.totvalue)),1),'') AS 'المجموع4'  FROM invoices AS i1  WHERE i1.theaccountid IN (XXACC) AND DATE(i1.invoicedate) >= DATE('{from}') AND DATE(i1.invoicedate) <= DATE('{to}') " +
                  (IsAdmin == false ? $" AND i1.invoiceid IN (SELECT DISTINCT theinvoiceid FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid WHERE m.moneyuserid = '{UserParameter.CurrentUser.UserId}' AND theinvoiceid != 0) " : "") +
                  $" AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell') GROUP BY i1.theaccountid; ";
    s2 = $"SELECT i1.theaccountid,IFNULL(FORMAT(ABS(SUM(i1.totvalue)),1),'') AS 'فاتورة لوحدها12'  FROM invoices AS i1  WHERE i1.theaccountid IN (XXACC) AND i1.invoiceid IN (XXINV)  AND DATE(i1.invoicedate) >= DATE('{from}') AND DATE(i1.invoicedate) <= DATE('{to}')  AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell') GROUP BY i1.theaccountid; ";
    // Cash received per account in one currency, without cheques and without accounts that some
    // user has as DefDiscountOutBox; XXX takes currency ids 1 to 4 below.
    string cashIn = " SELECT mdet.theaccountid,FORMAT(ABS(IFNULL(SUM(mdet.moneypos)-SUM(mdet.moneyneg)/currval,0)),1) " + Environment.NewLine +
                    " FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                    $" WHERE (m.moneytype = '{Enums.MoneyType.MoneyIn}' ) AND DATE(m.moneydate) >= DATE('{from}') AND DATE(m.moneydate) <= DATE('{to}') " + Environment.NewLine +
                    (IsAdmin == false ? $" AND m.moneyuserid = '{UserParameter.CurrentUser.UserId}' " : "") +
                    $" AND mdet.theaccountid IN (XXACC) AND mdet.theaccountid NOT IN(SELECT DefDiscountOutBox FROM users)  AND m.currid = 'XXX' AND moneydettype != '{Enums.MoneyDetailType.Checks}' AND moneydettype != '{Enums.MoneyDetailType.ChecksP}' GROUP BY mdet.theaccountid; " + Environment.NewLine;
    // Cheque receipts per account for both cheque detail types; accounts netting to zero are
    // dropped by HAVING.
    string checksIn = "SELECT mdet.theaccountid,FORMAT(ABS(IFNULL(SUM(mdet.moneypos)-SUM(mdet.moneyneg),0)),1) AS res " + Environment.NewLine +
                      " FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                      $" WHERE (m.moneytype = '{Enums.MoneyType.MoneyIn}' ) AND DATE(m.moneydate) >= DATE('{from}') AND DATE(m.moneydate) <= DATE('{to}') " + Environment.NewLine +
                      (IsAdmin == false ? $" AND m.moneyuserid = '{UserParameter.CurrentUser.UserId}' " : "") +
                      $" AND mdet.theaccountid IN (XXACC) AND (moneydettype = '{Enums.MoneyDetailType.Checks}' OR moneydettype = '{Enums.MoneyDetailType.ChecksP}') GROUP BY mdet.theaccountid HAVING  res != 0; " + Environment.NewLine;
    // Per invoice, keyed by moneynotes1, a money row in a currency other than 1 as
    // "currid|amount", the amount converted by currval.
    string currOther = " SELECT m.moneynotes1,IFNULL(CONCAT(m.currid,'|',mdet.moneyneg/m.currval),'0|0') AS crr2 FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                       " WHERE m.moneynotes1 IN (XXINV) AND m.currid != 1 AND m.moneynotes1 != '' GROUP BY m.moneynotes1 ORDER BY m.moneynotes1; " + Environment.NewLine;
    // Same shape for currency 1 using moneypos, e.g. "1|120"; the loop subtracts this from column
    // 13 only when the invoice also has an other-currency row.
    string currMain = " SELECT m.moneynotes1,IFNULL(CONCAT(m.currid,'|',mdet.moneypos/m.currval),'0|0') AS crr1 FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                      " WHERE m.moneynotes1 IN (XXINV) AND m.currid = 1 AND m.moneynotes1 != '' GROUP BY m.moneynotes1 ORDER BY m.moneynotes1; " + Environment.NewLine;

    var res_query1 = TaltalorQueries(s1.Replace("XXACC", accIdString));
    var invoiceTotals = TaltalorQueries(aged.Replace("XXACC", accIdString));
    var cashCurr1 = TaltalorQueries(cashIn.Replace("XXX", "1").Replace("XXACC", accIdString));
    var cashCurr2 = TaltalorQueries(cashIn.Replace("XXX", "2").Replace("XXACC", accIdString));
    var cashCurr3 = TaltalorQueries(cashIn.Replace("XXX", "3").Replace("XXACC", accIdString));
    var cashCurr4 = TaltalorQueries(cashIn.Replace("XXX", "4").Replace("XXACC", accIdString));
    var checksTotals = TaltalorQueries(checksIn.Replace("XXACC", accIdString));
    TaltalorQueries(s2.Replace("XXACC", accIdString).Replace("XXINV", invoe));
    var otherCurrPayments = TaltalorQueries1(currOther.Replace("XXINV", invoe));
    var mainCurrPayments = TaltalorQueries1(currMain.Replace("XXINV", invoe));
    // AccountId counts rows added to dt and addresses the current one as AccountId - 1, so dt must
    // be empty on entry.
    for (int i = 0; i < TempTable.Rows.Count; i++)
    {
      tempD = 0;
      // A new dt row starts when the account name changes and for every money-only row (item '0'),
      // so such a row never merges into the previous account's row.
      if (!AccountIdString.Equals(TempTable.Rows[i][0].ToString()) || TempTable.Rows[i][2].ToString().Equals("0"))
      {
        AccountId++;
        AccountIdString = TempTable.Rows[i][0].ToString();

        dt.Rows.Add(AccountId.ToString(),
                    AccountIdString,
                    "", "", "", "", "", "", "", "", "",
                    res_query1.ContainsKey(TempTable.Rows[i][3].ToString()) ? res_query1[TempTable.Rows[i][3].ToString()].ToString() : "",
                    invoiceTotals.ContainsKey(TempTable.Rows[i][3].ToString()) ? invoiceTotals[TempTable.Rows[i][3].ToString()].ToString() : "",
                    cashCurr1.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr1[TempTable.Rows[i][3].ToString()] : 0,
                    cashCurr2.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr2[TempTable.Rows[i][3].ToString()].ToString() : "0.0",
                    cashCurr3.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr3[TempTable.Rows[i][3].ToString()].ToString() : "0.0",
                    cashCurr4.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr4[TempTable.Rows[i][3].ToString()].ToString() : "0.0",
                    checksTotals.ContainsKey(TempTable.Rows[i][3].ToString()) ? checksTotals[TempTable.Rows[i][3].ToString()].ToString() : "0");
        // These totals are added once per dt row, not once per item row, because this block runs
        // only when a row is added.
        ress[9] += res_query1.ContainsKey(TempTable.Rows[i][3].ToString()) ? res_query1[TempTable.Rows[i][3].ToString()] : 0;
        ress[10] += invoiceTotals.ContainsKey(TempTable.Rows[i][3].ToString()) ? invoiceTotals[TempTable.Rows[i][3].ToString()] : 0;
        ress[11] += cashCurr1.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr1[TempTable.Rows[i][3].ToString()] : 0;
        ress[12] += cashCurr2.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr2[TempTable.Rows[i][3].ToString()] : 0;
        ress[13] += cashCurr3.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr3[TempTable.Rows[i][3].ToString()] : 0;
        ress[14] += cashCurr4.ContainsKey(TempTable.Rows[i][3].ToString()) ? cashCurr4[TempTable.Rows[i][3].ToString()] : 0;
        ress[15] += checksTotals.ContainsKey(TempTable.Rows[i][3].ToString()) ? checksTotals[TempTable.Rows[i][3].ToString()] : 0;
        // For an account that is some user's DefDiscountOutBox, its net invoice total counts as
        // currency-1 cash in the row and in ress[11], since cashIn excludes those accounts.
        if (users.Find(it => it.DefDiscountOutBox == TempTable.Rows[i][3].ToString()) != null)
        {
          dt.Rows[AccountId - 1][13] = Convert.ToDouble(dt.Rows[AccountId - 1][13]) + (invoiceTotals.ContainsKey(TempTable.Rows[i][3].ToString()) ? invoiceTotals[TempTable.Rows[i][3].ToString()] : 0);
          ress[11] += invoiceTotals.ContainsKey(TempTable.Rows[i][3].ToString()) ? invoiceTotals[TempTable.Rows[i][3].ToString()] : 0;
        }
      }
      // tempInv changes only inside the inner branch, so it holds the last invoice with an
      // other-currency payment; as an invoice's item rows are consecutive, its payments are moved
      // once, not once per item.
      if (tempInv != Convert.ToInt64(TempTable.Rows[i][4].ToString()))
      {
        // otherCurrPayments values look like "currid|amount". A missing entry defaults to "0|0", and any value
        // starting with "0" means the invoice has no payment in another currency, so nothing is
        // moved.
        if (!(otherCurrPayments.ContainsKey(TempTable.Rows[i][4].ToString()) ? otherCurrPayments[TempTable.Rows[i][4].ToString()].ToString() : "0").StartsWith("0"))
        {
          tempInv = Convert.ToInt64(TempTable.Rows[i][4].ToString());
          var f1 = (mainCurrPayments.ContainsKey(TempTable.Rows[i][4].ToString()) ? mainCurrPayments[TempTable.Rows[i][4].ToString()].ToString() : "0|0").Split('|');
          // The invoice's currency-1 payment is taken back out of column 13 and ress[11]; a
          // missing entry parses as "0|0" and subtracts nothing.
          dt.Rows[AccountId - 1][13] = Convert.ToDouble(dt.Rows[AccountId - 1][13]) - Convert.ToDouble(f1[1]);
          ress[11] -= Convert.ToDouble(f1[1]);

          f1 = (otherCurrPayments.ContainsKey(TempTable.Rows[i][4].ToString()) ? otherCurrPayments[TempTable.Rows[i][4].ToString()].ToString() : "0|0").Split('|');
          // Moves the amount to its currency's slot: for "3|50", ress[13] and dt column 15 each
          // grow by 50.
          ress[11 + Convert.ToInt32(f1[0]) - 1] += Convert.ToDouble(f1[1]);
          dt.Rows[AccountId - 1][13 + Convert.ToInt32(f1[0]) - 1] = Convert.ToDouble(dt.Rows[AccountId - 1][13 + Convert.ToInt32(f1[0]) - 1]) + Convert.ToDouble(f1[1]);
        }
      }
      // With ItemIds "5,7,9" and a row for item "7" with 12, index 1 selects dt column 3 and
      // ress[1], each growing by 12. Items not in the list give -1 and are skipped; their value
      // reaches column 11 through s1.
      clmnId = itemIdList.IndexOf(TempTable.Rows[i][2].ToString());
      if (clmnId >= 0)
      {
        // A blank cell fails to parse and leaves tempD at 0, so the first quantity in a column
        // starts from zero.
        double.TryParse(dt.Rows[AccountId - 1][clmnId + 2].ToString(), out tempD);
        dt.Rows[AccountId - 1][clmnId + 2] = tempD + Convert.ToDouble(TempTable.Rows[i][1].ToString());
        double.TryParse(TempTable.Rows[i][1].ToString(), out tempD);
        ress[clmnId] += tempD;
      }
    }
    return ress;
  }

  /// <summary>
  /// Maps column 0 to column 1 as a double. Dictionary.Add throws on a repeated key, so each query
  /// must return at most one row per key, as its GROUP BY provides.
  /// </summary>
  static Dictionary<string, double> TaltalorQueries(string Query)
  {
    Dictionary<string, double> ress = new();
    Classes.Database.MySQLClass.cmd3.CommandText = Query;
    var dr = Classes.Database.MySQLClass.cmd3.ExecuteReader();
    while (dr.Read())
      ress.Add(dr.GetValue<string>(0), dr.GetDouble(1));
    dr.Close();
    return ress;
  }
  /// <summary>
  /// Same as TaltalorQueries, but keeps column 1 as text so "currid|amount" values can be split.
  /// </summary>
  static Dictionary<string, string> TaltalorQueries1(string Query)
  {
    Dictionary<string, string> ress = new();
    Classes.Database.MySQLClass.cmd3.CommandText = Query;
    var dr = Classes.Database.MySQLClass.cmd3.ExecuteReader();
    while (dr.Read())
      ress.Add(dr.GetValue<string>(0), dr.GetValue<string>(1));
    dr.Close();
    return ress;
  }

  /// <summary>
  /// Lists per account the money paid out (MoneyOut true: MoneyOut rows, moneypos) or received
  /// (false: MoneyIn rows, moneyneg) in the range, adding numbered rows to dt and returning their
  /// sum.
  /// </summary>
  public static double Month_Acc_OutValues_Report(DataTable dt, string from, string to,bool ShowTot =false, bool MoneyOut = true)
  {
    int i = 1;
    double Tot = 0;
    from = MySqlHelper.EscapeString(from ?? "");
    to = MySqlHelper.EscapeString(to ?? "");
    Classes.Database.MySQLClass.cmd3.CommandText = " Select ac.accountString, FORMAT(ABS(IFNULL(SUM(" + (MoneyOut ? " det.moneypos " : " det.moneyneg ") + ")/currval,0)),1) AS res " + Environment.NewLine +
                                                   " FROM money AS m JOIN moneydet AS det " + Environment.NewLine +
                                                   " ON m.moneyid = det.moneyid " + Environment.NewLine +
                                                   " JOIN accounts AS ac ON ac.accountid = det.theaccountid " + Environment.NewLine +
                                                   " WHERE (m.moneytype = '" + (MoneyOut ? Enums.MoneyType.MoneyOut.ToString() : Enums.MoneyType.MoneyIn.ToString())+ "' ) AND " + Environment.NewLine +
                                                   (MoneyOut ? " moneypos != 0 AND " : " moneyneg != 0 AND ") + Environment.NewLine +
                                                   " DATE(m.moneydate) BETWEEN DATE('" + from + "') AND DATE('" + to + "') " + Environment.NewLine +
                                                   (UserParameter.CurrentUser.UserId == 1 ? " " : $" AND m.moneyuserid = '{UserParameter.CurrentUser.UserId}' ") + Environment.NewLine +
                                                   " GROUP BY ac.accountid " + Environment.NewLine +
                                                   " HAVING res != 0; " + Environment.NewLine;

    MySqlDataReader dr = null;
    // Any failure is swallowed, so the caller gets the rows and total gathered so far; finally
    // closes the reader because MySQL Connector/NET allows only one open reader per connection.
    try
    {
      dr = Classes.Database.MySQLClass.cmd3.ExecuteReader();
      while (dr.Read())
      {
        Tot += dr.GetDouble(1);
        dt.Rows.Add(i++, dr.GetValue<string>(0), dr.GetValue<string>(1));
      }

      // A last row labelled as the total shows Tot to one decimal, e.g. 1250.5.
      if(ShowTot)
        dt.Rows.Add("","المجموع", Tot.ToString("0.0"));

    }
    catch { }
    finally { dr?.Close(); }

    return Tot;
  }
  /// <summary>
  /// Net money (moneypos minus moneyneg, divided by currval) over all accounts whose parentid is
  /// Accid, limited to the user's own money rows unless user id 1.
  /// </summary>
  public static double Month_AccParent_OutValues_Report(string Accid, string from, string to, bool MoneyOut = true)
  {
    double Tot = 0;
    from = MySqlHelper.EscapeString(from ?? "");
    to = MySqlHelper.EscapeString(to ?? "");
    Accid = MySqlHelper.EscapeString(Accid ?? "");
    // With no GROUP BY the aggregate yields one row for all child accounts together; HAVING drops
    // it when the net is zero, and the method then returns 0, as it does on any error.
    Classes.Database.MySQLClass.cmd3.CommandText = " Select ac.accountString, FORMAT(ABS(IFNULL(SUM(det.moneypos - det.moneyneg)/currval,0)),1) AS res " + Environment.NewLine +
                                                   " FROM money AS m JOIN moneydet AS det " + Environment.NewLine +
                                                   " ON m.moneyid = det.moneyid " + Environment.NewLine +
                                                   " JOIN accounts AS ac ON ac.accountid = det.theaccountid " + Environment.NewLine +
                                                   " WHERE  DATE(m.moneydate) BETWEEN DATE('" + from + "') AND DATE('" + to + "') " + Environment.NewLine +
                                                   (UserParameter.CurrentUser.UserId == 1 ? " " : $" AND m.moneyuserid = '{UserParameter.CurrentUser.UserId}' ") + Environment.NewLine +
                                                   " AND ac.parentid = '" + Accid + "' " + Environment.NewLine +
                                                   " HAVING res != 0; " + Environment.NewLine;

    MySqlDataReader dr = null;
    try
    {
      dr = Classes.Database.MySQLClass.cmd3.ExecuteReader();
      while (dr.Read())
        Tot += dr.GetDouble(1);
    }
    catch { }
    finally { dr?.Close(); }

    return Tot;
  }

  public static DataTable Month_Acc_Others_Report(string AccIds, string ItemIds, string from, string to)
  {
    from = MySqlHelper.EscapeString(from ?? "");
    to = MySqlHelper.EscapeString(to ?? "");
    Classes.Database.MySQLClass.cmd3.CommandText = $" SELECT (@row:=@row+1) AS 'C1',ac.accountstring AS 'C2',it.itemstring AS 'C3',IFNULL(FORMAT(ABS(idet1.quantity + idet1.col1),1),'0') AS 'C4',IFNULL(FORMAT(ABS(idet1.price),1),'0') AS 'C5',IFNULL(FORMAT(ABS((idet1.quantity + idet1.col1) * idet1.price),1),'0') AS 'C6' "+
                                                   $" FROM invoices AS i1 JOIN invoicesdet AS idet1 ON i1.invoiceid = idet1.theinvoiceid "+
                                                   $" JOIN items AS it ON it.itemid = idet1.theitemid "+
                                                   $" JOIN accounts AS ac ON ac.accountid = i1.theaccountid,(SELECT @row := 0) r "+
                                                   $" WHERE i1.theaccountid IN ("+ QuotedIdList(AccIds) + ") AND idet1.theitemid NOT IN ('"+ MySqlHelper.EscapeString(ItemIds).Replace(",", "','") + "') "+
                                                   $" AND DATE(i1.invoicedate) >= DATE('"+ from + "') AND DATE(i1.invoicedate) <= DATE('"+ to + "') AND IFNULL(idet1.col5,'@') != '*' "+
                                                   $" AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell') "+
                                                   $" ORDER BY i1.theaccountid; ";
    DataTable dt1 = new();
    MySqlDataAdapter da1 = new(Classes.Database.MySQLClass.cmd3);
    da1.Fill(dt1);
    return dt1;
  }

  /// <summary>
  /// Turns a comma list, quoted or not, into a quoted SQL list: "'12', 15" becomes "'12','15'", so
  /// the accIdString from Month_Acc_Report1 can be passed straight in.
  /// </summary>
  private static string QuotedIdList(string ids)
  {
    return string.Join(",", (ids ?? "").Split(',').Select(s => "'" + MySqlHelper.EscapeString(s.Trim().Trim('\'')) + "'"));
  }
};
