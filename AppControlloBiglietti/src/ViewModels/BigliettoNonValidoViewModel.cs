/*
 * Fills a compact ticket view from a Biglietto passed through Prism navigation and offers the same
 * two commands as the detail view: Annulla goes back to the root with "controllaBiglietto", and
 * Azioni goes on to "SelezionaMotivazione". OnNavigatedTo sets text properties only. It keeps no
 * *Visible flags and no extra-urban or enriched subscription flags, and it exposes
 * VisualizzaControllore as a plain field. Text properties notify bindings through SetProperty,
 * while Biglietto and the two public fields change without notification.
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
    public class BigliettoNonValidoViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;

        /// <summary>
        /// A public field, not a property, so assigning it in OnNavigatedTo raises no
        /// PropertyChanged.
        /// </summary>
        public bool VisualizzaControllore = false;

        private bool verificaAbbonamento;
        private bool verificaBiglietto;
        private string controllatoDa;
        private string controllatoIl;
        private string esitoControlloControllore;
        private string testoTessera;
        private string titoloTessera;
        private string denominazioneAzienda;
        private string denominazioneTitoloDiViaggio;
        private string motivazioniNonValidoControlloControllore;
        private string testoValido;
        public string EsitoControllore = "";

        /// <summary>
        /// An auto-property with an initializer. It starts as an empty Biglietto so Azioni has an
        /// object to send, and replacing it in OnNavigatedTo does not notify bindings.
        /// </summary>
        public Biglietto Biglietto { get; set; } = new Biglietto();

        public DelegateCommand Azioni { get; private set; }
        public DelegateCommand Annulla { get; private set; }

        public bool VerificaAbbonamento
        {
            get => verificaAbbonamento;
            set
            {
                SetProperty(ref verificaAbbonamento, value);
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

        public string ControllatoDa
        {
            get => controllatoDa;
            set
            {
                SetProperty(ref controllatoDa, value);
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

        public string EsitoControlloControllore
        {
            get => esitoControlloControllore;
            set
            {
                SetProperty(ref esitoControlloControllore, value);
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

        public string MotivazioniNonValidoControlloControllore
        {
            get => motivazioniNonValidoControlloControllore;
            set
            {
                SetProperty(ref motivazioniNonValidoControlloControllore, value);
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

        /// <summary>
        /// Unlike the detail view model, the constructor leaves Biglietto to its initializer.
        /// </summary>
        public BigliettoNonValidoViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;

            Annulla = new DelegateCommand(async () => await OnAnnulla());
            Azioni = new DelegateCommand(async () => await OnAzioni());
        }

        /// <summary>
        /// Pops to the root page carrying "controllaBiglietto" = true, the same return path as the
        /// other ticket screens.
        /// </summary>
        private async Task OnAnnulla()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("controllaBiglietto", true);

            await navigationService.GoBackToRootAsync(parameters);
        }

        /// <summary>
        /// There is no null check here. The ticket sent is whatever Biglietto holds, which is the
        /// empty initial one if no ticket was received.
        /// </summary>
        private async Task OnAzioni()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("biglietto", Biglietto);

            await navigationService.NavigateAsync("SelezionaMotivazione", parameters);
        }

        public void OnNavigatedFrom(INavigationParameters parameters) {}
        /// <summary>
        /// Runs the filling below only when a non-null "biglietto" parameter is present. Otherwise,
        /// all properties keep their previous values.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null && parameters["biglietto"] != null)
            {
                Biglietto = parameters.GetValue<Biglietto>("biglietto");
                // VerificaAbbonamento and VerificaBiglietto are set as exact opposites from
                // IsAbbonamento.
                VerificaAbbonamento = Biglietto.IsAbbonamento;
                VerificaBiglietto = !Biglietto.IsAbbonamento;
                DenominazioneAzienda = Biglietto.DenominazioneAzienda;
                DenominazioneTitoloDiViaggio = Biglietto.DenominazioneTitoloDiViaggio;
                TitoloTessera = "Tessera n. ";

                // Depends only on the outcome being non-null. It can therefore be true even when
                // Controllore is blank and the block below is skipped.
                VisualizzaControllore = Biglietto.EsitoControlloControllore != null;
                // The controller name, outcome and reasons are filled together, and only when a
                // non-blank name and a non-null outcome are both present. ControllatoIl is never
                // filled on this screen.
                if (!string.IsNullOrWhiteSpace(Biglietto.Controllore) && Biglietto.EsitoControlloControllore != null)
                {
                    ControllatoDa = Biglietto.Controllore;
                    // Uses upper-case labels, unlike the mixed-case "Valido"/"Non Valido" on the
                    // detail screen. Every outcome that is not Valido reads "NON VALIDO".
                    EsitoControlloControllore = Biglietto.EsitoControlloControllore == Shared.Controllo.EsitoControllo.Valido ? "VALIDO" : "NON VALIDO";
                    MotivazioniNonValidoControlloControllore = Biglietto.MotivazioniNonValidoControlloControllore.ToMessage();

                }

                // A valid ticket leaves TestoValido unset (null on a fresh instance).
                if (!Biglietto.BigliettoValido)
                {
                    TestoValido = Biglietto.Motivazione;
                }

                // Only a positive card number is shown. Zero leaves TestoTessera untouched, while
                // TitoloTessera is still set above.
                if (Biglietto.NumeroTessera > 0)
                {
                    TestoTessera = Biglietto.NumeroTessera.ToString();
                }
            }
        }
    }
}
