/*
 * Holds process-wide settings as static fields that any code can read or change. MySQLClass builds
 * its connection strings from the database name, user and password, using theDBHost for the local
 * link and ServerHost for the server link.
 */
namespace CydeLio.Classes.Database
{
    class GlobalVars
    {
        public static string ServerHost = "127.0.0.1";

        public static string theDBName = "CalsaNex2015";
        public static string theDBPassword = "<db-password>";
        public static string theDBHost = "127.0.0.1";
        public static string theConnType = "local";
        public static string filesHost = "127.0.0.1";
        public static string theDBUser = "root";
        public static string TheLogDbName = "CalsaNex2015Log";
        public static string theFTPUser = "jalmetro";
        public static string theFTPPassword = "<ftp-password>";
        public static bool TaxDB = false;
        public static bool FIFO24 = true;
        public static bool FIFO = true;
        public static bool STN = false;
        public static bool LIFO = false;
    }
}
