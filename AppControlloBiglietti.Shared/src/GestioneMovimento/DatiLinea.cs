namespace AppControlloBiglietti.Shared.GestioneMovimento
{
    /// <summary>
    /// Line owned by one company. The accounting code is a free string that is not validated here.
    /// </summary>
    public class DatiLinea
    {
        /// <summary>
        /// Id linea
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Denominazione linea
        /// </summary>
        public string Denominazione { get; set; }

        /// <summary>
        /// Codice contabile della linea
        /// </summary>
        public string CodiceContabile { get; set; }

        /// <summary>
        /// Id aziendale
        /// </summary>
        public int IdAzienda { get; set; }
    }
}
