/*
 * Code-behind for a page derived from CalrotroContentPage, whose constructor only builds the
 * layout declared in its XAML.
 */
using AppControlloBiglietti.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    public partial class Termina : CalrotroContentPage
    {
        public Termina()
        {
            // Creates the XAML-declared elements, so any code that touches them must run after
            // this call.
            InitializeComponent();
        }

        private void VisualElement_OnFocused(object sender, FocusEventArgs e)
        {
        }
    }
}
