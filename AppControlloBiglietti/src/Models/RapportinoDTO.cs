/*
 * Transfer object for a report: its date, transmission state, check totals and owning azienda.
 * Unlike Rapporto, it has no SQLite base class.
 */
using System;
using System.Collections.Generic;
using AppControlloBiglietti.Shared.AppControlli;

namespace AppControlloBiglietti.Models
{
    public class RapportinoDTO
    { 
        public int Id { get; set; } //Numero Rapporti
        public DateTime Data { get; set; }
        public int MailInviate { get; set; } //Mail Inviate al titolare
        public StatoTrasmissione StatoTrasmissione { get; set; }
        public string Titolo { get; set; }
        public string Trasmissione { get; set; }
        public int BigliettiControllati { get; set; }
        public int BigliettiValidi { get; set; }
        public int BigliettiNonValidi { get; set; }
        public string Azienda { get; set; }
        public int AziendaId { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add tickets without first checking for null.
        /// </summary>
        public List<Biglietto> CodiciBiglietti { get; set; } = new List<Biglietto>();
    }
}
