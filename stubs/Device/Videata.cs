// Stand-in for the phone (host): what a phone's renderers would draw, as text. It walks the visible page's
// elements in visual-tree order and numbers each one it prints, so the phone's commands can name them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Refractored.FabControl;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Dispositivo
{
    /// <summary>
    /// One numbered line of the screen: the element it shows, or a list item and its list.
    /// </summary>
    public class Voce
    {
        public int Numero { get; set; }

        public string Riga { get; set; }

        /// <summary>
        /// The element shown (for a list item: the list).
        /// </summary>
        public object Elemento { get; set; }

        /// <summary>
        /// The list item, when the line is one.
        /// </summary>
        public object Articolo { get; set; }

        /// <summary>
        /// The item's position in its list.
        /// </summary>
        public int Indice { get; set; }
    }

    /// <summary>
    /// The screen of the visible pages, from the outermost (MainPage or top modal) to the innermost.
    /// </summary>
    class Videata
    {
        static readonly ConditionalWeakTable<ItemsView, List<(object, View)>> vistePerLista =
            new ConditionalWeakTable<ItemsView, List<(object, View)>>();

        readonly StringBuilder testo = new StringBuilder();

        public List<Voce> Voci { get; } = new List<Voce>();

        /// <summary>
        /// Every visible element met, in order (the phone looks there for the refresh view and the camera).
        /// </summary>
        public List<Element> Visibili { get; } = new List<Element>();

        public string Testo => testo.ToString();

        public Videata(IReadOnlyList<Page> catena)
        {
            if (catena.Count == 0)
            {
                testo.AppendLine("(no page)");
                return;
            }
            var tabbed = catena.OfType<TabbedPage>().LastOrDefault();
            if (tabbed != null)
            {
                var schede = tabbed.Children.Where(p => p.IsVisible).Select(p =>
                {
                    var titolo = p == tabbed.CurrentPage ? "[" + p.Title + "]" : p.Title;
                    return p.IsEnabled ? titolo : titolo + " (disabled)";
                });
                testo.AppendLine("tabs: " + string.Join(" | ", schede));
            }
            var pagina = catena[catena.Count - 1];
            testo.AppendLine("== " + pagina.Title + " ==");
            foreach (var voce in catena.SelectMany(p => p.ToolbarItems))
            {
                Aggiungi("Toolbar [" + voce.Text + "]" + Disabilitato(voce.IsEnabled), voce, 0);
            }
            if (catena.OfType<NavigationPage>().Any() && NavigationPage.GetHasNavigationBar(pagina)
                && NavigationPage.GetTitleView(pagina) is View titolo)
            {
                Visita(titolo, 0, false);
            }
            Visita(pagina, 0, false);
        }

        void Aggiungi(string riga, object elemento, int livello, object articolo = null, int indice = 0)
        {
            var voce = new Voce { Numero = Voci.Count + 1, Riga = riga, Elemento = elemento, Articolo = articolo, Indice = indice };
            Voci.Add(voce);
            testo.Append(new string(' ', livello * 2)).Append(voce.Numero.ToString().PadLeft(3)).Append(". ").AppendLine(riga);
        }

        void Visita(Element elemento, int livello, bool inArticolo)
        {
            if (elemento is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            Visibili.Add(elemento);
            bool tocco = HaTocco(elemento);
            string riga = Descrivi(elemento, out bool foglia, out bool interattivo);
            if (riga != null && inArticolo && !interattivo && !tocco)
            {
                riga = null;
            }
            if (riga != null)
            {
                if (interattivo || tocco)
                {
                    riga += Disabilitato(Abilitato(elemento));
                }
                Aggiungi(tocco ? riga + " [tap]" : riga, elemento, livello);
                livello++;
            }
            else if (tocco)
            {
                Aggiungi("Tap area" + Disabilitato(Abilitato(elemento)), elemento, livello);
                livello++;
            }
            if (foglia)
            {
                return;
            }
            if (elemento is ItemsView lista)
            {
                VisitaLista(lista, livello);
                return;
            }
            if (elemento is ListView listView)
            {
                VisitaListView(listView, livello);
                return;
            }
            foreach (var figlio in ((IElementController)elemento).LogicalChildren)
            {
                Visita(figlio, livello, inArticolo);
            }
        }

        /// <summary>
        /// The line for an element; null for containers. A leaf's children are not walked.
        /// </summary>
        static string Descrivi(Element elemento, out bool foglia, out bool interattivo)
        {
            foglia = true;
            interattivo = true;
            switch (elemento)
            {
                case Label label:
                    interattivo = false;
                    return "Label: " + TestoLabel(label);
                case Entry entry:
                    return "Entry \"" + entry.Placeholder + "\": " + TestoInserito(entry.Text, entry.IsPassword);
                case Editor editor:
                    return "Editor \"" + editor.Placeholder + "\": " + editor.Text;
                case Button button:
                    return "Button [" + (string.IsNullOrEmpty(button.Text) ? NomeImmagine(button.ImageSource) : button.Text) + "]";
                case ImageButton imageButton:
                    return "ImageButton [" + NomeImmagine(imageButton.Source) + "]";
                case Image image:
                    interattivo = false;
                    return "Image " + NomeImmagine(image.Source);
                case Picker picker:
                    return "Picker \"" + picker.Title + "\": " + picker.Items.ElementAtOrDefault(picker.SelectedIndex)
                        + "  (items: " + string.Join(" | ", picker.Items) + ")";
                case DatePicker datePicker:
                    return "DatePicker: " + datePicker.Date.ToString(datePicker.Format ?? "d", CultureInfo.CurrentCulture);
                case ActivityIndicator indicatore:
                    interattivo = false;
                    return indicatore.IsRunning ? "(loading...)" : null;
                case ZXingScannerView camera:
                    interattivo = false;
                    return "Camera" + (camera.IsScanning && camera.IsAnalyzing ? " (reading: scan TEXT)" : " (not reading)");
                case FloatingActionButtonView fab:
                    return "FloatingButton [" + fab.ImageName + "]";
                case RefreshView refresh:
                    foglia = false;
                    interattivo = false;
                    return refresh.IsRefreshing ? "(refreshing...)" : null;
                default:
                    foglia = false;
                    interattivo = false;
                    return null;
            }
        }

        /// <summary>
        /// A CollectionView's items: each built from the ItemTemplate with the item as BindingContext (the
        /// views are kept between screens, as a phone keeps its cells), one line with its labels, then the
        /// item's own interactive elements.
        /// </summary>
        void VisitaLista(ItemsView lista, int livello)
        {
            var articoli = lista.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var viste = vistePerLista.GetOrCreateValue(lista);
            // Every item in ItemsSource gets its own view here, unlike a phone's CollectionView,
            // which builds cells only for the items on screen. A view is kept only while the same
            // item (by Equals) stays at the same index. For example, inserting one item at the
            // front of a three-item list rebuilds all three old items' views, each now one place
            // later, and adds a fourth.
            for (int i = 0; i < articoli.Count; i++)
            {
                if (i < viste.Count && Equals(viste[i].Item1, articoli[i]))
                {
                    continue;
                }
                if (i < viste.Count)
                {
                    lista.RemoveLogicalChild(viste[i].Item2);
                }
                var vista = CreaVista(lista.ItemTemplate, articoli[i], lista);
                if (vista != null)
                {
                    lista.AddLogicalChild(vista);
                    vista.BindingContext = articoli[i];
                }
                if (i < viste.Count)
                {
                    viste[i] = (articoli[i], vista);
                }
                else
                {
                    viste.Add((articoli[i], vista));
                }
            }
            while (viste.Count > articoli.Count)
            {
                if (viste[viste.Count - 1].Item2 != null)
                {
                    lista.RemoveLogicalChild(viste[viste.Count - 1].Item2);
                }
                viste.RemoveAt(viste.Count - 1);
            }
            if (articoli.Count == 0)
            {
                if (lista.EmptyView is View vuota)
                {
                    Visita(vuota, livello, false);
                }
                else if (lista.EmptyView != null)
                {
                    Aggiungi("Label: " + lista.EmptyView, lista, livello);
                }
                return;
            }
            var selezionato = (lista as SelectableItemsView)?.SelectedItem;
            for (int i = 0; i < articoli.Count; i++)
            {
                var vista = viste[i].Item2;
                var riga = vista == null ? articoli[i]?.ToString() : TestiDi(vista);
                Aggiungi("* " + riga + (selezionato != null && Equals(selezionato, articoli[i]) ? " (selected)" : ""),
                    lista, livello, articoli[i], i);
                if (vista != null)
                {
                    Visita(vista, livello + 1, true);
                }
            }
        }

        /// <summary>
        /// A ListView's rows, from its templated cells.
        /// </summary>
        void VisitaListView(ListView lista, int livello)
        {
            var celle = ((ITemplatedItemsView<Cell>)lista).TemplatedItems;
            for (int i = 0; i < celle.Count; i++)
            {
                var cella = celle[i];
                string riga = cella switch
                {
                    TextCell t => t.Text + (string.IsNullOrEmpty(t.Detail) ? "" : " | " + t.Detail),
                    ViewCell v => v.View == null ? "" : TestiDi(v.View),
                    _ => cella.BindingContext?.ToString()
                };
                Aggiungi("* " + riga + (lista.SelectedItem != null && Equals(lista.SelectedItem, cella.BindingContext) ? " (selected)" : ""),
                    lista, livello, cella.BindingContext, i);
                if (cella is ViewCell vc && vc.View != null)
                {
                    Visita(vc.View, livello + 1, true);
                }
            }
        }

        static View CreaVista(DataTemplate modello, object articolo, BindableObject contenitore)
        {
            if (modello is DataTemplateSelector selettore)
            {
                modello = selettore.SelectTemplate(articolo, contenitore);
            }
            return modello?.CreateContent() as View;
        }

        /// <summary>
        /// The visible labels' text of an item, joined.
        /// </summary>
        static string TestiDi(Element radice)
        {
            var testi = new List<string>();
            void Raccogli(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return;
                }
                if (e is Label l)
                {
                    testi.Add(TestoLabel(l));
                }
                foreach (var figlio in ((IElementController)e).LogicalChildren)
                {
                    Raccogli(figlio);
                }
            }
            Raccogli(radice);
            return string.Join(" | ", testi);
        }

        static string TestoLabel(Label label)
        {
            var testo = label.FormattedText != null
                ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                : label.Text;
            switch (label.TextTransform)
            {
                case TextTransform.Uppercase: return testo?.ToUpper();
                case TextTransform.Lowercase: return testo?.ToLower();
                default: return testo;
            }
        }

        static string TestoInserito(string testo, bool password)
        {
            return password && testo != null ? new string('*', testo.Length) : testo;
        }

        internal static string NomeImmagine(ImageSource sorgente)
        {
            switch (sorgente)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case FontImageSource font: return font.Glyph;
                case null: return "";
                default: return sorgente.GetType().Name;
            }
        }

        static string Disabilitato(bool abilitato) => abilitato ? "" : " (disabled)";

        /// <summary>
        /// Enabled when it and every element around it are (a disabled layout takes its children's touches).
        /// </summary>
        internal static bool Abilitato(Element elemento)
        {
            for (var e = elemento; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement v && !v.IsEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool HaTocco(Element elemento)
        {
            return elemento is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }
    }
}
