using System;
using System.Linq;
using ZenneDex.Methods;

namespace ZenneDexExample
{
    /// <summary>
    /// Uses ZenneDex as a caller would: logs each step into the given folder, prints the names
    /// sorted by their numbers beside their filter keys, then the last log line.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: mono ZenneDexExample.exe <log folder> <name>...");
                return 1;
            }

            var log = new RenvaLin("ZenneDexExample", args[0]);
            var names = args.Skip(1).ToList();
            log.AddLog("Read " + names.Count + " names: " + names.Join(", "));

            foreach (var name in names.CustomNumberSort())
            {
                Console.WriteLine(name + "\t" + name.ForFilter());
            }
            log.AddLog("Sorted " + names.Count + " names");

            Console.WriteLine(log.ShowLastLog());
            return 0;
        }
    }
}
