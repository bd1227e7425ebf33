/*
 * SQLite row with auto-incremented Id holding the check totals and mails sent for a Data, tied to
 * a user through UtenteId.
 */
using System;

namespace AppControlloBiglietti.Models
{
    public class Rapporto : EntityAutoIncrement
    {
        public DateTime Data { get; set; }
        public int BigliettiControllati { get; set; }
        public int BigliettiValidi { get; set; }
        public int BigliettiNonValidi { get; set; }
        public int MailInviate { get; set; }
        public int UtenteId { get; set; }
    }
}
