using System;

namespace GARDETIA.Jalmetro2024.Global24
{
    /// <summary>
    /// Lenient conversions of control tags and database values: null, DBNull or text that does
    /// not parse gives 0 (or an empty string).
    /// </summary>
    public static class Conv
    {
        public static double ToDouble(object value) => double.TryParse(ToString(value), out double v) ? v : 0;

        public static string ToString(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (value is byte[] bytes) return Convert.ToBase64String(bytes);
            return value.ToString();
        }
    }
}
