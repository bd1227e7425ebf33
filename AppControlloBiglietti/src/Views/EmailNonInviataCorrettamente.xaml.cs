/*
 * Page code-behind that sends the hardware back button to its view model's CommandTornaRapportino
 * instead of the default navigation.
 */
#region Using Directives

using Xamarin.Forms.Xaml;

using AppControlloBiglietti.ViewModels;
using AppControlloBiglietti.Controls;

#endregion


namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailNonInviataCorrettamente : CalrotroContentPage
    {
        public EmailNonInviataCorrettamente()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must be an EmailNonInviataCorrettamenteViewModel here; if it is null or
        /// another type, the cast or the call throws.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((EmailNonInviataCorrettamenteViewModel)BindingContext).CommandTornaRapportino.Execute();

            // Returning true marks the back press as handled, so only the command navigates.
            return true;
        }
    }
}
