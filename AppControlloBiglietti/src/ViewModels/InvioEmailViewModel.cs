/*
 * Asks for confirmation before a report is sent by e-mail. The report arrives as the rapportino
 * parameter. CommandSi sends it through the application context and opens a success or failure
 * page depending on the returned bool, keeping AttesaInvio true meanwhile so the view can show
 * progress. CommandNo goes back one page without sending.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;

namespace AppControlloBiglietti.ViewModels
{
    public class InvioEmailViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;

        public DelegateCommand CommandSi { get; private set; }
        public DelegateCommand CommandNo { get; private set; }

        private bool attesaInvio;
        public bool AttesaInvio
        {
            get => attesaInvio;
            set => SetProperty(ref attesaInvio, value);
        }

        private string labelEmail;
        public string LabelEmail
        {
            get => labelEmail;
            set => SetProperty(ref labelEmail, value);
        }

        private RapportinoDTO rapportino;
        public RapportinoDTO Rapportino
        {
            get => rapportino;
            set => SetProperty(ref rapportino, value);
        }

        public InvioEmailViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;

            CommandSi = new DelegateCommand(async () => await OnSi());
            CommandNo = new DelegateCommand(async () => await OnNo());

            LabelEmail = "Confermi di voler inviare via e-mail al commerciale/gestore controlli e multe?";
            // Sets the field directly, so no change notification is raised for this initial value.
            attesaInvio = false;
        }

        private async Task OnNo()
        {
            await navigationService.GoBackAsync();
        }

        private async Task OnSi()
        {
            AttesaInvio = true;
            // The boolean result alone picks the target page: true opens
            // EmailInviataCorrettamente, false opens EmailNonInviataCorrettamente.
            if (await applicationContext.InviaRapportino(Rapportino))
            {
                await navigationService.NavigateAsync("EmailInviataCorrettamente");

            }
            else
            {

                await navigationService.NavigateAsync("EmailNonInviataCorrettamente");

            }
            // Reset only after the navigation call has returned.
            AttesaInvio = false;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without parameters or a rapportino entry, Rapportino keeps its previous value, which
            // is null on a fresh instance.
            if (parameters != null)
                if (parameters["rapportino"] != null)
                {
                    Rapportino = parameters.GetValue<RapportinoDTO>("rapportino");                    
                }
        }
    }


}
