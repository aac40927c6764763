/*
 * Spreads extra costs over order lines and updates stored item costs for an invoice.
 * ApplyChangetoPriceAfterCost raises each OrdersDet price in place by its share of every Cost24
 * entry, split by quantity or by value, and keeps the price from before the costs in InvCost.
 * UpdateItemCost24 passes the invoice's item ids to Items.UpdateItemsCost or Items.UpdateCostLast,
 * depending on the ItemCost24 setting. Both return true without changing anything unless
 * CostPanel24 contains the form type followed by the operation type, and both also skip the work
 * when form.isError is set.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Style;

namespace GARDETIA.Jalmetro2024.Helper24.Helpers
{
    internal class CostCalculation24
    {
        public static bool ApplyChangetoPriceAfterCost(POSFORM form, List<OrdersDet> ListODet,
            List<Cost24> ListCost24)
        {
            if (!StaticVars.CostPanel24.Contains($"{form.formType}{form.opType}"))
            {
                return true;
            }

            if (form.isError)
            {
                return true;
            }

            StaticVars.LogStage(form, "Start ", "ApplyChangetoPriceAfterCost");

            // Both totals are computed once, from prices before any cost is applied, and each is
            // the absolute value of the signed sum.
            double AbsValQTotal =
                Math.Abs(ListODet.Sum(it => it.Quantity * it.Price));

            double AbsQTotal =
                Math.Abs(ListODet.Sum(it => it.Quantity));

            foreach (OrdersDet it in ListODet)
            {
                // InvCost is reset to "0" as a marker, so only the first cost that applies copies
                // the original price into it.
                it.InvCost = "0";
                double ItemTotalVal = Math.Abs(it.Price * it.Quantity);

                foreach (Cost24 c in ListCost24)
                {
                    // Only the MoneyPos of the first MoneyDetailList entry is used; an empty list
                    // gives 0, and that cost is then skipped.
                    double CostVal = c.money.MoneyDetailList.Count > 0 ? c.money.MoneyDetailList[0].MoneyPos : 0;

                    if ((c.CostType == GARDETIA.Global.Enums.CostType.Quantity) && (CostVal != 0))
                    {
                        if (it.Quantity != 0)
                        {
                            if (it.InvCost == "0")
                            {
                                it.InvCost = it.Price.ToString();
                            }

                            // A quantity cost goes to each line by its share of the total quantity
                            // and is spread per unit. For example, a cost of 30 over quantities 2
                            // and 4 gives the line with 2 units a share of 2/6 × 30 = 10, which
                            // adds 5 to its price.
                            double QuntintyPortion = it.Quantity / AbsQTotal;
                            it.Price += QuntintyPortion * CostVal / it.Quantity;
                        }
                    }
                    else if ((c.CostType == GARDETIA.Global.Enums.CostType.Total) && (CostVal != 0) &&
                             (ItemTotalVal != 0) && it.Quantity != 0)
                    {
                        if (it.InvCost == "0")
                        {
                            it.InvCost = it.Price.ToString();
                        }

                        // A total cost goes to each line by its share of the total value. For
                        // example, with lines worth 100 and 300 and a cost of 40, the first line
                        // gets 10, which adds 2 per unit over 5 units.
                        double ItemPercentage = ItemTotalVal / AbsValQTotal;
                        it.Price += ItemPercentage * CostVal / Math.Abs(it.Quantity);
                    }

                    // A zero total turns the division into NaN or Infinity, which is reset to a price of 0.
                    if (double.IsNaN(it.Price) || double.IsInfinity(it.Price))
                    {
                        it.Price = 0;
                    }
                }
            }

            StaticVars.LogStage(form, "End ", "ApplyChangetoPriceAfterCost");
            return true;
        }


        public static async Task<bool> SaveCost24(POSFORM form, List<Cost24> listcost)
        {
            return true;
        }

        public static async Task<bool> UpdateItemCost24(POSFORM form)
        {
            // Only invoices with a non-zero InvoiceId are processed.
            if (form.formType != FormType.Invoice || form.invoice == null ||
                form.invoice.InvoiceId == 0 || form.isError)
            {
                return true;
            }

            if (!StaticVars.CostPanel24.Contains($"{form.formType}{form.opType}"))
            {
                return true;
            }

            try
            {
                StaticVars.LogStage(form, "Start ", "UpdateItemCost24");
                List<string> ItemIds = new List<string>();
                List<double> ItemCosts = new List<double>();

                // Each item id is kept once, with the price of its first line, so ItemIds and
                // ItemCosts stay index-aligned.
                form.invoice.InvoiceDetailList.ForEach(odet =>
                {
                    if (!ItemIds.Contains(odet.theItemId))
                    {
                        ItemIds.Add(odet.theItemId);
                        ItemCosts.Add(odet.Price);
                    }
                });

                // In mode "A", ids found only on the old invoice are added as well, without a
                // matching cost entry.
                if (StaticVars.ItemCost24 == "A")
                {
                    if (form.oldInvoice != null)
                    {
                        form.oldInvoice.InvoiceDetailList.ForEach(odet =>
                        {
                            if (!ItemIds.Contains(odet.theItemId))
                            {
                                ItemIds.Add(odet.theItemId);
                            }
                        });
                    }
                    

                    string ids = "";
                    ItemIds.ForEach(it =>
                    {
                        // Each id is wrapped in single quotes, with backslashes and single quotes
                        // doubled, and the results are joined with commas. For example, a and b'c
                        // become 'a','b''c' once the trailing comma is removed.
                        ids += "'" + (it ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'" + ",";
                    });

                    if (!string.IsNullOrWhiteSpace(ids))
                    {
                        ids = ids.Substring(0, ids.Length - 1);
                        Classes.Items.UpdateItemsCost(ids, form.invoice.InvoiceId.ToString(), form.DB24.cmd24);
                    }
                }
                else if (StaticVars.ItemCost24 == "L")
                {
                    if (form.formType != FormType.Invoice || form.invoice == null ||
                        form.invoice.InvoiceId == 0 || form.isError)
                    {
                        return true;
                    }


                    // In mode "L", the aligned id and price lists go to UpdateCostLast. Any other
                    // ItemCost24 value leaves costs unchanged.
                    await Classes.Items.UpdateCostLast(ItemIds, ItemCosts, form.DB24.cmd24);
                }
            }
            catch
            {
                // Any failure is reported as false, and the finally block logs the end stage on
                // every path, including the early return.
                return false;
            }
            finally
            {
                StaticVars.LogStage(form, "End ", "UpdateItemCost24");
            }

            return true;
        }


    }
}
