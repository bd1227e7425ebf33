/*
 * Completes a travel session: the user picks the descent town and, where that town has any, the
 * descent hamlet, then the session is saved and ended. On navigation the current session is loaded
 * to show the boarding town and hamlet. Typed text of at least three characters is searched
 * through IApplicationContext, and the chosen Comune and Frazione objects are written into
 * Sessione. Confirming saves the session, ends it, broadcasts ChangePage and Disabilita and
 * returns to the root page; cancelling also returns to root and broadcasts ChangePage. The two
 * Visibilita flags hide one step while the other step's text is being edited.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace AppControlloBiglietti.ViewModels
{
    public class SelezionaDiscesaViewModel : BindableBase, INavigationAware
    {
        #region Variabili

        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;
        private bool _isEnabledSelezionaFrazione;
        private bool _isEnabledSelezione;
        private bool _visibilitaPrimoStep;
        private bool _visibilitaSecondoStep;
        private string comuneDiPartenza;
        private string frazioneDiPartenza;
        private string nomeAzienda;
        private DateTime dataselezionata;
        private string comuniDiscesaText;
        private string frazioniDiscesaText;
        private ObservableCollection<string> comuniDiscesa;
        /// <summary>
        /// The model results of the last search live in comuniDiDiscesa and frazioniDiDiscesa. The
        /// suggestion lists comuniDiscesa and frazioniDiscesa hold only the names, and selection
        /// maps a name back to its model.
        /// </summary>
        private ObservableCollection<Comune> comuniDiDiscesa;
        private ObservableCollection<string> frazioniDiscesa;
        private ObservableCollection<Frazione> frazioniDiDiscesa;
        private string comuniDiscesaSelectedItem;
        private string frazioniDiscesaSelectedItem;

        #endregion

        #region Comandi
        public DelegateCommand ConfermaCommand { get; private set; }
        public DelegateCommand ComuniDiscesaSerchCommand { get; private set; }
        public DelegateCommand ComuniDiscesaSelectedCommand { get; private set; }
        public DelegateCommand FrazioniDiscesaSerchCommand { get; private set; }
        public DelegateCommand FrazioniDiscesaSelectedCommand { get; private set; }
        public DelegateCommand AutocompleteUnfocusedCommand { get; private set; }
        public DelegateCommand AnnullaCommand { get; private set; }
        #endregion

        #region Getter & Setter
        public bool IsEnabledSelezionaFrazione
        {
            get => this._isEnabledSelezionaFrazione;
            set => this.SetProperty(ref this._isEnabledSelezionaFrazione, value);
        }

        public bool IsEnabledSelezione
        {
            get => this._isEnabledSelezione;
            set => this.SetProperty(ref this._isEnabledSelezione, value);
        }

        public bool VisibilitaPrimoStep
        {
            get => this._visibilitaPrimoStep;
            set => this.SetProperty(ref this._visibilitaPrimoStep, value);
        }

        public bool VisibilitaSecondoStep
        {
            get => this._visibilitaSecondoStep;
            set => this.SetProperty(ref this._visibilitaSecondoStep, value);
        }

        public string ComuneDiPartenza
        {
            get => this.comuneDiPartenza;
            set => this.SetProperty(ref this.comuneDiPartenza, value);
        }

        public string FrazioneDiPartenza
        {
            get => this.frazioneDiPartenza;
            set => this.SetProperty(ref this.frazioneDiPartenza, value);
        }

        public string NomeAzienda
        {
            get => this.nomeAzienda;
            set => this.SetProperty(ref this.nomeAzienda, value);
        }

        public DateTime DataSelezionata
        {
            get => this.dataselezionata;
            set => this.SetProperty(ref this.dataselezionata, value);
        }

        /// <summary>
        /// Editing the town text hides the hamlet step; it shows again on unfocus or on hamlet
        /// selection.
        /// </summary>
        public string ComuniDiscesaText
        {
            get => comuniDiscesaText;
            set
            {
                SetProperty(ref comuniDiscesaText, value);
                VisibilitaSecondoStep = false;
            }
        }

        /// <summary>
        /// Editing the hamlet text hides the town step, mirroring ComuniDiscesaText.
        /// </summary>
        public string FrazioniDiscesaText
        {
            get => this.frazioniDiscesaText;
            set
            {
                this.SetProperty(ref this.frazioniDiscesaText, value);
                this.VisibilitaPrimoStep = false;
            }
        }
        public ObservableCollection<string> ComuniDiscesa
        {
            get => this.comuniDiscesa;
            set => this.SetProperty(ref this.comuniDiscesa, value);
        }

        public ObservableCollection<Comune> ListaComuniDiDiscesa
        {
            get => this.comuniDiDiscesa;
            set => this.SetProperty(ref this.comuniDiDiscesa, value);
        }

        public ObservableCollection<string> FrazioniDiscesa
        {
            get => this.frazioniDiscesa;
            set => this.SetProperty(ref this.frazioniDiscesa, value);
        }

        public ObservableCollection<Frazione> ListaFrazioniDiDiscesa
        {
            get => this.frazioniDiDiscesa;
            set => this.SetProperty(ref this.frazioniDiDiscesa, value);
        }

        /// <summary>
        /// Any assignment, null included, sets IsEnabledSelezione before the value is stored, and
        /// so enables ConfermaCommand.
        /// </summary>
        public string ComuniDiscesaSelectedItem
        {
            get => comuniDiscesaSelectedItem;
            set
            {
                this.IsEnabledSelezione = true;
                this.SetProperty(ref this.comuniDiscesaSelectedItem, value);
            }
        }

        public string FrazioniDiscesaSelectedItem
        {
            get => this.frazioniDiscesaSelectedItem;
            set => this.SetProperty(ref this.frazioniDiscesaSelectedItem, value);
        }

        /// <summary>
        /// RecuperaDatiSessione replaces this with the loaded session; until then it is an empty
        /// DTO. Confirmation saves whatever it holds.
        /// </summary>
        public SessioneDTO Sessione { get; set; } = new SessioneDTO();
        #endregion
        public SelezionaDiscesaViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.applicationContext = applicationContext;
            this.navigationService = navigationService;
            this.IsEnabledSelezionaFrazione = false;
            this.DataSelezionata = DateTime.Today;
            this.ComuniDiscesaSelectedCommand = new DelegateCommand(async () => await this.OnComuniDiscesaSelectedItem());
            this.FrazioniDiscesaSelectedCommand = new DelegateCommand(this.OnFrazioniDiscesaSelectedItem);
            this.AutocompleteUnfocusedCommand = new DelegateCommand(this.OnAutocompleteUnfocused);
            this.AnnullaCommand = new DelegateCommand(this.OnAnnulla);

            this.ListaComuniDiDiscesa = new ObservableCollection<Comune>();
            this.ComuniDiscesa = new ObservableCollection<string>();
            this.ListaFrazioniDiDiscesa = new ObservableCollection<Frazione>();
            this.FrazioniDiscesa = new ObservableCollection<string>();

            this.ComuniDiscesaSerchCommand = new DelegateCommand(async () => await this.OnCercaComuneDiscesa());
            // ObservesCanExecute re-queries CanControllo whenever IsEnabledSelezione changes.
            this.ConfermaCommand = new DelegateCommand(async () => await this.OnConferma(), this.CanControllo).ObservesCanExecute(() => this.IsEnabledSelezione);

            this.FrazioniDiscesaSerchCommand = new DelegateCommand(async () => await this.OnCercaFrazioneDiscesa());
            this.IsEnabledSelezione = false;

            this.VisibilitaPrimoStep = true;
            this.VisibilitaSecondoStep = true;
        }

        /// <summary>
        /// Navigates back to root before broadcasting, so subscribers such as RapportinoViewModel
        /// refresh after the stack has been popped.
        /// </summary>
        private async void OnAnnulla()
        {
            await this.navigationService.GoBackToRootAsync();
            Xamarin.Forms.MessagingCenter.Send<string, string>("Termina", "ChangePage", "Biglietto");
        }

        /// <summary>
        /// Restores both steps after an autocomplete loses focus, and sends the Notify message with
        /// argument Unfocus to any listener.
        /// </summary>
        private void OnAutocompleteUnfocused()
        {
            Xamarin.Forms.MessagingCenter.Send<string, string>("Discesa", "Notify", "Unfocus");
            this.VisibilitaPrimoStep = true;
            this.VisibilitaSecondoStep = true;
        }

        private async Task OnConferma()
        {
            // The session is saved before it is ended, so the descent choices are stored with it.
            await applicationContext.CreaOAggiornaSessione(Sessione);
            await applicationContext.TerminaSessione();

            // ChangePage with Biglietto makes RapportinoViewModel reload its reports; Disabilita
            // carries the argument si.
            Xamarin.Forms.MessagingCenter.Send<string, string>("Termina", "ChangePage", "Biglietto");
            Xamarin.Forms.MessagingCenter.Send<string, string>("Termina", "Disabilita", "si");

            await this.navigationService.GoBackToRootAsync();
        }

        private async Task OnCercaFrazioneDiscesa()
        {
            this.FrazioniDiscesa.Clear();

            // Searches only with at least three characters and a chosen town. For example, "Ro"
            // just leaves the cleared list, while "Rom" queries hamlets of
            // Sessione.ComuneDiDiscesa.
            if (!string.IsNullOrEmpty(this.FrazioniDiscesaText) && this.FrazioniDiscesaText.Length >= 3 && 
                Sessione.ComuneDiDiscesa != null)
            {
                this.ListaFrazioniDiDiscesa = await applicationContext.GetFrazioniDiSalita(Sessione.ComuneDiDiscesa.Id, this.FrazioniDiscesaText);

                if (this.ListaFrazioniDiDiscesa != null)
                    foreach (var f in this.ListaFrazioniDiDiscesa.Select(x => x.Nome))
                        this.FrazioniDiscesa.Add(f);
            }
        }

        private async Task OnCercaComuneDiscesa()
        {
            this.ComuniDiscesa.Clear();

            // Same three-character minimum as the hamlet search; shorter text leaves the
            // suggestion list empty.
            if (!string.IsNullOrEmpty(this.ComuniDiscesaText) && this.ComuniDiscesaText.Length >= 3)
            {
                this.ListaComuniDiDiscesa = await this.applicationContext.GetComuniDiSalita(this.ComuniDiscesaText);

                if (this.ListaComuniDiDiscesa != null)
                    foreach (var c in ListaComuniDiDiscesa.Select(x => x.Nome))
                        this.ComuniDiscesa.Add(c);
            }
        }

        /// <summary>
        /// Turns the picked town name into its Comune model, resets the hamlet and checks whether
        /// the town has hamlets at all.
        /// </summary>
        private async Task OnComuniDiscesaSelectedItem()
        {
            if (this.ComuniDiscesaSelectedItem != null)
            {
                this.ComuniDiscesaText = this.ComuniDiscesaSelectedItem;
                // A new empty collection replaces the suggestions instead of clearing the old one.
                this.ComuniDiscesa = new ObservableCollection<string>();
                this.ComuniDiscesaSelectedItem = null;
                this.IsEnabledSelezione = true;
                // First match by name. With no match, ComuneDiDiscesa becomes null and
                // IsEnabledSelezionaFrazione keeps its earlier value.
                this.Sessione.ComuneDiDiscesa = this.ListaComuniDiDiscesa.FirstOrDefault(x => x.Nome == this.ComuniDiscesaText);
                // A hamlet chosen for the previous town does not belong to this one.
                this.Sessione.FrazioneDiDiscesa = new Frazione();
                this.FrazioniDiscesaText = "";
                if (this.Sessione.ComuneDiDiscesa != null)
                {
                    // An empty filter asks for all hamlets of the town; hamlet selection is
                    // enabled only if at least one exists.
                    ObservableCollection<Frazione> frazioni = await this.applicationContext.GetFrazioniDiSalita(this.Sessione.ComuneDiDiscesa.Id, "");
                    this.IsEnabledSelezionaFrazione = frazioni.Any();
                }
            }
        }

        private void OnFrazioniDiscesaSelectedItem()
        {
            if (this.FrazioniDiscesaSelectedItem != null)
            {
                this.FrazioniDiscesaText = this.FrazioniDiscesaSelectedItem;
                this.FrazioniDiscesa.Clear();
                this.FrazioniDiscesaSelectedItem = null;
                // First match by name; with no match, FrazioneDiDiscesa becomes null.
                this.Sessione.FrazioneDiDiscesa = this.ListaFrazioniDiDiscesa.FirstOrDefault(x => x.Nome == this.FrazioniDiscesaText);
                this.VisibilitaPrimoStep = true;
                this.VisibilitaSecondoStep = true;
            }
        }

        private bool CanControllo()
        {
            return this.IsEnabledSelezione;
        }


        #region Navigation

        public void OnNavigatedFrom(INavigationParameters parameters)
        { }

        /// <summary>
        /// Each visit reloads the session. RecuperaDatiSessione is async void, so this returns
        /// before the load finishes.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            this.RecuperaDatiSessione();
        }

        public async void RecuperaDatiSessione()
        {
            this.Sessione = await this.applicationContext.GetSessioneCorrente();
            // With no current session the labels keep their earlier values.
            if (this.Sessione == null) return;
            this.NomeAzienda = this.Sessione.Azienda.Nome;

            var nomeComuneSalita = this.Sessione.ComuneDiSalita.Nome;
            string nomeFrazioneSalita = this.Sessione.FrazioneDiSalita?.Nome;
            // For example, town Alpha with hamlet Beta gives "Comune Salita: Alpha  - Beta". Town
            // Alpha with no hamlet gives "Comune Salita: Alpha " with a trailing space, and
            // FrazioneDiPartenza becomes empty.
            this.ComuneDiPartenza = "Comune Salita: " + nomeComuneSalita + " " + (string.IsNullOrWhiteSpace(nomeFrazioneSalita) ? "" : " - " + nomeFrazioneSalita);
            this.FrazioneDiPartenza = string.IsNullOrWhiteSpace(nomeFrazioneSalita) ? "" : "Frazione Salita: " + nomeFrazioneSalita;
            // Clears both descent texts so a fresh choice starts from empty search boxes.
            this.ComuniDiscesaText = "";
            this.FrazioniDiscesaText = "";
        }
        #endregion
    }
}
