/*
 * Result of a login attempt: success flag, error text and token.
 */
namespace AppControlloBiglietti.Shared.Applicazione
{
    public class RisultatoLogin
    {
        public bool Eseguito { get; set; }

        public string Errore { get; set; }

        public string Token { get; set; }
    }
}
