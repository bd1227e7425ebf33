// Stand-in for Prism (Prism.Forms): the INavigationService of one page (or of the application),
// moving between pages registered by name with Xamarin.Forms' own NavigationPage and
// Application.MainPage, and telling the view models involved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    internal class PageNavigationService : INavigationService
    {
        private readonly PrismContainer contenitore;
        /// <summary>
        /// The calling page; null for the application's service, which only navigates absolutely.
        /// </summary>
        private readonly Page pagina;

        public PageNavigationService(PrismContainer contenitore, Page pagina)
        {
            this.contenitore = contenitore;
            this.pagina = pagina;
        }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return NavigateAsync(name, parameters, null, true);
        }

        /// <summary>
        /// useModalNavigation is ignored here, so every relative push goes onto a NavigationPage;
        /// Prism uses it to choose between modal and NavigationPage navigation.
        /// </summary>
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            return Esito(() => Naviga(name, parameters ?? new NavigationParameters(), animated));
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return Esito(TornaIndietro);
        }

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            return Esito(() => TornaAllaRadice(parameters ?? new NavigationParameters()));
        }

        public string GetNavigationUriPath()
        {
            var nomi = new List<string>();
            Element elemento = pagina;
            while (elemento is Page corrente)
            {
                if (corrente.Parent is NavigationPage nav)
                {
                    var pila = nav.Navigation.NavigationStack.ToList();
                    var indice = pila.IndexOf(corrente);
                    if (indice < 0)
                        return string.Empty;
                    nomi.InsertRange(0, pila.Take(indice + 1).Select(Nome));
                    elemento = nav;
                    if (nav.Parent is NavigationPage)
                        continue;
                    nomi.Insert(0, Nome(nav));
                    elemento = nav.Parent;
                }
                else
                {
                    nomi.Insert(0, Nome(corrente));
                    elemento = corrente.Parent;
                }
            }
            // A page no longer reachable from the application has no path.
            return elemento is Application ? "/" + string.Join("/", nomi) : string.Empty;
        }

        private static async Task<INavigationResult> Esito(Func<Task> navigazione)
        {
            try
            {
                await navigazione();
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        private async Task Naviga(string nome, INavigationParameters parametri, bool animata)
        {
            var assoluto = pagina == null || nome.StartsWith("/") || nome.Contains("://");
            var percorso = nome.Contains("://") ? nome.Substring(nome.IndexOf("://") + 3) : nome;
            var segmenti = percorso.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => new Segmento(s, parametri)).ToList();
            if (assoluto)
                await NavigaAssoluto(segmenti);
            else
                await NavigaRelativo(segmenti, animata);
        }

        /// <summary>
        /// Builds the pages of the path, each inside the NavigationPage before it, and makes the
        /// first one the application's MainPage; the old pages' view models are destroyed.
        /// </summary>
        private async Task NavigaAssoluto(List<Segmento> segmenti)
        {
            Page radice = null;
            NavigationPage nav = null;
            foreach (var segmento in segmenti)
            {
                segmento.Pagina = CreaPagina(segmento);
                // A page that follows one that is not a NavigationPage makes this stub throw,
                // whereas Prism pushes such a page modally.
                if (radice == null)
                    radice = segmento.Pagina;
                else if (nav == null)
                    throw new InvalidOperationException($"No NavigationPage before {segmento.Nome} to hold it.");
                else
                    await nav.PushAsync(segmento.Pagina, false);
                if (segmento.Pagina is NavigationPage nuovaNav)
                    nav = nuovaNav;
            }
            var vecchia = Application.Current.MainPage;
            if (vecchia != null)
                NavigatedFrom(PaginaVisibile(vecchia), segmenti.Last().Parametri);
            Application.Current.MainPage = radice;
            foreach (var segmento in segmenti)
                NavigatedTo(segmento.Pagina, segmento.Parametri);
            if (vecchia != null)
                Distruggi(vecchia);
        }

        /// <summary>
        /// Pushes the pages onto the NavigationPage that holds the calling page. A TabbedPage that
        /// already holds the calling page is not built again: its tab is selected.
        /// </summary>
        private async Task NavigaRelativo(List<Segmento> segmenti, bool animata)
        {
            var schede = Antenati(pagina).OfType<TabbedPage>().FirstOrDefault(t => Nome(t) == segmenti[0].Nome);
            if (schede != null && segmenti.Count == 1)
            {
                SelezionaScheda(schede, segmenti[0].Parametri);
                return;
            }
            var nav = NavigationPageChiamante();
            foreach (var segmento in segmenti)
            {
                var lasciata = nav.CurrentPage;
                segmento.Pagina = CreaPagina(segmento);
                await nav.PushAsync(segmento.Pagina, animata);
                NavigatedFrom(lasciata, segmento.Parametri);
                NavigatedTo(segmento.Pagina, segmento.Parametri);
            }
        }

        private async Task TornaIndietro()
        {
            var nav = NavigationPageChiamante();
            if (nav.Navigation.NavigationStack.Count < 2)
                throw new InvalidOperationException($"{Nome(nav.CurrentPage)} is the first page: there is nothing to go back to.");
            var lasciata = nav.CurrentPage;
            // The view models get an empty parameter set, whereas Prism's parameters for a back
            // navigation carry the navigation mode.
            var parametri = new NavigationParameters();
            NavigatedFrom(lasciata, parametri);
            await nav.PopAsync();
            NavigatedTo(nav.CurrentPage, parametri);
            Distruggi(lasciata);
        }

        private async Task TornaAllaRadice(INavigationParameters parametri)
        {
            var nav = NavigationPageChiamante();
            var tolte = nav.Navigation.NavigationStack.Skip(1).ToList();
            if (tolte.Count == 0)
                return;
            NavigatedFrom(nav.CurrentPage, parametri);
            await nav.PopToRootAsync();
            NavigatedTo(nav.RootPage, parametri);
            foreach (var tolta in tolte)
                Distruggi(tolta);
        }

        private NavigationPage NavigationPageChiamante()
        {
            // A page that no NavigationPage holds makes relative navigation and going back throw
            // in this stub, whereas Prism then navigates modally.
            return Antenati(pagina).OfType<NavigationPage>().FirstOrDefault()
                ?? throw new InvalidOperationException($"No NavigationPage holds {Nome(pagina)}.");
        }

        /// <summary>
        /// The elements above page, nearest first.
        /// </summary>
        private static IEnumerable<Element> Antenati(Page page)
        {
            for (var elemento = page?.Parent; elemento != null; elemento = elemento.Parent)
                yield return elemento;
        }

        private Page CreaPagina(Segmento segmento)
        {
            if (!contenitore.Pagine.TryGetValue(segmento.Nome, out var tipo))
                throw new InvalidOperationException($"The page {segmento.Nome} is not registered for navigation.");
            // The page is built with its parameterless constructor; Prism resolves registered
            // pages through the container, so pages get no constructor injection here.
            var nuova = (Page)Activator.CreateInstance(tipo);
            // Pages whose XAML does not ask for a view model get one all the same, when it exists.
            if (ViewModelLocator.GetAutowireViewModel(nuova) == null && ViewModelLocator.TipoViewModel(tipo) != null)
                ViewModelLocator.SetAutowireViewModel(nuova, true);
            if (nuova is TabbedPage schede)
                SelezionaScheda(schede, segmento.Parametri);
            foreach (var viewModel in ViewModelRaggiunti(nuova))
                (viewModel as IInitialize)?.Initialize(segmento.Parametri);
            return nuova;
        }

        /// <summary>
        /// selectedTab=X selects the child that is, or whose NavigationPage's root is, page X.
        /// </summary>
        private void SelezionaScheda(TabbedPage schede, INavigationParameters parametri)
        {
            var nomeScheda = parametri.GetValue<string>("selectedTab");
            if (nomeScheda != null)
                schede.CurrentPage = schede.Children.First(c => Nome(c) == nomeScheda || Nome(Radice(c)) == nomeScheda);
        }

        private string Nome(Page page)
        {
            var tipo = page.GetType();
            return contenitore.Pagine.FirstOrDefault(p => p.Value == tipo).Key ?? tipo.Name;
        }

        private static Page Radice(Page page)
        {
            return page is NavigationPage nav ? nav.RootPage : page;
        }

        private static Page PaginaVisibile(Page page)
        {
            if (page is NavigationPage nav)
                return PaginaVisibile(nav.CurrentPage);
            if (page is TabbedPage schede)
                return PaginaVisibile(schede.CurrentPage);
            return page;
        }

        /// <summary>
        /// The view model of page and, for a TabbedPage, that of its selected tab's root page.
        /// </summary>
        private static IEnumerable<object> ViewModelRaggiunti(Page page)
        {
            yield return ViewModelLocator.ViewModelDi(page);
            if (page is TabbedPage schede && schede.CurrentPage != null)
                yield return ViewModelLocator.ViewModelDi(Radice(schede.CurrentPage));
        }

        private static void NavigatedFrom(Page page, INavigationParameters parametri)
        {
            (ViewModelLocator.ViewModelDi(page) as INavigatedAware)?.OnNavigatedFrom(parametri);
        }

        private static void NavigatedTo(Page page, INavigationParameters parametri)
        {
            foreach (var viewModel in ViewModelRaggiunti(page))
                (viewModel as INavigatedAware)?.OnNavigatedTo(parametri);
        }

        /// <summary>
        /// Destroys the view models of page and of every page it holds.
        /// </summary>
        private static void Distruggi(Page page)
        {
            (ViewModelLocator.ViewModelDi(page) as IDestructible)?.Destroy();
            var figlie = page is NavigationPage nav ? nav.Navigation.NavigationStack
                : page is TabbedPage schede ? schede.Children : Enumerable.Empty<Page>();
            foreach (var figlia in figlie.ToList())
                Distruggi(figlia);
        }

        /// <summary>
        /// One page of a path: its name and its parameters (those passed, then those after "?").
        /// </summary>
        private class Segmento
        {
            public Segmento(string testo, INavigationParameters passati)
            {
                var parti = testo.Split(new[] { '?' }, 2);
                Nome = parti[0];
                Parametri = new NavigationParameters();
                foreach (var parametro in passati)
                    Parametri.Add(parametro.Key, parametro.Value);
                if (parti.Length > 1)
                    foreach (var parametro in new NavigationParameters(parti[1]))
                        Parametri.Add(parametro.Key, parametro.Value);
            }

            public string Nome { get; }

            public INavigationParameters Parametri { get; }

            public Page Pagina { get; set; }
        }
    }
}
