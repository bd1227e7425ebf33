/*
 * Manages Linea rows with an Id-based upsert and a lazily created single repository, Instance,
 * that creates the Linea table on first use.
 */
using AppControlloBiglietti.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryLinee : GenericRepository<Linea>
    {
        #region Constructors

        public RepositoryLinee()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Linea item)
        {
            List<Linea> itemsList = await Database.Table<Linea>()
                .Where(i => i.Id == item.Id)
                .ToListAsync();
            // Count == 1 selects update; an empty result, e.g. for an Id not yet stored, selects
            // insert, as does a result with two or more rows.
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
        /// Shares the static connection of GenericRepository&lt;Linea&gt;, which the constructor
        /// call above opens.
        /// </summary>
        public static readonly AsyncLazy<RepositoryLinee> Instance = new AsyncLazy<RepositoryLinee>(async () =>
        {
            var instance = new RepositoryLinee();
            await Database.CreateTableAsync(typeof(Linea));
            return instance;
        });

        #endregion Fields
    }
}
