using AppControlloBiglietti.Controls;
using Xamarin.Forms.Xaml;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaUtente : CalrotroContentPage
    {
        /// <summary>
        /// Shows the logged-in user; the view model is autowired from the XAML.
        /// </summary>
        public PaginaUtente()
        {
            InitializeComponent();
        }
    }
}
