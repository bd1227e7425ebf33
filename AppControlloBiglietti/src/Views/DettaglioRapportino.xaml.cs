/*
 * Page code-behind that forwards the Biglietto bound to a tapped StackLayout to the page's
 * DettaglioRapportinoViewModel.
 */
using System;

using Xamarin.Forms;
using AppControlloBiglietti.Controls;

using AppControlloBiglietti.ViewModels;
using AppControlloBiglietti.Models;

namespace AppControlloBiglietti.Views
{
    public partial class DettaglioRapportino : CalrotroContentPage
    {
        public DettaglioRapportino()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            var context = BindingContext as DettaglioRapportinoViewModel;
            // The sender must be a StackLayout whose BindingContext is a Biglietto, or the casts
            // throw InvalidCastException.
            Models.Biglietto biglietto = (Models.Biglietto)((StackLayout)sender).BindingContext;
            context.OnBigliettoSelezionato(biglietto);
        }


    }
}
