namespace AppControlloBiglietti.Shared.GestioneMovimento
{
    /// <summary>
    /// One trip. It carries both IdLinea and IdAzienda, so keep the two consistent with the owning
    /// DatiLinea.
    /// </summary>
    public class DatiCorsa
    {
        /// <summary>
        /// Id corsa
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Codice corsa
        /// </summary>
        public string CodiceCorsa { get; set; }

        /// <summary>
        /// Denominazione corsa
        /// </summary>
        public string Denominazione { get; set; }

        /// <summary>
        /// Id della linea da cui dipende la corsa
        /// </summary>
        public int IdLinea { get; set; }

        /// <summary>
        /// Id dell'azienda da cui dipende la corsa
        /// </summary>
        public int IdAzienda { get; set; }
    }
}
