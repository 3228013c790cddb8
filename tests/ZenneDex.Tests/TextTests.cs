/*
 * Pins down the string and time helpers by example: text normalised for filters and file names,
 * digit extraction, splitting and joining, natural sorting of embedded numbers, time-left
 * estimates and date comparison with a tolerance in seconds.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZenneDex.Methods;

namespace ZenneDex.Tests
{
    public class TextTests
    {
        [Fact]
        public void RemoveDiacritics_AndForFilter_MakeComparableText()
        {
            Assert.Equal("Prilis zlutoucky kun", "Příliš žluťoučký kůň".RemoveDiacritics());
            // ForFilter lowercases, drops diacritics and removes underscores, spaces and dots, so
            // "Wall_Type 1.Á" becomes "walltype1a".
            Assert.Equal("walltype1a", "Wall_Type 1.Á".ForFilter());
        }

        [Fact]
        public void RemoveSpecialChars_ReplacesSeparators_DropsForbiddenCharacters_AndOptionallyDiacritics()
        {
            // Slash, backslash and colon become underscores, while ? ! * < > | and the quote
            // vanish; with false the é stays.
            Assert.Equal("a_b_c_dé", Text.RemoveSpecialChars(@"a/b\c:d?!*<>|""é", false));
            Assert.Equal("a_e", Text.RemoveSpecialChars("a/é", true));
        }

        [Fact]
        public void GetOnlyNumbers_KeepsTheDigits()
        {
            Assert.Equal("123", Text.GetOnlyNumbers("A-12b3"));
            Assert.Equal("", Text.GetOnlyNumbers("abc"));
        }

        [Fact]
        public void Split2_AlwaysGivesAList_AndJoinPutsItBack()
        {
            Assert.Equal(new[] { "a", "b", "c" }, "a;b;c".Split2(';'));
            Assert.Equal(new[] { "abc" }, "abc".Split2(';'));
            Assert.Equal("a, b", new List<string> { "a", "b" }.Join(", "));
        }

        [Fact]
        public void CustomNumberSort_OrdersNumbersByMagnitude_AndCustomNumberPaddingPadsEachRun()
        {
            // Digit runs compare by value, so a2 sorts before a10, and letters decide first, so b1
            // follows a10.
            Assert.Equal(new[] { "a1", "a2", "a10", "b1" }, new[] { "a10", "b1", "a2", "a1" }.CustomNumberSort());
            Assert.Empty(new string[0].CustomNumberSort());
            Assert.Equal("\uffff\uffffa  7", "a7".CustomNumberPadding(3));
            Assert.Equal("abcd1234", "abcd1234".CustomNumberPadding(3));
        }

        [Fact]
        public void EstimatedTime_AveragesTheSpans_TimesTheItemsLeft()
        {
            var spans = new List<TimeSpan> { TimeSpan.FromSeconds(2) };
            // The elapsed 4 s joins the stored 2 s for an average of 3 s, and 3 s times 10 − 6 = 4
            // items left gives 12 s.
            Assert.Equal("12 s", Text.EstimatedTime(DateTime.Now.AddSeconds(-4), ref spans, 10, 6));
            Assert.Equal(2, spans.Count);
            spans = new List<TimeSpan>();
            Assert.Equal("1 m 30 s", Text.EstimatedTime(DateTime.Now.AddSeconds(-90), ref spans, 2, 1));
            spans = new List<TimeSpan>();
            // With about no time elapsed and an item left the text is "...", while nothing left
            // gives "0 s".
            Assert.Equal("...", Text.EstimatedTime(DateTime.Now, ref spans, 2, 1));
            Assert.Equal("0 s", Text.EstimatedTime(DateTime.Now, ref spans, 2, 2));
        }

        [Fact]
        public void EstimatedTime_OfADayOrMore_IsOverAnHour()
        {
            var spans = new List<TimeSpan>();
            Assert.Equal("> 1 hodina", Text.EstimatedTime(DateTime.Now.AddMinutes(-24 * 60 - 30), ref spans, 2, 1));
        }

        [Fact]
        public void CompareDatetime_MatchesWithinTheTolerance_Inclusive_InBothOrders()
        {
            var time = new DateTime(2024, 1, 1, 10, 0, 0);
            Assert.True(time.CompareDatetime(time, 0));
            // A difference equal to the tolerance still matches in either order, but one second
            // more does not.
            Assert.True(time.CompareDatetime(time.AddSeconds(5), 5));
            Assert.True(time.AddSeconds(5).CompareDatetime(time, 5));
            Assert.False(time.CompareDatetime(time.AddSeconds(6), 5));
            Assert.False(time.AddSeconds(6).CompareDatetime(time, 5));
        }
    }
}
