/*
 * Starts the Windows Forms application after setting up failure handling and assembly loading.
 * Main first registers the exception handlers and an assembly resolver, then applies the Windows
 * Forms defaults and the shared control style, and finally runs MainForm. Every handler and Main's
 * own catch write to the same sink, LogError, which appends entries to error.log beside the
 * executable. LogError swallows its own write failures.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GARDETIA
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for COM-based features such as the
        /// clipboard and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // This path is captured by the resolver below, so assemblies are looked up under the
            // application folder rather than the working directory.
            string libsDir = Path.Combine(baseDir, "SystemFiles/C-Progs");

            // معالجة الأخطاء العامة
            ErrorHandling();

            // تحميل الـ DLLs الخارجية تلقائيًا
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                try
                {
                    string assemblyName = new AssemblyName(e.Name).Name + ".dll";
                    string dllPath = Path.Combine(libsDir, assemblyName);
                    // Returning null when the file is absent, or when loading throws, lets the
                    // runtime report the original load failure.
                    return File.Exists(dllPath) ? Assembly.LoadFrom(dllPath) : null;
                }
                catch
                {
                    return null;
                }
            };

            // تشغيل التطبيق
            try
            {
                // This must run before any window is created, because
                // SetCompatibleTextRenderingDefault throws once a window exists.
                ApplicationConfiguration.Initialize();
                GARDETIA.Style.ControlsStyle.InitialControlStyle();
                Application.Run(new MainForm());
            }
            catch (Exception ex)
            {
                // Anything escaping the message loop is only logged here and no box is shown,
                // after which Main returns.
                LogError("Main", ex);
            }
        }

        /// <summary>
        /// معالجة الأخطاء والاستثناءات في التطبيق
        /// </summary>
        private static void ErrorHandling()
        {
            // معالجة أخطاء WinForms
            Application.ThreadException += (sender, e) =>
            {
                LogError("ThreadException", e.Exception);
                // Under CatchException mode, UI-thread exceptions arrive here and the message loop
                // continues after the box is dismissed.
                MessageBox.Show("Error:\n" + e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };

            // معالجة الأخطاء غير المتوقعة
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                // ExceptionObject need not be an Exception, so ex can be null and the
                // null-conditional accesses keep the handler from throwing.
                var ex = e.ExceptionObject as Exception;
                LogError("UnhandledException", ex);
                MessageBox.Show("Fatal Error:\n" + ex?.Message, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };

            // معالجة أخطاء المهام غير المراقبة
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                LogError("UnobservedTaskException", e.Exception);
                // Marking the exception observed stops the runtime from escalating it once the
                // task is finalized.
                e.SetObserved();
            };

            // SetUnhandledExceptionMode throws if a window already exists. In that case the
            // exception is ignored and the default mode stays.
            try
            {
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// حفظ تفاصيل الخطأ في ملف error.log
        /// </summary>
        private static void LogError(string source, Exception ex)
        {
            try
            {
                string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");
                // Each entry is framed by separator lines with CRLF endings. A null exception
                // still yields an entry with empty fields.
                string logEntry =
                    $"==========================================\r\n" +
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{source}]\r\n" +
                    $"Message : {ex?.Message}\r\n" +
                    $"Type    : {ex?.GetType().FullName}\r\n" +
                    $"Stack   : {ex?.StackTrace}\r\n" +
                    $"Inner   : {ex?.InnerException?.Message}\r\n" +
                    $"==========================================\r\n";

                // The file is created on the first write and appended to afterwards.
                File.AppendAllText(logPath, logEntry);
            }
            catch
            {
                // لو فشل الكتابة في الملف نتجاهل بدون ما نكسر البرنامج
            }
        }
    }

    /// <summary>
    /// What the .NET 6+ project generator writes for the default Windows Forms settings.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
