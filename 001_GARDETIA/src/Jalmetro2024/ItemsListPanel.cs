/*
 * Shows a grid of item buttons loaded from MySQL and keeps an invoice cart bound to a
 * DataGridView. LoadAsync reads the rows for one price list on a worker thread and groups them
 * into items with their units. Render then replaces the panel's buttons, and Filter re-renders a
 * subset of the cached list without querying again. Clicking a button adds the item's first unit
 * to the cart, or raises its quantity, and then raises ItemClicked. The _cart list and the grid
 * rows share indices, so every add, edit, delete and clear changes both, and SetCartGrid must be
 * called before clicks reach the cart.
 */
using MySql.Data.MySqlClient;

namespace GARDETIA.Jalmetro2024;

public class ItemsListPanel
{
    // ---- إعداد الأبعاد ----
    private static class BtnConfig
    {
        /// <summary>
        /// Resolved against the process working directory; a missing file leaves the default values
        /// below in place.
        /// </summary>
        private static readonly string ConfigPath = "ConfigFiles/ItemWidthHeight.txt";

        public static int Width { get; private set; } = 120;
        public static int Height { get; private set; } = 60;
        public static int Margin { get; private set; } = 3;

        static BtnConfig()
        {
            Reload();
        }

        /// <summary>
        /// Parses "KEY: value" lines with case-insensitive keys, so "btn_width: 140" sets Width to
        /// 140. Lines with no colon, a non-integer value or an unknown key are skipped. A key that
        /// is absent keeps its last value rather than going back to the default.
        /// </summary>
        public static void Reload()
        {
            if (!File.Exists(ConfigPath)) return;

            foreach (var line in File.ReadAllLines(ConfigPath))
            {
                var trimmed = line.Trim();
                if (string.IsNullOrWhiteSpace(trimmed) || !trimmed.Contains(':')) continue;

                // The split limit of 2 keeps everything after the first colon in the value, so
                // extra colons make int parsing fail and the line is skipped.
                var parts = trimmed.Split(new[] { ':' }, 2);
                var key = parts[0].Trim().ToUpper();
                if (!int.TryParse(parts[1].Trim(), out int value)) continue;

                switch (key)
                {
                    case "BTN_WIDTH": Width = value; break;
                    case "BTN_HEIGHT": Height = value; break;
                    case "BTN_MARGIN": Margin = value; break;
                }
            }
        }
    }

    // ---- الفونتات ----
    private static readonly Font _nameFont = new("Segoe UI", 9f, FontStyle.Bold);
    private static readonly Font _priceFont = new("Segoe UI", 9f);
// ---- الألوان ----
    private static readonly Color BtnBack = Color.FromArgb(45, 70, 110);
    private static readonly Color BtnHover = Color.FromArgb(80, 120, 200);
    private static readonly Color BtnActive = Color.FromArgb(34, 100, 60);
    private static readonly Color PriceClr = Color.FromArgb(180, 220, 255);

    /// <summary>
    /// Shared by both text halves of every button: text is centred on both axes, kept to one line
    /// and cut with an ellipsis when it is wider than the button.
    /// </summary>
    private static readonly StringFormat _sf = new()
    {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap,
    };

    // ---- حالة ----
    private readonly FlowLayoutPanel _flp;
    /// <summary>
    /// Full result of the last LoadAsync; Filter always searches this list, never the subset
    /// currently displayed.
    /// </summary>
    private List<ItemSearcher.ItemResult> _items = [];

    /// <summary>
    /// Shared command that LoadAllItems reuses, overwriting its text and parameters on each load.
    /// </summary>
    private readonly MySqlCommand _cmd;
    private readonly int _priceListId;

    /// <summary>
    /// Null until SetCartGrid is called; while it is null, clicks still raise ItemClicked but add
    /// nothing to the cart.
    /// </summary>
    private DataGridView? _dgv;

// ---- قائمة سلة الفاتورة ----
    private readonly List<CartRow> _cart = [];

