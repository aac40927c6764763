/*
 * Styles and lays out one item row (an ItemControl) for the current item. InitColorANumber sets
 * the row number and alternating colours, then defers to LNumberBackColor so a status colour can
 * override the number's parity colour. InitTypes first repositions the searcher group via
 * SearcherWidth, then loads the item's type settings. From them it builds parallel label, box and
 * weight lists. These lists drive the visibility, tab order and proportional bounds of the fields
 * left of the searcher.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Style;

namespace GARDETIA.Jalmetro2024.Controls
{
    public class ItemControlStyle
    {
        /// <summary>
        /// The row whose controls every method here repositions, recolours and shows or hides; set
        /// once in the constructor.
        /// </summary>
        private ItemControl itemControl;

        public ItemControlStyle(ItemControl itemControl)
        {
            this.itemControl = itemControl;
            // Translation runs once, at construction, over PP of the given control.
            StaticVars.TranslateGUI(itemControl.PP);
        }
        public async Task InitColorANumber(long idx)
        {
            // The number text written here is parsed again by LNumberBackColor's fallback branch,
            // so it must stay a plain integer.
            itemControl.L_Number.Text = idx.ToString();
            // Odd rows swap the two palette entries against even rows; for idx 3, PP gets
            // getColor(9, 0) and the number gets getColor(0, 0).
            if (idx % 2 != 0)
            {
                itemControl.PP.BackColor = ControlsStyle.getColor(9, 0);
                itemControl.L_Number.BackColor = ControlsStyle.getColor(0, 0);
            }
            else
            {
                itemControl.PP.BackColor = ControlsStyle.getColor(0, 0);
                itemControl.L_Number.BackColor = ControlsStyle.getColor(9, 0);
            }
            // Runs after the parity colours so a known status colour replaces the number's
            // background.
            LNumberBackColor(itemControl.OrderDet.Status);
        }
        /// <summary>
        /// Status "G", "R" and any value starting with "M" get fixed colours. Every other value
        /// restores the parity colour that InitColorANumber would give, recomputed from the number
        /// label's text.
        /// </summary>
        public void LNumberBackColor(string Status)
        {
            if (Status == "G")
            {
                itemControl.L_Number.BackColor = Color.Green;
            }
            else if (Status == "R")
            {
                itemControl.L_Number.BackColor = Color.Red;
            }
            else if (Status.StartsWith("M"))
            {
                itemControl.L_Number.BackColor = Color.Magenta;
            }
            else
            {
                itemControl.L_Number.BackColor = Int32.Parse(itemControl.L_Number.Text) % 2 != 0 ? ControlsStyle.getColor(0, 0) : ControlsStyle.getColor(9, 0);
            }
        }

        /// <summary>
        /// Returns early, with only the searcher resized, when itemid is blank or no type settings
        /// load. Otherwise each optional field is either hidden here or queued to be shown once the
        /// bounds are set.
        /// </summary>
        public async Task InitTypes(String itemid)
        {
            // Resize Searcher
            SearcherWidth();

            // No Item: hide everything except the searcher
            if (string.IsNullOrWhiteSpace(itemid))
            {
                // With no item, only the number, the searcher box, its id label and the item name
                // label remain visible; everything else in PP is hidden.
                foreach (Control control in itemControl.PP.Controls)
                {
                    if (control != itemControl.L_Number && control != itemControl.txt_ItemString.lbl_ItemId && control != itemControl.txt_ItemString && control != itemControl.L_ItemName)
                    {
                        control.Visible = false;
                    }
                }
                return;
            }

            // Add Item Types
            ItemsTypes24 IT24 = await LoadItemData.AddItemsTypes24RunTime(itemControl.form, itemid, itemControl.form.DB24.cmd24);
            // A null result leaves the fields' visibility as it was before this call.
            if (IT24 == null) { return; }

            // Resize Boxes
            List<Control> labels = new List<Control>();
            List<Control> boxes = new List<Control>();
            // labels, boxes and percent stay index-aligned: entry i of each describes the same
            // field, and percent holds that field's relative width weight for setBoxesBounds.
            List<double> percent = new List<double>();

            #region Type Labels & TextBoxes
            // ------------------------ Shoe Type ------------------------
            if (IT24.Size != GARDETIA.Global.Enums.Size.None)
            {
                labels.Add(itemControl.L_ShoesType);
                boxes.Add(itemControl.cmb_ShoesType);
                // This pair's visibility depends on the Size setting, the same test used for the
                // Size field below.
                percent.Add(1);
            }
            else
            {
                itemControl.cmb_ShoesType.Visible = itemControl.L_ShoesType.Visible = false;
            }

            // ------------------------ Color ------------------------
            if (IT24.Color != GARDETIA.Global.Enums.Color.None)
            {
                itemControl.L_Color.Cursor = Cursors.Hand;
                labels.Add(itemControl.L_Color);
                boxes.Add(itemControl.cmb_Color);
                percent.Add(1.5);
            }
            else
            {
                itemControl.cmb_Color.Visible = itemControl.L_Color.Visible = false;
            }

            // ------------------------ Size ------------------------
            if (IT24.Size != GARDETIA.Global.Enums.Size.None)
            {
                labels.Add(itemControl.L_Size);
                boxes.Add(itemControl.txt_Size);
                percent.Add(1);
            }
            else
            {
                itemControl.txt_Size.Visible = itemControl.L_Size.Visible = false;
            }

            // ------------------------ Quantity ------------------------
            if (IT24.SubItem == GARDETIA.Global.Enums.SubItem.Aluminium)
            {
                labels.Add(itemControl.L_TotalWeight);
                boxes.Add(itemControl.txt_TotWeight);
                percent.Add(1);

                // Aluminium rows relabel Quantity and Price with weight and per-kilogram wording
                // and add the total-weight field.
                itemControl.L_Quantity.Text = "الوزن الفعلي";
                itemControl.L_Price.Text = "سعر الكغم";

                itemControl.P_OpenProfile.Visible = true;
                itemControl.P_OpenProfile.Image = Image.FromFile("SystemFiles/V-Imgs/change.png");
            }
            else
            {
                itemControl.L_Quantity.Text = "الكمية";
                itemControl.L_Price.Text = "السعر";
                itemControl.txt_TotWeight.Visible = itemControl.L_TotalWeight.Visible = false;
                // Only the non-aluminium branch resets the number label's cursor to the default.
                itemControl.L_Number.Cursor = Cursors.Default;
                if (IT24.SubItem == GARDETIA.Global.Enums.SubItem.Gathering)
                {
                    itemControl.P_OpenProfile.Visible = true;
                    itemControl.P_OpenProfile.Image = Image.FromFile("SystemFiles/V-Imgs/change.png");
                }
                else
                {
                    itemControl.P_OpenProfile.Visible = false;
                }
            }
            // For aluminium items, Quantity is shown only when SecondGUI is false; other items
            // need just a non-None Quantity setting.
            if (IT24.Quantity != GARDETIA.Global.Enums.Digits.None && (IT24.SubItem != GARDETIA.Global.Enums.SubItem.Aluminium || !itemControl.SecondGUI))
            {
                labels.Add(itemControl.L_Quantity);
                boxes.Add(itemControl.txt_Quantity);
                percent.Add(1);
                // The Tag holds the enum member's name with every "D" removed; TextBox_Effects
                // receives that string.
                itemControl.txt_Quantity.Tag = IT24.Quantity.ToString().Replace("D", "");
                ControlsStyle.TextBox_Effects(itemControl.txt_Quantity, itemControl.txt_Quantity.Tag.ToString(), false);
            }
            else
            {
                itemControl.txt_Quantity.Visible = itemControl.L_Quantity.Visible = false;
            }

            // ------------------------ Serial ------------------------
            if (IT24.Serial > GARDETIA.Global.Enums.Serial.None)
            {
                percent.Add(3);
                boxes.Add(itemControl.txt_Serial);
                labels.Add(itemControl.L_Serial);
                // For serial-tracked items, quantity is editable except when the form's
                // ProcessType is Show.
                itemControl.txt_Quantity.Enabled = itemControl.form.ProcessType != ProcessType.Show;
            }
            else
            {
                itemControl.txt_Serial.Visible = itemControl.L_Serial.Visible = false;
                itemControl.txt_Quantity.Enabled = true;
            }

            // ------------------------ Date ------------------------
            if (IT24.IDate >= GARDETIA.Global.Enums.IDate.Date)
            {
                ControlsStyle.DateTimePicker_LangProblem(itemControl.txt_Date, "Date");
                // Buy operations and serial-tracked items get the free date picker; other cases
                // get the date combo. L_Date is added either way, so the lists stay aligned.
                if (itemControl.form.opType == OpType.Buy || IT24.Serial >= GARDETIA.Global.Enums.Serial.Serial)
                {
                    boxes.Add(itemControl.txt_Date);
                    percent.Add(2);
                }
                else
                {
                    boxes.Add(itemControl.cmb_Date);
                    percent.Add(2);
                }
                labels.Add(itemControl.L_Date);
            }
            else
            {
                itemControl.cmb_Date.Visible = itemControl.txt_Date.Visible = itemControl.L_Date.Visible = false;
            }

            // ------------------------ Bonus ------------------------
            if (IT24.Bonus.ToString() == itemControl.form.opType.ToString() || IT24.Bonus == GARDETIA.Global.Enums.Bonus.Both)
            {
                labels.Add(itemControl.L_Bonus);
                boxes.Add(itemControl.txt_Bonus);
                percent.Add(1);
                itemControl.txt_Bonus.Tag = 1;
            }
            else
            {
                itemControl.L_Bonus.Visible = itemControl.txt_Bonus.Visible = false;
            }

            // ------------------------ Price ------------------------
            if (IT24.Price != GARDETIA.Global.Enums.Digits.None && (IT24.SubItem != GARDETIA.Global.Enums.SubItem.Aluminium || !itemControl.SecondGUI))
            {
                labels.Add(itemControl.L_Price);
                boxes.Add(itemControl.txt_PriceVal);
                percent.Add(1);
                itemControl.txt_PriceVal.Tag = IT24.Price.ToString().Replace("D", "");
                ControlsStyle.TextBox_Effects(itemControl.txt_PriceVal, itemControl.txt_PriceVal.Tag.ToString(), false);
            }
            else
            {
                itemControl.txt_PriceVal.Visible = itemControl.L_Price.Visible = false;
            }

            // ------------------------ Note1 ------------------------
            if (IT24.Note >= GARDETIA.Global.Enums.Notes.Note1)
            {
                labels.Add(itemControl.L_Note1);
                boxes.Add(itemControl.txt_Note1);
                percent.Add(2);
            }
            else
            {
                itemControl.txt_Note1.Visible = itemControl.L_Note1.Visible = false;
            }

            // ------------------------ Note2 ------------------------
            if (IT24.Note >= GARDETIA.Global.Enums.Notes.Note2)
            {
                labels.Add(itemControl.L_Note2);
                boxes.Add(itemControl.txt_Note2);
                percent.Add(2);
            }
            else
            {
                itemControl.txt_Note2.Visible = itemControl.L_Note2.Visible = false;
            }

            // ------------------------ Note3 ------------------------
            if (IT24.Note >= GARDETIA.Global.Enums.Notes.Note3)
            {
                labels.Add(itemControl.L_Note3);
                boxes.Add(itemControl.txt_Note3);
                percent.Add(2);
            }
            else
            {
                itemControl.txt_Note3.Visible = itemControl.L_Note3.Visible = false;
            }

            // TabIndex
            int num = itemControl.cmb_Unit.TabIndex + 1;
            // Tab order follows on from the unit combo in the order fields were added. If
            // cmb_Unit.TabIndex is 10, the first box gets 11, the next 12, and so on.
            boxes.ForEach(it => { it.TabIndex = num++; });

            // ------------------------ Total Price ------------------------
            labels.Add(itemControl.L_TotalPrice);
            boxes.Add(itemControl.txt_TotPrice);
            percent.Add(1);

            // Reverse To Display Right To Left
            labels.Reverse();
            boxes.Reverse();
            percent.Reverse();

            // The right end of the searcher group, as set by SearcherWidth, is the leftmost
            // searcher element. That is the profile button for sub-items, otherwise the unit combo
            // when unit equivalents are enabled, otherwise the barcode box.
            int widthFreeSpace = 0;
            if (IT24.SubItem != GARDETIA.Global.Enums.SubItem.None)
            {
                widthFreeSpace = itemControl.P_OpenProfile.Left + 4;
            }
            else if (StaticVars.EnableItemUnitEquivalent)
            {
                widthFreeSpace = itemControl.L_Unit.Left + 4;
            }
            else
            {
                widthFreeSpace = itemControl.txt_Barcode.Left;
            }

            // Both calls receive the same weights array, so each label gets the horizontal span of
            // its box; labels use the name label's row at height 20, boxes the searcher's row at
            // height 30.
            ControlsStyle.setBoxesBounds(top: itemControl.L_ItemName.Top, height: 20, space: 2, minWidth: null, endMaxWidth: 2, endMinWidth: widthFreeSpace, percent.ToArray(), labels.ToArray());
            ControlsStyle.setBoxesBounds(top: itemControl.txt_ItemString.Top, height: 30, space: 2, minWidth: null, endMaxWidth: 2, endMinWidth: widthFreeSpace, percent.ToArray(), boxes.ToArray());
            #endregion

            itemControl.L_ItemName.BringToFront();
            // Queued fields become visible only after their bounds are set.
            labels.ForEach(it => it.Visible = true);
            boxes.ForEach(it => it.Visible = true);
            itemControl.txt_Barcode.Visible = itemControl.L_Barcode.Visible = true;
            if (StaticVars.EnableItemUnitEquivalent)
            {
                itemControl.cmb_Unit.Visible = itemControl.L_Unit.Visible = true;
            }

            // Resize ComboBoxes DropDown
            await FitComboBoxDropDownListSize(itemControl.cmb_Color);
        }
        /// <summary>
        /// Widens the drop-down to the widest item text plus 5 pixels and never shrinks it. With
        /// DropDownWidth 100 and item widths 80 and 120, it becomes 125. Every item is cast to
        /// NotesTypes while iterating.
        /// </summary>
        public async Task FitComboBoxDropDownListSize(ComboBox cb)
        {
            int width = cb.DropDownWidth;
            System.Drawing.Font font = cb.Font;
            foreach (NotesTypes item in cb.Items)
            {
                int newWidth = TextRenderer.MeasureText(item.Name, font).Width;
                width = (newWidth > width) ? newWidth : width;
            }
            cb.DropDownWidth = width + 5;
        }

        /// <summary>
        /// بتغيير الموقع الحالي للـ
        /// txt_ItemString
        /// txt_Barcode
        /// L_ItemName
        /// L_Barcode
        /// P_OpenProfile
        /// </summary>
        private void SearcherWidth()
        {
            // Skips layout while PP has no size, since the computed width would be zero.
            if (itemControl.PP.Width == 0 || itemControl.PP.Height == 0) return;
            // Any stored ratio above 0.5 is replaced with 0.35, and the replacement persists in
            // StaticVars.
            if (StaticVars.ItemSearcherWidth > 0.5) StaticVars.ItemSearcherWidth = 0.35;

            // For a PP width of 1000 and a ratio of 0.35, newWidth is 350.
            int newWidth = (int)(itemControl.PP.Width * StaticVars.ItemSearcherWidth);

            // An unchanged width means the layout is already in place, so nothing is moved.
            if (newWidth == itemControl.txt_ItemString.Width) return;

            itemControl.txt_ItemString.Top = itemControl.txt_Quantity.Top;
            itemControl.txt_ItemString.Width = newWidth;
            // Anchors the searcher 5 pixels left of the number label. Barcode, unit and profile
            // button then chain leftward from it, each 2 pixels apart.
            itemControl.txt_ItemString.Left = itemControl.L_Number.Left - itemControl.txt_ItemString.Width - 5;
            itemControl.txt_ItemString.BringToFront();

            itemControl.L_Barcode.Left = itemControl.txt_Barcode.Left = itemControl.txt_ItemString.Left - itemControl.txt_Barcode.Width - 2;
            itemControl.L_Unit.Left = itemControl.cmb_Unit.Left = itemControl.txt_Barcode.Left - itemControl.cmb_Unit.Width - 2;
            // The profile button sits left of the unit combo only when unit equivalents are
            // enabled, matching the free-space choice in InitTypes.
            itemControl.P_OpenProfile.Left = (StaticVars.EnableItemUnitEquivalent ? itemControl.cmb_Unit.Left : itemControl.txt_Barcode.Left) - itemControl.P_OpenProfile.Width - 2;
            itemControl.P_OpenProfile.Top = itemControl.txt_Barcode.Top;

            itemControl.L_ItemName.Width = newWidth / 2;
            // The name label takes half the searcher width over its right half. With newWidth 350
            // it is 175 wide and starts at the searcher's left plus 175.
            itemControl.L_ItemName.Left = itemControl.txt_ItemString.Left + itemControl.L_ItemName.Width;
            itemControl.L_Barcode.Top = itemControl.L_Unit.Top = itemControl.L_ItemName.Top;
            itemControl.txt_Barcode.Top = itemControl.cmb_Unit.Top = itemControl.txt_ItemString.Top;
            itemControl.L_ItemName.BringToFront();
        }
    }
}
