/*
 * Stores named dropdown entries in tdropdownlist, where rows sharing a GroupID form one list and
 * tname labels the group. Like the other table classes it drives everything through the shared
 * command Database.MySQLClass.cmd1 and closes its readers before returning. Unlike TComponents,
 * delete removes the row outright. AllDropDownList returns the entries of one group or of all
 * groups. AllDropDownListGid returns one row per distinct group and name, so a caller can list the
 * groups themselves.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDETIA.Classes
{
    public class TDropDownList
    {
        /// <summary>
        /// Set from LAST_INSERT_ID after insert; update and delete select the row by it.
        /// </summary>
        public int Id { get; set; }
        public string tname { get; set; }
        public string TDropDownListString { get; set; }
        public int GroupID { get; set; }
        public TDropDownList()
        {
            this.tname = "";
            this.TDropDownListString = "";
            this.GroupID = 0;
        }

        /// <summary>
        /// Inserts the row and stores the generated key in Id, using the same appended SELECT
        /// LAST_INSERT_ID as TComponents. Returns false if MySQL throws.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                    " INSERT INTO tdropdownlist (tname,TDropDownListString,GroupID) " +
                    "VALUES (?tname, ?TDropDownListString, ?GroupID);";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?tname", this.tname);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TDropDownListString", this.TDropDownListString);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?GroupID", this.GroupID.ToString());

                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.Id = Convert.ToInt32(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Returns true even when no row has this Id, since only a MySqlException makes it false.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                    " UPDATE tdropdownlist SET " +
                    " tname = ?tname, " +
                    " TDropDownListString = ?TDropDownListString, " +
                    " GroupID = ?GroupID " +
                    " WHERE Id = '" + this.Id.ToString() + "';";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?tname", this.tname);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TDropDownListString", this.TDropDownListString);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?GroupID", this.GroupID.ToString());

                Database.MySQLClass.cmd1.ExecuteNonQuery(); return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Removes the row from the table; this object keeps its old Id and values.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =" delete from tdropdownlist  WHERE Id = '" + this.Id.ToString() + "';";

                Database.MySQLClass.cmd1.ExecuteNonQuery();
                
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Returns null when no row matches. Columns 1 to 3 are read by position and must follow
        /// the order in StrQuery.
        /// </summary>
        public static TDropDownList staticRetreiveDropDownList(int ID)
        {
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM tdropdownlist WHERE id = '" + ID.ToString() + "' LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            TDropDownList HR = null;

            if (reader.Read())
            {
                HR = new TDropDownList();
                HR.Id = ID;
                HR.tname = reader.GetValue<string>(1);
                HR.TDropDownListString = reader.GetValue<string>(2);
                HR.GroupID = reader.GetInt32(3);
            }
            reader.Close();
            return HR;
        }

        /// <summary>
        /// A null groupid drops the WHERE clause and returns every entry of every group; otherwise
        /// only that group is returned. Either way results are ordered by Id. With DispAll an empty
        /// entry with Id 0 and GroupID 0 comes first.
        /// </summary>
        public static List<TDropDownList> AllDropDownList(string groupid, bool DispAll = false)
        {
            List<TDropDownList> allDropDownList = new List<TDropDownList>();
            // The parameter is added only when the WHERE clause references it, so both query forms
            // bind exactly what they use.
            Database.MySQLClass.cmd1.CommandText = "SELECT DISTINCT * FROM tdropdownlist " + (groupid == null?" ":" WHERE Groupid = ?groupid ") + " ORDER BY id;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            if (groupid != null)
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?groupid", groupid);
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (DispAll == true)
            {
                TDropDownList DDL = new TDropDownList();
                DDL.Id = 0;
                DDL.tname = "";
                DDL.TDropDownListString = "";
                DDL.GroupID = 0;
                allDropDownList.Add(DDL);
            }


            while (reader.Read())
            {
                TDropDownList HR = new TDropDownList();

                HR.Id = reader.GetInt32(0);
                HR.tname = reader.GetValue<string>(1);
                HR.TDropDownListString = reader.GetValue<string>(2);
                HR.GroupID = reader.GetInt32(3);
                allDropDownList.Add(HR);
            }
            reader.Close();
            return allDropDownList;
        }
        /// <summary>
        /// Each result carries only GroupID and tname, with Id 0 and empty text. A group whose rows
        /// hold two different tname values appears twice, because DISTINCT applies to the pair.
        /// Column 0 is groupid and column 1 is tname here, following the SELECT list rather than
        /// the table layout.
        /// </summary>
        public static List<TDropDownList> AllDropDownListGid(bool DispAll = false)
        {
            List<TDropDownList> allDropDownList = new List<TDropDownList>();
            Database.MySQLClass.cmd1.CommandText = "SELECT DISTINCT groupid,tname FROM tdropdownlist ;";
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (DispAll == true)
            {
                TDropDownList DDL = new TDropDownList();
                DDL.Id = 0;
                DDL.tname = "";
                DDL.TDropDownListString = "";
                DDL.GroupID = 0;
                allDropDownList.Add(DDL);
            }


            while (reader.Read())
            {
                TDropDownList HR = new TDropDownList();

                HR.Id = 0;
                HR.tname = reader.GetValue<string>(1);
                HR.TDropDownListString = "";
                HR.GroupID = reader.GetInt32(0);
                allDropDownList.Add(HR);
            }
            reader.Close();
            return allDropDownList;
        }

        public static string StrQuery = "CREATE TABLE IF NOT EXISTS TDropDownList (Id INT AUTO_INCREMENT,tname VARCHAR(20),TDropDownListString VARCHAR(50),GroupID INT,PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

    }
}
