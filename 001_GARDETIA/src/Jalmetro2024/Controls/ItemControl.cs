/*
 * Represents one order line in a POS form: the designer's row of controls plus a search box for
 * picking the item, filled from an OrdersDet and written back into it. The constructor adds the
 * search box and, unless the row is view-only, creates the row menu and style helpers and picks a
 * background before calling LoadInvoiceDet. LoadInvoiceDet loads item types and order data through
 * LoadItemData; on its first run it then computes the total, sets Loaded and attaches
 * ItemControlEvents. GetInvoiceDet copies the edited fields back into the same OrdersDet instance
 * it loaded. CalcTot and ToString look up the item's type info in form.Ctx.ItemIdType.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global;
using GARDETIA.Jalmetro2024.Helper24;
using GARDETIA.Style;
using ItemSearcher;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using static GARDETIA.Global.Functions;
using Control = System.Windows.Forms.Control;

namespace GARDETIA.Jalmetro2024.Controls
{
    public partial class ItemControl : UserControl
    {
        /// <summary>
        /// JustView rows never get LNumMenu or itemControlStyle, so those stay null for them.
        /// </summary>
        public bool Loaded, JustView;
        public List<OrdersDetProfiles> odetAlm = new List<OrdersDetProfiles>();
        public List<ItemSerialNew> ItemSerialList = new List<ItemSerialNew>();
        public List<ItemSerialNew> RemovedItemSerialList = new List<ItemSerialNew>();
        public List<OrderItemSerial> OrderItemSerialList = new List<OrderItemSerial>();
        public List<OrderItemSerial> OrderRemovedItemSerialList = new List<OrderItemSerial>();
        public POSFORM form;

        public ItemControlStyle itemControlStyle;
        public ToolStripItemManage LNumMenu;
        public List<OrdersDet> odetSubItem = new List<OrdersDet>();
        public bool IsOffer;
        public Items item = new Items();
        public OrdersDet OrderDet;
        public ItemControl itemControlViewAlm, itemControlViewSubItem;
        public bool SecondGUI, HeaderView;
        public SerialPanel serialPanel;
        public ItemControlEvents itemControlEvents;

        /// <summary>
        /// Its lbl_ItemId text holds the chosen item id, which GetInvoiceDet stores and isEmpty
        /// tests.
        /// </summary>
        public ItemSearchBox txt_ItemString // Addded programatically
        {
            get; set;
        }

        /// <summary>
        /// lbl sets the panel background by parity, so consecutive rows alternate: odd lbl such as
        /// 3 gets BackColorVariant V9, even lbl such as 4 gets V0.
        /// </summary>
        public ItemControl(int lbl, POSFORM form, OrdersDet odet = null, bool JustView = false, bool SecondGUI = false,
            bool HeaderView = false, List<OrdersDet> odetSubItem = null)
        {
            InitializeComponent();

            this.form = form;
            this.JustView = JustView;
            this.SecondGUI = SecondGUI;
            this.HeaderView = HeaderView;
            this.odetSubItem = odetSubItem;
            this.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            AddSearcherTextBox();
            if (!JustView)
            {
                LNumMenu = new ToolStripItemManage(this);
                itemControlStyle = new ItemControlStyle(this);
                if (lbl % 2 != 0) ControlsStyle.PanelBackground(PP, ControlsStyle.BackColorVariant.V9, ControlsStyle.ImageVariant.V4);
                else ControlsStyle.PanelBackground(PP, ControlsStyle.BackColorVariant.V0, ControlsStyle.ImageVariant.V4);
            }
            // Passes lbl + 1 as the row index, so lbl 0 is passed as 1.
            // CalcTot, Loaded and the events are set once LoadInvoiceDet has finished loading.
            LoadInvoiceDet(odet, lbl + 1);
        }

        void AddSearcherTextBox()
        {
            txt_ItemString = new()
            {
                ConnectionString = GARDETIA.Classes.Database.MySQLClass.GetConnString(),
                PriceListId = 1,
                Left = 20,
                Top = 26 * 2,
                Width = 560,
                KeepTextAfterSelect = true,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };

            if (!PP.Contains(txt_ItemString)) PP.Controls.Add(txt_ItemString);
            // The anchor and Top set in the initializer are replaced here, so the box ends up
            // anchored top-right and aligned with L_ItemName.
            txt_ItemString.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txt_ItemString.Top = L_ItemName.Top;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. On the first load, CalcTot, Loaded and
        /// the events are set only after the order data has loaded.
        /// </summary>
        public async void LoadInvoiceDet(OrdersDet odet, long idx)
        {
            try
            {
                // After this OrderDet is never null; a new, empty OrdersDet has a blank theItemId,
                // which skips InitTypes and removes the row menu.
                if (odet == null) odet = new OrdersDet();
                if (odetSubItem == null) odetSubItem = new List<OrdersDet>();
                OrderDet = odet;
                await LoadItemData.AddItemsTypes24RunTime(form, odet.theItemId, form.DB24.cmd24);

                if (!JustView)
                {
                    // idx is the displayed row number, which the constructor sets to lbl + 1.
                    await itemControlStyle.InitColorANumber(idx);
                    if (!string.IsNullOrWhiteSpace(OrderDet.theItemId)) await itemControlStyle.InitTypes(OrderDet.theItemId);
                }

                await LoadItemData.LoadOrderData(this);

                // View-only rows compute their total here; on a first load CalcTot also runs again
                // below while itemControlEvents is still null.
                if (JustView)
                {
                    await CalcTot();
                }
                else if (string.IsNullOrWhiteSpace(OrderDet.theItemId))
                {
                    LNumMenu.RemoveMenu();
                }
                else LNumMenu.CreateMenu();
            }
            catch { }

            // itemControlEvents serves as a first-load flag, so later calls reload data without
            // re-attaching events or setting Loaded again.
            if (itemControlEvents == null)
            {
                await CalcTot();
                Loaded = true;

                // Add Events stats here
                itemControlEvents = new ItemControlEvents(this);
            }
        }

        public OrdersDet GetInvoiceDet()
        {
            // Prefixing "0" lets an empty box parse as 0 and leaves digits unchanged, e.g. "5"
            // becomes "05" = 5; Bonus uses TryParse and falls back to 0 on bad text.
            OrderDet.Quantity = double.Parse("0" + txt_Quantity.Text);
            OrderDet.Price = double.Parse("0" + txt_PriceVal.Text);
            OrderDet.Status = "B";
            OrderDet.theItemId = txt_ItemString.lbl_ItemId.Text;
            double.TryParse("0" + txt_Bonus.Text, out double Bonus);
            OrderDet.Col2 = Bonus;
            OrderDet.Note1 = txt_Note1.Text;
            // Note2 holds txt_Note2, followed by HelperVars.SEP and txt_Note3 only when txt_Note3
            // is not blank: "A" and "B" give "A" + SEP + "B", while "A" and "" give "A".
            OrderDet.Note2 = txt_Note2.Text + (string.IsNullOrWhiteSpace(txt_Note3.Text) ? "" : HelperVars.SEP + txt_Note3.Text);
            // A UnitId of 0 means no unit was selected; Color is "" when the combo has no selected
            // value.
            OrderDet.UnitId = cmb_Unit.SelectedItem == null ? 0 : ((ItemUnitEquivalent)cmb_Unit.SelectedItem).Id;
            OrderDet.Color = cmb_Color.SelectedValue == null ? "" : cmb_Color.SelectedValue.ToString();
            return OrderDet;
        }

        public async Task CalcTot()
        {
            try
            {
                // Aluminium items shown on the second GUI keep whatever total text they already
                // have.
                if (form.Ctx.ItemIdType[item.ItemId].SubItem == Enums.SubItem.Aluminium && SecondGUI) return;
                // The total comes from OFunctions.CalcTot with quantity, price, the selected shoe
                // type text (or "") and the size text; any exception leaves txt_TotPrice as it
                // was.
                txt_TotPrice.Text = (await OFunctions.CalcTot(form, item.ItemId, double.Parse("0" + txt_Quantity.Text), double.Parse("0" + txt_PriceVal.Text), cmb_ShoesType.SelectedItem == null ? "" : cmb_ShoesType.SelectedItem.ToString(), txt_Size.Text)).ToString();
            }
            catch { }
        }

        public override string ToString()
        {
            // Returns the item's type id, not a display name.
            return form.Ctx.ItemIdType[item.ItemId].ItemTypeId.ToString();
        }

        public double GetTotalPrice()
        {
            // Reads back the text CalcTot wrote, with an empty box giving 0.
            return double.Parse("0" + txt_TotPrice.Text);
        }

        public void SetFocus()
        {
            txt_ItemString.Focus();
        }

        public bool isFocused()
        {
            // Only controls directly inside PP are checked, and Focused is true only for the
            // control that itself holds focus.
            for (int c = 0; c < PP.Controls.Count; c++) if (PP.Controls[c].Focused) return true;
            return false;
        }

        public bool isEmpty()
        {
            // A row counts as empty when no item id has been chosen, whatever its quantity or
            // price.
            return string.IsNullOrWhiteSpace(txt_ItemString.lbl_ItemId.Text);
        }
    }
}
