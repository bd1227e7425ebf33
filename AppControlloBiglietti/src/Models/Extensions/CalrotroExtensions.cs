/*
 * Extension helpers for Biglietto handling: parsing a fixed-position QR code string into a new
 * Biglietto, overlaying subscription details and server data onto an existing Biglietto,
 * converting DatiUtente into Utente, joining Motivazione texts, and mapping MotivazioniNonValido
 * to display text. The merge methods mutate and return the very object passed in, so callers may
 * chain them or ignore the return value. ConvertiQRCodeInTitoloViaggio feeds its two ten-character
 * timestamps to TryConvertToDateTime, and ValiditaBigliettoToTitoloConverter calls ToMessage.
 */
using AppControlloBiglietti.Shared.Configurazione;
using AppControlloBiglietti.Shared.Controllo;
using System;

namespace AppControlloBiglietti.Models.Extensions
{
    public static class CalrotroExtensions
    {
        /// <summary>
        /// Joins with Environment.NewLine only when the first text has visible content:
        /// "A".AddMotivazione("B") gives "A", a newline, then "B", while null, empty or "  " gives
        /// just "B".
        /// </summary>
        public static string AddMotivazione(this string motivazione, string altraMotivazione)
        {
            if(!string.IsNullOrWhiteSpace(motivazione))
            {
                return motivazione + Environment.NewLine + altraMotivazione;
            }
            return altraMotivazione;
        }

        /// <summary>
        /// Overwrites six fields in place and returns the same Biglietto. With a null
        /// InfoAbbonamento it writes defaults: CorseAbbonamento 0, CorseRimanenti 1, empty
        /// Acquirente and tariff code, NumeroTessera 0 and Extraurbano.
        /// </summary>
        public static Biglietto UnisciInformazioniAbbonamento(this Biglietto titoloViaggio, InfoAbbonamento infoAbbonamento)
        {
            titoloViaggio.CorseAbbonamento = infoAbbonamento == null ? 0 : infoAbbonamento.CorseAbbonamento;
            titoloViaggio.CorseRimanenti = infoAbbonamento == null ? 1 : infoAbbonamento.CorseRimanenti;
            titoloViaggio.Acquirente = infoAbbonamento == null ? string.Empty : infoAbbonamento.Acquirente;
            titoloViaggio.NumeroTessera = infoAbbonamento == null ? 0 : infoAbbonamento.NumeroTessera;
            titoloViaggio.Tipologia = infoAbbonamento == null ? TipologieServizio.Extraurbano : infoAbbonamento.Tipologia;
            titoloViaggio.CodiceTariffaAbbonamento = infoAbbonamento == null ? string.Empty : infoAbbonamento.CodiceTariffa;
            return titoloViaggio;
        }

        /// <summary>
        /// Mutates and returns bigliettoLocale itself; a null bigliettoApi returns it unchanged.
        /// Otherwise the server Id is always taken, check fields only when DataControllo is set,
        /// obliteration fields only when DataObliterazione is set, and company, name, block date
        /// and existence always.
        /// </summary>
        public static Biglietto UnisciDatiBiglietto(this Biglietto bigliettoLocale, Biglietto bigliettoApi)
        {
            Biglietto biglietto = bigliettoLocale;
            if (bigliettoApi == null)
            {
                return biglietto;
            }
            biglietto.Id = bigliettoApi.Id;

            if (!string.IsNullOrWhiteSpace(bigliettoApi.DataControllo))
            {
                // Concatenates directly rather than via AddMotivazione, so an empty local
                // Motivazione leaves a leading line break before the server text.
                biglietto.Motivazione = biglietto.Motivazione + Environment.NewLine + bigliettoApi.Motivazione;
                biglietto.ControllatoIl = bigliettoApi.DataControllo;
                biglietto.Controllore = bigliettoApi.Controllore;
                biglietto.DataControllo = bigliettoApi.DataControllo;
                biglietto.NonObliterato = bigliettoApi.NonObliterato;
                biglietto.EsitoControlloControllore = bigliettoApi.EsitoControlloControllore;
                biglietto.MotivazioniNonValidoControlloControllore = bigliettoApi.Validita;
            }

            if(!string.IsNullOrWhiteSpace(bigliettoApi.DataObliterazione))
            {
                // When both dates are set this block runs second, but Controllore and
                // NonObliterato come from the same source, so the result is the same.
                biglietto.Controllore = bigliettoApi.Controllore;
                biglietto.NonObliterato = bigliettoApi.NonObliterato;
                biglietto.DataObliterazione = bigliettoApi.DataObliterazione;
            }

            biglietto.DataBloccoDaAdmin = bigliettoApi.DataBloccoDaAdmin;
            biglietto.DenominazioneAzienda = bigliettoApi.DenominazioneAzienda;
            biglietto.DenominazioneTitoloDiViaggio = bigliettoApi.DenominazioneTitoloDiViaggio;
            // Validity can only be lowered here: true && Esiste false gives false, and a locally
            // invalid Biglietto stays invalid even if Esiste is true.
            biglietto.BigliettoValido = biglietto.BigliettoValido && bigliettoApi.Esiste;
            biglietto.Esiste = bigliettoApi.Esiste;

            return biglietto;
        }

