/*
 * Links stock-cost rows to the purchase-invoice detail lines they draw from, then saves an invoice
 * with its accounting (money) record, in a first-in-first-out style. The putConnection* methods
 * walk cost rows (CostsDet) against purchase details that still have unused quantity, splitting a
 * cost row when one purchase line cannot cover it. They raise each purchase line's Used count, set
 * the row's Cost, and can add the linked value into the related money record's detail lines.
 * InsertInvoice and InsertInvoiceAsync insert or update the invoice, run the linking or the async
 * cost-linking helper, and then build, insert or update the money record. They share one
 * MySqlCommand, so the database writes within a call depend on the order the steps run in.
 */
using System;
using System.Collections.Generic;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using static GARDETIA.Global.HelperVars;
using static GARDETIA.Global.Functions;
using System.Linq;
using GARDETIA.Classes.Helper;
using System.Threading.Tasks;

namespace GARDETIA.Classes;

public partial class Invoices : ICloneable
{
    /// <summary>
    /// For each purchase detail in the list, pulls pending cost rows for the same item and store
    /// and links them to that detail until its Quantity minus Used reaches zero or no pending row
    /// is left. It returns only the value of the last row linked (Cost times Quantity), or 0 when
    /// nothing is linked, because num2 is overwritten rather than summed.
    /// </summary>
    private static double putConnectionsUsing(List<InvoicesDet> invoicedets, long storeId, MySqlCommand cmd1)
    {
        int num = invoicedets.Count;
        double num2 = 0.0;
        for (int i = 0; i < num; i++)
        {
            InvoicesDet invoicesDet = invoicedets[i];
            // Details whose item has ItemType "b_al" are skipped and get no links. The item is
            // looked up through the shared MySQLClass.cmd1, not through the cmd1 argument.
            if (!Items.retreiveItem(invoicesDet.theItemId, MySQLClass.cmd1).ItemType.Equals("b_al"))
            {
                // The remaining quantity (Quantity - Used) is passed on each fetch, so the next
                // pending row is asked for against what is still free. Example: Quantity 10 and
                // Used 4 asks for up to 6; after a row of 6 is linked, Used becomes 10 and the
                // loop stops.
                for (CostsDet costsDet = CostsDet.retriveInvoicePending(invoicesDet.theItemId, invoicesDet.Quantity - invoicesDet.Used, storeId, cmd1); invoicesDet.Quantity - invoicesDet.Used != 0.0 && costsDet != null; costsDet = CostsDet.retriveInvoicePending(invoicesDet.theItemId, invoicesDet.Quantity - invoicesDet.Used, storeId, cmd1))
                {
                    // relatedDetId is the detail's 1-based position in this list, not its DetId.
                    // Every link uses the first detail's invoice id, so the list is expected to
                    // hold details of a single invoice.
                    costsDet.relatedDetId = i + 1;
                    costsDet.relatedInvoiceId = invoicedets[0].theInvoiceId;
                    costsDet.Cost = invoicesDet.Price;
                    // Used grows by the cost row's full Quantity, with no cap at the detail's
                    // Quantity.
                    invoicesDet.Used = invoicesDet.Used + costsDet.Quantity;
                    // This is the value moved into the money record of the invoice that owns the
                    // cost row.
                    num2 = costsDet.Cost * costsDet.Quantity;
                    // The money record is looked up by the cost row's own invoice id, so the
                    // adjustment lands on the document that consumed the stock, not on the
                    // purchase.
                    Money moneyFromInvoiceId = Money.getMoneyFromInvoiceId(costsDet.theInvoiceId, cmd1, "money", "moneydet");
                    if (moneyFromInvoiceId != null)
                    {
                        foreach (MoneyDet item in moneyFromInvoiceId.MoneyDetailList)
                        {
                            // Money detail lines of type "2" get the value added to MoneyNeg and
                            // type "4" to MoneyPos; other types are left as they are.
                            switch (item.MoneyDetType)
                            {
                                case "2":
                                    item.MoneyNeg += num2;
                                    break;
                                case "4":
                                    item.MoneyPos += num2;
                                    break;
                            }
                        }
                        // The money record, the cost row and the purchase detail are each written
                        // back before the next pending row is fetched, so the next query sees the
                        // updated Used.
                        moneyFromInvoiceId.Update(cmd1, "money", "moneydet");
                    }
                    costsDet.update(cmd1);
                    invoicesDet.update(cmd1);
                }
            }
        }
        return num2;
    }

