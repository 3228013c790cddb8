/*
 * Holds shared static state: the executing assembly's path, read when the class initializes, and
 * string, language and flag fields that start empty or false until other code sets them.
 */
using System.Reflection;
using Autodesk.Revit.ApplicationServices;

namespace ZenneDex.License
{
    public static class DataLic
    {
        public static string DllLocation = Assembly.GetExecutingAssembly().Location;
        public static string DllLocationOriginal = "";
        public static string RevitVersion = "";
        public static string RegKey = "";
        public static string AppBuild = "";
        public static LanguageType Lang;
        public static bool License = false;
        public static bool LicenseFloat = false;
        public static bool IsUpdated = false;
        public static object syncRoot = new object();
    }

}
