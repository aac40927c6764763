/*
 * Shared WinForms styling helpers. InitialControlStyle loads a private font into twenty sizes and
 * fills a ten-entry color palette, from a theme file or from built-in values; the other methods
 * index into those static arrays, so it has to run first. Panels, labels, grids, date pickers and
 * text boxes are styled from the palette and font arrays, and getColor shifts a palette entry
 * darker or lighter. TextBox_Effects wires focus coloring, key filtering and number reformatting
 * chosen by a short type code, and it detaches its own handlers before attaching any, so repeated
 * calls do not stack them. Status bars and color flashes are removed by one-shot Forms timers, and
 * grid selection can be saved on mouse-up and reapplied on the parent's paint.
 */
using GARDETIA.Global;
using System.ComponentModel;
using System.IO;
using System.Text.Json;

namespace GARDETIA.Style
{
    class ControlsStyle
    {
        /// <summary>
        /// Palette indexed by the int and BackColorVariant arguments below; its entries are
        /// Color.Empty until InitialControlStyle fills them.
        /// </summary>
        public static Color[] MyColors = new Color[10];
        /// <summary>
        /// Holds the font file loaded by InitialControlStyle; every coconFont entry is built from
        /// its first family.
        /// </summary>
        static System.Drawing.Text.PrivateFontCollection coconCollection = new System.Drawing.Text.PrivateFontCollection();
        /// <summary>
        /// Entry i is the loaded font at 7 + i points, so index 4 is 11 pt, 5 is 12 pt and 8 is 15
        /// pt, the sizes the methods below use.
        /// </summary>
        public static Font[] coconFont = new Font[20];
        /// <summary>
        /// Selection color that FormatDgv applies to both row kinds when SPSelcClr is true.
        /// </summary>
        public static Color DGVColor = Color.Green;

        /// <summary>
        /// Puts the label 8 pixels above the panel's top edge and centers it over the panel, using
        /// the label's width after its font is set; both controls must share the same parent
        /// coordinates for this to line up.
        /// </summary>
        public static void HeaderLabelStyle(Label L, Panel P)
        {
            L.Font = coconFont[5];
            L.BackColor = Color.White;
            L.ForeColor = ControlsStyle.getColor(0);
            L.Top = P.Top - 8;
            L.Left = P.Left + ((P.Width - L.Width) / 2);
        }

        public static void InitialControlStyle()
        {
            // The relative path is resolved against the process's working directory.
            coconCollection.AddFontFile("SystemFiles/Fonts/m05.TTF");
            for (int i = 0; i < coconFont.Length; i++)
            {
                // Under Mono a font made from a private collection's family cannot be measured
                // (libgdiplus reports FontFamilyNotFound), so there it is taken by the family's name.
                coconFont[i] = Type.GetType("Mono.Runtime") == null
                    ? new Font(coconCollection.Families[0], 7 + i, FontStyle.Regular)
                    : new Font(coconCollection.Families[0].Name, 7 + i, FontStyle.Regular);
            }

            // Each line of the theme file is read as "r,g,b" and stored in MyColors in line order.
            string ThemePath = Environment.CurrentDirectory + @"\ConfigFiles\Theme.sty";
            if (File.Exists(ThemePath))
            {
                int j = 0;
                string[] Arrf = File.ReadAllLines(ThemePath);

                int r,g,b;

                // A line that does not split into three integers makes int.Parse throw out of this
                // method, an eleventh line runs past the ten slots, and with fewer than ten lines
                // the later entries stay empty.
                foreach(string s in Arrf)
                {
                    string[] rgb = s.Split(',');
                    r = int.Parse(rgb[0]);
                    g = int.Parse(rgb[1]);
                    b = int.Parse(rgb[2]);

                    MyColors[j++] = Color.FromArgb(r, g, b);
                }
            }
            else
            {
                // Built-in palette used when no theme file exists; entry 0 is the main color
                // (headers, grid selection, status bar reset) and entry 9 the alternating grid row
                // color.
                MyColors[0] = Color.FromArgb(0, 119, 142);
                MyColors[1] = Color.FromArgb(148, 193, 31);
                MyColors[2] = Color.FromArgb(181, 28, 68);
                MyColors[3] = Color.FromArgb(206, 75, 39);

                MyColors[4] = Color.FromArgb(91, 58, 182);

                MyColors[5] = Color.FromArgb(163, 0, 170);
                MyColors[6] = Color.FromArgb(0, 150, 0);
                MyColors[7] = Color.FromArgb(0, 147, 168);
                MyColors[8] = Color.FromArgb(232, 138, 5);

                MyColors[9] = Color.FromArgb(52, 152, 219);
            }
        }

