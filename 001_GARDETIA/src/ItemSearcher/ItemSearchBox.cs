/*
 * An item search box. Typing is debounced, then a MySQL query runs on a background task and the
 * matches fill an owner-drawn dropdown panel that sits on the root form. Pressing Enter sends the
 * trimmed text down one path: multi-line QR, account barcode, or weight or plain item lookup.
 * Every single-item pick goes through Pick, which writes the item id into the label above the text
 * box and raises ItemSelected. The _picking and _searchEnabled flags are shared by all the
 * handlers, so text the code sets itself neither starts a search nor clears the id. The query text
 * is read from a file once, and keyword conditions are appended to it on each search.
 */
using Timer = System.Windows.Forms.Timer;
using MySql.Data.MySqlClient; using System; using System.Collections.Generic;
using System.Drawing; using System.IO; using System.Linq; using System.Media;
using System.Text.RegularExpressions; using System.Threading.Tasks; using System.Windows.Forms;
using GARDETIA.Classes; using GARDETIA.Classes.Weighter;
namespace ItemSearcher
{
    // ══════════════════════════════════════════════════════════════════════════
    //  Handles:  barcode lookup, weight barcodes, and multi-line QR
    // ══════════════════════════════════════════════════════════════════════════
    public class ItemSearchBox : UserControl
    {

        /// <summary>
        /// Resolved MySQL connection string.
        /// </summary>
        public string ConnectionString { get; set; } 

        /// <summary>Price list ID passed to the item query.</summary>
        public int PriceListId { get; set; } = 1;

        /// <summary>Minimum typed characters before the search fires.</summary>
        public int MinSearchLength { get; set; } = 1;

        /// <summary>
        /// When false, the TextChanged handler does not trigger a search.
        /// </summary>
        private bool _searchEnabled = true;

        /// <summary>Maximum rows rendered in the dropdown.</summary>
        public int MaxResults { get; set; } = 50;

        /// <summary>When true the text box keeps the selected item name after a pick.</summary>
        public bool KeepTextAfterSelect { get; set; } = true;

        /// <summary>Fired whenever the user selects an item.</summary>
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>Fired when a multi-line QR scan triggers multiple item lookups.</summary>
        public event EventHandler<MultiItemSelectedEventArgs> MultiItemSelected;

        /// <summary>Fired when an account barcode is scanned.</summary>
        public event EventHandler<AccountSelectedEventArgs> AccountSelected;

        /// <summary>Fired when + or - Selected by Keyboard</summary>
        public event EventHandler<KeyEventArgs> AddSubtractEvent;

        // ── Controls ─────────────────────────────────────────────────────────
        private readonly TextBox _txt;
        private readonly ListBox _lst;
        public readonly ItemIdLabel lbl_ItemId;
        private Panel _dropPanel;
        /// <summary>
        /// True while Pick or the QR bundle rewrites the text box. The TextChanged, Enter and
        /// focus-restore paths check it and ignore that rewrite.
        /// </summary>
        private bool _picking;
        /// <summary>
        /// Each keystroke restarts this timer, so a query runs only after DEBOUNCE_MS of no typing.
        /// </summary>
        private readonly Timer _debounce;
        private const int DEBOUNCE_MS = 250;
        private Form _rootForm;   // tracked so we can unsubscribe on reclaim
        static readonly Font _fName = new Font("Segoe UI", 9.5f);
        static readonly Font _fSub = new Font("Segoe UI", 8.0f);
        static readonly Brush _accent = new SolidBrush(Color.FromArgb(66, 133, 244));
        static readonly Brush _selBg = new SolidBrush(Color.FromArgb(230, 240, 255));
        static readonly Pen _div = new Pen(Color.FromArgb(20, 0, 0, 0));
        string? _sql;   // cached

