using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Jalmetro2024;
using GARDETIA.Jalmetro2024.Global24;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Global
{
    /// <summary>
    /// Shared helpers of the program: translated words, single values read or written by the SQL
    /// their arguments describe, deep copies, logs and the settings file.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// The word stored for this key in the language table (words), or the key itself when
        /// there is none. An empty langid, or the current language, reads the table loaded at
        /// start (Words.fillLangTable); another language is read from the words table.
        /// </summary>
        public static string getLangStr(string key, string langid = "")
        {
            if (key == null)
                return "";
            if (string.IsNullOrWhiteSpace(langid) || langid.Equals(HelperVars.lang, StringComparison.OrdinalIgnoreCase))
            {
                if (HelperVars.langTable.ContainsKey(key) && HelperVars.langTable[key] is string word && word != "")
                    return word;
                return key;
            }
            string other = GetVal2Param("WordString", "words", "WordId = @p0 AND LangId = @p1", null, key, langid);
            return string.IsNullOrEmpty(other) ? key : other;
        }

        #region Single values
        /// <summary>
        /// SELECT col FROM table WHERE keycol = keyval (no condition when keycol is empty): the
        /// first value as text, "" when there is no row.
        /// </summary>
        public static string GetVal(string col, string table, string keycol, string keyval, MySqlCommand cmd = null)
        {
            if (string.IsNullOrWhiteSpace(keycol))
                return GetVal2Param(col, table, "TRUE", cmd);
            return GetVal2Param(col, table, keycol + " = @p0", cmd, keyval ?? "");
        }

        /// <summary>
        /// SELECT col FROM table WHERE condition: the first value as text, "" when there is no row.
        /// </summary>
        public static string GetVal2(string col, string table, string condition, MySqlCommand cmd = null)
        {
            return GetVal2Param(col, table, condition, cmd);
        }

        /// <summary>
        /// As GetVal2, always on a connection of its own, so it can be asked while the shared
        /// commands are busy.
        /// </summary>
        public static string GetVal3(string col, string table, string condition)
        {
            return GetVal2Param(col, table, condition, null);
        }

        /// <summary>
        /// UPDATE table SET col = val WHERE condition; the number of rows changed, -1 on error.
        /// </summary>
        public static int setval(MySqlCommand cmd, string col, string val, string table, string condition)
        {
            return Execute(cmd, "UPDATE " + table + " SET " + col + " = @p0 WHERE " + condition + ";", val ?? "");
        }

        /// <summary>
        /// UPDATE table SET col = val WHERE keycol = keyval; the number of rows changed, -1 on error.
        /// </summary>
        public static int setval(MySqlCommand cmd, string col, string val, string table, string keycol, string keyval)
        {
            return Execute(cmd, "UPDATE " + table + " SET " + col + " = @p0 WHERE " + keycol + " = @p1;", val ?? "", keyval ?? "");
        }

        /// <summary>
        /// UPDATE table SET assignments WHERE condition; the number of rows changed, -1 on error.
        /// </summary>
        public static int setvalmultiple(MySqlCommand cmd, string assignments, string table, string condition)
        {
            return Execute(cmd, "UPDATE " + table + " SET " + assignments + " WHERE " + condition + ";");
        }

        internal static string GetVal2Param(string col, string table, string condition, MySqlCommand cmd, params object[] values)
        {
            string sql = "SELECT " + col + " FROM " + table + " WHERE " + (string.IsNullOrWhiteSpace(condition) ? "TRUE" : condition) + " LIMIT 1;";
            return Run(cmd, sql, values, "", c =>
            {
                object res = c.ExecuteScalar();
                return res == null || res == DBNull.Value ? "" : Convert.ToString(res, System.Globalization.CultureInfo.InvariantCulture);
            });
        }

        private static int Execute(MySqlCommand cmd, string sql, params object[] values)
        {
            return Run(cmd, sql, values, -1, c =>
            {
                int n = c.ExecuteNonQuery();
                if (Vars.SaveQueries)
                    SaveLogQueries(c.CommandText, c.Parameters);
                return n;
            });
        }

        /// <summary>
        /// Runs sql with the values as @p0, @p1, … on cmd, or on a connection of its own when cmd
        /// is null; failed is the result when no connection is had or the statement throws.
        /// </summary>
        private static T Run<T>(MySqlCommand cmd, string sql, object[] values, T failed, Func<MySqlCommand, T> run)
        {
            MySqlConnection own = null;
            try
            {
                if (cmd == null)
                {
                    own = MySQLClass.GetTempConnection();
                    if (own == null)
                        return failed;
                    cmd = own.CreateCommand();
                }
                cmd.Parameters.Clear();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                return run(cmd);
            }
            catch
            {
                return failed;
            }
            finally
            {
                if (own != null)
                    own.Dispose();
            }
        }
        #endregion

        #region Copies
        static readonly JsonSerializerSettings CopySettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ColorJsonConverter(), new ObjectConverter(), new StringEnumConverter() },
        };

        /// <summary>
        /// A deep copy with no link to the source (through JSON, with the types written in).
        /// </summary>
        public static T CopyObject<T>(this T obj)
        {
            return CopyObject<T>((object)obj);
        }

        /// <summary>
        /// A deep copy of obj as a T (obj is a T held as object, e.g. a value read back from a
        /// backup file).
        /// </summary>
        public static T CopyObject<T>(object obj)
        {
            if (obj == null)
                return default(T);
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj, CopySettings), CopySettings);
        }
        #endregion

        #region Logs
        static readonly object LogLock = new object();

        private static void AppendLog(string fileName, string text)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                lock (LogLock)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, fileName), text, Encoding.UTF8);
                }
            }
            catch { }
        }

        /// <summary>
        /// Appends a statement the program ran (and its parameters) to the day's query log.
        /// </summary>
        public static void SaveLogQueries(string query, MySqlParameterCollection parameters = null)
        {
            var sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append(" [").Append(UserParameter.CurrentUser?.UserId).Append("] ").AppendLine(query);
            if (parameters != null)
                foreach (MySqlParameter p in parameters)
                    sb.Append("    ").Append(p.ParameterName).Append(" = ").AppendLine(Convert.ToString(p.Value));
            AppendLog("Queries_" + DateTime.Now.ToString("yyyyMMdd") + ".log", sb.ToString());
        }

        /// <summary>
        /// Appends a stage of signing in to the login log.
        /// </summary>
        public static void LogLogin(string stage, string text)
        {
            AppendLog("Login.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + stage + text + Environment.NewLine);
        }
        #endregion

        /// <summary>
        /// Runs work behind a modal progress dialog that shows its reports, and returns its result
        /// (false when it throws).
        /// </summary>
        public static bool RunWithDialog(Func<IProgress<(int Percent, string Text)>, CancellationToken, Task<bool>> work)
        {
            bool result = false;
            using (var cts = new CancellationTokenSource())
            using (var dialog = new ProgressBarC(false))
            {
                IProgress<(int Percent, string Text)> progress = new Progress<(int Percent, string Text)>(p =>
                {
                    dialog.progressBar1.Value = Math.Max(0, Math.Min(100, p.Percent));
                    dialog.lbl_Title.Text = p.Text;
                });
                dialog.Shown += async (s, e) =>
                {
                    try
                    {
                        result = await work(progress, cts.Token);
                    }
                    catch
                    {
                        result = false;
                    }
                    dialog.DialogResult = result ? DialogResult.OK : DialogResult.Cancel;
                };
                dialog.FormClosing += (s, e) => cts.Cancel();
                dialog.ShowDialog();
            }
            return result;
        }

        /// <summary>
        /// The first running process with this name, or null.
        /// </summary>
        public static Process getProcess(string name)
        {
            try
            {
                var procs = Process.GetProcessesByName(name);
                return procs.Length > 0 ? procs[0] : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads ConfigFiles/Config.txt beside the program: lines Name=Value, where Name is a
        /// GlobalVars field; unknown names, blank lines and lines starting with # are skipped.
        /// </summary>
        public static bool ReadConfigFiles()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigFiles", "Config.txt");
            if (!File.Exists(path))
                return false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq <= 0)
                    continue;
                FieldInfo field = typeof(GlobalVars).GetField(line.Substring(0, eq).Trim(), BindingFlags.Public | BindingFlags.Static);
                if (field == null)
                    continue;
                string value = line.Substring(eq + 1).Trim();
                try
                {
                    field.SetValue(null, Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
                catch { }
            }
            return true;
        }
    }

    /// <summary>
    /// Functions.getLangStr as a string extension: "Key".getLangStr().
    /// </summary>
    public static class FunctionsExtensions
    {
        public static string getLangStr(this string key, string langid = "")
        {
            return Functions.getLangStr(key, langid);
        }
    }
}
