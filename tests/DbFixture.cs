/*
 * Gives the tests fresh databases by running scripts/db.sh, writes the two ConfigFiles beside the
 * test binaries, and runs statements through the mysql client. The xUnit collection "db" shares
 * one instance among the classes that join it, and parallel runs are switched off for the whole
 * assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Gives the tests fresh databases (local 127.0.0.1 and server 127.0.0.2) loaded from
    /// db/schema.sql, and the settings file that the programs read at start.
    /// </summary>
    public class DbFixture
    {
        /// <summary>
        /// Found once, when the type is first used; if no parent folder holds scripts/db.sh, type
        /// initialization fails.
        /// </summary>
        public static readonly string Root = FindRoot();

        public DbFixture()
        {
            Reload();
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigFiles");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Config.txt"),
                "theDBHost=127.0.0.1\ntheDBName=CalsaNex2015\ntheDBUser=shop\ntheDBPassword=shop\nServerHost=127.0.0.2\nfilesHost=127.0.0.1\n");
            File.WriteAllText(Path.Combine(dir, "PrinterName.txt"), "Printer1");
        }

        /// <summary>Drops and re-creates both databases from db/schema.sql.</summary>
        public static void Reload()
        {
            var p = Process.Start(new ProcessStartInfo("bash", $"\"{Path.Combine(Root, "scripts", "db.sh")}\" load") { UseShellExecute = false });
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException("db.sh load failed");
        }

        /// <summary>Runs one SQL statement on a database host and returns the first value.</summary>
        public static string Sql(string sql, string host = "127.0.0.1")
        {
            var psi = new ProcessStartInfo("mysql", $"--protocol=TCP -h{host} -ushop -pshop -N -B CalsaNex2015")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            var p = Process.Start(psi);
            p.StandardInput.WriteLine(sql);
            // Closing input lets mysql end after the statement, and output is read to the end
            // before waiting so a full pipe cannot block the process.
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // With -N and -B the output has no header and is tab-separated, so a query with one
            // value returns just that value.
            return output.Trim();
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "scripts", "db.sh"))) dir = dir.Parent;
            return dir?.FullName ?? throw new DirectoryNotFoundException("scripts/db.sh");
        }
    }

    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<DbFixture> { }
}
