/*
 * Builds invoice reports and exports for the Invoices class. Each method composes a MySQL
 * statement on the shared cmd1 command imported from MySQLClass, binds its values, and reads the
 * result into a DataTable, into strings, or into a table the caller supplies. Every public method
 * overwrites cmd1's command text, so one call must finish before the next starts. Month_Report and
 * ExportInvoices must also close their reader first. Month_Report pivots daily sale quantities
 * into one row per item and month; the other methods mostly return query results as they come.
 * AddIdListParameters turns a comma list into bound placeholders for GetInvRelayData.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using static GARDETIA.Classes.Database.MySQLClass;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
          /// <summary>
          /// Appends rows to dt, which must already have at least 37 columns. For each row, column
          /// 0 holds the item name and columns 1 to 31 hold the day-of-month amounts. Column 32 is
          /// the row total, 33 the weighted average price, 34 the value, 35 a caption and 36 a
          /// running value within the month. With group set, rows are per parent item, and the
          /// amounts are quantity times price instead of quantity.
          /// </summary>
          public static void Month_Report(DataTable dt, string DateFrom, string DateTo, string ItemId, string AccId, bool group = false)
        {
             
            string temp = "";
          
            // The query counts 'Sell' and 'ReturnBuy' lines between the two dates and skips
            // invoices whose Manualid is '***'. A non-blank AccId keeps only items that appear in
            // some 'Buy' invoice of that account. A non-blank ItemId keeps items whose ItemParent
            // starts with it. Price is the quantity-weighted average; if the quantity sum is zero,
            // the division yields NULL and IFNULL turns it into 0. Column 4 (dd) is the month-year
            // text used as the row key.
            temp = " SELECT " + (group ? "it1.itemstring" : "it.itemstring") + " AS C1,DAY(DATE(i.invoicedate))" +
               ",ROUND(ABS(SUM(idet.quantity " + (group ? "*idet.price" : "") + ")),1) AS 'Quantity'" +
               ",IFNULL(ABS(SUM(idet.price*idet.quantity)/ABS(SUM(idet.quantity))),0) AS 'Price',CONCAT(MONTH(DATE(i.invoicedate)),'-',YEAR(DATE(i.invoicedate))) AS dd" + Environment.NewLine +
               " FROM items AS it JOIN invoicesdet AS idet ON it.itemid = idet.theitemid " + Environment.NewLine +
               " JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
               ((string.IsNullOrWhiteSpace(AccId)) ? " " : " JOIN (SELECT DISTINCT theitemid FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid " +
                   " AND theaccountid = @AccId AND invoicetype = 'Buy' )  AS res ON res.theitemid = it.itemid ") + Environment.NewLine +
               (group ? "JOIN items AS it1 ON it1.itemid = it.itemparent" : "") + Environment.NewLine +
               " WHERE " + ((string.IsNullOrWhiteSpace(ItemId)) ? " " : " it.ItemParent LIKE CONCAT(@ItemId, '%') AND ") +
               "  (i.invoicetype = 'Sell' OR i.invoicetype = 'ReturnBuy') "+Environment.NewLine +
               " AND DATE(i.invoicedate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) " + Environment.NewLine +
               " AND Manualid != '***' " + Environment.NewLine +
               " GROUP BY " + (group ? "it.itemparent" : "it.itemid") + ",DAY(DATE(i.invoicedate)),MONTH(DATE(i.invoicedate)),YEAR(DATE(i.invoicedate)) " + Environment.NewLine +
               " ORDER BY dd," + (group ? "it.itemparent" : "it.itemid") + ";" + Environment.NewLine;
                     
             cmd1.CommandText = temp;
            // All four parameters are always bound, even when the matching filter text was left
            // out of the SQL.
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@AccId", AccId);
            cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            // Prices and values are shown only when all three privilege flags equal "T". Otherwise
            // the price and value cells get "***".
            bool ShowPrice = HelperVars.PrivilegesTable["Prices-SeeMachine"].ToString() == "T" && HelperVars.PrivilegesTable["Prices-SeeBuy"].ToString() == "T" &&  HelperVars.PrivilegesTable["Prices-SeeSell"].ToString() == "T";
            
           string Oldid = "";
            string Oldacc = "";
            MySqlDataReader reader = cmd1.ExecuteReader();
            int Rowpo = -1;
            double totRow = 0;
            double price = 0;
            double tot = 0;
            double TProf = 0;

            while (reader.Read())
            {
                // A new output row starts whenever the item name or the month-year key differs
                // from the previous result row. This relies on the ORDER BY keeping each item's
                // days together within a month.
                if (!Oldid.Equals(reader.GetValue<string>(0)) || !Oldacc.Equals(reader.GetValue<string>(4)))
                {
                    // Rowpo is -1 until the first row is added, so nothing is finalised on the
                    // first result row.
                    if (Rowpo >= 0)
                    {
                        dt.Rows[Rowpo][32] = totRow;
                        if (ShowPrice)
                        {

                            if (group)
                            {
                                // In group mode totRow is already a sum of quantity times price,
                                // so it is written as the value directly.
                                dt.Rows[Rowpo][34] = totRow.ToString("0.0");
                                TProf += totRow;
                            }
                            else
                            {
                                // For example, quantities of 5 and 2.5 on two days at an average
                                // price of 10 give totRow 7.5, and 75.0 is written here.
                                dt.Rows[Rowpo][34] = (tot * totRow).ToString("0.0");
                                TProf += tot * totRow;
                            }
                        }
                        else
                        {
                            dt.Rows[Rowpo][34] = "***";
                        }
                        // Column 36 shows the value accumulated so far in the current month,
                        // including this row.
                        dt.Rows[Rowpo][36] = TProf.ToString("0.00");
                        
                        // TProf is cleared only when the month-year key changes, so the running
                        // total restarts each month. It is not cleared when only the item changes.
                        if (!Oldacc.Equals(reader.GetValue<string>(4)))
                        {
                            TProf = 0;
                        }
                    }
                    Rowpo++;
                    Oldid = reader.GetValue<string>(0);
                    Oldacc = reader.GetValue<string>(4);
                    // The new row gets only its first column filled here; the remaining cells are
                    // filled as the loop goes on.
                    dt.Rows.Add(new Object[] { Oldid });
                    // The caption is a fixed Arabic prefix followed by the month-year key.
                    dt.Rows[Rowpo][35] = "تقرير مبيعات " + Oldacc;
                    if (ShowPrice)
                    {
                        // tot keeps this row's average price, because every later day of the same
                        // row is multiplied by it when the row is closed.
                        tot = reader.GetDouble(3);
                        dt.Rows[Rowpo][33] = tot.ToString("0.0");
                    }
                    else
                    {
                        dt.Rows[Rowpo][33] = "***";
                    }
                    totRow = 0;
                }

               

                price = 0;
                // A value that fails to parse leaves price at 0, so it adds nothing to the total.
                // The raw text is still written into the day cell.
                Double.TryParse(reader.GetValue<string>(2), out price);
                totRow += price;

                // DAY() returns 1 to 31, so the day number is used directly as the column index
                // for that day's amount.
                dt.Rows[Rowpo][reader.GetInt32(1)] = reader.GetValue<string>(2);
            }
            // The last row has no following key change to close it, so it is finalised here after
            // the loop.
            if (Rowpo >= 0)
            {
                dt.Rows[Rowpo][32] = totRow;
                if (ShowPrice)
                {

                    if (group)
                    {
                        dt.Rows[Rowpo][34] = totRow.ToString("0.0");
                        TProf += totRow;
                    }
                    else
                    {
                        dt.Rows[Rowpo][34] = (tot * totRow).ToString("0.0");
                        TProf += tot * totRow;
                    }
                }
                else
                {
                    dt.Rows[Rowpo][34] = "***";
                    TProf += tot * totRow;
                }
                dt.Rows[Rowpo][36] = TProf.ToString("0.00");
            }
            reader.Close();
        }

        /// <summary>
        /// Sums quantity and value per parent item for the same filters as Month_Report, with no
        /// per-day split. It joins the parent's items row to get its name. MySQL FORMAT returns the
        /// figures as text with two decimals and thousands separators. Fill appends the result to
        /// the rows already in dt.
        /// </summary>
        public static void Month_Group_Report(DataTable dt,string  DateFrom,string DateTo,string ItemId, string AccId)
        {
            string temp = "SELECT itemstring AS C1,FORMAT(res.Quantity,2) AS C2,FORMAT(res.Price,2) AS C3 FROM ( " + Environment.NewLine +
                        "SELECT it.itemparent,ABS(SUM(idet.quantity)) AS 'Quantity',IFNULL(ABS(SUM(idet.price*idet.quantity)),0) AS 'Price' " + Environment.NewLine +
                        "FROM items AS it JOIN invoicesdet AS idet ON it.itemid = idet.theitemid  " + Environment.NewLine +
                        "JOIN invoices AS i ON i.invoiceid = idet.theinvoiceid  " + Environment.NewLine +
                        ((string.IsNullOrWhiteSpace(AccId)) ? " " : " JOIN (SELECT DISTINCT theitemid FROM invoicesdet JOIN invoices ON theinvoiceid = invoiceid " +
                        " AND theaccountid = @AccId AND invoicetype = 'Buy' )  AS res ON res.theitemid = it.itemid ") +
                        "WHERE " + ((string.IsNullOrWhiteSpace(ItemId)) ? " " : " it.ItemParent LIKE CONCAT(@ItemId, '%') AND ") + " (i.invoicetype = 'Sell' OR i.invoicetype = 'ReturnBuy')  " + Environment.NewLine +
                        "AND DATE(i.invoicedate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo)  " + Environment.NewLine +
                        "AND Manualid != '***'  " + Environment.NewLine +
                        "GROUP BY it.ItemParent) AS res JOIN items AS i ON res.itemparent = i.itemid " + Environment.NewLine;

            cmd1.CommandText = temp;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@AccId", AccId);
            cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            cmd1.Parameters.AddWithValue("@DateFrom", DateFrom);
            cmd1.Parameters.AddWithValue("@DateTo", DateTo);
            MySqlDataAdapter adp = new MySqlDataAdapter(cmd1);
            adp.Fill(dt);
            
        }

        /// <summary>
        /// Finds invoices marked with ManualId '***' that no transferItems row references as either
        /// its buy or its sell invoice. Each is listed with its linked money records. DISTINCT
        /// collapses duplicates produced by the joins. No parameters are bound here, so cmd1 keeps
        /// whatever parameters the previous call left.
        /// </summary>
        public static DataTable AllDeprecatedTransferInv()
        {
            cmd1.CommandText = "SELECT DISTINCT i.invoiceid,i.invoicetype,m.moneyid,DATE_FORMAT(i.InvoiceDate,'%Y-%m-%d') as InvoiceDate,m.moneystring " +
                        " FROM invoices AS i LEFT JOIN transferItems AS ti ON ti.invoicebuyid = i.invoiceid OR ti.invoiceSellid = i.invoiceid " +
                        " JOIN moneydet AS det ON det.theinvoiceid = i.invoiceid JOIN money AS m ON m.moneyid = det.moneyid " +
                        " WHERE I.MANUALID = '***' AND ISNULL(ti.transferitemid); ";
            DataTable dt = new DataTable();
            MySqlDataAdapter adpSelect = new MySqlDataAdapter(cmd1);
            adpSelect.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Reports, per account and tank item, the tank's price and size, the value and total of
        /// col1 from 'Sell' and 'ReturnBuy' lines in the date range, and that total times the
        /// tank's omola. Only lines whose account and item match a tanks row are counted.
        /// </summary>
        public static DataTable TanksQuantities(string from, string to)
        {
            cmd1.CommandText = "SELECT ac.accountstring AS C1,it.itemstring AS C2,t.Price AS C3,t.Size AS C4 , " + Environment.NewLine +
                               " ABS(SUM(idet.col1 * idet.price)) AS C5,ABS(SUM(idet.col1)) AS C6 ,ABS(SUM(idet.col1)) * t.omola AS C7  FROM invoices AS i JOIN invoicesdet AS idet " + Environment.NewLine +
                               " ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                               " JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
                               " JOIN tanks AS t ON t.AccId = i.theaccountid AND t.ItemId = idet.theitemid " + Environment.NewLine +
                               " JOIN items AS it ON it.itemid = t.ItemId " + Environment.NewLine +
                               " WHERE (invoicetype = 'Sell' || invoicetype = 'ReturnBuy') " + Environment.NewLine +
                               " AND DATE(i.invoicedate) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) " + Environment.NewLine +
                               " GROUP BY ac.accountid,t.ItemId;" + Environment.NewLine;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@DateFrom", from);
            cmd1.Parameters.AddWithValue("@DateTo", to);
            DataTable dt = new DataTable();
            MySqlDataAdapter adpSelect = new MySqlDataAdapter(cmd1);
            adpSelect.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Returns a two-element array. The first element is a comma list of invoice ids. The
        /// second packs the 15 selected fields of each invoice, separated by HelperVars.SEPD2
        /// within a record and by SEPR2 between records. OrderType is not read. orderid must not be
        /// null, because Trim is called on it.
        /// </summary>
        public static object[] ExportInvoices(string OrderType, string orderid)
        {
            Object[] tables = new object[2];
            String theInvoices = "", invoices = "";

            // The left join plus the IS NULL tests keep only invoices that have no 'AndInvoice'
            // row in invoicesdata. Asterisks in notes are replaced with '$$*&'. A blank orderid
            // exports all such invoices, newest id first.
            cmd1.CommandText = "Select InvoiceId,theAccountId,REPLACE(InvoiceNote,'*','$$*&'),DATE_FORMAT(InvoiceDate, '%Y-%m-%d %H:%i:%s'),DATE_FORMAT(GetDate, '%Y-%m-%d %H:%i:%s'),InvoiceType,ManualId,MaintenanceId,ResourceId,totValue,TaxId,DiscountId,IFNULL(DiscountValue,'0'),theProjectId,ImagesCount " + Environment.NewLine +
                           " FROM invoices AS i LEFT JOIN invoicesdata AS am ON am.theinvoiceid = i.invoiceid " + Environment.NewLine +
                             " AND am.itype = 'AndInvoice' " + Environment.NewLine +
                             " Where IFNULL(am.theinvoiceid,0) = 0 AND ISNULL(am.itype) " + Environment.NewLine +
                           ((orderid.Trim().Equals("")) ? "" : " AND i.invoiceid = @OrderId ") + Environment.NewLine +
                           " ORDER BY i.invoiceid DESC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@OrderId", orderid);

            MySqlDataReader reader = cmd1.ExecuteReader();

            while (reader.Read())
            {
                invoices += reader.GetValue<string>(0) + ",";

                theInvoices += reader.GetValue<string>(0) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(1) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(2) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(3) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(4) + HelperVars.SEPD2;
                // The invoice type is written with a leading "I".
                theInvoices += "I" + reader.GetValue<string>(5) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(6) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(7) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(8) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(9) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(10) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(11) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(12) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(13) + HelperVars.SEPD2;
                theInvoices += reader.GetValue<string>(14) + HelperVars.SEPR2 ;
               
            }
            if (!invoices.Equals(""))
            {
                // Only the last character is dropped, which removes the comma after the final id.
                // For example, "12,9," becomes "12,9".
                invoices = invoices.Substring(0, invoices.Length - 1); 
            }
            if (!theInvoices.Equals(""))
            {
                // This drops the last character of the trailing record separator.
                theInvoices = theInvoices.Substring(0, theInvoices.Length - 1); 
            }
            tables[0] = invoices;
            tables[1] = theInvoices;

            reader.Close();
            return tables;
        }


        public static DataTable GetInvCommission() //(Sell qnt:costs on sell inv,Buy Qnt:not costs buy inv)
        {
            // The inner query sums, per item, the sold quantity (negative lines) minus the
            // quantities already recorded against it in costsdet. The outer query sums quantity
            // minus used over that item's purchase (positive) lines. The session variable @row
            // numbers the rows from 1. compare is 1 when sales do not exceed purchases. Items with
            // no sales do not appear.
            cmd1.CommandText = " SELECT res.*,res.المبيعات <= res.المشتريات AS 'compare' FROM ( " + Environment.NewLine +
            " SELECT (@row:=@row+1) AS 'الرقم',it.itemstring AS 'اسم الصنف' ,res.SellQnt AS 'المبيعات',SUM(idet.`quantity` - idet.used) AS 'المشتريات',res.theitemid FROM ( " + Environment.NewLine +
            // sell quantity after costs is used 
            " SELECT idet.theitemid,SUM(ABS(idet.quantity) - IFNULL(cdet.quantity,0)) AS 'SellQnt' " + Environment.NewLine +
            " FROM invoicesdet AS idet LEFT JOIN costsdet AS cdet  " + Environment.NewLine +
            " ON idet.`theinvoiceid` = cdet.`theinvoiceid` AND idet.`detid` = cdet.`detid`  " + Environment.NewLine +
            " WHERE idet.`quantity` < 0 AND ((`cdet`.`relateddetid` = 0 AND `cdet`.`relatedinvoiceid` = 0) OR ISNULL(cdet.`theinvoiceid`) OR (ABS(idet.quantity) - cdet.quantity) > 0)  " + Environment.NewLine +
            " GROUP BY idet.theitemid ) AS res " + Environment.NewLine +
            // buy qunatity 
            " JOIN invoicesdet AS idet ON idet.theitemid = res.theitemid " + Environment.NewLine +
            " JOIN items AS it ON it.itemid = idet.theitemid " + Environment.NewLine +
            " ,(SELECT @row := 0) r " + Environment.NewLine +
            " WHERE idet.`quantity` > 0 " + Environment.NewLine +
            " GROUP BY idet.theitemid) AS res  ORDER BY الرقم ;";
            MySqlDataAdapter mydata1 = new MySqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            mydata1.Fill(ds1);
            return ds1.Tables[0];

        }

        private static string AddIdListParameters(string prefix, string ids)
        {
            string[] parts = (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToArray();
            string[] names = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                names[i] = prefix + i;
                cmd1.Parameters.AddWithValue(names[i], parts[i]);
            }
            // The same returned names can be placed in several IN lists, because each one refers
            // to a single bound parameter.
            return names.Length == 0 ? "NULL" : string.Join(",", names);
        }

        public static DataTable GetInvRelayData(string ids)
        {
            // Parameters are cleared before AddIdListParameters adds to them. Clearing after would
            // remove the id values.
            cmd1.Parameters.Clear();
            string idList = AddIdListParameters("@Id", ids);
            // Groups costsdet links by related invoice and detail line. Price is the sum of price
            // times col1 (or quantity when col1 is 0), divided by the summed col1, or by the
            // summed quantity when col1 sums to zero. col2 and col3 are averaged as SUM over
            // COUNT. Costs are the summed moneyneg of type 'C' money lines on the listed invoices,
            // or 0 when there are none.
            cmd1.CommandText = "SELECT relatedinvoiceid,relateddetid,ABS(SUM(id.quantity)) AS 'العدد', " +
            " ABS(SUM(id.col1)) AS 'الوزن',FORMAT(SUM(id.price*ABS(IF(id.COL1=0,id.Quantity,id.COL1)))/ABS(IF(SUM(IFNULL(id.col1,0)) = 0,SUM(IFNULL(id.quantity,0))" +
            " ,SUM(IFNULL(id.col1,0)) )),6)AS  'السعر'  ,FORMAT(SUM(id.col2)/COUNT(id.col2),2) AS 'الفارغ',FORMAT(SUM(id.col3)/COUNT(id.col3),2) AS 'البلدية' " +
            " ,ifnull(ac.specialid,0) AS commission,IFNULL(cc.ssum,0) AS costs " +
            " FROM costsdet AS cd JOIN invoicesdet AS id ON id.theinvoiceid = cd.theinvoiceid AND id.detid = cd.detid JOIN invoices AS inv ON inv.invoiceid = cd.relatedinvoiceid " +
            " JOIN accounts AS ac ON ac.accountid = inv.theaccountid "+
            " LEFT JOIN (SELECT theinvoiceid, SUM(moneyneg)AS ssum FROM moneydet " +
            " WHERE theinvoiceid IN(" + idList + ") AND moneydettype = 'C' " +
            " GROUP BY theinvoiceid) AS cc ON cc.theinvoiceid = cd.relatedinvoiceid " +
            " WHERE relatedinvoiceid IN(" + idList + ") " +
            " GROUP BY cd.relatedinvoiceid,cd.relateddetid " +
            " ORDER BY cd.relatedinvoiceid ,cd.relateddetid ";

            MySqlDataAdapter mydata1 = new MySqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            mydata1.Fill(ds1);
            return ds1.Tables[0];

        }
        /// <summary>
        /// The command runs three statements. It drops and recreates a temporary table that maps
        /// each col5 value to the highest 'Sell' invoice id for the item. It then selects account
        /// name, col5, col3 and col4 (falling back to col3 when col4 is 0) from those invoices'
        /// detail lines. The temporary table belongs to the connection, so the drop keeps repeated
        /// calls from colliding.
        /// </summary>
        public static DataTable DTStoreCount(string itemid)
        {
            cmd1.CommandText = ("DROP TEMPORARY TABLE IF EXISTS testV;" + Environment.NewLine + "CREATE TEMPORARY TABLE testV AS SELECT col5,MAX(theinvoiceid) AS invid " + Environment.NewLine + "FROM invoicesdet JOIN invoices ON invoiceid = theinvoiceid " + Environment.NewLine + "WHERE invoicetype = 'Sell' AND theitemid = @ItemId") + " GROUP BY col5; " + Environment.NewLine + "SELECT ac.accountstring AS 'C1',idet.col5 AS 'C2',ABS(idet.col3) AS 'C3',IF(idet.col4 = 0,idet.col3,idet.col4)AS 'C4' " + Environment.NewLine + "FROM invoicesdet AS idet JOIN testV ON testV.invid = idet.theinvoiceid " + Environment.NewLine + "JOIN invoices AS i ON i.invoiceid = testV.invid " + Environment.NewLine + "JOIN accounts AS ac ON ac.accountid = i.theaccountid;" + Environment.NewLine;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@ItemId", itemid);
            MySqlDataAdapter mydata1 = new MySqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            // The DROP and CREATE return no result set, so the SELECT's result lands in Tables[0].
            mydata1.Fill(ds1);
            return ds1.Tables[0];
        }

        public static DataTable DataTableCustomerPayment(string FromDate,string ToDate)
        {
            // Counts 'Sell' detail lines, not distinct items, per customer in the date range. Only
            // accounts whose parentid starts with '6' are included.
            cmd1.CommandText = "SELECT ac.accountstring AS 'اسم الزبون',COUNT(theitemid) AS 'عدد الأصناف' " + Environment.NewLine +
                                " FROM invoicesdet AS idet JOIN invoices AS i  " + Environment.NewLine +
                                " ON idet.theinvoiceid = i.invoiceid " + Environment.NewLine +
                                " JOIN accounts AS ac ON ac.accountid = i.theaccountid " + Environment.NewLine +
                                " WHERE DATE(i.invoicedate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " + Environment.NewLine +
                                " AND i.invoicetype = 'Sell' AND ac.parentid LIKE '6%' " + Environment.NewLine +
                                " GROUP BY i.theaccountid;" + Environment.NewLine;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@FromDate", FromDate);
            cmd1.Parameters.AddWithValue("@ToDate", ToDate);

            MySqlDataAdapter mydata1 = new MySqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            mydata1.Fill(ds1);
            return ds1.Tables[0];
        }


        /// <summary>
        /// Lists purchase lines of items with itemtype 'a_VegetableMarket', excluding lines with
        /// status 'G', together with the supplier name, quantities, remaining quantity (quantity
        /// minus used), col2, col3 and the purchase date. The SoldWt subquery is joined but none of
        /// its columns are selected.
        /// </summary>
        public static DataTable GetAllAvailable(bool GroupMe = false,bool DateAccumlate = true)
        {
            // The text XXX is a placeholder that is replaced before the query runs. It must not
            // appear anywhere else in this SQL.
            cmd1.CommandText = "SELECT inv_itm.itemstring AS 'الصنف',acc.accountstring AS 'المورد',ROUND(XXX(inv_itm.quantity),1) AS 'الكمية' " + Environment.NewLine +
            ", XXX(inv_itm.quantity - inv_itm.used ) AS 'باقي كمية' ,inv_itm.col2 AS 'الفارغ',XXX(inv_itm.col3) AS 'البلدية'," + Environment.NewLine +
            " DATE_Format(inv_itm.invoicedate,'%Y-%m-%d') AS 'تاريخ الشراء'," + Environment.NewLine +
            " inv_itm.invoiceid ,inv_itm.detid ,inv_itm.theitemid,inv_itm.spcol9" + Environment.NewLine +
            " FROM(SELECT itm.itemstring, Inv_AND_Det.theaccountid, Inv_AND_Det.quantity, Inv_AND_Det.col1, Inv_AND_Det.col2, Inv_AND_Det.col3, Inv_AND_Det.invoicedate," +
            "Inv_AND_Det.spcol9, " + Environment.NewLine +
            " Inv_AND_Det.invoiceid, Inv_AND_Det.detid, Inv_AND_Det.theitemid, Inv_AND_Det.used" + Environment.NewLine +
            " FROM(SELECT * FROM invoices AS inv LEFT JOIN invoicesdet AS invDet ON inv.invoiceid = invdet.theinvoiceid" + Environment.NewLine +
            " WHERE  inv.invoicetype = 'Buy' AND invDet.status != 'G') AS Inv_AND_Det LEFT JOIN items AS itm ON Inv_AND_Det.theitemid = itm.itemid" + Environment.NewLine +
            " WHERE Inv_AND_Det.theitemid IN(SELECT itemid FROM items WHERE itemtype = 'a_VegetableMarket')) AS inv_itm  " + Environment.NewLine +
            " LEFT JOIN (SELECT cd.relatedinvoiceid AS invid,cd.relateddetid AS detid,SUM(id.col1) AS SoldWt FROM costsdet AS cd LEFT JOIN invoicesdet AS id  " + Environment.NewLine +
            " ON(id.theinvoiceid = cd.theinvoiceid AND id.detid = cd.detid) " + Environment.NewLine +
            " GROUP BY cd.relatedinvoiceid,cd.relateddetid) AS inv_wt ON(inv_wt.invid = inv_itm.invoiceid AND inv_wt.detid = inv_itm.detid)" + Environment.NewLine +
            " LEFT JOIN accounts AS acc  ON acc.accountid = inv_itm.theaccountid " +Environment.NewLine;

            if (GroupMe)
            {
                // Grouping turns each XXX into SUM. Rows are merged per item, supplier and col2,
                // and also per purchase date when DateAccumlate is true. DateAccumlate has no
                // effect when GroupMe is false.
                cmd1.CommandText =cmd1.CommandText.Replace("XXX", "Sum");
                cmd1.CommandText += " GROUP BY inv_itm.itemstring,acc.accountstring,inv_itm.col2 ";
                if (DateAccumlate) // Show invoicedate
                {
                    cmd1.CommandText += ",DATE_FORMAT(inv_itm.invoicedate,'%Y-%m-%d') " + Environment.NewLine;
                }
            }
            else
            {
                // Without grouping, removing XXX leaves plain parentheses. For example,
                // ROUND(XXX(inv_itm.quantity),1) becomes ROUND((inv_itm.quantity),1), so every
                // purchase line is its own row.
                cmd1.CommandText = cmd1.CommandText.Replace("XXX", "");
            }
            // The ORDER BY goes last, after any GROUP BY. It sorts by the formatted purchase-date
            // alias, which sorts correctly as text because the format is year-month-day.
            cmd1.CommandText += " order by `تاريخ الشراء`; " + Environment.NewLine;

            MySqlDataAdapter mydata1 = new MySqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            mydata1.Fill(ds1);
            return ds1.Tables[0];
        }
       
    }
}
