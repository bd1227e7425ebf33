/*
 * Drives the ticket-scanning page. A scanner result bound into Result is checked against the
 * current session through the application context, and the outcome picks the result page to open.
 * The private controllo flag is a gate that lets one scan be processed per activation. InitCommand
 * opens the gate, and both DisappearingCommand and the start of a check close it. A failed
 * navigation to the valid-ticket page reopens it. Analizza mirrors the gate for the view, so
 * scanning pauses while a check runs, and Sessione is reloaded from the application context
 * whenever the page is navigated to or from.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Service;
using AppControlloBiglietti.Shared.AppControlli;
using AppControlloBiglietti.Shared.Controllo;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;

namespace AppControlloBiglietti.ViewModels
{
    public class ControlloBigliettoViewModel : BindableBase, INavigationAware, INavigatedAware
     {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;
        private bool analizza;
        /// <summary>
        /// Gate read at the start of OnControllaQRCode; while false, incoming scan results are
        /// dropped until OnInit or a failed navigation sets it back to true.
        /// </summary>
        private bool controllo;

        public DelegateCommand ControllaQRCode { get; private set; }
        public DelegateCommand Annulla { get; private set; }
        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand DisappearingCommand { get; private set; }

        /// <summary>
        /// Filled by the scanner binding before ControllaQRCode runs; a null Result or a null Text
        /// is checked as an empty string.
        /// </summary>
        public Result Result { get; set; }

        public bool Analizza
        {
            get { return analizza; }
            set { SetProperty(ref analizza, value); }
        }
        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return (false);
            }
        }

        public SessioneDTO Sessione { get; set; } = new SessioneDTO();

        public ControlloBigliettoViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;

            ControllaQRCode = new DelegateCommand(async () => await OnControllaQRCode());
            Annulla = new DelegateCommand(async () => await OnAnnulla());

            // Analysis starts enabled, but controllo stays false until InitCommand runs, so no
            // scan is processed before then.
            Analizza = true;

            InitCommand = new DelegateCommand(OnInit);
            DisappearingCommand = new DelegateCommand(OnDisappearing);
        }

        /// <summary>
        /// Returns to the root page first and only then stops analysis; the controllo gate is left
        /// as it was.
        /// </summary>
        private async Task OnAnnulla()
        {
            await navigationService.GoBackToRootAsync();
            Analizza = false;
        }

        public void OnInit()
        {
            controllo = true;
            Analizza = true;
        }
        public void OnDisappearing()
        {
            controllo = false;
            Analizza = false;
        }

        private async Task OnControllaQRCode()
        {
            if (!controllo)
                return;

            // Both flags are cleared before the await, so scan results that arrive while the check
            // is running are ignored.
            controllo = false;
            Analizza = false;

            var risultato = Result?.Text ?? "";

            var bigliettoControllato = await applicationContext.ControllaQRCode(risultato, Sessione);

            if (bigliettoControllato != null)
            {
                // The returned ticket is stamped with the current session id before it is passed
                // to the result page.
                bigliettoControllato.SessioneId = Sessione.Id;
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("biglietto", bigliettoControllato);

                if (bigliettoControllato.BigliettoValido)
                {
                    // Navigation is marshalled to the main thread and happens only if the current
                    // navigation path still contains ControlloBiglietto, so a check that finishes
                    // after the user has left the page pushes nothing.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (navigationService.GetNavigationUriPath().Contains("ControlloBiglietto"))
                        {
                            var risp = await navigationService.NavigateAsync("BigliettoValido", parameters, false, false);

                            // On failure the gate and analysis are reopened so the next scan is
                            // processed; on success they stay closed until OnInit runs again.
                            if (!risp.Success)
                            {
                                controllo = true;
                                Analizza = true;
                            }
                        }
                    });
                }
                else
                {
                    // A ticket marked NonTrovato and a ticket with any other invalid reason both
                    // open BigliettoNonValidoData with the ticket as parameter.
                    if (bigliettoControllato.Validita == MotivazioniNonValido.NonTrovato)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (navigationService.GetNavigationUriPath().Contains("ControlloBiglietto"))
                                await navigationService.NavigateAsync("BigliettoNonValidoData", parameters);
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (navigationService.GetNavigationUriPath().Contains("ControlloBiglietto"))
                                await navigationService.NavigateAsync("BigliettoNonValidoData", parameters);
                        });
                    }
                }
            }
            else
            {
                // A null result from the check opens BigliettoNonValido without parameters.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (navigationService.GetNavigationUriPath().Contains("ControlloBiglietto"))
                        await navigationService.NavigateAsync("BigliettoNonValido");
                });
            }

        }

        /// <summary>
        /// Leaving the page re-enables analysis and reloads the current session; controllo is not
        /// touched here.
        /// </summary>
        public async void OnNavigatedFrom(INavigationParameters parameters)
        {
            Analizza = true;
            Sessione = await applicationContext.GetSessioneCorrente();
            return;
        }

        /// <summary>
        /// Arriving on the page re-enables analysis and reloads the session that later checks use
        /// and stamp on tickets.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            Analizza = true;
            Sessione = await applicationContext.GetSessioneCorrente();
            return;
        }
    }
}
