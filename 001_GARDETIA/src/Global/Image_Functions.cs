/*
 * Keeps a record's attachments as paths in two list views, pictures in one and other files in the
 * other, with each item's Tag holding the full path and its text the file name. The add and delete
 * buttons change only the lists; disk is touched only when putImagesOnServer mirrors the lists
 * into the record's folder, and getImagesFromServer clears the lists before reading that folder
 * back. The folder path is relative, so it resolves against the process's current directory.
 */
using GARDETIA.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GARDETIA.Global
{
    /// <summary>
    /// The attachments of an invoice or order: the add button puts chosen files in the lists,
    /// the delete button takes the selected ones out, and putImagesOnServer copies them into the
    /// record's folder (UserFiles/Attachments/Invoice_{id} or Order_{id}), from which
    /// getImagesFromServer lists them again.
    /// </summary>
    public class Image_Functions
    {
        readonly ListView lvImages, lv_files;
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        public Image_Functions(ListView lvImages, ListView lv_files, Button btn_AddImage, Button btnDeleteSelectedImage)
        {
            this.lvImages = lvImages;
            this.lv_files = lv_files;
            btn_AddImage.Click += (s, e) =>
            {
                using var dlg = new OpenFileDialog { Multiselect = true };
                if (dlg.ShowDialog() != DialogResult.OK) return;
                foreach (var file in dlg.FileNames) AddFile(file);
            };
            btnDeleteSelectedImage.Click += (s, e) =>
            {
                // The selection is copied with ToList before anything is removed, because removing
                // items changes SelectedItems during the loop.
                foreach (var lv in new[] { lvImages, lv_files })
                    foreach (ListViewItem it in lv.SelectedItems.Cast<ListViewItem>().ToList())
                        lv.Items.Remove(it);
            };
        }

        void AddFile(string path)
        {
            // The extension is lowercased, so "photo.PNG" goes to the pictures list; a name
            // without an extension goes to the files list.
            var lv = ImageExt.Contains(Path.GetExtension(path).ToLowerInvariant()) ? lvImages : lv_files;
            // Duplicates are judged by full path, so the same file name taken from two folders
            // gives two items.
            if (lv.Items.Cast<ListViewItem>().Any(it => (string)it.Tag == path)) return;
            lv.Items.Add(new ListViewItem(Path.GetFileName(path)) { Tag = path });
        }

        static string Folder(bool isInvoice, Invoices invoice, Orders order)
        {
            // A null record or an id of 0 gives no folder, and both methods then stop early, after
            // getImagesFromServer has already cleared the lists.
            long id = isInvoice ? (invoice?.InvoiceId ?? 0) : (order?.OrderId ?? 0);
            return id == 0 ? null : Path.Combine("UserFiles", "Attachments", (isInvoice ? "Invoice_" : "Order_") + id);
        }

        public void getImagesFromServer(bool isInvoice, Invoices invoice, Orders order)
        {
            lvImages.Items.Clear();
            lv_files.Items.Clear();
            string dir = Folder(isInvoice, invoice, order);
            if (dir == null || !Directory.Exists(dir)) return;
            foreach (var file in Directory.GetFiles(dir)) AddFile(Path.GetFullPath(file));
        }

        /// <summary>
        /// The record's folder ends up holding exactly the listed files.
        /// </summary>
        public void putImagesOnServer(bool isInvoice, Invoices invoice, Orders order)
        {
            string dir = Folder(isInvoice, invoice, order);
            if (dir == null) return;
            var files = lvImages.Items.Cast<ListViewItem>().Concat(lv_files.Items.Cast<ListViewItem>()).Select(it => (string)it.Tag).ToList();
            if (files.Count == 0 && !Directory.Exists(dir)) return;
            Directory.CreateDirectory(dir);
            string full = Path.GetFullPath(dir);
            foreach (var file in files)
            {
                string target = Path.Combine(full, Path.GetFileName(file));
                // Files loaded from the folder already sit at their target, and File.Copy onto the
                // same path would fail, so they are skipped; listed paths that no longer exist are
                // skipped too.
                if (Path.GetFullPath(file) != target && File.Exists(file)) File.Copy(file, target, true);
            }
            // Matching is by file name alone: with "a.png" listed and "a.png" and "b.pdf" in the
            // folder, only "b.pdf" is deleted.
            var keep = new HashSet<string>(files.Select(Path.GetFileName));
            foreach (var file in Directory.GetFiles(full))
                if (!keep.Contains(Path.GetFileName(file))) File.Delete(file);
        }
    }
}
