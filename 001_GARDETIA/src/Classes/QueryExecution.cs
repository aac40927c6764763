/*
 * Stores named SQL statements in the queryexecution table and runs any statement text, returning
 * results as DataTables. Like the other data classes it works through the shared
 * Database.MySQLClass.cmd1 and overwrites its text on each call. insert, update and delete act on
 * the current object's Id, while the static methods list, load or execute. StrQuery defines the
 * three columns that the load method reads by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using GARDETIA.Classes.Database;
namespace GARDETIA.Classes
{
    public class QueryExecution
    {
        #region Properties
        /// <summary>
        /// Creates the table only if it is absent; its column order Id, QueryName, QueryString is
        /// what retreiveQueryExecution assumes when it reads ordinals 0 to 2. This class never runs
        /// the statement itself.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS QueryExecution (" +
                    "Id INT AUTO_INCREMENT," +
                        "QueryName VARCHAR(100)," +
                        "QueryString TEXT," +
                        "PRIMARY KEY(Id)" +
                        ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        public Int64 Id { get; set; }
        public string QueryName { get; set; }
        public string QueryString { get; set; }

        #endregion

        #region constructors
        public QueryExecution()
        {
            QueryName = "";
            QueryString = "";
        }

        #endregion

        #region methods
        /// <summary>
        /// Parameters are added before SELECT LAST_INSERT_ID() is appended; the order does not
        /// matter because values bind at execution. Id receives the new key. On a MySqlException
        /// the method returns false and Id is unchanged.
        /// </summary>
        public bool insert()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " INSERT INTO queryexecution (QueryName,QueryString) VALUES (?QueryName,?QueryString);";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add("?QueryName", MySql.Data.MySqlClient.MySqlDbType.VarChar).Value = QueryName;
                Database.MySQLClass.cmd1.Parameters.Add("?QueryString", MySql.Data.MySqlClient.MySqlDbType.VarChar).Value = QueryString;
                Database.MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                Id = Convert.ToInt64(Database.MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }

        public bool update()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " UPDATE queryexecution SET " +
                " QueryName = ?QueryName, " +
                " QueryString = ?QueryString " +
                " WHERE Id = ?Id;";
                Database.MySQLClass.cmd1.Parameters.Clear();
                Database.MySQLClass.cmd1.Parameters.Add("?QueryName", MySql.Data.MySqlClient.MySqlDbType.VarChar).Value = QueryName;
                Database.MySQLClass.cmd1.Parameters.Add("?QueryString", MySql.Data.MySqlClient.MySqlDbType.VarChar).Value = QueryString;
                Database.MySQLClass.cmd1.Parameters.Add("?Id", MySql.Data.MySqlClient.MySqlDbType.Int64).Value = Id;
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Removes the row outright, unlike the soft delete used for projects; the key is written
        /// into the SQL text.
        /// </summary>
        public bool delete()
        {
            try
            {
                Database.MySQLClass.cmd1.CommandText = " Delete FROM queryexecution where Id = '" + Id.ToString() + "';";
                Database.MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {

            }
            return false;
        }


        /// <summary>
        /// To Exceute Query uses
        /// </summary>
        /// <param name="Query">String</param>
        /// <returns>DataTable</returns>
        public static DataTable ExecuteQuery(string Query)
        {

            // The text runs exactly as given. The parameter collection is not cleared, so it still
            // holds whatever the last parameterised call left. The table's columns follow the
            // statement, and a failing statement throws to the caller.
            Database.MySQLClass.cmd1.CommandText = Query;
            MySql.Data.MySqlClient.MySqlDataAdapter dtAdap = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);

            DataTable DT = new DataTable();
            dtAdap.Fill(DT);
            return DT;
        }

        /// <summary>
        /// Fill List Query
        /// </summary>
        /// <returns>DATATABLE</returns>
        public static DataTable listQueryName()
        {

            // The two columns are renamed with Arabic aliases, which become the DataTable's column
            // names; the highest id comes first.
            Database.MySQLClass.cmd1.CommandText = "SELECT id AS 'الرقم',QueryName AS 'الكويري' FROM queryexecution order by id desc;";
            MySql.Data.MySqlClient.MySqlDataAdapter dtAdap = new MySql.Data.MySqlClient.MySqlDataAdapter(Database.MySQLClass.cmd1);

            DataTable DT = new DataTable();
            dtAdap.Fill(DT);
            return DT;
        }

        /// <summary>
        /// Always returns an object: with no match, Id stays 0 and both strings stay "", so callers
        /// test Id rather than null. The finally block closes the reader even if reading a column
        /// throws.
        /// </summary>
        public static QueryExecution retreiveQueryExecution(string ID)
        {
            QueryExecution Q = new QueryExecution();
            Database.MySQLClass.cmd1.CommandText = "SELECT * FROM queryexecution " +
            "WHERE id = ?ID LIMIT 1;";
            Database.MySQLClass.cmd1.Parameters.Clear();
            Database.MySQLClass.cmd1.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter("?ID", ID));
            MySql.Data.MySqlClient.MySqlDataReader ObjReader;
            ObjReader = Database.MySQLClass.cmd1.ExecuteReader();
            try
            {
            if (ObjReader.Read())
            {
                Q.Id = ObjReader.GetInt64(0);
                Q.QueryName = ObjReader.GetValue<string>(1);
                Q.QueryString = ObjReader.GetValue<string>(2);
            }
            }
            finally
            {
                ObjReader.Close();
            }
            return Q;
        }
        #endregion
    }
}
