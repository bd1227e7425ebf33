/*
 * Plain data class for an app report: counts of checked, valid and non-valid tickets, a
 * transmission state and a list of DettaglioRapportinoApp rows. Dettagli starts null, unlike
 * CodiciBiglietti in the detail class.
 */
using System;
using System.Collections.Generic;

namespace AppControlloBiglietti.Shared.AppControlli
{
    public class RapportinoApp
    {
        public int Id { get; set; }
        public int AziendaId { get; set; }
        public DateTime Data { get; set; }

        public int MailInviate { get; set; }

        public StatoTrasmissione StatoTrasmissione { get; set; }

        public string Titolo { get; set; }

        public string Trasmissione { get; set; }

        /// <summary>
        /// The three counters are set separately; nothing here ties them to each other.
        /// </summary>
        public int BigliettiControllati { get; set; }

        public int BigliettiValidi { get; set; }

        public int BigliettiNonValidi { get; set; }

        /// <summary>
        /// Lista di dettaglio
        /// </summary>
        public List<DettaglioRapportinoApp> Dettagli { get; set; }



    }
}
