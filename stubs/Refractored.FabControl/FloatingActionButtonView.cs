// Stand-in for Refractored.FabControl (floating action button, not served here): a round button
// showing an image; tapping it (its tap gesture, or Premi) runs Command.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.FabControl
{
    public class FloatingActionButtonView : View
    {
        public static readonly BindableProperty ImageNameProperty =
            BindableProperty.Create(nameof(ImageName), typeof(string), typeof(FloatingActionButtonView), string.Empty);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FloatingActionButtonView));

        public static readonly BindableProperty ColorNormalProperty =
            BindableProperty.Create(nameof(ColorNormal), typeof(Color), typeof(FloatingActionButtonView), Color.Default,
                propertyChanged: (b, vecchio, nuovo) => ((FloatingActionButtonView)b).BackgroundColor = (Color)nuovo);

        public static readonly BindableProperty ColorPressedProperty =
            BindableProperty.Create(nameof(ColorPressed), typeof(Color), typeof(FloatingActionButtonView), Color.Default);

        public static readonly BindableProperty ColorRippleProperty =
            BindableProperty.Create(nameof(ColorRipple), typeof(Color), typeof(FloatingActionButtonView), Color.Default);

        public FloatingActionButtonView()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Premi) });
        }

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>Background colour at rest.</summary>
        public Color ColorNormal
        {
            get => (Color)GetValue(ColorNormalProperty);
            set => SetValue(ColorNormalProperty, value);
        }

        /// <summary>Background colour while pressed.</summary>
        public Color ColorPressed
        {
            get => (Color)GetValue(ColorPressedProperty);
            set => SetValue(ColorPressedProperty, value);
        }

        /// <summary>Colour of the ripple drawn by a touch.</summary>
        public Color ColorRipple
        {
            get => (Color)GetValue(ColorRippleProperty);
            set => SetValue(ColorRippleProperty, value);
        }

        /// <summary>
        /// A tap: runs Command when the button is enabled and the command can execute.
        /// </summary>
        public void Premi()
        {
            var comando = Command;
            if (IsEnabled && comando != null && comando.CanExecute(null))
            {
                comando.Execute(null);
            }
        }
    }
}
