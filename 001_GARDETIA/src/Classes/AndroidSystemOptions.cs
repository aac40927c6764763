using GARDETIA.Classes.Database;
using MySql.Data.MySqlClient;
using System;

namespace GARDETIA.Classes
{
    /// <summary>
    /// Options of an Android profile, table androidsystemoptions (OptionId, ProfileID, OptionVal).
    /// </summary>
    public class AndroidSystemOptions
    {
        /// <summary>
        /// The profile's value of the option; the program's own option (SystemOptions) when the
        /// profile has none.
        /// </summary>
        public static string GetOptionValue(string OptionId, string ProfileID, MySqlCommand cmd1 = null)
        {
            MySqlConnection own = null;
            try
            {
                if (cmd1 == null)
                {
                    own = MySQLClass.GetTempConnection();
                    cmd1 = own.CreateCommand();
                }
                cmd1.Parameters.Clear();
                cmd1.CommandText = "SELECT OptionVal FROM androidsystemoptions WHERE OptionId = @OptionId AND ProfileID = @ProfileID LIMIT 1;";
                cmd1.Parameters.AddWithValue("@OptionId", OptionId);
                cmd1.Parameters.AddWithValue("@ProfileID", ProfileID ?? "");
                object res = cmd1.ExecuteScalar();
                if (res != null && res != DBNull.Value)
                    return Convert.ToString(res);
            }
            catch { }
            finally
            {
                own?.Dispose();
            }
            return SystemOptions.GetVal(OptionId);
        }
    }
}
