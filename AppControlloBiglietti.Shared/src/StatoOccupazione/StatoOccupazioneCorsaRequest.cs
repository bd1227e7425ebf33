/*
 * Request for the occupancy of a run on a given date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AppControlloBiglietti.Shared.StatoOccupazione
{
    public class StatoOccupazioneCorsaRequest
    {
        /// <summary>
        /// Nullable types let Required reject missing values that a non-nullable default would
        /// pass.
        /// </summary>
        [Required]
        public DateTime? Data { get; set; }

        [Required]
        public int? IdLinea { get; set; }

        [Required]
        public int? IdCorsa { get; set; }
    }
}
