/*
 * Shows a ticket with the default verdict text "VALIDO" and records the user's decision on it.
 * OnNavigatedTo first resets the warning and visibility flags, then fills display properties from
 * the Biglietto received under "biglietto". It raises Warining when the ticket was already checked
 * today or when NonObliterato is set. CommandSi and CommandOblitera both stamp the ticket with the
 * Rome time and a Valido outcome, update the report for that day, add the ticket to the session
 * through IApplicationContext, and open "ControlloSalvato" with a confirmation title; they differ
 * only in Obliterato and the title. CommandNo sends the ticket to "SelezionaMotivazione", and
 * Annulla returns to the root with "controllaBiglietto".
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Extensions;
using AppControlloBiglietti.Service;
using AppControlloBiglietti.Shared.Controllo;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace AppControlloBiglietti.ViewModels
{
    public class BigliettoValidoViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;
        private readonly ILocalData localData;

        private Biglietto biglietto;
        /// <summary>
        /// Reset to false at the start of every navigation. It is then set when ControllatoIl is
        /// dated today (Rome time) or when the ticket has NonObliterato.
        /// </summary>
        private bool warining;
        private bool controllatoDaVisible;
        private string controllatoDa;
        private bool controllatoIlVisible;
        private string controllatoIl;
        private bool esitoControlloVisible;
        private string esitoControlloControllore;
        /// <summary>
        /// Becomes true only when the ticket has a positive card number, and it is not reset on
        /// later navigations.
        /// </summary>
        private bool tessera;
        private string testoValido;
        private string testoTessera;
        private string titoloTessera;
        private string titoloValidita;
        private string testoValidita;
        private string sottotestoValidita;
        private string motivazioniNonValidoControlloControllore;
        private bool verificaAbbonamento;
        private bool verificaAbbonamentoExtraUrbano;
        private bool verificaAbbonamentoArricchito;
        private bool verificaBiglietto;
        private string denominazioneAzienda;
        private string denominazioneTitoloDiViaggio;

        public DelegateCommand Annulla { get; private set; }

        public DelegateCommand CommandSi { get; private set; }
        public DelegateCommand CommandNo { get; private set; }
        public DelegateCommand CommandOblitera { get; private set; }

        public Biglietto Biglietto
        {
            get => biglietto;
            set
            {
                SetProperty(ref biglietto, value);
            }
        }

        public bool Warining
        {
            get => warining;
            set
            {
                SetProperty(ref warining, value);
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

        public bool Tessera
        {
            get => tessera;
            set
            {
                SetProperty(ref tessera, value);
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

        public string TitoloValidita
        {
            get => titoloValidita;
            set
            {
                SetProperty(ref titoloValidita, value);
            }
        }

        public string TestoValidita
        {
            get => testoValidita;
            set
            {
                SetProperty(ref testoValidita, value);
            }
        }

        /// <summary>
        /// Computed from TestoValidita on every read. SetProperty on TestoValidita raises
        /// PropertyChanged only for TestoValidita, so a binding to this property is not told when
        /// it changes.
        /// </summary>
        public bool IsTestoValiditaVisible => (!string.IsNullOrEmpty(TestoValidita));

        public string SottoTestoValidita
        {
            get => sottotestoValidita;
            set
            {
                SetProperty(ref sottotestoValidita, value);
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

        public BigliettoValidoViewModel(INavigationService navigationService, IApplicationContext applicationContext, ILocalData localData)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            this.localData = localData;

            // Start values for the screen before any navigation. OnNavigatedTo later sets
            // MotivazioniNonValidoControlloControllore back to null.
            MotivazioniNonValidoControlloControllore = "";
            Biglietto = new Biglietto();

            Annulla = new DelegateCommand(async () => await OnAnnulla());
            CommandSi = new DelegateCommand(async () => await OnSi());
            CommandNo = new DelegateCommand(async () => await OnNo());
            CommandOblitera = new DelegateCommand(async () => await OnOblitera());
        }

        /// <summary>
        /// Records nothing itself; it only forwards the current ticket to "SelezionaMotivazione".
        /// </summary>
        private async Task OnNo()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("biglietto", Biglietto);

            await navigationService.NavigateAsync("SelezionaMotivazione", parameters);
        }

        /// <summary>
        /// The order matters. DataControlloBiglietto is stamped first because the report's Data is
        /// derived from it. Both awaited calls finish before navigation, so an exception from
        /// either stops the method before "ControlloSalvato" opens.
        /// </summary>
        private async Task OnSi()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("titolo", "Validità confermata correttamente");
            // The time comes from GetNowRomeTime, the same source that OnNavigatedTo compares
            // against for the warning.
            Biglietto.DataControlloBiglietto = applicationContext.GetNowRomeTime();
            Biglietto.EsitoControlloControllore = EsitoControllo.Valido;
            Biglietto.Obliterato = false;
            // Data keeps only the calendar day of the stamp. A check at 23:59 and one at 00:01
            // therefore carry two different Data values.
            await applicationContext.CreaOAggiornaRapportino(new Rapporto
            {
                Data = Biglietto.DataControlloBiglietto.Date,
            });
            // The ticket is added only after its outcome and Obliterato flag are set, so the
            // session call sees the final values.
            await applicationContext.AggiungiBigliettoASessione(Biglietto);

            await navigationService.NavigateAsync("ControlloSalvato", parameters);
        }

        /// <summary>
        /// Identical to OnSi except that Obliterato is true and the confirmation title differs.
        /// </summary>
        private async Task OnOblitera()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("titolo", "Obliterato correttamente");
            Biglietto.DataControlloBiglietto = applicationContext.GetNowRomeTime();
            Biglietto.EsitoControlloControllore = EsitoControllo.Valido;
            Biglietto.Obliterato = true;
            await applicationContext.CreaOAggiornaRapportino(new Rapporto
            {
                Data = Biglietto.DataControlloBiglietto.Date,
            });
            await applicationContext.AggiungiBigliettoASessione(Biglietto);

            await navigationService.NavigateAsync("ControlloSalvato", parameters);
        }

        /// <summary>
        /// Returns to the root page with "controllaBiglietto" = true, recording nothing.
        /// </summary>
        private async Task OnAnnulla()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("controllaBiglietto", true);

            await navigationService.GoBackToRootAsync(parameters);
        }

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        /// <summary>
        /// Resets first so that flags from an earlier visit to this instance do not carry over.
        /// TestoTessera, Tessera, ControllatoDa and ControllatoIl are not part of the reset, so
        /// they keep earlier values when the new ticket lacks them.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            Warining = false;
            ControllatoIlVisible = false;
            ControllatoDaVisible = false;
            EsitoControlloVisible = false;
            // Default verdict text, replaced by Motivazione below only when BigliettoValido is
            // false.
            TestoValido = "VALIDO";
            MotivazioniNonValidoControlloControllore = null;

            if (parameters != null && parameters["biglietto"] != null)
            {
                Biglietto = parameters.GetValue<Biglietto>("biglietto");
                VerificaAbbonamento = Biglietto.IsAbbonamento;
                VerificaBiglietto = !Biglietto.IsAbbonamento;
                // CorseAbbonamento 5 sets both subscription variants, 0 sets only Arricchito, and
                // -2 sets neither. A ticket that is not a subscription sets neither.
                VerificaAbbonamentoExtraUrbano = Biglietto.IsAbbonamento && biglietto.CorseAbbonamento > 0;
                VerificaAbbonamentoArricchito = biglietto.IsAbbonamento && !(biglietto.CorseAbbonamento < 0);
                DenominazioneAzienda = biglietto.DenominazioneAzienda;
                DenominazioneTitoloDiViaggio = biglietto.DenominazioneTitoloDiViaggio;

                TitoloTessera = "Tessera n. ";

                // ControllatoIl must match this exact pattern: day/month/four-digit year, the
                // literal word ore, then a 24-hour time. ParseExact with the invariant culture
                // throws FormatException on any other shape, which ends the method before the
                // remaining properties are set.
                string format = "dd/MM/yyyy 'ore' HH:mm";

                // A blank ControllatoIl skips both the parse and the warning check, leaving
                // ControllatoIlVisible false from the reset.
                if (!string.IsNullOrWhiteSpace(biglietto.ControllatoIl))
                {
                    // A previous check dated today raises the warning. Today is Rome's, as are the
                    // check times from GetNowRomeTime.
                    if (DateTime.ParseExact(biglietto.ControllatoIl, format, CultureInfo.InvariantCulture).Date == applicationContext.GetNowRomeTime().Date)
                    {
                        Warining = true;
                    }
                    // The stored string is shown as it is, not the parsed value.
                    ControllatoIl = Biglietto.ControllatoIl;
                    ControllatoIlVisible = true;
                }

                // Both the number and the Tessera flag depend on a positive NumeroTessera.
                if (Biglietto.NumeroTessera > 0)
                {
                    TestoTessera = Biglietto.NumeroTessera.ToString();
                    Tessera = true;
                }

                // Unlike the date above, the name and outcome need both a non-blank Controllore
                // and a non-null outcome. ControllatoIlVisible is decided separately, so a date
                // can show without a name.
                if (!string.IsNullOrWhiteSpace(Biglietto.Controllore) && biglietto.EsitoControlloControllore != null)
                {
                    ControllatoDaVisible = true;
                    EsitoControlloVisible = true;
                    ControllatoDa = biglietto.Controllore;
                    // Uses the same upper-case labels as BigliettoNonValidoViewModel.
                    EsitoControlloControllore = biglietto.EsitoControlloControllore == Shared.Controllo.EsitoControllo.Valido ? "VALIDO" : "NON VALIDO";
                    MotivazioniNonValidoControlloControllore = biglietto.MotivazioniNonValidoControlloControllore.ToMessage();
                }

                if (!Biglietto.BigliettoValido)
                {
                    TestoValido = Biglietto.Motivazione;
                }

                // The second source of the warning. This check only turns Warining on, never off,
                // so a check dated today or NonObliterato is each enough on its own.
                if (Biglietto.NonObliterato)
                {
                    Warining = true;
                }

            }
        }
    }
}
