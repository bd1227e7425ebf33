using Xamarin.Forms;

namespace AppControlloBiglietti.Controls
{
    /// <summary>
    /// Text-only button: the platform renderer draws it without border or shadow.
    /// </summary>
    public class BorderlessButton : Button
    {
    }
}
