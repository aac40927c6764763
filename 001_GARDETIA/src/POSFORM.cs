/*
 * A point-of-sale screen that loads, edits and saves an invoice or an order. The constructor opens
 * the DB24 connection and shows the loading panel. The first paint of PP then starts StartForm and
 * builds the POS button grid. StartForm loads tax and discount sources and any saved or split
 * data, and StartPPaint then builds the item scroller, computes the total, hides the loading panel
 * and sets focus. Every save goes through PerformSave, guarded by OperationRunning, which runs
 * PreSaveChecking, serializes, saves by form type and switches the form to Edit mode; isError,
 * isWarning, order and ItemVScroll are the state these steps share.
 */
using GARDETIA.Jalmetro2024;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Jalmetro2024.Scroller;
using GARDETIA.Style;
using System.Drawing;
using System.Runtime.InteropServices;
using static GARDETIA.Classes.POSButtons;
using Global24 = GARDETIA.Jalmetro2024.Global24;
using Helper24 = GARDETIA.Jalmetro2024.Helper24;
using Helpers = GARDETIA.Jalmetro2024.Helper24.Helpers;

namespace GARDETIA
{
    public partial class POSFORM : Form, IMessageFilter
    {
        /// <summary>
        /// Operation kind (buy, sell, sell return, buy return) that PreSaveChecking uses to decide
        /// which account label must be filled; OpenNew passes it back to SetFormType.
        /// </summary>
        public Global24.OpType opType;
        /// <summary>
        /// Add by default. StartForm loads saved data only when this is Edit, and after a
        /// successful save PerformSave passes Edit to SetFormType.
        /// </summary>
        public Global24.ProcessType ProcessType = Global24.ProcessType.Add;
        public bool IsLastPrice { get; set; }
        /// <summary>
        /// Chooses the save path in PerformSave (Invoice or Order); ArchiveOrder disables the form
        /// in initScroller and makes PerformSave return false at once.
        /// </summary>
        public Global24.FormType formType = Global24.FormType.Order;
        /// <summary>
        /// Record id from the constructor, handed to StartForm once on the first paint.
        /// </summary>
        private string Id = "";
        /// <summary>
        /// Per-form context that OpenNew resets when a blank screen is started.
        /// </summary>
        public Global24.FormContext Ctx { get; } = new Global24.FormContext();
        /// <summary>
        /// Cleared with oldInvoice and order by OpenNew; passed to the image controller when images
        /// are read or uploaded.
        /// </summary>
        public Classes.Invoices invoice;
        public Classes.Invoices oldInvoice;
        public Classes.Money money;
        /// <summary>
        /// Rows loaded into the scroller by initScroller. PerformSave reads order.OrderDetailList
        /// after a successful save for both invoices and orders, so it must be set by then.
        /// </summary>
        public Classes.Orders order;
        public ItemSearcher.ItemSearchBox _search { get; set; } = null;
        public Style.TabControl PTab = new Style.TabControl();
        public Classes.Currency Crr = new Classes.Currency();
        public Helpers.InvoiceCloseFun invoiceCloseFun;
        public Classes.A_Searcher AddByBarCodeSearcher;
        /// <summary>
        /// Created once in initScroller. While it is null, UpdateTAmount does nothing.
        /// </summary>
        public VerticalNewScroller ItemVScroll;
        public Global.Image_Functions imageController;
        public string SerializerFileName;
        /// <summary>
        /// Cleared at the start of PerformSave and set by any failed pre-save check or caught
        /// exception; the SAVE button and SaveAndOpen read it after PerformSave returns.
        /// </summary>
        public bool isError;
        /// <summary>
        /// Set to true whenever POS buttons change the item rows, and cleared after PerformSave
        /// finishes without an exception.
        /// </summary>
        public bool isWarning;
        /// <summary>
        /// taxValue and discountValue are both reset to zero before each save.
        /// </summary>
        public double taxValue;
        public double discountValue;
        public double totalCost;
        public bool StopEditingInProduction;
        /// <summary>
        /// Created lazily on the first click of a container-type item button, then reused so its
        /// event handlers are attached only once.
        /// </summary>
        private ItemsListPanel _itemsListPanel;
        /// <summary>
        /// Connection opened in the constructor; its cmd24 is shared by the currency lookup, the
        /// items panel and unit-equivalent lookups.
        /// </summary>
        public DBHelper24 DB24 = new DBHelper24();
        /// <summary>
        /// Makes PP_Paint run the startup sequence only on the first paint.
        /// </summary>
        public bool FirstTime = true;
        /// <summary>
        /// When not blank, StartPPaint scrolls to this item after loading and then clears it, so
        /// this happens only once.
        /// </summary>
        private string FindItemId = "";
        /// <summary>
        /// formType, opType and ProcessType are passed to SetFormType here, while loading itself
        /// waits for the first paint.
        /// </summary>
        public POSFORM(string id, Global24.FormType formType = Global24.FormType.Invoice, Global24.OpType opType = Global24.OpType.Buy, Global24.ProcessType ProcessType = GARDETIA.Jalmetro2024.Global24.ProcessType.Add, bool Barcode = false, string FindItemId = "")
        {
            // Has to come first, because every later call reaches the designer controls.
            InitializeComponent();
            Id = id;
            this.FindItemId = FindItemId;
            Global24.StyleAndDefault.PanelWidth(this);

            // Ties the two list views and the add and delete buttons to one image controller,
            // which is later used to read and upload attachments.
            imageController = new Global.Image_Functions(lvImages, lv_files, btn_AddImage, btnDeleteSelectedImage);
            Global24.StaticVars.InitializeVar();//Must be called

            //Changing Control Texts
            Global24.StaticVars.TranslateGUI(PP);

            //Start Database Connection
            DB24.OpenConnection();

            Global24.StyleAndDefault.PaintPanels(this);

            // The trailing true argument is the same LoadDef flag that PerformSave passes by name
            // after a save; OpenNew passes false.
            Global24.StyleAndDefault.SetFormType(this, formType, opType, ProcessType, true);

            //Loading View
            PLoading.BringToFront();
            // The loading panel covers the form until StartPPaint hides it at the end of startup.
            PLoading.Visible = true;

        }

