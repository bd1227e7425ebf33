/*
 * Plain class with no base entity or key. It pairs an IdLinea and IdCorsa with a place, seat
 * counts and an occupancy percentage kept as an int.
 */
namespace AppControlloBiglietti.Models
{
    public class DettaglioOccupazionePosti
    {
        public int IdLinea { get; set; }
        public int IdCorsa { get; set; }
        public string Localita { get; set; }
        public string Indirizzo { get; set; }

        public int Posti { get; set; }
        public int PostiPrenotati { get; set; }
        public int PercentualeOccupazione { get; set; }
    }
}
