// Stand-in for Prism (Prism.Forms): PrismApplication, the base of App. It builds the container,
// lets App register its services and pages (RegisterTypes), then starts it (OnInitialized).
// App.xaml names it through the XAML namespace http://prismlibrary.com.
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism")]

namespace Prism
{
    public abstract class PrismApplication : Application
    {
        public PrismApplication()
        {
            var contenitore = new PrismContainer();
            PrismContainer.Current = contenitore;
            this.Container = contenitore;
            NavigationService = new PageNavigationService(contenitore, null);
            RegisterTypes(contenitore);
            OnInitialized();
        }

        protected IContainerProvider Container { get; }

        /// <summary>
        /// The application's navigation: every name given to it replaces MainPage.
        /// </summary>
        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
