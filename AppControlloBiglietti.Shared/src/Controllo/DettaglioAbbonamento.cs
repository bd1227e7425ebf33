/*
 * Subscription details: rides bought and remaining, buyer, card number, type and tariff code.
 */
namespace AppControlloBiglietti.Shared.Controllo
{
    public class DettaglioAbbonamento
    {
        /// <summary>
        /// Both ride counts are plain ints; this class does not relate them.
        /// </summary>
        public int CorseAcquistate { get; set; }
        public int CorseRimanenti { get; set; }
        public string Acquirente { get; set; }
        public int NumeroTessera { get; set; }
        public int Tipologia { get; set; }
        public string CodiceTariffa { get; set; }
    }
}
