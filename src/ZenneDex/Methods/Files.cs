/*
 * Static helpers for file paths, deleting and copying files, file and folder dialogs, saving the
 * Revit document and collecting elements by class. The delete helpers swallow IO errors and report
 * them as a false result. DeleteAndCopy builds on the single-path DeleteIfExist, so it copies only
 * once the target is gone. The dialog helpers return an empty string on cancel and fall back to
 * the Documents folder and an all-files filter when given an empty or unusable setting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace ZenneDex.Methods
{
    public static class Files
    {
        /// <summary>
        /// Backslash is tested first, so a mixed path splits only on it: "a/b\c" gives "c" but
        /// "a\b/c" gives "b/c". A path ending in a separator yields an empty string, and one with
        /// neither separator comes back unchanged.
        /// </summary>
        public static string GetFileNameEx(this string path)
        {
            if (path.Contains("\\"))
            {
                var splitter = path.Split(new[] { '\\' });
                return splitter.LastOrDefault();
            }
            else if (path.Contains("/"))
            {
                var splitter = path.Split(new[] { '/' });
                return splitter.LastOrDefault();
            }
            return path;
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, including when it never existed, and
        /// false only when File.Delete throws, for example on a locked or read-only file.
        /// </summary>
        public static bool DeleteIfExist(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Best-effort batch delete: failures are ignored and the remaining paths are still tried,
        /// so the caller learns nothing about which files survived.
        /// </summary>
        public static void DeleteIfExist(List<string> paths)
        {
            foreach (var path in paths)
            {
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// File.Copy is called without overwrite, so it depends on DeleteIfExist having cleared
        /// newPath; if the target cannot be deleted, nothing is copied and the result is false.
        /// </summary>
        public static bool DeleteAndCopy(string path, string newPath)
        {
            try
            {
                if (DeleteIfExist(newPath))
                {
                    try
                    {
                        File.Copy(path, newPath);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public static string AskForExistingFilePath(string filter, string initialDirectory)
        {
            string filePath = "";
            var d = new OpenFileDialog() { AutoUpgradeEnabled = false };
            if (initialDirectory != "" && Directory.Exists(initialDirectory))
            {
                d.InitialDirectory = initialDirectory;
            }
            else
            {
                d.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            if (filter != "")
            {
                try
                {
                    // The Filter setter throws on a malformed pattern, such as one lacking the
                    // pipe-separated description and mask pair, and the catch replaces it with the
                    // all-files filter.
                    d.Filter = filter;
                }
                catch
                {
                    d.Filter = "All files (*.*)|*.*";
                }
            }
            else
            {
                d.Filter = "All files (*.*)|*.*";
            }
            // Any result other than OK leaves filePath empty, so callers treat an empty string as
            // cancelled.
            if (d.ShowDialog() == DialogResult.OK)
            {
                filePath = d.FileName;
            }
            return filePath;
        }

        public static string AskForSaveFilePath(string filter, string initialFileName, string initialDirectory)
        {
            string filePath = "";
            // Same flow as AskForExistingFilePath, with the dialog prefilled with initialFileName
            // and an empty string returned on cancel.
            var d = new SaveFileDialog();
            d.FileName = initialFileName;
            if (initialDirectory != "" && Directory.Exists(initialDirectory))
            {
                d.InitialDirectory = initialDirectory;
            }
            else
            {
                d.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            if (filter != "")
            {
                try
                {
                    d.Filter = filter;
                }
                catch
                {
                    d.Filter = "All files (*.*)|*.*";
                }
            }
            else
            {
                d.Filter = "All files (*.*)|*.*";
            }
            if (d.ShowDialog() == DialogResult.OK)
            {
                filePath = d.FileName;
            }
            return filePath;
        }

        /// <summary>
        /// Returns false on Cancel or on any exception, true otherwise, including when the user
        /// picks No and nothing is saved.
        /// </summary>
        public static bool SaveProjectDialog(Document doc, string title, string messageText)
        {
            try
            {
                var res = System.Windows.MessageBox.Show(messageText, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (res == MessageBoxResult.Yes)
                {
                    // A document with an existing file on disk is saved in place; one never saved,
                    // or whose file no longer exists, goes through a folder picker instead.
                    if (!string.IsNullOrEmpty(doc.PathName) && File.Exists(doc.PathName))
                    {
                        var saveOptions = new Autodesk.Revit.DB.SaveOptions();
                        doc.Save(saveOptions);
                    }
                    else
                    {
                        var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                        if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The file name is the document title with .rvt appended when absent,
                            // e.g. title "Model" in folder C:\Work gives C:\Work\Model.rvt, and an
                            // existing file there is overwritten. Cancelling the folder picker
                            // saves nothing yet still returns true.
                            var savePath = Path.Combine(folderDialog.SelectedPath, doc.Title);
                            if (!savePath.EndsWith(".rvt"))
                            {
                                savePath = savePath + ".rvt";
                            }
                            var saveOption = new Autodesk.Revit.DB.SaveAsOptions();
                            saveOption.OverwriteExistingFile = true;
                            doc.SaveAs(savePath, saveOption);
                        }
                    }
                }
                else if (res == MessageBoxResult.Cancel)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// OfClass narrows the collector and OfType&lt;T&gt; casts each match; LINQ defers the
        /// query until the sequence is enumerated.
        /// </summary>
        public static IEnumerable<T> GetAllOfClass<T>(this Document doc) where T : class
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(T))
                .OfType<T>();
        }

        /// <summary>
        /// Adds a category filter and an arbitrary ElementFilter to the class filter; an element
        /// must pass all three.
        /// </summary>
        public static IEnumerable<T> GetAllOfClass<T>(this Document doc, BuiltInCategory bic, ElementFilter ef) where T : class
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(T))
                .OfCategory(bic)
                .WherePasses(ef)
                .OfType<T>();
        }

        /// <summary>
        /// Scopes the collector to elements visible in the given view instead of the whole
        /// document.
        /// </summary>
        public static IEnumerable<T> GetAllOfClass<T>(this Document doc, ElementId viewId) where T : class
        {
            return new FilteredElementCollector(doc, viewId)
                .OfClass(typeof(T))
                .OfType<T>();
        }

        /// <summary>
        /// Probes writability by creating a randomly named file with a one-byte buffer and
        /// DeleteOnClose, so disposing the stream removes it; any exception, such as a missing
        /// directory or denied access, yields false.
        /// </summary>
        public static bool IsDirectoryWritable(this string dirPath)
        {
            try
            {
                using (FileStream fs = File.Create(
                    Path.Combine(
                        dirPath,
                        Path.GetRandomFileName()
                    ),
                    1,
                    FileOptions.DeleteOnClose)
                )
                { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool ContainsSpecialCharacters(this string text)
        {
            // Returns true on the first listed character found in text, e.g. "A-1 (copy)" matches
            // on the parenthesis; hyphen, underscore, period and space are not in the list.
            string forbiddenChars = "\\|!#$%&/()=?»«@£§€{};'<>,:*";
            for (int i = 0; i < forbiddenChars.Length; i++)
            {
                char item = forbiddenChars[i];
                if (text.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
