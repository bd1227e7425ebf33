using Xamarin.Forms;

namespace AppControlloBiglietti.Controls
{
    /// <summary>
    /// Picker that shows an image (the drop-down arrow) at its right; the platform renderer draws
    /// the file named by Image.
    /// </summary>
    public class CalrotroPicker : Picker
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(CalrotroPicker), string.Empty);

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
