/*
 * Persists delivery records in the delivery table through the static MySQLClass command objects;
 * each record holds an account string and a number tagged with a user id. Insert and Update wrap
 * their statements in a transaction and pass MySqlException failures to
 * MySQLClass.RollbackQuietly. Delete and DeleteAll run single statements and turn any exception
 * into false. The two readers rebuild objects by column position, and because the constructor
 * reads UserParameter.CurrentUser, a current user must exist before any Delivery is created,
 * including while rows are read.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class Delivery
    {
        public long Id { get; set; }
        public string AccountString { get; set; }
        public string Number { get; set; }
        public int UserId { get; set; }

        /// <summary>
        /// UserId defaults to the current user at construction; the readers then overwrite it with
        /// the stored value.
        /// </summary>
        public Delivery()
        {
            AccountString = "";
            Number = "";
            UserId = UserParameter.CurrentUser.UserId;
        }

        public bool Insert()
        {

            try
            {
                MySQLClass.cmd1.CommandText = " START TRANSACTION;";
                // AccountString and Number are bound as parameters, while the int UserId is
                // written into the text as a quoted literal.
                MySQLClass.cmd1.CommandText += " INSERT INTO delivery(AccountString,Number,UserId) " +
                                                      " VALUES (" +
                                                             "?AccountString" +
                                                             ",?Number" +
                                                             ",'" + this.UserId.ToString() + "'" +
                                                             ");";



                MySQLClass.cmd1.CommandText += " SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountString", this.AccountString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?Number", this.Number ?? "");
                // ExecuteScalar runs the whole batch and returns the value of SELECT
                // LAST_INSERT_ID(), the id of the row just added, before COMMIT goes out
                // separately.
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                // If a database exception is thrown before this point, ROLLBACK is sent instead of
                // COMMIT.
                MySQLClass.cmd1.CommandText = " COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }


            return false;



        }
        public bool Update()
        {

            try
            {
                MySQLClass.cmd1.CommandText = " START TRANSACTION;";
                MySQLClass.cmd1.CommandText += " UPDATE delivery SET " +
                                              " AccountString = ?AccountString, " +
                                              " Number = ?Number, " +
                                              " UserId = '" + this.UserId.ToString() + "' " +

                                              " WHERE Id = " + this.Id.ToString() + ";";


                // Unlike Insert, the COMMIT travels in the same batch as the UPDATE, so one
                // ExecuteNonQuery both changes and commits the row. It returns true even when no
                // row has this Id.
                MySQLClass.cmd1.CommandText += " COMMIT;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountString", this.AccountString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?Number", this.Number ?? "");
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }


            return false;



        }
        /// <summary>
        /// Removes every row whose AccountString and Number both match, so duplicates go together;
        /// null arguments are sent as empty strings.
        /// </summary>
        public static bool Delete(string AccString, string Number)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " DELETE FROM delivery " +
                                              " WHERE AccountString = ?AccString" +
                                              " AND Number = ?Number;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccString", AccString ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?Number", Number ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            // Any exception, not only MySqlException, reaches this point and is reported only as
            // false.
            return false;
        }
        public static bool DeleteAll()
        {
            try
            {
                // Empties the whole table in one statement; in MySQL, TRUNCATE commits implicitly
                // and resets the AUTO_INCREMENT counter.
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE delivery;";

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns null both when no row has the given Id and when any exception occurs, and
        /// callers cannot tell the two cases apart.
        /// </summary>
        public static Delivery StaticRetreiveItemMAcc(string Id)
        {

            Delivery SLS = null;
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = " SELECT * FROM delivery WHERE Id = ?Id LIMIT 1;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    SLS = new Delivery();

                    // Columns are read by position: Id, AccountString, Number, UserId.
                    SLS.Id = Reader.GetInt64(0);
                    SLS.AccountString = Reader.GetValue<string>(1);
                    SLS.Number = Reader.GetValue<string>(2);
                    SLS.UserId = Reader.GetInt32(3);
                    Reader.Close();
                }
                else { Reader.Close(); }

            }
            catch (System.Exception)
            {
                if (Reader != null) { Reader.Close(); }

            }


            return SLS;
        }
        public static List<Delivery> AllDelivery()
        {
            List<Delivery> Items = new List<Delivery>();
            // Runs on cmd2 rather than cmd1. Parameters are cleared because the query has none,
            // rows come back in ascending id order, and exceptions are not caught here.
            MySQLClass.cmd2.CommandText = "SELECT * FROM delivery ORDER BY id;";
            MySQLClass.cmd2.Parameters.Clear();

            MySqlDataReader read = MySQLClass.cmd2.ExecuteReader();
            while (read.Read())
            {
                Delivery item = new Delivery();
                item.Id = read.GetInt64(0);
                item.AccountString = read.GetValue<string>(1);
                item.Number = read.GetValue<string>(2);
                item.UserId = read.GetInt32(3);
                Items.Add(item);
            }
            read.Close();
            return Items;
        }

    }
}
