namespace GARDETIA.Home
{
    partial class SettingForm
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
            this.LLL = new System.Windows.Forms.Label();
            this.P1 = new System.Windows.Forms.Panel();
            this.btn_UninstallPrintingService = new System.Windows.Forms.Button();
            this.txt_Status = new System.Windows.Forms.Label();
            this.img_Status = new System.Windows.Forms.PictureBox();
            this.btn_InstallPrintingService = new System.Windows.Forms.Button();
            this.PP.SuspendLayout();
            this.P1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.img_Status)).BeginInit();
            this.SuspendLayout();
            // 
            // PP
            // 
            this.PP.BackColor = System.Drawing.Color.White;
            this.PP.Controls.Add(this.LLL);
            this.PP.Controls.Add(this.P1);
            this.PP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PP.Location = new System.Drawing.Point(0, 0);
            this.PP.Name = "PP";
            this.PP.Size = new System.Drawing.Size(1392, 720);
            this.PP.TabIndex = 0;
            this.PP.Resize += new System.EventHandler(this.PP_Resize);
            // 
            // LLL
            // 
            this.LLL.Location = new System.Drawing.Point(534, 9);
            this.LLL.Name = "LLL";
            this.LLL.Size = new System.Drawing.Size(236, 25);
            this.LLL.TabIndex = 10;
            this.LLL.Text = "الاعدادات";
            this.LLL.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // P1
            // 
            this.P1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.P1.Controls.Add(this.btn_UninstallPrintingService);
            this.P1.Controls.Add(this.txt_Status);
            this.P1.Controls.Add(this.img_Status);
            this.P1.Controls.Add(this.btn_InstallPrintingService);
            this.P1.Location = new System.Drawing.Point(20, 20);
            this.P1.Name = "P1";
            this.P1.Size = new System.Drawing.Size(1352, 680);
            this.P1.TabIndex = 0;
            // 
            // btn_UninstallPrintingService
            // 
            this.btn_UninstallPrintingService.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_UninstallPrintingService.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_UninstallPrintingService.Font = new System.Drawing.Font("AlMamoun2015", 12F, System.Drawing.FontStyle.Bold);
            this.btn_UninstallPrintingService.Location = new System.Drawing.Point(370, 31);
            this.btn_UninstallPrintingService.Name = "btn_UninstallPrintingService";
            this.btn_UninstallPrintingService.Size = new System.Drawing.Size(316, 56);
            this.btn_UninstallPrintingService.TabIndex = 12;
            this.btn_UninstallPrintingService.Text = "Uninstall Printing Service";
            this.btn_UninstallPrintingService.UseVisualStyleBackColor = true;
            this.btn_UninstallPrintingService.Click += new System.EventHandler(this.btn_UninstallPrintingService_Click);
            // 
            // txt_Status
            // 
            this.txt_Status.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_Status.Font = new System.Drawing.Font("AlMamoun2015", 9F, System.Drawing.FontStyle.Bold);
            this.txt_Status.Location = new System.Drawing.Point(49, 646);
            this.txt_Status.Name = "txt_Status";
            this.txt_Status.Size = new System.Drawing.Size(717, 25);
            this.txt_Status.TabIndex = 11;
            this.txt_Status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // img_Status
            // 
            this.img_Status.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img_Status.Location = new System.Drawing.Point(3, 637);
            this.img_Status.Name = "img_Status";
            this.img_Status.Size = new System.Drawing.Size(40, 40);
            this.img_Status.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.img_Status.TabIndex = 1;
            this.img_Status.TabStop = false;
            this.img_Status.Click += new System.EventHandler(this.img_Status_Click);
            // 
            // btn_InstallPrintingService
            // 
            this.btn_InstallPrintingService.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_InstallPrintingService.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_InstallPrintingService.Font = new System.Drawing.Font("AlMamoun2015", 12F, System.Drawing.FontStyle.Bold);
            this.btn_InstallPrintingService.Location = new System.Drawing.Point(34, 31);
            this.btn_InstallPrintingService.Name = "btn_InstallPrintingService";
            this.btn_InstallPrintingService.Size = new System.Drawing.Size(316, 56);
            this.btn_InstallPrintingService.TabIndex = 0;
            this.btn_InstallPrintingService.Text = "Install Printing Service";
            this.btn_InstallPrintingService.UseVisualStyleBackColor = true;
            this.btn_InstallPrintingService.Click += new System.EventHandler(this.btn_PrintingService_Click);
            // 
            // SettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1392, 720);
            this.Controls.Add(this.PP);
            this.Name = "SettingForm";
            this.Text = "SettingForm";
            this.PP.ResumeLayout(false);
            this.P1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.img_Status)).EndInit();
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.Panel PP;
        private System.Windows.Forms.Panel P1;
        public System.Windows.Forms.Label LLL;
        private System.Windows.Forms.Button btn_InstallPrintingService;
        private System.Windows.Forms.PictureBox img_Status;
        public System.Windows.Forms.Label txt_Status;
        private System.Windows.Forms.Button btn_UninstallPrintingService;
    }
}
