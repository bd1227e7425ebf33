/*
 * Sqlite-net entity with the Id primary key from Entity and a Nome.
 */
namespace AppControlloBiglietti.Models
{
    public class Azienda : Entity
    {
        public string Nome { get; set; }
    }
}
