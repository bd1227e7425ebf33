/*
 * Shows the reports for one selected date and reloads them when the date changes, when the page is
 * navigated to, or when a ChangePage or AutistaSalvaBiglietto message arrives with the argument
 * Biglietto. CaricaDati fetches through IApplicationContext, replaces the Rapportini collection
 * and derives Azienda from the loaded reports. OnResetRapportini wraps the same load in the
 * IsRefreshing indicator. Tapping a report navigates to DettaglioRapportino with that report as a
 * parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace AppControlloBiglietti.ViewModels
{
    public class RapportinoViewModel : BindableBase, INavigationAware
    {

        #region Variabili
        private IApplicationContext applicationContext;
        private readonly INavigationService navigationService;
        private string _azienda;
        /// <summary>
        /// Only OnResetRapportini changes this flag.
        /// </summary>
        private bool _isRefreshing;
        private DateTime _dataIniziale;
        private DateTime _dataFinale;
        private DateTime _dataSelezionata;
        private ObservableCollection<RapportinoDTO> _rapportini;
        #endregion

        #region Comandi
        public DelegateCommand<RapportinoDTO> RapportinoSelezionato { get; private set; }
        public DelegateCommand ResetRapportini { get; private set; }
        #endregion

        #region Getter & Setter
        public string Azienda
        {
            get => _azienda;
            set => SetProperty(ref _azienda, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public DateTime DataIniziale
        {
            get => _dataIniziale;
            set => SetProperty(ref _dataIniziale, value);
        }

        public DateTime DataFinale
        {
            get => _dataFinale;
            set => SetProperty(ref _dataFinale, value);
        }

        public DateTime DataSelezionata
        {
            get { return _dataSelezionata; }
            set
            {
                SetProperty(ref _dataSelezionata, value);
                // Loading starts on the caller's thread without being awaited; errors are not
                // observed.
                _ = CaricaDati();
            }
        }

        public ObservableCollection<RapportinoDTO> Rapportini
        {
            get => _rapportini;
            set => SetProperty(ref _rapportini, value);
        }
        #endregion

        public RapportinoViewModel(IApplicationContext applicationContext, INavigationService navigationService)
        {
            this.applicationContext = applicationContext;
            this.navigationService = navigationService;
            Rapportini = new ObservableCollection<RapportinoDTO>();

            // Sets the bounds to today minus 14 days and today. The assignment to DataSelezionata
            // goes through its setter and so already starts a load.
            DataIniziale = DateTime.Today.AddDays(-14);
            DataFinale = DateTime.Today;
            DataSelezionata = DataFinale;
            RapportinoSelezionato = new DelegateCommand<RapportinoDTO>(OnRapportinoSelezionato);
            ResetRapportini = new DelegateCommand(async () => await OnResetRapportini());

            // Starts another load for the same date, so both results pass the date check in
            // CaricaDati.
            _ = CaricaDati();

            // The message is sent with a string sender and a string argument, for example by
            // SelezionaDiscesaViewModel when a session is confirmed or cancelled. Only the
            // argument Biglietto triggers a refresh.
            Xamarin.Forms.MessagingCenter.Subscribe<string, string>(this, "ChangePage", async (sender, arg) =>
            {
                if (arg == "Biglietto")
                {
                    //resetRapportini
                    await OnResetRapportini();
                }
            });
            // Same refresh for the AutistaSalvaBiglietto message.
            Xamarin.Forms.MessagingCenter.Subscribe<string, string>(this, "AutistaSalvaBiglietto", async (sender, arg) =>
            {
                if (arg == "Biglietto")
                {
                    //resetRapportini
                    await OnResetRapportini();
                }
            });
        }

        private async Task CaricaDati()
        {
            // Captures the date before the await so the check below can tell whether the selection
            // changed meanwhile.
            DateTime data = DataSelezionata;
            var rapportini = await applicationContext.GetRapportini(data);
            // A load for a date no longer selected is dropped, so it cannot replace newer reports.
            if (data != DataSelezionata)
                return;
            Rapportini = rapportini;

            // Azienda comes from the last report with a non-blank Azienda. If no report has one,
            // it falls back to the logged-in user's company, and it stays null when there is no
            // user either.
            Azienda =
                Rapportini
                    .LastOrDefault(o => !string.IsNullOrWhiteSpace(o.Azienda))?
                    .Azienda
                ?? applicationContext.GetUtenteCollegato()?.Azienda;
        }

        private async Task OnResetRapportini()
        {
            // Drives the refresh indicator, set back to false even if CaricaDati throws.
            IsRefreshing = true;
            try
            {
                await CaricaDati();
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Passes the tapped report under the key rapportino to the DettaglioRapportino page.
        /// </summary>
        private async void OnRapportinoSelezionato(RapportinoDTO rapportino)
        {
            var para = new NavigationParameters();
            para.Add("rapportino", rapportino);
            await navigationService.NavigateAsync("DettaglioRapportino",para);
        }

        #region Navigation

        public void OnNavigatedFrom(INavigationParameters parameters)
        { }

        /// <summary>
        /// Reloads the reports for the current DataSelezionata each time the page is shown.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await CaricaDati();
        }

        #endregion
    }
}
