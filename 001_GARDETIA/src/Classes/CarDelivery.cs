/*
 * Keeps one cardelivery row per object, holding the Net, Receiving and Delivery texts for a car
 * rental identified by CarRentId. insert and update bind the three texts as parameters and send
 * null as an empty string, while ID and CarRentId are written into the SQL as quoted text. Every
 * method runs on the shared MySQLClass.cmd1, so insert and update clear its parameter list both
 * before use and in finally, which keeps one call's parameters out of the next command. A
 * MySqlException comes back as false, while RetrieveCarDelivery fills the object from the first
 * row found for a rental.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Security.Cryptography;

namespace GARDETIA.Classes
{
    public class CarDelivery
    {
        public long ID { get; set; }
        public string Net { get; set; }
        public string Receiving { get; set; }
        public string Delivery { get; set; }
        public long CarRentId { get; set; }
        public CarDelivery()
        {
            // Starts the three texts as empty strings rather than null.
            Receiving = this.Delivery = "";
            Net = "";
        }


        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO cardelivery (Net,Receiving,Delivery,CarRentId) VALUES (@Net, @Receiving, @Delivery, '" + CarRentId.ToString() + "');";
                // Batched with the insert so that ExecuteScalar returns the key the database gives
                // the new row, which is stored in ID.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@Net", Net ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Receiving", Receiving ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Delivery", this.Delivery ?? "");
                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException e)
            {
            }
            finally
            {
                MySQLClass.cmd1.Parameters.Clear();
            }
            return false;
        }
        public bool update()
        {

            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // Overwrites all columns of the row whose ID matches, CarRentId included; zero
                // matching rows is not an error and still returns true.
                MySQLClass.cmd1.CommandText = " UPDATE cardelivery SET " +
                                                           " Net = @Net" +
                                                           "," + "  Receiving = @Receiving" +
                                                           "," + "  Delivery = @Delivery" +
                                                           "," + "  CarRentId = '" + CarRentId.ToString() +
                                                           "' " + " WHERE ID = '" + ID.ToString() + "';";
                MySQLClass.cmd1.Parameters.AddWithValue("@Net", Net ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Receiving", Receiving ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Delivery", this.Delivery ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException e)
            {
            }
            finally
            {
                MySQLClass.cmd1.Parameters.Clear();
            }
            return false;

        }
        public bool delete()
        {
            try
            {
                // Removes the row by this object's ID and leaves the object's fields as they were.
                MySQLClass.cmd1.CommandText = "DELETE FROM cardelivery WHERE ID = '" + ID.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }


        /// <summary>
        /// Looks up by rental id, not by ID; only the first matching row is read, and when none
        /// matches the object keeps its current values.
        /// </summary>
        public void RetrieveCarDelivery(string IDString)
        {

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM cardelivery WHERE CarRentId = @CarRentId;";
            MySQLClass.cmd1.Parameters.AddWithValue("@CarRentId", IDString ?? "");
            MySqlDataReader cardelvoery = MySQLClass.cmd1.ExecuteReader();
            // Cleared right after ExecuteReader, once the command has been sent, so the shared
            // command holds no parameters for the next caller while the reader stays open.
            MySQLClass.cmd1.Parameters.Clear();
            try
            {
                if (cardelvoery.Read())
                {
                    // Column positions follow the table's order as returned by SELECT *: ID, Net,
                    // Receiving, Delivery, CarRentId.
                    ID = cardelvoery.GetInt64(0);
                    this.Net = cardelvoery.GetValue<string>(1);
                    this.Receiving = cardelvoery.GetValue<string>(2);
                    this.Delivery = cardelvoery.GetValue<string>(3);
                    this.CarRentId = cardelvoery.GetInt64(4);

                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Any exception while reading is swallowed, leaving set whatever fields were read
                // before it; the reader is closed either way so the connection can run the next
                // command.
                cardelvoery.Close();
            }

        }





    }
}
