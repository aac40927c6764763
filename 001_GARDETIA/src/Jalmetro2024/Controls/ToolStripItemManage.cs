/*
 * Builds the right-click menus for one item row and handles their clicks. The number label gets a
 * delete entry and, for serial-tracked items, a submenu of serial reports. The price label gets a
 * menu of price-list prices, cost and last buy price, and clicking any of these copies that price
 * into the price box. Privilege flags are read from the shared privileges table when the object is
 * created, and user style checks in the constructor narrow them further. The status handlers write
 * a one-letter code to the row's order detail and recolor the number label to match.
 */
using System;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Style;


namespace GARDETIA.Jalmetro2024.Controls
{
    public class ToolStripItemManage
    {
        /// <summary>
        /// True only when the entry is exactly "T"; the null-conditional makes a null entry give
        /// false instead of throwing.
        /// </summary>
        private bool Priv_Edit_Item = (HelperVars.PrivilegesTable["Edit-Item"]?.ToString() == "T");
        /// <summary>
        /// True only for "F". The values "B", "S" and "T" are split apart later in CreatePriceMenu,
        /// and "F" blocks the whole price menu there.
        /// </summary>
        private bool NotPriv_SeePrice = HelperVars.PrivilegesTable["Invoice-Item-Cost"].ToString() == "F";

        private ItemControl itemControl;
        private bool Priv_Items_Details;

        public ToolStripItemManage(ItemControl itemControl)
        {
            this.itemControl = itemControl;
            // Editing also requires the items-tree style check, run through the row's form
            // database command.
            Priv_Edit_Item = Priv_Edit_Item &&
                       Classes.Styling.ISFormInUserStyle("ItemsTree", 0, itemControl.form.DB24.cmd24);
            // Either of the two detail styles is enough to set this flag.
            this.Priv_Items_Details = Classes.Styling.ISFormInUserStyle("ItemsDetails") ||
                 Classes.Styling.ISFormInUserStyle("ItemsDetailsEdit");
        }

        public async Task CreateMenu()
        {
            ContextMenuStrip itemContextMenuStrip = new ContextMenuStrip();

            // Delete Item
            itemContextMenuStrip.Items.Add(
                GetItemMenu(
                    GARDETIA.Global.Functions.getLangStr("Delete", ""),
                    !GARDETIA.Global.Vars.DisplayApp,
                    DeleteItem_Click));

            // Serials
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial != 0)
            {
                // The parent entry has no click handler and only opens the submenu. The report
                // entries are added as remaining, sold, expired, which differs from the order they
                // are created in.
                var SerialsMenuItem = GetItemMenu("تقارير سيريالات");

                var SoldSerialsMenuItem = GetItemMenu(
                    "السيريلات المباعة", true, SoldSerials_Click);

                var ExpiredSerialsMenuItem = GetItemMenu(
                    "السيريلات منتهية الكفالة", true, ExpiredSerials_Click);

                var LeftSerialsMenuItem = GetItemMenu(
                    "السيريلات المتبقية", true, LeftSerials_Click);

                SerialsMenuItem.DropDownItems.Add(LeftSerialsMenuItem);
                SerialsMenuItem.DropDownItems.Add(SoldSerialsMenuItem);
                SerialsMenuItem.DropDownItems.Add(ExpiredSerialsMenuItem);

                itemContextMenuStrip.Items.Add(SerialsMenuItem);
            }

            // The menu opens when the user right-clicks the row's number label.
            itemControl.L_Number.ContextMenuStrip = itemContextMenuStrip;
        }



        /// <summary>
        /// A partial status is stored as "M", then SEP, then the quantity text. An existing partial
        /// value is split back out so the edit panel opens prefilled.
        /// </summary>
        private void PartialReadyItem_Click(object sender, EventArgs e)
        {
            var portion = "";

            if (itemControl.OrderDet.Status.StartsWith("M"))
            {
                portion = itemControl.OrderDet.Status.Split(GARDETIA.Global.HelperVars.SEP)[1];
            }

            portion =
                    ScreenMessages.GetPanelEditText("الكمية", false, editText: portion);

            // Clearing the input cancels the partial status and resets the row to "B" with its
            // normal color.
            if (string.IsNullOrWhiteSpace(portion))
            {
                itemControl.OrderDet.Status = "B";
                // Odd row numbers get color (0,0) and even ones (9,0), which gives alternating
                // rows. int.Parse throws if the label text is not an integer.
                itemControl.L_Number.BackColor = int.Parse(itemControl.L_Number.Text) % 2 != 0 ? ControlsStyle.getColor(0, 0) : ControlsStyle.getColor(9, 0);
                return;
            }

            if (double.TryParse(portion, out double portionDouble) == true)
            {
                double.TryParse(itemControl.txt_Quantity.Text, out double totalQty);

                if (portionDouble <= 0)
                {
                    BeautifulDialog.ShowError("خطأ", "يجب أن تكون الكمية أكبر من صفر");
                    return;
                }

                // The portion must be strictly between 0 and the row quantity. With a quantity of
                // 10, 4 is accepted but 10 and 0 are rejected.
                if (portionDouble >= totalQty)
                {
                    BeautifulDialog.ShowError("خطأ", "يجب أن تكون الكمية أقل من الكمية الأصلية");
                    return;
                }
            }
            else
            {
                BeautifulDialog.ShowError("خطأ", "الكمية غير صالحة");
                return;
            }

            // The text exactly as the user typed it is stored, not the parsed double.
            itemControl.OrderDet.Status = "M" + GARDETIA.Global.HelperVars.SEP + portion;

            itemControl.L_Number.BackColor = Color.Magenta;
        }

