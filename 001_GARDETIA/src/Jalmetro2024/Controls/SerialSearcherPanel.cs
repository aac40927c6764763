/*
 * Builds a fixed dialog in code: a multiline box that accepts Enter, so each serial can take its
 * own line, and OK and Cancel buttons whose DialogResult closes the form when it is shown modally.
 * The caller reads txt_SerialsLines after ShowDialog returns OK.
 */
using GARDETIA.Global;
using GARDETIA.Style;
using System.Drawing;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Controls
{
    /// <summary>
    /// Dialog where serials are typed or scanned one a line; OK hands back the lines in
    /// txt_SerialsLines.
    /// </summary>
    public class SerialSearcherPanel : Form
    {
        public TextBox txt_SerialsLines;

        public SerialSearcherPanel()
        {
            Text = Functions.getLangStr("Serial", "");
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(360, 320);
            RightToLeft = RightToLeft.Yes;

            txt_SerialsLines = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, Left = 10, Top = 10, Width = 340, Height = 255 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 10, Top = 275, Width = 160, Height = 35 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 190, Top = 275, Width = 160, Height = 35 };
            Controls.AddRange(new Control[] { txt_SerialsLines, ok, cancel });
            // Escape presses Cancel. No AcceptButton is set, so OK has to be clicked.
            CancelButton = cancel;
            ControlsStyle.PanelBackground(this, 0, 4);
        }
    }
}
