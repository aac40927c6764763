using System.Collections.Generic;

namespace GARDETIA.Global
{
    /// <summary>
    /// Program-wide switches and values read by the data classes and screens.
    /// </summary>
    class Vars
    {
        /// <summary>
        /// When set, the data classes append the statements they run to the query log
        /// (Functions.SaveLogQueries).
        /// </summary>
        public static bool SaveQueries = false;
        /// <summary>
        /// The 2024 point of sale: invoice lines carry their unit through itemunitequivalent.
        /// </summary>
        public static bool JALMETRO2024 = true;
        public static bool Shoes_Muti_Barcode = false;
        public static bool Invoice_Zero = false;
        public static bool Change_Lang = false;
        public static bool AccountMoneySerial = false;
        public static bool DisplayApp = false;
        public static bool addPriceToPriceList = false;
        public static int UPLOADPORT = 8888;
        public static int HTTPPORT = 80;
        public static string MacAddress = "";
        public static string DBPath = "";
        public static string CurrencyAccuracy = "0.00";
        public static string DateTimeLang = "Ar";
        public static string Item_Invoice_Options = "1";
        public static string DirPrefix = "";
        /// <summary>
        /// Default keyboard language of a searcher, by searcher type.
        /// </summary>
        public static Dictionary<string, string> DicDefLang = new Dictionary<string, string>();
    }
}
