/*
 * Subscription details with no key or base entity. The field names match Biglietto's subscription
 * fields, but CodiceTariffa here is a string.
 */
using AppControlloBiglietti.Shared.Controllo;

namespace AppControlloBiglietti.Models
{
    public class InfoAbbonamento
    {
        public int CorseAbbonamento { get; set; }
        public int CorseRimanenti { get; set; }
        public string Acquirente { get; set; }
        public int NumeroTessera { get; set; }
        public TipologieServizio Tipologia { get; set; }
        public string CodiceTariffa { get; set; }
    }
}
