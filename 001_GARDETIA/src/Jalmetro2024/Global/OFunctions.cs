/*
 * Static helpers behind one item row (ItemControl) of a POSFORM: they bind its combo boxes, check
 * its price against a minimum price list, check stock for the requested quantity, and work out its
 * last price and line total. ColorItemControl passes the row's item, color and size to
 * GetItemQuantity, which compares the quantity with free stock and order quantities and returns a
 * pass flag plus an optional warning color; the caller then paints the row. GetLastPriceControl
 * and CheckSellLimited both get the unit through GetItemUnit. Database reads go through the form's
 * DB24 command and Functions.GetVal3, and failures are caught and turned into fixed results.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Controls;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Services;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using System.Data;
using System.Drawing;
using static GARDETIA.Jalmetro2024.Global24.StaticVars;

namespace GARDETIA.Jalmetro2024.Global
{
    public class OFunctions
    {

        /// <summary>
        /// Sets the binding members of whichever combo box of the row was passed, matched by
        /// reference; a box that matches none of the four is left alone.
        /// </summary>
        public static async Task SetComboBoxVariables(ItemControl itemControl, ComboBox box)
        {
            if (box == itemControl.cmb_Color)
            {
                itemControl.cmb_Color.DisplayMember = "Name";
                itemControl.cmb_Color.ValueMember = "NotesTypesString";
            }
            else if (box == itemControl.cmb_Date)
            {
                itemControl.cmb_Date.DisplayMember = "ID";
                itemControl.cmb_Date.ValueMember = "Val";
            }
            else if (box == itemControl.cmb_Unit)
            {
                // GetItemUnit casts SelectedItem of this box to ItemUnitEquivalent, so its items
                // must be of that type.
                itemControl.cmb_Unit.DisplayMember = "ItemUnit";
            }
            else if (box == itemControl.cmb_ShoesType)
            {

                // The Count check fills the shoes type list only once, so calling this again for
                // the same row does not add duplicate entries.
                if (itemControl.cmb_ShoesType.Items.Count == 0)
                {
                    itemControl.cmb_ShoesType.Items.Add(Functions.getLangStr("Walnut", ""));
                    itemControl.cmb_ShoesType.Items.Add(Functions.getLangStr("ShoesSet", ""));
                }


            }
        }
        /// <summary>
        /// Returns false only when the row's price is below the minimum sell price; every other
        /// path returns true, including any exception, such as a price text that does not parse.
        /// </summary>
        public static async Task<bool> CheckSellLimited(ItemControl itemControl)
        {
            try
            {
                // No check is made unless this is a sell operation, the user's
                // Sell-Price-Unlimited privilege is not "T", and the row has an item id.
                if (itemControl.form.opType != OpType.Sell || HelperVars.PrivilegesTable["Sell-Price-Unlimited"].ToString() == "T" || string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text)) return true;

                string ItemId = itemControl.txt_ItemString.lbl_ItemId.Text;
                string MinList = UserParameter.CurrentUser.MinPriceList;
                string Unit = "";
                ItemUnitEquivalent UnitItem = await GetItemUnit(itemControl);
                if (UnitItem != null)
                {
                    Unit = UnitItem.ItemUnit.ToString();
                }

                // The minimum comes from the current user's MinPriceList for this item and unit;
                // each value is escaped before being put into the SQL condition, and an empty unit
                // is used when unit equivalents are off.
                var MinPrice = Functions.GetVal3("MIN(sellprice)", "itemsprices", "pricelistid = '" + MySqlHelper.EscapeString(MinList ?? "") + "' AND itemid = '" + MySqlHelper.EscapeString(ItemId) + "' AND itemunit = '" + MySqlHelper.EscapeString(Unit ?? "") + "' ");
                if (!string.IsNullOrWhiteSpace(MinPrice))
                {
                    double MinPrice2 = 0;
                    double.TryParse(MinPrice, out MinPrice2);


                    double ItemPrice = double.Parse(itemControl.txt_PriceVal.Text);
                    // A zero price or a zero or unparsable minimum skips the check; for example, a
                    // price of 8 against a minimum of 10 marks the price label and returns false.
                    if (ItemPrice != 0 && MinPrice2 != 0 && ItemPrice < MinPrice2)
                    {
                        itemControl.L_Price.BackColor= Color.DarkSlateGray;
                        // Only the "F1" privilege value shows the error and clears the price;
                        // other values just mark the label and reject.
                        if (HelperVars.PrivilegesTable["Sell-Price-Unlimited"].ToString() == "F1")
                        {
                            Messages.ShowError(itemControl.form, "لا يمكن ان يكون سعر الصنف " + itemControl.txt_ItemString.Text + " اقل من " + MinPrice2.ToString(), true, true);
                           if (itemControl.Loaded) itemControl.txt_PriceVal.Text = 0.ToString();
                        }
                        return false;
                    }
                }
            }
            catch
            {


            }

            return true;
        }

        /// <summary>
        /// Returns true when the row's quantity is allowed, and paints the row panel to match the
        /// result; ReqQntAtLoad makes it use the quantity summed over the order instead of the one
        /// from the item list.
        /// </summary>
        public static async Task<bool> ColorItemControl(ItemControl itemControl, bool ReqQntAtLoad = false)
        {
            try
            {
                // Rows are passed without a check when the user may go negative ("T") or no item
                // is chosen.
                if (StaticVars.UserNegativeAmount == "T" || string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text)) return true;
                if (!string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text))
                {
                    // Gathering and Aluminium sub-items are never checked for stock here.
                    if (itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].SubItem == GARDETIA.Global.Enums.SubItem.Gathering
                        || itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].SubItem == GARDETIA.Global.Enums.SubItem.Aluminium) return true;
                }


                double ReqQnt = 0;
                // Sums the absolute quantities of every order line with the same item id, so lines
                // of 3 and -2 give 5; a zero result leaves GetItemQuantity to read the quantity
                // from the item list itself.
                if (ReqQntAtLoad) ReqQnt = itemControl.form.order.OrderDetailList.Where(it => it.theItemId == itemControl.OrderDet.theItemId).Sum(itqnt => Math.Abs(itqnt.Quantity));

                string ColorString = "";
                // Color and size only narrow the stock query for items whose type tracks them;
                // otherwise they stay empty.
                if (itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].Color == GARDETIA.Global.Enums.Color.Color)
                {
                    ColorString = itemControl.cmb_Color.SelectedValue == null ? "" : itemControl.cmb_Color.SelectedValue.ToString();
                }
                string SizeString = "";
                if (itemControl.form.Ctx.ItemIdType[itemControl.txt_ItemString.lbl_ItemId.Text].Size == GARDETIA.Global.Enums.Size.Size)
                {
                    SizeString = itemControl.txt_Size.Text;
                }

                var IResult = await GetItemQuantity(itemControl.form, itemControl.txt_ItemString.lbl_ItemId.Text, ColorString, SizeString, ReqQnt);
                if (IResult.Item1)
                {
                    // On success the row gets its normal alternating background: odd row numbers
                    // use style 9 and even ones use style 0.
                    if (int.Parse(itemControl.L_Number.Text) % 2 != 0)
                        ControlsStyle.PanelBackground(itemControl.PP, 9, 4);
                    else
                        ControlsStyle.PanelBackground(itemControl.PP, 0, 4);
                }
                else
                {
                    // Red means free stock is short and is handled by ColorRedControl; any other
                    // returned color is painted as is, and a null color leaves the panel
                    // unchanged.
                    if (IResult.Item2 == Color.Red)
                    {
                        await ColorRedControl(itemControl, ColorString, SizeString);
                    }
                    else if (IResult.Item2 != null)
                    {
                        itemControl.PP.BackColor = IResult.Item2.Value;
                    }

                }
                return IResult.Item1;
            }
            catch
            {

                // An exception reports the row as failing, but no color is set.
                return false;
            }


        }


        /// <summary>
        /// مستخدمة للتحقق من سالب الكمية في اي حركة 
        /// </summary>
        /// <param name="form"></param>
        /// <param name="ItemId"></param>
        /// <param name="ColorString"></param>
        /// <param name="SizeString"></param>
        /// <param name="RequeredQnt"></param>
        /// <returns>
        /// r-T&F:تحقق سالبن القيم يعمل أم لا
        /// r-R:سالب القيم صحيح
        /// r-O:يتطلب امر بيع
        /// r-S:يتطلب فاتورة بيع
        /// r-W:يتطلب امر تحويل
        /// </returns>
        public static async Task<Tuple<bool, System.Drawing.Color?>> GetItemQuantity(POSFORM form, string ItemId, string ColorString, string SizeString, double RequeredQnt = 0)
        {
            // The tuple is (passes, color); a failure with a null color comes only from the catch
            // below.
            try
            {
                if (string.IsNullOrWhiteSpace(ItemId)) return new Tuple<bool, System.Drawing.Color?>(true, null);



                string StoreId = form.lbl_StoreId.Text;
                // When an existing invoice is edited, its id goes to the free stock query; in
                // every other case "0" is passed.
                string InvoiceId = (form.formType == FormType.Invoice && form.ProcessType == ProcessType.Edit) ? form.invoice.InvoiceId.ToString() : "0";

                if (RequeredQnt == 0)
                {
                    //طريقة تحميل الكمية لصنف فقط دون تكرار الأصناف
                    RequeredQnt = await form.ItemVScroll.getQuantityOfItem(ItemId, ColorString, SizeString);
                }
                // A quantity that is still zero after the item list lookup needs no check.
                if (RequeredQnt == 0) return new Tuple<bool, System.Drawing.Color?>(true, null);


                // BlockOrder is true when any OrderStatus row is counted, and it is passed to both
                // order quantity queries.
                bool BlockOrder = OrderStatus.CountInDB(form.DB24.cmd24) > 0;
                //ك0: الكمية المطلوبة على أوامر البيع
                double OrdersQnt = OrdersDet.GetOrderQuantity24(ItemId,
                                                              form.formType == FormType.Order ? "" : StoreId,
                                                              ColorString, SizeString, "",
                                                                form.formType == FormType.Order && form.order != null ? form.order.OrderId.ToString() : "", BlockOrder, true, form.DB24.cmd24);
                //ك1: الكمية المطلوبة من أوامر التحويل
                double OrdersQntW = OrdersDet.GetOrderQuantity24(ItemId,
                                                              form.formType == FormType.Order ? "" : StoreId,
                                                              ColorString, SizeString, "",
                                                                form.formType == FormType.Order && form.order != null ? form.order.OrderId.ToString() : "", BlockOrder, false, form.DB24.cmd24);


                // Outgoing operations compare the requested quantity with free stock first, then
                // with stock plus sell orders, then with transfer orders as well, and the first
                // comparison that holds sets the color; for example, with free stock 5, a request
                // of 6 returns Red, while a request of 4 with no order quantities returns true.
                if ((form.opType == OpType.Sell || form.opType == OpType.Machine || form.opType == OpType.ReturnBuy))
                {

                    //كmax: الكميه المتوفرة في المخزن في أي تاريخ
                    double ItemQnt = InvoicesDet.FreeQuantityItem24(ItemId, StoreId, ColorString, SizeString, "", InvoiceId, form.DB24.cmd24);
                    // qnt = الكمية المطلوبة+الكمية المطلوبة على أوامر البيع+الكمية المطلوبة على أوامر التحويل
                    if (RequeredQnt > ItemQnt)//qnt > كmax
                        return new Tuple<bool, System.Drawing.Color?>(false, Color.Red);//يجب الحركة
                    else if (RequeredQnt > ItemQnt + OrdersQnt)
                        return new Tuple<bool, System.Drawing.Color?>(false, Color.Orange);//يجب امر البيع
                    else if (RequeredQnt > ItemQnt + OrdersQnt + OrdersQntW)
                        return new Tuple<bool, System.Drawing.Color?>(false, Color.DarkSalmon);//يجب امر التحويل
                    else
                        return new Tuple<bool, System.Drawing.Color?>(true, null);//تمام
                }
                else if (form.opType == OpType.Buy || form.opType == OpType.ReturnSell)
                {

                    // Incoming operations are checked only on an invoice that already has a
                    // positive id; in all other cases they fall through and pass.
                    if (form.formType == FormType.Invoice && form.invoice != null && form.invoice.InvoiceId > 0
                                    )
                    {// جديدة فاتورة بيع  DT.S ,Buy // تعديل فاتورة بيع   
                        //كmax: الكميه المتوفرة في المخزن في أي تاريخ
                        double ItemQnt = InvoicesDet.FreeQuantityItem24(ItemId, StoreId, ColorString, SizeString, "", "", form.DB24.cmd24);
                        
                        // OldQnt adds up the order lines for the same item and store, with a color
                        // that ends with the chosen color and the same size; an empty color or
                        // size matches any.
                        double OldQnt = form.order == null ? 0 : form.order.OrderDetailList.FindAll(it => {
                            if (it.theItemId.Equals(ItemId))
                            {
                                if (it.StoreId.ToString() == StoreId)
                                {
                                    if (string.IsNullOrWhiteSpace(ColorString) || it.Color.Trim().EndsWith(ColorString.Trim()))
                                    {
                                        return string.IsNullOrWhiteSpace(SizeString) || it.Size == SizeString;
                                    }

                                }
                            }
                            return false;
                        }).Sum(it => it.Quantity);
                        //qnt = الكمية المطلوبة+الكمية المطلوبة على أوامر البيع+الكمية المطلوبة على أوامر التحويل
                        if (OldQnt - RequeredQnt > ItemQnt)//qnt > كmax
                            return new Tuple<bool, System.Drawing.Color?>(false, Color.Red);//يجب شراء
                        else if (OldQnt - RequeredQnt > ItemQnt + OrdersQnt)
                            return new Tuple<bool, System.Drawing.Color?>(false, Color.Orange);//يجب امر بيع
                        else if (OldQnt - RequeredQnt > ItemQnt + OrdersQnt + OrdersQntW)
                            return new Tuple<bool, System.Drawing.Color?>(false, Color.DarkSalmon);//يجب امر تحويل
                        else
                            return new Tuple<bool, System.Drawing.Color?>(true, null);
                    }
                }
                return new Tuple<bool, System.Drawing.Color?>(true, null);
            }
            catch
            {
                // A failed query gives (false, null), so the caller rejects the row without
                // painting it.
                return new Tuple<bool, System.Drawing.Color?>(false, null);

            }

        }

        /// <summary>
        /// Marks a row whose quantity would take stock below zero; the message and the quantity
        /// reset happen only on invoice forms.
        /// </summary>
        private static async Task ColorRedControl(ItemControl itemControl, string ColorStr = "", string SizeStr = "")
        {
            itemControl.PP.BackColor = Color.Red;
            if (itemControl.form.formType == FormType.Invoice)
            {
                Messages.Show(itemControl.form, $"كمية صنف ({itemControl.txt_ItemString.Text}{(!string.IsNullOrWhiteSpace(ColorStr) ? " - " + ColorStr : "")}{(!string.IsNullOrWhiteSpace(SizeStr) ? " - " + SizeStr : "")}) تؤدي قيم سالبة", true, true, false);

                // Unless the user's negative setting is "F1", a loaded row has its quantity text
                // put back to the absolute value of its order line quantity.
                if (StaticVars.UserNegativeAmount != "F1" && itemControl.Loaded)
                    itemControl.txt_Quantity.Text = Math.Abs(itemControl.OrderDet.Quantity).ToString();
            }

        }
        /// <summary>
        /// Paints an aluminium row olive when its weight differs from its quantity by more than the
        /// Aluminum-Round percentage; other sub-item types are ignored.
        /// </summary>
        public static async Task isRoundAluminum(ItemControl itemControl)
        {
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].SubItem != GARDETIA.Global.Enums.SubItem.Aluminium) return;

            try
            {
                // A red stock warning takes precedence, so it is not overwritten here.
                if (itemControl.PP.BackColor == Color.Red) return;
                double RoundAlum = double.Parse(SystemOptions.GetVal("Aluminum-Round").Replace("%", ""));
                // Deviation is |quantity - weight| / quantity * 100; for example, with quantity
                // 100, weight 97 and an option of "2%", the deviation of 3 exceeds 2 and the row
                // turns olive. A parse failure is swallowed and leaves the color unchanged.
                if (Math.Abs(double.Parse(itemControl.txt_Quantity.Text) - double.Parse(itemControl.txt_TotWeight.Text)) / double.Parse(itemControl.txt_Quantity.Text) * 100 > RoundAlum)
                {
                    itemControl.PP.BackColor = Color.Olive;
                }
                else
                {
                    if (int.Parse(itemControl.L_Number.Text) % 2 != 0)
                        ControlsStyle.PanelBackground(itemControl.PP, 9, 4);
                    else
                        ControlsStyle.PanelBackground(itemControl.PP, 0, 4);
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Returns null when the row has no item, no unit is selected, or unit equivalents are
        /// disabled; callers then use an empty unit.
        /// </summary>
        public static async Task<Classes.ItemUnitEquivalent> GetItemUnit(ItemControl itemControl)
        {
            if (itemControl.item == null || itemControl.cmb_Unit.SelectedItem == null || !StaticVars.EnableItemUnitEquivalent)
            {
                return null;
            }

            return (Classes.ItemUnitEquivalent)itemControl.cmb_Unit.SelectedItem;
           
        }

        public static async Task<double> GetLastPriceControl(ItemControl itemControl)
        {
            ItemUnitEquivalent itemUnitEquivalent = await GetItemUnit(itemControl);
            string ItemUnit = itemUnitEquivalent != null ? itemUnitEquivalent.ItemUnit : "";
            return await GetLastPrice(itemControl.form, itemControl.txt_ItemString.lbl_ItemId.Text, ItemUnit);
        }

        /// <summary>
        /// Price lookup order: the account's own last cost for the item when allowed, then the
        /// account's default price list, then 0.
        /// </summary>
        public static async Task<double> GetLastPrice(POSFORM form, string ItemId, string ItemUnit = "")
        {
            // In last price mode, a missing unit returns 0 at once, without trying the price
            // lists.
            if (form.IsLastPrice && string.IsNullOrWhiteSpace(ItemUnit))
            {
                return 0.00;
            }

            if (form.IsLastPrice && ItemLastPriceManage.Item_Privilage(ItemId, form.DB24.cmd24))
            {
                // A zero custom last cost is treated as none, and the default price list is used
                // instead.
                double customLastPrice = ItemsLastPrices.LastCostOf
                    (Jalmetro2024.Global24.StaticVars.Acc.AccountId, ItemId, ItemUnit);
                if (customLastPrice != 0)
                    return customLastPrice;
            }

            ItemsPrices itemsPrice = ItemsPrices.retreiveItemsPrice
                                                        (Convert.ToInt64(Jalmetro2024.Global24.StaticVars.Acc.DefPrc), ItemId, ItemUnit, form.DB24.cmd24);
            if (itemsPrice != null)
            {
                if (!string.IsNullOrWhiteSpace(itemsPrice.Equation))
                {
                    // The equation is read as "(list)*factor", for example "(5)*12": the price is
                    // taken from list 5 for the same item and unit and multiplied by 12.
                    string[] ar = itemsPrice.Equation.Split('*');
                    long PriceListid = long.Parse(ar[0].Replace("(", "").Replace(")", "").Trim());
                    double ConvUnit = double.Parse(ar[1]);

                    ItemsPrices itemsPrice2 = ItemsPrices.retreiveItemsPrice(PriceListid, ItemId, ItemUnit, form.DB24.cmd24);
                    if (itemsPrice2 != null)
                    {

                        // Buy and ReturnBuy use the buy price; all other operations use the sell
                        // price.
                        if (form.opType == OpType.Buy || form.opType == OpType.ReturnBuy)
                        {
                            return itemsPrice2.BuyPrice * ConvUnit;
                        }
                        else
                        {
                            return itemsPrice2.SellPrice * ConvUnit;
                        }

                    }
                }

                // Reached when there is no equation or the referenced list has no price for the
                // item.
                if (form.opType == OpType.Buy || form.opType == OpType.ReturnBuy)
                {
                    return itemsPrice.BuyPrice;
                }
                else
                {
                    return itemsPrice.SellPrice;
                }
            }
            return 0.00;
        }



        /// <summary>
        /// Line total is quantity times price, except for items whose quantity digits are None,
        /// which count as 1, so the total is just the price; a failed type lookup returns 0.
        /// </summary>
        public static async Task<double> CalcTot(POSFORM form, string ItemId, double Quantity, double Price, String ShoesType, string textSizes)
        {
            try
            {
                if (form.Ctx.ItemIdType[ItemId].Quantity == GARDETIA.Global.Enums.Digits.None)
                {
                    Quantity = 1;
                }

                return Quantity * Price;
            }
            catch
            {





            }
            return 0;
        }


    }
}
