/*
 * Handles the end-of-control prompt. The yes command decides how the current session is closed,
 * while the no and cancel commands only ask, through MessagingCenter, to switch back to the
 * Biglietto view. Every message uses the string "Termina" as sender and sends either "ChangePage"
 * with the view name or "Disabilita" with "si". OnSi reads the logged user and the current
 * session, then stops at the first case that applies: a missing user or session,
 * SessioneVuotaECancellata returning true, the ControlloreEsterno role, or no boarding
 * municipality. Only the remaining case navigates to SelezionaDiscesa.
 */
using AppControlloBiglietti.Service;
using AppControlloBiglietti.Shared.AppControlli;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AppControlloBiglietti.ViewModels
{
    public class TerminaViewModel : BindableBase
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;

        public DelegateCommand Annulla { get; private set; }
        public DelegateCommand CommandSi { get; private set; }
        public DelegateCommand CommandNo { get; private set; }
        public TerminaViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            Annulla = new DelegateCommand(OnAnnulla);
            CommandSi = new DelegateCommand(async () => await OnSi());
            CommandNo = new DelegateCommand(OnNo);
        }

        private void OnNo()
        {
            // Sends the same message as OnAnnulla; neither touches the session.
            MessagingCenter.Send("Termina", "ChangePage", nameof(Views.Biglietto));
        }

        private async Task OnSi()
        {
            var utente = applicationContext.GetUtenteCollegato();
            var sessione = await applicationContext.GetSessioneCorrente();
            // A missing user, a missing session or a session with Id 0 ends here with no service
            // call. In every branch that sends both messages, the page change goes before
            // Disabilita.
            if (utente == null || sessione == null || sessione.Id == 0)
            {
                MessagingCenter.Send("Termina", "ChangePage", nameof(Views.Biglietto));
                MessagingCenter.Send("Termina", "Disabilita", "si");
                return;
            }

            if (await applicationContext.SessioneVuotaECancellata())
            {
                MessagingCenter.Send("Termina", "ChangePage", nameof(Views.Biglietto));
                MessagingCenter.Send("Termina", "Disabilita", "si");
                return;
            }

            // Users with the ControlloreEsterno role close the session right away and are never asked for the
            // alighting stop.
            if (utente.Ruolo == RuoliUtenteApp.ControlloreEsterno)
            {
                await applicationContext.TerminaSessione();
                MessagingCenter.Send("Termina", "ChangePage", nameof(Views.Biglietto));
                MessagingCenter.Send("Termina", "Disabilita", "si");
                return;
            }

            // The alighting stop is requested only if a boarding municipality was recorded (Id
            // above 0). Otherwise the session is closed at once and the view disabled.
            if (sessione.ComuneDiSalita.Id > 0)
            {
                // This branch neither calls TerminaSessione nor sends any message.
                await navigationService.NavigateAsync(nameof(Views.SelezionaDiscesa));
            }
            else
            {
                await applicationContext.TerminaSessione();
                MessagingCenter.Send("Termina", "ChangePage", nameof(Views.Biglietto));
                MessagingCenter.Send("Termina", "Disabilita", "si");
            }
        }

        private void OnAnnulla()
        {
            MessagingCenter.Send("Termina", "ChangePage", nameof(Views.Biglietto));
        }
    }
}
