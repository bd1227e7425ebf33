/*
 * Shows the detail rows of a report passed in as the rapportino parameter. On arrival the report's
 * company is copied and its detail rows are fetched through the application context. Selecting a
 * ticket opens DettaglioBiglietto with that ticket. InviaEmailCommand passes the current report to
 * the InvioEmail page, whose view model performs the send after confirmation.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace AppControlloBiglietti.ViewModels
{
    public class DettaglioRapportinoViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private IApplicationContext applicationContext;
        private readonly INavigationService navigationService;

        public DelegateCommand InviaEmailCommand { get; private set; }
        /// <summary>
        /// Bound to ticket selection; a null argument does nothing.
        /// </summary>
        public DelegateCommand<Biglietto> BigliettoSelezionato { get; private set; }
        public ICommand TapBiglietto => tapCommand;


        private Biglietto biglietto;
        public Biglietto SelectedItem
        {
            get => biglietto;
            set => SetProperty(ref biglietto, value);
        }


        private ObservableCollection<DettaglioRapportinoDTO> dettagliRapportino;
        public ObservableCollection<DettaglioRapportinoDTO> DettagliRapportino
        {
            get => dettagliRapportino;
            set => SetProperty(ref dettagliRapportino, value);
        }


        /// <summary>
        /// Set to null by OnBigliettoSelezionato once its navigation call has returned.
        /// </summary>
        private Biglietto bigliettoScelto;
        public Biglietto BigliettoScelto
        {
            get => bigliettoScelto;
            set => SetProperty(ref bigliettoScelto, value);
        }


        private string azienda;
        public string Azienda
        {
            get => azienda;
            set => SetProperty(ref azienda, value);
        }


        private string corsa;
        public string Corsa
        {
            get => corsa;
            set => SetProperty(ref corsa, value);
        }



        private RapportinoDTO rapportino;
        public RapportinoDTO Rapportino
        {
            get => rapportino;
            set => SetProperty(ref rapportino, value);
        }

        private ICommand tapCommand = new Command(obj =>
       {
           if (obj is int)
           {
               int passedInt = (int)obj;
           }
       });


        public DettaglioRapportinoViewModel(IApplicationContext applicationContext, INavigationService navigationService)
        {
            this.applicationContext = applicationContext;
            this.navigationService = navigationService;

            BigliettoSelezionato = new DelegateCommand<Biglietto>(OnBigliettoSelezionato);
            InviaEmailCommand = new DelegateCommand(async () => await OnInviaEmail());
        }

        public async void OnBigliettoSelezionato(Biglietto biglietto)
        {
            if (biglietto != null)
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("biglietto", biglietto);
                await navigationService.NavigateAsync("DettaglioBiglietto", parameters);
                BigliettoScelto = null;
            }
        }

        private async Task OnInviaEmail()
        {
            NavigationParameters parameters = new NavigationParameters();
            // Passes the backing field, the same object the Rapportino property returns; it is
            // null if no report has arrived yet.
            parameters.Add("rapportino", rapportino);
            await navigationService.NavigateAsync("InvioEmail", parameters);
        }


        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            return;
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The null-conditional index means a missing parameters object or a missing rapportino
            // entry leaves everything unchanged.
            if (parameters?["rapportino"] != null)
            {
                Rapportino = parameters.GetValue<RapportinoDTO>("rapportino");
                Azienda = Rapportino.Azienda;
                // Rapportino and Azienda are set before this await, so the header can show before
                // the rows arrive.
                DettagliRapportino = await applicationContext.GetDettaglioRapportino(rapportino);
            }
        }
    }


}
