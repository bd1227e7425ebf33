/*
 * Shows seat occupancy for one run of a line on a given date. OnNavigatedTo copies the date, run,
 * line and company from navigation parameters, each only when present. It then loads the occupancy
 * details from the application context using the date and the line and run ids, and takes the seat
 * count from the first detail. The constructor fills defaults (today, an empty Linea and an empty
 * Corsa), so the lookup has values even when parameters are missing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace AppControlloBiglietti.ViewModels
{
    public class CorsaSelezionataViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;

        private Linea lineaSelezionata;
        public Linea LineaSelezionata
        {
            get => lineaSelezionata;
            set => SetProperty(ref lineaSelezionata, value);
        }


        private ObservableCollection<DettaglioOccupazionePosti> dettagli;
        public ObservableCollection<DettaglioOccupazionePosti> Dettagli
        {
            get => dettagli;
            set => SetProperty(ref dettagli, value);
        }


        private int posti;
        public int Posti
        {
            get => posti;
            set => SetProperty(ref posti, value);
        }


        private string azienda;
        public string Azienda
        {
            get => azienda;
            set => SetProperty(ref azienda, value);
        }


        private Corsa corsaSelezionata;
        public Corsa CorsaSelezionata
        {
            get => corsaSelezionata;
            set => SetProperty(ref corsaSelezionata, value);
        }


        public CorsaSelezionataViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {

            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            LineaSelezionata = new Linea();
            CorsaSelezionata = new Corsa();
            Dettagli = new ObservableCollection<DettaglioOccupazionePosti>();
            // Today's date with a zero time part; it is replaced only when a data parameter is
            // passed.
            DataOdierna = DateTime.Today;
        }

        private DateTime dataOdierna;
        public DateTime DataOdierna
        {
            get => dataOdierna;
            set => SetProperty(ref dataOdierna, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            return;
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // The null-conditional index makes a null parameters object skip every assignment,
                // leaving the constructor defaults.
                if (parameters?["data"] != null)
                {
                    DataOdierna = parameters.GetValue<DateTime>("data");
                }
                if (parameters?["corsa"] != null)
                {
                    CorsaSelezionata = parameters.GetValue<Corsa>("corsa");
                  }
                if (parameters?["linea"] != null)
                {
                    LineaSelezionata = parameters.GetValue<Linea>("linea");
                    
                }
                if (parameters?["azienda"] != null)
                {
                    Azienda = parameters.GetValue<string>("azienda");
                }
                // Runs after all parameters are read, so the ids come either from the passed
                // objects or from the empty defaults built in the constructor.
                Dettagli = await applicationContext.GetOccupazione(DataOdierna, LineaSelezionata.Id, CorsaSelezionata.Id);

                // Example: if the first detail has Posti 50, Posti becomes 50; an empty collection
                // gives 0.
                Posti = Dettagli.FirstOrDefault()?.Posti ?? 0;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
