/*
 * Holds one report ticket entry: its code, run id, company id and an optional invalidity reason.
 */
using AppControlloBiglietti.Shared.Controllo;

namespace AppControlloBiglietti.Shared.AppControlli
{
    public class BigliettoRapportinoDto
    {
        /// <summary>
        /// A nullable MotivazioniNonValido reason, not a boolean, so it can be null.
        /// </summary>
        public MotivazioniNonValido? Validita { get; set; }

        public string CodiceBiglietto { get; set; }
        public int IdCorsa { get; set; }
        public int IdAzienda { get; set; }

    }
}
