/*
 * Gives a sub-item row's number label a right-click menu with one item-quantities entry. The entry
 * is enabled only when the user has the Edit-Item privilege and the ItemsTree style check passes.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using static GARDETIA.Global.Functions;
using static GARDETIA.Global.HelperVars;
using GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder
{
    public class SubItemAlmToolStripItemManage
    {
        private SubItemAlmControl subItemControl;
        
        /// <summary>
        /// A missing or non-"T" privilege value leaves this false.
        /// </summary>
        bool Priv_Edit_Item = PrivilegesTable["Edit-Item"]?.ToString() == "T";
        public SubItemAlmToolStripItemManage(SubItemAlmControl subItemControl)
        {
            this.subItemControl = subItemControl;
            
                // The style check can only narrow the privilege, never grant it.
                Priv_Edit_Item &= Styling.ISFormInUserStyle("ItemsTree", 0, subItemControl.itemControl.form.DB24.cmd24);
        }

        /// <summary>
        /// Each call builds a fresh menu strip that replaces any strip already on LNumber.
        /// </summary>
        public async Task CreateMenu()
        {
            ContextMenuStrip _contextMenuStripLNumber = new System.Windows.Forms.ContextMenuStrip();
            ToolStripItem printMenu = new ToolStripMenuItem();
            printMenu.Text = getLangStr("ItemQuantities");
            printMenu.Name = printMenu.Text;
            printMenu.Enabled = Priv_Edit_Item;
            printMenu.Click += ItemQuantities_Click;
            _contextMenuStripLNumber.Items.Add(printMenu);
            subItemControl.LNumber.ContextMenuStrip = _contextMenuStripLNumber;
        }

        public async Task RemoveMenu()
        {
            subItemControl.LNumber.ContextMenuStrip = null;
        }

        private void ItemQuantities_Click(object sender, EventArgs e)
        {
        }
    }
}
