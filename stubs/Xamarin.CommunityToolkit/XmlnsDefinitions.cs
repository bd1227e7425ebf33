// Stand-in for Xamarin.CommunityToolkit (not served here): the toolkit's XAML namespace, which
// the views and App.xaml use for EventToCommandBehavior and InvertedBoolConverter.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
