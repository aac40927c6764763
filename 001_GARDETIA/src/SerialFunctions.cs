/*
 * Validates serial numbers and dated batches on an invoice form. CheckSerialQuantity returns an
 * error message, or an empty string when the serial passes. It checks duplicates within the
 * invoice, then checks by direction that an incoming serial is not on another invoice or that an
 * outgoing one is available. CheckSerialDateQuantity compares date-tracked quantities with
 * ItemDate stock, reporting through Messages and form.isError rather than a return value.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Jalmetro2024.Global24;
using Global24 = GARDETIA.Jalmetro2024.Global24;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GARDETIA
{
    public class SerialFunctions
    {
        public static async Task<string> CheckSerialQuantity(POSFORM form, string ItemId, string ItemString, string SerialStr, List<string> listItemSerial, string count)
        {
            // Non-invoice forms and blank serials pass with an empty string.
            if (form.formType != FormType.Invoice || string.IsNullOrWhiteSpace(SerialStr)) return "";
            // Buy and ReturnSell bring serials in; every other operation type is treated as taking
            // them out.
            bool buy = form.opType == Jalmetro2024.Global24.OpType.Buy || form.opType == Jalmetro2024.Global24.OpType.ReturnSell;
            // Both duplicate checks run before any database lookup: first against the supplied
            // list, then against the serials the item scroller returns for count.
            if (listItemSerial.FirstOrDefault(it => it == SerialStr) != null)
                return "يوجد سيريال مكرر في الفاتورة لصنف (" + ItemString + ")";
            var serials = await form.ItemVScroll.getListSerials(count);
            if (serials.Contains(SerialStr))
                return "يوجد سيريال مكرر في الفاتورة لصنف (" + ItemString + ")";
            if (buy)
            {
                // Passes the operation type and the current invoice id, or an empty string when
                // there is no invoice.
                if (ItemSerialNew.CheckIFExist( ItemId, SerialStr, form.opType.ToString(), form.invoice != null ? form.invoice.InvoiceId.ToString() : "", "", form.DB24.cmd24))
                    return "تم إضافة هذا السيريال في فاتورة أخرى لصنف ( " + ItemString + " )";
            }
            else
            {
                ItemSerialNew item;
                // Uses the trimmed serial and the invoice id, or 0 for a new invoice; a null
                // result means not available.
                if (form.invoice != null && form.invoice.InvoiceId > 0)
                    item = ItemSerialNew.GetItemserialAvailable(SerialStr.Trim(), form.invoice.InvoiceId, form.DB24.cmd24);
                else
                    item = ItemSerialNew.GetItemserialAvailable(SerialStr.Trim(), 0, form.DB24.cmd24);
                if (item == null)
                    return "السيريال " + SerialStr + " غير متوفر لصنف ( " + ItemString + " )";
            }
            return "";
        }
        public static void CheckSerialDateQuantity(POSFORM form)
        {
            // By precedence this reads A || (B && C && D). It returns when there is no invoice, or
            // when an old invoice exists and neither invoice has a date-tracked line. With no old
            // invoice the checks run anyway.
            if (form.invoice == null || form.invoice.InvoiceDetailList.FirstOrDefault(it => form.Ctx.ItemIdType[it.theItemId].IDate == Enums.IDate.Date) == null
                    && form.oldInvoice != null && form.oldInvoice.InvoiceDetailList.FirstOrDefault(it => form.Ctx.ItemIdType[it.theItemId].IDate == Enums.IDate.Date) == null) // إذا لا توجد أصناف تحتوى على حركة
                return;
            Global24.StaticVars.LogStage(form, "Start ", "CheckSerialQuantityDate");
            try
            {
                // Keys on item id and SPCol7, the batch date text, and sums absolute quantities,
                // so a line of -3 counts as 3.
                var groupedByItemIdDate = form.invoice.InvoiceDetailList.Where(h => form.Ctx.ItemIdType[h.theItemId].IDate == Enums.IDate.Date).GroupBy(s => new { s.theItemId, s.SPCol7, }) // نجمع الأصناف حسب التاريخ
                    .Select(g => new
                    {
                        itemid = g.Key.theItemId,
                        date = g.Key.SPCol7,
                        totqnt = g.Sum(x => Math.Abs(x.Quantity))
                    }).ToList();
                // For outgoing operations, matching stock rows must cover each item/date total.
                // The first shortfall shows a message, sets isError and returns, skipping the End
                // log.
                if (form.opType == Jalmetro2024.Global24.OpType.Sell || form.opType == Jalmetro2024.Global24.OpType.ReturnBuy)
                    foreach (var item in groupedByItemIdDate)
                    {
                        double totqnt = item.totqnt;
                        string itemid = item.itemid;
                        DataTable dataTable = ItemDate.GetAvailableItemDate(itemid, form.invoice != null ? form.invoice.InvoiceId.ToString() : "", form.DB24.cmd24);
                        double avqnt = 0;
                        // Column 1 is compared with the date and column 0 is parsed for quantity.
                        // Unsplittable text comes back whole, and double.Parse then throws into
                        // the catch.
                        foreach (DataRow dr in dataTable.Rows)
                            if (dr[1].ToString().Equals(item.date))
                                avqnt += double.Parse(GetDateQuantity(dr[0].ToString()));
                        if (avqnt < totqnt)
                        {
                            Global24.Messages.Show(form, "لا توجد كميات كافية من الصنف بتاريخ (" + Items.retreiveItemString(item.itemid) + " " + item.date + ")", true);
                            form.isError = true;
                            return;
                        }
                    }
                else
                {
                    // Other operations only recheck edits, so a new invoice has nothing to
                    // compare.
                    if (form.oldInvoice == null) return;
                    var olditems = form.oldInvoice.InvoiceDetailList.Where(h => form.Ctx.ItemIdType[h.theItemId].IDate == Enums.IDate.Date)
                        .GroupBy(s => new { s.theItemId, s.SPCol7 }).Select(g => new { itemid = g.Key.theItemId, date = g.Key.SPCol7, totqnt = g.Sum(x => Math.Abs(x.Quantity)) });
                    foreach (var olditm in olditems)
                    {
                        double avilqnt = ItemDate.getInvItemDetUsed(olditm.itemid, olditm.date, form.DB24.cmd24); // الكمية الموجودة في الدفعة
                        var curritm = groupedByItemIdDate.FirstOrDefault(it => it.itemid == olditm.itemid && it.date == olditm.date);
                        double curqnt = curritm != null ? curritm.totqnt : 0; // الكمية التى يريد المستخدم سحبها
                        // Removing old quantity must not exceed what the batch holds: old 10, new
                        // 4 and 5 held gives 6 > 5, an error.
                        if ((olditm.totqnt - curqnt) > avilqnt)
                        {
                            Global24.Messages.ShowError(form, "قد تصبح الكمية سالبة للصنف بتاريخ ( " + Items.retreiveItemString(olditm.itemid) + " " + olditm.date + ")", true);
                            form.isError = true;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and flagged, but execution still reaches the End log.
                Global24.Messages.ShowError(form, ex.Message, true);
                form.isError = true;
            }
            Global24.StaticVars.LogStage(form, "End ", "CheckSerialQuantityDate");
        }
        /// <summary>
        /// Returns the text after the first three-space run with parentheses removed, e.g. "Box
        /// (12)" gives "12". Without such a run the swallowed exception leaves the input unchanged.
        /// </summary>
        private static string GetDateQuantity(string s)
        {
            try
            {
                s = s.Split(new string[] { "   " }, StringSplitOptions.None)[1];
                if (!string.IsNullOrWhiteSpace(s))
                {
                    s = s.Replace('(', ' ');
                    s = s.Replace(')', ' ');
                    s = s.Trim();
                }
            }
            catch { }
            return s;
        }
    }
}
