/*
 * Stores cheques of the checksdet table as Check objects and reads them back. Almost every
 * statement goes through the shared command Database.MySQLClass.Localcmd, so each reader must be
 * closed before the next statement runs and calls must not overlap. Rows form chains through
 * RefId: a new plain check becomes its own root, and later rows for the same cheque carry the
 * root's CheckId. Money links to cheques through moneydet.checks = checksdet.MoneyId, and many
 * queries group money ids by all digits but the last. Insert and the Update methods write rows and
 * upload images named after RefId; the static methods build reports, counts, sums and lists.
 */
using CydeLio.Global;
using CydeLio.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace CydeLio.Classes {

    /// <summary>
    /// Mirrors one checksdet row. The fourteen stored columns run CheckId, MoneyId, Status,
    /// CheckDate, CheckValue, ChID, BankId, CheckString, CheckNote, CheckBack, BranchBank,
    /// Returned, AccountOwnerNo, RefId, and every positional reader in this class relies on that
    /// order. The other members live only in memory. Clone uses MemberwiseClone, so the copy shares
    /// the same Image objects with the original.
    /// </summary>
    [Serializable]
    public class Check : ICloneable {

        public string RowId { get; set; }
        /// <summary>
        /// Primary key of the row. Zero marks a check not yet stored: Update(long) inserts instead
        /// of updating when the value is not above zero, and Insert replaces it with the
        /// LAST_INSERT_ID value. Before that replacement, Insert still uses the old value to close
        /// the previous row of the chain.
        /// </summary>
        public long CheckId { get; set; }
        /// <summary>
        /// Backing field for the read-only MoneyId. Apart from the reader helpers, only
        /// Insert(moneyId) sets it, so Update() and the update path of Update(long) write whatever
        /// money id the object already holds.
        /// </summary>
        protected long _MoneyId;
        public long MoneyId {
            get { return _MoneyId; }
        }
        /// <summary>
        /// Holds the name of a Global.Enums.CheckDetailStatus member (In, InClosed, Out and
        /// OutClosed appear in this class). It is compared with the enum's ToString, so spelling
        /// and case must match exactly. Several queries also look for any status ending in Closed.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Saved with HelperVars.DateOnlyFormat by Insert and the Update methods, so any time of
        /// day on this value is not written to the row.
        /// </summary>
        public DateTime CheckDate { get; set; }
        /// <summary>
        /// Stored value of the cheque. The display queries divide it by the money row's CurrVal, so
        /// 300 with CurrVal 1.5 shows as 200.
        /// </summary>
        public double CheckValue { get; set; }
        public string ChID { get; set; }
        public int BankId { get; set; }
        public string CheckString { get; set; }
        public string CheckNote { get; set; }
        public string CheckBack { get; set; }
        /// <summary>
        /// Backing field for RefId, the CheckId of the root row of this cheque's chain. It has no
        /// public setter. Insert sets it to the new CheckId for a plain check, Update(long) can
        /// point it at this row, and the readers fill it from the RefId column. Updaterefid writes
        /// DefRefId to the database instead of changing this field.
        /// </summary>
        protected long _RefId;
        public long RefId {
            get { return _RefId; }
        }
        public System.Drawing.Image CheckImage { get; set; }
        public string BranchBank { get; set; }
        public string Returned { get; set; }
        public string AccountOwnerNo { get; set; }
        /// <summary>
        /// Value that Updaterefid writes into the stored RefId column; it does not change RefId on
        /// the object.
        /// </summary>
        public long DefRefId = 0;
        public long DefCheckId = 0;
        public long defrefid1 = 0;
        public bool Del = false;

        /// <summary>
        /// These three flags steer Insert. IsCheckMove marks the row named by the current CheckId
        /// as InClosed before the new row is added, and IsOutCheck marks it OutClosed. When none of
        /// the three is set, Insert makes the new row its own chain root. IsCheckIn is read only at
        /// that last step, where it keeps the new row from becoming a root.
        /// </summary>
        public bool IsCheckIn { get; set; }
        public bool IsCheckMove { get; set; }
        public bool IsOutCheck { get; set; }
        public string ChecksSourceImageName { get; set; }
        /// <summary>
        /// Filled only by the list reader when it reads a log table (islog), from the column named
        /// LogCurrValue.
        /// </summary>
        public double LogCurrValue { get; set; }

        /// <summary>
        /// When not null, Image_Back and Image_Front are turned into bytes and sent after each
        /// Insert, Update and UpdateSp. They are stored as RefId_1.png and RefId_0.png under
        /// UserFiles\Checks plus Vars.DirPrefix, so every row in a chain uses one pair of file
        /// names. A null image skips that upload.
        /// </summary>
        public System.Drawing.Image Image_Back { get; set; }
        public System.Drawing.Image Image_Front { get; set; }
        public string AccId { get; set; }

        //---------
        public Check() {
            // Defaults: the due date is the current moment, the flags are off, there are no
            // images, and Returned and BranchBank start as empty strings. The other text fields
            // stay null and are written as empty strings through Esc.
            CheckDate = System.DateTime.Now;
            DefRefId = 0;
            DefCheckId = 0;
            IsCheckIn = false;
            IsCheckMove = false;
            IsOutCheck = false;
            IsOutCheck = false;
            Image_Back = null;
            Image_Front = null;
            Returned = "";
            BranchBank = "";
        }
        //---------
        public object Clone() { return MemberwiseClone(); }
        //---------
        private static string Esc(string s) {
            // Escapes a text value so it can sit inside single quotes in the hand-built SQL; null
            // becomes an empty string. Only the string fields of Insert, Update and UpdateSp and a
            // few whole search texts pass through here. Numbers are appended with ToString.
            return s == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(s);
        }
        //---------
        public static bool DeleteAll() {
            // Empties checksdet and resets AUTO_INCREMENT to 1, so the next Insert receives
            // CheckId 1. Both statements go in one command text. Only a MySqlException is turned
            // into false; other exceptions reach the caller.
            try {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM checksdet;ALTER TABLE checksdet AUTO_INCREMENT = 1;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        //---------
        public bool Insert(long moneyId) {
            // Stores this check as a new row under moneyId, in a fixed order. First, when a flag
            // or status asks for it, the previous row of the chain (still named by the current
            // CheckId) is closed through Functions.setval, passed column status, table checksdet
            // and key CheckId. Then the new row is inserted and its id read. Only after that is
            // RefId settled and the images sent.
            try {
                _MoneyId = moneyId;
                // The first matching branch wins. A move closes the old row as InClosed, an
                // outgoing cheque closes it as OutClosed, and otherwise a status of In also closes
                // it as InClosed. When none applies, no row is touched. For a check never stored,
                // CheckId is 0 at this point.
                if (IsCheckMove) {
                    global::CydeLio.Global.Functions.setval(global::CydeLio.Classes.Database.MySQLClass.Localcmd, "status", Global.Enums.CheckDetailStatus.InClosed.ToString(), "checksdet", "CheckId", CheckId.ToString());
                } else if (IsOutCheck) {
                    global::CydeLio.Global.Functions.setval(global::CydeLio.Classes.Database.MySQLClass.Localcmd, "status", Global.Enums.CheckDetailStatus.OutClosed.ToString(), "checksdet", "CheckId", CheckId.ToString());
                }
                else if ( Status == Global.Enums.CheckDetailStatus.In.ToString()) {
                    global::CydeLio.Global.Functions.setval(global::CydeLio.Classes.Database.MySQLClass.Localcmd, "status", Global.Enums.CheckDetailStatus.InClosed.ToString(), "checksdet", "CheckId", CheckId.ToString());
                }
                // START TRANSACTION, the INSERT and SELECT LAST_INSERT_ID() are joined into one
                // command text. ExecuteScalar returns the first column of the first row produced,
                // which is the new id.
                Database.MySQLClass.Localcmd.CommandText = "START TRANSACTION;";
                // The VALUES list follows the column order the readers expect, with NULL for the
                // auto-increment CheckId. RefId is written as it stands now: 0 for a new check,
                // which the root step below then corrects.
                Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "INSERT INTO checksdet VALUES (NULL," + MoneyId.ToString() + ",'" + Esc(Status) + "','" + CheckDate.ToString(HelperVars.DateOnlyFormat) + "'," + CheckValue.ToString() + ",'" + Esc(ChID) + "'," + BankId.ToString() + ",'" + Esc(CheckString) + "','" + Esc(CheckNote) + "','" + Esc(CheckBack) + "','" + Esc(BranchBank) + "','" + Esc(Returned) + "','" + Esc(AccountOwnerNo) + "'," + RefId.ToString() + ");";
                Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "SELECT LAST_INSERT_ID();";
                // The new id replaces CheckId here. The old value was needed only by the closing
                // step above.
                CheckId = Convert.ToInt64(Database.MySQLClass.Localcmd.ExecuteScalar());
      
                // COMMIT runs as a second command on the same connection and ends the transaction
                // opened above. If the insert throws, this step is skipped and the method returns
                // false.
                Database.MySQLClass.Localcmd.CommandText = "COMMIT;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
                 
                // At this point CommandText holds only the COMMIT statement, so that is what gets
                // logged when Vars.SaveQueries is on.
                if (Vars.SaveQueries) Functions.SaveLogQueries(Database.MySQLClass.Localcmd.CommandText);

                // A check with no flag becomes the root of its own chain: RefId takes the new id,
                // and Update() rewrites the whole row so the stored RefId matches. Example: the
                // insert returns 57, RefId becomes 57, and row 57 is saved with RefId 57. Update()
                // also sends the images, and the steps below send them again under the same names.
                if (!IsCheckIn && !IsCheckMove && !IsOutCheck) {
                    _RefId = CheckId ;
                    Update();
                }

                // Images are named after _RefId, so a moved or outgoing copy reuses the root's
                // file names. For a root of 57 the front image is UserFiles\Checks plus the prefix
                // plus \57_0.png.
                if (Image_Front != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Front), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + _RefId.ToString() + "_0.png");
                }
                if (Image_Back != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Back), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + _RefId.ToString() + "_1.png");
                }
                // True means the statements ran. A MySqlException gives false, while exceptions of
                // any other type, such as from the image upload, reach the caller.
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }//---------
        /// <summary>
        /// Writes DefRefId into the RefId column of the row with this CheckId. The in-memory RefId
        /// keeps its old value, and a CheckId with no row still returns true.
        /// </summary>
        public bool Updaterefid() {
            try {
                Database.MySQLClass.Localcmd.CommandText = "UPDATE checksdet SET RefId = '" + (DefRefId).ToString() + "' WHERE CheckId = '" + CheckId.ToString() + "';";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        /// <summary>
        /// Overwrites every column except CheckId on the row matching CheckId, wrapped in START
        /// TRANSACTION and COMMIT in a single command. Numbers are quoted and left for MySQL to
        /// convert. Nothing checks that a row matched, so an unknown CheckId still returns true.
        /// The images follow, named after RefId.
        /// </summary>
        public bool Update() {
            try {
                Database.MySQLClass.Localcmd.CommandText = "START TRANSACTION;";
                Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "UPDATE checksdet SET MoneyId = '" + MoneyId.ToString() + "'," + "Status = '" + Esc(Status) + "'," + "CheckDate = '" + CheckDate.ToString(HelperVars.DateOnlyFormat) + "'," + "CheckValue = '" + CheckValue.ToString() + "'," + "ChID = '" + Esc(ChID) + "'," + "BankId = '" + BankId.ToString() + "'," + "CheckString = '" + Esc(CheckString) + "'," + "CheckNote = '" + Esc(CheckNote) + "'," + "CheckBack = '" + Esc(CheckBack) + "'," + "BranchBank = '" + Esc(BranchBank) + "'," + "Returned = '" + Esc(Returned) + "'," + "AccountOwnerNo = '" + Esc(AccountOwnerNo) + "'," + "RefId = '" + RefId.ToString() + "' WHERE CheckId = '" + CheckId.ToString() + "';";
                Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "COMMIT;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();

                if (Image_Front != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Front), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_0.png");
                }
                if (Image_Back != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Back), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_1.png");
                }

                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }

        /// <summary>
        /// Partial update: only BankId, CheckNote, CheckBack, Returned and BranchBank change.
        /// Status, value, dates, money id and RefId of the row stay as stored even if the object
        /// holds other values. The images are still sent under RefId.
        /// </summary>
        public bool UpdateSp() {
            try {
                Database.MySQLClass.Localcmd.CommandText = "START TRANSACTION;";

                Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "UPDATE checksdet SET " +
                     "BankId = '" + BankId.ToString() + "'," +
                     "CheckNote = '" + Esc(CheckNote) + "'," +
                     "CheckBack = '" + Esc(CheckBack) + "'," +
                     "Returned = '" + Esc(Returned) + "'," +
                     "BranchBank = '" + Esc(BranchBank) + "'  " +
                     "WHERE CheckId = '" + CheckId.ToString() + "';";

                Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "COMMIT;";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();

                if (Image_Front != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Front), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_0.png");
                }
                if (Image_Back != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Back), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_1.png");
                }

                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        //---------
        public bool Update(long moneyId) {
            try {
                if (CheckId > 0)
                {
                    // Special path for an incoming check when the last decimal digit of moneyId is
                    // 2 (4532 % 10 = 2). A money id such as 4531 skips it and goes straight to the
                    // plain update.
                    if (Status == Global.Enums.CheckDetailStatus.In.ToString() && moneyId % 10 == 2)
                    {                                              
                        // Looks for another row whose RefId is this CheckId but which is not the
                        // root itself. GetOutCheckByRefId returns an empty Check rather than null
                        // when nothing matches, so the CheckId > 0 test is what detects a hit.
                        Check outCheck = GetOutCheckByRefId(this.CheckId);
                        if (outCheck != null && outCheck.CheckId > 0)
#region The check out is active
                        {
                            // The found row becomes In, its RefId is pointed at this check, and it
                            // is saved first through its own Update(). Then this check becomes
                            // root of itself with status InClosed, and execution falls through to
                            // the full UPDATE below, which stores those changes.
                            outCheck.Status = Global.Enums.CheckDetailStatus.In.ToString();
                            outCheck._RefId = this.CheckId;
                            outCheck.Update();

                            _RefId = this.CheckId;
                            this.Status = Global.Enums.CheckDetailStatus.InClosed.ToString();
                        }
#endregion
#region The check out is not active 
                        else
                        {
                            // No other row in the chain was found. This status test repeats the
                            // one above, so Insert runs with the money id's last digit forced to
                            // 2: 4537 / 10 * 10 + 2 = 4532 through integer division. CheckId still
                            // names the existing row, so with no flags set Insert's In branch
                            // closes that row as InClosed before adding the new one, which then
                            // becomes its own root. The method reports true whatever Insert
                            // returns.
                            if (this.Status.Equals("In")) { 
                                this.Status = Global.Enums.CheckDetailStatus.In.ToString();
                                this.Insert(moneyId / 10 * 10 + 2);
                            }
                            return true;
                        }
#endregion
                    }
                    // Same full-row UPDATE as Update(), keyed by CheckId and wrapped in one
                    // transaction. RefId and Status may have just been changed by the hand-over
                    // branch above.
                    Database.MySQLClass.Localcmd.CommandText = "START TRANSACTION;";
                    Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "UPDATE checksdet SET MoneyId = '" + MoneyId.ToString() + "'," + "Status = '" + Esc(Status) + "'," + "CheckDate = '" + CheckDate.ToString(HelperVars.DateOnlyFormat) + "'," + "CheckValue = '" + CheckValue.ToString() + "'," + "ChID = '" + Esc(ChID) + "'," + "BankId = '" + BankId.ToString() + "'," + "CheckString = '" + Esc(CheckString) + "'," + "CheckNote = '" + Esc(CheckNote) + "'," + "CheckBack = '" + Esc(CheckBack) + "'," + "BranchBank = '" + Esc(BranchBank) + "'," + "Returned = '" + Esc(Returned) + "'," + "AccountOwnerNo = '" + Esc(AccountOwnerNo) + "'," + "RefId = '" + RefId.ToString() + "' WHERE CheckId = '" + CheckId.ToString() + "';";
                    Database.MySQLClass.Localcmd.CommandText = Database.MySQLClass.Localcmd.CommandText + "COMMIT;";
                    Database.MySQLClass.Localcmd.ExecuteNonQuery();

                    if (Image_Front != null) {
                        FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Front), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_0.png");
                    }
                    if (Image_Back != null) {
                        FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Back), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_1.png");
                    }
                    // Logs the UPDATE command text when query logging is on.
                    if (Vars.SaveQueries) Functions.SaveLogQueries(Database.MySQLClass.Localcmd.CommandText);
                }
                else return Insert(moneyId);
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }//---------
        /// <summary>
        /// Deletes the row with the given id. The string goes into the SQL unquoted, so it must be
        /// a plain number. Any exception yields false, and the object's own fields are not used.
        /// </summary>
        public bool DeleteNonStatic(string checkId) {
            try {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM checksdet WHERE CheckId = " + checkId + ";";
                Database.MySQLClass.Localcmd.ExecuteNonQuery(); return true;
            }
            catch (Exception) { return false; }
        }
        //---------
        public static bool Delete(long checkId) {
            try {
                // GetCheckByCheckId returns an empty Check rather than null when no row matches,
                // so the null test always passes. With no row, Status is null and only the DELETE
                // runs, matching nothing.
                Check chk = GetCheckByCheckId(checkId);
                if (chk != null)
                {
                    if(chk.Status == Global.Enums.CheckDetailStatus.Out.ToString())
                    {
                        Database.MySQLClass.Localcmd.CommandText = "UPDATE checksdet SET Status = '" + Global.Enums.CheckDetailStatus.In.ToString() + "' WHERE checkId = " + chk.RefId.ToString() +";";
                        Database.MySQLClass.Localcmd.ExecuteNonQuery();
                    }
                }
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM checksdet WHERE CheckId = " + checkId.ToString() +  ";";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();  return true; }
            catch (Exception) { return false; }
        }
        //------------
        public static string getSumChecksAcc(string AccountId, bool Flag = false, string ExcludeMe = "", string Dfrom = "")
        {
            // Returns a text made of two optional parts. The first is the sum of incoming checks
            // of the account, converted to its default currency. When Flag is set, a | follows
            // with the matching CheckIds separated by commas, giving 250|12,15. An empty AccountId
            // skips the sum and gives |12,15; no matching ids gives 250|.
            string returnstr = "";
            // Lower bound for due dates, compared with a strict >. By default it is three days
            // before today; a non-blank Dfrom replaces it. Checks due exactly on the bound are
            // left out.
            string DfromSTR = " ADDDATE(DATE(NOW()),-3) ";
            if (!string.IsNullOrWhiteSpace(Dfrom))
            {
                DfromSTR = " DATE('" + Dfrom + "') ";
            }
              
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            // Only a null or whitespace AccountId reaches the inner branch that uses ExcludeMe. An
            // empty string skips the whole sum.
            if (AccountId != "")
            {
                try
                {
                    // Sums per money currency and converts each group to the account's default
                    // currency, where 0 counts as 1. Default 1 takes CheckValue as is. Money
                    // already in the default currency divides by the money's CurrVal. Any other
                    // currency divides by the money's CurrVal and then by the default currency's
                    // CurrVal. With default 2 and a check of 300: currency 2 at CurrVal 1.5 gives
                    // 200; currency 3 at 0.5, with currency 2 at 1.5, gives 300 / 0.5 / 1.5 = 400.
                    Database.MySQLClass.Localcmd.CommandText = " SELECT IFNULL(SUM(mpos),0) FROM ( SELECT  " + Environment.NewLine +
                                                               " IF(IF(acc.defCurr =0,1,acc.defCurr) = 1,IFNULL(SUM(chk.CheckValue),0),IF(m.CurrId = IF(acc.defCurr =0,1,acc.defCurr) ,IFNULL(SUM(chk.CheckValue/m.CurrVal),0), " + Environment.NewLine +
                                                               " IFNULL(SUM(chk.CheckValue/m.CurrVal)/curr.CurrVal,0))) AS MPos " + Environment.NewLine +
                                                               " FROM money AS m JOIN moneydet AS d ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                                                               " JOIN accounts AS acc ON acc.AccountId = d.theaccountid " + Environment.NewLine +
                                                               " JOIN currency AS curr ON curr.CurrId = IF(acc.DefCurr =0,1,acc.DefCurr) " + Environment.NewLine +
                                                               " JOIN checksdet AS chk ON d.checks = chk.moneyid " + Environment.NewLine +
                                                               " WHERE " + ( string.IsNullOrWhiteSpace(AccountId) ? (string.IsNullOrWhiteSpace(ExcludeMe) ? " " : " d.theAccountId NOT IN (" + ExcludeMe + ") AND " ) : " d.theAccountId = '" + AccountId + "' AND ") + " d.checks != 0 AND d.moneyneg !=0 " + Environment.NewLine +
                                                               " AND m.MoneyType = '" + Global.Enums.MoneyType.MoneyIn.ToString() + "' AND DATE(chk.CheckDate) > " + DfromSTR + " " + Environment.NewLine +
                                                               " GROUP BY m.CurrId " + Environment.NewLine +
 " ORDER BY m.MoneyDate ASC ) AS a;";
                    // The filter keeps lines with a cheque link and a nonzero moneyneg on MoneyIn
                    // money rows. The outer SELECT adds up the currency groups, giving 0 when
                    // there are none. Any error leaves the sum part empty, and the reader is
                    // closed either way.
                    Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                    if (Reader.Read()) returnstr = Reader.GetValue<string>(0);
                }
                catch (Exception) { } finally { Reader?.Close(); }
            }
            // The id list reuses the same joins and WHERE as the sum, without grouping, so it
            // names the checks that went into the sum.
            if (Flag)
            {
                try
                {
                    Database.MySQLClass.Localcmd.CommandText = " SELECT Checkid " + Environment.NewLine +
                                                               " FROM money AS m JOIN moneydet AS d ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                                                               " JOIN accounts AS acc ON acc.AccountId = d.theaccountid " + Environment.NewLine +
                                                               " JOIN currency AS curr ON curr.CurrId = IF(acc.DefCurr =0,1,acc.DefCurr) " + Environment.NewLine +
                                                               " JOIN checksdet AS chk ON d.checks = chk.moneyid " + Environment.NewLine +
                                                               " WHERE " + (string.IsNullOrWhiteSpace(AccountId) ? (string.IsNullOrWhiteSpace(ExcludeMe) ? " " : " d.theAccountId NOT IN (" + ExcludeMe + ") AND ") : " d.theAccountId = '" + AccountId + "' AND ") + " d.checks != 0 AND d.moneyneg !=0 " + Environment.NewLine +
                                                               " AND m.MoneyType = '" + Global.Enums.MoneyType.MoneyIn.ToString() + "' AND DATE(chk.CheckDate) > " + DfromSTR + "  " + Environment.NewLine +
 " ;" + Environment.NewLine; 
                    Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                    // The | is added before any row is read, so it appears even when nothing
                    // matches. The last character is dropped only when it is a trailing comma.
                    returnstr += "|";
                    while (Reader.Read())
                        returnstr += Reader.GetValue<string>(0) + ",";
                    if (returnstr[returnstr.Length - 1] != '|')
                        returnstr = returnstr.Substring(0, returnstr.Length - 1);
                }
                catch (Exception) { } finally { Reader.Close(); }
            }
            return returnstr;
        }
        //----------
        public static string getChecksInCount(string str, string AccId)
        {
            // Counts checks with status str that fall due from today through three days ahead,
            // optionally for one account. For "In", the money line must have MoneyPos set; any
            // other status needs MoneyNeg set and a MoneyId ending in digit 1. The join on cd1
            // drops rows whose RefId names no existing row. The count comes back as text.
            string returnstr = "";
            Database.MySQLClass.Localcmd.CommandText = " SELECT COUNT(cd.CheckId) " +
                                                       " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                       " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                       " WHERE " + (str.Equals("In") ? " d.MoneyPos != '0' " : " d.MoneyNeg != '0' AND cd.MoneyId%10 = 1 ") + (string.IsNullOrWhiteSpace(AccId) ? " " : " AND " + " d.theAccountId = '" + AccId + "' " ) +" AND cd.Status = '" + str + "' " +
                                                       " AND DATE(cd.CheckDate) BETWEEN DATE(NOW()) AND DATE(ADDDATE(NOW(),3)); ";
            // Clears any parameters left on the shared command by earlier callers before it runs;
            // this statement uses none.
            Database.MySQLClass.Localcmd.Parameters.Clear();
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            if (Reader.Read()) returnstr = Reader.GetValue<string>(0);
            Reader.Close();
            return returnstr;
        }
        //-------------
        public static string getChecksInByDateCount(string str, string from, string to)
        {
            // Same count and status rules as getChecksInCount, but over money rows dated between
            // from and to, both days included, and for all accounts.
            string returnstr = "";
            Database.MySQLClass.Localcmd.CommandText = " SELECT COUNT(cd.CheckId) " +
                                                       " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                       " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                       " JOIN money as m ON m.moneyid = d.moneyid " +
                                                       " WHERE " + (str.Equals("In") ? " d.MoneyPos != '0' " : " d.MoneyNeg != '0' AND cd.MoneyId%10 = 1 ") +
                                                       " AND cd.Status = '" + str + "' " +
                                                       " AND DATE(m.moneydate) >= DATE('" + from + "') " + " AND " + " DATE(m.moneydate) <= DATE('" + to + "'); ";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            if (Reader.Read()) returnstr = Reader.GetValue<string>(0);
            Reader.Close();
            return returnstr;
        }
        //---------
        public static Dictionary<string, List<Check>> GetCheckInOut(string Status, string AccId) {
            // Groups the checks an account holds with the given status. The key joins root
            // account, holding account, currency id and currency value with commas. For In, this
            // row's line is a credit and the root's line a debit; otherwise it is the reverse, and
            // MoneyId must end in 1. Errors are swallowed, so a failure returns the groups read so
            // far.
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            Dictionary<string, List<Check>> list = new Dictionary<string, List<Check>>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT ac.Accountid,ac1.accountid,m.currid,m.currval,cd.* " + Environment.NewLine +
                                                       "FROM checksdet AS cd  " + Environment.NewLine +
                                                       "JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine +
                                                       "JOIN money AS m ON m.moneyid = d.moneyid " + Environment.NewLine +
                                                       "JOIN accounts AS ac1 ON ac1.AccountId = d.theAccountId  " + Environment.NewLine +
                                                       "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId  " + Environment.NewLine +
                                                       "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks  " + Environment.NewLine +
                                                       "JOIN accounts AS ac ON ac.AccountId = d1.theAccountId  " + Environment.NewLine +
                                                       "WHERE " + ((Status == "In") ? " d.MoneyPos != '0' AND d1.MoneyNeg != '0' " : " d.MoneyNeg != '0' AND d1.MoneyPos != '0' AND cd.MoneyId%10 = 1 ") + "  AND d.theAccountId = '" + AccId + "' AND cd.Status = '" + Status + "' ; ";
            try {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                var name = "";
                while (Reader.Read()) {
                    Check chck = new Check();
                    // Reading starts at index 4 because the four key columns come before cd.*; the
                    // row fields then follow the stored column order.
                    int i = 4;
                    chck.CheckId = Reader.GetInt64(i++);
                    chck._MoneyId = Reader.GetInt64(i++);
                    chck.Status = Reader.GetValue<string>(i++);
                    chck.CheckDate = Reader.GetDateTime(i++);
                    chck.CheckValue = Reader.GetDouble(i++);
                    chck.ChID = Reader.GetValue<string>(i++);
                    chck.BankId = Reader.GetInt32(i++);
                    chck.CheckString = Reader.GetValue<string>(i++);
                    chck.CheckNote = Reader.GetValue<string>(i++);
                    chck.CheckBack = Reader.GetValue<string>(i++);
                    chck.BranchBank = Reader.GetValue<string>(i++);
                    chck.Returned = Reader.GetValue<string>(i++);
                    chck.AccountOwnerNo = Reader.GetValue<string>(i++);
                    chck._RefId = Reader.GetInt64(i++);
                    // The key is built from columns 0 to 3. Rows sharing a key go into one list,
                    // in read order.
                    name = Reader.GetValue<string>(0) + "," + Reader.GetValue<string>(1) + "," + Reader.GetValue<string>(2) + "," + Reader.GetValue<string>(3);
                    if (!list.ContainsKey(name))
                        list.Add(name, new List<Check>());
                    list[name].Add(chck);
                }
            }
            catch { } finally {
                Reader?.Close();
            }
            return list;
        }
        //---------
        public static Dictionary<string, List<Check>> GetCheckInGroupByAcc(string CheckIds, bool returned = false, string AfterDays = "") {
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            Dictionary<string, List<Check>> list = new Dictionary<string, List<Check>>();
            if (returned)
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT mdetacc.theaccountid,rs.* FROM checksdet AS cdacc JOIN (" + Environment.NewLine
                                                         + "SELECT mdet.theaccountid,m.currid,m.currval,c.* " + Environment.NewLine
                                                         + "FROM checksdet AS c JOIN moneydet AS mdet " + Environment.NewLine
                                                         + " ON c.moneyid = mdet.checks JOIN money AS m ON m.moneyid = mdet.moneyid " + Environment.NewLine
                                                         + "WHERE c.status = 'In' AND (c.Returned = 'راجع' OR c.Returned = '0') AND mdet.moneypos != 0 " + (CheckIds != "" ? (" AND c.checkid NOT IN (" + CheckIds + ") ") : "") + Environment.NewLine
                                                         + "AND c.refid IN "
                                                         + "(SELECT c.refid FROM checksdet AS c "
                                                         + "JOIN moneydet AS mdet ON c.moneyid = mdet.checks " + Environment.NewLine
                                                         + "JOIN money AS m ON m.moneyid = mdet.moneyid "
                                                         + " AND m.moneytype = 'MoneyIn' " + Environment.NewLine
                                                         + "WHERE "
                                                         + " mdet.moneydettype = 'Checks' AND mdet.moneyneg != 0 ) " + Environment.NewLine
                                                         + ") AS rs " + Environment.NewLine
                                                         + "ON rs.refid = cdacc.checkid " + Environment.NewLine
                                                         + "JOIN moneydet AS mdetacc ON mdetacc.checks = cdacc.moneyid AND mdetacc.moneyneg != 0 " + Environment.NewLine
                                                         + "ORDER BY rs.checkid ASC; ";
            }
            else
            {
                // In this branch the root row, cdacc, must be InClosed or In. The root's debit
                // line supplies the first key column.
                Database.MySQLClass.Localcmd.CommandText = "SELECT mdetacc.theaccountid,rs.* FROM checksdet AS cdacc JOIN " + Environment.NewLine
                                                         + "(SELECT d.theaccountid,m.currid,m.currval,cd.* " + Environment.NewLine
                                                         + "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine
                                                         + "JOIN money AS m ON m.moneyid = d.moneyid " + Environment.NewLine
                                                         + "WHERE d.MoneyPos != '0' AND cd.Status = 'In' " + (CheckIds != "" ? (" AND cd.checkid NOT IN (" + CheckIds + ") ") : "") + Environment.NewLine
                                                         + "AND cd.Returned != '" + Global.Enums.MoneyDetailString.راجع.ToString() + "' AND DATE(checkdate) >= DATE('"+ AfterDays+ "')) AS rs " + Environment.NewLine
                                                         + "ON rs.refid = cdacc.checkid AND (cdacc.status = '" + Global.Enums.CheckDetailStatus.InClosed.ToString()
                                                         + "' OR (cdacc.status = '" + Global.Enums.CheckDetailStatus.In.ToString() + "'" + " AND rs.refid = cdacc.checkid)) " + Environment.NewLine
                                                         + "JOIN moneydet AS mdetacc ON mdetacc.checks = cdacc.moneyid AND mdetacc.moneyneg != 0 " + Environment.NewLine
                                                         + "ORDER BY rs.checkid ASC;";
            }
            try {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                var name = "";
                while (Reader.Read()) {
                    Check chck = new Check();
                    // Same layout as GetCheckInOut: four key columns, then the row fields from
                    // index 4.
                    int i = 4;
                    chck.CheckId = Reader.GetInt64(i++);
                    chck._MoneyId = Reader.GetInt64(i++);
                    chck.Status = Reader.GetValue<string>(i++);
                    chck.CheckDate = Reader.GetDateTime(i++);
                    chck.CheckValue = Reader.GetDouble(i++);
                    chck.ChID = Reader.GetValue<string>(i++);
                    chck.BankId = Reader.GetInt32(i++);
                    chck.CheckString = Reader.GetValue<string>(i++);
                    chck.CheckNote = Reader.GetValue<string>(i++);
                    chck.CheckBack = Reader.GetValue<string>(i++);
                    chck.BranchBank = Reader.GetValue<string>(i++);
                    chck.Returned = Reader.GetValue<string>(i++);
                    chck.AccountOwnerNo = Reader.GetValue<string>(i++);
                    chck._RefId = Reader.GetInt64(i++);
                    name = Reader.GetValue<string>(0) + "," + Reader.GetValue<string>(1) + "," + Reader.GetValue<string>(2) + "," + Reader.GetValue<string>(3);
                    if (!list.ContainsKey(name))
                        list.Add(name, new List<Check>());
                    list[name].Add(chck);
                }
            } catch { } finally {
                Reader?.Close();
            }
            return list;
        }
        //----------
        public static List<Check> CheckCatastrophe() {
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = " SELECT * FROM (" +
                                                       " SELECT * FROM(" +
                                                       " SELECT * FROM checksdet ORDER BY checkid DESC) AS r" +
                                                       " GROUP BY r.refid) AS res" +
                                                       " WHERE res.status LIKE '%Closed' ";
            try {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read()) {
                    Check chck = new Check();
                    int i = 0;
                    chck.CheckId = Reader.GetInt64(i++);
                    chck._MoneyId = Reader.GetInt64(i++);
                    chck.Status = Reader.GetValue<string>(i++);
                    chck.CheckDate = Reader.GetDateTime(i++);
                    chck.CheckValue = Reader.GetDouble(i++);
                    chck.ChID = Reader.GetValue<string>(i++);
                    chck.BankId = Reader.GetInt32(i++);
                    chck.CheckString = Reader.GetValue<string>(i++);
                    chck.CheckNote = Reader.GetValue<string>(i++);
                    chck.CheckBack = Reader.GetValue<string>(i++);
                    chck.BranchBank = Reader.GetValue<string>(i++);
                    chck.Returned = Reader.GetValue<string>(i++);
                    chck.AccountOwnerNo = Reader.GetValue<string>(i++);
                    chck._RefId = Reader.GetInt64(i++);
                    list.Add(chck);
                }
            }
            catch { } finally {
                Reader?.Close();
            }
            return list;
        }
        //------------
        public static Dictionary<string, string> GetRepeatedOutCheck(string ChecksIds, string ChId, string AccOwnId) {
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            Dictionary<string, string> list = new Dictionary<string, string>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT CheckId,chid,AccountOwnerNo " + Environment.NewLine
                                                     + "FROM checksdet " + Environment.NewLine
                                                     + "WHERE chid IN (" + ChId + ") AND AccountOwnerNo IN (" + AccOwnId + ") AND CheckId NOT IN (" + ChecksIds + ") AND STATUS = 'OUT';" + Environment.NewLine;
            try {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                while (Reader.Read())
                {
                    list.Add(Reader.GetValue<string>(0), Reader.GetValue<string>(1) + "|" + Reader.GetValue<string>(2));
                }
            }
            catch { } finally {
                Reader?.Close();
            }
            return list;
        }
        /// <summary>
        /// Loads one row by id. When nothing matches, the result is a new default Check with
        /// CheckId 0, never null. ExecuteReader sits outside the try, so a failing query reaches
        /// the caller; mapping errors are swallowed.
        /// </summary>
        public static Check GetCheckByCheckId(long checkId)
        {
            Check chk = new Check();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE CheckId = " + checkId.ToString() + " ;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { chk = GetCheckDataFromReader(Reader); }
            catch (Exception) { }
            finally { Reader.Close(); }
            return chk;
        }

        /// <summary>
        /// Fills this object from the row with the given id, which is pasted in unquoted. With no
        /// matching row, the object keeps its current values.
        /// </summary>
        public void GetCheckByCheckIdNonStatic(string checkId) {
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE CheckId = " + checkId.ToString() + " ;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try
            {
                if(Reader.Read())
                {
                    int i = 0;
                    CheckId = Reader.GetInt64(i++);
                    _MoneyId = Reader.GetInt64(i++);
                    Status = Reader.GetValue<string>(i++);
                    CheckDate = Reader.GetDateTime(i++);
                    CheckValue = Reader.GetDouble(i++);
                    ChID = Reader.GetValue<string>(i++);
                    BankId = Reader.GetInt32(i++);
                    CheckString = Reader.GetValue<string>(i++);
                    CheckNote = Reader.GetValue<string>(i++);
                    CheckBack = Reader.GetValue<string>(i++);
                    BranchBank = Reader.GetValue<string>(i++);
                    Returned = Reader.GetValue<string>(i++);
                    AccountOwnerNo = Reader.GetValue<string>(i++);
                    _RefId = Reader.GetInt64(i++);
                } 
            }
            catch (Exception) { }
            finally { Reader.Close(); }
        }
        //---------
        public static Check GetCheckByRefId(long refId)
        {
            // Returns the first row whose RefId matches, which can be the root itself. Without
            // ORDER BY, MySQL decides which of several rows comes first. No row gives a default
            // Check.
            Check chk = new Check();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE RefId = " + refId.ToString() + " ;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { chk = GetCheckDataFromReader(Reader); }
            catch (Exception) { }
            finally { Reader.Close(); }
            return chk;
        }
        //---------
        public static Check GetOutCheckByRefId(long refId) {
            // Like GetCheckByRefId but skips the root (checkid != RefId), so it finds a later row
            // of the chain. Update(long) uses it to spot an outgoing copy.
            Check chk = new Check();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE RefId = " + refId.ToString() + " And checkid != RefId ;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { chk = GetCheckDataFromReader(Reader); }
            catch (Exception) { }
            finally { Reader.Close(); }
            return chk;
        }
        //---------
        public static List<Check> GetCheckByMoneyId(long moneyId)
        {
            // Returns all rows of one money id in CheckId order; the list is empty when there are
            // none or on a mapping error.
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE MoneyId = " + moneyId.ToString() + " ORDER BY CheckId;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //---------
        public static double SumChecksValue(long moneyId, string Status) {
            // Loads the rows with that status and money id and adds up their values in C#. An
            // error while reading jumps past the loop, so the result is 0.
            double sum = 0;
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE Status='" + Status + "' AND MoneyId = " + moneyId.ToString() + ";";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try {
                GetCheckDataFromReader(list, Reader);
                for (int i = 0; i < list.Count; i++) {
                    sum += list[i].CheckValue;
                }
            }
            catch (Exception) { } finally { Reader.Close(); }
            return sum;
        }
        //---------
        public static List<Check> GetChecksList(long accountId = 0)
        {
            // With accountId 0, returns the whole table. Otherwise it returns rows whose MoneyId
            // equals a moneydet.moneyId of a line for that account. This ties checksdet.MoneyId to
            // moneydet.moneyId, while most queries here use moneydet.checks.
            List<Check> list = new List<Check>();
            if (accountId != 0)
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE moneyId IN (SELECT moneyId FROM moneydet WHERE theAccountId = '" + accountId.ToString() + "');";
            }
            else
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet;";
            }
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //---------
        public static double[] getAccMoney(string accountStr)
        {
            // Totals credit and debit of all moneydet lines whose account id starts with
            // accountStr, so "12" also covers 120 and 1234. Returns {credit, debit}; the total
            // column is not read. With no lines the sums are NULL, GetDouble throws, and both
            // values fall back to 0.
            Database.MySQLClass.Localcmd.CommandText = "select sum(moneypos),sum(moneyneg),(sum(moneypos) - sum(moneyneg)) as total from moneydet where theaccountid like '" + accountStr + "%' ";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            double pos = 0;
            double neg = 0;
            try
            {
                Reader.Read();
                pos = Reader.GetDouble(0);
                neg = Reader.GetDouble(1);
            }
            catch
            {
                pos = 0;
                neg = 0;
            }
            finally { Reader.Close(); }
            return (new double[] { pos, neg });
        }
        //----------
        public static DataTable getAccountsMoneyWithoutChecks(string accountsStr, string date1, string date2)
        {
            // Net balance (credit minus debit) of each sub-account under accountsStr, leaving out
            // the account itself, over money dated between date1 and date2. Non-cheque lines
            // always count. A cheque line counts only when its checks id is the MoneyId of a row
            // that is not closed and whose RefId names a closed row. Accounts netting to zero are
            // dropped, and the name comes from a LEFT JOIN.
            Database.MySQLClass.Localcmd.CommandText = "SELECT accountid,accountstring,mdacc.total FROM (SELECT theaccountid,SUM(moneypos) - SUM(moneyneg) AS total FROM moneydet  " +
            " WHERE theaccountid LIKE '" + accountsStr + "%' AND theaccountid != '" + accountsStr + "' AND ( moneydettype NOT LIKE 'Checks%' OR checks  IN (SELECT moneyid FROM checksdet WHERE refid IN (SELECT checkid FROM checksdet WHERE STATUS LIKE'%Closed') AND STATUS NOT LIKE'%Closed') ) " +
            " AND moneyid IN(SELECT moneyid FROM money WHERE DATE(moneydate) between  DATE('" + date1 + "') and DATE('" + date2 + "') ) "+
            "  GROUP BY theaccountid) AS mdacc LEFT JOIN accounts AS acc ON acc.accountid = mdacc.theaccountid " +
            " WHERE total !=0 ";

            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataSet dts = null;
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //---------
        public static DataTable GetChecksReportData(string accountsStr, string date1, string date2)
        {
            // Builds a due-date list for the accounts in accountsStr, a raw SQL list. It takes In
            // rows on the debit side (moneypos = 0) and Out rows on the credit side (moneyneg =
            // 0), leaving out chains whose RefId row is closed and due inside the range. In rows
            // get a shifted date: Saturday (DAYOFWEEK 7) plus 5 and Sunday (1) plus 4 both land on
            // Thursday, and any other day adds 6, so Wednesday becomes the next Tuesday. The range
            // and ordering use the shifted date; the last column keeps the stored one.
            Database.MySQLClass.Localcmd.CommandText = " SELECT tt.STATUS,acc.accountstring,tt.checkvalue,DATE(tt.checkdate),DATE(tt.d2) FROM (" +
            " SELECT STATUS, theaccountid, checkvalue,(CASE " +
            " WHEN DAYOFWEEK(checkdate) = 7 THEN DATE_ADD(checkdate, INTERVAL 5 DAY) " +
            " WHEN DAYOFWEEK(checkdate) = 1 THEN DATE_ADD(checkdate, INTERVAL 4 DAY) " +
            " ELSE " +
            " DATE_ADD(checkdate, INTERVAL 6 DAY) " +
            "END ) " +
            " AS checkdate,checkdate AS d2" +
            " FROM checksdet AS cd1 LEFT JOIN moneydet AS md1 ON md1.checks = cd1.moneyid " +
            " WHERE STATUS = 'In' AND moneypos = 0 AND md1.moneyid IN (SELECT DISTINCT moneyid FROM moneydet WHERE theaccountid IN(" + accountsStr + ")) AND cd1.refid NOT IN (SELECT checkid FROM checksdet WHERE STATUS  LIKE'%Closed' and date(checkdate) between date('" + date1 + "') and date('" + date2 + "') ) " +
            " UNION ALL " +
            " SELECT STATUS, theaccountid, checkvalue, checkdate,checkdate AS d2 FROM checksdet AS cd2 LEFT JOIN moneydet AS md2 ON md2.checks = cd2.moneyid WHERE STATUS = 'Out' AND moneyneg = 0 AND md2.moneyid IN (SELECT DISTINCT moneyid FROM moneydet WHERE theaccountid IN(" + accountsStr + ")) AND cd2.refid NOT IN (SELECT checkid FROM checksdet WHERE STATUS  LIKE'%Closed' and date(checkdate) between date('" + date1 + "') and date('" + date2 + "') ) "+
            " ) AS tt " +
            " LEFT JOIN accounts AS acc ON tt.theaccountid = acc.accountid where date(tt.checkdate) between date('" + date1 + "') and date('" + date2 + "') " +
            " ORDER BY tt.checkdate ASC ";

            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            DataSet dts = null;
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //---------
        public static DataTable GetPersonalChecks(string accountId = "0", string searchstr = "", string Status = "Out", string Dfrom = "", string DTo = "")
        {
            // Lists checks an account has issued (default status Out), optionally by due-date
            // range and search text. Each word of searchstr must appear in the same column. A row
            // matches when any of owner, bank, from-account or to-account holds all words, or when
            // the whole text equals CheckId or value, or appears in cheque number or currency
            // name. MoneyId must end in 1, and the headings come from getLangStr.
            DataSet dts = null;
            List<Check> list = new List<Check>();
            string dateQ = "";
            // The date filter applies only when both bounds are given. It ends in AND so it can
            // sit before the rest of the WHERE.
            if (!Dfrom.Equals("") && !DTo.Equals(""))
                dateQ = " DATE(cd.CheckDate) BETWEEN DATE('" + Dfrom + "') AND DATE('" + DTo + "') AND ";
            string q1 = "";
            string q2 = "";
            string q3 = "";
            string q4 = "";
            string str1 = "cd.CheckString"; string str2 = "bnk.BankString"; string str3 = "ac1.AccountString"; string str4 = "ac2.AccountString";
            string[] str = searchstr.Split(' ');
            // Every non-empty word becomes a LIKE on each of the four columns, each clause ending
            // in "and ". For "abc 7", q1 becomes " cd.CheckString like '%abc%' and  cd.CheckString
            // like '%7%' and ". Words pass through FunctionsClass.StringChange first, and the
            // empty words left by double spaces are skipped.
            for (int y = 0; y < str.Length; y++)
            {
                if (!str[y].Equals(""))
                {
                    q1 += " " + str1 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q2 += " " + str2 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q3 += " " + str3 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q4 += " " + str4 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                }
            }
            // The search form of the query is used only when at least one word produced clauses.
            if (!q1.Equals(""))
            {
                // Drops the final four characters, the trailing "and ", from each group so the
                // groups can be joined with OR.
                q1 = q1.Substring(0, q1.Length - 4);
                q2 = q2.Substring(0, q2.Length - 4);
                q3 = q3.Substring(0, q3.Length - 4);
                q4 = q4.Substring(0, q4.Length - 4);
                // SET SQL_BIG_SELECTS=1 runs first in the same command so MySQL accepts the many
                // joins even if they exceed max_join_size. d1 and d2 both join the root's money
                // lines: d1 is the debit side giving the from-account, and d2 the credit side
                // giving the to-account.
                Database.MySQLClass.Localcmd.CommandText = " SET SQL_BIG_SELECTS =1;" +
                                                           "SELECT cd.CheckId," +
                                                           "cd.ChID AS '" + Global.Functions.getLangStr("CheckNumber", "رقم الشيك") + "'," +
                                                                "ac1.AccountString AS '" + Global.Functions.getLangStr("FromAcc", "من حساب") + "'," +
                                                                "ac2.AccountString AS '" + Global.Functions.getLangStr("ToAcc", "إلى حساب") + "'," +
                                                                 "cd.checkstring as '" + Global.Functions.getLangStr("ChkOwner", "صاحب الشيك") + "', " + Environment.NewLine +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS '" +  Global.Functions.getLangStr("DueDate", "تاريخ الإستحقاق") + "',DATE_FORMAT(m.MoneyInsertDate, '%Y-%m-%d') AS '" + Global.Functions.getLangStr("ReleaseDate", "تاريخ الإصدار") + "', " +
                                                           " IFNULL(bnk.BankString,'') AS '" + Global.Functions.getLangStr("BankName", "البنك") + "',cd.accountownerno as '" + Global.Functions.getLangStr("BankAccNo", "رقم الحساب البنكي") + "', " + Environment.NewLine +
                                                           " FORMAT(m.CurrVal,3) AS '" + Global.Functions.getLangStr("CurrencyValue","قيمة العملة") + "',Crr.CurrString AS '" + Global.Functions.getLangStr("Currency","العملة")+ "',FORMAT(cd.CheckValue,1) AS '" + Global.Functions.getLangStr("Equalizer","المعادل") + "',FORMAT(cd.CheckValue/m.CurrVal,1) AS '" + Global.Functions.getLangStr("Total","المجموع")+ "',d.theAccountId '" + Global.Functions.getLangStr("AccountId","رقم الحساب")+ "' " + Environment.NewLine +
                                                           " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine +
                                                           " LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                                           " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " + Environment.NewLine +
                                                           " JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " + Environment.NewLine +
                                                           " JOIN moneydet AS d2 ON cd1.MoneyId = d2.Checks " + Environment.NewLine +
                                                           " JOIN accounts AS ac2 ON ac2.AccountId = d2.theAccountId " + Environment.NewLine +
                                                           " JOIN accounts AS ac1 ON ac1.AccountId = d1.theAccountId " + Environment.NewLine +
                                                           " JOIN money AS m ON m.MoneyId = d.MoneyId " + Environment.NewLine +
                                                           " JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " + Environment.NewLine +
                                                           " WHERE  " + dateQ + " d.MoneyNeg != '0' AND  d.theAccountId = '" + accountId + "' AND cd.Status = '" + Status + "' " +Environment.NewLine +
                                                           " AND (" + q1 + "  OR " + q2 + " OR " + q3  + " OR " + q4 + " OR cd.CheckId = '" + Esc(searchstr) +
                                                           "' OR cd.ChId like '%" + Esc(searchstr) + "%' OR Crr.CurrString like '%" + Esc(searchstr) + "%' OR cd.checkvalue = '" + Esc(searchstr) + "') "+ Environment.NewLine +
                                                           " AND d1.MoneyNeg != '0' AND d2.MoneyPos != '0' AND cd.MoneyId%10 = 1 ORDER BY Crr.CurrString,m.CurrVal DESC;" + Environment.NewLine;

            } else {
                // Same query without the search clause, used when searchstr has no words.
                Database.MySQLClass.Localcmd.CommandText = " SET SQL_BIG_SELECTS =1;" +
                                                           "SELECT cd.CheckId," +
                                                           "cd.ChID AS '" + Global.Functions.getLangStr("CheckNumber", "رقم الشيك") + "'," +
                                                                "ac1.AccountString AS '" + Global.Functions.getLangStr("FromAcc", "من حساب") + "'," +
                                                                "ac2.AccountString AS '" + Global.Functions.getLangStr("ToAcc", "إلى حساب") + "'," +
                                                                 "cd.checkstring as '" + Global.Functions.getLangStr("ChkOwner", "صاحب الشيك") + "', " + Environment.NewLine +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS '" +  Global.Functions.getLangStr("DueDate", "تاريخ الإستحقاق") + "',DATE_FORMAT(m.MoneyInsertDate, '%Y-%m-%d') AS '" + Global.Functions.getLangStr("ReleaseDate", "تاريخ الإصدار") + "', " +
                                                           " IFNULL(bnk.BankString,'') AS '" + Global.Functions.getLangStr("BankName", "البنك") + "',cd.accountownerno as '" + Global.Functions.getLangStr("BankAccNo", "رقم الحساب البنكي") + "', " + Environment.NewLine +
                                                           " FORMAT(m.CurrVal,3) AS '" + Global.Functions.getLangStr("CurrencyValue","قيمة العملة") + "',Crr.CurrString AS '" + Global.Functions.getLangStr("Currency","العملة")+ "',FORMAT(cd.CheckValue,1) AS '" + Global.Functions.getLangStr("Equalizer","المعادل") + "',FORMAT(cd.CheckValue/m.CurrVal,1) AS '" + Global.Functions.getLangStr("Total","المجموع")+ "',d.theAccountId '" + Global.Functions.getLangStr("AccountId","رقم الحساب")+ "' " + Environment.NewLine +
                                                           " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine +
                                                           " LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                                           " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " + Environment.NewLine +
                                                           " JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " + Environment.NewLine +
                                                           " JOIN moneydet AS d2 ON cd1.MoneyId = d2.Checks " + Environment.NewLine +
                                                           " JOIN accounts AS ac2 ON ac2.AccountId = d2.theAccountId " + Environment.NewLine +
                                                           " JOIN accounts AS ac1 ON ac1.AccountId = d1.theAccountId " + Environment.NewLine +
                                                           " JOIN money AS m ON m.MoneyId = d.MoneyId " + Environment.NewLine +
                                                           " JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " + Environment.NewLine +
                                                           " WHERE " + dateQ + " d.MoneyNeg != '0' AND  d.theAccountId = '" + accountId + "' AND cd.Status = '" + Status + "' " +Environment.NewLine +
                                                           " AND d1.MoneyNeg != '0' AND d2.MoneyPos != '0' AND cd.MoneyId%10 = 1 ORDER BY Crr.CurrString,m.CurrVal DESC;" + Environment.NewLine;
            }
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //-------
        public static DataTable NotCollectedChecks(string srchCheck, string Dfrom) {
            // Lists incoming checks still held (status In, credit line) whose chain root was a
            // debit line, due on or after Dfrom, newest due date first. srchCheck is pasted in as
            // a raw SQL fragment after the fixed filters, so it must be empty or start with AND.
            // The amount is converted to the root account's default currency as in
            // getSumChecksAcc. Fill is not guarded, so errors reach the caller.
            Database.MySQLClass.Localcmd.CommandText = "SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                       "ac1.AccountString AS 'الحساب الحالي'," +
                                                       "cd.CheckString AS 'صاحب الشيك', " + Environment.NewLine +
                                                       " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق'," +
                                                       "IFNULL(bnk.BankString, '') AS 'البنك',  " + Environment.NewLine +
                                                       " FORMAT(m.CurrVal, 3) AS 'قيمة العملة',Crr.CurrString AS 'العملة'," + Environment.NewLine +
                                                       " FORMAT(IF(IF(acc.defCurr =0,1,acc.defCurr) = 1,IFNULL((cd.CheckValue),0),IF(m.CurrId = IF(acc.defCurr =0,1,acc.defCurr) ,IFNULL((cd.CheckValue/m.CurrVal),0), IFNULL((cd.CheckValue/m.CurrVal)/Crr.CurrVal,0))),1) AS 'المبلغ',  " + Environment.NewLine +
                                                       " acc.accountid 'رقم الحساب',acc.accountstring AS 'اسم الحساب' " + Environment.NewLine +
                                                       " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine +
                                                       " LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                                       " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " + Environment.NewLine +
                                                       " JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " + Environment.NewLine +
                                                       " JOIN accounts AS acc ON acc.AccountId = d1.theAccountId " + Environment.NewLine +
                                                       " JOIN money AS m ON m.MoneyId = d.MoneyId  " + Environment.NewLine +
                                                       " JOIN currency AS Crr ON Crr.CurrId = IF(acc.DefCurr =0,1,acc.DefCurr)  " + Environment.NewLine +
                                                       " JOIN accounts AS ac1 ON ac1.AccountId = d.theAccountId " + Environment.NewLine +
                                                       " WHERE d.MoneyPos != '0'  AND cd.Status = 'In' AND d1.MoneyNeg != '0' " + srchCheck + " "+ Environment.NewLine +
                                                       " AND DATE(cd.CheckDate) >= DATE('" + Dfrom + "') " + Environment.NewLine +
                                                       " ORDER BY cd.CheckDate DESC; ";
            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //----------
        public static DataTable ChecksSearcher(string AccountId, string ChecksString, string ChkIds,
            string Status = "", string from = "", string to = "")
        {
            // Searches checks credited to AccountId whose chain root was a debit line. Status is
            // optional, and the date range needs both from and to. ChkIds is pasted in as a raw
            // SQL fragment, so it must be empty or begin with AND.
            string q0 = "";
            if (!string.IsNullOrEmpty(Status)) q0 = "And cd.Status = '" + Status + "'";
            string DateQuery = "";
            if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to)) {
                DateQuery = " AND DATE(cd.CheckDate) BETWEEN DATE('" + from + "') AND DATE('" + to + "') ";
            }
            string q1 = "";
            string q2 = "";
            string q3 = "";
            string str1 = "cd.CheckString"; string str2 = "bnk.BankString"; string str3 = "ac.AccountString";
            // Search words work as in GetPersonalChecks, here over cheque owner, bank and root
            // account name. The trailing "and " is stripped before the three groups are OR-ed with
            // the whole-text matches.
            string[] str = ChecksString.Split(' ');
             
            for (int y = 0; y < str.Length; y++)
            {
                if (!str[y].Equals(""))
                {
                    q1 += " " + str1 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q2 += " " + str2 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q3 += " " + str3 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                }
            }
            if (!q1.Equals(""))
            {
                q1 = q1.Substring(0, q1.Length - 4);
                q2 = q2.Substring(0, q2.Length - 4);
                q3 = q3.Substring(0, q3.Length - 4);
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId," +
                                                           "cd.ChID AS '" + Global.Functions.getLangStr("CheckNumber", "رقم الشيك")+ "'," +
                                                                "ac.AccountString AS '" + Global.Functions.getLangStr("FromAcc", "من حساب") + "'," +
                                                                 "cd.CheckString AS '" + Global.Functions.getLangStr("ChkOwner", "صاحب الشيك")+ "', " + Environment.NewLine +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS '" +  Global.Functions.getLangStr("DueDate", "تاريخ الإستحقاق") + "', " +
                                                           "IFNULL(bnk.BankString,'') AS '" + Global.Functions.getLangStr("BankName", "البنك") + "',cd.accountownerno as '" + Global.Functions.getLangStr("BankAccNo", "رقم الحساب البنكي") + "', " + Environment.NewLine +
                                                           " FORMAT(m.CurrVal,3) AS '" + Global.Functions.getLangStr("CurrencyValue","قيمة العملة") + "',Crr.CurrString AS '" + Global.Functions.getLangStr("Currency","العملة")+ "',FORMAT(cd.CheckValue,1) AS '" + Global.Functions.getLangStr("Equalizer","المعادل") + "',FORMAT(cd.CheckValue/m.CurrVal,1) AS '" + Global.Functions.getLangStr("Total","المجموع")+ "',d.theAccountId '" + Global.Functions.getLangStr("AccountId","رقم الحساب")+ "',ac1.accountstring as '" + Global.Functions.getLangStr("AccountName","اسم الحساب")+ "' " + Environment.NewLine +
                                                           " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine +
                                                           " LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                                           " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " + Environment.NewLine +
                                                           " JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " + Environment.NewLine +
                                                           " JOIN accounts AS ac ON ac.AccountId = d1.theAccountId " + Environment.NewLine +
                                                           " JOIN money AS m ON m.MoneyId = d.MoneyId " + Environment.NewLine +
                                                           " JOIN currency AS Crr ON m.CurrId = Crr.CurrId " + Environment.NewLine +
                                                           " JOIN accounts AS ac1 ON ac1.AccountId = d.theAccountId " + Environment.NewLine +
                                                           " WHERE d.MoneyPos != '0' AND d.theAccountId = '" + AccountId + "' " + q0 +" AND d1.MoneyNeg != '0' " + Environment.NewLine +
                                                           " AND (" + q1 + " OR " + q2 + " OR " + q3 + " OR cd.CheckId = '" + 
                                                           Esc(ChecksString) + "' OR cd.ChId like '%" + Esc(ChecksString) + "%' OR Crr.CurrString like '%" + 
                                                           Esc(ChecksString) + "%' OR cd.checkvalue = '" + Esc(ChecksString) + "') " + Environment.NewLine + ChkIds + DateQuery + " ORDER BY Crr.CurrString,m.CurrVal DESC;";
            } else {
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId," +
                                                           "cd.ChID AS '" + Global.Functions.getLangStr("CheckNumber", "رقم الشيك")+ "'," +
                                                                "ac.AccountString AS '" + Global.Functions.getLangStr("FromAcc", "من حساب") + "'," +
                                                                 "cd.CheckString AS '" + Global.Functions.getLangStr("ChkOwner", "صاحب الشيك")+ "', " + Environment.NewLine +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS '" + Global.Functions.getLangStr("DueDate","تاريخ الإستحقاق") + "'," +
                                                           "IFNULL(bnk.BankString,'') AS '" + Global.Functions.getLangStr("BankName","البنك")+ "',cd.accountownerno as '" + Global.Functions.getLangStr("BankAccNo","رقم الحساب البنكي")+ "', " + Environment.NewLine +
                                                           " FORMAT(m.CurrVal,3) AS '" + Global.Functions.getLangStr("CurrencyValue","قيمة العملة") + "',Crr.CurrString AS '" + Global.Functions.getLangStr("Currency","العملة")+ "',FORMAT(cd.CheckValue,1) AS '" + Global.Functions.getLangStr("Equalizer","المعادل") + "',FORMAT(cd.CheckValue/m.CurrVal,1) AS '" + Global.Functions.getLangStr("Total","المجموع")+ "',d.theAccountId '" + Global.Functions.getLangStr("AccountId","رقم الحساب")+ "',ac1.accountstring as '" + Global.Functions.getLangStr("AccountName","اسم الحساب")+ "' " + Environment.NewLine +
                                                           " FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " + Environment.NewLine +
                                                           " LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                                           " JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " + Environment.NewLine +
                                                           " JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " + Environment.NewLine +
                                                           " JOIN accounts AS ac ON ac.AccountId = d1.theAccountId " + Environment.NewLine +
                                                           " JOIN money AS m ON m.MoneyId = d.MoneyId " + Environment.NewLine +
                                                           " JOIN currency AS Crr ON m.CurrId = Crr.CurrId  " + Environment.NewLine +
                                                           " JOIN accounts AS ac1 ON ac1.AccountId = d.theAccountId " + Environment.NewLine +
                                                           " WHERE d.MoneyPos != '0' AND d.theAccountId = '" + AccountId + "' " + q0 + " AND d1.MoneyNeg != '0' " + Environment.NewLine 
                                                         + ChkIds + Environment.NewLine + DateQuery + " ORDER BY Crr.CurrString,m.CurrVal DESC;";
            }
            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //---------
        public static DataTable getChecks3days(bool InTYPE = true)
        {
            // InTYPE picks the direction. True lists In checks credited to their holder, due from
            // today through three days ahead. False lists Out checks in the same window whose
            // MoneyId ends in 1, with from- and to-accounts taken from the root's debit and credit
            // lines. Fill is not guarded.
            if (InTYPE)
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                                "ac.AccountString AS 'من حساب'," +
                                                           "cd.CheckString AS 'صاحب الشيك', " +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق', " +
                                                           " IFNULL(bnk.BankString,'') AS 'البنك', " +
                                                           "FORMAT(m.CurrVal,3) AS 'قيمة العملة',Crr.CurrString AS 'العملة',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ' " +
                                                           " ,d.theAccountId as 'رقم الحساب',ac1.accountstring as 'اسم الحساب' " +
                                                           "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                           "LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " +
                                                           "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                           "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " +
                                                           "JOIN accounts AS ac ON ac.AccountId = d1.theAccountId " +
                                                           "JOIN money AS m ON m.MoneyId = d.MoneyId " +
                                                           "JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " +
                                                           "JOIN accounts as ac1 ON ac1.AccountId = d.theAccountId " +
                                                           "WHERE d.MoneyPos != '0' AND cd.Status = 'In' AND d1.MoneyNeg != '0' " +
                                                           "AND DATE(cd.CheckDate) BETWEEN DATE(NOW()) AND DATE(ADDDATE(NOW(),3)) " +
                                                           "ORDER BY Crr.CurrString,m.CurrVal DESC;";
            else
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                                "ac1.AccountString AS 'من حساب'," +
                                                           "ac2.AccountString AS 'إلى حساب'," +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق'," +
                                                           "DATE_FORMAT(m.MoneyInsertDate, '%Y-%m-%d') AS 'تاريخ الإصدار'," +
                                                           " IFNULL(bnk.BankString,'') AS 'البنك', " +
                                                           "FORMAT(m.CurrVal,3) AS 'قيمة العملة',Crr.CurrString AS 'العملة',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ',d.theAccountId as 'رقم الحساب',ac3.accountstring as 'اسم الحساب' " +
                                                           "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                           "LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " +
                                                           "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                           "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " +
                                                           "JOIN moneydet AS d2 ON cd1.MoneyId = d2.Checks " +
                                                           "JOIN accounts AS ac2 ON ac2.AccountId = d2.theAccountId " +
                                                           "JOIN accounts AS ac1 ON ac1.AccountId = d1.theAccountId " +
                                                           "JOIN money AS m ON m.MoneyId = d.MoneyId " +
                                                           "JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " +
                                                           "JOIN accounts AS ac3 ON ac3.AccountId = d.theAccountId " +
                                                           "WHERE DATE(cd.CheckDate) BETWEEN DATE(NOW()) AND DATE(ADDDATE(NOW(),3)) " +
                                                           "AND d.MoneyNeg != '0' AND cd.Status = 'Out' " +
                                                           "AND d1.MoneyNeg != '0' AND d2.MoneyPos != '0' AND cd.MoneyId%10 = 1 ORDER BY Crr.CurrString,m.CurrVal DESC;";

            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //---------
        public static DataTable ChecksSearcherByCheckNum(string ChId, string CheckString, string BankString, string CheckValue, 
            string CurrId, string CheckDate,
            string SMoneyDate, string EMoneyDate, string UserId, 
            string AccId, string AccOwnNum, 
            string Status = "", string ProjectId = "") {

            // Builds one condition from the filled-in fields: cheque number and owner words are
            // OR-ed, and every later field is joined with AND. SQL binds AND tighter than OR, so
            // with both ChId and CheckString set, the later filters attach to the owner-word group
            // only. An empty Status compares cd.Status with an empty string.
            string query = "";

            if(!string.IsNullOrWhiteSpace(ChId))
                query = " (cd.ChId like '%" + ChId + "%') ";

            // Each owner word, trimmed and passed through StringChange, must appear in
            // CheckString. If every word ends up empty, the whole text is used as one LIKE
            // pattern. When ChId was empty the group starts with " OR ", which is then cut off.
            if (!string.IsNullOrWhiteSpace(CheckString))
            {
                string[] checkString = CheckString.Split(' ');
                string str = "";
                foreach (var item in checkString) {
                    string itemTest = item.Trim();
                    itemTest = Global.FunctionsClass.StringChange(itemTest);
                    if (string.IsNullOrWhiteSpace(itemTest))
                        continue;
                    if (!string.IsNullOrWhiteSpace(str)) str += " AND ";
                    str += "cd.CheckString like '%" + itemTest + "%' ";
                } 
                if (string.IsNullOrWhiteSpace(str)) {
                    query+=" OR (cd.CheckString like '%" + CheckString + "%') ";
                } else {
                    query += " OR ( " + str + " ) ";
                }
                if (query.StartsWith(" OR "))
                    query = query.Substring(4);
            }

            // Each later filter starts with " AND ". If neither of the first two fields was given,
            // the leading " AND" (four characters) is removed below. With only BankString x, " AND
            // (bnk.BankString like '%x%') " is trimmed to " (bnk.BankString like '%x%') ".
            if (!string.IsNullOrWhiteSpace(BankString))
            {
                query += " AND (bnk.BankString like '%" + BankString + "%') ";
            }
            // The value is matched against the amount in the money's currency, CheckValue /
            // CurrVal, with an exact equals, and is pasted in as a bare number.
            if (!string.IsNullOrWhiteSpace(CheckValue))
            {
                query += " AND ((cd.CheckValue/m.CurrVal) = " + CheckValue + ") ";
            }
            if (!string.IsNullOrWhiteSpace(CurrId))
            {
                query += " AND (Crr.CurrId = '" + CurrId + "') ";
            }
            if (!string.IsNullOrWhiteSpace(CheckDate))
            {
                query += " AND (DATE(cd.CheckDate) = Date('" + CheckDate + "')) ";
            }
            if (!string.IsNullOrWhiteSpace(SMoneyDate) && !string.IsNullOrWhiteSpace(EMoneyDate))
            {
                query += " AND (DATE(m.MoneyDate) BETWEEN Date('" + SMoneyDate + "') AND Date('" + EMoneyDate + "')) ";
            }
            if (!string.IsNullOrWhiteSpace(UserId))
            {
                query += " AND (m.moneyuserid = '" + UserId + "') ";
            }          
            if (!string.IsNullOrWhiteSpace(AccId))
            {
                query += " AND (ac.AccountId = '" + AccId + "') ";
            }
            if (!string.IsNullOrWhiteSpace(AccOwnNum))
            {
                query += " AND (cd.accountownerno = '" + AccOwnNum + "') ";
            }
            // A project filter also adds the join to projects in the query below; without
            // ProjectId that join is left out.
            if (!string.IsNullOrWhiteSpace(ProjectId))
            {
                query += " AND (prj.projectid = '" + ProjectId + "') ";
            }
            if (query.Trim().StartsWith("AND"))
                query = query.Substring(4);
            // With any filter, the whole condition is wrapped in parentheses and AND-ed to the
            // fixed ones. Otherwise all checks of Status credited to a holder with a debit root
            // are listed.
            if (!string.IsNullOrWhiteSpace(query)) {
                query = " ( " + query + " )";
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                                "ac.AccountString AS 'من حساب'," +
                                                           "cd.CheckString AS 'صاحب الشيك', " +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق', " +
                                                           " IFNULL(bnk.BankString,'') AS 'البنك', " +
                                                           "FORMAT(m.CurrVal,3) AS 'قيمة العملة',Crr.CurrString AS 'العملة',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ',d.theAccountId AS 'رقم الحساب',ac1.accountstring AS 'اسم الحساب' " +
                                                           "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                           "LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " +
                                                           "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                           "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " +
                                                           "JOIN accounts AS ac ON ac.AccountId = d1.theAccountId " +
                                                           "JOIN money AS m ON m.MoneyId = d.MoneyId " + (string.IsNullOrWhiteSpace(ProjectId) ? "" : " JOIN projects AS prj ON m.moneyprjid = prj.projectid " + Environment.NewLine) +
                                                           "JOIN currency AS Crr ON m.CurrId = Crr.CurrId " +
                                                           "JOIN accounts AS ac1 ON ac1.AccountId = d.theAccountId " +
                                                           "WHERE d.MoneyPos != '0' AND cd.Status = '" + Status + "' AND d1.MoneyNeg != '0' " + Environment.NewLine +
                                                           "AND " + query + Environment.NewLine +
                                                           "ORDER BY Crr.CurrString,m.CurrVal DESC;";
            } else {
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                                "ac.AccountString AS 'من حساب'," +
                                                           "cd.CheckString AS 'صاحب الشيك', " +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق', " +
                                                           " IFNULL(bnk.BankString,'') AS 'البنك', " +
                                                           "FORMAT(m.CurrVal,3) AS 'قيمة العملة',Crr.CurrString AS 'العملة',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ',d.theAccountId AS 'رقم الحساب',ac1.accountstring AS 'اسم الحساب' " +
                                                           "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                           "LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " +
                                                           "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                           "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " +
                                                           "JOIN accounts AS ac ON ac.AccountId = d1.theAccountId " +
                                                           "JOIN money AS m ON m.MoneyId = d.MoneyId " + (string.IsNullOrWhiteSpace(ProjectId) ? "" : " JOIN projects AS prj ON m.moneyprjid = prj.projectid " + Environment.NewLine) +
                                                           "JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " + 
                                                           "JOIN accounts AS ac1 ON  ac1.AccountId = d.theAccountId "+ Environment.NewLine +
                                                           "WHERE d.MoneyPos != '0' AND cd.Status = '" + Status + "' AND d1.MoneyNeg != '0' " + Environment.NewLine +
                                                           "ORDER BY Crr.CurrString,m.CurrVal DESC;";
            }
            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //----------
        public static DataTable GetPersonalChecksByCheckNum(string ChId, string CheckString, string BankString, string CheckValue, string CurrId, string CheckDate,
            string SMoneyDate, string EMoneyDate, string UserId, string AccId, string AccOwnNum, string Status = "", string ProjectId = "")
        {
            // Variant for issued checks (MoneyId ending in 1) that also allows a number range in
            // ChId and filters the account on the root's credit side. Unlike
            // ChecksSearcherByCheckNum, the CheckString block assigns query instead of appending
            // to it, so when both are given only the owner-word filter stays. The result is not
            // wrapped in parentheses.
            string query = "";

            if (!string.IsNullOrWhiteSpace(ChId))
            {
                // A dash marks a range compared numerically, with the ends swapped when reversed,
                // so "200-150" becomes ChId >= 150 AND ChId <= 200. If either end fails to parse,
                // the range is dropped silently and query stays empty.
                if (ChId.Contains("-"))
                {
                    try {
                        long[] intarr = new long[2];
                        intarr[0] = Int64.Parse(ChId.Split('-')[0].Trim());
                        intarr[1] = Int64.Parse(ChId.Split('-')[1].Trim());
                        if (intarr[0] > intarr[1]) {
                            long temp = 0;
                            temp = intarr[1];
                            intarr[1] = intarr[0];
                            intarr[0] = temp;
                        }
                        query = " (cd.ChId >= " + intarr[0].ToString() + " AND cd.ChId <= " + intarr[1].ToString() + ") ";
                    } catch { } 
                } else {
                    query = " (cd.ChId like '%" + ChId + "%') ";
                }
            }

            if (!string.IsNullOrWhiteSpace(CheckString))
            {
                string[] checkString = CheckString.Split(' ');
                string str = "";
                foreach (var item in checkString)
                {
                    string itemTest = item.Trim();
                    // Words go through StringChangeUsingREGEXP here instead of StringChange.
                    itemTest = Global.FunctionsClass.StringChangeUsingREGEXP(itemTest);
                    if (string.IsNullOrWhiteSpace(itemTest))
                        continue;
                    if (!string.IsNullOrWhiteSpace(str)) str += " AND ";
                    str += "cd.CheckString like '%" + itemTest + "%' ";
                } 
                // When every word ends up empty, the whole CheckString text becomes one LIKE
                // pattern.
                if (string.IsNullOrWhiteSpace(str)) {
                    query = " (cd.CheckString like '%" + CheckString + "%') ";
                } else {
                    query = " ( " + str +" ) ";
                }
                  
            }

            if (!string.IsNullOrWhiteSpace(BankString))
            {
                query += " AND (bnk.BankString like '%" + BankString + "%') ";
            }
            if (!string.IsNullOrWhiteSpace(CheckValue))
            {
                query += " AND ((cd.CheckValue/m.CurrVal) = " + CheckValue + ") ";
            }
            if (!string.IsNullOrWhiteSpace(CurrId))
            {
                query += " AND (Crr.CurrId = '" + CurrId + "') ";
            }
            if (!string.IsNullOrWhiteSpace(CheckDate))
            {
                query += " AND (DATE(cd.CheckDate) = Date('" + CheckDate + "')) ";
            }
            if (!string.IsNullOrWhiteSpace(SMoneyDate) && !string.IsNullOrWhiteSpace(EMoneyDate))
            {
                query += " AND (DATE(m.MoneyDate) BETWEEN Date('" + SMoneyDate + "') AND Date('" + EMoneyDate + "')) ";
            }
            if (!string.IsNullOrWhiteSpace(UserId))
            {
                query += " AND (m.moneyuserid = '" + UserId + "') ";
            } 
            // AccId matches ac2, the account on the root's credit line.
            if (!string.IsNullOrWhiteSpace(AccId))
            {
                query += " AND (ac2.AccountId = '" + AccId + "') ";
            } 
            if (!string.IsNullOrWhiteSpace(AccOwnNum))
            {
                query += " AND (cd.accountownerno = '" + AccOwnNum + "') ";
            }
            if (!string.IsNullOrWhiteSpace(ProjectId))
            {
                query += " AND (prj.projectid = '" + ProjectId + "') ";
            }


            // Strips the leading " AND" when no number or owner filter came first, as in
            // ChecksSearcherByCheckNum.
            if (query.Trim().StartsWith("AND"))
                query = query.Substring(4);
            // The filter, if any, is AND-ed to the fixed conditions without extra parentheses.
            if (!string.IsNullOrWhiteSpace(query)) {
                Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                                "ac1.AccountString AS 'من حساب'," +
                                                                 "ac2.AccountString AS 'إلى حساب'," +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق',"+
                                                           "DATE_FORMAT(m.MoneyInsertDate, '%Y-%m-%d') AS 'تاريخ الإصدار'," +
                                                           " IFNULL(bnk.BankString,'') AS 'البنك', " +
                                                           "FORMAT(m.CurrVal,3) AS 'قيمة العملة',Crr.CurrString AS 'العملة',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ',d.theAccountId AS 'رقم الحساب' " +
                                                           "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                           "LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " +
                                                           "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                           "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " +
                                                           "JOIN moneydet AS d2 ON cd1.MoneyId = d2.Checks " +
                                                           "JOIN accounts AS ac2 ON ac2.AccountId = d2.theAccountId " +
                                                           "JOIN accounts AS ac1 ON ac1.AccountId = d1.theAccountId " +
                                                           "JOIN money AS m ON m.MoneyId = d.MoneyId " + (string.IsNullOrWhiteSpace(ProjectId) ? "" : " JOIN projects AS prj ON m.moneyprjid = prj.projectid " + Environment.NewLine) +
                                                           "JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " + 
                                                           "WHERE d.MoneyNeg != '0' AND cd.Status = '" + Status + "' " +
                                                           " AND d1.MoneyNeg != '0' AND d2.MoneyPos != '0' AND cd.MoneyId%10 = 1 " + Environment.NewLine +
                                                           "AND " + query + Environment.NewLine +
                                                           "ORDER BY Crr.CurrString,m.CurrVal DESC ";
            }
            else  Database.MySQLClass.Localcmd.CommandText = " SELECT cd.CheckId,cd.ChID AS 'رقم الشيك'," +
                                                                "ac1.AccountString AS 'من حساب'," +
                                                                 "ac2.AccountString AS 'إلى حساب'," +
                                                           " DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الإستحقاق',"+
                                                           "DATE_FORMAT(m.MoneyInsertDate, '%Y-%m-%d') AS 'تاريخ الإصدار'," +
                                                           " IFNULL(bnk.BankString,'') AS 'البنك', " +
                                                           "FORMAT(m.CurrVal,3) AS 'قيمة العملة',Crr.CurrString AS 'العملة',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ',d.theAccountId AS 'رقم الحساب' " +
                                                           "FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks " +
                                                           "LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " +
                                                           "JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId " +
                                                           "JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks " +
                                                           "JOIN moneydet AS d2 ON cd1.MoneyId = d2.Checks " +
                                                           "JOIN accounts AS ac2 ON ac2.AccountId = d2.theAccountId " +
                                                           "JOIN accounts AS ac1 ON ac1.AccountId = d1.theAccountId " +
                                                           "JOIN money AS m ON m.MoneyId = d.MoneyId " + (string.IsNullOrWhiteSpace(ProjectId) ? "" : " JOIN projects AS prj ON m.moneyprjid = prj.projectid " + Environment.NewLine) +
                                                           "JOIN currency AS Crr ON  m.CurrId = Crr.CurrId " +
                                                           "WHERE d.MoneyNeg != '0' AND cd.Status = '" + Status + "' " +
                                                           " AND d1.MoneyNeg != '0' AND d2.MoneyPos != '0' AND cd.MoneyId%10 = 1 " + Environment.NewLine +
                                                           "ORDER BY Crr.CurrString,m.CurrVal DESC ";
            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //---------
        public static DataTable GetChecksByMoneyId(string MoneyId)
        {


            // Lists credited checks belonging to any money group linked from the given money.
            // TRUNCATE(x/10,0) drops the last digit, so a checks link of 4531 matches rows with
            // MoneyId 4530 to 4539. The bank join compares IFNULL of both ids with 0, so a NULL
            // BankId meets a bank whose id is 0 or NULL. Due dates are shown day-month-year.
            Database.MySQLClass.Localcmd.CommandText = @"
                        SELECT CheckId, ChID AS 'رقم الشيك',STATUS, CheckString AS 'صاحب الشيك', AccountOwnerNo AS 'رقم صاحب الشيك',  
                        DATE_FORMAT(CheckDate, '%d-%m-%Y') AS 'تاريخ الاستحقاق', 
                        IFNULL(bnk.BankString,'') AS 'البنك'  ,
                        Curr.CurrString AS 'العملة',FORMAT(m.CurrVal,3) AS 'قيمة العملة', 
                        FORMAT(cd.CheckValue / m.CurrVal, 1) AS 'المبلغ'

                        FROM checksdet AS cd JOIN moneydet AS d ON cd.MoneyId=d.Checks 
                        JOIN money AS m ON m.MoneyId = d.MoneyId 
                        LEFT JOIN banks AS bnk ON IFNULL(bnk.BankId,0)=IFNULL(cd.BankId,0) 
                        JOIN currency AS Curr ON m.CurrId = Curr.CurrId 
 
                        WHERE d.MoneyPos != 0 AND 
                        TRUNCATE(cd.moneyId/10,0) IN (SELECT TRUNCATE(d1.checks/10,0) FROM moneydet AS d1 WHERE d1.MoneyId = '" + MoneyId + "');\r\n                    ";

            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //__-----------
        public static DataTable GetChecksMovements(long CheckId, bool isOut = false) {
            // Replaces the given id with its chain root, so every movement of the cheque is
            // listed; if the id is not found, the query looks for RefId 0. isOut swaps which of
            // the two lines on a row's money, d and d1, must be the credit or the debit. For
            // incoming checks, a is the receiving account and a1 the giving one. The newest row
            // comes first.
            CheckId = Check.GetCheckByCheckId(CheckId).RefId;
            string str = "";
            if (isOut)
                str = " WHERE d.MoneyNeg != 0 AND d1.MoneyPos != 0 AND c.RefId = '" + CheckId.ToString() + "' ";
            else
                str = " WHERE d.MoneyPos != 0 AND d1.MoneyNeg != 0 AND c.RefId = '" + CheckId.ToString() + "' ";
            Database.MySQLClass.Localcmd.CommandText = " SET SQL_BIG_SELECTS =1; " + Environment.NewLine +
                                                       " SELECT c.CheckId AS 'الرقم',c.ChID AS 'رقم الشيك',IFNULL(c.CheckString,'') AS 'صاحب الشيك', " + Environment.NewLine +
                                                      " IFNULL(b.BankString,'') AS 'البنك',a1.AccountString AS 'نقل من حساب',a.AccountString AS 'إلى حساب', " + Environment.NewLine +
                                                       " DATE_FORMAT(m.MoneyDate, '%Y-%m-%d') AS 'تاريخ الحركة',Curr.CurrString AS 'العملة',FORMAT(m.CurrVal,3) AS 'قيمة العملة', " + Environment.NewLine +
                                                       " FORMAT(c.CheckValue / m.CurrVal, 1) AS 'المبلغ',m.moneyid as 'moneyid' " + Environment.NewLine +
                                                       " FROM checksdet AS c JOIN moneydet AS d ON c.MoneyId=d.Checks " + Environment.NewLine +
                                                       " JOIN accounts AS a ON a.AccountId = d.theAccountId " + Environment.NewLine +
                                                       " JOIN money AS m ON m.MoneyId = d.MoneyId " + Environment.NewLine +
                                                       " LEFT JOIN banks AS b ON IFNULL(b.BankId,0)=IFNULL(c.BankId,0) " + Environment.NewLine +
                                                       " JOIN currency AS Curr ON m.CurrId = Curr.CurrId " + Environment.NewLine +
                                                       " JOIN moneydet AS d1 ON c.MoneyId=d1.Checks " + Environment.NewLine +
                                                       " JOIN accounts AS a1 ON a1.AccountId = d1.theAccountId " + Environment.NewLine + str +
                                                       Environment.NewLine + " ORDER BY c.CheckId DESC; " + Environment.NewLine;
            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //---------------
        public static DataTable GetAllChecksByAccId(long AccId) {
            // Lists checks credited to the account whose root was a debit line. The status column
            // shows one text for InClosed and another for every other status.
            Database.MySQLClass.Localcmd.CommandText = @" SELECT cd.CheckId as 'الرقم',cd.ChID AS 'رقم الشيك',AccountString AS 'من حساب',cd.CheckString AS 'صاحب الشيك', DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الاستحقاق',  IFNULL(bnk.BankString,'') AS 'البنك',cd.CheckValue AS 'المبلغ',IF(cd.Status='InClosed','غير موجود','موجود') AS 'الحالة'  FROM checksdet AS cd JOIN moneydet AS d ON cd.moneyId = d.checks  LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId  JOIN checksdet AS cd1 ON cd.RefId = cd1.CheckId  JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks  JOIN accounts AS ac ON ac.AccountId = d1.theAccountId  WHERE  d.MoneyPos != '0' AND   d.theAccountId = '" + AccId.ToString() + "' AND d1.MoneyNeg != '0';";
            DataTable dt = new DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            mySqlDataAdapter.Fill(dt);
            return dt;
        }
        //--------
        public static double WhereChecksExists(string AccId, DataTable dt, string CurrVal) {
            // Follows checks that left the account (debit line) to every row of the same chain
            // that is not InClosed and sits on a credit line. It appends one row per hit to dt and
            // returns the sum of the amounts. CurrVal is pasted in as the divisor text. dt must
            // accept six values in the order cheque number, account, owner, due date, bank,
            // amount.
            double sum = 0;
            Database.MySQLClass.Localcmd.CommandText = @" SELECT cd1.CheckId AS 'الرقم',cd1.ChID AS 'رقم الشيك',ac.AccountString AS 'في حساب',cd1.CheckString AS 'صاحب الشيك',  DATE_FORMAT(cd1.CheckDate, '%Y-%m-%d') AS 'تاريخ الاستحقاق',  IFNULL(bnk.BankString,'') AS 'البنك',FORMAT(cd1.CheckValue/" + CurrVal + @",2) AS 'المبلغ'  FROM moneydet AS d  JOIN checksdet AS cd ON d.Checks = cd.MoneyId  JOIN checksdet AS cd1 ON cd.RefId = cd1.RefId   JOIN moneydet AS d1 ON cd1.MoneyId = d1.Checks  JOIN accounts AS ac ON ac.AccountId = d1.theAccountId  LEFT JOIN banks AS bnk ON cd1.BankId = bnk.BankId  WHERE d.theAccountId = '" + AccId + "' AND d.MoneyNeg != 0 AND cd1.Status != 'InClosed' AND d1.MoneyPos !=0 ";
            Database.MySQLClass.Localcmd.Parameters.Clear();
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read()) {
                string q1 = "";
                string q2 = "";
                string q3 = "";
                string q4 = "";
                double q5 = 0;
                q1 = Reader.GetValue<string>(1);
                q2 = Reader.GetValue<string>(2);
                q3 = Reader.GetValue<string>(3);
                // The due date is reformatted with DateOnlyFormat; the CheckId in column 0 is not
                // copied into dt.
                string q4_d = Reader.GetDateTime(4).ToString(HelperVars.DateOnlyFormat);
                q4 = Reader.GetValue<string>(5);
                q5 = Reader.GetDouble(6);
                sum += q5;
                dt.Rows.Add(new object[] { q1, q2, q3, q4_d, q4, q5.ToString("0.0") });
            }
            Reader.Close();
            return sum;
        }
        //------------
        public static List<Check> GetCheckByMoneyId(long moneyId, string Status)
        {
            // Rows of one money id with an exact status, in no set order.
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE MoneyId = " + moneyId.ToString() + " AND Status = '" + Status + "';";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //------------
        public static List<Check> GetClosedCheckByMoneyId(long moneyId, string Status)
        {
            // Returns the root rows of the checks in a money id that have the given status, by
            // matching CheckId against their RefId values.
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE CheckId IN ( SELECT RefId FROM checksdet WHERE " +
                " MoneyId = " + moneyId.ToString() + " AND Status = '" + Status + "');";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //---------
        private static Check GetCheckDataFromReader(MySql.Data.MySqlClient.MySqlDataReader Reader) {
            Check chck = new Check();
            if (Reader.Read())
            {
                int i = 0;
                chck.CheckId = Reader.GetInt64(i++);
                chck._MoneyId = Reader.GetInt64(i++);
                chck.Status = Reader.GetValue<string>(i++);
                chck.CheckDate = Reader.GetDateTime(i++);
                chck.CheckValue = Reader.GetDouble(i++);
                chck.ChID = Reader.GetValue<string>(i++);
                chck.BankId = Reader.GetInt32(i++);
                chck.CheckString = Reader.GetValue<string>(i++);
                chck.CheckNote = Reader.GetValue<string>(i++);
                chck.CheckBack = Reader.GetValue<string>(i++);
                chck.BranchBank = Reader.GetValue<string>(i++);
                chck.Returned = Reader.GetValue<string>(i++);
                chck.AccountOwnerNo = Reader.GetValue<string>(i++);
                chck._RefId = Reader.GetInt64(i++);
            }
            return chck;
        }
        //----------
        private static void GetCheckDataFromReader(List<Check> ListCheck, MySql.Data.MySqlClient.MySqlDataReader Reader, bool islog = false) {
            while (Reader.Read())
            {
                Check chck = new Check();
                int i = 0;
                chck.CheckId = Reader.GetInt64(i++);
                if (islog) i++;
                chck._MoneyId = Reader.GetInt64(i++);
                chck.Status = Reader.GetValue<string>(i++);
                chck.CheckDate = Reader.GetDateTime(i++);
                chck.CheckValue = Reader.GetDouble(i++);
                chck.ChID = Reader.GetValue<string>(i++);
                chck.BankId = Reader.GetInt32(i++);
                chck.CheckString = Reader.GetValue<string>(i++);
                chck.CheckNote = Reader.GetValue<string>(i++);
                chck.CheckBack = Reader.GetValue<string>(i++);
                chck.BranchBank = Reader.GetValue<string>(i++);
                chck.Returned = Reader.GetValue<string>(i++);
                chck.AccountOwnerNo = Reader.GetValue<string>(Reader.GetOrdinal("AccountOwnerNo"));
                if (islog) chck.LogCurrValue = Reader.GetDouble(Reader.GetOrdinal("LogCurrValue"));

                chck._RefId = Reader.GetInt64(Reader.GetOrdinal("RefId"));

                ListCheck.Add(chck);
            }
        }

        //------------
        public static bool DeleteCheckList(long moneyID) {
            // Deletes all rows of one money id, first setting the chain root of each Out row back
            // to In. The list is fully read and its reader closed before the loop, which the
            // shared command needs for the UPDATEs.
            try {
                foreach (Check chk in GetCheckByMoneyId(moneyID))
                {
                    if (chk.Status == Global.Enums.CheckDetailStatus.Out.ToString())
                    {
                        Database.MySQLClass.Localcmd.CommandText = "UPDATE checksdet SET Status = '" + Global.Enums.CheckDetailStatus.In.ToString() + "' WHERE checkId = " + chk.RefId.ToString() + ";";
                        Database.MySQLClass.Localcmd.ExecuteNonQuery();
                    }
                }
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM checksdet WHERE MoneyId = " + moneyID.ToString() + ";";
                Database.MySQLClass.Localcmd.ExecuteNonQuery(); return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// Deletes every row whose MoneyId without its last digit equals moneyID, so 453 removes
        /// MoneyIds 4530 to 4539. No status is restored on chain roots.
        /// </summary>
        public static bool DeleteChecksList(long moneyID) {
            try {
                Database.MySQLClass.Localcmd.CommandText = "DELETE FROM checksdet WHERE TRUNCATE(MoneyId/10,0) = " + moneyID.ToString() + ";";
                Database.MySQLClass.Localcmd.ExecuteNonQuery(); return true;
            }
            catch (Exception) { return false; }
        }
        //---------------
        public static List<Check> GetChecksByMoneyID(long moneyID, MySql.Data.MySqlClient.MySqlCommand cmd1 , string table = "checksdet",long logid = 0) {
            List<Check> list = new List<Check>();
            cmd1.CommandText = "SELECT * FROM " + table + " WHERE TRUNCATE(MoneyId/10,0) = " + moneyID.ToString() + " " + (logid != 0 ? " AND logid = '" + logid.ToString() + "' " : "") + ";";
            MySql.Data.MySqlClient.MySqlDataReader Reader = cmd1.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader, logid > 0); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //----
        public static List<Check> GetChecksByAccountId(long accountId)
        {
            // Returns rows whose MoneyId equals the Detid of any moneydet line on money that has a
            // line for the account.
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = "SELECT * FROM checksdet WHERE MoneyId IN (SELECT Detid FROM moneydet WHERE " +
                " moneyId IN(SELECT moneyId FROM moneydet WHERE " +
                " theAccountId = '" + accountId.ToString() + "'));";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //----
        public static DataTable GetChecksByAccountId_Table(long accountId)
        {
            DataSet dts = null;
            List<Check> list = new List<Check>();
            // Credited checks of the account as a display table with day-month-year dates. The
            // status filter for In or InClosed is written inside the moneydet subquery.
            Database.MySQLClass.Localcmd.CommandText = "SELECT CheckId, ChID AS 'رقم الشيك', CheckString AS 'صاحب الشيك', AccountOwnerNo AS 'رقم صاحب الشيك', CheckValue AS 'المبلغ', IFNULL(bnk.BankString,'') AS 'البنك', BranchBank AS 'فرع البنك', CheckNote AS 'ملاحظة', CheckBack AS 'ظهر الشيك', DATE_FORMAT(CheckDate, '%d-%m-%Y') AS 'تاريخ الاستحقاق' FROM checksdet AS cd LEFT JOIN banks AS bnk ON  cd.BankId = bnk.BankId  WHERE MoneyId IN (SELECT checks FROM moneydet WHERE " +
                " MoneyPos != '0' AND theAccountId = '" + accountId.ToString() + "' AND Status IN ('InClosed', 'In'));";
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //------
        public static DataTable Get_In_ChecksByAccountId_Table(long accountId, string CurrId)
        {
            // Incoming checks still In and credited to the account, in one currency; a CurrId of
            // "0" selects currency 1. Amounts are divided by CurrVal.
            DataSet dts = null;
            List<Check> list = new List<Check>();
            string str = "";
            if (!CurrId.Equals("0"))
                str = " AND m.CurrId = '" + CurrId + "' ";
            else str = " AND m.CurrId = '1' ";
            Database.MySQLClass.Localcmd.CommandText = " SELECT CheckId, ChID AS 'رقم الشيك', CheckString AS 'صاحب الشيك', AccountOwnerNo AS 'رقم صاحب الشيك',  FORMAT(CheckValue/m.CurrVal,1) AS 'المبلغ',FORMAT(m.CurrVal,2) AS 'قيمة العملة', IFNULL(bnk.BankString,'') AS 'البنك', BranchBank AS 'فرع البنك',  CheckNote AS 'ملاحظة', CheckBack AS 'ظهر الشيك' ,DATE_FORMAT(CheckDate, '%Y-%m-%d') AS 'تاريخ الاستحقاق',STATUS " +
                " FROM checksdet AS cd LEFT JOIN banks AS bnk ON  cd.BankId = bnk.BankId " +
                " JOIN moneydet AS d ON cd.MoneyId = d.Checks " +
                " JOIN money AS m ON d.MoneyId = m.MoneyId " +
                " WHERE d.MoneyPos != '0' AND d.theAccountId = '" + accountId.ToString() + "' " + str + " AND cd.Status IN ('In'); ";
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //-----------
        public static DataTable GetClosedCheckByMoneyIdDT(string AccountID, string MoneyChecks, string CurrId)
        {
            // Checks still In and credited to the account, together with the root rows of the
            // checks in money MoneyChecks. Both sets are limited to credit lines in one currency
            // ("0" selects 1) and are combined with one OR in the WHERE.
            DataSet dts = null;
            List<Check> list = new List<Check>();
            string str = "";
            if (!CurrId.Equals("0"))
                str = " AND m.CurrId = '" + CurrId + "' ";
            else str = " AND m.CurrId = '1' ";
            Database.MySQLClass.Localcmd.CommandText = " SELECT cd1.CheckId, cd1.ChID AS 'رقم الشيك', cd1.CheckString AS 'صاحب الشيك', cd1.AccountOwnerNo AS 'رقم صاحب الشيك',  FORMAT(cd1.CheckValue/m.CurrVal,1) AS 'المبلغ',FORMAT(m.CurrVal,2) AS 'قيمة العملة', IFNULL(bnk.BankString,'') AS 'البنك', cd1.BranchBank AS 'فرع البنك',  cd1.CheckNote AS 'ملاحظة', cd1.CheckBack AS 'ظهر الشيك', DATE_FORMAT(cd1.CheckDate, '%Y-%m-%d') AS 'تاريخ الاستحقاق',cd1.STATUS " +
                " FROM checksdet AS cd1 LEFT JOIN banks AS bnk ON cd1.BankId = bnk.BankId " +
                " JOIN moneydet AS dd ON dd.Checks = cd1.MoneyId " +
                " JOIN money AS m ON m.MoneyId = dd.MoneyId " +
                " WHERE (cd1.MoneyId IN (SELECT checks FROM moneydet WHERE " +
                " MoneyPos != '0' AND theAccountId = '" + AccountID + "' AND STATUS IN ('In')) " +
                " OR cd1.CheckId IN ( SELECT cd2.RefId FROM checksdet AS cd2 WHERE cd2.MoneyId = '" + MoneyChecks + "')) " +
                " AND dd.MoneyPos != 0 " + str;
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //-----------
        public static List<Check> GetClosedCheckByMoneyId(string AccountID, string MoneyChecks, string CurrId)
        {
            // Same selection as GetClosedCheckByMoneyIdDT, returned as Check objects through the
            // positional reader. Errors give the list read so far.
            List<Check> list = new List<Check>();
            string str = "";
            if (!CurrId.Equals("0"))
                str = " AND m.CurrId = '" + CurrId + "' ";
            else str = " AND m.CurrId = '1' ";
            Database.MySQLClass.Localcmd.CommandText = " SELECT cd1.* " +
                " FROM checksdet AS cd1 LEFT JOIN banks AS bnk ON cd1.BankId = bnk.BankId " +
                " JOIN moneydet AS dd ON dd.Checks = cd1.MoneyId " +
                " JOIN money AS m ON m.MoneyId = dd.MoneyId " +
                " WHERE (cd1.MoneyId IN (SELECT checks FROM moneydet WHERE " +
                " MoneyPos != '0' AND theAccountId = '" + AccountID + "' AND STATUS IN ('In')) " +
                " OR cd1.CheckId IN ( SELECT cd2.RefId FROM checksdet AS cd2 WHERE cd2.MoneyId = '" + MoneyChecks + "')) " +
                " AND dd.MoneyPos != 0 " + str;
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                GetCheckDataFromReader(list, Reader);
            }
            catch { } finally { Reader?.Close(); }

            return list;
        }
        //---------
        public bool CheckExist(string AccountID) {
            // Tells whether any row carries the given owner account number. SELECT EXISTS always
            // yields one row holding 0 or 1. A MySqlException also gives false.
            try {
                Database.MySQLClass.Localcmd.CommandText = "SELECT EXISTS(SELECT 1 FROM checksdet WHERE AccountOwnerNo = '" + AccountID + "')";
                MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.HasRows) {
                    Reader.Read();
                    int i = Reader.GetInt32(0);
                    Reader.Close();
                    if (i == 1) {
                        return true;
                    } else {
                        return false;
                    }
                }  
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        //--------
        public static Check GetCheckByMoneyArefID(string CheckId, string MoneyId) {
            // Finds the row of a money id whose RefId is CheckId; DISTINCT folds the copies the
            // joins produce when a money has several lines. No match gives a default Check. Null
            // comes back only when the query raises a MySqlException.
            try {
                Check chk = new Check();
                Database.MySQLClass.Localcmd.CommandText = "SELECT DISTINCT Chkdet.*" +
                                                           " FROM checksdet AS Chkdet " +
                                                           " JOIN Moneydet AS Mdet ON Mdet.checks = Chkdet.moneyId " +
                                                           " JOIN money AS m ON mdet.moneyid = m.moneyid " +
                                                           " WHERE Chkdet.MoneyId = '" + MoneyId + "' AND Chkdet.refid = '" + CheckId + "' " +
                                                           "";
                MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                try { chk = GetCheckDataFromReader(Reader); }
                catch (Exception) { }
                finally { Reader.Close(); }
                return chk;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return null;
        }
        //--------
        public static Check getcheckbyref(string refid) {
            // Returns the latest InClosed row of the chain on a credit line, by highest money id.
            // A default Check comes back when none matches, and null on a MySqlException.
            try {
                Check chk = new Check();
                Database.MySQLClass.Localcmd.CommandText = "SELECT Chkdet.*" +
                                                           " FROM checksdet AS Chkdet " +
                                                           " JOIN moneydet AS Mdet ON Mdet.checks = Chkdet.moneyId " +
                                                           " JOIN money AS m ON mdet.moneyid = m.moneyid " +
                                                           " WHERE Mdet.MoneyPos != 0 AND Chkdet.refid = '" + refid + "' " +
                                                           " AND chkdet.Status = '" + Global.Enums.CheckDetailStatus.InClosed.ToString() + "' " +
                                                           " ORDER BY chkdet.moneyid DESC " +
                                                           " LIMIT 1;";
                MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                try { chk = GetCheckDataFromReader(Reader); }
                catch (Exception) { }
                finally { Reader.Close(); }
                return chk;
            }
            catch (MySql.Data.MySqlClient.MySqlException) { }
            return null;
        }
        //------ تفاصيل راجعات الشيكات لحساب 
        public static DataTable ReturnChecks(string AccId , string MID)
        {
            // Lists In rows on a credit line marked returned with the راجع marker or with MID,
            // whose chain has a debit Checks line on MoneyIn money, optionally for account AccId.
            // Any error returns null instead of a table.
            DataTable dt = new DataTable();
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT checkid AS 'الرقم',c.chid AS 'رقم الشيك',accounts.accountstring AS 'الحساب الحالي',IFNULL(b.bankstring,'') AS 'اسم البنك', " + Environment.NewLine +
                                                         " c.checkstring AS 'صاحب الشيك', DATE_FORMAT(checkdate, '%Y-%m-%d') AS 'تاريخ الإستحقاق',checkvalue AS 'القيمة', " + Environment.NewLine +
                                                         " c.Returned AS 'TYPE',c.`status`  " + Environment.NewLine +
                                                         " FROM checksdet AS c JOIN moneydet AS mdet  ON c.moneyid = mdet.checks LEFT JOIN banks AS b ON b.bankid = c.bankid " + Environment.NewLine +
                                                         " LEFT JOIN accounts ON accounts.accountid = mdet.theaccountid " + Environment.NewLine +
                                                         " WHERE c.status = 'In' AND (c.Returned = 'راجع' OR c.Returned = '" + MID + "') AND mdet.moneypos != 0 " + Environment.NewLine +
                                                         " AND c.refid IN (SELECT c.refid FROM checksdet AS c JOIN moneydet AS mdet ON c.moneyid = mdet.checks " + Environment.NewLine +
                                                         " JOIN money AS m ON m.moneyid = mdet.moneyid  AND m.moneytype = 'MoneyIn' " + Environment.NewLine +
                                                         " WHERE " + ((string.IsNullOrWhiteSpace(AccId) ? " " : " mdet.theaccountid = '" + AccId + "' AND ")) + " mdet.moneydettype = 'Checks' AND mdet.moneyneg != 0 ); " + Environment.NewLine;
                MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
                mySqlDataAdapter.Fill(dt);
            } catch {
                return null;
            }
            return dt;
        }
        //--- آخر راجع 
        public static string LastReturnChecks(string AccId)
        {
            // Returns "cheque number|value" for the newest returned In row whose RefId names an
            // InClosed row with a Checks line (for AccId if given), with the value rounded to one
            // decimal. The result is "|" when none matches or on error.
            string str = "|";
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT chid AS 'الرقم',ROUND(checkvalue,1) AS 'القيمة'  FROM checksdet AS c " +
                                                           " LEFT JOIN banks AS b ON b.bankid = c.bankid " +
                                                           " LEFT JOIN " +
                                                           " (SELECT checks, theaccountid, accountstring " +
                                                           " FROM moneydet LEFT JOIN accounts ON accounts.accountid = moneydet.theaccountid " +
                                                           " WHERE moneypos != 0 AND checks != 0 )AS md ON md.checks = c.moneyid " +

                                                           " WHERE c.status = '" + Global.Enums.CheckDetailStatus.In.ToString() + "' " + 
                                                           "AND(c.Returned = '" + Global.Enums.MoneyDetailString.راجع.ToString() + "') " +
                                                           "AND c.refid IN " +
                                                           "(SELECT c.checkid " +
                                                           " FROM checksdet AS c JOIN moneydet AS mdet " +
                                                           " ON c.moneyid = mdet.checks " +
                                                           " WHERE " + ((string.IsNullOrWhiteSpace(AccId) ? "" : " mdet.theaccountid = '" + AccId + "' AND") )+ " mdet.moneydettype = '" + Global.Enums.MoneyDetailType.Checks.ToString() + "' " +
                                                           " AND c.status = '" + Global.Enums.CheckDetailStatus.InClosed.ToString() + "' ) ORDER BY c.checkid DESC LIMIT 1;";
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    str = Reader.GetValue<string>(0) + "|" + Reader.GetValue<string>(1);
                }
            }
            catch { } finally { Reader?.Close(); }
            return str;
        }
        //--------
        public static string SumMyReturnChecks(string AccId)
        {
            // Sum of returned In values over the account's chains, as text with two decimals. It
            // is 0.00 when none match and an empty string on error.
            string str = "";
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT IFNULL(SUM(checkvalue),0) AS 'القيمة' FROM checksdet AS c JOIN moneydet AS mdet " +
                    " ON c.moneyid = mdet.checks WHERE c.status = 'In' AND (c.Returned = 'راجع' OR c.Returned = '0') AND mdet.moneypos != 0 " +
                    " AND c.refid IN (SELECT c.refid FROM checksdet AS c JOIN moneydet AS mdet ON c.moneyid = mdet.checks " +
                    " JOIN money AS m ON m.moneyid = mdet.moneyid  AND m.moneytype = 'MoneyIn' " +
                    " WHERE  mdet.theaccountid = '" + AccId + "' AND mdet.moneydettype = 'Checks' AND mdet.moneyneg != 0 ); ";
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    str = Reader.GetDouble(0).ToString("0.00");
                }
            }
            catch { } finally { Reader?.Close(); }
            return str;
        }
        //------
        public static double SumReturnChecks(string AccId)
        {
            // Sum of the account's debit Checks rows marked InClosed that serve as RefId for an In
            // row on a credit line whose detail text is the راجع marker. It is 0 when none match
            // or on error.
            double str = 0;
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                Database.MySQLClass.Localcmd.CommandText = "SELECT ifnull(Sum(checkvalue),0) AS 'القيمة'   FROM checksdet AS c JOIN moneydet AS mdet " +
                                                           " ON mdet.checks = c.moneyid  LEFT JOIN banks AS b ON b.bankid = c.bankid  WHERE mdet.moneydettype = 'Checks' " +
                                                           " AND mdet.moneyneg != 0 AND  mdet.theaccountid = '" + AccId + "' " +
                                                           " AND c.status = '"+Global.Enums.CheckDetailStatus.InClosed.ToString()+"' " +
                                                           " AND c.checkid IN (SELECT c.refid " +
                                                           " FROM checksdet AS c JOIN moneydet AS mdet " +
                                                           " ON mdet.checks = c.moneyid" +
                                                           " AND (mdet.moneydetstring = '"+Global.Enums.MoneyDetailString.راجع.ToString()+"' " +
                                                           " AND mdet.moneypos != 0) AND c.status = '"+ Global.Enums.CheckDetailStatus.In.ToString()+"');";
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    str = (Reader.GetDouble(0));
                }
            }
            catch { } finally { Reader?.Close(); }
            return str;
        }
        //---------
        public static List<Check> RetreiveClosedCheck() {
            // Returns all rows with status InClosed.
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = " SELECT * FROM checksdet WHERE STATUS = '" + Global.Enums.CheckDetailStatus.InClosed.ToString() + "'; ";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //-----------
        public static object[] RetreiveSimilarCheck(Check chk) {
            // Looks up rows equal to chk in cheque number, value, bank, owner text and due day.
            // Returns a two-item array: index 0 holds the List<Check>, and index 1 a dictionary
            // keyed by their CheckIds with empty values. CheckValue goes in as ToString text in
            // quotes.
            object[] retVal = new object[2];
            Dictionary<long, string> dic = new Dictionary<long, string>();
            List<Check> list = new List<Check>();
            Database.MySQLClass.Localcmd.CommandText = " SELECT * FROM checksdet " +
                " WHERE ChId = '" + chk.ChID + "' " +
                " AND CheckValue = '" + chk.CheckValue.ToString() + "' " +
                " AND BankId = '" + chk.BankId.ToString() + "' " +
                " AND CheckString = '" + chk.CheckString + "' " +
                " AND Date(CheckDate) = '" + chk.CheckDate.ToString(HelperVars.DateOnlyFormat) + "' " +
                " ORDER BY CheckId;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            try { GetCheckDataFromReader(dic, list, Reader); }
            catch (Exception) { } finally { Reader.Close(); }
            retVal[0] = list;
            retVal[1] = dic;
            return retVal;
        }
        //------
        private static void GetCheckDataFromReader(Dictionary<long, string> Dic, List<Check> ListCheck, MySql.Data.MySqlClient.MySqlDataReader Reader) {
            while (Reader.Read())
            {
                Check chck = new Check();
                int i = 0;
                chck.CheckId = Reader.GetInt64(i++);
                chck._MoneyId = Reader.GetInt64(i++);
                chck.Status = Reader.GetValue<string>(i++);
                chck.CheckDate = Reader.GetDateTime(i++);
                chck.CheckValue = Reader.GetDouble(i++);
                chck.ChID = Reader.GetValue<string>(i++);
                chck.BankId = Reader.GetInt32(i++);
                chck.CheckString = Reader.GetValue<string>(i++);
                chck.CheckNote = Reader.GetValue<string>(i++);
                chck.CheckBack = Reader.GetValue<string>(i++);
                chck.BranchBank = Reader.GetValue<string>(i++);
                chck.Returned = Reader.GetValue<string>(i++);
                chck.AccountOwnerNo = Reader.GetValue<string>(i++);

                chck._RefId = Reader.GetInt64(i++);
                Dic.Add(chck.CheckId, "");
                ListCheck.Add(chck);
            }
        }
        //-----------
        public static void UpdateStatus(string CheckId) {
            // Sets the row back to In; errors reach the caller.
            Database.MySQLClass.Localcmd.CommandText = "Update checksdet set " +
                "status = '" + Global.Enums.CheckDetailStatus.In.ToString() + "' " +
                "where checkid = '" + CheckId + "';";
            Database.MySQLClass.Localcmd.ExecuteNonQuery();
        }
        //-------
        public static void UpdateRChecks(string CheckId, string MID, string Note, bool state)
        {
            try
            {
                // When state is true, Returned stores MID; when false, it stores the راجع marker.
                // Errors are swallowed.
                Database.MySQLClass.Localcmd.CommandText = "UPDATE checksdet " +
                                                           "SET Returned = '" + (state ? MID : Global.Enums.MoneyDetailString.راجع.ToString()) + "' " +
                                                           "WHERE checkid = '" + CheckId + "'";
                Database.MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch { }
        }
        //---------
        public static void DeleteCheck(string CheckId) {
            // Deletes one row by id with no chain handling, unlike Delete(long).
            Database.MySQLClass.Localcmd.CommandText = "Delete From checksdet where checkid = '" + CheckId + "';";
            Database.MySQLClass.Localcmd.ExecuteNonQuery();
        }
        //-------
        public static int CountRefId(string RefId) {
            // Number of rows in a chain. For a root made by Insert, this includes the root, which
            // carries its own id as RefId.
            Database.MySQLClass.Localcmd.CommandText = "SELECT COUNT(CheckId) FROM checksdet WHERE refId = '" + RefId + "';";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            int count = 0;
            if (Reader.Read()) {
                count = Reader.GetInt32(0);
            }
            Reader.Close();
            return count;
        }
        //--------
        public static bool OtherRefIdIn(string Checkid,string RefId)
        {
            // True when some other row of the chain is still In; any error gives false.
            Database.MySQLClass.Localcmd.CommandText = "SELECT CheckId,status FROM checksdet WHERE refId = '"+RefId+"' AND checkid != '"+Checkid+"'" +
                "AND status = '" + Global.Enums.CheckDetailStatus.In.ToString() + "';";
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                Reader = Database.MySQLClass.Localcmd.ExecuteReader();
                if (Reader.Read())
                {
                    return true;
                }
            } catch (Exception) { } finally {
                Reader?.Close();
            }
            return false;
        }
        //---
        public static string ExportChecks(string Ids) {
            // Flattens the rows linked to the given money ids into one comma text. Each row gives
            // thirteen fields, every column but Returned (index 11), each followed by a comma, so
            // two rows give 26 fields and a trailing comma. Rows are told apart only by counting
            // fields. An empty Ids returns an empty string before any query runs.
            string str = "";
            if (string.IsNullOrWhiteSpace(Ids))
                return "";
            Database.MySQLClass.Localcmd.CommandText = "select DISTINCT chd.* " + Environment.NewLine +
                                                            " FROM checksdet as chd JOIN moneydet AS mdet ON mdet.checks = chd.MoneyId " + Environment.NewLine +
                                                            " WHERE mdet.MoneyId IN (" + Ids + ") " + Environment.NewLine +
                                                            " ORDER BY mdet.MoneyId DESC;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            while (Reader.Read())
            {
                str += Reader.GetValue<string>(0) + ",";
                str += Reader.GetValue<string>(1) + ",";
                str += Reader.GetValue<string>(2) + ",";
                str += Reader.GetValue<string>(3) + ",";
                str += Reader.GetValue<string>(4) + ",";
                str += Reader.GetValue<string>(5) + ",";
                str += Reader.GetValue<string>(6) + ",";
                str += Reader.GetValue<string>(7) + ",";
                str += Reader.GetValue<string>(8) + ",";
                str += Reader.GetValue<string>(9) + ",";
                str += Reader.GetValue<string>(10) + ",";
                str += Reader.GetValue<string>(12) + ",";
                str += Reader.GetValue<string>(13) + ",";
            }
            Reader.Close();
            return str;
        }
        //------
        public static DataTable OutChecks(string AccId, string searchstr = "", string Dfrom = "", string DTo = "")
        {
            // Lists checks now held as In on a credit line with MoneyId ending in 2. The
            // from-account is the root's account, reached through the subquery str4, and the
            // to-account is the holder. Returns null on any error.
            string DateQuery = "";
            if (!Dfrom.Equals("") && !DTo.Equals(""))
                DateQuery = " AND DATE(cd.CheckDate) BETWEEN DATE('" + Dfrom + "') AND DATE('" + DTo + "') ";
            string q1 = "";
            string q2 = "";
            string q3 = "";
            string str1 = "cd.CheckString"; string str2 = "bnk.BankString";
            // Correlated subquery that reaches the root's account name: root row, then its money
            // line, then the account, each with LIMIT 1. Replacing accountstring with accountid
            // below turns it into the root's account id, so AccId matches either the holder or the
            // root's account.
            string str4 = " (SELECT accountstring FROM accounts WHERE accountid =" +
                                    " (SELECT theaccountid FROM moneydet" +
                                    " WHERE checks =" +
                                    " (SELECT c.moneyid FROM checksdet AS c" +
                                    " WHERE c.checkid = cd.refid LIMIT 1) LIMIT 1)LIMIT 1) ";
            string str3 = "ac1.accountString";
            string[] str = searchstr.Split(' ');
            for (int y = 0; y < str.Length; y++)
            {
                if (!str[y].Equals(""))
                {
                    q1 += " " + str1 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q2 += " " + str2 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                    q3 += " " + str3 + " like '%" + Global.FunctionsClass.StringChange(str[y]) + "%' and ";
                }
            }
            DataTable dt = new DataTable();
            try
            {
                if (!q1.Equals(""))
                {
                    q1 = q1.Substring(0, q1.Length - 4);
                    q2 = q2.Substring(0, q2.Length - 4);
                    q3 = q3.Substring(0, q3.Length - 4);
                    Database.MySQLClass.Localcmd.CommandText = "SELECT cd.CheckId AS '#', cd.ChID AS 'رقم الشيك'," +
                                                            str4 + " AS 'من حساب'," +
                                                               "ac1.accountString AS 'إلى حساب', " +
                                                               "cd.CheckString AS 'صاحب الشيك', DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الاستحقاق', " + Environment.NewLine +
                                                               " IFNULL(bnk.BankString,'') AS 'البنك',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ' " + Environment.NewLine +
                                                               " FROM checksdet AS cd LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                                               " JOIN moneydet AS dd ON dd.Checks = cd.MoneyId " +
                                                               " JOIN money AS m ON m.MoneyId = dd.MoneyId " + Environment.NewLine +
                                                               " JOIN accounts AS ac1 ON ac1.accountid = dd.theaccountid " + Environment.NewLine +
                                                               " WHERE cd.status = 'In' AND dd.MoneyPos != 0 AND cd.moneyid % 10 = '2' " +
                                                               (string.IsNullOrWhiteSpace(AccId) ? "" : " AND (ac1.accountid = '" + AccId + "' OR " + str4.Replace("accountstring", "accountid") + " = ('" + AccId + "')) ") + " " + Environment.NewLine +
                                                               " AND (" + q1 + "  OR " + q2 + " OR " + q3 + " ) " + DateQuery + Environment.NewLine;
                }
                else
                    Database.MySQLClass.Localcmd.CommandText = "SELECT cd.CheckId AS '#', cd.ChID AS 'رقم الشيك'," +
                                str4 + " AS 'من حساب'," +
                                   "ac1.accountString AS 'إلى حساب', " +
                                   "cd.CheckString AS 'صاحب الشيك', DATE_FORMAT(cd.CheckDate, '%Y-%m-%d') AS 'تاريخ الاستحقاق', " + Environment.NewLine +
                                   " IFNULL(bnk.BankString,'') AS 'البنك',FORMAT(cd.CheckValue/m.CurrVal,1) AS 'المبلغ' " + Environment.NewLine +
                                   " FROM checksdet AS cd LEFT JOIN banks AS bnk ON cd.BankId = bnk.BankId " + Environment.NewLine +
                                   " JOIN moneydet AS dd ON dd.Checks = cd.MoneyId " +
                                   " JOIN money AS m ON m.MoneyId = dd.MoneyId " + Environment.NewLine +
                                   " JOIN accounts AS ac1 ON ac1.accountid = dd.theaccountid " + Environment.NewLine +
                                   " WHERE cd.status = 'In' AND dd.MoneyPos != 0 AND cd.moneyid % 10 = '2' " + DateQuery + 
                                   (string.IsNullOrWhiteSpace(AccId) ? "" : " AND (ac1.accountid = '" + AccId + "' OR " + str4.Replace("accountstring", "accountid") + " = ('" + AccId + "'))") +
                                   " ;" + Environment.NewLine;
                MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.Localcmd);
                mySqlDataAdapter.Fill(dt);
            } catch {
                return null;
            }
            return dt;
        }
        //------
        public static double TotalOutChecksOneMonth(string date, string moneyid) {
            // Sum of Out check values due in the same month and year as date. A moneyid other than
            // "0" leaves out the money group whose ids without the last digit equal it.
            Database.MySQLClass.Localcmd.CommandText = "SELECT IFNULL(SUM(IFNULL(chk.checkvalue,0)),0) " +
                                                       " FROM checksdet AS chk " +
                                                       " WHERE chk.status = '" + Global.Enums.CheckDetailStatus.Out.ToString() + "' " +
                                                       (moneyid != "0" ? " AND TRUNCATE(chk.moneyid /10,0) != '" + moneyid + "' " : "") +
                                                       " AND MONTH(chk.checkdate) = MONTH(DATE('" + date + "')) " +
                                                       " AND YEAR(chk.checkdate) = YEAR(DATE('" + date + "')); ";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.Localcmd.ExecuteReader();
            double res = 0;
            if (Reader.Read())
            {
                res = Reader.GetDouble(0);
            }
            Reader.Close();
            return res;
        }
        //------------
        public static string CheckByMoneyId(string Ids, MySql.Data.MySqlClient.MySqlCommand cmd1) {
            // Serializes rows of the money groups in Ids: fields joined by HelperVars.SEPD2, each
            // row ending with SEPR2, the date in DateTimeFormat, and column 11 (Returned) left
            // out. With no cmd1, MySQLClass.cmd3 runs the query.
            string txt = "";
            string Js = " SELECT * FROM checksdet WHERE TRUNCATE(MoneyId/10,0) IN (" + Ids + ");";
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try {
                if (cmd1 == null)
                {
                    Database.MySQLClass.cmd3.CommandText = Js;
                    Reader = Database.MySQLClass.cmd3.ExecuteReader();
                }
                else
                {
                    cmd1.CommandText = Js;
                    Reader = cmd1.ExecuteReader();
                }

                while (Reader.Read())
                {
                    txt += Reader.GetInt64(0).ToString() + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(1) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(2) + Global.HelperVars.SEPD2
                        + Reader.GetDateTime(3).ToString(Global.HelperVars.DateTimeFormat) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(4) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(5) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(6) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(7) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(8) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(9) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(10)
                        + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(12) + Global.HelperVars.SEPD2
                        + Reader.GetValue<string>(13) + Global.HelperVars.SEPR2;
                }
                // Cutting the final character drops the last row ending when SEPR2 is one
                // character long; no rows gives a single space. Errors are swallowed and return
                // the text built so far.
                if (!txt.Equals(""))
                    txt = txt.Substring(0, txt.Length - 1);
                else txt = " ";
            } catch { } finally { Reader?.Close(); }
            return txt;
        }
        //--------
        public static async Task<List<Check>> ExportCheckByMoneyId(string Ids, MySql.Data.MySqlClient.MySqlCommand cmd1 = null) {
            // Loads the money groups in Ids as Check objects on cmd1, or on Localcmd when none is
            // given. Only opening the reader is awaited; rows are read synchronously. Any error
            // returns null rather than an empty list.
            if (cmd1 == null) cmd1 = Database.MySQLClass.Localcmd;
            string Js = " SELECT * FROM checksdet WHERE TRUNCATE(MoneyId/10,0) IN (" + Ids + ");";
            System.Data.Common.DbDataReader Reader = null;
            try {
                List<Check> ListChecks = new List<Check>();
                cmd1.CommandText = Js;
                Reader = await cmd1.ExecuteReaderAsync();

                while (Reader.Read())
                {
                    Check x = new Check();
                    int i = 0;
                    x.CheckId = Reader.GetInt64(i++);
                    x._MoneyId = Reader.GetInt64(i++);
                    x.Status = Reader.GetValue<string>(i++);
                    x.CheckDate = Reader.GetDateTime(i++);
                    x.CheckValue = Reader.GetDouble(i++);
                    x.ChID = Reader.GetValue<string>(i++);
                    x.BankId = Reader.GetInt32(i++);
                    x.CheckString = Reader.GetValue<string>(i++);
                    x.CheckNote = Reader.GetValue<string>(i++);
                    x.CheckBack = Reader.GetValue<string>(i++);
                    x.BranchBank = Reader.GetValue<string>(i++);
                    x.Returned = Reader.GetValue<string>(i++);
                    // AccountOwnerNo and RefId are read by name; the other fields are read by
                    // position.
                    x.AccountOwnerNo = Reader.GetValue<string>(Reader.GetOrdinal("AccountOwnerNo"));

                    x._RefId = Reader.GetInt64(Reader.GetOrdinal("RefId"));
                    ListChecks.Add(x);
                }
                return ListChecks;

            } catch { } finally { Reader?.Close(); }
            return null;
        }

    }
}
