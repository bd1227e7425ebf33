/*
 * Code-behind for a XAML page derived from CalrotroContentPage, whose constructor only loads the
 * page's markup.
 */
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
	public partial class InvioEmail : CalrotroContentPage
    {
        #region Costruttori
        public InvioEmail()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
        #endregion

        #region Metodi
        #endregion
    }
}
