/*
 * Shows a modal dialog built on the spot, with one stacked button per text, and returns the value
 * paired with the pressed button. Each click handler captures its own copy of value and sets
 * result before closing the dialog with OK.
 */
using GARDETIA.Style;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Global24
{
    /// <summary>
    /// A dialog with one button per choice; returns the value of the pressed one, or "" when
    /// closed.
    /// </summary>
    public static class ListButtons
    {
        public static string Show(List<string> texts, List<string> values, Control owner)
        {
            string result = "";
            using var dlg = new Form
            {
                StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                RightToLeft = RightToLeft.Yes,
                ClientSize = new Size(300, 10 + texts.Count * 50)
            };
            for (int i = 0; i < texts.Count; i++)
            {
                // When values is shorter than texts, the text itself becomes the value: texts {A,
                // B} with values {x} return x or B.
                string value = i < values.Count ? values[i] : texts[i];
                var btn = new Button { Text = texts[i], Left = 10, Top = 10 + i * 50, Width = 280, Height = 40 };
                btn.Click += (s, e) => { result = value; dlg.DialogResult = DialogResult.OK; };
                dlg.Controls.Add(btn);
            }
            ControlsStyle.PanelBackground(dlg, 0, 4);
            // With an owner, the dialog is owned by the owner's form and centred on it. With a
            // null owner it is shown without one.
            dlg.ShowDialog(owner?.FindForm());
            return result;
        }
    }
}
