/*
 * Stores report results in accountsreports as one row per component value, where rows sharing a
 * GID belong to the same report instance for an account and ReportId points at a treports entry.
 * insert, update, delete and PermenantDelete write single rows through the shared MySQLClass.cmd1
 * command, with delete only flipping isActive to N. The readers load one row by id, every active
 * row of a GID with its report description and TComponents record, or a per-GID summary table for
 * a date range. StrQuery holds the table definition whose column order the positional readers
 * depend on.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class AccountsReports
    {
        // Attributes
        public Int64 Id { get; set; }
        public Int64 GID { get; set; }
        public string AccId { get; set; }
        public int AgeatthisPoint { get; set; }
        public int ReportId { get; set; }
        public DateTime DateOfReport { get; set; }
        public string DoctorStr { get; set; }
        public int ComponentID { get; set; }
        public string ComponentValue { get; set; }
        public int NormalValue { get; set; }
        public char isActive { get; set; }
        public String dumptreportdesc { get; set; }
        public TComponents dumpcomponent { get; set; }

        // Constructor
        public AccountsReports(TComponents dumpcomponent = null)
        {
            AccId = "";
            DoctorStr = "";
            AgeatthisPoint = 0;
            DateOfReport = DateTime.Now;
            ReportId = 0;
            ComponentID = 0;
            ComponentValue = "";
            NormalValue = 0;
            isActive = 'Y';
            this.dumpcomponent = dumpcomponent;
        }

        // create a methode to hundle insert for AccountsReports in database queries 
        public bool insert()
        {
            try
            {
                // Columns are named, so their order here need not match the table;
                // LAST_INSERT_ID() in the same batch returns the new auto-increment Id, which is
                // stored in Id.
                MySQLClass.cmd1.CommandText = " INSERT INTO accountsreports (AccId,gid,AgeatthisPoint,ReportId"
                + ",DateOfReport,DoctorStr,ComponentID,ComponentValue,NormalValue,isActive) VALUES ("
                + "?AccId, ?GID, ?AgeatthisPoint, ?ReportId, ?DateOfReport, ?DoctorStr, ?ComponentID, ?ComponentValue, ?NormalValue, ?isActive"
                          + ");";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccId", AccId);
                MySQLClass.cmd1.Parameters.AddWithValue("?GID", GID.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?AgeatthisPoint", AgeatthisPoint.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?ReportId", ReportId.ToString());
                // Dates are sent as text in HelperVars.DateTimeFormat rather than as a DateTime
                // parameter, so that format has to be one MySQL reads as a DATETIME.
                MySQLClass.cmd1.Parameters.AddWithValue("?DateOfReport", DateOfReport.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("?DoctorStr", DoctorStr);
                MySQLClass.cmd1.Parameters.AddWithValue("?ComponentID", ComponentID.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?ComponentValue", ComponentValue);
                MySQLClass.cmd1.Parameters.AddWithValue("?NormalValue", NormalValue.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?isActive", isActive.ToString());
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        public bool update()
        {
            try
            {
                // Rewrites every column of the row whose Id matches, so all fields must be loaded
                // first or their defaults replace the stored values; true is returned even if no
                // row matched.
                MySQLClass.cmd1.CommandText = " UPDATE accountsreports SET " 
                + " AccId = ?AccId" 
                + ", GID = ?GID" 
                + ", AgeatthisPoint = ?AgeatthisPoint"
                + ", ReportId = ?ReportId"
                + ", DateOfReport = ?DateOfReport"
                + ", DoctorStr = ?DoctorStr"
                + ", ComponentID = ?ComponentID"
                + ", ComponentValue = ?ComponentValue"
                + ", NormalValue = ?NormalValue"
                   + ", isActive = ?isActive" 
                + " WHERE Id = ?Id ;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccId", AccId);
                MySQLClass.cmd1.Parameters.AddWithValue("?GID", GID.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?AgeatthisPoint", AgeatthisPoint.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?ReportId", ReportId.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?DateOfReport", DateOfReport.ToString(HelperVars.DateTimeFormat));
                MySQLClass.cmd1.Parameters.AddWithValue("?DoctorStr", DoctorStr);
                MySQLClass.cmd1.Parameters.AddWithValue("?ComponentID", ComponentID.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?ComponentValue", ComponentValue);
                MySQLClass.cmd1.Parameters.AddWithValue("?NormalValue", NormalValue.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?isActive", isActive.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id.ToString());
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }

        public bool delete()
        {
            try
            {
                // Soft delete: the row stays but drops out of AllAccountsReports and
                // AccountsReportsData, which both require isActive = 'Y';
                // staticRetreiveAccountReport still finds it.
                MySQLClass.cmd1.CommandText = " UPDATE accountsreports SET "
                + " isActive = 'N'"
                + " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                isActive = 'N';
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }
        public static bool PermenantDelete(string Id)
        {
            try
            {
                // Removes the row outright, unlike delete; an unknown Id still returns true.
                MySQLClass.cmd1.CommandText = " Delete FROM accountsreports "
                + "  WHERE Id = ?Id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }


        // retrive using id
        public static AccountsReports staticRetreiveAccountReport(string ID)
        {
            // Returns null when no row has this id; inactive rows are returned too, since there is
            // no isActive filter.
            MySQLClass.cmd1.CommandText = "SELECT * FROM accountsreports WHERE id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?ID", ID);
            var reader = MySQLClass.cmd1.ExecuteReader();
            AccountsReports dump = null;
            if (reader.Read())
            {
                dump = new AccountsReports();
                // Ordinals 0 to 10 follow the column order in StrQuery (Id, GID, AccId,
                // AgeatthisPoint, DateOfReport, ReportId, DoctorStr, ComponentID, ComponentValue,
                // NormalValue, isActive), so adding or reordering table columns shifts every one
                // of these reads.
                dump.Id = reader.GetInt64(0);
                dump.GID = reader.GetInt64(1);
                dump.AccId = reader.GetValue<string>(2);
                dump.AgeatthisPoint = reader.GetInt32(3);
                dump.DateOfReport = reader.GetDateTime(4);
                dump.ReportId = reader.GetInt32(5);
                dump.DoctorStr = reader.GetValue<string>(6);
                dump.ComponentID = reader.GetInt32(7);
                dump.ComponentValue = reader.GetValue<string>(8);
                dump.NormalValue = reader.GetInt32(9);
                dump.isActive = reader.GetChar(10);

            }
            reader.Close();
            return dump;
        }

        // Get all AccountsReports
        public static DataTable AccountsReportsData(string date1, string date2, string AccId, string RId)
        {
            // Builds one summary row per GID: the inner joins drop rows whose account or report
            // type is missing, while the LEFT JOIN keeps rows without a matching doctor and leaves
            // that column null. The date comes out as year-month-day and the time as 12-hour with
            // AM/PM; BETWEEN includes both bounds.
            MySQLClass.cmd1.CommandText = " SELECT DISTINCT accr.gid AS 'الرقم',acc.`AccountString` AS 'اسم الحساب',d.DoctorString 'الدكتور',DATE_FORMAT(accr.`dateofreport`,'%Y-%m-%d') AS 'التاريخ',DATE_FORMAT(accr.`dateofreport`,'%h:%i %p') AS 'الوقت' "
                + " FROM accountsreports AS accr JOIN accounts AS acc ON accr.`accid` = acc.`AccountId` "
                + " JOIN treports AS rs ON rs.`id` = accr.reportid "
                + " LEFT JOIN doctors AS d ON d.`doctorid` = accr.DoctorStr "
                + " WHERE accr.`dateofreport` BETWEEN ?date1 AND ?date2 AND accr.isActive = 'Y' "
                + (string.IsNullOrWhiteSpace(AccId) ? " " : " AND accr.accid = ?AccId ")
                + (string.IsNullOrWhiteSpace(RId) ? " " : " AND accr.reportid = ?RId ")
                + "  GROUP BY accr.gid desc;  ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?date1", date1);
            MySQLClass.cmd1.Parameters.AddWithValue("?date2", date2);
            // Both optional parameters are added even when their condition was left out of the
            // text; a blank AccId or RId therefore just widens the result to every account or
            // report type in the date range.
            MySQLClass.cmd1.Parameters.AddWithValue("?AccId", AccId);
            MySQLClass.cmd1.Parameters.AddWithValue("?RId", RId);
            // Fill reads the whole result into dt and closes its reader, so the caller gets a
            // table detached from the command.
            DataTable dt = new DataTable();
            MySqlDataAdapter dataAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
            dataAdapter.Fill(dt);
            return dt;
        }
        public static List<AccountsReports> AllAccountsReports(string gid, bool DispAll = false)
        {
            List<AccountsReports> dump = new List<AccountsReports>();
            // accr.* yields the 11 table columns at ordinals 0 to 10, so the joined treportdesc
            // lands at ordinal 11; rows whose ReportId has no treports entry are dropped by the
            // inner join.
            MySQLClass.cmd1.CommandText = "SELECT accr.*,tr.`treportdesc` FROM accountsreports AS accr JOIN treports AS tr ON tr.`id` = accr.`reportid` " +
                " WHERE accr.gid = ?gid AND accr.isActive = 'Y'; ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("?gid", gid);
            var reader = MySQLClass.cmd1.ExecuteReader();
            //Add : Default filter in all components
            if (DispAll)
            {
                // When DispAll is set, the list starts with a placeholder whose ids are all 0,
                // ahead of the real rows.
                AccountsReports AD = new AccountsReports();
                AD.Id = 0;
                AD.GID = 0;
                AD.AccId = "";
                AD.AgeatthisPoint = 0;
                AD.ReportId = 0;
                AD.DateOfReport = DateTime.Now;
                AD.DoctorStr = "";
                AD.ComponentID = 0;
                AD.ComponentValue = "";
                AD.NormalValue = 0;
                AD.isActive = 'Y';
                dump.Add(AD);
            }
            while (reader.Read())
            {
                AccountsReports accrep = new AccountsReports();
                accrep.Id = reader.GetInt64(0);
                accrep.GID = reader.GetInt64(1);
                accrep.AccId = reader.GetValue<string>(2);
                accrep.AgeatthisPoint = reader.GetInt32(3);
                accrep.DateOfReport = reader.GetDateTime(4);
                accrep.ReportId = reader.GetInt32(5);
                accrep.DoctorStr = reader.GetValue<string>(6);
                accrep.ComponentID = reader.GetInt32(7);
                accrep.ComponentValue = reader.GetValue<string>(8);
                accrep.NormalValue = reader.GetInt32(9);
                // isActive is set to Y instead of read because the WHERE clause admits only active
                // rows.
                accrep.isActive = 'Y';
                accrep.dumptreportdesc = reader.GetValue<string>(11);
                dump.Add(accrep);
            }
            reader.Close();
            try
            {
                // Components are fetched only after reader.Close(), so each lookup runs without
                // this reader open; the placeholder, with ComponentID 0, is looked up too. If one
                // lookup throws, the loop stops and the later items keep dumpcomponent null.
                dump.ForEach(it =>
                {
                    it.dumpcomponent = TComponents.staticRetreiveComponents(it.ComponentID);
                });
            }
            catch
            {
            }
            return dump;
        }

        /// <summary>
        /// MyISAM and utf8 are fixed here; the Id auto-increment feeds LAST_INSERT_ID() in insert,
        /// and isActive holds the single char written as Y or N.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS AccountsReports (Id BIGINT AUTO_INCREMENT," +
           "GID BIGINT,AccId VARCHAR(30),AgeatthisPoint INT,DateOfReport DATETIME,ReportId INT,DoctorStr VARCHAR(300),ComponentID INT," +
           "ComponentValue VARCHAR(200),NormalValue INT,isActive VARCHAR(1),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}
