/*
 * Saves, edits, deletes and loads money records in MySQL, each made of a header row, a list of
 * detail rows and a list of check rows. Insert and Update write the header inside a transaction,
 * then write the detail rows through the same command. They link details and checks to the header
 * with keys of the form MoneyId*10+n. The retrieve methods read header columns by position into a
 * new Money, close the reader, then load details and checks through the same command. Most methods
 * fall back to the shared Database.MySQLClass.Localcmd, so each call replaces its CommandText and
 * usually its parameters.
 */
using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Windows.Forms;
using CydeLio.Global;

namespace CydeLio.Classes
{
    [Serializable()]
    public partial class Money : System.ICloneable
    {
        #region m_Properties

        /// <summary>
        /// Values stored in MoneyType. The constructor starts every new record as
        /// MoneyType_EXPENSES.
        /// </summary>
        public const string MoneyType_PAYMENT_VOUCHER = "MoneyOut01";
        public const string MoneyType_EXPENSES = "Money0C01";
        public const string MoneyType_CASH_RECEIPT = "MoneyIn01";


        public long MoneyId { get; set; }
        public long LogId { get; set; }
        public string MoneyType { get; set; }
        public DateTime MoneyDate { get; set; }
        public DateTime MoneyInsertDate { get; set; }
        public int CurrId { get; set; }
        public double CurrVal { get; set; }
        public string MoneyString { get; set; }
        public int MoneyUserId { get; set; }
        /// <summary>
        /// Insert recomputes this through getTypeCount before writing, and SPInsert writes it as it
        /// stands. Update leaves the stored column untouched because its SET list omits TypeCNTR.
        /// </summary>
        public int TypeCNTR { get; set; }
        public string MoneyNotes1 { get; set; }
        public string MoneyNotes2 { get; set; }
        public string MoneyHand { get; set; }
        public long MoneyPrjId { get; set; }
        public long FileId { get; set; }
        /// <summary>
        /// Soft-delete flag. New objects start as 'Y' and delete() switches both the row and the
        /// object to 'N'.
        /// </summary>
        public char isActive { get; set; }
        public List<MoneyDet> MoneyDetailList { get; set; }
        public List<Check> CheckDetailList { get; set; }
        public int defval { get; set; }
        public long DumpVal { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Every Money built here, including the ones the retrieve methods create, reads
        /// UserParameter.CurrentUser. A current user must therefore be available before any record
        /// is constructed or loaded.
        /// </summary>
        public Money()
        {
            MoneyDate = DateTime.Now;
            MoneyInsertDate = DateTime.Now;
            MoneyDetailList = new List<MoneyDet>();
            CheckDetailList = new List<Check>();
            MoneyType = MoneyType_EXPENSES;
            CurrId = 1;
            CurrVal = 1.0;
            MoneyPrjId = 1;
            MoneyNotes1 = "";
            MoneyNotes2 = "";
            MoneyHand = "";
            FileId = 0;
            isActive = 'Y';
            DumpVal = 0L;
            MoneyUserId = UserParameter.CurrentUser.UserId;
        }


        #endregion
        #region DataBaseMethods
        /// <summary>
        /// Returns true after COMMIT. On a MySqlException it attempts a rollback and returns false,
        /// while other exception types propagate. Table and Table1 are concatenated into the SQL as
        /// the header and detail table names.
        /// </summary>
        public bool Insert(MySql.Data.MySqlClient.MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet")
        {
            try
            {
                if (cmd1 == null)
                    cmd1 = Database.MySQLClass.Localcmd;

                // The counter is fetched on cmd1 before START TRANSACTION is sent, so that lookup
                // runs outside the transaction.
                TypeCNTR  = getTypeCount(MoneyType, cmd1);

                cmd1.CommandText = "START TRANSACTION;";
                // CurrVal is formatted with the invariant culture, so the decimal separator is
                // always '.' whatever the machine locale is.
                cmd1.CommandText += "INSERT INTO " + Table + " (MoneyType,MoneyString,MoneyDate,MoneyInsertDate,CurrId,CurrVal,MoneyUserId,"
                       + "TypeCNTR,MoneyNotes1,MoneyNotes2,MonayHand,MoneyPrjId,FileId,isActive) " +
          " VALUES (" + "?MoneyType" + "," +
                "?MoneyString" + ",'" +
                MoneyDate.ToString(HelperVars.DateTimeFormat) + "','" +
                MoneyInsertDate.ToString(HelperVars.DateTimeFormat) + "','" +
                CurrId.ToString() + "','" +
                CurrVal.ToString(CultureInfo.InvariantCulture) + "','" +
                MoneyUserId.ToString() + "','" +
                TypeCNTR.ToString() + "',"
                + "?MoneyNotes1" + "," + "?MoneyNotes2" + "," + "?MoneyHand" + ",'"
                + MoneyPrjId.ToString() + "','" +
                FileId.ToString() + "','" +
                isActive.ToString() + "');";
                // The shared command may still hold parameters from an earlier call, and adding
                // the same names again would clash, so the collection is emptied first.
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?MoneyType", MySqlDbType.VarChar).Value = MoneyType;
                cmd1.Parameters.Add("?MoneyString", MySqlDbType.VarChar).Value = MoneyString;
                cmd1.Parameters.Add("?MoneyNotes1", MySqlDbType.Text).Value = MoneyNotes1;
                cmd1.Parameters.Add("?MoneyNotes2", MySqlDbType.Text).Value = MoneyNotes2;
                cmd1.Parameters.Add("?MoneyHand", MySqlDbType.Text).Value = MoneyHand;
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MoneyId = Convert.ToInt64(cmd1.ExecuteScalar());

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);

                // Each detail row gets the new header id before it is written. Details are
                // inserted with cmd1, so they go out on the same command after the uncommitted
                // header.
                for (int i = 0; i < MoneyDetailList.Count; i++)
                {
                    MoneyDetailList[i].MoneyId = MoneyId;
                    // A Checks value of 1 or 2 is a marker that becomes a key tied to this record;
                    // with MoneyId 57 it becomes 571 or 572. Any other value is kept unchanged.
                    // The check rows below use the same 10x+1 and 10x+2 keys.
                    if (MoneyDetailList[i].Checks == 1)
                        MoneyDetailList[i].Checks = MoneyId * 10 + 1;
                    else if (MoneyDetailList[i].Checks == 2)
                        MoneyDetailList[i].Checks = MoneyId * 10 + 2;
                    MoneyDetailList[i].insert(cmd1, Table1);
                }

                // Check rows are written only for the MoneyIn, MoneyOut, MoneyChckB and MoneyChckI
                // types, matched by the enum member names as strings. Other types skip
                // CheckDetailList entirely.
                if (MoneyType.Equals(Global.Enums.MoneyType.MoneyIn.ToString())
                    || MoneyType.Equals(Global.Enums.MoneyType.MoneyOut.ToString())
                    || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckB.ToString())
                    || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckI.ToString())
                    )
                {
                    for (int i = 0; i < CheckDetailList.Count; i++)
                    {

                        // && binds tighter than ||. The first branch therefore takes any Out
                        // check, or an In check when the type is MoneyIn, MoneyChckI or
                        // MoneyChckB, and keys it MoneyId*10+1. An In check under MoneyOut gets
                        // +2. Any other status gets MoneyId*10+i+1, so with MoneyId 57 the entry
                        // at index 2 gets 573.
                        if (CheckDetailList[i].Status.Equals(Global.Enums.CheckDetailStatus.Out.ToString())
                            ||
                            CheckDetailList[i].Status.Equals(Global.Enums.CheckDetailStatus.In.ToString())
                            && (MoneyType.Equals(Global.Enums.MoneyType.MoneyIn.ToString())
                            || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckI.ToString())
                            || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckB.ToString())
                         ))
                            CheckDetailList[i].Insert(MoneyId * 10 + 1);
                        else if (CheckDetailList[i].Status.Equals("In"))
                            CheckDetailList[i].Insert(MoneyId * 10 + 2);
                        else
                            CheckDetailList[i].Insert(MoneyId * 10 + i + 1);
                    }
                }

