/*
 * Keeps the app's local data on the device: ticket-check sessions, scanned tickets, daily reports,
 * the login record, and the reference data (operators, towns, stops, lines, runs, poles). Each
 * method awaits the singleton `Instance` of the repository it needs. Most reads load a whole table
 * with `GetAsync()` and filter it in memory with LINQ. Tickets point to their session through
 * `SessioneId`. Sessions carry the operator, the town and stop ids, and `UtenteId`. Reports are
 * matched to sessions by calendar date and user. `GetRapportini` (through
 * `CostruisciRapportinoDto`) and `GetDettagliRapportino` join these tables to count valid and
 * invalid tickets. The open-session flag `SessioneAvviata` links `CreaOAggiornaSessione`, which
 * always sets it, with `GetSessioneCorrente` and `TerminaSessione`, which read it.
 */
using AppControlloBiglietti.Data;
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Shared.AppControlli;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Service.Imp
{
    /// <summary>
    /// The class has no fields. Every method fetches its repositories again on each call, so
    /// nothing is cached between calls.
    /// </summary>
    public class LocalDataService : ILocalData
    {
        /// <summary>
        /// Saves the ticket exactly as passed in. The caller must set `SessioneId`, because every
        /// report and session lookup in this class finds tickets by that key.
        /// </summary>
        public async Task AggiungiBigliettoASessione(Biglietto biglietto)
        {
            var repository = await RepositoryBiglietti.Instance;
            await repository.SaveAsync(biglietto);
        }

        /// <summary>
        /// Inserts or updates the report for one user and one calendar day. The match ignores `Id`
        /// and the time of day, so a report stamped in the morning and one stamped in the evening
        /// of the same day count as the same report.
        /// </summary>
        public async Task CreaOAggiornaRapportino(Rapporto rapportino)
        {
            var repository = await RepositoryRapportini.Instance;
            var rapportinoDb = (await repository.GetAsync()).FirstOrDefault(x => x.Data.Date == rapportino.Data.Date && x.UtenteId == rapportino.UtenteId);
            if (rapportinoDb == null)
            {
                await repository.SaveAsync(rapportino);
            }
            else
            {
                rapportinoDb.BigliettiControllati = rapportino.BigliettiControllati;
                rapportinoDb.BigliettiNonValidi = rapportino.BigliettiNonValidi;
                rapportinoDb.BigliettiValidi = rapportino.BigliettiValidi;
                // `MailInviate` can only go up. For example, stored 3 and incoming 1 keeps 3,
                // while incoming 5 stores 5. The ticket counts are overwritten without any such
                // check.
                rapportinoDb.MailInviate = rapportino.MailInviate <= rapportinoDb.MailInviate ? rapportinoDb.MailInviate : rapportino.MailInviate;
                // Saves the stored object, so the row keeps its own `Id`. The incoming report's
                // `Id` is ignored on this path.
                await repository.SaveAsync(rapportinoDb);
            }
        }
        /// <summary>
        /// Builds a new entity from the DTO. It reads `.Id` from the operator and from all four
        /// town and stop objects, so none of them may be null. Fields not set here, such as
        /// `Sincronizzata`, are not copied from the DTO and keep the value a new `Sessione` starts
        /// with.
        /// </summary>
        public async Task CreaOAggiornaSessione(SessioneDTO sessione)
        {
            var repository = await RepositorySessioni.Instance;
            var sessioneDB = new Sessione()
            {
                AziendaId = sessione.Azienda.Id,
                ComuneDiDiscesaId = sessione.ComuneDiDiscesa.Id,
                ComuneDiSalitaId = sessione.ComuneDiSalita.Id,
                Fine = sessione.Fine,
                FrazioneDiDiscesaId = sessione.FrazioneDiDiscesa.Id,
                FrazioneDiSalitaId = sessione.FrazioneDiSalita.Id,
                Inizio = sessione.Inizio,
                UtenteId = sessione.UtenteId,
                SessioneAvviata = true,
            };
            // An `Id` above zero means the row already exists, so its `Id` and `GuidSessione` are
            // kept. A new session gets a fresh Guid. `GetDettagliRapportino` groups manual tickets
            // by `GuidSessione`, so an updated session stays in the same group.
            if (sessione.Id > 0)
            {
                sessioneDB.Id = sessione.Id;
                sessioneDB.GuidSessione = sessione.GuidSessione;
            }
            else
            {
                sessioneDB.GuidSessione = Guid.NewGuid().ToString();
            }
            await repository.SaveAsync(sessioneDB);
        }
        /// <summary>
        /// Copies every stored operator into a new `ObservableCollection`, in the order the
        /// repository returns them.
        /// </summary>
        public async Task<ObservableCollection<Azienda>> EstraiAziende()
        {
            var repository = await RepositoryAziende.Instance;
            var aziende = await repository.GetAsync();
            var listaAziende = new ObservableCollection<Azienda>();
            foreach (var azienda in aziende)
            {
                listaAziende.Add(azienda);
            }
            return listaAziende;
        }

        public async Task<SessioneDTO> GetSessioneCorrente(int UtenteId)
        {
            var repositorySessioni = await RepositorySessioni.Instance;
            var sessioniAvviate = (await repositorySessioni.GetAsync()).Where(sessione => sessione.SessioneAvviata == true && sessione.UtenteId == UtenteId).ToList();

            // If the user has several open sessions, the one with the highest `Id` counts as
            // current.
            var sessioneDb = sessioniAvviate.OrderByDescending(o => o.Id).FirstOrDefault();
            // When no session is open, this returns an empty DTO with the default `Id` instead of
            // null, so callers must check the `Id`.
            SessioneDTO sessioneCorrente = new SessioneDTO();
            if (sessioneDb != null)
            {
                sessioneCorrente = await ConvertiSessioneInDTO(sessioneDb);
            }
            return sessioneCorrente;
        }

        /// <summary>
        /// Expands a stored session into a DTO. Each id of zero is skipped, so that property keeps
        /// the DTO's default value. Any other id is looked up with `GetAsync(id)`.
        /// </summary>
        private async Task<SessioneDTO> ConvertiSessioneInDTO(Sessione sessioneDb)
        {
            SessioneDTO sessioneDTO = new SessioneDTO();
            sessioneDTO.Fine = sessioneDb.Fine;
            sessioneDTO.Id = sessioneDb.Id;
            sessioneDTO.UtenteId = sessioneDb.UtenteId;
            sessioneDTO.GuidSessione = sessioneDb.GuidSessione;
            sessioneDTO.Inizio = sessioneDb.Inizio;
            sessioneDTO.SessioneAvviata = sessioneDb.SessioneAvviata;
            if (sessioneDb.AziendaId > 0)
                sessioneDTO.Azienda = await (await RepositoryAziende.Instance).GetAsync(sessioneDb.AziendaId);
            var repositoryComune = await RepositoryComuni.Instance;
            if (sessioneDb.ComuneDiSalitaId > 0)
                sessioneDTO.ComuneDiSalita = await repositoryComune.GetAsync(sessioneDb.ComuneDiSalitaId);
            if (sessioneDb.ComuneDiDiscesaId > 0)
                sessioneDTO.ComuneDiDiscesa = await repositoryComune.GetAsync(sessioneDb.ComuneDiDiscesaId);
            var repositoryFrazione = await RepositoryFrazioni.Instance;
            if (sessioneDb.FrazioneDiSalitaId > 0)
                sessioneDTO.FrazioneDiSalita = await repositoryFrazione.GetAsync(sessioneDb.FrazioneDiSalitaId);
            if (sessioneDb.FrazioneDiDiscesaId > 0)
                sessioneDTO.FrazioneDiDiscesa = await repositoryFrazione.GetAsync(sessioneDb.FrazioneDiDiscesaId);
            // Loads the whole ticket table on every call. `GetSessioniNonSincronizzate` therefore
            // reads it once for each unsynced session.
            var biglietti = await (await RepositoryBiglietti.Instance).GetAsync();
            sessioneDTO.Biglietti = biglietti.Where((biglietto) => biglietto.SessioneId == sessioneDTO.Id).ToList();                        
            return sessioneDTO;
        }

        /// <summary>
        /// Returns every session not yet synchronised, whether it is still open or already closed,
        /// each expanded with its tickets and referenced entities.
        /// </summary>
        public async Task<List<SessioneDTO>> GetSessioniNonSincronizzate()
        {
           
            var repositorySessioni = await RepositorySessioni.Instance;
            
            var listaSessioni = new List<SessioneDTO>();
            
            var sessioni = await repositorySessioni.GetAsync();
            
            sessioni = sessioni.Where(sessione => !sessione.Sincronizzata).ToList();
       
            foreach (var sessione in sessioni)
            {
                listaSessioni.Add(await ConvertiSessioneInDTO(sessione));
            }
            return listaSessioni;
        }

        public async Task<ObservableCollection<Comune>> RicercaComuni(string ricerca)
        {
            var repository = await RepositoryComuni.Instance;
            // Case-insensitive substring match, done by upper-casing both sides. An empty
            // `ricerca` matches every town, because `Contains("")` is true. A null `ricerca`, or a
            // town with a null `Nome`, throws.
            var comuni = (await repository.GetAsync()).Where((comune) => comune.Nome.ToUpper().Contains(ricerca.ToUpper()));
            var ListaComuni = new ObservableCollection<Comune>();
            foreach (var comune in comuni)
            {
                ListaComuni.Add(comune);
            }
            return ListaComuni;
        }

        public async Task<ObservableCollection<Frazione>> RicercaFrazioni(int idComune, string ricerca)
        {
            var repository = await RepositoryFrazioni.Instance;
            // Same matching as `RicercaComuni`, limited to stops whose `ComuneId` equals
            // `idComune`.
            var frazioni = (await repository.GetAsync()).Where((frazione) => frazione.ComuneId == idComune && frazione.Nome.ToUpper().Contains(ricerca.ToUpper()));
            var ListaFrazioni = new ObservableCollection<Frazione>();
            foreach (var frazione in frazioni)
            {
                ListaFrazioni.Add(frazione);
            }
            return ListaFrazioni;
        }

        /// <summary>
        /// Makes the stored operators mirror the given list. Each one is saved first, and then any
        /// stored operator whose `Id` is not in the list is deleted. An empty list therefore
        /// removes every stored operator.
        /// </summary>
        public async Task ScriviAziendeSuDb(List<Azienda> aziende)
        {
            var repository = await RepositoryAziende.Instance;
            foreach (var azienda in aziende)
            {
                await repository.SaveAsync(azienda);
            }
            var aziendeDaEliminare = (await repository.GetAsync()).Where(x => !aziende.Any(y => y.Id == x.Id)).ToList();
            foreach (var azienda in aziendeDaEliminare)
            {
                await repository.DeleteAsync(azienda);
            }
        }

        /// <summary>
        /// Only saves the given towns. Unlike `ScriviAziendeSuDb`, it never deletes stored towns
        /// that are missing from the list.
        /// </summary>
        public async Task ScriviComuniSuDb(List<Comune> comuni)
        {
            var repository = await RepositoryComuni.Instance;
            foreach (var comune in comuni)
            {
                await repository.SaveAsync(comune);
            }
        }

        /// <summary>
        /// Saves each stop and removes none.
        /// </summary>
        public async Task ScriviFrazioniSuDb(List<Frazione> frazioni)
        {            
            var repository = await RepositoryFrazioni.Instance;
            foreach (var frazione in frazioni)
            {
                await repository.SaveAsync(frazione);
            }
        }

        /// <summary>
        /// Closes every open session of the user and stamps `Fine` with the local time.
        /// </summary>
        public async Task TerminaSessione(int UtenteId)
        {
            var repositorySessioni = await RepositorySessioni.Instance;
            var sessioniAvviate = (await repositorySessioni.GetAsync()).Where(sessione => sessione.SessioneAvviata == true && sessione.UtenteId == UtenteId).ToList();
            if (sessioniAvviate == null) return;

            foreach (var sessione in sessioniAvviate)
            {
                sessione.SessioneAvviata = false;
                sessione.Fine = DateTime.Now;
                // A session with `AziendaId` of zero never had an operator chosen. It is deleted
                // rather than kept, so it never reaches the reports.
                if (sessione.AziendaId == 0)
                    await repositorySessioni.DeleteAsync(sessione);
                else
                    await repositorySessioni.SaveAsync(sessione);
            }


        }

        public async Task ScriviComuneSuDb(Comune comune)
        {
            var repository = await RepositoryComuni.Instance;
            await repository.SaveAsync(comune);
        }

        public async Task ScriviFrazioneSuDb(Frazione frazione)
        {
            var repository = await RepositoryFrazioni.Instance;
            await repository.SaveAsync(frazione);
        }

        /// <summary>
        /// Scans the whole town table instead of using `GetAsync(id)`. Returns null when no town
        /// has that id.
        /// </summary>
        public async Task<Comune> EstraiComune(int idComune)
        {
            var repository = await RepositoryComuni.Instance;
            var comune = (await repository.GetAsync()).FirstOrDefault(c => c.Id == idComune);
            return comune;
        }

        /// <summary>
        /// Saves each line and removes none.
        /// </summary>
        public async Task ScriviLineeSuDb(List<Linea> linee)
        {
            var repository = await RepositoryLinee.Instance;
            foreach (var linea in linee)
            {
                await repository.SaveAsync(linea);
            }
        }

        public async Task ScriviLineaSuDb(Linea linea)
        {
            var repository = await RepositoryLinee.Instance;
            await repository.SaveAsync(linea);
        }

        /// <summary>
        /// Saves each run and removes none.
        /// </summary>
        public async Task ScriviCorseSuDb(List<Corsa> corse)
        {
            var repository = await RepositoryCorse.Instance;
            foreach (var corsa in corse)
            {
                await repository.SaveAsync(corsa);
            }
        }

        public async Task ScriviCorsaSuDb(Corsa corsa)
        {
            var repository = await RepositoryCorse.Instance;
            await repository.SaveAsync(corsa);
        }

        /// <summary>
        /// Returns the repository's list unfiltered.
        /// </summary>
        public async Task<List<Linea>> GetLinee()
        {
            var repository = await RepositoryLinee.Instance;
            var linee = await repository.GetAsync();
            return linee;
        }

        public async Task<List<Corsa>> GetCorse()
        {
            var repository = await RepositoryCorse.Instance;
            var corse = await repository.GetAsync();
            return corse;
        }

        /// <summary>
        /// Marks the record as logged in before saving, which makes it visible to
        /// `GetAuthentication`.
        /// </summary>
        public async Task SalvaAuthentication(Authentication auth)
        {
            var repository = await RepositoryAuthentication.Instance;
            auth.Loggato = true;
            await repository.SaveAsync(auth);
        }

        public async Task<Authentication> GetAuthentication()
        {
            var repository = await RepositoryAuthentication.Instance;
            var autenticazioni = await repository.GetAsync();
            // Returns null when nobody is logged in. If several records are flagged, the first one
            // in repository order is returned.
            var autenticazione = autenticazioni.FirstOrDefault((o) => o.Loggato);
            return autenticazione;
        }

        /// <summary>
        /// Logging out only clears `Loggato` on the current record. The row stays stored.
        /// </summary>
        public async Task DeleteAuthentication()
        {
            var repository = await RepositoryAuthentication.Instance;
            var autenticazione = (await repository.GetAsync()).FirstOrDefault((o) => o.Loggato);
            if (autenticazione == null) return;
            autenticazione.Loggato = false;
            await repository.SaveAsync(autenticazione);
        }

        /// <summary>
        /// Direct lookup by key. The result is null-tested nowhere in this class.
        /// </summary>
        public async Task<Frazione> EstraiFrazione(int idFrazione)
        {
            var repository = await RepositoryFrazioni.Instance;
            var frazione = await repository.GetAsync(idFrazione);
            return frazione;
        }


        /// <summary>
        /// Saves each pole and removes none.
        /// </summary>
        public async Task ScriviPoliSuDb(List<Polo> poli)
        {
            var repository = await RepositoryPoli.Instance;
            foreach (var polo in poli)
            {
                await repository.SaveAsync(polo);
            }
        }

        public async Task ScriviPoloSuDb(Polo polo)
        {
            var repository = await RepositoryPoli.Instance;
            await repository.SaveAsync(polo);
        }

        public async Task<Polo> EstraiPolo(int idPolo)
        {
            var repository = await RepositoryPoli.Instance;
            var polo = await repository.GetAsync(idPolo);
            return polo;
        }
        /// <summary>
        /// Returns one DTO per operator for each report of the user. Any exception while loading
        /// gives an empty collection.
        /// </summary>
        public async Task<ObservableCollection<RapportinoDTO>> GetRapportini(DateTime? data, int utenteId)
        {
            try
            {
                var repositoryRapportini = await RepositoryRapportini.Instance;
                var rapportini = await repositoryRapportini.GetAsync();
                // With a date, only reports on that calendar day are kept. Without one, the
                // condition is a date later than today minus 15 days. For example, on the 20th of
                // a month the 6th through the 20th pass, and any later date passes too.
                if (data != null)
                {
                    rapportini = rapportini.Where(rapportino => rapportino.Data.Date == data.Value.Date).ToList();
                }
                else
                {
                    rapportini = rapportini.Where(rapportino => rapportino.Data.Date > DateTime.Today.AddDays(-15)).ToList();
                }
                rapportini = rapportini.Where(o => o.UtenteId == utenteId).ToList();
                var listaRapportini = new ObservableCollection<RapportinoDTO>();
                // Reports are sorted newest first and grouped by their full `Data` value, time
                // included. Only reports with an identical timestamp collapse into one.
                foreach (var rapportino in rapportini.OrderByDescending(o => o.Data).GroupBy(g => g.Data).Select(p => p.First()))
                {
                    // A report whose DTOs fail to build, for example because its operator is
                    // missing, is skipped silently and the rest are still returned.
                    try
                    {
                        var rapportiniDTO = await CostruisciRapportinoDto(rapportino, utenteId);
                        foreach (var rapportinoDTO in rapportiniDTO)
                        {
                            listaRapportini.Add(rapportinoDTO);
                        }
                    }
                    catch
                    {
                    }
                }
                return listaRapportini;
            }
            catch
            {
                return new ObservableCollection<RapportinoDTO>();
            }
        }

        /// <summary>
        /// Builds one summary DTO for each operator the user worked with on the report's day, by
        /// grouping that day's sessions on `AziendaId`.
        /// </summary>
        private async Task<List<RapportinoDTO>> CostruisciRapportinoDto(Rapporto rapportino, int utenteId)
        {
            var repositoryBiglietti = await RepositoryBiglietti.Instance;
            var repositorySessioni = await RepositorySessioni.Instance;
            var repositoryAziende = await RepositoryAziende.Instance;
            var aziende = await repositoryAziende.GetAsync();

            var sessioni = await repositorySessioni.GetAsync();

            // The session opened empty after a closing has no company yet and is left out.
            sessioni = sessioni.Where((sessione) => sessione.Inizio.Date == rapportino.Data.Date && sessione.UtenteId == utenteId && sessione.AziendaId > 0).ToList();
            var listaRapportini = new List<RapportinoDTO>();
            foreach (var sessioniAzienda in sessioni.GroupBy((o) => o.AziendaId).Select(p => p.ToList()))
            {
                var ListaBigliettiTrasmessi = new List<Biglietto>();
                var ListaBigliettiValidi = new List<Biglietto>();
                var ListaBigliettiNonValidi = new List<Biglietto>();
                var ListaBiglietti = new List<Biglietto>();
                // First throws when the operator is not stored. GetRapportini catches this and
                // drops that report.
                var azienda = aziende.First(o => o.Id == sessioniAzienda.First(s => s.AziendaId > 0)?.AziendaId);
                // Sessions are walked in start order. Each pass reloads the ticket table and adds
                // that session's tickets to the totals: all tickets, synchronised tickets, tickets
                // where `BigliettoValido` is false, and tickets where it is true.
                foreach (var sessione in sessioniAzienda.OrderBy(o => o.Inizio))
                {
                    var ListaBigliettiSessione = (await repositoryBiglietti.GetAsync()).Where((biglietto) => biglietto.SessioneId == sessione.Id).ToList();
                    var ListaBigliettiTrasmessiSessione = ListaBigliettiSessione.Where((biglietto) => biglietto.Sincronizzato == true).ToList();
                    var ListaBigliettiNonValidiSessione = ListaBigliettiSessione.Where((biglietto) => biglietto.BigliettoValido == false).ToList();
                    var ListaBigliettiValidiSessione = ListaBigliettiSessione.Where((biglietto) => biglietto.BigliettoValido == true).ToList();
                    ListaBigliettiTrasmessi.AddRange(ListaBigliettiTrasmessiSessione);
                    ListaBigliettiValidi.AddRange(ListaBigliettiValidiSessione);
                    ListaBigliettiNonValidi.AddRange(ListaBigliettiNonValidiSessione);
                    ListaBiglietti.AddRange(ListaBigliettiSessione);
                }
                string stato = "parzialmente";
                StatoTrasmissione trasmissione = StatoTrasmissione.Parziale;
                // The status is "total" only when every ticket has been synchronised. An operator
                // with no tickets gives 0 == 0, so it also counts as fully transmitted.
                if (ListaBigliettiTrasmessi.Count == ListaBiglietti.Count)
                {
                    trasmissione = StatoTrasmissione.Totale;
                    stato = "totalmente";
                }
                var codiciBiglietti = new List<Biglietto>();

                var rapportiniDb = await (await RepositoryRapportini.Instance).GetAsync();
                // Every stored report of that day and user is gathered, so the `MailInviate` set
                // below is their sum. `CreaOAggiornaRapportino` normally keeps one report per day
                // and user.
                rapportiniDb = rapportiniDb.Where(r => r.Data.Date == rapportino.Data.Date && r.UtenteId == utenteId).ToList();

                await this.GetAuthentication();
                // All operator DTOs of one day share the report's `Id`, `Data` and `MailInviate`.
                // The title joins the operator's id and the date as eight digits (year, month,
                // day). For operator 7 it starts "Rapportino N. 7-".
                listaRapportini.Add(new RapportinoDTO() { Id = rapportino.Id, Data = rapportino.Data, MailInviate = rapportiniDb.Sum(s => s.MailInviate), StatoTrasmissione = trasmissione, Titolo = $"Rapportino N. {azienda.Id}-{rapportino.Data.ToString("yyyyMMdd")}", Trasmissione = stato, BigliettiControllati = ListaBiglietti.Count, BigliettiValidi = ListaBigliettiValidi.Count, BigliettiNonValidi = ListaBigliettiNonValidi.Count, CodiciBiglietti = codiciBiglietti, Azienda = azienda.Nome, AziendaId = azienda.Id });
            }
            return listaRapportini;
        }

        /// <summary>
        /// Only `Data` is read from the passed report. Sessions of every operator for that user and
        /// day are included, and they are split into automatic rows and manual rows.
        /// </summary>
        public async Task<ObservableCollection<DettaglioRapportinoDTO>> GetDettagliRapportino(RapportinoDTO rapportino, int utenteId)
        {
            var repositoryBiglietti = await RepositoryBiglietti.Instance;
            var repositorySessioni = await RepositorySessioni.Instance;
            var repositoryCorse = await RepositoryCorse.Instance;

            var repositoryAziende = await RepositoryAziende.Instance;
            var repositoryComuni = await RepositoryComuni.Instance;
            var repositoryFrazioni = await RepositoryFrazioni.Instance;
            var sessioni = await repositorySessioni.GetAsync();
            sessioni = sessioni.Where((sessione) => sessione.Inizio.Date == rapportino.Data.Date && sessione.UtenteId == utenteId).ToList();
            var biglietti = await repositoryBiglietti.GetAsync();
            var corse = await repositoryCorse.GetAsync();
            var aziende = await repositoryAziende.GetAsync();
            var comuni = await repositoryComuni.GetAsync();
            var frazioni = await repositoryFrazioni.GetAsync();

            // Automatic rows come from sessions with no boarding town. Their tickets are grouped
            // by `IdCorsa`, giving one row per run labelled with the run name. The operator is
            // taken from the first session in the group. Both times are `DateTime.MinValue`
            // because these sessions record no boarding or alighting time.
            var bigliettiAutomatici = (from sessione in sessioni
                                       where sessione.ComuneDiSalitaId == 0
                                       join biglietto in biglietti on sessione.Id equals biglietto.SessioneId
                                       group (Sessione: sessione, Biglietto: biglietto) by biglietto.IdCorsa into g
                                       let primaSessione = g.FirstOrDefault().Sessione
                                       let azienda = aziende.FirstOrDefault(o => o.Id == primaSessione.AziendaId)
                                       let corsa = corse.FirstOrDefault(o => o.Id == g.Key)
                                       select new DettaglioRapportinoDTO
                                       {
                                           Azienda = azienda?.Nome
                                           ,
                                           DataDiscesa = DateTime.MinValue,
                                           DataSalita = DateTime.MinValue,
                                           Raggruppamento = corsa?.Nome
                                           ,
                                           BigliettiControllati = g.Count(),
                                           BigliettiNonValidi = g.Count((p) => p.Biglietto.BigliettoValido == false),
                                           BigliettiValidi = g.Count((p) => p.Biglietto.BigliettoValido == true),
                                           CodiciBiglietti = g.Where((p) => p.Biglietto.BigliettoValido == false).Select(x => { x.Biglietto.Motivazione = "nonvalidorosso.png"; return x.Biglietto; }).ToList()
                                       }).ToList();
            // Manual rows need both the boarding town and the alighting town set, so a session
            // with only one of them appears in neither list. Tickets are grouped by
            // `GuidSessione`, and the first session supplies the operator, the times and the
            // route.
            var bigliettiManuale = (from sessione in sessioni
                where sessione.ComuneDiSalitaId > 0 && sessione.ComuneDiDiscesaId > 0
                join biglietto in biglietti on sessione.Id equals biglietto.SessioneId
                group (Sessione: sessione, Biglietto: biglietto) by sessione.GuidSessione into g
                let primaSessione = g.FirstOrDefault().Sessione
                let azienda = aziende.FirstOrDefault(o => o.Id == primaSessione.AziendaId)
                let comuneSalita = comuni.FirstOrDefault(o => o.Id == primaSessione.ComuneDiSalitaId)
                let fermataSalita = frazioni.FirstOrDefault(o => o.Id == primaSessione.FrazioneDiSalitaId)
                let comuneDiscesa = comuni.FirstOrDefault(o => o.Id == primaSessione.ComuneDiDiscesaId)
                let fermataDiscesa = frazioni.FirstOrDefault(o => o.Id == primaSessione.FrazioneDiDiscesaId)
                select new DettaglioRapportinoDTO
                {
                    Azienda = azienda?.Nome,
                    DataSalita = primaSessione.Inizio,
                    DataDiscesa = primaSessione.Fine,
                    Raggruppamento = comuneSalita.Nome + " " + fermataSalita?.Nome + " - " + comuneDiscesa.Nome + " " +
                                     fermataDiscesa?.Nome,
                    BigliettiControllati = g.Count(),
                    BigliettiNonValidi = g.Count((p) => p.Biglietto.BigliettoValido == false),
                    BigliettiValidi = g.Count((p) => p.Biglietto.BigliettoValido == true),
                    CodiciBiglietti = g.Where((p) => p.Biglietto.BigliettoValido == false).Select(x => { x.Biglietto.Motivazione = "nonvalidorosso.png"; return x.Biglietto; }).ToList()
                }).ToList();



            // Automatic rows come first, then manual rows, each in the order its query produced
            // them.
            var observableRapportini = new ObservableCollection<DettaglioRapportinoDTO>();
            foreach (var dettaglio in bigliettiAutomatici)
            {
                observableRapportini.Add(dettaglio);
            }
            foreach (var dettaglio in bigliettiManuale)
            {
                observableRapportini.Add(dettaglio);
            }
            return observableRapportini;
        }

        public async Task<bool> ExistPoli(int aziendaId)
        {
            var repositoryPoli = await RepositoryPoli.Instance;
            var repositoryLinee = await RepositoryLinee.Instance;

            var poli = await repositoryPoli.GetAsync();
            var linee = await repositoryLinee.GetAsync();
            // True only when the operator has at least one pole and at least one stored line, of
            // any operator, has a non-null `Codice`.
            return poli != null && poli.Any(o => o.IdAzienda == aziendaId) && linee != null && linee.Any((l) => l.Codice != null);
        }


        public async Task<Biglietto> GetBiglietto(string CodiceBiglietto)
        {
            var repositoryBiglietti = await RepositoryBiglietti.Instance;

            // Several checks can share one ticket code. This returns the last match in repository
            // order, or null when there is none.
            var bigliettoEstratto = (await repositoryBiglietti.GetAsync()).Where(o => o.Numero == CodiceBiglietto).LastOrDefault();

            return bigliettoEstratto;
        }

        public async Task<List<Biglietto>> GetControlliBiglietto(string CodiceBiglietto)
        {
            var repositoryBiglietti = await RepositoryBiglietti.Instance;

            // Returns every stored check of the code, or an empty list when there are none.
            var bigliettoEstratto = (await repositoryBiglietti.GetAsync()).Where(o => o.Numero == CodiceBiglietto).ToList();

            return bigliettoEstratto;
        }

        public async Task CancellaSessione(int id)
        {
            var repository = await RepositorySessioni.Instance;
            // A missing id is a no-op instead of an error.
            var sessioneDb = await repository.GetAsync(id);
            if (sessioneDb == null) return;
            await repository.DeleteAsync(sessioneDb);
        }

        /// <summary>
        /// Deletes the run object exactly as passed in, with no lookup first.
        /// </summary>
        public async Task CancellaCorsa(Corsa corsa)
        {
            var repository = await RepositoryCorse.Instance;
            await repository.DeleteAsync(corsa);
        }

        public async Task CancellaLinea(Linea linea)
        {
            var repository = await RepositoryLinee.Instance;
            await repository.DeleteAsync(linea);
        }
    }

}
