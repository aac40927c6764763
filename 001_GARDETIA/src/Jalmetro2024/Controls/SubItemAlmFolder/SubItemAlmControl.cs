/*
 * Represents one sub-item row of an order as a WinForms control. It loads a saved
 * OrdersDetProfiles record into height, quantity, weight and price boxes, and recalculates total
 * weight and total price as those boxes change. It fetches a picture over HTTP and writes the
 * edited values back into the profile through GetSubItem. The constructor builds the controls,
 * style and menu, then runs LoadSubItem, and only then sets Loaded. While Loaded is false, the
 * TextChanged handlers ignore the text set during loading.
 */
using System.Net;

namespace GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder
{
    public class SubItemAlmControl : UserControl
    {

        #region [ ITEM INFO ]
        

        /// <summary>
        /// The profile record this row edits. LoadSubItem replaces it with a new instance when it
        /// is null or has no sub-item id, and GetSubItem fills this same instance from the UI.
        /// </summary>
        public Classes.OrdersDetProfiles odetprof;

        /// <summary>
        /// Gate for the change handlers; it stays false until the constructor has finished loading.
        /// </summary>
        public bool Loaded = false;

        #endregion

        #region [ FORM INFO ]

        // MAIN UI
        public ItemControl itemControl;
        private SubItemAlmStyle subItemStyle;
        public Classes.A_Searcher SubItemSearcher;

        public SubItemAlmToolStripItemManage LNumMenu;

        #endregion

        #region [ SPECIAL VARS ]
        /// <summary>
        /// Combined with the sub-item id to look up per-parent custom height and weight.
        /// </summary>
        public string ParentItemId = "";
        public Classes.SubItem subitem;
        /// <summary>
        /// Reset to null on every sub-item id change, then passed to getExtraData for the extra
        /// labels.
        /// </summary>
        Classes.SubItemCustom? sitemcustom;
        #endregion

        #region [ CONSTRUCTOR ]
        /// <summary>
        /// i is zero-based, so the colour number starts at 1 for the first row.
        /// </summary>
        public SubItemAlmControl(int i, Panel P2,Classes.OrdersDetProfiles odetprof, ItemControl itemControl,string ParentItemId)
        {
            InitializeComponent();
            this.ParentItemId = ParentItemId;
            this.Anchor= AnchorStyles.Left | AnchorStyles.Right;
            this.itemControl = itemControl;
            this.odetprof = odetprof;
            this.subItemStyle = new SubItemAlmStyle(this);
            this.subItemStyle.InitColorANumber(i+1);

            // Built before LoadSubItem because that method calls CreateMenu or RemoveMenu on it.
            this.LNumMenu = new SubItemAlmToolStripItemManage(this);
            LoadSubItem();

            // Set after loading so that filling the boxes in LoadSubItem does not fire
            // recalculation or id-change logic.
            this.Loaded = true;

            if (this.odetprof.Id != 0)
            {
                
                // For a saved record (nonzero Id), computes the totals once from the loaded boxes
                // and refreshes the parent's total weight.
                txt_Quantity_TextChanged(null, null);
            }


            if (itemControl.form.StopEditingInProduction)
            {
                this.Enabled = false;
            }


        }

        #endregion

