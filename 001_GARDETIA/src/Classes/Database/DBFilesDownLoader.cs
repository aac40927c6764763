/*
 * Brings the local copy of one MySQL database's table files up to date from the server over HTTP,
 * at most once every 24 hours. StartDownloadFiles checks a timestamp file, asks the database for
 * its table names, turns each name into three file names and passes the list to
 * DownloadWithDialog. DownloadWithDialog runs DownloadFilesAsync under a progress dialog.
 * DownloadFilesAsync streams the files to disk one by one and reports progress through Percent and
 * OverallPercent. The timestamp is rewritten only when every file arrives.
 */
using GARDETIA.Global;
using GARDETIA.Jalmetro2024;
using GARDETIA.Style;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Classes.Database
{
    internal class DBFilesDownLoader
    {
        private static readonly HttpClient _http = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(15)
        };
        public async static Task<bool> StartDownloadFiles()
        {
            try
            {
                // A stamp younger than 24 hours skips the download and reports success: a stamp of
                // 10:00 yesterday read at 09:00 today is 23 hours old, so nothing is fetched.
                if (System.IO.File.Exists("UserFiles/MYSQL/DBUpdate.txt"))
                {
                    var LastDateUpdate = DateTime.Parse(System.IO.File.ReadAllText("UserFiles/MYSQL/DBUpdate.txt"));
                    if ((DateTime.Now - LastDateUpdate).TotalHours < 24)
                    {
                        return true;
                    }
                }

                string[] StringEndings = {
                ".frm",
                ".MYD",
                ".MYI",
            };
                // ListTableNames swallows its own errors and returns an empty list, so a failed
                // connection shows up here as the empty case.
                List<string> TableOPLists = await DBFunctions.ListTableNames("CalsaNex2015");
                if(TableOPLists == null || !TableOPLists.Any())
                {
                    BeautifulDialog.ShowError("Error", "Failed to retrieve table names from the database.");
                    return false;
                }
                List<string> files = new List<string>();
                // Each table becomes its .frm, .MYD and .MYI files, so a table named items yields
                // items.frm, items.MYD and items.MYI, three entries per table.
                foreach (var item in TableOPLists)
                {
                    files.Add(item + StringEndings[0]);
                    files.Add(item + StringEndings[1]);
                    files.Add(item + StringEndings[2]);
                }

                string baseUrl = "http://" + GlobalVars.ServerHost + ":8887/MYSQL/data/calsanex2015";
                string localRoot = @"UserFiles/MYSQL/data/CalsaNex2015";
                var result = DownloadWithDialog(baseUrl, files, localRoot);
                // The stamp is written only on success, so a failed or cancelled run is retried on
                // the next call.
                if (result)
                    System.IO.File.WriteAllText("UserFiles/MYSQL/DBUpdate.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                return result;
            }
            catch (Exception ex)
            {
                BeautifulDialog.ShowError("Error", "Failed to download database files: " + ex.Message);
                return false;
            }
        }
        public static bool DownloadWithDialog(
        string baseUrl,
        List<string> files,
        string localRoot)
        {
            // Gives RunWithDialog a delegate that receives its progress reporter and cancellation
            // token, and returns the delegate's outcome as a bool.
            return Functions.RunWithDialog(
                (progress, token) => DownloadFilesAsync(
                    baseUrl,
                    files,
                    localRoot,
                    progress,
                    token));
        }
        public static async Task<bool> DownloadFilesAsync(
        string baseUrl,
        IReadOnlyList<string> relativeFiles,
        string localRoot,
        IProgress<(int progress, string text)> progress,
        CancellationToken token)
        {
            // A null or empty list returns false before any folder is created, which also keeps
            // OverallPercent from dividing by zero.
            if (relativeFiles == null || relativeFiles.Count == 0)
                return false;

            Directory.CreateDirectory(localRoot);
            baseUrl = baseUrl.TrimEnd('/');

            for (int i = 0; i < relativeFiles.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                // Backslashes become slashes and leading slashes are dropped, so \sub\a.MYD is
                // fetched from baseUrl/sub/a.MYD and stored at localRoot/sub/a.MYD with the
                // platform's separator.
                string rel = relativeFiles[i].Replace("\\", "/").TrimStart('/');
                try
                {
                    string url = baseUrl + "/" + rel; // <-- remote URL (with slashes)
                    string localPath = Path.Combine(localRoot, rel.Replace("/", Path.DirectorySeparatorChar.ToString())); // <-- local path

                    Directory.CreateDirectory(Path.GetDirectoryName(localPath)); // ensure subfolders exist

                    progress?.Report((Percent(i, relativeFiles.Count), $"Download DB Files [{i + 1}/{relativeFiles.Count}]"));

                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // in 64 KB chunks rather than held in memory; a non-success status throws.
                    using (var resp = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        resp.EnsureSuccessStatusCode();
                        var total = resp.Content.Headers.ContentLength;
                        using (var net = await resp.Content.ReadAsStreamAsync())
                        using (var fs = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None, 1024 * 128, true))
                        {
                            var buf = new byte[1024 * 64];
                            long read = 0;
                            int n;
                            while ((n = await net.ReadAsync(buf, 0, buf.Length, token)) > 0)
                            {
                                await fs.WriteAsync(buf, 0, n, token);
                                read += n;

                                // Without a positive Content-Length this file's own progress stays
                                // 0, so the bar moves only between files.
                                int fileProgress = total.HasValue && total.Value > 0
                                    ? (int)(100.0 * read / total.Value)
                                    : 0;

                                int overall = OverallPercent(i, relativeFiles.Count, fileProgress);
                                progress?.Report((overall, $"Download DB Files [{i + 1}/{relativeFiles.Count}]"));
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any failure is rethrown with the relative path put before the message, and
                    // this ends the remaining downloads.
                    throw new Exception(rel + Environment.NewLine + ex.Message);
                }
            }

            progress?.Report((100, "All files downloaded"));
            return true;
        }

        private static int Percent(int index, int count)
        {
            return (int)(100.0 * index / Math.Max(1, count));
        }

        private static int OverallPercent(int fileIndex, int fileCount, int filePercent)
        {
            // Maps a file's own percent into its slice of the whole: file index 1 of 4 spans 25 to
            // 50, so 50% of that file reports 37.
            double start = 100.0 * fileIndex / fileCount;
            double end = 100.0 * (fileIndex + 1) / fileCount;
            return (int)(start + (end - start) * (filePercent / 100.0));
        }

    }
}
