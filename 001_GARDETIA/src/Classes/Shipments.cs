/*
 * Stores shipment records in the Shipments table through the shared MySQLClass.cmd1 command, which
 * every method except AllShipments is bound to. Each call rewrites that command's text and
 * parameters, so calls must run one at a time. Instance methods persist the object's own fields,
 * keyed by Id for updates, while the static methods delete rows or read them back by position in
 * the StrQuery column order. Failures in writes and deletes are caught, while reads can let query
 * errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class Shipments
    {
        /// <summary>
        /// The column order here (Id, ShipmentString, Note, Status) is the index order that
        /// AllShipments reads.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Shipments (Id BIGINT AUTO_INCREMENT,"
        + "ShipmentString VARCHAR(200),Note TEXT,Status VARCHAR(200),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
        public long Id { get; set; }
        public string ShipmentString { get; set; }
        public string Note { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Id keeps its default of 0 until Insert assigns the generated key.
        /// </summary>
        public Shipments()
        {
            ShipmentString = "";
            Note = "";
            Status = "";
        }
        /// <summary>
        /// Appends SELECT LAST_INSERT_ID() so a single ExecuteScalar both inserts the row and
        /// returns its new key. Only MySqlException is caught, and it is not reported, so on
        /// failure Id keeps its previous value.
        /// </summary>
        public void Insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO Shipments (ShipmentString,Note,Status) " +
                    "VALUES (@ShipmentString,@Note,@Status);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ShipmentString", ShipmentString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status);
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
            }
            catch (MySqlException)
            {
            }
        }
        /// <summary>
        /// Returns true when the statement ran, even if no row had the given Id. Only
        /// MySqlException is turned into false.
        /// </summary>
        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE Shipments SET " +
            " ShipmentString = @ShipmentString, " +
            " Note = @Note, " +
            " Status = @Status " +
            " WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ShipmentString", ShipmentString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Note", Note);
                MySQLClass.cmd1.Parameters.AddWithValue("@Status", Status);
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }
        /// <summary>
        /// In MySQL, TRUNCATE removes every row and resets the AUTO_INCREMENT counter, so later
        /// inserts start numbering again. Every exception is swallowed.
        /// </summary>
        public static void DeleteAll()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE Shipments;";
                _ = MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// The Id is bound as a string and left for MySQL to compare with the numeric column. The
        /// result is true whenever the statement ran, whether or not a row was deleted.
        /// </summary>
        public static bool DeleteById(string Id)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM Shipments WHERE Id = @Id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@Id", Id);
                _ = MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Returns the ShipmentString of the row with the given Id, or an empty string when no row
        /// matches or reading fails. ExecuteReader runs outside the try, so its exceptions reach
        /// the caller. Once the reader opens, the finally block closes it on every path, including
        /// the early return.
        /// </summary>
        public static string RetreiveShipmentID(string id)
        {
            MySQLClass.cmd1.CommandText = "Select ShipmentString FROM Shipments WHERE Id = @Id LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@Id", id);
            var Reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (Reader.Read())
                    return Reader.GetValue<string>(0);
            }
            catch
            {
            }
            finally
            {
                Reader.Close();
            }
            return "";
        }
        /// <summary>
        /// Uses the given command or falls back to MySQLClass.cmd1. Rows come back in ascending Id
        /// order, one new object per row.
        /// </summary>
        public static List<Shipments> AllShipments(MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;
            List<Shipments> list = new ();
            cmd1.CommandText = " SELECT * FROM Shipments ORDER BY Id;";
            MySqlDataReader Reader = cmd1.ExecuteReader();
            while (Reader.Read())
            {
                Shipments shipment = new ()
                {
                    Id = Reader.GetInt64(0),
                    ShipmentString = Reader.GetValue<string>(1),
                    Note = Reader.GetValue<string>(2),
                    Status = Reader.GetValue<string>(3)
                };
                list.Add(shipment);
            }
            Reader.Close();
            return list;
        }
    }
}
