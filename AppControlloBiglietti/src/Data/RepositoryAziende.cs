/*
 * Stores Azienda rows, choosing update or insert by querying for the item's Id. Instance is the
 * way in: awaiting it constructs the repository, which opens the shared connection, then creates
 * the Azienda table.
 */
using AppControlloBiglietti.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryAziende : GenericRepository<Azienda>
    {
        #region Constructors

        public RepositoryAziende()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Azienda item)
        {
            List<Azienda> itemsList = await Database.Table<Azienda>()
                .Where(i => i.Id == item.Id)
                .ToListAsync();
            // Update only when exactly one row matches; none, or several, lead to an insert.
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
        /// Runs on a background thread, on the first await or Start call.
        /// </summary>
        public static readonly AsyncLazy<RepositoryAziende> Instance = new AsyncLazy<RepositoryAziende>(async () =>
        {
            var instance = new RepositoryAziende();
            await Database.CreateTableAsync(typeof(Azienda));
            return instance;
        });

        #endregion Fields
    }
}
