/*
 * Attaches a right-click menu to the sub-item's number label, or detaches it. The menu has one
 * item-quantities entry, enabled only when both the edit privilege and the ItemsTree style check
 * pass.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Global;

namespace GARDETIA.Jalmetro2024.Controls.SubItemFolder
{
    public class SubItemToolStripItemManage
    {
        SubItemControl subItemControl = null;
        /// <summary>
        /// A missing or null table entry gives false through the null-conditional, and only the
        /// exact string "T" grants the right.
        /// </summary>
        private bool Priv_Edit_Item = HelperVars.PrivilegesTable["Edit-Item"]?.ToString() == "T";

        public SubItemToolStripItemManage(SubItemControl subItemControl)
        {
            this.subItemControl = subItemControl;

            // &= keeps the entry enabled only when the privilege and the style check both hold.
            Priv_Edit_Item &= Styling.ISFormInUserStyle("ItemsTree", 0, subItemControl.itemControl.form.DB24.cmd24);
        }

        public async Task CreateMenu()
        {
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            ToolStripItem item = new ToolStripMenuItem();
            item.Text = Functions.getLangStr("ItemQuantities", "");
            item.Name = item.Text;
            item.Enabled = Priv_Edit_Item;
            item.Click += ItemQuantities_Click;
            contextMenuStrip.Items.Add(item);

            subItemControl.LNumber.ContextMenuStrip = contextMenuStrip;
        }
        public async Task RemoveMenu()
        {
            subItemControl.LNumber.ContextMenuStrip = null;
        }

        void ItemQuantities_Click(object sender, EventArgs e)
        {

        }
    }
}
