using Xamarin.Forms;

namespace AppControlloBiglietti.Controls
{
    /// <summary>
    /// Base of the app's pages: it carries the user icon in the top bar. Tapping it sends
    /// ("Utente", "vai"), on which MainTabbedPage pushes PaginaUtente.
    /// </summary>
    public class CalrotroContentPage : ContentPage
    {
        public CalrotroContentPage()
        {
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Utente",
                IconImageSource = "utente.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() => MessagingCenter.Send<string, string>("CalrotroContentPage", "Utente", "vai"))
            });
        }
    }
}
