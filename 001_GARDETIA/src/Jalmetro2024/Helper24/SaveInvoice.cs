/*
 * Saves a point-of-sale invoice from the form's controls into the database. Save reads the screen
 * into form.invoice and form.order, checks returns, serial quantities and negative stock, and
 * splits out tax and discount. It then writes the invoice row and the money entry, and after that
 * the dated batches, serial records and item costs. Every step works on the same POSFORM and its
 * form.DB24.cmd24 command, so order matters: GetData must refill InvoiceDetailList before anything
 * reads it, and the invoice is written before the steps that copy form.invoice.InvoiceId into
 * their own records. PutMoneyData builds money detail lines per operation type, and
 * SaveInvoiceStatus marks an invoice as saved.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using static GARDETIA.Global.Enums;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Jalmetro2024.Scroller;
using GARDETIA.Style;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Helper24
{
    /// <summary>
    /// Holds no state of its own. Every method reads and writes the POSFORM passed to it.
    /// </summary>
    public class SaveInvoice
    {


        /// <summary>
        /// Returns false at each guarded step, after showing a message and clearing form.isError.
        /// Once SaveMoney succeeds, the remaining steps return no status, so the method ends with
        /// true. On success it snapshots the saved invoice for the next edit.
        /// </summary>
        public static async Task<bool> Save(POSFORM form)
        {
            // An Add whose invoice already carries a nonzero InvoiceId has been written once from
            // this form. The save is refused and the user is asked to close the screen and retry.
            if (form.ProcessType == ProcessType.Add && form.invoice != null && form.invoice.InvoiceId != 0)
            {
                BeautifulDialog.Show("خطأ في الحفظ", "أغلق الشاشة وأعد المحاولة مرة أخرى");
                form.isError = false;
                return false;
            }
            StaticVars.LogStage(form, "Start "," SaveInvoice Save");

            // These three start empty. GetData fills them through the scroller, keyed by detail
            // id. They are only used after the invoice is written, by SaveDate and SaveSerial.
            List<ItemDate> listitemDates = new List<ItemDate>();
            Dictionary<int, List<ItemSerialNew>> DicInvSerial = new Dictionary<int, List<ItemSerialNew>>();
            Dictionary<int, List<ItemSerialNew>> DicInvSerialRemoved = new Dictionary<int, List<ItemSerialNew>>();
          await  GetData(form,listitemDates, DicInvSerial, DicInvSerialRemoved);
            await Serializer.SerializeData(form, true);

            // The return and serial checks run on the data GetData just loaded. form.isError is
            // tested right after, so any call up to here can stop the save by setting it.
            await Helper.CheckReturnItem(form);
            SerialFunctions.CheckSerialDateQuantity(form);

            if (form.isError)
            {
                Messages.Show(form, "أعد المحاولة");
                // The flag is cleared before returning so the next save attempt starts clean.
                form.isError = false;
                return false;
            }

            // "F" and "F1" both run the check and show the warning, but only "F" blocks the save.
            // With "F1" the save continues after the warning. Any other value skips the check
            // entirely.
            if (StaticVars.UserNegativeAmount == "F" || StaticVars.UserNegativeAmount == "F1")
                if (await Helper.CheckNegativeQuantity(form))
                {
                    Messages.ShowError(form, "هناك كمية سالبة في الفاتورة");
                    if (StaticVars.UserNegativeAmount == "F")
                    {
                        form.isError = false;
                        return false;
                    }
                }


            await SaveShared.UpdateLastPrice(form);

            // The computed tax and discount totals come back through the out parameters into
            // form.taxValue and form.discountValue. When this returns false, the save stops before
            // any invoice row is written.
            if (!Jalmetro2024.Helper24.Helpers.TaxDiscClass.AddToInvoiceDet(form, out form.taxValue, out form.discountValue))
            {
                Messages.ShowError(form, "مشكلة في حساب الخصم أو الضريبة", false);
                form.isError = false;
                return false;
            }

            // For any ProcessType other than Edit or Add, nothing is written for the invoice
            // itself, but the entries and stock steps below still run.
            if (form.ProcessType == ProcessType.Edit)
            {
                StaticVars.LogStage(form,"Start ", "form.invoice.update");
                form.invoice.update(form.DB24.cmd24);
                StaticVars.LogStage(form, "End ", "form.invoice.update");
            }
            else if (form.ProcessType == ProcessType.Add)
            {
                StaticVars.LogStage(form, "Start ", "form.invoice.insert");
                form.invoice.insert(form.DB24.cmd24);
                StaticVars.LogStage(form, "End ", "form.invoice.insert");
            }
            // This runs after the invoice row was inserted or updated through cmd24. A failure
            // here returns false with that write already issued.
            if (!await SaveMoney(form))
            {
                Messages.ShowError(form, "مشكلة عمل القيود", false);
                form.isError = false;
                return false;
            }

            // Both steps consume the collections GetData filled at the start. Item cost is
            // recalculated last, after quantities, batches and serials are stored.
            await SaveDate(form, listitemDates);
            await SaveSerial(form, DicInvSerial, DicInvSerialRemoved);
            await CostCalculation24.UpdateItemCost24(form);


            // The copy becomes form.oldInvoice. A later Edit save reads it in SaveDate to back out
            // these quantities before applying the new ones.
            form.oldInvoice = Invoices.CopyInvoice(form.invoice);
            form.order = Orders.orderFromInvoice(form.invoice);
            StaticVars.LogStage(form, "End ", "SaveInvoice Save");
            return true;
        }


        /// <summary>
        /// Creates form.money when missing and stamps the form's currency on it.
        /// MoneyHelper.PutMoneyData then fills the details. The entry is written only when it has
        /// at least one detail line: insert when MoneyId is 0, otherwise update.
        /// </summary>
        public static async Task<bool> SaveMoney(POSFORM form)
        {

            if (form.money == null)
            {
                form.money = new Money();

            }
            form.money.CurrVal = form.Crr.CurrVal;
            form.money.CurrId = (int)form.Crr.CurrId;
            // On Add, the money's current MoneyUserId is passed on. Every other process type
            // passes 0.
            if (!await MoneyHelper.PutMoneyData(form, form.ProcessType == ProcessType.Add ? form.money.MoneyUserId : 0))
            {
                Messages.ShowError(form, "مشكلة في الحساب المالي للفاتورة", false);
                return false;
            }

            // The default description joins localized texts for the form type, the operation type
            // and "Number", then the database count of money records of this MoneyType. For
            // example, a count of 12 makes the text end in " 12".
            if (string.IsNullOrWhiteSpace(form.money.MoneyString))
                form.money.MoneyString = $"{Functions.getLangStr(form.formType.ToString(), "")} {Functions.getLangStr(form.opType.ToString(), "")} {Functions.getLangStr("Number", "")} " + Money.getTypeCount(form.money.MoneyType, form.DB24.cmd24).ToString();
            // With no detail lines nothing is written, and the method still returns true.
            if (form.money.MoneyDetailList.Count != 0)
            {
                if (form.money.MoneyId == 0)
                {

                    form.money.Insert(form.DB24.cmd24);

                }
                else
                {


                    form.money.Update(form.DB24.cmd24);

                }
            }
            return true;
        }

        /// <summary>
        /// Copies header fields from the controls into form.invoice. It then rebuilds the invoice
        /// and order detail lists from the scroller's rows. The optional collections are handed to
        /// getOrdersDets, which fills them for the caller.
        /// </summary>
        public static async Task GetData(POSFORM form, List<ItemDate> listitemDates = null, Dictionary<int, List<ItemSerialNew>> DicInvSerial = null, Dictionary<int, List<ItemSerialNew>> DicInvSerialRemoved = null, Dictionary<int, List<OrderItemSerial>> ODicInvSerial = null, Dictionary<int, List<OrderItemSerial>> ODicInvSerialRemoved = null)
        {
            // int.Parse throws on empty or non-numeric label text. Every detail line is stamped
            // with this one store.
            int StoreId = int.Parse(form.lbl_StoreId.Text);
            form.invoice.invoiceType = form.opType.ToString();
            form.invoice.theAccountId = form.lbl_AccId.Text;
            if (form.ProcessType == ProcessType.Add)
            {
                // Only new invoices get a capture time, so editing keeps the original one.
                form.invoice.GetDate = System.DateTime.Now;
            }

            form.invoice.InvoiceNote = form.txt_Note.Text;
            form.invoice.InvoiceDate = form.txt_Date.Value;
            form.invoice.ManualId = form.txt_ManualId.Text;
            var selectedTaxType = (Taxes)form.cmb_TaxType.SelectedValue;
            // TaxId falls back to 0 when nothing is selected or the selected tax id is not
            // positive.
            form.invoice.TaxId =
                selectedTaxType != null && selectedTaxType.TaxId > 0
                    ? selectedTaxType.TaxId
                    : 0;
            var selectedDiscountType = (Discounts)form.cmb_DiscType.SelectedValue;
            // With no discount selected, DiscountId and DiscountValue keep whatever the invoice
            // already held.
            if (selectedDiscountType != null)
            {
                form.invoice.DiscountId = selectedDiscountType.DiscountId > 0 ?  selectedDiscountType.DiscountId : 0;
                form.invoice.DiscountValue =selectedDiscountType.DiscountId > 0? form.txt_DiscValue.Text : "";
            }
            // An empty project label maps to 0. Any other text must parse as an int.
            form.invoice.theProjectId = form.lbl_Project.Text != "" ? int.Parse(form.lbl_Project.Text) : 0;
            // Both lists are cleared and then filled from the same rows in the same order. This
            // keeps invoice and order details one to one, and calling GetData again does not
            // duplicate lines.
            form.invoice.InvoiceDetailList.Clear();
            form.order.OrderDetailList.Clear();
            List<OrdersDet> ODlist = await form.ItemVScroll.getOrdersDets(listitemDates, DicInvSerial, DicInvSerialRemoved, ODicInvSerial, ODicInvSerialRemoved);
            ODlist.ForEach(it =>
            {
                it.StoreId = StoreId;
                form.invoice.InvoiceDetailList.Add(InvoicesDet.invoiceDetFromOrderDet(it));
                form.order.OrderDetailList.Add(OrdersDet.orderDetFromOrderDet(it));
            });
            form.invoice.ImagesCount = form.lvImages.Items.Count;
            // The screen total is converted by the currency rate. For example, "100" at a CurrVal
            // of 3.75 stores 375.
            form.invoice.totValue = double.Parse(form.txt_TAmount.Text)*(form.Crr.CurrVal);
        }

        /// <summary>
        /// Only acts on Add. It permanently deletes the invoice and its detail rows by id, then
        /// resets InvoiceId to 0 so the Add guard in Save lets another attempt through. Any
        /// exception is swallowed.
        /// </summary>
        private static void RollBack(POSFORM form)
        {
            try
            {
                if (form.ProcessType == ProcessType.Add)
                {
                    form.invoice.PermenantDelete(form.invoice.InvoiceId.ToString(), "invoices", "invoicesdet", form.DB24.cmd24);
                    form.invoice.InvoiceId = 0;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Writes each screen serial against its detail key and deletes removed serials owned by
        /// this invoice. On Edit it also deletes stored serials of this invoice that are no longer
        /// on screen. Finally it warns about lines whose serial quantities do not add up to the
        /// detail quantity.
        /// </summary>
        private static async Task SaveSerial(POSFORM form, Dictionary<int, List<ItemSerialNew>> DicSerials, Dictionary<int, List<ItemSerialNew>> DicRemovedSerial)
        {
            StaticVars.LogStage(form, "Start ", "SaveSerial");
            List<ItemSerialNew> AllSerialsInDB = null;
            // The stored serials are read before any writes, so the cleanup below compares against
            // what existed before this save.
            if (form.ProcessType == ProcessType.Edit)
                AllSerialsInDB = ItemSerialNew.GetItemSerialByInvId(form.invoice.InvoiceId.ToString(), form.DB24.cmd24);



            foreach (var DetIdSerials in DicSerials)
            {
                foreach (var it in DetIdSerials.Value)
                {
                    // This branch tests opType, not ProcessType. It covers the Buy operation
                    // type on both new and edited invoices.
                    if (form.opType == OpType.Buy)
                    {

                        var CSerial = Functions.CopyObject(it);

                        // The copy is bound to this invoice, detail key and type. Its link fields
                        // are zeroed, so a received serial carries no link to an earlier invoice.
                        CSerial.InvId = form.invoice.InvoiceId;
                        CSerial.DetId = DetIdSerials.Key;
                        CSerial.InvType = form.invoice.invoiceType;
                        CSerial.LInvId = CSerial.LDetId = 0;
                        // SerialId 0 means the row is not stored yet, so it is inserted. Any other
                        // id updates the existing row.
                        if (CSerial.SerialId == 0)
                        {
                            await CSerial.Insert(form.DB24.cmd24);
                        }
                        else
                            await CSerial.Update(form.DB24.cmd24);

                    }

                    else
                    {
                        var CSerial = Functions.CopyObject(it);
                        CSerial.InvId = form.invoice.InvoiceId;
                        CSerial.DetId = DetIdSerials.Key;
                        CSerial.InvType = form.invoice.invoiceType;

                        // A serial taken from another invoice or invoice type, such as one
                        // received on a purchase and now sold, is stored as a new row. SerialId is
                        // reset to 0 so it gets inserted. LInvId, LDetId and RefId point back to
                        // the source row.
                        if (it.InvId != CSerial.InvId || it.InvType != CSerial.InvType)
                        {
                            CSerial.SerialId = 0;
                            CSerial.LInvId = it.InvId;
                            CSerial.LDetId = it.DetId;
                            CSerial.RefId = it.SerialId;
                        }
                        if (CSerial.SerialId == 0)
                        {
                            await CSerial.Insert(form.DB24.cmd24);
                        }
                        else
                            await CSerial.Update(form.DB24.cmd24);

                    }


                }


            }

            foreach (var DetIdSerials in DicRemovedSerial)
            {
                foreach (var it in DetIdSerials.Value)
                {

                    // A serial that was never stored has no row to delete.
                    if (it.SerialId == 0)
                    {
                        continue;
                    }
                    // Only rows owned by this invoice and type are deleted. Removed serials that
                    // belong to another invoice are left untouched.
                    if (it.InvId == form.invoice.InvoiceId && it.InvType == form.invoice.invoiceType)
                    {
                        await it.Delete(form.DB24.cmd24, form.invoice.invoiceType);
                        continue;
                    }

                }

            }

            if (form.ProcessType == ProcessType.Edit)
            {
                if (AllSerialsInDB != null && AllSerialsInDB.Count > 0)
                {
                    // Flattens every serial still on screen, skipping null lists, for the id
                    // lookup below.
                    List<ItemSerialNew> allInScreen= DicSerials.Values.Where(v => v != null).SelectMany(v => v).ToList(); 
                        foreach (var SerialDB in AllSerialsInDB)
                    {
                        // A stored serial is kept when its SerialId still appears on screen or
                        // when it belongs to another invoice or type. Every other stored serial of
                        // this invoice is deleted.
                        if (SerialDB.SerialId == 0) continue;
                        if (allInScreen.FirstOrDefault(it => it.SerialId == SerialDB.SerialId) != null)
                            continue;
                        if (SerialDB.InvId != form.invoice.InvoiceId || SerialDB.InvType != form.invoice.invoiceType)
                            continue;
                        await SerialDB.Delete(form.DB24.cmd24, form.invoice.invoiceType);

                    }
                }
            }


            string vals = "";

            try
            {
                foreach (var DetIdSerials in DicSerials)
                {
                    // Compares the absolute detail quantity with the sum of absolute serial
                    // quantities. For example, a detail of -3 with serials of 1 and 2 matches,
                    // while serials totalling 2 flag the line. Any exception ends the check
                    // quietly, keeping the keys already collected.
                    if ((Math.Abs(form.invoice.InvoiceDetailList.FirstOrDefault(it => it.DetId == DetIdSerials.Key).Quantity)) != Math.Abs(DetIdSerials.Value.Sum(it => Math.Abs(it.Quantity))))
                        vals += DetIdSerials.Key + ",";
                }
            }
            catch
            {

            }



            if (!string.IsNullOrWhiteSpace(vals))
            {
                // The trailing comma is dropped, so "4,7," becomes "4,7". The mismatch is only
                // shown to the user: the serials are already written and the save goes on.
                vals = vals.Substring(0, vals.Length - 1);
                BeautifulDialog.ShowError("العدد غير مطابق", $"السيريال سطر ({vals})");
            }
            StaticVars.LogStage(form, "End ", "SaveSerial");
        }

        /// <summary>
        /// On Edit, first backs the old invoice's quantities out of the dated batches. It then
        /// merges each new dated line with its stored batch and replaces it. Exceptions are
        /// swallowed, and Repair runs in the finally block whenever dated work was involved.
        /// </summary>
        private static async Task SaveDate(POSFORM form, List<ItemDate> listitemDates)
        {

            StaticVars.LogStage(form, "Start ", "SaveDate");
            // Repair is needed whenever new dated lines exist. The edit loop also sets it when an
            // old line was dated.
            bool reArrange = listitemDates.Count > 0;
            try
            {
                if (form.ProcessType == ProcessType.Edit && form.oldInvoice != null)
                {
                    foreach (var it in form.oldInvoice.InvoiceDetailList)
                    {
                        // Only date-tracked items are reversed. The old line's SPCol7 value is
                        // passed as the batch key for the lookup.
                        if (form.Ctx.ItemIdType[it.theItemId].IDate == IDate.Date)
                        {
                            reArrange = true;

                            ItemDate itemDate = ItemDate.retreiveItemDate(it.theItemId, it.SPCol7, form.DB24.cmd24);
                            if (itemDate != null)
                            {
                                // Negative lines were counted as used, so the quantity is added
                                // back: UsedINum 8 with an old quantity of -3 becomes 5. Positive
                                // lines were received, so they are subtracted: INum 10 with an old
                                // quantity of 4 becomes 6.
                                if (it.Quantity < 0)
                                {
                                    itemDate.UsedINum += it.Quantity;

                                }
                                else
                                {
                                    itemDate.INum -= it.Quantity;

                                }
                                itemDate.Replace();

                            }
                        }
                    }

                }

                // Returning here still runs the finally block, so Repair happens if old lines were
                // reversed. The closing log line below is skipped.
                if (listitemDates.Count == 0) return;
                listitemDates.ForEach(it =>
                 {
                     ItemDate itemDate = ItemDate.retreiveItemDate(it.ItemId, it.IDate.ToString(HelperVars.DateOnlyFormat), form.DB24.cmd24);
                     // Again keyed on opType: the Buy type adds received quantity to the stored
                     // batch, for example 10 stored plus 5 gives 15. Other types add to the used
                     // quantity instead.
                     if (form.opType == OpType.Buy)
                     {
                         if (itemDate != null)
                         {
                             it.INum = itemDate.INum + it.INum;
                             it.UsedINum = itemDate.UsedINum;
                         }

                     }
                     else
                     {
                         if (itemDate != null)
                         {
                             // Non-Buy types keep the stored received count and add to the used
                             // count: stored 3 used plus 2 gives 5. When no batch is stored, the
                             // line's own values are written unchanged.
                             it.INum = itemDate.INum;
                             it.UsedINum = itemDate.UsedINum + it.UsedINum;
                         }


                     }
                     it.Replace(form.DB24.cmd24);
                 });

            }
            catch (Exception)
            {


            }
            finally
            {
                // This runs even after a swallowed exception, so the batches are repaired whether
                // or not the loop finished.
                if (reArrange)
                    ItemDate.Repair(form.DB24.cmd24);
            }
            StaticVars.LogStage(form, "End ", "SaveDate");
        }
        /// <summary>
        /// Rebuilds form.money's detail lines for the form's operation type, with every amount
        /// multiplied by the currency rate. form.money must already exist: a null one throws inside
        /// the try and ends in the catch.
        /// </summary>
        public static async Task<bool> PutMoneyData(POSFORM form, int userid = 0, double taxValue = 0, double discountValue = 0)
        {
            try
            {
                StaticVars.LogStage(form, "Start ","PutMoneyData");

                Money money = form.money;
                double totCost = 0;
                Dictionary<string, ItemsMoneyAccounts> dic = ItemsMoneyAccounts.RetreiveItemMAccDic();
                // A userid of 0 means the current user owns the entry.
                if (userid == 0)
                    money.MoneyUserId = UserParameter.CurrentUser.UserId;
                else
                    money.MoneyUserId = userid;

                if (!string.IsNullOrWhiteSpace(form.lbl_Project.Text))
                    money.MoneyPrjId = long.Parse(form.lbl_Project.Text);
                money.MoneyDate = form.txt_Date.Value;
                money.MoneyInsertDate = DateTime.Now;
                money.MoneyNotes1 = form.txt_Note.Text;
                // The details are cleared so each call builds the entry from scratch rather than
                // appending to an earlier run.
                money.MoneyDetailList.Clear();
                MoneyDet mdets1 = new MoneyDet();
                MoneyDet mdets2 = new MoneyDet();
                MoneyDet mdets3 = new MoneyDet();
                MoneyDet mdets4 = new MoneyDet();
                MoneyDet mdetsTax = null;
                MoneyDet mdetsDisc = null;
                MoneyDet mdetsInOut = new MoneyDet();
                MoneyDet mdetsInOut2 = new MoneyDet();
                // The tax and discount lines get their invoice id where they are created below.
                mdets1.invoiceId = mdets2.invoiceId = mdets3.invoiceId = mdets4.invoiceId = mdetsInOut.invoiceId = mdetsInOut2.invoiceId = form.invoice.InvoiceId;

                // Both start at the screen total times the rate, for example 200 at rate 2 gives
                // 400 on each. The branch below decides which of them are used and for which
                // account.
                mdets1.MoneyPos = double.Parse(form.txt_TAmount.Text) * ( form.Crr.CurrVal);
                mdets2.MoneyNeg = double.Parse(form.txt_TAmount.Text) * ( form.Crr.CurrVal );
                mdetsInOut.MoneyDetType = "dofaaAcc";
                mdetsInOut2.MoneyDetType = "dofaaBox";
                if (form.lbl_Project.Text != "")
                    money.MoneyPrjId = long.Parse(form.lbl_Project.Text);
                // Tax and discount lines are only created when nonzero, and are listed ahead of
                // the others. Their amounts are set later in each branch on the same objects
                // already in the list.
                if (discountValue != 0)
                {
                    mdetsDisc = new MoneyDet();
                    mdetsDisc.MoneyDetType = "6";
                    mdetsDisc.theAccountId = form.lbl_AccDisc.Text;
                    mdetsDisc.invoiceId = form.invoice.InvoiceId;
                    money.MoneyDetailList.Add(mdetsDisc);
                }
                if (taxValue != 0)
                {
                    mdetsTax = new MoneyDet();
                    mdetsTax.MoneyDetType = "5";
                    mdetsTax.theAccountId = form.lbl_AccTax.Text;
                    mdetsTax.invoiceId = form.invoice.InvoiceId;
                    money.MoneyDetailList.Add(mdetsTax);
                }

                // The Buy and ReturnSell types debit the account side. Sell, Machine and
                // ReturnBuy take the mirrored branch below.
                if (form.opType == OpType.Buy || form.opType == OpType.ReturnSell)
                {
                    if (form.opType == OpType.Buy)
                        money.MoneyType = MoneyType.Invoice_B.ToString();
                    if (form.opType == OpType.ReturnSell)
                        money.MoneyType = MoneyType.Invoice_RS.ToString();
                    mdets2.theAccountId = form.lbl_AccId.Text;
                    mdets2.MoneyDetType = "1";//يظبط نوع الحركة المالية الخاصه بنداء او المشتروات

                    money.MoneyDetailList.Add(mdets2);

                    // With STN, mdets1 becomes the cost line on the buy account: the label, or the
                    // user's default when empty. It is adjusted by rounded discount minus tax. For
                    // example, 400 with discount 10 and tax 15 at rate 1 gives 395. Matched item
                    // lines are then split off it.
                    if (GARDETIA.Classes.Database.GlobalVars.STN)
                    {
                        if (form.lbl_CostBuyId.Text == "")
                            mdets1.theAccountId = UserParameter.CurrentUser.DefBuyBox;
                        else
                            mdets1.theAccountId = form.lbl_CostBuyId.Text;
                        mdets1.MoneyDetType = "2";//يظبط نوع الحركة المالية الخاصه بسعر التكلفة
                        mdets1.MoneyPos += Math.Round((discountValue - taxValue), 2, MidpointRounding.AwayFromZero) * ( form.Crr.CurrVal);
                        money.MoneyDetailList.Add(mdets1);

                        string ItemString = "";
                        int accCount = 0;
                        for (int k = 0; k < form.invoice.InvoiceDetailList.Count; k++)
                        {
                            // Only details whose parent key appears in the accounts dictionary get
                            // a split line. The others stay inside mdets1's amount.
                            ItemString = Items.retreiveItemParent(form.invoice.InvoiceDetailList[k].theItemId);
                            if (dic.ContainsKey(ItemString))
                            {
                                accCount++;
                                ItemsMoneyAccounts mditem = dic[ItemString];
                                MoneyDet mdetsMAcc = (MoneyDet)mdets1.Clone();
                                mdetsMAcc.DetId = 0;
                                // A purchase posted against the user's default capital account
                                // uses FDefAccount. Other cases use the Buy or ReturnSell default
                                // account.
                                if (form.opType == OpType.Buy && form.lbl_AccId.Text == UserParameter.CurrentUser.DefCapitalAcc)
                                {
                                    mdetsMAcc.theAccountId = (mditem.FDefAccount);
                                }
                                else
                                {
                                    mdetsMAcc.theAccountId = (form.opType == OpType.Buy ? mditem.BDefAccount : mditem.RSDefAccount);
                                }
                                // The type "2" gains the running match count, so the split lines
                                // read "21", "22" and so on.
                                mdetsMAcc.MoneyDetType += accCount.ToString();
                                mdetsMAcc.MoneyPos = (form.invoice.InvoiceDetailList[k].Price * form.invoice.InvoiceDetailList[k].Quantity);
                                // The split amount is taken out of mdets1 even when its account
                                // turns out empty and no line is added below.
                                mdets1.MoneyPos -= mdetsMAcc.MoneyPos;
                                if (!string.IsNullOrWhiteSpace(mdetsMAcc.theAccountId))
                                {
                                    // When a line for the same account already exists, the amount
                                    // is added to the last such line instead of adding a duplicate
                                    // account line.
                                    if (money.MoneyDetailList.LastOrDefault(it => it.theAccountId == mdetsMAcc.theAccountId) != null)
                                        money.MoneyDetailList.LastOrDefault(it => it.theAccountId == mdetsMAcc.theAccountId).MoneyPos += mdetsMAcc.MoneyPos;
                                    else
                                        money.MoneyDetailList.Add(mdetsMAcc);
                                }
                            }
                        }
                    }
                    else if (GARDETIA.Classes.Database.GlobalVars.FIFO24 && !StaticVars.MStores)
                    {
                        // Without STN but with FIFO24 and a single store, the cost line goes to
                        // the store account instead.
                        mdets1.theAccountId = form.lbl_StoreAccId.Text;
                        mdets1.MoneyDetType = "2";//يظبط نوع الحركة المالية الخاصه بسعر التكلفة

                        mdets1.MoneyPos += Math.Round((discountValue - taxValue), 2, MidpointRounding.AwayFromZero) * ( form.Crr.CurrVal);
                        money.MoneyDetailList.Add(mdets1);
                    }
                    if (mdetsTax != null)
                        mdetsTax.MoneyPos = taxValue * ( form.Crr.CurrVal);
                    if (mdetsDisc != null)
                        mdetsDisc.MoneyNeg = Math.Round(discountValue, 2, MidpointRounding.AwayFromZero) * ( form.Crr.CurrVal);

                    if (!StaticVars.allowInOut)
                        if (mdetsInOut.MoneyPos != 0)
                        {
                            money.MoneyDetailList.Add(mdetsInOut);
                            money.MoneyDetailList.Add(mdetsInOut2);
                        }

                }
                else
                {
                    // Only these three types set MoneyType. Any other type keeps whatever
                    // MoneyType the money already had.
                    if (form.opType == OpType.Sell)
                    {
                        money.MoneyType = MoneyType.Invoice_S.ToString();

                    }
                    else if (form.opType == OpType.Machine)
                        money.MoneyType = MoneyType.Invoice_M.ToString();
                    else if (form.opType == OpType.ReturnBuy)
                        money.MoneyType = MoneyType.Invoice_RB.ToString();
                    // Here mdets1 holds the account's positive total, the mirror of the purchase
                    // branch's negative line.
                    mdets1.theAccountId = form.lbl_AccId.Text;
                    mdets1.MoneyDetType = "1";//يظبط نوع الحركة المالية الخاصه بنداء او المشتروات

                    money.MoneyDetailList.Add(mdets1);
                    if (mdetsTax != null)
                        mdetsTax.MoneyNeg = taxValue * ( form.Crr.CurrVal);
                    if (mdetsDisc != null)
                        mdetsDisc.MoneyPos = Math.Round(discountValue, 2, MidpointRounding.AwayFromZero) * ( form.Crr.CurrVal);

                    if (GARDETIA.Classes.Database.GlobalVars.FIFO24 && !StaticVars.MStores)
                    {
                        mdets2.theAccountId = form.lbl_StoreAccId.Text;
                        mdets2.MoneyDetType = "2";//يظبط نوع الحركة المالية الخاصه بسعر التكلفة
                        mdets2.MoneyNeg = (totCost * ( form.Crr.CurrVal));
                        money.MoneyDetailList.Add(mdets2);

                    }

                    if (form.lbl_SellIncomeAcc.Text == "")
                        mdets3.theAccountId = UserParameter.CurrentUser.DefSellBox;
                    else
                        mdets3.theAccountId = form.lbl_SellIncomeAcc.Text;

                    // Sales income starts at the negative total and is adjusted by rounded
                    // discount minus tax. For example, 400 with discount 10 and tax 15 at rate 1
                    // gives 395.
                    mdets3.MoneyNeg = double.Parse(form.txt_TAmount.Text) * ( form.Crr.CurrVal);
                    mdets3.MoneyDetType = "3";
                    mdets3.MoneyNeg += Math.Round(discountValue - taxValue, 2, MidpointRounding.AwayFromZero) * ( form.Crr.CurrVal);
                    money.MoneyDetailList.Add(mdets3);


                    if (GARDETIA.Classes.Database.GlobalVars.STN)
                    {
                        string ItemString = "";
                        int accCount = 0;
                        for (int k = 0; k < form.invoice.InvoiceDetailList.Count; k++)
                        {
                            ItemString = Items.retreiveItemParent(form.invoice.InvoiceDetailList[k].theItemId);
                            if (dic.ContainsKey(ItemString))
                            {
                                accCount++;
                                ItemsMoneyAccounts mditem = dic[ItemString];
                                MoneyDet mdetsMAcc = (MoneyDet)mdets3.Clone();
                                mdetsMAcc.DetId = 0;
                                mdetsMAcc.theAccountId = (form.opType == OpType.ReturnBuy ? mditem.RBDefAccount : mditem.SDefAccount);
                                mdetsMAcc.MoneyDetType += accCount.ToString();
                                // Absolute value is used, so return lines with negative quantities
                                // still reduce the income line rather than increase it.
                                mdetsMAcc.MoneyNeg = Math.Abs((form.invoice.InvoiceDetailList[k].Price * form.invoice.InvoiceDetailList[k].Quantity));
                                mdets3.MoneyNeg -= mdetsMAcc.MoneyNeg;
                                if (!string.IsNullOrWhiteSpace(mdetsMAcc.theAccountId))
                                {
                                    if (money.MoneyDetailList.LastOrDefault(it => it.theAccountId == mdetsMAcc.theAccountId) != null)
                                        money.MoneyDetailList.LastOrDefault(it => it.theAccountId == mdetsMAcc.theAccountId).MoneyNeg += mdetsMAcc.MoneyNeg;
                                    else
                                        money.MoneyDetailList.Add(mdetsMAcc);
                                }
                            }
                        }
                    }

                    // The buy account falls back to the user's default when the label is empty.
                    // The line is only added when FIFO24 is on.
                    if (form.lbl_CostBuyId.Text == "")
                        mdets4.theAccountId = UserParameter.CurrentUser.DefBuyBox;
                    else
                        mdets4.theAccountId = form.lbl_CostBuyId.Text;
                    if (GARDETIA.Classes.Database.GlobalVars.FIFO24)
                    {
                        mdets4.MoneyPos = (totCost * ( form.Crr.CurrVal));
                        mdets4.MoneyDetType = "4";
                        money.MoneyDetailList.Add(mdets4);

                    }


                    if (!StaticVars.allowInOut)

                        if (mdetsInOut.MoneyNeg != 0)
                        {
                            money.MoneyDetailList.Add(mdetsInOut);
                            money.MoneyDetailList.Add(mdetsInOut2);
                        }
                }
                StaticVars.LogStage(form, "End ", "PutMoneyData");
                return true;
            }
            catch (Exception ex)
            {
                // The error logging option is switched on before the message and stack trace are
                // logged. Only Add reports failure: other process types return true, so the save
                // carries on.
                StaticVars.ErrorLogOption = true;
                StaticVars.LogStage(form, "End ", $"PutMoneyData {Environment.NewLine}{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                if (form.ProcessType == ProcessType.Add)
                    return false;
                else
                    return true;

            }
        }

        /// <summary>
        /// Loads the status row for this invoice, or starts a new one when none exists. It marks
        /// the invoice Saved and resets the print status to None, then updates when the row has an
        /// Id and inserts otherwise.
        /// </summary>
        internal static async Task SaveInvoiceStatus(POSFORM form)
        {
            GARDETIA.Classes.InvoiceStatus status = await GARDETIA.Classes.InvoiceStatus.RetrieveInvoiceStatus(form.invoice.InvoiceId.ToString(), form.DB24.cmd24);
            if (status == null)
            {
                status = new GARDETIA.Classes.InvoiceStatus();
            }
            status.InvoiceId = form.invoice.InvoiceId;
            status.PrintStatus = PrintingStatus.None;
            status.InvStatus = GARDETIA.Global.Enums.InvoiceStatus.Saved;

            if (status.Id != 0)
                await status.Update(form.DB24.cmd24);
            else
                await status.Insert(form.DB24.cmd24);
        }
    }

}
