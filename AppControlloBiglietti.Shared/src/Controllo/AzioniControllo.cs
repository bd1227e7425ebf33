/*
 * Three actions on a ticket, numbered 0 to 2 in order.
 */
namespace AppControlloBiglietti.Shared.Controllo
{
    public enum AzioniControllo
    {
        Vidimazione,
        Controllo,
        ModificaNumeroCorse
    }
}
