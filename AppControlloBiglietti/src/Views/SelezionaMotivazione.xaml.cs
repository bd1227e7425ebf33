/*
 * Code-behind for a XAML page, compiled at build time, whose constructor only builds its declared
 * content.
 */
using AppControlloBiglietti.Controls;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelezionaMotivazione : CalrotroContentPage
    {
        public SelezionaMotivazione()
        {
            // Creates the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
