/*
 * Builds per-choice extra text for a sub-item row and decides the row's background color by
 * comparing its requested quantity with stock figures. getExtraData maps each entry of
 * form.ItemVScroll.choices to a string: "L" choices read custom data and word records from the
 * database, and other choices pick a field from the barcode split on SEP. ColorSubItem reads the
 * row's quantity, asks GetProfileItemQuantity whether it is available, and paints either the
 * alternating striped background or the warning color returned. The outcome is then passed to
 * CheckParentSubItem.
 */
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Style;
using MySql.Data.MySqlClient;
using static GARDETIA.Global.Functions;
using static GARDETIA.Global.HelperVars;

namespace GARDETIA.Jalmetro2024.Controls.SubItemAlmFolder;

public class SubItemAlmFunc
{
    /// <summary>
    /// Any exception, such as a repeated choice key or a choice whose suffix is not a number, ends
    /// the loop and returns the entries added so far.
    /// </summary>
    public static Dictionary<string,string> getExtraData(POSFORM form,SubItem subitem,SubItemCustom subItemCustom) {
        var temp = new Dictionary<string, string>();
        try {
            // A null subitem gives an empty field array, so only in-range barcode choices add
            // entries.
            var tmp = subitem?.Barcode.Split(SEP) ?? [];
            List<SubItemWords> subitemWords = null;
            foreach (var choice in form.ItemVScroll.choices) {
                if (choice.StartsWith("L") && subitem != null) {
                    // The word list is loaded once, at the first "L" choice, and reused for the
                    // later "L" choices.
                    if(subitem != null &&subitemWords == null) {
                        subitemWords = SubItemWords.AllSubItemWords(subitem.Id, "", form.DB24.cmd24);
                    }
                    switch(choice) {
                        case "L1":temp.Add(choice, subItemCustom==null?    null: subItemCustom.raf);break;
                        case "L2":temp.Add(choice, SubItemWords.retreiveSubItemString(subitem.ParentId,"", form.DB24.cmd24));break;
                        // L3 takes the second word and L4 the third; with too few words the entry
                        // is an empty string.
                        case "L3":temp.Add(choice, subitemWords.Count <= 1? "":subitemWords[1].WordString);break;
                        case "L4":temp.Add(choice, subitemWords.Count <= 2? "":subitemWords[2].WordString);break;
                    }
                } else {
                    // Non-"L" choices, and "L" choices when subitem is null, land here. For
                    // example "B2" gives index 1, the second barcode field; "L1" with a null
                    // subitem gives index 0 against an empty array, so no entry is added.
                    var index = int.Parse(choice.Substring(1))-1;
                    if (index < tmp.Length)
                    temp.Add(choice, tmp[index++]);
                }
            }
        }
        catch { }
        return temp;
}

    
    public static async Task GetAlumItems(ItemControl itemControl)
    {
    }

    public static async Task LoadSubItemsAlm(ItemControl itemControl, List<OrdersDetProfiles> odetAlmNew)
    {
    }

    public static async Task ClearAlum(ItemControl itemControl, bool withdata = false)
    {
    }
   
    
    public static async Task UpdateViewTotalWeight(ItemControl itemControl)
    {
    }

    public static async Task UpdateTotalSecondGUI(ItemControl itemControl)
    {
    }


    public static async Task ShowBarcodeCompany(ItemControl itemControl)
    {
    }

    public static async Task SwitchGUISubItem(ItemControl itemControl)
    {
    }

  

    public static async void OpenPanelSubItemAlm(ItemControl itemControl)
    {
    }

    public static async Task SetHeaderAlmImage(ItemControl itemControl)
    {
    }

    public static async Task ShowCompany(POSFORM form)
    {
        
    }

