/*
 * Code-behind for a Xamarin.Forms page derived from CalrotroContentPage; construction only loads
 * its compiled XAML layout.
 */
using AppControlloBiglietti.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CorsaSelezionata : CalrotroContentPage
    {
        public CorsaSelezionata()
        {
            // Builds the controls declared in the matching XAML; without this call the page has no
            // content.
            InitializeComponent();
        }
    }
}
