// Stand-in for Microsoft.AppCenter.Crashes (App Center crash reporting, not served here):
// only Crashes.TrackError, which writes the handled error to stderr instead of uploading it.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Records a handled exception: type, message, stack trace and any properties go to stderr.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("Crashes.TrackError: " + exception);
            if (properties != null)
            {
                foreach (var proprieta in properties)
                {
                    Console.Error.WriteLine("  " + proprieta.Key + " = " + proprieta.Value);
                }
            }
        }
    }
}
