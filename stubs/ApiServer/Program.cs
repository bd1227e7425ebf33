// Stand-in for the app's back end (the REST server RemoteDataService calls): an ASP.NET Core minimal API on the
// framework's own server, bound with --urls. It answers only the endpoints RemoteDataService calls, computing each answer
// from the data file (users, companies, towns, hamlets, lines, trips, poles, tickets, stops, bookings) and from what the
// app has sent: logins hand out bearer tokens, checks are recorded, reports are stored and e-mailed as outbox lines
// (printed to stdout). Every state change (tokens, checks, reports, outbox) is written back to the data file.
// Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080 [--dati path/of/dati.json]
// Without --dati it uses the dati.json copied beside the binary, so the project's dati.json stays the clean seed.
using AppControlloBiglietti.Shared.AppControlli;
using AppControlloBiglietti.Shared.Applicazione;
using AppControlloBiglietti.Shared.Configurazione;
using AppControlloBiglietti.Shared.Controllo;
using AppControlloBiglietti.Shared.GestioneMovimento;
using AppControlloBiglietti.Shared.ImpostazioniSistema;
using AppControlloBiglietti.Shared.StatoOccupazione;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace ApiServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            IConfiguration argomenti = new ConfigurationBuilder().AddCommandLine(args).Build();
            string percorsoDati = argomenti["dati"] ?? Path.Combine(AppContext.BaseDirectory, "dati.json");
            WebApplication app = ServerApi.Avvia(argomenti["urls"] ?? "http://127.0.0.1:5080", percorsoDati);
            Console.WriteLine("Dati: " + percorsoDati);
            await app.WaitForShutdownAsync();
        }
    }

    /// <summary>
    /// Builds, maps and starts the server on the given address with the given data file.
    /// </summary>
    public static class ServerApi
    {
        public static WebApplication Avvia(string url, string percorsoDati)
        {
            JsonSerializerOptions opzioniFile = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };
            Dati dati = JsonSerializer.Deserialize<Dati>(File.ReadAllText(percorsoDati), opzioniFile);
            void Salva() => File.WriteAllText(percorsoDati, JsonSerializer.Serialize(dati, opzioniFile));
            string NuovoToken(Utente utente)
            {
                string token = Guid.NewGuid().ToString("N");
                dati.Token[token] = utente.Dati.Id;
                Salva();
                return token;
            }
            Utente Chiamante(HttpContext ctx) => (Utente)ctx.Items["utente"];

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();

            // Every endpoint but the login wants "Authorization: bearer <token>" of an enabled, logged-in user.
            app.Use(async (ctx, next) =>
            {
                if (!(HttpMethods.IsPost(ctx.Request.Method) && ctx.Request.Path.Equals("/api/Login", StringComparison.OrdinalIgnoreCase)))
                {
                    string intestazione = ctx.Request.Headers.Authorization.ToString();
                    string token = intestazione.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? intestazione.Substring(7).Trim() : "";
                    lock (dati)
                    {
                        ctx.Items["utente"] = dati.Token.TryGetValue(token, out int id) ? dati.Utenti.FirstOrDefault(u => u.Dati.Id == id && u.Dati.Abilitato) : null;
                    }
                    if (ctx.Items["utente"] == null)
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                }
                await next(ctx);
            });

            app.MapPost("/api/Login", (Login login) =>
            {
                lock (dati)
                {
                    Utente utente = dati.Utenti.FirstOrDefault(u => string.Equals(u.NomeUtente, login.IdUtente, StringComparison.OrdinalIgnoreCase) && u.Password == login.Password);
                    if (utente == null)
                        return new RisultatoLogin { Eseguito = false, Errore = "Utente o password errati" };
                    if (!utente.Dati.Abilitato)
                        return new RisultatoLogin { Eseguito = false, Errore = "Utente non abilitato" };
                    return new RisultatoLogin { Eseguito = true, Token = NuovoToken(utente) };
                }
            });
            app.MapGet("/api/Login/RefreshToken", (HttpContext ctx) =>
            {
                lock (dati) return new RisultatoLogin { Eseguito = true, Token = NuovoToken(Chiamante(ctx)) };
            });
            app.MapGet("/api/Utente/UtenteCorrente", (HttpContext ctx) =>
            {
                DatiUtente utente = Chiamante(ctx).Dati;
                utente.Fornitori ??= new List<FornitoriUtente>();
                return utente;
            });

            app.MapGet("/api/Aziende", () => dati.Aziende.Select(a => new DatiAzienda { Id = a.Id, Denominazione = a.Denominazione }));
            app.MapGet("/api/Comuni", () => dati.Comuni);
            app.MapGet("/api/Frazioni", () => dati.Frazioni);
            app.MapGet("/api/Linee", () => dati.Linee);
            app.MapGet("/api/Corse", () => dati.Corse);
            app.MapGet("/api/Poli", () => dati.Poli);

            app.MapGet("/api/Controllo", (HttpContext ctx, string codiceBiglietto, int aziendaId) =>
            {
                lock (dati)
                {
                    Titolo titolo = dati.Biglietti.FirstOrDefault(b => b.Codice == codiceBiglietto && b.AziendaId == aziendaId);
                    List<DettaglioControlloBiglietto> controlli = dati.Controlli.Where(c => c.CodiceBiglietto == codiceBiglietto && c.AziendaId == aziendaId).OrderBy(c => c.DataControllo).ToList();
                    // The latest check by another user, and the first check that stamped the ticket.
                    DettaglioControlloBiglietto altrui = controlli.LastOrDefault(c => c.UtenteId != Chiamante(ctx).Dati.Id);
                    DettaglioControlloBiglietto obliterazione = controlli.FirstOrDefault(c => c.Obliterato);
                    return new BigliettoControllato
                    {
                        BigliettoEsiste = titolo != null,
                        BigliettoValido = titolo != null && titolo.DataBloccoDaAdmin == null,
                        DataControlloControllore = altrui?.DataControllo,
                        Controllore = altrui == null ? null : dati.Utenti.FirstOrDefault(u => u.Dati.Id == altrui.UtenteId)?.Dati.Matricola,
                        EsitoControlloControllore = altrui?.Esito,
                        MotivazioneNonValidoControlloControllore = altrui?.MotivazioneNonValido,
                        Obliterato = obliterazione != null,
                        DataObliterazione = obliterazione?.DataControllo,
                        AziendaId = aziendaId,
                        DenominazioneAzienda = dati.Aziende.FirstOrDefault(a => a.Id == aziendaId)?.Denominazione,
                        DenominazioneTitoloDiViaggio = titolo?.Denominazione,
                        DataBloccoDaAdmin = titolo?.DataBloccoDaAdmin,
                        StatoPagamento = titolo?.StatoPagamento
                    };
                }
            });
            app.MapGet("/api/Controllo/GetDatiAbbonamento", (string codiceBiglietto, int aziendaId) =>
            {
                lock (dati)
                {
                    DettaglioAbbonamento abbonamento = dati.Biglietti.FirstOrDefault(b => b.Codice == codiceBiglietto && b.AziendaId == aziendaId)?.Abbonamento;
                    if (abbonamento == null)
                        return Results.NotFound();
                    int obliterazioni = dati.Controlli.Count(c => c.CodiceBiglietto == codiceBiglietto && c.AziendaId == aziendaId && c.Obliterato);
                    return Results.Ok(new DettaglioAbbonamento
                    {
                        CorseAcquistate = abbonamento.CorseAcquistate,
                        CorseRimanenti = Math.Max(0, abbonamento.CorseAcquistate - obliterazioni),
                        Acquirente = abbonamento.Acquirente,
                        NumeroTessera = abbonamento.NumeroTessera,
                        Tipologia = abbonamento.Tipologia,
                        CodiceTariffa = abbonamento.CodiceTariffa
                    });
                }
            });
            app.MapPost("/api/Controllo", (HttpContext ctx, DettaglioControlloBiglietto controllo) =>
            {
                controllo.UtenteId = Chiamante(ctx).Dati.Id;
                lock (dati)
                {
                    dati.Controlli.Add(controllo);
                    Salva();
                }
                return Results.Ok();
            });

            app.MapPost("/api/StatoOccupazionale", (StatoOccupazioneCorsaRequest richiesta) =>
            {
                List<ValidationResult> errori = new List<ValidationResult>();
                if (!Validator.TryValidateObject(richiesta, new ValidationContext(richiesta), errori, true))
                    return Results.ValidationProblem(errori.ToDictionary(e => e.MemberNames.FirstOrDefault() ?? "", e => new[] { e.ErrorMessage }));
                return Results.Ok(dati.Fermate.Where(f => f.IdLinea == richiesta.IdLinea && f.IdCorsa == richiesta.IdCorsa).Select(f =>
                {
                    int prenotati = dati.Prenotazioni.Where(p => p.IdFermata == f.Id && p.Data.Date == richiesta.Data.Value.Date).Sum(p => p.Posti);
                    return new StatoOccupazioneCorsa
                    {
                        IdLinea = f.IdLinea,
                        IdCorsa = f.IdCorsa,
                        Localita = f.Localita,
                        Indirizzo = f.Indirizzo,
                        Posti = f.Posti,
                        PostiPrenotati = prenotati,
                        PercentualeOccupazione = f.Posti == 0 ? 0 : (int)Math.Round(prenotati * 100.0 / f.Posti)
                    };
                }).ToList());
            });

            // The report is kept and its e-mail goes to the company's sales/controls manager as an outbox line.
            app.MapPost("/api/Rapportini", (HttpContext ctx, RapportinoApp rapportino) =>
            {
                DatiUtente utente = Chiamante(ctx).Dati;
                lock (dati)
                {
                    Azienda azienda = dati.Aziende.FirstOrDefault(a => a.Id == rapportino.AziendaId) ?? dati.Aziende.First(a => a.Id == utente.IdAzienda);
                    string riga = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} | a: {azienda.EmailResponsabile} | oggetto: {rapportino.Titolo} del {rapportino.Data:dd/MM/yyyy}" +
                        $" | da: {utente.Denominazione} ({utente.Matricola}) | controllati {rapportino.BigliettiControllati}, validi {rapportino.BigliettiValidi}, non validi {rapportino.BigliettiNonValidi}" +
                        $" | non validi: {string.Join(", ", (rapportino.Dettagli ?? new List<DettaglioRapportinoApp>()).SelectMany(d => d.CodiciBiglietti).Where(c => c.Validita != null).Select(c => c.CodiceBiglietto))}";
                    dati.Rapportini.Add(new RapportinoRicevuto { UtenteId = utente.Id, Ricevuto = DateTime.Now, Rapportino = rapportino });
                    dati.PostaInUscita.Add(riga);
                    Salva();
                    Console.WriteLine(riga);
                }
                return Results.Ok();
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    /// <summary>
    /// The data file: reference data, tickets, stops and bookings, and the state the server keeps.
    /// </summary>
    public class Dati
    {
        public List<Utente> Utenti { get; set; }
        public List<Azienda> Aziende { get; set; }
        public List<DatiComune> Comuni { get; set; }
        public List<DatiFrazione> Frazioni { get; set; }
        public List<DatiLinea> Linee { get; set; }
        public List<DatiCorsa> Corse { get; set; }
        public List<DatiPolo> Poli { get; set; }
        public List<Titolo> Biglietti { get; set; }
        public List<Fermata> Fermate { get; set; }
        public List<Prenotazione> Prenotazioni { get; set; }
        public List<DettaglioControlloBiglietto> Controlli { get; set; } = new List<DettaglioControlloBiglietto>();
        public List<RapportinoRicevuto> Rapportini { get; set; } = new List<RapportinoRicevuto>();
        public List<string> PostaInUscita { get; set; } = new List<string>();
        public Dictionary<string, int> Token { get; set; } = new Dictionary<string, int>();
    }

    public class Utente
    {
        public string NomeUtente { get; set; }
        public string Password { get; set; }
        public DatiUtente Dati { get; set; }
    }

    public class Azienda : DatiAzienda
    {
        public string EmailResponsabile { get; set; }
    }

    public class Titolo
    {
        public string Codice { get; set; }
        public int AziendaId { get; set; }
        public int ConnettoreId { get; set; }
        public string Denominazione { get; set; }
        public DateTime? DataBloccoDaAdmin { get; set; }
        public int? StatoPagamento { get; set; }
        /// <summary>
        /// Set for a season pass; its CorseRimanenti is computed from the stamping checks.
        /// </summary>
        public DettaglioAbbonamento Abbonamento { get; set; }
    }

    public class Fermata
    {
        public int Id { get; set; }
        public int IdLinea { get; set; }
        public int IdCorsa { get; set; }
        public string Localita { get; set; }
        public string Indirizzo { get; set; }
        public int Posti { get; set; }
    }

    public class Prenotazione
    {
        public int IdFermata { get; set; }
        public DateTime Data { get; set; }
        public int Posti { get; set; }
    }

    public class RapportinoRicevuto
    {
        public int UtenteId { get; set; }
        public DateTime Ricevuto { get; set; }
        public RapportinoApp Rapportino { get; set; }
    }
}
