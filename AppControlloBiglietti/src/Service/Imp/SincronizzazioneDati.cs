/*
 * Copies reference data (comuni, frazioni, corse, linee, poli) from the remote source into the
 * local database and sends the locally stored ticket checks to the remote side. The reference and
 * ticket methods work only when Xamarin.Essentials reports Internet access. Without it, the
 * reference methods skip everything and return true, while SincronizzaBiglietto returns false.
 * Each reference method reads the current local rows from a singleton repository, compares them by
 * Id with the API list and writes through ILocalData. For corse and linee it also deletes local
 * rows missing from the API or lacking a Codice. Tickets are sent one at a time and flagged
 * Sincronizzato only after the remote call succeeds, so unsent ones are retried on a later call.
 */
using AppControlloBiglietti.Data;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Shared.AppControlli;
using AppControlloBiglietti.Shared.Controllo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace AppControlloBiglietti.Service.Imp
{
    public class SincronizzazioneDati : IDataSyncronization
    {
        /// <summary>
        /// Writes and deletes of reference data go through this. Current local rows are read from
        /// each repository's Instance singleton instead.
        /// </summary>
        private readonly ILocalData datiLocali;
        /// <summary>
        /// Supplies the API lists for reference data and receives each ticket check.
        /// </summary>
        private readonly IRemoteData datiRemoti;

        public SincronizzazioneDati(ILocalData datiLocali, IRemoteData datiRemoti)
        {
            this.datiLocali = datiLocali;
            this.datiRemoti = datiRemoti;
        }

        public async Task<bool> SincronizzaSessioni()
        {
            List<SessioneDTO> sessioni = await datiLocali.GetSessioniNonSincronizzate();

            return true;
        }

        /// <summary>
        /// Adds the comuni the API has and the local table lacks, matching by Id only. Rows already
        /// stored are neither updated nor deleted here.
        /// </summary>
        public async Task<bool> SincronizzaComuni()
        {
            // Without Internet the method returns true without doing anything, so true does not
            // mean a sync took place.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                RepositoryComuni repository = await RepositoryComuni.Instance;
                List<Comune> comuni = await repository.GetAsync();
                List<Comune> comuniApi = await datiRemoti.EstraiComuni();
                // With nothing stored locally, the whole API list is written in one call instead
                // of row by row.
                if (comuni == null || comuni.Count == 0)
                {
                    await datiLocali.ScriviComuniSuDb(comuniApi);
                }
                else
                {
                    // Stops with false and leaves the local rows untouched.
                    if (comuniApi == null)
                        return false;

                    // Example: local Ids {1, 2} and API Ids {2, 3} insert only 3; row 1 stays.
                    List<Comune> comuniDaInserire = comuniApi.Where(x => comuni.Any(y => y.Id == x.Id) == false).ToList();
                    foreach (Comune comune in comuniDaInserire)
                    {
                        await datiLocali.ScriviComuneSuDb(comune);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SincronizzaComuni: bulk write when the local table is empty, otherwise
        /// insert only the Ids it lacks.
        /// </summary>
        public async Task<bool> SincronizzaFrazioni()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                RepositoryFrazioni repository = await RepositoryFrazioni.Instance;
                List<Frazione> frazioni = await repository.GetAsync();
                List<Frazione> frazioniApi = await datiRemoti.EstraiFrazioni();
                if (frazioni == null || frazioni.Count == 0)
                {
                    await datiLocali.ScriviFrazioniSuDb(frazioniApi);
                }
                else
                {
                    if (frazioniApi == null)
                        return false;

                    List<Frazione> frazioniDaInserire = frazioniApi.Where(x => frazioni.Any(y => y.Id == x.Id) == false).ToList();
                    foreach (Frazione frazione in frazioniDaInserire)
                    {
                        await datiLocali.ScriviFrazioneSuDb(frazione);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Makes local corse follow the API. It deletes local rows whose Id the API lacks or whose
        /// Codice is null, then inserts the API rows that have no local counterpart with a Codice.
        /// </summary>
        public async Task<bool> SincronizzaCorse()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                RepositoryCorse repository = await RepositoryCorse.Instance;
                List<Corsa> corse = await repository.GetAsync();
                List<Corsa> corseApi = await datiRemoti.EstraiCorse();

                if (corse == null || corse.Count == 0)
                {
                    await datiLocali.ScriviCorseSuDb(corseApi);
                }
                else
                {
                    // The insert filter below reads the list loaded before deletion. An Id removed
                    // for a null Codice is therefore selected again and rewritten from the API
                    // after its deletion.
                    if (corseApi == null)
                        return false;

                    //prima gli elimino
                    List<Corsa> corseDaCancellare = corse.Where(x => corseApi.Any(y => y.Id == x.Id) == false || x.Codice == null).ToList();
                    foreach (Corsa corsa in corseDaCancellare)
                    {
                        await datiLocali.CancellaCorsa(corsa);
                    }
                  

                    // Example: local {5 with Codice null, 6 with "B"} and API {5, 6, 7}. Row 5 is
                    // deleted and then written again from the API, 7 is inserted and 6 is left
                    // alone.
                    List<Corsa> corseDaInserire = corseApi.Where(x => corse.Any(y => y.Id == x.Id && y.Codice != null) == false).ToList();
                    foreach (Corsa corsa in corseDaInserire)
                    {
                        await datiLocali.ScriviCorsaSuDb(corsa);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same delete-then-insert scheme as SincronizzaCorse, applied to linee.
        /// </summary>
        public async Task<bool> SincronizzaLinee()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                RepositoryLinee repository = await RepositoryLinee.Instance;
                List<Linea> linee = await repository.GetAsync();
                List<Linea> lineeApi = await datiRemoti.EstraiLinee();

                if (linee == null || linee.Count == 0)
                {
                    await datiLocali.ScriviLineeSuDb(lineeApi);
                }
                else
                {
                    if (lineeApi == null)
                        return false;

                    
                    // Example: local {1, 2 with Codice null} and API {2, 3}. Row 1 is deleted
                    // because the API lacks it; row 2 is deleted because its Codice is null.
                    List<Linea> lineeDaCancellare = linee.Where(x => lineeApi.Any(y => y.Id == x.Id) == false || x.Codice == null).ToList();
                    foreach (Linea linea in lineeDaCancellare)
                    {
                        await datiLocali.CancellaLinea(linea);
                    }

                    // Continuing the example: 2 and 3 are inserted, because neither has a local
                    // match with a Codice.
                    List<Linea> lineeDaInserire = lineeApi.Where(x => linee.Any(y => y.Id == x.Id && y.Codice != null) == false).ToList();
                    foreach (Linea linea in lineeDaInserire)
                    {
                            await datiLocali.ScriviLineaSuDb(linea);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same scheme as SincronizzaComuni: bulk write when the local table is empty, otherwise
        /// insert only the Ids it lacks.
        /// </summary>
        public async Task<bool> SincronizzaPoli()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                RepositoryPoli repository = await RepositoryPoli.Instance;
                List<Polo> poli = await repository.GetAsync();
                List<Polo> poliApi = await datiRemoti.EstraiPoli();
                if (poli == null || poli.Count == 0)
                {
                    await datiLocali.ScriviPoliSuDb(poliApi);
                }
                else
                {
                    if (poliApi == null)
                        return false;

                    List<Polo> poliDaInserire = poliApi.Where(x => poli.Any(y => y.Id == x.Id) == false).ToList();
                    foreach (Polo polo in poliDaInserire)
                    {
                        await datiLocali.ScriviPoloSuDb(polo);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sends every pending check that the session rule allows. The UtenteId argument goes into
        /// each payload, while the role rule uses the user stored on the ticket's session. It
        /// returns true when the loop finishes, even if some sends were refused.
        /// </summary>
        public async Task<bool> SincronizzaBiglietto(int UtenteId)
        {
            // Any exception, such as a missing session or user, ends the pass with false. Tickets
            // flagged before that point keep their flag.
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    RepositoryBiglietti repository = await RepositoryBiglietti.Instance;
                    RepositorySessioni sessioneRepository = await RepositorySessioni.Instance;
                    RepositoryAuthentication utenteRepository = await RepositoryAuthentication.Instance;
                    // Loads the whole table and filters pending rows in memory.
                    List<Biglietto> biglietti = (await repository.GetAsync()).Where(b => !b.Sincronizzato).ToList();
                    foreach (Biglietto biglietto in biglietti)
                    {
                        Sessione sessione = await sessioneRepository.GetAsync(biglietto.SessioneId);
                        Authentication utente = await utenteRepository.GetAsync(sessione.UtenteId);
                        // Pending checks of the same session made after this one.
                        int numeroControlliSessione = (await repository.GetAsync())
                                                                      .Where(b => !b.Sincronizzato && b.SessioneId == biglietto.SessioneId && b.Id > biglietto.Id)
                                                                      .Count();

                        // Example: session 7 has pending tickets 10, 11 and 12, ComuneDiDiscesaId
                        // 0, and a user who is not Autista. The counts are 2, 1 and 0, so only 12
                        // is sent in this pass. Tickets 10 and 11 stay pending, and the table is
                        // reloaded for every ticket.
                        if ((utente.Ruolo == (int)RuoliUtenteApp.Autista) ||  // se autista, invia ogni biglietto
                            (sessione.ComuneDiDiscesaId != 0) ||              // se biglietto della sessione disabilitata, invia tutto
                            numeroControlliSessione == 0)                     // se sessione disabilitata, invia l'ultimo biglietto, che ha 0 come ComuneDiDiscesaId
                        {
                            // The inspector's explicit outcome takes precedence. Otherwise the
                            // outcome comes from whether Validita has a value. An Autista sends
                            // no session block.
                            DettaglioControlloBiglietto controlloBiglietto = new DettaglioControlloBiglietto()
                            {
                                CodiceBiglietto = biglietto.Numero,
                                AziendaId = biglietto.IdAzienda,
                                ConnettoreId = biglietto.IdConnettore,
                                BigliettoId = biglietto.Id,
                                DataControllo = biglietto.DataControlloBiglietto,
                                Esito = biglietto.EsitoControlloControllore ?? (biglietto.Validita == null ? EsitoControllo.Valido : EsitoControllo.NonValido),
                                Obliterato = biglietto.Obliterato,
                                MotivazioneNonValido = biglietto.Validita,
                                UtenteId = UtenteId,
                                SessioneControllo = utente.Ruolo == (int)RuoliUtenteApp.Autista || sessione == null ? null : new SessioneControllo()
                                {
                                    SessioneId = sessione.GuidSessione,
                                    DataSalita = sessione.Inizio,
                                    ComuneSalitaId = sessione.ComuneDiSalitaId,
                                    FrazioneDiscesaId = sessione.FrazioneDiDiscesaId,
                                    DataDiscesa = sessione.Fine == DateTime.MinValue ? DateTime.Now : sessione.Fine,
                                    ComuneDiscesaId = sessione.ComuneDiDiscesaId,
                                    FrazioneSalitaId = sessione.FrazioneDiSalitaId
                                }
                            };

                            // The payload is built above. A session whose Fine is still
                            // DateTime.MinValue reports the current time as DataDiscesa.
                            bool bigliettoSincronizzato = await datiRemoti.InviaControlloBiglietto(controlloBiglietto);

                            // Only a successful send flags and saves the ticket. A refused one
                            // stays pending for the next call.
                            if (bigliettoSincronizzato)
                            {
                                biglietto.Sincronizzato = true;
                                await repository.SaveAsync(biglietto);
                            }
                        }
                    }
                    return true;
                }
                else { return false; }
            }
            catch
            {
                // Swallows the exception, so callers see only false with no detail.
                return false;
            }
        }
    }
}
