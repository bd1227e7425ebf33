/*
 * Sqlite-net entity with a Descrizione and the IdAzienda it belongs to.
 */
namespace AppControlloBiglietti.Models
{
    public class Polo : Entity
    {
        public string Descrizione { get; set; }
        public int IdAzienda { get; set; }
    }
}
