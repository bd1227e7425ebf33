// Stand-in for the phone (host): the part of the Xamarin.Forms platform that a phone's Forms.Init sets up
// (Device.PlatformServices, device info, the system resources and the app's platform services), headless.
// Programs other than the phone (the tests) use it too.
using System;
using System.Collections.Generic;
using AppControlloBiglietti.Service;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dispositivo
{
    /// <summary>
    /// The headless platform: one main thread (a queue pumped by the caller), timers, named sizes as
    /// numbers, and the services the app asks DependencyService for.
    /// </summary>
    public static class Piattaforma
    {
        static readonly object blocco = new object();
        static bool inizializzata;
        static readonly List<string> avvisi = new List<string>();

        /// <summary>
        /// The phone's main thread.
        /// </summary>
        public static CodaPrincipale Coda { get; } = new CodaPrincipale();

        /// <summary>
        /// Sets Device.PlatformServices and registers the platform services; a second call does nothing.
        /// </summary>
        public static void Inizializza()
        {
            lock (blocco)
            {
                if (inizializzata)
                {
                    return;
                }
                Xamarin.Forms.Device.PlatformServices = new ServiziPiattaforma(Coda);
                Xamarin.Forms.Device.Info = new InfoDispositivo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                Xamarin.Forms.Device.SetFlags(new string[0]);
                DependencyService.Register<ISystemResourcesProvider, RisorseDiSistema>();
                DependencyService.Register<IKeyboardInteractions, Tastiera>();
                inizializzata = true;
            }
        }

        /// <summary>
        /// Pumps the main thread until the app is idle (see CodaPrincipale.AttendiInattivita): a quiet time
        /// of 150 ms, at most the given time (default 20 s). Returns false on timeout.
        /// </summary>
        public static bool AttendiInattivita(TimeSpan? massimo = null)
        {
            return Coda.AttendiInattivita(TimeSpan.FromMilliseconds(150), massimo ?? TimeSpan.FromSeconds(20));
        }

        /// <summary>
        /// Runs an action on the main thread now, then waits until the app is idle.
        /// </summary>
        public static void SulThreadPrincipale(Action azione)
        {
            Coda.Esegui(azione);
            AttendiInattivita();
        }

        /// <summary>
        /// Records something the phone did outside the app's pages (browser, keyboard); the phone prints it.
        /// </summary>
        internal static void Avvisa(string testo)
        {
            lock (avvisi)
            {
                avvisi.Add(testo);
            }
        }

        /// <summary>
        /// Returns and forgets what the phone recorded since the last call.
        /// </summary>
        public static List<string> PrendiAvvisi()
        {
            lock (avvisi)
            {
                var copia = new List<string>(avvisi);
                avvisi.Clear();
                return copia;
            }
        }
    }

    /// <summary>
    /// The system resources a phone's platform gives Application: none.
    /// </summary>
    public class RisorseDiSistema : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// The on-screen keyboard: hiding it is only reported.
    /// </summary>
    public class Tastiera : IKeyboardInteractions
    {
        public void HideKeyboard()
        {
            Piattaforma.Avvisa("keyboard hidden");
        }
    }

    /// <summary>
    /// A 1080x1920 phone screen at density 2.625, portrait.
    /// </summary>
    class InfoDispositivo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }
}
