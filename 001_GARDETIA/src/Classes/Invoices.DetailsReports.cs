/*
 * Builds invoice report data from MySQL. Each method writes its own SQL into the shared static
 * command MySQLClass.cmd1, clears and refills its parameters, reads the result and appends rows to
 * a DataTable supplied by the caller. Each method also returns totals that it accumulates while
 * reading. Because every method overwrites cmd1's text and parameters, each one runs its reader to
 * the end and closes it before returning. Privilege flags in HelperVars.PrivilegesTable decide
 * which invoice types are queried and whether prices are shown or masked.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using static System.Int64;
using static GARDETIA.Classes.Database.DataReaderExtensions;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
        #region invoicedetReports

        /// <summary>
        /// Groups invoice lines by item and price, or by quantity for the configured play-station
        /// item, within a date range. An AccId or ProjectId of "0", or an empty string for the
        /// other filters, leaves that filter out. Ids, when given, is pasted into an IN list.
        /// Returns two values: the total of the column-3 line values, and the sum of the column-2
        /// values.
        /// </summary>
        public static double[] AddInvoicesDetails1ToReport(string DateFrom, string DateTo, DataTable dt,
            string AccId = "0", string ManualId = "", string ProjectId = "0", string ItemName = "",
            string OrderType = "", string Ids = "")
        {
            // Ht stays null unless the he.txt file exists. When it exists, display names are
            // looked up by item id (column 6) instead of using the barcode/name concatenation in
            // column 0.
            Hashtable Ht = null;
            if (System.IO.File.Exists(@"ConfigFiles//he.txt"))
            {
                Ht = Words.getLangWords("he", "Item");
            }

            string PlayStationItemId = SystemOptions.GetVal("Play-Station-Item-Id");
            string strPrice = " idet.Price ";
            // ABS makes quantities count positively whatever their sign. Items of type
            // 'a_GatheringGaz' take their quantity from spcol7 instead of Quantity.
            string strQ = " SUM(ABS(IF(it.itemtype = 'a_GatheringGaz' ,idet.spcol7,idet.Quantity))) ";
            // When the option is set, the play-station item's price and quantity are summed over
            // its group. This is needed because the GROUP BY below groups that item by quantity
            // rather than by price.
            if (!string.IsNullOrWhiteSpace(PlayStationItemId))
            {
                strPrice = " IF(it.ItemId = '" + PlayStationItemId + "',SUM(idet.Price),idet.Price) ";
                strQ = " IF(it.ItemId = '" + PlayStationItemId + "',ABS(SUM(idet.Quantity)),SUM(ABS(IF(it.itemtype = 'a_GatheringGaz' ,idet.spcol7,idet.Quantity)))) ";
            }

            // These C# bools are interpolated into the SQL as True/False, which MySQL reads as
            // boolean literals. Buy and ReturnSell rows need seeBuy, Sell and ReturnBuy rows need
            // seeSell, and Machine rows need seeMachine. Without the matching flag, the price and
            // value columns come back as '****'.
            bool seeBuy = HelperVars.PrivilegesTable["Prices-SeeBuy"].ToString() == "T";
            bool seeSell = HelperVars.PrivilegesTable["Prices-SeeSell"].ToString() == "T";
            bool seeMachine = HelperVars.PrivilegesTable["Prices-SeeMachine"].ToString() == "T";
            double totalSum = 0.0;
            // Result columns are: 0 name, 1 price or mask, 2 quantity (det1), 3 formatted line
            // value or mask (det), 4 prop1 used as the group key, 5 barcode, 6 item id. Ordering
            // by prop1 first keeps each group's rows contiguous, which the grouping loop below
            // relies on.
            MySQLClass.cmd1.CommandText = @"SELECT CONCAT(" + (SystemOptions.GetVal("Order-Detail-Print-Barcode") == "Y"
                    ? @"it.Barcode,IF(it.Barcode != '','-','')"
                    : @" '' ") + @",it.ItemString)," + $@"IF(({seeBuy} AND (i.InvoiceType = 'Buy' || i.InvoiceType = 'ReturnSell' )) || ({seeSell} AND (i.InvoiceType = 'Sell' || i.InvoiceType = 'ReturnBuy')) || ({seeMachine} AND (i.InvoiceType = 'Machine')),{strPrice},'****') AS 'price', " +
                                          @" " + strQ + @" AS det1," + $@" IF(({seeBuy} AND (i.InvoiceType = 'Buy' || i.InvoiceType = 'ReturnSell' )) || ({seeSell} AND (i.InvoiceType = 'Sell' || i.InvoiceType = 'ReturnBuy')) || ({seeMachine} AND (i.InvoiceType = 'Machine')),FORMAT(ROUND({strPrice}*{strQ},3),3),'****') AS det, " +
                                          @" IFNULL(it.prop1,''),it.barcode,it.itemid  FROM invoices AS i JOIN accounts AS ac ON i.theAccountId = ac.AccountId  JOIN invoicesdet AS idet ON idet.theInvoiceId = i.InvoiceId  JOIN items AS it ON idet.theItemId = it.ItemId  WHERE i.ManualId != '***' " +
                                          (string.IsNullOrWhiteSpace(Ids) ? "" : " AND i.invoiceid IN (" + Ids + ") ") +
                                          @" AND DATE(i.InvoiceDate) >= DATE(@DateFrom)  AND DATE(i.InvoiceDate) <= DATE(@DateTo) " +
                                          (OrderType.Equals("") ? "" : " AND i.invoicetype = @OrderType ") +
                                          @" AND IFNULL(it.ItemType,'') != 'b_al' " +
                                          (AccId.Equals("0") ? "" : " AND ac.AccountId = @AccId") +
                                          (ProjectId.Equals("0") ? "" : " AND i.theprojectId = @ProjectId") +
                                          (ManualId.Equals("") ? "" : " AND i.ManualId like CONCAT('%', @ManualId, '%') ") +
                                          (ItemName.Equals("")
                                              ? ""
                                              : @" AND it.ItemId IN (SELECT it1.ItemId FROM Invoices AS i1 JOIN Accounts AS ac1 ON i1.theAccountId = ac1.AccountId JOIN invoicesdet AS idet1 ON idet1.theInvoiceId = i1.InvoiceId JOIN items AS it1 ON idet1.theItemId = it1.ItemId AND it1.ItemString LIKE CONCAT('%', @ItemName, '%')) ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeBuy"].ToString() == "T"
                                              ? ""
                                              : " AND i.InvoiceType <> 'Buy' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeReturnBuy"].ToString() == "T"
                                              ? ""
                                              : " AND i.InvoiceType <> 'ReturnBuy' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeSell"].ToString() == "T"
                                              ? ""
                                              : " AND i.InvoiceType <> 'Sell' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeReturnSell"].ToString() == "T"
                                              ? ""
                                              : " AND i.InvoiceType <> 'ReturnSell' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeMachine"].ToString() == "T"
                                              ? ""
                                              : " AND i.InvoiceType <> 'Machine' ") + @" GROUP BY it.ItemId,IF(it.ItemId = '" + SystemOptions.GetVal("Play-Station-Item-Id") + @"',idet.quantity,idet.Price)  ORDER BY it.prop1 DESC,i.invoiceid,idet.detid;";
            // Parameters are cleared because cmd1 is shared. Every parameter is then added whether
            // or not its filter clause was appended to the query.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@OrderType", OrderType);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ManualId", ManualId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemName", ItemName);
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            string itemname = "";
            double price = 0.0;
            double quantity = 0.0;
            double sum = 0.0;
            double sum1 = 0.0;
            // A leading row with "55" in the sixth column is added before any data rows.
            dt.Rows.Add("", "", "", "", "", "55");
            string groupname = "";
            double groupsum = 0;
            while (dr.Read())
            {
                // Ht is indexed by item id and its value is converted with ToString.
                itemname = Ht != null ? Ht[dr.GetValue<string>(6)].ToString() : dr.GetValue<string>(0);
                price = dr.GetDouble(2);
                // Column 1 contains '*' only when the price is masked. In that case the quantity
                // and value are zeroed, so hidden rows add nothing to the group or overall totals.
                if (!dr.GetValue<string>(1).Contains("*"))
                {
                    quantity = dr.GetDouble(1);
                    sum = dr.GetDouble(3);
                }
                else
                {
                    quantity = 0.0;
                    sum = 0.0;
                }

                if (dt.Rows.Count == 0 && dr.GetValue<string>(4).Equals(""))
                {
                }
                else
                {
                    // A change of prop1 closes the previous group with a subtotal row and opens a
                    // new header row. For example, prop1 values A, A, B give: header A, two items,
                    // subtotal A, header B, then one item. groupname starts as "", so leading rows
                    // with an empty prop1 get no header.
                    if (!dr.GetValue<string>(4).Equals(groupname))
                    {
                        if (!string.IsNullOrWhiteSpace(groupname))
                        {
                            // This subtotal row carries seven values, while the header rows carry
                            // six.
                            dt.Rows.Add("", "", "مجموع", groupsum.ToString("0.0"), "", "1", "");
                        }

                        groupname = dr.GetValue<string>(4);
                        dt.Rows.Add(groupname, "", "", "", "", "1");
                        groupsum = 0.0;
                    }
                }

                groupsum += sum;
                // Masked rows show "***" in the third and fourth columns. The fourth column gets
                // trailing spaces, and the seventh carries the barcode.
                dt.Rows.Add(itemname, price,
                    dr.GetValue<string>(1).Contains("*") ? "***" : quantity.ToString("0.0"),
                    (dr.GetValue<string>(1).Contains("*") ? "***" : sum.ToString()) + "   ",
                    "", "1", dr.GetValue<string>(5));
                sum1 += price;
                totalSum += sum;
            }

            // The last group gets its subtotal here, but only when it is nonzero. A final group
            // whose values are all zero or masked therefore ends without a subtotal row.
            if (groupsum != 0)
            {
                dt.Rows.Add("", "", "مجموع", groupsum.ToString("0.0"), "", "1");
            }

            dr.Close();
            return new[] { totalSum, sum1 };
        }

        #endregion


        #region invoicetotalReports

        /// <summary>
        /// Splits one day into consecutive periods and totals Sell invoices in each. Period i runs
        /// from Periods[i] to Periods[i+1], except that the first starts at 00:00 and the last ends
        /// at 23:59, so the value of Periods[0] is never read. For example, Periods
        /// {"08:00","12:00","18:00"} gives 00:00–12:00, 12:00–18:00 and 18:00–23:59. Returns the
        /// sum of all periods.
        /// </summary>
        public static double GetTotalSellPeriodReport(string date, string[] Periods, DataTable dt)
        {
            // XFROM and XTO are placeholders, replaced per period with @From{i} and @To{i}. The
            // SUM has no GROUP BY, so each SELECT yields exactly one row, with IFNULL turning an
            // empty period into 0.
            string str = "SELECT TIME_FORMAT(XFROM,'%h:%i %p'),TIME_FORMAT(XTO,'%h:%i %p'),IFNULL(SUM(i.totvalue),0) " + Environment.NewLine +
                         "FROM invoices AS i " + Environment.NewLine +
                         "WHERE I.ManualId != '***' " + Environment.NewLine +
                         "AND I.InvoiceDate >= XFROM AND I.InvoiceDate <= XTO " +
                         Environment.NewLine +
                         "AND i.invoicetype = 'Sell' " +
                         Environment.NewLine;
            MySQLClass.cmd1.CommandText = "";
            for (int i = 0; i < Periods.Length; i++)
            {
                MySQLClass.cmd1.CommandText += str.Replace("XFROM", "@From" + i)
                    .Replace("XTO", "@To" + i) + @" UNION ALL ";
            }

            // Cuts the final trailing "UNION ALL". With no periods, CommandText is empty, so
            // nothing is cut.
            if (!string.IsNullOrWhiteSpace(MySQLClass.cmd1.CommandText))
            {
                MySQLClass.cmd1.CommandText = MySQLClass.cmd1.CommandText.Substring(0,
                    MySQLClass.cmd1.CommandText.LastIndexOf("UNION ALL"));
            }

            MySQLClass.cmd1.CommandText += ";";
            double sum = 0;
            MySQLClass.cmd1.Parameters.Clear();
            for (int i = 0; i < Periods.Length; i++)
            {
                // Parameter names must match the @From{i} and @To{i} placeholders created in the
                // loop above.
                MySQLClass.cmd1.Parameters.AddWithValue("@From" + i, i == 0 ? date + " 00:00" : date + @" " + Periods[i]);
                MySQLClass.cmd1.Parameters.AddWithValue("@To" + i,
                    (i + 1) == Periods.Length ? date + " 23:59" : date + @" " + Periods[i + 1]);
            }

            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            while (dr.Read())
            {
                // Each row holds the two formatted times (TIME_FORMAT gives 12-hour times with
                // AM/PM) and the period's total.
                dt.Rows.Add(dr.GetValue<string>(0), dr.GetValue<string>(1), dr.GetValue<string>(2));
                sum += dr.GetDouble(2);
            }

            // A total row is added only when the day's sum is nonzero.
            if (sum != 0)
            {
                dt.Rows.Add("", "مجموع", sum.ToString("0.0"));
            }

            dr.Close();
            return sum;
        }


        #endregion

        #region shoes

        /// <summary>
        /// Reports only items of type 'a_Shoes', grouped by item, price, Size, col4 and Color, and
        /// returns the sum of the line values. Unlike the first report, the date bounds compare
        /// full datetimes rather than DATE() values. The ItemName filter here keeps whole invoices
        /// that contain a matching item, so other items on those invoices are listed too.
        /// </summary>
        public static double AddInvoicesDetailsShoes1ToReport(string DateFrom, string DateTo, DataTable dt,
            string AccId = "0", string ManualId = "", string ProjectId = "0", string ItemName = "",
            string OrderType = "")
        {
            double sum = 0;
            // SUBSTRING_INDEX with -1 keeps the part of Color after its last '█', or the whole
            // value if that character is absent.
            MySQLClass.cmd1.CommandText = " SELECT IT.ItemString,IDet.Price,SUM(ABS(IDet.Quantity)) AS DET1," +
                                          "FORMAT(ROUND(IDet.Price*SUM(ABS(IDet.Quantity)),3),3) AS DET," +
                                          " Size,SUBSTRING_INDEX(Color,'█',-1) " +
                                          " FROM invoices AS I JOIN accounts AS ac ON I.theAccountId=ac.AccountId " +
                                          " JOIN invoicesdet AS IDet ON IDet.theInvoiceId = I.InvoiceId " +
                                          " JOIN items AS IT ON IDet.theItemId = IT.ItemId " +
                                          " WHERE I.ManualId != '***' " +
                                          " AND I.InvoiceDate >= @DateFrom " +
                                          " AND I.InvoiceDate <= @DateTo " +
                                          " AND IFNULL(IT.ItemType,'') != 'b_al' AND it.itemtype = 'a_Shoes' "

                                          + (AccId.Equals("0") ? "" : " AND ac.AccountId = @AccId") +
                                          (ProjectId.Equals("0") ? "" : " AND i.theprojectId = @ProjectId") +
                                          (ManualId.Equals("") ? "" : " AND I.ManualId like CONCAT('%', @ManualId, '%') ") +
                                          (ItemName.Equals("")
                                              ? ""
                                              : @" AND i.InvoiceId IN (SELECT i1.invoiceid FROM Invoices AS I1 JOIN Accounts AS ac1 ON I1.theAccountId=ac1.AccountId JOIN invoicesdet AS IDet1 ON IDet1.theInvoiceId = I1.InvoiceId JOIN items AS IT1 ON IDet1.theItemId = IT1.ItemId AND it1.ItemString LIKE CONCAT('%', @ItemName, '%')) ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeBuy"].ToString() == "T"
                                              ? ""
                                              : " AND I.InvoiceType <> 'Buy' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeReturnBuy"].ToString() == "T"
                                              ? ""
                                              : " AND I.InvoiceType <> 'ReturnBuy' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeSell"].ToString() == "T"
                                              ? ""
                                              : " AND I.InvoiceType <> 'Sell' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeReturnSell"].ToString() == "T"
                                              ? ""
                                              : " AND I.InvoiceType <> 'ReturnSell' ") +
                                          (HelperVars.PrivilegesTable["Invoices-SeeMachine"].ToString() == "T"
                                              ? ""
                                              : " AND I.InvoiceType <> 'Machine' ")
                                          + " GROUP BY IT.ItemId,IDet.Price,Size,col4,Color " +
                                          " ORDER BY IT.ItemString;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            MySQLClass.cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ProjectId", ProjectId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ManualId", ManualId);
            MySQLClass.cmd1.Parameters.AddWithValue("@ItemName", ItemName);
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            string itemname = "";
            double price = 0;
            double quantity = 0;
            double value = 0;
            dt.Rows.Add("", "", "", "", "", "55");
            while (dr.Read())
            {
                // Column 1 (price) is read but not written to the table. The row holds the item
                // name plus a fixed word and the size, then the quantity, the color part and the
                // value.
                itemname = dr.GetValue<string>(0);
                price = dr.GetDouble(1);
                quantity = dr.GetDouble(2);
                value = dr.GetDouble(3);
                dt.Rows.Add(itemname
                    + " نمره " + dr.GetValue<string>(4),
                    quantity,
                    dr.GetValue<string>(5),
                    value + "   ",
                    "", "1");
                sum += value;
            }
            dr.Close();
            return sum;
        }

        /// <summary>
        /// Returns the total discount over Sell and ReturnSell invoices in the comma-separated Ids
        /// list. An empty list returns 0 without querying. A discountvalue containing '%' (matched
        /// literally through ESCAPE '|') is a percentage of the absolute line total; otherwise it
        /// is taken as an amount. For example, lines of 200 with "10%" give 20, and with "15" give
        /// 15.
        /// </summary>
        public static double SumDiscount(string Ids, string AccountID)
        {
            double tot = 0;
            if (string.IsNullOrWhiteSpace(Ids))
            {
                return tot;
            }

            // FORMAT(...,2) returns a string, and IFNULL yields '0' when no invoice matches.
            MySQLClass.cmd1.CommandText = @" SELECT IFNULL(FORMAT(SUM(tot),2),'0') FROM ( " + Environment.NewLine +
                                          @" SELECT IF(i.discountvalue LIKE '%|%%' ESCAPE '|', (ABS(SUM(idet.quantity * idet.price) * (REPLACE(i.discountvalue,'%','') / 100))) ,i.discountvalue) AS tot " +
                                          Environment.NewLine +
                                          @" FROM invoices AS i JOIN invoicesdet AS idet " + Environment.NewLine +
                                          @" ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                                          @" WHERE i.invoiceid IN (" + Ids +
                                          @") AND i.invoicetype IN ('Sell','ReturnSell')  GROUP BY i.invoiceid) AS hh";
            // The account filter is spliced in by replacing the GROUP BY tail text. That text must
            // stay identical in the query string above, or the filter is silently not applied.
            if (AccountID.Trim() != "")
            {
                MySQLClass.cmd1.CommandText = MySQLClass.cmd1.CommandText.Replace("GROUP BY i.invoiceid) AS hh",
                    "AND i.theaccountid = @AccountID GROUP BY i.invoiceid) AS hh;");
            }
            else
            {
                MySQLClass.cmd1.CommandText += ";";
            }

            MySQLClass.cmd1.Parameters.Clear();
            // @AccountID is added even when the replacement above did not put it into the query.
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountID", AccountID);
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            if (dr.Read())
            {
                tot = dr.GetDouble(0);
            }

            dr.Close();
            return tot;
        }

        /// <summary>
        /// For each invoice in Ids, computes the absolute line total minus totvalue minus the
        /// discount, using the same percentage rule as SumDiscount, then sums the results. For
        /// example, lines of 200, a discount of "10%" (20) and a totvalue of 170 give 10. Unlike
        /// SumDiscount, this does not filter by invoice type or account.
        /// </summary>
        public static double SumAdditional(string Ids)
        {
            double tot = 0;
            if (string.IsNullOrWhiteSpace(Ids))
            {
                return tot;
            }

            MySQLClass.cmd1.CommandText = @" SELECT IFNULL(FORMAT(SUM(tot),2),'0') FROM ( " + Environment.NewLine +
                                          @" SELECT ABS(SUM(idet.quantity * idet.price)) - i.totvalue - IF(i.discountvalue LIKE '%|%%' ESCAPE '|', (ABS(SUM(idet.quantity * idet.price) * (REPLACE(i.discountvalue,'%','') / 100))) ,i.discountvalue) AS tot " +
                                          Environment.NewLine +
                                          @" FROM invoices AS i JOIN invoicesdet AS idet " + Environment.NewLine +
                                          @" ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                                          @" WHERE i.invoiceid IN (" + Ids + @")  GROUP BY i.invoiceid) AS hh";

            // Clearing removes parameters left on the shared command by earlier calls; this query
            // uses none.
            MySQLClass.cmd1.Parameters.Clear();
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            if (dr.Read())
            {
                tot = dr.GetDouble(0);
            }

            dr.Close();
            return tot;
        }

        #endregion
    }
}
