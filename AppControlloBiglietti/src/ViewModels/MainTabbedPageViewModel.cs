/*
 * Backs the main tabbed page; VaiAControllo navigates with an absolute URI that rebuilds the stack
 * as a navigation page holding the main tabbed page, with the Biglietto tab selected.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System;

namespace AppControlloBiglietti.ViewModels
{
    public class MainTabbedPageViewModel : BindableBase
    {
        private readonly INavigationService navigationService;

        public MainTabbedPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public async void VaiAControllo()
        {
            await navigationService.NavigateAsync("myapp:///NavigationPage/MainTabbedPage?selectedTab=Biglietto");

        }
    }
}
