/*
 * Shows a borderless, always-on-top modal box that displays a message or asks for one value: free
 * text, a searched item or account, a combo-box choice, or one or two dates. The constructor
 * decides which input controls are visible and resizes the form, panel and buttons to fit. The
 * static helpers each build a form, hook any caller handlers, call ShowDialog and read the result
 * from the control that matches the chosen mode. The first paint sets initial focus, and the key
 * and click handlers set the DialogResult that the helpers test: OK, Cancel or Abort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace GARDETIA.Style
{
    public partial class ScreenMessages : Form
    {
        /// <summary>
        /// Copies of constructor options, kept so PP_Paint can pick the control to focus and
        /// txt_ItemStr_KeyDown can handle Enter and Esc after construction.
        /// </summary>
        bool EditText;
        bool isDate;
        bool ShowMessageTextATBox;
        bool CallOneEnterClick;
        bool FocusCancel;
        string EditTextType;
        /// <summary>
        /// The form has no border, so a left-button press on the panel, title or message is passed
        /// to Windows as a press on the caption; that lets the user drag the window.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button drags; ReleaseCapture must come first so the pressed control
            // gives up the mouse before the caption message is sent.
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                _ = SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }
        /// <summary>
        /// Invoked before the cancel path when Esc is pressed in the text box and AllowEsc is true;
        /// GetValue and GetAccount set it to the caller's close handler.
        /// </summary>
        public EventHandler EscHandler = null;
        public bool AllowEsc = false;
        /// <summary>
        /// Cleared on the first paint so the focus choice in PP_Paint runs once and later repaints
        /// do not steal focus back.
        /// </summary>
        bool isFirst = true;
        /// <summary>
        /// Defaults give a single OK button under the message label. Later blocks each change
        /// layout and visibility for one mode; several can combine, and the date block hides the
        /// text box and label that the edit-text block showed.
        /// </summary>
        public ScreenMessages(string Title, string Message, bool Err = false, bool YesOrNo = false, bool EditText = false, string OkString = "موافق", string CancelString = "إلغاء", bool isDate = false, DateTime? defDate = null, string SearcherType = "ItemBarCode", string EditTextType = "", bool ShowMessageTextATBox = false, object defaultVal = null, bool isComboBox = false, string CmbDisplayName = null, int TitleFontSize = 6, int MessageFontSize = 7, int width = 396, bool CallOneEnterClick = false, bool AllowEsc = false, bool FocusCancel = false, bool isdate2 = false, DateTime? defDate2 = null, string DateFormat = "Date", bool RTLText = false, bool multiline = false)
        {
            InitializeComponent();
            this.FocusCancel = FocusCancel;
            this.isDate = isDate;
            this.EditText = EditText;
            this.EditTextType = EditTextType;
            this.ShowMessageTextATBox = ShowMessageTextATBox;
            this.CallOneEnterClick = CallOneEnterClick;
            this.AllowEsc = AllowEsc;

            ShowIcon = false;
            ShowInTaskbar = false;

            // Labels and the OK button are placed 40 pixels in from the left, with 40 left over on
            // the right: for the default width 396 they are 316 wide at left 40.
            Width = width;
            lbl_Title.Width = lbl_Messages.Width = width - 80;
            lbl_Title.Left = lbl_Messages.Left = 40;
            btn_Ok.Width = lbl_Messages.Width;
            btn_Ok.Left = lbl_Messages.Left;

            lbl_Title.Text = Title;
            lbl_Messages.Text = Message;
            btn_Ok.Text = OkString;
            btn_Cancel.Text = CancelString;
            PP.PanelBackground();
            btn_Cancel.ForeColor = btn_Ok.ForeColor = Color.White;
            // MessageFontSize is used as an index into ControlsStyle.coconFont.
            lbl_Messages.Font = ControlsStyle.coconFont[MessageFontSize];
            lbl_Title.Font = ControlsStyle.coconFont[6];
            // The close icon is loaded by a path relative to the working directory; if the file is
            // missing, Image.FromFile throws and the form is never built.
            Pic_Close.Image = Image.FromFile("SystemFiles/V-Imgs/Cancel.png");
            // Lets the OK button close a modal dialog with OK even without its Click handler; the
            // Cancel button only gets such a result when YesOrNo is set.
            this.btn_Ok.DialogResult = DialogResult.OK;
            if (YesOrNo)
            {
                btn_Cancel.Visible = true;
                // The message width is split into two buttons with a 10 pixel gap: with width 396
                // each is 316 / 2 - 10 = 148, Cancel at 40 and OK at 40 + 148 + 10 = 198.
                btn_Cancel.Width = lbl_Messages.Width / 2 - 10;
                btn_Cancel.Left = lbl_Messages.Left;
                btn_Ok.Width = btn_Cancel.Width;
                btn_Ok.Left = btn_Cancel.Right + 10;

                btn_Cancel.DialogResult = DialogResult.Cancel;
            }
            // Edit mode hides the message label but keeps using it as a value holder: the searcher
            // branch stores the default value there and hands the label to A_Searcher, and the
            // helpers read it back as the result.
            if (EditText)
            {
                lbl_Messages.Text = "";
                lbl_Messages.Visible = false;
                txt_ItemStr.Visible = true;
                if (!string.IsNullOrWhiteSpace(SearcherType))
                {
                    // With a searcher attached, Enter and Esc in the text box no longer go through
                    // txt_ItemStr_KeyDown.
                    txt_ItemStr.KeyDown -= new KeyEventHandler(this.txt_ItemStr_KeyDown);
                    txt_ItemStr.Enabled = false;
                    if (!string.IsNullOrWhiteSpace(defaultVal?.ToString()))
                    {
                        // SearcherType containing "Item" looks the default up as an item, any
                        // other non-blank type as an account; the box shows that looked-up string
                        // while the label keeps the raw default value.
                        if (SearcherType.Contains("Item"))
                            txt_ItemStr.Text = GARDETIA.Classes.Items.retreiveItemString(defaultVal?.ToString());
                        else
                            txt_ItemStr.Text = GARDETIA.Classes.Accounts.RetreiveAccountString(defaultVal?.ToString());
                    }
                    lbl_Messages.Text = defaultVal?.ToString();
                    txt_ItemStr.Enabled = true;
                    // PP.Parent is already this form, because InitializeComponent added the panel
                    // to the form's controls. The label is passed twice and the text box twice.
                    _ = new Classes.A_Searcher(PP, PP.Parent, txt_ItemStr, lbl_Messages, lbl_Messages, txt_ItemStr, SearcherType, 4, 4);
                }
                else
                {
                    // Without a searcher the box simply starts with the default value's text and
                    // the label stays empty.
                    txt_ItemStr.Text = defaultVal?.ToString();
                }
            }

            // The box grows by 130, and the form, the panel and both buttons grow or move by the
            // same amount.
            if (multiline)
            {
                txt_ItemStr.Multiline = true;
                txt_ItemStr.Height += 130;
                this.Height += 130;
                PP.Height += 130;
                btn_Ok.Top += 130;
                btn_Cancel.Top += 130;
                txt_ItemStr.ScrollBars = ScrollBars.Vertical;
            }

            // The combo box starts empty; SetComBoxItems must fill it, after construction, for a
            // choice to be possible. defaultVal is only matched against items present at that
            // moment.
            if (isComboBox)
            {
                cBox.Visible = true;
                cBox.DisplayMember = CmbDisplayName;
                cBox.SelectedItem = defaultVal;
            }

            // The date picker takes the place of the label and text box; a null defDate falls back
            // to today. The second picker is only shown when isDate is also true.
            if (isDate)
            {
                lbl_Messages.Visible = false;
                txt_ItemStr.Visible = false;
                txt_Date.Visible = true;
                txt_Date.DateTimePicker_LangProblem(DateFormat);
                if (defDate != null)
                    txt_Date.Value = (DateTime)defDate;
                else
                    txt_Date.Value = DateTime.Today;

                if (isdate2)
                {
                    lbl_Messages.Visible = false;
                    txt_ItemStr.Visible = false;
                    txt_Date2.Visible = true;
                    txt_Date2.DateTimePicker_LangProblem(DateFormat);
                    if (defDate2 != null)
                        txt_Date2.Value = (DateTime)defDate2;
                    else
                        txt_Date2.Value = DateTime.Today;
                }
            }

            // Counts lines split on Environment.NewLine: a message with four lines (three
            // separators) adds 100 pixels to the label, form and panel and moves both buttons down
            // by 100; three lines or fewer leave the size unchanged.
            if (lbl_Messages.Text.Split(new[] { System.Environment.NewLine }, StringSplitOptions.None).Length > 3)
            {
                var plusHeight = 100;
                lbl_Messages.Height += plusHeight;
                Height += plusHeight;
                PP.Height += plusHeight;
                btn_Ok.Top += plusHeight;
                btn_Cancel.Top += plusHeight;
            }

            // Puts the text box 10 pixels under the message label and grows the form by the box
            // height plus 10, so with the designer height 20 everything below moves 30 pixels.
            if (ShowMessageTextATBox)
            {
                txt_ItemStr.Top = lbl_Messages.Bottom + 10;
                txt_ItemStr.Visible = true;
                Height += txt_ItemStr.Height + 10;
                PP.Height += txt_ItemStr.Height + 10;
                btn_Ok.Top += txt_ItemStr.Height + 10;
                btn_Cancel.Top += txt_ItemStr.Height + 10;
            }

            // Only applied when true; otherwise the label and box keep their designer settings,
            // where the message label is left-to-right.
            if (RTLText)
            {
                lbl_Messages.RightToLeft = txt_ItemStr.RightToLeft = lbl_Title.RightToLeft = RTLText ? RightToLeft.Yes : RightToLeft.No;
            }
        }

        /// <summary>
        /// A null list is ignored. As a data source the caller's list stays bound to the combo box;
        /// otherwise its items are copied in and the caller's list is then emptied.
        /// </summary>
        public void SetComBoxItems<T>(List<T> items, bool addAsDataSource = true)
        {
            if (items == null) return;
            if (addAsDataSource)
            {
                cBox.DataSource = items;
            }
            else
            {
                cBox.Items.AddRange(items.Cast<object>().ToArray());
                items.Clear();
            }
        }

        /// <summary>
        /// Focus is set on the first paint, when the controls can take it: the text box wins, then
        /// the date picker, then Cancel if FocusCancel, else OK.
        /// </summary>
        private void PP_Paint(object sender, PaintEventArgs e)
        {
            if (isFirst)
            {
                if (EditText || ShowMessageTextATBox)
                {
                    txt_ItemStr.Focus();
                    txt_ItemStr.SelectAll();
                    // Any non-blank EditTextType masks the input with '*'; the value of the type
                    // is not otherwise used here.
                    if (!string.IsNullOrWhiteSpace(EditTextType))
                        txt_ItemStr.PasswordChar = '*';
                }
                else if (isDate)
                {
                    txt_Date.Focus();
                }
                else if (FocusCancel)
                {
                    btn_Cancel.Focus();
                }
                else
                {
                    btn_Ok.Focus();
                }
                isFirst = false;
            }
        }

        private void btn_Ok_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Shows the message with a plain text box below it, with no searcher, and returns the
        /// typed text on OK or an empty string otherwise, so an empty entry and a cancel both give
        /// "".
        /// </summary>
        public static string GetValue(string Title, string Message,
           EventHandler tbChanged = null, EventHandler CloseEvnt = null, bool Number = false, bool AllowDouble = true, bool AllowEsc = false)
        {
            using (var dialog = new ScreenMessages(Title, Message, EditText: false, isDate: false, OkString: "موافق", CancelString: "إلغاء", SearcherType: "", ShowMessageTextATBox: true))
            {
                // Set after construction, so it governs the Esc check in txt_ItemStr_KeyDown for
                // this dialog.
                dialog.AllowEsc = AllowEsc;
                if (tbChanged != null)
                    dialog.txt_ItemStr.TextChanged += tbChanged;

                if (CloseEvnt != null)
                {
                    dialog.Pic_Close.Click += CloseEvnt;
                    if (AllowEsc)
                    {
                        dialog.EscHandler = CloseEvnt;
                    }
                }

                // In number mode Enter presses OK; every other key except digits, backspace (8)
                // and, when AllowDouble, '.' is swallowed. The check allows more than one '.', so
                // "1.2.3" can be typed.
                if (Number)
                    dialog.txt_ItemStr.KeyPress += (s, e) =>
                    {
                        if (e.KeyChar == '\r')
                        {
                            dialog.btn_Ok.PerformClick();
                        }
                        if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8 && !(AllowDouble && e.KeyChar == '.'))
                            e.Handled = true;
                    };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.txt_ItemStr.Text;
                }

                return "";
            }
        }

        /// <summary>
        /// Uses an account searcher with the text box shown under the message. On OK it returns the
        /// message label's text, which the searcher was given as its label arguments; otherwise "".
        /// </summary>
        public static string GetAccount(string Title, string Message,
          EventHandler tbChanged = null, EventHandler CloseEvnt = null, bool AllowEsc = false)
        {
            using (var dialog = new ScreenMessages(Title, Message, EditText: true, isDate: false, SearcherType: "AccountChild", ShowMessageTextATBox: true))
            {
                dialog.AllowEsc = AllowEsc;
                if (tbChanged != null)
                    dialog.txt_ItemStr.TextChanged += tbChanged;
                if (CloseEvnt != null)
                {
                    dialog.Pic_Close.Click += CloseEvnt;
                    if (AllowEsc)
                    {
                        dialog.EscHandler = CloseEvnt;
                    }
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                    return dialog.lbl_Messages.Text;
                return "";
            }
        }

        /// <summary>
        /// With Wait the form is modal and disposed afterwards; true means OK, which also runs
        /// AcceptEventHandler. Without Wait the form is shown modeless with fewer options passed,
        /// and true is returned at once without waiting for the user.
        /// </summary>
        public static bool GetPanel(string Title,
            string Message,
            bool Err = false,
            bool YesOrNo = false,
            bool Wait = true,
            string OkString = "موافق",
            string CancelString = "إلغاء",
            bool ShowMessageTextATBox = false,
            EventHandler TextBoxEventHandler = null,
            EventHandler CloseEventHandler = null,
            EventHandler AcceptEventHandler = null,
            int TitleFontSize = 6,
            int MessageFontSize = 7,
            int width = 396,
            bool FocusCancel = false,
            bool RTLText = false,
            IWin32Window owner = null)
        {
            if (Wait)
            {
                using (var dialog = new ScreenMessages(Title, Message, Err, YesOrNo, OkString: OkString, CancelString: CancelString, ShowMessageTextATBox: ShowMessageTextATBox, TitleFontSize: TitleFontSize, MessageFontSize: MessageFontSize, width: width, FocusCancel: FocusCancel, RTLText: RTLText))
                {
                    if (TextBoxEventHandler != null)
                        dialog.txt_ItemStr.TextChanged += TextBoxEventHandler;
                    if (CloseEventHandler != null)
                        dialog.Pic_Close.Click += CloseEventHandler;

                    // Cancel and the close icon (Abort) both give false here.
                    if (dialog.ShowDialog(owner) == DialogResult.OK)
                    {
                        AcceptEventHandler?.Invoke(null, null);
                        return true;
                    }
                    else
                        return false;
                }
            }
            else
            {
                var dialog = new ScreenMessages(Title, Message, Err, YesOrNo, OkString: OkString, CancelString: CancelString);
                dialog.Show(owner);
                return true;
            }

        }

        /// <summary>
        /// Always waits; basicsMode is inverted into Err and showno becomes YesOrNo, while the
        /// remaining options pass straight through.
        /// </summary>
        public static bool GetPanel(string Title,
            string Message,
            bool? showok,
            bool showno,
            bool basicsMode,
            string OkString = "موافق",
            string CancelString = "إلغاء",
            bool ShowMessageTextATBox = false,
            EventHandler TextBoxEventHandler = null,
            EventHandler CloseEventHandler = null,
            EventHandler AcceptEventHandler = null,
            int TitleFontSize = 6,
            int MessageFontSize = 7,
            int width = 396,
            bool showIcon = false)
            => GetPanel(Title, Message, !basicsMode, showno, true, OkString, CancelString, ShowMessageTextATBox, TextBoxEventHandler, CloseEventHandler, AcceptEventHandler, TitleFontSize, MessageFontSize, width);

        /// <summary>
        /// Same as GetPanel but keeps the close icon apart: OK gives true, Cancel false, and any
        /// other result, such as Abort from the close icon, gives null.
        /// </summary>
        public static bool? GetPanelWithNull(string Title,
         string Message,
         bool Err = false,
         bool YesOrNo = false,
         bool Wait = true,
         string OkString = "موافق",
         string CancelString = "إلغاء",
         bool ShowMessageTextATBox = false,
         EventHandler TextBoxEventHandler = null,
         EventHandler CloseEventHandler = null,
         EventHandler AcceptEventHandler = null,
         int TitleFontSize = 6,
         int MessageFontSize = 7,
         int width = 396,
         bool FocusCancel = false,
         bool RTLText = false)
        {
            if (Wait)
            {
                using (var dialog = new ScreenMessages(Title, Message, Err, YesOrNo, OkString: OkString, CancelString: CancelString, ShowMessageTextATBox: ShowMessageTextATBox, TitleFontSize: TitleFontSize, MessageFontSize: MessageFontSize, width: width, FocusCancel: FocusCancel, RTLText: RTLText))
                {
                    if (TextBoxEventHandler != null)
                        dialog.txt_ItemStr.TextChanged += TextBoxEventHandler;
                    if (CloseEventHandler != null)
                        dialog.Pic_Close.Click += CloseEventHandler;

                    var dialogRes = dialog.ShowDialog();
                    if (dialogRes == DialogResult.OK)
                    {
                        AcceptEventHandler?.Invoke(null, null);
                        return true;
                    }
                    else if (dialogRes == DialogResult.Cancel)
                        return false;
                    else
                        return null;
                }
            }
            else
            {
                var dialog = new ScreenMessages(Title, Message, Err, YesOrNo, OkString: OkString, CancelString: CancelString);
                dialog.Show();
                return true;
            }

        }

        /// <summary>
        /// Edit-text dialog: with a blank SearcherType it returns the typed text, otherwise the
        /// label text kept for the searcher. A non-OK close returns "".
        /// </summary>
        public static string GetPanelEditText(string Title,
            bool Err = false,
            bool YesOrNo = false,
            string OkString = "موافق",
            string CancelString = "إلغاء",
            string SearcherType = "ItemBarCode",
            string EditTextType = "",
            EventHandler TextBoxEventHandler = null, string CmbDisplayName = null,
            bool CallOneEnterClick = false, bool AllowEsc = false, string defaultVal = "", bool multiline = false)
        {
            using (var dialog = new ScreenMessages(Title, "", Err, YesOrNo,
        EditText: true,
        OkString: OkString,
        CancelString: CancelString,
        SearcherType: SearcherType,
        EditTextType: EditTextType,
        isComboBox: false,
        defaultVal: defaultVal,
        CmbDisplayName: CmbDisplayName,
        CallOneEnterClick: CallOneEnterClick,
        AllowEsc: AllowEsc,
        multiline: multiline))
            {
                if (TextBoxEventHandler != null)
                    dialog.txt_ItemStr.TextChanged += TextBoxEventHandler;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (string.IsNullOrWhiteSpace(SearcherType))
                        return dialog.txt_ItemStr.Text;
                    else
                        return dialog.lbl_Messages.Text;
                }
            }
            return "";
        }

        /// <summary>
        /// The blank SearcherType gives a plain text box prefilled with editText, and the typed
        /// text is returned.
        /// </summary>
        public static string GetPanelEditText(string Title, bool Err, string editText)
            => GetPanelEditText(Title, Err, SearcherType: "", defaultVal: editText);

        /// <summary>
        /// Same as GetPanelEditText except that a non-OK close returns null, so callers can tell a
        /// cancel apart from an empty value.
        /// </summary>
        public static string GetPanelEditTextNullable(string Title,
            bool Err = false,
            bool YesOrNo = false,
            string OkString = "موافق",
            string CancelString = "إلغاء",
            string SearcherType = "ItemBarCode",
            string EditTextType = "",
            EventHandler TextBoxEventHandler = null, string CmbDisplayName = null,
            bool CallOneEnterClick = false, bool AllowEsc = false, string defaultVal = "", bool multiline = false)
        {
            using (var dialog = new ScreenMessages(Title, "", Err, YesOrNo,
        EditText: true,
        OkString: OkString,
        CancelString: CancelString,
        SearcherType: SearcherType,
        EditTextType: EditTextType,
        isComboBox: false,
        defaultVal: defaultVal,
        CmbDisplayName: CmbDisplayName,
        CallOneEnterClick: CallOneEnterClick,
        AllowEsc: AllowEsc,
        multiline: multiline))
            {
                if (TextBoxEventHandler != null)
                    dialog.txt_ItemStr.TextChanged += TextBoxEventHandler;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (string.IsNullOrWhiteSpace(SearcherType))
                        return dialog.txt_ItemStr.Text;
                    else
                        return dialog.lbl_Messages.Text;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs only while the handler is attached, so not in searcher mode. With
        /// CallOneEnterClick, Enter confirms at once; otherwise it only moves focus to OK, so a
        /// second Enter confirms.
        /// </summary>
        private void txt_ItemStr_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (CallOneEnterClick)
                    btn_Ok.PerformClick();
                else
                    btn_Ok.Focus();
            }
            else if (AllowEsc && e.KeyCode == Keys.Escape)
            {
                if (EscHandler != null)
                {
                    EscHandler.Invoke(null, null);
                }
                btn_Cancel_Click(null, null);
            }
        }

        /// <summary>
        /// A non-OK close returns today's date, which callers cannot tell apart from the user
        /// picking today.
        /// </summary>
        public static DateTime GetPanelDate(string Title,
           bool Err = false,
           bool YesOrNo = false,
           string OkString = "موافق",
           string CancelString = "إلغاء",
           DateTime? defDate = null,
           string DateFormat = "Date"
           )
        {
            using (var dialog = new ScreenMessages(Title, "", Err, YesOrNo, isDate: true, OkString: OkString, CancelString: CancelString, defDate: defDate, DateFormat: DateFormat))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    return dialog.txt_Date.Value;

                return DateTime.Today;
            }
        }

        /// <summary>
        /// Same as GetPanelDate, but a non-OK close returns null.
        /// </summary>
        public static DateTime? GetPanelDate1(string Title,
         bool Err = false,
         bool YesOrNo = false,
         string OkString = "موافق",
         string CancelString = "إلغاء",
         DateTime? defDate = null,
         string DateFormat = "Date"
         )
        {
            using (var dialog = new ScreenMessages(Title, "", Err, YesOrNo, isDate: true, OkString: OkString, CancelString: CancelString, defDate: defDate, DateFormat: DateFormat))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    return dialog.txt_Date.Value;

                return null;
            }
        }

        /// <summary>
        /// Returns the two picked dates in picker order, first then second, or null on a non-OK
        /// close; no order between the two dates is enforced.
        /// </summary>
        public static DateTime[] GetPanel2Date(string Title,
         bool Err = false,
         bool YesOrNo = false,
         string OkString = "موافق",
         string CancelString = "إلغاء",
         DateTime? defDate1 = null,
         DateTime? defDate2 = null,
         string DateFormat = "Date"
         )
        {
            using (var dialog = new ScreenMessages(Title, "", Err, YesOrNo, isDate: true, OkString: OkString, CancelString: CancelString, defDate: defDate1, isdate2: true, defDate2: defDate2, DateFormat: DateFormat))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    return new DateTime[] { dialog.txt_Date.Value, dialog.txt_Date2.Value };

                return null;
            }
        }

        /// <summary>
        /// Sets Cancel explicitly because the button only has its own DialogResult in YesOrNo mode;
        /// it is also reached from Esc.
        /// </summary>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            PP.Dispose();
            Close();
        }

        /// <summary>
        /// Abort sets the close icon apart from Cancel, which GetPanelWithNull turns into null and
        /// the other helpers treat as not OK.
        /// </summary>
        private void Pic_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            PP.Dispose();
            Close();
        }
    }
}
