using AppControlloBiglietti.Controls;
using System;
using Xamarin.Forms;
using Prism.Mvvm;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    /// <summary>
    /// Builds the whole layout in code: a company header over a row that holds the result image
    /// beside a column of ticket fields. Every binding path assumes a BindingContext that exposes
    /// Azienda and Biglietto.
    /// </summary>
    public class DettaglioBiglietto : CalrotroContentPage
    {
        // Constructor to initialize the components.
        public DettaglioBiglietto()
        {
            // Ensure that the ViewModelLocator autowires the ViewModel for this View.
            ViewModelLocator.SetAutowireViewModel(this, true);

            // The cast throws if no resource with this key is registered in the application
            // resources, or if the resource is not an IValueConverter; the page cannot be built
            // until App has loaded its resources. The same converter instance is reused by the
            // title and by two labels, so all three show the same text for a given validity.
            var converter = (IValueConverter)Application.Current.Resources["TitoloBigliettoConverter"];
            // No Source is set, so the path resolves against the page's BindingContext, which the
            // ViewModelLocator autowiring assigns. Until then, or while Biglietto is null, the
            // title stays empty.
            var binding = new Binding
            {
                Converter = converter,
                Path = "Biglietto.Validita"
            };

            // Set the binding for the Title property.
            SetBinding(TitleProperty, binding);

            // Set the background color for the root StackLayout.
            var rootStack = new StackLayout
            {
                BackgroundColor = Color.White
            };

            // Define top and bottom StackLayouts; the top one has a white background.
            var topStack = new StackLayout
            {
                Margin = new Thickness(0, 30, 0, 0),
                BackgroundColor = Color.White
            };

            // Add a label with a specified style.
            var labelTitle = new Label
            {
                Style = (Style)Application.Current.Resources["labelTitle"],
            };

            // Bind the label's text to the "Azienda" property in the ViewModel.
            labelTitle.SetBinding(Label.TextProperty, new Binding("Azienda"));
            topStack.Children.Add(labelTitle);

            // A horizontal row: the image takes the left cell and containerStack sits to its
            // right, 35 units apart, inside 30 units of padding on every side.
            var bottomStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(30),
                Spacing = 35
            };

            // Add validation image
            var imageValidation = new Image
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Motivazione is bound directly as the image source with no converter, so the value
            // must already be an ImageSource or something Xamarin.Forms can convert to one, such
            // as a file name or a URI string.
            imageValidation.SetBinding(Image.SourceProperty, new Binding("Biglietto.Motivazione"));
            bottomStack.Children.Add(imageValidation);

            // Container StackLayout with vertical orientation.
            var containerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 25
            };

            // Title StackLayout with vertical orientation.
            var titleStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            // Add the label with the ticket validity, font size and margin.
            var titleTexto = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Medium"),
                Margin = new Thickness(0, -5, 0, 0)
            };

            // Bind the label's text to the ticket validity, shown through the converter.
            titleTexto.SetBinding(Label.TextProperty, new Binding("Biglietto.Validita", converter: converter));
            // Order of Children.Add calls is the visual order, top to bottom, within each vertical
            // stack.
            titleStack.Children.Add(titleTexto);

            var labelLink = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Medium")
            };

            // Bind the label's text to the ticket id.
            labelLink.SetBinding(Label.TextProperty, new Binding("Biglietto.Id"));
            titleStack.Children.Add(labelLink);

            containerStack.Children.Add(titleStack);

            // Origin and destination StackLayout with vertical orientation.
            var dateTimeStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            // Origin StackLayout with horizontal orientation.
            var daDataStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // The "Default" named size gives the platform's default label size, so these rows
            // match unstyled labels such as the departure and anomaly ones.
            var labelDaData = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Default"),
                Text = "Da:"
            };
            daDataStack.Children.Add(labelDaData);

            var daDataText = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Default")
            };

            // Bind the label's text to the ticket origin.
            daDataText.SetBinding(Label.TextProperty, new Binding("Biglietto.Da"));
            daDataStack.Children.Add(daDataText);
            dateTimeStack.Children.Add(daDataStack);

            // Destination StackLayout with horizontal orientation.
            var aDataStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var labelData = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Default"),
                Text = "A:"
            };
            aDataStack.Children.Add(labelData);

            var aDataText = new Label
            {
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Default")
            };

            // Bind the label's text to the ticket destination.
            aDataText.SetBinding(Label.TextProperty, new Binding("Biglietto.A"));
            aDataStack.Children.Add(aDataText);
            dateTimeStack.Children.Add(aDataStack);

            containerStack.Children.Add(dateTimeStack);

            // Departure date and time StackLayout with vertical orientation.
            var partenzaDateTimeStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            // Departure date StackLayout with horizontal orientation.
            var partenzaDataStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            // Add a label with the text "Data Partenza:".
            var labelDataPartenza = new Label
            {
                Text = "Data Partenza:"
            };
            partenzaDataStack.Children.Add(labelDataPartenza);

            // Partenza and Ora are shown through their default string conversion, so any date or
            // time formatting must come from the view model.
            var partenza = new Label();

            // Bind the label's text to the ticket departure date.
            partenza.SetBinding(Label.TextProperty, new Binding("Biglietto.Partenza"));
            partenzaDataStack.Children.Add(partenza);
            partenzaDateTimeStack.Children.Add(partenzaDataStack);

            // Departure time StackLayout with horizontal orientation.
            var oreStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // Add a label with the text "Ore:".
            var labelOraPartenza = new Label
            {
                Text = "Ore:"
            };
            oreStack.Children.Add(labelOraPartenza);

            var ora = new Label();

            // Bind the label's text to the ticket departure time.
            ora.SetBinding(Label.TextProperty, new Binding("Biglietto.Ora"));
            oreStack.Children.Add(ora);

            partenzaDateTimeStack.Children.Add(oreStack);
            containerStack.Children.Add(partenzaDateTimeStack);

            // containerStack is added to the row before the anomaly and card-number stacks are
            // appended to it. Those later additions still appear, because a child collection can
            // grow after it is attached.
            bottomStack.Children.Add(containerStack);

            // Anomaly type StackLayout with vertical orientation.
            var validitaStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            // Add a label with the text "Tipo Anomalia:".
            var labelValidita = new Label
            {
                Text = "Tipo Anomalia:"
            };
            validitaStack.Children.Add(labelValidita);

            var validitaText = new Label();

            // Bind the label's text to the ticket validity, shown through the converter.
            validitaText.SetBinding(Label.TextProperty, new Binding("Biglietto.Validita", converter: converter));
            validitaStack.Children.Add(validitaText);

            containerStack.Children.Add(validitaStack);

            // Card number StackLayout with vertical orientation.
            var numeroTesseraStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            // Add a label with the text "Numero Tessera:".
            var labelNumeroTessera = new Label
            {
                Text = "Numero Tessera:"
            };
            numeroTesseraStack.Children.Add(labelNumeroTessera);

            var numeroTesseraText = new Label();

            // Bind the label's text to the card number.
            numeroTesseraText.SetBinding(Label.TextProperty, new Binding("Biglietto.NumeroTessera"));
            numeroTesseraStack.Children.Add(numeroTesseraText);

            containerStack.Children.Add(numeroTesseraStack);

            // topStack goes first so the company name sits above the image row; the 30-unit top
            // margin on topStack keeps it below the page edge.
            rootStack.Children.Add(topStack);
            rootStack.Children.Add(bottomStack);

            // Set the content of the content page to the root StackLayout.
            Content = rootStack;
        }
    }
}
