/*
 * Sets up the Prism app. RegisterTypes runs before OnInitialized, so the services and pages are in
 * the container before any navigation. The parameters object, the four services and the pages are
 * registered there. OnInitialized then subscribes to the "Unauthorized" message and opens the
 * login page. When that message arrives, the handler logs out through the shared
 * IApplicationContext and replaces the whole navigation stack with the login page. OnSleep
 * broadcasts "Pause" for any page that reacts to the app going to the background.
 */
using System;
using AppControlloBiglietti.Service;
using AppControlloBiglietti.Service.Imp;
using AppControlloBiglietti.Views;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace AppControlloBiglietti
{
    /// <summary>
    /// Start of the app: registers the pages and the services, then opens the login page. The
    /// back-end address comes from the setting API_BASE_ADDRESS, read once here.
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override async void OnInitialized()
        {
            // Loads the resources declared in App.xaml before any page is created.
            InitializeComponent();
            // RemoteDataService publishes this when the server refuses the token: the session has expired.
            MessagingCenter.Subscribe<string, string>(this, "Unauthorized", async (sender, arg) =>
            {
                // Logout deletes the stored login and clears the token before navigating, so the
                // stored login is gone by the time the login page shows.
                await Container.Resolve<IApplicationContext>().Logout();
                // An absolute URI replaces the whole navigation stack, so Back cannot lead to the
                // pages of the expired session.
                await NavigationService.NavigateAsync("myapp:///LoginPage");
            });
            // The login page is wrapped in a NavigationPage, which gives it a top bar and lets
            // later pages be pushed onto it.
            await NavigationService.NavigateAsync("NavigationPage/LoginPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // A single instance is shared by every service. The environment variable is read only
            // here. The fallback address ends with '/', because GetLinkRecuperoPassword appends
            // its path directly to it.
            containerRegistry.RegisterInstance<IParametriApplicazione>(new ParametriApplicazione
            {
                ApiBaseAddress = Environment.GetEnvironmentVariable("API_BASE_ADDRESS") ?? "http://127.0.0.1:5080/"
            });
            // Singletons live as long as the app, so the connected user kept in ApplicationContext
            // and the token in the parameters are the same for every view model.
            containerRegistry.RegisterSingleton<ILocalData, LocalDataService>();
            containerRegistry.RegisterSingleton<IRemoteData, RemoteDataService>();
            containerRegistry.RegisterSingleton<IDataSyncronization, SincronizzazioneDati>();
            containerRegistry.RegisterSingleton<IApplicationContext, ApplicationContext>();

            // NavigationPage must be registered to be usable as a segment of a navigation URI, as
            // in "NavigationPage/LoginPage".
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<MainTabbedPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<Biglietto>();
            containerRegistry.RegisterForNavigation<BigliettoValido>();
            containerRegistry.RegisterForNavigation<BigliettoNonValido>();
            containerRegistry.RegisterForNavigation<BigliettoNonValidoData>();
            containerRegistry.RegisterForNavigation<ControlloBiglietto>();
            containerRegistry.RegisterForNavigation<ControlloSalvato>();
            containerRegistry.RegisterForNavigation<CorsaSelezionata>();
            containerRegistry.RegisterForNavigation<DettaglioBiglietto>();
            containerRegistry.RegisterForNavigation<DettaglioRapportino>();
            containerRegistry.RegisterForNavigation<EmailInviataCorrettamente>();
            containerRegistry.RegisterForNavigation<EmailNonInviataCorrettamente>();
            containerRegistry.RegisterForNavigation<Esci>();
            containerRegistry.RegisterForNavigation<InvioEmail>();
            containerRegistry.RegisterForNavigation<Posti>();
            containerRegistry.RegisterForNavigation<Rapportino>();
            containerRegistry.RegisterForNavigation<SelezionaDiscesa>();
            containerRegistry.RegisterForNavigation<SelezionaMotivazione>();
            containerRegistry.RegisterForNavigation<Termina>();
        }

        /// <summary>
        /// MainTabbedPage brings the ticket tab back to its first page when the app goes to the background.
        /// </summary>
        protected override void OnSleep()
        {
            // MessagingCenter matches on sender type, message name and argument type, so
            // subscribers must use <string, string> and "Pause" to receive this.
            MessagingCenter.Send<string, string>("App", "Pause", "OnPausa");
        }
    }
}
