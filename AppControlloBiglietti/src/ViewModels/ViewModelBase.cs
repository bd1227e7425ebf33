/*
 * Common base for page view models: it keeps the injected navigation service for subclasses and a
 * bindable Title. The Prism lifecycle callbacks have empty virtual bodies, so subclasses override
 * only the ones they need.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace AppControlloBiglietti.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, INavigatedAware, IDestructible
    {
        private string _title;
        protected INavigationService NavigationService { get; private set; }
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void Initialize(INavigationParameters parameters) { }
        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }
        public virtual void OnNavigatedTo(INavigationParameters parameters) { }
        public virtual void Destroy() { }
    }
}
