/*
 * Builds an account statement and a per-item balance list for one account into two tables the
 * caller supplies. One UNION query returns an opening-balance row, dated invoice and payment rows,
 * and a closing row, marked by C2 values '0' and 'Z'. The first loop then reformats dates, turns
 * amounts into signed text, keeps a running balance and inserts blank rows between dates. A second
 * query sums item balances from last-price records, and its rows are padded with blanks at the
 * top. Both queries run on the shared static MySQLClass.Localcmd, so its text and parameters are
 * replaced before each fill.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using System.Linq;
using CydeLio.Classes.Database;
using CydeLio.Global;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable  {
      
  
        /// <summary>
        /// Fills dt with the statement rows and dt1 with item balances for Account. Both tables
        /// must already have columns matching the query results: ten for dt and at least three for
        /// dt1. Every amount is divided by CurrVal.
        /// </summary>
        public static void GetCommisssionDetails(string Account ,string from ,string to , System.Data.DataTable dt,System.Data.DataTable dt1,string CurrVal ,string Currid,string prjid ) {
            // The bank id decides how check rows are described: checks drawn on that bank show
            // their check number, and all others show their check date instead.
            var bankId = SystemOptions.GetVal("Commission-Special-Bank");
            // The first branch sums all movements before @from as the opening balance. The last
            // branch sums movements after @to, which is shown but kept out of the running total.
            // Each invoice and receipt branch yields one row per invoice, detail line or money
            // record, and the text codes in C1 keep those rows distinct under UNION.
            Classes.Database.MySQLClass.Localcmd.CommandText = @"SELECT '0' AS C1,'0' AS C2,'' AS C3,'' AS C4,'' AS C5,'' AS C6,'' AS C7,'' AS C8, " +
			                " CONCAT(IFNULL(SUM(moneypos - moneyneg), 0) / @currVal, '') AS C9,'' AS C10 FROM moneydet AS md " +
			                " LEFT JOIN money AS m ON m.moneyid = md.moneyid  WHERE md.theaccountid = @account " +
			                " AND DATE(m.moneydate) < DATE(@from) " +
			                " UNION " +
			                " (SELECT * FROM(SELECT CONCAT(md.moneyid,'|',idet.theinvoiceid, '-', inv.invoicetype) AS C1, (inv.invoicedate)AS C2, " +
			                " inv.invoicetype AS C3 " +
			                " , i.itemstring AS C4, idet.price AS C5, CONCAT(IF(idet.quantity - CAST(idet.quantity AS SIGNED) = 0,CAST(TRUNCATE(ABS(idet.quantity),0) AS SIGNED),TRUNCATE(ABS(idet.quantity),1)),'') AS C6, SUM(idet.col1) AS C7, idet.col2 AS C8, " +
			                " CONCAT(IFNULL(SUM(md.moneypos - md.moneyneg)/COUNT(idet.detid), 0) / @currVal, '') AS C9, '' AS C10  FROM invoicesdet AS idet " +
			                " JOIN(SELECT * FROM items WHERE itemtype = 'a_VegetableMarket') AS i ON i.itemid = idet.theitemid  LEFT JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid " +
			                " LEFT JOIN moneydet AS md ON md.theinvoiceid = idet.theinvoiceid " +
			                " WHERE md.theaccountid = @account AND DATE(inv.invoicedate) BETWEEN DATE(@from) AND DATE(@to) " +
			                " AND inv.invoicetype = 'Sell' " +
			                " GROUP BY idet.theinvoiceid " +
			                " UNION " +

			                " SELECT CONCAT(md.moneyid,'|',idet.theinvoiceid, '-', inv.invoicetype,'|', idet.detid) AS C1, (inv.invoicedate)AS C2, " +
			                " inv.invoicetype AS C3 " +
			                " , CONCAT(i.itemstring, ' - ', IF(inv.invoicetype = 'Sell',(if(inv.manualid = '$_CNT','تسليم','بيع')),(if(inv.manualid='$_CNT','ارجاع','شراء')) )) AS C4, idet.price AS C5, CONCAT(IF(idet.quantity - CAST(idet.quantity AS SIGNED) = 0,CAST(TRUNCATE(ABS(idet.quantity),0) AS SIGNED),TRUNCATE(ABS(idet.quantity),1)),'') AS C6, '' AS C7, '' AS C8, " +
			                " -1 * idet.price * idet.quantity / @currVal AS C9, '' AS C10  FROM invoicesdet AS idet " +
			                " JOIN(SELECT * FROM items WHERE itemtype = 'a_store') AS i ON i.itemid = idet.theitemid  LEFT JOIN invoices " +
			                " AS inv ON inv.invoiceid = idet.theinvoiceid " +
			                " LEFT JOIN moneydet AS md ON md.theinvoiceid = idet.theinvoiceid " +
			                " WHERE md.theaccountid = @account AND DATE(inv.invoicedate) BETWEEN DATE(@from) AND DATE(@to) " +
			                " GROUP BY idet.theinvoiceid,idet.detid " +
			                " UNION " +

			                " SELECT CONCAT(md.moneyid,'|',idet.theinvoiceid, '-', inv.invoicetype) AS C1, (inv.invoicedate)AS C2, " +
			                " inv.invoicetype AS C3 " +
			                " , m.moneystring AS C4, ''  AS C5, '' AS C6, '' AS C7, '' AS C8, " +
			                " CONCAT(IFNULL(SUM(md.moneypos - md.moneyneg)/COUNT(idet.detid), 0) /@currVal, '') AS C9, '' AS C10  FROM invoicesdet AS idet " +
			                " JOIN(SELECT * FROM items WHERE itemtype = 'a_VegetableMarket') AS i ON i.itemid = idet.theitemid  LEFT JOIN invoices " +
			                " AS inv ON inv.invoiceid = idet.theinvoiceid " +
			                " LEFT JOIN moneydet AS md ON md.theinvoiceid = idet.theinvoiceid " +
			                " LEFT JOIN money AS m ON m.moneyid = md.moneyid " +
			                " WHERE md.theaccountid = @account AND DATE(inv.invoicedate) BETWEEN DATE(@from) AND DATE(@to) " +
			                " AND inv.invoicetype = 'Buy' " +
			                " GROUP BY idet.theinvoiceid " +

			                " UNION " +
			                " SELECT CONCAT(m.moneyid, '|', m.moneytype,'-',md.moneydettype,'*') AS C1, (m.moneydate)AS C2, m.moneytype AS C3, " +
			                " CONCAT(IF(m.moneytype = 'MoneyIn', 'سند قبض ', 'سند صرف '),' (',IF(md.moneydettype = 'Cash','نقدي','خصم'),') ',ifnull(m.moneynotes2,'')) AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8, " +
			                " CONCAT(IFNULL(SUM(moneypos - moneyneg), 0) / @currVal, '') AS C9, '' AS C10  FROM money AS m LEFT JOIN moneydet AS md " +
			                " ON md.moneyid = m.moneyid  WHERE m.moneytype IN('MoneyIn', 'MoneyOut') AND md.moneydettype not like '%Checks%' AND IFNULL((moneypos - moneyneg),0) !=0 AND  md.theaccountid = @account " +
			                " AND DATE(m.moneydate) BETWEEN DATE(@from) AND DATE(@to)  GROUP BY m.moneyid,md.moneydettype " +

			               
			                " UNION " +
			                " SELECT CONCAT(m.moneyid, '|', m.moneytype,'-',ifnull(chk.checkid,''),'*') AS C1, (m.moneydate)AS C2, m.moneytype AS C3, " +
			                " CONCAT(IF(m.moneytype = 'MoneyIn', 'قبض شيك', 'صرف شيك'),' : ',IFNULL(BNK.bankstring,''),if(chk.bankid = @bankId,concat(' # ',ifnull(chk.checkstring,'')),''),if(chk.bankid = @bankId,'',concat(' # ',' بتاريخ ',ifnull(date(chk.checkdate),'') ) )) AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8, " +
			                " CONCAT(IFNULL(chk.checkvalue * if(m.moneytype = 'MoneyIn',-1,1), 0) / @currVal, '') AS C9, '' AS C10  FROM money AS m LEFT JOIN moneydet AS md " +
			                " ON md.moneyid = m.moneyid  LEFT JOIN checksdet as chk on chk.moneyid = md.checks " +
			                " LEFT JOIN BANKS as BNK ON chk.bankid = BNK.bankid " +
			                " WHERE m.moneytype IN('MoneyIn', 'MoneyOut') AND md.moneydettype like '%Checks%' AND  md.theaccountid = @account AND moneypos+moneyneg != 0 " +
			                " AND DATE(m.moneydate) BETWEEN DATE(@from) AND DATE(@to) " +

			                " UNION " +
			                " SELECT CONCAT(m.moneyid, '|', m.moneytype,'-',md.moneydettype,'*') AS C1, (m.moneydate)AS C2, m.moneytype AS C3,moneystring AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8,   CONCAT(IFNULL((moneypos - moneyneg), 0) / @currVal, '') AS C9, '' AS C10 " +
			                " FROM money AS m LEFT JOIN moneydet AS md ON md.moneyid = m.moneyid " +
			                " WHERE m.moneytype = ('ImptMoney') AND IFNULL((moneypos - moneyneg), 0) != 0 " +
			                " AND md.theaccountid = @account AND DATE(m.moneydate) BETWEEN DATE(@from) AND DATE(@to) " +
			                " ) AS total " +
			                " ORDER BY C2) " +
			                " UNION " +
			                " SELECT 'Z' AS C1, 'Z' AS C2, '' AS C3, '' AS C4, '' AS C5, '' AS C6, '' AS C7, '' AS C8, " +
			                " CONCAT(IFNULL(SUM(moneypos - moneyneg), 0) / @currVal, '') AS C9, '' AS C10 FROM moneydet AS md LEFT JOIN money AS m " +
			                " ON m.moneyid = md.moneyid WHERE md.theaccountid = @account AND DATE(m.moneydate) > DATE(@to) " +
			                " ORDER BY C2"
			                + "\r\n";
            // Localcmd is a shared static command, so parameters left from an earlier use are
            // dropped before this query's five values are bound.
            Classes.Database.MySQLClass.Localcmd.Parameters.Clear();
            // The opening and closing branches are aggregates without GROUP BY, so each always
            // returns exactly one row, with a sum of 0 through IFNULL when the account has no
            // movements on that side of the range.
            Classes.Database.MySQLClass.Localcmd.Parameters.AddWithValue("@account", Account);
            // Both ends are compared through DATE(), so times of day are ignored and rows dated on
            // @from or @to are both included.
            Classes.Database.MySQLClass.Localcmd.Parameters.AddWithValue("@from", from);
            Classes.Database.MySQLClass.Localcmd.Parameters.AddWithValue("@to", to);
            // @currVal is passed as text and used by MySQL as the divisor for every amount column.
            Classes.Database.MySQLClass.Localcmd.Parameters.AddWithValue("@currVal", CurrVal);
            Classes.Database.MySQLClass.Localcmd.Parameters.AddWithValue("@bankId", bankId);
            // The Sell and Buy branches join every detail line of an invoice to its money rows and
            // divide the summed amount by COUNT(idet.detid). For example, an invoice with 3 lines
            // and one money row of 300 sums 900 over three joined rows, and 900 / 3 gives 300.
            MySqlDataAdapter sda = new MySqlDataAdapter (Classes.Database.MySQLClass.Localcmd);
            // C6 shows the absolute quantity, with whole numbers printed without decimals and
            // others truncated to one place: -3 gives "3", and 2.75 gives "2.7".
            DataSet ds = null;
            try {
                // Store-item lines give one row per detail line, with C9 = -price × quantity /
                // currVal for any invoice type. With price 5, quantity 4 and currVal 1, that gives
                // -20. Check rows negate the check value for MoneyIn.
                ds = new DataSet();
                sda.Fill(ds);
               

            } catch (Exception) {
                throw;
            } finally {
                sda.Dispose();
            }
            // The running balance starts with the opening row's sum and adds each dated row's C9
            // in result order. For example, an opening of 100 followed by -30 and +50 shows 100.0,
            // 70.0 and 120.0 in C10.
            double totalBalance = 0;
          
            // Holds the date of the last dated row added, or "S" after the opening row. It stays
            // empty before any row, so no separator can precede the first one.
            string PassedDate = "";
            // Gives each blank separator row a distinct key, such as "Empt-1" and "Empt-2".
            int i = 1;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
                // Only dated rows are reformatted. If parsing fails, dd keeps DateTime.MinValue,
                // and that value is what gets written.
                if (!dr[1].Equals ("0") && !dr[1].Equals ("Z")) {
                    DateTime dd;
                    DateTime.TryParse (dr[1].ToString (), out dd);
                    dr[1] = dd.ToString (HelperVars.DateOnlyFormat);
                }
                // Adds a blank row whenever the date changes. Because the opening row sets "S" and
                // the closing row still reads "Z" here, a blank also follows the opening row and
                // precedes the closing row. For example, opening, A, A, B, closing becomes
                // opening, blank, A, A, blank, B, blank, closing.
                if (!string.IsNullOrWhiteSpace (PassedDate) && PassedDate != dr[1].ToString ().Trim ()) {
                    dt.Rows.Add (new object[] { "Empt-" + i++, "", "", "", "", "", "", "", "", "" });
                }
                double val = 0;
                // A C9 that is null or cannot be parsed counts as 0 and leaves the balance
                // unchanged.
                double.TryParse(dr[8].ToString(),out val);
                // The closing row's C9 sums the movements after the range, which are not part of
                // the balance at its end.
                if (!dr[1].Equals("Z"))
                    totalBalance += val;
                // Negative amounts get a trailing minus instead of a leading one: -12.5 becomes
                // "12.50-". The balance in C10 uses one decimal place, so -70 becomes "70.0-".
                dr[8] = val < 0 ? System.Math.Abs(val).ToString("0.00") + "-" : val.ToString("0.00");
                dr[9] = totalBalance < 0 ? System.Math.Abs(totalBalance).ToString("0.0") + "-" : totalBalance.ToString("0.0");
                // The opening row gets its label and sets PassedDate to "S", which forces a
                // separator before the first dated row.
                if (dr[1].ToString ().Equals ("0")) {
                    dr[1] = "رصيد بداية المدة";
                    dt.Rows.Add(dr.ItemArray);
                    PassedDate = "S";
                } else if (dr[1].ToString().Equals("Z")) {
                    dr[1] = "رصيد نهاية المدة";
				
					// The closing row replaces the signed balance with one of two Arabic labels
					// chosen by sign, followed by the absolute value. A balance of exactly zero
					// takes the second label.
					if(totalBalance < 0){
						dr[9] = " له " + System.Math.Abs(totalBalance).ToString("0.0");
					}
					else{
						dr[9] = " عليه " + System.Math.Abs(totalBalance).ToString("0.0");
					}
                    dt.Rows.Add(dr.ItemArray);
                } else {
                    // Dated rows are copied as they are, and their date becomes the reference for
                    // the next separator check.
                    dt.Rows.Add(dr.ItemArray);
                     PassedDate = dr[1].ToString().Trim();

                }

            }

            // Returns one row per item for the account: the item id, the item name and the sum of
            // field1. Entries whose field1 is zero or null are left out before summing.
            Classes.Database.MySQLClass.Localcmd.CommandText =@"SELECT ip.theitemid AS C1 ,i.itemstring AS C2,SUM(IFNULL(ip.field1,0)) AS C3 FROM itemslastprices AS ip " +
			                  " LEFT JOIN items AS i ON ip.theitemid = i.itemid " +
			                  " WHERE IFNULL(ip.field1, 0) != 0 AND ip.theaccountid = @account GROUP BY ip.theitemid ";
            // The five parameters from the statement query are still attached and must be removed
            // before binding @account again.
            Classes.Database.MySQLClass.Localcmd.Parameters.Clear();
            Classes.Database.MySQLClass.Localcmd.Parameters.Clear();
            Classes.Database.MySQLClass.Localcmd.Parameters.AddWithValue("@account", Account);
            sda = null;
            sda = new MySqlDataAdapter (Classes.Database.MySQLClass.Localcmd);
            ds = null;
            try {
                ds = new DataSet();
                sda.Fill(ds);
              

            } catch (Exception) {
                throw;
            } finally {
                sda.Dispose();
            }

            // Rows are appended. Neither dt nor dt1 is cleared in this method, so any rows they
            // already held remain above the new ones.
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {

                dt1.Rows.Add (dr.ItemArray);
            }

            // Pads dt1 to at least six rows by inserting blanks at position 0, so real rows end up
            // below them. Starting from 2 rows, k runs from 2 to 5, and the result reads Empt-5,
            // Empt-4, Empt-3, Empt-2, then the two item rows.
            for (int k = dt1.Rows.Count; k < 6; k++) {
                DataRow blankRow = dt1.NewRow ();
                blankRow[0] = "Empt-" + k;
                dt1.Rows.InsertAt (blankRow, 0);
            }


        }

    }
}
