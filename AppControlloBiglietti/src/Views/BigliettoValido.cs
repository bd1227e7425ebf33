/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and sends the hardware back
 * button to the bound view model's Annulla command.
 */
using System.Timers;
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BigliettoValido : AppControlloBiglietti.Controls.CalrotroContentPage
    {
        public BigliettoValido()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            ((ViewModels.BigliettoValidoViewModel)BindingContext).Annulla.Execute();
            // Returning true marks the back press as handled, so the default pop navigation does
            // not run.
            return true;
        }
    }
}
