using System;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;

namespace GARDETIA.Global
{
    /// <summary>
    /// Wraps winspool calls to push raw byte sequences to a named printer, for example to open the
    /// cash drawer attached to it.
    /// </summary>
    public class CashDrawerClass
    {
        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DOCINFOW
        {
            /// <summary>
            /// The fields follow the native DOCINFOW order, with Sequential layout and Unicode
            /// strings. Reordering them breaks the marshalled structure.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDataType;
        }

        // Send out Cash Drawer for Driver
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterW", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] string src, ref nint hPrinter, int pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(nint hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterW", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(nint hPrinter, Int32 level, ref DOCINFOW pDI);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(nint hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(nint hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(nint hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true,
            CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(nint hPrinter, nint pBytes, Int32 dwCount, ref Int32 dwWritten);

        // SendBytesToPrinter()
        // When the function is given a printer name and an unmanaged array
        // of bytes, the function sends those bytes to the print queue.
        // Returns true on success, false on failure.

        public static bool SendBytesToPrinter(string szPrinterName, nint pBytes, Int32 dwCount)
        {
            // Stays zero until OpenPrinter fills it with a handle.
            nint hPrinter = 0;

            var wDi = new DOCINFOW();
            int dwWritten = 0;
            var dwError = false;
            // Open the printer.
            // Start a document.
            // Start a page.
            // Write your printer-specific bytes to the printer.
            // End the page.
            // End the document.
            // Close the printer.

            wDi.pDocName = "My Visual Basic .NET RAW Document";
            // The RAW data type has the spooler pass the bytes to the device without driver
            // rendering, so the control sequences arrive exactly as built.
            wDi.pDataType = "RAW";
            dwError = false;
            if (OpenPrinter(szPrinterName, ref hPrinter, 0))
            {
                if (StartDocPrinter(hPrinter, 1, ref wDi))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        // dwError holds WritePrinter's result, so true means success. It stays
                        // false if opening the printer, starting the document or starting the page
                        // fails.
                        dwError = WritePrinter(hPrinter, pBytes, dwCount, ref dwWritten);
                        // Each End or Close call runs only when its matching Start or Open
                        // succeeded, so resources are released in the reverse order they were
                        // acquired.
                        EndPagePrinter(hPrinter);
                    }

                    EndDocPrinter(hPrinter);
                }

                ClosePrinter(hPrinter);
            }

            // If you did not succeed, GetLastError may give more information
            // about why not.
            if (dwError == false) Marshal.GetLastWin32Error();
            // This returns only the write result. A failure of EndPage, EndDoc or ClosePrinter
            // does not change it.
            return dwError;
        }

        /// <summary>
        /// Reads the whole file into memory before sending. FileMode.Open throws if the file is
        /// missing. Convert.ToInt32 throws OverflowException for files longer than int.MaxValue
        /// bytes.
        /// </summary>
        public static bool SendFileToPrinter(string szPrinterName, string szFileName)
        {
            using (var fs = new FileStream(szFileName, FileMode.Open))
            {
                // Open the file.
                var br = new BinaryReader(fs);
                var bytes = new byte[fs.Length + 1];
                nint pUnmanagedBytes = new IntPtr(0);
                var nLength = Convert.ToInt32(fs.Length);
                // Read the contents of the file into the array.
                bytes = br.ReadBytes(nLength);
                // Allocate some unmanaged memory for those bytes.
                pUnmanagedBytes = Marshal.AllocCoTaskMem(nLength);
                // Copy the managed byte array into the unmanaged array.
                Marshal.Copy(bytes, 0, pUnmanagedBytes, nLength);
                // Send the unmanaged bytes to the printer.
                var bSuccess = SendBytesToPrinter(szPrinterName, pUnmanagedBytes, nLength);
                // Free the unmanaged memory that you allocated earlier.
                Marshal.FreeCoTaskMem(pUnmanagedBytes);
                return bSuccess;
            }
        }

        /// <summary>
        /// The count is the number of characters, which equals the byte count only while each
        /// character converts to one ANSI byte.
        /// </summary>
        private static bool SendStringToPrinter(string szPrinterName, string szString)
        {
            nint pBytes = 0;
            Int32 dwCount = 0;
            // How many characters are in the string?
            dwCount = szString.Length;
            // Assume that the printer is expecting ANSI text, and then convert
            // the string to ANSI text.
            pBytes = Marshal.StringToCoTaskMemAnsi(szString);
            // Send the converted ANSI string to the printer.
            SendBytesToPrinter(szPrinterName, pBytes, dwCount);
            // Freed after the send whatever its outcome. The send result is not passed back to the
            // caller.
            Marshal.FreeCoTaskMem(pBytes);
            return true;
        }

        /// <summary>
        /// The drawer opens through the printer it is wired to, so printerName must name that
        /// printer's queue.
        /// </summary>
        public static void OpenCashDrawer(string printerName)
        {
            SendStringToPrinter(printerName, Globals.drawerCode);
        }

        public static class Globals
        {
            public static string fullPaperCutCode;
            public static string drawerCode;
            public static string partialPaperCutCode;

            /// <summary>
            /// The static constructor builds the sequences once, on first use of Globals. The empty
            /// strings force string concatenation rather than char arithmetic.
            /// </summary>
            static Globals()
            {
                fullPaperCutCode = Convert.ToChar(27) + "" + Convert.ToChar(109);
                drawerCode = Convert.ToChar(27) + "" + Convert.ToChar(112) + "" + Convert.ToChar(48) +
                             "" + Convert.ToChar(55) + "" + Convert.ToChar(121);
                partialPaperCutCode = Convert.ToChar(27) + "" + Convert.ToChar(105);
            }
        }
    }
}