        /// <summary>
        /// Copies the scalar user fields into a new Utente and turns each Fornitori entry into an
        /// Azienda that carries only Id = FornitoreId. utente.Fornitori must be non-null or the
        /// loop throws.
        /// </summary>
        public static Utente ConvertiInUtenteApp(this DatiUtente utente)
        {
            Utente utenteApp = new()
            {
                Id = utente.Id,
                IdAzienda = utente.IdAzienda,
                Azienda = utente.Azienda,
                Abilitato = utente.Abilitato,
                Denominazione = utente.Denominazione,
                DescrizioneAggiuntiva = utente.DescrizioneAggiuntiva,
                Email = utente.Email,
                Matricola = utente.Matricola,
                Ruolo = utente.Ruolo,
                Telefono = utente.Telefono,
            };
            foreach (var fornitore in utente.Fornitori)
                utenteApp.Fornitori.Add(new Azienda { Id = fornitore.FornitoreId });

            return utenteApp;
        }

        /// <summary>
        /// Reads a fixed-width layout by character position, so QRCode must be at least 132
        /// characters long (the last field ends at 127 + 5) or Substring throws
        /// ArgumentOutOfRangeException; a null QRCode throws as well. Defaults are set before
        /// parsing, and a numeric field that fails int.TryParse is left unassigned.
        /// </summary>
        public static Biglietto ConvertiQRCodeInTitoloViaggio(this string QRCode)
        {
            Biglietto titoloViaggio = new Biglietto();
            titoloViaggio.NonObliterato = true;
            titoloViaggio.IsAbbonamento = false;
            titoloViaggio.CorseAbbonamento = -1;
            titoloViaggio.CorseRimanenti = -1;
            titoloViaggio.Tipologia = TipologieServizio.Extraurbano;

            // Reads the same five characters parsed later as CodiceTariffa; any text other than
            // "00001", including non-numeric text, sets IsAbbonamento.
            if (!QRCode.Substring(127, 5).Equals("00001"))
            {
                titoloViaggio.IsAbbonamento = true;
            }

            //Versione qrcode
            titoloViaggio.VersioneQRCode = QRCode.Substring(0, 6);

            //IdConnettore
            string idConnettore = QRCode.Substring(6, 2);
            // Each id parse below follows this pattern: only a successful int.TryParse writes the
            // property, so e.g. "0A" leaves IdConnettore as the new Biglietto holds it.
            int outIdConnettore = 0;
            if (int.TryParse(idConnettore, out outIdConnettore))
            {
                titoloViaggio.IdConnettore = outIdConnettore;
            }


            //Id Azienda
            string idAzienda = QRCode.Substring(8, 3);
            int outIdAzienda = 0;

            if (int.TryParse(idAzienda, out outIdAzienda))
            {
                titoloViaggio.IdAzienda = outIdAzienda;
            }

            //Codice Contabile Azienda
            titoloViaggio.CodiceContabileAzienda = QRCode.Substring(11, 4).Replace("#", "");


            //Numero
            titoloViaggio.Numero = QRCode.Substring(15, 10).Replace("#", "");

            //Partenza
            string partenzaQRCode = QRCode.Substring(25, 10);
            // Reorders the YYMMDDhhmm field into a DD/MM/YY date string and an hh:mm time,
            // alongside a DateTime from TryConvertToDateTime.
            titoloViaggio.Partenza = partenzaQRCode.Substring(4, 2) + "/" + partenzaQRCode.Substring(2, 2) + "/" + partenzaQRCode.Substring(0, 2);
            titoloViaggio.OraPartenza = partenzaQRCode.Substring(6, 2) + ":" + partenzaQRCode.Substring(8, 2);
            titoloViaggio.DataOraPartenza = TryConvertToDateTime(partenzaQRCode);

            //Arrivo
            string arrivoQRCode = QRCode.Substring(35, 10);
            // Same layout and conversion as the departure field, starting at offset 35.
            titoloViaggio.Arrivo = arrivoQRCode.Substring(4, 2) + "/" + arrivoQRCode.Substring(2, 2) + "/" + arrivoQRCode.Substring(0, 2);
            titoloViaggio.OraArrivo = arrivoQRCode.Substring(6, 2) + ":" + arrivoQRCode.Substring(8, 2);
            titoloViaggio.DataOraArrivo = TryConvertToDateTime(arrivoQRCode);

            //MinutiValidita
            titoloViaggio.MinutiValidita = QRCode.Substring(45, 5);

            //Linea
            titoloViaggio.CodiceContabileLinea = QRCode.Substring(50, 5).Replace("#", "");
            //IdCorsa
            string idCorsaString = QRCode.Substring(55, 6);
            int idCorsaInt = 0;
            if (int.TryParse(idCorsaString, out idCorsaInt))
            {
                titoloViaggio.IdCorsa = idCorsaInt;
            }

            //CodiceContabileCorsa
            titoloViaggio.CodiceContabileCorsa = QRCode.Substring(61, 20).Replace("#", "");
            //IdFermataPartenza
            string idFermataPartenzaString = QRCode.Substring(81, 5);
            int idFermataPartenzaInt = 0;
            if (int.TryParse(idFermataPartenzaString, out idFermataPartenzaInt))
            {
                titoloViaggio.IdFermataPartenza = idFermataPartenzaInt;
            }

            //CodiceContabilePoloPartenza
            titoloViaggio.CodiceContabilePoloPartenza = QRCode.Substring(86, 5).Replace("#", "");
            //IdComunePartenza
            string idComunePartenzaString = QRCode.Substring(91, 5);
            int idComunePartenzaInt = 0;
            if (int.TryParse(idComunePartenzaString, out idComunePartenzaInt))
            {
                titoloViaggio.IdComunePartenza = idComunePartenzaInt;
            }

            //IdFrazionePartenza
            string idFrazionePartenzaString = QRCode.Substring(96, 4);
            int idFrazionePartenzaInt = 0;
            if (int.TryParse(idFrazionePartenzaString, out idFrazionePartenzaInt))
            {
                titoloViaggio.IdFrazionePartenza = idFrazionePartenzaInt;
            }

            //IdFermataArrivo
            string idFermataArrivoString = QRCode.Substring(100, 5);
            int idFermataArrivoInt = 0;
            if (int.TryParse(idFermataArrivoString, out idFermataArrivoInt))
            {
                titoloViaggio.IdFermataArrivo = idFermataArrivoInt;
            }

            //CodiceContabilePoloArrivo
            titoloViaggio.CodiceContabilePoloArrivo = QRCode.Substring(105, 5).Replace("#", "");
            //IdComuneArrivo
            string idComuneArrivoString = QRCode.Substring(110, 5);
            int IdComuneArrivoInt = 0;
            if (int.TryParse(idComuneArrivoString, out IdComuneArrivoInt))
            {
                titoloViaggio.IdComuneArrivo = IdComuneArrivoInt;
            }

            //IdFrazioneArrivo
            string idFrazioneArrivoString = QRCode.Substring(115, 4);
            int idFrazioneArrivoInt = 0;
            if (int.TryParse(idFrazioneArrivoString, out idFrazioneArrivoInt))
            {
                titoloViaggio.IdFrazioneArrivo = idFrazioneArrivoInt;
            }

            //NumeroTessera
            string numeroTesseraString = QRCode.Substring(119, 8);
            int numeroTesseraInt = 0;
            if (int.TryParse(numeroTesseraString, out numeroTesseraInt))
            {
                titoloViaggio.NumeroTessera = numeroTesseraInt;
            }


            //CodiceTariffa
            string codiceTariffaString = QRCode.Substring(127, 5);
            // CodiceTariffa keeps the numeric value, so "00001" is stored as 1, while the
            // IsAbbonamento test above compares the raw text.
            int codiceTariffaInt = 0;
            if (int.TryParse(codiceTariffaString, out codiceTariffaInt))
            {
                titoloViaggio.CodiceTariffa = codiceTariffaInt;
            }
            
            // Leaves the new Biglietto with no check outcome, whatever its constructor set.
            titoloViaggio.EsitoControlloControllore = null;

            return titoloViaggio;
        }

