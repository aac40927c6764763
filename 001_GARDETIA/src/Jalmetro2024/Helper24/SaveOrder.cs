/*
 * Gathers the POS form's header fields and item lines into form.order, serializes the form data,
 * updates last prices, and then inserts or updates the order row depending on ProcessType. GetData
 * fills two serial dictionaries keyed by detail id, one for serials shown on screen and one for
 * serials taken off it. SaveSerial uses both after the order row is written, because it stamps
 * every serial with form.order.OrderId. All database reads and writes go through the shared
 * form.DB24.cmd24 command.
 */
using GARDETIA;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Jalmetro2024.Helper24.Helpers;
using GARDETIA.Jalmetro2024.Scroller;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using System.Data;

namespace GARDETIA.Jalmetro2024.Helper24
{

    public class SaveOrder
    {
        /// <summary>
        /// If form.isError is set after gathering and serializing the data, no order row is written
        /// and false is returned. The flag is reset so the next attempt can proceed. A ProcessType
        /// other than Edit or Add skips the order write but still runs SaveSerial.
        /// </summary>
        public static async Task<bool> Save(POSFORM form)
        {
            StaticVars.LogStage(form, "Start ", "SaveOrder Save");
            Dictionary<int, List<OrderItemSerial>> ODicSerial = [];
            Dictionary<int, List<OrderItemSerial>> ODicSerialRemoved = [];

            // Only the order-serial dictionaries are passed here, so the ItemSerialNew ones stay
            // null.
            await SaveOrder.GetData(form, null, null, ODicSerial, ODicSerialRemoved);
            await Serializer.SerializeData(form, true);

            if (form.isError)
            {
                Messages.Show(form, "أعد المحاولة", true);
                form.isError = false;
                return false;
            }
            await SaveShared.UpdateLastPrice(form);

            if (form.ProcessType == ProcessType.Edit)
            {
                StaticVars.LogStage(form, "Start ", "order.update");
                form.order.update(form.DB24.cmd24);
                StaticVars.LogStage(form, "End ", "order.update");
            }
            else if (form.ProcessType == ProcessType.Add)
            {
                StaticVars.LogStage(form, "Start ", "order.insert");
                form.order.insert("orders", false, form.DB24.cmd24);
                StaticVars.LogStage(form, "End ", "order.insert");
            }

            await SaveOrder.SaveSerial(form, ODicSerial, ODicSerialRemoved);

            StaticVars.LogStage(form, "End ", "SaveOrder Save");
            return true;
        }
        /// <summary>
        /// Saves each on-screen serial, deletes those listed as removed, and on Edit also deletes
        /// any stored serial of the order whose SerialId no longer appears on screen. For example,
        /// if the database holds 4, 5 and 7 and the screen shows 4, 7 and a new serial with id 0,
        /// the new one is inserted, 4 and 7 are updated and 5 is deleted.
        /// </summary>
        private static async Task SaveSerial(POSFORM form, Dictionary<int, List<OrderItemSerial>> ODicSerials, Dictionary<int, List<OrderItemSerial>> ODicRemovedSerial)
        {
            StaticVars.LogStage(form, "Start ", "SaveSerial");
            List<OrderItemSerial> AllSerialsInDB = null;
            if (form.ProcessType == ProcessType.Edit)
            {
                // This snapshot is taken before any inserts, so serials inserted below are not in
                // it and the final sweep cannot remove them.
                AllSerialsInDB = OrderItemSerial.GetItemSerialByInvId(form.order.OrderId.ToString(), form.DB24.cmd24);
            }

            foreach (KeyValuePair<int, List<OrderItemSerial>> DetIdSerials in ODicSerials)
            {
                foreach (OrderItemSerial Serial in DetIdSerials.Value)
                {
                    OrderItemSerial curserial = Functions.CopyObject(Serial);
                    curserial.OrderId = form.order.OrderId;
                    curserial.DetId = DetIdSerials.Key;
                    curserial.OrderType = form.order.orderType;

                    // SerialId 0 marks a serial not yet stored, so it is inserted; any other id is
                    // updated in place.
                    if (curserial.SerialId == 0)
                    {
                        await curserial.Insert(form.DB24.cmd24);
                    }
                    else
                    {
                        await curserial.Update(form.DB24.cmd24);
                    }
                }
            }

            foreach (KeyValuePair<int, List<OrderItemSerial>> DetIdSerial in ODicRemovedSerial)
            {
                foreach (OrderItemSerial curserial in DetIdSerial.Value)
                {
                    if (curserial.SerialId != 0 && curserial.OrderId == curserial.OrderId)
                    {
                        await curserial.Delete(form.DB24.cmd24);
                    }
                }
            }

            if (form.ProcessType == ProcessType.Edit && AllSerialsInDB != null && AllSerialsInDB.Count > 0)
            {
                // Null lists are skipped so that SelectMany does not throw.
                List<OrderItemSerial> allInScreen = ODicSerials.Values.Where(v => v != null).SelectMany(v => v).ToList();
                foreach (OrderItemSerial SerialDB in AllSerialsInDB)
                {
                    if (allInScreen.FirstOrDefault(it => it.SerialId == SerialDB.SerialId) == null)
                    {
                        await SerialDB.Delete(form.DB24.cmd24);
                    }
                }
            }

            StaticVars.LogStage(form, "End ", "SaveSerialOrder");
        }

        /// <summary>
        /// Copies header values from the form controls into form.order and rebuilds OrderDetailList
        /// from the item scroller. The four serial dictionaries are passed through to getOrdersDets
        /// to be filled. lbl_StoreId must hold an integer, or int.Parse throws.
        /// </summary>
        public static async Task GetData(POSFORM form,
            Dictionary<int, List<ItemSerialNew>> DicInvSerial = null,
            Dictionary<int, List<ItemSerialNew>> DicInvSerialRemoved = null,
            Dictionary<int, List<OrderItemSerial>> ODicInvSerial = null,
            Dictionary<int, List<OrderItemSerial>> ODicInvSerialRemoved = null)
        {
            int StoreId = int.Parse(form.lbl_StoreId.Text);
            form.order.orderType = form.opType.ToString();
            form.order.theAccountId = form.lbl_AccId.Text;
            form.order.OrderDate = form.txt_Date.Value;
            form.order.ManualId = form.txt_ManualId.Text;
            form.order.OrderNote = form.txt_Note.Text;
            form.order.NoteInVis = form.txt_NoteInVis.Text;
            // Prefixing "0" lets an empty text parse as zero: "" becomes "0", and "3" becomes
            // "03", which parses as 3. Non-numeric text still throws.
            form.order.CurrId = int.Parse("0" + form.lbl_Curr1.Text);
            form.order.CurrVal = double.Parse("0" + form.txt_Curr2.Text);
            form.order.ImagesCount = form.lvImages.Items.Count;
            // The list is cleared first so that a repeated save does not duplicate detail rows.
            form.order.OrderDetailList.Clear();
            List<OrdersDet> ordDet = await GetItemControl.getOrdersDets(form.ItemVScroll, null, DicInvSerial, DicInvSerialRemoved, ODicInvSerial, ODicInvSerialRemoved);
            ordDet.ForEach(it =>
            {
                it.StoreId = StoreId;
                form.order.OrderDetailList.Add(OrdersDet.orderDetFromOrderDet(it, true));
            });
        }
    }
}
