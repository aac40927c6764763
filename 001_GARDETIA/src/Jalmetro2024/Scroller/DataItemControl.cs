/*
 * Moves one item row's state between its on-screen ItemControl and the dictionary rows held in a
 * scroller's listCtrls. GetControlsData takes a snapshot of a row, LoadControlsData writes a
 * snapshot back into a control, and ClearAll resets a control to blank. The snapshot keys are
 * control names, plus the extra keys "Status", "Serials", "SerialsRemoved", "OSerials",
 * "OSerialsRemoved", "alm", "gath", "PPBackClr" and "Offer". LoadSerialsFromOrdertoInvoice and
 * SetOrdersDets rewrite those extra keys directly in listCtrls and then call the scroller's
 * loadCurrent. LoadControlsData and ClearAll are async void, so callers cannot await them or catch
 * their exceptions.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Controls;
using GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder;
using GARDETIA.Jalmetro2024.Controls.SubItemFolder;
using GARDETIA.Jalmetro2024.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Style;
using ItemSearcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Scroller
{
	public class DataItemControl
	{
		/// <summary>
		/// Returns false after showing an error for the first order serial that has no stock or too
		/// little stock. Rows handled before that failure keep their new "Serials" list.
		/// </summary>
		public static async Task<bool> LoadSerialsFromOrdertoInvoice(POSFORM form)
		{
			// The key for the item id is taken from the first control's label name. This works
			// because every row dictionary uses the same control names as its keys.
			string i_col = form.ItemVScroll.MyControl[0].txt_ItemString.lbl_ItemId.Name;
			foreach (Dictionary<string, object> d in form.ItemVScroll.listCtrls)
			{
				// Rows with an empty item id are skipped and keep their dictionaries unchanged.
				if (d[i_col].ToString().Length != 0)
				{
					List<ItemSerialNew> ctrlSerials = d.ContainsKey("Serials") ? (List<ItemSerialNew>)d["Serials"] : new List<ItemSerialNew>();
					List<OrderItemSerial> ctrlOSerials = d.ContainsKey("OSerials") ? (List<OrderItemSerial>)d["OSerials"] : new List<OrderItemSerial>();
					// For any form that is not an invoice, each order serial is checked against
					// available stock. The resulting list replaces "Serials".
					if (form.formType != FormType.Invoice) //Convert to Invoice Check for Available Qty
					{
						ctrlSerials.Clear();
						foreach (OrderItemSerial OSerial in ctrlOSerials)
						{
							ItemSerialNew serial = ItemSerialNew.GetAvailableQuantityFromSerial(OSerial.ItemId, OSerial.SerialString, form.opType, "", "0", form.DB24.cmd24);
							if (serial == null)
							{
								BeautifulDialog.ShowError("خطأ", "لا يوجد كميات كافية", RightToLeft.Yes);
								return false;
							}
							// The order quantity is compared by magnitude. For example, an order
							// quantity of -3 against an available 2 fails, because 3 > 2.
							if (Math.Abs(OSerial.Quantity) > serial.Quantity)
							{
								BeautifulDialog.ShowError("خطأ", "الكمية المطلوبة أكبر من الموجودة", RightToLeft.Yes);
								return false;
							}
							// The available-stock record is kept, but its quantity is overwritten
							// with the ordered amount, sign included.
							serial.Quantity = OSerial.Quantity;
							ctrlSerials.Add(serial);
						}
					}
					else
						ctrlSerials = ItemSerialNew.OrderSerialFromInvoiceSerial(ctrlOSerials);

					d["Serials"] = ctrlSerials;
				}
			}
			// Runs only after every row dictionary has been updated.
			await form.ItemVScroll.loadCurrent();
			return true;
		}


		/// <summary>
		/// Builds a new dictionary from the controls in PP, keyed by control name. Dictionary.Add
		/// throws if two controls share a name, or if a control is named like one of the fixed keys
		/// added with Add at the end.
		/// </summary>
		public static Dictionary<string, object> GetControlsData(ItemControl itemControl, bool CopyDet = true)
		{
			Dictionary<string, object> _Dic = new();
			foreach (Control c in itemControl.PP.Controls)
			{
				// Of the "L_" controls, only L_Number is recorded, as a status letter derived from
				// its back color.
				if (c.Name.StartsWith("L_"))
				{
					if (c == itemControl.L_Number)
					{
						_Dic.Add("Status", c.BackColor == System.Drawing.Color.Green ? "G" : c.BackColor == System.Drawing.Color.Red ? "R" : "B");
						// Magenta replaces the default "B" with "M". If OrderDet.Status contains
						// SEP, the part after the first SEP is appended. For example, a status of
						// "a{SEP}7" gives "M{SEP}7".
						if(c.BackColor == System.Drawing.Color.Magenta)
						{
							string color = "M";
							if (itemControl.OrderDet.Status.Contains(HelperVars.SEP))
								color = "M" + HelperVars.SEP + itemControl.OrderDet.Status.Split(HelperVars.SEP)[1];
							_Dic["Status"] = color;

                        }
                    }
				}
				else
				{
					if (c is ItemSearchBox itemsearch)
					{
						// Records whether the search box should be enabled on reload: true when it
						// is empty or currently enabled.
						_Dic.Add(itemsearch.Name + "Enable", itemsearch.Text.Length == 0 || c.Enabled);
						_Dic.Add(itemsearch.Name, c.Text);
						_Dic.Add(itemsearch.lbl_ItemId.Name, itemsearch.lbl_ItemId.Text);
					}
					else if (c is TextBox || c is Label)
						_Dic.Add(c.Name, c.Text);
					else if (c is ComboBox box)
					{
						// SelectedValue is preferred. SelectedItem is stored when no value member
						// yields a value. The data source is saved too, so the list can be rebuilt
						// on load.
						if (box.SelectedValue != null)
							_Dic.Add(c.Name, box.SelectedValue);
						else
							_Dic.Add(c.Name, box.SelectedItem);
						_Dic.Add(c.Name + "DataSource", box.DataSource);
					}
					else if (c is DateTimePicker date)
					{
						_Dic.Add(c.Name, date.Value);
					}
					// The Tag of txt_Size is kept under the key name + "tag". LoadControlsData
					// reads it back as a string.
					if (c == itemControl.txt_Size)						
						_Dic.Add(c.Name + "tag", c.Tag);
				}
            }

            // The row's four serial lists are stored through CopyObject. This way the dictionary
            // does not hold the control's own list instances.
            var _ItemSerialList = itemControl.ItemSerialList.CopyObject();
			var _RemovedItemSerialList = itemControl.RemovedItemSerialList.CopyObject();

			// A key is overwritten rather than added when a control name already produced it.
			if (_Dic.ContainsKey("Serials"))
				_Dic["Serials"] = _ItemSerialList;
			else
				_Dic.Add("Serials", _ItemSerialList);

			if (_Dic.ContainsKey("SerialsRemoved"))
				_Dic["SerialsRemoved"] = _RemovedItemSerialList;
			else
				_Dic.Add("SerialsRemoved", _RemovedItemSerialList);

			var _OrderItemSerialList = itemControl.OrderItemSerialList.CopyObject();
			var _OrderRemovedItemSerialList = itemControl.OrderRemovedItemSerialList.CopyObject();

			if (_Dic.ContainsKey("OSerials"))
				_Dic["OSerials"] = _OrderItemSerialList;
			else
				_Dic.Add("OSerials", _OrderItemSerialList);

			if (_Dic.ContainsKey("OSerialsRemoved"))
				_Dic["OSerialsRemoved"] = _OrderRemovedItemSerialList;
			else
				_Dic.Add("OSerialsRemoved", _OrderRemovedItemSerialList);

			// Aluminium profiles are stored only when the row has some and the item's type is
			// Aluminium. CopyDet is passed through to FromListProf.
			if (itemControl.odetAlm.Count != 0 && itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].SubItem == Enums.SubItem.Aluminium)
			{
				var _odetAlmtList = OrdersDetProfiles.FromListProf(itemControl.odetAlm, CopyDet);
				if (_Dic.ContainsKey("alm"))
					_Dic["alm"] = _odetAlmtList;
				else
					_Dic.Add("alm", _odetAlmtList);
			}

			// Gathering sub-items follow the same rule as the Aluminium profiles, under the "gath"
			// key.
			if (itemControl.odetSubItem.Count != 0 && itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].SubItem == Enums.SubItem.Gathering)
			{
				var _odetSubItemtList = OrdersDet.getFromListOrderDet(itemControl.odetSubItem, CopyDet);
				if (_Dic.ContainsKey("gath"))
					_Dic["gath"] = _odetSubItemtList;
				else
					_Dic.Add("gath", _odetSubItemtList);
			}
			_Dic.Add("PPBackClr", itemControl.PP.BackColor);
			_Dic.Add("Offer", itemControl.IsOffer);
            return _Dic;
		}

        /// <summary>
        /// Restores a snapshot from GetControlsData into the control. Display number idx drives the
        /// row's color and number. The flag Loaded stays false until the end, except on the early
        /// return after an unknown item id.
        /// </summary>
        public static async void LoadControlsData(ItemControl itemControl, Dictionary<string, object> Dic, int idx, bool CopyDet = true)
        {
            itemControl.Loaded = false;
            itemControl.txt_ItemString.DisableSearch();
            await itemControl.itemControlStyle.InitColorANumber(idx);
            ControlsStyle.RemoveEventTextBoxes(itemControl.PP);

            // OrderDet is replaced so that only a magenta status from the snapshot carries over
            // into it.
            itemControl.OrderDet = new OrdersDet();
            bool PrevEnable = true;
            // Controls are filled in TabIndex order, not in collection order as in
            // GetControlsData.
            foreach (Control c in itemControl.PP.Controls.Cast<Control>().OrderBy(c => c.TabIndex))
            {
                if (c.Name.StartsWith("L_"))
                {
                    if (c == itemControl.L_Number)
                    {
                        var backClr = Dic["Status"].ToString();
                        itemControl.itemControlStyle.LNumberBackColor(backClr);
                        // The inverse of the magenta encoding in GetControlsData: the part after
                        // SEP goes back into OrderDet.Status.
                        if (backClr.StartsWith("M") && backClr.Contains(HelperVars.SEP))
                        {
                            itemControl.OrderDet.Status = "M" + HelperVars.SEP + backClr.Split(HelperVars.SEP)[1];
                        }
                    }
                }
                else
                {
                    PrevEnable = c.Enabled;
                    if (c == itemControl.txt_ItemString)
                    {
                        // Uses the search box's text before it is overwritten below, combined with
                        // the saved "Enable" flag.
                        PrevEnable = itemControl.txt_ItemString.Text.Length == 0 || (bool)Dic[itemControl.txt_ItemString.Name + "Enable"];
                    }
                    // Each control is disabled while its value is set, then restored to
                    // PrevEnable.
                    c.Enabled = false;
                    if (c is ItemSearchBox itemsearch)
                    {
                        itemsearch.Text = Dic[itemsearch.Name].ToString();
                        itemsearch.lbl_ItemId.Text = Dic[itemsearch.lbl_ItemId.Name].ToString();

                    }
                    else if (c is TextBox || c is Label)
                        c.Text = Dic[c.Name].ToString();
                    else if (c is ComboBox box)
                    {
                        // The data source must be restored before the selection, so that the saved
                        // value can be found among the items.
                        box.DataSource = Dic[c.Name + "DataSource"];
                        await OFunctions.SetComboBoxVariables(itemControl, box);
                        var val = Dic[c.Name];
                        if (val != null)
						{
							// The unit combo is matched by ItemUnitEquivalent.Id, not by
							// reference. The first item with the same Id is selected.
							if (box == itemControl.cmb_Unit)
							{
								var val1 = ((ItemUnitEquivalent)val).Id;
								foreach (var item in box.Items)
								{
									if (((ItemUnitEquivalent)item).Id == val1)
									{
										box.SelectedItem = item;
										break;
									}
								}
                            }
							else
							{
								if (c == itemControl.cmb_ShoesType)
									box.SelectedItem = val;
								else
									box.SelectedValue = val;
							}
						}
                    }
                    else if (c is DateTimePicker date)
                    {
                        date.Value = (DateTime)Dic[c.Name];
                    }
					if (c == itemControl.txt_Size)
					{
						c.Tag = Dic[c.Name + "tag"].ToString();
					}
                    c.Enabled = PrevEnable;
                }
            }

            // An empty item id resets the row to a blank item and removes the number menu.
            if (string.IsNullOrWhiteSpace(itemControl.txt_ItemString.lbl_ItemId.Text))
            {
                itemControl.item = new Items();
                await itemControl.itemControlStyle.InitTypes(null);
                itemControl.LNumMenu.RemoveMenu();
            }
            else
            {
                // The item is looked up only when it differs from the one already loaded. The
                // form's ItemIds cache is tried first, and an item fetched from the database is
                // added to that cache.
                if (itemControl.item.ItemId != itemControl.txt_ItemString.lbl_ItemId.Text)
                {
                    if (!itemControl.form.Ctx.ItemIds.ContainsKey(itemControl.txt_ItemString.lbl_ItemId.Text))
                    {
                        itemControl.item = Items.retreiveItem(itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.form.DB24.cmd24);
                        if (itemControl.item == null)
                        {
                            // For an unknown id, the error is shown and the row is cleared using
                            // the number currently shown in L_Number. The rest of the snapshot is
                            // not loaded.
                            Global24.Messages.ShowError(itemControl.form, "أرقام بعض الأصناف غير موجودة (" + itemControl.txt_ItemString.lbl_ItemId.Text + ")");
                            itemControl.item = new Items();
                            ClearAll(itemControl, int.Parse(itemControl.L_Number.Text));
                            return;
                        }
                        itemControl.form.Ctx.ItemIds.Add(itemControl.txt_ItemString.lbl_ItemId.Text, itemControl.item);
                    }
                    else
                    {
                        itemControl.item = itemControl.form.Ctx.ItemIds[itemControl.txt_ItemString.lbl_ItemId.Text];
                    }
                }
                await itemControl.itemControlStyle.InitTypes(itemControl.txt_ItemString.lbl_ItemId.Text);

                await itemControl.LNumMenu.CreateMenu();
            }

            // Each serial list is emptied first, then replaced by a copy from the snapshot only
            // when the item uses serials and the key exists.
            itemControl.ItemSerialList.Clear();
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial != Enums.Serial.None && Dic.ContainsKey("Serials"))
            {
                var Serials = (List<ItemSerialNew>)Dic["Serials"];
                itemControl.ItemSerialList = Serials.CopyObject();
            }
            itemControl.RemovedItemSerialList.Clear();
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial != Enums.Serial.None && Dic.ContainsKey("SerialsRemoved"))
            {
                var Serials = (List<ItemSerialNew>)Dic["SerialsRemoved"];
                itemControl.RemovedItemSerialList = Serials.CopyObject();
            }

            itemControl.OrderItemSerialList.Clear();
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial != Enums.Serial.None && Dic.ContainsKey("OSerials"))
            {
                var Serials = (List<OrderItemSerial>)Dic["OSerials"];
                itemControl.OrderItemSerialList = Serials.CopyObject();
            }
            itemControl.OrderRemovedItemSerialList.Clear();
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].Serial != Enums.Serial.None && Dic.ContainsKey("OSerialsRemoved"))
            {
                var Serials = (List<OrderItemSerial>)Dic["OSerialsRemoved"];
                itemControl.OrderRemovedItemSerialList = Serials.CopyObject();
            }

            itemControl.odetAlm.Clear();
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].SubItem == Enums.SubItem.Aluminium && Dic.ContainsKey("alm"))
            {
                await SubItemAlmFunc.LoadSubItemsAlm(itemControl, OrdersDetProfiles.FromListProf((List<OrdersDetProfiles>)Dic["alm"], CopyDet));
                // The total weight is recomputed only when the text parses to exactly 0. Each
                // profile adds Quantity × Height × its database weight. For example, 2 × 3 × 1.5
                // shows as "9.0". Text that is not numeric is left as it is.
                if (double.TryParse(itemControl.txt_TotWeight.Text, out double Val) && Val == 0)
                    itemControl.txt_TotWeight.Text = itemControl.odetAlm.Sum(it => it.Quantity * it.Height * SubItem.retreiveWeight(it.SubItemId, itemControl.form.DB24.cmd24)).ToString("0.0");
                await OFunctions.isRoundAluminum(itemControl);
            }

            itemControl.odetSubItem.Clear();
            if (itemControl.form.Ctx.ItemIdType[itemControl.item.ItemId].SubItem == Enums.SubItem.Gathering && Dic.ContainsKey("gath"))
                await SubItemFunc.LoadSubItems(itemControl, OrdersDet.getFromListOrderDet((List<OrdersDet>)Dic["gath"], CopyDet));
            // A missing or null color is filled into Dic from the current panel color, so the
            // caller's dictionary gains the key.
            if (Dic.ContainsKey("PPBackClr") && Dic["PPBackClr"] != null)
            {
                itemControl.PP.BackColor = (System.Drawing.Color)Dic["PPBackClr"];
            }
            else
            {
                Dic["PPBackClr"] = itemControl.PP.BackColor;
            }
            // IsOffer becomes true only when "Offer" holds the boolean true. Any other value
            // leaves it false.
            itemControl.IsOffer = false;
            if (Dic.ContainsKey("Offer"))
            {
                var Offer = Dic["Offer"];
                if (Offer is bool && (bool)Offer)
                {
                    itemControl.IsOffer = (bool)Dic["Offer"];
                }
            }
            itemControl.txt_ItemString.EnableSearch();
            itemControl.Loaded = true;
        }

        /// <summary>
        /// Blanks every non-"L_" control in PP and resets L_Number to "B". With KeepNameSearcher
        /// set, the item search box keeps its text. Only odetAlm is cleared here. The serial lists,
        /// odetSubItem and OrderDet keep their contents.
        /// </summary>
        public static async void ClearAll(ItemControl itemControl, int idx, bool KeepNameSearcher = false)
        {
            itemControl.Loaded = false;
            itemControl.txt_ItemString.DisableSearch();
            await itemControl.itemControlStyle.InitColorANumber(idx);
            await itemControl.itemControlStyle.InitTypes(null);
            itemControl.odetAlm.Clear();
            bool PrevEnable = false;
            foreach (Control c in itemControl.PP.Controls)
            {
                if (c.Name.StartsWith("L_") || (KeepNameSearcher && c == itemControl.txt_ItemString))
                {
                    if (c == itemControl.L_Number)
                    {
                        itemControl.itemControlStyle.LNumberBackColor("B");
                    }
                }
                else
                {
                    PrevEnable = c.Enabled;
                    if (c == itemControl.txt_ItemString)
                    {
                        // An empty search box is re-enabled after clearing. Otherwise it keeps its
                        // current enabled state.
                        PrevEnable = itemControl.txt_ItemString.Text.Length == 0 || c.Enabled;
                    }
                    c.Enabled = false;
                    if (c is ItemSearchBox itemsearch)
                    {
                        itemsearch.Text = "";
                        itemsearch.lbl_ItemId.Text = "";

                    }
                    else if (c is TextBox || c is Label)
                        c.Text = "";
                    else if (c is ComboBox box)
                    {
                        // Any exception from changing the selection or detaching the data source
                        // is swallowed, so the remaining controls still get cleared.
                        try
                        {
                            if (box.Items.Count > 0)
                            {
                                // The shoe-type and unit combos fall back to their first item.
                                // Other combos lose their selection. All of them end with no data
                                // source.
                                if (c == itemControl.cmb_ShoesType || c == itemControl.cmb_Unit)
                                    box.SelectedIndex = 0;
                                else
                                    box.SelectedValue = null;
                            }
                            box.DataSource = null;
                        }
                        catch { }

                    }
                    else if (c is DateTimePicker date)
                        date.Value = DateTime.Now;
                    // The tags of txt_Serial and txt_Size are reset to an empty string.
                    if (c == itemControl.txt_Serial || c == itemControl.txt_Size)
                    {
                        c.Tag = "";
                    }
                    c.Enabled = PrevEnable;
                }
            }

            itemControl.txt_ItemString.EnableSearch();
            itemControl.Loaded = true;
        }

        /// <summary>
        /// Applies freshly loaded order details to the existing row dictionaries, pairing
        /// listorderdet[i] with scroller.listCtrls[i] by index. This requires listCtrls to have at
        /// least as many entries as listorderdet.
        /// </summary>
        public static async Task SetOrdersDets(VerticalNewScroller scroller, List<OrdersDet> listorderdet)
		{
			StaticVars.LogStage(scroller.form, $"Start ", nameof(SetOrdersDets));

			// Both duplicate passes run before the loop. The gathering pass returns sub-item lists
			// keyed by the integer value of Col4.
			await scroller.RemoveDuplicates(listorderdet);
			var dic = await scroller.RemoveDuplicatesGath(listorderdet);

			for (int i = 0; i < listorderdet.Count; i++)
			{
				var data = scroller.listCtrls[i];
				OrdersDet detail = listorderdet[i];
				// Profiles are replaced only on rows whose snapshot already had an "alm" key. They
				// are copied with CopyDet set to true.
				if (data.ContainsKey("alm"))
				{
					data["alm"] = OrdersDetProfiles.FromListProf(detail.odetProfList, true);
				}
				// The gathering list is replaced only when the row had "gath" and a list exists
				// for that detail's Col4.
				if (data.ContainsKey("gath") && dic.ContainsKey((int)listorderdet[i].Col4))
				{
					data["gath"] = dic[(int)listorderdet[i].Col4];
				}
				// When editing an invoice, serials are reloaded from the database by order id,
				// detail id and item id, and the removed list starts empty.
				if (scroller.form.formType == FormType.Invoice && scroller.form.ProcessType == ProcessType.Edit && data.ContainsKey("Serials"))
				{
					data["Serials"] = ItemSerialNew.GetListSerialInvDetItemId(detail.theOrderId, detail.DetId.ToString(), detail.theItemId, scroller.form.DB24.cmd24);
					data["SerialsRemoved"] = new List<ItemSerialNew>();
				}
				// Editing an order does the same as editing an invoice, but for the order serial
				// lists.
				if (scroller.form.formType == FormType.Order && scroller.form.ProcessType == ProcessType.Edit && data.ContainsKey("OSerials"))
				{
					data["OSerials"] = OrderItemSerial.GetListSerialInvDetItemId(detail.theOrderId, detail.DetId.ToString(), detail.theItemId, scroller.form.DB24.cmd24);
					data["OSerialsRemoved"] = new List<OrderItemSerial>();
				}
			}
			await scroller.loadCurrent();
			StaticVars.LogStage(scroller.form, $"End ", nameof(SetOrdersDets));

		}

	}
}
