using AppControlloBiglietti.Shared.AppControlli;
using System.Collections.Generic;

namespace AppControlloBiglietti.Shared.Configurazione
{
    /// <summary>
    /// App user profile. Ruolo uses RuoliUtenteApp, not the RuoliUtente back-office enum.
    /// </summary>
    public class DatiUtente
    {
        /// <summary>
        /// Id chiave primaria dell'utente
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nome e Cognome dell'utente
        /// </summary>
        public string Denominazione { get; set; }

        /// <summary>
        /// Matricola dell'utente
        /// </summary>
        public string Matricola { get; set; }

        /// <summary>
        /// Email di riferimento dell'utente
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Recapito telefonico dell'utente
        /// </summary>
        public string Telefono { get; set; }

        /// <summary>
        /// Ruolo dell'utente
        /// </summary>
        public RuoliUtenteApp Ruolo { get; set; }

        /// <summary>
        /// Indica se l'utente è abilitato
        /// </summary>
        public bool Abilitato { get; set; }

        /// <summary>
        /// Descrizione aggiuntiva dell'utente
        /// </summary>
        public string DescrizioneAggiuntiva { get; set; }

        /// <summary>
        /// Id dell'azienda di appartenenza
        /// </summary>
        public int IdAzienda { get; set; }

        /// <summary>
        /// Descrizione dell'azienda di appartenenza
        /// </summary>
        public string Azienda { get; set; }

        /// <summary>
        /// Suppliers linked to the user. This is not initialised, so it is null unless assigned.
        /// </summary>
        public IEnumerable<FornitoriUtente> Fornitori { get; set; }
    }
}
