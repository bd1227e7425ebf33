/*
 * Shows one ticket passed in as the biglietto navigation parameter, together with a company label.
 */
using AppControlloBiglietti.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace AppControlloBiglietti.ViewModels
{
    public class DettaglioBigliettoViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private Biglietto biglietto;
        public Biglietto Biglietto
        {
            get => biglietto;
            set => SetProperty(ref biglietto, value);
        }
        private string azienda;
        public string Azienda
        {
            get => azienda;
            set => SetProperty(ref azienda, value);
        }

        public DettaglioBigliettoViewModel()
        {

        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            return;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without parameters or without a biglietto entry, the previous Biglietto and Azienda
            // stay unchanged.
            if (parameters != null)
                if (parameters["biglietto"] != null)
                {
                    Biglietto = parameters.GetValue<Biglietto>("biglietto");
                    // The company label is a fixed string, set only when a ticket is received, and
                    // is not read from the ticket.
                    Azienda = "Azienda Trasporti Demo";
                }
        }
    }
}
