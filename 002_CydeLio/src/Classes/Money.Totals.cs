/*
 * Builds and runs MySQL queries over the money and moneydet tables to list money records in a date
 * range and to total their amounts by record, account, employee or detail type. MoneyBetween
 * assembles a grouped listing with optional account, payment-kind, project, user, note-search and
 * privilege filters, then fills a DataTable asynchronously. The TotalInOutMoneyBetween overloads,
 * TotalInOutMoney, TotalInOutMoneyEmpId and PrevMoney return single or grouped sums. The query
 * methods set their parameters through AddMoneyParam before or while building CommandText, and
 * read through MySQLClass.Localcmd. The instance helpers at the end pass MoneyId on to MoneyDet
 * and Check loaders, and getMoneyFromInvoiceId looks up the first money record linked to an
 * invoice and loads it with retreiveMoney.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CydeLio.Global;
using MySql.Data.MySqlClient;
using CydeLio.Classes.Database;
using System.Threading.Tasks;

namespace CydeLio.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Sets a parameter's value if a parameter of that name is already on the command, and adds
        /// it otherwise. Because of this, the same name can be set again and again on a reused
        /// command without a duplicate-parameter error.
        /// </summary>
        private static void AddMoneyParam(MySqlCommand cmd, string name, object value)
        {
            // A parameter that is set but never referenced by the final CommandText is ignored by
            // the query, so callers can set every value up front.
            if (cmd.Parameters.Contains(name))
                cmd.Parameters[name].Value = value;
            else
                cmd.Parameters.AddWithValue(name, value);
        }

        /// <summary>
        /// Condition is raw SQL placed directly after WHERE and followed by an IF(...) expression,
        /// so it must be empty or end with a connector such as AND. InOutIdx 1 and 2 keep only
        /// MoneyIn or MoneyOut records, and 3 to 6 add a payment-kind join. type starting with
        /// "InOut" or "All" adds account columns and, if text follows the prefix, an account
        /// filter.
        /// </summary>
        public static async Task<DataTable> MoneyBetween(string Condition, string ProjectId, string UserId, int InOutIdx, DateTime start, DateTime end
            , bool includeSearch = true, string type = "", bool showNote = true, string SearchNotes = "")
        {
            // This OR branch searches the whole, unsplit search text in the manual number. It only
            // reaches the query when the word-by-word note search below produces at least one
            // term.
            string SearchAll = string.IsNullOrWhiteSpace(SearchNotes) ? "" : " OR IF(theinvoiceid != 0, Manualid,monayhand) LIKE CONCAT('%', @mSearchAll, '%') ";
            if (!string.IsNullOrWhiteSpace(SearchNotes))
                AddMoneyParam(MySQLClass.Localcmd, "@mSearchAll", SearchNotes);

            // ManualNumber is Manualid when the detail row points to an invoice (theinvoiceid
            // non-zero), and monayhand otherwise. NULL becomes an empty string.
            string select = ",CAST(IFNULL(IF(theinvoiceid != 0, Manualid,monayhand),'') AS CHAR(10000)) AS 'ManualNumber' ";

            string nl = Environment.NewLine;
            string _InOutIndxAcc = "";
            string _InOutIndxAccJoin = "";
            string orderby = "";
            // For example, type "InOut1201" leaves "1201" after the 5-character prefix, and
            // "All1201" leaves the same after 3 characters.
            if (type.StartsWith("InOut") || type.StartsWith("All"))
            {
                // For each money record, the derived table acc picks the detail row that carries
                // the counterpart account. For invoice types that is the row with moneydettype
                // '1'. For MoneyIn and ImptMoney it is detid 1, and for the other listed types it
                // is detid 2. Because this is an inner join, records of unlisted types, or with no
                // such row, drop out of the listing.
                _InOutIndxAccJoin = @"
                     JOIN (SELECT ac.*,m.moneyid
                     FROM moneydet AS d JOIN money AS m ON m.moneyid = d.moneyid 
                     JOIN accounts AS ac ON ac.accountid = theaccountid 
                     WHERE IF(m.moneytype LIKE 'Invoice%',d.moneydettype = '1',IF(m.moneytype = 'MoneyIn' || m.moneytype = 'ImptMoney',d.detid = 1 ,d.detid = 2)) 
                     AND (moneytype = 'Conversion' || m.moneytype = 'ByHand' || m.moneytype = 'MoneyIn' || m.moneytype = 'MoneyOut' || m.moneytype LIKE 'Invoice%' || m.moneytype = 'ImptMoney') 
                     ) AS acc ON acc.moneyid = money.moneyid
                " + nl;
                select += ",IFNULL(acc.accountstring,'') AS 'Account' ";
                // orderby holds extra SELECT columns (contacts, attendance time, email) with
                // localized headers. It is inserted into the column list before FROM, not used for
                // sorting.
                orderby += ",IFNULL(acc.accounttels,'') AS '" + Functions.getLangStr("OtherContact") + "',IFNULL(acc.worktime,'') AS '" + Functions.getLangStr("AttendanceTime")
                    + "',IFNULL(acc.email,'') AS '" + Functions.getLangStr("Email") + "' ";

                // The "InOut" or "All" prefix is cut off. The remainder is the account filter
                // value.
                string _AccTyp = type.Substring(type.StartsWith("InOut") ? 5 : 3).Trim();
                // The account type is read only when a value follows the prefix. int.Parse runs
                // outside the try block, so a non-numeric account type throws to the caller.
                if (!string.IsNullOrWhiteSpace(_AccTyp))
                {
                    AddMoneyParam(MySQLClass.Localcmd, "@mAccType", _AccTyp);
                    // Account type 2 matches by parentid prefix, so "12" matches every account
                    // whose parentid starts with "12". Any other type must equal accountid
                    // exactly.
                    _InOutIndxAcc = int.Parse(Accounts.RetreiveAccountType(_AccTyp)) == 2
                        ? " AND IFNULL(acc.parentid,'') LIKE CONCAT(@mAccType, '%') "
                        : " AND IFNULL(acc.accountid,'') = @mAccType ";
                }
            }



            // An empty _subSum means no payment-kind join is added and no SubValue column is
            // selected.
            string _subSum = "";

            // The subquery sums (moneypos - moneyneg) / CurrVal over cash rows with detid 1 per
            // record and takes the absolute value. For example, pos 150, neg 0 and CurrVal 1.5
            // give 100. HAVING sm != 0 together with the inner join keeps only records whose cash
            // part is non-zero.
            if (InOutIdx == 3) //cash
            {
                _subSum = @" JOIN  (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid " +
                                  @" JOIN currency AS crr ON  money.CurrId = crr.CurrId " +
                                  @" WHERE moneydettype = 'Cash' AND detid= '1' " + nl + " GROUP BY money.moneyid HAVING sm != 0) AS subSum" +
                                  " ON subSum.moneyid = money.moneyid";

            }
            else if (InOutIdx == 4) //DisCount 
            {
                // Same per-record sum as the cash case, restricted to discount rows with detid 5.
                _subSum = @" JOIN  (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid " +
                                  @" JOIN currency AS crr ON  money.CurrId = crr.CurrId" +
                                  @" WHERE moneydettype = 'DisCount' AND detid= '5' " + nl + " GROUP BY money.moneyid HAVING sm != 0) AS subSum" +
                                  " ON subSum.moneyid = money.moneyid";

            }
            else if (InOutIdx == 5) //Checks
            {
                // Checks count on detid 3 and ChecksP on detid 7, and both feed the same sum.
                _subSum = @" JOIN  (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid " +
                                  @" JOIN currency AS crr ON  money.CurrId = crr.CurrId" +
                                  @" WHERE (moneydettype = 'Checks' AND detid= '3') OR (moneydettype = 'ChecksP' AND detid= '7') "
                                  + nl + " GROUP BY money.moneyid HAVING sm != 0) AS subSum ON subSum.moneyid = money.moneyid";
            }
            else if (InOutIdx == 6) //Checks+Discount+Cash
            {
                // Here the detail type and detid are tested as two separate IN lists, so any of
                // the four types with any of the four detids is counted. In the three cases above,
                // each type is tied to one detid.
                _subSum = @" JOIN  (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid " +
                                  @" JOIN currency AS crr ON  money.CurrId = crr.CurrId" +
                                  @" WHERE moneydettype in ('Cash','Checks', 'ChecksP', 'DisCount') AND detid in ('1','3','5','7') " + nl + " GROUP BY money.moneyid HAVING sm != 0) AS subSum ON subSum.moneyid = money.moneyid";
            }
            MySqlCommand cmd1 = MySQLClass.Localcmd;
            // For invoice types Invoice_S and Invoice_RB, Value takes MoneyPos of the grouped row
            // instead of a sum, because the WHERE clause keeps only their moneydettype '1' row.
            // Other types sum every detail row, so rows of 100 and 50 with CurrVal 2 give 75.0.
            // The enum values are concatenated as text and must match the stored moneytype
            // strings.
            cmd1.CommandText = @" SELECT money.MoneyId as '#', IF(MoneyType = 'ByHand','" + Functions.getLangStr("ByHand") + @"','') as 'Type'," + nl + @"MoneyType, IF(MoneyString LIKE 'سند قبض' || MoneyString LIKE 'سند صرف',CONCAT(MoneyString,' "
                               + Functions.getLangStr("Number") + @" ',TYPECNTR,' '),MoneyString) as 'Statement'" + nl + select + @", UserString as 'User', ProjectString as 'Project',"
                               + nl + (!string.IsNullOrWhiteSpace(_subSum) ? "subSum.sm as 'SubValue' ," : "") + nl + @" round (IF(MoneyType = '"
                               + Enums.MoneyType.Invoice_S + "' || MoneyType = '" + Enums.MoneyType.Invoice_RB
                               + @"',(MoneyPos/money.CurrVal),Sum(MoneyPos/money.CurrVal)) , 1) as 'Value'," + nl
                               + @"crr.CurrString AS 'Currency',DATE_FORMAT(MoneyDate, '%Y-%m-%d') as 'Date',moneydet.theinvoiceid" + nl
                               + (showNote ? ", moneynotes2 as 'Note'" : "") + nl
                               + @" ,money.CurrVal as '" + Functions.getLangStr("CurrVal") + @"' " + nl + orderby + @" " + nl +
                               @" FROM money join projects on ProjectId = MoneyPrjId " + nl +
                               @" JOIN moneydet on money.MoneyId = moneydet.MoneyID " + nl +
                               @" JOIN users ON UserId = MoneyUserId " + nl +
                               @" JOIN currency AS crr ON  money.CurrId = crr.CurrId " + nl +
                               @" LEFT JOIN invoices as ii ON invoiceid = theinvoiceid " +
                               _subSum + nl + _InOutIndxAccJoin + nl +
                               @" WHERE " + Condition + @" IF(money.moneytype LIKE 'Invoice%',IF(moneydettype LIKE 'dofaabox%',TRUE,IF(money.moneytype LIKE 'Invoice_S' || money.moneytype LIKE 'Invoice_RB',moneydet.moneydettype = '1', moneydet.moneydettype = moneydet.moneydettype)),TRUE) AND money.isActive = 'Y' and monayHand != '***' " + nl
                               + (InOutIdx == 1 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyIn + "' " : (InOutIdx == 2 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyOut + "' " : ""))
                               + (includeSearch
                                   ? " AND DATE(MoneyDate) BETWEEN DATE('" + start.ToString(HelperVars.DateTimeFormat) + "') AND DATE('" + end.ToString(HelperVars.DateTimeFormat) + "') "
                                   : " ")
                               + _InOutIndxAcc + nl;

            // An empty ProjectId or "0" means all projects. A null ProjectId throws here.
            if (!ProjectId.Equals("") && !ProjectId.Equals("0"))
            {
                AddMoneyParam(cmd1, "@mProjectId", ProjectId);
                cmd1.CommandText += " AND money.MoneyPrjId = @mProjectId " + nl;
            }

            // Each space-separated word that is still non-blank after StringChange becomes @mNote
            // plus its index in the split array. Skipped words leave gaps in the numbering but
            // never reuse a name. The search text is reset because the variable is reused to
            // collect the moneynotes1 terms.
            string[] SearchNotesArr = SearchNotes.Split(' ');
            SearchNotes = "";
            string sSearchStr2 = "";
            const string EVIDNum = "moneynotes1";
            const string EVIDSt = "moneynotes2";
            string SearchNote = "";
            for (int i = 0; i < SearchNotesArr.Length; i++)
            {
                if (SearchNotesArr[i].Equals("")) continue;
                SearchNote = FunctionsClass.StringChange(SearchNotesArr[i]);
                if (string.IsNullOrWhiteSpace(SearchNote)) continue;
                AddMoneyParam(cmd1, "@mNote" + i, SearchNote);
                // Each word must appear in moneynotes1, all words being ANDed; moneynotes2 gets
                // the same chain of word tests.
                SearchNotes += " " + EVIDNum + " like CONCAT('%', @mNote" + i + ", '%') and ";
                sSearchStr2 += " " + EVIDSt + " like CONCAT('%', @mNote" + i + ", '%') and ";
            }
            if (!string.IsNullOrWhiteSpace(SearchNotes))
            {
                // Dropping the last 4 characters removes the trailing "and " left by the loop.
                SearchNotes = (SearchNotes.Substring(0, SearchNotes.Length - 4));
                sSearchStr2 = (sSearchStr2.Substring(0, sSearchStr2.Length - 4));
                // Since AND binds tighter than OR, the group reads as: all words in moneynotes1,
                // or all words in moneynotes2, or the full text in the manual number. For example,
                // "rent may" matches notes1 containing both words, or notes2 containing both. The
                // parentheses keep this OR from loosening the filters before it.
                cmd1.CommandText += " AND ( " + SearchNotes + " OR " + sSearchStr2 + " " + SearchAll + " )";
            }

            // As with ProjectId, an empty UserId or "0" means all users.
            if (!UserId.Equals("") && !UserId.Equals("0"))
            {
                AddMoneyParam(cmd1, "@mUserId", UserId);
                cmd1.CommandText += " AND MoneyUserId = @mUserId " + nl;
            }

            // Conversion records are kept only on rows where fileid equals moneyid plus one. Other
            // types pass unchanged.
            cmd1.CommandText += " AND IF(moneytype LIKE 'Conversion',money.moneyid + 1 = fileid,TRUE) " + nl;

            // Each privilege not set to "T" hides one invoice type. IFNULL lets rows without a
            // joined invoice pass. The Sell entry hides invoices whose InvoiceType is an empty
            // string, while non-invoice rows become 'Sell' and pass.
            cmd1.CommandText += (HelperVars.PrivilegesTable["Invoices-SeeBuy"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'Buy' ") + Environment.NewLine
                + (HelperVars.PrivilegesTable["Invoices-SeeReturnBuy"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'ReturnBuy' ") + Environment.NewLine
                + (HelperVars.PrivilegesTable["Invoices-SeeSell"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'Sell') <> '' ") + Environment.NewLine
                + (HelperVars.PrivilegesTable["Invoices-SeeReturnSell"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'ReturnSell' ") + Environment.NewLine
                + (HelperVars.PrivilegesTable["Invoices-SeeMachine"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'Machine' ") + Environment.NewLine;
            // Grouping collapses the detail rows to one row per money record, and the newest ids
            // come first.
            cmd1.CommandText += " Group By money.MoneyId ORDER BY money.MoneyId DESC;" + nl;
            DataTable dt = new DataTable();
            try
            {
                // The fill runs on MySQLClass.Localcmd, the same property cmd1 was taken from. On
                // an exception, the full error text is shown in a message box and the table is
                // returned anyway.
                await new MySqlDataAdapter(MySQLClass.Localcmd).FillAsync(dt);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            return dt;
        }

        /// <summary>
        /// Returns the plain sum of MoneyPos, not divided by currency rate, formatted by MySQL
        /// FORMAT to one decimal with thousands separators (1234.56 becomes "1,234.6"). It returns
        /// "0.0" when nothing matches or the query fails. Condition follows the same
        /// trailing-connector rule as in MoneyBetween.
        /// </summary>
        public static string TotalInOutMoneyBetween(string Condition, string ProjectId, string UserId, int InOutIdx
           , DateTime start, DateTime end, string type, string moneyid)
        {
            string ret = "0.0";
            string _InOutIndxAcc = "";


            if (type.StartsWith("InOut") || type.StartsWith("All"))
            {
                var accType = type.Substring(type.StartsWith("InOut") ? 5 : 3).Trim();
                if (!accType.Equals(""))
                {
                    string _acctyp = Accounts.RetreiveAccountType(accType);
                    AddMoneyParam(MySQLClass.Localcmd, "@mAccType", accType);
                    // The correlated subquery takes the first matching detail row's accountid, or
                    // parentid for account type 2, and compares it exactly, not by prefix as in
                    // MoneyBetween. Here only MoneyIn uses detid 1 and ImptMoney is not among the
                    // listed types. Records with no matching row compare '' and fail the filter.
                    _InOutIndxAcc = @" AND IFNULL((SELECT " + (int.Parse(_acctyp) != 2 ? @" ac.accountid " : " ac.parentid ") + Environment.NewLine
                        + " FROM moneydet AS d JOIN money AS m ON m.moneyid = d.moneyid " + Environment.NewLine
                        + " JOIN accounts AS ac ON ac.accountid = theaccountid " + Environment.NewLine
                        + " WHERE IF(m.moneytype LIKE 'Invoice%',d.moneydettype = '1',IF(m.moneytype = 'MoneyIn',d.detid = 1 ,d.detid = 2)) " + Environment.NewLine
                        + " AND (moneytype = 'Conversion' || m.moneytype = 'ByHand' || m.moneytype = 'MoneyIn' || m.moneytype = 'MoneyOut' || m.moneytype LIKE 'Invoice%') " + Environment.NewLine
                        + " AND m.moneyid = money.moneyid LIMIT 1),'') = @mAccType " + Environment.NewLine;
                }
            }


            string _moneyIdFilter = " ";
            if (!string.IsNullOrWhiteSpace(moneyid))
            {
                List<string> idParams = new List<string>();
                // Each non-blank id gets its own parameter, named by its position. For example,
                // "5, ,9" yields IN (@mMoneyIds0,@mMoneyIds2). If every entry is blank the list is
                // empty, the query fails at execution and the catch returns "0.0".
                string[] ids = moneyid.Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    string id = ids[i].Trim();
                    if (id.Length == 0) continue;
                    string pName = "@mMoneyIds" + i;
                    AddMoneyParam(MySQLClass.Localcmd, pName, id);
                    idParams.Add(pName);
                }
                _moneyIdFilter = " AND money.moneyid IN (" + string.Join(",", idParams) + ") ";
            }

            MySqlCommand cmd1 = MySQLClass.Localcmd;

            // The column header is a fixed Arabic label. The sum counts MoneyPos of every detail
            // row that passes the filters.
            cmd1.CommandText = @" SELECT IFNULL(FORMAT (Sum(MoneyPos) , 1),'0.0') as 'القيمة' "
                               + Environment.NewLine +
                               @" FROM money JOIN projects on ProjectId = MoneyPrjId " + Environment.NewLine +
                               @" JOIN moneydet on money.MoneyId = moneydet.MoneyID " + Environment.NewLine +
                               @" JOIN users ON UserId = MoneyUserId " + Environment.NewLine +
                               @" JOIN currency AS crr ON money.CurrId = crr.CurrId " + Environment.NewLine +
                               @" WHERE " + Condition + @" money.isActive = 'Y' AND monayHand != '***' " + Environment.NewLine
                               + _moneyIdFilter + Environment.NewLine
                               + (InOutIdx == 1 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyIn + "' "
                                   : (InOutIdx == 2 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyOut + "' " : "")) + Environment.NewLine
                               + " AND DATE(MoneyDate) BETWEEN DATE('" + start.ToString(HelperVars.DateTimeFormat) +
                               "') AND DATE('" + end.ToString(HelperVars.DateTimeFormat) + "') " + Environment.NewLine +
                               _InOutIndxAcc + Environment.NewLine;

            if (!ProjectId.Equals("") && !ProjectId.Equals("0"))
            {
                AddMoneyParam(cmd1, "@mProjectId", ProjectId);
                cmd1.CommandText += " AND money.MoneyPrjId = @mProjectId " + Environment.NewLine;
            }

            if (!UserId.Equals("") && !UserId.Equals("0"))
            {
                AddMoneyParam(cmd1, "@mUserId", UserId);
                cmd1.CommandText += " AND MoneyUserId = @mUserId " + Environment.NewLine;
            }

            MySqlDataReader reader = null;
            try
            {
                // The aggregate always yields one row, so the result is that row's formatted sum.
                reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.Read())
                {
                    ret = reader.GetValue<string>(0);
                }
            }
            catch { }
            finally
            {
                // The reader is closed in finally because a MySQL connection allows only one open
                // reader, and the next query on this command would otherwise fail.
                if (reader != null)
                    reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Splits the same MoneyPos sum by detail type: Cash goes to cash, Checks plus ChecksP to
        /// checks, and DisCount to discount. The return value is their total. Rows of other detail
        /// types are read but ignored.
        /// </summary>
        public static string TotalInOutMoneyBetween(string Condition, string ProjectId, string UserId, int InOutIdx
            , DateTime start, DateTime end, string type, out string cash, out string checks, out string discount)
        {
            string ret = "0.0";
            string _InOutIndxAcc = "";

            // The out values start at "0.0", so a type with no rows, or a failure part-way through
            // reading, still leaves a number in each.
            cash = discount = checks = "0.0";

            if (type.StartsWith("InOut") || type.StartsWith("All"))
            {
                var accType = type.Substring(type.StartsWith("InOut") ? 5 : 3).Trim();
                if (!accType.Equals(""))
                {
                    AddMoneyParam(MySQLClass.Localcmd, "@mAccType", accType);
                    // Unlike the other overload, this one always compares accountid without
                    // looking up the account type, and has no LIMIT 1. If a record has several
                    // matching rows, MySQL rejects the subquery and the catch leaves every total
                    // at zero.
                    _InOutIndxAcc = @" AND IFNULL((SELECT ac.accountid "
                                  + @" FROM moneydet AS d JOIN money AS m ON m.moneyid = d.moneyid "
                                  + @" JOIN accounts AS ac ON ac.accountid = theaccountid "
                                  + @" WHERE IF(m.moneytype LIKE 'Invoice%',d.moneydettype = '1',IF(m.moneytype = 'MoneyIn',d.detid = 1 ,d.detid = 2)) "
                                  + @" AND (m.moneytype = 'MoneyIn' || m.moneytype = 'MoneyOut' || m.moneytype LIKE 'Invoice%') "
                                  + @" AND m.moneyid = money.moneyid),'') = @mAccType ";
                }
            }



            MySqlCommand cmd1 = MySQLClass.Localcmd;

            cmd1.CommandText = "Select moneydettype, IFNULL(FORMAT (SUM(MoneyPos) , 1),'0.0') AS 'القيمة' " +
                                  @" FROM money join projects on ProjectId = MoneyPrjId join moneydet on money.MoneyId = moneydet.MoneyID" +
                                  @" JOIN users ON UserId = MoneyUserId" +
                                  @" JOIN currency AS crr ON  money.CurrId = crr.CurrId " +
                                  @" WHERE " + Condition + @" money.isActive = 'Y' and monayHand != '***' " +
                                  (InOutIdx == 1 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyIn + "' "
                                      : (InOutIdx == 2 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyOut + "' " : "")) +
                                  " AND DATE(MoneyDate) BETWEEN DATE('" + start.ToString(HelperVars.DateTimeFormat) +
                                  "') AND DATE('" + end.ToString(HelperVars.DateTimeFormat) + "') " + _InOutIndxAcc;


            if (!ProjectId.Equals("") && !ProjectId.Equals("0"))
            {
                AddMoneyParam(cmd1, "@mProjectId", ProjectId);
                cmd1.CommandText += " AND money.MoneyPrjId = @mProjectId ";
            }

            if (!UserId.Equals("") && !UserId.Equals("0"))
            {
                AddMoneyParam(cmd1, "@mUserId", UserId);
                cmd1.CommandText += " AND MoneyUserId = @mUserId ";
            }

            // One result row per detail type; the loop below routes each one to its output by type
            // name.
            cmd1.CommandText += " GROUP BY moneydettype;";

            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.Localcmd.ExecuteReader();
                double OtherNumbers = 0;
                while (reader.Read())
                {
                    // For example, Cash "100.0", DisCount "5.0", Checks 20 and ChecksP 30 give
                    // checks "50" and a return value of "155".
                    string _tmpDetType = reader.GetValue<string>(0);
                    if (_tmpDetType == "Cash")
                        cash = reader.GetValue<string>(1);
                    else if (_tmpDetType == "Checks" || _tmpDetType == "ChecksP")
                        OtherNumbers += reader.GetDouble(1);
                    else if (_tmpDetType == "DisCount")
                        discount = reader.GetValue<string>(1);
                }
                // checks is set only after all rows are read, because Checks and ChecksP rows are
                // accumulated into OtherNumbers first.
                checks = OtherNumbers.ToString();
                ret = (double.Parse(cash) + double.Parse(discount) + double.Parse(checks)).ToString();
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Returns the absolute net ABS(SUM(moneypos) - SUM(moneyneg)) for one account within one
        /// money type, for example pos 300 and neg 500 give 200. With divide, each amount is
        /// divided by its record's currval first. Without withcheck, only rows with checks = '0'
        /// count. IFNULL makes the result 0 when no rows match, and "0" is also returned on
        /// failure.
        /// </summary>
        public static string TotalInOutMoney(string AccId, string type, string dettype = "", bool withcheck = false
            , bool divide = false, string from = "", string to = "", string moneyid = "")
        {
            string ret = "0";
            // The date range applies only when both ends are given. The from variable is then
            // reused to hold the SQL fragment.
            if (!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to))
            {
                AddMoneyParam(MySQLClass.Localcmd, "@mFrom", from);
                AddMoneyParam(MySQLClass.Localcmd, "@mTo", to);
                from = " AND m.moneydate BETWEEN Date(@mFrom) AND Date(@mTo) ";
            }
            AddMoneyParam(MySQLClass.Localcmd, "@mType", type);
            AddMoneyParam(MySQLClass.Localcmd, "@mAccId", AccId);
            // The detail-type and money-id parameters are always set, but the query refers to them
            // only when their arguments are non-blank.
            AddMoneyParam(MySQLClass.Localcmd, "@mDetType", dettype);
            AddMoneyParam(MySQLClass.Localcmd, "@mMoneyId", moneyid);
            MySQLClass.Localcmd.CommandText = " SELECT IFNULL(ABS(SUM(mdet.moneypos " + (divide ? " / m.currval " : "")
                + ")-SUM(mdet.moneyneg " + (divide ? " / m.currval " : "")
                + ")),0)  FROM money as m join moneydet as mdet ON m.moneyid = mdet.moneyid "
                + " WHERE m.moneytype = @mType  AND mdet.theaccountid = @mAccId "
                + (string.IsNullOrWhiteSpace(dettype) ? " " : " AND moneydettype = @mDetType ")
                + (string.IsNullOrWhiteSpace(moneyid) ? " " : " AND m.moneyid = @mMoneyId ")
                + (withcheck ? " " : " AND checks ='0' ")
                + from
                + " ; ";
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.Read())
                {
                    ret = reader.GetValue<string>(0);
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Computes the same absolute net as TotalInOutMoney, but across all accounts of the money
        /// type, grouped by the EmployeeId of each detail row's account. The result maps each
        /// employee id to its total. On failure it returns whatever was read before the error.
        /// </summary>
        public static Dictionary<string, double> TotalInOutMoneyEmpId(string type, string dettype = "", bool withcheck = false
            , bool divide = false, string from = "", string to = "", string moneyid = "")
        {
            Dictionary<string, double> ret = new Dictionary<string, double>();
            if (!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to))
            {
                AddMoneyParam(MySQLClass.Localcmd, "@mFrom", from);
                AddMoneyParam(MySQLClass.Localcmd, "@mTo", to);
                from = " AND m.moneydate BETWEEN Date(@mFrom) AND Date(@mTo) ";
            }
            AddMoneyParam(MySQLClass.Localcmd, "@mType", type);
            AddMoneyParam(MySQLClass.Localcmd, "@mDetType", dettype);
            AddMoneyParam(MySQLClass.Localcmd, "@mMoneyId", moneyid);
            MySQLClass.Localcmd.CommandText = " SELECT acc.EmployeeId,IFNULL(ABS(SUM(mdet.moneypos " + (divide ? " / m.currval " : "") + ")-SUM(mdet.moneyneg " + (divide ? " / m.currval " : "") + ")),0) "
                + " FROM money as m join moneydet as mdet "
                + " ON m.moneyid=mdet.moneyid "
                + " JOIN accounts AS acc ON mdet.theaccountid = acc.accountid "
                + " WHERE m.moneytype = @mType " + (string.IsNullOrWhiteSpace(dettype) ? " " : " AND moneydettype = @mDetType ")
                + (string.IsNullOrWhiteSpace(moneyid) ? " " : " AND m.moneyid = @mMoneyId ")
                + (withcheck ? " " : " AND checks ='0' ")
                + from
                + " "
                + " Group By acc.EmployeeId; ";
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.Localcmd.ExecuteReader();
                while (reader.Read())
                {
                    // Indexing overwrites an existing key instead of calling Add, which would
                    // throw on a duplicate employee id string.
                    if (ret.ContainsKey(reader.GetValue<string>(0)))
                    {
                        ret[reader.GetValue<string>(0)] = reader.GetDouble(1);
                    }
                    else
                    {
                        ret.Add(reader.GetValue<string>(0), reader.GetDouble(1));
                    }
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Sums an account's absolute net outside a window. from keeps rows dated before it, and to
        /// keeps rows dated after it. With both set, a row must satisfy both conditions, which only
        /// happens when to is earlier than from. An empty type removes the money-type filter. The
        /// result is "" only if the query fails, since IFNULL turns an empty sum into 0.
        /// </summary>
        public static string PrevMoney(string AccId, string type, string from, string to
            , bool withcheck = false, bool divide = false, bool RemoveInvoices = false)
        {
            string ret = "";
            if (!string.IsNullOrWhiteSpace(to))
            {
                AddMoneyParam(MySQLClass.Localcmd, "@mTo", to);
                to = " AND date(m.moneydate) > Date(@mTo) ";
            }
            if (!string.IsNullOrWhiteSpace(from))
            {
                AddMoneyParam(MySQLClass.Localcmd, "@mFrom", from);
                from = " AND date(m.moneydate) < Date(@mFrom) ";
            }
            AddMoneyParam(MySQLClass.Localcmd, "@mType", type);
            AddMoneyParam(MySQLClass.Localcmd, "@mAccId", AccId);
            MySQLClass.Localcmd.CommandText = " SELECT IFNULL(ABS(SUM(mdet.moneypos " + (divide ? " / m.currval " : "")
                + ")-SUM(mdet.moneyneg " + (divide ? " / m.currval " : "")
                + ")),0)  FROM money as m join moneydet as mdet "
                + " ON m.moneyid = mdet.moneyid "
                + " WHERE " + (type != "" ? " m.moneytype = @mType AND " : " ")
                + " mdet.theaccountid = @mAccId " + (withcheck ? " " : " AND checks ='0' ") + from + to + " ; ";
            MySqlDataReader reader = null;
            try
            {
                reader = MySQLClass.Localcmd.ExecuteReader();
                if (reader.Read())
                {
                    ret = reader.GetValue<string>(0);
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Loads this record's detail rows by passing its MoneyId, the command and the table name
        /// on to MoneyDet, so a log table can be read in place of moneydet.
        /// </summary>
        private List<MoneyDet> retreiveMoneyDetList(MySqlCommand cmd1,
            string Table1 = "moneydet", long logid = 0L) // 0L Means Use original Table
        {
            return MoneyDet.retreiveMoneyDetList(this.MoneyId,cmd1, Table1, logid);

        }

        /// <summary>
        /// Loads this record's checks the same way, through Check.GetChecksByMoneyID with this
        /// MoneyId.
        /// </summary>
        private List<Check> RetreiveCheckList(MySqlCommand cmd1,
           string table = "checksdet", long logid = 0L) // 0L Means Use original Table
        {
            return Check.GetChecksByMoneyID(this.MoneyId, cmd1, table, logid);
        }


        /// <summary>
        /// Stamps this record's MoneyId on the detail before adding it, so the in-memory list only
        /// holds details pointing to this record. Nothing is written to the database here.
        /// </summary>
        public void AddDetail(MoneyDet det)
        {
            det.MoneyId = this.MoneyId;
            this.MoneyDetailList.Add(det);
        }

        /// <summary>
        /// Finds the first money id whose detail rows reference the invoice, optionally limited to
        /// one log id and, with justinv, to invoice-type money records. It then loads the full
        /// record. The result is null when no record matches.
        /// </summary>
        public static Money getMoneyFromInvoiceId(long invoiceId, MySqlCommand cmd1 = null,
            string Table1 = "money", string Table2 = "moneydet", long logid = 0L, bool justinv = true) // 0L Means Use original Table
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }

            Money ret = null;

            //get money from moneydet with theinvoiceid = invoiceId
            cmd1.CommandText = @" SELECT DISTINCT " + Table2 + ".moneyid " +
                @" FROM " + Table1 + " JOIN " + Table2 + " ON " + Table1 + ".moneyid = " + Table2 + ".moneyid " +
                @" WHERE " + Table2 + ".theInvoiceId = " + invoiceId + (logid > 0L ? " AND " + Table1 + ".logid = '" + logid + "' " : " ")
                + (justinv ? " AND " + Table1 + ".moneytype LIKE 'Invoice%' " : "") +
                " Limit 1";

            // The reader is closed before retreiveMoney because the same command and connection
            // run the next query, and a second reader cannot open while this one is still open.
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                long moneyID;
                moneyID = reader.GetInt64(0);
                reader.Close();
                ret = retreiveMoney(moneyID, cmd1, Table1, Table2, logid);
            }
            else
            {
                reader.Close();
            }

            return ret;
        }

    }
}
