using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using AppControlloBiglietti.Data;
using Dispositivo;
using Microsoft.AspNetCore.Builder;
using Xunit;

// Xamarin.Forms, the app's database and its services are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppControlloBiglietti.Tests
{
    /// <summary>
    /// One ApiServer stand-in on a free loopback port (with a copy of its data file) and one fresh
    /// database folder for the whole test run, and the phone that starts App against them.
    /// </summary>
    public static class Ambiente
    {
        static readonly Lazy<WebApplication> server = new Lazy<WebApplication>(() =>
            ApiServer.ServerApi.Avvia("http://127.0.0.1:0", PercorsoDati));

        public static string Cartella { get; private set; }
        public static string PercorsoDati => Path.Combine(Cartella, "dati.json");
        public static WebApplication Server => server.Value;
        public static string Indirizzo => Server.Urls.First() + "/";

        /// <summary>
        /// The database path is read each time a repository opens it: it must be set before any test runs.
        /// </summary>
        [ModuleInitializer]
        internal static void Prepara()
        {
            Cartella = Directory.CreateTempSubdirectory("controllobiglietti-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Cartella);
            File.Copy(Path.Combine(CartellaSorgenti(), "..", "..", "stubs", "ApiServer", "dati.json"), PercorsoDati);
        }

        private static string CartellaSorgenti([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        /// <summary>
        /// The rows of a table of the server's data file, as the server last wrote it.
        /// </summary>
        public static JsonElement[] SulServer(string tabella)
        {
            using (var dati = JsonDocument.Parse(File.ReadAllText(PercorsoDati)))
            {
                return dati.RootElement.GetProperty(tabella).EnumerateArray().Select(r => r.Clone()).ToArray();
            }
        }

        /// <summary>
        /// Empties the app's database, as on a phone where the app was just installed.
        /// </summary>
        public static void Ripulisci()
        {
            using (var db = new SQLite.SQLiteConnection(Constants.DatabasePath))
            {
                foreach (var tabella in db.Query<Tabella>("SELECT name FROM sqlite_master WHERE type = 'table'"))
                {
                    db.Execute($"DELETE FROM \"{tabella.name}\"");
                }
            }
        }

        private class Tabella
        {
            public string name { get; set; }
        }

        /// <summary>
        /// Starts App on the headless phone against the server; a clean database unless told otherwise.
        /// </summary>
        public static Telefono Avvia(bool pulito = true)
        {
            Environment.SetEnvironmentVariable("API_BASE_ADDRESS", Indirizzo);
            Piattaforma.Inizializza();
            if (pulito)
            {
                Ripulisci();
            }
            return new Telefono();
        }

        /// <summary>
        /// A clean start, then the login form filled in and Accedi tapped.
        /// </summary>
        public static Telefono Accedi(string utente = "controllore", string password = "Controllo1")
        {
            Telefono telefono = Avvia();
            telefono.Scrivi("Nome Utente", utente);
            telefono.Scrivi("Password", password);
            telefono.Tocca("Accedi");
            return telefono;
        }

        /// <summary>
        /// The README's demo tickets used by the tests.
        /// </summary>
        public const string B1 = "00000101001TVD#B0000000012401010000991231235900090L001#000001C0730###############00001PN###00001000100003PS###0000300030000000000001";
        public const string A2 = "00000101001TVD#A0000000022401010000991231235900090L001#000001C0730###############00001PN###00001000100003PS###0000300030001234500200";
        public const string A3 = "00000101001TVD#A0000000032401010000991231235900090L001#000001C0730###############00001PN###00001000100003PS###0000300030006789000201";
        public const string B5 = "00000101001TVD#B0000000052401010000240101120000090L001#000001C0730###############00001PN###00001000100003PS###0000300030000000000001";
        public const string B99 = "00000101001TVD#B0000000992401010000991231235900090L001#000001C0730###############00001PN###00001000100003PS###0000300030000000000001";

        /// <summary>
        /// Controllore (or the given user): company (preselected) and Conferma, a boarding town by three
        /// letters, its hamlet, then the session's button opens the scanner.
        /// </summary>
        public static Telefono AlloScanner(string utente = "controllore", string password = "Controllo1")
        {
            Telefono telefono = Accedi(utente, password);
            telefono.Tocca("Conferma");
            telefono.Scrivi("Comune di salita", "Cas");
            telefono.Tocca("Castelvecchio");
            telefono.Scrivi("Frazione di salita", "Bor");
            telefono.Tocca("Borgo Alto");
            telefono.Tocca("controllo]");
            return telefono;
        }

        /// <summary>
        /// Runs a command on the first element whose screen line holds the text, and gives the new screen.
        /// </summary>
        public static string Su(this Telefono telefono, string comando, string testo, string valore = null)
        {
            telefono.Schermo();
            Voce voce = telefono.Voci.FirstOrDefault(v => v.Riga.Contains(testo));
            Assert.True(voce != null, $"'{testo}' is not on the screen:\n{telefono.Schermo()}");
            return telefono.Esegui($"{comando} {voce.Numero}" + (valore == null ? "" : " " + valore));
        }

        public static string Tocca(this Telefono telefono, string testo) => telefono.Su("tap", testo);
        public static string Scrivi(this Telefono telefono, string testo, string valore) => telefono.Su("type", testo, valore);
        public static string Scegli(this Telefono telefono, string testo, string valore) => telefono.Su("pick", testo, valore);
    }
}
