using System.Drawing;
using System.Windows.Forms;

namespace GARDETIA.Classes
{
    /// <summary>
    /// A small modal progress window: a title line over a progress bar. The work that runs behind
    /// it sets the bar and the title, and closes it by setting DialogResult.
    /// </summary>
    public class ProgressBarC : Form
    {
        public Label lbl_Title;
        public ProgressBar progressBar1;

        /// <param name="canClose">whether the window shows a close box</param>
        public ProgressBarC(bool canClose)
        {
            lbl_Title = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleCenter, RightToLeft = RightToLeft.Yes };
            progressBar1 = new ProgressBar { Dock = DockStyle.Top, Height = 24, Minimum = 0, Maximum = 100 };
            Controls.Add(progressBar1);
            Controls.Add(lbl_Title);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = canClose;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 80);
            Padding = new Padding(8);
            CheckForIllegalCrossThreadCalls = false;
        }
    }
}
