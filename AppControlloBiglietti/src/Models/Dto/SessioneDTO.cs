/*
 * Groups the data of one Sessione for transfer: identifiers, Inizio and Fine, the Comune and
 * Frazione pairs, the Azienda, a started flag and its Biglietti.
 */
using System;
using System.Collections.Generic;

namespace AppControlloBiglietti.Models.Dto
{
    public class SessioneDTO
    {
        public int Id { get; set; }
        public int UtenteId { get; set; }
        public string GuidSessione { get; set; }
        public DateTime Inizio { get; set; }
        public DateTime Fine { get; set; }
        /// <summary>
        /// These defaults are empty objects, so reading their members needs no null check unless
        /// null is assigned.
        /// </summary>
        public Comune ComuneDiSalita { get; set; } = new Comune();
        public Frazione FrazioneDiSalita { get; set; } = new Frazione();
        public Comune ComuneDiDiscesa { get; set; } = new Comune();
        public Frazione FrazioneDiDiscesa { get; set; } = new Frazione();
        public Azienda Azienda { get; set; } = new Azienda();
        public bool SessioneAvviata { get; set; }
        public List<Biglietto> Biglietti { get; set; } = new List<Biglietto>();
    }
}
