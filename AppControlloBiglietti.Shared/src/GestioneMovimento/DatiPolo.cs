namespace AppControlloBiglietti.Shared.GestioneMovimento
{
    /// <summary>
    /// Pole grouped under one company. The key is named AziendaId here, while lines and trips use
    /// IdAzienda.
    /// </summary>
    public class DatiPolo
    {
        /// <summary>
        /// Id polo
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Denominazione polo
        /// </summary>
        public string Denominazione { get; set; }

        /// <summary>
        /// Id azienda a cui è associato il polo
        /// </summary>
        public int AziendaId { get; set; }
    }
}
