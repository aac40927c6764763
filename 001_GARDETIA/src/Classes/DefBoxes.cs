/*
 * Maps rows of the defboxes table to objects and back; each record links a user, a currency, a box
 * type and an account. All work runs through the static MySQLClass.cmd1 command, and every method
 * overwrites its CommandText first, so calls must not overlap. Rows are never removed: delete sets
 * isActive to 'N' and AllDefBoxes returns only 'Y' rows, while retreiveDefBoxes and CheckExist
 * match rows whatever their flag.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class DefBoxes
    {
        public long DefBoxesID { get; set; }
        public int UserID { get; set; }
        public int CurrID { get; set; }
        public int Boxtype { get; set; }
        public long AccID { get; set; }
        public char isActive { get; set; }
        /// <summary>
        /// A new record starts active with zero ids; DefBoxesID stays 0 until insert assigns it.
        /// </summary>
        public DefBoxes()
        {
            UserID = 0;
            CurrID = 0;
            Boxtype = 0;
            AccID = 0;
            isActive = 'Y';
        }


        public bool insert()
        {

            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO defboxes (UserID,CurrID,Boxtype,AccID,isActive) VALUES ('" + UserID.ToString() + "', '" + CurrID.ToString() + "', '" + Boxtype.ToString() + "', '" + AccID.ToString() + "', '" + isActive.ToString() + "');";
                // The INSERT and SELECT LAST_INSERT_ID() run as one batch; ExecuteScalar returns
                // the first value of the first result set, which is the SELECT's, because the
                // INSERT yields none.
                MySQLClass.cmd1.CommandText = MySQLClass.cmd1.CommandText + "SELECT LAST_INSERT_ID();";
                DefBoxesID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;

            }
            catch (MySqlException)
            {

            }
            // Reached only after a MySqlException, with DefBoxesID left at its previous value;
            // other exception types propagate to the caller.
            return false;



        }
        public bool update()
        {

            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE defboxes SET " +
                                              " UserID = '" + UserID.ToString() +
                                              "',  CurrID = '" + CurrID.ToString() +
                                              "',  Boxtype = '" + Boxtype.ToString() +
                                              "',  AccID = '" + AccID.ToString() +
                                              "',  isActive = '" + isActive.ToString() +
                                              "' " +
                                              " WHERE DefBoxesID = '" + DefBoxesID.ToString() + "';";


                // Returns true even when no row has this DefBoxesID, because the affected-row
                // count is not checked.
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException)
            {

            }
            return false;



        }

        public bool delete()
        {

            try
            {
                // The row stays in the table, so retreiveDefBoxes can still load it but
                // AllDefBoxes skips it.
                MySQLClass.cmd1.CommandText = " UPDATE defboxes SET " +
                                              " isActive = 'N' " +
                                              " WHERE DefBoxesID = '" + DefBoxesID.ToString() + "';";


                MySQLClass.cmd1.ExecuteNonQuery();
                // The in-memory flag changes only after the UPDATE succeeds, keeping object and
                // row in step.
                isActive = 'N';
                return true;

            }
            catch (MySqlException)
            {

            }
            return false;
        }
        public void retreiveDefBoxes(long ID)
        {


            MySQLClass.cmd1.CommandText = "SELECT * FROM defboxes WHERE DefBoxesID = ?ID LIMIT 1;";


            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            // Columns are read by position, in the order DefBoxesID, UserID, CurrID, Boxtype,
            // AccID, isActive.
            MySqlDataReader read = MySQLClass.cmd1.ExecuteReader();
            if (read.Read())
            {
                // When no row matches, no property is touched and the object keeps its current
                // values.
                DefBoxesID = ID;
                UserID = read.GetInt32(1);
                CurrID = read.GetInt32(2);
                Boxtype = read.GetInt32(3);
                AccID = read.GetInt64(4);
                isActive = read.GetChar(5);
            }
            read.Close();
        }

        public static List<DefBoxes> AllDefBoxes()
        {

            List<DefBoxes> NewList = new List<DefBoxes>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM  defboxes WHERE isActive = 'Y';";

            MySqlDataReader read = MySQLClass.cmd1.ExecuteReader();
            while (read.Read())
            {
                DefBoxes s = new DefBoxes();
                s.DefBoxesID = read.GetInt32(0);
                s.UserID = read.GetInt32(1);
                s.CurrID = read.GetInt32(2);
                s.Boxtype = read.GetInt32(3);
                s.AccID = read.GetInt64(4);
                // The flag is set without reading it because the WHERE clause admits only active
                // rows.
                s.isActive = 'Y';
                NewList.Add(s);
            }
            read.Close();

            return NewList;
        }

        public bool CheckExist(string AccountID)
        {
            try
            {
                // EXISTS yields 0 or 1, so true means 1; false covers both a missing account and a
                // failed query.
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM defboxes WHERE AccID = ?AccID)";
                MySQLClass.cmd1.Parameters.Clear();
                // A null AccountID is sent as an empty string rather than as SQL NULL.
                MySQLClass.cmd1.Parameters.AddWithValue("?AccID", AccountID ?? "");
                MySqlDataReader read1 = MySQLClass.cmd1.ExecuteReader();
                if (read1.HasRows)
                {
                    read1.Read();
                    int Result = read1.GetInt32(0);
                    read1.Close();
                    if (Result == 1) { return true; }

                    else { return false; }
                }


            }
            catch (MySqlException)
            {
                return false;
            }
            return false;
        }

    }
}
