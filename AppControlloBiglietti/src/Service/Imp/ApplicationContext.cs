/*
 * Login or GetAutentication has to run first. They set the token and user id in the shared
 * parameters and fill utenteCollegato. The session, report, line and company methods read
 * utenteCollegato, so before a login or after Logout they throw NullReferenceException. Reference
 * data comes from the local store, which Login fills through the synchronisation. Ticket checks
 * combine the decoded QR code, the local town names, the server's answer and, for season passes,
 * its remaining trips. Checks are written locally before each upload.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Dto;
using AppControlloBiglietti.Models.Extensions;
using AppControlloBiglietti.Shared.AppControlli;
using AppControlloBiglietti.Shared.Applicazione;
using AppControlloBiglietti.Shared.Configurazione;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.Shared.ImpostazioniSistema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Service.Imp
{
    /// <summary>
    /// Joins the local store, the remote service and the synchronisation for the view models. It
    /// keeps the connected user, so every session and report call is made on that user's behalf.
    /// </summary>
    public class ApplicationContext : IApplicationContext
    {
        private readonly ILocalData datiLocali;
        private readonly IRemoteData datiRemoti;
        private readonly IDataSyncronization sincronizzazione;
        private readonly IParametriApplicazione parametriApplicazione;
        /// <summary>
        /// Set by Login and GetAutentication, set to null by Logout, and null before either of them
        /// has run.
        /// </summary>
        private Utente utenteCollegato;

        public ApplicationContext(ILocalData datiLocali, IRemoteData datiRemoti, IDataSyncronization sincronizzazione, IParametriApplicazione parametriApplicazione)
        {
            this.datiLocali = datiLocali;
            this.datiRemoti = datiRemoti;
            this.sincronizzazione = sincronizzazione;
            this.parametriApplicazione = parametriApplicazione;
        }

        /// <summary>
        /// On a successful login the user is stored with its token, then the reference data and
        /// the pending checks are synchronised.
        /// </summary>
        public async Task<bool> Login(string userName, string password)
        {
            RisultatoLogin risultato = await datiRemoti.Login(userName, password);
            // A null result or a refused login returns false before anything is stored, and the
            // token is left as it was.
            if (risultato == null || !risultato.Eseguito)
                return false;

            parametriApplicazione.SetToken(risultato.Token);
            DatiUtente datiUtente = await datiRemoti.GetDatiUtenteCorrente();
            utenteCollegato = datiUtente.ConvertiInUtenteApp();
            parametriApplicazione.SetUtenteId(utenteCollegato.Id);

            // Fornitori is kept as the supplier ids joined by ','.
            await datiLocali.SalvaAuthentication(new Authentication()
            {
                Id = utenteCollegato.Id,
                Ruolo = (int)utenteCollegato.Ruolo,
                IdAzienda = utenteCollegato.IdAzienda,
                Azienda = utenteCollegato.Azienda,
                Abilitato = utenteCollegato.Abilitato,
                Denominazione = utenteCollegato.Denominazione,
                DescrizioneAggiuntiva = utenteCollegato.DescrizioneAggiuntiva,
                Email = utenteCollegato.Email,
                Matricola = utenteCollegato.Matricola,
                Telefono = utenteCollegato.Telefono,
                Fornitori = string.Join(",", utenteCollegato.Fornitori.Select(f => f.Id)),
                Token = risultato.Token
            });

            // Each synchronisation is awaited in turn. If one throws, the exception leaves Login,
            // but the login saved above stays stored.
            List<DatiAzienda> aziende = await datiRemoti.EstraiAziende();
            await datiLocali.ScriviAziendeSuDb(aziende.Select(a => new Azienda() { Id = a.Id, Nome = a.Denominazione }).ToList());
            await sincronizzazione.SincronizzaComuni();
            await sincronizzazione.SincronizzaFrazioni();
            await sincronizzazione.SincronizzaLinee();
            await sincronizzazione.SincronizzaCorse();
            await sincronizzazione.SincronizzaPoli();
            // The user's pending checks are uploaded last, after all the reference data.
            await sincronizzazione.SincronizzaBiglietto(utenteCollegato.Id);
            return true;
        }

        public string GetLinkRecuperoPassword()
        {
            return $"{parametriApplicazione.GetApiBaseAddress()}Account/RecuperoPassword";
        }

        public async Task Logout()
        {
            // The stored login is removed first, then the in-memory token, user id and user are
            // reset.
            await datiLocali.DeleteAuthentication();
            parametriApplicazione.SetToken(null);
            parametriApplicazione.SetUtenteId(0);
            utenteCollegato = null;
        }

        public string GetToken()
        {
            return parametriApplicazione.GetToken();
        }

        public string GetVersion()
        {
            // Version.ToString gives all four parts, major.minor.build.revision.
            return typeof(ApplicationContext).Assembly.GetName().Version.ToString();
        }

        public Utente GetUtenteCollegato()
        {
            return utenteCollegato;
        }

        /// <summary>
        /// The user's companies are its own and those of its suppliers.
        /// </summary>
        public async Task<ObservableCollection<Azienda>> EstraiAziende(int UtenteId)
        {
            // The id list is built once, outside the filter, rather than once per company. Only
            // companies stored at login can match.
            List<int> idAziende = IdAziendeUtente();
            return new ObservableCollection<Azienda>((await datiLocali.EstraiAziende()).Where(a => idAziende.Contains(a.Id)));
        }

        public Task<ObservableCollection<Comune>> GetComuniDiSalita(string search)
        {
            return datiLocali.RicercaComuni(search);
        }

        public Task<ObservableCollection<Frazione>> GetFrazioniDiSalita(int idComuneDiSalita, string search)
        {
            return datiLocali.RicercaFrazioni(idComuneDiSalita, search);
        }

        /// <summary>
        /// Returns null when the text is too short to be a ticket code. Otherwise the ticket starts
        /// valid and each failed rule makes it invalid with its reason.
        /// </summary>
        public async Task<Biglietto> ControllaQRCode(string QRCode, SessioneDTO sessione)
        {
            if (QRCode.Length < 132)
                return null;

            Biglietto biglietto = QRCode.ConvertiQRCodeInTitoloViaggio();
            // Each failed rule below overwrites Validita, so when several fail the last one wins.
            // For example, a ticket out of its hours and not issued ends as NonTrovato.
            biglietto.BigliettoValido = true;
            biglietto.SessioneId = sessione.Id;
            biglietto.Da = await NomeLocalita(biglietto.IdComunePartenza, biglietto.IdFrazionePartenza);
            biglietto.A = await NomeLocalita(biglietto.IdComuneArrivo, biglietto.IdFrazioneArrivo);

            // The ticket's times are compared as they are, with no zone conversion. With departure
            // 10:00 and arrival 11:30, a check at 11:45 or at 9:50 sets DataOraNonValida.
            DateTime adesso = GetNowRomeTime();
            if (adesso < biglietto.DataOraPartenza || adesso > biglietto.DataOraArrivo)
            {
                biglietto.BigliettoValido = false;
                biglietto.Validita = MotivazioniNonValido.DataOraNonValida;
                biglietto.Motivazione = biglietto.Motivazione.AddMotivazione("Data e ora non valida");
            }

            Biglietto bigliettoApi = await datiRemoti.ControllaBiglietto(biglietto.Numero, biglietto.IdAzienda, biglietto.IdConnettore);
            biglietto.UnisciDatiBiglietto(bigliettoApi);
            // A null answer does not make the ticket invalid. Only an answer with Esiste false
            // does.
            if (bigliettoApi != null && !bigliettoApi.Esiste)
            {
                biglietto.BigliettoValido = false;
                biglietto.Validita = MotivazioniNonValido.NonTrovato;
                biglietto.Motivazione = biglietto.Motivazione.AddMotivazione("Biglietto non emesso");
            }

            if (biglietto.IsAbbonamento)
            {
                biglietto.UnisciInformazioniAbbonamento(await datiRemoti.GetCorseAbbonamento(biglietto.Numero, biglietto.IdAzienda, biglietto.IdConnettore));
                // Zero or fewer remaining trips make the season pass invalid.
                if (biglietto.CorseRimanenti <= 0)
                {
                    biglietto.BigliettoValido = false;
                    biglietto.Validita = MotivazioniNonValido.CorseTerminate;
                    biglietto.Motivazione = biglietto.Motivazione.AddMotivazione("Abbonamento non valido, corse terminate");
                }
            }

            // Without the server, the last check stored on this device tells when it was checked.
            if (bigliettoApi == null)
            {
                Biglietto ultimoControllo = await datiLocali.GetBiglietto(biglietto.Numero);
                if (ultimoControllo != null)
                    biglietto.ControllatoIl = ultimoControllo.DataControlloBiglietto.ToString("dd/MM/yyyy 'ore' HH:mm", CultureInfo.InvariantCulture);
            }
            return biglietto;
        }

        public Task<ObservableCollection<RapportinoDTO>> GetRapportini(DateTime? data)
        {
            return datiLocali.GetRapportini(data, utenteCollegato.Id);
        }

        public Task<ObservableCollection<DettaglioRapportinoDTO>> GetDettaglioRapportino(RapportinoDTO rapportino)
        {
            return datiLocali.GetDettagliRapportino(rapportino, utenteCollegato.Id);
        }

        /// <summary>
        /// Lines of the user's companies whose description holds the text, ignoring case.
        /// </summary>
        public async Task<List<Linea>> GetLinee(int idUtente, string search)
        {
            List<int> idAziende = IdAziendeUtente();
            // Example: the search "ro" keeps "Linea Roma" for a line of one of the user's
            // companies. An empty search keeps every line of those companies.
            return (await datiLocali.GetLinee()).Where(l => idAziende.Contains(l.IdAzienda) && ContieneTesto(l.Descrizione, search)).ToList();
        }

        public async Task<List<Corsa>> GetCorse(int idLinea, string search)
        {
            // Trips are filtered only by line id and text, not by company.
            return (await datiLocali.GetCorse()).Where(c => c.IdLinea == idLinea && ContieneTesto(c.Descrizione, search)).ToList();
        }

        public Task<ObservableCollection<DettaglioOccupazionePosti>> GetOccupazione(DateTime data, int idLinea, int idCorsa)
        {
            // Seat occupation is always asked of the server, with no local copy.
            return datiRemoti.GetOccupazione(data, idLinea, idCorsa);
        }

        public Task<SessioneDTO> GetSessioneCorrente()
        {
            return datiLocali.GetSessioneCorrente(utenteCollegato.Id);
        }

        /// <summary>
        /// A stored session without tickets is deleted.
        /// </summary>
        public async Task<bool> SessioneVuotaECancellata()
        {
            SessioneDTO sessione = await datiLocali.GetSessioneCorrente(utenteCollegato.Id);
            // An Id above 0 is taken as a session that is stored. Its Biglietti must not be null
            // for the check to run.
            if (sessione.Id > 0 && !sessione.Biglietti.Any())
            {
                await datiLocali.CancellaSessione(sessione.Id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks still pending are uploaded once the session is closed.
        /// </summary>
        public async Task TerminaSessione()
        {
            // The session is closed locally before the upload, so closing holds even if the upload
            // fails.
            await datiLocali.TerminaSessione(utenteCollegato.Id);
            await sincronizzazione.SincronizzaBiglietto(utenteCollegato.Id);
        }

        public Task CreaOAggiornaSessione(SessioneDTO sessione)
        {
            // Overwrites whatever user id the caller put on the object it passed in.
            // CreaOAggiornaRapportino does the same for reports.
            sessione.UtenteId = utenteCollegato.Id;
            return datiLocali.CreaOAggiornaSessione(sessione);
        }

        /// <summary>
        /// The check is stored first, so a failed upload leaves it pending for the next one.
        /// </summary>
        public async Task AggiungiBigliettoASessione(Biglietto biglietto)
        {
            await datiLocali.AggiungiBigliettoASessione(biglietto);
            await sincronizzazione.SincronizzaBiglietto(utenteCollegato.Id);
        }

        public Task CreaOAggiornaRapportino(Rapporto rapportino)
        {
            rapportino.UtenteId = utenteCollegato.Id;
            return datiLocali.CreaOAggiornaRapportino(rapportino);
        }

        /// <summary>
        /// The stored login restores the token and the connected user; the token is renewed when
        /// the server answers.
        /// </summary>
        public async Task<Authentication> GetAutentication()
        {
            Authentication autenticazione = await datiLocali.GetAuthentication();
            // With no stored login, nothing is set and the user stays as it was.
            if (autenticazione == null)
                return null;

            // The stored token and id are put in place before RefreshToken is called.
            parametriApplicazione.SetToken(autenticazione.Token);
            parametriApplicazione.SetUtenteId(autenticazione.Id);
            utenteCollegato = new Utente()
            {
                Id = autenticazione.Id,
                Ruolo = (RuoliUtenteApp)autenticazione.Ruolo,
                IdAzienda = autenticazione.IdAzienda,
                Azienda = autenticazione.Azienda,
                Abilitato = autenticazione.Abilitato,
                Denominazione = autenticazione.Denominazione,
                DescrizioneAggiuntiva = autenticazione.DescrizioneAggiuntiva,
                Email = autenticazione.Email,
                Matricola = autenticazione.Matricola,
                Telefono = autenticazione.Telefono,
                Fornitori = autenticazione.Fornitori.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => new Azienda() { Id = int.Parse(f) }).ToList()
            };

            RisultatoLogin rinnovo = await datiRemoti.RefreshToken();
            // A null or refused refresh keeps the stored token, and the stored login is still
            // returned.
            if (rinnovo != null && rinnovo.Eseguito)
            {
                parametriApplicazione.SetToken(rinnovo.Token);
                autenticazione.Token = rinnovo.Token;
                await datiLocali.SalvaAuthentication(autenticazione);
            }
            return autenticazione;
        }

        /// <summary>
        /// On success the day's report is saved with one more mail sent.
        /// </summary>
        public async Task<bool> InviaRapportino(RapportinoDTO rapportino)
        {
            ObservableCollection<DettaglioRapportinoDTO> dettagli = await datiLocali.GetDettagliRapportino(rapportino, utenteCollegato.Id);
            bool inviato = await datiRemoti.InviaRapportino(rapportino, dettagli.ToList());
            // If the send fails, nothing is saved and false is returned.
            if (inviato)
            {
                // The counts are copied from the DTO, and the mail counter goes up by one, so 2
                // sent becomes 3. CreaOAggiornaRapportino adds the connected user's id.
                await CreaOAggiornaRapportino(new Rapporto()
                {
                    Data = rapportino.Data,
                    BigliettiControllati = rapportino.BigliettiControllati,
                    BigliettiValidi = rapportino.BigliettiValidi,
                    BigliettiNonValidi = rapportino.BigliettiNonValidi,
                    MailInviate = rapportino.MailInviate + 1
                });
            }
            return inviato;
        }

        public DateTime GetNowRomeTime()
        {
            // Converts the current UTC time to Italian wall-clock time, daylight saving included,
            // using the system time-zone database.
            return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Europe/Rome");
        }

        /// <summary>
        /// Ids of the connected user's suppliers and of its own company.
        /// </summary>
        private List<int> IdAziendeUtente()
        {
            List<int> idAziende = utenteCollegato.Fornitori.Select(f => f.Id).ToList();
            // The user's own company is added after the suppliers. A repeated id does no harm,
            // since callers only use Contains.
            idAziende.Add(utenteCollegato.IdAzienda);
            return idAziende;
        }

        /// <summary>
        /// An empty text matches every description.
        /// </summary>
        private static bool ContieneTesto(string descrizione, string testo)
        {
            // Both texts are upper-cased before comparing, so "ro" matches "Linea Roma" through
            // "LINEA ROMA".
            return string.IsNullOrEmpty(testo) || descrizione.ToUpper().Contains(testo.ToUpper());
        }

        /// <summary>
        /// Town name followed by the hamlet name, from the stored reference data.
        /// </summary>
        private async Task<string> NomeLocalita(int idComune, int idFrazione)
        {
            Comune comune = await datiLocali.EstraiComune(idComune);
            Frazione frazione = await datiLocali.EstraiFrazione(idFrazione);
            // A town or hamlet that is not found gives an empty part, and Trim drops the leftover
            // space. A town alone gives "Roma", and neither found gives "".
            return $"{comune?.Nome} {frazione?.Nome}".Trim();
        }
    }
}
