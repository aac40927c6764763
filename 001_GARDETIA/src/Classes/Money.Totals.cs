/*
 * Builds and runs MySQL queries over money header records and their moneydet detail rows, both to
 * list transactions in a date range and to total amounts by detail kind, account, employee or
 * period. Every query method works through the shared static command MySQLClass.cmd1. Each one
 * sets named parameters through SetParam, overwrites CommandText, appends optional filters in
 * order, and then reads the result with a data reader or adapter. Parameters stay on cmd1 between
 * calls, so SetParam updates a value in place rather than adding the name again. The total methods
 * swallow database errors and return their default strings, and MoneyBetween shows the error in a
 * message box and returns the table as it stands.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using static GARDETIA.Global.Enums;
namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Updates the parameter's value when the shared command already carries this name and adds
        /// it otherwise. This lets every method below set the same names again on later calls
        /// without adding a second copy.
        /// </summary>
        private static void SetParam(MySqlCommand cmd, string name, object value)
        {
            if (cmd.Parameters.Contains(name))
                cmd.Parameters[name].Value = value;
            else
                cmd.Parameters.AddWithValue(name, value);
        }

        /// <summary>
        /// Returns one row per money record, newest id first, with type, statement, manual number,
        /// user, project, value, currency, date and optional note and account columns. Condition is
        /// inserted as-is right after WHERE and is followed directly by IF(...), so it must be
        /// empty or end with a connective such as AND. InOutIdx 1 and 2 keep only MoneyIn or
        /// MoneyOut, and 3 to 6 add a SubValue column with a per-record sum.
        /// </summary>
        public static async System.Threading.Tasks.Task<DataTable> MoneyBetween(string Condition, string ProjectId, string UserId, int InOutIdx, DateTime start, DateTime end, bool includeSearch = true, string type = "", bool showNote = true, string SearchNotes = "")
        {

            // When SearchNotes is non-blank, this builds an extra OR term that matches the whole
            // search text against the manual number. It only reaches the query inside the
            // note-search group built further down, so it has no effect unless at least one word
            // survives StringChange.
            var searchnotes1 = string.IsNullOrWhiteSpace(SearchNotes) ? "" : "" + " OR IF(theinvoiceid != 0, Manualid,monayhand) LIKE CONCAT('%', @mnSearch, '%') ";
            // The parameter is always set, even to an empty string, so @mnSearch never keeps a
            // value left over from an earlier call on cmd1.
            SetParam(MySQLClass.cmd1, "@mnSearch", SearchNotes ?? "");

            // ManualNumber is the invoice's Manualid when the detail row references an invoice
            // (theinvoiceid nonzero), otherwise monayhand, and an empty string when that is null.
            var columnsstr = ",CAST(IFNULL(IF(theinvoiceid != 0, Manualid,monayhand),'') AS CHAR(10000)) AS 'ManualNumber' ";
            var CNewLine = Environment.NewLine;


            string accJoinCondition = "", accCondition = "", accCols = "";
            if (type.StartsWith("InOut") || type.StartsWith("All"))
            {
                // The derived table picks the detail row that names each record's account. For
                // invoice types that is the row with moneydettype '1', for MoneyIn and ImptMoney
                // the row with detid 1, and for the rest detid 2. Because it is an inner join over
                // the listed money types only, records of any other type drop out of the result
                // when the account columns are requested.
                accJoinCondition = @"
                     JOIN (SELECT ac.*,m.moneyid
                     FROM moneydet AS d JOIN money AS m ON m.moneyid = d.moneyid 
                     JOIN accounts AS ac ON ac.accountid = theaccountid 
                     WHERE IF(m.moneytype LIKE 'Invoice%',d.moneydettype = '1',IF(m.moneytype = 'MoneyIn' || m.moneytype = 'ImptMoney',d.detid = 1 ,d.detid = 2)) 
                     AND (moneytype = 'Conversion' || m.moneytype = 'ByHand' || m.moneytype = 'MoneyIn' || m.moneytype = 'MoneyOut' || m.moneytype LIKE 'Invoice%' || m.moneytype = 'ImptMoney') 
                     ) AS acc ON acc.moneyid = money.moneyid
                "+ CNewLine;
                columnsstr += ",IFNULL(acc.accountstring,'') AS 'Account' ";
                // The contact, attendance and email columns take their headers from getLangStr, so
                // the column names in the returned table depend on the current language strings.
                accCols += $",IFNULL(acc.accounttels,'') AS '{Functions.getLangStr("OtherContact")}',IFNULL(acc.worktime,'') AS '{Functions.getLangStr("AttendanceTime")}',IFNULL(acc.email,'') AS '{Functions.getLangStr("Email")}' ";

                // The text after the prefix names the account filter. For example, "InOut 12"
                // becomes Substring(5), which is " 12", and then "12" after Trim. "All" alone
                // gives an empty string and no filter.
                var accountType = type.Substring(type.StartsWith("InOut") ? 5 : 3).Trim();
                if (!string.IsNullOrWhiteSpace(accountType))
                {
                    SetParam(MySQLClass.cmd1, "@mnAccType", accountType);
                    // RetreiveAccountType returns a numeric string that int.Parse converts. For a
                    // Parent account the filter matches every account whose parentid starts with
                    // the given value; for any other type it needs an exact accountid match.
                    accCondition = int.Parse(Accounts.RetreiveAccountType(accountType)) == (Int32)(AccountType.Parent) ? " AND IFNULL(acc.parentid,'') LIKE CONCAT(@mnAccType, '%') " : " AND IFNULL(acc.accountid,'') = @mnAccType ";
                }

            }

            // TotalCol stays empty for InOutIdx values outside 3 to 6, and that also leaves the
            // SubValue column out of the SELECT list.
            string TotalCol = "";

            // Each branch joins a per-record sum of (moneypos - moneyneg) / CurrVal over one kind
            // of detail row, made absolute, with HAVING sm != 0. The inner join therefore keeps
            // only records that have a nonzero amount of that kind. Index 3 sums cash rows with
            // detid 1; for example, pos 500, neg 0 and CurrVal 5 give sm 100.
            if (InOutIdx == 3) {
                TotalCol = " JOIN " +
                           " (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid "+
                           " JOIN currency AS crr ON  money.CurrId = crr.CurrId " +
                           " WHERE moneydettype = 'Cash' AND detid= '1' "+ CNewLine + " GROUP BY money.moneyid HAVING sm != 0) AS subSum ON subSum.moneyid = money.moneyid";
            }
            else if (InOutIdx == 4)
            {
                // Index 4 sums discount rows with detid 5.
                TotalCol = " JOIN " +
                           " (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid "+
                           " JOIN currency AS crr ON  money.CurrId = crr.CurrId" +
                           " WHERE moneydettype = 'DisCount' AND detid= '5' "+ CNewLine + " GROUP BY money.moneyid HAVING sm != 0) AS subSum ON subSum.moneyid = money.moneyid";
            }
            else if (InOutIdx == 5)
            {
                // Index 5 sums both check kinds: Checks with detid 3 and ChecksP with detid 7.
                TotalCol = " JOIN " +
                           " (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid "+
                           " JOIN currency AS crr ON  money.CurrId = crr.CurrId" +
                           " WHERE (moneydettype = 'Checks' AND detid= '3') OR (moneydettype = 'ChecksP' AND detid= '7') "+ CNewLine + " GROUP BY money.moneyid HAVING sm != 0) AS subSum ON subSum.moneyid = money.moneyid";
            }
            else if (InOutIdx == 6)
            {
                // Index 6 combines the cash, check and discount kinds into one sum. The type list
                // and detid list are matched separately, not as pairs.
                TotalCol = " JOIN " +
                           " (SELECT money.moneyid,ABS(SUM((moneypos-moneyneg)/money.CurrVal) )AS sm FROM moneydet JOIN money ON moneydet.moneyid = money.moneyid " +
                           " JOIN currency AS crr ON  money.CurrId = crr.CurrId" +
                           " WHERE moneydettype in ('Cash','Checks', 'ChecksP', 'DisCount') AND detid in ('1','3','5','7') " + CNewLine + " GROUP BY money.moneyid HAVING sm != 0) AS subSum ON subSum.moneyid = money.moneyid";
            }

            MySqlCommand cmd = MySQLClass.cmd1;
            // Value takes the single grouped row's MoneyPos/CurrVal for Invoice_S and Invoice_RB
            // and the sum over all grouped detail rows for other types, rounded to one decimal. In
            // the WHERE clause, invoice records keep their dofaabox rows; Invoice_S and Invoice_RB
            // otherwise keep only rows with moneydettype '1', and other invoice types keep every
            // row. Inactive records and records with monayHand '***' are excluded. The date filter
            // applies only when includeSearch is true and compares dates only, including both
            // ends.
            cmd.CommandText = " SELECT money.MoneyId as '#', IF(MoneyType = 'ByHand','"+ Functions.getLangStr("ByHand") + "','') as 'Type'," + CNewLine + 
                              "MoneyType, IF(MoneyString LIKE 'سند قبض' || MoneyString LIKE 'سند صرف',CONCAT(MoneyString,' "+ Functions.getLangStr("Number") + " ',TYPECNTR,' '),MoneyString) as 'Statement'" + CNewLine +
                            columnsstr +
                            ", UserString as 'User', ProjectString as 'Project'," + CNewLine +
                            (!string.IsNullOrWhiteSpace(TotalCol) ? "subSum.sm as 'SubValue' ," : "") + CNewLine +
                            " round (IF(MoneyType = '"+Enums.MoneyType.Invoice_S+"' || MoneyType = '"+Enums.MoneyType.Invoice_RB + "',(MoneyPos/money.CurrVal),Sum(MoneyPos/money.CurrVal)) , 1) as 'Value'," + CNewLine +
                            "crr.CurrString AS 'Currency',DATE_FORMAT(MoneyDate, '%Y-%m-%d') as 'Date',moneydet.theinvoiceid" + CNewLine +
                            (showNote ? ", moneynotes2 as 'Note'" : "")  + CNewLine +
                            " ,money.CurrVal as '"+Functions.getLangStr("CurrVal") + "' " + CNewLine +
                            accCols +
                            " " + CNewLine +
                            " FROM money join projects on ProjectId = MoneyPrjId " + CNewLine +
                            " JOIN moneydet on money.MoneyId = moneydet.MoneyID " + CNewLine +
                            " JOIN users ON UserId = MoneyUserId " + CNewLine +
                            " JOIN currency AS crr ON  money.CurrId = crr.CurrId " + CNewLine +
                            " LEFT JOIN invoices as ii ON invoiceid = theinvoiceid " +
                            TotalCol + CNewLine +
                            accJoinCondition + CNewLine +
                            " WHERE " + Condition +
                            " IF(money.moneytype LIKE 'Invoice%',IF(moneydettype LIKE 'dofaabox%',TRUE,IF(money.moneytype LIKE 'Invoice_S' || money.moneytype LIKE 'Invoice_RB',moneydet.moneydettype = '1', moneydet.moneydettype = moneydet.moneydettype)),TRUE) AND money.isActive = 'Y' and monayHand != '***' " + CNewLine
                            + (InOutIdx == 1 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyIn + "' " : InOutIdx == 2 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyOut + "' " : "")
                            + (includeSearch ? " AND DATE(MoneyDate) BETWEEN DATE('" + start.ToString(HelperVars.DateTimeFormat) + "') AND DATE('" + end.ToString(HelperVars.DateTimeFormat) + "') " : " ") + accCondition 
                            + CNewLine;

            // An empty ProjectId or "0" means every project, so no filter is added.
            if (!ProjectId.Equals("") && !ProjectId.Equals("0"))
            {
                SetParam(MySQLClass.cmd1, "@mnPrjId", ProjectId);
                MySQLClass.cmd1.CommandText += " AND money.MoneyPrjId = @mnPrjId " + CNewLine;
            }
            // Each space-separated word that is non-empty after StringChange gets its own
            // parameter, @mnNote plus its split index. All words must appear in moneynotes1, or
            // all in moneynotes2, or the whole text in the manual number. For example, "ab cd"
            // gives (n1 like %ab% and n1 like %cd%) OR (n2 like %ab% and n2 like %cd%) OR the
            // manual-number term. SearchNotes is reused as the accumulator because @mnSearch
            // already holds the original text.
            var searchNotes = SearchNotes.Split(' ');
            SearchNotes = "";
            var cond2 = "";
            var field1 = "moneynotes1";
            var field2 = "moneynotes2";
            var s = "";
            for (int i = 0; i < searchNotes.Length; i++)
            {
                if (!searchNotes[i].Equals(""))
                {
                    s = FunctionsClass.StringChange(searchNotes[i]);
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        var noteParam = "@mnNote" + i;
                        SetParam(MySQLClass.cmd1, noteParam, s);
                        SearchNotes += " " + field1 + " like CONCAT('%', " + noteParam + ", '%') and ";
                        cond2 += " " + field2 + " like CONCAT('%', " + noteParam + ", '%') and ";

                    }
                }
            }


            if (!string.IsNullOrWhiteSpace(SearchNotes))
            {
                // Every fragment ends in " and ", so cutting four characters removes the trailing
                // "and " and leaves a space.
                SearchNotes = SearchNotes.Substring(0, SearchNotes.Length - 4);
                cond2 = cond2.Substring(0, cond2.Length - 4);
                MySQLClass.cmd1.CommandText += " AND ( " + SearchNotes + " OR " + cond2 +" "+ searchnotes1+" )";
            }

            // As with projects, an empty UserId or "0" means every user.
            if (!UserId.Equals("") && !UserId.Equals("0"))
            {
                SetParam(MySQLClass.cmd1, "@mnUserId", UserId);
                MySQLClass.cmd1.CommandText += " AND MoneyUserId = @mnUserId " + CNewLine;
            }
            
            // Conversion records are kept only when fileid equals moneyid + 1; records of every
            // other type pass this condition unchanged.
            MySQLClass.cmd1.CommandText += " AND IF(moneytype LIKE 'Conversion',money.moneyid + 1 = fileid,TRUE) " + CNewLine;
            // Each privilege flag that is not "T" adds a condition on the joined invoice's type.
            // For the Buy, ReturnBuy, ReturnSell and Machine checks, IFNULL lets records with no
            // invoice pass.
            MySQLClass.cmd1.CommandText += (HelperVars.PrivilegesTable["Invoices-SeeBuy"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'Buy' ")+CNewLine +  
                                        (HelperVars.PrivilegesTable["Invoices-SeeReturnBuy"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'ReturnBuy' ")+CNewLine +  
                                        (HelperVars.PrivilegesTable["Invoices-SeeSell"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'Sell') <> '' ") +  CNewLine +
                                        (HelperVars.PrivilegesTable["Invoices-SeeReturnSell"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'ReturnSell' ")+CNewLine +  
                                        (HelperVars.PrivilegesTable["Invoices-SeeMachine"].ToString() == "T" ? "" : " AND IFNULL(ii.InvoiceType,'') <> 'Machine' ")+CNewLine ;

            // Grouping by MoneyId collapses the joined detail rows into one row per record, which
            // is why Value sums over the group for non-invoice types.
            MySQLClass.cmd1.CommandText += " Group By money.MoneyId ORDER BY money.MoneyId DESC;" + CNewLine;
            DataTable dt = new DataTable();
            try
            {
                // A failure is shown in a message box instead of being thrown, and the caller
                // still receives dt.
                await new MySqlDataAdapter(MySQLClass.cmd1).FillAsync(dt);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return dt;
        }

        /// <summary>
        /// Returns the summed raw MoneyPos, without CurrVal conversion, as text formatted by MySQL
        /// FORMAT to one decimal with thousands separators; for example, 1234.56 becomes "1,234.6".
        /// The default "0.0" is kept when no row is read or an error occurs. Condition has the same
        /// trailing-connective rule as MoneyBetween, and moneyid is a comma-separated id list
        /// placed inside IN (...).
        /// </summary>
        public static string TotalInOutMoneyBetween(string Condition, string ProjectId, string UserId, int InOutIdx, DateTime start, DateTime end, string type,string moneyid)
        {
            string value = "0.0";

            string accJoinCondition = "";
            if (type.StartsWith("InOut") || type.StartsWith("All"))
            {
                var accType = type.Substring(type.StartsWith("InOut") ? 5 : 3).Trim();
                if (!accType.Equals(""))
                {
                    var t = Accounts.RetreiveAccountType(accType);
                    SetParam(MySQLClass.cmd1, "@mnAccType", accType);
                    // A correlated subquery takes the account on the first matching detail row,
                    // its accountid or, for a Parent account, its parentid, and compares it for
                    // exact equality. Unlike MoneyBetween, a Parent filter here matches the parent
                    // id itself, not a prefix, and ImptMoney is not among the listed types.
                    accJoinCondition = " AND IFNULL((SELECT " + (int.Parse(t) != (Int32)(AccountType.Parent) ? " ac.accountid " : " ac.parentid ")  +Environment.NewLine+
                        " FROM moneydet AS d JOIN money AS m ON m.moneyid = d.moneyid " + Environment.NewLine
                         + " JOIN accounts AS ac ON ac.accountid = theaccountid " + Environment.NewLine
                         + " WHERE IF(m.moneytype LIKE 'Invoice%',d.moneydettype = '1',IF(m.moneytype = 'MoneyIn',d.detid = 1 ,d.detid = 2)) " + Environment.NewLine
                         + " AND (moneytype = 'Conversion' || m.moneytype = 'ByHand' || m.moneytype = 'MoneyIn' || m.moneytype = 'MoneyOut' || m.moneytype LIKE 'Invoice%') " + Environment.NewLine
                         + " AND m.moneyid = money.moneyid LIMIT 1),'') = @mnAccType " + Environment.NewLine;
                }
            }

            MySqlCommand cmd = MySQLClass.cmd1;
            cmd.CommandText =  " SELECT IFNULL(FORMAT (Sum(MoneyPos) , 1),'0.0') as 'القيمة' " + Environment.NewLine +
                            " FROM money JOIN projects on ProjectId = MoneyPrjId " + Environment.NewLine +
                            " JOIN moneydet on money.MoneyId = moneydet.MoneyID " + Environment.NewLine +
                            " JOIN users ON UserId = MoneyUserId " + Environment.NewLine +
                            " JOIN currency AS crr ON money.CurrId = crr.CurrId " + Environment.NewLine +
                            " WHERE " + Condition +
                            " money.isActive = 'Y' AND monayHand != '***' " + Environment.NewLine
                            + (string.IsNullOrWhiteSpace(moneyid) ? " " : " AND money.moneyid IN (" + moneyid + ") ") + Environment.NewLine
                            + (InOutIdx == 1 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyIn + "' " : InOutIdx == 2 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyOut + "' " : "") + Environment.NewLine
                            + " AND DATE(MoneyDate) BETWEEN DATE('" + start.ToString(HelperVars.DateTimeFormat) + "') AND DATE('" + end.ToString(HelperVars.DateTimeFormat) + "') " + Environment.NewLine
                            + accJoinCondition + Environment.NewLine;

            if (!ProjectId.Equals("") && !ProjectId.Equals("0"))
            {
                SetParam(MySQLClass.cmd1, "@mnPrjId", ProjectId);
                MySQLClass.cmd1.CommandText += " AND money.MoneyPrjId = @mnPrjId " + Environment.NewLine;
            }
            if (!UserId.Equals("") && !UserId.Equals("0"))
            {
                SetParam(MySQLClass.cmd1, "@mnUserId", UserId);
                MySQLClass.cmd1.CommandText += " AND MoneyUserId = @mnUserId " + Environment.NewLine;
            }

            // The reader is closed in finally so that cmd1's connection can run the next command;
            // a MySQL connection allows only one open reader at a time.
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    value = dr.GetValue<string>(0);
                }
            }
            catch { }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            return value;
        }

        /// <summary>
        /// Sums MoneyPos per detail type and reports cash, checks and discount separately through
        /// the out parameters, returning their total as text. For example, Cash "100.0", Checks 50
        /// and ChecksP 25 give checks "75", and with discount "10.0" the result is "185". All
        /// outputs start at "0.0", so a missing type stays zero.
        /// </summary>
        public static string TotalInOutMoneyBetween(string Condition, string ProjectId, string UserId, int InOutIdx, DateTime start, DateTime end, string type,out string cash, out string checks, out string discount)
        {
            string value = "0.0";

            string accJoinCondition = "";
            cash = discount = checks= "0.0";
            if (type.StartsWith("InOut") || type.StartsWith("All"))
            {
                var accType = type.Substring(type.StartsWith("InOut") ? 5 : 3).Trim();
                if (!accType.Equals(""))
                {
                    SetParam(MySQLClass.cmd1, "@mnAccType", accType);
                    // This account filter always compares accountid, even for Parent accounts. It
                    // considers only MoneyIn, MoneyOut and invoice records, and its subquery has
                    // no LIMIT.
                    accJoinCondition = " AND IFNULL((SELECT ac.accountid " +
                        " FROM moneydet AS d JOIN money AS m ON m.moneyid = d.moneyid "
                        + " JOIN accounts AS ac ON ac.accountid = theaccountid "
                        + " WHERE IF(m.moneytype LIKE 'Invoice%',d.moneydettype = '1',IF(m.moneytype = 'MoneyIn',d.detid = 1 ,d.detid = 2)) "
                        + " AND (m.moneytype = 'MoneyIn' || m.moneytype = 'MoneyOut' || m.moneytype LIKE 'Invoice%') "
                        + " AND m.moneyid = money.moneyid),'') = @mnAccType ";
                }
            }

            MySqlCommand cmd = MySQLClass.cmd1;
            cmd.CommandText = "Select moneydettype, IFNULL(FORMAT (SUM(MoneyPos) , 1),'0.0') AS 'القيمة' " +
                    " FROM money join projects on ProjectId = MoneyPrjId join moneydet on money.MoneyId = moneydet.MoneyID "+
                    "JOIN users ON UserId = MoneyUserId "+
                    "JOIN currency AS crr ON  money.CurrId = crr.CurrId "+
                    " WHERE " + Condition +
                    " money.isActive = 'Y' and monayHand != '***' " +
                    (InOutIdx == 1 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyIn + "' " : InOutIdx == 2 ? " AND money.moneytype = '" + Enums.MoneyType.MoneyOut + "' " : "")+
                    " AND DATE(MoneyDate) BETWEEN DATE('" + start.ToString(HelperVars.DateTimeFormat) + "') AND DATE('" + end.ToString(HelperVars.DateTimeFormat) + "') " + accJoinCondition;

            if (!ProjectId.Equals("") && !ProjectId.Equals("0"))
            {
                SetParam(MySQLClass.cmd1, "@mnPrjId", ProjectId);
                MySQLClass.cmd1.CommandText += " AND money.MoneyPrjId = @mnPrjId ";
            }
            if (!UserId.Equals("") && !UserId.Equals("0"))
            {
                SetParam(MySQLClass.cmd1, "@mnUserId", UserId);
                MySQLClass.cmd1.CommandText += " AND MoneyUserId = @mnUserId ";
            }
            
            // Grouping by moneydettype yields at most one row per detail type. Types other than
            // Cash, Checks, ChecksP and DisCount are read but ignored.
            MySQLClass.cmd1.CommandText += " GROUP BY moneydettype;";
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                double chks = 0.0;
                while (dr.Read())
                {
                    var type1 = dr.GetValue<string>(0);
                    if (type1 == "Cash")
                    {
                        cash = dr.GetValue<string>(1);
                    }
                    else if (type1 == "Checks" || type1 == "ChecksP")
                    {
                        // The two check kinds are added as doubles because both must contribute to
                        // one checks total.
                        chks += dr.GetDouble(1);
                    }
                    else if (type1 == "DisCount")
                    {
                        discount =  dr.GetValue<string>(1);
                    }
                    

                }

                checks= chks.ToString();
                // The return value is set only after every row has been read. If anything throws,
                // the method returns "0.0", while the out values keep whatever was assigned before
                // the error.
                value = (double.Parse(cash) + double.Parse(discount) + double.Parse(checks)).ToString()   ;

            }
            catch { }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            return value;
        }

        /// <summary>
        /// Returns the absolute net (sum of moneypos minus sum of moneyneg) for one account and
        /// money type, as text. Optional filters narrow it by detail type, a single money id and a
        /// date range. With divide, each amount is first divided by the record's currval. Because
        /// of ABS the sign is lost: pos 300 and neg 500 give 200. The default "0" is returned when
        /// nothing is read or an error occurs.
        /// </summary>
        public static string TotalInOutMoney(string AccId,string type, string dettype = "",bool withcheck = false,bool divide=false,string from = "",string to = "", string moneyid = "")
        {
            var value = "0";

            if (!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to))
            {
                SetParam(MySQLClass.cmd1, "@mnFrom", from);
                SetParam(MySQLClass.cmd1, "@mnTo", to);
                // When both bounds are given, from is reused to hold the date clause that is
                // appended at the end, with both ends included.
                from = " AND m.moneydate BETWEEN Date(@mnFrom) AND Date(@mnTo) ";
            }
            // These parameters are set on every call, even when the query does not use them, so no
            // stale value from an earlier call stays under these names.
            SetParam(MySQLClass.cmd1, "@mnType", type ?? "");
            SetParam(MySQLClass.cmd1, "@mnAccId", AccId ?? "");
            SetParam(MySQLClass.cmd1, "@mnDetType", dettype ?? "");
            SetParam(MySQLClass.cmd1, "@mnMoneyId", moneyid ?? "");
            
            MySQLClass.cmd1.CommandText = " SELECT IFNULL(ABS(SUM(mdet.moneypos " + (divide? " / m.currval " : "")+ ")-SUM(mdet.moneyneg " + (divide ? " / m.currval " : "") + ")),0) " +
            " FROM money as m join moneydet as mdet "+
            " ON m.moneyid = mdet.moneyid "+
            " WHERE m.moneytype = @mnType "+
            " AND mdet.theaccountid = @mnAccId "
            +(string.IsNullOrWhiteSpace(dettype) ? " " : " AND moneydettype = @mnDetType ")
            + (string.IsNullOrWhiteSpace(moneyid) ? " " : " AND m.moneyid = @mnMoneyId ")
            + (withcheck ? " " : " AND checks ='0' ") + from
            +" ; ";

            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    value = dr.GetValue<string>(0);
                }
            }
            catch { }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            return value;
        }

        /// <summary>
        /// Computes the same absolute net as TotalInOutMoney for every employee at once, grouping
        /// detail rows by the EmployeeId of their account. It returns a map from employee id text
        /// to amount. If a read fails, the rows read before the error are returned.
        /// </summary>
        public static Dictionary<string, double> TotalInOutMoneyEmpId(string type, string dettype = "", bool withcheck = false, bool divide = false, string from = "", string to = "", string moneyid = "")
        {
            var value = new Dictionary<string, double>();

            if (!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to))
            {
                SetParam(MySQLClass.cmd1, "@mnFrom", from);
                SetParam(MySQLClass.cmd1, "@mnTo", to);
                from = " AND m.moneydate BETWEEN Date(@mnFrom) AND Date(@mnTo) ";
            }
            SetParam(MySQLClass.cmd1, "@mnType", type ?? "");
            SetParam(MySQLClass.cmd1, "@mnDetType", dettype ?? "");
            SetParam(MySQLClass.cmd1, "@mnMoneyId", moneyid ?? "");

            MySQLClass.cmd1.CommandText = " SELECT acc.EmployeeId,IFNULL(ABS(SUM(mdet.moneypos " + (divide ? " / m.currval " : "") + ")-SUM(mdet.moneyneg " + (divide ? " / m.currval " : "") + ")),0) " +
            " FROM money as m join moneydet as mdet " +
            " ON m.moneyid=mdet.moneyid " +
            " JOIN accounts AS acc ON mdet.theaccountid = acc.accountid " +
            " WHERE m.moneytype = @mnType "
            + (string.IsNullOrWhiteSpace(dettype) ? " " : " AND moneydettype = @mnDetType ")
            + (string.IsNullOrWhiteSpace(moneyid) ? " " : " AND m.moneyid = @mnMoneyId ")
            + (withcheck ? " " : " AND checks ='0' ") + from
            + " Group By acc.EmployeeId; ";

            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                while (dr.Read())
                {
                    // A key that is already present is overwritten, so the last row read for that
                    // id wins.
                    if (value.ContainsKey(dr.GetValue<string>(0)))
                    {
                        value[dr.GetValue<string>(0)] = dr.GetDouble(1);
                    }
                    else
                    {
                        value.Add(dr.GetValue<string>(0), dr.GetDouble(1));
                    }
                }
            }
            catch { }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            return value;
        }

        /// <summary>
        /// Returns the absolute net for an account outside a period: from keeps dates strictly
        /// before it, and to keeps dates strictly after it. When both are given, both conditions
        /// apply to the same row. An empty type drops the money-type filter, and on failure or no
        /// row the result is an empty string rather than "0".
        /// </summary>
        public static string PrevMoney(string AccId, string type, string from,string to, bool withcheck = false, bool divide=false,bool RemoveInvoices = false)
        {
            var value = "";

         
            

            if (!string.IsNullOrWhiteSpace(to))
            {
                SetParam(MySQLClass.cmd1, "@mnTo", to);
                to = " AND date(m.moneydate) > Date(@mnTo) ";
            }
            if (!string.IsNullOrWhiteSpace(from))
            {
                SetParam(MySQLClass.cmd1, "@mnFrom", from);
                from = " AND date(m.moneydate) < Date(@mnFrom) ";
            }
            SetParam(MySQLClass.cmd1, "@mnType", type ?? "");
            SetParam(MySQLClass.cmd1, "@mnAccId", AccId ?? "");


            MySQLClass.cmd1.CommandText = " SELECT IFNULL(ABS(SUM(mdet.moneypos " + (divide ? " / m.currval " : "") + ")-SUM(mdet.moneyneg " + (divide ? " / m.currval " : "") + ")),0) " +
            " FROM money as m join moneydet as mdet " +
            " ON m.moneyid = mdet.moneyid " +
            " WHERE " + (type!="" ? " m.moneytype = @mnType AND " : " ") +
            " mdet.theaccountid = @mnAccId "
            + (withcheck ? " " : " AND checks ='0' ") +
            from + to
            + " ; ";

            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                {
                    value = dr.GetValue<string>(0);
                }
            }
            catch { }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            return value;
        }

        


         /// <summary>
         /// Loads this record's detail rows through MoneyDet using its MoneyId. Table1 and logid
         /// choose which table and log entry are read.
         /// </summary>
         private List<MoneyDet> retreiveMoneyDetList(MySqlCommand cmd1, string Table1 = "moneydet", Int64 logid = 0)
        {
            return MoneyDet.retreiveMoneyDetList(this.MoneyId, cmd1, Table1, logid);
        }

        /// <summary>
        /// Loads the check rows attached to this record's MoneyId from the given table and log
        /// entry.
        /// </summary>
        private List<Check> RetreiveCheckList(MySqlCommand cmd1, string table = "checksdet", Int64 logid = 0)
        {
            return Check.GetChecksByMoneyID(this.MoneyId, cmd1, table, logid);
        }

        public void AddDetail(MoneyDet det)
        {
            // Stamping MoneyId ties the detail to this record. A detail added before MoneyId is
            // assigned keeps the old id.
            det.MoneyId = this.MoneyId;
            this.MoneyDetailList.Add(det);
        }


        /// <summary>
        /// Finds the first money id whose detail rows reference the invoice, optionally within one
        /// log entry and, when justinv is set, only among invoice-type records, and then loads that
        /// full record. It returns null when no such record exists. It uses the given command or
        /// the shared cmd1 and leaves the command's parameters unchanged.
        /// </summary>
        public static Money getMoneyFromInvoiceId(Int64 invoiceId, MySqlCommand cmd1 = null, string Table1 = "money", string Table2 = "moneydet", Int64 logid = 0, bool justinv = true)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            Money money = null;

            cmd1.CommandText = $" SELECT DISTINCT {Table2}.moneyid " +
                               $" FROM {Table1} JOIN {Table2} ON {Table1}.moneyid = {Table2}.moneyid " +
                               $" WHERE {Table2}.theInvoiceId = " + invoiceId + (logid > 0 ? " AND " + Table1 + ".logid = '" + logid + "' " : " ") + (justinv ? " AND " + Table1 + ".moneytype LIKE 'Invoice%' " : "") +
                               $" Limit 1";

            // The reader is closed before retreiveMoney runs, because that call reuses the same
            // command and connection, which cannot have a second open reader.
            MySqlDataReader dr = cmd1.ExecuteReader();
            if (dr.Read())
            {
                Int64 moneyId = dr.GetInt64(0);
                dr.Close();
                money = retreiveMoney(moneyId, cmd1, Table1, Table2, logid);
            }
            else
            {
                dr.Close();
            }

            

            return money;
        }
    }
}
