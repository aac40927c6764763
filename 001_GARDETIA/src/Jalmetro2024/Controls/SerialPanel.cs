using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Controls
{
    /// <summary>
    /// The serials of one item line, one a line; OK sets the line's serial list and quantity.
    /// </summary>
    public class SerialPanel : Form
    {
        public SerialPanel(ItemControl itemControl)
        {
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(360, 320);
            var txt = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, Left = 10, Top = 10, Width = 340, Height = 255 };
            txt.Lines = itemControl.ItemSerialList.Select(it => it.SerialString).ToArray();
            var ok = new Button { Text = "OK", Left = 10, Top = 275, Width = 340, Height = 35 };
            ok.Click += (s, e) =>
            {
                var lines = txt.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).Distinct().ToList();
                itemControl.RemovedItemSerialList.AddRange(itemControl.ItemSerialList.Where(it => !lines.Contains(it.SerialString)));
                itemControl.ItemSerialList = lines.Select(l => itemControl.ItemSerialList.FirstOrDefault(it => it.SerialString == l)
                    ?? new Classes.ItemSerialNew { ItemId = itemControl.item.ItemId, SerialString = l, Quantity = 1 }).ToList();
                itemControl.txt_Serial.Text = string.Join(",", lines);
                itemControl.txt_Quantity.Text = lines.Count.ToString();
                DialogResult = DialogResult.OK;
            };
            Controls.Add(txt);
            Controls.Add(ok);
        }
    }
}
