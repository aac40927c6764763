/*
 * Stores depreciation entries in the depreciation table through the static MySQLClass.cmd1
 * command: four text fields, DType, DYear, DSerial and DLife, keyed by a numeric Id. Insert and
 * Update open a transaction, run their statement and then commit in a second call, passing
 * MySqlException failures to MySQLClass.RollbackQuietly. Delete, DeleteAll and the readers run
 * single statements. The readers take the Id as a string parameter and rebuild objects from
 * columns by position. Every method replaces cmd1's CommandText, so calls must run one at a time.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class Depreciation
    {
        public long Id { get; set; }
        public string DType { get; set; }
        public string DYear { get; set; }
        public string DSerial { get; set; }
        public string DLife { get; set; }
        /// <summary>
        /// Text fields start as empty strings rather than null.
        /// </summary>
        public Depreciation()
        {
            DType = "";
            DYear = "";
            DSerial = "";
            DLife = "";
        }

        public bool Insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " START TRANSACTION;";
                // Every field is bound as a parameter, and the ?? operators below send null as an
                // empty string.
                MySQLClass.cmd1.CommandText += " INSERT INTO depreciation(DType,DYear,DSerial,DLife) " +
                                                      " VALUES (" +
                                                             "?DType" +
                                                             ",?DYear" +
                                                             ",?DSerial" +
                                                             ",?DLife" +
                                                             ");";



                MySQLClass.cmd1.CommandText += " SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?DType", this.DType ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DYear", this.DYear ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DSerial", this.DSerial ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DLife", this.DLife ?? "");
                // ExecuteScalar runs START TRANSACTION, the INSERT and SELECT LAST_INSERT_ID() as
                // one batch and returns the new row's id, which is stored before COMMIT is sent.
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                MySQLClass.cmd1.CommandText = " COMMIT;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                // If only the COMMIT call throws, Id already holds the new value even though the
                // method returns false.
                MySQLClass.RollbackQuietly(MySQLClass.cmd1);
            }


            return false;



        }
        public bool Update()
        {

            try
            {
                // START TRANSACTION and the UPDATE run as one batch, followed by a separate
                // COMMIT. If the update fails, the open transaction is rolled back.
                MySQLClass.cmd1.CommandText = " START TRANSACTION;";
                // Id is written into the text as a long's digits rather than bound as a parameter
                // like the four text fields.
                MySQLClass.cmd1.CommandText += " UPDATE depreciation SET " +
                                              " DType = ?DType, " +
                                              " DYear = ?DYear, " +
                                              " DSerial = ?DSerial, " +
                                              " DLife = ?DLife " +

                                              " WHERE Id = " + this.Id.ToString() + ";";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?DType", this.DType ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DYear", this.DYear ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DSerial", this.DSerial ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?DLife", this.DLife ?? "");


                // Succeeds whatever number of rows the WHERE clause matched, including none.
                MySQLClass.cmd1.ExecuteNonQuery();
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
        public bool Delete()
        {
            try
            {
                // Deletes the row for this object's Id; the object keeps its field values
                // afterwards.
                MySQLClass.cmd1.CommandText = " DELETE FROM depreciation " +
                                              " WHERE Id = '" + this.Id.ToString() + "';";

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }
        public static bool DeleteAll()
        {
            try
            {
                // Empties the table in one statement; in MySQL, TRUNCATE commits implicitly and
                // resets the AUTO_INCREMENT counter.
                MySQLClass.cmd1.CommandText = "TRUNCATE TABLE depreciation;";

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Reads only the DType column. It returns an empty string when no row matches or any
        /// exception occurs, so an empty result can also mean a stored empty DType.
        /// </summary>
        public static string RetreiveDepString(string Id)
        {

            string DTypeString = "";
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT DType FROM depreciation WHERE Id = ?Id;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {

                    DTypeString = Reader.GetValue<string>(0);
                    Reader.Close();
                }
                else { Reader.Close(); }

            }
            catch (System.Exception)
            {
                if (Reader != null) { Reader.Close(); }

            }


            return DTypeString;
        }
        /// <summary>
        /// Returns null when no row matches or when any exception occurs.
        /// </summary>
        public static Depreciation StaticRetreiveItemMAcc(string Id)
        {

            Depreciation deprec = null;
            MySqlDataReader Reader = null;
            try
            {
                MySQLClass.cmd1.CommandText = " SELECT * FROM depreciation WHERE Id = ?Id LIMIT 1;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);

                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.Read())
                {
                    deprec = new Depreciation();
                    // The index i advances after each read, so columns 0 to 4 map to Id, DType,
                    // DYear, DSerial and DLife.
                    int i = 0;
                    deprec.Id = Reader.GetInt64(i++);
                    deprec.DType = Reader.GetValue<string>(i++);
                    deprec.DYear = Reader.GetValue<string>(i++);
                    deprec.DSerial = Reader.GetValue<string>(i++);
                    deprec.DLife = Reader.GetValue<string>(i++);
                    Reader.Close();
                }
                else { Reader.Close(); }

            }
            catch (System.Exception)
            {
                if (Reader != null) { Reader.Close(); }

            }


            return deprec;
        }
        public static List<Depreciation> AllDepreciation()
        {
            List<Depreciation> Items = new List<Depreciation>();
            // Rows come back in ascending id order; exceptions propagate because nothing here
            // catches them.
            MySQLClass.cmd1.CommandText = "SELECT * FROM depreciation ORDER BY id;";
            MySQLClass.cmd1.Parameters.Clear();

            MySqlDataReader read = MySQLClass.cmd1.ExecuteReader();
            while (read.Read())
            {
                Depreciation item = new Depreciation();
                item.Id = read.GetInt64(0);
                item.DType = read.GetValue<string>(1);
                item.DYear = read.GetValue<string>(2);
                item.DSerial = read.GetValue<string>(3);
                item.DLife = read.GetValue<string>(4);
                Items.Add(item);
            }
            read.Close();
            return Items;
        }
    }

}
