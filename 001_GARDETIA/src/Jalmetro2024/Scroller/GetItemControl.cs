/*
 * Turns the rows of a vertical item grid into order-detail records for saving an order or invoice.
 * The public method walks each row dictionary of the scroller in order and builds one detail from
 * its fields. It then passes that detail through private steps that adjust it in place: unit
 * conversion, currency, bonus, expiry dates, serials, shoe sizes or colours, and gathered
 * sub-items. Some steps add extra detail rows after the main one. Dates and serials are collected
 * into collections that the caller supplies, and every problem is reported by setting
 * form.isError, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GARDETIA.Jalmetro2024.Scroller
{
    public class GetItemControl
    {
        /// <summary>
        /// Returns the details in row order, with sub-rows placed after their main row. If an
        /// exception escapes, it returns whatever was gathered before the failure and sets
        /// form.isError, so callers must check that flag rather than rely on the list alone. The
        /// optional date and serial collections are filled as side effects, and a null collection
        /// turns the matching step off.
        /// </summary>
        public static async Task<List<Classes.OrdersDet>> getOrdersDets(VerticalNewScroller scroller, List<Classes.ItemDate> listitemDates = null, Dictionary<int, List<Classes.ItemSerialNew>> DicInvSerial = null, Dictionary<int, List<Classes.ItemSerialNew>> DicInvSerialRemoved = null, Dictionary<int, List<Classes.OrderItemSerial>> ODicInvSerial = null, Dictionary<int, List<Classes.OrderItemSerial>> ODicInvSerialRemoved = null)
        {
            Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets");
            List<Classes.OrdersDet> listorder = new List<Classes.OrdersDet>();
            int index = 0;
            //للحفظ
            try
            {
                Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets getCurrent()");
                // Awaited before PauseChanges is set and before listCtrls is read, so the row
                // values are read only after getCurrent completes.
                await scroller.getCurrent();
                Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets getCurrent()");
                // Stays true for the whole read; the finally block clears it even when an
                // exception escapes.
                scroller.PauseChanges = true;

                // Sell and ReturnBuy store quantities as negative and every other operation as
                // positive. For example, selling 5 gives -5 and buying 5 gives 5.
                int sign = scroller.form.opType == Jalmetro2024.Global24.OpType.Sell || scroller.form.opType == Jalmetro2024.Global24.OpType.ReturnBuy ? -1 : 1;

                //CREATE order Dets for orders store
                foreach (Dictionary<string, object> dic in scroller.listCtrls)
                {
                    int i = index; index++;

                    //fill order details values
                    Classes.OrdersDet odet = new Classes.OrdersDet();
                    // An exception here sets isError but does not skip the row. The row goes on
                    // with whichever fields were already set.
                    try
                    {
                        // A row with a blank item id is dropped entirely. It adds nothing to the
                        // list, the dates or the serials.
                        odet.theItemId = dic[scroller.MyControl[0].txt_ItemString.lbl_ItemId.Name].ToString();
                        if (string.IsNullOrWhiteSpace(odet.theItemId))
                        {
                            continue;
                        }
                        // "0" is prefixed so that an empty field parses as 0. A negative or
                        // malformed entry throws, and the catch flags the form so the save stops.
                        odet.Quantity = sign * double.Parse("0" + dic[scroller.MyControl[0].txt_Quantity.Name].ToString());
                        // Price is not multiplied by sign, so it stays positive for every
                        // operation type.
                        odet.Price = double.Parse("0" + dic[scroller.MyControl[0].txt_PriceVal.Name].ToString());
                        odet.Status = dic["Status"].ToString();
                    }
                    catch { scroller.form.isError = true; }

                    // Rows with an "alm" profile list take their quantity and price from the
                    // profiles whenever at least one profile has a positive price.
                    if (dic.ContainsKey("alm"))
                    {
                        odet.odetProfList = Classes.OrdersDetProfiles.FromListProf((List<Classes.OrdersDetProfiles>)dic["alm"], true);
                        if (odet.odetProfList.FirstOrDefault(it => it.Price > 0) != null)
                        {
                            // Price becomes the weighted average over |quantity| × height ×
                            // weight. Example with weight 1: profile A has qty 2, height 3, price
                            // 10, giving 6 units worth 60. Profile B has qty 1, height 4, price 5,
                            // giving 4 units worth 20. So q = 10 and the price is 80/10 = 8. The
                            // Math.Abs means this quantity carries no sign.
                            var pr = odet.odetProfList.Sum(it => it.Price * Math.Abs(it.Quantity) * it.Height * Classes.SubItem.retreiveWeight(it.SubItemId, scroller.form.DB24.cmd24));
                            var q = odet.odetProfList.Sum(it => Math.Abs(it.Quantity) * it.Height * Classes.SubItem.retreiveWeight(it.SubItemId, scroller.form.DB24.cmd24));
                            odet.Quantity = q;
                            odet.Price = pr / q;
                        }
                    }


                    // Items whose type has a Quantity of zero are always counted as one unit (±1
                    // by sign). This overrides both the typed quantity and any profile quantity.
                    if (scroller.form.Ctx.ItemIdType[odet.theItemId].Quantity == 0)
                    {
                        odet.Quantity = sign;
                    }

                    odet.Note1 = dic[scroller.MyControl[0].txt_Note1.Name].ToString();
                    // Note3 is added to Note2 behind a separator only when it is non-blank. For
                    // example, "a" and "b" give "a" + SEP + "b", while "a" and "" give "a".
                    odet.Note2 = dic[scroller.MyControl[0].txt_Note2.Name].ToString() + (String.IsNullOrWhiteSpace(dic[scroller.MyControl[0].txt_Note3.Name].ToString()) ? "" : GARDETIA.Global.HelperVars.SEP + dic[scroller.MyControl[0].txt_Note3.Name].ToString());

                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets GetUnitEquiv() " + odet.theItemId);
                    // Scales quantity and price by the selected unit before currency conversion,
                    // so the currency factor applies to the per-base-unit price.
                    await GetUnitEquiv(scroller, dic, odet);
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets GetUnitEquiv()" + odet.theItemId);

                    // A currency value of 0 is treated as 1, which leaves the price unchanged.
                    odet.Price *= scroller.form.Crr.CurrVal == 0 ? 1 : scroller.form.Crr.CurrVal;
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets GetBonus() " + odet.theItemId);
                    // This runs after the currency conversion. GetBonus then replaces the price
                    // with TotPrice spread over the paid plus bonus quantity, and converts that
                    // price itself.
                    await GetBonus(scroller, dic, odet);
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets GetBonus()" + odet.theItemId);
                    
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets GetItemDate()" + odet.theItemId);
                    // Runs after GetBonus, so the quantity recorded for the date already includes
                    // any bonus.
                    await GetItemDate(scroller, dic, listitemDates, odet);
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets GetItemDate()" + odet.theItemId);
                    
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets GetItemSerial()" + odet.theItemId);
                    // Must run before odet is added to listorder, because GetItemSerial keys its
                    // dictionaries by listorder.Count + 1, which is the position this detail is
                    // about to take.
                    await GetItemSerial(scroller, dic, listorder, DicInvSerial, DicInvSerialRemoved, ODicInvSerial, ODicInvSerialRemoved, odet);
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets GetItemSerial()" + odet.theItemId);

                    //main item, need to be before sub items
                    listorder.Add(odet);
                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "Start ", "getOrdersDets GetItemShoesColor()" + odet.theItemId);
                    // index has already been incremented for this row, so the first grid row
                    // passes 1.
                    await GetItemShoesColor(scroller, index, dic, listorder, odet);

                    Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets GetItemShoesColor()" + odet.theItemId);
                    // Gathered sub-items are added after the main row and after any shoe-size
                    // rows.
                    if (dic.ContainsKey("gath"))
                    {
                        var subitems = Classes.OrdersDet.getFromListOrderDet((List<Classes.OrdersDet>)dic["gath"], true);
                        await GetItemGathering(scroller, index, dic, listorder, subitems, odet);
                    }


                    // This check runs after the row and its sub-rows are already in listorder. "N"
                    // blocks the save through isError, "R" only warns, and "Y" or any other value
                    // does nothing.
                    if (Jalmetro2024.Global24.StaticVars.AllowZeroQuantity != "Y" && odet.Quantity == 0)
                    {
                        if (Jalmetro2024.Global24.StaticVars.AllowZeroQuantity == "N")
                        {
                            scroller.form.isError = true;

                            Jalmetro2024.Global24.Messages.ShowError(scroller.form, $"الكمية صفر [{dic[scroller.MyControl[0].txt_ItemString.Name]}] ،، لا يمكن الحفظ", true, false, null);
                        }
                        else if (Jalmetro2024.Global24.StaticVars.AllowZeroQuantity == "R")
                        {
                            Jalmetro2024.Global24.Messages.Show(scroller.form, "تحذير: الكمية صفر", false, true, true, null);
                        }
                    }
                    if (Jalmetro2024.Global24.StaticVars.ShowOfferPrice)
                    {
                        // Only rows flagged "Offer" record the last price. The ternary on the next
                        // line repeats the same test, so it always takes OfferVal here.
                        if (dic.ContainsKey("Offer") && (bool)dic["Offer"])
                        {
                            string unit = "";
                            if (Jalmetro2024.Global24.StaticVars.EnableItemUnitEquivalent)
                            {
                                // A missing unit ends the work for this row only. The detail is
                                // already in listorder and keeps an empty DumpVal.
                                if (dic[scroller.MyControl[0].cmb_Unit.Name] == null)
                                {
                                    continue;
                                }
                                var UnitEquiv1 = (Classes.ItemUnitEquivalent)dic[scroller.MyControl[0].cmb_Unit.Name];
                                if (UnitEquiv1 == null)
                                {
                                    continue;
                                }
                                unit = UnitEquiv1.ItemUnit;
                            }

                            // The last price is looked up per item and unit; the unit is blank
                            // when unit equivalents are off.
                            var OfferVal = await Global.OFunctions.GetLastPrice(scroller.form, odet.theItemId, unit);
                            odet.DumpVal = (dic.ContainsKey("Offer") && (bool)dic["Offer"] ? OfferVal : 0).ToString();
                        }
                    }
                }
            }
            catch
            {
                // Any exception ends the whole loop. Rows after the failing one are not converted.
                scroller.form.isError = true;
            }
            finally
            {
                scroller.PauseChanges = false;
            }
            Jalmetro2024.Global24.StaticVars.LogStage(scroller.form, "End ", "getOrdersDets");
            return listorder;
        }

        /// <summary>
        /// When unit equivalents are enabled, a missing unit is an error that stops the save.
        /// Otherwise the quantity is scaled up and the price scaled down, so quantity × price stays
        /// the same.
        /// </summary>
        private static async Task<Classes.ItemUnitEquivalent> GetUnitEquiv(VerticalNewScroller scroller, Dictionary<string, object> dic, Classes.OrdersDet odet)
        {
            if (!Jalmetro2024.Global24.StaticVars.EnableItemUnitEquivalent)
            {
                return null;
            }

            var obj = dic[scroller.MyControl[0].cmb_Unit.Name];
            if (obj == null)
            {
                Jalmetro2024.Global24.Messages.Show(scroller.form, "خلل بالوحدات المكافئة", true, true, false, null);
                scroller.form.isError = true;
                return null;
            }
            var UnitEquiv = (Classes.ItemUnitEquivalent)obj;
            if (UnitEquiv == null)
            {
                Jalmetro2024.Global24.Messages.Show(scroller.form, "خلل بالوحدات المكافئة", true, true, false, null);
                scroller.form.isError = true;
                return null;
            }
            odet.UnitId = UnitEquiv.Id;
            // Example: 3 boxes of 12 at 24 each become quantity 36 at price 2. The total stays 72.
            odet.Quantity *= UnitEquiv.Quantity;
            // A zero factor forces the price to 0 instead of dividing by zero, and the quantity
            // also becomes 0.
            if (UnitEquiv.Quantity == 0d)
            {
                odet.Price = 0d;
            }
            else
            {
                odet.Price = odet.Price / UnitEquiv.Quantity;
            }
            return UnitEquiv;
        }

        /// <summary>
        /// Applies only when the item's Bonus setting has the same name as the operation type, or
        /// is Both. It also applies only when the row has a non-zero bonus.
        /// </summary>
        private static async Task GetBonus(VerticalNewScroller scroller, Dictionary<string, object> dic, Classes.OrdersDet odet)
        {
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Bonus.ToString() != scroller.form.opType.ToString()
                && scroller.form.Ctx.ItemIdType[odet.theItemId].Bonus != GARDETIA.Global.Enums.Bonus.Both)
            {
                return;
            }

            double BonusQuantity = 0;
            // A blank or unreadable field leaves BonusQuantity at 0, so the method returns with no
            // change.
            double.TryParse(dic[scroller.MyControl[0].txt_Bonus.Name].ToString(), out BonusQuantity);
            if (BonusQuantity == 0)
                return;
            double TotPrice = 0;
            double.TryParse(dic[scroller.MyControl[0].txt_TotPrice.Name].ToString(), out TotPrice);


            // The sign is taken off here and put back at the end, so the bonus always adds to the
            // magnitude.
            odet.Quantity = Math.Abs(odet.Quantity);
            odet.Col2 = BonusQuantity;
            odet.Quantity += BonusQuantity;
            // Example sale: quantity -5, bonus 1 and total 100 give Col2 = 1, a quantity of 6, a
            // price of 100/6 ≈ 16.67 times the currency value, and a final quantity of -6.
            TotPrice = TotPrice / odet.Quantity;
            // Guards the 0/0 case that occurs when the combined quantity and the total are both
            // zero.
            if (double.IsNaN(TotPrice))
            {
                TotPrice = 0;
            }
            odet.Price = TotPrice * (scroller.form.Crr.CurrVal == 0 ? 1 : scroller.form.Crr.CurrVal);
            int sign = scroller.form.opType == Jalmetro2024.Global24.OpType.Sell || scroller.form.opType == Jalmetro2024.Global24.OpType.ReturnBuy ? -1 : 1;
            odet.Quantity *= sign;

        }

        /// <summary>
        /// Records one expiry-date entry per row, only for date-tracked items without serials.
        /// Serial items carry their dates on the serials instead.
        /// </summary>
        private static async Task GetItemDate(VerticalNewScroller scroller, Dictionary<string, object> dic, List<Classes.ItemDate> listitemDates, Classes.OrdersDet odet)
        {

            if (scroller.form.Ctx.ItemIdType[odet.theItemId].IDate != GARDETIA.Global.Enums.IDate.Date || scroller.form.Ctx.ItemIdType[odet.theItemId].Serial != GARDETIA.Global.Enums.Serial.None)
            {
                return;
            }
            if (listitemDates == null)
            {
                return;
            }
            var idate = new Classes.ItemDate();
            DateTime iDate = DateTime.Now;
            // Buy rows take the typed date. Other operations pick an existing date from the combo,
            // and that quantity is marked as used.
            if (scroller.form.opType == Jalmetro2024.Global24.OpType.Buy)
            {
                iDate = (DateTime)dic[scroller.MyControl[0].txt_Date.Name];
            }
            else
            {
                iDate = DateTime.Parse(dic[scroller.MyControl[0].cmb_Date.Name].ToString());
                idate.UsedINum = Math.Abs(odet.Quantity);
            }
            // The magnitude is stored, so the date entry counts are positive for both buy and
            // sell.
            idate.INum = Math.Abs(odet.Quantity);
            idate.ItemId = odet.theItemId;
            idate.IDate = iDate;
            listitemDates.Add(idate);
            // For Gathering items this value is later replaced by the item id in GetItemGathering.
            odet.SPCol7 = iDate.ToString(GARDETIA.Global.HelperVars.DateOnlyFormat);
        }

        /// <summary>
        /// Collects the row's serials into the caller's dictionaries under the key listorder.Count
        /// + 1. That key is the 1-based position this detail will take in the returned list. Order
        /// forms use the order-serial lists, and invoices use the item-serial lists with quantity
        /// and sold-serial checks.
        /// </summary>
        private static async Task GetItemSerial(
            VerticalNewScroller scroller,
            Dictionary<string, object> dic,
            List<Classes.OrdersDet> listorder,
            Dictionary<int, List<Classes.ItemSerialNew>> DicItemSerialList,
            Dictionary<int, List<Classes.ItemSerialNew>> DicRemovedItemSerialList,
            Dictionary<int, List<Classes.OrderItemSerial>> ODicItemSerialList,
            Dictionary<int, List<Classes.OrderItemSerial>> ODicRemovedItemSerialList,
            Classes.OrdersDet odet)
        {
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Serial == GARDETIA.Global.Enums.Serial.None)
            {
                return;
            }

            // Serial items must have all four serial keys in the row dictionary, or the cast
            // lookups throw. The outer catch then ends the whole save.
            var SerialsInDic = (List<Classes.ItemSerialNew>)dic["Serials"];
            var RemovedSerialsInDic = (List<Classes.ItemSerialNew>)dic["SerialsRemoved"];

            var OSerialsInDic = (List<Classes.OrderItemSerial>)dic["OSerials"];
            var OSerialsRemovedInDic = (List<Classes.OrderItemSerial>)dic["OSerialsRemoved"];


            SerialsInDic = GARDETIA.Global.Functions.CopyObject(SerialsInDic);
            OSerialsInDic = GARDETIA.Global.Functions.CopyObject(OSerialsInDic);

            // Date-tracked serials get the row's typed date as their EndDate. If the cast fails,
            // the current time is kept.
            DateTime DTIdate = DateTime.Now;
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].IDate == GARDETIA.Global.Enums.IDate.Date)
            {
                try
                {
                    DTIdate = (DateTime)dic[scroller.MyControl[0].txt_Date.Name];
                }
                catch { }
            }

            if (scroller.form.formType == Jalmetro2024.Global24.FormType.Order)
            {
                if (ODicItemSerialList == null) return;

                if (OSerialsInDic.Count > 0)
                {
                    foreach (var item in OSerialsInDic)
                    {
                        var its = GARDETIA.Global.Functions.CopyObject(item);
                        if (scroller.form.Ctx.ItemIdType[odet.theItemId].IDate == GARDETIA.Global.Enums.IDate.Date)
                        {
                            its.EndDate = DTIdate;
                        }

                        // The same key is reused on each pass, so all serials of this row end up
                        // in one list.
                        if (!ODicItemSerialList.ContainsKey(listorder.Count + 1))
                        {
                            ODicItemSerialList.Add(listorder.Count + 1, new List<Classes.OrderItemSerial>());
                        }
                        ODicItemSerialList[listorder.Count + 1].Add(its);
                    }
                }
            }
            else if (scroller.form.formType == Jalmetro2024.Global24.FormType.Invoice)
            {
                if (DicItemSerialList == null) return;

                if (SerialsInDic.Count > 0)
                {
                    foreach (var item in SerialsInDic)
                    {
                        // Each serial is checked together with the serials already collected for
                        // this row. The first non-empty message stops the row and flags the form,
                        // and any serials added before it stay in the dictionary.
                        string msg = await GARDETIA.SerialFunctions.CheckSerialQuantity(scroller.form, odet.theItemId, dic[scroller.MyControl[0].txt_ItemString.Name].ToString(), item.SerialString.Trim(), DicItemSerialList.ContainsKey(listorder.Count + 1) ? DicItemSerialList[listorder.Count + 1].Select(it => it.SerialString).ToList() : new List<string>(), (listorder.Count + 1).ToString());

                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            Jalmetro2024.Global24.Messages.Show(scroller.form, msg, true, true, false, null);
                            scroller.form.isError = true;
                            return;
                        }
                        var its = GARDETIA.Global.Functions.CopyObject(item);
                        if (scroller.form.Ctx.ItemIdType[odet.theItemId].IDate == GARDETIA.Global.Enums.IDate.Date)
                        {
                            its.EndDate = DTIdate;
                        }

                        if (!DicItemSerialList.ContainsKey(listorder.Count + 1))
                        {
                            DicItemSerialList.Add(listorder.Count + 1, new List<Classes.ItemSerialNew>());
                        }
                        DicItemSerialList[listorder.Count + 1].Add(its);
                    }
                }

                var invid = scroller.form.invoice.InvoiceId;

                // For Buy and ReturnSell invoices, every serial already sold from this invoice
                // line must still be in the grid's list. Otherwise the edit is refused with a
                // message that names the serial and the line.
                if ((scroller.form.opType == Jalmetro2024.Global24.OpType.Buy || scroller.form.opType == Jalmetro2024.Global24.OpType.ReturnSell) && scroller.form.invoice != null)
                {
                    foreach (var itv in Classes.ItemSerialNew.ListSoldSerials(invid.ToString(), odet.theItemId, (listorder.Count + 1).ToString(), null))
                    {
                        if (!string.IsNullOrWhiteSpace(itv))
                        {
                            if (SerialsInDic.FirstOrDefault(it => it.SerialString == itv) == null)
                            {
                                Jalmetro2024.Global24.Messages.Show(scroller.form, $"السيريال ( {itv} ) مباع لا يمكن تعديله سطر ( " + (listorder.Count + 1).ToString() + " )", true, true, false, null);
                                scroller.form.isError = true;
                                return;

                            }
                        }
                    }
                }


                // Removed serials are appended even when no current serials exist, so the key is
                // created for every serial row.
                if (DicRemovedItemSerialList != null)
                {
                    if (!DicRemovedItemSerialList.ContainsKey(listorder.Count + 1))
                    {
                        DicRemovedItemSerialList.Add(listorder.Count + 1, new List<Classes.ItemSerialNew>());
                    }
                    DicRemovedItemSerialList[listorder.Count + 1].AddRange(GARDETIA.Global.Functions.CopyObject(RemovedSerialsInDic));
                }
            }
        }

        /// <summary>
        /// Adds the gathered sub-items after the main row. Col4 is set to the grid index and SPCol7
        /// to the parent item id on both, which lets them be regrouped later.
        /// </summary>
        private static async Task GetItemGathering(VerticalNewScroller scroller, int index, Dictionary<string, object> dic, List<Classes.OrdersDet> listorder, List<Classes.OrdersDet> listSubitems, Classes.OrdersDet odet)
        {
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].SubItem != GARDETIA.Global.Enums.SubItem.Gathering)
            {
                return;
            }
            odet.Col4 = index;
            odet.SPCol7 = odet.theItemId;

            for (int i = 0; i < listSubitems.Count; i++)
            {
                // Each sub-item is added as its own detail built through orderDetFromOrderDet.
                var suborder = Classes.OrdersDet.orderDetFromOrderDet(listSubitems[i], true);
                suborder.Col4 = index;
                suborder.SPCol7 = odet.theItemId;
                listorder.Add(suborder);
            }
        }

        /// <summary>
        /// Handles items tracked by size, by colour or by both. Colour-only items just get their
        /// colour text. Sized items either keep one size or expand a size set into one detail per
        /// size.
        /// </summary>
        private static async Task GetItemShoesColor(VerticalNewScroller scroller, int index, Dictionary<string, object> dic, List<Classes.OrdersDet> listorder, Classes.OrdersDet odet)
        {
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Size != GARDETIA.Global.Enums.Size.Size && scroller.form.Ctx.ItemIdType[odet.theItemId].Color != GARDETIA.Global.Enums.Color.Color)
            {
                return;
            }
            // A sized row with an empty size field flags the error and returns before any colour
            // or size is set.
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Size == GARDETIA.Global.Enums.Size.Size && string.IsNullOrWhiteSpace(dic[scroller.MyControl[0].txt_Size.Name].ToString()))
            {
                scroller.form.isError = true;

                Jalmetro2024.Global24.Messages.Show(scroller.form, "حقل النمرة فارغ", true, true, false, null);
                return;
            }

            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Size == GARDETIA.Global.Enums.Size.Size)
            {
                odet.Color = dic[scroller.MyControl[0].cmb_ShoesType.Name].ToString();
            }
            // For an item with both size and colour, Color becomes shoe type + SEP + colour. For
            // colour only, it is just the colour.
            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Color == GARDETIA.Global.Enums.Color.Color)
            {
                if (!string.IsNullOrWhiteSpace(odet.Color))
                {
                    odet.Color = odet.Color + GARDETIA.Global.HelperVars.SEP;
                }
                odet.Color += dic[scroller.MyControl[0].cmb_Color.Name].ToString();
            }

            if (scroller.form.Ctx.ItemIdType[odet.theItemId].Size != GARDETIA.Global.Enums.Size.Size)
            {
                return;
            }
            // Col4 holds the grid row, so the expanded size rows can be traced back to it.
            odet.Col4 = index; //save row

            // A set row holds a comma list of per-size counts in the size field and a comma list
            // of size names in its "tag" companion.
            if (dic[scroller.MyControl[0].cmb_ShoesType.Name].ToString().Equals(GARDETIA.Global.Functions.getLangStr("ShoesSet", "")))
            {
                string szQnts = "";
                string szs = "";
                string[] szArr;
                string[] szQntArr;

                var opQnt = odet.Quantity;

                szQnts = dic[scroller.MyControl[0].txt_Size.Name].ToString();
                szs = dic[scroller.MyControl[0].txt_Size.Name + "tag"].ToString().ToUpper();

                szArr = szs.Split(',');
                szQntArr = szQnts.Split(',');
                try
                {
                    odet.Col3 = 0;
                    var dt = new System.Data.DataTable();
                    // The counts are summed by turning commas into plus signs, so "1,2,1" becomes
                    // 1+2+1 = 4, which is stored in Col3.
                    var res = dt.Compute(szQnts.Replace(",", "+"), "");
                    if (res is int)
                    {
                        odet.Col3 = (int)res;
                    }
                    else
                    {
                        // Compute returns int for whole-number sums and decimal otherwise. Any
                        // failure, including an empty list, sets Col3 to 1.
                        odet.Col3 = (double)(decimal)res;
                    }
                }
                catch
                {
                    odet.Col3 = 1;
                }
                // Col1 keeps the number of sets without its sign, and the per-size quantities
                // below keep the sign.
                odet.Col1 = Math.Abs(opQnt);

                odet.tSize = szs;
                odet.tQnts = szQnts;
                odet.Col5 = "";

                var currOdet = odet;
                // The first size is written into odet itself, which is already in listorder. Each
                // later size is a copy appended after it.
                for (int i = 0; i < szQntArr.Length; i++)
                {
                    if (i != 0)//هيك خلينا اول عنص بس لول موقع
                    {
                        currOdet = Classes.OrdersDet.orderDetFromOrderDet(odet, true);
                    }
                    currOdet.Size = szArr.Length > 0 ? szArr[i] : "0";
                    // Example: sizes "38,39,40", counts "1,2,1" and a sale of 3 sets (opQnt -3)
                    // give rows of -3, -6 and -3.
                    currOdet.Quantity = szQntArr.Length > 0 ? double.Parse(szQntArr[i]) : 0;
                    currOdet.Quantity = currOdet.Quantity * opQnt;
                    if (i != 0)//هيك خلينا اول عنص بس لول موقع
                    {
                        listorder.Add(currOdet);
                    }
                }
            }
            else
            {
                // A single-size row keeps its signed quantity in Col1 and takes the size straight
                // from the field.
                odet.Col1 = odet.Quantity;
                odet.tSize = "";
                odet.Size = dic[scroller.MyControl[0].txt_Size.Name].ToString();
            }
        }
    }
}
