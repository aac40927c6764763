/*
 * Closes a saved POS invoice in three steps: it links each line's cost to stock lots, marks the
 * invoice closed, then re-posts its money entries, and it undoes the earlier steps when a later
 * one fails. CloseInvoice runs the sequence. DoCostLinking picks the Buy, Sell, ReturnSell or
 * ReturnBuy routine from form.opType. Each routine builds CostLinking records in the instance
 * lists and writes them to the database only after every invoice line is covered. Sell and the two
 * return kinds draw on previously closed lots in the order the queries return them, splitting a
 * line across several lots when needed. The lists and invoiceclosed stay on the instance so
 * RollBackCostLinking and RollBackState can undo what the last closing attempt wrote.
 */
using System.Data.Common;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Scroller;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using GARDETIA.Jalmetro2024.Global24;

namespace GARDETIA.Jalmetro2024.Helper24.Helpers
{
    /// <summary>
    /// Holds the cost-linking state of one form, so one instance should serve a single closing
    /// attempt at a time; each linking routine clears the lists it fills before it starts.
    /// </summary>
    public class InvoiceCloseFun
    {
        POSFORM form;

        /// <summary>
        /// During Buy this holds the new lot links; during Sell and ReturnBuy it holds the fetched
        /// buy lots that were drawn on, and entry i pairs with entry i of the Sell or ReturnBuy
        /// list.
        /// </summary>
        List<CostLinking> BuyCostLinkList { get; set; }
        /// <summary>
        /// During Sell this holds the new sell links. During ReturnSell it holds the fetched
        /// earlier sell links that were drawn on, and entry i pairs with entry i of
        /// RSellCostLinkList.
        /// </summary>
        List<CostLinking> SellCostLinkList { get; set; }
        /// <summary>
        /// New links written for a ReturnSell invoice, one per slice taken from an earlier sell
        /// link.
        /// </summary>
        List<CostLinking> RSellCostLinkList { get; set; }
        /// <summary>
        /// New links written for a ReturnBuy invoice, one per slice taken from an earlier buy lot.
        /// </summary>
        List<CostLinking> RBuyCostLinkList { get; set; }
        /// <summary>
        /// Stays null until LoadInvoiceClosed finds a record or ChangeInvoiceStateClose creates
        /// one; an Id of 0 means the record has not been inserted yet.
        /// </summary>
        InvoiceClosed invoiceclosed { get; set; }

        public InvoiceCloseFun(POSFORM form)
        {
            this.form = form;
            SellCostLinkList = new List<CostLinking>();
            BuyCostLinkList = new List<CostLinking>();
            RSellCostLinkList = new List<CostLinking>();
            RBuyCostLinkList = new List<CostLinking>();
            invoiceclosed = null;
        }

        /// <summary>
        /// Any exception is swallowed, so on a failed lookup invoiceclosed keeps its previous value
        /// and IsInvoiceClosed reports from that.
        /// </summary>
        public async Task LoadInvoiceClosed()
        {
            try
            {
                // An unsaved invoice (Id 0) cannot have a closed record, so no query is made.
                if (form.invoice == null || form.invoice.InvoiceId == 0) return;
                invoiceclosed = await InvoiceClosed.RetrieveInvoiceClosedAsync(form.invoice.InvoiceId.ToString(), form.DB24.cmd24);
            }
            catch
            {}
        }

