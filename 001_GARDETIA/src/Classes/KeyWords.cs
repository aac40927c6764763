/*
 * Keeps keyword strings in the keywords table and offers lookups over them: full rows, bare
 * strings, and a search returning up to ten words that contain any typed term. All statements use
 * the shared MySQLClass.cmd1; the write methods catch only MySqlException and report false, so
 * other exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;

namespace GARDETIA.Classes
{
    public class KeyWords
    {

        public long ID { get; set; }
        public string Word { get; set; }



        public KeyWords()
        {
            Word = "";
        }

        public bool insert()
        {
            try
            {
                MySQLClass.cmd1.CommandText =
                     " INSERT INTO keywords (Word) VALUES (?Word);";
                // The appended SELECT makes ExecuteScalar return the new key, stored in ID.
                MySQLClass.cmd1.CommandText += "SELECT LAST_INSERT_ID();";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Word", Word));
                ID = Convert.ToInt64(MySQLClass.cmd1.ExecuteScalar());
                return true;
            }
            catch (MySqlException)
            {
            }

            return false;
        }

        public bool update()
        {
            try
            {
                // Word goes in as a parameter and ID is the match key; true is returned even when
                // no row matches.
                MySQLClass.cmd1.CommandText =
                    " UPDATE keywords SET " +
                    " Word = ?Word " +
                    " WHERE ID = '" + ID.ToString() + "';";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?Word", Word));

                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException)
            {
            }


            return false;

        }

        public bool delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = " DELETE FROM keywords WHERE ID = '" + ID.ToString() + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException) { }

            return false;
        }

        public static List<KeyWords> AllKeyWords()
        {
            List<KeyWords> _lst = new List<KeyWords>();
            MySQLClass.cmd1.CommandText = "SELECT * FROM keywords;";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            while (Reader.Read())
            {
                KeyWords _item = new KeyWords();
                _item.ID = Reader.GetInt64(Reader.GetOrdinal("ID"));
                // The as cast leaves Word null when the column is NULL.
                _item.Word = Reader["Word"] as string;

                _lst.Add(_item);
            }
            Reader.Close();

            return _lst;

        }

        public static List<string> AllKeyWordsString(bool DefaultVal = false)
        {
            List<string> _lst = new List<string>();
            MySQLClass.cmd1.CommandText = "SELECT Word FROM keywords;";
            MySqlDataReader Reader = MySQLClass.cmd1.ExecuteReader();
            // With DefaultVal the list begins with an empty string before any keyword, e.g. ["",
            // "red", "blue"].
            if (DefaultVal)
                _lst.Add("");

            while (Reader.Read())
            {
                _lst.Add(Reader.GetValue<string>(0));
            }
            Reader.Close();

            return _lst;

        }


        public static DataTable SearcherByColumn(string SearchString)
        {
            string sql_where1 = "";
            string sql_where2 = "";
            string colname = "Word";
            // Splitting on single spaces yields empty entries for repeated spaces; they are
            // skipped but still use up an index, so "ab  cd" binds ?search0 and ?search2. Each
            // term becomes its own LIKE '%term%' test, joined by OR.
            string[] Multisearch = SearchString.Split(' ');
            MySQLClass.cmd1.Parameters.Clear();
            for (int i = 0; i < Multisearch.Length; i++)
            {
                if (!Multisearch[i].Equals(""))
                {
                    string paramName = "?search" + i.ToString();
                    sql_where2 += " " + colname + " like CONCAT('%', " + paramName + ", '%') OR ";
                    MySQLClass.cmd1.Parameters.Add(new MySqlParameter(paramName, FunctionsClass.StringChange(Multisearch[i])));
                }

            }
            if (!sql_where2.Equals(""))
            {
                // Removes the trailing " OR " (four characters) left after the last term.
                sql_where2 = sql_where2.Substring(0, sql_where2.Length - 4);
                sql_where1 += " (" + sql_where2 + ") ";
            }

            // With no non-empty term there is no WHERE clause, and the first words are returned.
            MySQLClass.cmd1.CommandText = " SELECT DISTINCT Word  FROM keywords "
                                         + (sql_where1 != "" ? " WHERE " + sql_where1 : "")
                                         + " ORDER BY Word DESC LIMIT 10;";
            DataTable dt = new DataTable();
            MySqlDataAdapter adaprt = new MySqlDataAdapter(MySQLClass.cmd1);
            adaprt.Fill(dt);
            return dt;
        }

    }
}
