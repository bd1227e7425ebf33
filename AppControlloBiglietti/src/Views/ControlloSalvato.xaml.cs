/*
 * Page whose content comes from its compiled XAML; the constructor only loads that markup.
 */
using AppControlloBiglietti.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlloSalvato : CalrotroContentPage
    {
        public ControlloSalvato()
        {
            InitializeComponent();
        }
    }
}
