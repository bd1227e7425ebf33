/*
 * Shows an Entry above a StackLayout that is used as a bindable layout, holding one tappable Label
 * per item. Text moves both ways. What the user types is written to Text and, once long enough,
 * passed to SearchCommand. A Text set from outside is copied into the entry under the copiaTesto
 * flag, so it never starts a search. ItemsSource supplies the labels and also decides whether the
 * list is visible, following collection changes when it can. A tap hides the list and sets
 * SelectedItem, and the change of SelectedItem runs SelectedItemCommand.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace AppControlloBiglietti.Controls
{
    /// <summary>
    /// An entry with a list of suggestions under it. Typing runs SearchCommand, which fills
    /// ItemsSource; the list shows while ItemsSource has items. Tapping a suggestion sets
    /// SelectedItem; each new item, tapped or bound, runs SelectedItemCommand.
    /// </summary>
    public class AutoComplete : ContentView
    {
        /// <summary>
        /// Two-way by default, so typed text reaches the view model. The change callback copies
        /// outside values into the entry.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoComplete), null, BindingMode.TwoWay,
                propertyChanged: (b, vecchio, nuovo) => ((AutoComplete)b).OnTextChanged((string)nuovo));

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(AutoComplete), string.Empty);

        /// <summary>
        /// The callback receives both the old and the new value, so the CollectionChanged
        /// subscription can be moved from one collection to the other.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(AutoComplete),
                propertyChanged: (b, vecchio, nuovo) => ((AutoComplete)b).OnItemsSourceChanged((IEnumerable)vecchio, (IEnumerable)nuovo));

        /// <summary>
        /// Two-way by default, so a tapped suggestion is written back to the view model.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(AutoComplete), null, BindingMode.TwoWay,
                propertyChanged: (b, vecchio, nuovo) => ((AutoComplete)b).OnSelectedItemChanged(nuovo));

        public static readonly BindableProperty SearchCommandProperty =
            BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(AutoComplete));

        public static readonly BindableProperty SelectedItemCommandProperty =
            BindableProperty.Create(nameof(SelectedItemCommand), typeof(ICommand), typeof(AutoComplete));

        /// <summary>
        /// The text length is compared with this value. With 3, typing "Ro" runs no search and
        /// "Rom" runs one. With 0, clearing the entry also runs SearchCommand, with an empty or
        /// null text.
        /// </summary>
        public static readonly BindableProperty MinLenghtCharProperty =
            BindableProperty.Create(nameof(MinLenghtChar), typeof(int), typeof(AutoComplete), 1);

        private readonly Entry entry;
        private readonly StackLayout lista;
        // True while Text is copied into the entry: only what the user types starts a search.
        private bool copiaTesto;

        public AutoComplete()
        {
            entry = new Entry();
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.TextChanged += OnEntryTextChanged;

            // One command is shared by every suggestion label, and the tapped item arrives as its
            // parameter.
            var selezione = new Command<object>(OnSuggerimentoScelto);
            lista = new StackLayout { IsVisible = false, Spacing = 0 };
            BindableLayout.SetItemTemplate(lista, new DataTemplate(() =>
            {
                var suggerimento = new Label { Padding = new Thickness(10) };
                // The path "." binds to the item itself, not to one of its properties.
                suggerimento.SetBinding(Label.TextProperty, ".");
                var tocco = new TapGestureRecognizer { Command = selezione };
                // Passes the item behind this label to OnSuggerimentoScelto.
                tocco.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                suggerimento.GestureRecognizers.Add(tocco);
                return suggerimento;
            }));

            Content = new StackLayout { Spacing = 0, Children = { entry, lista } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        public ICommand SelectedItemCommand
        {
            get => (ICommand)GetValue(SelectedItemCommandProperty);
            set => SetValue(SelectedItemCommandProperty, value);
        }

        /// <summary>
        /// Characters the text needs before SearchCommand runs.
        /// </summary>
        public int MinLenghtChar
        {
            get => (int)GetValue(MinLenghtCharProperty);
            set => SetValue(MinLenghtCharProperty, value);
        }

        /// <summary>
        /// Hides the suggestions; they show again when ItemsSource changes and has items.
        /// </summary>
        public void HideList()
        {
            lista.IsVisible = false;
        }

        /// <summary>
        /// Setting entry.Text raises TextChanged. Without the flag, that event would write Text
        /// back and run SearchCommand for text the user never typed.
        /// </summary>
        private void OnTextChanged(string testo)
        {
            copiaTesto = true;
            entry.Text = testo;
            copiaTesto = false;
        }

        /// <summary>
        /// The user typed: the text goes to Text and, when long enough, to SearchCommand. The
        /// command runs whatever its CanExecute says (Biglietto enables the town search only after
        /// a first choice).
        /// </summary>
        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (copiaTesto)
            {
                return;
            }
            // This makes OnTextChanged copy the same value into the entry. The entry already holds
            // that text, so no further TextChanged follows and there is no loop.
            Text = e.NewTextValue;
            if ((e.NewTextValue ?? string.Empty).Length >= MinLenghtChar)
            {
                SearchCommand?.Execute(e.NewTextValue);
            }
        }

        /// <summary>
        /// Unsubscribing from the old collection keeps it from changing this list's visibility
        /// after it has been replaced.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable vecchio, IEnumerable nuovo)
        {
            if (vecchio is INotifyCollectionChanged vecchiaCollezione)
            {
                vecchiaCollezione.CollectionChanged -= OnItemsChanged;
            }
            if (nuovo is INotifyCollectionChanged nuovaCollezione)
            {
                nuovaCollezione.CollectionChanged += OnItemsChanged;
            }
            // BindableLayout follows the collection's changes for the labels on its own. The
            // handlers here deal only with visibility.
            BindableLayout.SetItemsSource(lista, nuovo);
            MostraSeHaSuggerimenti();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MostraSeHaSuggerimenti();
        }

        private void MostraSeHaSuggerimenti()
        {
            // MoveNext on a fresh enumerator tells whether there is at least one item, without
            // counting them. A null source or an empty one, such as an ObservableCollection just
            // cleared, hides the list.
            lista.IsVisible = ItemsSource != null && ItemsSource.GetEnumerator().MoveNext();
        }

        /// <summary>
        /// Tapping the item that is already selected leaves the property unchanged, so
        /// OnSelectedItemChanged does not fire. The explicit Execute covers that case. A different
        /// item runs the command only through the property change, so each tap runs it exactly
        /// once.
        /// </summary>
        private void OnSuggerimentoScelto(object suggerimento)
        {
            HideList();
            if (Equals(SelectedItem, suggerimento))
            {
                SelectedItemCommand?.Execute(suggerimento);
            }
            SelectedItem = suggerimento;
        }

        /// <summary>
        /// A new item, tapped or set through the binding, runs SelectedItemCommand.
        /// </summary>
        private void OnSelectedItemChanged(object nuovo)
        {
            // When the view model clears the selection to null, no command runs.
            if (nuovo != null)
            {
                SelectedItemCommand?.Execute(nuovo);
            }
        }
    }
}
