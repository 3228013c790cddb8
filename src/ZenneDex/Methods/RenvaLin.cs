using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZenneDex.Methods
{
    public class RenvaLin
    {
        private string allLogs = "";
        private string pathToFile = "";

        /// <summary>
        ///     Set saveName if you want to use the log system
        /// </summary>
        /// <param name="saveName">Set saveName to use log system</param>
        /// <param name="pathWithoutFilename">If you not setup PathWithoutFilename for save path will use user temp folder</param>
        public RenvaLin(string saveName = "", string pathWithoutFilename = "")
        {
            // An empty saveName turns logging to file off; AddLog then only keeps text in memory,
            // since the path stays empty.
            if (!string.IsNullOrEmpty(saveName))
            {
                if (string.IsNullOrEmpty(pathWithoutFilename))
                    pathWithoutFilename = Path.GetTempPath();

                try
                {
                    // Deletes this name's logs whose date is more than five days old; for example
                    // a file ending in 20240101 goes once the clock passes midnight on 6 January.
                    // A file whose name does not parse as a date is kept.
                    var listToDelete = Directory.GetFiles(pathWithoutFilename, saveName + "_*.log").Where(a =>
                        DateTime.TryParseExact(Path.GetFileNameWithoutExtension(a).Replace(saveName + "_", ""),
                            "yyyyMMdd", new DateTimeFormatInfo(), DateTimeStyles.None, out var date) && date.AddDays(5) < DateTime.Now).ToList();
                    DeleteIfExist(listToDelete);
                }
                catch
                {
                }

                // One file per calendar day, named saveName_yyyyMMdd.log.
                string file = Path.Combine(pathWithoutFilename,
                    saveName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                pathToFile = file;
                // The file is created empty here so that AddLog, which only appends when the file
                // exists, writes to it.
                if (!File.Exists(file))
                    try
                    {
                        Directory.CreateDirectory(new FileInfo(file).DirectoryName);
                        File.WriteAllText(file, "");
                    }
                    catch
                    {
                    }
            }
        }

        /// <summary>
        ///     Add log to file with date
        /// </summary>
        /// <param name="text">Text to save to log file</param>
        public void AddLog(string text)
        {
            try
            {
                string logAdd = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " " + text + Environment.NewLine;

                // The in-memory copy grows for as long as the object lives.
                allLogs = allLogs + logAdd;

                if (File.Exists(pathToFile))
                    File.AppendAllText(pathToFile, logAdd);
            }
            catch
            {
            }
        }

        public static void DeleteIfExist(List<string> paths)
        {
            foreach (string path in paths)
                if (File.Exists(path))
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                    }
        }

        /// <summary>
        ///     Show all Logs messages
        /// </summary>
        /// <returns>All Logs</returns>
        public string ShowAllLogs()
        {
            return allLogs;
        }

        /// <summary>
        ///     Show last Logs messages
        /// </summary>
        /// <returns>Last Logs</returns>
        public string ShowLastLog()
        {
            // Splits on both CR and LF with empty parts dropped, so a message that contains line
            // breaks returns only its last line.
            return allLogs.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
        }

        /// <summary>
        ///     Show the logs in a read-only window that does not block the caller
        /// </summary>
        /// <param name="timer">Refresh the text every second, so logs added later appear</param>
        public void ShowLogWindow(bool timer = false)
        {
            var text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = ShowAllLogs() };
            var window = new Form { Text = "Log", Width = 800, Height = 500 };
            window.Controls.Add(text);
            if (timer)
            {
                var refresh = new Timer { Interval = 1000 };
                refresh.Tick += (sender, e) => text.Text = ShowAllLogs();
                window.FormClosed += (sender, e) => refresh.Dispose();
                refresh.Start();
            }
            window.Show();
        }
    }
}