    /// <summary>
    /// Links each unlinked cost row (relatedInvoiceId 0) to purchase details of the same item in
    /// the order retriveInvoiceHasItem returns them. It returns the total linked value (sum of Cost
    /// times Quantity). Split rows are appended to costdets and not stored; the caller inserts
    /// them.
    /// </summary>
    public static double putConnectionOn(List<CostsDet> costdets, Invoices invoice, MySqlCommand cmd1, bool updateMoney = false)
    {
        double num = 0.0;
        int count = costdets.Count;
        for (int i = 0; i < count; i++)
        {
            CostsDet costsDet = costdets[i];
            // Rows that already carry a related invoice are skipped, which lets the method be
            // called again on a partly linked list.
            if (costsDet.relatedInvoiceId != 0)
            {
                continue;
            }
            // The store filter is always 0 in this overload, unlike the overload that takes
            // storeId.
            long storeId = 0;
            var invoiceHasItem = InvoicesDet.retriveInvoiceHasItem(costsDet.theItemId, storeId, cmd1);
            bool isConnectedBefore = false;
            int j = 0;
            // Stops at the first purchase line that covers the whole remaining quantity, or when
            // no purchase lines are left. If none covers it, the row keeps relatedInvoiceId 0 with
            // its quantity reduced by what the splits took.
            while (!isConnectedBefore && j != invoiceHasItem.Count)
            {
                double num2 = 0.0;
                // For any type other than "returnBuy", every purchase line is usable. For
                // "returnBuy", only lines whose purchase invoice has the same account as this
                // invoice are used.
                if (invoice.invoiceType != "returnBuy" || !(Invoices.retreiveInvoice(invoiceHasItem[j].theInvoiceId, MySQLClass.cmd1, "invoices", "invoicesdet").theAccountId != invoice.theAccountId))
                {
                    // True when the purchase line's free quantity (Quantity - Used) covers the
                    // whole cost row, so the row is linked to that line as it is.
                    if (costsDet.Quantity - (invoiceHasItem[j].Quantity - invoiceHasItem[j].Used) <= 0.0)
                    {
                        costsDet.Cost = invoiceHasItem[j].Price;
                        invoiceHasItem[j].Used = invoiceHasItem[j].Used + costsDet.Quantity;
                        costsDet.relatedDetId = invoiceHasItem[j].DetId;
                        costsDet.relatedInvoiceId = invoiceHasItem[j].theInvoiceId;
                        num += (costsDet.Cost * costsDet.Quantity);
                        num2 = costsDet.Cost * costsDet.Quantity;
                        invoiceHasItem[j].update(cmd1);
                        isConnectedBefore = true;
                    }
                    else
                    {
                        // Partial cover: a new row takes all the free quantity of this purchase
                        // line at its price, and the original row keeps the rest for the next
                        // line. Example: row quantity 10 against a line with Quantity 8 and Used 3
                        // gives a new row of 5 and leaves 5 on the original; a next line with 7
                        // free then takes the original row whole.
                        CostsDet costsDet2 = new CostsDet();
                        costsDet2.theInvoiceId = costsDet.theInvoiceId;
                        costsDet2.theItemId = costsDet.theItemId;
                        costsDet2.Price = costsDet.Price;
                        costsDet2.Cost = invoiceHasItem[j].Price;
                        // Free quantity can be zero, in which case a zero-quantity row is still
                        // created and appended.
                        costsDet2.Quantity = invoiceHasItem[j].Quantity - invoiceHasItem[j].Used;
                        costsDet.Quantity -= costsDet2.Quantity;
                        costsDet2.relatedDetId = invoiceHasItem[j].DetId;
                        costsDet2.relatedInvoiceId = invoiceHasItem[j].theInvoiceId;
                        // Rows are appended after count was read, so this loop never visits them.
                        // They are born linked.
                        costdets.Add(costsDet2);
                        // The purchase line is now fully used.
                        invoiceHasItem[j].Used = invoiceHasItem[j].Quantity;
                        num += (costsDet2.Cost * costsDet2.Quantity);
                        num2 = costsDet2.Cost * costsDet2.Quantity;
                        invoiceHasItem[j].update(cmd1);
                    }
                    // Only when asked does the linked value of this step get added into the money
                    // record of the cost row's invoice, using the same "2"/"4" rule as the other
                    // methods.
                    if (updateMoney)
                    {
                        Money moneyFromInvoiceId = Money.getMoneyFromInvoiceId(costsDet.theInvoiceId, cmd1, "money", "moneydet");
                        if (moneyFromInvoiceId != null)
                        {
                            foreach (MoneyDet item in moneyFromInvoiceId.MoneyDetailList)
                            {
                                switch (item.MoneyDetType)
                                {
                                    case "2":
                                        item.MoneyNeg += num2;
                                        break;
                                    case "4":
                                        item.MoneyPos += num2;
                                        break;
                                }
                            }
                            moneyFromInvoiceId.Update(cmd1, "money", "moneydet");
                        }
                    }
                }
                // j moves on after a full link too, but the loop condition then stops it because
                // isConnectedBefore is set.
                j++;
            }
        }
        // The sum covers both whole links and the split rows.
        return num;
    }

    /// <summary>
    /// Links only the first cost row, and only to one given purchase detail (theinvoiceid,
    /// thedetid) rather than searching. Returns the absolute linked value, or 0 when the list is
    /// empty, the row is already linked, or the detail has too little room.
    /// </summary>
    public static double putConnectionOnCommision(List<CostsDet> costdets, long theinvoiceid, long thedetid, long storeId, MySqlCommand cmd1, bool updateMoney = false)
    {
        double num = 0.0;
        if (costdets.Count == 0)
        {
            return num;
        }
        CostsDet costsDet = costdets[0];
        // An already linked first row leaves everything unchanged and returns 0.
        if (costsDet.relatedInvoiceId != 0)
        {
            return num;
        }
        // thedetid is narrowed to int for the lookup.
        InvoicesDet invoicesDet = InvoicesDet.retreiveInvoiceDet(theinvoiceid, (int)thedetid, cmd1);
        // The absolute value of Quantity + Used must fit within the detail's Quantity. Example:
        // Quantity 10, Used 4, row quantity 5 gives 9 <= 10, so it links; row quantity 7 gives 11,
        // so it does not.
        if (Math.Abs(costsDet.Quantity + invoicesDet.Used) <= invoicesDet.Quantity)
        {
            costsDet.Cost = invoicesDet.Price;
            // Used grows by the absolute quantity, so negative row quantities still count as
            // consumption.
            invoicesDet.Used += Math.Abs(costsDet.Quantity);
            costsDet.relatedDetId = invoicesDet.DetId;
            costsDet.relatedInvoiceId = invoicesDet.theInvoiceId;
            // Absolute value, so the result and the money adjustment are never negative.
            num = Math.Abs(costsDet.Cost * costsDet.Quantity);
            invoicesDet.update(cmd1);
        }
        // The money step runs even when the detail check failed. num is then 0, so the lines are
        // rewritten with nothing added.
        if (updateMoney)
        {
            Money moneyFromInvoiceId = Money.getMoneyFromInvoiceId(costsDet.theInvoiceId, cmd1, "money", "moneydet");
            if (moneyFromInvoiceId != null)
            {
                foreach (MoneyDet item in moneyFromInvoiceId.MoneyDetailList)
                {
                    switch (item.MoneyDetType)
                    {
                        case "2":
                            item.MoneyNeg += num;
                            break;
                        case "4":
                            item.MoneyPos += num;
                            break;
                    }
                }
                // The money record is saved with a null command here, not with cmd1.
                moneyFromInvoiceId.Update(null, "money", "moneydet");
            }
        }

        return num;
    }

