/*
 * Plain user profile with no SQLite base. Ruolo is the RuoliUtenteApp enum and Fornitori is a list
 * of Azienda, where Authentication keeps an int and a string.
 */
using AppControlloBiglietti.Shared.AppControlli;
using System.Collections.Generic;

namespace AppControlloBiglietti.Models
{
    public class Utente
    {
        public int Id { get; set; }
        public RuoliUtenteApp Ruolo { get; set; }
        public int IdAzienda { get; set; }
        public string Azienda { get; set; }
        public bool Abilitato { get; set; }
        public string Denominazione { get; set; }
        public string DescrizioneAggiuntiva { get; set; }
        public string Email { get; set; }
        public string Matricola { get; set; }
        public string Telefono { get; set; }
        public List<Azienda> Fornitori { get; set; } = new List<Azienda>();
    }
}
