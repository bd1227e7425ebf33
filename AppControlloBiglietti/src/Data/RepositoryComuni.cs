/*
 * Saves Comune rows with an upsert that queries by Id, and exposes a single repository through the
 * lazily initialised Instance.
 */
using AppControlloBiglietti.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryComuni : GenericRepository<Comune>
    {
        #region Constructors

        public RepositoryComuni()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Comune item)
        {
            List<Comune> itemsList = await Database.Table<Comune>()
                .Where(i => i.Id == item.Id)
                .ToListAsync();
            // Exactly one matching row means update; zero or more than one means insert.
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

        public static readonly AsyncLazy<RepositoryComuni> Instance = new AsyncLazy<RepositoryComuni>(async () =>
        {
            // Construction must precede CreateTableAsync, because the constructor is what assigns
            // the static Database used on the next line.
            var instance = new RepositoryComuni();
            await Database.CreateTableAsync(typeof(Comune));
            return instance;
        });

        #endregion Fields
    }
}
