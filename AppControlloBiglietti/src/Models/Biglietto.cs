/*
 * Holds one ticket check as a row of the local SQLite table, with an Id that SQLite assigns
 * through EntityAutoIncrement. SincronizzazioneDati reads the rows whose Sincronizzato is false
 * and pairs each with its Sessione. From each row it builds the remote check out of Numero,
 * IdAzienda, IdConnettore, Id, DataControlloBiglietto, Obliterato, Validita and
 * EsitoControlloControllore.
 */
using AppControlloBiglietti.Shared.Controllo;
using System;

namespace AppControlloBiglietti.Models
{
    public class Biglietto : EntityAutoIncrement
    {
        /// <summary>
        /// Null means no reason for invalidity. When EsitoControlloControllore is also null, sync
        /// sends the check as Valido; when this is set, it sends NonValido.
        /// </summary>
        public MotivazioniNonValido? Validita { get; set; }
        public string Da { get; set; }
        public string A { get; set; }
        public string Partenza { get; set; }
        public string OraPartenza { get; set; }
        public DateTime? DataOraPartenza { get; set; }
        public string Arrivo { get; set; }
        public string OraArrivo { get; set; }
        public DateTime? DataOraArrivo { get; set; }
        public string Motivazione { get; set; }
        public string Numero { get; set; }
        public string ControllatoIl { get; set; }
        public int NumeroTessera { get; set; }
        public string Controllore { get; set; }
        /// <summary>
        /// New instances start at "10:00" until a caller overwrites it.
        /// </summary>
        public string Ora { get; set; } = "10:00";
        public string DataControllo { get; set; }
        public bool NonObliterato { get; set; }
        /// <summary>
        /// Sync loads the Sessione with this Id. If that lookup fails or yields null, the whole
        /// sync pass ends with false.
        /// </summary>
        public int SessioneId { get; set; }
        /// <summary>
        /// Set to true and saved only after the remote side accepts the check. Rows still false are
        /// picked up again on the next sync.
        /// </summary>
        public bool Sincronizzato { get; set; }
        public string VersioneQRCode { get; set; }
        public int IdAzienda { get; set; }
        public int IdConnettore { get; set; }
        public string CodiceContabileAzienda { get; set; }
        public string MinutiValidita { get; set; }
        public string CodiceContabileLinea { get; set; }
        public int IdCorsa { get; set; }
        public string CodiceContabileCorsa { get; set; }
        public int IdFermataPartenza { get; set; }
        public string CodiceContabilePoloPartenza { get; set; }
        public int IdComunePartenza { get; set; }
        public int IdFrazionePartenza { get; set; }
        public int IdFermataArrivo { get; set; }
        public string CodiceContabilePoloArrivo { get; set; }
        public int IdComuneArrivo { get; set; }
        public int IdFrazioneArrivo { get; set; }
        public int CodiceTariffa { get; set; }
        public bool Esiste { get; set; }
        public string DataObliterazione { get; set; }
        public EsitoControllo? EsitoControlloControllore { get; set; }
        public MotivazioniNonValido? MotivazioniNonValidoControlloControllore { get; set; }
        public bool BigliettoValido { get; set; }
        public DateTime DataControlloBiglietto { get; set; }
        public int BigliettoId { get; set; }
        public int? StatoPagamento { get; set; }
        public bool IsAbbonamento { get; set; }
        public int CorseAbbonamento { get; set; }
        public int CorseRimanenti { get; set; }
        public string Acquirente { get; set; }
        public TipologieServizio Tipologia { get; set; }
        public string CodiceTariffaAbbonamento { get; set; }
        public DateTime? DataBloccoDaAdmin { get; set; }
        public string DenominazioneAzienda { get; set; }
        public string DenominazioneTitoloDiViaggio { get; set; }
        public bool Obliterato { get; set; }
    }
}
