namespace AppControlloBiglietti.Shared.ImpostazioniSistema
{
    /// <summary>
    /// Town identity; DatiFrazione points to it through ComuneId.
    /// </summary>
    public class DatiComune
    {
        /// <summary>
        /// Id comune
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Denominazione comune
        /// </summary>
        public string Denominazione { get; set; }
    }
}