    /// <summary>
    /// Same linking as the overload without a store, but it filters purchase lines by storeId and
    /// sets InsertMe. A whole-linked row and the source of a split get InsertMe false, while each
    /// new split row gets InsertMe true.
    /// </summary>
    public static double putConnectionOn(List<CostsDet> costdets, Invoices invoice, long storeId, MySqlCommand cmd1, bool updateMoney = false)
    {
        double num = 0.0;
        int count = costdets.Count;
        for (int i = 0; i < count; i++)
        {
            CostsDet costsDet = costdets[i];
            if (costsDet.relatedInvoiceId != 0)
            {
                continue;
            }
            var invoiceHasItem = InvoicesDet.retriveInvoiceHasItem(costsDet.theItemId, storeId, cmd1);
            bool isConnectedBefore = false;
            int j = 0;
            while (!isConnectedBefore && j != invoiceHasItem.Count)
            {
                double num2 = 0.0;
                // The account filter applies only when invoiceType is exactly "ReturnBuy". The
                // account is read with one GetVal query on the invoices table instead of loading
                // the full purchase invoice. A mismatching line is skipped without any linking.
                if (invoice.invoiceType == "ReturnBuy" && Functions.GetVal("theAccountId", "invoices", "invoiceid", (invoiceHasItem[j].theInvoiceId).ToString(), cmd1) != invoice.theAccountId)
                {
                    j++;
                    continue;
                }
                // Full cover check: row quantity minus free quantity (Quantity - Used) at or below
                // zero.
                if (costsDet.Quantity - (invoiceHasItem[j].Quantity - invoiceHasItem[j].Used) <= 0.0)
                {
                    costsDet.Cost = invoiceHasItem[j].Price;
                    invoiceHasItem[j].Used = invoiceHasItem[j].Used + costsDet.Quantity;
                    costsDet.relatedDetId = invoiceHasItem[j].DetId;
                    costsDet.relatedInvoiceId = invoiceHasItem[j].theInvoiceId;
                    num += (costsDet.Cost * costsDet.Quantity);
                    num2 = costsDet.Cost * costsDet.Quantity;
                    invoiceHasItem[j].update(cmd1);
                    // A row linked whole is marked not to be inserted by this step.
                    costsDet.InsertMe = false;
                    isConnectedBefore = true;
                }
                else
                {
                    // Split case, as in the other overload: the new row takes the free quantity
                    // and the original keeps the rest.
                    CostsDet costsDet2 = new CostsDet();
                    costsDet2.theInvoiceId = costsDet.theInvoiceId;
                    costsDet2.theItemId = costsDet.theItemId;
                    costsDet2.Price = costsDet.Price;
                    costsDet2.Cost = invoiceHasItem[j].Price;
                    costsDet2.Quantity = invoiceHasItem[j].Quantity - invoiceHasItem[j].Used;
                    costsDet.Quantity -= costsDet2.Quantity;
                    costsDet2.relatedDetId = invoiceHasItem[j].DetId;
                    costsDet2.relatedInvoiceId = invoiceHasItem[j].theInvoiceId;
                    costdets.Add(costsDet2);
                    invoiceHasItem[j].Used = invoiceHasItem[j].Quantity;
                    num += (costsDet2.Cost * costsDet2.Quantity);
                    num2 = costsDet2.Cost * costsDet2.Quantity;
                    // Only the appended split rows are flagged for insertion. The source row is
                    // marked false even if it is left unlinked when the purchase lines run out.
                    costsDet2.InsertMe = true;
                    costsDet.InsertMe = false;
                    invoiceHasItem[j].update(cmd1);
                }
                if (updateMoney)
                {
                    Money moneyFromInvoiceId = Money.getMoneyFromInvoiceId(costsDet.theInvoiceId, cmd1, "money", "moneydet");
                    if (moneyFromInvoiceId != null)
                    {
                        foreach (MoneyDet item in moneyFromInvoiceId.MoneyDetailList)
                        {
                            switch (item.MoneyDetType)
                            {
                                case "2":
                                    item.MoneyNeg += num2;
                                    break;
                                case "4":
                                    item.MoneyPos += num2;
                                    break;
                            }
                        }
                        // The money record is written with a null command.
                        moneyFromInvoiceId.Update(null, "money", "moneydet");
                    }
                }

                j++;
            }
        }
        return num;
    }

