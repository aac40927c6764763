namespace GARDETIA.Style
{
    /// <summary>
    /// Tab strip whose pages hold panels that already exist on the form; it fills its parent.
    /// </summary>
    public class TabControl : System.Windows.Forms.TabControl
    {
        public TabControl()
        {
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// No page for adding tabs is offered while this is false.
        /// </summary>
        public bool ShowAddButton { get; set; }

        /// <summary>
        /// Each panel becomes the page captioned by the name at the same index.
        /// </summary>
        public void AddTabs(IEnumerable<Control> panels, IEnumerable<string> names)
        {
            var nameList = names.ToList();
            int i = 0;
            foreach (var panel in panels)
            {
                var page = new TabPage(i < nameList.Count ? nameList[i] : panel.Name);
                panel.Parent?.Controls.Remove(panel);
                panel.Dock = DockStyle.Fill;
                panel.Visible = true;
                page.Controls.Add(panel);
                TabPages.Add(page);
                i++;
            }
        }
    }
}
