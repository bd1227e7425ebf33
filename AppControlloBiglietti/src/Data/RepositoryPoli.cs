/*
 * Keeps Polo rows in SQLite, updating a row when exactly one stored row has the item's Id and
 * inserting otherwise. The repository is built through Instance, which also creates the Polo
 * table.
 */
using AppControlloBiglietti.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryPoli : GenericRepository<Polo>
    {
        #region Constructors

        public RepositoryPoli()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Polo item)
        {
            List<Polo> itemsList = await Database.Table<Polo>()
                .Where(i => i.Id == item.Id)
                .ToListAsync();
            // Worked case: Id 7 stored once gives update; Id 7 not stored gives insert.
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
        /// Shares the static connection of GenericRepository&lt;Polo&gt;.
        /// </summary>
        public static readonly AsyncLazy<RepositoryPoli> Instance = new AsyncLazy<RepositoryPoli>(async () =>
        {
            var instance = new RepositoryPoli();
            await Database.CreateTableAsync(typeof(Polo));
            return instance;
        });

        #endregion Fields
    }
}
