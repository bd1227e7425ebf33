/*
 * Backs a screen that shows the details of a Biglietto received through Prism navigation and
 * offers two commands. OnNavigatedTo does all the filling, so every display property keeps its
 * default (false or null) until a ticket arrives under the key "biglietto". Annulla returns to the
 * root page with the flag "controllaBiglietto" set. Azioni forwards the same ticket to the
 * "SelezionaMotivazione" page. Every setter goes through SetProperty, which raises PropertyChanged
 * only when the new value differs from the stored one.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Extensions;
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace AppControlloBiglietti.ViewModels
{
    /// <summary>
    /// Implements INavigationAware, so Prism calls OnNavigatedTo when the page is entered and
    /// OnNavigatedFrom when it is left.
    /// </summary>
    public class BigliettoNonValidoDataViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private readonly INavigationService navigationService;

        private IApplicationContext applicationContext;
        private Biglietto biglietto;
        /// <summary>
        /// OnNavigatedTo derives the four Verifica flags from IsAbbonamento and CorseAbbonamento.
        /// Once a ticket is loaded, VerificaAbbonamento and VerificaBiglietto are always opposite.
        /// </summary>
        private bool verificaAbbonamento;
        private bool verificaAbbonamentoExtraUrbano;
        private bool verificaAbbonamentoArricchito;
        private bool verificaBiglietto;
        private string testoValido;
        private string testoTessera;
        private string titoloTessera;

        /// <summary>
        /// Each *Visible flag stays false unless the ticket carries both a non-blank Controllore
        /// and a non-null EsitoControlloControllore.
        /// </summary>
        private bool controllatoDaVisible;
        private string controllatoDa;
        private bool controllatoIlVisible;
        private string controllatoIl;
        private bool esitoControlloVisible;
        private string esitoControlloControllore;
        private string motivazioniNonValidoControlloControllore;
        private string denominazioneAzienda;
        private string denominazioneTitoloDiViaggio;

        public DelegateCommand Azioni { get; private set; }
        public DelegateCommand Annulla { get; private set; }

        public Biglietto Biglietto
        {
            get => biglietto;
            set
            {
                SetProperty(ref biglietto, value);
            }
        }

        public bool VerificaAbbonamento
        {
            get => verificaAbbonamento;
            set
            {
                SetProperty(ref verificaAbbonamento, value);
            }
        }

        public bool VerificaAbbonamentoExtraUrbano
        {
            get => verificaAbbonamentoExtraUrbano;
            set
            {
                SetProperty(ref verificaAbbonamentoExtraUrbano, value);
            }
        }
        public bool VerificaAbbonamentoArricchito
        {
            get => verificaAbbonamentoArricchito;
            set
            {
                SetProperty(ref verificaAbbonamentoArricchito, value);
            }
        }
        public bool VerificaBiglietto
        {
            get => verificaBiglietto;
            set
            {
                SetProperty(ref verificaBiglietto, value);
            }
        }

        public string TestoValido
        {
            get => testoValido;
            set
            {
                SetProperty(ref testoValido, value);
            }
        }

        public string TestoTessera
        {
            get => testoTessera;
            set
            {
                SetProperty(ref testoTessera, value);
            }
        }

        public string TitoloTessera
        {
            get => titoloTessera;
            set
            {
                SetProperty(ref titoloTessera, value);
            }
        }

        public bool ControllatoDaVisible
        {
            get => controllatoDaVisible;
            set
            {
                SetProperty(ref controllatoDaVisible, value);
            }
        }

        public string ControllatoDa
        {
            get => controllatoDa;
            set
            {
                SetProperty(ref controllatoDa, value);
            }
        }

        public bool ControllatoIlVisible
        {
            get => controllatoIlVisible;
            set
            {
                SetProperty(ref controllatoIlVisible, value);
            }
        }

        public string ControllatoIl
        {
            get => controllatoIl;
            set
            {
                SetProperty(ref controllatoIl, value);
            }
        }

        public bool EsitoControlloVisible
        {
            get => esitoControlloVisible;
            set
            {
                SetProperty(ref esitoControlloVisible, value);
            }
        }

        public string EsitoControlloControllore
        {
            get => esitoControlloControllore;
            set
            {
                SetProperty(ref esitoControlloControllore, value);
            }
        }

        public string MotivazioniNonValidoControlloControllore
        {
            get => motivazioniNonValidoControlloControllore;
            set
            {
                SetProperty(ref motivazioniNonValidoControlloControllore, value);
            }
        }

        public string DenominazioneAzienda
        {
            get { return denominazioneAzienda; }
            set { SetProperty(ref denominazioneAzienda, value); }
        }
        public string DenominazioneTitoloDiViaggio
        {
            get { return denominazioneTitoloDiViaggio; }
            set { SetProperty(ref denominazioneTitoloDiViaggio, value); }
        }

        /// <summary>
        /// Prism supplies both services. The commands wrap async methods, so executing a
        /// DelegateCommand returns before the navigation it starts has finished.
        /// </summary>
        public BigliettoNonValidoDataViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;

            Annulla = new DelegateCommand(async () => await OnAnnulla());
            Azioni = new DelegateCommand(async () => await OnAzioni());

            // Gives bindings and Azioni a non-null ticket before OnNavigatedTo replaces it with
            // the one received.
            Biglietto = new Biglietto();
        }

        /// <summary>
        /// Pops to the root page of the navigation stack, passing "controllaBiglietto" = true so
        /// the root page receives that flag in its navigation parameters.
        /// </summary>
        private async Task OnAnnulla()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("controllaBiglietto", true);

            await navigationService.GoBackToRootAsync(parameters);
        }

        /// <summary>
        /// Forwards the current ticket unchanged. The null check makes the command do nothing if
        /// Biglietto has been set to null.
        /// </summary>
        private async Task OnAzioni()
        {
            if (Biglietto != null)
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("biglietto", Biglietto);

                await navigationService.NavigateAsync("SelezionaMotivazione", parameters);
            }
        }

        /// <summary>
        /// Fills the display properties only when a non-null value is present under "biglietto".
        /// Without one, every property keeps whatever it held before.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null && parameters["biglietto"] != null)
            {
                // After this assignment the field biglietto and the property Biglietto refer to
                // the same object, because the setter stores the value into the field. The code
                // below uses both names interchangeably.
                Biglietto = parameters.GetValue<Biglietto>("biglietto");
                VerificaAbbonamento = Biglietto.IsAbbonamento;
                VerificaBiglietto = !Biglietto.IsAbbonamento;
                // CorseAbbonamento selects the two subscription variants. A count of 3 sets both
                // ExtraUrbano and Arricchito; 0 sets only Arricchito (not negative, but not
                // positive); -1 sets neither. A ticket that is not a subscription gets both false,
                // whatever its count.
                VerificaAbbonamentoExtraUrbano = Biglietto.IsAbbonamento && biglietto.CorseAbbonamento > 0;
                VerificaAbbonamentoArricchito = biglietto.IsAbbonamento && !(biglietto.CorseAbbonamento < 0);
                DenominazioneAzienda = biglietto.DenominazioneAzienda;
                DenominazioneTitoloDiViaggio = biglietto.DenominazioneTitoloDiViaggio;

                // The label is set on every fill, but the number beside it only when NumeroTessera
                // is positive. A zero or negative number leaves TestoTessera as it was (null on a
                // fresh instance).
                TitoloTessera = "Tessera n. ";
                if (Biglietto.NumeroTessera > 0)
                {
                    TestoTessera = Biglietto.NumeroTessera.ToString();
                }

                // All three visibility flags turn on together, and only when the controller name
                // and the outcome are both present. A name without an outcome, or an outcome
                // without a name, shows none of them.
                if (!string.IsNullOrWhiteSpace(Biglietto.Controllore) && biglietto.EsitoControlloControllore != null)
                {
                    ControllatoDaVisible = true;
                    EsitoControlloVisible = true;
                    ControllatoIlVisible = true;
                    // ControllatoIl is copied exactly as stored on the ticket, with no parsing or
                    // reformatting.
                    ControllatoIl = Biglietto.ControllatoIl;
                    ControllatoDa = biglietto.Controllore;
                    // Any outcome other than Valido is shown as "Non Valido", including values other
                    // than the negative one.
                    EsitoControlloControllore = biglietto.EsitoControlloControllore == Shared.Controllo.EsitoControllo.Valido ? "Valido" : "Non Valido";
                    MotivazioniNonValidoControlloControllore = biglietto.MotivazioniNonValidoControlloControllore.ToMessage();
                }

                // The reason text is filled only when BigliettoValido is false. For a valid
                // ticket, TestoValido keeps its previous value.
                if (!Biglietto.BigliettoValido)
                {
                    TestoValido = Biglietto.Motivazione;
                }
            }
        }

        /// <summary>
        /// Nothing is saved or released when leaving this page.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters) { }
    }
}
