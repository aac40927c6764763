/*
 * Holds process-wide settings as static fields, filled from SystemOptions string values, plus
 * logging and screen translation helpers. InitializeVar must run before the flags are used, since
 * until then they keep their declared defaults. It turns "Y" options into booleans, parses a
 * percentage width and a shoe barcode digit count, and builds the cost panel list through
 * CostPanel24Options. LogStage and LogStageInner append timestamped lines to per-record text files
 * only while ErrorLogOption is set, and TranslateGUI walks a control tree replacing captions with
 * language strings.
 */
using GARDETIA.Classes;
using GARDETIA.Classes.Database;
using GARDETIA.Global;
using GARDETIA.Style;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Global24
{
    public class StaticVars
    {
        /// <summary>
        /// These defaults hold until InitializeVar runs, which then forces InvoiceBarcode and
        /// AutoSave to true whatever the options say.
        /// </summary>
        public static bool EnableItemUnitEquivalent = false,
                           IsShipment = false,
                           MStores = false,
                           allowInOut = false,
                           OrderStatusDate = false,
                           ReturnItemInvoiceAllow = false,
                           InvoiceBarcode = true,
                           BarcodeEmptyAlarm = false,
                           Enable_Spec_Shoes_Barcode = false,
                           GoldSys = false,
                           ShowStoresBox = false,
                           AutoSave = false,
                           isActiveProjects = false,
                           invoiceNumberZero = false;
        public static string AllowZeroQuantity = "";
        public static bool EnableInvoiceClosing = false,
                           EnableOffer = false,
                           ShowOfferPrice = false;
        /// <summary>
        /// Stored as a fraction, not a percentage, so 25% becomes 0.25.
        /// </summary>
        public static double ItemSearcherWidth = 25.0 / 100.0;

        public static Classes.Accounts Acc = new Classes.Accounts(false);

        public static bool ShoesMap = false;
        public static object? lastcmb_status = null;

        public static bool ErrorLogOption = false;
        public static string UserNegativeAmount = "T";
        public static string ItemCost24;
        public static List<string> CostPanel24;
        public static int Spec_Shoes_Barcode_digit;

        public static void InitializeVar()
        {
            EnableItemUnitEquivalent = SystemOptions.GetVal("Items-Unit-Equivalent") == "Y";
            IsShipment = SystemOptions.GetVal("Enable-Shipment-Order") == "Y";
            // The percent sign and spaces are stripped before parsing, so "30 %" gives 0.30;
            // double.Parse throws if what remains is not a number.
            ItemSearcherWidth = (double.Parse(SystemOptions.GetVal("Item-Searcher-Width").Replace("%", "").Trim()) / 100.0);
            MStores = SystemOptions.GetVal("Invoice-Multiple-Stores") == "Y";
            allowInOut = SystemOptions.GetVal("Invoice-Allow-InOut") == "Y";
            OrderStatusDate = SystemOptions.GetVal("Order-Status-Date") == "Y";
            ShowStoresBox = SystemOptions.GetVal("Orders-Show-Stores") == "Y";
            ReturnItemInvoiceAllow = SystemOptions.GetVal("Return-Item-Invoice-Allow") == "Y";
            InvoiceBarcode = true;
            BarcodeEmptyAlarm = SystemOptions.GetVal("BARCODE-Not-Found-Alarm") == "Y";
            Enable_Spec_Shoes_Barcode = SystemOptions.GetVal("Enable-Spec-Shoes-Barcode").StartsWith("Y");
            // Any value other than exactly "N", including an empty one, turns this on.
            GoldSys = !SystemOptions.GetVal("Account-Gold").Equals("N");
            // The digit count follows the dash, so "Y-5" gives 5; any value not starting with "Y"
            // falls back to 3.
            Spec_Shoes_Barcode_digit = SystemOptions.GetVal("Enable-Spec-Shoes-Barcode").StartsWith("Y") ? int.Parse(SystemOptions.GetVal("Enable-Spec-Shoes-Barcode").Split('-')[1]) : 3;
            ShoesMap = SystemOptions.GetVal("Invoice-Shoes-Map-Barcode") == "Y";
            AutoSave = true;
            ItemCost24 = SystemOptions.GetVal("2024-Item-Cost");
            isActiveProjects = SystemOptions.GetVal("isActive-Projects") == "Y";
            invoiceNumberZero = SystemOptions.GetVal("Touch-Orders-Zero-Number") == "Y";
            AllowZeroQuantity = SystemOptions.GetVal("2024-Zero-Quantity");
            UserNegativeAmount = "T";
            // Needs both the FIFO24 flag and a "T" entry for Closing-Invoices in the privileges
            // table.
            EnableInvoiceClosing = GlobalVars.FIFO24 && HelperVars.PrivilegesTable["Closing-Invoices"].ToString() == "T";
            CostPanel24 = CostPanel24Options(SystemOptions.GetVal("2024-Cost-Panel"));
            EnableOffer = SystemOptions.GetVal("3rod-More-Than-One-Item") == "Y";
            ShowOfferPrice = SystemOptions.GetVal("Show-Offer-Price") == "Y";
        }
        private static List<string> CostPanel24Options(string Option)
        {
            List<string> opts = new List<string>();
            foreach (var opt in Option.Split('|'))
            {
                if (string.IsNullOrWhiteSpace(opt))
                    continue;

                // Entries shorter than two characters carry no operation part and are skipped, as
                // are blank ones.
                if (opt.Length < 2)
                    continue;

                string op = "";
                switch (opt[0])
                {
                    case 'I':
                        op += FormType.Invoice.ToString();
                        break;
                    case 'O':
                        op += FormType.Order.ToString();
                        break;
                    default:
                        break;
                }


                switch (opt.Substring(1))
                {
                    case "B":
                        op += OpType.Buy.ToString();
                        break;
                    case "S":
                        op += OpType.Sell.ToString();
                        break;
                    case "RB":
                        op += OpType.ReturnBuy.ToString();
                        break;
                    case "RS":
                        op += OpType.ReturnSell.ToString();
                        break;
                    default:
                        break;
                }

                // Added even when one or both switches matched nothing, so an unrecognised code
                // adds a partial or empty name.
                opts.Add(op);
            }

            return opts;
        }

        /// <summary>
        /// The file is named after the form type and, for invoices, the invoice id, otherwise the
        /// order id, for example "Invoice_42.txt".
        /// </summary>
        public static void LogStage(POSFORM form, string Data, string Func)
        {
            if (!ErrorLogOption) return;

            // Relative path, so the log folder is resolved against the current working directory.
            string dir = "UserFiles/ErrLog/";

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            string filePath =
                $"{dir}{form.formType}_{(form.formType == FormType.Invoice ? form.invoice.InvoiceId : form.order.OrderId)}.txt";

            File.AppendAllText(filePath,
                $"{DateTime.Now.ToString(HelperVars.DateTimeFormat)} {Func} {Data}{Environment.NewLine}");
        }

        /// <summary>
        /// Same line format as LogStage, but the caller supplies the class name and id used in the
        /// file name.
        /// </summary>
        public static void LogStageInner(string Class, string Id, string Data, string Func)
        {
            if (!ErrorLogOption) return;

            string dir = "UserFiles/ErrLog/";

            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

            string filePath = $"{dir}{Class}_{Id}.txt";

            File.AppendAllText(filePath, $"{DateTime.Now.ToString(HelperVars.DateTimeFormat)} {Func} {Data}{Environment.NewLine}");
        }

        public static void TranslateGUI(Control PP)
        {
            foreach (Control c in PP.Controls)
            {
                // Errors on one control are swallowed so the rest of the tree is still translated.
                try
                {
                    // Controls whose name contains "L_Number" keep their text and their children
                    // are not visited.
                    if (c.Name.Contains("L_Number"))
                        continue;

                    // Panels and CustomButtons are only searched for children; their own text is
                    // left unchanged.
                    if (c is Panel || c is CustomButton)
                    {
                        TranslateGUI(c);
                        continue;
                    }
                    
                    if (!(c is Label || c is GroupBox))
                        continue;
                    
                    // A name like "L_Total" is looked up with key "Total"; otherwise a non-blank
                    // AccessibleDescription serves as the key.
                    if (c.Name.StartsWith("L_"))
                        c.Text = Functions.getLangStr(c.Name.Substring(2), "");
                    else if (!string.IsNullOrWhiteSpace(c.AccessibleDescription))
                        c.Text = Functions.getLangStr(c.AccessibleDescription, "");

                    // Group boxes get their own caption first and then their children are
                    // translated.
                    if (c is GroupBox) TranslateGUI(c);
                }
                catch
                {
                }
            }
        }
    }
}
