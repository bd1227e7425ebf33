/*
 * Overrides Id so SQLite assigns it on insert.
 */
using SQLite;

namespace AppControlloBiglietti.Models
{
    public class EntityAutoIncrement : Entity
    {
        [PrimaryKey, AutoIncrement]
        public override int Id { get; set; }
    } 
}
