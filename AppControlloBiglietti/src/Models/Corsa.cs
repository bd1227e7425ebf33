/*
 * Sqlite-net entity for a corsa, linked to a Linea through IdLinea.
 */
namespace AppControlloBiglietti.Models
{
    public class Corsa : Entity
    {
        public int IdLinea { get; set;}
        public string Nome { get; set; }
        public string Codice { get; set; }
        public int AziendaId { get; set; }
        /// <summary>
        /// Joins the two parts: Codice "12" and Nome "Centro" give "12 - Centro". A null part
        /// becomes empty.
        /// </summary>
        public string Descrizione {
            get
            {
                return Codice + " - " + Nome;
            }
        }
    }
}