    /// <summary>
    /// Raised on the UI thread after the cart has been updated, with the clicked item.
    /// </summary>
    public event Action<ItemSearcher.ItemResult>? ItemClicked;

    /// <summary>
    /// Replaces the grid's columns and attaches its Delete-key and quantity-edit handlers.
    /// </summary>
    public void SetCartGrid(DataGridView dgv)
    {
        _dgv = dgv;
        BuildColumns();
    }

// ---- البناء ----
    public ItemsListPanel(FlowLayoutPanel flp, MySqlCommand cmd, int priceListId = 1)
    {
        _flp = flp;
        _cmd = cmd;
        _priceListId = priceListId;

        // The constructor only styles the panel; nothing is shown until LoadAsync runs.
        _flp.AutoScroll = true;
        _flp.WrapContents = true;
        _flp.Padding = new Padding(4);
        _flp.BackColor = Color.FromArgb(28, 28, 38);
    }

    /// <summary>
    /// A non-blank ItemId restricts the query to children of that parent, and a blank one loads
    /// every item in the price list. Config is reloaded first so new button sizes apply to this
    /// render. Render runs after the await, which resumes on the UI thread when this is called from
    /// WinForms code.
    /// </summary>
    public async Task LoadAsync(string ItemId)
    {
        BtnConfig.Reload();
        _items = await Task.Run(() => LoadAllItems(ItemId));
    
        Render(_items);
    }

