using GARDETIA.Classes;
using GARDETIA.Jalmetro2024.Controls;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Scroller
{
    /// <summary>
    /// The list of item lines of a POS form. A fixed set of ItemControl rows (MyControl) is shown
    /// in the form's PAll panel and reused while scrolling; every line's values live in listCtrls,
    /// one dictionary per line keyed by the row's control names (see DataItemControl). Lines
    /// without an item id are blank lines.
    /// </summary>
    public class VerticalNewScroller
    {
        public POSFORM form;
        public List<Dictionary<string, object>> listCtrls = new List<Dictionary<string, object>>();
        public List<ItemControl> MyControl = new List<ItemControl>();
        /// <summary>Index in listCtrls of the line last added to or entered.</summary>
        public int ScrollLastIdx = -1;
        /// <summary>Scroll by one line instead of by a page; the current line is then always the one in MyControl[0].</summary>
        public bool OneStep;
        /// <summary>Number of rows on screen.</summary>
        public int NumofP2Records;
        public bool PauseChanges;
        public List<string> choices = new List<string>();

        readonly PictureBox Scroll_U, Scroll_D;
        readonly Control container;
        /// <summary>Index in listCtrls of the line shown in MyControl[0].</summary>
        int FirstIdx;

        public VerticalNewScroller(POSFORM form, PictureBox Scroll_U, PictureBox Scroll_D, string ScrollerName, Control KeysControl, bool OneStep)
        {
            this.form = form;
            this.Scroll_U = Scroll_U;
            this.Scroll_D = Scroll_D;
            this.OneStep = OneStep;
            container = form.PAll;

            var first = NewRow(0);
            NumofP2Records = Math.Max(1, container.ClientSize.Height / Math.Max(1, first.Height));
            for (int i = 1; i < NumofP2Records; i++)
                NewRow(i);

            Scroll_U.Click += Scroll_U_Click;
            Scroll_D.Click += Scroll_D_Click;
            container.MouseWheel += (s, e) => { if (e.Delta > 0) Scroll_U_Click(s, e); else Scroll_D_Click(s, e); };
            container.Resize += (s, e) => { foreach (var c in MyControl) c.Width = container.ClientSize.Width; };
        }

        ItemControl NewRow(int i)
        {
            var ic = new ItemControl(i, form);
            ic.Left = 0;
            ic.Top = i * ic.Height;
            ic.Width = container.ClientSize.Width;
            container.Controls.Add(ic);
            MyControl.Add(ic);
            int pos = i;
            ic.Enter += (s, e) => { if (!OneStep || pos == 0) ScrollLastIdx = FirstIdx + pos; };
            return ic;
        }

        #region Load

        public async Task LoadData(Orders order)
        {
            listCtrls = new List<Dictionary<string, object>>();
            FirstIdx = 0;
            ScrollLastIdx = -1;
            if (order != null)
            {
                // Each saved line is laid into the first row and read back as a line dictionary.
                int idx = 0;
                foreach (var odet in order.OrderDetailList)
                {
                    var ic = MyControl[0];
                    ic.Loaded = false;
                    ic.LoadInvoiceDet(OrdersDet.orderDetFromOrderDet(odet, true), idx + 1);
                    await ic.CalcTot();
                    ic.Loaded = true;
                    listCtrls.Add(DataItemControl.GetControlsData(ic));
                    idx++;
                }
                if (listCtrls.Count > 0) ScrollLastIdx = OneStep ? 0 : listCtrls.Count - 1;
            }
            await loadCurrent();
        }

        public async Task ReLoadData(Orders order)
        {
            await ClearAll();
            await LoadData(order);
            form.UpdateTAmount(null, null);
        }

        /// <summary>
        /// Shows the lines FirstIdx.. (under OneStep from the current line) in the rows; blank
        /// lines are added so every row has one.
        /// </summary>
        public async Task loadCurrent()
        {
            if (OneStep && ScrollLastIdx >= 0) FirstIdx = ScrollLastIdx;
            PauseChanges = true;
            try
            {
                await EnsureRows(FirstIdx + NumofP2Records);
                for (int i = 0; i < NumofP2Records; i++)
                    DataItemControl.LoadControlsData(MyControl[i], listCtrls[FirstIdx + i], FirstIdx + i + 1);
            }
            finally { PauseChanges = false; }
            ScrollButtons();
        }

        /// <summary>
        /// Reads the rows on screen back into their line dictionaries.
        /// </summary>
        public async Task getCurrent()
        {
            if (PauseChanges) return;
            await EnsureRows(FirstIdx + NumofP2Records);
            for (int i = 0; i < NumofP2Records; i++)
            {
                if (!MyControl[i].Loaded) continue;
                listCtrls[FirstIdx + i] = DataItemControl.GetControlsData(MyControl[i]);
            }
        }

        async Task EnsureRows(int count)
        {
            while (listCtrls.Count < count)
                listCtrls.Add(BlankRow());
        }

        Dictionary<string, object> BlankRow()
        {
            var dic = new Dictionary<string, object>();
            var ic = MyControl[0];
            foreach (Control c in ic.PP.Controls)
            {
                if (c == ic.L_Number) dic["Status"] = "B";
                else if (c.Name.StartsWith("L_")) continue;
                else if (c is ItemSearcher.ItemSearchBox s)
                {
                    dic[s.Name + "Enable"] = true;
                    dic[s.Name] = "";
                    dic[s.lbl_ItemId.Name] = "";
                }
                else if (c is TextBox || c is Label) dic[c.Name] = "";
                else if (c is ComboBox)
                {
                    dic[c.Name] = null;
                    dic[c.Name + "DataSource"] = null;
                }
                else if (c is DateTimePicker) dic[c.Name] = DateTime.Now;
                if (c == ic.txt_Size) dic[c.Name + "tag"] = "";
            }
            dic["Serials"] = new List<ItemSerialNew>();
            dic["SerialsRemoved"] = new List<ItemSerialNew>();
            dic["OSerials"] = new List<OrderItemSerial>();
            dic["OSerialsRemoved"] = new List<OrderItemSerial>();
            dic["PPBackClr"] = null;
            dic["Offer"] = false;
            return dic;
        }

        string ItemIdKey => MyControl[0].txt_ItemString.lbl_ItemId.Name;

        bool IsBlank(Dictionary<string, object> dic) => string.IsNullOrWhiteSpace(dic[ItemIdKey]?.ToString());

        #endregion

        #region Scrolling

        void ScrollButtons()
        {
            Scroll_U.Visible = FirstIdx > 0;
            Scroll_D.Visible = true;
        }

        async Task ScrollTo(int first)
        {
            if (first < 0) first = 0;
            if (first == FirstIdx) return;
            await getCurrent();
            FirstIdx = first;
            if (OneStep && ScrollLastIdx >= 0) ScrollLastIdx = first;
            await loadCurrent();
        }

        /// <summary>
        /// Brings line idx on screen and returns its row.
        /// </summary>
        async Task<ItemControl> Show(int idx)
        {
            await EnsureRows(idx + 1);
            await ScrollTo(OneStep ? idx : idx - idx % NumofP2Records);
            return MyControl[idx - FirstIdx];
        }

        public async void Scroll_U_Click(object sender, EventArgs e)
        {
            await ScrollTo(FirstIdx - (OneStep ? 1 : NumofP2Records));
        }

        public async void Scroll_D_Click(object sender, EventArgs e)
        {
            await ScrollTo(FirstIdx + (OneStep ? 1 : NumofP2Records));
        }

        public bool IsLastOne(ItemControl itemControl)
        {
            return MyControl.IndexOf(itemControl) == NumofP2Records - 1;
        }

        #endregion

        #region Lines

        /// <summary>
        /// Adds addType units of the item to the line that already holds it (same unit, size and
        /// colour, not an offer line), or puts it on the first blank line. A serial already on the
        /// invoice gives false.
        /// </summary>
        public async Task<bool> FindInsert(string ItemId, string Unit = "", string Serial = "", string Size = "", string Color = "", bool addFromSearchList = false, double addType = 1)
        {
            await getCurrent();
            if (!string.IsNullOrWhiteSpace(Serial) && (await getListSerials("")).Contains(Serial))
                return false;

            int idx = -1;
            for (int i = 0; i < listCtrls.Count; i++)
            {
                var dic = listCtrls[i];
                if (IsBlank(dic) || dic[ItemIdKey].ToString() != ItemId) continue;
                if (dic.ContainsKey("Offer") && dic["Offer"] is bool offer && offer) continue;
                if (StaticVars.EnableItemUnitEquivalent && !string.IsNullOrWhiteSpace(Unit)
                    && (dic[MyControl[0].cmb_Unit.Name] as ItemUnitEquivalent)?.ItemUnit != Unit) continue;
                if (!string.IsNullOrWhiteSpace(Size) && dic[MyControl[0].txt_Size.Name]?.ToString() != Size) continue;
                if (!string.IsNullOrWhiteSpace(Color) && dic[MyControl[0].cmb_Color.Name]?.ToString() != Color) continue;
                idx = i;
                break;
            }
            if (idx < 0)
            {
                idx = listCtrls.FindIndex(IsBlank);
                if (idx < 0) idx = listCtrls.Count;
            }
            await AddItem(ItemId, idx, Unit, Serial, Size, Color, addFromSearchList, addType);
            return true;
        }

        public async Task<bool> FindInsert(ItemSearcher.ItemResult item)
        {
            string unit = item.Units.Count > 0 ? item.Units[0].Name : "";
            return await FindInsert(item.ItemId, unit, "", "", "", addFromSearchList: true);
        }

        /// <summary>
        /// Adds addType units to line idx; a blank line gets the item with that quantity and its
        /// price from the price list.
        /// </summary>
        public async Task AddItem(string ItemId, int idx, string Unit = "", string Serial = "", string Size = "", string Color = "", bool addFromSearchList = false, double addType = 1)
        {
            if (idx < 0 || string.IsNullOrWhiteSpace(ItemId)) return;
            await getCurrent();
            var ic = await Show(idx);
            form.isWarning = true;

            if (!IsBlank(listCtrls[idx]))
            {
                double.TryParse(ic.txt_Quantity.Text, out double q);
                ic.txt_Quantity.Text = (q + addType).ToString();
            }
            else
            {
                var odet = new OrdersDet();
                odet.theItemId = ItemId;
                odet.Quantity = addType;
                odet.Size = Size;
                odet.Color = Color;
                var unitEquiv = StaticVars.EnableItemUnitEquivalent && !string.IsNullOrWhiteSpace(Unit)
                    ? ItemUnitEquivalent.AllItemUnitEquiv(ItemId, "", form.DB24.cmd24).FirstOrDefault(it => it.ItemUnit == Unit)
                    : null;
                double price = await Global.OFunctions.GetLastPrice(form, ItemId, unitEquiv != null ? Unit : "");
                if (unitEquiv != null)
                {
                    // Lines keep base-unit values; the row shows them in the chosen unit.
                    odet.UnitId = unitEquiv.Id;
                    odet.Quantity = addType * unitEquiv.Quantity;
                    price = unitEquiv.Quantity == 0 ? 0 : price / unitEquiv.Quantity;
                }
                odet.Price = price * (form.Crr.CurrVal == 0 ? 1 : form.Crr.CurrVal);
                if (!string.IsNullOrWhiteSpace(Serial))
                    ic.ItemSerialList = new List<ItemSerialNew> { new ItemSerialNew { ItemId = ItemId, SerialString = Serial, Quantity = 1 } };

                ic.Loaded = false;
                ic.LoadInvoiceDet(odet, idx + 1);
                ic.Loaded = true;
                await ic.CalcTot();
            }
            listCtrls[idx] = DataItemControl.GetControlsData(ic);
            ScrollLastIdx = idx;
            form.UpdateTAmount(null, null);
            await Serializer.SerializeData(form, true);
        }

        /// <summary>
        /// Deletes line idx; the lines after it move up.
        /// </summary>
        public async Task ClearControl(int idx)
        {
            await getCurrent();
            if (idx < 0 || idx >= listCtrls.Count) return;
            listCtrls.RemoveAt(idx);
            form.isWarning = true;
            if (ScrollLastIdx >= listCtrls.Count) ScrollLastIdx = listCtrls.Count - 1;
            await loadCurrent();
            form.UpdateTAmount(null, null);
            await Serializer.SerializeData(form, true);
        }

        public async Task ClearAll()
        {
            listCtrls = new List<Dictionary<string, object>>();
            FirstIdx = 0;
            ScrollLastIdx = -1;
            await loadCurrent();
            form.UpdateTAmount(null, null);
        }

        /// <summary>
        /// Scrolls to the first line of the item and focuses its quantity.
        /// </summary>
        public async Task FindGo(string ItemId)
        {
            await getCurrent();
            int idx = listCtrls.FindIndex(d => !IsBlank(d) && d[ItemIdKey].ToString() == ItemId);
            if (idx < 0) return;
            var ic = await Show(idx);
            ScrollLastIdx = idx;
            ic.txt_Quantity.Focus();
        }

        public void DisableItems(bool enable)
        {
            foreach (var ic in MyControl)
                ic.PP.Enabled = enable;
        }

        #endregion

        #region Values

        /// <summary>
        /// Sum of the line totals.
        /// </summary>
        public async Task<double> getTotal()
        {
            await getCurrent();
            string key = MyControl[0].txt_TotPrice.Name;
            double total = 0;
            foreach (var dic in listCtrls)
            {
                if (IsBlank(dic)) continue;
                if (double.TryParse(dic[key]?.ToString(), out double v)) total += v;
            }
            return total;
        }

        /// <summary>
        /// Quantity of the item (with that colour and size) over all lines, in base units.
        /// </summary>
        public async Task<double> getQuantityOfItem(string ItemId, string ColorString = "", string SizeString = "")
        {
            await getCurrent();
            double total = 0;
            foreach (var dic in listCtrls)
            {
                if (IsBlank(dic) || dic[ItemIdKey].ToString() != ItemId) continue;
                if (!string.IsNullOrWhiteSpace(ColorString) && dic[MyControl[0].cmb_Color.Name]?.ToString() != ColorString) continue;
                if (!string.IsNullOrWhiteSpace(SizeString) && dic[MyControl[0].txt_Size.Name]?.ToString() != SizeString) continue;
                double.TryParse(dic[MyControl[0].txt_Quantity.Name]?.ToString(), out double q);
                if (StaticVars.EnableItemUnitEquivalent && dic[MyControl[0].cmb_Unit.Name] is ItemUnitEquivalent unit)
                    q *= unit.Quantity;
                total += q;
            }
            return total;
        }

        /// <summary>
        /// Serials of every line except line number count (1-based).
        /// </summary>
        public async Task<List<string>> getListSerials(string count)
        {
            await getCurrent();
            int.TryParse(count, out int line);
            var serials = new List<string>();
            for (int i = 0; i < listCtrls.Count; i++)
            {
                if (i + 1 == line || !listCtrls[i].ContainsKey("Serials")) continue;
                if (listCtrls[i]["Serials"] is List<ItemSerialNew> list)
                    serials.AddRange(list.Select(it => it.SerialString));
            }
            return serials;
        }

        public async Task<List<OrdersDet>> getOrdersDets(List<ItemDate> listitemDates = null, Dictionary<int, List<ItemSerialNew>> DicInvSerial = null, Dictionary<int, List<ItemSerialNew>> DicInvSerialRemoved = null, Dictionary<int, List<OrderItemSerial>> ODicInvSerial = null, Dictionary<int, List<OrderItemSerial>> ODicInvSerialRemoved = null)
        {
            return await GetItemControl.getOrdersDets(this, listitemDates, DicInvSerial, DicInvSerialRemoved, ODicInvSerial, ODicInvSerialRemoved);
        }

        /// <summary>
        /// Lines the save expanded (the sizes of a shoe set carry their line's Col4 and item) are
        /// taken out of the details and the blank lines out of listCtrls, so that detail i belongs
        /// to line i.
        /// </summary>
        public async Task RemoveDuplicates(List<OrdersDet> listorderdet)
        {
            for (int i = listorderdet.Count - 1; i > 0; i--)
                if (listorderdet[i].Col4 != 0 && listorderdet[i].Col4 == listorderdet[i - 1].Col4 && listorderdet[i].theItemId == listorderdet[i - 1].theItemId)
                    listorderdet.RemoveAt(i);
            await getCurrent();
            listCtrls = listCtrls.Where(d => !IsBlank(d)).ToList();
            FirstIdx = 0;
            if (ScrollLastIdx >= listCtrls.Count) ScrollLastIdx = listCtrls.Count - 1;
        }

        /// <summary>
        /// Takes the gathering sub-item details out of the list and returns them grouped by their
        /// line (Col4).
        /// </summary>
        public async Task<Dictionary<int, List<OrdersDet>>> RemoveDuplicatesGath(List<OrdersDet> listorderdet)
        {
            var dic = new Dictionary<int, List<OrdersDet>>();
            for (int i = listorderdet.Count - 1; i >= 0; i--)
            {
                var det = listorderdet[i];
                bool sub = !string.IsNullOrWhiteSpace(det.SPCol7) && det.SPCol7 == GetParentId(listorderdet, i);
                if (!sub) continue;
                int key = (int)det.Col4;
                if (!dic.ContainsKey(key)) dic[key] = new List<OrdersDet>();
                dic[key].Insert(0, det);
                listorderdet.RemoveAt(i);
            }
            return dic;
        }

        static string GetParentId(List<OrdersDet> list, int i)
        {
            // A sub-item follows its parent line, which carries the same Col4 and its own id in
            // SPCol7.
            for (int j = i - 1; j >= 0; j--)
                if (list[j].Col4 == list[i].Col4 && list[j].theItemId == list[i].SPCol7)
                    return list[j].theItemId;
            return null;
        }

        #endregion
    }
}
