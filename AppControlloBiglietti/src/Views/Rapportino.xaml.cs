/*
 * Code-behind for the Rapportino view: a tap moves focus from Calendario to CalrotroDatePicker.
 */
using System;

namespace AppControlloBiglietti.Views
{
    public partial class Rapportino
    {
        public Rapportino()
        {
            // Builds the XAML controls, including the named ones the tap handler uses.
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Calendario.Unfocus();
            CalrotroDatePicker.Focus();
        }
    }
}
