/*
 * Holds one row of the moneyrent table, the money figures tied to a car rent through CarRentId,
 * and moves it to and from MySQL through the shared command MySQLClass.cmd1. insert creates the
 * row and stores the generated key in ID. update and delete act on the row whose key is ID, so ID
 * must first be set by insert or by RetrieveMoneyRent. The write methods return false on a
 * MySqlException and true otherwise.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Globalization;

namespace GARDETIA.Classes
{
    class MoneyRent
    {
        public long ID { set; get; }
        public double InsteadOfRenting { set; get; }
        public double InsteadKM { set; get; }
        public double Damage { set; get; }
        public double Discount { set; get; }
        public double TotBeforeVat { set; get; }
        public double Vat { set; get; }
        public long CarRentId { set; get; }
        /// <summary>
        /// A new object has every amount at zero; ID and CarRentId stay at their default of 0 until
        /// insert or RetrieveMoneyRent sets them.
        /// </summary>
        public MoneyRent()
        {
            TotBeforeVat = Vat = Discount = Damage = InsteadKM = InsteadOfRenting = 0;
        }

        public bool insert()
        {
            try
            {
                // Doubles are written with the invariant culture, so the text sent does not
                // depend on the machine's decimal separator.
                MySQLClass.cmd1.CommandText =

                    " INSERT INTO moneyrent (InsteadOfRenting,InsteadKM,Damage,Discount,TotBeforeVat,Vat,CarRentId) VALUES " +
                    "('" + InsteadOfRenting.ToString(CultureInfo.InvariantCulture) + "', '" + InsteadKM.ToString(CultureInfo.InvariantCulture) + "', '" + Damage.ToString(CultureInfo.InvariantCulture) + "', '" + Discount.ToString(CultureInfo.InvariantCulture) + "', '" + TotBeforeVat.ToString(CultureInfo.InvariantCulture) + "', '" + Vat.ToString(CultureInfo.InvariantCulture) + "', '" + CarRentId.ToString() + "');";
                // The appended SELECT runs in the same batch, so ExecuteScalar returns the key
                // MySQL generated for this INSERT.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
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
                // Every column is rewritten from the current properties, and the row is found by
                // ID; true means the statement ran, not that a row changed.
                MySQLClass.cmd1.CommandText = " UPDATE moneyrent SET " +
                    " InsteadOfRenting = '" + InsteadOfRenting.ToString(CultureInfo.InvariantCulture) + "', " +
                    " InsteadKM = '" + InsteadKM.ToString(CultureInfo.InvariantCulture) + "', " +
                    " Damage = '" + Damage.ToString(CultureInfo.InvariantCulture) + "', " +
                    " Discount = '" + Discount.ToString(CultureInfo.InvariantCulture) + "', " +
                    " TotBeforeVat = '" + TotBeforeVat.ToString(CultureInfo.InvariantCulture) + "', " +
                    " Vat = '" + Vat.ToString(CultureInfo.InvariantCulture) + "', " +
                    " CarRentId = '" + CarRentId.ToString() + "' " +
                    " WHERE ID = '" + ID.ToString() + "';";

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
                MySQLClass.cmd1.CommandText = "DELETE FROM moneyrent WHERE ID = '" + ID.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Loads the first row whose CarRentId equals the given text into this object. If no row
        /// matches, every property keeps its earlier value; an error while reading fields is
        /// swallowed and may leave the object partly filled. Fields are read by position, so the
        /// table's columns must come in the order ID, InsteadOfRenting, InsteadKM, Damage,
        /// Discount, TotBeforeVat, Vat, CarRentId.
        /// </summary>
        public void RetrieveMoneyRent(string IDString)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM moneyrent WHERE CarRentId = @CarRentId;";
            MySQLClass.cmd1.Parameters.AddWithValue("@CarRentId", IDString);
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (dr.Read())
                {
                    ID = dr.GetInt64(0);
                    InsteadOfRenting = dr.GetDouble(1);
                    InsteadKM = dr.GetDouble(2);
                    Damage = dr.GetDouble(3);
                    Discount = dr.GetDouble(4);
                    TotBeforeVat = dr.GetDouble(5);
                    Vat = dr.GetDouble(6);
                    CarRentId = dr.GetInt64(7);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The reader is closed in finally because cmd1's connection cannot run another
                // command while a reader on it is open.
                dr.Close();
            }
        }
    }
}
