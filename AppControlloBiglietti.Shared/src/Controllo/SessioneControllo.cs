/*
 * Boarding and alighting data for a check session, referenced by
 * DettaglioControlloBiglietto.SessioneControllo.
 */
using System;

namespace AppControlloBiglietti.Shared.Controllo
{
    public class SessioneControllo
    {
        public string SessioneId { get; set; }

        public DateTime DataSalita { get; set; }

        /// <summary>
        /// Only the boarding comune is non-nullable; the alighting comune and both frazioni may be
        /// null.
        /// </summary>
        public int ComuneSalitaId { get; set; }

        public int? FrazioneSalitaId { get; set; }

        public DateTime DataDiscesa { get; set; }

        public int? ComuneDiscesaId { get; set; }

        public int? FrazioneDiscesaId { get; set; }
    }
}