        /// <summary>
        /// Reads a YYMMDDhhmm string two digits at a time; an unparsable part falls back to year
        /// 1900, month 1, day 1, hour 0 or minute 0, and a parsed year has 2000 added. The result
        /// is never null: a value shorter than ten characters makes Substring throw, and parsed
        /// parts out of range, such as month 13, make the DateTime constructor throw.
        /// </summary>
        public static DateTime? TryConvertToDateTime(this string value)
        {
            var year = int.TryParse(value.Substring(0, 2), out var yearInt) ? yearInt + 2000 : 1900;
            var month = int.TryParse(value.Substring(2, 2), out var monthInt) ? monthInt : 1;
            var day = int.TryParse(value.Substring(4, 2), out var dayInt) ? dayInt : 1;
            var hour = int.TryParse(value.Substring(6, 2), out var hourInt) ? hourInt : 0;
            var minute = int.TryParse(value.Substring(8, 2), out var minuteInt) ? minuteInt : 0;
            return new DateTime(year, month, day, hour, minute, 0);
        }

        /// <summary>
        /// Returns the parsed int, or 0 for null, empty, non-numeric or out-of-range text, so a
        /// real 0 and a failure look alike.
        /// </summary>
        public static int TryConvertToInt(this string value)
        {
            return int.TryParse(value, out var @int) ? @int : 0;
        }

