using CydeLio.Classes;
using CydeLio.Classes.Database;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace CydeLio.Global
{
    class Functions
    {
        /// <summary>
        /// Reads ConfigFiles/Config.txt beside the exe: one "Name=Value" per line, where Name is a
        /// static field of GlobalVars. Unknown names, blank lines and lines starting with '#' are
        /// skipped. Returns false when the file is missing or cannot be read.
        /// </summary>
        public static bool ReadConfigFiles()
        {
            try
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigFiles", "Config.txt");
                if (!File.Exists(file))
                    return false;
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (line.TrimStart().StartsWith("#") || eq <= 0)
                        continue;
                    FieldInfo field = typeof(GlobalVars).GetField(line.Substring(0, eq).Trim(), BindingFlags.Public | BindingFlags.Static);
                    if (field == null)
                        continue;
                    field.SetValue(null, Convert.ChangeType(line.Substring(eq + 1).Trim(), field.FieldType));
                }
                return true;
            }
            catch (Exception ex)
            {
                RunPrinting.AppendLog(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
            return false;
        }

        /// <summary>
        /// The word in the current language from HelperVars.langTable (filled by
        /// Words.fillLangTable); another language is read from the words table. A word with no
        /// entry is returned as it is.
        /// </summary>
        public static string getLangStr(string WordId, string LangId = "")
        {
            if (string.IsNullOrEmpty(WordId))
                return WordId;
            if (string.IsNullOrEmpty(LangId) || LangId == HelperVars.lang)
                return HelperVars.langTable[WordId] as string ?? WordId;
            try
            {
                return Words.retreiveWord(WordId, LangId)?.WordString ?? WordId;
            }
            catch (Exception)
            {
                return WordId;
            }
        }

        /// <summary>
        /// SELECT Field FROM Table WHERE KeyField = KeyValue LIMIT 1, as text; "" when there is no
        /// row or the value is NULL.
        /// </summary>
        public static string GetVal(string Field, string Table, string KeyField, string KeyValue, MySqlCommand cmd1 = null)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            cmd1.CommandText = "SELECT " + Field + " FROM " + Table + " WHERE " + KeyField + " = ?KeyValue LIMIT 1;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?KeyValue", KeyValue));
            return ScalarText(cmd1);
        }

        /// <summary>
        /// SELECT Field FROM Table WHERE Condition LIMIT 1 on the given command (the shared one
        /// when null). With NullAsEmpty a missing row or NULL value gives "", otherwise null.
        /// </summary>
        public static string GetVal1(MySqlCommand cmd1, string Field, string Table, string Condition, bool NullAsEmpty = true)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            cmd1.CommandText = "SELECT " + Field + " FROM " + Table + " WHERE " + Condition + " LIMIT 1;";
            cmd1.Parameters.Clear();
            string res = ScalarText(cmd1);
            return res == "" && !NullAsEmpty ? null : res;
        }

        /// <summary>
        /// SELECT Field FROM Table WHERE Condition LIMIT 1, as text; "" when there is no row.
        /// </summary>
        public static string GetVal2(string Field, string Table, string Condition, MySqlCommand cmd1 = null)
        {
            return GetVal1(cmd1, Field, Table, Condition, true);
        }

        /// <summary>
        /// UPDATE Table SET Field = Value WHERE KeyField = KeyValue.
        /// </summary>
        public static bool setval(MySqlCommand cmd1, string Field, string Value, string Table, string KeyField, string KeyValue)
        {
            if (cmd1 == null)
                cmd1 = MySQLClass.Localcmd;
            cmd1.CommandText = "UPDATE " + Table + " SET " + Field + " = ?Value WHERE " + KeyField + " = ?KeyValue;";
            cmd1.Parameters.Clear();
            cmd1.Parameters.Add(new MySqlParameter("?Value", Value));
            cmd1.Parameters.Add(new MySqlParameter("?KeyValue", KeyValue));
            cmd1.ExecuteNonQuery();
            if (Vars.SaveQueries)
                SaveLogQueries(cmd1.CommandText, cmd1.Parameters);
            return true;
        }

        static string ScalarText(MySqlCommand cmd1)
        {
            object res = cmd1.ExecuteScalar();
            return (res == null || res == DBNull.Value) ? "" : Convert.ToString(res);
        }

        /// <summary>
        /// Deep copy through JSON.
        /// </summary>
        public static T CopyObject<T>(T obj)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }

        /// <summary>
        /// Appends the statement, with its parameter values, to LogQueries.txt beside the exe.
        /// </summary>
        public static void SaveLogQueries(string Query, MySqlParameterCollection Parameters = null)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append('[').Append(DateTime.Now.ToString(HelperVars.DateTimeFormat)).Append("] ").AppendLine(Query);
                if (Parameters != null)
                    foreach (MySqlParameter p in Parameters)
                        sb.Append("    ").Append(p.ParameterName).Append(" = ").AppendLine(Convert.ToString(p.Value));
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogQueries.txt"), sb.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends one login step to LogLogin.txt beside the exe.
        /// </summary>
        public static void LogLogin(string Stage, string Text)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogLogin.txt"),
                    "[" + DateTime.Now.ToString(HelperVars.DateTimeFormat) + "] " + Stage + Text + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
