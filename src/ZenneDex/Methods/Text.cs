/*
 * String utilities for normalizing, cleaning and splitting text, a remaining-time estimate for
 * progress reporting, and natural-order sorting of names with embedded numbers. CustomNumberSort
 * and CustomNumberPadding share one regex transform that pads digit runs with spaces and other
 * runs with U+FFFF to a common width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenneDex.Methods
{
    public static class Text
    {
        public static string RemoveDiacritics(this string text)
        {
            // FormD splits accented letters into a base letter plus combining marks, which are
            // dropped before recomposing to FormC: "Stěna" becomes "Stena".
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            foreach (var c in normalizedString)
            {
                var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string ForFilter(this string text)
        {
            // Builds a comparison key, e.g. "Stěna_01.A" becomes "stena01a"; ToLower uses the
            // current culture.
            return text.RemoveDiacritics().Replace(" ", "").Replace("_", "").Replace(".", "").ToLower();
        }

        public static string RemoveSpecialChars(string text, bool removeDiacritics)
        {
            // Path separators and colons become underscores, while the other reserved characters
            // are removed, so "a/b:c?" gives "a_b_c".
            text = text.Replace(@"/", "_");
            text = text.Replace(@"\", "_");
            text = text.Replace(":", "_");
            text = text.Replace("?", "");
            text = text.Replace("!", "");
            text = text.Replace("*", "");
            text = text.Replace("<", "");
            text = text.Replace(">", "");
            text = text.Replace("|", "");
            text = text.Replace("\"", "");
            if (removeDiacritics)
            {
                return text.RemoveDiacritics();
            }
            else
            {
                return text;
            }
        }

        public static string GetOnlyNumbers(string text)
        {
            var elems = new List<char>();
            foreach (var c in text.ToCharArray())
            {
                int elem;
                // Each character is parsed on its own, so signs and separators are dropped:
                // "A-12.3" gives "123".
                if (int.TryParse(c.ToString(), out elem))
                {
                    elems.Add(c);
                }
            }
            return new string(elems.ToArray());
        }

        public static List<string> Split2(this string text, char separator)
        {
            if (text.Contains(separator))
            {
                return text.Split(separator).ToList();
            }
            else
            {
                return new List<string>() { text };
            }
        }

        public static string Join(this List<string> text, string separator)
        {
            return string.Join(separator, text);
        }

        public static string EstimatedTime(DateTime start, ref List<TimeSpan> timeSpans, int totalCount, int current)
        {
            // Each call records the time elapsed since start, and the average of all recorded
            // values times the items left is the estimate. Example: recorded 2 s and 4 s with 10
            // left gives 3 s × 10 = 30 s, shown as "30 s".
            TimeSpan ts = DateTime.Now.Subtract(start);
            timeSpans.Add(ts);
            var a = timeSpans.Select(x => x.Ticks).Average();
            TimeSpan t = new TimeSpan(Convert.ToInt64(a));


            int diff = totalCount - current;
            if (diff == 0)
            {
                return "0 s";
            }
            var r = new TimeSpan(t.Ticks * diff);

            // Whole hours of the estimate, days included: a day or more is also over an hour.
            if (r.TotalHours >= 1)
            {
                return "> 1 hodina";
            }
            else
            {
                return TimeSpent(r);
            }
        }

        private static string TimeSpent(TimeSpan ts)
        {
            if (ts.Hours >= 1)
            {
                return $"{ts.Hours} h {ts.Minutes} m {ts.Seconds} s";
            }
            else if (ts.Hours < 1 && ts.Minutes >= 1)
            {
                return $"{ts.Minutes} m {ts.Seconds} s";
            }
            else if (ts.Hours < 1 && ts.Minutes < 1 && ts.Seconds >= 1)
            {
                return $"{ts.Seconds} s";
            }
            else
            {
                // Durations under one second show as an ellipsis.
                return "...";
            }
        }

        public static IEnumerable<string> CustomNumberSort(this IEnumerable<string> list)
        {
            try
            {
                // Count enumerates the sequence here and the sort enumerates it again later; an
                // empty input is returned as is.
                if (list.Count() == 0)
                {
                    return list;
                }
                // Every run is padded to the longest string's length so digit runs line up
                // right-aligned: with maxLen 3, "a2" turns its number into "  2" and "a10" into "
                // 10", giving both the same width.
                int maxLen = list.Select(s => s.Length).Max();

                return list.Select(s => new
                {
                    OrgStr = s,
                    SortStr = Regex.Replace(s, @"(\d+)|(\D+)", m => m.Value.PadLeft(maxLen, Char.IsDigit(m.Value[0]) ? ' ' : '\xffff'))
                })
                   .OrderBy(x => x.SortStr)
                   .Select(x => x.OrgStr);
            }
            catch (Exception)
            {
                return list;
            }
        }

        public static string CustomNumberPadding(this string originalName, int padding)
        {
            try
            {
                // Runs longer than padding stay as they are, since PadLeft never truncates.
                return Regex.Replace(originalName, @"(\d+)|(\D+)", m => m.Value.PadLeft(padding, Char.IsDigit(m.Value[0]) ? ' ' : '\xffff'));
            }
            catch (Exception)
            {
                return originalName;
            }
        }
    }
}
