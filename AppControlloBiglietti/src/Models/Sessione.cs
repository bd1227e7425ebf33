/*
 * SQLite row with auto-incremented Id for one check session, with boarding and alighting places,
 * owner and sync state.
 */
using SQLite;
using System;

namespace AppControlloBiglietti.Models
{
    public class Sessione : EntityAutoIncrement
    {
        public DateTime Inizio { get; set; }
        /// <summary>
        /// When Fine is still DateTime.MinValue, sync sends the current time as the discesa date.
        /// </summary>
        public DateTime Fine { get; set; }
        public int ComuneDiSalitaId { get; set; }
        public int FrazioneDiSalitaId { get; set; }
        /// <summary>
        /// When this is zero, sync sends only the session's last pending ticket; when it is
        /// nonzero, sync sends every pending ticket.
        /// </summary>
        public int ComuneDiDiscesaId { get; set; }
        public int FrazioneDiDiscesaId { get; set; }
        public int AziendaId { get; set; }
        public int UtenteId { get; set; }
        public bool SessioneAvviata { get; set; }
        public bool Sincronizzata { get; set; }
        public string GuidSessione { get; set; }
    }
}
