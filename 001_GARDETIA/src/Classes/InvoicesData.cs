using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    /// <summary>
    /// One row of invoicesdata: an invoice id, a detail id, a type tag and nine free-text fields.
    /// What each data field means depends on IType.
    /// </summary>
    public class InvoicesData
    {
        public string theInvoiceId { get; set; }
        public int DetId { get; set; }
        public string IType { get; set; }
        public string data1 { get; set; }
        public string data2 { get; set; }
        public string data3 { get; set; }
        public string data4 { get; set; }
        public string data5 { get; set; }
        public string data6 { get; set; }
        public string data7 { get; set; }
        public string data8 { get; set; }
        public string data9 { get; set; }

        /// <summary>
        /// Every text field starts as "" and DetId as 0. theInvoiceId stays null until it is set,
        /// and a null is sent to the database as-is.
        /// </summary>
        public InvoicesData()
        {
            this.DetId = 0;
            this.IType = "";
            this.data1 = "";
            this.data2 = "";
            this.data3 = "";
            this.data4 = "";
            this.data5 = "";
            this.data6 = "";
            this.data7 = "";
            this.data8 = "";
            this.data9 = "";
        }

        /// <summary>
        /// A MySqlException returns false rather than being thrown. Other exceptions still reach
        /// the caller.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null)
        {
            try
            {

                if (cmd1 == null) cmd1 = MySQLClass.cmd1;
                cmd1.CommandText = " INSERT INTO invoicesdata (theInvoiceId, DetId, IType, data1, data2, data3, data4,data5,data6,data7,data8, data9)"
               + " VALUES (?theInvoiceId, ?DetId, ?IType, ?data1, ?data2, ?data3, ?data4,?data5,?data6,?data7,?data8, ?data9);";

                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?theInvoiceId", MySqlDbType.VarChar).Value = theInvoiceId;
                // DetId is sent as VarChar although it is an int, so the server converts it to the
                // column's type.
                cmd1.Parameters.Add("?DetId", MySqlDbType.VarChar).Value = DetId;   
                cmd1.Parameters.Add("?IType", MySqlDbType.VarChar).Value = IType;
                cmd1.Parameters.Add("?data1", MySqlDbType.VarChar).Value = data1;
                cmd1.Parameters.Add("?data2", MySqlDbType.VarChar).Value = data2;
                cmd1.Parameters.Add("?data3", MySqlDbType.VarChar).Value = data3;
                cmd1.Parameters.Add("?data4", MySqlDbType.VarChar).Value = data4;
                cmd1.Parameters.Add("?data5", MySqlDbType.VarChar).Value = data5;
                cmd1.Parameters.Add("?data6", MySqlDbType.VarChar).Value = data6;
                cmd1.Parameters.Add("?data7", MySqlDbType.VarChar).Value = data7;
                cmd1.Parameters.Add("?data8", MySqlDbType.VarChar).Value = data8;
                cmd1.Parameters.Add("?data9", MySqlDbType.VarChar).Value = data9;

                
                cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// REPLACE deletes any row that clashes on a unique key and then inserts this one. Which
        /// columns count as the key is set by the table, not by this code. Unlike insert, it always
        /// uses the shared cmd1 and logs the statement when Vars.SaveQueries is on.
        /// </summary>
        public bool replace()
        {
            try
            {
                    MySQLClass.cmd1.CommandText = " Replace INTO invoicesdata (theInvoiceId, DetId, IType, data1, data2, data3, data4,data5,data6,data7,data8, data9)"
                   + " VALUES (?theInvoiceId, ?DetId, ?IType, ?data1, ?data2, ?data3, ?data4,?data5,?data6,?data7,?data8, ?data9);";

                    MySQLClass.cmd1.Parameters.Clear();
                    MySQLClass.cmd1.Parameters.Add("?theInvoiceId", MySqlDbType.VarChar).Value = theInvoiceId;
                    MySQLClass.cmd1.Parameters.Add("?DetId", MySqlDbType.VarChar).Value = DetId;   
                    MySQLClass.cmd1.Parameters.Add("?IType", MySqlDbType.VarChar).Value = IType;
                    MySQLClass.cmd1.Parameters.Add("?data1", MySqlDbType.VarChar).Value = data1;
                    MySQLClass.cmd1.Parameters.Add("?data2", MySqlDbType.VarChar).Value = data2;
                    MySQLClass.cmd1.Parameters.Add("?data3", MySqlDbType.VarChar).Value = data3;
                    MySQLClass.cmd1.Parameters.Add("?data4", MySqlDbType.VarChar).Value = data4;
                    MySQLClass.cmd1.Parameters.Add("?data5", MySqlDbType.VarChar).Value = data5;
                    MySQLClass.cmd1.Parameters.Add("?data6", MySqlDbType.VarChar).Value = data6;
                    MySQLClass.cmd1.Parameters.Add("?data7", MySqlDbType.VarChar).Value = data7;
                    MySQLClass.cmd1.Parameters.Add("?data8", MySqlDbType.VarChar).Value = data8;
                    MySQLClass.cmd1.Parameters.Add("?data9", MySqlDbType.VarChar).Value = data9;

                    // The query is logged only after it has run without error, so failed
                    // statements never reach the log.
                    MySQLClass.cmd1.ExecuteNonQuery();
                    if (Vars.SaveQueries)
                    {
                        Functions.SaveLogQueries(MySQLClass.cmd1.CommandText, MySQLClass.cmd1.Parameters);
                    }

                    return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        /// <summary>
        /// Builds the WHERE clause from the first usable filter: invoice plus type, invoice alone,
        /// type alone, then a type prefix. If every argument is null or whitespace the statement
        /// becomes "DELETE FROM invoicesdata;" and removes every row.
        /// </summary>
        public static bool delete(string theinvoice = "" , string itype = "" , string And = "" , MySqlCommand cmd1 = null)
        {
            try
            {

                if (cmd1 == null) cmd1 = MySQLClass.cmd1;
                // Parameters are cleared before the filter is chosen because the command may still
                // hold values from an earlier statement.
                cmd1.Parameters.Clear();
                string cond = ";";
                if ( !string.IsNullOrWhiteSpace(theinvoice) && !string.IsNullOrWhiteSpace(itype) )
                {
                    cond = " WHERE theInvoiceId = ?theInvoiceId AND IType = ?IType;";
                    cmd1.Parameters.AddWithValue("?theInvoiceId", theinvoice);
                    cmd1.Parameters.AddWithValue("?IType", itype);
                }
                else if (!string.IsNullOrWhiteSpace(theinvoice) )
                {
                    cond = " WHERE theInvoiceId = ?theInvoiceId;";
                    cmd1.Parameters.AddWithValue("?theInvoiceId", theinvoice);
                }
                else if (!string.IsNullOrWhiteSpace(itype) )
                {
                    cond = " WHERE IType = ?IType; ";
                    cmd1.Parameters.AddWithValue("?IType", itype);
                }
                else if (!string.IsNullOrWhiteSpace(And) )
                {
                    cond = " WHERE IType LIKE ?And; ";
                    cmd1.Parameters.AddWithValue("?And", And + "%");
                }

                cmd1.CommandText = "DELETE FROM invoicesdata" + cond;
                cmd1.ExecuteNonQuery();
                if (Vars.SaveQueries)
                {
                    Functions.SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
                }
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }



         

        /// <summary>
        /// When detid is null or whitespace, the detid filter and its parameter are both left out
        /// and every row for the invoice and type is returned. The list is empty, not null, when
        /// nothing matches.
        /// </summary>
        public static List<InvoicesData> retreive(string theinvoiceid, string itype, string detid = "")
        {
            MySQLClass.cmd3.CommandText = "SELECT * FROM invoicesdata WHERE theInvoiceId = ?theInvoiceId AND IType = ?IType " + (   string.IsNullOrWhiteSpace(detid) ? ""  : " AND detid = ?detid "     )  +";";
            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.Parameters.AddWithValue("?theInvoiceId", theinvoiceid);
            MySQLClass.cmd3.Parameters.AddWithValue("?IType", itype);
            if (!string.IsNullOrWhiteSpace(detid))
            {
                MySQLClass.cmd3.Parameters.AddWithValue("?detid", detid);
            }
            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();
            List<InvoicesData> List = new List<InvoicesData>();

            while (reader.Read())
            {
                InvoicesData dt = new InvoicesData();
                dt.theInvoiceId = reader.GetValue<string>(0);
                dt.DetId = reader.GetInt32(1);
                dt.IType = reader.GetValue<string>(2);
                dt.data1 = reader.GetValue<string>(3);
                dt.data2 = reader.GetValue<string>(4);
                dt.data3 = reader.GetValue<string>(5);
                dt.data4 = reader.GetValue<string>(6);
                dt.data5 = reader.GetValue<string>(7);
                dt.data6 = reader.GetValue<string>(8);
                dt.data7 = reader.GetValue<string>(9);
                dt.data8 = reader.GetValue<string>(10);
                dt.data9 = reader.GetValue<string>(11);

                List.Add(dt);
            }

            reader.Close();

            return List;
        }
    }
}
