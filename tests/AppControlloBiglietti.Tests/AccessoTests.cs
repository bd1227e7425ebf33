using AppControlloBiglietti.Views;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    public class AccessoTests
    {
        [Fact]
        public void Accedi_PasswordErrataPoiGiustaPoiAccessoRicordato()
        {
            var telefono = Ambiente.Accedi("controllore", "sbagliata");
            string schermo = telefono.Schermo();
            Assert.Contains("Password errata", schermo);
            Assert.Contains("controllore", schermo);
            Assert.IsType<LoginPage>(telefono.PaginaVisibile);

            telefono.Scrivi("Password", "Controllo1");
            schermo = telefono.Tocca("Accedi");
            Assert.IsType<Biglietto>(telefono.PaginaVisibile);
            Assert.Contains("[Titolo]", schermo);

            var riavviato = Ambiente.Avvia(pulito: false);
            Assert.IsType<Biglietto>(riavviato.PaginaVisibile);
        }
    }
}
