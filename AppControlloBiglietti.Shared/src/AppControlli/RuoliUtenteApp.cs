/*
 * Three roles for app users, stored in DatiUtente.Ruolo.
 */
namespace AppControlloBiglietti.Shared.AppControlli
{
    public enum RuoliUtenteApp
    {
        /// <summary>
        /// Autista is 0, the default of an unset Ruolo.
        /// </summary>
        Autista,
        Controllore,
        ControlloreEsterno
    }
}
