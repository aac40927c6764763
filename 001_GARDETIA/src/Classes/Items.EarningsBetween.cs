/*
 * Builds a sales profit report for a date range, reads it into a DataTable and returns its totals.
 * First it turns the chosen filter, item selection, color, size, price source and invoice-type
 * options into SQL fragments. It then joins them into one of four queries, picked by the
 * GlobalVars.STN/Vars.JALMETRO2024 flags and by whether the filter is "Supplier". The values are
 * bound as parameters on the shared MySQLClass.cmd1 and the command is run through an adapter. A
 * final pass converts and rounds each row and sums the totals, optionally binding the table to a
 * grid. UnquoteSqlListValue splits a quoted item-parent list into separate parameter values.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using MySqlDataAdapter = MySql.Data.MySqlClient.MySqlDataAdapter;

namespace GARDETIA.Classes
{
    public partial class Items : ICloneable
    {
        /// <summary>
        /// Builds and runs the profit report query, fills the table (a new one when none is
        /// passed), optionally binds it to the grid, and returns quantity, sales, cost and net
        /// profit as strings with one decimal. Two query families exist: when GlobalVars.STN or
        /// Vars.JALMETRO2024 is set, rows come from invoicesdet with a unit cost chosen by
        /// idxPrice; otherwise rows come from costsdet, which already carries Price and Cost per
        /// line.
        /// </summary>
        public static string[] allItemsEarningsBetween(DataGridView dgv, DateTime date1, DateTime date2, string FilterType, string ItemId = "", string accountID = "", long projectId = 0, string PlaceId = "", string StoreId = "", string ManualStr = "", string idxPrice = "", int DispSellRSell = 0, long invid = 0, bool GroupInvId = false, string Color = "", string Size = "", DataTable datatable = null, string UserId = "")
        {
            // Holds the extra WHERE conditions for the selected filter. The color/size and
            // invoice-type conditions are appended to it later, so it can be non-empty even when
            // no filter branch below runs.
            string AFilter = "";
            // A filter branch runs only when at least one of these values is set. A FilterType
            // with all of them empty adds nothing. The Project branch is gated by projectId != 0,
            // not by a string.
            if (!string.IsNullOrEmpty(accountID) || projectId != 0 || !string.IsNullOrWhiteSpace(UserId) || !string.IsNullOrWhiteSpace(PlaceId) || !string.IsNullOrWhiteSpace(StoreId) || !string.IsNullOrWhiteSpace(ManualStr))
                if (FilterType == "User")
                {
                    // The subquery yields TRUE when any money line tied to the invoice belongs to
                    // the user. When none matches it yields no row, which counts as NULL, so the
                    // invoice is dropped. An empty UserId leaves the filter empty.
                    AFilter = (UserId.Equals("") ? "" : " AND (SELECT TRUE  FROM moneydet AS mdet JOIN money AS m ON m.moneyid = mdet.moneyid  WHERE  mdet.theInvoiceId = invoice.InvoiceId  AND m.`MoneyUserId` = @UserId AND (moneytype LIKE 'Invoice%' OR moneytype LIKE 'Invoice%') LIMIT 1) ");
                }
                else if (FilterType == "Account")
                {
                    // int.Parse throws if the account type is not numeric. For type 2 the match is
                    // a prefix on parentid, so every account whose parentid starts with the given
                    // id is included. Any other type matches that single account exactly.
                    AFilter = (int.Parse(Accounts.RetreiveAccountType(accountID)) != 2 ? " And acc.accountid = @accountID " : " And acc.parentid LIKE CONCAT(@accountID, '%') ");
                }
                else if (FilterType == "Supplier")
                {
                    // SupAcc is an alias that exists only in the two supplier queries below, so
                    // this fragment works only with them.
                    string _accountTYpe = Accounts.RetreiveAccountType(accountID);
                    if (GlobalVars.STN || GARDETIA.Global.Vars.JALMETRO2024)
                    {
                        AFilter = (int.Parse(_accountTYpe) != 2 ? " And SupAcc.accountid = @accountID " : " And SupAcc.parentid LIKE CONCAT(@accountID, '%') ");
                    }
                    else
                    {
                        AFilter = (int.Parse(_accountTYpe) != 2 ? " And SupAcc.accountid = @accountID  " : " And SupAcc.parentid LIKE CONCAT(@accountID, '%') ");
                    }
                }
                else if (FilterType == "Project")
                {
                    // projectId is a long, so it is written into the text as digits rather than
                    // bound as a parameter.
                    AFilter = " AND invoice.theProjectId = " + projectId.ToString();
                }
                else if (FilterType == "Place")
                {
                    AFilter = " AND acc.address = @PlaceId";
                }
                else if (FilterType == "Store")
                {
                    if (GlobalVars.STN || GARDETIA.Global.Vars.JALMETRO2024)
                    {
                        // In this query family det is the sale detail row itself, so the store
                        // condition keeps or drops individual lines.
                        AFilter = " AND det.storeid = @StoreId ";
                    }
                    else
                    {
                        // The costsdet queries have no det alias. This condition keeps a whole
                        // invoice, with all its cost lines, when any one of its detail lines is in
                        // the store.
                        AFilter = " AND (SELECT TRUE FROM invoicesdet AS idet WHERE idet.theinvoiceid = invoice.InvoiceId AND idet.storeid = @StoreId LIMIT 1) ";
                    }
                }
                else if (FilterType == "ManualId")
                {
                    // Substring match: a ManualStr of "12" matches manual ids such as "A120" and
                    // "12".
                    AFilter = " AND invoice.ManualId LIKE CONCAT('%', @ManualStr, '%') ";
                }
            // The option is a '|'-separated list. If slot 2 or slot 3 is "Y", dates are shown with
            // 12-hour time (%h:%i %p). With fewer than four slots, the index throws and the catch
            // keeps the date-only format. A value such as "N|N|Y" short-circuits before slot 3 is
            // read.
            var dateFilterValue = SystemOptions.GetVal("Date-Filter-Values").Split('|');
            var DateFormat = "";
            try
            {
                if (dateFilterValue[2] == "Y" || dateFilterValue[3] == "Y")
                    DateFormat = " %h:%i %p";
            }
            catch (Exception d)
            {
            }
            string iFilter = "";
            // Kept outside the branch so the same values can be bound as @ItemParent0..n once the
            // command text exists.
            string[] itemParents = null;
            if (!string.IsNullOrEmpty(ItemId))
            {
                // An apostrophe marks ItemId as a quoted comma list. For example, "'01', 'O''x'"
                // becomes ["01", "O'x"] and gives " AND item.ItemParent IN (@ItemParent0,
                // @ItemParent1) ", which is an exact match on each parent.
                if (ItemId.Contains("'"))
                {
                    itemParents = ItemId.Split(',').Select(UnquoteSqlListValue).ToArray();
                    iFilter = " AND item.ItemParent IN (" + string.Join(", ", itemParents.Select((p, i) => "@ItemParent" + i)) + ") ";
                }
                else
                {
                    // A "c_cont" item is a container, so every item whose ItemParent starts with
                    // its id is included. "0" means all items and adds no condition. Any other id
                    // selects that one item.
                    if (retreiveItemType(ItemId) == "c_cont")
                    {
                        //Parent
                        iFilter = " AND item.ItemParent LIKE CONCAT(@ItemId, '%')";
                    }
                    else if (ItemId != "0")
                    {
                        // ItemId
                        iFilter = " AND item.ItemId = @ItemId";
                    }
                }
            }
            // Keeps an invoice when any of its detail lines matches the given color and/or size.
            // The whole invoice stays in, not only the matching lines.
            if (!string.IsNullOrWhiteSpace(Color) || !string.IsNullOrWhiteSpace(Size))
            {

                // For color, the text after the first '█' in idet.Color is compared. When there is
                // no '█', LOCATE returns 0, so SUBSTR starts at position 1 and the whole trimmed
                // value is compared.
                string sizeFilter = $" AND (SELECT TRUE FROM invoicesdet AS idet WHERE idet.theinvoiceid = invoice.InvoiceId \r\n                         {(Color != "" ? " AND TRIM(SUBSTR(idet.Color, LOCATE('█', idet.Color) + 1)) = @Color " : "")}\r\n                         {(Size != "" ? " AND idet.size = @Size " : "")}\r\n                        LIMIT 1) ";
                AFilter += sizeFilter;
            }
            // Newlines only lay out the generated SQL; they do not change its meaning.
            var NL = System.Environment.NewLine;

            // In this family each row is a sale detail line from invoicesdet, and the unit cost
            // comes from the expression in price.
            if (GlobalVars.STN || GARDETIA.Global.Vars.JALMETRO2024)
            {
                // group holds an extra JOIN clause that supplies the cost column. It stays empty
                // when the item's own itemcost is used.
                var group = "";
                var price = "item.itemcost";
                // A missing or non-numeric idxPrice parses to 0, which falls into the item-cost
                // case.
                _ = int.TryParse(idxPrice, out var Price);
                if (Price == -2 || Price == 0) // Cost
                {
                    price = "item.itemcost";
                }
                else if (Price == -1) // Last Price
                {
                    // This is the purchase line price, adjusted for the invoice's discount and
                    // tax. For a discount of type 1 with value "10%" and totvalue 900, 900*10/90 =
                    // 100 is added back, so the price is scaled by 1000/900 (9 becomes 10). For a
                    // tax of type 3 with value "15%", the factor is 100/115. Other discount or tax
                    // types leave the price unchanged.
                    var lastPrice = "IFNULL(IFNULL(IF(inv.discountid = 0 OR IFNULL(disc.discounttype,0) != 1,idet.price,idet.price * (totvalue + IF(inv.discountvalue LIKE '%\\%%',inv.totvalue * (REPLACE(inv.discountvalue,\"%\",\"\") / (100 - REPLACE(inv.discountvalue,\"%\",\"\"))),inv.discountvalue))/totvalue),0),0)" + NL + "* IF(tx.taxid = 0 OR IFNULL(tx.taxtype,0) != 3,1,(inv.totvalue - inv.totvalue * (REPLACE(tx.taxvalue,\"%\",\"\") / (100 + REPLACE(tx.taxvalue,\"%\",\"\"))))/inv.totvalue)" + NL;
                    // The inner query lists Buy/ReturnBuy lines newest first, and the outer query
                    // groups them to one prc per item. Because the join is an inner join, sale
                    // lines for items with no purchase lines drop out of the report.
                    group = $"JOIN (SELECT theitemid,prc FROM (SELECT theitemid,{lastPrice} AS prc" + NL + $"FROM invoicesdet AS idet JOIN invoices AS inv ON inv.invoiceid = idet.theinvoiceid " + NL +
                            $"LEFT JOIN discounts AS disc ON disc.discountid = inv.discountid " + NL +
                            $"LEFT JOIN taxes AS tx ON tx.taxid = inv.taxid " + NL + $"WHERE inv.invoicetype IN ('Buy', 'ReturnBuy') AND inv.manualid != '***' " + NL +
                            $"ORDER BY invoicedate DESC ) AS ss " + NL + $"GROUP BY theitemid " + NL + ") AS tbprc ON tbprc.theitemid = item.itemid " + NL;
                    price = "tbprc.prc";
                }
                else if (Price > 0)
                {
                    // Price > 0 is a price-list id, and the unit cost is that list's buyprice. The
                    // inner join drops items with no entry in the list. With the unit-equivalent
                    // option set, only the unit whose equivalent quantity is 1 is used, which
                    // avoids one sale line matching several units.
                    price = "itp.`buyprice`";
                    var unitFilter = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y");


                    group = $" \r\n                            JOIN itemsprices AS itp ON itp.`itemid` = item.itemid AND itp.`pricelistid` = '{Price}'\r\n                            " + (unitFilter ? $" \r\n                            JOIN `itemunitequivalent` AS itu ON itu.theitemid = itp.itemid AND itu.itemunit = itp.itemunit AND itu.`quantity` = 1\r\n                            " : "");
                }

                // 0 shows sales and returns, 1 only sales, 2 only returns. Any other value adds no
                // invoice-type condition.
                if (DispSellRSell == 0) AFilter += " AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='ReturnSell') " + NL;
                else if (DispSellRSell == 1) AFilter += " AND (invoice.InvoiceType='Sell') " + NL;
                else if (DispSellRSell == 2) AFilter += " AND (invoice.InvoiceType='ReturnSell') " + NL;

                // With GroupInvId, quantity, totals and saferebh are wrapped in SUM and grouped
                // per invoice. Item name, unit price, unit cost and the profit percentage are not
                // summed, so they come from one row of each group.
                if (FilterType != "Supplier")
                {
                    MySqlCommand cmd1 = MySQLClass.cmd1;
                    // Quantities go through ABS, and the sign is applied only in saferebh: a
                    // ReturnSell line with price 12, cost 10 and quantity 3 gives -6. The profit
                    // percentage is (price - cost)*100/cost. MySQL returns NULL on division by
                    // zero, so a zero cost leaves that cell empty. BETWEEN includes both bounds.
                    cmd1.CommandText = "SELECT invoice.InvoiceId AS 'رقم الفاتورة', " +
                                       NL +
                                      " invoice.InvoiceType AS '" +
                                       HelperVars.langTable["InvoiceType"].ToString() +
                                       "',  acc.AccountString AS '" +
                                       HelperVars.langTable["AccountName"].ToString() +
                                       "',  project.ProjectString AS '" +
                                       HelperVars.langTable["Project"].ToString() +
                                       "',  item.ItemString AS 'اسم الصنف', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(ABS(det.Quantity)) AS 'الكمية', " +
                                       NL +
                                       " det.Price AS 'سعر الوحدة ', " +
                                       NL +
                                      $" {price} AS 'تكلفة الوحدة ', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(det.Price * ABS(det.Quantity)) AS 'السعر الكلي', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}({price} * ABS(det.Quantity)) AS 'التكلفة الكلية', " +
                                       NL +
                                       $" {(GroupInvId ? " SUM" : "")}(IF(invoice.InvoiceType = 'ReturnSell' , -1,1) * (det.Price - {price}) * ABS(det.Quantity)) AS saferebh, " +
                                       NL +
                                       " CONCAT(FORMAT((det.Price -  " + price + " ) * 100/ " + price + ",1), '%') AS 'نسبة الربح', " +
                                       NL + " DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d" + DateFormat + "') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " + NL +
                                       " FROM invoices AS invoice JOIN invoicesdet AS det ON det.theinvoiceid = invoice.invoiceid " +
                                       NL +

                                       " JOIN accounts AS acc ON invoice.theAccountId = acc.AccountId  " +
                                       NL +
                                       " JOIN projects AS project ON invoice.theProjectId  = project.ProjectId " + NL +
                                       " JOIN items AS item ON det.theItemId = item.ItemId " + NL +
                                       group + NL +
                                       $" WHERE invoice.ManualId != '***' AND item.itemtype != 'a_Gathering' " + NL +
                                       $" AND invoice.InvoiceDate BETWEEN '{date1.ToString(HelperVars.DateTimeFormat)}' " + NL + " AND '" +
                                       date2.ToString(HelperVars.DateTimeFormat) +
                                       "' " + NL + AFilter +

                                       NL +
                                      $"{(invid != 0 ? $" AND invoice.invoiceid = '{invid}' " : " ")}" +
                                      NL +
                                      $"{iFilter}" +
                                      NL +
                                      $" {(GroupInvId ? " GROUP BY invoice.invoiceid " : "")}" +
                                       "  ORDER BY invoice.invoicedate DESC;" +
                                       NL;
                }
                else
                {
                    MySqlCommand cmd1 = MySQLClass.cmd1;
                    // The LEFT JOINs pair each sale line with every positive-quantity detail line
                    // of the same item. They keep the supplier only when that line's invoice is a
                    // Buy. The SupAcc condition in AFilter therefore keeps sale lines whose item
                    // was bought from that supplier at least once. DISTINCT collapses the
                    // duplicate rows produced by several matching purchases.
                    cmd1.CommandText = "SELECT DISTINCT invoice.InvoiceId AS 'رقم الفاتورة', " +
                                       NL +
                                      " invoice.InvoiceType AS '" +
                                       HelperVars.langTable["InvoiceType"].ToString() +
                                       "',  acc.AccountString AS '" +
                                       HelperVars.langTable["AccountName"].ToString() +
                                       "',  project.ProjectString AS '" +
                                       HelperVars.langTable["Project"].ToString() +
                                       "',  item.ItemString AS 'اسم الصنف', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(ABS(det.Quantity)) AS 'الكمية', " +
                                       NL +
                                       " det.Price AS 'سعر الوحدة ', " +
                                       NL +
                                      $" {price} AS 'تكلفة الوحدة ', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(det.Price * ABS(det.Quantity)) AS 'السعر الكلي', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}({price} * ABS(det.Quantity)) AS 'التكلفة الكلية', " +
                                       NL +
                                       $" {(GroupInvId ? " SUM" : "")}(IF(invoice.InvoiceType = 'ReturnSell' , -1,1) * (det.Price - {price}) * ABS(det.Quantity)) AS saferebh, " +
                                       NL +
                                       " CONCAT(FORMAT((det.Price -  " + price + " ) * 100/ " + price + ",1), '%') AS 'نسبة الربح', " +
                                       NL + " DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d" + DateFormat + "') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " + NL +
                                       " FROM invoices AS invoice JOIN invoicesdet AS det ON det.theinvoiceid = invoice.invoiceid " +
                                       NL +
                                       " JOIN accounts AS acc ON invoice.theAccountId = acc.AccountId  " +
                                       NL +
                                       " JOIN projects AS project ON invoice.theProjectId  = project.ProjectId " + NL +
                                       " JOIN items AS item ON det.theItemId = item.ItemId " + NL +
                                       " LEFT JOIN invoicesdet AS invdet ON invdet.theItemId = det.theItemId AND invdet.quantity > 0 " + NL +
                                       " LEFT JOIN invoices AS inv ON inv.InvoiceId = invdet.theInvoiceId AND inv.InvoiceType = 'Buy' " + NL +
                                       " LEFT JOIN accounts AS SupAcc ON SupAcc.accountid = inv.theaccountid " + NL +
                                       group + NL +
                                       $" WHERE invoice.ManualId != '***' AND item.itemtype != 'a_Gathering' " + NL +
                                       $" AND invoice.InvoiceDate BETWEEN '{date1.ToString(HelperVars.DateTimeFormat)}' " + NL + " AND '" +
                                       date2.ToString(HelperVars.DateTimeFormat) +
                                       "' " + NL + AFilter +

                                       NL +
                                      $"{(invid != 0 ? $" AND invoice.invoiceid = '{invid}' " : " ")}" +
                                      NL +
                                      $"{iFilter}" +
                                      NL +
                                      $" {(GroupInvId ? " GROUP BY invoice.invoiceid " : "")}" +
                                       "  ORDER BY invoice.invoicedate DESC;" +
                                       NL;
                }
            }
            else
            {
                // In this family the rows come from costsdet, which carries each line's Price and
                // Cost. DispSellRSell is not applied; the invoice types are fixed to Sell, Machine
                // and ReturnBuy. Because items is inner-joined, invoices without cost lines drop
                // out.
                if (FilterType != "Supplier")
                {
                    MySqlCommand cmd1 = MySQLClass.cmd1;
                    // The empty supplier column keeps this result's columns the same as in the
                    // supplier variant. When invid is set, rows follow cost.detid so a single
                    // invoice lists its lines in order.
                    cmd1.CommandText = "SELECT invoice.InvoiceId AS 'رقم الفاتورة', " +
                                       NL + " invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"].ToString() + "', " +
                                       NL +
                                       " acc.AccountString AS '" + HelperVars.langTable["AccountName"].ToString() + "', " +
                                       NL +
                                       " '' AS 'اسم المورد', " +
                                       NL +
                                       " project.ProjectString AS '" + HelperVars.langTable["Project"].ToString() + "', " +
                                       NL +
                                       " item.ItemString AS 'اسم الصنف', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(cost.Quantity) AS 'الكمية', " +
                                       NL +
                                       " cost.Price AS 'سعر الوحدة ', " +
                                       NL +
                                       " cost.Cost AS 'تكلفة الوحدة ', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(cost.Price * cost.Quantity) AS 'السعر الكلي', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(cost.Cost * cost.Quantity) AS 'التكلفة الكلية', " +
                                       NL +
                                      $" {(GroupInvId ? " SUM" : "")}(IF(invoice.InvoiceType = 'ReturnSell' , -1,1) * (cost.Price - cost.Cost) * cost.Quantity) AS saferebh, " +
                                       NL +
                                       " CONCAT(FORMAT((cost.Price -  cost.Cost ) * 100 / cost.Cost,1) , '%') AS 'نسبة الربح', " +
                                       NL + " DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d" + DateFormat + "') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " +
                                       NL + " FROM invoices AS invoice " +
                                       NL +
                                       " LEFT JOIN  accounts  AS acc ON invoice.theAccountId = acc.AccountId  " +
                                       NL +
                                       " LEFT JOIN  projects  AS project ON invoice.theProjectId  = project.ProjectId " +
                                       NL +
                                       " LEFT JOIN  costsdet  AS cost ON invoice.InvoiceId = cost.theInvoiceId " +
                                       NL +
                                       " INNER JOIN  items AS item ON cost.theItemId = item.ItemId " +
                                       NL + " WHERE invoice.ManualId != '***' " + NL +
                                      $" AND invoice.InvoiceDate BETWEEN '{date1.ToString(HelperVars.DateTimeFormat)}' " + NL + " AND '" +
                                       date2.ToString(HelperVars.DateTimeFormat) + "' " + NL + AFilter +

                                       NL +
                                      $"{(invid != 0 ? $" AND invoice.invoiceid = '{invid}' " : " ")}" +
                                      NL +
                                       " AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='Machine' OR invoice.InvoiceType='ReturnBuy') " + NL + iFilter + " " + (GroupInvId ? " GROUP BY invoice.invoiceid " : "") +

                                       $" ORDER BY {(invid != 0 ? " cost.detid ASC " : " invoice.invoicedate DESC ")}" +
                                       " ;" + NL;
                }
                else
                {
                    MySqlCommand cmd1 = MySQLClass.cmd1;
                    // cost.relatedInvoiceId links each cost line to the invoice it was costed
                    // from. The inner join on SupAcc keeps only lines whose related invoice has an
                    // account. GroupInvId and invid do not affect this query, and its rows run
                    // oldest first.
                    cmd1.CommandText = "SELECT invoice.InvoiceId AS 'رقم الفاتورة', " +
                                       NL +
                                       " invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"].ToString() + "', " +
                                       NL +
                                       " acc.AccountString AS '" + HelperVars.langTable["AccountName"].ToString() + "', " +
                                       NL +
                                       " SupAcc.accountstring AS 'اسم المورد', " +
                                       NL +
                                       " project.ProjectString AS '" + HelperVars.langTable["Project"].ToString() + "', " +
                                       NL +
                                       " item.ItemString AS 'اسم الصنف', " +
                                       NL +
                                       " cost.Quantity AS 'الكمية', " +
                                       NL +
                                       " cost.Price AS 'سعر الوحدة ', " +
                                       NL +
                                       " cost.Cost AS 'تكلفة الوحدة ', " +
                                       NL +
                                       " cost.Price * cost.Quantity AS 'السعر الكلي', " +
                                       NL +
                                       " cost.Cost * cost.Quantity AS 'التكلفة الكلية', " +
                                       NL +
                                       " IF(invoice.InvoiceType = 'ReturnSell' , -1,1) * (cost.Price - cost.Cost) * cost.Quantity AS saferebh, " +
                                       NL +
                                       " CONCAT(FORMAT((cost.Price -  cost.Cost ) * 100 / cost.Cost,1) , '%') AS 'نسبة الربح', " +
                                       NL + " DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d" + DateFormat + "') AS '" + HelperVars.langTable["InvoiceDate"].ToString() + "' " +
                                       NL + " FROM invoices AS invoice " +
                                       NL +
                                       " LEFT JOIN  accounts  AS acc ON invoice.theAccountId = acc.AccountId  " +
                                       NL +
                                       " LEFT JOIN  projects  AS project ON invoice.theProjectId  = project.ProjectId " +
                                       NL +
                                       " LEFT JOIN  costsdet  AS cost ON invoice.InvoiceId = cost.theInvoiceId " +
                                       NL +
                                       " INNER JOIN  items AS item ON cost.theItemId = item.ItemId " +
                                       NL + " LEFT JOIN invoices AS inv ON inv.InvoiceId = cost.relatedInvoiceId AND invoice.InvoiceId = cost.theInvoiceId " +
                                       NL + " JOIN accounts AS SupAcc ON SupAcc.accountid = inv.theaccountid " +
                                       NL + " WHERE invoice.ManualId != '***' " + NL +
                                      $" AND invoice.InvoiceDate BETWEEN '{date1.ToString(HelperVars.DateTimeFormat)}' " + NL + " AND '" +
                                       date2.ToString(HelperVars.DateTimeFormat) + "' " + NL + AFilter +

                                       NL +
                                       " AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='Machine' OR invoice.InvoiceType='ReturnBuy') " +
                                       NL +
                                       iFilter +
                                       " ORDER BY invoice.invoicedate;" + NL;
                }
            }

            // Parameters are bound on the same shared command whose CommandText was just set. The
            // clear removes values left by earlier uses of cmd1. Every name is added even when the
            // chosen query does not reference it.
            MySqlCommand paramCmd = MySQLClass.cmd1;
            paramCmd.Parameters.Clear();
            paramCmd.Parameters.AddWithValue("@UserId", UserId ?? "");
            paramCmd.Parameters.AddWithValue("@accountID", accountID ?? "");
            paramCmd.Parameters.AddWithValue("@PlaceId", PlaceId ?? "");
            paramCmd.Parameters.AddWithValue("@StoreId", StoreId ?? "");
            paramCmd.Parameters.AddWithValue("@ManualStr", ManualStr ?? "");
            paramCmd.Parameters.AddWithValue("@ItemId", ItemId ?? "");
            paramCmd.Parameters.AddWithValue("@Color", Color ?? "");
            paramCmd.Parameters.AddWithValue("@Size", Size ?? "");
            // These names match the @ItemParent placeholders built with the same indices when
            // iFilter was written.
            if (itemParents != null)
            {
                for (int p = 0; p < itemParents.Length; p++)
                {
                    paramCmd.Parameters.AddWithValue("@ItemParent" + p, itemParents[p]);
                }
            }

            // The adapter runs MySQLClass.cmd1, so the text and parameters above must already be
            // in place. A caller-supplied table receives the rows appended to what it holds.
            MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            if (datatable == null)
            {
                datatable = new DataTable();
            }
            mySqlDataAdapter.Fill(datatable);
            // Clearing after Fill leaves the shared command without this report's parameters for
            // the next user.
            paramCmd.Parameters.Clear();
            // Every query aliases the net profit column as saferebh, so the rename always finds
            // it. The loop and grid below use the new name.
            datatable.Columns["saferebh"].ColumnName = "صافي الربح";
            double netProfit = 0;
            double totalCost = 0;
            double totalPayment = 0;
            double Quantity = 0;
            var isreturn = false;
            // Iterating from the end lets RemoveAt delete zero-quantity rows without skipping the
            // next row. Column 1 is the invoice type in all four queries. It is read for isreturn
            // before being replaced with its translated text.
            for (int i = datatable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow drNow = datatable.Rows[i];
                isreturn = drNow[1].ToString().Equals("ReturnSell");
                drNow[1] = HelperVars.langTable[drNow[1].ToString()].ToString();
                if (double.Parse(drNow["الكمية"].ToString()) == 0)
                {
                    datatable.Rows.RemoveAt(i);
                    continue;
                }
                // Cells are rounded to two decimals before most sums, so the totals add the
                // rounded values.
                drNow["الكمية"] = Math.Round(double.Parse(drNow["الكمية"].ToString()), 2); ;
                drNow["سعر الوحدة "] = Math.Round(double.Parse(drNow["سعر الوحدة "].ToString()), 2);
                drNow["تكلفة الوحدة "] = Math.Round(double.Parse(drNow["تكلفة الوحدة "].ToString()), 2);
                drNow["التكلفة الكلية"] = Math.Round(double.Parse(drNow["التكلفة الكلية"].ToString()), 2);
                drNow["صافي الربح"] = Math.Round(double.Parse(drNow["صافي الربح"].ToString()), 2);

                // Only ReturnSell lowers the quantity and sales totals. ReturnBuy and Machine rows
                // in the costsdet family add like sales.
                if (isreturn)
                {
                    Quantity = Quantity - double.Parse(drNow["الكمية"].ToString());
                }
                else
                {
                    Quantity = Quantity + double.Parse(drNow["الكمية"].ToString());
                }
                if (!(drNow["صافي الربح"] is DBNull))
                {
                    netProfit += double.Parse(drNow["صافي الربح"].ToString());
                }
                // Cost is always added, with no sign for returns, unlike quantity and sales.
                totalCost += double.Parse(drNow["التكلفة الكلية"].ToString());

                // The sales total uses the unrounded line total, which is rounded for display only
                // afterwards. A line of 10.456 adds 10.456 and shows 10.46.
                if (isreturn)
                {
                    totalPayment = totalPayment - double.Parse(drNow["السعر الكلي"].ToString());
                }
                else
                {
                    totalPayment = totalPayment + double.Parse(drNow["السعر الكلي"].ToString());
                }
                drNow["السعر الكلي"] = Math.Round(double.Parse(drNow["السعر الكلي"].ToString()), 2);
            }
            // Column lookups use the same aliases and translated names as the SELECT. A mismatch
            // would make the indexer return null. The per-line totals and the invoice id are
            // hidden, while the account, project and item columns are shown.
            if (dgv != null)
            {
                dgv.DataSource = datatable;
                dgv.Columns["السعر الكلي"].Visible = dgv.Columns["التكلفة الكلية"].Visible = dgv.Columns["رقم الفاتورة"].Visible = false;
                dgv.Columns[HelperVars.langTable["AccountName"].ToString()].Visible = dgv.Columns[HelperVars.langTable["Project"].ToString()].Visible = dgv.Columns["اسم الصنف"].Visible = true;
            }
            // Returns quantity, sales, cost and net profit, each formatted with one decimal in the
            // current culture. For example, 12.35 becomes "12.4" under an invariant-style culture.
            return new string[] { Quantity.ToString("0.0"), totalPayment.ToString("0.0"), totalCost.ToString("0.0"), netProfit.ToString("0.0") };
        }

        /// <summary>
        /// Trims the value, then strips one pair of surrounding single quotes and turns each
        /// doubled quote back into one. " 'O''x' " becomes "O'x". Unquoted text such as "abc", or a
        /// lone "'", is returned only trimmed.
        /// </summary>
        private static string UnquoteSqlListValue(string value)
        {
            var s = value.Trim();
            if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
            {
                s = s.Substring(1, s.Length - 2).Replace("''", "'");
            }
            return s;
        }
    }
}
