/*
 * Holds process-wide mutable state as public static fields. These include controls and records
 * passed between forms, search and parameter values, cached bitmaps and items, language and
 * privilege tables, format strings and marker characters. The class offers no locking or reset, so
 * each field keeps whatever its last writer stored. Reference fields without an initializer start
 * as null. Initializers run once, when the class is first initialised.
 */
using System;
using System.Collections.Generic;
using GARDETIA.Classes;
using System.Windows.Forms;
using GARDETIA.Style;
using System.Drawing;
using System.Data;

namespace GARDETIA.Global
{
    class HelperVars
    {
        public static bool AccAutoSave = true;
        public static EventHandler evenethandle = null;
        public static ComboBox combobox;
        public static string PaintStrName = "";
        public static UsersLog userlog;
        public static DateTime RegisterDate;
        public static string RentID = null;
        public static string AndLessons = "";
        /// <summary>
        /// U+200F, the Unicode right-to-left mark, as a one-character string. It is invisible but
        /// changes how surrounding bidirectional text is ordered.
        /// </summary>
        public static string RLString = '\u200F'.ToString();
        public static List<string> listCItems = new List<string>();
        public static Dictionary<int, string> serials = new Dictionary<int, string>();
        public static TextBox AccSearchTextBox = null;
        public static TextBox ItemSearchTextBox = null;
        public static Boolean isItemSearchTextBoxBarcode = false;

        public static Boolean Reload = false;
        public static string ByHandSalaryAcc = "";
        public static int SkipLogin = 0;
        public static Control AccSearchControl = null;
        public static Control ItemSearchControl = null;
        public static Control ItemBarCodeSearchControl = null;
        public static Control ItemBarCodeLBL = null;
        public static bool ShowTodayDate = false;
        public static bool DGV_NewUpdatesAvailable = false;
        public static bool BackupAllowClose = false;
        public static bool DateAfter1Year = true;
        public static string MaintainAccID = "";
        public static Control MoneyFileTextControl = null;
        public static Control MoneyFileLabelControl = null;
        public static string MoneyFileStr = "";
        public static Button MoneyFileButton = null;
        public static string InOutAccount = "";
        public static string InvAccountID = "";
        public static bool SearchDisable = false;
        public static bool DisableSaveInvoice = false;
        public static string ForceBackUp = "";
        /// <summary>
        /// Captured once at class initialisation and not a live clock; NowDate below behaves the
        /// same way.
        /// </summary>
        public static DateTime LastDateUsed = DateTime.Now;
        public static List<NotesTypes> listColors = null;
        public static bool BadgeClicked = false;

        public static string loc = "";
        public static string MssgBt = "";
        public static bool FingerPrintStarted = false;
        public static string RowAdded = "";
        public static bool AutoSave = false;
        public static bool InvoiceLoaded = false;
        public static List<Items> cats = null;
        public static Dictionary<string, List<Items>> DicItems = null;
        public static Money DnotUseThisMoney = null;
        /// <summary>
        /// Cached bitmaps stay referenced, with their GDI resources, until removed or the process
        /// ends.
        /// </summary>
        public static Dictionary<Int64, System.Drawing.Bitmap[]> MBitmap = new Dictionary<Int64, System.Drawing.Bitmap[]>();

        public static List<Styling[,]> currStyle = new List<Styling[,]>();

        public static bool formEdit = false;
        public static string PassParameter = "";
        public static string idParameter = "";
        public static string SrchSerial = "";
        public static bool StopThread = false;
        /// <summary>
        /// Settable only from within this assembly. The nullable dates start as null.
        /// </summary>
        public static string StoreId { get; internal set; }
        public static Nullable<DateTime> Date1 { get; internal set; }
        public static Nullable<DateTime> Date2 { get; internal set; }
        public static string OiD = "";
        public static Dictionary<Int64, string> AndDic = new Dictionary<Int64, string>();
        public static Dictionary<string, string> DicAndLessons = new Dictionary<string, string>();

        public static bool IsTaxDB = false;
        public static DateTime LastUpdate = new DateTime(2014, 11, 25);
        public static DateTime NowDate = DateTime.Now;
        public static bool closeWithoutProgs = false;
        public static bool DontRestart = false;
        public static bool ForceClose = false;