        #region [ LOAD SUBITEM ]
        // render a saved item into a SubItemControl 
        private async void LoadSubItem()
        {
            // if no item exists then create new item with Id=0
            if (odetprof == null || String.IsNullOrWhiteSpace(odetprof.SubItemId))
            {

                // A fresh profile; subitem stays null and the boxes keep their designer defaults.
                odetprof = new Classes.OrdersDetProfiles();
            }
            else
            {
                subitem = Classes.SubItem.retreiveSubItem(
                (odetprof.SubItemId),
                    itemControl.form.DB24.cmd24);

                try
                {
                    // B1 shows only the part of the barcode before the first separator. If this
                    // throws, B1 is left as it was.
                    this.B1.Text = subitem.Barcode.Split(new[] { GARDETIA.Global.HelperVars.SEP }, StringSplitOptions.None)[0] ;
                }
                catch { }

                txt_SubItemStr.Enabled = false;
                txt_SubItemStr.Text = Classes.SubItemWords.retreiveSubItemString(subitem.Id, "",itemControl.form.DB24.cmd24);


                // Fires lbl_ItemId_TextChanged, which returns at once because Loaded is still
                // false.
                lbl_SubItemId.Text = (odetprof.SubItemId);
                txt_SubItemStr.Enabled = true;

                txt_Height.Text = odetprof.Height.ToString();
                // GetSubItem stores quantity negated for some operation types, so the absolute
                // value is shown.
                txt_Quantity.Text = Math.Abs(odetprof.Quantity).ToString();
                txt_Weight.Text = subitem.weight.ToString();
                if (odetprof.Price != 0)
                {
                    txt_PriceVal.Text = odetprof.Price.ToString();

                }

                // Total weight is height × quantity × weight, made positive. For example, 6 × -10
                // × 1.5 gives 90.000.
                txt_Total.Text = (Math.Abs(odetprof.Height * odetprof.Quantity * subitem.weight)).ToString("0.000");

                if(odetprof.Price == 0)
                {
                    txt_TotPrice.Text = "0.0";
                }
                else
                {
                    // Parsed back from the boxes just set. For example, a total of 90.000 at price
                    // 2.5 gives 225.000.
                    txt_TotPrice.Text =  (double.Parse(txt_Total.Text) * double.Parse(txt_PriceVal.Text)).ToString("0.000");
                }    

                // Not awaited; the picture is set later, when the download finishes.
                GetImage();

            }

             // update all labels on panel
            await ShowBarcode(); 


            if (string.IsNullOrWhiteSpace(lbl_SubItemId.Text))
            {
                LNumMenu.RemoveMenu();
            }
            else
            {
                LNumMenu.CreateMenu();
            }
        }
        #endregion

        #region [ GET SUBITEM INFO AS PROFILE OBJECT ]
        // ready profile object
        public Classes.OrdersDetProfiles GetSubItem()
        {
            // Prefixing "0" makes an empty box parse as 0, and "12.5" becomes "012.5", which is
            // still 12.5.
            odetprof.SubItemId = lbl_SubItemId.Text;
            odetprof.Height = double.Parse("0" + txt_Height.Text);
            odetprof.Quantity = double.Parse("0" + txt_Quantity.Text);
       
            // Price is kept only when the parent shows the second GUI; otherwise it is saved as 0.
            if (itemControl.SecondGUI)
            {
                odetprof.Price = double.Parse("0" + txt_PriceVal.Text);
            }
            else
            {
                odetprof.Price = 0;
            }
            // For every operation type except Sell and ReturnSell, quantity is stored negative, so
            // 10 becomes -10. LoadSubItem shows the absolute value again.
            if (itemControl.form.opType != Jalmetro2024.Global24.OpType.Sell && itemControl.form.opType != Jalmetro2024.Global24.OpType.ReturnSell)
            {
                odetprof.Quantity = odetprof.Quantity * -1;
            }

            return odetprof;
        }
        #endregion

        #region [ EVENT HANDLERS ]
        /// <summary>
        /// Enter moves focus to the next control by sending TAB. In the sub-item text box with an
        /// active searcher, it only sets lbl_SubItemId.Tag to "1" and leaves the key unsuppressed.
        /// </summary>
        private void txt_ItemString_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (sender == this.txt_SubItemStr && SubItemSearcher.IsSearcherActive)
                {
                    lbl_SubItemId.Tag = "1";
                    return;
                }

