// Stand-in for the phone (host): it starts the app on the headless platform, shows the visible page as text
// and takes the user's touches as commands. Like a phone's renderers it sends Appearing and Disappearing to
// the pages that become or stop being visible (Xamarin.Forms core does not).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Dispositivo
{
    /// <summary>
    /// The phone running the app. Commands: show, type N text, tap N, pick N value, tab NAME, back, scan TEXT,
    /// refresh, sleep, quit; N is the number the last screen printed beside the element.
    /// </summary>
    public class Telefono
    {
        List<Page> catenaVisibile = new List<Page>();
        Videata ultimoSchermo;
        VisualElement focalizzato;
        bool inBackground;

        /// <summary>
        /// Starts AppControlloBiglietti.App.
        /// </summary>
        public Telefono()
            : this(() => new AppControlloBiglietti.App())
        {
        }

        /// <summary>
        /// Starts the application the function creates, on the main thread, and waits until it is idle.
        /// </summary>
        public Telefono(Func<Application> creaApplicazione)
        {
            Piattaforma.Inizializza();
            Piattaforma.Coda.Esegui(() =>
            {
                Applicazione = creaApplicazione();
                Applicazione.SendStart();
            });
            AttendiInattivita();
            Piattaforma.Coda.Esegui(() => ultimoSchermo = new Videata(catenaVisibile));
        }

        public Application Applicazione { get; private set; }

        /// <summary>
        /// The pages on screen, from MainPage (or the top modal page) to the innermost one.
        /// </summary>
        public IReadOnlyList<Page> PagineVisibili => catenaVisibile;

        /// <summary>
        /// The innermost visible page.
        /// </summary>
        public Page PaginaVisibile => catenaVisibile.LastOrDefault();

        /// <summary>
        /// The numbered lines of the last screen.
        /// </summary>
        public IReadOnlyList<Voce> Voci => ultimoSchermo?.Voci ?? new List<Voce>();

        /// <summary>
        /// True after quit.
        /// </summary>
        public bool Spento { get; private set; }

        /// <summary>
        /// Runs one command, waits until the app is idle and returns what the phone reported and the screen.
        /// </summary>
        public string Esegui(string comando)
        {
            comando = comando.Trim();
            var spazio = comando.IndexOf(' ');
            var verbo = spazio < 0 ? comando : comando.Substring(0, spazio);
            var resto = spazio < 0 ? "" : comando.Substring(spazio + 1).Trim();
            if (verbo == "quit")
            {
                Spento = true;
                return "";
            }
            string esito = null;
            Piattaforma.Coda.Esegui(() =>
            {
                try
                {
                    if (inBackground && verbo != "show")
                    {
                        inBackground = false;
                        Applicazione.SendResume();
                    }
                    esito = EseguiComando(verbo, resto);
                }
                catch (Exception ex)
                {
                    Piattaforma.Coda.Segnala(ex);
                }
            });
            var schermo = Schermo();
            return esito == null ? schermo : esito + Environment.NewLine + schermo;
        }

        /// <summary>
        /// The screen once the app is idle: what the phone reported since the last screen, then the visible
        /// page.
        /// </summary>
        public string Schermo()
        {
            AttendiInattivita();
            var testo = new StringBuilder();
            foreach (var avviso in Piattaforma.PrendiAvvisi())
            {
                testo.AppendLine("phone: " + avviso);
            }
            if (inBackground)
            {
                testo.AppendLine("(app in background: the next command brings it back)");
            }
            Piattaforma.Coda.Esegui(() => ultimoSchermo = new Videata(catenaVisibile));
            testo.Append(ultimoSchermo.Testo);
            return testo.ToString();
        }

        string EseguiComando(string verbo, string resto)
        {
            switch (verbo)
            {
                case "show":
                    return null;
                case "type":
                case "tap":
                case "pick":
                    {
                        var parti = resto.Split(new[] { ' ' }, 2);
                        if (!int.TryParse(parti[0], out var numero) || numero < 1 || numero > Voci.Count)
                        {
                            return "no element numbered " + parti[0] + " on the screen";
                        }
                        var voce = Voci[numero - 1];
                        var testo = parti.Length > 1 ? parti[1] : "";
                        return verbo == "type" ? Scrivi(voce, testo) : verbo == "tap" ? Tocca(voce) : Scegli(voce, testo);
                    }
                case "tab":
                    return Scheda(resto);
                case "back":
                    return Indietro();
                case "scan":
                    return Scansiona(resto);
                case "refresh":
                    return Aggiorna();
                case "sleep":
                    inBackground = true;
                    Applicazione.SendSleep();
                    return null;
                default:
                    return "unknown command: " + verbo + " (show, type N text, tap N, pick N value, tab NAME, back, scan TEXT, refresh, sleep, quit)";
            }
        }

        string Scrivi(Voce voce, string testo)
        {
            if (!(voce.Elemento is InputView campo) || voce.Articolo != null)
            {
                return "element " + voce.Numero + " takes no text";
            }
            if (!Videata.Abilitato(campo) || campo.IsReadOnly)
            {
                return "element " + voce.Numero + " is disabled";
            }
            Focalizza(campo);
            campo.SetValueFromRenderer(InputView.TextProperty, testo);
            return null;
        }

        string Tocca(Voce voce)
        {
            if (voce.Elemento is ToolbarItem voceToolbar)
            {
                if (!voceToolbar.IsEnabled)
                {
                    return "element " + voce.Numero + " is disabled";
                }
                ((IMenuItemController)voceToolbar).Activate();
                return null;
            }
            var elemento = (Element)voce.Elemento;
            if (!Videata.Abilitato(elemento))
            {
                return "element " + voce.Numero + " is disabled";
            }
            if (voce.Articolo != null)
            {
                switch (elemento)
                {
                    case SelectableItemsView selezionabile when selezionabile.SelectionMode != SelectionMode.None:
                        selezionabile.SelectedItem = voce.Articolo;
                        break;
                    case ListView listView:
                        listView.NotifyRowTapped(voce.Indice, ((ITemplatedItemsView<Cell>)listView).TemplatedItems[voce.Indice]);
                        break;
                }
                return null;
            }
            bool toccato = false;
            switch (elemento)
            {
                case Button button:
                    button.SendClicked();
                    toccato = true;
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    toccato = true;
                    break;
                case InputView campo:
                    Focalizza(campo);
                    toccato = true;
                    break;
            }
            // The tap goes to the gesture recognizers of the element, or else of the nearest element around it
            // that has some.
            for (var e = elemento; e != null && !(e is Page); e = e.Parent)
            {
                if (Videata.HaTocco(e))
                {
                    var vista = (View)e;
                    foreach (var gesto in vista.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        gesto.SendTapped(vista);
                    }
                    toccato = true;
                    break;
                }
                if (toccato)
                {
                    break;
                }
            }
            return toccato ? null : "nothing happens when element " + voce.Numero + " is tapped";
        }

        string Scegli(Voce voce, string valore)
        {
            if (!Videata.Abilitato((Element)voce.Elemento))
            {
                return "element " + voce.Numero + " is disabled";
            }
            switch (voce.Elemento)
            {
                case Picker picker:
                    var indice = picker.Items.ToList().FindIndex(v => string.Equals(v?.Trim(), valore.Trim(), StringComparison.CurrentCultureIgnoreCase));
                    if (indice < 0)
                    {
                        return "no item \"" + valore + "\" in element " + voce.Numero;
                    }
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, indice);
                    return null;
                case DatePicker datePicker:
                    if (!DateTime.TryParseExact(valore.Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd" },
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out var data))
                    {
                        return "not a date (dd/MM/yyyy or yyyy-MM-dd): " + valore;
                    }
                    if (data < datePicker.MinimumDate || data > datePicker.MaximumDate)
                    {
                        return "the date picker offers dates from " + datePicker.MinimumDate.ToString("dd/MM/yyyy")
                            + " to " + datePicker.MaximumDate.ToString("dd/MM/yyyy");
                    }
                    datePicker.SetValueFromRenderer(DatePicker.DateProperty, data);
                    return null;
                default:
                    return "element " + voce.Numero + " is neither a picker nor a date picker";
            }
        }

        string Scheda(string nome)
        {
            var tabbed = catenaVisibile.OfType<TabbedPage>().LastOrDefault();
            if (tabbed == null)
            {
                return "no tab bar on the screen";
            }
            var scheda = tabbed.Children.FirstOrDefault(p => p.IsVisible && string.Equals(p.Title, nome, StringComparison.CurrentCultureIgnoreCase));
            if (scheda == null)
            {
                return "no tab " + nome;
            }
            if (!scheda.IsEnabled)
            {
                return "tab " + nome + " is disabled";
            }
            tabbed.CurrentPage = scheda;
            return null;
        }

        /// <summary>
        /// The hardware back button: the top page (and through it the containers to the innermost page) gets
        /// it; if no page handles it, the innermost NavigationPage with more than one page pops.
        /// </summary>
        string Indietro()
        {
            if (catenaVisibile.Count == 0)
            {
                return null;
            }
            if (catenaVisibile[0].SendBackButtonPressed())
            {
                return null;
            }
            var navigazione = catenaVisibile.OfType<NavigationPage>().LastOrDefault(n => n.Navigation.NavigationStack.Count > 1);
            if (navigazione != null)
            {
                navigazione.PopAsync();
                return null;
            }
            return "back not handled: a phone would close the app";
        }

        /// <summary>
        /// The camera of the visible scanner view reads a QR code holding the text.
        /// </summary>
        string Scansiona(string testo)
        {
            var camera = ultimoSchermo?.Visibili.OfType<ZXingScannerView>().FirstOrDefault();
            if (camera == null)
            {
                return "no camera on the screen";
            }
            return camera.SimulaLettura(testo) ? null : "the camera is not reading codes now";
        }

        /// <summary>
        /// Pull to refresh on the first visible RefreshView (or ListView with pull to refresh).
        /// </summary>
        string Aggiorna()
        {
            foreach (var elemento in ultimoSchermo?.Visibili ?? new List<Element>())
            {
                if (elemento is RefreshView refresh && Videata.Abilitato(refresh))
                {
                    refresh.SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    return null;
                }
                if (elemento is ListView lista && lista.IsPullToRefreshEnabled && Videata.Abilitato(lista))
                {
                    lista.SetValueFromRenderer(ListView.IsRefreshingProperty, true);
                    lista.SendRefreshing();
                    return null;
                }
            }
            return "nothing to refresh on the screen";
        }

        /// <summary>
        /// Gives the keyboard focus to a field, taking it from the one that had it.
        /// </summary>
        void Focalizza(VisualElement campo)
        {
            if (focalizzato == campo)
            {
                return;
            }
            TogliFocus();
            focalizzato = campo;
            campo.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        void TogliFocus()
        {
            focalizzato?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focalizzato = null;
        }

        /// <summary>
        /// Waits until the app is idle and sends Appearing/Disappearing for the page changes, until the
        /// visible pages stay the same.
        /// </summary>
        public void AttendiInattivita()
        {
            for (int i = 0; i < 20; i++)
            {
                Piattaforma.AttendiInattivita();
                bool cambiata = false;
                Piattaforma.Coda.Esegui(() => cambiata = AggiornaVisibilita());
                if (!cambiata)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Compares the visible pages with the previous ones: the pages gone get Disappearing (innermost
        /// first), the new ones Appearing (outermost first). A page that appeared ignores another Appearing,
        /// so a container forwarding it to its current page sends it only once.
        /// </summary>
        bool AggiornaVisibilita()
        {
            var nuova = Catena();
            if (nuova.SequenceEqual(catenaVisibile))
            {
                return false;
            }
            var vecchia = catenaVisibile;
            catenaVisibile = nuova;
            if (focalizzato != null)
            {
                TogliFocus();
            }
            for (int i = vecchia.Count - 1; i >= 0; i--)
            {
                if (!nuova.Contains(vecchia[i]))
                {
                    Invia(vecchia[i].SendDisappearing);
                }
            }
            foreach (var pagina in nuova)
            {
                if (!vecchia.Contains(pagina))
                {
                    Invia(pagina.SendAppearing);
                }
            }
            return true;
        }

        static void Invia(Action evento)
        {
            try
            {
                evento();
            }
            catch (Exception ex)
            {
                Piattaforma.Coda.Segnala(ex);
            }
        }

        /// <summary>
        /// The visible pages: the top modal page or MainPage, then each container's current page.
        /// </summary>
        List<Page> Catena()
        {
            var catena = new List<Page>();
            var pagina = Applicazione?.MainPage;
            if (pagina == null)
            {
                return catena;
            }
            var modali = pagina.Navigation.ModalStack;
            if (modali.Count > 0)
            {
                pagina = modali[modali.Count - 1];
            }
            while (pagina != null)
            {
                catena.Add(pagina);
                pagina = pagina is IPageContainer<Page> contenitore ? contenitore.CurrentPage
                    : pagina is FlyoutPage flyout ? flyout.Detail
                    : null;
            }
            return catena;
        }
    }
}
