/*
 * Code-behind for a page that passes hardware and soft back presses to its PostiViewModel binding
 * context, and uses tap and swipe gestures to open a date picker or close the lists of two
 * autocomplete controls.
 */
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Posti : Controls.CalrotroContentPage
    {
        public Posti()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // The cast gives null when BindingContext is not a PostiViewModel, so ?? falls back to
            // the base page's back handling.
            return (BindingContext as PostiViewModel)?.OnBackButtonPressed()
                ?? base.OnBackButtonPressed();
        }

        public void OnSoftBackButtonPressed()
        {
            (BindingContext as PostiViewModel)?.OnSoftBackButtonPressed();
        }

        //Apertura Picker
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            Calendario.Unfocus();
            CalrotroDatePicker.Focus();
        }

        //Tap sulla Pagina per Nascondere le Liste dei Controlli AutoComplete
        private void TapGestureRecognizerStack_OnTapped(object sender, System.EventArgs e)
        {
            Linee.HideList();
            Corse.HideList();
        }

        //Swipe sulla Pagina per Nascondere le Liste dei Controlli AutoComplete
        private void SwipeGestureRecognizer_OnSwiped(object sender, SwipedEventArgs e)
        {
            // Unlike the tap handler, a swipe also clears the text of Linee before both lists are
            // hidden.
            Linee.Text = "";
            Linee.HideList();
            Corse.HideList();
        }
    }
}
