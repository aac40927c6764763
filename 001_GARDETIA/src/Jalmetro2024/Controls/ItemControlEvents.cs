/*
 * Wires one ItemControl row's child controls to handlers that keep the row's item, price, quantity
 * and totals consistent while the user edits it. The constructor subscribes every handler, but
 * view-only rows (JustView) get only the resize and profile-open handlers. Most edit handlers do
 * nothing until itemControl.Loaded is true, so filling the row in code does not trigger
 * recalculation. Once the row is loaded, a handler sets form.isWarning, recomputes with CalcTot or
 * UpdateTAmount, and then calls Serializer.SerializeData on the owning form. Item records are
 * cached per form in Ctx.ItemIds, and Ctx.ItemIdType supplies each item's sub-item, color and
 * serial settings.
 */
using ItemSearcher;
using JALMETRO_Cal;
using GARDETIA.Classes;
using GARDETIA.Global;
using static GARDETIA.Global.Enums;
using GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder;
using GARDETIA.Jalmetro2024.Controls.SubItemFolder;
using GARDETIA.Jalmetro2024.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using System.Drawing;
using static GARDETIA.Jalmetro2024.Scroller.DataItemControl;


namespace GARDETIA.Jalmetro2024.Controls
{
    public partial class ItemControlEvents
    {
        /// <summary>
        /// The row this instance serves; every handler reads and writes this control's fields and
        /// its owning form.
        /// </summary>
        ItemControl itemControl;

        public ItemControlEvents(ItemControl itemControl)
        {
            this.itemControl = itemControl;

            // Attached before the JustView return, so read-only rows also re-run InitTypes when
            // the panel resizes.
            this.itemControl.PP.Resize += PP_Resize;


            this.itemControl.P_OpenProfile.MouseDown += P_OpenProfile_MouseDown;

            // View-only rows stop here, so none of the editing, navigation or serialization
            // handlers below are attached to them.
            if (itemControl.JustView)
                return;

            this.itemControl.txt_ItemString.ItemSelected += Fill_lbl_ItemId;

            this.itemControl.txt_ItemString.lbl_ItemId.ItemUnselected += lbl_ItemId_ItemUnselected;

            this.itemControl.txt_PriceVal.TextChanged += txt_Price_TextChanged;
            this.itemControl.txt_Quantity.TextChanged += txt_Quantity_New_TextChanged;
            this.itemControl.txt_TotPrice.TextChanged += txt_TotPrice_TextChanged;

            this.itemControl.txt_Barcode.Click += Txt_Barcode_Click;

            this.itemControl.L_Price.Click += L_Price_Click;

            this.itemControl.txt_Note3.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_Note2.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_Note1.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_Bonus.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_PriceVal.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_Quantity.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_ItemString.KeyDown += MoveNext_KeyDown;

            this.itemControl.cmb_Unit.SelectedIndexChanged += Cmb_Unit_SelectedIndexChanged;
            this.itemControl.cmb_Unit.KeyDown += MoveNext_KeyDown;

            this.itemControl.txt_Quantity.TextChanged += txt_TotWeight_TextChanged;
            this.itemControl.txt_TotWeight.TextChanged += txt_TotWeight_TextChanged;

            this.itemControl.txt_Serial.Click += OpenSerialPanel_Click;
            // Enter is hooked as well as Click, so reaching the field with Tab behaves the same as
            // clicking it.
            this.itemControl.txt_Serial.Enter += OpenSerialPanel_Click;


            this.itemControl.txt_Date.KeyDown += MoveNext_KeyDown;
            this.itemControl.cmb_Date.KeyDown += MoveNext_KeyDown;

            this.itemControl.cmb_Date.DrawItem += comboBox1_DrawItem;
            this.itemControl.cmb_Date.DropDownClosed += comboBox1_DropDownClosed;
            // Losing focus is handled the same way as closing the date drop-down.
            this.itemControl.cmb_Date.LostFocus += comboBox1_DropDownClosed;
            
            this.itemControl.cmb_ShoesType.KeyDown += MoveNext_KeyDown;

            this.itemControl.txt_Size.KeyDown += MoveNext_KeyDown;
            this.itemControl.txt_Size.Click += Txt_Size_Click;
            this.itemControl.txt_Size.Enter += Txt_Size_Click;

            this.itemControl.cmb_Color.KeyDown += MoveNext_KeyDown;
            this.itemControl.cmb_Color.Click += Cmb_Color_Click;
            this.itemControl.cmb_Color.SelectedIndexChanged += Cmb_Color_SelectedIndexChanged;
            this.itemControl.L_Color.Click += Cmb_Color_Click;
        }

