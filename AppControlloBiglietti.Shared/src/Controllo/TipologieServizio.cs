/*
 * Two service types, Urbano as 0 and Extraurbano as 1.
 */
namespace AppControlloBiglietti.Shared.Controllo
{
    public enum TipologieServizio
    {
        Urbano,
        Extraurbano
    }
}
