// Stand-in for the phone (host): Xamarin.Forms' IPlatformServices as a phone's platform gives it, headless.
// Main-thread calls and timers go to the one main-thread queue; named sizes are Android's numbers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dispositivo
{
    /// <summary>
    /// Device.PlatformServices of the headless phone.
    /// </summary>
    class ServiziPiattaforma : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly CodaPrincipale coda;
        readonly HashSet<Timer> timerAttivi = new HashSet<Timer>();

        public ServiziPiattaforma(CodaPrincipale coda)
        {
            this.coda = coda;
        }

        public bool IsInvokeRequired => !coda.SulThreadPrincipale;

        /// <summary>
        /// Always Light, where a phone's platform reports the theme the system is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            coda.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new TickerTelefono(coda);
        }

        /// <summary>
        /// The app package's assemblies (every one beside the program), loaded now if they were not: XAML
        /// looks in them for the XmlnsDefinition of each XML namespace before any code of theirs has run.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception)
                {
                    // Not a .NET assembly, or one this program can't load: it holds nothing for XAML.
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 14;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new ArchivioApplicazione();
        }

        public void OpenUriAction(Uri uri)
        {
            // Only records the request, where a phone's platform opens the address in the browser.
            Piattaforma.Avvisa("browser opened " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => coda.Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timerAttivi)
                    {
                        timerAttivi.Remove(timer);
                    }
                    timer.Dispose();
                }
            }, null));
            lock (timerAttivi)
            {
                timerAttivi.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            // Only records the request, where a phone's platform closes the app.
            Piattaforma.Avvisa("the app asked to quit");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view gets a fixed 100x40 size whatever the constraints, where a phone's
            // platform measures the view's native control.
            return new SizeRequest(new Size(100, 40));
        }
    }

    /// <summary>
    /// The animation ticker: while enabled, a signal about every 16 ms on the main thread.
    /// </summary>
    class TickerTelefono : Ticker
    {
        readonly CodaPrincipale coda;
        Timer timer;
        int inCoda;

        public TickerTelefono(CodaPrincipale coda)
        {
            this.coda = coda;
        }

        protected override void EnableTimer()
        {
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref inCoda, 1) == 0)
                {
                    coda.Post(__ =>
                    {
                        inCoda = 0;
                        SendSignals(16);
                    }, null);
                }
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// The app's private storage (Xamarin.Forms caches downloaded images there): a folder under the temp
    /// folder.
    /// </summary>
    class ArchivioApplicazione : IIsolatedStorageFile
    {
        static readonly string radice = Path.Combine(Path.GetTempPath(), "appcontrollobiglietti-device");

        static string Percorso(string path) => Path.Combine(radice, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Percorso(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Percorso(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Percorso(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Percorso(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return OpenFileAsync(path, mode, access, FileShare.Read);
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Percorso(path)));
            return Task.FromResult<Stream>(new FileStream(Percorso(path), mode, access, share));
        }
    }
}
