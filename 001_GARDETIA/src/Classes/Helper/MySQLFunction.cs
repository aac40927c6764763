/*
 * StartSpeed and RepairDB are two user-started database maintenance actions with the same flow: a
 * warning prompt, then a modal ProgressBarC while a background task runs, then a success or error
 * message chosen by the dialog result. DropAllIndexes and SpeedUPQuery run batches of SQL
 * statements through a caller's command. They update that dialog's progress bar and title as each
 * statement succeeds, and print failures to the console instead of stopping.
 */
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Style;
using Microsoft.Win32;
using Mysqlx.Cursor;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace GARDETIA.Classes.Helper
{
    internal class MYSQLFunction
    {
        private static async Task SpeedUP(ProgressBarC PrgDialog)
        {
        }
        public static void StartSpeed()
        {
            // Only an explicit true proceeds; a false or null result does nothing.
            bool? Result = BeautifulDialog.Show("تحذير", "ستبدأ عملية التسريع", DialogType.Warning, true);

            if (Result == true)
            {
                using (ProgressBarC PrgDialog = new ProgressBarC(false))
                {
                    PrgDialog.lbl_Title.Text = $"جار التسريع ... الرجاء الانتظار";
                    // The work starts before ShowDialog, which blocks here until the dialog
                    // closes; only a DialogResult of OK counts as success.
                    Task.Run(async () => await SpeedUP(PrgDialog));

                    if (PrgDialog.ShowDialog() == DialogResult.OK)
                    {
                        BeautifulDialog.Show("رسالة", "تمت التسريع بنجاح", DialogType.Success, true);
                    }
                    else
                    {
                        BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
                    }
                }
            }
        }

        private static async Task DropAllIndexes(ProgressBarC PrgDialog, MySqlCommand cmd, string DbName)
        {
            if (cmd == null)
                return;

            // Builds one ALTER TABLE per table that drops all its non-unique indexes, such as
            // ALTER TABLE t DROP INDEX a, DROP INDEX b; primary and unique keys are kept, and the
            // inner GROUP BY merges the one-row-per-column entries of multi-column indexes.
            string QueryGenerate =
                @"
                SELECT CONCAT('ALTER TABLE ', `Table`, ' DROP INDEX ', GROUP_CONCAT(`Index` SEPARATOR ', DROP INDEX '),';' )
                FROM (
                    SELECT table_name AS `Table`,index_name AS `Index`
                    FROM information_schema.statistics
                    WHERE NON_UNIQUE = 1 AND table_schema = @DbName 
                    GROUP BY `Table`, `Index`) AS tmp
                GROUP BY `Table`; ";

            List<string> DropQueries = new List<string>();
            DbDataReader reader = null;
            // A failure while generating the statements is swallowed and leaves the list empty or
            // partial, so none or only some tables are altered.
            try
            {
                cmd.CommandText = QueryGenerate;
                // Parameters are cleared before and after so the shared command carries no old
                // values into the next statement.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@DbName", DbName);
                reader = await cmd.ExecuteReaderAsync();
                while (reader.Read())
                {
                    DropQueries.Add(reader.GetString(0));
                }
            }
            catch
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                cmd.Parameters.Clear();
            }

            int i = 0;

            // i counts only successful statements, so with 4 queries and one failure the bar stops
            // at 75%.
            foreach (string query in DropQueries)
            {
                if (!string.IsNullOrWhiteSpace(query))
                    try
                    {
                        cmd.CommandText = query;
                        await cmd.ExecuteNonQueryAsync();
                        PrgDialog.progressBar1.Value = (int)(((i + 1) * 1.0 / (DropQueries.Count * 1.0)) * 100);
                        PrgDialog.lbl_Title.Text = $"Remove Indexes {PrgDialog.progressBar1.Value}%";
                        i++;
                    }
                    catch (Exception dex)
                    {
                        Console.WriteLine(query);
                        Console.WriteLine(dex.Message);
                    }
            }
        }
        private static async Task SpeedUPQuery(ProgressBarC PrgDialog, MySqlCommand cmd, string Query)
        {
            int i = 0;
            // Splits on every ';' and adds one back to each piece, so the batch must not hold ';'
            // inside literals or routine bodies. Progress divides by all pieces, empty ones
            // included: "A;B;" splits into 3, so two successes show 66%.
            string[] Qries = Query.Split(';');

            foreach (string query in Qries)
            {
                if (!string.IsNullOrWhiteSpace(query))
                {
                    try { 
                    cmd.CommandText = query + ";";
                    await cmd.ExecuteNonQueryAsync();
                    PrgDialog.progressBar1.Value = (int)(((i + 1) * 1.0 / (Qries.Length * 1.0)) * 100);
                    PrgDialog.lbl_Title.Text = $"Start Indexing {PrgDialog.progressBar1.Value}%";
                    i++;
                    }
                    catch (Exception dex)
                    {
                        Console.WriteLine(query);
                        Console.WriteLine(dex.Message);
                    }
                }
            }
        }
        public static void RepairDB()
        {
            bool? Result = BeautifulDialog.Show("تحذير", "ستبدأ عملية الإصلاح", DialogType.Warning, true);

            if (Result == true)
            {
                using (ProgressBarC PrgDialog = new ProgressBarC(false))
                {
                    PrgDialog.lbl_Title.Text = $"جار الإصلاح ... الرجاء الانتظار";
                    // Same flow as StartSpeed, with RepairRollBack as the background work.
                    Task.Run(async () => await RepairRollBack(PrgDialog));

                    if (PrgDialog.ShowDialog() == DialogResult.OK)
                    {
                        BeautifulDialog.Show("رسالة", "تم الإصلاح بنجاح", DialogType.Success, true);
                    }
                    else
                    {
                        BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
                    }
                }
            }
        }
        private static async Task RepairRollBack(ProgressBarC PrgDialog)
        {
        }
    }
}