    /// <summary>
    /// Case-insensitive substring match on name, id or any unit barcode; for example "12" matches
    /// an item with id "A120". A blank keyword shows the full list again.
    /// </summary>
    public void Filter(string keyword)
    {
        var filtered = string.IsNullOrWhiteSpace(keyword)
            ? _items
            : _items.Where(i =>
                (i.ItemName ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
                (i.ItemId ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
                i.Units.Any(u => (u.Barcode ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase))
            ).ToList();

        Render(filtered);
    }
// ---- بسرعة 1000 صنف بدون فلاشر ----
    private void Render(List<ItemSearcher.ItemResult> items)
    {
        // Suspending layout while swapping possibly thousands of buttons avoids a relayout per
        // control; ResumeLayout(true) lays them all out once.
        _flp.SuspendLayout();
        // Clear removes the old buttons, which are then disposed; their delayed colour reset checks
        // IsDisposed before invoking.
        var oldButtons = new Control[_flp.Controls.Count];
        // The controls are copied out first because Clear empties the collection that the disposal
        // loop needs.
        _flp.Controls.CopyTo(oldButtons, 0);
        _flp.Controls.Clear();
        foreach (var old in oldButtons)
            old.Dispose();

        // Buttons are built into an array and added in one AddRange call rather than one Add per
        // item.
        var buttons = new Control[items.Count];
        for (int i = 0; i < items.Count; i++)
            buttons[i] = BuildButton(items[i]);

        _flp.Controls.AddRange(buttons);
        _flp.ResumeLayout(true);
    }
// ---- زر صنف ----
    private Button BuildButton(ItemSearcher.ItemResult item)
    {
        // Tag carries the item so OnButtonPaint can read its name and price.
        var btn = new Button
        {
            Size = new Size(BtnConfig.Width, BtnConfig.Height),
            Margin = new Padding(BtnConfig.Margin),
            FlatStyle = FlatStyle.Flat,
            BackColor = BtnBack,
            ForeColor = Color.White,
            Cursor = Cursors.Hand,
            Tag = item
        };

        btn.FlatAppearance.BorderColor = Color.FromArgb(70, 110, 180);
        btn.FlatAppearance.BorderSize = 1;
        btn.FlatAppearance.MouseOverBackColor = BtnHover;
        btn.FlatAppearance.MouseDownBackColor = BtnActive;

        // The Paint handler runs after the button's own drawing and covers the whole client area
        // with BackColor and the item's text.
        btn.Paint += OnButtonPaint;

        // Order: cart first, then listeners, then a 150 ms flash of BtnActive. The reset runs on a
        // thread-pool continuation, so it marshals back with Invoke and skips buttons already
        // disposed by a later Render.
        btn.Click += (s, e) =>
        {
            AddToCart(item);
            ItemClicked?.Invoke(item);
            btn.BackColor = BtnActive;
            Task.Delay(150).ContinueWith(_ =>
            {
                if (!btn.IsDisposed)
                    btn.Invoke(() => btn.BackColor = BtnBack);
            });
        };

        return btn;
    }

    /// <summary>
    /// Splits the button into two halves: name on top, price below. With Height 60, halfH is 30,
    /// the name box starts at y+2 and is 28 tall, and the price box starts at y+30 and is 28 tall.
    /// </summary>
    private void OnButtonPaint(object? sender, PaintEventArgs e)
    {
        if (sender is not Button btn) return;
        if (btn.Tag is not ItemSearcher.ItemResult item) return;

        var g = e.Graphics;
        var rect = btn.ClientRectangle;
        int halfH = rect.Height / 2;

        // خلفية
        using var bgBrush = new SolidBrush(btn.BackColor);
        g.FillRectangle(bgBrush, rect);

        // ---- النصف العلوي: اسم الصنف ----
        var nameRect = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, halfH - 2);
        g.DrawString(item.ItemName ?? "", _nameFont, Brushes.White, nameRect, _sf);

        // ---- النصف السفلي: سعر الوحدة الأساسية أو سعر الصنف ----
        double sellPrice = item.Units.Count > 0 ? item.Units[0].SellPrice : 0;
        var priceText = sellPrice > 0 ? sellPrice.ToString("0.00") : "---";

        var priceRect = new Rectangle(rect.X + 2, rect.Y + halfH, rect.Width - 4, halfH - 2);
        using var priceBrush = new SolidBrush(PriceClr);
        g.DrawString(priceText, _priceFont, priceBrush, priceRect, _sf);
    }

    // ---- إدارة السلة ----
    private void AddToCart(ItemSearcher.ItemResult item)
    {
        if (_dgv is null) return;

        // لو الصنف موجود بنفس الوحدة الأساسية يزود الكمية
        var unit = item.Units.Count > 0 ? item.Units[0] : null;
        var existing = _cart.FirstOrDefault(r =>
            r.Item.ItemId == item.ItemId &&
            r.Unit?.Id == unit?.Id);

        if (existing is not null)
        {
            existing.Quantity++;
            RefreshRow(_cart.IndexOf(existing));
        }
        else
        {
            var row = new CartRow
            {
                Item = item,
                Unit = unit,
                Quantity = 1
            };
            _cart.Add(row);
            AddRow(row);
        }
    }

    /// <summary>
    /// Columns are added in the same order that AddRow passes values, so the positional Rows.Add
    /// lines up with them; only colQty is editable.
    /// </summary>
    private void BuildColumns()
    {
        if (_dgv is null) return;

        _dgv.Columns.Clear();
        _dgv.AutoGenerateColumns = false;
        _dgv.RowHeadersVisible = false;
        _dgv.AllowUserToAddRows = false;
        _dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        _dgv.ReadOnly = false;
        _dgv.RightToLeft = RightToLeft.Yes;

        _dgv.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "colName", HeaderText = "الصنف", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, ReadOnly = true
        });
        _dgv.Columns.Add(new DataGridViewTextBoxColumn
            { Name = "colUnit", HeaderText = "الوحدة", Width = 80, ReadOnly = true });
        _dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "colPrice", HeaderText = "السعر", Width = 80, ReadOnly = true});
        _dgv.Columns.Add(new DataGridViewTextBoxColumn
            { Name = "colQty", HeaderText = "الكمية", Width = 70, ReadOnly = false });
        _dgv.Columns.Add(new DataGridViewTextBoxColumn
            { Name = "colTotal", HeaderText = "الإجمالي", Width = 90, ReadOnly = true });
        // Sorting is disabled because reordering grid rows would break the index match with _cart.
        foreach (DataGridViewColumn col in _dgv.Columns)
            col.SortMode = DataGridViewColumnSortMode.NotSortable;

        // حذف الصف
        _dgv.KeyDown += (s, e) =>
        {
            // Removes the same index from both lists so they stay aligned; the range check skips a
            // grid row that has no cart entry.
            if (e.KeyCode == Keys.Delete && _dgv.CurrentRow is not null)
            {
                var idx = _dgv.CurrentRow.Index;
                if (idx >= 0 && idx < _cart.Count)
                {
                    _cart.RemoveAt(idx);
                    _dgv.Rows.RemoveAt(idx);
                }
            }
        };

        // عند تعديل الكمية يدويًا
        _dgv.CellEndEdit += (s, e) =>
        {
            // Only quantity edits are handled. Any positive number is accepted, for example "2.5"
            // sets Quantity to 2.5 and Total to price × 2.5. Zero, a negative number or unparsable
            // text restores the previous quantity in "0.###" form. Parsing uses the current
            // culture.
            if (e.ColumnIndex != _dgv.Columns["colQty"]!.Index) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cart.Count) return;

            var cell = _dgv.Rows[e.RowIndex].Cells["colQty"];
            if (double.TryParse(cell.Value?.ToString(), out double qty) && qty > 0)
            {
                _cart[e.RowIndex].Quantity = qty;
                RefreshRow(e.RowIndex);
            }
            else
            {
                // إعادة القيمة القديمة لو المدخل غلط
                cell.Value = _cart[e.RowIndex].Quantity.ToString("0.###");
            }
        };
    }

    /// <summary>
    /// Appends at the end, matching the _cart.Add made just before the call, so the indices stay
    /// aligned.
    /// </summary>
    private void AddRow(CartRow row)
    {
        if (_dgv is null) return;

        _dgv.Rows.Add(
            row.Item.ItemName,
            row.Unit?.Name ?? "",
            row.Price.ToString("0.00"),
            row.Quantity.ToString("0.###"),
            row.Total.ToString("0.00")
        );
    }

    /// <summary>
    /// Rewrites every cell from the cart row, so a quantity change also updates Total; for example,
    /// price 12.50 at quantity 3 shows 37.50.
    /// </summary>
    private void RefreshRow(int idx)
    {
        if (_dgv is null || idx < 0 || idx >= _dgv.Rows.Count) return;

        var row = _cart[idx];
        _dgv.Rows[idx].Cells["colName"].Value = row.Item.ItemName;
        _dgv.Rows[idx].Cells["colUnit"].Value = row.Unit?.Name ?? "";
        _dgv.Rows[idx].Cells["colPrice"].Value = row.Price.ToString("0.00");
        _dgv.Rows[idx].Cells["colQty"].Value = row.Quantity.ToString("0.###");
        _dgv.Rows[idx].Cells["colTotal"].Value = row.Total.ToString("0.00");
    }

    /// <summary>
    /// Empties the cart and the grid together so they stay aligned.
    /// </summary>
    public void ClearCart()
    {
        _cart.Clear();
        _dgv?.Rows.Clear();
    }

    /// <summary>
    /// Returns a new list built at call time; Item and Unit are the same objects held in the cart,
    /// and Price is the unit's current sell price.
    /// </summary>
    public IReadOnlyList<(ItemSearcher.ItemResult Item, ItemSearcher.ItemUnit? Unit, double Qty, double Price)>
        GetCart() =>
        _cart.Select(r => (r.Item, r.Unit, r.Quantity, r.Price)).ToList();
