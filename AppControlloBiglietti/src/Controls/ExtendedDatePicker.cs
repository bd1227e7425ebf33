using Xamarin.Forms;

namespace AppControlloBiglietti.Controls
{
    /// <summary>
    /// Date picker without the underline; the platform renderer draws it borderless.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
    }
}
