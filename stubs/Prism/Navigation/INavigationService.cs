// Stand-in for Prism (Prism.Forms): the navigation service handed to each view model, and the
// lifecycle interfaces its view models implement.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// "myapp:///A/B?x=y" (or "/A/B") replaces the whole app; "A" pushes A onto the
        /// NavigationPage that holds the calling page. Failures come back as Success == false.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);

        /// <summary>
        /// Pops one page from the NavigationPage that holds the calling page.
        /// </summary>
        Task<INavigationResult> GoBackAsync();

        /// <summary>
        /// Pops to the root of the NavigationPage that holds the calling page; the root's view
        /// model gets OnNavigatedTo(parameters).
        /// </summary>
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);

        /// <summary>
        /// The page names from the app's root to the calling page, "/"-joined; empty once the
        /// calling page has left the app.
        /// </summary>
        string GetNavigationUriPath();
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }
}
