using GARDETIA.Classes.Database;
using GARDETIA.Global;
using MySql.Data.MySqlClient;
using System;

namespace GARDETIA.Classes
{
    public partial class Items
    {
        /// <summary>
        /// Columns of the earnings lists (allItemsEarnings…): one row per cost line of a sold
        /// item, with its invoice, account, item, quantity, cost, price and earning; the callers
        /// add FROM invoices,accounts,items,costsdet and the WHERE.
        /// </summary>
        static string selectStr_ItemsEarnings = "SELECT InvoiceId AS 'InvoiceId', DATE_FORMAT(InvoiceDate, '%Y-%m-%d') AS 'InvoiceDate', AccountString AS 'AccountString', "
            + "ItemId AS 'ItemId', ItemString AS 'ItemString', ABS(costsdet.Quantity) AS 'Quantity', costsdet.Cost AS 'Cost', costsdet.Price AS 'Price', "
            + "ROUND(ABS(costsdet.Quantity) * (costsdet.Price - costsdet.Cost), 2) AS 'Earnings' ";

        /// <summary>
        /// Whether the category parentID has no free child id left; maxId gets the next child id
        /// (Items.getNextIdOf). A category's children have ChRange digits after its own id.
        /// </summary>
        public static bool IsFullTree(string parentID, out string maxId)
        {
            maxId = getNextIdOf(parentID);
            if (!int.TryParse(Functions.GetVal("ChRange", "items", "ItemId", parentID ?? ""), out int digits) || digits <= 0)
                return false;
            return maxId.Length != (parentID ?? "").Length + digits || !maxId.StartsWith(parentID ?? "");
        }

        /// <summary>
        /// The item that has this serial number in stock (its bought row in itemserialnew), ""
        /// when none. With withUnit the answer is "itemid|unit|colour" from the invoice line the
        /// serial came in on: the unit is the line's unit equivalent id when unitEquivalent,
        /// else the item's unit.
        /// </summary>
        public static string SearchItemSearial(string serial, bool withUnit = false, bool unitEquivalent = false, MySqlCommand cmd1 = null)
        {
            string sel = !withUnit ? "s.ItemId"
                : "CONCAT(s.ItemId, '|', " + (unitEquivalent ? "IFNULL(idet.UnitId, '')" : "IFNULL(i.ItemUnit, '')") + ", '|', IFNULL(idet.Color, ''))";
            return Functions.GetVal2Param(sel, "itemserialnew AS s JOIN items AS i ON i.ItemId = s.ItemId "
                + "LEFT JOIN invoicesdet AS idet ON idet.theInvoiceId = s.InvId AND idet.DetId = s.DetId",
                "s.SerialString = @p0 AND (s.InvType = 'Buy' OR s.InvType = 'ReturnSell') ORDER BY s.SerialId DESC", cmd1, (serial ?? "").Trim());
        }

        /// <summary>
        /// Whether invoice lines name items that do not exist.
        /// </summary>
        public static bool ItemsCheckErrors()
        {
            return Functions.GetVal2("1", "invoicesdet AS idet LEFT JOIN items AS i ON i.ItemId = idet.theItemId", "i.ItemId IS NULL") != "";
        }
    }
}
