/*
 * Nine user roles, a separate enum from RuoliUtenteApp, which DatiUtente.Ruolo uses.
 */
namespace AppControlloBiglietti.Shared.Configurazione
{
    public enum RuoliUtente
    {
        /// <summary>
        /// Values follow declaration order from 0.
        /// </summary>
        GestoreSistema,
        Amministratore,
        Commerciale,
        AddettoMovimento,
        Direttore,
        Contabile,
        AddettoAgenzia,
        Tester,
        GestoreControlloMulte
    }
}
