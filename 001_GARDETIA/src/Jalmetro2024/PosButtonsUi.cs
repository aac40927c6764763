/*
 * Lays out a TableLayoutPanel as an evenly divided grid of flat buttons from a list of POSButtons
 * definitions, and routes both button clicks and keyboard hotkeys to the same onClick callback.
 * Build clears and refills the grid, then registers a KeyDown handler on the form that owns the
 * panel. Two static dictionaries share the handler bookkeeping: one per form so everything can be
 * removed when the form closes, and one per panel so a rebuild replaces its handler instead of
 * stacking another. Build must run after the panel has been placed on a Form, otherwise no hotkeys
 * are attached. HotkeyLabel turns a key combination into caption text.
 */
using GARDETIA.Classes;

namespace GARDETIA.Jalmetro2024
{
    /// <summary>Builds the touch-button grid for the POS screen and manages click + keyboard-hotkey handling.</summary>
    public static class PosButtonsUi
    {
        /// <summary>
        /// Flat-style palette: BtnBack is the resting button colour, BtnHover and BtnDown go into
        /// FlatAppearance for the mouse-over and pressed states, and TlpBack fills the panel behind
        /// the buttons.
        /// </summary>
        static readonly Color BtnBack = Color.FromArgb(45, 70, 110);
        static readonly Color BtnHover = Color.FromArgb(80, 120, 200);
        static readonly Color BtnDown = Color.FromArgb(55, 90, 160);
        static readonly Color BtnBorder = Color.FromArgb(70, 110, 180);
        static readonly Color BtnFore = Color.White;
        static readonly Color TlpBack = Color.FromArgb(28, 28, 38);

        // Keyboard hotkeys attach to the owning Form's KeyDown. Tracked per-form and
        // cleaned up when the form closes.
        static readonly Dictionary<Form, List<KeyEventHandler>> _handlers = [];

        // The handler most recently attached for each panel, so a rebuild replaces it.
        static readonly Dictionary<Control, (Form Form, KeyEventHandler Handler)> _panelHandlers = [];

        public static void Build(TableLayoutPanel tlp, List<POSButtons> buttons, Action<POSButtons> onClick)
        {
            // A null panel, null list or empty list leaves the panel untouched, including any
            // existing hotkey handler.
            if (tlp == null || buttons == null || buttons.Count == 0)
            {
                return;
            }

            tlp.SuspendLayout();
            try
            {
                tlp.Controls.Clear();
                tlp.RowStyles.Clear();
                tlp.ColumnStyles.Clear();

                // The grid is sized by the furthest cell any button reaches; a button at Col 2
                // with ColSpan 2 ends at column 4, so four columns are created. Math.Max keeps at
                // least one row and one column.
                int cols = Math.Max(1, buttons.Max(b => b.Col + b.ColSpan));
                int rows = Math.Max(1, buttons.Max(b => b.Row + b.RowSpan));

                tlp.ColumnCount = cols;
                tlp.RowCount = rows;
                tlp.Dock = DockStyle.Fill;
                tlp.Padding = new Padding(4);
                tlp.BackColor = TlpBack;
                tlp.RightToLeft = RightToLeft.No;

                for (int i = 0; i < cols; i++)
                {
                    // Every column gets an equal percentage share, so four columns get 25% each;
                    // the rows below are split the same way.
                    tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / cols));
                }

