/*
 * Stores Authentication rows, deciding between update and insert by whether a row with the same Id
 * already exists. Callers reach it through Instance, which builds the repository and creates its
 * table once.
 */
using AppControlloBiglietti.Models;
using System.Linq;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    public class RepositoryAuthentication : GenericRepository<Authentication>
    {
        #region Constructors

        public RepositoryAuthentication()
        { }

        #endregion Constructors

        #region Methods

        public override async Task<int> SaveAsync(Authentication item)
        {

            // Loads the whole table and matches Id in memory, so a row with any Id, including
            // zero, is updated when present.
            var itemsList = await Database.Table<Authentication>().ToListAsync();

            var response = itemsList.Where(o => o.Id == item.Id).FirstOrDefault();

            if (response != null)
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

        public static readonly AsyncLazy<RepositoryAuthentication> Instance = new AsyncLazy<RepositoryAuthentication>(async () =>
        {
            var instance = new RepositoryAuthentication();
            await Database.CreateTableAsync(typeof(Authentication));
            return instance;
        });

        #endregion Fields
    }
}
