/*
 * Maps rows of the tcomponents table to objects and back, keyed by Id and grouped by ReportID.
 * Every method runs on the one shared command Database.MySQLClass.cmd1 and replaces its text
 * before each use, so calls must not overlap. Each read method closes its reader before returning,
 * which lets the next command run on that connection. Writes report success as a bool and swallow
 * MySqlException, while the static readers let exceptions propagate. Deletion is soft: rows are
 * marked isActive 'N', and the list query skips them.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    public class TComponents
    {
        /// <summary>
        /// Stays 0 until insert fills it from LAST_INSERT_ID or a read sets it; update and delete
        /// target the row with this Id.
        /// </summary>
        public long Id { get; set; }
        public string TComponentString { get; set; }
        public int ReportID { get; set; }
        public int TDropDownGroupID { get; set; }
        public string TDropDownDef { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Stored as a one-character string; 'Y' marks a live row and 'N' a soft-deleted one, and
        /// AllComponents returns only 'Y' rows.
        /// </summary>
        public char isActive { get; set; }

        public TComponents()
        {
            this.TComponentString = "";
            this.ReportID = 0;
            this.TDropDownGroupID = 0;
            this.TDropDownDef = "";
            this.Unit = "";
            this.isActive = 'Y';
        }

        /// <summary>
        /// Inserts the current values and fills Id with the new row's key. If MySQL rejects the
        /// statement it returns false and Id is left unchanged.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                    " INSERT INTO tcomponents (TComponentString,ReportID,TDropDownGroupID,TDropDownDef,Unit,isActive) " +
                    "VALUES (?TComponentString, ?ReportID, ?TDropDownGroupID, ?TDropDownDef, ?Unit, ?isActive);";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TComponentString", this.TComponentString);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?ReportID", this.ReportID.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TDropDownGroupID", this.TDropDownGroupID.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TDropDownDef", this.TDropDownDef);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?Unit", this.Unit);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?isActive", this.isActive.ToString());

                // Appending the SELECT to the same command text makes ExecuteScalar return the
                // generated key, because the INSERT yields no result set and the scalar comes from
                // the SELECT that follows it on the same connection.
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                this.Id = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Writes every column back to the row whose Id matches. An unknown Id still returns true,
        /// because only a MySqlException yields false.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                    " UPDATE tcomponents SET " +
                    " TComponentString = ?TComponentString, " +
                    " ReportID = ?ReportID, " +
                    " TDropDownGroupID = ?TDropDownGroupID, " +
                    " TDropDownDef = ?TDropDownDef, " +
                    " Unit = ?Unit, " +
                    " isActive = ?isActive " +
                    " WHERE Id = '" + this.Id.ToString() + "';";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TComponentString", this.TComponentString);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?ReportID", this.ReportID.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TDropDownGroupID", this.TDropDownGroupID.ToString());
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?TDropDownDef", this.TDropDownDef);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?Unit", this.Unit);
                Database.MySQLClass.cmd1.Parameters.AddWithValue("?isActive", this.isActive.ToString());

                Database.MySQLClass.cmd1.ExecuteNonQuery(); return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Marks the row inactive in the database and mirrors 'N' in this object only after the
        /// statement succeeds.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText =
                        " UPDATE tcomponents SET " +
                        " isActive = 'N' " +
                        " WHERE Id = '" + this.Id.ToString() + "';";

                Database.MySQLClass.cmd1.ExecuteNonQuery();
                this.isActive = 'N';
                return true;
            }
            catch (MySqlException) { }
            return false;
        }

        /// <summary>
        /// Returns the row with this id, active or not, or null when none matches. Columns are read
        /// by position, so they must stay in the order StrQuery creates them.
        /// </summary>
        public static TComponents staticRetreiveComponents(long ID)
        {
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM tcomponents WHERE id = '" + ID.ToString() + "' LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();
            TComponents HR = null;

            if (reader.Read())
            {
                HR = new TComponents();

                // Id comes from the argument, not from column 0.
                HR.Id = ID;
                HR.TComponentString = reader.GetValue<string>(1);
                HR.ReportID = reader.GetInt32(2);
                HR.TDropDownGroupID = reader.GetInt32(3);
                HR.TDropDownDef = reader.GetValue<string>(4);
                HR.Unit = reader.GetValue<string>(5);
                HR.isActive = reader.GetChar(6);
            }
            reader.Close();
            return HR;
        }

        /// <summary>
        /// Lists the active components of one report in ascending Id order. With DispAll the list
        /// starts with an extra entry whose Id and ReportID are 0 and whose text is a fixed
        /// caption, so callers can tell it apart by Id 0.
        /// </summary>
        public static List<TComponents> AllComponents(string ReportId, bool DispAll = false)
        {
            List<TComponents> allComponents = new List<TComponents>();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM  tcomponents WHERE ReportId = ?ReportId AND isActive = 'Y' ORDER BY id;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.AddWithValue("?ReportId", ReportId);
            MySqlDataReader reader = Database.MySQLClass.cmd1.ExecuteReader();

            if (DispAll == true)
            {
                TComponents TC21 = new TComponents();
                TC21.Id = 0;
                TC21.TComponentString = "عرض الكل" ;
                TC21.ReportID = 0;
                TC21.TDropDownGroupID = 0;
                TC21.TDropDownDef = "";
                TC21.Unit = "";
                TC21.isActive = 'Y';
                allComponents.Add(TC21);
            }


            while (reader.Read())
            {
                TComponents HR = new TComponents();

                HR.Id = reader.GetInt64(0);
                HR.TComponentString = reader.GetValue<string>(1);
                HR.ReportID = reader.GetInt32(2);
                HR.TDropDownGroupID = reader.GetInt32(3);
                HR.TDropDownDef = reader.GetValue<string>(4);
                HR.Unit = reader.GetValue<string>(5);
                HR.isActive = reader.GetChar(6);
                allComponents.Add(HR);
            }
            reader.Close();
            return allComponents;
        }
        /// <summary>
        /// The positional reads at ordinals 0 to 6 rely on this column order: Id, TComponentString,
        /// ReportID, TDropDownGroupID, TDropDownDef, unit, isActive.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS TComponents (Id INT AUTO_INCREMENT,TComponentString VARCHAR(100),ReportID INT,TDropDownGroupID INT,TDropDownDef VARCHAR(100),unit VARCHAR(50),isActive VARCHAR(1),PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

    }
}
