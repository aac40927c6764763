/*
 * Builds and checks the sub-item rows shown inside an expanded item row. OpenPanelSubItem toggles
 * the row's height. When it expands, GetItems looks up the item's pairs and turns each into a
 * one-unit order detail, and LoadSubItems stacks a SubItemControl for each detail under the row's
 * number label and appends the detail to the row's odetSubItem list. ColorSubItem then compares
 * each new row's quantity with free stock and order quantities, painting it red, orange or dark
 * salmon, or restoring its alternating background. UpdateViewTotalWeight sums weights over that
 * same odetSubItem list.
 */
using GARDETIA.Classes;
using GARDETIA.Jalmetro2024.Global24;
using Microsoft.Win32;
using GARDETIA.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Controls.SubItemFolder
{
    public  class SubItemFunc
    {
        public static async Task GetItems(ItemControl itemControl)
        {
            // The related items of a gathering item are its item pairs.
            var found = ItemsPairs.AllItemsPairs(itemControl.txt_ItemString.lbl_ItemId.Text);
            if (found.Count > 0)
            {
                // Each pair becomes a new detail holding only its item id, and the next line sets
                // its quantity to 1, so a fresh sub-item starts at one unit.
                var odetSubItemNew = found.Select(it => new OrdersDet { theItemId = it.theItemId }).ToList();
                odetSubItemNew.ForEach(odet => { odet.Quantity = 1; });

                await LoadSubItems(itemControl, odetSubItemNew);
            }
        }
        public static async Task LoadSubItems(ItemControl itemControl,List<OrdersDet> odetSubItemNew)
        {
            foreach (var subOdet in odetSubItemNew)
            {
                // The count of odetSubItem is read before the Add further down, so it serves as
                // the new row's index and also fixes its position: with a row height of 30, the
                // third row (count 2) sits 5 + 60 pixels below the number label.
                var SubItemControl1 = new SubItemControl(itemControl.odetSubItem.Count, itemControl.PP, subOdet, itemControl, itemControl.txt_ItemString.lbl_ItemId.Text);

                // إضافة عنصر الى الغلاف
                SubItemControl1.PP.Top = itemControl.L_Number.Bottom + 5 + itemControl.odetSubItem.Count * SubItemControl1.PP.Height;
                SubItemControl1.PP.Width = itemControl.PP.Width;
                itemControl.PP.Controls.Add(SubItemControl1.PP);
                SubItemControl1.PP.Refresh();
                // The detail is appended only after the control is placed, so the next row's index
                // and offset grow by one.
                itemControl.odetSubItem.Add(subOdet);
                // Awaiting the check inside the loop colors rows one at a time in list order.
                await SubItemFunc.ColorSubItem(SubItemControl1);
            }
        }
        public static async Task Clear(ItemControl itemControl,bool withdata=false)
        {
        }
        public static async void OpenPanelSubItem(ItemControl itemControl)
        {
            // Opening and closing are debounced: the call is ignored if less than 300 ticks have
            // passed since the last toggle, whose tick is kept in the row's Tag.
            if (System.Environment.TickCount - Conv.ToDouble(itemControl.Tag) < 300)
            {
                return;
            }
            itemControl.Tag = System.Environment.TickCount.ToString();

            // A height under 300 is treated as collapsed: expanding sets it to 300 and loads the
            // pair items, and otherwise the row shrinks to fit its number label.
            if (itemControl.Height < 300)
            {
                itemControl.Height = 300;

                await GetItems(itemControl);
            }
            else
            {
                // On collapse the height is PP.Top plus L_Number.Bottom plus 10, and focus returns
                // to the quantity box.
                itemControl.Height = itemControl.PP.Top + itemControl.L_Number.Bottom + 10;
                itemControl.txt_Quantity.Focus();
            }
        }
        public static async Task SetHeaderImage(ItemControl itemControl)
        {
            await Task.Delay(100);
            itemControl.P_OpenProfile.Image = GARDETIA.Properties.Resources.GroupOfItems;
        }
        public static async Task UpdateViewTotalWeight(ItemControl itemControl)
        {
            await Task.Delay(500);
            // Quantities count by absolute value, so with weights of 1.5 each, quantities 2 and -3
            // give 7.5.
            double TotalWeight = itemControl.odetSubItem.Sum(it => Math.Abs(it.Quantity) * SubItem.retreiveWeight(it.theItemId, itemControl.form.DB24.cmd24));
            // Four decimals with grouping, then commas removed: 12345.6 becomes "12,345.6000" and
            // then "12345.6000".
            itemControl.txt_TotWeight.Text = string.Format("{0:#,##0.0000}", TotalWeight).Replace(",", "");
            // Both weight fields are hidden while the total is zero.
            itemControl.txt_TotWeight.Visible = TotalWeight > 0;
            itemControl.L_TotalWeight.Visible = TotalWeight > 0;
        }
		public static async Task<bool> ColorSubItem(SubItemControl subItem)
		{
            // Starts true, and each shortage branch sets it false; the finally block reads it to
            // decide whether to restore the normal background.
            var flag = true;
			try
			{
				// منع الخصم
				if (StaticVars.UserNegativeAmount == "T" || string.IsNullOrWhiteSpace(subItem.lbl_ItemId.Text))
					return true;


				// تحضير البيانات
				var ColorString = "";
				var SizeString = "";
				var StoreId = subItem.itemControl.form.lbl_StoreId.Text;
				// Carries the invoice's own id only when an existing invoice is being edited,
				// otherwise "0".
				var InvoiceId = subItem.itemControl.form.formType == FormType.Invoice && subItem.itemControl.form.ProcessType == ProcessType.Edit
						  ? subItem.itemControl.form.invoice.InvoiceId.ToString() : "0";
				var ItemId = subItem.lbl_ItemId.Text;
				// Unparsable text leaves quantity at 0, which returns true before any stock check.
				double.TryParse(subItem.txt_Quantity.Text, out var quantity);
				if (quantity == 0)
					return true;
				// True when the OrderStatus table has any rows; it is passed as EnableOrderStatus
				// to both order-quantity lookups.
				var WithParent = OrderStatus.CountInDB(subItem.itemControl.form.DB24.cmd24) > 0 ;

				// كمية في الطلب قيد التنفيذ
				double OrderQuantityP = OrdersDet.GetOrderQuantity24(theItemId: subItem.lbl_ItemId.Text
					, StoreId: subItem.itemControl.form.formType == FormType.Order ? "" : subItem.itemControl.form.lbl_StoreId.Text
					, ColorStr: ColorString
					, SizeStr: SizeString
					, UnitId: ""
					, OrderId: subItem.itemControl.form.formType == FormType.Order && subItem.itemControl.form.order != null ? subItem.itemControl.form.order.OrderId.ToString() : ""
					, EnableOrderStatus: WithParent
					, Reserved: true
					, cmd1: subItem.itemControl.form.DB24.cmd24);

				// كمية في الطلب الجاهز
				double OrderQuantityI = OrdersDet.GetOrderQuantity24(theItemId: subItem.lbl_ItemId.Text
					, StoreId: subItem.itemControl.form.formType == FormType.Order ? "" : subItem.itemControl.form.lbl_StoreId.Text
					, ColorStr: ColorString
					, SizeStr: SizeString
					, UnitId: ""
					, OrderId: subItem.itemControl.form.formType == FormType.Order && subItem.itemControl.form.order != null ? subItem.itemControl.form.order.OrderId.ToString() : ""
					, EnableOrderStatus: WithParent
					, Reserved: false
					, cmd1: subItem.itemControl.form.DB24.cmd24);

				// The conditions below are tried in order and the first that holds wins: red when
				// the quantity exceeds free stock, then orange and dark salmon for the sums that
				// add the order quantities.
				double Free;
				double free_invoice;
				
				// فاتورة مبيعات
				if (subItem.itemControl.form.opType == OpType.Sell || subItem.itemControl.form.opType == OpType.Machine || subItem.itemControl.form.opType == OpType.ReturnBuy)
				{
					// Free stock is looked up for the item in the form's store, with empty color,
					// size and unit, and with InvoiceId as set above.
					Free = InvoicesDet.FreeQuantityItem24(ItemId, StoreId, ColorString, SizeString,"", InvoiceId, subItem.itemControl.form.DB24.cmd24);

					if (quantity>  Free) // غير واجد في اجمالي المخزن
					{
						await ColorRedControl(subItem, ColorString, SizeString);
						flag = false;
					}
					else if (quantity > Free + OrderQuantityP) // واجد في اجمالي المخزن(أو) كل الخصم من الطلب الجاهز
					{
						subItem.PP.BackColor = Color.Orange;
						flag = false;
					}
					else if (quantity > Free + OrderQuantityP + OrderQuantityI) // واجد في اجمالي المخزن و في الطلب قيد التنفيذ
					{
						subItem.PP.BackColor = Color.DarkSalmon;
						flag = false;
					}
				}
				else if (subItem.itemControl.form.opType == OpType.Buy || subItem.itemControl.form.opType ==  OpType.ReturnSell)
				{

					// Here the checks run only for a saved invoice (id above zero); any other form
					// leaves flag true.
					if (subItem.itemControl.form.formType == FormType.Invoice && subItem.itemControl.form.invoice!= null && subItem.itemControl.form.invoice.InvoiceId>0)
					{
						Free = InvoicesDet.FreeQuantityItem24(ItemId, StoreId, ColorString, SizeString,"","", subItem.itemControl.form.DB24.cmd24);
						// Sums the form's order lines for this item and store; because ColorString
						// and SizeString are empty, the color and size filters let every line
						// through.
						free_invoice =subItem.itemControl.form.order == null? 0: subItem.itemControl.form.order.OrderDetailList.FindAll(it => it.theItemId.Equals(ItemId) && it.StoreId.ToString() == StoreId
								&& (string.IsNullOrWhiteSpace(ColorString) || it.Color.Trim().EndsWith(ColorString.Trim()))
								&& (string.IsNullOrWhiteSpace(SizeString) || it.Size == SizeString)).Sum(it => it.Quantity);
						// The check uses order total minus row quantity: order lines totaling 10
						// with quantity 4 give 6, which against a Free of 5 turns the row red.
						if (free_invoice - quantity > Free) // غير واجد في اجمالي المخزن
						{
							await ColorRedControl(subItem, ColorString, SizeString);
							flag = false;
						}
						else if ((free_invoice - quantity) > Free + OrderQuantityP) // واجد في اجمالي المخزن(أو) كل الخصم من الطلب الجاهز
						{
							subItem.PP.BackColor = Color.Orange;
							flag = false;
						}
						else if ((free_invoice - quantity) > Free + OrderQuantityP + OrderQuantityI) // واجد في اجمالي المخزن و في الطلب قيد التنفيذ
						{
							subItem.PP.BackColor = Color.DarkSalmon;
							flag = false;
						}
					}
				}

			}
			catch (Exception ex)
			{ }
			finally
			{
				// Runs after early returns and swallowed exceptions too, and repaints the row by
				// its number's parity with the same styles InitColorANumber uses.
				if (flag)
				{
					if (int.Parse(subItem.LNumber.Text) % 2 != 0)
						ControlsStyle.PanelBackground(subItem.PP, 9, 4);
					else
						ControlsStyle.PanelBackground(subItem.PP, 0, 4);
				}

				CheckParentSubItem(flag, subItem.itemControl);
			}
			// True for early exits, for exceptions raised before any shortage branch, and when no
			// shortage was found.
			return flag;
		}

		private static void CheckParentSubItem(bool flag, ItemControl itemcontrol)
		{
		}

		/// <summary>
		/// Paints the row red, and on invoice forms also shows a negative-quantity warning naming
		/// the item plus any color or size.
		/// </summary>
		private static async Task ColorRedControl(SubItemControl itemControl, string ColorStr = "", string SizeStr = "")
        {
            itemControl.PP.BackColor = Color.Red;
            if (itemControl.itemControl.form.formType == FormType.Invoice)
            {
                var form = itemControl.itemControl.form;
                Messages.Show(form, $"كمية صنف ({itemControl.txt_ItemStr.Text}{(!string.IsNullOrWhiteSpace(ColorStr) ? " - " + ColorStr : "")}{(!string.IsNullOrWhiteSpace(SizeStr) ? " - " + SizeStr : "")}) تؤدي قيم سالبة", true, true, false);
                // Unless UserNegativeAmount is "F1", a loaded row's quantity text is reset to the
                // absolute value of its detail's stored quantity.
                if (StaticVars.UserNegativeAmount != "F1" && itemControl.Loaded)
                    itemControl.txt_Quantity.Text = Math.Abs(itemControl.odet.Quantity).ToString();
            }
        }
    }
}