        /// <summary>
        /// Builds the item scroller only once and loads the current order's rows into it. Archive
        /// orders are then disabled, whether or not the scroller was just created. StartPPaint
        /// awaits this after all data has loaded.
        /// </summary>
        public async Task initScroller()
        {
            if (ItemVScroll == null)
            {
                ItemVScroll = new VerticalNewScroller(this, Scroll_U, Scroll_D, "Orders24", this, true);
                // Loads whatever order holds at this point; it stays null for a new form that is
                // not based on a split order.
                await ItemVScroll.LoadData(this.order);
            }

            if (this.formType == FormType.ArchiveOrder)
            {
                Helper24.Helper.DisableForm(this);
            }

        }

        #region Main

        /// <summary>
        /// Steps run in order, each awaited: tax and discount sources, then saved or split data,
        /// then the remaining lookups, then the title and event wiring, and only then the visual
        /// setup in StartPPaint.
        /// </summary>
        private async void StartForm(string id)
        {
            await Helpers.TaxDiscClass.LoadTaxesAndDiscDataSource(this);

            // In Edit mode, GetData fetches the record by id before LoadData fills the controls
            // from it.
            if (ProcessType == Global24.ProcessType.Edit)
            {
                await Global24.LoadGetData.GetData(this, id);
                await Global24.LoadGetData.LoadData(this);

                //It has to be after LoadData, to know invoice type
                imageController.getImagesFromServer((this.formType == Global24.FormType.Invoice), invoice, order);
            }
            else if (Global.HelperVars._OrderSplited != null)
            {
                //After Order is splitted
                order = Classes.Orders.orderFromorder(Global.HelperVars._OrderSplited);
                // A split order is copied into order and loaded like saved data. A plain Add with
                // no split order skips loading entirely.
                await Global24.LoadGetData.LoadData(this);
            }

            // Runs in every case, after any saved or split data.
            await Global24.LoadGetData.LoadOthers(this);

            Global24.StyleAndDefault.SetTitle(this);

            new Global24.EventsControl(this);

            //StartPPaint
            StartPPaint();

        }

