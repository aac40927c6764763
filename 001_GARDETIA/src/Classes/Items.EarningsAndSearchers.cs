/*
 * Runs MySQL reports and item searches and returns the rows as DataTables, or as a list of Items
 * for the async search. The earnings methods join invoices, accounts, items and cost details, and
 * limit the rows by account, date range, invoice type or item. The three searchers share one way
 * of building the WHERE clause. Each search word becomes a REGEXP parameter, the words are ANDed
 * within each column group (id, name, Prop6, barcode, serial), and the groups are ORed together.
 * Every method except itemsSearcher, when given its own command, works on a shared static command
 * (MySQLClass.cmd1, or cmd3 for the async search). Each clears that command's parameters and
 * replaces its CommandText before running it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes;

public partial class Items : ICloneable
{
    public static DataTable SalesEarnings(DateTime date1, DateTime date2, string FilterType, string ItemId = "",
        string AccId = "", string ManualStr = "", string itemtype = "")
    {
        // ExtraCondition1 is placed inside the sup subquery, not in the outer query. So it may
        // refer to that subquery's aliases cd, md, ac and invoice. An empty value adds no filter.
        string ExtraCondition1 = "";

        // specificAccountExtraCondition
        if (!string.IsNullOrEmpty(AccId) || !string.IsNullOrWhiteSpace(ManualStr))
        {
            // A condition is added only when AccId or ManualStr is non-blank, and a FilterType not
            // listed here adds nothing. For example, "Place" with AccId holding an address keeps
            // invoices whose account has that address. If only ManualStr is given and FilterType
            // is not "ManualId", @AccId is still compared, bound to an empty string.
            if (FilterType == "Account")
                ExtraCondition1 = " And invoice.theAccountId = @AccId";
            else if (FilterType == "Supplier")
                ExtraCondition1 = " AND ac.accountid = @AccId";
            else if (FilterType == "Project")
                ExtraCondition1 = " AND invoice.theProjectId = @AccId";
            else if (FilterType == "Place")
                ExtraCondition1 = " AND invoice.theAccountId IN (SELECT AccountId FROM accounts WHERE address = @AccId)";
            else if (FilterType == "Store")
            {
                // GlobalVars.STN switches how the Store filter works. When set, an invoice
                // qualifies if any of its detail lines has the store. Otherwise the cost line's
                // related detail row, inside its related invoice, must itself have that store.
                if (GlobalVars.STN)
                    ExtraCondition1 = " AND invoice.invoiceid IN (SELECT det.theinvoiceid FROM invoicesdet AS det WHERE det.storeid = @AccId) ";
                else
                    ExtraCondition1 =
                        " AND (cd.relateddetid IN (SELECT detid FROM invoicesdet AS idet WHERE idet.theinvoiceid = cd.relatedinvoiceid AND idet.storeid = @AccId)) ";
            }
            else if (FilterType == "ManualId")
                ExtraCondition1 = " AND invoice.ManualId LIKE CONCAT('%', @ManualStr, '%') ";
        }

        // itemTypeCondition is appended right after the ON clause of the sup join and there is no
        // outer WHERE. So it becomes an extra join condition on that last join.
        string itemTypeCondition = "";
        if (!string.IsNullOrEmpty(itemtype))
        {
            // For "c_cont" the rows kept are items whose parent equals @ItemId. Any other
            // non-empty itemtype matches the item id exactly.
            if (itemtype == "c_cont")
                itemTypeCondition = " AND item.ItemParent = @ItemId";
            else
                itemTypeCondition = " AND item.ItemId = @ItemId";
        }

        // The newlines only break the SQL text into lines. The query works the same without them.
        var enter = Environment.NewLine;

        // cmd1 is shared, so its old parameters are cleared first. All three parameters are bound
        // even when the chosen conditions do not use them, and a null argument is bound as an
        // empty string.
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
        MySQLClass.cmd1.Parameters.AddWithValue("@ManualStr", ManualStr ?? "");
        MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");

        // @inval and @incost are MySQL session variables set per row from the unformatted
        // totals, and net profit subtracts those numbers. The profit percentage is (Price - Cost) * 100
        // / Cost, for example (12 - 10) * 100 / 10 = 20.0%. A zero or NULL cost makes the division
        // NULL, and IFNULL turns that into 0%. ORDER BY uses a quoted string literal, so it does
        // not sort by the profit column. The inner subquery keeps only invoices of type Sell,
        // Machine or ReturnBuy, dated within date1..date2, not flagged ManualId '***', with a
        // moneydet row whose detid is '1'.
        MySQLClass.cmd1.CommandText =
            "SELECT DISTINCT invoice.InvoiceId AS 'رقم الفاتورة', " + enter +
            " invoice.InvoiceType AS '" + HelperVars.langTable["InvoiceType"] + "', " + enter +
            " acc.AccountString AS '" + HelperVars.langTable["AccountName"] + "', " + enter +
            " sup.accountstring AS 'اسم المورد', " + enter +
            " project.ProjectString AS '" + HelperVars.langTable["Project"] + "', " + enter +
            " item.ItemString AS 'اسم الصنف', " + enter +
            " FORMAT(cost.Quantity,2) AS 'الكمية', " + enter +
            " FORMAT(idet.col1,2) AS 'الوزن', " + enter +
            " FORMAT(cost.Price,2) AS 'سعر الوحدة ', " + enter +
            " FORMAT(idet.col2,2) AS 'الفارغ', " + enter +
            " FORMAT(cost.Cost,2) AS 'تكلفة الوحدة ', " + enter +
            " FORMAT(@inval := cost.Quantity * cost.Price,2) AS 'السعر الكلي', " + enter +
            " CONCAT(IFNULL(FORMAT((cost.Price -  cost.Cost ) * 100 / cost.Cost,1),0) , '%') AS 'نسبة الربح', " +
            enter +
            " FORMAT(@incost := cost.Cost * cost.Quantity,2) AS 'التكلفة الكلية', " + enter +
            " ((SELECT @inval) - (SELECT @incost)) AS 'صافي الربح', " + enter +
            " DATE_FORMAT(invoice.InvoiceDate,'%Y-%m-%d') AS 'تاريخ الفاتورة'  " + enter +
            " FROM invoices AS invoice JOIN invoicesdet AS idet ON idet.theinvoiceid = invoiceid " + enter +
            " JOIN accounts AS acc ON invoice.theAccountId = acc.AccountId " + enter +
            " JOIN projects AS project ON invoice.theProjectId  = project.ProjectId " + enter +
            " LEFT JOIN costsdet AS cost ON invoice.InvoiceId = cost.theInvoiceId " + enter +
            " INNER JOIN items AS item ON cost.theItemId = item.ItemId " + enter +
            " JOIN (SELECT cd.theinvoiceid,ac.accountstring,ac.accountid " + enter +
            " FROM costsdet AS cd JOIN moneydet AS md ON md.theinvoiceid = cd.relatedinvoiceid " + enter +
            " JOIN accounts AS ac ON ac.accountid = md.theaccountid " + enter +
            " JOIN invoices AS invoice ON cd.theinvoiceid = invoice.invoiceid " + enter +
            " WHERE md.detid = '1' " + enter +
            " AND invoice.ManualId != '***' " + enter +
            " AND Date(invoice.InvoiceDate) >= Date('" + date1.ToString(HelperVars.DateOnlyFormat) + "') " + enter +
            " AND Date(invoice.InvoiceDate) <= Date('" + date2.ToString(HelperVars.DateOnlyFormat) + "') " + enter +
            ExtraCondition1 + enter +
            " AND (invoice.InvoiceType='Sell' OR invoice.InvoiceType='Machine' OR invoice.InvoiceType='ReturnBuy') " +
            enter +
            ") AS sup ON sup.theinvoiceid = invoice.invoiceid  " + enter +
            itemTypeCondition +
            " ORDER BY 'نسبة الربح';" + enter;

        // Fill runs cmd1 and builds the columns from the aliases in the SELECT, so callers read
        // the results by those localized or Arabic column names.
        var da = new MySqlDataAdapter(MySQLClass.cmd1);
        var dt = new DataTable();
        da.Fill(dt);

        return dt;
    }


    public static DataTable allItemsEarningsByAccountId(string accountID, string ItemId = "")
    {
        // Clearing first stops parameters left on the shared cmd1 by an earlier call from reaching
        // this query.
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@accountID", accountID ?? "");
        MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
        MySQLClass.cmd1.CommandText = selectStr_ItemsEarnings + " FROM invoices,accounts,items,costsdet " +
                                      "WHERE theAccountId=AccountId AND " +
                                      " theInvoiceId = InvoiceId AND theItemId=ItemId " +
                                      "AND theAccountId =@accountID " +
                                      (ItemId == "" ? ";" : "AND ItemId=@ItemId;");
        var da = new MySqlDataAdapter(MySQLClass.cmd1);
        var dt = new DataTable();
        da.Fill(dt);

        return dt;
    }

    /// <summary>
    /// Like the account version, but limited to Sell invoices dated from date1 to date2, both days
    /// inclusive. The date part of InvoiceDate is compared with a DATE cast, so any time on date2
    /// falls inside the range. Only rows for accountID are returned.
    /// </summary>
    public static DataTable allItemsEarningsBetweenByAccountId(DateTime date1, DateTime date2, string accountID,
        string ItemId = "")
    {
        // Only @ItemId and @accountID are bound. The dates are inserted as text in HelperVars.DateOnlyFormat,
        // which must be a format MySQL's CAST(... AS DATE) accepts.
        MySQLClass.cmd1.Parameters.Clear();
        MySQLClass.cmd1.Parameters.AddWithValue("@accountID", accountID ?? "");
        MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
        // The lower bound compares the full InvoiceDate with midnight of date1. The upper bound
        // applies DATE() to InvoiceDate, so an invoice at 15:30 on date2 is kept. The ItemId
        // clause works as in allItemsEarningsByAccountId, where only an empty string leaves out
        // the item filter.
        MySQLClass.cmd1.CommandText = selectStr_ItemsEarnings + " FROM invoices,accounts,items,costsdet " +
                                      "WHERE theAccountId=AccountId AND " +
                                      " theInvoiceId = InvoiceId AND theItemId=ItemId AND theAccountId =@accountID AND InvoiceDate >= CAST('" +
                                      date1.ToString(HelperVars.DateOnlyFormat) +
                                      "' AS DATE) AND DATE(InvoiceDate) <= CAST('" +
                                      date2.ToString(HelperVars.DateOnlyFormat) + "' AS DATE) AND InvoiceType='Sell' " +
                                      (ItemId == "" ? ";" : "AND ItemId=@ItemId;");
        var da = new MySqlDataAdapter(MySQLClass.cmd1);

        var dt = new DataTable();
        da.Fill(dt);

        return dt;
    }
    
    
    public static DataTable itemsSearcher(string str, long numberOfRow = 50, bool includeQuantity = false,
        bool DontSearchSerial = false, bool IsActive = false, int numrow = 0, MySqlCommand cmd1 = null)
    {
        // A caller may pass its own command so this search does not replace the command text and
        // parameters of the shared MySQLClass.cmd1.
        if (cmd1 == null)
        {
            cmd1 = MySQLClass.cmd1;
        }
        cmd1.Parameters.Clear();
        
        string queryitemid = "", querystring = "", queryitemprop6 = "", queryitembarcode = "", queryitemserial = "";
        // With the "Items-Unit-Equivalent" option set to "Y", the itemunitequivalent table is
        // joined as iu. The barcode group then also matches iu.barcode, and the output adds the
        // unit barcode and unit name.
        bool UseEquiv = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y")?true:false;

        // Splitting on single spaces turns repeated spaces into empty entries, which the next
        // check skips.
        string[] strarr = str.Split(' ');
        string chdstr = "", changedList = "";

        for (int i = 0; i < strarr.Length; i++)
        {
            if (!strarr[i].Equals(""))
            {
                // StringChangeUsingREGEXP prepares the word as a REGEXP pattern. If its result is
                // blank the word is dropped completely, including its converted-language form.
                chdstr = FunctionsClass.StringChangeUsingREGEXP(strarr[i]);

                if (!string.IsNullOrWhiteSpace(chdstr))
                {
                    // The " AND " joiner comes before every word after the first. Because AND
                    // binds tighter than OR in SQL, each column group needs all of its words to
                    // match.
                    if (!string.IsNullOrWhiteSpace(queryitemid))
                    {
                        queryitemid += " AND ";
                        queryitembarcode += " AND ";
                        querystring += " AND ";
                        queryitemprop6 += " AND ";
                        queryitemserial += " AND ";
                    }

                    // Parameter names use the word's position in strarr, so skipped empty words
                    // leave gaps. For example "a  b" binds @srch0 and @srch2, which is harmless
                    // because the names stay unique.
                    string pname = "@srch" + i;
                    cmd1.Parameters.AddWithValue(pname, chdstr);
                    queryitemid = queryitemid + "i.itemid REGEXP " + pname;
                    querystring = querystring + "i.ItemString REGEXP " + pname + " ";
                    queryitemprop6 = queryitemprop6 + "i.Prop6 REGEXP " + pname;
                    queryitembarcode = queryitembarcode + "i.barcode REGEXP " + pname + " " + (UseEquiv ? " OR iu.barcode REGEXP " + pname + " " : "");
                    queryitemserial = queryitemserial + "IFNULL(itmSer.serialstring,'')  REGEXP " + pname;

                    // When Vars.Change_Lang is on, each word is also converted by changeLang and
                    // matched against ItemString alone. These conditions collect in changedList,
                    // each followed by " and ".
                    if (Vars.Change_Lang == true)
                    {
                        var changedLoc = FunctionsClass.changeLang(strarr[i], false); 
                        changedLoc = FunctionsClass.StringChangeUsingREGEXP(changedLoc);
                        if (!string.IsNullOrWhiteSpace(changedLoc))
                        {
                            string lname = "@srchl" + i;
                            cmd1.Parameters.AddWithValue(lname, changedLoc);
                            changedList += " i.ItemString REGEXP " + lname + " and ";
                        }
                    }
                }
            }
        }

        // queryitemid is non-empty only if at least one word produced a condition. If none did,
        // the search adds no filter and only the fixed item filters apply.
        if (queryitemid != "")
        {
            if (changedList != "")
            {
                // This removes the last four characters ("and ") of the trailing " and ". For
                // example, " i.ItemString REGEXP @srchl0 and " becomes " i.ItemString REGEXP
                // @srchl0 ", which is then ORed after the name group.
                changedList = changedList.Substring(0,changedList.Length-4);
                querystring = querystring + " OR " + changedList;
            }

            // Each group ends with " OR " so the groups join into one chain. The serial group is
            // last and gets only a space, so the chain ends without a dangling OR.
            queryitemid += " OR ";
            querystring += " OR ";
            queryitembarcode += " OR ";
            queryitemprop6 += " OR ";
            queryitemserial += " ";
        }


        // Without serial search the serial group is emptied and the itemserials join is left out
        // of the SQL. LastIndexOf finds the " OR " appended after the barcode group, even when
        // UseEquiv put an inner " OR " in it. Cutting at that point makes the barcode group end
        // the chain. With no words, lindex is -1 and nothing changes.
        if (DontSearchSerial)
        {
            queryitemserial = "";
            int lindex = queryitembarcode.LastIndexOf(" OR ");
            if (lindex >= 0)
                queryitembarcode = queryitembarcode.Substring(0, lindex);
        }


        // The batch runs several statements in one command. The temporary tables exist per
        // connection, so they are dropped first to let repeated searches on the same connection
        // recreate them. Table it holds the matched page of items, itwithp adds each item's parent
        // name, and the final SELECT sums invoice-line quantities per item. This branch always
        // requires IsActive = 'Y' and ignores the IsActive and numberOfRow arguments.
        if (includeQuantity)
        {
            // The LIMIT is offset numrow with a page of 50 rows, so the default numrow = 0
            // returns the first 50. numrow = -1 removes the limit. ItemsRoot is inserted as
            // text into a LIKE prefix, so the items searched are only those whose id starts with
            // the current user's root. Items of type c_cont and id '0' are always excluded. With
            // an empty search string, unit equivalents come from a GROUP BY theitemid subquery,
            // which yields one row per item. When searching, each unit's quantity is divided by
            // that unit's quantity, and rows are grouped per unit column. Vars.JALMETRO2024
            // chooses whether that unit column is unitid or spcol8.
            cmd1.CommandText = " DROP TEMPORARY TABLE IF EXISTS it;"+Environment.NewLine+
                               " DROP TEMPORARY TABLE IF EXISTS itwithp;"+Environment.NewLine+
                               " DROP TEMPORARY TABLE IF EXISTS itqnt;"+Environment.NewLine+
                               " "+Environment.NewLine+
                               " CREATE TEMPORARY TABLE it"+Environment.NewLine+
                               " SELECT DISTINCT i.* FROM items AS i "+ (DontSearchSerial? "": " LEFT JOIN itemserials AS itmSer ON itmSer.itemid = i.itemid ")+Environment.NewLine+
                               (UseEquiv?" LEFT JOIN "+ (string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) ":" itemunitequivalent " )+" AS iu ON iu.theitemid = i.itemid ":"")+Environment.NewLine+
                               " WHERE i.ItemId != '0' AND i.itemid LIKE '" + UserParameter.CurrentUser.ItemsRoot +
                               "%' AND i.itemtype != 'c_cont' AND i.IsActive = 'Y' " +
                               (!string.IsNullOrWhiteSpace(queryitemid) ? " AND (" + queryitemid + querystring + queryitemprop6 +
                                                                          queryitembarcode + queryitemserial + ")  " : "")+
                               (numrow != -1 ? " LIMIT " + numrow + ",50":" ")+ ";"+Environment.NewLine+
                               " "+Environment.NewLine+
                               " CREATE TEMPORARY TABLE itwithp"+Environment.NewLine+
                               " SELECT it.itemid,it.barcode,it.itemstring AS itstr ,itparent.itemstring AS itpstr"+Environment.NewLine+
                               " FROM it LEFT JOIN items AS itparent ON itparent.itemid = it.itemparent;"+Environment.NewLine+
                               " "+Environment.NewLine+
                               " SELECT DISTINCT itwithp.itemid AS '" + Functions.getLangStr("ItemId", "") +
                               "',concat(itwithp.barcode,' '," + (UseEquiv? "IFNULL(iu.barcode,'')":"''")
                                                               + ") AS '" +
                               Functions.getLangStr("Barcode", "") + "',concat(itwithp.itstr," +
                                   (UseEquiv?"' ',IFNULL(iu.itemunit,'')":"''")+") AS  '" +
                               Functions.getLangStr("ItemName", "") + "', " +
                               "ROUND(IFNULL(SUM(idet.quantity)"+(UseEquiv && !string.IsNullOrWhiteSpace(str)? "/iu.quantity" : "" )+",'0'),3)" +
                               " AS '" + Functions.getLangStr("Amount", "") + "',"+
                               "itwithp.itpstr AS '"+Functions.getLangStr("Category","") + "' "+Environment.NewLine+
                               " FROM itwithp LEFT JOIN invoicesdet AS idet ON idet.theitemid = itwithp.itemid"+Environment.NewLine+
                               (UseEquiv? " LEFT JOIN "+ (string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) ":" itemunitequivalent " ) +" AS iu ON iu.theitemid = itwithp.itemid" +
                               "   "+(!string.IsNullOrWhiteSpace(str) ? ((Vars.JALMETRO2024) ? " AND idet.unitid = iu.id " : " AND idet.spcol8 = iu.id "):"")+"  "  :"")+Environment.NewLine+
                               " GROUP BY itwithp.itemid"+(UseEquiv && !string.IsNullOrWhiteSpace(str )? ((Vars.JALMETRO2024) ? ",idet.unitid" : ",idet.spcol8"):"")+";"+Environment.NewLine;
             
        }
        else
        {
            // Without quantities a single SELECT is run. The active filter applies only when
            // IsActive is true, rows are ordered by itemid, and numberOfRow = -1 removes the
            // LIMIT. With UseEquiv, iu is an inner JOIN, so items with no unit-equivalent row are
            // not returned. With an empty search, the GROUP BY theitemid subquery gives at most
            // one unit row per item.
            cmd1.CommandText = "SELECT DISTINCT i.itemid AS '" + Functions.getLangStr("ItemId", "") + "' " +
                               ",concat(i.barcode,' '," + (UseEquiv?"iu.barcode":"''")+ ") as '" + Functions.getLangStr("Barcode" ) + "'" +
                               ",concat(i.itemstring," + (UseEquiv?"' ',ifnull(iu.itemunit,'')":"''")+") as  '" + Functions.getLangStr("ItemName" ) + "' "+Environment.NewLine+
                               "FROM items AS i "+ (UseEquiv?" JOIN "+(string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) " : " itemunitequivalent " )+" AS iu ON iu.theitemid = i.itemid ":"") + Environment.NewLine +
                               (DontSearchSerial?"":" LEFT JOIN itemserials AS itmSer ON itmSer.itemid = i.itemid ")+ Environment.NewLine +
                               " WHERE "+(!string.IsNullOrWhiteSpace(queryitemid)?"("+queryitemid + querystring + queryitemprop6 + queryitembarcode + queryitemserial + ") AND " : "")+ Environment.NewLine +
                               " i.ItemId != '0' AND i.itemid LIKE '" + UserParameter.CurrentUser.ItemsRoot +
                               "%' AND i.itemtype != 'c_cont' " + (IsActive ? " AND i.IsActive = 'Y' " : "") +
                               " ORDER BY i.itemid "+
                               (numberOfRow != -1 ? " LIMIT " + numberOfRow : " ")+";";
        }

        // Fill runs cmd1 whichever branch built the text, and returns the rows of the final
        // SELECT.
        var dt = new DataTable();
        var da = new MySqlDataAdapter(cmd1);
        da.Fill(dt);

        return dt;
    }
    
    
    
    /// <summary>
    /// Builds the search conditions the same way as itemsSearcher, but always on the shared
    /// MySQLClass.cmd1. Its output columns are only the item's own id, barcode and name, with no
    /// unit suffix. In the quantity branch the summed quantities are not divided by a unit. That
    /// branch can limit the sum to one store and drop items whose sum is not above zero.
    /// </summary>
    public static DataTable itemsSearcherWithoutUnit(string str, long limits = 50, bool includeQuantity = false,
        bool DontSearchSerial = false, bool IsActive = false, int numrow = 0,long storeid=0,bool QuantityExist=false)
    {
        string queryitemid = "", querystring = "", queryitemprop6 = "", queryitembarcode = "", queryitemserial = "";
        bool UseEquiv = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y")?true:false;

        // The parameters are cleared before the loop adds @srch and @srchl values, so the
        // statement is not bound with parameters left from an earlier call.
        MySQLClass.cmd1.Parameters.Clear();
        string[] strarr = str.Split(' ');
        string chdstr = "", changedList = "";

        for (int i = 0; i < strarr.Length; i++)
        {
            if (!strarr[i].Equals(""))
            {
                chdstr = FunctionsClass.StringChangeUsingREGEXP(strarr[i]);

                if (!string.IsNullOrWhiteSpace(chdstr))
                {
                    if (!string.IsNullOrWhiteSpace(queryitemid))
                    {
                        queryitemid += " AND ";
                        queryitembarcode += " AND ";
                        querystring += " AND ";
                        queryitemprop6 += " AND ";
                        queryitemserial += " AND ";
                    }

                    string pname = "@srch" + i;
                    MySQLClass.cmd1.Parameters.AddWithValue(pname, chdstr);
                    queryitemid = queryitemid + "i.itemid REGEXP " + pname;
                    querystring = querystring + "i.ItemString REGEXP " + pname + " ";
                    queryitemprop6 = queryitemprop6 + "i.Prop6 REGEXP " + pname;
                    queryitembarcode = queryitembarcode + "i.barcode REGEXP " + pname + " " + (UseEquiv ? " OR iu.barcode REGEXP " + pname + " " : "");
                    queryitemserial = queryitemserial + "IFNULL(itmSer.serialstring,'')  REGEXP " + pname;

                    if (Vars.Change_Lang == true)
                    {
                        var changedLoc = FunctionsClass.changeLang(strarr[i], false); 
                        changedLoc = FunctionsClass.StringChangeUsingREGEXP(changedLoc);
                        if (!string.IsNullOrWhiteSpace(changedLoc))
                        {
                            string lname = "@srchl" + i;
                            MySQLClass.cmd1.Parameters.AddWithValue(lname, changedLoc);
                            changedList += " i.ItemString REGEXP " + lname + " and ";
                        }
                    }
                }
            }
        }

        if (queryitemid != "")
        {
            if (changedList != "")
            {
                changedList = changedList.Substring(0,changedList.Length-4);
                querystring = querystring + " OR " + changedList;
            }

            queryitemid += " OR ";
            querystring += " OR ";
            queryitembarcode += " OR ";
            queryitemprop6 += " OR ";
            queryitemserial += " ";
        }

        // Does the same as in itemsSearcher: it removes the serial group and the barcode group's
        // trailing " OR ", and the itemserials join is left out below.
        if (DontSearchSerial)
        {
            queryitemserial = "";
            int lindex = queryitembarcode.LastIndexOf(" OR ");
            if (lindex >= 0)
                queryitembarcode = queryitembarcode.Substring(0, lindex);
        }


        // Table it keeps 50 matching items from offset numrow, or all of them when numrow is -1.
        // The LEFT JOIN keeps items with no invoice lines, whose quantity becomes 0. A positive
        // storeid is added to the join condition, so only that store's lines are summed while
        // other items still appear. For example, storeid 3 adds " AND StoreId = '3' ". The limits
        // and IsActive arguments are not used in this branch.
        if (includeQuantity)
        {
            MySQLClass.cmd1.CommandText = " DROP TEMPORARY TABLE IF EXISTS it;"+Environment.NewLine+
                                          " DROP TEMPORARY TABLE IF EXISTS itqnt;"+Environment.NewLine+
                                          " "+Environment.NewLine+
                                          " CREATE TEMPORARY TABLE it"+Environment.NewLine+
                                          " SELECT DISTINCT i.* FROM items AS i "+ (DontSearchSerial? "": " LEFT JOIN itemserials AS itmSer ON itmSer.itemid = i.itemid ")+Environment.NewLine+
                                          (UseEquiv?" LEFT JOIN "+ (string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) ":" itemunitequivalent " )+" AS iu ON iu.theitemid = i.itemid ":"")+Environment.NewLine+
                                          " WHERE i.ItemId != '0' AND i.`itemtype` != 'c_cont'  AND i.itemid LIKE '" + UserParameter.CurrentUser.ItemsRoot +
                                          "%' AND i.IsActive = 'Y' " +
                                          (!string.IsNullOrWhiteSpace(queryitemid) ? " AND (" + queryitemid + querystring + queryitemprop6 +
                                                                                     queryitembarcode + queryitemserial + ")  " : "")+
                                          (numrow != -1 ? " LIMIT " + numrow + ",50":" ")+ ";"+Environment.NewLine+
                                          " "+Environment.NewLine+
                                          " SELECT DISTINCT it.itemid AS '" + Functions.getLangStr("ItemId", "") +
                                          "'" +
                                          ",it.barcode AS '" + Functions.getLangStr("Barcode", "") + "'" +
                                          ",it.itemstring AS  '" + Functions.getLangStr("ItemName", "") + "', " +
                                          "ROUND(SUM(IFNULL(idet.quantity,'0')),3)" +
                                          " AS '" + Functions.getLangStr("Amount", "") + "' "+Environment.NewLine+
                                          " FROM it LEFT JOIN invoicesdet AS idet ON idet.theitemid = it.itemid " +
                                          Environment.NewLine+
                                          (storeid>0?$" AND StoreId = '{storeid}' ":"") +Environment.NewLine+
                                          " GROUP BY it.itemid " + Environment.NewLine;
              // HAVING must come after GROUP BY and before the closing ';' added next. It filters
              // on the Amount alias, so only items whose summed quantity is greater than 0 stay.
              if(QuantityExist)
                  MySQLClass.cmd1.CommandText += " HAVING " + Functions.getLangStr("Amount", "")+" > 0";
                
              MySQLClass.cmd1.CommandText += ";";
        }
        else
        {
            // The non-quantity query orders rows by itemid and applies limits unless it is -1.
            // With UseEquiv, the inner JOIN on iu still drops items that have no unit-equivalent
            // row, even though no unit column is returned.
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT i.itemid AS '" + Functions.getLangStr("ItemId", "") + "' " +
                                          ",i.barcode AS '" + Functions.getLangStr("Barcode", "") + "'" +
                                          ",i.itemstring AS  '" + Functions.getLangStr("ItemName", "") + "'" +
                                          "   FROM  " + Environment.NewLine +
                                          " items AS i "+ (UseEquiv?" JOIN "+(string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) " : " itemunitequivalent " )+" AS iu ON iu.theitemid = i.itemid ":"") + Environment.NewLine +
                                          (DontSearchSerial?"":" LEFT JOIN itemserials AS itmSer ON itmSer.itemid = i.itemid ")+ Environment.NewLine +
                                          " WHERE "+(!string.IsNullOrWhiteSpace(queryitemid) ?"(" +queryitemid + querystring + queryitemprop6 + 
                                                                                              queryitembarcode + queryitemserial + ") AND " : "")+ Environment.NewLine +
                                          " i.ItemId != '0' AND i.`itemtype` != 'c_cont' AND i.itemid LIKE '" + UserParameter.CurrentUser.ItemsRoot +
                                          "%' " + (IsActive ? " AND i.IsActive = 'Y' " : "") + " ORDER BY i.itemid " +
                                          (limits != -1 ? " LIMIT " + limits : " ")+";";
        }

        var dt = new DataTable();
        var da = new MySqlDataAdapter(MySQLClass.cmd1);
        da.Fill(dt);

        return dt;
    }
    
    
    /// <summary>
    /// Builds the same SQL as itemsSearcherWithoutUnit, but on MySQLClass.cmd3, with an optional
    /// ItemParent prefix filter in both branches. It reads the rows into Items objects instead of
    /// filling a DataTable. Any failure while running or reading is caught, and the list built so
    /// far is returned, which may be empty.
    /// </summary>
    public static async Task<List<Items>> itemsSearcherWithoutUnitAsync(string str, long limits = 50, bool includeQuantity = false,
        bool DontSearchSerial = false, bool IsActive = false, int numrow = 0,long storeid=0,bool QuantityExist=false,string ItemParent="")
    {
        string queryitemid = "", querystring = "", queryitemprop6 = "", queryitembarcode = "", queryitemserial = "";
        bool UseEquiv = SystemOptions.GetVal("Items-Unit-Equivalent").Equals("Y")?true:false;

        // cmd3 is cleared here, and only cmd3 receives the search parameters, so the shared cmd1
        // is not touched.
        MySQLClass.cmd3.Parameters.Clear();
        string[] strarr = str.Split(' ');
        string chdstr = "", changedList = "";

        for (int i = 0; i < strarr.Length; i++)
        {
            if (!strarr[i].Equals(""))
            {
                chdstr = FunctionsClass.StringChangeUsingREGEXP(strarr[i]);

                if (!string.IsNullOrWhiteSpace(chdstr))
                {
                    if (!string.IsNullOrWhiteSpace(queryitemid))
                    {
                        queryitemid += " AND ";
                        queryitembarcode += " AND ";
                        querystring += " AND ";
                        queryitemprop6 += " AND ";
                        queryitemserial += " AND ";
                    }

                    string pname = "@srch" + i;
                    MySQLClass.cmd3.Parameters.AddWithValue(pname, chdstr);
                    queryitemid = queryitemid + "i.itemid REGEXP " + pname;
                    querystring = querystring + "i.ItemString REGEXP " + pname + " ";
                    queryitemprop6 = queryitemprop6 + "i.Prop6 REGEXP " + pname;
                    queryitembarcode = queryitembarcode + "i.barcode REGEXP " + pname + " " + (UseEquiv ? " OR iu.barcode REGEXP " + pname + " " : "");
                    queryitemserial = queryitemserial + "IFNULL(itmSer.serialstring,'')  REGEXP " + pname;

                    if (Vars.Change_Lang == true)
                    {
                        var changedLoc = FunctionsClass.changeLang(strarr[i], false); 
                        changedLoc = FunctionsClass.StringChangeUsingREGEXP(changedLoc);
                        if (!string.IsNullOrWhiteSpace(changedLoc))
                        {
                            string lname = "@srchl" + i;
                            MySQLClass.cmd3.Parameters.AddWithValue(lname, changedLoc);
                            changedList += " i.ItemString REGEXP " + lname + " and ";
                        }
                    }
                }
            }
        }

        if (queryitemid != "")
        {
            if (changedList != "")
            {
                changedList = changedList.Substring(0,changedList.Length-4);
                querystring = querystring + " OR " + changedList;
            }

            queryitemid += " OR ";
            querystring += " OR ";
            queryitembarcode += " OR ";
            queryitemprop6 += " OR ";
            queryitemserial += " ";
        }

        string ChildcondStr = "";
        // The parent filter is a LIKE prefix bound as a parameter. ItemParent "12" matches parents
        // such as "12", "120" or "12A". A blank ItemParent adds no condition.
        if (!string.IsNullOrWhiteSpace(ItemParent))
        {
            ChildcondStr = " AND i.ItemParent Like CONCAT(@ItemParent, '%') ";
            MySQLClass.cmd3.Parameters.AddWithValue("@ItemParent", ItemParent);
        }
        
        if (DontSearchSerial)
        {
            queryitemserial = "";
            int lindex = queryitembarcode.LastIndexOf(" OR ");
            if (lindex >= 0)
                queryitembarcode = queryitembarcode.Substring(0, lindex);
        }


        if (includeQuantity)
        {
            MySQLClass.cmd3.CommandText = " DROP TEMPORARY TABLE IF EXISTS it;"+Environment.NewLine+
                                          " DROP TEMPORARY TABLE IF EXISTS itqnt;"+Environment.NewLine+
                                          " "+Environment.NewLine+
                                          " CREATE TEMPORARY TABLE it"+Environment.NewLine+
                                          " SELECT DISTINCT i.* FROM items AS i "+ (DontSearchSerial? "": " LEFT JOIN itemserials AS itmSer ON itmSer.itemid = i.itemid ")+Environment.NewLine+
                                          (UseEquiv?" LEFT JOIN "+ (string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) ":" itemunitequivalent " )+" AS iu ON iu.theitemid = i.itemid ":"")+Environment.NewLine+
                                          " WHERE i.ItemId != '0' AND i.`itemtype` != 'c_cont' "+ChildcondStr+" AND i.itemid LIKE '" + UserParameter.CurrentUser.ItemsRoot +
                                          "%' AND i.IsActive = 'Y' " +
                                          (!string.IsNullOrWhiteSpace(queryitemid) ? " AND (" + queryitemid + querystring + queryitemprop6 +
                                                                                     queryitembarcode + queryitemserial + ")  " : "")+
                                          (numrow != -1 ? " LIMIT " + numrow + ",50":" ")+ ";"+Environment.NewLine+
                                          " "+Environment.NewLine+
                                          " SELECT DISTINCT it.itemid AS '" + Functions.getLangStr("ItemId", "") +
                                          "'" +
                                          ",it.barcode AS '" + Functions.getLangStr("Barcode", "") + "'" +
                                          ",it.itemstring AS  '" + Functions.getLangStr("ItemName", "") + "', " +
                                          "ROUND(SUM(IFNULL(idet.quantity,'0')),3)" +
                                          " AS '" + Functions.getLangStr("Amount", "") + "' "+Environment.NewLine+
                                          " FROM it LEFT JOIN invoicesdet AS idet ON idet.theitemid = it.itemid " +
                                          Environment.NewLine+
                                          (storeid>0?$" AND StoreId = '{storeid}' ":"") +Environment.NewLine+
                                          " GROUP BY it.itemid " + Environment.NewLine;
              if(QuantityExist)
                  MySQLClass.cmd3.CommandText += " HAVING " + Functions.getLangStr("Amount", "")+" > 0";
                
              MySQLClass.cmd3.CommandText += ";";
        }
        else
        {
            MySQLClass.cmd3.CommandText = "SELECT DISTINCT i.itemid AS '" + Functions.getLangStr("ItemId", "") + "' " +
                                          ",i.barcode AS '" + Functions.getLangStr("Barcode", "") + "'" +
                                          ",i.itemstring AS  '" + Functions.getLangStr("ItemName", "") + "'" +
                                          "   FROM  " + Environment.NewLine +
                                          " items AS i "+ (UseEquiv?" JOIN "+(string.IsNullOrWhiteSpace(str)?" (SELECT * FROM itemunitequivalent GROUP BY theitemid) " : " itemunitequivalent " )+" AS iu ON iu.theitemid = i.itemid ":"") + Environment.NewLine +
                                          (DontSearchSerial?"":" LEFT JOIN itemserials AS itmSer ON itmSer.itemid = i.itemid ")+ Environment.NewLine +
                                          " WHERE "+(!string.IsNullOrWhiteSpace(queryitemid) ?"(" +queryitemid + querystring + queryitemprop6 + 
                                                                                              queryitembarcode + queryitemserial + ") AND " : "")+ Environment.NewLine +
                                          " i.ItemId != '0' AND i.`itemtype` != 'c_cont' "+ChildcondStr+" AND i.itemid LIKE '" + UserParameter.CurrentUser.ItemsRoot +
                                          "%' " + (IsActive ? " AND i.IsActive = 'Y' " : "") + " ORDER BY i.itemid " +
                                          (limits != -1 ? " LIMIT " + limits : " ")+";";
        }

     
        // Columns are read by position: 0 is id, 1 is barcode and 2 is name, the same order as
        // both SELECT lists. Column 3 exists only in the quantity query, so it is read only when
        // includeQuantity is set.
        var items = new List<Items>();
        
        
        DbDataReader reader = null;
        try
        {

            // Execution and reading sit inside the try. Any exception, such as a failed query or a
            // column that cannot be read as a string, ends the loop and leaves items with the rows
            // added before it.
            reader = await MySQLClass.cmd3.ExecuteReaderAsync();

            while (await reader.ReadAsync())
            {
                var item = new Items
                {
                    ItemId = reader.GetString(0),
                    Barcode = reader.GetString(1),
                    ItemString = reader.GetString(2),
                };

                if (includeQuantity)
                {
                    item.Quantity = reader.GetDouble(3);
                }

                items.Add(item);
            }
            

        }
        
        catch (Exception) { }
        finally
        {
            // The reader is closed in finally because the connection behind cmd3 can hold only one
            // open reader. Without this, the next command on it would fail.
            if (reader != null)
                reader.Close();
        }

        return items;
    }
    

}
