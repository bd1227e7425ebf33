using AppControlloBiglietti.Shared.Controllo;
using System;
using System.Collections.Generic;

namespace AppControlloBiglietti.Shared.AppControlli
{
    /// <summary>
    /// Report row for one grouping. CodiciBiglietti starts as an empty list, so a new instance
    /// never has a null list.
    /// </summary>
    public class DettaglioRapportinoApp
    {
        /// <summary>
        /// Descrizione dell'azienda
        /// </summary>
        public string Azienda { get; set; }
        /// <summary>
        /// Descrizione del raggruppamento
        /// </summary>
        public string Raggruppamento { get; set; }
        /// <summary>
        /// Data del servizio
        /// </summary>
        public DateTime Data { get; set; }
        /// <summary>
        /// Data di salita
        /// </summary>
        public DateTime? DataSalita { get; set; }
        /// <summary>
        /// Data di discesa
        /// </summary>
        public DateTime? DataDiscesa { get; set; }
        /// <summary>
        /// Numero di biglietti controllati
        /// </summary>
        public int BigliettiControllati { get; set; }
        /// <summary>
        /// Numero di biglietti validi
        /// </summary>
        public int BigliettiValidi { get; set; }
        /// <summary>
        /// Numero di biglietti non validi
        /// </summary>
        public int BigliettiNonValidi { get; set; }

        /// <summary>
        /// Lista di dettaglio
        /// </summary>
        public List<BigliettoRapportinoDto> CodiciBiglietti { get; set; } = new List<BigliettoRapportinoDto>();
    }
}
