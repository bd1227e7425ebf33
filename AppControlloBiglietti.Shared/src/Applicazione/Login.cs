/*
 * Login request whose two fields are checked by DataAnnotations Required validation.
 */
using System.ComponentModel.DataAnnotations;

namespace AppControlloBiglietti.Shared.Applicazione
{
    public class Login
    {
        /// <summary>
        /// Required rejects null, empty or whitespace-only strings, giving the Italian message.
        /// </summary>
        [Required(ErrorMessage = "L'identificativo utente è obbligatorio")]
        public string IdUtente { get; set; }
        [Required(ErrorMessage = "La password è obbligatoria")]
        public string Password { get; set; }
    }
}
