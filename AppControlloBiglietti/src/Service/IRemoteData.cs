/*
 * Declares calls to a remote service. These cover login and token refresh returning
 * RisultatoLogin, bulk downloads of reference data as Lists, ticket checks and uploads.
 * ControllaBiglietto and GetCorseAbbonamento take the same three parameters.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Shared.Applicazione;
using AppControlloBiglietti.Shared.Configurazione;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.Shared.ImpostazioniSistema;

namespace AppControlloBiglietti.Service
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    public interface IRemoteData
    {
        Task<Biglietto> ControllaBiglietto(string codiceBiglietto, int aziendaId, int connettoreId);
        Task<InfoAbbonamento> GetCorseAbbonamento(string codiceBiglietto, int aziendaId, int connettoreId);

        Task<RisultatoLogin> Login(string username, string password);

        /// <summary>
        /// Takes no arguments, unlike Login.
        /// </summary>
        Task<RisultatoLogin> RefreshToken();

        Task<DatiUtente> GetDatiUtenteCorrente();

        /// <summary>
        /// Returns DatiAzienda items, while ILocalData stores Azienda.
        /// </summary>
        Task<List<DatiAzienda>> EstraiAziende();

        Task<List<Comune>> EstraiComuni();

        Task<List<Frazione>> EstraiFrazioni();

        Task<List<Corsa>> EstraiCorse();

        Task<List<Linea>> EstraiLinee();
        Task<List<Polo>> EstraiPoli();

        Task<bool> InviaControlloBiglietto(DettaglioControlloBiglietto controllo);

        Task<ObservableCollection<DettaglioOccupazionePosti>> GetOccupazione(DateTime data, int idLinea, int idCorsa);

        /// <summary>
        /// Takes the report and its details as separate arguments, while
        /// IApplicationContext.InviaRapportino takes the report alone.
        /// </summary>
        Task<bool> InviaRapportino(RapportinoDTO rapportino, List<DettaglioRapportinoDTO> dettagli);
    }
}
