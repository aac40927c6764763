using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;

namespace GARDETIA.Classes.Database
{
    /// <summary>
    /// The program's options, table systemoptions (OptionId, OptionDesc, OptionVal), loaded once
    /// when the connections open and read by key.
    /// </summary>
    public class SystemOptions
    {
        public static Dictionary<string, string> OptionsHash = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Loads every option row into OptionsHash, replacing what it held.
        /// </summary>
        public static void loadOptions()
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            MySQLClass.cmd1.Parameters.Clear();
            MySQLClass.cmd1.CommandText = "SELECT OptionId, OptionVal FROM systemoptions;";
            using (var rd = MySQLClass.cmd1.ExecuteReader())
            {
                while (rd.Read())
                    options[rd.GetString(0)] = rd.IsDBNull(1) ? "" : rd.GetString(1);
            }
            OptionsHash = options;
        }

        /// <summary>
        /// The value of the option, "" when there is none. An option missing from the loaded set
        /// is looked up in the table.
        /// </summary>
        public static string GetVal(string OptionId)
        {
            if (OptionId == null)
                return "";
            if (OptionsHash.TryGetValue(OptionId, out string val))
                return val;
            try
            {
                using (var con = MySQLClass.GetTempConnection())
                {
                    if (con == null)
                        return "";
                    var cmd = con.CreateCommand();
                    cmd.CommandText = "SELECT OptionVal FROM systemoptions WHERE OptionId = @OptionId LIMIT 1;";
                    cmd.Parameters.AddWithValue("@OptionId", OptionId);
                    object res = cmd.ExecuteScalar();
                    if (res == null || res == DBNull.Value)
                        return "";
                    val = Convert.ToString(res);
                    OptionsHash[OptionId] = val;
                    return val;
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Every privilege the program knows, as "privileges(PrivilegeId,theCategoryId,PrivilegeVal,PrivilegeDesc)"
        /// entries joined by ';', with PrivilegeId and PrivilegeDesc as quoted SQL literals.
        /// </summary>
        public static string GetPrivilegesStr()
        {
            var sb = new StringBuilder();
            using (var con = MySQLClass.GetTempConnection())
            {
                if (con == null)
                    return "";
                var cmd = con.CreateCommand();
                cmd.CommandText = "SELECT DISTINCT PrivilegeId, PrivilegeDesc FROM privileges ORDER BY PrivilegeId;";
                using (var rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        string id = MySqlHelper.EscapeString(rd.GetString(0)).Replace(",", " ");
                        string desc = rd.IsDBNull(1) ? "" : MySqlHelper.EscapeString(rd.GetString(1)).Replace(",", " ");
                        sb.Append("privileges('").Append(id).Append("',1,'T','").Append(desc).Append("');");
                    }
                }
            }
            return sb.ToString();
        }
    }
}
