/*
 * Holds a static offer check for a vertical scroller, gated on the StaticVars.EnableOffer flag.
 */
using GARDETIA.Classes;
using GARDETIA.Global;
using System.Windows.Forms;
using GARDETIA.Jalmetro2024.Scroller;
using System.Text.Json;
using Newtonsoft.Json;


namespace GARDETIA.Jalmetro2024.Global24
{
    internal class Offers24
    {
        public static void CheckOffer(VerticalNewScroller scroller)
        {
            if (StaticVars.EnableOffer)
            {
            }
        }
    }
}
