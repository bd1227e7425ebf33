/*
 * Stores Biglietto rows behind a lazily built Instance that opens the connection and creates the
 * table before handing the repository out.
 */
using AppControlloBiglietti.Models;
using System;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryBiglietti : GenericRepository<Biglietto>
    {
        #region Constructors

        public RepositoryBiglietti()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Biglietto biglietto)
        {
            // Updates only when a row with this Id exists and the Id is positive; otherwise
            // inserts, so an item with Id zero is always inserted even if a zero-Id row exists.
            if (await Database.Table<Biglietto>()
                .Where(i => i.Id == biglietto.Id)
                .FirstOrDefaultAsync() != null && biglietto.Id > 0)
            {
                return await Database.UpdateAsync(biglietto);
            }
            else
            {
                return await Database.InsertAsync(biglietto);
            }
        }


        #endregion Methods

        #region Fields

        public static readonly AsyncLazy<RepositoryBiglietti> Instance = new AsyncLazy<RepositoryBiglietti>(async () =>
        {
            var instance = new RepositoryBiglietti();
            await Database.CreateTableAsync(typeof(Biglietto));
            return instance;
        });

        #endregion Fields
    }
}
