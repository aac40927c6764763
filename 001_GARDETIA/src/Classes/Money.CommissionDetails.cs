/*
 * Builds an account statement for one account and date range in a given currency, and a per-item
 * summary for the same account. One large UNION query returns an opening-balance row, the dated
 * movements in the range, and a closing row for later movements. The loop then reformats dates,
 * keeps a running balance and copies each row into dt, adding blank separator rows between dates.
 * A second query fills dt1 with per-item sums and pads it to six rows. Both queries reuse the
 * shared MySQLClass.cmd1, so its text and parameters are replaced before each fill.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;


namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {

        /// <summary>
        /// Fills dt with ten string columns per row and dt1 with three. Rows are appended, so the
        /// caller supplies empty tables with matching column counts. Every amount is divided by
        /// CurrVal inside SQL.
        /// </summary>
        public static void GetCommisssionDetails(string Account, string from, string to, DataTable dt, DataTable dt1, string CurrVal, string Currid, string prjid)
        {
            // Used in the check branch of the query: a check drawn on this bank shows its check
            // number in C4, and any other check shows its date.
            string sBank = SystemOptions.GetVal("Commission-Special-Bank");

            // Column C2 carries either the marker '0' for the opening row, a date for movements,
            // or 'Z' for the closing row. The final ORDER BY C2 puts '0' ahead of dates that begin
            // with a higher digit and 'Z' after them, which the loop below relies on. In the
            // per-invoice branches, joining moneydet to each invoice line repeats the money amount
            // once per line, so SUM is divided by COUNT(detid). For example, three lines joined to
            // a 90 payment sum to 270, and 270 / 3 gives back 90.
            MySQLClass.cmd1.CommandText = "SELECT '0' AS C1,'0' AS C2,'' AS C3,'' AS C4,'' AS C5,'' AS C6,'' AS C7,'' AS C8, " + Environment.NewLine +
                    " CONCAT(IFNULL(SUM(moneypos - moneyneg), 0) / @CurrVal, '') AS C9,'' AS C10 FROM moneydet AS md " + Environment.NewLine +
                    " LEFT JOIN money AS m ON m.moneyid = md.moneyid  WHERE md.theaccountid = @Account " + Environment.NewLine +
                    " AND DATE(m.moneydate) < DATE(@dateFrom) " + Environment.NewLine +
                    " UNION " + Environment.NewLine +
                    " (SELECT * FROM(SELECT CONCAT(md.moneyid,'|',idet.theinvoiceid, '-', inv.invoicetype) AS C1, (inv.invoicedate)AS C2, " + Environment.NewLine +
                    " inv.invoicetype AS C3 " + Environment.NewLine +
                    " , i.itemstring AS C4, idet.price AS C5, CONCAT(IF(idet.quantity - CAST(idet.quantity AS SIGNED) = 0,CAST(TRUNCATE(ABS(idet.quantity),0) AS SIGNED),TRUNCATE(ABS(idet.quantity),1)),'') AS C6, SUM(idet.col1) AS C7, idet.col2 AS C8, " + Environment.NewLine +
                    " CONCAT(IFNULL(SUM(md.moneypos - md.moneyneg)/COUNT(idet.detid), 0) / @CurrVal, '') AS C9, '' AS C10  FROM invoicesdet AS idet " + Environment.NewLine +
                    " JOIN(SELECT * FROM items WHERE itemtype = 'a_VegetableMarket') AS i ON i.itemid = idet.theitemid  LEFT JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                    " LEFT JOIN moneydet AS md ON md.theinvoiceid = idet.theinvoiceid " + Environment.NewLine +
                    " WHERE md.theaccountid = @Account AND DATE(inv.invoicedate) BETWEEN DATE(@dateFrom) AND DATE(@dateTo) " + Environment.NewLine +
                    " AND inv.invoicetype = 'Sell' " + Environment.NewLine +
                    " GROUP BY idet.theinvoiceid " + Environment.NewLine +
                    " UNION " + Environment.NewLine +
                    " SELECT CONCAT(md.moneyid,'|',idet.theinvoiceid, '-', inv.invoicetype,'|', idet.detid) AS C1, (inv.invoicedate)AS C2, " + Environment.NewLine +
                    " inv.invoicetype AS C3 " + Environment.NewLine +
                    " , CONCAT(i.itemstring, ' - ', IF(inv.invoicetype = 'Sell',(if(inv.manualid = '$_CNT','تسليم','بيع')),(if(inv.manualid='$_CNT','ارجاع','شراء')) )) AS C4, idet.price AS C5, CONCAT(IF(idet.quantity - CAST(idet.quantity AS SIGNED) = 0,CAST(TRUNCATE(ABS(idet.quantity),0) AS SIGNED),TRUNCATE(ABS(idet.quantity),1)),'') AS C6, '' AS C7, '' AS C8, " + Environment.NewLine +
                    " -1 * idet.price * idet.quantity / @CurrVal AS C9, '' AS C10  FROM invoicesdet AS idet " + Environment.NewLine +
                    " JOIN(SELECT * FROM items WHERE itemtype = 'a_store') AS i ON i.itemid = idet.theitemid  LEFT JOIN invoices " + Environment.NewLine +
                    " AS inv ON inv.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                    " LEFT JOIN moneydet AS md ON md.theinvoiceid = idet.theinvoiceid " + Environment.NewLine +
                    " WHERE md.theaccountid = @Account AND DATE(inv.invoicedate) BETWEEN DATE(@dateFrom) AND DATE(@dateTo) " + Environment.NewLine +
               " GROUP BY idet.theinvoiceid,idet.detid " + Environment.NewLine +
                    " UNION " + Environment.NewLine +
                    " SELECT CONCAT(md.moneyid,'|',idet.theinvoiceid, '-', inv.invoicetype) AS C1, (inv.invoicedate)AS C2, " + Environment.NewLine +
                    " inv.invoicetype AS C3 " + Environment.NewLine +
                    " , m.moneystring AS C4, ''  AS C5, '' AS C6, '' AS C7, '' AS C8, " + Environment.NewLine +
                    " CONCAT(IFNULL(SUM(md.moneypos - md.moneyneg)/COUNT(idet.detid), 0) /@CurrVal, '') AS C9, '' AS C10  FROM invoicesdet AS idet " + Environment.NewLine +
                    " JOIN(SELECT * FROM items WHERE itemtype = 'a_VegetableMarket') AS i ON i.itemid = idet.theitemid  LEFT JOIN invoices " + Environment.NewLine +
                    " AS inv ON inv.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                    " LEFT JOIN moneydet AS md ON md.theinvoiceid = idet.theinvoiceid " + Environment.NewLine +
                    " LEFT JOIN money AS m ON m.moneyid = md.moneyid " + Environment.NewLine +
                    " WHERE md.theaccountid = @Account AND DATE(inv.invoicedate) BETWEEN DATE(@dateFrom) AND DATE(@dateTo) " + Environment.NewLine +
                    " AND inv.invoicetype = 'Buy' " + Environment.NewLine +
                    " GROUP BY idet.theinvoiceid " + Environment.NewLine +

                    " UNION " + Environment.NewLine +
                    " SELECT CONCAT(m.moneyid, '|', m.moneytype,'-',md.moneydettype,'*') AS C1, (m.moneydate)AS C2, m.moneytype AS C3, " + Environment.NewLine +
                    " CONCAT(IF(m.moneytype = 'MoneyIn', 'سند قبض ', 'سند صرف '),' (',IF(md.moneydettype = 'Cash','نقدي','خصم'),') ',ifnull(m.moneynotes2,'')) AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8, " + Environment.NewLine +
                    " CONCAT(IFNULL(SUM(moneypos - moneyneg), 0) / @CurrVal, '') AS C9, '' AS C10  FROM money AS m LEFT JOIN moneydet AS md " + Environment.NewLine +
                    " ON md.moneyid = m.moneyid  WHERE m.moneytype IN('MoneyIn', 'MoneyOut') AND md.moneydettype not like '%Checks%' AND IFNULL((moneypos - moneyneg),0) !=0 AND " +
                    " md.theaccountid = @Account " + Environment.NewLine +
                    " AND DATE(m.moneydate) BETWEEN DATE(@dateFrom) AND DATE(@dateTo)  GROUP BY m.moneyid,md.moneydettype " + Environment.NewLine +
                    
                    Environment.NewLine +
                    " UNION " + Environment.NewLine +
                    " SELECT CONCAT(m.moneyid, '|', m.moneytype,'-',ifnull(chk.checkid,''),'*') AS C1, (m.moneydate)AS C2, m.moneytype AS C3, " + Environment.NewLine +
                    " CONCAT(IF(m.moneytype = 'MoneyIn', 'قبض شيك', 'صرف شيك'),' : ',IFNULL(BNK.bankstring,''),if(chk.bankid = @sBank,concat(' # ',ifnull(chk.checkstring,'')),''),if(chk.bankid = @sBank,'',concat(' # ',' بتاريخ ',ifnull(date(chk.checkdate),'') ) )) AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8, " + Environment.NewLine +
                    " CONCAT(IFNULL(chk.checkvalue * if(m.moneytype = 'MoneyIn',-1,1), 0) / @CurrVal, '') AS C9, '' AS C10  FROM money AS m LEFT JOIN moneydet AS md " + Environment.NewLine +
                    " ON md.moneyid = m.moneyid  LEFT JOIN checksdet as chk on chk.moneyid = md.checks " + Environment.NewLine +
                    " LEFT JOIN BANKS as BNK ON chk.bankid = BNK.bankid " + Environment.NewLine +
                    " WHERE m.moneytype IN('MoneyIn', 'MoneyOut') AND md.moneydettype like '%Checks%' AND  md.theaccountid = @Account AND moneypos+moneyneg != 0 " + Environment.NewLine +
                    " AND DATE(m.moneydate) BETWEEN DATE(@dateFrom) AND DATE(@dateTo) " + Environment.NewLine +
                    " UNION " + Environment.NewLine +
                    " SELECT CONCAT(m.moneyid, '|', m.moneytype,'-',md.moneydettype,'*') AS C1, (m.moneydate)AS C2, m.moneytype AS C3,moneystring AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8,   CONCAT(IFNULL((moneypos - moneyneg), 0) / @CurrVal, '') AS C9, '' AS C10 " + Environment.NewLine +
                    " FROM money AS m LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid " + Environment.NewLine +
                    " WHERE m.moneytype = ('ImptMoney') AND IFNULL((moneypos - moneyneg), 0) != 0 " + Environment.NewLine +
                    " AND md.theaccountid = @Account AND DATE(m.moneydate) BETWEEN DATE(@dateFrom) AND DATE(@dateTo) " + Environment.NewLine +
                    " ) AS total " + Environment.NewLine +
                    " ORDER BY C2) " + Environment.NewLine +
                    " UNION " + Environment.NewLine +
                    " SELECT 'Z' AS C1, 'Z' AS C2, '' AS C3, '' AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8, " + Environment.NewLine +
                    " CONCAT(IFNULL(SUM(moneypos - moneyneg), 0) / @CurrVal, '') AS C9, '' AS C10 FROM moneydet AS md LEFT JOIN money AS m " + Environment.NewLine +
                    " ON m.moneyid = md.moneyid WHERE md.theaccountid = @Account AND DATE(m.moneydate) > DATE(@dateTo) " + Environment.NewLine +
                    " ORDER BY C2" + Environment.NewLine;
            // The shared command may still hold parameters from an earlier use, so they are
            // cleared before the five used here are added.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Account", Account);
            MySQLClass.cmd1.Parameters.AddWithValue("@dateFrom", from);
            MySQLClass.cmd1.Parameters.AddWithValue("@dateTo", to);
            MySQLClass.cmd1.Parameters.AddWithValue("@CurrVal", CurrVal);
            MySQLClass.cmd1.Parameters.AddWithValue("@sBank", sBank);

            // The adapter is disposed in the finally block. The catch only rethrows, so a failed
            // Fill still reaches the caller after disposal.
            MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
            DataSet ds = null;
            try
            {
                ds = new DataSet();
                // Any exception from Fill is passed on to the caller.
                da.Fill(ds);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                da.Dispose();
            }

            // Running balance in the chosen currency, built up row by row in query order.
            double total = 0;
            // Counter that makes each separator row's first cell unique, giving Empt-1, Empt-2 and
            // so on.
            int iC = 1;
            // Holds the date of the last movement row added, or "S" after the opening row. While
            // it is empty, no separator is written.
            string isTotal = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The marker rows keep their text. A date that fails to parse becomes
                // DateTime.MinValue in the output format.
                if (!dr[1].Equals("0") && !dr[1].Equals("Z"))
                {
                    DateTime dtX;
                    DateTime.TryParse(dr[1].ToString(), out dtX);

                    dr[1] = dtX.ToString(HelperVars.DateOnlyFormat);
                }
                // Adds a blank row whenever the date changes. Because "S" never equals a date, one
                // also follows the opening row. The closing row still holds "Z" here, so it also
                // gets a separator.
                if (!string.IsNullOrWhiteSpace(isTotal) && isTotal != dr[1].ToString().Trim())
                {
                    dt.Rows.Add( new string[] { "Empt-" +  iC++.ToString(), "", "", "", "", "", "", "", "", "" });
                }

                double v = 0;
                double.TryParse(dr[8].ToString(), out v);
                // The closing row's C9 sums the movements after the range, which are not part of
                // the balance at its end.
                if (!dr[1].Equals("Z"))
                    total = total + v;
                // Negative amounts are shown with a trailing minus. For example, an opening of 100
                // followed by a movement of -30 shows "30.00-" with a balance of "70.0".
                dr[8] = (v < 0) ? Math.Abs(v).ToString("0.00")+"-" : v.ToString("0.00");
                // The balance column shows one decimal, while the amount column shows two.
                dr[9] = (total < 0) ? Math.Abs(total).ToString("0.0") +"-" : total.ToString("0.0");
                // The opening row gets its caption, and isTotal is set so that the first movement
                // is preceded by a separator.
                if (dr[1].ToString().Equals("0"))
                {
                    dr[1] = "رصيد بداية المدة";
                    dt.Rows.Add(dr.ItemArray);
                    isTotal = "S";
                }
                else if (dr[1].ToString().Equals("Z"))
                {
                    // The closing row's balance cell is replaced by one of two captions chosen by
                    // sign, followed by the absolute value. For example, a total of -20 shows " له
                    // 20.0".
                    dr[1] = "رصيد نهاية المدة";
                    if (total < 0)
                        dr[9] = " له " + Math.Abs(total).ToString("0.0");
                    else
                        dr[9] = " عليه " + Math.Abs(total).ToString("0.0");
                    dt.Rows.Add(dr.ItemArray);
                }
                else { dt.Rows.Add(dr.ItemArray); isTotal =dr[1].ToString().Trim();}
            }

            #region Another Table


            // Second result: for each item with a non-zero field1 in itemslastprices for this
            // account, returns the item id, its name and the summed field1.
            MySQLClass.cmd1.CommandText = "SELECT ip.theitemid AS C1 ,i.itemstring AS C2,SUM(IFNULL(ip.field1,0)) AS C3 FROM itemslastprices AS ip " +
                    "  LEFT JOIN items AS i ON ip.theitemid = i.itemid  WHERE IFNULL(ip.field1, 0) != 0 AND ip.theaccountid = @Account GROUP BY ip.theitemid ";
            // Only @Account is needed now. The five parameters from the statement query are
            // removed first.
            MySQLClass.cmd1.Parameters.Clear();

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Account", Account);

            da = null;
            da = new MySqlDataAdapter(MySQLClass.cmd1);
            ds = null;
            try
            {
                ds = new DataSet();
                da.Fill(ds);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                da.Dispose();
            }

            // Rows are appended after anything dt1 already holds.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dt1.Rows.Add(dr.ItemArray);
            }

            // Pads dt1 to at least six rows. With two data rows, t runs from 2 to 5, and four
            // empty rows are added. Tables with six or more rows are left as they are.
            for (int t = dt1.Rows.Count; t < 6; t++)
            {
                DataRow dru = dt1.NewRow();
                dru[0] = "Empt-" + t.ToString();
                // Each new row goes to index 0, so the padding ends up above the data in the order
                // Empt-5, Empt-4, Empt-3, Empt-2. Their other cells keep the column defaults.
                dt1.Rows.InsertAt(dru, 0);
            }

            #endregion

        }
    }
}