// ---- جلب بيانات الاصناف اول مره ----
    private List<ItemSearcher.ItemResult> LoadAllItems(string ItemId)
    {
        
        // Keyed by item id so each item appears once, with its units gathered from several rows.
        // The ORDER BY puts each item's units in ascending id, so Units[0], the unit shown and
        // added to the cart, is the lowest-id unit priced in this list.
        var dict = new Dictionary<string, ItemSearcher.ItemResult>();

        try
        {
            // Units are joined to prices on a matching unit within one price list, so a unit
            // without a price row there is not returned, and an item with no priced units does not
            // appear. The ItemParent condition is added only when ItemId is given, and its value
            // is bound as a parameter.
            _cmd.CommandText = $@"SELECT
                        i_tm.itemid         item_id,
                        i_tm.itemstring     item_name,
                        i_tm.itemtype       item_type,
                        i_un.id             units_id,
                        i_un.itemunit       units_name,
                        i_un.quantity       units_quan,
                        i_un.Barcode        units_barcode,
                        i_pr.sellprice      units_sell,
                        i_pr.buyprice       units_buy
                    FROM itemunitequivalent i_un
                    JOIN items              i_tm ON i_tm.itemid      = i_un.theitemid
                    JOIN itemsprices        i_pr ON i_pr.itemid      = i_tm.itemid
                    JOIN itemstypes         i_ty ON i_ty.itemtypeid  = i_tm.itemtype
                    WHERE i_un.itemunit = i_pr.itemunit
                        AND i_pr.pricelistid = '{_priceListId}'
                        {(string.IsNullOrWhiteSpace(ItemId) ? "" : "AND i_tm.ItemParent = @parentId")}
                    ORDER BY i_tm.itemstring, i_un.id;";
            // Clearing is needed because _cmd is shared, and parameters left over from an earlier
            // load would otherwise stay attached.
            _cmd.Parameters.Clear();
            if (!string.IsNullOrWhiteSpace(ItemId))
                _cmd.Parameters.AddWithValue("@parentId", ItemId);

            using var r = _cmd.ExecuteReader();
            while (r.Read())
            {
                var id = r["item_id"]?.ToString() ?? "";
                if (string.IsNullOrWhiteSpace(id)) continue;

                if (!dict.TryGetValue(id, out var item))
                {
                    item = new ItemSearcher.ItemResult
                    {
                        ItemId = id,
                        ItemName = r["item_name"]?.ToString() ?? "",
                        ItemType = r["item_type"]?.ToString() ?? "",
                    };
                    dict[id] = item;
                }

                if (r["units_id"] != DBNull.Value)
                {
                    item.Units.Add(new()
                    {
                        Id = SafeInt(r["units_id"]),
                        Name = r["units_name"]?.ToString() ?? "",
                        Quantity = SafeDouble(r["units_quan"]),
                        Barcode = r["units_barcode"]?.ToString() ?? "",
                        SellPrice = SafeDouble(r["units_sell"]),
                        BuyPrice = SafeDouble(r["units_buy"])
                    });
                }
            }
        }
        catch (Exception ex)
        {
            // On any failure the message is appended to error.log in the working directory, and
            // whatever items were read before the failure are returned. That may be an empty list,
            // in which case Render shows no buttons.
            var logPath = "error.log";
            File.AppendAllText(logPath, $"[ItemsListPanel.LoadAllItems] {ex.Message}\n{ex.StackTrace}\n");
        }

        return [.. dict.Values];
    }

    /// <summary>
    /// Null or non-numeric values become 0.
    /// </summary>
    private static int SafeInt(object? v) => int.TryParse(v?.ToString(), out var i) ? i : 0;

    /// <summary>
    /// Formatted and parsed with any number style in invariant culture, so 12.50 reads the same on
    /// any machine locale; unparsable or null values become 0.
    /// </summary>
    private static double SafeDouble(object? v) =>
        double.TryParse(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0;

    // ---- مودل داخلي للسلة ----
    private class CartRow
    {
        /// <summary>
        /// Set when the row is created in AddToCart.
        /// </summary>
        public ItemSearcher.ItemResult Item { get; set; } = null!;
        public ItemSearcher.ItemUnit? Unit { get; set; }
        /// <summary>
        /// Price and Total are computed on each read rather than stored; a row with no unit is
        /// priced at 0.
        /// </summary>
        public double Price => Unit?.SellPrice ?? 0;
        public double Quantity { get; set; } = 1;
        public double Total => Price * Quantity;
    }
}
