/*
 * Builds and runs MySQL queries for invoice reports and lookups, copies invoice headers from
 * orders or other invoices, and moves cost links between sale cost lines and buy invoice lines.
 * The query methods written out here, apart from removeConnections and putConnectionsUsing, run on
 * the shared static MySQLClass.cmd1. They overwrite its CommandText and, when they bind values,
 * clear its parameters first, so one call has to finish before the next one starts. The sell
 * report picks its cost model from GlobalVars.STN: either item costs from the items table or a
 * last-buy-price join, or the stored cost lines in costsdet. removeConnections and
 * putConnectionsUsing use a command passed in by the caller: the first detaches cost lines from
 * the buy lines they consumed and takes their cost off the sale's money lines, and the second
 * attaches pending cost lines and adds that cost back.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public partial class Invoices : ICloneable
    {
        /// <summary>
        /// Returns one row per sell-side invoice dated from date1 to date2, both ends included,
        /// with its value, cost, profit percentage and profit, newest first. The optional filter
        /// narrows the rows by account, project or manual id, and FilterType "Supplier" also picks
        /// which SQL variant is built. idxPrice is read only when GlobalVars.STN is set, and 1
        /// switches the cost to the last buy price.
        /// </summary>
        static public DataTable allSellInvoicesBetween(DateTime date1, DateTime date2, string FilterType, string accountID = "", long projectId = 0, string ManualStr = "", int idxPrice = 0)
        {
            // An empty filter adds nothing to the WHERE clause, so every invoice in the date range
            // is returned.
            string filter = "";

            // A filter is built only when at least one of the three optional values is given. Any
            // FilterType other than the four handled below also leaves the filter empty.
            if (!string.IsNullOrEmpty(accountID) || projectId != 0 || !string.IsNullOrEmpty(ManualStr))
            {
                if (FilterType == "Account")
                {
                    // When the account type parses as 2, rows are matched on acc.parentid, so the
                    // invoices of every child account come back. Otherwise only the account itself
                    // is matched. int.Parse throws a FormatException if the returned type is not
                    // numeric.
                    filter = (int.Parse(Accounts.RetreiveAccountType(accountID)) != 2 ? " And acc.accountid " : " And acc.parentid ") + " = @filterAccountId ";
                }
                else if (FilterType == "Supplier")
                {
                    // Builds the same account condition as the "Account" case. Choosing "Supplier"
                    // also selects the second query variant in each branch below.
                    filter = (int.Parse(Accounts.RetreiveAccountType(accountID)) != 2 ? " And acc.accountid " : " And acc.parentid ") + " = @filterAccountId ";
                }
                else if (FilterType == "Project")
                {
                    // projectId is a long, so its text is spliced in directly instead of being
                    // bound as a parameter.
                    filter = " AND invoice.theProjectId = " + projectId.ToString();
                }
                else if (FilterType == "ManualId")
                {
                    // Matches any ManualId that contains ManualStr anywhere, because the value is
                    // wrapped in '%' on both sides.
                    filter = " AND invoice.ManualId LIKE CONCAT('%', @filterManualStr, '%') ";
                }
            }

            // SQL expression that removes tax and discount from totValue, depending on the tax
            // type and discount type. For example, totValue 115 with tax type 1, tax "15%" and no
            // discount row gives 115/(1+0.15)+0 = 100. With tax type 2, discount type 0 and
            // discount "10%", totValue 90 gives 90/(1-0.10) = 100. A discount without '%' is added
            // back as a fixed amount. Cases not matched keep totValue.
            string invamnt = "IF((IFNULL(tx.taxtype,0) = 1 && IFNULL(disc.discounttype,1) = 0) || (IFNULL(tx.taxid,-1) = -1 && IFNULL(disc.discounttype,1) = 0) || (IFNULL(tx.taxtype,0) = 1 && IFNULL(disc.discountid,-1) = -1)," + Environment.NewLine + "IF(LOCATE('%',IFNULL(invoice.discountvalue,0)) = 0,(invoice.totValue /(1+ (SUBSTRING_INDEX(IFNULL(taxvalue,0),'%',1) /100))) + IFNULL(invoice.discountvalue,0),(invoice.totValue /((1+ (SUBSTRING_INDEX(IFNULL(taxvalue,0),'%',1) /100))*(1- (SUBSTRING_INDEX(IFNULL(invoice.discountvalue,0),'%',1) /100)))))" + Environment.NewLine + ",IF(IFNULL(tx.taxtype,0) = 1 && IFNULL(disc.discounttype,1) != 1," + Environment.NewLine + "(invoice.totValue /(1+ (SUBSTRING_INDEX(IFNULL(taxvalue,0),'%',1) /100)))" + Environment.NewLine + ",IF(IFNULL(tx.taxtype,1) != 1 && IFNULL(disc.discounttype,1) = 0," + Environment.NewLine + "(IF(LOCATE('%',IFNULL(invoice.discountvalue,0)) = 0,invoice.totValue + IFNULL(invoice.discountvalue,0),invoice.totValue/(1- (SUBSTRING_INDEX(IFNULL(invoice.discountvalue,0),'%',1) /100))))" + Environment.NewLine + ",invoice.totValue)))" + Environment.NewLine;


            // The path is relative to the process working directory. Only the non-STN queries use
            // invamnt, so the file has no effect when GlobalVars.STN is set.
            if (System.IO.File.Exists("ConfigFiles/DisplaySameCost.txt"))
            {
                invamnt = "invoice.totValue";
            }

            DataTable returned;

            // بمجرد وجود متغيرات سجل المخازن فإننا نستخدم طريقة الحساب عليها
            if (GlobalVars.STN)
            {
                // By default each detail line is costed at items.itemcost, with no extra join.
                string join = "";
                string cost = "it.itemcost";
                // idxPrice 1 replaces itemcost with a price taken from Buy and ReturnBuy invoice
                // lines.
                if (idxPrice == 1)
                {
                    // Per-line buy price, adjusted for the invoice discount and an included tax.
                    // With discount type 1 and discount "10%" on totvalue 90, the discount becomes
                    // 90*10/90 = 10, so price 9 becomes 9*(90+10)/90 = 10. With tax type 3 and
                    // "15%", the factor is (t - t*15/115)/t = 100/115, so price 115 becomes 100.
                    // Other tax types leave the factor at 1.
                    string tprice = "IFNULL(IFNULL(IF(inv.discountid = 0 OR IFNULL(disc.discounttype,0) != 1,idet.price,idet.price * (totvalue + IF(inv.discountvalue LIKE \'%\\%%\',inv.totvalue * " +
            "(REPLACE(inv.discountvalue,\"%\",\"\") / (100 - REPLACE(inv.discountvalue,\"%\",\"\"))),inv.discountvalue))/totvalue),0),0)" + Environment.NewLine + "* IF(tx.taxid = 0 OR IFNULL(tx.taxtype,0) != 3,1,(inv.totvalue - inv.totvalue * " +
            "(REPLACE(tx.taxvalue,\"%\",\"\") / (100 + REPLACE(tx.taxvalue,\"%\",\"\"))))/inv.totvalue)" + Environment.NewLine;
                    // Derived table that orders those buy lines by invoice date, newest first,
                    // then groups them by item so that a single prc joins to each items row.
                    // Invoices with ManualId '***' are left out here, as they are in the outer
                    // query.
                    join = "JOIN (SELECT theitemid,prc FROM (SELECT theitemid," + tprice + " AS prc" + Environment.NewLine +
                        "FROM invoicesdet AS idet JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                        "LEFT JOIN discounts AS disc ON disc.discountid = inv.discountid " + Environment.NewLine +
                        "LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid " + Environment.NewLine +
                        "WHERE inv.invoicetype IN ('Buy', 'ReturnBuy') AND inv.manualid != '***' " + Environment.NewLine +
                        "ORDER BY invoicedate DESC ) AS ss " + Environment.NewLine +
                        "GROUP BY theitemid " + Environment.NewLine +
                        ") AS tbprc ON tbprc.theitemid = it.itemid " + Environment.NewLine;
                    // Makes the cost subqueries below multiply Quantity by the joined buy price
                    // instead of itemcost.
                    cost = "tbprc.prc";
                }
                // Both STN branches build the same statement apart from whitespace, so a change to
                // one has to be repeated in the other.
                if (FilterType != "Supplier")
                {
                    // @inval holds the raw totValue and @incost the absolute sum of Quantity*cost
                    // over the invoice's lines. The percentage is (inval-incost)*100/incost: 120
                    // against 100 gives "20.0%". A zero cost makes MySQL return NULL, which IFNULL
                    // turns into "0%". The profit column runs the cost subquery again and puts '-'
                    // in front for ReturnSell rows. Only Sell and ReturnSell invoices are
                    // included.
                    MySQLClass.cmd1.CommandText = "SELECT DISTINCT invoice.InvoiceId, " + Environment.NewLine +
                        " invoice.ManualId AS '" + HelperVars.langTable["ManualId"].ToString() + "', invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"].ToString() + "', acc.AccountString AS '" + HelperVars.langTable["AccountName"].ToString() + "', project.ProjectString AS '" + HelperVars.langTable["Project"].ToString() + "', " +
                        " @inval := invoice.totValue AS '" + HelperVars.langTable["InvoiceValue"].ToString() + "', FORMAT(@incost := (SELECT IFNULL(ABS(SUM( Quantity * " + cost + " )),0) FROM items AS it " + join +
                        ",invoicesdet AS det WHERE det.theinvoiceid = invoice.InvoiceId AND it.itemid = det.theitemid),2) as 'تكلفة الربح' " + Environment.NewLine +
                        " ,CONCAT(IFNULL(FORMAT(((SELECT @inval) -  (SELECT @incost  ) ) * 100 / (SELECT @incost),1),0) , '%') AS 'نسبة الربح' " + Environment.NewLine +
                        ", CONCAT(IF(invoice.InvoiceType='ReturnSell','-',''),FORMAT(invoice.totValue - (SELECT IFNULL(ABS(SUM( Quantity * " + cost + ")),0) FROM items AS it " + join +
                        ",invoicesdet AS det WHERE det.theinvoiceid = invoice.InvoiceId AND it.itemid = det.theitemid),2)) AS 'الربح' " + Environment.NewLine +
                        ", DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " + Environment.NewLine +
                        " FROM invoices AS invoice " + Environment.NewLine +
                        " LEFT JOIN  accounts  AS acc ON invoice.theAccountId = acc.AccountId " + Environment.NewLine +
                        " LEFT JOIN  projects  AS project ON invoice.theProjectId  = project.ProjectId" + Environment.NewLine +
                        " WHERE invoice.ManualId != '***' AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='ReturnSell')" + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) >= date('" + date1.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) <= date('" + date2.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        filter + Environment.NewLine +
                        " ORDER BY invoice.InvoiceDate DESC, invoice.InvoiceId DESC;" + Environment.NewLine;
                }
                else
                {
                    // Supplier variant. The account condition comes from the filter built above.
                    MySQLClass.cmd1.CommandText = "SELECT DISTINCT invoice.InvoiceId, " + Environment.NewLine +
                        " invoice.ManualId AS '" + HelperVars.langTable["ManualId"].ToString() + "', invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"].ToString() + "', acc.AccountString AS '" + HelperVars.langTable["AccountName"].ToString() + "', project.ProjectString AS '" + HelperVars.langTable["Project"].ToString() + "', " +
                        " @inval := invoice.totValue AS '" + HelperVars.langTable["InvoiceValue"].ToString() + "', FORMAT(@incost := (SELECT IFNULL(ABS(SUM( Quantity * " + cost + " )),0) FROM items AS it " + join +
                        ",invoicesdet AS det WHERE det.theinvoiceid = invoice.InvoiceId AND it.itemid = det.theitemid),2) as 'تكلفة الربح' " + Environment.NewLine +
                        " ,CONCAT(IFNULL(FORMAT(((SELECT @inval) -  (SELECT @incost  ) ) * 100 / (SELECT @incost),1),0) , '%') AS 'نسبة الربح' " + Environment.NewLine +
                        ", CONCAT(IF(invoice.InvoiceType='ReturnSell','-',''),FORMAT(invoice.totValue - (SELECT IFNULL(ABS(SUM( Quantity * " + cost + " )),0) FROM items AS it " + join +
                        ",invoicesdet AS det WHERE det.theinvoiceid = invoice.InvoiceId AND it.itemid = det.theitemid),2)) AS 'الربح' " + Environment.NewLine +
                        ", DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " + Environment.NewLine +
                        " FROM invoices AS invoice " + Environment.NewLine +
                        " LEFT JOIN  accounts  AS acc ON invoice.theAccountId = acc.AccountId " + Environment.NewLine +
                        " LEFT JOIN  projects  AS project ON invoice.theProjectId  = project.ProjectId" + Environment.NewLine +
                        " WHERE invoice.ManualId != '***' AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='ReturnSell')" + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) >= date('" + date1.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) <= date('" + date2.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        filter + Environment.NewLine +
                        " ORDER BY invoice.InvoiceDate DESC, invoice.InvoiceId DESC;" + Environment.NewLine;
                }

            }
            else
            {

                // Without STN, cost comes from the stored costsdet lines, and the invoice types
                // listed are Sell, Machine and ReturnBuy instead of Sell and ReturnSell.
                if (FilterType != "Supplier")
                {
                    // The LEFT JOIN to costsdet gives one row per cost line, and DISTINCT folds
                    // those rows back into one per invoice. The value and profit columns use
                    // invamnt, so tax and discount are removed before profit is taken. The IFNULL
                    // wrappers show '0' where FORMAT yields NULL.
                    MySQLClass.cmd1.CommandText = "SELECT DISTINCT invoice.InvoiceId, " + Environment.NewLine +
                        " invoice.ManualId AS '" + HelperVars.langTable["ManualId"].ToString() + "', invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"].ToString() + "', acc.AccountString AS '" + HelperVars.langTable["AccountName"].ToString() + "', project.ProjectString AS '" + HelperVars.langTable["Project"].ToString() + "', " +
                        " IFNULL(FORMAT(@inval := " + invamnt + ",1),'0') AS '" + HelperVars.langTable["InvoiceValue"].ToString() + "', IFNULL(FORMAT(@incost := (SELECT IFNULL(SUM( Quantity * Cost ),0) FROM costsdet as c WHERE c.theInvoiceId = invoice.InvoiceId),2),'0') AS 'تكلفة الربح' " + Environment.NewLine +
                        " ,CONCAT(IFNULL(FORMAT(((SELECT @inval) -  (SELECT @incost  ) ) * 100 / (SELECT @incost),1),0) , '%') AS 'نسبة الربح' " + Environment.NewLine +
                        ", IFNULL(FORMAT(" + invamnt + " - (SELECT IFNULL(SUM( Quantity * Cost ),0) FROM costsdet as c WHERE c.theInvoiceId = invoice.InvoiceId),2),'0') AS 'الربح' " + Environment.NewLine +
                        ", DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " + Environment.NewLine +
                        " FROM invoices AS invoice " + Environment.NewLine +
                        " LEFT JOIN  accounts  AS acc ON invoice.theAccountId = acc.AccountId " + Environment.NewLine +
                        " LEFT JOIN  projects  AS project ON invoice.theProjectId  = project.ProjectId" + Environment.NewLine +
                        " LEFT JOIN  costsdet  AS cost ON invoice.InvoiceId = cost.theInvoiceId " + Environment.NewLine +
                        " LEFT JOIN  taxes AS tx ON tx.taxid = invoice.taxid " + Environment.NewLine +
                        " LEFT JOIN  discounts AS disc ON disc.discountid = invoice.discountid " + Environment.NewLine +
                        " WHERE invoice.ManualId != '***' AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='Machine' OR invoice.InvoiceType='ReturnBuy')" + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) >= date('" + date1.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) <= date('" + date2.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        filter + Environment.NewLine +
                        " ORDER BY invoice.InvoiceDate DESC, invoice.InvoiceId DESC;" + Environment.NewLine;
                }
                else
                {
                    // Same as the variant above, but with no IFNULL around the value and profit
                    // columns, and an extra LEFT JOIN that brings in the invoices referred to by
                    // costsdet.relatedInvoiceId.
                    MySQLClass.cmd1.CommandText = "SELECT DISTINCT invoice.InvoiceId, " + Environment.NewLine +
                        " invoice.ManualId AS '" + HelperVars.langTable["ManualId"].ToString() + "', invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"].ToString() + "', acc.AccountString AS '" + HelperVars.langTable["AccountName"].ToString() + "', project.ProjectString AS '" + HelperVars.langTable["Project"].ToString() + "', " +
                        " FORMAT(@inval := " + invamnt + ",1) AS '" + HelperVars.langTable["InvoiceValue"].ToString() + "', FORMAT(@incost := (SELECT IFNULL(SUM( Quantity * Cost ),0) FROM costsdet as c WHERE c.theInvoiceId = invoice.InvoiceId),2) as 'تكلفة الربح' " + Environment.NewLine +
                        " ,CONCAT(IFNULL(FORMAT(((SELECT @inval) -  (SELECT @incost  ) ) * 100 / (SELECT @incost),1),0) , '%') AS 'نسبة الربح' " + Environment.NewLine +
                        ", FORMAT(" + invamnt + " - (SELECT IFNULL(SUM( Quantity * Cost ),0) FROM costsdet as c WHERE c.theInvoiceId = invoice.InvoiceId),2) AS 'الربح' " + Environment.NewLine +
                        ", DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " + Environment.NewLine +
                        " FROM invoices AS invoice " + Environment.NewLine +
                        " LEFT JOIN  accounts  AS acc ON invoice.theAccountId = acc.AccountId " + Environment.NewLine +
                        " LEFT JOIN  projects  AS project ON invoice.theProjectId  = project.ProjectId" + Environment.NewLine +
                        " LEFT JOIN  costsdet  AS cost ON invoice.InvoiceId = cost.theInvoiceId " + Environment.NewLine +
                        " LEFT JOIN invoices AS inv ON inv.InvoiceId = cost.relatedInvoiceId AND invoice.InvoiceId = cost.theInvoiceId" + Environment.NewLine +
                        " LEFT JOIN  taxes AS tx ON tx.taxid = invoice.taxid " + Environment.NewLine +
                        " LEFT JOIN  discounts AS disc ON disc.discountid = invoice.discountid " + Environment.NewLine +
                        " WHERE invoice.ManualId != '***' AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='Machine' OR invoice.InvoiceType='ReturnBuy')" + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) >= date('" + date1.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        " AND date(invoice.InvoiceDate) <= date('" + date2.ToString(HelperVars.DateOnlyFormat) + "') " + Environment.NewLine +
                        filter + Environment.NewLine +
                        " ORDER BY invoice.InvoiceDate DESC, invoice.InvoiceId DESC;" + Environment.NewLine;
                }
            }
            // cmd1 is shared, so parameters left by an earlier query are removed before new ones
            // are bound.
            MySQLClass.cmd1.Parameters.Clear();
            // Both parameters are bound whatever the filter is. The SQL refers only to the one its
            // filter text uses, if any.
            MySQLClass.cmd1.Parameters.AddWithValue("@filterAccountId", accountID);
            MySQLClass.cmd1.Parameters.AddWithValue("@filterManualStr", ManualStr);
            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            returned = new DataTable();
            Adapter.Fill(returned);
            return returned;
        }
        /// <summary>
        /// Lists the Sell and Machine invoices whose date begins with the given text and that have
        /// no maintenance link, optionally limited to one account. A year-and-month prefix
        /// therefore matches every day of that month.
        /// </summary>
        static public DataTable allInvoicesByDate(string date, string AccId)
        {
            // The inner joins drop invoices that have no account or no moneydet line with DetId 1.
            // Limiting to DetId 1 keeps one money line per invoice, and the project name comes
            // from the money record, not the invoice.
            MySQLClass.cmd1.CommandText = " SELECT InvoiceId,ManualId AS 'رقم يدوي', AccountString AS 'اسم الحساب', DATE_FORMAT(InvoiceDate,'%Y-%m-%d') AS 'تاريخ الفاتورة',  totValue AS 'السعر'," +
                "ProjectString AS 'المشروع',ResourceString AS 'الماكنة',MaintenanceId " +
                " FROM invoices JOIN accounts ON invoices.theAccountId = accounts.AccountId " +
                " JOIN moneydet ON invoices.InvoiceId=moneydet.theInvoiceId " +
                " JOIN money ON moneydet.MoneyId=money.MoneyId " +
                " LEFT JOIN projects ON money.MoneyPrjId=projects.ProjectId " +
                " LEFT JOIN resources ON resources.ResourceId=invoices.ResourceId " +
                " WHERE moneydet.DetId=1 AND MaintenanceId = 0 " +
                (string.IsNullOrWhiteSpace(AccId) ? "" : " AND invoices.theaccountid = @invAccountId ") +
                " AND InvoiceDate LIKE CONCAT(@invDate, " +
                "'%') AND (InvoiceType='Machine' || InvoiceType='Sell') ";
            // @invAccountId is bound even when AccId is blank and the condition that uses it was
            // left out.
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@invAccountId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("@invDate", date);
            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable returned = new DataTable();
            Adapter.Fill(returned);
            return returned;
        }
        /// <summary>
        /// Lists the Sell and Machine invoices tied to one maintenance id, optionally limited to
        /// one account, with the same columns and joins as allInvoicesByDate.
        /// </summary>
        static public DataTable allInvoicesByMaintenanceId(string MaintenanceId, string AccId)
        {
            // The C# comparison is written into the SQL as True or False. For MaintenanceId "0"
            // the condition is False, so the query returns no rows instead of the unlinked
            // invoices.
            MySQLClass.cmd1.CommandText = " SELECT InvoiceId,ManualId AS 'رقم يدوي', AccountString AS 'اسم الحساب', DATE_FORMAT(InvoiceDate,'%Y-%m-%d') AS 'تاريخ الفاتورة',  totValue AS 'السعر'," +
                "ProjectString AS 'المشروع',ResourceString AS 'الماكنة',MaintenanceId " +
                " FROM invoices JOIN accounts ON Invoices.theAccountId=Accounts.AccountId " +
                " JOIN moneydet ON Invoices.InvoiceId=MoneyDet.theInvoiceId " +
                " JOIN money ON MoneyDet.MoneyId=Money.MoneyId " +
                " LEFT JOIN projects ON money.MoneyPrjId=projects.ProjectId " +
                " LEFT JOIN resources ON resources.ResourceId=invoices.ResourceId " +
                " WHERE moneydet.DetId=1 AND " + (!MaintenanceId.Equals("0")).ToString() + " AND MaintenanceId = @invMaintenanceId" +
                " AND (InvoiceType='Machine' || InvoiceType='Sell') " + (string.IsNullOrWhiteSpace(AccId) ? "" : " AND invoices.theaccountid = @invAccountId ");

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@invMaintenanceId", MaintenanceId);
            MySQLClass.cmd1.Parameters.AddWithValue("@invAccountId", AccId);
            MySqlDataAdapter Adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable returned = new DataTable();
            Adapter.Fill(returned);
            return returned;
        }
        /// <summary>
        /// Maps each maintenance id to a list of "date|total" strings, one for each invoice linked
        /// to a maintenancenew row. Any exception is swallowed, so a failure returns whatever was
        /// collected up to that point, which can be an empty dictionary.
        /// </summary>
        static public Dictionary<string, List<string>> AllInvoicesByMaintenanceIdDic()
        {
            Dictionary<string, List<string>> invByMaintenanceId = new Dictionary<string, List<string>>();
            MySQLClass.cmd1.CommandText = " SELECT i.maintenanceid,DATE_FORMAT(i.invoicedate, '%Y-%m-%d'),i.`totvalue` " +
                " FROM invoices AS i JOIN `maintenancenew` AS mn " +
                " ON i.`maintenanceid` = mn.`maintenanceid`; ";
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    // The first invoice seen for a maintenance id creates its list, and later ones
                    // append to it.
                    if (!invByMaintenanceId.ContainsKey(reader.GetValue<string>(0)))
                    {
                        invByMaintenanceId.Add(reader.GetValue<string>(0), new List<string>());
                    }
                    // Date and total are packed into one string with '|' between them. Callers
                    // have to split on '|' to read them back.
                    invByMaintenanceId[reader.GetValue<string>(0)].Add(reader.GetValue<string>(1) + "|" + reader.GetValue<string>(2));
                }
            }
            catch { }
            finally
            {
                // The reader is closed in finally, so cmd1's connection is freed for the next
                // query even after an error.
                if (reader != null) reader.Close();
            }
            return invByMaintenanceId;
        }
        /// <summary>
        /// Builds a new, unsaved invoice from an order by copying the order's header fields and
        /// converting each order line. InvoiceId is not set here.
        /// </summary>
        static public Invoices invoiceFromOrder(Orders order)
        {
            Invoices returned = new Invoices();
            returned.InvoiceDate = order.OrderDate;
            returned.InvoiceNote = order.OrderNote;
            returned.theAccountId = order.theAccountId;
            returned.invoiceType = order.orderType;
            returned.GetDate = order.GetDate;
            returned.ManualId = order.ManualId;
            returned.ImagesCount = order.ImagesCount;
            foreach (OrdersDet detord in order.OrderDetailList)
            {
                // Lines are converted and appended in the order's own line order.
                returned.InvoiceDetailList.Add(InvoicesDet.invoiceDetFromOrderDet(detord, false));
            }
            return returned;
        }
        /// <summary>
        /// Copies only header fields to a new invoice. CopyDet controls just whether InvoiceId is
        /// carried over, and no detail lines are copied in either case.
        /// </summary>
        static public Invoices invoiceFrominvoiceNoDet(Invoices oldinvoice, bool CopyDet = false)
        {
            Invoices returned = new Invoices();
            if (CopyDet) { returned.InvoiceId = oldinvoice.InvoiceId; }
            returned.InvoiceDate = oldinvoice.InvoiceDate;
            returned.InvoiceNote = oldinvoice.InvoiceNote;
            returned.theAccountId = oldinvoice.theAccountId;
            returned.invoiceType = oldinvoice.invoiceType;
            returned.GetDate = oldinvoice.GetDate;
            returned.ManualId = oldinvoice.ManualId;
            returned.ImagesCount = oldinvoice.ImagesCount;
            return returned;
        }
        /// <summary>
        /// Returns the smallest Buy invoice id, booked to the current user's default capital
        /// account, that contains the given item. Returns "" when no invoice matches or the query
        /// fails.
        /// </summary>
        static public string getFirsInvoiceForItem(string itemid)
        {
            string invId = "";
            // The WHERE condition on idet.theitemid drops invoices with no detail rows, so the
            // LEFT JOIN acts as an inner join.
            MySQLClass.cmd1.CommandText = "SELECT ifnull(MIN(invoiceid),'') FROM invoices AS i LEFT JOIN invoicesdet AS idet " + Environment.NewLine +
                "ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                "WHERE i.theaccountid = @capitalAccId AND idet.theitemid = @itemId " + Environment.NewLine +
                "AND i.invoicetype = 'Buy'";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@capitalAccId", UserParameter.CurrentUser.DefCapitalAcc);
            MySQLClass.cmd1.Parameters.AddWithValue("@itemId", itemid);
            try
            {
                // The as cast gives null instead of throwing when the scalar is not a string, so
                // callers can receive null as well as "".
                invId = MySQLClass.cmd1.ExecuteScalar() as string;
            }
            catch
            {
                invId = "";
            }
            return invId;
        }
        /// <summary>
        /// Finds the lowest-numbered Buy invoice on the current user's default capital account
        /// whose joined row count is below the "Import-Invoice-Det-Count" option. Returns "" when
        /// none is found.
        /// </summary>
        static public string GetFirstBuyInvoiceToAdd()
        {

            int valToCompare = 0;
            // If the option is missing or not a number, valToCompare stays 0, HAVING s < 0 matches
            // nothing, and the method returns "".
            int.TryParse(SystemOptions.GetVal("Import-Invoice-Det-Count"), out valToCompare);

            // The threshold is spliced in as text because it is an int that has already been
            // parsed. LIMIT 1 after ORDER BY invoiceid picks the oldest matching invoice.
            MySQLClass.cmd1.CommandText = " Select ifnull(invoiceid,'') " + Environment.NewLine +
                " from (SELECT i.invoiceid,COUNT(invoiceid) AS s " + Environment.NewLine +
                " FROM invoices AS i " + Environment.NewLine +
                " LEFT JOIN invoicesdet AS idet " + Environment.NewLine +
                " ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
                " WHERE i.invoicetype = 'Buy' AND theaccountid = @capitalAccId " + Environment.NewLine +
                " GROUP BY i.invoiceid " + Environment.NewLine +
                " HAVING s < " + valToCompare.ToString() + Environment.NewLine +
                " ORDER BY i.invoiceid " + Environment.NewLine +
                " LIMIT 1 ) as res";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@capitalAccId", UserParameter.CurrentUser.DefCapitalAcc);
            string invId = "";
            try
            {
                invId = MySQLClass.cmd1.ExecuteScalar() as string;
            }
            catch
            {
                invId = "";
            }
            // ExecuteScalar returns null when the subquery yields no row, and the as cast also
            // gives null for a non-string result. Both cases become "".
            if (invId != null)
            {
                return invId;
            }
            return "";
        }

        /// <summary>
        /// Runs three statements in one command, all aimed at the first relatedinvoiceid found in
        /// costsdet for invID. They set that invoice's ManualId to '$_$' and its total to 0, zero
        /// its line prices, and zero its money lines except those of type 'C'. Returns false if the
        /// command throws.
        /// </summary>
        static public bool ReturnStatus(string invID)
        {
            // If costsdet has no row for invID, each subquery yields NULL, the comparisons match
            // nothing, and the method still returns true.
            MySQLClass.cmd1.CommandText =
                "Update Invoices set manualid='$_$',totvalue = '0' where invoiceid = (select distinct relatedinvoiceid from costsdet where theinvoiceid=@returnInvId limit 1); " +
                "Update Invoicesdet set price = '0' where theinvoiceid = (select distinct relatedinvoiceid from costsdet where theinvoiceid=@returnInvId limit 1); " +
                "Update moneydet set moneypos = '0',moneyneg = '0' where theinvoiceid = (select distinct relatedinvoiceid from costsdet where theinvoiceid=@returnInvId limit 1) AND moneydettype != 'C';";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@returnInvId", invID);
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sums Quantity*Cost over the costsdet lines of one invoice. The result is 0 when there
        /// are no lines or when the query throws.
        /// </summary>
        static public double invoiceCost(long invoiceId)
        {
            double cost = 0;
            // invoiceId is a long spliced in as quoted text, and no parameters are bound.
            // Parameters left on cmd1 are not cleared here.
            MySQLClass.cmd1.CommandText = "SELECT IFNULL(SUM( Quantity * Cost ),0) FROM costsdet WHERE theInvoiceId = '" + invoiceId.ToString() + "';";
            try
            {
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.Read())
                {
                    cost = reader.GetDouble(0);
                }
                reader.Close();
            }
            catch (Exception)
            {
            }
            return cost;
        }

        /// <summary>
        /// Reports whether any invoice is booked to AccountID. It uses no instance state. Only
        /// MySqlException is caught, and it gives false.
        /// </summary>
        public bool CheckExist(string AccountID)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM invoices WHERE theAccountId = @existAccountId)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@existAccountId", AccountID);
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                // SELECT EXISTS returns exactly one row holding 1 or 0, so returnVal == 1 is the
                // actual test.
                if (reader.HasRows)
                {
                    reader.Read();
                    int returnVal = reader.GetInt32(0);
                    reader.Close();
                    if (returnVal == 1) { return true; } else { return false; }
                }
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Undoes cost links for the given cost lines until neededCount units have been released.
        /// It returns the cost amount of the last line processed, not a running total. With the
        /// default neededCount every line is processed.
        /// </summary>
        static public double removeConnections(List<CostsDet> costdets, MySqlCommand cmd1, double neededCount = double.MaxValue)
        {
            double totaldetcost = 0;
            foreach (CostsDet costdetail in costdets)
            {
                // A line linked to a buy invoice line gives its quantity back to that line's Used
                // count, so the buy line can be consumed again.
                if (costdetail.relatedInvoiceId != 0)
                {
                    InvoicesDet relatedinvdet = InvoicesDet.retreiveInvoiceDet(costdetail.relatedInvoiceId, costdetail.relatedDetId, cmd1);
                    relatedinvdet.Used -= costdetail.Quantity;
                    relatedinvdet.update(cmd1);
                }
                // Only the part still needed is charged. With neededCount 5 and lines of 3 at 10
                // and 4 at 12, the first line gives 30 and leaves 2 needed. The second gives 12*2
                // = 24, neededCount becomes -2, and the method returns 24.
                if (neededCount - costdetail.Quantity >= 0)
                {
                    totaldetcost = costdetail.Cost * costdetail.Quantity;
                }
                else
                {
                    totaldetcost = costdetail.Cost * neededCount;
                }
                // Clears the link and the cost so the line becomes pending again.
                // putConnectionsUsing looks for pending lines.
                costdetail.Cost = costdetail.relatedInvoiceId = costdetail.relatedDetId = 0;
                // Loads the money record of the sale invoice that owns this cost line, so its
                // totals can be reduced by the released cost.
                Money moneyofinvoice = Money.getMoneyFromInvoiceId(costdetail.theInvoiceId, cmd1, "money", "moneydet", 0, true);
                if (moneyofinvoice != null)
                {
                    foreach (MoneyDet money_det in moneyofinvoice.MoneyDetailList)
                    {
                        // The cost is taken off MoneyNeg on lines of type "2" and off MoneyPos on
                        // lines of type "4". Other line types are left as they are.
                        if (money_det.MoneyDetType == "2")
                        {
                            money_det.MoneyNeg -= totaldetcost;
                        }
                        else if (money_det.MoneyDetType == "4")
                        {
                            money_det.MoneyPos -= totaldetcost;
                        }
                    }

                    moneyofinvoice.Update(cmd1, "money", "moneydet");
                }
                costdetail.update(cmd1);
                // The full line quantity is counted against neededCount, and the loop stops once
                // nothing more is needed.
                neededCount -= costdetail.Quantity;
                if (neededCount <= 0)
                {
                    return totaldetcost;
                }
            }
            return totaldetcost;
        }

        /// <summary>
        /// Links pending cost lines to the given buy invoice lines, one line at a time, until each
        /// line is fully used or no pending line remains. The return value is the cost of the last
        /// link made, and 0 for an empty list. All lines are expected to belong to one invoice.
        /// </summary>
        static public double putConnectionsUsing(List<InvoicesDet> invoicedets, MySqlCommand cmd1)
        {
            int invoicedetsNum = invoicedets.Count;
            double totaldetcost = 0;
            for (int invoicedetCounter = 0; invoicedetCounter < invoicedetsNum; invoicedetCounter++)
            {
                InvoicesDet invoicedet = invoicedets[invoicedetCounter];
                // Items of type "b_al" are skipped and never linked.
                if (Items.retreiveItemType(invoicedet.theItemId, cmd1).Equals("b_al"))
                {
                    continue;
                }
                // Asks for a pending cost line for this item, sized by the quantity still unused
                // on the buy line.
                CostsDet cost_det = CostsDet.retriveInvoicePending(invoicedet.theItemId, invoicedet.Quantity - invoicedet.Used, 1, cmd1);
                // Linking repeats while the buy line has unused quantity and a pending cost line
                // exists.
                while (invoicedet.Quantity - invoicedet.Used != 0 && cost_det != null)
                {
                    // relatedDetId is the 1-based position of the line in the list. A list that is
                    // reordered or filtered would therefore point links at the wrong detail.
                    cost_det.relatedDetId = invoicedetCounter + 1;
                    // The invoice id is taken from the first line for every link, which relies on
                    // all lines sharing one invoice.
                    cost_det.relatedInvoiceId = invoicedets[0].theInvoiceId;
                    cost_det.Cost = invoicedet.Price;
                    invoicedet.Used += cost_det.Quantity;
                    // The cost line is priced at the buy line's price. The same amount is added to
                    // the sale's money lines below, the reverse of removeConnections.
                    totaldetcost = cost_det.Cost * cost_det.Quantity;
                    Money moneyofinvoice = Money.getMoneyFromInvoiceId(cost_det.theInvoiceId, cmd1, "money", "moneydet", 0, true);
                    if (moneyofinvoice != null)
                    {
                        foreach (MoneyDet money_det in moneyofinvoice.MoneyDetailList)
                        {
                            if (money_det.MoneyDetType == "2")
                            {
                                money_det.MoneyNeg += totaldetcost;
                            }
                            else if (money_det.MoneyDetType == "4")
                            {
                                money_det.MoneyPos += totaldetcost;
                            }
                        }
                        moneyofinvoice.Update(null, "money", "moneydet");
                    }
                    cost_det.update(cmd1);
                    invoicedet.update(cmd1);
                    // Reads Used again after the update, so the next request covers only what is
                    // still unused.
                    cost_det = CostsDet.retriveInvoicePending(invoicedet.theItemId, invoicedet.Quantity - invoicedet.Used, 1, cmd1);
                }
            }
            return totaldetcost;
        }
    }
}
