/*
 * Saves and restores the point-of-sale form's item rows and its order as JSON lists of
 * dictionaries, embedding .NET type names so object values come back typed; on read, only types
 * the nested binder allows are rebuilt. SerializeData keeps a running copy of the open invoice or
 * order in a dated DBackUpTmp folder while the form's SerializerFileName names it. A later call
 * moves that file to the DBackUp folder under a new counter and clears the name. OpenNotTmpFiles
 * offers whatever remains in today's DBackUpTmp folder for reopening or deleting, and ExportAsk
 * and ImportAsk let the user pick a file instead. Read and write failures go to error.log instead
 * of reaching the caller.
 */
using GARDETIA.Global;
using GARDETIA.Jalmetro2024.Global24;
using GARDETIA.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Runtime.Versioning;

namespace GARDETIA.Jalmetro2024.Helper24.Helpers
{
    public static class Serializer
    {
        /// <summary>
        /// The JSON conversion runs on the calling thread and only the file write runs on the
        /// thread pool. Any failure, including one from the conversion, is appended to error.log in
        /// the current directory and swallowed, so callers cannot tell that a write failed.
        /// </summary>
        async static Task Serialize(List<Dictionary<string, object>> myDictionary, string filename)
        {
            try
            {
                var serializedObject = JsonConvert.SerializeObject(myDictionary, Settings);
                await Task.Run(() => File.WriteAllText(filename, serializedObject));
            }
            catch (Exception e)
            {
                // Логируем ошибку в файл
                File.AppendAllText("error.log", $"[Serialize] {e.Message}\n{e.StackTrace}\n");
            }
        }

