using System.Linq;
using AppControlloBiglietti.ViewModels;
using AppControlloBiglietti.Views;
using Dispositivo;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    /// <summary>
    /// The app's own pages and view models moved by the Prism stand-in, on the headless phone.
    /// </summary>
    [Collection("Telefono")]
    public class PrismNavigazioneTests
    {
        /// <summary>
        /// App with its navigation service in reach of the tests.
        /// </summary>
        private class AppProva : App
        {
            public INavigationService Navigazione => NavigationService;
        }

        private static AppProva Avvia()
        {
            return (AppProva)new Telefono(() => new AppProva()).Applicazione;
        }

        private static void Naviga(AppProva app, string nome, NavigationParameters parametri = null)
        {
            INavigationResult esito = null;
            Piattaforma.SulThreadPrincipale(async () => esito = await app.Navigazione.NavigateAsync(nome, parametri));
            Assert.True(esito.Success, esito.Exception?.ToString());
        }

        [Fact]
        public void NavigateAsync_ConsegnaIParametriAOnNavigatedTo()
        {
            var app = Avvia();
            var biglietto = new Models.Biglietto { Numero = "1234567" };
            Naviga(app, "myapp:///NavigationPage/BigliettoValido", new NavigationParameters { { "biglietto", biglietto } });
            var navigazione = (NavigationPage)app.MainPage;
            var valido = (BigliettoValidoViewModel)navigazione.CurrentPage.BindingContext;
            Assert.Same(biglietto, valido.Biglietto);

            // No: relative navigation that hands the ticket on to the reason page.
            Piattaforma.SulThreadPrincipale(() => valido.CommandNo.Execute());

            var motivazione = Assert.IsType<SelezionaMotivazione>(navigazione.CurrentPage);
            Assert.Same(biglietto, ((SelezionaMotivazioneViewModel)motivazione.BindingContext).Biglietto);
        }

        [Fact]
        public void GoBackToRootAsync_ConsegnaIParametriAllaRadice()
        {
            var app = Avvia();
            Naviga(app, "myapp:///NavigationPage/Biglietto/ControlloSalvato", new NavigationParameters { { "titolo", "Salvato" } });
            var navigazione = (NavigationPage)app.MainPage;
            var salvato = (ControlloSalvatoViewModel)navigazione.CurrentPage.BindingContext;
            Assert.Equal("Salvato", salvato.LabelTitolo);

            // "Controlla altro biglietto": back to Biglietto with controllaBiglietto, which reopens the scanner.
            Piattaforma.SulThreadPrincipale(() => salvato.CommandAltroBiglietto.Execute());

            var pila = navigazione.Navigation.NavigationStack;
            Assert.Equal(new[] { typeof(Biglietto), typeof(ControlloBiglietto) }, pila.Select(p => p.GetType()));
        }

        [Fact]
        public void SelectedTab_ScegliLaScheda()
        {
            var app = Avvia();
            Naviga(app, "myapp:///MainTabbedPage?selectedTab=Biglietto");

            var schede = Assert.IsType<MainTabbedPage>(app.MainPage);
            Assert.IsType<Biglietto>(((NavigationPage)schede.CurrentPage).RootPage);
        }

        [Fact]
        public void ObservesCanExecute_AccendeESpegneAccedi()
        {
            Avvia();
            LoginPageViewModel login = null;
            Piattaforma.SulThreadPrincipale(() => login = (LoginPageViewModel)new LoginPage().BindingContext);
            var cambi = 0;
            login.SubmitCommand.CanExecuteChanged += (s, e) => cambi++;
            Assert.False(login.SubmitCommand.CanExecute());

            login.NomeUtente = "mario";
            login.Password = "segreta";
            Assert.True(login.SubmitCommand.CanExecute());
            Assert.Equal(1, cambi);

            login.Password = string.Empty;
            Assert.False(login.SubmitCommand.CanExecute());
            Assert.Equal(2, cambi);
        }
    }
}
