/*
 * Sqlite-net row holding the logged-in user's profile and Token. Its Id is the
 * non-auto-incremented primary key from Entity, so the stored Id is whatever the caller sets.
 */
using SQLite;

namespace AppControlloBiglietti.Models
{
    public class Authentication : Entity
    {
        public int Ruolo { get; set; }
        public int IdAzienda { get; set; }
        public string Azienda { get; set; }
        public bool Abilitato { get; set; }
        public string Denominazione { get; set; }
        public string DescrizioneAggiuntiva { get; set; }
        public string Email { get; set; }
        public string Matricola { get; set; }
        public string Telefono { get; set; }
        public string Fornitori { get; set; }
        public string Token { get; set; }
        public bool Loggato { get; set; }
    }
}
