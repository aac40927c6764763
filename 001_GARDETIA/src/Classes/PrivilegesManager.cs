/*
 * Stores and loads rows of privilegesmanager, each linking a form name and a component name to a
 * privilege category, using the shared MySQLClass.cmd1 command. Rows are written one at a time
 * through insert, update and delete. They are read back either singly by id or as the list for one
 * form and category. Every method rewrites the command's text and parameters, so calls must run
 * one after another.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GARDETIA.Classes.Database;
using System.Collections.Concurrent;
using System.Data;
using System.Security.Cryptography;

namespace GARDETIA.Classes
{
    class PrivilegesManager
    {
        public Int64 PrivilegesManagerId { get; set; }
        public string FormName { get; set; }
        public Int64 PrivilegesCategoryID { get; set; }
        public string ComponentName { get; set; }

        /// <summary>
        /// Adds this link as a new row and stores the server-generated id in PrivilegesManagerId,
        /// read from the SELECT LAST_INSERT_ID() appended to the same batch. The category id is
        /// written into the SQL text in quotes, while the names are bound as parameters with null
        /// becoming empty. Returns false on a MySqlException.
        /// </summary>
        public bool insert()

        {
            try
            {
                Classes.Database.MySQLClass.cmd1.CommandText = "INSERT INTO privilegesmanager " +
                                      "(PrivilegesManagerId,FormName,PrivilegesCategoryID,ComponentName " +
                                      ")" + " VALUES (null,?FormName" +
                                          ",'" + PrivilegesCategoryID + "'" +
                                          ",?ComponentName" +
                                          ");";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FormName", FormName ?? ""));
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ComponentName", ComponentName ?? ""));

                Classes.Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                long lastId = Convert.ToInt64(Classes.Database.MySQLClass.cmd1.ExecuteScalar());
                this.PrivilegesManagerId = lastId;

                return true;

            }
            catch (MySqlException)
            {
            }

            return false;
        }

        /// <summary>
        /// Rewrites the form name, category and component of the row with this PrivilegesManagerId.
        /// A result of true means the statement ran, not that a row matched.
        /// </summary>
        public bool update()
        {
            try
            {

                Classes.Database.MySQLClass.cmd1.CommandText =
                "UPDATE privilegesmanager SET FormName = ?FormName" +
                     ",PrivilegesCategoryID = '" + PrivilegesCategoryID + "'" +
                      ", ComponentName = ?ComponentName" +

                     " WHERE PrivilegesManagerId = " + PrivilegesManagerId + ";";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FormName", FormName ?? ""));
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ComponentName", ComponentName ?? ""));

                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();

                return true;

            }
            catch (MySqlException)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes by the combination of category, form name and component name rather than by
        /// PrivilegesManagerId, so every row with that combination is removed. Any exception gives
        /// false.
        /// </summary>
        public bool delete()
        {
            try
            {
            
                Classes.Database.MySQLClass.cmd1.CommandText = "DELETE FROM privilegesmanager " +

                     " WHERE PrivilegesCategoryID = '" + PrivilegesCategoryID + "'"
                     +" AND FormName = ?FormName"
                     +" AND ComponentName = ?ComponentName" +
                     " ;";
                Classes.Database.MySQLClass.cmd1.Parameters.Clear();
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?FormName", FormName ?? ""));
                Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ComponentName", ComponentName ?? ""));
                Classes.Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns all links for one form and one category. The category id arrives as a string and
        /// is bound as one, leaving MySQL to compare it with the stored number. Null arguments are
        /// bound as empty strings.
        /// </summary>
        public static List<PrivilegesManager> retrievePrivilegesManagerList(string dumFormName,string dumCatId)
        {
            List<PrivilegesManager> Plist = new List<PrivilegesManager>();
            MySqlDataReader reader;
            string whereStr = " Where ?dumFormName = FormName" +
            " AND ?dumCatId = PrivilegesCategoryID" +
                 " ;";
            Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM " +
            " privilegesmanager " + whereStr;
            Classes.Database.MySQLClass.cmd1.Parameters.Clear();
            Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dumFormName", dumFormName ?? ""));
            Classes.Database.MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?dumCatId", dumCatId ?? ""));
            Console.WriteLine(Classes.Database.MySQLClass.cmd1.CommandText);
            reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();
            while (reader.Read())
            {
                PrivilegesManager p = new PrivilegesManager();
                // Columns are looked up by name here, so their order in the table does not matter,
                // unlike in retrieve.
                p.PrivilegesCategoryID = reader.GetInt64(
                    reader.GetOrdinal("PrivilegesCategoryID"));
                p.PrivilegesManagerId = reader.GetInt64(
                    reader.GetOrdinal("PrivilegesManagerId"));
                p.FormName = reader.GetValue<string>(
                    reader.GetOrdinal("FormName"));
                p.ComponentName = reader.GetValue<string>(
                    reader.GetOrdinal("ComponentName"));
                Plist.Add(p);
            }
           
            reader.Close();
            return Plist;
        }

        /// <summary>
        /// Loads the row with the given id into this object and returns true, or returns false when
        /// none matches or a read fails. Columns are read by position in the order id, form name,
        /// category id, component name, so this depends on the table's column order. Once the query
        /// has run, the finally closes the reader on every path.
        /// </summary>
        public bool retrieve(Int64 id)
        {
            Classes.Database.MySQLClass.cmd1.CommandText = "SELECT * FROM " +
                        " privilegesmanager " +
                             "WHERE PrivilegesManagerId = " + id + " LIMIT 1;";


            MySqlDataReader reader = Classes.Database.MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (reader.Read())
                {
                    int i = 0;
                    this.PrivilegesManagerId = reader.GetInt64(i++);
                    this.FormName = reader.GetValue<string>(i++);
                    this.PrivilegesCategoryID = reader.GetInt64(i++);
                    this.ComponentName = reader.GetValue<string>(i++);                    
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {

                return false;
            }
            finally
            {
                reader.Close();
            }
        }
       
     }
}
