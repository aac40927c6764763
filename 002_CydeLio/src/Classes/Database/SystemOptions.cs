using MySql.Data.MySqlClient;
using System;
using System.Collections;

namespace CydeLio.Classes.Database
{
    /// <summary>
    /// The program options (table SystemOptions: OptionId, OptionDesc, OptionVal), held in memory
    /// after loadOptions.
    /// </summary>
    class SystemOptions
    {
        public static Hashtable OptionsHash = new Hashtable();

        /// <summary>
        /// Reloads every option from the local database into OptionsHash.
        /// </summary>
        public static void loadOptions()
        {
            var options = new Hashtable();
            MySQLClass.Localcmd.CommandText = "SELECT OptionId, OptionVal FROM SystemOptions;";
            MySQLClass.Localcmd.Parameters.Clear();
            using (var reader = MySQLClass.Localcmd.ExecuteReader())
            {
                while (reader.Read())
                    options[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
            }
            OptionsHash = options;
        }

        /// <summary>
        /// The loaded value of an option; "" when it is not set.
        /// </summary>
        public static string GetVal(string OptionId)
        {
            return OptionsHash[OptionId] as string ?? "";
        }

        /// <summary>
        /// Counter options (such as the touch-order number "InvoiceID-Base"): adds one to the
        /// stored value in the database and returns the new number.
        /// </summary>
        public static long ForTouchOrderStoreOneOption(string OptionId)
        {
            MySQLClass.Localcmd.CommandText = "UPDATE SystemOptions SET OptionVal = CAST(IFNULL(NULLIF(OptionVal,''),'0') AS SIGNED) + 1 WHERE OptionId = ?OptionId;" +
                "SELECT OptionVal FROM SystemOptions WHERE OptionId = ?OptionId;";
            MySQLClass.Localcmd.Parameters.Clear();
            MySQLClass.Localcmd.Parameters.Add(new MySqlParameter("?OptionId", OptionId));
            object res = MySQLClass.Localcmd.ExecuteScalar();
            return (res == null || res == DBNull.Value) ? 0 : Convert.ToInt64(res);
        }
    }
}
