/*
 * Sqlite-net entity for a frazione, linked to its Comune through ComuneId.
 */
namespace AppControlloBiglietti.Models
{
    public class Frazione : Entity
    {
        public string Nome { get; set; }
        public int ComuneId { get; set; }
    }
}