        /// <summary>
        /// Resets to status "B" using the same odd/even coloring as a cancelled partial.
        /// </summary>
        private void UndefinedItem_Click(object sender, EventArgs e)
        {
            itemControl.OrderDet.Status = "B";
            itemControl.L_Number.BackColor = Int32.Parse(itemControl.L_Number.Text) % 2 != 0 ? ControlsStyle.getColor(0, 0) : ControlsStyle.getColor(9, 0);
        }

        private void NotReadyItem_Click(object sender, EventArgs e)
        {
            itemControl.OrderDet.Status = "R";
            itemControl.L_Number.BackColor = Color.Red;
        }

        private void ReadyItem_Click(object sender, EventArgs e)
        {
            itemControl.OrderDet.Status = "G";
            itemControl.L_Number.BackColor = Color.Green;
        }

        private void LeftSerials_Click(object sender, EventArgs e)
        {

        }

        private void ExpiredSerials_Click(object sender, EventArgs e)
        {

        }

        private void SoldSerials_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The display text also becomes the item's Name. A null ClickEvent gives an entry that
        /// does nothing, used for parent submenus.
        /// </summary>
        private ToolStripMenuItem GetItemMenu(string Name, bool Enabled = true, EventHandler? ClickEvent = null)
        {
            var Menu = new ToolStripMenuItem();
            Menu.Text = Name;
            Menu.Name = Menu.Text;
            Menu.Enabled = Enabled;
            if (ClickEvent != null)
            { Menu.Click += ClickEvent; }
            return Menu;
        }


        /// <summary>
        /// Builds and immediately shows the price menu. It does nothing when prices are hidden or
        /// no item is selected.
        /// </summary>
        public async Task CreatePriceMenu()
        {
            if (NotPriv_SeePrice ||
                string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text)) return;

            try
            {
                // The old menu is detached first, so if the try block fails no stale menu stays
                // attached.
                itemControl.L_Price.ContextMenuStrip = null;

                // A unit filter is passed only when a unit is selected and unit equivalents are
                // enabled; otherwise an empty string is sent.
                var oUnitStr = (itemControl.cmb_Unit.SelectedItem != null && Jalmetro2024.Global24.StaticVars.EnableItemUnitEquivalent) ? ((Classes.ItemUnitEquivalent)itemControl.cmb_Unit.SelectedItem).ItemUnit : "";

                DataTable priceListTable = Classes.ItemsPrices.GetListPricesItemUnit(itemControl.txt_ItemString.lbl_ItemId.Text,
                    oUnitStr, itemControl.form.DB24.cmd24);

                string PriceType, PriceTypeStr;

                var priv_Cost = GARDETIA.Global.HelperVars.PrivilegesTable["Invoice-Item-Cost"].ToString();

                // "T" shows both buy and sell prices, "B" only buy prices and "S" only sell
                // prices.
                var NotPriv_SeeBuyPrice = priv_Cost != "B" && priv_Cost != "T";
                var NotPriv_SeeSellPrice = priv_Cost != "S" && priv_Cost != "T";

                var priceMenu = new ContextMenuStrip();

                foreach (DataRow pl in priceListTable.Rows)
                {
                    // Each price-list row gets two passes. The first uses the price type that
                    // matches the operation (buy for Buy and ReturnBuy, sell otherwise) and the
                    // second uses the other type, so the relevant price appears first.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i == 0)
                        {
                            PriceType = itemControl.form.opType == Global24.OpType.Buy ||
                                       itemControl.form.opType ==
                                       OpType.ReturnBuy ? "Buy" : "Sell";
                            PriceTypeStr = itemControl.form.opType == Global24.OpType.Buy ||
                                       itemControl.form.opType ==
                                       OpType.ReturnBuy ? GARDETIA.Global.Functions.getLangStr("Buy", "") : GARDETIA.Global.Functions.getLangStr("Sell", "");
                        }
                        else
                        {
                            PriceType = itemControl.form.opType == Global24.OpType.Buy ||
                                       itemControl.form.opType ==
                                       OpType.ReturnBuy ? "Sell" : "Buy";
                            PriceTypeStr = itemControl.form.opType == Global24.OpType.Buy ||
                                       itemControl.form.opType ==
                                       OpType.ReturnBuy ? GARDETIA.Global.Functions.getLangStr("Sell", "") : GARDETIA.Global.Functions.getLangStr("Buy", "");
                        }

                        // A skipped pass also skips the break below. For a type-"1" row whose
                        // first type is hidden, the second pass can still add the other type.
                        if (NotPriv_SeeBuyPrice && PriceType.StartsWith("Buy"))
                            continue;
                        if (NotPriv_SeeSellPrice && PriceType.StartsWith("Sell"))
                            continue;

                        ToolStripItem priceListOption = new ToolStripMenuItem();
                        // The column read is the type in lower case plus "price", giving
                        // "buyprice" or "sellprice". Type-"1" lists are labelled without the
                        // Buy/Sell prefix.
                        if (pl["pricelisttype"].ToString() == "1")
                            priceListOption.Text = pl["priceliststring"]
                            + " (" + pl[PriceType.ToLower() + "price"] + ")";
                        else
                            priceListOption.Text = PriceTypeStr + " " + pl["priceliststring"]
                            + " (" + pl[PriceType.ToLower() + "price"] + ")";
                        priceListOption.Name = priceListOption.Text;
                        // The raw cell value is what ItemPrices_Click copies into the price box.
                        priceListOption.Tag = pl[PriceType.ToLower() + "price"];
                        priceListOption.Enabled = !NotPriv_SeePrice;
                        priceListOption.Click += ItemPrices_Click;
                        priceMenu.Items.Add(priceListOption);
                        // A type-"1" list contributes only its first visible price.
                        if (pl["pricelisttype"].ToString() == "1")
                            break;
                    }

                    // A separator follows every row, even one that added no entries.
                    priceMenu.Items.Add(new ToolStripSeparator());
                }

