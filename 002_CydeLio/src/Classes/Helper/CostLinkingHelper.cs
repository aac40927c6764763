/*
 * Records how stock cost moves between invoices: a buy invoice creates lots of stock at its price,
 * and a sell draws quantity from closed buy lots. Sell returns are matched against closed sell
 * links of the same account, and buy returns against closed buy lots of the same account.
 * DoCostLinking creates four lists of CostLinking records and passes them to one of four linkers
 * by invoice type. Each linker fills the lists in memory, writes them only once every detail is
 * fully covered, and leaves them populated so RollBackCostLinking can undo a partial write. Only
 * after linking succeeds is the invoice marked closed through an InvoiceClosed record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CydeLio.Global;
using MySql.Data.MySqlClient;

namespace CydeLio.Classes.Helper
{
    public class CostLinkingHelper
    {
        #region Work Result
        /// <summary>
        /// Outcome of a linking run. Success is three-state: null means nothing was linked (bad
        /// invoice, missing items for a return, or not enough stock), false means an exception or
        /// close failure that triggered rollback, and true means the links were written.
        /// </summary>
        public class WorkResult
        {
            public bool? Success { get; set; }
            /// <summary>
            /// Cost of the quantities just linked, summed as quantity times lot cost; it is 0 for
            /// every non-success result.
            /// </summary>
            public double totalCost { get; set; }
        }
        #endregion
        #region CostLinking
        /// <summary>
        /// Entry point: validates the invoice, dispatches on invoiceType to the matching linker,
        /// rolls back on failure, then closes the invoice. Only Buy, Sell, ReturnSell and ReturnBuy
        /// are dispatched. IsProd lets the sell linker replace detail prices with lot costs.
        /// </summary>
        public static async Task<WorkResult> DoCostLinking(Invoices invoice, MySqlCommand cmd, List<ItemSerial> listItemSerial = null, bool IsProd = false)
        {

            // An invoice with id 0 has no row to link against, so nothing is attempted.
            if (invoice == null || invoice.InvoiceId == 0)
                return new WorkResult() { Success = null, totalCost = 0 };
            // A return is first checked against closed invoices of the original type for the same
            // account: ReturnSell against Sell, ReturnBuy against Buy.
            if (invoice.invoiceType == Enums.OpType.ReturnSell.ToString() || invoice.invoiceType == Enums.OpType.ReturnBuy.ToString())
            {
                // Sell is only a starting value; one of the two branches below always overwrites
                // it.
                Enums.OpType opType = Enums.OpType.Sell;
                if (invoice.invoiceType == Enums.OpType.ReturnSell.ToString())
                    opType = Enums.OpType.Sell;
                else if (invoice.invoiceType == Enums.OpType.ReturnBuy.ToString())
                    opType = Enums.OpType.Buy;

                // A null result means the check threw. True means the lookup returned rows. Either
                // case stops the run with Success null before anything is written.
                bool? result = await IsItemNotExistInInvoiceSameAcc(invoice, opType.ToString(), cmd);
                if (result == null) return new WorkResult() { Success = null, totalCost = 0 };
                if (result != null && result.Value == true) return new WorkResult() { Success = null, totalCost = 0 };
            }
            // The lists are created here rather than inside the linkers so that, after a failure,
            // the rollback below sees every record the linker had added.
            List<CostLinking> BuyCostLinkList = new List<CostLinking>();
            List<CostLinking> SellCostLinkList = new List<CostLinking>();
            List<CostLinking> RSellCostLinkList = new List<CostLinking>();
            List<CostLinking> RBuyCostLinkList = new List<CostLinking>();

            WorkResult result1 = null; ;
            if (invoice.invoiceType == Enums.OpType.Buy.ToString())
                result1 = await BuyLinking(invoice, BuyCostLinkList, listItemSerial, cmd);
            else if (invoice.invoiceType == Enums.OpType.Sell.ToString())
                result1 = await SellLinking(invoice, BuyCostLinkList, SellCostLinkList, listItemSerial, cmd, IsProd);
            else if (invoice.invoiceType == Enums.OpType.ReturnSell.ToString())
                result1 = await ReturnSellLinking(invoice, SellCostLinkList, RSellCostLinkList, listItemSerial, cmd);
            else if (invoice.invoiceType == Enums.OpType.ReturnBuy.ToString())
                result1 = await ReturnBuyLinking(invoice, BuyCostLinkList, RBuyCostLinkList, listItemSerial, cmd);

            // Linkers return Success null before any database write, so there is nothing to roll
            // back.
            if (result1.Success == null) return result1;

            // False comes from an exception inside a linker, possibly after some inserts or
            // updates, so the records gathered so far are undone.
            if (result1.Success == false)
            {
                result1.totalCost = 0;
                await RollBackCostLinking(invoice.invoiceType, BuyCostLinkList, SellCostLinkList, RSellCostLinkList, RBuyCostLinkList, cmd);
                return new WorkResult() { Success = false, totalCost = 0 };
            }
            // Links are already written at this point, so failing to record the close must undo
            // them as well.
            if (!await ChangeInvoiceStateClose(invoice, cmd))
            {
                result1.totalCost = 0;
                await RollBackCostLinking(invoice.invoiceType, BuyCostLinkList, SellCostLinkList, RSellCostLinkList, RBuyCostLinkList, cmd);
                return new WorkResult() { Success = false, totalCost = 0 };
            }

            //update cost from closed invoices and update total
            if (IsProd && result1.Success != null && result1.Success.Value)
            {
                // In production mode LinkSellInvoicesDetails has overwritten each detail's Price
                // with a lot cost, so the total is recomputed. For example, quantities -2 at 5 and
                // 3 at 4 give 2*5 + 3*4 = 22, because the absolute quantity is used.
                invoice.totValue = invoice.InvoiceDetailList.Sum(it => Math.Abs(it.Quantity) * it.Price);
                invoice.update(cmd, "invoices", "invoicesdet");
            }
            return result1;
        }
        /// <summary>
        /// Deletes a close record. A null or unsaved record (Id &lt;= 0) counts as nothing to undo
        /// and yields true; an exception yields false.
        /// </summary>
        private static async Task<bool> RollBackState(InvoiceClosed invoiceclosed, MySqlCommand cmd)
        {
            try
            {
                if (invoiceclosed == null || invoiceclosed.Id <= 0) return true;
                return await invoiceclosed.DeleteAsync(cmd);
            }
            catch
            { }
            return false;
        }
        /// <summary>
        /// Writes a fresh InvoiceClosed row with IsClosed set for this invoice. The insert branch
        /// is taken while Id is still 0, and a non-positive Id afterwards is treated as a failed
        /// insert. Exceptions are swallowed and reported as false.
        /// </summary>
        private static async Task<bool> ChangeInvoiceStateClose(Invoices invoice, MySqlCommand cmd)
        {
            try
            {
                if (invoice == null || invoice.InvoiceId == 0) return false;
                InvoiceClosed invoiceclosed = null;
                if (invoiceclosed == null)
                {
                    invoiceclosed = new InvoiceClosed();
                }
                invoiceclosed.InvoiceType = invoice.invoiceType;
                invoiceclosed.theInvoiceId = invoice.InvoiceId;
                invoiceclosed.IsClosed = true;

                if (invoiceclosed.Id == 0)
                    await invoiceclosed.Insert(cmd);
                else
                    await invoiceclosed.Update(cmd);

                if (invoiceclosed.Id <= 0)
                {
                    await RollBackState(invoiceclosed, cmd);
                    return false;
                }
                else
                    return true;
            }
            catch
            { }
            return false;
        }
        /// <summary>
        /// Turns every detail of a buy invoice into a stock lot priced at the detail price. When
        /// serials match the detail (same DetId and item id), one lot of quantity 1 is made per
        /// serial. For example, a detail of quantity 3 with two matching serials yields two lots,
        /// and the detail quantity itself is not used. Records are inserted only after all are
        /// built, and any exception gives Success false.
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
                    var serial = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (serial != null && serial.Count > 0)
                    {
                        foreach (var it in serial)
                        {
                            // A separate copy per serial, so each lot carries its own SerialString
                            // and gets its own row on insert.
                            var c = Functions.CopyObject(BuyCostLink);
                            c.Quantity = 1;
                            c.SerialString = it.SerialString;

                            BuyCostLinkList.Add(c);
                        }
                        // Skips the whole-quantity lot for this detail, since its serial lots
                        // already stand for it.
                        continue;
                    }
                    else
                    {
                        BuyCostLink.Quantity = det.Quantity;
                        BuyCostLinkList.Add(BuyCostLink);
                    }
                }
                foreach (var it in BuyCostLinkList)
                    await it.Insert(cmd);
                // The total stays 0 for buys; only consuming operations report a cost.
                return new WorkResult() { Success = true, totalCost = 0 };
            }
            catch { }
            return new WorkResult() { Success = false, totalCost = 0 };

        }
        /// <summary>
        /// Covers each sell detail from closed buy lots. A detail with serials is linked one serial
        /// at a time with quantity 1, and the serial loop stops at the first serial that can't be
        /// covered. The first uncovered detail ends the run with Success null before any database
        /// write. Otherwise the touched buy lots are updated and the new sell links inserted.
        /// </summary>
        private static async Task<WorkResult> SellLinking(Invoices invoice, List<CostLinking> BuyCostLinkList, List<CostLinking> SellCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd, bool IsProd = false)
        {
            // The lists are shared with DoCostLinking, so they are emptied first to hold only this
            // run's records.
            BuyCostLinkList.Clear();
            SellCostLinkList.Clear();
            try
            {
                bool NoEnoughItems = false;
                var serialsInfo = "";
                foreach (var det in invoice.InvoiceDetailList)
                {
                    var linkquantity = 0.0;
                    var serial = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (serial != null && serial.Count > 0)
                    {
                        foreach (var it in serial)
                        {
                            // Holds only the serial currently being tried, so after a shortfall it
                            // names the serial that could not be covered.
                            serialsInfo = "، سيريال: " + it.SerialString;
                            linkquantity = await LinkSellInvoicesDetails(invoice, det, BuyCostLinkList, SellCostLinkList, cmd, it.SerialString, IsProd);
                            if (linkquantity > 0) break;
                        }
                    }
                    else
                        linkquantity = await LinkSellInvoicesDetails(invoice, det, BuyCostLinkList, SellCostLinkList, cmd, "", IsProd);
                    if (linkquantity > 0)
                    {
                        // Prefixes the item text from Items.retreiveItemString to the serial text
                        // for the uncovered detail.
                        serialsInfo = "الصنف: " + Items.retreiveItemString(det.theItemId, cmd) + serialsInfo;
                        NoEnoughItems = true; break;
                    }
                    else
                        serialsInfo = "";
                }
                if (NoEnoughItems)
                {
                    return new WorkResult() { Success = null, totalCost = 0 };
                }

                //update  buy link
                foreach (var it in BuyCostLinkList)
                    await it.Update(cmd);

                //insert sell link
                foreach (var it in SellCostLinkList)
                    await it.Insert(cmd);

                // For example, 2 units from a lot costing 10 and 1 unit from a lot costing 12 give
                // a total of 2*10 + 1*12 = 32.
                var totalCost = SellCostLinkList.Sum(it => it.Quantity * it.Cost);
                return new WorkResult() { Success = true, totalCost = totalCost };
            }
            catch { }
            return new WorkResult() { Success = false, totalCost = 0 };
        }
        /// <summary>
        /// Allocates one sell detail (or one serial) across closed buy lots for the detail's item
        /// and store, in the order BuyInvoiceClosedByItemId returns them. It returns the quantity
        /// still uncovered, and 0 means fully covered. Each draw adds the touched lot to
        /// BuyCostLinkList and a matching sell link to SellCostLinkList, one entry in each list per
        /// draw.
        /// </summary>
        private static async Task<double> LinkSellInvoicesDetails(
                    Invoices invoice,
                    InvoicesDet det,
                    List<CostLinking> BuyCostLinkList,
                    List<CostLinking> SellCostLinkList,
                    MySqlCommand cmd,
                    string SerialString = "",
                    bool IsProd = false
                )
        {
            CostLinking SellCostLink = new CostLinking();
            SellCostLink.InvId = invoice.InvoiceId;
            SellCostLink.DetId = det.DetId;
            SellCostLink.InvType = invoice.invoiceType;
            SellCostLink.Price = det.Price;
            SellCostLink.SerialString = SerialString;
            SellCostLink.theItemId = det.theItemId;
            var buylist = await CostLinking.BuyInvoiceClosedByItemId(det.theItemId, det.StoreId.ToString(), SerialString, cmd);

            // The quantity sign is dropped, and a serial always counts as exactly one unit.
            var din = string.IsNullOrWhiteSpace(SerialString) ? Math.Abs(det.Quantity) : 1;
            if (din > 0)
            {
                foreach (var lot in buylist)
                {
                    // Prefers the in-memory copy of a lot already drawn by an earlier detail of
                    // this invoice, so its reduced quantity is seen. Otherwise two details of the
                    // same item could each take the same remaining stock.
                    var it = BuyCostLinkList.FirstOrDefault(l => l.Id == lot.Id) ?? lot;
                    if (din <= 0)
                        break;
                    // Available stock in a lot is Quantity minus Used. For example, din 5 against
                    // lots with 3 and 4 remaining takes 3 and then 2 and returns 0. With only the
                    // first lot available it returns 2.
                    var remQuan = it.Quantity - it.Used;
                    if (remQuan <= 0)
                        continue;
                    double theIQuantity = Math.Min(remQuan, din);

                    var sellcostlink = Functions.CopyObject(SellCostLink);
                    sellcostlink.Quantity = theIQuantity;
                    sellcostlink.Cost = it.Cost;
                    sellcostlink.LInvId = it.InvId;
                    sellcostlink.LDetId = it.DetId;
                    sellcostlink.RefId = it.Id;

                    // When a detail spans several lots, the last lot drawn leaves its cost in
                    // det.Price.
                    if (IsProd)
                    {
                        det.Price = it.Cost;
                        sellcostlink.Price = it.Cost;
                    }
                    // The sell path lowers the lot's Quantity, and rollback for sells adds the
                    // quantity back. The return paths instead raise Used.
                    it.Quantity -= theIQuantity;
                    // A lot drawn more than once appears once per draw. Each entry is the same
                    // object, so repeated updates write the same final values.
                    BuyCostLinkList.Add(it);//update
                    SellCostLinkList.Add(sellcostlink);
                    din -= theIQuantity;
                }
            }
            return din;
        }
        /// <summary>
        /// Same flow as SellLinking, but a returned detail is matched against closed sell links of
        /// the invoice's account. Each match raises Used on the sell link and creates a return link
        /// carrying that sell link's cost. Any shortfall gives Success null with nothing written.
        /// </summary>
        private static async Task<WorkResult> ReturnSellLinking(Invoices invoice, List<CostLinking> SellCostLinkList,
            List<CostLinking> RSellCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd)
        {
            // Cleared so that index i in both lists refers to the same draw, which
            // RollBackCostLinking relies on.
            RSellCostLinkList.Clear();
            SellCostLinkList.Clear();

            try
            {
                bool NoEnoughItems = false;
                var serialsInfo = "";
                foreach (var det in invoice.InvoiceDetailList)
                {
                    var linkquantity = 0.0;
                    var serial = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (serial != null && serial.Count > 0)
                    {
                        foreach (var it in serial)
                        {
                            serialsInfo = "، سيريال: " + it.SerialString;
                            linkquantity = await LinkReturnSellInvoicesDetails(invoice, det, SellCostLinkList, RSellCostLinkList, cmd, it.SerialString);
                            if (linkquantity > 0) break;
                        }
                    }
                    else
                        linkquantity = await LinkReturnSellInvoicesDetails(invoice, det, SellCostLinkList, RSellCostLinkList, cmd);
                    if (linkquantity > 0)
                    {
                        serialsInfo = "الصنف: " + Items.retreiveItemString(det.theItemId, cmd) + serialsInfo;
                        NoEnoughItems = true; break;
                    }
                    else
                        serialsInfo = "";
                }
                if (NoEnoughItems)
                {
                    return new WorkResult() { Success = null, totalCost = 0 };
                }

                //update sell link
                foreach (var it in SellCostLinkList)
                    await it.Update(cmd);

                //insert return sell link
                foreach (var it in RSellCostLinkList)
                    await it.Insert(cmd);

                // The returned cost is valued at the cost recorded on the original sell links, not
                // at the return price.
                var totalCost = RSellCostLinkList.Sum(it => it.Quantity * it.Cost);
                return new WorkResult() { Success = true, totalCost = totalCost };
            }
            catch { }
            return new WorkResult() { Success = false, totalCost = 0 };
        }
        /// <summary>
        /// Allocates one return-sell detail (or one serial) across closed sell links for the same
        /// item, account and store. It raises Used on each sell link it draws from and returns the
        /// uncovered quantity. The min-and-subtract steps follow LinkSellInvoicesDetails.
        /// </summary>
        private static async Task<double> LinkReturnSellInvoicesDetails(
                        Invoices invoice,
                        InvoicesDet det,
                        List<CostLinking> SellCostLinkList,
                        List<CostLinking> RSellCostLinkList,
                        MySqlCommand cmd,
                        string SerialString = ""
            )
        {
            CostLinking RSellCostLink = new CostLinking();
            RSellCostLink.InvId = invoice.InvoiceId;
            RSellCostLink.DetId = det.DetId;
            RSellCostLink.InvType = invoice.invoiceType;
            RSellCostLink.Price = det.Price;
            RSellCostLink.SerialString = SerialString;
            RSellCostLink.theItemId = det.theItemId;

            var buylist = await CostLinking.SellInvoiceClosedByItemIdSameAcc(det.theItemId, invoice.theAccountId, det.StoreId.ToString(), SerialString, cmd);

            var din = string.IsNullOrWhiteSpace(SerialString) ? Math.Abs(det.Quantity) : 1;
            if (din > 0)
            {
                foreach (var lot in buylist)
                {
                    // Reuses a sell link already drawn earlier in this invoice, so its raised Used
                    // value limits later details.
                    var it = SellCostLinkList.FirstOrDefault(l => l.Id == lot.Id) ?? lot;
                    if (din <= 0)
                        break;
                    var remQuan = it.Quantity - it.Used;
                    if (remQuan <= 0)
                        continue;
                    var theIQuantity = Math.Min(remQuan, din);
                    var c = Functions.CopyObject(RSellCostLink);
                    c.Quantity = theIQuantity;
                    c.Cost = it.Cost;
                    c.LInvId = it.InvId;
                    c.LDetId = it.DetId;
                    c.RefId = it.Id;
                    // Raising Used stops a later return from taking the same sold quantity a
                    // second time.
                    it.Used += theIQuantity;

                    SellCostLinkList.Add(it);//update
                    RSellCostLinkList.Add(c);
                    din -= theIQuantity;
                }
            }
            return din;
        }
        /// <summary>
        /// Links a buy return to closed buy lots of the same account, raising Used on each lot
        /// drawn. A shortfall gives Success null before writes. The reported total stays 0 on every
        /// outcome.
        /// </summary>
        private static async Task<WorkResult> ReturnBuyLinking(Invoices invoice, List<CostLinking> BuyCostLinkList, List<CostLinking> RBuyCostLinkList, List<ItemSerial> listItemSerial, MySqlCommand cmd)
        {
            BuyCostLinkList.Clear();
            RBuyCostLinkList.Clear();
            var totalCost = 0.0;
            try
            {
                var serialsInfo = "";
                bool NoEnoughItems = false;
                foreach (var det in invoice.InvoiceDetailList)
                {
                    var linkquantity = 0.0;
                    var serial = listItemSerial?.FindAll(it => it.InvoiceDetId == det.DetId && it.ItemId == det.theItemId);
                    if (serial != null && serial.Count > 0)
                    {
                        foreach (var it in serial)
                        {
                            serialsInfo = "، سيريال: " + it.SerialString;
                            linkquantity = await LinkReturnBuyInvoicesDetails(invoice, det, BuyCostLinkList, RBuyCostLinkList, cmd, it.SerialString);
                            if (linkquantity > 0) break;
                        }
                    }
                    else
                        linkquantity = await LinkReturnBuyInvoicesDetails(invoice, det, BuyCostLinkList, RBuyCostLinkList, cmd);

                    if (linkquantity > 0)
                    {
                        serialsInfo = "الصنف: " + Items.retreiveItemString(det.theItemId, cmd) + serialsInfo;
                        NoEnoughItems = true; break;
                    }
                    else
                        serialsInfo = "";
                }
                if (NoEnoughItems)
                {
                    return new WorkResult() { Success = null, totalCost = 0 };
                }

                //update Back Link
                foreach (var it in BuyCostLinkList)
                    await it.Update(cmd);
                //insert return Link
                foreach (var it in RBuyCostLinkList)
                    await it.Insert(cmd);

                return new WorkResult() { Success = true, totalCost = totalCost };
            }
            catch { }
            return new WorkResult() { Success = false, totalCost = 0 };

        }
        /// <summary>
        /// Allocates one return-buy detail (or one serial) across closed buy lots for the same
        /// item, account and store. It returns the uncovered quantity. Lots are revisited through
        /// BuyCostLinkList so that earlier details' draws are counted.
        /// </summary>
        private static async Task<double> LinkReturnBuyInvoicesDetails(Invoices invoice, InvoicesDet det, List<CostLinking> BuyCostLinkList, List<CostLinking> RBuyCostLinkList, MySqlCommand cmd, string SerialString = "")
        {
            CostLinking RBuyCostLink = new CostLinking();
            RBuyCostLink.InvId = invoice.InvoiceId;
            RBuyCostLink.DetId = det.DetId;
            RBuyCostLink.InvType = invoice.invoiceType;
            RBuyCostLink.Price = det.Price;
            RBuyCostLink.SerialString = SerialString;
            RBuyCostLink.theItemId = det.theItemId;

            var buylist = await CostLinking.BuyInvoiceClosedByItemIdSameAcc(det.theItemId, invoice.theAccountId, det.StoreId.ToString(), SerialString, cmd);

            var din = string.IsNullOrWhiteSpace(SerialString) ? Math.Abs(det.Quantity) : 1;
            if (din > 0)
            {
                foreach (var lot in buylist)
                {
                    var it = BuyCostLinkList.FirstOrDefault(l => l.Id == lot.Id) ?? lot;
                    if (din <= 0)
                        break;
                    var remQuan = it.Quantity - it.Used;
                    if (remQuan <= 0)
                        continue;
                    var theIQuantity = Math.Min(remQuan, din);

                    var rbuycostlink = Functions.CopyObject(RBuyCostLink);
                    rbuycostlink.Quantity = theIQuantity;
                    rbuycostlink.Cost = it.Cost;
                    rbuycostlink.LInvId = it.InvId;
                    rbuycostlink.LDetId = it.DetId;
                    // Raising Used removes the returned quantity from what later sells or returns
                    // can draw from this lot.
                    it.Used += theIQuantity;
                    BuyCostLinkList.Add(it);//update
                    RBuyCostLinkList.Add(rbuycostlink);
                    din -= theIQuantity;
                }
            }
            return din;
        }
        /// <summary>
        /// Wraps the invoice lookup: true when it returns any row, false when it returns none, and
        /// null when it throws. DoCostLinking stops on both true and null.
        /// </summary>
        private static async Task<bool?> IsItemNotExistInInvoiceSameAcc(Invoices invoice, string InvType, MySqlCommand cmd)
        {
            bool is_enough = true;
            try
            {
                is_enough = (await Invoices.IsItemNotExistInInvoiceSameAcc(invoice.InvoiceId, InvType, cmd)).Count > 0;
            }
            catch { return null; }
            return is_enough;
        }
        /// <summary>
        /// Undoes the records gathered for a failed run, working from last to first. For buys it
        /// deletes the inserted lots. For the other types it pairs entry i of the link list with
        /// entry i of the list it drew from, which lines up because each draw added one entry to
        /// both. It gives back Quantity for sells and Used for returns, then deletes the link.
        /// Exceptions stop the undo silently. The result is always false and the caller does not
        /// read it.
        /// </summary>
        private static async Task<bool> RollBackCostLinking(string InvType, List<CostLinking> BuyCostLinkList, List<CostLinking> SellCostLinkList, List<CostLinking> RSellCostLinkList, List<CostLinking> RBuyCostLinkList, MySqlCommand cmd)
        {
            try
            {
                if (InvType == Global.Enums.OpType.Buy.ToString())
                {
                    for (int i = BuyCostLinkList.Count - 1; i >= 0; i--)
                        await BuyCostLinkList[i].DeleteAsync(cmd);
                }
                else if (InvType == Global.Enums.OpType.Sell.ToString())
                {
                    for (int i = SellCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = SellCostLinkList[i];
                        var buycostlink = BuyCostLinkList[i];
                        // Sells lowered the lot's Quantity, so the drawn amount is added back. For
                        // example, a lot left at 1 after a draw of 2 returns to 3.
                        buycostlink.Quantity = buycostlink.Quantity + sellcostlink.Quantity;
                        await buycostlink.Update(cmd);

                        await sellcostlink.DeleteAsync(cmd);
                    }
                }
                else if (InvType == Global.Enums.OpType.ReturnSell.ToString())
                {
                    for (int i = RSellCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = RSellCostLinkList[i];
                        var rsellcostlink = SellCostLinkList[i];
                        // Return-sell drew by raising Used on the sell link, so the returned
                        // quantity is subtracted from Used.
                        rsellcostlink.Used = rsellcostlink.Used - sellcostlink.Quantity;
                        await rsellcostlink.Update(cmd);

                        await sellcostlink.DeleteAsync(cmd);
                    }
                }
                else if (InvType == Global.Enums.OpType.ReturnBuy.ToString())
                {

                    for (int i = RBuyCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = RBuyCostLinkList[i];
                        var rbuycostlink = BuyCostLinkList[i];
                        // Return-buy also drew through Used on the buy lot, so the amount is
                        // subtracted in the same way before the return link is deleted.
                        rbuycostlink.Used = rbuycostlink.Used - sellcostlink.Quantity;
                        await rbuycostlink.Update(cmd);

                        await sellcostlink.DeleteAsync(cmd);
                    }
                }
            }
            catch
            { }
            return false;
        }

        #endregion

    }
}
