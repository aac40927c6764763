/*
 * Provides one editable cost row: two accounts, a cost type, currency, rate, note and amount,
 * loaded from a Cost24 and written back into one. The constructor builds the amount format, fills
 * the row through LoadCost24 and attaches searchers to the account and currency boxes. GetCost24
 * turns the inputs into a Money holding two MoneyDet entries, with the amount scaled by the rate
 * on one account's MoneyPos and the other's MoneyNeg. Resizing lays out the columns and copies
 * their positions onto the header labels above the rows.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Style;


namespace GARDETIA.Jalmetro2024.Helper24.Cost
{
    public class Cost24Control : UserControl
    {

        Panel P2;
        private Cost24 cost24;

        /// <summary>
        /// Currency of the row, refreshed whenever lbl_CurrId receives a new id.
        /// </summary>
        Currency Crr;
        POSFORM form;
        private System.ComponentModel.IContainer components = null;
        private Panel PP;
        private TextBox txt_NegVal;
        private TextBox txt_AccountString2;
        private TextBox txt_AccountString1;
        private Label lbl_Number;
        private Label lbl_accid1;
        private Label lbl_CurrId;
        private TextBox txt_CurrStr;
        private TextBox txt_CurrVal;
        private TextBox txt_Items;
        private ComboBox cmb;
        private Label lbl_accid2;
        private TextBox txt_Note;
        /// <summary>
        /// Format string for the amount box; stays "0.0" unless the Decimal-Places option is above
        /// one.
        /// </summary>
        string DecimalPlaces = "0.0";
        public Cost24Control(int lbl, POSFORM form, Panel P2, Cost24? cost24 = null)
        {
            InitializeComponent();
            var Val = SystemOptions.GetVal("Decimal-Places");
            // With an option of 3, the loop appends three zeros, giving "0.000"; values 0 or 1
            // keep "0.0".
            if (int.Parse(Val) > 1)
            {
                DecimalPlaces = "0.";
                for (int i = 0; i < int.Parse(Val); i++)
                {
                    DecimalPlaces += "0";
                }
            }
            txt_NegVal.Tag = Val;
            this.form = form;
            this.Anchor = AnchorStyles.Right | AnchorStyles.Left;
            this.Left = 0;
            this.P2 = P2;
            this.cost24 = cost24;
            LoadCost24();
            lbl_Number.Text = (lbl + 1).ToString();
            // Background shade depends on whether P2 holds an odd or even number of controls when
            // this row is built.
            if (P2.Controls.Count % 2 != 0)
            {
                ControlsStyle.PanelBackground(PP, 9, 4);
            }
            else
            {
                ControlsStyle.PanelBackground(PP, 0, 4);
            }
            // Each searcher pairs a visible text box with a hidden label; the account searchers
            // use "AccountChild" and the currency one "CurrVal".
            new A_Searcher(PP, this.P2, txt_AccountString1, lbl_accid1, lbl_accid1, txt_AccountString1, "AccountChild",
                BigFontSize: 4, SmallFontSize: 4);
            new A_Searcher(PP, this.P2, txt_AccountString2, lbl_accid2, lbl_accid2, txt_AccountString2, "AccountChild",
                BigFontSize: 4, SmallFontSize: 4);
            new A_Searcher(PP, this.P2, txt_CurrStr, txt_CurrVal, lbl_CurrId, txt_CurrVal, "CurrVal",
                BigFontSize: 4, SmallFontSize: 4);
        }

        private void LoadCost24()
        {
            // A new row copies the form's currency and starts on the first cost type.
            if (cost24 == null)
            {
                cost24 = new Cost24();
                cost24.FormType = form.formType;
                Crr = form.Crr.CopyObject();
                cmb.SelectedIndex = 0;
            }
            else
            {
                if (cost24.money == null)
                {
                    cost24.money = new Money();

                }
                Crr = Currency.RetreiveCurrency(
                    cost24.money.CurrId.ToString());
                // Reads the first two details as the pair GetCost24 writes, with the first account
                // on index 0 and the second on index 1.
                if (cost24.money.MoneyDetailList.Count > 0)
                {
                    var det = cost24.money.MoneyDetailList[0];
                    var det1 = cost24.money.MoneyDetailList[1];

                    txt_AccountString1.Text = Accounts.RetreiveAccountString(det.theAccountId);
                    lbl_accid1.Text = det.theAccountId;

                    txt_AccountString2.Text = Accounts.RetreiveAccountString(det1.theAccountId);
                    lbl_accid2.Text = det1.theAccountId;

                }

                // Combo items are in the same order as Enums.CostType, so the index converts
                // directly.
                cmb.SelectedIndex = (int)cost24.CostType;
                txt_Items.Text = cost24.Items;


                txt_Note.Text = cost24.Note;
            }
            txt_CurrStr.Enabled = false;
            txt_CurrStr.Text = Crr.CurrString;
            lbl_CurrId.Text = Crr.CurrId.ToString();
            txt_CurrVal.Text = cost24.money.CurrVal.ToString(Vars.CurrencyAccuracy);
            txt_CurrStr.Enabled = true;
            // The amount box shows the stored amount divided by the stored rate, undoing the
            // multiplication in GetCost24: MoneyPos 15 at rate 1.5 shows 10.
            if (Crr.CurrVal == 0 || cost24.money.MoneyDetailList.Count == 0)
            {
                txt_NegVal.Text = DecimalPlaces;
            }
            else
            {
                txt_NegVal.Text = (cost24.money.MoneyDetailList[0].MoneyPos / cost24.money.CurrVal).ToString(DecimalPlaces);

            }
            ChangeBackGround();
        }

        public Cost24 GetCost24()
        {
            // Reuses the cost24 instance from LoadCost24 or Del_Click, so its Id and money
            // identity carry through to the caller.
            cost24.CostType = (Enums.CostType)cmb.SelectedIndex;
            cost24.Items = txt_Items.Text;
            cost24.Note = txt_Note.Text;
            var Mony = cost24.money;
            Mony.MoneyType = Enums.MoneyType.ByHand.ToString();
            Mony.MoneyString = "مصروفات فواتير";
            if (!string.IsNullOrWhiteSpace(lbl_CurrId.Text))
            {
                Mony.CurrId = int.Parse(lbl_CurrId.Text);
                Mony.CurrVal = double.Parse(txt_CurrVal.Text);
            }
            else
            {
                // With no currency chosen, currency id 1 at rate 1 is used.
                Mony.CurrId = 1;
                Mony.CurrVal = 1;
            }
            // Cleared first, so repeated calls rebuild exactly two details instead of adding more.
            Mony.MoneyDetailList.Clear();
            var MonyDet1 = new MoneyDet();
            var MonyDet2 = new MoneyDet();
            MonyDet1.theAccountId = lbl_accid1.Text;
            MonyDet2.theAccountId = lbl_accid2.Text;

            if (txt_NegVal.Text.Trim().Equals(""))
            {
                MonyDet1.MoneyPos = 0;
                MonyDet2.MoneyPos = 0;

            }
            else
            {
                // Both details carry the same entered amount, as MoneyPos on the first account and
                // MoneyNeg on the second.
                MonyDet1.MoneyPos = double.Parse(txt_NegVal.Text);
                MonyDet2.MoneyNeg = double.Parse(txt_NegVal.Text);
            }
            // If the rate text does not parse, val is 0 and both amounts become 0.
            double.TryParse(txt_CurrVal.Text, out double val);

            // Amounts are stored in converted form: 10 entered at rate 1.5 stores 15 on each side.
            MonyDet1.MoneyPos *= val;
            MonyDet2.MoneyNeg *= val;

            Mony.MoneyDetailList.Add(MonyDet1);
            Mony.MoneyDetailList.Add(MonyDet2);
            cost24.money = Mony;

            return cost24;
        }

        public void ChangeBackGround()
        {
            // A nonzero Id marks the row grey; only such rows get the delete menu.
            if (cost24.Id == 0)
                lbl_Number.BackColor = Color.Transparent;
            else
                lbl_Number.BackColor = Color.Gray;
        }

        private void lbl_Number_MouseDown(object sender, MouseEventArgs e)
        {
            // The menu is attached on mouse down, so the same click can open it; a row with Id 0
            // gets no menu.
            if (cost24.Id != 0)
            {
                ContextMenuStrip c = new ContextMenuStrip();
                c.Font = ControlsStyle.coconFont[3];
                c.Items.Add("حذف");
                c.Items[0].Click += Del_Click;
                lbl_Number.ContextMenuStrip = c;
            }
        } 
        private void Del_Click(object? sender, EventArgs e)
        {
            // The database rows are removed only after the user confirms.
            if (ScreenMessages.GetPanel("هل تود الحذف فعلاً ؟", "تأكيد حذف", true, true, true, "موافق", "إلغاء")) 
            {
                cost24.Delete(null);
                if (cost24.money != null && cost24.money.MoneyId != 0) {
                    // Invoice forms use the money, moneydet and checksdet tables; every other form
                    // type uses the names ending in 24.
                    var tableName = form.formType == Jalmetro2024.Global24.FormType.Invoice ? "money" : "money24";
                    var tableName2 = form.formType == Jalmetro2024.Global24.FormType.Invoice ? "moneydet" : "moneydet24";
                    var tableName3 = form.formType == Jalmetro2024.Global24.FormType.Invoice ? "checksdet" : "checksdet24";
                    cost24.money.PermenantDeleteMoney(tableName, tableName2, tableName3, form.DB24.cmd24);
                    cost24.money.MoneyId = 0;
                }

                txt_AccountString1.Text = "";
                txt_AccountString2.Text = "";
                lbl_accid1.Text = "";
                lbl_accid2.Text = "";
                cmb.SelectedIndex = 0;
                txt_NegVal.Text = ("0.0");
                // After deleting, the row becomes a fresh Cost24 of the form's type and its number
                // label turns transparent again.
                cost24 = new Cost24();
                cost24.FormType = form.formType;
                this.ChangeBackGround();
            }
        }
        public double getVal()
        {
            // The leading "0" makes an empty box parse as 0, and "12.5" becomes "012.5", which is
            // 12.5.
            return double.Parse("0" + txt_NegVal.Text);
        }

        /// <summary>
        /// Only the names "AccountString" and "Pos" move focus; any other name does nothing.
        /// </summary>
        public void SetFocusTo(string name)
        {
            if (name.Equals("AccountString"))
            {
                txt_AccountString1.Focus();
            }
            else if (name.Equals("Pos") )
            {
                txt_NegVal.Focus();
            }
        }

        private void txt_AccountString_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter becomes Tab, moving to the next box; four boxes share this handler.
            if (e.KeyCode == Keys.Enter)
            {
                SendKeys.Send("{TAB}");
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void txt_Items_Click(object sender, EventArgs e)
        {
        }

        private void lbl_CurrId_TextChanged(object sender, EventArgs e)
        {
            // Set by the currency searcher; an empty id leaves the previous currency in place.
            if (string.IsNullOrWhiteSpace(lbl_CurrId.Text)) return;
            else
            Crr = Currency.RetreiveCurrency(lbl_CurrId.Text);
        }

        private void PP_Resize(object sender, EventArgs e)
        {
            try
            {
                // Layout is skipped while the panel has no size, and any layout exception is
                // ignored so the header copy still runs.
                if (PP.Width == 0 || PP.Height == 0) return;
                SearcherWidth();
                var Ctrls = new List<Control> { txt_Note, cmb, txt_Items, txt_CurrStr, txt_CurrVal, txt_NegVal };
                // Relative widths match Ctrls in order; both lists are reversed together so each
                // pairing holds and the boxes are placed leftward from just past the second
                // account box.
                var Width = new List<double> { 2, 1.5, 1.5, 1, 1, 1 };
                Ctrls.Reverse();
                Width.Reverse();
                ControlsStyle.setBoxesBounds(txt_AccountString1.Top, txt_AccountString1.Height, 2,
                null, 3, txt_AccountString2.Left + 5, Width.ToArray(), Ctrls.ToArray());
                Ctrls.ForEach(it => it.Visible = true);
            }
            catch
            {
            }
            CopyProperityForParent();
        }

        private void CopyProperityForParent()
        { 
            try { 
                // Header labels LC1 to LC9 in the P_CostHeader control are matched by position to
                // the nine row controls listed below.
                var ctrl = P2.Parent.Controls["P_CostHeader"];
                var ctrls = new List<Control> { lbl_Number, txt_AccountString1, txt_AccountString2,
                    txt_Note,
                    cmb, txt_Items, txt_CurrStr, txt_CurrVal, txt_NegVal, };
                for (int i = 0; i < ctrls.Count; i++)
                {
                    ctrl.Controls[$"LC{i + 1}"].Width = ctrls[i].Width;
                    ctrl.Controls[$"LC{i + 1}"].Left = ctrls[i].Left;

                }
            }
            catch
            {

            }

        }


        private void SearcherWidth()
        {
            if (PP.Width == 0 || PP.Height == 0) return;

            // For an 801 wide panel with the number label at 768, each account box is 176 wide, at
            // left 587 and 406.
            txt_AccountString1.Width
             = (int)(PP.Width * 0.22);
            txt_AccountString1.Left
                = lbl_Number.Left - txt_AccountString1.Width - 5;

            txt_AccountString2.Width
               = txt_AccountString1.Width;

            txt_AccountString2.Left = txt_AccountString1.Left
                - txt_AccountString2.Width - 5;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The constructor replaces the Tag set here on txt_NegVal with the Decimal-Places option
        /// value.
        /// </summary>
        private void InitializeComponent()
        {
            PP = new Panel();
            txt_Note = new TextBox();
            lbl_accid2 = new Label();
            txt_Items = new TextBox();
            cmb = new ComboBox();
            txt_CurrVal = new TextBox();
            lbl_CurrId = new Label();
            txt_CurrStr = new TextBox();
            lbl_accid1 = new Label();
            txt_NegVal = new TextBox();
            txt_AccountString2 = new TextBox();
            txt_AccountString1 = new TextBox();
            lbl_Number = new Label();
            PP.SuspendLayout();
            SuspendLayout();
            // 
            // PP
            // 
            PP.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            PP.Controls.Add(txt_Note);
            PP.Controls.Add(lbl_accid2);
            PP.Controls.Add(txt_Items);
            PP.Controls.Add(cmb);
            PP.Controls.Add(txt_CurrVal);
            PP.Controls.Add(lbl_CurrId);
            PP.Controls.Add(txt_CurrStr);
            PP.Controls.Add(lbl_accid1);
            PP.Controls.Add(txt_NegVal);
            PP.Controls.Add(txt_AccountString2);
            PP.Controls.Add(txt_AccountString1);
            PP.Controls.Add(lbl_Number);
            PP.Location = new Point(0, 0);
            PP.Name = "PP";
            PP.Size = new Size(801, 29);
            PP.TabIndex = 0;
            PP.Resize += PP_Resize;
            // 
            // txt_Note
            // 
            txt_Note.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txt_Note.Location = new Point(339, 2);
            txt_Note.Margin = new Padding(3, 2, 3, 2);
            txt_Note.Name = "txt_Note";
            txt_Note.Size = new Size(62, 20);
            txt_Note.TabIndex = 7;
            // 
            // lbl_accid2
            // 
            lbl_accid2.AutoSize = true;
            lbl_accid2.Location = new Point(500, 8);
            lbl_accid2.Name = "lbl_accid2";
            lbl_accid2.Size = new Size(0, 13);
            lbl_accid2.TabIndex = 13;
            lbl_accid2.Visible = false;
            // 
            // txt_Items
            // 
            txt_Items.Location = new Point(162, 2);
            txt_Items.Margin = new Padding(3, 2, 3, 2);
            txt_Items.Name = "txt_Items";
            txt_Items.ReadOnly = true;
            txt_Items.Size = new Size(79, 20);
            txt_Items.TabIndex = 12;
            txt_Items.TabStop = false;
            txt_Items.Text = "جميع الأصناف";
            txt_Items.TextAlign = HorizontalAlignment.Center;
            // 
            // cmb
            // 
            cmb.DropDownStyle = ComboBoxStyle.DropDownList;
            cmb.FlatStyle = FlatStyle.Flat;
            cmb.FormattingEnabled = true;
            cmb.Items.AddRange(new object[] { "السعر الكلي", "الكمية", "الحجم", "يدوي" });
            cmb.Location = new Point(243, 2);
            cmb.Name = "cmb";
            cmb.Size = new Size(93, 21);
            cmb.TabIndex = 11;
            cmb.TabStop = false;
            // 
            // txt_CurrVal
            // 
            txt_CurrVal.Location = new Point(56, 2);
            txt_CurrVal.Margin = new Padding(3, 2, 3, 2);
            txt_CurrVal.Name = "txt_CurrVal";
            txt_CurrVal.Size = new Size(50, 20);
            txt_CurrVal.TabIndex = 9;
            txt_CurrVal.Tag = "4";
            txt_CurrVal.KeyDown += txt_AccountString_KeyDown;
            // 
            // lbl_CurrId
            // 
            lbl_CurrId.AutoSize = true;
            lbl_CurrId.Font = new Font("Tahoma", 9.75F);
            lbl_CurrId.Location = new Point(85, 2);
            lbl_CurrId.Name = "lbl_CurrId";
            lbl_CurrId.Size = new Size(0, 16);
            lbl_CurrId.TabIndex = 10;
            lbl_CurrId.TextAlign = ContentAlignment.MiddleCenter;
            lbl_CurrId.Visible = false;
            lbl_CurrId.TextChanged += lbl_CurrId_TextChanged;
            // 
            // txt_CurrStr
            // 
            txt_CurrStr.Location = new Point(109, 2);
            txt_CurrStr.Margin = new Padding(3, 2, 3, 2);
            txt_CurrStr.Name = "txt_CurrStr";
            txt_CurrStr.Size = new Size(50, 20);
            txt_CurrStr.TabIndex = 8;
            // 
            // lbl_accid1
            // 
            lbl_accid1.AutoSize = true;
            lbl_accid1.Location = new Point(341, 2);
            lbl_accid1.Name = "lbl_accid1";
            lbl_accid1.Size = new Size(0, 13);
            lbl_accid1.TabIndex = 8;
            lbl_accid1.Visible = false;
            // 
            // txt_NegVal
            // 
            txt_NegVal.Location = new Point(3, 2);
            txt_NegVal.Margin = new Padding(3, 2, 3, 2);
            txt_NegVal.Name = "txt_NegVal";
            txt_NegVal.Size = new Size(50, 20);
            txt_NegVal.TabIndex = 10;
            txt_NegVal.Tag = "2";
            txt_NegVal.Text = "0.0";
            txt_NegVal.TextAlign = HorizontalAlignment.Center;
            txt_NegVal.KeyDown += txt_AccountString_KeyDown;
            // 
            // txt_AccountString2
            // 
            txt_AccountString2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txt_AccountString2.Location = new Point(402, 2);
            txt_AccountString2.Margin = new Padding(3, 2, 3, 2);
            txt_AccountString2.Name = "txt_AccountString2";
            txt_AccountString2.Size = new Size(180, 20);
            txt_AccountString2.TabIndex = 6;
            txt_AccountString2.KeyDown += txt_AccountString_KeyDown;
            // 
            // txt_AccountString1
            // 
            txt_AccountString1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txt_AccountString1.Location = new Point(585, 2);
            txt_AccountString1.Margin = new Padding(3, 2, 3, 2);
            txt_AccountString1.Name = "txt_AccountString1";
            txt_AccountString1.Size = new Size(180, 20);
            txt_AccountString1.TabIndex = 5;
            txt_AccountString1.KeyDown += txt_AccountString_KeyDown;
            // 
            // lbl_Number
            // 
            lbl_Number.Anchor = AnchorStyles.Right;
            lbl_Number.Font = new Font("Tahoma", 9.75F);
            lbl_Number.Location = new Point(768, 4);
            lbl_Number.Name = "lbl_Number";
            lbl_Number.Size = new Size(26, 20);
            lbl_Number.TabIndex = 4;
            lbl_Number.Text = "11";
            lbl_Number.TextAlign = ContentAlignment.MiddleCenter;
            lbl_Number.MouseDown += lbl_Number_MouseDown;
            // 
            // Cost24Control
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.Transparent;
            Controls.Add(PP);
            Name = "Cost24Control";
            Size = new Size(801, 29);
            Tag = "1";
            PP.ResumeLayout(false);
            PP.PerformLayout();
            ResumeLayout(false);
        }
    }
}
