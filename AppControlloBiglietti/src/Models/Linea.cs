/*
 * Sqlite-net entity for a line of an azienda. Descrizione joins Codice and Nome with " - ".
 */
namespace AppControlloBiglietti.Models
{
    public class Linea : Entity
    {
        public string Nome { get; set; }
        public int IdAzienda { get; set; }
        public string Codice { get; set; }
        public string Descrizione { get { return Codice + " - " + Nome; } }
    }
}
