namespace GARDETIA.Jalmetro2024.Controls
{
    partial class ItemControl
    {
        public System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void InitializeComponent()
        {
            this.PP = new System.Windows.Forms.Panel();
            this.txt_Bonus = new System.Windows.Forms.TextBox();
            this.L_Bonus = new System.Windows.Forms.Label();
            this.L_Note3 = new System.Windows.Forms.Label();
            this.txt_Note3 = new System.Windows.Forms.TextBox();
            this.P_OpenProfile = new System.Windows.Forms.PictureBox();
            this.cmb_Unit = new System.Windows.Forms.ComboBox();
            this.L_Unit = new System.Windows.Forms.Label();
            this.L_ShoesType = new System.Windows.Forms.Label();
            this.cmb_ShoesType = new System.Windows.Forms.ComboBox();
            this.txt_Serial = new System.Windows.Forms.TextBox();
            this.L_Serial = new System.Windows.Forms.Label();
            this.cmb_Date = new System.Windows.Forms.ComboBox();
            this.txt_Date = new System.Windows.Forms.DateTimePicker();
            this.L_Date = new System.Windows.Forms.Label();
            this.txt_TotWeight = new System.Windows.Forms.TextBox();
            this.L_TotalWeight = new System.Windows.Forms.Label();
            this.L_ItemName = new System.Windows.Forms.Label();
            this.L_Size = new System.Windows.Forms.Label();
            this.L_Color = new System.Windows.Forms.Label();
            this.L_Note2 = new System.Windows.Forms.Label();
            this.L_Note1 = new System.Windows.Forms.Label();
            this.txt_Size = new System.Windows.Forms.TextBox();
            this.cmb_Color = new System.Windows.Forms.ComboBox();
            this.txt_Note2 = new System.Windows.Forms.TextBox();
            this.txt_Note1 = new System.Windows.Forms.TextBox();
            this.txt_Barcode = new System.Windows.Forms.Label();
            this.L_Barcode = new System.Windows.Forms.Label();
            this.txt_TotPrice = new System.Windows.Forms.TextBox();
            this.txt_PriceVal = new System.Windows.Forms.TextBox();
            this.txt_Quantity = new System.Windows.Forms.TextBox();
            this.L_TotalPrice = new System.Windows.Forms.Label();
            this.L_Price = new System.Windows.Forms.Label();
            this.L_Quantity = new System.Windows.Forms.Label();
            this.L_Number = new System.Windows.Forms.Label();
            this.PP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.P_OpenProfile)).BeginInit();
            this.SuspendLayout();
            // 
            // PP
            // 
            this.PP.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.PP.Controls.Add(this.txt_Bonus);
            this.PP.Controls.Add(this.L_Bonus);
            this.PP.Controls.Add(this.L_Note3);
            this.PP.Controls.Add(this.txt_Note3);
            this.PP.Controls.Add(this.P_OpenProfile);
            this.PP.Controls.Add(this.cmb_Unit);
            this.PP.Controls.Add(this.L_Unit);
            this.PP.Controls.Add(this.L_ShoesType);
            this.PP.Controls.Add(this.cmb_ShoesType);
            this.PP.Controls.Add(this.txt_Serial);
            this.PP.Controls.Add(this.L_Serial);
            this.PP.Controls.Add(this.cmb_Date);
            this.PP.Controls.Add(this.txt_Date);
            this.PP.Controls.Add(this.L_Date);
            this.PP.Controls.Add(this.txt_TotWeight);
            this.PP.Controls.Add(this.L_TotalWeight);
            this.PP.Controls.Add(this.L_ItemName);
            this.PP.Controls.Add(this.L_Size);
            this.PP.Controls.Add(this.L_Color);
            this.PP.Controls.Add(this.L_Note2);
            this.PP.Controls.Add(this.L_Note1);
            this.PP.Controls.Add(this.txt_Size);
            this.PP.Controls.Add(this.cmb_Color);
            this.PP.Controls.Add(this.txt_Note2);
            this.PP.Controls.Add(this.txt_Note1);
            this.PP.Controls.Add(this.txt_Barcode);
            this.PP.Controls.Add(this.L_Barcode);
            this.PP.Controls.Add(this.txt_TotPrice);
            this.PP.Controls.Add(this.txt_PriceVal);
            this.PP.Controls.Add(this.txt_Quantity);
            this.PP.Controls.Add(this.L_TotalPrice);
            this.PP.Controls.Add(this.L_Price);
            this.PP.Controls.Add(this.L_Quantity);
            this.PP.Controls.Add(this.L_Number);
            this.PP.Location = new System.Drawing.Point(0, 0);
            this.PP.Name = "PP";
            this.PP.Size = new System.Drawing.Size(787, 65);
            this.PP.TabIndex = 0;
            // 
            // txt_Bonus
            // 
            this.txt_Bonus.Location = new System.Drawing.Point(674, 38);
            this.txt_Bonus.Name = "txt_Bonus";
            this.txt_Bonus.Size = new System.Drawing.Size(31, 27);
            this.txt_Bonus.TabIndex = 33;
            this.txt_Bonus.Tag = "1";
            this.txt_Bonus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Bonus.Visible = false;
            // 
            // L_Bonus
            // 
            this.L_Bonus.Location = new System.Drawing.Point(164, 39);
            this.L_Bonus.Name = "L_Bonus";
            this.L_Bonus.Size = new System.Drawing.Size(59, 20);
            this.L_Bonus.TabIndex = 32;
            this.L_Bonus.Text = "بونص";
            this.L_Bonus.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Bonus.Visible = false;
            // 
            // L_Note3
            // 
            this.L_Note3.Location = new System.Drawing.Point(259, 40);
            this.L_Note3.Name = "L_Note3";
            this.L_Note3.Size = new System.Drawing.Size(59, 20);
            this.L_Note3.TabIndex = 31;
            this.L_Note3.Text = "ملاحظة 3";
            this.L_Note3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Note3.Visible = false;
            // 
            // txt_Note3
            // 
            this.txt_Note3.Location = new System.Drawing.Point(674, 38);
            this.txt_Note3.Name = "txt_Note3";
            this.txt_Note3.Size = new System.Drawing.Size(31, 27);
            this.txt_Note3.TabIndex = 30;
            this.txt_Note3.Tag = "";
            this.txt_Note3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Note3.Visible = false;
            // 
            // P_OpenProfile
            // 
            this.P_OpenProfile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.P_OpenProfile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.P_OpenProfile.Image = global::GARDETIA.Properties.Resources.FunOpen;
            this.P_OpenProfile.InitialImage = global::GARDETIA.Properties.Resources.FunExport;
            this.P_OpenProfile.Location = new System.Drawing.Point(3, 3);
            this.P_OpenProfile.Name = "P_OpenProfile";
            this.P_OpenProfile.Size = new System.Drawing.Size(23, 27);
            this.P_OpenProfile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.P_OpenProfile.TabIndex = 29;
            this.P_OpenProfile.TabStop = false;
            this.P_OpenProfile.Visible = false;
            // 
            // cmb_Unit
            // 
            this.cmb_Unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Unit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_Unit.FormattingEnabled = true;
            this.cmb_Unit.Location = new System.Drawing.Point(325, 26);
            this.cmb_Unit.Name = "cmb_Unit";
            this.cmb_Unit.Size = new System.Drawing.Size(82, 28);
            this.cmb_Unit.TabIndex = 2;
            this.cmb_Unit.Visible = false;
            // 
            // L_Unit
            // 
            this.L_Unit.Location = new System.Drawing.Point(325, 3);
            this.L_Unit.Name = "L_Unit";
            this.L_Unit.Size = new System.Drawing.Size(82, 20);
            this.L_Unit.TabIndex = 27;
            this.L_Unit.Text = "الوحدة";
            this.L_Unit.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Unit.Visible = false;
            // 
            // L_ShoesType
            // 
            this.L_ShoesType.Location = new System.Drawing.Point(122, 39);
            this.L_ShoesType.Name = "L_ShoesType";
            this.L_ShoesType.Size = new System.Drawing.Size(59, 20);
            this.L_ShoesType.TabIndex = 26;
            this.L_ShoesType.Text = "النوع";
            this.L_ShoesType.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_ShoesType.Visible = false;
            // 
            // cmb_ShoesType
            // 
            this.cmb_ShoesType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ShoesType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_ShoesType.FormattingEnabled = true;
            this.cmb_ShoesType.Location = new System.Drawing.Point(570, 22);
            this.cmb_ShoesType.Name = "cmb_ShoesType";
            this.cmb_ShoesType.Size = new System.Drawing.Size(52, 28);
            this.cmb_ShoesType.TabIndex = 25;
            this.cmb_ShoesType.Visible = false;
            // 
            // txt_Serial
            // 
            this.txt_Serial.Cursor = System.Windows.Forms.Cursors.Hand;
            this.txt_Serial.Location = new System.Drawing.Point(727, 20);
            this.txt_Serial.Name = "txt_Serial";
            this.txt_Serial.ReadOnly = true;
            this.txt_Serial.Size = new System.Drawing.Size(29, 27);
            this.txt_Serial.TabIndex = 23;
            this.txt_Serial.TabStop = false;
            this.txt_Serial.Tag = "";
            this.txt_Serial.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Serial.Visible = false;
            // 
            // L_Serial
            // 
            this.L_Serial.Location = new System.Drawing.Point(720, 3);
            this.L_Serial.Name = "L_Serial";
            this.L_Serial.Size = new System.Drawing.Size(59, 20);
            this.L_Serial.TabIndex = 24;
            this.L_Serial.Text = "سيريال";
            this.L_Serial.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Serial.Visible = false;
            // 
            // cmb_Date
            // 
            this.cmb_Date.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmb_Date.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Date.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_Date.FormattingEnabled = true;
            this.cmb_Date.Location = new System.Drawing.Point(674, 19);
            this.cmb_Date.Name = "cmb_Date";
            this.cmb_Date.Size = new System.Drawing.Size(52, 28);
            this.cmb_Date.TabIndex = 22;
            this.cmb_Date.Visible = false;
            // 
            // txt_Date
            // 
            this.txt_Date.CustomFormat = "yyyy-MM-dd";
            this.txt_Date.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.txt_Date.Location = new System.Drawing.Point(464, 39);
            this.txt_Date.Name = "txt_Date";
            this.txt_Date.Size = new System.Drawing.Size(101, 27);
            this.txt_Date.TabIndex = 21;
            this.txt_Date.Visible = false;
            // 
            // L_Date
            // 
            this.L_Date.Location = new System.Drawing.Point(99, 39);
            this.L_Date.Name = "L_Date";
            this.L_Date.Size = new System.Drawing.Size(59, 20);
            this.L_Date.TabIndex = 20;
            this.L_Date.Text = "التاريخ";
            this.L_Date.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Date.Visible = false;
            // 
            // txt_TotWeight
            // 
            this.txt_TotWeight.Location = new System.Drawing.Point(427, 39);
            this.txt_TotWeight.Name = "txt_TotWeight";
            this.txt_TotWeight.ReadOnly = true;
            this.txt_TotWeight.Size = new System.Drawing.Size(31, 27);
            this.txt_TotWeight.TabIndex = 19;
            this.txt_TotWeight.TabStop = false;
            this.txt_TotWeight.Tag = "2";
            this.txt_TotWeight.Text = "0.00";
            this.txt_TotWeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_TotWeight.Visible = false;
            // 
            // L_TotalWeight
            // 
            this.L_TotalWeight.AccessibleDescription = "";
            this.L_TotalWeight.AccessibleName = "";
            this.L_TotalWeight.Location = new System.Drawing.Point(17, 39);
            this.L_TotalWeight.Name = "L_TotalWeight";
            this.L_TotalWeight.Size = new System.Drawing.Size(85, 20);
            this.L_TotalWeight.TabIndex = 18;
            this.L_TotalWeight.Text = "الوزن الكلي";
            this.L_TotalWeight.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_TotalWeight.Visible = false;
            // 
            // L_ItemName
            // 
            this.L_ItemName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.L_ItemName.Location = new System.Drawing.Point(628, 3);
            this.L_ItemName.Name = "L_ItemName";
            this.L_ItemName.Size = new System.Drawing.Size(108, 20);
            this.L_ItemName.TabIndex = 1;
            this.L_ItemName.Text = "الصنف";
            this.L_ItemName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // L_Size
            // 
            this.L_Size.Location = new System.Drawing.Point(155, 39);
            this.L_Size.Name = "L_Size";
            this.L_Size.Size = new System.Drawing.Size(59, 20);
            this.L_Size.TabIndex = 17;
            this.L_Size.Text = "النمر";
            this.L_Size.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Size.Visible = false;
            // 
            // L_Color
            // 
            this.L_Color.Location = new System.Drawing.Point(202, 39);
            this.L_Color.Name = "L_Color";
            this.L_Color.Size = new System.Drawing.Size(59, 20);
            this.L_Color.TabIndex = 16;
            this.L_Color.Text = "اللون";
            this.L_Color.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Color.Visible = false;
            // 
            // L_Note2
            // 
            this.L_Note2.Location = new System.Drawing.Point(314, 39);
            this.L_Note2.Name = "L_Note2";
            this.L_Note2.Size = new System.Drawing.Size(59, 20);
            this.L_Note2.TabIndex = 14;
            this.L_Note2.Text = "ملاحظة 2";
            this.L_Note2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Note2.Visible = false;
            // 
            // L_Note1
            // 
            this.L_Note1.Location = new System.Drawing.Point(369, 39);
            this.L_Note1.Name = "L_Note1";
            this.L_Note1.Size = new System.Drawing.Size(59, 20);
            this.L_Note1.TabIndex = 13;
            this.L_Note1.Text = "ملاحظة 1";
            this.L_Note1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Note1.Visible = false;
            // 
            // txt_Size
            // 
            this.txt_Size.Location = new System.Drawing.Point(571, 38);
            this.txt_Size.Name = "txt_Size";
            this.txt_Size.Size = new System.Drawing.Size(39, 27);
            this.txt_Size.TabIndex = 12;
            this.txt_Size.Tag = "";
            this.txt_Size.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Size.Visible = false;
            // 
            // cmb_Color
            // 
            this.cmb_Color.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Color.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_Color.FormattingEnabled = true;
            this.cmb_Color.Location = new System.Drawing.Point(616, 37);
            this.cmb_Color.Name = "cmb_Color";
            this.cmb_Color.Size = new System.Drawing.Size(52, 28);
            this.cmb_Color.TabIndex = 11;
            this.cmb_Color.Visible = false;
            // 
            // txt_Note2
            // 
            this.txt_Note2.Location = new System.Drawing.Point(711, 37);
            this.txt_Note2.Name = "txt_Note2";
            this.txt_Note2.Size = new System.Drawing.Size(31, 27);
            this.txt_Note2.TabIndex = 9;
            this.txt_Note2.Tag = "";
            this.txt_Note2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Note2.Visible = false;
            // 
            // txt_Note1
            // 
            this.txt_Note1.Location = new System.Drawing.Point(748, 37);
            this.txt_Note1.Name = "txt_Note1";
            this.txt_Note1.Size = new System.Drawing.Size(31, 27);
            this.txt_Note1.TabIndex = 8;
            this.txt_Note1.Tag = "";
            this.txt_Note1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Note1.Visible = false;
            // 
            // txt_Barcode
            // 
            this.txt_Barcode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_Barcode.Location = new System.Drawing.Point(409, 26);
            this.txt_Barcode.Name = "txt_Barcode";
            this.txt_Barcode.Size = new System.Drawing.Size(111, 27);
            this.txt_Barcode.TabIndex = 6;
            this.txt_Barcode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.txt_Barcode.Visible = false;
            // 
            // L_Barcode
            // 
            this.L_Barcode.Location = new System.Drawing.Point(405, 3);
            this.L_Barcode.Name = "L_Barcode";
            this.L_Barcode.Size = new System.Drawing.Size(108, 20);
            this.L_Barcode.TabIndex = 5;
            this.L_Barcode.Text = "الصنف";
            this.L_Barcode.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Barcode.Visible = false;
            // 
            // txt_TotPrice
            // 
            this.txt_TotPrice.Enabled = false;
            this.txt_TotPrice.Location = new System.Drawing.Point(14, 26);
            this.txt_TotPrice.Name = "txt_TotPrice";
            this.txt_TotPrice.Size = new System.Drawing.Size(117, 27);
            this.txt_TotPrice.TabIndex = 4;
            this.txt_TotPrice.TabStop = false;
            this.txt_TotPrice.Tag = "2";
            this.txt_TotPrice.Text = "0.0";
            this.txt_TotPrice.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_TotPrice.Visible = false;
            // 
            // txt_PriceVal
            // 
            this.txt_PriceVal.Location = new System.Drawing.Point(137, 26);
            this.txt_PriceVal.Name = "txt_PriceVal";
            this.txt_PriceVal.Size = new System.Drawing.Size(103, 27);
            this.txt_PriceVal.TabIndex = 3;
            this.txt_PriceVal.Tag = "2";
            this.txt_PriceVal.Text = "0.0";
            this.txt_PriceVal.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_PriceVal.Visible = false;
            // 
            // txt_Quantity
            // 
            this.txt_Quantity.Location = new System.Drawing.Point(246, 26);
            this.txt_Quantity.Name = "txt_Quantity";
            this.txt_Quantity.Size = new System.Drawing.Size(103, 27);
            this.txt_Quantity.TabIndex = 2;
            this.txt_Quantity.Tag = "2";
            this.txt_Quantity.Text = "0.0";
            this.txt_Quantity.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txt_Quantity.Visible = false;
            // 
            // L_TotalPrice
            // 
            this.L_TotalPrice.Location = new System.Drawing.Point(14, 3);
            this.L_TotalPrice.Name = "L_TotalPrice";
            this.L_TotalPrice.Size = new System.Drawing.Size(103, 20);
            this.L_TotalPrice.TabIndex = 1;
            this.L_TotalPrice.Text = "السعر الكلي";
            this.L_TotalPrice.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_TotalPrice.Visible = false;
            // 
            // L_Price
            // 
            this.L_Price.Location = new System.Drawing.Point(137, 3);
            this.L_Price.Name = "L_Price";
            this.L_Price.Size = new System.Drawing.Size(103, 20);
            this.L_Price.TabIndex = 1;
            this.L_Price.Text = "السعر";
            this.L_Price.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Price.Visible = false;
            // 
            // L_Quantity
            // 
            this.L_Quantity.Location = new System.Drawing.Point(246, 3);
            this.L_Quantity.Name = "L_Quantity";
            this.L_Quantity.Size = new System.Drawing.Size(103, 20);
            this.L_Quantity.TabIndex = 1;
            this.L_Quantity.Text = "الكمية";
            this.L_Quantity.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.L_Quantity.Visible = false;
            // 
            // L_Number
            // 
            this.L_Number.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.L_Number.Font = new System.Drawing.Font("Tahoma", 9.75F);
            this.L_Number.Location = new System.Drawing.Point(742, 0);
            this.L_Number.Name = "L_Number";
            this.L_Number.Size = new System.Drawing.Size(42, 65);
            this.L_Number.TabIndex = 0;
            this.L_Number.Text = "11";
            this.L_Number.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ItemControl
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.PP);
            this.Name = "ItemControl";
            this.Size = new System.Drawing.Size(787, 65);
            this.PP.ResumeLayout(false);
            this.PP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.P_OpenProfile)).EndInit();
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.Panel PP;
        public System.Windows.Forms.Label L_Number;
        public System.Windows.Forms.Label L_ItemName;
        public System.Windows.Forms.TextBox txt_Quantity;
        public System.Windows.Forms.Label L_Quantity;
        public System.Windows.Forms.TextBox txt_TotPrice;
        public System.Windows.Forms.TextBox txt_PriceVal;
        public System.Windows.Forms.Label L_TotalPrice;
        public System.Windows.Forms.Label L_Price;
        public System.Windows.Forms.Label txt_Barcode;
        public System.Windows.Forms.Label L_Barcode;
        public System.Windows.Forms.TextBox txt_Note2;
        public System.Windows.Forms.TextBox txt_Note1;
        public System.Windows.Forms.ComboBox cmb_Color;
        public System.Windows.Forms.TextBox txt_Size;
        public System.Windows.Forms.Label L_Note2;
        public System.Windows.Forms.Label L_Note1;
        public System.Windows.Forms.Label L_Size;
        public System.Windows.Forms.Label L_Color;
        public System.Windows.Forms.Label L_TotalWeight;
        public System.Windows.Forms.TextBox txt_TotWeight;
        public System.Windows.Forms.Label L_Date;
        public System.Windows.Forms.DateTimePicker txt_Date;
        public System.Windows.Forms.ComboBox cmb_Date;
        public System.Windows.Forms.Label L_Serial;
        public System.Windows.Forms.TextBox txt_Serial;
        public System.Windows.Forms.ComboBox cmb_ShoesType;
        public System.Windows.Forms.Label L_ShoesType;
        public System.Windows.Forms.Label L_Unit;
        public System.Windows.Forms.ComboBox cmb_Unit;
        public System.Windows.Forms.PictureBox P_OpenProfile;
        public System.Windows.Forms.Label L_Note3;
        public System.Windows.Forms.TextBox txt_Note3;
        public System.Windows.Forms.TextBox txt_Bonus;
        public System.Windows.Forms.Label L_Bonus;
    }
}
