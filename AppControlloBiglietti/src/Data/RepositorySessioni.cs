/*
 * Keeps the base save, list, lookup and delete for Sessione unchanged; Instance lazily builds it
 * and creates the Sessione table on a background thread.
 */
using AppControlloBiglietti.Models;
using System;

namespace AppControlloBiglietti.Data
{
    public class RepositorySessioni : GenericRepository<Sessione>
    {
        #region Constructors

        public RepositorySessioni()
        { }

        #endregion Constructors

        #region Fields

        public static readonly AsyncLazy<RepositorySessioni> Instance = new AsyncLazy<RepositorySessioni>(async () =>
        {
            var instance = new RepositorySessioni();
            await Database.CreateTableAsync(typeof(Sessione));
            return instance;
        });

        #endregion Fields
    }
}
