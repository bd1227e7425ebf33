/*
 * Backs the page shown when sending a report e-mail failed; its single command returns to the root
 * of the navigation stack.
 */
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;

namespace AppControlloBiglietti.ViewModels
{
    public class EmailNonInviataCorrettamenteViewModel : BindableBase
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;

        public DelegateCommand CommandTornaRapportino { get; private set; }

        public EmailNonInviataCorrettamenteViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;

            CommandTornaRapportino = new DelegateCommand(async () => await OnTornaRapportino());
        }

        private async Task OnTornaRapportino()
        {
            // Pops every page above the root, so the user is not returned to the report or the
            // send confirmation.
            await navigationService.GoBackToRootAsync();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
    }
}
