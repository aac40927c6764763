/*
 * Holds process-wide settings as public static fields that any code can reassign at run time.
 * GetConnString reads the host, database name, user and password fields on every call, so changes
 * made before connections are opened take effect.
 */
namespace GARDETIA.Classes.Database
{
    class GlobalVars
    {
        #region Strings
        public static string ServerHost = "127.0.0.1";
        public static string theDBName      = "CalsaNex2015";
        public static string theDBPassword  = "YOUR_DB_PASSWORD";
        public static string theDBHost      = "127.0.0.1";
        public static string theConnType    = "local";
        public static string filesHost      = "127.0.0.1";
        public static string theDBUser      = "root";
        public static string TheLogDbName   = "CalsaNex2015Log";


        public static string theFTPUser     = "jalmetro";
        public static string theFTPPassword = "YOUR_FTP_PASSWORD";
        #endregion
        #region Bools
        public static bool TaxDB = false;
        public static bool FIFO24 = true;
        public static bool FIFO = true;
        public static bool STN = false;
        public static bool LIFO = false;
        #endregion
    }
}
