using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Home;
using GARDETIA.Jalmetro2024;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Model;

namespace GARDETIA
{
    /// <summary>
    /// The main window: the left menu and, beside it, the page chosen from it. Pages are forms
    /// shown as child controls; each is created the first time it is chosen and kept afterwards.
    /// The POS page holds one tab per open sale.
    /// </summary>
    public class MainForm : Form
    {
        public POSFORM posForm;
        private readonly LeftNavMenu navMenu;
        private readonly Panel pagesPanel;
        private readonly System.Windows.Forms.TabControl posTabs;
        private readonly Dictionary<PagesName, Control> pages = new Dictionary<PagesName, Control>();

        public MainForm()
        {
            Text = "GARDETIA";
            Size = Screen.PrimaryScreen.WorkingArea.Size;
            WindowState = FormWindowState.Maximized;
            MinimumSize = new Size(1024, 700);
            KeyPreview = true;

            // Settings, connection (it loads the options), the current user with its privileges,
            // then the words: the pages read all of them.
            Functions.ReadConfigFiles();
            if (!Task.Run(MySQLClass.openConnection).GetAwaiter().GetResult())
                throw new InvalidOperationException("Cannot connect to the database " + GlobalVars.theDBHost + "/" + GlobalVars.theDBName);
            UserParameter.CurrentUser = new Users();
            UserParameter.CurrentUser.retreiveUser("1");
            Privileges.fillPrivilegesTable(UserParameter.CurrentUser.theCategoryId);
            Words.fillLangTable("ar");

            pagesPanel = new Panel { Dock = DockStyle.Fill };
            navMenu = new LeftNavMenu();
            navMenu.PageChanged += ShowForm;
            posTabs = new System.Windows.Forms.TabControl { Dock = DockStyle.Fill };
            posTabs.SelectedIndexChanged += (s, e) =>
            {
                // A new tab is selected as it is added, before its sale is put in it.
                if (posTabs.SelectedTab != null && posTabs.SelectedTab.Controls.Count > 0)
                    posForm = (POSFORM)posTabs.SelectedTab.Controls[0];
            };
            Controls.Add(pagesPanel);
            Controls.Add(navMenu);

            Shown += (s, e) =>
            {
                ShowForm(PagesName.POS);
                Serializer.OpenNotTmpFiles(this);
            };
        }

        public void ShowForm(PagesName page)
        {
            if (!pages.TryGetValue(page, out Control control))
            {
                control = page switch
                {
                    PagesName.POS => posTabs,
                    PagesName.Invoices => AsChild(new InvoicesForm()),
                    PagesName.PrintingQueue => AsChild(new PrintingQueueForm()),
                    PagesName.Settings => AsChild(new SettingForm()),
                    _ => throw new ArgumentOutOfRangeException(nameof(page), $"No page for {page}"),
                };
                pages[page] = control;
                pagesPanel.Controls.Add(control);
                if (page == PagesName.POS)
                    NewSale();
            }
            foreach (Control c in pagesPanel.Controls)
                c.Visible = c == control;
            control.BringToFront();
        }

        /// <summary>
        /// Opens a new sale in its own tab of the POS page and makes it the current one.
        /// </summary>
        private void NewSale()
        {
            var form = new POSFORM("", Jalmetro2024.Global24.FormType.Invoice, Jalmetro2024.Global24.OpType.Sell, Jalmetro2024.Global24.ProcessType.Add);
            form.OnButtonAction += (f, action) =>
            {
                if (action == Enums.ButtonAction.NEW_TAB)
                    NewSale();
            };
            var tab = new TabPage("POS " + (posTabs.TabPages.Count + 1));
            // The page joins the tabs first, so the sale is laid out at the page's real size.
            posTabs.TabPages.Add(tab);
            tab.Controls.Add(AsChild(form));
            posForm = form;
            posTabs.SelectedTab = tab;
        }

        private static Form AsChild(Form form)
        {
            form.TopLevel = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Dock = DockStyle.Fill;
            form.Visible = true;
            return form;
        }
    }
}
