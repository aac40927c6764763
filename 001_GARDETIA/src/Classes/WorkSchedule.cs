/*
 * Represents a row of the workschedule table, which links a note to a sending user and an optional
 * receiving user, along with a done flag and a date. Rows are read and written through the shared
 * MySQLClass.cmd1 command. GetWorkSchedule builds a filtered, joined listing for display. insert
 * and update write the object's fields, and checkExistance counts completed entries for one note
 * and one user. Each method sets the command text right before executing it, so calls must not
 * overlap.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    class WorkSchedule
    {
        // WorkScheduleID, userIDFrom,userIDTo, noteID ,taskChecked ,activityDate
        private string notes_attribute_list = " WorkScheduleID, userIDFrom, userIDTo, noteID, taskChecked ,activityDate ";
        public long WorkScheduleID { get; set; }
        public int userIDFrom { get; set; }
        public int userIDTo { get; set; }
        public long noteID { get; set; }
        /// <summary>
        /// 'T' marks a task as done; the listing and checkExistance both test for exactly that
        /// value.
        /// </summary>
        public char taskChecked { get; set; }
        public DateTime activityDate { get; set; }

        public DataTable GetWorkSchedule(string userId, string searchUserId, bool isAllDays, bool isOneDay, bool isPeriod, DateTime stDate, DateTime endDate, string searchWords)
        {
            DataSet ds = null;
            string sqlUserCondition = " ";
            // An empty searchWords gives the pattern '%%', which matches any non-null title or
            // body. Because of the LEFT JOIN, a row with no matching note has a NULL title and
            // body and is left out whatever the search text is.
            string sqlNoteCondition = " ( NoteTitle Like CONCAT('%', ?searchWords, '%') OR NoteBody Like CONCAT('%', ?searchWords, '%') )";

            // admin
            if (userId.Equals("1"))
            {
                // ID "1" sees every user's rows; any other ID sees only the rows it sent.
                sqlUserCondition = " TRUE  ";
            }
            else
            {
                sqlUserCondition = "( t2.userIDFrom = ?userId ) ";
            }
            string str_query;
            string staff_condition = " AND ";

            // A null searchUserId throws NullReferenceException here. A blank or whitespace-only
            // value adds no staff filter.
            if (searchUserId.ToString().Trim().Equals(""))
                staff_condition += "TRUE";
            else
                staff_condition += "( userIDFrom = ?searchUserId )  ";

            // get by date condition
            if (!isAllDays)
            {
                // just one day
                if (isOneDay)
                {
                    // Date() drops the time part, so one-day mode matches any time on stDate and
                    // period mode includes both end days. When isAllDays, isOneDay and isPeriod
                    // are all false, no date filter is added.
                    staff_condition = staff_condition + " AND ( Date(activityDate) = '" + stDate.ToString("yyyy-MM-dd") + "' ) ";
                }
                else // a period
                {
                    if (isPeriod)
                    {
                        staff_condition = staff_condition + " AND ( Date(activityDate) >= '" + stDate.ToString("yyyy-MM-dd") + "' and Date(activityDate) <= '" + endDate.ToString("yyyy-MM-dd") + "' ) ";
                    }

                }  // end of get by date condition

            }

            // The result columns carry Arabic captions for display. A missing receiving user shows
            // as '-', and the done flag shows as yes or no. Rows are ordered newest date first,
            // with ties broken by the higher ID.
            str_query = " SELECT  "
                + " WorkScheduleID AS 'رمز', t31.UserString AS 'من المستخدم' "
                + " ,IF(t32.UserString IS NULL,'-',t32.UserString) AS 'الى المستخدم' , t33.NoteTitle "
                + "  AS 'عنوان الملاحظة' , IF(taskChecked='T','نعم','لا') AS 'الاتمام' "
                + " FROM   workschedule t2 "
                + " LEFT   JOIN users t31 ON t31.UserId = t2.userIDFrom "
                + " LEFT   JOIN users t32 ON t32.UserId = t2.userIDTo "
                + " LEFT   JOIN notes t33 ON t33.NoteId = t2.noteID "
                + " WHERE " + sqlUserCondition + staff_condition + " AND " + sqlNoteCondition
                + " Order By activityDate DESC ,  WorkScheduleID DESC; ";

            MySQLClass.cmd1.CommandText = str_query;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?searchWords", searchWords));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?userId", userId));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?searchUserId", searchUserId));

            MySqlDataAdapter adapter = new MySqlDataAdapter(MySQLClass.cmd1);
            ds = new DataSet();
            adapter.Fill(ds);
            return ds.Tables[0];
        }

        public bool update()
        {
            try
            {

                // Only MySqlException leads to false. A WorkScheduleID that matches no row still
                // returns true.
                MySQLClass.cmd1.CommandText = "UPDATE workschedule SET userIDFrom = '"
                        + this.userIDFrom.ToString()
                        + "' , userIDTo = '"
                        + this.userIDTo.ToString()
                        + "' , noteID = '"
                        + this.noteID.ToString()
                        + "' , taskChecked = '"
                        + this.taskChecked.ToString()
                        + "' , activityDate = '"
                        + this.activityDate.ToString(HelperVars.DateTimeFormat)
                        + "' WHERE WorkScheduleID = "
                        + this.WorkScheduleID.ToString()
                        +     ";";

                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException) { }

            return false;

        }

        public bool insert()
        {
            try
            {

                // Sending null for WorkScheduleID lets the table assign the key. The values must
                // follow the column order of notes_attribute_list.
                MySQLClass.cmd1.CommandText = "INSERT INTO workschedule ( "
                    + notes_attribute_list + " ) VALUES ("

                        + "null"
                        + ",'"
                    + this.userIDFrom.ToString()
                        + "','"
                    + this.userIDTo.ToString()
                        + "','"
                    + this.noteID.ToString()
                        + "','"
                    + this.taskChecked.ToString()
                        + "','"
                    + this.activityDate.ToString(HelperVars.DateTimeFormat)
                    + "') ;";

                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // ExecuteScalar returns the LAST_INSERT_ID result, which becomes this object's
                // WorkScheduleID.
                this.WorkScheduleID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());

                return true;
            }
            catch (MySqlException) { }

            return false;

        }

        public static bool checkExistance(string theNoteId, string theUsrId)
        {
            // ==> if is scheduled && not checked => not existance
            MySQLClass.cmd1.CommandText = "Select COUNT(*) From workschedule "
                                        +     "WHERE noteID = ?theNoteId"
                                       + " AND userIDFrom = ?theUsrId"
                                       + " AND taskChecked='T' ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theNoteId", theNoteId ?? ""));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?theUsrId", theUsrId ?? ""));

            try
            {
                // Any exception, not only a database error, returns false, the same answer as
                // finding no completed entry.
                return (Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar()) > 0);
            }
            catch (Exception) { return false; }

        }

    }
}
