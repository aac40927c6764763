/*
 * Builds a monthly per-account sales and collections report from MySQL into the caller's DataTable
 * and returns the column totals. The method first assembles one large SQL text from string
 * fragments (double1–double4 and the doubleX template). It then binds the date range and the
 * chosen item ids as parameters and runs the query on the shared command MySQLClass.cmd3. The
 * reader loop walks rows ordered by account and invoice. It opens a table row per account, folds
 * item quantities and currency corrections into that row, and accumulates the same figures into
 * the returned array. The DataTable must already have 18 columns in the order that Rows.Add fills
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
        public static double[] Month_Acc_Report(DataTable dt, string from, string to, string ItemIds)
        {
            // User id 1 sees every invoice and receipt; for anyone else each subquery gains a
            // filter limiting invoices to those linked from money records entered by that user.
            bool my = UserParameter.CurrentUser.UserId == 1;

            List<Users> users = Users.AllUsers();

            var itemIdList = ItemIds.Split(',');
            // Each item id becomes its own placeholder, so "5,7" yields "@item0,@item1", matching
            // the parameters added in the loop after Parameters.Clear. An empty ItemIds still
            // splits into one empty id, giving "@item0".
            string itemParams = string.Join(",", itemIdList.Select((id, n) => "@item" + n));

            // Result column 3 is the sold value of every item not in the chosen list, from
            // quantity and col1 each times price. It covers the account's Sell and ReturnSell
            // invoices in the range. Details whose col5 is '*' are skipped, and IFNULL maps a null
            // col5 to '@' so those details are kept.
            var double1 = ",IFNULL(FORMAT((SELECT ABS(SUM(idet1.quantity * idet1.price)) + ABS(SUM(idet1.col1 * idet1.price)) " +
                              " FROM invoices AS i1 JOIN invoicesdet AS idet1 ON i1.invoiceid = idet1.theinvoiceid " + Environment.NewLine +
                              $" WHERE i.theaccountid = i1.theaccountid AND idet1.theitemid NOT IN ({itemParams}) " + Environment.NewLine +
                              " AND DATE(i1.invoicedate) >= DATE(@from) AND DATE(i1.invoicedate) <= DATE(@to) AND IFNULL(idet1.col5,'@') != '*' " + Environment.NewLine +
                               (my ? "" : " AND i1.invoiceid IN (SELECT DISTINCT theinvoiceid FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid WHERE m.moneyuserid = '" + UserParameter.CurrentUser.UserId + "' AND theinvoiceid != 0) ") +
                              " AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell')),1),'0') AS 'أخرى3' " + Environment.NewLine;
            // Result column 4 is the account's net invoice total for the range, with ReturnSell
            // totals counted negative.
            var double2 = ",IFNULL(FORMAT((SELECT SUM(IF(i1.invoicetype = 'ReturnSell',i1.totvalue * -1,i1.totvalue)) " + " FROM invoices AS i1 " +
                          " WHERE i.theaccountid = i1.theaccountid " + " AND DATE(i1.invoicedate) >= DATE(@from) AND DATE(i1.invoicedate) <= DATE(@to) " +
                          (my ? "" : " AND i1.invoiceid IN (SELECT DISTINCT theinvoiceid FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid WHERE m.moneyuserid = '" + UserParameter.CurrentUser.UserId + "' AND theinvoiceid != 0) ") +
                          " AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell')),1),'') AS 'المجموع4' ";

            // Only the current outer invoice is matched (i1.invoiceid = i.invoiceid), so this
            // figure is per invoice rather than per account.
            var double3 = ",IFNULL(FORMAT((SELECT ABS(SUM(i1.totvalue)) " + " FROM invoices AS i1 " + " WHERE i.theaccountid = i1.theaccountid AND i1.invoiceid = i.invoiceid " +
                         " AND DATE(i1.invoicedate) >= DATE(@from) AND DATE(i1.invoicedate) <= DATE(@to) " +
                         " AND (i1.invoicetype = 'Sell' OR i1.invoicetype = 'ReturnSell')),1),'') AS 'فاتورة لوحدها12' ";

            // XXX is a placeholder later replaced with currency ids 1–4, producing result columns
            // 5–8. Each sums incoming money for the account in that currency. It excludes cheque
            // detail types and any account used as some user's DefDiscountOutBox.
            string doubleX = ",(SELECT FORMAT(ABS(IFNULL(SUM(mdet.moneypos)-SUM(mdet.moneyneg)/currval,0)),1) " + Environment.NewLine +
                         " FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                         " WHERE (m.moneytype = '" + Enums.MoneyType.MoneyIn.ToString() + "' ) AND DATE(m.moneydate) >= DATE(@from) AND DATE(m.moneydate) <= DATE(@to) " + Environment.NewLine +
                         (my ? "" : " AND m.moneyuserid = '" + UserParameter.CurrentUser.UserId + "' ") + " AND mdet.theaccountid = ac.accountid AND mdet.theaccountid NOT IN(SELECT DefDiscountOutBox FROM users) "
                         + " AND m.currid = 'XXX' AND moneydettype != '" + Enums.MoneyDetailType.Checks.ToString() + "' AND moneydettype != '" + Enums.MoneyDetailType.ChecksP.ToString() + "') " + Environment.NewLine;

            // Result column 9 sums only the two cheque detail types, whatever the currency.
            var double4 = ",(SELECT FORMAT(ABS(IFNULL(SUM(mdet.moneypos)-SUM(mdet.moneyneg),0)),1) " + Environment.NewLine +
                         " FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid " + Environment.NewLine +
                         " WHERE (m.moneytype = '" + Enums.MoneyType.MoneyIn.ToString() + "' ) AND DATE(m.moneydate) >= DATE(@from) AND DATE(m.moneydate) <= DATE(@to) " + Environment.NewLine +
                         (my ? "" : " AND m.moneyuserid = '" + UserParameter.CurrentUser.UserId + "' ") + $" AND mdet.theaccountid = ac.accountid AND (moneydettype = '{Enums.MoneyDetailType.Checks}' OR moneydettype = '{Enums.MoneyDetailType.ChecksP}')) " + Environment.NewLine;

            // The first SELECT yields one row per account, item and invoice. The UNION ALL branch
            // adds one row per account that has incoming receipts not tied to an invoice but no
            // invoice in the range. That branch fills item id '0' and '0|0' markers so the loop
            // treats it as a stand-alone account row. Both branches must keep the same 15 columns
            // in the same order, because the loop reads them by index.
            MySQLClass.cmd3.CommandText = " SELECT ac.accountstring,SUM(idet.col1) * -1,it.itemid " + Environment.NewLine + double1 + Environment.NewLine + double2 + Environment.NewLine + doubleX.Replace("XXX", "1") + " AS 'شيكل' " + Environment.NewLine +
            doubleX.Replace("XXX", "2") + " AS 'دينار' " + Environment.NewLine + doubleX.Replace("XXX", "3") + " AS 'دولار' " + Environment.NewLine + doubleX.Replace("XXX", "4") + " AS 'يورو' " + Environment.NewLine + double4 + " AS 'شيكات' " + Environment.NewLine +
            " ,ac.accountid " + Environment.NewLine +
            " ,IFNULL((SELECT CONCAT(m.currid,'|',mdet.moneyneg/m.currval) FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                      " WHERE m.moneynotes1 = i.invoiceid AND m.currid != 1 LIMIT 1),0) AS crr2 " + Environment.NewLine +
            " ,IFNULL((SELECT CONCAT(m.currid,'|',mdet.moneypos/m.currval) FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                      " WHERE m.moneynotes1 = i.invoiceid AND m.currid = 1 LIMIT 1),'0|0') AS crr1 " + Environment.NewLine +
                          double3 +
            Environment.NewLine + " ,i.invoiceid AS 'invoiceid13' " + Environment.NewLine +
            " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
            " JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
            " JOIN items AS it ON it.itemid = idet.theitemid " + Environment.NewLine +
            " WHERE DATE(i.invoicedate) >= DATE(@from) AND DATE(i.invoicedate) <= DATE(@to) " + Environment.NewLine +
            " AND (i.invoicetype = 'Sell' OR i.invoicetype = 'ReturnSell') " + Environment.NewLine +
            (my ? "" : " AND i.invoiceid IN (SELECT DISTINCT theinvoiceid FROM moneydet AS mdet JOIN money AS m ON mdet.moneyid = m.moneyid WHERE m.moneyuserid = '" + UserParameter.CurrentUser.UserId + "' AND theinvoiceid != 0) ") +
            " GROUP BY i.theaccountid,it.itemid,i.invoiceid  " + Environment.NewLine +
            " UNION ALL " + Environment.NewLine +
            " SELECT ac.accountstring,'0','0','0','' " + Environment.NewLine +
            doubleX.Replace("XXX", "1") + " AS 'شيكل' " + Environment.NewLine + doubleX.Replace("XXX", "2") + " AS 'دينار' " + Environment.NewLine +
            doubleX.Replace("XXX", "3") + " AS 'دولار' " + Environment.NewLine + doubleX.Replace("XXX", "4") + " AS 'يورو' " + Environment.NewLine + double4 + " AS 'شيكات' " + Environment.NewLine +
            " ,'' " + Environment.NewLine +
            " ,'0|0','0|0','0','0' " + Environment.NewLine +
            " FROM money AS m JOIN moneydet AS det " + Environment.NewLine +
            " ON m.moneyid = det.moneyid " + Environment.NewLine +
            " JOIN accounts AS ac ON ac.accountid = det.theaccountid " + Environment.NewLine +
            " WHERE DATE(m.moneydate) >= DATE(@from) AND DATE(m.moneydate) <= DATE(@to) AND det.detid = '1' " + Environment.NewLine +
            (my ? "" : " AND MoneyUserId = '" + UserParameter.CurrentUser.UserId + "' ") + " AND moneytype = '" + Enums.MoneyType.MoneyIn + "' AND det.theinvoiceid = '0' " + Environment.NewLine +
            " AND ac.accountid NOT IN (SELECT theaccountid FROM invoices WHERE DATE(invoicedate) >= DATE(@from) AND DATE(invoicedate) <= DATE(@to))  GROUP BY ac.accountid " + Environment.NewLine +
            " ORDER BY accountstring ASC,invoiceid13 ASC,itemid DESC;" + Environment.NewLine;

            // cmd3 is a shared static command, so parameters left from an earlier call must be
            // removed before binding these.
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.AddWithValue("@from", from);
            MySQLClass.cmd3.Parameters.AddWithValue("@to", to);
            for (int n = 0; n < itemIdList.Length; n++)
            {
                MySQLClass.cmd3.Parameters.AddWithValue("@item" + n, itemIdList[n]);
            }

            var Reader = MySQLClass.cmd3.ExecuteReader();

            var it1 = ItemIds.Split(',').ToList();
            string accString = "";
            // i counts rows added to dt, so dt.Rows[i - 1] is always the row for the account being
            // read.
            int i = 0;
            // Holds the last invoice id whose currency correction was applied, so each invoice is
            // corrected once even though it returns one row per item.
            long invoice = 0;
            // Slots 0..n-1 hold the chosen item quantities. Slots 9–15 hold other sales, invoice
            // total, four currencies and cheques, so only the first nine items are counted.
            double[] total = new double[Math.Max(it1.Count, 9) + 7];
            double tempAmount = 0;
            int itIndex = 0;
            try
            {
            while (Reader.Read())
            {
                tempAmount = 0;
                // Rows arrive sorted by account name, so a name change starts a new table row. A
                // row whose item id is "0" comes from the receipts-only branch and also starts its
                // own row.
                if (!accString.Equals(Reader.GetValue<string>(0)) || Reader.GetValue<string>(2).Equals("0"))
                {
                    i++;
                    accString = Reader.GetValue<string>(0);
                    // Table columns 2–10 are left empty for the nine item slots. Columns 11–17
                    // take result columns 3–9: other sales, invoice total, the four currencies and
                    // cheques.
                    dt.Rows.Add(i.ToString(), accString, "", "", "", "", "", "", "", "", "", Reader.GetValue<string>(3), Reader.GetValue<string>(4), Reader.GetDouble(5), Reader.GetValue<string>(6),
                        Reader.GetValue<string>(7), Reader.GetValue<string>(8), Reader.GetValue<string>(9));

                    // The SQL FORMAT values come back as text; TryParse leaves tempAmount at 0
                    // when a value cannot be parsed. Total slots 9–15 mirror table columns 11–17.
                    double.TryParse(Reader.GetValue<string>(3), out tempAmount);
                    total[9] += tempAmount;
                    double.TryParse(Reader.GetValue<string>(4), out tempAmount);
                    total[10] += tempAmount;
                    double.TryParse(Reader.GetValue<string>(5), out tempAmount);
                    total[11] += tempAmount;
                    double.TryParse(Reader.GetValue<string>(6), out tempAmount);
                    total[12] += tempAmount;
                    double.TryParse(Reader.GetValue<string>(7), out tempAmount);
                    total[13] += tempAmount;
                    double.TryParse(Reader.GetValue<string>(8), out tempAmount);
                    total[14] += tempAmount;
                    double.TryParse(Reader.GetValue<string>(9), out tempAmount);
                    total[15] += tempAmount;

                    // When the account id matches a user's DefDiscountOutBox, the value from
                    // result column 4 is added to the first currency column and to total[11].
                    var userx = users.Find(it => it.DefDiscountOutBox == Reader.GetValue<string>(10));
                    if (userx != null)
                    {
                        dt.Rows[i - 1][13] = (double.Parse(dt.Rows[i - 1][13].ToString()) + Reader.GetDouble(4));
                        total[11] += Reader.GetDouble(4);
                    }
                }
                // Column 11 holds "currency|amount" for a non-first-currency payment linked to the
                // invoice, or starts with "0" when there is none.
                if (invoice != Reader.GetInt64(14) && !Reader.GetValue<string>(11).StartsWith("0"))
                {
                    invoice = Reader.GetInt64(14);
                    string[] temp = Reader.GetValue<string>(12).Split('|');
                    // The first-currency amount recorded for that invoice is moved out of column
                    // 13. The foreign amount is then added to its own currency column. For
                    // example, "3|50" adds 50 to total[13] and table column 15.
                    dt.Rows[i - 1][13] = double.Parse(dt.Rows[i - 1][13].ToString()) - double.Parse(temp[1]);
                    total[11] -= double.Parse(temp[1]);
                    temp = Reader.GetValue<string>(11).Split('|');
                    total[11 + int.Parse(temp[0]) - 1] += double.Parse(temp[1]);
                    dt.Rows[i - 1][13 + int.Parse(temp[0]) - 1] = double.Parse(dt.Rows[i - 1][13 + int.Parse(temp[0]) - 1].ToString()) + double.Parse(temp[1]);
                }
                // Only the first nine chosen items have table columns (2–10) and total slots
                // (0–8); other ids are ignored here.
                itIndex = it1.IndexOf(Reader.GetValue<string>(2));
                if (itIndex >= 0 && itIndex < 9)
                {
                    double.TryParse(dt.Rows[i - 1][itIndex + 2].ToString(), out tempAmount);
                    dt.Rows[i - 1][itIndex + 2] = (tempAmount + Reader.GetDouble(1));
                    double.TryParse(Reader.GetValue<string>(1), out tempAmount);
                    total[itIndex] += tempAmount;
                }
            }
            }
            finally
            {
                // Closing in finally releases the reader even when a Parse call throws, since cmd3
                // is reused by later calls.
                Reader.Close();
            }

            // Slots 0–8 hold item quantities and slots 9–15 hold the footer totals.
            return total;
        }
    }
}