        // ── Constructor ──────────────────────────────────────────────────────
        public ItemSearchBox()
        {
            _txt = new TextBox
            {
                Name = "txt_ItemString",
                Dock = DockStyle.Fill,
                Font = GARDETIA.Style.ControlsStyle.coconFont[4],
                BorderStyle = BorderStyle.FixedSingle
            };

            // Any edit the user makes clears the item id first, so an old id never stays beside
            // changed text. Through the label this can raise ItemUnselected.
            _txt.TextChanged += (s, e) =>
            {
                if (_picking || !_searchEnabled) return;
                ClearItemId();
                string val = _txt.Text;

                // If the text has multiple lines, don't trigger single-item search
                if (val.Contains('\n') || val.Contains('\r') || val.Contains("\\n"))
                    return;

                // Stop then Start restarts the interval. Typing "abc" with 100 ms between keys
                // runs one query, 250 ms after the "c".
                _debounce.Stop();
                if (val.Length >= MinSearchLength) _debounce.Start();
                else HidePanel();
            };
            // Both KeyDown handlers run in the order they were added. Txt_KeyDown handles +/- and
            // dropdown keys, and Txt_EnterKey handles Enter.
            _txt.KeyDown += Txt_KeyDown;
            _txt.KeyDown += Txt_EnterKey;
            // Hiding waits on a short timer, so moving focus into the list does not close the
            // dropdown.
            _txt.LostFocus += (s, e) => ScheduleHide();

            _debounce = new Timer { Interval = DEBOUNCE_MS };
            _debounce.Tick += async (s, e) =>
            {
                _debounce.Stop();
                // The keyword is captured before the await, so the result can be matched against
                // the text as it is afterwards.
                string kw = _txt.Text.Trim();
                if (kw.Length < MinSearchLength) { HidePanel(); return; }
                var results = await Task.Run(() => Query(kw));
                // If the text changed while the query ran, the results are dropped, so an older,
                // slower query cannot overwrite the list for newer text.
                if (_txt.Text.Trim() != kw) return;
                _lst.BeginUpdate(); _lst.Items.Clear();
                foreach (var r in results) _lst.Items.Add(r);
                _lst.EndUpdate();
                if (_lst.Items.Count > 0) ShowPanel(); else HidePanel();
            };

            // Owner-drawn rows are 38 px high, so Lst_DrawItem can draw two lines of text in each
            // one.
            _lst = new ListBox
            {
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 9.5f),
                BorderStyle = BorderStyle.None,
                DrawMode = DrawMode.OwnerDrawFixed,
                ItemHeight = 38,
                IntegralHeight = false,
                BackColor = Color.White,
                RightToLeft = RightToLeft.Yes
            };
            _lst.DrawItem += Lst_DrawItem;
            _lst.MouseClick += (s, e) =>
            {
                // IndexFromPoint returns -1 when the click is below the last row, so nothing is
                // picked.
                int idx = _lst.IndexFromPoint(e.Location);
                if (idx >= 0) Pick((ItemResult)_lst.Items[idx]);
            };
            _lst.KeyDown += Lst_KeyDown;
            _lst.LostFocus += (s, e) => ScheduleHide();

            // The id label sits at the top of the control, and the text box is placed just under
            // it.
            lbl_ItemId = new ItemIdLabel
            {
                Name = "lbl_ItemId",
                Text = "",
                AutoSize = false,
                Width = 70,
                Height = 16,
                Left = 0,
                Top = 0,
                Font = new Font("Segoe UI", 7.5f, FontStyle.Bold),
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Visible = true
            };
            Controls.Add(lbl_ItemId);

            _txt.Dock = DockStyle.None;
            _txt.Left = 0;
            // The label is 16 px high plus a 1 px gap, so the text box top is 17.
            _txt.Top = lbl_ItemId.Height + 1;
            Controls.Add(_txt);
            // If PreferredHeight were 23, this gives 16 + 1 + 23 + 2 = 42.
            Height = lbl_ItemId.Height + 1 + _txt.PreferredHeight + 2;
            // The width follows the control, but the height is forced back to label plus text box
            // whenever the control is resized.
            Resize += (s, e) =>
            {
                _txt.Width = Width;
                Height = lbl_ItemId.Height + 1 + _txt.PreferredHeight + 2;
            };
        }


