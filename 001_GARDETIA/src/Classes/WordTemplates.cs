/*
 * Maps rows of the wordtemplates table to objects and inserts, updates, deletes and looks up those
 * rows through the shared MySQLClass.cmd1 command. Every method overwrites that command's text,
 * and all but the distinct-name query clear its parameters before binding their own, so calls must
 * run one after another. Rows are grouped by TempString: the list methods filter on it or return
 * its distinct values. Readers are closed before a method returns so that the command can be
 * reused.
 */
using System;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    public class WordTemplates
    {
        public Int64 Id { get; set; }
        public string TempString { get; set; }
        public string WordVariable { get; set; }
        public string WordValue { get; set; }
        public string WordName { get; set; }

        /// <summary>
        /// Empty strings instead of null mean a new object writes "" for any column that was never
        /// set.
        /// </summary>
        public WordTemplates()
        {
            TempString = "";
            WordVariable = "";
            WordValue = "";
            WordName = "";
        }

        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " INSERT INTO wordtemplates (TempString,WordVariable,WordValue,WordName) VALUES (?TempString, ?WordVariable, ?WordValue, ?WordName);";
                // Both statements run in one call. ExecuteScalar returns the first value of the
                // first result set; the INSERT produces no result set, so that value is the id
                // from SELECT LAST_INSERT_ID().
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?TempString", TempString ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordVariable", WordVariable ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordValue", WordValue ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordName", WordName ?? ""));
                this.Id = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());

                return true;
            }
            catch (MySqlException) { }

            // Only MySqlException is caught: the method then returns false and Id keeps its
            // previous value. Any other exception propagates.
            return false;
        }

        public bool update()
        {
            try
            {
                // The affected-row count is not checked, so an Id that matches no row still
                // returns true.
                MySQLClass.cmd1.CommandText = " UPDATE wordtemplates SET "
                                        + " TempString = ?TempString, "
                                        + " WordVariable = ?WordVariable, "
                                        + " WordValue = ?WordValue, "
                                        + " WordName = ?WordName "
                                        + " WHERE Id = '" + Id + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?TempString", TempString ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordVariable", WordVariable ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordValue", WordValue ?? ""));
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordName", WordName ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        public bool delete()
        {
            try
            {
                // A row is deleted only if both Id and WordVariable match. As with update, the
                // method returns true even when nothing was removed.
                MySQLClass.cmd1.CommandText = " DELETE FROM wordtemplates "
                                        + " WHERE Id = '" + Id + "' AND WordVariable = ?WordVariable;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordVariable", WordVariable ?? ""));
                MySQLClass.cmd1.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException) { }

            return false;

        }

        public void retreiveWordTemplates(Int64 ID)
        {
            MySQLClass.cmd1.CommandText = "SELECT * "
                                        + "FROM wordtemplates WHERE Id = ?ID LIMIT 1;";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?ID", ID));

            // Unlike the list methods, a failing read propagates here; the reader is still closed.
            var reader = MySQLClass.cmd1.ExecuteReader();
            try
            {
                if (reader.Read())
                {
                    // Id comes from the argument, and columns 1–4 are read by position, so this
                    // relies on the column order Id, TempString, WordVariable, WordValue,
                    // WordName. When no row matches, the object keeps its earlier values.
                    this.Id = ID;
                    this.TempString = reader.GetValue<string>(1);
                    this.WordVariable = reader.GetValue<string>(2);
                    this.WordValue = reader.GetValue<string>(3);
                    this.WordName = reader.GetValue<string>(4);
                }
            }
            finally { reader.Close(); }
        }

        public static List<WordTemplates> liWordTemplates(string TempName)
        {
            List<WordTemplates> wt = new List<WordTemplates>();
            WordTemplates w = null;

            MySqlDataReader reader = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM wordtemplates WHERE TempString = ?TempName; ";
            MySQLClass.cmd1.Parameters.Clear();
            // A null name is sent as "", so it matches only rows whose TempString is empty.
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?TempName", TempName ?? ""));
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    w = new WordTemplates();
                    w.Id = reader.GetInt64(0);
                    w.TempString = reader.GetValue<string>(1);
                    w.WordVariable = reader.GetValue<string>(2);
                    w.WordValue = reader.GetValue<string>(3);
                    w.WordName = reader.GetValue<string>(4);
                    wt.Add(w);
                }
            }
            catch { }
            finally { if (reader != null) reader.Close(); }

            // Any failure during the read is swallowed, so the list holds the rows read before the
            // failure, or none. Callers cannot tell an error from an empty result.
            return wt;
        }

        public static List<string> liWordTemplatesString()
        {
            List<string> wt = new List<string>();
            MySqlDataReader reader = null;

            MySQLClass.cmd1.CommandText = "SELECT DISTINCT TempString FROM wordtemplates; ";
            try
            {
                reader = MySQLClass.cmd1.ExecuteReader();
                while (reader.Read())
                {
                    wt.Add(reader.GetValue<string>(0));
                }
            }
            catch { }
            finally { if (reader != null) reader.Close(); }

            // Each distinct TempString appears once. On an error the list is partial or empty, as
            // in liWordTemplates.
            return wt;
        }
    }
}
