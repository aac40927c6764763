using System;
using System.IO;

namespace GARDETIA.Classes.Weighter
{
    /// <summary>
    /// Settings for barcodes that identify a customer account by a prefix followed by an id.
    /// </summary>
    public class AccountBarcodeConfig
    {
        private static readonly string ConfigPath = "ConfigFiles/AccountBarcode.txt";

        // ── Instance → loaded once, reused ──────────
        private static AccountBarcodeConfig _instance;

        /// <summary>
        /// The file is loaded lazily on first access. Nothing here guards against two threads
        /// loading it at the same time.
        /// </summary>
        public static AccountBarcodeConfig Instance =>
            _instance ?? (_instance = Load());

        public static void Reload()
        {
            _instance = Load();   // call this if config file changes
        }

        public bool IsEnabled { get; private set; } = false;  // field يبدأ مطفي
        public string Start { get; private set; } = "$";
        public int AccountIdentifierIndex { get; private set; } = 1;
        public string AccountFieldIdentifier { get; private set; } = "AccountId";

        private static AccountBarcodeConfig Load()
        {
            var c = new AccountBarcodeConfig();
            // With no file, the defaults are kept and IsEnabled stays false. Once the file exists,
            // IsEnabled is true even if every line in it is ignored.
            if (!File.Exists(ConfigPath)) return c;

            c.IsEnabled = true; // ✅ فقط عند نجاح الـ load

            var lines = File.ReadAllLines(ConfigPath);
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#")) continue;

                // Split on first ':' only
                if (!line.Contains(':')) continue;

                // The split uses a limit of 2, so a value can itself contain ':'; keys are matched
                // lowercase after trimming.
                var parts = line.Split(new[] { ':' }, 2);
                var key = parts[0].Trim().ToLower();
                var value = parts[1].Trim();

                switch (key)
                {
                    case "start":
                        c.Start = value;
                        break;

                    case "account identifier index":
                        // A value that does not parse sets the index to 0, not to the default of
                        // 1.
                        int.TryParse(value, out var idx);
                        c.AccountIdentifierIndex = idx;
                        break;


                    case "account field identifier":
                        // The field name is limited to these three names, with anything else
                        // falling back to AccountId.
                        c.AccountFieldIdentifier = value switch
                        {
                            "AccountId" => "AccountId",
                            "SpecialId" => "SpecialId",
                            "Tel1"      => "Tel1",
                            _           => "AccountId"
                        };
                        break;
                }
            }

            return c;
        }

        /// <summary>
        /// An empty Start matches every non-blank barcode.
        /// </summary>
        public bool IsAccountBarcode(string barcode) =>
            !string.IsNullOrWhiteSpace(barcode) && barcode.StartsWith(Start);

        /// <summary>
        /// Passing null throws inside the try block; the error is appended to error.log and an
        /// invalid result is returned.
        /// </summary>
        public AccountBarcodeResult Decode(string barcode)
        {
            var result = new AccountBarcodeResult { RawBarcode = barcode };

            try
            {
                // بيعرف إنه باركود حساب لما يلقى الـ Start prefix في أول الباركود
                // مثال: $4004926 — $ هي الـ Start prefix، والأرقام اللي بعدها هي هوية الحساب
                // لو الباركود أطول من الـ Start ويحتوي بيانات بعد الـ prefix يعتبره باركود حساب
                if (barcode.StartsWith(Start) && barcode.Length > Start.Length)
                {
                    // هوية الحساب هي كل اللي بعد الـ Start prefix
                    // مثال: "$4004926" → بنشيل الـ "$" ونخلي "4004926"
                    result.IdentifierValue = barcode.Substring(Start.Length).Trim();
                }

                // اسم الحقل في الداتا بيز اللي هنبحث فيه (AccountId / SpecialId / Tel1)
                result.FieldName = AccountFieldIdentifier;
            }
            catch (Exception ex)
            {
                File.AppendAllText("error.log",
                    $"[AccountBarcode.Decode] {ex.Message}\n");
            }

            return result;
        }
    }

    public class AccountBarcodeResult
    {
        public string RawBarcode { get; set; } = "";
        public string IdentifierValue { get; set; } = "";   // الرقم بعد الـ start
        public string FieldName { get; set; } = "AccountId"; // AccountId اللي في الداتا بيز

        // دالة بتردك إذا كان النتيجة صالحة للاستخدام
        public bool IsValid => !string.IsNullOrWhiteSpace(IdentifierValue);
    }
}
