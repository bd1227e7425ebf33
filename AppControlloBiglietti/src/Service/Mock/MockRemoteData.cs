/*
 * A client for the ticket-control REST API. It checks a ticket code, reads subscription rides,
 * logs in or refreshes the token, loads reference lists (companies, towns, hamlets, trips, lines,
 * hubs) and the current user, and posts ticket checks and reports. Each method builds its own
 * HttpClient through GetHttpClient, and so picks up the base address and token that
 * parametriApplicazione holds at that moment. Reads return null on a non-success status, the two
 * send methods return the status outcome as a bool, and the occupancy method returns fixed sample
 * rows without any request.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Shared.AppControlli;
using AppControlloBiglietti.Shared.Applicazione;
using AppControlloBiglietti.Shared.Configurazione;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.Shared.GestioneMovimento;
using AppControlloBiglietti.Shared.ImpostazioniSistema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace AppControlloBiglietti.Service.Mock
{
    public class MockRemoteData : IRemoteData
    {
        /// <summary>
        /// Source of the API base address and the bearer token. Both are read again on every call,
        /// so a token stored after Login or RefreshToken is used by the next request without
        /// rebuilding this object.
        /// </summary>
        readonly IParametriApplicazione parametriApplicazione;

        public MockRemoteData(IParametriApplicazione parametriApplicazione)
        {
            this.parametriApplicazione = parametriApplicazione;
        }

        /// <summary>
        /// Creates a fresh client for one request, which the caller disposes in its using block. A
        /// null or empty token leaves the Authorization header unset, so requests made before login
        /// go out anonymous.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            HttpClient httpClient = new HttpClient();
            string token = parametriApplicazione.GetToken();
            if (!String.IsNullOrEmpty(token))
            {
                // The token is sent as-is under the "bearer" scheme, as in "Authorization: bearer
                // <token>".
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
            }
            return httpClient;
        }

        public async Task<InfoAbbonamento> GetCorseAbbonamento(string codiceBiglietto, int aziendaId, int connettoreId)
        {
            // Without full internet access the method returns null at once, before any request or
            // timeout.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            using (HttpClient httpClient = GetHttpClient())
            {
                // The path is appended straight onto the base address, so the base must end with a
                // slash for "api/..." to form a valid URL. The ticket code is escaped so that
                // characters such as '&' or spaces cannot split the query string.
                string uri = string.Format("{0}api/Controllo/GetDatiAbbonamento?codiceBiglietto={1}&aziendaId={2}&connettoreId={3}", parametriApplicazione.GetApiBaseAddress(), Uri.EscapeDataString(codiceBiglietto), aziendaId, connettoreId);
                try
                {
                    // The token source cancels after 1500 ms. Cancellation, network errors and
                    // JSON errors all land in the catch below and produce null, the same as "no
                    // data".
                    var risposta = await httpClient.GetAsync(uri, new System.Threading.CancellationTokenSource(1500).Token);
                    if (risposta.IsSuccessStatusCode)
                    {
                        var dettaglioAbbonamento = await risposta.Content.ReadFromJsonAsync<DettaglioAbbonamento>();

                        if (dettaglioAbbonamento != null)
                        {
                            // Only the purchased and remaining ride counts are copied. For
                            // example, 10 bought and 3 left gives CorseAbbonamento 10 and
                            // CorseRimanenti 3.
                            InfoAbbonamento info = new InfoAbbonamento
                            {
                                CorseAbbonamento = dettaglioAbbonamento.CorseAcquistate,
                                CorseRimanenti = dettaglioAbbonamento.CorseRimanenti
                            };
                            return info;
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }

            }

            // Reached on a non-success status or a null body.
            return null;
        }


        public async Task<Biglietto> ControllaBiglietto(string codiceBiglietto, int aziendaId, int connettoreId)
        {
            using (HttpClient httpClient = GetHttpClient())
            {
                // Same query shape as the subscription call, but against api/Controllo.
                string uri = string.Format("{0}api/Controllo?codiceBiglietto={1}&aziendaId={2}&connettoreId={3}", parametriApplicazione.GetApiBaseAddress(), Uri.EscapeDataString(codiceBiglietto), aziendaId, connettoreId);
                try
                {
                    // A 600 ms limit, tighter than the 1500 ms of the subscription lookup. No
                    // connectivity check runs first, so with no network the request simply fails
                    // or times out.
                    var risposta = await httpClient.GetAsync(uri, new System.Threading.CancellationTokenSource(600).Token);
                    if (risposta.IsSuccessStatusCode)
                    {

                        var bigliettoControllato = await risposta.Content.ReadFromJsonAsync<BigliettoControllato>();

                        if (bigliettoControllato != null)
                        {
                            // Null dates become an empty string, and other dates use
                            // ToShortDateString with the device's current culture. NonObliterato
                            // is the inverse of Obliterato, and false when Obliterato has no value.
                            var bigliettoEsistente = new Biglietto
                            {
                                Numero = codiceBiglietto,
                                Validita = bigliettoControllato.MotivazioneNonValidoControlloControllore,
                                BigliettoValido = bigliettoControllato.BigliettoValido,
                                Esiste = bigliettoControllato.BigliettoEsiste,
                                NonObliterato = !bigliettoControllato.Obliterato ?? false,
                                DataObliterazione = bigliettoControllato.DataObliterazione == null ? "" : bigliettoControllato.DataObliterazione.Value.ToShortDateString(),
                                Controllore = bigliettoControllato.Controllore,
                                DataControllo = bigliettoControllato.DataControlloControllore == null ? "" : bigliettoControllato.DataControlloControllore.Value.ToShortDateString(),
                                EsitoControlloControllore = bigliettoControllato.EsitoControlloControllore
                            };
                            return bigliettoEsistente;
                        }
                        // A successful response whose body deserializes to null gives null, the
                        // same result as a failure.
                        return null;
                    }
                }
                catch (TaskCanceledException)
                {
                    // Only cancellation, which includes the 600 ms timeout, is turned into null
                    // here. Other exceptions from the request or from JSON reading reach the
                    // caller.
                    return null;
                }
            }
            // Reached on a non-success status code.
            return null;
        }
        /// <summary>
        /// Sends the currently stored token through GetHttpClient, so a token must already be saved
        /// for the refresh to be authorized. Storing the returned result is left to the caller.
        /// </summary>
        public async Task<RisultatoLogin> RefreshToken()
        {
            using (HttpClient httpClient = GetHttpClient())
            {
                // No timeout token and no try block, so network failures surface as exceptions to
                // the caller.
                var risposta = await httpClient.GetAsync(parametriApplicazione.GetApiBaseAddress() + "api/RefreshToken");
                if (risposta.IsSuccessStatusCode)
                {
                    return await risposta.Content.ReadFromJsonAsync<RisultatoLogin>();
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the server list unchanged, or null on a non-success status. An empty JSON array
        /// gives an empty list, not null.
        /// </summary>
        public async Task<List<DatiAzienda>> EstraiAziende()
        {
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Aziende";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    return await risposta.Content.ReadFromJsonAsync<List<DatiAzienda>>();
                }
                return null;
            }
        }
        public async Task<List<Comune>> EstraiComuni()
        {
            // Filled only on success. On failure the method returns null rather than this empty
            // list, so callers can tell "request failed" from "no towns".
            List<Comune> listaComuni = new List<Comune>();
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Comuni";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    var comuni = await risposta.Content.ReadFromJsonAsync<List<DatiComune>>();
                    foreach (var c in comuni)
                    {
                        // The server's Denominazione becomes the local Nome. Nothing is filtered
                        // or de-duplicated.
                        listaComuni.Add(new Comune { Id = c.Id, Nome = c.Denominazione });
                    }
                    return listaComuni;
                }
                return null;
            }
        }
        public async Task<List<Frazione>> EstraiFrazioni()
        {
            List<Frazione> frazioni = new List<Frazione>();
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Frazioni";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    var datiFrazioni = await risposta.Content.ReadFromJsonAsync<List<DatiFrazione>>();
                    foreach (var f in datiFrazioni)
                    {
                        // ComuneId is kept so each hamlet can be linked to a town from
                        // EstraiComuni.
                        frazioni.Add(new Frazione { Id = f.Id, Nome = f.Denominazione, ComuneId = f.ComuneId });
                    }
                    return frazioni;
                }
                return null;
            }
        }

  
        public async Task<List<Corsa>> EstraiCorse()
        {
            List<Corsa> corse = new List<Corsa>();
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Corse";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    var datiCorse = await risposta.Content.ReadFromJsonAsync<List<DatiCorsa>>();
                    foreach (var f in datiCorse)
                    {
                        // Keeps the line id and the company id so a trip can be matched to the
                        // results of EstraiLinee and EstraiAziende.
                        corse.Add(new Corsa { Id = f.Id, Nome = f.Denominazione, IdLinea = f.IdLinea, AziendaId = f.IdAzienda });
                    }
                    return corse;
                }
                return null;
            }
        }
        public async Task<List<Linea>> EstraiLinee()
        {
            List<Linea> linee = new List<Linea>();
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Linee";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    // The lines response is read with the DatiCorsa shape, and only Id,
                    // Denominazione and IdAzienda are copied into each Linea.
                    var datiLinee = await risposta.Content.ReadFromJsonAsync<List<DatiCorsa>>();
                    foreach (var f in datiLinee)
                    {
                        linee.Add(new Linea { Id = f.Id, Nome = f.Denominazione, IdAzienda = f.IdAzienda });
                    }
                    return linee;
                }
                return null;
            }
        }

        public async Task<List<Polo>> EstraiPoli()
        {
            List<Polo> poli = new List<Polo>();
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Poli";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    var datiPoli = await risposta.Content.ReadFromJsonAsync<List<DatiPolo>>();
                    foreach (var f in datiPoli)
                    {
                        // Naming differs on each side: Denominazione goes to Descrizione, and
                        // AziendaId goes to IdAzienda.
                        poli.Add(new Polo { Id = f.Id, Descrizione = f.Denominazione, IdAzienda = f.AziendaId });
                    }
                    return poli;
                }
                return null;
            }
        }

        /// <summary>
        /// Waits 100 ms and returns two fixed occupancy rows with no HTTP request, so the result
        /// does not depend on network state or login.
        /// </summary>
        public async Task<ObservableCollection<DettaglioOccupazionePosti>> GetOccupazione(DateTime date, int idLinea, int idCorsa)
        {
            await Task.Delay(100);
            return new ObservableCollection<DettaglioOccupazionePosti>() { new DettaglioOccupazionePosti {
                // The percentage matches the counts: 7 booked of 25 seats is 7 / 25 = 0.28, shown
                // as 28.
                IdCorsa = 1, IdLinea = 1, Posti = 25, Indirizzo = "Via Esempio, 10", Localita = "Borgo Esempio", PostiPrenotati = 7, PercentualeOccupazione = 28
            },
            new DettaglioOccupazionePosti {
                IdCorsa = 1, IdLinea = 1, Posti = 25, Indirizzo = "Piazza Campione, 20", Localita = "Borgo Esempio", PostiPrenotati = 7, PercentualeOccupazione = 28
            }};
        }

        /// <summary>
        /// Posts the credentials as a JSON Login body, with the username in IdUtente. Returns the
        /// server's RisultatoLogin, or null on a non-success status such as a rejected password.
        /// Saving the token is left to the caller.
        /// </summary>
        public async Task<RisultatoLogin> Login(string username, string password)
        {
            Login login = new Login();
            login.IdUtente = username;
            login.Password = password;

            using (HttpClient httpClient = GetHttpClient())
            {
                HttpResponseMessage risposta = await httpClient.PostAsJsonAsync(parametriApplicazione.GetApiBaseAddress() + "api/Login", login);
                if (risposta.IsSuccessStatusCode)
                {
                    return await risposta.Content.ReadFromJsonAsync<RisultatoLogin>();
                }
                return null;
            }
        }


        /// <summary>
        /// Identifies the user only through the bearer token, so it should run after a token has
        /// been stored.
        /// </summary>
        public async Task<DatiUtente> GetDatiUtenteCorrente()
        {
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Utente/UtenteCorrente";
                var risposta = await httpClient.GetAsync(uri);
                if (risposta.IsSuccessStatusCode)
                {
                    return await risposta.Content.ReadFromJsonAsync<DatiUtente>();
                }
                return null;
            }
        }


        /// <summary>
        /// The whole check record is serialized as JSON in the POST body. There is no timeout or
        /// catch, so transport failures surface as exceptions rather than false.
        /// </summary>
        public async Task<bool> InviaControlloBiglietto(DettaglioControlloBiglietto controllo)
        {
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Controllo";
                // Only a success status counts as recorded.
                var risposta = await httpClient.PostAsJsonAsync(uri, controllo);
                return risposta.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Flattens the report header and its detail lines into one RapportinoApp body. A boarding
        /// or alighting date equal to DateTime.MinValue is treated as unset and sent as null, while
        /// any other date is sent unchanged. Each detail's CodiciBiglietti becomes a list of
        /// BigliettoRapportinoDto carrying the code, company, trip and validity. dettagli and each
        /// CodiciBiglietti must be non-null, because Select throws ArgumentNullException on a null
        /// source.
        /// </summary>
        public async Task<bool> InviaRapportino(RapportinoDTO rapportino, List<DettaglioRapportinoDTO> dettagli)
        {
            using (HttpClient httpClient = GetHttpClient())
            {
                string uri = parametriApplicazione.GetApiBaseAddress() + "api/Rapportini";
                // The report goes with its detail lines; only a success status counts as sent.
                var risposta = await httpClient.PostAsJsonAsync(uri, new RapportinoApp
                {
                    Id = rapportino.Id,
                    AziendaId = rapportino.AziendaId,
                    Data = rapportino.Data,
                    MailInviate = rapportino.MailInviate,
                    Titolo = rapportino.Titolo,
                    BigliettiControllati = rapportino.BigliettiControllati,
                    BigliettiValidi = rapportino.BigliettiValidi,
                    BigliettiNonValidi = rapportino.BigliettiNonValidi,
                    Dettagli = dettagli.Select(d => new DettaglioRapportinoApp
                    {
                        Azienda = d.Azienda,
                        Raggruppamento = d.Raggruppamento,
                        DataSalita = d.DataSalita == DateTime.MinValue ? (DateTime?)null : d.DataSalita,
                        DataDiscesa = d.DataDiscesa == DateTime.MinValue ? (DateTime?)null : d.DataDiscesa,
                        BigliettiControllati = d.BigliettiControllati,
                        BigliettiValidi = d.BigliettiValidi,
                        BigliettiNonValidi = d.BigliettiNonValidi,
                        CodiciBiglietti = d.CodiciBiglietti.Select(c => new BigliettoRapportinoDto { CodiceBiglietto = c.Numero, IdAzienda = c.IdAzienda, IdCorsa = c.IdCorsa, Validita = c.Validita }).ToList()
                    }).ToList()
                });
                // Any non-success status returns false. Retrying or keeping the report for later
                // is left to the caller.
                return risposta.IsSuccessStatusCode;
            }
        }
    }
}
