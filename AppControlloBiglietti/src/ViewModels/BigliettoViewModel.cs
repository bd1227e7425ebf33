/*
 * Prism view model for the screen where a user starts or resumes a ticket-checking session by
 * choosing a company, a start date, a boarding town and a hamlet. The constructor wires the
 * commands and starts loading companies in the background. OnNavigatedTo, which OnInit also calls,
 * reads the current session and user from IApplicationContext, rolls over or creates sessions,
 * sends a "Termina" message and lets ScegliSchermata pick the visible step. The search commands
 * fill name lists from text of three or more characters, and the selection commands map a picked
 * name back to its object in Sessione. Every handler shares the step flags that decide which panel
 * the view shows.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using AppControlloBiglietti.Shared.AppControlli;
using Xamarin.Forms;

namespace AppControlloBiglietti.ViewModels
{
    public class BigliettoViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;
        private bool attesa = false;
        private string controlloInCorso;
        private Utente utente;
        private DateTime dataIniziale;
        private DateTime dataSelezionata;
        private ObservableCollection<Azienda> aziende;
        private Azienda aziendaSelezionata;
        private bool enableData;
        private bool primoStep;
        private bool stepFrazione;
        private bool stepComune;
        private bool stepBottoneControllo;
        private bool isEnabledSelezionaFrazione;
        private bool isEnabledSelezionaAzienda;
        private bool isEnabled;
        private bool isEnabledConferma;
        private bool isEnabledSecondaSelezione;
        private string comuniSalitaText;
        private string frazioniSalitaText;
        private string title;
        /// <summary>
        /// The string collections hold only the names offered as suggestions, while the typed lists
        /// hold the objects from the last query; selection handlers match a picked name back to the
        /// first object with the same Nome.
        /// </summary>
        private ObservableCollection<string> comuniSalita;
        private ObservableCollection<Comune> comuniDiSalita;
        private ObservableCollection<string> frazioniSalita;
        private ObservableCollection<Frazione> frazioniDiSalita;
        private string comuniSalitaSelectedItem;
        private string frazioniSalitaSelectedItem;
        /// <summary>
        /// Assigned once in the constructor and never restarted, so companies are loaded only once
        /// for each instance of this view model.
        /// </summary>
        private readonly Task caricamentoAziende;

        public DelegateCommand ConfermaCommand { get; private set; }
        public DelegateCommand IniziaControlloCommand { get; private set; }
        public DelegateCommand ComuniSalitaSerchCommand { get; private set; }
        public DelegateCommand ComuniSalitaSelectedCommand { get; private set; }
        public DelegateCommand FrazioniSalitaSerchCommand { get; private set; }
        public DelegateCommand FrazioniSalitaSelectedCommand { get; private set; }
        public DelegateCommand AnnullaCommand { get; private set; }
        public DelegateCommand AutocompleteUnfocusedCommand { get; private set; }
        public DelegateCommand InitCommand { get; private set; }
        public bool Attesa { get => attesa; set => SetProperty(ref attesa, value); }

        /// <summary>
        /// Computed on every read and never raised through SetProperty, so the view sees the
        /// version only when it first binds.
        /// </summary>
        public string Versione { get => ("Versione:  " + applicationContext.GetVersion()) ; }
        public string ControlloInCorso { get => controlloInCorso; set => SetProperty(ref controlloInCorso, value); }
        public Utente Utente { get => utente; set => SetProperty(ref utente, value); }
        public DateTime DataIniziale { get => dataIniziale; set => SetProperty(ref dataIniziale, value); }
        public DateTime DataSelezionata { get => dataSelezionata; set => SetProperty(ref dataSelezionata, value); }
        public ObservableCollection<Azienda> Aziende { get => aziende; set => SetProperty(ref aziende, value); }
        /// <summary>
        /// Any assignment, even null, turns IsEnabled on, which through ObservesCanExecute enables
        /// IniziaControlloCommand.
        /// </summary>
        public Azienda AziendaSelezionata
        {
            get => aziendaSelezionata;
            set
            {
                IsEnabled = true;
                SetProperty(ref aziendaSelezionata, value);
            }
        }

        public bool EnableData
        {
            get
            {

                return enableData;
            }
            set => SetProperty(ref enableData, value);
        }
        public bool VisibilitaPrimoStep { get => primoStep; set => SetProperty(ref primoStep, value); }
        public bool StepFrazione { get => stepFrazione; set => SetProperty(ref stepFrazione, value); }
        public bool StepComune { get => stepComune; set => SetProperty(ref stepComune, value); }
        public bool StepBottoneControllo { get => stepBottoneControllo; set => SetProperty(ref stepBottoneControllo, value); }
        public bool IsEnabledSelezionaFrazione { get => isEnabledSelezionaFrazione; set => SetProperty(ref isEnabledSelezionaFrazione, value); }
        public bool IsEnabledSelezionaAzienda { get => isEnabledSelezionaAzienda; set => SetProperty(ref isEnabledSelezionaAzienda, value); }
        public bool IsEnabled { get => isEnabled; set => SetProperty(ref isEnabled, value); }
        public bool IsEnabledConferma { get => isEnabledConferma; set => SetProperty(ref isEnabledConferma, value); }
        public bool IsEnabledSecondaSelezione { get => isEnabledSecondaSelezione; set => SetProperty(ref isEnabledSecondaSelezione, value); }
        public string ComuniSalitaText { get => comuniSalitaText; set => SetProperty(ref comuniSalitaText, value); }
        public string FrazioniSalitaText { get => frazioniSalitaText; set => SetProperty(ref frazioniSalitaText, value); }
        public string Title { get => title; set => SetProperty(ref title, value); }
        public ObservableCollection<string> ComuniSalita { get => comuniSalita; set => SetProperty(ref comuniSalita, value); }
        public ObservableCollection<Comune> ListaComuniDiSalita { get => comuniDiSalita; set => SetProperty(ref comuniDiSalita, value); }
        public ObservableCollection<string> FrazioniSalita { get => frazioniSalita; set => SetProperty(ref frazioniSalita, value); }
        public ObservableCollection<Frazione> ListaFrazioniDiSalita { get => frazioniDiSalita; set => SetProperty(ref frazioniDiSalita, value); }

        /// <summary>
        /// Setting a town enables the town search command and empties the suggestion list;
        /// ScegliSchermata relies on this when it restores a saved town.
        /// </summary>
        public string ComuniSalitaSelectedItem
        {
            get => comuniSalitaSelectedItem;
            set
            {
                IsEnabledSecondaSelezione = true;
                SetProperty(ref comuniSalitaSelectedItem, value);
                ComuniSalita.Clear();

                foreach (string c in ComuniSalita)
                {
                    ComuniSalita.Remove(c);
                }
            }
        }

        public string FrazioniSalitaSelectedItem { get => frazioniSalitaSelectedItem; set => SetProperty(ref frazioniSalitaSelectedItem, value); }
        /// <summary>
        /// Starts as an empty DTO so handlers can write to it before OnNavigatedTo replaces it with
        /// the stored session.
        /// </summary>
        public SessioneDTO Sessione { get; set; } = new SessioneDTO();

        public BigliettoViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            // Keeps the busy indicator on until OnNavigatedTo reaches its end.
            Attesa = true;
            
            Utente = applicationContext.GetUtenteCollegato();
            AnnullaCommand = new DelegateCommand(OnAnnulla);

            // The can-execute check runs again each time IsEnabledConferma changes.
            ConfermaCommand = new DelegateCommand(async () => await OnConferma(), CanInizioConferma).ObservesCanExecute(() => IsEnabledConferma);

            Title = "Controllo Titolo di Viaggio";

            ComuniSalitaSerchCommand = new DelegateCommand(async () => await OnCercaComuneSalita(), CanInizioSecondoControllo).ObservesCanExecute(() => IsEnabledSecondaSelezione);
            FrazioniSalitaSerchCommand = new DelegateCommand(async () => await OnCercaFrazioneSalita());
            // Start is enabled as soon as IsEnabled turns on, which happens when a company is
            // assigned or OnInit runs.
            IniziaControlloCommand = new DelegateCommand(OnIniziaControllo, CanInizioControllo).ObservesCanExecute(() => IsEnabled);
            ComuniSalitaSelectedCommand = new DelegateCommand(async () => await OnComuniSalitaSelectedItem());
            FrazioniSalitaSelectedCommand = new DelegateCommand(OnFrazioniSalitaSelectedItem);
            ListaComuniDiSalita = new ObservableCollection<Comune>();
            ComuniSalita = new ObservableCollection<string>();
            ListaFrazioniDiSalita = new ObservableCollection<Frazione>();
            FrazioniSalita = new ObservableCollection<string>();
            // A "ChangePage" message whose argument is "Biglietto" sends navigation back to the
            // root page; any other argument is ignored.
            MessagingCenter.Subscribe<string, string>(this, "ChangePage", async (sender, arg) =>
            {
                if (arg == "Biglietto")
                {
                    await navigationService.GoBackToRootAsync(); 
                }
            });
            InitCommand = new DelegateCommand(OnInit);
            // Loading runs in the background, so the constructor returns before Aziende is set;
            // ScegliSchermata awaits it before restoring the session's company.
            caricamentoAziende = Task.Run(async () => await CaricaDati());
        }

        /// <summary>
        /// Recomputes IsEnabledConferma from the session's town name: a null session, town or name
        /// yields null, and null &gt; 0 is false, while a four-letter name gives true. The returned
        /// value is IsEnabled, not the flag just set.
        /// </summary>
        private bool CanInizioConferma()
        {
            IsEnabledConferma = Sessione?.ComuneDiSalita?.Nome?.Length > 0;
            return IsEnabled;
        }

        /// <summary>
        /// Goes back to the first step and shows the start button again; the session and its stored
        /// town are left as they are.
        /// </summary>
        private void OnAnnulla()
        {
            VisibilitaPrimoStep = true;
            StepComune = false;
            StepFrazione = false;
            StepBottoneControllo = true;
        }

        /// <summary>
        /// The hamlet is found by name in the last query result; with no match FrazioneDiSalita
        /// becomes null, and with duplicate names the first is taken. Both step flags stay on, so
        /// town and hamlet remain visible.
        /// </summary>
        private void OnFrazioniSalitaSelectedItem()
        {
            if (FrazioniSalitaSelectedItem != null)
            {
                FrazioniSalitaText = FrazioniSalitaSelectedItem;
                FrazioniSalitaSelectedItem = null;
                FrazioniSalita.Clear();
                Sessione.FrazioneDiSalita = ListaFrazioniDiSalita.FirstOrDefault(x => x.Nome == FrazioniSalitaText);
                StepComune = true;
                StepFrazione = true;
                VisibilitaPrimoStep = false;
                StepBottoneControllo = false;
            }
        }

        /// <summary>
        /// Fewer than three typed characters leave the suggestions empty without a query. The query
        /// needs Sessione.ComuneDiSalita to be set, because its Id filters the hamlets.
        /// </summary>
        private async Task OnCercaFrazioneSalita()
        {
            FrazioniSalita.Clear();
            if (!string.IsNullOrEmpty(FrazioniSalitaText) && FrazioniSalitaText.Length >= 3)
            {
                // The new result replaces ListaFrazioniDiSalita, so a later selection is matched
                // against the latest search only.
                ListaFrazioniDiSalita = await applicationContext.GetFrazioniDiSalita(Sessione.ComuneDiSalita.Id, FrazioniSalitaText);
                if (ListaFrazioniDiSalita != null)
                {
                    foreach (var f in ListaFrazioniDiSalita.Select(x => x.Nome))
                    {
                        FrazioniSalita.Add(f);
                    }
                }
            }
        }

        /// <summary>
        /// After storing the town, hamlets are queried with an empty filter only to learn whether
        /// any exist, which decides if the hamlet picker is enabled.
        /// </summary>
        private async Task OnComuniSalitaSelectedItem()
        {
            if (ComuniSalitaSelectedItem != null)
            {
                ComuniSalitaText = ComuniSalitaSelectedItem;
                IsEnabledSecondaSelezione = true;
                IsEnabledConferma = true;
                Sessione.ComuneDiSalita = ListaComuniDiSalita.FirstOrDefault(x => x.Nome == ComuniSalitaText);
                StepFrazione = true;
                StepComune = true;
                VisibilitaPrimoStep = false;
                StepBottoneControllo = false;
                var frazioni = await applicationContext.GetFrazioniDiSalita(Sessione.ComuneDiSalita.Id, "");
                IsEnabledSelezionaFrazione = frazioni.Any();
                IsEnabledConferma = true;
            }
        }

        /// <summary>
        /// Fewer than three characters skip the query; the suggestions are already cleared and the
        /// hamlet panel is made visible.
        /// </summary>
        private async Task OnCercaComuneSalita()
        {
            ComuniSalita.Clear();
            if (!string.IsNullOrEmpty(ComuniSalitaText) && ComuniSalitaText.Length >= 3)
            {
                ListaComuniDiSalita = await applicationContext.GetComuniDiSalita(ComuniSalitaText);
                if (ListaComuniDiSalita != null)
                {
                    foreach (var c in ListaComuniDiSalita.Select(x => x.Nome))
                    {
                        ComuniSalita.Add(c);
                    }
                }
            } else
            {
                StepFrazione = true;

            }
        }
        /// <summary>
        /// Resets the view to its first step. The picker range starts fourteen days before today,
        /// so DataIniziale is today minus 14 days. Calling OnNavigatedTo with null reloads the
        /// session without the redirect parameter.
        /// </summary>
        public void OnInit()
        {
            DataSelezionata = DateTime.Today;
            DataIniziale = DateTime.Today.AddDays(-14);
            VisibilitaPrimoStep = true;
            StepBottoneControllo = true;
            StepComune = false;
            StepFrazione = false;
            IsEnabled = true;
            IsEnabledSelezionaFrazione = false;
            OnNavigatedTo(null);
        }

        /// <summary>
        /// Saves the chosen company, user and start, then reloads the session so the stored values
        /// replace the local DTO before the check page opens.
        /// </summary>
        private async Task OnConferma()
        {
            Sessione.SessioneAvviata = true;
            Sessione.Azienda = AziendaSelezionata;
            // Compares the whole DataSelezionata with midnight today, so the current time is used
            // only when the selected value has no time part; otherwise the selected value becomes
            // the start.
            Sessione.Inizio = DataSelezionata == DateTime.Today ? DateTime.Now : dataSelezionata;
            Sessione.UtenteId = Utente.Id;
            await applicationContext.CreaOAggiornaSessione(Sessione);
            Sessione = await applicationContext.GetSessioneCorrente();
            await navigationService.NavigateAsync("ControlloBiglietto");
        }



        /// <summary>
        /// Same save as OnConferma, but the today check uses the date part only, so a selected
        /// value of today at any time starts the session now.
        /// </summary>
        private async void OnIniziaControllo()
        {

            Sessione.SessioneAvviata = true;
            Sessione.Azienda = AziendaSelezionata;
            Sessione.Inizio = dataSelezionata.Date == DateTime.Today ? DateTime.Now : dataSelezionata;
            Sessione.UtenteId = Utente.Id;
            await applicationContext.CreaOAggiornaSessione(Sessione);
            Sessione = await applicationContext.GetSessioneCorrente();
            // An Autista goes straight to ticket checking after saving. Other roles continue to
            // the town and hamlet step.
            if (Utente.Ruolo == RuoliUtenteApp.Autista)
            {
                await navigationService.NavigateAsync("ControlloBiglietto");
            } else
            {
                VisibilitaPrimoStep = false;
                StepBottoneControllo = false;
                // The hamlet picker is enabled when no town is selected yet; otherwise it keeps
                // the value it already had.
                IsEnabledSelezionaFrazione = string.IsNullOrWhiteSpace(comuniSalitaSelectedItem) || IsEnabledSelezionaFrazione;
                StepComune = true;
                StepFrazione = true;
            }
        }

        /// <summary>
        /// Goes to the tabbed page on its Esci tab and returns true without awaiting the
        /// navigation.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            navigationService.NavigateAsync("MainTabbedPage?selectedTab=Esci");
            return true;
        }

        public virtual void OnSoftBackButtonPressed()
        {

        }

        /// <summary>
        /// Runs on a thread pool thread through Task.Run, so these bindable properties change off
        /// the UI thread. It uses the user read in the constructor, and the company picker stays
        /// disabled while loading.
        /// </summary>
        private async Task CaricaDati()
        {

            IsEnabledSelezionaAzienda = false;
            // Assigning the first company also turns IsEnabled on through the AziendaSelezionata
            // setter.
            Aziende = await applicationContext.EstraiAziende(Utente.Id);
            // The first company is preselected. Switching is allowed only for an Autista with
            // more than one company.
            if (Aziende.Count > 0) 
                AziendaSelezionata = Aziende.First();
            
            if(Aziende.Count > 1 && Utente?.Ruolo == RuoliUtenteApp.Autista)
                IsEnabledSelezionaAzienda = true;
            // The start button is shown only once loading has finished, whatever the number of
            // companies.
            StepBottoneControllo = true;
        }

        private bool CanInizioControllo()
        {
            return IsEnabled;
        }

        private bool CanInizioSecondoControllo()
        {
            return IsEnabledSecondaSelezione;
        }

        /// <summary>
        /// Turns the busy indicator on while away, so it shows on return until OnNavigatedTo
        /// finishes.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            Attesa = true;
        }

        /// <summary>
        /// Steps run in a fixed order: read session and user, roll over stale sessions, announce
        /// whether the session can be ended, then resume or begin. Early returns leave Attesa true.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            Attesa = true;
            // The redirect is awaited, but the rest of the method still runs after it.
            if (parameters != null && parameters.ContainsKey("controllaBiglietto"))
            {
                await navigationService.NavigateAsync("ControlloBiglietto");
            }

            Sessione = await applicationContext.GetSessioneCorrente();
            Utente = applicationContext.GetUtenteCollegato();

            // With no logged user the method stops here, before any session change or message.
            if (Utente == null) return;
            // The date can be changed only while the session has no tickets, or always for a
            // Autista.
            EnableData = !Sessione.Biglietti.Any() || utente.Ruolo == RuoliUtenteApp.Autista;

            // An Autista never carries a session over from an earlier day. It is ended and a
            // fresh session starting now replaces it, and the picker shows its start.
            if (utente.Ruolo == RuoliUtenteApp.Autista && Sessione.Inizio.Date != DateTime.Today)
            {
                await applicationContext.TerminaSessione();
                await CreaSessionePerNuovoUtente();
                Sessione = await applicationContext.GetSessioneCorrente();
                DataSelezionata = Sessione.Inizio;
            }

            // For any role, an empty session from an earlier day is kept but its start is moved to
            // now and saved, so a session begun two days ago with no tickets starts again today.
            if (!Sessione.Biglietti.Any() && Sessione.Inizio.Date != DateTime.Today)
            {
                Sessione.Inizio = DateTime.Now;
                await applicationContext.CreaOAggiornaSessione(Sessione);
                DataSelezionata = Sessione.Inizio;
            }

            // A session from an earlier day that already holds tickets sends "Abilita" with
            // "force" and stops, skipping ScegliSchermata.
            if (Sessione != null && Sessione.Inizio != DateTime.MinValue)
            {
                if (Sessione.Inizio.Date != DateTime.Today && Sessione.Biglietti.Any())
                {
                    MessagingCenter.Send<string, string>("Termina", "Abilita", "force");
                    return;
                }
            }

            // Sends "Abilita" when the session holds tickets and "Disabilita" when it holds none,
            // both with the argument "si".
            if (Sessione != null && Sessione.Biglietti.Any())
            {
                MessagingCenter.Send<string, string>("Termina", "Abilita", "si");
            }
            else
            {
                MessagingCenter.Send<string, string>("Termina", "Disabilita", "si");
            }

            // The session belongs to this user, so the saved step is restored; otherwise the
            // stored session is read again and a new one is created when its Id is 0.
            if (Sessione?.UtenteId == Utente?.Id)
            {
                ControlloInCorso = "Continua il controllo";
                await ScegliSchermata();
            }
            else
            {
                Sessione = await applicationContext.GetSessioneCorrente();
                if (Sessione.Id == 0)
                {
                    await CreaSessionePerNuovoUtente();
                    DataSelezionata = Sessione.Inizio;
                }

                ControlloInCorso = "Inizio controllo";
            }

            Attesa = false;
        }

        /// <summary>
        /// Builds and saves a session that starts now for the current user. Sessione stays the
        /// local DTO, so callers that need stored values such as Id must read the session again.
        /// </summary>
        private async Task CreaSessionePerNuovoUtente()
        {
            Sessione = new SessioneDTO();
            Sessione.SessioneAvviata = true;
            Sessione.Inizio = DateTime.Now;
            Sessione.UtenteId = Utente.Id;
            await applicationContext.CreaOAggiornaSessione(Sessione);
        }

        /// <summary>
        /// Restores the screen from the session: a company with a town leads to the town and hamlet
        /// step, and anything else to the first step with cleared texts.
        /// </summary>
        private async Task ScegliSchermata()
        {
            if (Sessione?.Azienda?.Id > 0)
            {
                // Waits for background loading so Aziende is filled before the saved company is
                // looked up.
                await caricamentoAziende;
                // If the saved company is not in the loaded list, the current selection is kept.
                AziendaSelezionata = Aziende.FirstOrDefault(o => o.Id == Sessione.Azienda.Id) ?? AziendaSelezionata;
                DataSelezionata = Sessione.Inizio;

                if (Sessione.ComuneDiSalita.Id > 0)
                {
                    // Both lists are reloaded so that later selections, matched by name, find the
                    // saved town and its hamlets.
                    ListaComuniDiSalita = await applicationContext.GetComuniDiSalita(Sessione.ComuneDiSalita.Nome);
                    ListaFrazioniDiSalita = await applicationContext.GetFrazioniDiSalita(Sessione.ComuneDiSalita.Id, "");

                    ComuniSalitaSelectedItem = Sessione.ComuneDiSalita.Nome;

                    if (!string.IsNullOrWhiteSpace(Sessione.FrazioneDiSalita?.Nome))
                    { FrazioniSalitaSelectedItem = Sessione.FrazioneDiSalita.Nome; }

                    // A null or empty result disables the hamlet picker.
                    var frazioni = await applicationContext.GetFrazioniDiSalita(Sessione.ComuneDiSalita.Id, "");
                    IsEnabledSelezionaFrazione = frazioni != null && frazioni.Any();
                    VisibilitaPrimoStep = false;
                    StepBottoneControllo = false;
                    StepComune = true;
                    StepFrazione = true;
                }
                else
                {
                    // A company without a town returns to the first step with confirmation
                    // disabled.
                    ComuniSalitaText = "";
                    FrazioniSalitaText = "";
                    VisibilitaPrimoStep = true;
                    StepBottoneControllo = true;
                    IsEnabledConferma = false;
                    StepComune = false;
                    StepFrazione = false;
                }
            }
            else
            {
                // No saved company: same reset as a company without a town.
                ComuniSalitaText = "";
                FrazioniSalitaText = "";
                VisibilitaPrimoStep = true;
                StepBottoneControllo = true;
                IsEnabledConferma = false;
                StepComune = false;
                StepFrazione = false;
            }
        }
    }
}