        /// <summary>
        /// A null value gives an empty string; each listed MotivazioniNonValido maps to fixed
        /// Italian text, with AbbonamentoNonValido shown as "Titolo Segnalato", and any value
        /// without a case falls to "Titolo non valido".
        /// </summary>
        public static string ToMessage(this MotivazioniNonValido? validita)
        {
            if (validita == null)
                return "";
            switch (validita)
            {
                case MotivazioniNonValido.BigliettoContraffato:
                    return "Titolo contraffatto";
                case MotivazioniNonValido.DataOraNonValida:
                    return "Data non valida";
                case MotivazioniNonValido.PercorsoNonValido:
                    return "Percorso non valido";
                case MotivazioniNonValido.BigliettoGiaUtilizzato:
                    return "Biglietto già utilizzato";
                case MotivazioniNonValido.TesseraNonValida:
                    return "Tessera non valida";
                case MotivazioniNonValido.Altro:
                    return "Altro";
                case MotivazioniNonValido.AccettatoABordo:
                    return "Accettato a Bordo";
                case MotivazioniNonValido.AziendaNonValida:
                    return "Azienda non Valida";
                case MotivazioniNonValido.AbbonamentoNonValido:
                    return "Titolo Segnalato";
                case MotivazioniNonValido.CorseTerminate:
                    return "Corse Terminate";
                default:
                    return "Titolo non valido";
            }
        }
    }
}