        /// <summary>
        /// When the item id is blank, the row is reset: it is cleared by its row number, form
        /// totals are refreshed, focus returns to the item text and item becomes an empty Items.
        /// The row menu is then added or removed by the label text, and the form is serialized.
        /// </summary>
        private async void lbl_ItemId_ItemUnselected(object sender, EventArgs e)
        {
            // A disabled id label means the row is locked, so unselection is ignored.
            if (!this.itemControl.txt_ItemString.lbl_ItemId.Enabled)
                return;


            this.itemControl.form.isWarning = true;

            if (string.IsNullOrWhiteSpace(this.itemControl.txt_ItemString.ItemId))
            {
                // L_Number.Text must hold an integer, because int.Parse throws a FormatException
                // on anything else.
                ClearAll(this.itemControl, int.Parse(this.itemControl.L_Number.Text), true);
                this.itemControl.form.UpdateTAmount(null, null);

                this.itemControl.txt_ItemString.Focus();

                this.itemControl.item = new Items();
            }


            if (string.IsNullOrWhiteSpace(this.itemControl.txt_ItemString.lbl_ItemId.Text))
                this.itemControl.LNumMenu.RemoveMenu();
            else
                this.itemControl.LNumMenu.CreateMenu();


            await Serializer.SerializeData(this.itemControl.form, FromStart: true);
        }
        /// <summary>
        /// Runs on item selection. For a loaded row it resolves the item record, rebuilds the
        /// type-dependent layout, loads unit equivalents, selects the matching unit, fetches the
        /// last price, and then loads date, shoe size and color data. Menu handling and
        /// serialization run even when the row is not loaded.
        /// </summary>
        private async void Fill_lbl_ItemId(object s, ItemSelectedEventArgs args)
        {
            if (!this.itemControl.txt_ItemString.lbl_ItemId.Enabled)
                return;

            if (this.itemControl.Loaded)
            {
                this.itemControl.form.isWarning = true;


                // The record is replaced only when the id changed, so selecting the same item
                // again keeps the current item object.
                if (this.itemControl.item.ItemId != this.itemControl.txt_ItemString.lbl_ItemId.Text)
                {
                    // On a cache miss the item is read through DB24.cmd24 and stored under its id.
                    // For example, picking "A1" on two rows reads it once and reuses it for the
                    // second row.
                    if (!this.itemControl.form.Ctx.ItemIds.ContainsKey(this.itemControl.txt_ItemString.lbl_ItemId.Text))
                    {
                        this.itemControl.item = Items.retreiveItem(
                          this.itemControl.txt_ItemString.lbl_ItemId.Text, this.itemControl.form.DB24.cmd24);
                        this.itemControl.form.Ctx.ItemIds.Add(this.itemControl.txt_ItemString.lbl_ItemId.Text, this.itemControl.item);
                    }
                    else
                    {
                        this.itemControl.item = this.itemControl.form.Ctx.ItemIds[this.itemControl.txt_ItemString.lbl_ItemId.Text];
                    }
                }

                await this.itemControl.itemControlStyle.InitTypes(this.itemControl.txt_ItemString.lbl_ItemId.Text);


                await LoadItemData.LoadUnitEquivalent(this.itemControl, true);


                if (StaticVars.EnableItemUnitEquivalent)
                {
                    // Requires cmb_Unit.DataSource to be a List<ItemUnitEquivalent> and the
                    // selected item to have at least one unit, because Units[0] is read.
                    var SelectedItem = (this.itemControl.cmb_Unit.DataSource as List<ItemUnitEquivalent>)
                        .FirstOrDefault(x => x.Id == args.Item.Units[0].Id);

                    if (SelectedItem != null)
                    {
                        // Setting SelectedItem to a different entry raises SelectedIndexChanged,
                        // so Cmb_Unit_SelectedIndexChanged can also refresh the price and barcode
                        // here.
                        this.itemControl.cmb_Unit.SelectedItem = SelectedItem;
                    }
                }


                if (!string.IsNullOrWhiteSpace(this.itemControl.txt_ItemString.lbl_ItemId.Text))
                {
                    // Writing the price raises txt_Price_TextChanged, which recalculates the row
                    // total and serializes the form.
                    this.itemControl.txt_PriceVal.Text = (await OFunctions.GetLastPriceControl(this.itemControl)).ToString();

                }

                await LoadItemData.LoadDateItem(this.itemControl, true);
                await LoadItemData.LoadShoesSizeItem(this.itemControl, true);
                await LoadItemData.LoadShoesColorItem(this.itemControl, true);
            }
            if (string.IsNullOrWhiteSpace(this.itemControl.txt_ItemString.lbl_ItemId.Text))
                this.itemControl.LNumMenu.RemoveMenu();
            else
                this.itemControl.LNumMenu.CreateMenu();

            await Serializer.SerializeData(this.itemControl.form, FromStart: true);
        }

