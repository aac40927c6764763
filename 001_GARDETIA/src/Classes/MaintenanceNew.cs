/*
 * Maps one row of the maintenancenew table onto a mutable object and reads or writes it through
 * the shared command MySQLClass.cmd1. insert and update copy every property into named parameters,
 * and insert stores the generated key in MaintenanceId. retreiveMaintenance fills the properties
 * from one row by its key. The static methods either delete a maintenance row with its linked
 * money rows, or build listing tables with Arabic column headers. Every method that touches cmd1
 * clears its parameters first, because they all reuse that one command object and leftover
 * parameters from an earlier call would otherwise stay bound.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace GARDETIA.Classes
{
    public class MaintenanceNew
    {
        /// <summary>
        /// Zero until insert or retreiveMaintenance assigns it; update uses it as the WHERE key, so
        /// an object that was never saved or loaded updates no row.
        /// </summary>
        public long MaintenanceId { get; set; }
        public string Cause { get; set; }
        public string Problem { get; set; }
        public string Solution { get; set; }
        public string Notes { get; set; }
        public string State { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Kept and sent to the database as a string, not a number; the constructor defaults it to
        /// "0" rather than empty.
        /// </summary>
        public string ETCost { get; set; }
        /// <summary>
        /// Links to the money table: the listing queries left-join money on it, so a record with no
        /// matching money row still appears with a NULL typecntr.
        /// </summary>
        public long MoneyId { get; set; }
        /// <summary>
        /// The listing queries inner-join accounts on this value, so a record whose AccId matches
        /// no accountid is left out of both listings.
        /// </summary>
        public string AccId { get; set; }
        public string ItemId { get; set; }
        public string ItemString { get; set; }
        public string ItemSerial { get; set; }
        public string Status { get; set; }
        public string Guarantor { get; set; }
        public long theinvoiceid { get; set; }

        /// <summary>
        /// Strings start empty instead of null so that insert never binds a null text parameter.
        /// StartDate and EndDate are not set here and stay at DateTime.MinValue, which insert would
        /// write as is unless a caller assigns them.
        /// </summary>
        public MaintenanceNew()
        {
            Cause = "";
            Problem = "";
            Solution = "";
            Notes = "";
            State = "";
            ETCost = "0";
            MoneyId = 0;
            AccId = "";
            ItemId = "";
            ItemString = "";
            ItemSerial = "";
            Status = "";
            Guarantor = "";
            theinvoiceid = 0;
        }

        /// <summary>
        /// Returns true once the new key is stored. A MySqlException yields false and leaves
        /// MaintenanceId unchanged; other exception types are not caught and reach the caller.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText =
                    " INSERT INTO MaintenanceNew " +
                     "(Cause,Problem,Solution,Notes,State,StartDate,EndDate,ETCost,MoneyId,AccId,ItemId,ItemString,ItemSerial,Status,Guarantor,theinvoiceid) " +
                     "VALUES " +
                     "(@Cause, " +
                     "@Problem, " +
                     "@Solution, " +
                     "@Notes, " +
                     "@State, " +
                     "@StartDate, " +
                     "@EndDate, " +
                     "@ETCost, " +
                     "@MoneyId, " +
                     "@AccId, " +
                     "@ItemId, " +
                     "@ItemString, " +
                     "@ItemSerial, " +
                     "@Status, " +
                     "@Guarantor, " +
                     "@theinvoiceid);";
                // Appending the SELECT to the same batch makes the command return the key
                // generated by this INSERT on the same connection, and ExecuteScalar reads it as
                // the first column of the first row.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@Cause", Cause);
                MySQLClass.cmd1.Parameters.AddWithValue("@Problem", Problem);
                MySQLClass.cmd1.Parameters.AddWithValue("@Solution", Solution);
                MySQLClass.cmd1.Parameters.AddWithValue("@Notes", Notes);
                MySQLClass.cmd1.Parameters.AddWithValue("@State", State);
                // Only the date part is bound, so a start entered at 14:30 is stored as midnight
                // of that day; EndDate below is treated the same way.
                MySQLClass.cmd1.Parameters.AddWithValue("@StartDate", StartDate.Date);
                MySQLClass.cmd1.Parameters.AddWithValue("@EndDate", EndDate.Date);
                MySQLClass.cmd1.Parameters.AddWithValue("@ETCost", ETCost);
                MySQLClass.cmd1.Parameters.AddWithValue("@MoneyId", MoneyId);
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemString", ItemString);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemSerial", ItemSerial);
                MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status);
                MySQLClass.cmd1.Parameters.AddWithValue("@Guarantor", Guarantor);
                MySQLClass.cmd1.Parameters.AddWithValue("@theinvoiceid", theinvoiceid);
                // Convert.ToInt64 turns the scalar returned by LAST_INSERT_ID into the long key.
                MaintenanceId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        /// <summary>
        /// Overwrites every column of the matching row with the current property values. Properties
        /// that were never loaded or set therefore replace stored data with the constructor
        /// defaults. It returns true even when no row matched, because the affected-row count is
        /// ignored.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText =
                    " UPDATE maintenancenew " +
                     "SET  Cause = @Cause, " +
                     " Problem = @Problem, " +
                     "Solution = @Solution, " +
                     "Notes = @Notes, " +
                     "State = @State, " +
                     "StartDate = @StartDate, " +
                     "EndDate = @EndDate, " +
                     "ETCost = @ETCost, " +
                     "MoneyId = @MoneyId, " +
                     "AccId = @AccId, " +
                     "ItemId = @ItemId, " +
                     "ItemString = @ItemString, " +
                     "ItemSerial = @ItemSerial, " +
                     "Status = @Status, " +
                     "Guarantor = @Guarantor, " +
                     " theinvoiceid = @theinvoiceid " +
                     " WHERE MaintenanceId = @MaintenanceId;";
                MySQLClass.cmd1.Parameters.AddWithValue("@Cause", Cause);
                MySQLClass.cmd1.Parameters.AddWithValue("@Problem", Problem);
                MySQLClass.cmd1.Parameters.AddWithValue("@Solution", Solution);
                MySQLClass.cmd1.Parameters.AddWithValue("@Notes", Notes);
                MySQLClass.cmd1.Parameters.AddWithValue("@State", State);
                MySQLClass.cmd1.Parameters.AddWithValue("@StartDate", StartDate.Date);
                MySQLClass.cmd1.Parameters.AddWithValue("@EndDate", EndDate.Date);
                MySQLClass.cmd1.Parameters.AddWithValue("@ETCost", ETCost);
                MySQLClass.cmd1.Parameters.AddWithValue("@MoneyId", MoneyId);
                MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemString", ItemString);
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemSerial", ItemSerial);
                MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status);
                MySQLClass.cmd1.Parameters.AddWithValue("@Guarantor", Guarantor);
                MySQLClass.cmd1.Parameters.AddWithValue("@theinvoiceid", theinvoiceid);
                // This parameter is the only one not in the SET list; it selects the row in the
                // WHERE clause.
                MySQLClass.cmd1.Parameters.AddWithValue("@MaintenanceId", MaintenanceId);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Both ids arrive as strings and are bound as they are. The three statements run one after
        /// another. If a later one throws, this method does not undo the earlier deletions and it
        /// still returns false.
        /// </summary>
        public static bool Permenantdelete(string MaintId, string moneyId)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // Both parameters are bound once, before any command text is set. They stay on
                // cmd1 across all three executions because Parameters is not cleared in between,
                // so each statement finds the placeholders it uses.
                MySQLClass.cmd1.Parameters.AddWithValue("@MaintId", MaintId);
                MySQLClass.cmd1.Parameters.AddWithValue("@moneyId", moneyId);

                MySQLClass.cmd1.CommandText = "DELETE FROM maintenancenew WHERE MaintenanceId = @MaintId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                // Removes the money header row and all of its moneydet detail rows in one batch.
                MySQLClass.cmd1.CommandText = "DELETE FROM money WHERE moneyId = @moneyId;" +
                    "Delete From moneydet where moneyId = @moneyId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                // Invoices that pointed at the removed maintenance record are kept and reset to
                // '0' rather than deleted.
                MySQLClass.cmd1.CommandText = "Update invoices set MaintenanceId = '0' " +
                    "WHERE MaintenanceId = @MaintId;";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// If no row matches, Read returns false and every property keeps its current value, so a
        /// caller cannot tell a miss from a hit by the object alone.
        /// </summary>
        public void retreiveMaintenance(string ID)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM maintenancenew WHERE MaintenanceId = @ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID);
            // The reader holds cmd1's connection until the finally block below closes it.
            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
            if (reader.Read())
            {
                // Ordinal 0 is read as the key, which relies on MaintenanceId being the first
                // column of SELECT *.
                MaintenanceId = reader.GetInt64(0);
                // The as-cast gives null for a NULL column instead of throwing, so these five text
                // properties may become null after a load.
                Cause = reader["Cause"] as string;
                Problem = reader["Problem"] as string;
                Solution = reader["Solution"] as string;
                Notes = reader["Notes"] as string;
                State = reader["State"] as string;
                StartDate = reader.GetDateTime(reader.GetOrdinal("StartDate"));
                EndDate = reader.GetDateTime(reader.GetOrdinal("EndDate"));
                ETCost = reader.GetValue<string>(reader.GetOrdinal("ETCost"));
                MoneyId = reader.GetInt64(reader.GetOrdinal("MoneyId"));
                AccId = reader.GetValue<string>(reader.GetOrdinal("AccId"));
                ItemId = reader.GetValue<string>(reader.GetOrdinal("ItemId"));
                ItemString = reader.GetValue<string>(reader.GetOrdinal("ItemString"));
                ItemSerial = reader.GetValue<string>(reader.GetOrdinal("ItemSerial"));
                Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                Guarantor = reader.GetValue<string>(reader.GetOrdinal("Guarantor"));
                theinvoiceid = reader.GetInt64(reader.GetOrdinal("theinvoiceid"));
            }
            }
            finally
            {
            // The reader is closed explicitly because cmd1 shares one connection, and the next
            // command on it cannot run while a reader is open; the close runs even when a read
            // above throws.
            reader.Close();
            }
        }

        /// <summary>
        /// Lists records whose State equals OpenOrClosed. The first column shows money.typecntr
        /// when a money row is linked and falls back to MaintenanceId through IFNULL. The company
        /// column comes from the newest maintenancelog row, the one with the highest id. The raw
        /// MaintenanceId is returned last so callers can find the record behind a displayed row.
        /// </summary>
        public static DataTable AllMaintenance(string OpenOrClosed, string SerialStr, string id = "")
        {
            string stat = " SELECT IFNULL(mn.typecntr,maintenanceid) AS 'رقم الحركة'," +
                          "ItemString AS 'اسم الصنف'," +
                          "m.ItemSerial AS 'السيريال'," +
                          "accountString as 'اسم الزبون'," +
                          "DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ'," +
                          "status as 'الحالة'," +
                          "(SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid ORDER BY id DESC LIMIT 1) AS 'الشركة'," +
                          "MaintenanceId ";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@OpenOrClosed", OpenOrClosed);
            // The id condition and the @id binding below use the same IsNullOrWhiteSpace test, so
            // the placeholder appears only when a value is bound for it.
            MySQLClass.cmd1.CommandText = stat + " " +
                          " FROM " +
                          " maintenancenew as m " +
                          " join accounts as ac on ac.accountid = m.accid" +
                          " LEFT join money as mn on mn.moneyid = m.moneyid" +
                          " WHERE m.State=@OpenOrClosed " +
                          (string.IsNullOrWhiteSpace(id) ? ("") : (" AND MaintenanceId = @id ")) +
                          "  ";
            if (!string.IsNullOrWhiteSpace(id))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id);
            }
            if (!string.IsNullOrWhiteSpace(SerialStr))
            {
                // Appended after the WHERE conditions, so it narrows the results with AND. The
                // term must equal typecntr exactly, or occur anywhere in the customer name,
                // serial, item name, status or latest company; for example, "12" matches the
                // serial "A123".
                MySQLClass.cmd1.CommandText += " AND (mn.typecntr = @SerialStr OR accountString LIKE " +
                        "CONCAT('%', @SerialStr, '%') OR m.ItemSerial LIKE CONCAT('%', @SerialStr, '%') " +
                        "OR ItemString LIKE CONCAT('%', @SerialStr, '%') OR STATUS LIKE CONCAT('%', @SerialStr, '%') " +
                        "OR (SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid " +
                        "ORDER BY id DESC LIMIT 1) LIKE CONCAT('%', @SerialStr, '%')) ";
                MySQLClass.cmd1.Parameters.AddWithValue("@SerialStr", SerialStr);
            }
            // ORDER BY comes last because every optional condition is appended to the command text
            // before it.
            MySQLClass.cmd1.CommandText += " ORDER BY StartDate ASC;";
            DataTable dt = new DataTable();
            // The adapter runs cmd1 as its select command, and Fill loads all result rows with the
            // aliased column names as headers.
            MySqlDataAdapter adp = new MySqlDataAdapter(MySQLClass.cmd1);
            adp.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Builds the WHERE clause from optional conditions that each end in "AND ", so the fixed
        /// date-range and state conditions always close it. An ItemId of "0" or "" means all items.
        /// A null ItemId throws NullReferenceException at Equals before any query runs.
        /// </summary>
        public static DataTable AllMaintenanceAnew(string OpenOrClosed, string ItemId,
            string SerialStr, string ProjectId, string FromDate, string ToDate, string id = "")
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText =
                "SELECT IFNULL(mn.typecntr,maintenanceid) AS 'رقم الحركة'," +
                "m.ItemString AS 'اسم الصنف'," +
                "ItemSerial AS 'السيريال'," +
                "accountString AS 'اسم الزبون'," +
                "DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ'," +
                "status as 'الحالة'," +
                "(SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid ORDER BY id DESC LIMIT 1) AS 'الشركة'," +
                "MaintenanceId " +
                "FROM maintenancenew as m " +
                "JOIN accounts AS ac ON ac.accountid = m.accid " +
                "LEFT join money as mn on mn.moneyid = m.moneyid " +
                "WHERE ";
            if (!ItemId.Equals("0") && !ItemId.Equals(""))
            {
                MySQLClass.cmd1.CommandText += " m.ItemId = @ItemId AND ";
                MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId);
            }
            if (!string.IsNullOrWhiteSpace(SerialStr))
            {
                MySQLClass.cmd1.CommandText += " (mn.typecntr = @SerialStr OR accountString LIKE " +
                        "CONCAT('%', @SerialStr, '%') OR m.ItemSerial LIKE CONCAT('%', @SerialStr, '%') " +
                        "OR ItemString LIKE CONCAT('%', @SerialStr, '%') OR STATUS LIKE CONCAT('%', @SerialStr, '%') " +
                        "OR (SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid " +
                        "ORDER BY id DESC LIMIT 1) LIKE CONCAT('%', @SerialStr, '%') ) AND ";
                MySQLClass.cmd1.Parameters.AddWithValue("@SerialStr", SerialStr);
            }
            // Date() drops the time of StartDate and BETWEEN includes both ends. With FromDate and
            // ToDate set to the same day, every record started on that day at any hour matches.
            // The two dates are bound as strings and compared by MySQL.
            MySQLClass.cmd1.CommandText += " Date(m.StartDate) Between @FromDate AND @ToDate  " +
                 "AND m.State=@OpenOrClosed " +
                 (string.IsNullOrWhiteSpace(id) ? ("") : (" AND MaintenanceId = @id ")) +
                 " ORDER BY m.StartDate ASC;";
            MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", FromDate);
            MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", ToDate);
            MySQLClass.cmd1.Parameters.AddWithValue("@OpenOrClosed", OpenOrClosed);
            // As in AllMaintenance, the @id binding follows the same test that added its
            // placeholder.
            if (!string.IsNullOrWhiteSpace(id))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@id", id);
            }
            DataTable dt = new DataTable();
            MySqlDataAdapter adp = new MySqlDataAdapter(MySQLClass.cmd1);
            adp.Fill(dt);
            return dt;
        }
    }
}
