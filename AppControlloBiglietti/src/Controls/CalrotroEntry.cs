/*
 * Keeps border colour, thickness and corner radius as bindable properties for a platform renderer
 * to read; the class draws nothing itself. With nothing set, the border is gray, 1 thick and
 * square-cornered.
 */
using Xamarin.Forms;

namespace AppControlloBiglietti.Controls
{
    /// <summary>
    /// Entry with a rounded border; the platform renderer draws BorderColor, BorderThickness and
    /// CornerRadius.
    /// </summary>
    public class CalrotroEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CalrotroEntry), Color.Gray);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(CalrotroEntry), 1);

        /// <summary>
        /// The default is written 0d because it must match the declared type double. An int 0 would
        /// make BindableProperty.Create throw when the class is first used.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CalrotroEntry), 0d);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderThickness
        {
            get => (int)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