    /// <summary>
    /// Returns true when the row may keep its normal shading. Every early return still runs the
    /// finally block, which restores the stripes and reports true to CheckParentSubItem.
    /// </summary>
    public static async Task<bool> ColorSubItem(SubItemAlmControl subItemControl)
    {
        bool RetVal = true;
        try
        {
          
            // A UserNegativeAmount of "T" skips the stock check entirely.
            if (StaticVars.UserNegativeAmount == "T") return RetVal;
            if (string.IsNullOrWhiteSpace(subItemControl.lbl_SubItemId.Text)) return RetVal;
            // The sign of the quantity is ignored. Text that does not parse throws, and the
            // finally block then paints the stripes because RetVal is still true.
            var RequeredQnt = Math.Abs(double.Parse(subItemControl.txt_Quantity.Text));

            if (RequeredQnt == 0) return RetVal;
            string ColorString = "";
            // A color filter is passed only when the parent item's type uses colors; otherwise an
            // empty string is passed.
            if (subItemControl.itemControl.form.Ctx.ItemIdType[subItemControl.ParentItemId].Color ==
                Enums.Color.Color)
                ColorString = subItemControl.itemControl.cmb_Color.SelectedValue == null ? ""
                    : subItemControl.itemControl.cmb_Color.SelectedValue.ToString();
            var Result = await GetProfileItemQuantity(subItemControl.itemControl.form,
                subItemControl.subitem.Id, subItemControl.ParentItemId, ColorString, "", RequeredQnt);
            if (Result.Item1)
            {
                // Odd row numbers get background 9 and even ones get 0, matching InitColorANumber
                // in SubItemAlmStyle.
                if (int.Parse(subItemControl.LNumber.Text) % 2 != 0)
                    subItemControl.PP.PanelBackground(9, 4);
                else
                    subItemControl.PP.PanelBackground(0, 4);
            }
            else if (Result.Item2 == Color.Red)
            {
                await ColorRedControl(subItemControl, ColorString);
                RetVal = false;
            }
            else if (Result.Item2 != null)
            {   
                subItemControl.PP.BackColor = (Color)Result.Item2;
                RetVal = false;
            }

            // When the check fails with no color (a failed lookup), RetVal stays true, so the
            // finally block paints stripes while the method returns false.
            return (Result.Item1);
        }
        catch
        {
        }
        finally
        {
           // Skipped after a warning color was set, so that color stays visible.
           if (RetVal)
            {
                if (int.Parse(subItemControl.LNumber.Text) % 2 != 0)
                    subItemControl.PP.PanelBackground(9, 4);
                else
                    subItemControl.PP.PanelBackground(0, 4);
            }
            CheckParentSubItem(RetVal, subItemControl.itemControl);
        }

        return RetVal;
    }

    /// <summary>
    /// Paints the row red. On an invoice form it shows a message and, unless UserNegativeAmount is
    /// "F1", resets the quantity text to the saved line's absolute quantity when the control is
    /// loaded and has a saved line.
    /// </summary>
    static async Task ColorRedControl(SubItemAlmControl subItemControl, string ColorStr = "", string SizeStr = "")
    {
        subItemControl.PP.BackColor = Color.Red;
        if (subItemControl.itemControl.form.formType == FormType.Invoice)
        {
            Messages.Show(subItemControl.itemControl.form, getLangStr("OrderCauseZero"));
            if (StaticVars.UserNegativeAmount != "F1" && subItemControl.Loaded &&
                subItemControl.odetprof !=null)
                subItemControl.txt_Quantity.Text =
                    Math.Abs(subItemControl.odetprof.Quantity).ToString();
        }
    }

