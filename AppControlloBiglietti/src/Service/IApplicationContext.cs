/*
 * Declares the operations a caller uses for login, sessions, ticket checks, reports, lines and
 * runs. Five members are synchronous, and the rest return Tasks. Several members match ones on
 * ILocalData but drop the user id parameter, such as GetSessioneCorrente and GetRapportini.
 */
using AppControlloBiglietti.Models;

namespace AppControlloBiglietti.Service
{
    using AppControlloBiglietti.Models.Dto;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    public interface IApplicationContext
    {
        /// <summary>
        /// The result is a bool, while IRemoteData.Login returns a RisultatoLogin.
        /// </summary>
        Task<bool> Login(string userName, string password);
        string GetLinkRecuperoPassword();
        Task Logout();

        string GetToken();

        string GetVersion();

        AppControlloBiglietti.Models.Utente GetUtenteCollegato();

        Task<ObservableCollection<Azienda>> EstraiAziende(int UtenteId);



        Task<ObservableCollection<Comune>> GetComuniDiSalita(string search);
        Task<ObservableCollection<Frazione>> GetFrazioniDiSalita(int idComuneDiSalita, string search);

        /// <summary>
        /// Takes the current SessioneDTO along with the code string and yields a Biglietto.
        /// </summary>
        Task<Biglietto> ControllaQRCode(string QRCode, SessioneDTO sessione);

        /// <summary>
        /// The date is nullable; ILocalData.GetRapportini takes the same nullable date plus a user
        /// id.
        /// </summary>
        Task<ObservableCollection<RapportinoDTO>> GetRapportini(DateTime? data);
        Task<ObservableCollection<DettaglioRapportinoDTO>> GetDettaglioRapportino(RapportinoDTO rapportino);
        Task<List<Linea>> GetLinee(int idUtente, string search);
        Task<List<Corsa>> GetCorse(int idLinea, string search);
        Task<ObservableCollection<DettaglioOccupazionePosti>> GetOccupazione(DateTime data, int idLinea, int idCorsa);
        Task<SessioneDTO> GetSessioneCorrente();
        Task<bool> SessioneVuotaECancellata();
        Task TerminaSessione();
        Task CreaOAggiornaSessione(SessioneDTO sessione);
        Task AggiungiBigliettoASessione(Biglietto biglietto);
        Task CreaOAggiornaRapportino(Rapporto rapportino);
        Task<Authentication> GetAutentication();
        Task<bool> InviaRapportino(RapportinoDTO rapportino);
        /// <summary>
        /// Returns a plain DateTime, so no offset travels with the value.
        /// </summary>
        DateTime GetNowRomeTime();
    }
}
