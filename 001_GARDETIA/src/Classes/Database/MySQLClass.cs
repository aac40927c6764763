/*
 * Builds a MySQL connection string from GlobalVars plus fixed options, opens four shared
 * connections with one command each, and hands out extra connections on request. cmd1 to cmd4 stay
 * null until openConnection has succeeded. Failures are swallowed and reported as false or null,
 * not thrown.
 */
using MySql.Data.MySqlClient;
using System.Data.Common;
using System.Text.Json;

namespace GARDETIA.Classes.Database
{
    public class MySQLClass
    {
        public static string ConnStringOpt = "charset=utf8; Connection Timeout=30;Default Command Timeout=600;Keepalive=60;SslMode=Preferred;AllowPublicKeyRetrieval=True;AllowUserVariables=True;AllowBatch=True;Pooling=true;ConnectionReset=false;AutoEnlist=false;";
        public static MySqlCommand cmd1, cmd2, cmd3, cmd4, CmdLog=null;
        public static MySqlConnection con1, con2, con3, con4;

        public static string GetConnString()
        {
            // Single quotes keep characters such as a semicolon inside the password from splitting
            // the string.
            return "SERVER=" + GlobalVars.theDBHost + ";DATABASE=" + GlobalVars.theDBName + ";UID=" + GlobalVars.theDBUser + ";PASSWORD='" + GlobalVars.theDBPassword + "';" + MySQLClass.ConnStringOpt;
        }

        public static async Task<bool> openConnection()
        {
            try
            {
                var conString = GetConnString();

                con1 = new MySqlConnection(conString);
                con2 = new MySqlConnection(conString);
                con3 = new MySqlConnection(conString);
                con4 = new MySqlConnection(conString);
                // The connections open one after another. If one fails, the outer catch returns
                // false and the connections already opened stay assigned.
                await con1.OpenAsync();
                await con2.OpenAsync();
                await con3.OpenAsync();
                await con4.OpenAsync();
                cmd1 = con1.CreateCommand(); cmd1.CommandTimeout = 600;
                cmd2 = con2.CreateCommand(); cmd2.CommandTimeout = 600;
                cmd3 = con3.CreateCommand(); cmd3.CommandTimeout = 600;
                cmd4 = con4.CreateCommand(); cmd4.CommandTimeout = 600;
                
                // An error while loading options is ignored, so a reachable database still counts
                // as connected.
                try
                {
                    SystemOptions.loadOptions();
                }
                catch { }
                return true;
            }
            catch { }
            return false;
        }
        
        /// <summary>
        /// The caller owns the returned open connection. A null return means it could not be
        /// opened.
        /// </summary>
        public static MySqlConnection GetTempConnection()
        {
            try
            {
                var conString = GetConnString();
                var conn = new MySqlConnection(conString);
                conn.Open();
                return conn;
            } catch { }
            return null;
        }

        /// <summary>
        /// Sends ROLLBACK on cmd after a failed transaction. A database error from the rollback
        /// itself is ignored, so the caller goes on to report its own failure.
        /// </summary>
        public static void RollbackQuietly(MySqlCommand cmd)
        {
            // Only MySqlException is swallowed. Other exception types still reach the caller.
            try
            {
                // Parameters left from the failed statement are cleared before the command text is
                // replaced.
                cmd.Parameters.Clear();
                cmd.CommandText = "ROLLBACK;";
                cmd.ExecuteNonQuery();
            }
            catch (MySqlException) { }
        }


    }
}
