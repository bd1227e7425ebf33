/*
 * Backs the confirmation page shown after a check is saved. On arrival it shows an optional title
 * passed as a navigation parameter and sends MessagingCenter notifications. Its command returns to
 * the root page carrying a controllaBiglietto flag set to true.
 */
using AppControlloBiglietti.Service;
using AppControlloBiglietti.Shared.AppControlli;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AppControlloBiglietti.ViewModels
{
    public class ControlloSalvatoViewModel : BindableBase, INavigatedAware
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;
        private readonly IParametriApplicazione parametriApplicazione;

        public DelegateCommand CommandAltroBiglietto { get; private set; }
        private string labelTitolo;

        public string LabelTitolo
        {
            get => labelTitolo;
            set => SetProperty(ref labelTitolo, value);
        }

        public ControlloSalvatoViewModel(INavigationService navigationService, IApplicationContext applicationContext, IParametriApplicazione parametriApplicazione)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            this.parametriApplicazione = parametriApplicazione;

            CommandAltroBiglietto = new DelegateCommand(async () => await OnAltroBiglietto());
        }

        private async Task OnAltroBiglietto()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("controllaBiglietto", true);

            // The flag travels with the back-to-root navigation, so the root page receives it in
            // its own navigation callback.
            await navigationService.GoBackToRootAsync(parameters);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            return;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without parameters or without a titolo entry, the previous title stays and no
            // Termina message is sent.
            if (parameters != null)
                if (parameters["titolo"] != null)
                {
                    LabelTitolo = parameters.GetValue<string>("titolo");
                    // Sent only when a title was passed.
                    MessagingCenter.Send<string, string>("Termina", "Abilita", "Si");
                }

            // Read on every arrival, after the title handling.
            var utente = applicationContext.GetUtenteCollegato();

            // Only a logged-in user whose role is Autista triggers the AutistaSalvaBiglietto
            // message; a null user sends nothing.
            if (utente != null && utente.Ruolo == RuoliUtenteApp.Autista)
            {
                MessagingCenter.Send<string, string>("BigliettoSalvato", "AutistaSalvaBiglietto", "Biglietto");
            }

        }
    }
}