        /// <summary>
        /// Any text built with one of these characters must be split with the same one, so changing
        /// a value stops older text from splitting correctly.
        /// </summary>
        public static char SEP = '█';
        public static char SEPT1 = '♥';
        public static char SEPR2 = '♦';
        public static char SEPD2 = '♣';
        public static char SEPPO = '⎔';
        public static char SEPPAUSE = '⏸';
        public static char SEPLEFT = '◀';
        public static char SEPRIGHT = '▶';
        public static char SEPRASKRIGHT = 'ᖘ';
        public static char SEPRAMBR = '☂';
        public static char SEPSTOP = '●';

        /// <summary>
        /// Custom .NET patterns: HH is 24-hour, hh is 12-hour with tt as the AM/PM designator, and
        /// MM is month against mm for minute.
        /// </summary>
        public static string DateOnlyFormat = "yyyy-MM-dd";
        public static string LDateOnlyFormat = "dd-MM-yyyy";
        public static string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Hyphens replace colons, which Windows file names cannot contain.
        /// </summary>
        public static string DateTimeFileFormat = "yyyy-MM-dd-HH-mm-ss";
        public static string DateTimeFileAMPMFormat = "yyyy-MM-dd hh-mm tt";
        public static string YearMonthFileFormat = "yyyy-MM";
        public static string DayFileFormat = "dd";
        public static string TimeOnlyFormat = "HH:mm:ss";
        public static string TimeOnlyFormat24 = "HH:mm";
        public static string TimeOnlyFormat12 = "hh:mm tt";
        public static string TimeOnlyFormatSec12 = "hh:mm:ss tt";
        /// <summary>
        /// Time comes first, with minute before hour, then the date; the spaces are literal.
        /// </summary>
        public static string DateTimePickerFormat = "tt mm:hh       yyyy-MM-dd";
        public static string HomeType = "";
        public static string lang = "ar";
        public static int languageID = 1;
        /// <summary>
        /// Untyped Hashtables, so lookups return object and need a cast, unlike the typed
        /// dictionaries below.
        /// </summary>
        public static System.Collections.Hashtable langTable = new System.Collections.Hashtable();
        public static System.Collections.Hashtable LanguageTable = new System.Collections.Hashtable();
        public static System.Collections.Hashtable PrivilegesTable = new System.Collections.Hashtable();
        public static Dictionary<string, string> langTableAr = new Dictionary<string, string>();

        public static Dictionary<string, string> langTableEng = new Dictionary<string, string>();
        public static Dictionary<string, string> langTableHe = new Dictionary<string, string>();

        public static Color myGreenColor = Color.FromArgb(0x94, 0xC1, 0x1F);
        public static Color myWhiteColor = Color.FromArgb(0xFF, 0xFF, 0xFF);
        public static Color myRedColor = Color.FromArgb(0xFF, 0x00, 0x00);

        public static string AndroidLoginUser = "";

        public static string noteSearchString = "";
        public static string color_id = "", size_id = "", newItemType = "";
        public static Control orders_new_item_textbox = null;
        public static Panel pAll = null;
        public static TransferItems _TransferItem;
        /// <summary>
        /// Unlike the neighbouring record fields, which start null, check is created at
        /// initialisation.
        /// </summary>
        public static Check check = new Check();
        public static Invoices _SameInvoice, _SameInvoicePartial, _Invoice, _InvoicePartial, _InvoiceContent;
        public static List<Bitmap> _InvBitMapList = null;
        public static List<string> _InvFilesMapList = null;
        public static Orders _OrderSplited, _Order;
        public static Notes _CopyNote;
        public static Money _Money, _MoneyPartial, _Money1;
        public static A_Searcher _Searcher;
        /// <summary>
        /// Relative path, resolved against the current working directory rather than the
        /// executable's folder.
        /// </summary>
        public static string LicenseTxtFile = "ConfigFiles\\SQ.txt";
        /// <summary>
        /// Both share one fixed date and differ only in time of day, 08:00 and 22:00. Comparisons
        /// with a current DateTime therefore need TimeOfDay.
        /// </summary>
        public static DateTime workStartTime = new DateTime(1999, 9, 9, 8, 0, 0);
        public static DateTime workEndTime = new DateTime(1999, 9, 9, 22, 0, 0);
        /// <summary>
        /// These start as empty tables with no columns.
        /// </summary>
        public static DataTable AccountsInfo = new DataTable();
        public static DataTable AccountTypes = new DataTable();

        public static string itemParameter1;
        public static string itemParameter2;
        public static string idParameterAutoAdd;
        public static string parameter2;
        public static object toItems;
        public static int parameter1;
        public static string userId;

        public static byte[] myfinger = null;
        public static int mysize = 0;

    }
}
