/*
 * Stores and loads cheque rows of table checksdet, whose columns in order are CheckId, MoneyId,
 * Status, CheckDate, CheckValue, ChID, BankId, CheckString, CheckNote, CheckBack, BranchBank,
 * Returned, AccountOwnerNo and RefId. Insert and the Update overloads run their SQL on the shared
 * MySQLClass.cmd1, so calls must not overlap on it. They also mark the row a cheque comes from as
 * closed and upload the front and back images under the cheque's RefId. Moving a cheque adds a new
 * row that keeps the first row's RefId, which ties one cheque's history together. The static
 * methods build sums, id lists and report tables from checksdet joined with money, moneydet and
 * accounts.
 */
using GARDETIA.Global;
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace GARDETIA.Classes {

    [Serializable]
    public class Check {

        public string RowId { get; set; }
        public long CheckId { get; set; }
        /// <summary>
        /// Holds the voucher id times ten plus a final digit. GetChecksByMoneyID matches on the
        /// part before that digit, and Update(long) treats a final digit of 2 specially. It is set
        /// only by Insert and the readers.
        /// </summary>
        protected long _MoneyId;
        public long MoneyId {
            get { return _MoneyId; }
        }
        public string Status { get; set; }
        public DateTime CheckDate { get; set; }
        public double CheckValue { get; set; }
        public string ChID { get; set; }
        public int BankId { get; set; }
        public string CheckString { get; set; }
        public string CheckNote { get; set; }
        public string CheckBack { get; set; }
        /// <summary>
        /// The CheckId of the first row of this cheque. That row points to itself, and rows added
        /// later for the same cheque keep the value. The image files are named after it.
        /// </summary>
        protected long _RefId;
        public long RefId {
            get { return _RefId; }
        }
        public System.Drawing.Image CheckImage { get; set; }
        public string BranchBank { get; set; }
        public string Returned { get; set; }
        public string AccountOwnerNo { get; set; }
        public long DefRefId = 0;
        public long DefCheckId = 0;
        public long defrefid1 = 0;
        public bool Del = false;

        /// <summary>
        /// These flags choose which status Insert gives the source row. When all are false, Insert
        /// makes the new row its own RefId.
        /// </summary>
        public bool IsCheckIn { get; set; }
        public bool IsCheckMove { get; set; }
        public bool IsOutCheck { get; set; }
        public string ChecksSourceImageName { get; set; }
        public double LogCurrValue { get; set; }

        public System.Drawing.Image Image_Back { get; set; }
        public System.Drawing.Image Image_Front { get; set; }
        public string AccId { get; set; }

        //---------
        public Check() {
            // The empty strings on Returned and BranchBank are written as given, because Esc turns
            // only null into "".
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
        /// <summary>
        /// Counts this cheque once more for the commission of the money voucher moneyId (table
        /// checkscommission, one row per cheque and voucher).
        /// </summary>
        public bool UpdateCommissionCounter(long moneyId) {
            try {
                // Uses the shared command, so any text or parameters already on cmd1 are replaced
                // here.
                var cmd = Database.MySQLClass.cmd1;
                cmd.Parameters.Clear();
                // Relies on a unique key over (CheckId, MoneyId). The first call stores Counter 1
                // and each later call for the same pair adds 1.
                cmd.CommandText = "INSERT INTO checkscommission (CheckId, MoneyId, Counter) VALUES (@CheckId, @MoneyId, 1) ON DUPLICATE KEY UPDATE Counter = Counter + 1;";
                cmd.Parameters.AddWithValue("@CheckId", CheckId);
                cmd.Parameters.AddWithValue("@MoneyId", moneyId);
                cmd.ExecuteNonQuery();
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }
        //---------
        private static string Esc(string s) {
            // Escapes quotes and backslashes so that the value can sit inside the single-quoted
            // literals that Insert and Update build. Null becomes an empty literal.
            return s == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(s);
        }
        //---------
        public bool Insert(long moneyId) {
            try {
                // Set first because the INSERT below reads MoneyId.
                _MoneyId = moneyId;
                // The row named by the current CheckId, which is the cheque being moved or closed,
                // is marked before CheckId is replaced by the new row's id. A moved cheque gets
                // InClosed, an outgoing one gets OutClosed, and an "In" cheque that is neither
                // also gets InClosed.
                if (IsCheckMove) {
                    global::GARDETIA.Global.Functions.setval(global::GARDETIA.Classes.Database.MySQLClass.cmd1, "status", Global.Enums.CheckDetailStatus.InClosed.ToString(), "checksdet", "CheckId", CheckId.ToString());
                } else if (IsOutCheck) {
                    global::GARDETIA.Global.Functions.setval(global::GARDETIA.Classes.Database.MySQLClass.cmd1, "status", Global.Enums.CheckDetailStatus.OutClosed.ToString(), "checksdet", "CheckId", CheckId.ToString());
                }
                else if ( Status == Global.Enums.CheckDetailStatus.In.ToString()) {
                    global::GARDETIA.Global.Functions.setval(global::GARDETIA.Classes.Database.MySQLClass.cmd1, "status", Global.Enums.CheckDetailStatus.InClosed.ToString(), "checksdet", "CheckId", CheckId.ToString());
                }
                Database.MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                // Values follow the table's column order by position, and NULL lets the database
                // assign CheckId. A change to the columns of checksdet must be matched here and in
                // GetCheckDataFromReader.
                Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText + "INSERT INTO checksdet VALUES (NULL," + MoneyId.ToString() + ",'" + Esc(Status) + "','" + CheckDate.ToString(HelperVars.DateOnlyFormat) + "'," + CheckValue.ToString() + ",'" + Esc(ChID) + "'," + BankId.ToString() + ",'" + Esc(CheckString) + "','" + Esc(CheckNote) + "','" + Esc(CheckBack) + "','" + Esc(BranchBank) + "','" + Esc(Returned) + "','" + Esc(AccountOwnerNo) + "'," + RefId.ToString() + ");";
                Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText + "SELECT LAST_INSERT_ID();";
                // The whole batch runs as one scalar call. Its first result with rows is
                // LAST_INSERT_ID(), so CheckId becomes the id of the row just added.
                CheckId = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
      
                Database.MySQLClass.cmd1.CommandText = "COMMIT;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                 
                if (Vars.SaveQueries) Functions.SaveLogQueries(Database.MySQLClass.cmd1.CommandText);

                // A cheque that is new and not a copy takes its own id as RefId. Update() then
                // writes that id into the row, because the INSERT stored the old RefId.
                if (!IsCheckIn && !IsCheckMove && !IsOutCheck) {
                    _RefId = CheckId ;
                    Update();
                }

                if (Image_Front != null) {
                    // Files are named <RefId>_0.png for the front and <RefId>_1.png for the back.
                    // Every row of one cheque therefore shares the same two files.
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Front), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + _RefId.ToString() + "_0.png");
                }
                if (Image_Back != null) {
                    FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Back), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + _RefId.ToString() + "_1.png");
                }
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }//---------
        public bool Update() {
            try {
                Database.MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                // Rewrites every column of the row CheckId from the object, in one batch between
                // START TRANSACTION and COMMIT.
                Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText + "UPDATE checksdet SET MoneyId = '" + MoneyId.ToString() + "'," + "Status = '" + Esc(Status) + "'," + "CheckDate = '" + CheckDate.ToString(HelperVars.DateOnlyFormat) + "'," + "CheckValue = '" + CheckValue.ToString() + "'," + "ChID = '" + Esc(ChID) + "'," + "BankId = '" + BankId.ToString() + "'," + "CheckString = '" + Esc(CheckString) + "'," + "CheckNote = '" + Esc(CheckNote) + "'," + "CheckBack = '" + Esc(CheckBack) + "'," + "BranchBank = '" + Esc(BranchBank) + "'," + "Returned = '" + Esc(Returned) + "'," + "AccountOwnerNo = '" + Esc(AccountOwnerNo) + "'," + "RefId = '" + RefId.ToString() + "' WHERE CheckId = '" + CheckId.ToString() + "';";
                Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText + "COMMIT;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();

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

        //---------
        public bool Update(long moneyId) {
            try {
                // A CheckId of 0 or less means the row was never stored, so the method falls
                // through to Insert.
                if (CheckId > 0)
                {
                    // Takes this branch only for an "In" cheque whose voucher code ends in 2, for
                    // example 1532.
                    if (Status == Global.Enums.CheckDetailStatus.In.ToString() && moneyId % 10 == 2)
                    {                                              
                        // GetOutCheckByRefId returns a blank Check with CheckId 0 when no other
                        // row has this RefId. The test below checks for that.
                        Check outCheck = GetOutCheckByRefId(this.CheckId);
                        if (outCheck != null && outCheck.CheckId > 0)
#region The check out is active
                        {
                            // The row found is set back to "In" and pointed at this row. This row
                            // then becomes its own root and is written below as InClosed.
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
                            if (this.Status.Equals("In")) { 
                                this.Status = Global.Enums.CheckDetailStatus.In.ToString();
                                // Insert first marks this row InClosed, because Status is "In". It
                                // then adds a copy with status "In" and a new CheckId that becomes
                                // its own RefId. For 1532, 153 * 10 + 2 gives 1532 again. The
                                // method returns without running the UPDATE below.
                                this.Insert(moneyId / 10 * 10 + 2);
                            }
                            return true;
                        }
#endregion
                    }
                    Database.MySQLClass.cmd1.CommandText = "START TRANSACTION;";
                    // This writes the MoneyId already held by the object. The moneyId argument
                    // only chooses the branch above.
                    Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText + "UPDATE checksdet SET MoneyId = '" + MoneyId.ToString() + "'," + "Status = '" + Esc(Status) + "'," + "CheckDate = '" + CheckDate.ToString(HelperVars.DateOnlyFormat) + "'," + "CheckValue = '" + CheckValue.ToString() + "'," + "ChID = '" + Esc(ChID) + "'," + "BankId = '" + BankId.ToString() + "'," + "CheckString = '" + Esc(CheckString) + "'," + "CheckNote = '" + Esc(CheckNote) + "'," + "CheckBack = '" + Esc(CheckBack) + "'," + "BranchBank = '" + Esc(BranchBank) + "'," + "Returned = '" + Esc(Returned) + "'," + "AccountOwnerNo = '" + Esc(AccountOwnerNo) + "'," + "RefId = '" + RefId.ToString() + "' WHERE CheckId = '" + CheckId.ToString() + "';";
                    Database.MySQLClass.cmd1.CommandText = Database.MySQLClass.cmd1.CommandText + "COMMIT;";
                    Database.MySQLClass.cmd1.ExecuteNonQuery();

                    if (Image_Front != null) {
                        FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Front), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_0.png");
                    }
                    if (Image_Back != null) {
                        FunctionsClass.SendFile__(FunctionsClass.imageToByteArray(Image_Back), "UserFiles\\Checks" + Vars.DirPrefix + "\\" + RefId.ToString() + "_1.png");
                    }
                    if (Vars.SaveQueries) Functions.SaveLogQueries(Database.MySQLClass.cmd1.CommandText);
                }
                else return Insert(moneyId);
                return true;
            } catch (MySql.Data.MySqlClient.MySqlException) { }
            return false;
        }//---------
        //------------
        public static string getSumChecksAcc(string AccountId, bool Flag = false, string ExcludeMe = "", string Dfrom = "")
        {
            string returnstr = "";
            // By default only cheques dated after three days before today count. A Dfrom value is
            // used in place of that date.
            string DfromSTR = " ADDDATE(DATE(NOW()),-3) ";
            if (!string.IsNullOrWhiteSpace(Dfrom))
            {
                DfromSTR = " DATE('" + Dfrom + "') ";
            }
              
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            // The sum runs only for a non-empty AccountId. Inside the query, an AccountId that is
            // only whitespace selects the ExcludeMe filter, which is a comma-separated SQL list,
            // instead of one account.
            if (AccountId != "")
            {
                try
                {
                    // Sums the cheque values of MoneyIn vouchers on lines with a negative amount,
                    // grouped by voucher currency and converted to the account's default currency,
                    // where 0 counts as currency 1. With currency 1 the raw values are added. With
                    // a matching voucher currency each value is divided by the voucher's CurrVal.
                    // Otherwise the result is also divided by the account currency's CurrVal. For
                    // example, 100 at CurrVal 4 into a currency at CurrVal 2 gives 12.5. The outer
                    // query adds up the groups.
                    Database.MySQLClass.cmd1.CommandText = " SELECT IFNULL(SUM(mpos),0) FROM ( SELECT  " + Environment.NewLine +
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
                    Reader = Database.MySQLClass.cmd1.ExecuteReader();
                    if (Reader.Read()) returnstr = Reader.GetValue<string>(0);
                }
                catch (Exception) { } finally { Reader?.Close(); }
            }
            // Flag appends "|" and then the matching CheckIds, comma-separated, with the last
            // comma trimmed. For example "350|12,15", or "350|" when no cheque matches.
            if (Flag)
            {
                try
                {
                    Database.MySQLClass.cmd1.CommandText = " SELECT Checkid " + Environment.NewLine +
                                                               " FROM money AS m JOIN moneydet AS d ON d.MoneyId = m.MoneyId " + Environment.NewLine +
                                                               " JOIN accounts AS acc ON acc.AccountId = d.theaccountid " + Environment.NewLine +
                                                               " JOIN currency AS curr ON curr.CurrId = IF(acc.DefCurr =0,1,acc.DefCurr) " + Environment.NewLine +
                                                               " JOIN checksdet AS chk ON d.checks = chk.moneyid " + Environment.NewLine +
                                                               " WHERE " + (string.IsNullOrWhiteSpace(AccountId) ? (string.IsNullOrWhiteSpace(ExcludeMe) ? " " : " d.theAccountId NOT IN (" + ExcludeMe + ") AND ") : " d.theAccountId = '" + AccountId + "' AND ") + " d.checks != 0 AND d.moneyneg !=0 " + Environment.NewLine +
                                                               " AND m.MoneyType = '" + Global.Enums.MoneyType.MoneyIn.ToString() + "' AND DATE(chk.CheckDate) > " + DfromSTR + "  " + Environment.NewLine +
 " ;" + Environment.NewLine; 
                    Reader = Database.MySQLClass.cmd1.ExecuteReader();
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
        //---------
        public static Check GetOutCheckByRefId(long refId) {
            Check chk = new Check();
            // Finds a later row of the cheque whose root is refId, leaving out the root row
            // itself.
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM checksdet WHERE RefId = " + refId.ToString() + " And checkid != RefId ;";
            MySql.Data.MySqlClient.MySqlDataReader Reader = Database.MySQLClass.cmd1.ExecuteReader();
            try { chk = GetCheckDataFromReader(Reader); }
            catch (Exception) { }
            finally { Reader.Close(); }
            return chk;
        }
        //----------
        public static DataTable getAccountsMoneyWithoutChecks(string accountsStr, string date1, string date2)
        {
            // Covers every account whose id starts with accountsStr but is not accountsStr itself,
            // which are the children of that account in the id tree. For each it gives the net
            // moneypos minus moneyneg over vouchers dated from date1 to date2. Cheque lines count
            // only when their cheques are open rows whose RefId points to a closed cheque.
            // Accounts with a net of zero are left out.
            Database.MySQLClass.cmd1.CommandText = "SELECT accountid,accountstring,mdacc.total FROM (SELECT theaccountid,SUM(moneypos) - SUM(moneyneg) AS total FROM moneydet  " +
            " WHERE theaccountid LIKE '" + accountsStr + "%' AND theaccountid != '" + accountsStr + "' AND ( moneydettype NOT LIKE 'Checks%' OR checks  IN (SELECT moneyid FROM checksdet WHERE refid IN (SELECT checkid FROM checksdet WHERE STATUS LIKE'%Closed') AND STATUS NOT LIKE'%Closed') ) " +
            " AND moneyid IN(SELECT moneyid FROM money WHERE DATE(moneydate) between  DATE('" + date1 + "') and DATE('" + date2 + "') ) "+
            "  GROUP BY theaccountid) AS mdacc LEFT JOIN accounts AS acc ON acc.accountid = mdacc.theaccountid " +
            " WHERE total !=0 ";

            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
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
            // Lists incoming cheques on lines with moneypos 0 and outgoing cheques on lines with
            // moneyneg 0, for vouchers that touch an account in accountsStr, which is an SQL list.
            // Cheques whose RefId is a cheque closed in the date range are left out. Incoming
            // dates are moved forward: DAYOFWEEK 7 (Saturday) by 5 days, 1 (Sunday) by 4, and
            // other days by 6. Rows are filtered and sorted by the moved date, and the fifth
            // column keeps the date on the cheque.
            Database.MySQLClass.cmd1.CommandText = " SELECT tt.STATUS,acc.accountstring,tt.checkvalue,DATE(tt.checkdate),DATE(tt.d2) FROM (" +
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

            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);
            DataSet dts = null;
            try
            {
                dts = new DataSet();
                mySqlDataAdapter.Fill(dts);
            } catch (Exception) { } finally { mySqlDataAdapter.Dispose(); }
            return dts.Tables[0];
        }
        //---------
        private static Check GetCheckDataFromReader(MySql.Data.MySqlClient.MySqlDataReader Reader) {
            Check chck = new Check();
            // Reads only the first row, by column position. With no row, the blank Check it
            // returns has CheckId 0, which is what callers test for.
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
                // A log table has one extra column after CheckId. It is skipped here, and the
                // columns that may move are read by name.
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

        //---------------
        public static List<Check> GetChecksByMoneyID(long moneyID, MySql.Data.MySqlClient.MySqlCommand cmd1 , string table = "checksdet",long logid = 0) {
            List<Check> list = new List<Check>();
            // Matches on MoneyId truncated by ten, so voucher 153 finds rows 1530 to 1539. The
            // table and logid values let the same reader load rows from a log table. A logid above
            // 0 also switches the reader to the log layout.
            cmd1.CommandText = "SELECT * FROM " + table + " WHERE TRUNCATE(MoneyId/10,0) = " + moneyID.ToString() + " " + (logid != 0 ? " AND logid = '" + logid.ToString() + "' " : "") + ";";
            MySql.Data.MySqlClient.MySqlDataReader Reader = cmd1.ExecuteReader();
            try { GetCheckDataFromReader(list, Reader, logid > 0); }
            catch (Exception) { } finally { Reader.Close(); }
            return list;
        }
        //--------
        public static string SumMyReturnChecks(string AccId)
        {
            string str = "";
            MySql.Data.MySqlClient.MySqlDataReader Reader = null;
            try
            {
                // Adds up the "In" cheques on lines with a positive amount that are marked
                // returned, either by the marker text or by '0'. It counts only cheques whose
                // RefId also appears on a Checks line with a negative amount, in a MoneyIn voucher
                // for AccId.
                Database.MySQLClass.cmd1.CommandText = "SELECT IFNULL(SUM(checkvalue),0) AS 'القيمة' FROM checksdet AS c JOIN moneydet AS mdet " +
                    " ON c.moneyid = mdet.checks WHERE c.status = 'In' AND (c.Returned = 'راجع' OR c.Returned = '0') AND mdet.moneypos != 0 " +
                    " AND c.refid IN (SELECT c.refid FROM checksdet AS c JOIN moneydet AS mdet ON c.moneyid = mdet.checks " +
                    " JOIN money AS m ON m.moneyid = mdet.moneyid  AND m.moneytype = 'MoneyIn' " +
                    " WHERE  mdet.theaccountid = '" + AccId + "' AND mdet.moneydettype = 'Checks' AND mdet.moneyneg != 0 ); ";
                Reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    // Formatted with two decimals, for example 1250.5 becomes "1250.50". The
                    // method returns "" when the query fails.
                    str = Reader.GetDouble(0).ToString("0.00");
                }
            }
            catch { } finally { Reader?.Close(); }
            return str;
        }

    }
}
