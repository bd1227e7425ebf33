/*
 * End-to-end tests that drive a simulated phone by scanning, tapping, typing and choosing, then
 * check the screen text it returns, the page type on top, the session rows in the local SQLite
 * database and the server's outgoing mail. ConBiglietti and Chiudi build the state most tests
 * need: tickets checked at the scanner, then a session closed with an alighting town. The Termina
 * tab is enabled only once a ticket has been confirmed, so tickets come before closing. The e-mail
 * test points API_BASE_ADDRESS at a closed port to start a phone whose server cannot be reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AppControlloBiglietti.Data;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using AppControlloBiglietti.Service.Imp;
using AppControlloBiglietti.Service.Mock;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.ViewModels;
using AppControlloBiglietti.Views;
using Dispositivo;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    /// <summary>
    /// Jobs 9 to 12: closing a session (Termina), the day's reports and their detail, e-mailing a report, seat
    /// occupancy. Checks made: B000000001 confirmed valid (Sì, no stamping), B000000005 rejected for its date.
    /// </summary>
    public class RapportiniTests
    {
        /// <summary>
        /// B000000001 confirmed valid and, if asked, B000000005 rejected with "Data e ora non valida".
        /// </summary>
        private static Telefono ConBiglietti(bool ancheNonValido, string utente = "controllore", string password = "Controllo1")
        {
            // Starts logged in with the given account and already on the scanner page.
            var telefono = Ambiente.AlloScanner(utente, password);
            telefono.Esegui("scan " + Ambiente.B1);
            // This enabled contained button is the Sì that confirms the ticket valid without
            // stamping it.
            telefono.Tocca("LightButtonContainedEnabled");
            if (ancheNonValido)
            {
                // Returns to scanning so a second ticket can be checked in the same session.
                telefono.Tocca("altro biglietto");
                telefono.Esegui("scan " + Ambiente.B5);
                // Azioni lists the reasons for rejecting a ticket; the chosen reason is stored
                // only after Conferma.
                telefono.Tocca("Azioni");
                telefono.Tocca("Data e ora non valida");
                telefono.Tocca("Conferma");
            }
            return telefono;
        }

        /// <summary>
        /// Termina tab, Sì, alighting town San Pietro al Mare (if asked, after Castelvecchio and its
        /// hamlet Borgo Alto), Fine Controllo.
        /// </summary>
        private static string Chiudi(Telefono telefono, bool primaUnAltroComune = false)
        {
            telefono.Esegui("tab Termina");
            // Sì on Termina; for a controller session that has a boarding town, it leads to
            // choosing where the check ended.
            telefono.Tocca("LightButtonContainedEnabled");
            Assert.IsType<SelezionaDiscesa>(telefono.PaginaVisibile);
            if (primaUnAltroComune)
            {
                // Typing a prefix filters the suggestions, so the town's name becomes tappable. A
                // hamlet is picked here so callers can check that it is dropped when the town
                // changes.
                telefono.Scrivi("Comune di discesa", "Cas");
                telefono.Tocca("Castelvecchio");
                telefono.Scrivi("Frazione di discesa", "Bor");
                telefono.Tocca("Borgo Alto");
            }
            telefono.Scrivi("Comune di discesa", "San");
            telefono.Tocca("San Pietro al Mare");
            // The screen after Fine Controllo is returned so callers can check that the Termina
            // tab is disabled again.
            return telefono.Tocca("Fine Controllo");
        }

        /// <summary>
        /// The sessions that got a boarding town (the empty one opened after a closing has none).
        /// </summary>
        private static List<Sessione> SessioniConSalita()
        {
            // Each call opens its own connection, so it reads what the app has committed, and the
            // connection is disposed afterwards.
            using (var db = new SQLite.SQLiteConnection(Constants.DatabasePath))
            {
                // A boarding town id of 0 marks the empty session opened after a closing, so it is
                // left out.
                return db.Table<Sessione>().Where(s => s.ComuneDiSalitaId > 0).ToList();
            }
        }

        /// <summary>
        /// Exactly one MainTabbedPage must be visible; the index picks the tab, and its child must
        /// be a NavigationPage or the cast throws.
        /// </summary>
        private static Xamarin.Forms.NavigationPage NavigationPageDi(Telefono telefono, int scheda) =>
            (Xamarin.Forms.NavigationPage)telefono.PagineVisibili.OfType<MainTabbedPage>().Single().Children[scheda];

        private static string[] PostaInUscita()
        {
            // Reads the server's outbox as strings, so tests can count the messages and inspect
            // the last one.
            return Ambiente.SulServer("postaInUscita").Select(r => r.GetString()).ToArray();
        }

        private static string PortaChiusa()
        {
            // Port 0 makes the system pick a free port; the listener is stopped before returning,
            // so nothing listens on the returned address.
            var ascolto = new TcpListener(IPAddress.Loopback, 0);
            ascolto.Start();
            int porta = ((IPEndPoint)ascolto.LocalEndpoint).Port;
            ascolto.Stop();
            return $"http://127.0.0.1:{porta}/";
        }

        /// <summary>
        /// The first report of today: "Rapportino N. 1-" followed by today's date as eight digits,
        /// year, month and day.
        /// </summary>
        private static string TitoloDiOggi => "Rapportino N. 1-" + DateTime.Today.ToString("yyyyMMdd");

        [Fact]
        public void Termina_AbilitataDalPrimoBiglietto_FineControlloChiudeESpegneLaScheda()
        {
            var telefono = Ambiente.AlloScanner();
            Assert.Contains("Termina (disabled)", telefono.Schermo());
            telefono.Esegui("scan " + Ambiente.B1);
            // Confirming the first ticket already enables the tab in the screen that the tap
            // returns.
            Assert.Contains("| Termina |", telefono.Tocca("LightButtonContainedEnabled"));

            // The hamlet picked for the first alighting town is not kept with the second.
            string schermo = Chiudi(telefono, primaUnAltroComune: true);
            Assert.IsType<Views.Biglietto>(telefono.PaginaVisibile);
            Assert.Contains("Termina (disabled)", schermo);
            Sessione chiusa = SessioniConSalita().Single();
            // A hamlet id of 0 shows that Borgo Alto, picked with Castelvecchio, was cleared when
            // San Pietro al Mare was chosen.
            Assert.Equal((false, 3, 0), (chiusa.SessioneAvviata, chiusa.ComuneDiDiscesaId, chiusa.FrazioneDiDiscesaId));
        }

        [Fact]
        public void Termina_SessioneVuotaCancellata_EsternoEAutistaChiudonoSubito()
        {
            var telefono = Ambiente.AlloScanner();
            // A fresh login already has one session with a boarding town.
            Assert.Single(SessioniConSalita());
            // Without tickets the tab stays disabled: its Sì is run as the tab would.
            var termina = (Termina)NavigationPageDi(telefono, 3).RootPage;
            // The command runs on the platform queue, as a tap would, because the disabled button
            // cannot be tapped.
            Piattaforma.Coda.Esegui(() => ((TerminaViewModel)termina.BindingContext).CommandSi.Execute());
            telefono.Schermo();
            // The empty session is deleted rather than closed, so no session with a boarding town
            // is left.
            Assert.Empty(SessioniConSalita());

            var esterno = ConBiglietti(false, "esterno", "Esterno1");
            esterno.Esegui("tab Termina");
            // For the external user, Sì closes at once with no alighting selection, and the tab
            // turns disabled again.
            Assert.Contains("Termina (disabled)", esterno.Tocca("LightButtonContainedEnabled"));
            Assert.IsType<Views.Biglietto>(esterno.PaginaVisibile);
            Sessione chiusa = SessioniConSalita().Single();
            // Closed without an alighting town, so its id stays 0.
            Assert.Equal((false, 0), (chiusa.SessioneAvviata, chiusa.ComuneDiDiscesaId));

            // A driver's session has no boarding town: Sì closes it at once too.
            var autista = Ambiente.Accedi("autista", "Guida1");
            autista.Tocca("Conferma");
            autista.Esegui("scan " + Ambiente.B1);
            autista.Tocca("LightButtonContainedEnabled");
            autista.Esegui("tab Termina");
            Assert.Contains("Termina (disabled)", autista.Tocca("LightButtonContainedEnabled"));
            using (var db = new SQLite.SQLiteConnection(Constants.DatabasePath))
            {
                // The driver's session is found by its company id; Single fails unless exactly one
                // such row exists.
                Assert.False(db.Table<Sessione>().Where(s => s.AziendaId > 0).Single().SessioneAvviata);
            }
        }

        [Fact]
        public void Rapportino_ConteggiDettaglioConCodiciNonValidi_CodiceApreIlBiglietto()
        {
            var telefono = ConBiglietti(true);
            Chiudi(telefono);
            telefono.Esegui("tab Rapportino");
            // The report list shows today's report only after a refresh.
            string schermo = telefono.Esegui("refresh");
            Assert.Contains(TitoloDiOggi, schermo);
            // Two tickets checked: B000000001 is valid and B000000005 was rejected for its date.
            Assert.Contains("TITOLI CONTROLLATI: | 2 | TITOLI VALIDI: | 1 | TITOLI NON VALIDI: | 1", schermo);

            schermo = telefono.Tocca(TitoloDiOggi);
            Assert.IsType<DettaglioRapportino>(telefono.PaginaVisibile);
            // The route reads boarding town and hamlet, then alighting town.
            Assert.Contains("Castelvecchio Borgo Alto - San Pietro al Mare", schermo);
            Assert.Contains("B000000005", schermo);

            var voci = telefono.Voci.ToList();
            // The tap target for a code is the last "Tap area" item before the row with that code.
            var codice = voci.Take(voci.FindIndex(v => v.Riga.Contains("B000000005"))).Last(v => v.Riga.Contains("Tap area"));
            schermo = telefono.Esegui("tap " + codice.Numero);
            Assert.IsType<DettaglioBiglietto>(telefono.PaginaVisibile);
            Assert.Contains("Castelvecchio Borgo Alto", schermo);
            // The ticket's detail shows the reason it was rejected with.
            Assert.Contains("Data non valida", schermo);
        }

        [Fact]
        public async Task InvioEmail_SiLaMetteInUscita_ConServerSpentoNonInviata()
        {
            // No closing here; the open session's report is still listed and can be sent.
            var telefono = ConBiglietti(false);
            telefono.Esegui("tab Rapportino");
            telefono.Esegui("refresh");
            telefono.Tocca(TitoloDiOggi);
            telefono.Tocca("Email.png");
            // The count is taken first, since the outbox may already hold mail from earlier sends.
            int prima = PostaInUscita().Length;
            Assert.Contains("EMAIL INVIATA CORRETTAMENTE", telefono.Tocca("LightButtonContainedEnabled"));
            string[] posta = PostaInUscita();
            // Exactly one new mail, and its text names the report.
            Assert.Equal(prima + 1, posta.Length);
            Assert.Contains(TitoloDiOggi, posta.Last());
            // Hardware back goes to the list once, as the page's button does.
            string schermo = telefono.Esegui("back");
            Assert.DoesNotContain("not handled", schermo);
            Assert.Contains("MAIL INVIATE: | 1 |", schermo);

            // The same phone started again, logged in, with the server's address on a closed port.
            Environment.SetEnvironmentVariable("API_BASE_ADDRESS", PortaChiusa());
            var spento = new Telefono();
            spento.Esegui("tab Rapportino");
            spento.Tocca(TitoloDiOggi);
            spento.Tocca("Email.png");
            Assert.Contains("EMAIL NON INVIATA", spento.Tocca("LightButtonContainedEnabled"));
            Assert.IsType<EmailNonInviataCorrettamente>(spento.PaginaVisibile);
            // A failed send adds nothing to the server's outbox, and the sent count stays 1.
            Assert.Equal(prima + 1, PostaInUscita().Length);
            Assert.Contains("MAIL INVIATE: | 1 |", spento.Tocca("Torna a elenco rapportini"));
            spento.Tocca(TitoloDiOggi);
            spento.Tocca("Email.png");
            spento.Tocca("LightButtonContainedEnabled");
            // Back from the failure page must also return to the list.
            schermo = spento.Esegui("back");
            Assert.DoesNotContain("not handled", schermo);
            Assert.Contains("MAIL INVIATE: | 1 |", schermo);

            // Refused by the server (no token), a report is not taken for sent; accepted, it carries
            // its detail lines. Both remote services.
            var parametri = new ParametriApplicazione { ApiBaseAddress = Ambiente.Indirizzo };
            var dettagli = new List<DettaglioRapportinoDTO> { new DettaglioRapportinoDTO { CodiciBiglietti = new List<Models.Biglietto> {
                new Models.Biglietto { Numero = "B000000005", Validita = MotivazioniNonValido.DataOraNonValida } } } };
            // Both remote services must behave alike for both the refused and the accepted send.
            foreach (IRemoteData remoto in new IRemoteData[] { new RemoteDataService(parametri), new MockRemoteData(parametri) })
            {
                parametri.SetToken(null);
                Assert.False(await remoto.InviaRapportino(new RapportinoDTO(), dettagli));
                // A login supplies the token that the second send needs.
                parametri.SetToken((await remoto.Login("controllore", "Controllo1")).Token);
                Assert.True(await remoto.InviaRapportino(new RapportinoDTO(), dettagli));
                // The mail ends with the list of invalid codes taken from the detail lines.
                Assert.EndsWith("non validi: B000000005", PostaInUscita().Last());
            }
        }

        [Fact]
        public void Posti_DataLineaCorsaConferma_MostraFermatePostiEPrenotazioniDelServer()
        {
            var telefono = Ambiente.Accedi();
            telefono.Esegui("tab Posti");
            // The date, line and run must all be chosen before Conferma opens the run page.
            telefono.Scegli("DatePicker", "03/06/2030");
            telefono.Scrivi("Linea", "Cas");
            telefono.Tocca("L001 - Castelvecchio");
            telefono.Scrivi("Corsa", "Cas");
            telefono.Tocca("C0730 - Castelvecchio 07:30");
            string schermo = telefono.Tocca("Conferma");
            Assert.IsType<CorsaSelezionata>(telefono.PaginaVisibile);
            // Each stop shows its address, 50 seats and the number booked, as the server reports
            // it.
            foreach (string riga in new[] { "Castelvecchio | Piazza Municipio 1 | POSTI | 50 | POSTI PRENOTATI | 15",
                "Borgo Alto | Via Roma 12 | POSTI | 50 | POSTI PRENOTATI | 10", "San Pietro al Mare | Lungomare 3 | POSTI | 50 | POSTI PRENOTATI | 0" })
            {
                Assert.Contains(riga, schermo);
            }
        }
    }
}
