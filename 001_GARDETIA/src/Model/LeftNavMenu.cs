/*
 * Builds a left-docked, collapsible navigation strip. The constructor adds a bottom toggle button
 * and one item per page. Clicking an item makes it the only active one and raises PageChanged with
 * its page. The toggle switches the panel width and tells every item to redraw expanded or
 * collapsed.
 */
using GARDETIA.Properties;

namespace GARDETIA.Model
{
    public class LeftNavMenu : Panel
    {
        private List<NavMenuItem> _items = new();
        private int CollapsedWidth = 64;
        private int ExpandedWidth = 200;
        private bool _expanded;

        public event Action<PagesName>? PageChanged;


        public LeftNavMenu()
        {
            // The panel starts collapsed, matching the default false value of _expanded.
            Width = CollapsedWidth;
            Dock = DockStyle.Left;
            BackColor = Color.FromArgb(245, 245, 243);

            var toggleBtn = new Button
            {
                Text = "»",
                Dock = DockStyle.Bottom,
                Height = 44,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                BackColor = Color.Transparent
            };
            toggleBtn.FlatAppearance.BorderSize = 0;
            toggleBtn.Click += (s, e) => Toggle(toggleBtn);
            Controls.Add(toggleBtn);

            AddItem(PagesName.POS, Resources.icons8_home_48);
            AddItem(PagesName.Invoices, Resources.icons8_invoice_48);
            AddItem(PagesName.PrintingQueue, Resources.icons8_print_48);
            AddItem(PagesName.Settings, Resources.icons8_setting_48);


            // Without this loop the Top-docked items would appear in reverse order, because
            // later-added controls dock first. Reordering them lists the items top to bottom in
            // the order they were added.
            for (int i = 0; i < _items.Count; i++)
            {
                Controls.SetChildIndex(_items[i], (_items.Count - 1) - i);
            }

        }

        /// <summary>
        /// Any page passed to AddItem needs a case here, or it throws.
        /// </summary>
        private string GetName(PagesName pagename) => pagename switch
        {
            PagesName.POS => "الرئيسية",
            PagesName.Items => "الأصناف",
            PagesName.Invoices => "الفواتير",
            PagesName.PrintingQueue => "الطباعة",
            PagesName.Settings => "الإعدادات",
            _ => throw new ArgumentOutOfRangeException(nameof(pagename), $"Not expected page name value: {pagename}"),
        };

        private void AddItem(PagesName pagename, Image? icon = null)
        {
            var item = new NavMenuItem
            {
                Label = GetName(pagename),
                Icon = icon,
                Dock = DockStyle.Top,
            };
            item.Click += (s, e) =>
            {
                // Every item is cleared first, so only the clicked item stays active before
                // subscribers are notified.
                _items.ForEach(i => i.SetActive(false));
                item.SetActive(true);
                PageChanged?.Invoke(pagename);
            };
            _items.Add(item);
            Controls.Add(item);
        }

        private void Toggle(Button btn)
        {
            // Each click flips the state, moving the width between 64 and 200.
            _expanded = !_expanded;
            Width = _expanded ? ExpandedWidth : CollapsedWidth;
            btn.Text = _expanded ? "«" : "»";
            _items.ForEach(i => i.SetExpanded(_expanded));

        }
    }
}
