/*
 * Stores and reads doctor appointment rows in the drappointment table through the shared static
 * command MySQLClass.cmd1. Every method overwrites that command's CommandText and parameters
 * before running it. Instance methods insert, update and delete the row described by the object's
 * own fields. The static methods build DRAppointment objects or a display DataTable from query
 * results. Methods that open a reader close it before returning, so the next query on the same
 * command is not blocked by an open reader.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One appointment row; the property order matches the column ordinals 0 to 6 used by the read
    /// methods.
    /// </summary>
    public class DRAppointment
    {
        public long Id { get; set; }
        public string AccId { get; set; }
        public string DRUserId { get; set; }
        /// <summary>
        /// Stored as text. The constructor starts it at '0', and AllAppointment shows one label for
        /// '0' and the other label for any other value.
        /// </summary>
        public string ComeWithDate { get; set; }
        public bool CheckedOrNot { get; set; }
        public DateTime ADate { get; set; }
        public string info { get; set; }
        /// <summary>
        /// Gives all four string properties a non-null value and sets ADate to the current local
        /// time, so a fresh object can be inserted without setting anything.
        /// </summary>
        public DRAppointment()
        {
            AccId = "";
            DRUserId = "";
            ComeWithDate = "0";
            CheckedOrNot = false;
            ADate = DateTime.Now;
            info = "";
        }
        public bool insert()
        {
            try
            {
                // CheckedOrNot is concatenated as C# bool text, True or False, which MySQL reads
                // as its boolean keywords. ADate goes in as a quoted literal in
                // HelperVars.DateTimeFormat, and the text fields go through parameters.
                MySQLClass.cmd1.CommandText = " INSERT INTO drappointment (AccId,DRUserId,ComeWithDate,CheckedOrNot,ADate,info) VALUES (?AccId, ?DRUserId, ?ComeWithDate, " + CheckedOrNot + ", '" + ADate.ToString(HelperVars.DateTimeFormat) + "' , ?info );";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // Clearing is needed because cmd1 still holds the parameters of whatever query ran
                // before.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DRUserId", DRUserId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ComeWithDate", ComeWithDate ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?info", info ?? ""));
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }

            // Reached only after a MySqlException; other exception types propagate to the caller.
            return false;
        }
        public bool update()
        {
            try
            {
                // Rewrites every column of the row whose Id equals this object's Id. It returns
                // true even when no row matched, because the affected-row count is ignored.
                MySQLClass.cmd1.CommandText = " UPDATE drappointment SET "
                    + " AccId = ?AccId, "
                    + " DRUserId = ?DRUserId, "
                    + " ComeWithDate = ?ComeWithDate, "
                    + " CheckedOrNot = " + CheckedOrNot + ", "
                    + " ADate = '" + ADate.ToString(HelperVars.DateTimeFormat) + "', "
                    + " info = ?info " 
                    + " WHERE Id = '" + Id + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DRUserId", DRUserId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ComeWithDate", ComeWithDate ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?info", info ?? ""));
                 MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        public bool delete()
        {
            try
            {
                // Removes the single row keyed by Id; true means the statement ran, not that a row
                // existed.
                MySQLClass.cmd1.CommandText = " DELETE FROM drappointment "
                    + " WHERE Id = '" + Id + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }

            return false;
        }
        /// <summary>
        /// Loads the row into this instance by column ordinal, so the table's columns must stay in
        /// the order Id, AccId, DRUserId, ComeWithDate, CheckedOrNot, ADate, info. When no row
        /// matches, all fields keep their previous values.
        /// </summary>
        public void retreiveDrAppointment(Int64 ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT *"
                + " FROM drappointment"
                + " WHERE Id = ?ID"
                + " LIMIT 1;";

            MySQLClass.cmd1. Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();

            if (myReader.Read())
            {
                // Id comes from the argument rather than column 0; the WHERE clause makes the two
                // equal.
                Id = ID;
                AccId = myReader.GetValue<string>(1);
                DRUserId = myReader.GetValue<string>(2);
                ComeWithDate = myReader.GetValue<string>(3);
                CheckedOrNot = myReader.GetBoolean(4);
                ADate = myReader.GetDateTime(5);
                info = myReader.GetValue<string>(6);
            }
            myReader.Close();
        }
        /// <summary>
        /// Runs the same query as retreiveDrAppointment but builds a new object, returning null
        /// when no row has that Id.
        /// </summary>
        public static DRAppointment staticRetreiveDRAppointment(string ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT *"
                + " FROM drappointment"
                + " WHERE Id = ?ID"
                + " LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader myReader = MySQLClass.cmd1.ExecuteReader();
            DRAppointment DR = null;
            if (myReader.Read())
            {
                DR = new DRAppointment();
                DR.Id = myReader.GetInt64(0);
                DR.AccId = myReader.GetValue<string>(1);
                DR.DRUserId = myReader.GetValue<string>(2);
                DR.ComeWithDate = myReader.GetValue<string>(3);
                DR.CheckedOrNot = myReader.GetBoolean(4);
                DR.ADate = myReader.GetDateTime(5);
                DR.info = myReader.GetValue<string>(6);
            }
            myReader.Close();
            return DR;
        }
        /// <summary>
        /// Lists the appointments whose ADate falls on the given calendar day. DATE() on both sides
        /// drops the time of day, so an appointment at any hour of that day matches.
        /// </summary>
        public static List<DRAppointment> liDRAppointment(string date = "")
        {
            List<DRAppointment> li = new List<DRAppointment>();

            DRAppointment DR = null;
            MySqlDataReader myReader = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM drappointment WHERE DATE(ADate) = DATE(?date); ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?date", date ?? ""));
            // Any exception is swallowed here. A failure partway through reading returns the items
            // collected so far, and a failure before reading returns an empty list. The finally
            // block still closes the reader.
            try
            {
                myReader = MySQLClass.cmd1.ExecuteReader();
                while (myReader.Read())
                {
                    DR = new DRAppointment();
                    DR.Id = myReader.GetInt64(0);
                    DR.AccId = myReader.GetValue<string>(1);
                    DR.DRUserId = myReader.GetValue<string>(2);
                    DR.ComeWithDate = myReader.GetValue<string>(3);
                    DR.CheckedOrNot = myReader.GetBoolean(4);
                    DR.ADate = myReader.GetDateTime(5);
                    DR.info = myReader.GetValue<string>(6);
                    li.Add(DR);
                }
            }
            catch
            { }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
            }
            return li;
        }
        /// <summary>
        /// Builds grid data for appointments in an inclusive date range. The result is narrowed to
        /// one account or one doctor only when that argument is not blank.
        /// </summary>
        public static DataTable AllAppointment(string AccId, string UserId, string from, string to)
        {
            // The first three columns are the appointment id, the customer's latest moneyfile id
            // (-1 if none) and that file's type ('' if none); the remaining columns carry display
            // aliases. The inner subquery takes MAX(moneyfileid) per acc1 and joins back to fetch
            // that row. The cross-joined (SELECT @row := 0) resets the user variable, so the
            // row-number column counts from 1 on each call. Appointments with no matching user row
            // still appear, because users is LEFT-joined.
            MySQLClass.cmd1.CommandText = "SELECT id,IFNULL(mf.mfid,-1),ifNULL(mf.mfiletype,''),(@row:=@row+1) AS 'الرقم',ac.accountString AS 'الزبون',DATE_FORMAT(ADate,'%Y-%m-%d %h:%i') AS 'تاريخ الحضور',IF(ComeWithDate = '0','لا','نعم') AS 'حضر بموعد',u.userstring AS 'الدكتور',IF(checkedornot,'تم','لم يتم') AS 'تم الفحص',info as 'ملاحظة'  FROM drappointment AS dr JOIN accounts AS ac ON dr.accid = ac.AccountId "
                + " LEFT JOIN users AS u ON u.userid = dr.DRUserId "
                + " LEFT JOIN (SELECT m.acc1,m.MfileType,m.moneyfileid as mfid FROM moneyfile AS m JOIN (SELECT acc1,MAX(moneyfileid) AS maxid FROM moneyfile GROUP BY acc1) AS mx ON mx.acc1 = m.acc1 AND m.moneyfileid = mx.maxid) AS mf ON mf.acc1 = dr.accid  "
                + " ,(SELECT @row := 0) r "
                + " WHERE DATE(ADate) BETWEEN DATE(?dateFrom) AND DATE(?dateTo) "
                + (string.IsNullOrWhiteSpace(AccId) ? "" : " AND dr.AccId = ?AccId ")
                + (string.IsNullOrWhiteSpace(UserId) ? "" : " AND dr.DRUserId = ?UserId ");
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dateFrom", from ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dateTo", to ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?UserId", UserId ?? ""));
                MySqlDataAdapter MyAdapter = new MySqlDataAdapter(MySQLClass.cmd1);
                DataSet dset = new DataSet();
                MyAdapter.Fill(dset);
                return dset.Tables[0];
        }
    }
}
