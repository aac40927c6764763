/*
 * Shows invoice money totals for a date range. The constructor styles the panels and grid, loads
 * the grid once, and then reloads it whenever either date picker changes. FillData passes both
 * dates as yyyy-MM-dd text to Invoices.AllInvoiceMoney and binds the returned result as the grid's
 * data source.
 */
using GARDETIA.Classes;
using GARDETIA.Style;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARDETIA.Home
{
    /// <summary>
    /// Lists the invoices dated between the two chosen days, with their payments and remainder.
    /// </summary>
    public class InvoicesForm : Form
    {
        private IContainer components;
        public Panel PP;
        private Panel P1;
        public Label LLL;
        private Label L_From;
        private Label L_To;
        public DateTimePicker txt_From;
        public DateTimePicker txt_To;
        public DataGridView dgv;

        public InvoicesForm()
        {
            InitializeComponent();
            ControlsStyle.PanelBackground(PP, (int)ControlsStyle.PanelStyle.Solid, 4);
            ControlsStyle.PanelBackground(P1, (int)ControlsStyle.PanelStyle.Style4, 4);
            ControlsStyle.FormatDgv(dgv, addUpAndDownButton: false, readOnly: true, singleColumnSelect: false, addLeftAndRightButton: false, totalRows: 1, hasCheckBox: false, rightToLeft: RightToLeft.Yes);
            ControlsStyle.DateTimePicker_LangProblem(txt_From, "Date");
            ControlsStyle.DateTimePicker_LangProblem(txt_To, "Date");
            // The first load runs before the ValueChanged handlers are attached. After that, each
            // change of either picker queries again, so moving both dates runs two queries.
            FillData();
            txt_From.ValueChanged += (s, e) => FillData();
            txt_To.ValueChanged += (s, e) => FillData();
        }

        public void FillData()
        {
            // Only the date part is sent, and the time of day is dropped. A From date later than
            // the To date is passed on unchanged.
            dgv.DataSource = Invoices.AllInvoiceMoney(txt_From.Value.ToString("yyyy-MM-dd"), txt_To.Value.ToString("yyyy-MM-dd"));
            dgv.AutoFitColumnsWeighted();
        }

        private void PP_Resize(object sender, EventArgs e)
        {
            // Layouts with zero width or height are skipped; the header label is restyled against
            // P1 only when the panel has some area.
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
            L_From = new Label();
            L_To = new Label();
            txt_From = new DateTimePicker();
            txt_To = new DateTimePicker();
            dgv = new DataGridView();
            PP.SuspendLayout();
            P1.SuspendLayout();
            ((ISupportInitialize)dgv).BeginInit();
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
            LLL.Text = "الفواتير";
            LLL.TextAlign = ContentAlignment.BottomCenter;
            // 
            // P1
            // 
            P1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            P1.Controls.Add(dgv);
            P1.Controls.Add(L_From);
            P1.Controls.Add(txt_From);
            P1.Controls.Add(L_To);
            P1.Controls.Add(txt_To);
            P1.Location = new Point(20, 20);
            P1.Name = "P1";
            P1.Size = new Size(1352, 680);
            P1.TabIndex = 0;
            // 
            // L_From
            // 
            L_From.Location = new Point(265, 34);
            L_From.Name = "L_From";
            L_From.Size = new Size(80, 30);
            L_From.Text = "من";
            L_From.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txt_From
            // 
            txt_From.Location = new Point(350, 34);
            txt_From.Name = "txt_From";
            txt_From.Size = new Size(200, 30);
            txt_From.TabIndex = 1;
            // 
            // L_To
            // 
            L_To.Location = new Point(570, 34);
            L_To.Name = "L_To";
            L_To.Size = new Size(80, 30);
            L_To.Text = "إلى";
            L_To.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txt_To
            // 
            txt_To.Location = new Point(655, 34);
            txt_To.Name = "txt_To";
            txt_To.Size = new Size(200, 30);
            txt_To.TabIndex = 2;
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
            // InvoicesForm
            // 
            AutoScaleDimensions = new SizeF(8f, 20f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1392, 720);
            Controls.Add(PP);
            Name = "InvoicesForm";
            Text = "Invoices Form";
            PP.ResumeLayout(false);
            P1.ResumeLayout(false);
            ((ISupportInitialize)dgv).EndInit();
            ResumeLayout(false);
        }
    }
}
