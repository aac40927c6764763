/*
 * Routes keyboard and barcode input on a POSFORM into its ItemVScroll item list.
 * QuantityPriceCalculator and EditQuantity act on the row at ScrollLastIdx, either by sending an
 * Add key press to that row's control or by adding or removing one unit through AddItem,
 * FindInsert or ClearControl. lblBarCodeItemId_TextChanged turns a resolved item id into a
 * FindInsert call, taking unit, size and color from the barcode data. OpenSearchPanel does the
 * same for a batch of serial numbers typed into a dialog. Both of these end by clearing the
 * barcode fields on the form so the next scan starts empty.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Controls;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Style;

namespace GARDETIA.Jalmetro2024.Helper24.Helpers
{
    public class BarcodeSearcher
    {
        public static void QuantityPriceCalculator(POSFORM form, bool Quantity)
        {
            try
            {
                // A negative ScrollLastIdx means there is no current row, so no key is sent.
                if (form.ItemVScroll.ScrollLastIdx < 0)
                {
                    return;
                }

                // The row control is MyControl[0] in OneStep mode; otherwise the list index is
                // taken modulo NumofP2Records. For example, with NumofP2Records 10 and
                // ScrollLastIdx 23, the code uses MyControl[3].
                ItemControl itemCtrl =
                    form.ItemVScroll.MyControl[
                        form.ItemVScroll.OneStep ? 0 : form.ItemVScroll.ScrollLastIdx % form.ItemVScroll.NumofP2Records];
                // When Quantity is true the quantity box is the target; otherwise it is the price
                // box. A synthetic Keys.Add press is passed to MoveNext_KeyDown as if it had been
                // typed there.
                itemCtrl.itemControlEvents.MoveNext_KeyDown(Quantity ? itemCtrl.txt_Quantity : itemCtrl.txt_PriceVal,
                    new KeyEventArgs(Keys.Add));
            }
            catch
            {
            }
        }

        public static async Task EditQuantity(POSFORM form, KeyEventArgs e)
        {
            // Marking the key handled and suppressed keeps the + or - from reaching the focused
            // control as a typed character.
            e.Handled = e.SuppressKeyPress = true;
            if (form.ItemVScroll.ScrollLastIdx < 0)
            {
                return;
            }

            // Any key other than Subtract counts as +1, and this same delta is later passed to
            // FindInsert or AddItem.
            double Quantity = e.KeyCode == Keys.Subtract ? -1 : 1;
            // listCtrls holds each row's state keyed by control name, and the names from
            // MyControl[0] serve only as those keys.
            Dictionary<string, object> dicControlProperties = form.ItemVScroll.listCtrls[form.ItemVScroll.ScrollLastIdx];

            string ItemId =
                dicControlProperties[form.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Name].ToString();

            string Unit = "";
            // Unit stays empty unless unit equivalents are enabled and the row stores an
            // ItemUnitEquivalent under its unit entry.
            if (StaticVars.EnableItemUnitEquivalent &&
                dicControlProperties[form.ItemVScroll.MyControl[0].cmb_Unit.Name] != null)
            {
                ItemUnitEquivalent itemUnitEquivalent =
                    (ItemUnitEquivalent)dicControlProperties[form.ItemVScroll.MyControl[0].cmb_Unit.Name];
                if (itemUnitEquivalent != null)
                {
                    Unit = itemUnitEquivalent.ItemUnit;
                }
            }

            if (e.KeyCode == Keys.Subtract)
            {
                // For a decrement, a quantity that cannot be parsed or is 0 does nothing. A
                // quantity of exactly 1 clears the row instead of going to 0, and any other
                // quantity falls through to AddItem with -1.
                if (!double.TryParse(
                        dicControlProperties[form.ItemVScroll.MyControl[0].txt_Quantity.Name].ToString(),
                        out double ctrlQuantity))
                {
                    return;
                }

                if (ctrlQuantity == 0)
                {
                    return;
                }

                if (ctrlQuantity == 1)
                {
                    await form.ItemVScroll.ClearControl(form.ItemVScroll.ScrollLastIdx);
                    return;
                }
            }

            if (e.KeyCode == Keys.Add)
            {
                // On Add, rows whose Offer entry is true go through FindInsert, which is given no
                // row index, instead of AddItem on the current row.
                if (dicControlProperties.ContainsKey("Offer"))
                {
                    object o = dicControlProperties["Offer"];
                    if (o is bool && (bool)o)
                    {
                        await form.ItemVScroll.FindInsert(ItemId, Unit, "", "", "", addFromSearchList: true,
                            addType: Quantity);
                        return;
                    }

                }

            }


            await form.ItemVScroll.AddItem(ItemId, form.ItemVScroll.ScrollLastIdx, Unit, "", "", "",
                addFromSearchList: true, Quantity);
        }

        public static async Task lblBarCodeItemId_TextChanged(POSFORM form)
        {
            if (String.IsNullOrWhiteSpace(form.lblBarCodeItemId.Text))
            {
                return;
            }

            try
            {
                string Unit = "";
                string Barcode = form.txt_Barcode.Text;
                string ItemId = form.lblBarCodeItemId.Text;

                if (StaticVars.EnableItemUnitEquivalent)
                {
                    if (form.txt_Barcode.Tag != null)
                    {
                        // The Tag text is split at the last space of its trimmed form, and the
                        // part after that space becomes Unit; for example, "Pack 6" gives "6". A
                        // Tag with no space makes Substring throw, the catch swallows it, and no
                        // item is added.
                        string Seg = form.txt_Barcode.Tag.ToString()
                            .Substring(0, form.txt_Barcode.Tag.ToString().Trim().LastIndexOf(' '));
                        Unit = form.txt_Barcode.Tag.ToString()
                            .Substring(form.txt_Barcode.Tag.ToString().Trim().LastIndexOf(' ') + 1);
                    }
                    else
                    {
                        // With no Tag, Unit is the language string looked up with the key
                        // "Segment".
                        Unit = GARDETIA.Global.Functions.getLangStr("Segment", "");
                    }
                }

                string ItemSize = "";
                string ItemColor = "";

                // Ctx.ItemIdType caches each item's type, so the database lookup through
                // DB24.cmd24 runs only once per item id.
                if (!form.Ctx.ItemIdType.ContainsKey(ItemId))
                {
                    var itemsTypes = ItemsTypes24.retreiveItemsType(
                        Classes.Items.retreiveItemType(ItemId, form.DB24.cmd24),
                        form.DB24.cmd24);

                    form.Ctx.ItemIdType[ItemId] = itemsTypes;
                }

                // Size and color are extracted only for items whose type uses size or color.
                if (form.Ctx.ItemIdType[ItemId].Size == GARDETIA.Global.Enums.Size.Size ||
                    form.Ctx.ItemIdType[ItemId].Color == GARDETIA.Global.Enums.Color.Color)
                {
                    if (StaticVars.ShoesMap)
                    {
                        // With ShoesMap on, size and color come from a lookup on the raw scanned
                        // string LastString; when there is no match, both stay empty.
                        var itemsMap = ItemsShoesMap.GetItemsMap(form.AddByBarCodeSearcher.LastString);
                        if (itemsMap != null)
                        {
                            ItemSize = itemsMap.Size.ToString();
                            ItemColor = itemsMap.Color.ToString();
                        }
                    }
                    else if (form.Ctx.ItemIdType[ItemId].Size == GARDETIA.Global.Enums.Size.Size &&
                             form.Ctx.ItemIdType[ItemId].Color == GARDETIA.Global.Enums.Color.Color)
                    {
                        // Without ShoesMap, size and color are read only when both apply. The last
                        // Spec_Shoes_Barcode_digit characters are split so the first two are the
                        // size and the rest the color: with 5 digits and a string ending "12345",
                        // size is "12" and color "345".
                        string InputBarcodeSizeColor = form.AddByBarCodeSearcher.LastString.Substring(
                            form.AddByBarCodeSearcher.LastString.Length - StaticVars.Spec_Shoes_Barcode_digit);

                        ItemSize = InputBarcodeSizeColor.Substring(0, 2);
                        ItemColor = InputBarcodeSizeColor.Substring(2);
                    }


                    // The sizes "-1" and "0" are treated as no size.
                    if (ItemSize == "-1" || ItemSize == "0")
                    {
                        ItemSize = "";
                    }

                    if (!string.IsNullOrWhiteSpace(ItemColor))
                    {
                        ItemColor = NotesTypes.RetrieveString(ItemColor);
                    }
                }

                await form.ItemVScroll.FindInsert(ItemId, Unit, "", ItemSize, ItemColor, addFromSearchList: true);
            }
            catch
            {
            }

            // These resets run whether or not the insert threw, so a failed scan does not leave
            // text behind for the next one.
            form.AddByBarCodeSearcher.LastString = "";
            form.txt_Barcode.Text = "";
            form.lbl_Barcode.Text = "";
            form.lblBarCodeItemId.Text = "";
        }

        public static async Task OpenSearchPanel(POSFORM form)
        {
            try
            {
                // Serial search applies only to invoice forms.
                if (form.formType != FormType.Invoice)
                {
                    return;
                }

                string[] serialsPhrases = null;

                using (SerialSearcherPanel searchPanel = new SerialSearcherPanel())
                {
                    if (searchPanel.ShowDialog() == DialogResult.OK)
                    {
                        // Serials are read only when the dialog closes with OK, and Distinct makes
                        // each repeated line searched only once.
                        serialsPhrases = searchPanel.txt_SerialsLines.Lines.Distinct().ToArray();
                    }
                }


                if (serialsPhrases != null)
                {
                    string SerialsNotFound = "";
                    List<Tuple<string, string, string, string>> ListItems = new();

                    foreach (var s in serialsPhrases)
                    {
                        if (string.IsNullOrWhiteSpace(s))
                        {
                            continue;
                        }

                        // The result is split on '|'. Field 0 is the item id and field 1 the unit,
                        // while field 2 goes into the FindInsert argument that the barcode path
                        // uses for color. A result with fewer than three fields throws, and the
                        // outer catch then abandons the whole batch.
                        string ItemIdUnit = Items.SearchItemSearial(s, true, StaticVars.EnableItemUnitEquivalent,
                            form.DB24.cmd24);

                        if (!String.IsNullOrWhiteSpace(ItemIdUnit))
                        {
                            string[] ItemUnitSerial = ItemIdUnit.Split('|');
                            ListItems.Add(new Tuple<string, string, string, string>(ItemUnitSerial[0],
                                ItemUnitSerial[1],
                                s, ItemUnitSerial[2]));
                        }
                        else
                        {
                            // Serials with no match are collected one per line so they can be
                            // reported together once.
                            SerialsNotFound += s + Environment.NewLine;
                        }
                    }


                    // Every lookup finishes before any insert. When FindInsert returns false, an
                    // error is shown for that serial and the loop goes on with the rest.
                    foreach (var item in ListItems)
                    {
                        if (!await form.ItemVScroll.FindInsert(item.Item1, item.Item2, item.Item3, "", item.Item4,
                                addFromSearchList: true))
                        {
                            Messages.ShowError(form, "السيريال " + item.Item3 + " مضاف من قبل");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(SerialsNotFound))
                    {
                        ScreenMessages.GetPanel("لم يتم العثور!", SerialsNotFound.Trim());
                    }
                }
            }
            catch
            {
            }

            // The reset has its own try so it still runs after any failure above, and it returns
            // focus to the barcode box for the next scan.
            try
            {
                form.AddByBarCodeSearcher.LastString = "";
                form.txt_Barcode.Text = "";
                form.lbl_Barcode.Text = "";
                form.lblBarCodeItemId.Text = "";
                form.txt_Barcode.Focus();
            }
            catch
            {
            }
        }
    }
}
