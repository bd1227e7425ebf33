/*
 * Builds fixed-width ticket codes for the other tests and checks that
 * ConvertiQRCodeInTitoloViaggio reads each field back from its position.
 */
using AppControlloBiglietti.Models.Extensions;
using Xunit;

namespace AppControlloBiglietti.Tests
{
    public class CodiceQRTests
    {
        /// <summary>
        /// Builds a 132-character code field by field, in the positions the app reads.
        /// </summary>
        public static string Codice(string numero, string partenza, string arrivo, string tariffa,
            int connettore = 1, int azienda = 1, int comunePartenza = 1, int frazionePartenza = 0,
            int comuneArrivo = 2, int frazioneArrivo = 0, int tessera = 0)
        {
            // Field by field, the ticket number fills positions 15 to 24, padded on the left with
            // '#'. The start and end times, as yyMMddHHmm, fill 25 to 44. The run code, padded on
            // the right, fills 61 to 80. The boarding town and hamlet fill 91 to 99, the arrival
            // town and hamlet 110 to 118, the card number 119 to 126, and the tariff the last five
            // characters.
            string codice = "000001" + connettore.ToString("D2") + azienda.ToString("D3") + "AZ01"
                + numero.PadLeft(10, '#') + partenza + arrivo + "00090" + "L0001" + "000001"
                + "CORSA01".PadRight(20, '#') + "00001" + "PO001" + comunePartenza.ToString("D5")
                + frazionePartenza.ToString("D4") + "00002" + "PO002" + comuneArrivo.ToString("D5")
                + frazioneArrivo.ToString("D4") + tessera.ToString("D8") + tariffa;
            // Guards the builder itself: a wrong width would shift every later field.
            Assert.Equal(132, codice.Length);
            return codice;
        }

        [Fact]
        public void ConvertiQRCodeInTitoloViaggio_LeggeICampiPerPosizione()
        {
            // The number "1234567" is stored as "###1234567", and the app strips the padding when
            // it reads it back.
            var biglietto = Codice("1234567", "2403151030", "9912312359", "00001", connettore: 2, azienda: 7,
                comunePartenza: 15, frazionePartenza: 3, comuneArrivo: 16, tessera: 4321).ConvertiQRCodeInTitoloViaggio();

            Assert.Equal("1234567", biglietto.Numero);
            Assert.Equal(2, biglietto.IdConnettore);
            Assert.Equal(7, biglietto.IdAzienda);
            Assert.Equal("AZ01", biglietto.CodiceContabileAzienda);
            Assert.Equal(("L0001", "CORSA01"), (biglietto.CodiceContabileLinea, biglietto.CodiceContabileCorsa));
            // "2403151030" is read as 15 March 2024 at 10:30, shown as the date "15/03/24" and the
            // time "10:30".
            Assert.Equal("15/03/24", biglietto.Partenza);
            Assert.Equal("10:30", biglietto.OraPartenza);
            Assert.Equal(new System.DateTime(2024, 3, 15, 10, 30, 0), biglietto.DataOraPartenza);
            // "9912312359" becomes 31 December 2099 at 23:59.
            Assert.Equal(new System.DateTime(2099, 12, 31, 23, 59, 0), biglietto.DataOraArrivo);
            Assert.Equal(15, biglietto.IdComunePartenza);
            Assert.Equal(3, biglietto.IdFrazionePartenza);
            Assert.Equal(16, biglietto.IdComuneArrivo);
            Assert.Equal(4321, biglietto.NumeroTessera);
            Assert.Equal(1, biglietto.CodiceTariffa);
            // Tariff 00001 gives an ordinary ticket. The code built at 648 with tariff 00042 is
            // read as a pass.
            Assert.False(biglietto.IsAbbonamento);

            var abbonamento = Codice("7654321", "2403151030", "9912312359", "00042").ConvertiQRCodeInTitoloViaggio();
            Assert.True(abbonamento.IsAbbonamento);
            Assert.Equal(42, abbonamento.CodiceTariffa);
        }
    }
}
