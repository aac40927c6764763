namespace GARDETIA
{
    partial class POSFORM
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        public System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Panel P_ItemAll;
        public System.Windows.Forms.Panel PUP;
        public System.Windows.Forms.Panel PP;
        public System.Windows.Forms.Panel P1;
        #region  Controls 
        public System.Windows.Forms.Panel P_Total;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txt_TAmount;
        public System.Windows.Forms.Label L_AccountName;
        public System.Windows.Forms.TextBox txt_AccountString;
        public System.Windows.Forms.DateTimePicker txt_Date;
        public System.Windows.Forms.Label L_Date;
        public System.Windows.Forms.Label L_CurrVal;
        public System.Windows.Forms.TextBox txt_Curr2;
        public System.Windows.Forms.Label L_Currency;
        public System.Windows.Forms.TextBox txt_Curr1;
        public System.Windows.Forms.TableLayoutPanel Buttons_tableLayoutPanel;
        public System.Windows.Forms.Panel P_Buttons;
        public System.Windows.Forms.PictureBox Scroll_D;

        #endregion
        public System.Windows.Forms.PictureBox Scroll_U;
        public System.Windows.Forms.Panel PAll;
        public System.Windows.Forms.Label LineLabel;
        public System.Windows.Forms.Label lbl_AccId;
        public System.Windows.Forms.TextBox txt_Barcode;
        public System.Windows.Forms.Label lblBarCodeItemId;
        public System.Windows.Forms.Button SAVECLK;
        public System.Windows.Forms.Panel P2;
        public System.Windows.Forms.Panel P_TaxDisc;
        public System.Windows.Forms.FlowLayoutPanel P_Disc;
        public System.Windows.Forms.Label L_DiscountType;
        public System.Windows.Forms.ComboBox cmb_DiscType;
        public System.Windows.Forms.Label L_DiscTitle;
        public System.Windows.Forms.Label L_DiscountValue;
        public System.Windows.Forms.TextBox txt_DiscValue;
        public System.Windows.Forms.Label L_AccDiscount;
        public System.Windows.Forms.TextBox txt_DiscAcc;
        public System.Windows.Forms.Label L_TaxType;
        public System.Windows.Forms.ComboBox cmb_TaxType;
        public System.Windows.Forms.Label L_TaxTitle;
        public System.Windows.Forms.Label L_TaxValue;
        public System.Windows.Forms.TextBox txt_TaxValue;
        public System.Windows.Forms.Label L_TaxAcc;
        public System.Windows.Forms.TextBox txt_TaxAcc;
        public System.Windows.Forms.Panel PImages;
        public System.Windows.Forms.Button btn_AddImage;
        private System.Windows.Forms.Button btnOpenImages;
        public System.Windows.Forms.Button btnDeleteSelectedImage;
        public System.Windows.Forms.Panel P_Accounts;
        public System.Windows.Forms.Label L_NoteNotAppear;
        public System.Windows.Forms.TextBox txt_NoteInVis;
        public System.Windows.Forms.TextBox txt_Note;
        public System.Windows.Forms.Label L_NoteAppear;
        public System.Windows.Forms.Label lbl_BuyAccId;
        public System.Windows.Forms.TextBox txt_BuyAccount;
        public System.Windows.Forms.Label L_BuyAccount;
        public System.Windows.Forms.Label lbl_SellAccId;
        public System.Windows.Forms.TextBox txt_SellAcc;
        public System.Windows.Forms.Label L_SellAccount;
        public System.Windows.Forms.Panel P_IncommingAcc;
        public System.Windows.Forms.Panel P_SellAcc;
        public System.Windows.Forms.Panel P_BuyAcc;
        public System.Windows.Forms.Panel P_StoreAcc;
        public System.Windows.Forms.Panel P_Store;
        public System.Windows.Forms.Panel P_CostAcc;
        public System.Windows.Forms.Label L_RSellAcc;
        public System.Windows.Forms.TextBox txt_RSellAccount;
        public System.Windows.Forms.Label lbl_RSellAccId;
        public System.Windows.Forms.Label lbl_RBuyAccId;
        public System.Windows.Forms.Label L_RBuyAcc;
        public System.Windows.Forms.TextBox txt_RBuyAcc;
        public System.Windows.Forms.TextBox txt_ManualId;
        public System.Windows.Forms.Label L_ManualId;
        public System.Windows.Forms.Label lbl_StoreId;
        public System.Windows.Forms.TextBox txt_StoreStr;
        public System.Windows.Forms.Label L_Store;
        public System.Windows.Forms.Label lbl_StoreAccId;
        public System.Windows.Forms.TextBox txt_StoreAcc;
        public System.Windows.Forms.Label L_StoreAcc;
        public System.Windows.Forms.Label lbl_SellIncomeAcc;
        public System.Windows.Forms.TextBox txt_SellIncomeAcc;
        public System.Windows.Forms.Label L_SellIncomming;
        public System.Windows.Forms.TextBox txt_CostAcc;
        public System.Windows.Forms.Label L_CostAccount;
        public System.Windows.Forms.FlowLayoutPanel P_Tax;
        public System.Windows.Forms.Label lbl_Curr1;
        public System.Windows.Forms.FlowLayoutPanel flow_StoreAcc;
        public System.Windows.Forms.FlowLayoutPanel flow_IncommeCost;
        public System.Windows.Forms.Label lbl_CostBuyId;
        public System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        public System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        public System.Windows.Forms.Panel P_RSellAcc;
        public System.Windows.Forms.Label lbl_Project;
        public System.Windows.Forms.Label L_Project;
        public System.Windows.Forms.TextBox txt_Project;
        public System.Windows.Forms.Panel P_RBuyAcc;
        public System.Windows.Forms.Panel PLoading;
        public System.Windows.Forms.PictureBox pictureBox1;
        public System.Windows.Forms.Label LWait;
        public System.Windows.Forms.Label L_BarcodeSearch;
        public System.Windows.Forms.Label lbl_Barcode;
        public System.Windows.Forms.Label lbl_AccTax;
        public System.Windows.Forms.Label lbl_AccDisc;
        public System.Windows.Forms.ListView lvImages;
        public System.Windows.Forms.ListView lv_files;
        #region F2
        public System.Windows.Forms.Button btn_Print;
        public System.Windows.Forms.Button btn_Save;
        #endregion
        public System.Windows.Forms.Label LLL;
        public System.Windows.Forms.Panel P_ItemsChooser;
        public System.Windows.Forms.FlowLayoutPanel Items_flowPanel;
        public System.Windows.Forms.DataGridView dgv_Items;
        public System.Windows.Forms.Button btn_CloseItems;
        public System.Windows.Forms.Button btn_SaveItem;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(POSFORM));
            PP = new System.Windows.Forms.Panel();
            P_ItemsChooser = new System.Windows.Forms.Panel();
            btn_CloseItems = new System.Windows.Forms.Button();
            btn_SaveItem = new System.Windows.Forms.Button();
            dgv_Items = new System.Windows.Forms.DataGridView();
            Items_flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            LLL = new System.Windows.Forms.Label();
            P_Buttons = new System.Windows.Forms.Panel();
            Buttons_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            PUP = new System.Windows.Forms.Panel();
            btn_Print = new System.Windows.Forms.Button();
            btn_Save = new System.Windows.Forms.Button();
            P_Total = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            txt_TAmount = new System.Windows.Forms.TextBox();
            P1 = new System.Windows.Forms.Panel();
            L_AccountName = new System.Windows.Forms.Label();
            lbl_Barcode = new System.Windows.Forms.Label();
            L_BarcodeSearch = new System.Windows.Forms.Label();
            lblBarCodeItemId = new System.Windows.Forms.Label();
            lbl_AccId = new System.Windows.Forms.Label();
            txt_Date = new System.Windows.Forms.DateTimePicker();
            L_Date = new System.Windows.Forms.Label();
            txt_AccountString = new System.Windows.Forms.TextBox();
            txt_Barcode = new System.Windows.Forms.TextBox();
            P2 = new System.Windows.Forms.Panel();
            P_ItemAll = new System.Windows.Forms.Panel();
            LineLabel = new System.Windows.Forms.Label();
            Scroll_D = new System.Windows.Forms.PictureBox();
            Scroll_U = new System.Windows.Forms.PictureBox();
            PAll = new System.Windows.Forms.Panel();
            P_TaxDisc = new System.Windows.Forms.Panel();
            P_Tax = new System.Windows.Forms.FlowLayoutPanel();
            L_TaxType = new System.Windows.Forms.Label();
            cmb_TaxType = new System.Windows.Forms.ComboBox();
            L_TaxTitle = new System.Windows.Forms.Label();
            L_TaxValue = new System.Windows.Forms.Label();
            txt_TaxValue = new System.Windows.Forms.TextBox();
            L_TaxAcc = new System.Windows.Forms.Label();
            txt_TaxAcc = new System.Windows.Forms.TextBox();
            lbl_AccTax = new System.Windows.Forms.Label();
            P_Disc = new System.Windows.Forms.FlowLayoutPanel();
            L_DiscountType = new System.Windows.Forms.Label();
            cmb_DiscType = new System.Windows.Forms.ComboBox();
            L_DiscTitle = new System.Windows.Forms.Label();
            L_DiscountValue = new System.Windows.Forms.Label();
            txt_DiscValue = new System.Windows.Forms.TextBox();
            L_AccDiscount = new System.Windows.Forms.Label();
            txt_DiscAcc = new System.Windows.Forms.TextBox();
            lbl_AccDisc = new System.Windows.Forms.Label();
            PImages = new System.Windows.Forms.Panel();
            btn_AddImage = new System.Windows.Forms.Button();
            btnOpenImages = new System.Windows.Forms.Button();
            btnDeleteSelectedImage = new System.Windows.Forms.Button();
            lvImages = new System.Windows.Forms.ListView();
            lv_files = new System.Windows.Forms.ListView();
            P_Accounts = new System.Windows.Forms.Panel();
            lbl_Project = new System.Windows.Forms.Label();
            L_Project = new System.Windows.Forms.Label();
            L_NoteNotAppear = new System.Windows.Forms.Label();
            txt_NoteInVis = new System.Windows.Forms.TextBox();
            txt_Project = new System.Windows.Forms.TextBox();
            txt_Note = new System.Windows.Forms.TextBox();
            L_NoteAppear = new System.Windows.Forms.Label();
            txt_ManualId = new System.Windows.Forms.TextBox();
            L_CurrVal = new System.Windows.Forms.Label();
            L_ManualId = new System.Windows.Forms.Label();
            txt_Curr2 = new System.Windows.Forms.TextBox();
            L_Currency = new System.Windows.Forms.Label();
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            P_Store = new System.Windows.Forms.Panel();
            L_Store = new System.Windows.Forms.Label();
            txt_StoreStr = new System.Windows.Forms.TextBox();
            lbl_StoreId = new System.Windows.Forms.Label();
            P_RSellAcc = new System.Windows.Forms.Panel();
            L_RSellAcc = new System.Windows.Forms.Label();
            txt_RSellAccount = new System.Windows.Forms.TextBox();
            lbl_RSellAccId = new System.Windows.Forms.Label();
            P_BuyAcc = new System.Windows.Forms.Panel();
            L_BuyAccount = new System.Windows.Forms.Label();
            txt_BuyAccount = new System.Windows.Forms.TextBox();
            lbl_BuyAccId = new System.Windows.Forms.Label();
            flow_StoreAcc = new System.Windows.Forms.FlowLayoutPanel();
            P_StoreAcc = new System.Windows.Forms.Panel();
            lbl_StoreAccId = new System.Windows.Forms.Label();
            L_StoreAcc = new System.Windows.Forms.Label();
            txt_StoreAcc = new System.Windows.Forms.TextBox();
            txt_Curr1 = new System.Windows.Forms.TextBox();
            flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            P_RBuyAcc = new System.Windows.Forms.Panel();
            L_RBuyAcc = new System.Windows.Forms.Label();
            lbl_RBuyAccId = new System.Windows.Forms.Label();
            txt_RBuyAcc = new System.Windows.Forms.TextBox();
            P_SellAcc = new System.Windows.Forms.Panel();
            L_SellAccount = new System.Windows.Forms.Label();
            lbl_SellAccId = new System.Windows.Forms.Label();
            txt_SellAcc = new System.Windows.Forms.TextBox();
            flow_IncommeCost = new System.Windows.Forms.FlowLayoutPanel();
            P_IncommingAcc = new System.Windows.Forms.Panel();
            lbl_SellIncomeAcc = new System.Windows.Forms.Label();
            L_SellIncomming = new System.Windows.Forms.Label();
            txt_SellIncomeAcc = new System.Windows.Forms.TextBox();
            P_CostAcc = new System.Windows.Forms.Panel();
            lbl_CostBuyId = new System.Windows.Forms.Label();
            L_CostAccount = new System.Windows.Forms.Label();
            txt_CostAcc = new System.Windows.Forms.TextBox();
            lbl_Curr1 = new System.Windows.Forms.Label();
            SAVECLK = new System.Windows.Forms.Button();
            PLoading = new System.Windows.Forms.Panel();
            LWait = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            PP.SuspendLayout();
            P_ItemsChooser.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgv_Items).BeginInit();
            P_Buttons.SuspendLayout();
            PUP.SuspendLayout();
            P_Total.SuspendLayout();
            P1.SuspendLayout();
            P2.SuspendLayout();
            P_ItemAll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)Scroll_D).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Scroll_U).BeginInit();
            P_TaxDisc.SuspendLayout();
            P_Tax.SuspendLayout();
            P_Disc.SuspendLayout();
            PImages.SuspendLayout();
            P_Accounts.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            P_Store.SuspendLayout();
            P_RSellAcc.SuspendLayout();
            P_BuyAcc.SuspendLayout();
            flow_StoreAcc.SuspendLayout();
            P_StoreAcc.SuspendLayout();
            flowLayoutPanel2.SuspendLayout();
            P_RBuyAcc.SuspendLayout();
            P_SellAcc.SuspendLayout();
            flow_IncommeCost.SuspendLayout();
            P_IncommingAcc.SuspendLayout();
            P_CostAcc.SuspendLayout();
            PLoading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // PP
            // 
            PP.BackColor = System.Drawing.Color.White;
            PP.Controls.Add(P_ItemsChooser);
            PP.Controls.Add(LLL);
            PP.Controls.Add(P_Buttons);
            PP.Controls.Add(PUP);
            PP.Controls.Add(P2);
            PP.Controls.Add(SAVECLK);
            PP.Controls.Add(PLoading);
            PP.Dock = System.Windows.Forms.DockStyle.Fill;
            PP.Location = new System.Drawing.Point(0, 0);
            PP.Name = "PP";
            PP.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            PP.Size = new System.Drawing.Size(1187, 698);
            PP.TabIndex = 0;
            PP.Paint += PP_Paint;
            // 
            // P_ItemsChooser
            // 
            P_ItemsChooser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_ItemsChooser.Controls.Add(btn_CloseItems);
            P_ItemsChooser.Controls.Add(btn_SaveItem);
            P_ItemsChooser.Controls.Add(dgv_Items);
            P_ItemsChooser.Controls.Add(Items_flowPanel);
            P_ItemsChooser.Location = new System.Drawing.Point(20, 20);
            P_ItemsChooser.Name = "P_ItemsChooser";
            P_ItemsChooser.Size = new System.Drawing.Size(1147, 658);
            P_ItemsChooser.TabIndex = 10;
            P_ItemsChooser.Visible = false;
            // 
            // btn_CloseItems
            // 
            btn_CloseItems.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btn_CloseItems.Cursor = System.Windows.Forms.Cursors.Hand;
            btn_CloseItems.FlatAppearance.BorderSize = 2;
            btn_CloseItems.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_CloseItems.Location = new System.Drawing.Point(263, 538);
            btn_CloseItems.Name = "btn_CloseItems";
            btn_CloseItems.Size = new System.Drawing.Size(120, 100);
            btn_CloseItems.TabIndex = 1;
            btn_CloseItems.Text = "Close";
            btn_CloseItems.UseVisualStyleBackColor = true;
            // 
            // btn_SaveItem
            // 
            btn_SaveItem.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btn_SaveItem.Cursor = System.Windows.Forms.Cursors.Hand;
            btn_SaveItem.FlatAppearance.BorderSize = 2;
            btn_SaveItem.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_SaveItem.Location = new System.Drawing.Point(21, 538);
            btn_SaveItem.Name = "btn_SaveItem";
            btn_SaveItem.Size = new System.Drawing.Size(120, 100);
            btn_SaveItem.TabIndex = 0;
            btn_SaveItem.Text = "Save";
            btn_SaveItem.UseVisualStyleBackColor = true;
            // 
            // dgv_Items
            // 
            dgv_Items.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            dgv_Items.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_Items.Location = new System.Drawing.Point(21, 20);
            dgv_Items.Name = "dgv_Items";
            dgv_Items.RowHeadersWidth = 51;
            dgv_Items.Size = new System.Drawing.Size(362, 512);
            dgv_Items.TabIndex = 0;
            // 
            // Items_flowPanel
            // 
            Items_flowPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            Items_flowPanel.Location = new System.Drawing.Point(389, 20);
            Items_flowPanel.Name = "Items_flowPanel";
            Items_flowPanel.Size = new System.Drawing.Size(738, 618);
            Items_flowPanel.TabIndex = 0;
            // 
            // LLL
            // 
            LLL.Location = new System.Drawing.Point(357, 0);
            LLL.Name = "LLL";
            LLL.Size = new System.Drawing.Size(236, 25);
            LLL.TabIndex = 9;
            LLL.Text = "فاتورة بيع";
            LLL.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // P_Buttons
            // 
            P_Buttons.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            P_Buttons.Controls.Add(Buttons_tableLayoutPanel);
            P_Buttons.Location = new System.Drawing.Point(640, 20);
            P_Buttons.Name = "P_Buttons";
            P_Buttons.Size = new System.Drawing.Size(527, 658);
            P_Buttons.TabIndex = 2;
            // 
            // Buttons_tableLayoutPanel
            // 
            Buttons_tableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            Buttons_tableLayoutPanel.ColumnCount = 2;
            Buttons_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Buttons_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Buttons_tableLayoutPanel.Location = new System.Drawing.Point(16, 14);
            Buttons_tableLayoutPanel.Name = "Buttons_tableLayoutPanel";
            Buttons_tableLayoutPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            Buttons_tableLayoutPanel.RowCount = 2;
            Buttons_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Buttons_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Buttons_tableLayoutPanel.Size = new System.Drawing.Size(498, 627);
            Buttons_tableLayoutPanel.TabIndex = 0;
            // 
            // PUP
            // 
            PUP.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            PUP.Controls.Add(btn_Print);
            PUP.Controls.Add(btn_Save);
            PUP.Controls.Add(P_Total);
            PUP.Controls.Add(P1);
            PUP.Location = new System.Drawing.Point(20, 20);
            PUP.Name = "PUP";
            PUP.Size = new System.Drawing.Size(1147, 100);
            PUP.TabIndex = 0;
            // 
            // btn_Print
            // 
            btn_Print.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btn_Print.BackColor = System.Drawing.Color.Transparent;
            btn_Print.Cursor = System.Windows.Forms.Cursors.Hand;
            btn_Print.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            btn_Print.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            btn_Print.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_Print.Location = new System.Drawing.Point(926, 12);
            btn_Print.Name = "btn_Print";
            btn_Print.Size = new System.Drawing.Size(92, 71);
            btn_Print.TabIndex = 8;
            btn_Print.Text = "طباعة";
            btn_Print.UseVisualStyleBackColor = false;
            btn_Print.Visible = false;
            // 
            // btn_Save
            // 
            btn_Save.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btn_Save.BackColor = System.Drawing.Color.Transparent;
            btn_Save.Cursor = System.Windows.Forms.Cursors.Hand;
            btn_Save.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            btn_Save.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            btn_Save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_Save.Location = new System.Drawing.Point(1042, 12);
            btn_Save.Name = "btn_Save";
            btn_Save.Size = new System.Drawing.Size(92, 71);
            btn_Save.TabIndex = 7;
            btn_Save.Text = "حفظ";
            btn_Save.UseVisualStyleBackColor = false;
            btn_Save.Visible = false;
            // 
            // P_Total
            // 
            P_Total.Controls.Add(label1);
            P_Total.Controls.Add(txt_TAmount);
            P_Total.Location = new System.Drawing.Point(0, 0);
            P_Total.Name = "P_Total";
            P_Total.Size = new System.Drawing.Size(166, 100);
            P_Total.TabIndex = 2;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(21, 17);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(125, 25);
            label1.TabIndex = 1;
            label1.Text = "صافي المبلغ";
            label1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // txt_TAmount
            // 
            txt_TAmount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_TAmount.Enabled = false;
            txt_TAmount.Location = new System.Drawing.Point(21, 45);
            txt_TAmount.Name = "txt_TAmount";
            txt_TAmount.Size = new System.Drawing.Size(125, 27);
            txt_TAmount.TabIndex = 0;
            txt_TAmount.Tag = "1";
            txt_TAmount.Text = "0.0";
            txt_TAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // P1
            // 
            P1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P1.Controls.Add(L_AccountName);
            P1.Controls.Add(lbl_Barcode);
            P1.Controls.Add(L_BarcodeSearch);
            P1.Controls.Add(lblBarCodeItemId);
            P1.Controls.Add(lbl_AccId);
            P1.Controls.Add(txt_Date);
            P1.Controls.Add(L_Date);
            P1.Controls.Add(txt_AccountString);
            P1.Controls.Add(txt_Barcode);
            P1.Location = new System.Drawing.Point(175, 0);
            P1.Name = "P1";
            P1.Size = new System.Drawing.Size(439, 100);
            P1.TabIndex = 1;
            P1.Paint += P1_Paint;
            // 
            // L_AccountName
            // 
            L_AccountName.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_AccountName.Location = new System.Drawing.Point(160, 23);
            L_AccountName.Name = "L_AccountName";
            L_AccountName.Size = new System.Drawing.Size(124, 25);
            L_AccountName.TabIndex = 3;
            L_AccountName.Text = "اسم الحساب";
            L_AccountName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lbl_Barcode
            // 
            lbl_Barcode.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_Barcode.Location = new System.Drawing.Point(290, 79);
            lbl_Barcode.Name = "lbl_Barcode";
            lbl_Barcode.Size = new System.Drawing.Size(139, 19);
            lbl_Barcode.TabIndex = 15;
            lbl_Barcode.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            lbl_Barcode.Visible = false;
            // 
            // L_BarcodeSearch
            // 
            L_BarcodeSearch.AccessibleDescription = "BarcodeSearch";
            L_BarcodeSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            L_BarcodeSearch.Location = new System.Drawing.Point(290, 23);
            L_BarcodeSearch.Name = "L_BarcodeSearch";
            L_BarcodeSearch.Size = new System.Drawing.Size(141, 25);
            L_BarcodeSearch.TabIndex = 14;
            L_BarcodeSearch.Text = "بحث";
            L_BarcodeSearch.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            L_BarcodeSearch.Visible = false;
            // 
            // lblBarCodeItemId
            // 
            lblBarCodeItemId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lblBarCodeItemId.Location = new System.Drawing.Point(214, 79);
            lblBarCodeItemId.Name = "lblBarCodeItemId";
            lblBarCodeItemId.Size = new System.Drawing.Size(139, 19);
            lblBarCodeItemId.TabIndex = 12;
            lblBarCodeItemId.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            lblBarCodeItemId.Visible = false;
            // 
            // lbl_AccId
            // 
            lbl_AccId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_AccId.Location = new System.Drawing.Point(161, 23);
            lbl_AccId.Name = "lbl_AccId";
            lbl_AccId.Size = new System.Drawing.Size(62, 25);
            lbl_AccId.TabIndex = 10;
            lbl_AccId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // txt_Date
            // 
            txt_Date.CustomFormat = "tt mm:hh       yyyy-MM-dd";
            txt_Date.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            txt_Date.Location = new System.Drawing.Point(8, 51);
            txt_Date.Name = "txt_Date";
            txt_Date.Size = new System.Drawing.Size(148, 27);
            txt_Date.TabIndex = 9;
            // 
            // L_Date
            // 
            L_Date.Location = new System.Drawing.Point(8, 23);
            L_Date.Name = "L_Date";
            L_Date.Size = new System.Drawing.Size(148, 25);
            L_Date.TabIndex = 8;
            L_Date.Text = "التاريخ";
            L_Date.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_AccountString
            // 
            txt_AccountString.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_AccountString.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_AccountString.Location = new System.Drawing.Point(162, 51);
            txt_AccountString.Name = "txt_AccountString";
            txt_AccountString.Size = new System.Drawing.Size(122, 27);
            txt_AccountString.TabIndex = 2;
            txt_AccountString.Tag = "";
            // 
            // txt_Barcode
            // 
            txt_Barcode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            txt_Barcode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_Barcode.Location = new System.Drawing.Point(287, 51);
            txt_Barcode.Name = "txt_Barcode";
            txt_Barcode.Size = new System.Drawing.Size(144, 27);
            txt_Barcode.TabIndex = 11;
            txt_Barcode.Tag = "";
            txt_Barcode.Visible = false;
            // 
            // P2
            // 
            P2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P2.Controls.Add(P_ItemAll);
            P2.Controls.Add(P_TaxDisc);
            P2.Controls.Add(PImages);
            P2.Controls.Add(P_Accounts);
            P2.Location = new System.Drawing.Point(20, 130);
            P2.Name = "P2";
            P2.Size = new System.Drawing.Size(614, 548);
            P2.TabIndex = 4;
            // 
            // P_ItemAll
            // 
            P_ItemAll.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_ItemAll.Controls.Add(LineLabel);
            P_ItemAll.Controls.Add(Scroll_D);
            P_ItemAll.Controls.Add(Scroll_U);
            P_ItemAll.Controls.Add(PAll);
            P_ItemAll.Location = new System.Drawing.Point(0, 61);
            P_ItemAll.Name = "P_ItemAll";
            P_ItemAll.Size = new System.Drawing.Size(614, 487);
            P_ItemAll.TabIndex = 1;
            // 
            // LineLabel
            // 
            LineLabel.Location = new System.Drawing.Point(26, 52);
            LineLabel.Name = "LineLabel";
            LineLabel.Size = new System.Drawing.Size(10, 391);
            LineLabel.TabIndex = 9;
            LineLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Scroll_D
            // 
            Scroll_D.Location = new System.Drawing.Point(21, 449);
            Scroll_D.Name = "Scroll_D";
            Scroll_D.Size = new System.Drawing.Size(22, 21);
            Scroll_D.TabIndex = 4;
            Scroll_D.TabStop = false;
            // 
            // Scroll_U
            // 
            Scroll_U.Location = new System.Drawing.Point(21, 28);
            Scroll_U.Name = "Scroll_U";
            Scroll_U.Size = new System.Drawing.Size(22, 21);
            Scroll_U.TabIndex = 3;
            Scroll_U.TabStop = false;
            // 
            // PAll
            // 
            PAll.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            PAll.Location = new System.Drawing.Point(51, 28);
            PAll.Name = "PAll";
            PAll.Size = new System.Drawing.Size(544, 442);
            PAll.TabIndex = 2;
            // 
            // P_TaxDisc
            // 
            P_TaxDisc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_TaxDisc.Controls.Add(P_Tax);
            P_TaxDisc.Controls.Add(P_Disc);
            P_TaxDisc.Location = new System.Drawing.Point(0, 61);
            P_TaxDisc.Name = "P_TaxDisc";
            P_TaxDisc.Size = new System.Drawing.Size(614, 487);
            P_TaxDisc.TabIndex = 2;
            // 
            // P_Tax
            // 
            P_Tax.Anchor = System.Windows.Forms.AnchorStyles.None;
            P_Tax.Controls.Add(L_TaxType);
            P_Tax.Controls.Add(cmb_TaxType);
            P_Tax.Controls.Add(L_TaxTitle);
            P_Tax.Controls.Add(L_TaxValue);
            P_Tax.Controls.Add(txt_TaxValue);
            P_Tax.Controls.Add(L_TaxAcc);
            P_Tax.Controls.Add(txt_TaxAcc);
            P_Tax.Controls.Add(lbl_AccTax);
            P_Tax.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            P_Tax.Location = new System.Drawing.Point(337, 51);
            P_Tax.Margin = new System.Windows.Forms.Padding(4);
            P_Tax.Name = "P_Tax";
            P_Tax.Size = new System.Drawing.Size(236, 368);
            P_Tax.TabIndex = 1;
            P_Tax.Visible = false;
            // 
            // L_TaxType
            // 
            L_TaxType.Location = new System.Drawing.Point(9, 12);
            L_TaxType.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_TaxType.Name = "L_TaxType";
            L_TaxType.Size = new System.Drawing.Size(223, 33);
            L_TaxType.TabIndex = 9;
            L_TaxType.Text = "نوع الضريبة";
            L_TaxType.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // cmb_TaxType
            // 
            cmb_TaxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmb_TaxType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            cmb_TaxType.FormattingEnabled = true;
            cmb_TaxType.Location = new System.Drawing.Point(9, 49);
            cmb_TaxType.Margin = new System.Windows.Forms.Padding(4);
            cmb_TaxType.Name = "cmb_TaxType";
            cmb_TaxType.Size = new System.Drawing.Size(223, 28);
            cmb_TaxType.TabIndex = 1;
            // 
            // L_TaxTitle
            // 
            L_TaxTitle.Location = new System.Drawing.Point(9, 93);
            L_TaxTitle.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_TaxTitle.Name = "L_TaxTitle";
            L_TaxTitle.Size = new System.Drawing.Size(223, 68);
            L_TaxTitle.TabIndex = 10;
            L_TaxTitle.Text = "نوع الضريبة";
            L_TaxTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // L_TaxValue
            // 
            L_TaxValue.Location = new System.Drawing.Point(9, 173);
            L_TaxValue.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_TaxValue.Name = "L_TaxValue";
            L_TaxValue.Size = new System.Drawing.Size(223, 33);
            L_TaxValue.TabIndex = 11;
            L_TaxValue.Text = "قيمة الضريبة";
            L_TaxValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txt_TaxValue
            // 
            txt_TaxValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_TaxValue.Location = new System.Drawing.Point(10, 209);
            txt_TaxValue.Name = "txt_TaxValue";
            txt_TaxValue.ReadOnly = true;
            txt_TaxValue.Size = new System.Drawing.Size(223, 27);
            txt_TaxValue.TabIndex = 12;
            txt_TaxValue.Tag = "";
            txt_TaxValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // L_TaxAcc
            // 
            L_TaxAcc.Location = new System.Drawing.Point(9, 251);
            L_TaxAcc.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_TaxAcc.Name = "L_TaxAcc";
            L_TaxAcc.Size = new System.Drawing.Size(223, 33);
            L_TaxAcc.TabIndex = 13;
            L_TaxAcc.Text = "حساب الضريبة";
            L_TaxAcc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txt_TaxAcc
            // 
            txt_TaxAcc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_TaxAcc.Location = new System.Drawing.Point(10, 287);
            txt_TaxAcc.Name = "txt_TaxAcc";
            txt_TaxAcc.ReadOnly = true;
            txt_TaxAcc.Size = new System.Drawing.Size(223, 27);
            txt_TaxAcc.TabIndex = 14;
            txt_TaxAcc.Tag = "";
            txt_TaxAcc.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_AccTax
            // 
            lbl_AccTax.Location = new System.Drawing.Point(9, 329);
            lbl_AccTax.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            lbl_AccTax.Name = "lbl_AccTax";
            lbl_AccTax.Size = new System.Drawing.Size(223, 33);
            lbl_AccTax.TabIndex = 15;
            lbl_AccTax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lbl_AccTax.Visible = false;
            // 
            // P_Disc
            // 
            P_Disc.Anchor = System.Windows.Forms.AnchorStyles.None;
            P_Disc.Controls.Add(L_DiscountType);
            P_Disc.Controls.Add(cmb_DiscType);
            P_Disc.Controls.Add(L_DiscTitle);
            P_Disc.Controls.Add(L_DiscountValue);
            P_Disc.Controls.Add(txt_DiscValue);
            P_Disc.Controls.Add(L_AccDiscount);
            P_Disc.Controls.Add(txt_DiscAcc);
            P_Disc.Controls.Add(lbl_AccDisc);
            P_Disc.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            P_Disc.Location = new System.Drawing.Point(55, 51);
            P_Disc.Margin = new System.Windows.Forms.Padding(4);
            P_Disc.Name = "P_Disc";
            P_Disc.Size = new System.Drawing.Size(236, 368);
            P_Disc.TabIndex = 0;
            P_Disc.Visible = false;
            // 
            // L_DiscountType
            // 
            L_DiscountType.Location = new System.Drawing.Point(9, 12);
            L_DiscountType.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_DiscountType.Name = "L_DiscountType";
            L_DiscountType.Size = new System.Drawing.Size(223, 33);
            L_DiscountType.TabIndex = 9;
            L_DiscountType.Text = "نوع الخصم";
            L_DiscountType.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // cmb_DiscType
            // 
            cmb_DiscType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmb_DiscType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            cmb_DiscType.FormattingEnabled = true;
            cmb_DiscType.Location = new System.Drawing.Point(9, 49);
            cmb_DiscType.Margin = new System.Windows.Forms.Padding(4);
            cmb_DiscType.Name = "cmb_DiscType";
            cmb_DiscType.Size = new System.Drawing.Size(223, 28);
            cmb_DiscType.TabIndex = 1;
            // 
            // L_DiscTitle
            // 
            L_DiscTitle.Location = new System.Drawing.Point(9, 93);
            L_DiscTitle.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_DiscTitle.Name = "L_DiscTitle";
            L_DiscTitle.Size = new System.Drawing.Size(223, 68);
            L_DiscTitle.TabIndex = 10;
            L_DiscTitle.Text = "نوع الخصم";
            L_DiscTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // L_DiscountValue
            // 
            L_DiscountValue.Location = new System.Drawing.Point(9, 173);
            L_DiscountValue.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_DiscountValue.Name = "L_DiscountValue";
            L_DiscountValue.Size = new System.Drawing.Size(223, 33);
            L_DiscountValue.TabIndex = 11;
            L_DiscountValue.Text = "قيمة الخصم";
            L_DiscountValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txt_DiscValue
            // 
            txt_DiscValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_DiscValue.Location = new System.Drawing.Point(10, 209);
            txt_DiscValue.Name = "txt_DiscValue";
            txt_DiscValue.ReadOnly = true;
            txt_DiscValue.Size = new System.Drawing.Size(223, 27);
            txt_DiscValue.TabIndex = 12;
            txt_DiscValue.Tag = "";
            txt_DiscValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // L_AccDiscount
            // 
            L_AccDiscount.Location = new System.Drawing.Point(9, 251);
            L_AccDiscount.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            L_AccDiscount.Name = "L_AccDiscount";
            L_AccDiscount.Size = new System.Drawing.Size(223, 33);
            L_AccDiscount.TabIndex = 13;
            L_AccDiscount.Text = "حساب الخصم";
            L_AccDiscount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txt_DiscAcc
            // 
            txt_DiscAcc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_DiscAcc.Location = new System.Drawing.Point(10, 287);
            txt_DiscAcc.Name = "txt_DiscAcc";
            txt_DiscAcc.ReadOnly = true;
            txt_DiscAcc.Size = new System.Drawing.Size(223, 27);
            txt_DiscAcc.TabIndex = 14;
            txt_DiscAcc.Tag = "";
            txt_DiscAcc.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_AccDisc
            // 
            lbl_AccDisc.Location = new System.Drawing.Point(9, 329);
            lbl_AccDisc.Margin = new System.Windows.Forms.Padding(4, 12, 4, 0);
            lbl_AccDisc.Name = "lbl_AccDisc";
            lbl_AccDisc.Size = new System.Drawing.Size(223, 33);
            lbl_AccDisc.TabIndex = 16;
            lbl_AccDisc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lbl_AccDisc.Visible = false;
            // 
            // PImages
            // 
            PImages.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            PImages.Controls.Add(btn_AddImage);
            PImages.Controls.Add(btnOpenImages);
            PImages.Controls.Add(btnDeleteSelectedImage);
            PImages.Controls.Add(lvImages);
            PImages.Controls.Add(lv_files);
            PImages.Location = new System.Drawing.Point(0, 61);
            PImages.Name = "PImages";
            PImages.Size = new System.Drawing.Size(614, 487);
            PImages.TabIndex = 3;
            PImages.Visible = false;
            // 
            // btn_AddImage
            // 
            btn_AddImage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btn_AddImage.BackColor = System.Drawing.Color.Transparent;
            btn_AddImage.Cursor = System.Windows.Forms.Cursors.Hand;
            btn_AddImage.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            btn_AddImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_AddImage.Location = new System.Drawing.Point(465, 394);
            btn_AddImage.Name = "btn_AddImage";
            btn_AddImage.Size = new System.Drawing.Size(127, 36);
            btn_AddImage.TabIndex = 6;
            btn_AddImage.Text = "إضافة ملف";
            btn_AddImage.UseVisualStyleBackColor = false;
            // 
            // btnOpenImages
            // 
            btnOpenImages.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOpenImages.BackColor = System.Drawing.Color.Transparent;
            btnOpenImages.Cursor = System.Windows.Forms.Cursors.Hand;
            btnOpenImages.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            btnOpenImages.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnOpenImages.Location = new System.Drawing.Point(318, 394);
            btnOpenImages.Name = "btnOpenImages";
            btnOpenImages.Size = new System.Drawing.Size(141, 36);
            btnOpenImages.TabIndex = 8;
            btnOpenImages.Text = "فتح الصور المحددة";
            btnOpenImages.UseVisualStyleBackColor = false;
            btnOpenImages.Visible = false;
            // 
            // btnDeleteSelectedImage
            // 
            btnDeleteSelectedImage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnDeleteSelectedImage.BackColor = System.Drawing.Color.Transparent;
            btnDeleteSelectedImage.Cursor = System.Windows.Forms.Cursors.Hand;
            btnDeleteSelectedImage.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            btnDeleteSelectedImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnDeleteSelectedImage.Location = new System.Drawing.Point(318, 394);
            btnDeleteSelectedImage.Name = "btnDeleteSelectedImage";
            btnDeleteSelectedImage.Size = new System.Drawing.Size(141, 36);
            btnDeleteSelectedImage.TabIndex = 7;
            btnDeleteSelectedImage.Text = "حذف الملف";
            btnDeleteSelectedImage.UseVisualStyleBackColor = false;
            // 
            // lvImages
            // 
            lvImages.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lvImages.Location = new System.Drawing.Point(323, 31);
            lvImages.Name = "lvImages";
            lvImages.Size = new System.Drawing.Size(269, 324);
            lvImages.TabIndex = 0;
            lvImages.UseCompatibleStateImageBehavior = false;
            // 
            // lv_files
            // 
            lv_files.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            lv_files.Location = new System.Drawing.Point(21, 31);
            lv_files.Name = "lv_files";
            lv_files.Size = new System.Drawing.Size(296, 324);
            lv_files.TabIndex = 9;
            lv_files.UseCompatibleStateImageBehavior = false;
            // 
            // P_Accounts
            // 
            P_Accounts.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_Accounts.Controls.Add(lbl_Project);
            P_Accounts.Controls.Add(L_Project);
            P_Accounts.Controls.Add(L_NoteNotAppear);
            P_Accounts.Controls.Add(txt_NoteInVis);
            P_Accounts.Controls.Add(txt_Project);
            P_Accounts.Controls.Add(txt_Note);
            P_Accounts.Controls.Add(L_NoteAppear);
            P_Accounts.Controls.Add(txt_ManualId);
            P_Accounts.Controls.Add(L_CurrVal);
            P_Accounts.Controls.Add(L_ManualId);
            P_Accounts.Controls.Add(txt_Curr2);
            P_Accounts.Controls.Add(L_Currency);
            P_Accounts.Controls.Add(flowLayoutPanel1);
            P_Accounts.Controls.Add(txt_Curr1);
            P_Accounts.Controls.Add(flowLayoutPanel2);
            P_Accounts.Controls.Add(lbl_Curr1);
            P_Accounts.Location = new System.Drawing.Point(0, 61);
            P_Accounts.Margin = new System.Windows.Forms.Padding(4);
            P_Accounts.Name = "P_Accounts";
            P_Accounts.Size = new System.Drawing.Size(614, 487);
            P_Accounts.TabIndex = 80;
            // 
            // lbl_Project
            // 
            lbl_Project.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            lbl_Project.Location = new System.Drawing.Point(193, 7);
            lbl_Project.Name = "lbl_Project";
            lbl_Project.Size = new System.Drawing.Size(57, 25);
            lbl_Project.TabIndex = 11;
            lbl_Project.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // L_Project
            // 
            L_Project.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            L_Project.Location = new System.Drawing.Point(193, 7);
            L_Project.Name = "L_Project";
            L_Project.Size = new System.Drawing.Size(205, 25);
            L_Project.TabIndex = 5;
            L_Project.Text = "المشروع";
            L_Project.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // L_NoteNotAppear
            // 
            L_NoteNotAppear.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            L_NoteNotAppear.Location = new System.Drawing.Point(32, 351);
            L_NoteNotAppear.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_NoteNotAppear.Name = "L_NoteNotAppear";
            L_NoteNotAppear.Size = new System.Drawing.Size(277, 22);
            L_NoteNotAppear.TabIndex = 122;
            L_NoteNotAppear.Text = "ملاحظة لا تظهر بالكشف";
            L_NoteNotAppear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txt_NoteInVis
            // 
            txt_NoteInVis.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            txt_NoteInVis.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_NoteInVis.Location = new System.Drawing.Point(32, 377);
            txt_NoteInVis.Margin = new System.Windows.Forms.Padding(4);
            txt_NoteInVis.Multiline = true;
            txt_NoteInVis.Name = "txt_NoteInVis";
            txt_NoteInVis.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txt_NoteInVis.Size = new System.Drawing.Size(276, 102);
            txt_NoteInVis.TabIndex = 121;
            // 
            // txt_Project
            // 
            txt_Project.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            txt_Project.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_Project.Location = new System.Drawing.Point(193, 35);
            txt_Project.Name = "txt_Project";
            txt_Project.Size = new System.Drawing.Size(205, 27);
            txt_Project.TabIndex = 4;
            txt_Project.Tag = "";
            // 
            // txt_Note
            // 
            txt_Note.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            txt_Note.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_Note.Location = new System.Drawing.Point(317, 377);
            txt_Note.Margin = new System.Windows.Forms.Padding(4);
            txt_Note.Multiline = true;
            txt_Note.Name = "txt_Note";
            txt_Note.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txt_Note.Size = new System.Drawing.Size(266, 102);
            txt_Note.TabIndex = 120;
            // 
            // L_NoteAppear
            // 
            L_NoteAppear.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            L_NoteAppear.Location = new System.Drawing.Point(317, 351);
            L_NoteAppear.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_NoteAppear.Name = "L_NoteAppear";
            L_NoteAppear.Size = new System.Drawing.Size(266, 22);
            L_NoteAppear.TabIndex = 119;
            L_NoteAppear.Text = "ملاحظات تظهر بالكشف";
            L_NoteAppear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txt_ManualId
            // 
            txt_ManualId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            txt_ManualId.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_ManualId.Location = new System.Drawing.Point(405, 35);
            txt_ManualId.Margin = new System.Windows.Forms.Padding(4);
            txt_ManualId.Name = "txt_ManualId";
            txt_ManualId.Size = new System.Drawing.Size(190, 27);
            txt_ManualId.TabIndex = 5;
            // 
            // L_CurrVal
            // 
            L_CurrVal.Location = new System.Drawing.Point(21, 7);
            L_CurrVal.Name = "L_CurrVal";
            L_CurrVal.Size = new System.Drawing.Size(84, 25);
            L_CurrVal.TabIndex = 7;
            L_CurrVal.Text = "قيمة العملة";
            L_CurrVal.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // L_ManualId
            // 
            L_ManualId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            L_ManualId.Location = new System.Drawing.Point(406, 7);
            L_ManualId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_ManualId.Name = "L_ManualId";
            L_ManualId.Size = new System.Drawing.Size(189, 25);
            L_ManualId.TabIndex = 4;
            L_ManualId.Text = "الرقم اليدوي";
            L_ManualId.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_Curr2
            // 
            txt_Curr2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_Curr2.Location = new System.Drawing.Point(21, 35);
            txt_Curr2.Name = "txt_Curr2";
            txt_Curr2.Size = new System.Drawing.Size(84, 27);
            txt_Curr2.TabIndex = 6;
            txt_Curr2.Tag = "3";
            txt_Curr2.TextChanged += txt_Curr2_TextChanged;
            // 
            // L_Currency
            // 
            L_Currency.Location = new System.Drawing.Point(111, 7);
            L_Currency.Name = "L_Currency";
            L_Currency.Size = new System.Drawing.Size(97, 25);
            L_Currency.TabIndex = 5;
            L_Currency.Text = "عملة القيد";
            L_Currency.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            flowLayoutPanel1.Controls.Add(P_Store);
            flowLayoutPanel1.Controls.Add(P_RSellAcc);
            flowLayoutPanel1.Controls.Add(P_BuyAcc);
            flowLayoutPanel1.Controls.Add(flow_StoreAcc);
            flowLayoutPanel1.Location = new System.Drawing.Point(21, 70);
            flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new System.Drawing.Size(574, 98);
            flowLayoutPanel1.TabIndex = 134;
            flowLayoutPanel1.Visible = false;
            // 
            // P_Store
            // 
            P_Store.Controls.Add(L_Store);
            P_Store.Controls.Add(txt_StoreStr);
            P_Store.Controls.Add(lbl_StoreId);
            P_Store.Location = new System.Drawing.Point(261, 4);
            P_Store.Margin = new System.Windows.Forms.Padding(4);
            P_Store.Name = "P_Store";
            P_Store.Size = new System.Drawing.Size(309, 62);
            P_Store.TabIndex = 129;
            // 
            // L_Store
            // 
            L_Store.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_Store.Location = new System.Drawing.Point(206, -19);
            L_Store.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_Store.Name = "L_Store";
            L_Store.Size = new System.Drawing.Size(157, 25);
            L_Store.TabIndex = 4;
            L_Store.Text = "المخزن";
            L_Store.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_StoreStr
            // 
            txt_StoreStr.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_StoreStr.Location = new System.Drawing.Point(54, 9);
            txt_StoreStr.Margin = new System.Windows.Forms.Padding(4);
            txt_StoreStr.Name = "txt_StoreStr";
            txt_StoreStr.Size = new System.Drawing.Size(308, 27);
            txt_StoreStr.TabIndex = 5;
            // 
            // lbl_StoreId
            // 
            lbl_StoreId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_StoreId.Location = new System.Drawing.Point(54, -19);
            lbl_StoreId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_StoreId.Name = "lbl_StoreId";
            lbl_StoreId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_StoreId.Size = new System.Drawing.Size(171, 25);
            lbl_StoreId.TabIndex = 6;
            lbl_StoreId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // P_RSellAcc
            // 
            P_RSellAcc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_RSellAcc.Controls.Add(L_RSellAcc);
            P_RSellAcc.Controls.Add(txt_RSellAccount);
            P_RSellAcc.Controls.Add(lbl_RSellAccId);
            P_RSellAcc.Location = new System.Drawing.Point(261, 74);
            P_RSellAcc.Margin = new System.Windows.Forms.Padding(4);
            P_RSellAcc.Name = "P_RSellAcc";
            P_RSellAcc.Size = new System.Drawing.Size(309, 62);
            P_RSellAcc.TabIndex = 136;
            // 
            // L_RSellAcc
            // 
            L_RSellAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_RSellAcc.Location = new System.Drawing.Point(189, -19);
            L_RSellAcc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_RSellAcc.Name = "L_RSellAcc";
            L_RSellAcc.Size = new System.Drawing.Size(175, 25);
            L_RSellAcc.TabIndex = 123;
            L_RSellAcc.Text = "حساب م. بيع";
            L_RSellAcc.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_RSellAccount
            // 
            txt_RSellAccount.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_RSellAccount.Location = new System.Drawing.Point(54, 9);
            txt_RSellAccount.Margin = new System.Windows.Forms.Padding(4);
            txt_RSellAccount.Name = "txt_RSellAccount";
            txt_RSellAccount.Size = new System.Drawing.Size(308, 27);
            txt_RSellAccount.TabIndex = 124;
            // 
            // lbl_RSellAccId
            // 
            lbl_RSellAccId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_RSellAccId.Location = new System.Drawing.Point(54, -19);
            lbl_RSellAccId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_RSellAccId.Name = "lbl_RSellAccId";
            lbl_RSellAccId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_RSellAccId.Size = new System.Drawing.Size(171, 25);
            lbl_RSellAccId.TabIndex = 125;
            lbl_RSellAccId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // P_BuyAcc
            // 
            P_BuyAcc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_BuyAcc.Controls.Add(L_BuyAccount);
            P_BuyAcc.Controls.Add(txt_BuyAccount);
            P_BuyAcc.Controls.Add(lbl_BuyAccId);
            P_BuyAcc.Location = new System.Drawing.Point(261, 144);
            P_BuyAcc.Margin = new System.Windows.Forms.Padding(4);
            P_BuyAcc.Name = "P_BuyAcc";
            P_BuyAcc.Size = new System.Drawing.Size(309, 62);
            P_BuyAcc.TabIndex = 131;
            // 
            // L_BuyAccount
            // 
            L_BuyAccount.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_BuyAccount.Location = new System.Drawing.Point(189, -19);
            L_BuyAccount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_BuyAccount.Name = "L_BuyAccount";
            L_BuyAccount.Size = new System.Drawing.Size(175, 25);
            L_BuyAccount.TabIndex = 123;
            L_BuyAccount.Text = "حساب المشتريات";
            L_BuyAccount.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_BuyAccount
            // 
            txt_BuyAccount.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_BuyAccount.Location = new System.Drawing.Point(54, 9);
            txt_BuyAccount.Margin = new System.Windows.Forms.Padding(4);
            txt_BuyAccount.Name = "txt_BuyAccount";
            txt_BuyAccount.Size = new System.Drawing.Size(308, 27);
            txt_BuyAccount.TabIndex = 124;
            // 
            // lbl_BuyAccId
            // 
            lbl_BuyAccId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_BuyAccId.Location = new System.Drawing.Point(54, -19);
            lbl_BuyAccId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_BuyAccId.Name = "lbl_BuyAccId";
            lbl_BuyAccId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_BuyAccId.Size = new System.Drawing.Size(171, 25);
            lbl_BuyAccId.TabIndex = 125;
            lbl_BuyAccId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // flow_StoreAcc
            // 
            flow_StoreAcc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            flow_StoreAcc.Controls.Add(P_StoreAcc);
            flow_StoreAcc.Location = new System.Drawing.Point(125, 210);
            flow_StoreAcc.Margin = new System.Windows.Forms.Padding(0);
            flow_StoreAcc.Name = "flow_StoreAcc";
            flow_StoreAcc.Size = new System.Drawing.Size(449, 68);
            flow_StoreAcc.TabIndex = 136;
            // 
            // P_StoreAcc
            // 
            P_StoreAcc.Controls.Add(lbl_StoreAccId);
            P_StoreAcc.Controls.Add(L_StoreAcc);
            P_StoreAcc.Controls.Add(txt_StoreAcc);
            P_StoreAcc.Location = new System.Drawing.Point(136, 4);
            P_StoreAcc.Margin = new System.Windows.Forms.Padding(4);
            P_StoreAcc.Name = "P_StoreAcc";
            P_StoreAcc.Size = new System.Drawing.Size(309, 62);
            P_StoreAcc.TabIndex = 130;
            // 
            // lbl_StoreAccId
            // 
            lbl_StoreAccId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_StoreAccId.Location = new System.Drawing.Point(0, 0);
            lbl_StoreAccId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_StoreAccId.Name = "lbl_StoreAccId";
            lbl_StoreAccId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_StoreAccId.Size = new System.Drawing.Size(171, 25);
            lbl_StoreAccId.TabIndex = 6;
            lbl_StoreAccId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // L_StoreAcc
            // 
            L_StoreAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_StoreAcc.Location = new System.Drawing.Point(152, 0);
            L_StoreAcc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_StoreAcc.Name = "L_StoreAcc";
            L_StoreAcc.Size = new System.Drawing.Size(157, 25);
            L_StoreAcc.TabIndex = 4;
            L_StoreAcc.Text = "الحساب المخزن";
            L_StoreAcc.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_StoreAcc
            // 
            txt_StoreAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_StoreAcc.Location = new System.Drawing.Point(0, 28);
            txt_StoreAcc.Margin = new System.Windows.Forms.Padding(4);
            txt_StoreAcc.Name = "txt_StoreAcc";
            txt_StoreAcc.Size = new System.Drawing.Size(308, 27);
            txt_StoreAcc.TabIndex = 5;
            // 
            // txt_Curr1
            // 
            txt_Curr1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_Curr1.Location = new System.Drawing.Point(111, 35);
            txt_Curr1.Name = "txt_Curr1";
            txt_Curr1.Size = new System.Drawing.Size(97, 27);
            txt_Curr1.TabIndex = 4;
            txt_Curr1.Tag = "";
            // 
            // flowLayoutPanel2
            // 
            flowLayoutPanel2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            flowLayoutPanel2.Controls.Add(P_RBuyAcc);
            flowLayoutPanel2.Controls.Add(P_SellAcc);
            flowLayoutPanel2.Controls.Add(flow_IncommeCost);
            flowLayoutPanel2.Location = new System.Drawing.Point(21, 176);
            flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(4);
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            flowLayoutPanel2.Size = new System.Drawing.Size(574, 171);
            flowLayoutPanel2.TabIndex = 135;
            flowLayoutPanel2.Visible = false;
            // 
            // P_RBuyAcc
            // 
            P_RBuyAcc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_RBuyAcc.Controls.Add(L_RBuyAcc);
            P_RBuyAcc.Controls.Add(lbl_RBuyAccId);
            P_RBuyAcc.Controls.Add(txt_RBuyAcc);
            P_RBuyAcc.Location = new System.Drawing.Point(261, 4);
            P_RBuyAcc.Margin = new System.Windows.Forms.Padding(4);
            P_RBuyAcc.Name = "P_RBuyAcc";
            P_RBuyAcc.Size = new System.Drawing.Size(309, 62);
            P_RBuyAcc.TabIndex = 133;
            // 
            // L_RBuyAcc
            // 
            L_RBuyAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_RBuyAcc.Location = new System.Drawing.Point(194, -19);
            L_RBuyAcc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_RBuyAcc.Name = "L_RBuyAcc";
            L_RBuyAcc.Size = new System.Drawing.Size(169, 25);
            L_RBuyAcc.TabIndex = 126;
            L_RBuyAcc.Text = "حساب م. شراء";
            L_RBuyAcc.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lbl_RBuyAccId
            // 
            lbl_RBuyAccId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_RBuyAccId.Location = new System.Drawing.Point(53, -19);
            lbl_RBuyAccId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_RBuyAccId.Name = "lbl_RBuyAccId";
            lbl_RBuyAccId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_RBuyAccId.Size = new System.Drawing.Size(171, 25);
            lbl_RBuyAccId.TabIndex = 128;
            lbl_RBuyAccId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // txt_RBuyAcc
            // 
            txt_RBuyAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_RBuyAcc.Location = new System.Drawing.Point(54, 9);
            txt_RBuyAcc.Margin = new System.Windows.Forms.Padding(4);
            txt_RBuyAcc.Name = "txt_RBuyAcc";
            txt_RBuyAcc.Size = new System.Drawing.Size(308, 27);
            txt_RBuyAcc.TabIndex = 127;
            // 
            // P_SellAcc
            // 
            P_SellAcc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            P_SellAcc.Controls.Add(L_SellAccount);
            P_SellAcc.Controls.Add(lbl_SellAccId);
            P_SellAcc.Controls.Add(txt_SellAcc);
            P_SellAcc.Location = new System.Drawing.Point(261, 74);
            P_SellAcc.Margin = new System.Windows.Forms.Padding(4);
            P_SellAcc.Name = "P_SellAcc";
            P_SellAcc.Size = new System.Drawing.Size(309, 62);
            P_SellAcc.TabIndex = 132;
            // 
            // L_SellAccount
            // 
            L_SellAccount.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_SellAccount.Location = new System.Drawing.Point(194, -19);
            L_SellAccount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_SellAccount.Name = "L_SellAccount";
            L_SellAccount.Size = new System.Drawing.Size(169, 25);
            L_SellAccount.TabIndex = 126;
            L_SellAccount.Text = "حساب المبيعات";
            L_SellAccount.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lbl_SellAccId
            // 
            lbl_SellAccId.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_SellAccId.Location = new System.Drawing.Point(53, -19);
            lbl_SellAccId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_SellAccId.Name = "lbl_SellAccId";
            lbl_SellAccId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_SellAccId.Size = new System.Drawing.Size(171, 25);
            lbl_SellAccId.TabIndex = 128;
            lbl_SellAccId.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // txt_SellAcc
            // 
            txt_SellAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_SellAcc.Location = new System.Drawing.Point(54, 9);
            txt_SellAcc.Margin = new System.Windows.Forms.Padding(4);
            txt_SellAcc.Name = "txt_SellAcc";
            txt_SellAcc.Size = new System.Drawing.Size(308, 27);
            txt_SellAcc.TabIndex = 127;
            // 
            // flow_IncommeCost
            // 
            flow_IncommeCost.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            flow_IncommeCost.Controls.Add(P_IncommingAcc);
            flow_IncommeCost.Controls.Add(P_CostAcc);
            flow_IncommeCost.Location = new System.Drawing.Point(-193, 140);
            flow_IncommeCost.Margin = new System.Windows.Forms.Padding(0);
            flow_IncommeCost.Name = "flow_IncommeCost";
            flow_IncommeCost.Size = new System.Drawing.Size(767, 68);
            flow_IncommeCost.TabIndex = 136;
            // 
            // P_IncommingAcc
            // 
            P_IncommingAcc.Controls.Add(lbl_SellIncomeAcc);
            P_IncommingAcc.Controls.Add(L_SellIncomming);
            P_IncommingAcc.Controls.Add(txt_SellIncomeAcc);
            P_IncommingAcc.Location = new System.Drawing.Point(454, 4);
            P_IncommingAcc.Margin = new System.Windows.Forms.Padding(4);
            P_IncommingAcc.Name = "P_IncommingAcc";
            P_IncommingAcc.Size = new System.Drawing.Size(309, 62);
            P_IncommingAcc.TabIndex = 133;
            // 
            // lbl_SellIncomeAcc
            // 
            lbl_SellIncomeAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_SellIncomeAcc.Location = new System.Drawing.Point(54, -19);
            lbl_SellIncomeAcc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lbl_SellIncomeAcc.Name = "lbl_SellIncomeAcc";
            lbl_SellIncomeAcc.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lbl_SellIncomeAcc.Size = new System.Drawing.Size(175, 25);
            lbl_SellIncomeAcc.TabIndex = 6;
            lbl_SellIncomeAcc.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // L_SellIncomming
            // 
            L_SellIncomming.Anchor = System.Windows.Forms.AnchorStyles.None;
            L_SellIncomming.Location = new System.Drawing.Point(219, -19);
            L_SellIncomming.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            L_SellIncomming.Name = "L_SellIncomming";
            L_SellIncomming.Size = new System.Drawing.Size(144, 25);
            L_SellIncomming.TabIndex = 4;
            L_SellIncomming.Text = "حساب الإيرادات";
            L_SellIncomming.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txt_SellIncomeAcc
            // 
            txt_SellIncomeAcc.Anchor = System.Windows.Forms.AnchorStyles.None;
            txt_SellIncomeAcc.Location = new System.Drawing.Point(54, 9);
            txt_SellIncomeAcc.Margin = new System.Windows.Forms.Padding(4);
            txt_SellIncomeAcc.Name = "txt_SellIncomeAcc";
            txt_SellIncomeAcc.Size = new System.Drawing.Size(308, 27);
            txt_SellIncomeAcc.TabIndex = 5;
            // 
            // P_CostAcc
            // 
            P_CostAcc.Controls.Add(lbl_CostBuyId);
            P_CostAcc.Controls.Add(L_CostAccount);
            P_CostAcc.Controls.Add(txt_CostAcc);
            P_CostAcc.Location = new System.Drawing.Point(137, 4);
            P_CostAcc.Margin = new System.Windows.Forms.Padding(4);
            P_CostAcc.Name = "P_CostAcc";
            P_CostAcc.Size = new System.Drawing.Size(309, 62);
            P_CostAcc.TabIndex = 133;
            // 
            // lbl_CostBuyId
            // 
            lbl_CostBuyId.Location = new System.Drawing.Point(0, 0);
            lbl_CostBuyId.Name = "lbl_CostBuyId";
            lbl_CostBuyId.Size = new System.Drawing.Size(100, 23);
            lbl_CostBuyId.TabIndex = 0;
            // 
            // L_CostAccount
            // 
            L_CostAccount.Location = new System.Drawing.Point(0, 0);
            L_CostAccount.Name = "L_CostAccount";
            L_CostAccount.Size = new System.Drawing.Size(100, 23);
            L_CostAccount.TabIndex = 0;
            // 
            // txt_CostAcc
            // 
            txt_CostAcc.Location = new System.Drawing.Point(0, 0);
            txt_CostAcc.Name = "txt_CostAcc";
            txt_CostAcc.Size = new System.Drawing.Size(100, 27);
            txt_CostAcc.TabIndex = 0;
            // 
            // lbl_Curr1
            // 
            lbl_Curr1.Anchor = System.Windows.Forms.AnchorStyles.None;
            lbl_Curr1.Location = new System.Drawing.Point(69, 2);
            lbl_Curr1.Name = "lbl_Curr1";
            lbl_Curr1.Size = new System.Drawing.Size(72, 23);
            lbl_Curr1.TabIndex = 13;
            lbl_Curr1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            lbl_Curr1.Visible = false;
            lbl_Curr1.TextChanged += lbl_Curr1_TextChanged;
            // 
            // SAVECLK
            // 
            SAVECLK.Location = new System.Drawing.Point(0, 0);
            SAVECLK.Name = "SAVECLK";
            SAVECLK.Size = new System.Drawing.Size(0, 0);
            SAVECLK.TabIndex = 3;
            SAVECLK.UseVisualStyleBackColor = true;
            // 
            // PLoading
            // 
            PLoading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            PLoading.Controls.Add(LWait);
            PLoading.Controls.Add(pictureBox1);
            PLoading.Location = new System.Drawing.Point(20, 20);
            PLoading.Name = "PLoading";
            PLoading.Size = new System.Drawing.Size(1147, 658);
            PLoading.TabIndex = 5;
            PLoading.Visible = false;
            // 
            // LWait
            // 
            LWait.Anchor = System.Windows.Forms.AnchorStyles.None;
            LWait.Location = new System.Drawing.Point(437, 398);
            LWait.Name = "LWait";
            LWait.Size = new System.Drawing.Size(272, 33);
            LWait.TabIndex = 8;
            LWait.Text = "انتظر قليلا ... 😃";
            LWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
            pictureBox1.Location = new System.Drawing.Point(516, 250);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(114, 107);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // POSFORM
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1187, 698);
            Controls.Add(PP);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "POSFORM";
            Text = "POSFORM";
            PP.ResumeLayout(false);
            P_ItemsChooser.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dgv_Items).EndInit();
            P_Buttons.ResumeLayout(false);
            PUP.ResumeLayout(false);
            P_Total.ResumeLayout(false);
            P_Total.PerformLayout();
            P1.ResumeLayout(false);
            P1.PerformLayout();
            P2.ResumeLayout(false);
            P_ItemAll.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)Scroll_D).EndInit();
            ((System.ComponentModel.ISupportInitialize)Scroll_U).EndInit();
            P_TaxDisc.ResumeLayout(false);
            P_Tax.ResumeLayout(false);
            P_Tax.PerformLayout();
            P_Disc.ResumeLayout(false);
            P_Disc.PerformLayout();
            PImages.ResumeLayout(false);
            P_Accounts.ResumeLayout(false);
            P_Accounts.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            P_Store.ResumeLayout(false);
            P_Store.PerformLayout();
            P_RSellAcc.ResumeLayout(false);
            P_RSellAcc.PerformLayout();
            P_BuyAcc.ResumeLayout(false);
            P_BuyAcc.PerformLayout();
            flow_StoreAcc.ResumeLayout(false);
            P_StoreAcc.ResumeLayout(false);
            P_StoreAcc.PerformLayout();
            flowLayoutPanel2.ResumeLayout(false);
            P_RBuyAcc.ResumeLayout(false);
            P_RBuyAcc.PerformLayout();
            P_SellAcc.ResumeLayout(false);
            P_SellAcc.PerformLayout();
            flow_IncommeCost.ResumeLayout(false);
            P_IncommingAcc.ResumeLayout(false);
            P_IncommingAcc.PerformLayout();
            P_CostAcc.ResumeLayout(false);
            P_CostAcc.PerformLayout();
            PLoading.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
