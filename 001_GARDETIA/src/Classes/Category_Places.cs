/*
 * Maps rows of the category_places table, each of which gives a privileges category (Cat_user) a
 * privilege string on a place, following the same pattern as the account mapping: instance methods
 * write one row from the object's properties, and static methods read rows back as objects, a
 * single privilege, counts or a list of active places. StrQuery holds the DDL for the table, and
 * its column order Id, Cat_user, PlaceId, Privilege is the order the positional reads rely on.
 * Queries run on the shared commands of MySQLClass unless a command is passed in.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARDETIA.Classes
{
    public class Category_Places
    {
        public long Id { get; set; }

        public long Cat_user { get; set; }

        public string PlaceId { get; set; }

        public string Privilege { get; set; }

        /// <summary>
        /// Creation DDL for the table; it is only stored here and is not executed in this class. Id
        /// is AUTO_INCREMENT, which is the value LAST_INSERT_ID in insert reads back.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS Category_Places(" +
            "Id BIGINT AUTO_INCREMENT," +
            "Cat_user BIGINT(20)," +
            "PlaceId VARCHAR(30)," +
            "Privilege VARCHAR(15)," +
            "PRIMARY KEY(Id)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        //=========================================================
        public Category_Places()
        {
            PlaceId = "";
            Privilege = "";
        }

        //=========================================================
        public bool insert()
        {
            // Only MySqlException becomes false; other exceptions propagate to the caller.
            try
            {
                // Cleared so that parameters left on the shared command by an earlier query are
                // not sent with this one.
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = " INSERT INTO category_places (Cat_user,PlaceId,Privilege) VALUES ('" + Cat_user.ToString() + "', @PlaceId, @Privilege);";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.AddWithValue("@PlaceId", PlaceId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Privilege", Privilege ?? "");
                // The batched SELECT LAST_INSERT_ID() returns the Id just generated on this
                // connection.
                Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        //=========================================================
        public bool update()
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                // Rewrites every column of the row with key Id; a missing Id updates nothing and
                // still returns true.
                MySQLClass.cmd1.CommandText = " UPDATE category_places " +
                             "SET  Cat_user = '" + Cat_user.ToString() + "', " +
                                  " PlaceId = @PlaceId, " +
                                  " Privilege = @Privilege " +
                                  " WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.Parameters.AddWithValue("@PlaceId", PlaceId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@Privilege", Privilege ?? "");

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        //=========================================================
        public bool delete()
        {
            try
            {
                // Deletes by Id; any exception is turned into false.
                MySQLClass.cmd1.CommandText = "DELETE FROM category_places WHERE Id = '" + Id.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch
            {
                return false;
            }
        }

        //=========================================================
        public static string Cat_User_Acc_Privilege(string placeId, string UserId, MySqlCommand cmd1)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.cmd3;

            cmd1.Parameters.Clear();
            cmd1.CommandText = "SELECT ca.* FROM category_places AS ca JOIN privilegescategories AS cu ON ca.Cat_user = cu.CategoryID JOIN users AS us ON us.theCategoryId = cu.CategoryID WHERE us.USERID = @UserId AND ca.placeId = @placeId;";
            cmd1.Parameters.AddWithValue("@UserId", UserId ?? "");
            cmd1.Parameters.AddWithValue("@placeId", placeId ?? "");

            MySqlDataReader reader = cmd1.ExecuteReader();
            string result = "";

            if (reader.Read())
                result = reader["Privilege"] as string;

            reader.Close();
            return result;
        }

        //=========================================================
        public static int Count_Cat_User_Acc_Privilege(string UserId = "")
        {
            if (string.IsNullOrWhiteSpace(UserId))
                UserId = UserParameter.CurrentUser.UserId.ToString();

            MySQLClass.cmd3.Parameters.Clear();
            MySQLClass.cmd3.CommandText = "SELECT Count(ca.id) FROM category_places AS ca JOIN privilegescategories AS cu ON ca.Cat_user = cu.CategoryID JOIN users AS us ON us.theCategoryId = cu.CategoryID WHERE us.USERID = @UserId;";
            MySQLClass.cmd3.Parameters.AddWithValue("@UserId", UserId ?? "");

            MySqlDataReader reader = MySQLClass.cmd3.ExecuteReader();
            int result = 0;

            if (reader.Read())
            {
                result = reader.GetInt32(0);
            }
            reader.Close();
            return result;
        }

        //=========================================================
        public void retrieveCatAcc(string Cat_user)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM category_places WHERE Cat_user = @Cat_user LIMIT 1;";
            MySQLClass.cmd1.Parameters.AddWithValue("@Cat_user", Cat_user ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (reader.Read())
                {
                    Id = reader.GetInt64(0);
                    this.Cat_user = reader.GetInt64(1);
                    PlaceId = reader.GetValue<string>(2);
                    Privilege = reader.GetValue<string>(3);
                }
            }
            catch { }
            finally
            {
                reader.Close();
            }
        }

        //=========================================================
        public static List<Category_Places> AllCategoryAccounts(string UserId)
        {
            List<Category_Places> resources = new List<Category_Places>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT CA.* FROM category_places AS CA JOIN privilegescategories AS PC ON CA.Cat_user = PC.CategoryID JOIN users AS US ON US.theCategoryId = PC.CategoryID WHERE US.USERID = @UserId;";
            MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                Category_Places temp = new Category_Places();
                temp.Id = reader.GetInt64(0);
                temp.Cat_user = reader.GetInt64(1);
                temp.PlaceId = reader.GetValue<string>(2);
                temp.Privilege = reader.GetValue<string>(3);
                resources.Add(temp);
            }
            reader.Close();
            return resources;
        }

        //=========================================================
        public static bool CheckIFHas2PrivlgesExist(string UserId, string PlaceId, bool flag)
        {
            try
            {
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.CommandText = "SELECT Count(category_places.id) FROM category_places WHERE Cat_user = @UserId AND PlaceId = @PlaceId;";
                MySQLClass.cmd1.Parameters.AddWithValue("@UserId", UserId ?? "");
                MySQLClass.cmd1.Parameters.AddWithValue("@PlaceId", PlaceId ?? "");

                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

                if (reader.HasRows)
                {
                    reader.Read();
                    int count = reader.GetInt32(0);
                    reader.Close();

                    if (flag)
                    {
                        if (count == 1)
                            return true;
                        else
                            return false;
                    }
                    else if (count > 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException) { }
            return false;
        }
        //=======================================================================
        public static List<Tuple<Places, int>> GetPlacesPrivileges(int userID)
        {
            List<Tuple<Places, int>> output = new List<Tuple<Places, int>>();
            MySqlDataReader reader = null;

            try
            {
                MySQLClass.cmd1.CommandText = "SELECT p.`addressid`, p.`addressstring`, IFNULL(privilege,-1) FROM " +
                    "(SELECT PlaceId AS accid, IFNULL(addressid, -1) AS placeid FROM accounts " +
                    "LEFT JOIN places ON address = addressid GROUP BY address) AS ap LEFT JOIN category_places " +
                    "ON PlaceId = ap.accid AND cat_user = " + userID.ToString() + " RIGHT JOIN places AS p ON ap.placeid = p.addressid " +
                    "WHERE p.isactive = 'Y' ;";

                reader = MySQLClass.cmd1.ExecuteReader();

                if (!reader.HasRows)
                {
                    reader.Close();
                    foreach (Places place in Places.AllPlaces(false))
                    {
                        output.Add(new Tuple<Places, int>(place, Privileges.Priv_NoActionRequired));
                    }
                }
                else
                    while (reader.Read())
                    {
                        Places place = new Places(reader.GetInt32(0), reader.GetValue<string>(1));
                        // The WHERE keeps only active places, so the flag is set directly.
                        place.isActive = 'Y';

                        output.Add(new Tuple<Places, int>(place, reader.GetInt32(2)));
                    }
            }
            catch (MySqlException) { }
            // Also reached after a caught MySqlException, so the reader is closed and the partial
            // list is returned.
            if (reader != null && !reader.IsClosed)
                reader.Close();

            return output;
        }
    }
}
