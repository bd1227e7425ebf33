/*
 * Holds the API base address, bearer token and user id as mutable properties, with get/set method
 * pairs that read and write the same backing values; RemoteDataService reads the address and token
 * through IParametriApplicazione before each request.
 */
namespace AppControlloBiglietti.Service.Imp {
    public class ParametriApplicazione : IParametriApplicazione {
        public string ApiBaseAddress { get; set; }
        public string Token { get; set; }
        public int UtenteId { get; set; }

        public string GetApiBaseAddress() {
            return this.ApiBaseAddress;
        }

        public string GetToken() {
            return this.Token;
        }

        public int GetUtenteId() {
            return this.UtenteId;
        }

        public void SetApiBaseAddress(string apiBaseAddress) {
            this.ApiBaseAddress = apiBaseAddress;
        }

        public void SetToken(string token) {
            this.Token = token;
        }

        public void SetUtenteId(int utenteId) {
            this.UtenteId = utenteId;
        }
    }
}
