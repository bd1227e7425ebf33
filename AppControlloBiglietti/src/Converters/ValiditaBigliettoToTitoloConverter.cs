/*
 * Binds a nullable MotivazioniNonValido to its display text through CalrotroExtensions.ToMessage,
 * one way only.
 */
using AppControlloBiglietti.Models;
using AppControlloBiglietti.Models.Extensions;
using AppControlloBiglietti.Shared.Controllo;
using System;
using Xamarin.Forms;

namespace AppControlloBiglietti.Converters
{
    public class ValiditaBigliettoToTitoloConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value casts to a null nullable and yields an empty string; a value of
            // an unrelated type, such as a string, makes the cast throw.
            return CalrotroExtensions.ToMessage((MotivazioniNonValido?)value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
