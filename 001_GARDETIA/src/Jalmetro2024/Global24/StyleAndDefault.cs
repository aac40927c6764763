/*
 * Sets up the look and layout of a POSFORM: panel colours, the items grid, images, the width split
 * between the item area and the button column, the footer account panels to show, the header
 * boxes, the tabs, and the search boxes bound to each account, store, currency and project field.
 * Every method is static and works only through the form passed in. It reads and writes the form's
 * controls and its formType, opType and ProcessType fields. SetFormType stores those fields and
 * then calls FooterPanels, and SetTitle and InvoiceClosedStyle read the same fields. Global flags
 * (GlobalVars.FIFO24, GlobalVars.STN and several StaticVars settings) choose between layout
 * variants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Style;

namespace GARDETIA.Jalmetro2024.Global24
{
    public class StyleAndDefault
    {
        /// <summary>
        /// Gives the form's panels the shared background, styles the items grid and the date
        /// picker, and loads the loading animation and scroll arrow images. Image.FromFile resolves
        /// these relative paths against the process's current directory and throws if a file is
        /// missing.
        /// </summary>
        public static void PaintPanels(POSFORM form)
        {
            form.PP.BackColor = ControlsStyle.getColor(0);
            ControlsStyle.PanelBackground(form.PP, 0, 4);
            ControlsStyle.PanelBackground(form.P_ItemAll);
            ControlsStyle.PanelBackground(form.P_Total);
            ControlsStyle.PanelBackground(form.P1);
            ControlsStyle.PanelBackground(form.P2);
            ControlsStyle.PanelBackground(form.P_ItemAll);
            ControlsStyle.PanelBackground(form.PAll);
            ControlsStyle.PanelBackground(form.P_Accounts);
            ControlsStyle.PanelBackground(form.P_Total);
            ControlsStyle.PanelBackground(form.P_CostAcc);
            ControlsStyle.PanelBackground(form.P_BuyAcc);
            ControlsStyle.PanelBackground(form.P_Store);
            ControlsStyle.PanelBackground(form.P_StoreAcc);
            ControlsStyle.PanelBackground(form.P_SellAcc);
            ControlsStyle.PanelBackground(form.P_IncommingAcc);
            ControlsStyle.PanelBackground(form.PImages);
            ControlsStyle.PanelBackground(form.PLoading);
            ControlsStyle.PanelBackground(form.P_ItemsChooser);
            ControlsStyle.PanelBackground(form.Items_flowPanel);

            ControlsStyle.FormatDgv(form.dgv_Items, mainDgv: false, IsReport: false, Multiselect: false, addFilter: false, DoubleDgv:1);
            ControlsStyle.DateTimePicker_LangProblem(form.txt_Date, "Date");

            form.btn_CloseItems.BackColor = ControlsStyle.getColor(0);
            form.btn_SaveItem.BackColor = ControlsStyle.getColor(0);

            form.LWait.Font = ControlsStyle.coconFont[7];
            form.LineLabel.Width = 2;
            form.LineLabel.BackColor = Color.White;

            form.pictureBox1.Image =Image.FromFile("SystemFiles/Win8/Dashboard/loading.gif");
            form.Scroll_U.Image = Image.FromFile("SystemFiles/V-Imgs/arrow_u.png");
            form.Scroll_D.Image = Image.FromFile("SystemFiles/V-Imgs/arrow_d.png");
        }

        /// <summary>
        /// Splits PP's width between P2, the item area, and P_Buttons, using a percentage read from
        /// ConfigFiles/RightButtonWidth.txt. Any % sign is removed before parsing. double.TryParse
        /// accepts surrounding whitespace such as a trailing newline, and it uses the current
        /// culture's decimal separator. If the file is absent or does not parse, no control is
        /// resized.
        /// </summary>
        public static void PanelWidth(POSFORM form)
        {
            double PanelPercentage = .20; //20%
            if (System.IO.File.Exists("ConfigFiles/RightButtonWidth.txt") &&
                double.TryParse(System.IO.File.ReadAllText("ConfigFiles/RightButtonWidth.txt").Replace("%", ""),
                    out double PPResult))
            {
                PanelPercentage = PPResult / 100.00;
                // Example: PP width 1000 and file text "25%" give 0.25. P2.Width = (int)(1000 *
                // 0.75) - 20 = 730 and P_Buttons.Width = (int)(1000 * 0.25) - 20 = 230, with
                // P_Buttons starting 10 px right of P2. P1 ends 20 px before P2.Right, and
                // P_ItemsChooser stretches to P_Buttons.Right.
                form.P2.Width = (int)(form.PP.Width * (float)(1 - PanelPercentage)) - 10 * 2;
                form.P1.Width = form.P2.Right - form.P1.Left - 10 * 2;

                form.P_Buttons.Width = (int)(form.PP.Width * (float)PanelPercentage) - 10 * 2;
                form.P_Buttons.Left = form.P2.Right + 10;
                form.P_ItemsChooser.Width = form.P_Buttons.Right - form.P_ItemsChooser.Left;
            }
        }

        /// <summary>
        /// Sets which footer panels are visible from formType and opType, under one of three
        /// layouts: FIFO24, else STN, else neither. FIFO24 is checked first, so it wins when both
        /// flags are set. Only the FIFO24 layout looks at the invoice-closed state and resizes the
        /// flow panels. The tax and discount panels and the note boxes depend only on whether the
        /// form is an invoice.
        /// </summary>
        public static void FooterPanels(POSFORM form)
        {
            var InvoiceForm = form.formType == FormType.Invoice;

            if (GlobalVars.FIFO24)
            {
                var BuyInvoice = form.opType == OpType.Buy;
                var SellInvoice = form.opType == OpType.Sell;
                var RSell = form.opType == OpType.ReturnSell;
                var RBuy = form.opType == OpType.ReturnBuy;
                var InvClosed = InvoiceCloseFun.IsInvoiceClosed(form);

                // Store panels show on invoices, and on other form types only when ShowStoresBox
                // is on.
                form.P_Store.Visible = InvoiceForm || StaticVars.ShowStoresBox;
                form.P_StoreAcc.Visible = InvoiceForm || StaticVars.ShowStoresBox;

                form.P_CostAcc.Visible = (SellInvoice || RSell) && InvoiceForm;
                form.P_IncommingAcc.Visible = (SellInvoice || RSell) && InvoiceForm;

                // Each operation-specific account panel shows only for its own opType on an
                // invoice that is not closed. So at most one of these four is visible, and none is
                // visible on a closed invoice.
                form.P_BuyAcc.Visible = BuyInvoice && InvoiceForm && !InvClosed;
                form.P_SellAcc.Visible = SellInvoice && InvoiceForm && !InvClosed;
                form.P_RSellAcc.Visible = RSell && InvoiceForm && !InvClosed;
                form.P_RBuyAcc.Visible = RBuy && InvoiceForm && !InvClosed;

                // Room for P_BuyAcc is kept only on an open Buy or ReturnSell invoice. Example:
                // with P_Disc 600, P_Store 150 and P_BuyAcc 200, the width is 600 - 200 - 150 - 15
                // = 235 in that case and 600 - 150 - 15 = 435 otherwise.
                if ((!(BuyInvoice || RSell) || !InvoiceForm || InvClosed))
                    form.flow_StoreAcc.Width = form.P_Disc.Width - form.P_Store.Width - 15;
                else
                    form.flow_StoreAcc.Width = form.P_Disc.Width - form.P_BuyAcc.Width - form.P_Store.Width - 15;

                // On a ReturnSell invoice flow_IncommeCost takes flowLayoutPanel2's width less 5.
                // Otherwise P_SellAcc's width plus 15 is kept free.
                if ((RSell && InvoiceForm))
                    form.flow_IncommeCost.Width = form.flowLayoutPanel2.Width - 5;
                else
                    form.flow_IncommeCost.Width = form.flowLayoutPanel2.Width - form.P_SellAcc.Width - 15;

                // A closed invoice flips both flow panels so their children line up from the left
                // edge instead of the right.
                if (!InvClosed)
                {
                    form.flow_StoreAcc.FlowDirection = FlowDirection.RightToLeft;
                    form.flow_IncommeCost.FlowDirection = FlowDirection.RightToLeft;
                }
                else
                {
                    form.flow_StoreAcc.FlowDirection = FlowDirection.LeftToRight;
                    form.flow_IncommeCost.FlowDirection = FlowDirection.LeftToRight;
                }
            }
            else if (GlobalVars.STN)
            {
                // In this layout P_RSellAcc and P_RBuyAcc are not assigned, so they keep whatever
                // visibility an earlier call gave them.
                form.P_CostAcc.Visible = false;
                form.P_IncommingAcc.Visible = false;
                form.P_Store.Visible = InvoiceForm || StaticVars.ShowStoresBox;
                form.P_StoreAcc.Visible = InvoiceForm || StaticVars.ShowStoresBox;

                form.P_BuyAcc.Visible = false;
                form.P_SellAcc.Visible = false;
            }
            else
            {
                // Despite its name this flag covers Sell and ReturnSell, the only operation types
                // whose cost and income accounts show, as in the FIFO24 layout.
                bool RSell_Buy = form.opType == OpType.Sell || form.opType == OpType.ReturnSell;
                form.P_CostAcc.Visible = RSell_Buy && InvoiceForm;
                form.P_IncommingAcc.Visible = RSell_Buy && InvoiceForm;

                form.P_Store.Visible = InvoiceForm || StaticVars.ShowStoresBox;
                // Unlike the other two layouts, P_StoreAcc here depends only on the form being an
                // invoice, not on ShowStoresBox.
                form.P_StoreAcc.Visible = InvoiceForm;

                form.P_BuyAcc.Visible = false;
                form.P_SellAcc.Visible = false;
            }

            form.P_Tax.Visible = InvoiceForm;
            form.P_Disc.Visible = InvoiceForm;

            // On invoices the hidden-note label and box are hidden, and txt_Note is widened
            // leftward to start where txt_NoteInVis starts, keeping its right edge. Width has to
            // be set before Left because it reads the current Right. Once txt_Note starts there, a
            // repeated call computes the same width, so the step can safely run again.
            if (InvoiceForm)
            {
                form.L_NoteNotAppear.Visible = false;
                form.txt_NoteInVis.Visible = false;
                form.txt_Note.Width = form.txt_Note.Right - form.txt_NoteInVis.Left;
                form.txt_Note.Left = form.txt_NoteInVis.Left;
            }
        }
        public static void FooterArrangeButton(POSFORM form)
        {
        }

        public static void FooterArrangeSummation(POSFORM form)
        {
            try
            {
                if (form.cmb_TaxType.SelectedValue != null)
                {
                    Taxes tx = (Taxes) form.cmb_TaxType.SelectedValue;
                }

                if (form.cmb_DiscType.SelectedValue != null)
                {
                    Discounts Ds = (Discounts) form.cmb_DiscType.SelectedValue;
                }
            }
            catch (Exception e)
            {

            }
        }
        
        /// <summary>
        /// When StaticVars.InvoiceBarcode is on, an ItemSearchBox replaces the barcode textbox and
        /// its events are routed to EventsControl with this form. In every case, A_Searcher objects
        /// are then built for the account, currency, project, store and footer account fields. Each
        /// gets the textbox, the control or controls that take the chosen id, the control given as
        /// AfterEnter, and a searcher type string.
        /// </summary>
        public static async void Searchers(POSFORM form)
        {
            if (StaticVars.InvoiceBarcode)
            {
                // The Left, Top, Width and Anchor given here are replaced by txt_Barcode's own
                // bounds and anchor once the box is added to P1 below.
                form._search = new ItemSearcher.ItemSearchBox(){
                    ConnectionString = MySQLClass.GetConnString(),
                    PriceListId = 1,
                    
                    Left = 20,
                    Top = form.L_AccountName.Top,
                    Width=560,
                    KeepTextAfterSelect = false,
                    Anchor = AnchorStyles.Left | AnchorStyles.Top |AnchorStyles.Bottom
                };
                
                form._search.ItemSelected += (s, args) => EventsControl._search_ItemSelected(s, args, form);
                form._search.AddSubtractEvent += (sender, e) => EventsControl._searcher_KeyDown(sender, e, form);
                // Each selected item goes through the single-item handler in order, with isFirst
                // true only for the first one.
                form._search.MultiItemSelected += (s, args) =>
                {
                    bool isFirst = true;
                    foreach (var item in args.Items)
                    {
                        EventsControl._search_ItemSelected(s, item, form, isFirst);
                        isFirst = false;
                    }
                };
                
                // A failed lookup shows an error with the identifier searched for. A found account
                // fills txt_AccountString with its account string and lbl_AccId with its id.
                form._search.AccountSelected+=(s,e)=>
                {
                    if (e.AccountFound is false)
                    {
                        Messages.ShowError(form, "لم يتم العثور على الحساب: " + e.AccountData.IdentifierValue);
                    }
                    else
                    {
                        form.txt_AccountString.Enabled = false;
                        form.txt_AccountString.Text = e.Account.AccountString;
                        form.lbl_AccId.Text = e.Account.AccountId;
                        form.txt_AccountString.Enabled = true;
                    }
                };
                
                bool v;
                // Chained assignment: txt_Barcode.Visible becomes false, v takes that false, and
                // L_BarcodeSearch, lblBarCodeItemId and lbl_Barcode are then hidden as well. All
                // four barcode controls disappear in favour of the search box.
                form.L_BarcodeSearch.Visible = v=form.txt_Barcode.Visible = false;
                form.lblBarCodeItemId.Visible = form.lbl_Barcode.Visible =v;
                
                // The box is added to P1 only if it is not already there. It then copies
                // txt_Barcode's size, position and anchor so it sits exactly where the hidden
                // textbox was.
                if (!form.P1.Contains(form._search)) form.P1.Controls.Add(form._search);
                form._search.Size = form.txt_Barcode.Size;
                form._search.Top = form.txt_Barcode.Top;
                form._search.Left = form.txt_Barcode.Left;
                form._search.Anchor = form.txt_Barcode.Anchor;
                form._search.RestoreFocusIfIdle();
            }

            // ItemVScroll.MyControl[0] must already exist when Searchers runs, or this line
            // throws. Its txt_ItemString is the first item row's textbox given as AfterEnter.
            new A_Searcher(FirstParent: form.txt_AccountString.Parent, SecondParent: form.PP,
                TT: form.txt_AccountString, I1: form.lbl_AccId,
                I2: form.lbl_AccId, AfterEnter: form.ItemVScroll.MyControl[0].txt_ItemString,
                SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            // Unlike the other searchers, this one passes two different targets: txt_Curr2 as I1
            // and lbl_Curr1 as I2.
            new A_Searcher(FirstParent: form.txt_Curr1.Parent, SecondParent: form.txt_Curr1.Parent.Parent,
                TT: form.txt_Curr1, I1: form.txt_Curr2, I2: form.lbl_Curr1,
                AfterEnter: form.txt_Date,
                SearcherType: "CurrVal", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_Project.Parent, SecondParent: form.txt_Project.Parent.Parent,
                TT: form.txt_Project, I1: form.lbl_Project, I2: form.lbl_Project,
                AfterEnter: form.txt_Date, SearcherType: "Project", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            // The footer account and store searchers pass their own textbox as AfterEnter, where
            // the header ones pass another control.
            new A_Searcher(FirstParent: form.txt_StoreAcc.Parent, SecondParent: form.txt_StoreAcc.Parent.Parent,
                TT: form.txt_StoreAcc, I1: form.lbl_StoreAccId, I2: form.lbl_StoreAccId,
                AfterEnter: form.txt_StoreAcc, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_SellIncomeAcc.Parent, SecondParent: form.txt_SellIncomeAcc.Parent.Parent,
                TT: form.txt_SellIncomeAcc, I1: form.lbl_SellIncomeAcc, I2: form.lbl_SellIncomeAcc,
                AfterEnter: form.txt_SellIncomeAcc, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_CostAcc.Parent, SecondParent: form.txt_CostAcc.Parent.Parent,
                TT: form.txt_CostAcc, I1: form.lbl_CostBuyId, I2: form.lbl_CostBuyId,
                AfterEnter: form.txt_CostAcc, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_StoreStr.Parent, SecondParent: form.txt_StoreStr.Parent.Parent,
                TT: form.txt_StoreStr, I1: form.lbl_StoreId, I2: form.lbl_StoreId,
                AfterEnter: form.txt_StoreStr, SearcherType: "Store", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_BuyAccount.Parent, SecondParent: form.txt_BuyAccount.Parent.Parent,
                TT: form.txt_BuyAccount, I1: form.lbl_BuyAccId, I2: form.lbl_BuyAccId,
                AfterEnter: form.txt_BuyAccount, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_SellAcc.Parent, SecondParent: form.txt_SellAcc.Parent.Parent,
                TT: form.txt_SellAcc, I1: form.lbl_SellAccId, I2: form.lbl_SellAccId,
                AfterEnter: form.txt_SellAcc, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_RSellAccount.Parent, SecondParent: form.txt_RSellAccount.Parent.Parent,
                TT: form.txt_RSellAccount, I1: form.lbl_RSellAccId, I2: form.lbl_RSellAccId,
                AfterEnter: form.txt_RSellAccount, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);

            new A_Searcher(FirstParent: form.txt_RBuyAcc.Parent, SecondParent: form.txt_RBuyAcc.Parent.Parent,
                TT: form.txt_RBuyAcc, I1: form.lbl_RBuyAccId, I2: form.lbl_RBuyAccId,
                AfterEnter: form.txt_RBuyAcc, SearcherType: "AccountChild", BigFontSize: 4, SmallFontSize: 4, ExLeft: 0);
        }

        /// <summary>
        /// Stores the three type fields on the form. Add starts fresh Orders, plus Invoices and
        /// Money for invoices, and unless LoadDef is false fills them through
        /// LoadGetData.LoadDefaults. Edit keeps the objects already on the form. Any other
        /// ProcessType is turned into Show. Footer visibility is always recomputed for the new
        /// types at the end.
        /// </summary>
        public static void SetFormType(POSFORM form, FormType formType, OpType optype, ProcessType processType,bool LoadDef=true)
        {
            form.formType = formType;
            form.opType = optype;
            form.ProcessType = processType;
            switch (form.ProcessType)
            {
                case ProcessType.Add:
                {
                    form.order = new Orders();
                    if (formType == FormType.Invoice)
                    {
                        form.invoice = new Invoices();
                        form.money = new Money();
                    }
                    
                    if (LoadDef == false) break;
                    LoadGetData.LoadDefaults(form);

                        break;
                }
                case ProcessType.Edit:
                {
                    break;
                }
                default:
                {
                    form.ProcessType = ProcessType.Show;
                    break;
                }
            }
            
            FooterPanels(form);
            FooterArrangeButton(form);
        }

        /// <summary>
        /// The resource key is built from enum names. For example, Sell, Invoice and Add give
        /// "SellInvoiceNew". Every process type other than Add, Show included, ends in "Edit". A
        /// number is added only for Edit, which assumes form.invoice or form.order is non-null for
        /// the form type.
        /// </summary>
        public static void SetTitle(POSFORM form)
        {
            var title = $"{form.opType}{form.formType}{(form.ProcessType == ProcessType.Add ? ("New") : ("Edit"))}";
            title = Functions.getLangStr(title);
            if (form.ProcessType == ProcessType.Edit)
            {
                if (form.formType == FormType.Invoice)
                {
                    if (form.money != null)
                    {
                        // An invoice with money loaded replaces the whole title with the
                        // translated "Edit" and the money string.
                        title = Functions.getLangStr("Edit") + " " + form.money.MoneyString;
                    }
                    else
                    {
                        title += " " + Functions.getLangStr("Number") + " " + form.invoice.InvoiceId;
                    }
                }
                else
                {
                    title += " " + Functions.getLangStr("Number") + " " + form.order.OrderId;
                }
            }

            form.LLL.Text = title;
            // The description puts formType before opType, giving for example
            // "Orders24-InvoiceSell", while the title key puts opType first.
            form.PP.AccessibleDescription = $"Orders24-{form.formType}{form.opType}";
        }

        /// <summary>
        /// Runs only for invoice forms when FIFO24 and invoice closing are both enabled. It
        /// recomputes the footer layout so the panels and flow directions follow the result of
        /// InvoiceCloseFun.IsInvoiceClosed at the time of the call.
        /// </summary>
        public static async Task InvoiceClosedStyle(POSFORM form)
        {
            if (form.formType != FormType.Invoice || !GlobalVars.FIFO24 || StaticVars.EnableInvoiceClosing is false) return;

            FooterArrangeButton(form);
            FooterPanels(form);
        }

        /// <summary>
        /// PTab is sized to P2 and put at its top-left. The four panels become its tabs, with the
        /// caption list given in the same order as the panel list.
        /// </summary>
        public static void AddTabs(POSFORM form)
        {
            form.PTab.Size = form.P2.Size;
            form.P2.Controls.Add(form.PTab);
            form.PTab.Location = new Point(0, 0);
            form.PTab.ShowAddButton = false;
            form.PTab.AddTabs(new[] { form.P_ItemAll, form.P_Accounts, form.P_TaxDisc,form.PImages }.ToList(), new[]
            {
                "الاصناف","الحسابات","الخصم والضريبة","المرفقات"
            }.ToList());
        }

        /// <summary>
        /// Builds three parallel lists, boxes, labels and labelSizes, where each index means one
        /// header field: Date (1), account (1.5) and barcode (1.5). The bare brace blocks only
        /// group each field's three additions.
        /// </summary>
        public static void ArrangeHeader(POSFORM form)
        {
            ControlsStyle.HeaderLabelStyle(form.LLL, form.PUP);

            var boxes = new List<Control> { form.txt_Date};
            var labels = new List<Control> { form.L_Date };
            var labelSizes = new List<double> { 1 };

            {
                boxes.Add(form.txt_AccountString);
                labels.Add(form.L_AccountName);
                labelSizes.Add(1.5);
            }

            {
                boxes.Add(form.txt_Barcode);
                labels.Add(form.L_BarcodeSearch);
                labelSizes.Add(1.5);
            }
            
            
            // Tab order runs from the last box to the first, starting one past the account box's
            // old TabIndex. With an old value of 5: barcode 6, account 7, date 8. All boxes and
            // labels are made visible for the layout pass.
            var BoxesTabIndex = form.txt_AccountString.TabIndex+1;
            for (int i = boxes.Count - 1; i >= 0; i--)
            {
                boxes[i].TabIndex = BoxesTabIndex++;
                boxes[i].Visible=labels[i].Visible = true;
            }
            

            // The box and label lists share the same lblSizes, top and width, so the two lists
            // must stay the same length and in the same order.
            ControlsStyle.setBoxesBounds(45, 20, 5, null, top: 10, width: form.P1.Width - 10,
                lblSizes: labelSizes.ToArray(), Boxes: boxes.ToArray());
            
            ControlsStyle.setBoxesBounds(20, 20, 5, null, top: 10, width: form.P1.Width - 10,
                lblSizes: labelSizes.ToArray(), Boxes: labels.ToArray());

            ControlsStyle.setBoxesBounds(45, 20, 5, null, top: 10, width: form.P_Total.Width - 10,
                lblSizes: null, Boxes: new Control[] { form.txt_TAmount});
            
            ControlsStyle.setBoxesBounds(20, 20, 5, null, top: 10, width: form.P_Total.Width - 10,
                lblSizes: null, Boxes: new Control[] { form.label1});


            // The barcode controls that the loop made visible are hidden again after layout. The
            // search box placed below takes txt_Barcode's spot.
            form.L_BarcodeSearch.Visible =  form.txt_Barcode.Visible= form.lblBarCodeItemId.Visible= form.lbl_Barcode.Visible=false;
            
            form.lbl_AccId.Top = form.L_AccountName.Top;
           
            form.lbl_AccId.Height = form.L_AccountName.Height;
            form.lbl_AccId.Left = form.txt_AccountString.Left;

            // Uses lbl_AccId's height, so it must come after lbl_AccId is sized just above.
            form.lbl_Project.Height = form.lbl_AccId.Height;
            form.lbl_Project.Top = form.L_Project.Top;
            form.lbl_Project.Left = form.txt_Project.Left;
            
            
            // _search is non-null only once Searchers has run with InvoiceBarcode on. It is then
            // moved to txt_Barcode's new position and brought to the front of its siblings. When
            // ArrangeHeader runs first, Searchers copies these bounds itself.
            if (form._search != null)
            {
                form._search.Top = form.txt_Barcode.Top;
                form._search.Left = form.txt_Barcode.Left;
                form._search.BringToFront();
            }
        }
    }
}