        // ── Public API ───────────────────────────────────────────────────────

        public override string Text
        {
            get => _txt.Text;
            set
            {
                // Restoring the previous state, instead of forcing true, keeps a box with search
                // disabled disabled.
                bool prevSearchState = _searchEnabled;
                _searchEnabled = false;
                _txt.Text = value;
                _searchEnabled = prevSearchState;
            }
        }
        /// <summary>
        /// These members use new rather than override, so code holding this control as Control or
        /// UserControl gets the base Name, Top and Enabled instead.
        /// </summary>
        public new string Name { get => _txt.Name; set => _txt.Name = value; }
        /// <summary>
        /// Top reports the text box top in parent coordinates. Setting Top = 100 puts the control
        /// at 83, so the text box lands at 100.
        /// </summary>
        public new int Top { get => base.Top + _txt.Top; set => base.Top = value - _txt.Top; }
        public new bool Enabled
        {
            get => _txt.Enabled;
            set
            {
                _txt.Enabled = value;
                base.Enabled = value;
                // Disabling also cancels any pending debounced search and closes the dropdown.
                if (!value) { _debounce.Stop(); HidePanel(); }
            }
        }

        public string ItemId { get => lbl_ItemId.Text; set => lbl_ItemId.Text = value ?? ""; }

        public void ClearItemId()
        {
            // If the label is already empty nothing happens. Otherwise ItemUnselected fires unless
            // it is suppressed.
            lbl_ItemId.Text = "";
        }

