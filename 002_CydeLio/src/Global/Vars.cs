namespace CydeLio.Global
{
    class Vars
    {
        /// <summary>
        /// When set, the data classes append every statement they run to the query log
        /// (Functions.SaveLogQueries).
        /// </summary>
        public static bool SaveQueries = false;
        public static bool JALMETRO2024 = true;
        public static bool Invoice_Zero = false;
        public static bool AccountMoneySerial = false;
        public static string DirPrefix = "";
        public static int UPLOADPORT = 8888;
    }
}
