/*
 * Exercises the RenvaLin logger through its public calls. A named log writes a per-day file and
 * keeps the same text in memory, and building it prunes that name's old files. Its window shows
 * the text read-only and refreshes it on a timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenneDex.Methods;

namespace ZenneDex.Tests
{
    public class RenvaLinTests
    {
        [Fact]
        public void AddLog_WritesTheDaysFile_AndKeepsTheLogInMemory()
        {
            var folder = FilesTests.NewFolder();
            var log = new RenvaLin("job", folder);
            // The file name is the log name, an underscore and today's date as yyyyMMdd, and the
            // constructor already creates it empty.
            var file = Path.Combine(folder, "job_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.Equal("", File.ReadAllText(file));
            log.AddLog("first");
            log.AddLog("second");
            Assert.Equal(log.ShowAllLogs(), File.ReadAllText(file));
            // Each entry ends with a newline, so two entries split into three parts, the last one
            // empty.
            var lines = log.ShowAllLogs().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith(DateTime.Now.ToString("yyyy.MM.dd"), lines[0]);
            Assert.EndsWith(" first", lines[0]);
            Assert.EndsWith(" second", log.ShowLastLog());
        }

        [Fact]
        public void NewLog_DeletesThisNamesLogsOlderThanFiveDays()
        {
            var folder = FilesTests.NewFolder();
            // Six days back must be deleted and four days back kept, so the cutoff lies between
            // them, and a file of another name survives whatever its date.
            var old = Path.Combine(folder, "job_" + DateTime.Now.AddDays(-6).ToString("yyyyMMdd") + ".log");
            var recent = Path.Combine(folder, "job_" + DateTime.Now.AddDays(-4).ToString("yyyyMMdd") + ".log");
            var other = Path.Combine(folder, "other_20200101.log");
            foreach (var file in new[] { old, recent, other })
                File.WriteAllText(file, "");
            new RenvaLin("job", folder);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void ShowLogWindow_ShowsTheLogReadOnly_AndWithTimerShowsLaterLogs()
        {
            var log = new RenvaLin();
            log.AddLog("first");
            log.ShowLogWindow(true);
            var window = Application.OpenForms.Cast<Form>().Last();
            var text = window.Controls.OfType<TextBox>().Single();
            Assert.True(text.ReadOnly);
            Assert.Contains(" first", text.Text);
            log.AddLog("second");
            // The second entry reaches the box only through the window's timer, so messages are
            // pumped every 50 ms for up to five seconds before asserting.
            var until = DateTime.Now.AddSeconds(5);
            while (!text.Text.Contains(" second") && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Contains(" second", text.Text);
            window.Close();
        }
    }
}
