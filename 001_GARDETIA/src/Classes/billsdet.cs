/*
 * Reads and writes installment rows in billsdet, each tied to a bill by theId, through the shared
 * MySQLClass.cmd1. insert stores a row and takes the generated DetId. update and delete find the
 * row by both theId and DetId, and staticRetreiveBill lists all rows of one bill.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GARDETIA.Classes
{
    public class BillsDet
    {
        public Int64 theId { get; set; }
        public int DetId { get; set; }
        public double COST { get; set; }
        public DateTime PDate { get; set; }
        public string PStatus { get; set; }

        /// <summary>
        /// A new installment starts with status N, the same value delete writes, and with the
        /// current date as its due date.
        /// </summary>
        public BillsDet()
        {
            this.PDate = DateTime.Now;
            this.PStatus = "N";
            this.COST = 0;
        }

        public bool insert()
        {
            try
            {
                // COST is written with the invariant culture, so the decimal separator is a dot. PDate
                // keeps only its date.
                MySQLClass.cmd1.CommandText = " INSERT INTO billsdet (theId,COST,PDate,PStatus) " +
                    "VALUES ('" + this.theId.ToString() + "', '" + this.COST.ToString(CultureInfo.InvariantCulture) + "', '" + this.PDate.ToString(HelperVars.DateOnlyFormat) + "', ?PStatus);";

                // The key returned by LAST_INSERT_ID becomes DetId. theId must already hold the
                // bill's Id, because it is written exactly as given.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?PStatus", this.PStatus));
                this.DetId = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }

        public bool update()
        {
            try
            {
                // The row is chosen by both theId and DetId. If they match no row, nothing changes
                // and true is still returned.
                MySQLClass.cmd1.CommandText = " UPDATE billsdet SET  COST = '" + this.COST.ToString(CultureInfo.InvariantCulture) + "',  PDate = '" + this.PDate.ToString(HelperVars.DateOnlyFormat) + "',  PStatus = ?PStatus  WHERE theId = '" + this.theId.ToString() + "' AND detid = '" + this.DetId.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?PStatus", this.PStatus));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }
        public bool delete()
        {
            try
            {
                // Sets PStatus to N instead of removing the row, and copies that value into the
                // object only after the statement succeeds.
                MySQLClass.cmd1.CommandText = " UPDATE billsdet SET  PStatus = 'N'  WHERE theId = '" + this.theId.ToString() + "' AND detid = '" + this.DetId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.PStatus = "N";
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }

        /// <summary>
        /// Returns every installment of the bill with the given Id, in the order the server sends
        /// them, or an empty list when there are none. Columns are read by position: theId, DetId,
        /// COST, PDate, PStatus.
        /// </summary>
        public static List<BillsDet> staticRetreiveBill(string ID)
        {
            List<BillsDet> bills = new List<BillsDet>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM billsdet WHERE theId = ?ID;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            BillsDet bill = null;
            while (dr.Read())
            {
                bill = new BillsDet();
                bill.theId = dr.GetInt64(0);
                bill.DetId = dr.GetInt32(1);
                bill.COST = dr.GetDouble(2);
                bill.PDate = dr.GetDateTime(3);
                bill.PStatus = dr.GetValue<string>(4);
                bills.Add(bill);
            }
            dr.Close();
            return bills;
        }
    }
}
