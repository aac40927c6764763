/*
 * Stores, changes and reads break periods in the breaks table, all through the shared command
 * MySQLClass.cmd1, whose CommandText each method overwrites before running it. insert, Update and
 * both Delete overloads report success as true and turn a MySqlException into false.
 * getbreaksForSys builds a lookup of breaks per system for not-ready records that are still
 * unprocessed. GetBreaks returns one system's breaks of a given type as display strings. Because
 * cmd1 is shared, calls must not overlap, and a reader one method opens has to be closed before
 * the next command runs on the same connection.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class Break
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// getbreaksForSys selects type 2 or type 1 rows depending on the Ramadan date window, so
        /// this holds one of those two values in that lookup.
        /// </summary>
        public int Type { get; set; }
        public int SysId { get; set; }
        public int BreakId { get; set; }
        /// <summary>
        /// Indexes of the start and end columns in a break grid; EndBreak is 1 because it follows
        /// StartBreak.
        /// </summary>
        public enum grdBreaks_Columns
        {
            StartBreak = 0,
            EndBreak
        }

        public bool insert()
        {
            try
            {
                // The leading null lets the database assign the key, and the other values follow
                // the table's column order Start, End, Type, SysId, with dates formatted by
                // HelperVars.DateTimeFormat.
                MySQLClass.cmd1.CommandText = "INSERT INTO breaks VALUES (null,'" + Start.ToString(HelperVars.DateTimeFormat) + "','" + End.ToString(HelperVars.DateTimeFormat) + "'," + Type.ToString() + "," + SysId.ToString() + ");";
                // Batched with the insert so that ExecuteScalar returns the new key, which is
                // written back into BreakId; after a failure BreakId keeps its old value.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                BreakId = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        public bool Delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM breaks WHERE BreakId = " + BreakId.ToString() + " ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        /// <summary>
        /// Deletes by the given id; the parameter shadows the BreakId property, so this object's
        /// own fields are neither read nor changed.
        /// </summary>
        public bool Delete(int BreakId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM breaks WHERE BreakId = " + BreakId.ToString() + " ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException e)
            {
            }
            return false;
        }
        public bool Update()
        {
            try
            {
                // Rewrites every stored field of the row matching BreakId; if no row matches,
                // nothing changes and the method still returns true.
                MySQLClass.cmd1.CommandText = "UPDATE breaks SET Start = '" +
                    Start.ToString(HelperVars.DateTimeFormat) +
                    "', " +
                    "End = '" +
                    End.ToString(HelperVars.DateTimeFormat) +
                    "', " +
                    "SysId = " +
                    SysId.ToString() +
                    ", " +
                    "Type = " +
                    Type.ToString() +
                    " " +
                    "WHERE BreakId = " +
                    BreakId.ToString() +
                    " ;";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;

            }
            catch (MySqlException e)
            {
            }
            return false;
        }

        public static Dictionary<int, List<Break>> getbreaksForSys()
        {
            Dictionary<int, List<Break>> result = new Dictionary<int, List<Break>>();
            MySqlDataReader data = null;
            try
            {
                List<Break> breaks = new List<Break>();
                // Start and End are moved earlier by the employee's ShiftMinutes, so 30 turns
                // 08:00 into 07:30. Type 2 rows are kept when Ramadan mode is active and the
                // record's date lies between the system's Ramadan start and end dates, otherwise
                // type 1. Sorting by SysId first keeps each system's rows together, which the
                // grouping loop below relies on.
                MySQLClass.cmd1.CommandText = "SELECT DISTINCT br.breakid,"
                                            + "ADDTIME(br.Start,-1*SEC_TO_TIME(hrnot.ShiftMinutes*60))," + "ADDTIME(br.END,-1*SEC_TO_TIME(hrnot.ShiftMinutes*60))," + "br.Type,"
                                            + "br.SysId "
                                            + "FROM hrattnotready AS hrnot "
                                            + "JOIN employees AS emp "
                                            + "ON hrnot.EmpID = emp.EmployeeId  "
                                            + "JOIN hrattsystems AS hrsys "
                                            + "ON hrsys.SysId = emp.AttendanceID  "
                                            + "JOIN breaks AS br "
                                            + "ON br.SysId = hrsys.SysId  "
                                            + "WHERE Processed = 'N' AND IF(isramadanactive = 'Y' AND DATE(hrnot.transinfo) BETWEEN  DATE(hrsys.startdateram) AND DATE(hrsys.enddateram),type = '2',type = '1') "
                                            + "ORDER BY br.SysId, TIME(ADDTIME(br.start,-40000));";


                data = MySQLClass.cmd1.ExecuteReader();
                Break br;
                int sys = 0;
                // With no rows the empty dictionary is returned at once.
                if (data.HasRows)
                {

                    while (data.Read())
                    {
                        br = new Break();
                        br.BreakId = data.GetInt32(0);
                        br.Start = data.GetDateTime(1);
                        br.End = data.GetDateTime(2);
                        br.Type = data.GetInt32(3);
                        br.SysId = data.GetInt32(4);

                        breaks.Add(br);

                    }

                }
                else
                {
                    data.Close();
                    return result;
                }

                if (breaks.Count > 0)
                {
                    sys = breaks[0].SysId;
                }

                // Splits the SysId-sorted list into runs: when SysId changes, the finished run is
                // stored under the previous row's SysId and a new run begins, so SysIds 5,5,7
                // yield {5: [first, second], 7: [third]}.
                int i = 0;
                List<Break> temp = new List<Break>();
                for (i = 0; i < breaks.Count; i++)
                {
                    if (sys != breaks[i].SysId)
                    {
                        result.Add(breaks[i - 1].SysId, temp);
                        temp = new List<Break>();
                        sys = breaks[i].SysId;
                    }
                    temp.Add(breaks[i]);

                }
                // The loop never stores the last run, so it is added here; i now equals
                // breaks.Count, so breaks[i - 1] is the last row.
                result.Add(breaks[i - 1].SysId, temp);


                data.Close();
                return result;
            }
            catch (MySqlException e)
            {
            }
            finally
            {
                if (data != null) data.Close();
            }
            // Reached after a MySqlException, returning result as it was built up to that point.
            return result;
        }

        /// <summary>
        /// Returns the rows Id, Start and End as strings for one system and type, sorted by start,
        /// with times in HelperVars.TimeOnlyFormat. Unlike the other methods, a MySqlException here
        /// reaches the caller; the finally only makes sure the reader is closed.
        /// </summary>
        public static DataTable GetBreaks(int SysId, int type)
        {
            DataTable br_table = new DataTable();
            br_table.Columns.Add("Id", typeof(string));
            br_table.Columns.Add("Start", typeof(string));
            br_table.Columns.Add("End", typeof(string));

            MySQLClass.cmd1.CommandText = "SELECT BreakId,"
                                             + "Start,"
                                             + "End "
                                             + "FROM  breaks "
                                             + "WHERE SysId = " + SysId.ToString() + " "
                                             + "AND Type = " + type.ToString() + " "
                                             + "order by Start;";

            // Opened before the try, so if the query itself fails there is no reader to close.
            MySqlDataReader data = MySQLClass.cmd1.ExecuteReader();
            try
            {
                while (data.Read())
                {
                    DataRow row = br_table.NewRow();
                    row[0] = data.GetInt32(0).ToString();
                    row[1] = data.GetDateTime(1).ToString(HelperVars.TimeOnlyFormat);
                    row[2] = data.GetDateTime(2).ToString(HelperVars.TimeOnlyFormat);
                    br_table.Rows.Add(row);
                }
            }
            finally
            {
                data.Close();
            }
            return br_table;
        }


    }
}
