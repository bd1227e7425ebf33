using System;

namespace AppControlloBiglietti.Models
{
    /// <summary>
    /// Criteria used to start a check: company, date and boarding place.
    /// </summary>
    public class RicercaControllo
    {
        public DateTime DataInizioControllo { get; set; }
        public Azienda Azienda { get; set; }
        public Comune ComuneDiSalita { get; set; }
        public Frazione FrazioneDiSalita { get; set; }
    }
}