                for (int i = 0; i < rows; i++)
                {
                    tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / rows));
                }

                foreach (POSButtons btn in buttons)
                {
                    // When a hotkey is set, it appears on a second line of the caption, for
                    // example "Pay" with Ctrl+F1 becomes "Pay\n[Ctrl+F1]".
                    string label = btn.Hotkey != Keys.None ? $"{btn.Text}\n[{HotkeyLabel(btn.Hotkey)}]" : btn.Text;

                    Button b = new()
                    {
                        Text = label,
                        Dock = DockStyle.Fill,
                        Margin = new Padding(4),
                        Font = new Font("Segoe UI", 10.5f, FontStyle.Bold),
                        Tag = btn,
                        Cursor = Cursors.Hand,
                        FlatStyle = FlatStyle.Flat,
                        BackColor = BtnBack,
                        ForeColor = BtnFore,
                        UseMnemonic = false,
                        TextAlign = ContentAlignment.MiddleCenter
                    };
                    // These FlatAppearance colours only take effect because FlatStyle is Flat.
                    b.FlatAppearance.BorderColor = BtnBorder;
                    b.FlatAppearance.BorderSize = 1;
                    b.FlatAppearance.MouseOverBackColor = BtnHover;
                    b.FlatAppearance.MouseDownBackColor = BtnDown;

                    POSButtons captured = btn;
                    // The click hands back the POSButtons definition itself, which is also kept in
                    // Tag, so the caller decides what the button does.
                    b.Click += (_, __) => onClick(captured);

                    tlp.Controls.Add(b, btn.Col, btn.Row);

                    if (btn.ColSpan > 1)
                    {
                        tlp.SetColumnSpan(b, btn.ColSpan);
                    }

                    if (btn.RowSpan > 1)
                    {
                        tlp.SetRowSpan(b, btn.RowSpan);
                    }
                }
            }
            finally
            {
                // Layout is resumed in finally so that an exception while adding buttons cannot
                // leave the panel with layout suspended.
                tlp.ResumeLayout(true);
            }

            AttachKeyHandler(tlp, buttons, onClick);
        }

        static void AttachKeyHandler(Control tlp, List<POSButtons> buttons, Action<POSButtons> onClick)
        {
            // Any handler from an earlier Build of this panel is removed first, so one key press
            // never fires a button twice after a rebuild.
            if (_panelHandlers.TryGetValue(tlp, out (Form Form, KeyEventHandler Handler) prev))
            {
                prev.Form.KeyDown -= prev.Handler;
                if (_handlers.TryGetValue(prev.Form, out List<KeyEventHandler> prevList))
                {
                    prevList.Remove(prev.Handler);
                }
                _panelHandlers.Remove(tlp);
            }

            // A panel that is not yet on a Form gets no hotkeys; its earlier handler has already
            // been removed above.
            if (tlp.TopLevelControl is not Form topLevel)
            {
                return;
            }

            // Ensure the form itself sees key events even when a child control (e.g. a textbox) has focus
            topLevel.KeyPreview = true;

            // Hotkeys are stored with their modifier flags, so Ctrl+F1 and F1 are separate keys.
            // When two buttons share a hotkey, the first in the list wins.
            Dictionary<Keys, POSButtons> map = buttons.Where(b => b.Hotkey != Keys.None)
                .GroupBy(b => b.Hotkey).ToDictionary(g => g.Key, g => g.First());

            // Skip key events while the grid or any of its parents is hidden, so a grid that
            // is not currently shown does not react to hotkeys.
            static bool IsControlVisibleChain(Control c)
            {
                for (Control cur = c; cur != null; cur = cur.Parent)
                {
                    if (!cur.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }

            KeyEventHandler handler = (sender, e) =>
            {
                // e.KeyData carries the modifier bits, so only the exact combination matches an
                // entry in the map.
                if (!map.ContainsKey(e.KeyData))
                {
                    return;
                }

                if (!IsControlVisibleChain(tlp))
                {
                    return;
                }

                // Only process when our top-level form is the active form.
                if (!ReferenceEquals(topLevel, Form.ActiveForm))
                {
                    return;
                }

                e.Handled = true;
                // SuppressKeyPress keeps the key from also reaching the focused control, such as
                // typing into a textbox.
                e.SuppressKeyPress = true;
                onClick(map[e.KeyData]);
            };

            // FormClosed is hooked only on the first attachment for each form, so closing runs
            // DetachAll once.
            if (!_handlers.ContainsKey(topLevel))
            {
                _handlers[topLevel] = [];
                topLevel.FormClosed += (s, e) => DetachAll(topLevel);
            }

            _handlers[topLevel].Add(handler);
            topLevel.KeyDown += handler;
            _panelHandlers[tlp] = (topLevel, handler);

            // Each Build replaces the panel's previous handler; it is removed when this panel is
            // disposed or the form closes.
            tlp.Disposed += (s, e) =>
            {
                // This undoes the registration if the panel is disposed before the form closes.
                topLevel.KeyDown -= handler;
                _panelHandlers.Remove(tlp);
                if (_handlers.TryGetValue(topLevel, out List<KeyEventHandler> handlers))
                {
                    handlers?.Remove(handler);
                }
            };
        }

        /// <summary>Unregister every dynamic hotkey handler attached to the form. Called
        /// when the form is closing.</summary>
        public static void DetachAll(Form topLevel)
        {
            if (topLevel == null)
            {
                return;
            }

            // A form with nothing registered, including one already detached, is ignored.
            if (_handlers.TryGetValue(topLevel, out List<KeyEventHandler> handlers))
            {
                foreach (KeyEventHandler h in handlers)
                {
                    topLevel.KeyDown -= h;
                }
                _handlers.Remove(topLevel);
            }
        }

        public static string HotkeyLabel(Keys k)
        {
            if (k == Keys.None)
            {
                return "";
            }

            // Keys.Modifiers and Keys.KeyCode split the value into modifier bits and the base key,
            // so Control|Shift|F5 gives "Ctrl+Shift+F5".
            int mods = (int)(k & Keys.Modifiers);
            Keys key = k & Keys.KeyCode;
            string s = "";
            if ((mods & (int)Keys.Control) != 0)
            {
                s += "Ctrl+";
            }

            if ((mods & (int)Keys.Alt) != 0)
            {
                s += "Alt+";
            }

            if ((mods & (int)Keys.Shift) != 0)
            {
                s += "Shift+";
            }

            // Modifiers are always listed in the order Ctrl, Alt, Shift, and the base key uses the
            // enum name, such as "F5" or "D1".
            return s + key.ToString();
        }
    }
}
