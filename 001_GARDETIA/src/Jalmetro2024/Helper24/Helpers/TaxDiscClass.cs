/*
 * Fills the tax and discount pickers of an invoice form and works out tax and discount amounts
 * from the chosen entries and their text boxes. The data sources must be loaded first, since every
 * other step casts the list or the selected item back to Taxes or Discounts. LoadTaxes and
 * LoadDiscounts then copy the selection's account, title and value into the form. For saving,
 * AddToInvoiceDet takes amounts from the lines' total and scales line prices for ItemCostExclusive
 * entries, and LoadTaxAndDiscountFromInvoice scales them the other way when an invoice is opened
 * for editing.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using static GARDETIA.Classes.Discounts;
using static GARDETIA.Classes.Taxes;


namespace GARDETIA.Jalmetro2024.Helper24.Helpers
{
    class TaxDiscClass
    {
        /// <summary>
        /// The tax list is bound before the discount list. The finally block rearranges the footer
        /// even after an early return or a swallowed exception.
        /// </summary>
        public static async Task LoadTaxesAndDiscDataSource(POSFORM form)
        {
            try
            {
                if (form.formType != FormType.Invoice)
                    return;

                await LoadTaxesDataSource(form);
                await LoadDiscountsDataSource(form);

                return;
            }
            catch
            {
                return;
            }
            finally
            {
                StyleAndDefault.FooterArrangeSummation(form);
            }
        }

        public static async Task LoadTaxesAndDiscountsData(POSFORM form)
        {
            try
            {
                if (form.formType != FormType.Invoice)
                    return;


                // When editing, the pickers are first moved to the invoice's saved tax and
                // discount, so the LoadTaxes and LoadDiscounts calls below read those entries. A
                // null DataSource makes FirstOrDefault throw, and the catch swallows it.
                if(form.ProcessType == Global24.ProcessType.Edit )
                {
                    if (form.invoice.TaxId > 0)
                    {
                        var allTaxes = (List<Taxes>)form.cmb_TaxType.DataSource;
                        form.cmb_TaxType.SelectedItem = allTaxes.FirstOrDefault(it => it.TaxId == form.invoice.TaxId);
                    }
                    if (form.invoice.DiscountId > 0)
                    {
                        var allDiscount = (List<Discounts>)form.cmb_DiscType.DataSource;
                        form.cmb_DiscType.SelectedItem = allDiscount.FirstOrDefault(it => it.DiscountId == form.invoice.DiscountId);
                    }
                }

                await LoadTaxes(form);
                await LoadDiscounts(form);


                // LoadDiscounts has just replaced txt_DiscValue with the discount's default, so
                // the invoice's saved discount value is put back before the amounts are worked out
                // from it.
                if (form.ProcessType == Global24.ProcessType.Edit && form.invoice.DiscountId > 0)
                {
                    form.txt_DiscValue.Text = form.invoice.DiscountValue;
                    await LoadTaxAndDiscountFromInvoice(form);
                }

                return;
            }
            catch(Exception e) 
            {
                return;
            }
            finally
            {
                StyleAndDefault.FooterArrangeSummation(form);
            }
        }

        static async Task LoadTaxAndDiscountFromInvoice(POSFORM form)
        {
            if (form.formType != FormType.Invoice)
                return;

            // Empty texts become 0.0 so that the parses below see a number.
            form.txt_TaxValue.Text = form.txt_TaxValue.Text == "" ? "0.0" : form.txt_TaxValue.Text;
            form.txt_DiscValue.Text = form.txt_DiscValue.Text == "" ? "0.0" : form.txt_DiscValue.Text;

            double taxValue, discountValue, originlInvValue;
            Discounts _discount = (Discounts)form.cmb_DiscType.SelectedValue;
            Taxes _taxes = (Taxes)form.cmb_TaxType.SelectedValue;

            // A plain number is the tax amount itself, while a percentage is taken as already
            // included in totValue. Example: totValue 115 and "15%" give 115 - 11500/115 = 15, and
            // totValue drops to 100.
            if (!double.TryParse(form.txt_TaxValue.Text, out taxValue))
            {
                taxValue = form.invoice.totValue - (form.invoice.totValue * 100) / (100 + double.Parse(form.txt_TaxValue.Text.Replace("%", "").Trim()));

            }
            form.invoice.totValue -= taxValue;

            try
            {
                // A plain number is the discount amount, while a percentage is taken as already
                // removed from the tax-free total. Example: totValue 90 and "10%" give 9000/90 -
                // 90 = 10. totValue itself is not reduced by the discount.
                if (!double.TryParse(form.txt_DiscValue.Text, out discountValue))
                {
                    discountValue = (form.invoice.totValue * 100) / (100 - double.Parse(form.txt_DiscValue.Text.Replace("%", "").Trim())) - form.invoice.totValue;

                }
            }
            catch
            {
                // A text that cannot be read either way is replaced by 0, so the discount becomes
                // 0.
                form.txt_DiscValue.Text = "0";
                if (!double.TryParse(form.txt_DiscValue.Text, out discountValue))
                {
                    discountValue = (form.invoice.totValue * 100) / (100 - double.Parse(form.txt_DiscValue.Text.Replace("%", "").Trim())) - form.invoice.totValue;

                }
            }

            double Ratio = 0;
            double totValueBef = 0;
            // totValueBef adds the tax back and originlInvValue is the tax-free total, so prices
            // are scaled down by their ratio. Example: 100 and tax 15 give 100/115. A non-positive
            // taxed total sets the ratio to 0, and every price becomes 0.
            if (form.invoice.TaxId > 0 && _taxes.TaxType == Taxes.Type.ItemCostExclusive) // if item price tax not covert item price to included price
            {
                totValueBef = form.invoice.totValue + taxValue;
                originlInvValue = totValueBef - taxValue;
                if (totValueBef <= 0)
                    Ratio = 0;
                else
                    Ratio = originlInvValue / totValueBef;
                foreach (var invitem in form.invoice.InvoiceDetailList)
                {
                    invitem.Price *= Ratio;
                }
            }

            // Prices are scaled up by the discounted-back total over the current one. Example:
            // totValue 90 and discount 10 give 100/90. The tax branch above tests the invoice's
            // TaxId, while this one tests the selected discount's id.
            if (_discount.DiscountId > 0 && _discount.DiscountType == Discounts.Type.ItemCostExclusive) // if item price tax not covert item price to included price
            {
                totValueBef = form.invoice.totValue;
                originlInvValue = totValueBef + discountValue;
                if (totValueBef <= 0)
                    Ratio = 0;
                else
                    Ratio = originlInvValue / totValueBef;
                foreach (var invitem in form.invoice.InvoiceDetailList)
                {
                    invitem.Price *= Ratio;
                }
            }
        }

        static async Task LoadTaxesDataSource(POSFORM form)
        {
            // DisplayMember only picks the text shown; the bound items stay Taxes objects, which
            // the other methods cast back.
            form.cmb_TaxType.DataSource = Taxes.AllTaxes(true, form.DB24.cmd24);
            form.cmb_TaxType.DisplayMember = "TaxString";
        }

        public static async Task LoadTaxes(POSFORM form)
        {
            // A TaxId of -1 marks the no-tax entry. Its account text and title are cleared, but
            // its account id and TaxValue are still copied into the form.
            Taxes _taxes = (Taxes)form.cmb_TaxType.SelectedValue;

            form.lbl_AccTax.Text = _taxes.AccountId;

            if (_taxes.TaxId != -1)
                form.txt_TaxAcc.Text = Accounts.RetreiveAccountString(_taxes.AccountId, form.DB24.cmd24);
            else
                form.txt_TaxAcc.Text = "";

            if (_taxes.TaxId != -1)
                form.L_TaxTitle.Text = _taxes.TaxType.ToString().getLangStr();
            else
                form.L_TaxTitle.Text = "";
            form.txt_TaxValue.Text = _taxes.TaxValue.ToString();
        }

        static async Task LoadDiscountsDataSource(POSFORM form)
        {
            form.cmb_DiscType.DataSource = Discounts.AllDiscounts(true, form.DB24.cmd24);
            form.cmb_DiscType.DisplayMember = "DiscountString";
        }

        public static async Task LoadDiscounts(POSFORM form)
        {
            Discounts _discount = (Discounts)form.cmb_DiscType.SelectedValue;

            // Sales and sale returns post the discount to the sell account, and every other
            // operation type posts it to the buy account.
            if (form.opType == OpType.Sell || form.opType == OpType.ReturnSell)
                form.lbl_AccDisc.Text = _discount.SellAccountId;
            else
                form.lbl_AccDisc.Text = _discount.BuyAccountId;

            if (_discount.DiscountId != -1)
                form.txt_DiscAcc.Text = Accounts.RetreiveAccountString(form.lbl_AccDisc.Text, form.DB24.cmd24);
            else
                form.txt_DiscAcc.Text = "";

            if (_discount.DiscountId != -1)
                form.L_DiscTitle.Text = _discount.DiscountType.ToString().getLangStr();
            else
                form.L_DiscTitle.Text = "";
            form.txt_DiscValue.Text = _discount.DiscountValue.ToString();

            // A percentage discount is fixed by its entry, so the text box is locked; a plain
            // amount can be edited.
            if (_discount.DiscountValue.Contains("%"))
                form.txt_DiscValue.ReadOnly = true;
            else
                form.txt_DiscValue.ReadOnly = false;
        }

        /// <summary>
        /// Works out form.taxValue and form.discountValue from the lines' total (the discount is
        /// taken from it, the tax is added to what remains) and shows the net in txt_TAmount.
        /// </summary>
        public static async Task CalculateTaxDiscount(POSFORM form)
        {
            if (form.formType != FormType.Invoice || form.ItemVScroll == null)
                return;
            // The results go straight into the form's taxValue and discountValue fields. If the
            // texts cannot be read, both become 0 and the net equals the lines' total. Example:
            // total 200, discount "10%" and tax "15%" give 20 and 27, shown as 207.00.
            double total = await form.ItemVScroll.getTotal();
            try
            {
                TaxAndDiscount(form, total, out form.taxValue, out form.discountValue);
            }
            catch
            {
                form.taxValue = form.discountValue = 0;
            }
            form.txt_TAmount.Text = (total - form.discountValue + form.taxValue).ToString("0.00");
        }

        /// <summary>
        /// Works out the chosen tax and discount for the invoice being saved, whose totValue already
        /// holds the net shown in txt_TAmount: the discount (a value, or "n%" of the lines' total)
        /// and the tax (a value, or "n%" of what remains), and a tax or discount of type
        /// ItemCostExclusive is folded into the line prices, the reverse of
        /// LoadTaxAndDiscountFromInvoice. False when a value cannot be read.
        /// </summary>
        public static bool AddToInvoiceDet(POSFORM form, out double taxValue, out double discountValue)
        {
            taxValue = 0;
            discountValue = 0;
            if (form.formType != FormType.Invoice)
                return true;
            try
            {
                // The lines' total is awaited synchronously, since an async method cannot have out
                // parameters.
                double linesTotal = form.ItemVScroll.getTotal().GetAwaiter().GetResult();
                TaxAndDiscount(form, linesTotal, out taxValue, out discountValue);

                double afterDiscount = linesTotal - discountValue;

                Discounts _discount = (Discounts)form.cmb_DiscType.SelectedValue;
                if (_discount != null && _discount.DiscountId > 0 && _discount.DiscountType == Discounts.Type.ItemCostExclusive && linesTotal > 0)
                {
                    double Ratio = afterDiscount / linesTotal;
                    foreach (var invitem in form.invoice.InvoiceDetailList)
                        invitem.Price *= Ratio;
                }

                Taxes _taxes = (Taxes)form.cmb_TaxType.SelectedValue;
                if (form.invoice.TaxId > 0 && _taxes != null && _taxes.TaxType == Taxes.Type.ItemCostExclusive && afterDiscount > 0)
                {
                    double Ratio = (afterDiscount + taxValue) / afterDiscount;
                    foreach (var invitem in form.invoice.InvoiceDetailList)
                        invitem.Price *= Ratio;
                }
                return true;
            }
            catch
            {
                // Any failure, including a text that is neither a number nor a percentage, resets
                // both amounts and reports false.
                taxValue = discountValue = 0;
                return false;
            }
        }

        /// <summary>
        /// Discount of the total, then tax of the total less the discount; none chosen gives 0.
        /// </summary>
        static void TaxAndDiscount(POSFORM form, double total, out double taxValue, out double discountValue)
        {
            Discounts _discount = (Discounts)form.cmb_DiscType.SelectedValue;
            Taxes _taxes = (Taxes)form.cmb_TaxType.SelectedValue;

            // The -1 no-selection entries fail the id check and give 0. The tax base is the total
            // less the discount, so a percentage tax is never charged on the discounted part.
            discountValue = _discount != null && _discount.DiscountId > 0 ? ValueOrPercent(form.txt_DiscValue.Text, total) : 0;
            taxValue = _taxes != null && _taxes.TaxId > 0 ? ValueOrPercent(form.txt_TaxValue.Text, total - discountValue) : 0;
        }

        /// <summary>
        /// "12.5" is 12.5; "10%" is 10 percent of the base; empty is 0.
        /// </summary>
        static double ValueOrPercent(string text, double baseValue)
        {
            // A null text counts as empty. Parsing uses the current culture. Otherwise every % is
            // removed and the rest must parse; text such as "abc" makes double.Parse throw
            // FormatException, which the callers catch.
            text = (text ?? "").Trim();
            if (text == "") return 0;
            if (double.TryParse(text, out double value)) return value;
            return baseValue * double.Parse(text.Replace("%", "").Trim()) / 100;
        }
    }
}
