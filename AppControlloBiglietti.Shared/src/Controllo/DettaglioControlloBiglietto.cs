using System;

namespace AppControlloBiglietti.Shared.Controllo
{
    /// <summary>
    /// One recorded check of one ticket by one user, with outcome and session.
    /// </summary>
    public class DettaglioControlloBiglietto
    {
        /// <summary>
        /// Contiene il codice del biglietto
        /// </summary>
        public string CodiceBiglietto { get; set; }
        /// <summary>
        /// Id dell'azienda che effettua il controllo
        /// </summary>
        public int AziendaId { get; set; }
        /// <summary>
        /// Id del connettore utilizzato
        /// </summary>
        public int ConnettoreId { get; set; }
        /// <summary>
        /// Id del tipo biglietto
        /// </summary>
        public int BigliettoId { get; set; }
        /// <summary>
        /// Id dell'utente che effettua il controllo
        /// </summary>
        public int UtenteId { get; set; }
        /// <summary>
        /// Data ora del controllo
        /// </summary>
        public DateTime DataControllo { get; set; }
        /// <summary>
        /// Valido o non valido
        /// </summary>
        public EsitoControllo Esito { get; set; }
        /// <summary>
        /// Motivazione del non validità
        /// </summary>
        public MotivazioniNonValido? MotivazioneNonValido { get; set; }
        /// <summary>
        /// Sessione del controllo
        /// </summary>
        public SessioneControllo SessioneControllo { get; set; }
        /// <summary>
        /// Indica se il biglietto è stato obliterato
        /// </summary>
        public bool Obliterato { get; set; }
    }
}
