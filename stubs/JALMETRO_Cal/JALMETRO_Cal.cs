// Stand-in for the JALMETRO_Cal calculator dialog library (not available here) that GARDETIA's
// quantity and price boxes open with numpad "+" (ItemControlEvents.cs). Only what the callers use:
// new JALMETRO_Cal(string startValue), ShowDialog(), and accumulator, which holds the result after OK.
// A plain calculator: the box shows the starting value, digit and operator buttons (or keys)
// compute from left to right, "=" shows the result, OK computes what is pending and closes.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace JALMETRO_Cal
{
    public class JALMETRO_Cal : Form
    {
        /// <summary>
        /// The running result; after OK it holds the final value.
        /// </summary>
        public decimal accumulator;

        private readonly TextBox txt_Display;
        private readonly Button btn_OK;
        private readonly Button btn_Cancel;

        // Operator waiting for its right-hand number ('\0' when none).
        private char pendingOp;
        // True when the next digit starts a new number instead of extending the shown one.
        private bool newEntry = true;

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public JALMETRO_Cal(string startValue)
        {
            if (!decimal.TryParse(startValue, NumberStyles.Number, Inv, out accumulator)
                && !decimal.TryParse(startValue, NumberStyles.Number, CultureInfo.CurrentCulture, out accumulator))
                accumulator = 0;

            Text = "Calculator";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            KeyPreview = true;

            const int size = 52, gap = 6, left = 10;
            txt_Display = new TextBox
            {
                ReadOnly = true,
                BackColor = Color.White,
                TextAlign = HorizontalAlignment.Right,
                Font = new Font(FontFamily.GenericSansSerif, 16f),
                Location = new Point(left, 10),
                Width = 4 * size + 3 * gap,
                Text = accumulator.ToString(Inv),
            };
            Controls.Add(txt_Display);

            string[] rows = { "789/", "456*", "123-", "0.=+" };
            int top = txt_Display.Bottom + gap;
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < 4; c++)
                    AddKey(rows[r][c].ToString(), left + c * (size + gap), top + r * (size + gap), size, size);
            top += rows.Length * (size + gap);
            AddKey("C", left, top, 2 * size + gap, 36);
            AddKey("\u2190", left + 2 * (size + gap), top, 2 * size + gap, 36);
            top += 36 + gap;

            btn_OK = new Button { Text = "OK", Location = new Point(left, top), Size = new Size(2 * size + gap, 36) };
            btn_OK.Click += (s, e) => Accept();
            btn_Cancel = new Button
            {
                Text = "Cancel", DialogResult = DialogResult.Cancel,
                Location = new Point(left + 2 * (size + gap), top), Size = new Size(2 * size + gap, 36)
            };
            Controls.Add(btn_OK);
            Controls.Add(btn_Cancel);
            AcceptButton = btn_OK;
            CancelButton = btn_Cancel;

            ClientSize = new Size(2 * left + 4 * size + 3 * gap, btn_OK.Bottom + 10);
            KeyPress += JALMETRO_Cal_KeyPress;
        }

        private void AddKey(string key, int x, int y, int w, int h)
        {
            var btn = new Button
            {
                Text = key,
                Location = new Point(x, y),
                Size = new Size(w, h),
                TabStop = false,
                Font = new Font(FontFamily.GenericSansSerif, 14f),
            };
            btn.Click += (s, e) => Press(key[0]);
            Controls.Add(btn);
        }

        private void JALMETRO_Cal_KeyPress(object sender, KeyPressEventArgs e)
        {
            char k = e.KeyChar == ',' ? '.' : e.KeyChar;
            if (char.IsDigit(k) || "./*-+=cC\b".IndexOf(k) >= 0)
            {
                Press(k == '\b' ? '\u2190' : char.ToUpperInvariant(k));
                e.Handled = true;
            }
        }

        private void Press(char key)
        {
            if (key >= '0' && key <= '9')
            {
                if (newEntry || txt_Display.Text == "0")
                    txt_Display.Text = "";
                txt_Display.Text += key;
                newEntry = false;
            }
            else if (key == '.')
            {
                if (newEntry)
                    txt_Display.Text = "0";
                if (!txt_Display.Text.Contains("."))
                    txt_Display.Text += ".";
                newEntry = false;
            }
            else if (key == 'C')
            {
                accumulator = 0;
                pendingOp = '\0';
                txt_Display.Text = "0";
                newEntry = true;
            }
            else if (key == '\u2190')
            {
                if (!newEntry)
                {
                    string t = txt_Display.Text;
                    txt_Display.Text = t.Length > 1 ? t.Substring(0, t.Length - 1) : "0";
                }
            }
            else if (key == '=')
            {
                Compute();
                pendingOp = '\0';
            }
            else
            {
                // + - * /: finish what is pending, then wait for the next number.
                if (!newEntry || pendingOp == '\0')
                    Compute();
                pendingOp = key;
                newEntry = true;
            }
        }

        /// <summary>
        /// Applies the pending operator to the accumulator and the shown number, and shows the result.
        /// </summary>
        private void Compute()
        {
            decimal.TryParse(txt_Display.Text, NumberStyles.Number, Inv, out decimal value);
            try
            {
                accumulator = pendingOp switch
                {
                    '+' => accumulator + value,
                    '-' => accumulator - value,
                    '*' => accumulator * value,
                    '/' => accumulator / value,
                    _ => value,
                };
            }
            catch (ArithmeticException)
            {
                // Division by zero or overflow: start again from zero.
                accumulator = 0;
            }
            // Drop trailing zeros (1.5 * 2 gives 3, not 3.0).
            accumulator = decimal.Parse(accumulator.ToString("G29", Inv), NumberStyles.Float, Inv);
            pendingOp = '\0';
            txt_Display.Text = accumulator.ToString(Inv);
            newEntry = true;
        }

        private void Accept()
        {
            if (pendingOp == '\0' || !newEntry)
                Compute();
            pendingOp = '\0';
            DialogResult = DialogResult.OK;
        }
    }
}
