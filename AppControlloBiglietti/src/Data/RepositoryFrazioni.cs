/*
 * Persists Frazione rows through the inherited static connection, upserting by Id, and is obtained
 * through Instance.
 */
using AppControlloBiglietti.Data;
using AppControlloBiglietti.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryFrazioni : GenericRepository<Frazione>
    {
        #region Constructors

        public RepositoryFrazioni()
        {
        }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Frazione item)
        {
            // Asks sqlite-net for rows with the item's Id rather than relying on the Id's sign, so
            // a positive Id absent from the table still gets inserted.
            List<Frazione> itemsList = await Database.Table<Frazione>()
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
        /// An exception from table creation is kept in the lazy task and rethrown to each awaiter.
        /// </summary>
        public static readonly AsyncLazy<RepositoryFrazioni> Instance = new AsyncLazy<RepositoryFrazioni>(async () =>
        {
            var instance = new RepositoryFrazioni();
            await Database.CreateTableAsync(typeof(Frazione));
            return instance;
        });

        #endregion Fields
    }
}
