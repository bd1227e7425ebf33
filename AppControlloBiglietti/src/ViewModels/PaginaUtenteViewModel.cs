/*
 * Exposes the logged-in user for the user page, read once from the application context in the
 * constructor, so later logins or logouts are not reflected unless Utente is set again.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Service;
using Prism.Mvvm;

namespace AppControlloBiglietti.ViewModels
{
    public class PaginaUtenteViewModel : BindableBase
    {
        private readonly IApplicationContext context;
        private Utente utente;
        public Utente Utente
        {
            get => utente;
            set => SetProperty(ref utente, value);

        }

        public PaginaUtenteViewModel(IApplicationContext context) : base()
        {
            this.context = context;
            Utente = context.GetUtenteCollegato();
        }
    }
}
