/*
 * Backs the logout confirmation. Yes logs out through the application context and then opens the
 * login page. No returns to the main tabbed page with the Biglietto tab selected. Both navigate
 * with absolute URIs, which in Prism replace the whole navigation stack.
 */
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace AppControlloBiglietti.ViewModels
{
    public class EsciViewModel : BindableBase
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;

        public DelegateCommand SiCommand { get; private set; }
        public DelegateCommand NoCommand { get; private set; }

        public EsciViewModel(INavigationService navigationService, IApplicationContext applicationContext) 
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;

            SiCommand = new DelegateCommand(OnSi);
            NoCommand = new DelegateCommand(OnNo);

        }

        public async void OnSi()
        {
            await applicationContext.Logout();
            // Runs only after the Logout task completes.
            await this.navigationService.NavigateAsync("myapp:///LoginPage");

        }

        public async void OnNo()
        {
            // Rebuilds the stack with a navigation page around the main tabbed page, selecting its
            // Biglietto tab through the query string.
            await this.navigationService.NavigateAsync("myapp:///NavigationPage/MainTabbedPage?selectedTab=Biglietto");
        }
    }
}
