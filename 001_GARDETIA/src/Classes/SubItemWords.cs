/*
 * Keeps translated text for sub-items in the MySQL table SubItemWords, one string per sub-item Id
 * and language id. Writes go through REPLACE. Reads fetch a single string, a list for one Id, or a
 * dictionary of every Id's text in one language. All of them use the shared MySQLClass.cmd1 unless
 * a command is passed in. When no language is given, retreiveSubItemString and AllSubItemDic fall
 * back to HelperVars.lang.
 */
using System.Collections.Generic;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    public class SubItemWords
    {
        public string  theId { get; set; }
        public string LangId { get; set; }
        public string WordString { get; set; }

        /// <summary>
        /// With (theId, LangId) as the key, each sub-item has at most one string per language,
        /// which keeps the keys in AllSubItemDic unique.
        /// </summary>
        public static string StrQuery = "CREATE TABLE IF NOT EXISTS SubItemWords (" +
            " theId VARCHAR(30)," +
            " LangId VARCHAR(30), " +
            " WordString VARCHAR(200)," +
            " PRIMARY KEY(theId,LangId)) ENGINE=MyISAM DEFAULT CHARSET=utf8;";

        public SubItemWords()
        {
            LangId = theId = WordString = "";
        }


        /// <summary>
        /// Inserts or overwrites the text for this theId and LangId; it returns false only when
        /// MySQL raises an error.
        /// </summary>
        public bool REPLACE()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "REPLACE INTO SubItemWords (" +
                                          "theId," +
                                          "LangId," +
                                          "WordString" +
                                          ")"   +
                                          " VALUES "+
                                          "(@theId," +
                                          "@LangId," +
                                          "@WordString);";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@theId", theId);
                MySQLClass.cmd1.Parameters.AddWithValue("@LangId", LangId);
                MySQLClass.cmd1.Parameters.AddWithValue("@WordString", WordString);

                
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex)    { }
            return false;
         }

        /// <summary>
        /// Removes the text in every language for one Id; any exception gives false.
        /// </summary>
        public static bool deleteById(string theId){
            try{
                MySQLClass.cmd1.CommandText = " DELETE FROM SubItemWords " +
                                              " WHERE theId = @theId ;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@theId", theId);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }catch{ }
            return false;
        }
        /// <summary>
        /// Removes the text of a single language for one Id.
        /// </summary>
        public static bool delete(string theId, string LangId)
        {
            try
            {
                MySQLClass.cmd1.CommandText = " DELETE FROM SubItemWords " +
                                              " WHERE theId = @theId AND LangId = @LangId;";
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.AddWithValue("@theId", theId);
                MySQLClass.cmd1.Parameters.AddWithValue("@LangId", LangId);
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch { }
            return false;
        }
         /// <summary>
         /// Returns null when the pair has no row; unlike the other readers here, it always uses
         /// the shared command.
         /// </summary>
         public static SubItemWords retreiveSubItem(string theId, string LangId)
        {

           SubItemWords mySubItemCustom = null;
            MySQLClass.cmd1.CommandText = "SELECT * FROM SubItemWords WHERE theId = @theId AND LangId = @LangId;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@theId", theId);
            MySQLClass.cmd1.Parameters.AddWithValue("@LangId", LangId);
                MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();
            if(reader.Read()){
                mySubItemCustom = new SubItemWords();
                mySubItemCustom.theId = reader.GetValue<string>(0);
                mySubItemCustom.LangId = reader.GetValue<string>(1);
                mySubItemCustom.WordString = reader.GetValue<string>(2);

            }
            reader.Close();
            return mySubItemCustom;
        }
        /// <summary>
        /// Returns the text, or an empty string both when no row exists and when the query throws,
        /// so a caller cannot tell these cases apart.
        /// </summary>
        public static string retreiveSubItemString(string theId, string LangId = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            if (string.IsNullOrWhiteSpace(LangId))
            {
                LangId = HelperVars.lang;
            }

            MySqlDataReader reader = null;
            try
            {
                cmd1.CommandText = "SELECT WordString FROM SubItemWords WHERE theId = @theId AND LangId = @LangId;";
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@theId", theId);
                cmd1.Parameters.AddWithValue("@LangId", LangId);
                reader = cmd1.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetValue<string>(0);
                }
            }
            catch
            {

            }
            finally
            {
                // Runs also after the early return inside the try, so the reader never stays open
                // on the command.
                if (reader != null) reader.Close();
            }
            return "";
        }

        public static List<SubItemWords> AllSubItemWords(string theId, string LangId = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.cmd1;
            }
            List<SubItemWords> MySubItemCustomList = new List<SubItemWords>();
            cmd1.CommandText =
                            " SELECT *"+
                            " FROM SubItemWords " +
                            " WHERE theId "+
                            $" = @theId {(string.IsNullOrWhiteSpace(LangId)?"":" AND LangId = @LangId ")}"+
                            " ORDER BY CAST(theId AS UNSIGNED) ASC;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@theId", theId);
            cmd1.Parameters.AddWithValue("@LangId", LangId);

            MySqlDataReader reader = cmd1.ExecuteReader();

            while (reader.Read())
            {
                SubItemWords mySubItemCustom = new SubItemWords();
                mySubItemCustom.theId = reader.GetValue<string>(0);
                mySubItemCustom.LangId = reader.GetValue<string>(1);
                mySubItemCustom.WordString = reader.GetValue<string>(2);
                MySubItemCustomList.Add(mySubItemCustom);
            }
            reader.Close();
            return MySubItemCustomList;
        }
        /// <summary>
        /// Maps each theId to its text in one language. dic.Add would throw on a repeated theId,
        /// which the table's composite key rules out for a single LangId.
        /// </summary>
        public static Dictionary<string,string> AllSubItemDic(string LangId = "")
        {
            if(string.IsNullOrWhiteSpace(LangId))
            {
                LangId = HelperVars.lang;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            MySQLClass.cmd1.CommandText =
                            " SELECT theId,WordString " +
                            " FROM SubItemWords " +
                            " WHERE LangId = @LangId " +
                            " ORDER BY CAST(theId AS UNSIGNED) ASC;";
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.AddWithValue("@LangId", LangId);

            MySqlDataReader reader = MySQLClass.cmd1.ExecuteReader();

            while (reader.Read())
            {
                dic.Add(reader.GetValue<string>(0), reader.GetValue<string>(1));
            }
            reader.Close();
            return dic;
        }



    }
}
