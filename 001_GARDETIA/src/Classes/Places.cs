/*
 * Manages rows of the places table, where deletion is a soft delete that sets isActive to 'N'.
 * Every lookup except the name join for a list of ids filters on isActive = 'Y'. An instance
 * carries one row: insert stores the generated AddressId, and update and delete select the row by
 * it. The static helpers return one place, its name, all active places as objects or as parallel
 * id and name lists, and a joined string of names. All calls go through the shared
 * MySQLClass.cmd1.
 */
using System;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class Places
    {
        public Int32 AddressId { get; set; }
        public string AddressString { get; set; }
        public string Privilege { get; set; }
        public char isActive { get; set; }

        /// <summary>
        /// New places start active, with empty name and privilege.
        /// </summary>
        public Places()
        {
            this.AddressString = "";
            this.Privilege = "";
            this.isActive = 'Y';

        }

        /// <summary>
        /// Sets only the id and name, so Privilege stays null and isActive holds the default char
        /// '\0'.
        /// </summary>
        public Places(int AddressId, string AddressString)
        {
            this.AddressString = AddressString;
            this.AddressId = AddressId;
        }


        /// <summary>
        /// Inserts the row and reads back LAST_INSERT_ID in one batch, storing it in AddressId.
        /// Only MySqlException is caught and reported as false.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                @" INSERT INTO places (AddressString,Privilege,isActive)" +
                @" VALUES (?AddressString,?Privilege, '" + this.isActive.ToString() + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AddressString", this.AddressString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Privilege", this.Privilege));
                this.AddressId = Convert.ToInt32(MySQLClass.cmd1.ExecuteScalar());

                return true;
            }
            catch (MySqlException)
            { }

            return false;
        }

        /// <summary>
        /// Overwrites name, privilege and active flag of the row with this AddressId. This also
        /// reactivates a soft-deleted row when isActive is 'Y'.
        /// </summary>
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    @" UPDATE places SET  " +
                    @" AddressString = ?AddressString,  " +
                    @" Privilege = ?Privilege,  " +
                    @" isActive = '" + this.isActive.ToString() + "'  " +
                    @" WHERE AddressId = '" + this.AddressId.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AddressString", this.AddressString));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Privilege", this.Privilege));
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Soft delete: the row stays in the table, and isActive is set to 'N' here only after the
        /// statement has succeeded.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = @" UPDATE places SET  isActive = 'N'  WHERE AddressId = '" + this.AddressId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                this.isActive = 'N';
                return true;
            }
            catch (MySqlException)
            { }
            return false;
        }

        /// <summary>
        /// Always returns a new Places, even when nothing matches. A missing or inactive id
        /// therefore gives an object with AddressId 0 and empty strings rather than null.
        /// </summary>
        public static Places GetPlace(string AddressId)
        {
            MySQLClass.cmd1.CommandText = @"SELECT * FROM places WHERE AddressId = ?AddressId AND isActive = 'Y';";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?AddressId", AddressId));
            MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            Places tmpRes = new Places();
            if (databaseReader.Read())
            {
                tmpRes.isActive = 'Y';
                tmpRes.AddressId = databaseReader.GetInt32(databaseReader.GetOrdinal("AddressId"));
                // The as string casts turn a database NULL into a null string instead of throwing.
                tmpRes.AddressString = databaseReader["AddressString"] as string;
                tmpRes.Privilege = databaseReader["Privilege"] as string;
            }

            databaseReader.Close();
            return tmpRes;

        }

        /// <summary>
        /// Returns the active place's name, or an empty string when the place is absent or inactive
        /// or the query fails. The finally block closes the reader on both return paths.
        /// </summary>
        public static string GetPlaceString(string placeid)
        {
            MySqlDataReader databaseReader = null;
            MySQLClass.cmd1.CommandText = @"SELECT AddressString FROM places WHERE AddressId = ?placeid AND isActive = 'Y';";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?placeid", placeid));
            try
            {
                databaseReader = MySQLClass.cmd1.ExecuteReader();
                if (databaseReader.Read())
                {
                    return databaseReader.GetValue<string>(0);
                }
            }
            catch
            { }
            finally
            {
                databaseReader?.Close();
            }
            return "";

        }

        /// <summary>
        /// Lists active places in the order the database returns them. An entry with id 0 and an
        /// Arabic caption can be placed before them.
        /// </summary>
        public static System.Collections.Generic.List<Places> AllPlaces(bool flag = false)
        {
            List<Places> list = new List<Places>();
            MySQLClass.cmd1.CommandText = @"SELECT * FROM places WHERE isActive = 'Y';";
            MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            if (flag)//add zero element to list if flag
            {
                list.Add(new Places(0, "الجميع"));
            }
            while (databaseReader.Read())
            {
                Places tmpRes = new Places();
                tmpRes.isActive = 'Y';
                tmpRes.AddressId = databaseReader.GetInt32(databaseReader.GetOrdinal("AddressId"));
                tmpRes.AddressString = databaseReader["AddressString"] as string;
                tmpRes.Privilege = databaseReader["Privilege"] as string;
                list.Add(tmpRes);
            }
            databaseReader.Close();
            return list;

        }

        /// <summary>
        /// Returns two parallel lists: index 0 holds the ids as strings and index 1 the matching
        /// names, so element i of each describes the same place.
        /// </summary>
        public static List<string>[] AllPlacesString()
        {
            List<string> AddressList = new List<string>();
            List<string> AddressIdList = new List<string>();

            MySQLClass.cmd1.CommandText = @"SELECT AddressId,AddressString FROM places WHERE isActive = 'Y';";
            MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            while (databaseReader.Read())
            {
                AddressIdList.Add(databaseReader.GetValue<string>(0));
                AddressList.Add(databaseReader.GetValue<string>(1));
            }

            databaseReader.Close();

            return new List<string>[2] { AddressIdList, AddressList };
        }

        /// <summary>
        /// Builds one placeholder per comma-separated id after trimming spaces and single quotes,
        /// e.g. "3, '7'" becomes IN(?pid0,?pid1) with values 3 and 7. A null input is treated as
        /// one empty id. Inactive places are not filtered out here.
        /// </summary>
        public static string AllPlacesString(string pids)
        {
            string AddressList = "";

            string[] ids = (pids ?? "").Split(',');
            string names = "";
            MySQLClass.cmd1.Parameters.Clear();
            for (int i = 0; i < ids.Length; i++)
            {
                names += (i == 0 ? "" : ",") + "?pid" + i.ToString();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?pid" + i.ToString(), ids[i].Trim(' ', '\'')));
            }
            MySQLClass.cmd1.CommandText = @"SELECT AddressString FROM places WHERE AddressId IN(" + names + ");";
            MySqlDataReader databaseReader = MySQLClass.cmd1.ExecuteReader();
            while (databaseReader.Read())
            {
                // Names are joined with "//", and the Substring below cuts the trailing separator,
                // so two names give "A//B".
                AddressList = AddressList + databaseReader.GetValue<string>(0) + "//";
            }

            databaseReader.Close();
            if (AddressList != "")
            {
                AddressList = AddressList.Substring(0, AddressList.Length - 2);
            }
            return AddressList;
        }
    }
}
