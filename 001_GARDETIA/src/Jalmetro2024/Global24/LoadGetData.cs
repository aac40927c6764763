using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GARDETIA.Jalmetro2024.Global24
{
    /// <summary>
    /// Fills a POS form: the record being edited (GetData), its header (LoadData), what every mode
    /// needs (LoadOthers) and the defaults of a new record (LoadDefaults).
    /// </summary>
    public static class LoadGetData
    {
        /// <summary>
        /// Reads the invoice (with its journal entry) or the order with this id.
        /// </summary>
        public static async Task GetData(POSFORM form, string id)
        {
            long Id = long.Parse(id);
            if (form.formType == FormType.Invoice)
            {
                form.invoice = Invoices.retreiveInvoice(Id, form.DB24.cmd24);
                if (Enum.TryParse(form.invoice.invoiceType, out OpType op))
                    form.opType = op;
                form.money = Money.getMoneyFromInvoiceId(Id, form.DB24.cmd24);
                form.oldInvoice = Invoices.CopyInvoice(form.invoice, true);
                form.order = Orders.orderFromInvoice(form.invoice, true);
            }
            else
            {
                form.order = Orders.retreiveOrder(Id, true, 0, form.DB24.cmd24);
            }
        }

        /// <summary>
        /// Shows the header of the loaded invoice or order. For an invoice the tax and discount are
        /// selected and taken back out of the line prices before the lines are built.
        /// </summary>
        public static async Task LoadData(POSFORM form)
        {
            bool savedInvoice = form.formType == FormType.Invoice && form.invoice != null && form.invoice.InvoiceId != 0;
            string accId = savedInvoice ? form.invoice.theAccountId : form.order?.theAccountId;

            // The text first: its searcher empties the id label whenever the text changes.
            form.txt_AccountString.Text = string.IsNullOrWhiteSpace(accId) ? "" : Accounts.RetreiveAccountString(accId, form.DB24.cmd24);
            form.lbl_AccId.Text = accId ?? "";

            if (savedInvoice)
            {
                form.txt_Date.Value = form.invoice.InvoiceDate;
                form.txt_Note.Text = form.invoice.InvoiceNote;
                form.txt_ManualId.Text = form.invoice.ManualId;
                if (form.invoice.theProjectId > 0)
                    SetProject(form, form.invoice.theProjectId.ToString());
                var det = form.invoice.InvoiceDetailList.FirstOrDefault();
                if (det != null && det.StoreId > 0)
                    SetStore(form, det.StoreId.ToString());

                await TaxDiscClass.LoadTaxesAndDiscountsData(form);
                form.order = Orders.orderFromInvoice(form.invoice, true);
            }
            else if (form.order != null)
            {
                if (form.order.OrderDate > DateTime.MinValue)
                    form.txt_Date.Value = form.order.OrderDate;
                form.txt_Note.Text = form.order.OrderNote;
            }
        }

        /// <summary>
        /// Runs in every mode after the record is loaded.
        /// </summary>
        public static async Task LoadOthers(POSFORM form)
        {
            form.invoiceCloseFun = new InvoiceCloseFun(form);
            await form.invoiceCloseFun.LoadInvoiceClosed();

            // An edited invoice had its tax and discount loaded with its header.
            if (form.ProcessType != ProcessType.Edit)
                await TaxDiscClass.LoadTaxesAndDiscountsData(form);
        }

        /// <summary>
        /// A new record: today, no account, and the current user's store, project, currency and
        /// default accounts.
        /// </summary>
        public static void LoadDefaults(POSFORM form)
        {
            var user = UserParameter.CurrentUser;
            form.txt_Date.Value = DateTime.Now;
            form.lbl_AccId.Text = "";
            form.txt_AccountString.Text = "";
            form.txt_Note.Text = "";
            form.txt_ManualId.Text = "";
            if (user == null) return;

            SetStore(form, user.DefStore);
            SetProject(form, user.DefProject);

            if (!string.IsNullOrWhiteSpace(user.DefCurrency))
            {
                form.lbl_Curr1.Text = user.DefCurrency;
                form.Crr.retreiveCurrency(long.Parse(user.DefCurrency), form.DB24.cmd24);
                form.txt_Curr1.Text = form.Crr.CurrString;
                form.txt_Curr2.Text = form.Crr.CurrVal.ToString();
            }

            SetAccount(form.lbl_CostBuyId, form.txt_CostAcc, user.DefBuyBox, form);
            SetAccount(form.lbl_SellIncomeAcc, form.txt_SellIncomeAcc, user.DefSellBox, form);
        }

        static void SetStore(POSFORM form, string storeId)
        {
            if (string.IsNullOrWhiteSpace(storeId)) return;
            var store = Stores.retreiveStore(long.Parse(storeId), form.DB24.cmd24);
            if (store != null)
                form.txt_StoreStr.Text = store.StoreString;
            form.lbl_StoreId.Text = storeId;
            if (store == null) return;
            // The store's accounts as the print service posts them: FDefAccount the stock,
            // DefAccount buy, SDefAccount sell, RSDefAccount and RBDefAccount the returns.
            SetAccount(form.lbl_StoreAccId, form.txt_StoreAcc, store.FDefAccount, form);
            SetAccount(form.lbl_BuyAccId, form.txt_BuyAccount, store.DefAccount, form);
            SetAccount(form.lbl_SellAccId, form.txt_SellAcc, store.SDefAccount, form);
            SetAccount(form.lbl_RSellAccId, form.txt_RSellAccount, store.RSDefAccount, form);
            SetAccount(form.lbl_RBuyAccId, form.txt_RBuyAcc, store.RBDefAccount, form);
        }

        static void SetProject(POSFORM form, string projectId)
        {
            if (string.IsNullOrWhiteSpace(projectId)) return;
            form.txt_Project.Text = Projects.retreiveProjectString(projectId);
            form.lbl_Project.Text = projectId;
        }

        static void SetAccount(System.Windows.Forms.Label lbl, System.Windows.Forms.TextBox txt, string accId, POSFORM form)
        {
            if (string.IsNullOrWhiteSpace(accId)) return;
            txt.Text = Accounts.RetreiveAccountString(accId, form.DB24.cmd24);
            lbl.Text = accId;
        }
    }
}