        public static void AutoFitColumnsWeighted(DataGridView dgv)
        {
            // A missing grid or one without columns has nothing to size.
            if (dgv == null || dgv.Columns.Count == 0) return;

            // Layout is resumed in finally, so an exception while sizing cannot leave the grid
            // suspended.
            dgv.SuspendLayout();
            try
            {
                // 1) مرّي أعمدة الـ DataGridView إلى AllCells
                foreach (DataGridViewColumn c in dgv.Columns)
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

                // هذا ضروري عشان يحسب العرض "المعروض" حاليًا
                dgv.PerformLayout();

                // 2) استخدمي العرض المعروض حاليًا كوزن
                float total = dgv.Columns.Cast<DataGridViewColumn>().Sum(c => c.Width);
                // Guards the division below when every measured width is 0.
                if (total == 0f) total = 1f;

                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

                foreach (DataGridViewColumn c in dgv.Columns)
                {
                    // Example: measured widths 50 and 150 give a total of 200 and weights 25 and
                    // 75, so in Fill mode the columns keep a one-to-three ratio however wide the
                    // grid becomes.
                    c.FillWeight = (c.Width / total) * 100f;
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
            }
            finally
            {
                dgv.ResumeLayout();
            }
        }

        /// <summary>
        /// Clr indexes MyColors (0 to 9); changeFactor is subtracted from each RGB component, so a
        /// positive value darkens, a negative one lightens, and 0 returns the entry as stored.
        /// </summary>
        public static Color getColor(int Clr, int changeFactor = 0)
        {
            if (changeFactor == 0)
                return MyColors[Clr];

            int r = MyColors[Clr].R;
            int g = MyColors[Clr].G;
            int b = MyColors[Clr].B;

            // A component becomes 0 when it is under 10 or when the subtraction would leave
            // 0..255. Example: default entry 0 (0,119,142) with 30 gives r 0 (under 10), g 89, b
            // 112; entry 9 (52,152,219) with -20 gives (72,172,239); a component pushed above 255
            // becomes 0.
            if (r < 10 || r - changeFactor < 0 || r - changeFactor > 255)
                r = 0;
            else
                r -= changeFactor;

            if (g < 10 || g - changeFactor < 0 || g - changeFactor > 255)
                g = 0;
            else
                g -= changeFactor;

            if (b < 10 || b - changeFactor < 0 || b - changeFactor > 255)
                b = 0;
            else
                b -= changeFactor;


            return Color.FromArgb(r, g, b);
        }

        public enum PanelStyle { Solid = 0, Style4 = 1 }
        public enum BackColorVariant { V0, V1, V2, V3, V4, V5, V6, V7, V8, V9 }
        public enum ImageVariant { V0, V1, V2, V3, V4, V5, V6, V7, V8, V9 }

        /// <summary>
        /// V0 to V9 convert to 0 to 9; the first enum is used as a palette index and the second as
        /// a coconFont index.
        /// </summary>
        public static void PanelBackground(Control P, BackColorVariant Clr, ImageVariant FontSize) => PanelBackground(P, (int)Clr, (int)FontSize);

        /// <summary>
        /// Colors the container from the palette with white text, then walks only its direct
        /// children: labels get white text, text boxes get TextBox_Effects with their Tag text as
        /// the type code, and every child, of any kind, gets coconFont[FontSize] (11 pt by
        /// default).
        /// </summary>
        public static void PanelBackground(Control P, int Clr = 0, int FontSize = 4)
        {
            P.BackColor = MyColors[Clr];
            P.ForeColor = Color.White;
            for (int i = 0; i < P.Controls.Count; i++)
            {
                if (P.Controls[i] is Label)
                {
                    P.Controls[i].ForeColor = Color.White;
                }
                else if (P.Controls[i] is TextBox)
                {
                    // A null Tag passes the empty code, which gives focus coloring only.
                    if (P.Controls[i].Tag == null)
                        TextBox_Effects(P.Controls[i]);
                    else
                        TextBox_Effects(P.Controls[i], P.Controls[i].Tag.ToString());
                }
                P.Controls[i].Font = coconFont[FontSize];
            }
        }

        //DateTimePicker
        public static string DateTimePicker_LangProblem(DateTimePicker D, String F)
        {
            // When Vars.DateTimeLang is "Ar" the first group of branches is taken; their formats
            // list the fields in reverse order from the matching ones further down.
            bool AraLang = Vars.DateTimeLang.Equals("Ar");
            // Format becomes Custom even when F matches no branch; CustomFormat then keeps its
            // earlier value and that is what is returned.
            D.Format = DateTimePickerFormat.Custom;
            if (AraLang && F.Equals("DateTime"))
            {
                D.CustomFormat = "tt mm:hh  yyyy-MM-dd";
            }
            else if (AraLang && F.Equals("StartDate"))
            {
                D.CustomFormat = "yyyy-MM-dd";
                // Example: a value at 14:30 becomes 00:00 of the same day, so a range starts at
                // the first moment of the chosen date.
                D.Value = (D.Value.Subtract(D.Value.TimeOfDay)); // D.Value.Date subtrack from it the Time part
            }
            else if (AraLang && F.Equals("Date"))
            {
                D.CustomFormat = "yyyy-MM-dd";
            }
            else if (AraLang && F.Equals("EndDate"))
            {
                D.CustomFormat = "yyyy-MM-dd";
                // Example: a value at 14:30 becomes 23:59:59 of the same day, so a range includes
                // the whole chosen date.
                D.Value = ((D.Value.Subtract(D.Value.TimeOfDay)).AddDays(1).AddSeconds(-1)); // D.Value.Date add 1 day, and 1 sec subtrack from it the Time part
            }
            else if (AraLang && F.Equals("Time"))
            {
                D.CustomFormat = "tt mm:hh";
                // ShowUpDown swaps the drop-down calendar for spin buttons, which suits time-only
                // formats.
                D.ShowUpDown = true;
            }
            else if (AraLang && F.Equals("Time24"))
            {
                D.CustomFormat = "mm:HH";
                D.ShowUpDown = true;
            }
            else if (AraLang && F.Equals("Month"))
            {
                D.CustomFormat = "yyyy-MM";
            }
            else if (AraLang && F.Equals("DayMonth"))
            {
                D.CustomFormat = "MM-dd";
            }
            else if (F.Equals("DateTime"))
            {
                D.CustomFormat = "dd-MM-yyyy  hh:mm tt";
            }
            else if (F.Equals("StartDate"))
            {
                D.CustomFormat = "dd-MM-yyyy";
                D.Value = (D.Value.Subtract(D.Value.TimeOfDay)); // D.Value.Date subtrack from it the Time part
            }
            else if (F.Equals("Date"))
            {
                D.CustomFormat = "dd-MM-yyyy";
            }
            else if (F.Equals("EndDate"))
            {
                D.CustomFormat = "dd-MM-yyyy";
                D.Value = ((D.Value.Subtract(D.Value.TimeOfDay)).AddDays(1).AddSeconds(-1)); // D.Value.Date add 1 day, and 1 sec subtrack from it the Time part
            }
            else if (F.Equals("Time"))
            {
                D.CustomFormat = "hh:mm tt";
                D.ShowUpDown = true;
            }
            else if (F.Equals("Time24"))
            {
                D.CustomFormat = "HH:mm";
                D.ShowUpDown = true;
            }
            else if (F.Equals("Month"))
            {
                D.CustomFormat = "MM-yyyy";
            }
            else if (F.Equals("DayMonth"))
            {
                D.CustomFormat = "dd-MM";
            }
            // The returned string lets callers format values with the same pattern the picker
            // shows.
            return D.CustomFormat;
        }

        /// <summary>
        /// Type codes: "1" to "4" give that many decimal places, "0" gives whole numbers, a short
        /// code ending in "KD" adds Enter-as-Tab, and any other code gives only focus coloring; ret
        /// true only detaches.
        /// </summary>
        public static void TextBox_Effects(Control I, string theType = "", bool ret = false)
        {
            // Removing a handler that is not attached does nothing, so this cleanup is valid on a
            // fresh box and makes a second call replace the first one's behavior.
            I.KeyPress -= NumbersText1_KeyPress;
            I.KeyPress -= NumbersText0_KeyPress;

            I.Leave -= textBoxNumbersLeave0;
            I.Leave -= textBoxNumbersLeave1;
            I.Leave -= textBoxNumbersLeave2;
            I.Leave -= textBoxNumbersLeave3;
            I.Leave -= textBoxNumbersLeave4;

            I.Validating -= textBoxNumbersLeave0;
            I.Validating -= textBoxNumbersLeave1;
            I.Validating -= textBoxNumbersLeave2;
            I.Validating -= textBoxNumbersLeave3;
            I.Validating -= textBoxNumbersLeave4;

            I.Leave -= textBox__Leave;
            I.Enter -= textBoxLang__Enter;

            I.KeyDown -= I_KeyDown;
            // RemoveEventTextBoxes relies on this early return to strip handlers without attaching
            // new ones.
            if (ret)
                return;

            I.Leave += new EventHandler(textBox__Leave);
            I.Enter += new EventHandler(textBoxLang__Enter);
            // These codes attach the formatter to both Leave and Validating, so it can run twice
            // per focus change, and the key filter that admits a decimal point.
            if (theType.Equals("1") || theType.Equals("2") || theType.Equals("3") || theType.Equals("4"))
            {
                if (theType.Equals("1"))
                {
                    I.Leave += new EventHandler(textBoxNumbersLeave1);
                    I.Validating += textBoxNumbersLeave1;
                }
                else if (theType.Equals("2"))
                {
                    I.Leave += new EventHandler(textBoxNumbersLeave2);
                    I.Validating += textBoxNumbersLeave2;
                }
                else if (theType.Equals("3"))
                {
                    I.Leave += new EventHandler(textBoxNumbersLeave3);
                    I.Validating += textBoxNumbersLeave3;
                }
                else
                {
                    I.Leave += new EventHandler(textBoxNumbersLeave4);
                    I.Validating += textBoxNumbersLeave4;
                }
                I.KeyPress += new KeyPressEventHandler(NumbersText1_KeyPress);
            }
            else if (theType.Equals("0"))
            {
                // Whole-number boxes are reformatted on Leave only; Validating is not hooked for
                // this code.
                I.KeyPress += new KeyPressEventHandler(NumbersText0_KeyPress);
                I.Leave += new EventHandler(textBoxNumbersLeave0);
            }

            // "KD", "1KD" or "0KD" qualify; because "1KD" does not equal "1", such a code gets
            // focus coloring and Enter handling but no number handlers.
            if (theType.EndsWith("KD") && theType.Length < 4)
            {
                I.KeyDown += I_KeyDown;
            }
        }

        /// <summary>
        /// Turns Enter into a Tab keystroke so focus moves to the next control; SuppressKeyPress
        /// keeps the Enter character from reaching the control itself.
        /// </summary>
        public static void I_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SendKeys.Send("{TAB}");
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private static void textBox__Leave(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = Color.White;  //White
        }

        /// <summary>
        /// Paired with textBox__Leave: light green while focused and plain white afterwards,
        /// whatever color the box had before.
        /// </summary>
        private static void textBoxLang__Enter(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = Color.FromArgb(220, 255, 220);  //Light Green
        }

        /// <summary>
        /// Non-negative text gets a leading "0" so empty text parses as 0 and ".5" as 0.5; text
        /// starting with "-" is parsed as typed, since "0-5" would not parse. On a parse error the
        /// text is left as it was.
        /// </summary>
        private static void textBoxNumbersLeave0(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Text.StartsWith("-"))
                    ((TextBox)sender).Text = double.Parse(((TextBox)sender).Text).ToString("0");
                else
                    ((TextBox)sender).Text = double.Parse("0" + ((TextBox)sender).Text).ToString("0");
            }
            catch { }
        }
        /// <summary>
        /// Running twice (Leave then Validating) is stable: ".5" becomes "0.5", and the second pass
        /// reads "00.5" as 0.5 and writes "0.5" again.
        /// </summary>
        public static void textBoxNumbersLeave1(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Text.StartsWith("-"))
                    ((TextBox)sender).Text = double.Parse(((TextBox)sender).Text).ToString("0.0");
                else
                    ((TextBox)sender).Text = double.Parse("0" + ((TextBox)sender).Text).ToString("0.0");
            }
            catch { }
        }
        /// <summary>
        /// Unlike the other formatters, unparsable text here is replaced with "0".
        /// </summary>
        private static void textBoxNumbersLeave2(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Text.StartsWith("-"))
                    ((TextBox)sender).Text = double.Parse(((TextBox)sender).Text).ToString("0.00");
                else
                    ((TextBox)sender).Text = double.Parse("0" + ((TextBox)sender).Text).ToString("0.00");
            }
            catch { ((TextBox)sender).Text = "0"; }
        }
        /// <summary>
        /// Same scheme with three decimal places; unparsable text is kept.
        /// </summary>
        private static void textBoxNumbersLeave3(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Text.StartsWith("-"))
                    ((TextBox)sender).Text = double.Parse(((TextBox)sender).Text).ToString("0.000");
                else
                    ((TextBox)sender).Text = double.Parse("0" + ((TextBox)sender).Text).ToString("0.000");
            }
            catch { }
        }
        /// <summary>
        /// Same scheme with four decimal places; unparsable text is kept.
        /// </summary>
        private static void textBoxNumbersLeave4(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Text.StartsWith("-"))
                    ((TextBox)sender).Text = double.Parse(((TextBox)sender).Text).ToString("0.0000");
                else
                    ((TextBox)sender).Text = double.Parse("0" + ((TextBox)sender).Text).ToString("0.0000");
            }
            catch { }
        }

        /// <summary>
        /// Only digits and Backspace get through; minus and point are rejected, so the negative
        /// branch of textBoxNumbersLeave0 only sees text set some other way.
        /// </summary>
        public static void NumbersText0_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !char.IsDigit(e.KeyChar) && e.KeyChar != (char)Keys.Back; // Backspace key
        }
        public static void NumbersText1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits, Backspace and the decimal point are admitted.
            e.Handled = !char.IsDigit(e.KeyChar) && e.KeyChar != (char)Keys.Back && e.KeyChar != '.';
            // A point typed into an empty box, or one whose whole text is selected, is replaced by
            // "0." with the caret after it, so the value does not start with a bare point; other
            // points pass through.
            if (e.KeyChar == '.')
            {
                if (((TextBox)sender).SelectedText == ((TextBox)sender).Text || ((TextBox)sender).Text == "")
                {
                    e.Handled = true;
                    ((Control)sender).Text = "0.";
                    ((TextBox)sender).Select(((TextBox)sender).Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// While true, StatusBarStyle returns at once; it takes SeeF1 from each call that gets past
        /// the check and is cleared when any bar closes.
        /// </summary>
        static bool SeeF = false;
        /// <summary>
        /// Adds a label named StatusBarPP at the given bounds, colored clr if given, else red for
        /// errors, else green, and removes it after IntervalMilliSec or on a click.
        /// </summary>
        public static void StatusBarStyle(Panel Panel, string Text, bool ErrorMessage = false, int left = 20, int width = 850, int height = 60, int top = 488, int IntervalMilliSec = 2000, bool SeeF1 = false, Color? clr = null, bool ShowIfExist = true)
        {
            // Example: a call with SeeF1 true shows its bar and blocks later calls until that bar
            // closes; a call with SeeF1 false leaves later calls free.
            if (SeeF) return;
            SeeF = SeeF1;

            // With ShowIfExist false an existing bar is kept; with the default true a new bar is
            // stacked on top of it.
            if (!ShowIfExist && Panel.Controls.ContainsKey("StatusBarPP")) return;

            try
            {
                Label StatusBar = new Label();
                StatusBar.Name = "StatusBarPP";
                StatusBar.Text = Text;
                StatusBar.Visible = true;
                StatusBar.TextAlign = ContentAlignment.MiddleCenter;
                StatusBar.Location = new Point(left, top);
                StatusBar.Size = new Size(width, height);
                StatusBar.BackColor = ControlsStyle.getColor(0);
                StatusBar.ForeColor = Color.White;
                StatusBar.Font = ControlsStyle.coconFont[8];
                StatusBar.RightToLeft = RightToLeft.Yes;
                if (clr != null)
                    StatusBar.BackColor = (Color)clr;
                else if (ErrorMessage)
                    StatusBar.BackColor = Color.Red;
                else
                    StatusBar.BackColor = Color.Green;

                // A Forms timer ticks on the UI thread, so its handler may touch the controls;
                // disabling it on the first tick makes it fire once.
                System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
                timer1.Interval = IntervalMilliSec;
                timer1.Tick += (sen, dd) =>
                {
                    timer1.Enabled = false;
                    SeeF = false;
                    StatusBar.Visible = false;
                    StatusBar.BackColor = ControlsStyle.getColor(0);
                    Panel.Controls.Remove(StatusBar);
                };

                // A click dismisses the bar early and stops the timer, so the tick does not run
                // against a removed label.
                StatusBar.MouseDown += (sender, e) =>
                {
                    SeeF = false;
                    StatusBar.Visible = false;
                    StatusBar.BackColor = ControlsStyle.getColor(0);
                    timer1.Enabled = false;
                    Panel.Controls.Remove(StatusBar);
                };

                Panel.Controls.Add(StatusBar);
                // Anchoring after adding keeps the bar at its distance from the bottom and
                // stretches it with the panel's width.
                StatusBar.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                StatusBar.BringToFront();
                timer1.Enabled = true;
            }
            catch { }
        }

        /// <summary>
        /// Only CustomButton children of PP are touched: those missing from ctrs are hidden, and
        /// the rest are shown on row TopStart and placed right to left in the order given.
        /// </summary>
        public static void ArrangeButtonsNew(Panel PP, int RightStart = 870, int TopStart = 488, int space = 20, bool bringtofront = true, params Control[] ctrs)
        {
            try
            {
                // Null entries are dropped before positions are taken, so they leave no gap in the
                // row.
                ctrs = ctrs.Where(c => c != null).ToArray();
            }
            catch { }
            foreach (Control ct in PP.Controls)
            {
                if (ct is CustomButton)
                {
                    try
                    {
                        if (!ctrs.Contains(ct))
                        {
                            ct.Visible = false;
                            continue;
                        }

                        int j = Array.IndexOf(ctrs, ct);
                        ct.Visible = true;
                        ct.Top = TopStart;
                        // Slots step by a fixed 60 + space, not by each button's width. Example:
                        // RightStart 870, space 20, width 60 puts the first button at 810, the
                        // second at 730 and the third at 650.
                        ct.Left = RightStart - (j * ((60 + space))) - ct.Width;

                        if (bringtofront)
                            ct.BringToFront();
                    }
                    catch { }
                }
            }

            try
            {
                // Raised again after the buttons so the status bar and the loading panel stay
                // above them.
                if (PP.Controls.ContainsKey("StatusBarPP"))
                    PP.Controls["StatusBarPP"].BringToFront();

                if (PP.Controls.ContainsKey("PLoading"))
                    PP.Controls["PLoading"].BringToFront();
            }
            catch { }
        }

        /// <summary>
        /// Lays the controls in one row between start and end, sharing the width by parts with the
        /// gaps in dists between neighbors.
        /// </summary>
        public static void setBoxesBounds(int top, int height, int distBetween, int[] dists, int start, int end, double[] parts = null, params Control[] controls)
        {
            // Since && binds tighter than ||, nothing moves when parts is given with a count other
            // than the controls', or dists with a count other than one fewer.
            if (parts != null && parts.Count() != controls.Count() || dists != null && dists.Count() != controls.Count() - 1)
                return;

            // Without parts every control gets an equal share.
            if (parts == null)
            {
                parts = new double[controls.Count()];
                for (int i = 0; i < controls.Count(); i++)
                    parts[i] = 1;
            }

            double allParts = 0;
            for (int i = 0; i < parts.Count(); i++)
                allParts += parts[i];


            // Without dists every gap is distBetween.
            if (dists == null)
            {
                dists = new int[controls.Count() - 1];
                for (int i = 0; i < controls.Count() - 1; i++)
                    dists[i] = distBetween;
            }

            int alldist = 0;
            for (int i = 0; i < dists.Count(); i++)
                alldist += dists[i];

            // Leaves a 5-pixel margin at each end.
            start += 5;
            end -= 5;

            // Example: start 0, end 310, three controls, gaps of 10: the range becomes 5..305, the
            // gaps total 20, and each share is (300 - 20) / 3 = 93 after truncation, placing the
            // controls at 5, 108 and 211.
            int partWidth = (int)((end - start - alldist) / allParts);


            int ii = 0;
            foreach (Control C in controls)
            {
                C.Bounds = new Rectangle(start, top, (int)(partWidth * parts[ii]), height);
                // The index resets on the last control, so the final advance uses dists[0]; start
                // is not read after that. A single control has no gaps and no advance.
                if (ii == controls.Count() - 1)
                    ii = 0;
                if (ii < dists.Length)
                    start += C.Width + dists[ii++];
            }
        }

        /// <summary>
        /// Arguments are passed by position, so minWidth, endMaxWidth and endMinWidth act as dists,
        /// start and end in the array overload.
        /// </summary>
        public static void setBoxesBounds(int top, int height, int space, int[] minWidth, int endMaxWidth, int endMinWidth, IEnumerable<double> parts, params Control[] controls)
            => setBoxesBounds(top, height, space, minWidth, endMaxWidth, endMinWidth, parts?.ToArray(), controls);

        /// <summary>
        /// Arguments are passed by position, so top and width act as start and end in the array
        /// overload.
        /// </summary>
        public static void setBoxesBounds(int Top, int Height, int space, int[] dists, int top, int width, IList<double> lblSizes, params Control[] Boxes)
            => setBoxesBounds(Top, Height, space, dists, top, width, lblSizes?.ToArray(), Boxes);

        /// <summary>
        /// Named columns fit their contents, the rest share the remaining width, and then every
        /// width is frozen.
        /// </summary>
        public static void FillDgvFit(DataGridView dgv, params string[] ColumnsName)
        {
            try
            {
                for (int i = 0; i < dgv.Columns.Count; i++)
                {
                    dgv.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }

                // A name with no matching column makes the lookup return null and throw; the catch
                // below then skips the freezing step.
                foreach (string columnName in ColumnsName)
                {
                    dgv.Columns[columnName].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                }

                // Reading each width while still auto-sized and writing it back under None keeps
                // the current layout when data changes later.
                for (int i = 0; i < dgv.Columns.Count; i++)
                {
                    int colw = dgv.Columns[i].Width;
                    dgv.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    dgv.Columns[i].Width = colw;
                }

                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            }
            catch { }
        }

        public static void FormatDgv(DataGridView dgv, bool mainDgv = false, bool IsReport = false, bool Multiselect = false, bool addFilter = false, int DoubleDgv = 1)
        {
            // The named argument AllowEdit selects the last overload; editing is allowed only for
            // a main grid that is not a report.
            FormatDgv(dgv, AllowEdit: !IsReport && mainDgv);
            dgv.MultiSelect = Multiselect;
        }

        public static void FormatDgv(DataGridView dgv, bool addUpAndDownButton = false, bool readOnly = true, bool singleColumnSelect = false, bool addLeftAndRightButton = false, int totalRows = 0, RightToLeft rightToLeft = RightToLeft.Yes, bool hasCheckBox = false)
        {
            // readOnly is inverted into AllowEdit, and a single-column selection turns MultiSelect
            // off.
            FormatDgv(dgv, AllowEdit: !readOnly, rtl: rightToLeft);
            dgv.MultiSelect = !singleColumnSelect;
        }

        public static void FormatDgv(DataGridView dgv, bool AllowEdit = false, bool AllowAddRows = false, bool DisableStorting = false, bool SPSelcClr = false, int BackgroundColor = 1, bool KeepSelection = false, RightToLeft rtl = RightToLeft.Yes)
        {
            dgv.RowHeadersVisible = false;
            dgv.AllowUserToAddRows = AllowAddRows;
            dgv.ReadOnly = !AllowEdit;
            dgv.RightToLeft = rtl;
            // Deleting rows follows AllowAddRows, not AllowEdit.
            dgv.AllowUserToDeleteRows = AllowAddRows;
            dgv.AllowUserToResizeColumns = true;
            dgv.AllowUserToResizeRows = false;
            dgv.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
            dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            dgv.Font = ControlsStyle.coconFont[4];
            dgv.BorderStyle = BorderStyle.None;
            // BackgroundColor is a palette index, entry 1 by default.
            dgv.BackgroundColor = ControlsStyle.getColor(BackgroundColor);

            // A null or EventHandler Tag gives palette rows: entry 0 darkened by 30, alternating
            // rows from entry 9, white text and entry 9 lightened by 20 for alternating selection;
            // any other Tag gives white rows with black text.
            if (dgv.Tag == null  || dgv.Tag is EventHandler)
            {
                dgv.DefaultCellStyle.BackColor = ControlsStyle.getColor(0, 30);
                dgv.AlternatingRowsDefaultCellStyle.BackColor = ControlsStyle.getColor(9);
                dgv.DefaultCellStyle.ForeColor = Color.White;
                dgv.AlternatingRowsDefaultCellStyle.ForeColor = Color.White;
                dgv.DefaultCellStyle.SelectionBackColor = ControlsStyle.getColor(0);
                dgv.AlternatingRowsDefaultCellStyle.SelectionBackColor = ControlsStyle.getColor(9, -20);
            }
            else
            {
                dgv.DefaultCellStyle.BackColor = Color.White;
                dgv.AlternatingRowsDefaultCellStyle.BackColor = Color.White;
                dgv.DefaultCellStyle.ForeColor = Color.Black;
                dgv.AlternatingRowsDefaultCellStyle.ForeColor = Color.Black;
            }
            // Applied after the theme so it replaces the selection color of both row kinds.
            if (SPSelcClr)
            {
                dgv.DefaultCellStyle.SelectionBackColor = DGVColor;
                dgv.AlternatingRowsDefaultCellStyle.SelectionBackColor = DGVColor;
            }

            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgv.RowTemplate.Height = 25;
            dgv.ColumnHeadersHeight = 45;

            if (DisableStorting)
            {
                for (int i = 0; i < dgv.ColumnCount; i++)
                {
                    dgv.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            // The grid must already have a parent here, since KeepSelectionDgv hooks the parent's
            // Paint.
            if (KeepSelection)
            {
                KeepSelectionDgv(dgv);
            }
        }
         
        /// <summary>
        /// Flashes the control green for interval milliseconds, then restores the color it had; a
        /// control already green is skipped, so green is not saved as the color to restore.
        /// </summary>
        public static void ItemBackColor(Control c, int interval = 500)
        {
            if (c.BackColor == Color.Green)
                return;

            Color CC = c.BackColor;
            c.BackColor = Color.Green;
            System.Windows.Forms.Timer timer22 = new System.Windows.Forms.Timer();
            timer22.Interval = interval;
            
            timer22.Tick += (sender12, e12) =>
            {
                c.BackColor = CC;
                timer22.Enabled = false;
            };
            timer22.Enabled = true;
        }

        /// <summary>
        /// Detaches the handlers from direct child text boxes only; their current colors and text
        /// stay as they are.
        /// </summary>
        public static void RemoveEventTextBoxes(Control P)
        {
            for (int i = 0; i < P.Controls.Count; i++)
            {
                if (P.Controls[i] is TextBox)
                {
                    TextBox_Effects(P.Controls[i], "", true);
                }
            }
        }

        /// <summary>
        /// The check is still against green, not against color, so a control already green is left
        /// alone whatever color is asked.
        /// </summary>
        public static void ItemBackColor(Control c, Color  color, int interval = 500)
        {
            if (c.BackColor == Color.Green)
                return;

            Color CC = c.BackColor;
            c.BackColor = color;
            System.Windows.Forms.Timer timer22 = new System.Windows.Forms.Timer();
            timer22.Interval = interval;

            timer22.Tick += (sender12, e12) =>
            {
                c.BackColor = CC;
                timer22.Enabled = false;
            };
            timer22.Enabled = true;
        }


        /// <summary>
        /// The local variables are captured by both handlers, so each grid keeps its own saved
        /// selection, scroll position and sort.
        /// </summary>
        private static void KeepSelectionDgv(DataGridView dgv)
        {
            int firstRow = 0;
            int sortedColumnIdx = -1;
            List<int> selectedRow = new List<int>();
            SortOrder sortOrder = SortOrder.None;
            DataGridViewColumn colsort = null;
            ListSortDirection dir = ListSortDirection.Ascending;
            // Records the selected row indices, the first visible row and the current sort column
            // and order after each mouse-up on a cell.
            dgv.CellMouseUp += (sender, e) =>
            {
                try
                {
                    selectedRow.Clear();
                    for (int i = 0; i < dgv.SelectedRows.Count; i++)
                    {
                        selectedRow.Add(dgv.SelectedRows[i].Index);
                    }
                    firstRow = dgv.FirstDisplayedScrollingRowIndex;
                    sortOrder = dgv.SortOrder;
                    colsort = dgv.SortedColumn;
                }
                catch { }
            };

            // Hooked on the parent, so the saved state is reapplied each time the parent repaints.
            dgv.Parent.Paint += (sender, e) =>
            {

                try
                {
                    if (sortedColumnIdx != -1)
                    {
                        dgv.Sort(dgv.Columns[sortedColumnIdx], dir);
                    }
                    // Restoration runs only while there are fewer saved indices than rows in the
                    // grid.
                    if (selectedRow.Count >= 0 && selectedRow.Count < dgv.Rows.Count)
                    {
                        dgv.ClearSelection();
                        // Re-sorts by the saved column name and direction and sets the header
                        // glyph to match.
                        if (colsort != null && sortOrder != SortOrder.None)
                        {
                            ListSortDirection ls = (sortOrder == SortOrder.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                            dgv.Sort(dgv.Columns[colsort.Name], ls);
                            dgv.Columns[colsort.Name].HeaderCell.SortGlyphDirection = (ls == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
                        }

                        // Indices are positions, so after a data change the row now at that
                        // position is selected; indices past the end are skipped.
                        selectedRow.ForEach(it =>
                        {
                            if (it < dgv.Rows.Count)
                            {
                                dgv.Rows[it].Selected = true;
                            }
                        });
                        // An invalid first row throws here; it is swallowed by the catch below.
                        dgv.FirstDisplayedScrollingRowIndex = firstRow;
                    }
                }
                catch { }
            };
        }
    }

    /// <summary>
    /// Extension forms of three ControlsStyle methods, with the same defaults and behavior.
    /// </summary>
    public static class ControlsStyleExtensions
    {
        public static void PanelBackground(this Control P, int Clr = 0, int FontSize = 4) => ControlsStyle.PanelBackground(P, Clr, FontSize);

        public static void AutoFitColumnsWeighted(this DataGridView dgv) => ControlsStyle.AutoFitColumnsWeighted(dgv);

        public static string DateTimePicker_LangProblem(this DateTimePicker D, String F) => ControlsStyle.DateTimePicker_LangProblem(D, F);
    }

    /// <summary>
    /// Subclass with no members of its own; ArrangeButtonsNew positions or hides only controls of
    /// this type.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
