/*
 * Maps category_user rows, each of which links a user id to a privileges category id, running
 * every query on the shared MySQLClass.cmd1. insert, update and delete write the object's fields
 * to the table. retrieve and retrieveViaUser fill the object from one row and report whether it
 * was found, and retrieveCategory_UserList returns every link of one category.
 */
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

namespace GARDETIA.Classes
{
    class Category_User
    {
        public long Category_UserId { get; set; }

        public long UserId { get; set; }

        public long PrivilegesCategoryID { get; set; }

        /// <summary>
        /// Passes null for Category_UserId and reads the generated key back into this object
        /// through the batched LAST_INSERT_ID.
        /// </summary>
        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "INSERT INTO category_user (Category_UserId,UserId ,PrivilegesCategoryID) VALUES (null,'" + UserId.ToString() + "', '" + PrivilegesCategoryID.ToString() + "');";
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Category_UserId = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        public bool update()
        {
            try
            {
                // The WHERE matches on the Category_UserId key, so only this row is changed.
                MySQLClass.cmd1.CommandText = "UPDATE category_user SET Category_UserId = '" + Category_UserId.ToString() + "', UserId = '" + UserId.ToString() + "', PrivilegesCategoryID = '" + PrivilegesCategoryID.ToString() + "' WHERE Category_UserId = " + Category_UserId.ToString() + ";";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        /// <summary>
        /// Matches on the user and category pair instead of the key, so every row linking this user
        /// to this category is removed, duplicates included.
        /// </summary>
        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM category_user  WHERE PrivilegesCategoryID = '" + PrivilegesCategoryID.ToString() + "' AND UserId = '" + UserId.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }


        //Handle Cat_User
        //------------------------------------------------------------------------------------------------------------
        public static List<Category_User> retrieveCategory_UserList(string dumCatId)
        {
            List<Category_User> resources = new List<Category_User>();
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM  category_user Where @dumCatId = PrivilegesCategoryID;";
            MySQLClass.cmd1.Parameters.AddWithValue("@dumCatId", dumCatId ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                Category_User user = new Category_User();
                user.Category_UserId = reader.GetInt64(reader.GetOrdinal("Category_UserId"));
                user.PrivilegesCategoryID = reader.GetInt64(reader.GetOrdinal("PrivilegesCategoryID"));
                user.UserId = reader.GetInt64(reader.GetOrdinal("UserId"));
                resources.Add(user);
            }
            reader.Close();
            return resources;
        }

        /// <summary>
        /// Fills the object from the first row for the user and returns true; it returns false when
        /// there is no row or reading fails. The finally closes the reader on every path, including
        /// the returns inside the try.
        /// </summary>
        public bool retrieveViaUser(string usrId)
        {
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM  category_user WHERE UserId = @usrId LIMIT 1;";
            MySQLClass.cmd1.Parameters.AddWithValue("@usrId", usrId ?? "");

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (reader.Read())
                {
                    // The positional reads assume the column order Category_UserId, UserId,
                    // PrivilegesCategoryID.
                    int i = 0;
                    Category_UserId = reader.GetInt64(i++);
                    UserId = reader.GetInt64(i++);

                    PrivilegesCategoryID = reader.GetInt64(i++);
                    return true;
                }
                else
                    return false;
            }
            catch { return false; }
            finally { reader.Close(); }
        }

        /// <summary>
        /// Loads the row with this key into the object; it returns true if the row is found, and
        /// false if it is missing or reading fails.
        /// </summary>
        public bool retrieve(long id)
        {
            MySQLClass.cmd1.CommandText = "SELECT * FROM  category_user WHERE Category_UserId = " + id.ToString() + " LIMIT 1;";

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (reader.Read())
                {
                    int i = 0;

                    Category_UserId = reader.GetInt64(i++);
                    UserId = reader.GetInt64(i++);
                    PrivilegesCategoryID = reader.GetInt64(i++);

                    return true;
                }
                else
                    return false;
            }
            catch { return false; }
            finally { reader.Close(); }
        }
    }
}
