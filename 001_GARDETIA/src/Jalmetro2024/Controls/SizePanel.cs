/*
 * Builds a dialog in code with one numeric box per size. The i-th size from the line's
 * txt_Size.Tag is paired with the i-th quantity from its text. Quantities are written back only
 * when OK is clicked; closing the dialog any other way leaves txt_Size as it was.
 */
using GARDETIA.Global;
using GARDETIA.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Controls
{
    /// <summary>
    /// Quantities of each size of a shoe set. The sizes come from the line's txt_Size.Tag ("38,39,40")
    /// and the quantities from its text ("1,2,1"); OK writes the quantities back, comma separated.
    /// </summary>
    public class SizePanel : Form
    {
        readonly List<NumericUpDown> boxes = new List<NumericUpDown>();

        public SizePanel(ItemControl itemControl)
        {
            Text = Functions.getLangStr("ShoesSet", "");
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;

            // Empty entries are dropped from the sizes but not from the quantities, and the two
            // are paired only by index: Tag "38,39" with text ",2" gives 0 for 38 and 2 for 39.
            string[] sizes = (itemControl.txt_Size.Tag?.ToString() ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] qnts = itemControl.txt_Size.Text.Split(',');
            // The height allows rows of six 65-pixel cells: seven sizes give (7+5)/6 = 2 rows, or
            // 120 pixels, and no sizes still give one row.
            var flow = new FlowLayoutPanel { Left = 10, Top = 10, Width = 420, Height = 60 * Math.Max(1, (sizes.Length + 5) / 6), WrapContents = true };
            for (int i = 0; i < sizes.Length; i++)
            {
                var cell = new Panel { Width = 65, Height = 55 };
                cell.Controls.Add(new Label { Text = sizes[i].Trim(), Top = 0, Width = 60, TextAlign = ContentAlignment.MiddleCenter });
                var box = new NumericUpDown { Top = 25, Width = 60, Maximum = 100000, DecimalPlaces = 0 };
                // A missing or unreadable quantity leaves the box at 0. Setting Value outside 0 to
                // 100000 throws.
                if (i < qnts.Length && decimal.TryParse(qnts[i], out decimal q)) box.Value = q;
                cell.Controls.Add(box);
                boxes.Add(box);
                flow.Controls.Add(cell);
            }
            var ok = new Button { Text = "OK", Left = 10, Top = flow.Bottom + 10, Width = 420, Height = 35 };
            ok.Click += (s, e) =>
            {
                // Every box is written, so the text ends with one entry per size, for example
                // "1,0,2" for three sizes.
                itemControl.txt_Size.Text = string.Join(",", boxes.Select(b => b.Value.ToString()));
                DialogResult = DialogResult.OK;
            };
            Controls.Add(flow);
            Controls.Add(ok);
            ClientSize = new Size(440, ok.Bottom + 10);
            ControlsStyle.PanelBackground(this, 0, 4);
        }
    }
}
