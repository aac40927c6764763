/*
 * Maps tax definitions in the taxes table, each with a type, a value kept as text and an account,
 * and answers existence checks against taxes and invoices. Most methods use the shared command
 * Database.MySQLClass.cmd1, while insert, retreiveTax and AllTaxes accept another MySqlCommand and
 * fall back to the shared one on null. Full rows are read by column name, so table column order
 * does not matter here. Removal is soft via isActive; AllTaxes returns only active rows, while
 * retreiveTax, allTaxes and FirstTax do not filter on it.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using Microsoft.VisualBasic;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    public class Taxes
    {
        /// <summary>
        /// Stored in the TaxType column as its integer value and cast back on read. An integer
        /// outside 0 to 3 still casts, giving an unnamed enum value.
        /// </summary>
        public enum Type
        {
            accTaxesInclusive = 0,
            accTaxesExclusive = 1,
            ItemCostInclusive = 2,
            ItemCostExclusive = 3
        }
        public int TaxId { get; set; }
        public string TaxString { get; set; }
        public Type TaxType { get; set; }
        public string TaxDesc { get; set; }
        public string TaxValue { get; set; }
        public string AccountId { get; set; }
        public char isActive { get; set; }

        /// <summary>
        /// TaxValue is left null and TaxType keeps its default, accTaxesInclusive.
        /// </summary>
        public Taxes()
        {
            this.isActive = 'Y';
            this.TaxString = "";
            this.TaxDesc = "";
            this.AccountId = "0";
        }

        /// <summary>
        /// A passed command lets the insert run on something other than the shared command. Any
        /// exception, not only MySqlException, is swallowed and reported as false.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null)
        {
            try
            {
                if (cmd1 == null)
                    cmd1 = Database.MySQLClass.cmd1;
                cmd1.CommandText =
                    " INSERT INTO taxes (TaxId,TaxString,TaxType,TaxDesc,TaxValue,AccountId,isActive) " +
                    "VALUES (?TaxId,?TaxString,?TaxType,?TaxDesc,?TaxValue,?AccountId,?isActive);";

                cmd1.Parameters.Clear();

                // TaxId is sent explicitly in the INSERT and afterwards replaced by what
                // LAST_INSERT_ID returns.
                cmd1.Parameters.Add("?TaxId", MySqlDbType.Int32).Value = this.TaxId;
                cmd1.Parameters.Add("?TaxDesc", MySqlDbType.Text).Value = this.TaxDesc;
                cmd1.Parameters.Add("?TaxString", MySqlDbType.VarChar).Value = this.TaxString;
                cmd1.Parameters.Add("?TaxType", MySqlDbType.Int32).Value = this.TaxType;
                cmd1.Parameters.Add("?TaxValue", MySqlDbType.VarChar).Value = this.TaxValue;
                cmd1.Parameters.Add("?AccountId", MySqlDbType.VarChar).Value = this.AccountId;
                cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = this.isActive;
                cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.TaxId = Convert.ToInt32(cmd1.ExecuteScalar());
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool update()
        {
            try
            {
                // Overwrites every column except TaxId for the row matching TaxId; here the WHERE
                // value is also bound as a parameter.
                Database.MySQLClass.cmd1.CommandText =
                    " UPDATE taxes SET " +
                    " TaxString = ?TaxString, TaxType = ?TaxType, TaxDesc = ?TaxDesc, TaxValue = ?TaxValue, AccountId = ?AccountId, isActive = ?isActive " +
                    " WHERE TaxId = ?TaxId;";

                Database.MySQLClass.cmd1.Parameters.Clear();

                Database.MySQLClass.cmd1.Parameters.Add("?TaxId", MySqlDbType.Int32).Value = this.TaxId;
                Database.MySQLClass.cmd1.Parameters.Add("?TaxDesc", MySqlDbType.Text).Value = this.TaxDesc;
                Database.MySQLClass.cmd1.Parameters.Add("?TaxString", MySqlDbType.VarChar).Value = this.TaxString;
                Database.MySQLClass.cmd1.Parameters.Add("?TaxType", MySqlDbType.Int32).Value = this.TaxType;
                Database.MySQLClass.cmd1.Parameters.Add("?TaxValue", MySqlDbType.VarChar).Value = this.TaxValue;
                Database.MySQLClass.cmd1.Parameters.Add("?AccountId", MySqlDbType.VarChar).Value = this.AccountId;
                Database.MySQLClass.cmd1.Parameters.Add("?isActive", MySqlDbType.VarChar).Value = this.isActive;
                Database.MySQLClass.cmd1.ExecuteNonQuery(); return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// With no WHERE clause, every tax row, active or not, gets the same AccountId.
        /// </summary>
        public static bool updateAll(string AccountId)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                    " UPDATE taxes SET " +
                    " accountid = ?AccountId;";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?AccountId", AccountId);

                Database.MySQLClass.cmd1.ExecuteNonQuery(); 
                return true;
            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Without a try/catch, a database error propagates instead of returning false. On success
        /// the object is marked 'N' as well.
        /// </summary>
        public bool delete()
        {
            Database.MySQLClass.cmd1.CommandText =
                    " UPDATE taxes SET " +
                    " isActive = 'N' " +
                    " WHERE TaxId = '" + this.TaxId.ToString() + "';";

            Database.MySQLClass.cmd1.ExecuteNonQuery();
            this.isActive = 'N';
            return true;
        }

        /// <summary>
        /// Without a type, returns the row with this TaxId or null. With a type, rows of that
        /// TaxType also match, and ORDER BY (TaxId = ?ID) DESC ranks the exact id first. For ID 5
        /// and type "1", tax 5 is returned if it exists, otherwise some row with TaxType 1.
        /// Inactive rows are not excluded.
        /// </summary>
        public static Taxes retreiveTax(int ID, string type = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = Database.MySQLClass.cmd1;
            Taxes HR = null;
            cmd1.CommandText = "SELECT * FROM taxes WHERE TaxId = ?ID " + (String.IsNullOrWhiteSpace(type) ? "" : " OR (taxtype = ?type) ") + " ORDER BY (TaxId = ?ID) DESC LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            if (!String.IsNullOrWhiteSpace(type))
                cmd1.Parameters.Add(new MySqlParameter("?type", type));
            MySqlDataReader reader = cmd1.ExecuteReader();

            if (reader.Read())
            {
                HR = new Taxes();

                HR.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                // as string yields null for a DBNull value instead of throwing.
                HR.TaxDesc = reader["TaxDesc"] as string;
                HR.TaxString = reader["TaxString"] as string;
                HR.TaxType = (Type)reader.GetInt32(reader.GetOrdinal("TaxType"));
                HR.TaxValue = reader["TaxValue"] as string;
                HR.AccountId = reader["AccountId"] as string;
                HR.isActive = reader.GetChar(reader.GetOrdinal("isActive"));
            }
            reader.Close();
            return HR;

        }

        /// <summary>
        /// Returns null, not an empty list, when the table has no rows. Otherwise it returns one id
        /// + SEP + name string per tax, inactive ones included, in ascending TaxId.
        /// </summary>
        public static List<string> allTaxes()
        {
            List<string> allTaxes = null;
            Database.MySQLClass.cmd1.CommandText = " SELECT TaxId, TaxString FROM taxes ORDER BY TaxId ASC;";
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            if (reader.HasRows)
                allTaxes = new List<string>();
            while (reader.Read())
            {
                allTaxes.Add(reader.GetValue<string>(0) + Global.HelperVars.SEP + reader.GetValue<string>(1));
            }
            reader.Close();
            return allTaxes;
        }
        /// <summary>
        /// Returns the TaxValue of the lowest TaxId regardless of isActive, or "16%" when the table
        /// is empty.
        /// </summary>
        public static string FirstTax() {
            var tax = "16%";
            Database.MySQLClass.cmd1.CommandText = " SELECT TaxValue FROM taxes ORDER BY TaxId ASC limit 1;";
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            if (reader.Read())
            {
                tax = reader.GetValue<string>(0); 
            }
            reader.Close();
            return tax;
        }
        /// <summary>
        /// With AddNothing the list starts with a placeholder whose TaxId is -1 and isActive 'N',
        /// so callers can detect it by the negative id. The remaining entries are active rows in
        /// whatever order MySQL returns, with isActive set to 'Y' because the query admits only
        /// such rows.
        /// </summary>
        public static List<Taxes> AllTaxes(bool AddNothing = false, MySqlCommand cmd = null)
        {
            if (cmd == null)
                cmd = Database.MySQLClass.cmd1;
            List<Taxes> allTaxes = new List<Taxes>();

            if (AddNothing == true)
            {
                Taxes nothing = new Taxes();
                nothing.TaxId = -1;
                nothing.TaxDesc = "";
                nothing.TaxString = "لا يوجد";
                nothing.TaxValue = "";
                nothing.AccountId = "";
                nothing.isActive = 'N';
                allTaxes.Add(nothing);
            }

            cmd.CommandText = "SELECT * FROM taxes WHERE isActive = 'Y';";
            MySqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                Taxes objTax = new Taxes();
                objTax.TaxId = reader.GetInt32(reader.GetOrdinal("TaxId"));
                objTax.TaxDesc = reader["TaxDesc"] as string;
                objTax.TaxString = reader["TaxString"] as string;
                objTax.TaxType = (Type)reader.GetInt32(reader.GetOrdinal("TaxType"));
                objTax.TaxValue = reader["TaxValue"] as string;
                objTax.AccountId = reader["AccountId"] as string;
                objTax.isActive = 'Y';
                allTaxes.Add(objTax);
            }
            reader.Close();
            return allTaxes;
        }

        /// <summary>
        /// True only when some invoice references this TaxId. False covers both an unused tax and a
        /// query that threw MySqlException.
        /// </summary>
        public static bool CheckExistForTaxIn(string TaxId)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                         "SELECT EXISTS(SELECT 1 FROM invoices WHERE TaxId = ?TaxId)";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TaxId", TaxId);
                MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    // EXISTS yields a single row holding 1 or 0.
                    int tag = reader.GetInt32(0);
                    reader.Close();

                    if (tag == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
        /// <summary>
        /// Runs REPAIR TABLE on taxes and ignores any failure, so callers get no signal whether it
        /// worked.
        /// </summary>
        public static void Repair()
        {
            
            try
            {
                Database.MySQLClass.cmd1.CommandText = "REPAIR TABLE taxes;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        /// <summary>
        /// The same value is compared with both TaxId and TaxString, so "3" counts as existing if
        /// tax 3 exists or a tax is named "3". A query that throws MySqlException also gives false.
        /// </summary>
        public static bool CheckExist(string TaxId)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                         "SELECT EXISTS(SELECT 1 FROM taxes WHERE TaxId = ?TaxId OR TaxString = ?TaxId)";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TaxId", TaxId);
                MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    int tag = reader.GetInt32(0);
                    reader.Close();

                    if (tag == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
    }
}
