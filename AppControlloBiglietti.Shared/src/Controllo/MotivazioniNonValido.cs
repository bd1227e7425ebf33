/*
 * Reasons a ticket is found not valid, each with an explicit number.
 */
namespace AppControlloBiglietti.Shared.Controllo
{
    public enum MotivazioniNonValido
    {
        DataOraNonValida = 0,
        PercorsoNonValido = 1,
        TesseraNonValida = 2,
        BigliettoGiaUtilizzato = 3,
        BigliettoContraffato = 4,
        /// <summary>
        /// Declaration order differs from numeric order: Altro is 5, AccettatoABordo 6.
        /// </summary>
        AccettatoABordo = 6,
        AziendaNonValida = 7,
        Altro = 5,
        CorseTerminate = 8,
        AbbonamentoNonValido = 9,
        NonTrovato = 10
    }
}
