/*
 * Shows one line of an order as a WinForms row: item text, quantity, prices and total, read from
 * an OrdersDet record and written back to it. The constructor builds the controls, styles and
 * numbers the row, then fills it from the record. Loaded stays false while LoadSubItem runs up to
 * its first await, so the text-change handlers skip recalculation during loading. Quantity and
 * price edits recompute the row total and have SubItemFunc refresh the parent ItemControl's weight
 * view. GetSubItem copies the boxes back into the same record.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Jalmetro2024.Controls.SubItemFolder {
    public class SubItemControl : UserControl {
        public OrdersDet odet;

        public bool Loaded = false;
        public ItemControl itemControl;
        SubItemStyle subItemStyle;

        public A_Searcher SubItemSearcher;
        public SubItemToolStripItemManage LNumMenu;

        public System.ComponentModel.IContainer components;
        public Panel PP;
        public Label lbl_ItemId;
        public Label Barcode;
        public Label LNumber;
        public TextBox txt_Total;
        public TextBox txt_Quantity;
        public TextBox txt_ItemStr;
        public TextBox txt_PriceVal;
        public TextBox txt_PriceCal;
        public TextBox txt_TotPrice;

        public string ParentItemId = "";

        /* -------------------------------------------------------------------------- */
        /*                                Constructors                                */
        /* -------------------------------------------------------------------------- */
        public SubItemControl(int i, Panel P2, OrdersDet odet, ItemControl itemControl, string ParentItemId) {
            InitializeComponent();
            this.ParentItemId = ParentItemId;
            this.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.itemControl = itemControl;
            this.odet = odet;
            subItemStyle = new SubItemStyle(this);
            // The index is zero-based, so the row shown first gets the number 1.
            subItemStyle.InitColorANumber(i + 1);
            LNumMenu = new SubItemToolStripItemManage(this);

            LoadSubItem();

            Loaded = true;

            // For a saved order, the total and weight are recalculated once here because the
            // handlers ignored the text set while Loaded was false.
            if (this.odet.theOrderId != 0){
                txt_Quantity_TextChanged(null, null);
            }
        }

        /* -------------------------------------------------------------------------- */
        /*                                  Functions                                 */
        /* -------------------------------------------------------------------------- */
        private async void LoadSubItem() {
            // With no record, a new OrdersDet is created and the boxes keep their defaults.
            // Quantity and total are shown as absolute values: Quantity -2 with Col1 1.5 shows
            // total "3.000".
            if (odet == null) {
                odet = new OrdersDet();
            } else {
                txt_ItemStr.Enabled = false;
                txt_ItemStr.Text = Items.retreiveItemString(odet.theItemId, itemControl.form.DB24.cmd24);
                lbl_ItemId.Text = odet.theItemId;
                txt_ItemStr.Enabled = true;
                txt_Quantity.Text = Math.Abs(odet.Quantity).ToString();
                txt_PriceCal.Text = odet.Price.ToString();
                txt_PriceVal.Text = odet.Col1.ToString();
                txt_Total.Text = Math.Abs(odet.Quantity * odet.Col1).ToString("0.000");
                await LoadItemData.AddItemsTypes24RunTime(itemControl.form, lbl_ItemId.Text, itemControl.form.DB24.cmd24);
            }

            // The row's menu exists only while the row has an item id.
            if (string.IsNullOrWhiteSpace(lbl_ItemId.Text)) {
                LNumMenu.RemoveMenu();
            }else{
                LNumMenu.CreateMenu();
            }
        }
        public OrdersDet GetSubItem() {
            // UnitId is replaced only when unit equivalents are enabled and an item is set, and
            // the lookup result must parse as an int.
            if (StaticVars.EnableItemUnitEquivalent && !string.IsNullOrWhiteSpace(lbl_ItemId.Text)) {
                string UnitId = ItemUnitEquivalent.ItemUnitEquivId(lbl_ItemId.Text, "1", itemControl.form.DB24.cmd24);
                odet.UnitId = int.Parse(UnitId);
            }
            odet.theItemId = lbl_ItemId.Text;
            // The "0" prefix turns empty text into 0 and "5" into "05", but "-2" becomes "0-2",
            // which does not parse and throws.
            odet.Quantity = double.Parse("0" + txt_Quantity.Text);
            odet.Price = double.Parse("0" + txt_PriceCal.Text);
            odet.Col1 = double.Parse("0" + txt_PriceVal.Text);

            // Quantity keeps its sign for Sell and ReturnSell and is negated for every other
            // operation, so 4 is stored as -4.
            if (itemControl.form.opType != OpType.Sell && itemControl.form.opType != OpType.ReturnSell) {
                odet.Quantity *= -1;
            }
            return odet;
        }
        /// <summary>
        /// Enter moves focus on by sending TAB and swallows the key, except in the item box while
        /// the searcher is open.
        /// </summary>
        void txt_ItemString_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                if (sender == txt_ItemStr && SubItemSearcher.IsSearcherActive) {
                    lbl_ItemId.Tag = "1";           //change lbl_ItemId status to "1", indicating that the ItemId is changed by a Keyboard
                    return;
                }
                SendKeys.Send("{TAB}");
                e.SuppressKeyPress = e.Handled = true;
            }
        }
        /// <summary>
        /// After loading, an item id change rebuilds or removes the menu, loads that item's type
        /// data and clears Barcode.
        /// </summary>
        private async void lbl_ItemId_TextChanged(object sender, EventArgs e) {
            if (!Loaded) return;

            if (string.IsNullOrWhiteSpace(lbl_ItemId.Text)) {
                LNumMenu.RemoveMenu();
            }else{
                LNumMenu.CreateMenu();
                await LoadItemData.AddItemsTypes24RunTime(itemControl.form, lbl_ItemId.Text, itemControl.form.DB24.cmd24);
            }
            Barcode.Text = "";
        }
        /// <summary>
        /// Also wired to txt_PriceVal. Total = quantity × PriceVal: 3 × 2.5 gives "7.500". If
        /// parsing fails, the old total stays, but the weight update still runs.
        /// </summary>
        private async void txt_Quantity_TextChanged(object sender, EventArgs e) {
            if (!Loaded) return;
            try {
                this.txt_Total.Text = (double.Parse("0" + txt_Quantity.Text) * double.Parse("0" + txt_PriceVal.Text)).ToString("0.000");
            } catch {   }
            await SubItemFunc.UpdateViewTotalWeight(itemControl);
        }
        /// <summary>
        /// Coloring runs even before Loaded is set, and only the total update waits for it.
        /// </summary>
        private async void txt_Quantity_New_TextChanged(object sender, EventArgs e) {
            
            await SubItemFunc.ColorSubItem(this);

            if (!Loaded) return;
            
            txt_Quantity_TextChanged(sender, e);
        }
        /// <summary>
        /// Returns 0 when the total text cannot be parsed.
        /// </summary>
        public double GetTotal() {
            try {
                return double.Parse("0" + txt_Total.Text);
            } catch { }
            return 0;
        }

        public void SetFocus() {
            txt_ItemStr.Focus();
        }

        async void PP_Resize(object sender, EventArgs e) {
            try {
                // Styling is skipped while the panel has zero width or height.
                if (PP.Width == 0 || PP.Height == 0) return;
                subItemStyle.InitGUI();
            } catch {   }
        }

        /// <summary>
        /// Only swaps the record and does not refresh the boxes.
        /// </summary>
        public async void SetSubItem(OrdersDet odet) => this.odet = odet;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Quantity edits reach the recalculation through txt_Quantity_New_TextChanged, while
        /// PriceVal edits reach it directly. lbl_ItemId and txt_PriceVal are hidden.
        /// </summary>
        public void InitializeComponent() {
            this.PP = new Panel();
            this.lbl_ItemId = new Label();
            this.Barcode = new Label();
            this.LNumber = new Label();
            this.txt_Total = new TextBox();
            this.txt_Quantity = new TextBox();
            this.txt_ItemStr = new TextBox();
            this.txt_PriceVal = new TextBox();
            this.txt_PriceCal = new TextBox();
            this.txt_TotPrice = new TextBox();
            this.PP.SuspendLayout();
            this.SuspendLayout();
            // 
            // PP
            // 
            this.PP.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.PP.BackColor = Color.White;
            this.PP.Controls.Add(this.Barcode);
            this.PP.Controls.Add(this.txt_PriceCal);
            this.PP.Controls.Add(this.lbl_ItemId);
            this.PP.Controls.Add(this.LNumber);
            this.PP.Controls.Add(this.txt_Total);
            this.PP.Controls.Add(this.txt_Quantity);
            this.PP.Controls.Add(this.txt_ItemStr);
            this.PP.Controls.Add(this.txt_PriceVal);
            this.PP.Controls.Add(this.txt_TotPrice);
            this.PP.Location = new Point(0, 0);
            this.PP.Name = "PP";
            this.PP.Size = new Size(806, 29);
            this.PP.TabIndex = 1;
            this.PP.Resize += new EventHandler(this.PP_Resize);
            // 
            // lbl_ItemId
            // 
            this.lbl_ItemId.BorderStyle = BorderStyle.FixedSingle;
            this.lbl_ItemId.Location = new Point(479, 15);
            this.lbl_ItemId.Name = "lbl_ItemId";
            this.lbl_ItemId.Size = new Size(0, 0);
            this.lbl_ItemId.TabIndex = 32;
            this.lbl_ItemId.TextAlign = ContentAlignment.MiddleCenter;
            this.lbl_ItemId.Visible = false;
            this.lbl_ItemId.TextChanged += new EventHandler(this.lbl_ItemId_TextChanged);
            // 
            // Barcode
            // 
            this.Barcode.BorderStyle = BorderStyle.FixedSingle;
            this.Barcode.Location = new Point(406, 0);
            this.Barcode.Name = "Barcode";
            this.Barcode.Size = new Size(87, 20);
            this.Barcode.TabIndex = 31;
            this.Barcode.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LNumber
            // 
            this.LNumber.Anchor = AnchorStyles.Right;
            this.LNumber.BackColor = Color.White;
            this.LNumber.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LNumber.Location = new Point(756, 0);
            this.LNumber.Name = "LNumber";
            this.LNumber.Size = new Size(50, 29);
            this.LNumber.TabIndex = 0;
            this.LNumber.Text = "1";
            this.LNumber.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // txt_Total
            // 
            this.txt_Total.BorderStyle = BorderStyle.FixedSingle;
            this.txt_Total.Enabled = false;
            this.txt_Total.Location = new Point(178, 1);
            this.txt_Total.Name = "txt_Total";
            this.txt_Total.Size = new Size(70, 20);
            this.txt_Total.TabIndex = 28;
            this.txt_Total.Tag = "3";
            this.txt_Total.TextAlign = HorizontalAlignment.Center;
            // 
            // txt_Quantity
            // 
            this.txt_Quantity.BorderStyle = BorderStyle.FixedSingle;
            this.txt_Quantity.Location = new Point(330, 1);
            this.txt_Quantity.Name = "txt_Quantity";
            this.txt_Quantity.Size = new Size(70, 20);
            this.txt_Quantity.TabIndex = 24;
            this.txt_Quantity.Tag = "3";
            this.txt_Quantity.TextAlign = HorizontalAlignment.Center;
            this.txt_Quantity.TextChanged += new EventHandler(this.txt_Quantity_New_TextChanged);
            this.txt_Quantity.KeyDown += new KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // txt_ItemStr
            // 
            this.txt_ItemStr.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.txt_ItemStr.BorderStyle = BorderStyle.FixedSingle;
            this.txt_ItemStr.Location = new Point(499, 1);
            this.txt_ItemStr.Name = "txt_ItemStr";
            this.txt_ItemStr.Size = new Size(251, 20);
            this.txt_ItemStr.TabIndex = 21;
            this.txt_ItemStr.KeyDown += new KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // txt_PriceVal
            // 
            this.txt_PriceVal.Location = new Point(254, 1);
            this.txt_PriceVal.Name = "txt_PriceVal";
            this.txt_PriceVal.Size = new Size(70, 20);
            this.txt_PriceVal.TabIndex = 40;
            this.txt_PriceVal.Tag = "3";
            this.txt_PriceVal.TextAlign = HorizontalAlignment.Center;
            this.txt_PriceVal.Visible = false;
            this.txt_PriceVal.TextChanged += new EventHandler(this.txt_Quantity_TextChanged);
            this.txt_PriceVal.KeyDown += new KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // txt_PriceCal
            // 
            this.txt_PriceCal.BorderStyle = BorderStyle.FixedSingle;
            this.txt_PriceCal.Enabled = false;
            this.txt_PriceCal.Location = new Point(102, 1);
            this.txt_PriceCal.Name = "txt_PriceCal";
            this.txt_PriceCal.Size = new Size(70, 20);
            this.txt_PriceCal.TabIndex = 41;
            this.txt_PriceCal.Tag = "3";
            this.txt_PriceCal.TextAlign = HorizontalAlignment.Center;
            // 
            // txt_TotPrice
            // 
            this.txt_TotPrice.BorderStyle = BorderStyle.FixedSingle;
            this.txt_TotPrice.Enabled = false;
            this.txt_TotPrice.Location = new Point(20, 1);
            this.txt_TotPrice.Name = "txt_TotPrice";
            this.txt_TotPrice.Size = new Size(76, 20);
            this.txt_TotPrice.TabIndex = 41;
            this.txt_TotPrice.Tag = "3";
            this.txt_TotPrice.TextAlign = HorizontalAlignment.Center;
            // 
            // SubItemControl
            // 
            this.Controls.Add(this.PP);
            this.Margin = new Padding(0);
            this.Name = "SubItemControl";
            this.Size = new Size(806, 29);
            this.PP.ResumeLayout(false);
            this.PP.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
