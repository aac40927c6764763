namespace GARDETIA.Style
{
    /// <summary>
    /// Small notice shown at the bottom right of the screen, one above the other. Clicking the
    /// message runs the open handler; the delete button runs the delete handler. Either closes it.
    /// </summary>
    public class CustomAlertBox : Form
    {
        public enum enmType { Success, Warning, Error, Info }

        private readonly Label lblMsg;
        private readonly Button btnDelete;

        public CustomAlertBox(EventHandler open, EventHandler delete)
        {
            // Manual start position lets Show keep the Location set in showAlert.
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(360, 64);

            btnDelete = new Button
            {
                Text = "X",
                Dock = DockStyle.Right,
                Width = 48,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.White,
                Cursor = Cursors.Hand
            };
            btnDelete.FlatAppearance.BorderSize = 0;
            lblMsg = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Color.White,
                Font = ControlsStyle.coconFont[5] ?? Font,
                Cursor = Cursors.Hand,
                Padding = new Padding(10, 0, 0, 0)
            };
            // Added before the button. Docked controls lay out from the last added, so the button
            // takes its 48 pixels on the right and the label fills the rest.
            Controls.Add(lblMsg);
            Controls.Add(btnDelete);

            lblMsg.Click += (s, e) =>
            {
                Close();
                open?.Invoke(this, e);
            };
            btnDelete.Click += (s, e) =>
            {
                Close();
                delete?.Invoke(this, e);
            };
        }

        public void showAlert(string msg, enmType type)
        {
            lblMsg.Text = msg;
            BackColor = type switch
            {
                enmType.Success => Color.SeaGreen,
                enmType.Warning => Color.DarkOrange,
                enmType.Error => Color.DarkRed,
                _ => Color.RoyalBlue
            };

            // Each notice goes above the ones already shown.
            int shown = Application.OpenForms.OfType<CustomAlertBox>().Count();
            var area = Screen.PrimaryScreen.WorkingArea;
            // Each slot is 72 high (64 plus an 8 gap) and sits 10 in from the right. With two
            // shown and a working-area bottom of 1040, Y = 1040 − 72 × 3 = 824.
            Location = new Point(area.Right - Width - 10, area.Bottom - (Height + 8) * (shown + 1));
            Show();
        }
    }
}
