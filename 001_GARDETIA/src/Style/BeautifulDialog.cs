/*
 * Shows a modal message box built in code, with an icon, a wrapped message and one or two buttons.
 * Show and ShowError build an instance, store it in the static dialog field, block on ShowDialog
 * and return UserClickedYes. That value is true when OK was clicked, false when Cancel was
 * clicked, and null if the window was closed any other way. The constructor sizes the window from
 * the measured message text. DialogType chooses both the icon and the OK button's colour.
 * CloseDialog closes whichever instance was last stored by Show or ShowError.
 */
using GARDETIA.Properties;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Style
{
    public class BeautifulDialog : Form
    {
        private Label messageLabel;
        private Button yesButton, noButton;
        private PictureBox pictureBox1;
        /// <summary>
        /// Shared by every call to Show and ShowError and overwritten each time. CloseDialog acts
        /// on it.
        /// </summary>
        public static BeautifulDialog dialog;
        public bool? UserClickedYes { get; set; } = null;  // true = Yes, false= No , null = Cancel


        public static bool? Show(string title, string message, DialogType type = DialogType.Error, bool showCancelButton = true, RightToLeft rtl = RightToLeft.Yes, string OkString = "", string CancelString = "")
        {
            dialog = new BeautifulDialog(title, message, type, showCancelButton, rtl, OkString, CancelString);
            // ShowDialog blocks until the form closes. The button handlers set UserClickedYes
            // before calling Close, so the value is final when this returns.
            dialog.ShowDialog();
            return dialog.UserClickedYes;
        }
        public static bool? ShowError(string title, string message, RightToLeft rtl = RightToLeft.Yes, string OkString = "", string CancelString = "")
        {
            // The cancel button is always hidden here, so the result is either true or null.
            dialog = new BeautifulDialog(title, message, DialogType.Error, false, rtl, OkString, CancelString);
            dialog.ShowDialog();
            return dialog.UserClickedYes;
        }
        public BeautifulDialog(string title, string message, DialogType type, bool showCancelButton = true, RightToLeft rtl = RightToLeft.Yes, string OkString = "", string CancelString = "")
        {
            this.RightToLeft = rtl;
            // With RightToLeftLayout on, child locations are mirrored, so the icon at x=20 appears
            // at the right edge.
            RightToLeftLayout = rtl == RightToLeft.Yes;
            this.Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            MaximizeBox = MinimizeBox = false;
            // Blank or whitespace-only labels fall back to the Arabic defaults.
            if (string.IsNullOrWhiteSpace(OkString))
            {
                OkString = "موافق";
            }
            if (string.IsNullOrWhiteSpace(CancelString))
            {
                CancelString = "الغاء";
            }
            // صورة الأيقونة
            pictureBox1 = new PictureBox()
            {
                Size = new Size(64, 64),
                Location = new Point(20, 20),
                SizeMode = PictureBoxSizeMode.StretchImage
            };

            SetIcon(type);

            // إعدادات العرض ✨
            int minWidth = 450;   // ⬅️ حد أدنى أكبر
            int maxWidth = 600;   // ⬅️ حد أقصى محدد
            int msgX = 100;
            int iconWidth = 30;
            this.messageLabel = new Label()
            {
                Text = message,
                Font = ControlsStyle.coconFont[7],
                ForeColor = Color.FromArgb(64, 64, 64),
                Location = new Point(msgX, 20),
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft
            };

            // حساب العرض المناسب ✨
            SizeF textSize = TextRenderer.MeasureText(message, messageLabel.Font);
            // Worked example: if the text measures 200 wide, this gives 200+100+30+20=350, which
            // the next line clamps up to the 450 minimum.
            int calculatedWidth = (int)textSize.Width + msgX + iconWidth + 20;
            int dialogWidth = Math.Max(minWidth, Math.Min(maxWidth, calculatedWidth));

            // حساب عرض الرسالة الفعلي
            int messageWidth = dialogWidth - msgX - iconWidth;

            // إعادة حساب ارتفاع الرسالة بالعرض الجديد
            Size measuredSize = TextRenderer.MeasureText(message, messageLabel.Font,
                new Size(messageWidth, int.MaxValue), TextFormatFlags.WordBreak);

            // The height is at least 64 to match the icon. A single short line measuring 30
            // becomes 64.
            int messageHeight = Math.Max(64, measuredSize.Height + 10);
            messageLabel.Size = new Size(messageWidth, messageHeight);

            // ضبط مواضع العناصر
            int iconY = 20;
            // Because messageHeight is at least 64, this offset evaluates to 0 and the label
            // starts at y=20.
            int messageY = 20 + (messageHeight > 64 ? 0 : (64 - messageHeight) / 2);
            messageLabel.Location = new Point(msgX, messageY);

            // حجم النافذة
            int titleY = iconY + messageHeight + 20;
            int buttonHeight = 35;
            int buttonArae = 20;
            // With a 64-high message, titleY is 104 and the outer height is 104+35+20+40=199.
            // Form.Size includes the border and title bar.
            int dialogHeight = titleY + buttonHeight + buttonArae + 40;
            this.Size = new Size(dialogWidth, dialogHeight);

            // إعداد الأزرار حسب اللغة
            int buttonY = titleY;
            int buttonWidth = 110;
            int spacing = 15;
            int totalButtonsWidth = showCancelButton ? (buttonWidth * 2 + spacing) : buttonWidth;
            // The buttons are centred: with Cancel the group is 235 wide, giving startX
            // (450-235)/2=107. Without Cancel, startX is (450-110)/2=170.
            int startX = (dialogWidth - totalButtonsWidth) / 2;

            // زر موافق
            yesButton = new Button()
            {
                Text = OkString,
                Size = new Size(buttonWidth, buttonHeight),
                Location = new Point(startX, buttonY),
                BackColor = GetButtonColor(type),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = ControlsStyle.coconFont[5]
            };
            yesButton.FlatAppearance.BorderSize = 0;
            yesButton.Click += (sender, e) =>
            {
                UserClickedYes = true;
                Close();
            };

            if (showCancelButton)
            {
                // زر إلغاء
                noButton = new Button()
                {
                    Text = CancelString,
                    Size = new Size(buttonWidth, buttonHeight),
                    Location = new Point(startX + buttonWidth + spacing, buttonY),
                    BackColor = Color.Gray,
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Cursor = Cursors.Hand,
                    Font = ControlsStyle.coconFont[5]
                };
                noButton.FlatAppearance.BorderSize = 0;
                noButton.Click += (sender, e) =>
                {
                    UserClickedYes = false;
                    Close();
                };
            }

            // إضافة العناصر
            Controls.Add(pictureBox1);
            Controls.Add(messageLabel);
            Controls.Add(yesButton);
            if (showCancelButton)
                Controls.Add(noButton);
        }

        /// <summary>
        /// A type that matches no case leaves the picture box without an image.
        /// </summary>
        private void SetIcon(DialogType type)
        {
            switch (type)
            {

                case DialogType.Success:
                    pictureBox1.Image = global::GARDETIA.Properties.Resources.TickNew;
                    break;
                case DialogType.Error:
                    pictureBox1.Image = global::GARDETIA.Properties.Resources.ErrorNew;
                    break;
                case DialogType.Info:
                    pictureBox1.Image = global::GARDETIA.Properties.Resources.InfoNew;
                    break;
                case DialogType.Warning:
                    pictureBox1.Image = global::GARDETIA.Properties.Resources.WarningNew;
                    break;

            }
        }

        /// <summary>
        /// The OK button takes this colour, and any unlisted type gets the fallback blue.
        /// </summary>
        private Color GetButtonColor(DialogType type)
        {
            switch (type)
            {
                case DialogType.Success: return Color.SeaGreen;
                case DialogType.Error: return Color.DarkRed;
                case DialogType.Info: return Color.RoyalBlue;
                case DialogType.Warning: return Color.DarkOrange;
                default: return Color.FromArgb(52, 152, 219);
            }
        }

        /// <summary>
        /// Only instances shown through Show or ShowError are reachable here. A closed or disposed
        /// instance, or a null field, is skipped, and any exception from Close is ignored.
        /// </summary>
        internal static void CloseDialog()
        {
            try
            {
                if (dialog != null && !dialog.IsDisposed)
                {
                    dialog.Close();
                }
            }
            catch
            {
                // نتجاهل الخطأ لو حصل
            }
        }
    }
}
