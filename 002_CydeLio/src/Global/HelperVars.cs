/*
 * Shared static settings: separator characters, date format strings, a language code and two
 * lookup tables.
 */
using System;

namespace CydeLio.Global
{
    class HelperVars
    {
        /// <summary>
        /// Read once when the class is first initialized, so it keeps that moment and does not
        /// follow the clock.
        /// </summary>
        public static DateTime NowDate = DateTime.Now;

        public static char SEP = '█';
        public static char SEPR2 = '♦';
        public static char SEPD2 = '♣';

        public static string DateOnlyFormat = "yyyy-MM-dd";
        public static string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public static string lang = "ar";
        public static System.Collections.Hashtable langTable = new System.Collections.Hashtable();
        public static System.Collections.Hashtable PrivilegesTable = new System.Collections.Hashtable();
    }
}
