/*
 * Turns a bound count into a background colour for a one-way binding; ConvertBack returns null, so
 * nothing is written back.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Extensions;
using Xamarin.Forms;

namespace AppControlloBiglietti.Converters
{
    public class PostiBackColorPostiPrenotatiConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, non-int values, zero and negative counts all fall through to White; only a
            // count above zero, e.g. 3, yields LightGray.
            if (value is int)
            {
                var postiPrenotati = (int)value;

                if (postiPrenotati > 0)
                {
                    return Color.LightGray;
                }
            }

            return Color.White;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
