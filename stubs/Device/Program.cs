// Stand-in for the phone (host) that runs AppControlloBiglietti: no phone, Android/iOS workload or
// Xamarin.Forms renderer can be had here, so this console program is the phone. It sets up a headless
// Xamarin.Forms platform, starts App, prints the visible page as text and takes the user's touches from
// standard input, one command a line:
//   show | type N text | tap N | pick N value | tab NAME | back | scan TEXT | refresh | sleep | quit
// N is the number printed beside the element on the last screen. The app reads API_BASE_ADDRESS itself.
using System;

namespace Dispositivo
{
    public static class Program
    {
        public static int Main()
        {
            Piattaforma.Inizializza();
            var telefono = new Telefono();
            Console.WriteLine(telefono.Schermo());
            string riga;
            while (!telefono.Spento && (riga = Console.ReadLine()) != null)
            {
                if (riga.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + riga.Trim());
                var schermo = telefono.Esegui(riga);
                if (!telefono.Spento)
                {
                    Console.WriteLine(schermo);
                }
            }
            return 0;
        }
    }
}
