/*
 * Static helpers for the WinForms screens. They cover Arabic-aware text matching patterns, image
 * byte conversion, a tab strip, keyboard-layout conversion, and file commands sent over TCP to
 * GlobalVars.filesHost on Vars.UPLOADPORT. Every network helper opens a fresh connection, writes
 * one framed message, disposes the stream and reads no reply, so the caller learns nothing of what
 * the server did. A frame is four header bytes, then the payload. The header holds the payload's
 * byte count as decimal UTF-8 text, left-aligned and zero-filled. Uploads append raw bytes after
 * the id. Most network helpers swallow every exception.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Style;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace GARDETIA.Global
{
    /// <summary>
    /// Has only static members; the empty constructor gives instances no state.
    /// </summary>
    class FunctionsClass
    {
        public FunctionsClass()
        {
        }

        /// <summary>
        /// Exchanges the parents, locations and sizes of two controls. Both must already have a
        /// parent, because Parent is dereferenced without a check. When they share one parent, each
        /// simply ends in the other's position.
        /// </summary>
        public static void SwapControls(Control Fctrl, Control Tctrl)
        {
            Point p1 = Fctrl.Location;
            Point p2 = Tctrl.Location;

            Size s1 = Fctrl.Size;
            Size s2 = Tctrl.Size;
            Control cp1 = Fctrl.Parent;
            Control cp2 = Tctrl.Parent;

            cp1.Controls.Remove(Fctrl);
            cp2.Controls.Add(Fctrl);

            cp2.Controls.Remove(Tctrl);
            cp1.Controls.Add(Tctrl);

            // Location is relative to the parent, and Fctrl now sits in cp2, so p2 puts it exactly
            // where Tctrl was.
            Fctrl.Location = p2;
            Tctrl.Location = p1;
            Fctrl.Size = s2;
            Tctrl.Size = s1;
        }
        /// <summary>
        /// Every alef form, ta marbuta and ha becomes '_', while spaces, single quotes and
        /// backslashes become '%'; in SQL LIKE these match one character and any run. For example
        /// "مدرسة ثانية" gives "مدرس_%ث_ني_". The result never contains a quote or backslash.
        /// </summary>
        public static string StringChange(string theName)
        {

            return theName
            .Replace('ا', '_').Replace('أ', '_').Replace('إ', '_')
            .Replace('ة', '_').Replace('ه', '_')
            .Replace(' ', '%')
            .Replace(@"'", "%")
            .Replace(@"\", "%"); ;
        }
        /// <summary>
        /// Builds a regular-expression pattern in which alef and ha forms match each other. Blank
        /// input returns "." unescaped, so it matches any value.
        /// </summary>
        public static string StringChangeUsingREGEXP(string theName)
        {
            if (string.IsNullOrWhiteSpace(theName))
                return ".";
            // Folds alef forms to bare alef and ta marbuta to ha. Drops space, quote, parentheses,
            // brackets, pipe and caret, and wraps the other metacharacters in a one-character
            // class such as [.]. Brackets are removed before any are inserted, and no later
            // replacement targets the inserted classes.
            theName = theName
               .Replace('ا', 'ا').Replace('أ', 'ا').Replace('إ', 'ا')
               .Replace('ة', 'ه').Replace('ه', 'ه')
               .Replace(" ", "").Replace("'", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "")
               .Replace("*", "[*]").Replace("+", "[+]").Replace("-", "[-]").Replace("|", "").Replace(@"\", @"[\\]").Replace("/", "[/]").Replace("=", "[=]").Replace("_", "[_]").Replace(".", "[.]").Replace("&", "[&]").Replace("%", "[%]").Replace("$", "[$]").Replace("#", "[#]").Replace("@", "[@]").Replace("^", "").Replace("!", "[!]");


            // This step runs last because its groups use parentheses and a pipe, which the step
            // above deletes. Example: "أ.ب" folds to "ا.ب", escapes to "ا[.]ب" and returns
            // "(أ|إ|ا)[.]ب".
            return theName.Replace("ا", "(أ|إ|ا)").Replace("ه", "(ه|ة)");
        }


        /// <summary>
        /// Always encodes as JPEG whatever the source format, so the bytes are lossy and carry no
        /// alpha channel.
        /// </summary>
        public static byte[] imageToByteArray(Image imageIn)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// GDI+ keeps a file-backed Bitmap's file locked. Copying and then disposing the loaded one
        /// returns an image that holds no lock, so the file can then be replaced or deleted.
        /// </summary>
        public static Image imageFromFile(string ImagePath)
        {
            using (var bmpTemp = new Bitmap(ImagePath))
                return new Bitmap(bmpTemp);

        }
        /// <summary>
        /// Reads the whole file into memory and sends header, UTF-8 id and file bytes as one frame.
        /// Unlike the overload below nothing is caught, so connect, read and write failures reach
        /// the caller.
        /// </summary>
        public static void SendFile__(string fileAbsPath, string fileIdName)
        {
            var id = fileIdName;
            TcpClient client = new TcpClient();

            client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT);
            using (NetworkStream stream = client.GetStream())
            {
                var file = File.ReadAllBytes(fileAbsPath);
                var idBytes = Encoding.UTF8.GetBytes(id);
                var data = new byte[4 + idBytes.Length + file.Length];

                // The header is decimal text, not a binary int. With id "abc" the byte '3' lands
                // at index 0, indexes 1–3 stay zero, the id fills 4–6 and the file starts at 7. A
                // count of 10000 or more needs five digits, which overrun the four bytes and make
                // CopyTo throw.
                Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                idBytes.CopyTo(data, 4);
                file.CopyTo(data, 4 + idBytes.Length);
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
        }
        /// <summary>
        /// Same frame as above, but sends bytes already in memory. A failed Connect is ignored
        /// here; GetStream then throws on the unconnected client and the second catch returns
        /// false. True only means the write and flush completed.
        /// </summary>
        public static bool SendFile__(byte[] dataToSend, string fileIdName)
        {
            var id = fileIdName;
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT);
            }
            catch (Exception)
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(id);
                    var data = new byte[4 + idBytes.Length + dataToSend.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    dataToSend.CopyTo(data, 4 + idBytes.Length);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
        public static void CopyFile(string fileName, string toDirName)
        {
            fileName = "CopyFile:" + fileName + "|" + toDirName;

            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT); //Start and connect
            }
            catch
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(fileName);
                    var data = new byte[4 + idBytes.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sends "RenameFile:&lt;old&gt;|&lt;new&gt;" with the same framing, size limit and silent
        /// failure as CopyFile.
        /// </summary>
        public static void RenameFile(string fileName, string tofileName)
        {
            fileName = "RenameFile:" + fileName + "|" + tofileName;

            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT); //Start and connect
            }
            catch
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(fileName);
                    var data = new byte[4 + idBytes.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Differs from DeleteFiles below only by the '*' placed directly after the colon:
        /// "DeleteFiles:*&lt;name&gt;".
        /// </summary>
        public static void DeleteFilesOrDir(string fileName)
        {
            fileName = "DeleteFiles:*" + fileName;

            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT); //Start and connect
            }
            catch
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(fileName);
                    var data = new byte[4 + idBytes.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Runs on the local disk, not through the server. Deletes files with an empty extension in
        /// the given directory's top level only. A missing directory returns at once. The first
        /// exception ends the loop silently, leaving the remaining files in place.
        /// </summary>
        public static void DeleteNoExtenstionFiles(string fileName)
        {
            try
            {
                if (!Directory.Exists(fileName)) return;
                var noExtenstionFiles = Directory.GetFiles(fileName).Where(filPath => string.IsNullOrEmpty(Path.GetExtension(filPath))).ToList();
                noExtenstionFiles.ForEach(path =>
                {
                    File.Delete(path);
                });
            }
            catch
            {

            }
        }


        public static void DeleteFiles(string fileName)
        {
            fileName = "DeleteFiles:" + fileName;

            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT); //Start and connect
            }
            catch
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(fileName);
                    var data = new byte[4 + idBytes.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sends "DeleteItemImage:&lt;name&gt;" with the same framing and silent failure as the
        /// other commands.
        /// </summary>
        public static void DeleteItemImageServer(string fileName)
        {
            fileName = "DeleteItemImage:" + fileName;

            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT); //Start and connect
            }
            catch
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(fileName);
                    var data = new byte[4 + idBytes.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The keep count precedes the path: filesToKeep 3 and "logs" give
        /// "DeleteSpecFiles:3:logs".
        /// </summary>
        public static void DeleteSpecFiles(string fileName, int filesToKeep)
        {
            fileName = "DeleteSpecFiles:" + filesToKeep.ToString() + ":" + fileName;
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT); //Start and connect
            }
            catch
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(fileName);
                    var data = new byte[4 + idBytes.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }

            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The relative path resolves against the current working directory. Play returns without
        /// waiting for playback to finish.
        /// </summary>
        public static void playClickSound()
        {
            System.Media.SoundPlayer player = new System.Media.SoundPlayer(@"SystemFiles\Sounds\click.wav");
            player.Play();
        }

        /// <summary>
        /// Builds a right-aligned tab strip on MainPanel with one label per panel in PLIST. Each
        /// label takes its caption from STRLIST at the same index, so STRLIST needs at least
        /// PLIST.Count entries. Clicking a label shows its panel and hides the others. The first
        /// tab is selected before returning, and an empty PLIST adds nothing.
        /// </summary>
        public static void CreateMyTab(Panel MainPanel, List<Panel> PLIST, List<string> STRLIST)
        {
            for (int i = 0; i < PLIST.Count; i++)
            {
                Label LSTR = new Label();
                LSTR.Text = STRLIST[i];
                LSTR.Cursor = Cursors.Hand;
                // Tabs are 110 pixels wide on a 113-pixel step, counted leftward from the right
                // edge. With width 800, tab 0 spans x 684–794 and tab 1 spans 571–681. The
                // Top|Right anchor keeps them against the edge on resize.
                LSTR.Location = new Point((MainPanel.Width - ((110 + 3) * (i + 1)) - 3), 4);
                LSTR.Size = new Size(110, 30);
                LSTR.TextAlign = ContentAlignment.MiddleCenter;
                LSTR.Font = ControlsStyle.coconFont[4];
                LSTR.ForeColor = Color.White;
                LSTR.BackColor = ControlsStyle.getColor(1, 0);
                LSTR.Tag = "MyTabLabel";
                LSTR.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                Label L = new Label();
                L.BackColor = Color.LightGray;
                // A 1-pixel divider 2 pixels left of each tab, e.g. x 682 for tab 0.
                L.Location = new Point((MainPanel.Width - ((110 + 3) * (i + 1)) - 3) - 2, 4);
                L.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                L.Size = new Size(1, 30);
                MainPanel.Controls.Add(LSTR);
                MainPanel.Controls.Add(L);
                LSTR.MouseEnter += (sender, e) =>
                    {
                        // getColor(1, -30) marks the selected tab, so hover colouring and the
                        // click sound apply only to unselected tabs; MouseLeave uses the same
                        // test.
                        if (LSTR.BackColor != ControlsStyle.getColor(1, -30))
                        {
                            LSTR.BackColor = ControlsStyle.getColor(1, 10);
                            playClickSound();
                        }
                    };
                LSTR.MouseLeave += (sender, e) =>
                    {
                        if (LSTR.BackColor != ControlsStyle.getColor(1, -30))
                        {
                            LSTR.BackColor = ControlsStyle.getColor(1, 0);
                        }
                    };
                Panel TP = PLIST[i];
                // TP and LSTR are declared inside the loop, so each handler captures its own tab.
                // Reset finds labels by the "MyTabLabel" tag across all of MainPanel, so tabs from
                // another CreateMyTab call on the same panel are reset too.
                EventHandler cck = (sender, e) =>
                {

                    for (int j = 0; j < MainPanel.Controls.Count; j++)
                    {
                        if (MainPanel.Controls[j].Tag != null && MainPanel.Controls[j].Tag.ToString() == "MyTabLabel")
                        {
                            MainPanel.Controls[j].BackColor = ControlsStyle.getColor(1, 0);
                        }
                    }
                    LSTR.BackColor = ControlsStyle.getColor(1, -30);
                    for (int j = 0; j < PLIST.Count; j++)
                    {
                        PLIST[j].Visible = false;
                    }
                    // Places the panel 5 pixels in from the right edge at y 35, just below the
                    // 30-pixel labels that start at y 4.
                    TP.Location = new Point(MainPanel.Width - TP.Width - 5, 35);
                    TP.Visible = true;
                    TP.BringToFront();
                };
                LSTR.MouseClick += cck.Invoke;
                if (i == 0)
                {
                    Label LP = new Label();
                    LP.BackColor = Color.LightGray;
                    // Closing divider to the right of tab 0, at width - 5 (795 for width 800).
                    LP.Location = new Point(MainPanel.Width - 5, 4);
                    LP.Size = new Size(1, 30);
                    LP.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                    MainPanel.Controls.Add(LP);
                    // Selects the first tab immediately. Tabs added later in the loop already
                    // start in the unselected colour.
                    cck(null, null);
                }
            }
        }

        /// <summary>
        /// Sets the text, focuses the textbox and simulates Enter, so whatever the textbox does on
        /// Enter runs. SendKeys targets whichever control holds focus, so if Focus fails the key
        /// goes elsewhere. Exceptions are ignored.
        /// </summary>
        public static void PopulateSercherValue(Control label, Control textbox, string name)
        {
            try
            {
                textbox.Text = name;
                textbox.Focus();
                SendKeys.Send("{ENTER}");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts text typed on the wrong layout, key for key. Each Latin key maps to the Arabic
        /// letter on the same key, and back. Input is lowercased first, so "A" and "a" both give
        /// "ش". With withshift, a fixed set of characters becomes Latin capitals, the result is
        /// printed to the console, and no key mapping happens.
        /// </summary>
        public static string changeLang(string str, bool withshift = false)
        {
            str = str.ToLower();
            if (withshift)
            {
                str = str.Replace("ِ", "S").Replace("ٍ", "S").Replace("’", "M").Replace("/", "L").Replace("ہ", "X").Replace("ْ", "X");
                Console.WriteLine(str);
                return str;

            }

            // The two lists pair up by index, so they must keep equal length and matching order.
            // Note that arabicKey holds the Latin keys and englishKey holds the Arabic letters.
            // Every entry must be unique, or Dictionary.Add throws.
            string keyboardOne = "q|w|e|r|t|y|u|i|o|p|[|]|a|s|d|f|g|h|j|k|l|;|'|z|x|c|v|b|n|m|,|.|/|`";
            string keyboardTwo = "ض|ص|ث|ق|ف|غ|ع|ه|خ|ح|ج|د|ش|س|ي|ب|ل|ا|ت|ن|م|ك|ط|ئ|ء|ؤ|ر|لا|ى|ة|و|ز|ظ|ذ";
            string[] arabicKey = keyboardOne.Split('|');
            string[] englishKey = keyboardTwo.Split('|');

            IDictionary<string, string> eng2arb = new Dictionary<string, string>(), arb2eng = new Dictionary<string, string>();
            int i = 0;
            foreach (string letter in arabicKey)
            {
                eng2arb.Add(letter, englishKey[i++]);
            }
            i = 0;
            foreach (string letter in englishKey)
            {
                arb2eng.Add(letter, arabicKey[i++]);

            }
            string rslt = "";
            str = str.ToLower();
            for (int c = 0; c < str.Length; c++)
            {
                // Latin lookup runs before Arabic. Example: "ahl" gives "شام" and "شام" gives
                // "ahl". The two-character entry "لا" never matches a single character, so "b"
                // yields two letters but "لا" converts letter by letter to "gh". Characters in
                // neither table, such as digits and spaces, pass through.
                if (eng2arb.ContainsKey(str[c] + ""))
                {
                    rslt += eng2arb[str[c] + ""];
                }
                else if (arb2eng.ContainsKey(str[c] + ""))
                {
                    rslt += arb2eng[str[c] + ""];
                }
                else
                {
                    rslt += str[c];
                }
            }
            return rslt;
        }


    }

}
