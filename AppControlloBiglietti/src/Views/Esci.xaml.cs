/*
 * Code-behind for a CalrotroContentPage whose constructor only loads its XAML layout.
 */
using AppControlloBiglietti.Controls;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace AppControlloBiglietti.Views
{
    public partial class Esci : CalrotroContentPage
    {
        public Esci()
        {
            InitializeComponent();
        }
    }
}