        /// <summary>
        /// EnsureDropPanel runs on handle creation, parent change and form activation, because the
        /// root form does not exist yet when the constructor runs.
        /// </summary>
        void RootForm_Activated(object sender, EventArgs e) => EnsureDropPanel();
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); EnsureDropPanel(); }
        protected override void OnParentChanged(EventArgs e) { base.OnParentChanged(e); EnsureDropPanel(); }
        void EnsureDropPanel()
        {
            var root = FindRootForm();
            if (root == null) return;   // not attached yet — try again when it is
            // Drop panel lives in the root form's coordinate space, not its
            // direct parent's, so it can overlay above/below sibling controls
            if (_dropPanel == null)
            {
                // The panel is created once, and the list is moved into it. Later calls only
                // re-parent the panel.
                _dropPanel = new Panel { Visible = false, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
                _dropPanel.Controls.Add(_lst);
            }
            if (_dropPanel.Parent != root)
            {
                // The panel is removed from any previous form before it is added to the new root.
                _dropPanel.Parent?.Controls.Remove(_dropPanel);
                root.Controls.Add(_dropPanel);
                _dropPanel.BringToFront();
                _rootForm = root;
                // Re-check the drop panel whenever the form is activated. Unsubscribe first
                // so a re-parent can't double-wire the handler.
                root.Activated -= RootForm_Activated;
                root.Activated += RootForm_Activated;
            }
        }

        public void RestoreFocusIfIdle()
        {
            // Nothing happens while hidden, disabled or in the middle of a pick.
            if (!Visible || !Enabled || _picking) return;
            _txt.Focus();   // safe to call even if already focused;
        }

        public void SetLocation(int left = -1, int top = -1)
        {
            // -1 means the coordinate is left unchanged. this.Top here is the new Top, so top
            // places the text box, not the label.
            if (left >= 0) this.Left = left;
            if (top >= 0) this.Top = top;
        }

        /// <summary>
        /// Enables search functionality. Called when the user starts scanning.
        /// </summary>
        public void EnableSearch()
        {
            _searchEnabled = true;
            // Lets the id label raise ItemUnselected again when it is cleared.
            lbl_ItemId.SuppressUnselected = false;
        }

        /// <summary>
        /// Disables search functionality and hides the dropdown.
        /// </summary>
        public void DisableSearch()
        {
            _searchEnabled = false;
            // Stops the id label from raising ItemUnselected while search is off. The pending
            // search is cancelled as well.
            lbl_ItemId.SuppressUnselected = true;
            _debounce.Stop();
            HidePanel();
        }



        /// <summary>
        /// Sets the textbox text value without triggering the search handler.
        /// </summary>
        public void SetText(string text)
        {
            bool prevSearchState = _searchEnabled;
            _searchEnabled = false;
            _txt.Text = text;
            _searchEnabled = prevSearchState;
        }
        public void ClearText()
        {
            // The text is cleared first with search off, then the id is cleared, which may raise
            // ItemUnselected, then the dropdown is hidden.
            SetText("");
            ClearItemId();
            HidePanel();
        }


        // ── Show / hide dropdown ──────────────────────────────────────────────
        Form FindRootForm()
        {
            // Walks up the parent chain and returns the first Form it meets, or null while the
            // control is not attached.
            for (Control c = this; c != null; c = c.Parent)
                if (c is Form f) return f;
            return null;
        }
        // Maps a point from this control's client area to the root form's client area.
        Point ToRootClient(Point localPt)
        {
            var root = FindRootForm();
            // Without a root form the point is returned unchanged.
            if (root == null) return localPt;
            return root.PointToClient(this.PointToScreen(localPt));
        }

        void ShowPanel()
        {
            EnsureDropPanel();
            if (_dropPanel == null) return;
            // Shows at most seven rows plus 2 px for the border. Twelve results give 7 * 38 + 2 =
            // 268. Three give 116.
            int h = Math.Min(_lst.Items.Count, 7) * _lst.ItemHeight + 2;
            // The point just below this control's bottom edge is mapped into root-form
            // coordinates, so the panel opens under the box.
            Point pt = ToRootClient(new Point(0, Height));
            _dropPanel.Bounds = new Rectangle(pt.X, pt.Y, Width, h);
            _dropPanel.Visible = true;
            _dropPanel.BringToFront();
            // Focus returns to the text box so the user can keep typing while the list is shown.
            _txt.Focus();
        }
        void HidePanel() { if (_dropPanel != null) _dropPanel.Visible = false; }

        Timer? _hideTimer;
        /// <summary>
        /// The timer is created on first use and restarted on each call. After 120 ms the panel
        /// hides unless the form's active control is the text box or the list.
        /// </summary>
        void ScheduleHide()
        {
            if (_hideTimer == null)
            {
                _hideTimer = new Timer { Interval = 120 };
                _hideTimer.Tick += (s, _) => {
                    _hideTimer.Stop();
                    var active = this.FindForm()?.ActiveControl;
                    if (active != _txt && active != _lst) HidePanel();
                };
            }
            _hideTimer.Stop(); _hideTimer.Start();
        }

        async void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            // Numpad plus and minus are forwarded through AddSubtractEvent and swallowed even when
            // the dropdown is hidden. Because of this they never reach the text.
            if (e.KeyCode == Keys.Add 
                || e.KeyCode == Keys.Subtract)
            { AddSubtractEvent?.Invoke(this, e); e.Handled = true; e.SuppressKeyPress = true; return; }

            if (_dropPanel == null || !_dropPanel.Visible) return;
            switch (e.KeyCode)
            {
                // Down moves focus into the list at its first row, and later keys go to
                // Lst_KeyDown.
                case Keys.Down: if (_lst.Items.Count > 0) { _lst.SelectedIndex = 0; _lst.Focus(); e.Handled = true; } break;
                case Keys.Escape: HidePanel(); e.Handled = true; break;
            }
        }

        /// <summary>
        /// Fetches a full Accounts object by parameter field name.
        /// </summary>
        private GARDETIA.Classes.Accounts? FetchAccount(AccountBarcodeResult accResult)
        {
            try
            {
                // Any exception becomes null, which AccountSelectedEventArgs reports as
                // AccountFound false.
                return Accounts.staticRetreiveAccount(accResult.FieldName, accResult.IdentifierValue, null);
            }
            catch (Exception) { return null; }
        }


        async void Txt_EnterKey(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;

            // When picking or with search off, Enter is not marked handled and passes through.
            if (_picking || !_searchEnabled) return;
            e.Handled = true;
            e.SuppressKeyPress = true;
            _debounce.Stop();

            string raw = _txt.Text.Trim();
            if (raw.Length < MinSearchLength) return;

            // ── Multi-line QR ─────────────────────────────────────────────
            var lines = raw
                .Replace("\\n", "\n")   // literal \n → actual newline
                .Replace("\\r", "\n")   // literal \r → actual newline
                .Split(['\n', '\r'], StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length > 1)
            {
                await HandleMultiLineQR(lines);
                return;
            }

            // ── Account barcode ───────────────────────────────────────────
            var accConfig = AccountBarcodeConfig.Instance;
            if (accConfig.IsEnabled && accConfig.IsAccountBarcode(raw))
            {
                var accResult = accConfig.Decode(raw);
                var account = FetchAccount(accResult);

                // For an account code the text is cleared before the event fires, and no item
                // search runs.
                _txt.Clear();   // clear immediately
                AccountSelected?.Invoke(this,
                    new AccountSelectedEventArgs(accResult, account));
                return;
            }

            // ── Weight barcode check ──────────────────────────────────────
            var config = WeightBarcodeConfig.Instance;
            WeightBarcodeResult weightResult = null;
            // The weight is decoded here only to attach to the pick. Query decodes it again by
            // itself so it searches by the item barcode part.
            if (config.IsEnabled && config.IsWeightBarcode(raw))
                weightResult = config.Decode(raw);

            // ── Normal single-item lookup ─────────────────────────────────
            try
            {
                var results = await Task.Run(() => Query(raw));
                // Exactly one match is picked at once. Several matches fill the dropdown with the
                // first row selected.
                if (results.Count == 1)
                {
                    Pick(results[0], weightResult);
                }
                else if (results.Count > 1)
                {
                    _lst.BeginUpdate(); _lst.Items.Clear();
                    foreach (var r in results) _lst.Items.Add(r);
                    _lst.EndUpdate();
                    ShowPanel();
                    _lst.SelectedIndex = 0;

                }
                // The alarm sound plays for zero or several matches.
                if (results.Count != 1)
                    new SoundPlayer(@"SystemFiles\Sounds\Alarm.wav").Play();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles multi-line QR content where each line is a barcode.
        /// Each line is processed independently (weight/account/item).
        /// All results are bundled into a single MultiItemSelectedEventArgs.
        /// </summary>
        async Task HandleMultiLineQR(string[] lines)
        {
            var cfg = WeightBarcodeConfig.Instance;
            var multiArgs = new MultiItemSelectedEventArgs();
            var notFound = new List<string>();

            foreach (string line in lines)
            {
                string kw = line.Trim();
                if (kw.Length == 0) continue;

                // Check weight barcode first
                WeightBarcodeResult weightResult = null;
                // The weight is decoded before the account check. If the line turns out to be an
                // account code, the decoded weight is discarded.
                if (cfg.IsEnabled && cfg.IsWeightBarcode(kw))
                    weightResult = cfg.Decode(kw);

                // Check account barcode
                var accConfig = AccountBarcodeConfig.Instance;
                if (accConfig.IsEnabled && accConfig.IsAccountBarcode(kw))
                {
                    var accResult = accConfig.Decode(kw);
                    var account = FetchAccount(accResult);
                    AccountSelected?.Invoke(this,
                        new AccountSelectedEventArgs(accResult, account));
                    continue;
                }

                // Normal item lookup
                try
                {
                    var results = await Task.Run(() => Query(kw));
                    if (results.Count >= 1)
                        multiArgs.Items.Add(new ItemSelectedEventArgs(results[0], weightResult));
                    else
                        notFound.Add(kw);
                }
                catch (Exception) { }
            }

            // Fire bundled multi-item event
            if (multiArgs.Items.Count == 0) return;

            // _picking makes TextChanged ignore the Clear, so no search starts and ClearItemId is
            // not called.
            _picking = true;
            _debounce.Stop(); HidePanel();
            _txt.Clear();
            _picking = false;

            MultiItemSelected?.Invoke(this, multiArgs);

            _ = notFound.Count;
        }

        void Lst_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Enter picks the highlighted row without weight data. Escape closes the list and
                // hands focus back to the text box.
                case Keys.Enter: if (_lst.SelectedItem is ItemResult r) { Pick(r); e.Handled = true; } break;
                case Keys.Escape: HidePanel(); _txt.Focus(); e.Handled = true; break;
            }
        }

        void Pick(ItemResult item, WeightBarcodeResult weightData = null)
        {
            // The flags must be set before the text changes: otherwise TextChanged would call
            // ClearItemId and wipe the id written just below.
            _picking = true;
            _debounce.Stop(); 
            HidePanel();
            if (KeepTextAfterSelect)
            {
                ItemId = item.ItemId;        // show item id in the ID label
                _searchEnabled = false;        // suppress TextChanged re-search
                _txt.Text = item.ItemName;  // show the actual item name, not the barcode
                // The name is selected so the next scan or keystroke replaces it.
                _txt.SelectAll();
                _searchEnabled = true;         // re-enable after the text change settles
            }
            else
            {
                // The TextChanged handler skips ClearItemId while _picking is set, so the id has
                // to be cleared here explicitly.
                ClearItemId();    // also clear the ID label so both fields reset together
                _txt.Clear();
            }
            _picking = false;
            // The event fires only after both flags are restored, so handlers can set the text and
            // have the usual behavior.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(item, weightData));
            _txt.Focus();
        }

        // ── Query ────────────────────────────────────────────────────────────
        // The item SQL file is read once and cached for later searches.

        private List<ItemResult> Query(string kw)
        {
            // ── Sanitize: strip newlines and any trailing \n text the scanner leaks ──
            kw = kw.Split(['\n', '\r'], StringSplitOptions.RemoveEmptyEntries)[0].Trim();
            kw = kw.Split(["\\n", "\\r"], StringSplitOptions.RemoveEmptyEntries)[0].Trim();

            // ── Weight barcode detection ──────────────────────────────────
            var config = WeightBarcodeConfig.Instance;
            if (config.IsEnabled && config.IsWeightBarcode(kw))
            {
                var result = config.Decode(kw);
                // For a weight barcode the search uses its item barcode part instead of the full
                // scanned code.
                kw = result.ItemBarcode;
            }

            // ── Account barcode — skip item search entirely ───────────────
            var accConfig = AccountBarcodeConfig.Instance;
            // Typed or debounced account codes return no items. Enter handles account codes before
            // it ever calls Query.
            if (accConfig.IsEnabled && accConfig.IsAccountBarcode(kw))
                return new List<ItemResult>();

            // ── Load SQL ──────────────────────────────────────────────────
            if (_sql == null)
                _sql = File.ReadAllText("ConfigFiles/ItemsQuery.txt");


            // keywords match both searchable and barcode fields
            // Either all keywords match the barcode, or all keywords match the searchable text
            string[] keywords = kw.Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries);
            if (keywords.Length == 0) return new List<ItemResult>();

            var searchableConds = new List<string>();
            var barcodeConds = new List<string>();
            for (int i = 0; i < keywords.Length; i++)
            {
                searchableConds.Add($"i_tm.itemstring LIKE @w{i}");
                barcodeConds.Add($"i_un.Barcode   LIKE @w{i}");
            }

            string where = $"({string.Join(" AND ", barcodeConds)} OR {string.Join(" AND ", searchableConds)})";
            string finalSql = _sql + "\n  AND  " + where
                                    + "\nLIMIT @max";

            // Collect rows into a dictionary keyed by ItemId so multiple unit
            // rows for the same item are merged into one ItemResult
            var itemDict = new Dictionary<string, ItemResult>();
            try
            {
                // Each query opens its own connection, and the using declarations close it when
                // the method returns.
                using var conn = new MySqlConnection(ConnectionString);
                conn.Open();
                using var cmd = new MySqlCommand(finalSql, conn);
                for (int i = 0; i < keywords.Length; i++)
                    cmd.Parameters.AddWithValue($"@w{i}", "%" + keywords[i] + "%");
                cmd.Parameters.AddWithValue("@pl", PriceListId);
                // One row comes back per unit, so rows are capped at ten times MaxResults (500 by
                // default) before they are grouped into items.
                cmd.Parameters.AddWithValue("@max", MaxResults * 10);   // raw row cap, not item cap
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    // A null item_id becomes "", so every such row merges into one entry.
                    string id = r["item_id"]?.ToString() ?? "";

                    // The first row for an id sets the name and type, and later rows for that id
                    // only add units.
                    if (!itemDict.TryGetValue(id, out var result))
                    {
                        result = new ItemResult
                        {
                            ItemId = id,
                            ItemName = r["item_name"]?.ToString() ?? "",
                            ItemType = r["item_type"]?.ToString() ?? ""
                        };
                        itemDict[id] = result;
                    }

                    result.Units.Add(new ItemUnit
                    {
                        Id = SafeInt(r["units_id"]),
                        Name = r["units_name"]?.ToString() ?? "",
                        Quantity = SafeDouble(r["units_quan"]),
                        Barcode = r["units_barcode"]?.ToString() ?? "",
                        SellPrice = SafeDouble(r["units_sell"]),
                        BuyPrice = SafeDouble(r["units_buy"]),
                    });
                }
            }
            catch (Exception) { }

            var results = new List<ItemResult>(itemDict.Values);
            // The list is trimmed to MaxResults items after the rows are merged.
            if (results.Count > MaxResults) results = results.GetRange(0, MaxResults);
            return results;
        }

        // ── Helpers ───────────────────────────────────────────────────────────
        static string[] Csv(object v) => v == DBNull.Value || v == null ? [] : v.ToString().Split(',');
        /// <summary>
        /// Null or non-numeric values become 0.
        /// </summary>
        static int SafeInt(object v) => int.TryParse(v?.ToString(), out int i) ? i : 0;
        /// <summary>
        /// Invariant culture is used both when formatting and when parsing, so "12.50" reads as
        /// 12.5 whatever the UI culture. A failed parse gives 0.
        /// </summary>
        static double SafeDouble(object v) => double.TryParse(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any,
                                                               System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;

        // ── Owner-draw row ────────────────────────────────────────────────────

        void Lst_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Guards against index -1, which is passed when the list is empty.
            if (e.Index < 0 || e.Index >= _lst.Items.Count) return;
            var item = (ItemResult)_lst.Items[e.Index];
            bool sel = (e.State & DrawItemState.Selected) != 0;

            e.Graphics.FillRectangle(sel ? _selBg : Brushes.White, e.Bounds);
            // A selected row also gets a 3 px accent bar on its right edge, the leading side for
            // right-to-left text.
            if (sel) e.Graphics.FillRectangle(_accent, new Rectangle(e.Bounds.Right - 3, e.Bounds.Y, 3, e.Bounds.Height));

            // Row 1: item name
            var r1 = new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width - 10, e.Bounds.Height / 2 + 2);
            TextRenderer.DrawText(e.Graphics, item.ItemName, _fName, r1,
                sel ? Color.Black : SystemColors.WindowText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft);

            // Row 2: unit · price · unit count, or ID
            string sub = item.Units.Count > 0
                ? $"{item.Units[0].Name}  ·  {item.Units[0].SellPrice:F2}  ·  {item.Units.Count} وحدة"
                : "ID " + item.ItemId;
            var r2 = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + e.Bounds.Height / 2, e.Bounds.Width - 10, e.Bounds.Height / 2);
            TextRenderer.DrawText(e.Graphics, sub, _fSub, r2, Color.Gray,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft);

            // A faint line on the row's bottom pixel separates it from the next row.
            e.Graphics.DrawLine(_div, e.Bounds.X, e.Bounds.Bottom - 1, e.Bounds.Right, e.Bounds.Bottom - 1);
        }
    }
}
