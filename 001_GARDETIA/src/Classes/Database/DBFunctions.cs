/*
 * Small MySQL helpers. ListTableNames connects with the global host and credentials and reads the
 * table names of one schema. StartDB and CloseDB run the start and stop executables in the
 * configured database folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using GARDETIA.Global;
using Microsoft.Win32;
using System.Text.Json;
using Functions = GARDETIA.Global.Functions;

namespace GARDETIA.Classes.Database
{
    internal class DBFunctions
    {
      public  static async Task<List<string>> ListTableNames(string dbname)
        {
            var listtablenames = new List<string>();
            MySqlDataReader Reader = null;
            MySqlConnection myConnection = new MySqlConnection();
            // Any failure from here on is swallowed, so the caller gets whatever names were read
            // so far, possibly none.
            try
            {
                string MyConString = "SERVER= " + GlobalVars.ServerHost +
                ";DATABASE=" + dbname +
                ";UID=" + GlobalVars.theDBUser + ";" +
                "PASSWORD='" + GlobalVars.theDBPassword + "';" + MySQLClass.ConnStringOpt;
                myConnection.ConnectionString = MyConString;
                await myConnection.OpenAsync();

                MySqlCommand cmd = myConnection.CreateCommand();
                // The schema name goes in as a parameter rather than into the SQL text.
                cmd.CommandText = "SELECT table_name FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = @dbname;";
                cmd.Parameters.AddWithValue("@dbname", dbname);
                Reader = cmd.ExecuteReader();
                while (await Reader.ReadAsync())
                {
                    listtablenames.Add(Reader.GetString(0));
                }
            }
            catch
            {
            }
            finally
            {
                // The reader is closed before the connection it reads from.
                if (Reader != null)
                    Reader.Close();
                await myConnection?.CloseAsync();
            }

            return listtablenames;
        }
        public static bool StartDB()
        {
            try
            {
                // The server is launched only when no mysqld process is found.
                var proc = Functions.getProcess("mysqld");
                if (proc == null)
                {
                    // Start the DB process before trying to connect
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = Global.Vars.DBPath + "start.exe"
                    });

                    // Blocks the calling thread for five seconds so the server can start; true
                    // means the launch and the wait finished, not that a connection was tested.
                    System.Threading.Tasks.Task.Delay(5000).Wait();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public async static Task<bool> CloseDB()
        {
            try
            {
                // WaitForExit runs on a pool thread so the caller can await stop.exe finishing;
                // false is returned if starting or waiting throws.
                Process process = new Process {StartInfo = { FileName = Global.Vars.DBPath + "stop.exe" } };
                process.Start();

                // Await the asynchronous wait
                await Task.Run(() => process.WaitForExit());

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
