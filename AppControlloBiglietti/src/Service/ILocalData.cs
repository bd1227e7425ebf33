/*
 * Declares local storage operations grouped by entity. Comuni, Frazioni, Linee, Corse and Poli
 * each have a bulk write taking a List and a single-item write, and there are lookups by id or by
 * search text. Session and report reads take a user id. Authentication has save, get and delete
 * members.
 */
namespace AppControlloBiglietti.Service
{
    using AppControlloBiglietti.Models;
    using AppControlloBiglietti.Models.Dto;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    public interface ILocalData
    {
        /// <summary>
        /// Aziende have only this bulk write, with no single-item counterpart.
        /// </summary>
        Task ScriviAziendeSuDb(List<Azienda> aziende);

        Task<ObservableCollection<Azienda>> EstraiAziende();


        Task ScriviComuniSuDb(List<Comune> comuni);

        Task ScriviComuneSuDb(Comune comune);
        Task<ObservableCollection<Comune>> RicercaComuni(string ricerca);


        /// <summary>
        /// FRAZIONI
        /// </summary>
        Task ScriviFrazioniSuDb(List<Frazione> frazioni);
        Task ScriviFrazioneSuDb(Frazione frazione);

        /// <summary>
        /// Narrows by comune id as well as by search text.
        /// </summary>
        Task<ObservableCollection<Frazione>> RicercaFrazioni(int idComune, string ricerca);



        /// <summary>
        /// Sessioni
        /// </summary>
        Task<SessioneDTO> GetSessioneCorrente(int IdUtente);


        /// <summary>
        /// Keyed by user id, like GetSessioneCorrente.
        /// </summary>
        Task TerminaSessione(int IdUtente);


        Task CreaOAggiornaSessione(SessioneDTO sessione);

        Task AggiungiBigliettoASessione(Biglietto biglietto);


        /// <summary>
        /// Rapportini
        /// </summary>
        Task<ObservableCollection<RapportinoDTO>> GetRapportini(DateTime? data, int utenteId);

        /// <summary>
        /// Takes a Rapporto entity, while the report reads return RapportinoDTO items.
        /// </summary>
        Task CreaOAggiornaRapportino(Rapporto rapportino);


        /// <summary>
        /// Returns a List rather than the ObservableCollection used by the other collection reads.
        /// </summary>
        Task<List<SessioneDTO>> GetSessioniNonSincronizzate();

        Task<Comune> EstraiComune(int idComune);

        Task ScriviLineeSuDb(List<Linea> linee);
        Task ScriviLineaSuDb(Linea linea);
        /// <summary>
        /// Linee and Corse are the only entities here with a delete member.
        /// </summary>
        Task CancellaLinea(Linea linea);

        Task ScriviCorseSuDb(List<Corsa> corse);
        Task ScriviCorsaSuDb(Corsa corsa);
        Task CancellaCorsa(Corsa corsa);

        Task<List<Linea>> GetLinee();

        Task<List<Corsa>> GetCorse();


        Task SalvaAuthentication(Authentication auth);

        Task<Authentication> GetAuthentication();


        Task DeleteAuthentication();
        Task<Frazione> EstraiFrazione(int idFrazione);

        Task ScriviPoliSuDb(List<Polo> poli);
        Task ScriviPoloSuDb(Polo polo);

        Task<Polo> EstraiPolo(int idPolo);



        Task<Biglietto> GetBiglietto(string CodiceBiglietto);

        Task<ObservableCollection<DettaglioRapportinoDTO>> GetDettagliRapportino(RapportinoDTO rapportino, int utenteId);

        /// <summary>
        /// Takes an azienda id, and the bool answers for that azienda alone.
        /// </summary>
        Task<bool> ExistPoli(int aziendaId);
        Task CancellaSessione(int id);
        /// <summary>
        /// Returns a List for a ticket code, while GetBiglietto returns a single Biglietto for the
        /// same kind of code.
        /// </summary>
        Task<List<Biglietto>> GetControlliBiglietto(string CodiceBiglietto);
    }
}
