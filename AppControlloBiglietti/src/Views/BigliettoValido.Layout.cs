using Prism.Mvvm;
using Xamarin.Forms;

namespace AppControlloBiglietti.Views
{
    public partial class BigliettoValido : global::AppControlloBiglietti.Controls.CalrotroContentPage
    {
        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);
            Title = "Controllo Titolo di Viaggio";
            NavigationPage.SetHasBackButton(this, false);

            var invertedBoolConverter = (IValueConverter)FindResource("InvertedBoolConverter");

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });

            // Row 0: ticket details
            var mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(mainStack, 0);

            var okImage = new Image { Source = "greencircle.png" };
            okImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Warining", converter: invertedBoolConverter));
            mainStack.Children.Add(okImage);

            var errorImage = new Image { Source = "Error.png" };
            errorImage.SetBinding(VisualElement.IsVisibleProperty, "Warining");
            mainStack.Children.Add(errorImage);

            var bigliettoStack = DatoStack("VerificaBiglietto");
            bigliettoStack.Children.Add(TextLabel("Biglietto", "labelBoldLarge"));
            bigliettoStack.Children.Add(BoundLabel("Biglietto.Numero", "labelBoldLarge"));
            mainStack.Children.Add(bigliettoStack);

            var abbonamentoStack = new StackLayout { Spacing = 5 };

            var numeroAbbonamentoStack = DatoStack("VerificaAbbonamento");
            numeroAbbonamentoStack.Children.Add(TextLabel("Abbonamento", "labelBoldLarge"));
            numeroAbbonamentoStack.Children.Add(BoundLabel("Biglietto.Numero", "labelBoldLarge"));
            abbonamentoStack.Children.Add(numeroAbbonamentoStack);

            var intestatarioStack = DatoStack("VerificaAbbonamento");
            intestatarioStack.Children.Add(TextLabel("Intestato a:"));
            intestatarioStack.Children.Add(BoundLabel("Biglietto.Acquirente"));
            abbonamentoStack.Children.Add(intestatarioStack);

            var corseStack = DatoStack("VerificaAbbonamento");
            corseStack.Children.Add(TextLabel("Corse totali: "));
            corseStack.Children.Add(BoundLabel("Biglietto.CorseAbbonamento"));
            corseStack.Children.Add(TextLabel("residue: "));
            corseStack.Children.Add(BoundLabel("Biglietto.CorseRimanenti"));
            abbonamentoStack.Children.Add(corseStack);

            var tipologiaStack = DatoStack("VerificaAbbonamento");
            tipologiaStack.Children.Add(TextLabel("Tipo abbonamento:"));
            tipologiaStack.Children.Add(BoundLabel("Biglietto.Tipologia"));
            abbonamentoStack.Children.Add(tipologiaStack);

            var aziendaStack = DatoStack();
            aziendaStack.Children.Add(TextLabel("Nome Azienda:"));
            aziendaStack.Children.Add(BoundLabel("Biglietto.DenominazioneAzienda"));
            abbonamentoStack.Children.Add(aziendaStack);

            var titoloStack = DatoStack("VerificaAbbonamento");
            titoloStack.Children.Add(TextLabel("Titolo di Viaggio:"));
            titoloStack.Children.Add(BoundLabel("Biglietto.DenominazioneTitoloDiViaggio"));
            abbonamentoStack.Children.Add(titoloStack);

            mainStack.Children.Add(abbonamentoStack);

            var scrollView = new ScrollView();
            var scrollContent = new StackLayout();

            var trattaStack = new StackLayout { Spacing = 5 };

            var daStack = DatoStack();
            daStack.HorizontalOptions = LayoutOptions.CenterAndExpand;
            daStack.Orientation = StackOrientation.Horizontal;
            daStack.Children.Add(TextLabel("Da: "));
            daStack.Children.Add(BoundLabel("Biglietto.Da"));
            trattaStack.Children.Add(daStack);

            var aStack = DatoStack();
            aStack.Children.Add(TextLabel("A: "));
            aStack.Children.Add(BoundLabel("Biglietto.A"));
            trattaStack.Children.Add(aStack);

            scrollContent.Children.Add(trattaStack);

            var orariStack = new StackLayout { Spacing = 5 };

            var partenzaStack = DatoStack();
            partenzaStack.Children.Add(VisibleTextLabel("Partenza: ", "VerificaBiglietto"));
            partenzaStack.Children.Add(VisibleTextLabel("Valido da: ", "VerificaAbbonamento"));
            partenzaStack.Children.Add(BoundLabel("Biglietto.Partenza"));
            orariStack.Children.Add(partenzaStack);

            var arrivoStack = DatoStack();
            arrivoStack.Children.Add(VisibleTextLabel("Arrivo: ", "VerificaBiglietto"));
            arrivoStack.Children.Add(VisibleTextLabel("Valido al: ", "VerificaAbbonamento"));
            arrivoStack.Children.Add(BoundLabel("Biglietto.Arrivo"));
            orariStack.Children.Add(arrivoStack);

            scrollContent.Children.Add(orariStack);

            var tesseraStack = new StackLayout { Spacing = 5 };
            var tesseraDatoStack = DatoStack();
            tesseraDatoStack.Children.Add(BoundLabel("TitoloTessera"));
            tesseraDatoStack.Children.Add(BoundLabel("TestoTessera"));
            tesseraStack.Children.Add(tesseraDatoStack);
            scrollContent.Children.Add(tesseraStack);

            var controlloStack = new StackLayout { Spacing = 5 };

            var controllatoDaStack = DatoStack();
            controllatoDaStack.Children.Add(TextLabel("Controllato da:"));
            controllatoDaStack.Children.Add(BoundLabel("ControllatoDa"));
            controlloStack.Children.Add(controllatoDaStack);

            var controllatoIlStack = DatoStack();
            controllatoIlStack.Children.Add(TextLabel("Controllato il:"));
            controllatoIlStack.Children.Add(BoundLabel("ControllatoIl"));
            controlloStack.Children.Add(controllatoIlStack);

            var esitoStack = DatoStack();
            esitoStack.Children.Add(TextLabel("Esito:"));
            esitoStack.Children.Add(BoundLabel("EsitoControlloControllore"));
            controlloStack.Children.Add(esitoStack);

            var motivazioniStack = DatoStack();
            motivazioniStack.Children.Add(BoundLabel("MotivazioniNonValidoControlloControllore"));
            controlloStack.Children.Add(motivazioniStack);

            var validitaStack = DatoStack("IsTestoValiditaVisible");
            validitaStack.Children.Add(BoundLabel("TitoloValidita"));
            validitaStack.Children.Add(BoundLabel("TestoValidita"));
            controlloStack.Children.Add(validitaStack);

            var nonObliteratoLabel = new Label { Style = GetStyle("labelBold"), Text = "NON OBLITERATO" };
            nonObliteratoLabel.SetBinding(VisualElement.IsVisibleProperty, "Biglietto.NonObliterato");
            controlloStack.Children.Add(nonObliteratoLabel);

            var obliteratoLabel = new Label { Style = GetStyle("labelBold"), Text = "OBLITERATO" };
            obliteratoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Biglietto.NonObliterato", converter: invertedBoolConverter));
            controlloStack.Children.Add(obliteratoLabel);

            var dataObliterazioneStack = DatoStack();
            dataObliterazioneStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Biglietto.NonObliterato", converter: invertedBoolConverter));
            dataObliterazioneStack.Children.Add(BoundLabel("Biglietto.DataObliterazione", "labelBold"));
            controlloStack.Children.Add(dataObliterazioneStack);

            var testoValidoStack = DatoStack();
            testoValidoStack.Children.Add(BoundLabel("TestoValido", "labelBold"));
            controlloStack.Children.Add(testoValidoStack);

            scrollContent.Children.Add(controlloStack);

            scrollView.Content = scrollContent;
            mainStack.Children.Add(scrollView);
            grid.Children.Add(mainStack);

            // Row 1: confirmation
            var confermaStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(confermaStack, 1);
            confermaStack.Children.Add(TextLabel("Vuoi confermare la validità?", "labelBoldNoUppercase"));

            var bottoniConfermaStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };

            var siButton = new Button { BackgroundColor = Color.Transparent, ImageSource = "LightButtonContainedEnabled.png" };
            siButton.SetBinding(Button.CommandProperty, "CommandSi");
            bottoniConfermaStack.Children.Add(siButton);

            var noButton = new Button { BackgroundColor = Color.Transparent, ImageSource = "iconano.png" };
            noButton.SetBinding(Button.CommandProperty, "CommandNo");
            bottoniConfermaStack.Children.Add(noButton);

            confermaStack.Children.Add(bottoniConfermaStack);
            grid.Children.Add(confermaStack);

            // Row 2: stamping and cancel
            var azioniStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 30
            };
            Grid.SetRow(azioniStack, 2);

            var obliteraButton = new Button
            {
                BackgroundColor = Color.Transparent,
                ImageSource = "ButtonOblitera.png",
                Margin = new Thickness(-20, 0, 0, 0)
            };
            obliteraButton.SetBinding(Button.CommandProperty, "CommandOblitera");
            azioniStack.Children.Add(obliteraButton);

            var annullaButton = new Button { Style = GetStyle("bottoneAnnulla"), Text = "Annulla" };
            annullaButton.SetBinding(Button.CommandProperty, "Annulla");
            azioniStack.Children.Add(annullaButton);

            grid.Children.Add(azioniStack);

            Content = grid;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private Style GetStyle(string key)
        {
            return FindResource(key) as Style;
        }

        private StackLayout DatoStack(string visibilityPath = null)
        {
            var stack = new StackLayout { Style = GetStyle("stackDatoBiglietto") };
            if (visibilityPath != null)
                stack.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return stack;
        }

        private Label TextLabel(string text, string styleKey = null)
        {
            var label = new Label();
            if (styleKey != null)
                label.Style = GetStyle(styleKey);
            label.Text = text;
            return label;
        }

        private Label VisibleTextLabel(string text, string visibilityPath)
        {
            var label = new Label();
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            label.Text = text;
            return label;
        }

        private Label BoundLabel(string path, string styleKey = null)
        {
            var label = new Label();
            if (styleKey != null)
                label.Style = GetStyle(styleKey);
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
