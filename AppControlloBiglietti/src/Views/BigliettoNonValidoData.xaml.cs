/*
 * Page whose back button runs the bound view model's Annulla command instead of the default back
 * navigation.
 */
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;

namespace AppControlloBiglietti.Views
{
    public partial class BigliettoNonValidoData : CalrotroContentPage
    {
        public BigliettoNonValidoData()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            ((BigliettoNonValidoDataViewModel) BindingContext).Annulla.Execute();
            // Returning true marks the press handled, so the default navigation does not also run.
            return true;
        }
    }
}
