using System;
using ProductConfigurator;

namespace Example
{
    // Does the calling program's part: opens the dialog at the series given as the first argument
    // and prints the catalog number that the user exported, or an empty line.
    internal static class Program
    {
        /// <summary>
        /// The dialog uses the clipboard and WebView2, which need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Console.WriteLine(new ProductConfiguratorWrapper().Show(args.Length > 0 ? args[0] : ""));
        }
    }
}
