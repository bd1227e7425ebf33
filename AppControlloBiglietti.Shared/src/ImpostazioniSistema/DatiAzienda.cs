namespace AppControlloBiglietti.Shared.ImpostazioniSistema
{
    /// <summary>
    /// Company identity, used as the owner key by lines, trips and poles.
    /// </summary>
    public class DatiAzienda
    {
        /// <summary>
        /// Id aziendale
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Denominazione aziendale
        /// </summary>
        public string Denominazione { get; set; }
    }
}
