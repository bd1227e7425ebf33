/*
 * Holds a token, an API base address and a user id, each with a getter and a setter.
 */
namespace AppControlloBiglietti.Service
{
    public interface IParametriApplicazione
    {
        string GetToken();
        void SetToken(string token);
        string GetApiBaseAddress();
        int GetUtenteId();
        void SetApiBaseAddress(string baseApiAddress);
        void SetUtenteId(int UtenteId);
    }
}
