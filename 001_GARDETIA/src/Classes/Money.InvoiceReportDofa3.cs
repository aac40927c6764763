/*
 * Builds a one-line descriptive note for an order-detail row. It picks a format from the item-type
 * code and fills it with the row's columns, with labels looked up per language through
 * Global.Functions.getLangStr. At most one base text is chosen, and an unmatched type leaves it
 * empty. Afterwards an equivalent in brackets and the Col5 note may be put in front, a second note
 * added under a system option, and color, size and Note1 appended when a global flag is set.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Drawing;
using GARDETIA.Global;
using System.Collections.Generic;
using GARDETIA;

namespace GARDETIA.Classes
{
    public partial class Money : ICloneable
    {

        private static Dictionary<long, List<string[]>> InvoiceReportDofa3(String AccountID, string DateFrom, string DateTo)
        {
            Dictionary<long, List<string[]>> fRes = new Dictionary<long, List<string[]>>();
            return fRes;
        }

        /// <summary>
        /// The type chain picks one format; later steps may add text even when no type matched.
        /// Example: "a_storeArea" with Col1=2, Col2=3, Col3=4 gives "Length: 2, Width: 3, Count: 4"
        /// when the labels resolve to those words.
        /// </summary>
        static string addThingsToNote(string langid, string itemType, Classes.OrdersDet odet, string equiv = "")
        {
            string col1 = "";
            if (itemType.Equals("a_storeBonus"))
                col1 = odet.Col5;
            else if (itemType.Equals("a_subscription"))
                col1 = $"إشتراك {(odet.Col1 == 0 ? "يومي" : (odet.Col1 == 1 ? "اسبوعي" : (odet.Col1 == 2 ? "شهري" : "سنوي")))}, بتاريخ: {odet.Col5}";
            else if (itemType.Equals("a_storeArea"))
                col1 = string.Format($"{Global.Functions.getLangStr("Length", langid)}: {{0}}, {Global.Functions.getLangStr("Width", langid)}: {{1}}, {Global.Functions.getLangStr("Count", langid)}: {{2}}", odet.Col1, odet.Col2, odet.Col3);
            else if (itemType.Equals("a_Volume"))
                col1 = string.Format($"{Global.Functions.getLangStr("Length", langid)}: {{0}}, {Global.Functions.getLangStr("Width", langid)}: {{1}}, {Global.Functions.getLangStr("Height", langid)}: {{2}}", odet.Col1, odet.Col2, odet.Col3);
            else if (itemType.Equals("a_Shoes_S"))
            {
                string shipping = odet.Size.ToString();
                col1 = String.Format($"{Global.Functions.getLangStr("Size", langid)}: {{0}}", shipping);
            }
            else if (itemType.Equals("a_Shoes_C"))
            {
                col1 = String.Format($"{Global.Functions.getLangStr("Colors", langid)}: {{0}}", odet.Color);
            }
            else if (itemType.Equals("a_Shoes_SC") || itemType.Equals("a_Shoes"))
            {
                string shipping = odet.Size.ToString();
                // When Color holds the localized set marker, the whole color string is shown with
                // each separator turned into '-', and the size is left out.
                if(odet.Color.Contains(Functions.getLangStr("ShoesSet", langid)))
                {
                    col1 = odet.Color.Replace(HelperVars.SEP, '-');
                }
                else
                {
					// The color shown is the second SEP-separated segment; with no separator that
					// part is empty. Example: "x" + SEP + "Red" shows "Red".
					col1 = String.Format($"{Global.Functions.getLangStr("Size", langid)}: {{0}}, {Global.Functions.getLangStr("Colors", langid)}: {{1}}", shipping, odet.Color.Split(HelperVars.SEP).Count() > 1 ? odet.Color.Split(HelperVars.SEP)[1] : "");
				}
			}
            else if (!itemType.StartsWith("a_Gathering"))
            {
                if (itemType.Equals("a_withUnit"))
                {
                    // Unit lines get text only when SPCol7 is not "0"; the output order is Col1,
                    // then SPCol8, then Col2 after the fixed word.
                    if (!odet.SPCol7.Equals("0"))
                    {
                        col1 = String.Format($"{{0}} {{2}} بمعامل {{1}}", odet.Col1, odet.Col2, odet.SPCol8);
                    }
                }
                else if (itemType.Equals("a_storeDate"))
                    col1 = String.Format($"{Global.Functions.getLangStr("Date", langid)}: {{0}}", odet.SPCol7);
                else if (itemType.Equals("a_storeArea_Note"))
                    col1 = String.Format($"{{3}}  {Global.Functions.getLangStr("Length", langid)}: {{0}}, {Global.Functions.getLangStr("Width", langid)}: {{1}}, {Global.Functions.getLangStr("Count", langid)}: {{2}}", odet.Col1, odet.Col2, odet.Col3, odet.Col5);
                else if (itemType.Equals("a_storeAreaCM_Note"))
                    col1 = String.Format($"{{3}}  {Global.Functions.getLangStr("Length", langid)}: {{0}}سم, {Global.Functions.getLangStr("Width", langid)}: {{1}}سم, {Global.Functions.getLangStr("Count", langid)}: {{2}}", odet.Col1, odet.Col2, odet.Col3, odet.Col5);
                else if (itemType.Equals("a_storeVol"))
                    col1 = String.Format($"{{3}}  {Global.Functions.getLangStr("Length", langid)}: {{0}}, {Global.Functions.getLangStr("Width", langid)}: {{1}}, {Global.Functions.getLangStr("Height", langid)}: {{4}}, {Global.Functions.getLangStr("Count", langid)}: {{2}}", odet.Col1, odet.Col2, odet.Col4, odet.Col5, odet.Col3);
                else if (itemType.Equals("a_storeTax"))
                    col1 = String.Format($"{Global.Functions.getLangStr("Tax", langid)}: {{0}}%", odet.Col1);
                else if (itemType.Equals("a_storeDiscountPercentage"))
                    col1 = String.Format($"{Global.Functions.getLangStr("Discount", langid)}: {{0}}%", odet.Col1);
                else if (itemType.Equals("a_storeDiscountNumber"))
                    col1 = String.Format($"{Global.Functions.getLangStr("Discount", langid)}: {{0}}", odet.Col1);
                else if (itemType.Equals("a_VegetableMarket"))
                {
                    double qty = odet.Col1 * odet.Price;
                    if (qty == 0)
                        qty = odet.Quantity * odet.Price;
                    qty += (odet.Col3 / 100) * qty;
                    qty += (odet.Col2 * odet.Quantity);
                    // Col3 is shown beside the Baladiya label, which is looked up with an empty
                    // language id rather than langid.
                    col1 = String.Format($"{Global.Functions.getLangStr("Weight", langid)}: {{0}}, ف: {{1}}, {{3}}: {{2}}", odet.Col1, odet.Col2, odet.Col3, Global.Functions.getLangStr("Baladiya", ""));
                }
                else if (itemType.Equals("a_Yard"))
                    col1 = $"الكمية (متر): {odet.Col5}";
                else if (itemType.Equals("a_storeVolumeCM"))
                    col1 = $"{Global.Functions.getLangStr("Length", langid)}: {odet.Col1}سم, {Global.Functions.getLangStr("Width", langid)}: {odet.Col2}سم, {Global.Functions.getLangStr("Height", langid)}: {odet.Col3}سم, {Global.Functions.getLangStr("Count", langid)}: {odet.Col4}";
                else if (itemType.Equals("a_multiply"))
                    col1 = odet.Col1 + " * " + odet.Col2;
            }
            // Any non-empty equiv, or any type containing "Note", triggers the prefix. Example:
            // equiv "kg", Col5 "blue", base "X" gives " [kg]  blue X". A whitespace-only equiv
            // passes this check but adds just a space.
            if (equiv != "" || itemType.Contains("Note"))
            {
                col1 = ((!String.IsNullOrWhiteSpace(equiv)) ? " [" + equiv + "] " : " ") + ((!String.IsNullOrWhiteSpace(odet.Col5)) ? " " + odet.Col5 + " " : "") + col1;
                // The second note is appended only when the system option a_store_SecondNote2 is
                // exactly "Y".
                if (!String.IsNullOrWhiteSpace(odet.Col6) && Classes.Database.SystemOptions.GetVal("a_store_SecondNote2") == "Y")
                    col1 += " - " + odet.Col6;
            }
            // With the flag on, Color, Size and Note1 are each appended in brackets, and a blank
            // one adds a single space instead.
            if (Global.Vars.JALMETRO2024)
                col1 = col1 + ((!String.IsNullOrWhiteSpace(odet.Color)) ? " [" + odet.Color + "] " : " ") + ((!String.IsNullOrWhiteSpace(odet.Size)) ? " [" + odet.Size + "] " : " ") + ((!String.IsNullOrWhiteSpace(odet.Note1)) ? " [" + odet.Note1 + "] " : " ");
            return col1;
        }

    }
}
