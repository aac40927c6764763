/*
 * Static helpers for the point-of-sale form: importing saved rows, colouring rows by stock,
 * splitting an order into groups, checking return quantities, and copying and pasting detail
 * lines. Every method works on a POSFORM: it reads the order or invoice, the item types in
 * form.Ctx and the row dictionaries in ItemVScroll.listCtrls, then asks ItemVScroll to redraw.
 * ReColorByQuantity writes a status code and a back colour into each row dictionary, while
 * ManageColorSplit groups order details by their own Status codes. CopyData and PasteData share
 * state through HelperVars._Order and HelperVars._Invoice, so a paste does nothing until a copy
 * has filled one of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder;
using GARDETIA.Jalmetro2024.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Properties;
using GARDETIA.Style;

using Newtonsoft.Json;
using static GARDETIA.Jalmetro2024.Global24.Messages;
using static GARDETIA.Global.Functions;

namespace GARDETIA.Jalmetro2024.Helper24
{
    public class Helper
    {
        /// <summary>
        /// Loads an order and its row states from a file. The loading panel stays visible until the
        /// finally block hides it, whether the load succeeds or fails.
        /// </summary>
        public static async Task ImportData(POSFORM form, string FileName = "")
        {
            try
            {
                // ImportAsk returns null when nothing is imported, and the method then returns at
                // once. Otherwise the first dictionary carries the order header under the key
                // "order", next to that row's own control values.
                List<Dictionary<string, object>> listImported = await GARDETIA.Jalmetro2024.Helper24.Helpers.Serializer.ImportAsk(FileName);
                if (listImported == null)
                    return;
                form.PLoading.Visible = true;
                form.order = Functions.CopyObject<Orders>(listImported[0]["order"]);
                // The header is removed so the first dictionary holds only control values, like
                // the dictionaries after it, before the list becomes the scroll's row source.
                listImported[0].Remove("order");

                // LoadData runs before the rows are assigned. The imported dictionaries are
                // therefore the last thing written to listCtrls, and loadCurrent draws them.
                await LoadGetData.LoadData(form);
                form.ItemVScroll.listCtrls = listImported;
                await form.ItemVScroll.loadCurrent();
                // Recomputes the totals from the rows that were just loaded. The null arguments
                // stand in for an event sender and event args.
                form.UpdateTAmount(null, null);

            }
            catch (Exception err)
            {
                // Any failure in the import, data load or redraw ends here with one generic error
                // dialog. The exception details are not shown.
                BeautifulDialog.ShowError("Error", "Can't Open Files", RightToLeft.Yes, "", "");
            }
            finally
            {
                form.PLoading.Visible = false;
            }
        }
        /// <summary>
        /// Returns true when at least one row is marked red by ReColorByQuantity.
        /// </summary>
        internal static async Task<bool> CheckNegativeQuantity(POSFORM form)
        {
            return await ReColorByQuantity(form);
        }
        /// <summary>
        /// Checks stock for every row that has an item and stores the result in the row dictionary:
        /// "Status" becomes "G", "R" or "B" and "PPBackClr" holds the colour. Returns true if any
        /// row or any aluminium profile in a row comes back red. Any exception is caught, and the
        /// value gathered up to that point is returned.
        /// </summary>
        public static async Task<bool> ReColorByQuantity(POSFORM form)
        {
            bool retval = false;
            try
            {
                // If the form is already in error, no row is touched and false is returned.
                if (form.isError)
                {
                    return retval;
                }
                // The row dictionaries are keyed by control names, so the keys are read from the
                // first row control. This needs at least one control in MyControl.
                string ItemIdKey = form.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Name;
                string ColorKey = form.ItemVScroll.MyControl[0].cmb_Color.Name;
                string SizeKey = form.ItemVScroll.MyControl[0].txt_Size.Name;
                for (int i = 0; i < form.ItemVScroll.listCtrls.Count; i++)
                {
                    string ItemId = form.ItemVScroll.listCtrls[i][ItemIdKey].ToString();
                    if (!string.IsNullOrWhiteSpace(ItemId))
                    {
                        string ColorString = "";
                        // Colour and size count only for item types that use them. For other types
                        // empty strings are passed, so stock is checked at item level.
                        if (form.Ctx.ItemIdType[ItemId].Color == Enums.Color.Color)
                            ColorString = form.ItemVScroll.listCtrls[i][ColorKey] != null ? form.ItemVScroll.listCtrls[i][ColorKey].ToString() : "";
                        string SizeString = "";
                        if (form.Ctx.ItemIdType[ItemId].Size == Enums.Size.Size)
                            SizeString = form.ItemVScroll.listCtrls[i][SizeKey] != null ? form.ItemVScroll.listCtrls[i][SizeKey].ToString() : "";
                        // Item2 of the result is the colour to use. A null colour means there is
                        // no stock verdict.
                        Tuple<bool, Color?> res = await OFunctions.GetItemQuantity(form, ItemId, ColorString, SizeString, 0d);
                        // Green maps to "G" and red to "R". Any other colour, including null, maps
                        // to "B".
                        form.ItemVScroll.listCtrls[i]["Status"] = res.Item2 == Color.Green ? "G" :
                            res.Item2 == Color.Red ? "R" : "B";
                        if (res.Item2 != null)
                            form.ItemVScroll.listCtrls[i]["PPBackClr"] = res.Item2;
                        else
                        {
                            // With no verdict the row gets the striped background: even rows (0,
                            // 2, …) use style colour 9 and odd rows use colour 0.
                            if (i % 2 == 0)
                                form.ItemVScroll.listCtrls[i]["PPBackClr"] = Style.ControlsStyle.getColor(9);
                            else
                                form.ItemVScroll.listCtrls[i]["PPBackClr"] = Style.ControlsStyle.getColor(0);
                        }

                        // A red row has already failed, so the aluminium check is skipped for it.
                        if (res.Item2 != null && res.Item2 == Color.Red)
                        {
                            retval = true;
                            continue;
                        }
                        // Aluminium items keep their profile lines under the "alm" key, and each
                        // profile is checked against its own stock.
                        if (form.Ctx.ItemIdType[ItemId].SubItem == Enums.SubItem.Aluminium && form.ItemVScroll.listCtrls[i].ContainsKey("alm"))
                        {

                            List<OrdersDetProfiles> objList = OrdersDetProfiles.FromListProf((List<OrdersDetProfiles>)form.ItemVScroll.listCtrls[i]["alm"], true);
                            for (int j = 0; j < objList.Count; j++)
                            {
                                // The quantities of every line with the same SubItemId are added
                                // up, so the total is checked rather than a single line. For
                                // example, lines A=2, A=3 and B=1 check A with 5 and B with 1.
                                double q = objList.FindAll(it => it.SubItemId == objList[j].SubItemId).Sum(it => it.Quantity);
                                Tuple<bool, Color?> getQnt = await SubItemAlmFunc.GetProfileItemQuantity(form, objList[j].SubItemId, ItemId, ColorString, SizeString, Math.Abs(q));
                                if (getQnt.Item2 != null && getQnt.Item2 == Color.Red)
                                {
                                    retval = true;
                                    form.ItemVScroll.listCtrls[i]["Status"] = "R";
                                    form.ItemVScroll.listCtrls[i]["PPBackClr"] = getQnt.Item2;
                                    // The first red profile marks the whole row red, and the
                                    // remaining profiles of that row are not checked.
                                    break;

                                }
                            }

                        }
                    }
                }
                // Redraws the visible rows so the new Status and PPBackClr values appear.
                await form.ItemVScroll.loadCurrent();
            }
            catch
            {

            }
            return retval;
        }

      

        /// <summary>
        /// Splits the form's order into groups, either by the detail Status codes (the "Readiness"
        /// answer) or by a live stock check (the "ItemQuantity" answer). It builds one new order
        /// per selected, non-empty group in OpenOrder and can also remove the grouped lines from
        /// the current order.
        /// </summary>
        public static async Task ManageColorSplit(POSFORM form)
        {
            if (form.isError)
            {
                return;
            }
            // When the form has warnings or is not editing a saved order, and the option
            // Print-Without-Save is "N", the user is asked to save first and nothing else runs.
            if (form.isWarning || form.ProcessType != ProcessType.Edit)
            {
                if (SystemOptions.GetVal("Print-Without-Save") == "N")
                {
                    Global24.Messages.ShowError(form, Functions.getLangStr("PleaseConfirmSaving"), true, false);
                    return;
                }
            }

            BeautifulDialog msgConfirm = new BeautifulDialog(Functions.getLangStr("SplitOrder"), Functions.getLangStr("SplitByReadinessItQnt"), DialogType.Info, true, RightToLeft.Yes, Functions.getLangStr("Readiness"), Functions.getLangStr("ItemQuantity"));

            msgConfirm.ShowDialog();

            // A null answer means the dialog was closed, which cancels the split. Yes chooses
            // grouping by status and No chooses the stock check.
            if (msgConfirm.UserClickedYes == null) { return; }

            BeautifulDialog OpenAnotherScreen = new BeautifulDialog(Functions.getLangStr("Warning"), Functions.getLangStr("OpenAnotherScreen"), DialogType.Warning, true, RightToLeft.Yes, Functions.getLangStr("Yes"), Functions.getLangStr("No"));
            // The flag is set to true here rather than read from a shown dialog, so the buy/sell
            // and remove-items questions follow.
            OpenAnotherScreen.UserClickedYes = true;

            if (OpenAnotherScreen.UserClickedYes == null) { return; }
            bool WithdrawItem = false;
            bool Ready = false, NotReady = false, Undefinded = false, Partial = false;
            if (((bool)OpenAnotherScreen.UserClickedYes))
            {
                BeautifulDialog SaleOrder = new BeautifulDialog(Functions.getLangStr("Warning"), Functions.getLangStr("SplitOrder"), DialogType.Warning, true, RightToLeft.Yes, Functions.getLangStr("Buy"), Functions.getLangStr("Sell"));
                SaleOrder.ShowDialog();
                if (SaleOrder.UserClickedYes == null) { return; }

                BeautifulDialog RemoveItems = new BeautifulDialog(Functions.getLangStr("Warning"), Functions.getLangStr("RemoveItems"), DialogType.Warning, true, RightToLeft.Yes, Functions.getLangStr("Yes"), Functions.getLangStr("No"));
                RemoveItems.ShowDialog();
                if (RemoveItems.UserClickedYes == null) { return; }
                
                // Only the remove-items answer is kept. The buy/sell answer is checked only for
                // cancel.
                WithdrawItem = (bool)(RemoveItems.UserClickedYes);


            }
            List<OrdersDet> ListReady = null;
            List<OrdersDet> ListNotReady = null;
            List<OrdersDet> ListUndefinded = null;
            List<OrdersDet> ListPartialReady = null;
            
            // Status codes: "B" undefined, "R" not ready, "G" ready, and "M" followed by
            // HelperVars.SEP and a quantity for partly ready lines.
            if (((bool)msgConfirm.UserClickedYes))
            {
                ListUndefinded = form.order.OrderDetailList.FindAll(it => it.Status == "B");
                ListNotReady = form.order.OrderDetailList.FindAll(it => it.Status == "R");
                ListReady = form.order.OrderDetailList.FindAll(it => it.Status == "G");
                // The partial lines go through CopyObject before their Quantity and Status are
                // rewritten. The withdrawal step below finds the form's own line by DetId.
                ListPartialReady = Functions.CopyObject<List<OrdersDet>>(form.order.OrderDetailList.FindAll(it => it.Status.StartsWith("M")));
                foreach (OrdersDet item in ListPartialReady)
                {
                    // The ready part of the quantity comes from the status text, and its sign
                    // follows the operation. For example, "M" SEP "4" on a Sell order gives
                    // Quantity -4, and on a Buy order it gives 4.
                    double.TryParse(item.Status.Split(HelperVars.SEP)[1], out double q);
                    int MulBy = (form.opType == OpType.Sell || form.opType == OpType.ReturnBuy) ? -1 : 1;
                    item.Quantity = Math.Abs(q) * MulBy;
                    item.Status = "B";
                }
                List<string> itemNames = new List<string>(), itemId = new List<string>(), selected = new List<string>();
                if (ListReady.Count > 0)
                {
                    itemNames.Add(Functions.getLangStr("Ready"));
                    itemId.Add("0");
                    selected.Add("0");
                }
                    
                if (ListNotReady.Count > 0)
                {
                    itemNames.Add(Functions.getLangStr("NotReady"));
                    itemId.Add("1");
                    selected.Add("1");
                }
                if (ListUndefinded.Count > 0)
                {
                    itemNames.Add(Functions.getLangStr("Undefined"));
                    itemId.Add("2");
                    selected.Add("2");
                }
                if (ListPartialReady.Count > 0)
                {
                    itemNames.Add(Functions.getLangStr("PartialReady"));
                    itemId.Add("3");
                    selected.Add("3");
                }
                
                // Only groups that have lines are offered, each pre-selected and tagged "0" ready,
                // "1" not ready, "2" undefined, "3" partial. The result is a string holding the
                // chosen tags.
                string res = ListCheckBox.Show(itemNames, itemId, false, false, Functions.getLangStr("OrderByS"), false, false, false, selected, AboveControl: form.btn_Print);
                // A null or empty result cancels the split.
                if (res == null || res == "") { return; }
                Ready = res.Contains("0");
                NotReady = res.Contains("1");
                Undefinded = res.Contains("2");
                Partial = res.Contains("3");

                // Groups that were not chosen are set to null, so the removal and order-building
                // steps below skip them.
                if (!Ready) ListReady = null;
                if (!NotReady) ListNotReady = null;
                if (!Undefinded) ListUndefinded = null;
                if (!Partial) ListPartialReady = null;
            }
            else
            {
                // In the stock mode every line is checked again and falls into one of two groups
                // only: ready or not ready.
                ListReady = new List<OrdersDet>();
                ListNotReady = new List<OrdersDet>();
                Ready = true;
                NotReady = true;
                for (int i = 0; i < form.order.OrderDetailList.Count; i++)
                {
                    OrdersDet odet = form.order.OrderDetailList[i];

                    string color = "";
                    if (form.Ctx.ItemIdType[odet.theItemId].Color == Enums.Color.Color)
                        color = odet.Color == null ? "" : odet.Color;
                    string size = "";
                    if (form.Ctx.ItemIdType[odet.theItemId].Size == Enums.Size.Size)
                        size = odet.Size;
                    var GetStatus = await OFunctions.GetItemQuantity(form, odet.theItemId, color, size, 0d);
                    // A line is not ready only when the check fails and the colour is red. A
                    // failed check with another colour still counts as ready.
                    if (!GetStatus.Item1 && GetStatus.Item2 == Color.Red)
                    {
                        ListNotReady.Add(odet);
                    }
                    else
                    {
                        ListReady.Add(odet);
                    }
                }
            }

            if (((bool)OpenAnotherScreen.UserClickedYes))
            {
                if (WithdrawItem)
                {
                    if (Undefinded)
                        if (ListUndefinded != null)
                            foreach (var item in ListUndefinded)
                                form.order.OrderDetailList.Remove(item);
                    if (Ready)
                        if (ListReady != null)
                            foreach (var item in ListReady)
                                form.order.OrderDetailList.Remove(item);
                    if (NotReady)
                        if (ListNotReady != null)
                            foreach (var item in ListNotReady)
                                form.order.OrderDetailList.Remove(item);
                    // A partial line is not removed; its ready part is taken off the form's line.
                    // For example, on a Sell order a form quantity of -10 and a partial quantity
                    // of -4 give (10 − 4) × −1 = −6. If both are equal, the result is 0 and the
                    // line is removed.
                    if (Partial)
                        if (ListPartialReady != null)
                            foreach (var partDet in ListPartialReady)
                            {
                                OrdersDet ok = form.order.OrderDetailList.Find(it => it.DetId == partDet.DetId);
                                int MulBy = (form.opType == OpType.Sell || form.opType == OpType.ReturnBuy) ? -1 : 1;
                                ok.Quantity = (Math.Abs(ok.Quantity) - Math.Abs(partDet.Quantity)) * MulBy;
                                if (ok.Quantity == 0)
                                    form.order.OrderDetailList.Remove(ok);
                            }


                    // Redraws the rows from the reduced order.
                    await form.ItemVScroll.ReLoadData(form.order);
                }
                // Each non-empty group becomes a new order with the current header, OrderId 0 and
                // only that group's lines.
                List<Orders> OpenOrder = new List<Orders>();
                if (ListReady != null && ListReady.Count > 0)
                {
                    HelperVars._OrderSplited = Orders.orderFromorder(form.order, false);
                    HelperVars._OrderSplited.OrderId = 0;
                    HelperVars._OrderSplited.OrderDetailList.Clear();
                    HelperVars._OrderSplited.OrderDetailList = OrdersDet.getFromListOrderDet(ListReady, false);
                    OpenOrder.Add(HelperVars._OrderSplited);
                }
                if (ListNotReady != null && ListNotReady.Count > 0)
                {
                    HelperVars._OrderSplited = Orders.orderFromorder(form.order, false);
                    HelperVars._OrderSplited.OrderId = 0;
                    HelperVars._OrderSplited.OrderDetailList.Clear();
                    HelperVars._OrderSplited.OrderDetailList = OrdersDet.getFromListOrderDet(ListNotReady, false);
                    OpenOrder.Add(HelperVars._OrderSplited);
                }
                if (ListUndefinded != null && ListUndefinded.Count > 0)
                {
                    HelperVars._OrderSplited = Orders.orderFromorder(form.order, false);
                    HelperVars._OrderSplited.OrderId = 0;
                    HelperVars._OrderSplited.OrderDetailList.Clear();
                    HelperVars._OrderSplited.OrderDetailList = OrdersDet.getFromListOrderDet(ListUndefinded, false);
                    OpenOrder.Add(HelperVars._OrderSplited);
                }
                if (ListPartialReady != null && ListPartialReady.Count > 0)
                {
                    HelperVars._OrderSplited = Orders.orderFromorder(form.order, false);
                    HelperVars._OrderSplited.OrderId = 0;
                    HelperVars._OrderSplited.OrderDetailList.Clear();
                    HelperVars._OrderSplited.OrderDetailList = OrdersDet.getFromListOrderDet(ListPartialReady, false);
                    OpenOrder.Add(HelperVars._OrderSplited);
                }

                // _OrderSplited is cleared before the timer starts, so the first tick with
                // InvoiceLoaded set removes nothing from OpenOrder.
                HelperVars._OrderSplited = null;
                // Every 500 ms the callback checks InvoiceLoaded. It removes the order currently
                // held in _OrderSplited from OpenOrder, and it stops the timer once OpenOrder is
                // empty. The callback runs on a thread-pool thread and shares OpenOrder and the
                // HelperVars fields.
                System.Timers.Timer opentimer = new System.Timers.Timer(500);
                opentimer.Enabled = true;
                opentimer.Elapsed += ((sendeeeem, asmda) =>
                {
                    if (HelperVars.InvoiceLoaded)
                    {
                        if (HelperVars._OrderSplited != null)
                            OpenOrder.Remove(HelperVars._OrderSplited);
                        if (OpenOrder.Count == 0)
                        {
                            HelperVars._OrderSplited = null;
                            opentimer.Enabled = false;
                            return;
                        }
                        HelperVars.InvoiceLoaded = false;
                    }

                });
            }

        }
        /// <summary>
        /// Both helpers forward to ItemVScroll.DisableItems: this one with false, DisableItems with
        /// true.
        /// </summary>
        public static void DisableForm(POSFORM form)
        {
            form.ItemVScroll.DisableItems(false);
        }
        public static void DisableItems(POSFORM form)
        {

            form.ItemVScroll.DisableItems(true);


        }
        public static async Task ConvertOrder(POSFORM form)
        {
        }
        public static async Task ReturnfromArchiveOrder(POSFORM form)
        {
        }
        /// <summary>
        /// Runs only when returning items is allowed and the form is an invoice. For return
        /// operations it compares each line with the stock on record and shows an error for each
        /// line that goes beyond it. The returned value is false on both paths.
        /// </summary>
        public static async Task<bool> CheckReturnItem(POSFORM form)
        {
            if (!StaticVars.ReturnItemInvoiceAllow || form.formType != FormType.Invoice)
                return false;
            StaticVars.LogStage(form, "Start ", "CheckReturnItem");
            if (form.opType == OpType.ReturnBuy || form.opType == OpType.ReturnSell)
            {
                double mean = 0;
                for (int i = 0; i < form.invoice.InvoiceDetailList.Count; i++)
                {
                    InvoicesDet idet = form.invoice.InvoiceDetailList[i];
                    // mean is the sum of all lines for this line's item. An item that appears on
                    // several lines is checked with its total, and the same message can appear
                    // once per line.
                    mean = form.invoice.InvoiceDetailList.FindAll(it => it.theItemId.Equals(idet.theItemId)).Sum(it => it.Quantity);
                    // Stock for the item in the line's store, filtered by the account in lbl_AccId
                    // and passed the current invoice id.
                    double quantity = InvoicesDet.GetItemQuantity(idet.theItemId, "", idet.StoreId, "", "", "", form.lbl_AccId.Text, form.invoice.InvoiceId.ToString());
                    // For ReturnSell the error shows when the account quantity is positive or
                    // −mean is below it. For example, mean 3 and quantity −2 give −3 < −2. For
                    // ReturnBuy the error shows when the quantity is negative, or when −mean is
                    // above it or above the store quantity fetched without an account.
                    if (form.opType == OpType.ReturnSell
                        ? (quantity > 0 || (-mean < quantity))
                        : (quantity < 0 || (-mean > quantity)
                            || (-mean > Classes.InvoicesDet.GetItemQuantity(idet.theItemId, "", idet.StoreId, "", "", "", "", form.invoice.InvoiceId.ToString()))))
                    {


                        Global24.Messages.ShowError(form, "الكمية من ( " + Classes.Items.retreiveItemString(idet.theItemId) + " ) أكبر من " + (form.opType == OpType.ReturnSell ? "المباع" : "المتوفر") + " لديك", true, true);

                    }

                }
            }
            StaticVars.LogStage(form, "End ", "CheckReturnItem");
            return false;

        }


        #region CopyPaste
        /// <summary>
        /// Puts a copy of the current order or invoice into the shared HelperVars slots for
        /// PasteData. Both slots and the serials list are cleared first, so only the latest copy is
        /// kept. Errors are swallowed without a message.
        /// </summary>
        internal static async Task CopyData(POSFORM form)
        {
            try
            {
                HelperVars._Invoice = null;
                HelperVars._Order = null;
                HelperVars.serials.Clear();
                if (form.formType == FormType.Order)
                {
                    // GetData first moves the form's current entries into form.order, so the copy
                    // includes unsaved edits.
                    await SaveOrder.GetData(form);
                    HelperVars._Order = Functions.CopyObject<Orders>(form.order);

                    // The id is reset to 0 so the pasted data is treated as a new record, not as
                    // the source record.
                    HelperVars._Order.OrderId = 0;
                }
                else if (form.formType == FormType.Invoice)
                {
                    await SaveInvoice.GetData(form);
                    HelperVars._Invoice = Functions.CopyObject<Invoices>(form.invoice);

                    HelperVars._Invoice.InvoiceId = 0;
                }
                Global24.Messages.Show(form, "تم النسخ بنجاح");
            }
            catch { }
        }

        /// <summary>
        /// Inserts the copied lines at the start or the end, or replaces the whole document, then
        /// resets the form to add mode and reloads taxes and discounts. Any exception shows a retry
        /// warning.
        /// </summary>
        internal static async Task PasteData(POSFORM form)
        {
            try
            {
                // Nothing has been copied yet, so there is nothing to paste.
                if (HelperVars._Invoice == null && HelperVars._Order == null) { return; }

                bool? result = BeautifulDialog.Show("رسالة", "هل تود لصق البيانات؟", DialogType.Info, true, RightToLeft.Yes, Functions.getLangStr("Yes"), Functions.getLangStr("No"));
                if (result == null || ((bool)result != true)) { return; }

                // Choices map to "1" paste at the start, "2" paste at the end and "3" replace. Any
                // other result reaches the default case and returns before the form is restyled.
                string res = ListButtons.Show(new List<string>() { "لصق في البداية", "لصق في النهاية", "استبدال" }, new List<string>() { "1", "2", "3" }, null);
                if (form.formType == FormType.Order)
                {
                    await SaveOrder.GetData(form);
                }
                else if (form.formType == FormType.Invoice)
                {
                    await SaveInvoice.GetData(form);
                    // On an invoice form, form.order is rebuilt from the invoice so the row view
                    // can show the invoice lines.
                    form.order = Orders.orderFromInvoice(form.invoice);
                }
                switch (res)
                {
                    case "1":
                        if (HelperVars._Invoice != null)
                        {
                            var copydata = Functions.CopyObject<List<InvoicesDet>>(HelperVars._Invoice.InvoiceDetailList);
                            form.invoice.InvoiceDetailList.InsertRange(0, copydata);
                            // After changing invoice lines, the order and its detail list are
                            // built again from the invoice, because ItemVScroll reloads from
                            // form.order.
                            form.order = Orders.orderFromInvoice(form.invoice);
                            form.order.OrderDetailList = OrdersDet.getFromListInvoiceDet(form.invoice.InvoiceDetailList);
                            await form.ItemVScroll.ReLoadData(form.order);
                        }
                        else if (HelperVars._Order != null)
                        {
                            var copydata = Functions.CopyObject<List<OrdersDet>>(HelperVars._Order.OrderDetailList);
                            form.order.OrderDetailList.InsertRange(0, copydata);
                            await form.ItemVScroll.ReLoadData(form.order);
                        }
                        break;
                    case "2":
                        if (HelperVars._Invoice != null)
                        {

                            var copydata = Functions.CopyObject<List<InvoicesDet>>(HelperVars._Invoice.InvoiceDetailList);
                            form.invoice.InvoiceDetailList.AddRange(copydata);
                            form.order = Orders.orderFromInvoice(form.invoice);

                            form.order.OrderDetailList = OrdersDet.getFromListInvoiceDet(form.invoice.InvoiceDetailList);
                            await form.ItemVScroll.ReLoadData(form.order);
                        }
                        else if (HelperVars._Order != null)
                        {
                            List<OrdersDet> copydata = Functions.CopyObject<List<OrdersDet>>(HelperVars._Order.OrderDetailList);
                            form.order.OrderDetailList.AddRange(copydata);
                            await form.ItemVScroll.ReLoadData(form.order);
                        }
                        break;
                    case "3":
                        if (HelperVars._Invoice != null)
                        {
                            form.invoice = Functions.CopyObject<Invoices>(HelperVars._Invoice);
                            form.order = Orders.orderFromInvoice(form.invoice);
                            form.order.OrderDetailList = OrdersDet.getFromListInvoiceDet(form.invoice.InvoiceDetailList);
                            await form.ItemVScroll.ReLoadData(form.order);
                        }
                        else if (HelperVars._Order != null)
                        {
                            form.order = Functions.CopyObject<Orders>(HelperVars._Order);
                            await form.ItemVScroll.ReLoadData(form.order);
                        }
                        break;
                    default:
                        return;
                }



                // After a paste the form is set to the Invoice type in Add mode, and its title and
                // header are rebuilt. Taxes and discounts are then reloaded for the new lines.
                StyleAndDefault.SetFormType(form, FormType.Invoice, form.opType, ProcessType.Add, false);
                StyleAndDefault.SetTitle(form);
                StyleAndDefault.ArrangeHeader(form);
                await Helpers.TaxDiscClass.LoadTaxesAndDiscDataSource(form);
                await Helpers.TaxDiscClass.LoadTaxesAndDiscountsData(form);


                BeautifulDialog.Show("رسالة", "تم لصق البيانات بنجاح", DialogType.Success, false, RightToLeft.Yes, "", "");
            }
            catch
            {
                BeautifulDialog.Show("تحذير", "حاول مرة أخرى", DialogType.Warning, false, RightToLeft.Yes, "", "");
            }

        }
        #endregion
    }
}
