/*
 * Reads and writes rows of a `words` table, each pairing a WordId and a LangId with a WordString
 * and a type tag, through MySQLClass.Localcmd or a command the caller passes in. Most methods
 * overwrite CommandText and clear the parameters before running, so calls on the shared command
 * must not overlap. Lookups return the rows as a list, a Hashtable or a Dictionary, or load them
 * into HelperVars.langTable. Several write methods catch and discard every exception. File import
 * batches INSERT text produced by insert(false) and runs it in one call.
 */
using MySql.Data.MySqlClient;
using CydeLio.Classes.Database;
using System.Data.Common;
using CydeLio.Global;
using System.Collections;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace CydeLio.Classes
{
    /// <summary>
    /// One row of the words table; the instance methods write or delete the row described by these
    /// properties.
    /// </summary>
    public class Words
    {
        public string WordId { get; set; }
        public string LangId { get; set; }
        public string WordString { get; set; }
        /// <summary>
        /// Empty string means an untyped word; "Acc" changes the table that updateSameWordString
        /// reads, and UpdateMulti copies only rows typed 'Item'.
        /// </summary>
        public string type { get; set; }


        /// <summary>
        /// Starts type at "" so a row built here matches the type = '' filters used by the lookups.
        /// </summary>
        public Words()
        {
            type = "";
        }

        public Words(string WordId, string LangId, string WordString,string type = "")
        {
            this.WordId = WordId;
            this.LangId = LangId;
            this.WordString = WordString;
            this.type = type;
        }
        /// <summary>
        /// Takes comma-separated ids, optionally single-quoted, and binds each to its own
        /// parameter; for example "'a', 'b'" gives ?wid0=a and ?wid1=b and the clause
        /// IN(?wid0,?wid1). Empty or whitespace input returns an empty list without querying,
        /// although the parameters have already been cleared.
        /// </summary>
        public static List<Words> retreiveListWord(string WordIds)
        {
            List<Words> list = new List<Words>();
            Words word = null;
            MySQLClass.Localcmd.Parameters.Clear();
            List<string> names = new List<string>();
            if (!string.IsNullOrWhiteSpace(WordIds))
            {
                int n = 0;
                foreach (string id in WordIds.Split(','))
                {
                    string name = "?wid" + n++;
                    names.Add(name);
                    MySQLClass.Localcmd.Parameters.Add(new MySqlParameter(name, UnquoteId(id)));
                }
            }
            if (names.Count == 0)
            {
                return list;
            }
            // Only rows whose LangId is 'ar' are returned, ordered by WordString whatever ids were
            // asked for.
            MySQLClass.Localcmd.CommandText = "SELECT * FROM words WHERE WordId IN(" + string.Join(",", names) + ") and LangId = 'ar' ORDER BY WordString;";
            MySqlDataReader mydr = MySQLClass.Localcmd.ExecuteReader();
            while (mydr.Read())
            {
                word = new Words();
                // The `as string` casts yield null for a NULL column instead of throwing.
                word.WordId = mydr["WordId"] as string;
                word.LangId = mydr["LangId"] as string;
                word.WordString = mydr["WordString"] as string;
                word.type = mydr["type"] as string;
                list.Add(word);
            }
            mydr.Close();
            return list;
        }
        /// <summary>
        /// Returns the first matching row, or null when none matches. An empty type leaves the type
        /// column unfiltered; ?type is still bound but the statement does not reference it then.
        /// </summary>
        public static Words retreiveWord(string WordId, string LangId,string type = "", MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
            {
                cmd1 = MySQLClass.Localcmd;
            }
            Words word = null;
            cmd1.CommandText = "SELECT * FROM words WHERE WordId = ?WordId AND LangId = ?LangId  "
                + (type != "" ? " AND type = ?type " : " ") + " LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?WordId", WordId));
            cmd1.Parameters.Add(new MySqlParameter("?LangId", LangId));
            cmd1.Parameters.Add(new MySqlParameter("?type", type ?? ""));
            MySqlDataReader mydr = cmd1.ExecuteReader();
            if (mydr.Read())
            {
                word = new Words();
                word.WordId = mydr["WordId"] as string;
                word.LangId = mydr["LangId"] as string;
                word.WordString = mydr["WordString"] as string;
                word.type = mydr["type"] as string;

            }
            mydr.Close();
            return word;
        }
        /// <summary>
        /// Replaces the contents of HelperVars.langTable with WordId to WordString pairs for one
        /// language, taking only untyped rows. If the filtered query throws, the catch reruns it
        /// without the type filter, so every row of the language is loaded. Rows whose Add throws
        /// are skipped, so for a repeated WordId the earliest row read is kept.
        /// </summary>
        public static void fillLangTable(string LangId)
        {
            if (HelperVars.langTable.Count != 0)
            {
                HelperVars.langTable.Clear();
            }
            MySqlDataReader mydr = null;
            try
            {
                MySQLClass.Localcmd.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = ?LangId AND type = '';";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", LangId));
                mydr =MySQLClass.Localcmd.ExecuteReader();
            }
            catch
            {
                if (mydr != null)
                {
                    mydr.Close();
                }
                MySQLClass.Localcmd.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = ?LangId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", LangId));
                mydr = MySQLClass.Localcmd.ExecuteReader();
            }
       
            while (mydr.Read())
            {
                try
                {
                    HelperVars.langTable.Add(mydr["WordId"] as string, mydr["WordString"] as string);
                }
                catch
                { }
            }
            mydr.Close();
        }
        /// <summary>
        /// Maps WordId to WordString for one language and type. Unlike getLangWordsDic, an Add
        /// failure here is not caught; Hashtable.Add throws on a repeated or null key and the
        /// exception leaves the method.
        /// </summary>
        public static Hashtable getLangWords(string LangId,string type = "")
        {
            Hashtable lwords = new Hashtable();
            MySQLClass.Localcmd.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = ?LangId AND type = ?type;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", LangId));
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?type", type ?? ""));
            MySqlDataReader mydr = MySQLClass.Localcmd.ExecuteReader();
            while (mydr.Read())
            {
                lwords.Add(mydr["WordId"] as string, mydr["WordString"] as string);
            }
            mydr.Close();
            return lwords;
        }
        /// <summary>
        /// Same query as getLangWords, but any pair whose Add throws is skipped, so the first row
        /// read for a WordId wins and null ids are dropped.
        /// </summary>
        public static Dictionary<string, string> getLangWordsDic(string LangId, string type = "")
        {
            Dictionary<string, string> lwords = new Dictionary<string, string>();
            MySQLClass.Localcmd.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = ?LangId AND type = ?type;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", LangId));
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?type", type ?? ""));
            MySqlDataReader mydr = MySQLClass.Localcmd.ExecuteReader();
            while (mydr.Read())
            {
                try
                {
                    lwords.Add(mydr["WordId"] as string, mydr["WordString"] as string);

                }
                catch 
                { }
            }
            mydr.Close();
            return lwords;
        }
        /// <summary>
        /// Lists each WordId once across all languages, counting only rows with the given type.
        /// </summary>
        public static List<string> getWordsIds(string type = "")
        {
            List<string> a = new List<string>();
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT WordId FROM words WHERE type = ?type;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?type", type ?? ""));

            MySqlDataReader mydr = MySQLClass.Localcmd.ExecuteReader();
            while (mydr.Read())
            {
                a.Add(mydr["WordId"] as string);
            }
            mydr.Close();
            return a;
        }
        /// <summary>
        /// Builds a literal INSERT with every value passed through MySqlHelper.EscapeString and
        /// null turned into ''. With insert false it returns that text unexecuted for batching;
        /// otherwise it runs the statement and returns "", which is also the result when an
        /// exception is swallowed.
        /// </summary>
        public string insert(bool insert = true)
        {
            try
            {
               MySQLClass.Localcmd.CommandText = "Insert INTO words(WordId, LangId, WordString,type) VALUES ('"
                    + MySqlHelper.EscapeString(WordId ?? "") + "','" + MySqlHelper.EscapeString(LangId ?? "") + "','"
                    + MySqlHelper.EscapeString(WordString ?? "") + "','" + MySqlHelper.EscapeString(type ?? "") + "');";
                // The shared command's CommandText has already been overwritten even when nothing
                // is executed.
                if (!insert)
                {
                    return MySQLClass.Localcmd.CommandText;
                }
                MySQLClass.Localcmd.Parameters.Clear();

                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?WordId", MySqlDbType.String)).Value = WordId;
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", MySqlDbType.String)).Value = LangId;
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?WordString", MySqlDbType.String)).Value = WordString;
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?type", MySqlDbType.String)).Value = type;

                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch (System.Exception Ex)
            {

            }
            return "";
        }

        /// <summary>
        /// REPLACE INTO inserts the row or, if it conflicts on a primary or unique key, deletes the
        /// old row and inserts this one; failures are swallowed.
        /// </summary>
        public void replace(MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                {
                    cmd = MySQLClass.Localcmd;
                }
                cmd.CommandText = "Replace INTO words(WordId, LangId, WordString,type) VALUES (?WordId, ?LangId, ?WordString,?type);";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?WordId", MySqlDbType.String)).Value = WordId;
                cmd.Parameters.Add(new MySqlParameter("?LangId", MySqlDbType.String)).Value = LangId;
                cmd.Parameters.Add(new MySqlParameter("?WordString", MySqlDbType.String)).Value = WordString;
                cmd.Parameters.Add(new MySqlParameter("?type", MySqlDbType.String)).Value = type;

                cmd.ExecuteNonQuery();
            }
            catch (System.Exception Ex)
            {

            }
        }
        /// <summary>
        /// Same statement as replace, awaited through ExecuteNonQueryAsync; exceptions are caught
        /// inside, so the returned task does not fault from the database call.
        /// </summary>
        public async Task ReplaceAsync(MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                {
                    cmd = MySQLClass.Localcmd;
                }
                cmd.CommandText = "Replace INTO words(WordId, LangId, WordString,type) VALUES (?WordId, ?LangId, ?WordString,?type);";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?WordId", MySqlDbType.String)).Value = WordId;
                cmd.Parameters.Add(new MySqlParameter("?LangId", MySqlDbType.String)).Value = LangId;
                cmd.Parameters.Add(new MySqlParameter("?WordString", MySqlDbType.String)).Value = WordString;
                cmd.Parameters.Add(new MySqlParameter("?type", MySqlDbType.String)).Value = type;

                await cmd.ExecuteNonQueryAsync();
            }
            catch (System.Exception Ex)
            {

            }
        }
        /// <summary>
        /// Deletes by WordId and LangId only, so rows of every type for that pair are removed.
        /// Always returns "".
        /// </summary>
        public string delete()
        {
            try
            {
                MySQLClass.Localcmd.CommandText = "DELETE FROM words WHERE WordId = ?WordId AND LangId = ?LangId;";
                MySQLClass.Localcmd.Parameters.Clear();
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?WordId", WordId));
                MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", LangId));

                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            catch (System.Exception Ex)
            {

            }
            return "";
        }
        /// <summary>
        /// Copies every 'Item' row of itemid, in all languages, onto each id in itemsids, one
        /// REPLACE ... SELECT per target joined into one batch. For itemid "5" and itemsids
        /// "'5','7',8", '5' is skipped and ?tid0=7, ?tid1=8 give two statements.
        /// </summary>
        public static void UpdateMulti(string itemid, string itemsids, MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                {
                    cmd = MySQLClass.Localcmd;
                }
           


                cmd.CommandText = "";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?itemid", itemid));
                int n = 0;
                foreach (string i in itemsids.Split(','))
                {
                    // A target equal to the source id, once quotes are removed, is skipped.
                    if (i.Replace("'","") == itemid) { continue; }   
                    string name = "?tid" + n++;
                    cmd.CommandText += "Replace INTO words(WordId, LangId, WordString,type)  SELECT "
                       + name + ", LangId, WordString,type FROM words "
                      + " WHERE type = 'Item' AND WordId = ?itemid;";
                    cmd.Parameters.Add(new MySqlParameter(name, UnquoteId(i)));

                }      
                // When every target was skipped the text is still empty and nothing is sent.
                if (cmd.CommandText != "")
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception Ex)
            {

            }
        }
        /// <summary>
        /// Writes this word's LangId, WordString and type under every id whose name equals
        /// itemstring: account ids from accounts when type is "Acc", item ids from items otherwise.
        /// One row is replaced per matching id; none are written when no name matches.
        /// </summary>
        public  void updateSameWordString(string itemstring, MySqlCommand cmd = null)
        {
            try
            {


                if (cmd == null)
                {
                    cmd = MySQLClass.Localcmd;
                }
                // The table and column names come from these two literals only; the user value
                // goes in a parameter.
                string idcol = type == "Acc" ? "account" : "item";
          
                cmd.CommandText = "REPLACE INTO words(WordId, LangId, WordString,TYPE) SELECT itid." + idcol + "id,?LangId,?WordString  ,?type "
                    +"FROM (SELECT " + idcol + "id FROM " + idcol + "s WHERE "+ idcol +"string = ?itemstring)  AS itid ";
              
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?LangId", LangId ?? ""));
                cmd.Parameters.Add(new MySqlParameter("?WordString", WordString ?? ""));
                cmd.Parameters.Add(new MySqlParameter("?type", type ?? ""));
                cmd.Parameters.Add(new MySqlParameter("?itemstring", itemstring ?? ""));
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception Ex)
            {

            }
            ;
        }

        /// <summary>
        /// Lists each language present in the table once. The parameters are not cleared, but the
        /// statement uses none.
        /// </summary>
        public static List<string> retriveLangs()
        {
            List<string> a = new List<string>();
            MySQLClass.Localcmd.CommandText = "SELECT DISTINCT LangId FROM words;";

            MySqlDataReader mydr = MySQLClass.Localcmd.ExecuteReader();
            while (mydr.Read())
            {
                a.Add(mydr["LangId"] as string);
            }
            mydr.Close();
            return a;
        }
        /// <summary>
        /// A path ending in ".sql" that exists is run whole as one command. Any other file is read
        /// as alternating lines, WordId then WordString; for lines "k1","Save","k2","Open" two
        /// INSERTs are built and executed together. A final id line without a string is dropped,
        /// and type stays "".
        /// </summary>
        public static bool importLangFromFile(string file,string langId)
        {
            if (file.EndsWith(".sql") && System.IO.File.Exists(file))
            {
                MySQLClass.Localcmd.CommandText = System.IO.File.ReadAllText(file).Trim();
                MySQLClass.Localcmd.ExecuteNonQuery();
                return true;
            }
            string sql = "";
            string[] lns = System.IO.File.ReadAllLines(file);
            // One instance is reused for every pair because insert(false) reads the current fields
            // when each statement is built.
            Words word = new Words();
            word.LangId = langId;
            bool IdLine = true;
            foreach (string ln in lns)
            {
                if (IdLine)
                {
                    word.WordId = ln;
                    IdLine =false;
                }
                else
                {
                    word.WordString = ln;
                    IdLine =true;
                    sql += word.insert(false);
                }
            }
            if (!string.IsNullOrWhiteSpace(sql))
            {
                MySQLClass.Localcmd.CommandText = sql;
                MySQLClass.Localcmd.ExecuteNonQuery();
            }
            return true;
        }
        /// <summary>
        /// Strips surrounding whitespace, then surrounding single quotes: " 'x' " becomes "x".
        /// </summary>
        private static string UnquoteId(string id)
        {
            return id.Trim().Trim('\'');
        }
        /// <summary>
        /// Deletes every row of the language regardless of type; unlike delete, exceptions reach
        /// the caller.
        /// </summary>
        public static void deleteLang(string langId)
        {
            MySQLClass.Localcmd.CommandText = "DELETE FROM words WHERE LangId = ?LangId ;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?LangId", langId));
            MySQLClass.Localcmd.ExecuteNonQuery();

        }
    }
}
