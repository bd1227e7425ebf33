/*
 * Uses the inherited Id-sign save rule for Rapporto: a positive Id updates, otherwise it inserts.
 * Instance constructs it and creates the Rapporto table on first await.
 */
using AppControlloBiglietti.Models;
using System;

namespace AppControlloBiglietti.Data
{
    public class RepositoryRapportini : GenericRepository<Rapporto>
    {
        #region Constructors

        public RepositoryRapportini()
        { }

        #endregion Constructors

        #region Fields

        public static readonly AsyncLazy<RepositoryRapportini> Instance = new AsyncLazy<RepositoryRapportini>(async () =>
        {
            var instance = new RepositoryRapportini();
            await Database.CreateTableAsync(typeof(Rapporto));
            return instance;
        });

        #endregion Fields
    }
}
