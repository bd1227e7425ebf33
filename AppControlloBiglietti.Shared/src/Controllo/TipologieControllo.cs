/*
 * Four kinds of ticket check, numbered 0 to 3 in order.
 */
namespace AppControlloBiglietti.Shared.Controllo
{
    public enum TipologieControllo
    {
        Vidimato,
        Controllato,
        Obliterato,
        UtenteAdminPanel
    }
}
