/*
 * Checks the Files and string helpers of ZenneDex.Methods on real files in fresh temporary
 * folders: file name extraction, deleting and replacing files, probing a folder for write access
 * and finding special characters. The dialog tests open the real Windows Forms dialogs and close
 * them from a timer, so they need a message loop and run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenneDex.Methods;

// The windows of these tests share one message loop per thread, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenneDex.Tests
{
    public class FilesTests
    {
        /// <summary>
        /// A new GUID-named folder under the temp path on each call, so tests never see each
        /// other's files; GeneralTests uses it too.
        /// </summary>
        internal static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ZenneDex.Tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void GetFileNameEx_TakesTheLastPart_BackslashFirst()
        {
            Assert.Equal("b.txt", @"C:\a\b.txt".GetFileNameEx());
            Assert.Equal("c.rvt", "a/b/c.rvt".GetFileNameEx());
            // The last backslash is looked for before any slash, so the forward slashes after it
            // stay in the name.
            Assert.Equal("c/d", @"a/b\c/d".GetFileNameEx());
            Assert.Equal("plain", "plain".GetFileNameEx());
        }

        [Fact]
        public void DeleteIfExist_DeletesAFileOrAList_AndTakesAMissingFileAsDone()
        {
            var folder = NewFolder();
            var paths = new List<string> { Path.Combine(folder, "a"), Path.Combine(folder, "b"), Path.Combine(folder, "missing") };
            File.WriteAllText(paths[0], "a");
            File.WriteAllText(paths[1], "b");
            Assert.True(Files.DeleteIfExist(paths[0]));
            Assert.False(File.Exists(paths[0]));
            // A missing file counts as done and gives true.
            Assert.True(Files.DeleteIfExist(paths[2]));
            File.WriteAllText(paths[0], "a");
            // The list overload deletes what exists and passes over the missing path, so the
            // folder ends empty.
            Files.DeleteIfExist(paths);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void DeleteAndCopy_ReplacesTheTarget_AndFailsWithoutASource()
        {
            var folder = NewFolder();
            var source = Path.Combine(folder, "source");
            var target = Path.Combine(folder, "target");
            File.WriteAllText(source, "new");
            File.WriteAllText(target, "old");
            Assert.True(Files.DeleteAndCopy(source, target));
            Assert.Equal("new", File.ReadAllText(target));
            // The missing source gives false, yet the next line finds the target gone, so the
            // target is deleted before the copy is tried.
            Assert.False(Files.DeleteAndCopy(Path.Combine(folder, "missing"), target));
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void IsDirectoryWritable_ProbesTheFolder_AndContainsSpecialCharacters_FindsForbiddenOnes()
        {
            var folder = NewFolder();
            Assert.True(folder.IsDirectoryWritable());
            // The write probe leaves no file behind in the folder.
            Assert.Empty(Directory.GetFiles(folder));
            Assert.False(Path.Combine(folder, "missing").IsDirectoryWritable());
            Assert.True("a(b)".ContainsSpecialCharacters());
            // Hyphens, underscores and digits do not count as special, while parentheses do.
            Assert.False("plain-name_1".ContainsSpecialCharacters());
        }

        /// <summary>Closes every open window from a Windows Forms timer, while the dialog runs.</summary>
        internal static string CloseWhenShown(Func<string> showDialog)
        {
            // Counts the forms the timer closed; zero would mean the dialog never showed a form
            // and the call returned on its own.
            int closed = 0;
            // The timer ticks every 500 ms on this thread; its Tick runs while showDialog blocks,
            // because the open dialog keeps pumping messages.
            using (var timer = new Timer { Interval = 500 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The open forms are copied to a list first, since closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Close();
                        closed++;
                    }
                };
                timer.Start();
                var path = showDialog();
                Assert.NotEqual(0, closed);
                return path;
            }
        }

        [Fact]
        public void AskForFilePaths_OpenTheDialogs_AndGiveAnEmptyPathWhenClosed()
        {
            var folder = NewFolder();
            // A dialog closed without a choice gives an empty string, not null.
            Assert.Equal("", CloseWhenShown(() => Files.AskForExistingFilePath("Text (*.txt)|*.txt", folder)));
            Assert.Equal("", CloseWhenShown(() => Files.AskForSaveFilePath("", "name.txt", "")));
        }
    }
}
