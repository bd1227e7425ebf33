/*
 * Outcome of a check, used by DettaglioControlloBiglietto and BigliettoControllato.
 */
namespace AppControlloBiglietti.Shared.Controllo
{
    public enum EsitoControllo
    {
        /// <summary>
        /// Valido is 0, the default.
        /// </summary>
        Valido,
        NonValido
    }
}