        /// <summary>
        /// Any exception from building the price menu is swallowed, so a click never surfaces an
        /// error.
        /// </summary>
        private async void L_Price_Click(object sender, EventArgs e)
        {
            try
            {
                await itemControl.LNumMenu.CreatePriceMenu();
            }
            catch { }
        }

        private void Txt_Barcode_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only a left press acts. In header view it works as the form's back button; otherwise it
        /// needs a loaded row with a selected item.
        /// </summary>
        private async void P_OpenProfile_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            if (this.itemControl.HeaderView)
            {
                itemControl.form.btn_Back_Click(sender, e);
                return;
            }

            if (
                 string.IsNullOrWhiteSpace(this.itemControl.txt_ItemString.lbl_ItemId.Text) ||
                 !this.itemControl.Loaded)
            {
                return;
            }

            // Only the Aluminium and Gathering sub-item kinds open a panel; any other value leaves
            // the press without effect.
            switch (this.itemControl.form.Ctx.ItemIdType[this.itemControl.item.ItemId].SubItem)
            {
                case GARDETIA.Global.Enums.SubItem.Aluminium:
                    SubItemAlmFunc.OpenPanelSubItemAlm(this.itemControl);
                    break;
                case GARDETIA.Global.Enums.SubItem.Gathering:
                    SubItemFunc.OpenPanelSubItem(this.itemControl);
                    break;
            }
        }

        /// <summary>
        /// For an item that has color and is serial-tracked, a color change clears both serial
        /// lists, sets quantity to 0 and empties the serial text, so serials chosen under the
        /// previous color do not carry over.
        /// </summary>
        private async void Cmb_Color_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while the row is loading or when the form is only showing a document.
            if (!this.itemControl.Loaded ||
                this.itemControl.form.ProcessType == ProcessType.Show)
                return;

