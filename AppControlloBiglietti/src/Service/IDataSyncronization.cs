/*
 * Declares one sync operation per data kind, each resolving to a bool; only SincronizzaBiglietto
 * takes an argument, a user id.
 */
namespace AppControlloBiglietti.Service
{
    using System.Threading.Tasks;

    public interface IDataSyncronization
    {
        Task<bool> SincronizzaPoli();
        Task<bool> SincronizzaSessioni();
        Task<bool> SincronizzaComuni();
        Task<bool> SincronizzaFrazioni();
        Task<bool> SincronizzaCorse();
        Task<bool> SincronizzaLinee();
        Task<bool> SincronizzaBiglietto(int UtenteId);
    }

}
