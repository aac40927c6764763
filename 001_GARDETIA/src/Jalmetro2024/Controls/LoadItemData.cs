/*
 * Fills one item row control (ItemControl) from a saved order or invoice detail line, or, when a
 * loader gets initialize = true, sets defaults for the item just picked. LoadOrderData is the
 * entry point: it resolves and caches the item, writes the item, note, price and quantity fields,
 * converts the price by the form's currency value, and then calls one loader per item feature
 * (bonus, date, serial, shoe size, colour). Each loader looks up the item's ItemsTypes24 in
 * form.Ctx.ItemIdType, and when the type lacks its feature it clears its fields and returns.
 * AddItemsTypes24RunTime fills that cache from the database. Later loaders overwrite fields that
 * earlier steps set, so the call order in LoadOrderData decides the final text.
 */
using MySql.Data.MySqlClient;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Jalmetro2024.Controls
{
    /// <summary>
    /// Static loaders with no state of their own; they read and write the passed ItemControl, its
    /// form's context caches and HelperVars.serials.
    /// </summary>
    public class LoadItemData
    {
        /// <summary>
        /// Writes a stored detail line (itemControl.OrderDet) into the row's controls. It also
        /// changes OrderDet itself: Price is replaced by InvCost when one is set, and is then
        /// divided by the currency value.
        /// </summary>
        public static async Task LoadOrderData(ItemControl itemControl)
        {
            if (!string.IsNullOrWhiteSpace(itemControl.OrderDet.theItemId))
            {
                // The item is read from the database only when the control holds a different item
                // than the line, so reloading the same line reuses the loaded Items object.
                if (itemControl.item.ItemId != itemControl.OrderDet.theItemId)
                    itemControl.item = Items.retreiveItem(itemControl.OrderDet.theItemId, itemControl.form.DB24.cmd24);
                // The first Items object seen for an id stays in the form-wide ItemIds cache;
                // later loads of the same id do not replace it.
                if (!itemControl.form.Ctx.ItemIds.ContainsKey(itemControl.OrderDet.theItemId))
                    itemControl.form.Ctx.ItemIds.Add(itemControl.OrderDet.theItemId, itemControl.item);
                // Search on the item text box is switched off while the three fields are written
                // from code, and switched back on once they are set.
                itemControl.txt_ItemString.DisableSearch();
                itemControl.txt_ItemString.Text = Items.retreiveItemString(itemControl.OrderDet.theItemId, itemControl.form.DB24.cmd24);
                itemControl.txt_ItemString.lbl_ItemId.Text = itemControl.OrderDet.theItemId;
                itemControl.txt_Barcode.Text = Items.retreiveItemBarcode(itemControl.OrderDet.theItemId, itemControl.form.DB24.cmd24);
                itemControl.txt_ItemString.EnableSearch();
            }
            else
                itemControl.item = new Items();

            // Note2 holds the second and third notes joined by HelperVars.SEP. With no separator
            // the whole value goes to Note2 and Note3 is left blank; any part after a second
            // separator is not shown.
            string[] Notes2 = itemControl.OrderDet.Note2.Split(HelperVars.SEP);
            itemControl.txt_Note1.Text = itemControl.OrderDet.Note1;
            itemControl.txt_Note2.Text = Notes2[0];
            itemControl.txt_Note3.Text = Notes2.Length > 1 ? Notes2[1] : "";
            // A non-zero InvCost replaces Price and is then reset to "0", so loading the same line
            // again keeps the price it already has. InvCost must be a parsable number here, or
            // Double.Parse throws.
            if (itemControl.OrderDet.InvCost != null && !itemControl.OrderDet.InvCost.Equals("0"))
            {
                itemControl.OrderDet.Price = Double.Parse(itemControl.OrderDet.InvCost);
                itemControl.OrderDet.InvCost = "0";
            }

            // The stored price is turned into the form's currency: Price 150 with CurrVal 3
            // becomes 50. A currency value of 0 counts as 1, so the price is left as it is instead
            // of becoming infinity.
            itemControl.OrderDet.Price = itemControl.OrderDet.Price / (itemControl.form.Crr.CurrVal == 0 ? 1 : itemControl.form.Crr.CurrVal);

            // Without unit equivalents the base quantity (sign dropped) and base price are shown
            // as they are. Otherwise LoadUnitEquivalent scales both by the chosen unit.
            if (!StaticVars.EnableItemUnitEquivalent)
            {
                itemControl.txt_Quantity.Text = Math.Abs(itemControl.OrderDet.Quantity).ToString();
                itemControl.txt_PriceVal.Text = itemControl.OrderDet.Price.ToString();
            }
            else
                await LoadUnitEquivalent(itemControl);
            // Lines that carry profile rows get a total weight field. SecondGUI is set when any
            // profile row has a price above 0.
            if (itemControl.OrderDet.odetProfList.Count != 0)
            {
                itemControl.odetAlm = OrdersDetProfiles.FromListProf(itemControl.OrderDet.odetProfList);
                itemControl.SecondGUI = itemControl.odetAlm.FirstOrDefault(it => it.Price > 0) == null ? false : true;
                // Without priced profiles the weight is the sum over profiles of |Quantity| ×
                // Height × the sub-item's weight from the database. For example, 2 pieces of
                // height 3 at weight 1.5 give 9.0.
                if (!itemControl.SecondGUI)
                    itemControl.txt_TotWeight.Text = itemControl.odetAlm.Sum(it => Math.Abs(it.Quantity) * it.Height *
                             SubItem.retreiveWeight(it.SubItemId, itemControl.form.DB24.cmd24)).ToString("0.0");
                else
                {
                    // With priced profiles the weight box shows the line quantity instead, and the
                    // total price is |Quantity| × the already converted Price, one decimal.
                    itemControl.txt_TotWeight.Text = Math.Abs(itemControl.OrderDet.Quantity).ToString();
                    itemControl.txt_TotPrice.Text = (Math.Abs(itemControl.OrderDet.Quantity) * itemControl.OrderDet.Price).ToString("0.0");
                }
                await Global.OFunctions.isRoundAluminum(itemControl);
            }
            // These loaders each look up ItemIdType by the current item id, so that entry must
            // already be cached; an empty item id finds the empty entry that FormContext keeps.
            // LoadDateItem runs before LoadSerialItem, and both write the serial fields.
            await LoadBonus(itemControl);
            // LoadBonus runs after the unit-equivalent step, so for bonus items its quantity and
            // price replace the ones set above.
            await LoadDateItem(itemControl);
            await LoadSerialItem(itemControl);
            await LoadShoesSizeItem(itemControl);
            await LoadShoesColorItem(itemControl);
            OFunctions.ColorItemControl(itemControl, true);

        }
        /// <summary>
        /// Splits the stored quantity into paid quantity and bonus (Col2) for items whose bonus
        /// setting matches the form's operation or is Both. With initialize the bonus starts at
        /// "0".
        /// </summary>
        private static async Task LoadBonus(ItemControl itemControl, bool initialize = false)
        {
            // The item's Bonus value and the form's opType are compared by their names, as text,
            // so a bonus field is kept only when the names match or the setting is Both.
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Bonus.ToString() != itemControl.form.opType.ToString()
                && itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Bonus != Enums.Bonus.Both)
            {
                itemControl.txt_Bonus.Text = "";
                return;
            }
            if (!initialize)
            {
                // The full line value is spread over the paid quantity. Quantity 12 with bonus 2
                // at price 10 shows quantity 10 and price 10 × 12 / 10 = 12.
                itemControl.txt_Bonus.Text = itemControl.OrderDet.Col2.ToString();
                itemControl.txt_Quantity.Text = (Math.Abs(itemControl.OrderDet.Quantity) - Math.Abs(itemControl.OrderDet.Col2)).ToString();
                var priceVal = itemControl.OrderDet.Price * Math.Abs(itemControl.OrderDet.Quantity) / (Math.Abs(itemControl.OrderDet.Quantity) - Math.Abs(itemControl.OrderDet.Col2));
                // When the whole quantity is bonus, the division is by zero: a positive price
                // gives positive infinity and a zero price gives NaN, and both are shown as 0.
                if (double.IsNaN(priceVal) || priceVal == double.PositiveInfinity)
                    priceVal = 0;
                // The price was already divided by the currency value in LoadOrderData, so it is
                // shown as is here.
                itemControl.txt_PriceVal.Text = priceVal.ToString();
            }
            else
                itemControl.txt_Bonus.Text = "0";
        }
        /// <summary>
        /// Binds the item's unit equivalents to cmb_Unit and picks one. With initialize, the pick
        /// comes from a default-unit text file; otherwise it comes from the line's UnitId, and the
        /// shown price and quantity are scaled by that unit's Quantity.
        /// </summary>
        public static async Task LoadUnitEquivalent(ItemControl itemControl, bool initialize = false)
        {
            if (!StaticVars.EnableItemUnitEquivalent)
                return;
            // The item id is read from the label that LoadOrderData sets, so a row with no item
            // gets no unit list.
            if (string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text))
                return;
            // The combo is disabled while its data source and settings change, and is enabled
            // again before a unit is chosen.
            itemControl.cmb_Unit.Enabled = false;
            List<ItemUnitEquivalent> alle = ItemUnitEquivalent.AllItemUnitEquiv(itemControl.txt_ItemString.lbl_ItemId.Text, "", itemControl.form.DB24.cmd24);

            itemControl.cmb_Unit.DataSource = alle;

            await global::GARDETIA.Jalmetro2024.Global.OFunctions.SetComboBoxVariables(itemControl, itemControl.cmb_Unit);
            itemControl.cmb_Unit.Enabled = true;

            if (initialize)
            {
                try
                {
                    // The default unit file is looked up by item and direction: Buy and ReturnSell
                    // forms use the "Buy" file and every other operation uses the "Sell" file. If
                    // that file is missing, a file without the direction part is used.
                    string filepath = "UserFiles\\TempFiles\\" + itemControl.txt_ItemString.lbl_ItemId.Text +
                        (itemControl.form.opType == OpType.Buy || itemControl.form.opType == OpType.ReturnSell ? "Buy" : "Sell")
                        + "DefEquivalent.txt";
                    if (!File.Exists(filepath))
                        filepath = "UserFiles\\TempFiles\\" + itemControl.txt_ItemString.lbl_ItemId.Text + "DefEquivalent.txt";
                    if (File.Exists(filepath))
                    {
                        string fileContent = File.ReadAllText(filepath).Trim();
                        // The file holds a unit name that is compared, trimmed, with each unit's
                        // ItemUnit. With no match the selection is set to null. Any read or
                        // selection error is swallowed, so a bad file only leaves the default
                        // unselected.
                        itemControl.cmb_Unit.SelectedItem = alle.FirstOrDefault(it => it.ItemUnit.Trim() == fileContent);
                    }
                }
                catch { }
            }
            else
            {
                // The saved UnitId selects the unit. If it is no longer among the item's units,
                // the unit with Quantity 1 (the base unit) is chosen and an error naming the item
                // and the line's DetId is shown.
                ItemUnitEquivalent ite = alle.FirstOrDefault(it => it.Id == itemControl.OrderDet.UnitId);
                itemControl.cmb_Unit.SelectedItem = ite;
                if (itemControl.cmb_Unit.SelectedItem == null)
                {
                    ite = alle.FirstOrDefault(it => it.Quantity == 1);
                    itemControl.cmb_Unit.SelectedItem = ite;
                    Global24.Messages.ShowError(itemControl.form, $"الوحدة المكافئة المحددة غير موجودة بالصنف ({itemControl.txt_ItemString.Text}) سطر ({itemControl.OrderDet.DetId})");
                }


                // Price and quantity are stored per base unit and shown per chosen unit: for a
                // unit of 12 with base price 2 and quantity 24, the row shows price 24 and
                // quantity 2.
                itemControl.txt_PriceVal.Text = (itemControl.OrderDet.Price * ite.Quantity).ToString();
                itemControl.txt_Quantity.Text = (Math.Abs(itemControl.OrderDet.Quantity) / ite.Quantity).ToString();
            }
        }
        /// <summary>
        /// Shoe-size rows: picks single-size or set mode in cmb_ShoesType and fills txt_Size, whose
        /// Tag keeps the size list that goes with the text.
        /// </summary>
        public static async Task LoadShoesSizeItem(ItemControl itemControl, bool initialize = false)
        {
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Size != Enums.Size.Size)
            {
                itemControl.txt_Size.Text = "";
                return;
            }
            // The two mode entries are added once per control, in the current language, and are
            // compared by that translated text below.
            if (itemControl.cmb_ShoesType.Items.Count == 0)
            {
                itemControl.cmb_ShoesType.Items.Add(Functions.getLangStr("Walnut",""));
                itemControl.cmb_ShoesType.Items.Add(Functions.getLangStr("ShoesSet",""));
            }
            if (initialize)
            {
                // prop1 is read as "sizes|quantities", both comma lists. For "38,39,40|1,2,1" the
                // Tag becomes "38,39,40", set mode is chosen because there are several sizes, and
                // the box shows "1,2,1". Without a "|" nothing is set here.
                if (itemControl.item.prop1.Contains("|"))
                {
                    try
                    {
                        itemControl.txt_Size.Tag = itemControl.item.prop1.Split('|')[0];
                        string[] type = itemControl.txt_Size.Tag.ToString().Split(',');
                        string[] array = itemControl.item.prop1.Split('|')[1].Split(',');
                        if (type.Length > 1)
                        {
                            itemControl.cmb_ShoesType.SelectedItem = Functions.getLangStr("ShoesSet", "");
                            itemControl.txt_Quantity.Text = "1";
                            itemControl.txt_Size.Text = "";
                            for (int j = 0; j < array.Length; j++)
                                itemControl.txt_Size.Text = itemControl.txt_Size.Text + array[j] + ",";
                            if (!string.IsNullOrWhiteSpace(itemControl.txt_Size.Text))
                                itemControl.txt_Size.Text = itemControl.txt_Size.Text.Substring(0, itemControl.txt_Size.Text.Length - 1);
                        }
                        else
                        {
                            itemControl.txt_Quantity.Text = "1";
                            if (type.Length == 1)
                                itemControl.txt_Size.Text = itemControl.item.prop1;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // The first SEP segment of the saved Color field holds the mode name. In set mode
                // the per-size quantities and sizes come from tQnts and tSize, and the row
                // quantity comes from Col1.
                itemControl.cmb_ShoesType.SelectedItem = itemControl.OrderDet.Color.Split(HelperVars.SEP)[0];
                if (itemControl.cmb_ShoesType.SelectedItem.ToString() == Functions.getLangStr("ShoesSet", ""))
                {
                    itemControl.txt_Size.Text = itemControl.OrderDet.tQnts;
                    itemControl.txt_Size.Tag = itemControl.OrderDet.tSize;
                }
                else
                {
                    itemControl.txt_Size.Text = itemControl.OrderDet.Size;
                    itemControl.txt_Size.Tag = "";
                }
                itemControl.txt_Quantity.Text = Math.Abs(itemControl.OrderDet.Col1).ToString();
            }
            // When nothing was selected, for example because the saved mode name does not match
            // either entry, the single-size mode is chosen.
            if (itemControl.cmb_ShoesType.SelectedIndex == -1)
                itemControl.cmb_ShoesType.SelectedItem = Functions.getLangStr("Walnut", "");
        }
        /// <summary>
        /// Colour rows: fills cmb_Color with the item's colours and selects the saved or default
        /// one.
        /// </summary>
        public static async Task LoadShoesColorItem(ItemControl itemControl, bool initialize = false)
        {
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Color != Enums.Color.Color)
            {
                itemControl.cmb_Color.DataSource = null;
                return;
            }
            // prop2 is read as "defaultColourId|type". The type filters the colour list, and the
            // id is the default pick.
            string[] spliter = itemControl.item?.prop2.Split('|');
            string type = "";
            type = spliter.Length > 1 ? spliter[1] : "";
            var allNType = NotesTypes.AllNotesTypes(false,"عرض الكل", type, itemControl.txt_ItemString.lbl_ItemId.Text, true, itemControl.form.DB24.cmd24);
            // If the type filter finds no colours, the list is loaded again without it. The
            // default id is cleared as well, so the first colour becomes the default.
            if (allNType.Count == 0)
            {
                spliter[0] = "";
                allNType = NotesTypes.AllNotesTypes(false, "عرض الكل", "", itemControl.txt_ItemString.lbl_ItemId.Text, true, itemControl.form.DB24.cmd24);
            }
            itemControl.cmb_Color.DataSource = allNType;
            await global::GARDETIA.Jalmetro2024.Global.OFunctions.SetComboBoxVariables(itemControl, itemControl.cmb_Color);
            if (itemControl.cmb_Color.Items.Count == 0)
                return;
            if (initialize)
            {
                try
                {
                    // A default id that matches no colour makes FirstOrDefault return null. The
                    // resulting exception is swallowed and the selection is left unchanged.
                    if (!string.IsNullOrWhiteSpace(spliter[0]))
                        itemControl.cmb_Color.SelectedValue = allNType.FirstOrDefault(it => it.NotesTypesID.ToString() == spliter[0]).NotesTypesString;
                    else
                        itemControl.cmb_Color.SelectedValue = allNType[0].NotesTypesString;
                }
                catch { }

                // Colour items without serials start a new row at quantity 0.
                if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial == Enums.Serial.None)
                    itemControl.txt_Quantity.Text = 0.ToString();

            }
            else
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(itemControl.OrderDet.Color))
                    {
                        // The saved Color field may hold "mode SEP colour", as LoadShoesSizeItem
                        // reads it; then the colour is the second segment, otherwise the whole
                        // field.
                        string itemC = itemControl.OrderDet.Color;
                        if (itemC.Contains(HelperVars.SEP))
                            itemC = itemControl.OrderDet.Color.Split(HelperVars.SEP)[1];
                        else
                            itemC = itemControl.OrderDet.Color;
                        if (string.IsNullOrWhiteSpace(itemC))
                        {
                            try
                            {
                                if (!string.IsNullOrWhiteSpace(spliter[0]))
                                    itemControl.cmb_Color.SelectedValue = allNType.FirstOrDefault(it => it.NotesTypesID.ToString() == spliter[0]).NotesTypesString;
                                else
                                    itemControl.cmb_Color.SelectedValue = allNType[0].NotesTypesString;
                            }
                            catch { }
                        }
                        else
                            itemControl.cmb_Color.SelectedValue = itemC;

                        // A saved colour that is not in the item's list leaves the combo without a
                        // value, and a message naming the colour, item and line is shown instead
                        // of failing.
                        if (itemControl.cmb_Color.SelectedValue == null)
                            Global24.Messages.Show(itemControl.form, $"اللون ({itemC}) غير معرّف بالصنف ({itemControl.txt_ItemString.Text}) سطر ({itemControl.OrderDet.DetId})");
                    }


                }
                catch { }
            }
        }
        /// <summary>
        /// Loads the serials for serial-tracked items, either from the in-memory HelperVars.serials
        /// keyed by the row number or from the database for this invoice or order line.
        /// </summary>
        public static async Task LoadSerialItem(ItemControl itemControl)
        {
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial == Enums.Serial.None)
            {
                itemControl.txt_Serial.Text = "";
                itemControl.ItemSerialList = new List<ItemSerialNew>();
                itemControl.RemovedItemSerialList = new List<ItemSerialNew>();
                itemControl.OrderItemSerialList.Clear();
                itemControl.OrderRemovedItemSerialList.Clear();

                return;
            }
            // L_Number must hold an integer row number. Serials kept for that row take priority:
            // the box shows the first line and the Tag keeps the full trimmed text.
            if (HelperVars.serials.ContainsKey(int.Parse(itemControl.L_Number.Text)))
            {
                itemControl.txt_Serial.Text = HelperVars.serials[int.Parse(itemControl.L_Number.Text)].Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0];
                itemControl.txt_Serial.Tag = HelperVars.serials[int.Parse(itemControl.L_Number.Text)].Trim();
            }
            else
            {
                // Invoice forms read invoice serial rows (ItemSerialNew) and order forms read
                // order rows (OrderItemSerial), both keyed by the document id, the line's DetId
                // and the item id.
                long InvId = itemControl.form.formType == FormType.Invoice ? itemControl.form.invoice.InvoiceId : itemControl.form.order.OrderId;
                var sndX = new List<ItemSerialNew>();
                var orsndX = new List<OrderItemSerial>();
                // Dated items use the date-aware lookup so the row's date can be shown from the
                // first serial.
                if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].IDate == Enums.IDate.Date)
                {
                    if (itemControl.form.formType == FormType.Invoice)
                        sndX = ItemSerialNew.GetItemserialAsListStringDate(InvId, itemControl.OrderDet.DetId.ToString(), itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.DB24.cmd24);
                    else
                        orsndX = OrderItemSerial.GetItemserialAsListStringDate(InvId, itemControl.OrderDet.DetId.ToString(), itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.DB24.cmd24);

                    // sndX is filled on invoice forms and orsndX on order forms. Without a saved
                    // serial the current date is shown.
                    itemControl.txt_Date.Value = sndX.Count > 0 ? sndX[0].EndDate : orsndX.Count > 0 ? orsndX[0].EndDate : DateTime.Now;
                }
                else
                {
                    if (itemControl.form.formType == FormType.Invoice)
                        sndX = ItemSerialNew.GetListSerialInvDetItemId(InvId, itemControl.OrderDet.DetId.ToString(), itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.DB24.cmd24);
                    else
                        orsndX = OrderItemSerial.GetListSerialInvDetItemId(InvId, itemControl.OrderDet.DetId.ToString(), itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.DB24.cmd24);
                }

                // On order forms the loaded list replaces the row's list even when it is empty,
                // and the serial box then shows nothing.
                if (itemControl.form.formType == FormType.Order)
                {
                    itemControl.OrderItemSerialList = orsndX;
                    itemControl.OrderRemovedItemSerialList = new List<OrderItemSerial>();
                    itemControl.txt_Serial.Text = (orsndX)?.FirstOrDefault()?.SerialString;
                }
                else if (itemControl.form.formType == FormType.Invoice && sndX != null && sndX.Count > 0)
                {
                    itemControl.ItemSerialList = sndX;
                    itemControl.RemovedItemSerialList = new List<ItemSerialNew>();
                    itemControl.txt_Serial.Text = sndX.First().SerialString;

                    // If any of this line's serials is among the sold serials returned for it, the
                    // item, colour and date pickers are locked so the line cannot change. The
                    // first match is enough.
                    var SoldSerials = ItemSerialNew.ListSoldSerials(InvId.ToString(), itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.OrderDet.DetId.ToString(), itemControl.form.DB24.cmd24);
                    foreach (var Dstr in SoldSerials)
                    {
                        if (!string.IsNullOrWhiteSpace(Dstr))
                            if (sndX.FirstOrDefault(it => it.SerialString == Dstr) != null)
                            {
                                itemControl.txt_ItemString.Enabled = false;
                                if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Color == Enums.Color.Color)
                                {
                                    itemControl.cmb_Color.Enabled = false;
                                }
                                if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].IDate == Enums.IDate.Date)
                                    itemControl.cmb_Date.Enabled = false;
                                break;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Date-only items (dated and without serials) get a date. Buy-side forms take a typed
        /// date, and sell-side forms pick from the dates still available for the item.
        /// </summary>
        public static async Task LoadDateItem(ItemControl itemControl, bool initialize = false)
        {
            // Serial items and undated items leave here and lose any date list, serial text and
            // invoice serial lists. LoadSerialItem, which runs next, refills them for serial
            // items.
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].IDate != Enums.IDate.Date || itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial != Enums.Serial.None)
            {
                itemControl.cmb_Date.DataSource = null;
                itemControl.txt_Serial.Text = "";
                itemControl.ItemSerialList = new List<ItemSerialNew>();
                itemControl.RemovedItemSerialList = new List<ItemSerialNew>();
                return;
            }
            // Buy and ReturnSell rows bring new stock, so the date is typed and only restored from
            // SPCol7, which must then be a parsable date.
            if (itemControl.form.opType == OpType.Buy || itemControl.form.opType == OpType.ReturnSell)
            {
                if (!initialize && itemControl.OrderDet.SPCol7 != "")
                    itemControl.txt_Date.Value = DateTime.Parse(itemControl.OrderDet.SPCol7);
                return;
            }
            // The current invoice id is passed when the form has a saved invoice, and an empty
            // string when there is none or its id is 0.
            itemControl.cmb_Date.DataSource = ItemDate.GetAvailableItemDate(
                                itemControl.txt_ItemString.lbl_ItemId.Text,
                                itemControl.form.invoice == null || itemControl.form.invoice.InvoiceId == 0 ? "" : itemControl.form.invoice.InvoiceId.ToString(),
                                itemControl.form.DB24.cmd24);
            await global::GARDETIA.Jalmetro2024.Global.OFunctions.SetComboBoxVariables(itemControl, itemControl.cmb_Date);
            if (initialize)
            {
                // A new row takes the first available date, read from the "Val" column, when the
                // source is a non-empty DataTable.
                if (itemControl.cmb_Date.DataSource is not null and System.Data.DataTable dt && dt.Rows.Count > 0)
                    itemControl.cmb_Date.SelectedValue = dt.Rows[0]["Val"].ToString();
            }
            else
            {
                if (itemControl.OrderDet.SPCol7 != "")
                    itemControl.cmb_Date.SelectedValue = itemControl.OrderDet.SPCol7;
            }
        }
        /// <summary>
        /// Returns the item's ItemsTypes24 and caches it in form.Ctx.ItemIdType; the loaders above
        /// index that cache directly. A blank id returns null and adds nothing.
        /// </summary>
        public static async Task<ItemsTypes24> AddItemsTypes24RunTime(POSFORM form, string ItemId, MySqlCommand cmd1)
        {

            if (string.IsNullOrWhiteSpace(ItemId))
                return null;
            ItemsTypes24 ItemTy;
            if (!form.Ctx.ItemIdType.ContainsKey(ItemId))
            {
                // On a cache miss two reads are made: the item's type id, then that type's record.
                // Later calls for the same id return the cached object.
                ItemTy = ItemsTypes24.retreiveItemsType(Items.retreiveItemType(ItemId, cmd1), cmd1);
                form.Ctx.ItemIdType.Add(ItemId, ItemTy);
            }
            else
                ItemTy = form.Ctx.ItemIdType[ItemId];
            return ItemTy;
        }
    }
}
