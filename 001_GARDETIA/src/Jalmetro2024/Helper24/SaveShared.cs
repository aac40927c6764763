/*
 * Checks dated invoice lines before an edit, and stores the POS form's line prices as last prices
 * and as default price-list prices. CheckItemDateQuantities passes item id and date pairs to
 * ItemDate.CheckItemDate and stops with a warning dialog if any text comes back. UpdateLastPrice
 * walks form.order.OrderDetailList and, for each line, calls UpdateLastPriceItem and, when
 * Vars.addPriceToPriceList is on, AddToPriceList. When a unit equivalent is loaded, both helpers
 * multiply the line price by its Quantity before storing it.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using System.Data;
using static GARDETIA.Global.Enums;

namespace GARDETIA.Jalmetro2024.Helper24
{

    public class SaveShared
    {
        #region ChechDate

        /// <summary>
        /// On Add, or when form.invoice is null, the list stays empty and true is returned without
        /// querying the database. Each tuple pairs an item id with that line's SPCol7 value, and
        /// only lines whose item type has IDate.Date are included. On the warning path the End
        /// stage is not logged.
        /// </summary>
        public static async Task<bool> CheckItemDateQuantities(POSFORM form)
        {
            StaticVars.LogStage(form, "Start ", "CheckItemDateQuantities");
            List<Tuple<string, string>> itemIdDate = [];

            if (form.ProcessType == ProcessType.Edit)
            {
                if (form.invoice != null)
                {
                    itemIdDate.AddRange(form.invoice.InvoiceDetailList
                        .Where(det => form.Ctx.ItemIdType[det.theItemId].IDate == IDate.Date)
                        .Select(det => new Tuple<string, string>(det.theItemId, det.SPCol7)));
                }
            }

            if (itemIdDate.Count > 0)
            {
                string chk = await ItemDate.CheckItemDate(itemIdDate, form.DB24.cmd24);
                if (!string.IsNullOrWhiteSpace(chk))
                {
                    // Any non-blank text from the check counts as a failure and is shown to the
                    // user.
                    BeautifulDialog.Show("تحذير", chk, DialogType.Warning, true, RightToLeft.Yes, "", "");
                    return false;
                }
            }
            StaticVars.LogStage(form, "End ", "CheckItemDateQuantities");
            return true;

        }

        #endregion

        #region UpdateLastPrice
        /// <summary>
        /// A line gets a last-price update only when its item type has a non-zero Quantity. The
        /// price-list step depends only on Vars.addPriceToPriceList. The method returns true in
        /// every case.
        /// </summary>
        public static async Task<bool> UpdateLastPrice(POSFORM form)
        {
            if (form.formType != Global24.FormType.Order)
            {
                Orders.orderFromInvoice(form.invoice, true);
            }
            else
            {
                Orders.orderFromorder(form.order, true);
            }
            form.order.OrderDetailList.ForEach(async odet =>
            {
                StaticVars.LogStage(form, "Start ", "UpdateLastPriceItem");
                if (form.Ctx.ItemIdType[odet.theItemId].Quantity != 0)
                {
                    await SaveShared.UpdateLastPriceItem(form.DB24.cmd24, odet.theItemId, odet.Price, odet.UnitId);
                }
                StaticVars.LogStage(form, "End ", "UpdateLastPriceItem");
                StaticVars.LogStage(form, "Start ", "AddToPriceList");
                if (Vars.addPriceToPriceList)
                {
                    await SaveShared.AddToPriceList(form, form.DB24.cmd24, odet.theItemId, odet.Price, odet.UnitId);
                }
                StaticVars.LogStage(form, "End ", "AddToPriceList");
            });
            return true;
        }
        /// <summary>
        /// Writes the line price into the default price list (StaticVars.Acc.DefPrc) for the item
        /// and unit level, adding a row when none exists. An existing row is left unchanged when
        /// the side being written already holds a non-zero price, so only empty buy or sell prices
        /// are filled. Op types whose value is greater than Sell return at once.
        /// </summary>
        private static async Task AddToPriceList(POSFORM form, MySqlCommand cmd, string ItemId, double Price, long UnitId)
        {
            if (form.opType > OpType.Sell) { return; }
            string UnitLevel = "";
            ItemUnitEquivalent uniteq = null;
            // When equivalents are disabled or UnitId is 0 or less, UnitLevel stays empty and
            // Price is not scaled, so the base-unit row is used.
            if (StaticVars.EnableItemUnitEquivalent && UnitId > 0)
            {
                uniteq = ItemUnitEquivalent.RetreiveItemUnitEquiv(UnitId.ToString(), cmd);
                UnitLevel = uniteq.ItemUnit;
                Price = Price * uniteq.Quantity;
            }
            ItemsPrices itemPrice = ItemsPrices.retreiveItemsPrice(Convert.ToInt64(StaticVars.Acc.DefPrc), ItemId, UnitLevel, cmd);
            bool insert = false;
            if (itemPrice == null)
            {
                insert = true;
                itemPrice = new ItemsPrices();
                itemPrice.PriceListId = Convert.ToInt64(StaticVars.Acc.DefPrc);
                itemPrice.ItemId = ItemId;
                itemPrice.itemunit = UnitLevel;
            }
            else
            {
                if (itemPrice.BuyPrice != 0 && form.opType == OpType.Buy) { return; }
                if (itemPrice.SellPrice != 0 && (form.opType == OpType.Sell || form.opType == OpType.Machine)) { return; }
            }

            // Price is already at the unit level when an equivalent was loaded, e.g. 5 becomes 60
            // with Quantity 12.
            double newprice = Price;

            PriceLists pr = new PriceLists();
            pr.retreivePriceList(itemPrice.PriceListId);

            if (form.opType == OpType.Buy)
            {
                itemPrice.BuyPrice = newprice;
                // A list of type '1' keeps buy and sell equal, so both are set to the new price.
                if (pr.PriceListType == '1')
                {
                    itemPrice.SellPrice = itemPrice.BuyPrice = newprice;
                }
            }
            else if (form.opType == OpType.Sell || form.opType == OpType.Machine)
            {
                itemPrice.SellPrice = newprice;

                if (pr.PriceListType == '1')
                {
                    itemPrice.SellPrice = itemPrice.BuyPrice = newprice;
                }

            }
            // A row is inserted only when retrieval returned null; otherwise the fetched row is
            // updated.
            if (insert)
            {
                itemPrice.insert(null);
            }
            else
            {
                itemPrice.update();
            }
        }
        /// <summary>
        /// Only items that pass ItemLastPriceManage.Item_Privilage get a last-price row. The row is
        /// keyed by the current account, item and unit level, and its Cost is set to the scaled
        /// price; for example, 2.5 on a unit with Quantity 4 stores 10. This method scales whenever
        /// UnitId &gt; 0, without checking EnableItemUnitEquivalent.
        /// </summary>
        private static async Task<bool> UpdateLastPriceItem(MySqlCommand cmd, string ItemId, double Price, long UnitId)
        {
            if (ItemLastPriceManage.Item_Privilage(ItemId, cmd))
            {
                string UnitLevel = "";
                if (UnitId > 0)
                {
                    ItemUnitEquivalent uniteq = ItemUnitEquivalent.RetreiveItemUnitEquiv(UnitId.ToString(), cmd);
                    UnitLevel = uniteq.ItemUnit;
                    Price = Price * uniteq.Quantity;
                }
                ItemsLastPrices ItmLastPrice = new ItemsLastPrices(StaticVars.Acc.AccountId, ItemId, UnitLevel);
                ItmLastPrice.Cost = Price;
                ItmLastPrice.update(cmd);
            }
            return true;
        }
        #endregion

        #region Save Shipments

        public static async Task<bool> SaveShipments(POSFORM form)
        {
            return true;
        }



        #endregion
    }
}
