namespace GARDETIA.Style
{
    partial class ScreenMessages
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PP = new System.Windows.Forms.Panel();
            this.txt_Date2 = new System.Windows.Forms.DateTimePicker();
            this.btn_Ok = new System.Windows.Forms.Button();
            this.cBox = new System.Windows.Forms.ComboBox();
            this.txt_Date = new System.Windows.Forms.DateTimePicker();
            this.Pic_Close = new System.Windows.Forms.PictureBox();
            this.lbl_Title = new System.Windows.Forms.Label();
            this.txt_ItemStr = new System.Windows.Forms.TextBox();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.lbl_Messages = new System.Windows.Forms.Label();
            this.PP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pic_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // PP
            // 
            this.PP.BackColor = System.Drawing.Color.White;
            this.PP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PP.Controls.Add(this.txt_Date2);
            this.PP.Controls.Add(this.btn_Ok);
            this.PP.Controls.Add(this.cBox);
            this.PP.Controls.Add(this.txt_Date);
            this.PP.Controls.Add(this.Pic_Close);
            this.PP.Controls.Add(this.lbl_Title);
            this.PP.Controls.Add(this.txt_ItemStr);
            this.PP.Controls.Add(this.btn_Cancel);
            this.PP.Controls.Add(this.lbl_Messages);
            this.PP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PP.Location = new System.Drawing.Point(0, 0);
            this.PP.Name = "PP";
            this.PP.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.PP.Size = new System.Drawing.Size(396, 203);
            this.PP.TabIndex = 131;
            this.PP.Paint += new System.Windows.Forms.PaintEventHandler(this.PP_Paint);
            this.PP.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            // 
            // txt_Date2
            // 
            this.txt_Date2.CustomFormat = "dd/MM/yyyy";
            this.txt_Date2.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_Date2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.txt_Date2.Location = new System.Drawing.Point(55, 104);
            this.txt_Date2.Name = "txt_Date2";
            this.txt_Date2.Size = new System.Drawing.Size(280, 31);
            this.txt_Date2.TabIndex = 40;
            this.txt_Date2.Visible = false;
            // 
            // btn_Ok
            // 
            this.btn_Ok.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Ok.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.btn_Ok.FlatAppearance.BorderSize = 4;
            this.btn_Ok.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Ok.Location = new System.Drawing.Point(55, 134);
            this.btn_Ok.Name = "btn_Ok";
            this.btn_Ok.Size = new System.Drawing.Size(280, 36);
            this.btn_Ok.TabIndex = 2;
            this.btn_Ok.Text = "موافق";
            this.btn_Ok.UseVisualStyleBackColor = true;
            this.btn_Ok.Click += new System.EventHandler(this.btn_Ok_Click);
            // 
            // cBox
            // 
            this.cBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.cBox.FormattingEnabled = true;
            this.cBox.Location = new System.Drawing.Point(55, 72);
            this.cBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cBox.Name = "cBox";
            this.cBox.Size = new System.Drawing.Size(280, 33);
            this.cBox.TabIndex = 39;
            this.cBox.Visible = false;
            // 
            // txt_Date
            // 
            this.txt_Date.CustomFormat = "dd/MM/yyyy";
            this.txt_Date.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_Date.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.txt_Date.Location = new System.Drawing.Point(55, 72);
            this.txt_Date.Name = "txt_Date";
            this.txt_Date.Size = new System.Drawing.Size(280, 31);
            this.txt_Date.TabIndex = 1;
            this.txt_Date.Visible = false;
            // 
            // Pic_Close
            // 
            this.Pic_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Pic_Close.InitialImage = null;
            this.Pic_Close.Location = new System.Drawing.Point(3, 3);
            this.Pic_Close.Name = "Pic_Close";
            this.Pic_Close.Size = new System.Drawing.Size(25, 25);
            this.Pic_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Pic_Close.TabIndex = 5;
            this.Pic_Close.TabStop = false;
            this.Pic_Close.Click += new System.EventHandler(this.Pic_Close_Click);
            // 
            // lbl_Title
            // 
            this.lbl_Title.Location = new System.Drawing.Point(35, 23);
            this.lbl_Title.Name = "lbl_Title";
            this.lbl_Title.Size = new System.Drawing.Size(317, 26);
            this.lbl_Title.TabIndex = 0;
            this.lbl_Title.Text = "العنوان";
            this.lbl_Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            // 
            // txt_ItemStr
            // 
            this.txt_ItemStr.Location = new System.Drawing.Point(35, 72);
            this.txt_ItemStr.MaxLength = 1073741823;
            this.txt_ItemStr.Name = "txt_ItemStr";
            this.txt_ItemStr.Size = new System.Drawing.Size(317, 20);
            this.txt_ItemStr.TabIndex = 1;
            this.txt_ItemStr.Visible = false;
            this.txt_ItemStr.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_ItemStr_KeyDown);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Cancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.btn_Cancel.FlatAppearance.BorderSize = 4;
            this.btn_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Cancel.Location = new System.Drawing.Point(55, 134);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(121, 36);
            this.btn_Cancel.TabIndex = 3;
            this.btn_Cancel.Text = "إلغاء";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Visible = false;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // lbl_Messages
            // 
            this.lbl_Messages.Location = new System.Drawing.Point(35, 48);
            this.lbl_Messages.Name = "lbl_Messages";
            this.lbl_Messages.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbl_Messages.Size = new System.Drawing.Size(320, 70);
            this.lbl_Messages.TabIndex = 3;
            this.lbl_Messages.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Messages.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            // 
            // ScreenMessages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(396, 203);
            this.Controls.Add(this.PP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ScreenMessages";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ScreenMessages";
            this.TopMost = true;
            this.PP.ResumeLayout(false);
            this.PP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pic_Close)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btn_Ok;
        private System.Windows.Forms.Label lbl_Title;
        public System.Windows.Forms.Panel PP;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.PictureBox Pic_Close;
        public System.Windows.Forms.DateTimePicker txt_Date;
        public System.Windows.Forms.ComboBox cBox;
        public System.Windows.Forms.DateTimePicker txt_Date2;
        public System.Windows.Forms.TextBox txt_ItemStr;
        public System.Windows.Forms.Label lbl_Messages;
    }
}