        /// <summary>
        /// Runs after StartForm has loaded data. Tabs, header and closed-invoice styling come
        /// first, then the scroller, the total and the searchers, and only then is the loading
        /// panel hidden.
        /// </summary>
        private async void StartPPaint()
        {
            Global24.StyleAndDefault.AddTabs(this);

            //Arrange header
            Global24.StyleAndDefault.ArrangeHeader(this);

            //Invoice Closed
            await Global24.StyleAndDefault.InvoiceClosedStyle(this);

            //Must only after Load Data without interruption
            await initScroller();
            // Called directly once the scroller exists, so the total shows before any edit raises
            // an event.
            UpdateTAmount(null, null);



            Global24.StyleAndDefault.Searchers(this);

            //Hide Loading View
            PLoading.Visible = false;

            // Brings a requested item into view once the rows are loaded.
            if (!string.IsNullOrWhiteSpace(FindItemId))
            {
                await ItemVScroll.FindGo(FindItemId);
                FindItemId = "";
            }

            // Focus goes to the barcode box when barcode entry is configured, otherwise to the
            // account field.
            if (Global24.StaticVars.InvoiceBarcode)
            {
                txt_Barcode.Focus();
            }
            else
            {
                txt_AccountString.Focus();
            }

            // Global flag raised only when the whole startup sequence has finished.
            Global.HelperVars.InvoiceLoaded = true;



        }
        #endregion

        #region Save Operations

