/*
 * Opens the scanner through Ambiente.AlloScanner, feeds it codes with the phone's scan command,
 * and follows the pages each outcome opens. It then checks what was saved in the local session,
 * the report and the server's data file. Checks on the server accumulate over the whole run, so a
 * test counts or filters them by ticket number before comparing.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Service.Imp;
using AppControlloBiglietti.Service.Mock;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.Views;
using Dispositivo;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    /// <summary>
    /// Jobs 4 to 8: opening a session on the Titolo tab, scanning the README's demo tickets, confirming, stamping
    /// and rejecting them. Checks are made only on B000000001 and A000000002 without stamping it (no ride is used).
    /// </summary>
    public class ControlloTests
    {

        /// <summary>
        /// Reads the user's current session straight from the local database, bypassing the pages.
        /// </summary>
        private static Task<SessioneDTO> Sessione(int utente) => new LocalDataService().GetSessioneCorrente(utente);

        /// <summary>
        /// The checks of a ticket the server recorded, from its data file.
        /// </summary>
        private static JsonElement[] ControlliSulServer(string numero)
        {
            // Filters the server's recorded checks down to one ticket number. Checks from earlier
            // tests in the run are included.
            return Ambiente.SulServer("controlli").Where(c => c.GetProperty("codiceBiglietto").GetString() == numero).ToArray();
        }

        [Fact]
        public async Task Titolo_AziendaComuneFrazioneAprenoLoScanner_AutistaCiVaSubito()
        {
            var telefono = Ambiente.AlloScanner();
            Assert.IsType<ControlloBiglietto>(telefono.PaginaVisibile);
            SessioneDTO sessione = await Sessione(1);
            // Company, boarding town and hamlet all come from the choices AlloScanner made, and
            // all have id 1.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { sessione.Azienda.Id, sessione.ComuneDiSalita.Id, sessione.FrazioneDiSalita.Id });

            // After a restart the open session's town and hamlet are back and its button goes on.
            var riavviato = Ambiente.Avvia(pulito: false);
            string schermo = riavviato.Schermo();
            // Each expected text is a whole screen line, ending in a newline, so a partial match
            // on another element does not pass.
            foreach (string atteso in new[] { "Entry \"Comune di salita\": Castelvecchio\n", "Entry \"Frazione di salita\": Borgo Alto\n", "Button [Continua il controllo]\n" })
                Assert.Contains(atteso, schermo);
            riavviato.Tocca("controllo]");
            Assert.IsType<ControlloBiglietto>(riavviato.PaginaVisibile);

            var autista = Ambiente.Accedi("autista", "Guida1");
            // For the autista user, Conferma leads straight to the scanner, so the boarding town
            // field is never shown.
            Assert.DoesNotContain("Comune di salita", autista.Tocca("Conferma"));
            Assert.IsType<ControlloBiglietto>(autista.PaginaVisibile);
        }

        [Fact]
        public void Scan_OgniBigliettoDemoApreLaPaginaGiusta()
        {
            var telefono = Ambiente.AlloScanner();
            string schermo = telefono.Esegui("scan " + Ambiente.B1);
            Assert.IsType<BigliettoValido>(telefono.PaginaVisibile);
            foreach (string atteso in new[] { "B000000001", "Trasporti Valle Demo", "Castelvecchio Borgo Alto", "San Pietro al Mare Marina" })
                Assert.Contains(atteso, schermo);

            // Each code is expected to open BigliettoNonValidoData with the reason paired with it
            // here. "back" returns to the scanner before every scan.
            foreach (var (codice, motivo) in new[] { (Ambiente.B5, "DATA E ORA NON VALIDA"), (Ambiente.B99, "BIGLIETTO NON EMESSO"), (Ambiente.A3, "CORSE TERMINATE") })
            {
                telefono.Esegui("back");
                Assert.IsType<ControlloBiglietto>(telefono.PaginaVisibile);
                Assert.Contains(motivo, telefono.Esegui("scan " + codice));
                Assert.IsType<BigliettoNonValidoData>(telefono.PaginaVisibile);
            }

            telefono.Esegui("back");
            // A truncated code opens BigliettoNonValido instead.
            telefono.Esegui("scan 00000101001TVD#B000000001");
            Assert.IsType<BigliettoNonValido>(telefono.PaginaVisibile);
        }

        [Fact]
        public async Task SiEOblitera_SalvanoIlControlloNellaSessioneNelRapportinoESulServer()
        {
            // The count is taken before scanning so that only the checks added by this test are
            // compared below.
            int primaSulServer = ControlliSulServer("B000000001").Length;
            var telefono = Ambiente.AlloScanner();
            telefono.Esegui("scan " + Ambiente.B1);
            // The LightButtonContainedEnabled button confirms validity. The second scan of the
            // same ticket is stamped with ButtonOblitera instead.
            Assert.Contains("Validità confermata correttamente", telefono.Tocca("LightButtonContainedEnabled"));
            Assert.IsType<ControlloSalvato>(telefono.PaginaVisibile);
            telefono.Tocca("altro biglietto");
            telefono.Esegui("scan " + Ambiente.B1);
            Assert.Contains("Obliterato correttamente", telefono.Tocca("ButtonOblitera"));

            // Both checks are in the session in order: the first was only confirmed and the second
            // stamped.
            Assert.Equal(new[] { false, true }, (await Sessione(1)).Biglietti.Select(b => b.Obliterato));
            RapportinoDTO rapportino = (await new LocalDataService().GetRapportini(null, 1)).Single();
            // The report counts both checks as made and valid.
            Assert.Equal((2, 2), (rapportino.BigliettiControllati, rapportino.BigliettiValidi));
            var sulServer = ControlliSulServer("B000000001").Skip(primaSulServer).ToArray();
            // Each new check on the server carries user 1 and outcome 0.
            Assert.Equal(new[] { true, true }, sulServer.Select(c => c.GetProperty("utenteId").GetInt32() == 1 && c.GetProperty("esito").GetInt32() == 0));
            // A check the server refuses (no token) is not taken for recorded.
            Assert.False(await new MockRemoteData(new ParametriApplicazione { ApiBaseAddress = Ambiente.Indirizzo }).InviaControlloBiglietto(new DettaglioControlloBiglietto()));

            var autista = Ambiente.Accedi("autista", "Guida1");
            autista.Tocca("Conferma");
            string schermo = autista.Esegui("scan " + Ambiente.B1);
            Assert.Contains("C001", schermo);
            // Removing "NON OBLITERATO" first means the assertion passes only if the page shows
            // "OBLITERATO" on its own.
            Assert.Contains("OBLITERATO", schermo.Replace("NON OBLITERATO", ""));
        }

        [Fact]
        public async Task No_MotivazioneObbligatoria_SalvaIlControlloNonValido()
        {
            var telefono = Ambiente.AlloScanner();
            telefono.Esegui("scan " + Ambiente.A2);
            // The iconano button opens the reason page. Conferma stays disabled until a reason is
            // chosen.
            telefono.Tocca("iconano");
            Assert.IsType<SelezionaMotivazione>(telefono.PaginaVisibile);
            Assert.Contains("[Conferma] (disabled)", telefono.Schermo());
            telefono.Tocca("Tessera non valida");
            Assert.Contains("Controllo salvato", telefono.Tocca("Conferma"));
            Assert.IsType<ControlloSalvato>(telefono.PaginaVisibile);

            var salvato = (await Sessione(1)).Biglietti.Single();
            Assert.Equal(("A000000002", false, MotivazioniNonValido.TesseraNonValida), (salvato.Numero, salvato.BigliettoValido, salvato.Validita.Value));
            JsonElement sulServer = ControlliSulServer("A000000002").Last();
            // On the server the check carries user 1, outcome 1 and the chosen reason.
            Assert.Equal((1, 1, (int)MotivazioniNonValido.TesseraNonValida), (sulServer.GetProperty("utenteId").GetInt32(),
                sulServer.GetProperty("esito").GetInt32(), sulServer.GetProperty("motivazioneNonValido").GetInt32()));
        }

        [Fact]
        public void ControllaAltroBiglietto_RiportaLoScannerCheLeggeAncora()
        {
            var autista = Ambiente.Accedi("autista", "Guida1");
            autista.Tocca("Conferma");
            autista.Esegui("scan " + Ambiente.B1);
            autista.Tocca("LightButtonContainedEnabled");
            // After a confirmed check, this button goes back to the scanner, and the scanner
            // accepts another read: the same code opens BigliettoValido again.
            autista.Tocca("Controlla un altro biglietto");
            Assert.IsType<ControlloBiglietto>(autista.PaginaVisibile);
            autista.Esegui("scan " + Ambiente.B1);
            Assert.IsType<BigliettoValido>(autista.PaginaVisibile);
        }
    }
}
