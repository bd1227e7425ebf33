/*
 * Gives list, lookup, save and delete over the sqlite-net table for T through a static async
 * connection. Every constructor replaces that connection with a new one on Constants.DatabasePath;
 * because it is static in a generic class, it is shared per closed type, e.g. by all
 * GenericRepository<Azienda> instances and their subclasses.
 */
using AppControlloBiglietti.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class GenericRepository<T> where T : Entity, new()
    {
        /// <summary>
        /// Stays null until a constructor of this closed type has run.
        /// </summary>
        protected static SQLiteAsyncConnection Database;

        public GenericRepository()
        {
            Database = new SQLiteAsyncConnection(Constants.DatabasePath, Constants.Flags);
        }

        public virtual Task<List<T>> GetAsync()
        {
            return Database.Table<T>().ToListAsync();
        }

        public virtual Task<T> GetAsync(int id)
        {
            return Database.Table<T>()
                .Where(i => i.Id == id)
                .FirstOrDefaultAsync();
        }

        public virtual async Task<int> SaveAsync(T item)
        {
            // An Id of zero or below is treated as new and inserted.
            if (item.Id > 0)
                return await Database.UpdateAsync(item);
            else
                return await Database.InsertAsync(item);
        }

        public virtual Task<int> DeleteAsync(T item)
        {
            return Database.DeleteAsync(item);
        }
    }
}
