/*
 * Maps rows of the checkownb table to objects and back through the shared command MySQLClass.cmd1.
 * The instance methods insert, update and soft-delete the row held in the fields, and
 * retreiveCheckOwnB loads one row by key into them. The static methods list active rows or test
 * whether a CheckOwnId and BankID pair exists. update and delete find the row by CheckOwnBID, so
 * that key has to come from insert or a load first. delete only flips isActive to 'N', so the row
 * can still be read by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;
using GARDETIA.Global;

namespace GARDETIA.Classes
{
    public class CheckOwnB
    {
        #region Declarations
        private long _CheckOwnBID;
        public long CheckOwnBID
        {
            get { return _CheckOwnBID; }
            set { _CheckOwnBID = value; }
        }

        private long _CheckOwnId;
        public long CheckOwnId
        {
            get { return _CheckOwnId; }
            set { _CheckOwnId = value; }
        }

        private string _CheckOwnDesc;
        public string CheckOwnDesc
        {
            get { return _CheckOwnDesc; }
            set { _CheckOwnDesc = value; }
        }

        private int _BankID;
        public int BankID
        {
            get { return _BankID; }
            set { _BankID = value; }
        }

        private char _isActive;
        public char isActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CheckOwnB()
        {
            // CheckOwnBID is not set here and keeps its default of 0.
            CheckOwnId = 0;
            CheckOwnDesc = "";
            BankID = 0;
            isActive = 'Y';
        }

        #region Database Operations
        #region Insertion
        /// <summary>
        /// This methods used to insert in CheckOwnB table
        /// </summary>
        public bool insert()
        {
            try
            {
                // Numbers and the flag go in as quoted literals while the free-text description
                // goes through a parameter; the appended SELECT LAST_INSERT_ID() makes
                // ExecuteScalar return the key MySQL generated for this insert.
                MySQLClass.cmd1.CommandText = " INSERT INTO checkownb (CheckOwnId,CheckOwnDesc,BankID,isActive) " +
                    "VALUES ('" + CheckOwnId.ToString()+ "', " +
                    "?CheckOwnDesc, " +
                    "'" + BankID.ToString()+ "', " +
                    "'" + isActive.ToString()+ "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // cmd1 is shared across the program, so parameters left by the previous call are
                // dropped before this call adds its own.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?CheckOwnDesc", CheckOwnDesc ?? "");
                CheckOwnBID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
                // Only MySqlException becomes false; other exceptions reach the caller, and
                // CheckOwnBID keeps its old value either way.
                return false;
            }
        }
        #endregion

        #region Updating
        /// <summary>
        /// This methods used to update in CheckOwnB table
        /// </summary>
        public bool update()
        {
            try
            {
                // Rewrites every column of the row whose key is CheckOwnBID; the row count from
                // ExecuteNonQuery is ignored, so true comes back even when no row matched.
                MySQLClass.cmd1.CommandText = " UPDATE checkownb SET  CheckOwnId = '" + CheckOwnId.ToString()+ "', " +
                 " CheckOwnDesc = ?CheckOwnDesc, " +
                 " BankID = '" + BankID.ToString()+ "', " +
                 " isActive = '" + isActive.ToString()+ "' " +
                 " WHERE CheckOwnBID = '" + CheckOwnBID.ToString()+ "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?CheckOwnDesc", CheckOwnDesc ?? "");
                 MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        } 
        #endregion

        #region Deleting
        /// <summary>
        /// This methods used to delete from CheckOwnB table
        /// </summary>
        public bool delete()
        {
            try
            {
                // Soft delete: the row stays with isActive 'N', so AllChecksOwnB drops it while
                // retreiveCheckOwnB and CheckExist still find it.
                MySQLClass.cmd1.CommandText = " UPDATE checkownb SET  isActive = 'N' " +
                 " WHERE CheckOwnBID = '" + CheckOwnBID.ToString()+ "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                // Changed only after the statement succeeded, so a failed call leaves the object
                // as it was.
                isActive = 'N';
                return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        } 
        #endregion
        #endregion
        /// <summary>
        /// Method reterive object from database by it's id
        /// </summary>
        public void retreiveCheckOwnB(long ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM checkownb " +
                "WHERE CheckOwnBID = ?ID LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            // On a miss nothing is assigned and no error is raised, so the fields keep what they
            // held before the call.
            if (Reader.Read())
            {
                CheckOwnBID = ID;
                // Ordinals follow the table's column order: 1 CheckOwnId, 2 description, 3 BankID,
                // 4 isActive.
                CheckOwnId = Reader.GetInt64(1);
                CheckOwnDesc = Reader.GetValue<string>(2);
                BankID = Reader.GetInt32(3);
                isActive = Reader.GetChar(4);
            }
            // Closed so the connection behind cmd1 can open the next reader; a MySQL connection
            // allows one open reader at a time.
            Reader.Close();
        }

        /// <summary>
        /// Method retreive list of object from database 
        /// </summary>
        public static List<CheckOwnB> AllChecksOwnB()
        {
            List<CheckOwnB> li = new List<CheckOwnB>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM  checkownb WHERE isActive = 'Y';";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                CheckOwnB c = new CheckOwnB();
                c.CheckOwnBID = Reader.GetInt64(0);
                c.CheckOwnId = Reader.GetInt64(1);
                c.CheckOwnDesc = Reader.GetValue<string>(2);
                c.BankID = Reader.GetInt32(3);
                c.isActive = 'Y';
                li.Add(c);
            }
            Reader.Close();
            return li;
        }

        /// <summary>
        /// Matches in any isActive state; EXISTS yields one row holding 1 or 0, so only 1 gives
        /// true.
        /// </summary>
        public static bool CheckExist(string AccountOwnID, string BankID)
        {
            MySqlDataReader Reader = null;
            try
            {
                //CommandText
                MySQLClass.cmd1.CommandText =
                "SELECT EXISTS(SELECT 1 FROM checkownb WHERE CheckOwnId = ?AccountOwnID AND BankID = ?BankID) AS 'res'";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?AccountOwnID", AccountOwnID ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("?BankID", BankID ?? "");
                Reader = MySQLClass.cmd1.ExecuteReader();
                if (Reader.HasRows)
                {
                    Reader.Read();
                    int res = Reader.GetInt32(0);
                    Reader.Close();
                    //Return
                    if (res == 1) { return true; }
                    else { return false; }
                }
            }
            catch
            {
                // Any failure, query errors included, is reported as false, the same answer as no
                // match, after closing the reader if it was opened.
                if (Reader != null)
                {
                    Reader.Close();
                }
                return false;
            }

            return false;
        }
    }
}