        /// <summary>
        /// Reads the whole file and rebuilds the list with the shared Settings, so a type name the
        /// binder rejects throws JsonSerializationException here. That exception, a missing file or
        /// bad JSON is logged and gives null, which ImportAsk passes on unchanged.
        /// </summary>
        static List<Dictionary<string, object>> Deserialize(string filename)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(filename), Settings); // Deserialize the dictionary.
            }
            catch (Exception e)
            {
                // Логируем ошибку в файл
                File.AppendAllText("error.log", $"[Deserialize] {e.Message}\n{e.StackTrace}\n");
                return null;
            }
        }

        public static async Task ExportAsk(POSFORM form)
        {
            // A form still being added, or one with no order, is not exported: only a warning is
            // shown. The order check also protects CopyDictionaryList, which writes into
            // form.order.
            if (form.ProcessType == Global24.ProcessType.Add || form.order == null)
            {
                Global24.Messages.Show(form, "الرجاء تأكيد الحفظ", warningMessage: true, WithoutMute: true);
                return; // جديد
            }

            // The snapshot is taken before the dialog opens, so it holds the form as it was when
            // export was requested.
            var newDictionary = await CopyDictionaryList(form);

            // The filter offers files ending in .Invoice or .Order; SerializeData gives invoice
            // files the .Invoice extension through the form type.
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                DefaultExt = "Invoice",
                FileName = "Buy.Invoice",
                Filter = $"Invoice or Order (*.*Invoice*,*.*Order*) | *.Invoice;*.Order"
            };

            // Show save file dialog box
            var result = dlg.ShowDialog();

            // Check if user clicked OK
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Serialize logs its own failures, so the success message is shown once the call
                // returns, whatever the write did.
                await Serialize(newDictionary, dlg.FileName);
                Global24.Messages.Show(form, "تم تصدير الفاتورة بنجاح", WithoutMute: true);
            }
        }

        public static async Task<List<Dictionary<string, object>>> ImportAsk(string FileName = "")
        {
            // An empty or blank name opens a picker in today's DBackUpTmp folder under the
            // application's start-up path. Cancelling returns null without reading anything.
            if (string.IsNullOrWhiteSpace(FileName))
            {
                var dlg = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = $"Invoice or Order (*.*Invoice*,*.*Order*) | *.Invoice;*.Order",
                    InitialDirectory = Path.Combine(System.Windows.Forms.Application.StartupPath, "UserFiles\\DBackUpTmp", DateTime.Now.ToString(HelperVars.YearMonthFileFormat), DateTime.Now.ToString(HelperVars.DayFileFormat)),
                };

                // Show open file dialog box
                var result = dlg.ShowDialog();

                // Check if user clicked OK
                if (result != System.Windows.Forms.DialogResult.OK)
                    return null;

                FileName = dlg.FileName;
            }

            // Reading and parsing run on the thread pool; the result is null when Deserialize
            // failed.
            return await Task.Run(() =>
            {
                return Deserialize(FileName);
            });
        }

        /// <summary>
        /// With FromStart true, the running copy is written into today's DBackUpTmp folder. With
        /// false, that copy is moved into today's DBackUp folder under a fresh name and rewritten,
        /// and SerializerFileName is cleared so the next sale starts a new file.
        /// </summary>
        public static async Task SerializeData(POSFORM form, bool FromStart, bool ASKWhere = false)
        {
            try
            {
                StaticVars.LogStage(form, "Start ", "SerializeData");

                var newDictionary = await CopyDictionaryList(form);
                // Both folders are relative to the process's current directory and nested as
                // year-month, then day, using the format strings in HelperVars. Both are created
                // up front, although each call writes to only one.
                var directory = Path.Combine("UserFiles//DBackUpTmp", DateTime.Now.ToString(HelperVars.YearMonthFileFormat));
                var directoryback = Path.Combine("UserFiles//DBackUp", DateTime.Now.ToString(HelperVars.YearMonthFileFormat));
                directory = Path.Combine(directory, DateTime.Now.ToString(HelperVars.DayFileFormat));
                directoryback = Path.Combine(directoryback, DateTime.Now.ToString(HelperVars.DayFileFormat));
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                if (!Directory.Exists(directoryback))
                    Directory.CreateDirectory(directoryback);




                // The counter is the largest number before the first '-' in the target folder's
                // file names. Example: files 3-5-12-Sell.Invoice and 7-5-Closed-Sell.Invoice give
                // 7, so the next name starts with 8.
                long count = 0;
                try
                {
                    string[] files = Directory.GetFiles(FromStart ? directory : directoryback);
                    foreach (var filepath in files)
                    {
                        long namecounter = long.Parse(Path.GetFileName(filepath).Split(new[] { '-' }, 2)[0]); // search valid one from its header file name ex. {namecounter} - {userid} - ...
                        if (namecounter > count)
                            count = namecounter;
                    }
                }
                catch    // old way for search count of file not fit from old form pos
                {
                    // Any name that does not start with a number makes long.Parse throw, and the
                    // count falls back to the number of files in the folder.
                    count = Directory.GetFiles(FromStart ? directory : directoryback).Length;
                }

                // This is the third part of the file name: Start for the running copy, Closed when
                // the invoice or order still has id 0, otherwise that id.
                string invioff = "";
                if (FromStart)
                    invioff = "Start";
                else
                {
                    if (form.formType == FormType.Invoice ? form.invoice.InvoiceId == 0 : form.order.OrderId == 0)
                        invioff = "Closed";
                    else
                        invioff = form.formType == FormType.Invoice ? form.invoice.InvoiceId.ToString() : form.order.OrderId.ToString();
                }

                if (FromStart)
                {
                    // The running copy is named once, on the first save. Later saves with a name
                    // already set overwrite the same file without touching the counter.
                    if (string.IsNullOrWhiteSpace(form.SerializerFileName))
                    {
                        count++;
                        form.SerializerFileName = $"{count}-{UserParameter.CurrentUser.UserId}-{invioff}-{form.opType}.{form.formType}";
                    }
                    directory = Path.Combine(directory, form.SerializerFileName);

                    await Serialize(newDictionary, directory);
                }
                else
                {
                    // Moving the file takes it out of DBackUpTmp, so OpenNotTmpFiles no longer
                    // offers it. The file is then overwritten with the current data under its new
                    // name.
                    var oldfilename = form.SerializerFileName;
                    count++;
                    form.SerializerFileName = $"{count}-{UserParameter.CurrentUser.UserId}-{invioff}-{form.opType}.{form.formType}";
                    File.Move(Path.Combine(directory, oldfilename), Path.Combine(directoryback, form.SerializerFileName));
                    await Serialize(newDictionary, Path.Combine(directoryback, form.SerializerFileName));
                    // Clearing the name makes the next FromStart call pick a new counter and file.
                    form.SerializerFileName = "";
                }
            }
            catch (Exception e)
            {
                // Errors anywhere above are logged and not rethrown, and the End stage is still
                // logged below.
                File.AppendAllText("error.log", $"[SerializeData] {e.Message}\n{e.StackTrace}\n");
            }

            StaticVars.LogStage(form, "End ", "SerializeData");
        }

        /// <summary>
        /// Index 0 of the copied row list receives the order under the key "order", so the list
        /// must have at least one entry. theAccountId is set on the live order from lbl_AccId
        /// before the copy, so the form's own order changes too.
        /// </summary>
        static async Task<List<Dictionary<string, object>>> CopyDictionaryList(POSFORM form)
        {
            var newDictionary = form.ItemVScroll.listCtrls.CopyObject();

            form.order.theAccountId = form.lbl_AccId.Text;
            newDictionary[0]["order"] = form.order.CopyObject();

            return newDictionary;
        }

        public async static Task EndDBackUpTimer(POSFORM form, bool SaveEndFile = false)
        {
            try
            {
                // Only a form with a running copy is finished, through SerializeData with
                // FromStart false, which moves that copy to DBackUp. Errors are swallowed.
                if (SaveEndFile && !string.IsNullOrWhiteSpace(form.SerializerFileName)) // to note this file is end
                    await Serializer.SerializeData(form, false);
            }
            catch
            { }
        }

        /// <summary>
        /// Shared by Serialize and Deserialize. TypeNameHandling.All writes a $type entry for every
        /// object, which lets the object values in each dictionary come back as their own types; on
        /// reading, every such name goes through InvoiceTypeBinder.
        /// </summary>
        static readonly JsonSerializerSettings Settings =
           new JsonSerializerSettings
           {
               TypeNameHandling = TypeNameHandling.All, // Include .NET type name when serialize.
               TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple, // To specify .NET type name with the short assembly name
               NullValueHandling = NullValueHandling.Include,
               Formatting = Formatting.None,
               ReferenceLoopHandling = ReferenceLoopHandling.Ignore, // Ignore parent object when there is a reference loop. Instead of serialize it again and again.
               Converters = { new ColorJsonConverter(), new ObjectConverter(),new StringEnumConverter() }, // Add converter for converting Object type
               SerializationBinder = new InvoiceTypeBinder(), // Restrict embedded type names to known data types.
           };

        /// <summary>
        /// The default binder resolves a name first, and the type is refused unless IsAllowed
        /// accepts it. The exception ends Deserialize with null.
        /// </summary>
        private sealed class InvoiceTypeBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                    throw new JsonSerializationException($"Type {typeName} is not allowed.");
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type, and generic types by their definition and
            /// each argument, recursively. Example: Dictionary&lt;string, List&lt;int&gt;&gt;
            /// passes, while List&lt;System.IO.FileInfo&gt; fails on its argument. Non-generic
            /// types pass when they are one of the listed value or framework types or live in a
            /// namespace starting with GARDETIA.
            /// </summary>
            static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    var def = type.GetGenericTypeDefinition();
                    if (def != typeof(List<>) && def != typeof(Dictionary<,>) && def != typeof(Nullable<>) && !(def.Namespace ?? "").StartsWith("GARDETIA"))
                        return false;
                    return type.GetGenericArguments().All(IsAllowed);
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(object)
                    || type == typeof(System.Drawing.Color) || (type.Namespace ?? "").StartsWith("GARDETIA");
            }
        }

        /// <summary>
        /// Runs only with AutoSave on. Files still in today's DBackUpTmp folder are running copies
        /// that were never moved to DBackUp. Each gets an alert whose first handler reopens it in
        /// the POS form and whose second deletes it.
        /// </summary>
        public static void OpenNotTmpFiles(MainForm mainform)
        {
            if (!StaticVars.AutoSave)
                return;

            try
            {
                string directory = Path.Combine("UserFiles//DBackUpTmp", DateTime.Now.ToString(HelperVars.YearMonthFileFormat), DateTime.Now.ToString(HelperVars.DayFileFormat));
                if (!Directory.Exists(directory))
                    return;

                var files = Directory.GetFiles(directory);


                // The alerts are built on the UI thread through BeginInvoke. This method returns
                // without waiting for them, so the surrounding catch covers only the folder
                // listing.
                mainform.BeginInvoke(new MethodInvoker(() =>
                {
                    string msg = "";
                    var count = 0;
                    foreach (var filepath in files)
                    {
                        GARDETIA.Style.CustomAlertBox cus = new(new EventHandler(async (Object s, EventArgs e) =>
                        {
                            try
                            {
                                mainform.ShowForm(PagesName.POS);
                                // The opened sale goes on in this same file, so its save moves it to DBackUp.
                                mainform.posForm.SerializerFileName = Path.GetFileName(filepath);
                                await Helper24.Helper.ImportData(mainform.posForm, filepath);
                            }
                            catch
                            { }
                        }),
                        new EventHandler(async (Object msg, EventArgs e) =>
                        {
                            File.Delete(filepath);
                        }));
                        msg = "Open " + Path.GetFileName(filepath);
                        // Alert types cycle on count: 0 Success, 1 Warning, 2 Success (even), 3
                        // Info. After that, count is reset to -1 and the increment brings it back
                        // to 0, so the pattern repeats every four files.
                        if (count % 2 == 0)
                            cus.showAlert(msg, GARDETIA.Style.CustomAlertBox.enmType.Success);
                        else if (count == 1)
                            cus.showAlert(msg, GARDETIA.Style.CustomAlertBox.enmType.Warning);
                        else
                        {
                            cus.showAlert(msg, GARDETIA.Style.CustomAlertBox.enmType.Info);
                            count = -1;
                        }

                        count++;
                    }
                }));
                return;
            }
            catch
            {
                return;
            }
        }
    }
}
