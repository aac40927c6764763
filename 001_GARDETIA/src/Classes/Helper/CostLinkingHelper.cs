/*
 * Records how the cost of each invoice line is matched against stock lots when an invoice is
 * closed, and then marks the invoice as closed. DoCostLinking picks a linking routine by invoice
 * type and passes it empty lists that the routine fills in memory. A buy adds new lots; a sell,
 * return sell or return buy draws quantity from earlier closed lots. Each drawing routine writes
 * to the database only after every line is covered. A hard failure or a failed close hands the
 * same lists to RollBackCostLinking, which undoes the written rows in reverse order.
 */
using GARDETIA.Global;
using GARDETIA.Jalmetro2024;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Global24 = GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Classes.Helper
{
    /// <summary>
    /// Stateless helper: every member is static and all working state travels in the lists passed
    /// between the methods.
    /// </summary>
    public class CostLinkingHelper
    {
        /// <summary>
        /// Outcome of a linking run, with three states in Success: true means linked, false means
        /// an exception or a failed close, and null means invalid input or a shortage.
        /// </summary>
        public class WorkResult
        {
            /// <summary>
            /// Null is kept apart from false because DoCostLinking rolls back only on false; null
            /// cases have written nothing that needs undoing.
            /// </summary>
            public bool? Success { get; set; }
            /// <summary>
            /// The sell and return-sell routines fill this with the sum of Quantity times Cost over
            /// the rows they create; every failure result carries 0.
            /// </summary>
            public double totalCost { get; set; }
        }
        /// <summary>
        /// Validates the invoice, runs the routine for its type, closes the invoice on success and
        /// rolls back on failure. listItemSerial narrows lines to single serial-numbered units.
        /// IsProd lets the sell routine reprice lines at lot cost and store the new total. All
        /// database work goes through the caller's cmd, so any transaction is the caller's concern.
        /// </summary>
        public static async Task<WorkResult> DoCostLinking(Invoices invoice, MySqlCommand cmd, List<ItemSerial> listItemSerial = null, bool IsProd = false)
        {
            // An invoice that was never saved (InvoiceId 0) can't be linked; this returns null at
            // once with no dialog.
            if (invoice == null || invoice.InvoiceId == 0)
                return new WorkResult() { Success = null, totalCost = 0 };
            // A return must refer to items that went through this account on the matching forward
            // operation: return sell checks against sells and return buy checks against buys.
            if (invoice.invoiceType == Global24.OpType.ReturnSell.ToString() || invoice.invoiceType == Global24.OpType.ReturnBuy.ToString())
            {
                var opType = Global24.OpType.Sell;
                if (invoice.invoiceType == Global24.OpType.ReturnSell.ToString())
                {
                    opType = Global24.OpType.Sell;
                }
                else if (invoice.invoiceType == Global24.OpType.ReturnBuy.ToString())
                {
                    opType = Global24.OpType.Buy;
                }
                // A null answer means the check itself threw. True means the query found at least
                // one line not covered by the account's earlier invoices, so the return is refused
                // before any linking.
                bool? itemNotExist = await IsItemNotExistInInvoiceSameAcc(invoice, opType.ToString(), cmd);
                if (!itemNotExist.HasValue)
                {
                    BeautifulDialog.ShowError("خطأ", "حدث خطأ أثناء التحقق من الأصناف", RightToLeft.Yes);
                    return new WorkResult() { Success = null, totalCost = 0 };
                }
                if (itemNotExist.HasValue && itemNotExist.Value)
                {
                    BeautifulDialog.ShowError("خطأ", "الأصناف غير تابعة لهذا الحساب", RightToLeft.Yes);
                    return new WorkResult() { Success = null, totalCost = 0 };
                }
            }
            // The four lists are filled by the chosen routine and then reused by
            // RollBackCostLinking. Each routine fills only the lists it is given, and the rollback
            // relies on them staying index-aligned.
            var BuyCostLinkList = new List<CostLinking>();
            var SellCostLinkList = new List<CostLinking>();
            var RSellCostLinkList = new List<CostLinking>();
            var RBuyCostLinkList = new List<CostLinking>();
            WorkResult workResult = null;
            if (invoice.invoiceType == Global24.OpType.Buy.ToString())
            {
                workResult = await BuyLinking(invoice, BuyCostLinkList, listItemSerial, cmd);
            }
            else if (invoice.invoiceType == Global24.OpType.Sell.ToString())
            {
                workResult = await SellLinking(invoice, BuyCostLinkList, SellCostLinkList, listItemSerial, cmd, IsProd);
            }
            else if (invoice.invoiceType == Global24.OpType.ReturnSell.ToString())
            {
                workResult = await ReturnSellLinking(invoice, SellCostLinkList, RSellCostLinkList, listItemSerial, cmd);
            }
            else if (invoice.invoiceType == Global24.OpType.ReturnBuy.ToString())
            {
                workResult = await ReturnBuyLinking(invoice, BuyCostLinkList, RBuyCostLinkList, listItemSerial, cmd);
            }
            // Null (shortage or refused input) returns without rollback; the routines write
            // nothing to the database before that check passes.
            if (!workResult.Success.HasValue)
            {
                return workResult;
            }
            // False means an exception in the routine; rows already inserted or updated are
            // reversed from the in-memory lists.
            if (workResult.Success == false)
            {
                workResult.totalCost = 0;
                await RollBackCostLinking(invoice.invoiceType, BuyCostLinkList, SellCostLinkList, RSellCostLinkList, RBuyCostLinkList, cmd);
                return new WorkResult() { Success = false, totalCost = 0 };
            }
            // Closing is the last step, so a failure here also has to undo the cost links just
            // written.
            if (!await ChangeInvoiceStateClose(invoice, cmd))
            {
                workResult.totalCost = 0;
                await RollBackCostLinking(invoice.invoiceType, BuyCostLinkList, SellCostLinkList, RSellCostLinkList, RBuyCostLinkList, cmd);
                return new WorkResult() { Success = false, totalCost = 0 };
            }
            // In production mode the sell routine has overwritten line prices with lot costs, so
            // the invoice total is recomputed and saved.
            if (IsProd)
            {
                if (workResult.Success != null && workResult.Success.Value == true)
                {
                    // Each line contributes |Quantity| times its new Price. For example, 2 units
                    // now priced at cost 10 and 3 units at 4 give 20 + 12 = 32.
                    invoice.totValue = invoice.InvoiceDetailList.Sum((it) => Math.Abs(it.Quantity) * it.Price);
                    invoice.update(cmd);
                }
            }
            return workResult;
        }
        /// <summary>
        /// Deletes a close record. A record with no Id counts as nothing to delete and returns
        /// true; an exception shows a dialog and returns false.
        /// </summary>
        private static async Task<bool> RollBackState(InvoiceClosed invoiceclosed, MySqlCommand cmd)
        {
            try
            {
                if (invoiceclosed == null || invoiceclosed.Id <= 0)
                    return true;
                return await invoiceclosed.DeleteAsync(cmd);
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ", "أعد المحاولة", RightToLeft.Yes);
            }
            return false;
        }
        /// <summary>
        /// Writes the close record for the invoice (type, invoice id, IsClosed = true) and reports
        /// whether it was stored.
        /// </summary>
        private static async Task<bool> ChangeInvoiceStateClose(Invoices invoice, MySqlCommand cmd)
        {
            try
            {
                if (invoice == null || invoice.InvoiceId == 0)
                {
                    BeautifulDialog.ShowError("خطأ", "لا يمكن إغلاق فاتورة غير محفوظة", RightToLeft.Yes);
                    return false;
                }
                // The record is built fresh on every call, so its Id starts at 0 and Insert is the
                // route taken.
                InvoiceClosed invoiceclosed = null;
                invoiceclosed ??= new InvoiceClosed();
                invoiceclosed.InvoiceType = invoice.invoiceType;
                invoiceclosed.theInvoiceId = invoice.InvoiceId;
                invoiceclosed.IsClosed = true;
                if (invoiceclosed.Id == 0)
                {
                    await invoiceclosed.Insert(cmd);
                }
                else
                {
                    await invoiceclosed.Update(cmd);
                }
                // A non-positive Id after the save is treated as a failed insert.
                if (invoiceclosed.Id <= 0)
                {
                    await RollBackState(invoiceclosed, cmd);
                    return false;
                }
                return true;
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ", "أعد المحاولة", RightToLeft.Yes);
            }
            return false;
        }
        /// <summary>
        /// Creates the lots a buy brings into stock, one cost-link row per line at the line's
        /// Price. A line with serials becomes one row of Quantity 1 per serial.
        /// </summary>
        private static async Task<WorkResult> BuyLinking(Invoices invoice, List<CostLinking> BuyCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd)
        {
            try
            {
                foreach (var det in invoice.InvoiceDetailList)
                {
                    CostLinking BuyCostLink = new CostLinking();
                    BuyCostLink.InvId = invoice.InvoiceId;
                    BuyCostLink.DetId = det.DetId;
                    BuyCostLink.InvType = invoice.invoiceType;
                    BuyCostLink.Cost = det.Price;
                    BuyCostLink.theItemId = det.theItemId;
                    // Serials are matched to a line by both detail id and item id. A null
                    // listItemSerial, or no match, falls through to a single row for the whole
                    // line quantity.
                    var thelist = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (thelist != null && thelist.Count > 0)
                    {
                        foreach (var item in thelist)
                        {
                            // Each serial needs its own row object, so the template is copied
                            // rather than changed and re-added.
                            var obj = Functions.CopyObject(BuyCostLink);
                            obj.Quantity = 1;
                            obj.SerialString = item.SerialString;
                            BuyCostLinkList.Add(obj);
                        }
                        continue;
                    }
                    // Without serials the row keeps the line's signed Quantity as it stands.
                    BuyCostLink.Quantity = det.Quantity;
                    BuyCostLinkList.Add(BuyCostLink);
                }
                // Inserts happen only after the whole list is built. If one throws, the list still
                // holds every row, and the rollback deletes them all.
                foreach (var item in BuyCostLinkList)
                {
                    await item.Insert(cmd);
                }
                return new WorkResult() { Success = true, totalCost = 0 };
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال حفظ التكلفة", RightToLeft.Yes);
            }
            return new WorkResult() { Success = false, totalCost = 0 };
        }
        /// <summary>
        /// Draws each sell line's quantity from closed buy lots. Changed lots collect in
        /// BuyCostLinkList, and the new sell rows collect in SellCostLinkList. Nothing reaches the
        /// database until all lines are covered; the first line or serial left short stops the run
        /// with a null result.
        /// </summary>
        private static async Task<WorkResult> SellLinking(Invoices invoice, List<CostLinking> BuyCostLinkList, List<CostLinking> SellCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd, bool IsProd = false)
        {
            // The lists are shared with the caller for rollback, so they are cleared so that they
            // only ever hold this run's entries.
            BuyCostLinkList.Clear();
            SellCostLinkList.Clear();
            try
            {
                var NoEnoughItems = false;
                string serialsInfo = "";
                foreach (var det in invoice.InvoiceDetailList)
                {
                    double balance = 0;
                    // With serials, each serial is linked as one unit and the loop stops at the
                    // first serial left unmatched. Without serials, the whole line quantity is
                    // linked in one call.
                    var thelist = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (thelist != null && thelist.Count > 0)
                    {
                        foreach (var item in thelist)
                        {
                            serialsInfo = $"، سيريال: {item.SerialString}";
                            // The call returns the quantity still uncovered; any value above 0
                            // means the lots for this item, store and serial ran out.
                            balance = await LinkSellInvoicesDetails(invoice, det, BuyCostLinkList, SellCostLinkList, cmd, item.SerialString, IsProd);
                            if (balance > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        balance = await LinkSellInvoicesDetails(invoice, det, BuyCostLinkList, SellCostLinkList, cmd, "", IsProd);
                    }
                    // serialsInfo still holds the failing serial, if any, so the message names the
                    // item followed by that serial.
                    if (balance > 0)
                    {
                        serialsInfo = $"الصنف: {Items.retreiveItemString(det.theItemId, cmd)}{serialsInfo}";
                        NoEnoughItems = true;
                        break;
                    }
                    // Reset so a serial from a fully covered line doesn't show up in a later
                    // line's message.
                    serialsInfo = "";
                }
                // A shortage aborts before any writes, so DoCostLinking can return without rolling
                // back.
                if (NoEnoughItems)
                {
                    BeautifulDialog.ShowError("خطأ", "لا يوجد كمية كافية لإتمام عملية الإغلاق" + Environment.NewLine + serialsInfo, RightToLeft.Yes);
                    return new WorkResult() { Success = null, totalCost = 0 };
                }
                // Lots are updated before the sell rows are inserted. A lot used by several lines
                // appears in the list more than once and is simply updated again with the same
                // object.
                foreach (var item in BuyCostLinkList)
                {
                    await item.Update(cmd);
                }
                foreach (var item in SellCostLinkList)
                {
                    await item.Insert(cmd);
                }
                // Cost of goods sold for the invoice, summed over the rows actually linked. For
                // example, 3 units at cost 10 plus 2 at cost 12 give 54.
                var totalcost = SellCostLinkList.Sum(it => it.Quantity * it.Cost);
                return new WorkResult() { Success = true, totalCost = totalcost };
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال ربط التكلفة", RightToLeft.Yes);
            }
            return new WorkResult() { Success = false, totalCost = 0 };
        }
        /// <summary>
        /// Takes quantity from the buy lots in the order returned, one sell row per lot touched,
        /// and returns what is left uncovered. Example: 5 units against lots with balances 3 and 4
        /// take 3, then 2, and return 0. Against balances 3 and 1 they return 1.
        /// </summary>
        private static async Task<double> LinkSellInvoicesDetails(Invoices invoice, InvoicesDet det, List<CostLinking> BuyCostLinkList, List<CostLinking> SellCostLinkList, MySqlCommand cmd, string SerialString = "", bool IsProd = false)
        {
            CostLinking SellCostLink = new CostLinking();
            SellCostLink.InvId = invoice.InvoiceId;
            SellCostLink.DetId = det.DetId;
            SellCostLink.InvType = invoice.invoiceType;
            SellCostLink.Price = det.Price;
            SellCostLink.SerialString = SerialString;
            SellCostLink.theItemId = det.theItemId;
            // Lots are looked up by item, the line's store and the serial, so a serial sale only
            // sees lots that carry that serial.
            var BuyInvoiceClosedByItemId = await CostLinking.BuyInvoiceClosedByItemId(det.theItemId, det.StoreId.ToString(), SerialString, cmd);
            // A serial always stands for one unit. Otherwise the absolute value is used, so a
            // negative line quantity still draws stock.
            double qty = !string.IsNullOrWhiteSpace(SerialString) ? 1 : Math.Abs(det.Quantity);
            if (qty > 0)
            {
                foreach (var lot in BuyInvoiceClosedByItemId)
                {
                    // If this lot was already changed by an earlier line or serial in the same
                    // run, that in-memory copy is used so its reduced balance is respected.
                    var cl = BuyCostLinkList.FirstOrDefault(it => it.Id == lot.Id) ?? lot;
                    if (qty <= 0)
                        break;
                    // The free balance of a lot is Quantity minus Used; lots with nothing free are
                    // skipped.
                    var balance = cl.Quantity - cl.Used;
                    if (balance <= 0)
                        continue;
                    // Take what the lot can give, up to what is still needed. The sell row keeps
                    // the lot's cost and points back to the lot's invoice, detail and id.
                    var minqty = Math.Min(balance, qty);
                    var resobj = Functions.CopyObject(SellCostLink);
                    resobj.Quantity = minqty;
                    resobj.Cost = cl.Cost;
                    resobj.LInvId = cl.InvId;
                    resobj.LDetId = cl.DetId;
                    resobj.RefId = cl.Id;
                    // In production mode the line price follows the cost of each lot it draws
                    // from, so after several lots the last lot's cost is the one left on the line.
                    if (IsProd)
                    {
                        det.Price = cl.Cost;
                        resobj.Price = cl.Cost;
                    }
                    // A sell lowers the lot's Quantity, not its Used. The Sell rollback restores
                    // it by adding the row quantity back.
                    cl.Quantity -= minqty;
                    BuyCostLinkList.Add(cl);
                    SellCostLinkList.Add(resobj);
                    qty -= minqty;
                }
            }
            // A value above 0 tells the caller the line could not be fully covered.
            return qty;
        }
        /// <summary>
        /// Mirror of SellLinking for a return sell: draws from this account's closed sell rows
        /// rather than from buy lots, and sums the cost of the quantity taken back.
        /// </summary>
        private static async Task<WorkResult> ReturnSellLinking(Invoices invoice, List<CostLinking> SellCostLinkList, List<CostLinking> RSellCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd)
        {
            RSellCostLinkList.Clear();
            SellCostLinkList.Clear();
            try
            {
                var NoEnoughItems = false;
                string serialsInfo = "";
                foreach (var det in invoice.InvoiceDetailList)
                {
                    double balance = 0;
                    var thelist = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (thelist != null && thelist.Count > 0)
                    {
                        foreach (var item in thelist)
                        {
                            serialsInfo = $"، سيريال: {item.SerialString}";
                            balance = await LinkReturnSellInvoicesDetails(invoice, det, SellCostLinkList, RSellCostLinkList, cmd, item.SerialString);
                            if (balance > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        balance = await LinkReturnSellInvoicesDetails(invoice, det, SellCostLinkList, RSellCostLinkList, cmd, "");
                    }
                    if (balance > 0)
                    {
                        serialsInfo = $"الصنف: {Items.retreiveItemString(det.theItemId, cmd)}{serialsInfo}";
                        NoEnoughItems = true;
                        break;
                    }
                    serialsInfo = "";
                }
                if (NoEnoughItems)
                {
                    BeautifulDialog.ShowError("خطأ", "لا يوجد كمية كافية لإتمام عملية الإغلاق" + Environment.NewLine + serialsInfo, RightToLeft.Yes);
                    return new WorkResult() { Success = null, totalCost = 0 };
                }
                foreach (var item in SellCostLinkList)
                {
                    await item.Update(cmd);
                }
                foreach (var item in RSellCostLinkList)
                {
                    await item.Insert(cmd);
                }
                var totalcost = RSellCostLinkList.Sum(it => it.Quantity * it.Cost);
                return new WorkResult() { Success = true, totalCost = totalcost };
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال ربط التكلفة", RightToLeft.Yes);
            }
            return new WorkResult() { Success = false, totalCost = 0 };
        }
        private static async Task<double> LinkReturnSellInvoicesDetails(Invoices invoice, InvoicesDet det, List<CostLinking> SellCostLinkList, List<CostLinking> RSellCostLinkList, MySqlCommand cmd, string SerialString = "")
        {
            CostLinking RSellCostLink = new CostLinking();
            RSellCostLink.InvId = invoice.InvoiceId;
            RSellCostLink.DetId = det.DetId;
            RSellCostLink.InvType = invoice.invoiceType;
            RSellCostLink.Price = det.Price;
            RSellCostLink.SerialString = SerialString;
            RSellCostLink.theItemId = det.theItemId;
            // Only sell rows for the invoice's account, item, store and serial are offered,
            // matching the account check done in DoCostLinking.
            var SellInvoiceClosedByItemId = await CostLinking.SellInvoiceClosedByItemIdSameAcc(det.theItemId, invoice.theAccountId, det.StoreId.ToString(), SerialString, cmd);
            double qty = !string.IsNullOrWhiteSpace(SerialString) ? 1 : Math.Abs(det.Quantity);
            if (qty > 0)
            {
                foreach (var lot in SellInvoiceClosedByItemId)
                {
                    var cl = SellCostLinkList.FirstOrDefault(it => it.Id == lot.Id) ?? lot;
                    if (qty <= 0)
                        break;
                    var balance = cl.Quantity - cl.Used;
                    if (balance <= 0)
                        continue;
                    var minqty = Math.Min(balance, qty);
                    var resobj = Functions.CopyObject(RSellCostLink);
                    resobj.Quantity = minqty;
                    resobj.Cost = cl.Cost;
                    resobj.LInvId = cl.InvId;
                    resobj.LDetId = cl.DetId;
                    resobj.RefId = cl.Id;
                    // Returns consume a row by raising Used, leaving Quantity as it was. The
                    // rollback reverses this by lowering Used by the same amount.
                    cl.Used += minqty;
                    SellCostLinkList.Add(cl);
                    RSellCostLinkList.Add(resobj);
                    qty -= minqty;
                }
            }
            return qty;
        }
        /// <summary>
        /// Mirror of SellLinking for a return buy: draws the returned quantity from this account's
        /// closed buy lots. The result's totalCost is the local value, which stays 0.
        /// </summary>
        private static async Task<WorkResult> ReturnBuyLinking(Invoices invoice, List<CostLinking> BuyCostLinkList, List<CostLinking> RBuyCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd)
        {
            BuyCostLinkList.Clear();
            RBuyCostLinkList.Clear();
            double totalCost = 0;
            try
            {
                string serialsInfo = "";
                bool NoEnoughItems = false;
                foreach (var det in invoice.InvoiceDetailList)
                {
                    double balance = 0;
                    var thelist = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (thelist != null && thelist.Count > 0)
                    {
                        foreach (var item in thelist)
                        {
                            serialsInfo = $"، سيريال: {item.SerialString}";
                            balance = await LinkReturnBuyInvoicesDetails(invoice, det, BuyCostLinkList, RBuyCostLinkList, cmd, item.SerialString);
                            if (balance > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        balance = await LinkReturnBuyInvoicesDetails(invoice, det, BuyCostLinkList, RBuyCostLinkList, cmd);
                    }
                    if (balance > 0)
                    {
                        serialsInfo = $"الصنف: {Items.retreiveItemString(det.theItemId, cmd)}{serialsInfo}";
                        NoEnoughItems = true;
                        break;
                    }
                    serialsInfo = "";
                }
                if (NoEnoughItems)
                {
                    BeautifulDialog.ShowError("خطأ", "لا يوجد كمية كافية لإتمام عملية الإغلاق" + Environment.NewLine + serialsInfo, RightToLeft.Yes);
                    return new WorkResult() { Success = null, totalCost = 0 };
                }
                foreach (var item in BuyCostLinkList)
                {
                    await item.Update(cmd);
                }
                foreach (var item in RBuyCostLinkList)
                {
                    await item.Insert(cmd);
                }
                return new WorkResult() { Success = true, totalCost = totalCost };
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال ربط التكلفة", RightToLeft.Yes);
            }
            return new WorkResult() { Success = false, totalCost = 0 };
        }
        private static async Task<double> LinkReturnBuyInvoicesDetails(Invoices invoice, InvoicesDet det, List<CostLinking> BuyCostLinkList, List<CostLinking> RBuyCostLinkList, MySqlCommand cmd, string SerialString = "")
        {

            CostLinking RBuyCostLink = new CostLinking();
            RBuyCostLink.InvId = invoice.InvoiceId;
            RBuyCostLink.DetId = det.DetId;
            RBuyCostLink.InvType = invoice.invoiceType;
            RBuyCostLink.Price = det.Price;
            RBuyCostLink.SerialString = SerialString;
            RBuyCostLink.theItemId = det.theItemId;
            // Only buy lots from the invoice's own account are searched, matching the check done
            // in DoCostLinking.
            var BuyInvoiceClosedByItemId = await CostLinking.BuyInvoiceClosedByItemIdSameAcc(det.theItemId, invoice.theAccountId, det.StoreId.ToString(), SerialString, cmd);
            double qty = !string.IsNullOrWhiteSpace(SerialString) ? 1 : Math.Abs(det.Quantity);
            if (qty > 0)
            {
                foreach (var lot in BuyInvoiceClosedByItemId)
                {
                    var cl = BuyCostLinkList.FirstOrDefault(it => it.Id == lot.Id) ?? lot;
                    if (qty <= 0)
                        break;
                    var balance = cl.Quantity - cl.Used;
                    if (balance <= 0)
                        continue;
                    var minqty = Math.Min(balance, qty);
                    var resobj = Functions.CopyObject(RBuyCostLink);
                    resobj.Quantity = minqty;
                    resobj.Cost = cl.Cost;
                    resobj.LInvId = cl.InvId;
                    resobj.LDetId = cl.DetId;
                    // Raises Used on the lot so the returned quantity is no longer free; the
                    // return-buy rollback lowers it again.
                    cl.Used += minqty;
                    BuyCostLinkList.Add(cl);
                    RBuyCostLinkList.Add(resobj);
                    qty -= minqty;
                }
            }
            return qty;
        }
        /// <summary>
        /// Wraps the account check as a three-state answer: true if the query returns any rows,
        /// false if none, null if it throws.
        /// </summary>
        private static async Task<bool?> IsItemNotExistInInvoiceSameAcc(Invoices invoice, string InvType, MySqlCommand cmd)
        {
            var result = true;
            try
            {
                // InvType here is the forward operation (Sell or Buy) the return is checked
                // against, not the return's own type.
                result = (await Invoices.IsItemNotExistInInvoiceSameAcc(invoice.InvoiceId, InvType, cmd)).Count > 0;
            }
            catch
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Reverses a linking run using the lists the routine filled. Every path, including an
        /// exception, returns false, and DoCostLinking doesn't read the result.
        /// </summary>
        private static async Task<bool> RollBackCostLinking(string InvType, List<CostLinking> BuyCostLinkList, List<CostLinking> SellCostLinkList, List<CostLinking> RSellCostLinkList, List<CostLinking> RBuyCostLinkList, MySqlCommand cmd)
        {
            try
            {
                if (InvType == Global24.OpType.Buy.ToString())
                {
                    // Buy rows are only deleted, newest first.
                    for (int i = BuyCostLinkList.Count - 1; i >= 0; i--)
                    {
                        await BuyCostLinkList[i].DeleteAsync(cmd);
                    }
                    return false;
                }
                else if (InvType == Global24.OpType.Sell.ToString())
                {
                    // The sell routine appended one lot and one sell row per step, so index i in
                    // both lists belongs to the same draw. Walking backward restores lots in the
                    // reverse of the order they were drawn down.
                    for (int i = SellCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = SellCostLinkList[i];
                        // The same lot object can sit at several indexes. Each pass adds back only
                        // that step's quantity before saving it, and the sell row is then deleted.
                        var buycostlink = BuyCostLinkList[i];
                        buycostlink.Quantity += sellcostlink.Quantity;
                        await buycostlink.Update(cmd);
                        await sellcostlink.DeleteAsync(cmd);
                    }
                    return false;
                }
                else if (InvType == Global24.OpType.ReturnSell.ToString())
                {
                    // Return sell: each return row's quantity is taken off the matching sell row's
                    // Used, then the return row is deleted. The pairs stay aligned by index as in
                    // the sell case.
                    for (int i = RSellCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = RSellCostLinkList[i];
                        var buycostlink = SellCostLinkList[i];
                        buycostlink.Used -= sellcostlink.Quantity;
                        await buycostlink.Update(cmd);
                        await sellcostlink.DeleteAsync(cmd);
                    }
                    return false;
                }
                else if (InvType == Global24.OpType.ReturnBuy.ToString())
                {
                    // Return buy: each return row's quantity is taken off the matching buy lot's
                    // Used before the return row is deleted.
                    for (int i = RBuyCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = RBuyCostLinkList[i];
                        var buycostlink = BuyCostLinkList[i];
                        buycostlink.Used -= sellcostlink.Quantity;
                        await buycostlink.Update(cmd);
                        await sellcostlink.DeleteAsync(cmd);
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                BeautifulDialog.ShowError("خطأ في التكلفة", "أعد المحاولة", RightToLeft.Yes);
            }
            return false;
        }
    }
}