            if (
                    this.itemControl.form.Ctx.ItemIdType[this.itemControl.item.ItemId].Color == GARDETIA.Global.Enums.Color.Color && this.itemControl.form.Ctx.ItemIdType[this.itemControl.item.ItemId].Serial != GARDETIA.Global.Enums.Serial.None
                )
            {

                this.itemControl.form.isWarning = true;

                this.itemControl.ItemSerialList = new List<ItemSerialNew>();
                this.itemControl.RemovedItemSerialList = new List<ItemSerialNew>();

                // This assignment raises the quantity TextChanged handlers, which recalculate
                // totals and may show the zero-quantity warning.
                this.itemControl.txt_Quantity.Text = "0";

                this.itemControl.txt_Serial.Text = "";

                await Serializer.SerializeData(this.itemControl.form, FromStart: true);
            }
        }
        private async void Cmb_Color_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Each resize re-runs InitTypes for the current item so the type-dependent fields are laid
        /// out again.
        /// </summary>
        private async void PP_Resize(object sender, EventArgs e)
        {
            await this.itemControl.itemControlStyle.InitTypes(this.itemControl.item.ItemId);
        }

        /// <summary>
        /// A unit change refreshes the price and barcode for the new unit, but only when unit
        /// equivalents are enabled, the row is loaded and the combo is enabled.
        /// </summary>
        private async void Cmb_Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!StaticVars.EnableItemUnitEquivalent || !this.itemControl.Loaded
                || !this.itemControl.cmb_Unit.Enabled)
            {
                return;
            }
            this.itemControl.txt_PriceVal.Text = (await OFunctions.GetLastPriceControl(this.itemControl)).ToString();

            var itemUnit = await OFunctions.GetItemUnit(this.itemControl);

            var barcode = itemUnit != null ? itemUnit.Barcode : "";

            // Only the first segment before HelperVars.SEP is shown; for example "123" SEP "456"
            // shows "123". With no unit found, the barcode becomes an empty string.
            this.itemControl.txt_Barcode.Text = barcode.Split(HelperVars.SEP)[0];
        }

        /// <summary>
        /// The size panel opens only when the shoes type shows the localized "ShoesSet" text.
        /// Because ShowDialog is modal, totals are recalculated only after it closes, and then
        /// focus moves to quantity.
        /// </summary>
        private async void Txt_Size_Click(object sender, EventArgs e)
        {
            if (this.itemControl.cmb_ShoesType.SelectedItem?.ToString() == Functions.getLangStr("ShoesSet")
                && this.itemControl.Loaded)
            {
                new SizePanel(this.itemControl).ShowDialog();

                await this.itemControl.CalcTot();

                this.itemControl.txt_Quantity.Focus();
                this.itemControl.txt_Quantity.Select();
            }

        }

        private async void OpenSerialPanel_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Owner-draw handler for cmb_Date, which fires only when the combo uses an owner-draw
        /// DrawMode. It draws each entry's text right-aligned (StringAlignment.Far) inside the item
        /// bounds. An index below zero draws nothing, and drawing errors are swallowed.
        /// </summary>
        public void comboBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                ComboBox cmb = (ComboBox)sender;

                if (e.Index < 0)
                    return;
                string text = cmb.GetItemText(cmb.Items[e.Index]);

                e.DrawBackground();

                // Create the SolidBrush object
                StringFormat st = new StringFormat();
                st.Alignment = StringAlignment.Far;
                using (SolidBrush brush = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(text, e.Font, brush, e.Bounds, st);
                }


                e.DrawFocusRectangle();
            }
            catch
            {

            }
        }
        public void comboBox1_DropDownClosed(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Unless AllowZeroQuantity is "Y", the text is parsed with a leading "0", so an empty box
        /// reads as 0 and shows the warning, while "5" reads as 05 = 5 and does not. Text that is
        /// not numeric throws, and that exception is swallowed without a warning. The row is then
        /// recolored and goes through the shared recalculation.
        /// </summary>
        private async void txt_Quantity_New_TextChanged(object sender, EventArgs e)
        {
            if (!this.itemControl.Loaded || !this.itemControl.txt_Quantity.Enabled)
                return;


            try
            {
                if (StaticVars.AllowZeroQuantity != "Y"
                    && double.Parse("0" + this.itemControl.txt_Quantity.Text) == 0)
                {
                    Messages.ShowError(this.itemControl.form, "تحذير: الكمية صفر", true, true);
                }
            }
            catch { }


            await OFunctions.ColorItemControl(this.itemControl, false);

            this.txt_Quantity_TextChanged(sender, e);
        }

        private async void txt_Price_TextChanged(object sender, EventArgs e)
        {
            if (!this.itemControl.Loaded)
                return;

            // The price label background is cleared only when CheckSellLimited returns true;
            // otherwise its color is left as it is.
            if (await OFunctions.CheckSellLimited(this.itemControl))
            {
                this.itemControl.L_Price.BackColor = System.Drawing.Color.Transparent;
            }

            txt_Quantity_TextChanged(sender, e);
        }

        /// <summary>
        /// Shared by the price and quantity handlers: it marks the form changed, recomputes the row
        /// total and then serializes the form.
        /// </summary>
        private async void txt_Quantity_TextChanged(object sender, EventArgs e)
        {
            if (!this.itemControl.Loaded)
                return;

            this.itemControl.form.isWarning = true;

            await this.itemControl.CalcTot();

            await Serializer.SerializeData(this.itemControl.form, FromStart: true);
        }

        /// <summary>
        /// A change to the row total updates the form-level amount before saving.
        /// </summary>
        private async void txt_TotPrice_TextChanged(object sender, EventArgs e)
        {
            if (!this.itemControl.Loaded)
                return;

            this.itemControl.form.isWarning = true;

            this.itemControl.form.UpdateTAmount(null, null);

            await Serializer.SerializeData(this.itemControl.form, FromStart: true);
        }

        /// <summary>
        /// Runs for both weight and quantity edits, applying the aluminium rounding check before
        /// saving.
        /// </summary>
        private async void txt_TotWeight_TextChanged(object sender, EventArgs e)
        {
            if (!this.itemControl.Loaded)
                return;

            this.itemControl.form.isWarning = true;

            await OFunctions.isRoundAluminum(this.itemControl);
            await Serializer.SerializeData(this.itemControl.form, FromStart: true);
        }

        /// <summary>
        /// On Enter from the price field of the last row, the list scrolls down and focus moves to
        /// this row's item text when OneStep is set, or to the first visible row otherwise. Any
        /// other Enter is suppressed and replaced by a TAB keystroke, which moves focus along the
        /// tab order. Errors are swallowed.
        /// </summary>
        public void MoveNext_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                try
                {
                    if (sender == this.itemControl.txt_PriceVal &&
                        this.itemControl.form.ItemVScroll.IsLastOne(this.itemControl))
                    {
                        this.itemControl.form.ItemVScroll.Scroll_D_Click(null, null);
                        if (this.itemControl.form.ItemVScroll.OneStep)
                            this.itemControl.txt_ItemString.Focus();
                        else
                            this.itemControl.form.ItemVScroll.MyControl[0].SetFocus();

                        return;
                    }

                    // Suppressing the key stops the Enter itself from reaching the control before
                    // the TAB is sent.
                    e.Handled = e.SuppressKeyPress = true;

                    SendKeys.Send("{TAB}");
                }
                catch
                {

                }
            }
            else if (sender == this.itemControl.txt_Quantity || sender == this.itemControl.txt_PriceVal)
            {

                TextBox txt = (TextBox)sender;

                // Check if the pressed key is the "+" key
                if ((e.KeyCode == Keys.Add) && txt.Tag != null
                    && int.TryParse(txt.Tag.ToString(), out int ctrlBtn))
                {
                    // Open the calculator form and perform further actions
                    try
                    {
                        using JALMETRO_Cal.JALMETRO_Cal calculator = new("");
                        // The calculator result is written only when the dialog returns OK. That
                        // write raises the box's TextChanged handlers, so totals are recalculated
                        // as if the value had been typed.
                        if (calculator.ShowDialog() == DialogResult.OK)
                        {
                            txt.Text = calculator.accumulator.ToString();
                        }
                    }
                    catch { }
                }
            }
        }

    }
}
