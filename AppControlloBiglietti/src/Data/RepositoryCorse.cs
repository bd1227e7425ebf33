/*
 * Persists Corsa rows: SaveAsync updates when the Id matches exactly one existing row and inserts
 * otherwise. Instance builds the repository and ensures the Corsa table exists before anyone uses
 * it.
 */
using AppControlloBiglietti.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryCorse : GenericRepository<Corsa>
    {
        #region Constructors

        public RepositoryCorse()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Corsa item)
        {
            List<Corsa> itemsList = await Database.Table<Corsa>()
                .Where(i => i.Id == item.Id)
                .ToListAsync();
            if (itemsList != null && itemsList.Count == 1)
            {
                return await Database.UpdateAsync(item);
            }
            else
            {
                return await Database.InsertAsync(item);
            }

        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Shared across callers; the first await starts the factory via Task.Run, and later awaits
        /// reuse the same task.
        /// </summary>
        public static readonly AsyncLazy<RepositoryCorse> Instance = new AsyncLazy<RepositoryCorse>(async () =>
        {
            var instance = new RepositoryCorse();
            await Database.CreateTableAsync(typeof(Corsa));
            return instance;
        });

        #endregion Fields
    }
}
