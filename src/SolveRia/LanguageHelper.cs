/*
 * Loads the UI string dictionary for the current App.Lang and serves its messages by number. The
 * XAML resource file is looked for next to the add-in DLL, then in the plugin folder for this
 * Revit version, then inside the assembly, with the English file as the last resort. On first use
 * of the class, the dictionary's entries are turned once into a static list. GetMessage searches
 * that list, falls back to English and unescapes the text.
 */
using Autodesk.Revit.ApplicationServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SolveRia
{
    public class LanguageHelper
    {
        /// <summary>
        /// Built by the static initializer on first access; every item is tagged with the App.Lang
        /// in force at that moment.
        /// </summary>
        static readonly List<MessageItem> ListOfMessageItems = ListOfLanguage();

        public static void LanguageSelect(ref ResourceDictionary dictionary)
        {
            try
            {
                switch (App.Lang)
                {
                    case LanguageType.Spanish:
                        SelectFileLang(dictionary, $"SolveRiaLanguage_es.xaml");
                        break;
                    case LanguageType.Czech:
                        SelectFileLang(dictionary, $"SolveRiaLanguage_cs-cz.xaml");
                        break;
                    default:
                        SelectFileLang(dictionary, $"SolveRiaLanguage_en-us.xaml");
                        break;
                }
            }
            catch
            {
                // Reached only if choosing the file throws; loads the English dictionary embedded
                // in the assembly.
                dictionary.Source = new Uri($"pack://application:,,,/SolveRia;component/SolveRiaLanguage_en-us.xaml");
            }
        }

        static void SelectFileLang(ResourceDictionary dictionary, string fileName)
        {
            try
            {
                if (File.Exists(Path.Combine(Path.GetDirectoryName(App.DllLocation), fileName)))
                    dictionary.Source = new Uri(Path.Combine(Path.GetDirectoryName(App.DllLocation), fileName));
                else if (File.Exists($@"C:\ProgramData\Autodesk\ApplicationPlugins\SolveRia\{App.RevitVersion}\{fileName}"))
                    dictionary.Source = new Uri($@"C:\ProgramData\Autodesk\ApplicationPlugins\SolveRia\{App.RevitVersion}\{fileName}");
                else
                    dictionary.Source = new Uri($"pack://application:,,,/SolveRia;component/{fileName}");
            }
            catch
            {
                dictionary.Source = new Uri($"pack://application:,,,/SolveRia;component/{fileName}");
            }
        }

        private static List<MessageItem> ListOfLanguage()
        {
            try
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                LanguageSelect(ref dictionary);

                var result = new List<MessageItem>();
                // Keys are expected as "L" plus a number, e.g. "L12" gives 12. A key that fails to
                // parse throws, and the catch returns an empty list, so every message then comes
                // back empty.
                var ids = dictionary.Keys.Cast<string>().Select(a => int.Parse(a.Replace("L", ""))).ToList();
                var messages = dictionary.Values.Cast<string>().ToList();
                // Keys and values are paired by position.
                for (int i = 0; i < dictionary.Keys.Count; i++)
                {
                    result.Add(new MessageItem(ids.ElementAt(i), App.Lang, messages.ElementAt(i)));
                }

                return result;
            }
            catch
            {
                return new List<MessageItem>();
            }
        }

        public static string GetMessage(int id)
        {
            var item = ListOfMessageItems.FirstOrDefault(f => f.Id == id && f.Language == App.Lang);
            if (item == null)
                item = ListOfMessageItems.FirstOrDefault(f => f.Id == id && f.Language == LanguageType.English_USA);
            // An id found in neither language yields an empty string.
            string result = "";
            if (item != null)
            {
                // Turns the two-character sequences backslash-r, backslash-n and backslash-quote
                // stored in the file into the real characters.
                result = item.Message.Replace("\\r", "\r");
                result = result.Replace("\\n", "\n");
                result = result.Replace("\\\"", "\"");
            }

            return result;
        }
    }
    public class MessageItem
    {
        public int Id;
        public LanguageType Language;
        public string Message;

        public MessageItem(int id, LanguageType language, string message)
        {
            Id = id;
            Language = language;
            Message = message;
        }
    }
}
