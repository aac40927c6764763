/*
 * Maps rows of the projects table to objects and moves them to and from MySQL through the shared
 * static command Database.MySQLClass.cmd1; retreiveProjectString alone uses cmd3. Each database
 * method overwrites that command's text, and methods that bind values clear its parameters first,
 * so calls run one at a time and a reader must be closed before the next call reuses the command.
 * Instance methods insert, update, soft-delete or reload the current object, while static methods
 * build new objects or lists from rows. Activity is a one-character flag, 'Y' or 'N', and delete
 * only flips it, so no method here removes a row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GARDETIA.Classes.Database;
namespace GARDETIA.Classes
{
    public class Projects
    {

        /// <summary>
        /// Database key; on a new object it stays 0 until insert fills it from LAST_INSERT_ID().
        /// </summary>
        public Int64 ProjectId { get; set; }
        public string ProjectString { get; set; }
        public string ProjectDescription { get; set; }
        /// <summary>
        /// Account reference kept as text; new objects start at "0", and UpdateAccountId uses the
        /// current value to find which rows to re-point.
        /// </summary>
        public string ProjectAcc { get; set; }
        /// <summary>
        /// 'Y' while active and 'N' once delete has run; it is sent with ToString() as a
        /// one-character string and read back with GetChar.
        /// </summary>
        public char isActive { get; set; }

        #region constructors
        /// <summary>
        /// ProjectString stays null here; insert and update send "" for it through ??, so no bound
        /// value is null.
        /// </summary>
        public Projects()
        {
            ProjectAcc = "0";
            ProjectDescription = "";
            isActive = 'Y';
        }
        #endregion

        #region methods
        /// <summary>
        /// INSERT and SELECT LAST_INSERT_ID() go as one batch; the INSERT yields no rows, so
        /// ExecuteScalar returns the new key from the SELECT. On a MySqlException the method
        /// returns false and ProjectId keeps its old value.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " INSERT INTO projects (ProjectString,ProjectDescription,ProjectAcc,isActive) VALUES (?ProjectString, ?ProjectDescription, ?ProjectAcc, ?isActive);";
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                // cmd1 is shared, so parameters left by the previous call would otherwise stay
                // attached to this statement.
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectString", ProjectString ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectDescription", ProjectDescription ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectAcc", ProjectAcc ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?isActive", isActive.ToString()));
                ProjectId = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites all four columns of the row whose key equals ProjectId. It returns true even
        /// when no row matched, because the count from ExecuteNonQuery is not checked.
        /// </summary>
        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " UPDATE projects SET " +
                " ProjectString = ?ProjectString, " +
                " ProjectDescription = ?ProjectDescription, " +
                " ProjectAcc = ?ProjectAcc, " +
                " isActive = ?isActive " +
                 " WHERE ProjectId = '" + ProjectId.ToString() + "';";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectString", ProjectString ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectDescription", ProjectDescription ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?ProjectAcc", ProjectAcc ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?isActive", isActive.ToString()));
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Re-points every row whose ProjectAcc equals this object's current ProjectAcc, not only
        /// this project. Example: on a fresh object ProjectAcc is "0", so UpdateAccountId("120")
        /// moves all rows holding "0" to "120". The local value changes only after the statement
        /// succeeds.
        /// </summary>
        public bool UpdateAccountId(string AccountID)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = "UPDATE projects SET ProjectAcc = ?AccountID WHERE ProjectAcc = ?OldAcc;";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?AccountID", AccountID ?? ""));
                Database.MySQLClass.cmd1.Parameters.Add(new MySql.Data.MySqlClient.MySqlParameter("?OldAcc", ProjectAcc ?? ""));
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                ProjectAcc = AccountID;
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Soft delete: the row stays and only isActive becomes 'N'. This hides it from
        /// AllProjects, but the retrieve methods can still load it. The statement has no
        /// placeholders, and the local flag changes only if it succeeds.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " UPDATE projects SET " +
               " isActive = 'N' " +
                " WHERE ProjectId = '" + ProjectId.ToString() + "';";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                isActive = 'N';
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Loads the row with the given key into this object. When no row matches, every property
        /// keeps its previous value, including ProjectId. A text column read with "as string" gives
        /// null when the column is NULL.
        /// </summary>
        public void retreiveProject(Int64 ID)
        {
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM projects " +
            "WHERE ProjectId = ?ID LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = Database.MySQLClass.cmd1.ExecuteReader();

            if (ObjReader.Read())
            {
                ProjectId = ID;
                ProjectString = ObjReader["ProjectString"] as string;
                ProjectDescription = ObjReader["ProjectDescription"] as string;
                ProjectAcc = ObjReader["ProjectAcc"] as string;
                isActive = ObjReader.GetChar(ObjReader.GetOrdinal("isActive"));
            }
            ObjReader.Close();
        }

        /// <summary>
        /// One parameter is matched against both key and name, so "12" finds ProjectId 12 or a
        /// project named "12"; LIMIT 1 keeps the first row returned. The key is read from the row
        /// because the argument may be a name.
        /// </summary>
        public void retreiveProjectByNameOrId(string NameId)
        {
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM projects " +
            "WHERE ProjectId = ?NameId OR ProjectString = ?NameId LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter("?NameId", NameId ?? ""));
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = Database.MySQLClass.cmd1.ExecuteReader();

            if (ObjReader.Read())
            {
                ProjectId = ObjReader.GetInt64(ObjReader.GetOrdinal("ProjectId"));
                ProjectString = ObjReader["ProjectString"] as string;
                ProjectDescription = ObjReader["ProjectDescription"] as string;
                ProjectAcc = ObjReader["ProjectAcc"] as string;
                isActive = ObjReader.GetChar(ObjReader.GetOrdinal("isActive"));
            }
            ObjReader.Close();
        }


        /// <summary>
        /// Returns a new object filled from the matching row, or null when none exists, so callers
        /// must test for null.
        /// </summary>
        public static Projects staticRetreiveProject(Int64 ID)
        {
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM projects " +
            "WHERE ProjectId = '" + ID.ToString() + "' LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = Database.MySQLClass.cmd1.ExecuteReader();
            Projects es = null;
            if (ObjReader.Read())
            {
                es = new Projects();
                es.ProjectId = ID;
                es.ProjectString = ObjReader["ProjectString"] as string;
                es.ProjectDescription = ObjReader["ProjectDescription"] as string;
                es.ProjectAcc = ObjReader["ProjectAcc"] as string;
                es.isActive = ObjReader.GetChar(ObjReader.GetOrdinal("isActive"));
            }
            ObjReader.Close();
            return es;
        }
        /// <summary>
        /// Runs on cmd3, so the text and parameters set on cmd1 are left alone. Returns "" when no
        /// project has that key.
        /// </summary>
        public static string retreiveProjectString(string ID)
        {
            string Proj = "";
            Database.MySQLClass.cmd3.CommandText = "SELECT ProjectString FROM projects WHERE projectId = ?ID LIMIT 1;";
            Database.MySQLClass.cmd3.Parameters.Clear();
            Database.MySQLClass.cmd3.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter("?ID", ID ?? ""));
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = Database.MySQLClass.cmd3.ExecuteReader();
            if (ObjReader.Read())
            {
                Proj = ObjReader.GetValue<string>(0);
            }
            ObjReader.Close();
            return Proj;
        }

        /// <summary>
        /// Only active rows are read. DispAll does not widen the query: it puts an entry with
        /// ProjectId 0 and a fixed label at the head of the list.
        /// </summary>
        public static List<Projects> AllProjects(bool DispAll = false)
        {
            List<Projects> pros = new List<Projects>();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM  projects WHERE isActive = 'Y';";
            MySql.Data.MySqlClient.MySqlDataReader mySqlData = Database.MySQLClass.cmd1.ExecuteReader();
            if (DispAll)
            {
                Projects p = new Projects();
                p.isActive = 'Y';
                p.ProjectId = 0;
                p.ProjectString = "عرض الكل";
                p.ProjectDescription = "";
                p.ProjectAcc = "";
                pros.Add(p);
            }
            while (mySqlData.Read())
            {
                Projects p = new Projects();
                // Set directly instead of read, since the WHERE clause admits only 'Y' rows.
                p.isActive = 'Y';
                p.ProjectId = mySqlData.GetInt64(mySqlData.GetOrdinal("ProjectId"));
                p.ProjectString = mySqlData["ProjectString"] as string;
                p.ProjectDescription = mySqlData["ProjectDescription"] as string;
                p.ProjectAcc = mySqlData["ProjectAcc"] as string;
                pros.Add(p);
            }
            mySqlData.Close();
            return pros;
        }
        /// <summary>
        /// Tells whether any project references the given account; this object's properties are not
        /// used. SELECT EXISTS yields one row holding 0 or 1, so the HasRows branch is the normal
        /// path. A MySqlException also gives false.
        /// </summary>
        public bool CheckExist(string AccountID)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM projects WHERE ProjectAcc = ?AccountID)";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(
                    new MySql.Data.MySqlClient.MySqlParameter("?AccountID", AccountID ?? ""));
                MySql.Data.MySqlClient.MySqlDataReader ObjReader;
                ObjReader = Database.MySQLClass.cmd1.ExecuteReader();
                int Exist=0;
                if (ObjReader.HasRows)
                {
                    ObjReader.Read();
                    Exist = ObjReader.GetInt32(0);
                    ObjReader.Close();
                    if (Exist == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Same check as CheckExist, keyed on ProjectId, with the argument bound as text.
        /// </summary>
        public static bool CheckExistProject(string ProjectId)
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM Projects WHERE ProjectId = ?ProjectId)";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add(
                    new MySql.Data.MySqlClient.MySqlParameter("?ProjectId", ProjectId ?? ""));
                MySql.Data.MySqlClient.MySqlDataReader ObjReader;
                ObjReader = Database.MySQLClass.cmd1.ExecuteReader();
                int Exist = 0;
                if (ObjReader.HasRows)
                {
                    ObjReader.Read();
                    Exist = ObjReader.GetInt32(0);
                    ObjReader.Close();
                    if (Exist == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Asks MySQL to repair the projects table; every exception is swallowed, so the caller
        /// gets no result either way.
        /// </summary>
        public static void Repair()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = "REPAIR TABLE projects;";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch { }
        }
        #endregion
    }
}
