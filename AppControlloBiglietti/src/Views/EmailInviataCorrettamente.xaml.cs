using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    public partial class EmailInviataCorrettamente : CalrotroContentPage
    {
        public EmailInviataCorrettamente()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast relies on Prism autowiring this view model as BindingContext.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((EmailInviataCorrettamenteViewModel)BindingContext).CommandTornaRapportino.Execute();
            // Returning true marks the back press as handled, so only the command navigates.
            return true;
        }
    }
}
