/*
 * Seat occupancy of a run: total seats, booked seats and a percentage, with line, run and place.
 */
namespace AppControlloBiglietti.Shared.StatoOccupazione
{
    public class StatoOccupazioneCorsa
    {
        public int IdLinea { get; set; }

        public int IdCorsa { get; set; }

        public string Localita { get; set; }

        public string Indirizzo { get; set; }

        public int Posti { get; set; }

        public int PostiPrenotati { get; set; }

        /// <summary>
        /// A whole number set by callers, not computed here from Posti and PostiPrenotati.
        /// </summary>
        public int PercentualeOccupazione { get; set; }
    }
}