    /// <summary>
    /// Returns (true, null) when the quantity is available. Otherwise it returns false with Red
    /// when the stock alone falls short, Orange when stock less reserved falls short, and
    /// DarkSalmon when stock less reserved and ordered falls short. Any failure gives (false,
    /// null).
    /// </summary>
    public static async Task<Tuple<bool, Color?>> GetProfileItemQuantity(POSFORM form, string subitemid,string ParentItemId,
        string ColorString, string SizeString, double RequeredQnt = 0)
    {
        try
        {
            // Missing ids pass without any database query.
            if (string.IsNullOrWhiteSpace(subitemid) || string.IsNullOrWhiteSpace(ParentItemId))
                return new Tuple<bool, Color?>((true), null);
            if (RequeredQnt == 0)
                return new Tuple<bool, Color?>((true), null);
            // Whether any order status record exists is passed to both reserved-quantity queries.
            var invoiceExist = Classes.OrderStatus.CountInDB(form.DB24.cmd24) > 0;

            // The true flag asks for the reserved quantity and the false flag below for the
            // ordered quantity. On an order form the current order's id is passed; otherwise an
            // empty string is passed.
            var OdetQntReserved = OrdersDetProfiles.GetQuantityReserved(subitemid, ParentItemId, true,
                form.formType == FormType.Order && form.order != null ? form.order.OrderId.ToString() : "",
                ColorString, invoiceExist, form.DB24.cmd24);
            var DetOrderQnt = OrdersDetProfiles.GetQuantityReserved(subitemid, ParentItemId, false,
                form.formType == FormType.Order && form.order != null ? form.order.OrderId.ToString() : "",
                ColorString, invoiceExist, form.DB24.cmd24);

            if (form.opType == OpType.Sell || form.opType == OpType.Machine || form.opType == OpType.ReturnBuy)
            {
                // When an invoice is being edited, its id is passed; otherwise an empty string is
                // passed.
                var InvDetQnt = InvoicesDetProfiles.GetQuantity(subitemid, ParentItemId,
                    form.formType == FormType.Invoice && form.ProcessType == ProcessType.Edit ? form.invoice.InvoiceId.ToString() : "",
                    ColorString, form.DB24.cmd24);
                // Reserved and ordered are the order lines' outgoing quantities, so they narrow the
                // stock step by step. For example, with stock 10, reserved 3 and ordered 2, a
                // request of 11 gives Red, 8 gives Orange, 6 gives DarkSalmon and 5 passes.
                if (RequeredQnt > InvDetQnt) return new Tuple<bool, Color?>((false), Color.Red);
                if (RequeredQnt > InvDetQnt - OdetQntReserved) return new Tuple<bool, Color?>((false), Color.Orange);
                if (RequeredQnt > InvDetQnt - OdetQntReserved - DetOrderQnt) return new Tuple<bool, Color?>((false), Color.DarkSalmon);
                return new Tuple<bool, Color?>((true), null);
            }

            // For buying and sales returns, only a saved invoice is checked. Other cases fall
            // through and pass.
            if (form.opType == OpType.Buy || form.opType == OpType.ReturnSell)
            {
                if (form.formType == FormType.Invoice && form.invoice != null && form.invoice.InvoiceId > 0)
                {
                    var InvDetQnt = InvoicesDetProfiles.GetQuantity(subitemid, ParentItemId, "", ColorString, form.DB24.cmd24);
                    // Sums the linked order's profile lines for this sub-item, keeping only lines
                    // whose detail color ends with ColorString and whose size equals SizeString
                    // when these are given.
                    var OrderQnt = form.order == null ? 0 : form.order.OrderDetailList.Sum(det =>
                        det.odetProfList.FindAll(prof => prof.SubItemId == subitemid &&
                                (string.IsNullOrWhiteSpace(ColorString) || det.Color.Trim().EndsWith(ColorString.Trim())) &&
                                (string.IsNullOrWhiteSpace(SizeString) || det.Size == SizeString))
                            .Sum(itt => itt.Quantity));
                    // The order quantity left after this request is compared with stock. For
                    // example, with order 10 and request 4 the remainder is 6: stock 5 gives Red,
                    // while stock 7 with 2 reserved gives Orange.
                    if (OrderQnt - RequeredQnt > InvDetQnt) return new Tuple<bool, Color?>((false), Color.Red);
                    if (OrderQnt - RequeredQnt > InvDetQnt - OdetQntReserved) return new Tuple<bool, Color?>((false), Color.Orange);
                    if (OrderQnt - RequeredQnt > InvDetQnt - OdetQntReserved - DetOrderQnt) return new Tuple<bool, Color?>((false), Color.DarkSalmon);
                    return new Tuple<bool, Color?>((true), null);
                }
            }

            return new Tuple<bool, Color?>((true), null);
        }
        catch
        {
            // ColorSubItem treats this result as neither a pass nor a warning color.
            return new Tuple<bool, Color?>((false), null);
        }
    }

    private static void CheckParentSubItem(bool flag, ItemControl itemcontrol)
    {
    }
}
