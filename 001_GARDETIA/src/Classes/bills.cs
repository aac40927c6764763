/*
 * Stores bills in the bills table and lists their installments from billsdet, using the shared
 * command MySQLClass.cmd1. A Bills object carries one row: insert adds it and takes the generated
 * Id, update rewrites it, and delete only sets BStatus to N, so the row stays in the table. Two
 * readers load a bill by Id, one into the current object and one into a new object. DTAllBills
 * joins bills with billsdet into a table of installment rows, filtered by due date, status and,
 * optionally, account.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Globalization;
using System.Linq;

namespace GARDETIA.Classes
{
    public class Bills
    {
        /// <summary>
        /// Id is 0 until insert stores the row and copies the generated key here.
        /// </summary>
        public Int64 Id { get; set; }
        public string AccId { get; set; }
        public string DevType { get; set; }
        public DateTime BuyDate { get; set; }
        public string Tel1 { get; set; }
        public string DevSource { get; set; }
        public double Price { get; set; }
        public double FPay { get; set; }
        public int NumOfMonths { get; set; }

        /// <summary>
        /// BStatus is Y on a new bill and set to N by delete. DTAllBills returns only rows with the
        /// requested status.
        /// </summary>
        public string BStatus { get; set; }

        public Bills()
        {
            this.AccId = "";
            this.DevType = "";
            this.BuyDate = DateTime.Now;
            this.Tel1 = "";
            this.DevSource = "";
            // The chained assignment sets the int NumOfMonths first, then converts that 0 to
            // double for FPay and Price.
            this.Price = this.FPay = this.NumOfMonths = 0;
            this.BStatus = "Y";
        }

        public bool insert()
        {
            try
            {
                // BuyDate is written as a date only, so the time part of DateTime.Now is dropped.
                // The doubles use ToString() with the invariant culture, so the decimal separator
                // is always a point, which MySQL reads correctly.
                MySQLClass.cmd1.CommandText = " INSERT INTO bills (AccId,DevType,BuyDate,Tel1,DevSource,Price,FPay,NumOfMonths,BStatus) " +
                    "VALUES (?AccId, ?DevType, '" + this.BuyDate.ToString(HelperVars.DateOnlyFormat) + "', ?Tel1, ?DevSource, '" + this.Price.ToString(CultureInfo.InvariantCulture) + "', '"
                    + this.FPay.ToString(CultureInfo.InvariantCulture) + "', '" + this.NumOfMonths.ToString() + "', ?BStatus);";

                // The INSERT returns no result set, so ExecuteScalar returns the new key from this
                // SELECT, and Id is set from it.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", this.AccId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DevType", this.DevType));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Tel1", this.Tel1));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DevSource", this.DevSource));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BStatus", this.BStatus));
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }

        public bool update()
        {
            try
            {
                // Rewrites every column of the row with this Id, using the same date and number
                // formats as insert so that stored values keep one form.
                MySQLClass.cmd1.CommandText = " UPDATE bills SET  AccId = ?AccId,  DevType = ?DevType,  BuyDate = '" +
                    this.BuyDate.ToString(HelperVars.DateOnlyFormat) + "',  Tel1 = ?Tel1,  DevSource = ?DevSource" +
                    ",  Price = '" + this.Price.ToString(CultureInfo.InvariantCulture) + "',  FPay = '" + this.FPay.ToString(CultureInfo.InvariantCulture) + "',  NumOfMonths = '" + this.NumOfMonths.ToString() + "',  BStatus = ?BStatus  WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", this.AccId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DevType", this.DevType));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Tel1", this.Tel1));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?DevSource", this.DevSource));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?BStatus", this.BStatus));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }

        /// <summary>
        /// Marks the bill as removed by setting bstatus to N instead of deleting the row. The
        /// object's BStatus changes only after the statement succeeds.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE bills SET  bstatus = 'N'  WHERE Id = '" + this.Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.BStatus = "N";
                return true;
            }
            catch (MySqlException k) { }
            return false;
        }

        /// <summary>
        /// Loads the bill with the given Id into this object. If no row matches, every property
        /// keeps its previous value. Columns are read by position, so the table must keep the order
        /// Id, AccId, DevType, BuyDate, Tel1, DevSource, Price, FPay, NumOfMonths, BStatus.
        /// </summary>
        public void retreiveBill(string ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM bills WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

            if (dr.Read())
            {
                Id = dr.GetInt64(0);
                AccId = dr.GetValue<string>(1);
                DevType = dr.GetValue<string>(2);
                BuyDate = dr.GetDateTime(3);
                Tel1 = dr.GetValue<string>(4);
                DevSource = dr.GetValue<string>(5);
                Price = dr.GetDouble(6);
                FPay = dr.GetDouble(7);
                NumOfMonths = dr.GetInt32(8);
                BStatus = dr.GetValue<string>(9);
            }
            dr.Close();
        }

        /// <summary>
        /// Does the same read as retreiveBill, but into a new object, and returns null when no row
        /// matches.
        /// </summary>
        public static Bills staticRetreiveBill(string ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM bills WHERE Id = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            Bills bill = null;
            if (dr.Read())
            {
                bill = new Bills();
                bill.Id = dr.GetInt64(0);
                bill.AccId = dr.GetValue<string>(1);
                bill.DevType = dr.GetValue<string>(2);
                bill.BuyDate = dr.GetDateTime(3);
                bill.Tel1 = dr.GetValue<string>(4);
                bill.DevSource = dr.GetValue<string>(5);
                bill.Price = dr.GetDouble(6);
                bill.FPay = dr.GetDouble(7);
                bill.NumOfMonths = dr.GetInt32(8);
                bill.BStatus = dr.GetValue<string>(9);
            }
            dr.Close();
            return bill;
        }

        public static DataTable DTAllBills(string AccId, string status, string from, string to)
        {
            // Each result row is one installment, because billsdet rows are joined to their bill
            // by id = theid; a bill with three installments yields three rows. The cross join with
            // (SELECT @row := 0) resets the user variable, so the numbering column starts again on
            // each call. The account name comes from a subquery on accounts.
            MySQLClass.cmd1.CommandText = " Select id,(@row:=@row+1) AS 'الرقم'" +
            $",(SELECT AccountString FROM accounts WHERE accountid = accid) as 'اسم الزبون'" +
            $",COST AS 'القيمة',DATE_FORMAT(pdate, '%Y-%m-%d') as 'ت. الإستحقاق',DATE_FORMAT(BuyDate, '%Y-%m-%d') as 'تاريخ الشراء',Tel1 AS 'رقم الجوال',DevType AS 'نوع الجهاز',NumOfMonths AS 'عدد الأشهر' " + Environment.NewLine +
            $" FROM Bills JOIN billsdet ON id = theid,(SELECT @row := 0) r " + Environment.NewLine +
            $" WHERE DATE(pdate) BETWEEN DATE(?from) AND DATE(?to) AND BSTATUS = ?status " + Environment.NewLine +
            $"{(string.IsNullOrWhiteSpace(AccId) ? "" : " AND AccId = ?AccId ")}" + Environment.NewLine +
            $" ORDER BY pdate;";
            MySQLClass.cmd1.Parameters.Clear();
            // Both from and to are compared by date only and both ends are inclusive, so passing
            // the same day for from and to selects that single day.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?from", from));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?to", to));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?status", status));
            // ?AccId is always bound, but the AccId condition is added to the text only when AccId
            // is not blank, so a blank value lists every account.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AccId", AccId));
            DataTable dt = new DataTable();
            // Any error is swallowed, and the caller gets the DataTable as far as it was filled,
            // which may be empty.
            try
            {
                MySqlDataAdapter da = new MySqlDataAdapter(MySQLClass.cmd1);
                da.Fill(dt);
            }
            catch
            {

            }

            return dt;
        }
    }
}
