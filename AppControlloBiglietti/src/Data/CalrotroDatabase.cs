/*
 * Defines an empty database class whose constructor does nothing.
 */
using AppControlloBiglietti.Models;
using SQLite;

namespace AppControlloBiglietti.Data
{
    public class CalrotroDatabase
    {
        public CalrotroDatabase()
        {
        }
    }
}
