/*
 * A label that keeps its own copy of the text and paints it itself with double buffering. When the
 * text becomes empty it raises ItemUnselected, unless SuppressUnselected is set.
 */
using System; using System.Drawing; using System.Windows.Forms;
namespace ItemSearcher
{
    public class ItemIdLabel : Label
    {
        public event EventHandler ItemUnselected;
        public bool SuppressUnselected { get; set; }
        private string _text = "";
        public ItemIdLabel() { SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true); }
        /// <summary>
        /// Null is stored as "". Setting the same value returns early, so there is no repaint and
        /// no repeated ItemUnselected.
        /// </summary>
        public override string Text { get => _text; set { var n = value ?? ""; if (_text == n) return; _text = n; base.Text = n; Invalidate(); if (n == "" && !SuppressUnselected) ItemUnselected?.Invoke(this, EventArgs.Empty); } }
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(BackColor), ClientRectangle);
            if (!string.IsNullOrEmpty(_text)) TextRenderer.DrawText(e.Graphics, _text, Font, ClientRectangle, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
        }
    }
}
