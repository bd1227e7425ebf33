using System.Timers;
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class BigliettoValido : CalrotroContentPage
    {
    }
}
