/*
 * Loads money vouchers with their detail and check lists from MySQL, builds report tables from
 * grouped money queries, and answers small lookups such as the next per-type counter or the
 * Android data window. Most methods share MySQLClass.cmd1, and the parameterised ones clear its
 * parameters before binding their own and again after reading. The list loaders map each row by
 * column position into a Money object, close the reader, then reuse the same command for
 * per-voucher detail and check queries. The export methods take their day window from a profile
 * option or a system option and bind comma-separated ids through AddIdParameters.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {
        #region Functions
        /// <summary>
        /// Returns active vouchers whose type starts with MoneyType and that are dated on
        /// MoneyDate's calendar day, optionally limited to one project, each with its detail and
        /// check lists loaded. With MoneyType "Invoice", rows typed "Invoice_S" and "Invoice_B"
        /// both match, because the value is used as a LIKE prefix.
        /// </summary>
        public static List<Money> GetMoneyByTypeAndMDate(string MoneyType, string MoneyDate, MySqlCommand cmd1 = null, string prj = "")
        {
            var RSS = new List<Money>();

            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            // Clearing first drops parameters left by the previous query on this command, so only
            // the three parameters below are bound.
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@MoneyTypeVal", MoneyType ?? "");
            cmd1.Parameters.AddWithValue("@MoneyDateVal", MoneyDate ?? "");
            cmd1.Parameters.AddWithValue("@PrjVal", prj ?? "");
            // The project clause is added only when prj has text; a blank prj leaves @PrjVal bound
            // but unused, and no project filter applies. Date() on both sides compares calendar
            // days, so the time part of MoneyDate is ignored.
            cmd1.CommandText = "SELECT * FROM money WHERE MoneyType LIKE CONCAT(@MoneyTypeVal, '%') and Date(MoneyDate) = date(@MoneyDateVal) " +
                                   (string.IsNullOrWhiteSpace(prj) ? " " : " AND MoneyPrjId = @PrjVal ") + " AND isActive='Y';";

            // Columns are read by position, so this mapping depends on the column order that
            // SELECT * returns for the money table: fourteen columns, with MoneyId at index 0 and
            // FileId at index 13.
            var Reader = cmd1.ExecuteReader();
            while (Reader.Read())
            {
                var M = new Money();
                var idd = 0;
                M.MoneyId = Reader.GetInt64(idd++);
                M.MoneyType = Reader.GetValue<string>(idd++);
                M.MoneyString = Reader.GetValue<string>(idd++);
                M.MoneyDate = Reader.GetDateTime(idd++);
                M.MoneyInsertDate = Reader.GetDateTime(idd++);
                M.CurrId = Reader.GetInt32(idd++);
                M.CurrVal = Reader.GetDouble(idd++);
                M.MoneyUserId = Reader.GetInt32(idd++);
                M.TypeCNTR = Reader.GetInt32(idd++);
                M.MoneyNotes1 = Reader.GetValue<string>(idd++);
                M.MoneyNotes2 = Reader.GetValue<string>(idd++);
                M.MoneyHand = Reader.GetValue<string>(idd++);
                M.MoneyPrjId = Reader.GetInt64(idd++);
                M.FileId = Reader.GetInt64(idd++);
                // The query already filters on isActive='Y', so the flag is set rather than read.
                M.isActive = 'Y';
                RSS.Add(M);
            }
            // The reader is closed before the loop below, which reuses the same command for the
            // detail queries; the connection cannot run another command while this reader is open.
            Reader.Close();
            cmd1.Parameters.Clear();

            // Each voucher costs two more round trips, one for its moneydet rows and one for its
            // checksdet rows, so N vouchers mean 2N extra queries.
            for (int i = 0; i < RSS.Count; i++)
            {
                RSS[i].MoneyDetailList = RSS[i].retreiveMoneyDetList(cmd1, "moneydet");
                RSS[i].CheckDetailList = RSS[i].RetreiveCheckList(cmd1, "checksdet");
            }

            return RSS;
        }
        /// <summary>
        /// Builds a report of one user's receipt and payment vouchers in a date range: one row per
        /// voucher with a running row number, the detail account name, one of two Arabic labels
        /// chosen by MoneyIn versus MoneyOut, and the summed MoneyNeg of its details.
        /// </summary>
        public static DataTable UserMoney(string UserId, string from, string to)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", from ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", to ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@UserIdVal", UserId ?? "");
            // The cross join with (SELECT @row_number:=0) resets the session variable at the start
            // of each run, so C1 counts 1, 2, 3 in the output. Details with MoneyNeg 0 are dropped
            // before summing; with details of 0, 250 and 100, the voucher's C4 is 350.
            MySQLClass.cmd1.CommandText =
                @" SELECT  (@row_number:=@row_number + 1) AS 'C1',acc.`AccountString` AS 'C2',IF(m.`moneytype` = 'MoneyIn','قبض','صرف') AS 'C3',SUM(mdet.`MoneyNeg`) AS 'C4'  " + Environment.NewLine +
                @" FROM money AS m JOIN moneydet AS mdet ON mdet.MoneyId = m.MoneyId  " + Environment.NewLine +
                @" JOIN accounts AS acc  ON acc.accountid = mdet.`theAccountId` " + Environment.NewLine +
                @"  " + Environment.NewLine +
                @" ,(SELECT @row_number:= 0) AS temp  " + Environment.NewLine +
                @" WHERE DATE(m.`MoneyDate`) BETWEEN DATE(@FromDate) AND DATE(@ToDate)   " + Environment.NewLine +
                @" AND (m.`MoneyType` = 'MoneyIn' || m.`MoneyType` = 'MoneyOut') AND mdet.moneyneg != 0 " + Environment.NewLine +
                @" AND m.moneyuserid = @UserIdVal " + Environment.NewLine +
                @" GROUP BY m.moneyid " + Environment.NewLine +
                @" ORDER BY m.moneyid;";

            // The adapter runs the shared command and fills a fresh table; parameters are cleared
            // afterwards so the next user of cmd1 starts empty.
            MySqlDataAdapter DA = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable DT = new DataTable();
            DA.Fill(DT);
            MySQLClass.cmd1.Parameters.Clear();

            return DT;
        }
        /// <summary>
        /// Uses the same range and user filter as UserMoney, but sums MoneyPos instead of MoneyNeg,
        /// drops details with MoneyPos 0, and groups by account, so each row totals one account
        /// across all of the user's vouchers in the range.
        /// </summary>
        public static DataTable UserMoney1(string UserId, string from, string to)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", from ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", to ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@UserIdVal", UserId ?? "");
            MySQLClass.cmd1.CommandText =
               @" SELECT  (@row_number:=@row_number + 1) AS 'C1',acc.`AccountString` AS 'C2',IF(m.`moneytype` = 'MoneyIn','قبض','صرف') AS 'C3',SUM(mdet.`Moneypos`) AS 'C4'   " + Environment.NewLine +
               @" FROM money AS m JOIN moneydet AS mdet ON mdet.MoneyId = m.MoneyId   " + Environment.NewLine +
               @" JOIN accounts AS acc  ON acc.accountid = mdet.`theAccountId`  " + Environment.NewLine +
               @" ,(SELECT @row_number:= 0) AS temp   " + Environment.NewLine +
               @" WHERE DATE(m.`MoneyDate`) BETWEEN DATE(@FromDate) AND DATE(@ToDate)     " + Environment.NewLine +
               @" AND (m.`MoneyType` = 'MoneyIn' || m.`MoneyType` = 'MoneyOut')  " + Environment.NewLine +
               @" AND m.moneyuserid = @UserIdVal AND mdet.moneypos != 0 " + Environment.NewLine +
               @" GROUP BY acc.`accountid` " + Environment.NewLine +
               @" ORDER BY m.moneyid;";

            MySqlDataAdapter DA = new MySqlDataAdapter(MySQLClass.cmd1);
            DataTable DT = new DataTable();
            DA.Fill(DT);
            MySQLClass.cmd1.Parameters.Clear();

            return DT;
        }
        /// <summary>
        /// Collects the ids of money vouchers referenced as CostMoneyId by any Production row into
        /// dictionary keys; every value is 0, so the dictionary serves as a lookup set.
        /// </summary>
        public static async Task<Dictionary<long, long>> DicProdIds()
        {
            Dictionary<long, long> Dic = new Dictionary<long, long>();

            // The join makes both selected columns equal, so DISTINCT yields each moneyid once,
            // which keeps Dictionary.Add below from meeting a duplicate key.
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT money.moneyid,Production.CostMoneyId FROM money join Production on CostMoneyId = moneyid;";
            DbDataReader Reader = await ((DbCommand)MySQLClass.cmd1).ExecuteReaderAsync();
            while (await Reader.ReadAsync())
            {
                Dic.Add(Reader.GetInt64(0), 0);
            }
            Reader.Close();

            return Dic;
        }
        /// <summary>
        /// Loads active vouchers dated on or after StartFrom's day that have at least one detail
        /// row with theinvoiceid 0, together with their detail and check lists. A call with one
        /// string argument binds to this overload, because C# prefers it over the async one, which
        /// would need its second default.
        /// </summary>
        public static List<Money> AllMoney(string StartFrom)
        {
            var RSS = new List<Money>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@StartFromVal", StartFrom ?? "");
            // The IN subquery keeps a voucher if any of its details has no invoice, even when
            // other details of the same voucher do.
            MySQLClass.cmd1.CommandText = "SELECT * FROM money WHERE Date(MoneyDate) >= date(@StartFromVal) AND isActive='Y' AND moneyid IN (SELECT moneyid FROM moneydet WHERE theinvoiceid = 0);";
            var Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                var M = new Money();
                var idd = 0;
                M.MoneyId = Reader.GetInt64(idd++);
                M.MoneyType = Reader.GetValue<string>(idd++);
                M.MoneyString = Reader.GetValue<string>(idd++);
                M.MoneyDate = Reader.GetDateTime(idd++);
                M.MoneyInsertDate = Reader.GetDateTime(idd++);
                M.CurrId = Reader.GetInt32(idd++);
                M.CurrVal = Reader.GetDouble(idd++);
                M.MoneyUserId = Reader.GetInt32(idd++);
                M.TypeCNTR = Reader.GetInt32(idd++);
                M.MoneyNotes1 = Reader.GetValue<string>(idd++);
                M.MoneyNotes2 = Reader.GetValue<string>(idd++);
                M.MoneyHand = Reader.GetValue<string>(idd++);
                M.MoneyPrjId = Reader.GetInt64(idd++);
                M.FileId = Reader.GetInt64(idd++);
                M.isActive = 'Y';
                RSS.Add(M);
            }
            Reader.Close();
            MySQLClass.cmd1.Parameters.Clear();

            // This uses the same two-step load as GetMoneyByTypeAndMDate: the list is filled
            // first, and details are fetched only after the reader is closed.
            for (int i = 0; i < RSS.Count; i++)
            {
                RSS[i].MoneyDetailList = RSS[i].retreiveMoneyDetList(MySQLClass.cmd1, "moneydet");
                RSS[i].CheckDetailList = RSS[i].RetreiveCheckList(MySQLClass.cmd1, "checksdet");
            }

            return RSS;
        }
        /// <summary>
        /// Loads every active row from Table, which defaults to money, with detail lists from
        /// Table1 and check lists always from checksdet. Table is placed into the SQL text rather
        /// than bound, so it has to be a table name with the money column layout.
        /// </summary>
        public static async Task<List<Money>> AllMoney(string Table = "money", string Table1 = "moneydet")
        {
            var res = new List<Money>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM " + Table + " WHERE isActive='Y';";
            DbDataReader Reader = await ((DbCommand)MySQLClass.cmd1).ExecuteReaderAsync();
            while (await Reader.ReadAsync())
            {
                var M = new Money();
                var idd = 0;
                M.MoneyId = Reader.GetInt64(idd++);
                M.MoneyType = Reader.GetValue<string>(idd++);
                M.MoneyString = Reader.GetValue<string>(idd++);
                M.MoneyDate = Reader.GetDateTime(idd++);
                M.MoneyInsertDate = Reader.GetDateTime(idd++);
                M.CurrId = Reader.GetInt32(idd++);
                M.CurrVal = Reader.GetDouble(idd++);
                M.MoneyUserId = Reader.GetInt32(idd++);
                M.TypeCNTR = Reader.GetInt32(idd++);
                M.MoneyNotes1 = Reader.GetValue<string>(idd++);
                M.MoneyNotes2 = Reader.GetValue<string>(idd++);
                M.MoneyHand = Reader.GetValue<string>(idd++);
                M.MoneyPrjId = Reader.GetInt64(idd++);
                M.FileId = Reader.GetInt64(idd++);
                // Unlike the other loaders, this one reads isActive from a fifteenth column
                // instead of assuming 'Y'.
                M.isActive = Reader.GetChar(idd++);
                res.Add(M);
            }
            Reader.Close();

            for (int i = 0; i < res.Count; i++)
            {
                res[i].MoneyDetailList = res[i].retreiveMoneyDetList(MySQLClass.cmd1, Table1);
                res[i].CheckDetailList = res[i].RetreiveCheckList(MySQLClass.cmd1, "checksdet");
            }

            return res;
        }
        /// <summary>
        /// Loads vouchers of type "Invoice_" + S that have at least one detail linked to an
        /// invoice, and appends each voucher's first detail invoice id to listinv.
        /// </summary>
        public static List<Money> GetMoneyInvoice(string S, ref string listinv)
        {
            var RSS = new List<Money>();

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@MoneyTypeVal", "Invoice_" + S);
            // The join repeats a voucher once per matching detail; DISTINCT m.* folds those
            // repeats back to one row per voucher.
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT m.* FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid WHERE theinvoiceid != '0' AND moneytype = @MoneyTypeVal;";

            var Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                var M = new Money();
                var idd = 0;
                M.MoneyId = Reader.GetInt64(idd++);
                M.MoneyType = Reader.GetValue<string>(idd++);
                M.MoneyString = Reader.GetValue<string>(idd++);
                M.MoneyDate = Reader.GetDateTime(idd++);
                M.MoneyInsertDate = Reader.GetDateTime(idd++);
                M.CurrId = Reader.GetInt32(idd++);
                M.CurrVal = Reader.GetDouble(idd++);
                M.MoneyUserId = Reader.GetInt32(idd++);
                M.TypeCNTR = Reader.GetInt32(idd++);
                M.MoneyNotes1 = Reader.GetValue<string>(idd++);
                M.MoneyNotes2 = Reader.GetValue<string>(idd++);
                M.MoneyHand = Reader.GetValue<string>(idd++);
                M.MoneyPrjId = Reader.GetInt64(idd++);
                M.FileId = Reader.GetInt64(idd++);
                M.isActive = 'Y';

                RSS.Add(M);
            }
            Reader.Close();
            MySQLClass.cmd1.Parameters.Clear();

            for (int i = 0; i < RSS.Count; i++)
            {
                RSS[i].MoneyDetailList = RSS[i].retreiveMoneyDetList(MySQLClass.cmd1, "moneydet");
                RSS[i].CheckDetailList = RSS[i].RetreiveCheckList(MySQLClass.cmd1, "checksdet");
                // Each voucher appends its first detail's invoice id, quoted and followed by a
                // comma, so two vouchers with invoice ids 5 and 9 add "'5','9',".
                listinv += "'" + RSS[i].MoneyDetailList[0].invoiceId + "',";
            }

            return RSS;
        }
        /// <summary>
        /// Returns the next counter for a voucher type, one more than the highest typecntr stored
        /// for that type. With a highest counter of 7 it returns 8; with no rows of that type,
        /// IFNULL turns the missing maximum into 0, so the result is 1.
        /// </summary>
        public static int getTypeCount(string type, MySqlCommand cmd1)
        {
            int res = 0;
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@TypeVal", type ?? "");
            cmd1.CommandText = "SELECT 1 + IFNULL(MAX(typecntr),0) FROM money WHERE MoneyType = @TypeVal;";
            var Reader = cmd1.ExecuteReader();
            // res stays 0 only when no row comes back or the value read is NULL.
            if (Reader.Read() && !Reader.IsDBNull(0))
            {
                res = Reader.GetInt32(0);
            }
            Reader.Close();
            cmd1.Parameters.Clear();
            return res;
        }
        /// <summary>
        /// Counts the moneydet rows that use the given account; 0 means no voucher detail refers to
        /// it.
        /// </summary>
        public static int getCountByAccountId(string AccountId)
        {
            int res = 0;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccountIdVal", AccountId ?? "");
            MySQLClass.cmd1.CommandText = " SELECT COUNT(MoneyId) FROM moneydet WHERE theAccountId= @AccountIdVal; ";

            var Reader = MySQLClass.cmd1.ExecuteReader();
            if (Reader.Read() && !Reader.IsDBNull(0))
            {
                res = Reader.GetInt32(0);
            }
            Reader.Close();
            MySQLClass.cmd1.Parameters.Clear();
            return res;
        }
        /// <summary>
        /// Finds the first voucher with a detail linked to InvoiceId and returns the last
        /// space-separated word of its MoneyString. For a MoneyString of "Sale invoice 1045" the
        /// result is "1045"; with no matching voucher it returns the empty string.
        /// </summary>
        public static string InvoiceIdTouch(string InvoiceId)
        {
            string Res = "";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@InvoiceIdVal", InvoiceId ?? "");
            MySQLClass.cmd1.CommandText = " SELECT SUBSTRING_INDEX(money.MoneyString,' ',-1) AS 'InvoiceId' FROM money JOIN moneydet ON money.MoneyId = moneydet.MoneyId WHERE moneydet.theInvoiceId = @InvoiceIdVal LIMIT 1; ";

            var Reader = MySQLClass.cmd1.ExecuteReader();
            if (Reader.Read())
            {
                Res = Reader.GetValue<string>(0);
            }
            Reader.Close();
            MySQLClass.cmd1.Parameters.Clear();

            return Res;
        }
        /// <summary>
        /// Returns vouchers dated within the last Mdays days, optionally narrowed to the
        /// comma-separated ids in Ids, for an Android profile. A null command falls back to
        /// MySQLClass.cmd3, and the same command serves the profile lookup, the option lookup and
        /// the final query. Detail and check lists are not loaded, and an error while reading
        /// yields null instead of a list.
        /// </summary>
        public static async Task<List<Money>> ExportMoneyBt2Date(string Ids, string ProfId, MySqlCommand cmd1)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;
            int Mdays = 0;
            AndroidProfiles P = AndroidProfiles.GetProfileById(ProfId, false, cmd1);

            // Without a matching profile, the window comes from the system option; with one, it
            // comes from that profile's Android option of the same name.
            string Option = P == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", P.ProfileID, cmd1);

            // Option values containing d count days, and others count months of 30 days: "45d"
            // gives 45 days and "3" gives 90 days. int.Parse runs outside the try below, so a
            // value that is not a number throws to the caller.
            if (Option.ToLower().Contains("d"))
            {
                Mdays = int.Parse(Option.ToLower().Replace("d", ""));
            }
            else
            {
                Mdays = int.Parse(Option) * 30;
            }

            // Parameters are cleared before AddIdParameters binds the ids, so the @IdVal names
            // start fresh on this command.
            cmd1.Parameters.Clear();
            // With Mdays 90, the filter keeps rows whose date is on or after the day 90 days
            // before now. A blank Ids adds no id filter.
            var SQL =
                " SELECT m.*  FROM money AS m " +
                " WHERE DATE(m.moneydate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + Mdays.ToString() + " DAY)) " +
                        (string.IsNullOrWhiteSpace(Ids) ? "" : " AND m.moneyid IN (" + AddIdParameters(Ids, cmd1) + ");");

            DbDataReader Reader = null;
            try
            {

                var listMoney = new List<Money>();

                cmd1.CommandText = SQL;
                Reader = await ((DbCommand)cmd1).ExecuteReaderAsync();

                // Rows are mapped by column position like the other loaders, leaving isActive
                // unset.
                Money m = null;
                while (Reader.Read())
                {
                    m = new Money();
                    int idd = 0;
                    m.MoneyId = Reader.GetInt64(idd++);
                    m.MoneyType = Reader.GetValue<string>(idd++);
                    m.MoneyString = Reader.GetValue<string>(idd++);
                    m.MoneyDate = Reader.GetDateTime(idd++);
                    m.MoneyInsertDate = Reader.GetDateTime(idd++);
                    m.CurrId = Reader.GetInt32(idd++);
                    m.CurrVal = Reader.GetDouble(idd++);
                    m.MoneyUserId = Reader.GetInt32(idd++);
                    m.TypeCNTR = Reader.GetInt32(idd++);
                    m.MoneyNotes1 = Reader.GetValue<string>(idd++);
                    m.MoneyNotes2 = Reader.GetValue<string>(idd++);
                    m.MoneyHand = Reader.GetValue<string>(idd++);
                    m.MoneyPrjId = Reader.GetInt64(idd++);
                    m.FileId = Reader.GetInt64(idd++);
                    listMoney.Add(m);
                }

                return listMoney;
            }
            catch
            {

            }
            finally
            {
                if (Reader != null) Reader.Close();
            }
            // This is reached only when the try block threw, since the successful path returns
            // inside it.
            return null;
        }
        /// <summary>
        /// Applies the same day window and id filter as ExportMoneyBt2Date, but returns the rows as
        /// one string: fields joined by HelperVars.SEPD2, each row ended by HelperVars.SEPR2, with
        /// line breaks stripped from text fields. The profile and option lookups are called with a
        /// null command rather than cmd1.
        /// </summary>
        public static string MoneyBt2Date(string Ids, string ProfId, MySqlCommand cmd1)
        {
            var Res = "";

            int Mdays = 0;
            AndroidProfiles P = AndroidProfiles.GetProfileById(ProfId, false, null);

            string Option = P == null ? SystemOptions.GetVal("Android-GetData-InMonth") : AndroidSystemOptions.GetOptionValue("Android-GetData-InMonth", P.ProfileID, null);

            if (Option.ToLower().Contains("d"))
            {
                Mdays = int.Parse(Option.ToLower().Replace("d", ""));
            }
            else
            {
                Mdays = int.Parse(Option) * 30;
            }


            // idCmd is the command later executed, cmd1 when given and otherwise cmd3, so the id
            // parameters land on the same command that runs the query.
            MySqlCommand idCmd = cmd1 ?? MySQLClass.cmd3;
            idCmd.Parameters.Clear();
            var SQL =
                " SELECT m.*  FROM money AS m " +
                " WHERE DATE(m.moneydate) >= DATE(DATE_ADD(NOW(), INTERVAL -1*" + Mdays.ToString() + " DAY)) " +
                        (string.IsNullOrWhiteSpace(Ids) ? "" : " AND m.moneyid IN (" + AddIdParameters(Ids, idCmd) + ");");
            MySqlDataReader Reader = null;
            try
            {
                if (cmd1 == null)
                {
                    MySQLClass.cmd3.CommandText = SQL;
                    Reader = MySQLClass.cmd3.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = SQL;
                    Reader = cmd1.ExecuteReader();
                }

                while (Reader.Read())
                {
                    // Fields 0 to 12 are written in order, followed by field 14; field 13, which
                    // the list loaders store as FileId, is not part of the string. Dates are
                    // written with HelperVars.DateTimeFormat.
                    Res += Reader.GetInt64(0) + HelperVars.SEPD2 +
                           Reader.GetValue<string>(1) + HelperVars.SEPD2 +
                           Reader.GetValue<string>(2).Replace(Environment.NewLine, "") + HelperVars.SEPD2 +
                           Reader.GetDateTime(3).ToString(HelperVars.DateTimeFormat) + HelperVars.SEPD2 +
                           Reader.GetDateTime(4).ToString(HelperVars.DateTimeFormat) + HelperVars.SEPD2 +
                           Reader.GetInt32(5) + HelperVars.SEPD2 +
                           Reader.GetDouble(6) + HelperVars.SEPD2 +
                           Reader.GetInt32(7) + HelperVars.SEPD2 +
                           Reader.GetInt32(8) + HelperVars.SEPD2 +
                           Reader.GetValue<string>(9).Replace(Environment.NewLine, "") + HelperVars.SEPD2 +
                           Reader.GetValue<string>(10).Replace(Environment.NewLine, "") + HelperVars.SEPD2 +
                           Reader.GetValue<string>(11).Replace(Environment.NewLine, "") + HelperVars.SEPD2 +
                           Reader.GetInt64(12) + HelperVars.SEPD2 +
                           Reader.GetChar(14) + HelperVars.SEPR2;
                }

                // The final character of the built string is dropped; with no rows, the result is
                // a single space rather than empty.
                if (!Res.Equals(""))
                {
                    Res = Res.Substring(0, Res.Length - 1);
                }
                else
                {
                    Res = " ";
                }
            }
            catch
            { }
            finally
            {
                if (Reader != null) Reader.Close();
            }

            return Res;
        }
        private static string AddIdParameters(string Ids, MySqlCommand cmd)
        {
            var names = new List<string>();
            foreach (var part in Ids.Split(','))
            {
                var id = part.Trim().Trim('\'', '"').Trim();
                if (id.Length == 0) continue;
                // Names follow the count of ids already bound, so they stay unique within one
                // call.
                var name = "@IdVal" + names.Count;
                cmd.Parameters.AddWithValue(name, id);
                names.Add(name);
            }
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }
        /// <summary>
        /// Builds the KasiaDain report for a date range: per day, item and project, it gives the
        /// account, project and item names plus three values parsed from moneynotes1, numbered by a
        /// running row counter. A blank prjId or "0" includes every project.
        /// </summary>
        public static DataTable ReportDainKasia(string from, string to, string prjId)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", from ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", to ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@PrjIdVal", prjId ?? "");
            // moneynotes1 is read as three dash-separated pieces: the first is the item id joined
            // to items, the last becomes C5, and the middle divided by C5 becomes C6, with C7
            // equal to C5 times C6, both formatted to two decimals. For "12-300-4" that gives item
            // 12, C5 4, C6 75.00 and C7 300.00. The inner query groups and orders the rows, and
            // the outer one adds the row number after resetting @row in its own cross join.
            MySQLClass.cmd1.CommandText =
                $" SELECT (@row:=@row+1) AS 'C1',C2,C3,C4,C5,C6,C7 FROM ( " + Environment.NewLine +
                $" SELECT ac.accountstring AS 'C2',mp.projectstring AS 'C3',i.itemstring AS 'C4',SUBSTRING_INDEX(moneynotes1,'-',-1) AS 'C5', " + Environment.NewLine +
                $" FORMAT(SUBSTRING_INDEX(SUBSTRING_INDEX(moneynotes1,'-',2),'-',-1)/ (SELECT C5),2) AS 'C6',FORMAT((SELECT C5) * (SELECT C6),2) AS 'C7' " + Environment.NewLine +
                $" FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
                $" JOIN items AS i ON i.itemid = SUBSTRING_INDEX(moneynotes1,'-',1)  JOIN accounts AS ac ON ac.accountid = mdet.theaccountid  JOIN projects AS mp ON mp.projectid = m.MoneyPrjId " + Environment.NewLine +
                $" ,(SELECT @row := 0) r  WHERE m.moneytype = 'KasiaDain' AND DATE(MoneyDate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " + Environment.NewLine +
                (string.IsNullOrWhiteSpace(prjId) || prjId == "0" ? "" : " AND mp.projectid = @PrjIdVal ") + " GROUP BY DATE(MoneyDate),i.itemid,MoneyPrjId ORDER BY m.moneyid) AS SS,(SELECT @row := 0) qr " + Environment.NewLine;

            DataTable DT = new DataTable();
            MySqlDataAdapter DA = new MySqlDataAdapter(MySQLClass.cmd1);
            DA.Fill(DT);
            MySQLClass.cmd1.Parameters.Clear();

            return DT;
        }
        /// <summary>
        /// Summarises one account's vouchers in a date range by type, giving the net amount and,
        /// for invoice types, the summed invoice quantity, then relabels the type codes in Arabic.
        /// </summary>
        public static DataTable BuySellRBRSInOut(string AccId, string FromDate, string ToDate)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@AccIdVal", AccId ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", FromDate ?? "");
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", ToDate ?? "");
            // MoneyChckB rows are grouped with MoneyOut, and ImptMoney rows with positive moneypos
            // are grouped with MoneyIn; both get an Arabic label in SQL. C2 is the absolute net of
            // MoneyPos minus MoneyNeg, rounded to one decimal, so 150 in and 40 out give 110.0.
            // The subquery maps each invoice type to its money type code so that C3 joins to the
            // matching invoice group; other rows get an empty C3.
            MySQLClass.cmd1.CommandText = " SELECT IF(MoneyType = 'MoneyChckB' ,'الصرف',IF(MoneyType = 'ImptMoney' AND moneypos > 0,'القبض',MoneyType)) AS 'C1',ROUND(ABS(SUM(MoneyPos) - SUM(MoneyNeg)),1) AS 'C2',IFNULL(ROUND(subquery.C3,1),'') AS 'C3' " + Environment.NewLine +
            " FROM money AS m JOIN moneydet AS mdet ON m.moneyid = mdet.moneyid " + Environment.NewLine +
            " LEFT JOIN (SELECT IF(invoicetype = 'Buy','Invoice_B',IF(invoicetype = 'ReturnBuy','Invoice_RB',IF(invoicetype = 'Sell','Invoice_S','Invoice_RS'))) AS C1,ROUND(ABS(SUM(Quantity)),1) AS C3 " + Environment.NewLine +
            " FROM invoices AS i JOIN invoicesdet AS idet ON i.invoiceid = idet.theinvoiceid " + Environment.NewLine +
            " WHERE invoicetype IN('Buy', 'Sell', 'ReturnSell', 'ReturnBuy') " + Environment.NewLine +
            " AND i.theaccountid = @AccIdVal AND DATE(i.invoicedate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " + Environment.NewLine +
            " GROUP BY invoicetype) AS subquery ON MoneyType = subquery.C1 " + Environment.NewLine +
            " WHERE MoneyType IN('Invoice_S','Invoice_RS','Invoice_B','Invoice_RB','MoneyIn','MoneyOut','MoneyChckB','ImptMoney') " + Environment.NewLine +
            " AND mdet.theaccountid = @AccIdVal AND DATE(m.moneydate) BETWEEN DATE(@FromDate) AND DATE(@ToDate) " + Environment.NewLine +
            " GROUP BY IF(MoneyType = 'MoneyChckB' ,'MoneyOut',IF(MoneyType = 'ImptMoney' AND moneypos > 0,'MoneyIn',MoneyType)) " + Environment.NewLine +
            " ORDER BY FIELD(MoneyType, 'Invoice_S','Invoice_RS','Invoice_B','Invoice_RB','MoneyIn','MoneyOut','MoneyChckB','ImptMoney') ; " + Environment.NewLine;

            DataTable DT = new DataTable();
            MySqlDataAdapter DA = new MySqlDataAdapter(MySQLClass.cmd1);
            DA.Fill(DT);
            MySQLClass.cmd1.Parameters.Clear();

            // Only rows whose C1 still holds one of these six codes are relabelled; rows already
            // labelled in SQL, and any other type code, pass through unchanged.
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                if (DT.Rows[i][0].ToString() == "Invoice_B")
                {
                    DT.Rows[i][0] = "المشتريات";
                }
                else if (DT.Rows[i][0].ToString() == "Invoice_S")
                {
                    DT.Rows[i][0] = "المبيعات";
                }
                else if (DT.Rows[i][0].ToString() == "Invoice_RB")
                {
                    DT.Rows[i][0] = "مردود المشتريات";
                }
                else if (DT.Rows[i][0].ToString() == "Invoice_RS")
                {
                    DT.Rows[i][0] = "مردود المبيعات";
                }
                else if (DT.Rows[i][0].ToString() == "MoneyIn")
                {
                    DT.Rows[i][0] = "القبض";
                }
                else if (DT.Rows[i][0].ToString() == "MoneyOut")
                {
                    DT.Rows[i][0] = "الصرف";
                }
            }

            return DT;
        }

        #endregion
    }
}