                // COMMIT is reached only if every statement above succeeded. Any MySqlException
                // jumps to the rollback instead.
                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();


                // CommandText now holds only the COMMIT statement, so that is what gets logged
                // here.
                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(cmd1.CommandText, null);

                return true;
            }
            catch (MySqlException) { RollbackQuietly(cmd1); }
            // Reached only after a MySqlException, once the rollback attempt has finished.
            return false;
        }
        /// <summary>
        /// Inserts the header with the caller's MoneyId and the current TypeCNTR instead of
        /// generated values, and writes no detail or check rows. cmd1 has no default here, so a
        /// command must be passed.
        /// </summary>
        public bool SPInsert(MySql.Data.MySqlClient.MySqlCommand cmd1)
        {
            try
            {
                cmd1.CommandText = "START TRANSACTION;";

                cmd1.CommandText += "INSERT INTO money (MoneyId,MoneyType,MoneyString,MoneyDate,MoneyInsertDate,CurrId,CurrVal,MoneyUserId,"
                         + "TypeCNTR,MoneyNotes1,MoneyNotes2,MonayHand,MoneyPrjId,FileId,isActive) " +
                  " VALUES ('" + MoneyId.ToString() + "'," +
                  "?MoneyType" + "," +
                  "?MoneyString" + ",'" +
                  MoneyDate.ToString(HelperVars.DateTimeFormat) + "','" +
                  MoneyInsertDate.ToString(HelperVars.DateTimeFormat) + "','" +
                  CurrId.ToString() + "','" +
                  CurrVal.ToString(CultureInfo.InvariantCulture) + "','" +
                  MoneyUserId.ToString() + "','" +
                  TypeCNTR.ToString() + "',"
                  + "?MoneyNotes1" + "," + "?MoneyNotes2" + "," + "?MoneyHand" + ",'"
                  + MoneyPrjId.ToString() + "','" +
                  FileId.ToString() + "','" +
                  isActive.ToString() + "');";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?MoneyType", MySqlDbType.VarChar).Value = MoneyType;
                cmd1.Parameters.Add("?MoneyString", MySqlDbType.VarChar).Value = MoneyString;
                cmd1.Parameters.Add("?MoneyNotes1", MySqlDbType.Text).Value = MoneyNotes1;
                cmd1.Parameters.Add("?MoneyNotes2", MySqlDbType.Text).Value = MoneyNotes2;
                cmd1.Parameters.Add("?MoneyHand", MySqlDbType.Text).Value = MoneyHand;

                cmd1.ExecuteNonQuery();

                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);

                return true;
            }
            catch (MySqlException) { RollbackQuietly(cmd1); }
            return false;
        }
        /// <summary>
        /// Rewrites an existing record by MoneyId inside one transaction. The header columns are
        /// updated, the detail rows are replaced, and check rows are updated with the same key
        /// rules Insert uses. MoneyId and TypeCNTR are not changed.
        /// </summary>
        public bool Update(MySql.Data.MySqlClient.MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet")
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;

            try
            {
                cmd1.CommandText = "START TRANSACTION;";
                cmd1.CommandText += "UPDATE " + Table + " SET " +
                " MoneyType = " + "?MoneyType" + ", " +
                " MoneyString = " + "?MoneyString" + ", " +
                " MoneyDate = '" + MoneyDate.ToString(HelperVars.DateTimeFormat) + "', " +
                " MoneyInsertDate = '" + MoneyInsertDate.ToString(HelperVars.DateTimeFormat) + "', " +
                " CurrId = " + CurrId.ToString() + ", " +
                " CurrVal = " + CurrVal.ToString(CultureInfo.InvariantCulture) + ", " +
                " MoneyUserId = " + MoneyUserId.ToString() + ", " +
                " MoneyNotes1 = " + "?MoneyNotes1" + ", " +
                " MoneyNotes2 = " + "?MoneyNotes2" + ", " +
                " MonayHand = " + "?MoneyHand" + ", " +
                " MoneyPrjId = " + MoneyPrjId.ToString() + ", " +
                " FileId = " + FileId.ToString() + ", " +
                " isActive = '" + isActive.ToString() + "' WHERE MoneyId = " + MoneyId.ToString() + ";";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?MoneyType", MySqlDbType.VarChar).Value = MoneyType;
                cmd1.Parameters.Add("?MoneyString", MySqlDbType.VarChar).Value = MoneyString;
                cmd1.Parameters.Add("?MoneyNotes1", MySqlDbType.Text).Value = MoneyNotes1;
                cmd1.Parameters.Add("?MoneyNotes2", MySqlDbType.Text).Value = MoneyNotes2;
                cmd1.Parameters.Add("?MoneyHand", MySqlDbType.Text).Value = MoneyHand;

                cmd1.ExecuteNonQuery();

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);

                // Details are replaced rather than merged. Every row for MoneyId is deleted and
                // the list is written back, so MoneyDetailList must hold the full set; an empty
                // list leaves the record with no details.
                MoneyDet.deleteMoneyDetList(MoneyId, cmd1, "", Table1);

                for (int i = 0; i < MoneyDetailList.Count; i++)
                {
                    MoneyDetailList[i].MoneyId = MoneyId;
                    if (MoneyDetailList[i].Checks == 1)
                        MoneyDetailList[i].Checks = MoneyId * 10 + 1;
                    else if (MoneyDetailList[i].Checks == 2)
                        MoneyDetailList[i].Checks = MoneyId * 10 + 2;
                    MoneyDetailList[i].insert(cmd1, Table1);
                }

                if (MoneyType.Equals(Global.Enums.MoneyType.MoneyIn.ToString())
                     || MoneyType.Equals(Global.Enums.MoneyType.MoneyOut.ToString())
                     || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckB.ToString())
                    || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckI.ToString())
                     )
                {
                    // Check rows are updated in place with the same key choice as Insert, so a
                    // check whose status changes can move between the +1, +2 and index-based keys.
                    for (int i = 0; i < CheckDetailList.Count; i++)
                    {

                        if (CheckDetailList[i].Status.Equals(Global.Enums.CheckDetailStatus.Out.ToString())
                            ||
                            CheckDetailList[i].Status.Equals(Global.Enums.CheckDetailStatus.In.ToString())
                            && (MoneyType.Equals(Global.Enums.MoneyType.MoneyIn.ToString())
                            || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckI.ToString())
                            || MoneyType.Equals(Global.Enums.MoneyType.MoneyChckB.ToString())))
                            CheckDetailList[i].Update(MoneyId * 10 + 1);
                        else if (CheckDetailList[i].Status.Equals("In"))
                            CheckDetailList[i].Update(MoneyId * 10 + 2);
                        else
                            CheckDetailList[i].Update(MoneyId * 10 + i + 1);
                    }
                }

                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();


                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(cmd1.CommandText, null);

                return true;
            }
            catch (MySqlException) { RollbackQuietly(cmd1); }
            return false;
        }
        /// <summary>
        /// Clears the parameters, issues ROLLBACK on the same connection and swallows any error.
        /// The caller then returns false instead of throwing a second exception from the cleanup.
        /// </summary>
        private static void RollbackQuietly(MySqlCommand cmd)
        {
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "ROLLBACK;";
                cmd.ExecuteNonQuery();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Soft delete that sets isActive to 'N' by MoneyId and mirrors it on the object only after
        /// the statement succeeds. It runs outside any transaction, and returns false on a
        /// MySqlException.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = " UPDATE money SET " +
                " isActive = 'N' " +
                " WHERE MoneyId = '" + MoneyId.ToString() + "';";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
                isActive = 'N';

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(Database.MySQLClass.Localcmd.CommandText, null);

                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Turns a comma-separated id list into numbered parameters and returns their names joined
        /// by commas. For example, "12, '15'" with prefix MoneyId adds ?MoneyId0=12 and
        /// ?MoneyId1=15 and returns "?MoneyId0,?MoneyId1". Quotes and spaces around each entry are
        /// stripped. An empty entry, such as from an empty input or a trailing comma, makes
        /// long.Parse throw a FormatException.
        /// </summary>
        private static string BuildIdParameters(MySqlCommand cmd, string ids, string prefix)
        {
            List<string> names = new List<string>();
            foreach (string part in ids.Split(','))
            {
                string name = "?" + prefix + names.Count;
                cmd.Parameters.AddWithValue(name, long.Parse(part.Trim().Trim('\'', '"').Trim()));
                names.Add(name);
            }
            return string.Join(",", names);
        }
        /// <summary>
        /// Headers are deleted first because their subquery looks up MoneyId through the moneydet
        /// rows. Deleting the detail rows first would leave that subquery with nothing to match.
        /// Both statements reuse the same parameter list.
        /// </summary>
        public static void PermenantDeleteByIds(string Ids)
        {
            Database.MySQLClass.Localcmd.Parameters.Clear();
            string idList = BuildIdParameters(Database.MySQLClass.Localcmd, Ids, "InvoiceId");
            Database.MySQLClass.Localcmd.CommandText = "DELETE FROM money WHERE Moneyid IN (SELECT Moneyid FROM moneydet where theinvoiceid in (" + idList + "));" +
                  "DELETE FROM moneydet WHERE theinvoiceid IN (" + idList + ");";
            Database.MySQLClass.Localcmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Removes the headers and detail rows of the listed money ids in one batch, with no
        /// transaction and no check rows.
        /// </summary>
        public static void PermenantDeleteByMoneyIds(string MoneyId)
        {
            Database.MySQLClass.Localcmd.Parameters.Clear();
            string idList = BuildIdParameters(Database.MySQLClass.Localcmd, MoneyId, "MoneyId");
            Database.MySQLClass.Localcmd.CommandText = "DELETE FROM money WHERE Moneyid IN (" + idList + ");";
            Database.MySQLClass.Localcmd.CommandText += "DELETE FROM moneydet WHERE Moneyid IN (" + idList + ");";
            Database.MySQLClass.Localcmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Hard-deletes the header, the detail rows and the check rows keyed MoneyId*10+2 and
        /// MoneyId*10+1; with MoneyId 57 those keys are 572 and 571. Errors on the header or detail
        /// delete propagate. Any error on the check delete is swallowed, and nothing runs inside a
        /// transaction.
        /// </summary>
        public void PermenantDeleteMoney(string Table = "money", string TableDet = "moneydet", string TableCheck = "checksdet", MySql.Data.MySqlClient.MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            cmd1.CommandText = " Delete From " + Table + " WHERE " + Table + ".moneyId = '" + MoneyId.ToString() + "';";
            cmd1.ExecuteNonQuery();

            cmd1.CommandText += " Delete From " + TableDet + " WHERE " + TableDet + ".moneyId = '" + MoneyId.ToString() + "';";
            cmd1.ExecuteNonQuery();
            try
            {
                cmd1.CommandText += " Delete From " + TableCheck + " WHERE " + TableCheck + ".moneyId = '" +
                  (MoneyId * 10 + 2).ToString() + "' OR " + TableCheck + ".moneyId = '" +
                  (MoneyId * 10 + 1).ToString() + "';";
                cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// For every row whose MoneyType contains "invo", replaces the last space-separated token
        /// of MoneyString with TypeCNTR, so "Invoice 12" with TypeCNTR 30 becomes "Invoice 30".
        /// REPLACE swaps every occurrence of that token, and a string with no space is replaced
        /// whole.
        /// </summary>
        public static bool updateMoneyString()
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = " UPDATE money SET " +
                " MoneyString = REPLACE(MoneyString,SUBSTRING_INDEX(MoneyString,' ',-1), TypeCNTR) " +
                " WHERE MoneyType LIKE '%invo%';";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(Database.MySQLClass.Localcmd.CommandText, null);

                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// str is appended straight after the table name, so it is expected to be empty or a WHERE
        /// clause. Resetting AUTO_INCREMENT to 1 makes MySQL use one past the largest remaining id,
        /// or restart at 1 when the table is empty.
        /// </summary>
        public static bool DeleteAll(string str = "")
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM money " + str + ";ALTER TABLE money AUTO_INCREMENT = 1;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();

                if (Global.Vars.SaveQueries)
                    Global.Functions.SaveLogQueries(Database.MySQLClass.Localcmd.CommandText, null);

                return true;
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Same statements as DeleteAll, run asynchronously and without writing to the query log.
        /// </summary>
        public static async Task<bool> DeleteAllAsync(string str = "")
        {
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM money " + str + ";ALTER TABLE money AUTO_INCREMENT = 1;";
                await Database.MySQLClass.Localcmd.ExecuteNonQueryAsync();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Looks for a record dated today with the same type and string whose detail rows match the
        /// search details, and returns the first hit or null. It is meant for spotting a record
        /// that already exists before saving.
        /// </summary>
        public static Money retreiveMoneyBySearch(Money MoneySrch, MySql.Data.MySqlClient.MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet", long logid = 0)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;

            cmd1.Parameters.Clear();
            string MoneyDet_str = "";

            // Only every second detail (indices 0, 2, 4 and so on) is used, and only when its
            // MoneyPos or MoneyNeg is non-zero. Each one adds an account, string, type and amount
            // match, and the matches are joined with OR.
            for (int i = 0; i < MoneySrch.MoneyDetailList.Count; i += 2)
            {
                if (MoneySrch.MoneyDetailList[i].MoneyPos != 0.0 || MoneySrch.MoneyDetailList[i].MoneyNeg != 0.0)
                {
                    MoneyDet_str += " (mdet.theAccountId = '" + MoneySrch.MoneyDetailList[i].theAccountId
                           + "'  AND mdet.MoneyDetString = ?MoneyDetString" + i
                            + "  AND mdet.MoneyDetType = ?MoneyDetType" + i
                            + " " + string.Format(" AND mdet.MoneyPos = '{0}' ", MoneySrch.MoneyDetailList[i].MoneyPos)
                            + string.Format(" AND mdet.MoneyNeg = '{0}') OR ", MoneySrch.MoneyDetailList[i].MoneyNeg);
                    cmd1.Parameters.AddWithValue("?MoneyDetString" + i, MoneySrch.MoneyDetailList[i].MoneyDetString);
                    cmd1.Parameters.AddWithValue("?MoneyDetType" + i, MoneySrch.MoneyDetailList[i].MoneyDetType);
                }
            }
            // Cuts the trailing "OR " left by the last clause. With no usable details the detail
            // filter is left out and only type, string and date are checked.
            if (MoneyDet_str != "")
                MoneyDet_str = MoneyDet_str.Substring(0, MoneyDet_str.Length - 3);
            Money Money = null;
            cmd1.CommandText = " SELECT DISTINCT m.*" +
                    " FROM " + Table + " AS m" +
                    " JOIN " + Table1 + " AS mdet ON m.MoneyId = mdet.MoneyId" +
                    " WHERE m.MoneyType = ?MoneyType" +
                    " AND m.MoneyString = ?MoneyString" +
                    " AND DATE(m.MoneyDate) = DATE(NOW())" +
                    (MoneyDet_str != "" ? " AND (" + MoneyDet_str + ")" : "") +
                    " LIMIT 1;";
            cmd1.Parameters.AddWithValue("?MoneyType", MoneySrch.MoneyType);
            cmd1.Parameters.AddWithValue("?MoneyString", MoneySrch.MoneyString);

            MySql.Data.MySqlClient.MySqlDataReader myData = cmd1.ExecuteReader();
            if (myData.Read())
            {
                Money = new Money();
                int i = 0;

                // Columns are read by position, so the order of the table's columns must match
                // this list. When logid is positive, the column right after MoneyId is skipped
                // because the table being read has an extra column there.
                Money.MoneyId = myData.GetInt64(i++);
                if (logid > 0)
                    i++;
                Money.MoneyType = myData.GetValue<string>(i++);
                Money.MoneyString = myData.GetValue<string>(i++);
                Money.MoneyDate = myData.GetDateTime(i++);
                Money.MoneyInsertDate = myData.GetDateTime(i++);
                Money.CurrId = myData.GetInt32(i++);
                Money.CurrVal = myData.GetDouble(i++);
                Money.MoneyUserId = myData.GetInt32(i++);
                Money.TypeCNTR = myData.GetInt32(i++);
                Money.MoneyNotes1 = myData.GetValue<string>(i++);
                Money.MoneyNotes2 = myData.GetValue<string>(i++);
                Money.MoneyHand = myData.GetValue<string>(i++);
                Money.MoneyPrjId = myData.GetInt64(i++);
                Money.FileId = myData.GetInt64(i++);
                Money.isActive = myData.GetChar(i++);
                // The reader is closed before details and checks are loaded, because the
                // connection cannot run another query on cmd1 while a reader is still open.
                myData.Close();

                Money.MoneyDetailList = Money.retreiveMoneyDetList(cmd1, Table1, logid);
                // When a logid is given, checks are read from the table with the "log" suffix, and
                // the same logid is passed on.
                Money.CheckDetailList = Money.RetreiveCheckList(cmd1, "checksdet" + ((logid != 0) ? "log" : ""), logid);


            }
            else
                myData.Close();
            return Money;
        }
        /// <summary>
        /// Loads one record by id, with an optional logid filter, and returns null when no row
        /// matches. Details and checks are loaded after the reader is closed, just as in
        /// retreiveMoneyBySearch.
        /// </summary>
        public static Money retreiveMoney(long ID, MySql.Data.MySqlClient.MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet", long logid = 0)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.Localcmd;
            Money Money = null;
            cmd1.CommandText = "SELECT * FROM " + Table + " WHERE MoneyId = " + ID.ToString()
                + ((logid > 0) ? " AND logid = '" + logid.ToString() + "'  " : " ") + " LIMIT 1;";

            MySql.Data.MySqlClient.MySqlDataReader myData = cmd1.ExecuteReader();
            if (myData.Read())
            {
                Money = new Money();
                int i = 0;

                Money.MoneyId = myData.GetInt64(i++);
                if (logid > 0)
                    i++;
                Money.MoneyType = myData.GetValue<string>(i++);
                Money.MoneyString = myData.GetValue<string>(i++);
                Money.MoneyDate = myData.GetDateTime(i++);
                Money.MoneyInsertDate = myData.GetDateTime(i++);
                Money.CurrId = myData.GetInt32(i++);
                Money.CurrVal = myData.GetDouble(i++);
                Money.MoneyUserId = myData.GetInt32(i++);
                Money.TypeCNTR = myData.GetInt32(i++);
                Money.MoneyNotes1 = myData.GetValue<string>(i++);
                Money.MoneyNotes2 = myData.GetValue<string>(i++);
                Money.MoneyHand = myData.GetValue<string>(i++);
                Money.MoneyPrjId = myData.GetInt64(i++);
                Money.FileId = myData.GetInt64(i++);
                Money.isActive = myData.GetChar(i++);
                myData.Close();

                Money.MoneyDetailList = Money.retreiveMoneyDetList(cmd1, Table1, logid);

                Money.CheckDetailList = Money.RetreiveCheckList(cmd1, "checksdet" + ((logid != 0) ? "log" : ""), logid);


            }
            else
                myData.Close();
            return Money;
        }
        #endregion
        /// <summary>
        /// Returns the date of the newest Salary record as a string, with "|" and its moneyid
        /// appended when getMoneyid is true, so callers split on '|'. The result is an empty string
        /// when no Salary record exists.
        /// </summary>
        public static string LastSalaryDate(bool getMoneyid = false)
        {
            string Date = "";
            Database.MySQLClass.Localcmd.CommandText = "SELECT MoneyDate,moneyid FROM money WHERE MoneyType = '" + Global.Enums.MoneyType.Salary.ToString() + "' ORDER BY MoneyDate DESC LIMIT 1;";
            MySql.Data.MySqlClient.MySqlDataReader myData = Database.MySQLClass.Localcmd.ExecuteReader();
            if (myData.Read())
                Date = myData.GetValue<string>(0) + (getMoneyid ? "|" + myData.GetValue<string>(1) : "");
            myData.Close();

            return Date;
        }
    }
}
