/*
 * HrAddDisc maps rows of the HrAddDisc table, whose columns are defined in StrQuery: Id, ANAME,
 * AType, APer, AVal. The instance methods insert, replace, update or delete a row by building SQL
 * on MySQLClass.cmd1. They return false only when a MySqlException is thrown, while other
 * exceptions reach the caller. AllHrAddDic reads every row back in the StrQuery column order.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace GARDETIA.Classes
{
    public class HrAddDisc
    {
        public HrAddDisc()
        {
            APer = 0;
        }
        public long Id { get; set; }
        public string ANAME { get; set; }
        public bool AType { get; set; }
        public int APer { get; set; }
        public string AVal { get; internal set; }


        /// <summary>
        /// MyISAM table with an auto-increment Id. The positional INSERT and REPLACE, and the
        /// reader's ordinals, depend on this column order.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS HrAddDisc (Id BIGINT AUTO_INCREMENT,ANAME VARCHAR(30),AType BOOL,APer int,AVal VARCHAR(30),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        private static string EscapeSql(string value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }

        public bool insert()
        {
            try
            {
                // AType is concatenated as True or False, which MySQL reads as boolean literals.
                // With Id left at 0, MySQL normally assigns the next auto-increment value.
                MySQLClass.cmd1.CommandText = "INSERT INTO HrAddDisc VALUES ('"
    + Id + "','" + EscapeSql(ANAME) + "'," + AType + "," + APer.ToString() + ",'" + EscapeSql(AVal) + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // The batch's SELECT supplies the scalar, so Id becomes the generated key. For
                // example, after ids 1-4 exist, Id becomes 5.
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        public bool Replace()
        {
            try
            {
                // REPLACE removes any row with the same Id and inserts this one, so every column
                // is overwritten. An Id not yet present simply adds a row.
                MySQLClass.cmd1.CommandText = "Replace INTO HrAddDisc VALUES ('"
    + Id + "','" + EscapeSql(ANAME) + "'," + AType + "," + APer.ToString() + ",'" + EscapeSql(AVal) + "');";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }
        public bool update()
        {

            try
            {
                // APer is sent quoted and MySQL converts it back to a number.
                MySQLClass.cmd1.CommandText = " UPDATE HrAddDisc " +
               " SET ANAME = '" + EscapeSql(ANAME) + "', AType = " + AType + "," +
               " APer = '" + APer.ToString() + "'," +
               " AVal = '" + EscapeSql(AVal) + "' " +
               " WHERE Id = '" + Id.ToString() + "' ; ";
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
                MySQLClass.cmd1.CommandText = "Delete from HrAddDisc" +
               " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {

            }
            return false;
        }

        public static List<HrAddDisc> AllHrAddDic()
        {
            List<HrAddDisc> temp = new List<HrAddDisc>();
            MySqlDataReader reader = null;
            try
            {
                // Rows with AType false come first, each group ordered by Id.
                MySQLClass.cmd1.CommandText = "SELECT * FROM HrAddDisc Order by AType,id;";
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    HrAddDisc h = new HrAddDisc();
                    h.Id = reader.GetInt64(0);
                    h.ANAME = reader.GetValue<string>(1);
                    h.AType = reader.GetBoolean(2);
                    h.APer = reader.GetInt32(3);
                    h.AVal = reader.GetString(4);
                    temp.Add(h);
                }
            }
            catch (MySqlException)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // After a MySqlException, returns the rows read before the failure.
            return temp;
        }

    }
}