                // Cost and last buy price are shown only to users allowed to see buy prices.
                if (NotPriv_SeeBuyPrice == false)
                {
                    var ItemCost = Classes.Items.retreiveItemCost24(itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.DB24.cmd24);
                    ToolStripMenuItem itemCost = new ToolStripMenuItem();
                    itemCost.Text = "سعر التكلفة (" + ItemCost + ")";
                    itemCost.Name = itemCost.Text;
                    itemCost.Tag = ItemCost;
                    itemCost.Enabled = !NotPriv_SeePrice;
                    itemCost.Click += ItemPrices_Click;
                    priceMenu.Items.Add(itemCost);
                    priceMenu.Items.Add(new ToolStripSeparator());


                    // The value is formatted with one decimal before it is shown and tagged, so
                    // 12.345 becomes "12.3" and the tag holds that string.
                    var LastBuy = Classes.InvoicesDet.LastBuyPrice(itemControl.txt_ItemString.lbl_ItemId.Text, cmd1: itemControl.form.DB24.cmd24).ToString("0.0");

                    itemCost = new ToolStripMenuItem();
                    itemCost.Text = "آخر سعر شراء (" + LastBuy + ")";
                    itemCost.Name = itemCost.Text;
                    itemCost.Tag = LastBuy;
                    itemCost.Enabled = !NotPriv_SeePrice;
                    itemCost.Click += ItemPrices_Click;
                    priceMenu.Items.Add(itemCost);
                }

                itemControl.L_Price.ContextMenuStrip = priceMenu;
                // Opens at the top-left corner of the price label, converted to screen
                // coordinates.
                priceMenu.Show(itemControl.L_Price.PointToScreen(Point.Empty));
            }
            catch { }
        }

        /// <summary>
        /// Shared by every price entry; each entry's Tag carries the value to copy.
        /// </summary>
        private void ItemPrices_Click(object sender, EventArgs e)
        {
            var val = ((ToolStripItem)sender).Tag.ToString();
            itemControl.txt_PriceVal.Text = val;
        }

        /// <summary>
        /// Detaches both menus. The menu objects themselves are not disposed here.
        /// </summary>
        public async Task RemoveMenu()
        {
            itemControl.L_Number.ContextMenuStrip = null;
            itemControl.L_Price.ContextMenuStrip = null;
        }

        /// <summary>
        /// Clears the row's item, after three guards: no item is selected, the item box is
        /// disabled, or the item is serial-tracked.
        /// </summary>
        private async void DeleteItem_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text))
                return;

            if (!itemControl.txt_ItemString.Enabled)
            {
                BeautifulDialog.ShowError("تحذير", "لا تعمل هذه الخاصية حالياً");
                return;
            }

            // The serial lookup here is keyed by the label's item id, while CreateMenu looks it up
            // by item.ItemId.
            if (itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].Serial != 0)
            {
                BeautifulDialog.ShowError("تحذير", "لا تعمل هذه الخاصية مع السيريال");
                return;
            }

            // The text and the id label are both emptied, so the guard above stops a repeated
            // delete.
            itemControl.txt_ItemString.Text = "";
            itemControl.txt_ItemString.lbl_ItemId.Text = "";

            // A fresh Items object replaces the old one before the sub-item data is cleared.
            itemControl.item = new Classes.Items();

            // The alum sub-items are cleared first and then the ordinary sub-items; each call is
            // awaited, so they run one after the other.
            await SubItemAlmFolder.SubItemAlmFunc.ClearAlum(itemControl, true);
            await SubItemFolder.SubItemFunc.Clear(itemControl, true);
        }
    }
}
