/*
 * Records user actions in a MySQL log database and reads them back as a report table. A caller
 * fills an instance with the user, time, action and type, then calls Insert. Insert opens a
 * transaction on the shared MySQLClass.CmdLog command, writes one Userslog row and reads its
 * generated id into Id. It then has InsertDetails copy the referenced invoice, order, note or
 * money rows into the matching log tables, adds monitor rows through InsertMonitorDetails, and
 * commits. Every step reuses that one shared command and overwrites its CommandText, so the steps
 * must run in this order. The static GetAllLog builds a filtered union query over the log tables
 * and returns the rows as a DataTable.
 */
using GARDETIA.Classes.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARDETIA.Global;
using GARDETIA.Classes;

namespace GARDETIA.Classes
{
    class UserLog
    {
        /// <summary>
        /// Set by Insert from LAST_INSERT_ID(); InsertDetails and InsertMonitorDetails both embed
        /// this value as the log id, so it must be assigned before either runs.
        /// </summary>
        public long Id { get; set; }
        public int UserId { get; set; }
        public DateTime TDate { get; set; }
        public String Action { get; set; }
        public String OPName { get; set; }
        public String Title { get; set; }
        public String LType { get; set; }
        public String LNote { get; set; }
        /// <summary>
        /// User ids that each get a logmonitor row pointing at this entry; null or an empty list
        /// means no monitor rows are written.
        /// </summary>
        public List<int> UserMonitor { get; set; }
        /// <summary>
        /// Taken from Vars.MacAddress when the instance is created and sent as the Mac column.
        /// </summary>
        public String Mac = Vars.MacAddress;
        /// <summary>
        /// The order here must match the order of the VALUES placeholders in Insert, because the
        /// insert pairs columns and values by position.
        /// </summary>
        string ColsName = "`userid`,Mac,`tdate`,`action`,`OPName`,`ltype`,`lnote`";
        /// <summary>
        /// Appended directly to every log table name in InsertDetails, so with Suffix "X" the
        /// invoice snapshot goes to invoiceslogX; the empty default uses the plain names.
        /// </summary>
        string Suffix = "";
        /// <summary>
        /// Defaults to user 1 and the current local time, with empty strings for the text fields;
        /// OPName and UserMonitor stay null until a caller sets them.
        /// </summary>
        public UserLog(string Suffix = "")
        {
            this.Suffix = Suffix;
            this.UserId = 1;
            this.TDate = DateTime.Now;
            this.Action = "";
            this.Title = "";
            this.LType = "";
            this.LNote = "";
        }
        /// <summary>
        /// Returns false without touching the database when TransactionID is 0 or no log command
        /// exists; otherwise returns true only after the commit runs.
        /// </summary>
        public bool Insert(long TransactionID)
        {
            if (TransactionID == 0 || MySQLClass.CmdLog == null)
            {
                return false;
            }

            // The transaction start, the insert and SELECT LAST_INSERT_ID() go to the server as
            // one batch. The final SELECT produces the only result set, so ExecuteScalar returns
            // the new row id.
            MySQLClass.CmdLog.CommandText = "START TRANSACTION ;";
            MySQLClass.CmdLog.CommandText += "INSERT INTO Userslog ("
                                            + ColsName + ")  VALUES (@LogUserId,@LogMac,@LogTDate,@LogAction,@LogOPName,@LogLType,@LogLNote);";
            MySQLClass.CmdLog.CommandText += "SELECT LAST_INSERT_ID();";
            // The command is shared and GetAllLog leaves its own filter parameters on it, so the
            // old ones are cleared before this insert's parameters are bound.
            MySQLClass.CmdLog.Parameters.Clear();
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogUserId", UserId.ToString());
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogMac", Mac ?? "");
            // The time is sent as text formatted with HelperVars.DateTimeFormat rather than as a
            // DateTime value.
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogTDate", TDate.ToString(HelperVars.DateTimeFormat));
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogAction", Action ?? "");
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogOPName", OPName ?? "");
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogLType", LType ?? "");
            MySQLClass.CmdLog.Parameters.AddWithValue("@LogLNote", LNote ?? "");
            try
            {
                // Id has to be read here, before the detail and monitor inserts, because both
                // build their SQL from it.
                Id = Convert.ToInt64(MySQLClass.CmdLog.ExecuteScalar());
                // InsertDetails catches its own exceptions, so a failed snapshot does not stop the
                // monitor rows or the commit below.
                InsertDetails(TransactionID);
                InsertMonitorDetails();
                // Reached only when the id read and the monitor inserts did not throw; the same
                // command is reused, so this text replaces the monitor batch.
                MySQLClass.CmdLog.CommandText = "COMMIT;";
                MySQLClass.CmdLog.ExecuteNonQuery();
                return true;
            }
            catch (Exception setIDerr)
            {
                // On any failure the log database tables go through Users.RepairTables, the
                // message is printed, and the caller gets false.
                Users.RepairTables(GlobalVars.TheLogDbName, MySQLClass.CmdLog);
                Console.WriteLine(setIDerr.Message);

                return false;
            }

        }
        /// <summary>
        /// Chooses the snapshot by LType. Each case builds INSERT ... SELECT statements that copy
        /// the current rows for TransactionID from theDBName into the log tables of TheLogDbName,
        /// putting Id into the select list as the log id. Any other LType writes nothing.
        /// </summary>
        void InsertDetails(long TransactionID)
        {
            try
            {
                string note;
                double currVal;
                switch (LType)
                {
                    // An invoice snapshot copies five things in one batch: the header, its detail
                    // lines, its cost lines, one linked money header and every money detail line
                    // that references the invoice.
                    case "Invoice":
                        MySQLClass.CmdLog.CommandText = "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".invoiceslog" + Suffix
                                                       + "  (Select invoiceid," + Id + ",theaccountid,invoicenote,invoicedate,getdate,invoicetype,manualid,maintenanceid,resourceid,totvalue,taxid,discountid,discountvalue,theprojectid,imagescount FROM " + GlobalVars.theDBName
                                                       + ".invoices  where invoiceid = '" + TransactionID.ToString() + "' );"
                                                       + Environment.NewLine;
                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".invoicesdetlog" + Suffix
                                                       + "  (Select theinvoiceid,detid," + Id + ",quantity,status,col1,col2,col3,col4,col5,col6,spcol7,spcol8,spcol9,size,color,tsize,tqnts,UnitId,Note1,Note2,invcost,price,storeid,theitemid,used   FROM " + GlobalVars.theDBName
                                                       + ".invoicesdet  where theinvoiceid = '" + TransactionID.ToString() + "' );"
                                                       + Environment.NewLine;
                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".costsdetlog" + Suffix
                                                       + "  (Select theinvoiceid," + Id + ",detid,quantity,cost,price,theitemid,relatedinvoiceid,relateddetid   FROM " + GlobalVars.theDBName
                                                       + ".costsdet  where theinvoiceid = '" + TransactionID.ToString() + "' );"
                                                       + Environment.NewLine;
                        // The money header is found through the first moneydet row whose
                        // theinvoiceid matches (Limit 1), so at most one money row is copied even
                        // when several detail rows point at the invoice.
                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".moneylog" + Suffix
                                                       + "  (Select moneyid," + Id + ",moneytype,moneystring,moneydate,moneyinsertdate,currid,currval,moneyuserid,typecntr,moneynotes1,moneynotes2,monayhand,moneyprjid,fileid,isactive   FROM " + GlobalVars.theDBName
                                                       + ".money  where moneyid = (select moneyid from " + GlobalVars.theDBName +
                                                       ".moneydet where theinvoiceid = '" + TransactionID.ToString() + " ' Limit 1 ) );"
                                                       + Environment.NewLine;
                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".moneydetlog" + Suffix
                                                       + "  (Select moneyid," + Id + ",detid,theaccountid,moneydetstring,moneydettype,moneypos,moneyneg,checks,theinvoiceid  FROM " + GlobalVars.theDBName
                                                       + ".moneydet  where theinvoiceid = '" + TransactionID.ToString() + "' );"
                                                       + Environment.NewLine;
                        MySQLClass.CmdLog.ExecuteNonQuery();
                        break;
                    // An order snapshot copies the order header and all of its detail lines in a
                    // single batch.
                    case "Order":
                        MySQLClass.CmdLog.CommandText = "Insert Into "
                                                        + GlobalVars.TheLogDbName + ".orderslog" + Suffix
                                                        + "  (Select orderid," + Id + ",theaccountid,ordernote,orderdate,getdate,CurrId,CurrVal,ordertype,manualid,theuserid,OrderStatus,outdateId,NoteInVis,imagescount FROM " + GlobalVars.theDBName
                                                        + ".orders  where orderid = '" + TransactionID.ToString() + "' );"
                                                        + Environment.NewLine;

                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                        + GlobalVars.TheLogDbName + ".ordersdetlog" + Suffix
                                                        + "  (Select theorderid,detid," + Id + ",quantity,status,col1,col2,col3,col4,col5,col6,spcol7,spcol8,spcol9,size,color,tsize,tqnts,UnitId,Note1,Note2,invcost,cost,price,storeid,refid,theuserid,theitemid  FROM " + GlobalVars.theDBName
                                                        + ".ordersdet  where theorderid = '" + TransactionID.ToString() + "' );"
                                                        + Environment.NewLine;
                        MySQLClass.CmdLog.ExecuteNonQuery();
                        break;
                    case "Note":

                        // Kept in a variable only to shorten the statement; Id sits second in the
                        // list, matching the noteslog column order.
                        note = " NoteId," + Id + ",NoteType, NoteManualId, NoteCategory, NoteTitle, NoteUsers, NoteAccountId, NoteRoomId, NoteF, NoteDate1, NoteDate2, NoteDate3, NoteF1, NoteF2, NoteF3, NoteF4, NoteF5, NoteF6, NoteF7, NoteF8, NoteF9,NoteF10, NoteF11, NoteF12, NoteF13, NoteBody, NotePriority, NoteChecked, NoteRepetition,NoteFileExt, NoteRefId ";
                        MySQLClass.CmdLog.CommandText = "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".noteslog" + Suffix
                                                       + "  (Select " + note + " FROM " + GlobalVars.theDBName
                                                       + ".notes  where noteid = '" + TransactionID.ToString() + "' );"
                                                       + Environment.NewLine;
                        MySQLClass.CmdLog.ExecuteNonQuery();
                        break;
                    // A money snapshot copies the money header, its detail lines and related check
                    // rows, all keyed by TransactionID as moneyid.
                    case "Money":
                        currVal = 0;
                        Double.TryParse(Functions.GetVal2("currval", "money", "moneyid = '" + TransactionID.ToString() + "' ", null), out currVal);
                        if (currVal == 0)
                            currVal = 1;
                        MySQLClass.CmdLog.CommandText = "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".moneylog" + Suffix
                                                       + "  (Select moneyid," + Id + ",moneytype,moneystring,moneydate,moneyinsertdate,currid,currval,moneyuserid,typecntr,moneynotes1,moneynotes2,monayhand,moneyprjid,fileid,isactive   FROM " + GlobalVars.theDBName
                                                       + ".money  where moneyid = '" + TransactionID.ToString() + "' );";
                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".moneydetlog" + Suffix
                                                       + "  (Select moneyid," + Id + ",detid,theaccountid,moneydetstring,moneydettype,moneypos,moneyneg,checks,theinvoiceid  FROM " + GlobalVars.theDBName
                                                       + ".moneydet  where moneyid = '" + TransactionID.ToString() + "' );";
                        // Selects check rows whose MoneyId divided by 10 and floored equals
                        // TransactionID; for example, moneyid 1234 and 1239 both match transaction
                        // 123. The inner query pairs each check whose refid equals its own checkid
                        // with the currval of money row FLOOR(moneyid/10). The join on
                        // cdet.checkid = cd.refid then gives each copied check the currval of the
                        // check its RefId points to, or NULL when there is none.
                        MySQLClass.CmdLog.CommandText += "Insert Into "
                                                       + GlobalVars.TheLogDbName + ".ChecksDetlog" + Suffix
                                                       + "   (SELECT cd.CheckId,'" + Id + "',MoneyId,`STATUS`,CheckDate,CheckValue,ChId,BankId,CheckString,CheckNote,CheckBack,   BranchBank,Returned,AccountOwnerNo, cdet.currVal ,RefId  FROM " +
                                                       GlobalVars.theDBName + ".checksdet AS cd " +
                                                       " LEFT JOIN(SELECT cd.checkid, m.currval " +
                                                       " FROM " + GlobalVars.theDBName + ".checksdet AS cd " +
                                                       "LEFT JOIN " + GlobalVars.theDBName + ".money AS m ON m.moneyid = FLOOR(cd.moneyid / 10) " +
                                                       " WHERE refid = checkid) AS cdet ON cdet.checkid = cd.refid " +
                                                       " WHERE FLOOR(cd.moneyid/10) = '" + TransactionID.ToString() + "' )";
                        MySQLClass.CmdLog.ExecuteNonQuery();
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                Users.RepairTables(GlobalVars.TheLogDbName, MySQLClass.CmdLog);
            }


        }
        /// <summary>
        /// Writes one logmonitor row of (Id, user id) per list entry, all in a single batch, so Id
        /// must already hold the new log id. Duplicate user ids produce duplicate rows. An empty
        /// list returns before CommandText is touched.
        /// </summary>
        public void InsertMonitorDetails()
        {
            if (UserMonitor == null || UserMonitor.Count == 0)
            {
                return;
            }
            MySQLClass.CmdLog.CommandText = "";
            foreach (int us in UserMonitor)
            {
                MySQLClass.CmdLog.CommandText += " Insert Into logmonitor Values ('" + Id.ToString() + "','" + us.ToString() + "'); ";
            }
            if (!string.IsNullOrWhiteSpace(MySQLClass.CmdLog.CommandText))
            {
                MySQLClass.CmdLog.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns one row per log entry with eight columns: id, user, date, time, action label,
        /// description, value and type. The value is the sum of moneypos for money, totvalue for
        /// invoices, notef4 for notes and the sum of abs(quantity) times price for orders. It
        /// returns null when the query fails.
        /// </summary>
        public static DataTable GetAllLog(string date1, string date2, string userid = "", string action = "", string type = "", string transactionid = "", MySql.Data.MySqlClient.MySqlCommand cmdlog = null)
        {
            // With no command supplied, the shared MySQLClass.CmdLog is used, so its CommandText
            // and parameters are overwritten.
            if (cmdlog == null)
            {
                cmdlog = MySQLClass.CmdLog;
            }
            // A transactionid of "M" switches to monitor mode: the id filter is cleared, the date
            // range is dropped from every branch, and the results are joined to the logmonitor
            // rows of UserParameter.CurrentUser, so only entries assigned to that user come back.
            bool isAuth = transactionid.Equals("M");
            if (isAuth)
            {
                transactionid = "";
            }
            // The user and action conditions are added only for non-blank values; the matching
            // parameters are bound either way, and an unused parameter has no effect.
            string filter_user = "", filter_action = "";
            if (!string.IsNullOrWhiteSpace(userid))
            {
                filter_user = " AND ul.userid = @FilterUserId ";
            }
            if (!string.IsNullOrWhiteSpace(action))
            {
                filter_action = " AND ul.action = @FilterAction ";
            }
            // Clearing first removes any parameters left on the shared command by Insert or an
            // earlier report call.
            cmdlog.Parameters.Clear();
            cmdlog.Parameters.AddWithValue("@FilterDate1", date1 ?? "");
            cmdlog.Parameters.AddWithValue("@FilterDate2", date2 ?? "");
            cmdlog.Parameters.AddWithValue("@FilterUserId", userid ?? "");
            cmdlog.Parameters.AddWithValue("@FilterAction", action ?? "");
            cmdlog.Parameters.AddWithValue("@FilterTransactionId", transactionid ?? "");
            // Each branch is included when type is blank or matches it. With a blank type all five
            // branches appear, and every one after the first is prefixed with Union All. A
            // specific type includes one branch and no prefix. "AccountMoney" and "FilesTree"
            // select entries by opname and ignore the transaction id. The order branch tests
            // StartsWith("Order"), so "OrderSell" also selects it. In every branch the action
            // label maps Add, Print and any other value to three fixed texts, and rows are sorted
            // by log id, highest first.
            cmdlog.CommandText = "select x.* from ("
            + ((string.IsNullOrWhiteSpace(type) || type.Equals("AccountMoney") || type.Equals("FilesTree")) ? " SELECT ul.id AS '#',u.userstring AS 'المستخدم' ,DATE_FORMAT(DATE(ul.tdate), '%Y-%m-%d') AS 'التاريخ',TIME(ul.tdate) AS 'الوقت' ,  IF(ul.action = 'Add', 'اضافة', IF(ul.action = 'Print','طباعة','تعديل')) AS `الاجراء` ,  title AS 'الوصف','-' AS 'القيمة' ,ltype  FROM userslog AS ul  LEFT JOIN GARDETIA.users AS u ON u.userid = ul.userid  WHERE (opname = 'FilesTree' OR opname = 'AccountMoney') "
            + (isAuth ? "" : " AND (ul.tdate)  >= (@FilterDate1) AND (ul.tdate) <= (@FilterDate2)  ")
            + filter_user + filter_action : "")

            + ((string.IsNullOrWhiteSpace(type) || type.Equals("Money")) ?
            ((string.IsNullOrWhiteSpace(type)) ? " Union All " + Environment.NewLine : "")
            + " select ul.id as '#',u.userstring as 'المستخدم' ,DATE_FORMAT(date(ul.tdate),'%Y-%m-%d') as 'التاريخ',time(ul.tdate) as 'الوقت' , " + Environment.NewLine
            + "IF(ul.action = 'Add', 'اضافة', IF(ul.action = 'Print','طباعة','تعديل')) as `الاجراء` , " + Environment.NewLine
            + "concat(ml.moneystring,' #',ml.typecntr) as 'الوصف',Round(mdl.totsum, 2) as 'القيمة' ,ml.moneytype " + Environment.NewLine
            + "from userslog as ul " + Environment.NewLine
            + "join moneylog as ml " + Environment.NewLine
            + "on ml.logid = ul.id " + Environment.NewLine
            + "left join (select logid, sum(moneypos) as totsum " + Environment.NewLine
            + "from moneydetlog  group by logid) as mdl " + Environment.NewLine
            + "on mdl.logid = ul.id " + Environment.NewLine
            + "left join GARDETIA.users as u on u.userid = ul.userid " + Environment.NewLine
            + "where " + (isAuth ? "" : " (ul.tdate)  >= (@FilterDate1) AND (ul.tdate) <= (@FilterDate2) AND ")  + " ml.moneytype like 'Money%' " + Environment.NewLine
            + filter_user + filter_action + ((string.IsNullOrWhiteSpace(transactionid)) ? "" : " AND ml.moneyid = @FilterTransactionId ") : "")
          + ((string.IsNullOrWhiteSpace(type) || type.Equals("Invoice")) ?
            ((string.IsNullOrWhiteSpace(type)) ? " Union All " + Environment.NewLine : "")
            + " select ul.id as '#',u.userstring as 'المستخدم' ,DATE_FORMAT(date(ul.tdate),'%Y-%m-%d') as 'التاريخ',time(ul.tdate) as 'الوقت' , " + Environment.NewLine
            + "IF(ul.action = 'Add', 'اضافة', IF(ul.action = 'Print','طباعة','تعديل')) as `الاجراء` , " + Environment.NewLine
            + "ml.moneystring as 'الوصف',Round(il.totvalue, 2) as 'القيمة' ,ml.moneytype " + Environment.NewLine
            + "from userslog as ul " + Environment.NewLine
            + "join moneylog as ml " + Environment.NewLine
            + "on ml.logid = ul.id " + Environment.NewLine
            + "join (select logid,invoiceid, totvalue " + Environment.NewLine
            + "from invoiceslog ) as il " + Environment.NewLine
            + "on il.logid = ul.id " + Environment.NewLine
            + "left join GARDETIA.users as u on u.userid = ul.userid " + Environment.NewLine
            + "where " + (isAuth ? "" : " (ul.tdate)  >= (@FilterDate1) AND (ul.tdate) <= (@FilterDate2) AND ") + " ml.moneytype like 'Invoice%' " + Environment.NewLine
            + filter_user + filter_action + ((string.IsNullOrWhiteSpace(transactionid)) ? "" : " AND il.invoiceid = @FilterTransactionId ") : "")

            + ((string.IsNullOrWhiteSpace(type) || type.Equals("Note")) ?
            ((string.IsNullOrWhiteSpace(type)) ? " Union All " + Environment.NewLine : "")
            + " select ul.id as '#',u.userstring as 'المستخدم' ,DATE_FORMAT(date(ul.tdate),'%Y-%m-%d') as 'التاريخ',time(ul.tdate) as 'الوقت' , " + Environment.NewLine
            + "IF(ul.action = 'Add', 'اضافة', IF(ul.action = 'Print','طباعة','تعديل')) as `الاجراء` , " + Environment.NewLine
            + "CONCAT('سجل تأجير',' رقم ',nl.noteid) AS 'الوصف',ROUND(nl.notef4, 2) AS 'القيمة' ,ltype " + Environment.NewLine
            + "from userslog as ul " + Environment.NewLine
            + "JOIN noteslog AS nl ON nl.logid = ul.id " + Environment.NewLine
            + "left join GARDETIA.users as u on u.userid = ul.userid " + Environment.NewLine
            + "where 1 = 1  " + (isAuth ? "" : " AND (ul.tdate)  >= (@FilterDate1) AND (ul.tdate) <= (@FilterDate2) ") + Environment.NewLine
            + filter_user + filter_action + ((string.IsNullOrWhiteSpace(transactionid)) ? "" : " AND nl.noteid = @FilterTransactionId ") : "")

            + ((string.IsNullOrWhiteSpace(type) || type.StartsWith("Order")) ?
            ((string.IsNullOrWhiteSpace(type)) ? " Union All " + Environment.NewLine : "")
            + "SELECT ul.id AS '#',u.userstring AS 'المستخدم' ,DATE_FORMAT(DATE(ul.tdate),'%Y-%m-%d') AS 'التاريخ',TIME(ul.tdate) AS 'الوقت' , " + Environment.NewLine
            + "IF(ul.action = 'Add', 'اضافة', IF(ul.action = 'Print','طباعة','تعديل')) AS `الاجراء` , " + Environment.NewLine
            + "CONCAT('طلبية ',IF (ol.ordertype = 'Sell','بيع','شراء'), ' رقم ',ol.orderid) as 'الوصف',ROUND(od.totsum, 2) AS 'القيمة'" + Environment.NewLine
            + ",concat('Order', ol.ordertype) " + Environment.NewLine
            + "FROM userslog AS ul " + Environment.NewLine
            + "JOIN orderslog AS ol " + Environment.NewLine
            + "ON ol.logid = ul.id " + Environment.NewLine
            + "left join GARDETIA.accounts as ac on ac.accountid = ol.theaccountid " + Environment.NewLine
            + "LEFT JOIN GARDETIA.users AS u ON u.userid = ul.userid " + Environment.NewLine
            + "left join (select logid, sum(abs(quantity) * price) as totsum from ordersdetlog group by logid) as od on od.logid = ul.id " + Environment.NewLine
            + "where " + (isAuth ? "" : " (ul.tdate)  >= (@FilterDate1) AND (ul.tdate) <= (@FilterDate2) AND ")  +  " 1 = 1 " + Environment.NewLine
            + filter_user + filter_action + ((string.IsNullOrWhiteSpace(transactionid)) ? "" : " AND ol.orderid = @FilterTransactionId ") : "")

            + ") as x " + (isAuth ? " join (select logid from logmonitor where userid = '" + UserParameter.CurrentUser.UserId.ToString() + "') as lm on lm.logid = x.`#` " : "")
            + " ORDER BY `#` DESC;";
            try
            {
                // The adapter runs cmdlog as it stands, so the CommandText and parameters built
                // above are what it executes.
                MySql.Data.MySqlClient.MySqlDataAdapter ddr = new MySql.Data.MySqlClient.MySqlDataAdapter(cmdlog);
                DataSet ds = new DataSet();
                ddr.Fill(ds);
                // The query yields a single result set, so the first table holds every row.
                return ds.Tables[0];
            }
            catch
            {
                // Any failure, such as a bad date string or a missing log table, returns null
                // rather than an empty table, so callers must check for null.
                return null;
            }
        }
    }
}
