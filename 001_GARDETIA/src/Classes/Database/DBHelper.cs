/*
 * Unpacks an archive into a destination folder on a worker thread and reports a percentage and the
 * entry name after each file. Callers use the dialog wrapper to get a plain bool back. If
 * destFolder already holds a MYSQL folder, nothing is extracted and the result is true. Any
 * exception, including cancellation inside the loop, is written to the console and turned into
 * false.
 */
using SharpCompress.Archives;
using GARDETIA.Global;

namespace GARDETIA.Classes.Database
{
    public class DBHelper
    {


        private static Task<bool> ExtractRarAsync(string rarPath, string destFolder, IProgress<(int Percent, string Text)>? progress, CancellationToken token)
        {
            return Task.Run(() =>
            {
                try
                {

                    // A MYSQL subfolder is taken as a finished earlier extraction, so the archive
                    // is never opened.
                    if (Directory.Exists(Path.Combine(destFolder, "MYSQL")))
                    {
                        return true; // Folder already exists
                    }

                    using (var archive = ArchiveFactory.OpenArchive(rarPath))
                    {
                        // Directory entries are dropped, so the total and the percentage count
                        // files only.
                        var entries = archive.Entries.Where(e => !e.IsDirectory).ToList();
                        int total = entries.Count;
                        int current = 0;


                        foreach (var entry in entries)
                        {
                            token.ThrowIfCancellationRequested();

                            entry.WriteToDirectory(destFolder);
                            current++;

                            // Division is done in double and then truncated. With 3 files the
                            // reports are 33, 66 and 100.
                            int percent = total == 0 ? 100 : (int)(100d * current / total);
                            progress?.Report((percent, $"Extracting {current}/{total}: {entry.Key}"));
                        }

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error extracting RAR: " + ex.Message);
                    return false;
                }
            }, token);
        }


        public static bool ExtractRarWithDialog(string rarPath, string destFolder)
        {
            // RunWithDialog supplies the progress sink and the cancellation token, and its result
            // is returned as is.
            return Functions.RunWithDialog((progress, token) => ExtractRarAsync(rarPath, destFolder, progress, token));
        }


    }
}
