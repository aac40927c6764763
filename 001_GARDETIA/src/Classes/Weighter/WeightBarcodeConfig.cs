/*
 * Reads a key/value text file that describes weighing-scale barcodes, then decodes those barcodes
 * into an item code, a total price, a unit price and a quantity. Instance loads the file on first
 * access and keeps the result until Reload replaces it, so later edits to the file take effect
 * only after Reload. A caller checks IsWeightBarcode first and then calls Decode. Decode cuts the
 * barcode into three fixed segments and turns each configured index into text or a decimal number
 * on a WeightBarcodeResult.
 */
using System;
using System.Globalization;
using System.IO;

namespace GARDETIA.Classes.Weighter
{
    public class WeightBarcodeConfig
    {
        private static readonly string ConfigPath = "ConfigFiles/WeightBarcode.txt";

        // ── Instance → loaded once, reused ──────────
        private static WeightBarcodeConfig _instance;

        public static WeightBarcodeConfig Instance =>
            _instance ?? (_instance = Load());

        public static void Reload()
        {
            _instance = Load();   // call this if config file changes
        }

        // *** الـ Enabled flag يتعرف عليه بوجود ملف الـ config أو لا ***
        public bool IsEnabled { get; private set; } = false;

        public string Start       { get; private set; } = "010";
        public int    Length      { get; private set; } = 18;
        public int    TotalPriceIndex { get; private set; } = 1;
        public int    PriceIndex      { get; private set; } = 2;
        public int    QuantityIndex   { get; private set; } = -1; // -1 = calculate
        private int _length = 18;
        private int _totalPriceIndex = 1;
        private int _priceIndex = 2;
        private int _quantityIndex = -1;
        private int _barcodeIndex = 0;

        public int BarcodeIndex { get; private set; }

        // ── Segment widths (fixed) ───────────────────
        private static readonly int[] SegmentWidths   = { 7, 5, 6 };
        private static readonly int[] SegmentDecimals = { 0, 2, 3 }; // decimal places per segment

        // ── Load from file ───────────────────────────
        private static WeightBarcodeConfig Load()
        {
            var c = new WeightBarcodeConfig();
            if (!File.Exists(ConfigPath)) return c;

            // IsEnabled becomes true as soon as the file exists, even if the file is empty or no
            // line matches a key. Without the file, IsEnabled stays false and the defaults remain:
            // start "010", length 18, segments 0, 1 and 2, and no quantity segment.
            c.IsEnabled = true;

            var lines = File.ReadAllLines(ConfigPath);
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (string.IsNullOrWhiteSpace(line) || !line.Contains(':')) continue;

                // The line is split into at most two parts, so any later colons stay in the value:
                // "start: 01:0" gives key "start" and value "01:0".
                var parts = line.Split(new[] { ':' }, 2);
                var key   = parts[0].Trim().ToLower();
                var value = parts[1].Trim();

                switch (key)
                {
                    case "start":            c.Start            = value;  break;
                    // When the value is not a number, int.TryParse writes 0 into the field. So
                    // "length: abc" sets the length to 0 instead of keeping 18, and "quantity
                    // index: x" maps the quantity to segment 0.
                    case "length":           int.TryParse(value, out c._length);          break;
                    case "barcode index":            int.TryParse(value, out c._barcodeIndex);         break;
                        case "total price index":        int.TryParse(value, out c._totalPriceIndex);      break;
                        case "price index":              int.TryParse(value, out c._priceIndex);           break;
                        case "quantity index":           int.TryParse(value, out c._quantityIndex);        break;
                }
            }

            return c;
        }

        // ── Public properties ────────────────────────
        public int LengthVal        => _length;
        public int BarcodeIndexVal  => _barcodeIndex;
        public int TotalPriceIndexVal => _totalPriceIndex;
        public int PriceIndexVal      => _priceIndex;
        public int QuantityIndexVal   => _quantityIndex;

        // ── Detection: is this barcode a weight barcode? ─
        public bool IsWeightBarcode(string barcode) =>
            !string.IsNullOrWhiteSpace(barcode) &&
            barcode.StartsWith(Start) &&
            barcode.Length == _length;

        // ── Extract a segment value ──────────────────
        private string GetSegment(string barcode, int index)
        {
            // The offset is the sum of the widths of the earlier segments: index 0 starts at 0,
            // index 1 at 7 and index 2 at 12, covering 18 characters. An index above 2 throws
            // IndexOutOfRangeException. A barcode shorter than offset plus width makes Substring
            // throw. Decode does not call IsWeightBarcode itself.
            int offset = 0;
            for (int i = 0; i < index; i++) offset += SegmentWidths[i];

            return barcode.Substring(offset, SegmentWidths[index]);
        }

        private double ParseSegment(string barcode, int index)
        {
            if (index < 0) return 0;
            string raw = GetSegment(barcode, index);

            // Decimal places depend on the segment's position, not on its role: whatever is mapped
            // to segment 1 gets two decimals, and segment 2 gets three.
            int decimals = SegmentDecimals[index];
            // The point goes before the last digits, so segment 1 "01250" becomes "012.50" (12.5)
            // and segment 2 "001500" becomes "001.500" (1.5). The invariant culture keeps "." as
            // the separator on any locale, and text that does not parse yields 0.
            if (decimals > 0 && raw.Length > decimals)
                raw = raw.Substring(0, raw.Length - decimals) + "." +
                      raw.Substring(raw.Length - decimals);

            double.TryParse(raw,
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out double val);
            return val;
        }

        // ── Full decode ──────────────────────────────
        public WeightBarcodeResult Decode(string barcode)
        {
            return new WeightBarcodeResult
            {
                RawBarcode    = barcode,
                ItemBarcode   = _barcodeIndex >= 0 ? GetSegment(barcode, _barcodeIndex) : "",
                TotalPrice    = _totalPriceIndex >= 0 ? ParseSegment(barcode, _totalPriceIndex) : 0,
                UnitPrice     = _priceIndex      >= 0 ? ParseSegment(barcode, _priceIndex)      : 0,
                Quantity      = _quantityIndex   >= 0 ? ParseSegment(barcode, _quantityIndex)   : 0
            };
        }
    }

    public class WeightBarcodeResult
    {
        public string RawBarcode     { get; set; } = "";
        public string ItemBarcode    { get; set; } = "";
        public double TotalPrice     { get; set; }
        public double UnitPrice      { get; set; }
        /// <summary>
        /// Quantity stays 0 when the quantity index is negative. CalculatedQuantity then divides
        /// the total price by the unit price and rounds to three places, e.g. 12.50 / 5.000 = 2.5.
        /// It returns 0 when the unit price is 0 or less.
        /// </summary>
        public double Quantity       { get; set; }

        // If Quantity == 0 → calculate: TotalPrice / UnitPrice
        public double CalculatedQuantity =>
            UnitPrice > 0 ? Math.Round(TotalPrice / UnitPrice, 3) : 0;
    }
}
