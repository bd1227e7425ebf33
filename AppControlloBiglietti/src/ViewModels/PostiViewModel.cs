/*
 * Drives a two-step search: the user picks a line, then a run on that line, and confirms to open
 * the CorsaSelezionata page. Text typed into LineaText or CorsaText goes through the search
 * commands to IApplicationContext, and the returned descriptions fill ElencoLinee or ElencoCorse
 * as suggestion lists. The selected-item commands copy the chosen description back into the text
 * and look up the matching model in Linee or Corse. Runs can be searched only after a line is
 * selected, because IsEnabledSelezionaCorsa is set only by OnSelectedLinea and cleared by every
 * line search. Confirmation is enabled only while both texts are non-empty.
 */
using System;
using System.Collections.Generic;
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
    public class PostiViewModel : BindableBase, INavigationAware
    {

        #region Variabili
        private IApplicationContext applicationContext;
        private readonly INavigationService navigationService;
        private string _azienda;
        private DateTime _dataSelezionata;
        private bool _isEnabled;
        private bool _isEnabledSelezionaCorsa;
        private bool _visibilitaCorsa;
        private bool _visibilitaLinea;
        private DateTime _dataOdierna;
        /// <summary>
        /// The two suggestion collections hold only Descrizione strings for display. The matching
        /// models live in Corse and Linee, and selection maps a description back to its model.
        /// </summary>
        private ObservableCollection<string> _elencoCorse;
        private ObservableCollection<string> _elencoLinee;
        private string _lineaSelectedItem;
        private string _corsaSelectedItem;
        private Linea _lineaSelezionata;
        private Models.Corsa _corsaSelezionata;
        private string _lineaText;
        private string _corsaText;
        #endregion

        #region Comandi
        public DelegateCommand LineaSearchCommand { get; private set; }
        public DelegateCommand LineaSelectedCommand { get; private set; }
        public DelegateCommand CorsaSearchCommand { get; private set; }
        public DelegateCommand CorsaSelectedCommand { get; private set; }
        public DelegateCommand ConfermaCommand { get; private set; }
        public DelegateCommand AnnullaCommand { get; private set; }
        #endregion

        #region Getter & Setter
        public string Azienda
        {
            get => _azienda;
            set => SetProperty(ref _azienda, value);
        }

        public DateTime DataSelezionata
        {
            get => _dataSelezionata;
            set => SetProperty(ref _dataSelezionata, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public bool IsEnabledSelezionaCorsa
        {
            get => _isEnabledSelezionaCorsa;
            set => SetProperty(ref _isEnabledSelezionaCorsa, value);
        }

        public bool VisibilitaCorsa
        {
            get => _visibilitaCorsa;
            set => SetProperty(ref _visibilitaCorsa, value);
        }

        public bool VisibilitaLinea
        {
            get => _visibilitaLinea;
            set => SetProperty(ref _visibilitaLinea, value);
        }

        public DateTime DataOdierna
        {
            get => _dataOdierna;
            set => SetProperty(ref _dataOdierna, value);
        }

        public ObservableCollection<string> ElencoCorse
        {
            get => _elencoCorse;
            set => SetProperty(ref _elencoCorse, value);
        }

        public ObservableCollection<string> ElencoLinee
        {
            get => _elencoLinee;
            set => SetProperty(ref _elencoLinee, value);
        }

        /// <summary>
        /// Any assignment, null included, stores the value and then empties the ElencoLinee
        /// suggestion list.
        /// </summary>
        public string LineaSelectedItem
        {
            get => _lineaSelectedItem;
            set
            {
                SetProperty(ref _lineaSelectedItem, value);
                ElencoLinee.Clear();
                foreach (var item in ElencoLinee)
                {
                    ElencoLinee.Remove(item);
                }
            }
        }

        public string CorsaSelectedItem
        {
            get => _corsaSelectedItem;
            set => SetProperty(ref _corsaSelectedItem, value);
        }

        public Linea LineaSelezionata
        {
            get => _lineaSelezionata;
            set => SetProperty(ref _lineaSelezionata, value);
        }

        public Models.Corsa CorsaSelezionata
        {
            get => _corsaSelezionata;
            set => SetProperty(ref _corsaSelezionata, value);
        }
        public string LineaText
        {
            get { return _lineaText; }
            set
            {
                // IsEnabled is computed from the incoming value and the current CorsaText before
                // the field is stored, so it is true only when both texts are non-empty. For
                // example, LineaText "12" with CorsaText "" gives false. ConfermaCommand observes
                // IsEnabled, so this setter and its twin decide whether confirmation is possible.
                IsEnabled = (value?.Length > 0 && CorsaText?.Length > 0);
                SetProperty(ref _lineaText, value);
            }
        }

        public string CorsaText
        {
            get { return _corsaText; }
            set
            {
                // Mirrors LineaText: the new run text and the current line text must both be
                // non-empty for IsEnabled to be true.
                IsEnabled = (value?.Length > 0 && LineaText?.Length > 0);
                SetProperty(ref _corsaText, value);
            }
        }

        /// <summary>
        /// Holds the models from the last line search. It is replaced on each search and can become
        /// null if the service returns null, which the selection handler checks.
        /// </summary>
        public List<Linea> Linee { get; set; } = new List<Linea>();

        public List<Models.Corsa> Corse { get; set; } = new List<Models.Corsa>();
        #endregion

        public PostiViewModel(IApplicationContext applicationContext, INavigationService navigationService)
        {
            this.applicationContext = applicationContext;
            this.navigationService = navigationService;
            DataOdierna = DateTime.Today;
            DataSelezionata = DataOdierna; 
            // With no logged-in user the null-conditional leaves Azienda null.
            Azienda = applicationContext.GetUtenteCollegato()?.Azienda;

            LineaSearchCommand = new DelegateCommand(async () => await OnSearch());
            LineaSelectedCommand = new DelegateCommand(OnSelectedLinea);
            Linee = new List<Linea>();
            ElencoLinee = new ObservableCollection<string>();
            IsEnabledSelezionaCorsa = false;

            CorsaSearchCommand = new DelegateCommand(async () => await OnSearchCorsa());
            CorsaSelectedCommand = new DelegateCommand(OnSelectedCorsa);
            Corse = new List<Models.Corsa>();
            ElencoCorse = new ObservableCollection<string>();

            // ObservesCanExecute re-evaluates CanSubmit whenever IsEnabled raises PropertyChanged,
            // so the confirm button follows the two text setters.
            ConfermaCommand = new DelegateCommand(async () => await OnConferma(), CanSubmit).ObservesCanExecute(() => IsEnabled);
            AnnullaCommand = new DelegateCommand(OnAnnulla);

            // These are non-null placeholders until a selection is made. OnSelectedLinea and
            // OnSearch later overwrite them, possibly with null.
            LineaSelezionata = new Linea();
            CorsaSelezionata = new Models.Corsa();
            VisibilitaCorsa = false;
            VisibilitaLinea = true;
        }
        /// <summary>
        /// Resets the date to today and clears both texts. Through the text setters this also turns
        /// IsEnabled off, which disables ConfermaCommand.
        /// </summary>
        private void OnAnnulla()
        {
            DataSelezionata = DataOdierna;
            LineaText = "";
            CorsaText = "";
        }
        private bool CanSubmit()
        {
            return IsEnabled;
        }
        /// <summary>
        /// Passes the date, run, line and company under the keys data, corsa, linea and azienda.
        /// Corsa or linea can be null when a selection found no matching description.
        /// </summary>
        private async Task OnConferma()
        {
            var para = new NavigationParameters();
            para.Add("data", DataSelezionata);
            para.Add("corsa", CorsaSelezionata);
            para.Add("linea", LineaSelezionata);
            para.Add("azienda", Azienda);
            await navigationService.NavigateAsync("CorsaSelezionata",para);
        }
        /// <summary>
        /// Acts only once the picker has set CorsaSelectedItem. Unlike the line handler, it leaves
        /// CorsaSelectedItem set and does not touch the line state.
        /// </summary>
        private void OnSelectedCorsa()
        {
            if (CorsaSelectedItem != null)
            {
                CorsaText = CorsaSelectedItem;
                ElencoCorse.Clear();
                VisibilitaCorsa = true;
                VisibilitaLinea = true;
                if (Corse != null)
                {
                    // Matches by description, so with duplicate descriptions the first run wins.
                    // With no match, CorsaSelezionata becomes null.
                    CorsaSelezionata = Corse.FirstOrDefault(x => x.Descrizione == CorsaText);
                }
            }
        }
        private async Task OnSearchCorsa()
        {
            // Suggestions are cleared first so that an early return leaves an empty list rather
            // than stale runs.
            ElencoCorse.Clear();
            if (!IsEnabledSelezionaCorsa)
            {
                return;
            }
            if (LineaSelezionata == null)
            {
                return;
            }

            // Runs are filtered by the selected line's Id and the current CorsaText.
            Corse = await applicationContext.GetCorse(LineaSelezionata.Id, CorsaText);

            if (Corse != null)
            {
                foreach (var item in Corse)
                {
                    ElencoCorse.Add(item.Descrizione);
                }
            }
        }

        /// <summary>
        /// Choosing a line invalidates any run picked before, so the run text and object are reset
        /// and run search is enabled for the new line.
        /// </summary>
        private void OnSelectedLinea()
        {
            if (LineaSelectedItem != null)
            {
                LineaText = LineaSelectedItem;
                // Setting LineaSelectedItem to null runs its setter, which already empties
                // ElencoLinee; the Clear that follows repeats that.
                LineaSelectedItem = null;
                ElencoLinee.Clear();
                CorsaSelezionata = null;
                CorsaText = "";
                VisibilitaCorsa = true;
                VisibilitaLinea = true;
                IsEnabledSelezionaCorsa = true;
                if (Linee != null)
                {
                    // First line whose description equals the chosen text; with no match,
                    // LineaSelezionata becomes null and OnSearchCorsa returns early.
                    LineaSelezionata = Linee.FirstOrDefault(o => o.Descrizione == LineaText);
                }
            }
        }

        /// <summary>
        /// Starting a new line search discards all run state and disables run search until a line
        /// is picked again.
        /// </summary>
        private async Task OnSearch()
        {
            var utente = applicationContext.GetUtenteCollegato();
            ElencoCorse.Clear();
            CorsaText = "";
            CorsaSelezionata = null;
            CorsaSelectedItem = null;
            IsEnabledSelezionaCorsa = false;
            ElencoLinee.Clear();
            // Without a logged-in user nothing is requested and the suggestion list stays empty.
            if (utente == null)
            {
                return;
            }

            // Lines are filtered by the logged-in user's Id and the typed LineaText.
            Linee = await applicationContext.GetLinee(utente.Id, LineaText);

            if (Linee != null)
            {
                foreach (var item in Linee.Select(x => x.Descrizione))
                {
                    ElencoLinee.Add(item);
                }
            }
        }
        #region Back navigation

        /// <summary>
        /// Returns true on every call; it is virtual so a derived class can change it.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return true;
        }

        public virtual void OnSoftBackButtonPressed()
        { }

        #endregion
        #region Navigation

        public void OnNavigatedFrom(INavigationParameters parameters)
        { }

        public void OnNavigatedTo(INavigationParameters parameters)
        { }

        #endregion
    }
}
