/*
 * Maps rows of the cashdeliveryitems table to objects and back, sending every query through the
 * shared command MySQLClass.cmd1. Each method clears that command's parameters, replaces its text,
 * binds values and executes it, so the methods rely on running one at a time. insert, update and
 * delete return false when MySQL raises an error. The two reading methods copy columns by
 * position: 0 is id, 1 is userid and 2 is itemaccid. The static methods return either a list of
 * objects for one user or a DataTable of display rows for one id or for all rows.
 */
namespace GARDETIA.Classes
{
    using GARDETIA.Classes.Database;
    using GARDETIA.Global;
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary> Class representing the CashdeliveryItems table in the database </summary>
    public class CashDeliveryItems
    {

        public long ID { get; set; }

        public long userid { get; set; }

        public string itemaccid { get; set; }
        /// <summary>
        /// A new object takes the id of UserParameter.CurrentUser and an empty itemaccid rather
        /// than null, so an insert without further setup records the current user.
        /// </summary>
        public CashDeliveryItems()
        {
            userid = UserParameter.CurrentUser.UserId;
            itemaccid = "";
        }

        /// <summary> inserts the current CashDeliveryItems object state into the CashdeliveryItems table /// </summary> ///
        /// <returns>returns a boolean value indicating success or failure /// </returns>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO cashdeliveryitems (itemaccid,userid) VALUES (@itemaccid, @userid);";
                // The appended SELECT LAST_INSERT_ID() runs in the same command, so ExecuteScalar
                // returns the new row's auto id, which is stored in ID; if the insert creates row
                // 42, ID becomes 42.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@itemaccid", itemaccid ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@userid", userid.ToString());
                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }

            // Only MySqlException is caught here, so any other exception reaches the caller
            // instead of producing false.
            return false;
        }

        /// <summary> Updates the table row ID ='ID' with the current CashDeliveryItems object state /// </summary> ///
        /// <returns>returns a boolean value indicating success or failure /// </returns>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // userid is written too, so changing userid on the object moves the row to that
                // user. The affected-row count is ignored, so an ID that matches no row still
                // returns true.
                MySQLClass.cmd1.CommandText = " UPDATE cashdeliveryitems SET  itemaccid = @itemaccid,  userid = @userid  WHERE ID = @ID;";
                MySQLClass.cmd1.Parameters.AddWithValue("@itemaccid", itemaccid ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@userid", userid.ToString());
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID.ToString());
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        /// <summary> deletes the table row in the CashdeliveryItems table where 
        /// ID = 'ID' </summary>  ///
        /// <returns>returns a boolean value indicating success or failure /// </returns>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "DELETE FROM cashdeliveryitems WHERE ID = @ID;";
                MySQLClass.cmd1.Parameters.AddWithValue("@ID", ID.ToString());
                // Deleting an ID that matches no row is not an error, and true is returned.
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        /// <summary> creates a current CashDeliveryItems object with the state of the table row ID = @ID</summary> ///
        public void RetrieveCashDelivery(string IDString)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM cashdeliveryitems WHERE id = @id;";
            MySQLClass.cmd1.Parameters.AddWithValue("@id", IDString ?? "");

            // ExecuteReader sits outside the try, so an error running the query propagates to the
            // caller.
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            try
            {
                // When no row matches, the object keeps its earlier values. Read errors inside
                // this block are swallowed, and the finally block always closes the reader.
                if (dr.Read())
                {
                    ID = dr.GetInt64(0);
                    userid = dr.GetInt64(1);
                    itemaccid = dr.GetValue<string>(2);
                }
            }
            catch (Exception) { }
            finally
            {
                dr.Close();
            }
        }

        /// <summary> Retrieves all database data from the CashdeliveryItems table.</summary> ///
        /// <returns>returns a List array of CashdeliveryItems objects built from the table data /// </returns>
        public static List<CashDeliveryItems> AllCashDeliveryItems(string userid)
        {
            List<CashDeliveryItems> CashDeliveryItemsList = new List<CashDeliveryItems>();

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT cd.*  FROM cashdeliveryitems AS cd " +
                                          " where cd.userid = @userid ORDER BY id; ";
            MySQLClass.cmd1.Parameters.AddWithValue("@userid", userid ?? "");

            // Rows arrive in id order because of ORDER BY id, and a userid with no rows gives an
            // empty list.
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            while (dr.Read())
            {
                // The constructor first sets the current user's id, which the next lines overwrite
                // with the row's values.
                CashDeliveryItems NewCashDeliveryItem = new CashDeliveryItems();

                NewCashDeliveryItem.ID = dr.GetInt64(0);
                NewCashDeliveryItem.userid = dr.GetInt64(1);
                NewCashDeliveryItem.itemaccid = dr.GetValue<string>(2);

                CashDeliveryItemsList.Add(NewCashDeliveryItem);
            }

            dr.Close();

            return CashDeliveryItemsList;
        }

        public static System.Data.DataTable AllCashDeliveryDT(string Id)
        {
            System.Data.DataTable table = new System.Data.DataTable();

            MySQLClass.cmd1.Parameters.Clear();
            // The derived table r resets the session variable @rownum to 0, and the outer query
            // numbers the rows 1, 2, 3 in the '#' column. The nested IF chain turns the English
            // weekday name into an Arabic label, and any day not matched falls through to the last
            // label.
            MySQLClass.cmd1.CommandText = " SELECT @rownum:= @rownum + 1 AS '#',res.* " +
                " FROM (SELECT DISTINCT u.userid AS 'userid',u.userstring as 'اسم المستخدم',DATE_FORMAT(printdate,'%Y-%m-%d') as 'التاريخ',DATE_FORMAT(printdate,'%h:%i:%s %p') AS 'الوقت',IF(DATE_FORMAT(printdate, '%W') = 'Saturday','السبت',IF(DATE_FORMAT(printdate, '%W') = 'Sunday','الأحد',IF(DATE_FORMAT(printdate, '%W') = 'Monday','الإثنين',IF(DATE_FORMAT(printdate, '%W') = 'Tuesday','الثلاثاء',IF(DATE_FORMAT(printdate, '%W') = 'Wednesday','الأربعاء',IF(DATE_FORMAT(printdate, '%W') = 'Thursday','الخميس','الجمعة')))))) AS 'اليوم' "+
                " FROM cashdeliveryitems AS cd JOIN users AS u ON cd.userid = u.userid" +
                           (string.IsNullOrWhiteSpace(Id) ? "" : " WHERE cd.id = @filterid") +
                ") AS Res,(SELECT @rownum:= 0) r ";
            // The parameter is bound only when the WHERE clause was added, so a blank or null Id
            // returns every joined row.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                MySQLClass.cmd1.Parameters.AddWithValue("@filterid", Id);
            }

            MySqlDataAdapter data = new MySqlDataAdapter(MySQLClass.cmd1);
            data.Fill(table);

            return table;
        }

    }
}
