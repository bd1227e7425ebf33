/*
 * Code-behind for a page that passes hardware and software back presses to its BigliettoViewModel
 * and, on a tap, moves focus from Calendario to the date picker.
 */
using System;
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Converters;

namespace AppControlloBiglietti.Views
{
    public partial class Biglietto : CalrotroContentPage
    {
        public Biglietto()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // If the binding context is not a BigliettoViewModel, the null falls through to the
            // base handling; otherwise the view model's result decides, and true cancels the back
            // navigation.
            return (BindingContext as BigliettoViewModel)?.OnBackButtonPressed() ?? base.OnBackButtonPressed();
        }

        public void OnSoftBackButtonPressed()
        {
            (BindingContext as BigliettoViewModel)?.OnSoftBackButtonPressed();
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            Calendario.Unfocus();
            CalrotroDatePicker.Focus();
        }
    }
}
