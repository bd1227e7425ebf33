/*
 * Transmission state of a RapportinoApp report, partial or total.
 */
namespace AppControlloBiglietti.Shared.AppControlli
{
    public enum StatoTrasmissione
    {
        /// <summary>
        /// Parziale is 0, so a new RapportinoApp starts with it.
        /// </summary>
        Parziale,
        Totale
    }
}
