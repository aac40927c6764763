/*
 * Stores financial vouchers in MySQL as a money header row plus moneydet detail lines and Check
 * records, and supports inserting, updating, soft and hard deleting, and looking them up. Almost
 * every method runs on the shared MySQLClass.cmd1 command, either by default or directly, so they
 * share one connection and one parameter collection. Insert and Update send START TRANSACTION,
 * write the header, then the detail lines, then COMMIT, and roll back on MySqlException. Check
 * records are keyed by MoneyId * 10 plus a small suffix. Detail lines whose Checks flag is 1 or 2
 * are rewritten to that same key, which ties them to their checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    [Serializable]
    public partial class Money : ICloneable
    {
        /// <summary>
        /// Values stored in MoneyType. A new Money defaults to the expenses value, and Insert and
        /// Update compare MoneyType against Enums.MoneyType names to decide whether check records
        /// are written.
        /// </summary>
        public const string MoneyType_PAYMENT_VOUCHER = "MoneyOut01";//سند صرف
        public const string MoneyType_EXPENSES = "Money0C01";//مصروفات عمومية
        public const string MoneyType_CASH_RECEIPT = "MoneyIn01";//سند قبض

        public Int64 MoneyId { get; set; }
        public Int64 LogId { get; set; }
        public string MoneyType { get; set; }
        public DateTime MoneyDate { get; set; }
        public DateTime MoneyInsertDate { get; set; }
        public int CurrId { get; set; }
        public double CurrVal { get; set; }
        public string MoneyString { get; set; }
        public int MoneyUserId { get; set; }

        /// <summary>
        /// لتسجيل العداد الخاص بكل نوع من الحركات المالية
        /// </summary>
        public int TypeCNTR { get; set; }
        public string MoneyNotes1 { get; set; }
        public string MoneyNotes2 { get; set; }
        public string MoneyHand { get; set; }
        public Int64 MoneyPrjId { get; set; }
        public Int64 FileId { get; set; }
        /// <summary>
        /// 'Y' marks a live voucher. delete() sets it to 'N' instead of removing the row, and the
        /// value is written as a single quoted character.
        /// </summary>
        public char isActive { get; set; }
        /// <summary>
        /// Child rows of the voucher. Insert and Update write them after the header, and the
        /// retrieve methods fill them from the detail and check tables.
        /// </summary>
        public List<MoneyDet> MoneyDetailList { get; set; }
        public List<Check> CheckDetailList { get; set; }


        public int defval { get; set; }
        public long DumpVal { get; set; }


        /// <summary>
        /// Sets defaults so a voucher can be saved without further setup: both dates are now,
        /// currency 1 at rate 1, project 1, empty notes, and the lists are empty rather than null.
        /// UserParameter.CurrentUser must already be set, because its UserId is read here.
        /// </summary>
        public Money()
        {
            MoneyDate = DateTime.Now;
            MoneyInsertDate = DateTime.Now;
            MoneyDetailList = new List<MoneyDet>();
            CheckDetailList = new List<Check>();
            MoneyType = MoneyType_EXPENSES;
            CurrId = 1;
            CurrVal = 1;
            MoneyPrjId = 1;
            MoneyNotes1 = "";
            MoneyNotes2 = "";
            MoneyHand = "";
            FileId = 0;
            isActive = 'Y';
            DumpVal = 0;
            MoneyUserId = UserParameter.CurrentUser.UserId;
        }


        /// <summary>
        /// Returns true only when the header, all detail lines and the check records were sent and
        /// COMMIT ran. On MySqlException it rolls back and returns false, while any other exception
        /// type propagates to the caller. Table and Table1 let the same code write into other
        /// tables with the same layout.
        /// </summary>
        public bool Insert(MySqlCommand cmd1 = null,
            string Table = "money", string Table1 = "moneydet")
        {
            try
            {
                // With no command passed, the shared connection is used, so the transaction below
                // covers everything else sent on that command until COMMIT.
                cmd1 ??= MySQLClass.cmd1;

                // Fetched before START TRANSACTION is sent. TypeCNTR is the per-type running
                // number written into the new row.
                TypeCNTR = getTypeCount(MoneyType, cmd1);
                // START TRANSACTION, the INSERT and SELECT LAST_INSERT_ID() go to the server as
                // one multi-statement text. ExecuteScalar returns the single value, which is the
                // new auto-increment id.
                cmd1.CommandText = "START TRANSACTION;";
                cmd1.CommandText +=
                    "INSERT INTO " + Table + " (MoneyType,MoneyString,MoneyDate,MoneyInsertDate,CurrId,CurrVal,MoneyUserId,TypeCNTR,MoneyNotes1,MoneyNotes2,MonayHand,MoneyPrjId,FileId,isActive) " +
                    " VALUES (?MoneyType,?MoneyString,'" + MoneyDate.ToString(HelperVars.DateTimeFormat) + "','" + MoneyInsertDate.ToString(HelperVars.DateTimeFormat) + "','" +
                    CurrId.ToString() + "','" + CurrVal.ToString(CultureInfo.InvariantCulture) + "','" + MoneyUserId.ToString() + "','" + TypeCNTR.ToString() + "',?MoneyNotes1,?MoneyNotes2,?MoneyHand,'" +
                    MoneyPrjId.ToString() + "','" + FileId.ToString() + "','" + isActive.ToString() + "');";

                // The shared command may still hold parameters from an earlier call, so they are
                // cleared before the free-text fields are bound. Dates, ids and numbers are
                // concatenated instead. CurrVal uses the invariant culture so 1.5 is written as
                // "1.5" and not "1,5" under a comma-decimal locale.
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?MoneyType", MySqlDbType.VarChar).Value = MoneyType;
                cmd1.Parameters.Add("?MoneyString", MySqlDbType.VarChar).Value = MoneyString;
                cmd1.Parameters.Add("?MoneyNotes1", MySqlDbType.Text).Value = MoneyNotes1;
                cmd1.Parameters.Add("?MoneyNotes2", MySqlDbType.Text).Value = MoneyNotes2;
                cmd1.Parameters.Add("?MoneyHand", MySqlDbType.Text).Value = MoneyHand;

                // LAST_INSERT_ID is per connection, so it returns this INSERT's id even when other
                // clients insert at the same time.
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MoneyId = Convert.ToInt64(cmd1.ExecuteScalar());

                if (Vars.SaveQueries) Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);



                // Detail lines are inserted only after the voucher row is written, because they
                // need the MoneyId it was given.
                for (int i = 0; i < MoneyDetailList.Count; i++)
                {
                    MoneyDetailList[i].MoneyId = MoneyId;
                    // A flag of 1 or 2 becomes the check key of this voucher. With MoneyId 57,
                    // flag 1 becomes 571 and flag 2 becomes 572, which match the keys used for
                    // CheckDetailList below.
                    if (MoneyDetailList[i].Checks == 1) MoneyDetailList[i].Checks = MoneyId * 10 + 1;
                    else if (MoneyDetailList[i].Checks == 2) MoneyDetailList[i].Checks = MoneyId * 10 + 2;
                    MoneyDetailList[i].insert(cmd1, Table1);

                }

                //update operation
                // جعل حالة الشيك خارجية أو داخلية في حالة سند القبض أو الصرف أو الشيك المشخص
                if(MoneyType.Equals(Enums.MoneyType.MoneyIn.ToString()) 
                    || MoneyType.Equals(Enums.MoneyType.MoneyOut.ToString())
                    || MoneyType.Equals(Enums.MoneyType.MoneyChckB.ToString())
                    || MoneyType.Equals(Enums.MoneyType.MoneyChckI.ToString()))
                {
                    // Check records are written only for the four voucher types in the condition
                    // above, and the option lookup is repeated for each check.
                    for (int i = 0; i < CheckDetailList.Count; i++)
                    {
                        if (SystemOptions.GetVal("Commission-Sys").Equals("Y"))
                        {
                            CheckDetailList[i].UpdateCommissionCounter(MoneyId);
                        }

                        // Picks the check key. An Out check, or an In check on a MoneyIn,
                        // MoneyChckI or MoneyChckB voucher, gets MoneyId*10+1. An In check on a
                        // MoneyOut voucher gets +2. Any other status uses its list position. With
                        // MoneyId 57, those give 571, 572, and 573 for the third check (i = 2).
                        if (CheckDetailList[i].Status.Equals(Enums.CheckDetailStatus.Out.ToString())
                        || (CheckDetailList[i].Status.Equals(Enums.CheckDetailStatus.In.ToString())
                        && (MoneyType.Equals(Enums.MoneyType.MoneyIn.ToString())
                        || MoneyType.Equals(Enums.MoneyType.MoneyChckI.ToString()) || MoneyType.Equals(Enums.MoneyType.MoneyChckB.ToString()))))
                        {
                            CheckDetailList[i].Insert(MoneyId * 10 + 1);
                        }
                        else if (CheckDetailList[i].Status.Equals("In")) CheckDetailList[i].Insert(MoneyId * 10 + 2);
                        else CheckDetailList[i].Insert(MoneyId * 10 + (i + 1));
                    }
                }

                // Reached only if nothing above threw, so the header, the detail lines and the
                // check writes are committed together.
                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(cmd1.CommandText);

                return true;

            }
            catch (MySqlException)
            {
                // The command may still hold the failed text and parameters, and RollbackQuietly
                // replaces both before sending ROLLBACK.
                RollbackQuietly(cmd1);
            }
            return false;

        }

        /// <summary>
        /// Writes only the header row, into the fixed money table, using the MoneyId and TypeCNTR
        /// already on the object instead of generating them. Detail lines and checks are not
        /// written. The caller must supply the command, because there is no default.
        /// </summary>
        public bool SPInsert(MySqlCommand cmd1)
        {
            try
            {
                cmd1.CommandText = "START TRANSACTION;";
                cmd1.CommandText +=
                    "INSERT INTO money (MoneyId,MoneyType,MoneyString,MoneyDate,MoneyInsertDate,CurrId,CurrVal,MoneyUserId,TypeCNTR,MoneyNotes1,MoneyNotes2,MonayHand,MoneyPrjId,FileId,isActive) " +
                    " VALUES ('" + MoneyId.ToString() + "',?MoneyType,?MoneyString,'" + MoneyDate.ToString(HelperVars.DateTimeFormat) + "','" + MoneyInsertDate.ToString(HelperVars.DateTimeFormat) + "','" +
                    CurrId.ToString() + "','" + CurrVal.ToString(CultureInfo.InvariantCulture) + "','" + MoneyUserId.ToString() + "','" + TypeCNTR.ToString() + "',?MoneyNotes1,?MoneyNotes2,?MoneyHand,'" +
                    MoneyPrjId.ToString() + "','" + FileId.ToString() + "','" + isActive.ToString() + "');";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?MoneyType", MySqlDbType.VarChar).Value = MoneyType;
                cmd1.Parameters.Add("?MoneyString", MySqlDbType.VarChar).Value = MoneyString;
                cmd1.Parameters.Add("?MoneyNotes1", MySqlDbType.Text).Value = MoneyNotes1;
                cmd1.Parameters.Add("?MoneyNotes2", MySqlDbType.Text).Value = MoneyNotes2;
                cmd1.Parameters.Add("?MoneyHand", MySqlDbType.Text).Value = MoneyHand;

                cmd1.ExecuteNonQuery();

                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
                return true;

            }
            catch (MySqlException)
            {
                RollbackQuietly(cmd1);
            }
            return false;
        }

        /// <summary>
        /// Rewrites every header column except TypeCNTR, keyed on MoneyId. The detail lines are
        /// replaced by deleting them and inserting them again, and the checks are updated with the
        /// same key rules as Insert. It returns true after COMMIT, or false after a rollback on
        /// MySqlException.
        /// </summary>
        public bool Update(MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet")
        {
            cmd1 ??= MySQLClass.cmd1;
            try
            {
                cmd1.CommandText = "START TRANSACTION;";
                cmd1.CommandText +=
                    "UPDATE " + Table + " SET " +
                    " MoneyType = ?MoneyType, " +
                    " MoneyString = ?MoneyString, " +
                    " MoneyDate = '" + MoneyDate.ToString(HelperVars.DateTimeFormat) + "', " +
                    " MoneyInsertDate = '" + MoneyInsertDate.ToString(HelperVars.DateTimeFormat) + "', " +
                    " CurrId = " + CurrId.ToString() + ", " +
                    " CurrVal = " + CurrVal.ToString(CultureInfo.InvariantCulture) + ", " +
                    " MoneyUserId = " + MoneyUserId.ToString() + ", " +
                    " MoneyNotes1 = ?MoneyNotes1, " +
                    " MoneyNotes2 = ?MoneyNotes2, " +
                    " MonayHand = ?MoneyHand, " +
                    " MoneyPrjId = " + MoneyPrjId.ToString() + ", " +
                    " FileId = " + FileId.ToString() + ", " +
                    " isActive = '" + isActive.ToString() + "'" +
                    " WHERE MoneyId = " + MoneyId.ToString() + ";";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?MoneyType", MySqlDbType.VarChar).Value = MoneyType;
                cmd1.Parameters.Add("?MoneyString", MySqlDbType.VarChar).Value = MoneyString;
                cmd1.Parameters.Add("?MoneyNotes1", MySqlDbType.Text).Value = MoneyNotes1;
                cmd1.Parameters.Add("?MoneyNotes2", MySqlDbType.Text).Value = MoneyNotes2;
                cmd1.Parameters.Add("?MoneyHand", MySqlDbType.Text).Value = MoneyHand;

                cmd1.ExecuteNonQuery();

                if (Vars.SaveQueries) Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);

                //retract money details
                MoneyDet.deleteMoneyDetList(MoneyId, cmd1, "", Table1);

                // The stored detail lines were removed just above, so the current list is inserted
                // in full. Flags of 1 or 2 are turned into MoneyId*10+1 or +2, as in Insert.
                for (int i = 0; i < MoneyDetailList.Count; i++)
                {
                    MoneyDetailList[i].MoneyId = MoneyId;
                    if (MoneyDetailList[i].Checks == 1) MoneyDetailList[i].Checks = MoneyId * 10 + 1;
                    else if (MoneyDetailList[i].Checks == 2) MoneyDetailList[i].Checks = MoneyId * 10 + 2;
                    MoneyDetailList[i].insert(cmd1, Table1);

                }

                //update operation
                // جعل حالة الشيك خارجية أو داخلية في حالة سند القبض
                if (MoneyType.Equals(Enums.MoneyType.MoneyIn.ToString())
                    || MoneyType.Equals(Enums.MoneyType.MoneyOut.ToString())
                    || MoneyType.Equals(Enums.MoneyType.MoneyChckB.ToString())
                    || MoneyType.Equals(Enums.MoneyType.MoneyChckI.ToString()))
                    for (int i = 0; i < CheckDetailList.Count; i++)
                    {
                        if (SystemOptions.GetVal("Commission-Sys").Equals("Y"))
                        {
                            CheckDetailList[i].UpdateCommissionCounter(MoneyId);
                        }

                        // Same key choice as in Insert, but existing check records are updated
                        // instead of inserted: +1 for Out, or for In on receipt and check-type
                        // vouchers, +2 for In on MoneyOut, and otherwise the position i+1.
                        if (CheckDetailList[i].Status.Equals(Enums.CheckDetailStatus.Out.ToString())
                        || (CheckDetailList[i].Status.Equals(Enums.CheckDetailStatus.In.ToString())
                        && (MoneyType.Equals(Enums.MoneyType.MoneyIn.ToString())
                        || MoneyType.Equals(Enums.MoneyType.MoneyChckI.ToString())
                        || MoneyType.Equals(Enums.MoneyType.MoneyChckB.ToString())
                        )))
                        {
                            CheckDetailList[i].Update(MoneyId * 10 + 1);
                        }
                        else if (CheckDetailList[i].Status.Equals("In")) CheckDetailList[i].Update(MoneyId * 10 + 2);
                        else CheckDetailList[i].Update(MoneyId * 10 + (i + 1));
                    }



                cmd1.CommandText = "COMMIT;";
                cmd1.ExecuteNonQuery();

                if (Vars.SaveQueries) Functions.SaveLogQueries(cmd1.CommandText);

                return true;

            }
            catch (MySqlException)
            {
                RollbackQuietly(cmd1);
            }
            return false;

        }

        /// <summary>
        /// Used after a failed transaction. Any exception from the rollback itself, such as one
        /// from a dropped connection, is swallowed, so the caller still returns false instead of
        /// throwing.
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
        /// Soft delete: the row stays in the table with isActive 'N', and the detail lines and
        /// checks are left untouched. The in-memory flag changes only after the UPDATE succeeded.
        /// It returns false on MySqlException.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE money SET " +
                   " isActive = 'N' " +
                   " WHERE MoneyId = '" + MoneyId.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();
                isActive = 'N';
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;

            }
            catch (MySqlException)
            {
            }
            return false;

        }

        /// <summary>
        /// Ids is a comma-separated list of invoice ids placed inside IN (...), so it must not be
        /// empty. The money rows are deleted first, because their subquery finds voucher ids
        /// through the moneydet rows that the second statement removes. Errors are not caught.
        /// </summary>
        public static void PermenantDeleteByIds(string Ids)
        {
            MySQLClass.cmd1.CommandText = "DELETE FROM money WHERE Moneyid IN " + "(SELECT Moneyid FROM moneydet where theinvoiceid in (" + Ids + "));" +
             "DELETE FROM moneydet WHERE theinvoiceid IN (" + Ids + ");";
            MySQLClass.cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// MoneyId here is a comma-separated list of voucher ids. Header and detail rows for all of
        /// them are removed in one command, with no transaction or error handling.
        /// </summary>
        public static void PermenantDeleteByMoneyIds(string MoneyId)
        {
            MySQLClass.cmd1.CommandText = "DELETE FROM money WHERE Moneyid IN (" + MoneyId + ");";

            MySQLClass.cmd1.CommandText += "DELETE FROM moneydet WHERE Moneyid IN (" + MoneyId + ");";

            MySQLClass.cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Hard-deletes this voucher's header, its detail lines and its check rows, with each table
        /// name replaceable. Failures in the first two deletes propagate, and any failure during
        /// the check delete is ignored.
        /// </summary>
        public void PermenantDeleteMoney(string Table = "money", string TableDet = "moneydet", string TableCheck = "checksdet", MySqlCommand cmd1 = null)
        {
            cmd1 ??= MySQLClass.cmd1;

            cmd1.CommandText = " Delete From " + Table + " WHERE " + Table + ".moneyId = '" + MoneyId.ToString() + "';";
            cmd1.ExecuteNonQuery();

            cmd1.CommandText += " Delete From " + TableDet + " WHERE " + TableDet + ".moneyId = '" + MoneyId.ToString() + "';";
            cmd1.ExecuteNonQuery();

            try
            {
                // Check rows are found by the two keys that Insert assigns, MoneyId*10+2 and
                // MoneyId*10+1. For MoneyId 57 these are 572 and 571.
                cmd1.CommandText += " Delete From " + TableCheck + " WHERE " + TableCheck + ".moneyId = '" + (MoneyId * 10 + 2).ToString() + "'" +
              " OR " + TableCheck + ".moneyId = " +
              "'" + (MoneyId * 10 + 1).ToString() + "';";
                cmd1.ExecuteNonQuery();
            }
            catch { }
        }

        /// <summary>
        /// For every voucher whose type contains "invo", the last space-separated word of
        /// MoneyString is replaced with that row's TypeCNTR. It returns false on MySqlException.
        /// </summary>
        public static bool updateMoneyString()
        {
            try
            {
                // SUBSTRING_INDEX(...,' ',-1) takes the text after the last space, so "Invoice No
                // 15" with TypeCNTR 22 becomes "Invoice No 22". A string with no space is replaced
                // entirely by the counter.
                MySQLClass.cmd1.CommandText = " UPDATE money SET " +
                   " MoneyString = REPLACE(MoneyString,SUBSTRING_INDEX(MoneyString,' ',-1), TypeCNTR) " +
                   " WHERE MoneyType LIKE '%invo%';"; //to replace numberInBill

                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;

            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// str is appended after the table name, so it is expected to be a WHERE clause or to be
        /// empty. When it is empty, every voucher header is deleted, and detail rows are not
        /// touched.
        /// </summary>
        public static bool DeleteAll(string str = "")
        {
            try
            {
                // Resetting AUTO_INCREMENT lets new ids start again at 1 once the table is empty.
                // If rows remain, MySQL keeps the counter above the highest remaining id.
                MySQLClass.cmd1.CommandText = "DELETE FROM money " + str + ";ALTER TABLE money AUTO_INCREMENT = 1;";
                MySQLClass.cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries) Functions.SaveLogQueries(MySQLClass.cmd1.CommandText);
                return true;

            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// Same statements as DeleteAll, run asynchronously, but the query is not written to the
        /// query log.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> DeleteAllAsync(string str = "")
        {

            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM money " + str + ";ALTER TABLE money AUTO_INCREMENT = 1;";
                await MySQLClass.cmd1.ExecuteNonQueryAsync();
                return true;

            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Looks for a voucher dated today on the server with the same type and MoneyString, and,
        /// when the search carries amounts, at least one detail line matching account, text, type
        /// and both amounts. It returns the first match with its lists loaded, or null.
        /// </summary>
        public static Money retreiveMoneyBySearch(Money MoneySrch, MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet", Int64 logid = 0)
        {
            cmd1 ??= MySQLClass.cmd1;

            string itms = "";

            cmd1.Parameters.Clear();
            for (int i = 0; i < MoneySrch.MoneyDetailList.Count; i += 2)
            {
                // Lines with both amounts zero carry no money, so they add no condition.
                if (MoneySrch.MoneyDetailList[i].MoneyPos != 0 || MoneySrch.MoneyDetailList[i].MoneyNeg != 0)
                {
                    itms += " (mdet.theAccountId = ?acc" + i + " " +
                        " AND mdet.MoneyDetString = ?detStr" + i + " " +
                        " AND mdet.MoneyDetType = ?detType" + i + " " +
                        " AND mdet.MoneyPos = '" + MoneySrch.MoneyDetailList[i].MoneyPos + "' " +
                        " AND mdet.MoneyNeg = '" + MoneySrch.MoneyDetailList[i].MoneyNeg + "') OR ";
                    cmd1.Parameters.AddWithValue("?acc" + i, MoneySrch.MoneyDetailList[i].theAccountId);
                    cmd1.Parameters.AddWithValue("?detStr" + i, MoneySrch.MoneyDetailList[i].MoneyDetString);
                    cmd1.Parameters.AddWithValue("?detType" + i, MoneySrch.MoneyDetailList[i].MoneyDetType);
                }
            }

            // This cuts the trailing "OR" so the clause parses. If no line qualifies, itms stays
            // empty and no detail condition is added.
            if (itms != "") itms = itms.Substring(0, itms.Length - 3);

            Money mon = null;
            // DISTINCT is needed because the join gives one row per matching detail line, and
            // several lines of the same voucher may match.
            cmd1.CommandText = " SELECT DISTINCT m.* " +
                    " FROM " + Table + " AS m JOIN " + Table1 + " AS mdet ON m.MoneyId = mdet.MoneyId " +
                    " WHERE m.MoneyType = ?MoneyType " +
                    " AND m.MoneyString = ?MoneyString " +
                    " AND DATE(m.MoneyDate) = DATE(NOW()) " +
                    (itms != "" ? " AND (" + itms + ") " : "") +
                    " LIMIT 1;";
            cmd1.Parameters.AddWithValue("?MoneyType", MoneySrch.MoneyType);
            cmd1.Parameters.AddWithValue("?MoneyString", MoneySrch.MoneyString);
            // The reader must be closed before the detail and check lists are loaded, because they
            // reuse this command and its connection, and MySQL allows only one open reader per
            // connection.
            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                mon = new Money();
                int j = 0;
                // Columns are read by position, so this order must match the table's column order.
                // In log tables the second column is logid, which is why one column is skipped
                // when logid > 0.
                mon.MoneyId = reader.GetInt64(j++);
                if (logid > 0) j++;
                mon.MoneyType = reader.GetValue<string>(j++);
                mon.MoneyString = reader.GetValue<string>(j++);
                mon.MoneyDate = reader.GetDateTime(j++);
                mon.MoneyInsertDate = reader.GetDateTime(j++);
                mon.CurrId = reader.GetInt32(j++);
                mon.CurrVal = reader.GetDouble(j++);
                mon.MoneyUserId = reader.GetInt32(j++);
                mon.TypeCNTR = reader.GetInt32(j++);
                mon.MoneyNotes1 = reader.GetValue<string>(j++);
                mon.MoneyNotes2 = reader.GetValue<string>(j++);
                mon.MoneyHand = reader.GetValue<string>(j++);
                mon.MoneyPrjId = reader.GetInt64(j++);
                mon.FileId = reader.GetInt64(j++);
                mon.isActive = reader.GetChar(j++);
                reader.Close();

                // When logid is non-zero, the detail and check lists come from the log tables,
                // with "log" appended to the checks table name.
                mon.MoneyDetailList = mon.retreiveMoneyDetList(cmd1, Table1, logid);
                mon.CheckDetailList = mon.RetreiveCheckList(cmd1, "checksdet" + (logid != 0 ? "log" : ""), logid);

            }
            else
                reader.Close();

            return mon;

        }

        /// <summary>
        /// Loads one voucher by id, together with its detail lines and checks, or returns null if
        /// no row matches. A positive logid also requires a matching logid column, for reading a
        /// logged copy from a log table passed as Table.
        /// </summary>
        public static Money retreiveMoney(Int64 ID, MySqlCommand cmd1 = null, string Table = "money", string Table1 = "moneydet", Int64 logid = 0)
        {
            cmd1 ??= MySQLClass.cmd1;

            Money mon = null;
            // Columns are read by position below, with the same order and logid skip as in
            // retreiveMoneyBySearch, so SELECT * depends on the table's physical column order.
            cmd1.CommandText =
                " SELECT * " +
                " FROM " + Table +
                " WHERE MoneyId = " + ID.ToString() + (logid > 0 ? " AND logid = '" + logid.ToString() + "'  " : " ") +
                " LIMIT 1;";

            MySqlDataReader reader = cmd1.ExecuteReader();
            if (reader.Read())
            {
                mon = new Money();
                int i = 0;
                mon.MoneyId = reader.GetInt64(i++);
                if (logid > 0) i++;
                mon.MoneyType = reader.GetValue<string>(i++);
                mon.MoneyString = reader.GetValue<string>(i++);
                mon.MoneyDate = reader.GetDateTime(i++);
                mon.MoneyInsertDate = reader.GetDateTime(i++);
                mon.CurrId = reader.GetInt32(i++);
                mon.CurrVal = reader.GetDouble(i++);
                mon.MoneyUserId = reader.GetInt32(i++);
                mon.TypeCNTR = reader.GetInt32(i++);
                mon.MoneyNotes1 = reader.GetValue<string>(i++);
                mon.MoneyNotes2 = reader.GetValue<string>(i++);
                mon.MoneyHand = reader.GetValue<string>(i++);
                mon.MoneyPrjId = reader.GetInt64(i++);
                mon.FileId = reader.GetInt64(i++);
                mon.isActive = reader.GetChar(i++);
                reader.Close();

                mon.MoneyDetailList = mon.retreiveMoneyDetList(cmd1, Table1, logid);
                mon.CheckDetailList = mon.RetreiveCheckList(cmd1, "checksdet" + (logid != 0 ? "log" : ""), logid);
            }
            else
                reader.Close();

            return mon;

        }

        /// <summary>
        /// Returns the MoneyDate of the most recent Salary voucher as a string, or an empty string
        /// if there is none. With getMoneyid, its id is appended after a pipe, such as "date|812",
        /// and callers have to split on "|".
        /// </summary>
        public static string LastSalaryDate(bool getMoneyid = false)
        {
            string lastSalDate = "";
            MySQLClass.cmd1.CommandText = "SELECT MoneyDate,moneyid FROM money WHERE MoneyType = '" + Enums.MoneyType.Salary.ToString() + "' ORDER BY MoneyDate" +
                   " DESC LIMIT 1;";
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                // Both columns are read as strings through GetValue<string>, so the date text is
                // whatever form that conversion produces, not HelperVars.DateTimeFormat.
                lastSalDate = reader.GetValue<string>(0) + (getMoneyid ? ("|" + reader.GetValue<string>(1)) : "");
            }
            reader.Close();
            return lastSalDate;

        }

    }
}
