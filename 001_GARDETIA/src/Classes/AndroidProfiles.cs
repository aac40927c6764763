/*
 * Loads, lists, inserts, updates and deletes rows of the androidprofiles table, where each row
 * holds a profile id, a profile string and a comma-separated list of user ids. Every query goes
 * through the shared command MySQLClass.cmd1, except GetProfileById when it is passed its own
 * command, so each method rewrites CommandText and usually clears Parameters before it runs.
 * Readers are closed before returning, since a MySQL connection serves one open reader at a time.
 * The users column is parsed into the Users list by GetUsers and joined back by FillUsers when
 * writing.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    class AndroidProfiles
    {
        public string ProfileID { get; set; }
        public string ProfileString { get; set; }
        /// <summary>
        /// Parsed user ids; the parameterless constructor always sets this to a list holding just
        /// 1, so an instance never starts with a null list.
        /// </summary>
        public List<int> Users;

        public AndroidProfiles()
        {
            if (this.Users == null)
                GetUsers("1");
        }

        /// <summary>
        /// Replaces Users with the ids in a comma-separated string: "3,,7" gives [3, 7], and null
        /// or blank gives an empty list. Empty entries are skipped, but a non-numeric entry such as
        /// "a" makes int.Parse throw.
        /// </summary>
        public void GetUsers(string usr)
        {
            Users = new List<int>();

            if (string.IsNullOrWhiteSpace(usr))
                return;

            foreach (var item in usr.Split(','))
            {
                if(!string.IsNullOrWhiteSpace(item))
                    Users.Add(int.Parse(item));
            }
        }

        /// <summary>
        /// Inverse of GetUsers: [3, 7] becomes "3,7", and an empty list becomes "".
        /// </summary>
        string FillUsers()
        {
            string usr = "";

            foreach (var item in Users)
            {
                if (usr.Length != 0) usr += ",";
                usr += item.ToString();
            }

            return usr;
        }

        /// <summary>
        /// Loads one profile by id, reading columns by position (0 id, 1 string, 2 users). If no
        /// row matches, ProfileID and ProfileString stay null and Users keeps the default [1].
        /// Errors are shown in a message box rather than thrown.
        /// </summary>
        public AndroidProfiles(string ProfileID) : this()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT * FROM androidprofiles WHERE `ProfileID` = @ProfileID;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ProfileID", ProfileID);
                MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

                if (dr.Read())
                {
                    // This builds a separate object that is thrown away; the current instance
                    // already has Users from the parameterless constructor, and GetUsers below
                    // replaces it.
                    new AndroidProfiles();

                    this.ProfileID = dr.GetValue<string>(0);
                    ProfileString = dr.GetValue<string>(1);
                    GetUsers(dr.GetValue<string>(2));
                }

                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the profile string for an id, or "" when no row matches or the query fails.
        /// </summary>
        public static string GetProfileString(string ProfileID)
        {
            string pr = "";
            MySQLClass.cmd1.CommandText = "select profilestring from androidprofiles where profileid = @ProfileID ;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@ProfileID", ProfileID);
            MySqlDataReader dr = null;
            try
            {
                dr = MySQLClass.cmd1.ExecuteReader();
                if (dr.Read())
                    pr = dr.GetValue<string>(0);
                else
                    pr = "";
            }
            catch
            {
                pr = "";
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            return pr;
        }

        /// <summary>
        /// Lists "id-string" labels for profiles whose users column contains usrid as a whole
        /// entry. For usrid 5, "15,5" matches through its "5" entry, but "15" alone does not. When
        /// showDef is true, the profile with id "1" is listed whatever its users.
        /// </summary>
        public static List<string> GetAndroidProfile(int usrid, bool showDef = false)
        {
            var list = new List<string>();
            MySQLClass.cmd1.CommandText = "select concat(profileid,'-',profilestring),users,profileid from androidprofiles ";
            using (MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader())
            {
                string nv = "";
                while (dr.Read())
                {
                    nv = dr.GetValue<string>(1).Split(',').FirstOrDefault(it => it == usrid.ToString());
                    if (showDef && dr.GetValue<string>(2).Equals("1"))
                        list.Add(dr.GetValue<string>(0));
                    else if (nv != null)
                        list.Add(dr.GetValue<string>(0));
                }
            }

            return list;
        }

        /// <summary>
        /// Builds one instance per row. GetUsers replaces the default [1] list with the row's own
        /// users.
        /// </summary>
        public static List<AndroidProfiles> GetAllProfiles()
        {
            List<AndroidProfiles> aList = new List<AndroidProfiles>();
            MySQLClass.cmd1.CommandText = "select * from androidprofiles ; ";
            MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();
            try
            {
                while (dr.Read())
                {
                    AndroidProfiles ap = new AndroidProfiles();
                    ap.ProfileID = dr.GetValue<string>(0);
                    ap.ProfileString = dr.GetValue<string>(1);
                    ap.GetUsers(dr.GetValue<string>(2));

                    aList.Add(ap);
                }
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }
            if (dr != null)
                dr.Close();

            return aList;
        }

        /// <summary>
        /// ProfileID is sent as NULL so the database assigns it. It is then set from
        /// MAX(profileid), fetched through Functions.GetVal2. Any failure returns false without a
        /// message.
        /// </summary>
        public bool Insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO androidprofiles VALUES(NULL,@ProfileString,@Users);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ProfileString", ProfileString);
                MySQLClass.cmd1.Parameters.AddWithValue("@Users", FillUsers());
                MySQLClass.cmd1.ExecuteNonQuery();
                ProfileID = Functions.GetVal2("MAX(profileid)", "androidprofiles", "true", null);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the string and users of the row matching the current ProfileID, so ProfileID
        /// must already be set, either by loading or by Insert.
        /// </summary>
        public bool Update()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                    "UPDATE androidprofiles SET `ProfileString` = @ProfileString,`users` = @Users WHERE `ProfileID` = @ProfileID;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ProfileString", ProfileString);
                MySQLClass.cmd1.Parameters.AddWithValue("@ProfileID", ProfileID);
                MySQLClass.cmd1.Parameters.AddWithValue("@Users", FillUsers());
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes the row matching the current ProfileID. The object itself is left unchanged.
        /// </summary>
        public bool Delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM androidprofiles WHERE `ProfileID` = @ProfileID;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ProfileID", ProfileID);
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns all profile strings in ProfileID order, or null after showing the error.
        /// </summary>
        public static List<string> GetAllProfilesStrings()
        {
            try
            {
                List<string> profilesString = new List<string>();

                MySQLClass.cmd1.CommandText = String.Format("SELECT ProfileString FROM androidprofiles Order By ProfileID;");
                MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

                while (dr.Read())
                {
                    profilesString.Add(dr.GetValue<string>(0));
                }
                dr.Close();

                return profilesString;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the row count as text, or "" if the query fails.
        /// </summary>
        public static string GetProfilesCount()
        {
            string userCount = "";

            try
            {
                MySQLClass.cmd1.CommandText = String.Format("SELECT Count(ProfileID) FROM androidprofiles;");
                MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

                if (dr.Read())
                {
                    userCount = dr.GetValue<string>(0);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return userCount;
        }

        /// <summary>
        /// Finds a profile by its string and uses only the first row read. Returns null when
        /// nothing matches or on error. With W_Users false, Users is not read from the row and
        /// keeps the default [1].
        /// </summary>
        public static AndroidProfiles GetProfile(string ProfileString, bool W_Users = true)
        {
            try
            {
                AndroidProfiles temp = null;

                MySQLClass.cmd1.CommandText = "SELECT * FROM androidprofiles WHERE ProfileString = @ProfileString;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@ProfileString", ProfileString);
                MySqlDataReader dr = MySQLClass.cmd1.ExecuteReader();

                if (dr.Read())
                {
                    temp = new AndroidProfiles();
                    temp.ProfileID = dr.GetValue<string>(0);
                    temp.ProfileString = dr.GetValue<string>(1);

                    if (W_Users)
                        temp.GetUsers(dr.GetValue<string>(2));
                }

                dr.Close();

                return temp;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Like GetProfile but keyed by id. A caller may pass its own command instead of the shared
        /// one. A blank id returns null without querying.
        /// </summary>
        public static AndroidProfiles GetProfileById(string ProfileID, bool W_Users = true, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd1;

            try
            {
                AndroidProfiles temp = null;

                if (string.IsNullOrWhiteSpace(ProfileID))
                    return temp;

                cmd1.CommandText = "SELECT * FROM androidprofiles WHERE Profileid = @ProfileID;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@ProfileID", ProfileID);
                MySqlDataReader dr = cmd1.ExecuteReader();

                if (dr.Read())
                {
                    temp = new AndroidProfiles();
                    temp.ProfileID = dr.GetValue<string>(0);
                    temp.ProfileString = dr.GetValue<string>(1);

                    if (W_Users)
                        temp.GetUsers(dr.GetValue<string>(2));
                }

                dr.Close();
                return temp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }
    }
}
