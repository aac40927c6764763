/*
 * Writes one row to the invoicesdata table: an invoice id, a line number, a type string and nine
 * free text columns, data1 to data9. The insert runs on the caller's command or on the shared
 * MySQLClass.cmd1, and its success is reported as a bool. No query logging happens here.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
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
        /// Returns true after the row is written and false on a MySqlException; other exceptions
        /// reach the caller.
        /// </summary>
        public bool insert(MySqlCommand cmd1 = null)
        {
            try
            {

                if (cmd1 == null) cmd1 = MySQLClass.cmd1;
                cmd1.CommandText = " INSERT INTO invoicesdata (theInvoiceId, DetId, IType, data1, data2, data3, data4,data5,data6,data7,data8, data9)"
               + " VALUES (?theInvoiceId, ?DetId, ?IType, ?data1, ?data2, ?data3, ?data4,?data5,?data6,?data7,?data8, ?data9);";

                // The text is replaced before the parameters are cleared, so the command never
                // runs with leftover parameters, since execution happens only after all twelve are
                // added.
                cmd1.Parameters.Clear();
                cmd1.Parameters.Add("?theInvoiceId", MySqlDbType.VarChar).Value = theInvoiceId;
                // The int DetId is sent with the VarChar type, like every other column here.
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
    }
}
