/*
 * Keeps status entries for items handled under a maintenance record in the maintenancelog table,
 * each holding item, serial, account, status, company and a timestamp, and sends every query
 * through the shared command Database.MySQLClass.cmd1. insert and update write the properties as
 * one row, and retreiveMaintenanceLog reads a row by Id using column positions.
 * retreiveLastMaintenanceLog reads only the status of the newest entry, and AllMaintenanceLog
 * lists a record's entries newest first. The entry with the highest id also supplies the company
 * that MaintenanceCar's list queries show and search on.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace GARDETIA.Classes
{
    public class MaintenanceLog
    {
        public long Id { get; set; }
        public string ItemId { get; set; }
        public string ItemString { get; set; }
        public string ItemSerial { get; set; }
        public string AccId { get; set; }
        public string Status { get; set; }
        public string Company { get; set; }
        /// <summary>
        /// Defaults to the moment the object is built and is sent as text in
        /// HelperVars.DateTimeFormat.
        /// </summary>
        public DateTime LogDate { get; set; }
        /// <summary>
        /// Matches maintenancecar.MaintenanceId, which is how MaintenanceCar's queries find a
        /// record's log entries.
        /// </summary>
        public long MaintId { get; set; }

        public MaintenanceLog()
        {
            ItemId = "";
            ItemSerial = "";
            AccId = "";
            Status = "";
            Company = "";
            ItemString = "";
            LogDate = DateTime.Now;
        }

        /// <summary>
        /// Adds a row and reads LAST_INSERT_ID from the same batch into Id; on a MySqlException it
        /// returns false and Id is unchanged.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " INSERT INTO maintenancelog (ItemId,ItemString,ItemSerial,AccId,Status,Company,LogDate,MaintId) " +
                                                       "VALUES (@ItemId, " +
                                                       "@ItemString, " +
                                                       "@ItemSerial, " +
                                                       "@AccId, " +
                                                       "@Status, " +
                                                       "@Company, " +
                                                       "@LogDate, " +
                                                       "@MaintId);";
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ItemString", ItemString ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ItemSerial", ItemSerial ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Company", Company ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@LogDate", LogDate.ToString(HelperVars.DateTimeFormat));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintId", MaintId.ToString());
                Id = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Overwrites all eight data columns of the row matching Id, LogDate included, so an entry
        /// keeps its original time only if LogDate was loaded first.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.CommandText = " UPDATE maintenancelog SET " +
                                                        " ItemId = @ItemId, " +
                                                        " ItemString = @ItemString, " +
                                                        "ItemSerial = @ItemSerial, " +
                                                        "AccId = @AccId, " +
                                                        "Status = @Status, " +
                                                        "Company = @Company, " +
                                                        "LogDate = @LogDate, " +
                                                        "MaintId = @MaintId " +
                                                        "WHERE Id = @Id;";
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ItemString", ItemString ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@ItemSerial", ItemSerial ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@AccId", AccId ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Company", Company ?? "");
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@LogDate", LogDate.ToString(HelperVars.DateTimeFormat));
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintId", MaintId.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id.ToString());

                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Reads by column positions 0 to 8, which relies on SELECT * returning Id, ItemId,
        /// ItemString, ItemSerial, AccId, Status, Company, LogDate, MaintId in that order. If no
        /// row matches, the properties keep their values.
        /// </summary>
        public void retreiveMaintenanceLog(string ID)
        {
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM maintenancelog WHERE Id = @ID LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID ?? "");
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                Id = reader.GetInt64(0);
                ItemId = reader.GetValue<string>(1);
                ItemString = reader.GetValue<string>(2);
                ItemSerial = reader.GetValue<string>(3);
                AccId = reader.GetValue<string>(4);
                Status = reader.GetValue<string>(5);
                Company = reader.GetValue<string>(6);
                LogDate = reader.GetDateTime(7);
                MaintId = reader.GetInt64(8);
            }
            reader.Close();
        }
        public void retreiveLastMaintenanceLog(string MaintID,string itemid,string itemserial)
        {
            Database.MySQLClass.cmd1.Parameters.Clear();
            // The MAX(logdate) subquery spans every item of the maintenance record. A status is
            // therefore read only when this item and serial own the record's newest entry;
            // otherwise no row is returned and Status keeps its previous value. If several rows
            // tie, the first one read wins.
            Database.MySQLClass.cmd1.CommandText = "SELECT status FROM maintenancelog WHERE MaintId = @MaintID AND itemid = @itemid AND itemserial = @itemserial AND logdate = (SELECT MAX(logdate) FROM maintenancelog WHERE maintid = @MaintID);";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintID", MaintID ?? "");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@itemid", itemid ?? "");
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@itemserial", itemserial ?? "");
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (reader.Read())
            {
                Status = reader.GetValue<string>(0);
            }
            reader.Close();
        }

        /// <summary>
        /// Lists every entry of one maintenance record, newest LogDate first. The inner join with
        /// accounts drops entries whose AccId has no account row, and AccId and ItemId are returned
        /// under their own names beside the aliased headings.
        /// </summary>
        public static DataTable AllMaintenanceLog(string MaintId)
        {
            Database.MySQLClass.cmd1.Parameters.Clear();
            // DATE_FORMAT keeps the timestamp down to the minute, as year-month-day hour:minute
            // text.
            Database.MySQLClass.cmd1.CommandText = "SELECT Id AS 'الرقم',ml.ItemString AS 'اسم الصنف',ItemSerial AS 'السيريال',AccountString AS 'اسم الزبون',AccId,ItemId,STATUS AS 'الحالة',Company AS 'الشركة',DATE_FORMAT(LogDate,'%Y-%m-%d %H:%i') AS 'التاريخ'  FROM maintenancelog AS ml  JOIN accounts AS ac ON ac.accountid = ml.AccId WHERE ml.maintid = @MaintId order by logdate desc;";
            Database.MySQLClass.cmd1.Parameters.AddWithValue("@MaintId", MaintId ?? "");
            DataTable stb = new DataTable();
            MySqlDataAdapter stbda = new MySqlDataAdapter(Database.MySQLClass.cmd1);
            stbda.Fill(stb);
            return stb;
        }
       
    }
}
