/*
 * Shows a borderless popup with order and stock quantities for the item chosen in an ItemControl,
 * whose item id, colour, size, store and database command drive every query. The constructor
 * styles the panels, fills all quantity boxes through LoadOrderData, then starts GetImage to fetch
 * the item picture. Order quantities go into P_DetOrder boxes, whose shared TextChanged handler
 * keeps the buy and sell totals current. Free stock is read per store for the selected colour and
 * for all colours, and the other-store figures are derived as total minus current. Clicking most
 * labels and boxes closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GARDETIA.Global;
using GARDETIA.Style;
using GARDETIA.Jalmetro2024.Controls;
using GARDETIA.Jalmetro2024.Global24;
using System.Data.Common;

namespace GARDETIA.Jalmetro2024.Helper24
{
    public class ItemQuantity : Form
    {
        /// <summary>
        /// Set once in the constructor and read by every query, by the image URL and by the click
        /// handler.
        /// </summary>
        private ItemControl itemControl;
        private System.ComponentModel.IContainer components = null;
        private Panel PP;
        private Label L_QuanInOBuy;
        private Label L_Total1;
        private Label L_NotReserved;
        private Label L_Reserved;
        private Label L_QuanInOSell;
        private TextBox txt_Buy1;
        private TextBox txt_SellTotal;
        private TextBox txt_BuyTotal;
        private TextBox txt_Sell0;
        private TextBox txt_Buy0;
        private TextBox txt_Sell1;
        private Label label7;
        private TextBox txt_CurrentStoreSelected;
        private Label L_QuantityInCurrStore;
        public Label txt_ItemName;
        private Label label1;
        private TextBox txt_OtherStoreSelected;
        private Label L_QuantityInOtherStore;
        private TextBox txt_TotalStoreSelected;
        private Label LTotal1;
        private Panel PPOrder;
        private Panel P_DetAll;
        private Panel P_DetOrder;
        private Label txt_ColorAll;
        private TextBox txt_TotalStore;
        private TextBox txt_OtherStore;
        private TextBox txt_CurrentStore;
        private Label txt_ColorSelected;
        public PictureBox Pic_img;

        public ItemQuantity(ItemControl itemControl)
        {
            InitializeComponent();
            this.itemControl = itemControl;
            ControlsStyle.PanelBackground(PP, 1, 4);
            // Both close paths shown here also set Cancel, so the caller never sees another result
            // from this form.
            DialogResult = DialogResult.Cancel;
            
            txt_ItemName.BackColor = ControlsStyle.getColor(2, 0);
            txt_ItemName.Text = Functions.getLangStr("ItemName", "") + ": " + itemControl.txt_ItemString.Text;
            
            PPOrder.Visible = true;
            ControlsStyle.PanelBackground(PPOrder, 1, 4);
            LoadOrderData();
            // The image request runs in the background and sets the picture when it finishes.
            GetImage();
        }
        /// <summary>
        /// Returns without a request when the item id is empty. The blocking GetResponse runs on a
        /// pool thread. Any failure (bad URL, no file, unreadable image) is swallowed, leaving the
        /// picture empty and its cursor at Default.
        /// </summary>
        private async System.Threading.Tasks.Task GetImage()
        {
            if (itemControl.txt_ItemString.lbl_ItemId.Text == "") return;
            

            Uri imageUrl;
            if (Uri.TryCreate($@"http://{Classes.Database.GlobalVars.filesHost}:{Vars.HTTPPORT}/Items{Vars.DirPrefix}/{itemControl.txt_ItemString.lbl_ItemId.Text}_0.png", UriKind.Absolute, out imageUrl))
            {
                var request = System.Net.WebRequest.Create(imageUrl);

                try
                {
                    using (var response = await System.Threading.Tasks.Task.Run(() => request.GetResponse()))
                    using (var stream = response.GetResponseStream())
                    {
                        // Image.FromStream needs its stream to stay open for the image's lifetime,
                        // but the response stream is disposed when the using block ends, so the
                        // bytes are copied first and the position is rewound from the end.
                        var buffer = new System.IO.MemoryStream();
                        await stream.CopyToAsync(buffer);
                        buffer.Position = 0;
                        Image image = Image.FromStream(buffer);
                        UpdateImage(image);
                        return;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Marshals to the UI thread when called from another thread. The Hand cursor marks the
        /// picture as clickable once an image exists.
        /// </summary>
        private void UpdateImage(Image image)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    Pic_img.Image = image;
                    Pic_img.Cursor = Cursors.Hand;
                }));
            }
            else
            {
                Pic_img.Image = image;
                Pic_img.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Has no await, so it runs to completion inside the constructor. An empty Color or Size
        /// string is passed on as the query filter for that attribute.
        /// </summary>
        private async void LoadOrderData()
        {

            StaticVars.TranslateGUI(this);

            string Color = "";

            if (itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].Color == GARDETIA.Global.Enums.Color.Color)
            {
                Color = itemControl.cmb_Color.SelectedValue == null ? "" : itemControl.cmb_Color.SelectedValue.ToString();

                txt_ItemName.Text += " - اللون: " + Color;
                L_QuanInOBuy.Text += " (" + Color + ")";
                L_QuanInOSell.Text += " (" + Color + ")";

                txt_ColorAll.Text = "جميع الألوان";
                txt_ColorSelected.Text = Color == null ? "" : Color;
                txt_ColorAll.Visible = txt_CurrentStore.Visible = txt_OtherStore.Visible = txt_TotalStore.Visible = true;
            }

            string Size = "";

            if (itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].Size == GARDETIA.Global.Enums.Size.Size)
            {
                Size = itemControl.txt_Size.Text;

                txt_ItemName.Text += " - النمر: " + Size;
                L_QuanInOBuy.Text += " (" + Size + ")";
                L_QuanInOSell.Text += " (" + Size + ")";
            }
            // When no order status rows exist, the reserved and not-reserved columns are hidden
            // and each total box is stretched to cover them: 0x130 + 0x59 − 0x76 = 393 − 118 = 275
            // pixels.
            bool priceCalculatedOnOrder = Classes.OrderStatus.CountInDB(itemControl.form.DB24.cmd24) > 0;

            if (priceCalculatedOnOrder == false)
            {
                L_Reserved.Visible = L_NotReserved.Visible = txt_Buy0.Visible = txt_Sell0.Visible = txt_Buy1.Visible = txt_Sell1.Visible = false;
                txt_SellTotal.Width = L_Total1.Width = txt_BuyTotal.Width = txt_Buy0.Right - txt_BuyTotal.Left;
            }

            // Order forms pass an empty store, so quantities cover all stores. Each key must match
            // a box named "txt_" + key in P_DetOrder, or the lookup returns null and the
            // assignment throws. Values are shown as absolute numbers. Each assignment fires
            // txt_Buy1_TextChanged, so the totals refresh.
            foreach (var k in Classes.OrdersDet.GetQuantity24(itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.formType == FormType.Order ? "" : itemControl.form.lbl_StoreId.Text, Color, Size, "", "", priceCalculatedOnOrder, itemControl.form.DB24.cmd24))
            {
                P_DetOrder.Controls["txt_" + k.Key].Text = Math.Abs(k.Value).ToString();
            }
            
            // These four calls cross current store versus all stores ("") with selected colour
            // versus all colours (""). Size is kept in every call.
            txt_CurrentStoreSelected.Text = Classes.InvoicesDet.FreeQuantityItem24(itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.lbl_StoreId.Text, Color, Size, "", "", itemControl.form.DB24.cmd24).ToString();
            txt_TotalStoreSelected.Text = Classes.InvoicesDet.FreeQuantityItem24(itemControl.txt_ItemString.lbl_ItemId.Text, "", Color, Size, "", "", itemControl.form.DB24.cmd24).ToString();

            txt_CurrentStore.Text = Classes.InvoicesDet.FreeQuantityItem24(itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.lbl_StoreId.Text, "", Size, "", "", itemControl.form.DB24.cmd24).ToString();
            txt_TotalStore.Text = Classes.InvoicesDet.FreeQuantityItem24(itemControl.txt_ItemString.lbl_ItemId.Text, "", "", Size, "", "", itemControl.form.DB24.cmd24).ToString();

            // Example: a total of 12 and a current store of 5 show 7 in other stores.
            txt_OtherStoreSelected.Text = (double.Parse(txt_TotalStoreSelected.Text) - double.Parse(txt_CurrentStoreSelected.Text)).ToString();
            txt_OtherStore.Text = (double.Parse(txt_TotalStore.Text) - double.Parse(txt_CurrentStore.Text)).ToString();
        }

        private void btn_Back_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Shared by the Buy0, Buy1, Sell0 and Sell1 boxes, so both totals are recomputed on any
        /// change. A failed TryParse leaves 0, so a blank box adds nothing: Buy0 3 and Buy1 2 give
        /// 5.
        /// </summary>
        private void txt_Buy1_TextChanged(object sender, EventArgs e)
        {
            double.TryParse(txt_Buy0.Text, out double buy0);

            double.TryParse(txt_Buy1.Text, out double buy1);

            txt_BuyTotal.Text = (buy0 + buy1).ToString();

            double.TryParse(txt_Sell0.Text, out double sell0);

            double.TryParse(txt_Sell1.Text, out double sell1);

            txt_SellTotal.Text = (sell0 + sell1).ToString();
        }

        /// <summary>
        /// Opens the same URL through the shell. It runs even when no image was loaded, and errors
        /// are ignored.
        /// </summary>
        private void Pic_img_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo($@"http://{Classes.Database.GlobalVars.filesHost}:{Vars.HTTPPORT}/Items{Vars.DirPrefix}/{itemControl.txt_ItemString.lbl_ItemId.Text}_0.png") { UseShellExecute = true });
            }
            catch { }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Most labels and read-only boxes have their Click wired to btn_Back_Click, so they
        /// dismiss the popup. The P_DetOrder box names are the lookup targets for the GetQuantity24
        /// keys.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemQuantity));
            this.PP = new Panel();
            this.txt_ItemName = new Label();
            this.PPOrder = new Panel();
            this.P_DetAll = new Panel();
            this.txt_ColorAll = new Label();
            this.txt_TotalStore = new TextBox();
            this.txt_OtherStore = new TextBox();
            this.txt_CurrentStore = new TextBox();
            this.txt_ColorSelected = new Label();
            this.txt_TotalStoreSelected = new TextBox();
            this.LTotal1 = new Label();
            this.txt_OtherStoreSelected = new TextBox();
            this.label7 = new Label();
            this.L_QuantityInOtherStore = new Label();
            this.L_QuantityInCurrStore = new Label();
            this.txt_CurrentStoreSelected = new TextBox();
            this.P_DetOrder = new Panel();
            this.Pic_img = new PictureBox();
            this.label1 = new Label();
            this.L_NotReserved = new Label();
            this.txt_SellTotal = new TextBox();
            this.txt_BuyTotal = new TextBox();
            this.L_Reserved = new Label();
            this.txt_Sell0 = new TextBox();
            this.txt_Buy0 = new TextBox();
            this.txt_Sell1 = new TextBox();
            this.txt_Buy1 = new TextBox();
            this.L_Total1 = new Label();
            this.L_QuanInOBuy = new Label();
            this.L_QuanInOSell = new Label();
            this.PP.SuspendLayout();
            this.PPOrder.SuspendLayout();
            this.P_DetAll.SuspendLayout();
            this.P_DetOrder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.Pic_img)).BeginInit();
            base.SuspendLayout();
            this.PP.BackColor = Color.Green;
            this.PP.BorderStyle = BorderStyle.FixedSingle;
            this.PP.Controls.Add(this.txt_ItemName);
            this.PP.Controls.Add(this.PPOrder);
            this.PP.Dock = DockStyle.Fill;
            this.PP.Location = new Point(0, 0);
            this.PP.Name = "PP";
            this.PP.RightToLeft = RightToLeft.Yes;
            this.PP.Size = new Size(0x254, 0x115);
            this.PP.TabIndex = 0;
            this.PP.Click += new EventHandler(this.btn_Back_Click);
            this.txt_ItemName.Cursor = Cursors.Hand;
            this.txt_ItemName.Dock = DockStyle.Top;
            this.txt_ItemName.ForeColor = Color.White;
            this.txt_ItemName.Location = new Point(0, 0);
            this.txt_ItemName.Name = "txt_ItemName";
            this.txt_ItemName.Size = new Size(0x252, 0x1F);
            this.txt_ItemName.TabIndex = 0x15;
            this.txt_ItemName.Text = "اسم الصنف";
            this.txt_ItemName.TextAlign = ContentAlignment.MiddleLeft;
            this.txt_ItemName.Click += new EventHandler(this.btn_Back_Click);
            this.PPOrder.BackColor = Color.MediumSeaGreen;
            this.PPOrder.Controls.Add(this.P_DetAll);
            this.PPOrder.Controls.Add(this.P_DetOrder);
            this.PPOrder.Location = new Point(-1, 30);
            this.PPOrder.Name = "PPOrder";
            this.PPOrder.Size = new Size(0x254, 0xF5);
            this.PPOrder.TabIndex = 28;
            this.P_DetAll.Controls.Add(this.txt_ColorAll);
            this.P_DetAll.Controls.Add(this.txt_TotalStore);
            this.P_DetAll.Controls.Add(this.txt_OtherStore);
            this.P_DetAll.Controls.Add(this.txt_CurrentStore);
            this.P_DetAll.Controls.Add(this.txt_ColorSelected);
            this.P_DetAll.Controls.Add(this.txt_TotalStoreSelected);
            this.P_DetAll.Controls.Add(this.LTotal1);
            this.P_DetAll.Controls.Add(this.txt_OtherStoreSelected);
            this.P_DetAll.Controls.Add(this.label7);
            this.P_DetAll.Controls.Add(this.L_QuantityInOtherStore);
            this.P_DetAll.Controls.Add(this.L_QuantityInCurrStore);
            this.P_DetAll.Controls.Add(this.txt_CurrentStoreSelected);
            this.P_DetAll.Location = new Point(0, 0x71);
            this.P_DetAll.Name = "P_DetAll";
            this.P_DetAll.Size = new Size(0x254, 0x85);
            this.P_DetAll.TabIndex = 0x1c;
            this.txt_ColorAll.AccessibleDescription = "";
            this.txt_ColorAll.ForeColor = Color.White;
            this.txt_ColorAll.Location = new Point(0x76, 10);
            this.txt_ColorAll.Name = "txt_ColorAll";
            this.txt_ColorAll.Size = new Size(0x59, 0x14);
            this.txt_ColorAll.TabIndex = 0x1f;
            this.txt_ColorAll.TextAlign = ContentAlignment.MiddleCenter;
            this.txt_ColorAll.Visible = false;
            this.txt_TotalStore.Location = new Point(0x76, 0x61);
            this.txt_TotalStore.Name = "txt_TotalStore";
            this.txt_TotalStore.ReadOnly = true;
            this.txt_TotalStore.Size = new Size(0x59, 20);
            this.txt_TotalStore.TabIndex = 30;
            this.txt_TotalStore.TabStop = false;
            this.txt_TotalStore.Text = "0.0";
            this.txt_TotalStore.TextAlign = HorizontalAlignment.Center;
            this.txt_TotalStore.Visible = false;
            this.txt_OtherStore.Location = new Point(0x76, 0x42);
            this.txt_OtherStore.Name = "txt_OtherStore";
            this.txt_OtherStore.ReadOnly = true;
            this.txt_OtherStore.Size = new Size(0x59, 20);
            this.txt_OtherStore.TabIndex = 0x1d;
            this.txt_OtherStore.TabStop = false;
            this.txt_OtherStore.Text = "0.0";
            this.txt_OtherStore.TextAlign = HorizontalAlignment.Center;
            this.txt_OtherStore.Visible = false;
            this.txt_CurrentStore.Location = new Point(0x76, 0x23);
            this.txt_CurrentStore.Name = "txt_CurrentStore";
            this.txt_CurrentStore.ReadOnly = true;
            this.txt_CurrentStore.Size = new Size(0x59, 20);
            this.txt_CurrentStore.TabIndex = 0x1c;
            this.txt_CurrentStore.TabStop = false;
            this.txt_CurrentStore.Text = "0.0";
            this.txt_CurrentStore.TextAlign = HorizontalAlignment.Center;
            this.txt_CurrentStore.Visible = false;
            this.txt_ColorSelected.AccessibleDescription = "";
            this.txt_ColorSelected.ForeColor = Color.White;
            this.txt_ColorSelected.Location = new Point(0xD3, 10);
            this.txt_ColorSelected.Name = "txt_ColorSelected";
            this.txt_ColorSelected.Size = new Size(0xB6, 20);
            this.txt_ColorSelected.TabIndex = 0x1b;
            this.txt_ColorSelected.TextAlign = ContentAlignment.MiddleCenter;
            this.txt_TotalStoreSelected.Location = new Point(0xD3, 0x61);
            this.txt_TotalStoreSelected.Name = "txt_TotalStoreSelected";
            this.txt_TotalStoreSelected.ReadOnly = true;
            this.txt_TotalStoreSelected.Size = new Size(0xB6, 20);
            this.txt_TotalStoreSelected.TabIndex = 0x1a;
            this.txt_TotalStoreSelected.TabStop = false;
            this.txt_TotalStoreSelected.Text = "0.0";
            this.txt_TotalStoreSelected.TextAlign = HorizontalAlignment.Center;
            this.txt_TotalStoreSelected.Click += new EventHandler(this.btn_Back_Click);
            this.LTotal1.AccessibleDescription = "Total1";
            this.LTotal1.ForeColor = Color.White;
            this.LTotal1.Location = new Point(0x18B, 0x61);
            this.LTotal1.Name = "LTotal1";
            this.LTotal1.Size = new Size(200, 20);
            this.LTotal1.TabIndex = 0x19;
            this.LTotal1.Text = "المجموع";
            this.LTotal1.TextAlign = ContentAlignment.MiddleLeft;
            this.LTotal1.Click += new EventHandler(this.btn_Back_Click);
            this.txt_OtherStoreSelected.Location = new Point(0xD3, 0x42);
            this.txt_OtherStoreSelected.Name = "txt_OtherStoreSelected";
            this.txt_OtherStoreSelected.ReadOnly = true;
            this.txt_OtherStoreSelected.Size = new Size(0xB6, 20);
            this.txt_OtherStoreSelected.TabIndex = 0x18;
            this.txt_OtherStoreSelected.TabStop = false;
            this.txt_OtherStoreSelected.Text = "0.0";
            this.txt_OtherStoreSelected.TextAlign = HorizontalAlignment.Center;
            this.txt_OtherStoreSelected.Click += new EventHandler(this.btn_Back_Click);
            this.label7.BackColor = Color.White;
            this.label7.Location = new Point(1, 1);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x254, 2);
            this.label7.TabIndex = 15;
            this.label7.TextAlign = ContentAlignment.MiddleCenter;
            this.label7.Click += new EventHandler(this.btn_Back_Click);
            this.L_QuantityInOtherStore.AccessibleDescription = "QuantityInOtherStore";
            this.L_QuantityInOtherStore.ForeColor = Color.White;
            this.L_QuantityInOtherStore.Location = new Point(0x18B, 0x42);
            this.L_QuantityInOtherStore.Name = "L_QuantityInOtherStore";
            this.L_QuantityInOtherStore.Size = new Size(200, 20);
            this.L_QuantityInOtherStore.TabIndex = 0x17;
            this.L_QuantityInOtherStore.Text = "الكمية في المخازن الأخرى";
            L_QuantityInOtherStore.TextAlign = ContentAlignment.MiddleLeft;
            this.L_QuantityInOtherStore.Click += new EventHandler(this.btn_Back_Click);
            this.L_QuantityInCurrStore.AccessibleDescription = "QuantityInCurrStore";
            this.L_QuantityInCurrStore.ForeColor = Color.White;
            this.L_QuantityInCurrStore.Location = new Point(0x18B, 0x23);
            this.L_QuantityInCurrStore.Name = "L_QuantityInCurrStore";
            this.L_QuantityInCurrStore.Size = new Size(200, 20);
            this.L_QuantityInCurrStore.TabIndex = 0x13;
            this.L_QuantityInCurrStore.Text = "الكمية في المخزن الحالي";
            L_QuantityInCurrStore.TextAlign = ContentAlignment.MiddleLeft;
            this.L_QuantityInCurrStore.Click += new EventHandler(this.btn_Back_Click);
            this.txt_CurrentStoreSelected.Location = new Point(0xD3, 0x23);
            this.txt_CurrentStoreSelected.Name = "txt_CurrentStoreSelected";
            this.txt_CurrentStoreSelected.ReadOnly = true;
            this.txt_CurrentStoreSelected.Size = new Size(0xB6, 20);
            this.txt_CurrentStoreSelected.TabIndex = 20;
            this.txt_CurrentStoreSelected.TabStop = false;
            this.txt_CurrentStoreSelected.Text = "0.0";
            this.txt_CurrentStoreSelected.TextAlign = HorizontalAlignment.Center;
            this.txt_CurrentStoreSelected.Click += new EventHandler(this.btn_Back_Click);
            this.P_DetOrder.Controls.Add(this.Pic_img);
            this.P_DetOrder.Controls.Add(this.label1);
            this.P_DetOrder.Controls.Add(this.L_NotReserved);
            this.P_DetOrder.Controls.Add(this.txt_SellTotal);
            this.P_DetOrder.Controls.Add(this.txt_BuyTotal);
            this.P_DetOrder.Controls.Add(this.L_Reserved);
            this.P_DetOrder.Controls.Add(this.txt_Sell0);
            this.P_DetOrder.Controls.Add(this.txt_Buy0);
            this.P_DetOrder.Controls.Add(this.txt_Sell1);
            this.P_DetOrder.Controls.Add(this.txt_Buy1);
            this.P_DetOrder.Controls.Add(this.L_Total1);
            this.P_DetOrder.Controls.Add(this.L_QuanInOBuy);
            this.P_DetOrder.Controls.Add(this.L_QuanInOSell);
            this.P_DetOrder.Location = new Point(0, 0);
            this.P_DetOrder.Name = "P_DetOrder";
            this.P_DetOrder.Size = new Size(0x254, 110);
            this.P_DetOrder.TabIndex = 0x1b;
            this.Pic_img.Cursor = Cursors.Default;
            this.Pic_img.Location = new Point(10, 20);
            this.Pic_img.Name = "Pic_img";
            this.Pic_img.Size = new Size(100, 84);
            this.Pic_img.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Pic_img.TabIndex = 0x1f;
            this.Pic_img.TabStop = false;
            this.Pic_img.Click += new EventHandler(this.Pic_img_Click);
            this.label1.BackColor = Color.White;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x254, 2);
            this.label1.TabIndex = 0x16;
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.label1.Click += new EventHandler(this.btn_Back_Click);
            this.L_NotReserved.AccessibleDescription = "NotReserved";
            this.L_NotReserved.ForeColor = Color.White;
            this.L_NotReserved.Location = new Point(0x130, 13);
            this.L_NotReserved.Name = "L_NotReserved";
            this.L_NotReserved.Size = new Size(0x59, 0x17);
            this.L_NotReserved.TabIndex = 5;
            this.L_NotReserved.Text = "غير محجوز";
            L_NotReserved.TextAlign = ContentAlignment.MiddleCenter;
            this.L_NotReserved.Click += new EventHandler(this.btn_Back_Click);
            this.txt_SellTotal.Location = new Point(0x76, 0x4f);
            this.txt_SellTotal.Name = "txt_SellTotal";
            this.txt_SellTotal.ReadOnly = true;
            this.txt_SellTotal.Size = new Size(0x59, 20);
            this.txt_SellTotal.TabIndex = 13;
            this.txt_SellTotal.TabStop = false;
            this.txt_SellTotal.Text = "0.0";
            this.txt_SellTotal.TextAlign = HorizontalAlignment.Center;
            this.txt_SellTotal.Click += new EventHandler(this.btn_Back_Click);
            this.txt_BuyTotal.Location = new Point(0x76, 0x2b);
            this.txt_BuyTotal.Name = "txt_BuyTotal";
            this.txt_BuyTotal.ReadOnly = true;
            this.txt_BuyTotal.Size = new Size(0x59, 20);
            this.txt_BuyTotal.TabIndex = 12;
            this.txt_BuyTotal.TabStop = false;
            this.txt_BuyTotal.Text = "0.0";
            this.txt_BuyTotal.TextAlign = HorizontalAlignment.Center;
            this.txt_BuyTotal.Click += new EventHandler(this.btn_Back_Click);
            this.L_Reserved.AccessibleDescription = "Reserved";
            this.L_Reserved.ForeColor = Color.White;
            this.L_Reserved.Location = new Point(211, 13);
            this.L_Reserved.Name = "L_Reserved";
            this.L_Reserved.Size = new Size(0x59, 0x17);
            this.L_Reserved.TabIndex = 4;
            this.L_Reserved.Text = "محجوز";
            L_Reserved.TextAlign = ContentAlignment.MiddleCenter;
            this.L_Reserved.Click += new EventHandler(this.btn_Back_Click);
            this.txt_Sell0.Location = new Point(0x130, 0x4f);
            this.txt_Sell0.Name = "txt_Sell0";
            this.txt_Sell0.ReadOnly = true;
            this.txt_Sell0.Size = new Size(0x59, 20);
            this.txt_Sell0.TabIndex = 11;
            this.txt_Sell0.TabStop = false;
            this.txt_Sell0.Text = "0.0";
            this.txt_Sell0.TextAlign = HorizontalAlignment.Center;
            this.txt_Sell0.Click += new EventHandler(this.btn_Back_Click);
            this.txt_Sell0.TextChanged += new EventHandler(this.txt_Buy1_TextChanged);
            this.txt_Buy0.Location = new Point(0x130, 0x2b);
            this.txt_Buy0.Name = "txt_Buy0";
            this.txt_Buy0.ReadOnly = true;
            this.txt_Buy0.Size = new Size(0x59, 20);
            this.txt_Buy0.TabIndex = 10;
            this.txt_Buy0.TabStop = false;
            this.txt_Buy0.Text = "0.0";
            this.txt_Buy0.TextAlign = HorizontalAlignment.Center;
            this.txt_Buy0.Click += new EventHandler(this.btn_Back_Click);
            this.txt_Buy0.TextChanged += new EventHandler(this.txt_Buy1_TextChanged);
            this.txt_Sell1.Location = new Point(211, 0x4f);
            this.txt_Sell1.Name = "txt_Sell1";
            this.txt_Sell1.ReadOnly = true;
            this.txt_Sell1.Size = new Size(0x59, 20);
            this.txt_Sell1.TabIndex = 9;
            this.txt_Sell1.TabStop = false;
            this.txt_Sell1.Text = "0.0";
            this.txt_Sell1.TextAlign = HorizontalAlignment.Center;
            this.txt_Sell1.Click += new EventHandler(this.btn_Back_Click);
            this.txt_Sell1.TextChanged += new EventHandler(this.txt_Buy1_TextChanged);
            this.txt_Buy1.Location = new Point(211, 0x2b);
            this.txt_Buy1.Name = "txt_Buy1";
            this.txt_Buy1.ReadOnly = true;
            this.txt_Buy1.Size = new Size(0x59, 20);
            this.txt_Buy1.TabIndex = 8;
            this.txt_Buy1.TabStop = false;
            this.txt_Buy1.Text = "0.0";
            this.txt_Buy1.TextAlign = HorizontalAlignment.Center;
            this.txt_Buy1.Click += new EventHandler(this.btn_Back_Click);
            this.txt_Buy1.TextChanged += new EventHandler(this.txt_Buy1_TextChanged);
            this.L_Total1.AccessibleDescription = "Total1";
            this.L_Total1.ForeColor = Color.White;
            this.L_Total1.Location = new Point(0x76, 13);
            this.L_Total1.Name = "L_Total1";
            this.L_Total1.Size = new Size(0x59, 0x17);
            this.L_Total1.TabIndex = 6;
            this.L_Total1.Text = "المجموع";
            L_Total1.TextAlign = ContentAlignment.MiddleCenter;
            this.L_Total1.Click += new EventHandler(this.btn_Back_Click);
            this.L_QuanInOBuy.AccessibleDescription = "QuanInOBuy";
            this.L_QuanInOBuy.ForeColor = Color.White;
            this.L_QuanInOBuy.Location = new Point(0x18B, 0x29);
            this.L_QuanInOBuy.Name = "L_QuanInOBuy";
            this.L_QuanInOBuy.Size = new Size(200, 0x17);
            this.L_QuanInOBuy.TabIndex = 2;
            this.L_QuanInOBuy.Text = "الكمية طلبيات الشراء";
            L_QuanInOBuy.TextAlign = ContentAlignment.MiddleLeft;
            this.L_QuanInOBuy.Click += new EventHandler(this.btn_Back_Click);
            this.L_QuanInOSell.AccessibleDescription = "QuanInOSell";
            this.L_QuanInOSell.ForeColor = Color.White;
            this.L_QuanInOSell.Location = new Point(0x18B, 0x4d);
            this.L_QuanInOSell.Name = "L_QuanInOSell";
            this.L_QuanInOSell.Size = new Size(200, 0x17);
            this.L_QuanInOSell.TabIndex = 3;
            this.L_QuanInOSell.Text = "الكمية طلبيات البيع";
            L_QuanInOSell.TextAlign = ContentAlignment.MiddleLeft;
            this.L_QuanInOSell.Click += new EventHandler(this.btn_Back_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x254, 0x115);
            base.ControlBox = false;
            base.Controls.Add(this.PP);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = ((Icon) (resources.GetObject("$this.Icon")));
            base.KeyPreview = true;
            base.Name = "ItemQuantity";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "الكميات";
            this.PP.ResumeLayout(false);
            this.PPOrder.ResumeLayout(false);
            this.P_DetAll.ResumeLayout(false);
            this.P_DetAll.PerformLayout();
            this.P_DetOrder.ResumeLayout(false);
            this.P_DetOrder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.Pic_img)).EndInit();
            base.ResumeLayout(false);
        }
    }
}
