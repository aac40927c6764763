/*
 * Reads and writes localized text in two MySQL tables through one shared command object,
 * MySQLClass.cmd1. Word maps the `word` table (id, index, string, numeric language id) and
 * supports single-row and bulk changes, loading HelperVars.LanguageTable, and moving one language
 * to and from .WRD text files split by HelperVars.SEP. Words maps the `words` table, keyed by
 * WordId and LangId with a type column; it fills HelperVars.langTable, returns lookup collections,
 * and copies rows from one id to others. Nearly every method overwrites cmd1's CommandText, so
 * calls have to run one after another, and each reader must be closed before the next call. Most
 * failures are swallowed and come back as false, null or an empty string.
 */
using System;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Collections;
using GARDETIA.Global;
using System.Threading.Tasks;
using GARDETIA.Classes.Database;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Row of the `word` table; instance methods act on the row whose wordid equals WordId.
    /// </summary>
    public class Word
    {
        public string WordId { get; set; }
        public string WordIndex { get; set; }
        public string WordString { get; set; }
        public int LanguageID { get; set; }

        /// <summary>
        /// Column order must match the VALUES order used by Insert; formid is left out here and is
        /// set only by InsertInto.
        /// </summary>
        string columns = "`wordid`,`wordindex`,`wordstring`,`languageid`";

        /// <summary>
        /// Key-only instance, enough for Delete, which reads nothing but WordId.
        /// </summary>
        public Word(string wordid)
        {

            WordId = wordid;
            WordIndex = "";
            WordString = "";
            LanguageID = 0;
        }

        public Word()
        {

            WordId = "";
            WordIndex = "";
            WordString = "";
            LanguageID = 0;
        }

        /// <summary>
        /// languageid goes through int.Parse, so a non-numeric string throws FormatException from
        /// the constructor.
        /// </summary>
        public Word(string wordid, string wordindex, string wordstring,string languageid)
        {

            WordId = wordid;
            WordIndex = wordindex;
            WordString = wordstring;
            LanguageID = int.Parse(languageid);
        }

        /// <summary>
        /// Null becomes an empty string, so callers write '' into the SQL literal instead of
        /// failing; other values go through MySqlHelper.EscapeString before being wrapped in single
        /// quotes.
        /// </summary>
        internal static string Escape(string value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Adds one named parameter per comma-separated entry, stripping spaces and quote marks,
        /// and returns the placeholder list. Example: "'a', b" adds ?id0=a and ?id1=b and returns
        /// "?id0,?id1". Null or empty input still adds ?id0 with an empty value. The caller clears
        /// Parameters first so the names start fresh.
        /// </summary>
        private static string BindIdList(MySqlCommand cmd, string ids)
        {
            List<string> names = new List<string>();
            foreach (string id in (ids ?? "").Split(','))
            {
                string name = "?id" + names.Count;
                cmd.Parameters.AddWithValue(name, id.Trim().Trim('\'', '"'));
                names.Add(name);
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Reads by column position (0 id, 1 index, 2 string, 3 language). If no row matches, the
        /// fields keep their previous values. ExecuteReader sits outside the try, so a query error
        /// reaches the caller.
        /// </summary>
        public void retreiveWord(string WordId)
        {
            MySQLClass.cmd1.CommandText = "Select * from word where wordid = '" + Escape(WordId) + "' LIMIT 1;";
            var result = MySQLClass.cmd1.ExecuteReader();

            try
            {
                if (result.Read())
                {
                    this.WordId = result.GetValue<string>(0);
                    WordIndex = result.GetValue<string>(1);
                    WordString = result.GetValue<string>(2);

                    LanguageID = result.GetInt32(3);
                }
            }
            catch
            {
                // Reached when reading a column throws; the instance is reset to the empty state
                // of the parameterless constructor.
                WordIndex = WordString = this.WordId = "";
                LanguageID = 0;
            }
            finally
            {
                // The reader has to be closed here or the next command on cmd1 cannot run.
                if (result != null)
                    result.Close();
            }
        }

        /// <summary>
        /// Builds an INSERT that sets formid to empty text. With insert true it executes the
        /// statement and returns ""; with false it returns the SQL unexecuted, which lets
        /// ImportWordsFromFile join many statements into one batch.
        /// </summary>
        public static string InsertInto(string ID, string IDX, string STR, string LngID,bool insert=true)
        {
            const string columns = "`wordid`,`wordindex`,`wordstring`,`languageid`,formid";

            MySQLClass.cmd1.CommandText = "Insert Into word (" + columns + ") VALUES ('" + Escape(ID) + "','" + Escape(IDX) + "','" + Escape(STR) + "','" + Escape(LngID) + "','') ; ";
            try
            {
                if (insert)
                    MySQLClass.cmd1.ExecuteNonQuery();
                else
                    return MySQLClass.cmd1.CommandText;
            }
            catch
            {
            }
            // Also reached after a successful execution or a swallowed error, so "" does not tell
            // the caller whether the row was written.
            return "";
        }


        /// <summary>
        /// replace true switches the verb to MySQL REPLACE, which overwrites a row sharing a
        /// primary or unique key. Returns false only when execution throws.
        /// </summary>
        public bool Insert(bool replace = false)
        {
            string c = replace ? " replace" : " Insert ";

            MySQLClass.cmd1.CommandText = c + " into word (" + columns + ") Values ('" + Escape(WordId) + "','" + Escape(WordIndex) + "','" + Escape(WordString) + "','" + LanguageID.ToString()  + "');";
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Rewrites index, string and language for the row whose wordid equals WordId. No matching
        /// row, or any error, produces no signal to the caller.
        /// </summary>
        public void Update()
        {
            MySQLClass.cmd1.CommandText = "Update word set " +
               "  `wordindex` = '" + Escape(WordIndex) + "', `wordstring` = '" + Escape(WordString) + "', `languageid` = '" + LanguageID.ToString() +
                "'  where `wordid` = '" + Escape(WordId) + "';";

            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// A blank WordId returns false before cmd1 is touched; otherwise the result is true unless
        /// execution throws, even when no row existed.
        /// </summary>
        public bool Delete()
        {
            if (string.IsNullOrWhiteSpace(WordId))
                return false;
            MySQLClass.cmd1.CommandText = " Delete From word where wordid = '" + Escape(WordId) + "' ";
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool DeleteByIDs(string ids)
        {

            // Cleared because BindIdList appends ?id0, ?id1 and so on, which would collide with
            // names left from an earlier call.
            MySQLClass.cmd1.Parameters.Clear();
            // Example: ids "3,7" yields "wordid in (?id0,?id1)", removing rows 3 and 7.
            MySQLClass.cmd1.CommandText = "Delete from `word` where wordid in (" + BindIdList(MySQLClass.cmd1, ids) + ") ;";
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A blank langid uses WHERE true and deletes every row in the table; otherwise only rows
        /// of that language are deleted.
        /// </summary>
        public static bool DeleteAll(string langid="")
        {

            MySQLClass.cmd1.CommandText = "Delete from `word` where " + (!string.IsNullOrWhiteSpace(langid) ? "languageid = '"+Escape(langid)+"'" :" true ")+ ";";
            try
            {
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// langid 0 means all languages; rows are ordered by WordID. Returns null, not an empty
        /// table, when the fill throws, so callers have to check for null.
        /// </summary>
        public static System.Data.DataTable GetAll(int langid = 0)
        {
            System.Data.DataTable dt = null;

            MySQLClass.cmd1.CommandText = "Select * from word "+ (langid!=0 ? " WHERE languageid = '"+langid.ToString()+"'" : "" )+" ORDER BY WordID;";

            try
            {
               dt = new System.Data.DataTable();
                var adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(MySQLClass.cmd1);
                adapter.Fill(dt);
            }
            catch
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Replaces the contents of HelperVars.LanguageTable with WordIndex to WordString pairs for
        /// one language.
        /// </summary>
        public static void Fill_LanguageTable(int LangID)
        {
            MySQLClass.cmd1.CommandText = "Select WordIndex,WordString from word where languageid = '" + LangID.ToString() + "' ;";

            // Cleared before the query runs, so a failing query leaves the table empty instead of
            // stale.
            HelperVars.LanguageTable.Clear();


            var result = MySQLClass.cmd1.ExecuteReader();
            try
            {
                while (result.Read())
                {
                    try
                    {
                        // If Add throws for a row, that row is skipped and loading goes on with
                        // the rest.
                        HelperVars.LanguageTable.Add(result["WordIndex"] as string, result["WordString"] as string);
                    }
                    catch { }
                }
            }
            finally
            {
                if (result != null)
                    result.Close();
            }
        }


        /// <summary>
        /// Asks for a target path in a save dialog; the title text and default name depend on
        /// whether langid is 1. Writes the language id as the header line, then one line per row.
        /// Returns false on cancel, on an empty path or on any read or write error.
        /// </summary>
        public static bool ExportWordsToFile(int langid)
        {
            string file = "";
            System.Windows.Forms.SaveFileDialog ofd = new System.Windows.Forms.SaveFileDialog();
            ofd.Title = "حفظ ملف اللغة "+(langid == 1 ? "العربية":"الانجليزية");
            ofd.Filter = "WRD files|*.WRD";
            ofd.FileName = langid == 1 ? "arabic" : "english";
            ofd.InitialDirectory = "UserFiles\\"; 
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (ofd.FileName != null && !string.IsNullOrEmpty(ofd.FileName))
                    file = ofd.FileName;
                else return false;
            }
            else return false;

            if (string.IsNullOrWhiteSpace(file)) return false;


            // langid 0 exports every language, and the header line then holds 0.
            MySQLClass.cmd1.CommandText = "Select * from word " + (langid != 0 ? "where languageid = '" + langid.ToString() + "'" : "") + " ;";

            var result = MySQLClass.cmd1.ExecuteReader();
            bool b = false;
            try
            {
                // ImportWordsFromFile later passes this header line to DeleteAll.
                string w = langid.ToString() + "\n";
                while (result.Read())
                {
                    // Only columns 0 to 3 are written, each followed by SEP, so every data line
                    // ends with a trailing separator.
                    for (int i = 0; i < 4; i++)
                    {
                        w += result.GetValue<string>(i) + HelperVars.SEP;
                    }
                    w += "\n";
                }

                // The whole text is built in memory and written in one call, replacing any
                // existing file.
                System.IO.File.WriteAllText(file, w);
                b = true;
            }
            catch
            {
                b = false;
            }
            finally
            {
                if (result != null)
                    result.Close();
            }

            return b;
        }

        /// <summary>
        /// Uses the given path, or shows an open dialog when the path is blank. The first line is
        /// treated as a language id and its rows are deleted. Each later line is split on SEP,
        /// becomes INSERT text through InsertInto with insert false, and all of it runs as one
        /// multi-statement batch.
        /// </summary>
        public static bool ImportWordsFromFile(string file = "")
        {
            string filex = "";

            if (string.IsNullOrWhiteSpace(file))
            {
                System.Windows.Forms.OpenFileDialog wordfiledialog = new System.Windows.Forms.OpenFileDialog();
                wordfiledialog.Title = "تحديد ملف اللغة";
                wordfiledialog.Filter = "WRD files|*.WRD";
                wordfiledialog.InitialDirectory = "SystemFiles\\C-Files\\";
                if (wordfiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (wordfiledialog.FileName != null && !string.IsNullOrEmpty(wordfiledialog.FileName))
                        filex = wordfiledialog.FileName;
                    else return false;
                }
                else return false;

                if (string.IsNullOrWhiteSpace(filex)) return false;
            }
            else filex = file;

            try
            {
                string[] lines = System.IO.File.ReadAllLines(filex);

                if (lines.Length < 0)
                    return false;

                bool first = true;
                string insqry = "";
                foreach (string s in lines)
                {
                    if (first)
                    {
                        // DeleteAll runs before any data line is parsed, so the old rows are gone
                        // even if the batch later fails. A blank first line deletes every
                        // language.
                        DeleteAll(s);
                        first = false;
                    }
                    else
                        try
                        {
                            // A line written by ExportWordsToFile splits into five parts, the last
                            // one empty because of the trailing SEP. It passes the length check,
                            // and parts 0 to 3 are used.
                            string[] words = s.Split(HelperVars.SEP);

                            if (words.Length < 4)
                                continue;

                            insqry += InsertInto(words[0], words[1], words[2], words[3]);
                        }
                        catch
                        {

                        }
                }
                // Runs only if at least one line produced SQL; an execution error lands in the
                // outer catch and returns false.
                if (!string.IsNullOrWhiteSpace(insqry))
                {
                    MySQLClass.cmd1.CommandText = insqry;
                    MySQLClass.cmd1.ExecuteNonQuery();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Row of the `words` table, identified by WordId together with LangId; the type column
    /// separates groups such as the 'Item' rows copied by UpdateMulti.
    /// </summary>
    public class Words
    {
        public string WordId { get; set; }
        public string LangId { get; set; }
        public string WordString { get; set; }
        /// <summary>
        /// Defaults to empty, which is the value fillLangTable filters on.
        /// </summary>
        public string type { get; set; }
        public Words()
        {

            type = "";
        }
        public Words(string WordId, string LangId, string WordString, string type = "")
        {

            this.WordId = WordId;
            this.LangId = LangId;
            this.WordString = WordString;
            this.type = type;
        }

        /// <summary>
        /// Same helper as in Word: one ?idN parameter per comma entry, quotes and spaces stripped,
        /// placeholders returned joined by commas.
        /// </summary>
        private static string BindIdList(MySqlCommand cmd, string ids)
        {
            List<string> names = new List<string>();
            foreach (string id in (ids ?? "").Split(','))
            {
                string name = "?id" + names.Count;
                cmd.Parameters.AddWithValue(name, id.Trim().Trim('\'', '"'));
                names.Add(name);
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Returns only LangId 'ar' rows for the listed ids, sorted by WordString; an id with no
        /// 'ar' row is simply missing from the list.
        /// </summary>
        public static List<Words> retreiveListWord(string WordIds)
        {
            List<Words> lst = new List<Words>();
            Words w = null;
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT * FROM words WHERE WordId IN(" + BindIdList(MySQLClass.cmd1, WordIds) + ") and LangId = 'ar' ORDER BY WordString;";

            var rd = MySQLClass.cmd1.ExecuteReader();
            while (rd.Read())
            {
                w = new Words();
                w.WordId = rd["WordId"] as string;
                w.LangId = rd["LangId"] as string;
                w.WordString = rd["WordString"] as string;
                w.type = rd["type"] as string;
                lst.Add(w);
            }
            rd.Close();
            return lst;
        }

        /// <summary>
        /// Runs on the supplied command, or on cmd1 when none is given. WordId and LangId are bound
        /// as parameters, and a non-empty type adds an escaped filter. Returns null when no row
        /// matches.
        /// </summary>
        public static Words retreiveWord(string WordId, string LangId, string type = "",MySqlCommand cmd1=null)
        {
            if (cmd1== null)
                cmd1 = MySQLClass.cmd1;

            Words w = null;
            cmd1.CommandText = "SELECT * FROM words WHERE WordId = ?WordId AND LangId = ?LangId  " +
              (type != "" ? " AND type = '" + Word.Escape(type) + "' " : " ") + " LIMIT 1;";

            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?WordId", WordId));
            cmd1.Parameters.Add(new MySqlParameter("?LangId", LangId));
            var rd = cmd1.ExecuteReader();
            if (rd.Read())
            {
                w = new Words();
                w.WordId = rd["WordId"] as string;
                w.LangId = rd["LangId"] as string;
                w.WordString = rd["WordString"] as string;
                w.type = rd["type"] as string;

            }
            rd.Close();

            return w;
        }

        /// <summary>
        /// Rebuilds HelperVars.langTable as WordId to WordString for one language, using rows with
        /// an empty type.
        /// </summary>
        public static void fillLangTable(string LangId)
        {
            if (HelperVars.langTable.Count != 0)
                HelperVars.langTable.Clear();

            MySqlDataReader rd = null;
            try
            {
                MySQLClass.cmd1.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = '" + Word.Escape(LangId) + "' AND type = '';";
                rd = MySQLClass.cmd1.ExecuteReader();
            }
            catch
            {
                if (rd != null)
                    rd.Close();
                // Reached when the filtered query throws; the retry drops the type condition and
                // loads rows of every type for that language.
                MySQLClass.cmd1.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = '" + Word.Escape(LangId) + "';";
                rd = MySQLClass.cmd1.ExecuteReader();
            }
            while (rd.Read())
            {
                try
                {
                    // A row whose Add throws is skipped, and loading continues.
                    HelperVars.langTable.Add(rd["WordId"] as string, rd["WordString"] as string);
                }
                catch
                { }
            }
            rd.Close();
        }

        /// <summary>
        /// Returns a new Hashtable for one language and type. Add is not guarded, so a duplicate or
        /// null WordId throws out of the method.
        /// </summary>
        public static Hashtable getLangWords(string LangId, string type = "")
        {
            Hashtable h = new Hashtable();
            MySQLClass.cmd1.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = ?LangId AND type = '" + Word.Escape(type) + "';";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LangId", LangId));
            var rd = MySQLClass.cmd1.ExecuteReader();
            while (rd.Read())
            {
                h.Add(rd["WordId"] as string, rd["WordString"] as string);
            }
            rd.Close();

            return h;
        }


        /// <summary>
        /// Same query as getLangWords, but it skips rows whose Add throws (duplicate or null
        /// WordId), so the first row read for each id is the one kept.
        /// </summary>
        public static Dictionary<string, string> getLangWordsDic(string LangId, string type = "")
        {
            Dictionary<string, string> h = new Dictionary<string, string>();
            MySQLClass.cmd1.CommandText = "SELECT WordId,WordString FROM words WHERE LangId = ?LangId AND type = '" + Word.Escape(type) + "';";

            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LangId", LangId));
            var rd = MySQLClass.cmd1.ExecuteReader();
            while (rd.Read())
            {
                try
                {
                    h.Add(rd["WordId"] as string, rd["WordString"] as string);
                }
                catch {
                }
            }
            rd.Close();

            return h;
        }

        /// <summary>
        /// Distinct ids of one type across all languages; the default empty type selects untyped
        /// rows.
        /// </summary>
        public static List<string> getWordsIds(string type = "")
        {
            List<string> h = new List<string>();
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT WordId FROM words WHERE type = '" + Word.Escape(type) + "';";

            var rd = MySQLClass.cmd1.ExecuteReader();
            while (rd.Read())
            {
                h.Add(rd["WordId"] as string);
            }
            rd.Close();

            return h;
        }

        /// <summary>
        /// With insert false, returns the INSERT text built from escaped literals without running
        /// it; importLangFromFile batches these strings. With insert true, runs that same text and
        /// returns ""; errors are swallowed.
        /// </summary>
        public string insert(bool insert = true)
        {
            try
            {
                MySQLClass.cmd1.CommandText = "Insert INTO words(WordId, LangId, WordString,type) VALUES ('" + Word.Escape(WordId) + "','" + Word.Escape(LangId) + "','" + Word.Escape(WordString) + "','" + Word.Escape(type) + "');";
                if (!insert)
                    return MySQLClass.cmd1.CommandText;
                MySQLClass.cmd1.Parameters.Clear();
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordId", MySqlDbType.String)).Value = WordId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?LangId", MySqlDbType.String)).Value = LangId;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?WordString", MySqlDbType.String)).Value = WordString;
                MySQLClass.cmd1.Parameters.Add(new MySqlParameter("?type", MySqlDbType.String)).Value = type;
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
            return "";
        }
        /// <summary>
        /// Upserts this row with REPLACE, binding all four values as parameters, on the given
        /// command or on cmd1. Errors are swallowed, so a failure is not visible to the caller.
        /// </summary>
        public void replace(MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                    cmd = MySQLClass.cmd1;

                cmd.CommandText = "Replace INTO words(WordId, LangId, WordString,type) VALUES (?WordId, ?LangId, ?WordString,?type);";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?WordId", MySqlDbType.String)).Value = WordId;
                cmd.Parameters.Add(new MySqlParameter("?LangId", MySqlDbType.String)).Value = LangId;
                cmd.Parameters.Add(new MySqlParameter("?WordString", MySqlDbType.String)).Value = WordString;
                cmd.Parameters.Add(new MySqlParameter("?type", MySqlDbType.String)).Value = type;
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Async form of replace. When it runs on the shared cmd1, it has to be awaited before
        /// another command uses that object.
        /// </summary>
        public async Task ReplaceAsync(MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                    cmd = MySQLClass.cmd1;

                cmd.CommandText = "Replace INTO words(WordId, LangId, WordString,type) VALUES (?WordId, ?LangId, ?WordString,?type);";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new MySqlParameter("?WordId", MySqlDbType.String)).Value = WordId;
                cmd.Parameters.Add(new MySqlParameter("?LangId", MySqlDbType.String)).Value = LangId;
                cmd.Parameters.Add(new MySqlParameter("?WordString", MySqlDbType.String)).Value = WordString;
                cmd.Parameters.Add(new MySqlParameter("?type", MySqlDbType.String)).Value = type;
                await cmd.ExecuteNonQueryAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes only this language's row for WordId; other languages keep theirs. Always returns
        /// "".
        /// </summary>
        public string delete()
        {
            try
            {
                MySQLClass.cmd1.CommandText = "DELETE FROM words WHERE WordId = '" + Word.Escape(WordId) + "' AND LangId = '" + Word.Escape(LangId) + "';";
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Copies every 'Item' row of itemid, in all languages, to each target id in itemsids,
        /// adding one REPLACE…SELECT per target to a single batch that runs once.
        /// </summary>
        public static void UpdateMulti(string itemid, string itemsids, MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                    cmd = MySQLClass.cmd1;

                cmd.CommandText = "";
                cmd.Parameters.Clear();
                string[] wa = itemsids.Split(',');
                int n = 0;
                foreach (string auid in wa)
                {
                    // A target is skipped when it equals itemid after single quotes are removed;
                    // spaces are not trimmed, so " 5" is not skipped. Example: itemid "5",
                    // itemsids "'5','8',9" binds ?auid0=8 and ?auid1=9 and copies item 5's words
                    // to 8 and 9.
                    if (auid.Replace("'", "") == itemid) continue;

                    // n counts only the kept targets, so parameter names stay consecutive and
                    // unique within the batch.
                    string name = "?auid" + n++;
                    cmd.Parameters.AddWithValue(name, auid.Trim().Trim('\'', '"'));

                    cmd.CommandText +=
                        "Replace INTO words(WordId, LangId, WordString,type)  " +
                       "SELECT " + name + ", LangId, WordString,type FROM words " +
                       " WHERE type = 'Item' AND WordId = '" + Word.Escape(itemid) + "';";
                }

                // Nothing runs when every entry was skipped.
                if (cmd.CommandText != "")
                    cmd.ExecuteNonQuery();


            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Writes this language's WordString to every item whose name equals itemstring, or every
        /// account when type is 'Acc'. Each matching id gets a REPLACE…SELECT row. Example: type
        /// 'Acc' selects accountid from accounts where accountstring matches.
        /// </summary>
        public void updateSameWordString(string itemstring, MySqlCommand cmd = null)
        {
            try
            {
                if (cmd == null)
                    cmd = MySQLClass.cmd1;
                string t = type == "Acc" ? "account" : "item";
                cmd.CommandText = "REPLACE INTO words(WordId, LangId, WordString,TYPE) " +
                   "SELECT itid." + t + "id,'" + Word.Escape(LangId) + "','" + Word.Escape(WordString) + "'  ,'" + Word.Escape(type) + "' " +
                   "FROM (SELECT " + t + "id FROM " + t + "s WHERE " + t + "string = '" + Word.Escape(itemstring) + "')  AS itid ";

                // The statement uses literals only; clearing drops any parameters left on cmd from
                // an earlier call.
                cmd.Parameters.Clear();
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Distinct LangId values present in words, in the order the server returns them.
        /// </summary>
        public static List<string> retriveLangs()
        {
            List<string> lst = new List<string>();
            MySQLClass.cmd1.CommandText = "SELECT DISTINCT LangId FROM words;";
            var rd = MySQLClass.cmd1.ExecuteReader();
            while (rd.Read())
            {
                lst.Add(rd["LangId"] as string);
            }
            rd.Close();

            return lst;

        }

        /// <summary>
        /// An existing path ending in .sql runs as one SQL script, and langId is ignored. Any other
        /// file is read as alternating lines, id then text, and each pair becomes a words row of
        /// langId with an empty type. Nothing is caught here, so a missing file or an SQL error
        /// reaches the caller.
        /// </summary>
        public static bool importLangFromFile(string file,string langId)
        {
            if (file.EndsWith(".sql") && System.IO.File.Exists(file)  )
            {
                MySQLClass.cmd1.CommandText = System.IO.File.ReadAllText(file).Trim();
                MySQLClass.cmd1.ExecuteNonQuery();
                return true;
            }
            string cmd = "";
            string[] lines = System.IO.File.ReadAllLines(file);

            Words w = new Words();
            w.LangId = langId;
            bool first = true;
            // Example: lines "k1", "Hello", "k2" insert only k1 with the text Hello; a trailing id
            // without a text line is dropped.
            foreach (string s in lines)
            {
                if (first)
                {
                    w.WordId = s;
                    first = false;
                }
                else
                {
                    w.WordString = s;
                    first = true;
                    // One instance is reused for every pair; insert(false) turns the current
                    // fields into text at once, so changing w afterwards does not affect earlier
                    // statements.
                    cmd += w.insert(false);
                }
            }

            if (!string.IsNullOrWhiteSpace(cmd))
            {
                MySQLClass.cmd1.CommandText = cmd;
                MySQLClass.cmd1.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Removes every row of one language, whatever its type; errors reach the caller.
        /// </summary>
        public static void deleteLang(string langId)
        {
            MySQLClass.cmd1.CommandText = "DELETE FROM words WHERE LangId = '" + Word.Escape(langId) + "' ;";
            MySQLClass.cmd1.ExecuteNonQuery();

        }

    }
}
