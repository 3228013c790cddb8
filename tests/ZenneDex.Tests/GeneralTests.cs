/*
 * Checks the General helpers of ZenneDex.Methods: removing duplicates by key or by property name,
 * dropping a column from delimited lines, detecting a file's encoding, moving a list item, bulk
 * changes and sorting of an ObservableCollection, int-to-bool conversion, and reading properties
 * by reflection. Item serves the reflection tests, with public properties of several types,
 * defaults and a private property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Xunit;
using ZenneDex.Methods;

namespace ZenneDex.Tests
{
    public class GeneralTests
    {
        /// <summary>
        /// Ratio and Done start at 0.5 and true, Note stays null, and the private Secret property
        /// is only reachable through reflection.
        /// </summary>
        private class Item
        {
            public Item(string name, int size)
            {
                Name = name;
                Size = size;
            }

            public string Name { get; }
            public int Size { get; }
            public double Ratio { get; set; } = 0.5;
            public bool Done { get; set; } = true;
            public string Note { get; set; }
            private string Secret => "hidden";
        }

        [Fact]
        public void DistinctBy_AndDistinctByProperty_KeepTheFirstOfEachKey()
        {
            var a = new Item("a", 1);
            var b = new Item("b", 2);
            var c = new Item("c", 1);
            // a and c share Size 1, so only the first of them, a, is kept and order is preserved.
            Assert.Equal(new[] { a, b }, new[] { a, b, c }.DistinctBy(i => i.Size));
            Assert.Equal(new[] { a, b }, new List<Item> { a, b, c }.DistinctByProperty("Size"));
        }

        [Fact]
        public void RemoveColumnByIndex_DropsTheColumn_AndLeavesARowWithoutIt()
        {
            // Index 1 is zero-based, so the middle field goes; "g" has no such field and comes
            // back unchanged.
            Assert.Equal(new[] { "a;c", "d;f", "g" }, General.RemoveColumnByIndex(new List<string> { "a;b;c", "d;e;f", "g" }, 1, ';'));
        }

        /// <summary>
        /// Each row writes its bytes as the whole file and expects the code page GetEncoding
        /// reports; the last row starts with none of the marks above it.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0xef, 0xbb, 0xbf, 0x41 }, 65001)]
        [InlineData(new byte[] { 0xff, 0xfe, 0x41, 0 }, 1200)]
        [InlineData(new byte[] { 0xfe, 0xff, 0, 0x41 }, 1201)]
        [InlineData(new byte[] { 0, 0, 0xfe, 0xff }, 12001)]
        [InlineData(new byte[] { 0x2b, 0x2f, 0x76, 0x38 }, 65000)]
        [InlineData(new byte[] { 0x41, 0x42 }, 20127)]
        public void GetEncoding_ReadsTheByteOrderMark(byte[] start, int codePage)
        {
            var file = Path.Combine(FilesTests.NewFolder(), "text");
            File.WriteAllBytes(file, start);
            Assert.Equal(codePage, General.GetEncoding(file).CodePage);
        }

        [Fact]
        public void MoveIndex_PutsTheItemAtTheIndexAfterRemoval()
        {
            var list = new List<string> { "a", "b", "c", "d" };
            // Moving index 0 to 2 removes "a" first, leaving b, c, d, and then inserts it at index
            // 2 of that shorter list, giving b, c, a, d.
            list.MoveIndex(0, 2);
            Assert.Equal(new[] { "b", "c", "a", "d" }, list);
        }

        [Fact]
        public void ObservableCollection_RemoveAll_AddRange_AndSortWithEqualItems()
        {
            var items = new ObservableCollection<string> { "c", "x", "a" };
            items.RemoveAll(i => i == "x");
            items.AddRange(new[] { "b", "a" });
            // RemoveAll drops "x" in place and AddRange appends after the remaining items, so the
            // duplicate "a" stays.
            Assert.Equal(new[] { "c", "a", "b", "a" }, items);
            items.Sort(string.CompareOrdinal);
            // The two equal "a" items must both survive the sort.
            Assert.Equal(new[] { "a", "a", "b", "c" }, items);
        }

        [Fact]
        public void ToBool_IsTrueOnlyForOne()
        {
            // Only 1 maps to true; 2 and 0 both give false.
            Assert.True(1.ToBool());
            Assert.False(2.ToBool());
            Assert.False(0.ToBool());
        }

        [Fact]
        public void GetAllProperties_AndGetPropertyValue_ReadPublicAndPrivateProperties()
        {
            var item = new Item("a", 3);
            // Secret is private and is not listed, so GetAllProperties reads only public
            // properties; Note appears with a null value.
            Assert.Equal(new Dictionary<string, object> { { "Name", "a" }, { "Size", 3 }, { "Ratio", 0.5 }, { "Done", true }, { "Note", null } }, item.GetAllProperties());
            // GetPropertyValue reaches the private Secret as well.
            Assert.True(item.GetPropertyValue("Secret", out var secret));
            Assert.Equal("hidden", secret);
            // A property whose value is null gives false.
            Assert.False(item.GetPropertyValue("Note", out _));
            Assert.Equal("a", item.GetPropertyValueString("Name"));
            // The given default replaces a null value.
            Assert.Equal("none", item.GetPropertyValueString("Note", "none"));
            Assert.True(item.GetPropertyValueBool("Done"));
            Assert.Equal(3, item.GetPropertyValueInteger("Size"));
            Assert.Equal(0.5, item.GetPropertyValueDouble("Ratio"));
            // An unknown property name throws NullReferenceException instead of giving false.
            Assert.Throws<NullReferenceException>(() => item.GetPropertyValue("Missing", out _));
        }
    }
}