        public async Task<bool?> BuyLinking()
        {
            // Returns true rather than false for other invoice kinds, so a caller reading true as
            // success can go on.
            if (form.opType != OpType.Buy || form.formType != FormType.Invoice) return true;
            BuyCostLinkList.Clear();
            // Called outside the try, so a failure here reaches CloseInvoice's catch before any
            // link exists.
            var listItemSerial = await GetSerials();
            try
            {
                // Each line becomes one lot costed at its own price; a line with serials becomes
                // one lot of quantity 1 per serial, and the line quantity is ignored. For example,
                // a line of 3 with two serials yields two lots of 1.
                foreach (var det in form.invoice.InvoiceDetailList)
                {
                    var BuyCostLink = new CostLinking();
                    BuyCostLink.InvId = form.invoice.InvoiceId;
                    BuyCostLink.DetId = det.DetId;
                    BuyCostLink.InvType = form.opType.ToString();
                    BuyCostLink.Cost = det.Price;
                    BuyCostLink.theItemId = det.theItemId;
                    // Keeps only serials whose ItemId matches this line's item; a line with no
                    // entry in the dictionary is treated as having no serials.
                    var serials = listItemSerial.ContainsKey(det.DetId) ? listItemSerial[det.DetId].FindAll(it => it.ItemId == det.theItemId) : null;
                    if(serials != null && serials.Count > 0)
                    {
                        foreach(var serial in serials)
                        {
                            // Each serial gets its own copy so the list entries are separate
                            // objects with their own quantity and serial.
                            var buyCopy = GARDETIA.Global.Functions.CopyObject<CostLinking>(BuyCostLink);
                            buyCopy.Quantity = 1;
                            buyCopy.SerialString = serial.SerialString;
                            BuyCostLinkList.Add(buyCopy);
                        }
                        continue;
                    }
                    BuyCostLink.Quantity = det.Quantity;
                    BuyCostLinkList.Add(BuyCostLink);
                }
                // Links are inserted only after the whole list is built, so a failure while
                // building writes nothing. A failure midway through the inserts leaves earlier
                // ones written, and RollBackCostLinking walks this list to delete them.
                foreach (var BuyCostLink in BuyCostLinkList)
                {
                    await BuyCostLink.Insert(form.DB24.cmd24);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال حفظ التكلفة", RightToLeft.Yes);
            }
            return false;
        }

        /// <summary>
        /// The empty dictionary is passed in for GetItemControl.getOrdersDets to fill; callers look
        /// it up by invoice detail id.
        /// </summary>
        private async Task<Dictionary<int, List<ItemSerialNew>>> GetSerials()
        {
            Dictionary<int, List<ItemSerialNew>> listItemSerial = new Dictionary<int, List<ItemSerialNew>>();
            await GetItemControl.getOrdersDets(form.ItemVScroll, null, listItemSerial);
            return listItemSerial;
        }

        /// <summary>
        /// Returns true on success or when not a sell invoice, null when some line cannot be
        /// covered (after showing the shortage dialog), and false when an exception occurs.
        /// </summary>
        public async Task<bool?> SellLinking()
        {
            if (form.opType != OpType.Sell || form.formType != FormType.Invoice) return true;
            // Both lists are cleared together because the rollback pairs them by index, and every
            // pairing must come from this run.
            BuyCostLinkList.Clear();
            SellCostLinkList.Clear();
            form.totalCost = 0;
            try
            {
                var listItemSerial = await GetSerials();

                bool NoEnoughItems = false;
                string serialsInfo = "";
                // Stops at the first line that cannot be fully covered, so later lines are never
                // linked.
                foreach (var det in form.invoice.InvoiceDetailList)
                {
                    double SellQuantity = 0;
                    // Starts the error text with the item name; each tried serial is appended, so
                    // the dialog names the line and serial where coverage ran out.
                    serialsInfo = "الصنف: " + form.Ctx.ItemIds[det.theItemId].ItemString;
                    var serials = listItemSerial.ContainsKey(det.DetId) ? listItemSerial[det.DetId].FindAll(it => it.ItemId == det.theItemId) : null;
                    if (serials != null && serials.Count > 0)
                    {
                        foreach (var serial in serials)
                        {
                            serialsInfo += "، سيريال: " + serial.SerialString;
                            // With serials, each serial needs one unit from lots carrying that
                            // serial, and the first serial left uncovered ends the loop.
                            SellQuantity = await LinkSellInvoicesDetails(det, serial.SerialString);
                            if(SellQuantity > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        SellQuantity = await LinkSellInvoicesDetails(det);
                    }
                    if (SellQuantity > 0)
                    {
                        NoEnoughItems = true;
                        break;
                    }
                    // Cleared after a covered line so the dialog only ever shows the failing
                    // line's text.
                    serialsInfo = "";
                }
                
                // Nothing has been written yet at this point, so returning null needs no rollback
                // and CloseInvoice just stops.
                if (NoEnoughItems)
                {
                    GARDETIA.Style.BeautifulDialog.ShowError("خطأ", "لا يوجد كمية كافية لإتمام عملية الإغلاق" + Environment.NewLine + serialsInfo, RightToLeft.Yes);
                    return null;
                }

                // A lot drawn on several times appears several times in the list as the same
                // object, so it is updated once per draw with its final quantity each time.
                foreach (var BuyCostLink in BuyCostLinkList)
                {
                    await BuyCostLink.Update(form.DB24.cmd24);
                }

                foreach (var SellCostLink in SellCostLinkList)
                {
                    await SellCostLink.Insert(form.DB24.cmd24);
                }
                // Total cost is the sum of each slice's quantity times its lot cost; for example 3
                // units at 10 plus 2 at 12 gives 54.
                form.totalCost = SellCostLinkList.Sum(it=> it.Quantity * it.Cost);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال ربط التكلفة", RightToLeft.Yes);
            }
            return false;
        }


        /// <summary>
        /// Fills the line's quantity from closed buy lots of the item in the line's store (and
        /// serial, if given), in the order the query returns them. It returns the quantity still
        /// uncovered, so 0 means success.
        /// </summary>
        private async Task<double> LinkSellInvoicesDetails(InvoicesDet det, string SerialString = "")
        {
            var SellCostLink = new CostLinking();
            SellCostLink.InvId = form.invoice.InvoiceId;
            SellCostLink.DetId = det.DetId;
            SellCostLink.InvType = form.opType.ToString();
            SellCostLink.Price = det.Price;
            SellCostLink.SerialString = SerialString;
            SellCostLink.theItemId = det.theItemId;
            var CostLinkList = await CostLinking.BuyInvoiceClosedByItemId(det.theItemId, det.StoreId.ToString(), SerialString, form.DB24.cmd24);
            // A serial always counts as one unit; otherwise the line quantity's magnitude is used,
            // so a zero quantity skips the loop and returns 0, which counts as covered.
            double quantityToSell = !string.IsNullOrWhiteSpace(SerialString) ? 1 : Math.Abs(det.Quantity);
            if (quantityToSell > 0)
            {
                foreach (var fetchedLink in CostLinkList)
                {
                    // A lot already taken by an earlier line is reused, so its lowered quantity counts.
                    var BuyCostLink = BuyCostLinkList.Find(it => it.Id == fetchedLink.Id) ?? fetchedLink;
                    if (quantityToSell <= 0)
                        break;

                    // For example, a line of 5 against lot A (quantity 3, used 0) and lot B
                    // (quantity 4, used 1) takes 3 from A and 2 from B and returns 0. With only
                    // lot A present it would return 2, and the caller reports a shortage.
                    double remainingQuantity = BuyCostLink.Quantity - BuyCostLink.Used;
                    if (remainingQuantity <= 0)
                        continue;

                    double sellQuantity = Math.Min(remainingQuantity, quantityToSell);

                    var sellCost = GARDETIA.Global.Functions.CopyObject<CostLinking>(SellCostLink);
                    sellCost.Quantity = sellQuantity;
                    sellCost.Cost = BuyCostLink.Cost;
                    sellCost.LInvId = BuyCostLink.InvId;
                    sellCost.LDetId = BuyCostLink.DetId;
                    sellCost.RefId = BuyCostLink.Id;

                    // Sell consumes a lot by lowering its Quantity, not by raising Used. The
                    // rollback adds this slice back onto Quantity.
                    BuyCostLink.Quantity -= sellQuantity;
                    // Added in step with the sell slice on the next line, so both lists stay the
                    // same length and index i of one matches index i of the other.
                    BuyCostLinkList.Add(BuyCostLink);
                    SellCostLinkList.Add(sellCost);
                    quantityToSell -= sellQuantity;
                }
            }
            return quantityToSell;
        }

        /// <summary>
        /// Mirrors SellLinking, but draws on earlier sell links to the same account and marks them
        /// through Used. The return-value meanings are the same: true, null for a shortage, false
        /// for an exception.
        /// </summary>
        public async Task<bool?> ReturnSellLinking()
        {
            if (form.opType != OpType.ReturnSell || form.formType != FormType.Invoice) return true;
            RSellCostLinkList.Clear();
            // SellCostLinkList here holds the earlier sell links being returned against, and must
            // pair by index with RSellCostLinkList for the rollback.
            SellCostLinkList.Clear();
            form.totalCost = 0;
            try
            {
                var listItemSerial = await GetSerials();

                bool NoEnoughItems = false;
                string serialsInfo = "";
                foreach (var det in form.invoice.InvoiceDetailList)
                {
                    double SellQuantity = 0;
                    serialsInfo = "الصنف: " + form.Ctx.ItemIds[det.theItemId].ItemString;
                    var serials = listItemSerial.ContainsKey(det.DetId) ? listItemSerial[det.DetId].FindAll(it => it.ItemId == det.theItemId) : null;
                    if (serials != null && serials.Count > 0)
                    {
                        foreach (var serial in serials)
                        {
                            serialsInfo += "، سيريال: " + serial.SerialString;
                            SellQuantity = await LinkReturnSellInvoicesDetails(det, serial.SerialString);
                            if (SellQuantity > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        SellQuantity = await LinkReturnSellInvoicesDetails(det);
                    }
                    if (SellQuantity > 0)
                    {
                        NoEnoughItems = true;
                        break;
                    }
                    serialsInfo = "";
                }

                if (NoEnoughItems)
                {
                    GARDETIA.Style.BeautifulDialog.ShowError("خطأ", "لا يوجد كمية كافية لإتمام عملية الإغلاق" + Environment.NewLine + serialsInfo, RightToLeft.Yes);
                    return null;
                }

                // Writes the raised Used counts on the original sell links before inserting the
                // return links.
                foreach (var SellCostLink in SellCostLinkList)
                {
                    await SellCostLink.Update(form.DB24.cmd24);
                }
                
                foreach (var RSellCostLink in RSellCostLinkList)
                {
                    await RSellCostLink.Insert(form.DB24.cmd24);
                }
                // Return cost is valued at the costs carried by the original sell links drawn on.
                form.totalCost = RSellCostLinkList.Sum(it => it.Quantity * it.Cost);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال ربط التكلفة", RightToLeft.Yes);
            }
            return false;
        }

        /// <summary>
        /// Fills the returned quantity from earlier sell links of the same item, store, serial and
        /// the account in form.lbl_AccId. It returns the uncovered quantity, with 0 meaning fully
        /// matched.
        /// </summary>
        private async Task<double> LinkReturnSellInvoicesDetails(InvoicesDet det, string SerialString = "")
        {
            var RSellCostLink = new CostLinking();
            RSellCostLink.InvId = form.invoice.InvoiceId;
            RSellCostLink.DetId = det.DetId;
            RSellCostLink.InvType = form.opType.ToString();
            RSellCostLink.Price = det.Price;
            RSellCostLink.SerialString = SerialString;
            RSellCostLink.theItemId = det.theItemId;
            var CostLinkList = await CostLinking.SellInvoiceClosedByItemIdSameAcc(det.theItemId, form.lbl_AccId.Text, det.StoreId.ToString(), SerialString, form.DB24.cmd24);
            double quantityToSell = !string.IsNullOrWhiteSpace(SerialString) ? 1 : Math.Abs(det.Quantity);
            if (quantityToSell > 0)
            {
                foreach (var fetchedLink in CostLinkList)
                {
                    // Reuses a sell link already taken by an earlier line, so its raised Used
                    // applies to later lines too.
                    var BuyCostLink = SellCostLinkList.Find(it => it.Id == fetchedLink.Id) ?? fetchedLink;
                    if (quantityToSell <= 0)
                        break;

                    double remainingQuantity = BuyCostLink.Quantity - BuyCostLink.Used;
                    if (remainingQuantity <= 0)
                        continue;

                    double sellQuantity = Math.Min(remainingQuantity, quantityToSell);

                    var sellCost = GARDETIA.Global.Functions.CopyObject<CostLinking>(RSellCostLink);
                    sellCost.Quantity = sellQuantity;
                    sellCost.Cost = BuyCostLink.Cost;
                    sellCost.LInvId = BuyCostLink.InvId;
                    sellCost.LDetId = BuyCostLink.DetId;
                    sellCost.RefId = BuyCostLink.Id;

                    // Returns consume a link by raising Used, which lowers Quantity - Used for the
                    // next draw. The rollback subtracts the slice again.
                    BuyCostLink.Used += sellQuantity;
                    // Added in step with the return slice below to keep the two lists
                    // index-aligned for the rollback.
                    SellCostLinkList.Add(BuyCostLink);
                    RSellCostLinkList.Add(sellCost);
                    quantityToSell -= sellQuantity;
                }

            }
            return quantityToSell;
        }

        /// <summary>
        /// Like the other routines, it returns true on success or for other invoice kinds, null on
        /// a shortage, and false on an exception. Unlike Sell and ReturnSell it does not set
        /// form.totalCost.
        /// </summary>
        public async Task<bool?> ReturnBuyLinking()
        {
            if (form.opType != OpType.ReturnBuy || form.formType != FormType.Invoice) return true;
            BuyCostLinkList.Clear();
            RBuyCostLinkList.Clear();
            try
            {
                var listItemSerial = await GetSerials();
                string serialsInfo = "";
                bool NoEnoughItems = false;
                foreach (var det in form.invoice.InvoiceDetailList)
                {
                    double SellQuantity = 0;
                    serialsInfo = "الصنف: " + form.Ctx.ItemIds[det.theItemId].ItemString;
                    var serials = listItemSerial.ContainsKey(det.DetId) ? listItemSerial[det.DetId].FindAll(it => it.ItemId == det.theItemId) : null;
                    if (serials != null && serials.Count > 0)
                    {
                        foreach (var serial in serials)
                        {
                            serialsInfo += "، سيريال: " + serial.SerialString;
                            SellQuantity = await LinkReturnBuyInvoicesDetails(det, serial.SerialString);
                            if (SellQuantity > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        SellQuantity = await LinkReturnBuyInvoicesDetails(det);
                    }
                    if (SellQuantity > 0)
                    {
                        NoEnoughItems = true;
                        break;
                    }
                    serialsInfo = "";
                }
                
                if (NoEnoughItems)
                {
                    GARDETIA.Style.BeautifulDialog.ShowError("خطأ", "لا يوجد كمية كافية لإتمام عملية الإغلاق" + Environment.NewLine + serialsInfo, RightToLeft.Yes);
                    return null;
                }

                // Writes the raised Used counts on the buy lots drawn on, then inserts the
                // return-buy links.
                foreach (var BuyCostLink in BuyCostLinkList)
                {
                    await BuyCostLink.Update(form.DB24.cmd24);
                }

                foreach (var RBuyCostLink in RBuyCostLinkList)
                {
                    await RBuyCostLink.Insert(form.DB24.cmd24);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                BeautifulDialog.ShowError("خطأ", "حدث خطأ خلال ربط التكلفة", RightToLeft.Yes);
            }
            return false;
        }

        /// <summary>
        /// Fills the returned quantity from closed buy lots of the same item, store, serial and
        /// account. It returns what is still uncovered, with 0 meaning success.
        /// </summary>
        private async Task<double> LinkReturnBuyInvoicesDetails(InvoicesDet det, string SerialString = "")
        {
            var RBuyCostLink = new CostLinking();
            RBuyCostLink.InvId = form.invoice.InvoiceId;
            RBuyCostLink.DetId = det.DetId;
            RBuyCostLink.InvType = form.opType.ToString();
            RBuyCostLink.Price = det.Price;
            RBuyCostLink.SerialString = SerialString;
            RBuyCostLink.theItemId = det.theItemId;
            var CostLinkList = await CostLinking.BuyInvoiceClosedByItemIdSameAcc(det.theItemId, form.lbl_AccId.Text, det.StoreId.ToString(), SerialString, form.DB24.cmd24);
            double quantityToSell = !string.IsNullOrWhiteSpace(SerialString) ? 1 : Math.Abs(det.Quantity);
            if (quantityToSell > 0)
            {
                foreach (var fetchedLink in CostLinkList)
                {
                    // A lot already drawn on by an earlier line is taken from the list, so its
                    // raised Used is counted again.
                    var BuyCostLink = BuyCostLinkList.Find(it => it.Id == fetchedLink.Id) ?? fetchedLink;
                    if (quantityToSell <= 0)
                        break;

                    double remainingQuantity = BuyCostLink.Quantity - BuyCostLink.Used;
                    if (remainingQuantity <= 0)
                        continue;

                    double sellQuantity = Math.Min(remainingQuantity, quantityToSell);

                    var sellCost = GARDETIA.Global.Functions.CopyObject<CostLinking>(RBuyCostLink);
                    sellCost.Quantity = sellQuantity;
                    sellCost.Cost = BuyCostLink.Cost;
                    sellCost.LInvId = BuyCostLink.InvId;
                    sellCost.LDetId = BuyCostLink.DetId;

                    // Raises Used on the lot rather than lowering Quantity; the rollback subtracts
                    // this slice again.
                    BuyCostLink.Used += sellQuantity;
                    BuyCostLinkList.Add(BuyCostLink);
                    RBuyCostLinkList.Add(sellCost);
                    quantityToSell -= sellQuantity;
                }

            }
            return quantityToSell;
        }

        /// <summary>
        /// Returns null for non-invoice forms and unhandled operation types, and CloseInvoice
        /// treats null as stop without rollback.
        /// </summary>
        public async Task<bool?> DoCostLinking()
        {
            if (form.formType != FormType.Invoice) return null;
            if (form.opType == OpType.Buy)
            {
                return await BuyLinking();
            }
            else if (form.opType == OpType.Sell)
            {
                return await SellLinking();
            }
            else if (form.opType == OpType.ReturnSell)
            {
                return await ReturnSellLinking();
            }
            else if (form.opType == OpType.ReturnBuy)
            {
                return await ReturnBuyLinking();
            }
            return null;
        }

        /// <summary>
        /// Returns true when the query returns any rows, false when it returns none, and null when
        /// the query throws.
        /// </summary>
        private async Task<bool?> IsItemNotExistInInvoiceSameAcc(string InvType)
        {
            var result = true;
            try
            {
                result = ( await Invoices.IsItemNotExistInInvoiceSameAcc(form.invoice.InvoiceId, InvType, form.DB24.cmd24)).Count > 0;
            }
            catch (Exception ex)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Static so it can be asked of any form; it reads the closed record through
        /// form.invoiceCloseFun and reports not closed when any part is missing.
        /// </summary>
        public static bool IsInvoiceClosed(POSFORM form)
        {
            if (form.invoice == null || form.invoiceCloseFun == null || form.invoiceCloseFun.invoiceclosed == null) return false;
            return form.invoiceCloseFun.invoiceclosed.IsClosed;
        }
        
        /// <summary>
        /// Inserts the closed record when its Id is 0 and updates it otherwise. Any failure is
        /// caught, shown, and returned as false.
        /// </summary>
        public async Task<bool> ChangeInvoiceStateClose()
        {
            try
            {
                if(form.isWarning || form.formType != FormType.Invoice || form.invoice == null || form.invoice.InvoiceId == 0)
                {
                    BeautifulDialog.ShowError("خطأ", "لا يمكن إغلاق فاتورة غير محفوظة");
                    return false;
                }
                if (invoiceclosed == null)
                    invoiceclosed = new InvoiceClosed();
                invoiceclosed.InvoiceType = form.opType.ToString();
                invoiceclosed.theInvoiceId = form.invoice.InvoiceId;
                invoiceclosed.IsClosed = true;
                if (invoiceclosed.Id == 0)
                {
                    await invoiceclosed.Insert(form.DB24.cmd24);
                }
                else
                {
                    await invoiceclosed.Update(form.DB24.cmd24);
                }
                // An insert that leaves Id unset is treated as a failure; throwing sends it to the
                // catch below, which returns false.
                if (invoiceclosed.Id <= 0)
                {
                    throw new Exception();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
            }
            return false;
        }

        /// <summary>
        /// The order matters: validate, confirm, save, check the account for returns, link costs,
        /// mark closed, then post money. Each failure undoes only the steps already done.
        /// </summary>
        public async Task CloseInvoice()
        {
            if (!StaticVars.EnableInvoiceClosing || form.isWarning || form.formType != FormType.Invoice || form.invoice == null || form.invoice.InvoiceId == 0)
            {
                BeautifulDialog.ShowError("خطأ", "لا يمكن إغلاق فاتورة غير محفوظة");
                return;
            }
            // Reset first so a run that stops early does not leave the previous total on the form.
            form.totalCost = 0;
            var closeStarted = false;
            try
            {
                if (IsInvoiceClosed(form))
                {
                    BeautifulDialog.Show("خطأ", "الفاتورة مغلقة مسبقاً", DialogType.Info, true);
                    return;
                }
                // PreSaveChecking and PerformSave run before linking, so the links are built from
                // the saved invoice lines.
                if (!(await form.PreSaveChecking())) return;

                var Q = BeautifulDialog.Show("تحذير", "هل تود إغلاق الفاتورة؟", DialogType.Warning, true);
                if (Q != true) return;

                await form.PerformSave();
                if (form.isError)
                {
                    BeautifulDialog.ShowError("خطأ", "خطأ في الفاتورة");
                    return;
                }
                // A return must match items from invoices of the original kind: ReturnSell is
                // checked against Sell and ReturnBuy against Buy.
                if (form.opType == OpType.ReturnSell || form.opType == OpType.ReturnBuy)
                {
                    var InvType = OpType.Sell;
                    if (form.opType == OpType.ReturnSell)
                        InvType = OpType.Sell;
                    else if (form.opType == OpType.ReturnBuy)
                        InvType = OpType.Buy;
                    var res = await IsItemNotExistInInvoiceSameAcc(InvType.ToString());
                    if(res == null)
                    {
                        BeautifulDialog.ShowError("خطأ", "حدث خطأ أثناء التحقق من الأصناف");
                        return;
                    }
                    if (res == true)
                    {
                        BeautifulDialog.ShowError("خطأ", "الأصناف غير تابعة لهذا الحساب");
                        return;
                    }
                }
                var CostLink = await DoCostLinking();
                // Null means nothing was written (a shortage or an unhandled type), so it just
                // returns. False means an exception may have left partial writes, so it rolls
                // back.
                if (CostLink == null) return;
                if (CostLink == false)
                {
                    await RollBackCostLinking();
                    return;
                }
                // From here on a thrown exception triggers the full rollback in the catch.
                // Failures before this point have already been handled by their own branches.
                closeStarted = true;
                // ChangeInvoiceStateClose may have inserted the record before failing, so the
                // state is rolled back as well as the links.
                if (!await ChangeInvoiceStateClose())
                {
                    await RollBackCostLinking();
                    await RollBackState();
                    return;
                }
                // When posting money fails, RollBackInERROR undoes links and state and re-posts
                // the entries. isError is then cleared so the form can be used again.
                if (!await SaveInvoice.SaveMoney(form))
                {
                    await RollBackInERROR();
                    form.isError = false;
                    BeautifulDialog.ShowError("خطأ", "مشكلة عمل القيود");
                    return;
                }
                // Cleared before styling so an exception from the style step does not undo a
                // completed close.
                closeStarted = false;
                await StyleAndDefault.InvoiceClosedStyle(form);
                BeautifulDialog.Show("رسالة", "تم إغلاق الفاتورة بنجاح", DialogType.Success, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Exceptions raised before the links were written are only shown, with nothing
                // rolled back.
                if (closeStarted)
                {
                    await RollBackInERROR();
                    form.isError = false;
                }
            }
        }

        /// <summary>
        /// With no inserted record there is nothing to undo, so it returns true. The in-memory
        /// record is dropped only when the delete reports success.
        /// </summary>
        public async Task<bool> RollBackState()
        {
            try
            {
                if(invoiceclosed == null || invoiceclosed.Id <= 0)
                {
                    return true;
                }
                var deleted = await invoiceclosed.DeleteAsync(form.DB24.cmd24);
                if (deleted)
                    invoiceclosed = null;
                return deleted;
            }
            catch(Exception ex)
            {
                BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
            }
            return false;
        }

        /// <summary>
        /// Undoes the link writes for the current opType by walking the lists from last to first.
        /// Each pair undoes its own slice, so a lot drawn on several times gets back every slice.
        /// </summary>
        public async Task<bool> RollBackCostLinking()
        {
            try
            {
                form.totalCost = 0;
                if (form.opType == OpType.Buy)
                {
                    // Buy links were newly inserted, so deleting every one of them undoes the
                    // linking.
                    for (var i = BuyCostLinkList.Count - 1; i >= 0; i--)
                    {
                        await BuyCostLinkList[i].DeleteAsync(form.DB24.cmd24);
                    }
                }
                else if (form.opType == OpType.Sell)
                {
                    for (var i = SellCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = SellCostLinkList[i];
                        // Index i of BuyCostLinkList is the lot the sell slice at i was drawn
                        // from, because the two were added together in LinkSellInvoicesDetails.
                        var BuyCostLink = BuyCostLinkList[i];
                        // Restores the slice onto Quantity because Sell consumed it from Quantity.
                        BuyCostLink.Quantity += sellcostlink.Quantity;
                        await BuyCostLink.Update(form.DB24.cmd24);
                        await sellcostlink.DeleteAsync(form.DB24.cmd24);
                    }
                }
                else if (form.opType == OpType.ReturnSell)
                {
                    for (var i = RSellCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = RSellCostLinkList[i];
                        // The earlier sell link at i is the one the return slice at i was drawn
                        // from.
                        var BuyCostLink = SellCostLinkList[i];
                        // Returns consumed through Used, so the slice is subtracted there before
                        // the link is rewritten.
                        BuyCostLink.Used -= sellcostlink.Quantity;
                        await BuyCostLink.Update(form.DB24.cmd24);
                        await sellcostlink.DeleteAsync(form.DB24.cmd24);
                    }
                }
                else if (form.opType == OpType.ReturnBuy)
                {
                    for (var i = RBuyCostLinkList.Count - 1; i >= 0; i--)
                    {
                        var sellcostlink = RBuyCostLinkList[i];
                        // Index-aligned with RBuyCostLinkList because LinkReturnBuyInvoicesDetails
                        // added the lot and its slice together.
                        var BuyCostLink = BuyCostLinkList[i];
                        BuyCostLink.Used -= sellcostlink.Quantity;
                        await BuyCostLink.Update(form.DB24.cmd24);
                        await sellcostlink.DeleteAsync(form.DB24.cmd24);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                BeautifulDialog.ShowError("خطأ في التكلفة", "أعد المحاولة");
            }
            return false;
        }

        /// <summary>
        /// Runs after the closed state was written: it undoes links, then the closed record, then
        /// re-posts the money entries. It stops at the first rollback step that fails, and swallows
        /// any exception.
        /// </summary>
        private async Task RollBackInERROR()
        {
            try
            {
                if (!(await RollBackCostLinking()))
                {
                    return;
                }
                if (!(await RollBackState()))
                {
                    return;
                }
                
                // The entries are posted again after the closed record is removed, so this call
                // sees the invoice as not closed.
                if (!(await SaveInvoice.SaveMoney(form)))
                {
                    Messages.ShowError(form, "مشكلة في اعادة حفظ القيود");
                    form.isError = false;
                    return;
                }
                // Restyles the form after the rollback, then tells the user the close failed and
                // was undone.
                await StyleAndDefault.InvoiceClosedStyle(form);
                BeautifulDialog.ShowError("رسالة", "حدث خطأ أثناء إغلاق الفاتورة، تم التراجع عن العملية");
            }
            catch { }
        }
    }
}
