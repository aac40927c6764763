/*
 * Maps one row of the maintenancecar table onto an object and sends every query through the shared
 * static command Database.MySQLClass.cmd1. Each method first clears that command's parameters,
 * then sets its text and binds values, so calls must run one at a time and nothing bound by an
 * earlier call carries over. insert, update and retreiveMaintenance move data between the
 * properties and a single row. The static Permenantdelete removes a record together with its money
 * rows, and the two static list queries return DataTables joined with accounts and money. The
 * write methods turn a MySqlException into a false result instead of throwing it.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    public class MaintenanceCar
    {
        /// <summary>
        /// Key of the row: zero until insert fills it from LAST_INSERT_ID or retreiveMaintenance
        /// reads it, and update uses it in its WHERE clause.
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
        /// Kept as text and bound as a string both ways; the constructor starts it at "0".
        /// </summary>
        public string ETCost { get; set; }
        /// <summary>
        /// Link to a money row: the list queries join on it, and its value is what a caller passes
        /// to Permenantdelete to remove the matching money and moneydet rows.
        /// </summary>
        public long MoneyId { get; set; }
        /// <summary>
        /// Matched against accounts.accountid by the inner joins in both list queries, so a record
        /// whose AccId has no account row never appears in them.
        /// </summary>
        public string AccId { get; set; }
        /// <summary>
        /// AllMaintenanceAnew filters on this column unless it is given "0" or empty text.
        /// </summary>
        public string ResourceId { get; set; }
        public string ResourceString { get; set; }
        public string Status { get; set; }
        public string Guarantor { get; set; }

        /// <summary>
        /// Starts every string property at empty text rather than null; StartDate and EndDate are
        /// left at DateTime.MinValue and MaintenanceId at zero.
        /// </summary>
        public MaintenanceCar()
        {
            Cause = "";
            Problem = "";
            Solution = "";
            Notes = "";
            State = "";
            // Convert.ToString(0) yields the text "0".
            ETCost = Convert.ToString(0);
            MoneyId = 0;
            AccId = "";
            ResourceId = "";
            ResourceString = "";
            Status = "";
            Guarantor = "";
        }

        /// <summary>
        /// Adds a new row from the current properties and stores the generated key in
        /// MaintenanceId. When MySQL raises an error it returns false and MaintenanceId keeps its
        /// old value, because the assignment comes after the failing call.
        /// </summary>
        public bool insert()
        {
            try
            {
                // cmd1 is shared by every method in these classes, so parameters from the previous
                // call must be removed before binding new ones.
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " INSERT INTO MaintenanceCar (Cause,Problem,Solution,Notes,State,StartDate,EndDate,ETCost,MoneyId,AccId,ResourceId,ResourceString,Status,Guarantor) " +
                                                        "VALUES (@Cause, " +
                                                        "@Problem, " +
                                                        "@Solution, " +
                                                        "@Notes, " +
                                                        "@State, " +
                                                        "@StartDate, " +
                                                        "@EndDate, " +
                                                        "@ETCost, " +
                                                        "@MoneyId, " +
                                                        "@AccId, " +
                                                        "@ResourceId, " +
                                                        "@ResourceString, " +
                                                        "@Status, " +
                                                        "@Guarantor);";
                // The SELECT runs in the same batch on the same connection, so LAST_INSERT_ID
                // gives the key this INSERT just generated. ExecuteScalar returns it because the
                // INSERT itself yields no result set.
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The ?? "" fallback sends empty text instead of NULL when a property has been set
                // to null, for example after a load read a NULL column.
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Cause", Cause ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Problem", Problem ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Solution", Solution ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Notes", Notes ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@State", State ?? "");
                // Only the calendar day is sent, as yyyy/MM/dd text; any time of day on StartDate
                // is dropped.
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@StartDate", StartDate.ToString("yyyy/MM/dd"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@EndDate", EndDate.ToString("yyyy/MM/dd"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ETCost", ETCost ?? "");
                // The number is bound as its decimal text, for example 42 becomes "42".
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MoneyId", MoneyId.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ResourceId", ResourceId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ResourceString", ResourceString ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Guarantor", Guarantor ?? "");
                MaintenanceId = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Overwrites all fourteen data columns of the row whose MaintenanceId matches, so fields
        /// the caller did not set go out as their current values. Load the object first if only
        /// some fields should change. It returns true even when no row matched, because the
        /// affected-row count is not checked.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " UPDATE maintenancecar SET " +
                                                        " Cause = @Cause, " +
                                                        " Problem = @Problem, " +
                                                        "Solution = @Solution, " +
                                                        "Notes = @Notes, " +
                                                        "State = @State, " +
                                                        "StartDate = @StartDate, " +
                                                        "EndDate = @EndDate, " +
                                                        "ETCost = @ETCost, " +
                                                        "MoneyId = @MoneyId, " +
                                                        "AccId = @AccId, " +
                                                        "ResourceId = @ResourceId, " +
                                                        "ResourceString = @ResourceString, " +
                                                        "Status = @Status, " +
                                                        "Guarantor = @Guarantor " +
                                                        "WHERE MaintenanceId = @MaintenanceId;";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Cause", Cause ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Problem", Problem ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Solution", Solution ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Notes", Notes ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@State", State ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@StartDate", StartDate.ToString("yyyy/MM/dd"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@EndDate", EndDate.ToString("yyyy/MM/dd"));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ETCost", ETCost ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MoneyId", MoneyId.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ResourceId", ResourceId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ResourceString", ResourceString ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Guarantor", Guarantor ?? "");
                // The key for the WHERE clause; a MaintenanceId of zero matches no inserted row.
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintenanceId", MaintenanceId.ToString());
                
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }
        /// <summary>
        /// Runs three commands in this order: it deletes the maintenancecar row, then the money and
        /// moneydet rows for moneyId in one batch, then sets MaintenanceId to '0' on invoices that
        /// referred to the record. The parameters are bound once and stay on cmd1 for all three
        /// executes. If a step raises a MySqlException, the later steps are skipped and false is
        /// returned, while steps already run remain applied.
        /// </summary>
        public static bool Permenantdelete(string MaintId,string moneyId)
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintId", MaintId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@moneyId", moneyId ?? "");
                Database.MySQLClass.cmd1.CommandText = "DELETE FROM maintenancecar WHERE MaintenanceId = @MaintId;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                Database.MySQLClass.cmd1.CommandText = "DELETE FROM money WHERE moneyId = @moneyId;Delete From moneydet where moneyId = @moneyId;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                // Invoice rows are kept; only their link is replaced with '0'.
                Database.MySQLClass.cmd1.CommandText = "Update invoices set MaintenanceId = '0' WHERE MaintenanceId = @MaintId;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Loads the row with the given key into this object. If no row matches, every property
        /// keeps its previous value and nothing signals the miss. No try block surrounds it, so a
        /// MySqlException reaches the caller.
        /// </summary>
        public void retreiveMaintenance(string ID)
        {
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM maintenancecar WHERE MaintenanceId = @ID LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID ?? "");
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                // Column 0 is taken as the key, which relies on MaintenanceId being the first
                // column returned by SELECT *; the remaining fields are looked up by name.
                MaintenanceId = reader.GetInt64(0);
                // The as-string cast gives null for a NULL or non-string column, so these
                // properties can become null after a load. insert and update send such nulls as
                // empty text.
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
                ResourceId = reader.GetValue<string>(reader.GetOrdinal("ResourceId"));
                ResourceString = reader.GetValue<string>(reader.GetOrdinal("ResourceString"));
                Status = reader.GetValue<string>(reader.GetOrdinal("Status"));
                Guarantor = reader.GetValue<string>(reader.GetOrdinal("Guarantor"));
            }
            // Closing the reader frees the shared connection so the next command on cmd1 can run.
            reader.Close();
        }
        /// <summary>
        /// Returns the records whose State equals OpenOrClosed as a DataTable, oldest StartDate
        /// first, optionally narrowed to one MaintenanceId and to a search text. The company column
        /// holds Company from the record's maintenancelog entry with the highest id, or NULL when
        /// the record has no entries. MaintenanceId stays under its own column name beside the
        /// aliased headings.
        /// </summary>
        public static DataTable AllMaintenance(string OpenOrClosed, string SerialStr, string id = "")
        {
            string selectstatment = " SELECT mn.typecntr AS 'رقم الحركة',ResourceString AS 'اسم السيارة',accountString as 'اسم الزبون',DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ',status as 'الحالة',(SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid ORDER BY id DESC LIMIT 1) AS 'الشركة',MaintenanceId ";
            Database.MySQLClass.cmd1.Parameters.Clear();
            // The id condition is added only when id has text, so the WHERE clause is State, then
            // the optional id, then the optional search condition, with ORDER BY appended last.
            Database.MySQLClass.cmd1.CommandText = selectstatment + " FROM  maintenancecar as m join accounts as ac on ac.accountid = m.accid join money as mn on mn.moneyid = m.moneyid WHERE m.State=@OpenOrClosed "
                                                    + (string.IsNullOrWhiteSpace(id) ? "" : " AND MaintenanceId = @id ")
                                                    + "  ";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@OpenOrClosed", OpenOrClosed ?? "");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@id", id ?? "");
                                        
            // A blank or whitespace SerialStr adds no filter. Otherwise the text may match
            // anywhere in the customer name, car name, status or latest company: "abc" is bound as
            // "%abc%". Any % or _ inside it also act as LIKE wildcards.
            if (!string.IsNullOrWhiteSpace(SerialStr))
            {
                // The nested MAX(id) lookup selects the same latest log entry as the company
                // column in the SELECT list, so searching and display agree.
                Database.MySQLClass.cmd1.CommandText += " AND (accountString LIKE @SerialStr OR ResourceString LIKE @SerialStr OR STATUS LIKE @SerialStr OR ((SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid AND id  = (SELECT MAX(id) FROM maintenancelog WHERE maintid = m.maintenanceid))) LIKE @SerialStr) ";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@SerialStr", "%" + SerialStr + "%");
            }
            // ORDER BY must come after every WHERE piece, which is why it is appended only after
            // the optional search condition.
            Database.MySQLClass.cmd1.CommandText += " ORDER BY StartDate ASC;";
            DataTable sttb = new DataTable();
            MySqlDataAdapter sttbda = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            // Fill runs cmd1 as built above and creates one DataTable column per selected
            // expression, named by the aliases.
            sttbda.Fill(sttb);
            return sttb;
        }
        /// <summary>
        /// Returns the same columns as AllMaintenance, with extra filters on car and on a StartDate
        /// range. The WHERE clause is built from pieces that each end in AND, and the date range
        /// plus State condition is always appended last, so the text never ends in a dangling AND.
        /// ResourceId must not be null, since Equals is called on it.
        /// </summary>
        public static DataTable AllMaintenanceAnew(string OpenOrClosed,string ResourceId,string SerialStr,string ProjectId,string FromDate,string ToDate, string id = "")
        {
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.CommandText = "SELECT mn.typecntr AS 'رقم الحركة',m.ResourceString AS 'اسم السيارة',accountString AS 'اسم الزبون',DATE_FORMAT(StartDate,'%Y-%m-%d') AS 'التاريخ',status as 'الحالة',(SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid ORDER BY id DESC LIMIT 1) AS 'الشركة',MaintenanceId FROM maintenancecar as m JOIN accounts AS ac ON ac.accountid = m.accid join money as mn on mn.moneyid = m.moneyid WHERE ";
            // "0" and empty text both mean no car filter, so the condition and its parameter are
            // skipped.
            if (!ResourceId.Equals("0") && !ResourceId.Equals(""))
            {
                Database.MySQLClass.cmd1.CommandText += " m.ResourceId = @ResourceId AND ";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ResourceId", ResourceId);
            }
            if (!string.IsNullOrWhiteSpace(SerialStr))
            {
                Database.MySQLClass.cmd1.CommandText += " (accountString LIKE @SerialStr OR ResourceString LIKE @SerialStr OR STATUS LIKE @SerialStr OR ((SELECT company FROM maintenancelog WHERE maintid = m.maintenanceid AND id  = (SELECT MAX(id) FROM maintenancelog WHERE maintid = m.maintenanceid))) LIKE @SerialStr ) AND ";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@SerialStr", "%" + SerialStr + "%");
            }
            // Date() drops the time part of StartDate and BETWEEN includes both ends, so a record
            // starting on the ToDate day is included. FromDate and ToDate are bound as text for
            // MySQL to compare with that date.
            Database.MySQLClass.cmd1.CommandText += " Date(m.StartDate) Between @FromDate AND @ToDate  AND m.State=@OpenOrClosed "
                                                    + (string.IsNullOrWhiteSpace(id) ? "" : " AND MaintenanceId = @id ")
                                                    + " ORDER BY m.StartDate ASC;";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@FromDate", FromDate ?? "");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@ToDate", ToDate ?? "");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@OpenOrClosed", OpenOrClosed ?? "");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@id", id ?? "");
            DataTable sttb = new DataTable();
            MySqlDataAdapter sttbda = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            sttbda.Fill(sttb);
            return sttb;
        }
     
    }
}
