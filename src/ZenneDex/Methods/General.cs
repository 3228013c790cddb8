/*
 * Generic LINQ and collection extensions, reflection-based property readers, a BOM-based encoding
 * check and a few Revit conveniences. The ObservableCollection helpers change the existing
 * instance item by item instead of replacing it. The typed GetPropertyValue wrappers all build on
 * GetPropertyValue, which reads public or non-public instance properties and treats a null value
 * as failure, so each wrapper returns its error value for null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;


namespace ZenneDex.Methods
{
    public static class General
    {
        /// <summary>
        /// Deferred and streaming: the first element of each key is yielded and later ones are
        /// skipped, because HashSet.Add returns false for a key already seen.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var knownKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (knownKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        /// <summary>
        /// Each line is split, the field at columnIndex dropped, and the rest rejoined with the
        /// same separator: "a;b;c" with index 1 gives "a;c". An index beyond the field count leaves
        /// the line unchanged.
        /// </summary>
        public static List<string> RemoveColumnByIndex(List<string> strings, int columnIndex, char separator)
        {
            List<string> modified = new List<string>();

            foreach (var item in strings)
            {
                string[] ret = item.Split(separator).Where((val, idx) => idx != columnIndex).ToArray();

                string result = "";
                for (int i = 0; i < ret.Length; i++)
                {
                    var item2 = ret[i];
                    if (i < ret.Length - 1)
                    {
                        result = result + item2 + separator;
                    }
                    else
                    {
                        result = result + item2;
                    }
                }

                modified.Add(result);
            }

            return modified;
        }

        /// <summary>
        /// Reads at most four bytes, so a shorter file leaves the remaining bytes zero; without a
        /// recognized byte order mark the result is ASCII.
        /// </summary>
        public static Encoding GetEncoding(string filePath)
        {
            var bom = new byte[4];
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                file.Read(bom, 0, 4);
            }

            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
            if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
            // Tested after the UTF-16LE check; this pattern is the big-endian UTF-32 mark, while
            // the little-endian one starts FF FE and therefore matches UTF-16LE above.
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return new UTF32Encoding(true, true);
            return Encoding.ASCII;
        }

        public static List<T> DistinctByProperty<T>(this List<T> list, string nazevProperty)
        {

            // The property is looked up on each item's runtime type, and the first item per
            // distinct value is kept in original order; a name the type lacks makes GetProperty
            // return null and the call throw.
            return list.GroupBy(a => a.GetType().GetProperty(nazevProperty).GetValue(a))
                          .Select(g => g.First()).ToList();

        }

        /// <summary>
        /// newIndex refers to positions after the removal: for [A,B,C], MoveIndex(0,2) removes A to
        /// get [B,C], then inserts at 2, giving [B,C,A].
        /// </summary>
        public static void MoveIndex<T>(this List<T> list, int oldIndex, int newIndex)
        {
            var item = list[oldIndex];

            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }

        public static void RemoveAll<T>(this ObservableCollection<T> source, Func<T, bool> predicate) where T : class
        {
            // Enumerable.Reverse buffers the items before yielding, so removing from source inside
            // the loop does not break the enumeration.
            foreach (var item in source.Reverse())
            {
                if (predicate(item))
                {
                    source.Remove(item);
                }
            }
        }

        /// <summary>
        /// Adds one item at a time, so each addition raises its own CollectionChanged notification.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> source, IEnumerable<T> collection) where T : class
        {
            foreach (var item in collection)
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// Moves items in place rather than replacing the collection so bound views keep the
        /// instance and get move notifications. The item to move is searched from position i on,
        /// past the equal items already moved into place.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> source, Comparison<T> comparison)
        {
            var sortableList = new List<T>(source);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                // Example: source [C,A,B] sorts to [A,B,C]; at i=0, A is at offset 1, so Move(1,0)
                // gives [A,C,B]; at i=1, B is at offset 1 of [C,B], so Move(2,1) gives [A,B,C].
                var oldIndex = i + source.Skip(i).ToList().IndexOf(sortableList[i]);
                source.Move(oldIndex, i);
            }
        }

        /// <summary>
        /// Only exactly 1 maps to true; 0, 2 and -1 all give false.
        /// </summary>
        public static bool ToBool(this int integer)
        {
            if (integer == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static UIDocument GetUIDocument(this Document doc)
        {
            return new UIDocument(doc);
        }

        public static List<FamilySymbol> GetSymbolsFromFamily(this Family family)
        {
            // The as cast gives null for any id that does not resolve to a FamilySymbol, so the
            // list can hold null entries.
            return family.GetFamilySymbolIds().Select(x => family.Document.GetElement(x) as FamilySymbol).ToList();
        }

        public static Dictionary<string, object> GetAllProperties(this object obj)
        {
            var ret = new Dictionary<string, object>();
            // GetProperties without binding flags returns public properties only, and each is read
            // at once, so a getter that throws makes the whole call throw.
            var properties = obj.GetType().GetProperties();
            foreach (var item in properties)
            {
                string name = item.Name;
                object value = item.GetValue(obj, null);
                ret.Add(name, value);
            }

            return ret;
        }

        public static bool GetPropertyValue(this object obj, string propertyName, out object value)
        {
            // With no property of that name, prop is null and GetValue throws instead of returning
            // false.
            var prop = obj.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            value = prop.GetValue(obj, null);
            if (value != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string GetPropertyValueString(this object obj, string propertyName, string errorValue = null)
        {
            if (GetPropertyValue(obj, propertyName, out object value))
            {
                return value.ToString();
            }
            else
            {
                return errorValue;
            }
        }

        public static bool GetPropertyValueBool(this object obj, string propertyName)
        {
            if (GetPropertyValue(obj, propertyName, out object value))
            {
                // A non-null value that is not a bool throws on this cast; a false value and a
                // null value both end as false.
                bool val = (bool)value;
                if (val)
                {
                    return true;
                }
            }
            return false;
        }

        public static int? GetPropertyValueInteger(this object obj, string propertyName, int? errorValue = null)
        {
            if (GetPropertyValue(obj, propertyName, out object value))
            {
                // The unbox needs the boxed value to be exactly an int; a long or short property
                // throws InvalidCastException.
                return (int)value;
            }
            else
            {
                return errorValue;
            }
        }

        public static double? GetPropertyValueDouble(this object obj, string propertyName, double? errorValue = null)
        {
            if (GetPropertyValue(obj, propertyName, out object value))
            {
                // The unbox needs exactly a double; a float or int property throws
                // InvalidCastException instead of converting.
                return (double)value;
            }
            else
            {
                return errorValue;
            }
        }

    }
}