                SendKeys.Send("{TAB}");
                e.SuppressKeyPress = e.Handled = true;
            }
        }

        /// <summary>
        /// Runs when the selected sub-item id changes after loading. It updates the menu, clears
        /// the custom data and the B labels, then either resets the row or loads the new sub-item's
        /// values.
        /// </summary>
        private async void lbl_ItemId_TextChanged(object sender, EventArgs e)
        {
            var form = itemControl.form;

            if (!Loaded)
                return;

            if (string.IsNullOrWhiteSpace(lbl_SubItemId.Text))
            {
                LNumMenu.RemoveMenu();
            }
            else
            {
                LNumMenu.CreateMenu();
            }

            sitemcustom = null;
            B1.Text = B2.Text = B4.Text = B3.Text = "";

            if (string.IsNullOrWhiteSpace(lbl_SubItemId.Text))
            {
                // An empty row gets a striped background by row number: odd numbers such as 3 are
                // pale blue, even ones white.
                if (int.Parse(LNumber.Text) % 2 != 0)
                    Style.ControlsStyle.PanelBackground(
                        PP,
                        (int)GARDETIA.InputPopUP.KeyPad.ColorANumber.PaleBlue
                        );
                else
                    Style.ControlsStyle.PanelBackground(
                        PP,
                        (int)GARDETIA.InputPopUP.KeyPad.ColorANumber.White
                        );

                await SubItemAlmFunc.UpdateViewTotalWeight(itemControl);
                return;
            }

            subitem = Classes.SubItem.retreiveSubItem(
                lbl_SubItemId.Text,
                itemControl.form.DB24.cmd24);

            sitemcustom = Classes.SubItemCustom.retreiveSubItem(
                ParentItemId, lbl_SubItemId.Text,
                   form.DB24.cmd24);


            // Writing txt_Height or txt_Weight fires txt_Quantity_TextChanged, so the totals are
            // recalculated from the new values.
            if (subitem != null || sitemcustom != null)
            {
                // A per-parent custom value wins when it is nonzero or when there is no base
                // sub-item. Otherwise the base sub-item value is used.
                txt_Height.Text = (sitemcustom != null && (sitemcustom.height != 0 || subitem == null))
                    ? sitemcustom.height.ToString()
                    : subitem.height.ToString();

                txt_Weight.Text = (sitemcustom != null && (sitemcustom.weight != 0 || subitem == null))
                    ? sitemcustom.weight.ToString()
                    : subitem.weight.ToString();

                GetImage();
            }

            await ShowBarcode(); // update all labels inpanel
            await SubItemAlmFunc.ColorSubItem(this);

        }
        /// <summary>
        /// Shared TextChanged handler for the height, weight and price boxes, and reached from
        /// quantity through txt_Quantity_New_TextChanged. For example, quantity 4, weight 1.25 and
        /// height 6 give 30.000, and price 2 gives 60.000. A price that fails to parse counts as 0.
        /// </summary>
        private async void txt_Quantity_TextChanged(object sender, EventArgs e)
        {
            if (!Loaded)
                return;

            try
            {
                txt_Total.Text = (
                   double.Parse("0" + txt_Quantity.Text) *
                   double.Parse("0" + txt_Weight.Text) *
                   double.Parse("0" + txt_Height.Text))
                   .ToString("0.000");

                double price;
                double.TryParse(txt_PriceVal.Text, out price);
                double pday;
                double.TryParse(txt_Total.Text, out pday);
                txt_TotPrice.Text = (price * pday)
                    .ToString("0.000");
            }
            catch { }

            // Refreshes the parent's total weight after every recalculation, even if parsing
            // threw.
            await SubItemAlmFunc.UpdateViewTotalWeight(itemControl);

        }
        private async void txt_Quantity_New_TextChanged(object sender, EventArgs e)
        {

            // The colouring runs even before Loaded is set; only the recalculation is gated.
            await SubItemAlmFunc.ColorSubItem(this);
            if (!Loaded)
                return;

            txt_Quantity_TextChanged(sender, e);


        }
        #endregion

        #region [ GETTING DATA FUNCTIONS ]
        /// <summary>
        /// Reads the displayed total weight, and returns 0 when the box cannot be parsed.
        /// </summary>
        public double GetTotalWeight()
        {
            try
            {
                return double.Parse("0" + txt_Total.Text);
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// Same as GetTotalWeight, but for the total price box.
        /// </summary>
        public double GetTotal()
        {
            try
            {
                return double.Parse("0" + txt_TotPrice.Text);
            }
            catch { }
            return 0;
        }
        #endregion

        #region [ FUNCTION , SET FOCUS INTITIAL COMPONENT ]
        public void SetFocus()
        {
            txt_SubItemStr.Focus();
        }
        #endregion

        #region [  SHOW WORDS ]

        /// <summary>
        /// Builds the picture URL from the files host, port, directory prefix and sub-item id. The
        /// blocking GetResponse runs on the thread pool, and any failure leaves Pic_img unchanged.
        /// </summary>
        async Task GetImage()
        {
            if (subitem == null || subitem.Id == "")
                return;
            Uri myUri;
            if (Uri.TryCreate($"http://{Classes.Database.GlobalVars.filesHost}:{GARDETIA.Global.Vars.HTTPPORT}/Profil{GARDETIA.Global.Vars.DirPrefix}/{subitem.Id}.png", UriKind.Absolute, out myUri))
            {
                WebRequest request = WebRequest.Create(myUri);

                try
                {
                    // code for get response
                    using (WebResponse response = await Task.Run(() => request.GetResponse()))
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            // Copied into a seekable MemoryStream, which is not disposed because
                            // Image.FromStream needs its stream for the image's lifetime.
                            var buffer = new MemoryStream();
                            await stream.CopyToAsync(buffer);
                            buffer.Position = 0;
                            Pic_img.Image = System.Drawing.Image.FromStream(buffer);
                        }
                    }
                }
                catch (Exception )
                {


                }
            }
        }

        /// <summary>
        /// Re-lays out the row, then writes each value from getExtraData into the control on PP
        /// whose name is the key.
        /// </summary>
        public async Task ShowBarcode()
        {
            
            subItemStyle.InitGUI();
            var data = SubItemAlmFunc.getExtraData(itemControl.form, subitem, sitemcustom);
            foreach (var item in data)
            {
                PP.Controls[item.Key].Text = item.Value;
            }
           
        }
        #endregion

        #region [ GUI CONTROL ]
        // Turn off /On second item Gui
        public async Task SwitchGUI()
        {

            // Only reruns the style layout, which reads the current GUI mode.
            subItemStyle.InitGUI();
      
        }
        #endregion

        #region [ UPDATE GUI STYLE ORDERING ONE TIME ]
        private  async void PP_Resize(object sender, EventArgs e)
        {
            try
            {
                // A zero-sized panel is skipped, and layout errors during resizing are swallowed.
                if (PP.Width == 0 || PP.Height == 0)
                    return;

                subItemStyle.InitGUI();
            }
            catch { }

        }
        #endregion


        #region [ RESET CONTROL WITH OTPROFDET ]
        /// <summary>
        /// Only swaps the profile object; the boxes are not reloaded from it.
        /// </summary>
        public async void SetProfSubItem(Classes.OrdersDetProfiles prof)
        {
            this.odetprof = prof;
        }
        #endregion

        #region [ COMPONENT DESIGNER ]
        public System.ComponentModel.IContainer components;
        public System.Windows.Forms.Panel PP;
        public System.Windows.Forms.Label lbl_SubItemId;
        public System.Windows.Forms.Label B1;
        public System.Windows.Forms.PictureBox Pic_img;
        public System.Windows.Forms.TextBox txt_Height;
        public System.Windows.Forms.Label LNumber;
        public System.Windows.Forms.TextBox txt_Total;
        public System.Windows.Forms.TextBox txt_Weight;
        public System.Windows.Forms.TextBox txt_Quantity;
        public System.Windows.Forms.TextBox txt_SubItemStr;
        public System.Windows.Forms.Label B4;
        public System.Windows.Forms.Label B3;
        public System.Windows.Forms.Label B2;
        public System.Windows.Forms.Label L1;
        public System.Windows.Forms.Label L2;
        public System.Windows.Forms.Label L3;
        public System.Windows.Forms.Label L4;
        public System.Windows.Forms.TextBox txt_PriceVal;
        public System.Windows.Forms.TextBox txt_TotPrice;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a single 806×29 row panel. The price boxes, L1–L4, B2–B4 and the id label start
        /// hidden, and the Enter and recalculation handlers are wired here.
        /// </summary>
        public void InitializeComponent()
        {
            this.PP = new System.Windows.Forms.Panel();
            this.txt_TotPrice = new System.Windows.Forms.TextBox();
            this.txt_PriceVal = new System.Windows.Forms.TextBox();
            this.L1 = new System.Windows.Forms.Label();
            this.L2 = new System.Windows.Forms.Label();
            this.L3 = new System.Windows.Forms.Label();
            this.L4 = new System.Windows.Forms.Label();
            this.B4 = new System.Windows.Forms.Label();
            this.B3 = new System.Windows.Forms.Label();
            this.B2 = new System.Windows.Forms.Label();
            this.lbl_SubItemId = new System.Windows.Forms.Label();
            this.B1 = new System.Windows.Forms.Label();
            this.Pic_img = new System.Windows.Forms.PictureBox();
            this.txt_Height = new System.Windows.Forms.TextBox();
            this.LNumber = new System.Windows.Forms.Label();
            this.txt_Total = new System.Windows.Forms.TextBox();
            this.txt_Weight = new System.Windows.Forms.TextBox();
            this.txt_Quantity = new System.Windows.Forms.TextBox();
            this.txt_SubItemStr = new System.Windows.Forms.TextBox();
            this.PP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pic_img)).BeginInit();
            this.SuspendLayout();
            // 
            // PP
            // 
            this.PP.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PP.BackColor = System.Drawing.Color.White;
            this.PP.Controls.Add(this.txt_TotPrice);
            this.PP.Controls.Add(this.txt_PriceVal);
            this.PP.Controls.Add(this.L1);
            this.PP.Controls.Add(this.L2);
            this.PP.Controls.Add(this.L3);
            this.PP.Controls.Add(this.L4);
            this.PP.Controls.Add(this.B4);
            this.PP.Controls.Add(this.B3);
            this.PP.Controls.Add(this.B2);
            this.PP.Controls.Add(this.lbl_SubItemId);
            this.PP.Controls.Add(this.B1);
            this.PP.Controls.Add(this.Pic_img);
            this.PP.Controls.Add(this.txt_Height);
            this.PP.Controls.Add(this.LNumber);
            this.PP.Controls.Add(this.txt_Total);
            this.PP.Controls.Add(this.txt_Weight);
            this.PP.Controls.Add(this.txt_Quantity);
            this.PP.Controls.Add(this.txt_SubItemStr);
            this.PP.Location = new System.Drawing.Point(0, 0);
            this.PP.Name = "PP";
            this.PP.Size = new System.Drawing.Size(806, 29);
            this.PP.TabIndex = 1;
            this.PP.Resize += new System.EventHandler(this.PP_Resize);
            // 
            // txt_TotPrice
            // 
            this.txt_TotPrice.Enabled = false;
            this.txt_TotPrice.Location = new System.Drawing.Point(40, 9);
            this.txt_TotPrice.Name = "txt_TotPrice";
            this.txt_TotPrice.Size = new System.Drawing.Size(57, 20);
            this.txt_TotPrice.TabIndex = 41;
            this.txt_TotPrice.TabStop = false;
            this.txt_TotPrice.Tag = "3";
            this.txt_TotPrice.Text = "0.0";
            this.txt_TotPrice.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_TotPrice.Visible = false;
            // 
            // txt_PriceVal
            // 
            this.txt_PriceVal.Location = new System.Drawing.Point(103, 9);
            this.txt_PriceVal.Name = "txt_PriceVal";
            this.txt_PriceVal.Size = new System.Drawing.Size(45, 20);
            this.txt_PriceVal.TabIndex = 40;
            this.txt_PriceVal.Tag = "3";
            this.txt_PriceVal.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_PriceVal.Visible = false;
            this.txt_PriceVal.TextChanged += new System.EventHandler(this.txt_Quantity_TextChanged);
            this.txt_PriceVal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // L1
            // 
            this.L1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.L1.Location = new System.Drawing.Point(377, 4);
            this.L1.Name = "L1";
            this.L1.Size = new System.Drawing.Size(80, 20);
            this.L1.TabIndex = 39;
            this.L1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.L1.Visible = false;
            // 
            // L2
            // 
            this.L2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.L2.Location = new System.Drawing.Point(386, 4);
            this.L2.Name = "L2";
            this.L2.Size = new System.Drawing.Size(80, 20);
            this.L2.TabIndex = 38;
            this.L2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.L2.Visible = false;
            // 
            // L3
            // 
            this.L3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.L3.Location = new System.Drawing.Point(386, 4);
            this.L3.Name = "L3";
            this.L3.Size = new System.Drawing.Size(80, 20);
            this.L3.TabIndex = 37;
            this.L3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.L3.Visible = false;
            // 
            // L4
            // 
            this.L4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.L4.Location = new System.Drawing.Point(362, 5);
            this.L4.Name = "L4";
            this.L4.Size = new System.Drawing.Size(107, 20);
            this.L4.TabIndex = 36;
            this.L4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.L4.Visible = false;
            // 
            // B4
            // 
            this.B4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.B4.Location = new System.Drawing.Point(399, 0);
            this.B4.Name = "B4";
            this.B4.Size = new System.Drawing.Size(80, 20);
            this.B4.TabIndex = 35;
            this.B4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.B4.Visible = false;
            // 
            // B3
            // 
            this.B3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.B3.Location = new System.Drawing.Point(408, 0);
            this.B3.Name = "B3";
            this.B3.Size = new System.Drawing.Size(80, 20);
            this.B3.TabIndex = 34;
            this.B3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.B3.Visible = false;
            // 
            // B2
            // 
            this.B2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.B2.Location = new System.Drawing.Point(408, 0);
            this.B2.Name = "B2";
            this.B2.Size = new System.Drawing.Size(80, 20);
            this.B2.TabIndex = 33;
            this.B2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.B2.Visible = false;
            // 
            // lbl_SubItemId
            // 
            this.lbl_SubItemId.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbl_SubItemId.Location = new System.Drawing.Point(20, 2);
            this.lbl_SubItemId.Name = "lbl_SubItemId";
            this.lbl_SubItemId.Size = new System.Drawing.Size(14, 20);
            this.lbl_SubItemId.TabIndex = 32;
            this.lbl_SubItemId.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_SubItemId.Visible = false;
            this.lbl_SubItemId.TextChanged += new System.EventHandler(this.lbl_ItemId_TextChanged);
            // 
            // B1
            // 
            this.B1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.B1.Location = new System.Drawing.Point(362, 0);
            this.B1.Name = "B1";
            this.B1.Size = new System.Drawing.Size(107, 20);
            this.B1.TabIndex = 31;
            this.B1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Pic_img
            // 
            this.Pic_img.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Pic_img.Location = new System.Drawing.Point(329, 2);
            this.Pic_img.Name = "Pic_img";
            this.Pic_img.Size = new System.Drawing.Size(33, 26);
            this.Pic_img.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Pic_img.TabIndex = 30;
            this.Pic_img.TabStop = false;
            // 
            // txt_Height
            // 
            this.txt_Height.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_Height.Location = new System.Drawing.Point(167, 1);
            this.txt_Height.Name = "txt_Height";
            this.txt_Height.Size = new System.Drawing.Size(80, 20);
            this.txt_Height.TabIndex = 29;
            this.txt_Height.Tag = "3";
            this.txt_Height.TextChanged += new System.EventHandler(this.txt_Quantity_TextChanged);
            this.txt_Height.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // LNumber
            // 
            this.LNumber.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.LNumber.BackColor = System.Drawing.Color.White;
            this.LNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LNumber.Location = new System.Drawing.Point(756, 0);
            this.LNumber.Name = "LNumber";
            this.LNumber.Size = new System.Drawing.Size(50, 29);
            this.LNumber.TabIndex = 0;
            this.LNumber.Text = "1";
            this.LNumber.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txt_Total
            // 
            this.txt_Total.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_Total.Enabled = false;
            this.txt_Total.Location = new System.Drawing.Point(5, 1);
            this.txt_Total.Name = "txt_Total";
            this.txt_Total.Size = new System.Drawing.Size(80, 20);
            this.txt_Total.TabIndex = 28;
            this.txt_Total.Tag = "3";
            // 
            // txt_Weight
            // 
            this.txt_Weight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_Weight.Enabled = false;
            this.txt_Weight.Location = new System.Drawing.Point(86, 1);
            this.txt_Weight.Name = "txt_Weight";
            this.txt_Weight.Size = new System.Drawing.Size(80, 20);
            this.txt_Weight.TabIndex = 26;
            this.txt_Weight.Tag = "3";
            this.txt_Weight.TextChanged += new System.EventHandler(this.txt_Quantity_TextChanged);
            // 
            // txt_Quantity
            // 
            this.txt_Quantity.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_Quantity.Location = new System.Drawing.Point(248, 1);
            this.txt_Quantity.Name = "txt_Quantity";
            this.txt_Quantity.Size = new System.Drawing.Size(80, 20);
            this.txt_Quantity.TabIndex = 24;
            this.txt_Quantity.Tag = "3";
            this.txt_Quantity.TextChanged += new System.EventHandler(this.txt_Quantity_New_TextChanged);
            this.txt_Quantity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // txt_SubItemStr
            // 
            this.txt_SubItemStr.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txt_SubItemStr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_SubItemStr.Location = new System.Drawing.Point(485, 1);
            this.txt_SubItemStr.Name = "txt_SubItemStr";
            this.txt_SubItemStr.Size = new System.Drawing.Size(265, 20);
            this.txt_SubItemStr.TabIndex = 21;
            this.txt_SubItemStr.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_ItemString_KeyDown);
            // 
            // SubItemControl
            // 
            this.Controls.Add(this.PP);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SubItemControl";
            this.Size = new System.Drawing.Size(806, 29);
            this.PP.ResumeLayout(false);
            this.PP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pic_img)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
