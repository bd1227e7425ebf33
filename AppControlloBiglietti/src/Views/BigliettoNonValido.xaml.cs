/*
 * Code-behind for a Xamarin.Forms page that replaces the hardware back button's default behaviour
 * with the view model's Annulla command.
 */
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BigliettoNonValido : CalrotroContentPage
    {
        public BigliettoNonValido() {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must be a BigliettoNonValidoViewModel, or the cast throws.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((BigliettoNonValidoViewModel)BindingContext).Annulla.Execute();
            // Returning true marks the press handled, so the page is not popped automatically.
            return true;
        }
    }
}
