/*
 * Base model whose virtual Id is the SQLite primary key.
 */
using SQLite;

namespace AppControlloBiglietti.Models
{
    public class Entity
    {
        [PrimaryKey]
        public virtual int Id { get; set; }
    } 
}
