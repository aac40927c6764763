/*
 * Stores and reads rows of the policereport table: a dated record with account name, identity,
 * address, phone number and item text. insert, update and delete act on one instance through
 * MySQLClass.cmd1, and insert takes the new Id from LAST_INSERT_ID. The static methods list one
 * day's reports as objects or return a date-range table with columns C1 to C6. Text fields are
 * passed as parameters, while InvoiceDate is written into the SQL text using
 * HelperVars.DateOnlyFormat.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class PoliceReport
    {
        public Int64 Id { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string AccountString { get; set; }
        public string Identity { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Items { get; set; }
        /// <summary>
        /// A new report is dated now and has empty text fields; Id stays 0 until insert or a
        /// retrieve sets it.
        /// </summary>
        public PoliceReport()
        {
            this.InvoiceDate = System.DateTime.Now;
            this.AccountString = "";
            this.Identity = "";
            this.Address = "";
            this.PhoneNumber = "";
            this.Items = "";
        }

        /// <summary>
        /// Sends the insert and LAST_INSERT_ID in one batch. On success Id holds the new key; on
        /// MySqlException the method returns false and Id is unchanged.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                @" INSERT INTO policereport (InvoiceDate,AccountString,Identity,Address,PhoneNumber,Items) VALUES ('" + this.InvoiceDate.ToString(HelperVars.DateOnlyFormat) + "', ?AccountString, ?Identity, ?Address, ?PhoneNumber, ?Items);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountString", this.AccountString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Identity", this.Identity));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Address", this.Address));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?PhoneNumber", this.PhoneNumber));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Items", this.Items));
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());


                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Rewrites every column of the row with this Id. A nonexistent Id still returns true,
        /// because zero affected rows is not treated as an error.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                @" UPDATE policereport SET  InvoiceDate = '" + this.InvoiceDate.ToString(HelperVars.DateOnlyFormat) + "',  AccountString = ?AccountString,  Identity = ?Identity,  Address = ?Address,  PhoneNumber = ?PhoneNumber,  Items = ?Items  WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccountString", this.AccountString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Identity", this.Identity));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Address", this.Address));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?PhoneNumber", this.PhoneNumber));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Items", this.Items));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Removes the row permanently, unlike the soft delete in Places.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                @" DELETE FROM policereport  WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Loads the report with this ID by column positions 1 to 6, taking Id from the argument
        /// instead of column 0. If no row matches, the instance keeps its existing values.
        /// Exceptions are not caught here.
        /// </summary>
        public void retreivePoliceReportTemplates(Int64 ID)
        {
            MySQLClass.cmd1.CommandText = @"SELECT * FROM policereport WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();

            MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            if (databaseReader.Read())
            {
                this.Id = ID;
                this.InvoiceDate = databaseReader.GetDateTime(1);
                this.AccountString = databaseReader.GetValue<string>(2);
                this.Identity = databaseReader.GetValue<string>(3);
                this.Address = databaseReader.GetValue<string>(4);
                this.PhoneNumber = databaseReader.GetValue<string>(5);
                this.Items = databaseReader.GetValue<string>(6);
            }
            databaseReader.Close();

        }

        /// <summary>
        /// Returns every report dated on the given day. Any failure is caught and yields the rows
        /// read up to that point, possibly none, and the reader is closed in finally.
        /// </summary>
        public static List<PoliceReport> AllPoliceReport(string date)
        {
            List<PoliceReport> list = new List<PoliceReport>();
            PoliceReport Obj = null;
            MySql.Data.MySqlClient.MySqlDataReader databaseReader = null;
            MySQLClass.cmd1.CommandText = @"SELECT * FROM policereport where DATE(InvoiceDate) = DATE(?date);";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?date", date));

            try
            {
                databaseReader = MySQLClass.cmd1.ExecuteReader();
                while (databaseReader.Read())
                {
                    Obj = new PoliceReport();
                    Obj.Id = databaseReader.GetInt64(0);
                    Obj.InvoiceDate = databaseReader.GetDateTime(1);
                    Obj.AccountString = databaseReader.GetValue<string>(2);
                    Obj.Identity = databaseReader.GetValue<string>(3);
                    Obj.Address = databaseReader.GetValue<string>(4);
                    Obj.PhoneNumber = databaseReader.GetValue<string>(5);
                    Obj.Items = databaseReader.GetValue<string>(6);
                    list.Add(Obj);
                }

            }
            catch
            { }
            finally
            {
                databaseReader?.Close();
            }
            return list;
        }

        /// <summary>
        /// Returns a table of reports in an inclusive day range, oldest first. C1 holds the date as
        /// text and C2 to C6 hold the remaining fields.
        /// </summary>
        public static System.Data.DataTable GoldInvoices(string from, string to)
        {
            MySQLClass.cmd1.CommandText =
                @" SELECT DATE_FORMAT(invoicedate,'%Y-%m-%d') AS 'C1',AccountString AS 'C2',Identity AS 'C3',Address AS 'C4',PhoneNumber AS 'C5',Items AS 'C6' " + Environment.NewLine +
                @" FROM policereport " +
                @" WHERE DATE(invoicedate) BETWEEN DATE(?from) AND DATE(?to) " + Environment.NewLine +
                @" ORDER BY invoicedate ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?from", from));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?to", to));

            // The adapter runs cmd1 and copies the result rows into resultDT.
            MySql.Data.MySqlClient.MySqlDataAdapter mySqlDataAdapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
            System.Data.DataTable resultDT = new System.Data.DataTable();
            mySqlDataAdapter.Fill(resultDT);

            return resultDT;
        }





    }
}
