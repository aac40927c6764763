/*
 * Stores and reads a per-id searcher-type list in the accountsearchers table through the shared
 * MySQLClass.cmd1 command, whose text and parameters each query method resets before running.
 * retriveSearcher turns a stored comma list of integers into a bracketed list of absolute values,
 * prefixed with N when the first entry is negative, while insert writes SearcherType back exactly
 * as given. CheckExist and Repair are separate static table checks.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;

namespace GARDETIA.Classes
{
    public class AccountSearchers
    {
        public string SearcherId { get; set; }
        public string SearcherType { get; set; }

        // Constructor
        public AccountSearchers()
        {
        }

        public AccountSearchers(string SearcherId, string SearcherType)
        {
            this.SearcherId = SearcherId;
            this.SearcherType = SearcherType;
        }

        //retrive static Complex
        public static AccountSearchers retriveSearcher(string SearcherId)
        {
            
            AccountSearchers dump = new AccountSearchers();
            dump.SearcherType = "";
            // Leaves SearcherId null and SearcherType empty when no row matches; the reader is
            // closed in finally even if parsing throws.
            MySQLClass.cmd1.CommandText = "SELECT * FROM accountsearchers WHERE SearcherId = ?SearcherId LIMIT 1;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?SearcherId", SearcherId));
            var reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
            string SearcherTypeTmp = "";
            int firstType;
            if (reader.Read())
            {
                dump.SearcherId = (reader["SearcherId"] as string);
                SearcherTypeTmp = (reader["SearcherType"] as string);
                // A negative first entry marks the list as negated, so the result starts with "N".
                // A missing or non-numeric first entry is not marked as negated.
                if(!string.IsNullOrEmpty(SearcherTypeTmp) && int.TryParse(SearcherTypeTmp.Split(',')[0], out firstType) && firstType < 0)
                {
                    dump.SearcherType = "N";
                }    
            }
            if (!string.IsNullOrWhiteSpace(SearcherTypeTmp))
            {
                try
                {
                    // Trace: stored "-3,5" gives "N", then "N(3,5,", the trailing comma is cut and
                    // the result is "N(3,5)". A non-numeric entry throws inside the loop, the
                    // exception is swallowed and the text built so far is kept, such as "(3,".
                    dump.SearcherType += "(";
                    foreach (string type in SearcherTypeTmp.Split(','))
                        dump.SearcherType += Math.Abs(int.Parse(type)).ToString() + ",";
                    dump.SearcherType = dump.SearcherType.Substring(0, dump.SearcherType.Length - 1);
                    dump.SearcherType += ")";
                }
                catch (Exception e)
                {
                }
            }
            }
            finally
            {
                reader.Close();
            }
            return dump;
        }
        public bool insert()
        {
            try
            {
                // REPLACE deletes any row that clashes on a primary or unique key before
                // inserting, so saving an existing id overwrites its type instead of failing. Any
                // exception yields false.
                MySQLClass.cmd1.CommandText = "Replace INTO accountsearchers(SearcherId, SearcherType) VALUES (?SearcherId, ?SearcherType)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?SearcherId", MySqlDbType.VarString)).Value = SearcherId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?SearcherType", MySqlDbType.VarString)).Value = SearcherType;
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
            }
            return false;
        }


        public static bool CheckExist(String Id)
        {
            try
            {
                // The id is matched against either column, and EXISTS always yields one row
                // holding 0 or 1; only a MySqlException is caught, giving false.
                MySQLClass.cmd1.CommandText = "SELECT EXISTS(SELECT 1 FROM accountsearchers WHERE SearcherId = ?Id OR SearcherType = ?Id)";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("?Id", Id);
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    int exist = reader.GetInt32(0);
                    reader.Close();
                    if (exist == 1)
                        return true;
                    else
                        return false;
                }
            }
            catch (MySqlException ex)
            {
            }
            return false;
        }
        public static void Repair()
        {
            try
            {
                // Every error from the repair is discarded, so the caller gets no result either
                // way.
                MySQLClass.cmd1.CommandText = "REPAIR TABLE accountsearchers;";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }
    }
}
