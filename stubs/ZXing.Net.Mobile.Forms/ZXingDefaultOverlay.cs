// Stand-in for ZXing.Net.Mobile.Forms (not served here): the overlay drawn over the camera, here
// just the hint text above the viewfinder.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty,
                propertyChanged: (b, vecchio, nuovo) => ((ZXingDefaultOverlay)b).testoSopra.Text = (string)nuovo);

        private readonly Label testoSopra = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public ZXingDefaultOverlay()
        {
            Children.Add(testoSopra);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }
    }
}
