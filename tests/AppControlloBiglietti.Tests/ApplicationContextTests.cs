/*
 * Exercises ApplicationContext directly, without pages, wiring it by hand to the local database,
 * the remote service on the test server and the synchronisation between them. The constructor
 * empties the app's database before each test. The server's data file, however, is shared across
 * the run, so assertions on it read the last recorded check. The tests cover login and the
 * reference data it downloads, and restoring a saved login with a renewed token. They also cover
 * each rule of the QR check, and checks made offline that reach the server once the network
 * returns.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Service.Imp;
using AppControlloBiglietti.Shared.Controllo;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    public class ApplicationContextTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from an empty local
        /// database.
        /// </summary>
        public ApplicationContextTests()
        {
            Ambiente.Ripulisci();
        }

        private ApplicationContext NuovoContesto()
        {
            // Every context built here talks to the same test server, so separate contexts stand
            // in for separate app starts or separate phones.
            ParametriApplicazione parametri = new ParametriApplicazione { ApiBaseAddress = Ambiente.Indirizzo };
            LocalDataService locale = new LocalDataService();
            RemoteDataService remoto = new RemoteDataService(parametri);
            return new ApplicationContext(locale, remoto, new SincronizzazioneDati(locale, remoto), parametri);
        }

        private static async Task<ApplicationContext> Collegato(ApplicationContext contesto, string utente, string password)
        {
            // Fails the test at once if the login is refused, so later steps never run without a
            // logged-in user.
            Assert.True(await contesto.Login(utente, password));
            return contesto;
        }

        private static async Task<SessioneDTO> NuovaSessione(ApplicationContext contesto)
        {
            // The session is created for company 1 and then read back, so the caller gets the
            // stored session with its Id.
            await contesto.CreaOAggiornaSessione(new SessioneDTO { Azienda = new Azienda { Id = 1 }, Inizio = DateTime.Now });
            return await contesto.GetSessioneCorrente();
        }

        /// <summary>
        /// A code valid from an hour ago to an hour from now (Rome time), from town 1 hamlet 1 to town 3 hamlet 3.
        /// </summary>
        private static string CodiceValido(ApplicationContext contesto, string numero, string tariffa = "00001")
        {
            // Rome time is used so the validity window is centred on the time the app itself
            // checks against. For example, at 10:30 the window runs from 09:30 to 11:30.
            DateTime adesso = contesto.GetNowRomeTime();
            return CodiceQRTests.Codice(numero, adesso.AddHours(-1).ToString("yyMMddHHmm"), adesso.AddHours(1).ToString("yyMMddHHmm"), tariffa,
                comunePartenza: 1, frazionePartenza: 1, comuneArrivo: 3, frazioneArrivo: 3);
        }

        [Fact]
        public async Task Login_SoloConLaPasswordGiusta_PoiIDatiDiRiferimentoSonoNelDatabase()
        {
            ApplicationContext contesto = NuovoContesto();
            // Both refused logins leave no user logged in. Only the right password for controllore
            // succeeds.
            Assert.False(await contesto.Login("controllore", "Sbagliata"));
            Assert.False(await contesto.Login("sospeso", "Sospeso1"));
            Assert.Null(contesto.GetUtenteCollegato());

            await Collegato(contesto, "controllore", "Controllo1");
            Assert.Equal("Marco Ferri", contesto.GetUtenteCollegato().Denominazione);
            // The ids are sorted before comparing because the order of the companies is not part
            // of the check.
            Assert.Equal(new[] { 1, 2 }, (await contesto.EstraiAziende(1)).Select(a => a.Id).OrderBy(id => id));
            // The lowercase filter "castel" still finds Castelvecchio.
            Assert.Equal(new[] { "Castelvecchio" }, (await contesto.GetComuniDiSalita("castel")).Select(c => c.Nome));
            // An empty filter returns every hamlet of town 1.
            Assert.Equal(new[] { "Borgo Alto", "Fontana" }, (await contesto.GetFrazioniDiSalita(1, "")).Select(f => f.Nome).OrderBy(n => n));
            // The description joins the line's code and name with " - ".
            Assert.Equal(new[] { "L101 - Costa Express" }, (await contesto.GetLinee(1, "costa")).Select(l => l.Descrizione));
            Assert.Equal(new[] { "C1315 - San Pietro al Mare 13:15" }, (await contesto.GetCorse(1, "mare")).Select(c => c.Descrizione));
        }

        [Fact]
        public async Task GetAutentication_RipristinaIlLoginSalvatoERinnovaIlToken()
        {
            LocalDataService locale = new LocalDataService();
            // Calls DeleteAuthentication until GetAuthentication returns null, so no saved login
            // is left over when the test starts.
            while (await locale.GetAuthentication() != null)
                await locale.DeleteAuthentication();
            Assert.Null(await NuovoContesto().GetAutentication());

            // Logging in through the first context saves the authentication. The second context
            // finds it, as a restarted app would.
            ApplicationContext primo = await Collegato(NuovoContesto(), "controllore", "Controllo1");
            ApplicationContext riavvio = NuovoContesto();
            Assert.NotNull(await riavvio.GetAutentication());
            Assert.Equal(1, riavvio.GetUtenteCollegato().Id);
            // The restored user keeps both of its companies, with ids 1 and 2.
            Assert.Equal(new[] { 1, 2 }, riavvio.GetUtenteCollegato().Fornitori.Select(f => f.Id));
            // Different tokens show that restoring the login obtained a new token instead of
            // reusing the saved one.
            Assert.NotEqual(primo.GetToken(), riavvio.GetToken());
            // The server accepts the renewed token.
            Assert.True((await riavvio.ControllaQRCode(CodiceValido(riavvio, "B000000001"), new SessioneDTO())).Esiste);

            // Logout clears the user in memory and also the saved login, so a fresh context finds
            // nothing to restore.
            await riavvio.Logout();
            Assert.Null(riavvio.GetUtenteCollegato());
            Assert.Null(await NuovoContesto().GetAutentication());
        }

        [Fact]
        public async Task ControllaQRCode_ApplicaOgniRegola()
        {
            ApplicationContext contesto = await Collegato(NuovoContesto(), "controllore", "Controllo1");
            SessioneDTO sessione = await NuovaSessione(contesto);

            Biglietto valido = await contesto.ControllaQRCode(CodiceValido(contesto, "B000000005"), sessione);
            Assert.True(valido.BigliettoValido);
            // A valid check is tied to the session it was made in.
            Assert.Equal(sessione.Id, valido.SessioneId);
            Assert.Equal("Castelvecchio Borgo Alto", valido.Da);
            Assert.Equal("San Pietro al Mare Marina", valido.A);

            DateTime adesso = contesto.GetNowRomeTime();
            // A validity window that ended a day ago gives the DataOraNonValida reason.
            Biglietto scaduto = await contesto.ControllaQRCode(CodiceQRTests.Codice("B000000005",
                adesso.AddDays(-2).ToString("yyMMddHHmm"), adesso.AddDays(-1).ToString("yyMMddHHmm"), "00001"), sessione);
            Assert.False(scaduto.BigliettoValido);
            Assert.Equal(MotivazioniNonValido.DataOraNonValida, scaduto.Validita);
            Assert.Contains("Data e ora non valida", scaduto.Motivazione);
            // Uploaded without the inspector's outcome, its reason makes the check invalid.
            await contesto.AggiungiBigliettoASessione(scaduto);
            var sulServer = Ambiente.SulServer("controlli").Last();
            Assert.Equal(("B000000005", (int)EsitoControllo.NonValido), (sulServer.GetProperty("codiceBiglietto").GetString(), sulServer.GetProperty("esito").GetInt32()));

            // A number the server never issued is reported as NonTrovato.
            Biglietto sconosciuto = await contesto.ControllaQRCode(CodiceValido(contesto, "X999999999"), sessione);
            Assert.False(sconosciuto.BigliettoValido);
            Assert.Equal(MotivazioniNonValido.NonTrovato, sconosciuto.Validita);
            Assert.Contains("Biglietto non emesso", sconosciuto.Motivazione);

            // Tariff 00200 makes the code a pass, so the result also carries the rides left and
            // the buyer.
            Biglietto abbonamento = await contesto.ControllaQRCode(CodiceValido(contesto, "A000000002", "00200"), sessione);
            Assert.True(abbonamento.BigliettoValido);
            Assert.Equal(10, abbonamento.CorseRimanenti);
            Assert.Equal("Giulia Bianchi", abbonamento.Acquirente);

            // Tariff 00201 gives a pass whose rides are used up.
            Biglietto terminato = await contesto.ControllaQRCode(CodiceValido(contesto, "A000000003", "00201"), sessione);
            Assert.False(terminato.BigliettoValido);
            Assert.Equal(MotivazioniNonValido.CorseTerminate, terminato.Validita);
            Assert.Contains("Abbonamento non valido, corse terminate", terminato.Motivazione);

            // A code one character short of 132 is not read at all, and the check returns null.
            Assert.Null(await contesto.ControllaQRCode(CodiceValido(contesto, "B000000005").Substring(0, 131), sessione));
        }

        [Fact]
        public async Task ControlloSenzaRete_RestaInAttesaEMostraLUltimoControllo_PoiArrivaAlServer()
        {
            ApplicationContext contesto = await Collegato(NuovoContesto(), "controllore", "Controllo1");
            SessioneDTO sessione = await NuovaSessione(contesto);
            string codice = CodiceValido(contesto, "B000000004");

            // Connectivity keeps this value only for this test's flow, so other code still sees
            // Internet.
            Connectivity.NetworkAccess = NetworkAccess.None;
            await contesto.AggiungiBigliettoASessione(await contesto.ControllaQRCode(CodiceValido(contesto, "B000000006"), sessione));
            Biglietto biglietto = await contesto.ControllaQRCode(codice, sessione);
            // A fixed check time makes the ControllatoIl text predictable.
            biglietto.DataControlloBiglietto = new DateTime(2025, 3, 4, 9, 15, 0);
            biglietto.EsitoControlloControllore = EsitoControllo.Valido;
            await contesto.AggiungiBigliettoASessione(biglietto);
            Assert.False((await new LocalDataService().GetBiglietto("B000000004")).Sincronizzato);
            // Checking the same code again shows the pending check from local data: 4 March 2025
            // at 09:15 reads "04/03/2025 ore 09:15".
            Assert.Equal("04/03/2025 ore 09:15", (await contesto.ControllaQRCode(codice, sessione)).ControllatoIl);

            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // With the network back, ending the session uploads the pending check.
            await contesto.TerminaSessione();
            Assert.True((await new LocalDataService().GetBiglietto("B000000004")).Sincronizzato);
            // A session closed without an alighting town sends only its last pending check.
            Assert.False((await new LocalDataService().GetBiglietto("B000000006")).Sincronizzato);
            // Another inspector now sees the check from the server.
            ApplicationContext altro = await Collegato(NuovoContesto(), "esterno", "Esterno1");
            Biglietto visto = await altro.ControllaQRCode(codice, new SessioneDTO());
            Assert.Equal("04/03/2025 ore 09:15", visto.ControllatoIl);
            // The other inspector sees the check together with the first inspector's code, C001.
            Assert.Equal("C001", visto.Controllore);
        }
    }
}
