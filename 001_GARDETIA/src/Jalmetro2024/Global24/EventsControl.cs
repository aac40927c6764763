using GARDETIA.Classes;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using ItemSearcher;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Global24
{
    /// <summary>
    /// Wires the header of a POS form: the chosen account, the barcode box, tax and discount. The
    /// static handlers take the header item search's picks into the item lines.
    /// </summary>
    public class EventsControl
    {
        readonly POSFORM form;

        public EventsControl(POSFORM form)
        {
            this.form = form;

            form.lbl_AccId.TextChanged += Lbl_AccId_TextChanged;
            Lbl_AccId_TextChanged(null, null);

            form.lblBarCodeItemId.TextChanged += async (s, e) => await BarcodeSearcher.lblBarCodeItemId_TextChanged(form);

            form.cmb_TaxType.SelectedIndexChanged += async (s, e) =>
            {
                if (form.cmb_TaxType.SelectedValue == null) return;
                await TaxDiscClass.LoadTaxes(form);
                await TaxDiscClass.CalculateTaxDiscount(form);
            };
            form.cmb_DiscType.SelectedIndexChanged += async (s, e) =>
            {
                if (form.cmb_DiscType.SelectedValue == null) return;
                await TaxDiscClass.LoadDiscounts(form);
                await TaxDiscClass.CalculateTaxDiscount(form);
            };
            form.txt_DiscValue.TextChanged += async (s, e) => await TaxDiscClass.CalculateTaxDiscount(form);
        }

        /// <summary>
        /// The chosen account's price list prices the lines added after it.
        /// </summary>
        void Lbl_AccId_TextChanged(object sender, EventArgs e)
        {
            form.isWarning = true;
            var acc = string.IsNullOrWhiteSpace(form.lbl_AccId.Text) ? null
                : Accounts.staticRetreiveAccount("AccountId", form.lbl_AccId.Text, form.DB24.cmd24);
            StaticVars.Acc = acc ?? new Accounts(false);
        }

        /// <summary>
        /// An item picked or scanned in the header search goes into the lines: a weight barcode
        /// brings its weight as the quantity, anything else one unit of the picked unit.
        /// </summary>
        public static async void _search_ItemSelected(object sender, ItemSelectedEventArgs args, POSFORM form, bool isFirst = true)
        {
            if (args?.Item == null || form.ItemVScroll == null) return;
            form.isWarning = true;

            var item = args.Item;
            var unit = item.ResultUnit >= 0 && item.ResultUnit < item.Units.Count ? item.Units[item.ResultUnit] : item.Units.FirstOrDefault();
            double quantity = 1;
            if (args.IsWeightBarcode)
                quantity = args.WeightData.Quantity != 0 ? args.WeightData.Quantity : args.WeightData.CalculatedQuantity;

            await form.ItemVScroll.FindInsert(item.ItemId, unit?.Name ?? "", "", "", "", addFromSearchList: true, addType: quantity);
        }

        /// <summary>
        /// Plus and minus in the header search change the quantity of the current line.
        /// </summary>
        public static async void _searcher_KeyDown(object sender, KeyEventArgs e, POSFORM form)
        {
            if (form.ItemVScroll == null) return;
            form.isWarning = true;
            await BarcodeSearcher.EditQuantity(form, e);
        }
    }
}
