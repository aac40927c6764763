/*
 * Keeps two shared MySQL connections, one to theDBHost and one to ServerHost, each with its own
 * command set to a 600-second timeout. openLocalConnection opens the local link, loads system
 * options, then opens the server link, so one call brings up both. ReconnectIfClosed checks the
 * local link first and the server link second, and reopens whichever is down. All of this state is
 * held in static fields, so every caller shares and replaces the same connections and commands.
 */
using CydeLio.Global;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace CydeLio.Classes.Database
{
    public class MySQLClass
    {
        public static bool IsLocalHost = true;

        /// <summary>
        /// Appended to both connection strings, so both links share the same timeouts, pooling and
        /// SSL settings.
        /// </summary>
        public static string ConnStringOpt = "charset=utf8; Connection Timeout=30;Default Command Timeout=600;Keepalive=60;" +
                                            "SslMode=Preferred;AllowPublicKeyRetrieval=True;AllowUserVariables=True;AllowBatch=True;" +
                                            "Pooling=true;ConnectionReset=false;AutoEnlist=false;";

        public static MySqlConnection LocalCon = null;
        public static MySqlConnection ServerCon = null;

        public static MySqlCommand Localcmd = null;
        public static MySqlCommand Servercmd = null;
        public static MySqlCommand cmd2 = null;
        public static MySqlCommand cmd3 = null;


        /// <summary>
        /// The password is wrapped in single quotes, so characters such as semicolons inside it
        /// stay part of the value. GetServerConnString differs from this only in the host.
        /// </summary>
        public static string GetConnString()
        {
            return "SERVER=" + GlobalVars.theDBHost + ";DATABASE=" + GlobalVars.theDBName + ";UID=" + GlobalVars.theDBUser + ";PASSWORD='" + GlobalVars.theDBPassword + "';" + ConnStringOpt;
        }

        public static string GetServerConnString()
        {
            return "SERVER="+ GlobalVars.ServerHost + ";DATABASE=" + GlobalVars.theDBName + ";UID=" + GlobalVars.theDBUser + ";PASSWORD='" + GlobalVars.theDBPassword + "';" + ConnStringOpt;
        }


        /// <summary>
        /// Each call makes a new connection and command and stores them in LocalCon and Localcmd. A
        /// failure in loadOptions is only logged. The result of openServerConnection is not
        /// checked, so true means the local link opened even if the server link failed, and false
        /// means opening the local link threw.
        /// </summary>
        public static async Task<bool> openLocalConnection()
        {
            try
            {
                LocalCon = new MySqlConnection(GetConnString());
                await LocalCon.OpenAsync();

                Localcmd = LocalCon.CreateCommand();
                Localcmd.CommandTimeout = 600;


                try
                {
                    SystemOptions.loadOptions();

                }catch (Exception ex) { 
                    RunPrinting.AppendLog(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
                }

                await openServerConnection();

                return true;
            }
            catch (Exception ex)
            {
                RunPrinting.AppendLog(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
            return false;
        }

        /// <summary>
        /// Replaces ServerCon and Servercmd. Any exception is logged and gives false, and
        /// IsLocalHost then keeps its old value.
        /// </summary>
        public static async Task<bool> openServerConnection()
        {
            try
            {
                ServerCon = new MySqlConnection(GetServerConnString());
                await ServerCon.OpenAsync();

                Servercmd = ServerCon.CreateCommand();
                Servercmd.CommandTimeout = 600;

                MySQLClass.IsLocalHost = (GlobalVars.ServerHost == "localhost" ||GlobalVars.ServerHost == "127.0.0.1" );

                return true;
            }
            catch (Exception ex)
            {
                RunPrinting.AppendLog(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
            return false;
        }

        public static async Task<bool> ReconnectIfClosed()
        {
            // PingAsync runs before the State check, and any exception it throws is logged and
            // ends the method with false. When the local link is reopened, the method returns at
            // once, because openLocalConnection also reopens the server link.
            try
            {
                // Check if LocalCon is null or closed
                if (LocalCon == null ||
                    !await LocalCon.PingAsync() ||
                    LocalCon.State != System.Data.ConnectionState.Open)
                {
                    // Reconnect LocalCon
                    return await openLocalConnection();
                }
            }
            catch (Exception ex)
            {
                RunPrinting.AppendLog("Local Connection Error: " + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
                return false;
            }

            try
            {
                // Check if ServerCon is null or closed
                if (ServerCon == null ||
                    !await ServerCon.PingAsync() ||
                    ServerCon.State != System.Data.ConnectionState.Open)
                {
                    // Reconnect ServerCon
                    return await openServerConnection();
                }
            }
            catch (Exception ex)
            {
                RunPrinting.AppendLog("Server Connection Error: " + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
                return false;
            }

            return true;  // Both connections are fine or have been re-established
        }


        /// <summary>
        /// Opens a separate connection that the shared fields don't track, so the caller owns it
        /// and must close it. Any failure is swallowed and null is returned.
        /// </summary>
        public static MySqlConnection GetTempConnection()
        {
            try
            {
                MySqlConnection LocalCon = new MySqlConnection(GetConnString());
                LocalCon.Open();
                return LocalCon;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Sends ROLLBACK on cmd after a failed transaction. A database error from the rollback
        /// itself is ignored, so the caller goes on to report its own failure.
        /// </summary>
        public static void RollbackQuietly(MySqlCommand cmd)
        {
            try
            {
                // cmd may still hold parameters from the failed statement, and clearing them keeps
                // them off the ROLLBACK.
                cmd.Parameters.Clear();
                cmd.CommandText = "ROLLBACK;";
                cmd.ExecuteNonQuery();
            }
            catch (MySqlException) { }
        }
    }


    public static class DataReaderExtensions
    {
        /// <summary>
        /// A DBNull column gives default(T), such as null for int? and 0 for int. Other values are
        /// converted to T's underlying type, so a long 5 read as int? comes back as 5. A value that
        /// Convert.ChangeType can't convert throws.
        /// </summary>
        public static T GetValue<T>(this IDataRecord reader, string columnName)
        {
            var value = reader[columnName];
            if (value == DBNull.Value) return default(T);
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
        /// <summary>
        /// Same as the column-name overload, but finds the column by its zero-based index.
        /// </summary>
        public static T GetValue<T>(this IDataRecord reader, int columnIdx)
        {
            var value = reader[columnIdx];
            if (value == DBNull.Value) return default(T);
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