    /// <summary>
    /// Variant of putConnectionOn that also adds each row's linked cost into ItemPrice, keyed by
    /// the store id of the invoice detail with the same index. It relies on InvoiceDetailList
    /// lining up with the first count cost rows, one for one.
    /// </summary>
    public static double putConnectionOnTest(Dictionary<int, Tuple<double, double>> ItemPrice, List<CostsDet> costdets, Invoices invoice, long storeId, MySqlCommand cmd1, bool updateMoney = false)
    {
        double num = 0.0;
        double rowCost = 0.0;

        int count = costdets.Count;
        for (int i = 0; i < count; i++)
        {
            rowCost = 0.0;
            CostsDet costsDet = costdets[i];
            if (costsDet.relatedInvoiceId != 0)
            {
                continue;
            }
            // Purchase lines are filtered by the store of the invoice detail at index i, not by
            // the storeId argument.
            var invoiceHasItem = InvoicesDet.retriveInvoiceHasItem(costsDet.theItemId, invoice.InvoiceDetailList[i].StoreId, cmd1);
            bool isConnectedBefore = false;
            int j = 0;
            while (!isConnectedBefore && j != invoiceHasItem.Count)
            {
                double num2 = 0.0;
                // Same "returnBuy" account filter as the first overload, but it loads the purchase
                // invoice through cmd1.
                if (invoice.invoiceType != "returnBuy" || !(Invoices.retreiveInvoice(invoiceHasItem[j].theInvoiceId, cmd1, "invoices", "invoicesdet").theAccountId != invoice.theAccountId))
                {

                    if (costsDet.Quantity - (invoiceHasItem[j].Quantity - invoiceHasItem[j].Used) <= 0.0)
                    {
                        costsDet.Cost = invoiceHasItem[j].Price;
                        invoiceHasItem[j].Used += costsDet.Quantity;
                        costsDet.relatedDetId = invoiceHasItem[j].DetId;
                        costsDet.relatedInvoiceId = invoiceHasItem[j].theInvoiceId;
                        num += (costsDet.Cost * costsDet.Quantity);
                        // rowCost collects the linked value for this row only and is reset at the
                        // top of each outer iteration.
                        rowCost += (costsDet.Cost * costsDet.Quantity);
                        num2 = costsDet.Cost * costsDet.Quantity;
                        invoiceHasItem[j].update(cmd1);
                        isConnectedBefore = true;
                    }
                    else
                    {
                        CostsDet costsDet2 = new CostsDet();
                        costsDet2.theInvoiceId = costsDet.theInvoiceId;
                        costsDet2.theItemId = costsDet.theItemId;
                        costsDet2.Price = costsDet.Price;
                        costsDet2.Cost = invoiceHasItem[j].Price;
                        costsDet2.Quantity = invoiceHasItem[j].Quantity - invoiceHasItem[j].Used;
                        costsDet.Quantity -= costsDet2.Quantity;
                        costsDet2.relatedDetId = invoiceHasItem[j].DetId;
                        costsDet2.relatedInvoiceId = invoiceHasItem[j].theInvoiceId;
                        costdets.Add(costsDet2);
                        invoiceHasItem[j].Used = invoiceHasItem[j].Quantity;
                        num += (costsDet2.Cost * costsDet2.Quantity);
                        // Here rowCost adds the original row's Cost times its Quantity after the
                        // reduction above, not the split row's value. Example: Cost 0 before
                        // linking adds 0.
                        rowCost += (costsDet.Cost * costsDet.Quantity);
                        num2 = costsDet2.Cost * costsDet2.Quantity;
                        invoiceHasItem[j].update(cmd1);
                    }
                    if (updateMoney)
                    {
                        Money moneyFromInvoiceId = Money.getMoneyFromInvoiceId(costsDet.theInvoiceId, cmd1, "money", "moneydet");
                        if (moneyFromInvoiceId != null)
                        {
                            foreach (MoneyDet item in moneyFromInvoiceId.MoneyDetailList)
                            {
                                switch (item.MoneyDetType)
                                {
                                    case "2":
                                        item.MoneyNeg += num2;
                                        break;
                                    case "4":
                                        item.MoneyPos += num2;
                                        break;
                                }
                            }
                            moneyFromInvoiceId.Update(null, "money", "moneydet");
                        }
                    }
                }
                j++;
            }

            // Adds rowCost to Item1 of the store's entry and keeps Item2. If the store key or the
            // detail index is missing, the exception is caught and only a message box is shown, so
            // ItemPrice is left unchanged for that row.
            try
            {
                ItemPrice[invoice.InvoiceDetailList[i].StoreId] = new Tuple<double, double>(ItemPrice[invoice.InvoiceDetailList[i].StoreId].Item1 + rowCost, ItemPrice[invoice.InvoiceDetailList[i].StoreId].Item2);
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("xx");
            }

        }
        return num;
    }

    /// <summary>
    /// Inserts every row in the list, including ones whose InsertMe is false, through the shared
    /// command.
    /// </summary>
    private static void insertCostsDets(List<CostsDet> costsdets, MySqlCommand cmd1)
    {
        foreach (CostsDet costsdet in costsdets)
        {
            costsdet.insert(cmd1);
        }
    }

