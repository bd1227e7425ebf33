/*
 * Lets the user pick exactly one reason why a checked ticket is not valid, then saves that ticket.
 * Each reason has a bool flag and a toggle command. Selecting a reason clears every other flag,
 * writes a display text and a MotivazioniNonValido code into Biglietto, and sets Validazione,
 * which alone enables CommandConferma. Biglietto starts empty and is replaced by the object passed
 * under the "biglietto" navigation key. Confirming stamps the check time, marks the ticket not
 * valid, updates the day's report, adds the ticket to the session and navigates to
 * ControlloSalvato.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace AppControlloBiglietti.ViewModels
{
    public class SelezionaMotivazioneViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService navigationService;
        /// <summary>
        /// Supplies the current time, the report and the session storage that OnConferma uses.
        /// </summary>
        private IApplicationContext applicationContext;
        public SelezionaMotivazioneViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            // A new empty Biglietto keeps the property non-null before OnNavigatedTo runs; it is
            // replaced there when a "biglietto" parameter is passed.
            Biglietto = new Biglietto();
            CommandDataEOraNonValida = new DelegateCommand(OnDataEOraNonValida);
            CommandPercorsoNonValido = new DelegateCommand(OnPercorsoNonValido);
            CommandTesseraNonValida = new DelegateCommand(OnTesseraNonValida);
            CommandUtilizzato = new DelegateCommand(OnUtilizzato);
            CommandContraffatto = new DelegateCommand(OnContraffatto);
            CommandAltro = new DelegateCommand(OnAltro);
            CommandAccettatoABordo = new DelegateCommand(OnAccettatoABordo);
            CommandAziendaNonValida = new DelegateCommand(OnAziendaNonValida);
            // The async lambda lets the void Execute start OnConferma. ObservesCanExecute makes
            // Prism re-query CanExecute each time Validazione raises PropertyChanged, so the
            // confirm button follows the reason toggles; CanSubmit and the observed property both
            // yield Validazione.
            CommandConferma = new DelegateCommand(async () => await OnConferma(), CanSubmit).ObservesCanExecute(() => Validazione);
            CommandAbbonamentoNonValido = new DelegateCommand(OnAbbonamentoNonValido);
            CommandAbbonamentoEsaurito = new DelegateCommand(OnAbbonamentoEsaurito);
        }

        #region Prperty
        /// <summary>
        /// One flag per reason. Each handler that turns its own flag on clears the other nine, so
        /// at most one is true as long as the flags change only through the commands.
        /// </summary>
        private bool dataEOraNonValida;
        private bool percorsoNonValido;
        private bool tesseraNonValida;
        private bool utilizzato;
        private bool contraffatto;
        private bool altro;
        private bool accettatoABordo;
        private bool aziendaNonValida;
        /// <summary>
        /// True exactly when one reason is selected, provided the flags change only through the
        /// commands; it is the sole condition for CommandConferma.
        /// </summary>
        private bool validazione;
        private bool abbonamentoNonValido;
        private bool abbonamentoEsaurito;
        /// <summary>
        /// The handlers write Motivazione through the property and Validita through this field;
        /// both reach the same object.
        /// </summary>
        private Biglietto biglietto;

        #endregion
        #region Comands
        public DelegateCommand CommandDataEOraNonValida { get; private set; }
        public DelegateCommand CommandPercorsoNonValido { get; private set; }
        public DelegateCommand CommandTesseraNonValida { get; private set; }
        public DelegateCommand CommandUtilizzato { get; private set; }
        public DelegateCommand CommandContraffatto { get; private set; }
        public DelegateCommand CommandAccettatoABordo { get; private set; }
        public DelegateCommand CommandAziendaNonValida { get; private set; }
        public DelegateCommand CommandAltro { get; private set; }
        public DelegateCommand CommandConferma { get; private set; }
        public DelegateCommand CommandAbbonamentoNonValido { get; private set; }
        public DelegateCommand CommandAbbonamentoEsaurito { get; private set; }

        public bool DataEOraNonValida
        {
            get { return dataEOraNonValida; }
            set { SetProperty(ref dataEOraNonValida, value); }
        }

        public bool PercorsoNonValido
        {
            get { return percorsoNonValido; }
            set { SetProperty(ref percorsoNonValido, value); }
        }

        public bool TesseraNonValida
        {
            get { return tesseraNonValida; }
            set { SetProperty(ref tesseraNonValida, value); }
        }

        public bool Utilizzato
        {
            get { return utilizzato; }
            set { SetProperty(ref utilizzato, value); }
        }

        public bool Contraffatto
        {
            get { return contraffatto; }
            set { SetProperty(ref contraffatto, value); }
        }

        public bool Altro
        {
            get { return altro; }
            set { SetProperty(ref altro, value); }
        }


        public bool AccettatoABordo
        {
            get { return accettatoABordo; }
            set { SetProperty(ref accettatoABordo, value); }
        }

        public bool AziendaNonValida
        {
            get { return aziendaNonValida; }
            set { SetProperty(ref aziendaNonValida, value); }
        }

        public bool Validazione
        {
            get { return validazione; }
            set { SetProperty(ref validazione, value); }
        }

        public bool AbbonamentoNonValido
        {
            get { return abbonamentoNonValido; }
            set { SetProperty(ref abbonamentoNonValido, value); }
        }

        public bool AbbonamentoEsaurito
        {
            get { return abbonamentoEsaurito; }
            set { SetProperty(ref abbonamentoEsaurito, value); }
        }

        public Biglietto Biglietto
        {
            get { return biglietto; }
            set { SetProperty(ref biglietto, value); }
        }
        #endregion

        /// <summary>
        /// Confirmation is allowed only while a reason is selected.
        /// </summary>
        private bool CanSubmit()
        {
            return this.Validazione;
        }
        /// <summary>
        /// Runs only while a reason is selected, so Motivazione and Validita are already set. The
        /// check time is stamped first because the report call uses its Date part. BigliettoValido
        /// false and outcome NonValido are set the same way whatever the reason.
        /// </summary>
        private async Task OnConferma()
        {
            NavigationParameters parameters = new NavigationParameters();
            Biglietto.DataControlloBiglietto = applicationContext.GetNowRomeTime();
            biglietto.BigliettoValido = false;
            Biglietto.EsitoControlloControllore = Shared.Controllo.EsitoControllo.NonValido; 
            
            // Only the date part is passed: a check at 14:35 gives a Rapporto whose Data is 00:00
            // on that day. This call is awaited before the ticket is added to the session.
            await applicationContext.CreaOAggiornaRapportino(new Rapporto { Data = Biglietto.DataControlloBiglietto.Date });
            await applicationContext.AggiungiBigliettoASessione(Biglietto);
            // The title embeds Environment.NewLine, which splits the message across two lines.
            parameters.Add("titolo", $"Controllo salvato {Environment.NewLine} correttamente");
            await navigationService.NavigateAsync("ControlloSalvato", parameters);
        }

        /// <summary>
        /// Every reason handler follows this pattern. It flips its flag, copies the new value into
        /// Validazione and, only when the flag became true, clears the other nine through their
        /// setters; those setters don't run the other handlers, so Validazione is left alone.
        /// Example: with Contraffatto on, tapping here gives AziendaNonValida true, Contraffatto
        /// false and Validazione true. Tapping again gives all flags false and Validazione false.
        /// Motivazione and Validita keep "Azienda Non Valida", but Conferma is disabled until a
        /// reason is picked again, and that choice overwrites them.
        /// </summary>
        private void OnAziendaNonValida()
        {
            AziendaNonValida = !AziendaNonValida;
            this.Validazione = AziendaNonValida;
            if (AziendaNonValida)
            {
                Contraffatto = false;
                Utilizzato = false;
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                Altro = false;
                AccettatoABordo = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Azienda Non Valida";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.AziendaNonValida;
            }
        }
        /// <summary>
        /// Like every other reason, this one ends with BigliettoValido false and outcome NonValido,
        /// because OnConferma sets those for all of them.
        /// </summary>
        private void OnAccettatoABordo()
        {
            AccettatoABordo = !AccettatoABordo;
            this.Validazione = AccettatoABordo;
            if (AccettatoABordo)
            {
                Contraffatto = false;
                Utilizzato = false;
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                Altro = false;
                AziendaNonValida = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Accettato A Bordo";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.AccettatoABordo;
            }
        }
        /// <summary>
        /// Only the fixed text "Altro" is stored; this view model takes no free text for it.
        /// </summary>
        private void OnAltro()
        {
            Altro = !Altro;
            this.Validazione = Altro;
            if (Altro)
            {
                Contraffatto = false;
                Utilizzato = false;
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Altro";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.Altro;
            }
        }

        private void OnContraffatto()
        {
            Contraffatto = !Contraffatto;
            this.Validazione = Contraffatto;
            if (Contraffatto)
            {
                Utilizzato = false;
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                Altro = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Contraffatto";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.BigliettoContraffato;
            }
        }

        private void OnUtilizzato()
        {
            Utilizzato = !Utilizzato;
            this.Validazione = Utilizzato;
            if (Utilizzato)
            {
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                Contraffatto = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                Altro = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Utilizzato";
                // The display text says "Utilizzato" but the stored code is BigliettoGiaUtilizzato; both are
                // used as they stand.
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.BigliettoGiaUtilizzato;
            }
        }

        private void OnTesseraNonValida()
        {
            TesseraNonValida = !TesseraNonValida;
            this.Validazione = TesseraNonValida;
            if (TesseraNonValida)
            {
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                Utilizzato = false;
                Contraffatto = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                Altro = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Tessera non valida";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.TesseraNonValida;
            }
        }

        private void OnPercorsoNonValido()
        {
            PercorsoNonValido = !PercorsoNonValido;
            this.Validazione = PercorsoNonValido;
            if (PercorsoNonValido)
            {
                DataEOraNonValida = false;
                TesseraNonValida = false;
                Utilizzato = false;
                Contraffatto = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                Altro = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Percorso non valido";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.PercorsoNonValido;
            }
        }

        private void OnDataEOraNonValida()
        {
            DataEOraNonValida = !DataEOraNonValida;
            this.Validazione = DataEOraNonValida;
            if (DataEOraNonValida)
            {
                // Inside this branch DataEOraNonValida is true, so each !DataEOraNonValida is
                // false. These five flags are therefore cleared just like the four assigned false
                // below.
                PercorsoNonValido = !DataEOraNonValida;
                TesseraNonValida = !DataEOraNonValida;
                Utilizzato = !DataEOraNonValida;
                Contraffatto = !DataEOraNonValida;
                Altro = !DataEOraNonValida;
                AziendaNonValida = false;
                AccettatoABordo = false;
                AbbonamentoNonValido = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Data e ora non valida";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.DataOraNonValida;
            }
        }

        /// <summary>
        /// The text "Abbonamento segnalato" is paired with the code AbbonamentoNonValido; both are
        /// stored as they stand.
        /// </summary>
        private void OnAbbonamentoNonValido()
        {
            AbbonamentoNonValido = !AbbonamentoNonValido;
            this.Validazione = AbbonamentoNonValido;
            if (AbbonamentoNonValido)
            {
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                Utilizzato = false;
                Contraffatto = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                Altro = false;
                AbbonamentoEsaurito = false;
                Biglietto.Motivazione = "Abbonamento segnalato";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.AbbonamentoNonValido;
            }
        }

        /// <summary>
        /// Pairs the text about finished rides with the code CorseTerminate. This flag and
        /// AbbonamentoNonValido are separate, so picking one clears the other.
        /// </summary>
        private void OnAbbonamentoEsaurito()
        {
            AbbonamentoEsaurito = !AbbonamentoEsaurito;
            this.Validazione = AbbonamentoEsaurito;
            if (AbbonamentoEsaurito)
            {
                TesseraNonValida = false;
                PercorsoNonValido = false;
                DataEOraNonValida = false;
                Utilizzato = false;
                Contraffatto = false;
                AccettatoABordo = false;
                AziendaNonValida = false;
                Altro = false;
                AbbonamentoNonValido = false;
                Biglietto.Motivazione = "Abbonamento non valido, corse terminate";
                biglietto.Validita = Shared.Controllo.MotivazioniNonValido.CorseTerminate;
            }
        }

        #region Override
        /// <summary>
        /// Nothing is reset on leaving, so the flags and Validazione keep their values if this same
        /// instance is shown again.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The key is checked first, so a navigation without "biglietto" keeps the current
            // object. With the key, the passed object replaces it and later reason choices write
            // into that object.
            if (parameters != null && parameters["biglietto"] != null)
            {
                Biglietto = parameters.GetValue<Biglietto>("biglietto");
            }
        }
        #endregion
    }
}
