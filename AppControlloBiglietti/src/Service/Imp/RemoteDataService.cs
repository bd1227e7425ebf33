/*
 * Wraps the app's calls to the remote REST API and maps the JSON replies onto app models. Each
 * public method first checks for an Internet connection, then builds a fresh HttpClient through
 * GetHttpClient carrying the current bearer token, and calls an endpoint under the configured base
 * address. Base address and token are read from the shared IParametriApplicazione on every call,
 * so values set there take effect on the next request. On most endpoints a 401 reply is broadcast
 * through MessagingCenter rather than thrown. Network and server failures become return values:
 * single lookups give null, list loaders give empty collections and send operations give false.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Shared.AppControlli;
using AppControlloBiglietti.Shared.Applicazione;
using AppControlloBiglietti.Shared.Configurazione;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.Shared.GestioneMovimento;
using AppControlloBiglietti.Shared.ImpostazioniSistema;
using AppControlloBiglietti.Shared.StatoOccupazione;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AppControlloBiglietti.Service.Imp {
    /// <summary>
    /// No HttpClient or response is kept between calls. Each public method opens its own client in
    /// a using block and disposes it when that call ends, so calls share nothing beyond the
    /// injected parameters.
    /// </summary>
    public class RemoteDataService : IRemoteData {
        /// <summary>
        /// Shared parameter holder. Base address and token are read from it at each request and
        /// never cached in this class.
        /// </summary>
        private readonly IParametriApplicazione parametriApplicazione;

        #region Costruttore
        

        public RemoteDataService(IParametriApplicazione parametriApplicazione) {
            this.parametriApplicazione = parametriApplicazione;
        }

        #endregion

        #region Metodi di servizio

        private HttpClientHandler GetInsecureHandler() {
            HttpClientHandler handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => {
                if (message.RequestUri != null && message.RequestUri.IsLoopback && cert.Issuer.Equals("CN=localhost")) return true;
                return errors == System.Net.Security.SslPolicyErrors.None;
            };
            handler.UseDefaultCredentials = true;
            return handler;
        }

         

        /// <summary>
        /// A new client is built per request and the token is read at that moment, so a token set
        /// through SetToken applies to the next call. With a null or empty token the request goes
        /// out without an Authorization header.
        /// </summary>
        private HttpClient GetHttpClient() {
            var client = new HttpClient();
            string token = this.parametriApplicazione.GetToken();
            if (!string.IsNullOrEmpty(token)) {
                // Produces the header "Authorization: bearer <token>", with the scheme name sent
                // in lower case exactly as written.
                var authBearer = new AuthenticationHeaderValue("bearer", token);
                client.DefaultRequestHeaders.Authorization = authBearer;
            }
            return client;
        }

        #endregion

        #region Metodi pubblici

        /// <summary>
        /// Returns null when offline, on a non-success status, on a JSON null body or on any
        /// exception inside the try, including the timeout. The URL is built before the try, so an
        /// exception from Uri.EscapeDataString, for example on a null codiceBiglietto, reaches the
        /// caller instead.
        /// </summary>
        public async Task<InfoAbbonamento> GetCorseAbbonamento(string codiceBiglietto, int aziendaId, int connettoreId) {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;
            using (HttpClient httpClient = GetHttpClient()) {
                // The base address is joined without a separator, so it must end with "/": a base
                // of "X/" gives "X/api/Controllo/GetDatiAbbonamento?codiceBiglietto=...". The
                // ticket code is escaped because it is free text in the query string, while the
                // integer ids need no escaping.
                string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Controllo/" +
                     $"GetDatiAbbonamento?" +
                     $"codiceBiglietto={Uri.EscapeDataString(codiceBiglietto)}&" +
                     $"aziendaId={aziendaId}&" +
                     $"connettoreId={connettoreId}";
                
                try {
                    // The token source cancels after 1500 ms. A slower reply throws a
                    // TaskCanceledException, which the catch turns into null.
                    var response = await httpClient.GetAsync(url, new CancellationTokenSource(1500).Token);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        // Notifies subscribers registered for sender type string and message
                        // "Unauthorized", passing "user" as the argument. Execution then
                        // continues, and because 401 is not a success status the method falls
                        // through to return null.
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        var risposta = await response.Content.ReadFromJsonAsync<DettaglioAbbonamento>();
                        if (risposta != null) {
                            // Tipologia is cast to TipologieServizio without a range check. A
                            // number the enum does not name still converts, and it becomes an enum
                            // value with no named member.
                            InfoAbbonamento abbonamento = new InfoAbbonamento() {
                                CorseAbbonamento = risposta.CorseAcquistate,
                                CorseRimanenti = risposta.CorseRimanenti,
                                Acquirente = risposta.Acquirente,
                                NumeroTessera = risposta.NumeroTessera,
                                Tipologia = (TipologieServizio)risposta.Tipologia,
                                CodiceTariffa = risposta.CodiceTariffa
                            };
                            return abbonamento;
                        }
                    }
                } catch (Exception) {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same contract and the same 1500 ms limit as GetCorseAbbonamento, returning
        /// null when offline, on a failure status, on a JSON null body or on an exception. The
        /// returned Biglietto keeps the code the caller passed, not one read from the server.
        /// </summary>
        public async Task<Biglietto> ControllaBiglietto(string codiceBiglietto, int aziendaId, int connettoreId) {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;
           
            using (HttpClient httpClient = GetHttpClient()) {
                string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Controllo" +
                    $"?codiceBiglietto={Uri.EscapeDataString(codiceBiglietto)}" +
                    $"&aziendaId={aziendaId}" +
                    $"&connettoreId={connettoreId}";
                try {
                    var response = await httpClient.GetAsync(url, new CancellationTokenSource(1500).Token);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        var dto = await response.Content.ReadFromJsonAsync<BigliettoControllato>();
                        if (dto != null) {
                            // Obliterato is nullable here. !true gives false, !false gives true
                            // and !null stays null, which ?? turns into false, so an unknown
                            // stamping state does not mark the ticket as unstamped. Both dates
                            // become text shaped "dd/MM/yyyy ore HH:mm", where "/" is the current
                            // culture's date separator, or an empty string when absent.
                            // Motivazione is filled only when the server says the ticket does not
                            // exist.
                            Biglietto biglietto = new Biglietto() {
                                Numero = codiceBiglietto,
                                Validita = dto.MotivazioneNonValidoControlloControllore,
                                BigliettoValido = dto.BigliettoValido,
                                Esiste = dto.BigliettoEsiste,
                                NonObliterato = !dto.Obliterato ?? false,
                                DataObliterazione = dto.DataObliterazione != null ? dto.DataObliterazione.Value.ToString("dd/MM/yyyy") + " ore " + dto.DataObliterazione.Value.ToString("HH:mm") : "",
                                Controllore = dto.Controllore,
                                DataControllo = dto.DataControlloControllore != null ? dto.DataControlloControllore.Value.ToString("dd/MM/yyyy") + " ore " + dto.DataControlloControllore.Value.ToString("HH:mm") : "",
                                EsitoControlloControllore = dto.EsitoControlloControllore,
                                StatoPagamento = dto.StatoPagamento,
                                Motivazione = !dto.BigliettoEsiste ? "Biglietto non emesso" : "",
                                DenominazioneTitoloDiViaggio = dto.DenominazioneTitoloDiViaggio,
                                DenominazioneAzienda = dto.DenominazioneAzienda,
                                DataBloccoDaAdmin = dto.DataBloccoDaAdmin
                            };
                            
                            return biglietto;
                        }
                        // Reached when the success body deserializes to JSON null.
                        return null;
                    } else {
                        return null;
                    }
                } catch (Exception) {
                    return null;
                }
               
            }
        }

        /// <summary>
        /// Unlike the other list loaders, this method returns null rather than an empty list when
        /// offline, on a failure status or on an exception. It does not broadcast a 401 either.
        /// </summary>
        public async Task<List<DatiAzienda>> EstraiAziende() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return null;
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Aziende";
                    // No cancellation token is passed here or in the other list loaders, so
                    // HttpClient's default timeout applies instead of the 1500 ms used for ticket
                    // checks.
                    var risposta = await httpClient.GetAsync(url);
                    if (risposta.IsSuccessStatusCode) {
                        // A JSON null body is passed through as a null result.
                        return await risposta.Content.ReadFromJsonAsync<List<DatiAzienda>>();
                    }
                    return null;
                }
            } catch {
                return null;
            }
        }
        /// <summary>
        /// Every failure case returns an empty list, never null: offline, a non-success status, or
        /// an exception caught below.
        /// </summary>
        public async Task<List<Comune>> EstraiComuni() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return new List<Comune>();
                List<Comune> listaComuni = new List<Comune>();
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Comuni";
                    var risposta = await httpClient.GetAsync( url);
                    if (risposta.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (risposta.IsSuccessStatusCode) {
                        // If the body is JSON null, the foreach throws a NullReferenceException,
                        // which the catch also turns into an empty list. Denominazione is carried
                        // into the model's Nome.
                        foreach (var comune in await risposta.Content.ReadFromJsonAsync<List<DatiComune>>()) {
                            listaComuni.Add(new Comune() { Id = comune.Id, Nome = comune.Denominazione });
                        }
                        return listaComuni;
                    } else {
                        return new List<Comune>();
                    }
                }
            } catch {
                return new List<Comune>();
            }
                
        }

        /// <summary>
        /// Has the same shape and failure handling as EstraiComuni. Each Frazione also carries over
        /// the server's ComuneId.
        /// </summary>
        public async Task<List<Frazione>> EstraiFrazioni() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return new List<Frazione>();
                List<Frazione> frazioni = new List<Frazione>();
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Frazioni";
                    var risposta = await httpClient.GetAsync(url);
                    if (risposta.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (risposta.IsSuccessStatusCode) {
                        foreach (var frazione in await risposta.Content.ReadFromJsonAsync<List<DatiFrazione>>()) {
                            frazioni.Add(new Frazione() { Id = frazione.Id, Nome = frazione.Denominazione, ComuneId = frazione.ComuneId });
                        }
                        return frazioni;
                    } else {
                        return new List<Frazione>();
                    }
                }
            } catch {
                return new List<Frazione>();
            }
        }

        public async Task<List<Corsa>> EstraiCorse() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return new List<Corsa>();
                List<Corsa> corse = new List<Corsa>();
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Corse";
                    var response = await httpClient.GetAsync(url);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                       
                        // Renames fields for the app model: Denominazione goes to Nome,
                        // CodiceCorsa to Codice and IdAzienda to AziendaId. Corsa spells the
                        // company id AziendaId, while Linea and Polo use IdAzienda.
                        foreach (var corsa in await response.Content.ReadFromJsonAsync<List<DatiCorsa>>()) {
                            corse.Add(new Corsa() { Id = corsa.Id, Nome = corsa.Denominazione, Codice = corsa.CodiceCorsa, IdLinea = corsa.IdLinea, AziendaId= corsa.IdAzienda });
                        }
                        return corse;
                    } else {
                        return new List<Corsa>();
                    }
                }
            } catch {
                return new List<Corsa>();
            }
        }

        /// <summary>
        /// Has the same shape and failure handling as the other list loaders, returning an empty
        /// list on any failure.
        /// </summary>
        public async Task<List<Linea>> EstraiLinee() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return new List<Linea>();
                List<Linea> linee = new List<Linea>();
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Linee";
                    var response = await httpClient.GetAsync(url);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        var risultato = await response.Content.ReadFromJsonAsync<List<DatiLinea>>();
                        foreach (var linea in risultato) {
                            // The line's accounting code, CodiceContabile, becomes the model's
                            // Codice.
                            linee.Add(new Linea() { Id = linea.Id, Nome = linea.Denominazione, Codice = linea.CodiceContabile, IdAzienda = linea.IdAzienda });
                        }
                        return linee;
                    } else {
                        return new List<Linea>();
                    }
                }
            } catch {
                return new List<Linea>();
            }
        }
        /// <summary>
        /// Has the same shape as the other list loaders. Here Denominazione lands in Descrizione
        /// rather than Nome, and the server's AziendaId lands in IdAzienda.
        /// </summary>
        public async Task<List<Polo>> EstraiPoli() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return new List<Polo>();
                List<Polo> poli = new List<Polo>();
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Poli";
                    var response = await httpClient.GetAsync(url);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        foreach (var polo in await response.Content.ReadFromJsonAsync<List<DatiPolo>>()) {
                            poli.Add(new Polo() { Id = polo.Id, Descrizione = polo.Denominazione, IdAzienda = polo.AziendaId });
                        }
                        return poli;
                    } else {
                        return new List<Polo>();
                    }
                }
            } catch {
                return new List<Polo>();
            }
        }

        /// <summary>
        /// Unlike the other loaders, this one POSTs a JSON body. It returns an ObservableCollection
        /// so the result can be bound directly, and gives an empty collection on any failure.
        /// </summary>
        public async Task<ObservableCollection<DettaglioOccupazionePosti>> GetOccupazione(DateTime data, int idLinea, int idCorsa) {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return new ObservableCollection<DettaglioOccupazionePosti>();
                ObservableCollection<DettaglioOccupazionePosti> listaDettaglio = new ObservableCollection<DettaglioOccupazionePosti>();
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/StatoOccupazionale";
                    var dto = new StatoOccupazioneCorsaRequest() {
                        Data = new DateTimeOffset(data.Year, data.Month, data.Day, 0, 0, 0, 0, TimeSpan.Zero).UtcDateTime,
                        IdLinea = idLinea,
                        IdCorsa = idCorsa
                    };
                    var response = await httpClient.PostAsJsonAsync(url, dto);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        var risultato = await response.Content.ReadFromJsonAsync<List<StatoOccupazioneCorsa>>();
                        // A JSON null body makes this foreach throw, and the catch then returns an
                        // empty collection.
                        foreach (var risposta in risultato) {
                            listaDettaglio.Add(new DettaglioOccupazionePosti() { IdCorsa = risposta.IdCorsa, IdLinea = risposta.IdLinea, Posti = risposta.Posti, Indirizzo = risposta.Indirizzo, Localita = risposta.Localita, PostiPrenotati = risposta.PostiPrenotati, PercentualeOccupazione = risposta.PercentualeOccupazione });
                        }
                        return listaDettaglio;
                    } else {
                        return new ObservableCollection<DettaglioOccupazionePosti>();
                    }
                }
            } catch {
                return new ObservableCollection<DettaglioOccupazionePosti>();
            }
        }


        /// <summary>
        /// Posts the credentials as JSON, with username carried in IdUtente. Returns null when
        /// offline, on any non-success status or on an exception. A 401 here is not broadcast, and
        /// the returned RisultatoLogin is not stored in the parameters by this class.
        /// </summary>
        public async Task<RisultatoLogin> Login(string username, string password) {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return null;
                Login loginDto = new Login() { IdUtente = username, Password = password };
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Login";
                    var response = await httpClient.PostAsJsonAsync(url, loginDto);
                    if (response.IsSuccessStatusCode) {
                        var risposta = await response.Content.ReadFromJsonAsync<RisultatoLogin>();
                        return risposta;
                    } else {
                        return null;
                    }
                }
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Authenticates with whatever token the parameters hold at call time. The new
        /// RisultatoLogin is only returned, so the caller must store any new token itself before
        /// later requests use it.
        /// </summary>
        public async Task<RisultatoLogin> RefreshToken() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return null;
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Login/RefreshToken";
                    var response = await httpClient.GetAsync(url);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        var risposta = await response.Content.ReadFromJsonAsync<RisultatoLogin>();
                        return risposta;
                    } else {
                        return null;
                    }
                }
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Fetches the profile of the user the current token belongs to. Returns null when offline,
        /// on a failure status, on a JSON null body or on an exception.
        /// </summary>
        public async Task<DatiUtente> GetDatiUtenteCorrente() {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return null;
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Utente/UtenteCorrente";
                    var response = await httpClient.GetAsync(url);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    if (response.IsSuccessStatusCode) {
                        var risposta = await response.Content.ReadFromJsonAsync<DatiUtente>();
                        return risposta;
                    } else {
                        return null;
                    }
                }
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the POST of the check record gets a success status. Being
        /// offline, a failure status or any exception gives false.
        /// </summary>
        public async Task<bool> InviaControlloBiglietto(DettaglioControlloBiglietto controllo) {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return false;
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Controllo";
                    var response = await httpClient.PostAsJsonAsync(url, controllo);
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        MessagingCenter.Send("RemoteRequest", "Unauthorized", "user");
                    }
                    // Throws on any non-success status, and the catch turns that into false.
                    response.EnsureSuccessStatusCode();
                }
            } catch {
                return false;
            }
            // Reached only after EnsureSuccessStatusCode has passed.
            return true;
        }

        /// <summary>
        /// Any exception, including a null dettagli list or a null CodiciBiglietti inside a detail,
        /// and any non-success status end in false.
        /// </summary>
        public async Task<bool> InviaRapportino(RapportinoDTO rapportino, List<DettaglioRapportinoDTO> dettagli) {
            try {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return false;
                // The full upload DTO is built before any request is made, so an exception during
                // mapping means nothing is sent. DateTime.MinValue in DataSalita or DataDiscesa
                // counts as "not set" and is sent as null: a detail whose DataDiscesa was never
                // assigned goes out with DataDiscesa null.
                var dto = new RapportinoApp() {
                    Id = rapportino.Id,
                    BigliettiControllati = rapportino.BigliettiControllati,
                    BigliettiNonValidi = rapportino.BigliettiNonValidi,
                    BigliettiValidi = rapportino.BigliettiValidi,
                    Data = rapportino.Data,
                    MailInviate = rapportino.MailInviate,
                    Titolo = rapportino.Titolo,
                    AziendaId = rapportino.AziendaId,
                    Dettagli = dettagli.Select(o => new DettaglioRapportinoApp() {
                        Raggruppamento = o.Raggruppamento,
                        DataSalita = o.DataSalita == DateTime.MinValue ? (DateTime?)null : o.DataSalita,
                        DataDiscesa = o.DataDiscesa == DateTime.MinValue ? (DateTime?)null : o.DataDiscesa,
                        Azienda = o.Azienda,
                        BigliettiControllati = o.BigliettiControllati,
                        BigliettiValidi = o.BigliettiValidi,
                        BigliettiNonValidi = o.BigliettiNonValidi,
                        CodiciBiglietti = o.CodiciBiglietti.Select(c => new BigliettoRapportinoDto() {
                            CodiceBiglietto = c.Numero,
                            IdAzienda = c.IdAzienda,
                            IdCorsa = c.IdCorsa,
                            Validita = c.Validita
                        }).ToList()
                    }).ToList()
                };
                // Posts the whole report, with its details and ticket codes nested, in one
                // request.
                using (HttpClient httpClient = GetHttpClient()) {
                    string url = $"{parametriApplicazione.GetApiBaseAddress()}api/Rapportini";
                    var response = await httpClient.PostAsJsonAsync(url, dto);
                    // No Unauthorized broadcast is made here, so a 401 shows up to the caller only
                    // as false.
                    response.EnsureSuccessStatusCode();
                }
                return true;
            } catch {
                return false;
            }
        }
        #endregion
    }
}
