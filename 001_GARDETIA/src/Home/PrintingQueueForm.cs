/*
 * Shows the invoice printing queue in a styled grid. The constructor builds the controls, styles
 * the panels and grid, then starts an asynchronous load that binds the result of
 * Invoices.PrintingQueue to the grid and fits its columns. Resizing the outer panel re-applies the
 * header label style relative to the inner panel.
 */
using GARDETIA.Classes;
using GARDETIA.Style;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARDETIA.Home
{
    public class PrintingQueueForm : Form
    {
        private IContainer components;
        public Panel PP;
        private Panel P1;
        public Label LLL;
        private PictureBox img_Status;
        public Label txt_Status;
        private DataGridView dgv;

        public PrintingQueueForm()
        {
            InitializeComponent();
            ControlsStyle.PanelBackground(PP, (int)ControlsStyle.PanelStyle.Solid, 4);
            ControlsStyle.PanelBackground(P1, (int)ControlsStyle.PanelStyle.Style4, 4);
            ControlsStyle.FormatDgv(dgv, addUpAndDownButton: false, readOnly: false, singleColumnSelect: false, addLeftAndRightButton: false, totalRows: 1, hasCheckBox: false, rightToLeft: RightToLeft.Yes);
            FillData();
        }
        /// <summary>
        /// This is async void, so the constructor returns before the grid is filled.
        /// </summary>
        private async void FillData()
        {

            dgv.DataSource = await Invoices.PrintingQueue();

            // Fitting runs after binding so that the bound columns exist.
            dgv.AutoFitColumnsWeighted();
        }
        private void PP_Resize(object sender, EventArgs e)
        {
            // Restyling is skipped while the panel has zero width or height.
            if (PP.Width > 0 && PP.Height > 0)
            {

                ControlsStyle.HeaderLabelStyle(LLL, P1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            PP = new Panel();
            LLL = new Label();
            P1 = new Panel();
            dgv = new DataGridView();
            txt_Status = new Label();
            img_Status = new PictureBox();
            PP.SuspendLayout();
            P1.SuspendLayout();
            ((ISupportInitialize)dgv).BeginInit();
            ((ISupportInitialize)img_Status).BeginInit();
            SuspendLayout();
            // 
            // PP
            // 
            PP.BackColor = Color.White;
            PP.Controls.Add(LLL);
            PP.Controls.Add(P1);
            PP.Dock = DockStyle.Fill;
            PP.Location = new Point(0, 0);
            PP.Name = "PP";
            PP.Size = new Size(1392, 720);
            PP.TabIndex = 0;
            PP.Resize += PP_Resize;
            // 
            // LLL
            // 
            LLL.Location = new Point(534, 9);
            LLL.Name = "LLL";
            LLL.Size = new Size(236, 25);
            LLL.TabIndex = 10;
            LLL.Text = "الطباعة";
            LLL.TextAlign = ContentAlignment.BottomCenter;
            // 
            // P1
            // 
            P1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            P1.Controls.Add(dgv);
            P1.Controls.Add(txt_Status);
            P1.Controls.Add(img_Status);
            P1.Location = new Point(20, 20);
            P1.Name = "P1";
            P1.Size = new Size(1352, 680);
            P1.TabIndex = 0;
            // 
            // dgv
            // 
            dgv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv.Location = new Point(265, 84);
            dgv.Name = "dgv";
            dgv.RowHeadersWidth = 51;
            dgv.Size = new Size(822, 513);
            dgv.TabIndex = 12;
            // 
            // txt_Status
            // 
            txt_Status.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            txt_Status.Font = new Font("AlMamoun2015", 9f, FontStyle.Bold);
            txt_Status.Location = new Point(49, 646);
            txt_Status.Name = "txt_Status";
            txt_Status.Size = new Size(717, 25);
            txt_Status.TabIndex = 11;
            txt_Status.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // img_Status
            // 
            img_Status.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            img_Status.Location = new Point(3, 637);
            img_Status.Name = "img_Status";
            img_Status.Size = new Size(40, 40);
            img_Status.SizeMode = PictureBoxSizeMode.StretchImage;
            img_Status.TabIndex = 1;
            img_Status.TabStop = false;
            // 
            // PrintingQueueForm
            // 
            AutoScaleDimensions = new SizeF(8f, 20f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1392, 720);
            Controls.Add(PP);
            Name = "PrintingQueueForm";
            Text = "Printing Form";
            PP.ResumeLayout(false);
            P1.ResumeLayout(false);
            ((ISupportInitialize)dgv).EndInit();
            ((ISupportInitialize)img_Status).EndInit();
            ResumeLayout(false);
        }
    }
}
