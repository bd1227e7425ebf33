using AppControlloBiglietti.Shared.Configurazione;
using System;

namespace AppControlloBiglietti.Shared.Controllo
{
    /// <summary>
    /// Result of looking up a ticket. The nullable members have no value when the matching
    /// information is absent. BigliettoEsiste and BigliettoValido are separate flags, so a ticket
    /// can exist and still be invalid.
    /// </summary>
    public class BigliettoControllato
    {
        /// <summary>
        /// Indica se il biglietto esiste
        /// </summary>
        public bool BigliettoEsiste { get; set; }

        /// <summary>
        /// Indica se il biglietto è valido
        /// </summary>
        public bool BigliettoValido { get; set; }

        /// <summary>
        /// Data ora dell'ultimo controllo sul biglietto dal controllore
        /// </summary>
        public DateTime? DataControlloControllore { get; set; }

        /// <summary>
        /// Contiene la matricola del controllore (se è diverso dal chiamante)
        /// </summary>
        public string Controllore { get; set; }

        /// <summary>
        /// Indica l'esito dell'ultimo controllo
        /// da parte del controllore
        /// </summary>
        public EsitoControllo? EsitoControlloControllore { get; set; }

        /// <summary>
        /// Contiene il motivo di non validità dell'ultimo controllo
        /// settato da controllore del biglietto
        /// </summary>
        public MotivazioniNonValido? MotivazioneNonValidoControlloControllore { get; set; }

        /// <summary>
        /// Indica se il biglietto è stato obliterato (utilizzato in totale)
        /// </summary>
        public bool? Obliterato { get; set; }
  
        /// <summary>
        /// Data ora dell'obliterazione del biglietto (utilizzato in totale)
        /// </summary>
        public DateTime? DataObliterazione { get; set; }

        /// <summary>
        /// Contiene l'id dell'azienda
        /// </summary>
        public int AziendaId { get; set; }

        /// <summary>
        /// Contiene la descrizione del gestore
        /// </summary>
        public string DenominazioneAzienda { get; set; }
        /// <summary>
        /// Contiene la descrizione del titolo di viaggio
        /// </summary>
        public string DenominazioneTitoloDiViaggio { get; set; }
        /// <summary>
        /// Data ora in cui il biglietto è stato bloccato dalla web - admin
        /// </summary>
        public DateTime? DataBloccoDaAdmin { get; set; }

        /// <summary>
        /// Contiene il codice dello stato del pagamento
        /// </summary>
        public int? StatoPagamento { get; set; }
    }
}
