/*
 * Shows a borderless modal dialog that lists strings as checkboxes and returns the ids the user
 * checked as one comma-joined string. Rows can also carry a text box, a filter box, a header note,
 * single-choice behaviour and items that start checked or disabled. The static Show and
 * ShowTextBox build the form, run ShowDialog and, on OK, join selectedList. The constructor stores
 * the lists and calls filldata, which calls AddCheckBoxNew once per item; the checkbox handlers
 * keep selectedList in step with the check states. Enter in the search box rebuilds the rows from
 * a filtered copy, and ListOrigIdx maps shown rows back to positions in the full lists.
 */
using GARDETIA.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace GARDETIA.Style
{
    public partial class ListCheckBox : Form
    {
        private Label HeaderNote;
        private bool SelectionBtn;
        /// <summary>
        /// The full, unfiltered lists are kept so a search can always refilter from the originals.
        /// </summary>
        private List<string> ListItemStr;
        private List<string> ListItemIds;
        private List<string> ListTextBoxVal;
        private bool Searcher;
        private bool SingleChoice;
        /// <summary>
        /// In single-choice mode, this holds the currently checked box so it can be unchecked when
        /// another is picked; it is null when nothing is checked.
        /// </summary>
        private CheckBox lastChecked;
        /// <summary>
        /// This is null while no filter is active. Otherwise entry i is the index in the full lists
        /// of the i-th shown row, so text box edits are written to the right slot of
        /// ListTextBoxVal.
        /// </summary>
        private List<int> ListOrigIdx;
        /// <summary>
        /// Used to number control names ("C0", "T0", ...). The search handler resets it to 0 before
        /// each rebuild.
        /// </summary>
        int CountTxt = 0;
        /// <summary>
        /// Sending these to the form's handle after ReleaseCapture makes Windows treat a click on
        /// the panel as a click on the title bar, so the borderless form can be dragged.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        public EventHandler EscHandler;

        [DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Stays null unless OK is clicked.
        /// </summary>
        public bool? UserClickedYes { get; set; } = null;

        /// <summary>
        /// This is true while a row text box has focus, so typing S into it does not reorder the
        /// rows.
        /// </summary>
        public bool DisableSort { get; private set; }
        public bool DisableSortAtAll { get; private set; }


        string StrHeaderNote = "";
        /// <summary>
        /// A value of -1 means there is no height limit.
        /// </summary>
        int maxheight = -1;

        public ListCheckBox(List<string> ListItemStr, List<string> ListItemIds, ref string WithTextBox,
            bool YesOrNo = true, string StrHeaderNote = "", bool SelectionBtn = false, bool Searcher = false,
            bool SingleChoice = false, List<string> ListSelected = null, Control AboveControl = null,
            List<string> ListTextBoxVal = null, int width = 200, int maxheight = -1, bool DisableSortAtAll = false,
            List<string> ListDisabled = null)
        {
            InitializeComponent();
            // selectedList and ListDisabled must be set before filldata runs, because
            // AddCheckBoxNew reads them to decide each box's initial check and enabled state.
            if (ListSelected != null)
            {
                selectedList = ListSelected;
            }
            if (ListDisabled != null)
            {
                this.ListDisabled = ListDisabled;
            }
            this.DisableSortAtAll = DisableSortAtAll;
            this.ListItemStr = ListItemStr;
            this.ListItemIds = ListItemIds;
            this.ListTextBoxVal = ListTextBoxVal;
            this.StrHeaderNote = StrHeaderNote;
            this.maxheight = maxheight;

            this.SelectionBtn = SelectionBtn;
            ShowIcon = false;
            ShowInTaskbar = false;
            this.SingleChoice = SingleChoice;

            this.btn_Close.ForeColor = this.btn_OK.ForeColor = Color.White;
            this.btn_Close.Cursor = this.btn_OK.Cursor = Cursors.Hand;
            // With neither the Yes/No pair nor the select button, only OK remains visible and it
            // is stretched to the row panel's width. The width argument is applied only in this
            // case.
            if (!YesOrNo && !SelectionBtn)
            {
                this.btn_Close.Visible = false;
                this.btn_OK.Left = 5;

                this.Width = width;
                this.btn_OK.Width = flowLayoutPanel1.Width;
                this.btn_OK.Left = flowLayoutPanel1.Left;
            }
            this.Searcher = Searcher;
            this.txt_Searcher.Visible = Searcher;
            filldata(ListItemStr, ListItemIds, ListTextBoxVal);

            // AddCheckBoxNew grows the row panel to end just below the last row, so the form
            // height follows the item count plus a 15px margin.
            Height = flowLayoutPanel1.Bottom + 15;

            ControlsStyle.PanelBackground(flowLayoutPanel1);

            ControlsStyle.PanelBackground(PP);

            // The localized texts replace the designer texts. In selection mode the second button
            // becomes select/deselect instead of cancel.
            this.btn_OK.Text = Functions.getLangStr("OK", "");
            this.btn_Close.Text = Functions.getLangStr("Cancel", "");
            if (SelectionBtn)
            {
                this.btn_Close.Text = Functions.getLangStr("SelectDeselect", "");
            }
            int fltplwd = 0;
            // When the content is taller than maxheight, the form is clamped and the row panel
            // scrolls. For example, with Height 400 and maxheight 300, Height becomes 300 and the
            // panel ends 15px above the bottom. The form and OK are widened by the scrollbar width
            // plus 5. AutoScroll is switched off, horizontal scrolling is disabled, and then
            // AutoScroll is turned back on, so that only the vertical bar appears.
            if (this.maxheight != -1)
            {
                if (this.Height > this.maxheight)
                {
                    this.Height = this.maxheight;
                    flowLayoutPanel1.Height = this.Height - flowLayoutPanel1.Top - 15;
                    this.Width += SystemInformation.VerticalScrollBarWidth + 5;
                    btn_OK.Width += SystemInformation.VerticalScrollBarWidth + 5;
                    fltplwd = SystemInformation.VerticalScrollBarWidth + 10;
                    flowLayoutPanel1.AutoScroll = false;
                    flowLayoutPanel1.HorizontalScroll.Enabled = false;
                    flowLayoutPanel1.HorizontalScroll.Visible = false;
                    flowLayoutPanel1.VerticalScroll.Visible = true;
                    flowLayoutPanel1.HorizontalScroll.Maximum = 0;
                    flowLayoutPanel1.AutoScroll = true;
                }
            }
            // The form is centred horizontally over AboveControl and sits 5px above it. For
            // example, a control at screen x 500 and 100 wide with a 200-wide form gives Left =
            // 500 - 50 = 450, minus fltplwd when a scrollbar was added.
            if (AboveControl != null)
            {
                this.StartPosition = FormStartPosition.Manual;
                Point point = AboveControl.PointToScreen(Point.Empty);
                this.Left = point.X - (this.Width - AboveControl.Width) / 2 - fltplwd;
                this.Top = point.Y - this.Height - 5;
            }
            else
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }
        }

        /// <summary>
        /// Clears and rebuilds every row. The constructor calls it with the full lists and the
        /// search handler calls it with filtered copies. Check states come back from selectedList,
        /// so a filter does not lose selections.
        /// </summary>
        private void filldata(List<string> ListItemStr, List<string> ListItemIds, List<string> ListTextBoxVal)
        {

            flowLayoutPanel1.Controls.Clear();

            if (StrHeaderNote != "")
            {
                HeaderNote = new Label();
                HeaderNote.AutoSize = false;
                HeaderNote.Text = StrHeaderNote;
                HeaderNote.Width = flowLayoutPanel1.Width - 10;
                HeaderNote.ForeColor = Color.White;
                HeaderNote.Top = btn_OK.Bottom + 30;
                HeaderNote.Left = 5;
                flowLayoutPanel1.Controls.Add(HeaderNote);
            }
            // The row panel starts just below the search box when it is shown, and otherwise just
            // below the buttons.
            if (Searcher)
            {
                flowLayoutPanel1.Top = txt_Searcher.Bottom + 5;
            }
            else
            {
                flowLayoutPanel1.Top = btn_OK.Bottom + 5;
            }

            // Only this path passes text box values and an index. A missing value becomes "", so
            // no text box is made for that row. The index is the original position when filtered,
            // so edits update the full ListTextBoxVal.
            if (ListTextBoxVal != null)
            {
                for (int i = 0; i < ListItemStr.Count; i++)
                {
                    AddCheckBoxNew(ListItemStr[i], ListItemIds[i],       
                        i < ListTextBoxVal.Count ? ListTextBoxVal[i] : "",
                        ListOrigIdx != null ? ListOrigIdx[i] : i);
                }
            }
            else if (ListItemIds == null)
            {
                // Passing an empty Id lets AddCheckBoxNew take the id from an "id|text" item
                // string.
                for (int i = 0; i < ListItemStr.Count; i++)
                {
                    AddCheckBoxNew(ListItemStr[i], "", "", i);
                }
            }
            else
            {
                for (int i = 0; i < ListItemStr.Count; i++)
                {
                    // Here idx defaults to 0 and there is no text value, so no text box is created
                    // for these rows.
                    AddCheckBoxNew(ListItemStr[i], ListItemIds[i]);
                }
            }
            this.BringToFront();
        }

        /// <summary>
        /// Builds one row. The checkbox Tag holds the id string that is added to and removed from
        /// selectedList.
        /// </summary>
        private void AddCheckBoxNew(string text = "", string Id = "", string textboxval = "", int idx = 0)
        {
            CheckBox chk = new CheckBox();
            chk.Name = "C" + CountTxt;
            TextBox txt = null;
            // An "id|text" item is split only when no Id was given. For example, "7|Red" gives Tag
            // "7" and Text "Red", and "7|Red|x" also gives Text "Red". Otherwise the Tag is the Id
            // as given, even if it is "".
            if (Id != "" || !text.Contains('|'))
            {
                chk.Tag = Id;
                chk.Text = text;
            }
            else
            {
                chk.Tag = (text.Split('|')[0]);
                chk.Text = (text.Split('|')[1]);
            }
            chk.Width = flowLayoutPanel1.Width;
            chk.ForeColor = Color.White;
            chk.Visible = true;
            // Disabled boxes are ignored here. The code relies on this to change Checked without
            // touching selectedList: the box is disabled, changed, then re-enabled.
            chk.CheckedChanged += (se, rd) =>
             {
                 if (!chk.Enabled)
                     return;
                 // The previous box is unchecked while disabled so its handler is skipped, and the
                 // list is cleared. The current tag is then added below, leaving at most one id.
                 if (SingleChoice)
                 {
                     var uc = se as CheckBox;
                     if (uc != lastChecked && lastChecked != null)
                     {
                         lastChecked.Enabled = false;
                         lastChecked.Checked = false;
                         lastChecked.Enabled = true;
                     }
                     selectedList.Clear();

                     lastChecked = uc.Checked ? uc : null;

                 }
                 try
                 {
                     if (chk.Checked)
                     {

                         selectedList.Add(chk.Tag.ToString());
                     }
                     else
                     {
                         selectedList.Remove(chk.Tag.ToString());
                     }
                 }
                 catch { }
                 // txt is captured by reference, so this also sees the text box assigned further
                 // down in this method. It enables the text only while the row is checked and
                 // saves its text.
                 if(txt!=null)
                 {
                     txt.Enabled = chk.Checked;
                     ListTextBoxVal[idx]=txt.Text;
                 }
             };
            // The box is disabled while its initial state is set, so preselected ids are not added
            // to selectedList a second time.
            chk.Enabled = false;
            if (selectedList.Count() > 0 && selectedList.Contains(chk.Tag.ToString()))
            {
                chk.Checked = true;
                if (SingleChoice) lastChecked = chk;
            }
            else
            {
                chk.Checked = false;
            }
            // Ids in ListDisabled stay disabled, so the user cannot toggle them.
            if (ListDisabled.Contains(chk.Tag.ToString()))
            {
                chk.Enabled = false;
            }
            else
            {
                chk.Enabled = true;
            }
            // Only rows with a non-blank value get a text box. Such a row becomes a panel with the
            // text box on the left, 1/2.5 of the width (338 gives 135), and the checkbox filling
            // the rest.
            if (!string.IsNullOrWhiteSpace(textboxval))
            {
                txt = new TextBox();
                txt.Name = "T" + CountTxt;
                txt.Enabled = chk.Checked;
                txt.Text = textboxval;

                Panel flowrow = new Panel();
                flowrow.Width = flowLayoutPanel1.Width;
                flowrow.Height = chk.Height;

                txt.Left = 0;
                txt.Top = 0;
                txt.Height = chk.Height;
                txt.Width =(int) (flowrow.Width * 1.0 / 2.5);
                txt.Tag = int.TryParse(txt.Text, out _) ? "0" : "";
                txt.TextAlign = HorizontalAlignment.Center;
                txt.TextChanged += (ss, rr) =>
                {
                    ListTextBoxVal[idx] = txt.Text;
                };
                // DisableSort is set on focus and cleared on leave.
                txt.Enter+= (ss,rr) =>
                {
                    DisableSort = true;
                };
                txt.Leave += (ss, rr) =>
                {
                    DisableSort = false;
                };
                chk.Left = txt.Right;
                chk.Top = 0;
                chk.Width = flowLayoutPanel1.Width - txt.Width;
                flowrow.Controls.Add(txt);
                flowrow.Controls.Add(chk);
                flowLayoutPanel1.Controls.Add(flowrow);

                // The flow layout has already placed the row when it was added, so its Bottom is
                // the end of the content so far.
                flowLayoutPanel1.Height = flowrow.Bottom + 2;
                ControlsStyle.PanelBackground(flowrow);
            }
            else
            {
                flowLayoutPanel1.Controls.Add(chk);
                flowLayoutPanel1.Height = chk.Bottom + 2;
            }
            CountTxt++;
        }

        /// <summary>
        /// Counts S presses and picks the reorder step below. It is reset after a pair swap.
        /// </summary>
        private int sorttype = 0;
        /// <summary>
        /// The form previews key messages bound for its child controls, so S works while a checkbox
        /// has focus. The search box, a focused row text box and DisableSortAtAll all turn this
        /// off.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (this.txt_Searcher.Focused || this.DisableSort || this.DisableSortAtAll)
            {
                return false;
            }
            if (m.WParam.ToInt32() == (int)Keys.S)
            {
                // Only checkboxes that are direct children are collected, with their location and
                // child index. Rows wrapped in a panel with a text box stay where they are.
                var controls = new List<Control>();
                List<Point> myctrlpoint = new List<Point>();
                List<int> myctrlint = new List<int>();
                foreach (Control item in this.flowLayoutPanel1.Controls)
                {
                    if (item is CheckBox)
                    {
                        controls.Add(item);
                        myctrlpoint.Add(item.Location);
                        myctrlint.Add(flowLayoutPanel1.Controls.GetChildIndex(item));
                    } 
                }
                // While sorttype is at most the box count, each press rotates the boxes by one.
                // For boxes A, B, C at p0, p1, p2, the list becomes [p1, p2, p0], so A moves to
                // p1, B to p2 and C to p0.
                sorttype += 1;
                if (sorttype <= myctrlpoint.Count)
                {
                    Point mypoint = myctrlpoint[0];
                    int mypaneorder = myctrlint[0];
                    for (int k = 0; k < myctrlpoint.Count - 1; k++)
                    {
                        myctrlpoint[k] = myctrlpoint[k + 1];
                        myctrlint[k] = myctrlint[k + 1];
                    }
                    myctrlpoint[myctrlpoint.Count - 1] = mypoint;
                    myctrlint[myctrlint.Count - 1] = mypaneorder;

                }
                else
                {

                    // After that many presses, adjacent pairs are swapped from the end and the
                    // counter is reset. With three boxes, indices 2 and 1 swap, Min reaches -1,
                    // and index 0 stays put.
                    for (int Max = myctrlpoint.Count - 1, Min = myctrlpoint.Count - 2; Min >= 0 && Max >= 0; Min = Min - 2, Max = Max - 2)
                    {
                        Point mypoint = myctrlpoint[Max];
                        int mypaneorder = myctrlint[Max];

                        myctrlpoint[Max] = myctrlpoint[Min];
                        myctrlint[Max] = myctrlint[Min];

                        myctrlpoint[Min] = mypoint;
                        myctrlint[Min] = mypaneorder;

                    }
                    sorttype = 0;

                }
                int i = 0;
                controls.ForEach(it =>
                {
                    it.Location = myctrlpoint[i];
                    // In a FlowLayoutPanel the child index decides the layout order, so the index
                    // is set as well as the location.
                    flowLayoutPanel1.Controls.SetChildIndex(it, myctrlint[i++]);
                });
            }
            // Calling the base lets the key still reach the focused control.
            return base.ProcessKeyPreview(ref m);
        }
        /// <summary>
        /// Returns the checked ids in the order they were checked, each wrapped in single quotes
        /// when withComma is true. For example, ["3", "7"] gives "'3','7'", or "3,7" without
        /// quotes. Returns null on cancel, and also when OK is pressed with nothing checked.
        /// </summary>
        public static string Show(List<string> ListItemStr, List<string> ListItemIds = null,
            bool withComma = true, bool YesOrNo = true,
            string StrHeaderNote = "", bool SelectionBtn = false, bool Searcher = false,
            bool SingleChoice = false, List<string> ListSelected = null, Control AboveControl = null,
            List<string> ListTextBoxVal = null, int width = 200,
            int maxheight = -1, IWin32Window owner = null, bool DisableSortAtAll = false,
            List<string> ListDisabled = null)
        {
            // This exists only to fill the ref parameter.
            string tmp = null;
            using (ListCheckBox frm = new ListCheckBox(ListItemStr,
                ListItemIds, ref tmp, YesOrNo, StrHeaderNote, SelectionBtn,
                Searcher, SingleChoice, ListSelected, AboveControl, ListTextBoxVal, width, maxheight, DisableSortAtAll,ListDisabled))
            {
                string vals = null;


                // Only btn_OK_Click sets OK. The cancel button sets Abort.
                if (frm.ShowDialog(owner) == DialogResult.OK)
                {
                    for (int i = 0; i < frm.selectedList.Count; i++)
                    {
                        if (withComma)
                        {
                            vals += "'" + frm.selectedList[i] + "',";
                        }
                        else
                        {
                            vals += frm.selectedList[i] + ",";
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(vals))
                    {
                        // Drops the trailing comma.
                        vals = vals.Substring(0, vals.Length - 1);
                    }
                }
                return vals;
            }
        }
        /// <summary>
        /// Uses the search box as free text rather than a filter. Its Enter handler is detached, it
        /// is preset with WithTextBox, and on OK WithTextBox gets the typed text. Single choice is
        /// off and nothing is preselected. On OK it returns the joined ids, or "" when none are
        /// checked; on cancel it returns null and leaves WithTextBox as "".
        /// </summary>
        public static string ShowTextBox(List<string> ListItemStr, List<string> ListItemIds,
            ref string WithTextBox, bool withComma = true, bool YesOrNo = true,
            string StrHeaderNote = "", bool SelectionBtn = false, Control AboveControl = null,
            List<string> ListTextBoxVal = null, IWin32Window owner = null)
        {

            using (ListCheckBox frm = new ListCheckBox(ListItemStr, ListItemIds, ref WithTextBox, YesOrNo, StrHeaderNote, SelectionBtn,
                true, false, null, AboveControl, ListTextBoxVal))
            {
                frm.txt_Searcher.KeyDown -= new System.Windows.Forms.KeyEventHandler(frm.txt_Searcher_KeyDown);
                frm.txt_Searcher.Text = WithTextBox;
                WithTextBox = "";
                if (frm.ShowDialog(owner) == DialogResult.OK)
                {
                    WithTextBox = frm.txt_Searcher.Text;
                    string vals = "";
                    for (int i = 0; i < frm.selectedList.Count; i++)
                    {
                        if (withComma)
                        {
                            vals += "'" + frm.selectedList[i] + "',";
                        }
                        else
                        {
                            vals += frm.selectedList[i] + ",";
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(vals))
                    {
                        vals = vals.Substring(0, vals.Length - 1);
                    }
                    return vals;
                }
                return null;
            }
        }
        /// <summary>
        /// This is filled in check order by the checkbox handlers and read by Show and ShowTextBox
        /// before the using block disposes the form.
        /// </summary>
        List<string> selectedList = new List<string>();
        List<string> ListDisabled = new List<string>();
        private void btn_OK_Click(object sender, EventArgs e)
        {
            UserClickedYes = true;
            this.DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// In selection mode it inverts every checkbox that is a direct child, so rows inside a
        /// text box panel are not inverted. Otherwise it closes the dialog with Abort.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (SelectionBtn)
            {
                for (int i = 0; i < flowLayoutPanel1.Controls.Count; i++)
                {

                    if (flowLayoutPanel1.Controls[i] is CheckBox)
                    {
                        CheckBox ckb = (CheckBox)flowLayoutPanel1.Controls[i];
                        ckb.Checked = !ckb.Checked;
                    }

                }
            }
            else
            {
                this.DialogResult = DialogResult.Abort;
                this.Close();
            }

        }


        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// On Enter, the rows are rebuilt from items whose text contains the typed text.
        /// string.Contains(string) is ordinal, so the match is case-sensitive. Blank text restores
        /// the full list and clears ListOrigIdx.
        /// </summary>
        private void txt_Searcher_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                CountTxt = 0;
                if (!string.IsNullOrWhiteSpace(txt_Searcher.Text))
                {
                    List<string> ListItemStrTemp = new List<string>();
                    List<string> ListItemIdsTemp = new List<string>();
                    List<string> ListTextBoxValTemp = new List<string>();
                    ListOrigIdx = new List<int>();
                    for (int i = 0; i < ListItemStr.Count; i++)
                    {
                        if (ListItemStr[i].Contains(txt_Searcher.Text))
                        {
                            ListItemStrTemp.Add(ListItemStr[i]);
                            ListOrigIdx.Add(i);
                            if (ListItemIds != null)
                            {
                                ListItemIdsTemp.Add(ListItemIds[i]);
                            }
                            if(ListTextBoxVal!=null)
                            {
                                ListTextBoxValTemp.Add(i < ListTextBoxVal.Count ? ListTextBoxVal[i] : "");
                            }
                        }
                    }
                    // The temporary lists are set to null when the originals are null, so filldata
                    // takes the same path it takes for the full list.
                    if (ListItemIds == null) ListItemIdsTemp = null;
                    if (ListTextBoxVal == null) ListTextBoxValTemp = null;
                    filldata(ListItemStrTemp, ListItemIdsTemp, ListTextBoxValTemp);
                }
                else
                {
                    ListOrigIdx = null;
                    filldata(ListItemStr, ListItemIds, ListTextBoxVal);
                }
            }
        }
    }
}
