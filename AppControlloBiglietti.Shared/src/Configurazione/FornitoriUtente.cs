/*
 * Supplier entry listed in DatiUtente.Fornitori, pairing an id with its description.
 */
namespace AppControlloBiglietti.Shared.Configurazione
{
    public class FornitoriUtente
    {
        public int FornitoreId { get; set; }

        /// <summary>
        /// Descrizione del fornitore/azienda
        /// </summary>
        public string Fornitore { get; set; }
    }
}
