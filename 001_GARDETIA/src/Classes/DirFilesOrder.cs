/*
 * Maps rows of the dirfilesorder table to objects and writes them back through the static command
 * MySQLClass.cmd1. Every method here reuses that command: it replaces the CommandText, clears the
 * Parameters, adds its own, and then executes. insert, update and Delete report success as a bool
 * instead of throwing. The list and next-id lookups return an empty list or a fallback value when
 * the query fails. StrQuery holds the CREATE TABLE statement, whose column order the list reader
 * depends on because it reads columns by position.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using GARDETIA.Classes.Database;
namespace GARDETIA.Classes
{
    public class DirFilesOrder : ICloneable
    {

        public string FileId { get; set; }
        public string FileString { get; set; }
        public string FileParent { get; set; }
        /// <summary>
        /// Sent to the database as a one-character string, and the list query filters on it; new
        /// objects start as 'Y'.
        /// </summary>
        public char isActive { get; set; }
        public DirFilesOrder()
        {
            FileString = "";
            FileParent = "";
            isActive = 'Y';
        }
        /// <summary>
        /// Shallow copy; every member is a string or a char, so the copy shares only immutable
        /// values.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Any exception, including a repeated FileId rejected by the primary key, is swallowed and
        /// returned as false.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO dirfilesorder (FileId,FileString,FileParent,isActive) VALUES (?FileId,?FileString,?FileParent,?isActive);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileString", FileString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileParent", FileParent));
                // The char is converted to its string form to fit the VARCHAR(1) column.
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isActive", isActive.ToString()));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Matches on FileId and ignores the affected-row count, so an id with no row still returns
        /// true. Only MySqlException is caught; any other exception reaches the caller.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " UPDATE dirfilesorder SET " +
                                                            " FileString = ?FileString, " +
                                                            " FileParent = ?FileParent, " +
                                                            " isActive = ?isActive " +
                                                            " WHERE FileId = ?FileId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileString", FileString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileParent", FileParent));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?isActive", isActive.ToString()));
                MySQLClass.cmd1.ExecuteNonQuery();


                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Removes only the row with this id, with the same return and exception rules as update.
        /// </summary>
        public static bool Delete(string FileId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " Delete From dirfilesorder WHERE FileId = ?FileId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FileId", FileId));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Returns the rows under parentid whose isActive equals type; for example ('Y', "5") gives
        /// the active rows whose FileParent is "5". A failure while reading ends the loop, and the
        /// rows gathered so far are returned, possibly none.
        /// </summary>
        public static List<DirFilesOrder> RetreiveListofFiles(char type, string parentid)
        {
            List<DirFilesOrder> list = new List<DirFilesOrder>();
            MySqlDataReader dr = null;
            MySQLClass.cmd1.CommandText = "Select * FROM dirfilesorder WHERE Fileparent = ?parentid and isactive = ?type;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?parentid", parentid));
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?type", type.ToString()));
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                while (dr.Read())
                {
                    DirFilesOrder d = new DirFilesOrder();
                    d.FileId = dr.GetValue<string>(0);
                    d.FileString = dr.GetValue<string>(1);
                    d.FileParent = dr.GetValue<string>(2);
                    // Columns are read by position 0–3, in the order StrQuery defines them.
                    d.isActive = dr.GetChar(3);
                    list.Add(d);
                }
            }
            catch { }
            finally { if (dr != null) dr.Close(); }
            return list;
        }

        /// <summary>
        /// Computes one more than the largest FileId read as a signed integer; for example ids "3"
        /// and "10" give "11", not the text maximum.
        /// </summary>
        public static string getNextInt()
        {

            MySQLClass.cmd1.CommandText = "SELECT MAX(CAST(fileid AS SIGNED)) + 1 FROM dirfilesorder;";

            MySqlDataReader dr = null;
            string ret = "";
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();

                if (dr.Read())
                    ret = dr.GetValue<string>(0);
            }
            catch { }
            finally { if (dr != null) dr.Close(); }
            // Covers both an empty table, where MAX yields NULL, and a failed query, where ret
            // stays "", by starting the numbering at "1".
            if (string.IsNullOrWhiteSpace(ret)) ret = "1";
            return ret;
        }

        /// <summary>
        /// FileId is the primary key, so insert fails on a repeated id.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS DirFilesOrder" +
                                             "(FileId VARCHAR(30)," +
                                              "FileString VARCHAR(300)," +
                                              "FileParent VARCHAR(30)," +
                                              "isActive VARCHAR(1)," +
                                              "PRIMARY KEY(FileId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";
    }
}