    /// <summary>
    /// Async save of the invoice for add or edit mode. Cost linking goes through CostLinkingHelper
    /// only when CloseInvoice is set. It returns false when the invoice write fails, when the
    /// linking result is missing or unsuccessful, or, in edit mode, when the invoice is closed.
    /// Otherwise it returns true, including when mode is neither add nor edit, in which case
    /// nothing is written.
    /// </summary>
    public async Task<bool> InsertInvoiceAsync(GARDETIA.Global.Enums.FormType mode, string theID = "", MySqlCommand cmd1 = null, double disc = 0.0, double tax = 0.0, string disid = "0", string taxid = "0", int currid = 1, double currval = 1.0, int userid = 0, int storeId = 1, InvoicesData invmoney = null, bool Paid = false, string ConnItemId = "", double dofaa = 0.0, List<MoneyDet> listCostmdets = null, string CostsAccid = "", bool CloseInvoice = false, bool IsProd = false)
    {
        // With no command given, the shared application command is used for every step.
        if (cmd1 == null)
        {
            cmd1 = MySQLClass.cmd1;
        }
        // A userid of 0 means the logged-in user.
        if (userid == 0)
        {
            userid = UserParameter.CurrentUser.UserId;

        }
        if (mode == Global.Enums.FormType._ADD)
        {
            // Sell, Machine and returnBuy pass the linked total cost into the money data. All
            // other types pass 0 and may skip the money record.
            if (invoiceType == "Sell" || invoiceType == "Machine" || invoiceType == "returnBuy")
            {
                // The invoice and its detail rows must be saved before linking, since the linking
                // helper works from this stored invoice.
                if (!insert(cmd1, "invoices", "invoicesdet"))
                    return false;
                CostLinkingHelper.WorkResult WorkResult = null;
                // When CloseInvoice is false, WorkResult stays null and the cost passed to
                // PutMoneyData below is 0.
                if (CloseInvoice)
                {
                    WorkResult = await CostLinkingHelper.DoCostLinking(this, cmd1, null, IsProd);
                    // A null Success is treated as failure, like false. By this point the invoice
                    // row is already inserted.
                    if (!WorkResult.Success.HasValue) return false;
                    if (!WorkResult.Success.Value) return false;
                }

                Money NewMoney = new Money();
                NewMoney.CurrVal = currval;
                NewMoney.CurrId = currid;
                // Fills the money record from this invoice, the linked total cost, tax and
                // discount with their account ids.
                MoneyHelper24.PutMoneyData(NewMoney, this, WorkResult == null ? 0 : WorkResult.totalCost, tax, disc, disid, taxid, 0, cmd1);
                // Adds the extra cost money lines (listCostmdets) against CostsAccid.
                Money.putCostDetsData(NewMoney, this, listCostmdets, CostsAccid);
                NewMoney.MoneyUserId = userid;
                // With no theID, the description number is the next count for the money type.
                // Otherwise it is theID.
                if (theID.Equals(""))
                {
                    NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(NewMoney.MoneyType, cmd1);
                }
                else
                {
                    NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + theID;
                }
                // invmoney is tied to the money id, so it is inserted only after the money record
                // gets its id.
                NewMoney.Insert(cmd1, "money", "moneydet");
                if (invmoney != null)
                {
                    invmoney.theInvoiceId = NewMoney.MoneyId.ToString();
                    invmoney.insert();
                }
            }
            else
            {
                // Other invoice types run the same sequence, but the money record uses cost 0.
                if (!insert(cmd1, "invoices", "invoicesdet"))
                    return false;

                CostLinkingHelper.WorkResult WorkResult = null;
                if (CloseInvoice)
                {
                    WorkResult = await CostLinkingHelper.DoCostLinking(this, cmd1, null, IsProd);
                    if (!WorkResult.Success.HasValue) return false;
                    if (!WorkResult.Success.Value) return false;
                }

                Money NewMoney = new Money();
                NewMoney.CurrVal = currval;
                NewMoney.CurrId = currid;
                MoneyHelper24.PutMoneyData(NewMoney, this, 0, tax, disc, disid, taxid, 0, cmd1);
                Money.putCostDetsData(NewMoney, this, listCostmdets, CostsAccid);
                NewMoney.MoneyUserId = userid;
                // For these types no money record is written when PutMoneyData and putCostDetsData
                // produce no lines, and invmoney is not inserted either.
                if (NewMoney.MoneyDetailList.Count != 0)
                {
                    if (theID.Equals(""))
                    {
                        NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(NewMoney.MoneyType, cmd1);
                    }
                    else
                    {
                        NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + theID;
                    }
                    NewMoney.Insert(cmd1, "money", "moneydet");
                    if (invmoney != null)
                    {
                        invmoney.theInvoiceId = NewMoney.MoneyId.ToString();
                        invmoney.insert();
                    }
                }
            }
        }
        else if (mode == Global.Enums.FormType._EDIT)
        {
            // A closed invoice cannot be edited. The call returns false before any write.
            if (await InvoiceClosed.ISClosedAsync(InvoiceId.ToString(), cmd1))
            {
                return false;
            }
            // An invoice with no details gets a total value of 0 before it is saved.
            if (InvoiceDetailList.Count == 0)
            {
                totValue = 0.0;
            }
            if (invoiceType == "Sell" || invoiceType == "Machine" || invoiceType == "returnBuy")
            {

                // Used is reset on every detail before the update, so the linking that follows
                // rebuilds consumption from zero.
                InvoiceDetailList.ForEach(it => it.Used = 0);
                if (!update(cmd1, "invoices", "invoicesdet"))
                    return false;

                CostLinkingHelper.WorkResult WorkResult = null;
                if (CloseInvoice)
                {
                    WorkResult = await CostLinkingHelper.DoCostLinking(this, cmd1, null, IsProd);
                    if (!WorkResult.Success.HasValue) return false;
                    if (!WorkResult.Success.Value) return false;
                }

                // The existing money record is reused when found. Otherwise a new one is created
                // and numbered like in add mode.
                var moneyFromInvoiceId = Money.getMoneyFromInvoiceId(InvoiceId, cmd1, "money", "moneydet");
                if (moneyFromInvoiceId == null)
                {
                    moneyFromInvoiceId = new Money();
                    moneyFromInvoiceId.CurrVal = currval;
                    moneyFromInvoiceId.CurrId = currid;
                    MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, WorkResult == null ? 0 : WorkResult.totalCost, tax, disc, disid, taxid, 0, cmd1);
                    Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                    moneyFromInvoiceId.MoneyUserId = userid;
                    moneyFromInvoiceId.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(moneyFromInvoiceId.MoneyType, cmd1);
                    moneyFromInvoiceId.Insert(cmd1, "money", "moneydet");

                }
                else
                {
                    // When updating, the money record keeps its existing description. Only
                    // currency, amounts, cost lines and user are refreshed.
                    moneyFromInvoiceId.CurrVal = currval;
                    moneyFromInvoiceId.CurrId = currid;
                    MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, WorkResult == null ? 0 : WorkResult.totalCost, tax, disc, disid, taxid, 0, cmd1);
                    Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                    moneyFromInvoiceId.MoneyUserId = userid;
                    moneyFromInvoiceId.Update(cmd1, "money", "moneydet");
                }
                if (invmoney != null)
                {
                    invmoney.theInvoiceId = moneyFromInvoiceId.MoneyId.ToString();
                    invmoney.insert();
                }
            }
            else
            {

                // Same edit flow for other invoice types, with money cost 0.
                InvoiceDetailList.ForEach(it => it.Used = 0);
                if (!update(cmd1, "invoices", "invoicesdet"))
                    return false;
                CostLinkingHelper.WorkResult WorkResult = null;
                if (CloseInvoice)
                {
                    WorkResult = await CostLinkingHelper.DoCostLinking(this, cmd1, null, IsProd);
                    if (!WorkResult.Success.HasValue) return false;
                    if (!WorkResult.Success.Value) return false;
                }

                // Unlike the sales branch, this branch always writes a money record in edit mode,
                // even one with no lines.
                var moneyFromInvoiceId = Money.getMoneyFromInvoiceId(InvoiceId, cmd1, "money", "moneydet");

                if (moneyFromInvoiceId == null)
                {
                    moneyFromInvoiceId = new Money();
                    moneyFromInvoiceId.CurrVal = currval;
                    moneyFromInvoiceId.CurrId = currid;
                    MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, 0, tax, disc, disid, taxid, 0, cmd1);
                    Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                    moneyFromInvoiceId.MoneyUserId = userid;
                    moneyFromInvoiceId.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(moneyFromInvoiceId.MoneyType, cmd1);
                    moneyFromInvoiceId.Insert(cmd1, "money", "moneydet");
                   
                }
                else
                {
                    moneyFromInvoiceId.CurrVal = currval;
                    moneyFromInvoiceId.CurrId = currid;
                    MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, 0, tax, disc, disid, taxid, 0, cmd1);
                    Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                    moneyFromInvoiceId.MoneyUserId = userid;
                    moneyFromInvoiceId.Update(cmd1, "money", "moneydet");
                }
                if (invmoney != null)
                {
                    invmoney.theInvoiceId = moneyFromInvoiceId.MoneyId.ToString();
                    invmoney.insert();
                }
                // The invoice is read back into this object after the update.
                retreiveInvoice(this, InvoiceId, cmd1, "invoices", "invoicesdet");
            }
        }
        // Reached after a successful add or edit, or when mode matches neither.
        return true;
    }

    /// <summary>
    /// Synchronous save that performs FIFO linking itself when GlobalVars.FIFO and Connect are both
    /// set. Global.Vars.JALMETRO2024 chooses between MoneyHelper24.PutMoneyData and
    /// Money.putMoneyData for the money amounts. It returns early and silently when the invoice
    /// insert or update fails.
    /// </summary>
    public void InsertInvoice(GARDETIA.Global.Enums.FormType mode, string theID = "", MySqlCommand cmd1 = null, double disc = 0.0, double tax = 0.0, string disid = "0", string taxid = "0", int currid = 1, double currval = 1.0, int userid = 0, int storeId = 1, InvoicesData invmoney = null, bool Paid = false, bool Connect = true, string ConnItemId = "", double dofaa = 0.0, List<MoneyDet> listCostmdets = null, string CostsAccid = "")
    {
        if (cmd1 == null)
        {
            cmd1 = MySQLClass.cmd1;
        }
        if (userid == 0)
        {
            userid = UserParameter.CurrentUser.UserId;

        }
        if (mode == Global.Enums.FormType._ADD)
        {
            if (invoiceType == "Sell" || invoiceType == "Machine" || invoiceType == "returnBuy")
            {
                double theCost = 0.0;
                if (!insert(cmd1, "invoices", "invoicesdet"))
                    return;
                // Builds cost rows from this invoice's details, links them, then stores them.
                // Linking runs first so each row carries its Cost and link before insert.
                if (GlobalVars.FIFO && Connect)
                {
                    List<CostsDet> list = CostsDet.costsdetsFromInvoice(this, cmd1);
                    // A CommissionDet pair with -1 in either slot means ordinary store-wide
                    // linking. Otherwise only the first cost row is linked to the purchase detail
                    // CommissionDet names.
                    if (CommissionDet[0] == -1 || CommissionDet[1] == -1)
                    {
                        theCost = putConnectionOn(list, this, storeId, cmd1);
                    }
                    else
                    {
                        theCost = putConnectionOnCommision(list, CommissionDet[0], CommissionDet[1], storeId, cmd1);
                    }

                    // Every row in the list is inserted, including split rows appended during
                    // linking.
                    insertCostsDets(list, cmd1);
                }
                
                Money NewMoney = new Money();
                NewMoney.CurrVal = currval;
                NewMoney.CurrId = currid;
                // Both helpers receive theCost, which stays 0 when FIFO linking did not run.
                if (Global.Vars.JALMETRO2024)
                {
                    MoneyHelper24.PutMoneyData(NewMoney, this, theCost, tax, disc, disid, taxid, 0, cmd1);
                }
                else
                {
                    Money.putMoneyData(NewMoney, this, cmd1, theCost, tax, disc, disid, taxid, Paid, dofaa: dofaa);
                }
                Money.putCostDetsData(NewMoney, this, listCostmdets, CostsAccid);
                NewMoney.MoneyUserId = userid;
                if (theID.Equals(""))
                {
                    NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(NewMoney.MoneyType, cmd1);
                }
                else
                {
                    NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + theID;
                }
                NewMoney.Insert(cmd1, "money", "moneydet");
                if (invmoney != null)
                {
                    invmoney.theInvoiceId = NewMoney.MoneyId.ToString();
                    invmoney.insert();
                }
            }
            else
            {
                if (!insert(cmd1, "invoices", "invoicesdet"))
                    return;
                if (GlobalVars.FIFO && Connect)
                {
                    // For purchase-like types, collects the distinct item ids from this invoice's
                    // details, using the dictionary keys as a set.
                    Dictionary<string, string> ids = new Dictionary<string, string>();
                    foreach (InvoicesDet itt in InvoiceDetailList)
                    {
                        ids[itt.theItemId] = "";
                    }
                    List<InvoicesDet> list = new List<InvoicesDet>();
                    foreach (string id in ids.Keys)
                    {
                        list.AddRange(InvoicesDet.GetBuyInvoiceDetailByItemIdAndStoreId(id, storeId, cmd1, false));
                    }
                    // Purchase details for those items in storeId are gathered, and pending cost
                    // rows are then linked to them through putConnectionsUsing.
                    putConnectionsUsing(list, cmd1);
                }


                Money NewMoney = new Money();
                NewMoney.CurrVal = currval;
                NewMoney.CurrId = currid;
                if (Global.Vars.JALMETRO2024)
                {
                    MoneyHelper24.PutMoneyData(NewMoney, this, 0, tax, disc, disid, taxid, 0, cmd1);
                }
                else
                {
                    Money.putMoneyData(NewMoney, this, cmd1, 0, tax, disc, disid, taxid, Paid, dofaa: dofaa);
                }
                Money.putCostDetsData(NewMoney, this, listCostmdets, CostsAccid);
                NewMoney.MoneyUserId = userid;
                // As in the async version, no money record is written for these types when it has
                // no lines.
                if (NewMoney.MoneyDetailList.Count != 0)
                {
                    if (theID.Equals(""))
                    {
                        NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(NewMoney.MoneyType, cmd1);
                    }
                    else
                    {
                        NewMoney.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + theID;
                    }
                    NewMoney.Insert(cmd1, "money", "moneydet");
                    if (invmoney != null)
                    {
                        invmoney.theInvoiceId = NewMoney.MoneyId.ToString();
                        invmoney.insert();
                    }
                }
            }
        }
        else if (mode == Global.Enums.FormType._EDIT)
        {
            if (InvoiceDetailList.Count == 0)
            {
                totValue = 0.0;
            }
            if (invoiceType == "Sell" || invoiceType == "Machine" || invoiceType == "returnBuy")
            {

                double theCost = 0.0;
                // Existing links of this invoice's cost rows are removed before the update, so
                // their consumption is released before relinking.
                if (GlobalVars.FIFO && Connect)
                {
                    removeConnections(CostsDet.retreiveCostsDetList(InvoiceId, cmd1), cmd1);
                }
                // Used is zeroed on all details before saving.
                InvoiceDetailList.ForEach(it => it.Used = 0);
                if (!update(cmd1, "invoices", "invoicesdet"))
                    return;

                if (GlobalVars.FIFO && Connect)
                {
                    List<CostsDet> list = CostsDet.costsdetsFromInvoice(this, cmd1);
                    // Relinking in edit mode always filters purchase lines by store 1, not by
                    // storeId.
                    theCost = putConnectionOn(list, this, 1L, cmd1);

                    insertCostsDets(list, cmd1);
                }

                // The money record is updated in place when found, or created and numbered when
                // missing.
                var moneyFromInvoiceId = Money.getMoneyFromInvoiceId(InvoiceId, cmd1, "money", "moneydet");
                if (moneyFromInvoiceId == null)
                {
                    moneyFromInvoiceId = new Money();
                    moneyFromInvoiceId.CurrVal = currval;
                    moneyFromInvoiceId.CurrId = currid;
                    if (Global.Vars.JALMETRO2024)
                    {
                        MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, theCost, tax, disc, disid, taxid, 0, cmd1);
                    }
                    else
                    {
                        Money.putMoneyData(moneyFromInvoiceId, this, cmd1, theCost, tax, disc, disid, taxid, Paid, dofaa: dofaa);
                    }
                    Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                    moneyFromInvoiceId.MoneyUserId = userid;
                    moneyFromInvoiceId.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(moneyFromInvoiceId.MoneyType, cmd1);
                    
                    moneyFromInvoiceId.Insert(cmd1, "money", "moneydet");
                }
                else
                {
                    moneyFromInvoiceId.CurrVal = currval;
                    moneyFromInvoiceId.CurrId = currid;
                    if (Global.Vars.JALMETRO2024)
                    {
                        MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, theCost, tax, disc, disid, taxid, 0, cmd1);
                    }
                    else
                    {
                        // The edit path passes true and 0 in the two trailing arguments of
                        // putMoneyData, where the create path passes dofaa by name.
                        Money.putMoneyData(moneyFromInvoiceId, this, cmd1, theCost, tax, disc, disid, taxid, Paid, true, 0);
                    }
                    Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                    moneyFromInvoiceId.MoneyUserId = userid;
                    moneyFromInvoiceId.Update(cmd1, "money", "moneydet");
                }
                if (invmoney != null)
                {
                    invmoney.theInvoiceId = moneyFromInvoiceId.MoneyId.ToString();
                    invmoney.insert();
                    
                }
            }
            else
            {
                int num3 = 0;
                List<CostsDet> costdets = null;
                // For purchase-like types, gathers every cost row already linked to any detail of
                // this invoice and removes those links before the update.
                if (GlobalVars.FIFO && Connect)
                {
                    costdets = new();
                    foreach (var item in InvoiceDetailList)
                    {
                        costdets.AddRange(CostsDet.hasConnectionWith(InvoiceId, item.DetId));
                    }
                    // num3 marks how many rows were existing ones. Rows past that index are added
                    // later by splitting.
                    num3 = costdets.Count();
                    removeConnections(costdets, cmd1);
                }
                InvoiceDetailList.ForEach(it => it.Used = 0);
                if (!update(cmd1, "invoices", "invoicesdet"))
                    return;
                {
                    var moneyFromInvoiceId = Money.getMoneyFromInvoiceId(InvoiceId, cmd1, "money", "moneydet");
                    if (moneyFromInvoiceId == null)
                    {
                        moneyFromInvoiceId = new Money();
                        moneyFromInvoiceId.CurrVal = currval;
                        moneyFromInvoiceId.CurrId = currid;
                        if (Global.Vars.JALMETRO2024)
                        {
                            MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, 0, tax, disc, disid, taxid, 0, cmd1);
                        }
                        else
                        {
                            // Without JALMETRO2024, this path passes totValue as the cost with
                            // zero tax and discount and empty account ids.
                            Money.putMoneyData(moneyFromInvoiceId, this, cmd1, totValue, 0.0, 0.0, "", "", Paid, dofaa: dofaa);
                        }
                        Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                        moneyFromInvoiceId.MoneyUserId = userid;
                        moneyFromInvoiceId.MoneyString = "فاتورة " + langTable[invoiceType] + " رقم " + Money.getTypeCount(moneyFromInvoiceId.MoneyType, cmd1);
                        
                        moneyFromInvoiceId.Insert(cmd1, "money", "moneydet");
                    }
                    else
                    {
                        moneyFromInvoiceId.CurrVal = currval;
                        moneyFromInvoiceId.CurrId = currid;
                        if (Global.Vars.JALMETRO2024)
                        {
                            MoneyHelper24.PutMoneyData(moneyFromInvoiceId, this, 0, tax, disc, disid, taxid, 0, cmd1);
                        }
                        else
                        {
                            Money.putMoneyData(moneyFromInvoiceId, this, cmd1, totValue, 0.0, 0.0, "", "", Paid, true, 0);
                        }
                        Money.putCostDetsData(moneyFromInvoiceId, this, listCostmdets, CostsAccid);
                        moneyFromInvoiceId.MoneyUserId = userid;
                        moneyFromInvoiceId.Update(cmd1, "money", "moneydet");
                    }
                    if (invmoney != null)
                    {
                        invmoney.theInvoiceId = moneyFromInvoiceId.MoneyId.ToString();
                        invmoney.insert();

                    }
                    // After the money record is saved, the released rows are relinked, with money
                    // updates, to purchase lines of store 1. This runs only under the same FIFO
                    // and Connect condition that created costdets, so the list is not null here.
                    if (GlobalVars.FIFO & Connect)
                    {
                        // The method's return value is not used. The money adjustments happen
                        // inside it.
                        putConnectionOn(costdets, this, 1L, cmd1, updateMoney: true);
                        for (int k = 0; k < costdets.Count; k++)
                        {
                            CostsDet costsDet = costdets[k];
                            // The first num3 rows already exist in the database and are updated.
                            // Later ones are new split rows and are inserted.
                            if (k < num3)
                            {
                                costsDet.update(cmd1);
                                continue;
                            }
                            costsDet.insert(cmd1);
                        }
                    }
                    // Reloads the invoice so InvoiceDetailList reflects the stored rows before
                    // linking pending rows to them.
                    retreiveInvoice(this, InvoiceId, cmd1, "invoices", "invoicesdet");
                    // Pending cost rows are then linked to the reloaded purchase details.
                    if (GlobalVars.FIFO && Connect)
                    {
                        putConnectionsUsing(InvoiceDetailList, storeId, cmd1);
                    }
                }
            }
        }
        // After add or edit, if queries are being saved, STN is off and ItemsCheckErrors reports a
        // problem, a message box is shown asking the user to contact the administrator.
        if (Global.Vars.SaveQueries && !GlobalVars.STN && Items.ItemsCheckErrors())
        {
            System.Windows.Forms.MessageBox.Show("الرجاء الإتصال بالمسؤول");
        }
    }
}
