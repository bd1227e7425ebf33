/*
 * Transfer object for one report row: an azienda and grouping, boarding and alighting times, check
 * totals and the checked tickets.
 */
using System;
using System.Collections.Generic;

namespace AppControlloBiglietti.Models
{
    public class DettaglioRapportinoDTO
    {
        public string Azienda { get; set; }
        public string Raggruppamento { get; set; }
        public DateTime DataSalita { get; set; }
        public DateTime DataDiscesa { get; set; }
        public DateTime Data { get; set; }
        public int BigliettiControllati { get; set; }
        public int BigliettiValidi { get; set; }
        public int BigliettiNonValidi { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add tickets without a null check.
        /// </summary>
        public List<Biglietto> CodiciBiglietti { get; set; } = new List<Biglietto>();
    }
}
