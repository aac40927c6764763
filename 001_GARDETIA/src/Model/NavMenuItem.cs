/*
 * Shows a sidebar menu entry that paints a rounded square with an icon inside a 64-pixel strip
 * and, when expanded, a text label to its right. Hover comes from both the panel and the child
 * label, so moving onto the text keeps the box highlighted. The active colour takes priority over
 * the hover colour. Size settings are static and shared by every instance, and the label's bounds
 * are recomputed on construction, resize and expand.
 */
namespace GARDETIA.Model;

public class NavMenuItem : Panel
{
    private Image? _icon;

    /// <summary>
    /// Setting the icon repaints the item at once.
    /// </summary>
    public Image? Icon
    {
        get => _icon;
        set
        {
            _icon = value;
            Invalidate();
        }
    }

    public bool IsExpanded { get; set; } = false;
    public bool IsActive { get; set; } = false;
    /// <summary>
    /// The text reaches the child label only in UpdateLayout, so a change shows after the next
    /// SetExpanded or resize.
    /// </summary>
    public string Label { get; set; } = "";

    // ---- إعدادات العرض ----
    public static int IconSize { get; set; } = 30;
    public static int BoxSize { get; set; } = 48;
    public static int BoxRadius { get; set; } = 12;
    public static int ItemHeight { get; set; } = 68;

    private static readonly Color BoxNormal = Color.FromArgb(225, 235, 225);
    private static readonly Color BoxActive = Color.FromArgb(34, 139, 34);
    private static readonly Color BoxHover = Color.FromArgb(200, 220, 200);
    // ---- منطقة النص ----
    private Label _label = null!;
    private bool _hovered = false;

    public NavMenuItem()
    {
        Height = ItemHeight;
        Cursor = Cursors.Hand;
        BackColor = Color.Transparent;

        _label = new Label
        {
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
            BackColor = Color.Transparent,
            ForeColor = Color.FromArgb(60, 60, 60),
            Font = GARDETIA.Style.ControlsStyle.coconFont[4],
            Visible = false
        };
        // Forwards label clicks, so clicking the text raises the item's own Click.
        _label.Click += (s, e) => OnClick(e);
        _label.MouseEnter += (s, e) =>
        {
            _hovered = true;
            Invalidate();
        };
        _label.MouseLeave += (s, e) =>
        {
            _hovered = false;
            Invalidate();
        };

        Controls.Add(_label);
        UpdateLayout();
    }

    // ---- ارسم الريكتنجل والأيقونة ----
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var g = e.Graphics;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        // With BoxSize 48 the box starts at x = (64 - 48) / 2 = 8, and it is centred vertically:
        // Height 68 gives y = 10.
        int boxX = (64 - BoxSize) / 2;
        int boxY = (Height - BoxSize) / 2;

        // خلفية الريكتنجل
        using (var boxBrush = new SolidBrush(IsActive ? BoxActive : (_hovered ? BoxHover : BoxNormal)))
        using (var path = RoundedRect(boxX, boxY, BoxSize, BoxSize, BoxRadius))
            g.FillPath(boxBrush, path);

        // حدود خفيفة
        if (!IsActive)
            using (var pen = new Pen(Color.FromArgb(40, 0, 0, 0), 1))
            using (var path = RoundedRect(boxX, boxY, BoxSize, BoxSize, BoxRadius))
                g.DrawPath(pen, path);

        // الأيقونة في نص الريكتنجل
        if (_icon != null)
        {
            // Centres the icon in the box: (48 - 30) / 2 = 9, so for the example box it is drawn
            // at 17, 19.
            int iconX = boxX + (BoxSize - IconSize) / 2;
            int iconY = boxY + (BoxSize - IconSize) / 2;
            g.DrawImage(_icon, iconX, iconY, IconSize, IconSize);
        }
    }

    /// <summary>
    /// Adds the corners clockwise from the top-left, each a quarter arc of diameter 2r, and
    /// CloseFigure joins them with straight edges. The arcs overlap if r is more than half of w or
    /// h.
    /// </summary>
    private static System.Drawing.Drawing2D.GraphicsPath RoundedRect(int x, int y, int w, int h, int r)
    {
        var path = new System.Drawing.Drawing2D.GraphicsPath();
        path.AddArc(x, y, r * 2, r * 2, 180, 90);
        path.AddArc(x + w - r * 2, y, r * 2, r * 2, 270, 90);
        path.AddArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 0, 90);
        path.AddArc(x, y + h - r * 2, r * 2, r * 2, 90, 90);
        path.CloseFigure();
        return path;
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        base.OnMouseEnter(e);
        _hovered = true;
        Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        _hovered = false;
        Invalidate();
    }

    // ---- حافظ على API القديم ----
    public void SetExpanded(bool expanded)
    {
        IsExpanded = expanded;
        _label.Visible = expanded;
        UpdateLayout();
    }

    public void SetActive(bool active)
    {
        IsActive = active;
        Invalidate();
    }

    private void UpdateLayout()
    {
        // Guards the call from OnResize, which can run when the constructor sets Height, before
        // _label is assigned.
        if (_label == null) return;
        // The label starts 10 px right of the box, at 8 + 48 + 10 = 66, and leaves 4 px at the
        // right edge.
        int labelLeft = (64 - BoxSize) / 2 + BoxSize + 10;
        _label.Location = new Point(labelLeft, 0);
        _label.Size = new Size(Width - labelLeft - 4, Height);
        _label.Text = Label;
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        UpdateLayout();
    }
}
