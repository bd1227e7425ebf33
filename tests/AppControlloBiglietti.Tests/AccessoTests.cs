/*
 * Drives the headless phone through login, password recovery, the user page and logout. It also
 * checks that a login copies the server's reference data into the local database. Each test starts
 * the app through Ambiente, which points it at the shared test server and empties the database
 * first. Restarting with pulito: false keeps the database, which is how a test checks what
 * survives a restart, such as the remembered login. Screens come back as text, so the assertions
 * look for labels and bracketed titles in them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppControlloBiglietti.Data;
using AppControlloBiglietti.Service.Imp;
using AppControlloBiglietti.Views;
using Xamarin.Essentials;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    public class AccessoTests
    {
        [Fact]
        public void Accedi_PasswordErrataPoiGiustaPoiAccessoRicordato()
        {
            // A wrong password leaves the phone on LoginPage with the error shown, and the typed
            // user name is still in the form.
            var telefono = Ambiente.Accedi("controllore", "sbagliata");
            string schermo = telefono.Schermo();
            Assert.Contains("Password errata", schermo);
            Assert.Contains("controllore", schermo);
            Assert.IsType<LoginPage>(telefono.PaginaVisibile);

            // Only the password is retyped, because the user name from the failed attempt is still
            // in its field.
            telefono.Scrivi("Password", "Controllo1");
            schermo = telefono.Tocca("Accedi");
            Assert.IsType<Biglietto>(telefono.PaginaVisibile);
            Assert.Contains("[Titolo]", schermo);

            // A restart that keeps the database skips the login and opens Biglietto, so the
            // successful login was saved to disk.
            var riavviato = Ambiente.Avvia(pulito: false);
            Assert.IsType<Biglietto>(riavviato.PaginaVisibile);
        }

        [Fact]
        public void PasswordDimenticata_ApreIlRecuperoNelBrowser()
        {
            var telefono = Ambiente.Avvia();
            telefono.Tocca("Hai dimenticato la password?");
            Assert.Equal(Ambiente.Indirizzo + "Account/RecuperoPassword", Browser.UltimoIndirizzo?.ToString());
        }

        [Fact]
        public void IconaUtente_AprePaginaUtenteConNomeEMatricola()
        {
            var telefono = Ambiente.Accedi();
            // The toolbar icon is tapped from the Rapportino tab.
            telefono.Esegui("tab Rapportino");
            string schermo = telefono.Tocca("Toolbar [Utente]");
            Assert.IsType<PaginaUtente>(telefono.PaginaVisibile);
            Assert.Contains("Marco Ferri", schermo);
            Assert.Contains("C001", schermo);
        }

        [Fact]
        public async Task Esci_NoTornaAlTitolo_SiTornaAlLoginSenzaAccessoRicordato()
        {
            var telefono = Ambiente.Accedi();
            // The Esci tab asks for confirmation. Tapping the iconano.png image button cancels it
            // and returns to the Titolo screen.
            telefono.Esegui("tab Esci");
            string schermo = telefono.Tocca("iconano.png");
            Assert.IsType<Biglietto>(telefono.PaginaVisibile);
            Assert.Contains("[Titolo]", schermo);

            telefono.Esegui("tab Esci");
            // The other image button confirms the logout. It deletes the saved authentication, so
            // a restart without cleaning stays on the login page.
            telefono.Tocca("LightButtonContainedEnabled.png");
            Assert.IsType<LoginPage>(telefono.PaginaVisibile);
            Assert.Null(await new LocalDataService().GetAuthentication());
            Assert.IsType<LoginPage>(Ambiente.Avvia(pulito: false).PaginaVisibile);
        }

        [Fact]
        public async Task Accedi_SalvaIDatiDiRiferimentoDelServer()
        {
            Ambiente.Accedi();
            var locali = new LocalDataService();
            // The repositories are obtained by awaiting Instance, then read with GetAsync.
            var frazioni = await (await RepositoryFrazioni.Instance).GetAsync();
            var poli = await (await RepositoryPoli.Instance).GetAsync();

            // Assert.Equal compares the sequences in order, so the local rows must come back in
            // the same order as in the server's file.
            Assert.Equal(DalServer("aziende", "denominazione"), (await locali.EstraiAziende()).Select(a => $"{a.Id} {a.Nome}"));
            Assert.Equal(DalServer("comuni", "denominazione"), (await locali.RicercaComuni("")).Select(c => $"{c.Id} {c.Nome}"));
            Assert.Equal(DalServer("frazioni", "denominazione", "comuneId"), frazioni.Select(f => $"{f.Id} {f.Nome} {f.ComuneId}"));
            Assert.Equal(DalServer("linee", "denominazione", "codiceContabile", "idAzienda"), (await locali.GetLinee()).Select(l => $"{l.Id} {l.Nome} {l.Codice} {l.IdAzienda}"));
            Assert.Equal(DalServer("corse", "denominazione", "codiceCorsa", "idLinea"), (await locali.GetCorse()).Select(c => $"{c.Id} {c.Nome} {c.Codice} {c.IdLinea}"));
            Assert.Equal(DalServer("poli", "denominazione", "aziendaId"), poli.Select(p => $"{p.Id} {p.Descrizione} {p.IdAzienda}"));
        }

        /// <summary>
        /// One line per row of the server's data file: its id and the named fields.
        /// </summary>
        private static IEnumerable<string> DalServer(string tabella, params string[] campi)
        {
            // Puts "id" before the requested fields and joins their values with spaces, so a row
            // with id 2 and denominazione Foo gives "2 Foo".
            return Ambiente.SulServer(tabella).Select(r => string.Join(" ", new[] { "id" }.Concat(campi).Select(c => r.GetProperty(c).ToString())));
        }
    }
}
