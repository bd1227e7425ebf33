// Stand-in for Xamarin.Essentials (the served package's netstandard build only throws off a phone):
// the phone's network state. Connectivity.NetworkAccess is Internet unless the caller's own flow set another value.
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        private static readonly AsyncLocal<NetworkAccess?> accesso = new AsyncLocal<NetworkAccess?>();

        /// <summary>
        /// Internet by default. The setter is for tests: the value holds only for the calling flow
        /// (the test and what it calls), so tests running alongside keep Internet.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get => accesso.Value ?? NetworkAccess.Internet;
            set => accesso.Value = value;
        }
    }
}