        /// <summary>
        /// The disabled button and OperationRunning together stop a second click from starting a
        /// parallel save; the button is re-enabled whatever PerformSave returns.
        /// </summary>
        private async void btn_Save_Click(object sender, EventArgs e)
        {
            if (!btn_Save.Enabled || OperationRunning) return; // منع التكرار

            btn_Save.Enabled = false; // تعطيل الزر مؤقتاً
            await PerformSave();
            btn_Save.Enabled = true; // إعادة تفعيل الزر
        }
        public void btn_Report_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Empty text is ignored, while any other text goes through long.Parse, so non-numeric text
        /// throws from this handler.
        /// </summary>
        private void lbl_Curr1_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(lbl_Curr1.Text))
            {
                return;
            }
            Crr.retreiveCurrency(long.Parse(lbl_Curr1.Text), DB24.cmd24);
        }

        /// <summary>
        /// Only text that parses as a double updates the rate; for example "3.75" sets CurrVal to
        /// 3.75, while "abc" leaves the previous value in place.
        /// </summary>
        private void txt_Curr2_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txt_Curr2.Text))
            {
                return;
            }
            if (double.TryParse(txt_Curr2.Text, out double currVal))
            {
                Crr.CurrVal = currVal;
            }
        }

        public async void btn_Back_Click(object sender, EventArgs e)
        {

        }

        #endregion

        #region Main

        /// <summary>
        /// Runs the startup sequence on the first paint only. StartForm is not awaited, so the
        /// button grid below is built while data is still loading.
        /// </summary>
        private async void PP_Paint(object sender, PaintEventArgs e)
        {
            if (FirstTime)
            {
                // StartForm is async void and is not awaited, so the POS buttons are built while
                // data is still loading. FirstTime is cleared first: StartForm can repaint PP
                // before it returns.
                FirstTime = false;
                StartForm(Id);

                #region POS Buttons

                // Each loaded POS button is laid out in the table, and the lambda receives the
                // clicked button and branches on its Action.
                GARDETIA.Jalmetro2024.PosButtonsUi.Build(Buttons_tableLayoutPanel, Classes.POSButtons.LoadButtons(), async b =>
                {
                    // Item buttons either open a chooser for a container item or insert the item
                    // directly.
                    if (b.Action == Global.Enums.ButtonAction.ItemsList)
                    {
                        // A container item toggles the chooser: a first click shows its contents,
                        // and a click while it is visible hides it.
                        if (Classes.Items.retreiveItemType(b.ItemId) == "c_cont")
                        {
                            if (!P_ItemsChooser.Visible)
                            {
                                if (_itemsListPanel == null)
                                {
                                    // The panel fills Items_flowPanel and uses the shared DB
                                    // command; dgv_Items is set as its cart grid.
                                    _itemsListPanel = new ItemsListPanel(Items_flowPanel, DB24.cmd24, 1);
                                    _itemsListPanel.SetCartGrid(dgv_Items);
                                    // The chooser covers the POS buttons, so its Close button hides it.
                                    btn_CloseItems.Click += (s, e) => P_ItemsChooser.Visible = false;

                                    // لما يضغط بند/قطعة → أضفها للفاتورة
                                    _itemsListPanel.ItemClicked += async item =>
                                    {
                                        // Each item chosen from the panel is inserted into the
                                        // scroller and marks the form as changed.
                                        isWarning = true;
                                        await ItemVScroll.FindInsert(item);

                                    };

                                }
                                // The container's contents are reloaded on every opening, so the
                                // panel shows the item that was just clicked.
                                await _itemsListPanel.LoadAsync(b.ItemId);
                                P_ItemsChooser.Visible = true;
                                P_ItemsChooser.BringToFront();
                            }
                            else
                            {
                                P_ItemsChooser.Visible = false;
                            }
                        }
                        else
                        {
                            // A plain item is inserted with the unit taken from its
                            // unit-equivalent lookup, called with "1".
                            Classes.ItemUnitEquivalent unitEquivalent = Classes.ItemUnitEquivalent.RetreiveItemUnitEquiv(b.ItemId, "1", DB24.cmd24);

                            await ItemVScroll.FindInsert(b.ItemId, unitEquivalent.ItemUnit);
                        }
                    }
                    else if (b.Action == Global.Enums.ButtonAction.PopUPPrice)
                    {
                        // The same calculator serves both pop-ups; false here asks for price and
                        // true in the next branch asks for quantity.
                        Helper24.Helpers.BarcodeSearcher.QuantityPriceCalculator(this, false);
                    }
                    else if (b.Action == Global.Enums.ButtonAction.PopUPQuantity)
                    {
                        Helper24.Helpers.BarcodeSearcher.QuantityPriceCalculator(this, true);
                    }
                    else if (b.Action == Global.Enums.ButtonAction.AddQuantity)
                    {
                        // Quantity is changed by simulating the Add key through the barcode
                        // searcher's key handler, and the rows are then serialized so the change
                        // is kept.
                        isWarning = true;
                        await Helper24.Helpers.BarcodeSearcher.EditQuantity(this, new KeyEventArgs(Keys.Add));

                        await Serializer.SerializeData(this, true);

                    }
                    else if (b.Action == Global.Enums.ButtonAction.SubtractQuantity)
                    {
                        // Same flow as AddQuantity, but with the Subtract key.
                        isWarning = true;
                        await Helper24.Helpers.BarcodeSearcher.EditQuantity(this, new KeyEventArgs(Keys.Subtract));

                        await Serializer.SerializeData(this, true);

                    }
                    else if (b.Action == Global.Enums.ButtonAction.NEW_TAB)
                    {
                        //In POSFORM
                        OpenNewTab();
                    }
                    else if (b.Action == Global.Enums.ButtonAction.SAVE_OPEN)
                    {
                        //In POSFORM
                        await SaveAndOpen();
                    }
                    else if (b.Action == Global.Enums.ButtonAction.SAVE)
                    {
                        // The error dialog appears when PerformSave returns false, or when it
                        // returns true with isError still set.
                        if (await PerformSave())
                        {
                            if (isError)
                            {
                                BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
                                return;
                            }
                        }
                        else
                        {
                            BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
                            return;
                        }
                    }
                    else if (b.Action == Global.Enums.ButtonAction.OPEN)
                    {
                        // Opens a blank screen only after the user confirms the info dialog.
                        bool? res = BeautifulDialog.Show("رسالة", "سيتم فتح شاشة جديدة فارغة", DialogType.Info, true);
                        if (res == true)
                        {
                            //In POSFORM
                            await OpenNew();
                        }
                    }
                    else if (b.Action == Global.Enums.ButtonAction.OpenDrawer)
                    {
                        //In POSFORM
                        Global.CashDrawerClass.OpenCashDrawer(File.Exists("ConfigFiles/PrinterName.txt") ? File.ReadAllText("ConfigFiles/PrinterName.txt") : "Printer1");
                    }
                    else
                    {
                        // Any action not handled above is only echoed in a message box.
                        MessageBox.Show($"Clicked: {b.Text}  Action={b.Action}");
                    }

                });

                #endregion
            }

        }
        /// <summary>
        /// Asks for confirmation, saves with the same error checks as the SAVE button, and clears
        /// the form for new entry only if the save got through.
        /// </summary>
        public async Task SaveAndOpen()
        {
            bool? res = BeautifulDialog.Show("رسالة", "حفظ وفتح صفحة جديدة", DialogType.Warning, true);
            if (res == true)
            {
                if (await PerformSave())
                {
                    if (isError)
                    {
                        BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
                        return;
                    }
                }
                else
                {
                    BeautifulDialog.ShowError("خطأ", "أعد المحاولة");
                    return;
                }
                await OpenNew();
            }
        }

        /// <summary>
        /// Clears the scroller rows before dropping the order and invoice references. The form is
        /// then reset to a new invoice in Add mode, keeping the current opType.
        /// </summary>
        private async Task OpenNew()
        {
            await this.ItemVScroll.ClearAll();
            order = null;
            invoice = null;
            oldInvoice = null;

            Global24.StyleAndDefault.SetFormType(this, FormType.Invoice, opType, Global24.ProcessType.Add, false);
            Global24.StyleAndDefault.SetTitle(this);
            Global24.StyleAndDefault.ArrangeHeader(this);

            Ctx.Reset();

        }

        /// <summary>
        /// Does nothing until the scroller exists, so events raised while loading are ignored. The
        /// total is shown with two decimals, e.g. 12.5 becomes "12.50". Tax and discount are
        /// recalculated after the total is written, and on an invoice the net after them replaces it.
        /// </summary>
        public async void UpdateTAmount(object sender, EventArgs e)
        {
            if (ItemVScroll == null) return;
            txt_TAmount.Text = (await ItemVScroll.getTotal()).ToString("0.00");
            await Helpers.TaxDiscClass.CalculateTaxDiscount(this);
        }


        #region Validation While Save
        /// <summary>
        /// Checks run in a fixed order; the first one that fails shows its message, sets isError
        /// and returns false, so the user sees one problem at a time.
        /// </summary>
        public async Task<bool> PreSaveChecking()
        {
            bool InvoiceClosed = Helpers.InvoiceCloseFun.IsInvoiceClosed(this);
            // A closed invoice cannot be saved again. IsInvoiceClosed has already run above, even
            // for orders.
            if (this.formType == FormType.Invoice & InvoiceClosed)
            {
                Global24.Messages.ShowError(this, "لا يمكن تعديل فاتورة مغلقة");
                isError = true;
                return false;
            }

            //-تحقيق من نوع الفاتورة لعمل التحقق المناسب
            if (Global24.StaticVars.EnableInvoiceClosing)
            {
                // These account checks apply only when invoice closing is enabled.
                bool IsInvoice = formType == FormType.Invoice;
                bool BuyInvoice = opType == OpType.Buy;
                bool SellInvoice = opType == OpType.Sell;
                bool SellRInvoice = opType == OpType.ReturnSell;
                bool BuyRInvoice = opType == OpType.ReturnBuy;

                // Sale and sale-return invoices need both a cost-of-goods account and a sales
                // income account.
                if ((SellInvoice | SellRInvoice) & IsInvoice && string.IsNullOrWhiteSpace(lbl_CostBuyId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب تكلفة البضاعة");
                    isError = true;

                    return false;
                }

                if ((SellInvoice | SellRInvoice) & IsInvoice && string.IsNullOrWhiteSpace(lbl_SellIncomeAcc.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب ايرادات المبيعات");
                    isError = true;

                    return false;
                }

                // A store and its account are required on invoices, or on any form when the stores
                // box is shown.
                if ((IsInvoice || Global24.StaticVars.ShowStoresBox) && string.IsNullOrWhiteSpace(lbl_StoreId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل اسم المخزن");
                    isError = true;

                    return false;
                }

                if ((IsInvoice || Global24.StaticVars.ShowStoresBox) && string.IsNullOrWhiteSpace(lbl_StoreAccId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب المخزن");
                    isError = true;

                    return false;
                }

                // Each operation kind needs its own account on an invoice: purchases for buy,
                // sales for sell, sales returns and purchase returns for the two return kinds.
                if (BuyInvoice && IsInvoice && !InvoiceClosed && string.IsNullOrWhiteSpace(lbl_BuyAccId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب المشتريات");
                    isError = true;

                    return false;
                }

                if (SellInvoice && IsInvoice && !InvoiceClosed && string.IsNullOrWhiteSpace(lbl_SellAccId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب المبيعات");
                    isError = true;

                    return false;
                }

                if (SellRInvoice && IsInvoice && !InvoiceClosed && string.IsNullOrWhiteSpace(lbl_RSellAccId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب مردود المبيعات");
                    isError = true;

                    return false;
                }

                if (BuyRInvoice && IsInvoice && !InvoiceClosed && string.IsNullOrWhiteSpace(lbl_RBuyAccId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل حساب مردود المشتريات");
                    isError = true;

                    return false;
                }
            }

            // From here on the checks run whether or not invoice closing is enabled.
            if (string.IsNullOrWhiteSpace(lbl_AccId.Text))
            {
                Global24.Messages.ShowError(this, "أدخل اسم الحساب");
                isError = true;
                return false;
            }
            // A project is required only on invoices.
            if (formType == FormType.Invoice & string.IsNullOrWhiteSpace(lbl_Project.Text))
            {
                Global24.Messages.ShowError(this, "أدخل المشروع");
                isError = true;

                return false;
            }

            if (formType == FormType.Invoice | Global24.StaticVars.ShowStoresBox)
            {
                if (string.IsNullOrWhiteSpace(lbl_StoreId.Text))
                {
                    Global24.Messages.ShowError(this, "أدخل المخزن");
                    isError = true;

                    return false;
                }
            }

            // Both the currency and its rate must be filled; the rate text is not parsed here.
            if (string.IsNullOrWhiteSpace(lbl_Curr1.Text))
            {
                Global24.Messages.ShowError(this, "أدخل العملة");
                isError = true;

                return false;
            }

            if (string.IsNullOrWhiteSpace(txt_Curr2.Text))
            {
                Global24.Messages.ShowError(this, "أدخل قيمة العملة");
                isError = true;

                return false;
            }

            return true;
        }
        #endregion

        #region Save & Open New


        // حماية من الضغط المتكرر
        private bool OperationRunning = false;

        /// <summary>
        /// Returns false for a repeated call, an archive order, a failed check or an exception. Any
        /// other run returns true, even when the invoice or order save itself reported false.
        /// </summary>
        public async Task<bool> PerformSave()
        {
            // A repeated call returns false without touching isError.
            if (this.OperationRunning) return false; // منع التكرار

            // The finally block clears OperationRunning on every exit, including the early returns
            // inside the try.
            try
            {
                this.isError = false;
                this.OperationRunning = true;

                if (this.formType == FormType.ArchiveOrder) return false;

                if (!await PreSaveChecking()) return false;

                // Chained assignment zeroes both values before the save recalculates them.
                this.taxValue = this.discountValue = 0;
                StaticVars.LogStage(this, "*****************", "**************************************");
                StaticVars.LogStage(this, "Start ", "btn_Save_Click");

                // The rows are serialized with FromStart true before saving and again with
                // FromStart false after a successful save.
                await Serializer.SerializeData(this, true);

                bool Saved = true;
                if (this.formType == FormType.Invoice)
                {

                    Saved = await SaveInvoice.Save(this);
                    if (Saved == true)
                    {
                        await SaveInvoice.SaveInvoiceStatus(this);
                    }
                }
                else if (this.formType == FormType.Order)
                {
                    // A new order whose OrderId is already non-zero is refused with a warning
                    // instead of being saved again.
                    if (this.ProcessType == Global24.ProcessType.Add && order != null)
                    {
                        if (order.OrderId != 0)
                        {
                            BeautifulDialog.Show("خطأ في الحفظ", "أغلق الشاشة وأعد المحاولة مرة أخرى", DialogType.Warning, true);
                            Saved = false;
                        }
                    }
                    if (Saved == false)
                    {
                        return false;
                    }

                    Saved = await SaveOrder.Save(this);
                    // Shipments are saved only when shipments are enabled and the order save
                    // succeeded.
                    if (Global24.StaticVars.IsShipment & Saved)
                    {
                        await SaveShared.SaveShipments(this);
                    }
                }

                if (Saved == true)
                {
                    // Images are uploaded only after a successful save, against the invoice or the
                    // order depending on form type.
                    this.imageController.putImagesOnServer(this.formType == FormType.Invoice, this.invoice, this.order);

                    await SaveShared.CheckItemDateQuantities(this);

                    StaticVars.LogStage(this, "Start ", "General Func");
                    // After a successful save the form switches to Edit mode, so the next save
                    // updates the same record.
                    Global24.StyleAndDefault.SetFormType(this, this.formType, this.opType, Global24.ProcessType.Edit, LoadDef: true);
                    Global24.StyleAndDefault.SetTitle(this);
                    Global24.StyleAndDefault.ArrangeHeader(this);
                    StaticVars.LogStage(this, "End ", "General Func");

                    // The scroller rows are refreshed from the saved order's detail list.
                    await DataItemControl.SetOrdersDets(this.ItemVScroll, this.order.OrderDetailList);
                    await Serializer.SerializeData(this, FromStart: false);

                    Global24.Messages.Show(this, "تم الحفظ بنجاح");

                }

                StaticVars.LogStage(this, "End ", "btn_Save_Click");
                StaticVars.LogStage(this, "*****************", "**************************************");
                // Also reached when Saved is false, which still returns true below.
                this.isWarning = false;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during the save is shown to the user and marks the save as failed.
                this.isError = true;
                Global24.Messages.ShowError(this, ex.Message);
            }
            finally { this.OperationRunning = false; }
            return false;
        }


        #endregion
        /// <summary>
        /// Intercepts WM_MOUSEWHEEL (0x020A) so the wheel scrolls the control under the cursor
        /// rather than the focused one. LParam packs screen x in the low word and y in the high
        /// word; for example 0x01F40064 gives x=100 and y=500.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == 0x020A)
            {
                IntPtr hControl = WindowFromPoint(new Point(m.LParam.ToInt32() & 0xFFFF, m.LParam.ToInt32() >> 16));
                // Forwards the message only when the target is a different window that belongs to
                // a WinForms control; returning true drops the original message.
                if (hControl != IntPtr.Zero && hControl != m.HWnd && Control.FromHandle(hControl) != null)
                {
                    SendMessage(hControl, m.Msg, m.WParam, m.LParam);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Win32 call that returns the handle of the window at a screen point.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr WindowFromPoint(Point pt);

        /// <summary>
        /// Win32 call that delivers the message and waits until the target has handled it.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);
        #endregion

        #region Helper Methods

        #endregion

        private void P1_Paint(object sender, PaintEventArgs e)
        {

        }

        #region Events

        /// <summary>
        /// Raised with this form and the requested action; nothing happens when there are no
        /// subscribers.
        /// </summary>
        public event Action<POSFORM, Global.Enums.ButtonAction> OnButtonAction;

        private void FireAction(Global.Enums.ButtonAction action)
            => OnButtonAction?.Invoke(this, action);
        /// <summary>
        /// The NEW_TAB button ends here. The form opens nothing itself; it only raises
        /// OnButtonAction.
        /// </summary>
        public void OpenNewTab()
        {
            FireAction(Global.Enums.ButtonAction.NEW_TAB);
        }
        #endregion

    }
}
