// Stand-in for Xamarin.Essentials (the served package's netstandard build only throws off a phone):
// the phone's browser. OpenAsync prints the address and keeps it for tests.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        /// <summary>
        /// The last address the app asked the browser to open; null until one is opened.
        /// </summary>
        public static Uri UltimoIndirizzo { get; private set; }

        public static Task OpenAsync(Uri uri)
        {
            UltimoIndirizzo = uri;
            Console.WriteLine("Browser: " + uri);
            return Task.CompletedTask;
        }
    }
}
