namespace AppControlloBiglietti.Shared.ImpostazioniSistema
{
    /// <summary>
    /// Hamlet belonging to one town.
    /// </summary>
    public class DatiFrazione
    {
        /// <summary>
        /// Id frazione
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Denominazione frazione
        /// </summary>
        public string Denominazione { get; set; }

        /// <summary>
        /// Id del comune a cui è associata la frazione
        /// </summary>
        public int ComuneId { get; set; }
    }
}
